namespace USB_PDModule
{
    /// <summary>Spec revision field of the message header (00b = 1.0, 01b = 2.0, 10b = 3.0).</summary>
    public enum PDRevEnum
    {
        Ver1,
        Ver2,
        Ver3,
    }

    /// <summary>Extended bit of the message header.</summary>
    public enum PDExtendedMsg
    {
        value_disable,
        value_enable,
    }

    /// <summary>Steps of the explicit contract sequence the Rev3 checks walk through.</summary>
    public enum PDC_StateMachine
    {
        ST_INIT,
        ST_REQUEST,
        ST_ACCEPT,
        ST_PS_RDY,
    }
}
