/*
 * Holds plain value carriers: a growable list of channel/value measurement pairs, and a set of
 * power-delivery command parameters. Nothing here validates input, so callers fill the objects and
 * read the public fields directly.
 */
using SelvaDex;
using System;
using System.Collections.Generic;

namespace NorveVo
{
    public class MessageVoltCurrent
    {
        /// <summary>
        /// The constructor creates this list empty, so AddKeyValuePairs can append without a null
        /// check. Repeated channels are kept as separate entries.
        /// </summary>
        public List<MeasurementKeyValuePair> KeyValuePairs = null;

        public MessageVoltCurrent()
        {
            KeyValuePairs = new List<MeasurementKeyValuePair>();
        }
        public void AddKeyValuePairs(MeasurementKeyValuePair KeyValuePair)
        {
            KeyValuePairs.Add(KeyValuePair);
        }
    }
   

    public class MeasurementKeyValuePair
    {
        public MeasurementChannel measCH = MeasurementChannel.unspecified;
        /// <summary>
        /// NaN marks a value that was never set, but the constructor always overwrites it.
        /// </summary>
        public double measurmentValue = double.NaN;

        public MeasurementKeyValuePair(MeasurementChannel channel, double value)
        {

            measCH = channel;
            measurmentValue = value;
        } 
    }
    public class PDCommandParameter
    {
        public MsgType msgType = MsgType.unspecified;
        public VDM_CMD vdmCmd = VDM_CMD.unspecified;
        public UInt32 SVID = 0;
        public SOP_TYPE sopType = SOP_TYPE.unspecified;
        public PDCommandParameter()
        {
            msgType = MsgType.unspecified;
            vdmCmd = VDM_CMD.unspecified;
            SVID = 0;
            sopType = SOP_TYPE.unspecified;
        }
        /// <summary>
        /// These nullable overloads turn a null SOP type or VDM command into unspecified, then
        /// chain to the full constructor below.
        /// </summary>
        public PDCommandParameter(MsgType msgType, SOP_TYPE? pdPort, VDM_CMD vdmCMD, UInt32 p2ArgMsgHdrExt)
            : this(msgType, pdPort ?? SOP_TYPE.unspecified, vdmCMD, p2ArgMsgHdrExt) { }
        public PDCommandParameter(MsgType msgType, SOP_TYPE? sopType, VDM_CMD? vDMCMD, UInt32 commandArg)
            : this(msgType, sopType ?? SOP_TYPE.unspecified, vDMCMD ?? VDM_CMD.unspecified, commandArg) { }
        public PDCommandParameter(MsgType msg, SOP_TYPE sop = SOP_TYPE.unspecified, VDM_CMD vdm = VDM_CMD.unspecified, UInt32 svid = 0)
        {
            msgType = msg;
            vdmCmd = vdm;
            SVID = svid;
            sopType = sop;
        }
    }
}
