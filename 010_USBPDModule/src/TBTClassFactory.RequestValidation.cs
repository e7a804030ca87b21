/*
 * Checks a captured USB PD message log for one tester-driven power contract request, and merges
 * sub-results into a parent result. ValidateRequestAMS finds the first tester Request and then
 * checks six messages in order: the Request, the UUT's GoodCRC, the UUT's Accept, the tester's
 * GoodCRC, the UUT's PS_RDY and the tester's final GoodCRC. At the first missing step it writes a
 * description and an outcome to the given PDTestResult. All message lookups go through the shared
 * objComm.objHelper. AddTestResult attaches a sub-result to a base result unless that sub-result
 * was skipped.
 */
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using System;
using System.Collections.Generic;


namespace USB_PDModule
{
    public partial class TBTClassFactory 
    {
        
        #region PD3.0 Contract Profile EPR

        /// <summary>
        /// This is a generic request validation fn. It validates the Request with GoodCRC, Accept and PS_RDY.
        /// </summary>
        /// <param name="pdMsgs">This parameter lists the of all messages captured</param>
        /// <param name="testResult">Test result to be logged</param>
        /// <param name="index">current index</param>
        private void ValidateRequestAMS(List<PDMessage> pdMsgs, PDTestResult testResult, int index)
        {
            // Any exception is only written to the debug log. The caller sees no error, and
            // testResult keeps whatever state it held before the exception.
            try
            {
                // A null or empty capture goes to the outer else branch, which reports Failed
                // together with the PDO index.
                if (pdMsgs != null && pdMsgs.Count > 0)
                {
                    // This stays false when the list holds messages but none is a Request sent by
                    // the tester. It is checked once the loop ends.
                    Boolean bValidRequestPD = false;

                    for (int iX = 0; iX < pdMsgs.Count; iX++)
                    {
                        // Only a Request sent by the tester starts validation. Requests sent by
                        // the UUT, and all other message types, are passed over.
                        if (pdMsgs[iX].msgType == MsgType.Msg_Request && pdMsgs[iX].IsTesterMsg == true)
                        {
                            bValidRequestPD = true;

                            //Validate Request Message verb and GoodCRC
                            int iSourceIndex = 0;
                            bool bTesterRequest = false;
                            // The Request's ActualGlobalIndex anchors the search for its
                            // acknowledgement. The reply must be a GoodCRC with IsTesterMsg false,
                            // meaning the UUT sent it.
                            PDMessage pdMsgRespone = objComm.objHelper.VerifyGoodCRCresponse(pdMsgs, MsgType.Msg_Request, pdMsgs[iX].ActualGlobalIndex, true, out iSourceIndex, out bTesterRequest, true);
                            if (pdMsgRespone != null && pdMsgRespone.msgType == MsgType.Msg_GoodCRC && pdMsgRespone.IsTesterMsg == false)
                            {
                                //Validate Accept Message verb, Goodcrc
                                ValidateMsgSeq objValidMsgSeqBlk = new ValidateMsgSeq(MsgType.Msg_Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Data);

                                int dataobjcntA = 0;
                                // The sequence block is keyed on the Request, so the helper
                                // returns the message that answers it. Anything other than an
                                // Accept from the UUT is logged as Error.
                                PDMessage pdMsg = objComm.objHelper.GetPDMsgResponseFromList(pdMsgs, objValidMsgSeqBlk.iPktIndex, objValidMsgSeqBlk, out dataobjcntA, true, true);
                                if (pdMsg != null && pdMsg.msgType == MsgType.Msg_Accept && pdMsg.IsTesterMsg == false)
                                {
                                    int iSourceIndex1 = 0;
                                    Boolean bTestRequest1 = false;
                                    // The sender flips here. The Accept came from the UUT, so its
                                    // GoodCRC must come from the tester (IsTesterMsg true).
                                    PDMessage pdMesgRsp = objComm.objHelper.VerifyGoodCRCresponse(pdMsgs, MsgType.Msg_Accept, pdMsg.ActualGlobalIndex, false, out iSourceIndex1, out bTestRequest1, true);
                                    if (pdMesgRsp != null && pdMesgRsp.msgType == MsgType.Msg_GoodCRC && pdMesgRsp.IsTesterMsg == true)
                                    {
                                        //Validate PS_RDY
                                        objValidMsgSeqBlk = new ValidateMsgSeq(MsgType.Msg_Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Data);
                                        int dataobjcntB = 0;
                                        // The block is rebuilt around the Accept, so this lookup
                                        // returns what follows it. It must be a PS_RDY sent by the
                                        // UUT.
                                        pdMsg = objComm.objHelper.GetPDMsgResponseFromList(pdMsgs, objValidMsgSeqBlk.iPktIndex, objValidMsgSeqBlk, out dataobjcntB, false, true);
                                        if (pdMsg != null && pdMsg.msgType == MsgType.Msg_PS_RDY && pdMsg.IsTesterMsg == false)
                                        {
                                            // Validate GoodCRC
                                            int iSourceIndex2 = 0;
                                            Boolean bTestRequest2 = false;
                                            pdMesgRsp = objComm.objHelper.VerifyGoodCRCresponse(pdMsgs, MsgType.Msg_PS_RDY, pdMsg.ActualGlobalIndex, false, out iSourceIndex2, out bTestRequest2, true);
                                            if (pdMesgRsp != null && pdMesgRsp.msgType == MsgType.Msg_GoodCRC && pdMesgRsp.IsTesterMsg == true)
                                            {
                                                // Passed is set only when every step of the chain
                                                // was found with the expected message type and
                                                // sender.
                                                testResult.UpdateTestResult(TestResult.Passed);
                                                testResult.UpdateTestDesc("[PASS]: Highest PDO request", -1, false);
                                            }
                                            else
                                            {
                                                testResult.UpdateTestDesc(string.Format("Tester failed to send GoodCRC to {0} message", pdMsg.msgType.DeclaredName()), -1, false);
                                                testResult.UpdateTestResult(TestResult.Error);
                                            }
                                        }
                                        else
                                        {
                                            testResult.UpdateTestDesc(string.Format("UUT failed to respond to {0} message", MsgType.Msg_Accept.DeclaredName()), -1, false);
                                            testResult.UpdateTestResult(TestResult.Error);
                                        }
                                    }
                                    else
                                    {
                                        testResult.UpdateTestDesc(string.Format("Tester failed to send GoodCRC to {0} message", pdMsg.msgType.DeclaredName()), -1, false);
                                        // A missing tester GoodCRC to the Accept is recorded as
                                        // Failed. Missing UUT responses elsewhere in the chain are
                                        // recorded as Error.
                                        testResult.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                                else
                                {
                                    testResult.UpdateTestDesc(string.Format("UUT failed to respond {0} message", pdMsgs[iX].msgType.DeclaredName()), -1, false);
                                    testResult.UpdateTestResult(TestResult.Error);
                                }
                            }
                            else
                            {
                                testResult.UpdateTestDesc(string.Format("UUT failed to send GoodCRC to {0} message", pdMsgs[iX].msgType.DeclaredName()), -1, false);
                                testResult.UpdateTestResult(TestResult.Error);
                            }
                            // Only the first tester Request is validated, and later Requests are
                            // ignored. The result reflects that single sequence.
                            break;
                        }
                    }
                    if(bValidRequestPD == false)
                    {
                        // For example, a capture that holds only UUT messages reaches this branch
                        // and is reported as Failed.
                        testResult.UpdateTestDesc("Tester failed to initiate Request message", -1, false);
                        testResult.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Failed);
                    // index is used only in this message. A capture with messages never includes
                    // it in the description.
                    testResult.UpdateTestDesc(string.Format("[PDO #{0}]: Tester failed to initiate Request message",index), -1, false);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateRequestAMS()" + ex);
            }
        }
        #endregion
        #region Usability Functions

        /// <summary>
        /// Merges a validation sub-result into a parent result. Any exception is logged and not
        /// passed on to the caller.
        /// </summary>
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    // Null or Skipped sub-results are dropped, so the base counts only tests that
                    // ran. A null base makes the whole call do nothing.
                    if (valTestResult != null && valTestResult.TestResult != TestResult.Skipped)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddTestResult()" + ex);
            }
        }

        #endregion
    }
}
