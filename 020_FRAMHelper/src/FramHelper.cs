/*
 * Reads a FRAM CSV file, decodes it with FramDecoder and flattens every row's bytes into one list,
 * group by group in dictionary enumeration order. It then checks the result against a
 * little-endian length held in bytes 2 and 3 and a trailer of four ';' bytes. A failed check or an
 * exception is only logged, and the list built so far is still returned.
 */
using AppFrameWork;
using System;
using System.IO;
using System.Collections.Generic;

namespace FRAMHelper
{
    public class FramHelper
    {
        public List<byte> ConvertFRAMCSVToBytes(string fileName)
        {
            int totalBytes = 0;
            List<byte> allBytesArray = new List<byte>();
            try
            {
                string[] fileLines = File.ReadAllLines(fileName);
                FramDecoder framDecoder = new FramDecoder();
                Dictionary<FramBlockDetails, List<RowData>> framData = framDecoder.Decode(fileLines);
                foreach (var keyValue in framData)
                {
                    foreach (RowData rowData in keyValue.Value)
                    {
                        allBytesArray.AddRange(rowData.ByteValue);
                        totalBytes += rowData.ByteValue.Length;
                    }
                }
                // Check if out ending byte array length matches the 2 bytes section before the sequence.
                int byteArrayLengthFromFile = (allBytesArray[3] << 8) | allBytesArray[2];
                bool isOkay = false;
                endofFRAMIndication = 0;
                if (byteArrayLengthFromFile == totalBytes)
                {
                    // Check that we have at least 4 END ByteArray bytes ending that specifies the END OF FRAM
                    for (int i = 0; i < 4; i++)
                    {
                        // The counter resets on any other byte, so within four iterations success
                        // needs all of the last four bytes to be ';'.
                        if (allBytesArray[allBytesArray.Count - 1 - i] == ';')
                        {
                            endofFRAMIndication += 1;
                            if (endofFRAMIndication == 4)
                            {
                                isOkay = true;
                                break;
                            }
                        }
                        else
                            endofFRAMIndication = 0;
                    }

                }
                if (!isOkay)
                    FWAppObj.FWHost.WriteToDebugLogger(
                                 AppFrameWork.DebugModeType.SilentMode,
                                 ("System Details END is missing " + totalBytes.ToString()),
                                 AppFrameWork.DebLogIdentifier.None);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                                    AppFrameWork.DebugModeType.SilentMode,
                                    ex.ToString(),
                                    AppFrameWork.DebLogIdentifier.None);
            }
            return allBytesArray;
        }

        /// <summary>
        /// Instance field reset at each call; afterwards it holds the trailing ';' count that was
        /// reached.
        /// </summary>
        int endofFRAMIndication = 0;
    }
}
