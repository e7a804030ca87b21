/*
 * Runs a Type-C sink test for a device that must declare both audio accessory support and USB PD
 * support. Configure checks the sink role and both VIF fields, starts the LSADC and CC-line
 * streamer, and starts the tester's functional run. At each of the two assertion packets it
 * measures the high-speed data lines for the safe state and then resumes the tester. Validate then
 * works on the captured CC-line messages: first the PDC tester step, then a chain of Discover
 * Identity, Discover SVIDs, Discover Modes, Enter Mode and Exit Mode exchanges. Configure and
 * Validate both append to the shared validationParam list, so Configure must run before Validate,
 * and VerifyTestCase turns the whole list into the final result.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Test case object whose Configure performs the live run and capture, and whose Validate only
    /// checks what was captured.
    /// </summary>
    internal class TD_4_3_5_Sink_Connect_SNKAS_Test: FunctionalTests
    {

        #region local_variables
        /// <summary>
        /// Safe-state result for the data lines. It is created in the constructor, and both
        /// assertion-packet passes in Configure report into this one object.
        /// </summary>
        private PDTestResult tstSafeStatevalidation = null;
        /// <summary>
        /// Step results collected across both phases. Configure adds Step 7A, Validate adds Step 3
        /// and Step 4, and VerifyTestCase reads the whole list. Calling Validate twice without a
        /// new instance would add the Validate entries again.
        /// </summary>
        private List<ValidationParameters> validationParam = null;
        #endregion local_variables

        /// <summary>
        /// This Function is to get created the instance of the TD_4_3_5_Sink_Connect_SNKAS_Test
        /// </summary>
        /// <param name="objTestCaseDetails">obj Test Case Details</param>
        /// <param name="objCommonConfi">CommonConfigration Object</param>
        /// <param name="objFunHelper">Dynamix Param </param>
        public TD_4_3_5_Sink_Connect_SNKAS_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Turns data-line validation on for the span of Configure. Configure clears the flag
            // again on every exit path.
            bEnDataLinesValidation = true;
            tstSafeStatevalidation = new PDTestResult("USB safe state validation", "");
            validationParam = new List<ValidationParameters>();
            this.uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
        }

        /// <summary>
        /// This Function verifies the configurations required to run test case 
        /// </summary>
        /// <returns>false on any issue</returns>
        public override bool Configure()
        {
            Boolean bConfigSucc = true;
            try
            {
                // Only a SINK state machine runs this test. Any other role goes to the last else
                // branch, where Configure fails with a Fail result.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SINK)
                {
                    Status? DUT_AUD_ACCESSORY_FIELD_ENABLED = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                    // Both field lookups are ANDed. A field the helper cannot resolve makes
                    // bRetStatus false, and Configure then returns false without setting any
                    // result text in this method.
                    Boolean bRetStatus = ModuleHelper.TryGetVIFElementStatus_New(DUT_AUD_ACCESSORY_FIELD_ENABLED,
                            ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY, true);
                    Status? DUT_USB_PD_SUPPORT_FIELD_ENABLED = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_SUPPORT);
                    bRetStatus &= ModuleHelper.TryGetVIFElementStatus_New(DUT_USB_PD_SUPPORT_FIELD_ENABLED,
                            ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.USB_PD_SUPPORT, true);

                    if (bRetStatus)
                    {
                        // Both fields must be YES. A NO on either one leads to the failing else
                        // branch, and no tester run is started.
                        if (DUT_AUD_ACCESSORY_FIELD_ENABLED == Status.YES &&
                            DUT_USB_PD_SUPPORT_FIELD_ENABLED == Status.YES)
                        {
                            iTestId = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                            // system time to be logged when test case execution starts
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, "#Functional debug - Streamer start : " + System.DateTime.Now.ToString(),
                                                                                                DebLogIdentifier.DEV_LEVEL1);

                            // Builds arrTstInitReq, which Exe_Functional_Test sends to the tester
                            // further down.
                            ConstructTstInitAPIBuffer();
                            // setting up the filters - for capturing LSADC samples - slow lines
                            ChannelList.Add(LSADC_Channel.VCONN1A);
                            // Port B's VCONN channel is sampled only when port B is enabled.
                            // Otherwise the capture holds only VCONN1A besides the CC lines.
                            if (bEnPortB)
                            {
                                ChannelList.Add(LSADC_Channel.VCONN1B);
                            }

                            // start thread - to capture the LSADC and CC line messages
                            StartStreamer(ChannelList, false, false, bEnPortB);
                            // Pauses after the streamer starts so that capture is already running
                            // when the tester is started below.
                            ObjCommonConfi.WaitFor(1000);
                            AppFrameWork.FWAppObj.FWHost.UpdateStatusDelegate(
                                new AppFrameWork.StatusObject(DateTime.Now.ToLongTimeString() + ": Start of test execution", 0)
                                );
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, "#Functional debug - Test case execution starts at : " + System.DateTime.Now.ToString(),
                                                                                                DebLogIdentifier.DEV_LEVEL1);


                            // start and wait for the API to get conclusion on the API result
                            ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                            // Starts the tester's run. From here the code waits on assertion
                            // packets that the tester sends while it executes.
                            ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                            ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");                            

                            ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                            // Proceed only if the "TEST_COMPLETE" packet is received from the tester
                            PDMessage objTestCompPkt = Read_Test_State_AssertionPkt(1, 0, false, MsgTypeSec.TEST_ENUM, MsgType.TEST_CMD, 120);                            
                            // A null packet means the first assertion packet did not arrive within
                            // the wait passed above (120). In that case the safe-state result
                            // becomes Error and the second packet is never awaited.
                            if (objTestCompPkt != null)
                            {
                                // The ping thread runs only while the tester is held for the
                                // data-line measurement. It is stopped before waiting for the next
                                // packet, so the two passes do not overlap.
                                ObjFuncHelper.StartTesterPingStatus_Thread();

                                // Validation - safe state measurement on data lines
                                ObjFuncHelper.ValidateHighSpeedLines_Safe_State(tstSafeStatevalidation);
                                // Resume the run time functional engine
                                ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();

                                // Stopped before the second wait begins. Each pass starts and
                                // stops its own ping thread around the measurement.
                                ObjFuncHelper.StopTesterPingStatus_Thread();

                                //Wait for assertion packet 2
                                objTestCompPkt = Read_Test_State_AssertionPkt(2, 0, false, MsgTypeSec.TEST_ENUM, MsgType.TEST_CMD, 120);
                                // If the second packet does not arrive, tstSafeStatevalidation
                                // keeps whatever the first pass reported, and no further result is
                                // set.
                                if (objTestCompPkt != null)
                                {
                                    // Same start, measure, resume and stop order as the first
                                    // pass. The resume call must follow the measurement, or the
                                    // tester stays paused.
                                    ObjFuncHelper.StartTesterPingStatus_Thread();

                                    // Validation - safe state measurement on data lines
                                    ObjFuncHelper.ValidateHighSpeedLines_Safe_State(tstSafeStatevalidation);
                                    // Resume the run time functional engine
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();

                                    ObjFuncHelper.StopTesterPingStatus_Thread();
                                }
                            }
                            else
                            {
                                // The Step 7A entry is still appended after this branch, so an
                                // incomplete run shows up as Error for that step.
                                tstSafeStatevalidation.UpdateTestResult(TestResult.Error);
                                tstSafeStatevalidation.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                            }
                            // Add the high speed validation to list
                            validationParam.Add(new ValidationParameters(tstSafeStatevalidation, "Step - 7A", 3));
                        }
                        else
                        {
                            // Configure fails in this branch. The result is Error with the
                            // helper's VIF text when no VIF is loaded; otherwise it is Fail, with
                            // one description added for each field that is not YES.
                            bConfigSucc = false;
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                                if (DUT_AUD_ACCESSORY_FIELD_ENABLED != Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_VCONN_POWERED_ACCESSORY is not set to YES");
                                if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SINK)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to SNK");
                                if (DUT_USB_PD_SUPPORT_FIELD_ENABLED != Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field USB_PD_SUPPORT is not set to YES");
                            }
                        }
                    }
                    else
                    {
                        // The VIF lookup itself failed. Configure returns false without writing
                        // any result text of its own.
                        bConfigSucc = false;
                    }
                }
                else
                {
                    bConfigSucc = false;
                    // Wrong role: the result is marked Fail and a description names the expected
                    // sink state machine.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SINK)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to sink");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the run is logged, and Configure returns false. The flag reset
                // below still runs.
                bConfigSucc = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // Data-line validation is switched off on every path, including after an exception, so
            // later code does not inherit the setting.
            bEnDataLinesValidation = false;
            return bConfigSucc;
        }

        /// <summary>
        /// Validate the test case 
        /// </summary>
        /// <returns>PDTestResult Object</returns>
        public override PDTestResult Validate()
        {
            try
            {
                // Sets the overall result to Error with empty text up front. If an exception
                // occurs before VerifyTestCase updates the result, it stays Error.
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("");

                int iFirstDiscIDMsg = 0;

                // Checks the PDC tester stage with the PROVIDER configuration. The ref argument
                // receives the index of a CC-line message, and 0 means no index was returned.
                PDTestResult tstStartCableDetectValidation = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.PROVIDER, ref iFirstDiscIDMsg);
                validationParam.Add(new ValidationParameters(tstStartCableDetectValidation, "Step - 3", 1));

                PDMessage msgLastPDCPkt = null;
                // When an index was returned, the message at that index sets the lower time bound
                // for the VDM search.
                if(0 != iFirstDiscIDMsg)
                    msgLastPDCPkt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[iFirstDiscIDMsg];

                double dMsgIndOfExitCable = 0;
                PDTestResult tstVDM = new PDTestResult("VDM validation", "");               

                // Keeps only messages that start after the bounding message stops. For example, if
                // it stops at 4.2, a message starting at 4.1 is dropped and one starting at 4.3 is
                // kept. With no bounding message, every CC-line message is kept.
                List<PDMessage> objCCLinesUsedForVDM =  ObjCommonConfi.m_StrmSrv.GetCCLineMsg.FindAll(x => msgLastPDCPkt == null || x.dStartTime > msgLastPDCPkt.dStopTime);

                // iVDMIndex ends up as the index of the Discover Modes ACK, which is where the
                // Enter Mode search starts.
                int iVDMIndex = 0;
                // Each Validate_VDM call runs only if the previous one saw an ACK. All of them,
                // and the Enter and Exit Mode checks, write into the single tstVDM result, so the
                // last step reached decides it.
                bool bProceed = false;
                // Discover identity initiated by USB controller 
                iVDMIndex = Validate_VDM(tstVDM, objCCLinesUsedForVDM, VDM_CMD.DISCOVER_IDENTITY,
                    VDM_CMD_Type.REQ, out bProceed);

                // Discover SVID initiated by USB controller 
                if (bProceed)
                    iVDMIndex = Validate_VDM(tstVDM, objCCLinesUsedForVDM, VDM_CMD.DISCOVER_SVIDS,
                        VDM_CMD_Type.REQ, out bProceed);

                // Discover modes initiated by USB controller 
                if (bProceed)
                    iVDMIndex = Validate_VDM(tstVDM, objCCLinesUsedForVDM, VDM_CMD.DISCOVER_MODES,
                        VDM_CMD_Type.REQ, out bProceed);

                // Enter the mode from the discover mode response
                if (bProceed)
                {
                    // Expected sequence for the tester's Enter Mode request. Passing iVDMIndex
                    // below makes the search start after Discover Modes.
                    ValidateMsgSeq expVDMSeq = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.REQ, true);
                    PDMessage objEnterModeRequest = ObjCommonConfi.objHelper.Get_VDM_Message(objCCLinesUsedForVDM, expVDMSeq, SOP_TYPE.SOP, null, iVDMIndex);
                    if (objEnterModeRequest != null)
                    {
                        int iTempString = 0;
                        // The device's reply is searched starting at the message just after the
                        // request.
                        PDMessage objEnterModeResp = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(objCCLinesUsedForVDM, objEnterModeRequest.MsgInd + 1, expVDMSeq, out iTempString, true);
                        if (objEnterModeResp != null)
                        {
                            // Only an Enter Mode ACK lets the test go on. Any other reply sets
                            // Fail, with the reply's message type in the description.
                            if (objEnterModeResp.vdmCmd == VDM_CMD.ENTER_MODE && objEnterModeResp.vdmCmdType == VDM_CMD_Type.ACK)
                            {
                                // store the time when enter mode ACK has been received
                                dMsgIndOfExitCable = objEnterModeResp.dStartTime;
                                // Exit mode 
                                ValidateMsgSeq expExitVDMSeq = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.ACK, false);
                                // Takes the next message after the ACK and requires it to be the
                                // tester's Exit Mode request. No message, or a different one, sets
                                // Error.
                                PDMessage objEnterMode = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(objCCLinesUsedForVDM, objEnterModeResp.MsgInd + 1, expExitVDMSeq, out iTempString, true);
                                if (objEnterMode != null)
                                {
                                    // Exit mode initiate by the tester
                                    if (objEnterMode.vdmCmd == VDM_CMD.EXIT_MODE && objEnterMode.vdmCmdType == VDM_CMD_Type.REQ)
                                    {
                                        ValidateMsgSeq expExitVDM = new ValidateMsgSeq(VDM_CMD.EXIT_MODE, VDM_CMD_Type.REQ, true);
                                        PDMessage objExitModeResp = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(objCCLinesUsedForVDM, objEnterMode.MsgInd + 1, expExitVDM, out iTempString, true);
                                        if (objExitModeResp != null)
                                        {
                                            // The device must ACK Exit Mode for Pass. Any other
                                            // reply, or no reply, gives only a Warning.
                                            if (objExitModeResp.vdmCmd == VDM_CMD.EXIT_MODE && objExitModeResp.vdmCmdType == VDM_CMD_Type.ACK)
                                            {
                                                // Exit mode validation is passed
                                                tstVDM.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                tstVDM.UpdateTestResult(TestResult.Warning);
                                                tstVDM.UpdateTestDesc("PUT responded with " + ObjFuncHelper.GetMessageType(objExitModeResp) + " for exit mode");
                                            }
                                        }
                                        else
                                        {
                                            tstVDM.UpdateTestResult(TestResult.Warning);
                                            tstVDM.UpdateTestDesc("PUT did not responded for exit mode");
                                        }
                                    }
                                    else
                                    {
                                        tstVDM.UpdateTestResult(TestResult.Error);
                                        tstVDM.UpdateTestDesc("Tester initiates " + ObjFuncHelper.GetMessageType(objEnterMode) + " after enter mode");
                                    }
                                }
                                else
                                {
                                    tstVDM.UpdateTestResult(TestResult.Error);
                                    tstVDM.UpdateTestDesc("Tester is expected initiate exit mode command for active mode");
                                }
                            }
                            else
                            {
                                tstVDM.UpdateTestResult(TestResult.Fail);
                                tstVDM.UpdateTestDesc("PUT responded with " + ObjFuncHelper.GetMessageType(objEnterModeResp) + " for discover ID");
                            }
                        }
                        else
                        {
                            tstVDM.UpdateTestResult(TestResult.Fail);
                            tstVDM.UpdateTestDesc("PUT did not responded for discover ID");
                        }
                    }
                    else
                    {
                        tstVDM.UpdateTestResult(TestResult.Error);
                        tstVDM.UpdateTestDesc("Tester did not initiate enter mode");
                    }
                }
                // Step 4 is appended whenever no exception occurs, including when the chain
                // stopped early, with tstVDM as the last step left it.
                validationParam.Add(new ValidationParameters(tstVDM, "Step - 4", 2));
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            // Runs outside the try block, so the collected steps, including Configure's Step 7A,
            // are evaluated even after an exception.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, validationParam, true);
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Finds the first message in msgList that matches expVdmCmd and expVDMCmdType, then looks
        /// for the reply after it. bProceed is set only when that reply is an ACK of the same
        /// command. The return value is the ACK's index on success, the request's index when the
        /// reply is missing or not an ACK, and 0 when no request is found. For example, a request
        /// at 12 with an ACK at 14 returns 14.
        /// </summary>
        private int Validate_VDM(PDTestResult testObj, List<PDMessage> msgList, VDM_CMD expVdmCmd,
            VDM_CMD_Type expVDMCmdType, out bool bProceed)
        {
            int iIndex = 0;
            bProceed = false;
            try
            {
                ValidateMsgSeq expDiscoverIDMsg = new ValidateMsgSeq(expVdmCmd, expVDMCmdType, true);
                // Called without a start index, unlike the Enter Mode lookup in Validate, so the
                // index returned by the previous call does not narrow this search.
                PDMessage objDiscoverIDRequest = ObjCommonConfi.objHelper.Get_VDM_Message(msgList, expDiscoverIDMsg);
                if (objDiscoverIDRequest != null)
                {
                    iIndex = objDiscoverIDRequest.MsgInd;
                    int iTempString = 0;
                    PDMessage objDiscoverIDResp = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(
                            msgList, objDiscoverIDRequest.MsgInd + 1, expDiscoverIDMsg, out iTempString, true);
                    if (objDiscoverIDResp != null)
                    {
                        // The command must match as well as the type. An ACK for a different
                        // command counts as Fail.
                        if (objDiscoverIDResp.vdmCmd == expVdmCmd && objDiscoverIDResp.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            // Update the index to VDM Ack ind - to seek next response after discover ID response
                            iIndex = objDiscoverIDResp.MsgInd;
                            bProceed = true;
                            testObj.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("PUT responded with " + ObjFuncHelper.GetMessageType(objDiscoverIDResp) + " for discover ID");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("PUT did not responded for discover ID");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not initiate discover ID");
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the index found so far is returned, while bProceed
                // stays false and the chain in Validate stops.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return iIndex;
        }
    }
}
