using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

namespace USBPDModule.Tests
{
    /// <summary>The engine is built once, as the program's start builds it.</summary>
    public class EngineFixture
    {
        public USB_PD_Engine Engine { get; } = new USB_PD_Engine();
    }

    public class EngineTests : IClassFixture<EngineFixture>
    {
        private readonly EngineFixture m_Fixture;

        public EngineTests(EngineFixture fixture) { m_Fixture = fixture; }

        private static TestCaseDetails MakeTest(string name, TestResult result)
        {
            var test = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), name);
            test.TestResultObject.TestResult = result;
            return test;
        }

        [Fact]
        public void TestListIsBuiltForEveryModeAndKeepsOnlyAllowedUnsupportedCases()
        {
            Dictionary<PDAppMode, List<TestCaseDetails>> all = ModuleHelper.Get_All_C2Tests(true);

            Assert.Equal(Enumerable.Range(1, 18).Select(i => (PDAppMode)i), all.Keys.OrderBy(k => (int)k));
            foreach (TestCaseDetails test in all.Values.SelectMany(l => l).Where(t => !t.IsSupported))
                Assert.InRange((int)test.TestCaseEnum, 477, 685);
        }

        [Fact]
        public void SelectionIsAppliedAndModesAreOrderedAsSelected()
        {
            PDAppMode first = (PDAppMode)1, second = (PDAppMode)2;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>
            {
                { first, new List<TestCaseDetails> { MakeTest("A1", TestResult.NA), MakeTest("A2", TestResult.NA) } },
                { second, new List<TestCaseDetails> { MakeTest("B1", TestResult.NA) } },
            };

            MethodInfo reorder = typeof(USB_PD_Engine).GetMethod("UpdateTestSelectionAndReorder", BindingFlags.Instance | BindingFlags.NonPublic);
            var order = (Dictionary<int, PDAppMode>)reorder.Invoke(m_Fixture.Engine, new object[] { new List<string> { "B1", "A2" } });

            Assert.Equal(new[] { second, first }, order.OrderBy(kv => kv.Key).Select(kv => kv.Value));
            Assert.Equal(new[] { false, true }, ModuleHelper.AllMoiTestList[first].Select(t => t.IsSelected));
            Assert.True(ModuleHelper.AllMoiTestList[second][0].IsSelected);
        }

        [Fact]
        public void SummaryReportsListTheSelectedResults()
        {
            PDAppMode mode = (PDAppMode)1;
            TestCaseDetails passed = MakeTest("Passing test", TestResult.PASS);
            passed.IsSelected = true;
            passed.IsExecuted = true;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>
            {
                { mode, new List<TestCaseDetails> { passed, MakeTest("Not selected", TestResult.FAIL) } },
            };
            string folder = Path.Combine(Path.GetTempPath(), "USBPDModuleTests_" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);

            var report = new Generate_BRIVATRA_Report_Module();
            report.GenerateCSV_File_MOI_TestSummary(folder, mode);
            report.GenerateHTML_File_MOI_TestSummary(folder, mode);

            string csv = File.ReadAllText(Path.Combine(folder, mode + ".csv"));
            Assert.Contains("Passing test,PASS", csv);
            Assert.DoesNotContain("Not selected", csv);
            string html = File.ReadAllText(Path.Combine(folder, mode + ".html"));
            Assert.Contains("Passing test", html);
        }
    }
}
