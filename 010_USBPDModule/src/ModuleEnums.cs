using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// Test cases the report code looks up in the selected list by name: the chip info tests the
    /// Thunderbolt table needs.
    /// </summary>
    public static class ModuleEnums
    {
        public static class TestCaseList
        {
            public static readonly ComplianceTestEnum CHIPIDandFWRevisionWithoutCablePlug = ComplianceTestEnum.CHIPIDandFWRevisionWithoutCablePlug;
            public static readonly ComplianceTestEnum AlternateModeChipInfoTest = ComplianceTestEnum.AlternateModeChipInfoTest;
        }
    }
}
