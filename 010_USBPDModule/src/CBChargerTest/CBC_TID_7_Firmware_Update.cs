/*
 * Tests the firmware-update exchange with a charger. The tester's message revision is set and a PD
 * contract is simulated with the DUT. Validate then has the tester send a Firmware_Update_Request
 * and searches the CC-line capture for that request and for a Firmware_Update_Response. Results
 * are written onto the test case result object, and exceptions only reach the debug log.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    class CBC_TID_7_Firmware_Update : CBChargerTests
    {
        public CBC_TID_7_Firmware_Update(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objCBHelper) : base
            (objTestCaseDetails, objCommonConfi, objCBHelper)
        {
            // The constructor sets the revision with false as the second argument. Configure sets
            // it again with true before simulating the contract.
            ObjCommonConfi.objTester.SetTesterMsgRevNum(2, false);
        }
        /// <summary>
        /// please configure the tester module
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Starts as true, so an exception inside the try still returns true. Only a failed
            // contract returns false.
            bool blnReturnVal = true;
            try
            {
                string strTestName = "CBC_TID_8_Firmware_Update";
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, true);
                ObjCommonConfi.WaitFor(500);
                ReturnStatus returnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PRL_AS_SNK_6, RpValue.Rp_3_0A_5V, null, new Configure_PDC(MsgType.Source_Capabilities),
                    strTestName, false, ChannelList, true, 2, 8, false, false, true, false, false, true,true);
                if (returnStatus.Status)
                {

                }
                else
                {
                    blnReturnVal = false;
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(returnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(returnStatus.PDCtestRes);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "CB.TID.8.Firmware_Update -->> Configure() -->>" + ex.ToString());
            }
            return blnReturnVal;
        }

        /// <summary>
        /// Validation
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            try
            {
                // The capture size before anything is sent. Both searches below start at one less
                // than this, the index of the last message already captured.
                int intSourceCapReqPacketIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                // send the FWUpdate message
                FwMsgGrp grpFwUpdate = new FwMsgGrp();
                // The group holds a single Firmware_Update_Request on SOP with TxTimer 300. It is
                // loaded into the tester before the controller is switched to Pseudo_FWUpdate, and
                // the capture is read after that switch.
                FwMsgCfg msgFWUpdateCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_PKT, false);
                msgFWUpdateCfg.TxTimer = 300;
                msgFWUpdateCfg.UpdateHeader(MsgType.Firmware_Update_Request, 2, 0, true);
                grpFwUpdate.msgList.Add(msgFWUpdateCfg);
                grpFwUpdate.cfgType = FwMsgCfgType.FW_CFG_MSG;
                ObjCommonConfi.objTester.ConfigGroupMsgs(grpFwUpdate);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Pseudo_FWUpdate);
                ObjCBHelper.Read_All_Packets_Dynamic_Delay(360, 6);


                ValidateMsgSeq objValidateMsg = new ValidateMsgSeq(MsgType.Firmware_Update_Request, true, 0, SOP_TYPE.SOP_PKT, 0, MsgTypeSec.Instance_22);

                // filter the specific message
                PDMessage pdMsgReq = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, objValidateMsg, (intSourceCapReqPacketIndex) - 1, true);

                // A missing request is reported as WARN and attributed to the tester, not to the
                // DUT.
                if (pdMsgReq != null)
                {
                    // check for the firmware update response
                    ValidateMsgSeq objResponse = new ValidateMsgSeq(MsgType.Firmware_Update_Response, true, 0, SOP_TYPE.SOP_PKT, 0, MsgTypeSec.Instance_22);
                    PDMessage pdMsgResponse = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, objResponse, (intSourceCapReqPacketIndex) - 1);

                    // With the request found, a response gives WARN and no response gives PASS.
                    if (pdMsgResponse != null)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.WARN);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test case under development");
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Tester failed to send the Firmware update request");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.WARN);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "CB.TID.8.Firmware_Update -->> Validate() -->>" + ex.ToString());
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
