/*
 * Writes a USB-PD compliance test report as an indented XML file, named from the given folder and
 * time stamp, but only when the XML option flag is set. It reads DUT and test details from the
 * host property bag, writing "NA" for blank values, then records software, controller and load
 * firmware versions, the noise calibration outcome and the signal source. Next comes a results
 * summary: one node per executed test for the all-in-one device type, otherwise one node per
 * compliance test group from ModuleHelper.ComplTestGrpList. A flat list of every executed test
 * follows. The output depends on state set earlier, namely ModuleHelper.TestCaseList with its
 * IsExecuted flags and results, and the m_ selection fields; exceptions are logged through HostRef
 * and not thrown.
 */
using Flir.Atlas.Image;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;
using CalibLibrary;
using SelvaDex;
namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Function to Generate XML Reports
        /// </summary>
        public void GenerateXML_Report(string timeStamp, string folderLocation)
        {
            // Every step, including creating the file, sits inside this try. Any exception ends
            // the report at that point and is passed to the debug logger at the bottom instead of
            // reaching the caller.
            try
            {
                int totalCount = 0;
                // The path is the folder, a backslash, a fixed prefix, the time stamp and ".XML".
                // For folder "C:\Reports" and time stamp "T1" it is
                // "C:\Reports\BRIVATRA_PD_Report_T1.XML". The same time stamp text is later
                // written as the Date element, so it must only hold characters valid in a file
                // name.
                string filePath_1 = folderLocation + "\\BRIVATRA_PD_Report_" + timeStamp + ".XML";
                // Nothing is written unless XML output was selected; with the flag off, the method
                // only builds the path.
                if (m_SelectXML == true)
                {
                    string strManufacturer;
                    string strModelNumber;
                    string strSerialno;
                    string strtestlab;
                    string strengneer;
                    string strRemarks;
                  
                   
                    // Indent puts each element on its own line, which keeps the report readable
                    // but does not change its content.
                    XmlWriterSettings xmlwriterSettings = new XmlWriterSettings();
                    xmlwriterSettings.Indent = true;
                    // XmlWriter.Create with a path creates the file and replaces any file already
                    // there. It throws if the folder does not exist, and the outer catch then logs
                    // that failure.
                    XmlWriter writer = XmlWriter.Create(filePath_1, xmlwriterSettings);

                    //write the root node
                    writer.WriteStartDocument();
                    // The comment node is written before the root element, so it sits at document
                    // level above the report root.
                    writer.WriteComment("BRIVATRA USB-PD Compliance Testing Software");
                    // Every later section is written inside this root element; WriteEndDocument at
                    // the end closes it along with any element still open.
                    writer.WriteStartElement("USB-PD_Compliance_Test_Report");

                    //write the Sub node
                    writer.WriteStartElement("DUT_Information");

                    // Each DUT and test field follows one pattern: a null or empty property bag
                    // value becomes "NA", otherwise angle brackets are replaced by spaces, so
                    // "A<B>" is written as "A B ". The property bag is read twice per field, once
                    // for the test and once for the value.
                    if (string.IsNullOrEmpty(HostRef.PropertyBag.GetValue(PropertyItem.ManufacturerName.DeclaredName())))
                        strManufacturer = "NA";
                    else
                    {
                        strManufacturer = HostRef.PropertyBag.GetValue(PropertyItem.ManufacturerName.DeclaredName()).ToString();
                        strManufacturer = strManufacturer.Replace('<', ' ').Replace('>', ' ');

                    }

                    // Each field is a leaf element inside DUT_Information. Every Start/End pair
                    // must stay balanced, because the writer nests elements purely by call order.
                    writer.WriteStartElement("Manufacturer");
                    writer.WriteString(strManufacturer);
                    writer.WriteEndElement();

                    if (string.IsNullOrEmpty(HostRef.PropertyBag.GetValue(PropertyItem.ModelNumber.DeclaredName())))
                        strModelNumber = "NA";
                    else
                    { 
                        strModelNumber = HostRef.PropertyBag.GetValue(PropertyItem.ModelNumber.DeclaredName()).ToString();
                        strModelNumber = strModelNumber.Replace('<', ' ').Replace('>', ' ');
                    }

                    writer.WriteStartElement("Model_Number");
                    writer.WriteString(strModelNumber);
                    writer.WriteEndElement();
                    if (string.IsNullOrEmpty(HostRef.PropertyBag.GetValue(PropertyItem.SerialNumber.DeclaredName())))
                        strSerialno = "NA";
                    else
                    { 
                        strSerialno = HostRef.PropertyBag.GetValue(PropertyItem.SerialNumber.DeclaredName()).ToString();
                        strSerialno = strSerialno.Replace('<', ' ').Replace('>', ' ');
                    }

                    writer.WriteStartElement("Serial_No");
                    writer.WriteString(strSerialno);
                    writer.WriteEndElement();
                    // The first WriteEndElement closes Serial_No; this second one ends the
                    // DUT_Information section.
                    writer.WriteEndElement();

                    //write the Sub node
                    writer.WriteStartElement("Test_Information");
                    // The test lab, engineer and remarks fields use the same NA and angle bracket
                    // rule as the DUT fields above.
                    if (string.IsNullOrEmpty(HostRef.PropertyBag.GetValue(PropertyItem.ReportInputTestLab.DeclaredName())))
                        strtestlab = "NA";
                    else
                    { 
                        strtestlab = HostRef.PropertyBag.GetValue(PropertyItem.ReportInputTestLab.DeclaredName()).ToString();
                        strtestlab = strtestlab.Replace('<', ' ').Replace('>', ' ');
                    }

                    writer.WriteStartElement("Test_Lab");
                    writer.WriteString(strtestlab);
                    writer.WriteEndElement();
                    if (string.IsNullOrEmpty(HostRef.PropertyBag.GetValue(PropertyItem.ReportInputTestEngineer.DeclaredName())))
                        strengneer = "NA";
                    else
                    { 
                        strengneer = HostRef.PropertyBag.GetValue(PropertyItem.ReportInputTestEngineer.DeclaredName()).ToString();
                        strengneer = strengneer.Replace('<', ' ').Replace('>', ' ');
                    }

                    writer.WriteStartElement("Test_Engineer");
                    writer.WriteString(strengneer);
                    writer.WriteEndElement();

                    if (string.IsNullOrEmpty(HostRef.PropertyBag.GetValue(PropertyItem.ReportInputRemarks.DeclaredName())))
                        strRemarks = "NA";
                    else
                    { 
                        strRemarks = HostRef.PropertyBag.GetValue(PropertyItem.ReportInputRemarks.DeclaredName()).ToString();
                        strRemarks = strRemarks.Replace('<', ' ').Replace('>', ' ');
                    }

                    writer.WriteStartElement("Remarks");
                    writer.WriteString(strRemarks);
                    writer.WriteEndElement();
                    // The Date element carries the caller's time stamp text unchanged, the same
                    // value that names the file.
                    string Date = timeStamp;
                    writer.WriteStartElement("Date");
                    writer.WriteString(Date);
                    writer.WriteEndElement();
                    // Closes Test_Information after Test_Lab, Test_Engineer, Remarks and Date.
                    writer.WriteEndElement();

                    //write the Sub node
                    writer.WriteStartElement("Controller_and_Instrument_Information");

                    //Test_Node for Unit Info.
                    writer.WriteStartElement("TEST_NODE");
                    writer.WriteStartElement("BRIVATRA_USB-PD_Software_Version");
                    // The version values are written through ToString without the NA substitution
                    // used for property bag fields, so they appear exactly as the controller and
                    // helper report them.
                    writer.WriteString(HostRef.AppVersion.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("BRIVATRA_USB-PD_Firmware_Version");
                    writer.WriteString(PD_Controller.FwVersion.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("Eload_Firmware_Version");
                    writer.WriteString(ModuleHelper.EloadFWVersion);
                    writer.WriteEndElement();
                    //****Start 12-03-2020 Noise calib & Rx volt value added in report*****//

                    writer.WriteStartElement("RX_voltage_Value");
                    // The format "#0.####" keeps at least one integer digit and at most four
                    // decimals, without trailing zeros: 1.23456 becomes "1.2346", 0.5 becomes
                    // "0.5" and 3 becomes "3". ToString without a culture uses the current
                    // culture's decimal separator.
                    writer.WriteString(ModuleHelper.NOISE_REF_VOLT.ToString("#0.####"));
                    writer.WriteEndElement();

                    // The value starts at FAIL, so any TestResult value other than the two
                    // accepted below is reported as FAIL.
                    string isnoisecal = "FAIL";

                    //A Noise Calibration result of CalibrationPassWithWarning also counts as PASS
                    if (ModuleHelper.IsNoiseCalibarted == TestResult.PASS || ModuleHelper.IsNoiseCalibarted == TestResult.CalibrationPassWithWarning)
                    {
                        isnoisecal = "PASS";
                    }

                    writer.WriteStartElement("Noise_RX_Calibration");
                    writer.WriteString(isnoisecal);
                    writer.WriteEndElement();
                    //****End 12-03-2020 Noise calib & Rx volt value added in report*****//
                    writer.WriteStartElement("Instrument_Info");
                    writer.WriteEndElement();
                    writer.WriteStartElement("Load_Information");
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    //write the Sub node
                    string signalSource = HostRef.PropertyBag.GetValue(PropertyItem.SourceType.DeclaredName());
                    string signal = "Signal Source";
                    // The source type decides both the name of the next element and which property
                    // supplies its text. OFFLINE gives Signal_Source_Filename with the waveform
                    // file name; any other value gives Signal_Source_Channel_Number with the
                    // external source setting. The comparison uses the enum's ToString name, so
                    // the stored property must hold exactly that text.
                    if (signalSource.ToString() == SourceType.OFFLINE.ToString())
                    {
                        signal = "Signal_Source_Filename";
                        // strtestlab is reused here to hold the source detail. Its Test_Lab value
                        // was already written, so the earlier section is unaffected.
                        strtestlab = HostRef.PropertyBag.GetValue(PropertyItem.WaveForm_FileName.DeclaredName());
                    }
                    else
                    {
                        signal = "Signal_Source_Channel_Number";
                        strtestlab = HostRef.PropertyBag.GetValue(PropertyItem.GenericExternalUsbPdSource.DeclaredName());
                    }

                    //Test_Node for Environment Info.
                    writer.WriteStartElement("Environment_Information");
                    writer.WriteStartElement("Tester");
                    writer.WriteString("BRIVATRA USB-PD Compliance Testing Software");
                    writer.WriteEndElement();
                    writer.WriteStartElement("Signal_Source");
                    writer.WriteString(signalSource);
                    writer.WriteEndElement();
                    
                    // The element name is whichever of the two names was chosen above; the raw
                    // source type string has already been written under Signal_Source.
                    writer.WriteStartElement(signal);
                    writer.WriteString(strtestlab);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    //write selected Test Restul
                    IResultsTable restable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                    IResultsTable restable1 = HostRef.ResultsKeeper.GetTable(m_PacketListTable);

                    // Each row count is read only when its selection flag is set and its table was
                    // found by name; otherwise it stays 0. GetTotalRows is cast to int before it
                    // is added to the total.
                    int iPktListRowCount = 0;
                    int iTestResultRowCount = 0;
                    if (m_SelectPacketList == true)
                    {
                        if (restable1 != null)
                        {
                            iPktListRowCount = (int)(restable1.GetTotalRows());
                            totalCount = totalCount + iPktListRowCount;
                        }
                    }
                    if (m_SelectTestResults == true)
                    {
                        if (restable != null)
                        {
                            iTestResultRowCount = (int)(restable.GetTotalRows());
                            totalCount = totalCount + iTestResultRowCount;
                        }
                    }

                    // Executed tests are collected in TestCaseList order. This list drives both
                    // the summary and the Compliance_Test_Result section, so both show tests in
                    // the same order.
                    List<TestCaseDetails> executedTestGrpList = new List<TestCaseDetails>();

                    int deviceValue = 5;
                    int.TryParse(HostRef.PropertyBag.GetValue(PropertyItem.DeviceType.DeclaredName()), out deviceValue);

                    // The parsed integer is cast to USBPDDeviceType. The cast accepts any integer,
                    // so a value that matches no enum member simply fails the ALLIN_ONE test below
                    // and takes the group path.
                    USBPDDeviceType _type = (USBPDDeviceType)deviceValue;

                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        // IsExecuted is the only filter, so tests that ran with any result, FAIL
                        // included, are kept.
                        if (ModuleHelper.TestCaseList[i].IsExecuted)
                            executedTestGrpList.Add(ModuleHelper.TestCaseList[i]);
                    }

                    if (true)
                    {
                        writer.WriteStartElement("USB-IF_High_Level_Mapping_Summary");

                        int excludedRows = 0;
                        int totRows = 0;

                        // For ALLIN_ONE there is one TEST_NODE per executed test. Sl_No counts
                        // from 1, Test_Category holds the TestId, Test_Group_Descriptions the
                        // display name and Test_Results the result name. With no executed tests,
                        // the summary element is written empty.
                        if (_type == USBPDDeviceType.ALLIN_ONE)
                        {
                            int slno = 1;
                            for (int i = 0; i < executedTestGrpList.Count; i++)
                            {
                                writer.WriteStartElement("TEST_NODE");

                                // The four values are gathered into a list first and then written
                                // by index 0 to 3, so the order of the Add calls must match the
                                // element order below.
                                List<string> inputcontents = new List<string>();
                                inputcontents.Add(slno.ToString());
                                inputcontents.Add(executedTestGrpList[i].TestId);
                                inputcontents.Add(executedTestGrpList[i].DisplayName);
                                // The result is written through DeclaredName, the same conversion
                                // used for group results and for the Compliance_Test_Result
                                // section, so one result reads the same in each.
                                inputcontents.Add(executedTestGrpList[i].TestResultObject.TestResult.DeclaredName());

                                writer.WriteStartElement("Sl_No");
                                writer.WriteString(inputcontents[0]);
                                writer.WriteEndElement();
                                writer.WriteStartElement("Test_Category");
                                writer.WriteString(inputcontents[1]);
                                writer.WriteEndElement();
                                writer.WriteStartElement("Test_Group_Descriptions");
                                writer.WriteString(inputcontents[2]);
                                writer.WriteEndElement();
                                writer.WriteStartElement("Test_Results");
                                writer.WriteString(inputcontents[3]);
                                writer.WriteEndElement();

                                writer.WriteEndElement();
                                slno++;
                            }
                        }
                        else
                        {
                            // The first four entries of ComplTestGrpList are skipped: j starts at
                            // 4 and walks to the end. With 10 groups, totalJCount is 6 and j runs
                            // from 4 to 9. With four or fewer groups, totalJCount is zero or
                            // negative and no group node is written.
                            excludedRows = 4;
                            totRows = ModuleHelper.ComplTestGrpList.Count;

                            int slno = 1;
                            int j = excludedRows;

                            int totalJCount = totRows - excludedRows;

                            for (int recordCount = 0; recordCount < totalJCount; recordCount++)
                            {
                                List<string> inputcontents = new List<string>();
                                string m_slno = slno.ToString();
                                // In this path Test_Category receives the group's display name and
                                // Test_Group_Descriptions its TestNameDesc, unlike the ALLIN_ONE
                                // path, which puts the TestId there.
                                string m_testGrpDisplayName = ModuleHelper.ComplTestGrpList[j].TestgrpDisplayName;
                                string m_TestNameDesc = ModuleHelper.ComplTestGrpList[j].TestNameDesc;
                                // An empty result marks a group none of whose tests ran. It stays
                                // empty through both passes, and the group is left out of the
                                // summary.
                                string m_TestGrpResults = "";

                                // First pass: a group is marked PASS as soon as any of its tests
                                // matches an executed test by TestCaseEnum. The break leaves only
                                // the inner loop, so the outer loop keeps scanning, but it can
                                // only set PASS again.
                                if (ModuleHelper.ComplTestGrpList[j].TestList.Count != 0)
                                {
                                    for (int i = 0; i < ModuleHelper.ComplTestGrpList[j].TestList.Count; i++)
                                    {// Start With Pass for an executed group

                                        for (int k = 0; k < executedTestGrpList.Count; k++)
                                        {
                                            if (ModuleHelper.ComplTestGrpList[j].TestList[i].TestCaseEnum == executedTestGrpList[k].TestCaseEnum)
                                            {
                                                m_TestGrpResults = TestResult.PASS.DeclaredName();
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Second pass, only for groups marked PASS: each test in the group
                                // that ran with FAIL or CalibrationFailWithWarning overwrites the
                                // group result with that result's name. The break leaves only the
                                // inner loop, so the last such test in TestList order wins. If
                                // test 1 ended FAIL and test 3 CalibrationFailWithWarning, the
                                // group shows CalibrationFailWithWarning; any other result leaves
                                // PASS in place.
                                if (m_TestGrpResults != "")
                                {
                                    for (int i = 0; i < ModuleHelper.ComplTestGrpList[j].TestList.Count; i++)
                                    { // If one of its tests has failed

                                        for (int k = 0; k < executedTestGrpList.Count; k++)
                                        {
                                            if (ModuleHelper.ComplTestGrpList[j].TestList[i].TestCaseEnum == executedTestGrpList[k].TestCaseEnum)
                                            {
                                                if (executedTestGrpList[k].TestResultObject.TestResult == TestResult.FAIL || executedTestGrpList[k].TestResultObject.TestResult == TestResult.CalibrationFailWithWarning)
                                                {
                                                    m_TestGrpResults = executedTestGrpList[k].TestResultObject.TestResult.DeclaredName();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Only groups with a result get a node, and slno grows only inside
                                // this block, so Sl_No has no gaps. If the group at j=5 ran none
                                // of its tests, the groups at j=4 and j=6 get numbers 1 and 2.
                                if (m_TestGrpResults != "")
                                {
                                    writer.WriteStartElement("TEST_NODE");
                                    inputcontents.Add(m_slno);
                                    inputcontents.Add(m_testGrpDisplayName);
                                    inputcontents.Add(m_TestNameDesc);
                                    inputcontents.Add(m_TestGrpResults);

                                    writer.WriteStartElement("Sl_No");
                                    writer.WriteString(inputcontents[0]);
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Test_Category");
                                    writer.WriteString(inputcontents[1]);
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Test_Group_Descriptions");
                                    writer.WriteString(inputcontents[2]);
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Test_Results");
                                    writer.WriteString(inputcontents[3]);
                                    writer.WriteEndElement();
                                    slno++;
                                    writer.WriteEndElement();
                                }
                                // j advances whether or not a node was written, so it always
                                // equals recordCount plus four and walks every remaining group
                                // exactly once.
                                j = j + 1;
                            }
                        }
                        writer.WriteEndElement();
                    }
                    // This section lists every executed test regardless of device type, numbered
                    // i+1 in TestCaseList order, with TestId, display name and result name. For
                    // ALLIN_ONE it repeats the summary data under different element names.
                    writer.WriteStartElement("Compliance_Test_Result");
                    for (int i = 0; i < executedTestGrpList.Count; i++)
                    {
                        TestCaseDetails executedRow = executedTestGrpList[i];

                        writer.WriteStartElement("TEST_NODE");
                        writer.WriteStartElement("Sl_No");
                        writer.WriteString((i + 1).ToString());
                        writer.WriteEndElement();
                        writer.WriteStartElement("Test_ID");
                        writer.WriteString(executedRow.TestId);
                        writer.WriteEndElement();
                        writer.WriteStartElement("Test_Name");
                        writer.WriteString(executedRow.DisplayName);
                        writer.WriteEndElement();
                        writer.WriteStartElement("Test_Result");
                        writer.WriteString(executedRow.TestResultObject.TestResult.DeclaredName());
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    m_SelectTestResults = false;
                    if (m_SelectTestResults == true)
                    {
                        //write the Sub node
                        writer.WriteStartElement("Consolidated_Test_Result");
                        for (int i = 0; i < iTestResultRowCount; i++)
                        {
                            ArrayList row = restable.GetTableRow(i);
                            writer.WriteStartElement("Test_Result");
                            writer.WriteStartElement("Sl_No");
                            writer.WriteString((i + 1).ToString());
                            writer.WriteEndElement();
                            writer.WriteStartElement("Test_Name");
                            writer.WriteString(row[2].ToString());
                            writer.WriteEndElement();
                            writer.WriteStartElement("Test_Result");
                            writer.WriteString(row[3].ToString());
                            writer.WriteEndElement();
                            string test_limit = row[4].ToString();
                            if (test_limit.Contains("< X <"))
                            {
                                test_limit = test_limit.Replace("< X <", "-");
                            }
                            else
                            {
                                if (test_limit.Contains("<"))
                                    test_limit = test_limit.Replace("<", "lesser than");
                                if (test_limit.Contains(">"))
                                    test_limit = test_limit.Replace(">", "greater than");
                            }
                            writer.WriteStartElement("Test_Limit");
                            writer.WriteString(test_limit);
                            writer.WriteEndElement();
                            writer.WriteStartElement("Average_Value");
                            writer.WriteString(row[5].ToString());
                            writer.WriteEndElement();
                            writer.WriteStartElement("Minimum_Value");
                            writer.WriteString(row[6].ToString());
                            writer.WriteEndElement();
                            writer.WriteStartElement("Maximum_Value");
                            writer.WriteString(row[7].ToString());
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    //write the Sub node
                    m_IsPacketSelected = false;
                    if (m_IsPacketSelected == true)
                    {
                        string strPacketText = "";
                        if (m_iSelectedPktIndex < iPktListRowCount)
                        {
                            ArrayList row = restable1.GetTableRow(m_iSelectedPktIndex);
                            strPacketText = (m_iSelectedPktIndex + 1).ToString() + ". ";
                            strPacketText = strPacketText + row[2].ToString();
                            writer.WriteStartElement("Selected_Packet_Test_Result");
                            writer.WriteStartElement("Selected_Packet");
                            writer.WriteString(strPacketText);
                            writer.WriteEndElement();
                            ReportTable table = GetSelectedPacketTestInfo(m_iSelectedPktIndex, strPacketText);
                            if (table != null)
                            {
                                for (int i = 0; i < table.TableData.Count; i++)
                                {
                                    List<string> str = table.TableData[i];
                                    writer.WriteStartElement("Test_Result");
                                    writer.WriteStartElement("Sl_No");
                                    writer.WriteString(str[0].ToString());
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Test_Name");
                                    writer.WriteString(str[1].ToString());
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Test_Result");
                                    writer.WriteString(str[2].ToString());
                                    writer.WriteEndElement();
                                    string test_limit1 = str[3].ToString();
                                    if (test_limit1.Contains("< X <"))
                                    {
                                        test_limit1 = test_limit1.Replace("< X <", "-");
                                    }
                                    else
                                    {
                                        if (test_limit1.Contains("<"))
                                            test_limit1 = test_limit1.Replace("<", "lesser than");
                                        if (test_limit1.Contains(">"))
                                            test_limit1 = test_limit1.Replace(">", "greater than");
                                    }
                                    writer.WriteStartElement("Test_Limit");
                                    writer.WriteString(test_limit1);
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Average_Value");
                                    writer.WriteString(str[4].ToString());
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Minimum_Value");
                                    writer.WriteString(str[5].ToString());
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("Maximum_Value");
                                    writer.WriteString(str[6].ToString());
                                    writer.WriteEndElement();
                                    writer.WriteEndElement();
                                }
                            }
                            writer.WriteEndElement();
                        }
                    }


                    writer.WriteEndElement();
                    // WriteEndDocument closes every element still open and ends the document.
                    writer.WriteEndDocument();
                    // Close flushes the buffered XML and releases the file. If it is not reached,
                    // the file on disk may be incomplete and stay locked.
                    writer.Close();
                }
                if (File.Exists(filePath_1))
                {
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : BtnGenerate_Click() -> ", ex);
                    }
                }
            }
            catch (Exception EX)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateCSV_Report() - ", EX);
            }
        }
    }
}
