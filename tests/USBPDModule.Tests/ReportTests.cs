using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using Brivatra.Report.SignLib.Concrete;
using Brivatra.Report.SignLib.Context;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

namespace USBPDModule.Tests
{
    [Collection("Engine")]
    public class ReportTests
    {
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "USBPDModuleReports_" + Path.GetRandomFileName());

        public ReportTests(EngineFixture engine) { Directory.CreateDirectory(m_Folder); }

        static TestCaseDetails Executed(PDAppMode mode, string name, TestResult result)
        {
            var test = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), "7");
            test.TestResultObject.TestResult = result;
            test.IsSelected = test.IsExecuted = true;
            test.MoiEnumValue = mode;
            return test;
        }

        // The XML report lists the selected compliance results and is signed as it is saved.
        [Fact]
        public void XmlReportHoldsTheSelectedResultAndIsSigned()
        {
            ModuleHelper.TestCaseList = new List<TestCaseDetails> { Executed(PDAppMode.Compliance, "TD.PD.1 Source caps check", TestResult.FAIL) };

            new XML_Format().GenerateXMLReport(m_Folder, "t1");

            // the title drops the test's leading id; the run's score follows its one failed test
            string xml = File.ReadAllText(Path.Combine(m_Folder, "BRIVATRAReport.xml"));
            Assert.Contains("<test tcID=\"7\">\n              <title>Source caps check </title>\n              <score value=\"fail\" />", xml.Replace("\r", ""));
            var verdict = new HMACVerifier(new HMACSignatureStrategy()).VerifySignatureReports(m_Folder);
            Assert.False(verdict.IsTampered, verdict.StatusMessage);
            Assert.Equal(1, verdict.GeniuneReportCount);
        }

        [Fact]
        public void PdfSummaryIsWrittenForTheRun()
        {
            PDAppMode mode = (PDAppMode)1;
            FWAppObj.FWHost.AppdModePD = mode;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>
            {
                { mode, new List<TestCaseDetails> { Executed(mode, "Passing test", TestResult.PASS) } },
            };

            new Generate_BRIVATRA_Report_Module().GeneratePDF_Summary_Selected_TestCases(m_Folder);

            string[] pdfs = Directory.GetFiles(m_Folder, "BRIVATRA_USB_PD_Report_Run_*.pdf");
            Assert.Single(pdfs);
            Assert.StartsWith("%PDF", File.ReadAllText(pdfs[0]));
        }

        // The tree view leaves out the trace link of the over-current sink case only; the test cases after it keep theirs.
        [Fact]
        public void TreeViewKeepsTraceLinksAfterAnUnlinkedTestCase()
        {
            FWAppObj.FWHost.AppdModePD = (PDAppMode)1;
            var unlinked = new TestCaseDetails(ComplianceTestEnum.PTN_SPR_NE_SINK_I_09_RDO_ACCEPT_OVER_CURRENT, "Over current", TestGroup.NONE, new SupportedDevice(), "T1");
            var next = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Source caps check", TestGroup.NONE, new SupportedDevice(), "T2");
            var sw = new StringWriter();

            new Generate_BRIVATRA_Report_Module().TestResultsTreeView(new List<TestCaseDetails> { unlinked, next }, sw, true, "Run");

            string html = sw.ToString();
            Assert.DoesNotContain("id =\"PKTT1\"", html);
            Assert.Contains("id =\"PKTT2\"", html);
        }

        // The revision tag of a message line comes from the header's spec revision: a PD 3.0 Accept from a source is R3.
        [Fact]
        public void HeaderDetailsTagTheSpecRevision()
        {
            var accept = new PDMessage { msgType = MsgType.Accept, sopType = SOP_TYPE.SOP, Header = 3u | (2u << 6) | (1u << 8) };

            Assert.Equal("/R3", ModuleHelper.GetHeaderDetails(accept));
        }

        // The run's score is fail when an earlier selected test failed, though the last one passed.
        [Fact]
        public void XmlReportRunScoreFailsWhenAnEarlierTestFailed()
        {
            ModuleHelper.TestCaseList = new List<TestCaseDetails>
            {
                Executed(PDAppMode.Compliance, "TD.PD.1 Source caps check", TestResult.FAIL),
                Executed(PDAppMode.Compliance, "TD.PD.2 Sink caps check", TestResult.PASS),
            };

            new XML_Format().GenerateXMLReport(m_Folder, "t1");

            var xml = new System.Xml.XmlDocument();
            xml.Load(Path.Combine(m_Folder, "BRIVATRAReport.xml"));
            Assert.Equal("fail", xml.SelectSingleNode("//testRun/score/@value").Value);
        }

        // A group's score is fail when any of its tests failed, first or later.
        [Fact]
        public void XmlReportGroupScoreFailsWhenAnyTestFailed()
        {
            var scores = new List<string>();
            foreach (var results in new[] { new[] { TestResult.PASS, TestResult.FAIL }, new[] { TestResult.FAIL, TestResult.PASS } })
            {
                var report = new C2_XML_Report_Generation();
                var doc = new System.Xml.XmlDocument();
                typeof(C2_XML_Report_Generation).GetField("xmlDoc", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(report, doc);
                typeof(C2_XML_Report_Generation).GetField("xmlsection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(report, doc.AppendChild(doc.CreateElement("testRun")));

                var section = report.UpdateTestGroup(TestGroup.NONE, results.Select((r, i) => Executed(PDAppMode.Compliance, "TD.PD." + i + " Check", r)).ToList());
                scores.Add(section.SelectSingleNode("score").InnerText);
            }
            Assert.Equal(new[] { TestResult.FAIL.DeclaredName(), TestResult.FAIL.DeclaredName() }, scores);
        }

        // The Cable section lists the cable fields (CABLE_HW_VERS to MAX_VBUS_VOLTAGE_VDM_V2); the Type-C fields are the Type-C section's.
        [Fact]
        public void CableInfoListsTheCableFields()
        {
            var rows = (List<PD_ReportDataRowInfo>)typeof(BRIVATRA_Report_Module).GetMethod("UpdateCableinfo", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new BRIVATRA_Report_Module(), null);

            Assert.Equal(PDVendorInfoFields.CABLE_HW_VERS.DeclaredName(), rows.First().strParamName);
            Assert.Equal(PDVendorInfoFields.MAX_VBUS_VOLTAGE_VDM_V2.DeclaredName(), rows.Last().strParamName);
        }

        // A battery source offer's Max Power row shows the offer's power: 60 W, not its 20 V maximum voltage.
        [Fact]
        public void PowerCapsBatteryOfferShowsItsMaxPower()
        {
            VIFInfo vif = ModuleHelper.VIFInfo_VIF_Port1, caps = ModuleHelper.VIFInfo_GetCaps_Port1;
            SOURCE_PDO battery = new SOURCE_PDO { Supply_Type = PowerSupplyType.BATTERY };
            battery.MaxVoltage.SpecValue = 400; battery.MaxVoltage.DecValue = 20;
            battery.MaxPower.SpecValue = 240; battery.MaxPower.DecValue = 60;
            ModuleHelper.VIFInfo_VIF_Port1 = new VIFInfo { ListSourcePDO = new List<SOURCE_PDO> { battery } };
            ModuleHelper.VIFInfo_GetCaps_Port1 = new VIFInfo { ListSourcePDO = new List<SOURCE_PDO> { battery } };
            try
            {
                var rows = (List<PD_ReportDataRowInfo>)typeof(BRIVATRA_Report_Module).GetMethod("UpdatePowerCapSrc", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new BRIVATRA_Report_Module(), null);

                PD_ReportDataRowInfo maxPower = rows.Single(r => r.strParamName == "Max Power #1");
                Assert.Equal("0xF0(60W)", maxPower.strParamVIfile);
                Assert.Equal("0xF0(60W)", maxPower.strParamProdCap);
            }
            finally { ModuleHelper.VIFInfo_VIF_Port1 = vif; ModuleHelper.VIFInfo_GetCaps_Port1 = caps; }
        }

        // A variable sink offer states its operating current (3 A) and a battery sink offer its operating power (60 W).
        [Fact]
        public void PowerCapsSinkOffersShowTheirOperatingValue()
        {
            VIFInfo vif = ModuleHelper.VIFInfo_VIF_Port1, caps = ModuleHelper.VIFInfo_GetCaps_Port1;
            SINK_PDO variable = new SINK_PDO { Supply_Type = PowerSupplyType.Variable }, battery = new SINK_PDO { Supply_Type = PowerSupplyType.Battery };
            variable.OpCurrent.SpecValue = 300; variable.OpCurrent.DecValue = 3;
            battery.OpPower.SpecValue = 240; battery.OpPower.DecValue = 60;
            ModuleHelper.VIFInfo_VIF_Port1 = new VIFInfo { ListSinkPDO = new List<SINK_PDO> { variable, battery } };
            ModuleHelper.VIFInfo_GetCaps_Port1 = new VIFInfo { ListSinkPDO = new List<SINK_PDO> { variable, battery } };
            try
            {
                var rows = (List<PD_ReportDataRowInfo>)typeof(BRIVATRA_Report_Module).GetMethod("UpdatePowerCapSnk", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new BRIVATRA_Report_Module(), null);

                Assert.Equal("0x12C(3A)", rows.Single(r => r.strParamName == "Op Current #1").strParamVIfile);
                Assert.Equal("0xF0(60W)", rows.Single(r => r.strParamName == "Op Power #2").strParamProdCap);
            }
            finally { ModuleHelper.VIFInfo_VIF_Port1 = vif; ModuleHelper.VIFInfo_GetCaps_Port1 = caps; }
        }

        // A capture saved for one test case by a new capture object holds that test case.
        [Fact]
        public void CaptureFileOfOneTestCaseHoldsIt()
        {
            var test = Executed(PDAppMode.Compliance, "Source caps check", TestResult.PASS);

            Assert.True(new BrivatraCaptureData().GenerateCaptureFile(m_Folder, test, PDAppMode.Compliance));

            Assert.Contains("Source caps check", File.ReadAllText(Path.Combine(m_Folder, test.TestCaseEnum.DeclaredName() + "_Capture.gcap")));
        }

        // The CSV result summary is named after the device's manufacturer, model and revision from its VIF.
        [Fact]
        public void CsvSummaryIsNamedAfterTheModel()
        {
            VIFInfo vif = ModuleHelper.VIFInfo_VIF_Port1;
            ModuleHelper.VIFInfo_VIF_Port1 = new VIFInfo();
            foreach (var field in new[] { (PDVendorInfoFields.VENDOR_NAME, "Acme"), (PDVendorInfoFields.MODEL_PART_NUMBER, "M100"), (PDVendorInfoFields.PRODUCT_REVISION, "R2") })
                ModuleHelper.VIFInfo_VIF_Port1.AddVIFElement(new VIFElement(field.Item1) { VIFSpecValueDesc = field.Item2, VIFDecodeValueDesc = field.Item2 });
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.Compliance, new List<TestCaseDetails> { Executed(PDAppMode.Compliance, "Passing test", TestResult.PASS) } } };
            try
            {
                var report = new BRIVATRA_Report_Module { m_SelectCSV = true };
                report.GenerateCSV_Report("t1", m_Folder);

                Assert.EndsWith("Acme_M100_R2_TestResultsSummary.csv", report.mFileNameCSVSummary);
            }
            finally { ModuleHelper.VIFInfo_VIF_Port1 = vif; }
        }

        // The HTML report is written with its tables when the packet list is not chosen, and its file is released.
        [Fact]
        public void HtmlReportIsWrittenWithoutThePacketList()
        {
            ModuleHelper.CurrentReportFolder = Path.Combine(m_Folder, "CurrentReport");

            new BRIVATRA_Report_Module { m_SelectHTML = true, m_SelectPacketList = false }.GenerateHTML_Report("t1", m_Folder);

            Assert.Contains("DUT Information", File.ReadAllText(ModuleHelper.CurrentReportFilePath));
            using (File.Open(ModuleHelper.CurrentReportFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        // In the CSV USB-IF mapping summary a group with a failed test is failed, though a later test of the group passed.
        [Fact]
        public void CsvMappingSummaryGroupFailsWhenAnyTestFailed()
        {
            var failed = Executed(PDAppMode.PDCompliance, "Failed test", TestResult.Failed);
            var passed = new TestCaseDetails(ComplianceTestEnum.TD_PD_SRC3_E13_Status_sent_timely, "Passed test", TestGroup.NONE, new SupportedDevice(), "8");
            passed.TestResultObject.TestResult = TestResult.Passed;
            var group = new PDTestGrpResult(TestGroup.TG_13_3_CABLE_PHY_PRIMARY_TX, "Mapped group") { TestList = { failed, passed } };
            ModuleHelper.ComplTestGrpList = Enumerable.Repeat(new PDTestGrpResult(TestGroup.TG_13_3_CABLE_PHY_PRIMARY_TX, "Unmapped"), 4).Append(group).ToList();
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.PDCompliance, new List<TestCaseDetails> { failed, passed } } };

            var report = new BRIVATRA_Report_Module { m_SelectCSV = true };
            report.GenerateCSV_Report("t1", m_Folder);

            Assert.Contains(",Mapped group," + TestResult.Failed.DeclaredName(), File.ReadAllText(report.mFileName));
        }

        // A PPS source offer of 3.3 V to 21 V is written to the VIF file with its 3.3 V minimum voltage.
        [Fact]
        public void VifFilePpsSourceOfferHoldsItsMinimumVoltage()
        {
            SOURCE_PDO pps = new SOURCE_PDO();
            pps.MinVoltage.m_DecStrValue = "3.3"; pps.MinVoltage.m_SpecStrValue = "33";
            pps.MaxVoltage.m_DecStrValue = "21"; pps.MaxVoltage.m_SpecStrValue = "210";
            var sw = new StringWriter();

            new VIFGenerator().WriteSourcePDODetails_PPS(pps, new VIFInfo(), 1, sw);

            Assert.Contains("Min_Voltage1: 3.3    ;33", sw.ToString());
        }
    }
}
