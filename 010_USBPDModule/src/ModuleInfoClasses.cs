/*
 * Collects tester identity data, namely firmware, e-load, PPS and pcx versions, board serial and
 * tester IP, plus the host application type, into one object, and pairs two packet timing values
 * in another. The constructor reads these from ModuleHelper and the host once, so they must be set
 * before it runs; later changes there do not update an existing instance.
 */
using AppFrameWork;

namespace USB_PDModule
{
    public class TesterConnectionSetupInfo
    {
        public string FirmwareVersion = "";
        public string SerialNumber = "";
        public string TesterIpAddress = "";
        public string Eloadversion = "";
        public string PPSFWVersion = "";
        public string pcxFWVersion = "";
        public AppType AppType;

        public TesterConnectionSetupInfo() {
            FirmwareVersion = ModuleHelper.FWversionObt;
            SerialNumber = ModuleHelper.BoardInform;
            TesterIpAddress = ModuleHelper.C2IpAddress;
            Eloadversion = ModuleHelper.EloadversionObt;
            PPSFWVersion = ModuleHelper.PPSFWVersionObt;
            pcxFWVersion = ModuleHelper.pcXFWVersionObt;
            AppType = FWAppObj.FWHost.ApplicationType;
        }

    };

    public class TesterPacketDelay {
        public int MaxPktWaitTimeOut = 0;
        public int PacketReadWaitTimer_Sec = 0;

        /// <summary>
        /// Stores both timing values exactly as given, without validation or unit conversion.
        /// </summary>
        public TesterPacketDelay(int maxPktWaitTimeOut, int packetReadWaitTimer_Sec)
        {
            MaxPktWaitTimeOut = maxPktWaitTimeOut;
            PacketReadWaitTimer_Sec = packetReadWaitTimer_Sec;
        }
    };


}
