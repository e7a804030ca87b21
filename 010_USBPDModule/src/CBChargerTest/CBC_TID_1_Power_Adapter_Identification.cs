/*
 * Checks which PD revisions the DUT reports and whether it answers identity discovery in each.
 * Configure sets the tester's message revision to 2 and negotiates a contract, recording any
 * failure in the test result. Validate reads the revision from that contract and, if it matches,
 * runs Discover Identity. It then switches the tester to revision 1, renegotiates, checks the
 * revision again and tries a DR swap; only a successful swap leads to a second Discover Identity
 * at VDM revision 0. Packet counts taken before each step restrict later checks to packets that
 * arrived after it.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    internal class CBC_TID_1_Power_Adapter_Identification : CBChargerTests
    {
        public CBC_TID_1_Power_Adapter_Identification(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objCBHelper) : base(objTestCaseDetails, objCommonConfi, objCBHelper)
        {
            ObjCommonConfi.objTester.SetVDMRevNum(1);//set VDM Revision number 1.0 during the tester initalization all over the test functions.

        }
        /// <summary>
        /// Returns true only when PreConfig succeeds and the contract simulation reports success.
        /// On a failed simulation, its error text and result are copied into the test result.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = false;

            try
            {
                if (PreConfig() == false)
                {
                    return bStatus;
                }
                string testValue = GetType().Name;

                ObjCommonConfi.objTester.SetTesterMsgRevNum(2);
                ObjCommonConfi.WaitFor(500);
                ReturnStatus statusObj = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.AssertionPktVin3_3, RpValue.R3_0AMPS, null, new Configure_PDC(MsgType.PD3_SourceCapabilities), testValue, false, ChannelList, true);
                if (statusObj.Status == true)
                {
                    bStatus = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(statusObj.GetError(), -1, false);
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(statusObj.PDCtestRes);
                }

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, ex.StackTrace);
            }

            return bStatus;
        }

        public override PDTestResult Validate()
        {
            try
            {
                ReturnStatus retstatus = null;
                string testValue = GetType().Name;
                PDTestResult PDSpecRetPD30ResTest1 = new PDTestResult("MFG : PD specification revision 3.0 check", 1);
                PDTestResult PDSpecRetPD20ResTest2 = new PDTestResult("MFG : PD specification revision 2.0 check", 2);
                List<PDMessage> CCLinePktsList = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                // The helper's return value is the revision read from Source_Cap packets: the code
                // treats 2 as PD 3.0 and 1 as PD 2.0.
                double PDSpecRev = ObjCBHelper.ValidtePDSpecRev(CCLinePktsList, PDSpecRetPD30ResTest1, MsgType.Source_Cap);
                if (PDSpecRev == 2)
                {
                    PDSpecRetPD30ResTest1.UpdateTestResult(TestResult.Pass);
                    ObjCBHelper.Initiate_Discov_ID_Msg(1);
                    // Waits up to 10 for an acknowledged Discover Identity reply before the CC
                    // line packets are checked.
                    ObjCommonConfi.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Reply_ACK), timeout_s: 10);
                    PDTestResult VDMComRespTest = new PDTestResult("Identification #1: Discover_ID message response check for PD3.0 mode", "");
                    List<PDMessage> PackList = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                    ObjCBHelper.Valiate_Discover_ID_Response(VDMComRespTest, PackList);
                    PDSpecRetPD30ResTest1.AddTest(VDMComRespTest);
                }
                else
                {
                    PDSpecRetPD30ResTest1.UpdateTestDesc("This DUT is not respond with PD3.0 mode", -1, false);
                    PDSpecRetPD30ResTest1.UpdateTestResult(TestResult.Fail);
                }
                // Counts the packets already captured so the PD 2.0 checks below only look at
                // packets that arrive after renegotiation.
                int ccPktsCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                ObjCommonConfi.objTester.SetTesterMsgRevNum(1);//to PD2.0 mode
                ObjCommonConfi.WaitFor(500);
                retstatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.AssertionPktVin3_3, RpValue.R3_0AMPS, null, new Configure_PDC(MsgType.PD3_SourceCapabilities), testValue, false, ChannelList, false);
                if (retstatus.Status == true)
                {
                    List<PDMessage> ccPackList = ObjCBHelper.GetRangeCCLinePacketsBetweenRange(ccPktsCnt, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);//See only PD2.0 version and check with the PD spec revision
                    PDSpecRev = ObjCBHelper.ValidtePDSpecRev(ccPackList, PDSpecRetPD20ResTest2, MsgType.PD2_SourceCapabilities);
                    if (PDSpecRev == 1)
                    {
                        PDSpecRetPD20ResTest2.UpdateTestResult(TestResult.Pass);
                        ObjCommonConfi.objTester.SendDRSwap(DR_SWAP_ENUM.UFPSwitchCmd);
                        ObjCommonConfi.WaitFor(2000);

                        //Verify the DR swap report.
                        PDTestResult DRsawpResponseRes = new PDTestResult("Behaviors #3: DR_Swap check for PD2.0 mode", "");
                        PDTestResult PDComVDMRespPD20 = new PDTestResult("Identification #2: Discover_ID message response check for PD2.0 mode", "");
                        bool DrswapStatus = ObjCBHelper.ValidateDR_Swap(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, DRsawpResponseRes);
                        // Discover Identity is retried at VDM revision 0 only after a successful
                        // swap. A fresh packet count keeps the earlier swap traffic out of that
                        // check.
                        if (DrswapStatus == true)//if DRswap successfully done
                        {
                            ccPktsCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                            ObjCommonConfi.objTester.SetVDMRevNum(0);
                            ObjCBHelper.Initiate_Discov_ID_Msg(1);
                            ObjCommonConfi.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Reply_ACK), timeout_s: 10);
                            List<PDMessage> CCLinPacket = ObjCBHelper.GetRangeCCLinePacketsBetweenRange(ccPktsCnt, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);//See only PD2.0 version and check with the PD spec revision
                            ObjCBHelper.Valiate_Discover_ID_Response(PDComVDMRespPD20, CCLinPacket);
                        }
                        // Both sub-results are attached even when the swap fails, in which case
                        // the Discover Identity result has had no check run on it.
                        PDSpecRetPD20ResTest2.AddTest(DRsawpResponseRes);
                        PDSpecRetPD20ResTest2.AddTest(PDComVDMRespPD20);

                    }
                    else
                    {
                        PDSpecRetPD20ResTest2.UpdateTestDesc("This DUT is not respond with PD2.0 mode", -1, false);
                        PDSpecRetPD20ResTest2.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    PDSpecRetPD20ResTest2.UpdateTestDesc("PD contract negotiation faild for PD2.0 mode", -1, false);
                    PDSpecRetPD20ResTest2.UpdateTestResult(TestResult.Fail);
                }

                // Both top-level results are added in every path that does not throw. An exception
                // skips these lines, and the returned result then holds only what Configure wrote.
                ObjTestCaseDetails.TestResultObject.AddTest(PDSpecRetPD30ResTest1);
                ObjTestCaseDetails.TestResultObject.AddTest(PDSpecRetPD20ResTest2);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, ex.StackTrace);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
