/*
 * Turns the lines of a FRAM CSV into RowData entries and groups them under FramBlockDetails keys.
 * Decode runs DecodeEachRow on every line, logging and dropping any line that yields null. It then
 * passes the surviving rows, in order, to DecodeEachBlock, which groups them by marker rows:
 * BLOCK_START, END_FRAM, and IDs containing ID, CHECK or LENGTH. DecodeEachBlock also overwrites
 * each row's FramBlockNumber, so the RowData objects carry their group index afterwards. Failures
 * are written to the framework debug logger instead of being thrown.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FRAMHelper
{
    public class FramDecoder
    {
        /// <summary>
        /// Returns an empty dictionary if an exception escapes before grouping; a single bad line
        /// is only logged and skipped.
        /// </summary>
        public Dictionary<FramBlockDetails, List<RowData>> Decode(string[] values)
        {
            Dictionary<FramBlockDetails, List<RowData>> framData = new Dictionary<FramBlockDetails, List<RowData>>();

            try
            {
                List<RowData> decodedRows = new List<RowData>();

                foreach (string value in values)
                {
                    RowData tempFramData = DecodeEachRow(value);
                    if (tempFramData != null)
                    {
                        decodedRows.Add(tempFramData);
                    }

                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SilentMode, $"Error: {value}", DebLogIdentifier.None);

                }
                framData = DecodeEachBlock(decodedRows);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SilentMode, MethodBase.GetCurrentMethod().Name, ex);
            }

            return framData;
        }

        private RowData DecodeEachRow(string line)
        {
            int block = 0;
            try
            {
                var values = line.Split(',');
                // Fields are 0 ID, 1 hex start address, 2 decimal byte count, 3 value, 4
                // description, 5 parameter; fewer than six fields, or a first field of exactly
                // "ID" (the header row), gives null.
                if ((values.Length < 6) || values[0] == "ID")
                    return null;
                string id = values[0].Replace(" ", "");

                // Base 16, so "1A" gives a start address of 26.
                uint startAddress = Convert.ToUInt32(values[1], 16);
                int noOfBytes = Convert.ToInt32(values[2], 10);

                // If the value is an integer it doubles as the block number, otherwise block stays
                // 0; DecodeEachBlock reads this from the row after BLOCK_START.
                int.TryParse(values[3], out block);
                string stringvalue = values[3].Replace(" ", ""); // to address issue with mac adcdress

                // The row yields exactly noOfBytes bytes; positions not written stay zero, and a
                // negative count throws into the catch.
                byte[] array = new byte[noOfBytes];

                int parameter = Convert.ToInt32(values[5], 10);
                // Parameter 1 stores the value text as UTF-8; text longer than noOfBytes throws
                // IndexOutOfRange, which the catch turns into null.
                if (parameter == 1)
                {
                    byte[] ByteValue = Encoding.UTF8.GetBytes(stringvalue);
                    for (int j = 0; j < ByteValue.Length; j++)
                    {
                        array[j] = ByteValue[j];
                    }
                }
                else
                {
                    // An empty value encodes as all-zero bytes.
                    if (stringvalue == "")
                        stringvalue = "0";

                    // Only the exact text 0A0A is parsed as hex; every other value is parsed as
                    // decimal, so text such as 1F throws and the row is dropped.
                    if (stringvalue == "0A0A") // less bytes, alphabet
                    {
                        uint intValue = Convert.ToUInt32(stringvalue, 16);

                        // Little-endian: "0A0A" gives 0x0A, 0x0A; a decimal value fills up to
                        // four bytes, 300 gives 0x2C, 0x01.
                        if (noOfBytes > 0)
                            array[0] = (byte)(intValue & 0xFF);
                        if (noOfBytes > 1)
                            array[1] = (byte)((intValue >> 8) & 0xFF);
                    }
                    else
                    {
                        // Bytes past the fourth stay zero, and bytes beyond noOfBytes are dropped,
                        // so 70000 (0x11170) in a 2-byte field keeps only 0x70, 0x11.
                        uint intValue = Convert.ToUInt32(stringvalue, 10);
                        if (noOfBytes > 0)
                            array[0] = (byte)(intValue & 0xFF);
                        intValue >>= 8;
                        if (noOfBytes > 1)
                            array[1] = (byte)(intValue & 0xFF);
                        intValue >>= 8;
                        if (noOfBytes > 2)
                            array[2] = (byte)(intValue & 0xFF);
                        intValue >>= 8;
                        if (noOfBytes > 3)
                            array[3] = (byte)(intValue & 0xFF);
                    }
                }

                RowData rowData = new RowData(id, startAddress, noOfBytes, stringvalue, array, parameter)
                {
                    FramBlockNumber = block,
                    Description = values[4],
                };

                return rowData;
            }
            catch (Exception ex)
            {
                // The exception is logged first, then the raw line that caused it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SilentMode, MethodBase.GetCurrentMethod().Name, ex);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SilentMode, line, DebLogIdentifier.None);
            }

            return null;
        }


        /// <summary>
        /// Walks the rows once; the inner loops advance i themselves, so each group ends with i on
        /// its last row and the for loop's increment lands on the next marker. Rows that match no
        /// branch are left out of the result.
        /// </summary>
        private Dictionary<FramBlockDetails, List<RowData>> DecodeEachBlock(List<RowData> framDataList)
        {
            Dictionary<FramBlockDetails, List<RowData>> framData = new Dictionary<FramBlockDetails, List<RowData>>();
            try
            {
                int framBlock = 0;
                string framID = "";
                List<RowData> rowDataList = new List<RowData>();
                for (int i = 0; i < framDataList.Count; i++)
                {
                    List<RowData> blockRows = new List<RowData>();
                    // start block is hardcoded. keep this in all frm csv files

                    if (framDataList[i].FramID == "BLOCK_START")
                    {
                        // Block number and ID come from the row after BLOCK_START; if BLOCK_START
                        // is the last row this index throws and the groups built so far are
                        // returned.
                        framBlock = framDataList[i + 1].FramBlockNumber;
                        framID = framDataList[i + 1].FramID;

                        blockRows.Clear();
                        while (i < framDataList.Count)
                        {
                            // The BLOCK_START row itself is included and restamped, so every row
                            // in the group shares one block number.
                            framDataList[i].FramBlockNumber = framBlock;
                            blockRows.Add(framDataList[i]);

                            // stop at the last item, or when the next item ends the block
                            if ((i + 1 >= framDataList.Count) || (framDataList[i + 1].FramID == "END_FRAM") || (framDataList[i + 1].FramID == "BLOCK_START"))
                            {
                                break;
                            }
                            i++;
                        }
                        // Each key is a new instance compared by reference, so two groups with the
                        // same ID and index never collide on Add.
                        framData.Add(new FramBlockDetails() { ID = framID, Index = framBlock }, blockRows);
                    }
                    else if (framDataList[i].FramID.Contains("ID") || framDataList[i].FramID.Contains("CHECK") || framDataList[i].FramID.Contains("LENGTH"))
                    {
                        //check if it is id or check or length
                        blockRows.Clear();

                        // Reached only for rows outside any block whose ID contains ID, CHECK or
                        // LENGTH; such rows inside a block are absorbed by that block's loop,
                        // since BLOCK_START is tested first.
                        framID = framDataList[i].FramID;
                        while (i < framDataList.Count)
                        {
                            // -1 marks rows that belong to no numbered block.
                            framDataList[i].FramBlockNumber = -1;
                            blockRows.Add(framDataList[i]);

                            // stop at the last item, or when the next item ends the group
                            if ((i + 1 >= framDataList.Count) || (framDataList[i + 1].FramID == "END_FRAM") || (framDataList[i + 1].FramID == "BLOCK_START"))
                                break;
                            i++;
                        }
                        framData.Add(new FramBlockDetails() { ID = framID, Index = -1 }, blockRows);
                    }

                    else if (framDataList[i].FramID.Contains("END_FRAM"))
                    {
                        blockRows.Clear();

                        // The same END_FRAM row object is added three times, so its bytes appear
                        // three times in the flattened output.
                        blockRows.Add(framDataList[i]);
                        blockRows.Add(framDataList[i]);
                        blockRows.Add(framDataList[i]);

                        framData.Add(new FramBlockDetails() { ID = framDataList[i].FramID, Index = -2 }, blockRows);
                        // Together with the for loop's increment, this skips the three rows that
                        // follow END_FRAM.
                        i += 3;
                    }

                }
            }
            catch (Exception ex)
            {
                // Logging here keeps whatever groups were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SilentMode, MethodBase.GetCurrentMethod().Name, ex);
            }

            return framData;
        }


    }
}
