/*
 * Holds the record for one USB-PD test and the engine that picks which tests run, grades measured
 * values and stores their results. USBPDTestEngine reads the selected tests and the connected port
 * from the host property bag. It keeps two dictionaries of USBPDTestDetails keyed by TestName: one
 * for the current packet and one summed across packets. The grading methods fill a caller's
 * USBPDTestDetails with formatted average, minimum and maximum text, a limit text, a pass or fail
 * result and a description. The caller then hands that record to UpdateTestResult_Packet, which
 * can also pass it on to UpdateTestResult_Consolidated. ClearPacketTestResults resets the packet
 * entries so that the result setter, which otherwise lets only FAIL replace a settled result, will
 * accept a new outcome.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using System.Xml.Serialization;
using Flir.Atlas.Image;
using Flir.Atlas.Image.Palettes;
using BeltaRex;

namespace USB_PDModule
{
    /// <summary>
    /// Result record for one test: name, display text, a sticky pass or fail state, parallel lists
    /// of fail indexes and descriptions, and a measurement summary.
    /// </summary>
    public class USBPDTestDetails
    {
        private TestName m_TestName;
        private string m_TestDisplayName;
        /// <summary>
        /// Written through the TestResult setter everywhere except Initialize and ClearTestResults,
        /// which reset it straight to UNKNOWN and so bypass the setter's rule.
        /// </summary>
        private TestResult m_TestResult;
        /// <summary>
        /// Kept parallel with m_FailDescriptions: every grading method adds one entry to each list,
        /// using -1 as the index when the entry is tied to no position.
        /// </summary>
        private List<long> m_FailIndexes;
        private List<string> m_FailDescriptions;
        private bool m_IsSelected;
        private MeasResult m_MeasResult;

        public MeasResult MeasurementResult
        {
            get { return m_MeasResult; }
            set { m_MeasResult = value; }
        }

        public TestName USBPDTestName
        {
            get
            {
                return m_TestName;
            }
            set
            {
                m_TestName = value;
            }
        }

        public string TestDisplayName
        {
            get
            {
                return m_TestDisplayName;
            }
            set
            {
                m_TestDisplayName = value;
            }
        }

        public TestResult TestResult
        {
            get
            {
                return m_TestResult;
            }
            // FAIL is always stored; any other value is stored only while the current result is
            // INCOMPLETE or UNKNOWN, so once a result is settled only FAIL can replace it.
            // Example: UNKNOWN then PASS gives PASS, PASS then FAIL gives FAIL, but FAIL then PASS
            // stays FAIL.
            set
            {
                if (value == TestResult.FAIL)
                {
                    m_TestResult = value;
                }
                else if (m_TestResult == TestResult.INCOMPLETE || m_TestResult == TestResult.UNKNOWN)
                {
                    m_TestResult = value;
                }
            }
        }

        public List<long> FailIndexes
        {
            get
            {
                return m_FailIndexes;
            }
            set
            {
                m_FailIndexes = value;
            }
        }

        public List<string> FailDescriptions
        {
            get
            {
                return m_FailDescriptions;
            }
            set
            {
                m_FailDescriptions = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
            }
        }

        /// <summary>
        /// Starts unselected, with an UNKNOWN name and result, empty lists and an empty display
        /// name.
        /// </summary>
        public USBPDTestDetails()
        {
            Initialize(false);
        }

        public USBPDTestDetails(bool selected)
        {
            Initialize(selected);
        }

        public USBPDTestDetails(bool selected, TestName testName)
        {
            Initialize(selected);
            m_TestName = testName;
            // The display name is looked up by passing the enum's integer value of testName to
            // ModuleHelper.GetTestNameFromIndex.
            m_TestDisplayName = ModuleHelper.GetTestNameFromIndex((int)m_TestName);    
        }

        /// <summary>
        /// Shared by every constructor; it creates fresh lists and a fresh MeasResult, so no two
        /// records built here share them.
        /// </summary>
        private void Initialize(bool selected)
        {
            m_TestName = TestName.UNKNOWN;
            m_TestResult = TestResult.UNKNOWN;
            m_FailDescriptions = new List<string>();
            m_FailIndexes = new List<long>();
            m_IsSelected = selected;
            m_TestDisplayName = "";
            m_MeasResult = new MeasResult();
        }

        /// <summary>
        /// Resets result, lists and measurement but keeps name, display name and selection; the
        /// lists are replaced rather than emptied, so a list reference taken earlier keeps its old
        /// contents.
        /// </summary>
        public void ClearTestResults()
        {
            m_TestResult = TestResult.UNKNOWN;
            m_FailDescriptions = new List<string>();
            m_FailIndexes = new List<long>();
            MeasurementResult = new MeasResult();
        }

        /// <summary>
        /// Joins the fail descriptions, each followed by a newline, so two entries give two lines
        /// with a trailing newline; with no descriptions it returns "-".
        /// </summary>
        public string GetTestDescription()
        {
            string strTestDesc = "";
            for (int i = 0; i < m_FailDescriptions.Count; i++)
                strTestDesc = strTestDesc + m_FailDescriptions[i] + "\n";
            if (strTestDesc == "")
                strTestDesc = "-";
            return strTestDesc;
        }
    }

    public class USBPDTestEngine
    {
        /// <summary>
        /// Summed results across packets; each entry is a separate object from its packet
        /// counterpart.
        /// </summary>
        private Dictionary<TestName, USBPDTestDetails> m_TestListConsolidate;
        /// <summary>
        /// Results for the current packet only; cleared by ClearPacketTestResults.
        /// </summary>
        private Dictionary<TestName, USBPDTestDetails> m_TestListPacket;
        /// <summary>
        /// Set by the constructor from the PORT_AUTO_CONNECTED property when initTestList is true.
        /// </summary>
        public TEST_PORT_TYPE TestPort;
        public Dictionary<TestName, USBPDTestDetails> TestListConsolidated
        {
            get
            {
                return m_TestListConsolidate;
            }
            set
            {
                m_TestListConsolidate = value;
            }
        }

        public Dictionary<TestName, USBPDTestDetails> TestListPacket
        {
            get
            {
                return m_TestListPacket;
            }
            set
            {
                m_TestListPacket = value;
            }
        }

        /// <summary>
        /// These flags are set only by the constructor when initTestList is true; otherwise they
        /// keep their default of false.
        /// </summary>
        public bool Is_Test_EyeZeroMask;
        public bool Is_Test_EyeOneMask;
        public bool Is_Test_EyeHalfUIMask;
        public bool Is_Test_CRC;
        public bool Is_Test_PowerSupply;
        public bool Is_Test_RiseTime;
        public bool Is_Test_FallTime;
        public bool Is_Test_SYMBOL_ENCODING;
        public bool Is_Test_PACKET_FORMAT;
        public bool Is_Test_BIT_RATE;
        public bool Is_Test_INTERFRAME_GAP;
        public bool Is_Test_T_START_DRIVE;
        public bool Is_Test_T_HOLD_LOW_BMC;
        public bool Is_Test_T_UNIT_INTERVAL;
        public bool Is_Test_V_SWING;
        public bool Is_Test_F_BITRATE;
        public bool Is_Test_P_BITRATE;
        private AppFrameWork.Host m_HostRef = null;
        /// <summary>
        /// Caps how many fail entries one update call copies; the check runs after the add, so the
        /// loop stops after index 101, copying at most 102 entries per call.
        /// </summary>
        private int m_iTestDescLimit = 100;


        public USBPDTestEngine(AppFrameWork.Host hostRef, bool initTestList)
        {
            try
            {
                // Stored first so the catch block can log even if a later step throws.
                m_HostRef = hostRef;

                // Returning here leaves both dictionaries null, so the update and clear methods
                // would throw and only log through their catch blocks.
                if(initTestList == false)
                    return;

                Is_Test_EyeZeroMask = false;
                Is_Test_EyeOneMask = false;
                Is_Test_EyeHalfUIMask = false;
                Is_Test_CRC = false;
                Is_Test_PowerSupply = false;
                Is_Test_RiseTime = false;
                Is_Test_FallTime = false;
                Is_Test_SYMBOL_ENCODING = false;
                Is_Test_PACKET_FORMAT = false;
                Is_Test_BIT_RATE = false;
                Is_Test_INTERFRAME_GAP = false;
                Is_Test_T_START_DRIVE = false;
                Is_Test_T_HOLD_LOW_BMC = false;
                Is_Test_T_UNIT_INTERVAL = false;
                Is_Test_V_SWING = false;
                Is_Test_F_BITRATE = false;
                Is_Test_P_BITRATE = false;

                m_TestListPacket = new Dictionary<TestName, USBPDTestDetails>();
                m_TestListConsolidate = new Dictionary<TestName, USBPDTestDetails>();

                PropertyBag PB = m_HostRef.PropertyBag;

                TestPort = TEST_PORT_TYPE.TEST_PORT_DFP;
                int autoConnectedPort = 0;
                // A value that fails to parse yields 0, which passes the range check, so TestPort
                // becomes the enum member with value 0; only numbers outside 0 to 2 keep the DFP
                // default.
                int.TryParse(PB.GetValue(PropertyItem.PORT_AUTO_CONNECTED.DeclaredName()), out autoConnectedPort);
                if ((autoConnectedPort >= 0) && (autoConnectedPort <= 2))
                {
                    TestPort = (TEST_PORT_TYPE)autoConnectedPort;
                }

                // Initialise Test List
                for (int i = 0; i < 17; i++)
                {
                    // The loop covers TestName values 0 through 16. Each member's name is used as
                    // the property bag key, and a value bool.TryParse reads as true, in any letter
                    // case, selects that test; a missing or unparsable value leaves it unselected.
                    TestName theTestName = (TestName)i;
                    string thePropertyName = ((TestName)i).ToString();
                    bool IsSelected = false;
                    bool.TryParse(PB.GetValue(thePropertyName), out IsSelected);
                    if (IsSelected)
                    {
                        // Two separate records are created so packet and consolidated results
                        // never share lists or measurement objects.
                        m_TestListConsolidate.Add((TestName)i, new USBPDTestDetails(IsSelected, (TestName)i));
                        m_TestListPacket.Add((TestName)i, new USBPDTestDetails(IsSelected, (TestName)i));

                        // Selecting test criteria
                        switch (theTestName)
                        {
                            case TestName.BMC_ONE_MASK_TEST:
                                Is_Test_EyeOneMask = true;
                                break;
                            case TestName.BMC_ZERO_MASK_TEST:
                                Is_Test_EyeZeroMask = true;
                                break;
                            case TestName.BMC_HALF_UI_MASK_TEST:
                                Is_Test_EyeHalfUIMask = true;
                                break;
                            case TestName.CRC_CHECK:
                                Is_Test_CRC = true;
                                break;
                            case TestName.POWER_SUPPLY:
                                Is_Test_PowerSupply = true;
                                break;
                            case TestName.RISE_TIME:
                                Is_Test_RiseTime = true;
                                break;
                            case TestName.FALL_TIME:
                                Is_Test_FallTime = true;
                                break;
                            case TestName.SYMBOL_ENCODING_TEST:
                                Is_Test_SYMBOL_ENCODING = true;
                                break;
                            case TestName.PACKET_FORMAT_TEST:
                                Is_Test_PACKET_FORMAT = true;
                                break;
                            case TestName.BIT_RATE_TEST:
                                Is_Test_BIT_RATE = true;
                                break;
                            case TestName.INTERFRAME_GAP_TEST:
                                Is_Test_INTERFRAME_GAP = true;
                                break;
                        
                            case TestName.T_START_DRIVE_TEST:
                                Is_Test_T_START_DRIVE = true;
                                break;
                            case TestName.T_HOLD_LOW_BMC_TEST:
                                Is_Test_T_HOLD_LOW_BMC = true;
                                break;
                            case TestName.T_UNIT_INTERVAL:
                                Is_Test_T_UNIT_INTERVAL = true;
                                break;
                            case TestName.V_SWING_TEST:
                                Is_Test_V_SWING = true;
                                break;
                            case TestName.F_BITRATE_TEST:
                                Is_Test_F_BITRATE = true;
                                break;
                            case TestName.P_BITRATE_TEST:
                                Is_Test_P_BITRATE = true;
                                break;

                            default:
                                break;
                        }
                    }
                }

                Is_Test_EyeZeroMask = true;
                Is_Test_EyeOneMask = true;
                Is_Test_EyeHalfUIMask = true;
                Is_Test_CRC = true;
                Is_Test_RiseTime = true;
                Is_Test_FallTime = true;
                Is_Test_SYMBOL_ENCODING = true;
                Is_Test_PACKET_FORMAT = true;
                Is_Test_BIT_RATE = true;
                Is_Test_INTERFRAME_GAP = true;
                Is_Test_T_UNIT_INTERVAL = true;
                Is_Test_V_SWING = true;
                Is_Test_F_BITRATE = true;
                Is_Test_P_BITRATE = true;
            }
            catch (Exception refException)
            {
                // If an exception occurs partway through, the dictionaries keep only the tests
                // added before it.
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine() -> ", refException);
            }
        }

        /// <summary>
        /// Clear Test Packet results before start test execution.
        /// </summary>
        public void ClearPacketTestResults()
        {
            try
            {
                // Only packet entries are cleared; consolidated entries keep building up across
                // packets.
                foreach (KeyValuePair<TestName, USBPDTestDetails> item in m_TestListPacket)
                {
                    item.Value.ClearTestResults();
                }
            }
            catch (Exception e)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : USBPDTestDetails : ClearPacketTestResults() ", e);
            }
        }

        /// <summary>
        /// Update test packet test result(pass or fail) and test description with 
        /// failed info from test functions. 
        /// </summary>
        /// <param name="testName">Packet based test name</param>
        /// <param name="testInfo"> receive Test result pass or fail and failed description and index</param>
        public bool UpdateTestResult_Packet(TestName testName, USBPDTestDetails testInfo, bool updateConsResult, double dMeasValue = double.NaN)
        {
            // IsSuccess stays true on every path, including a missing key or a caught exception,
            // so callers learn of those only through the debug log.
            bool IsSuccess = true;
            try
            {
                if (m_TestListPacket.ContainsKey(testName))
                {
                    // This goes through the sticky setter, so a packet entry already at PASS or
                    // FAIL ignores a later PASS unless ClearPacketTestResults has reset it to
                    // UNKNOWN.
                    m_TestListPacket[testName].TestResult = testInfo.TestResult;
                    // Replaces the entry's measurement with testInfo's instead of merging the two;
                    // merging happens only on the consolidated side through UpdateMeasValue.
                    m_TestListPacket[testName].MeasurementResult = testInfo.MeasurementResult;
                    // FailIndexes is read at the same position, so testInfo needs at least as many
                    // indexes as descriptions; otherwise the exception is caught and logged, and
                    // the pairs already copied stay in place.
                    for (int i = 0; i < testInfo.FailDescriptions.Count; i++)
                    {
                        m_TestListPacket[testName].FailDescriptions.Add(testInfo.FailDescriptions[i]);
                        m_TestListPacket[testName].FailIndexes.Add(testInfo.FailIndexes[i]);
                        if (i > m_iTestDescLimit)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine : UpdateTestResult_Packet() - Test not exist in packets dict: " + testName.ToString());
                }

                // The consolidated side gets the same testInfo and dMeasValue; with the default
                // NaN, no measurement is merged there.
                if (updateConsResult == true)
                {
                    UpdateTestResult_Consolidated(testName, testInfo, dMeasValue);
                }
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine : UpdateTestResult_Packet() - ", refException);
            }
            return IsSuccess;
        }

        /// <summary>
        /// Merges one packet's outcome into the running total; because of the sticky setter, a FAIL
        /// from any packet leaves the total at FAIL.
        /// </summary>
        public bool UpdateTestResult_Consolidated(TestName testName, USBPDTestDetails testInfo, double dMeasValue = double.NaN)
        {
            bool IsSuccess = true;
            try
            {
                if (m_TestListConsolidate.ContainsKey(testName))
                {
                    m_TestListConsolidate[testName].TestResult = testInfo.TestResult;
                    // NaN means no value was supplied, so the stored measurement is left
                    // unchanged.
                    if (double.IsNaN(dMeasValue) == false)
                    {
                        m_TestListConsolidate[testName].MeasurementResult.UpdateMeasValue(dMeasValue);
                    }

                    for (int i = 0; i < testInfo.FailDescriptions.Count; i++)
                    {
                        m_TestListConsolidate[testName].FailDescriptions.Add(testInfo.FailDescriptions[i]);
                        m_TestListConsolidate[testName].FailIndexes.Add(testInfo.FailIndexes[i]);
                        if (i > m_iTestDescLimit)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine : UpdateTestResult_Consolidated() - Test not exist : " + testName.ToString());
                }
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine : UpdateTestResult_Consolidated() - ", refException);
            }
            return IsSuccess;
        }

        /// <summary>
        /// Merges only a measurement value and leaves the result and descriptions untouched; a NaN
        /// value does nothing, and a test that isn't listed is only logged.
        /// </summary>
        public bool UpdateMeasurement_Consolidated(TestName testName, double dMeasValue)
        {
            bool IsSuccess = true;
            try
            {
                if (m_TestListConsolidate.ContainsKey(testName))
                {
                    if (double.IsNaN(dMeasValue) == false)
                    {
                        m_TestListConsolidate[testName].MeasurementResult.UpdateMeasValue(dMeasValue);
                    }
                }
                else
                {
                    m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine : UpdateMeasurement_Consolidated() - Test not exist : " + testName.ToString());
                }
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USBPDTestEngine : UpdateMeasurement_Consolidated() - ", refException);
            }
            return IsSuccess;
        }

        /// <summary>
        /// Grades a unit interval against ModuleHelper.Limit_UI_Min and Limit_UI_Max, with both
        /// ends inclusive. The limit text in output and LimitStr is fixed, so changing the
        /// ModuleHelper limits doesn't change what is shown. The ref parameter is never reassigned;
        /// the record passed in is filled in place.
        /// </summary>
        public void UnitIntervalTest(ref USBPDTestDetails testUnitInt, double measUnitInt) 
        {
            try
            {
                string strUnitInt = ModuleHelper.FormatTime(measUnitInt, Units.ONLY_AVG);
                string output = "Unit Interval Test: ";
                output = output + "\nAverage value = " + strUnitInt;

                // The average text comes from measUnitInt, while the minimum and maximum come from
                // the record's MeasurementResult, which must already hold them; NaN there skips
                // that line and leaves the matching string field unchanged.
                testUnitInt.MeasurementResult.AvgValueStr = strUnitInt;
                if (!double.IsNaN(testUnitInt.MeasurementResult.MinValue))
                {
                    strUnitInt = ModuleHelper.FormatTime(testUnitInt.MeasurementResult.MinValue, Units.ONLY_AVG);
                    output = output + "\nMinimum value = " + strUnitInt;
                    testUnitInt.MeasurementResult.MinValueStr = strUnitInt;
                }

                if (!double.IsNaN(testUnitInt.MeasurementResult.MaxValue))
                {
                    strUnitInt = ModuleHelper.FormatTime(testUnitInt.MeasurementResult.MaxValue, Units.ONLY_AVG);
                    output = output + "\nMaximum value = " + strUnitInt;
                    testUnitInt.MeasurementResult.MaxValueStr = strUnitInt;
                }

                output += "\nMinimum Limit: 3.03 μs";
                output += "\nMaximum Limit: 3.70 μs";
                testUnitInt.MeasurementResult.LimitStr = "(3.03 < X < 3.70) μs";
                // Assigned through the sticky setter, so a record that already holds FAIL keeps it
                // even when this value is in range.
                if (measUnitInt >= ModuleHelper.Limit_UI_Min && measUnitInt <= ModuleHelper.Limit_UI_Max)
                    testUnitInt.TestResult = TestResult.PASS;
                else
                    testUnitInt.TestResult = TestResult.FAIL;
                // -1 marks an entry tied to no position; the full output text is added as a
                // description whether the test passed or failed.
                testUnitInt.FailIndexes.Add(-1);
                testUnitInt.FailDescriptions.Add(output);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : UnitIntervalTest() -> ", refException);
            }
        }
        /// <summary>
        /// The comparison uses measBitRate in the unit it arrives in; only the display divides by
        /// 1000, so 301234 is shown as "301.234 Kbps", with up to three decimals.
        /// </summary>
        public void BitRateTest(ref USBPDTestDetails testBitRate, double measBitRate) 
        {
            try
            {
                double dValue = measBitRate / 1000;
                string strBitRate = dValue.ToString("#.###") + " Kbps"; //Convert to Kilo Bits per Second
                string output = "Bit Rate Test: ";
                output = output + "\nAverage value = " + strBitRate;
                // This short sentence, not the multiline output, is the description stored on the
                // record.
                string strTestDesc = "Bit Rate is " + strBitRate + ". Test limit (270 ~ 330) Kbps";

                testBitRate.MeasurementResult.AvgValueStr = strBitRate;
                if (!double.IsNaN(testBitRate.MeasurementResult.MinValue))
                {
                    dValue = (testBitRate.MeasurementResult.MinValue / 1000); //Convert to Kilo Bits per Second
                    strBitRate = dValue.ToString("#.###") + " Kbps";
                    output = output + "\nMinimum value = " + strBitRate;
                    testBitRate.MeasurementResult.MinValueStr = strBitRate;
                }

                if (!double.IsNaN(testBitRate.MeasurementResult.MaxValue))
                {
                    dValue = (testBitRate.MeasurementResult.MaxValue / 1000); //Convert to Kilo Bits per Second
                    strBitRate = dValue.ToString("#.###") + " Kbps";
                    output = output + "\nMaximum value = " + strBitRate;
                    testBitRate.MeasurementResult.MaxValueStr = strBitRate;
                }

                output += "\nMinimum Limit: 270 Kbps";
                output += "\nMaximum Limit: 330 Kbps";
                testBitRate.MeasurementResult.LimitStr =   "(270 < X < 330) Kbps";
                // Both limits are inclusive, while the displayed range is fixed text that doesn't
                // read ModuleHelper's values.
                if (measBitRate >= ModuleHelper.Limit_BR_Min && measBitRate <= ModuleHelper.Limit_BR_Max)
                    testBitRate.TestResult = TestResult.PASS;
                else
                    testBitRate.TestResult = TestResult.FAIL;
                testBitRate.FailIndexes.Add(-1);
                testBitRate.FailDescriptions.Add(strTestDesc);

                // The multiline output is written only to the debug log, at ERROR level.
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BitRateTest: " + output);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : BitRateTest() -> ", refException);
            }
        }

        /// <summary>
        /// Only a lower bound is checked: a value at or above ModuleHelper.Limit_InterFrameGap_Min
        /// passes. The minimum-limit line in output is formatted from that value, but LimitStr is
        /// fixed text.
        /// </summary>
        public void InterFrameGapTest(ref USBPDTestDetails testInterFrmGap, double measValue)
        {
            try
            {
                string strInterFrameGap = ModuleHelper.FormatTime(measValue, Units.ONLY_AVG);
                string output = "Inter-Frame Gap Test:";
                output = output + "\nAverage value: " + strInterFrameGap;

                testInterFrmGap.MeasurementResult.AvgValueStr = strInterFrameGap;
                if (!double.IsNaN(testInterFrmGap.MeasurementResult.MinValue))
                {
                    strInterFrameGap = ModuleHelper.FormatTime(testInterFrmGap.MeasurementResult.MinValue, Units.ONLY_AVG);
                    output = output + "\nMinimum value = " + strInterFrameGap;
                    testInterFrmGap.MeasurementResult.MinValueStr = strInterFrameGap;
                }

                if (!double.IsNaN(testInterFrmGap.MeasurementResult.MaxValue))
                {
                    strInterFrameGap = ModuleHelper.FormatTime(testInterFrmGap.MeasurementResult.MaxValue, Units.ONLY_AVG);
                    output = output + "\nMaximum value = " + strInterFrameGap;
                    testInterFrmGap.MeasurementResult.MaxValueStr = strInterFrameGap;
                }

                string strTemp = ModuleHelper.FormatTime(ModuleHelper.Limit_InterFrameGap_Min, Units.ONLY_AVG);
                output = output + "\nMinimum Limit: " + strTemp;
                testInterFrmGap.MeasurementResult.LimitStr = "X > 25μs";
                if (measValue >= ModuleHelper.Limit_InterFrameGap_Min)
                    testInterFrmGap.TestResult = TestResult.PASS;
                else
                    testInterFrmGap.TestResult = TestResult.FAIL;
                testInterFrmGap.FailIndexes.Add(-1);
                testInterFrmGap.FailDescriptions.Add(output);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : InterFrameGapTest() -> ", refException);
            }
        }

        /// <summary>
        /// Passes only when measValue is strictly greater than ModuleHelper.Limit_RiseFallTime_Min,
        /// so a value equal to the limit fails; the displayed "300 ns" is fixed text.
        /// </summary>
        public void RiseTime(ref USBPDTestDetails testRise, double measValue)
        {
            try
            {
                string strRiseTime = ModuleHelper.FormatTime(measValue, Units.ONLY_AVG);
                string output = "Rise time: ";
                output = output + "\nAverage value = " + strRiseTime;
                // Logs the raw and formatted value through the framework's global host rather than
                // m_HostRef.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("Rise time : measValue {0} , strRiseTime {1}", measValue, strRiseTime));

                testRise.MeasurementResult.AvgValueStr = strRiseTime;
                if (!double.IsNaN(testRise.MeasurementResult.MinValue))
                {
                    strRiseTime = ModuleHelper.FormatTime(testRise.MeasurementResult.MinValue, Units.ONLY_AVG);
                    output = output + "\nMinimum value = " + strRiseTime; ;
                    testRise.MeasurementResult.MinValueStr = strRiseTime;
                }

                if (!double.IsNaN(testRise.MeasurementResult.MaxValue))
                {
                    strRiseTime = ModuleHelper.FormatTime(testRise.MeasurementResult.MaxValue, Units.ONLY_AVG);
                    output = output + "\nMaximum value = " + strRiseTime;
                    testRise.MeasurementResult.MaxValueStr = strRiseTime;
                }

                string strTemp = ModuleHelper.FormatTime(ModuleHelper.Limit_RiseFallTime_Min, Units.ONLY_AVG);
                output += "\nMinimum Limit = 300 ns";
                testRise.MeasurementResult.LimitStr = "X > 300 ns";
                if (measValue > ModuleHelper.Limit_RiseFallTime_Min)
                    testRise.TestResult = TestResult.PASS;
                else
                    testRise.TestResult = TestResult.FAIL;
                // Unlike the other graders, this adds the description before the index; the two
                // lists still grow by one entry each.
                testRise.FailDescriptions.Add(output);
                testRise.FailIndexes.Add(-1);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : RiseTime() -> ", refException);
            }
        }

        /// <summary>
        /// Uses the same strict lower bound and fixed "300 ns" text as RiseTime.
        /// </summary>
        public void FallTime(ref USBPDTestDetails testFallTime, double measValue)
        {
            try
            {
                string strFallTime = ModuleHelper.FormatTime(measValue, Units.ONLY_AVG);
                string output = "Fall time:";
                output = output + "\nAverage value = " + strFallTime;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("Fall time : measValue {0} , strRiseTime {1}", measValue, strFallTime));

                testFallTime.MeasurementResult.AvgValueStr = strFallTime;
                if (!double.IsNaN(testFallTime.MeasurementResult.MinValue))
                {
                    strFallTime = ModuleHelper.FormatTime(testFallTime.MeasurementResult.MinValue, Units.ONLY_AVG);
                    output = output + "\nMinimum value = " + strFallTime; ;
                    testFallTime.MeasurementResult.MinValueStr = strFallTime;
                }

                if (!double.IsNaN(testFallTime.MeasurementResult.MaxValue))
                {
                    strFallTime = ModuleHelper.FormatTime(testFallTime.MeasurementResult.MaxValue, Units.ONLY_AVG);
                    output = output + "\nMaximum value = " + strFallTime;
                    testFallTime.MeasurementResult.MaxValueStr = strFallTime;
                }

                string strTemp = ModuleHelper.FormatTime(ModuleHelper.Limit_RiseFallTime_Min, Units.ONLY_AVG);
                output += "\nMinimum Limit = 300 ns";
                testFallTime.MeasurementResult.LimitStr = "X > 300 ns";
                if (measValue > ModuleHelper.Limit_RiseFallTime_Min)
                    testFallTime.TestResult = TestResult.PASS;
                else
                    testFallTime.TestResult = TestResult.FAIL;
                testFallTime.FailDescriptions.Add(output);
                testFallTime.FailIndexes.Add(-1);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : FallTime() -> ", refException);
            }
        }

        /// <summary>
        /// Formats percentages with "#0.###", so 0.1234 is shown as "0.123 %". It passes when
        /// measValue is at or below ModuleHelper.Limit_pBitRate_Max. Here both the displayed limit
        /// and LimitStr are built from that value, and the stored description is the short
        /// strTestDesc.
        /// </summary>
        public void P_BitRate(ref USBPDTestDetails testpBitRate, double measValue)
        {
            try
            {
                string output = "pBitRate Test:";
                string strpBitRate = measValue.ToString("#0.###") + " %";
                output = output + "\nAverage value = " + strpBitRate;
                string strTestDesc = "Bit Rate is " + strpBitRate + ". Test limit: X < 0.25%";

                testpBitRate.MeasurementResult.AvgValueStr = strpBitRate;
                if (!double.IsNaN(testpBitRate.MeasurementResult.MinValue))
                {
                    strpBitRate = testpBitRate.MeasurementResult.MinValue.ToString("#0.###") + " %";
                    output = output + "\nMinimum value = " + strpBitRate;
                    testpBitRate.MeasurementResult.MinValueStr = strpBitRate;
                }

                if (!double.IsNaN(testpBitRate.MeasurementResult.MaxValue))
                {
                    strpBitRate = testpBitRate.MeasurementResult.MaxValue.ToString("#0.###") + " %";
                    output = output + "\nMaximum value = " + strpBitRate;
                    testpBitRate.MeasurementResult.MaxValueStr = strpBitRate;
                }

                string strTemp = ModuleHelper.Limit_pBitRate_Max.ToString() + " %";
                output = output + "\nMaximum Limit = " + strTemp;

                strTemp = "X < " + ModuleHelper.Limit_pBitRate_Max.ToString() + " %";
                testpBitRate.MeasurementResult.LimitStr = strTemp;
                if (measValue <= ModuleHelper.Limit_pBitRate_Max)
                    testpBitRate.TestResult = TestResult.PASS;
                else
                    testpBitRate.TestResult = TestResult.FAIL;
                testpBitRate.FailDescriptions.Add(strTestDesc);
                testpBitRate.FailIndexes.Add(-1);
                

                // The drift is logged at INFO level through the global host, and the full output
                // at ERROR level through m_HostRef.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, "#TD.PD.PHY.E4 :: Average bit rate drift "+ measValue.ToString()+"%");

                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BitRateTest: " + output);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : P_BitRate() -> ", refException);
            }
        }

        /// <summary>
        /// Passes when measValue lies within ModuleHelper.Limit_Volt_Swing_Min and
        /// Limit_Volt_Swing_Max, with both ends inclusive. The limit lines in output come from
        /// those values, but LimitStr is fixed text.
        /// </summary>
        public void VoltageSwing(ref USBPDTestDetails testVoltSwing, double measValue)
        {
            try
            {
                string output = "Voltage Swing Test:";
                string strVoltString = measValue.ToString("#0.###") + " V";
                output = output + "\nAverage value: " + strVoltString;

                testVoltSwing.MeasurementResult.AvgValueStr = strVoltString;
                if (!double.IsNaN(testVoltSwing.MeasurementResult.MinValue))
                {
                    strVoltString = testVoltSwing.MeasurementResult.MinValue.ToString("#0.###") + " V";
                    output = output + "\nMinimum value: " + strVoltString;
                    testVoltSwing.MeasurementResult.MinValueStr = strVoltString;
                }

                if (!double.IsNaN(testVoltSwing.MeasurementResult.MaxValue))
                {
                    strVoltString = testVoltSwing.MeasurementResult.MaxValue.ToString("#0.###") + " V";
                    output = output + "\nMaximum value: " + strVoltString;
                    testVoltSwing.MeasurementResult.MaxValueStr = strVoltString;
                }

                string strTemp = ModuleHelper.Limit_Volt_Swing_Min.ToString() + " V";
                output = output + "\nMinimum Limit: " + strTemp;

                strTemp = ModuleHelper.Limit_Volt_Swing_Max.ToString() + " V";
                output = output + "\nMaximum Limit: " + strTemp;




                testVoltSwing.MeasurementResult.LimitStr =  "(1.05 < X < 1.20) V";
                if (measValue <= ModuleHelper.Limit_Volt_Swing_Max && measValue >= ModuleHelper.Limit_Volt_Swing_Min)
                    testVoltSwing.TestResult = TestResult.PASS;
                else
                    testVoltSwing.TestResult = TestResult.FAIL;
                testVoltSwing.FailDescriptions.Add(output);
                testVoltSwing.FailIndexes.Add(-1);
            }
            catch (Exception refException)
            {
                m_HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : VoltageSwing() -> ", refException);
            }
        }
    }
}
