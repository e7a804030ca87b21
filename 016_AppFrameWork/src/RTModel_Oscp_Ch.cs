namespace AppFrameWork.RTDataManage
{
    /// <summary>
    /// Scope channels of the real-time data model, numbered by the LSADC channel that carries each.
    /// </summary>
    public enum RTModel_Oscp_Ch
    {
        Oscp_CH_VBus = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }
}
