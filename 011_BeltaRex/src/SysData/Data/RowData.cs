/*
 * Holds one decoded row of a FRAM sheet. FramData.Decodethesheet builds it from one line, and
 * DecodeFRAMDataandWriteToFile joins the ByteValue arrays in order for one Write.
 */
using System;

namespace BeltaRex.SysData.Data
{
    internal class RowData
    {
        public FRAM_ID FramID { get; set; } = FRAM_ID.NONE;
        /// <summary>
        /// Not set by the constructor. The decoder sets it afterwards from the latest BLOCK_ID row.
        /// </summary>
        public FRAM_Blocks FramBlock { get; set; } = FRAM_Blocks.NONE;
        public UInt32 StartAddress { get; set; } = 0;
        public int NumberOfBytes { get; set; } = 0;
        public string StringValue { get; set; } = "";
        /// <summary>
        /// Stays null until the constructor assigns it. Rows built by the decoder use an array of
        /// NumberOfBytes length.
        /// </summary>
        public byte[] ByteValue { get; set; } = null;
        public string Description { get; set; } = "";
        public RowData(FRAM_ID framID, UInt32 startAddress, int noOfBytes, string stringValue, byte[] byteValue)
        {
            FramID = framID;
            StartAddress = startAddress;
            NumberOfBytes = noOfBytes;
            StringValue = stringValue;
            ByteValue = byteValue;
        }

        public override string ToString()
        {
            // ByteValue appears as the array's type name, not its bytes.
            return $"FRAM ID : {FramID} , FramBlock : {FramBlock}, Start Address : {StartAddress}, " +
                   $"No of bytes : {NumberOfBytes}, String Value : {StringValue}, Byte Value : {ByteValue}, Desc : {Description}";
        }
    }
}
