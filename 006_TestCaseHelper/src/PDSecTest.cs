using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TestCaseHelper
{
    /// <summary>
    /// Secondary check result. It can nest further checks whose results merge into this one.
    /// </summary>
    [Serializable]
    public class PDSecTest
    {
        #region Localvariables
        /// <summary>
        /// Index of the message start time from the Capture
        /// </summary>
        /// 
        public double StartTime;

        public double StopTime;

        public string TestName = "";


        /// <summary>
        /// Description on the Test Item Check
        /// </summary>
        public string TestDesc = "";

        /// <summary>
        /// Private so that changes go through UpdateTestResult and its merge rules.
        /// </summary>
        private TestResult TestResult = TestResult.NotDecided;

        public List<PDSecTest> TestList = new List<PDSecTest>();

        /// <summary>
        ///  This status is created to capture the detailed status and error string while doing any specific check.
        /// </summary>
        public ReturnStatus RetStatus = new ReturnStatus(false);

        /// <summary>
        ///  This contains index of all the msg referred from the capture
        /// </summary>
        public List<int> MsgRefList = null;

        /// <summary>
        /// Index of  the captured message to map it with the tests.
        /// </summary>
        public int ProtCaptureIndex = -1;
        #endregion Localvariables

        #region Constructors
        public PDSecTest(string name, string desc = "", TestResult res = TestResult.NotDecided)
        {
            TestName = name;
            TestDesc = desc;
            TestResult = res;
            TestList = new List<PDSecTest>();
            this.RetStatus = new ReturnStatus(false);
            MsgRefList = new List<int>();
            ProtCaptureIndex = -1;
        }
        #endregion Constructors
        #region PublicFunction

        /// <summary>
        /// Gets the test details
        /// </summary>
        /// <returns></returns>
        public string GetTestDetails()
        {

            return TestName + ":, " + TestResult.DeclaredName() + "#:, " + TestDesc;
        }

        /// <summary>
        /// Provides the Result of the test
        /// </summary>
        /// <returns></returns>
        public TestResult GetTestResult()
        {
            return TestResult;
        }

        /// <summary>
        /// Provides the test description
        /// </summary>
        /// <returns></returns>
        public string GetTestDesc()
        {
            return TestDesc;
        }
        /// <summary>
        /// Description is added in to the test desctiption
        /// </summary>
        /// <param name="strTesDesc">Description to be updated</param>
        public void UpdateTestDesc(String strTesDesc)
        {
            // Empty text is ignored. Entries are joined with a newline and no leading break, for
            // example "a\nb".
            if (strTesDesc != "")
            {
                if (TestDesc != "")
                    TestDesc += "\n";
                TestDesc += strTesDesc;
            }
        }
        /// <summary>
        /// Description and Index number is updated on the test. Index is usefull to track message index from the capture
        /// </summary>
        /// <param name="strTesDesc">Test Description to be updated</param>
        /// <param name="iProtCaptureIndex"> The message index from the capture</param>
        public void UpdateTestDesc(String strTesDesc, int iProtCaptureIndex)
        {
            UpdateTestDesc(strTesDesc);

            ProtCaptureIndex = iProtCaptureIndex;

        }
        /// <summary>
        /// Description and time seleted from the waveform capture is updated in the test
        /// </summary>
        /// <param name="strTesDesc">Test Description to be updated</param>
        /// <param name="startTime"> Start time of the test message</param>
        /// <param name="stopTime">End time of the unit in seconds</param>
        public void UpdateTestDesc(String strTesDesc, double startTime, double stopTime)
        {
            UpdateTestDesc(strTesDesc);

            StopTime = stopTime;
            StartTime = startTime;
        }

        /// <summary>
        /// To update the test result. This function defines the default priority of the test results.
        /// </summary>
        /// <param name="res">Test result from the recent check</param>
        public void UpdateTestResult(TestResult res)
        {
            if (TestResult == TestResult.Fail)
            {
                if (res == TestResult.NotDecided || res == TestResult.Error)
                    TestResult = res;
            }
            else
                if (TestResult == TestResult.Pass)
            {
                if (res == TestResult.Fail)
                {
                    TestResult = res;
                }
            }
            else
                    if (TestResult == TestResult.NotChecked)
            {
                if (res == TestResult.Fail || res == TestResult.Pass)
                {
                    TestResult = res;
                }
            }
            else
            {
                TestResult = res;
            }
        }
        /// <summary>
        /// To add message test to existing test case
        /// </summary>
        /// <param name="test">message test </param>
        public void AddTest(PDSecTest test)
        {
            // Merge first, then store, so the parent reflects the child at the moment it is added.
            UpdateTestResult(test.GetTestResult());
            TestList.Add(test);

        }

        /// <summary>
        /// Maps the packet details start time and stop time to the test object to map the test with the captured message
        /// This function will be used to map individual packet details with the packet test
        /// </summary>
        /// <param name="StartTime">Start Index of the message to the test object</param>
        /// <param name="testObj">Test Object to which the packet details to be updated</param>
        public void MapPacketDetails(double StartTime, PDSecTest testObj)
        {
            testObj.StartTime = StartTime;
        }
        /// <summary>
        /// Maps packet start time and stop time to the test object which has multiple messages associated on that test
        /// This function is used for EUDP event as the event is a PRL event and message detection is a physical layer
        /// so we need to handle it separately. This function is only created to support EUDP event.
        /// </summary>
        /// <param name="StartTime">Start Time of the first message</param>
        /// <param name="StopTime">End time of the last message</param>
        /// <param name="testObj">Test object to which the packet details to be updated</param>
        public void MapPacketDetails(double StartTime, double StopTime, PDSecTest testObj)
        {
            testObj.StartTime = StartTime;
            testObj.StopTime = StopTime;

        }

        /// <summary>
        /// Maps the packet details completely. 
        /// This function maps the packet start time, stop time and captured message index.
        /// </summary>
        /// <param name="Message">Details of the message to be updated</param>
        /// <param name="TestObj">Message test object which need these details.</param>
        public void MapPacketDetails(PDMessage Message, PDSecTest TestObj)
        {

            // A null Message is logged as a warning. A null TestObj throws and is caught by the
            // handler here.
            try
            {
                if (Message != null)
                {
                    TestObj.StartTime = Message.dStartTime;
                    TestObj.StopTime = Message.dStopTime;
                    TestObj.ProtCaptureIndex = Message.ActualGlobalIndex;
                }
                else
                {

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "PDTestResults -->> MapPacketDetails() -->> Null  -->> " + TestObj.TestName);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "PDTestResults -->> MapPacketDetails()" + ex.ToString());

            }
        }

        #endregion PublicFunction

    }
}
