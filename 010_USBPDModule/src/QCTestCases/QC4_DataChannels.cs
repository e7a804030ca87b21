namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Real-time data channels the QC4 IOP cases read: the tester's LSADC channel numbers.
    /// </summary>
    enum DataNameEnum
    {
        VBus = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }

    /// <summary>
    /// Ids of the sub-results of the QC4 Inquire VDM case, in the order the case reports them.
    /// </summary>
    enum QC_VDM_TestCaseIdEnum
    {
        TestCaseId_Case_Temp = 1,
        TestCaseId_Connector_Temp,
        TestCaseId_Voltage_Max,
    }
}
