using SelvaDex;

namespace C2BrowserApp.Helpers
{
    /// <summary>
    /// The PD control messages (header only, no data objects), under their MsgType names:
    /// PutConfigData sends these as control messages instead of building a payload.
    /// </summary>
    public enum controlMessageTypes
    {
        GoodCRC = MsgType.GoodCRC,
        GotoMin = MsgType.GotoMin,
        Accept = MsgType.Accept,
        Reject = MsgType.Reject,
        Ping = MsgType.Ping,
        PS_RDY = MsgType.PS_RDY,
        Get_Source_Cap = MsgType.Get_Source_Cap,
        Get_Sink_Cap = MsgType.Get_Sink_Cap,
        DR_Swap = MsgType.DR_Swap,
        PR_Swap = MsgType.PR_Swap,
        VCONN_Swap = MsgType.VCONN_Swap,
        Wait = MsgType.Wait,
        SoftReset = MsgType.SoftReset,
        Data_Reset = MsgType.Data_Reset,
        Data_Reset_Complete = MsgType.Data_Reset_Complete,
        Not_Supported = MsgType.Not_Supported,
        Get_SourceCap_Extended = MsgType.Get_SourceCap_Extended,
        Get_Status = MsgType.Get_Status,
        FR_Swap = MsgType.FR_Swap,
        Get_PPS_Status = MsgType.Get_PPS_Status,
        Get_Country_Codes = MsgType.Get_Country_Codes,
        Get_Sink_Cap_Ext = MsgType.Get_Sink_Cap_Ext,
        Get_Source_Info = MsgType.Get_Source_Info,
        Get_Revision = MsgType.Get_Revision,
    }
}
