/*
 * Builds the HTML report sections for one test case: a packet-list table of the captured USB PD
 * messages from port A and port B, a device-information table and a test-information table.
 * GetHTML_packetList fills the class fields TotalMessageList_A and TotalMessageList_B from the
 * data stream service and writes the column titles and a test-case title row. It then hands each
 * non-empty port list to IteratePacketList, which adds one row per message and uses TimeFormat to
 * split the time fraction into groups. Every method catches and logs its own exceptions instead of
 * throwing, so a failure leaves a table with only the rows added before it.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Drawing;
using TestCaseHelper;
using MsgType_Sec = SelvaDex.MsgTypeSec;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Builds one packet-list table and adds it to objHtmlWriter. The final AddTable sits
        /// outside the try block, so the table is written even when building its rows throws
        /// partway.
        /// </summary>
        private void GetHTML_packetList(ReportHtml objHtmlWriter, BeltaRex.DataStreamService objDataStrmService, TestCaseHelper.TestCaseDetails objTestCaseDetails, string fileNameHtml, bool IsHyperLinkNeed = true)
        {
            List<HtmlTable> colHtmlTable = new List<HtmlTable>();
            List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();

            HtmlColumn objHtmlColumn = new HtmlColumn("Packet List", 100, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);

            String packetListString = " "; 
            // In ZWCForcedStart mode the table title becomes an inline-styled string with a link
            // to the AMS_SUMMARY anchor in the same page; any other mode gets the plain text
            // title.
            if (objTestCaseDetails.MoiEnumValue == PDAppMode.ZWCForcedStart)
            {
                //AMS ZWC Test
                packetListString = " <d style=\"FONT-SIZE: 10pt\">Packet List   </d> <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  href= #AMS_SUMMARY>(Click to View AMS Summary) </a> "; 
            }
            else
            {
                packetListString = "Packet List";
            }

            HtmlTable htmlTable = new HtmlTable(packetListString, 100, 0);

            try
            {
                // The converted lists are kept in the class fields, and every call overwrites
                // them, so other members reading these fields see the lists from the latest
                // report.
                TotalMessageList_A = GetMsgListForPDMessage(objDataStrmService.ObjCClinestreamer_PortA.TotalmsgList);
                TotalMessageList_B = GetMsgListForPDMessage(objDataStrmService.ObjCClinestreamer_PortB.TotalmsgList);

                // Column-title row of 13 cells. IteratePacketList must add its cells in exactly
                // this order: index, start, stop, origin, message, blank-titled message column,
                // secondary message, SOP, port type, message ID, PDO, header and payload.
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Index", iTab6Col4, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Start time(s.ms.μs.ns)", 200, (int)Heading.Heading3, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Stop time(s.ms.μs.ns)", 200, (int)Heading.Heading3, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Message Origin", iTab6Col4, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Message", iTableCol5, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("", iTableCol5, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Secondary Message", iTableCol5, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("SOP", 120, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Port Type", iTableCol5, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Msg ID", 100, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("PDO", iTab45Col2, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Header(MSB to LSB)", iTableCol5, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn("Payload(LSB to MSB)", iTab45Col2, (int)Heading.Heading2, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);

                // True is passed only for this column-title row; the packet rows in
                // IteratePacketList use the default arguments.
                htmlTable.AddTableRow(listHtmlColumn, true);

                List<HtmlColumn> temphtmlColumns = new List<HtmlColumn>();

                string testHeaderString = objTestCaseDetails.TestId;
                string testEnumMsg = objTestCaseDetails.TestCaseEnum.DeclaredName();

                string packetString = "";
                if (IsHyperLinkNeed)
                    packetString = " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + testHeaderString + " href=" + fileNameHtml + "#PKT" + testHeaderString + ">(Back) </a> ";
                else
                    packetString = testHeaderString;
                HtmlColumn htmlColumn1 = new HtmlColumn(testEnumMsg, 100, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 12);
                temphtmlColumns.Add(htmlColumn1);
                htmlColumn1 = new HtmlColumn("", 100, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                temphtmlColumns.Add(htmlColumn1);

                htmlTable.AddTableRow(temphtmlColumns, false, -1, "null", -1, "null", 10, true);
         
                // A port gets its heading row and packet rows only when its list holds at least
                // one message. If both lists are empty, the table keeps just the column titles and
                // the test-case title row.
                if (TotalMessageList_A.Count > 0)
                {
                    HtmlColumn htmlColumne = new HtmlColumn("Port A Packet Details", 100, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 12);
                    List<HtmlColumn> temphtmlColumnsPort = new List<HtmlColumn>();
                    temphtmlColumnsPort.Add(htmlColumne);
                    htmlTable.AddTableRow(temphtmlColumnsPort, false, -1, "null", -1, "null", 10);
                    // The list and column are passed by ref, so on return they hold the cells of
                    // the last packet row. IteratePacketList starts a new list for each row, which
                    // leaves rows already given to the table unchanged.
                    IteratePacketList(TotalMessageList_A, ref listHtmlColumn, ref objHtmlColumn, htmlTable);
                }

                if (TotalMessageList_B.Count > 0)
                {
                    HtmlColumn htmlColumnePORTB = new HtmlColumn("Port B Packet Details", 100, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 12);
                    List<HtmlColumn> temphtmlColumnsPortB = new List<HtmlColumn>();
                    temphtmlColumnsPortB.Add(htmlColumnePORTB);
                    htmlTable.AddTableRow(temphtmlColumnsPortB, false, -1, "null", -1, "null", 10);
                    IteratePacketList(TotalMessageList_B, ref listHtmlColumn, ref objHtmlColumn, htmlTable);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; execution continues to AddTable with
                // whatever rows were added before it.
                string logString = "GetHTML_packetList -->>" + ex;
                DebugModeHelper(logString);
            }
            objHtmlWriter.AddTable(htmlTable);
        }

        /// <summary>
        /// Rewrites a seconds string so the fraction is split into groups of three digits, matching
        /// the s.ms.μs.ns column titles. Every "S" becomes a space before trimming and splitting on
        /// '.', and only the first two parts are used. Example: "1.234567S" gives parts "1" and
        /// "234567", and the result is "1.234.567". A null input throws inside the try; the error
        /// is logged and null is returned.
        /// </summary>
        public string TimeFormat(string timestr)
        {
            try
            {
                string[] timebase = timestr.Replace("S", " ").Trim().Split(new char[] { '.' });


                // Pads each group to at least three integer digits, for example 5 becomes "005"
                // and 78 becomes "078".
                string formatStr = "000.##";

                if (timebase.Length >= 2)
                {
                    string par1 = timebase[0];
                    int par2 = 0;
                    // The branch depends on the digit count of the text, not on the parsed value.
                    // So "000123" still takes the six-digit branch and gives "000.123".
                    int par2length = timebase[1].Length;
                    if (int.TryParse(timebase[1], out par2))
                    {
                        if (par2length == 6)
                        {
                            timestr = par1 + "." + (par2 / 1000).ToString(formatStr) + "." + (par2 % 1000).ToString(formatStr);
                        }
                        else if (par2length == 7)
                        {
                            // Seven digits, for example 2345678: 2345678/10000 = 234, 5678/10 =
                            // 567 and 5678%10 = 8, which gives "234.567.008".
                            timestr = par1 + "." + (par2 / 10000).ToString(formatStr) + "." + ((par2 % 10000) / 10).ToString(formatStr) + "." + ((par2 % 10000) % 10).ToString(formatStr);
                        }
                        else if (par2length == 8)
                        {
                            // Eight digits, for example 12345678: 12345678/100000 = 123, 45678/100
                            // = 456 and 45678%100 = 78, which gives "123.456.078".
                            timestr = par1 + "." + (par2 / 100000).ToString(formatStr) + "." + ((par2 % 100000) / 100).ToString(formatStr) + "." + ((par2 % 100000) % 100).ToString(formatStr);
                        }

                    }
                }
                // Reached with the original text only when no branch above rewrote it, because
                // every rewritten result is longer than six characters. In that case a space goes
                // before the unit, for example "1.234S" becomes "1.234 S". Other lengths, and a
                // fraction that fails to parse, return the input unchanged.
                if (timestr.Length == 6)
                    timestr = timestr.Replace("S", " S");

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TimeFormat -->>" + ex);
            }

            return timestr;
        }

        /// <summary>
        /// Adds one table row per message in list order, with 13 cells matching the column titles
        /// in GetHTML_packetList. An exception stops the loop and is logged; the rows added before
        /// it stay in the table.
        /// </summary>
        private void IteratePacketList(List<PDMessage> TotalMessageList, ref List<HtmlColumn> listHtmlColumn, ref HtmlColumn objHtmlColumn, HtmlTable objHTMLTable)
        {
            try
            {
                for (int itr = 0; itr < TotalMessageList.Count; itr++)
                {
                    // Each row gets a new list so that lists already passed to AddTableRow are not
                    // changed by the next iteration.
                    listHtmlColumn = new List<HtmlColumn>();

                    // The Index cell shows the message's ActualGlobalIndex rather than the loop
                    // counter itr.
                    objHtmlColumn = new HtmlColumn(TotalMessageList[itr].ActualGlobalIndex.ToString(), iTab6Col4, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    
                    // FormatTime gives seconds text, and TimeFormat then splits its fraction into
                    // the ms, μs and ns groups.
                    string startTime = TimeFormat(ModuleHelper.FormatTime(TotalMessageList[itr].dStartTime, Units._sec));
                    objHtmlColumn = new HtmlColumn(startTime, 200, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    
                    string stopTime = TimeFormat(ModuleHelper.FormatTime(TotalMessageList[itr].dStopTime, Units._sec));
                    objHtmlColumn = new HtmlColumn(stopTime, 200, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    // Origin arrow: tester messages point right ("->") and other messages point
                    // left ("<-"). "C" is chosen for SOP or SOP'' messages whose power role is
                    // sink; otherwise the letter is "T" for tester messages and "D" for the rest.
                    string packetType = "";
                    if (TotalMessageList[itr].IsTesterMsg)
                    {
                        if ((TotalMessageList[itr].sopType == SOP_TYPE.SOP || TotalMessageList[itr].sopType == SOP_TYPE.SOP_DOUBLEPRIME) && TotalMessageList[itr].msgPwrRole == Port_Power_Role.sink)
                        { packetType = "C->"; }
                        else
                        {

                            packetType = "T->";
                        }
                    }
                    else
                    {
                        if ((TotalMessageList[itr].sopType == SOP_TYPE.SOP || TotalMessageList[itr].sopType == SOP_TYPE.SOP_DOUBLEPRIME) && TotalMessageList[itr].msgPwrRole == Port_Power_Role.sink)
                        { packetType = "<-C"; }
                        else
                            packetType = "<-D";
                    }
                    // Checked after the direction branches so that it wins: hard resets and cable
                    // resets always show "T->", whatever IsTesterMsg says.
                    if ((TotalMessageList[itr].msgType == MsgType.SOP_HARD_RESET || TotalMessageList[itr].msgType == MsgType.SOP_CABLE_RESET))
                        packetType = "T->";

                    objHtmlColumn = new HtmlColumn(packetType, iTab6Col4, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    string msgInfo = TotalMessageList[itr].msgType.DeclaredName();
                    // Tester messages put the type name in the "Message" column and leave the
                    // blank-titled column empty; all other messages do the reverse, so the two
                    // sides appear in separate columns.
                    if (TotalMessageList[itr].IsTesterMsg)
                    {
                        objHtmlColumn = new HtmlColumn(TotalMessageList[itr].msgType.DeclaredName(), iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn("", iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                    else
                    {
                        objHtmlColumn = new HtmlColumn("", iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(TotalMessageList[itr].msgType.DeclaredName(), iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }

                    string msgSecInfo = "";
                    // The USB_RESERVED secondary type produces an empty cell; any other value
                    // shows its declared name.
                    if (!(TotalMessageList[itr].msgTypeSec == MsgType_Sec.USB_RESERVED))
                    {
                        msgSecInfo = TotalMessageList[itr].msgTypeSec.DeclaredName();
                    }
                    objHtmlColumn = new HtmlColumn(msgSecInfo, iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(TotalMessageList[itr].sopType.DeclaredName(), 120, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    string headerdetails = ModuleHelper.GetHeaderDetails(TotalMessageList[itr]);
                    // The Port Type cell is the data role, a slash and the power role, followed
                    // directly by the GetHeaderDetails text with no separator.
                    string portOriginsec = TotalMessageList[itr].msgDataRole.DeclaredName() + "/" +
                                           TotalMessageList[itr].msgPwrRole.DeclaredName() + headerdetails;
                    objHtmlColumn = new HtmlColumn(portOriginsec, iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(TotalMessageList[itr].msgID.ToString(), 100, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    string PdoMsgType = TotalMessageList[itr].MsgDesc;
                    // The PDO cell normally shows MsgDesc. Only an extended-category PPS_Status
                    // message shows the configured load with "A" appended instead.
                    if (TotalMessageList[itr].msgType == MsgType.PPS_Status && TotalMessageList[itr].m_MsgCategory == MsgCatagory.ExtendedMsg)
                    {
                         PdoMsgType = TotalMessageList[itr].EloadConfiguredLoad.ToString() + "A";
                    }
                    objHtmlColumn = new HtmlColumn(PdoMsgType, 120, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    string headerString = ModuleHelper.GetHeaderDetails(TotalMessageList[itr]);

                    // The header is printed as uppercase hex padded to four digits, for example
                    // 418 becomes "0x01A2".
                    string headerHex = "0x" + TotalMessageList[itr].Header.ToString("X4");

                    objHtmlColumn = new HtmlColumn(headerHex, iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    string payload = "";

                    // Each payload byte is written as "0x" plus two hex digits followed by "-", so
                    // bytes 5 and 255 give "0x05-0xFF-" with a trailing dash. An empty byte list
                    // leaves the cell empty.
                    for (int PIndex = 0; PIndex < TotalMessageList[itr].PdoByteList.Count; PIndex++)
                    {
                        payload = payload + "0x" + TotalMessageList[itr].PdoByteList[PIndex].ToString("X").PadLeft(2, '0') + "-";
                    }

                    objHtmlColumn = new HtmlColumn(payload, iTableCol5, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHTMLTable.AddTableRow(listHtmlColumn);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "IteratePacketList -->>" + ex);
            }
        }

        /// <summary>
        /// To Add DUT Informartion table in the Generated HTML report file 
        /// This Table contains DUT Manufacturer, Model Number & Serial Number Information
        /// </summary>
        /// <param name="objHtmlWriter"></param>
        /// <param name="objHtmlTable"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="objHtmlColumn"></param>
        public void HTMLFile_DUTInfo_Table(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn)
        {
            // The caller must pass a table and a list that already holds the first cell of the
            // manufacturer row; objHtmlColumn is appended to that same list. Each value cell uses
            // the property-bag entry when it is non-null and non-empty, and otherwise the matching
            // ModuleHelper value. The table is added to the writer only if all three rows were
            // built without an exception.
            try
            {
                // This mutates the caller's list, because the first row is built on the list that
                // was passed in rather than on a new one.
                listHtmlColumn.Add(objHtmlColumn);
                // GetValue is called twice for each field, once for the emptiness test and once
                // for the cell text.
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.Manufacturer.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.Manufacturer.DeclaredName()), iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0) :
                    new HtmlColumn(ModuleHelper.Manufacturer, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);

                // A new list is created for each following row, so the list already given to
                // AddTableRow for the previous row is not changed.
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Model Number", 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ModelNumber.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ModelNumber.DeclaredName()), iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0) :
                    new HtmlColumn(ModuleHelper.ModelNumber, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Serial Number", 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.SerialNumber.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.SerialNumber.DeclaredName()), iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0) :
                    new HtmlColumn(ModuleHelper.RG_SerialNumber, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_DUTInfo_Table() -->> " + ex);
            }
        }

        /// <summary>
        /// This function is used to write Test Information in the Generated HTML report file
        /// This Table contains Test Laboratory, Test Engineer, Remarks & Test Report Generation time Informartion
        /// </summary>
        /// <param name="objPropBag"></param>
        /// <param name="objHtmlWriter"></param>
        /// <param name="objHtmlTable"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="timeStamp"></param>
        public void HTMLFile_TestInfo_Table(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, string timeStamp)
        {
            // Creates its own "Test Information" table and its own row lists. The table, list,
            // column and timeStamp arguments are replaced before they are used, and because they
            // are passed by value the caller's variables are not changed. The table is added to
            // the writer only if all four rows were built without an exception.
            try
            {                
                objHtmlTable = new HtmlTable("Test Information", 0, 1);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Test Lab", 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The same fallback is used for the lab, engineer and remarks rows: the
                // property-bag value when non-empty, otherwise the ModuleHelper value.
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ReportInputTestLab.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ReportInputTestLab.DeclaredName()), iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0) :
                    new HtmlColumn(ModuleHelper.TestLab, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn(CommonReportEnums.Tester.DeclaredName(), 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ReportInputTestEngineer.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ReportInputTestEngineer.DeclaredName()), 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0) :
                    new HtmlColumn(ModuleHelper.TestEngineer, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);

                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Remarks", 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ReportInputRemarks.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ReportInputRemarks.DeclaredName()), iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0) :
                    new HtmlColumn(ModuleHelper.Remarks, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn(CommonReportEnums.ReportGenerationTime.DeclaredName(), 300, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The generation time is the current local time in the default DateTime.ToString
                // format of the current culture. It is not returned to the caller.
                timeStamp = DateTime.Now.ToString();
                objHtmlColumn = new HtmlColumn(timeStamp, iTab123Col2, (int)Heading.Heading1, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_TestInfo_Table() -->> " + ex);
            }
        }
    }
}
