/*
 * Converts a capture trace into an editable CSV, and rebuilds a .grltrace capture from an edited
 * one. The constructor stores the capture path. GenerateCSV loads the trace through DataStore,
 * reads its decoded packets and writes one row per packet next to the capture. ReadFromCSV parses
 * rows back into packet records, writes them through WritePacketDatatoFile_UT and zips the result
 * beside the original capture. Both methods report their outcome through ReturnStatus instead of
 * throwing, and keep the output paths they set in the public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using PelvoTec;
using TestCaseHelper;

namespace NorveVo
{
    /// <summary>
    /// Class created for modifying the grltrace FIle. New CSV will be generated in the same location as the capture file.
    /// Modified csv can be used to generate new trace file
    /// </summary>
    public class ModifyCaptureFile
    {
        ReadPacketDatafromFile_UT readFile = null;
        WritePacketDatatoFile_UT wrFile = null;
        DataStore objDataStore = null;
        /// <summary>
        /// Maps each packet description to the first CSV row written for it. It is not cleared
        /// between GenerateCSV calls, so entries from earlier calls persist.
        /// </summary>
        public Dictionary<string, string> dictMetadata = new Dictionary<string, string>();
        public string OutputCsvFileName = "";
        public string OutputCapFileName = "";
        string strFilePath = "";
      
        public ModifyCaptureFile(string file)
        {
            this.strFilePath=file;
            dictMetadata = new Dictionary<string, string>();
            wrFile = new WritePacketDatatoFile_UT();
            objDataStore = new DataStore();
        }
        public ReturnStatus GenerateCSV()
        {
            ReturnStatus retStatus = new ReturnStatus(false);
            try
            {
                readFile = new ReadPacketDatafromFile_UT();
                string errMsg="";
                bool IsWeakPd = false;
                // A failed load returns at once with an error and writes no CSV.
                bool resStatus= objDataStore.LoadTrace(this.strFilePath,out errMsg,out IsWeakPd);
                if (!resStatus)
                {
                    retStatus.Status = false;
                    retStatus.UpdateError("Could not load the capture file");
                    return retStatus;
                }
                string strFolderpath = Path.GetDirectoryName(strFilePath);
                string strFileName = Path.GetFileNameWithoutExtension(strFilePath);
                // The CSV shares the capture's folder and base name, and FileMode.Create
                // overwrites any existing file.
                OutputCsvFileName = strFolderpath + "\\" + strFileName + ".csv";
                string Outputfile = @OutputCsvFileName;
                readFile.ReadFile(0);
                string str = "";
                int PktCont = readFile.decodedpktData.Count;
                using (StreamWriter sw = new StreamWriter(new FileStream(Outputfile, FileMode.Create, FileAccess.Write)))
                {
                    sw.WriteLine("Port Ind,CW Ind,Desc,Raw bytes,Start time,Stop time,Add bytes,Tester(1)/DUT(0)");
                    for (int i = 0; i < readFile.decodedpktData.Count; i++)
                    {
                        str = readFile.decodedpktData[i].iPortInd.ToString() + ", ";
                        str += readFile.decodedpktData[i].iCodeWordIndex.ToString() + ", ";
                        str += readFile.decodedpktData[i].msgDesc + ", ";
                        // Raw bytes are split into four columns: the bytes before codeword index +
                        // 4, the next 8, the next 8, and the rest. With codeword index 2 and 30
                        // bytes, commas go before bytes 6, 14 and 22.
                        int start1 = readFile.decodedpktData[i].iCodeWordIndex + 4;
                        int end1 = start1 + 8;
                        int end2 = end1 + 8;
                        for (int j = 0; j < readFile.decodedpktData[i].Rawdatalst.Count; j++)
                        {
                            if (start1 == j)
                                str += ",";
                            if (end1 == j)
                                str += ",";
                            if (end2 == j)
                                str += ",";
                            str += readFile.decodedpktData[i].Rawdatalst[j].ToString()+" ";
                        }
                        int rawCount = readFile.decodedpktData[i].Rawdatalst.Count;
                        // A row too short to reach a split point still gets that split's comma, so
                        // every row keeps the same column count. With 10 raw bytes and splits at
                        // 6, 14 and 22, one comma falls inside the bytes and two come after them.
                        if (rawCount <= start1)
                            str += ",";
                        if (rawCount <= end1)
                            str += ",";
                        if (rawCount <= end2)
                            str += ",";
                        // The last column is bit 6 of the byte at the codeword index, so 0x41
                        // gives 1. A row whose raw data doesn't reach that index gets no such
                        // column and ends with seven fields, which ReadFromCSV rejects.
                        if (readFile.decodedpktData[i].Rawdatalst.Count > readFile.decodedpktData[i].iCodeWordIndex)
                        {
                            str += string.Format(", {0}", ((readFile.decodedpktData[i].Rawdatalst[readFile.decodedpktData[i].iCodeWordIndex] >> 6) & 1));
                        }
                        sw.WriteLine(str);
                        if (!dictMetadata.ContainsKey(readFile.decodedpktData[i].msgDesc))
                        {
                            dictMetadata.Add(readFile.decodedpktData[i].msgDesc, str);
                        }
                    }
                }
                retStatus.Status = true;
            }
            catch (Exception e)
            {
                retStatus.Status = false;
                retStatus.UpdateError(e.ToString());
            }
            return retStatus;
        }

        public ReturnStatus ReadFromCSV(string file)
        {
            ReturnStatus retStatus = new ReturnStatus(false);
            try
            {
                // A fresh writer replaces the previous one, so records queued by an earlier call
                // are not written again.
                wrFile = new WritePacketDatatoFile_UT();
                // The previous output capture is deleted before rebuilding. On the first call the
                // name is empty, so nothing is removed.
                if (File.Exists(OutputCapFileName))
                {
                    File.Delete(OutputCapFileName);
                }
                OutputCapFileName = "";

                OutputCsvFileName = file;
                string Outputfile = @OutputCsvFileName;
                using (StreamReader sw = new StreamReader(new FileStream(Outputfile, FileMode.Open, FileAccess.Read)))
                {
                    string str = "";
                    bool isHeader = true;
                    while ((str = sw.ReadLine()) != null)
                    {
                        // The first line is always taken as the header and skipped, whatever it
                        // contains.
                        if (isHeader)
                        {
                            isHeader = false;
                            continue;
                        }
                        PDMessageStSpCwInd dataObj = null;
                        string[] firstLvlSplit = str.Split(',');
                        // Short rows trigger a modal message box and are skipped. Rows whose first
                        // two fields aren't integers are skipped silently.
                        if (firstLvlSplit.Length < 8)
                        {
                            MessageBox.Show("Error in csv data: \n" + str+"\n"+file);
                            continue;
                        }
                        int iTemp;
                        if (int.TryParse(firstLvlSplit[0].Trim(), out iTemp))
                        {
                            int codeIndex;
                            if (int.TryParse(firstLvlSplit[1].Trim(), out codeIndex))
                            {
                                dataObj = new PDMessageStSpCwInd(codeIndex);
                                // The port index is cast to byte, keeping its low 8 bits.
                                dataObj.iPortInd = (byte)iTemp;
                                List<string> rawData = new List<string>();
                                // Every field from column 3 on, the last excluded, is parsed as
                                // space-separated decimal bytes. Tokens that do not parse as 0 to
                                // 255 are dropped.
                                for (int i = 3; i < firstLvlSplit.Length - 1; i++)
                                {
                                    rawData.Add(firstLvlSplit[i]);
                                }
                                for (int i = 0; i < rawData.Count; i++)
                                {
                                    string[] eachData = rawData[i].Trim().Split(' ');
                                    for (int j = 0; j < eachData.Length; j++)
                                    {
                                        if (eachData[j] == "")
                                        {
                                            continue;
                                        }
                                        byte iTemp1;
                                        if (byte.TryParse(eachData[j].Trim(), out iTemp1))
                                        {
                                            dataObj.Rawdatalst.Add(iTemp1);
                                        }
                                    }
                                }
                                byte iRtrDataCon;
                                // A last field that doesn't parse leaves 0, which clears the bit.
                                // byte.TryParse allows leading and trailing spaces, so " 1"
                                // parses. A codeword byte of 0x05 with a last field of 1 becomes
                                // 0x45.
                                byte.TryParse((firstLvlSplit.Last()), out iRtrDataCon);
                                if (dataObj.Rawdatalst.Count > dataObj.iCodeWordIndex)
                                {
                                    if (iRtrDataCon == 0)
                                        dataObj.Rawdatalst[dataObj.iCodeWordIndex] = (byte)(dataObj.Rawdatalst[dataObj.iCodeWordIndex] & ~(1 << 6));
                                    else
                                        dataObj.Rawdatalst[dataObj.iCodeWordIndex] = (byte)(dataObj.Rawdatalst[dataObj.iCodeWordIndex] | (1 << 6));
                                }
                                wrFile.CClineFiledata.Add(dataObj);
                            }
                        }
                    }
                }
                wrFile.WriteEnddatatoFile();
                string strFolderpath = Path.GetDirectoryName(this.strFilePath);
                string strFileName = Path.GetFileNameWithoutExtension(this.strFilePath);

                // The output is named after the capture given to the constructor, not the CSV
                // passed in, and is placed in the capture's folder.
                OutputCapFileName = strFolderpath + @"\" + strFileName + ".grltrace";
                // Success is judged only by the .grltrace existing afterwards; the value returned
                // by ZipAllFilesInFolder is not read.
                bool IsZipped = objDataStore.ZipAllFilesInFolder(strFolderpath,strFileName+".grltrace", Path.GetDirectoryName(wrFile.strpktDataFileloc));
                if (File.Exists(OutputCapFileName))
                {
                    retStatus.Status = true;
                }
                else
                {
                    retStatus.Status = false;
                }
            }
            catch (Exception ex)
            {
                retStatus.Status = false;
                retStatus.UpdateError(ex.ToString());
            }
            return retStatus;
        }
    }
}
