/*
 * Runs a power adapter identification check against a device under test (DUT) in two passes.
 * Configure sets the tester to message revision 2 and simulates a PD contract. Validate then reads
 * the captured CC-line messages, requires the negotiated revision to be PD3.0 or higher, sends
 * Discover Identity and checks the reply. It then switches the tester to message revision 1,
 * negotiates again and requires a revision below PD3.0. Next it requests a data role swap from UFP
 * to DFP and repeats Discover Identity under VDM revision 0. Each step adds a numbered
 * PDTestResult to ObjTestResults, and a failed revision or swap check ends Validate early.
 */
using System;
using System.Collections.Generic;


using SelvaDex;
using BeltaRex;
using PelvoTec;

using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.CBChargerTest
{
    internal class CBC_TID_1_Power_Adapter_Identification_old : CBChargerTests
    {
        /// <summary>
        /// Sets the tester's VDM revision number to 1 at construction, before Configure runs, so
        /// the first Discover Identity exchange in Validate uses it; Validate changes it to 0 for
        /// the last exchange.
        /// </summary>
        public CBC_TID_1_Power_Adapter_Identification_old(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objCBHelper)
            :base(objTestCaseDetails,objCommonConfi, objCBHelper)
        {
            ObjCommonConfi.objTester.SetVDMRevNum(1, true);
        }

        /// <summary>
        /// Returns true only when PreConfig succeeds and the simulated contract reports success. On
        /// a failed contract, the ReturnStatus error text and result are copied into the test case
        /// result. Any exception is logged and yields false.
        /// </summary>
        override public bool Configure()
        {
            bool bStatus = false;
            try
            {
                String strTestCaseName = "CBC_TID_1_Power_Adapter_Identification";

                //-- Update required test parameters
                if (!PreConfig())
                    return false;

                // Per the step texts in Validate, revision 2 makes the tester a PD3.0 sink for
                // this contract, which Validate's first revision check relies on.
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, true);

                // The same 500 wait between a revision change and a contract simulation is
                // repeated in Validate after switching to revision 1.
                ObjCommonConfi.WaitFor(500);

                // Rp 3A contract on SOP with an expected message count of 2; the messages it
                // leaves in m_StrmSrv are what Validate reads first.
                ReturnStatus objReturnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Adaptive_Présence_Sensation_contrôleurs, RpValue.Rp_3A_0, null, new Configure_PDC(MsgType.SOP),
                    strTestCaseName, false, ChannelList, true, iEstMsgCnt: 2);
                if (objReturnStatus.Status)
                {
                    bStatus = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                }
            }
            catch (System.Exception exp)
            {
                bStatus = false;
                CB_TestEngine.LogExceptionIntoDebugLogger(exp);
            }
            return bStatus;
        }

        /// <summary>
        /// Every exit returns ObjTestCaseDetails.TestResultObject, while step results go to
        /// ObjTestResults. An exception is only logged, so steps added before it remain in
        /// ObjTestResults.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                ReturnStatus objReturnStatus = null;
                String strTestCaseName = "CBC_TID_1_Power_Adapter_Identification";

                List<PDMessage> lstPDMsgsTemp = new List<PDMessage>();

                PDTestResult objMainTestCase1 = new PDTestResult("Step [1-3] : PD specification revision check - Tester as PD3.0 Sink", 1);

                lstPDMsgsTemp = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                // The revision is read from the Get_Sink_Cap message in the whole capture from
                // Configure's contract; below PD30 the DUT answered in PD2.0, and Validate stops
                // after recording the failure.
                double iPDSpec = ObjCBHelper.ValidtePDSpecRev(lstPDMsgsTemp, objMainTestCase1, MsgType.Get_Sink_Cap);
                if (iPDSpec < (int)PD_Spec_Revision.PD30)
                {
                    objMainTestCase1.UpdateTestDesc("[FAIL] : DUT response with PD2.0 mode [Expected PD3.0 mode]");
                    objMainTestCase1.UpdateTestResult(TestResult.FAIL);
                    ObjTestResults.AddTest(objMainTestCase1);
                    return ObjTestCaseDetails.TestResultObject;
                }
                else
                {
                    //-- Step[2] : Add the valid result to Test report
                    objMainTestCase1.UpdateTestDesc("[PASS] : DUT established PD contract negotiation in PD3.0 mode");
                    ObjTestResults.AddTest(objMainTestCase1);
                    //-- Step[3] : Send the Discover ID message and Validate the response
                    //-- Step[4-1] : as PD3.0 Sink
                    ObjCBHelper.Initiate_Discov_ID_Msg(1);
                    // Waits, with a limit of 10, for a Discover Identity initiator message on SOP.
                    // The reply is then validated against the full capture, which still includes
                    // the first contract.
                    ObjCommonConfi.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.SOP), 10);
                    //-- Validate the Discover ID response
                    List<PDMessage> lstPDMsgs = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;                    
                    
                    PDTestResult objMainTestCase2 = new PDTestResult("Step [4-5] : Tester sends Discover-ID message and validates the DUT's response message", 2);
                    bool valid = ObjCBHelper.Valiate_discov_ID_Response(objMainTestCase2, lstPDMsgs);
                    ObjTestResults.AddTest(objMainTestCase2);

                    // Capture length taken before the second contract so later checks see only
                    // packets from this index onward; e.g. with 40 messages captured so far,
                    // packets 40 and later are checked.
                    int nCCLineMsgsCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;


                    //-- Step[5-1] : Switching RxSpec as PD2.0 Sink
                    ObjCommonConfi.objTester.SetTesterMsgRevNum(1, true);
                    ObjCommonConfi.WaitFor(500);
                    //-- Step[5-2] : PD Contract
                    PDTestResult objMainTestCase3 = new PDTestResult("Step [6-7] : PD specification revision check - Tester as PD2.0 Sink", 3);
                    // Same contract parameters as Configure except the flag just after
                    // ChannelList, which is false here.
                    objReturnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Adaptive_Présence_Sensation_contrôleurs, RpValue.Rp_3A_0, null, new Configure_PDC(MsgType.SOP),
                        strTestCaseName, false, ChannelList, false, iEstMsgCnt: 2);
                    if (objReturnStatus.Status)
                    {
                        //-- Validate SPEC Revision Check. In PD2.0, DUT should not negotiate PD3.0 mode
                        List<PDMessage> lstPacketsAfterSwitching2 = ObjCBHelper.GetRangeCCLinePacketsBetweenRange(nCCLineMsgsCount, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                        // This time the revision is read from the Request message among the new
                        // packets only; PD30 or higher fails because the DUT should have
                        // negotiated PD2.0 with the tester.
                        iPDSpec = ObjCBHelper.ValidtePDSpecRev(lstPacketsAfterSwitching2, objMainTestCase3, MsgType.Request);
                        if (iPDSpec >= (int)PD_Spec_Revision.PD30)
                        {
                            objMainTestCase3.UpdateTestResult(TestResult.FAIL);
                            objMainTestCase3.UpdateTestDesc("[FAIL] : DUT response with PD3.0 mode [Expected PD2.0 mode]");
                            ObjTestResults.AddTest(objMainTestCase3);
                            return ObjTestCaseDetails.TestResultObject;
                        }
                        else
                        {
                            //-- Step[2] : Add the valid result to Test report
                            objMainTestCase3.UpdateTestResult(TestResult.PASS);
                            objMainTestCase3.UpdateTestDesc("[PASS] : DUT established PD contract negotiation in PD2.0 mode");
                            ObjTestResults.AddTest(objMainTestCase3);
                        }

                        //-- Step[3-1] : applying DR_SWAP
                        ObjCommonConfi.objTester.SendDRSwap(DR_SWAP_ENUM.UFP_TO_DFP);
                        // The wait comes before ValidateDR_Swap, which scans the whole CC-line log
                        // rather than a range.
                        ObjCommonConfi.WaitFor(2000);
                        //-- Step[3-2] : Validating DR_Swap
                        PDTestResult objMainTestCase4 = new PDTestResult("Step [8] Validate DR_Swap check", 4);
                        bool bIsDRSwapProper = ObjCBHelper.ValidateDR_Swap(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, objMainTestCase4);
                        if (bIsDRSwapProper)
                        {
                            ObjTestResults.AddTest(objMainTestCase4);
                            //-- Step[4-1] : Discover ID
                            //-- Step[4-2] : Send the Discover ID message and Validate the response
                            nCCLineMsgsCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;


                            // VDM revision 0 replaces the 1 set in the constructor for this
                            // exchange.
                            ObjCommonConfi.objTester.SetVDMRevNum(0, true);
                            ObjCBHelper.Initiate_Discov_ID_Msg(1);
                            ObjCommonConfi.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.SOP), 10);

                            List<PDMessage> lstPacketsAfterSwitching = ObjCBHelper.GetRangeCCLinePacketsBetweenRange(nCCLineMsgsCount, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                            PDTestResult objMainTestCase5 = new PDTestResult("Step [9] : Tester sends Discover-ID message and validates the DUT's response message", 5);
                            valid = ObjCBHelper.Valiate_discov_ID_Response(objMainTestCase5, lstPacketsAfterSwitching);

                            // Step 5 is marked PASS here only when the helper returns true;
                            // otherwise this method sets no result for it.
                            if (valid)
                                objMainTestCase5.UpdateTestResult(TestResult.PASS);

                            ObjTestResults.AddTest(objMainTestCase5);
                        }
                        else
                        {
                            ObjTestResults.AddTest(objMainTestCase4);
                            return ObjTestCaseDetails.TestResultObject;
                        }

                    }
                    else
                    {
                        // A failed second contract records the ReturnStatus error on step 3 and
                        // skips the DR swap and second Discover Identity steps.
                        objMainTestCase3.UpdateTestResult(objReturnStatus.PDCtestRes);
                        objMainTestCase3.UpdateTestDesc(objReturnStatus.GetError());
                        ObjTestResults.AddTest(objMainTestCase3);
                    }
                }
            }
            catch (System.Exception exp)
            {
                CB_TestEngine.LogExceptionIntoDebugLogger(exp);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
