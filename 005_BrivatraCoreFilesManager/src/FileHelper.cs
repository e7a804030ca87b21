/*
 * Builds CSV reports in memory from measurement objects and saves them to disk.
 * CreateFile(FileType.CSV) must run first to create the writeFile buffer. The AppendCSVData
 * overloads and AppendAdditionalData then add text to it, and SaveFile writes it out. One
 * transactionIndex counter is shared by every append method. It numbers the rows in the first
 * column, and only the first row-writing call on an instance writes a header. Append failures are
 * swallowed, so a row can be missing or only partly written without any error.
 */
using Brivatra.Core.FilesManager.Model;
using Brivatra.Core.FilesManager.Write;
using System;

namespace Brivatra.Core.FilesManager
{
    public class FileHelper
    {
        /// <summary>
        /// CSVWriteFile places this before each header name. Data rows are joined with a literal
        /// comma, so headers and rows line up only while this stays ','.
        /// </summary>
        public char Delimeter;

        /// <summary>
        /// This is null until CreateFile(FileType.CSV) runs. Without it, each append throws inside
        /// its try and is silently skipped.
        /// </summary>
        Write.IWriteFile writeFile = null;
        /// <summary>
        /// Zero means no row has been written yet, which triggers the header. CreateFile does not
        /// reset it, so a second file on the same instance gets no header and keeps numbering.
        /// </summary>
        int transactionIndex = 0;
        public FileHelper()
        {         
            Delimeter = ',';
        }

        public void AppendCSVData(Gen2LSADCRawData rawDataObj)
        {
            try
            {
                CSVWriteFile csvWriteFile = (CSVWriteFile)writeFile;

                if (transactionIndex == 0)
                {
                    // Each name gets a leading delimiter, leaving a blank cell above the row
                    // number. The last string contains commas, so the header has 1 + 3 + 3 = 7
                    // cells, matching the row's 7 fields.
                    csvWriteFile.AddColumns(new string[] { "Channel Index", "Time Stamp", "Byte Count", "Time Difference,Ticks per 100 Sample, Sample per MilliSec" });
                    // This ends the header line, because AddColumns writes no line break.
                    csvWriteFile.AppendEmptyLine();
                }

                string rowData = transactionIndex.ToString() + "," + rawDataObj.ChannelIndex.ToString() + "," + rawDataObj.TimeInTicks.ToString() + "," + rawDataObj.ByteCnt.ToString()+"," + rawDataObj.TimeDiff.ToString()+","+ rawDataObj.TicksPer100Sample.ToString()+"," + rawDataObj.SamplePerMilliSec.ToString();

                csvWriteFile.AppendContents(rowData, true);

                transactionIndex++;
            }
            catch (Exception)
            {
            }
        }

        public void AppendCSVData(IRDropRegisterRead irdropObj, bool isNewLine = false)
        {
            try
            {
                CSVWriteFile csvWriteFile = (CSVWriteFile)writeFile;
                if (transactionIndex == 0)
                {
                    // One blank cell plus 8 names gives 9 header cells, matching the row number
                    // and the 8 values.
                    csvWriteFile.AddColumns(new string[] { "Channel", "Pres Cur",  "ADC", "Voltage","FRAM Voltage","Diff.Voltage", "FRAM ADC",  "Deviation(%)" });
                    csvWriteFile.AppendEmptyLine();
                    string rowData = transactionIndex.ToString() + "," + irdropObj.ChannelName + "," + irdropObj.PresCur.ToString() + "," + irdropObj.ADCData.ToString() + "," + irdropObj.ActualData.ToString() + "," + irdropObj.MultiActualData.ToString() + "," + irdropObj.DiffData.ToString() + "," + irdropObj.FRAMADC.ToString() + "," + irdropObj.Deviation.ToString();

                    csvWriteFile.AppendContents(rowData, true);
                }
                else
                {
                    string rowData = transactionIndex.ToString() + "," + irdropObj.ChannelName + "," + irdropObj.PresCur.ToString() + "," + irdropObj.ADCData.ToString() + "," + irdropObj.ActualData.ToString() + "," + irdropObj.MultiActualData.ToString() + "," + irdropObj.DiffData.ToString() + "," + irdropObj.FRAMADC.ToString() + "," + irdropObj.Deviation.ToString();

                    csvWriteFile.AppendContents(rowData, true);
                }

                if (isNewLine)
                    csvWriteFile.AppendEmptyLine();

                transactionIndex++;
            }
            catch (Exception)
            {
            }
        }

        public void AppendAdditionalData(string data)
        {
            try
            {
                CSVWriteFile csvWriteFile = (CSVWriteFile)writeFile;

                csvWriteFile.AppendEmptyLine();

                csvWriteFile.AppendContents(data, true);
                csvWriteFile.AppendEmptyLine();

                // Before any row exists the counter stays 0, so the next AppendCSVData still
                // writes its header, below this text. After rows, the text uses up a number: rows
                // 0 and 1, then this text, make the next row 3.
                if (transactionIndex > 0)
                    transactionIndex++;
            }
            catch (Exception)
            {
            }
        }

        public void AppendCSVData(LSADCRegisterRead registerReadObj)
        {
            try
            {
                CSVWriteFile csvWriteFile = (CSVWriteFile)writeFile;

                // Each ADC sample gets one row, with ActualData read at the same index. If
                // ActualData is shorter, the exception ends the loop. An empty ADCData writes
                // nothing, not even a header.
                for (int i=0; i< registerReadObj.ADCData.Count; i++)
                {
                    if (transactionIndex == 0)
                    {
                        csvWriteFile.AddColumns(new string[] { "Channel", "ADC", "Actual Data", "ADC Min", "ADC Max", "Diff. ADC", "ADC Avg.", "Actual Data", "Multi Actual Data", "Diff. Data", "Deviation(%)" });
                        csvWriteFile.AppendEmptyLine();
                    }

                    // Only the two sample columns change from row to row; the summary values
                    // repeat on every row. One blank cell plus 11 names gives 12 header cells,
                    // matching these 12 fields.
                    string rowData = transactionIndex.ToString() + "," + registerReadObj.ChannelName + "," + registerReadObj.ADCData[i].ToString() + "," + registerReadObj.ActualData[i].ToString() + "," + registerReadObj.SingleMinADC.ToString() + "," + registerReadObj.SingleMaxADC.ToString() + "," + registerReadObj.DiffADC.ToString() + "," + registerReadObj.SingleADCAverage.ToString()
                    + "," + registerReadObj.SingleActualData.ToString() + "," + registerReadObj.MultiActualData.ToString() + "," + registerReadObj.DiffData.ToString() + "," + registerReadObj.Deviation.ToString();

                    csvWriteFile.AppendContents(rowData, true);

                    transactionIndex++;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// There is no try here, so write errors reach the caller. TXT and XML save nothing.
        /// </summary>
        public void SaveFile(FileType fileType, string filePath)
        {
            switch(fileType)
            {
                case FileType.CSV:
                    {
                        CSVWriteFile csvWriteFile = (CSVWriteFile)writeFile;
                        csvWriteFile.WriteToFile(filePath);
                        break;
                    }
                case FileType.TXT:
                    {
                        break;
                    }
                case FileType.XML:
                    {
                        break;
                    }
            }
        }

        public void CreateFile(FileType fileType)
        {
            switch (fileType)
            {
                case FileType.CSV:
                    {
                        // This replaces any earlier buffer, and unsaved rows are lost.
                        writeFile = new CSVWriteFileFactory().CreateFile();
                        break;
                    }
                case FileType.TXT:
                    {
                        break;
                    }
                case FileType.XML:
                    {
                        break;
                    }
            }
        }
    }
}
