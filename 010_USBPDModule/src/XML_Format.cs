/*
 * Builds an XML test report for the selected USB-PD test cases, saves it to disk and then signs
 * the saved file. GenerateXMLReport drives the whole run: it gathers the selected cases, works out
 * the overall score, then has the product and components builders fill a fresh XmlDocument whose
 * nodes are held in shared fields. The components builder hands off to the test-run builder, which
 * adds one test element per case, or per sub-test for the two VIF cases. The per-test builders
 * leave their result in the xmltest field, where the caller picks it up.
 */
#region Library declarations

using System;
using System.Collections.Generic;
using System.IO;
using Brivatra.Report.SignLib.Interface;
using Brivatra.Report.SignLib.Concrete;
using AppFrameWork;
using SelvaDex;
using System.Linq;
using System.Xml;

#endregion

namespace USB_PDModule
{
    /// <summary>
    /// Class to generate XML report.
    /// </summary>
    public class XML_Format
    {
        #region Class declarations

        /// <summary>
        /// Object to xml document
        /// </summary>
        private XmlDocument xmlDoc = null;

        /// <summary>
        /// xml element to set test details
        /// For given test case
        /// </summary>
        private XmlNode xmlTestReport, xmlProduct, xmlComponents, xmlTestRuns, xmltest;

        /// <summary>
        /// Access test result
        /// </summary>
        private TestCaseHelper.PDTestResult Objtestresult = null;

        /// <summary>
        /// Test case list
        /// </summary>
        private List<TestCaseHelper.TestCaseDetails> testCaselst = null;

        /// <summary>
        /// Private variable for overall score
        /// </summary>
        private TestResult OverAllScore = TestResult.NONE;

        /// <summary>
        /// Signer for the generated report
        /// </summary>
        private Brivatra.Report.SignLib.Context.HMACSignIn reportSigner = null;

        #endregion


        #region Public Constructors

        /// <summary>
        /// XML constructor
        /// </summary>
        public XML_Format()
        {
            // Starts empty; GetSelectedTestList appends to it, and UpdateOverScore and
            // GetTestRunsNode read from it.
            this.testCaselst = new List<TestCaseHelper.TestCaseDetails>();

            // Receives each case result from UpdateOverScore through UpdateTestResult.
            this.Objtestresult = new TestCaseHelper.PDTestResult();

            // The HMAC strategy is wrapped by the HMACSignIn context, which GenerateXMLReport uses
            // on the file it has just saved.
            ISignatureStrategy concreteStrategy = new HMACSignatureStrategy();

            reportSigner = new Brivatra.Report.SignLib.Context.HMACSignIn(concreteStrategy);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// method to generate a report
        /// </summary>
        public void GenerateXMLReport(string folderLocation, string strTimeStamp, string xmlFileName = "BRIVATRAReport")
        {
            // Any exception from the steps below, including ones raised inside builder methods
            // that have no catch of their own, is logged and swallowed. The caller gets no signal,
            // and the file is then either not written or written but not signed.
            try
            {

                // A new document per call; every builder creates its nodes from this field, so
                // none of them can run before it is set.
                xmlDoc = new XmlDocument();

                // The separator is always inserted here; for example, folder C:\r and name Run1
                // give C:\r\Run1.xml.
                string xmlReportFilelocation = folderLocation + "\\" + xmlFileName + ".xml";

                // Get Test Cases selected
                GetSelectedTestList();

                // Get Over all score
                OverAllScore = UpdateOverScore(testCaselst);

                // The declaration is appended first so that it precedes the root element in the
                // saved file.
                XmlNode declaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);

                xmlDoc.AppendChild(declaration);

                // The root is added to the document only after both its product and components
                // parts are attached.
                xmlTestReport = xmlDoc.CreateElement("testReport");

                // Product part
                xmlProduct = xmlDoc.CreateElement("product");

                // Get product node details
                GetProductNodeDetails();

                // GetProductNodeDetails filled the shared xmlProduct field in place, so the field
                // is what gets attached, not a return value.
                xmlTestReport.AppendChild(xmlProduct);

                // Component part
                xmlComponents = xmlDoc.CreateElement("components");

                // xmlComponents must exist before this call because the builder appends into that
                // field; testCaselst and OverAllScore must also already be set, since the test-run
                // part reads them.
                GetComponentsNodeInfo();

                xmlTestReport.AppendChild(xmlComponents);

                xmlDoc.AppendChild(xmlTestReport);

                // Saving comes before signing because the signer is handed the file path, not the
                // in-memory document.
                xmlDoc.Save(xmlReportFilelocation);

                var _reportSignParam = new Brivatra.Report.SignLib.ReportSignParam(xmlReportFilelocation,
                                        Brivatra.Report.SignLib.FileType.XML);

                // Runs only if the save succeeded; a signing failure leaves the saved file
                // unsigned.
                reportSigner.SignReport(_reportSignParam);
            }

            catch (Exception ex)
            {
                // Log-only failure path; the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        "USB-PD : C2_XML_Report_Generation : GenerateXMLReport() -> ", ex);
            }
        }

        /// <summary>
        /// Get test cases selected
        /// </summary>
        public void GetSelectedTestList()
        {
            try
            {
                // Keeps only cases that are ticked and belong to Compliance or Functional mode; a
                // selected case with any other mode value is left out.
                for (int innerSubTestCaseList = 0; innerSubTestCaseList < ModuleHelper.TestCaseList.Count;
                    innerSubTestCaseList++)
                {
                    if (ModuleHelper.TestCaseList[innerSubTestCaseList].IsSelected &&
                        (ModuleHelper.TestCaseList[innerSubTestCaseList].MoiEnumValue == PDAppMode.Compliance ||
                         ModuleHelper.TestCaseList[innerSubTestCaseList].MoiEnumValue == PDAppMode.Functional))
                    {
                        this.testCaselst.Add(ModuleHelper.TestCaseList[innerSubTestCaseList]);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the cases added so far stay in the list, and the report is built from
                // them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        "USB-PD : C2_XML_Report_Generation : GetSelectedTestList() -> ", ex);
            }
        }

        /// <summary>
        /// Test group node
        /// </summary>
        public XmlNode UpdateTestGroup(TestCaseHelper.TestCaseDetails testCaseList)
        {
            // Builds a test element with tcID from TestId, the display title, the case score and
            // one condition per sub-test, each condition holding one check per entry of that
            // sub-test's TestList. The node is kept in the xmltest field as well as returned, and
            // iterateTestCases reads it from the field.
            try
            {

                // Get test result
                TestResult PresentTestResult = TestResult.NOT_EXECUTED;

                // ExecutedTestCase is the same object as testCaseList; a null TestResultObject
                // makes the score lookup below throw, and the catch then returns a test holding
                // only tcID and title.
                TestCaseHelper.TestCaseDetails ExecutedTestCase = testCaseList;

                //Create a new TestCase object
                TestCaseHelper.TestCaseDetails iExecutedtest = new TestCaseHelper.TestCaseDetails();

                // Overwrites the shared field, so the previous test node stays reachable only
                // through the tree it was appended to.
                xmltest = xmlDoc.CreateElement("test");

                XmlAttribute xtest = xmlDoc.CreateAttribute("tcID");
                xtest.InnerText = testCaseList.TestId;
                xmltest.Attributes.Append(xtest);

                XmlNode xmlTitle = xmlDoc.CreateElement("title");
                // The title is the display name passed through ModuleHelper.GetTestCaseName.
                xmlTitle.InnerText = ModuleHelper.GetTestCaseName(testCaseList.DisplayName);
                xmltest.AppendChild(xmlTitle);


                // test Result score
                PresentTestResult = ExecutedTestCase.TestResultObject.TestResult;
                string testResultStr = this.changeTestResultString(PresentTestResult);

                XmlNode xmlScore = xmlDoc.CreateElement("score");
                XmlAttribute xmlValue = xmlDoc.CreateAttribute("value");
                xmlValue.InnerText = testResultStr;
                xmlScore.Attributes.Append(xmlValue);
                xmltest.AppendChild(xmlScore);

                // Create XML Node and child
                XmlNode xmlConditions = xmlDoc.CreateElement("conditions");

                XmlNode xmlcondition;
                XmlNode xmlConditionScore;
                XmlNode xmlChecks;
                XmlNode XmlCheck;
                XmlNode XmlCheckScore;
                XmlNode XmlComment;

                //Create list for PDTest class objects
                List<TestCaseHelper.PDTestResult> ExecutedSubTestCase = new List<TestCaseHelper.PDTestResult>();

                // A null TestList throws in the loop header; the test is then returned with its
                // score but without a conditions element.
                ExecutedSubTestCase = ExecutedTestCase.TestResultObject.TestList;

                // Add a condition node for each sub test case
                for (int innerTestCaseIndex = 0; innerTestCaseIndex < ExecutedSubTestCase.Count; innerTestCaseIndex++)
                {
                    // Sub-tests whose TestName contains COMMON.PROC.BU get no condition element,
                    // and the rest keep their order; a null TestName throws here and drops all
                    // conditions of this test.
                    if (((ExecutedSubTestCase[innerTestCaseIndex]).TestName).Contains("COMMON.PROC.BU"))
                    {
                        continue;
                    }

                    // condition
                    xmlcondition = xmlDoc.CreateElement("condition");
                    XmlAttribute conditionID = xmlDoc.CreateAttribute("conditionID");
                    // The condition ID carries a leading space, so a TestName of ABC becomes "
                    // ABC".
                    String checkSubTestcaseID = " " + ExecutedSubTestCase[innerTestCaseIndex].TestName;
                    conditionID.InnerText = checkSubTestcaseID;
                    xmlcondition.Attributes.Append(conditionID);

                    xmlConditionScore = xmlDoc.CreateElement("score");
                    XmlAttribute xmlConditionValue = xmlDoc.CreateAttribute("value");
                    String score = this.changeTestResultString(ExecutedSubTestCase[innerTestCaseIndex].TestResult) ?? "";
                    xmlConditionValue.InnerText = score;
                    // This score node is appended to the condition twice; the second AppendChild
                    // moves the same node instead of copying it, so each condition ends up with
                    // one score followed by its checks.
                    xmlConditionScore.Attributes.Append(xmlConditionValue);


                    // append score to condition
                    xmlcondition.AppendChild(xmlConditionScore);

                    // checks
                    xmlChecks = xmlDoc.CreateElement("checks");

                    //Create list for PDTest class objects
                    List<TestCaseHelper.PDTestResult> ExecutedInnerSubTestCase = new List<TestCaseHelper.PDTestResult>();

                    // Each entry of this sub-test's own TestList becomes one check; an empty list
                    // gives an empty checks element.
                    ExecutedInnerSubTestCase = ExecutedSubTestCase[innerTestCaseIndex].TestList;

                    // Start at zero, because your index array positions start with zero.
                    for (int indexcnt = 0; indexcnt < ExecutedInnerSubTestCase.Count; indexcnt++)
                    {
                        // check
                        XmlCheck = xmlDoc.CreateElement("check");
                        XmlAttribute checkID = xmlDoc.CreateAttribute("checkID");
                        // The description also serves as the fallback check ID when CheckIDParser
                        // cannot take its third token.
                        var checkSubTestcasers = ExecutedInnerSubTestCase[indexcnt].TestAssertionDesc ?? "";
                        // CheckIDParser writes the attribute value itself and catches its own
                        // parse errors.
                        CheckIDParser(ExecutedInnerSubTestCase, indexcnt, checkID, checkSubTestcasers);
                        XmlCheck.Attributes.Append(checkID);

                        // score report
                        XmlCheckScore = xmlDoc.CreateElement("score");
                        XmlAttribute xmlCheckValue = xmlDoc.CreateAttribute("value");
                        // Check scores carry a leading space, unlike the test score; Pass is
                        // written as " pass".
                        String scoreFinal = " " + this.changeTestResultString(ExecutedInnerSubTestCase[indexcnt].TestResult);
                        xmlCheckValue.InnerText = scoreFinal;
                        XmlCheckScore.Attributes.Append(xmlCheckValue);

                        // append score to XmlCheck
                        XmlCheck.AppendChild(XmlCheckScore);

                        // comment
                        XmlComment = xmlDoc.CreateElement("comment");
                        // A null TestDesc gives an empty comment element rather than no element.
                        XmlComment.InnerText = ExecutedInnerSubTestCase[indexcnt].TestDesc ?? "";
                        XmlCheck.AppendChild(XmlComment);

                        // XmlCheck append to XmlChecks
                        xmlChecks.AppendChild(XmlCheck);
                    }

                    // append score to condition
                    xmlcondition.AppendChild(xmlConditionScore);

                    // append checks to condition
                    xmlcondition.AppendChild(xmlChecks);

                    // condition append to xmlConditions
                    xmlConditions.AppendChild(xmlcondition);
                }

                // Conditions are attached last, so an exception anywhere in the loop leaves the
                // test without a conditions element.
                xmltest.AppendChild(xmlConditions);
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : C2_XML_Report_Generation : UpdateTestGroup() -> ", ex);
                // Returns whatever was built so far; the caller still appends it to the test run.
                return xmltest;
            }

            return xmltest;
        }

        /// <summary>
        /// Updating common proc check node
        /// </summary>
        /// <returns>XmlNode.</returns>
        public XmlNode UpdateCommonProc_Check(TestCaseHelper.PDTestResult testCaseList)
        {
            // Builds a test element from one sub-test of PD_VIF_001 or PD_VIF_002, one level lower
            // than UpdateTestGroup: the sub-test becomes the test, its entries become conditions,
            // and their entries become checks. No COMMON.PROC.BU filter applies here.
            try
            {

                // Get test result
                TestResult PresentTestResult = TestResult.NOT_EXECUTED;

                TestCaseHelper.PDTestResult ExecutedTestCase = testCaseList;

                xmltest = xmlDoc.CreateElement("test");

                XmlAttribute xtest = xmlDoc.CreateAttribute("tcID");
                // tcID is the assertion description, and the title is the raw TestName with no
                // name lookup.
                xtest.InnerText = testCaseList.TestAssertionDesc;
                xmltest.Attributes.Append(xtest);

                XmlNode xmlTitle = xmlDoc.CreateElement("title");
                xmlTitle.InnerText = testCaseList.TestName;
                xmltest.AppendChild(xmlTitle);

                XmlNode xmlScore = xmlDoc.CreateElement("score");
                PresentTestResult = ExecutedTestCase.TestResult;
                string testResultStr = this.changeTestResultString(PresentTestResult);
                XmlAttribute xmlValue = xmlDoc.CreateAttribute("value");
                xmlValue.InnerText = testResultStr;
                xmlScore.Attributes.Append(xmlValue);
                xmltest.AppendChild(xmlScore);

                // Create XML Node and child
                XmlNode xmlConditions = xmlDoc.CreateElement("conditions");

                XmlNode xmlcondition;
                XmlNode xmlChecks;
                XmlNode XmlCheck;
                XmlNode XmlCheckScore;
                XmlNode XmlComment;

                //Create list for PDTest class objects
                List<TestCaseHelper.PDTestResult> ExecutedSubTestCase = new List<TestCaseHelper.PDTestResult>();

                // A null TestList throws in the loop header; the catch then returns the test with
                // its score but no conditions.
                ExecutedSubTestCase = testCaseList.TestList;

                for (int indexcnt = 0; indexcnt < ExecutedSubTestCase.Count; indexcnt++)
                {
                    // condition
                    xmlcondition = xmlDoc.CreateElement("condition");
                    XmlAttribute conditionID = xmlDoc.CreateAttribute("conditionID");
                    // Unlike in UpdateTestGroup, the condition ID has no leading space and comes
                    // from the description, with null giving an empty ID.
                    var checkSubTestcaseID = ExecutedSubTestCase[indexcnt].TestAssertionDesc ?? "";
                    conditionID.InnerText = checkSubTestcaseID;
                    xmlcondition.Attributes.Append(conditionID);

                    // Reassigning xmlScore leaves the test score already attached untouched; only
                    // the local reference changes.
                    xmlScore = xmlDoc.CreateElement("score");
                    XmlAttribute xmlConditionValue = xmlDoc.CreateAttribute("value");
                    var score = this.changeTestResultString(ExecutedSubTestCase[indexcnt].TestResult) ?? "";
                    xmlConditionValue.InnerText = score;
                    xmlScore.Attributes.Append(xmlConditionValue);

                    // append score to condition
                    xmlcondition.AppendChild(xmlScore);

                    // checks
                    xmlChecks = xmlDoc.CreateElement("checks");

                    //Create list for PDTest class objects
                    List<TestCaseHelper.PDTestResult> ExecutedInnerSubTestCase = new List<TestCaseHelper.PDTestResult>();

                    ExecutedInnerSubTestCase = ExecutedSubTestCase[indexcnt].TestList;

                    // Start at zero, because your index array positions start with zero.
                    for (int innerSubTestCaseList = 0; innerSubTestCaseList < ExecutedInnerSubTestCase.Count;
                        innerSubTestCaseList++)
                    {
                        // check
                        XmlCheck = xmlDoc.CreateElement("check");
                        XmlAttribute checkID = xmlDoc.CreateAttribute("checkID");
                        var checkSubTestcasers = ExecutedInnerSubTestCase[innerSubTestCaseList].TestAssertionDesc ?? "";
                        // The assertion description is both the parsed source and the fallback, so
                        // a description without a dash is used whole.
                        CheckIDParser(ExecutedInnerSubTestCase, innerSubTestCaseList, checkID, checkSubTestcasers);
                        XmlCheck.Attributes.Append(checkID);

                        // score report
                        XmlCheckScore = xmlDoc.CreateElement("score");
                        XmlAttribute xmlCheckValue = xmlDoc.CreateAttribute("value");

                        // Same leading space as the check scores in UpdateTestGroup, e.g. " fail".
                        String scoreFinal = " " + this.changeTestResultString(ExecutedInnerSubTestCase[innerSubTestCaseList].TestResult);
                        xmlCheckValue.InnerText = scoreFinal;
                        XmlCheckScore.Attributes.Append(xmlCheckValue);
                        XmlCheck.AppendChild(XmlCheckScore);

                        // comment
                        XmlComment = xmlDoc.CreateElement("comment");
                        XmlComment.InnerText = ExecutedInnerSubTestCase[innerSubTestCaseList].TestDesc ?? "";
                        XmlCheck.AppendChild(XmlComment);

                        // XmlCheck append to XmlChecks
                        xmlChecks.AppendChild(XmlCheck);
                    }

                    // append score to condition
                    xmlcondition.AppendChild(xmlScore);

                    // append checks to condition
                    xmlcondition.AppendChild(xmlChecks);

                    // condition append to xmlConditions
                    xmlConditions.AppendChild(xmlcondition);
                }

                xmltest.AppendChild(xmlConditions);
            }

            catch (Exception ex)
            {
                // Logged and swallowed; GetTestRunsNode still appends the partial node it finds in
                // xmltest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : C2_XML_Report_Generation : UpdateTestGroup() -> ", ex);
                return xmltest;
            }

            return xmltest;
        }

        /// <summary>
        /// Parse check ID
        /// </summary>
        /// <param name="innerSubTestCaseList">List of checks</param>
        /// <param name="k">Index of the check</param>
        /// <param name="xmlCheckAtt">Attribute receiving the check ID</param>
        /// <param name="checkID">Fallback check ID</param>
        private static void CheckIDParser(List<TestCaseHelper.PDTestResult> innerSubTestCaseList, int k, XmlAttribute xmlCheckAtt, string checkID)
        {
            // Sets the check ID from the assertion description of entry k: if the description
            // contains a dash, the third whitespace-separated token is used, otherwise the
            // fallback is. A null description leaves the attribute without a value.
            try
            {
                string[] checkTestCaseid = null;
                if (innerSubTestCaseList[k].TestAssertionDesc != null)
                {
                    if (innerSubTestCaseList[k].TestAssertionDesc.Contains('-'))
                    {
                        // Split() with no arguments splits on whitespace, and runs of spaces give
                        // empty tokens. "P1 - CHK7 text" gives P1, -, CHK7, text, so CHK7 is used;
                        // "P1-CHK7" is one token, so index 2 throws and the catch writes the
                        // fallback.
                        checkTestCaseid = innerSubTestCaseList[k].TestAssertionDesc.Split();
                        xmlCheckAtt.InnerText = checkTestCaseid[2];
                    }
                    else
                    {
                        xmlCheckAtt.InnerText = checkID;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                     "CheckIDParser -->>" + ex,
                                     DebLogIdentifier.AppFramework);
                // A parse failure still gives the check an ID.
                xmlCheckAtt.InnerText = checkID;
            }
        }
        #endregion

        #region Private Methodss
        /// <summary>
        /// Get product node details
        /// </summary>
        public XmlNode GetProductNodeDetails()
        {
            // device id
            XmlNode xmlDevicdeId = xmlDoc.CreateElement("deviceID");

            // deviceID
            VIFElementClass DeviceId = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(
            USB_PD_Module_C2_Enums.Device_ID);

            // Needs xmlDoc and xmlProduct already set by GenerateXMLReport. Each product element
            // is appended even when its lookup returns null, and then stays empty; this method has
            // no catch, so any exception aborts the whole report.
            if (DeviceId != null)
            {
                // The device ID is read as a VIFElementClass through DecodedVal and ToString,
                // whereas the other fields take DecodedValue strings.
                xmlDevicdeId.InnerText = DeviceId.DecodedVal.ToString();
            }
            xmlProduct.AppendChild(xmlDevicdeId);

            // nameVendor
            XmlNode xmlNameVendor = xmlDoc.CreateElement("nameVendor");

            VIFElementType VendorOEM = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(
            USB_PD_Module_C2_Enums.Vendor_OEM);

            if (VendorOEM != null)
            {
                xmlNameVendor.InnerText = VendorOEM.DecodedValue;
            }

            xmlProduct.AppendChild(xmlNameVendor);
            
            // nameProduct
            XmlNode xmlNameProduct = xmlDoc.CreateElement("nameProduct");

            VIFElementType ProductName = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(
            USB_PD_Module_C2_Enums.Vendor_OEM);

            if (ProductName != null)
            {
                xmlNameProduct.InnerText = ProductName.DecodedValue;
            }

            xmlProduct.AppendChild(xmlNameProduct);

            // nameModel  
            XmlNode xmlNameModel = xmlDoc.CreateElement("nameModel");

            // The model name comes from the NameofDevice entry.
            VIFElementType ModelName = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(
            USB_PD_Module_C2_Enums.NameofDevice);

            if (ModelName != null)
            {
                xmlNameModel.InnerText = ModelName.DecodedValue;
            }

            xmlProduct.AppendChild(xmlNameModel);

            XmlNode xmlProductInfo = xmlDoc.CreateElement("productInfo");

            XmlNode xmlProductVif = xmlDoc.CreateElement("vif");

            // vif path            
            var vifFolderPath = FWAppObj.FWHost.AppDataFolder + "VIF";
            // The path is built by plain concatenation, so AppDataFolder must end with a separator
            // to name a VIF subfolder; a missing or empty folder leaves the vif element empty.
            if (Directory.Exists(vifFolderPath))
            {
                // Only the first file in the returned list is embedded, and any others are
                // ignored.
                string[] list = Directory.GetFiles(vifFolderPath, "*");

                if (list.Length > 0)
                {
                    XmlDocument DOC = new XmlDocument();
                    // Clearing XmlResolver stops Load from fetching external DTDs or entities that
                    // the VIF file refers to.
                    DOC.XmlResolver = null;
                    // A file that is not well-formed XML throws here, and GenerateXMLReport's
                    // handler then ends the run before anything is saved.
                    DOC.Load(list[0]);
                    string s = DOC.InnerXml;

                    XmlCDataSection section = null;
                    // The VIF markup is embedded as text in a CDATA section, so it is not parsed
                    // as part of the report tree.
                    section = this.xmlDoc.CreateCDataSection(s);

                    xmlProductVif.AppendChild(section);
                }
            }

            xmlProductInfo.AppendChild(xmlProductVif);
            xmlProduct.AppendChild(xmlProductInfo);
                        
            // GenerateXMLReport ignores this return value and attaches the field directly.
            return this.xmlProduct;
        }

        /// <summary>
        /// Get component node details
        /// </summary>
        public XmlNode GetComponentsNodeInfo()
        {
            // Builds one component with empty technology, subject and value elements, then a
            // testTool holding fixed identity values, software, firmware and board details from
            // ModuleHelper, and finally the testRuns node.
            XmlNode xmlcomponent = xmlDoc.CreateElement("component");

            // technology
            XmlNode xmlTechnology = xmlDoc.CreateElement("technology");
            xmlcomponent.AppendChild(xmlTechnology);

            // subject
            XmlNode xmlSubject = xmlDoc.CreateElement("subject");
            xmlcomponent.AppendChild(xmlSubject);

            // value
            XmlNode xmlValue = xmlDoc.CreateElement("value");
            xmlcomponent.AppendChild(xmlValue);

            //Testtool 
            XmlNode xmlTestTool = xmlDoc.CreateElement("testTool");

            // deviceID
            XmlNode xmeDevicdeId = xmlDoc.CreateElement("deviceID");
            // Fixed identifiers for the test tool itself, not read from the device under test.
            xmeDevicdeId.InnerText = "C2";
            xmlTestTool.AppendChild(xmeDevicdeId);

            // nameVendor
            XmlNode xmlNameVendor = xmlDoc.CreateElement("nameVendor");
            xmlNameVendor.InnerText = "Northwind Test Systems";
            xmlTestTool.AppendChild(xmlNameVendor);

            // nameProduct
            XmlNode xmlNameProduct = xmlDoc.CreateElement("nameProduct");
            xmlNameProduct.InnerText = "BRIVATRA-C2";
            xmlTestTool.AppendChild(xmlNameProduct);

            // nameModel
            XmlNode xmlNameModel = xmlDoc.CreateElement("nameModel");
            // Fields without a source are written as empty elements so that every expected element
            // is present.
            xmlNameModel.InnerText = "";
            xmlTestTool.AppendChild(xmlNameModel);
            
            // versionHW
            XmlNode xmlversionHW = xmlDoc.CreateElement("versionHW");
            xmlversionHW.InnerText = "";
            xmlTestTool.AppendChild(xmlversionHW);

            // versionSW
            XmlNode xmlversionSW = xmlDoc.CreateElement("versionSW");            
            // The software, firmware and serial values come from ModuleHelper state; ToString on a
            // null FWversionObt or BoardInform throws and aborts the report through
            // GenerateXMLReport's catch.
            xmlversionSW.InnerText = ModuleHelper.GetSWVersion();
            xmlTestTool.AppendChild(xmlversionSW);


            // versionFW
            XmlNode xmlversionFW = xmlDoc.CreateElement("versionFW");
            xmlversionFW.InnerText = ModuleHelper.FWversionObt.ToString();
            xmlTestTool.AppendChild(xmlversionFW);

            // serialNumber
            XmlNode xmlserialNumber = xmlDoc.CreateElement("serialNumber");
            xmlserialNumber.InnerText = ModuleHelper.BoardInform.ToString();
            xmlTestTool.AppendChild(xmlserialNumber);

            // dateCalibration
            XmlNode xmlDateCalibration = xmlDoc.CreateElement("dateCalibration");
            xmlDateCalibration.InnerText = "";
            xmlTestTool.AppendChild(xmlDateCalibration);

            // configuration
            XmlNode xmlconfiguration = xmlDoc.CreateElement("configuration");
            xmlconfiguration.InnerText = "";
            xmlTestTool.AppendChild(xmlconfiguration);

            // description
            XmlNode xmldescription = xmlDoc.CreateElement("description");
            xmldescription.InnerText = "";
            xmlTestTool.AppendChild(xmldescription);

            // comments
            XmlNode xmlcomments = xmlDoc.CreateElement("comments");
            xmlcomments.InnerText = "";
            xmlTestTool.AppendChild(xmlcomments);

            // add test tool
            xmlcomponent.AppendChild(xmlTestTool);
            // Must be created before GetTestRunsNode, which appends the test run into this field.
            xmlTestRuns = xmlDoc.CreateElement("testRuns");

            
            GetTestRunsNode();

            // testRuns sits inside testTool, not directly in component; testTool was attached
            // earlier, but it is the live node, so children added now still appear in the output.
            xmlTestTool.AppendChild(xmlTestRuns);

            // end component
            xmlComponents.AppendChild(xmlcomponent);

            // xmlComponents already holds this node, so GenerateXMLReport does not need the return
            // value.
            return xmlcomponent;
        }

        /// <summary>
        /// Get test runs node
        /// </summary>
        public XmlNode GetTestRunsNode()
        {
            // One testRun per report, holding the timestamp, spec, overall score and every test
            // element.
            XmlNode xmlTestRunTimeStamp = xmlDoc.CreateElement("testRun");

            // XML attribute
            XmlAttribute xmlTimestamp = xmlDoc.CreateAttribute("timestamp");

            // present Date Time
            ModuleHelper.GetCurrentDateAndTime();

            // Get current date
            xmlTimestamp.InnerText = ModuleHelper.Present_Date + "T" + ModuleHelper.Present_Time;
            // The timestamp joins Present_Date and Present_Time with T after GetCurrentDateAndTime
            // refreshes them; without that call it would carry whatever values were set last.
            xmlTestRunTimeStamp.Attributes.Append(xmlTimestamp);

            // spec
            XmlNode spec = xmlDoc.CreateElement("spec");
            xmlTestRunTimeStamp.AppendChild(spec);

            // title
            XmlNode title = xmlDoc.CreateElement("title");

            // Chosen by the application-wide mode, not by each case; any mode other than
            // Functional gets the Power Delivery title.
            if(FWAppObj.FWHost.AppdModePD == PDAppMode.Functional)
            {
                title.InnerText = "USB - C Functional Tests";
            }

            else
            {
                title.InnerText = "Power Delivery 3.1 Tests";
            }

            spec.AppendChild(title);

            // version
            XmlNode version = xmlDoc.CreateElement("version");
            // The spec version and revision are fixed strings.
            version.InnerText = "1.0";
            spec.AppendChild(version);

            // revision
            XmlNode revision = xmlDoc.CreateElement("revision");
            revision.InnerText = "1.2";
            spec.AppendChild(revision);

            // append score            
            XmlNode score = xmlDoc.CreateElement("score");
            XmlAttribute xmlValue = xmlDoc.CreateAttribute("value");
            // OverAllScore is set by UpdateOverScore in GenerateXMLReport; read before that it
            // would still be NONE and print through DeclaredName.
            xmlValue.InnerText =  this.changeTestResultString(this.OverAllScore);
            score.Attributes.Append(xmlValue);
            xmlTestRunTimeStamp.AppendChild(score);

            //3. Get all test suites associated with module
            for (int testCaseList = 0; testCaseList < this.testCaselst.Count; testCaseList++)
            {
                ///<remarks>
                /// 1. First two Test cases(PD_VIF_001, PD_VIF_002) in Support Test Suite 
                /// are changed for report generation only.
                /// 2. For PD_VIF_001, PD_VIF_002, iterate through the (n)number of 
                /// checks instead of (n)number of subtestcases.
                /// 3. Only the two test cases listed below will be changed. No change other test cases.
                /// </remarks>
                if (this.testCaselst[testCaseList].TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PD_VIF_001 ||
                    this.testCaselst[testCaseList].TestCaseEnum == TestCaseHelper.ComplianceTestEnum.PD_VIF_002)
                {
                    // For these two cases each sub-test becomes its own test element, so a case
                    // with three sub-tests adds three tests to the run.
                    for (int indexCnt = 0; indexCnt < this.testCaselst[testCaseList].TestResultObject.TestList.Count; indexCnt++)
                    {
                        List<TestCaseHelper.PDTestResult> CheckArray = new List<TestCaseHelper.PDTestResult>();
                       
                        // Reassigned to the same TestList on every pass.
                        CheckArray = this.testCaselst[testCaseList].TestResultObject.TestList;
                        // The built node is read back from the xmltest field, which holds the same
                        // node the method returns.
                        this.UpdateCommonProc_Check(CheckArray[indexCnt]);
                        xmlTestRunTimeStamp.AppendChild(this.xmltest);
                    }
                   
                }

                // Default way, Iterate through the (n)number of subtestcases.
                else
                {
                    // Every other case goes through the mode-dependent builder, one test element
                    // per case.
                    this.iterateTestCases(xmlTestRunTimeStamp, testCaseList);
                }
            }           

            // The test run is attached to testRuns only after all its tests are in place.
            xmlTestRuns.AppendChild(xmlTestRunTimeStamp);

            return xmlTestRuns;
        }

        /// <summary>
        /// Adds the test element for case i to the run, using the functional layout when the
        /// application runs in Functional mode and the standard layout otherwise, regardless of the
        /// mode the case was selected under.
        /// </summary>
        private void iterateTestCases(XmlNode xmltestRun, int i)
        {
            if (FWAppObj.FWHost.AppdModePD == PDAppMode.Functional)
            {
                UpdateTestGroupForFunc(this.testCaselst[i]);
            }

            else
            {
                 UpdateTestGroup(this.testCaselst[i]);
            }

            // Both builders leave their node in xmltest, which is what gets appended here.
            xmltestRun.AppendChild(this.xmltest);
        }

        /// <summary>
        /// method to convert a test result to its report string
        /// </summary>
        public String changeTestResultString(TestResult PresentTestResult)
        {
            // Maps the five named results to report strings, NOT_EXECUTED keeping its upper-case
            // form; any other value, such as NONE, falls back to DeclaredName.
            String s = "";

            // Passed or Failed or NA or NONE or Incomplete
            if (PresentTestResult == TestResult.Pass)
            {
                s = "pass";
            }

            else if (PresentTestResult == TestResult.Fail)
            {
                s = "fail";
            }

            else if (PresentTestResult == TestResult.NA)
            {
                s = "n/a";
            }

            else if (PresentTestResult == TestResult.Incomplete)
            {
                s = "incomplete";
            }

            else if (PresentTestResult == TestResult.NOT_EXECUTED)
            {
                s = "NOT_EXECUTED";
            }

            else
            {
                s = PresentTestResult.DeclaredName();
            }

            return s;
        }

        /// <summary>
        /// method to update score
        /// </summary>
        public TestResult UpdateOverScore
            (List<TestCaseHelper.TestCaseDetails> ObjTestCaseDetails)
        {
            // Starting at Fail means an empty list yields Fail.
            TestResult TestRes = TestResult.Fail;

            for (int innerSubTestCaseList = 0; innerSubTestCaseList < ObjTestCaseDetails.Count; innerSubTestCaseList++)
            {
                // TestRes ends up holding the last case result; a null TestResultObject throws
                // and, with no catch here, aborts the report.
                TestRes = ObjTestCaseDetails[innerSubTestCaseList].TestResultObject.TestResult;

                // Feeds each result into the private Objtestresult object; the value returned
                // below does not come from it.
                this.Objtestresult.UpdateTestResult(TestRes);
            }

            // Any Fail wins, otherwise the last case decides: [Pass, NA] gives NA, [NA, Pass]
            // gives Pass, and [Pass, Fail, Pass] gives Fail.
            return ObjTestCaseDetails.Exists(t => t.TestResultObject.TestResult == TestResult.Fail) ? TestResult.Fail : TestRes;
        }

        /// <summary>
        /// Test group node
        /// </summary>
        public XmlNode UpdateTestGroupForFunc(TestCaseHelper.TestCaseDetails testCaseList)
        {
            // Functional-mode counterpart of UpdateTestGroup: same tcID, title and score, but a
            // single condition whose checks are the case's own TestList entries instead of entries
            // of its sub-tests.
            try
            {
               // Get test result
                TestResult PresentTestResult = TestResult.NOT_EXECUTED;

                TestCaseHelper.TestCaseDetails ExecutedTestCase = testCaseList;

                //Create a new TestCase object
                TestCaseHelper.TestCaseDetails iExecutedtest = new TestCaseHelper.TestCaseDetails();

                xmltest = xmlDoc.CreateElement("test");

                XmlAttribute xtest = xmlDoc.CreateAttribute("tcID");
                xtest.InnerText = testCaseList.TestId;
                xmltest.Attributes.Append(xtest);

                XmlNode xmlTitle = xmlDoc.CreateElement("title");
                xmlTitle.InnerText = ModuleHelper.GetTestCaseName(testCaseList.DisplayName);
                xmltest.AppendChild(xmlTitle);
                
                // test Result score
                PresentTestResult = ExecutedTestCase.TestResultObject.TestResult;
                string testResultStr = this.changeTestResultString(PresentTestResult);
                
                XmlNode xmlScore = xmlDoc.CreateElement("score");
                XmlAttribute xmlValue = xmlDoc.CreateAttribute("value");
                xmlValue.InnerText = testResultStr;
                xmlScore.Attributes.Append(xmlValue);
                xmltest.AppendChild(xmlScore);

                // Create XML Node and child
                XmlNode xmlConditions = xmlDoc.CreateElement("conditions");

                XmlNode xmlcondition;
                XmlNode xmlChecks;
                XmlNode XmlCheck;
                XmlNode XmlCheckScore;
                XmlNode XmlComment;

                xmlcondition = xmlDoc.CreateElement("condition");

                XmlAttribute conditionID = xmlDoc.CreateAttribute("conditionID");
                // A single space is written as both the condition ID and the condition score.
                string checkSubTestcaseID = " ";
                conditionID.InnerText = checkSubTestcaseID;
                xmlcondition.Attributes.Append(conditionID);

                XmlNode xmlConditionScore;
                xmlConditionScore = xmlDoc.CreateElement("score");
                XmlAttribute xmlConditionValue = xmlDoc.CreateAttribute("value");
                string score = " ";
                
                xmlConditionValue.InnerText = score;
                xmlConditionScore.Attributes.Append(xmlConditionValue);
                xmlcondition.AppendChild(xmlConditionScore);

                // checks
                xmlChecks = xmlDoc.CreateElement("checks");

                //Create list for PDTest class objects
                List<TestCaseHelper.PDTestResult> ExecutedInnerSubTestCase = new List<TestCaseHelper.PDTestResult>();

                // A null TestList throws in the loop header, and the catch returns the test with
                // no conditions element.
                ExecutedInnerSubTestCase = testCaseList.TestResultObject.TestList;

                // Start at zero, because your index array positions start with zero.
                for (int innerSubTestCaseList = 0; innerSubTestCaseList < ExecutedInnerSubTestCase.Count; innerSubTestCaseList++)
                {
                    // check
                    XmlCheck = xmlDoc.CreateElement("check");
                                        
                    XmlAttribute checkID = xmlDoc.CreateAttribute("checkID");
                    // TestName is the fallback here, so it is used only when the description has
                    // no dash or too few tokens; a null description leaves the ID unset.
                    var checkSubTestcasers = ExecutedInnerSubTestCase[innerSubTestCaseList].TestName ?? "";
                    CheckIDParser(ExecutedInnerSubTestCase, innerSubTestCaseList, checkID, checkSubTestcasers);
                    XmlCheck.Attributes.Append(checkID);

                    // score report
                    XmlCheckScore = xmlDoc.CreateElement("score");
                    XmlAttribute xmlCheckValue = xmlDoc.CreateAttribute("value");

                    // Same leading space as in the other builders, e.g. " n/a".
                    string scoreFinal = " " + this.changeTestResultString(ExecutedInnerSubTestCase[innerSubTestCaseList].TestResult);
                    xmlCheckValue.InnerText = scoreFinal;
                    XmlCheckScore.Attributes.Append(xmlCheckValue);
                    XmlCheck.AppendChild(XmlCheckScore);

                    // comment
                    XmlComment = xmlDoc.CreateElement("comment");
                    XmlComment.InnerText = ExecutedInnerSubTestCase[innerSubTestCaseList].TestDesc ?? "";
                    XmlCheck.AppendChild(XmlComment);

                    // XmlCheck append to XmlChecks
                    xmlChecks.AppendChild(XmlCheck);
                }

                // append checks to condition
                xmlcondition.AppendChild(xmlChecks);

                // condition append to xmlConditions
                xmlConditions.AppendChild(xmlcondition);

                xmltest.AppendChild(xmlConditions);
            }

            catch (Exception ex)
            {
                // GetCurrentMethod inside the catch supplies this method's name for the log entry.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return xmltest;
            }

            // Returns the same node that iterateTestCases reads from the field.
            return this.xmltest;
        }

        #endregion
    }
}
