/*
 * Writes six two-byte IR-drop resistance values, three for port A and three for port B, into one
 * of three FRAM slots. The resistance channel picks the slot and the cable type picks the slot
 * set. It runs only when the host application type is PDCF, and it logs any exception and returns
 * false.
 */
using AppFrameWork;
using BeltaRex.SysData.C2SysData;
using BeltaRex.SysData.Data;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;
using SelvaDex;

namespace BeltaRex.SysData
{
    public class TBT_ResistanceUpdate
    {
        /// <summary>
        /// Holds the raw write buffer that every call reuses, so each call clears it before adding
        /// new values.
        /// </summary>
        private FramData mFramData;

        public TBT_ResistanceUpdate()
        {
            mFramData = new FramData();
        }

        public bool UpdateTBTResistance(TBT_IRDRP_Cabel cableNumber, TBT_Resistance_Data data)
        {
            bool retval=false;
            try
            {
                // Any other application type writes nothing and returns false.
                if (FWAppObj.FWHost.ApplicationType == AppType.PDCF)
                {
                    uint by0 = 3757u;
                    uint by1 = 3770u;
                    uint by2 = 3783u;

                    // The default slot starts are 13 apart, and VISHAY_CABEL moves all three 76
                    // higher with the same spacing, so 3757 becomes 3833.
                    if (cableNumber == TBT_IRDRP_Cabel.VISHAY_CABEL)
                    {
                        by0 = 3833u;
                        by1 = 3846u;
                        by2 = 3859u;
                    }

                    mFramData.ClearSetRawData();

                    // Port A's three values are added before port B's, and this order sets the
                    // byte layout inside the slot.
                    mFramData.Set2ByteInt(data.PA_VBUS_RESISTANCE);
                    mFramData.Set2ByteInt(data.PA_CC1_RESISTANCE);
                    mFramData.Set2ByteInt(data.PA_CC2_RESISTANCE);

                    mFramData.Set2ByteInt(data.PB_VBUS_RESISTANCE);
                    mFramData.Set2ByteInt(data.PB_CC1_RESISTANCE);
                    mFramData.Set2ByteInt(data.PB_CC2_RESISTANCE);

                    // by starts at by0, so a channel outside the three tested here also writes to
                    // the VBUS slot.
                    uint by = by0;
                    if (data.Channel == TBT_RESISTANCE_CHANNEL.VBUS_SENS_IR_DROP)
                        by = by0;

                    else if (data.Channel == TBT_RESISTANCE_CHANNEL.CC1_IR_DROP)
                        by = by1;

                    else if (data.Channel == TBT_RESISTANCE_CHANNEL.CC2_IR_DROP)
                        by = by2;

                    // Passing the buffer's own count makes the write cover exactly the six values
                    // just added.
                    retval = mFramData.Write(mFramData.SetRawData, mFramData.SetRawData.Count, by);
                }
                else
                {
                }
                

            }
            catch (System.Exception ex)
            {
                retval = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MsgAsHigh, ex.ToString(), DebLogIdentifier.BrivatraAppEvent);
            }

            return retval;
        }


    }
}
