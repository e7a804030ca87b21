/*
 * Holds one compliance test case's fixed description, selection and support flags, running status
 * and result object, and saves or loads lists of these cases to and from a file. Both constructors
 * go through Initialize, which builds a new result object, LSADC file map and two element lists,
 * so each instance starts with its own empty collections. Reset clears the result contents but
 * keeps the instance and its identity fields. TransferTestResultsToFile writes only the selected
 * cases, and ReadTestResultsFromFile reads such a list back; both log exceptions instead of
 * throwing. Equality looks only at TestCaseEnum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;
using SelvaDex;
using AppFrameWork;

namespace TestCaseHelper
{
    /// <summary>
    /// With [Serializable], the DataContractSerializer used by the file helpers writes every
    /// instance field, private ones included, rather than only these properties.
    /// </summary>
    [Serializable]
    public class TestCaseDetails
    {
        #region Initialize
        private ComplianceTestEnum m_TestCaseEnum;
        private string m_DisplayName;
        public SupportedDevice m_SupportedDevices;
        private TestGroup m_TestGroup;
        private string m_TestId;
        private bool m_IsBetaVersion;
        private bool m_IsSelected;
        private PDTestResult m_TestResults;
        private List<Common_Check_PD_Element_List> m_CC_EleLst;
        private List<Common_Check_PD_Element_List> m_CP_EleLst;
        /// <summary>
        /// Backed by testStat, declared further down; Initialize sets it back to NOT_YET_STARTED,
        /// but Reset does not.
        /// </summary>
        public TestRunningStatus TestExecutionStatus
        {
            get { return testStat; }
            set { testStat = value; }
        }
        /// <summary>
        /// Neither Initialize nor Reset changes this, so it keeps LowPowerStandby until a caller
        /// assigns it.
        /// </summary>
        public PDAppMode MoiEnumValue = PDAppMode.LowPowerStandby;
        /// <summary>
        /// The null here is replaced by an empty dictionary in Initialize, and both constructors
        /// call Initialize, so a constructed instance never exposes null.
        /// </summary>
        Dictionary<LSADC_Channel, string> m_LsadcFileInfo = null;
        string m_FilenameCCLine = "";
        bool m_IsExecuted = false;
        public bool m_IsSupported = false;
        string m_GRLplotTraceLoc = "";
        TestRunningStatus testStat = TestRunningStatus.NOT_YET_STARTED;
        /// <summary>
        /// testId defaults to an empty string and isBetaVersion to false when they are omitted.
        /// </summary>
        public TestCaseDetails(ComplianceTestEnum compliamceEnum, string displayName, TestGroup testGroup, SupportedDevice supportedDevices,
                            string testId = "", bool isBetaVersion = false)
        {
            Initialize(compliamceEnum, displayName, testGroup, supportedDevices, testId, isBetaVersion);
        }
        public TestCaseDetails()
        {
            // Uses fixed defaults: OTHERS, "sample", TestGroup.NONE, a new SupportedDevice and
            // test id "1". DataContractSerializer does not run constructors, so deserialized
            // instances take all their fields from the file instead.
            Initialize(ComplianceTestEnum.OTHERS, "sample", TestGroup.NONE, new SupportedDevice(), "1", false);
        }
        /// <summary>
        /// Public and callable again; a second call swaps in a new result object, map and lists, so
        /// references a caller took earlier from TestResultObject or LsadcFileInfo stop tracking
        /// this case.
        /// </summary>
        public void Initialize(ComplianceTestEnum compliamceEnum, string displayName, TestGroup testGroup, SupportedDevice supportedDevices,
                            string testId, bool isBetaVersion = false)
        {
            m_TestCaseEnum = compliamceEnum;
            m_DisplayName = displayName;
            m_SupportedDevices = supportedDevices;
            m_TestGroup = testGroup;
            m_TestId = testId;
            m_IsBetaVersion = isBetaVersion;
            // The result is named after the display name, so the result object carries the same
            // label as the case.
            m_TestResults = new PDTestResult(TestValidationPriority.TYPE1_DEFAULT);
            m_TestResults.TestName = displayName;
            m_LsadcFileInfo = new Dictionary<LSADC_Channel, string>();
            testStat = TestRunningStatus.NOT_YET_STARTED;

            m_CC_EleLst = new List<Common_Check_PD_Element_List>();
            m_CP_EleLst = new List<Common_Check_PD_Element_List>();
        }
        #endregion // Initialize

        #region ACCESSORS

        /// <summary>
        /// Hidden stops designer code generation from writing this read-only property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ComplianceTestEnum TestCaseEnum
        {
            get { return m_TestCaseEnum; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SupportedDevice SupportedDevices
        {
            get { return m_SupportedDevices; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TestGroup TestGroup
        {
            get { return m_TestGroup; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TestId
        {
            get { return m_TestId; }
        }
         
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBetaVersion
        {
            get { return m_IsBetaVersion; }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSupported
        {
            get { return m_IsSupported; }
            set { m_IsSupported = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PDTestResult TestResultObject
        {
            get { return m_TestResults; }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<LSADC_Channel, string> LsadcFileInfo
        {
            get { return m_LsadcFileInfo; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FilenameCCLine
        {
            get { return m_FilenameCCLine; }
            set { m_FilenameCCLine = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsExecuted
        {
            get { return m_IsExecuted; }
            set { m_IsExecuted = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string BRIVATRAPlotTraceLoc
        {
            get { return m_GRLplotTraceLoc; }
            // Matching is on the literal text \.grltrace: "D:\data\.grltrace\a" stores "", while
            // "D:\data\cap.grltrace" has "p" before the dot and is stored unchanged. A null value
            // throws because Contains is called on it.
            set { if (value.Contains("\\.grltrace")) { m_GRLplotTraceLoc = ""; } else m_GRLplotTraceLoc = value; }
        }

        #endregion // ACCESSORS

        #region PUBLIC HELPER FUNCTIONS
        /// <summary>
        /// The result ends as NOT_YET_EXECUTED, while SecTestResult stays NOT_YET_STARTED.
        /// testStat, IsExecuted, IsSelected and the element lists are left as they are.
        /// </summary>
        public void Reset()
        {
            m_TestResults.TestResult = TestResult.NOT_YET_STARTED;
            m_TestResults.SecTestResult = TestResult.NOT_YET_STARTED;
            m_TestResults.TestList.Clear();
            m_TestResults.SecTestList.Clear();
            m_TestResults.TestResult = TestResult.NOT_YET_EXECUTED;
            m_TestResults.TestDesc = "";
            m_TestResults.bIsResultUpdatedOnce = false;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. If no case is selected, an empty list is
        /// written. Exceptions, including a null list, go to the debug log and are not rethrown.
        /// </summary>
        public static void TransferTestResultsToFile(List<TestCaseDetails> testResults, string testResultsFileName)
        {
            try
            {
                var newTestResults = new List<TestCaseDetails>();

                var serializer = new DataContractSerializer(typeof(List<TestCaseDetails>));
                using (FileStream fileStream = File.Open(testResultsFileName, FileMode.Create))
                {
                    foreach (var testResult in testResults)
                    {
                        if (testResult.IsSelected)
                        {
                            newTestResults.Add(testResult);
                        }
                    }
                    serializer.WriteObject(fileStream, newTestResults);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "TestCaseDetails : TransferTestResultsToFile():  " + e.ToString(),
                    DebLogIdentifier.UNIQUE);
            }
        }

        /// <summary>
        /// A missing file, bad content or a wrong type all end in a logged exception and an empty
        /// list. The caller therefore cannot tell a failure from a file that held no cases.
        /// </summary>
        public static List<TestCaseDetails> ReadTestResultsFromFile(string fileName)
        {
            List<TestCaseDetails> testResults = new List<TestCaseDetails>();
            try
            {
                var serializer = new DataContractSerializer(typeof(List<TestCaseDetails>));
                object deserialized;
                using (FileStream fileStream = File.Open(fileName, FileMode.Open))
                {
                    deserialized = serializer.ReadObject(fileStream);
                }
                // The cast throws if the file holds a different root type; the catch below handles
                // it, and the empty list is returned.
                if (deserialized != null)
                    testResults = (List<TestCaseDetails>)deserialized;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "TestCaseDetails : ReadTestResultsFromFile():  " + e.ToString(),
                    DebLogIdentifier.UNIQUE);
            }

            return testResults;
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later changes on either side are
        /// seen by both.
        /// </summary>
        public void Update_CC_ElementList(List<Common_Check_PD_Element_List> eleLst)
        {
            m_CC_EleLst = eleLst;
        }

        /// <summary>
        /// Appends to whichever list is current, including one handed in through the list overload.
        /// </summary>
        public void Update_CC_ElementList(Common_Check_PD_Element_List eleCommChk)
        {
            m_CC_EleLst.Add(eleCommChk);
        }

        /// <summary>
        /// Like the CC overload, this stores the caller's list reference as it is.
        /// </summary>
        public void Update_CP_ElementList(List<Common_Check_PD_Element_List> eleLst)
        {
            m_CP_EleLst = eleLst;
        }

        public void Update_CP_ElementList(Common_Check_PD_Element_List eleCommChk)
        {
            m_CP_EleLst.Add(eleCommChk);
        }

        /// <summary>
        /// Two cases are equal when their TestCaseEnum matches, even if the display name, id or
        /// results differ. List lookups such as Contains and Remove therefore find the first case
        /// with the same enum.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (((TestCaseDetails)obj).TestCaseEnum == TestCaseEnum)
            {
                return true;
            }

            return false;
        }
        #endregion // PUBLIC HELPER FUNCTIONS
    }
}
