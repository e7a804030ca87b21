/*
 * Moves the C2 base board FRAM image between the controller, reference layouts, CSV exports and
 * binary files. Reading pulls the raw FRAM bytes through a shared FramData, picks a FramSheet
 * layout from how many bytes came back, and walks that layout row by row to write a timestamped
 * CSV. Writing turns a sheet file into rows, joins their bytes and writes them from a start
 * address. Upgrading keeps most of the existing image, appends a calibration binary, patches
 * header bytes and writes the result back, saving copies before and after. Small data classes for
 * cable resistance and self-calibration values sit alongside.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex.SysData.Data;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
namespace BeltaRex.SysData.C2SysData
{
    /// <summary>
    /// One FramData and one FramSheet live as long as this object, so RawData and ReadOffset carry
    /// over between the read, write and upgrade calls.
    /// </summary>
    public class FRAMReadWrite
    {
        DateTime mDateTime;
        StreamWriter mFile;
        FramSheet mFramSheet;
        FramData mFramData = null;
        /// <summary>
        /// Byte count that marks a reserved entry when reading; such entries report "0" and skip
        /// ten bytes.
        /// </summary>
        int RESERVED = 10;
        public FRAMReadWrite()
        {
            mFramData = new FramData();
            mFramSheet = new FramSheet();
        }

        /// <summary>
        /// Returns false when the address is refused or the sheet yields no rows. Otherwise each
        /// row is logged, the rows' bytes are joined in row order and handed to FramData.Write, and
        /// Write's result is returned.
        /// </summary>
        public bool Decode(string fileName, int startAddress, FramInput framInput)
        {
            // Address 1381 is refused before the sheet is even opened.
            if (startAddress == 1381)
                return false;
            
            int k = 0;
            List<byte> sendingBytelist = new List<byte>();
            List<RowData> tempRowDatalist = mFramData.Decodethesheet(fileName, framInput);
            if (tempRowDatalist.Count == 0)
                return false;

            for (int j = 0; j < tempRowDatalist.Count; j++)
            {
                RowData SheetRow = tempRowDatalist[j];
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, SheetRow.ToString(), DebLogIdentifier.Error);
                sendingBytelist.AddRange(SheetRow.ByteValue);
                
                k += SheetRow.ByteValue.Length;
            }
            // Example: rows of 2, 1 and 4 bytes give a 7-byte buffer written from startAddress
            // onward.
            return mFramData.Write(sendingBytelist, sendingBytelist.Count, (uint)startAddress);
        }
      
        /// <summary>
        /// Reads the whole FRAM, checks its header and picks the matching reference layout. It then
        /// writes one CSV line per layout row, with the value decoded from the FRAM bytes, and
        /// opens the output folder. Returns false for a bad header, an unknown size or a row it
        /// cannot decode.
        /// </summary>
        public bool DecodeFRAMDataFromController()
        {
            bool Start = true;int blkCount = 0;
            string ParDataType = "";
            string ParValue = "";
            string[] RowData= new string[1];
            try
            {  
                string Path = FWAppObj.FWHost.SystemDrive + @"\BRIVATRA\USBPD-C2\System Update\";
                mDateTime = System.DateTime.Now;
                // The stamp is the year followed by two-digit month, day, hour, minute and second,
                // each preceded by an underscore, so each run gets its own file name.
                string currDate = string.Format("_{0}_{1}_{2}_{3}_{4}_{5}",mDateTime.Year ,mDateTime.Month.ToString("D2"), mDateTime.Day.ToString("D2"),
                                                                      mDateTime.Hour.ToString("D2"), mDateTime.Minute.ToString("D2") , mDateTime.Second.ToString("D2"));
               
                string ReadPath = "";
                Path += "C2 Base Board\\";
                if (!Directory.Exists(Path))
                {
                    Directory.CreateDirectory(Path);
                }
                ReadPath = Path + "USBPD C2_System_Update" + currDate + ".csv";
                mFile = new StreamWriter(ReadPath);
                string[] RowDataList = new string[0];
                // RawData is cleared before reading so its count reflects only this read. That
                // count, cast to C2FRAMRev, chooses the layout; a size matching no listed case
                // logs a missing sheet and returns false.
                mFramData.RawData.Clear();
                mFramData.GetFRAMdata();
                C2FRAMRev rev = (C2FRAMRev)mFramData.RawData.Count;
                int Len;
                mFramData.ReadOffset = -1;
                int HeaderData = mFramData.Get2ByteInt();
                // Any first two-byte value other than 0x0A0A returns false before a row is
                // written.
                if (HeaderData != 0xA0A)
                    return false;
                // Reset to -1 again so the row walk starts from the same position the header check
                // did.
                mFramData.ReadOffset = -1;
                string GetFRAM = "";
               switch (rev)
                {
                    case C2FRAMRev.Rev8and9:
                        GetFRAM = mFramSheet.GetUpdateC2Rev8();
                        break;
                    case C2FRAMRev.Rev6and7:
                        GetFRAM = mFramSheet.GetUpdateC2Rev6and7();
                        break;
                    case C2FRAMRev.Rev5:
                        GetFRAM = mFramSheet.GetUpdateC2Rev5();
                        break;
                    case C2FRAMRev.Rev4:
                        GetFRAM = mFramSheet.GetUpdateC2Rev4();
                        break;
                    case C2FRAMRev.Rev3:
                        GetFRAM = mFramSheet.GetUpdateC2Rev3();
                        break;
                    default:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, "Error : FRAM reference sheet is missing", DebLogIdentifier.Log);
                        return false;
                }
                
                // The layout is '|'-separated rows of comma-separated fields. Row 0 is skipped,
                // and rows with fewer than five fields are passed over.
                string[] ListRow = GetFRAM.Split('|');
                RowData = new string[ListRow.Length];
                RowDataList = new string[ListRow.Length];
                RowDataList = ListRow; 

                for (int i = 1; i < RowDataList.Length; i++)
                {
                    string[] ParData = RowDataList[i].Split(',');
                    if (ParData.Length < 5)
                        continue;
                   FRAM_ID ID = FRAM_ID.NONE;
                   Enum.TryParse(ParData[0], out ID);
                    // The first BLOCK_START only clears Start; each later one adds one to
                    // blkCount.
                    if (ID == FRAM_ID.BLOCK_START)
		             {
                        if (Start)
                            Start = false;
                        else
                        {
                            blkCount++;
                        }
                    }
                    // Field 1 is parsed as hex and field 2 as decimal, so "1A" and "2" give
                    // address 26 and a two-byte entry; field 5 is the status.
                    uint  ParAddress = Convert.ToUInt32(ParData[1], 16);
                    int TotalBytes = Convert.ToInt32(ParData[2], 10);
                    ParDataType = ParData[3];
                    byte[] writeData = new byte[TotalBytes];
                    int ParStatus = Convert.ToInt32(ParData[5].Replace(" ", ""), 10);
                    // Status 1 rows are read by their upper-cased type. The one-character types ;,
                    // A, V and C take one byte, shown as its character. Longer type names take
                    // TotalBytes as a string. Any other single character aborts with a corruption
                    // log.
                    if (ParStatus == 1)
                    {
                        ParDataType = ParDataType.ToUpper();
                        switch (ParDataType)
                        {
                            case ";":
                            case "A":
                            case "V":
                            case "C":
                                Len = Convert.ToInt32(mFramData.Get1ByteInt());
                                ParValue = Convert.ToChar(Len).ToString();
                                break;

                            default:
                                if (ParDataType.Length > 1)
                                    ParValue = mFramData.GetString(TotalBytes);
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, "Error: Fram Data currupted : Line " + (i).ToString() +" Value : " + ParDataType, DebLogIdentifier.Log);
                                    return false;
                                }
                                break;
                         }
                    }
                    else
                    {
                        // Other rows are chosen by type and then size. An empty type becomes "0"
                        // with no bytes read. "0A0A" echoes the type and skips two bytes. A size
                        // of 2 or 1 reads that many bytes as a number. A size of RESERVED reports
                        // "0" and skips ten bytes. Any other size aborts with a corruption log.
                        if (ParDataType == "")
                            ParDataType = "0";
                        else if(ParDataType == "0A0A")
                        {
                            ParValue = ParDataType;
                            mFramData.ReadOffset = mFramData.ReadOffset + 2;
                        }
                        else if (TotalBytes == 2 && ParDataType != "0A0A")
                            ParValue = mFramData.Get2ByteInt().ToString();
                        else if (TotalBytes ==1)
                            ParValue = mFramData.Get1ByteInt().ToString();
                        else if (TotalBytes == RESERVED)
                        {
                            ParValue = "0";
                            mFramData.ReadOffset = mFramData.ReadOffset + 10;
                        }
                        else 
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, "Error: Fram Data currupted : Line " + (i).ToString() + ", Value : " + ParDataType, DebLogIdentifier.Log);
                            return false;
                        }
                    }
                    // The output line keeps fields 0, 1, 2, 4 and 5 from the layout and puts the
                    // decoded value in place of the type field.
                    RowData[i-1] = ParData[0] + "," + ParData[1] + "," + ParData[2] + "," + ParValue + "," + ParData[4] + "," + ParData[5];
                    mFile.WriteLine(RowData[i-1]);
                }
                // ReadOffset goes back to 0 once the CSV is closed, and the folder, not the file,
                // is passed to Process.Start.
                mFile.Close();
                mFramData.ReadOffset = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, "Excel file is Genetrated - " + ReadPath, DebLogIdentifier.Log);
                System.Diagnostics.Process.Start(Path);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errorlog, "BeltaRex : ExcelWrite() " + ex, DebLogIdentifier.Log);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, "Error: Default Caibration File is Missing", DebLogIdentifier.Log);
            }
            return true;
        }
      
        /// <summary>
        /// Runs the CSV export and shows the outcome in an OK dialog; both messages ask for a
        /// controller restart.
        /// </summary>
        public void FRAMRead()
        {
            try
            {
                bool answer = DecodeFRAMDataFromController();
                string userMessage = "";
                if (answer)  // File Created
                {
                    userMessage = "Read Done! \n Please restart the controller";
                }
                else//Error
                {
                    userMessage = "Issue while reading data! \n Please restart the controller";
                }
                FWAppObj.FWHost.ShowMessage("", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information,
                                        System.Windows.Forms.MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, userMessage, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errorlog, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Log);
            }
        }

        public void FRAMWrite(string path)
        {
            try
            {
                // The path is read as a sheet with FramInput.String and written from address 0.
                bool answer = Decode(path, 0, FramInput.String);
                string userMessage = "";
                if (answer) // File Created
                    userMessage = "Write Done! \n Please restart the controller";
                else//Error
                {
                    userMessage = "Issue while writing data! \n Please restart the controller";
                }
                FWAppObj.FWHost.ShowMessage("", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information,
                                        System.Windows.Forms.MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, userMessage, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errorlog, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Log);
            }
        }

        /// <summary>
        /// Rebuilds the FRAM image from the current controller contents plus CalibSysData.bin and
        /// writes it from address 0. It goes ahead only when exactly 2840 bytes are read and the
        /// calibration file exists. The image as read is saved as ExistingSysData.bin beforehand.
        /// </summary>
        public bool UpgradeController()
        {
            bool Answer = false;
            try
            {               
                string currentDateTime = DateTime.Now.ToString().Replace('-','_').Replace(':','_').Replace(' ','_').Replace('/','_');             
                string entirePath = FWAppObj.FWHost.AppDataFolder + @"SystemData\";
                if (!Directory.Exists(entirePath)) //Create Directory if Not exists                        
                    Directory.CreateDirectory(entirePath);
                
                this.mFramData.ClearRawData();
                this.mFramData.GetFRAMdata();
                int count = this.mFramData.RawData.Count;
                string existingFramFile = Path.Combine(entirePath, "ExistingSysData.bin");
                WriteModifiedFRAMData(mFramData.RawData, existingFramFile);

                int rev2BoardLength = 2840;
                // The last four of the 2840 bytes read are dropped, leaving 2836 kept bytes ahead
                // of the calibration data.
                int revBoardTrasferLength = rev2BoardLength - 4;

                if (count != rev2BoardLength)
                {
                    Answer = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, string.Format("{0} - count {1} rev2BoardLength {2}", MethodBase.GetCurrentMethod().Name, count, rev2BoardLength), DebLogIdentifier.Log);
                    return Answer;
                }
                string CalibrationFile = FWAppObj.FWHost.AppDataFolder + "CalibSysData.bin";                  
                if (!File.Exists(CalibrationFile))
                {
                    Answer = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, MethodBase.GetCurrentMethod().Name + " - " + CalibrationFile + " is missing", DebLogIdentifier.Log);
                    return Answer;
                }
                byte[] bytes_CalibBinFile = File.ReadAllBytes(CalibrationFile);
                List<byte> SysBytesList = new List<byte>(bytes_CalibBinFile);
                               
                List<byte> ExistingSysData = this.mFramData.RawData.GetRange(0, revBoardTrasferLength);
                
                List<byte> NewSysData = ExistingSysData.Concat(SysBytesList).ToList();
                if (NewSysData.Count > 7)
                {
                    // Byte 7 is set to 3, and bytes 2 and 3 take the new total length, low byte
                    // first. A 1000-byte calibration file gives 3836 (0x0EFC), so byte 2 becomes
                    // 0xFC and byte 3 becomes 0x0E. Only the low 16 bits of the length fit.
                    NewSysData[7] = 3;//as per new FRAM release data
                    NewSysData[2] = (byte)(NewSysData.Count & 0xff);
                    NewSysData[3] = (byte)((NewSysData.Count >> 8) & 0xff);
                    Answer = this.mFramData.Write(NewSysData, NewSysData.Count, 0);
                    string newFramFile = Path.Combine(entirePath, "NewSysData.bin");
                    // The image is also saved as NewSysData.bin, whatever Write returned.
                    WriteModifiedFRAMData(NewSysData, newFramFile);
                }
                else
                {
                    Answer = false;    
                }                                 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errorlog, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Log);
            }
            return Answer;
        }

        /// <summary>
        /// Replaces FilePath with exactly the given bytes. Failures are logged, not thrown, so
        /// callers carry on without knowing the copy was not saved.
        /// </summary>
        private static void WriteModifiedFRAMData(List<byte> RawData, string FilePath)
        {
            try
            {
                if (File.Exists(FilePath))
                    File.Delete(FilePath);

                using (FileStream fileStream = new FileStream(FilePath, FileMode.Create))
                {
                    using (BinaryWriter writer = new BinaryWriter(fileStream))
                    {
                        writer.Write(RawData.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errorlog, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Log);
            }
        }
    }

    /// <summary>
    /// One cable's resistance record: its number, name, point count and per-channel data, with the
    /// channel map starting empty.
    /// </summary>
    public class TBT_Resistance
    {
        public TBT_IRDRP_Cabel CableNumber { get; set; }
        public string CableName { get; set; }
        public int No_Of_Points { get; set; }
        public Dictionary<TBT_RESISTANCE_CHANNEL, TBT_Resistance_Data> ChannelData { get; set; }
        public TBT_Resistance()
        {
            CableNumber = TBT_IRDRP_Cabel.None;
            CableName = "";
            No_Of_Points = 0;
            ChannelData = new Dictionary<TBT_RESISTANCE_CHANNEL, TBT_Resistance_Data>();
        }
    }

    /// <summary>
    /// Per-channel VBUS, CC1 and CC2 resistances for port A and port B, plus a reserved value, all
    /// starting at zero.
    /// </summary>
    public class TBT_Resistance_Data
    {
        public TBT_RESISTANCE_CHANNEL Channel { get; set; }
        public int PA_VBUS_RESISTANCE { get; set; }
        public int PA_CC1_RESISTANCE { get; set; }
        public int PA_CC2_RESISTANCE { get; set; }

        public int PB_VBUS_RESISTANCE { get; set; }
        public int PB_CC1_RESISTANCE { get; set; }
        public int PB_CC2_RESISTANCE { get; set; }

        public int RSERVED { get; set; }

        public TBT_Resistance_Data()
        {
            Channel = TBT_RESISTANCE_CHANNEL.NONE;

            PA_VBUS_RESISTANCE = 0;
            PA_CC1_RESISTANCE = 0;
            PA_CC2_RESISTANCE = 0;

            PB_VBUS_RESISTANCE = 0;
            PB_CC1_RESISTANCE = 0;
            PB_CC2_RESISTANCE = 0;

            RSERVED = 0;
        }
    }

    /// <summary>
    /// Eleven integer values, CC1 and CC2 for each port followed by Byte4 to Byte10, all starting
    /// at zero.
    /// </summary>
    public class TBT_SelfCalibration
    {
        public int PA_CC1 { get; set; }
        public int PA_CC2 { get; set; }

        public int PB_CC1 { get; set; }
        public int PB_CC2 { get; set; }

        public int Byte4 { get; set; }
        public int Byte5 { get; set; }
        public int Byte6 { get; set; }
        public int Byte7 { get; set; }
        public int Byte8 { get; set; }
        public int Byte9 { get; set; }
        public int Byte10 { get; set; }

        public TBT_SelfCalibration()
        {
            PA_CC1 = 0;
            PA_CC2 = 0;
            PB_CC1 = 0;
            PB_CC2 = 0;
            Byte4 = 0;
            Byte5 = 0;
            Byte6 = 0;
            Byte7 = 0;
            Byte8 = 0;
            Byte9 = 0;
            Byte10 = 0;
        }
    }

}
