/*
 * Holds one decoded CSV row; FramBlockNumber and Description are set after construction, and
 * FramDecoder's grouping later overwrites FramBlockNumber.
 */
namespace FRAMHelper
{
    public class RowData
    {
        public string FramID { get; set; }
        public int FramBlockNumber { get; set; }
        public uint StartAddress { get; set; }
        public int NumberOfBytes { get; set; }
        public string StringValue { get; set; }
        public byte[] ByteValue { get; set; }
        public string Description { get; set; }
        public int Parameter { get; set; }

        public RowData(string framID,
            uint startAddress,
            int noOfBytes,
            string stringValue,
            byte[] byteValue,
            int parameter)
        {
            FramID = framID;
            StartAddress = startAddress;
            NumberOfBytes = noOfBytes;
            StringValue = stringValue;
            ByteValue = byteValue;
            Parameter = parameter;
        }

        public override string ToString()
        {
            // StartAddress prints in decimal, while the decoder reads that field as hex, and a
            // space precedes StringValue.
            return string.Format("{0},{1},{2}, {3},{4},{5}", FramID, StartAddress, NumberOfBytes, StringValue,Description, Parameter);
        }

    }
}
