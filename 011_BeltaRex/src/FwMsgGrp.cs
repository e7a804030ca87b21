using System.Collections.Generic;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// One entry of a firmware message group: either a PD message (header and payload, built with
    /// UpdateHeader/UpdatePayload) or a tester command (bytes copied from
    /// PD_Controller.m_databuffer_PDC), with the time the tester waits after sending it (TxTimer)
    /// and the time it waits for the reply (RxExpTimer), in milliseconds.
    /// </summary>
    public class FwMsgCfg
    {
        public bool IsPDMessage = false;
        public bool ExpectResponse = false;
        public bool IsTesterCommand = false;
        public SOP_TYPE sopType = SOP_TYPE.SOP;
        public List<byte> MsgHdrPld = new List<byte>();
        public int TxTimer = 0;
        public int RxExpTimer = 0;

        public FwMsgCfg()
        {
        }

        public FwMsgCfg(bool isPDMessage, bool expectResponse, SOP_TYPE sop = SOP_TYPE.SOP, bool isTesterCommand = false)
        {
            IsPDMessage = isPDMessage;
            ExpectResponse = expectResponse;
            sopType = sop;
            IsTesterCommand = isTesterCommand;
        }

        /// <summary>
        /// Sets the 16-bit message header (first two bytes, little-endian): the given header with
        /// the port data role (bit 5), port power role (bit 8) and extended bit (bit 15) applied.
        /// </summary>
        public void UpdateHeader(uint header, int dataRole, int powerRole, bool extended = false)
        {
            header &= 0x7EDF;
            header |= (uint)(dataRole & 1) << 5;
            header |= (uint)(powerRole & 1) << 8;
            if (extended)
                header |= 0x8000;
            while (MsgHdrPld.Count < 2)
                MsgHdrPld.Add(0);
            MsgHdrPld[0] = (byte)header;
            MsgHdrPld[1] = (byte)(header >> 8);
        }

        /// <summary>Header of a message type: its type code in bits 0-4.</summary>
        public void UpdateHeader(MsgType msgType, int dataRole, int powerRole, bool extended = false)
        {
            UpdateHeader((uint)msgType & 0x1F, dataRole, powerRole, extended);
        }

        /// <summary>Replaces the data objects after the header and sets the header's object count (bits 12-14).</summary>
        public void UpdatePayload(List<uint> dataObjects)
        {
            if (MsgHdrPld.Count < 2)
                UpdateHeader(0u, 0, 0);
            MsgHdrPld.RemoveRange(2, MsgHdrPld.Count - 2);
            foreach (uint d in dataObjects)
                MsgHdrPld.AddRange(System.BitConverter.GetBytes(d));
            MsgHdrPld[1] = (byte)((MsgHdrPld[1] & 0x8F) | ((dataObjects.Count & 7) << 4));
        }
    }

    /// <summary>A group of firmware messages the tester runs as one sequence (PD_Controller.ConfigGroupMsgs).</summary>
    public class FwMsgGrp
    {
        public List<FwMsgCfg> msgList = new List<FwMsgCfg>();
        public FwMsgCfgType cfgType = FwMsgCfgType.TX;

        /// <summary>Time the whole group takes to send and answer, in milliseconds.</summary>
        public int GetTotalTime_TxRx()
        {
            int total = 0;
            foreach (FwMsgCfg msg in msgList)
                total += msg.TxTimer + msg.RxExpTimer;
            return total;
        }
    }
}
