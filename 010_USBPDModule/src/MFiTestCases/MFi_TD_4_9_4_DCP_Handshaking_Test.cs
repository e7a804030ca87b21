/*
 * Runs a DCP handshaking check on a non-Lightning device by driving the tester into a legacy
 * data-line mode and then judging the captured samples. Configure does three things in order.
 * DisablePDCfg turns off PD interrupts and tester features. ConfigureTestOption2 starts capture on
 * four ADC channels and selects the data-line test. EnablePDCfg then restores normal PD operation.
 * Validate produces three results from the capture, in order: a VBUS level check, a D+/D- short
 * check and a D+/D- resistance check. The later two run only if VBUS passes. All three results are
 * appended to the shared result object, whether or not they were evaluated.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using BeltaRex;
using SelvaDex;

namespace USB_PDModule.MFiTestCases
{
    class MFi_TD_4_9_4_DCP_Handshaking_Test : MFiTestCases
    {

        /// <summary>
        /// Starts as NONE and is handed to QC_Legacy_Factory in the constructor.
        /// </summary>
        private USBPDDeviceType usbdevice;
        /// <summary>
        /// Every controller-level configuration and legacy start command in this class goes through
        /// this instance.
        /// </summary>
        private PD_Controller objPdContol = null;
        /// <summary>
        /// In Validate, supplies the reference assertion message and the data-line validation.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;


        /// <summary>
        /// Out targets for every GetAverageValue call, so each call overwrites the min and max left
        /// by the previous one.
        /// </summary>
        private double minVolt = 0;
        private double maxVolt = 0;
        /// <summary>
        /// Snapshot of the CC-line message count that CheckVBUSVoltageIsValid searches from. It is
        /// set only in InitConfigurationForDCP, so otherwise the search starts at index 0.
        /// </summary>
        private int m_PrevMsgIndex = 0;

        public MFi_TD_4_9_4_DCP_Handshaking_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, MFiTestHelper objMFiHelper)
            : base(objTestCaseDetails, objCommonConfi, objMFiHelper)
        {
            objPdContol = new PD_Controller();
            usbdevice = USBPDDeviceType.NONE;

            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        /// <summary>
        /// Starts the capture service and puts the controller into the direct D+/D- connection with
        /// the legacy data-line test selected. Exceptions are only logged, so Configure continues
        /// even if this step fails.
        /// </summary>
        private void ConfigureTestOption2()
        {
            try
            {
                List<LSADC_Channel> lsadcChnls = new List<LSADC_Channel>();
                lsadcChnls.Add(LSADC_Channel.VBUS_MON);
                lsadcChnls.Add(LSADC_Channel.DP_MON);
                lsadcChnls.Add(LSADC_Channel.CC1_MON);
                lsadcChnls.Add(LSADC_Channel.DN_MON);

                ObjCommonConfi.DebugLogging(ObjTestCaseDetails.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), ObjTestCaseDetails, false);
                // Starts capture on the VBUS, D+, CC1 and D- monitor channels; Validate later
                // averages exactly these four channels.
                ObjCommonConfi.Start_Service(ComplianceTestEnum.MFI_4_9_4_DCP_Handshaking_Test.DeclaredName(), lsadcChnls, false, false, false);
                ObjCommonConfi.WaitFor(500);
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_WithDirectDP_DN_CONECTION);
                ObjCommonConfi.WaitFor(500);
                int apdCntrl = (int)ControllerConfigEnum.QC_LEGACY_CMD_APD;
                // The test selector is passed as the offset of QC_LEGACY_CMD_MFI_DCP from
                // QC_LEGACY_CMD_APD, not as the raw enum value.
                objPdContol.QC_Legacy_Test_Configuration((int)ControllerConfigEnum.QC_LEGACY_CMD_MFI_DCP - apdCntrl);

            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Converts the calibrated compensation, stored in hundredths of an ohm, into ohms in a
        /// local variable only, with the same rule Validate uses.
        /// </summary>
        private void ValidateTestOption2()
        {
            try
            {
                double rDat_Comp_value = 16.50;
                if (PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_RES_COMPENSATION > 0)
                {
                    int temp_rDp_DN_Compensation = PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_RES_COMPENSATION;
                    rDat_Comp_value = (double)temp_rDp_DN_Compensation / 100;
                }
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Quiets PD activity before the data-line test. It turns off interrupts, sets the CC2 mode
        /// by Enable_Ra, cycles VBUS, disables tester features and the downstream-facing port, then
        /// starts legacy mode with D+/D- floated.
        /// </summary>
        private void DisablePDCfg()
        {
            objPdContol.ConfigurePDInterrupts(false);

            // With Enable_Ra set, the CC2 encoder is put under control; otherwise it is reset.
            // InitConfigurationForDCP makes the same choice.
            if (ModuleHelper.Enable_Ra) objPdContol.SetControllerConfiguration(ControllerConfigEnum.MFI_CC2_UP_ERENC4B5B_CONTROL);
            else objPdContol.SetControllerConfiguration(ControllerConfigEnum.MFI_CC2_UP_ERENC4B5B_RESET);

            objPdContol.SetControllerConfiguration(ControllerConfigEnum.VBUS_CONNECT_DISCONNECT);

            // Tester features that must stay off during the test; EnablePDCfg calls the same
            // method with an empty list and the two flags swapped.
            objPdContol.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.DISABLE_VCONN, TesterDisableMessages.DISABLE_TYPEC1P2,TesterDisableMessages.DISABLE_ERROR_REOVERY, TesterDisableMessages.DYNAMIC_RRDO_TESTER_BEHAVIOUR }, false, true);
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.MFI_DISABLE_DOWNSTREAM_FACING_PORT);
            ObjCommonConfi.WaitFor(100);

            objPdContol.SetQC_DUTtype(true, false);
            // Legacy start with the first flag true; EnablePDCfg and Validate stop it by passing
            // false.
            objPdContol.QC_Legacy_start_Cmd(true, false);

            ObjCommonConfi.WaitFor(500);
            objPdContol.FloatBothDpDn();
            ObjCommonConfi.WaitFor(500);
            // The subsampling ratio stays at 100 while the capture runs; EnablePDCfg sets it back
            // to 1000 after re-enabling interrupts.
            ObjCommonConfi.ConfigureSubsamplingRatio(100);
        }
        /// <summary>
        /// Undoes DisablePDCfg: it floats D+/D-, stops legacy mode, steps the controller through
        /// the parametric CC states, clears the disabled-feature list, re-enables interrupts and
        /// resets the controller configuration.
        /// </summary>
        private void EnablePDCfg()
        {
            objPdContol.FloatBothDpDn();
            ObjCommonConfi.WaitFor(500);
            objPdContol.QC_Legacy_start_Cmd(false, false);
            ObjCommonConfi.WaitFor(500);


            objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_WithOut_DPDN);

            objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_CC_Sinking);

            objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_CC_Sourcinng);

            objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_CC_Inactive);
            objPdContol.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { }, true, false);


            // The ratio is 100 while PD interrupts are re-enabled and 1000 afterwards.
            ObjCommonConfi.ConfigureSubsamplingRatio(100);
            objPdContol.ConfigurePDInterrupts(true);
            ObjCommonConfi.ConfigureSubsamplingRatio(1000);
            ObjCommonConfi.SetTesterDefaultCfgInStartup();
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.RESET_CONTROLLER_CONFIGURATION);
        }


        /// <summary>
        /// Returns true only when every configuration step ran without an exception. A Lightning
        /// plug returns false with the result set to NA before any hardware is touched.
        /// </summary>
        public override bool Configure()
        {
            bool isSuccess = false;
            try
            {
                bool isLightning = ModuleHelper.MFi_Lightning_Plug;
                if (isLightning)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_NA);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case is not applicable for Lightning plug");
                    return false;
                }

                // The legacy DCP setup stays in place for 10 s after ConfigureTestOption2, before
                // EnablePDCfg restores PD operation.
                DisablePDCfg();
                ConfigureTestOption2();
                ObjCommonConfi.WaitFor(10000);
                EnablePDCfg();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above marks the whole test INVALID and leaves
                // isSuccess false.
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_INVALID);
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unexpected error occured, verify the setup and re-run if required.");
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Evaluates the capture taken during Configure and returns the shared result object with
        /// the three sub-results appended.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Sub-results numbered 1 to 3. If VBUS fails, the last two keep their constructed
            // state but are still added below.
            PDTestResult st1VbusCheck = new PDTestResult("VBUS Voltage Check", 1);
            PDTestResult DpDnShortCheck = new PDTestResult("D+/D- Short Check", 2);
            PDTestResult rDpDnCheck = new PDTestResult("Resistor Check", 3);

            try
            {
                // D- must lie strictly between 0.5 V and 0.7 V; the resistance limit is 200 ohms.
                double minDpDnTargetVol = 0.5;
                double maxDpDnTargetVol = 0.7;
                double targetResistance = 200;

                bool isVbusVolValid = CheckVBUSVoltageIsValid(st1VbusCheck);
                if (isVbusVolValid)
                {
                    double rDat_Comp_value = 16.50;
                    // Calibration is stored in hundredths of an ohm: 1650 gives 16.50. Zero or a
                    // negative value keeps the 16.50 ohm default.
                    if (PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_RES_COMPENSATION > 0)
                    {
                        int temp_rDp_DN_Compensation = PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_RES_COMPENSATION;
                        rDat_Comp_value = (double)temp_rDp_DN_Compensation / 100;
                    }


                    bool isPktFound = true;
                    if (isPktFound)
                    {
                        // Looks up the D+/D- short validation message from the assertion list; if
                        // it is missing, the whole test is marked INVALID.
                        PDMessage refMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.MFI_DP_DN_SHORT_VALIDATION, ChanelOpermsg.QC_DAT_LINE_VOLTAGE_CHECK, 0, 0);
                        if (refMsg != null)
                        {
                            ObjCommonConfi.WaitFor(1000);
                            // The D- and resistance checks run only when the factory validation of
                            // this message succeeds; otherwise those two sub-results are left
                            // untouched.
                            if (ObjQcLegacy.ValidateDatalines(ObjTestCaseDetails.TestResultObject, refMsg, ChanelOpermsg.QC_DAT_LINE_VOLTAGE_CHECK, Datachannelmsg.MFI_DP_DN_SHORT_VALIDATION))
                            {
                                // Averages D- over a span of 3, starting 1.0 after the reference
                                // message start, in the time units of dStartTime.
                                double DN_Avg_Vol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.DN_MON, refMsg.dStartTime + 1.0, 3, out minVolt, out maxVolt);

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : D- avg Voltage: -> " + DN_Avg_Vol.ToString("#0.####") + "V");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : D- min Voltage: -> " + minVolt.ToString("#0.####") + "V");

                                DpDnShortCheck.UpdateTestDesc("Applied 0.6V on D+ and Measured D- voltage: " + DN_Avg_Vol.ToString("#0.####") + "V" + " Limit: (X>0.5V) and (X<0.7V)");
                                DpDnShortCheck.MapPacketDetails(refMsg, DpDnShortCheck);

                                // Both bounds are exclusive: 0.5 V exactly fails, and so does 0.7
                                // V.
                                if (DN_Avg_Vol > minDpDnTargetVol && DN_Avg_Vol < maxDpDnTargetVol)
                                {
                                    DpDnShortCheck.UpdateTestResult(TestResult.RESULT_PASS);
                                }
                                else
                                {
                                    DpDnShortCheck.UpdateTestResult(TestResult.RESULT_FAIL);
                                }

                                // All three channels are sampled over the same short span of 0.01,
                                // starting 0.50 after the message, so voltage and current are read
                                // at the same moment. CC1_MON is reported as D+ current in amps.
                                double DP_Avg_Vol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.DP_MON, refMsg.dStartTime + 0.50, 0.01, out minVolt, out maxVolt);
                                double DN_Avg_Vol_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.DN_MON, refMsg.dStartTime + 0.50, 0.01, out minVolt, out maxVolt);
                                double I_Avg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC1_MON, refMsg.dStartTime + 0.50, 0.01, out minVolt, out maxVolt);


                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : D+ Voltage: -> " + DP_Avg_Vol.ToString("#0.####") + "V");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : D- Voltage: -> " + DN_Avg_Vol_1.ToString("#0.####") + "V");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : D+ Current: -> " + I_Avg.ToString("#0.####") + "A");

                                double rDat_value = 0;
                                double rDat_value_without_compensation = 0.0;

                                // R = DiffV/I.
                                if (I_Avg > 0)
                                {
                                    // Example: D+ 0.60 V, D- 0.58 V and 0.0001 A give 0.02 /
                                    // 0.0001 = 200 ohms raw, and 183.5 ohms after subtracting
                                    // 16.50.
                                    rDat_value = (Math.Abs(DP_Avg_Vol - DN_Avg_Vol_1) / I_Avg);
                                    rDat_value = Math.Abs(rDat_value);
                                    rDat_value_without_compensation = rDat_value;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : RDat_Without Compensation: -> " + rDat_value_without_compensation.ToString("#0.###") + "öhms");
                                    rDat_value = rDat_value - rDat_Comp_value;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : RDat_With Compensation: -> " + rDat_value.ToString("#0.###") + "öhms");
                                    // A raw value below the compensation becomes negative and is
                                    // folded back: 10 - 16.5 = -6.5, which becomes 6.5.
                                    rDat_value = Math.Abs(rDat_value);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWMODE_INFO, "DCP_Handshaking_Test : RDat_value final: -> " + rDat_value.ToString("#0.###") + "öhms");
                                }
                                else
                                {
                                    // With no current, rDat_value stays 0. The check below then
                                    // leaves this INVALID in place.
                                    rDpDnCheck.UpdateTestResult(TestResult.RESULT_INVALID);
                                }

                                rDpDnCheck.UpdateTestDesc("Measured D+/D- Short resistance value: " + rDat_value.ToString("#0.###") + "ohm; Expected resistance: <200ohm");
                                // Passes for any value below 200 or from 195 to 205, so every
                                // value up to 205 passes; with no current, neither branch changes
                                // the INVALID set above.
                                if (I_Avg > 0 && ((rDat_value >= 195 && rDat_value <= 205) || rDat_value < targetResistance))
                                {
                                    rDpDnCheck.UpdateTestResult(TestResult.RESULT_PASS);
                                }
                                else if (I_Avg > 0)
                                {
                                    rDpDnCheck.UpdateTestResult(TestResult.RESULT_FAIL);
                                }
                            }
                        }
                        else
                        {
                            // Without the reference message, only the overall result is marked
                            // INVALID; the two sub-results keep their initial state.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_INVALID);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.");
                        }
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_INVALID);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to capture messages, verify the test capture / test setup and re-run if required.");
                    }
                }

                // Removes the direct D+/D- connection and stops legacy mode; this is skipped if an
                // exception occurred earlier in the try block.
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_WithOut_DPDN);
                ObjCommonConfi.WaitFor(500);
                objPdContol.QC_Legacy_start_Cmd(false, false);

            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
                // An exception during validation marks the overall test FAIL, not INVALID as in
                // Configure.
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_FAIL);
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unexpected error occured, verify the capture file and re-run if required.");
            }
            // Runs after the catch, so the three sub-results are appended even when validation
            // throws.
            ObjTestCaseDetails.TestResultObject.AddTest(st1VbusCheck);
            ObjTestCaseDetails.TestResultObject.AddTest(DpDnShortCheck);
            ObjTestCaseDetails.TestResultObject.AddTest(rDpDnCheck);
            return (ObjTestCaseDetails.TestResultObject);
        }

        /// <summary>
        /// Prepares a DCP run on its own. It snapshots the CC-line message count into
        /// m_PrevMsgIndex, lowers LSADC subsampling to 50, connects D+/D- directly and starts
        /// legacy mode. It returns whether at least 8 new CC-line messages arrive within 15 s.
        /// </summary>
        private bool InitConfigurationForDCP()
        {
            bool retVal = false;
            objPdContol.IsTesterCommEn = true;
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_WithOut_DPDN);
            ObjCommonConfi.objTester.SptVbusDropInterupt(true);
            ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);
            if (ModuleHelper.Enable_Ra) objPdContol.SetControllerConfiguration(ControllerConfigEnum.MFI_CC2_UP_ERENC4B5B_CONTROL);
            else objPdContol.SetControllerConfiguration(ControllerConfigEnum.MFI_CC2_UP_ERENC4B5B_RESET);
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.DC_DC_UV_THRESHOLD_11PER);
            objPdContol.SetControllerConfiguration(default(ControllerConfigEnum));


            int arCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
            // Recording the count before the D+/D- toggles lets the search and the wait below
            // ignore messages captured earlier.
            m_PrevMsgIndex = arCount;
            ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 50;

            objPdContol.SetControllerConfiguration(ControllerConfigEnum.PARAMETRIC_WithDirectDP_DN_CONECTION);

            ObjCommonConfi.WaitFor(1000);
            objPdContol.QC_Legacy_start_Cmd(true, false);
            // D+/D- are floated for 400 ms and then released for 400 ms before the message wait
            // starts.
            objPdContol.FloatDpDn(true);
            ObjCommonConfi.WaitFor(400);
            objPdContol.FloatDpDn(false);
            ObjCommonConfi.WaitFor(400);
            retVal = WaitForPDMessage(arCount, 8, 15);
            return retVal;
        }

        /// <summary>
        /// Finds the first data-line voltage check message at or after m_PrevMsgIndex and averages
        /// VBUS over a span of 1, starting 1.0 after it. It returns true only when the average is
        /// strictly above 4.0 V; a missing message marks both this check and the whole test
        /// INVALID.
        /// </summary>
        private bool CheckVBUSVoltageIsValid(PDTestResult st1VbusCheck)
        {
            bool isValidVol = false; ;
            double minVBUSValue = 4.0;
            PDMessage vbusPacket = GetLatestPDMessage(m_PrevMsgIndex, SelvaDex.MsgType.QC_DAT_LINE_VOLTAGE_CHK);
            if (vbusPacket != null)
            {
                st1VbusCheck.MapPacketDetails(vbusPacket, st1VbusCheck);
                double vbusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_MON, vbusPacket.dStartTime + 1.0, 1, out minVolt, out maxVolt);
                st1VbusCheck.UpdateTestDesc("Measured Vbus voltage: " + vbusValue.ToString("#0.####") + "V" + " Limit: (X>4V)");
                if (vbusValue > minVBUSValue)
                {
                    isValidVol = true;
                    st1VbusCheck.UpdateTestResult(TestResult.RESULT_PASS);
                }
                else
                {
                    st1VbusCheck.UpdateTestResult(TestResult.RESULT_FAIL);
                }
            }
            else
            {
                st1VbusCheck.UpdateTestResult(TestResult.RESULT_INVALID);
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.RESULT_INVALID);
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.");
            }
            return isValidVol;
        }

        /// <summary>
        /// Polls the CC-line message list every 100 ms. With the 15 s timeout, tempTimeOut = 15 *
        /// (1000 / 100) = 150 polls. The loop returns true once the list holds iPrevAseerMsgCnt +
        /// expMsgCnt entries, and false after the last poll.
        /// </summary>
        private bool WaitForPDMessage(int iPrevAseerMsgCnt, int expMsgCnt, int iExpTimeoutInSeconds = 5)
        {
            int iTimeoutCnt = 100;
            // 1000 / iTimeoutCnt is integer division, so a poll interval that does not divide 1000
            // evenly shortens the total wait.
            int tempTimeOut = (int)(((double)iExpTimeoutInSeconds) * (1000 / iTimeoutCnt));
            int totalDelayLoop = 0;
            bool isPktFound = false;

            while (true)
            {
                int currAseerMsgCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                if (currAseerMsgCnt >= (iPrevAseerMsgCnt + expMsgCnt))
                {
                    isPktFound = true;
                    break;
                }
                if (totalDelayLoop >= tempTimeOut)
                {
                    isPktFound = false;
                    break;
                }

                totalDelayLoop++;
                ObjCommonConfi.WaitFor(iTimeoutCnt);
            }
            return isPktFound;
        }

        /// <summary>
        /// Polls the assertion message list every 100 ms, at most 50 times (about 5 s), for
        /// expMsgCnt entries beyond the given count.
        /// </summary>
        private bool WaitForAssertionMessage(int iPrevAseerMsgCnt, int expMsgCnt)
        {
            int iTimeoutCnt = 50;
            int totalDelayLoop = 0;
            bool isPktFound = false;

            while (true)
            {
                int currAseerMsgCnt = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                if (currAseerMsgCnt >= (iPrevAseerMsgCnt + expMsgCnt))
                {
                    isPktFound = true;
                    break;
                }
                if (totalDelayLoop >= iTimeoutCnt)
                {
                    isPktFound = false;
                    break;
                }

                totalDelayLoop++;
                ObjCommonConfi.WaitFor(100);
            }
            return isPktFound;
        }

        /// <summary>
        /// Returns the earliest message of the given type at or after pdIndex, not the last one. It
        /// returns null when pdIndex is at or past the end, or when nothing matches.
        /// </summary>
        private PDMessage GetLatestPDMessage(int pdIndex, MsgType msg)
        {
            PDMessage message = null;
            for (int i = pdIndex; i < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; i++)
            {
                if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == msg)
                {
                    message = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];
                    break;
                }
            }

            return message;
        }
    }
}
