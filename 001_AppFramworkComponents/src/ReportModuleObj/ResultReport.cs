using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using AppFramworkComponents.TCPIPServer;
using AppFrameWork.TCPIPServer;
using AppFramworkComponents.TestConditionsObj;
using AppFramworkComponents.TestListObj;

namespace AppFramworkComponents.ReportModuleObj
{
    /// <summary>One reported item of a test: a value (with unit and precision), a text, an image or a table file.</summary>
    [Serializable]
    public class ResultItem
    {
        public ReportItemType ItemType = ReportItemType.Value;
        public string Description = "";
        public string Value = "";
        public string Unit = "";
        public string Precision = "";
        public bool Viewable = true;
    }

    /// <summary>The result of one test (for one condition iteration when the test is conditional).</summary>
    [Serializable]
    public class ResultsContainer
    {
        public string TestName = "";
        public string TestTag = "";
        public bool IsConditional = false;
        public ConditionIteration Condition;
        public ComplianceLimit Limits = new ComplianceLimit();
        public ResultValue Result = ResultValue.Untested;
        public List<ResultItem> listResultItem = new List<ResultItem>();

        /// <summary>The result as the report prints it.</summary>
        public string ReportValueString()
        {
            switch (Result)
            {
                case ResultValue.Pass: return "PASS";
                case ResultValue.Fail: return "FAIL";
                case ResultValue.InfoOnly: return "INFO ONLY";
                default: return "NOT TESTED";
            }
        }
    }

    /// <summary>A name and its text on the report's general page (DUT, operator, date...).</summary>
    [Serializable]
    public class GeneralItem
    {
        public string Name = "";
        public string Description = "";
    }

    [Serializable]
    public class GeneralInfo
    {
        public string GroupName = "";
        public List<GeneralItem> ListGeneralItem = new List<GeneralItem>();
    }

    [Serializable]
    public class GeneralItems
    {
        public List<GeneralInfo> ListGeneralGroup = new List<GeneralInfo>();
    }

    /// <summary>All results of a run: the general information and one container per test.</summary>
    [Serializable]
    public class TestResults
    {
        public GeneralItems GeneralItems = new GeneralItems();
        public List<ResultsContainer> listResults = new List<ResultsContainer>();
    }

    /// <summary>The results of one run of a stress test under one PVT condition.</summary>
    [Serializable]
    public class StressTestResult
    {
        public ConditionIteration PVTCondition;
        public TestResults TestResult = new TestResults();
    }

    /// <summary>
    /// The results of the application: kept in memory, saved to and loaded from Results.xml and
    /// StressResults.xml in the report folder, looked up by test, and reachable over the TCP server.
    /// </summary>
    public static class ResultReport
    {
        public static TestResults AllResults = new TestResults();
        public static List<StressTestResult> StressResults = new List<StressTestResult>();

        static string ResultFile { get { return AppFrameWorkHelper.GetAppReportPath() + "\\Results.xml"; } }
        static string StressResultFile { get { return AppFrameWorkHelper.GetAppReportPath() + "\\StressResults.xml"; } }

        public static void LoadResultsFromXML()
        {
            if (File.Exists(ResultFile))
                using (StreamReader sr = new StreamReader(ResultFile))
                    AllResults = (TestResults)new XmlSerializer(typeof(TestResults)).Deserialize(sr);
        }

        public static void LoadStressResultsFromXML()
        {
            if (File.Exists(StressResultFile))
                using (StreamReader sr = new StreamReader(StressResultFile))
                    StressResults = (List<StressTestResult>)new XmlSerializer(typeof(List<StressTestResult>)).Deserialize(sr);
        }

        public static void SaveResultsToXML()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ResultFile));
            using (StreamWriter sw = new StreamWriter(ResultFile))
                new XmlSerializer(typeof(TestResults)).Serialize(sw, AllResults);
        }

        public static ResultsContainer GetResultContainerByName(string strTestName)
        {
            return AllResults.listResults.Find(r => r.TestName == strTestName);
        }

        public static ResultsContainer GetResultContainerByTag(string strTag)
        {
            return AllResults.listResults.Find(r => r.TestTag == strTag);
        }

        public static ResultsContainer GetResultContainerByTagAndCondition(string strTag, ConditionIteration oCondition)
        {
            string cond = oCondition == null ? null : oCondition.ToString();
            return AllResults.listResults.Find(r => r.TestTag == strTag && (r.Condition == null ? null : r.Condition.ToString()) == cond);
        }

        /// <summary>
        /// Remote call of one of these methods: Command[1] is the method name, the rest its arguments as
        /// text. The answer is the return value as text.
        /// </summary>
        public static string SendCommand(TCPIPCommand oCommand)
        {
            return RemoteCall.Invoke(typeof(ResultReport), oCommand);
        }
    }
}
