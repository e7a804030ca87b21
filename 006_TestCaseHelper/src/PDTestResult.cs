using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Reflection;
using SelvaDex.ReportHelpers;
using SelvaDex;

namespace TestCaseHelper
{
    /// <summary>
    /// Top-level test result. Its merge rules depend on the priority chosen for the app mode at
    /// construction.
    /// </summary>
    [Serializable]
    public class PDTestResult
    {
        #region Localvariables

        public string TestAssertionDesc;
        public bool IsPrimaryCheck;

        public string TestName = "";
        public string WaveformTitle = "";

        public string WaveformImgLoc = "";

        /// <summary>
        ///  This contains Test result of overall check
        /// </summary>
        public TestResult TestResult = TestResult.NotDecided;

        public TestResult SecTestResult = TestResult.NotChecked;
        /// <summary>
        /// This contains test description which need to be captured on the USB PD test report. 
        /// </summary>
        /// 

        public string strPD3SecTest = "";
        public string TestDesc = "";

        /// <summary>
        /// Test description to identify the messages on the capture
        /// Packet mapping details will be dispalyed in the test report to debug any failures. 
        /// </summary>
        public string PktMapDetails = "";

        /// <summary>
        /// To have seperate flags and results for PD3
        /// </summary>
        public List<PDTestResult> TestList = new List<PDTestResult>();

        public List<PDSecTest> SecTestList = new List<PDSecTest>();
        /// <summary>
        /// Index of the message start time from the Capture
        /// </summary>
        /// 
        public int ProtCaptureIndex = -1;

        public double dStartCapTime = 0;

        public double dStopCapTime = 0;

        public double dStartAssertionCapTime = 0;

        public double dStopAssertionCapTime = 0;

        /// <summary>
        ///  This status is created to capture the detailed status and error string while doing any specific check.
        /// </summary>
        public ReturnStatus RetStatus = new ReturnStatus(false);
        /// <summary>
        /// NONE is replaced in Init, and later through SetTestResultUpdatePriority.
        /// </summary>
        TestValidationPriority m_TestResultPriorityType = TestValidationPriority.NONE;

        public List<ReportPictureData> ReportPicCollec = new List<ReportPictureData>();

        public bool bIsResultUpdatedOnce = false;

        #endregion Localvariables

        #region Constructors

        /// <summary>
        /// The test enum argument is ignored, and the index is always 0.
        /// </summary>
        public PDTestResult(ComplianceTestEnum testE, string testN)
        {
            Init(testN, 0);
        }

        public PDTestResult(string testName, int testInd)
        {
            Init(testName, testInd);
        }

        /// <summary>
        /// The priority argument is ignored. The priority always comes from the app mode through
        /// Init.
        /// </summary>
        public PDTestResult(TestValidationPriority tstValidationPriority = TestValidationPriority.TYPE1_DEFAULT)
        {
            Init("", 0);
        }



        /// <summary>
        /// The assertion text passed to Init already carries the " - " prefix. AddTest therefore
        /// finds it inside the name and does not append it twice.
        /// </summary>
        /// uniqueIDPDRev2, the assertion id of the PD Rev2 test specification, is not kept.
        public PDTestResult(string testName, string strAsserDesc = "", string uniqueIDPDRev2 = "")
        {
            if (strAsserDesc != "")
                strAsserDesc = " - " + strAsserDesc;

            Init(testName + strAsserDesc, 0, strAsserDesc);
        }



        /// <summary>
        /// Like PDTestResult(tstValidationPriority), the priority argument is ignored.
        /// </summary>
        /// <summary>
        /// Under the names some test cases use; like uniqueIDPDRev2, the test case id is not kept.
        /// </summary>
        public PDTestResult(string testCaseName, object testCaseId) : this(testCaseName)
        {
        }

        public PDTestResult(string testName, TestValidationPriority tstValidationPriority)
        {
            Init(testName, 0);
        }

        /// <summary>
        /// Like the other priority constructors, the priority argument is ignored.
        /// </summary>
        public PDTestResult(string testName, TestPriority priority)
        {
            Init(testName, 0);
        }

        #endregion Constructors
        #region Init And Reset

        private void Init(string testName, int testInd, string strAssertionDesc = "")
        {
            TestName = testName;
            TestResult = TestResult.NotDecided;
            TestDesc = "";
            TestList = new List<PDTestResult>();
            SecTestList = new List<PDSecTest>();
            RetStatus = new ReturnStatus(false);
            SecTestResult = TestResult.NotChecked;
            // Reads the host's current app mode, so the host must be set up before any result is
            // created.
            m_TestResultPriorityType = SetTestresultPriority();
            TestAssertionDesc = strAssertionDesc;
            IsPrimaryCheck = true;
            PktMapDetails = "";
            bIsResultUpdatedOnce = false;
        }
        /// <summary>
        /// Unlike ResetTestResults, subtests are dropped without clearing their own state first.
        /// </summary>
        public void Reset()
        {
            try
            {
                SecTestResult = TestResult.NotChecked;
                SecTestList.Clear();
                TestResult = TestResult.NotDecided;
                TestDesc = "";
                TestList.Clear();
                WaveformImgLoc = "";
                PktMapDetails = "";
                bIsResultUpdatedOnce = false;


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "USBPD : ModuleHelper : Reset() - ", ex);

            }
        }

        public void ResetTestResults()
        {
            try
            {
                TestResult = TestResult.NotDecided;
                TestDesc = "";
                // Clears nested results before the list itself is emptied. Afterwards those
                // subtests no longer belong to this result.
                ClearTestListResults(this);
                SecTestList.Clear();
                SecTestResult = TestResult.NotChecked;
                WaveformImgLoc = "";
                PktMapDetails = "";
                TestList.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "USBPD : ModuleHelper : ResetTestResults() - ", ex);
            }
        }

        #endregion Init And Reset
        #region PublicFunction

        public void AddTest(PDTestResult test, bool? asSubTest = null) => AddTest(test);

        public void AddTest(PDTestResult subTest)
        {
            try
            {
                if (subTest != null)
                {
                    // Appends the assertion text to the subtest name once. If TestAssertionDesc is
                    // null, Contains throws and the exception is logged.
                    if (subTest.TestAssertionDesc != "" && !subTest.TestName.Contains(subTest.TestAssertionDesc))
                        subTest.TestName = subTest.TestName + " - " + subTest.TestAssertionDesc;

                    UpdateTestResult(subTest.TestResult);
                    TestList.Add(subTest);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, MethodBase.GetCurrentMethod().Name + " - test result is null");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// With updToPrimary false, the check is stored but affects neither result.
        /// </summary>
        public void AddSecTest(PDSecTest test, bool updToPrimary = true)
        {
            SecTestList.Add(test);
            if (updToPrimary)
            {
                UpdateTestResult(test.GetTestResult());
                UpdateSecTestResult(test.GetTestResult());
            }
        }

        /// <summary>
        /// To update the test result. This function defines the default priority of the test results.
        /// </summary>
        /// <param name="res">Test result from the recent check</param>
        public void UpdateTestResult(TestResult res)
        {
            if (TestResult == TestResult.Fail)
            {
                // Fail is final except under TYPE1_DEFAULT, which lets NotDecided, Error and
                // NotRunning replace it.
                if (m_TestResultPriorityType == TestValidationPriority.TYPE1_DEFAULT)
                {
                    switch (res)
                    {
                        case TestResult.NotDecided:
                        case TestResult.Error:
                        case TestResult.NotRunning:
                            {
                                TestResult = res;
                                break;
                            }
                    }
                }
            }
            else
                if (TestResult == TestResult.Pass)
            {
                // A value of 0 here is treated the same as TYPE3. Under TYPE2 a Pass is never
                // overridden.
                if (m_TestResultPriorityType == 0 || m_TestResultPriorityType == TestValidationPriority.TYPE3)
                {
                    if (res == TestResult.Fail)
                    {
                        TestResult = res;
                    }
                }
                else
                    if (m_TestResultPriorityType == TestValidationPriority.TYPE2)
                {

                }
            }

            else
                    if (TestResult == TestResult.NotChecked)
            {
                if (m_TestResultPriorityType == TestValidationPriority.TYPE1_DEFAULT)
                {
                    if (res == TestResult.Fail || res == TestResult.Pass)
                    {
                        TestResult = res;
                    }
                }
                else
                    if (m_TestResultPriorityType == TestValidationPriority.TYPE2 || m_TestResultPriorityType == TestValidationPriority.TYPE3)
                {
                    TestResult = res;
                }
            }
            else
                if (TestResult == TestResult.Warning)
            {
                if (res == TestResult.Pass || res == TestResult.Fail)
                {
                    TestResult = res;
                }

            }
            else
                    if (TestResult == TestResult.NotApplicable)
            {
                if (m_TestResultPriorityType == TestValidationPriority.TYPE1_DEFAULT)
                    TestResult = res;
                else
                    if (m_TestResultPriorityType == TestValidationPriority.TYPE2 || m_TestResultPriorityType == TestValidationPriority.TYPE3)
                {
                    if (res != TestResult.NotChecked)
                        TestResult = res;
                }
            }
            else 
            {
                // While NotDecided, only the first update counts. After that a NotDecided result
                // stays locked until the flag is reset.
                if (bIsResultUpdatedOnce && TestResult == TestResult.NotDecided)
                {
                    return;
                }
                TestResult = res;
                bIsResultUpdatedOnce = true;
            }
        }

        /// <summary>
        /// The order of the two lines matters. Fail always sticks. Once the secondary result is
        /// Pass, the latest result replaces it. From NotChecked, the first result replaces it.
        /// </summary>
        private void UpdateSecTestResult(TestResult res)
        {
            if (res == TestResult.Fail) SecTestResult = res;
            if (SecTestResult == TestResult.Pass || SecTestResult == TestResult.NotChecked) SecTestResult = res;
        }

        /// <summary>
        /// Description is added in to the test desctiption
        /// </summary>
        /// <param name="testDesc">Description to be updated</param>
        /// <param name="descAppend">false: the description replaces the one held so far</param>
        /// <param name="appendWithPrevious">true: added on the previous line instead of a new one</param>
        /// <param name="addToReport">false: written to the debug log only, not to the report description</param>
        /// <remarks>statusLevel, Position, stepNum, LogAlert, isDetailedDesNeeded, updateFailRes and logToPD are taken
        /// as the callers pass them; like iProtCaptureIndex they do not change the description.</remarks>
        public void UpdateTestDesc(String testDesc, int iProtCaptureIndex = -1, bool ChkForPresence = false, int statusLevel = -1,
            int Position = -1, int stepNum = -1, bool descAppend = true, bool appendWithPrevious = false, bool addToReport = true,
            bool LogAlert = true, bool isDetailedDesNeeded = true, bool updateFailRes = true, bool logToPD = true)
        {
            if (testDesc != "")
            {
                if (!addToReport)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, TestName + " : " + testDesc);
                    return;
                }

                if (ChkForPresence == true)
                {
                    if (TestDesc.Contains(testDesc))
                        return;
                }

                if (!descAppend)
                    TestDesc = "";

                if (TestDesc != "" && !appendWithPrevious)
                    TestDesc += "\n";


                TestDesc += testDesc;
            }
        }

        /// <summary>
        /// Same as UpdateTestDesc(testDesc); the flag is the caller's updateFailRes.
        /// </summary>
        public void UpdateTestDesc(String testDesc, bool updateFailRes)
        {
            UpdateTestDesc(testDesc, -1, false, updateFailRes: updateFailRes);
        }

        /// <summary>
        /// Same as UpdateTestDesc(testDesc) for a reply text given under the name replyString.
        /// </summary>
        public void UpdateTestDesc(object replyString)
        {
            UpdateTestDesc(replyString?.ToString() ?? "");
        }


        /// <summary>
        /// Builds a separate result for one message. It is neither added nor merged into this
        /// result.
        /// </summary>
        public PDTestResult MapPacketDetail_PD3(PDMessage msg, string desc, TestResult result)
        {
            PDTestResult test = new PDTestResult(TestValidationPriority.TYPE1_DEFAULT);
            test.UpdateTestResult(result);
            test.TestName = desc;
            test.ProtCaptureIndex = msg.ActualGlobalIndex;
            test.dStartCapTime = msg.dStartTime;
            test.dStopCapTime = msg.dStopTime;
            return test;
        }

        /// <summary>
        /// Copies the message timing into the given object, then merges its description and result
        /// into this one. A null msg throws.
        /// </summary>
        public PDSecTest MapPacetDetails_PD2(PDSecTest testobj, PDMessage msg)
        {
            testobj.ProtCaptureIndex = msg.ActualGlobalIndex;
            testobj.StartTime = msg.dStartTime;
            testobj.StopTime = msg.dStopTime;
            UpdateTestDesc(testobj.GetTestDesc());
            UpdateTestResult(testobj.GetTestResult());


            return testobj;
        }

        public PDSecTest AddSubtestToMaintestObj(PDSecTest testobj)
        {



            UpdateTestDesc(testobj.GetTestDesc());
            UpdateTestResult(testobj.GetTestResult());


            return testobj;
        }


        /// <summary>
        /// Sets this object's times. testObj is ignored.
        /// </summary>
        public void MapPacketDetails(double StartTime, double StopTime, PDTestResult testObj = null)
        {
            this.dStartCapTime = StartTime;
            this.dStopCapTime = StopTime;
        }

        public void MapPacketDetails(double StartTime, PDTestResult testObj = null)
        {
            this.dStartCapTime = StartTime;

        }

        /// <remarks>addSopDetails (when given) is written before the packet index like packetDesc;
        /// IsSOP, isTesterReq, isTesterUUT and whoSent are taken as the callers pass them.</remarks>
        public void MapPacketDetails(PDMessage Message, PDTestResult TestObj = null, PDMessage msgPortB = null,
            bool updatePacketIndex = false, string packetDesc = "", bool IsSOP = true, bool isTesterReq = false,
            string addSopDetails = "", bool isTesterUUT = false, string whoSent = "")
        {

            try
            {
                if (Message != null)
                {
                    if (updatePacketIndex)
                    {
                        UpdateTestDesc(string.Format("{0} {1}{2}", packetDesc, UsbPDHelper.PacketDesc, Message.ActualGlobalIndex));
                    }
                    if (addSopDetails != "")
                    {
                        UpdateTestDesc(string.Format("{0} {1}{2}", addSopDetails, UsbPDHelper.PacketDesc, Message.ActualGlobalIndex));
                    }

                    this.dStartCapTime = Message.dStartTime;
                    this.dStopCapTime = Message.dStopTime;
                    this.ProtCaptureIndex = Message.ActualGlobalIndex;

                    // The two ports' global indexes are added together. For example, 10 and 5 give
                    // 15.
                    if (msgPortB != null)
                    {
                        ProtCaptureIndex += msgPortB.ActualGlobalIndex;
                    }

                }
                else
                {

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "PDTestResults -->> MapPacketDetails() -->> Null  -->> " + TestName);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "PDTestResults -->> MapPacketDetails()" + ex.ToString());

            }
        }

        /// <summary>
        /// Recursive reset. It clears this object's SecTestList on every level rather than the
        /// child's list.
        /// </summary>
        private void ClearTestListResults(PDTestResult test)
        {
            try
            {
                SecTestList.Clear();
                test.TestResult = TestResult.NotDecided;
                test.TestDesc = "";
                test.bIsResultUpdatedOnce = false;
                for (int i = 0; i < test.TestList.Count; i++)
                {
                    ClearTestListResults(test.TestList[i]);
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "USBPD : ModuleHelper : ClearTestListResults() - ", ex);

            }
        }
        public override string ToString()
        {
            return string.Format("{0} : {1}", this.TestResult.DeclaredName(), TestDesc);

        }


        /// <summary>
        /// To update the priority as % of failure is very high. Random errors are seen in Direct CC, Relay CC & Clock line tests
        /// </summary>
        /// <param name="val">Priority to be used while updating the test result</param>
        public void SetTestResultUpdatePriority(TestValidationPriority val)
        {
            m_TestResultPriorityType = val;
        }

        /// <summary>
        /// Back to the regular priority, the one of the current application mode.
        /// </summary>
        public void SetTestResultUpdatePriority()
        {
            m_TestResultPriorityType = SetTestresultPriority();
        }

        /// <summary>
        /// Gets the priority for the current application mode
        /// </summary>
        /// <returns></returns>
        public TestValidationPriority SetTestresultPriority()
        {
            PDAppMode mode = FWAppObj.FWHost.AppdModePD;

            // Modes not listed here fall back to TYPE1_DEFAULT.
            Dictionary<PDAppMode, TestValidationPriority> Priority = new Dictionary<PDAppMode, TestValidationPriority>()
            {
                #region CaseA_to_CaseG
                {PDAppMode.PDMBR_Test, TestValidationPriority.TYPE1_DEFAULT },
                {PDAppMode.PDMSINK_Test, TestValidationPriority.TYPE1_DEFAULT },
                {PDAppMode.PDMSource_Test, TestValidationPriority.TYPE1_DEFAULT},
                {PDAppMode.PDTC_Test, TestValidationPriority.TYPE1_DEFAULT},
                {PDAppMode.PDW_Test, TestValidationPriority.TYPE1_DEFAULT},
                {PDAppMode.SafeMode_Test, TestValidationPriority.TYPE1_DEFAULT},
                {PDAppMode.UTP_Test, TestValidationPriority.TYPE2 },
                #endregion CaseA_to_CaseG
                #region PDTC_Test Except UTP test
                {PDAppMode.eMarker_Test,TestValidationPriority.TYPE1_DEFAULT },
                {PDAppMode.EMKTDRP_Test,TestValidationPriority.TYPE1_DEFAULT },
                {PDAppMode.PDCtest_Test,TestValidationPriority.TYPE1_DEFAULT },
                #endregion PDTC_Test Except UTP test
                #region CaseH_to_CaseK
                {PDAppMode.CP_Test,TestValidationPriority.TYPE2},
                {PDAppMode.EUDP_Test,TestValidationPriority.TYPE1_DEFAULT },
                {PDAppMode.EMK_Test,TestValidationPriority.TYPE1_DEFAULT }
                #endregion CaseH_to_CaseK
            };

            if (Priority.ContainsKey(mode))
            {
                return Priority[mode];
            }
            else
                return TestValidationPriority.TYPE1_DEFAULT;
        }
        #endregion PublicFunction

    }
}
