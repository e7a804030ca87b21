/*
 * Builds the per-test metadata that the USB PD module uses to list and gate its compliance tests.
 * Each GetTestCaseDetails_ builder accepts only the ComplianceTestEnum values of its own family,
 * either a raw numeric range or the members between two marker members. For an accepted value it
 * takes the test id from the first word of the display name and asks a GetSupDeviceListFromEnum_
 * lookup for a SupportedDevice, which holds six flags and a TestGroup. It then builds a
 * TestCaseDetails and passes it to CheckIfTestCaseSupported together with the shared DUTType and
 * FWAppObj.FWHost.AppdModePD. Every method catches its own exceptions, logs them through m_Host
 * and returns what it has so far, so callers get null or a default object instead of an exception.
 */
using AppFrameWork;
using SelvaDex;
using System;
using TestCaseHelper;
using USB_PDModule.Properties;


namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        #region  Load Device Specific Info

        /// <summary>
        /// Builds the detail for a CB check without any range test, so whichever enum the caller
        /// passes is filed under TestGroup.CB_Checks. The method returns null only when an
        /// exception stops it before the constructor runs, for example when the display name is
        /// null.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_CB(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetail = null;
            try
            {
                // Every CB check is given all six SupportedDevice flags false, whatever member is
                // passed in.
                SupportedDevice units = new SupportedDevice(false, false, false, false, false, false);


                if ((int)testCaseEnum == (int)ComplianceTestEnum.DP_QC2_CB_C_BC_CustomtypeC_Device_EPRetry)
                    units = new SupportedDevice(false, false, false, false, false, false);

                // The display name supplies both the shown name and the id. If this returns null,
                // the ToString() call below throws NullReferenceException, which the catch logs,
                // and the method returns null.
                string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);

                // This fallback id stays when the display name has no space, e.g. "Retry" splits
                // into one element and tcId remains "CBC.X.X".
                string tcId = "CBC.X.X";

                // The name is split on single spaces and the first word is taken as the id:
                // "4.10.2 Check EPR" gives ["4.10.2", "Check", "EPR"], so tcId becomes "4.10.2". A
                // name with a leading space gives an empty first element and therefore an empty
                // id.
                string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                if (tcNameSplit.Length > 1)
                    tcId = tcNameSplit[0];

                // The group is fixed to CB_Checks here, whereas the other builders take the group
                // from the SupportedDevice returned by their lookup.
                testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, TestCaseHelper.TestGroup.CB_Checks, units, tcId);

                // Support is judged against the device-under-test type and the PD mode flag held
                // in shared static state. This overload receives only the detail object, and
                // nothing from the call is assigned back here.
                CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetail);

            }
            catch (Exception ex)
            {
                // The error is logged with this method's tag and execution falls through to the
                // return. The caller gets null if the failure came before the constructor, or the
                // already built detail if the support check threw.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetTestCaseDetails_CB() : ", ex);
            }
            return testCaseDetail;
        }
        
        /// <summary>
        /// Builds details for the deterministic family, which is accepted by raw enum value 143
        /// through 250 inclusive. Any other value returns null without logging: 142 and 251 give
        /// null, while 143 and 250 pass.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_DET(ComplianceTestEnum testCaseEnum)
        {
            //set the details
            TestCaseDetails testCaseDetail = null;
            try
            {
                SupportedDevice Supdevices;

                // The bounds are raw integers rather than enum members, so inserting or reordering
                // ComplianceTestEnum members shifts which tests fall inside. They have to match
                // the ranges inside GetSupDeviceListFromEnum_C2_Deterministic, which this builder
                // relies on for flags and group.
                int mMinTestEnumDetermnistic = 143;
                int mMaxTestEnumDetermnistic = 250;
                if ((int)testCaseEnum >= mMinTestEnumDetermnistic && (int)testCaseEnum <= mMaxTestEnumDetermnistic)
                {
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);
                    
                    // This default id is kept only when the display name contains no space.
                    string tcId = "X.X.X";
                    string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                    if (tcNameSplit.Length > 1)
                        tcId = tcNameSplit[0];

                    // The deterministic lookup starts from a new SupportedDevice and only ever
                    // replaces it with new instances, so it never returns null. A value it does
                    // not map still yields an object whose TestGroup can be read below.
                    Supdevices = GetSupDeviceListFromEnum_C2_Deterministic(testCaseEnum);

                    // The test group comes from the lookup result, so one builder can file
                    // deterministic tests under several groups.
                    testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, Supdevices.TestGroup, Supdevices, tcId);
                    
                    // This is the same three-argument support check the CB builder uses. It relies
                    // on DUTType and the PD mode flag being set before these builders run.
                    CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetail);
                }


            }
            catch (Exception ex)
            {
                // The error is logged and the method returns null, or the built detail if only the
                // support check failed.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }
            return testCaseDetail;
        }

        

        /// <summary>
        /// Builds details for the functional family and, unlike the other builders here, is public.
        /// Both comparisons are strict, so only 253 through 313 are accepted; 252 and 314
        /// themselves return null.
        /// </summary>
        public static TestCaseDetails GetTestCaseDetails_FTS(ComplianceTestEnum testCaseEnum)
        {
            //set the details
            TestCaseDetails testCaseDetail = null;
            try
            {
                SupportedDevice Supdevices;

                // These are raw integer bounds, so they move out of step with the enum if members
                // are added or removed below 314.
                int mMinTestEnumFunctional = 252;
                int mMaxTestEnumFunctional = 314;
                if ((int)testCaseEnum > mMinTestEnumFunctional && (int)testCaseEnum < mMaxTestEnumFunctional)
                {
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);


                    // This default id is kept only when the display name has no space in it.
                    string tcId = "X.X.X";
                    string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                    if (tcNameSplit.Length > 1)
                        tcId = tcNameSplit[0];

                    // If the functional lookup returned null, reading Supdevices.TestGroup on the
                    // next line would throw. The catch would then log it and return null.
                    Supdevices = GetSupDeviceListFromEnum_C2_Functional(testCaseEnum);

                    testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, Supdevices.TestGroup, Supdevices, tcId);

                    // The support check is the three-argument form, so any outcome it records is
                    // held inside testCaseDetail rather than assigned here.
                    CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetail);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }
            return testCaseDetail;
        }

        /// <summary>
        /// Builds details for the MFi family, taking its bounds from the START_MFi and STOP_MFi
        /// marker members instead of fixed numbers.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_MFi(ComplianceTestEnum testCaseEnum)
        {
            //set the details
            TestCaseDetails testCaseDetail = null;
            try
            {

                SupportedDevice Supdevices;

                // The range covers every member between START_MFi and STOP_MFi, inclusive.
                int mfiStartEnumnum = (int)ComplianceTestEnum.START_MFi + 1;
                int mfiEndEnumnum = (int)ComplianceTestEnum.STOP_MFi - 1;
                // The +1 and -1 keep both markers out: if START_MFi were 400 and STOP_MFi 410,
                // values 401 to 409 would pass, and 400 and 410 would return null. Members added
                // between the markers are picked up without editing these bounds.
                if ((int)testCaseEnum >= mfiStartEnumnum && (int)testCaseEnum <= mfiEndEnumnum)
                {
                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);


                    // This fallback id is used for MFi names that contain no space.
                    string tcId = "Custom.OEM.Test";
                    string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                    if (tcNameSplit.Length > 1)
                        tcId = tcNameSplit[0];

                    // The MFi lookup supplies both the flags and the group. If it returned null,
                    // the next line would throw into the catch and the method would return null.
                    Supdevices = GetSupDeviceListFromEnum_C2_MFi(testCaseEnum);

                    testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, Supdevices.TestGroup, Supdevices, tcId);

                    // This overload takes the supported-device flags separately, and its return
                    // value is stored in m_IsSupported. If it throws, the detail is still
                    // returned, with m_IsSupported left as the constructor set it.
                    testCaseDetail.m_IsSupported = CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD,
                        testCaseDetail.m_SupportedDevices, testCaseDetail);
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the method returns null or the detail built before the
                // failure.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetTestCaseDetails_MFi() : ", ex);
            }
            return testCaseDetail;
        }

        #region GetTestCaseDetails_PDMerged

        /// <summary>
        /// Builds details for the merged PD family. It is the only builder here that also records a
        /// beta flag and that tolerates a null result from its lookup.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_PDMerged(ComplianceTestEnum testCaseEnum)
        {
            //set the details
            TestCaseDetails testCaseDetail = null;
            SupportedDevice Supdevices;
            // Declared outside the try, so the value stays defined for the whole method even when
            // the range check fails.
            bool bBetaVersion = false;
            try
            {

                // The inclusive range covers every value between START_PD_MERGED and
                // STOP_PD_MERGED.
                int mfiStartEnumnum = (int)ComplianceTestEnum.START_PD_MERGED + 1;
                int mfiEndEnumnum = (int)ComplianceTestEnum.STOP_PD_MERGED - 1;

                // The bounds are derived from the START_PD_MERGED and STOP_PD_MERGED marker
                // members with +1 and -1, so both markers return null and every member strictly
                // between them passes.
                if ((int)testCaseEnum >= mfiStartEnumnum && (int)testCaseEnum <= mfiEndEnumnum)
                {

                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);

                    // This default id is kept only when the display name has no space.
                    string tcId = "X.X.X";
                    string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                    if (tcNameSplit.Length > 1)
                        tcId = tcNameSplit[0];

                    bBetaVersion = false;

                    // The value from IsTestCaseBetaVersion goes in as the sixth constructor
                    // argument; no other builder in this file passes one.
                    bBetaVersion = IsTestCaseBetaVersion(testCaseEnum);

                    Supdevices = GetSupDeviceListFromEnum_C2_PD_Merged(testCaseEnum);
                    // A null lookup result means no detail is built and the method returns null
                    // without logging, which is a quieter outcome than the exception path.
                    if (Supdevices != null)
                    {
                        testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, Supdevices.TestGroup, Supdevices, tcId, bBetaVersion);

                        // The three-argument support check runs only when a detail was actually
                        // built.
                        CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetail);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the method returns whatever testCaseDetail holds at
                // that point.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetQc4TestCaseDetails() : ", ex);
            }
            return testCaseDetail;
        }

        /// <summary>
        /// Builds details for the QC3Plus family, whose bounds come from the START_QC3Plus and
        /// STOP_QC3Plus marker members.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_QC3Plus(ComplianceTestEnum testCaseEnum)
        {
            //set the details
            TestCaseDetails testCaseDetail = null;
            try
            {
                SupportedDevice Supdevices;

                // This inclusive range covers every member between START_QC3Plus and STOP_QC3Plus.
                int mQc3PlusStartEnumnum = (int)ComplianceTestEnum.START_QC3Plus + 1;
                int mQc3PlusEndEnumnum = (int)ComplianceTestEnum.STOP_QC3Plus - 1;
                // The +1 and -1 exclude both marker members, so only values strictly between them
                // produce a detail; everything else returns null.
                if ((int)testCaseEnum >= mQc3PlusStartEnumnum && (int)testCaseEnum <= mQc3PlusEndEnumnum)
                {


                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);


                    // This fallback id is used when the QC3Plus display name has no space.
                    string tcId = "QC3Plus.Test";
                    string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                    if (tcNameSplit.Length > 1)
                        tcId = tcNameSplit[0];

                    // The QC3Plus lookup provides the flags and group. A null result would make
                    // the next line throw into the catch, so the method would return null.
                    Supdevices = GetSupDeviceListFromEnum_C2_Qc3Plus(testCaseEnum);

                    testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, Supdevices.TestGroup, Supdevices, tcId);

                    // The four-argument support check is used here, and its result is stored in
                    // m_IsSupported, as in the MFi and IES builders.
                    testCaseDetail.m_IsSupported = CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD,
                        testCaseDetail.m_SupportedDevices, testCaseDetail);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetTestCaseDetails_MFi() : ", ex);
            }
            return testCaseDetail;
        }

        /// <summary>
        /// Builds details for the IEC family. Its bounds are two real test members rather than
        /// markers, so both end members are included.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_IES(ComplianceTestEnum testCaseEnum)
        {
            //set the details
            TestCaseDetails testCaseDetail = null;
            try
            {
                SupportedDevice Supdevices;

                int mIesStartEnumnum = (int)ComplianceTestEnum.USB_PD_4p0_IEC_SourcePdo_Validation;
                int mIesEndEnumnum = (int)ComplianceTestEnum.USB_PD_4p0_IEC_Epr_AvsDiscoveryTest_Sink;
                // A member added after USB_PD_4p0_IEC_Epr_AvsDiscoveryTest_Sink falls outside the
                // range unless the end bound is moved to it.
                if ((int)testCaseEnum >= mIesStartEnumnum && (int)testCaseEnum <= mIesEndEnumnum)
                {

                    string testCaseDisplayName = GetTestCaseDisplayName(testCaseEnum);


                    // This default id is kept only when the IEC display name has no space.
                    string tcId = "IEC.Test";
                    string[] tcNameSplit = testCaseDisplayName.ToString().Split(' ');
                    if (tcNameSplit.Length > 1)
                        tcId = tcNameSplit[0];

                    // This lookup is named GetSupportedDeviceListFromEnum_C2_IES, unlike the
                    // GetSupDevice naming of the others. It supplies the flags and group the same
                    // way.
                    Supdevices = GetSupportedDeviceListFromEnum_C2_IES(testCaseEnum);

                    testCaseDetail = new TestCaseDetails(testCaseEnum, testCaseDisplayName, Supdevices.TestGroup, Supdevices, tcId);

                    // The result of the four-argument support check is written to m_IsSupported.
                    // If the call throws, the detail is returned with that field unchanged.
                    testCaseDetail.m_IsSupported = CheckIfTestCaseSupported(DUTType, FWAppObj.FWHost.AppdModePD,
                        testCaseDetail.m_SupportedDevices, testCaseDetail);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetTestCaseDetails_MFi() : ", ex);
            }
            return testCaseDetail;
        }

        #endregion

        /// <summary>
        /// Maps PD3 test enums to flags and group through a run of independent if blocks rather
        /// than an else-if chain, so if a value matched several blocks the last one checked would
        /// win. A value that matches nothing returns the parameterless SupportedDevice created
        /// first.
        /// </summary>
        public static SupportedDevice GetSupDeviceListFromEnum_PD3(ComplianceTestEnum testEnum)
        {
            SupportedDevice SD = new SupportedDevice();
            try
            {
                int mEnumNum = (int)testEnum;
                // Every call resets the shared static IsPD3FrSwapBoardConnected to false before
                // any lookup, whatever enum is passed. Code that reads the flag after calling this
                // method sees false.
                IsPD3FrSwapBoardConnected = false;
                
                int mPD3PSStartEnumnum = 40;
                int mPD3PSEndEnumnum = 41;
                // Raw values 40 and 41 get power-sinking flags, with every flag set except the
                // first.
                if (mEnumNum >= mPD3PSStartEnumnum && mEnumNum <= mPD3PSEndEnumnum)
                {
                    var Testidx = (mEnumNum - mPD3PSStartEnumnum) + 1;
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.PD3_PowerSinking;
                }

                // The swap-testing member is matched by name and gets all six flags true, under
                // the same PD3_PowerSinking group.
                if (mEnumNum == (int)ComplianceTestEnum.USBPD_3_0_PowerDelivery_SwapTesting_42)
                {
                    SD = new SupportedDevice(true, true, true, true, true, true);
                    SD.TestGroup = TestGroup.PD3_PowerSinking;
                }

                int mPD3FRSwapStartEnumnum = 43;
                int mPD3FRSwapEndEnumnum = 78;
                // The FR swap range runs from 43 to 78 inclusive and sets only the second, fourth
                // and sixth flags.
                if (mEnumNum >= mPD3FRSwapStartEnumnum && mEnumNum <= mPD3FRSwapEndEnumnum)
                {
                    var Testidx = (mEnumNum - mPD3FRSwapStartEnumnum) + 1;
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.PD3_FRSwap;
                }

                int mPD3ApmStartEnumnum = 79;
                int mPD3ApmEndEnumnum = 97;
                // The APM range runs from 79 to 97 inclusive and sets the third, fifth and sixth
                // flags.
                if (mEnumNum >= mPD3ApmStartEnumnum && mEnumNum <= mPD3ApmEndEnumnum)
                {
                    var Testidx = (mEnumNum - mPD3ApmStartEnumnum) + 1;
                    SD = new SupportedDevice(false, false, true, false, true, true);
                    SD.TestGroup = TestGroup.PD3_APMHandling;
                }

                int mPD3PPSStartEnumnum = 98;
                int mPD3PPSEndEnumnum = 105;
                // The PPS range runs from 98 to 105 and sets only the first flag.
                if (mEnumNum >= mPD3PPSStartEnumnum && mEnumNum <= mPD3PPSEndEnumnum)
                {

                    var Testidx = (mEnumNum - mPD3PPSStartEnumnum) + 1;
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.PD3_PPSBasic;
                }

                int mPD3VDMAssStartEnumnum = 108;
                int mPD3VDMAssEndEnumnum = 112;
                // VDM association (108 to 112) and DisplayPort modes (113 to 118) share one flag
                // pattern, the second, fourth and sixth, but are filed under different groups.
                if (mEnumNum >= mPD3VDMAssStartEnumnum && mEnumNum <= mPD3VDMAssEndEnumnum)
                {
                    var Testidx = (mEnumNum - mPD3VDMAssStartEnumnum) + 1;
                    SD = new SupportedDevice(false, false, false, true, false, true);
                    SD.TestGroup = TestGroup.PD3_VdmAssociation;
                }

                int mPD3DispModesStartEnumnum = 113;
                int mPD3DispModesEndEnumnum = 118;
                if (mEnumNum >= mPD3DispModesStartEnumnum && mEnumNum <= mPD3DispModesEndEnumnum)
                {
                    var Testidx = (mEnumNum - mPD3DispModesStartEnumnum) + 1;
                    SD = new SupportedDevice(false, false, false, true, false, true);
                    SD.TestGroup = TestGroup.PD3_DisplayportModes;
                }

                // This single named member is matched by name and gets the fifth and sixth flags
                // under PD3_VuspSrcDetection.
                if (mEnumNum == (int)ComplianceTestEnum.Prot_BC12_14_24SrcHostDP)
                {
                    SD = new SupportedDevice(false, false, false, false, true, true);
                    SD.TestGroup = TestGroup.PD3_VuspSrcDetection;
                }

                // The source and sink power-event members share the PD3_PowerSourcing group but
                // differ in flags. The source member gets all six; the sink member gets only the
                // third, fifth and sixth.
                if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_PowerEvent_Source_106)
                {
                    SD = new SupportedDevice(true, true, true, true, true, true);
                    SD.TestGroup = TestGroup.PD3_PowerSourcing;
                }
                if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_PowerEvent_Sink_107)
                {
                    SD = new SupportedDevice(false, false, true, false, true, true);
                    SD.TestGroup = TestGroup.PD3_PowerSourcing;
                }


                int mPD3BistShareModeStartEnumnum = 120;
                int mPD3BistShareModeEndEnumnum = 131;
                // The range check guards the whole chain below, so each named branch applies only
                // when that member's value is between 120 and 131. A value in range that matches
                // no name keeps the SupportedDevice set earlier in the method.
                if (mEnumNum >= mPD3BistShareModeStartEnumnum && mEnumNum <= mPD3BistShareModeEndEnumnum)
                {

                    // Example: the member for value 120 gets the second, fourth and sixth flags
                    // under PD3_BistShareTest.
                    if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_120)
                    {
                        SD = new SupportedDevice(false, true, false, true, false, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_121)
                    {
                        SD = new SupportedDevice(false, false, true, false, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_122)
                    {
                        // The members for 122, 123, 124 and 126 all get every flag set.
                        SD = new SupportedDevice(true, true, true, true, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_123)
                    {
                        SD = new SupportedDevice(true, true, true, true, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_124)
                    {
                        SD = new SupportedDevice(true, true, true, true, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_125)
                    {
                        SD = new SupportedDevice(false, true, true, true, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_126)
                    {
                        SD = new SupportedDevice(true, true, true, true, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_127)
                    {
                        SD = new SupportedDevice(false, false, true, true, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_128)
                    {
                        SD = new SupportedDevice(false, true, false, true, false, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_129)
                    {
                        SD = new SupportedDevice(false, true, false, true, false, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_130)
                    {
                        SD = new SupportedDevice(false, false, true, false, true, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD3_0_BIST_Test_Data_Mode_131)
                    {
                        SD = new SupportedDevice(false, true, false, true, false, true);
                        SD.TestGroup = TestGroup.PD3_BistShareTest;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.GoodCRC_Response_Chip_BIST_Eye_CM2_Fixture)
                    {
                        // The two GoodCRC carrier-mode-2 branches are reached only if those
                        // members' values fall between 120 and 131. GetSupDeviceListFromEnum_C1
                        // maps the same two members by name without any range condition.
                        SD = new SupportedDevice(true, false, false, false, false, false);
                        SD.TestGroup = TestGroup.PD3_BistCarriermode2;
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.GoodCRC_Response_Chip_BIST_Eye_CM2_Fixture_Prime)
                    {
                        SD = new SupportedDevice(true, false, false, false, false, false);
                        SD.TestGroup = TestGroup.PD3_BistCarriermode2;
                    }

                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the method returns the SupportedDevice assigned so far,
                // which is never null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2() : ", ex);
            }
            return SD;
        }
        /// <summary>
        /// Maps first-group tests by exact member comparison, so the result does not depend on the
        /// enum's numbering. The first test stands alone; the rest form one else-if chain starting
        /// at NACK, so at most one branch of that chain assigns.
        /// </summary>
        public static SupportedDevice GetSupDeviceListFromEnum_C1(ComplianceTestEnum testEnum)
        {
            SupportedDevice SD = new SupportedDevice();
            try
            {
                // The GoodCRC member matches here and then passes through the following chain
                // without matching again, so its cable-plug mapping stays.
                if (testEnum == ComplianceTestEnum.USB_PD_5p3_1_GoodCRC)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.CablePlug;
                }
                if (testEnum == ComplianceTestEnum.USB_PD_5p3_2_NACK)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.CablePlug;
                }
                else if (testEnum == ComplianceTestEnum.Tx_Modulation_No_Ground_Shift)
                {
                    // The Tx modulation, outside-interframe and rise/fall-time tests all set only
                    // the first flag and differ only in group.
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Tx;
                }
                else if (testEnum == ComplianceTestEnum.Tx_Modulation_With_Ground_Shift)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Tx;
                }
                else if (testEnum == ComplianceTestEnum.Tx_Outside_Interframe_SOP)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Tx_Outside_Interframe;
                }
                else if (testEnum == ComplianceTestEnum.Tx_Outside_Interframe_SOP_Prime)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Tx_Outside_Interframe;
                }
                else if (testEnum == ComplianceTestEnum.Tx_Rise_Fall_Time)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Tx_Rise_Fall_Time;
                }
                else if (testEnum == ComplianceTestEnum.GoodCRC_Response_Chip_BIST_Eye_CM2_Fixture)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.PD3_BistCarriermode2;
                }
                else if (testEnum == ComplianceTestEnum.GoodCRC_Response_Chip_BIST_Eye_CM2_Fixture_Prime)
                {
                    SD = new SupportedDevice(true, false, false, false, false, false);
                    SD.TestGroup = TestGroup.PD3_BistCarriermode2;
                }
                else if (testEnum == ComplianceTestEnum.SrcCap_CRC_Preceeded_With_Soft_Reset_Announcement)
                {
                    // The eye-diagram and chunking tests set every flag except the first.
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.Tx_Eye_Diagram;
                }
                else if (testEnum == ComplianceTestEnum.Goodcrc_Header_CRC_Preceeded_with_soft_reset__SOP_Prime)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.Tx_Eye_Diagram;
                }
                else if (testEnum == ComplianceTestEnum.Extended_Message_Chunking_With_Ignore_Response)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.Tx_Reset_Tests;
                }
                else if (testEnum == ComplianceTestEnum.Extended_Message_Chunking)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.Tx_Reset_Tests;
                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p2_Discover_SVID_Cable_Discovery_IDHeader_Activitytimeout)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.SOP_Response;
                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p2_Discover_SVID_Cable_Discovery_Cable_Softreset)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.SOP_Response;
                }
                else if (testEnum == ComplianceTestEnum.Message_ID)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Message_to_Source_SOP_Prime)
                {
                    // The SOP Prime source and sink message tests set the second, fourth and sixth
                    // flags under the message-ID group.
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Message_to_Sink_SOP_Prime)
                {
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.After_Hub_Reset_New_PD_Message_SOP_Prime)
                {
                    // The hub-reset SOP Prime and SOP Double Prime tests set only the fifth and
                    // sixth flags.
                    SD = new SupportedDevice(false, false, false, false, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.After_Hub_Reset_New_PD_Message_SOP_Double_Prime)
                {
                    SD = new SupportedDevice(false, false, false, false, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;

                }
                else if (testEnum == ComplianceTestEnum.Reset_Cable_Message_ID)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Reset_Cable_Message_ID_After_Emarker_Communication)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Cable_Identify_Procedure_Variable1_Discover_Cable_Icount_1)
                {
                    // The two Icount cable-discovery members that end in Discover_Cable set the
                    // third, fifth and sixth flags. The Prime-response Icount members set all
                    // flags except the first.
                    SD = new SupportedDevice(false, false, true, false, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Cable_Identify_Procedure_Variable1_Discover_Prime_Cable_Response_Icount_1)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p2_Discover_IDCable_2NumberofVDOs)
                {
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Cable_Identify_Procedure_Variable1_Discover_Prime_Cable_Response_Icount_3)
                {
                    SD = new SupportedDevice(false, true, true, true, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Multiple_Message_ID)
                {
                    SD = new SupportedDevice(false, true, false, true, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.Cable_Identify_Procedure_Variable1_Discover_Cable_Icount_3)
                {
                    SD = new SupportedDevice(false, false, true, false, true, true);
                    SD.TestGroup = TestGroup.USB_PD_Message_ID_Count;
                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p2_IdHeader_discoveryProcedure_Prime_Cable_Response)
                {
                    // The e-marker discovery tests use several flag patterns within one group, so
                    // the group alone does not determine the flags.
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.Emarker_Discovery;
                }
                else if (testEnum == ComplianceTestEnum.Opcode_Nak_Response_for_Search_or_Enter_Exit_MODE_in_Alternate_Mode)
                {
                    SD = new SupportedDevice(false, false, false, false, true, true);
                    SD.TestGroup = TestGroup.Emarker_Discovery;
                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p2_IdHeader_discoveryProcedure)
                {
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.Emarker_Discovery;
                }
                else if (testEnum == ComplianceTestEnum.Svid_Nak_Response_for_Search_or_Enter_Exit_MODE_in_Alternate_Mode)
                {
                    SD = new SupportedDevice(false, false, false, false, true, true);
                    SD.TestGroup = TestGroup.Emarker_Discovery;
                }
                else if (testEnum == ComplianceTestEnum.Cable_Identify_Procedure_Variable1_After_Hard_Reset)
                {
                    SD = new SupportedDevice(false, false, true, false, true, true);
                    SD.TestGroup = TestGroup.Emarker_Discovery;
                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p2_CableIDHwareReset)
                {
                    SD = new SupportedDevice(false, false, false, true, false, true);
                    SD.TestGroup = TestGroup.Emarker_Discovery;
                }
                else if (testEnum == ComplianceTestEnum.Explicit_Contract)
                {
                    // Explicit_Contract and the auto VCONN discharge test get all six flags false
                    // but still receive the Power_Delivery_Exit_From_Safe0V group.
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Power_Delivery_Exit_From_Safe0V;

                }
                else if (testEnum == ComplianceTestEnum.USB_PD_7p1_Auto_Vconn_Discharge_2)
                {
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Power_Delivery_Exit_From_Safe0V;

                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the method returns whatever SD holds, which is never
                // null.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum() : ", ex);
            }
            return SD;
        }

        /// <summary>
        /// Maps deterministic tests by first checking five cable message-ID members by name and
        /// then a series of disjoint raw ranges from 148 to 248. The ranges do not overlap, so
        /// their order does not matter among themselves. Values accepted by GetTestCaseDetails_DET
        /// that fall in no range and match no name keep the initial SupportedDevice.
        /// </summary>
        public static SupportedDevice GetSupDeviceListFromEnum_C2_Deterministic(ComplianceTestEnum testEnum)
        {
            SupportedDevice SD = new SupportedDevice();
            try
            {
                int mEnumNum = (int)testEnum;

                // The five cable message-ID members all get every flag false and the same group. A
                // later range block would replace this result only if one of these members' values
                // lay inside that range.
                if (mEnumNum == (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected)
                {
                    var Testidx = (mEnumNum - (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected) + 1;
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Deterministic_Message_Validity_CABLE_Verify_Message_ID;
                }
                if (mEnumNum == (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_after_hard_reset)
                {
                    var Testidx = (mEnumNum - (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected) + 1;
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Deterministic_Message_Validity_CABLE_Verify_Message_ID;
                }
                if (mEnumNum == (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_Icount_Same_after_Hard_Reset)
                {
                    var Testidx = (mEnumNum - (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected) + 1;
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Deterministic_Message_Validity_CABLE_Verify_Message_ID;
                }
                if (mEnumNum == (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_Icount_Same_No_PD_Transmission)
                {
                    var Testidx = (mEnumNum - (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected) + 1;
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Deterministic_Message_Validity_CABLE_Verify_Message_ID;
                }
                if (mEnumNum == (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_Icount_Same_Hard_Reset)
                {
                    var Testidx = (mEnumNum - (int)ComplianceTestEnum.Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected) + 1;
                    SD = new SupportedDevice(false, false, false, false, false, false);
                    SD.TestGroup = TestGroup.Deterministic_Message_Validity_CABLE_Verify_Message_ID;
                }



                int mDeterministicDataRoleSwitchStartEnumnum = 228;
                int mDeterministicDataRoleSwitchEndEnumnum = 248;
                // The data-role-switch range runs from 228 to 248 and sets all six flags. It is
                // checked before the lower ranges, which makes no difference because the ranges
                // are disjoint.
                if (mEnumNum >= mDeterministicDataRoleSwitchStartEnumnum && mEnumNum <= mDeterministicDataRoleSwitchEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicDataRoleSwitchStartEnumnum) + 1;
                    SD = new SupportedDevice(true, true, true, true, true, true);
                    SD.TestGroup = TestGroup.Deterministic_DataRoleSwitch;
                }

                int mDtmCableLossStartEnumnum = 148;
                int mDtmCableLossEndEnumnum = 153;
                // The cable-loss range runs from 148 to 153. Inside it, the 5A short-circuit
                // member gets only the third, fifth and sixth flags, and the rest of the range
                // gets every flag except the first.
                if (mEnumNum >= mDtmCableLossStartEnumnum && mEnumNum <= mDtmCableLossEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDtmCableLossStartEnumnum) + 1;

                    if (mEnumNum == (int)ComplianceTestEnum.DTM_3_3_1_Cable_Loss_Short_Circuit_Current_Limit_5A_200uS_Pass)
                        SD = new SupportedDevice(false, false, true, false, true, true);
                    else
                        SD = new SupportedDevice(false, true, true, true, true, true);

                    SD.TestGroup = TestGroup.Deterministic_DtmCableLoss;
                }

                int mDeterministicVCONNSwapStartEnumnum = 154;
                int mDeterministicVCONNSwapEndEnumnum = 169;
                if (mEnumNum >= mDeterministicVCONNSwapStartEnumnum && mEnumNum <= mDeterministicVCONNSwapEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicVCONNSwapStartEnumnum) + 1;
                    // The VCONN swap range runs from 154 to 169 and sets the second, fourth and
                    // sixth flags.
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.Deterministic_VCONNSwap;
                }

                int mDeterministicPRCbl4p3StartEnumnum = 170;
                int mDeterministicPRCbl4p3EndEnumnum = 181;
                // Range 170 to 181: the not-supported Sink Cap Extended member gets all flags
                // false, and the others get the third, fifth and sixth.
                if (mEnumNum >= mDeterministicPRCbl4p3StartEnumnum && mEnumNum <= mDeterministicPRCbl4p3EndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicPRCbl4p3StartEnumnum) + 1;

                    if (mEnumNum == (int)ComplianceTestEnum.USB_PD_4p3_3_4_Cable_Plug_Get_Sink_Cap_Extended_Support_Not_Supported)
                        SD = new SupportedDevice(false, false, false, false, false, false);
                    else
                        SD = new SupportedDevice(false, false, true, false, true, true);

                    SD.TestGroup = TestGroup.Deterministic_PrCbl4p3;
                }

                int mDeterministicPSRCbl4p4StartEnumnum = 182;
                int mDeterministicPSRCbl4p4EndEnumnum = 188;
                if (mEnumNum >= mDeterministicPSRCbl4p4StartEnumnum && mEnumNum <= mDeterministicPSRCbl4p4EndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicPSRCbl4p4StartEnumnum) + 1;


                    // Range 182 to 188: the two not-supported Source Cap Extended members get all
                    // flags false, and the rest get only the fourth and sixth.
                    if (mEnumNum == (int)ComplianceTestEnum.USB_PD_4p4_3_Cable_Plug_Get_Source_Cap_Extended_Support_Not_Supported ||
                        mEnumNum == (int)ComplianceTestEnum.USB_PD_4p4_4_Cable_Plug_Get_Source_Cap_Extended_Not_Supported)
                        SD = new SupportedDevice(false, false, false, false, false, false);
                    else
                        SD = new SupportedDevice(false, false, false, true, false, true);

                    SD.TestGroup = TestGroup.Deterministic_PsRCbl4p4;
                }

                int mDeterministicSinkStandbyStartEnumnum = 189;
                int mDeterministicSinkStandbyEndEnumnum = 193;
                if (mEnumNum >= mDeterministicSinkStandbyStartEnumnum && mEnumNum <= mDeterministicSinkStandbyEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicSinkStandbyStartEnumnum) + 1;
                    // The sink-standby range runs from 189 to 193 and sets only the fifth and
                    // sixth flags.
                    SD = new SupportedDevice(false, false, false, false, true, true);
                    SD.TestGroup = TestGroup.Deterministic_SinkStandby;
                }


                int mDeterministicDataResetStartEnumnum = 194;
                int mDeterministicDataResetEndEnumnum = 212;
                if (mEnumNum >= mDeterministicDataResetStartEnumnum && mEnumNum <= mDeterministicDataResetEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicDataResetStartEnumnum) + 1;
                    // In the data-reset range (194 to 212), the sink test member numbered 19 drops
                    // the first flag. All other values get the first, third, fifth and sixth.
                    if (mEnumNum == (int)ComplianceTestEnum.USB_PD_3p6_Data_Reset_InSink_Tests_on_uut_19)
                        SD = new SupportedDevice(false, false, true, false, true, true);
                    else
                        SD = new SupportedDevice(true, false, true, false, true, true);
                    SD.TestGroup = TestGroup.Deterministic_DataReset;
                }

                int mDeterministicCableRstStartEnumnum = 213;
                int mDeterministicCableRstEndEnumnum = 216;
                if (mEnumNum >= mDeterministicCableRstStartEnumnum && mEnumNum <= mDeterministicCableRstEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicCableRstStartEnumnum) + 1;
                    // The cable-reset range runs from 213 to 216 and sets the second, fourth and
                    // sixth flags.
                    SD = new SupportedDevice(false, true, false, true, false, true);
                    SD.TestGroup = TestGroup.Deterministic_CableRst;
                }


                int mDeterministicUSB4AudReqStartEnumnum = 217;
                int mDeterministicUSB4AudReqEndEnumnum = 226;
                // The audio range runs from 217 to 226. A value in range that matches none of the
                // named members below keeps the SupportedDevice from earlier in the method, but
                // its TestGroup is still overwritten, because the group assignment after the chain
                // runs for every value in range.
                if (mEnumNum >= mDeterministicUSB4AudReqStartEnumnum && mEnumNum <= mDeterministicUSB4AudReqEndEnumnum)
                {
                    var Testidx = (mEnumNum - mDeterministicUSB4AudReqStartEnumnum) + 1;

                    if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_111_Audio_Request_Parameter_Test_w_PD__DRP_USB20DRP_Analog_Headphone_Isolated_Port_Debug_Accessory)
                    {
                        SD = new SupportedDevice(true, false, true, false, true, true);
                    }

                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_117_Audio_Request_Parameter_Test_w_Hub_Run_Time_Protocol_Change__DFP__DRP_USB20_and_USB_DRD_Embedded_Audio_Adapter)
                    {
                        SD = new SupportedDevice(true, false, true, false, true, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_130_Audio_Request_Parameter_Test_w_Hub_Run_Time_Source_Cap_Change_DFP)
                    {
                        SD = new SupportedDevice(true, false, true, false, true, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_150_Audio_Request_Parameter_Test_w_Runtime_Sink_Cap_change_UFP_USB2_1_Analog_Headphone_Device)
                    {
                        SD = new SupportedDevice(true, true, true, true, true, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_154_Audio_Request_Parameter_Test_w_Run_time_Sink_Cap_change_UFP_Isolated_Port_USB_2_0_Analog_Headphone_Device)
                    {
                        SD = new SupportedDevice(false, true, false, true, false, true);
                    }

                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_137_DRP_Audio_Request_Parameter_Test_w_Run_time_Source_Cap_change_DRP_Isolated_Port_USB2_0_and_USB_DRD_Dual_Role_Audio_App)
                    {
                        SD = new SupportedDevice(false, false, true, false, true, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_133_DRP_Audio_Request_Parameter_Test_w_Runtime_Sink_Cap_change__DRP_USB20DRP_Dual_Role_Audio_App)
                    {
                        // Several audio members set only the sixth flag, the narrowest pattern in
                        // this method apart from the all-false cases.
                        SD = new SupportedDevice(false, false, false, false, false, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_175_Isolated_Port_Audio_Accessory_Audio_Set_state_Command_Test_With_PD)
                    {
                        SD = new SupportedDevice(false, false, false, false, false, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_200_Isolated_Port_Audio_Accessory_Audio_Get_state_Command_Test_With_PD)
                    {
                        SD = new SupportedDevice(false, false, false, false, false, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_209_100_Prohibited_sequence_Test_With_PD_UFP_USB2_0_Analog_Headphone_Isolated_Port_Device)
                    {
                        SD = new SupportedDevice(false, false, false, false, false, true);
                    }
                    else if (mEnumNum == (int)ComplianceTestEnum.USB_PD_USB_4_Audio_212_Audio_Request_Parameter_Test_w_PD_UFP_USB2p0_Analog_Headphone_Device_Multi_Role_Port_Isolated_Port)
                    {
                        SD = new SupportedDevice(true, false, true, false, true, true);
                    }
                    // This runs for every value in the audio range, whether or not a named branch
                    // replaced SD.
                    SD.TestGroup = TestGroup.Deterministic_USB4AudReq;
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the method returns whatever SD holds, which is never
                // null because it starts as a new instance.
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetSupDeviceListFromEnum_C2() : ", ex);
            }
            return SD;
        }

        #endregion


    }
}
