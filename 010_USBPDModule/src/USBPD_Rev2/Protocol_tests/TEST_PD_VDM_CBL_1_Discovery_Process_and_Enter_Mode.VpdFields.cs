/*
 * Validates the bit fields of a cable VDO against three kinds of rule: reserved bits that must be
 * zero, a maximum VBUS voltage that must match the VIF model, and charge-through fields whose
 * required values depend on the support flag. Each check reads the raw word with shifts and masks
 * or reads a parsed element. On a violation, it fails the shared sub-test result and records a
 * description naming the offending bits.
 */
using AppFrameWork;
using SelvaDex;
using VPDMaxVbusVoltage = SelvaDex.Max_VBUS_Vlt_VDM_V2;
using USB_PDModule.Properties;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal partial class TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        private void ValidateVPD_Reserved_B20_17(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            // Shifting right by 17 and masking with 0b1111 isolates bits 20 to 17. For example, a
            // raw value of 0x00040000 (bit 18 set) yields 0b0010, which fails.
            if (((cableVDO.PdoRawData >> 17) & 0b1111) != 0)
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc("B20…17: Reserved bits must be 0000b");
            }
        }
        private void ValidateVPD_Max_VBUS_Voltage(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            var vpdMaxVbusVoltage_VDO = cableVDO.GetPDOElement(PDOEnum.VPD_Max_VBUS_Voltage);
            // If the parsed element is absent, the check is skipped rather than failed.
            if (vpdMaxVbusVoltage_VDO == null) return;
            // The expected value comes from the static port section of the VIF model. Because of
            // the short-circuit, the comparison runs only when TryGetVIFElementStatus_New returns
            // true, so an unavailable VIF value never produces a mismatch failure here.
            VPDMaxVbusVoltage? VIF_Static_VPD_Max_VBUS_Voltage = ModuleHelper.GetVIFNewModel_P1
                .GetVIFComponentModel_CTS()
                .GetStaticPortElement(USB_PD_Module_C2_Enums.VPD_Max_VBUS_Voltage);
            // Get the expected VIF value
            if (ModuleHelper.TryGetVIFElementStatus_New(VIF_Static_VPD_Max_VBUS_Voltage, subTestCase_5, USB_PD_Module_C2_Enums.VPD_Max_VBUS_Voltage, true)
                && vpdMaxVbusVoltage_VDO.ParamValue != (uint?)VIF_Static_VPD_Max_VBUS_Voltage)
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc($"B16…15: Max VBUS Voltage mismatch. VIF value = {VIF_Static_VPD_Max_VBUS_Voltage} , PD message = {vpdMaxVbusVoltage_VDO.ParamValue}");
            }
        }
        private void ValidateVPD_Reserved_B13(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            // This tests bit 13 alone.
            if (((cableVDO.PdoRawData >> 13) & 0b1) != 0)
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc("B13: Reserved bit must be 0b");
            }
        }
        private void ValidateVPD_ChargeThroughFields(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            var vpdCTSupport = cableVDO.GetPDOElement(PDOEnum.VPD_Charge_Through_Support);
            if (vpdCTSupport == null) return;

            // Any value other than 0 or 1 fails and returns early, so the dependent field checks
            // below do not run for an invalid flag.
            if (vpdCTSupport.ParamValue != 0 && vpdCTSupport.ParamValue != 1)
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc("B0: VPD_Charge_Through_Support must be 0 or 1");
                return;
            }

            bool ctEnabled = vpdCTSupport.ParamValue == 1;

            // With charge-through supported, bit 14 and both six-bit impedance fields must be
            // non-zero. Without it, all of them must be zero.
            if (ctEnabled)
            {
                if (((cableVDO.PdoRawData >> 14) & 0b1) == 0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                    subTestCase_5.UpdateTestDesc("B14: If VPD_Charge_Through_Support = 1, VPD_Charge_Through_Current must be set");
                }

                // This isolates bits 12 to 7. For example, a raw value of 0x00000380 gives
                // 0b000111 = 7, which is non-zero and passes.
                if (((cableVDO.PdoRawData >> 7) & 0b111111) == 0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                    subTestCase_5.UpdateTestDesc("B12…7: If VPD_Charge_Through_Support = 1, VPD_VBUS_Impedance must be non-zero");
                }

                // This isolates bits 6 to 1 and excludes bit 0, which the B0 message ties to the
                // support flag.
                if (((cableVDO.PdoRawData >> 1) & 0b111111) == 0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                    subTestCase_5.UpdateTestDesc("B6…1: If VPD_Charge_Through_Support = 1, VPD_Ground_Impedance must be non-zero");
                }
            }
            else
            {
                if (((cableVDO.PdoRawData >> 14) & 0b1) != 0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                    subTestCase_5.UpdateTestDesc("B14: If VPD_Charge_Through_Support = 0, reserved bit must be 0b");
                }

                if (((cableVDO.PdoRawData >> 7) & 0b111111) != 0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                    subTestCase_5.UpdateTestDesc("B12…7: If VPD_Charge_Through_Support = 0, reserved bits must be 000000b");
                }

                if (((cableVDO.PdoRawData >> 1) & 0b111111) != 0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                    subTestCase_5.UpdateTestDesc("B6…1: If VPD_Charge_Through_Support = 0, reserved bits must be 000000b");
                }
            }
        }

    }
}
