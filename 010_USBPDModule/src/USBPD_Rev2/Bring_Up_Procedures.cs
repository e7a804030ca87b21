/*
 * Picks, per USB Power Delivery compliance test, the bring-up procedure that takes the tester and
 * the device under test to a contract, builds the tester firmware messages for it, and checks
 * captured traffic against the expected bring-up. Before a run,
 * GetDesiredBringUpProcedure_Configuration stores a procedure and a tester power role, which
 * GenerateBU_Pakets, SetTester_Source_Sink_CapabilitiesPDO and ConfigureTesterBehaviour turn into
 * FwMsgCfg lists. After capture, ValidateBringUpProcedure selects a procedure again and dispatches
 * to a Validate_BU_n method that walks each supported PD mode's atomic message sequences. The
 * builders share the controller buffer m_databuffer_PDC and copy it after every configuration
 * call. Exceptions are logged, not thrown, so callers get partial results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelvaDex;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Holds two separate procedure choices: one drives which configuration messages are generated,
    /// and the other drives which validator runs. They are chosen by different methods from the
    /// same test case enumeration and can differ for one test, for example BU12 for configuration
    /// against BU13 or BU1 for validation in the source-capability ranges.
    /// </summary>
    public class Bring_Up_Procedures
    {
        // Test names of the bring-up procedures that BUProcExt runs; the assertion IDs add "#n".
        public const string COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test = "COMMON.PROC.BU.6";
        public const string COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT = "COMMON.PROC.BU.7";
        public const string COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT = "COMMON.PROC.BU.8";
        public const string COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test = "COMMON.PROC.BU.11";
        /// <summary>
        /// Group of bring-up messages accumulated across calls to UpdateBU_GroupMessageList. It is
        /// created once in the constructor and emptied only by ClearBU_GroupMessageList, so a
        /// caller that does not clear it between tests appends to the previous test's messages.
        /// </summary>
        private FwMsgGrp _MsgLst = null;
        /// <summary>
        /// Procedure used when building configuration messages. It is NA after construction, and
        /// GetDesiredBringUpProcedure_Configuration writes it through SetBringUp_ForConfiguration.
        /// GenerateBU_Pakets falls back to it when no procedure is passed, and a stored BU12 makes
        /// the configuration chooser skip all its rules on later calls.
        /// </summary>
        private BringUpProcedure _bringUp_ForCfg;
        /// <summary>
        /// Procedure used by ValidateBUProcHelper to pick a validator.
        /// GetDesiredBringUpProcedure_Validation overwrites it only when a test range matches, so a
        /// test outside every range keeps the procedure left by the previous test.
        /// </summary>
        private BringUpProcedure _bringUp_validation;
        /// <summary>
        /// Set to InProgress when ValidateBringUpProcedure starts and to NotApplicable when no
        /// validator exists for the procedure. Nothing else in this class sets it, so a completed
        /// validation still reads InProgress here.
        /// </summary>
        private TestResult _bringUpValidationStatus;
        /// <summary>
        /// Static, so it is shared by every instance. GetDesiredBringUpProcedure_Configuration sets
        /// it per test, ValidateBringUpProcedure reads it to decide on a second validation pass,
        /// and each new instance resets it to false in its constructor.
        /// </summary>
        public static bool IsApplicableForDRP = false;
        /// <summary>
        /// Static test case selected by the latest ValidateBringUpProcedure call.
        /// Validate_BU_1_TestSteps reads it to decide whether the EPR timeout applies when it looks
        /// for the Vbus rise before the first Source_Capabilities message.
        /// </summary>
        public static ComplianceTestEnum SelectedTestCase = ComplianceTestEnum.Test_770;
        public FwMsgGrp msgLst_BU
        {
            get
            {
                return _MsgLst;
            }
        }

        /// <summary>
        /// Shared configuration singleton that holds the controller object, the request message,
        /// and the source, sink and capability-response PDO lists. Every builder and validator here
        /// reads or mutates it.
        /// </summary>
        private USBPDConfigHelper objPDCfgHelper = null;
        private PDValidationHelper objValHelper = null;
        /// <summary>
        /// The extension object handles BU6 to BU9, BU11 and BU12 for both message generation and
        /// validation. The helper object supplies stop-index, result and field checks that the
        /// validators in this class use.
        /// </summary>
        BUProcExt BUExt = null;
        BUHelperMethods BUHelper = null;
        public BringUpProcedure SetBringUp_ForConfiguration
        {
            get
            {
                return _bringUp_ForCfg;
            }
            set
            {
                _bringUp_ForCfg = value;
            }
        }
        public BringUpProcedure BringUp_ForValidation
        {
            get
            {
                return _bringUp_validation;
            }
            set
            {
                _bringUp_validation = value;
            }
        }
        public TestResult BringUpValidationStatus
        {
            get
            {
                return _bringUpValidationStatus;
            }
        }

        /// <summary>
        /// Tester power role chosen by the last configuration pass. ConfigureTesterBehaviour and
        /// SetTester_Source_Sink_CapabilitiesPDO use it when no role is passed to them.
        /// </summary>
        public TesterPowerRole PowerRole
        {
            get
            {
                return powerRole;
            }
        }

        /// <summary>
        /// Starts as Unknown. It is replaced by UpdateTesterPowerRole_TestCaseSpecific, which both
        /// configuration choosers call even after an exception, so it can go back to Unknown.
        /// </summary>
        TesterPowerRole powerRole = TesterPowerRole.Unknown;

        /// <summary>
        /// Builds the helpers around the same validation helper and resets the shared static DRP
        /// flag. Constructing a second instance therefore clears a flag that an earlier instance
        /// had set for its test.
        /// </summary>
        public Bring_Up_Procedures(PDValidationHelper helper)
        {
            objPDCfgHelper = USBPDConfigHelper.GetPDConfigHelper;
            _MsgLst = new FwMsgGrp();
            _bringUp_ForCfg = BringUpProcedure.NA;
            objValHelper = helper;
            IsApplicableForDRP = false;
            BUExt = new BUProcExt(helper);
            BUHelper = new BUHelperMethods(helper);
        }


        /// <summary>
        /// Returns the firmware messages for one bring-up procedure. A procedure other than NA in
        /// proc wins over the stored configuration procedure. Procedures without a case here, such
        /// as BU10 and BU13, give an empty list. Because the result is assigned only after a
        /// builder returns, an exception thrown by a builder also gives an empty list.
        /// </summary>
        public BindingList<FwMsgCfg> GenerateBU_Pakets(TestCaseDetails testObj, BringUpProcedure proc = BringUpProcedure.NA)
        {
            BindingList<FwMsgCfg> bRetVal = new BindingList<FwMsgCfg>();
            try
            {
                // Example: with BU2 stored and proc = BU5 the BU5 builder runs; with proc left at
                // NA the stored BU2 is used.
                BringUpProcedure bringUpProc = _bringUp_ForCfg;
                if (proc != BringUpProcedure.NA)
                {
                    bringUpProc = proc;
                }
                switch (bringUpProc)
                {
                    case BringUpProcedure.BU1:
                        bRetVal = COMMON_PROC_BU_1_Bring_up_Source_UUT_Cfg();
                        break;
                    case BringUpProcedure.BU2:
                        bRetVal = COMMON_PROC_BU_2_Bring_up_Sink_UUT_Cfg();
                        break;
                    case BringUpProcedure.BU3:
                        // BU3 is the only procedure whose builder takes an argument. The
                        // configured Vconn value is converted by ModuleHelper before it is passed;
                        // the VPD and 3 V options of that builder keep their false defaults on
                        // this path.
                        bRetVal = COMMON_PROC_BU_3_Bring_up_Cable_Plug_UUT_Cfg(ModuleHelper.Get_Vconn_Voltage(objPDCfgHelper.dVconn_Volt));
                        break;
                    case BringUpProcedure.BU4:
                        bRetVal = COMMON_PROC_BU_4_Bring_up_Source_UUT_for_PPS_Test_Cfg();
                        break;
                    case BringUpProcedure.BU5:
                        bRetVal = COMMON_PROC_BU_5_Bring_up_Sink_UUT_for_PPS_Test_Cfg();
                        break;
                    case BringUpProcedure.BU6:
                        bRetVal = BUExt.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test();
                        break;
                    case BringUpProcedure.BU7:
                        bRetVal = BUExt.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT();
                        break;
                    case BringUpProcedure.BU8:
                        bRetVal = BUExt.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT();
                        break;
                    case BringUpProcedure.BU9:
                        bRetVal = BUExt.COMMON_PROC_BU_9_Bring_up_Consumer_Provider_as_Source_UUT_PPS();
                        break;
                    case BringUpProcedure.BU11:
                        bRetVal = BUExt.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test();
                        break;
                    case BringUpProcedure.BU12:
                        bRetVal = BUExt.COMMON_PROC_BU_12_Bring_up_Provider_Consumer_as_Sink_UUT_PPS();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Stores the role that ConfigureTesterBehaviour and SetTester_Source_Sink_CapabilitiesPDO
        /// use when they are called without an explicit role.
        /// </summary>
        public void UpdateTesterPowerRole_TestCaseSpecific(TesterPowerRole rle)
        {
            powerRole = rle;
        }

        /// <summary>
        /// Entry point for bring-up validation of one compliance test. It records the test in the
        /// static SelectedTestCase, may turn off the global EPR flag for the run, chooses a
        /// procedure and validates with it. For DRP or Consumer_Provider devices with the DRP flag
        /// set, it validates again as BU1 or BU7. The flag is restored in finally, so a failure
        /// inside cannot leave EPR mode switched off.
        /// </summary>
        public bool ValidateBringUpProcedure(PDTestResult testObj, ComplianceTestEnum en)
        {
            bool bRetVal = false;
            // The original EPR flag is captured before the try so that finally can restore it
            // whatever happens in between.
            bool isEPREnvSetInMod = ModuleHelper.EPRTestCaseSelected;
            try
            {
                _bringUpValidationStatus = TestResult.InProgress;
                SelectedTestCase = en;
                // The EPR flag stays on only for tests strictly between Test_612 and Test_648.
                // Example: Test_620 keeps it, while Test_612 itself or Test_700 turns it off for
                // the duration of this call.
                if (en <= ComplianceTestEnum.Test_612 || en >= ComplianceTestEnum.Test_648)
                {
                    ModuleHelper.EPRTestCaseSelected = false;
                }
                // The return value is ignored; the call matters because it sets
                // _bringUp_validation and the DUT initial role, which ValidateBUProcHelper reads
                // next.
                GetDesiredBringUpProcedure_Validation(en);
                bRetVal = ValidateBUProcHelper(testObj, en);
                // A second pass runs only when GetDesiredBringUpProcedure_Configuration marked the
                // test as DRP-applicable. It overwrites the procedure chosen above, so later calls
                // see BU1 or BU7 unless a new range match replaces it.
                if ((ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP || ModuleHelper.DUTType_P1 == USBPDDeviceType.Consumer_Provider) && IsApplicableForDRP)
                {
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP)
                        _bringUp_validation = BringUpProcedure.BU1;
                    else
                        _bringUp_validation = BringUpProcedure.BU7;
                    // The second pass's result replaces the first, so the method returns the
                    // outcome of the DRP pass. Both passes add their result trees to the same
                    // testObj.
                    bRetVal = ValidateBUProcHelper(testObj, en);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                ModuleHelper.EPRTestCaseSelected = isEPREnvSetInMod;
            }
            return bRetVal;
        }

        /// <summary>
        /// Dispatches to the validator for _bringUp_validation and returns its result. When the
        /// validation helper reports through Check_PC_CP_Assertion that the test object is handled
        /// elsewhere, the method returns true without running any validator or changing the status.
        /// BU13 and NA fall into the default case, which marks the status NotApplicable and returns
        /// false.
        /// </summary>
        public bool ValidateBUProcHelper(PDTestResult testObj, ComplianceTestEnum en)
        {
            bool bRetVal = false;
            try
            {
                if (objValHelper.Check_PC_CP_Assertion(testObj))
                {
                    return true;
                }
                switch (_bringUp_validation)
                {
                    case BringUpProcedure.BU1:
                        bRetVal = Validate_BU_1(testObj);
                        break;
                    case BringUpProcedure.BU2:
                        bRetVal = Validate_BU_2(testObj, en);
                        break;
                    case BringUpProcedure.BU3:
                        bRetVal = Validate_BU_3(testObj);
                        break;
                    case BringUpProcedure.BU4:
                        bRetVal = Validate_BU_4(testObj);
                        break;
                    case BringUpProcedure.BU5:
                        bRetVal = Validate_BU_5(testObj);
                        break;
                    case BringUpProcedure.BU6:
                        bRetVal = BUExt.Validate_BU_6(testObj);
                        break;

                    case BringUpProcedure.BU7:
                        bRetVal = BUExt.Validate_BU_7(testObj, en);
                        break;

                    case BringUpProcedure.BU8:
                        bRetVal = BUExt.Validate_BU_8(testObj);
                        break;

                    case BringUpProcedure.BU9:
                        bRetVal = BUExt.Validate_BU_9(testObj, en);
                        break;

                    case BringUpProcedure.BU10:
                        bRetVal = Validate_BU_10(testObj);
                        break;

                    case BringUpProcedure.BU11:
                        bRetVal = BUExt.Validate_BU_11(testObj);
                        break;

                    case BringUpProcedure.BU12:
                        bRetVal = BUExt.Validate_BU_12(testObj);
                        break;
                    default:
                        _bringUpValidationStatus = TestResult.NotApplicable;
                        bRetVal = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }


        /// <summary>
        /// Chooses the procedure used to validate a captured test and sets the DUT's initial role
        /// to match. Conditions are tested in order and the first match wins, so a test inside
        /// several ranges takes the earliest one. All bounds are exclusive. A test that matches
        /// nothing leaves the previous procedure in place, and that procedure is still returned and
        /// still drives SetInitialDUTState.
        /// </summary>
        public BringUpProcedure GetDesiredBringUpProcedure_Validation(ComplianceTestEnum testEnum)
        {
            try
            {
                VIF_Product_Type? prodType_VIF = VIF_Product_Type.Unknown;
                USBPDDeviceType? pdPortType_VIF = USBPDDeviceType.NotConfigured;

                // Product and port type come from the VIF when one is loaded, otherwise from the
                // configured DUT type; see UpdateProdTyUsingVIFValue.
                pdPortType_VIF = UpdateProdTyUsingVIFValue(ref prodType_VIF);

                // Only the first EPR source range depends on EnableEPRTestFlag; the COMM_0 ranges
                // and the two narrow SRC_EPR_PC_4 ranges match whatever the flag is. Example:
                // Test_485 lies inside both the 480–492 and the 477–488 ranges, so it takes this
                // branch and its procedure depends on the VIF product type.
                if (((testEnum > ComplianceTestEnum.Test_480 && testEnum < ComplianceTestEnum.Test_492) ||
                    (testEnum > ComplianceTestEnum.Test_492 && testEnum < ComplianceTestEnum.Test_498) ||
                    (testEnum > ComplianceTestEnum.Test_499 && testEnum < ComplianceTestEnum.Test_509) ||
                    (testEnum > ComplianceTestEnum.Test_510 && testEnum < ComplianceTestEnum.Test_519) ||
                    (testEnum > ComplianceTestEnum.Test_477 && testEnum < ComplianceTestEnum.Test_488)) ||
                    ((ModuleHelper.EnableEPRTestFlag(testEnum) && (testEnum > ComplianceTestEnum.Test_SRC_EPR_PC_4_11 && testEnum < ComplianceTestEnum.Test_SRC_EPR_PC_5_9)
                    || (testEnum > ComplianceTestEnum.Test_COMM_0_5 && testEnum < ComplianceTestEnum.Test_COMM_0_24)
                    || (testEnum > ComplianceTestEnum.Test_COMM_0_37 && testEnum < ComplianceTestEnum.Test_COMM_0_47)
                    || ((testEnum > ComplianceTestEnum.Test_SRC_EPR_PC_4_3 && testEnum < ComplianceTestEnum.Test_SRC_EPR_PC_4_7)
                        || (testEnum > ComplianceTestEnum.Test_SRC_EPR_PC_4_8 && testEnum < ComplianceTestEnum.Test_SRC_EPR_PC_4_9)))))
                {
                    // Sets BU3 for captive products, and BU2 or BU1 by port type for stand-alone
                    // products. Other product types leave the previous procedure.
                    Update4_1_1To3_1_1(prodType_VIF, pdPortType_VIF);
                }
                else if (testEnum > ComplianceTestEnum.Test_499 && testEnum < ComplianceTestEnum.Test_508)
                {
                    Update4_1_2();
                }
                else if (((testEnum > ComplianceTestEnum.Test_521 && testEnum < ComplianceTestEnum.Test_534) || (testEnum > ComplianceTestEnum.Test_535 && testEnum < ComplianceTestEnum.Test_551)))
                {
                    Update4_3_1_4_3_2(testEnum);
                }
                else if ((testEnum > ComplianceTestEnum.Test_553 && testEnum < ComplianceTestEnum.Test_567) || (testEnum > ComplianceTestEnum.Test_568 && testEnum < ComplianceTestEnum.Test_578))
                {
                    Update4_4_1_4_4_2(testEnum);
                }
                else if (testEnum > ComplianceTestEnum.Test_592 && testEnum < ComplianceTestEnum.Test_596)
                {
                    // The PPS source range also replaces the shared request message, so a BU1
                    // configuration built afterwards sends this request instead of whatever was
                    // configured before.
                    _bringUp_validation = BringUpProcedure.BU1;
                    RequestMessage ReqMsg = new RequestMessage(false);
                    ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, false, true, false, false);
                    objPDCfgHelper.ReqMsg = ReqMsg;
                }
                else if (testEnum > ComplianceTestEnum.Test_579 && testEnum < ComplianceTestEnum.Test_588)//5_2_31 && 5_3_6F
                {
                    _bringUp_validation = BringUpProcedure.BU2;
                }
                else if (((testEnum > ComplianceTestEnum.Test_589 && testEnum < ComplianceTestEnum.Test_591) || (testEnum > ComplianceTestEnum.Test_597 && testEnum < ComplianceTestEnum.Test_599)))//5_3_1&5_3_2 J/9.2.29
                {
                    _bringUp_validation = BringUpProcedure.BU3;
                }
                else if (testEnum > ComplianceTestEnum.Test_600 && testEnum < ComplianceTestEnum.Test_606)
                {
                    _bringUp_validation = BringUpProcedure.BU1;
                }
                else if (testEnum > ComplianceTestEnum.Test_607 && testEnum < ComplianceTestEnum.Test_611)
                {
                    _bringUp_validation = BringUpProcedure.BU2;
                }
                else if (testEnum > ComplianceTestEnum.Test_489 && testEnum < ComplianceTestEnum.Test_491)
                {
                    // Every DUT type except Source and DRP gets the sink bring-up BU2; Source and
                    // DRP devices get BU1.
                    if ((ModuleHelper.DUTType != USBPDDeviceType.Source && ModuleHelper.DUTType != USBPDDeviceType.DRP) || ModuleHelper.DUTType == USBPDDeviceType.Cable_Chunk)
                    {
                        _bringUp_validation = BringUpProcedure.BU2;
                    }
                    else
                    {
                        _bringUp_validation = BringUpProcedure.BU1;
                    }

                }
                else if ((testEnum > ComplianceTestEnum.Test_612 && testEnum < ComplianceTestEnum.Test_629))//J.9.1.1 & J.9.1.9
                {
                    _bringUp_validation = BringUpProcedure.BU1;
                }
                else if ((testEnum > ComplianceTestEnum.Test_645 && testEnum < ComplianceTestEnum.Test_648))//J.9.1.36, 37, 38 
                {
                    _bringUp_validation = BringUpProcedure.BU1;
                    if (ModuleHelper.DUTType == USBPDDeviceType.DRP)
                    {
                        _bringUp_validation = BringUpProcedure.BU7;
                    }
                }
                else if ((testEnum > ComplianceTestEnum.Test_630 && testEnum < ComplianceTestEnum.Test_644))//J.9.1.37 & J.9.1.41
                {
                    _bringUp_validation = BringUpProcedure.BU2;
                }
                else if (testEnum > ComplianceTestEnum.Test_649 && testEnum < ComplianceTestEnum.Test_656) //J.9.2.1 to J.9.2.11
                {
                    _bringUp_validation = BringUpProcedure.BU1;
                }
                else if (testEnum > ComplianceTestEnum.Test_666 && testEnum < ComplianceTestEnum.Test_674)  //J.9.2.27 & J.9.2.29
                {
                    _bringUp_validation = BringUpProcedure.BU2;
                }
                else if (testEnum > ComplianceTestEnum.Test_675 && testEnum < ComplianceTestEnum.Test_681) //J.9.2.32,J.9.2.34 to J.9.2.36 
                {
                    // The procedure here is picked from the VIF port type rather than the
                    // configured DUT type. Port types not listed, such as Sink or NotConfigured,
                    // leave the previous procedure.
                    if (pdPortType_VIF == USBPDDeviceType.DRP || pdPortType_VIF == USBPDDeviceType.Source)
                    {
                        _bringUp_validation = BringUpProcedure.BU2;
                    }
                    else if (pdPortType_VIF == USBPDDeviceType.Cable_Chunk || pdPortType_VIF == USBPDDeviceType.Cable_NonChunk)
                    {
                        // Captive cable we need to transmit soft reset from tester side..Apply power to Tester
                        _bringUp_validation = BringUpProcedure.BU1;
                    }
                    else if (pdPortType_VIF == USBPDDeviceType.Cable_None)
                    {
                        // Test_678 is the only test in this range where a device without a cable
                        // is validated through BU1; the rest of the range uses BU2.
                        if (testEnum == ComplianceTestEnum.Test_678)
                        {
                            _bringUp_validation = BringUpProcedure.BU1;
                        }
                        else
                        {
                            _bringUp_validation = BringUpProcedure.BU2;
                        }
                    }
                }
                else if (testEnum > ComplianceTestEnum.Test_682 && testEnum < ComplianceTestEnum.Test_685) //J.9.2.52,  J.9.2.53  
                {
                    // Sink ports validate as BU3, cable ports as BU11, and Source, DRP,
                    // NotConfigured and Cable_Unknown ports as BU6. Consumer_Provider and other
                    // types leave the previous value.
                    if (pdPortType_VIF == USBPDDeviceType.Sink)
                    {
                        _bringUp_validation = BringUpProcedure.BU3;
                    }
                    else if (pdPortType_VIF == USBPDDeviceType.Cable_NonChunk || pdPortType_VIF == USBPDDeviceType.Cable_Chunk)
                    {
                        _bringUp_validation = BringUpProcedure.BU11;
                    }
                    else if (pdPortType_VIF == USBPDDeviceType.DRP || pdPortType_VIF == USBPDDeviceType.Source)
                    {
                        _bringUp_validation = BringUpProcedure.BU6;
                    }
                    else if (pdPortType_VIF == USBPDDeviceType.NotConfigured || pdPortType_VIF == USBPDDeviceType.DRP || pdPortType_VIF == USBPDDeviceType.Cable_Unknown)
                    {
                        _bringUp_validation = BringUpProcedure.BU6;
                    }
                }
                // Runs even when no range matched, so the DUT initial role follows whatever
                // procedure is current after this call.
                SetInitialDUTState();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return _bringUp_validation;
        }

        /// <summary>
        /// Fills the product type through the ref parameter and returns the PD port type. With a
        /// VIF loaded, both come from the VIF and a missing element becomes Unknown or
        /// NotConfigured. Without a VIF, the port type is the configured DUT type, and the product
        /// type becomes Stand_Alone unless the DUT is Cable_NonChunk, where the caller's value is
        /// kept.
        /// </summary>
        private static USBPDDeviceType? UpdateProdTyUsingVIFValue(ref VIF_Product_Type? prodType_VIF)
        {
            USBPDDeviceType? pdPortType_VIF;
            if (ModuleHelper.IsVIFLoaded)
            {
                prodType_VIF = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.TST0400_product_type);
                if (prodType_VIF == null)
                    prodType_VIF = VIF_Product_Type.Unknown;

                pdPortType_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TST0350UUT_PD_Port_Type);
                if (pdPortType_VIF == null)
                    pdPortType_VIF = USBPDDeviceType.NotConfigured;

            }
            else
            {
                pdPortType_VIF = ModuleHelper.DUTType_P1;
                // Example: without a VIF and with a Sink DUT, the result is port type Sink and
                // product Stand_Alone; with a Cable_NonChunk DUT, the product type stays Unknown
                // as initialised by the caller.
                if (pdPortType_VIF != USBPDDeviceType.Cable_NonChunk)
                    prodType_VIF = VIF_Product_Type.Stand_Alone;
            }

            return pdPortType_VIF;
        }

        /// <summary>
        /// Maps the validation procedure to the DUT's initial port role: BU1 and BU4 make the DUT a
        /// source, BU2 and BU5 a sink, and BU3 a cable. Every other procedure leaves the role as it
        /// was.
        /// </summary>
        private void SetInitialDUTState()
        {
            if (_bringUp_validation == BringUpProcedure.BU1 || _bringUp_validation == BringUpProcedure.BU4)
            {
                objValHelper.SetDUTInitialRole_TestCase(Port_Power_Role.Source, PD_PORT_Type.SOURCE);
            }
            else if (_bringUp_validation == BringUpProcedure.BU5 || _bringUp_validation == BringUpProcedure.BU2)
            {
                objValHelper.SetDUTInitialRole_TestCase(Port_Power_Role.Sink, PD_PORT_Type.SINK);
            }
            else if (_bringUp_validation == BringUpProcedure.BU3)
            {
                objValHelper.SetDUTInitialRole_TestCase(Port_Power_Role.Cable, PD_PORT_Type.Cable);
            }
        }
        /// <summary>
        /// Applies the rules for the provider policy-engine range. The default is BU2, the three
        /// EPR tests become BU13, and Test_573 becomes BU5. Test_573 is checked last, so it would
        /// win even if it were also in the EPR list. Example: Test_574 gives BU13, and Test_560
        /// gives BU2.
        /// </summary>
        private void Update4_4_1_4_4_2(ComplianceTestEnum testEnum)
        {
            List<ComplianceTestEnum> epr_test = new List<ComplianceTestEnum>();
            epr_test.Add(ComplianceTestEnum.Test_566);
            epr_test.Add(ComplianceTestEnum.Test_574);
            epr_test.Add(ComplianceTestEnum.Test_575);
            _bringUp_validation = BringUpProcedure.BU2;
            if (epr_test.Contains(testEnum))
                _bringUp_validation = BringUpProcedure.BU13;
            List<ComplianceTestEnum> pd_test = new List<ComplianceTestEnum>();
            pd_test.Add(ComplianceTestEnum.Test_573);
            if (pd_test.Contains(testEnum))
                _bringUp_validation = BringUpProcedure.BU5;
        }
        /// <summary>
        /// Applies the rules for the source and sink capability range, where the default is BU13.
        /// Tests in the list switch to BU1, and Test_542 to Test_545 switch to BU4 afterwards, so
        /// BU4 takes priority. Example: Test_538 gives BU1, Test_543 gives BU4, and Test_536 gives
        /// BU13.
        /// </summary>
        private void Update4_3_1_4_3_2(ComplianceTestEnum testEnum)
        {
            List<ComplianceTestEnum> epr_test = new List<ComplianceTestEnum>();
            epr_test.Add(ComplianceTestEnum.Test_521);
            epr_test.Add(ComplianceTestEnum.Test_522);
            epr_test.Add(ComplianceTestEnum.Test_527);
            epr_test.Add(ComplianceTestEnum.Test_528);
            epr_test.Add(ComplianceTestEnum.Test_529);
            epr_test.Add(ComplianceTestEnum.Test_530);
            epr_test.Add(ComplianceTestEnum.Test_531);
            epr_test.Add(ComplianceTestEnum.Test_532);
            epr_test.Add(ComplianceTestEnum.Test_533);
            epr_test.Add(ComplianceTestEnum.Test_538);
            epr_test.Add(ComplianceTestEnum.Test_539);
            epr_test.Add(ComplianceTestEnum.Test_540);
            epr_test.Add(ComplianceTestEnum.Test_541);
            epr_test.Add(ComplianceTestEnum.Test_547);
            epr_test.Add(ComplianceTestEnum.Test_549);
            _bringUp_validation = BringUpProcedure.BU13;
            if (epr_test.Contains(testEnum))
                _bringUp_validation = BringUpProcedure.BU1;
            if (testEnum == ComplianceTestEnum.Test_542 ||
                testEnum == ComplianceTestEnum.Test_543 ||
                testEnum == ComplianceTestEnum.Test_544 ||
                testEnum == ComplianceTestEnum.Test_545)
                _bringUp_validation = BringUpProcedure.BU4;
        }

        /// <summary>
        /// Starts from BU1 and picks by configured DUT type: Sink, Consumer_Provider and DRP get
        /// BU2, Cable_NonChunk gets BU3, and any other type keeps BU1.
        /// </summary>
        private void Update4_1_2()
        {
            try
            {
                _bringUp_validation = BringUpProcedure.BU1;
                if ((ModuleHelper.DUTType == USBPDDeviceType.Sink || ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider) || ModuleHelper.DUTType == USBPDDeviceType.DRP)
                {
                    _bringUp_validation = BringUpProcedure.BU2;
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.Cable_NonChunk)
                {
                    _bringUp_validation = BringUpProcedure.BU3;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Captive products validate as BU3. Stand-alone products use BU2 for sink-capable ports
        /// (Sink, Consumer_Provider, DRP) and BU1 for Source or Provider_Consumer. Every other
        /// product or port combination leaves the procedure unchanged.
        /// </summary>
        private void Update4_1_1To3_1_1(VIF_Product_Type? prodType_VIF, USBPDDeviceType? pdPortType_VIF)
        {
            try
            {
                if (prodType_VIF == VIF_Product_Type.Captive)
                {
                    _bringUp_validation = BringUpProcedure.BU3;
                }
                else if (prodType_VIF == VIF_Product_Type.Stand_Alone)
                {
                    if ((pdPortType_VIF == USBPDDeviceType.Sink || pdPortType_VIF == USBPDDeviceType.Consumer_Provider) || pdPortType_VIF == USBPDDeviceType.DRP)
                    {
                        _bringUp_validation = BringUpProcedure.BU2;
                    }
                    else if (pdPortType_VIF == USBPDDeviceType.Source || pdPortType_VIF == USBPDDeviceType.Provider_Consumer)
                    {
                        _bringUp_validation = BringUpProcedure.BU1;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Chooses the procedure and tester power role for building a test's configuration, then
        /// stores the role. As in the validation chooser, the ranges are exclusive, tested in
        /// order, and the first match wins. A test matching nothing logs a debug line and keeps the
        /// previous procedure, while the role falls back to Unknown. The procedure is returned
        /// through the property, so the caller gets the stored value even after an exception.
        /// </summary>
        public BringUpProcedure GetDesiredBringUpProcedure_Configuration(TestCaseDetails testObj)
        {
            TesterPowerRole downRole_DUT_Dependent = TesterPowerRole.Unknown;
            try
            {
                // Once BU12 is stored, every later call skips all rules, resets the role to
                // Unknown and returns BU12 again until a caller writes
                // SetBringUp_ForConfiguration.
                if (SetBringUp_ForConfiguration != BringUpProcedure.BU12)
                {
                    // Without a VIF, the product type is always Unregistered, whatever the DUT
                    // type. Branches below that test for Captive, Stand_Alone or
                    // Registered_Captive_cable products therefore set nothing in that case.
                    VIF_Product_Type? prodType_VIF = VIF_Product_Type.Unregistered;
                    USBPDDeviceType? pdPortType_VIF = USBPDDeviceType.NotConfigured;
                    if (ModuleHelper.IsVIFLoaded)
                    {
                        prodType_VIF = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.TST0400_product_type);
                        if (prodType_VIF == null)
                            prodType_VIF = VIF_Product_Type.Unknown;

                        pdPortType_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TST0350UUT_PD_Port_Type);
                        if (pdPortType_VIF == null)
                            pdPortType_VIF = USBPDDeviceType.NotConfigured;

                    }
                    else
                    {
                        pdPortType_VIF = ModuleHelper.DUTType_P1;
                        if (pdPortType_VIF != USBPDDeviceType.Cable_NonChunk)
                            prodType_VIF = VIF_Product_Type.Unregistered;
                    }
                    // Tests outside the listed capability ranges are marked DRP-applicable, which
                    // later makes ValidateBringUpProcedure run a second validation pass for DRP
                    // and Consumer_Provider devices.
                    if (!((testObj.TestCaseEnum > ComplianceTestEnum.Test_480 && testObj.TestCaseEnum < ComplianceTestEnum.Test_492) || 
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_492 && testObj.TestCaseEnum < ComplianceTestEnum.Test_498) || 
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_499 && testObj.TestCaseEnum < ComplianceTestEnum.Test_509) || 
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_510 && testObj.TestCaseEnum < ComplianceTestEnum.Test_519)
                        ||  (testObj.TestCaseEnum>ComplianceTestEnum.Test_489 && testObj.TestCaseEnum<ComplianceTestEnum.Test_491)
                        || testObj.TestCaseEnum==ComplianceTestEnum.Test_483))
                    {
                        IsApplicableForDRP = true;
                    }
                    else
                        IsApplicableForDRP = false;

                    // Source capability tests. The procedure depends on the product type: captive
                    // products make the tester a source through BU2 without setting a role, while
                    // stand-alone and registered-captive products split by port type.
                    if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_480 && testObj.TestCaseEnum < ComplianceTestEnum.Test_492) ||
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_492 && testObj.TestCaseEnum < ComplianceTestEnum.Test_498) ||
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_499 && testObj.TestCaseEnum < ComplianceTestEnum.Test_509) ||
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_510 && testObj.TestCaseEnum < ComplianceTestEnum.Test_519) ||
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_477 && testObj.TestCaseEnum < ComplianceTestEnum.Test_488)) // For SRC.CAI.2 SCEA testing
                    {
                        if (prodType_VIF == VIF_Product_Type.Captive)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                        }
                        else if (prodType_VIF == VIF_Product_Type.Stand_Alone || prodType_VIF == VIF_Product_Type.Registered_Captive_cable)
                        {
                            // Source and DRP fail the first condition; a Source port takes the
                            // branch below.
                            if ((pdPortType_VIF != USBPDDeviceType.Source && pdPortType_VIF != USBPDDeviceType.DRP) || pdPortType_VIF == USBPDDeviceType.Cable_Chunk)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                                downRole_DUT_Dependent = TesterPowerRole.Sink;
                            }
                            else if (pdPortType_VIF == USBPDDeviceType.Source)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                                downRole_DUT_Dependent = TesterPowerRole.Source;
                            }
                        }
                    }
                    else if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_521 && testObj.TestCaseEnum < ComplianceTestEnum.Test_534) || 
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_535 && testObj.TestCaseEnum < ComplianceTestEnum.Test_551) || 
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_649 && testObj.TestCaseEnum < ComplianceTestEnum.Test_657)) //for src & sink caps 8_3_1 to 8_4_2  Consumer DUT Tests
                    {
                        // Tests in this list are brought up with BU1. Entries outside the
                        // enclosing ranges have no effect here because this branch is reached only
                        // for tests inside them.
                        List<ComplianceTestEnum> epr_test = new List<ComplianceTestEnum>();
                        epr_test.Add(ComplianceTestEnum.Test_521);
                        epr_test.Add(ComplianceTestEnum.Test_522);
                        epr_test.Add(ComplianceTestEnum.Test_527);
                        epr_test.Add(ComplianceTestEnum.Test_528);
                        epr_test.Add(ComplianceTestEnum.Test_529);
                        epr_test.Add(ComplianceTestEnum.Test_530);
                        epr_test.Add(ComplianceTestEnum.Test_531);
                        epr_test.Add(ComplianceTestEnum.Test_532);
                        epr_test.Add(ComplianceTestEnum.Test_533);
                        epr_test.Add(ComplianceTestEnum.Test_538);
                        epr_test.Add(ComplianceTestEnum.Test_539);
                        epr_test.Add(ComplianceTestEnum.Test_540);
                        epr_test.Add(ComplianceTestEnum.Test_541);
                        epr_test.Add(ComplianceTestEnum.Test_547);
                        epr_test.Add(ComplianceTestEnum.Test_549);
                        epr_test.Add(ComplianceTestEnum.Test_550);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_24);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_4_19);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_7_19_DP_SRC_SNK_Source_Capabilities_Select_Invalid_Capability);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_7_20_DP_SRC_SNK_Source_Capabilities_Select_and_Capabilities_Size_1025);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_7_21_DP_SRC_SNK_Source_Capabilities_Select_and_Capabilities_Size_20);

                        // The default for this range is BU12, which also makes every later call
                        // keep BU12 until the property is reset.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU12;
                        if (epr_test.Contains(testObj.TestCaseEnum))
                            SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        //BU4 condition Must be last Condition in this 
                        //DONOT CHANGE ORDER
                        if (testObj.TestCaseEnum == ComplianceTestEnum.Test_542 ||
                            testObj.TestCaseEnum == ComplianceTestEnum.Test_543 ||
                            testObj.TestCaseEnum == ComplianceTestEnum.Test_544 ||
                            testObj.TestCaseEnum == ComplianceTestEnum.Test_545)
                            SetBringUp_ForConfiguration = BringUpProcedure.BU4;
                        // In this range the tester plays source by default; four capability tests
                        // need the SinkProvider role, which SetTester_Source_Sink_CapabilitiesPDO
                        // builds from the DUT's VIF sink PDOs.
                        downRole_DUT_Dependent = TesterPowerRole.Source;
                        if (testObj.TestCaseEnum == ComplianceTestEnum.Test_529 ||
                            testObj.TestCaseEnum == ComplianceTestEnum.Test_530 ||
                            testObj.TestCaseEnum == ComplianceTestEnum.Test_EPR_7_20_DP_SRC_SNK_Source_Capabilities_Select_and_Capabilities_Size_1025 ||
                            testObj.TestCaseEnum == ComplianceTestEnum.Test_EPR_7_21_DP_SRC_SNK_Source_Capabilities_Select_and_Capabilities_Size_20)
                            downRole_DUT_Dependent = TesterPowerRole.SinkProvider;
                    }
                    else if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_552 && testObj.TestCaseEnum < ComplianceTestEnum.Test_567) ||
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_568 && testObj.TestCaseEnum < ComplianceTestEnum.Test_578))//Policy engine test, Provider DUT Tests, for transition EPR and Normal
                    {
                        //Provider DUT Tests, for PD and EPR
                        List<ComplianceTestEnum> epr_test = new List<ComplianceTestEnum>();
                        epr_test.Add(ComplianceTestEnum.Test_566);
                        epr_test.Add(ComplianceTestEnum.Test_574);
                        epr_test.Add(ComplianceTestEnum.Test_575);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_22);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_23);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_36);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_37);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_38);
                        epr_test.Add(ComplianceTestEnum.Test_EPR_0_50);
                        // Order matters: BU1 first, then BU12 for the listed EPR tests, then BU5
                        // for Test_573. Example: Test_566 ends as BU12 and Test_573 as BU5.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        if (epr_test.Contains(testObj.TestCaseEnum))
                            SetBringUp_ForConfiguration = BringUpProcedure.BU12;
                        List<ComplianceTestEnum> pd_test = new List<ComplianceTestEnum>();
                        pd_test.Add(ComplianceTestEnum.Test_573);
                        if (pd_test.Contains(testObj.TestCaseEnum))
                            SetBringUp_ForConfiguration = BringUpProcedure.BU5;
                        // Two EPR mode-entry tests override the sink role with SourceContract.
                        downRole_DUT_Dependent = TesterPowerRole.Sink;
                        List<ComplianceTestEnum> epr_test_enter_test1 = new List<ComplianceTestEnum>();
                        epr_test_enter_test1.Add(ComplianceTestEnum.Test_EPR_6_11_DP_SNK_PE_EPR_Mode_Entry_Failed_No_EPR_Sink_Capabilities_after_success_no_Explicit_contract);
                        epr_test_enter_test1.Add(ComplianceTestEnum.Test_EPR_6_12_DP_SNK_PE_EPR_Mode_Entry_Failed_Source_Cannot_Source_Vconn_afteer_sucess_no_Explicit_contract);
                        if (epr_test_enter_test1.Contains(testObj.TestCaseEnum))
                            downRole_DUT_Dependent = TesterPowerRole.SourceContract;
                    }
                    else if ((testObj.TestCaseEnum>ComplianceTestEnum.Test_592 && testObj.TestCaseEnum< ComplianceTestEnum.Test_596) ) //for pps src  8_3_3_3
                    {
                        // Besides the procedure and role, this range replaces the shared request
                        // message that the BU1 builder sends, so the request differs from the one
                        // other BU1 tests use.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        RequestMessage ReqMsg = new RequestMessage(false);
                        ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, false, true, false, false);
                        objPDCfgHelper.ReqMsg = ReqMsg;
                        downRole_DUT_Dependent = TesterPowerRole.Sink;
                    }
                    else if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_579 && testObj.TestCaseEnum < ComplianceTestEnum.Test_588) || testObj.TestCaseEnum == ComplianceTestEnum.Test_EPR_07_15_DP_Pr_Src_DUT_PD_do_Send_EPR_Source_Capability_Message_PPS_with_EPR_Bit_Set)//All the Cl_SNK_tests 
                    {
                        // Sink compliance tests: the tester is brought up as BU1 with the Source
                        // role.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        downRole_DUT_Dependent = TesterPowerRole.Source;
                    }
                    else if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_589 && testObj.TestCaseEnum < ComplianceTestEnum.Test_591) || 
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_597 && testObj.TestCaseEnum < ComplianceTestEnum.Test_599) 
                        || testObj.TestCaseEnum == ComplianceTestEnum.Test_EPR_8_22_DP_Cab_PD_Cbl_Reset_Capability_Requirements)
                    {
                        // Cable-plug and cable-reset tests use BU2 without setting a role, so the
                        // role stored afterwards is Unknown.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_489 && testObj.TestCaseEnum < ComplianceTestEnum.Test_491) //For capabilites message received AMS
                    {
                        if (prodType_VIF == VIF_Product_Type.Captive)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                        else if (prodType_VIF == VIF_Product_Type.Stand_Alone || prodType_VIF == VIF_Product_Type.Registered_Captive_cable)
                        {
                            if ((pdPortType_VIF != USBPDDeviceType.Source && pdPortType_VIF != USBPDDeviceType.DRP) || pdPortType_VIF == USBPDDeviceType.Cable_Chunk)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                                downRole_DUT_Dependent = TesterPowerRole.Sink;
                            }
                            else if (pdPortType_VIF == USBPDDeviceType.Source)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                                downRole_DUT_Dependent = TesterPowerRole.Source;
                            }
                        }
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_594 && testObj.TestCaseEnum < ComplianceTestEnum.Test_597)
                    {
                        if (prodType_VIF == VIF_Product_Type.Captive)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                        }
                        else if (prodType_VIF == VIF_Product_Type.Stand_Alone || prodType_VIF == VIF_Product_Type.Registered_Captive_cable)
                        {
                            if ((pdPortType_VIF != USBPDDeviceType.Source && pdPortType_VIF != USBPDDeviceType.DRP) || pdPortType_VIF == USBPDDeviceType.Cable_Chunk)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                            }
                            else if (pdPortType_VIF == USBPDDeviceType.Source)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                            }

                        }
                    }
                    else if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_600 && testObj.TestCaseEnum < ComplianceTestEnum.Test_606)||
                        (testObj.TestCaseEnum > ComplianceTestEnum.Test_EPR_7_56_DP_SRC_Explicit_to_Implicit_EPR_Contract && testObj.TestCaseEnum < ComplianceTestEnum.Test_EPR_7_63_DP_SRC_Explicit_to_Implicit_EPR_Contract))
                    {
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;//5_5_1 IN SCEA, - Give power to TesterB(Sink) and TesterA(DUT role Sink)
                        downRole_DUT_Dependent = TesterPowerRole.Sink;
                        if (testObj.TestCaseEnum == ComplianceTestEnum.Test_603 || testObj.TestCaseEnum== ComplianceTestEnum.Test_EPR_7_62_DP_SRC_Implicit_to_Implicit_EPR_Source_Contract
                            || testObj.TestCaseEnum==ComplianceTestEnum.Test_EPR_7_63_DP_SRC_Explicit_to_Implicit_EPR_Contract)
                        {
                            downRole_DUT_Dependent = TesterPowerRole.SinkProvider;
                        }
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_607 && testObj.TestCaseEnum < ComplianceTestEnum.Test_611)//5_5_2 n 5_5_3 IN SCEA
                    {
                        // Example: Test_609 gives BU2 with SinkProvider, and Test_608 gives BU2
                        // with Source.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                        downRole_DUT_Dependent = TesterPowerRole.Source;
                        if (testObj.TestCaseEnum == ComplianceTestEnum.Test_609 || testObj.TestCaseEnum == ComplianceTestEnum.Test_610)
                        {
                            downRole_DUT_Dependent = TesterPowerRole.SinkProvider;
                        }
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_612 && testObj.TestCaseEnum < ComplianceTestEnum.Test_629)//J.9.1.1 & J.9.1.9
                    {
                        // All tests strictly between Test_612 and Test_629 use BU1 with the tester
                        // as sink.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        downRole_DUT_Dependent = TesterPowerRole.Sink;
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_645 && testObj.TestCaseEnum < ComplianceTestEnum.Test_648)//J.9.1.36, 37, 38
                    {
                        // DRP ports use the BU7 procedure, everything else BU1. Neither sets a
                        // role, so Unknown is stored.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        if (pdPortType_VIF == USBPDDeviceType.DRP)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU7;
                        }
                    }
                    else if ((testObj.TestCaseEnum > ComplianceTestEnum.Test_630 && testObj.TestCaseEnum < ComplianceTestEnum.Test_644)
                        || testObj.TestCaseEnum== ComplianceTestEnum.Test_EPR_4_21_NR_SRC_PPS_Maximum_Current
                        || testObj.TestCaseEnum== ComplianceTestEnum.Test_EPR_6_19_NR_SRC_SideU_PPS_Require_OVP_Event)//J.9.1.37 & J.9.1.41
                    {
                        // Two EPR PPS tests share this BU2 setup with the Source role even though
                        // they lie outside the numeric range.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                        downRole_DUT_Dependent = TesterPowerRole.Source;
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_657 && testObj.TestCaseEnum < ComplianceTestEnum.Test_665) //J.9.2.13, J.9.2.18,J.9.2.22
                    {

                        // Every port type except Sink takes the first branch; Sink takes the
                        // BU7 branch.
                        if (pdPortType_VIF != USBPDDeviceType.Sink)
                        {
                            // Both port-type branches set the Sink role; only the procedure
                            // differs between them.
                            SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.Sink)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU7;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_666 && testObj.TestCaseEnum < ComplianceTestEnum.Test_674) //J.9.2.27 & J.9.2.29
                    {
                        // Range 667–673 uses BU1 with the Source role.
                        SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                        downRole_DUT_Dependent = TesterPowerRole.Source;
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_675 && testObj.TestCaseEnum < ComplianceTestEnum.Test_681) //J.9.2.32,J.9.2.34 to J.9.2.36 
                    {
                        // Port types outside the listed ones, such as Consumer_Provider, leave the
                        // procedure as it was and the role at Unknown. The DRP test in the last
                        // branch is never reached, because DRP already matched the first branch.
                        if (pdPortType_VIF == USBPDDeviceType.DRP || pdPortType_VIF == USBPDDeviceType.Source)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                            downRole_DUT_Dependent = TesterPowerRole.Source;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.Sink)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU7;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.Cable_Chunk || pdPortType_VIF == USBPDDeviceType.Cable_NonChunk)
                        {
                            // Captive cable we need to transmit soft reset from tester side..Apply power to Tester
                            SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                            downRole_DUT_Dependent = TesterPowerRole.Source;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.Cable_None || pdPortType_VIF == USBPDDeviceType.NotConfigured || pdPortType_VIF == USBPDDeviceType.DRP)
                        {
                            // As in the validation chooser, Test_678 alone is brought up through
                            // BU1 for a device without a cable; both branches use the Source role.
                            if (testObj.TestCaseEnum == ComplianceTestEnum.Test_678)
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU1;
                                downRole_DUT_Dependent = TesterPowerRole.Source;
                            }
                            else
                            {
                                SetBringUp_ForConfiguration = BringUpProcedure.BU2;
                                downRole_DUT_Dependent = TesterPowerRole.Source;
                            }
                        }
                    }
                    else if (testObj.TestCaseEnum > ComplianceTestEnum.Test_682 && testObj.TestCaseEnum < ComplianceTestEnum.Test_685) //J.9.2.52,  J.9.2.53  
                    {
                        // Sink ports use BU3, cable ports BU10, and all remaining listed types
                        // BU5. Every port except Sink runs with a sink tester.
                        if (pdPortType_VIF == USBPDDeviceType.Sink)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU3;
                            downRole_DUT_Dependent = TesterPowerRole.Source;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.Cable_NonChunk || pdPortType_VIF == USBPDDeviceType.Cable_Chunk)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU10;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.DRP || pdPortType_VIF == USBPDDeviceType.Source || pdPortType_VIF == USBPDDeviceType.Cable_None)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU5;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                        else if (pdPortType_VIF == USBPDDeviceType.NotConfigured || pdPortType_VIF == USBPDDeviceType.Cable_Unknown)
                        {
                            SetBringUp_ForConfiguration = BringUpProcedure.BU5;
                            downRole_DUT_Dependent = TesterPowerRole.Sink;
                        }
                    }
                    else
                    {
                        // Unmatched tests only produce a debug log entry; the procedure stays as
                        // before and the role is stored as Unknown.
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_INFO, string.Format("Bring up procedure for {0} is not defined", testObj.TestCaseEnum.DeclaredName()), DebLogIdentifier.TestBench);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Runs after the catch, so an exception still stores a role, usually Unknown, and
            // replaces the role from the previous test.
            UpdateTesterPowerRole_TestCaseSpecific(downRole_DUT_Dependent);
            return SetBringUp_ForConfiguration;
        }

        /// <summary>
        /// Maps a procedure to a tester power role and stores it. The base mapping covers BU1 to
        /// BU11; BU8 maps only for the 489–491 test range, and BU12, BU13 and NA stay Unknown.
        /// Test-specific overrides are applied afterwards. Their lists do not overlap, so at most
        /// one fires. Example: buProc BU1 with Test_603 gives Sink from the mapping, then
        /// SinkProvider from the override.
        /// </summary>
        public TesterPowerRole GetDesiredTesterPowerRole_Configuration(TestCaseDetails testObj, BringUpProcedure buProc = BringUpProcedure.NA)
        {
            TesterPowerRole downRole_DUT_Dependent = TesterPowerRole.Unknown;
            try
            {
                if (buProc == BringUpProcedure.BU1)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Sink;
                }
                else if (buProc == BringUpProcedure.BU2)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Source;
                }
                else if (buProc == BringUpProcedure.BU3)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Unknown;
                }
                else if (buProc == BringUpProcedure.BU4)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Sink;
                }
                else if (buProc == BringUpProcedure.BU5)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Source;
                }
                else if (buProc == BringUpProcedure.BU6)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Source;
                }
                else if (buProc == BringUpProcedure.BU7)
                {
                    downRole_DUT_Dependent = TesterPowerRole.SourceSink;
                }
                else if (buProc == BringUpProcedure.BU8)
                {
                    if (testObj.TestCaseEnum > ComplianceTestEnum.Test_489 && testObj.TestCaseEnum < ComplianceTestEnum.Test_491)
                        downRole_DUT_Dependent = TesterPowerRole.SinkProvider;
                }
                else if (buProc == BringUpProcedure.BU9)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Unknown;
                }
                else if (buProc == BringUpProcedure.BU10)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Unknown;
                }
                else if (buProc == BringUpProcedure.BU11)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Sink;
                }
                // These overrides ignore buProc entirely, so they apply even when the procedure is
                // NA.
                if (testObj.TestCaseEnum == ComplianceTestEnum.Test_564 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_565 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_609 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_610)
                {
                    downRole_DUT_Dependent = TesterPowerRole.SourceSink;
                }
                if (testObj.TestCaseEnum == ComplianceTestEnum.Test_523 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_524 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_525 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_526 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_537 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_546 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_548)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Sink;
                }
                if (testObj.TestCaseEnum == ComplianceTestEnum.Test_529 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_530 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_603)
                {
                    downRole_DUT_Dependent = TesterPowerRole.SinkProvider;
                }
                if (testObj.TestCaseEnum == ComplianceTestEnum.Test_574 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_575 ||
                    testObj.TestCaseEnum == ComplianceTestEnum.Test_566)
                {
                    downRole_DUT_Dependent = TesterPowerRole.Source;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            UpdateTesterPowerRole_TestCaseSpecific(downRole_DUT_Dependent);
            return downRole_DUT_Dependent;
        }

        /// <summary>
        /// Builds the BU1 sequence in which the DUT is source: reset the board to normal operation,
        /// reset PD communication, load the tester's Request from the shared ReqMsg, then start
        /// tester communication. Each controller call rewrites m_databuffer_PDC, so its content is
        /// copied into the current message before the next call. On an exception, the messages
        /// built so far are returned.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_1_Bring_up_Source_UUT_Cfg()
        {
            FwMsgGrp objGrp = new FwMsgGrp();
            // Tester communication is disabled before building, and the last message turns it back
            // on only after the request is configured.
            objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Cmd_Board_Reset_Norm_Operation);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_RESETS_PD_communications);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Request Command
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                // The request comes from objPDCfgHelper.ReqMsg, so the PPS test ranges, which
                // replace that message, change what this sequence requests.
                objPDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_Tester_Sends_Request, Request_Cfg_Type.Send_Message_no_GoodCRC, objPDCfgHelper.ReqMsg, 3);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Enable Tester Communication After sending the packets
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Start_Or_Stop_Tester_Communication);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                // Only the final start message gets the longer 1000 transmit and receive-expect
                // timers; the setup messages use 5.
                fw.RxExpTimer = 1000;
                fw.TxTimer = 1000;
                objGrp.msgList.Add(fw);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objGrp.msgList;
        }
        /// <summary>
        /// Builds the BU2 sequence in which the tester is source: reset the board, set it as DRP,
        /// send source capabilities from Src_PDO, choose the cable emulation, configure a request,
        /// start communication, then insert an assertion-list timestamp marker. The first PDO's
        /// flags are changed in the shared Src_PDO list, so they persist for later builders.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_2_Bring_up_Sink_UUT_Cfg()
        {
            FwMsgGrp objGrp = new FwMsgGrp();
            objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Cmd_Board_Reset_Norm_Operation);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Set the Configuration as DRP
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TesterCmd_BoardType_As_DRP);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Command To set DualroleBit
                if (objPDCfgHelper.m_iDualRolePower == 0)
                    objPDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false;
                else
                    objPDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true;
                objPDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce 
                objPDCfgHelper.m_objPDCtrl.SetSourceCapabilities(objPDCfgHelper.Src_PDO, 5.0, 0.1, 5, 2.0, 5, 3.0);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Enable C cable by default
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                // With Ra enabled, the tester behaves as an extended-message cable with chunking
                // and with its C setting disabled; otherwise it emulates a USB PD cable with
                // extended-message support.
                if (ModuleHelper.Enable_Ra)
                    objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Behaviour_ExtendedAs_A_Cable_C_Disabled_Chunked);
                else
                    objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Extended_Message_Support_Emulated_Cable_USB_PD);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);
                objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;

                //Request Command
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_Tester_Sends_Request, Request_Cfg_Type.Send_Message_no_GoodCRC, objPDCfgHelper.ReqMsg, 3);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Enable Tester Communication After sending the packets
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Start_Or_Stop_Tester_Communication);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.RxExpTimer = 1000;
                fw.TxTimer = 1000;
                objGrp.msgList.Add(fw);

                //Mark the assertion message list timestamp after the Source Capabilities message
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                // The marker message is added last, after the start-communication message, and
                // keeps the same 1000 transmit timer.
                objPDCfgHelper.m_objPDCtrl.InsertAssertionMessageListTimestamp(0x01, 1);
                fw.TxTimer = 1000;
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                objGrp.msgList.Add(fw);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objGrp.msgList;
        }

        /// <summary>
        /// Builds the BU3 sequence for a cable-plug device. After chunking setup, it either enters
        /// VPD sink mode at message revision 2, or configures source bring-up and sink board mode.
        /// It then sets the VCONN voltage, enters unattached sink, starts DUT communication, masks
        /// transmit CRC errors and disables hard-reset sending. GenerateBU_Pakets passes only the
        /// voltage, so its path always leaves both flags false.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_3_Bring_up_Cable_Plug_UUT_Cfg(double dVConnVoltage, bool IsVPDDevice = false, bool Isvconn3V = false)
        {
            FwMsgGrp objGrp = new FwMsgGrp();
            objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Bring_up_Cfg_Cable_Plug_UUT_Chunking);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                fw.RxExpTimer = 5;
                objGrp.msgList.Add(fw);

                if (IsVPDDevice)
                {
                    FwMsgCfg fwVpd = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objPDCfgHelper.m_objPDCtrl.SetTesterMsgRevNum(2, true);
                    fwVpd.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                    fwVpd.TxTimer = 5;
                    fwVpd.RxExpTimer = 5;
                    objGrp.msgList.Add(fwVpd);

                    fwVpd = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Behaviour_As_Enter_VPD_Mode_Sink);
                    fwVpd.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                    fwVpd.TxTimer = 5;
                    fwVpd.RxExpTimer = 5;
                    objGrp.msgList.Add(fwVpd);
                }
                else
                {
                    // Discovery applications wait 2000 instead of 5 on the source bring-up step so
                    // the module can reject the DUT's soft reset after the contract, as the inline
                    // note states.
                    UInt32 soft_reset_reply_time = 5;
                    if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppType.DISCOVERY)
                        soft_reset_reply_time = 2000;
                    fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                    objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Bring_up_Cfg_Source_UUT);
                    fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                    fw.TxTimer = soft_reset_reply_time;//the module will reject the Softreset from DUT after contract
                    fw.RxExpTimer = soft_reset_reply_time;
                    objGrp.msgList.Add(fw);


                    fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                    objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Cmd_Board_As_Sink);
                    fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                    fw.TxTimer = 5;
                    fw.RxExpTimer = 5;
                    objGrp.msgList.Add(fw);
                }


                //VCONN Enable From Tester side
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce

                // Discovery applications set VCONN through the Gen2 call, with the remaining
                // channels at zero; other applications use SetVCONN_Voltage, which also takes the
                // 3 V option.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppType.DISCOVERY)
                {
                    objPDCfgHelper.m_objPDCtrl.SetTesterVCONNVoltageForGen2(dVConnVoltage, 0, 0, 0, 0, 0, 0);
                }
                else
                {
                    objPDCfgHelper.m_objPDCtrl.SetVCONN_Voltage(dVConnVoltage, Isvconn3V);
                }

                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                fw.RxExpTimer = 5;
                objGrp.msgList.Add(fw);

                //Enter into the Unattached.SNK
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Bring_up_Cfg_Tester_As_Sink_UnAttached);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                fw.RxExpTimer = 5;
                objGrp.msgList.Add(fw);

                //Enable DUT Communication
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Bring_up_Start_DUT_Communication);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                fw.RxExpTimer = 5;
                objGrp.msgList.Add(fw);

                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.MaskPacketErrors(MaskPacketError.MaskTx_CRC_Error);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                fw.RxExpTimer = 5;
                objGrp.msgList.Add(fw);

                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Behaviour_HardResetSendDisabled);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                fw.RxExpTimer = 5;
                objGrp.msgList.Add(fw);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objGrp.msgList;
        }

        /// <summary>
        /// Builds the BU4 sequence, where the DUT is a PPS source: reset the board and PD
        /// communication, optionally disable PPS auto requests, configure a PPS request from the
        /// shared ReqMsg, then start communication. It matches BU1 apart from the PPS request call
        /// and the optional auto-request block.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_4_Bring_up_Source_UUT_for_PPS_Test_Cfg()
        {
            objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgGrp objGrp = new FwMsgGrp();
            try
            {
                FwMsgCfg fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Cmd_Board_Reset_Norm_Operation);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_RESETS_PD_communications);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);
                //PPS Auto Request EnableDisable while Bringing up the source
                if (objPDCfgHelper.DisablePPSAutoReq)
                {
                    FwMsgCfg fw1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    objPDCfgHelper.m_objPDCtrl.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.PPS_Auto_Req_Disabled);
                    fw1.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                    fw1.TxTimer = 300;
                    fw1.RxExpTimer = 300;
                    objGrp.msgList.Add(fw1);

                    fw1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    objPDCfgHelper.m_objPDCtrl.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.EPR_Mode, VDM_CMD.Exit_Mode);

                    fw1.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                    objGrp.msgList.Add(fw1);

                }

                //Request Command
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.PD_Tester_Sends_Request, Request_Cfg_Type.Send_Message_no_GoodCRC, objPDCfgHelper.ReqMsg, 3);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                //Enable Tester Communication After sending the packets
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Start_Or_Stop_Tester_Communication);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.RxExpTimer = 1000;
                fw.TxTimer = 1000;
                objGrp.msgList.Add(fw);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objGrp.msgList;
        }

        /// <summary>
        /// Builds the BU5 sequence, where the DUT is a sink and the tester offers a fixed PDO plus
        /// one PPS PDO: reset, set DRP, rewrite Src_PDO, send source capabilities, start
        /// communication. The fixed PDO is set to 3 A and chunked. The shared Src_PDO list keeps
        /// the appended PPS entry and the changed first PDO for later builders, such as the BU2
        /// source capabilities.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_5_Bring_up_Sink_UUT_for_PPS_Test_Cfg()
        {
            FwMsgGrp objGrp = new FwMsgGrp();
            objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Cmd_Board_Reset_Norm_Operation);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TesterCmd_BoardType_As_DRP);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                // Tester communication is enabled only while the source-capability message is
                // built and is disabled again right after.
                objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = true;
                //Source Capabilities Command
                if (objPDCfgHelper.m_iDualRolePower == 0)
                    objPDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false;
                else
                    objPDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true;

                objPDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                objPDCfgHelper.Src_PDO[0].Current = 3;
                objPDCfgHelper.Src_PDO[0].Isunchunked = false;
                // PPS profiles left in the shared Src_PDO list by an earlier build are removed
                // before one is appended; index 1 assumes it lands second.
                for (int pdoIdx = objPDCfgHelper.Src_PDO.Count - 1; pdoIdx > 0; pdoIdx--)
                {
                    if (objPDCfgHelper.Src_PDO[pdoIdx].supplyType == PowerSupplyType.Programmable_Power_Supply)
                        objPDCfgHelper.Src_PDO.RemoveAt(pdoIdx);
                }
                // The appended PPS PDO is the profile that ValidatePPSField later expects in the
                // tester's source capabilities: 5.9 V maximum, 3.3 V minimum and 3 A.
                objPDCfgHelper.Src_PDO.Add(new PowerProfile(5.9, 3, true, PowerSupplyType.Programmable_Power_Supply, 0, ProgrammablePowerSupplyType.PPS, 0));
                objPDCfgHelper.Src_PDO[1].MinVoltage = 3.3;

                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetSourceCapabilities(objPDCfgHelper.Src_PDO, 5.0, 0.1, 5, 2.0, 5, 3.0);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.TxTimer = 5;
                objGrp.msgList.Add(fw);

                objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;

                //Enable Tester Communication After sending the packets
                fw = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//SendMessageOnce
                objPDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Start_Or_Stop_Tester_Communication);
                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fw.RxExpTimer = 1000;
                fw.TxTimer = 1000;
                objGrp.msgList.Add(fw);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objGrp.msgList;
        }

        /// <summary>
        /// Validates BU1 for each supported PD mode whose bring-up is BU1. It adds, per mode, a
        /// node with three steps: first Source_Capabilities timing, the DUT Accept, and the
        /// tSrcTransReq timing. The search is bounded by the mode's first AMS index and the index
        /// before the AMS that follows its PDC. A passing AMS is validated once; otherwise
        /// candidates are tried one by one. The return value starts false and is never changed
        /// here.
        /// </summary>
        public bool Validate_BU_1(PDTestResult testObj)
        {
            bool bIsValComplete = false;
            PDTestResult testResStep3 = null;//"First source capability timer"
            PDTestResult testResStep5 = null;//"DUT responded with accept message"
            PDTestResult testResStep6 = null;//"tSrcTransReq timer check"

            try
            {
                testObj.TestName = "COMMON.PROC.BU.1";
                // Modes are visited in the dictionary's enumeration order; propIdx is a position
                // in this list, not a mode key.
                List<KeyValuePair<int, PDModeDetails>> ConfigurationTestList = objValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.NONE;
                List<PDMessage> msgList = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                for (int propIdx = 0; propIdx < ConfigurationTestList.Count; propIdx++)
                {
                    if (ConfigurationTestList[propIdx].Value.BuProc != BringUpProcedure.BU1)
                        continue;

                    testResStep3 = new PDTestResult("First source capability timer", "COMMON.PROC.BU.1#1");
                    testResStep5 = new PDTestResult("DUT responded with accept message", "COMMON.PROC.BU.1#2");
                    testResStep6 = new PDTestResult("tSrcTransReq timer check", "COMMON.PROC.BU.1#3");

                    iStAMS = ConfigurationTestList[propIdx].Value.FirstAMSInd_CurrentMode;
                    // Example: if After_PDC_FirstAMSInd_CurrentMode is 0, the stop index becomes
                    // −1 and is replaced by the global stop index. BUHelper then adjusts it
                    // against the start index.
                    iSpAMS = ConfigurationTestList[propIdx].Value.After_PDC_FirstAMSInd_CurrentMode - 1;
                    if (iSpAMS < 0)
                    {
                        iSpAMS = ConfigurationTestList[propIdx].Value.GlobalAMSSpInd_CurrentMode;
                    }


                    iSpAMS = BUHelper.UpdateStopAMSIndex(iStAMS, iSpAMS);

                    rev = ConfigurationTestList[propIdx].Value.rev;
                    string strTestDesc = ConfigurationTestList[propIdx].Value.TestConditionName;
                    // The node name combines the revision and the mode's test condition, so
                    // several BU1 modes appear as separate entries under testObj.
                    PDTestResult tempRes = new PDTestResult("COMMON.PROC.BU.1 - " + rev.DeclaredName() + " " + strTestDesc, "");

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC);
                    // The first search asks for a source-to-Vbus state transition AMS with PASS
                    // status inside the range.
                    AtomicMessageSequence amsCurrent = objValHelper.GetDesiredAMS(param, false, 0, AMSStatus.PASS);

                    bool bNextAMS = false;//Get Next AMS

                    // A PASS AMS is validated exactly once, without retries; an AMS found but not
                    // PASS goes to the fallback path below.
                    if (amsCurrent != null && amsCurrent.AMSCompletionStatus == AMSStatus.PASS)
                    {
                        Validate_BU_1_TestSteps(out testResStep3, out testResStep5, out testResStep6, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref param, ref amsCurrent, ref bNextAMS, ConfigurationTestList[propIdx].Value.valFields);
                    }
                    else
                    {
                        // The fallback search uses the extra GetDesiredAMS flags to widen which
                        // candidates qualify.
                        amsCurrent = objValHelper.GetDesiredAMS(param, false, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);
                        // The fallback loop runs until a step marks validation complete or no
                        // further candidate AMS is returned. The steps method advances amsCurrent
                        // only on a first-cap failure; otherwise the loop moves to the next
                        // candidate itself while validation is not complete.
                        while (amsCurrent != null && !bNextAMS)
                        {
                            AtomicMessageSequence amsPrev = amsCurrent;
                            Validate_BU_1_TestSteps(out testResStep3, out testResStep5, out testResStep6, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref param, ref amsCurrent, ref bNextAMS, ConfigurationTestList[propIdx].Value.valFields);
                            if (!bNextAMS && amsCurrent == amsPrev)
                            {
                                // Moves past the candidate that just failed, so the next search
                                // starts from the following AMS index with the same stop index.
                                iStAMS = amsPrev.AmsIndex + 1;
                                param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC);
                                amsCurrent = objValHelper.GetDesiredAMS(param, false, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);
                            }
                        }
                    }
                    // Each step result goes to the helper with the missing-AMS text before it is
                    // attached, so steps that never ran still appear under the mode with an
                    // explanation.
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing.Please check the capture and confirm the failure");

                    // Result tree: testObj holds one node per mode, and each node holds its step
                    // results.
                    tempRes.AddTest(testResStep3);
                    tempRes.AddTest(testResStep5);
                    tempRes.AddTest(testResStep6);
                    testObj.AddTest(tempRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bIsValComplete;
        }

        /// <summary>
        /// Checks one BU1 candidate AMS. The out results are recreated on every call, so only the
        /// last candidate's steps are reported. bIsValComplete tells the caller to stop trying
        /// candidates, and is set after a missing request, a missing Accept, a failed PS_RDY timing
        /// or a missing Source_Capabilities. When the first-capability step fails, amsCurrent moves
        /// to the next matching AMS, letting the caller's loop detect progress.
        /// </summary>
        private void Validate_BU_1_TestSteps(out PDTestResult testResStep3, out PDTestResult testResStep5, out PDTestResult testResStep6,
            ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent,
            ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testResStep3 = new PDTestResult("First source capability timer", "COMMON.PROC.BU.1#1");
            testResStep5 = new PDTestResult("DUT responded with accept message", "COMMON.PROC.BU.1#2");
            testResStep6 = new PDTestResult("tSrcTransReq timer check", "COMMON.PROC.BU.1#3");
            try
            {
                // An AMS without elements marks the first step Fail with the missing-AMS text;
                // nothing else is checked.
                if (amsCurrent != null && amsCurrent.ExpAMS.AmsElement.Count > 0)
                {
                    int packetIndex = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    PDMessage msgSourceCapDUT = null;
                    // Packet index 0 is treated like an out-of-range index, so a message at
                    // position 0 is never used.
                    if (packetIndex > 0 && packetIndex < msgList.Count)
                        msgSourceCapDUT = msgList[packetIndex];
                    if (msgSourceCapDUT != null)
                    {
                        testResStep3.MapPacketDetails(msgSourceCapDUT);

                        // EPR tests in the range ModuleHelper checks use a 3.0 limit instead of
                        // tSafe0V_Max for the backward search on the Vbus channel.
                        double dTimeOutOcc = PDSpecLimits.tSafe0V_Max;
                        if (ModuleHelper.CheckEPRTestCaseEnumRange(SelectedTestCase))
                            dTimeOutOcc = 3.0;
                        long lClkTick = objValHelper.GetClockTickForValue_InReverse((int)LSADC_Channel.Vbus, msgSourceCapDUT.dStartTime,
                            1.0, dTimeOutOcc);
                        double expStTime = objValHelper.GetTimeForTicks(lClkTick);
                        // The measured time is the Source_Capabilities start minus the Vbus-up
                        // time found by the backward search. Example: a Vbus rise at 1.20 s and
                        // Source_Capabilities at 1.35 s give 0.15, which is checked against 0 to
                        // tFirstSourceCap_Max times 1000.
                        double actualTimeDiff = msgSourceCapDUT.dStartTime - expStTime;

                        testResStep3.UpdateTestDesc(string.Format("Vbus up time: {0}s and {1} time: {2}s at protocol index #{3}", expStTime.ToString("#0.###"),
                            MsgType.Source_Capabilities.DeclaredName(), msgSourceCapDUT.dStartTime.ToString("#0.###"), msgSourceCapDUT.ActualGlobalIndex));

                        objValHelper.ValidateTimeDiff(testResStep3, 0, PDSpecLimits.tFirstSourceCap_Max * 1000d, actualTimeDiff);

                        // Only a non-PASS AMS is re-examined; CheckCurrentStateTransition may swap
                        // it for a later AMS of the same kind before the remaining elements are
                        // read.
                        if (amsCurrent.AMSCompletionStatus != AMSStatus.PASS)
                            amsCurrent = CheckCurrentStateTransition(msgList, packetIndex, amsCurrent);

                        int pdoIndex = 0;
                        // Element 1 of the AMS must be the tester's Request; a missing or
                        // different message fails the mode and ends the candidate search.
                        if (amsCurrent.ExpAMS.AmsElement.Count > 1)
                        {
                            packetIndex = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage msgTesterRequest = null;
                            if (packetIndex > 0 && packetIndex < msgList.Count)
                                msgTesterRequest = msgList[packetIndex];
                            if (msgTesterRequest != null && msgTesterRequest.msgType == MsgType.Request)
                            {
                                // The revision check may itself end the search through the value
                                // it returns.
                                bIsValComplete = objValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgTesterRequest);

                                if (msgTesterRequest.PdoList.Count > 0)
                                {

                                    // Only the first PDO of the request is inspected. Mismatches
                                    // fail the mode node, not one of the three steps. The
                                    // unchunked-extended flag is compared only for revision 3.0.
                                    PDOElement usbCommCap = msgTesterRequest.PdoList[pdoIndex].GetPDOElement(PDOEnum.USB_Communications_Capable);
                                    if (usbCommCap.ParamValue != (uint)fieldval.bUsbCommCapable)
                                    {
                                        res.UpdateTestResult(TestResult.Fail);
                                        res.UpdateTestDesc(string.Format("Mismatch in USB_Communications_Capable Expected: {0} and obtained: {1}", fieldval.bUsbCommCapable, usbCommCap.ParamValue));

                                    }
                                    if (rev == PD_Spec_Revision.REV_3_0)
                                    {
                                        PDOElement unCh_Msg_Cap = msgTesterRequest.PdoList[pdoIndex].GetPDOElement(PDOEnum.Unchunked_Extended_Msg_Support);
                                        if (unCh_Msg_Cap.ParamValue != (uint)fieldval.bIsUnChunked)
                                        {
                                            res.UpdateTestResult(TestResult.Fail);
                                            res.UpdateTestDesc(string.Format("Mismatch in Unchunked_Extended_Msg_Support Expected: {0} and obtained: {1}", fieldval.bIsUnChunked, unCh_Msg_Cap.ParamValue));

                                        }
                                    }
                                }
                                else
                                {
                                    res.UpdateTestResult(TestResult.Fail);
                                    res.UpdateTestDesc("Tester's request packet payload is missing");
                                }
                            }
                            else
                            {
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc("Tester failed to initiate request");
                                bIsValComplete = true;
                            }
                        }
                        else
                        {
                            bIsValComplete = true;
                            res.UpdateTestResult(TestResult.Fail);
                            res.UpdateTestDesc("Tester failed to initiate request");
                        }

                        // The Accept and PS_RDY steps run only if nothing above ended validation.
                        if (!bIsValComplete)
                        {
                            int indAMS = 2;
                            packetIndex = amsCurrent.ExpAMS.AmsElement[indAMS].ObtainedPDMsgIndex;
                            PDMessage msgDutAccept = (packetIndex > 0) ? msgList[packetIndex] : null;

                            bool bIsSrcCp = false;
                            bool bWaitValComplete = false;

                            // When element 2 is present but is not an Accept, ValidateWaitMessage
                            // searches the range again for it. If that search reports completion,
                            // the Accept step is marked Incomplete rather than Pass.
                            if (msgDutAccept != null && msgDutAccept.msgType != MsgType.Accept)
                                msgDutAccept = objValHelper.ValidateWaitMessage(msgList, iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC, ref bWaitValComplete, false, indAMS);

                            if (msgDutAccept != null && !bWaitValComplete && msgDutAccept.msgType == MsgType.Accept)
                            {
                                testResStep5.UpdateTestResult(TestResult.Pass);
                                testResStep5.UpdateTestDesc(string.Format("{0} sent {1} message at protocol index {2}.", OriginType.DUT.DeclaredName(), MsgType.Accept.DeclaredName(), msgDutAccept.ActualGlobalIndex));
                            }
                            else
                            {
                                testResStep5.UpdateTestResult(TestResult.Incomplete);
                                testResStep5.UpdateTestDesc(string.Format("{0} didn't sent the {1} message.", OriginType.DUT.DeclaredName(), MsgType.Accept.DeclaredName()));
                            }
                            // The PS_RDY timing needs a fourth AMS element. A result other than
                            // Pass ends the candidate search, whereas a Pass lets the caller keep
                            // looking.
                            if (testResStep5.TestResult == TestResult.Pass)
                            {
                                if (amsCurrent.ExpAMS.AmsElement.Count > 3)
                                {
                                    int indPskRdy = 3;
                                    packetIndex = amsCurrent.ExpAMS.AmsElement[indPskRdy].ObtainedPDMsgIndex;
                                    bIsValComplete = BUHelper.PDC_PSRVal(testResStep6, msgList, bIsValComplete, msgDutAccept, packetIndex, bIsSrcCp);
                                    if (!(testResStep6.TestResult == TestResult.Pass))
                                    {
                                        bIsValComplete = true;
                                    }
                                }
                                else
                                {
                                    testResStep6.UpdateTestDesc(string.Format("UUT failed to send {0} message", MsgType.PS_RDY.DeclaredName()));
                                    testResStep6.UpdateTestResult(TestResult.Incomplete);
                                }

                            }
                            else
                            {
                                bIsValComplete = true;
                            }
                        }
                    }
                    else
                    {
                        // No Source_Capabilities at element 0 leaves the first step Incomplete and
                        // stops the search, because no timing can be measured.
                        testResStep3.UpdateTestResult(TestResult.Incomplete);
                        testResStep3.UpdateTestDesc("DUT failed to initiate source capability packet");
                        bIsValComplete = true;
                    }
                }
                else
                {
                    testResStep3.UpdateTestResult(TestResult.Fail);
                    testResStep3.UpdateTestDesc("BU AMS is missing");
                }
                // Only a failed first step moves the caller's AMS forward; this search uses the
                // default GetDesiredAMS options.
                if (testResStep3.TestResult == TestResult.Fail)
                {
                    iStAMS = amsCurrent.AmsIndex + 1;
                    param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC);
                    amsCurrent = objValHelper.GetDesiredAMS(param);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates BU2, where the DUT is a sink that must answer the tester's capabilities with a
        /// Request, for each mode whose bring-up is BU2. A single step per mode is filled by the
        /// helper's Validate_PDC_TstrSrc_BU2, first on the preferred AMS, otherwise across fallback
        /// candidates. For Test_668 with no candidate at all, the loop stops and the remaining
        /// modes get no node. The return value is always false.
        /// </summary>
        public bool Validate_BU_2(PDTestResult testObj, ComplianceTestEnum en)
        {
            bool bRetVal = false;
            try
            {
                testObj.TestName = "COMMON.PROC.BU.2";
                List<AtomicMessageSequence> amsLi = objPDCfgHelper.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> ConfigurationTestList = objValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.NONE;
                List<PDMessage> msgList = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                for (int propIdx = 0; propIdx < ConfigurationTestList.Count; propIdx++)
                {
                    if (ConfigurationTestList[propIdx].Value.BuProc != BringUpProcedure.BU2)
                        continue;
                    PDTestResult testResStep3;
                    testResStep3 = new PDTestResult("UUT should respond with request", "COMMON.PROC.BU.2#1");
                    iStAMS = ConfigurationTestList[propIdx].Value.FirstAMSInd_CurrentMode;
                    iSpAMS = ConfigurationTestList[propIdx].Value.After_PDC_FirstAMSInd_CurrentMode - 1;
                    if (iSpAMS < 0)
                    {
                        iSpAMS = ConfigurationTestList[propIdx].Value.GlobalAMSSpInd_CurrentMode;
                    }
                    if (iSpAMS < 0)
                    {
                        iSpAMS = ConfigurationTestList[propIdx].Value.GlobalAMSSpInd_CurrentMode;
                    }

                    iSpAMS = BUHelper.UpdateStopAMSIndex(iStAMS, iSpAMS);
                    rev = ConfigurationTestList[propIdx].Value.rev;
                    string strTestDesc = ConfigurationTestList[propIdx].Value.TestConditionName;
                    PDTestResult tempRes = new PDTestResult("COMMON.PROC.BU.2 - " + rev.DeclaredName() + " " + strTestDesc, "");

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC);
                    AtomicMessageSequence amsCurrent = objValHelper.GetDesiredAMS(param, true, 0, AMSStatus.PASS, true);
                    bool bIsValComplete = false;
                    string addnMessage_NC = "";
                    if (amsCurrent != null)
                    {
                        // The step assertion text is passed in, so the helper can recreate the
                        // step with the same description.
                        BUHelper.Validate_PDC_TstrSrc_BU2(out testResStep3, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref param, ref amsCurrent, ref bIsValComplete,
                            ConfigurationTestList[propIdx].Value.valFields, testResStep3.TestAssertionDesc, en);
                    }
                    else
                    {
                        GetDesiredAMS_Param paramtest = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC);
                        AtomicMessageSequence amsTestStep = objValHelper.GetDesiredAMS(param, true, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);
                        if (amsTestStep == null && en == ComplianceTestEnum.Test_668)
                        {
                            break;
                        }
                        // Each round validates the current candidate, fetches the next one from
                        // the updated parameters, and scans the assertion messages within the next
                        // candidate's global span for an alert.
                        while (amsTestStep != null && !bIsValComplete)
                        {
                            iStAMS = amsTestStep.AmsIndex;
                            paramtest = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.State_Transition_Source_to_Vbus_wo_GC);
                            BUHelper.Validate_PDC_TstrSrc_BU2(out testResStep3, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref paramtest, ref amsTestStep, ref bIsValComplete,
                            ConfigurationTestList[propIdx].Value.valFields, testResStep3.TestAssertionDesc, en);
                            amsTestStep = objValHelper.GetDesiredAMS(paramtest, true, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);

                            if (amsTestStep != null)
                            {
                                // An implicit-contract alert found in the next candidate's span
                                // adds a reason to the missing-AMS text. Example: "BU AMS is
                                // missing because the DUT is drawing more current than requested.
                                // Please check the capture and confirm the failure".
                                List<PDMessage> alertMsgList = objPDCfgHelper.StrmServ.GetAssertionMsgs;
                                for (int k = amsTestStep.GlobalStIndex; k < amsTestStep.GlobalSpIndex; k++)
                                {
                                    if (alertMsgList[k] != null)
                                    {
                                        if (alertMsgList[k].msgTypeSec == MsgTypeSec.Receive_Alert_DMSG_Sent_Other_Than_Explicit_Contract_If_in_Implicit_Contract)
                                        {
                                            addnMessage_NC = " because the DUT is drawing more current than requested.";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing" + addnMessage_NC + ". Please check the capture and confirm the failure");

                    tempRes.AddTest(testResStep3);
                    testObj.AddTest(tempRes);

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Validates BU3, the cable-plug bring-up, for each mode whose bring-up is BU3. Within the
        /// mode's packet range, it takes the first control message that is neither Soft_Reset nor
        /// Hard_Reset, checks Vbus against vSafe5V over that message's duration, then checks the
        /// VPD Vbus level against the mode's Vconn level. If no such message exists, the node is
        /// added without any result set.
        /// </summary>
        public bool Validate_BU_3(PDTestResult testObj)
        {

            bool bRetVal = false;
            try
            {
                testObj.TestName = "COMMON.PROC.BU.3";
                List<KeyValuePair<int, PDModeDetails>> ConfigurationTestList = objValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> msgList = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                PD_Spec_Revision rev = PD_Spec_Revision.NONE;
                for (int propIdx = 0; propIdx < ConfigurationTestList.Count; propIdx++)
                {
                    if (ConfigurationTestList[propIdx].Value.BuProc != BringUpProcedure.BU3)
                        continue;
                    int iStAMS;
                    int iSpAMS;
                    objValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(propIdx, out iStAMS, out iSpAMS, msgList);
                    rev = ConfigurationTestList[propIdx].Value.rev;

                    string strTestDesc = "";
                    // Cable_NonChunk devices are labelled by their Vconn level; other devices by
                    // their chunking details.
                    if (ModuleHelper.DUTType != USBPDDeviceType.Cable_NonChunk)
                        strTestDesc = BUHelper.GetChunkingDetails(ConfigurationTestList, propIdx, strTestDesc);
                    else
                        strTestDesc = string.Format(" {0}", ConfigurationTestList[propIdx].Value.VconnLev.DeclaredName());
                    PDTestResult tempRes = new PDTestResult("COMMON.PROC.BU.3 - " + rev.DeclaredName() + " " + strTestDesc, "");

                    if (iStAMS >= 0 && iSpAMS >= 0)
                    {
                        for (int iPktInd = iStAMS; iPktInd <= iSpAMS; iPktInd++)
                        {
                            PDMessage msg = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iPktInd];
                            // A message is skipped unless it is a control message other than
                            // Soft_Reset; Hard_Reset is skipped as well. Example: an Accept
                            // qualifies, while a data message or a Soft_Reset moves on to the next
                            // packet.
                            if (!(msg.m_MsgCategory == MsgCatagory.Control && msg.msgType != MsgType.Soft_Reset) || msg.msgType == MsgType.Hard_Reset)
                                continue;
                            double dTimeDiff = msg.dStopTime - msg.dStartTime;
                            LSADC_Channel ExpChannel = LSADC_Channel.Vbus;
                            double VConTimeStamp = msg.dStartTime;

                            double minVal = PDSpecLimits.vSafe5V_Min;//5V-5%
                            double maxVal = PDSpecLimits.vSafe5V_Max;//5V+5%
                            // The average is taken from the message start over its own duration,
                            // so a very short message gives a short averaging window.
                            ValidateVoltageRange(tempRes, dTimeDiff, ExpChannel, VConTimeStamp, minVal, maxVal);
                            double expVconnVlt = 0;
                            expVconnVlt = GetExpVCONNVoltage(ConfigurationTestList[propIdx].Value.VconnLev, tempRes, expVconnVlt);
                            ExpChannel = LSADC_Channel.Vbus_VPD;
                            // The VPD entry marker is searched in the whole capture, not only in
                            // this mode's range. The max variant switches the measured channel to
                            // Vbus_VPD_Max.
                            PDMessage msgVpd = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x=> x.msgTypeSec == MsgTypeSec.Enter_VPD_Mode_Vbus_VPD_min_Source_driven_to_vSafe5V
                            || x.msgTypeSec == MsgTypeSec.Enter_VPD_Mode_Vbus_VPD_max_Source_driven_to_vSafe5V);
                            if (msgVpd != null)
                            {
                                if (msgVpd.msgTypeSec == MsgTypeSec.Enter_VPD_Mode_Vbus_VPD_max_Source_driven_to_vSafe5V)
                                    ExpChannel = LSADC_Channel.Vbus_VPD_Max;
                                if (expVconnVlt > 0)
                                {
                                    // The tolerance is ±0.3 V around the expected level. Example:
                                    // FOUR_8 gives 4.75, so 4.45–5.05 V passes; an unknown level
                                    // gives 0 and the check is skipped.
                                    minVal = expVconnVlt - 0.3;
                                    maxVal = expVconnVlt + 0.3;
                                    ValidateVoltageRange(tempRes, dTimeDiff, ExpChannel, VConTimeStamp, minVal, maxVal, false);
                                }
                            }
                            else
                            {
                                tempRes.UpdateTestResult(TestResult.Fail);
                                tempRes.UpdateTestDesc("Couldn't validate Vconn level");
                            }
                            // Only the first qualifying control message is measured; the scan
                            // stops after it.
                            break;
                        }
                    }

                    testObj.AddTest(tempRes);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Averages ExpChannel from StTime over TimeDiff and sets Pass when the average lies within
        /// the inclusive limits, otherwise Fail. A later call overwrites an earlier result on the
        /// same object, so with several checks the last one decides. The description is written in
        /// both modes; AddDesc false also writes it to the debug log.
        /// </summary>
        private static void ValidateVoltageRange(PDTestResult TestCond, double TimeDiff, LSADC_Channel ExpChannel, double StTime, double MinVlt, double MaxVlt, bool AddDesc = true)
        {
            try
            {
                double actualVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ExpChannel, StTime, TimeDiff, true);
                if (actualVal >= MinVlt && actualVal <= MaxVlt)
                {
                    TestCond.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    TestCond.UpdateTestResult(TestResult.Fail);
                }
                if(AddDesc)
                    TestCond.UpdateTestDesc(string.Format("{0} Obtained Voltage: {1}V. Expected Min: {2} ",
                        ExpChannel.DeclaredName(), actualVal.ToString("#0.###"), MinVlt.ToString("#0.###")) + "and Max: " + MaxVlt.ToString("#0.###"));
                else
                {
                    TestCond.UpdateTestDesc(string.Format("{0} Obtained Voltage: {1}V. Expected Min: {2} ",
                        ExpChannel.DeclaredName(), actualVal.ToString("#0.###"), MinVlt.ToString("#0.###")) + "and Max: " + MaxVlt.ToString("#0.###"));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_INFO, string.Format("{0} Obtained Voltage: {1}V. Expected Min: {2} ",
                        ExpChannel.DeclaredName(), actualVal.ToString("#0.###"), MinVlt.ToString("#0.###")) + "and Max: " + MaxVlt.ToString("#0.###"), DebLogIdentifier.TestBench);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Maps a Vconn level to the expected voltage. VPD callers expect 3 V instead of 2.75 V for
        /// TWO_7 and 5.5 V instead of 5.75 V for FIVE_75. An unmapped level fails testCond and
        /// returns the value passed in, which callers set to 0 so their range check is skipped.
        /// </summary>
        private double GetExpVCONNVoltage(AppFrameWork.VconnVoltage vconnVolt, PDTestResult testCond,double expVconnVlt, bool isVPD=false)
        {
            try
            {
                switch (vconnVolt)
                {
                    case VconnVoltage.TWO_7:
                        if (isVPD)
                            expVconnVlt = 3;
                        else
                            expVconnVlt = 2.75;
                        break;
                    case VconnVoltage.FOUR_3:
                        expVconnVlt = 4.25;
                        break;
                    case VconnVoltage.FOUR_8:
                        expVconnVlt = 4.75;
                        break;
                    case VconnVoltage.FIVE_75:
                        if (isVPD)
                            expVconnVlt = 5.5;
                        else
                            expVconnVlt = 5.75;
                        break;
                    case VconnVoltage.FIVE_5:
                        expVconnVlt = 5.5;
                        break;
                    default:
                        testCond.UpdateTestResult(TestResult.Fail);
                        testCond.UpdateTestDesc("Expected Vconn level is missing");
                        break;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return expVconnVlt;
        }

        /// <summary>
        /// Validates BU4, the PPS source bring-up, for each mode whose bring-up is BU4, with the
        /// same three steps as BU1 plus checks of the PPS request. The mode node's name carries
        /// chunking details in the PPS form. The first search prefers a PASS AMS; otherwise
        /// fallback candidates are tried until one completes validation. The return value is always
        /// false.
        /// </summary>
        public bool Validate_BU_4(PDTestResult testObj)
        {
            bool bRetVal = false;
            try
            {
                testObj.TestName = "COMMON.PROC.BU.4";
                List<AtomicMessageSequence> amsLi = objPDCfgHelper.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> ConfigurationTestList = objValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.NONE;
                List<PDMessage> msgList = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                for (int propIdx = 0; propIdx < ConfigurationTestList.Count; propIdx++)
                {
                    if (ConfigurationTestList[propIdx].Value.BuProc != BringUpProcedure.BU4)
                        continue;
                    PDTestResult testResStep3, testResStep5, testResStep6;
                    testResStep3 = new PDTestResult("First source capability timer", "COMMON.PROC.BU.4#1");
                    testResStep5 = new PDTestResult("DUT responded with accept message", "COMMON.PROC.BU.4#2");
                    testResStep6 = new PDTestResult("tSrcTransReq timer check", "COMMON.PROC.BU.4#3");
                    iStAMS = ConfigurationTestList[propIdx].Value.FirstAMSInd_CurrentMode;
                    iSpAMS = ConfigurationTestList[propIdx].Value.After_PDC_FirstAMSInd_CurrentMode - 1;
                    if (iSpAMS < 0)
                    {
                        iSpAMS = ConfigurationTestList[propIdx].Value.GlobalAMSSpInd_CurrentMode;
                    }

                    iSpAMS = BUHelper.UpdateStopAMSIndex(iStAMS, iSpAMS);
                    rev = ConfigurationTestList[propIdx].Value.rev;
                    string strTestDesc = "";
                    strTestDesc = BUHelper.GetChunkingDetails(ConfigurationTestList, propIdx, strTestDesc,true);
                    PDTestResult tempRes = new PDTestResult("COMMON.PROC.BU.4 - " + rev.DeclaredName() + " " + strTestDesc, "");

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS);
                    AtomicMessageSequence amsCurrent = objValHelper.GetDesiredAMS(param, false, 0, AMSStatus.PASS, true);
                    bool bIsValComplete = false;
                    if (amsCurrent != null)
                    {
                        Validate_BU_4_TestSteps(out testResStep3, out testResStep5, out testResStep6, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref param, ref amsCurrent, ref bIsValComplete, ConfigurationTestList[propIdx].Value.valFields);
                    }
                    else
                    {
                        GetDesiredAMS_Param paramtest = new GetDesiredAMS_Param(Convert.ToInt32(iStAMS), iSpAMS);
                        AtomicMessageSequence amsTestStep = objValHelper.GetDesiredAMS(paramtest, false, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);

                        // The steps method advances amsTestStep itself, so the next search
                        // restarts from the index of the AMS it moved to.
                        while (amsTestStep != null && !bIsValComplete)
                        {
                            Validate_BU_4_TestSteps(out testResStep3, out testResStep5, out testResStep6, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref paramtest, ref amsTestStep, ref bIsValComplete, ConfigurationTestList[propIdx].Value.valFields);
                            if (amsTestStep != null)
                                iStAMS = amsTestStep.AmsIndex;
                            paramtest = new GetDesiredAMS_Param(Convert.ToInt32(iStAMS), iSpAMS);
                            amsTestStep = objValHelper.GetDesiredAMS(paramtest, false, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);
                        }
                    }
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing. Please check the capture and confirm the failure");

                    tempRes.AddTest(testResStep3);
                    tempRes.AddTest(testResStep5);
                    tempRes.AddTest(testResStep6);
                    testObj.AddTest(tempRes);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Checks one BU4 candidate: first Source_Capabilities timing, presence of an APDO, the
        /// tester's PPS Request fields, the DUT Accept, and the PS_RDY transition timing. Elements
        /// 0 to 3 are read by position. A Pass on the PS_RDY timing ends the search. On the normal
        /// path the AMS advances to the next PASS match at the end.
        /// </summary>
        private void Validate_BU_4_TestSteps(out PDTestResult testResStep3, out PDTestResult testResStep5, out PDTestResult testResStep6,
            ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent
            , ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testResStep3 = new PDTestResult("First source capability timer", "COMMON.PROC.BU.4#1");
            testResStep5 = new PDTestResult("DUT responded with accept message", "COMMON.PROC.BU.4#2");
            testResStep6 = new PDTestResult("tSrcTransReq timer check", "COMMON.PROC.BU.4#3");
            if (amsCurrent != null)
            {
                int packetIndex = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                PDMessage msgSourceCapDUT = null;
                if (packetIndex > 0 && packetIndex < msgList.Count)
                    msgSourceCapDUT = msgList[packetIndex];
                if (msgSourceCapDUT != null)
                {
                    testResStep3.MapPacketDetails(msgSourceCapDUT);
                    testResStep3.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, 
                        msgSourceCapDUT.ActualGlobalIndex));
                    long lClkTick = objValHelper.GetClockTickForValue_InReverse((int)LSADC_Channel.Vbus, msgSourceCapDUT.dStartTime, 
                        1.0, PDSpecLimits.tSafe0V_Max);
                    double expStTime = objValHelper.GetTimeForTicks(lClkTick);
                    double actualTimeDiff = msgSourceCapDUT.dStartTime - expStTime;
                    objValHelper.ValidateTimeDiff(testResStep3, 0, PDSpecLimits.tFirstSourceCap_Max * 1000d, actualTimeDiff);
                    if (msgSourceCapDUT.PdoList.Count > 0)
                    {
                        PDOElement pdoPPS = null;
                        for (int pdoINd = 0; pdoINd < msgSourceCapDUT.PdoList.Count; pdoINd++)
                        {
                            PDOData pdo = msgSourceCapDUT.PdoList[pdoINd];
                            // The DUT PDOs are scanned for the first one whose PDO_Type field
                            // equals 3.
                            pdoPPS = pdo.ElementList.Find(x => x.PdoType == PDOEnum.PDO_Type && x.ParamValue == 3);
                            if (pdoPPS != null)
                            {
                                break;
                            }
                        }
                        // Without such a PDO, both later steps are marked Pass and the method
                        // returns at once, skipping the request checks and leaving amsCurrent and
                        // bIsValComplete unchanged.
                        if(pdoPPS == null)
                        {
                            res.UpdateTestDesc("Step-4: DUT's power profile doesn't have APDO");
                            testResStep5.UpdateTestResult(TestResult.Pass);
                            testResStep6.UpdateTestResult(TestResult.Pass);
                            return;
                        }
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Fail);
                        res.UpdateTestDesc("DUT's source capability PDO is not updated properly");
                    }
                    packetIndex = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage msgTestRequest = null;
                    if (packetIndex > 0 && packetIndex < msgList.Count)
                        msgTestRequest = msgList[packetIndex];
                    if (msgTestRequest != null && msgTestRequest.msgType == MsgType.Request)
                    {
                        bIsValComplete = objValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgTestRequest);

                        if (msgTestRequest.PdoList.Count > 0)
                        {
                            // Request checks on the first PDO: No_USB_Suspend must be 0,
                            // USB_Communications_Capable must match the VIF-derived value,
                            // Capability_Mismatch must be 1, and for revision 3.0 the unchunked
                            // flag must match. Each mismatch fails the mode node with its own
                            // description.
                            PDOElement adpo_LE = msgTestRequest.PdoList[0].GetPDOElement(PDOEnum.No_USB_Suspend);

                            if (adpo_LE.ParamValue != 0)
                            {
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc(string.Format("Mismatch in {0} Expected: 0 and obtained: {1}",
                                    PDOEnum.No_USB_Suspend.DeclaredName(), adpo_LE.ParamValue));
                            }
                            PDOElement adpo_UsbCommCap = msgTestRequest.PdoList[0].GetPDOElement(PDOEnum.USB_Communications_Capable);
                            if (adpo_UsbCommCap.ParamValue != (uint)fieldval.bUsbCommCapable)
                            {
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc(string.Format("Mismatch in {0} Expected: {1} and obtained: {2}",
                                    PDOEnum.USB_Communications_Capable.DeclaredName(), fieldval.bUsbCommCapable, adpo_UsbCommCap.ParamValue));

                            }
                            PDOElement adpo_CapMismatch = msgTestRequest.PdoList[0].GetPDOElement(PDOEnum.Capability_Mismatch);
                            if (adpo_CapMismatch.ParamValue != 1)
                            {
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc(string.Format("Mismatch in {0} Expected: 1 and obtained: {1}",
                                    PDOEnum.Capability_Mismatch.DeclaredName(), adpo_CapMismatch.ParamValue));

                            }
                            if (rev == PD_Spec_Revision.REV_3_0)
                            {
                                PDOElement unCh_Msg_Cap = msgTestRequest.PdoList[0].GetPDOElement(PDOEnum.Unchunked_Extended_Msg_Support);
                                if (unCh_Msg_Cap.ParamValue != (uint)fieldval.bIsUnChunked)
                                {
                                    res.UpdateTestResult(TestResult.Fail);
                                    res.UpdateTestDesc(string.Format("Mismatch in {0} Expected: {1} and obtained: {2}", 
                                        PDOEnum.Unchunked_Extended_Msg_Support.DeclaredName(), fieldval.bIsUnChunked, unCh_Msg_Cap.ParamValue));

                                }
                            }
                            uint expected_OpV = 0;
                            uint expected_OpI = 0;
                            PDOElement apdo_op_volt_PDC = msgTestRequest.PdoList[0].GetPDOElement(PDOEnum.Voltage);
                            double expectedVBUSVoltage = 5;//Set Voltage for Behaviour
                            PDOElement apdo_op_curr_PDC = msgTestRequest.PdoList[0].GetPDOElement(PDOEnum.Operating_Current);
                            // The expected values depend on the first DUT PPS profile with at
                            // least 1 A and at least 5 V. A match found past position 0 sets the
                            // expected voltage and current fields to 250 and 20. A match at
                            // position 0, or no match, leaves both at 0, so any non-zero request
                            // field fails below.
                            int index=objValHelper.srcPowProf_DUT.FindIndex(0, x => x.supplyType == PowerSupplyType.Programmable_Power_Supply 
                            && x.Current >= 1 && x.Voltage>=expectedVBUSVoltage);
                            if(index>0)
                            {
                                PowerProfile sortedPdo= objValHelper.srcPowProf_DUT[index];
                                if (sortedPdo.Current >= 1 && sortedPdo.Voltage>=expectedVBUSVoltage)
                                {
                                    expected_OpV = 250;
                                    expected_OpI = 20;
                                }
                                else
                                {
                                    expected_OpI = (uint)(sortedPdo.Current);
                                    expected_OpV = (uint)(sortedPdo.Voltage);
                                    testResStep3.UpdateTestResult(TestResult.Inconclusive);
                                    testResStep3.UpdateTestDesc("DUT's source power profile doesn't contain APDO with current 1A and voltage 4V");
                                }
                            }

                            //Validate, whether APDO has been requested 
                            bool IsApdoRequest= BUHelper.IsApdoRequest(msgSourceCapDUT, msgTestRequest);

                            if (!IsApdoRequest)
                            {
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc("Tester's request packet contains non-APDO element");

                            }
                            else
                            {
                                if (apdo_op_volt_PDC.ParamValue != expected_OpV)
                                {
                                    res.UpdateTestResult(TestResult.Fail);
                                    res.UpdateTestDesc(string.Format("Voltage in tester's request packet is incorrect. Expected: {0}units , obtained: {1}", expected_OpV,
                                        apdo_op_volt_PDC.ParamValue));

                                }
                                if (apdo_op_curr_PDC.ParamValue != expected_OpI)
                                {
                                    res.UpdateTestResult(TestResult.Fail);
                                    res.UpdateTestDesc(string.Format("Operating current in tester's request packet is incorrect. Expected: {0}units , obtained: {1}",
                                        expected_OpI, apdo_op_curr_PDC.ParamValue));

                                }
                            }
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Fail);
                            res.UpdateTestDesc("Tester's request packet payload is missing");
                        }
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Fail);
                        res.UpdateTestDesc("Tester failed to initiate request");
                        bIsValComplete = true;
                    }
                    // An Accept missing at element 2 makes that step Incomplete, but the PS_RDY
                    // step is still attempted.
                    packetIndex = amsCurrent.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                    PDMessage msgDUTAccept = null;
                    if (packetIndex > 0 && packetIndex < msgList.Count)
                        msgDUTAccept = msgList[packetIndex];
                    if (msgDUTAccept != null && msgDUTAccept.msgType == MsgType.Accept)
                    {
                        testResStep5.UpdateTestResult(TestResult.Pass);
                        testResStep5.MapPacketDetails(msgDUTAccept);
                        testResStep5.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, 
                            msgDUTAccept.ActualGlobalIndex));
                    }
                    else
                    {
                        testResStep5.UpdateTestResult(TestResult.Incomplete);
                        testResStep5.UpdateTestDesc("DUT failed to initiate accept packet");
                    }

                    packetIndex = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                    PDMessage msgTestPSR = null;
                    if (packetIndex > 0 && packetIndex < msgList.Count)
                        msgTestPSR = msgList[packetIndex];
                    if (msgTestPSR != null && msgTestPSR.msgType == MsgType.PS_RDY)
                    {
                        // The tSrcTransReq timing runs from the Accept to the PS_RDY; only a Pass
                        // ends the candidate search.
                        objValHelper.ValidatetSrcTransReqTimer(testResStep6, msgList, msgDUTAccept, msgTestPSR, false);
                        if(testResStep6.TestResult == TestResult.Pass)
                            bIsValComplete = true;
                    }
                    else
                    {
                        testResStep6.UpdateTestResult(TestResult.Incomplete);
                        testResStep6.UpdateTestDesc("DUT failed to initiate PS_RDY packet");
                    }
                }
                else
                {
                    testResStep3.UpdateTestResult(TestResult.Incomplete);
                    testResStep3.UpdateTestDesc("DUT failed to initiate source capability packet");
                }
                // Always moves to the next PASS AMS after this one, so a caller looping on the
                // result never sees the same candidate twice.
                iStAMS = amsCurrent.AmsIndex + 1;
                param = new GetDesiredAMS_Param(iStAMS, iSpAMS);
                amsCurrent = objValHelper.GetDesiredAMS(param, false, 0, AMSStatus.PASS, true);
            }
        }

        /// <summary>
        /// Validates BU5, the sink bring-up with a PPS-capable tester source, for each mode whose
        /// bring-up is BU5. Each mode gets one step for the DUT's Request, while the tester's
        /// capabilities, Accept and PS_RDY are judged on the mode node itself. The search prefers a
        /// PASS AMS, otherwise walks fallback candidates. The return value is always false.
        /// </summary>
        public bool Validate_BU_5(PDTestResult testObj)
        {
            bool bRetVal = false;
            try
            {
                testObj.TestName = "COMMON.PROC.BU.5";
                List<AtomicMessageSequence> amsLi = objPDCfgHelper.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> ConfigurationTestList = objValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.NONE;
                List<PDMessage> msgList = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                for (int propIdx = 0; propIdx < ConfigurationTestList.Count; propIdx++)
                {
                    if (ConfigurationTestList[propIdx].Value.BuProc != BringUpProcedure.BU5)
                        continue;
                    PDTestResult testResStep3;
                    testResStep3 = new PDTestResult("UUT should respond with request", "COMMON.PROC.BU.5#1");
                    iStAMS = ConfigurationTestList[propIdx].Value.FirstAMSInd_CurrentMode;
                    iSpAMS = ConfigurationTestList[propIdx].Value.After_PDC_FirstAMSInd_CurrentMode - 1;
                    if (iSpAMS < 0)
                    {
                        iSpAMS = ConfigurationTestList[propIdx].Value.GlobalAMSSpInd_CurrentMode;
                    }

                    iSpAMS = BUHelper.UpdateStopAMSIndex(iStAMS, iSpAMS);
                    rev = ConfigurationTestList[propIdx].Value.rev;

                    string strTestDesc = "";
                    strTestDesc = BUHelper.GetChunkingDetails(ConfigurationTestList, propIdx, strTestDesc);

                    PDTestResult tempRes = new PDTestResult("COMMON.PROC.BU.5 - " + rev.DeclaredName() + " " + strTestDesc, "");
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS);
                    AtomicMessageSequence amsCurrent = objValHelper.GetDesiredAMS(param, true, 0, AMSStatus.PASS, true);
                    bool bIsValComplete = false;
                    if (amsCurrent != null)
                    {
                        Validate_BU_5_TestSteps(out testResStep3, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref param, ref amsCurrent, ref bIsValComplete, ConfigurationTestList[propIdx].Value.valFields);
                    }
                    else
                    {
                        GetDesiredAMS_Param paramtest = new GetDesiredAMS_Param(Convert.ToInt32(iStAMS), iSpAMS);
                        AtomicMessageSequence amsTestStep = objValHelper.GetDesiredAMS(paramtest, false,0, AMSStatus.PASS,false,true,AMSStatus_Secondary.NA);
                        while (amsTestStep != null && !bIsValComplete)
                        {
                            iStAMS = amsTestStep.AmsIndex;
                            paramtest = new GetDesiredAMS_Param(Convert.ToInt32(iStAMS), iSpAMS);

                            Validate_BU_5_TestSteps(out testResStep3, ref iStAMS, iSpAMS, rev, msgList, tempRes, ref paramtest, ref amsTestStep, ref bIsValComplete, ConfigurationTestList[propIdx].Value.valFields);
                            amsTestStep = objValHelper.GetDesiredAMS(paramtest, false, 0, AMSStatus.PASS, false, true, AMSStatus_Secondary.NA);
                        }
                    }
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing. Please check the capture and confirm the failure");
                    tempRes.AddTest(testResStep3);
                    testObj.AddTest(tempRes);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Checks one BU5 candidate. The tester's Source_Capabilities must match what the BU5
        /// builder configured, and their timing is checked against the Vbus rise. The DUT must
        /// answer with a Request, and the tester's Accept and PS_RDY are checked, with the PS_RDY
        /// timed from the Accept. A Pass on that timing ends the search. Elements 0 to 2 are read
        /// by position, element 3 only if present.
        /// </summary>
        private void Validate_BU_5_TestSteps(out PDTestResult testResStep3,
            ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent
            , ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testResStep3 = new PDTestResult("UUT should respond with request", "COMMON.PROC.BU.5#1");
            if (amsCurrent != null)
            {
                int packetIndex = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                PDMessage msgSourceCapDUT = null;
                if (packetIndex > 0 && packetIndex < msgList.Count)
                    msgSourceCapDUT = msgList[packetIndex];
                if (msgSourceCapDUT != null)
                {
                    // The PDO fields and the revision are checked on the tester's own message,
                    // with failures recorded on the mode node.
                    ValidateSourceCapPDO(res, msgSourceCapDUT, rev);
                    bIsValComplete = objValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgSourceCapDUT);
                    res.MapPacketDetails(msgSourceCapDUT);

                    long lClkTick = objValHelper.GetClockTickForValue_InReverse((int)LSADC_Channel.Vbus, msgSourceCapDUT.dStartTime, 1.0,
                        PDSpecLimits.tSafe0V_Max);
                    double expStTime = objValHelper.GetTimeForTicks(lClkTick);
                    double actualTimeDiff = msgSourceCapDUT.dStartTime - expStTime;
                    objValHelper.ValidateTimeDiff(res, 0, PDSpecLimits.tFirstSourceCap_Max * 1000d, actualTimeDiff, false);

                    packetIndex = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage msgTestResp;
                    if (packetIndex > 0 && packetIndex < msgList.Count)
                        msgTestResp = msgList[packetIndex];
                    else
                        msgTestResp = null;
                    if (msgTestResp != null)
                    {
                        // Any other reply is recorded as Incomplete with its type. Example: a
                        // Reject at element 1 gives "DUT responded with Reject".
                        if (msgTestResp.msgType == MsgType.Request)
                        {
                            testResStep3.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testResStep3.UpdateTestResult(TestResult.Incomplete);
                            testResStep3.UpdateTestDesc(string.Format("DUT responded with {0}", msgTestResp.msgType.DeclaredName()));
                        }
                        testResStep3.MapPacketDetails(msgTestResp);
                        testResStep3.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, 
                            msgTestResp.ActualGlobalIndex));
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Incomplete);
                        res.UpdateTestDesc("DUT failed to initiate request");
                        bIsValComplete = true;
                    }
                    packetIndex = amsCurrent.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                    PDMessage msgTestAccept = null;
                    if (packetIndex > 0 && packetIndex < msgList.Count)
                        msgTestAccept = msgList[packetIndex];
                    if (msgTestAccept != null)
                    {
                        if (msgTestAccept.msgType == MsgType.Accept)
                        {
                            res.UpdateTestResult(TestResult.Pass);
                            res.MapPacketDetails(msgTestAccept);
                            res.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, 
                                msgTestAccept.ActualGlobalIndex));

                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Fail);
                            res.UpdateTestDesc(string.Format("Tester responded with {0} for Request message", msgTestAccept.msgType.DeclaredName()));

                        }
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Fail);
                        res.UpdateTestDesc("Tester failed to initiate accept packet");
                    }
                    // With three or fewer elements no PS_RDY check runs, so the search continues
                    // to the next candidate.
                    if (amsCurrent.ExpAMS.AmsElement.Count > 3)
                    {
                        packetIndex = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                        PDMessage msgPsRdy = null;
                        if (packetIndex > 0 && packetIndex < msgList.Count)
                            msgPsRdy = msgList[packetIndex];
                        if (msgPsRdy != null && msgPsRdy.msgType == MsgType.PS_RDY)
                        {
                            objValHelper.ValidatetSrcTransReqTimer(res, msgList, msgTestAccept, msgPsRdy, false);
                            if (res.TestResult == TestResult.Pass)
                                bIsValComplete = true;
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Fail);
                            res.UpdateTestDesc("Tester failed to initiate PS_RDY packet");
                        }
                    }
                }
                else
                {
                    testResStep3.UpdateTestResult(TestResult.Fail);
                    testResStep3.UpdateTestDesc("Tester failed to initiate source capability packet");
                }
                iStAMS = amsCurrent.AmsIndex + 1;
                param = new GetDesiredAMS_Param(iStAMS, iSpAMS);
                amsCurrent = objValHelper.GetDesiredAMS(param,false,0, AMSStatus.PASS, true);
            }
        }


        /// <summary>
        /// Builds the tester's capability-response messages for a role: an explicit role overrides
        /// the stored one. For Cable_NonChunk DUTs it returns an empty list. Otherwise it queues
        /// dual-role enablement for SourceSink and SinkProvider roles, a Get_Source_Cap response
        /// only for SinkProvider, the sink capabilities when sink responses are enabled, and a
        /// final Get_Sink_Cap response setting. The response flags come from
        /// SetTester_Source_Sink_CapabilitiesPDO, so that method must run first.
        /// </summary>
        public BindingList<FwMsgCfg> ConfigureTesterBehaviour(TesterPowerRole powRole = TesterPowerRole.Unknown)
        {
            TesterPowerRole tempPowRole = this.PowerRole;
            if (powRole != TesterPowerRole.Unknown)
                tempPowRole = powRole;

            FwMsgGrp objGrp = new FwMsgGrp();
            objPDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            {
                try
                {
                    if(ModuleHelper.DUTType != USBPDDeviceType.Cable_NonChunk)
                    {
                        // Dual-role power is enabled only when at least one capability response is
                        // active and the role can act as both source and sink.
                        if (objPDCfgHelper.RespondCaps_GetSrcCap || objPDCfgHelper.RespondCaps_GetSnkCap)
                        {
                            //Enable DRP in Tester
                            if (tempPowRole == TesterPowerRole.SourceSink || tempPowRole == TesterPowerRole.SinkProvider)
                            {
                                FwMsgCfg fw = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);//SendMessageOnce 
                                objPDCfgHelper.m_objPDCtrl.ConfigureTesterDualRolePower(true);
                                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                                objGrp.msgList.Add(fw);
                            }
                        }
                        //Tester Source Capabilities - used in Source as Well as DRP
                        if (objPDCfgHelper.RespondCaps_GetSrcCap)
                        {
                            if (tempPowRole == TesterPowerRole.SinkProvider)
                            {
                                FwMsgCfg fw = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);//SendMessageOnce
                                int iPps = 0;
                                int iFixed_Sink = 0;
                                int iFixedFlags = 0;
                                // The helper builds the response bytes from CapabilityResp_Src_PDO
                                // and the spec revision, and reports through its ref counters what
                                // it put in, for use by the controller call.
                                byte[] srcCapResp = objValHelper.ConstructSrcPdoGetSrcCapResp(objPDCfgHelper.PdSpecRev, 
                                    ref iPps, ref iFixed_Sink, ref iFixedFlags);
                                objPDCfgHelper.m_objPDCtrl.Configure_GetSrcCap_ResponseNew(objPDCfgHelper.CapabilityResp_Src_PDO.Count, srcCapResp, (uint)iFixed_Sink, 
                                    (uint)iFixedFlags, 1, 0, true, true);
                                fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                                objGrp.msgList.Add(fw);
                            }
                        }
                        //Tester Sink Capabilities - used in Sink as Well as DRP
                        if (objPDCfgHelper.RespondCaps_GetSnkCap)
                        {
                            FwMsgCfg fw = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);//SendMessageOnce
                            objPDCfgHelper.m_objPDCtrl.SetSinkCapabilities(objPDCfgHelper.Snk_PDO);
                            fw.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                            objGrp.msgList.Add(fw);
                        }

                        // This message is queued whether sink responses are on or off; the flag
                        // passed tells the controller which behaviour to use.
                        FwMsgCfg fw1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);//SendMessageOnce
                        objPDCfgHelper.m_objPDCtrl.Configure_GetSnkCap_Response(objPDCfgHelper.RespondCaps_GetSnkCap);
                        fw1.MsgHdrPld.AddRange(objPDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                        objGrp.msgList.Add(fw1);
                    }

                }
                catch (Exception ex)
                {
                    PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                }
            }
            return objGrp.msgList;
        }

        /// <summary>
        /// Rebuilds the tester's capability PDO lists and response flags for a role, the explicit
        /// one winning over the stored one. Source gets one fixed source PDO, Sink one fixed sink
        /// PDO, SourceSink both with the dual-role bit, and SinkProvider source PDOs derived from
        /// the DUT's VIF sink PDOs plus a dual-role sink PDO. Other roles, such as Unknown or
        /// SourceContract, change nothing, so earlier lists and flags stay.
        /// </summary>
        public void SetTester_Source_Sink_CapabilitiesPDO(TesterPowerRole powRle = TesterPowerRole.Unknown)
        {
            try
            {
                TesterPowerRole tempPowRole = this.powerRole;
                if (powRle != TesterPowerRole.Unknown)
                {
                    tempPowRole = powRle;
                }
                if (tempPowRole == TesterPowerRole.Source)
                {
                    objPDCfgHelper.CapabilityResp_Src_PDO.Clear();
                    List<PowerProfile> srcPdos = new List<PowerProfile>();
                    ConstructSourceCapabilities(srcPdos, false);
                    objPDCfgHelper.CapabilityResp_Src_PDO = srcPdos;
                    objPDCfgHelper.RespondCaps_GetSrcCap = true;
                    objPDCfgHelper.RespondCaps_GetSnkCap = false;
                }
                else if (tempPowRole == TesterPowerRole.Sink)
                {
                    objPDCfgHelper.Snk_PDO.Clear();
                    List<PowerProfile> snkPdos = new List<PowerProfile>();
                    SetSinkcapabilities_TesterModeSpecific(snkPdos, false);
                    objPDCfgHelper.Snk_PDO = snkPdos;
                    objPDCfgHelper.RespondCaps_GetSrcCap = false;
                    objPDCfgHelper.RespondCaps_GetSnkCap = true;
                }
                else if (tempPowRole == TesterPowerRole.SourceSink)
                {
                    objPDCfgHelper.CapabilityResp_Src_PDO.Clear();
                    List<PowerProfile> srcPdos = new List<PowerProfile>();
                    ConstructSourceCapabilities(srcPdos, true);
                    objPDCfgHelper.CapabilityResp_Src_PDO = srcPdos;

                    objPDCfgHelper.Snk_PDO.Clear();
                    List<PowerProfile> snkPdos = new List<PowerProfile>();
                    SetSinkcapabilities_TesterModeSpecific(snkPdos, true);
                    objPDCfgHelper.Snk_PDO = snkPdos;
                    objPDCfgHelper.RespondCaps_GetSrcCap = true;
                    objPDCfgHelper.RespondCaps_GetSnkCap = true;
                }
                else if (tempPowRole == TesterPowerRole.SinkProvider)
                {
                    objPDCfgHelper.CapabilityResp_Src_PDO.Clear();
                    List<PowerProfile> srcPdos = new List<PowerProfile>();

                    // Every VIF sink PDO becomes a tester source PDO. Fewer than seven get a fixed
                    // first PDO in front. Example: three sink PDOs give four source PDOs; seven
                    // give exactly seven, the first taken from the VIF.
                    Dictionary<int, VIFComplexType> sinkDict = ModuleHelper.GetVIFNewModel_P1.
                        GetVIFComponentModel_CTS(false).GetSinkPDO();
                    if (sinkDict.Count < 7)
                    {
                        FirstPDO(srcPdos);
                    }
                    PowerProfile presource = null;
                    foreach (KeyValuePair<int, VIFComplexType> item in sinkDict)
                    {
                        presource = ConstructTesterSourcePDO_Using_DUT_Sink_Capabilities(item);
                        srcPdos.Add(presource);
                    }
                    objPDCfgHelper.CapabilityResp_Src_PDO = srcPdos;

                    objPDCfgHelper.Snk_PDO.Clear();
                    List<PowerProfile> snkPdos = new List<PowerProfile>();
                    SetSinkcapabilities_TesterModeSpecific(snkPdos, true);
                    objPDCfgHelper.Snk_PDO = snkPdos;
                    objPDCfgHelper.RespondCaps_GetSrcCap = true;
                    objPDCfgHelper.RespondCaps_GetSnkCap = true;

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Converts one VIF sink PDO into a tester source PDO. It starts from a fixed 5 V, 0.1 A
        /// default, copies the supply type, and fills voltage, minimum voltage, current or power
        /// depending on that type. The decoded VIF values are used as they are. If any needed
        /// element is missing, 0.1 is used for each of them. Without a type, the default fixed PDO
        /// is returned unchanged.
        /// </summary>
        public static PowerProfile ConstructTesterSourcePDO_Using_DUT_Sink_Capabilities(KeyValuePair<int, VIFComplexType> pdo)
        {
            //Assigned to default values
            PowerProfile tempPdo = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed_Supply, 0, ProgrammablePowerSupplyType.PPS, 0);
            VIFComplexType cType = pdo.Value;
            PowerSupplyType? supplyType = pdo.Value.GetVifElement(USB_PD_Module_C2_Enums.TST0300PDO_SinkPower1_Type);
            if (supplyType.HasValue)
            {
                tempPdo.supplyType = supplyType.Value;
                if (supplyType == PowerSupplyType.Fixed_Supply)
                {
                    VIFElementClass oVoltage = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0301PDO_SinkPower1_Voltage_50mvUnits);
                    VIFElementClass oMaxCurr = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0302PDO_SinkPower1_Current_10mA_Units);
                    if (oVoltage != null && oMaxCurr != null)
                    {
                        tempPdo.Voltage = oVoltage.DecodedVal;
                        tempPdo.Current = oMaxCurr.DecodedVal;
                    }
                    else
                    {
                        tempPdo.Voltage = 0.1;
                        tempPdo.Current = 0.1;
                    }
                }
                if (supplyType == PowerSupplyType.Battery_Supply)
                {
                    VIFElementClass batMinVol = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0303PDO_SinkPower1_Min_Voltage_50mVUnits);
                    VIFElementClass batMaxVol = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0305PDO_SinkPower1_Max_Voltage_50mVUnits);
                    VIFElementClass batPower = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0304PDO_SinkPower1_Power_250mWatts);
                    if (batMinVol != null && batMaxVol != null && batPower != null)
                    {
                        // For a battery supply, the maximum voltage becomes the PDO voltage, and
                        // the power field is set instead of the current.
                        tempPdo.Voltage = batMaxVol.DecodedVal;
                        tempPdo.MinVoltage = batMinVol.DecodedVal;
                        tempPdo.dpower = batPower.DecodedVal;
                    }
                    else
                    {
                        tempPdo.Voltage = 0.1;
                        tempPdo.MinVoltage = 0.1;
                        tempPdo.dpower = 0.1;
                    }
                }
                if (supplyType == PowerSupplyType.Variable_Supply_non_Battery)
                {
                    VIFElementClass varMinVol = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0303PDO_SinkPower1_Min_Voltage_50mVUnits);
                    VIFElementClass varMaxVol = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0305PDO_SinkPower1_Max_Voltage_50mVUnits);
                    VIFElementClass varMaxCurr = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0302PDO_SinkPower1_Current_10mA_Units);
                    if (varMinVol != null && varMaxVol != null && varMaxCurr != null)
                    {
                        tempPdo.Voltage = varMaxVol.DecodedVal;
                        tempPdo.MinVoltage = varMinVol.DecodedVal;
                        tempPdo.Current = varMaxCurr.DecodedVal;
                    }
                    else
                    {
                        tempPdo.Voltage = 0.1;
                        tempPdo.MinVoltage = 0.1;
                        tempPdo.Current = 0.1;
                    }
                }
                if (supplyType == PowerSupplyType.Programmable_Power_Supply)
                {
                    VIFElementClass pMinVol = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0303PDO_SinkPower1_Min_Voltage_50mVUnits);
                    VIFElementClass pMaxVol = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0305PDO_SinkPower1_Max_Voltage_50mVUnits);
                    VIFElementClass pMaxCurr = cType.GetVifElement(USB_PD_Module_C2_Enums.TST0302PDO_SinkPower1_Current_10mA_Units);
                    if (pMinVol != null && pMaxVol != null && pMaxCurr != null)
                    {
                        tempPdo.Voltage = pMaxVol.DecodedVal;
                        tempPdo.MinVoltage = pMinVol.DecodedVal;
                        tempPdo.Current = pMaxCurr.DecodedVal;
                    }
                    else
                    {
                        tempPdo.Voltage = 0.1;
                        tempPdo.MinVoltage = 0.1;
                        tempPdo.Current = 0.1;
                    }
                }
            }
            return tempPdo;
        }
        /// <summary>
        /// Adds a single 5 V fixed source PDO with peak current 0 and the suspend,
        /// USB-communication and data-role-swap flags off; the dual-role bit follows the argument.
        /// </summary>
        static void ConstructSourceCapabilities(List<PowerProfile> lstSrcprof, bool bDualRolePow)
        {
            PowerProfile profile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed_Supply, 0, ProgrammablePowerSupplyType.PPS, 0);
            profile.DualRolePowerbitSet = bDualRolePow;
            profile.USBSuspendedbitSet = false;
            profile.USBCommCapbitCleared = false;
            profile.dataRoleSwapbitCleared = false;
            profile.PeakCurrent = 0.0;
            lstSrcprof.Add(profile);
        }
        /// <summary>
        /// Adds a single 5 V fixed sink PDO with the dual-role bit from the argument and fast role
        /// swap not supported.
        /// </summary>
        static void SetSinkcapabilities_TesterModeSpecific(List<PowerProfile> lstprof, bool bIsDualRol)
        {
            PowerProfile profile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed_Supply, 0, ProgrammablePowerSupplyType.PPS, 0);
            profile.DualRolePowerbitSet = bIsDualRol;
            profile.HigherCapbitCleared = false;
            profile.USBCommCapbitCleared = false;
            profile.dataRoleSwapbitCleared = false;
            profile.Fast_Role_Swap_USB_Type_C_Current = FRSwap.NotSupported;
            lstprof.Add(profile);
        }
        /// <summary>
        /// Adds the fixed 5 V first PDO placed before VIF-derived source PDOs, with the dual-role
        /// bit on. Its USB-communication and data-role-swap flags are set only when the matching
        /// VIF element reads ENABLED. A missing communication element is logged as VIF not loaded
        /// and leaves the flag false.
        /// </summary>
        static void FirstPDO(List<PowerProfile> lstprof)
        {
            PowerProfile profile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed_Supply, 0, ProgrammablePowerSupplyType.PPS, 0);
            profile.DualRolePowerbitSet = true;
            profile.USBSuspendedbitSet = false;

            Status? statusCommCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Rev_2_Tester_USB_Communications_Capabale_SRC);
            bool bIsCommCap = false;
            if (statusCommCap != null)
            {
                if ((Status)statusCommCap == Status.ENABLED)
                    bIsCommCap = true;
            }
            else
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_INFO, PDValidationHelper.DebugLogErrDesc + " VIF file is not loaded", DebLogIdentifier.TestBench);
            }
            profile.USBCommCapbitCleared = bIsCommCap;
            Status? statusDataRoleSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DataRole_Swap_bit_is_Disabled_SinkEnabled);
            bool bIsDataRoleSwap = false;
            if (statusDataRoleSwap != null)
            {
                if ((Status)statusDataRoleSwap == Status.ENABLED)
                    bIsDataRoleSwap = true;
            }
            profile.dataRoleSwapbitCleared = bIsDataRoleSwap;
            profile.PeakCurrent = 0.0;
            lstprof.Add(profile);
        }
        /// <summary>
        /// Responsible for updating messages from acctual BU to group
        /// </summary>
        /// <param name="msgCfg">messages from actual execution</param>
        public void UpdateBU_GroupMessageList(BindingList<FwMsgCfg> msgCfg)
        {
            // Appends in order and keeps duplicates; a null list is ignored.
            if (msgCfg != null)
            {
                for (int index = 0; index < msgCfg.Count; index++)
                {
                    _MsgLst.msgList.Add(msgCfg[index]);
                }
            }
        }
        /// <summary>
        /// Updates message BU group
        /// </summary>
        /// <param name="msgCfg">message for Individula execution 1 at a time</param>
        public void UpdateBU_GroupMessageList(FwMsgCfg msgCfg)
        {
            // Appends one message as given, with no null check.
            _MsgLst.msgList.Add(msgCfg);
        }
        /// <summary>
        /// Delete older configuration
        /// </summary>
        public void ClearBU_GroupMessageList()
        {
            // Empties the accumulated group; the list object itself is kept, so msgLst_BU still
            // returns the same group.
            _MsgLst.msgList.Clear();
        }


        /// <summary>
        /// Validates BU10 for each mode whose bring-up is BU10, checking only the VPD Vbus level,
        /// not vSafe5V, around the first qualifying control message, using VPD Vconn values. Modes
        /// are looked up by dictionary key propIdx, so keys 0 to Count−1 are visited. Unlike the
        /// other validators, it returns true unless an exception is caught.
        /// </summary>
        public bool Validate_BU_10(PDTestResult testObj)
        {
            bool bRetVal = true;

            try
            {
                testObj.TestName = "COMMON.PROC.BU.10";
                Dictionary<int, PDModeDetails> procRetVal = objValHelper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.NONE;
                for (int propIdx = 0; propIdx < procRetVal.Count; propIdx++)
                {
                    if (procRetVal[propIdx].BuProc != BringUpProcedure.BU10)
                        continue;
                    objValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(propIdx, out iStAMS, out iSpAMS, msgList);

                    rev = procRetVal[propIdx].rev;
                    string strTestDesc = string.Format(" {0}", procRetVal[propIdx].VconnLev.DeclaredName());
                    PDTestResult tempRes = new PDTestResult(string.Format("COMMON.PROC.BU.10 - {0} {1}", rev.DeclaredName(), strTestDesc), "");

                    if (iStAMS >= 0 && iSpAMS >= 0)
                    {
                        for (int iPktInd = iStAMS; iPktInd <= iSpAMS; iPktInd++)
                        {
                            PDMessage msg = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iPktInd];
                            // Same filter as BU3: only control messages other than Soft_Reset and
                            // Hard_Reset are measured.
                            if (!(msg.m_MsgCategory == MsgCatagory.Control && msg.msgType != MsgType.Soft_Reset) || msg.msgType == MsgType.Hard_Reset)
                                continue;
                            double VConTimeStamp = msg.dStartTime;
                            double dTimeDiff = msg.dStopTime - VConTimeStamp;

                            double expVconnVlt = 0;
                            expVconnVlt = GetExpVCONNVoltage(procRetVal[propIdx].VconnLev, tempRes, expVconnVlt, true);
                            LSADC_Channel ExpChannel = LSADC_Channel.Vbus_VPD;
                            PDMessage msgVpd = objPDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.Enter_VPD_Mode_Vbus_VPD_min_Source_driven_to_vSafe5V || x.msgTypeSec == MsgTypeSec.Enter_VPD_Mode_Vbus_VPD_max_Source_driven_to_vSafe5V);
                            if (msgVpd != null)
                            {
                                if (msgVpd.msgTypeSec == MsgTypeSec.Enter_VPD_Mode_Vbus_VPD_max_Source_driven_to_vSafe5V)
                                    ExpChannel = LSADC_Channel.Vbus_VPD_Max;
                                if (expVconnVlt > 0)
                                {
                                    double minVal = expVconnVlt - 0.3;
                                    double maxVal = expVconnVlt + 0.3;
                                    // Example: a TWO_7 level in VPD mode expects 3 V, so an
                                    // average from 2.7 V to 3.3 V passes.
                                    ValidateVoltageRange(tempRes, dTimeDiff, ExpChannel, VConTimeStamp, minVal, maxVal, false);
                                }
                            }
                            else
                            {
                                tempRes.UpdateTestResult(TestResult.Fail);
                                tempRes.UpdateTestDesc("Couldn't validate Vconn level");
                            }
                            break;
                        }
                    }

                    testObj.AddTest(tempRes);



                }

            }
            catch (Exception ex)
            {
                bRetVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Decides whether a non-passing BU1 AMS should be replaced. It scans from pktIndex up to
        /// the first Vbus turn-off at or after it, or to the end of the capture. Only the first
        /// state machine transition found is inspected; a specific present and previous state pair
        /// counts as a source hard-reset recovery. The next same-kind AMS after it is used only if
        /// it starts before that Vbus turn-off; otherwise currentAMS is kept. Null is returned only
        /// after a caught exception.
        /// </summary>
        private AtomicMessageSequence CheckCurrentStateTransition(List<PDMessage> msgList, int pktIndex, AtomicMessageSequence currentAMS)
        {
            bool bSrcHRActivated = false;
            AtomicMessageSequence retVal = null;
            PDMessage msgHRActivated = null;
            try
            {
                PDMessage msgVbus = msgList.Find(x => x.msgType == MsgType.ConverterTo_VBus_Off && x.msgTypeSec == MsgTypeSec.Vbus_Turn_Off && x.ActualGlobalIndex >= pktIndex);
                bool bValPrevAMS = (msgVbus != null);
                // The turn-off's global index doubles as the list bound, so the scan stops just
                // before the turn-off message.
                int maxPktchk = (bValPrevAMS) ? msgVbus.ActualGlobalIndex : msgList.Count;
                for (int index = pktIndex; index < maxPktchk; index++)
                {
                    if (msgList[index] != null && msgList[index].msgType == MsgType.State_Machine_Transition)
                    {
                        if (msgList[index].fsmState_Present == MsgTypeSec.Receive_Alert_Ors_Build_Data_Message_SinkGreaterPowerCap &&
                            msgList[index].fsmState_Previous == MsgTypeSec.Receive_Alert_recovtheratingofthepsusincethereisnowmoreprwasted)
                        {
                            bSrcHRActivated = true;
                            msgHRActivated = msgList[index];
                            break;
                        }
                        else
                            break;
                    }
                }
                if (bSrcHRActivated)
                {
                    retVal = NorveVo.LibExtension.GetNextAvailableAms(objPDCfgHelper.StrmServ.GetAMSList_PortA,
                       AMSName.State_Transition_Source_to_Vbus_wo_GC, msgHRActivated.ActualGlobalIndex);
                    if (retVal != null)
                    {
                        // Example: turn-off at index 300 and a later AMS starting at 320 keeps the
                        // current AMS; a later AMS starting at 250 replaces it.
                        if (bValPrevAMS && retVal.GlobalStIndex > msgVbus.ActualGlobalIndex)
                        {
                            retVal = currentAMS;
                        }
                    }
                    else
                    {
                        retVal = currentAMS;
                    }
                }
                else
                {
                    retVal = currentAMS;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }


        /// <summary>
        /// Checks the PDOs in the tester's own Source_Capabilities against what the BU5 builder set
        /// up, and needs more than one PDO. The first fixed PDO must carry dual-role and suspend
        /// set; later fixed PDOs must have dual-role, suspend, dual-role-data and USB-communication
        /// cleared. PPS PDOs go to ValidatePPSField, and any other supply type fails the node.
        /// </summary>
        private void ValidateSourceCapPDO(PDTestResult res, PDMessage msgSourceCapDUT, PD_Spec_Revision rev)
        {
            try
            {
                if (msgSourceCapDUT.PdoList.Count > 1)
                {
                    for (int pdoIdx = 0; pdoIdx < msgSourceCapDUT.PdoList.Count; pdoIdx++)
                    {
                        PDOElement pdoType = msgSourceCapDUT.PdoList[pdoIdx].GetPDOElement(PDOEnum.PDO_Type);
                        PowerSupplyType pwrSupplyType = UsbPDHelper.GetSupplyType(pdoType.ParamValue);
                        // Fixed PDOs are checked against this list by position: the PDO at index 1
                        // must carry 180. A fixed PDO at index 4 or later has no entry; the
                        // exception is caught and logged, which ends the loop.
                        List<int> PDOPreferrebVoltage = new List<int> { 100, 180, 300, 400 };//In 50mV Units
                        switch (pwrSupplyType)
                        {
                            case PowerSupplyType.Fixed_Supply:
                                if (pdoIdx == 0)
                                {
                                    BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[pdoIdx], 1, PDOEnum.Dual_Role_Power);
                                    BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[pdoIdx], 1, PDOEnum.USB_Suspend_Supported);
                                }
                                else
                                {
                                    BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[pdoIdx], 0, PDOEnum.Dual_Role_Power);
                                    BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[pdoIdx], 0, PDOEnum.USB_Suspend_Supported);
                                    BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[pdoIdx], 0, PDOEnum.Dual_Role_Data);
                                    BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[pdoIdx], 0, PDOEnum.USB_Comms_Capable);
                                }
                                //FixedType pdoElements Config
                                ValidateFixedCommonField(res, msgSourceCapDUT.PdoList[pdoIdx], PDOPreferrebVoltage[pdoIdx], rev);
                                break;
                            case PowerSupplyType.Programmable_Power_Supply:
                                PDOElement ppsSupplyType = msgSourceCapDUT.PdoList[pdoIdx].GetPDOElement(PDOEnum.PPS_Supply);

                                ValidatePPSField(res, msgSourceCapDUT.PdoList[pdoIdx], ppsSupplyType);
                                break;
                            default:
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc(string.Format("{0} PowerSupplyType is missing.", OriginType.Tester.DeclaredName()));
                                break;
                        }
                    }
                }
                else
                {
                    res.UpdateTestResult(TestResult.Fail);
                    res.UpdateTestDesc("Tester's source capability PDO is missing");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the fields every tester fixed PDO shares: type, peak current, USB communication,
        /// data-role swap and unconstrained power at 0, the voltage as given, and Maximum_Current
        /// at 300. The unchunked flag is checked only for revision 3.0. Each mismatch is reported
        /// through BUHelper on the same result.
        /// </summary>
        private void ValidateFixedCommonField(PDTestResult res, PDOData PdoData, int voltageParam, PD_Spec_Revision rev)
        {
            try
            {
                BUHelper.ValidateFields(res, PdoData, 0, PDOEnum.PDO_Type);
                BUHelper.ValidateFields(res, PdoData, 0, PDOEnum.Peak_Current);
                BUHelper.ValidateFields(res, PdoData, 0, PDOEnum.USB_Communications_Capable);
                BUHelper.ValidateFields(res, PdoData, 0, PDOEnum.Data_Role_Swap);
                BUHelper.ValidateFields(res, PdoData, 0, PDOEnum.Unconstrained_Power);
                BUHelper.ValidateFields(res, PdoData, voltageParam, PDOEnum.Voltage);
                if (rev == PD_Spec_Revision.REV_3_0)
                {
                    BUHelper.ValidateFields(res, PdoData, 0, PDOEnum.Unchunked_Extended_Msg_Support);
                }
                BUHelper.ValidateFields(res, PdoData, 300, PDOEnum.Maximum_Current);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the PPS PDO fields only when PPS_Supply is 0; any other PPS kind is accepted
        /// without checks. Exceptions are rethrown, so a failure here reaches the catch in
        /// ValidateSourceCapPDO and skips the remaining PDOs.
        /// </summary>
        private void ValidatePPSField(PDTestResult res, PDOData pdoDataPPS, PDOElement ppsSupplyType)
        {
            try
            {
                if (ppsSupplyType.ParamValue == 0)
                {
                    BUHelper.ValidateFields(res, pdoDataPPS, 3, PDOEnum.PDO_Type);
                    BUHelper.ValidateFields(res, pdoDataPPS, 0, PDOEnum.PPS_Supply);
                    BUHelper.ValidateFields(res, pdoDataPPS, 0, PDOEnum.PPS_Power_Limit);
                    // Fields are in 100 mV and 50 mA units: 59 is 5.9 V max, 33 is 3.3 V min, and 60
                    // is 3 A. These are compared with the PPS PDO the BU.5 bring-up adds.
                    BUHelper.ValidateFields(res, pdoDataPPS, 59, PDOEnum.Maximum_Voltage);
                    BUHelper.ValidateFields(res, pdoDataPPS, 33, PDOEnum.Minimum_Voltage);
                    BUHelper.ValidateFields(res, pdoDataPPS, 60, PDOEnum.Maximum_Current);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
