namespace SelvaDex.PD_Model
{
    /// <summary>
    /// Used to capture the Message header elements contents
    /// </summary>
    public class MessageHeader
    {
        /// <summary>
        /// Each header field is held unpacked in its own byte. Nothing here checks its range.
        /// </summary>
        public byte MsgType;
        public byte PortDataRoleOrResv;
        public byte SpecRev;
        public byte PortPowerRoleOrCablePlug;

        public byte MsgId;
        public byte NoOfDataObj;
        public byte Extended;
    }
}
