/*
 * Builds message sequences for a USB PD tester. Config_Consistency_Tests6 returns a one-entry
 * group holding a DRSwap message built from a header, or null on error.
 * Config_TD_PD_VNDI_E6_Sink_Capabilities sends a DiscoverModes vendor message, then builds and
 * registers a three-entry group with preloaded payloads, applies a sink configuration, waits out
 * the group's timing plus fixed delays, and requests a DFP data-role swap.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        public FwMsgGrp Config_Consistency_Tests6()
        {
            // Tester communication is off while the group is assembled and is turned back on only
            // after the entry is added, so an exception leaves it off.
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwMsgGrp = null;
            try
            {
                fwMsgGrp = new FwMsgGrp();
                //3 Construct the sequence
                fwMsgGrp.cfgType = FwMsgCfgType.TX_MANY__RX_MANY;
                FwMsgCfg fwMsgCfg_GoodCRC = new FwMsgCfg(sop: SOP_TYPE.SOP, txEn: true);
                fwMsgCfg_GoodCRC.UpdateHeader(MsgType.DRSwap, 1, 0, false);
                fwMsgGrp.msgList.Add(fwMsgCfg_GoodCRC);
                objTester.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                // On any exception the caller gets null rather than a partly built group.
                fwMsgGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "DeterministicTestEngine->Config_Consistancy_Tests6() " + ex?.ToString());
            }
            return fwMsgGrp;
        }

        public void Config_TD_PD_VNDI_E6_Sink_Capabilities()
        {
            try
            {
                objTester.SendCommand(new PDCommandParameter(msgType: MsgType.Vendor_Defined, pdPort: SOP_TYPE.SOP, vdmCMD: VDM_CMD.DiscoverModes, p2ArgMsgHdrExt: 0));
                // Send Request 
                objTester.IsTesterCommEn = false;
                FwMsgGrp fwMsgGrp = new FwMsgGrp();
                fwMsgGrp.cfgType = FwMsgCfgType.TX_MANY__RX_MANY;
                // No message in this group is sent from a built header: each entry carries a loaded
                // payload.
                FwMsgCfg fwMsgCfg_Response = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Each entry takes its bytes from objTester.m_databuffer_PDC right after a
                // SetControllerConfiguration call, so each load must come before its AddRange and
                // the three load-and-copy pairs must keep this order.
                objTester.SetControllerConfiguration(ControllerConfigEnum.LOAD_E6_VNDI_4_SRCcap);
                fwMsgCfg_Response.TxTimer = 2000;
                fwMsgCfg_Response.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg_Response);

                FwMsgCfg fwMsgCfg_Request = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                objTester.SetControllerConfiguration(ControllerConfigEnum.LOAD_E5_SOP__1REQ_VDM);
                fwMsgCfg_Request.TxTimer = 500;
                fwMsgCfg_Request.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg_Request);

                FwMsgCfg fwMsgCfg_Resp_ACK = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                objTester.SetControllerConfiguration(ControllerConfigEnum.LOAD_E6_VNDI_1_ACK);
                fwMsgCfg_Resp_ACK.TxTimer = 500;
                fwMsgCfg_Resp_ACK.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg_Resp_ACK);
                objTester.IsTesterCommEn = true;

                // The group is registered before the sink configuration is applied, and the first
                // wait uses the group's own total Tx/Rx time before the fixed waits around the DR
                // swap.
                objTester.ConfigGroupMsgs(fwMsgGrp, BeltaRex.FwMsgGroupCategory.CommonSetting);
                objTester.SetControllerConfiguration(ControllerConfigEnum.EDPS_WITH_SINK_PD_VNDI_5_SINKCAP);
                objTstrComm.WaitFor(fwMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(3000);
                objTester.SendDRSwap(DR_SWAP_ENUM.DFP_SEND);
                objTstrComm.WaitFor(3000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "DeterministicTestEngine->Config_TD_PD_VNDI_E5_Source_Capabilities() " + ex?.ToString());
            }
        }



    }
}
