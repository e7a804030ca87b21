using System;
using System.Collections.Generic;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>E-load operation of ConfigEload.</summary>
    public enum E_Loadoperations
    {
        CONTINUOUS,
        PULSED
    }

    /// <summary>Message groups and e-load configuration of the controller.</summary>
    public partial class PD_Controller
    {
        const byte CMD_GROUP_CONFIG = 0x71;
        const byte CMD_ELOAD_CONFIG = 0x72;

        /// <summary>
        /// Sends a message group to the tester as one configuration write:
        /// 71 [category] [cfgType] [count], then per message [flags] [sop] [TxTimer LE16]
        /// [RxExpTimer LE16] [length] [MsgHdrPld...]; flags bit 0 PD message, bit 1 reply expected,
        /// bit 2 tester command.
        /// </summary>
        public bool ConfigGroupMsgs(FwMsgGrp msgGrp, FwMsgGroupCategory msgGroupCategory = FwMsgGroupCategory.Default)
        {
            try
            {
                List<byte> wBuffer = new List<byte> { CMD_GROUP_CONFIG, (byte)msgGroupCategory, (byte)msgGrp.cfgType, (byte)msgGrp.msgList.Count };
                foreach (FwMsgCfg msg in msgGrp.msgList)
                {
                    wBuffer.Add((byte)((msg.IsPDMessage ? 1 : 0) | (msg.ExpectResponse ? 2 : 0) | (msg.IsTesterCommand ? 4 : 0)));
                    wBuffer.Add((byte)msg.sopType);
                    wBuffer.AddRange(new[] { (byte)msg.TxTimer, (byte)(msg.TxTimer >> 8), (byte)msg.RxExpTimer, (byte)(msg.RxExpTimer >> 8) });
                    wBuffer.Add((byte)msg.MsgHdrPld.Count);
                    wBuffer.AddRange(msg.MsgHdrPld);
                }
                return WriteReg(DEST_CONFIG, 0x00, wBuffer.ToArray(), wBuffer.Count, "ConfigGroupMsgs :" + msgGroupCategory);
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> ConfigGroupMsgs()", ex);
                return false;
            }
        }

        /// <summary>
        /// Sets e-load eloadIndex: 72 [index] [on] [operation] [current mA LE16] [VCONN load on]
        /// [load %] [VCONN loading] [instant OCP]. Returns 1 when written, 0 otherwise.
        /// </summary>
        public int ConfigEload(int eloadIndex, double current, bool enable = false, E_Loadoperations operation = E_Loadoperations.CONTINUOUS,
                               bool enableVconnLoad = false, int LoadPecentage = 100, VCONNLoading vCONNLoading = VCONNLoading.VCONN_Off, bool doInstantOCP = false)
        {
            int milliAmps = (int)Math.Round(current * 1000);
            byte[] wBuffer = new byte[] { CMD_ELOAD_CONFIG, (byte)eloadIndex, (byte)(enable ? 1 : 0), (byte)operation,
                                          (byte)milliAmps, (byte)(milliAmps >> 8), (byte)(enableVconnLoad ? 1 : 0),
                                          (byte)LoadPecentage, (byte)vCONNLoading, (byte)(doInstantOCP ? 1 : 0) };
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, "ConfigEload") ? 1 : 0;
        }
    }
}
