/*
 * Builds compliance test case records and groups the supported ones by application mode. The two
 * public methods take a lock on C2TestCaseList and clear it. For modes 1 through 18 they set
 * FWAppObj.FWHost.AppdModePD, fetch that mode's cases from GetProtocolTests, strip cases by
 * support status, and store a copy of what remains under the mode key. They put the caller's mode
 * back after the loop. Each private GetTestCaseDetails_ builder takes one enum value, usually
 * checks it against its category's range, and derives a group label from the display name. It then
 * picks a SupportedDevice, constructs TestCaseDetails and passes it to CheckIfTestCaseSupported
 * with DUTType and the mode currently set. The builders log exceptions through m_Host and return
 * null or the partly built record instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ATL = Flir.Atlas.Live;

using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Get a list of ALL C2 supported test cases.
        /// </summary>
        /// <returns>Dictionary list containing MOI as the key and a List of it's corresponding test cases</returns>
        public static Dictionary<PDAppMode, List<TestCaseDetails>> Get_All_C2Tests(bool resetModuleHelperList = false)
        {
            // The lock is taken on the shared dictionary object itself. Get_Selected_MOI_Lst locks
            // the same object, so the two public methods never clear and refill it at the same
            // time.
            lock (C2TestCaseList)
            {
                // Clearing first means the result holds only the modes built in this call. Entries
                // stored by an earlier call of either public method are dropped, including from
                // any reference a caller kept to the returned dictionary.
                C2TestCaseList.Clear();
                const int LowestMoi = 1;
                const int HighestMoi = 19;
                const int LOWEST_KEEP_UNSUPPORTED_ENUM = (int)ComplianceTestEnum.START_PD_MERGED;
                const int HIGHEST_KEEP_UNSUPPORTED_ENUM = (int)ComplianceTestEnum.STOP_PD_MERGED;
                const int LOWEST_C2_HW_ENUM_1 = (int)ComplianceTestEnum.START_CB;
                const int HIGHEST_C2_HW_ENUM_1 = (int)ComplianceTestEnum.STOP_CB;
                const int LOWEST_C2_HW_ENUM_2 = (int)ComplianceTestEnum.START_MFi;
                const int HIGHEST_C2_HW_ENUM_2 = (int)ComplianceTestEnum.STOP_MFi;
                const int LOWEST_C2_HW_ENUM_3 = (int)ComplianceTestEnum.START_BC_1_2;
                const int HIGHEST_C2_HW_ENUM_3 = (int)ComplianceTestEnum.STOP_BC_1_2;
                List<PDAppMode> mois = new List<PDAppMode>();

                // ValidateLicense runs once, before the host's mode is touched, so if it throws,
                // AppdModePD still holds the caller's value.
                ValidateLicense();

                // The caller's mode is saved because the loop overwrites the host-wide AppdModePD
                // for every mode it visits. It is written back after the loop.
                PDAppMode callerModePD = FWAppObj.FWHost.AppdModePD;

                // The < test stops before 19, so modes 1 through 18 are visited, eighteen in all.
                for (int moi = LowestMoi; moi < HighestMoi; moi++)
                {
                    // The mode is switched before GetProtocolTests runs, so any
                    // CheckIfTestCaseSupported call made during this iteration receives this mode
                    // as AppdModePD. Code outside the lock that reads AppdModePD meanwhile sees
                    // the temporary mode, not the caller's.
                    FWAppObj.FWHost.AppdModePD = (PDAppMode)moi;

                    if (mois.Count > 0 && !mois.Contains((PDAppMode)moi))
                    {
                        continue;
                    }

                    // The returned list is filtered in place by RemoveAt below, so the removals
                    // change that list object itself rather than a copy of it.
                    List<TestCaseDetails> testCaseDetails = GetProtocolTests();
                    // With the flag set, TestCaseList is pointed at the same list object before
                    // filtering, so it also loses every removed entry. After a completed loop it
                    // holds the list from the last mode handled, mode 18.
                    if (resetModuleHelperList == true)
                        TestCaseList = testCaseDetails;

                    // The bound rereads Count on every pass, so it shrinks as entries are removed.
                    // tStep is stepped back after each RemoveAt so the entry that slides into the
                    // freed index is examined next.
                    for (int tStep = 0; tStep < testCaseDetails.Count; tStep++)
                    {
                        // The enum is compared as an int against the START/STOP marker values
                        // taken into the constants above.
                        int testCaseEnumInt = (int)testCaseDetails[tStep].TestCaseEnum;
                        // Unsupported cases are dropped unless they are merged PD cases (strictly
                        // between START_PD_MERGED and STOP_PD_MERGED). Those are kept in the list
                        // even though IsSupported is false.
                        if (testCaseDetails[tStep].IsSupported == false)
                        {
                            // Both bounds are exclusive, so the markers themselves are removed
                            // when unsupported.
                            if ((testCaseEnumInt > LOWEST_KEEP_UNSUPPORTED_ENUM &&
                                 testCaseEnumInt < HIGHEST_KEEP_UNSUPPORTED_ENUM) == false)
                            {
                                // Example: for [U, S] with U unsupported and outside the merged
                                // range, index 0 is removed, tStep drops to -1, the loop increment
                                // brings it back to 0, and S is then checked at index 0.
                                testCaseDetails.RemoveAt(tStep); tStep--;
                            }
                        }
                        else if ((testCaseEnumInt > LOWEST_C2_HW_ENUM_1 && testCaseEnumInt < HIGHEST_C2_HW_ENUM_1) ||
                                 (testCaseEnumInt > LOWEST_C2_HW_ENUM_2 && testCaseEnumInt < HIGHEST_C2_HW_ENUM_2) ||
                                 (testCaseEnumInt > LOWEST_C2_HW_ENUM_3 && testCaseEnumInt < HIGHEST_C2_HW_ENUM_3))
                        {
                            // Supported cases in the three hardware-dependent ranges are removed
                            // only while the C2 hardware reports Connected. With any other status
                            // they stay. The ranges are exclusive at both ends: the CB, Custom OEM
                            // and BC 1.2 cases. The value returned by the property bag is cast
                            // directly, so a missing or differently typed value would throw here,
                            // and nothing in this method catches it.
                            if (((C2HWConnStatus)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C2HWConnStatus) == C2HWConnStatus.Connected))
                            {
                                // The connection status is read from the property bag again for
                                // each matching case, not once per call. A status change while the
                                // loop runs affects only the cases examined after it.
                                testCaseDetails.RemoveAt(tStep); tStep--;
                            }
                        }
                    }

                    // Dictionary.Add throws on a repeated key, so a mode already present keeps its
                    // first list and the list built in this iteration is discarded.
                    if (C2TestCaseList.Keys.Contains(FWAppObj.FWHost.AppdModePD))
                        continue;

                    // The dictionary stores a new List copied from the filtered one. Later changes
                    // to testCaseDetails or TestCaseList leave the stored list alone, though both
                    // still refer to the same TestCaseDetails objects.
                    C2TestCaseList.Add(FWAppObj.FWHost.AppdModePD, new List<TestCaseDetails>(testCaseDetails));
                }

                // The caller's mode is restored only after the loop ends. Until then AppdModePD
                // holds the last mode the loop set.
                FWAppObj.FWHost.AppdModePD = callerModePD;

                // The shared dictionary itself is returned, not a copy. A later call of either
                // public method clears and refills the object the caller holds.
                return C2TestCaseList;
            }
        }

        //Get Test CAse Details for PD3 test cases
        private static TestCaseDetails GetTestCaseDetails_PD3(ComplianceTestEnum testCaseEnum)
        {
            // Stays null unless the enum falls inside this builder's range. It is also what the
            // catch path returns when the failure happens before construction.
            TestCaseDetails testCaseDetails = null;
            try
            {
                // Both bounds are exclusive, so values 40 through 131 get details. Values 39 and
                // 132, and anything further out, return null without a log entry.
                const int LOWEST_PD3C1_ENUM_SAFTEY_START = 39;
                const int HIGHEST_PD3C1_ENUM_SAFTEY_START = 132;

                int testCaseEnumInt = (int)testCaseEnum;

                if (testCaseEnumInt > LOWEST_PD3C1_ENUM_SAFTEY_START && testCaseEnumInt < HIGHEST_PD3C1_ENUM_SAFTEY_START)
                {
                    // The display name feeds both the record's name and, through its first word,
                    // the group label below.
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                    string testCaseGroupDisplayName = "PD3XX";
                    // The label becomes the first space-separated word when the name has at least
                    // two words, so "ABC def" gives "ABC". A one-word or empty name splits into a
                    // single element and keeps "PD3XX". A null name throws on ToString, and the
                    // catch logs it.
                    string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                    if (testnameArray.Length > 1)
                        testCaseGroupDisplayName = testnameArray[0];
                    // The device flags and the group both come from GetSupDeviceListFromEnum_PD3.
                    // The group passed to the record is the TestGroup that lookup put on the
                    // device.
                    SupportedDevice testSupDevice = GetSupDeviceListFromEnum_PD3(testCaseEnum);
                    // The sixth constructor argument is false here, as it is for every
                    // TestCaseDetails built in this file.
                    testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, testSupDevice.TestGroup, testSupDevice, testCaseGroupDisplayName, false);
                    // The finished record is handed to the check with DUTType and the mode
                    // currently set on the host. When Get_All_C2Tests or Get_Selected_MOI_Lst is
                    // running, that is the mode of its current iteration.
                    CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                }
            }
            catch (Exception ex)
            {
                // If the support check throws, testCaseDetails already holds the constructed
                // record, so that record is returned after the error is logged. A failure before
                // construction leaves it null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }
        //Get Test Case Details for DP Alt Mode test cases
        private static TestCaseDetails GetTestCaseDetails_DpAltMode(ComplianceTestEnum testCaseEnum)
        {
            // Null is returned for in-range values with no matching case and for any failure
            // before a case constructs its record.
            TestCaseDetails testCaseDetails = null;
            try
            {
                const int LOWEST_DP_ALT_MODE_ENUM = (int)ComplianceTestEnum.START_DP;
                const int HIGHEST_DP_ALT_MODE_ENUM = (int)ComplianceTestEnum.STOP_DP;
                int testCaseEnumInt = (int)testCaseEnum;

                // Unlike the PD3 and CE builders, this range is inclusive at both ends, START_DP
                // through STOP_DP.
                if (testCaseEnumInt >= LOWEST_DP_ALT_MODE_ENUM && testCaseEnumInt <= HIGHEST_DP_ALT_MODE_ENUM)
                {
                    // The display name is fetched for every in-range value, before the switch
                    // decides whether that value has a case at all.
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);

                    // Each case creates its own SupportedDevice with all six flags true, so no two
                    // returned records share a device instance.
                    SupportedDevice suppDev;
                    // Only the enum members listed below get details. Any other value inside the
                    // DP range leaves testCaseDetails null, skips the support check, and returns
                    // null without a log entry.
                    switch (testCaseEnum)
                    {
                        // Unlike the other builders, the fifth argument here is a fixed literal
                        // label for each case rather than the first word of the display name. The
                        // group is always Test_DP_ALT_MODE_TEST.
                        case ComplianceTestEnum.Test_DP_DFP_CONFIGURE_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.1", false);
                            }
                            break;
                        // Cases are matched by enum value, so their order in the switch has no
                        // effect. Every label string in this switch is different from the others.
                        case ComplianceTestEnum.Test_DP_DFP_CONFIGURE_RES_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DFP_CONFIGURE_RES_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.5", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DFP_CONFIGURE_REC_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.6", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_MODELINE_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.7", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DFP_UNPLUG_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.8", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DFP_VDM_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.9", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_PARAM:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.1", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_RES_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.3", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_REC_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.4", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.5", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_FORCE_SELECT_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.6", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_ATTENTION_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.7", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.8", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_RES_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.9", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_REC_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.10", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.11", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_FORCE_SELECT_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.12", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_ATTENTION_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.13", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_UNPLUG_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.14", false);
                                // Here and in a few other cases the break sits inside the braces.
                                // It leaves the switch exactly as a break after the block would.
                                break;
                            }
                        case ComplianceTestEnum.Test_DP_VDM_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.15", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_PARAM_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.16", false);
                                break;
                            }
                        case ComplianceTestEnum.Test_DP_REQ_STATUS_UPDATE_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.17", false);
                                break;
                            }
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_PARAM_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.18", false);
                                break;
                            }
                        case ComplianceTestEnum.Test_DP_REQ_STATUS_UPDATE_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.19", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_PIN_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.20", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_PIN_STATUS_UPDATE_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.21", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_PIN_ATTENTION_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.22", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_UNPLUG_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.23", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_VDM_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.24", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_HPD_ASSERT_PORT_PARTNER_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.25", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_HPD_ASSERT_PORT_PARTNER_C_IRQ:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.26", false);
                            }
                            break;
                        // Labels are literal and do not follow the order of the cases. This one is
                        // TC.10.2.10, listed between the TC.10.3.26 and TC.10.3.27 cases.
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.2.10", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_HPD_ASSERT_PORT_PARTNER_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.27", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_STATUS_UPDATE_E_C_IRQ:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.28", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_ATTENTION_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.29", false);
                                break;
                            }
                        case ComplianceTestEnum.Test_DP_ATTENTION_E_C_IRQ:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.3.30", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.4.1", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_RES_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.4.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_RES_E_C_IRQ:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.4.3", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_REC_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.5.1", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_CONFIGURE_REC_E_C_IRQ:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.5.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_ENTER_MODE_PARAM_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.5.3", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_EXIT_MODE_PARAM_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.5.4", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_COMMON_PARAMS:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.6.1", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DISCOVER_IDENTITY_PARAM:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.6.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_SVID_SUPPORTED_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.7.1", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_SVID_SUPPORTED_E_C_IRQ:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.10.7.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DISPLAY_PORT_CAPABILITES_REQ_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.11.2.1", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DISPLAY_PORT_CAPABILITES_REQ_A:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.11.2.2", false);
                            }
                            break;
                        case ComplianceTestEnum.Test_DP_DISPLAY_PORT_CAPABILITES_REQ_E_C:
                            {
                                suppDev = new SupportedDevice(true, true, true, true, true, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_DP_ALT_MODE_TEST, suppDev, "TC.11.3", false);
                            }
                            break;
                    }

                    if (testCaseDetails != null)
                        CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                }
                else
                {
                    // Only values outside START_DP..STOP_DP reach this log. The message carries
                    // the text DeclaredName returns for the enum.
                    m_Host.WriteToDebugLogger(DebugModeType.Error, "Invalid DP Alt Mode Test Enum " + testCaseEnum.DeclaredName(), DebLogIdentifier.Module_ComplianceTest);
                }
            }
            catch (Exception ex)
            {
                // As in the other builders, an exception after a case has constructed its record
                // returns that record, while an earlier one returns null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetDpAltModeTestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }



        //BC_1_2
        /// <summary>
        /// Get Test Case Details for BC_1_2 tests
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_BC_1_2(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetails = null;
            try
            {
                // There is no range check, so any enum value passed in gets a BC 1.2 record. The
                // record gets this fixed flag set, third and sixth true, and the group
                // Test_BC_1_2_GROUP, which leaves it to the caller to send only suitable values.
                SupportedDevice testSupDevice = new SupportedDevice(false, false, true, false, false, true);
                string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                // The default "BC_1_2.X.X" stays when the display name has no second
                // space-separated word. Otherwise the first word replaces it.
                string testCaseGroupDisplayName = "BC_1_2.X.X";
                string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                if (testnameArray.Length > 1)
                    testCaseGroupDisplayName = testnameArray[0];
                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_BC_1_2_GROUP, testSupDevice, testCaseGroupDisplayName, false);
                // The support check receives DUTType and the current host mode, as in the other
                // builders.
                CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
            }
            catch (Exception ex)
            {
                // If CheckIfTestCaseSupported throws, the record built just before it is still
                // returned. If GetTestCaseDisplayName or the constructor throws, null is returned.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }
        //Get Test Case Details for QC4 tests
        /// <summary>
        /// Get Test Case Details for QC4 tests
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_QC4(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetails = null;
            try
            {
                // No range check here either. Every value gets flags second, fourth and sixth true
                // and the fixed group Test_PD3_INDUSTRY_FN, instead of a group looked up per enum.
                SupportedDevice testSupDevice = new SupportedDevice(false, true, false, true, false, true);
                string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                // Example: a one-word display name keeps "QC4.X.X", while "ABC def" gives "ABC".
                string testCaseGroupDisplayName = "QC4.X.X";
                string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                if (testnameArray.Length > 1)
                    testCaseGroupDisplayName = testnameArray[0];
                testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_PD3_INDUSTRY_FN, testSupDevice, testCaseGroupDisplayName, false);
                CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
            }
            catch (Exception ex)
            {
                // An exception from the support check returns the built record. An earlier one
                // returns null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }

        /// <summary>
        /// Get Test Case Details for USB4 test cases
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_TBT(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetails = null;
            try
            {
                // The outer range, START_TBT through the last TBT member, is inclusive. The
                // sink-only values 470 through 472 lie outside it.
                const int LOWEST_TBT_ENUM = (int)ComplianceTestEnum.START_TBT;
                // START_TBT itself passes the >= test and gets details. STOP_TBT fails the <= test
                // because the bound is one below it.
                const int HIGHEST_TBT_ENUM = (int)ComplianceTestEnum.STOP_TBT - 1;
                const int LOWEST_TBT_SNK_ONLY_ENUM = 470;
                const int HIGHEST_TBT_SNK_ONLY_ENUM = 472;
                SupportedDevice testSupDevice;

                int testCaseEnumInt = (int)testCaseEnum;
                // The display name and label are worked out before any range test.
                // GetTestCaseDisplayName therefore runs even for values that end with a null
                // result.
                string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                string testCaseGroupDisplayName = "TBTXX";
                string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                if (testnameArray.Length > 1)
                    testCaseGroupDisplayName = testnameArray[0];

                // Values in the TBT range get details. 470 to 472 would fall into the empty branch
                // and leave the result null.
                if (testCaseEnumInt >= LOWEST_TBT_ENUM && testCaseEnumInt <= HIGHEST_TBT_ENUM)
                {
                    //Check and exclude SNK ONLY Test Cases.
                    if (testCaseEnumInt >= LOWEST_TBT_SNK_ONLY_ENUM && testCaseEnumInt <= HIGHEST_TBT_SNK_ONLY_ENUM)
                    {
                        //Skip USB4 SNK ONLY Test Cases.
                        //do nothing.
                    }
                    else
                    {
                        // The flags are first false and the other five true. TestGroup is set on
                        // the device and then passed again as the group argument, so device and
                        // record both carry Test_TBT_GROUP.
                        testSupDevice = new SupportedDevice(false, true, true, true, true, true);
                        testSupDevice.TestGroup = TestGroup.Test_TBT_GROUP;
                        testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, testSupDevice.TestGroup, testSupDevice, testCaseGroupDisplayName, false);
                        CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                    }
                }
                else
                {
                    // This branch runs only for values outside the TBT range; 472 is outside it.
                    if (testCaseEnumInt == HIGHEST_TBT_SNK_ONLY_ENUM)
                    {
                        // Example: 471 inside the TBT range hits the empty branch above and
                        // returns null. 472 is built here only when it lies outside the range, and
                        // then with the same flags and group as the main branch.
                        testSupDevice = new SupportedDevice(false, true, true, true, true, true);
                        testSupDevice.TestGroup = TestGroup.Test_TBT_GROUP;
                        testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, testSupDevice.TestGroup, testSupDevice, testCaseGroupDisplayName, false);
                        CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                // A throw from the support check returns the built record, while a throw earlier,
                // including from GetTestCaseDisplayName, returns null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }

        /// <summary>
        /// Builds QC legacy records whose device flags and group are both taken from
        /// GetSupDeviceListFromEnum_C2_QC_Legacy rather than fixed in this method.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_QCL(ComplianceTestEnum testEnum)
        {
            //Get Test Case Details for QCL test cases

            TestCaseDetails testCaseDetails = null;
            try
            {
                // Inclusive range, the members between START_QCL and STOP_QCL; values outside it
                // return null without a log entry.
                const int LOWEST_QC_LEGACY_ENUM = (int)ComplianceTestEnum.START_QCL + 1;
                const int HIGHEST_QC_LEGACY_ENUM = (int)ComplianceTestEnum.STOP_QCL - 1;
                int testCaseEnumInt = (int)testEnum;

                if (testCaseEnumInt >= LOWEST_QC_LEGACY_ENUM && testCaseEnumInt <= HIGHEST_QC_LEGACY_ENUM)
                {
                    // The display name is fetched only after the range test passes, so
                    // out-of-range values make no lookup at all.
                    string testCaseDisplayName = GetTestCaseDisplayName(testEnum);
                    // Example: "ABC def" gives the label "ABC", while a one-word name keeps
                    // "QCL.X.X".
                    string testCaseGroupDisplayName = "QCL.X.X";
                    string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                    if (testnameArray.Length > 1)
                        testCaseGroupDisplayName = testnameArray[0];
                    // The group passed to the record is the TestGroup set on the device by the
                    // lookup.
                    SupportedDevice testSupDevice = GetSupDeviceListFromEnum_C2_QC_Legacy(testEnum);
                    testCaseDetails = new TestCaseDetails(testEnum, testCaseDisplayName, testSupDevice.TestGroup, testSupDevice, testCaseGroupDisplayName, false);
                    CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                }
            }
            catch (Exception ex)
            {
                // A throw from the lookup leaves the result null. A throw from the support check
                // returns the already built record.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2_QC_Legacy() : ", ex);
            }

            return testCaseDetails;
        }

        /// <summary>
        /// Get Test Case Details for SPT test cases
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_SPT(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetails = null;
            try
            {
                // Inclusive bounds cover 134 through 140, seven values. Any other value is logged
                // as invalid and returns null.
                const int LOWEST_SPT_ENUM = 134;
                const int HIGHEST_SPT_ENUM = 140;
                int testCaseEnumInt = (int)testCaseEnum;

                if (testCaseEnumInt >= LOWEST_SPT_ENUM && testCaseEnumInt <= HIGHEST_SPT_ENUM)
                {
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                    // The base flags are second, fourth and sixth true. A new instance is made per
                    // call, so changes to it below affect this record only.
                    SupportedDevice testSupDevice = new SupportedDevice(false, true, false, true, false, true);
                    // Only the lowest value, 134, additionally gets IsType_C_DRP and IsType_C_SRC
                    // set to true.
                    if (testCaseEnumInt == LOWEST_SPT_ENUM)
                    {
                        testSupDevice.IsType_C_DRP = true;
                        testSupDevice.IsType_C_SRC = true;
                    }

                    // The label stays "X.X" for a one-word or empty display name. Otherwise it is
                    // the first word.
                    string testCaseGroupDisplayName = "X.X";
                    string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                    if (testnameArray.Length > 1)
                        testCaseGroupDisplayName = testnameArray[0];

                    const int LAST_ENUM = HIGHEST_SPT_ENUM;

                    // The range check has already passed, so the loop meets the matching i. For
                    // example, 137 matches on the fourth pass, one record is built and checked,
                    // and break ends the loop.
                    for (int i = LOWEST_SPT_ENUM; i <= LAST_ENUM; i++)
                    {
                        if (testCaseEnumInt == i)
                        {
                            testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestGroup.Test_PD3_SPT_GROUP, testSupDevice, testCaseGroupDisplayName, false);
                            CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                            break;
                        }
                    }
                }
                else
                {
                    // The log message carries the text DeclaredName returns for the rejected enum.
                    m_Host.WriteToDebugLogger(DebugModeType.Error, "Invalid SPT Enum " + testCaseEnum.DeclaredName(), DebLogIdentifier.Module_ComplianceTest);
                }
            }
            catch (Exception ex)
            {
                // A failure after construction returns the record. One before returns null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSptTestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }

        //Get Test Case Details for CE test cases
        private static TestCaseDetails GetTestCaseDetails_CE(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetails = null;
            try
            {
                // Both bounds are exclusive, so values 4 through 37 get details. Values 3 and 38,
                // and anything further out, return null without a log entry.
                const int LOWEST_PD3C1_ENUM_VOLTAGE_RAMP_TIME_START = 3;
                const int HIGHEST_PD3C1_ENUM_VOLTAGE_RAMP_TIME_START = 38;

                int testCaseEnumInt = (int)testCaseEnum;

                if (testCaseEnumInt > LOWEST_PD3C1_ENUM_VOLTAGE_RAMP_TIME_START && testCaseEnumInt < HIGHEST_PD3C1_ENUM_VOLTAGE_RAMP_TIME_START)
                {
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                    // The default label "X.X.X" stays when the display name has no second word.
                    string testCaseGroupDisplayName = "X.X.X";
                    string[] testnameArray = testCaseDisplayName.ToString().Split(' ');
                    if (testnameArray.Length > 1)
                        testCaseGroupDisplayName = testnameArray[0];
                    // The device flags and the group come from GetSupDeviceListFromEnum_C1. The
                    // record's group is the TestGroup that lookup set.
                    SupportedDevice testSupDevice = GetSupDeviceListFromEnum_C1(testCaseEnum);
                    testCaseDetails = new TestCaseDetails(testCaseEnum, testCaseDisplayName, testSupDevice.TestGroup, testSupDevice, testCaseGroupDisplayName, false);
                    // The check gets the mode set on the host at this moment, as in the other
                    // builders.
                    CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                }
            }
            catch (Exception ex)
            {
                // As elsewhere, a throw from the support check returns the built record, and an
                // earlier throw returns null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }

            return testCaseDetails;
        }


        /// <summary>
        /// Get Selected MOIs List
        /// </summary>
        /// <returns>Dictionary list containing MOI as the key and a List of it's corresponding test cases</returns>
        public static Dictionary<PDAppMode, List<TestCaseDetails>> Get_Selected_MOI_Lst(List<PDAppMode> filterMOI_s)
        {
            // Locks the same dictionary object as Get_All_C2Tests, so neither method clears the
            // shared dictionary while the other is filling it.
            lock (C2TestCaseList)
            {
                C2TestCaseList.Clear();
                const int LowestMoi = 1;
                const int HighestMoi = 19;
                // A null filter turns filtering off and all modes 1 through 18 are built. A
                // non-null empty list skips every mode, and the method returns an empty
                // dictionary.
                bool bFilterMoi = true;

                if (filterMOI_s == null)
                    bFilterMoi = false;

                // ValidateLicense runs before the host's mode is changed, as in Get_All_C2Tests.
                ValidateLicense();

                // Saved so the host mode can be put back after the loop has overwritten it for
                // each visited mode.
                PDAppMode callerModePD = FWAppObj.FWHost.AppdModePD;

                for (int moi = LowestMoi; moi < HighestMoi; moi++)
                {
                    // The mode is set before the filter check; the caller's mode is put back
                    // after the loop.
                    FWAppObj.FWHost.AppdModePD = (PDAppMode)moi;

                    // Example: a filter holding only (PDAppMode)5 makes iterations 1 to 4 and 6 to
                    // 18 continue, so at most one key results.
                    if (bFilterMoi && !filterMOI_s.Contains(FWAppObj.FWHost.AppdModePD))
                    {
                        continue;
                    }

                    // The cases are fetched while this iteration's mode is set on the host.
                    List<TestCaseDetails> testCaseDetails = GetProtocolTests();

                    // Unlike Get_All_C2Tests, every unsupported case is removed here. There is no
                    // merged-PD exception and no check of the C2 hardware status, and TestCaseList
                    // is never assigned.
                    for (int tStep = 0; tStep < testCaseDetails.Count; tStep++)
                    {
                        if (testCaseDetails[tStep].IsSupported == false)
                        {
                            // Stepping tStep back makes the entry that moved into this index the
                            // next one examined.
                            testCaseDetails.RemoveAt(tStep); tStep--;
                        }
                    }

                    // Dictionary.Add would throw on a repeated key, so a mode already present
                    // keeps its first list.
                    if (C2TestCaseList.Keys.Contains(FWAppObj.FWHost.AppdModePD))
                        continue;

                    // A copy of the filtered list is stored, while its TestCaseDetails objects
                    // remain shared with the fetched list.
                    C2TestCaseList.Add(FWAppObj.FWHost.AppdModePD, new List<TestCaseDetails>(testCaseDetails));
                }

                // Restored only after the loop. Skipped iterations still set the host mode, so it
                // changes even for filtered-out modes.
                FWAppObj.FWHost.AppdModePD = callerModePD;

                // The shared dictionary is returned itself. The next call of either public method
                // clears and refills it under the caller.
                return C2TestCaseList;
            }
        }



    }
}
