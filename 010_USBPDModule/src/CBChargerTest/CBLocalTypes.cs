using SelvaDex;

namespace USB_PDModule.CBChargerTest
{
    /// <summary>
    /// Tester settings the charger tests name for their contract: the controller mode (Type-C current the tester presents) and the Rp value.
    /// </summary>
    static class Configurations
    {
        public const ControllerConfigEnum TypeC_Current_1_5A = ControllerConfigEnum.RP_12K_1500mA;
        public const ControllerConfigEnum TypeC_Current_3_0A = ControllerConfigEnum.RP_4_7K_3000mA;
        public const RpValue RoleSwap_Enable = RpValue.DRP;
    }
}
