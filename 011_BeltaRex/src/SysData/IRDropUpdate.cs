using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex.SysData.Data;
using SelvaDex;

namespace BeltaRex.SysData
{
    public class IRDropUpdate
    {
        /// <summary>
        /// Each write method clears and refills this one buffer, so calls on the same instance must
        /// not overlap.
        /// </summary>
        FramData mFramData;
        public IRDropUpdate()
        {
            mFramData = new FramData();
        }

        /// <summary>
        /// This method is used to write the proper addresses with single cable wiselly IR drop values
        /// </summary>
        /// <param name="cableType">Cable Cardsize or Tetra-size</param>
        /// <param name="loc">The cable type or the port at which it is fixed </param>
        /// <param name="cableName">Name of the cable</param>
        /// <param name="vbusValue">Vbus Ir drop value</param>
        /// <param name="cc1Value">CC!IR drop value</param>
        /// <param name="cc2Value">CC2 IR Drop value</param>
        /// <returns></returns>
        public bool UpdateIrDropValues(CableType cableType, IrDropCableLocation loc, string cableName,
                                    int vbusValue, int cc1Value, int cc2Value)
        {
            bool flag = false;
            try
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                    string.Format("cableType {0},", cableType) + string.Format(" loc {0}, cableName{1}, vbusValue {2}, cc1Value {3}, cc2Value {4} ",
                                        loc, cableName, vbusValue, cc1Value, cc2Value));
                // Only F1R uses the 0x0A60 block; every other application type uses the F1
                // addresses.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType==AppFrameWork.AppType.F1R)
                {
                    //F1R SHD Board Address Decalaration
                    uint address = 0x0A60;
                    // Slots are 35 bytes apart (0x0A83 - 0x0A60 = 0x23), and each record is 34
                    // bytes: 1 + 20 + 1 + 6 x 2.
                    uint address1 = 0x0A83;
                    uint address2 = 0x0AA6;
                    uint address3 = 0x0AC9;


                    //Write the Proper values to all data
                    //Address = Port Number, Data  = Cable Flag, Vbus Resistance,
                    //CC2 Resistance, CC1 Resistance

                    int iAddress = 0;
                    // The location's enum value goes first in the record, as a single byte.
                    iAddress = (int)loc;
                    mFramData.ClearSetRawData();
                    mFramData.Set1ByteInt(iAddress);
                    // The name is given a length of 20, which keeps the fields after it at fixed
                    // offsets.
                    mFramData.SetString(cableName, 20);
                    // The verification flag is always written as Pass, whatever the values are.
                    mFramData.Set1ByteInt((int)CableVerification.Pass);
                    // VBUS, CC2 and CC1 are written in that order, CC2 before CC1, once for PA and
                    // again for PB with the same values.
                    mFramData.Set2ByteInt(vbusValue);
                    mFramData.Set2ByteInt(cc2Value);
                    mFramData.Set2ByteInt(cc1Value);
                    mFramData.Set2ByteInt(vbusValue);
                    mFramData.Set2ByteInt(cc2Value);
                    mFramData.Set2ByteInt(cc1Value);

                    // Any location other than the three named below falls back to the UserPort
                    // slot.
                    uint add = address;
                    if (loc == IrDropCableLocation.UserPort)
                        add = address;
                    else if (loc == IrDropCableLocation.CCCableSinkPort)
                        add = address1;
                    else if (loc == IrDropCableLocation.PPSCableSourcePort)
                        add = address2;
                    else if (loc == IrDropCableLocation.PPSCableSinkPort)
                        add = address3;

                    // The whole record is sent in a single write starting at the chosen slot.
                    flag = mFramData.Write(mFramData.SetRawData, mFramData.SetRawData.Count, add);
                }
                else
                {
                    //F1 DB Address Decalaration
                     uint address = 1241;
                    uint address1 = 1276;
                    uint address2 = 1311;
                    uint address3 = 1346;


                    //Write the Proper values to all data
                    //Address = Port Number, Data  = Cable Flag, Vbus Resistance,
                    //CC2 Resistance, CC1 Resistance

                    int iAddress = 0;
                    // This is the same 34-byte record as the F1R branch; only the slot addresses
                    // differ, and these are also 35 apart (1276 - 1241).
                    iAddress = (int)loc;
                    mFramData.ClearSetRawData();
                    mFramData.Set1ByteInt(iAddress);
                    mFramData.SetString(cableName, 20);
                    mFramData.Set1ByteInt((int)CableVerification.Pass);
                    mFramData.Set2ByteInt(vbusValue);
                    mFramData.Set2ByteInt(cc2Value);
                    mFramData.Set2ByteInt(cc1Value);
                    mFramData.Set2ByteInt(vbusValue);
                    mFramData.Set2ByteInt(cc2Value);
                    mFramData.Set2ByteInt(cc1Value);

                    uint add = address;
                    if (loc == IrDropCableLocation.UserPort)
                        add = address;
                    else if (loc == IrDropCableLocation.CCCableSinkPort)
                        add = address1;
                    else if (loc == IrDropCableLocation.PPSCableSourcePort)
                        add = address2;
                    else if (loc == IrDropCableLocation.PPSCableSinkPort)
                        add = address3;

                    flag = mFramData.Write(mFramData.SetRawData, mFramData.SetRawData.Count, add);
                }
 
            }

            catch (Exception ex)
            {
                // Any exception is logged and reported as false.
                flag = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information, "IRDropUpdate : UpdateIrDropValues()" + ex);
            }

            return flag;
        }

        /// <summary>
        /// This method is used to write the proper addresses with the input values which are obtained fromthe 
        /// combined VBus off;sets
        /// </summary>        
        /// <param name="idata">List of Integer Values</param>
        /// <returns></returns>
        public bool UpdateOffsetValues(List<int> idata)
        {
            // The result reflects only the last write. An empty list writes nothing and returns
            // false. Exceptions are not caught here.
            bool flag = false;
            uint add = 467;
            for (int i = 0; i < idata.Count; i++)
            {
                // Each value takes two bytes but slots are four apart, so values land at 467, 471,
                // 475 and so on.
                flag = mFramData.Write(idata[i], FramByte.TWO, add);
                add = add + 4;

            }
            return flag;
        }

        /// <summary>
        /// This method is used to update VBUS Sense Information by writing it to FRAM memory.
        /// </summary>
        /// <param name="port1VBUSSense">VBUS Sense Value for port 1</param>
        /// <param name="port2VBUSSense">VBUS Sense Value for port 2</param>
        /// <returns></returns>
        public bool UpdateVBUSSenseValues(Int32 port1VBUSSense, Int32 port2VBUSSense)
        {
            bool result = false;
            try
            {
                // Port 1 goes to bytes 2417-2418 and port 2 to 2419-2420, written in one call.
                uint startAddress = 2417;
                mFramData.ClearSetRawData();
                mFramData.Set2ByteInt(port1VBUSSense);
                mFramData.Set2ByteInt(port2VBUSSense);
                result = mFramData.Write(mFramData.SetRawData, mFramData.SetRawData.Count, startAddress);
            }
            catch (System.Exception ex)
            {
                // After logging, result is still false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return result;
        }
    }
}
