/*
 * Writes two kinds of CSV report for USB PD test runs: a summary of the completed test tree, and a
 * per-test-case packet list of captured messages. GenerateCSV_Report reads
 * ModuleHelper.ComplTestList and flattens each result recursively into numbered rows.
 * GenerateCSV_Report_TestCase appends a heading block and then one row per PDMessage through
 * iteratePacketListForCSV. Times in those rows pass through FormatTime, FormatNumber and
 * TimeFormat, which turn a double into an engineering-style mantissa and then regroup its digits.
 * The row counter m_TestResultSlNo is shared instance state, so one instance keeps numbering rows
 * across every summary it writes, and both public methods catch exceptions and send them to the
 * framework debug logger instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TestCaseHelper;
using AppFrameWork;
using System.Reflection;
using System.Text;
using SelvaDex;
using USB_PDModule;

namespace Brivatra.APIValidation
{
   /// <summary>
   /// Each report method opens and disposes its own StreamWriter, so no file stays open between
   /// calls; only the summary serial number carries over from one call to the next.
   /// </summary>
   public class API_CSV_Report
    {
        /// <summary>
        /// Report folder of the most recent call; each public method overwrites it before building
        /// its file path from it.
        /// </summary>
        private string filePath;
        /// <summary>
        /// Serial number for summary rows, starting at 1 and incremented once per primary result;
        /// it is never reset, so a second GenerateCSV_Report call on the same instance continues
        /// from where the first ended.
        /// </summary>
        private int m_TestResultSlNo = 1;
        /// <summary>
        /// Mantissa digits after the decimal point used by FormatNumber; with 8, a number renders
        /// as one digit, a point, eight digits, then E, sign and exponent, which gives the
        /// 13-character minimum that FormatNumber checks. TimeFormat's 7- and 8-digit branches rely
        /// on this width.
        /// </summary>
        private int NO_DECIMAL_DIGITS = 8;

        //constructor
        public API_CSV_Report()
        {
        }

        //This method is generating the .CSV summary report of the completed test cases
        public void GenerateCSV_Report(string path)
        {
            try
            {
                    filePath = path;
                    // The file name is fixed, so the summary always lands in the given folder as
                    // Test_Summary.csv.
                    string csvpath = filePath + "\\Test_Summary.csv";
                    // Append is false, so each call replaces any earlier summary; the Windows-1250
                    // code page is requested by name through Encoding.GetEncoding.
                    using (StreamWriter sw = new StreamWriter(csvpath, false, Encoding.GetEncoding("windows-1250")))
                    {
                        // A SEP=, first line tells spreadsheet programs to split on commas
                        // regardless of the regional list separator.
                        sw.WriteLine("SEP=,");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("High Level Mapping Summary:");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("Sl No, Test Name,Test Desc,Test Result");

                        int iTestActCnt = 0;
                        int iTestTotal = 0;

                        // Copies the shared completed-test list into a local list before writing;
                        // the copy holds the same result objects, so only the list itself is
                        // separate.
                        List<PDTestResult> pdResult = new List<PDTestResult>();
                       
                        for (int i = 0; i < ModuleHelper.ComplTestList.Count; i++)
                        {
                            pdResult.Add(ModuleHelper.ComplTestList[i]);
                        }

                        iTestTotal = ModuleHelper.ComplTestList.Count;

                        // iIterations works out to iTestTotal - (iTestTotal - 1) = 1 for any
                        // count, an empty list included, so the outer loop runs exactly once; with
                        // 0 results only the heading block is written.
                        iTestActCnt = (iTestTotal - 1);
                        int iStartIdx = 1;
                        int iStopIdx = iTestActCnt;
                        int iIterations = iTestTotal - iTestActCnt;
                        for (int i = 0; i < iIterations; i++)
                        {
                            string sIndex = iStartIdx.ToString();
                            string sTabSpace = "";
                            for (int j = 0; j < pdResult.Count; j++)
                            {
                                // Each top-level result expands to its whole subtree, and every
                                // resulting line is preceded by an empty line, so rows in the file
                                // are separated by blank lines.
                                List<string> Rdata = GetPrimaryTestResults(pdResult[j]); //construct the data string
                                foreach (string t in Rdata)
                                {
                                    sw.WriteLine("");//adding new line    
                                    sw.WriteLine(t);//write the data
                                }
                            }//loop per test case
                            iStopIdx++;
                        }//iterations
                        sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Report an error
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }               

        /// <summary>
        /// Flattens one result into CSV lines in depth-first order: the result's own row, then each
        /// child's subtree (which ends with that child's secondary tests), then this result's own
        /// secondary tests.
        /// </summary>
        private List<string> GetPrimaryTestResults(PDTestResult testResult)
        {
            List<string> headerData = new List<string>();
            // The serial number is taken before the children are visited, so a parent always gets
            // a smaller number than its descendants; e.g. a root with two children gets 1 and the
            // children 2 and 3. The result column shows the enum's name through DeclaredName.
            headerData.Add((m_TestResultSlNo++).ToString() + "," + testResult.TestName +"," + testResult.TestDesc + "," + testResult.TestResult.DeclaredName());
            for (int i = 0; i < testResult.TestList.Count; i++)
            {
                headerData.AddRange(GetPrimaryTestResults(testResult.TestList[i]));
            }
            for (int j = 0; j < testResult.SecTestList.Count; j++)
            {
                // Secondary tests take no serial number; they contribute whatever lines
                // GetTestDetails returns.
                headerData.AddRange(GetSecondaryTestResults(testResult.SecTestList[j]));
            }
            return headerData;
        }

        /// <summary>
        /// Pre-order walk of a secondary test: its own detail line first, then the lines of every
        /// nested secondary test, depth first, so recursion depth equals the nesting depth of
        /// TestList.
        /// </summary>
        private List<string> GetSecondaryTestResults(PDSecTest secTestResults)
        {
            List<string> secTestData = new List<string>();
            secTestData.Add(secTestResults.GetTestDetails());
            for (int i = 0; i < secTestResults.TestList.Count; i++)
            {
                secTestData.AddRange(GetSecondaryTestResults(secTestResults.TestList[i]));
            }

            return secTestData;
        }        
        

        //This method is generating .CSV report per Test case
        public void GenerateCSV_Report_TestCase(List<PDMessage> pdMsgCollec, string path, string filename, bool isVoltageUpdate = false)
        {
            // Failures in this path are logged at Info level, unlike the Error level used by the
            // other catch blocks here.
            try
            {
                filePath = path;
                string csvpath = filePath + "\\" + filename + ".csv";
                // Append is true, so calling this twice with the same name adds a second SEP=,
                // line, heading block and row set below the first instead of replacing the file.
                using (StreamWriter sw = new StreamWriter(csvpath, true, Encoding.GetEncoding("windows-1250")))
                {

                    //Write Packet List dumped on to the Display to CSV report
                    Generate_CSV_TestCase_Packet_List(pdMsgCollec, sw, isVoltageUpdate);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Report an error
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "GenerateCSV_Report_TestCase -->>" + ex.ToString());
            }
        }

        #region GenerateCSV
        private void Generate_CSV_TestCase_Packet_List(List<PDMessage> pDMessages, StreamWriter sw, bool isVoltageUpdate = false)
        {
           // Header plus the literal T forms the column name DeltaT; that column holds the gap
           // before each row, computed in iteratePacketListForCSV.
           string Header = "Delta";
           sw.WriteLine("SEP=,");
           sw.WriteLine("Packet List:");
           sw.WriteLine("");
           sw.WriteLine("");
            // The heading must match the row layout chosen by the same flag in
            // iteratePacketListForCSV: with the flag the Voltage column sits between Cable Message
            // and SOP, without it that column is absent.
            if (isVoltageUpdate)
            {
                sw.WriteLine("Index,Start time(s.ms.us.ns),Stop time(s.ms.us.ns)," + Header + "T ,Message Origin,Tester Message,DUT Message,Cable Message,Voltage,SOP,Port Type,Msg ID,PDO,Header(MSB to LSB),Payload(LSB to MSB)");
            }
            else
            {
                sw.WriteLine("Index,Start time(s.ms.us.ns),Stop time(s.ms.us.ns)," + Header + "T ,Message Origin,Tester Message,DUT Message,Cable Message,SOP,Port Type,Msg ID,PDO,Header(MSB to LSB),Payload(LSB to MSB)");

            }
            iteratePacketListForCSV(pDMessages, sw, isVoltageUpdate);
        }
        #endregion
        /// <summary>
        /// Writes a packet list heading whose time columns use the Greek mu character, with no
        /// SEP=, line, and then delegates the rows to iteratePacketListForCSV with its default
        /// flag.
        /// </summary>
        private void Generate_html_TestCase_Packet_List(List<PDMessage> pDMessages, StreamWriter sw)
        {
           sw.WriteLine("Packet List:");
           sw.WriteLine("");
           sw.WriteLine("Index,Start time(s.ms.\u03BCs.ns),Stop time(s.ms.\u03BCs.ns),Message Origin,Tester Message,DUT Message,Cable Message,Voltage,SOP,Port Type,Msg ID,PDO,Header(MSB to LSB),Payload(LSB to MSB)");
           iteratePacketListForCSV(pDMessages, sw);
        }
        
        //method to iterate the messages in the capture and write to the sw
        private void iteratePacketListForCSV(List<PDMessage> TotalMessageList, StreamWriter sw, bool isVoltageUpdate = false)
        {
         
            try
            {
                // All row fields are declared outside the loop, so values persist from one message
                // to the next; the tester, DUT and cable names are reset each pass, while
                // DtimeString carries forward.
                string Index            = null;
                string StartTime        = null;
                string StopTime         = null;
                double delTime          = 0.0;
                // Stays null for the first row, which concatenates as an empty DeltaT field;
                // afterwards it holds the gap computed at the end of the previous pass.
                string DtimeString      = null;
                string colorTheme       = null;
                string testerMsg        = null;
                string dutMsg           = null;
                string cblMsg           = null;
                string SOP              = null;
                string MsgID            = null;
                string MsgDesc          = null;
                string PortType         = null;
                string PdoStr           = null;
                string PdoDetail        = null;
                string Payload          = null;
                string Voltage          = null;
                string sRowData         = null;


                // One CSV row per message in list order; an exception anywhere stops the loop and
                // leaves the rows already written in the stream.
                for (int i=0; i<TotalMessageList.Count; i++)
                {
                    // Index is the message's ActualGlobalIndex, not its position in this list.
                    Index = TotalMessageList[i].ActualGlobalIndex.ToString();
                    // Start and stop pass through FormatTime with no unit scaling and then
                    // TimeFormat, so a value of 1.06213843 prints as 1.062.138.043.
                    StartTime = TimeFormat(FormatTime(TotalMessageList[i].dStartTime, Units.UNITS_BLANK));
                    StopTime = TimeFormat(FormatTime(TotalMessageList[i].dStopTime, Units.UNITS_BLANK));
                    // A message counts as cable traffic only when its SOP type is SOP_SOP1 or
                    // SOP_SOP2 and its power role is CABLE_PLUG; IsTesterMsg then picks the
                    // direction, giving C-> or T-> for tester messages and <-C or <-D otherwise.
                    if (TotalMessageList[i].IsTesterMsg)
                    {
                        if ((
                            TotalMessageList[i].sopType == SOP_TYPE.SOP_SOP1 ||
                            TotalMessageList[i].sopType == SOP_TYPE.SOP_SOP2) &&
                            TotalMessageList[i].msgPwrRole == Port_Power_Role.CABLE_PLUG)
                            colorTheme = "C->";
                        else
                            colorTheme = "T->";
                    }
                    else
                    {
                        if ((
                            TotalMessageList[i].sopType == SOP_TYPE.SOP_SOP1 ||
                            TotalMessageList[i].sopType == SOP_TYPE.SOP_SOP2) &&
                            TotalMessageList[i].msgPwrRole == Port_Power_Role.CABLE_PLUG)
                            colorTheme = "<-C";
                        else
                            colorTheme = "<-D";
                    }
                    // Cleared every pass because they live outside the loop; without this a row
                    // would also carry the previous row's message name in another column.
                    testerMsg = null;
                    dutMsg = null;
                    cblMsg = null;
                    // The message name goes in exactly one of the three columns: T-> to Tester,
                    // <-D to DUT, and both cable markers to Cable; the other two stay null and
                    // print as empty fields.
                    if (colorTheme == "T->")
                        testerMsg = TotalMessageList[i].msgType.DeclaredName();
                    else if (colorTheme == "<-D")
                        dutMsg = TotalMessageList[i].msgType.DeclaredName();
                    else
                        cblMsg = TotalMessageList[i].msgType.DeclaredName();
                    SOP = TotalMessageList[i].sopType.DeclaredName();
                    PdoDetail = GetHeaderDetails(TotalMessageList[i]);
                    // Port Type joins data role, power role and the header summary, e.g. data role
                    // name, slash, power role name, then /R3 or /R2/VDM_Ver2/ from
                    // GetHeaderDetails.
                    PortType = TotalMessageList[i].msgDataRole.DeclaredName() + "/" + TotalMessageList[i].msgPwrRole.DeclaredName() + PdoDetail;
                    MsgID = TotalMessageList[i].msgID.ToString();
                    MsgDesc = TotalMessageList[i].MsgDesc;
                    // For SR_SS messages in the CAT_PPS_ADJUSTABLE category the description is
                    // replaced with the configured load plus A, e.g. a load of 3 gives 3A.
                    if(TotalMessageList[i].msgType == SelvaDex.MsgType.MSGTYP_SR_SS && TotalMessageList[i].m_MsgCategory == SelvaDex.MsgCatagory.CAT_PPS_ADJUSTABLE)
                    {
                        MsgDesc = TotalMessageList[i].EloadConfiguredLoad.ToString() + "A";
                    }
                    PdoStr = GetHeaderDetails(TotalMessageList[i]); //It's not Pdostr actually but header str ; the CSV file had column name as Pdo
                    // The 16-bit header is written as four uppercase hex digits, e.g. 0x1A1
                    // becomes 0x01A1; in the row it follows MsgDesc, so MsgDesc falls under the
                    // PDO heading and this value under Header(MSB to LSB).
                    PdoStr = "0x" + TotalMessageList[i].Header.ToString("X4");
                    Payload = "";
                    // Bytes are written in list order, each as 0x plus at least two uppercase hex
                    // digits and a trailing dash, e.g. 0x01 and 0xAB give 0x01-0xAB-; an empty
                    // list leaves the field empty.
                    for (int j = 0; j < TotalMessageList[i].PdoByteList.Count; j++)
                    {
                        Payload = Payload + "0x" + TotalMessageList[i].PdoByteList[j].ToString("X").PadLeft(2, '0') + "-";
                    }
                    // Formatted with six decimals by the N format of the current culture, e.g.
                    // 20.5 becomes 20.500000; it is placed in the row only when isVoltageUpdate is
                    // set.
                    Voltage = String.Format("{0:N6}", TotalMessageList[i].dMsgVoltMax);
                    // Both layouts end with a space after the payload; the only difference is the
                    // Voltage field after Cable Message.
                    if (isVoltageUpdate)
                    {
                        sRowData = Index + "," + StartTime + "," + StopTime + "," + DtimeString + "," +
                                        colorTheme + "," + testerMsg + "," + dutMsg + "," + cblMsg + "," +
                                        Voltage + "," + SOP + "," + PortType + "," + MsgID + "," + MsgDesc + "," +
                                        PdoStr + "," + Payload + " ";
                    }
                    else
                    {
                        sRowData = Index + "," + StartTime + "," + StopTime + "," + DtimeString + "," +
                                      colorTheme + "," + testerMsg + "," + dutMsg + "," + cblMsg + "," +
                                      SOP + "," + PortType + "," + MsgID + "," + MsgDesc + "," +
                                      PdoStr + "," + Payload + " ";
                    }
                    sw.WriteLine(sRowData);

                    // The gap for the next row is computed after this row is written, as the next
                    // message's start minus this message's stop; e.g. a stop at 1.000002 and a
                    // next start at 1.000010 give 0.000008, which prints as 8.00000000 uS. The
                    // last message computes nothing.
                    if (i < (TotalMessageList.Count - 1))
                    {
                        delTime = TotalMessageList[i + 1].dStartTime - TotalMessageList[i].dStopTime;
                        DtimeString = TimeFormat(FormatTime(delTime, Units.UNITS_BLANK));
                    }
                }
            }
            catch (Exception ex)
            {
                // Report an error
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        /// <summary>
        /// Regroups a FormatTime string into dot-separated three-digit groups when its fraction is
        /// purely digits. The S becomes a space and is trimmed before splitting on dots, so a unit
        /// letter left by FormatNumber makes the fraction unparseable and the input comes back
        /// unchanged, S included.
        /// </summary>
        private string TimeFormat(string timestr)
        {
            try
            {
                string[] timeParts = timestr.Replace("S", " ").Trim().Split('.');
                string Format = "000.##";
                if (timeParts.Length >= 2)
                {
                    string starttime_1 = timeParts[0];
                    int starttime_2 = 0;
                    int starttime_2_len = timeParts[1].Length;
                    // TryParse drops leading zeros, so the branch is chosen by the string length
                    // taken before parsing.
                    if (int.TryParse(timeParts[1], out starttime_2))
                    {
                        // Seven fraction digits come from an exponent of 1 in FormatNumber; e.g.
                        // 12.3456789 splits as 3456789/10000 = 345, 6789/10 = 678 and 9, giving
                        // 12.345.678.009.
                        if (starttime_2_len == 7)// 5213843 = 521 .3843
                            timestr = starttime_1 + "." + (starttime_2 / 10000).ToString(Format) + "." + ((starttime_2 % 10000 / 10)).ToString(Format) + "." + ((starttime_2 % 10000 % 10).ToString(Format));
                        else if (starttime_2_len == 8)// 06213843 = 062 .13843
                            timestr = starttime_1 + "." + (starttime_2 / 100000).ToString(Format) + "." + ((starttime_2 % 100000 / 100)).ToString(Format) + "." + ((starttime_2 % 100000 % 100).ToString(Format));
                    }
                }
            }
            catch (Exception ex)
            {
                // Report an error
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            // Returns the input unchanged on any parse miss or exception.
            return timestr;
        }

        /// <summary>
        /// Builds the header summary that iteratePacketListForCSV appends to the Port Type column;
        /// the result always starts with a slash.
        /// </summary>
        private string GetHeaderDetails(PDMessage pkt)
        {
            string PortType = "/";
            try
            {
                // EPR mode, EPR keep-alive and SR_SS messages skip header decoding and show /-.
                if(pkt.msgType == MsgType.MSGTYP_EPR_MODE || pkt.msgType == MsgType.MSGTYP_EPR_KEEP_ALIVE || 
                    pkt.msgType == MsgType.MSGTYP_SR_SS)
                {
                    return "/-";
                }
                // Decodes the header with the SOP and message type, then reads two fields from the
                // result: HDR_PWR_ROLE picks the R label, and VDM_STRCU_VERSION is consulted only
                // for VDM messages.
                PDOData pdoData = UsbPDHelper.GetHeaderDetails(pkt.Header, pkt.sopType, pkt.msgType);
                PDOElement PDorRData = pdoData.GetPDOElement(PDOEnum.HDR_PWR_ROLE, "");
                PDOElement vdmVerData = pdoData.GetPDOElement(PDOEnum.VDM_STRCU_VERSION, "");
                string vdmVerInfo = "";
                if (pkt.msgType == MsgType.MSGTYP_VDM)
                {
                    vdmVerInfo = "/";
                    // ParamValue 0 gives VDM_Ver1, 1 gives VDM_Ver2 and anything else VDM_Err; the
                    // version text sits between slashes, so a VDM result looks like /R2/VDM_Ver2/.
                    if (vdmVerData.ParamValue == 0)
                        vdmVerInfo += "VDM_Ver1/";
                    else if (vdmVerData.ParamValue == 1)
                        vdmVerInfo += "VDM_Ver2/";
                    else
                        vdmVerInfo += "VDM_Err/";
                }
                // DecValue maps 2 to R3, 1 to R2, 0 to R1 and anything else to R-; e.g. a non-VDM
                // message with DecValue 2 yields /R3.
                if (PDorRData.DecValue == 2)
                {
                    PortType += "R3" + vdmVerInfo;
                }
                else if (PDorRData.DecValue == 1)
                    PortType += "R2" + vdmVerInfo;
                else if (PDorRData.DecValue == 0)
                    PortType += "R1" + vdmVerInfo;
                else
                    PortType += "R-" + vdmVerInfo;

            }
            catch (Exception ex)
            {
                // Report an error
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            // If decoding throws, the method still returns whatever was built so far, which is at
            // least the leading slash.
            return PortType;
        }

        //Convert the data in to required format for printing
        private string FormatTime(double value, AppFrameWork.Units inUnits)
        {
            // Works on the magnitude so FormatNumber always sees a non-negative value, then
            // restores the sign as a leading dash and appends S; e.g. -0.5 becomes -500.000000 mS.
            // An empty FormatNumber result still yields S or -S.
            bool isNeg = false;
            if (value < 0.0)
            {
                isNeg = true;
                value = value * (-1);
            }
            string retVal = FormatNumber(value, inUnits);
            if (isNeg)
            {
                retVal = "-" + retVal + "S";
            }
            else
            {
                retVal = retVal + "S";
            }

            return retVal;
        }

        /// <summary>
        /// Produces a fixed-width scientific string and rewrites it into engineering notation: the
        /// exponent decides how far the decimal point moves and which unit letter is appended.
        /// </summary>
        private string FormatNumber(double value, AppFrameWork.Units inUnits)
        {
            string retVal = "";
            try
            {
                //Convert the unit to base units.
                //All other units are hidden from the runtime functions
                double baseValue = value;

                // Blank and decimal units skip conversion; any other unit is scaled by
                // ConvertToBaseUnits first.
                if (inUnits != Units.UNITS_BLANK && inUnits != Units.UNITS_DECIMAL)
                {
                    baseValue = ConvertToBaseUnits(value, inUnits);
                }
                //Create the formatter string based on the decimal config

                //Fetch the two least sig nibbles
                string decString = "";
                decString = decString.PadRight(NO_DECIMAL_DIGITS, '0');
                // With eight zeros the pattern is #.00000000E+0, so 0.05 renders as 5.00000000E-2:
                // index 10 is the E, 11 the exponent sign, and 12 onward the exponent digits.
                retVal = baseValue.ToString("#." + decString + "E+0");

                //Condition to check for correct number of expected digits
                int minStrLen = NO_DECIMAL_DIGITS + 5;

                // A string shorter than 13 characters lacks part of the mantissa, E, sign and
                // exponent layout, so an empty result is returned.
                if (retVal.Length < minStrLen)
                {
                    //Return blank string
                    return "";
                }
                int expVal = 0;
                // Reads every exponent digit from index 12 on, so a two-digit exponent such as
                // E-10 parses as 10; a failed parse also yields an empty string.
                if (!int.TryParse(retVal.Substring(minStrLen - 1), out expVal))
                {
                    //Return blank string
                    return "";
                }

                // Each case that moves the point first removes the dot at index 1 and then inserts
                // a new one, which keeps the builder the same length as retVal, so the final
                // Remove can size its count from retVal.Length.
                StringBuilder strBld = new StringBuilder(retVal);

                //Perform the conversion here
                if (retVal[minStrLen - 2] == '+')
                {
                    //As per Data Dictionary, Hi level messages dont have exponent
                    switch (expVal)
                    {
                        // Exponents 0, 3, 6 and 9 keep the point after the first digit and only
                        // drop the exponent, adding K, M or G for 3, 6 and 9; an exponent above 11
                        // matches no case and the scientific string is returned as is.
                        case 0:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            retVal = strBld.ToString();
                            break;
                        // Exponent 1 moves the point one place right, e.g. 12.5 renders as
                        // 1.25000000E+1 and becomes 12.5000000, with seven fraction digits.
                        case 1:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            retVal = strBld.ToString();
                            break;
                        // Exponent 2 moves the point two places, e.g. 125 becomes 125.000000;
                        // cases 4, 5, 7, 8, 10 and 11 repeat the same two shifts with K, M or G.
                        case 2:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            retVal = strBld.ToString();
                            break;
                        case 3:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" K");
                            retVal = strBld.ToString();
                            break;
                        // e.g. 15000 renders as 1.50000000E+4 and becomes 15.0000000 K.
                        case 4:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" K");
                            retVal = strBld.ToString();
                            break;
                        case 5:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" K");
                            retVal = strBld.ToString();
                            break;
                        case 6:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" M");
                            retVal = strBld.ToString();
                            break;
                        case 7:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" M");
                            retVal = strBld.ToString();
                            break;
                        case 8:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" M");
                            retVal = strBld.ToString();
                            break;
                        case 9:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" G");
                            retVal = strBld.ToString();
                            break;
                        case 10:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" G");
                            retVal = strBld.ToString();
                            break;
                        case 11:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" G");
                            retVal = strBld.ToString();
                            break;
                    }
                }
                else
                {
                    //As per Data Dictionary, Hi level messages dont have exponent
                    switch (expVal)
                    {
                        // For negative exponents the shifts run the other way: 1, 4, 7, 10 and 13
                        // move the point two places, 2, 5, 8, 11 and 14 one place, and 3, 6, 9, 12
                        // and 15 none, so the mantissa runs from 1 to below 1000 with m, u, n, p
                        // or f. Exponents beyond 15 match no case and stay scientific.
                        case 0:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            retVal = strBld.ToString();
                            break;
                        // e.g. 0.5 renders as 5.00000000E-1 and becomes 500.000000 m.
                        case 1:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" m");
                            retVal = strBld.ToString();
                            break;
                        // e.g. 0.05 renders as 5.00000000E-2 and becomes 50.0000000 m.
                        case 2:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" m");
                            retVal = strBld.ToString();
                            break;
                        // e.g. 0.005 becomes 5.00000000 m, with the point left where it was.
                        case 3:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" m");
                            retVal = strBld.ToString();
                            break;
                        case 4:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" u");
                            retVal = strBld.ToString();
                            break;
                        case 5:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" u");
                            retVal = strBld.ToString();
                            break;
                        case 6:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" u");
                            retVal = strBld.ToString();
                            break;
                        // e.g. 0.0000005 renders as 5.00000000E-7 and becomes 500.000000 n.
                        case 7:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" n");
                            retVal = strBld.ToString();
                            break;
                        case 8:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" n");
                            retVal = strBld.ToString();
                            break;
                        case 9:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" n");
                            retVal = strBld.ToString();
                            break;
                        case 10:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" p");
                            retVal = strBld.ToString();
                            break;
                        case 11:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" p");
                            retVal = strBld.ToString();
                            break;
                        case 12:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" p");
                            retVal = strBld.ToString();
                            break;
                        case 13:
                            strBld.Remove(1, 1);
                            strBld.Insert(3, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" f");
                            retVal = strBld.ToString();
                            break;
                        case 14:
                            strBld.Remove(1, 1);
                            strBld.Insert(2, '.');
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" f");
                            retVal = strBld.ToString();
                            break;
                        case 15:
                            strBld.Remove(minStrLen - 3, retVal.Length - (minStrLen - 3));
                            strBld.Append(" f");
                            retVal = strBld.ToString();
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Report an error
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            return retVal;
        }

        //Convert values to base units as a part of number formatting
        private double ConvertToBaseUnits(double value, AppFrameWork.Units inUnits)
        {
            // Scales a value given in the named unit to the plain unit, e.g. 2.5 in UNITS_MILLI
            // returns 0.0025; units without a case, UNITS_DECIMAL included, pass through
            // unchanged.
            double retVal = 0;
            switch (inUnits)
            {
                case AppFrameWork.Units.UNITS_GIGA:
                    retVal = value * 1000000000; //Multiply by 10^9 as its a giga conversion
                    break;
                case AppFrameWork.Units.UNITS_MEGA:
                    retVal = value * 1000000;    //Multiply by 10^6 as its a mega conversion
                    break;
                case AppFrameWork.Units.UNITS_KILO:
                    retVal = value * 1000;      //Multiply by 10^3 as its a kilo conversion
                    break;
                case AppFrameWork.Units.UNITS_BLANK:
                    retVal = value * 1;         //No change
                    break;
                case AppFrameWork.Units.UNITS_MILLI:
                    retVal = value * (0.001);   //Multiply by 10^-3 as its a milli conversion
                    break;
                case AppFrameWork.Units.UNITS_MICRO:
                    retVal = value * (0.000001);//Multiply by 10^-6 as its a micro conversion
                    break;
                case AppFrameWork.Units.UNITS_NANO:
                    retVal = value * (0.000000001); //Multiply by 10^-9 as its a nano conversion
                    break;
                case AppFrameWork.Units.UNITS_PICO:
                    retVal = value * (0.000000000001); //Multiply by 10^-12 as its a pico conversion
                    break;
                case AppFrameWork.Units.UNITS_FEMTO:
                    retVal = value * (0.000000000000001); //Multiply by 10^-15 as its a femto conversion
                    break;
                default:
                    retVal = value;
                    break;
            }
            return retVal;
        }
    }
}
