namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Test names of the PPS bring-up procedures that BUProcExt runs; the assertion IDs add "#n".
    /// </summary>
    public static class ComplianceCommonTest_C2
    {
        public const string BU_Procedure_9_Name = "COMMON.PROC.BU.9";
        public const string BU_Procedure_12_Name = "COMMON.PROC.BU.12";
    }
}
