/*
 * Records the context of one AUX transaction: address, message, transaction and command types, and
 * a MOT byte. These are fixed at construction; only I2CReadCount can change afterwards.
 */
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    public class TransactionReference
    {
        /// <summary>
        /// The default state uses -1 for no address and Unknown or NA for the type fields; MOT
        /// starts at 2.
        /// </summary>
        public TransactionReference()
        {
            CurrentAddress = -1;
            MsgType = Enums.AUXMessageType.Unknown;
            TransactType = Enums.TransactionType.Unknown;
            CmdType = Enums.AuxCommandType.NA;
            MOT = 2;
            I2CReadCount = 0;
        }

        public TransactionReference(int currentAddress,Enums.AUXMessageType msgType,
            Enums.TransactionType transactType , Enums.AuxCommandType cmdType, byte mOT)
        {
            CurrentAddress = currentAddress;
            MsgType = msgType;
            TransactType = transactType;
            CmdType = cmdType;
            MOT = mOT;
            // Both constructors start the read count at zero. UpdateI2CReadCount replaces the
            // count rather than adding to it.
            I2CReadCount = 0;
        }
        public int CurrentAddress { get; private set; }

        public Enums.AUXMessageType MsgType { get; private set; }

        public Enums.TransactionType TransactType { get; private set; }

        public Enums.AuxCommandType CmdType { get; private set; }
        public byte MOT { get; private set; }

        public int I2CReadCount { get; private set; }

        public void UpdateI2CReadCount(int readCnt)
        {
            I2CReadCount = readCnt;
        }
    }
}
