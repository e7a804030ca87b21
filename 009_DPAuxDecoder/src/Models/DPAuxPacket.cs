/*
 * A mutable record of one decoded AUX packet. It holds timing, message, transaction and command
 * types, address, length, 32-bit data chunks, errors, and field info. Decoding code fills it
 * through the Update methods because most setters are private, and WriteToCSV reads it in
 * request/reply pairs.
 */
using System.Collections.Generic;
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    /// <summary>
    /// This would store the Dp packet details
    /// </summary>
    public class DPAuxPacket
    {
        public string AdditionalDesc = "";
        public string ShortPayloadDesc = "";
        public double StartTime = 0;
        public double StopTime = 0;
        /// <summary>
        /// Error details List
        /// </summary>
        public List<Error> ErrorDetails { get; private set; }

        public List<uint> DataChunk32b { get; private set; }

        public int TotalBitCount { get; private set; }

        public Enums.AUXMessageType MsgType { get; private set; }

        public Enums.TransactionType TransactType { get; private set; }

        public Enums.AuxCommandType CmdType { get; private set; }

        public byte MOT { get; private set; }

        /// <summary>
        /// WriteToCSV uses this only when it holds a DPCDPayload or an EDIDPayload; any other
        /// object adds no payload cells.
        /// </summary>
        public object FieldInfo { get; private set; }

        public int DataBitIndex { get; private set; }

        public string Data32bDesc { get; set; }

        public int DataLengthBy { get; private set; }

        public int Address { get; private set; }

        /// <summary>
        /// Written as the first CSV column for the request packet of each row.
        /// </summary>
        public int ActualGlbInd = 0;
		

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public DPAuxPacket()
        {
            DataChunk32b = new List<uint>();
            ErrorDetails = new List<Error>();
            Data32bDesc = "";
            // MOT starts at 0x2 rather than 0 until UpdateMOTBit sets it.
            MOT = 0x2;     
        }

        public void AddError(Error errorEle)
        {
            ErrorDetails.Add(errorEle);
        }

        public void AddDataChunk(uint dataCh)
        {
            DataChunk32b.Add(dataCh);
        }

        public void UpdateBitCount(int totalCount)
        {
            TotalBitCount = totalCount;
        }

        public void UpdateMessageType(Enums.AUXMessageType msgType)
        {
            MsgType = msgType;
        }

        public void UpdateTransactionType(Enums.TransactionType transactType)
        {
            // Re-applies the current command so the Native rule still runs when the command was
            // set first; for example, UpdateCommandType(ReadStatus) followed by
            // UpdateTransactionType(Native) leaves CmdType as Read.
            TransactType = transactType;
            // Update the command type
            UpdateCommandType(CmdType);
        }

        public void UpdateCommandType(Enums.AuxCommandType cmdType)
        {
            CmdType = cmdType;
            // Under a Native transaction, ReadStatus is stored as Read; other transaction types
            // keep ReadStatus.
            if (TransactType == Enums.TransactionType.Native
                && CmdType == Enums.AuxCommandType.ReadStatus)
                CmdType = Enums.AuxCommandType.Read;
        }

        public void UpdateMOTBit(byte mot)
        {
            MOT = mot;
        }

        public void UpdateFieldInfo(object info)
        {
            FieldInfo = info;
        }

        public void UpdateDataBitIndex(int bitIndex)
        {
            DataBitIndex = bitIndex;
        }

        public void UpdateDataLength(int dataLength)
        {
            DataLengthBy = dataLength;
        }

        public void UpdateAddress(int address)
        {
            Address = address;
        }
    }
}
