/*
 * Builds XML report sections from the selected test cases of the current PD application mode.
 * GetSelectedTestList must run first: it copies the selected entries of the shared
 * ModuleHelper.TestCaseList into testCaselst, which GetTestsResultsList_Group later filters by
 * group. UpdateTestResults picks a fixed list of groups from the mode's declared name. For each
 * group with at least one selected test, it calls UpdateTestGroup to build a section element,
 * which is attached under xmlsection and also returned. Each such group's test list is kept in
 * tstGroupPD3, keyed by group.
 */
using AppFrameWork;
using System;
using System.Linq;
using SelvaDex;
using System.Xml;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
    public class C2_XML_Report_Generation
    {
        /// <summary>
        /// Must be non-null when UpdateTestGroup runs; that method uses it before its try block, so
        /// a null raises an exception to the caller instead of being logged.
        /// </summary>
        XmlNode xmlsection;
        /// <summary>
        /// Document that creates every element and attribute of the report; like xmlsection,
        /// UpdateTestGroup uses it outside its try block.
        /// </summary>
        XmlDocument xmlDoc = null;

        /// <summary>
        /// Selected tests gathered by GetSelectedTestList, kept in list order; every per-group list
        /// is drawn from it.
        /// </summary>
        List<TestCaseDetails> testCaselst = null;
        String strFolderLocation = "";

        /// <summary>
        /// Maps each group to its selected tests; UpdateTestResults fills it for each group that
        /// produced a section.
        /// </summary>
        Dictionary<TestGroup, List<TestCaseDetails>> tstGroupPD3 = null;

        public C2_XML_Report_Generation()
        {
            testCaselst = new List<TestCaseDetails>();
            tstGroupPD3 = new Dictionary<TestGroup, List<TestCaseDetails>>();
        }

        /// <summary>
        /// Appends rather than replaces, so a second call adds the selected tests again and each of
        /// them would then appear twice in its group's section.
        /// </summary>
        public void GetSelectedTestList()
        {
            try
            {
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    if (ModuleHelper.TestCaseList[i].IsSelected)
                        testCaselst.Add(ModuleHelper.TestCaseList[i]);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : C2_XML_Report_Generation : GetSelectedTestList() -> ", ex);
            }
        }

        public List<XmlNode> UpdateTestResults()
        {
            List<XmlNode> sectionList = new List<XmlNode>();
            try
            {
                List<TestGroup> lstTestGroup = new List<TestGroup>();

                // The mode is matched by its declared name string. A mode with no branch below
                // leaves the group list empty, so no sections are built and an empty list is
                // returned.
                if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "COMPLIANCE_TEST_PD3")
                {
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_ALERT);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_SRC3_0);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_PPS_SNK);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_AVS_SRC);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_VCONN_SWAP);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_CABLE);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_CABLE_SNK);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_USB4_VPD);
                }
                else if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "DETERMINISTIC_TESTS")
                {
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_ALERT);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_SM);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_SRC);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_DRSW);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_VCSW);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_VSD);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_SNK);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_PPS);
                    lstTestGroup.Add(TestGroup.GROUP_DETERMINISTIC_EMCA);
                }
                else if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "QC_LEGACY")
                {
                    lstTestGroup.Add(TestGroup.GROUP_QC_SNK_FUNCTIONAL);
                    lstTestGroup.Add(TestGroup.GROUP_QC_SNK_COMPLIANCE);
                    lstTestGroup.Add(TestGroup.GROUP_QC_SRC_FUNCTIONAL);
                    lstTestGroup.Add(TestGroup.GROUP_QC_SRC_COMPLIANCE);
                    lstTestGroup.Add(TestGroup.GROUP_QC_SRC_SERIAL);
                    lstTestGroup.Add(TestGroup.GROUP_QC_SRC_VBUS);
                    lstTestGroup.Add(TestGroup.GROUP_QC_EMC_TEST);
                    lstTestGroup.Add(TestGroup.GROUP_QC_PTCL);
                    lstTestGroup.Add(TestGroup.GROUP_QC_LEGACY_MODE);
                }
                else if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "FUNCTIONAL_TESTS")
                {
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SNK_PDO);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SNK_OPERATIONAL);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SNK_ERROR);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SRC_PDO);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SRC_OPERATIONAL);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SRC_CABLE);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SRC_ERROR);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SRC_VBUSLOAD);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_VCCFAIL_SRC_VBUSLOAD);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_VCCFAIL_SNK_PDO);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_VCCFAIL_SNK_VBUSLOAD);
                    lstTestGroup.Add(TestGroup.GROUP_FUNCTIONAL_SRC_DRSWAP);
                }
                else if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "QC4_TEST")
                {
                    lstTestGroup.Add(TestGroup.GROUP_QC4);
                }
                else if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "TBT_POWER_TESTING")
                {
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_TBT_HOST);
                    lstTestGroup.Add(TestGroup.GROUP_COMPLIANCE_TBT_DEVICE);
                }

                // Groups are visited in the order they were added above, which fixes the order of
                // sections in the returned list.
                for (int i = 0; i < lstTestGroup.Count; i++)
                {
                    List<TestCaseDetails> lstTestResult = GetTestsResultsList_Group(lstTestGroup[i]);
                    // A group with no selected tests is skipped, so it gets neither a section nor
                    // a dictionary entry.
                    if (lstTestResult.Count != 0)
                    {
                        XmlNode xmlns = UpdateTestGroup(lstTestGroup[i], lstTestResult);
                        sectionList.Add(xmlns);
                        // Dictionary.Add throws if the group is already a key, as on a second call
                        // on the same instance. The catch then ends the loop, and only the
                        // sections built so far are returned.
                        tstGroupPD3.Add(lstTestGroup[i], lstTestResult);
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : C2_XML_Report_Generation : UpdateTestResults() -> ", ex);
            }
            return sectionList;
        }

        /// <summary>
        /// Creates one section element for a group: a name attribute holding the group's declared
        /// name, a title, a score holding the folded group result, and then one test element per
        /// test in list order. The section is appended to xmlsection and also returned, so the
        /// caller can keep it in a list.
        /// </summary>
        public XmlNode UpdateTestGroup(TestGroup tstGroup, List<TestCaseDetails> lstPDTstResult)
        {
            XmlNode xmlnode = xmlDoc.CreateElement("section");

            xmlsection.AppendChild(xmlnode);

            try
            {
                XmlAttribute xmlAttrName = xmlDoc.CreateAttribute("name");
                xmlAttrName.Value = tstGroup.DeclaredName();
                xmlnode.Attributes.Append(xmlAttrName);

                XmlNode xmlTitle = xmlDoc.CreateElement("title");
                // Title text is filled in only in COMPLIANCE_TEST_PD3 mode; in any other mode the
                // title element is added empty.
                if (FWAppObj.FWHost.AppdModePD.DeclaredName() == "COMPLIANCE_TEST_PD3")
                    xmlTitle.InnerText = ModuleHelper.TestGroupDescription_PD3(tstGroup);
                xmlnode.AppendChild(xmlTitle);

                XmlNode xmlScore = xmlDoc.CreateElement("score");

                List<XmlNode> xmlTestList = new List<XmlNode>();

                // Group result folding: while the result is NOT_SUPPORTED, only a PASS or FAIL
                // replaces it. From PASS only a FAIL replaces it, and a FAIL is kept. From any
                // other state the current test's result is taken over. Example: NOT_SUPPORTED,
                // FAIL, PASS gives FAIL, and the later PASS leaves it FAIL.
                TestResult group_result = TestResult.NOT_AVAILABLE;

                // Starting from NOT_AVAILABLE, the first test's result is always taken over.
                // Example: WARNING followed by PASS gives PASS, because WARNING is neither PASS,
                // NOT_SUPPORTED nor FAIL, so the later result replaces it.
                for (int j = 0; j < lstPDTstResult.Count; j++)
                {
                    TestCaseDetails testDetail = lstPDTstResult[j];
                    TestCaseDetails caseDetail = new TestCaseDetails();

                    if (group_result == TestResult.PASS)
                    {
                        if (testDetail.TestResultObject.TestResult == TestResult.FAIL)
                        {
                            group_result = testDetail.TestResultObject.TestResult;
                        }
                    }
                    else if (group_result == TestResult.NOT_SUPPORTED)
                    {
                        if (testDetail.TestResultObject.TestResult == TestResult.FAIL || testDetail.TestResultObject.TestResult == TestResult.PASS)
                        {
                            group_result = testDetail.TestResultObject.TestResult;
                        }
                    }
                    else if (group_result != TestResult.FAIL)
                    {
                        group_result = testDetail.TestResultObject.TestResult;
                    }

                    // Rewritten on each pass, so after the loop it holds the group result for the
                    // whole list.
                    xmlScore.InnerText = group_result.DeclaredName();

                    // AppendChild moves a node that is already in the tree instead of copying it,
                    // so the section keeps a single score element. With an empty list, no score
                    // element is added at all.
                    xmlnode.AppendChild(xmlScore);
                }

                for (int i = 0; i < lstPDTstResult.Count; i++)
                {
                    TestCaseDetails testDetail = lstPDTstResult[i];
                    TestCaseDetails caseDetail = new TestCaseDetails();

                    // Each test element is appended to the section at once, after the title and
                    // score, and only then given its attributes and children.
                    XmlNode xmlTest = xmlDoc.CreateElement("test");
                    xmlnode.AppendChild(xmlTest);

                    XmlAttribute xmlAttrTD = xmlDoc.CreateAttribute("TD");
                    // The TD attribute carries the test id; the name and status attributes follow,
                    // and the status comes from GetTestStatus.
                    xmlAttrTD.InnerText = lstPDTstResult[i].TestId;
                    xmlTest.Attributes.Append(xmlAttrTD);

                    XmlAttribute xmlAttrTestName = xmlDoc.CreateAttribute("name");
                    xmlAttrTestName.InnerText = lstPDTstResult[i].DisplayName;
                    xmlTest.Attributes.Append(xmlAttrTestName);

                    XmlAttribute xmlAttrStatus = xmlDoc.CreateAttribute("status");
                    xmlAttrStatus.InnerText = GetTestStatus(lstPDTstResult[i].TestResultObject);
                    xmlTest.Attributes.Append(xmlAttrStatus);

                    if (group_result == TestResult.PASS)
                    {
                        if (testDetail.TestResultObject.TestResult == TestResult.FAIL)
                        {
                            group_result = testDetail.TestResultObject.TestResult;
                        }
                    }
                    else if (group_result == TestResult.NOT_SUPPORTED)
                    {
                        if (testDetail.TestResultObject.TestResult == TestResult.FAIL || testDetail.TestResultObject.TestResult == TestResult.PASS)
                        {
                            group_result = testDetail.TestResultObject.TestResult;
                        }
                    }
                    else if (group_result != TestResult.FAIL)
                    {
                        group_result = testDetail.TestResultObject.TestResult;
                    }

                    XmlElement xmlScoreNode = xmlDoc.CreateElement("Score");
                    xmlScoreNode.InnerText = tstGroup.DeclaredName();
                    xmlTest.AppendChild(xmlScoreNode);

                    XmlNode xmlComment = xmlDoc.CreateElement("Comment");
                    // The comment text is the description held by the test's result object.
                    xmlComment.InnerText = lstPDTstResult[i].TestResultObject.TestDesc.ToString();
                    xmlTest.AppendChild(xmlComment);
                }

                for (int i = 0; i < xmlTestList.Count; i++)
                    xmlnode.AppendChild(xmlTestList[i]);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : C2_XML_Report_Generation : UpdateTestGroup() -> ", ex);
            }

            return xmlnode;
        }

        /// <summary>
        /// Filters testCaselst by exact group match and keeps list order. It returns an empty list
        /// when nothing matches, which lets UpdateTestResults skip the group through its Count
        /// check.
        /// </summary>
        public List<TestCaseDetails> GetTestsResultsList_Group(TestGroup tstGroup)
        {
            List<TestCaseDetails> lstTestGrp = null;

            try
            {
                lstTestGrp = new List<TestCaseDetails>();

                for (int i = 0; i < testCaselst.Count; i++)
                {
                    if (testCaselst[i].TestGroup == tstGroup)
                        lstTestGrp.Add(testCaselst[i]);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : C2_XML_Report_Generation : GetTestsFromGroup() -> ", ex);
            }
            return lstTestGrp;
        }


        /// <summary>
        /// Maps a result to a status word: NOT_ATTEMPTED, FAIL and WARNING give Complete,
        /// NOT_SUPPORTED gives NA, and any other value, PASS included, gives Incomplete. A null
        /// argument throws inside the try block, is logged, and yields an empty string.
        /// </summary>
        public String GetTestStatus(PDTestResult objPdTstResult)
        {
            String strTestStatus = "";

            try
            {
                if (objPdTstResult.TestResult == TestResult.NOT_ATTEMPTED || objPdTstResult.TestResult == TestResult.FAIL || objPdTstResult.TestResult == TestResult.WARNING)
                    strTestStatus = "Complete";
                else if (objPdTstResult.TestResult == TestResult.NOT_SUPPORTED)
                    strTestStatus = "NA";
                else
                    strTestStatus = "Incomplete";
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : C2_XML_Report_Generation : GetTestStatus() -> ", ex);
            }
            return strTestStatus;
        }
    }
}
