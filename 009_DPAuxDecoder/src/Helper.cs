/*
 * Holds the decoder's shared state in one lazily created instance: the DPCD and EDID register
 * metadata lists, the current DPCD revision, a payload helper and a transaction reference. Decoded
 * packets flow into WriteToCSV, which pairs each request with the packet after it and asks
 * PldHelper to turn the field info into payload text for one CSV row. UpdateManipFieldsMeta
 * rewrites metadata names in place before lookups use them. GetMatchingEDIDFromMetaData reads the
 * list through HelperObj, so GetHelperObj must have run before it is called. The Extensions and
 * Constants types supply queue-based log file helpers and AUX header bit widths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DPAuxDecoder.Models;
using SelvaDex.DPEnum;
using AppFrameWork;

namespace DPAuxDecoder
{
    public class Helper
    {
        /// <summary>
        /// Static queue that is replaced with a new empty one each time the private constructor
        /// runs; ResetHelper uses it only as the receiver for deleting the log file.
        /// </summary>
        private static ConcurrentQueue<string> DebugLogs = null;

        /// <summary>
        /// Log file path that ResetHelper deletes.
        /// </summary>
        private static string FileName = @"C:\ProtoLab\AppData\DpDecode.log";
        public TransactionReference TransactRef { get; set; }
        public List<RegisterMetaData> DPCDMetaData { get; private set; }

        /// <summary>
        /// List which holds EDID info
        /// </summary>
        public List<RegisterMetaData> EDIDMetaData { get; private set; }

        /// <summary>
        /// Converts DPCD and EDID field info into the payload strings that WriteToCSV places in the
        /// Rd and Wr columns.
        /// </summary>
        public Decoder.AUXPayloadHelper PldHelper = null;

        /// <summary>
        /// DPCD Rev
        /// </summary>
        public static Enums.DPCDRevision DPCDRev { get; private set; }

        /// <summary>
        /// Parameterles constructor
        /// </summary>
        private Helper()
        {
            // Private, so instances come only from GetHelperObj; it also resets the static
            // DebugLogs and DPCDRev, and sets DPCDRev to Dpcd15, the same default that ResetHelper
            // restores.
            this.TransactRef = null;
            DebugLogs = new ConcurrentQueue<string>();
            DPCDMetaData = new List<RegisterMetaData>();
            // List which holds EDID info
            EDIDMetaData = new List<RegisterMetaData>();
            DPCDRev = Enums.DPCDRevision.Dpcd15;
            PldHelper = new Decoder.AUXPayloadHelper();
        }

        /// <summary>
        /// Matches every character that is not an ASCII letter or digit; UpdateManipFieldsMeta
        /// deletes these matches, so "Link Rate (x)" becomes "LinkRatex".
        /// </summary>
        public static string PayLoadExpression = "[^a-zA-Z0-9]";

        /// <summary>
        /// Folder WriteToCSV writes the DP AUX export to.
        /// </summary>
        public static string CsvFolder = @"E:\DPAux";

        /// <summary>
        /// Singleton object
        /// </summary>
        private static Helper HelperObj = null;

        /// <summary>
        /// Sync object
        /// </summary>
        private static readonly Object padlock = new Object();

        /// <summary>
        /// Singleton object of this class
        /// </summary>
        public static Helper GetHelperObj
        {
            get
            {
                // Each read takes the lock, so the null check and creation happen as one step and
                // concurrent first callers receive the same instance.
                lock (padlock)
                {
                    if (HelperObj == null)
                    {
                        HelperObj = new Helper();
                    }
                    return HelperObj;
                }

            }
        }

        public static void WriteToLogger(string data)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }


        public void WriteToCSV(List<DPAuxPacket> auxPackets)
        {
            try
            {
                // A null list is treated as empty, and an empty list returns before any folder or
                // file is created.
                auxPackets = auxPackets == null ? new List<DPAuxPacket>() : auxPackets;
                if (auxPackets.Count == 0) return;
                string mFilePath = CsvFolder;
                if (!Directory.Exists(mFilePath))
                {
                    Directory.CreateDirectory(mFilePath);
                }
                if (Directory.Exists(mFilePath))
                {
                    // The file name comes from the current time, with any remaining ':' replaced
                    // by '_' because Windows file names cannot contain colons; one file is written
                    // per call.
                    string fileName = Path.Combine(mFilePath, "DPAux_" + AppFrameWork.Extension.ToFolderPath(DateTime.Now.ToString()).Replace(':', '_') + ".csv");
                    using (StreamWriter sWrieter = new StreamWriter(fileName))
                    {
                        sWrieter.WriteLine("Gl Ind,TS,Msg,ManDec,Addr,DataLen,Nat-Aux AddMap,Sh-Rd,Sh-Wr,Rd,Rd(Sub),Wr,Wr(sub),Add Info");
                        double prevStopTime = 0;
                        string shortPayload = "";
                        // Steps two at a time because each row joins a request (i) with the packet
                        // after it (i + 1); with five packets, rows come from 0, 2 and 4, and the
                        // row from packet 4 has no partner command or partner AdditionalDesc.
                        for (int i = 0; i < auxPackets.Count; i += 2)
                        {
                            shortPayload = "";
                            // The second cell reads "start : stop :  : gap ms", where the gap is
                            // this start minus the previous row's request stop, multiplied by
                            // 1000; for a previous stop of 0.010 and a start of 0.0125, it shows
                            // 2.5ms. The first row measures from 0.
                            string toWrFile = string.Format("{0},{1} : {2} : ",
                                auxPackets[i].ActualGlbInd,
                                auxPackets[i].StartTime.ToString("#0.###"),
                                auxPackets[i].StopTime.ToString("#0.###"))
                                + " : " + ((auxPackets[i].StartTime - prevStopTime) * 1000).ToString("#0.###") + "ms" + ",";
                            string trasaction = string.Format("{0}{1}->{2}->{3}",
                                toWrFile,
                                auxPackets[i].MsgType.DeclaredName(),
                                auxPackets[i].TransactType.DeclaredName(),
                                auxPackets[i].CmdType.DeclaredName());
                            if (i + 1 < auxPackets.Count)
                                trasaction += string.Format("->{0},",
                                   auxPackets[i + 1].CmdType.DeclaredName());
                            trasaction += auxPackets[i].Data32bDesc;
                            // Only I2C rows fill the Addr column (in hex) and the DataLen column;
                            // other message types leave both cells empty.
                            if (auxPackets[i].MsgType == Enums.AUXMessageType.I2CDevice)
                                trasaction += string.Format(",0x{0},{1}",
                                   auxPackets[i].Address.ToString("X"),
                                   auxPackets[i].DataLengthBy);
                            else
                                trasaction += ",,";
                            string editPayload = "";
                            string ManipPayLoad = "";
                            int mInd = i;
                            // For a write that has a following packet, the payload comes from that
                            // packet's field info; every other case uses the request's own field
                            // info.
                            if (auxPackets[i].CmdType == Enums.AuxCommandType.Write && i + 1 < auxPackets.Count)
                                mInd = i + 1;
                            // With no field info, no payload columns are added, and the row goes
                            // straight to the additional description.
                            if (auxPackets[mInd].FieldInfo != null)
                            {
                                // FieldInfo is an untyped object and is tried first as DPCD and
                                // then as EDID. The EDID path fills only the display name and the
                                // edited payload, so shortPayload and ManipPayLoad stay empty; any
                                // other type adds no payload cells.
                                DPCDPayload pldInfo = auxPackets[mInd].FieldInfo as DPCDPayload;
                                if (pldInfo == null)
                                {
                                    // It is EDID payload
                                    EDIDPayload pEdInfo = auxPackets[mInd].FieldInfo as EDIDPayload;
                                    if (pEdInfo != null)
                                    {
                                        trasaction += "," + pEdInfo.FldNameDisp;
                                        /// Getting the Payload and Manipulated payload values
                                        /*****************************************************************/
                                        PldHelper.GetEDIDPayloadDetails(pEdInfo, out editPayload);
                                        /*****************************************************************/
                                    }
                                }
                                else
                                {
                                    /// Including Address details
                                    trasaction += string.Format(",{0}", pldInfo.FieldAddrMap.DeclaredName());
                                    /// Getting the Payload and Manipulated payload values
                                    /*****************************************************************/
                                    PldHelper.GetDPCDPayloadDetails(pldInfo, out editPayload, out ManipPayLoad, out shortPayload);
                                    /*****************************************************************/
                                }

                                // Read rows put the payload in the Rd columns and write rows in the Wr
                                // columns; each branch adds commas so later cells keep their header positions.
                                if (auxPackets[i].CmdType != Enums.AuxCommandType.Write)
                                {
                                    trasaction += "," + shortPayload + ",,"
                                        + editPayload + "," + ManipPayLoad + ",,";
                                }
                                else
                                {
                                    trasaction += ",," + shortPayload + ",,,"
                                        + editPayload + "," + ManipPayLoad;
                                }
                            }
                            // The last cell joins the request's and the partner's AdditionalDesc
                            // with a space.
                            trasaction += "," + auxPackets[i].AdditionalDesc + " " + (i + 1 < auxPackets.Count ? auxPackets[i + 1].AdditionalDesc : "");
                            sWrieter.WriteLine(trasaction);
                            // The next row's gap is measured from the end of this request, not
                            // from the end of its partner.
                            prevStopTime = auxPackets[i].StopTime;
                        }
                        sWrieter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the export without reaching the caller, and rows already
                // written stay in the file.
                Helper.WriteToLogger(string.Format("{0} -> {1}",
                    MethodInfo.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Clears the transaction reference, deletes the log file and restores Dpcd15; it keeps the
        /// metadata lists and PldHelper.
        /// </summary>
        public void ResetHelper()
        {
            this.TransactRef = null;
            DebugLogs.ResetLogFile(FileName);
            DPCDRev = Enums.DPCDRevision.Dpcd15;
        }

        // Update the List which holds DPCD details
        public void UpdateDPCDMetaDetails(List<RegisterMetaData> dpcdData)
        {
            // Stores the caller's list reference without copying it, so later changes the caller
            // makes to that list are visible here.
            DPCDMetaData = dpcdData;
        }

        // Update the List which holds EDID details
        public void UpdateEDIDMetaDetails(List<RegisterMetaData> edidData)
        {
            EDIDMetaData = edidData;
        }
        /// <summary>
        /// Returns a mask of the lowest input bits, equal to (1 &lt;&lt; input) - 1; for example, 3
        /// gives 0x7. Any input outside 1 to 8 gives 0.
        /// </summary>
        public int GetNumberofBits(int input)
        {
            int bitmask = 0;
            switch (input)
            {
                case 1:
                    {
                        bitmask = 0x1;
                        break;
                    }
                case 2:
                    {
                        bitmask = 0x3;
                        break;
                    }
                case 3:
                    {
                        bitmask = 0x7;
                        break;
                    }
                case 4:
                    {
                        bitmask = 0xF;
                        break;
                    }
                case 5:
                    {
                        bitmask = 0x1F;
                        break;
                    }
                case 6:
                    {
                        bitmask = 0x3f;
                        break;
                    }
                case 7:
                    {
                        bitmask = 0x7f;
                        break;
                    }
                case 8:
                    {
                        bitmask = 0xff;
                        break;
                    }

            }
            return bitmask;
        }


        public void UpdateDPCDRevision(Enums.DPCDRevision revision)
        {
            DPCDRev = revision;
        }

        /// <summary>
        /// Each metadata Address has the form "XXh" or "XXh:YYh" in hex. The method trims 'h' from
        /// both ends and parses each part, and a single address covers the range up to 255. With
        /// "08h:09h", Address 9 matches with stAddr 8 and stopAddr 9. The first matching entry
        /// wins. When nothing matches, both outputs are 0 and the EDIDData passed in is returned
        /// unchanged.
        /// </summary>
        public RegisterMetaData GetMatchingEDIDFromMetaData(int Address, RegisterMetaData EDIDData, out int stAddr, out int stopAddr)
        {
            stAddr = 0;
            stopAddr = 0;
            try
            {
                for (int edidCnt = 0; edidCnt < HelperObj.EDIDMetaData.Count; edidCnt++)
                {
                    RegisterMetaData rgMeta = HelperObj.EDIDMetaData[edidCnt];
                    int regStAdd;
                    int.TryParse(rgMeta.Address.Split(':')[0].Trim('h'), System.Globalization.NumberStyles.HexNumber, null, out regStAdd);
                    int regEndAdd = 255;
                    if (rgMeta.Address.Split(':').Count() > 1)
                        int.TryParse(rgMeta.Address.Split(':')[1].Trim('h'), System.Globalization.NumberStyles.HexNumber, null, out regEndAdd);
                    if (Address >= regStAdd && Address <= regEndAdd)
                    {
                        // This is the matching EDID
                        stAddr = regStAdd;
                        stopAddr = regEndAdd;
                        EDIDData = rgMeta;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}",
                    MethodInfo.GetCurrentMethod().Name, ex));

            }
            return EDIDData;
        }


        /// <summary>
        /// Changes each entry in place. "2-Lane Support;1.2" becomes FieldName "2-Lane Support",
        /// DPCDRev "1.2" and manipulated name "_2LaneSupport", and subfields are handled the same
        /// way. A null list is ignored.
        /// </summary>
        public void UpdateManipFieldsMeta(List<RegisterMetaData> metaData)
        {
            try
            {
                if (metaData != null)
                {
                    string FldName = "";
                    for (int i = 0; i < metaData.Count; i++)
                    {
                        FldName = metaData[i].FieldName;
                        string newFldName = "";
                        string dpcdRev = "";
                        GetDPCDRev(FldName, out newFldName, out dpcdRev);
                        metaData[i].FieldName = newFldName;
                        metaData[i].DPCDRev = dpcdRev;
                        // If cleaning leaves an empty name, EnumUSHandling throws and the catch
                        // below ends the loop, so entries after that point keep their original
                        // names.
                        string cleanedName = Regex.Replace(metaData[i].FieldName, PayLoadExpression, "");
                        metaData[i].MainFldNameManip = EnumUSHandling(cleanedName);
                        for (int j = 0; j < metaData[i].SubFields.Count; j++)
                        {
                            FldName = metaData[i].SubFields[j].SubFieldName;
                            newFldName = "";
                            dpcdRev = "";
                            GetDPCDRev(FldName, out newFldName, out dpcdRev);
                            metaData[i].SubFields[j].SubFieldName = newFldName;
                            metaData[i].SubFields[j].DPCDRev = dpcdRev;
                            cleanedName = Regex.Replace(metaData[i].SubFields[j].SubFieldName, PayLoadExpression, "");
                            metaData[i].SubFields[j].SubFldNameManip = EnumUSHandling(cleanedName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}",
                    MethodInfo.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Text before the first ';' becomes the name and the next segment becomes the revision;
        /// without a ';' the revision is empty, and any further segments are dropped.
        /// </summary>
        private void GetDPCDRev(string FldName, out string newFldName, out string dpcdRev)
        {
            newFldName = "";
            dpcdRev = "";
            try
            {
                string[] strArr = FldName.Split(';');
                newFldName = strArr[0];
                if (strArr.Length > 1)
                    dpcdRev = strArr[1];
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}",
                    MethodInfo.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Prefixes '_' when the first character is a digit, so the result never starts with one.
        /// The Substring call sits outside the try, so an empty string throws to the caller.
        /// </summary>
        public string EnumUSHandling(string curr)
        {
            string first = curr.Substring(0, 1);
            try
            {
                int en = 0;
                if (Int32.TryParse(first, out en))
                {
                    curr = string.Format("{0}", "_" + curr);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}",
                    MethodInfo.GetCurrentMethod().Name, ex));

            }
            return curr;
        }
    }

    class MetaData
    {
    }

    /// <summary>
    /// Log helpers on a string queue; each one returns false whatever happens.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Drains the queue in dequeue order and appends each entry to the file, which is opened in
        /// append mode, so entries build up across calls until ResetLogFile deletes the file.
        /// </summary>
        public static bool WriteLogToFile(this ConcurrentQueue<string> logData, string fileName)
        {
            using (StreamWriter streamWrProcessExceptions = new StreamWriter(fileName, true))
            {
                string prcString = string.Empty;
                while (logData.TryDequeue(out prcString))
                {
                    streamWrProcessExceptions.WriteLine(prcString);
                }
                streamWrProcessExceptions.Close();
            }
            return false;
        }

        public static bool EnqueueLog(this ConcurrentQueue<string> logData, string data)
        {
            logData.Enqueue(data);
            return false;
        }
        /// <summary>
        /// Deletes the file only; entries still in the queue stay there.
        /// </summary>
        public static bool ResetLogFile(this ConcurrentQueue<string> logData, string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
            return false;
        }
    }

    /// <summary>
    /// Bit widths of the AUX request header fields; command, address and length together take 4 +
    /// 20 + 8 = 32 bits.
    /// </summary>
    public static class Constants
    {
        public static string SYNC = "11110000";
        public static int COMMBITCOUNT = 4;
        public static int ADDRESSBITCOUNT = 20;
        public static int LENGTHBITCOUNT = 8;
        public static int BYTEWIDTH = 8;
    }
}
