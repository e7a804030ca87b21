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
        /// [load %] [VCONN loading] [instant OCP] [maximum loading voltage, % of the contract; 0 none].
        /// LoadingMode, when given, is the VCONN loading (the tester configuration's name for it).
        /// Returns 1 when written, 0 otherwise.
        /// </summary>
        public int ConfigEload(int eloadIndex, double current, bool enable = false, E_Loadoperations operation = E_Loadoperations.CONTINUOUS,
                               bool enableVconnLoad = false, int LoadPecentage = 100, VCONNLoading vCONNLoading = VCONNLoading.VCONN_Off, bool doInstantOCP = false,
                               VCONNLoading? LoadingMode = null, int maxLoadingVoltage = 0)
        {
            int milliAmps = (int)Math.Round(current * 1000);
            byte[] wBuffer = new byte[] { CMD_ELOAD_CONFIG, (byte)eloadIndex, (byte)(enable ? 1 : 0), (byte)operation,
                                          (byte)milliAmps, (byte)(milliAmps >> 8), (byte)(enableVconnLoad ? 1 : 0),
                                          (byte)LoadPecentage, (byte)(LoadingMode ?? vCONNLoading), (byte)(doInstantOCP ? 1 : 0), (byte)maxLoadingVoltage };
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, "ConfigEload") ? 1 : 0;
        }

        /// <summary>ConfigEload on the e-load of the line an LSADC channel measures: VBUS or VCONN (CC) of port A or B.</summary>
        public int ConfigEload(AppFrameWork.LSADC_Channel channel, double current, bool enable = false, E_Loadoperations operation = E_Loadoperations.CONTINUOUS,
                               bool enableVconnLoad = false, int LoadPecentage = 100, VCONNLoading vCONNLoading = VCONNLoading.VCONN_Off, bool doInstantOCP = false)
        {
            C2EloadInd eload;
            switch (channel)
            {
                case AppFrameWork.LSADC_Channel.PORTA_CC1_VOLTAGE: case AppFrameWork.LSADC_Channel.PORTA_CC2_VOLTAGE:
                case AppFrameWork.LSADC_Channel.PORTA_CC1_CURRENT: case AppFrameWork.LSADC_Channel.PORTA_CC2_CURRENT:
                    eload = C2EloadInd.PortA_VCONN; break;
                case AppFrameWork.LSADC_Channel.PortB_CC1_VOLTAGE: case AppFrameWork.LSADC_Channel.PortB_CC2_VOLTAGE:
                case AppFrameWork.LSADC_Channel.PortB_CC1_CURRENT: case AppFrameWork.LSADC_Channel.PortB_CC2_CURRENT:
                    eload = C2EloadInd.PortB_VCONN; break;
                case AppFrameWork.LSADC_Channel.PortB_VBUS_VOLTAGE: case AppFrameWork.LSADC_Channel.PortB_VBUS_CURRENT:
                    eload = C2EloadInd.PortB_VBUS; break;
                default:
                    eload = C2EloadInd.PortA_VBUS; break;
            }
            return ConfigEload((int)eload, current, enable, operation, enableVconnLoad, LoadPecentage, vCONNLoading, doInstantOCP);
        }
    }
}
