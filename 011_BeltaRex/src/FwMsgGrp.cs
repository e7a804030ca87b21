using System.Collections.Generic;
using System.ComponentModel;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// One entry of a firmware message group: either a PD message (header and payload, built with
    /// UpdateHeader/UpdatePayload) or a tester command (bytes copied from
    /// PD_Controller.m_databuffer_PDC), with the time the tester waits after sending it (TxTimer)
    /// and the time it waits for the reply (RxExpTimer), in milliseconds. strmsgtype is a label for logs.
    /// </summary>
    public class FwMsgCfg
    {
        public bool IsPDMessage = false;
        public bool ExpectResponse = false;
        public bool IsTesterCommand = false;
        public SOP_TYPE sopType = SOP_TYPE.SOP;
        public List<byte> MsgHdrPld = new List<byte>();
        public uint TxTimer = 0;
        public uint RxExpTimer = 0;
        public string strmsgtype = "";

        public FwMsgCfg()
        {
        }

        /// <summary>txEn: a PD message is sent; rxEn: a reply is expected; isEepromMsg: a tester command.</summary>
        public FwMsgCfg(bool txEn, bool rxEn = false, SOP_TYPE sop = SOP_TYPE.SOP, bool isEepromMsg = false)
        {
            IsPDMessage = txEn;
            ExpectResponse = rxEn;
            sopType = sop;
            IsTesterCommand = isEepromMsg;
        }

        /// <summary>The same four flags under the names the automation API gives them.</summary>
        public FwMsgCfg(SOP_TYPE sopType, bool isMsgAutomatic, bool isWaitResponse, bool isStreamMsg) : this(isMsgAutomatic, isWaitResponse, sopType, isStreamMsg)
        {
        }

        /// <summary>The same flags as useHardCodedData (a PD message), IncludeInEval (reply expected), isTesterMsg.</summary>
        public FwMsgCfg(bool useHardCodedData, SOP_TYPE sop_Type, bool IncludeInEval, bool isTesterMsg = false) : this(useHardCodedData, IncludeInEval, sop_Type, isTesterMsg)
        {
        }

        /// <summary>
        /// Sets the 16-bit message header (first two bytes, little-endian): the given header with
        /// the specification revision (bits 6-7), data object count (bits 12-14) and extended bit (bit 15) applied.
        /// </summary>
        public void UpdateHeader(uint header, int specRev = 0, int dataObjectCount = 0, bool extended = false)
        {
            header &= 0x0F3F;
            header |= (uint)(specRev & 3) << 6;
            header |= (uint)(dataObjectCount & 7) << 12;
            if (extended)
                header |= 0x8000;
            while (MsgHdrPld.Count < 2)
                MsgHdrPld.Add(0);
            MsgHdrPld[0] = (byte)header;
            MsgHdrPld[1] = (byte)(header >> 8);
        }

        /// <summary>Header of a message type: its type code in bits 0-4.</summary>
        public void UpdateHeader(MsgType msgType, int objectPosition, int numOfObjs = 0, bool extended = false)
        {
            UpdateHeader((uint)msgType & 0x1F, objectPosition, numOfObjs, extended);
        }

        public void UpdateHeader(MsgType msgType, int rev) => UpdateHeader(msgType, rev, 0);

        /// <summary>Header bits given as an int.</summary>
        public void UpdateHeader(int header, int specRev = 0, int dataObjectCount = 0, bool extended = false) => UpdateHeader((uint)header, specRev, dataObjectCount, extended);

        /// <summary>Replaces the data objects after the header and sets the header's object count (bits 12-14).</summary>
        public void UpdatePayload(List<uint> dataObjects)
        {
            if (MsgHdrPld.Count < 2)
                UpdateHeader(0u);
            MsgHdrPld.RemoveRange(2, MsgHdrPld.Count - 2);
            foreach (uint d in dataObjects)
                MsgHdrPld.AddRange(System.BitConverter.GetBytes(d));
            MsgHdrPld[1] = (byte)((MsgHdrPld[1] & 0x8F) | ((dataObjects.Count & 7) << 4));
        }

        /// <summary>Replaces the bytes after the header (an extended message's payload); the header is kept.</summary>
        public void UpdateBytePayload(List<byte> payload)
        {
            if (MsgHdrPld.Count < 2)
                UpdateHeader(0u);
            MsgHdrPld.RemoveRange(2, MsgHdrPld.Count - 2);
            MsgHdrPld.AddRange(payload);
        }
    }

    /// <summary>A group of firmware messages the tester runs as one sequence (PD_Controller.ConfigGroupMsgs).</summary>
    public class FwMsgGrp
    {
        /// <summary>No group (callers pass it where a method takes an optional group).</summary>
        public static readonly FwMsgGrp NULL = null;
        public FwMsgList msgList = new FwMsgList();
        public FwMsgCfgType cfgType = FwMsgCfgType.TX;

        /// <summary>Time the whole group takes to send and answer, in milliseconds.</summary>
        public int GetTotalTime_TxRx()
        {
            int total = 0;
            foreach (FwMsgCfg msg in msgList)
                total += (int)(msg.TxTimer + msg.RxExpTimer);
            return total;
        }

        /// <summary>Time the tester spends sending the group (the sum of TxTimer), in milliseconds.</summary>
        public int GetTotalTime_TX()
        {
            int total = 0;
            foreach (FwMsgCfg msg in msgList)
                total += (int)msg.TxTimer;
            return total;
        }
    }

    /// <summary>Messages of a group; taken as a BindingList it is a view over the same list.</summary>
    public class FwMsgList : List<FwMsgCfg>
    {
        public static implicit operator BindingList<FwMsgCfg>(FwMsgList list) => new BindingList<FwMsgCfg>(list);
    }
}
