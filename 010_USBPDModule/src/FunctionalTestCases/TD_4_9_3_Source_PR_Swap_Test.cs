/*
 * Runs a power-role-swap check on a device acting as source. Configure first checks a VIF field,
 * starts the streamer, sends the test-init buffer and, when data-line validation is on, asks the
 * operator to confirm enumeration; that answer is stored in a field list. Validate then builds an
 * ordered list of expected protocol steps, adds the PR_Swap sequence result and the stored answer,
 * and passes them all to VerifyTestCase. It then checks data role, Vconn and an Rd pattern, using
 * messages taken from list positions. Configure must run first, because Validate reads the capture
 * offset and the list that Configure fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Test case that pairs a hardware capture with operator prompts. Validate relies on state left
    /// by Configure in the shared FunctionalHelper and in lstValParam.
    /// </summary>
    internal class TD_4_9_3_Source_PR_Swap_Test : FunctionalTests
    {
        /// <summary>
        /// Holds results gathered in Configure, here only the "Step - 8b" enumeration entry.
        /// Validate appends it to its own local list, after the protocol steps.
        /// </summary>
        private List<ValidationParameters> lstValParam = null;
        /// <summary>
        /// Set in Validate to the index of the "Step - 4" entry, which is 2 without the optional
        /// Step 2 and 3 with it.
        /// </summary>
        int AttSateInd = 0;
        /// <summary>
        /// Turns on both data-line validation flags and creates the field list. Configure clears
        /// only bEnDataLinesValidation, in its finally block.
        /// </summary>
        public TD_4_9_3_Source_PR_Swap_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
              : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            // The value is stored here and copied into LSADC_FPGA_SUB_SAMPLE in Configure before
            // the streamer starts.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(100, false, 100);
            lstValParam = new List<ValidationParameters>();
        }

        public override bool Configure()
        {
            bool bStatus = true;
            try
            {
                // Only a SUCCESS status for the accepts-PR_Swap-as-source field runs the test. Any
                // other status takes the else branch and returns false.
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_FIELD_ACCEPTS_PR_SWAP_AS_SRC) == Status.SUCCESS)
                {
                    /***********************************************************************
                    Host Streamer Config:
                        Protocol Parameters expected to be captured:
                            HW Reset Instead of Soft Reset for all PD3.0 devices
                    ************************************************************************/
                    iTestId = ((int)ObjTestCaseDetails.TestCaseEnum) - 254;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, "#Functional debug - Streamer start : " + DateTime.Now.ToString(), DebLogIdentifier.CF_TEST);

                    /******************************
                       API and Host/Device Execution
                    *******************************/
                    ConstructTstInitAPIBuffer(); // Construct Test Init API Buffer
                    // Set before StartStreamer, so the capture uses this sub-sampling ratio.
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = uiSubSamplingRatio;
                    // The port B voltage channel is captured only when port B is enabled.
                    if (bEnPortB)
                    {
                        ChannelList.Add(LSADC_Channel.Voltage_Port_B);
                    }
                    StartStreamer(ChannelList, false, false, bEnPortB); // Start Streamer

                    // Puts a 1000 ms gap between starting the streamer and sending the test-init
                    // request.
                    ObjCommonConfi.WaitFor(1000);
                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                    ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");
                    ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();

                    /********************************
                        Data Line Validation
                    *********************************/
                    if (bEnDataLinesValidation)
                    {
                        // With bEnDataLinesValidation set, the data-line check runs before the
                        // operator prompts.
                        ValidateHighSpeedLine(false, false, false);

                        // Only an OK button is offered, so the reply is not checked before
                        // execution resumes.
                        WebUIMessageReply userInput = FWAppObj.FWHost.ShowMessage("Initiate GetDescriptor() every 50ms once through USB3CV", "", "Operator Instruction", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, true, ResponseButton.No, 400);


                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);
                        /********************************
                           Device Enumeration Check
                        *********************************/
                        PDMessage HostReset_Msg = Read_Test_State_AssertionPkt(0, 0, false, MsgTypeSec.HARD_RESET, MsgType.TEST_STATE_ASSERTION, 120);
                        // Created with no outcome. If no hard-reset assertion packet arrives, or
                        // the reply is neither Yes nor No, it is stored without PASS or FAIL.
                        PDTestResult pDTstEnumerationStatus = new PDTestResult("Enumeration status after PRSwap", "");
                        // The operator is asked about enumeration only after the test-state
                        // assertion packet for HARD_RESET has been read.
                        if (HostReset_Msg != null)
                        {

                            userInput = FWAppObj.FWHost.ShowMessage("PR_Swap message is initiated. Please check the enumeration status", "FunctionalHostEnumCheck.png", "Operator Instruction", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, true, ResponseButton.No, 400);
                            if (userInput.ResponseButton == ResponseButton.Yes)
                            {
                                pDTstEnumerationStatus.UpdateTestResult(TestResult.PASS);

                            }
                            else if (userInput.ResponseButton == ResponseButton.No)
                            {
                                pDTstEnumerationStatus.UpdateTestResult(TestResult.FAIL);
                                pDTstEnumerationStatus.UpdateTestDesc("Enumeration failed");

                            }
                        }
                        // Appended to Validate's list after "Step - 8", so the operator's answer
                        // is reported together with the protocol steps.
                        lstValParam.Add(new ValidationParameters(pDTstEnumerationStatus, "Step - 8b", 15, ""));

                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                    }
                }
                else
                {
                    // With the VIF not loaded, the result is Incomplete with the VIF error text.
                    // Otherwise it is an information result that names the field.
                    bStatus = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);

                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.BRIVATRA_Information);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field ACCEPTS_PR_SWAP_AS_SRC is not set to YES");

                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception is logged and makes Configure return false. The finally block
                // still runs.
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Always runs. Tester communication is turned back on, and while the flag is set
                // the false/true resume pair is repeated with waits of 2000 ms and 1000 ms.
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                if (bEnDataLinesValidation)
                {
                    ObjCommonConfi.WaitFor(2000);
                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);
                    ObjCommonConfi.WaitFor(1000);
                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                }
                // Cleared after each call, so a later Configure on the same instance skips the
                // data-line block and its resume calls.
                bEnDataLinesValidation = false;

            }

            return bStatus;
        }

        public override PDTestResult Validate()
        {
            // This local list shadows the field filled in Configure. The enumeration result added
            // there as "Step - 8b" is appended after the Sink Capabilities step.
            List<ValidationParameters> lstValParam = new List<ValidationParameters>();
            // Positions of the Step 3 and Step 8 entries. Without Step 2 the list is [Step1,
            // Step3, Step4], so index 1 is Step 3. With Step 2 it is [Step1, Step2, Step3, Step4],
            // so index 2 is Step 3.
            int nPR_Src_index = 1, nPR_Snk_index = 5;
            lstValParam.Add(new ValidationParameters(new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.GET_SNK_CAP, MsgTypeSec.ACCEPT, -1, -1, false, MsgTypeSec.Last), new List<VoltageParameters>(), true, "Step - 1", -1, ""));
            // Step 2 is expected only when IsPut_C is NONE and Ra is enabled. It shifts every
            // later entry by one.
            if (IsPut_C == Status.NONE && ModuleHelper.Enable_Ra)
            {
                lstValParam.Add(new ValidationParameters(new ProtocolParameters(MsgType.NOT_SUPPORTED, MsgTypeSec.Last, MsgTypeSec.Last, -1, -1, false, MsgTypeSec.Last), new List<VoltageParameters>(), true, "Step - 2", -1, ""));
                nPR_Src_index = 2;
                nPR_Snk_index = 6;

            }
            lstValParam.Add(new ValidationParameters(new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.ACCEPT, MsgTypeSec.PR_SWAP, -1, -1, false, MsgTypeSec.Last), new List<VoltageParameters>(), true, "Step - 3", -1, ""));
            lstValParam.Add(new ValidationParameters(new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.PR_SWAP, MsgTypeSec.PS_RDY, -1, -1, false, MsgTypeSec.Last), new List<VoltageParameters>(), true, "Step - 4", -1, ""));

            // Points at the last protocol step added before the PR_Swap sequence result.
            AttSateInd = lstValParam.Count - 1;
            int AttachIndex = 0;
            PDTestResult pdTestResult1 = new PDTestResult(TestValidationPriority.High);
            pdTestResult1.TestName = "PR_Swap validation";
            // Fills pdTestResult1 and updates AttachIndex by ref. The returned message anchors the
            // data-role, Vconn and Rd checks below. Null means no sequence was found, and those
            // checks become Incomplete or are skipped.
            PDMessage msgFirst = ObjFuncHelper.Validate_PR_Swap_Sequence(pdTestResult1, true, false, ref AttachIndex);
            // Shifts the result's index by the capture offset stored in Configure.
            pdTestResult1.ProtCaptureIndex += ObjFuncHelper.iProtCaptureIndex;
            lstValParam.Add(new ValidationParameters(pdTestResult1, "Step - 6"));

            // Spec- 6.3.8, USB PD spec, Rev 3.0
            lstValParam.Add(new ValidationParameters(new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.SNK_CAP, MsgTypeSec.GET_SNK_CAP, -1, -1, false, MsgTypeSec.Last), new List<VoltageParameters>(), true, "Step - 8", -1, ""));
            // This overrides the Sink index set above. It points at the "Step - 8" entry, which is
            // always the last protocol item added before VerifyTestCase runs.
            nPR_Snk_index = lstValParam.Count - 1;
            // If Configure did not reach the data-line block, the field list is empty and nothing
            // is appended.
            lstValParam.AddRange(this.lstValParam);

            // The Vconn and Rd checks below read validatedMsg from entries of this list after this
            // call.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam);

            // Host should maintain its data role after pr-swap
            PDTestResult pDTstCheckDataR = new PDTestResult(TestValidationPriority.High);
            pDTstCheckDataR.TestName = "DUT should maintain its data role";

            if (msgFirst != null)
            {
                // Data-role packets are checked from the swap message onward. Any packet returned
                // is a mismatch, and the first one is reported.
                List<PDMessage> datapkts = ObjFuncHelper.CheckDataRole( PD_PORT_Type.PORT_A, msgFirst.ActualGlobalIndex);
                if (datapkts.Count > 0)
                {
                    pDTstCheckDataR.UpdateTestResult(TestResult.FAIL);
                    pDTstCheckDataR.UpdateTestDesc(string.Format("Mismatch in data role of DUT packets. {0}{1}", UsbPDHelper.PacketDesc, datapkts[0].ActualGlobalIndex));
                    // Points the capture at the first mismatching packet, offset like the other
                    // results.
                    pDTstCheckDataR.ProtCaptureIndex = ObjFuncHelper.iProtCaptureIndex + datapkts[0].ActualGlobalIndex;
                }
                else
                {
                    pDTstCheckDataR.UpdateTestResult(TestResult.PASS);
                }
            }
            else
            {
                pDTstCheckDataR.UpdateTestResult(TestResult.Incomplete);
                pDTstCheckDataR.UpdateTestDesc("Incomplete capture, could not validate data role of DUT packets");
            }
            ObjTestCaseDetails.TestResultObject.AddTest(pDTstCheckDataR);

            // step 6.1 Vconn should not be dropped during pr_swap
            if (IsPut_V == Status.SUCCESS)
            {
                // Runs only when IsPut_V is SUCCESS and a swap message exists. It also needs both
                // the Step 3 and Step 8 entries to hold a matched message.
                if (msgFirst != null)
                {
                    if (lstValParam[nPR_Src_index].validatedMsg != null && lstValParam[nPR_Snk_index].validatedMsg != null)
                    {
                        PDMessage msgFirst1 = lstValParam[nPR_Src_index].validatedMsg;
                        PDMessage msgLast = lstValParam[nPR_Snk_index].validatedMsg;

                        // Window from the Step 3 start to the Step 8 stop. For example, a start at
                        // 1.0 and a stop at 1.5 give 0.5.
                        double TimeRange = msgLast.dStopTime - msgFirst1.dStartTime;
                        PDMessage ResetMsg = null;
                        ResetMsg = GetResetMessageStat(msgFirst1, msgLast);
                        if (ResetMsg != null)
                        {
                            // A hard or cable reset inside the window cuts it short. For example,
                            // a reset stopping at 1.2 after a start at 1.0 gives 0.2.
                            TimeRange = ResetMsg.dStopTime - msgFirst1.dStartTime;
                        }
                        PDTestResult result = new PDTestResult(TestValidationPriority.High);
                        result.TestName = "DUT should maintain Vconn during PR_swap";
                        // Calculate actual VCONN When DUT in Sink
                        LSADC_Channel ActChVconn = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false,false);
                        // Averages the Vconn or active CC channel over the swap message's own
                        // duration. This is not the Step 3 window.
                        double VconnValActual = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ActChVconn, msgFirst.dStartTime, msgFirst.dStopTime - msgFirst.dStartTime, true);
                        // The window is checked against the Vconn limits only when that average is
                        // inside them. Otherwise the result is set to PASS with no range check.
                        if (VconnValActual >= PDSpecLimits.VConn_Min_V && VconnValActual <= PDSpecLimits.VConn_Max_V)
                        {
                            ObjFuncHelper.ValidateLSADCVoltage(ref result, ActChVconn, msgFirst1.dStartTime, TimeRange, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG, true);
                        }
                        else
                        {
                            result.UpdateTestResult(TestResult.PASS);
                        }
                        ObjTestCaseDetails.TestResultObject.AddTest(result);
                    }
                }
            }
            else if (IsPut_V == Status.FAIL)
            {
                // When IsPut_V is FAIL, the Vconn result is added with no outcome set.
                PDTestResult result = new PDTestResult(TestValidationPriority.High);
                result.TestName = "DUT should maintain Vconn during PR_swap";
                ObjTestCaseDetails.TestResultObject.AddTest(result);
            }
            // step 6.2 PUT should assert Rd during pr_swap.
            if (msgFirst != null)
            {
                // The Rd check needs the swap message and a matched Step 8 message.
                if (lstValParam[nPR_Snk_index].validatedMsg != null)
                {
                    PDMessage msgFirst1 = msgFirst;
                    PDMessage msgLast = lstValParam[nPR_Snk_index].validatedMsg;

                    double TimeRange = msgLast.dStopTime - msgFirst1.dStartTime;

                    PDTestResult result = new PDTestResult(TestValidationPriority.High);
                    result.TestName = "PUT should assert Rd";

                    if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                    {
                        // Finds the first captured message that starts after the swap message. The
                        // scan begins there.
                        int index = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindIndex(x => x.dStartTime > msgFirst1.dStartTime);
                        bool bRdPattFound = false;
                        // Scans forward, with the Step 8 message's global index as the bound. The
                        // first NO_USB_PD_CMD entry counts as the Rd pattern.
                        for (int iCount = index; iCount < msgLast.ActualGlobalIndex - 1; iCount++)
                        {
                            PDMessage msg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iCount];
                            if (msg.msgType == MsgType.NO_USB_PD_CMD)
                            {
                                bRdPattFound = true;
                                // Records where the pattern was found, offset by the capture
                                // index.
                                result.ProtCaptureIndex = msg.ActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;
                                break;
                            }
                        }
                       
                        if (bRdPattFound)
                            result.UpdateTestResult(TestResult.PASS);
                        else
                        {
                            result.UpdateTestResult(TestResult.FAIL);
                            result.UpdateTestDesc("PUT failed to assert Rd");
                        }

                    }
                    else
                    {
                        // An empty port A message list means the Rd check cannot run, so it is
                        // marked Incomplete.
                        result.UpdateTestResult(TestResult.Incomplete);
                        result.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                    ObjTestCaseDetails.TestResultObject.AddTest(result);
                }
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Returns the first HARD_RESET or CABLE_RST in list order that starts strictly between the
        /// two messages' start times. Returns null if there is none or if the search throws, and
        /// the exception is logged.
        /// </summary>
        private PDMessage GetResetMessageStat(PDMessage msgFirst, PDMessage msgLast)
        {
            PDMessage msrResetMsg = null;
            try
            {
                msrResetMsg = (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.dStartTime > msgFirst.dStartTime && (x.msgType == MsgType.HARD_RESET || x.msgType == MsgType.CABLE_RST) && x.dStartTime < msgLast.dStartTime));
            }
            catch (Exception rst) { FunctionalTestFactory.LogExceptionIntoDebugLogger(rst); }

            return msrResetMsg;
        }
    }
}
