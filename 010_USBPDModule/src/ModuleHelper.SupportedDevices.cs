/*
 * Maps each ComplianceTestEnum value to a SupportedDevice that holds a set of boolean device flags
 * and a TestGroup, with one mapping method for each test suite: functional, QC4, QC legacy, PD
 * merged, MFi, QC3 Plus, IES and robustness. CheckIfTestCaseSupported then compares the flags held
 * in a test's m_SupportedDevices with the DUT type, which the VIF model's protocol MOI may
 * replace, and records the verdict on the test object. UpdateGrpDetails sorts a test list into
 * thirteen captioned groups and appends them to the shared ComplTestGrpList. The methods share the
 * m_Host logger, FWAppObj.FWHost, the VIF component model and DUT_Type_C_State_Machine. Most
 * methods catch and log their own exceptions and return a fallback value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Policy;
using AppFrameWork;
using PelvoTec;
using TestCaseHelper;
using SelvaDex;
using Microsoft.VisualBasic.ApplicationServices;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Updating the supported DUTs for the TestCases - [C2 - Functional Tests]
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        public static SupportedDevice GetSupDeviceListFromEnum_C2_Functional(ComplianceTestEnum testEnum)
        {
            // The method starts from the parameterless SupportedDevice, so a test that falls in no
            // range below returns those default flags and whatever TestGroup that constructor
            // leaves. It never returns null.
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                // The checks below are separate if statements, not an else-if chain. When a value
                // lies in more than one range, the last matching block wins. New ranges should
                // either stay disjoint or be placed in the order that gives the intended winner.
                int iTest = (int)testEnum;

                // The flag is a local set to false, so in every block below the second constructor
                // is the one that runs. Changing this one value switches every block to its first
                // constructor at once, for example giving (true, false, false) for the DeviceSpec1
                // range.
                bool IsMATS_MOI_Enabled = false;

                // The two tests are matched by raw integer values rather than by enum members.
                // Renumbering the enum would not move these two checks with it.
                if (iTest == 254 || iTest == 312) // 254 - EPR TX Cable Prior to Explict Contract // 312 - EPR RX Cable Prior to Explict Contract 
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(true, true, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_Common;
                }
                // The bounds are inclusive, so both named end members belong to the group. Any
                // member whose integer value lies between them also belongs, whatever its name.
                // For example, Test_DeviceSpec2_4 satisfies the <= bound and is grouped as
                // DeviceSpec1.
                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec1_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec2_4)
                {
                    if (IsMATS_MOI_Enabled)
                    {
                        supDevice = new SupportedDevice(true, false, false);
                    }
                    else
                    {
                        supDevice = new SupportedDevice(true, true, true);
                    }

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec1;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec3_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec8_2)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, true, false);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec3;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec9_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec10_2)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, true, false);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec9;
                }
                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec11_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec11_8)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, false, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec11;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec12_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec12_6)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, false, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec12;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec13_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec13_6)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, false, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec13;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec14_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec14_5)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, false, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec14;
                }
                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec15_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec15_3)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(true, false, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec15;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec16_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec16_5)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(false, true, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec16;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_DeviceSpec17_1 && iTest <= (int)ComplianceTestEnum.Test_DeviceSpec17_6)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(true, false, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec17;
                }

                // DeviceSpec18 uses equality on two members instead of a range. A member declared
                // between them would not join this group and would keep any earlier assignment or
                // the default.
                if (
                   iTest == (int)ComplianceTestEnum.Test_DeviceSpec18_1 ||
                   iTest == (int)ComplianceTestEnum.Test_DeviceSpec18_2
                   )
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(true, true, true);
                    else
                        supDevice = new SupportedDevice(true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_DeviceSpec18;
                }

                if (iTest >= (int)ComplianceTestEnum.Test_Powerspec10_1 && iTest <= (int)ComplianceTestEnum.Test_Powerspec10_2)
                {
                    // pivot is the 1-based position inside the Powerspec10 range.
                    // Test_Powerspec10_1 gives 1 - 1 + 1 = 1, and Test_Powerspec10_2 gives 2.
                    int pivot = iTest - (int)ComplianceTestEnum.Test_Powerspec10_1 + 1;
                    // For pivot 1 no new device is built. Test_Powerspec10_1 therefore keeps the
                    // object it already had, normally the parameterless default, and only that
                    // object's TestGroup is changed below. Pivot 2 gets a fresh device with all
                    // three flags on.
                    if (pivot != 1)
                    {
                        supDevice = IsMATS_MOI_Enabled ?
                                                                                                            new SupportedDevice(true, true, true) :
                                                                                                            new SupportedDevice(true, true, true);
                    }
                    supDevice.TestGroup = TestGroup.MFI_Functional_Powerspec10;
                }

                // Both bounds name the same member, so this range matches only Test_EPRSPRTX. It
                // is the only block in this method that uses the six-flag constructor.
                if (iTest >= (int)ComplianceTestEnum.Test_EPRSPRTX && iTest <= (int)ComplianceTestEnum.Test_EPRSPRTX)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(true, true, true, true, true, true);
                    else
                        supDevice = new SupportedDevice(true, true, true, true, true, true);

                    supDevice.TestGroup = TestGroup.MFI_Functional_UpdatedPSpec;
                }

            }
            catch (Exception ex)
            {
                // After a logged exception the method still returns supDevice, which holds the
                // last value assigned before the failure.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_Functional() : ", ex);
            }
            return supDevice;
        }

        public static SupportedDevice GetSupDeviceListFromEnum_C2_QC4(ComplianceTestEnum testEnum)
        {
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                int test = (int)testEnum;
                        // The enum value is not inspected. Every QC4 test gets the same six flags,
                        // with the second, fourth and sixth on, and the QC4_Spec group.
                        supDevice = new SupportedDevice(false, true, false, true, false, true);
                        supDevice.TestGroup = TestGroup.QC4_Spec;
                    
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_Functional() : ", ex);
            }
            return supDevice;
        }

        /// <summary>
        /// //QC Legacy Tests --- From USB-PD 2.3 
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        public static SupportedDevice GetSupDeviceListFromEnum_C2_QC_Legacy(ComplianceTestEnum testEnum)
        {
            // As in the functional mapper, a value outside every range returns the parameterless
            // default object.
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                int test = (int)testEnum;
                // Every range here is inclusive and every block builds the same six-flag device.
                // The blocks differ only in the TestGroup they assign. With separate if
                // statements, a value in two ranges ends with the later group.
                if (test >= (int)ComplianceTestEnum.Test_QC_Dev_2_1_2_1 && test <= (int)ComplianceTestEnum.Test_QC_Dev_2_3_2_1)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Dev_Port_2;
                }

                if (test >= (int)ComplianceTestEnum.Test_QC_HostInt_2_1_2_1 && test <= (int)ComplianceTestEnum.Test_QC_HostInt_2_4_2_2)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Host_Port_2;
                }

                if (test >= (int)ComplianceTestEnum.Test_QC_DevInt_2_1_2_1 && test <= (int)ComplianceTestEnum.Test_QC_DevInt_2_11_2_2)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Dev_2;
                }
                if (test >= (int)ComplianceTestEnum.Test_QC2_EntryExit_PDO6_1 && test <= (int)ComplianceTestEnum.Test_QC2_EntryExit_PDO6_3_2)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Host_2;
                }

                if (test >= (int)ComplianceTestEnum.Test_Tap_DeviceSpec_20_1 && test <= (int)ComplianceTestEnum.Test_Tap_DeviceSpec_20_3)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Tap_DeviceSpec_20;
                }

                if (test >= (int)ComplianceTestEnum.Test_Tap_DeviceSpec_31_1 && test <= (int)ComplianceTestEnum.Test_Tap_DeviceSpec_31_11)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Tap_DeviceSpec_31;
                }
                if (test >= (int)ComplianceTestEnum.Test_Tap_DeviceSpec_32_1 && test <= (int)ComplianceTestEnum.Test_Tap_DeviceSpec_32_3)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Tap_DeviceSpec_32;
                }
                if (test >= (int)ComplianceTestEnum.Test_QC_Port_DeviceSpec_33_1 && test <= (int)ComplianceTestEnum.Test_QC_Port_DeviceSpec_33_3)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Port_DeviceSpec_33;
                }
                if (test >= (int)ComplianceTestEnum.Test_QC_Port_DeviceSpec_34_1 && test <= (int)ComplianceTestEnum.Test_QC_Port_DeviceSpec_34_3)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_Port_DeviceSpec_34;
                }

                // Host 16 is a single member matched by equality rather than a range.
                if (test == (int)ComplianceTestEnum.Test_QC_Host_DeviceSpec_16_1)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.QC_Legacy_DeviceSpec_Host_16;
                }

            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_QC_Legacy() : ", ex);
            }
            return supDevice;
        }
        /// <summary>
        /// To Check the particular test case IsBeta value
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        public static bool IsTestCaseBetaVersion(ComplianceTestEnum testEnum)
        {
            bool isBeta = false;
            try
            {
            }
            catch (Exception ex)
            {
                // The method name in the log entry is read through reflection at run time, so the
                // message follows the method if it is renamed.
                m_Host.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.All);
            }
            return isBeta;
        }


        /// <summary>
        /// Updating the supported DUTs for the TestCases in PD Merged + APT Test Cases as per MFI Workbook - 1.2.5
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        public static SupportedDevice GetSupDeviceListFromEnum_C2_PD_Merged(ComplianceTestEnum testEnum)
        {
            // Unlike the other mappers, this one starts at null. A test in no range below returns
            // null, and callers must check for that before reading the flags or TestGroup. The
            // same holds when an exception is thrown before the first match.
            SupportedDevice supDevice = null;
            try
            {
                int test = (int)testEnum;

                // Every range in this method uses strict bounds, so the enum values at both ends
                // are excluded. For example, a START_/STOP_ pair covers only the members between them.
                if (test > (int)ComplianceTestEnum.Test_PDMergeDevSpec1_1_Support && test < (int)ComplianceTestEnum.Test_PDMergeDevSpec3_3_Support)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_DeviceSpec1;
                }


                if (test > (int)ComplianceTestEnum.Test_PDMergedDevSpec3_3_Source && test < (int)ComplianceTestEnum.Test_PDMergeDevSpec3_6_Source)
                {
                    supDevice = new SupportedDevice(false, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_DeviceSpec3;
                }

                // This range ends at Test_PDMerged_USBSpec5_2_10, while the next one starts above
                // Test_PDMerged_USBSpec5_2_1. Whether the two overlap depends on the enum's order.
                // If they do, the USBSpec5 block comes later and decides the shared values.
                if (test > (int)ComplianceTestEnum.Test_PDMargedDev_3_6_2_Sink && test < (int)ComplianceTestEnum.Test_PDMerged_USBSpec5_2_10)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_DeviceSpec3_6_2;
                }

                if (test > (int)ComplianceTestEnum.Test_PDMerged_USBSpec5_2_1 && test < (int)ComplianceTestEnum.Test_PDMerged_USBSpec5_3_3)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_USBSpec5;
                }

                if (test > (int)ComplianceTestEnum.Test_PDMerged_USBSpec5_8_7 && test < (int)ComplianceTestEnum.Test_PDMerged_USBSpec5_9)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_USBSpec5_8;
                }

                // The lower bound is the literal 511 rather than an enum member. Renumbering the
                // enum moves the upper bound but not this one.
                if (test > 511 && test < (int)ComplianceTestEnum.Test_PDMergedDevSpec1_1_Dev)
                {
                    supDevice = new SupportedDevice(false, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_DeviceSpec1_Dev;
                }

                if (test > (int)ComplianceTestEnum.Test_QC_For_PDMerged && test < (int)ComplianceTestEnum.Test_PDMergedDev_3_6_2_Source)
                {
                    supDevice = new SupportedDevice(false, true, false, true, true, true);
                    // The range default on the previous line has the fifth flag on. The inclusive
                    // sub-range from Test_QC_2_2_2_1_Src to Test_QC_2_3_2_1_Src replaces it with
                    // the same set but the fifth flag off. The override only works because it
                    // follows the default.
                    if (test >= (int)ComplianceTestEnum.Test_QC_2_2_2_1_Src && test <= (int)ComplianceTestEnum.Test_QC_2_3_2_1_Src)
                        supDevice = new SupportedDevice(false, true, false, true, false, true);

                    supDevice.TestGroup = TestGroup.MFI_PDMerged_QC_Host;
                }
                if (test > (int)ComplianceTestEnum.Test_QC_HOST_SNK && test < (int)ComplianceTestEnum.Test_PDMergedDev_3_6_2_Sink)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    // The sink QC range starts with the fifth flag off. The inclusive DDev
                    // sub-range and the three listed HOST_SNK tests switch it on. Both overrides
                    // write the same value, so their relative order does not matter, but both must
                    // come after the range default.
                    if (test >= (int)ComplianceTestEnum.Test_QC_DDev_2_1_2_1_Snk && test <= (int)ComplianceTestEnum.Test_QC_DDev_2_3_2_1_Snk)
                        supDevice = new SupportedDevice(false, true, false, true, true, true);
                    if (test == (int)ComplianceTestEnum.Test_QC_HOST_SNK_2_2_2_2 || test == (int)ComplianceTestEnum.Test_QC_HOST_SNK_2_2_2_4 || test == (int)ComplianceTestEnum.Test_QC_HOST_SNK_2_2_2_6)
                        supDevice = new SupportedDevice(false, true, false, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_PDMerged_QC_Sink;
                }
                // Both bounds are exclusive, so the two named end members stay outside. The
                // Test_spr_Mer_PPS_1_8_1_EPR override inside takes effect only if that member lies
                // between them in the enum.
                if (test > (int)ComplianceTestEnum.Test_Spr_Mer_Src_3_0_1_EPR_PDO_Request_EPR_Src && test < (int)ComplianceTestEnum.Test_spr_Mer_PPS_1_8_1_EPR_CBL_Anounced_VDO)
                {
                    supDevice = new SupportedDevice(false, false, true, true, true, true);
                    // Inside the PPS source range only this test drops the fourth flag. Every
                    // other test keeps the range default.
                    if (test == (int)ComplianceTestEnum.Test_spr_Mer_PPS_1_8_1_EPR)
                    {
                        supDevice = new SupportedDevice(false, false, true, false, true, true);
                    }
                    supDevice.TestGroup = TestGroup.MFI_Spr_PPS_Src;
                }
                if (test > (int)ComplianceTestEnum.Test_spr_Mer_PPS_1_9_1_EPR && test < (int)ComplianceTestEnum.Test_spr_Mer_PPS_1_15_1_EPR_EPS_status)
                {
                    supDevice = new SupportedDevice(false, false, true, true, true, true);
                    // The sink PPS range follows the same pattern as the source range: the two
                    // listed tests drop the fourth flag and the rest keep the default.
                    if (test == (int)ComplianceTestEnum.Test_spr_Mer_PPS_1_11_1_EPR || test == (int)ComplianceTestEnum.Test_spr_Mer_PPS_1_12_1_EPR)
                    {
                        supDevice = new SupportedDevice(false, false, true, false, true, true);
                    }
                    supDevice.TestGroup = TestGroup.MFI_Spr_PPS_Snk;
                }
                if (test > (int)ComplianceTestEnum.START_PD_MER_4_5_1 && test < (int)ComplianceTestEnum.Test_Sprmer_Spr_3_0_2_Explicit_Contract_Spr_Snk)
                {
                    // Every test between START_PD_MER_4_5_1 and the explicit-contract sink member
                    // shares this one device set and group, with no per-test override.
                    supDevice = new SupportedDevice(false, true, false, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_Spr_PPS_Snk_Numbering;
                }
                if (test > (int)ComplianceTestEnum.Test_Mer_Spr_SNk_2_3_4_Get_Cable_Status && test < (int)ComplianceTestEnum.Test_Sprmer_EPR_1_3_3_ANnounce_USB_DATA_AMA)
                {
                    // Cable sink tests get a set with the first two flags off and the last four
                    // on.
                    supDevice = new SupportedDevice(false, false, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_Spr_Cable_Snk;
                }
                // Each of these two ranges holds the single member of its sub-group.
                if (test > (int)ComplianceTestEnum.START_PD_MER_4_7_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_4_7_1)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true); //IsProv is used as Dut port 
                    supDevice.TestGroup = TestGroup.MFI_Spr_Cable_Src_9_07;
                }
                if (test > (int)ComplianceTestEnum.START_PD_MER_4_7_2 && test < (int)ComplianceTestEnum.STOP_PD_MER_4_7_2)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Discovery;
                }
                // Source Hard Reset is the only test here that also enables the fifth flag.
                if (test > (int)ComplianceTestEnum.START_PD_MER_5_1_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_5_1_1)
                {
                    if (test == (int)ComplianceTestEnum.TEST_PD_PS_SRC_5_Source_Hard_Reset_Test)
                        supDevice = new SupportedDevice(false, true, false, true, true, true);
                    else
                        supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.MFI_Spr_EPR_Snk;
                }
                // These share MFI_EPR_Cable_Snk. Test PS_SNK_3 alone clears the third flag as well.
                if (test > (int)ComplianceTestEnum.START_PD_MER_5_2_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_5_2_1)
                {
                    if (test == (int)ComplianceTestEnum.TEST_PD_PS_SNK_3_Multiple_Request_Load_Test_Post_PRSwap)
                    {
                        supDevice = new SupportedDevice(false, false, false, false, true, true);
                        supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Snk;
                    }
                    else
                    {
                        supDevice = new SupportedDevice(false, false, true, false, true, true);
                        supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Snk;
                    }
                }
                if (test > (int)ComplianceTestEnum.START_PD_MER_9_1_1 && test < (int)ComplianceTestEnum.TEST_PD_USB4_DRST_5_Data_Reset_command_response_of_DFP_UUT_Sourcing_Vconn)
                {
                    // This set and the one in the next block share the first and sixth flags (off
                    // and on). Flags two to five are exactly inverted between them, so moving a
                    // test across the DRST boundary flips all four.
                    supDevice = new SupportedDevice(false, false, true, false, true, true);
                    supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Src;
                }
                // The DFP tests also land in MFI_EPR_Cable_Src but with a different device set than
                // the UFP tests above; the two ranges do not overlap.
                if (test > (int)ComplianceTestEnum.TEST_PD_USB4_DRST_4_DataReset_command_response_of_UFP_UUT_Sourcing_Vconn_Invalid_Sequence && test < (int)ComplianceTestEnum.STOP_PD_MER_9_1_1)
                {
                    supDevice = new SupportedDevice(false, true, false, true, false, true);
                    supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Src;
                }
                // The VDM source and sink ranges differ only in the first flag. The source range
                // leaves it off, and the sink range below turns it on.
                if (test > (int)ComplianceTestEnum.START_PD_MER_9_2_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_9_2_1)
                {
                    supDevice = new SupportedDevice(false, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_Spr_Cable_VDM_MER_Src;
                }
                if (test > (int)ComplianceTestEnum.START_PD_MER_9_3_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_9_3_1)
                {
                    supDevice = new SupportedDevice(true, true, true, true, true, true);
                    supDevice.TestGroup = TestGroup.MFI_Spr_Cable_VDM_MER_Snk;
                }
                // Outside Offline read mode the 8.1.1 and 8.2.1 ranges are mapped here. In
                // Offline mode they are skipped and those tests keep whatever an earlier block
                // assigned, or null if no block matched.
                if (FWAppObj.FWHost.AppReadmode != AppRegReadMode.Offline)
                {
                    if (test > (int)ComplianceTestEnum.START_PD_MER_8_1_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_8_1_1)
                    {
                        // Within the range this condition always holds, so the all-false branch is
                        // never taken. FRS_SRC3_2 is then narrowed to a single supported flag.
                        if (test >= (int)ComplianceTestEnum.START_PD_MER_8_1_1 + 1 && test <= (int)ComplianceTestEnum.STOP_PD_MER_8_1_1 - 1)
                            supDevice = new SupportedDevice(false, true, false, true, false, true);
                        else
                            supDevice = new SupportedDevice(false, false, false, false, false, false);
                        if (test == (int)ComplianceTestEnum.TEST_PD_FRS_SRC3_2_Provider_Only_Checks)
                            supDevice = new SupportedDevice(false, true, false, false, false, false);
                        supDevice.TestGroup = TestGroup.MFI_Spr_Cable_Proto_SNK;
                    }
                    if (test > (int)ComplianceTestEnum.START_PD_MER_8_2_1 && test < (int)ComplianceTestEnum.STOP_PD_MER_8_2_1)
                    {
                        supDevice = new SupportedDevice(false, false, true, true, true, true);    //IsProv is used as Dut port 
                        // FRS_SNK3_2 is overridden after the range default, so the order of the two
                        // assignments matters.
                        if (test == (int)ComplianceTestEnum.TEST_PD_FRS_SNK3_2_Normal_Conditions_Consumer_Only)
                            supDevice = new SupportedDevice(false, false, true, false, false, false);
                        supDevice.TestGroup = TestGroup.MFI_Spr_Cable_Proto_SRC;
                    }
                }
                // The three EPR-only ranges below are assigned only when the EPR licence check
                // passes, or the test is one of the two listed by SPR_Supported_EPR_TestCases, or
                // the test is 625 in Offline mode. Otherwise a test in the EPR SRC, SNK or power ranges
                // keeps any earlier assignment or stays null.
                if (UpdateMOI_BasedOn_License(C2_hardwareLicense.EPR) || SPR_Supported_EPR_TestCases(test) || (test == 625 && FWAppObj.FWHost.AppReadmode == AppRegReadMode.Offline))
                {
                    // These checks come after the Offline-dependent 8.x blocks. When the gate
                    // passes, any value that also lies in an earlier range is overwritten here.
                    if (test > (int)ComplianceTestEnum.START_EPR_SRC && test < (int)ComplianceTestEnum.STOP_EPR_SRC)
                    {
                        supDevice = new SupportedDevice(false, true, false, true, true, true);
                        supDevice.TestGroup = TestGroup.MFI_Spr_Proto_UoI_SNK;
                    }
                    if (test > (int)ComplianceTestEnum.START_EPR_SNK && test < (int)ComplianceTestEnum.STOP_EPR_SNK)
                    {
                        supDevice = new SupportedDevice(false, false, true, false, true, true);
                        supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Proto_SRc;
                    }
                    if (test > (int)ComplianceTestEnum.START_EPR_POWER_SRC && test < (int)ComplianceTestEnum.STOP_EPR_POWER_SRC)
                    {
                        supDevice = new SupportedDevice(false, true, false, true, true, true);
                        supDevice.TestGroup = TestGroup.MFI_EPR_Cable_Proto_Snk;
                    }
                }

            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_QC_Legacy() : ", ex);
            }
            return supDevice;
        }

        public static bool SPR_Supported_EPR_TestCases(int iTest)
        {
            // Returns true for exactly two enum members, matched by equality, and false for every
            // other value, including ones outside the enum. The PD merged mapper uses this to open
            // its EPR-only ranges for these two tests even when the EPR licence check fails.
            bool IsSupported = false;
            if (iTest == (int)ComplianceTestEnum.Test_spr_Mer_GetSinkCablecapabilitites_9_5_1_Spr_Gets_EPR_cables_capabilities_And_Sends_sro_Request_EPR_source || iTest == (int)ComplianceTestEnum.Test_Sprmer_EPREPR_Src_3_12_Establihing_EPR_Contract_Atur)
            {
                IsSupported = true;
            }
            return IsSupported;
        }

        /// <summary>
        /// Updating the supported DUTs for the TestCases - [C2 - MFi]
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        public static SupportedDevice GetSupDeviceListFromEnum_C2_MFi(ComplianceTestEnum testEnum)
        {
            // A test outside the single MFi range returns this parameterless default object.
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                int iTest = (int)testEnum;

                // Here the local is set to true, the opposite of the functional mapper. In-range
                // tests therefore get the first constructor, with only its first flag on.
                bool IsMATS_MOI_Enabled = true;


                // Both bounds are exclusive, so Test_MFI_Spec_1_2_Default and Test_Deviceport1
                // themselves fall outside and keep the default object.
                if (iTest > (int)ComplianceTestEnum.Test_MFI_Spec_1_2_Default && iTest < (int)ComplianceTestEnum.Test_Deviceport1)
                {
                    if (IsMATS_MOI_Enabled)
                        supDevice = new SupportedDevice(true, false, false);
                    else
                        supDevice = new SupportedDevice(true, true, true);


                    supDevice.TestGroup = TestGroup.MFI_Spec_Functional_Version_2;
                }


            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_MFi() : ", ex);
            }
            return supDevice;
        }

        /// <summary>
        /// Updating the supported DUTs for the TestCases - [C2 - Qc3Plus]
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        public static SupportedDevice GetSupDeviceListFromEnum_C2_Qc3Plus(ComplianceTestEnum testEnum)
        {
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                int test = (int)testEnum;

                // The enum value is not consulted. Every call returns a device with only the
                // second of six flags on, in the QC_Plus group.
                supDevice = new SupportedDevice(false, true, false, false, false, false);
                supDevice.TestGroup = TestGroup.QC_Plus;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_Qc3Plus() : ", ex);
            }
            return supDevice;
        }

        public static SupportedDevice GetSupportedDeviceListFromEnum_C2_IES(ComplianceTestEnum testEnum)
        {
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                int iTest = (int)testEnum;

                // Every IES test gets all six flags on, whatever the enum value.
                supDevice = new SupportedDevice(true, true, true, true, true, true);


                supDevice.TestGroup = TestGroup.IES_TestGroup;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupportedDeviceListFromEnum_C2_IES() : ", ex);
            }
            return supDevice;
        }

        /// <summary>
        /// Getting supported Devices for test case from the Enums declared in it.(No Validation yet)
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns>Supported Device String List</returns>
        public static SupportedDevice GetSupportedDeviceListFromEnum_Robustness(ComplianceTestEnum testEnum)
        {
            SupportedDevice supDevice = new SupportedDevice();
            try
            {
                int iTest = (int)testEnum;

                // Robustness tests are mapped without inspecting the value. All six flags are on
                // and the group is always Robustness.
                supDevice = new SupportedDevice(true, true, true, true, true, true);
                supDevice.TestGroup = TestGroup.Robustness;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupportedDeviceListFromEnum_Robustness() : ", ex);
            }
            return supDevice;
        }
        public static bool CheckIfEPRSupported()
        {
            bool isEPRSupported = false;
            try
            {
                // Reads MOI_Protocol_Info from the VIF component model and casts it to a nullable
                // Status. GetValueOrDefault turns a null into the enum's zero value, and only an
                // exact match with Supported gives true. Any exception from the lookup or the cast
                // is logged, and the result stays false.
                if (((SelvaDex.Status?)GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.MOI_Protocol_Info)).GetValueOrDefault() == SelvaDex.Status.Supported)
                {
                    isEPRSupported = true;
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : CheckIfEPRSupported() : ", ex);
            }
            return isEPRSupported;
        }
        /// <summary>
        /// Role & DUT Based TestCase is Supported or Not
        /// </summary>
        /// <param name="dutType"></param>
        /// <param name="TestCaseObj"></param>
        /// <returns></returns>
        public static bool CheckIfTestCaseSupported(USBPDDeviceType dutType, PDAppMode activeCTS, TestCaseDetails testCaseObj)
        {
            // The MOI mode is stored before any lookup. It is therefore set even if a later step
            // throws, and this method has no exception handling of its own.
            testCaseObj.MoiEnumValue = activeCTS;
           
            // Cable DUTs skip the VIF override, so a cable request is always judged as a cable.
            if (dutType != USBPDDeviceType.USB_Embedded_Cable)
            {
                // A null protocol MOI entry in the VIF model is treated as NONE, which leaves the
                // caller's dutType in place.
                USBPDDeviceType dutInterface = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ProtocolMOI) ?? (USBPDDeviceType.NONE);
                if (dutInterface != USBPDDeviceType.NONE)
                {

                    // When the VIF names an interface, that interface replaces the caller's
                    // dutType for the rest of the method, including the log line and
                    // UpdatedProtocolTestList. For example, if the caller passes USB_Embedded_DRP
                    // and the VIF holds USB_Embedded_Power_Charger, the decision reads IsCP.
                    if (dutType != dutInterface)
                    {
                        dutType = dutInterface;
                    }
                }
            }

            // The flag is reset before the checks, so a true left from an earlier call on the same
            // object cannot carry over. Reading m_SupportedDevices below requires it to be
            // non-null, and the PD merged mapper can return null.
            testCaseObj.m_IsSupported = false;
            // The role checks form one else-if chain that ends in the Type-C block. A role that
            // matches but whose flag is false does not stop the chain and falls through to the
            // Type-C checks. For example, Local_UFP with IsProv false, IsType_C_SNK true and the
            // state machine at SNK still gives true.
            if (dutType == USBPDDeviceType.USB_Embedded_Local_UFP && (testCaseObj.m_SupportedDevices.IsProv))
                testCaseObj.m_IsSupported = true;
            else if (dutType == USBPDDeviceType.USB_Embedded_Remote_DFP && (testCaseObj.m_SupportedDevices.IsCons))
                testCaseObj.m_IsSupported = true;
            else if (dutType == USBPDDeviceType.USB_Embedded_Power_Consumer_Device && (testCaseObj.m_SupportedDevices.IsPC))
                testCaseObj.m_IsSupported = true;
            else if (dutType == USBPDDeviceType.USB_Embedded_Power_Charger && (testCaseObj.m_SupportedDevices.IsCP))
                testCaseObj.m_IsSupported = true;
            else if (dutType == USBPDDeviceType.USB_Embedded_Cable && (testCaseObj.m_SupportedDevices.IsCable))
                testCaseObj.m_IsSupported = true;
            else if (dutType == USBPDDeviceType.USB_Embedded_DRP && (testCaseObj.m_SupportedDevices.IsDRP))
                testCaseObj.m_IsSupported = true;
            else
            {
                // Reached for any DUT type not listed above, and for a listed type whose flag is
                // off. Compares the test's Type-C flags with the module's DUT_Type_C_State_Machine
                // value and leaves the result false when none matches.
                if (testCaseObj.m_SupportedDevices.IsType_C_SRC && DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.SRC)
                    testCaseObj.m_IsSupported = true;
                else if (testCaseObj.m_SupportedDevices.IsType_C_SNK && DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.SNK)
                    testCaseObj.m_IsSupported = true;
                else if (testCaseObj.m_SupportedDevices.IsType_C_DRP && DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.DRP)
                    testCaseObj.m_IsSupported = true;

            }


            // Only ComplianceAdvanced mode logs the decision and calls UpdatedProtocolTestList.
            // The call comes after m_IsSupported is set and receives the possibly replaced
            // dutType.
            if (activeCTS == PDAppMode.ComplianceAdvanced)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, string.Format("USBPD : ModuleHelper : CheckIfTestCaseSupported() PDAppMode: {0} and dut:{1} TestCaseobj.m_ISsupported: {2}",
                    activeCTS.DeclaredName(), dutType.DeclaredName(), testCaseObj.m_IsSupported), DebLogIdentifier.All);
                UpdatedProtocolTestList(dutType, testCaseObj);
            }

            // The verdict is returned and also stays on testCaseObj.m_IsSupported for later
            // readers.
            return testCaseObj.m_IsSupported;

        }
        /// <summary>
        /// TO get Raw Index data of the Packets captured
        /// </summary>
        /// <returns>Total Raw Packets Count</returns>
        public static int GetProtCaptureIndexFromResultTable()
        {
            int protCaptureIdx = -1; //Added -1 it was earlier 0, will result in this only if it is NO_ERR.
            try
            {
                // Returns the row count of the PacketList results table. It returns -1 when the
                // table does not exist or reading it throws, so callers can tell a missing table
                // from an empty one, which gives 0.
                if (FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList") != null)
                {
                    // The table is looked up by name a second time here, and its row count is cast
                    // to int.
                    protCaptureIdx = (int)FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList").GetTotalRows();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : GetProtCaptureIndex() -> ", ex);
            }

            return protCaptureIdx;
        }


        /// <summary>
        /// Provides a sorted list of test cases and appends the headings as well
        /// The Grp enum cannot have an overlap of the enum's int value with the Test Enum  - 
        /// Test enums go by 100s so assign the labels beyond those - test cases starts from 100 and goes up to 172
        /// DO NOT ADD test cases here from enum 254 which is the only one exception so far introduced.
        /// We changed to <=999 and below the test cases start at 999.
        /// </summary>
        /// <param name="complst">dd</param>
        /// <returns>Updated list of test cases - dev/Port/Host, Transmitter/Receiver/Misc</returns>
        public static void UpdateGrpDetails(List<TestCaseDetails> complst)
        {
            // Thirteen group headers are built fresh on each call, each pairing a TestGroup with
            // the caption shown for it.
            PDTestGrpResult cblTxGroup = new PDTestGrpResult(TestGroup.Tx_Test, "CABLE PHYSICAL LAYER TESTS - TRANSMIT");
            PDTestGrpResult cblRxGroup = new PDTestGrpResult(TestGroup.Rx_Test, "CABLE PHYSICAL LAYER TESTS - RECEIVE");
            PDTestGrpResult cblMiscGroup = new PDTestGrpResult(TestGroup.Misc_Test, "CABLE PHYSICAL LAYER TESTS - MISCELLANEOUS");
            PDTestGrpResult cblProtGroup = new PDTestGrpResult(TestGroup.SPD_Spec, "CABLE PROTOCOL SPECIFIC TESTS");
            PDTestGrpResult cblEAT = new PDTestGrpResult(TestGroup.Cable_Extras, "CABLE EXTRAS TESTS");
            PDTestGrpResult pwrRuleGroup = new PDTestGrpResult(TestGroup.Power_Spec, "Power Rules");
            PDTestGrpResult phyTxLayerGroup = new PDTestGrpResult(TestGroup.PhyTxLayer, "BMC Physical Layer Transmitter");
            PDTestGrpResult phyRxLayerGroup = new PDTestGrpResult(TestGroup.PhyRxLayer, "BMC Physical Layer Receiver");
            PDTestGrpResult phyMscLayerGroup = new PDTestGrpResult(TestGroup.PhyMscLayer, "BMC Phyiscal Layer Miscellaneous");
            PDTestGrpResult phySecChecks = new PDTestGrpResult(TestGroup.SecPhyLayerChecks, "Physical Layer Secondary Checks");
            PDTestGrpResult protSecChecks = new PDTestGrpResult(TestGroup.SecProtSpecChecks, "Protocol Specific Secondary");
            PDTestGrpResult protSpecGrp = new PDTestGrpResult(TestGroup.Prot_Spec, "Protocol Specific Primary ");
            PDTestGrpResult pwrSrcSnkGrp = new PDTestGrpResult(TestGroup.Power_SS, "Power Source/Sink Primary ");
            // Each test is compared against all thirteen groups with independent if statements and
            // is added to the group whose TestGroup equals its own. Tests in any other group are
            // left out. Within a group, tests keep their order from complst.
            for (int tCount = 0; tCount < complst.Count; tCount++)
            {
                if (complst[tCount].TestGroup == TestGroup.Tx_Test)
                {
                    cblTxGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.Rx_Test)
                {
                    cblRxGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.Misc_Test)
                {
                    cblMiscGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.SPD_Spec)
                {
                    cblProtGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.Cable_Extras)
                {
                    cblEAT.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.Power_Spec)
                {
                    pwrRuleGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.PhyTxLayer)
                {
                    phyTxLayerGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.PhyRxLayer)
                {
                    phyRxLayerGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.PhyMscLayer)
                {
                    phyMscLayerGroup.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.SecPhyLayerChecks)
                {
                    phySecChecks.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.SecProtSpecChecks)
                {
                    protSecChecks.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.Prot_Spec)
                {
                    protSpecGrp.TestList.Add(complst[tCount]);
                }
                if (complst[tCount].TestGroup == TestGroup.Power_SS)
                {
                    pwrSrcSnkGrp.TestList.Add(complst[tCount]);
                }
            }

            // The groups are appended to the shared ComplTestGrpList in this fixed order,
            // including empty ones. The list is not cleared here, so a second call adds a second
            // set of thirteen groups after the first.
            ComplTestGrpList.Add(cblTxGroup);
            ComplTestGrpList.Add(cblRxGroup);
            ComplTestGrpList.Add(cblMiscGroup);
            ComplTestGrpList.Add(cblProtGroup);
            ComplTestGrpList.Add(cblEAT);
            ComplTestGrpList.Add(pwrRuleGroup);

            ComplTestGrpList.Add(phyTxLayerGroup);
            ComplTestGrpList.Add(phyRxLayerGroup);
            ComplTestGrpList.Add(phyMscLayerGroup);

            ComplTestGrpList.Add(phySecChecks);
            ComplTestGrpList.Add(protSecChecks);
            ComplTestGrpList.Add(protSpecGrp);
            ComplTestGrpList.Add(pwrSrcSnkGrp);
        }

        /// <summary>
        /// To Get the test case Name from TestCaseEnum as string
        /// </summary>
        /// <param name="testCaseEnum"></param>
        /// <returns></returns>
        public static string GetTestCaseDisplayName(ComplianceTestEnum testCaseEnum)
        {
            // "XXX" is returned when GetEnumDescription throws. That failure is logged at Info
            // level rather than as an error.
            string TestCaseDisplayName = "XXX";
            string TestCaseName = testCaseEnum.DeclaredName();
            try
            {
                TestCaseDisplayName = testCaseEnum.GetEnumDescription();
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Info, "USBPD : ModuleHelper : GetTestCaseDisplayName() : ", ex);
            }
            return TestCaseDisplayName;
        }

        /// <summary>
        /// To Check if Enum is in Range of EPR Test Cases
        /// </summary>
        /// <param name="testCaseEnum"></param>
        /// <returns></returns>
        public static bool CheckEPRTestCaseEnumRange(ComplianceTestEnum testCaseEnum)
        {
            // Stays false unless the value lies strictly between the two bounds checked below. A
            // failure is logged and also returns false.
            bool isEPRTestEnum = false;
            try
            {
                // Exclusive bounds, so EPR tests lie between START_EPR_SRC and STOP_EPR_POWER_SRC.
                // This is the same span covered by the licence-gated block in
                // GetSupDeviceListFromEnum_C2_PD_Merged.
                if ((int)testCaseEnum > (int)ComplianceTestEnum.START_EPR_SRC &&
                    (int)testCaseEnum < (int)ComplianceTestEnum.STOP_EPR_POWER_SRC)
                {
                    isEPRTestEnum = true;
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : CheckEPRTestCasesSelected() : ", ex);
            }
            return isEPRTestEnum;

        }
    }
}
