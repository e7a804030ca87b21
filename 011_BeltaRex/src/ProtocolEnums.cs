namespace BeltaRex
{
    /// <summary>How the tester answers an extended message (PD_Controller.ConfigExtnMsgResponse).</summary>
    public enum C2_CustomCfg
    {
        Default,
        None,
        native,
        manual,
        ENABLE,
        DISABLE,
        Supported,
        UnSupported,
        Continue,
        USE_DPM,
        ExtChrMdeAck,
        Not_To_Send_Reply,
        PPS_Auto_Req_Disabled,
        Reply_Goodcrc_Ctrlmsg,
        SETUP_UNUPPORTED_PKT
    }

    /// <summary>VBUS/VCONN shorting switches of the Thunderbolt fixture (PD_Controller.SetTBTShortConfiguration).</summary>
    public enum TBT_Configuration
    {
        NORMAL,
        NonTBT_En,
        ShortVCONNVBUS,
        Short_VCONNVBUS_Enable = ShortVCONNVBUS,
        Stop_VCONNVBUS_Short,
        SHort_Dis = Stop_VCONNVBUS_Short,
        SHORT_VBUS_VCONN_FLOAT,
        SHORT_VBUS_VCONN_TO_GND,
        BOTH_VBUS_VCONN_TO_LSADC,
        TBT_BTN_CB_OPEN,
        TBT_BTN_CB_RIGHT
    }

    /// <summary>Packet errors the tester does not report (PD_Controller.MaskPacketErrors); values are mask bits.</summary>
    public enum MaskPacketError
    {
        ErrorMasking_NoMasking = 0,
        DisableMaskError = ErrorMasking_NoMasking,
        MaskTx_CRC_Error = 0x01,
        Unexpected_Packet = 0x02,
        Mask0x100 = 0x100
    }

    /// <summary>D+/D- settings of the external BC 1.2 fixture (PD_Controller.BC_1_2_External_Fixtuer_Control).</summary>
    public enum BC_1_2_TestConfiguration
    {
        conf_QcSrc_DM_0p8
    }
}
