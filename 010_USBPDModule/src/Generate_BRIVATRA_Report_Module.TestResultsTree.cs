/*
 * Renders test results as a collapsible HTML tree written to a StringWriter, and exports packet
 * data for one test case as JSON and CSV. TestResultsTreeView writes a style block, an expand-all
 * checkbox and a top list, then asks GenerateTestObj for each test case's markup. GenerateTestObj
 * recurses into child results and leaves a <ul> and an <li> open per item, which whoever called it
 * closes. A script at the end binds the caret spans and the checkbox to the nested lists, so class
 * names in the CSS, markup and script must stay matched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;
using AppFrameWork;
using Brivatra.Report.SignLib;
using System.Printing;
using System.Security.Policy;
using System.Diagnostics;
using System.Windows.Controls;
using System.Linq;
using NorveVo;
using System.Windows.Documents;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using USB_PDModule.USBPD_Rev2;
using USB_PDModule.USBPD_Rev2.UnitTest;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using TestCaseHelper;
using PDTC = TestCaseHelper.ComplianceTestEnum;
using Paragraph = MigraDocCore.DocumentObjectModel.Paragraph;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using System.Net.Mime;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// A null list writes nothing, not even the style or script; any exception is only logged,
        /// so sw may then hold a partly written page.
        /// </summary>
        public void TestResultsTreeView(List<TestCaseDetails> testCaselst, StringWriter sw, bool isHyperLinkNeed = false, string htmlpath = "")
        {
            try
            {
                if (testCaselst != null)
                {

                    // Hidden .nested lists are shown by adding .active, and .caret-down turns the
                    // arrow drawn by .caret::before; .padding and .paddinghead indent the
                    // description and title elements GenerateTestObj writes.
                    string sTree = " <style>\r\n                                         ul, #myUL {\r\n                                           list-style-type: none;\r\n                                         }\r\n                                         #myUL {\r\n                                          margin: 0;\r\n                                         padding: 0;\r\n                                        }\r\n                                \r\n                                        .caret {\r\n                                        cursor: pointer;\r\n                                        -webkit-user-select: none; /* Safari 3.1+ */\r\n                                        -moz-user-select: none; /* Firefox 2+ */\r\n                                        -ms-user-select: none; /* IE 10+ */\r\n                                                     user-select: none;\r\n                                            }\r\n                                        .caret::before {\r\n                                        content: \"\\25B6\";\r\n                                         color: black;\r\n                                         display: inline-block;\r\n                                            margin-right: 6px;\r\n                                            }\r\n                                        .caret-down::before {\r\n                                        -ms-transform: rotate(90deg); /* IE 9 */\r\n                                        -webkit-transform: rotate(90deg); /* Safari */'\r\n                                         transform: rotate(90deg);  \r\n                                        }\r\n                                            .nested {\r\n                                         display: none;\r\n                                            }\r\n                                            .active {\r\n                                        display: block;\r\n                                        }\r\n                                        .padding\r\n                                        {\r\n                                        padding-left: 55px;\r\n                                        font-size: 12px;\r\n                                        }\r\n                                        .paddinghead\r\n                                        {\r\n                                         padding-left: 30px;\r\n                                                                        font-size: 12px;\r\n                                        }   \r\n                                        </style>\r\n                                        ";
                    sw.WriteLine(sTree);


                    // The id toggleAll is looked up by the script written at the end.
                    sw.WriteLine("<input type=\"checkbox\" id=\"toggleAll\">\r\n<label >Expand Testcase</label>");
                    sw.WriteLine("<br>");

                    sw.WriteLine("<ul id=myUL>");


                    string mappingpath = "";
                    string ExcutedDataPath = "";
                    // Links point into htmlpath joined with the part of the application mode that
                    // ModuleHelper.MOI_SubString returns; for a TestId of "T1" the page is that
                    // folder plus "T1\T1.html".
                    mappingpath = Path.Combine(htmlpath, ModuleHelper.MOI_SubString(FWAppObj.FWHost.AppdModePD));

                    for (int i = 0; i < testCaselst.Count; i++)

                    {
                        StringBuilder strDesc = new StringBuilder();
                        ExcutedDataPath = Path.Combine(mappingpath, testCaselst[i].TestId);
                        string htmlPath = ExcutedDataPath + "\\" + testCaselst[i].TestId + ".html"; 

                        // These two test cases are written without the hyperlink; the flag is
                        // decided per test case, so later test cases keep the passed value.
                        bool showLink = isHyperLinkNeed;
                        if (testCaselst[i].TestCaseEnum == PDTC.PTN_SPR_NE_SINK_I_10_RDO_ACCEPT_OVERCURRENT_FAIL_UNAPROPRIATE_INDETERMINATE_CONFIG
                             || testCaselst[i].TestCaseEnum == PDTC.PTN_SPR_NE_SINK_I_09_RDO_ACCEPT_OVER_CURRENT)
                        {
                            showLink = false;
                        }
                        // Passing the TestId makes GenerateTestObj add an element id of "PKT" plus
                        // that TestId when the link is shown.
                        GenerateTestObj(testCaselst[i].TestResultObject, strDesc, testCaselst[i].TestId, showLink, htmlPath);
                        sw.WriteLine(strDesc);
                        // Closes the <ul> and <li> that GenerateTestObj leaves open for each test
                        // case; without these the next test case would nest inside the previous
                        // one.
                        sw.WriteLine("</ul>");
                        sw.WriteLine("</li>");
                    }

                    sw.WriteLine("</ul>");


                    // Clicking a caret toggles .active on the first .nested list under the caret's
                    // parent. The checkbox pairs nested and caret elements by index, which lines
                    // up because GenerateTestObj writes a caret span just before each nested list
                    // and neither anywhere else, so both collections follow the same document
                    // order.
                    string script = "\r\n                                       <script>\r\n                                    \tvar toggler = document.getElementsByClassName(\"caret\");\r\n                                    \tvar i;\r\n                                      \r\n                                    \tfor (i = 0; i < toggler.length; i++) {\r\n                                    \t  toggler[i].addEventListener(\"click\", function () {\r\n                                    \t\tthis.parentElement.querySelector(\".nested\").classList.toggle(\"active\");\r\n                                    \t\tthis.classList.toggle(\"caret-down\");\r\n                                    \t  });\r\n                                    \t}\r\n                                      \r\n                                    \tvar toggleAllButton = document.getElementById(\"toggleAll\");\r\n                                    \ttoggleAllButton.addEventListener(\"click\", function () {\r\n                                    \t  var nestedElements = document.getElementsByClassName(\"nested\");\r\n                                    \t  var caretElements = document.getElementsByClassName(\"caret\");\r\n                                    \t  var isChecked = toggleAllButton.checked;\r\n                                      \r\n                                    \t  for (var j = 0; j < nestedElements.length; j++) {\r\n                                    \t\tif (isChecked) {                                    \r\n                                    \t\t  nestedElements[j].classList.add(\"active\");\r\n                                    \t\t  caretElements[j].classList.add(\"caret-down\");\r\n                                    \t\t} else {\r\n                                    \t\t  nestedElements[j].classList.remove(\"active\");\r\n                                    \t\t  caretElements[j].classList.remove(\"caret-down\");\r\n                                    \t\t}\r\n                                    \t  }\r\n                                    \t});\r\n                                         </script>\r\n                                          ";

                    sw.WriteLine(script);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TestResultsTreeView -> " + ex.ToString());
            }
        }
        /// <summary>
        /// Appends the markup for one result and, through recursion, for every result in its
        /// TestList. Output goes only into strDesc; the returned value is false on every path.
        /// </summary>
        public bool GenerateTestObj(PDTestResult objRes, StringBuilder strDesc, string testID = " ", bool isHyperLinkNeed = false, string htmlpath = " ")
        {
            bool bRet = false;
            string ResultResult = " ";
            // With a link, the href is "../" plus htmlpath, so it resolves relative to the folder
            // of the page holding the report.
            if (isHyperLinkNeed)
            {
                ResultResult = AddColorToResult(objRes.TestResult) + " <d class=\"paddinghead\" id =\"PKT" + testID + "\"> " + objRes.TestName + " <a href=../" + htmlpath + ">(Click to view Protocol Trace)</a></d>";
            }
            else
            {
                ResultResult = AddColorToResult(objRes.TestResult) + " <d class=\"paddinghead\"> " + objRes.TestName + "</d>";
            }

            // An item counts as a leaf only when both lists are empty and TestDesc is exactly "";
            // a null TestDesc fails that test and produces a caret with an empty nested list.
            // Count() on a null list throws, which the catch in TestResultsTreeView logs for calls
            // made from there.
            if (objRes.TestList.Count() == 0 && objRes.SecTestList.Count() == 0 && objRes.TestDesc == "")
            {
                strDesc.AppendLine("<li><b>" + ResultResult + "</b></li>");
                strDesc.AppendLine("<ul><li>");

            }
            else
            {
                strDesc.AppendLine("<li>\n" + "<span class=\"caret\"><b>" + ResultResult + "</b></span>");
                strDesc.AppendLine("<ul class=\"nested\">");

                if (!string.IsNullOrEmpty(objRes.TestDesc))
                {
                    // Splits a multi-line description on '\n' into one list item per line, each
                    // ending in "<br />"; "a\nb" gives items "a<br />" and "b<br />". TestDesc on
                    // the result object is overwritten on the way and ends as the last line plus
                    // "<br />", so rendering the same object again shows the changed text.
                    if (objRes.TestDesc.Contains("\n"))
                    {
                        string[] descText = objRes.TestDesc.Split('\n');
                        objRes.TestDesc = "";
                        for (int i = 0; i < descText.Length; i++)
                        {
                            objRes.TestDesc = descText[i] + "<br />";
                            strDesc.AppendLine("<li><d class=\"padding \" >" + objRes.TestDesc + "</d> </li>");
                        }
                    }
                    else
                    {
                        strDesc.AppendLine("<li><d class=\"padding \"  >" + objRes.TestDesc + "</d></li>");
                    }
                }
            }
            // Child results get the default testID and no link, and each child's open <ul> and
            // <li> are closed right after it, as in TestResultsTreeView; SecTestList only takes
            // part in the leaf test and is not rendered.
            for (int i = 0; i < objRes.TestList.Count(); i++)
            {
                GenerateTestObj(objRes.TestList[i], strDesc);
                strDesc.AppendLine("</ul>");
                strDesc.AppendLine("</li>");
            }
            return bRet;
        }
        /// <summary>
        /// Nothing is written unless JSON or CSV export is on, and the VF_SINKPDO_04 test case is
        /// skipped.
        /// </summary>
        private void SavePacketExportFiles(string testCaseDirectory, string fileName, ComplianceTestEnum testName)
        {
            try
            {
                if (!ModuleHelper.IsJsonExportEnabled && !ModuleHelper.IsCSVExportEnabled)
                {
                    return;
                }

                if (testName != ComplianceTestEnum.VF_SINKPDO_04_Verify_Array_One_PDO_Only)
                {
                    // Created under the test case folder; CreateDirectory does nothing if it
                    // already exists.
                    string PacketDataDirectory = Path.Combine(testCaseDirectory, "PacketExtractionLogs");
                    Directory.CreateDirectory(PacketDataDirectory);
                    // The capture name loses its extension, so "cap01.tcap" gives "cap01.json" and
                    // the same base name for the CSV files.
                    string fName = Path.GetFileNameWithoutExtension(fileName);

                    string json_SourceFilePath = Path.Combine(PacketDataDirectory, fName + ".json");
                    if (ModuleHelper.IsJsonExportEnabled)
                    {
                       

                        // The JSON target path is set first; DecodeTraceToJSON then receives the
                        // test case folder, not the packet folder.
                        UnitTesting unit = new UnitTesting()
                        {
                            // Assigning data 
                            str_UnitTestJSonLocation = json_SourceFilePath
                        };
                        unit.DecodeTraceToJSON(testCaseDirectory);
                    }
                    if (ModuleHelper.IsCSVExportEnabled)
                    {
                        BRIVATRA_Report_Module module = new BRIVATRA_Report_Module();
                        module.WriteAdcConfigurationSummaryIntoCSV(PacketDataDirectory, fName);
                        module.ExportRTAdcDataDetailedMultiCsv(PacketDataDirectory, fName, 1048576L);
                    }
                }
            }
            catch (Exception ex)
            {
                // Both exports share this try, so an exception in the JSON step also stops the CSV
                // step; the error is only logged.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
