/*
 * Checks a source device's advertised capabilities against minimum current and power rules.
 * Configure attaches the tester as a source-only port with Rp 1.5A and captures six ADC channels.
 * Validate waits, fetches the latest Source_Capabilities message and builds three sub-results. The
 * first PDO must offer at least 3A, some later PDO must be exactly 9V with at least 2A, and later
 * PDOs are graded on power after a small rounding nudge. RoundUpPower, ValidatePower and
 * FindHighPower are called once per PDO from that loop; the last two share the mandatory-power
 * result and a running highest-power value.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;

namespace USB_PDModule.MFiTestCases
{
    /// <description>
    ///     Test Description: 4.9.3 - USB Type-C Current Advertisement Test
    /// </description>
    internal class MFi_TD_4_9_3_USB_Type_C_Current_Advertisement_Test_MFi : MFiTestCases
    {
        public MFi_TD_4_9_3_USB_Type_C_Current_Advertisement_Test_MFi(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, MFiTestHelper objMFiHelper) : base(objTestCaseDetails, objCommonConfi, objMFiHelper)
        {
            // This assigns a static field, so from this point every user of MFiTestHelper sees the
            // tester role as source-only, not just this instance.
            MFiTestHelper.m_TesterPowerRole = ControllerConfigEnum.SourceOnly;
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // Log it
                this.ObjCommonConfi.DebugLogging(ObjTestCaseDetails.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), ObjTestCaseDetails, false);

                uint currentSub_Sample = ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE;
                // The sub-sample is raised to 100 only for the contract setup. The saved value is
                // written back once SimulatePDContract returns.
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 100;
                ReturnStatus rs = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.SourceOnly, RpValue.Rp_1_5A, null, new Configure_PDC(MsgType.ATTACH_DEV_MODE), ObjTestCaseDetails.DisplayName, false,
                    new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC2, LSADC_Channel.SBU2, LSADC_Channel.CC1, LSADC_Channel.SBU1, LSADC_Channel.IBUS });

                // A failed contract marks the test FAIL with the returned error text and stops the
                // streamer before any validation can run.
                if (!rs.Status)
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(rs.GetError());
                    retVal = false;

                    // Do not proceed the screen capturing
                    this.StopStreamer();
                }
                else
                    retVal = true;

                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = currentSub_Sample;
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Evaluates the reporttype.
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Validate pauses on WaitFor(6000) before the capture is searched, so the latest
                // Source_Capabilities message has had time to arrive.
                ObjCommonConfi.WaitFor(6000);
                TestCaseHelper.PDTestResult testResult5V3A = new TestCaseHelper.PDTestResult("Validate minimum current requirement(5V/3A) profile", "");
                // These two results are created only when a non-empty capabilities message is
                // found; otherwise they are still null when added at the end.
                TestCaseHelper.PDTestResult testResult9V2A = null;
                TestCaseHelper.PDTestResult testresultMandatoryPower = null;

                int retry = 0;
                // The retry count passed is 0. A null result means no Source_Capabilities message
                // was captured, and the 5V/3A result then becomes NA.
                PDMessage pdMessage_Src_Cap = ObjMFiHelper.GetLatestPDMessage(retry, MsgType.DATA_SRC_CAP);
                double minimumCurrent_5V3A = 3.0;
                if (pdMessage_Src_Cap != null)
                {
                    if (pdMessage_Src_Cap.PdoList.Count > 0)
                    {
                        // Only the first PDO (index 0) is checked against 3.0A. The later PDOs are
                        // handled by the loop that starts at index 1.
                        List<PsTestSelection> listAvailableSourceCap = ModuleHelper.GetPDO_SrcList(pdMessage_Src_Cap);
                        //Verify PDO 1
                        double upToCurrent = listAvailableSourceCap[0].Current;

                        testResult5V3A.MapPacketDetails(pdMessage_Src_Cap, testResult5V3A);
                        // Equal and greater currents take separate branches but record the same
                        // PASS text. The ##.## format drops trailing zeros, so 3.0 prints as 3 and
                        // 0.5 prints as .5.
                        if (upToCurrent < minimumCurrent_5V3A)
                        {
                            testResult5V3A.UpdateTestResult(TestResult.FAIL);
                            testResult5V3A.UpdateTestDesc(string.Format("FAIL - DUT does not support minimum current requirement ({0}A). Max supported current is {1}A.", minimumCurrent_5V3A, upToCurrent.ToString("##.##")));
                        }
                        else
                        {
                            if (upToCurrent == minimumCurrent_5V3A)
                            {
                                testResult5V3A.UpdateTestResult(TestResult.PASS);
                                testResult5V3A.UpdateTestDesc(string.Format("PASS - DUT supported minimum current requirement ({0}A). Max supported current is {1}A.", minimumCurrent_5V3A, upToCurrent.ToString("##.##")));
                            }
                            else if (upToCurrent > minimumCurrent_5V3A)
                            {
                                testResult5V3A.UpdateTestResult(TestResult.PASS);
                                testResult5V3A.UpdateTestDesc(string.Format("PASS - DUT supported minimum current requirement ({0}A). Max supported current is {1}A.", minimumCurrent_5V3A, upToCurrent.ToString("##.##")));
                            }
                        }

                        bool isRequiredMinimumCurrentSupported = false;
                        testResult9V2A = new TestCaseHelper.PDTestResult("Validate minimum current requirement(9V/2A) profile", "");
                        testresultMandatoryPower = new TestCaseHelper.PDTestResult("Validate mandatory power(W) profile", "");

                        double minimumvoltage_9V2A = 9;
                        double minimuCurrent_9V2A = 2;
                        //Verify PDO 2 onwards

                        double highestPowerSupported = 0;
                        // The loop stops at the first PDO that is exactly 9V with at least 2A, so
                        // PDOs after it are neither power-graded nor counted toward the highest
                        // power. Example: if index 1 is 9V/3A (27W), the loop breaks there with a
                        // highest power of 27, and index 2 is never examined.
                        for (int pdoIndex = 1; pdoIndex < listAvailableSourceCap.Count; pdoIndex++)
                        {
                            double power = listAvailableSourceCap[pdoIndex].Voltage * listAvailableSourceCap[pdoIndex].Current;

                            double supportedVoltage = listAvailableSourceCap[pdoIndex].Voltage;
                            double supportedCurrent = listAvailableSourceCap[pdoIndex].Current;

                            // Power is nudged before grading so that values just below the 15W and
                            // 18W thresholds can count as reaching them.
                            power = RoundUpPower(power);

                            ValidatePower(power, testresultMandatoryPower, pdoIndex);
                            FindHighPower(ref highestPowerSupported, pdoIndex, power);

                            // Voltage must equal 9 exactly. A 12V PDO, for example, never sets the
                            // flag, whatever its current.
                            if (supportedVoltage == minimumvoltage_9V2A)
                            {
                                if (supportedCurrent >= minimuCurrent_9V2A)
                                {
                                    isRequiredMinimumCurrentSupported = true;
                                    break;
                                }
                            }
                        }

                        if (isRequiredMinimumCurrentSupported == false)
                        {
                            testResult9V2A.UpdateTestResult(TestResult.FAIL);
                            testResult9V2A.UpdateTestDesc("FAIL - DUT does not supported for mandatory voltage and current requirement (x>=9V)(y>=2A).");
                        }
                        else
                        {
                            testResult9V2A.UpdateTestResult(TestResult.PASS);
                            testResult9V2A.UpdateTestDesc("PASS - DUT supported to mandatory voltage and current requirement (x>=9V)(y>=2A).");
                        }
                        // The summary text is written only when a PDO after the first was examined
                        // and gave positive power. The PASS or FAIL state itself comes only from
                        // ValidatePower.
                        if (highestPowerSupported > 0)
                        {
                            testresultMandatoryPower.UpdateTestDesc("DUT supported to mandatory power requirement (18W). Max supported power is " + highestPowerSupported.ToString("##.##") + "W.");
                        }

                    }
                    else
                    {
                        testResult5V3A.UpdateTestResult(TestResult.FAIL);
                        testResult5V3A.UpdateTestDesc("Invalid message format");
                    }
                }
                else
                {
                    // When no capabilities message was captured, the result is NA rather than
                    // FAIL, with a request to rerun.
                    testResult5V3A.UpdateTestResult(TestResult.NA);
                    testResult5V3A.UpdateTestDesc("Incomplete capture, please rerun the test case");
                }

                // All three results are appended in a fixed order: the 5V/3A check, then the 9V/2A
                // check, then the mandatory-power check.
                ObjTestCaseDetails.TestResultObject.AddTest(testResult5V3A);
                ObjTestCaseDetails.TestResultObject.AddTest(testResult9V2A);
                ObjTestCaseDetails.TestResultObject.AddTest(testresultMandatoryPower);
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return this.ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Roundup of power if the power is around 14.xx or 17.xx watts
        /// </summary>
        /// <param name="iPower">Input power</param>
        /// <returns>round up power</returns>
        private double RoundUpPower(double iPower)
        {
            // Values strictly inside (14, 15) or (17, 18) get 0.01 added, and values outside those
            // bands, including the bounds themselves, are returned unchanged. Example: 14.995
            // becomes 15.005 and clears the 15W floor, 14.95 becomes 14.96 and stays below it, and
            // 18 stays 18.
            double lPower1 = 14.0;
            double uPower1 = 15.0;
            double lPower2 = 17;
            double uPower2 = 18;
            double outPutPower = 0;

            if (lPower1 < iPower && uPower1 > iPower || lPower2 < iPower && uPower2 > iPower)
            {
                outPutPower = iPower + 0.01;
            }
            else
            {
                outPutPower = iPower;
            }

            return outPutPower;
        }

        /// <summary>
        /// Find highest power.
        /// </summary>
        /// <param name="highPower">Highest supported power</param>
        /// <param name="i">power index</param>
        /// <param name="iPower">input power</param>
        private void FindHighPower(ref double highPower, int i, double iPower)
        {
            // Index 1 seeds highPower with its own power, and each later index replaces that value
            // only when its power is larger. Example: powers 15, 27 and 20 at indexes 1 to 3 give
            // 15, then 27, then 27. On index 1 firstPower stays 0, so the comparison cannot lower
            // the seeded value.
            double firstPower = 0;
            if (i == 1)
            {
                highPower = iPower;
            }
            else
            {
                firstPower = iPower;
            }

            if (highPower < firstPower)
            {
                highPower = firstPower;
            }
        }

        /// <summary>
        /// Validates the minimum power support or not.
        /// </summary>
        /// <param name="powerInput">power input</param>
        /// <param name="pDTestResult">pdo test result</param>
        /// <param name="pdoInd">pdo index</param>
        private void ValidatePower(double powerInput, TestCaseHelper.PDTestResult pDTestResult, int pdoInd)
        {
            // Power below 15W marks FAIL with a per-PDO message, and 18W or more marks PASS. Power
            // from 15W up to just under 18W changes nothing. Example: 9V/1.67A gives 15.03W, which
            // is outside the rounding bands and leaves the result untouched, while 9V/2A gives 18W
            // and passes.
            double minimumPerPDO1 = 15;
            double minimumPerPDO2 = 18;
            if (powerInput < minimumPerPDO1)
            {
                pDTestResult.UpdateTestResult(TestResult.FAIL);
                pDTestResult.UpdateTestDesc(string.Format("PDO#{0}: Fail - DUT does not meet the mandatory power requirement(X >= 18W). Max supported power is {1}W.", pdoInd, powerInput.ToString("##.##")));
            }
            else if (powerInput >= minimumPerPDO2)
            {
                pDTestResult.UpdateTestResult(TestResult.PASS);
            }
        }

    }
}
