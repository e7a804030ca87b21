using AppFrameWork;
using SelvaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TestCaseHelper;

#region BRIVATRA_Report_Module Class

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        #region Public Methods

        // Makes the CSV report file.
        public void GenerateCSV_Report(String timeStamp, String folderLocation)
        {
            // Any exception in the report body is caught at the end of the method and logged, not
            // rethrown. The method returns void, so the caller cannot tell a partial report from a
            // complete one. Because the writer sits in a using block, whatever was written before
            // the failure is still flushed to disk.
            try
            {
                // The whole report, including the TestResultsSummary file, is produced only when
                // m_SelectCSV is set. Otherwise the method does nothing and mFileName keeps its
                // earlier value.
                if (m_SelectCSV)
                {
                    // The three sanitised fields are used only to build the summary file name
                    // further down. The DUT lines in the report print the ModuleHelper values,
                    // which are not passed through RemoveSpecialCharacters here. The fields are
                    // overwritten in place, so a later call sanitises text that has already been
                    // sanitised.
                    StrManufactureTxt = ModuleHelper.RemoveSpecialCharacters(StrManufactureTxt);
                    StrModalNoTxt = ModuleHelper.RemoveSpecialCharacters(StrModalNoTxt);
                    StrSerialNoTxt = ModuleHelper.RemoveSpecialCharacters(StrSerialNoTxt);

                    // The report name is built from the currentTimeStamp field, not from the
                    // timeStamp parameter; the parameter only appears in the Report Generated
                    // line.
                    String filename = folderLocation + "\\" + "GR_USB_PD_Report_" + currentTimeStamp + ".csv";

                    mFileName = filename;

                    // Append is false, so an existing report with the same name is replaced rather
                    // than extended. The summary file below is written in the same code page.
                    using (StreamWriter streamWriter = new StreamWriter(filename, false, Encoding.GetEncoding("windows-1250")))
                    {
                        PropertyBag propertyBag = HostRef.PropertyBag;

                        // Insert DUT information
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("DUT Information");
                        streamWriter.WriteLine("Manufacturer: ," + ModuleHelper.Manufacturer);
                        streamWriter.WriteLine("Model Number: ," + ModuleHelper.ModelNumber);
                        streamWriter.WriteLine("Serial Number: ," + ModuleHelper.RG_SerialNumber);
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("Test Information");
                        streamWriter.WriteLine("Test Lab: ," + ModuleHelper.TestLab);
                        // The Operator and Report Generated labels come from DeclaredName and are
                        // joined with ", ", so their values carry a leading space, unlike the
                        // "Label: ," lines above.
                        streamWriter.WriteLine(CommonReportEnums.Operator_name.DeclaredName() + ", " + ModuleHelper.TestEngineer);
                        streamWriter.WriteLine("Remarks: ," + ModuleHelper.Remarks);
                        streamWriter.WriteLine(CommonReportEnums.ReportGenerated.DeclaredName() + ", " + timeStamp);
                        streamWriter.WriteLine("");

                        // Insert Controller and Instrument Information
                        streamWriter.WriteLine("Controller and Instrument Information");

                        // Each row of PropertyListAfterTestRun is printed as its column 1 and
                        // column 2, forming a name,value pair; column 0 is not written. If the
                        // table is missing, the section is skipped but its heading stays.
                        propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                        if (propTable != null)
                        {
                            long rowCount = propTable.GetTotalRows();

                            ArrayList row = new ArrayList();
                            for (int i = 0; i < rowCount; i++)
                            {
                                row = propTable.GetTableRow(i);

                                // Null rows are skipped without a placeholder line, so the printed
                                // rows can be fewer than rowCount.
                                if (row != null)
                                    streamWriter.WriteLine(row[1].ToString() + "," + row[2].ToString());
                            }
                        }

                        IResultsTable testResultTable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                        IResultsTable packetListTable = HostRef.ResultsKeeper.GetTable(m_PacketListTable);

                        // These counts stay 0 unless the matching option is on and the table
                        // exists. The consolidated, selected-packet and packet-list loops later
                        // are bounded by them, so a zero count writes no rows. They are read only
                        // here, before the mode loop.
                        int packetTableRows = 0;
                        int testResultTableRows = 0;

                        if (m_SelectPacketList)
                        {
                            if (packetListTable != null)
                            {
                                packetTableRows = (int)packetListTable.GetTotalRows();
                            }
                        }

                        if (m_SelectTestResults)
                        {
                            if (testResultTable != null)
                            {
                                testResultTableRows = (int)testResultTable.GetTotalRows();
                            }
                        }

                        streamWriter.WriteLine("");

                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("Product Capabilities:");

                        // Each capability row becomes three cells: parameter name, its value from
                        // the VI file, and the product capability value. Unlike the sections
                        // below, this heading is written even when the list is null or empty.
                        List<PD_ReportDataRowInfo> productCapList = UpdateDeviceinfo_NewFromList_StaticElement();
                        if (productCapList != null)
                        {
                            for (int i = 0; i < productCapList.Count; i++)
                            {
                                streamWriter.WriteLine(productCapList[i].strParamName + "," + productCapList[i].strParamVIfile + "," + productCapList[i].strParamProdCap);
                            }
                        }
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("Power Capabilities :");
                        List<PD_ReportDataRowInfo> srcPDOList = SourcePDO_UpdateDeviceinfo_NewFromList();
                        // The Source, Sink and SVID sections get their sub-heading only when their
                        // list has at least one row. A null or empty list leaves nothing under
                        // Power Capabilities for that kind.
                        if (srcPDOList != null)
                        {
                            if (srcPDOList.Count > 0)
                            {
                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("Source Capabilities");
                                for (int i = 0; i < srcPDOList.Count; i++)
                                {
                                    streamWriter.WriteLine(srcPDOList[i].strParamName + "," + srcPDOList[i].strParamVIfile + "," + srcPDOList[i].strParamProdCap);
                                }
                            }
                        }
                        List<PD_ReportDataRowInfo> sinkPDOList = SinkPDO_UpdateDeviceinfo_NewFromList();
                        if (sinkPDOList != null)
                        {
                            if (sinkPDOList.Count > 0)
                            {
                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("Sink Capabilities");
                                for (int j = 0; j < sinkPDOList.Count; j++)
                                {
                                    streamWriter.WriteLine(sinkPDOList[j].strParamName + "," + sinkPDOList[j].strParamVIfile + "," + sinkPDOList[j].strParamProdCap);
                                }
                            }
                        }

                        List<PD_ReportDataRowInfo> svidList = SIVD_PDO_UpdateDeviceinfo_NewFromList();
                        if (svidList != null)
                        {
                            if (svidList.Count > 0)
                            {
                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("SVID");
                                for (int j = 0; j < svidList.Count; j++)
                                {
                                    streamWriter.WriteLine(svidList[j].strParamName + "," + svidList[j].strParamVIfile + "," + svidList[j].strParamProdCap);
                                }
                            }
                        }
                        USBPDDeviceType deviceType = ModuleHelper.DUTType;

                        List<TestCaseDetails> testCaseReportLst = new List<TestCaseDetails>();
                        bool appendSummary = false;

                        // One pass runs for each mode key of AllMoiTestList, in the order its Keys
                        // yield them. Each pass copies that mode's tests into a fresh list, so
                        // every section below works on the current mode alone.
                        foreach (PDAppMode itr in ModuleHelper.AllMoiTestList.Keys)
                        {
                            List<TestCaseDetails> customeTestCaseList = new List<TestCaseDetails>();
                            testCaseReportLst = ModuleHelper.AllMoiTestList[itr];
                            for (int i = 0; i < testCaseReportLst.Count; i++)
                            {
                                customeTestCaseList.Add(testCaseReportLst[i]);
                            }

                            // Only PDCompliance has a high-level mapping section; every other mode
                            // goes straight to the result summary.
                            switch (itr)
                            {
                                case PDAppMode.PDCompliance:
                                    {
                                        streamWriter.WriteLine("");
                                        streamWriter.WriteLine("");
                                        streamWriter.WriteLine("USB-IF High Level Mapping Summary:");
                                        streamWriter.WriteLine("");
                                        streamWriter.WriteLine("");

                                        streamWriter.WriteLine("Sl No, Test Category, Test Group Description,Test Result");

                                        int prevTestGrpIndx = 0;
                                        int lastTestGrpIndx = 0;

                                        // For a host-with-cable DUT the mapping lists each test of
                                        // the mode on its own row, numbered from 1, instead of
                                        // grouping tests.
                                        if (deviceType == USBPDDeviceType.HOSTWITHCABLE)
                                        {
                                            int serialnumber = 1;

                                            for (int i = 0; i < customeTestCaseList.Count; i++)
                                            {
                                                List<string> listComTestReportLst = new List<string>();
                                                listComTestReportLst.Add(serialnumber.ToString());
                                                listComTestReportLst.Add(customeTestCaseList[i].TestId);
                                                listComTestReportLst.Add(customeTestCaseList[i].DisplayName);
                                                listComTestReportLst.Add(customeTestCaseList[i].TestResultObject.TestResult.DeclaredName());
                                                streamWriter.WriteLine(listComTestReportLst[0] + "," + listComTestReportLst[1] + "," + listComTestReportLst[2] + "," + listComTestReportLst[3]);

                                                serialnumber++;
                                            }
                                        }
                                        else
                                        {
                                            prevTestGrpIndx = 4; // For BISTTestGroup, as BIST2 should not be shown as part of the report.
                                            lastTestGrpIndx = ModuleHelper.ComplTestGrpList.Count;

                                            int serialnumber = 1;
                                            int i = prevTestGrpIndx;
                                            // The loop runs Count - 4 times, with i going from 4
                                            // up to Count - 1, and with four or fewer groups it
                                            // writes nothing. Example: 7 groups give 3 passes,
                                            // over indexes 4, 5 and 6.
                                            for (int comTstGrpItr = lastTestGrpIndx - prevTestGrpIndx; comTstGrpItr > 0; comTstGrpItr--)
                                            {
                                                List<string> listComTestReportLst = new List<string>();

                                                string strserialNo = serialnumber.ToString();
                                                string strTestGrpDisplayName = ModuleHelper.ComplTestGrpList[i].TestgrpDisplayName;
                                                string strTestGrpDisplayDescription = ModuleHelper.ComplTestGrpList[i].TestNameDesc;
                                                // strTestResult stays empty when none of the group's
                                                // tests are in this mode's list, and an empty result
                                                // suppresses the group's row below. The first pass
                                                // only marks the group as present by setting NA.
                                                string strTestResult = "";

                                                if (ModuleHelper.ComplTestGrpList[i].TestList.Count != 0)
                                                {
                                                    for (int j = 0; j < ModuleHelper.ComplTestGrpList[i].TestList.Count; j++)
                                                    {
                                                        for (int customeTestCasItr = 0; customeTestCasItr < customeTestCaseList.Count; customeTestCasItr++)
                                                        {
                                                            if (ModuleHelper.ComplTestGrpList[i].TestList[j].TestCaseEnum == customeTestCaseList[customeTestCasItr].TestCaseEnum)
                                                            {
                                                                strTestResult = TestResult.NA.DeclaredName();
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Replaces "NA" with a real Passed, Failed or
                                                // Aborted result. The break only leaves the inner
                                                // loop, so if several tests in the group have such a
                                                // result, the last one in TestList order is the one
                                                // reported, unless an earlier one failed.
                                                if (strTestResult != "")
                                                {
                                                    for (int j = 0; j < ModuleHelper.ComplTestGrpList[i].TestList.Count; j++)
                                                    {
                                                        for (int customeTestCasItr = 0; customeTestCasItr < customeTestCaseList.Count; customeTestCasItr++)
                                                        {
                                                            if (ModuleHelper.ComplTestGrpList[i].TestList[j].TestCaseEnum == customeTestCaseList[customeTestCasItr].TestCaseEnum)
                                                            {
                                                                // A result that is already Failed is never replaced,
                                                                // and results other than Passed, Failed or Aborted
                                                                // never overwrite NA. Example: tests that Passed
                                                                // then Aborted report Aborted; tests that Failed
                                                                // then Passed report Failed.
                                                                if (strTestResult != TestResult.Failed.DeclaredName() && (customeTestCaseList[customeTestCasItr].TestResultObject.TestResult == TestResult.Passed || customeTestCaseList[customeTestCasItr].TestResultObject.TestResult == TestResult.Failed || customeTestCaseList[customeTestCasItr].TestResultObject.TestResult == TestResult.Aborted))
                                                                {
                                                                    strTestResult = customeTestCaseList[customeTestCasItr].TestResultObject.TestResult.DeclaredName();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // Serial numbers advance only for rows that are
                                                // written, so skipped groups leave no gaps. Example:
                                                // if groups 4 and 6 have tests and group 5 has none,
                                                // they are numbered 1 and 2.
                                                if (strTestResult != "")
                                                {
                                                    listComTestReportLst.Add(strserialNo);
                                                    listComTestReportLst.Add(strTestGrpDisplayName);
                                                    listComTestReportLst.Add(strTestGrpDisplayDescription);
                                                    listComTestReportLst.Add(strTestResult);
                                                    streamWriter.WriteLine(listComTestReportLst[0] + "," + listComTestReportLst[1] + "," + listComTestReportLst[2] + "," + listComTestReportLst[3]);
                                                    serialnumber++;
                                                }
                                                i++;
                                            }
                                        }
                                        break;
                                    }
                            }

                            // The counter is reset for each mode, so detailed result numbering
                            // restarts at 1 per mode. GetPrimaryTestResults advances this shared
                            // counter once for every primary test it visits.
                            m_TestResultSlNo = 1;

                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("Test_Result_Summary");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("");

                            streamWriter.WriteLine(itr.DeclaredName() + " Result Summary:");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("");

                            // Test Result Summary
                            WrireTestResultSummary(streamWriter, customeTestCaseList);

                            // The summary file name has no mode or timestamp in it. The first pass
                            // of the mode loop rewrites the file and later passes append to it,
                            // so it holds every mode's list.
                            string testResultSummaryFileName = folderLocation + "\\" + StrManufactureTxt + "_" + StrModalNoTxt + "_" + StrSerialNoTxt + "_TestResultsSummary" + ".csv";
                            // The name depends only on the three sanitised DUT fields, so reports
                            // for the same device in the same folder share one summary file, and
                            // each new report replaces that file's contents.
                            using (StreamWriter sw1 = new StreamWriter(testResultSummaryFileName, appendSummary, Encoding.GetEncoding("windows-1250")))
                            {
                                WrireTestResultSummary(sw1, customeTestCaseList);
                            }
                            appendSummary = true;
                            // The same path is stored on every pass. If the mode dictionary is
                            // empty, the field is left unchanged.
                            mFileNameCSVSummary = testResultSummaryFileName;

                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("Detailed Compliance Test Result:");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("Sl No, Test Name, Test Result");
                            // Each test case expands into a numbered line and a description line
                            // for itself, followed by the lines of all its nested primary and
                            // secondary results, depth first.
                            for (int i = 0; i < customeTestCaseList.Count; i++)
                            {
                                TestCaseDetails testCaseDetails = customeTestCaseList[i];

                                List<string> testResultList = GetPrimaryTestResults(testCaseDetails.TestResultObject);
                                foreach (string testResultItr in testResultList)
                                {
                                    streamWriter.WriteLine(testResultItr);
                                }
                            }

                            // Write test result data
                            if (m_SelectTestResults)
                            {
                                // This block sits inside the mode loop, so the consolidated table
                                // and the selected-packet block are written again after each
                                // mode's details, every time from the same table. Columns 2 to 7
                                // of each row become test name, result, limit, average, minimum
                                // and maximum. The serial number is the row position plus one, not
                                // a table column.
                                if (testResultTableRows > 0)
                                {
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("Consolidated Test Result:");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("Sl No,Test Name,Test Result,Test Limit,Average Value,Minimum Value, Maximum Value");
                                    for (int i = 0; i < testResultTableRows; i++)
                                    {
                                        ArrayList row = testResultTable.GetTableRow(i);

                                        streamWriter.WriteLine((i + 1).ToString() + "," + row[2].ToString() + "," + row[3].ToString() + "," + row[4].ToString() + "," + row[5].ToString() + "," + row[6].ToString() + "," + row[7].ToString());
                                    }

                                    if (m_IsPacketSelected)
                                    {
                                        String strSelectedPacketHeading = "";
                                        // The selected packet is shown only when its index is
                                        // below packetTableRows, and an index that fails this test
                                        // skips the whole block without a message. The heading is
                                        // the one-based position plus the packet's column 1; for
                                        // example, index 2 gives "3. " followed by that cell.
                                        if (m_iSelectedPktIndex < packetTableRows)
                                        {
                                            ArrayList row = packetListTable.GetTableRow(m_iSelectedPktIndex);
                                            strSelectedPacketHeading = (m_iSelectedPktIndex + 1).ToString() + ". ";
                                            strSelectedPacketHeading += row[1].ToString();

                                            streamWriter.WriteLine("");
                                            streamWriter.WriteLine("");
                                            streamWriter.WriteLine("Selected Packet Test Result:");
                                            streamWriter.WriteLine("Selected Packet:," + strSelectedPacketHeading);
                                            streamWriter.WriteLine("");
                                            streamWriter.WriteLine("Sl No,Test Name,Test Result,Test Limit,Average Value,Minimum Value, Maximum Value");

                                            ReportTable selectedPacketTestInfo = GetSelectedPacketTestInfo(m_iSelectedPktIndex, strSelectedPacketHeading);

                                            if (selectedPacketTestInfo != null)
                                            {
                                                for (int i = 0; i < selectedPacketTestInfo.TableData.Count; i++)
                                                {
                                                    List<string> listRow = selectedPacketTestInfo.TableData[i];
                                                    string tableRow = "";

                                                    for (int j = 0; j < listRow.Count; j++)
                                                    {
                                                        // Each cell is followed by a comma, so every row
                                                        // ends in one empty trailing field.
                                                        tableRow = tableRow + listRow[j].ToString() + ",";
                                                    }
                                                    streamWriter.WriteLine(tableRow);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // After the DeviceDiscovery mode both options are switched on. This
                            // enables the consolidated block for later modes and the packet-list
                            // section after the loop. The row counts were taken before the loop
                            // and are not updated here.
                            if (itr == PDAppMode.DeviceDiscovery)
                            {
                                m_SelectPacketList = true;
                                m_SelectTestResults = true;
                            }
                        }

                        // Write packet list data if that option was selected
                        if (m_SelectPacketList)
                        {
                            // startOfPrevPkt holds the end time of the previous packet, and
                            // startOfCurrentPkt holds the gap between that end and the current
                            // packet's start.
                            double startOfCurrentPkt = 0.0;
                            double startOfPrevPkt = 0.0;
                            double startOfPkt = 0.0;
                            double endOfPkt = 0.0;

                            String prevPktTime = "";
                            String packetTime = "";

                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("Packet List:");
                            streamWriter.WriteLine("");
                            streamWriter.WriteLine("Sl No, SOP, Port Type, Msg ID, Message, PDO, Start time,Stop time,Message Origin,Header(MSB to LSB),Payload(MSB to LSB),StarttickIndex,stoptickIndex, DeltaTime,Error,Extended Header,Rp val,FPGA_Start_Rp,FPGA_Stop_Rp");
                            for (int packets = 0; packets < packetTableRows; packets++)
                            {
                                ArrayList row = packetListTable.GetTableRow(packets);

                                if (row.Count > 17)
                                {
                                    // Cells 16 and 17 are this packet's start and end times, and a
                                    // cell that does not parse gives 0. Example: packet 0 ends at
                                    // 10 and packet 1 runs from 12.5 to 15, giving a gap of 2.5
                                    // and a duration of 2.5, both formatted as microseconds. For
                                    // the first packet the gap stays 0. Rows with 17 or fewer
                                    // cells skip this step and keep the previous row's times.
                                    double.TryParse(row[16].ToString(), out startOfPkt);
                                    double.TryParse(row[17].ToString(), out endOfPkt);
                                    if (packets == 0)
                                        startOfPrevPkt = endOfPkt;
                                    else
                                    {
                                        startOfCurrentPkt = startOfPkt - startOfPrevPkt;
                                        startOfPrevPkt = endOfPkt;
                                    }

                                    prevPktTime = ModuleHelper.FormatTime(startOfCurrentPkt, Units.Microseconds);
                                    packetTime = ModuleHelper.FormatTime(endOfPkt - startOfPkt, Units.Microseconds);
                                }
                                // Null cells are set to "NA" so the ToString calls below do not
                                // throw on them.
                                for (int i = 0; i < row.Count; i++)
                                {
                                    if (row[i] == null)
                                    {
                                        row[i] = "NA";
                                    }
                                }
                                // The layout is chosen by cell count, widest first: more than 21
                                // cells gives the full layout, more than 17 drops the Rp columns,
                                // and more than 15 or more than 12 use shorter layouts. More than
                                // 5 writes only cells 4 and 5, more than 3 writes only cell 4, and
                                // rows of 3 or fewer cells write nothing. In the two widest
                                // layouts cell 9 is skipped and the doubled comma leaves the Error
                                // column empty.
                                if (row.Count > 21)
                                    streamWriter.WriteLine((packets + 1).ToString() + "," + row[1].ToString() + "," + row[2].ToString() + "," + row[3].ToString() + "," + row[4].ToString() + "," + row[5].ToString() + "," + row[6].ToString() + "," + row[7].ToString() + "," + row[8].ToString() + "," + row[10].ToString() + "," + row[11].ToString() + "," + row[12].ToString() + "," + row[13].ToString() + "," + row[14].ToString() + "," + "," + row[17].ToString() + "," + row[19].ToString() + "," + row[20].ToString() + "," + row[21].ToString());
                                else if (row.Count > 17)
                                    streamWriter.WriteLine((packets + 1).ToString() + "," + row[1].ToString() + "," + row[2].ToString() + "," + row[3].ToString() + "," + row[4].ToString() + "," + row[5].ToString() + "," + row[6].ToString() + "," + row[7].ToString() + "," + row[8].ToString() + "," + row[10].ToString() + "," + row[11].ToString() + "," + row[12].ToString() + "," + row[13].ToString() + "," + row[14].ToString()+ "," + "," + row[17].ToString());
                                else if (row.Count > 15)
                                    streamWriter.WriteLine((packets + 1).ToString() + "," + row[1].ToString() + "," + row[2].ToString() + "," + row[3].ToString() + "," + row[4].ToString() + "," + row[5].ToString() + "," + row[6].ToString()+ "," + row[7].ToString()+ "," + packetTime + "," + prevPktTime + "," + row[10].ToString()+ "," + row[11].ToString()+ "," + row[8].ToString()+ "," + row[13].ToString() + "," + row[14].ToString() + "," + row[15].ToString());
                                else if (row.Count > 12)
                                    streamWriter.WriteLine((packets + 1).ToString() + "," + row[1].ToString() + "," + row[2].ToString() + "," + row[3].ToString() + "," + row[4].ToString()+ "," + row[5].ToString() + "," + row[6].ToString() + "," + row[7].ToString() + "," + row[8].ToString() + "," + row[9].ToString() + "," + row[10].ToString() + "," + row[11].ToString() + "," + row[12].ToString());
                                else if (row.Count > 5)
                                    streamWriter.WriteLine((packets + 1).ToString() + "," + row[4].ToString() + "," + row[5].ToString());
                                else if (row.Count > 3)
                                    streamWriter.WriteLine((packets + 1).ToString() + "," + row[4].ToString());
                            }
                        }

                        streamWriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateCSV_Report() - ", ex);
            }
        }

        /// <summary>
        /// Writes a header and then one line per test: its position from 1, test ID, display name
        /// and result name. It is used for both the report and the separate summary file, so both
        /// get identical rows. A failure partway through is logged and swallowed, keeping the rows
        /// already written, and the caller carries on.
        /// </summary>
        private static void WrireTestResultSummary(StreamWriter sw, List<TestCaseDetails> testCaseLst)
        {
            try
            {
                sw.WriteLine("Sl No,  Test ID, Test Name, Test Result");
                for (int i = 0; i < testCaseLst.Count; i++)
                {
                    TestCaseDetails testCaseDetails = testCaseLst[i];
                    string testCategory = (i + 1).ToString()
                                    + "," + (testCaseDetails.TestId)
                                    + "," + testCaseDetails.DisplayName
                                    + "," + testCaseDetails.TestResultObject.TestResult.DeclaredName();

                    sw.WriteLine(testCategory);
                }
            }
            catch (Exception ex)
            {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                      "BRIVATRA_Report_Module : WrireTestResultSummary() - ", ex);
            }
        }

        /// <summary>
        /// Flattens a result tree depth first. Each primary result adds a numbered line drawn from
        /// the shared m_TestResultSlNo counter, then a description line whose leading comma puts
        /// the text in the second column. Its nested primary results follow and keep drawing
        /// numbers, then its secondary results, which are unnumbered. Example: with the counter at
        /// 1, result A holding primaries B and C, neither with children, numbers them 1, 2 and 3.
        /// </summary>
        private List<string> GetPrimaryTestResults(PDTestResult testResult)
        {
            List<string> testResLst = new List<string>();
            testResLst.Add(m_TestResultSlNo++ + "," + testResult.TestName + "," + testResult.TestResult.DeclaredName());
            testResLst.Add("," + testResult.TestDesc);

            for (int i = 0; i < testResult.TestList.Count; i++)
            {
                testResLst.AddRange(GetPrimaryTestResults(testResult.TestList[i]));
            }
            for (int i1 = 0; i1 < testResult.SecTestList.Count; i1++)
            {
                testResLst.AddRange(GetSecondaryTestResults(testResult.SecTestList[i1]));
            }

            return testResLst;
        }

        /// <summary>
        /// Secondary results get the same two-line shape, using their own GetTestDetails text
        /// without a number, then recurse into their nested secondary results. They never touch
        /// m_TestResultSlNo.
        /// </summary>
        private List<string> GetSecondaryTestResults(PDSecTest secTestResults)
        {
            List<string> testResLst = new List<string>();
            testResLst.Add(secTestResults.GetTestDetails());
            testResLst.Add("," + secTestResults.GetTestDesc());

            for (int i = 0; i < secTestResults.TestList.Count; i++)
            {
                testResLst.AddRange(GetSecondaryTestResults(secTestResults.TestList[i]));
            }
            return testResLst;
        }

        /// <summary>
        /// Copies the files in the source folder, and the files one level down in each of its
        /// subfolders, into WaveformFiles under the destination. Deeper folders are not walked.
        /// Returns false only when a failure escapes the per-subfolder handlers, such as creating
        /// WaveformFiles or listing or copying the top-level files. Errors inside a subfolder are
        /// logged and skipped, and the result stays true.
        /// </summary>
        public bool CopyWfmFiles(string strSrcFolder, string strDestFolder)
        {
            bool success = true;
            try
            {
                strDestFolder += "\\WaveformFiles";

                if (!Directory.Exists(strDestFolder))
                {
                    Directory.CreateDirectory(strDestFolder);
                }

                DirectoryInfo srcDir = new DirectoryInfo(strSrcFolder);
                FileInfo[] files = srcDir.GetFiles();

                DirectoryInfo[] subDir = srcDir.GetDirectories();

                foreach (FileInfo file in files)
                {
                    string destFilePath = Path.Combine(strDestFolder, file.Name);
                    // Overwrite is true, so a file copied by an earlier report is replaced.
                    file.CopyTo(destFilePath, true);
                }

                foreach (DirectoryInfo dir in subDir)
                {
                    try
                    {
                        string subDestPath = strDestFolder;
                        string SubDirSrcPath = strSrcFolder;

                        // The source path is the parent path and the folder name joined with no
                        // separator, so it resolves only when strSrcFolder already ends in a
                        // backslash; otherwise Directory.Exists fails and the folder is skipped.
                        // The destination subfolder is created before that check, so a skipped
                        // folder still leaves an empty one behind.
                        SubDirSrcPath += dir.Name;
                        subDestPath = subDestPath + "\\" + dir.Name;

                        if (!Directory.Exists(subDestPath))
                        {
                            Directory.CreateDirectory(subDestPath);
                        }

                        if (!Directory.Exists(SubDirSrcPath))
                        {
                            continue;
                        }

                        srcDir = new DirectoryInfo(SubDirSrcPath);
                        FileInfo[] subFiles = srcDir.GetFiles();

                        foreach (FileInfo file in subFiles)
                        {
                            try
                            {
                                string filePath = Path.Combine(subDestPath, file.Name);
                                file.CopyTo(filePath, true);
                            }
                            catch (Exception ex)
                            {
                                HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : BRIVATRA_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : BRIVATRA_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;
                HostRef.WriteToDebugLogger(DebugModeType.Error, "USB-PD : BRIVATRA_Report_Module : CopyWfmFiles() -> ", ex);
            }

            return success;
        }
        /// <summary>
        /// strDestFolder is passed to File.Copy as the complete target file path, not as a folder.
        /// The two-argument File.Copy does not overwrite, so an existing target throws and the
        /// method returns false. A missing source is not an error: nothing is copied and true is
        /// returned.
        /// </summary>
        public bool CopyDebugLogger(string strSrcFile, string strDestFolder)
        {
            bool success = true;
            try
            {
                if (File.Exists(strSrcFile))
                {
                    File.Copy(strSrcFile, strDestFolder);
                }
            }
            catch (Exception ex)
            {
                success = false;
                HostRef.WriteToDebugLogger(DebugModeType.Error, "USB-PD : BRIVATRA_Report_Module : CopyDebugLogger() -> ", ex);
            }

            return success;
        }
        
        /// <summary>
        /// Writes a TestCapture.csv index of the selected tests next to a copy of PacketList.bin.
        /// That copy does not overwrite, so if the folder already holds a PacketList.bin the
        /// exception jumps to the catch before TestCapture.csv is created.
        /// </summary>
        public void WriteCompliTestInotCSV(String filenameLoc)
        {
            StreamWriter sw = null;
            try
            {
                string packetBinFilePath = FWAppObj.FWHost.AppDataFolder + @"\AppData\PacketList.bin";
                if (File.Exists(packetBinFilePath))
                {
                    File.Copy(packetBinFilePath, filenameLoc + "\\" + "PacketList.bin");
                }

                string filenameRes = filenameLoc + "\\" + "TestCapture.csv";
                // This writer uses StreamWriter's default encoding, not the windows-1250 of the
                // report files, and it replaces any existing TestCapture.csv.
                sw = new StreamWriter(filenameRes, false);

                foreach (TestCaseDetails testCase in ModuleHelper.TestCaseList)
                {
                    if (testCase.IsSelected)
                    {
                        string wfm = "";

                        // Each selected test becomes one line: display name, numeric test case
                        // value, protocol capture index, result, FilenameCCLine, the display name
                        // again and the test ID, then a channel name and path pair for each LSADC
                        // file. Every field, the last included, is followed by a comma.
                        wfm += testCase.DisplayName + ",";
                        wfm += ((int)(testCase.TestCaseEnum)).ToString() + ",";
                        wfm += testCase.TestResultObject.ProtCaptureIndex + ",";
                        wfm += testCase.TestResultObject.TestResult.DeclaredName() + ",";
                        wfm += testCase.FilenameCCLine + ",";
                        wfm += testCase.DisplayName + ",";
                        wfm += testCase.TestId + ",";

                        string folderInfo = filenameLoc + "\\" + "WaveformFiles" + "\\";
                        foreach (LSADC_Channel lsadcChan in testCase.LsadcFileInfo.Keys)
                        {
                            // Only the stored file's parent folder name is kept, and the file name
                            // is rebuilt from the channel. Example: a path ending in
                            // \Run5\data.gwfm gives \Run5\ followed by the channel name and .gwfm.
                            // A path with no backslash splits into one element, index -1 throws,
                            // and writing stops in the catch.
                            string[] splitPath = testCase.LsadcFileInfo[lsadcChan].Split(new char[] { '\\' });
                            folderInfo = "\\" + splitPath[splitPath.Length - 2] + "\\" + lsadcChan.DeclaredName() + ".gwfm";
                            wfm += lsadcChan.DeclaredName() + "," + folderInfo + ",";
                        }
                        sw.WriteLine(wfm);
                    }
                }

                // The last line holds only the PacketList table's total row count. If the table is
                // missing, the call throws and the failure is logged like any other, keeping the
                // test lines already written.
                long packetListRows = FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList").GetTotalRows();
                sw.WriteLine(packetListRows);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module:WriteCompliTestInotCSV() : ", ex);
            }

            // The writer is closed after the catch, so the file is flushed and released whether or
            // not writing failed. sw is null only when the failure came before the writer was
            // opened.
            sw?.Close();
        }

        #endregion
    }

    #endregion
}
