/*
 * Builds two HTML reports from captured protocol messages and test results. The first is a
 * packet-list report with one row per message, followed by a summary of the atomic message
 * sequences found in those messages. The second is a test-summary report that flattens nested
 * primary and secondary results into numbered, indented, colour-coded rows. Both public entry
 * points append the test name, test id and a timestamp to the given folder to form the file name,
 * fill ReportHtml tables, and write the document in a finally block. The packet report must store
 * its sequences in ModuleHelper's static lists through UpdateAMSDetailsForTestCase before
 * HTMLFile_AMS_Sequence_Summary reads them back.
 */
using System;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using AppFrameWork;
using USB_PDModule;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
using NorveVo.AMS_validation;
namespace Brivatra.APIValidation
{
    public class API_html_Report
    {
        /// <summary>
        /// Indentation for a primary test's description line, and the base for secondary lines.
        /// CreateHTMLForTestSummary sets it to 20 before each test, so the initial 1 only lasts
        /// until then.
        /// </summary>
        private int _mIPrimTestPrefix = 1;
        /// <summary>
        /// Extra indentation per secondary step: a secondary name line gets prim+sec and its
        /// description prim+2*sec. With the values CreateHTMLForTestSummary sets, that is 30 and
        /// 40.
        /// </summary>
        private int _mISecTestPrefix = 1;
        /// <summary>
        /// Static, so shared by every instance. GetCurrentDateAndTime overwrites this and
        /// Present_Date with the hour:minute:second and year-month-day of its latest call.
        /// </summary>
        public static string Present_Time = "";
        public static string Present_Date = "";
        /// <summary>
        /// Width used for the disclaimer column in the test summary, and passed as the second
        /// argument of the AMS summary table.
        /// </summary>
        private const int iTab6Col1 = 50;

        /// <summary>
        /// This method is used to dump all Packets in HTML format with information like timestamps, SOP, sink/Source, Type, Header and PDO
        /// </summary>
        /// <param name="msgCollec"> List containing packet details</param>
        /// <param name="fileNameHtml"> Html file path</param>
        /// <param name="testName">Test Name</param>
        /// <param name="testId">Test ID</param>
        /// <param name="isVoltageUpdate">Set to true to add the voltage column</param>
        public void CreateHTMLForPacketList(List<PDMessage> msgCollec, string fileNameHtml, string testName, string testId, bool isVoltageUpdate, bool IsHyperLinkNeed = true)
        {
            // The timestamp gives calls made in different seconds different file names. The call
            // also refreshes Present_Date and Present_Time.
            fileNameHtml = fileNameHtml + "\\" + testName + "_" + testId + "_" + GetCurrentDateAndTime() + ".html";
            ReportHtml objHtmlWriter = new ReportHtml(fileNameHtml);
            List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
            HtmlColumn objHtmlColumn = new HtmlColumn("Packet List", 100, 0, false, HorizontalAlign.Left, new Color());
            HtmlTable objHTMLTable = new HtmlTable("Packet List", 100, 0, 0, 2, "");
            NorveVo.AMS_validation.AMSGenerator objAMSGeneratorForReportHtml = new NorveVo.AMS_validation.AMSGenerator();
            List<NorveVo.AMS_validation.AtomicMessageSequence> amsLstRefForHtmlReport = new List<NorveVo.AMS_validation.AtomicMessageSequence>();
            // Sequence generation and the static-list update run before the try block, so an
            // exception here propagates and no file is written. The update must finish before the
            // finally block reads ModuleHelper.AMSSequence through HTMLFile_AMS_Sequence_Summary.
            amsLstRefForHtmlReport = objAMSGeneratorForReportHtml.GenerateAMSList(msgCollec, null);
            UpdateAMSDetailsForTestCase(amsLstRefForHtmlReport);

            try
            {
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Index", 101, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Start time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Stop time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Delta time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Message Origin", 101, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Message", 150, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                // This unnamed column pairs with Message. IteratePacketList puts a tester
                // message's name under Message and any other message's name here, leaving the
                // other cell blank.
                objHtmlColumn = new HtmlColumn("", 150, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Secondary Message", 150, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);

                // Header cells map to row cells in order: SOP name, then data/power role plus
                // header details under Port Type, then message id, then description (or Eload
                // current) under PDO, then header hex and payload bytes. The header list and the
                // row lists must keep the same length and order.
                objHtmlColumn = new HtmlColumn("SOP", 120, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Port Type", 150, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Msg ID", 100, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("PDO", 350, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Header(MSB to LSB)", 150, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Payload(LSB to MSB)", 350, 1, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                // This header and IteratePacketList's voltage cell are both gated by
                // isVoltageUpdate, so header and rows stay at 14 columns, or 15 with voltage.
                if (isVoltageUpdate)
                {
                    objHtmlColumn = new HtmlColumn("Voltage(V)", 150, 1, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                }
                objHTMLTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);
                List<HtmlColumn> listHtmlColumn1 = new List<HtmlColumn>();
                string linkmissing = testId;
                string completeTest20 = testName;
                string addSpace = "";
                // With links enabled, the second cell is an anchor named after testId. Its href is
                // this report's own path plus "#PKT" and the id. CreateHTMLForTestSummary stores
                // "PKT" + testId and testId as its link values, so both reports key on the same
                // id. Without links the cell is just the id text.
                if (IsHyperLinkNeed)
                    addSpace = " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"" + "  " + "name= " + linkmissing + " " + "href=" + fileNameHtml + "#PKT" + linkmissing + ">(Back) </a> ";
                else
                    addSpace = linkmissing;

                objHtmlColumn = new HtmlColumn(completeTest20, 100, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn1.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(addSpace, 100, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn1.Add(objHtmlColumn);
                objHTMLTable.AddTableRow(listHtmlColumn1, false, -1, "null", -1, "null", 10, true);
                #region dumping Each Packet
                // An empty message list still yields a file with the column headers, the test row
                // and the AMS summary, but without the packet-details heading.
                if (msgCollec.Count > 0)
                {
                    HtmlColumn objHtmlColumn1 = new HtmlColumn("Port Packet Details", 100, 0, false, HorizontalAlign.Left, new Color());
                    List<HtmlColumn> listHtmlColumn2 = new List<HtmlColumn>();
                    listHtmlColumn2.Add(objHtmlColumn1);
                    objHTMLTable.AddTableRow(listHtmlColumn2, false, -1, "null", -1, "null", 10, false);
                    IteratePacketList(msgCollec, ref listHtmlColumn, ref objHtmlColumn, objHTMLTable, isVoltageUpdate);
                }
                #endregion
            }
            catch (Exception e)
            {
                // Logging instead of rethrowing lets the finally block still write whatever rows
                // were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.Default);
            }
            finally
            {
                // This runs even after an exception. The packet table is added first, then the AMS
                // summary table, and only then is the document written to fileNameHtml.
                objHtmlWriter.AddTable(objHTMLTable);
                HTMLFile_AMS_Sequence_Summary(objHtmlWriter);
                objHtmlWriter.CreateAPIHtmlDoc(fileNameHtml);
            }
        }

        /// <summary>
        /// Iterates the packet list and prepares cell table
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="objHTMLTable"></param>
        /// <param name="isVoltageUpdate"></param>
        private void IteratePacketList(List<PDMessage> msgList, ref List<HtmlColumn> listHtmlColumn, ref HtmlColumn objHtmlColumn, HtmlTable objHTMLTable, bool isVoltageUpdate = false)
        {
            // listHtmlColumn and objHtmlColumn are ref parameters used as scratch, so after the
            // loop the caller's variables hold the last row's list and cell. The try surrounds the
            // whole loop, so an exception on one packet ends the listing there; rows already added
            // are kept.
            try
            {
                for (int i = 0; i < msgList.Count; i++)
                {
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn(msgList[i].ActualGlobalIndex.ToString(), 101, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    // Times go through ModuleHelper.FormatTime and then TimeFormat, which splits
                    // the fractional seconds into three dot-separated groups.
                    string startTime = TimeFormat(ModuleHelper.FormatTime(msgList[i].dStartTime, Units.UNITS_BLANK));
                    objHtmlColumn = new HtmlColumn(startTime, 200, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    string stopTime = TimeFormat(ModuleHelper.FormatTime(msgList[i].dStopTime, Units.UNITS_BLANK));
                    objHtmlColumn = new HtmlColumn(stopTime, 200, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    double dTempData = 0;
                    string deltaTime = null;
                    // Exactly one of the next two branches adds the delta cell, which keeps the
                    // row aligned with its header. The first packet shows "0". Any later packet
                    // shows its start minus the previous packet's stop: a start of 0.0050 after a
                    // stop of 0.0030 gives 0.0020 before formatting.
                    if (i == 0)
                    {
                        deltaTime = dTempData.ToString();
                        objHtmlColumn = new HtmlColumn(deltaTime, 200, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                    if (i >= 1 && i < msgList.Count)
                    {
                        dTempData = msgList[i].dStartTime - msgList[i - 1].dStopTime;
                        deltaTime = TimeFormat(ModuleHelper.FormatTime(dTempData, Units.UNITS_BLANK));
                        objHtmlColumn = new HtmlColumn(deltaTime, 200, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                    string sSourceType = "";
                    // Tester messages get a right-pointing arrow and other messages a
                    // left-pointing one. Either side uses "C" instead of its default letter ("T"
                    // or "D") when the SOP is SOP' or SOP'' and the power role is SINK. GoodCrc
                    // and DoHReset rows are then blanked regardless.
                    if (msgList[i].IsTesterMsg)
                    {
                        if (((msgList[i].sopType == SOP_TYPE.SOP_PRIME) || msgList[i].sopType == SOP_TYPE.SOP_PRIME_PRIME) && (msgList[i].msgPwrRole == Port_Power_Role.SINK))
                        {
                            sSourceType = "C->";
                        }
                        else
                        {
                            sSourceType = "T->";
                        }
                    }
                    else
                    {
                        if (((msgList[i].sopType == SOP_TYPE.SOP_PRIME) || msgList[i].sopType == SOP_TYPE.SOP_PRIME_PRIME) && (msgList[i].msgPwrRole == Port_Power_Role.SINK))
                        {
                            sSourceType = "<-C";
                        }
                        else
                            sSourceType = "<-D";
                    }

                    if (msgList[i].msgType == MsgType.GoodCrc || msgList[i].msgType == MsgType.DoHReset)
                        sSourceType = " ";

                    objHtmlColumn = new HtmlColumn(sSourceType, 101, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    string primMeg = msgList[i].msgType.DeclaredName();
                    if (msgList[i].IsTesterMsg == true)
                    {
                        objHtmlColumn = new HtmlColumn(msgList[i].msgType.DeclaredName(), 150, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(string.Empty, 150, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                    else
                    {
                        objHtmlColumn = new HtmlColumn(string.Empty, 150, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(msgList[i].msgType.DeclaredName(), 150, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                    string secMeg = "";
                    // The secondary message cell stays empty when the secondary type's integer
                    // value is 0xc1.
                    if ((int)msgList[i].msgTypeSec != 0xc1)
                    {
                        secMeg = msgList[i].msgTypeSec.DeclaredName();
                    }
                    objHtmlColumn = new HtmlColumn(secMeg, 150, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(msgList[i].sopType.DeclaredName(), 120, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    string header = ModuleHelper.GetHeaderDetails(msgList[i]);
                    // The Port Type cell joins data role and power role with a slash, then appends
                    // the ModuleHelper.GetHeaderDetails text.
                    string roleAndHeader = msgList[i].msgDataRole.DeclaredName() + "/" + msgList[i].msgPwrRole.DeclaredName() + header;
                    objHtmlColumn = new HtmlColumn(roleAndHeader, 150, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(msgList[i].msgID.ToString(), 100, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    string msgDesc = msgList[i].MsgDesc;
                    // For an Eload set command, the PDO cell shows the configured load with an "A"
                    // suffix instead of MsgDesc.
                    if (msgList[i].msgType == MsgType.Eload_Test_Command && msgList[i].m_MsgCategory == MsgCatagory.set_Command)
                    {
                        msgDesc = msgList[i].EloadConfiguredLoad.ToString() + "A";
                    }
                    objHtmlColumn = new HtmlColumn(msgDesc, 120, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);

                    string header1 = ModuleHelper.GetHeaderDetails(msgList[i]);
                    // X4 pads the header to four hex digits, so a header value of 0x1A3 becomes
                    // "0x01A3".
                    string headerHex = "0x" + msgList[i].Header.ToString("X4");
                    objHtmlColumn = new HtmlColumn(headerHex, 150, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    string payloadHex = "";
                    // Each payload byte becomes "0x" plus at least two hex digits and a trailing
                    // dash, so bytes 5 and 160 give "0x05-0xA0-". An empty byte list leaves the
                    // cell empty.
                    for (int j = 0; j < msgList[i].PdoByteList.Count; j++)
                    {
                        payloadHex += "0x" + ((int)msgList[i].PdoByteList[j]).ToString("X").PadLeft(2, '0') + "-";
                    }
                    objHtmlColumn = new HtmlColumn(payloadHex, 150, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    // N6 prints six decimals with the current culture's separators, so 5 becomes
                    // "5.000000" under a dot-decimal culture. The value is computed for every row
                    // but only added when isVoltageUpdate is set.
                    var voltage = string.Format("{0:N6}", msgList[i].dMsgVoltMax);
                    if (isVoltageUpdate)
                    {
                        objHtmlColumn = new HtmlColumn(voltage, 150, 0, false, HorizontalAlign.Left, new Color());
                        listHtmlColumn.Add(objHtmlColumn);
                    }

                    objHTMLTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Default);
            }


        }

        /// <summary>
        /// This method is used to return the date time in specific format
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentDateAndTime()
        {

            // Builds the file-name stamp as yearmonthday_hourminutesecond from separate
            // DateTime.Now reads, padding every part except the year to two digits. As a side
            // effect it stores the dashed date and the colon-separated time in the static fields.
            string file_Name = "";
            string dates = DateTime.Now.Year.ToString();
            string mon = (DateTime.Now.Month.ToString().PadLeft(2, '0'));
            string dat = (DateTime.Now.Day.ToString().PadLeft(2, '0'));
            string hr = (DateTime.Now.Hour.ToString().PadLeft(2, '0'));
            string min = (DateTime.Now.Minute.ToString().PadLeft(2, '0'));
            string sec = (DateTime.Now.Second.ToString().PadLeft(2, '0'));
            file_Name = dates + mon + dat + "_" + hr + min + sec;
            Present_Date = dates + "-" + mon + "-" + dat;
            Present_Time = hr + ":" + min + ":" + sec;
            
            return file_Name;
        }
        /// <summary>
        /// This method is used convert plain time value to formatted value
        /// </summary>
        /// <param name="timestr"></param>
        /// <returns></returns>
        public string TimeFormat(string timestr)
        {
            try
            {
                // Any 'S' is replaced by a space before trimming. The text is split on dots, and
                // only the first two parts are used.
                string[] str = timestr.Replace("S", " ").Trim().Split('.');
                string format = "000.##";
                if (str.Length >= 2)
                {
                    string dum = str[0];
                    int i = 0;
                    int count = str[1].Length;
                    if (int.TryParse(str[1], out i))
                    {
                        if (count == 7)
                            timestr = dum + "." + (i / 10000).ToString(format) + "." + ((i % 10000) / 10).ToString(format) + "." + ((i % 10000) % 10).ToString(format);
                        else if (count == 8)
                            timestr = dum + "." + (i / 100000).ToString(format) + "." + ((i % 100000) / 100).ToString(format) + "." + ((i % 100000) % 100).ToString(format);
                    }
                }

            }
            catch (Exception ex)
            {
                // A null input throws at Replace; the exception is logged and null is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Default);
            }
            return timestr;
        }

        /// <summary>
        /// This method is used to generated the primary test case results in HTML format
        /// </summary>
        /// <param name="testResult"></param>
        /// <returns></returns>
        private List<HtmlLineDetail> GetPrimaryTestResultsHtml(PDTestResult testResult, string TestID = "", string testName = "")
        {
            // Flattens one test into lines in a fixed order: its name line, its description line,
            // then each nested primary test recursively, then its secondary tests. When TestName
            // is empty, the description becomes the first line, and CreateHTMLForTestSummary then
            // uses it as the title.
            List<HtmlLineDetail> primTestResultStrList = new List<HtmlLineDetail>();
            string strData = string.Empty;
            if (testResult.TestName.ToString() != "")
                strData += testResult.TestName.ToString() + ": ";
            if (strData != "")
            {
                // The name line ends with ": " and carries the test's own result, so the summary's
                // split on ':' yields the name as the title.
                var objDatalist = new HtmlLineDetail("null", 0, TestResult.Test, "null", "null");
                objDatalist.TestResultDetails = testResult.TestResult;
                objDatalist.LineDetail = strData;
                primTestResultStrList.Add(objDatalist);
            }
            if (testResult.TestDesc != "")
            {
                // Description lines are indented by the primary prefix and marked Comment rather
                // than carrying a pass/fail result.
                var objDatalist = TocheckLineIndex(testResult.TestDesc, testResult.ProtCaptureIndex, testName);
                objDatalist.NoOfSpaces = _mIPrimTestPrefix;
                objDatalist.TestResultDetails = TestResult.Comment;
                primTestResultStrList.Add(objDatalist);
            }
            foreach (PDTestResult result in testResult.TestList)
            {
                List<HtmlLineDetail> pdTestCase = GetPrimaryTestResultsHtml(result, TestID, testName);
                foreach (HtmlLineDetail item in pdTestCase)
                {
                    primTestResultStrList.Add(item);
                }
            }
            foreach (PDSecTest result in testResult.SecTestList)
            {
                List<HtmlLineDetail> output = GetSecondaryTestResultsHtml(result, testName);
                foreach (HtmlLineDetail item in output)
                {
                    primTestResultStrList.Add(item);
                }
            }
            return primTestResultStrList;
        }
        #region formating Index
        private static HtmlLineDetail TocheckLineIndex(string lineDetail, int pktIndex, string testName)
        {
            var objHtmlLineResult = new HtmlLineDetail("null", 0, TestResult.Test, "null", "null");
            string[] newTextArr = Regex.Split(lineDetail, "#");
            // Each newline-separated segment is followed by "<br />", including the last, so
            // "a\nb" becomes "a<br />b<br />". Text without a newline is kept as is.
            if (lineDetail.Contains("\n"))
            {
                string[] linedetails = lineDetail.Split('\n');
                lineDetail = "";
                for (int i = 0; i < linedetails.Length; i++)
                {
                    lineDetail += linedetails[i] + "<br />";
                }
            }
            objHtmlLineResult.LineDetail = lineDetail;
            return objHtmlLineResult;
        }
        #endregion
        /// <summary>
        /// This method is used to generated the secondary test case results in HTML format
        /// </summary>
        /// <param name="testResult"></param>
        /// <returns></returns>
        private List<HtmlLineDetail> GetSecondaryTestResultsHtml(PDSecTest secTestResults, string testName)
        {
            List<HtmlLineDetail> secTestResultStrList = new List<HtmlLineDetail>();
            string strData = string.Empty;
            // Same shape as the primary flattening, but secondary name lines sit one secondary
            // step deeper than a primary description, and their descriptions one step deeper
            // still. Nested secondary tests reuse these same offsets.
            if (secTestResults.TestName != "")
                strData += secTestResults.TestName + ": ";
            if (strData != "")
            {
                var objDatalist = new HtmlLineDetail("null", 0, TestResult.Test, "null", "null");
                objDatalist.LineDetail = strData;
                objDatalist.TestResultDetails = secTestResults.GetTestResult();
                objDatalist.NoOfSpaces = _mIPrimTestPrefix + _mISecTestPrefix;
                secTestResultStrList.Add(objDatalist);
            }
            if (secTestResults.GetTestDesc() != "")
            {
                var objDatalist = TocheckLineIndex(secTestResults.GetTestDesc(), secTestResults.ProtCaptureIndex, testName);
                objDatalist.NoOfSpaces = _mIPrimTestPrefix + _mISecTestPrefix + _mISecTestPrefix;
                objDatalist.TestResultDetails = TestResult.Comment;
                secTestResultStrList.Add(objDatalist);
            }
            foreach (PDSecTest result in secTestResults.TestList)
            {
                List<HtmlLineDetail> pdSecTestCase = GetSecondaryTestResultsHtml(result, testName);
                foreach (HtmlLineDetail item in pdSecTestCase)
                {
                    secTestResultStrList.Add(item);
                }
            }
            return secTestResultStrList;
        }

        /// <summary>
        /// This method is used to add space before any characters in the summary report in HTML format 
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="reqSpace"></param>
        /// <returns></returns>
        private string AddSpace(string strData, int reqSpace = 0)
        {
            // Leading and trailing whitespace are both counted, and every such character becomes a
            // leading "&nbsp". reqSpace more are then added. For example, "  ab " with reqSpace 1
            // gives four "&nbsp" followed by "ab".
            int totallen = strData.Length;
            string trimmed = strData.Trim();
            int trimmedLen = trimmed.Length;
            int totspace = totallen - trimmedLen;
            string finalText = "";
            for (int i = 0; i < totspace; i++)
                finalText += "&nbsp";

            for (int i = 0; i < reqSpace; i++)
                finalText += "&nbsp";

            finalText += trimmed;
            return finalText;
        }

        /// <summary>
        /// This method is used to add color to the test case results (to be displayed in HTML format summary report)
        /// </summary>
        /// <param name="resultdetail"></param>
        /// <returns></returns>
        private string AddColorToResult(TestResult resultdetail)
        {
            Color fontColor = Color.DarkSlateGray;                      //Casing here for proper font Color
            string strData = string.Empty;
            // Each listed result gets its own colour and its declared name as the text. Any other
            // value yields an empty DarkSlateGray span.
            switch (resultdetail)
            {
                case TestResult.Check:
                    fontColor = Color.Black;
                    strData = resultdetail.DeclaredName();
                    break;
                case TestResult.Passed:
                    fontColor = Color.Green;
                    strData = resultdetail.DeclaredName();
                    break;
                case TestResult.Failed:
                    fontColor = Color.Red;
                    strData = resultdetail.DeclaredName();
                    break;
                case TestResult.Manual:
                    fontColor = Color.Blue;
                    strData = resultdetail.DeclaredName();
                    break;
                case TestResult.Info:
                    fontColor = Color.DarkBlue;
                    strData = resultdetail.DeclaredName();
                    break;
                case TestResult.Test:
                    fontColor = Color.DarkGoldenrod;
                    strData = resultdetail.DeclaredName();
                    break;
                default:
                    fontColor = Color.DarkSlateGray;
                    strData = string.Empty;
                    break;
            }
            return GetScriptForColor(fontColor, strData);
        }

        /// <summary>
        /// This method is used add color to the string based in the test result
        /// </summary>
        /// <param name="FontColor"></param>
        /// <param name="linedata"></param>
        /// <returns></returns>
        private string GetScriptForColor(Color FontColor, string linedata)
        {
            // Color.Name gives the known colour name, such as "Green", which is used directly as
            // the CSS colour. The text is wrapped in a bold 10pt d element.
            return " <d style=\"Color:" + FontColor.Name + ";FONT-SIZE: 10pt;FONT-WEIGHT: bold;\">" + linedata + "  </d>";
        }

        /// <summary>
        /// This method is used to dump the test case summary in HTML format
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="testCaselst"></param>
        /// <param name="testName"></param>
        /// <param name="testId"></param>
        public void CreateHTMLForTestSummary(string filePath, List<PDTestResult> testCaselst, string testName, string testId, bool IsHyperLinkNeed = true)
        {
            HtmlTable tableTestSummary = null;
            List<HtmlDetailResult> DetailTestResult = new List<HtmlDetailResult>();
            int index = 0;
            // Same timestamped naming as the packet report; it also refreshes Present_Date and
            // Present_Time.
            filePath = filePath + "\\" + testName + "_" + testId + "_" + GetCurrentDateAndTime() + ".html";
            ReportHtml objHtmlWriter = new ReportHtml(filePath);
            try
            {
                foreach (var item in testCaselst)
                {
                    // The indentation prefixes are reset before each test so that every flattening
                    // sees 20 and 10.
                    _mIPrimTestPrefix = 20;
                    _mISecTestPrefix = 10;
                    List<HtmlLineDetail> lineDetails = GetPrimaryTestResultsHtml(item, testId, testName);
                    List<HtmlLineDetail> lineDetails1 = new List<HtmlLineDetail>();
                    int count = 0;
                    // index numbers tests from 1 in list order and prefixes the title, as in "1.
                    // Name".
                    index++;

                    HtmlTitleAndLink objtitleAndLink = new HtmlTitleAndLink();
                    foreach (var item1 in lineDetails)
                    {
                        if (count == 0)
                        {
                            // The first flattened line becomes the title. The part before its
                            // first colon is the title, and the next part, trimmed, is the head
                            // result; for a name line "Foo: " that result is empty. Text after a
                            // second colon is dropped, and a line without any colon becomes the
                            // whole title.
                            string[] newTextArr = Regex.Split(item1.LineDetail, ":");
                            if (newTextArr.Length >= 2)
                            {
                                objtitleAndLink.HeadDetailData = index + ".   " + newTextArr[0];
                                objtitleAndLink.HeadResultData = newTextArr[1].Trim();
                            }
                            else
                            {
                                objtitleAndLink.HeadDetailData = index + ".   " + item1.LineDetail;
                            }
                            objtitleAndLink.TestResultDetails = item1.TestResultDetails;
                            // These link values match the anchor that CreateHTMLForPacketList
                            // names after testId.
                            objtitleAndLink.Linkdatavalue = "PKT" + testId;//codes for navigation in link
                            objtitleAndLink.Linktargetvalue = testId;
                        }
                        else
                        {
                            // Every line after the first becomes a detail row under the title.
                            lineDetails1.Add(item1);
                        }
                        count += 1;
                    }
                    //Added for waveform img for protocol checks
                    if (item.WaveformImgLoc == "")
                        DetailTestResult.Add(new HtmlDetailResult(objtitleAndLink, lineDetails1));
                    else
                    {
                        // A non-empty waveform location is attached to this test's result.
                        HtmlDetailResult detailResult = new HtmlDetailResult(objtitleAndLink, lineDetails1);
                        detailResult.WaveformLoc = item.WaveformImgLoc;
                        DetailTestResult.Add(detailResult);
                    }
                }


                tableTestSummary = new HtmlTable(testName + " - Detailed Test Result", 80, 0, 0, 2, "");

                string statusData = "All the test results in this report are Informational only cannot be considered for certification";
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                HtmlColumn objHtmlColumn = new HtmlColumn(statusData, iTab6Col1, 0, false, HorizontalAlign.Left, new Color());

                List<HtmlColumn> ListHeaderColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Test Status", 80, 0, false, HorizontalAlign.Left, new Color());
                ListHeaderColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Test Description", 800, 0, false, HorizontalAlign.Left, new Color());
                ListHeaderColumn.Add(objHtmlColumn);
                tableTestSummary.AddTableRow(ListHeaderColumn, true, -1, "null", -1, "null", -1, false);
                foreach (HtmlDetailResult detailTestResult in DetailTestResult)
                {
                    ListHeaderColumn = new List<HtmlColumn>();
                    // AddSpace with 0 turns any surrounding whitespace of the title into leading
                    // &nbsp entities.
                    string detailData = AddSpace(detailTestResult.ObjhtmlTitleAndLinkDetail.HeadDetailData, 0);
                    objHtmlColumn = new HtmlColumn(AddColorToResult(detailTestResult.ObjhtmlTitleAndLinkDetail.TestResultDetails), 80, 0, false, HorizontalAlign.Left, new Color());
                    ListHeaderColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(detailData, 800, 0, false, HorizontalAlign.Left, new Color());
                    ListHeaderColumn.Add(objHtmlColumn);
                    tableTestSummary.AddTableRow(ListHeaderColumn, false, -1, "null", -1, "null", -1, true);
                    if (detailTestResult.ListHtmlLineDetail.Count > 0)
                    {
                        foreach (HtmlLineDetail reportResultDetails1 in detailTestResult.ListHtmlLineDetail)
                        {
                            // Detail rows put the coloured status in a narrow right-aligned cell,
                            // and pass each line's NoOfSpaces, set from the indentation prefixes,
                            // to its text cell.
                            HorizontalAlign horizontalAlignment = HorizontalAlign.Right;
                            ListHeaderColumn = new List<HtmlColumn>();
                            objHtmlColumn = new HtmlColumn(AddColorToResult(reportResultDetails1.TestResultDetails), 20, 0, false, horizontalAlignment, new Color());
                            ListHeaderColumn.Add(objHtmlColumn);
                            string lineText = reportResultDetails1.LineDetail;//Index addition
                            // Lines whose LinkDataValue is anything but the literal text "null"
                            // get an anchor to "#Packet" plus that value, labelled with
                            // LinkDisplayString.
                            if (reportResultDetails1.LinkDataValue != "null")
                            {
                                lineText = reportResultDetails1.LineDetail +
                                      " #<a  href=#Packet" + reportResultDetails1.LinkDataValue + "> " + reportResultDetails1.LinkDisplayString + " </a>";
                            }
                            objHtmlColumn = new HtmlColumn(lineText, 800, reportResultDetails1.NoOfSpaces, false, HorizontalAlign.Left, new Color());
                            ListHeaderColumn.Add(objHtmlColumn);

                            tableTestSummary.AddTableRow(ListHeaderColumn, false, -1, "null", -1, "null", -1, false);
                        }
                    }
                }
                objHtmlWriter.AddTable(tableTestSummary);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.Default);
            }
            finally
            {
                // The document is written even after an exception. It has no summary table if the
                // failure came before AddTable.
                objHtmlWriter.CreateAPIHtmlDoc(filePath);
            }
        }

        /// <summary>
        /// This method is used to update AMS details for each test case
        /// </summary>
        /// <param name="amsLst"></param>
        public void UpdateAMSDetailsForTestCase(List<NorveVo.AMS_validation.AtomicMessageSequence> amsLst)
        {
            try
            {
                NorveVo.AMS_validation.AMSDetailsHTMLView amsDetailsObj = null;
                // Both static lists are replaced rather than appended to, so each call discards
                // the previous sequences. The same view objects go into both lists. A null list
                // throws at Count, which leaves both lists empty after the exception is logged.
                ModuleHelper.AMSSequence_ForEachTestCase = new List<NorveVo.AMS_validation.AMSDetailsHTMLView>();
                ModuleHelper.AMSSequence = new List<AMSDetailsHTMLView>();

                for (int i = 0; i < amsLst.Count; i++)
                {
                    int iStPktIndex = amsLst[i].GlobalStIndex;
                    int iEndPktIndex = amsLst[i].GlobalSpIndex;
                    // Each view keeps the sequence index, name, global start and stop packet
                    // indices, completion status and number of child sequences.
                    amsDetailsObj = new NorveVo.AMS_validation.AMSDetailsHTMLView(amsLst[i].AmsIndex, amsLst[i].m_AMSName, iStPktIndex, iEndPktIndex, amsLst[i].AMSCompletionStatus, amsLst[i].ChildAMSLst.Count);
                    ModuleHelper.AMSSequence.Add(amsDetailsObj);
                    ModuleHelper.AMSSequence_ForEachTestCase.Add(amsDetailsObj);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Default);
            }
        }

        /// <summary>
        /// This method is used to dump the AMS sequence list in HTML format
        /// </summary>
        /// <param name="objHtmlWriter"></param>
        public void HTMLFile_AMS_Sequence_Summary(ReportHtml objHtmlWriter)
        {
            try
            {
                HtmlTable objHTMLTable = new HtmlTable("AMS Summary", iTab6Col1, 1, 0, 2, "");
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                HtmlColumn objHtmlColumn = new HtmlColumn("AMS Name", 80, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("AMS Start", 80, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("AMS Stop", 80, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("AMS Status", 80, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Child AMS Count", 80, 0, false, HorizontalAlign.Left, new Color());
                listHtmlColumn.Add(objHtmlColumn);
                objHTMLTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                // Reads the static list filled by the latest UpdateAMSDetailsForTestCase call, so
                // the rows reflect whichever report ran it last. A null list is logged, and no
                // table is added.
                List<AMSDetailsHTMLView> amsSequence = ModuleHelper.AMSSequence;

                for (int i = 0; i < amsSequence.Count; i++)
                {
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn(amsSequence[i].AMSName.DeclaredName(), 100, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSequence[i].AMSStartIndex.ToString(), 100, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSequence[i].AMSStopIndex.ToString(), 100, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSequence[i].AMSStatus.DeclaredName(), 100, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSequence[i].ChildAMSCout.ToString(), 100, 0, false, HorizontalAlign.Left, new Color());
                    listHtmlColumn.Add(objHtmlColumn);
                    objHTMLTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                objHtmlWriter.AddTable(objHTMLTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "BRIVATRA_Report_Module -->> HTMLFile_AMS_Sequence_Summary -->>" + ex, DebLogIdentifier.Default);
            }
        }
    }
}
