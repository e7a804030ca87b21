using SelvaDex;

namespace BeltaRex
{
    /// <summary>The UUT's VIF values the engine hands to the tester before a compliance run.</summary>
    public class PdmVifDataParameters
    {
        public bool CaptiveCable, SopP, SopPP, EprSupportedAsSnk, EprSupportedAsSrc, IsGRLSPL, IsEmarkCapCab, IsDRSwapDFPSup, IsDRSwapUFPSup, IsHasInvariant;
        public byte DeviceTypInByte, ProductType, DpdPowAsSrc, DNumSrcPDO, DNumSnkPDO, FRSTypeCInitSnk, PowIntrAvail;
        public ushort Time_to_EPR_Ready;
    }

    public partial class PD_Controller
    {
        /// <summary>
        /// AA 06 [ten flags, one byte each] [device type] [product type] [DPD power as source] [source PDO count]
        /// [sink PDO count] [FRS initial sink] [power interruption] [time to EPR ready LE16] [SPR AVS in sink PDOs]:
        /// the UUT's VIF values for the tester's own checks.
        /// </summary>
        public bool PDMVIFData(PdmVifDataParameters data, bool snkflag)
        {
            return Cmd("PDMVIFData", F_VIF, 0x06, data.CaptiveCable, data.SopP, data.SopPP, data.EprSupportedAsSnk, data.EprSupportedAsSrc,
                       data.IsGRLSPL, data.IsEmarkCapCab, data.IsDRSwapDFPSup, data.IsDRSwapUFPSup, data.IsHasInvariant,
                       data.DeviceTypInByte, data.ProductType, data.DpdPowAsSrc, data.DNumSrcPDO, data.DNumSnkPDO, data.FRSTypeCInitSnk,
                       data.PowIntrAvail, (int)data.Time_to_EPR_Ready, snkflag);
        }
    }
}
