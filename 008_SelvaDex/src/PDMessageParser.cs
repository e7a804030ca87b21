namespace SelvaDex
{
    /// <summary>
    /// Message codes of the PD message header (Message Type field).
    /// </summary>
    public static class PDMessageParser
    {
        /// <summary>
        /// Messages a source sends in a contract: Source_Capabilities (data message 1),
        /// Accept (control message 3) and PS_RDY (control message 6).
        /// </summary>
        public enum SourceMessageTypes
        {
            SOURCE_CAPABILITIES = 1,
            ACCEPT = 3,
            PS_READY = 6,
        }
    }
}
