/*
 * Builds the message script that a USB PD tester runs for one compliance test case, then links the
 * captured traffic back to the test conditions in that script. PreConfigure picks a bring-up
 * procedure and sets tester defaults, and it stops EPR cases when no EPR fixture is present.
 * Configure fills the shared MessageGroup_Consolidated list. The legacy path calls
 * ConstructModeSpecificBuffer once per bring-up and revision; each call records a PDModeDetails
 * entry holding its start offsets and advances TestCondInd. The firmware path sends PDM start
 * commands and derives the conditions through UpdateTestConditions. Validate reads the packets,
 * builds atomic message sequences, maps every condition's markers to global and AMS index ranges,
 * and then validates each distinct bring-up procedure.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using PDMEventType = SelvaDex.MsgTypeSec;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.EPR_Test_cases;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Base for every PD revision 2/3 test case in this module. Derived classes must implement
    /// m_SupportedPDVersion. The base constructor assigns PD3 through that property, so the
    /// override's setter runs before the derived constructor body. A derived constructor that
    /// assigns the property afterwards replaces PD3.
    /// </summary>
    public abstract class USBPD_2_TestCase : TestCase
    {
        /// <summary>
        /// Subtracted from the numeric TestCaseEnum to form the id passed to StartPDMTestCase. For
        /// example, an enum value of 500 gives a PDM id of 24.
        /// </summary>
        private const int PDMTestCaseEnumOffset = 476;

        /// <summary>
        /// Selects which revision buffers are built. PD2_PD3 builds an R2 buffer and then an R3
        /// buffer, PD3 builds R3 only, and PD2 builds R2 only. ConstructAPIList also uses R2 for
        /// any other value.
        /// </summary>
        public abstract SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Validation helper shared with the base class. It holds DictPDModeIndex, the condition
        /// dictionary that both Configure and Validate fill and read.
        /// </summary>
        public PDValidationHelper m_ObjPD2Helper = null;
        /// <summary>
        /// Configuration helper that owns the message groups (Before_BU, AfterPDC, Consolidated)
        /// and the PD controller whose m_databuffer_PDC supplies every payload built here.
        /// </summary>
        public USBPDConfigHelper m_ObjConfHelp = null;

        /// <summary>
        /// Builds the bring-up message group (msgLst_BU) for each condition and later validates the
        /// bring-up procedures. This class clears that group after every buffer construction.
        /// </summary>
        public Bring_Up_Procedures objBringUp = null;

        public EPRSrc_Helper objEprSrcHelper = null;
        public EPRSnk_Helper objEPRSnkHelper = null;
        public EPR_PowerHelper objEPRPwrHelper = null;

        public ProtocolHelper objProtocolHelper = null;
        /// <summary>
        /// Its pdmTestStepConditions map is rewritten in Validate with the actual global indices of
        /// the transmitted step messages, but only when IsFWImple is set.
        /// </summary>
        public PDMTestStepMetaData objPDMTestStepMetaData = null;
        /// <summary>
        /// When true, Configure takes the firmware-driven branch, which sends PDM start commands
        /// instead of per-condition buffers. Validate then also resolves the step indices.
        /// </summary>
        public bool IsFWImple = false;
        /// <summary>
        /// Filled only by UpdateTestConditions and sorted there. Configure then numbers the entries
        /// from 1 into DictPDModeIndex.
        /// </summary>
        public List<PDM_TestConditions> PDMTestConditions_SW = new List<PDM_TestConditions>();
        /// <summary>
        /// Counts buffer constructions. Each ConstructModeSpecificBuffer(New) call increments it in
        /// its finally block, so failed calls count too. In the new implementation it also selects
        /// which dictionary entry Configure builds next. Being a byte, it wraps after 255.
        /// </summary>
        public byte TestCondInd = 0;
        public USBPD_2_TestCase(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper)
            : base(objTestCaseDetails, objConfigHelper, objValHelper)
        {
            // Keep the same helper instances the base class received, so the state set here is the
            // state the base class reads.
            m_ObjPD2Helper = objValHelper;
            m_ObjConfHelp = objConfigHelper;
            // Created before m_SupportedPDVersion is assigned and before the EPR helpers, and it
            // shares the same validation helper.
            objBringUp = new Bring_Up_Procedures(objValHelper);

            m_SupportedPDVersion = SupportedPDMode.PD3;

            objEprSrcHelper = new EPRSrc_Helper(objValHelper, objConfigHelper);
            objEPRSnkHelper = new EPRSnk_Helper(objValHelper, objConfigHelper);
            objEPRPwrHelper = new EPR_PowerHelper(objValHelper, objConfigHelper);
            objPDMTestStepMetaData = new PDMTestStepMetaData();
            objProtocolHelper = new ProtocolHelper(objConfigHelper, objValHelper);
        }

        /// <summary>
        /// Returns false only for an EPR-range case that runs without a fixture in a non-Debug
        /// application and that is not continued through the user prompt. Every other path,
        /// including a caught exception, returns true.
        /// </summary>
        public override bool PreConfigure()
        {
            bool ret = true;
            try
            {
                // EPR-range cases can be configured only when the fixture is reported connected,
                // or when running a Debug build.
                if (ModuleHelper.CheckEPRTestCaseEnumRange(ObjTestCaseDetails.TestCaseEnum))
                {

                    if (ModuleHelper.isEPRFixtureConnected
                        || FWAppObj.FWHost.ApplicationType == AppType.Debug)
                    {
                        // For EPR cases the bring-up is taken directly from the test details
                        // rather than from SetBringUp_ForConfiguration.
                        AMS_validation.BringUpProcedure bringUp = objBringUp.GetDesiredBringUpProcedure_Configuration(ObjTestCaseDetails);
                        // The sampling ratio is overridden only on the EPR path. The non-EPR
                        // branch leaves DEFAULT_SUB_SAMPLING_RATIO unchanged.
                        m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(500, false);
                        // Defaults first, then tester DRP PDOs, then the default property push,
                        // and finally the test-specific behaviour, so the test-specific settings
                        // are applied after the defaults.
                        m_ObjConfHelp.SetDefaultProperties(bringUp, m_ObjPD2Helper.srcPowProf_DUT);
                        //PDC to Provide Src-PDO and Arm for data role swap
                        objBringUp.SetTester_Source_Sink_CapabilitiesPDO(TesterPowerRole.DRP);
                        m_ObjConfHelp.ConfigureDefaultProperties();
                        m_ObjConfHelp.ConfigureTestSpecificTesterBehaviour(ObjTestCaseDetails.TestCaseEnum);
                    }
                    else
                    {
                        // In Release, EPR cases that also run on SPR ask the user whether to
                        // continue. Any other Release case, or any other application type, falls
                        // through to the error at the end.
                        if (FWAppObj.FWHost.ApplicationType == AppType.Release)
                        {
                            bool isSPREPRCase = ModuleHelper.SPR_Supported_EPR_TestCases((int)ObjTestCaseDetails.TestCaseEnum);
                            if (isSPREPRCase)
                            {
                                string strmsg = "Executing this test case without EPR fixture may cause damage to the equipement \n Do you want to continue";
                                DialogResult result = FWAppObj.FWHost.ShowMessage(strmsg, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod, $"{strmsg} - {result.ToString()}");
                                if (result == DialogResult.Yes)
                                {
                                    // Continuing returns true without calling SetDefaultProperties
                                    // or the tester configuration steps.
                                    return true;
                                }
                                else
                                {
                                    // Declining marks the result as Error with a reconnect hint,
                                    // and PreConfigure returns false.
                                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Connect the EPR test fixture and rerun the test case.");
                                    return false;
                                }
                            }
                        }
                        // Reached when the fixture is absent and the case is not SPR-capable. The
                        // result is marked Error and the test case is not configured.
                        FWAppObj.FWHost.ShowMessage("Connect the EPR test fixture and rerun the test case", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Connect the EPR test fixture and rerun the test case");
                        return false;
                    }
                }
                else
                {
                    AMS_validation.BringUpProcedure bringUp = objBringUp.SetBringUp_ForConfiguration;

                    // The bring-up from SetBringUp_ForConfiguration is replaced by the one
                    // resolved from the test details before it is used.
                    bringUp = objBringUp.GetDesiredBringUpProcedure_Configuration(ObjTestCaseDetails);
                    m_ObjConfHelp.SetDefaultProperties(bringUp, m_ObjPD2Helper.srcPowProf_DUT);
                    //PDC to Provide Src-PDO and Arm for data role swap
                    objBringUp.SetTester_Source_Sink_CapabilitiesPDO(TesterPowerRole.DRP);
                    m_ObjConfHelp.ConfigureDefaultProperties();
                    m_ObjConfHelp.ConfigureTestSpecificTesterBehaviour(ObjTestCaseDetails.TestCaseEnum);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }

        /// <summary>
        /// Appends PDM_TestConditions for the given bring-ups, role and PD modes to
        /// PDMTestConditions_SW, then sorts the list. The role narrows the bring-ups: an unknown
        /// role takes the full list, DRP takes only the chunked DRP swap, and Sink takes only the
        /// chunked UFP swap. Any other role leaves the collection empty and adds nothing for
        /// non-cable DUTs. The empty catch leaves whatever was already appended when an exception
        /// occurs, for example when the loop walks a null list.
        /// </summary>
        private void UpdateTestConditions(bool IsUnchunked, SupportedPDMode PDModes, List<AMS_validation.BringUpProcedure> lsBUProc, PortPowerRole portPwrRole = PortPowerRole.UnknownPortPowerRole)
        {
            try
            {
                /// Test conditions priority 
                /// 1. BU --> based on TestCaseEnum get all the BU group msg list
                /// 2. SrcPwrRole 
                /// 3. SnkPowerRole
                /// 4. DRP 
                List<AMS_validation.BringUpProcedure> bringUpCollec = new List<AMS_validation.BringUpProcedure>();
                if (portPwrRole == PortPowerRole.UnknownPortPowerRole)
                {
                    //If none of above, assume all 
                    bringUpCollec = lsBUProc;
                }
                else if (portPwrRole == PortPowerRole.DRP)
                {
                    bringUpCollec.Add(AMS_validation.BringUpProcedure.DataRoleSwap_Chunked_DRP);
                }
                else if (portPwrRole == PortPowerRole.Sink)
                {
                    bringUpCollec.Add(AMS_validation.BringUpProcedure.DataRoleSwap_Chunked_UFP);
                }
                else
                {
                    //Not supported
                }

                // Any DUT other than an EPR cable gets role- and revision-based conditions, one
                // group per bring-up. An EPR cable instead gets VCONN-level conditions and ignores
                // the bring-ups.
                if (ModuleHelper.DUTType != USBPDDeviceType.EPR_Cable)
                {
                    foreach (var bringUpMode in bringUpCollec)
                    {
                        PDM_TestConditions chunkedTestCaseEnum_drs = PDM_TestConditions.UnKnown;
                        PDM_TestConditions unchunkedTestCaseEnum_drs = PDM_TestConditions.UnKnown;
                        PDM_TestConditions testCaseEnum_SR = PDM_TestConditions.UnKnown;

                        // A DRP role forces the source conditions for every bring-up, whatever the
                        // bring-up procedure is.
                        bool isSrcCondition = bringUpMode == AMS_validation.BringUpProcedure.DataRoleSwap_Chunked_DRP
                            || bringUpMode == AMS_validation.BringUpProcedure.DataRoleSwap_UnChunked_DRP
                            || portPwrRole == PortPowerRole.DRP;
                        if (isSrcCondition)
                        {
                            chunkedTestCaseEnum_drs = PDM_TestConditions.Src_PD3;
                            unchunkedTestCaseEnum_drs = PDM_TestConditions.Src_Unchunked_PD3;
                            testCaseEnum_SR = PDM_TestConditions.Src_PD2;
                        }
                        else
                        {
                            // If a bring-up is neither a DRP nor a UFP swap and the role is not
                            // Sink, the three values stay UnKnown. They are still appended for the
                            // matching PD modes.
                            bool isSnkCondition = bringUpMode == AMS_validation.BringUpProcedure.DataRoleSwap_Chunked_UFP
                                || bringUpMode == AMS_validation.BringUpProcedure.DataRoleSwap_UnChunked_UFP
                                || portPwrRole == PortPowerRole.Sink;
                            if (isSnkCondition)
                            {
                                chunkedTestCaseEnum_drs = PDM_TestConditions.Snk_PD3;
                                unchunkedTestCaseEnum_drs = PDM_TestConditions.Snk_Unchunked_PD3;
                                testCaseEnum_SR = PDM_TestConditions.Snk_PD2;
                            }
                        }

                        // Worked example: a sink bring-up with PD2_PD3 and IsUnchunked true
                        // appends Snk_PD3, Snk_Unchunked_PD3 and Snk_PD2. With PD3 only and
                        // IsUnchunked false it appends just Snk_PD3. With PDModes UnKnown nothing
                        // is appended.
                        if (PDModes == SupportedPDMode.PD3 || PDModes == SupportedPDMode.PD2_PD3)
                        {
                            PDMTestConditions_SW.Add(chunkedTestCaseEnum_drs);
                            if (IsUnchunked)
                                PDMTestConditions_SW.Add(unchunkedTestCaseEnum_drs);
                        }
                        if (PDModes == SupportedPDMode.PD2 || PDModes == SupportedPDMode.PD2_PD3)
                        {
                            PDMTestConditions_SW.Add(testCaseEnum_SR);
                        }
                    }
                }
                else
                {
                    // This low-VCONN PR-swap case gets three levels (min, mid and max) regardless
                    // of PDModes.
                    if (ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.AtLowVconnCableSHOULDNOTsupportPRSwap_PDSpecR2)
                    {
                        PDMTestConditions_SW.Add(PDM_TestConditions.MinV_PD3);
                        PDMTestConditions_SW.Add(PDM_TestConditions.MidV_PD3);
                        PDMTestConditions_SW.Add(PDM_TestConditions.MaxV_PD3);
                    }
                    else
                    {
                        // Any other cable case gets two levels: PD3 variants for PD3 or PD2_PD3,
                        // and PD2 variants for every other mode, including UnKnown.
                        if (PDModes == SupportedPDMode.PD3 || PDModes == SupportedPDMode.PD2_PD3)
                        {
                            PDMTestConditions_SW.Add(PDM_TestConditions.MinV_PD3);
                            PDMTestConditions_SW.Add(PDM_TestConditions.MaxV_PD3);
                        }
                        else
                        {
                            PDMTestConditions_SW.Add(PDM_TestConditions.MinV_PD2);
                            PDMTestConditions_SW.Add(PDM_TestConditions.MaxV_PD2);
                        }
                    }
                }

                // The order becomes the enum's value order, not insertion order, and duplicates
                // are kept. This order fixes the 1-based keys Configure assigns.
                PDMTestConditions_SW.Sort();    // enum's values [0-?] for all elements are sequential and hence it can be uNaMbiguously sorted 
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds the message script. The outer split is PDValidationHelper.IsNewImp, and the inner
        /// split is IsFWImple. bRet becomes true in the legacy non-firmware branch when
        /// MessageGroup_AfterPDC exists, and in the new-implementation branch. A caught exception
        /// sets it to false.
        /// </summary>
        public override bool Configure()
        {
            bool bRet = false;
            try
            {
                // A missing VIF field maps to Field_NA, so only an explicit Status.On sets the
                // matching flag passed to PDMBUDetails.
                Status? dhrTstCase = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DHR_Response_A) ?? Status.Field_NA;
                Status? SrcSnkTstCase = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Src_Snk_CC_Test) ?? Status.Field_NA;
                bool IsSrcSnkTstCase = false;
                bool IsDHRTstCase = false;
                if (SrcSnkTstCase == Status.On)
                    IsSrcSnkTstCase = true;
                if (dhrTstCase == Status.On)
                    IsDHRTstCase = true;
                if (!PDValidationHelper.IsNewImp)
                {
                    if (!IsFWImple)
                    {
                        // Tester output stays disabled while the script is assembled.
                        // ConstructModeSpecificBuffer re-enables it near the end of each buffer.
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        if (m_ObjConfHelp.MessageGroup_AfterPDC != null)
                        {
                            // The legacy branch ignores the out values (IsDRS, pdModes and
                            // portPwrRole) and uses only the returned bring-up list.
                            var lsBU = TCParamHelper.PDMBUDetails(m_ObjPD2Helper.bUData, ObjTestCaseDetails.TestCaseEnum, ModuleHelper.DUTType_P1, out bool IsDRS, out SupportedPDMode pdModes, out PortPowerRole portPwrRole, IsSrcSnkTstCase, IsDHRTstCase);
                            var newBU = AMS_validation.BringUpProcedure.ComplianceTest;
                            if (lsBU != null)
                            {
                                foreach (AMS_validation.BringUpProcedure bringUp in lsBU)
                                {
                                    // When the configured bring-up is None or ComplianceTest,
                                    // every item builds ComplianceTest packets. The item itself is
                                    // still passed as the role procedure, so the tester role and
                                    // dual-role bit follow that item.
                                    if (objBringUp.SetBringUp_ForConfiguration == AMS_validation.BringUpProcedure.None || objBringUp.SetBringUp_ForConfiguration == AMS_validation.BringUpProcedure.ComplianceTest)
                                    {
                                        newBU = AMS_validation.BringUpProcedure.ComplianceTest;
                                    }
                                    else
                                    {
                                        newBU = bringUp;
                                    }
                                    // PD2 - 0, PD3 - 1, Both 2
                                    if (m_SupportedPDVersion == SupportedPDMode.PD2_PD3)
                                    {
                                        ConstructModeSpecificBuffer(PD_Spec_Revision.R2_0, newBU, bringUp);
                                    }
                                    //PD2
                                    else if (m_SupportedPDVersion == SupportedPDMode.PD2)
                                    {
                                        ConstructModeSpecificBuffer(PD_Spec_Revision.R2_0, newBU, bringUp);
                                    }
                                    //PD3
                                    else if (m_SupportedPDVersion == SupportedPDMode.PD3)
                                    {
                                        ConstructModeSpecificBuffer(PD_Spec_Revision.R3_0, newBU, bringUp);
                                    }
                                }

                                // Second pass adds the R3 buffers only when both revisions are
                                // supported, so all R2 conditions come before all R3 conditions.
                                foreach (AMS_validation.BringUpProcedure bringUp in lsBU)
                                {
                                    if (objBringUp.SetBringUp_ForConfiguration == AMS_validation.BringUpProcedure.None || objBringUp.SetBringUp_ForConfiguration == AMS_validation.BringUpProcedure.ComplianceTest)
                                    {
                                        newBU = AMS_validation.BringUpProcedure.ComplianceTest;
                                    }
                                    else
                                    {
                                        newBU = bringUp;
                                    }
                                    //Unchunk --> PD3
                                    if (m_SupportedPDVersion == SupportedPDMode.PD2_PD3)
                                    {
                                        ConstructModeSpecificBuffer(PD_Spec_Revision.R3_0, newBU, bringUp);
                                    }
                                }
                            }
                            else
                            {
                                // With no bring-up list, a single ComplianceTest procedure is
                                // built for each revision that ConstructAPIList selects.
                                ConstructAPIList(newBU, newBU);
                            }

                            /// some test cases have non desired messagelist with respective to Test conditions 
                            /// example: Step: A not logically seen in seq of A -> S 
                            /// in such cases overwrite the conditions helper with explicit details 

                            bool AlterConfiguredPacketDetails = false;
                            // The result starts false, and CheckTestExecModeStatus can only switch
                            // it to true.
                            AlterConfiguredPacketDetails = CheckTestExecModeStatus(AlterConfiguredPacketDetails);

                            // For the listed cable cases and for EPR-range cases, the entries
                            // built above are discarded and replaced with plain entries. Each new
                            // entry is R3, and for an EPR cable it carries the expected VCONN
                            // level. These entries carry none of the group-message offsets that
                            // ConstructModeSpecificBuffer recorded.
                            if (AlterConfiguredPacketDetails)
                            {
                                ///clearing default conditions helper 
                                m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Clear();
                                // Set together with the 0-based rebuild, so later lookups do not
                                // expect the indices that the buffer construction assigned.
                                m_ObjPD2Helper.m_SupportedPDModes_Details.SkipIndexCheck = true;
                                /// overwriting default conditions helper with conditions metadata of the test case 
                                for (int i = 0; i < m_ObjPD2Helper.TestConditionCount; i++)
                                {
                                    // For an EPR cable, ExpVconnLev needs at least
                                    // TestConditionCount entries. A shorter list throws, and the
                                    // catch makes Configure return false.
                                    PDModeDetails pdModeDetails = new PDModeDetails();
                                    pdModeDetails.rev = PD_Spec_Revision.R3_0;   // default to R3
                                    if (ModuleHelper.DUTType == USBPDDeviceType.EPR_Cable)
                                        pdModeDetails.VconnLev = m_ObjConfHelp.ExpVconnLev[i];
                                    m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Add(i, pdModeDetails);
                                }
                            }
                            bRet = true;
                        }
                    }
                    else
                    {
                        // Two controller commands are queued. The PDM mode command (isEPRTest
                        // decides the EPR flag) is followed by the start command that carries the
                        // test id and cable flags. Each payload is taken from m_databuffer_PDC
                        // right after its controller call.
                        FwMsgCfg cfgfeInfo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                        var isEprModeCapable = true;
                        // A captive cable marks the DUT as not EPR-mode capable for the start
                        // command.
                        if (m_ObjPD2Helper.IscaptiveCable == Status.On)
                            isEprModeCapable = false;
                        bool isActiveCable = false;
                        // These four cable types are reported to the firmware as active cables,
                        // and every other cable is reported as passive.
                        if (ModuleHelper.TestCable_P1 == TestCable.Emarked_A_MaleMale || ModuleHelper.TestCable_P1 == TestCable.Emarked_C_Male_Male || ModuleHelper.TestCable_P1 == TestCable.Emarked_A_to_C_Male_Male || ModuleHelper.TestCable_P1 == TestCable.MalestoMale_Vdesier_Balanced_Cable_MM)
                            isActiveCable = true;

                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        FwMsgCfg msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                        //  Indicate to Configure PDC in Legacy Mode 
                        bool isEPRTest = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                        m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, isEPRTest);
                        msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        // The mode command gets 50 ms transmit and receive timers. The start
                        // message keeps its constructor defaults.
                        msgCfg.TxTimer = 50;
                        msgCfg.RxExpTimer = 50;
                        m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(msgCfg);
                        // The id is offset from the test case enum by PDMTestCaseEnumOffset.
                        int pdmID = (int)ObjTestCaseDetails.TestCaseEnum - PDMTestCaseEnumOffset;
                        m_ObjConfHelp.m_objPDCtrl.StartPDMTestCase(pdmID, ModuleHelper.DUTType, isEprModeCapable, isActiveCable);
                        cfgfeInfo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgfeInfo);

                        bool IsDRS = false;
                        SupportedPDMode pdModes = SupportedPDMode.UnKnown;
                        PortPowerRole portPwrRole = PortPowerRole.UnknownPortPowerRole;
                        // Unlike the legacy branch, this branch uses the out values: IsDRS adds
                        // the unchunked conditions, and pdModes and portPwrRole choose the
                        // condition set.
                        var lsBU = TCParamHelper.PDMBUDetails(m_ObjPD2Helper.bUData, ObjTestCaseDetails.TestCaseEnum, ModuleHelper.DUTType_P1, out IsDRS, out pdModes, out portPwrRole, IsSrcSnkTstCase, IsDHRTstCase);
                        var newBU = AMS_validation.BringUpProcedure.ComplianceTest;
                        if (lsBU != null)
                        {
                            int bringUpCount = lsBU.Count;

                            /// determining safe Bringup Count
                            /// Reason: Out of the BringUp procedures 
                            /// there are few cases where a single BU  is added twice or more because BU is performed for both source and sink
                            /// Example: for test Case A-> Src-Src-1 
                            ///BU are as follows 
                            ///GenericDRS_Chunked_DRP --> for source 
                            ///GenericDRS_Chunked_UFP --> for Sink
                            if (IsDRS)
                            {
                                bringUpCount = bringUpCount * 2;//since chunked and unchunked conditions are equally combined, multiplying count by 2
                            }
                            else
                            {

                            }
                            // IsDRS is passed as the unchunked flag, so a data-role-swap case gets
                            // both chunked and unchunked variants for PD3 modes.
                            UpdateTestConditions(IsDRS, pdModes, lsBU, portPwrRole);

                            int cnt = 0;

                            // Keys start at 1 because cnt is incremented before each Add. For
                            // example, three sorted conditions become keys 1, 2 and 3.
                            foreach (var item in PDMTestConditions_SW)      //why sequential? to prevent a possible start address mismatch
                            {
                                cnt++;
                                PDModeDetails ModeDet = new PDModeDetails();
                                // With a bring-up list, the details are decoded from the enum name
                                // by ConvertTestConditionEnumToModeDet. Without a list, the
                                // validation helper's name-based update is used instead.
                                ConvertTestConditionEnumToModeDet(item, ModeDet);
                                m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Add(cnt, ModeDet);
                            }
                        }
                        else
                        {
                            UpdateTestConditions(IsDRS, pdModes, lsBU, portPwrRole);
                            int cnt = 0;
                            foreach (var item in PDMTestConditions_SW)
                            {
                                cnt++;
                                PDModeDetails ModeDet = new PDModeDetails();
                                m_ObjPD2Helper.UpdatePDModDetailsUsingTestConditionName(item, ModeDet);
                                m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Add(cnt, ModeDet);
                            }
                        }
                    }
                }
                else
                {
                    // New implementation. The firmware variant sends the same two PDM commands but
                    // builds no condition list. The non-firmware variant builds one buffer per
                    // call.
                    if (IsFWImple)
                    {
                        var isEprModeCapable = true;
                        if (m_ObjPD2Helper.IscaptiveCable == Status.On)
                            isEprModeCapable = false;
                        bool isActiveCable = false;
                        if (ModuleHelper.TestCable_P1 == TestCable.Emarked_A_MaleMale || ModuleHelper.TestCable_P1 == TestCable.Emarked_C_Male_Male || ModuleHelper.TestCable_P1 == TestCable.Emarked_A_to_C_Male_Male || ModuleHelper.TestCable_P1 == TestCable.MalestoMale_Vdesier_Balanced_Cable_MM)
                            isActiveCable = true;

                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        FwMsgCfg msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                        FwMsgCfg cfgfeInfo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                        //  Indicate to Configure PDC in Legacy Mode 
                        bool isEPRTest = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                        m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, isEPRTest);
                        msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        msgCfg.TxTimer = 50;
                        msgCfg.RxExpTimer = 50;
                        m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(msgCfg);
                        int pdmID = (int)ObjTestCaseDetails.TestCaseEnum - PDMTestCaseEnumOffset;
                        m_ObjConfHelp.m_objPDCtrl.StartPDMTestCase(pdmID, ModuleHelper.DUTType, isEprModeCapable, isActiveCable);
                        cfgfeInfo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgfeInfo);
                    }
                    else
                    {
                        // Configure is expected to run once per condition. TestCondInd selects the
                        // entry by its position in the dictionary's enumeration order, not by key,
                        // and the construction call advances it. With three entries, calls one to
                        // three build buffers, and a fourth call builds nothing but still returns
                        // true.
                        if (TestCondInd < m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList().Count)
                        {
                            var modeBasedDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList()[TestCondInd];
                            ConstructModeSpecificBufferNew(modeBasedDetails.Value.rev, modeBasedDetails.Value);
                        }
                    }
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Decodes a condition enum into ModeDetails by searching the text of its declared name.
        /// VCONN level is tested in the order Min, Mid, Max and defaults to Vconn_Min. Revision
        /// needs the text Rev3 or Rev2, and otherwise becomes UnKnown. Src sets a source role, and
        /// a name that also contains Snk ends as Sink because that check runs second. A name with
        /// neither leaves TstPwrRle unchanged. For example, a name containing both Max and Rev3
        /// gives Vconn_Max and R3_0.
        /// </summary>
        public static void ConvertTestConditionEnumToModeDet(PDM_TestConditions items, PDModeDetails ModeDet)
        {
            try
            {
                if (items.DeclaredName().Contains("Min"))
                {
                    ModeDet.VconnLev = VconnVoltage.Vconn_Min;
                }
                else if (items.DeclaredName().Contains("Mid"))
                {
                    ModeDet.VconnLev = VconnVoltage.Vconn_Mid;
                }
                else if (items.DeclaredName().Contains("Max"))
                {
                    ModeDet.VconnLev = VconnVoltage.Vconn_Max;
                }
                else ModeDet.VconnLev = VconnVoltage.Vconn_Min;

                if (items.DeclaredName().Contains("Rev3"))
                    ModeDet.rev = PD_Spec_Revision.R3_0;
                else if (items.DeclaredName().Contains("Rev2"))
                    ModeDet.rev = PD_Spec_Revision.R2_0;
                else
                {
                    ModeDet.rev = PD_Spec_Revision.UnKnown;
                }
                if (items.DeclaredName().Contains("Src"))
                    ModeDet.TstPwrRle = TesterPowerRole.Source;
                if (items.DeclaredName().Contains("Snk"))
                    ModeDet.TstPwrRle = TesterPowerRole.Sink;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns true for the five VCONN cable cases when the DUT is an EPR cable, or for any
        /// EPR-range case. Otherwise it returns the value passed in unchanged, which Configure
        /// passes as false.
        /// </summary>
        private bool CheckTestExecModeStatus(bool AlterConfiguredPacketDetails)
        {
            if ((ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR2 || ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR3 || ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.AtLowVconnCableMustNOTChangetheVCONN_PDSpecR3 || ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.AtLowVconnCableSHOULDNOTsupportPRSwap_PDSpecR2 || ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.AtLowVconnCableSHOULDNOTsupportPRSwap_PDSpecR3) && ModuleHelper.DUTType == USBPDDeviceType.EPR_Cable)
            {
                AlterConfiguredPacketDetails = true;
            }
            else if (ModuleHelper.CheckEPRTestCaseEnumRange(ObjTestCaseDetails.TestCaseEnum))
            {
                AlterConfiguredPacketDetails = true;
            }
            return AlterConfiguredPacketDetails;
        }

        /// <summary>
        /// Builds one buffer per revision implied by m_SupportedPDVersion: R2 then R3 for PD2_PD3,
        /// R3 for PD3, and R2 for any other value. Each call advances TestCondInd.
        /// </summary>
        private void ConstructAPIList(AMS_validation.BringUpProcedure buProc = AMS_validation.BringUpProcedure.ComplianceTest, AMS_validation.BringUpProcedure buProcSetRle = AMS_validation.BringUpProcedure.ComplianceTest)
        {
            try
            {

                if (m_SupportedPDVersion == SupportedPDMode.PD2_PD3)
                {
                    ConstructModeSpecificBuffer(PD_Spec_Revision.R2_0, buProc, buProcSetRle);
                    ConstructModeSpecificBuffer(PD_Spec_Revision.R3_0, buProc, buProcSetRle);
                }
                else if (m_SupportedPDVersion == SupportedPDMode.PD3)
                {
                    ConstructModeSpecificBuffer(PD_Spec_Revision.R3_0, buProc, buProcSetRle);
                }
                else
                {
                    // Default to R2
                    ConstructModeSpecificBuffer(PD_Spec_Revision.R2_0, buProc, buProcSetRle);
                }
            }
            catch (Exception i)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(i);
            }

        }

        #region USBPD_2.0_BaseTestCase_DRP.cs

        /// <summary>
        /// Decides whether the tester's capability message gets the dual-role and comm bits for
        /// this case. The range tests compare enum values, so they rely on the declaration order of
        /// ComplianceTestEnum and include both ends. Any case outside the two listed cases and the
        /// three ranges returns false.
        /// </summary>
        private bool Enable_Dual_Role_Bit_ApplicableTestCases(ComplianceTestEnum testCaseEnum)
        {
            bool enableReqData = false;
            try
            {
                /// Note: In dual role test cases 
                /// single port sends Src/Snk capabilities bit and must return src/snk capabilities to set the DRD bit of the port
                /// Hence in test cases where we need to ask source to send src capabilities 
                /// We are adding Capablities request bit in PC>TD message 



                //Testinitiators send SRCcap Bit, Responder sends EnterUSB and Test for state transition
                if (testCaseEnum == ComplianceTestEnum.AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR3 || testCaseEnum == ComplianceTestEnum.DRPAssertUnchunkedGenericDataRoleSwaprejectSinkCapabilitiesRequest_PDSpecR2)
                {
                    enableReqData = true;
                }
                //Testinitiators send SRCcap Bit, Responder sends SRCcap Response
                /// 492 -> ComplianceTestEnum.DataRoleSwapPRDR_Chunked_ComplianceR2
                /// 498 -> ComplianceTestEnum.DataRoleSwapPRDR_UnChunked_ComplianceR2
                else if (testCaseEnum >= ComplianceTestEnum.DataRoleSwapPRDR_Chunked_ComplianceR2 && testCaseEnum <= ComplianceTestEnum.DataRoleSwapPRDR_UnChunked_ComplianceR2)
                {
                    enableReqData = true;
                }
                //Testinitiators send SRCcap Bit, Responder sends SKNcap Response
                /// 499 -> ComplianceTestEnum.normalDataRoleSwap_UFP_ChunkedR2
                /// 508 -> ComplianceTestEnum.normalDataRoleSwap_UFP_UnChunkedR2
                else if (testCaseEnum >= ComplianceTestEnum.normalDataRoleSwap_UFP_ChunkedR2 && testCaseEnum <= ComplianceTestEnum.normalDataRoleSwap_UFP_UnChunkedR2)
                {
                    enableReqData = true;
                }
                //Responder Sends SRCcap asynchronisly and test for Testeq of Port Partner
                /// 511 -> ComplianceTestEnum.GenericDataRoleSwapSrcToSrcChunkR2
                /// 519 -> ComplianceTestEnum.GenericDataRoleSwapSrcToSrcUnChunkR2
                else if (testCaseEnum >= ComplianceTestEnum.GenericDataRoleSwapSrcToSrcChunkR2 && testCaseEnum <= ComplianceTestEnum.GenericDataRoleSwapSrcToSrcUnChunkR2)
                {
                    enableReqData = true;
                }
                else
                {
                    enableReqData = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return enableReqData;
        }

        /// <summary>
        /// This Function Updates Dual Role Bit to Capability Data Message for PD V2.0 Test Cases(DRP)
        /// </summary>
        /// <param name="newtstrValidationFileds"></param>
        /// <param name="configtstrValidationFileds"></param>
        private void UpdateDual_Role_Bit(ref TesterFields_Validation newtstrValidationFileds,
            TesterFields_Validation configtstrValidationFileds,
            AMS_validation.BringUpProcedure buProc,
            TestCaseDetails objTestCase)
        {
            // Produces the validation fields for one condition from the configured tester fields.
            // The bits are changed only for a dual-role DUT on a chunked DRP data-role or PR swap
            // in an applicable case. Otherwise the configured fields are used as they are. For
            // dual-role DUTs, m_iDualRolePower is then set to follow the resulting dual-role bit.
            // For other DUTs that setting is left untouched.
            try
            {
                //Check DUT Type if DUT Type is DRP Enable Dual Power /Data Role Bit
                if (ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider || ModuleHelper.DUTType == USBPDDeviceType.Provider_Consumer)
                {
                    // Enable Communication/Data and Dual Power Bit of Tester's source Capability Message
                    // For Following Test Cases only
                    // 1.DRP_Assert,Deassert and Retain Data Role After Chuncked GenericDataRoleSwap
                    // 2.DRP_Assert,Deassert and Retain Data Role After UnChuncked GenericDataRoleSwap
                    // 3.DRP_Assert,Deassert and Retain Data Role After Chuncked GenericPowerRoleSwap
                    // 4.DRP_Assert,Deassert and Retain Data Role After UnChuncked GenericPowerRoleSwap
                    // 5.DRPAssertchunkedGenericDataRoleSwapRejectSinkCapabilitiesRequest
                    // 6.DRPAssertUnchuckedGenericDataRoleSwapRejectSinkCapabilitiesRequest
                    // Only considering test steps A,C and D(A,C for ChuncedDataRoleSwap)(A,C for unChuncedData role Swap
                    // Chucked  0:Non_Communication_Capable, 1: Communication_Capable 
                    //For PDV2.0(DRP) Test case (Test Step > A )
                    if (buProc == AMS_validation.BringUpProcedure.DataRoleSwap_Chunked_DRP ||
                        buProc == AMS_validation.BringUpProcedure.PR_Swap_Chunked_DRP)
                    {
                        if (Enable_Dual_Role_Bit_ApplicableTestCases(objTestCase.TestCaseEnum))

                        {
                            //// We need to set the dual-role bit of the port (if it must be set)
                            //// Leaving settings unchanged from the configuration
                            //// Hence not touching communications capability of the port - To be done only when needed for test

                            if (configtstrValidationFileds.bUsbCommCapable == 0)
                                newtstrValidationFileds.bUsbCommCapable = 0;
                            else
                                newtstrValidationFileds.bUsbCommCapable = 1;

                            //if chunked bit set to 0 for SSC_CPB_UnCnk and SSC_CPB_Cnk Test Cases 
                            if (configtstrValidationFileds.bIsUnChunked == 0)
                                newtstrValidationFileds.bIsUnChunked = 0;
                            else
                                newtstrValidationFileds.bIsUnChunked = 1;

                            // Dual-role power is forced on for these cases. The other fields of
                            // the target keep whatever they already held.
                            newtstrValidationFileds.bISDualRolePower = 1;// this test case is supported only for DRP
                        }
                        else
                        {
                            newtstrValidationFileds = configtstrValidationFileds;
                        }
                    }
                    else
                    {
                        newtstrValidationFileds = configtstrValidationFileds;
                    }

                    // Mirrors the result into the config helper so the tester is configured as
                    // dual-role exactly when the capability bit says so.
                    if (newtstrValidationFileds.bISDualRolePower == 1)
                    {
                        // Set Testers Data Role also to DRP
                        m_ObjConfHelp.m_iDualRolePower = 1;
                    }
                    else
                    {
                        // Set Testers Data Role to DFP/UFP whatever it is set as per Configuration file
                        m_ObjConfHelp.m_iDualRolePower = 0;
                    }
                }
                else
                {
                    // If DUT Type Is Not DRP Testers Data Role also should in DRP, to Match With DUT Capabilities
                    newtstrValidationFileds = configtstrValidationFileds;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Appends one condition's messages to MessageGroup_Consolidated and records a
        /// PDModeDetails entry with offsets into that list. The order is: controller configuration,
        /// sink VDM setup, an optional PDM mode message, SinkTxOK, the Before_BU group, the
        /// bring-up group, the AfterPDC group, and an optional CC-line query. Calls accumulate into
        /// the same list, so each call's offsets start where the previous call ended. TestCondInd
        /// advances in finally, even when an exception is logged.
        /// </summary>
        private bool ConstructModeSpecificBuffer(PD_Spec_Revision specRev,
            AMS_validation.BringUpProcedure buProc = AMS_validation.BringUpProcedure.ComplianceTest,
            AMS_validation.BringUpProcedure buProcSetRole = AMS_validation.BringUpProcedure.ComplianceTest
            )
        {
            bool bRet = false;
            try
            {
                PDMCaseHandling(buProc);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // VDM 2.0 goes with revision 3 and 1.0 with every other revision. This message is
                // not added to the consolidated list directly; it is placed in the bring-up group
                // after the tester revision message.
                VDM_VERSION vdm_version = VDM_VERSION.VERSION_1_0;
                if (specRev == PD_Spec_Revision.R3_0)
                    vdm_version = VDM_VERSION.VERSION_2_0;

                FwMsgCfg msgCfg = null;
                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.SetVDMRevNum((int)vdm_version, true);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.strmsgtype = "Set VDM Rev Num";
                msgCfg.RxExpTimer = 5;
                msgCfg.TxTimer = 5;

                PDModeDetails ModeDet = new PDModeDetails();
                // The new entry's validation fields come from the tester bring-up fields, adjusted
                // by the dual-role rules for the role procedure.
                UpdateDual_Role_Bit(ref ModeDet.valFields, m_ObjPD2Helper.TstrBU_ValidationFields, buProcSetRole, ObjTestCaseDetails);

                if (specRev == PD_Spec_Revision.R2_0)
                {
                    ModeDet.rev = PD_Spec_Revision.R2_0;
                    // The offset is taken before this call's first message is added, so it points
                    // at that message. For example, if 12 messages are already queued, GrpMsgInd
                    // is 12.
                    ModeDet.GrpMsgInd = m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count;
                }
                else
                {
                    ModeDet.rev = PD_Spec_Revision.R3_0;
                    ModeDet.GrpMsgInd = m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count;
                }

                FwMsgCfg msgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Unknown);
                msgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg1.RxExpTimer = 5;
                msgCfg1.TxTimer = 5;
                m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(msgCfg1);

                // The start assertion (false) here and the end assertion (true) after the bring-up
                // bracket this condition. Both use the TestCondInd value from before this call
                // increments it.
                m_ObjPD2Helper.AddTestStAsrtMsg(false, TestCondInd, ObjTestCaseDetails);


                //Modifying Config and Capability message supporting REV2 and REV3
                FwMsgCfg cfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                // Configures sink VDM handling with fixed flags. Both revisions receive the same
                // settings.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(true, true, true, true, true, false, false, false, 0, 0);
                cfgMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                cfgMsg.TxTimer = 5;
                cfgMsg.RxExpTimer = 5;
                m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgMsg);

                cfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                bool isEPRTest = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, isEPRTest);
                cfgMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                cfgMsg.TxTimer = 5;
                cfgMsg.RxExpTimer = 5;
                // The PDM mode command is always issued to the controller, but its message is
                // queued only when USB_2_0_Engine.IsOldRep is set.
                if (USB_2_0_Engine.IsOldRep)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgMsg);
                }
                FwMsgCfg msgCfg2 = null;
                msgCfg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
                msgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg2.RxExpTimer = 5;
                msgCfg2.TxTimer = 5;
                m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(msgCfg2);


                // The same Before_BU messages are appended again for every condition. The group
                // itself is not cleared here.
                for (int iMsgInd = 0; iMsgInd < m_ObjConfHelp.MessageGroup_Before_BU.msgList.Count; iMsgInd++)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(m_ObjConfHelp.MessageGroup_Before_BU.msgList[iMsgInd]);
                }

                FwMsgCfg testerSrcMsgCnfg;
                testerSrcMsgCnfg = null;
                //tester's PD rev to be set
                testerSrcMsgCnfg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.SetTesterMsgRevNum((int)specRev, true);
                testerSrcMsgCnfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                testerSrcMsgCnfg.RxExpTimer = 5;
                testerSrcMsgCnfg.TxTimer = 5;
                // Bring-up group order: tester revision, VDM revision, tester behaviour messages,
                // then the bring-up packets. The whole group is copied into the consolidated list
                // after them.
                objBringUp.UpdateBU_GroupMessageList(testerSrcMsgCnfg);
                objBringUp.UpdateBU_GroupMessageList(msgCfg);
                BindingList<FwMsgCfg> binding_Lst = new BindingList<FwMsgCfg>();
                // The tester role comes from the role procedure. It sets both the capability PDOs
                // and the behaviour messages generated for this condition.
                ModeDet.TstPwrRle = m_ObjPD2Helper.SetTesterPowerRole(ObjTestCaseDetails, buProcSetRole);
                objBringUp.SetTester_Source_Sink_CapabilitiesPDO(ModeDet.TstPwrRle);
                var configureMessagesList = objBringUp.ConfigureTesterBehaviour(ModeDet.TstPwrRle);
                objBringUp.UpdateBU_GroupMessageList(configureMessagesList);

                bool IsWaitTimeupdated = false;
                // The first behaviour message gets a 2000 ms transmit and receive wait. If there
                // are no behaviour messages, the first AfterPDC message gets that wait instead.
                // That change is made in place, so it persists for later calls.
                if (configureMessagesList.Count > 0)
                {
                    configureMessagesList.First().TxTimer = 2000;
                    configureMessagesList.First().RxExpTimer = 2000;
                    IsWaitTimeupdated = true;
                }

                if (buProc == AMS_validation.BringUpProcedure.ComplianceTest)
                {
                    binding_Lst = objBringUp.GenerateBU_Pakets(ObjTestCaseDetails, AMS_validation.BringUpProcedure.ComplianceTest);
                    objBringUp.UpdateBU_GroupMessageList(binding_Lst);
                }
                else
                {
                    binding_Lst = objBringUp.GenerateBU_Pakets(ObjTestCaseDetails, buProc);
                    objBringUp.UpdateBU_GroupMessageList(binding_Lst);
                }
                for (int iMsgInd = 0; iMsgInd < objBringUp.msgLst_BU.msgList.Count; iMsgInd++)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(objBringUp.msgLst_BU.msgList[iMsgInd]);
                }
                m_ObjPD2Helper.AddTestStAsrtMsg(true, TestCondInd, ObjTestCaseDetails);
                // Marks where this condition's after-PDC part starts. The offset is taken before
                // ResetConsolidatedMsgLst can clear the list and before the AfterPDC messages are
                // appended.
                ModeDet.After_PDC_St_GrpMsgInd = m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count;
                if (!IsWaitTimeupdated)
                {
                    if (m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Count > 0)
                    {
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList[0].TxTimer = 2000;
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList[0].RxExpTimer = 2000;
                    }
                }
                // Clearing removes every queued message, including those from earlier conditions.
                // Only the AfterPDC group and the optional CC-line message remain after this call.
                if (m_ObjConfHelp.ResetConsolidatedMsgLst)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Clear();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebLog, $"Reset consolidated for {ObjTestCaseDetails.TestCaseEnum.DeclaredName()}");
                }
                for (int iMsgInd = 0; iMsgInd < m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Count; iMsgInd++)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(m_ObjConfHelp.MessageGroup_AfterPDC.msgList[iMsgInd]);
                }
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // For EPR cables and cases declared after the high-VCONN R3 PR-swap case, a
                // CC-line details query is queued. Its first constructor argument differs from the
                // other messages'.
                if (ModuleHelper.DUTType == USBPDDeviceType.EPR_Cable
                    && (int)ObjTestCaseDetails.TestCaseEnum > (int)ComplianceTestEnum.AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR3)
                {
                    FwMsgCfg cfgMsg_Basedcableinstance = new FwMsgCfg(true, false, SOP_TYPE.SOP0, true);
                    cfgMsg_Basedcableinstance.TxTimer = 5;
                    cfgMsg_Basedcableinstance.RxExpTimer = 5;
                    m_ObjConfHelp.m_objPDCtrl.GetActiveCCLineDetails();
                    cfgMsg_Basedcableinstance.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgMsg_Basedcableinstance);
                }
                // Tester output is re-enabled once this condition's script is complete.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                ModeDet.VconnLev = m_ObjConfHelp.dVconn_Volt;
                ModeDet.BuProc = buProcSetRole;
                // The entry's VCONN level comes from the config helper, and its role procedure
                // from the caller. The total count reflects the list after this condition, and the
                // bring-up group is emptied so the next condition starts fresh.
                m_ObjPD2Helper.m_SupportedPDModes_Details.AddElementToDictionary(ModeDet);
                m_ObjPD2Helper.m_SupportedPDModes_Details.UpdateTotalCfgMsgCount(m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count);
                objBringUp.ClearBU_GroupMessageList();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            finally
            {
                TestCondInd++;
            }
            return bRet;
        }

        private void PDMCaseHandling(AMS_validation.BringUpProcedure buProc)
        {
        }
        #endregion




        //Only for new imp
        private bool ConstructModeSpecificBufferNew(
            PD_Spec_Revision specRev,
            PDModeDetails modeDet = null
            )
        {
            // Same message sequence as ConstructModeSpecificBuffer, but it fills an existing
            // dictionary entry instead of adding a new one. The entry's own BuProc supplies both
            // the packet and role procedures, and BuProc is left unchanged. The controller
            // configuration message uses a 10 ms transmit timer. A null modeDet throws at the
            // first access and is only logged, but TestCondInd still advances.
            bool bRet = false;
            try
            {
                AMS_validation.BringUpProcedure buProc = modeDet.BuProc;
                AMS_validation.BringUpProcedure buProcSetRole = modeDet.BuProc;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                VDM_VERSION vdm_version = VDM_VERSION.VERSION_1_0;
                if (specRev == PD_Spec_Revision.R3_0)
                    vdm_version = VDM_VERSION.VERSION_2_0;

                FwMsgCfg msgCfg = null;
                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.SetVDMRevNum((int)vdm_version, true);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.strmsgtype = "Set VDM Rev Num";
                msgCfg.RxExpTimer = 5;
                msgCfg.TxTimer = 5;

                UpdateDual_Role_Bit(ref modeDet.valFields, m_ObjPD2Helper.TstrBU_ValidationFields, buProcSetRole, ObjTestCaseDetails);

                if (specRev == PD_Spec_Revision.R2_0)
                {
                    modeDet.rev = PD_Spec_Revision.R2_0;
                    // The group-message offset is written into the existing entry. Validate later
                    // relies on these offsets together with the captured indices.
                    modeDet.GrpMsgInd = m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count;
                }
                else
                {
                    modeDet.rev = PD_Spec_Revision.R3_0;
                    modeDet.GrpMsgInd = m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count;
                }

                FwMsgCfg msgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Unknown);
                msgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg1.RxExpTimer = 5;
                msgCfg1.TxTimer = 10;
                m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(msgCfg1);

                // The start marker uses the current TestCondInd, which also selected this entry in
                // Configure, so markers and entries correspond by position.
                m_ObjPD2Helper.AddTestStAsrtMsg(false, TestCondInd, ObjTestCaseDetails);


                //Modifying Config and Capability message supporting REV2 and REV3
                FwMsgCfg cfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(true, true, true, true, true, false, false, false, 0, 0);
                cfgMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                cfgMsg.TxTimer = 5;
                cfgMsg.RxExpTimer = 5;
                m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgMsg);

                cfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                bool isEPRTest = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, isEPRTest);
                cfgMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                cfgMsg.TxTimer = 5;
                cfgMsg.RxExpTimer = 5;
                // As in the legacy builder, the PDM mode message is queued only when IsOldRep is
                // set.
                if (USB_2_0_Engine.IsOldRep)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgMsg);
                }
                FwMsgCfg msgCfg2 = null;
                msgCfg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
                msgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg2.RxExpTimer = 5;
                msgCfg2.TxTimer = 5;
                m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(msgCfg2);


                for (int iMsgInd = 0; iMsgInd < m_ObjConfHelp.MessageGroup_Before_BU.msgList.Count; iMsgInd++)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(m_ObjConfHelp.MessageGroup_Before_BU.msgList[iMsgInd]);
                }

                FwMsgCfg testerSrcMsgCnfg;
                testerSrcMsgCnfg = null;
                //tester's PD rev to be set
                testerSrcMsgCnfg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                m_ObjConfHelp.m_objPDCtrl.SetTesterMsgRevNum((int)specRev, true);
                testerSrcMsgCnfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                testerSrcMsgCnfg.RxExpTimer = 5;
                testerSrcMsgCnfg.TxTimer = 5;
                objBringUp.UpdateBU_GroupMessageList(testerSrcMsgCnfg);
                objBringUp.UpdateBU_GroupMessageList(msgCfg);
                BindingList<FwMsgCfg> binding_Lst = new BindingList<FwMsgCfg>();
                modeDet.TstPwrRle = m_ObjPD2Helper.SetTesterPowerRole(ObjTestCaseDetails, buProcSetRole);
                objBringUp.SetTester_Source_Sink_CapabilitiesPDO(modeDet.TstPwrRle);
                var configureMessagesList = objBringUp.ConfigureTesterBehaviour(modeDet.TstPwrRle);
                objBringUp.UpdateBU_GroupMessageList(configureMessagesList);

                bool IsWaitTimeupdated = false;
                // The same 2000 ms wait rule applies: the first behaviour message if there is one,
                // otherwise the first AfterPDC message.
                if (configureMessagesList.Count > 0)
                {
                    configureMessagesList.First().TxTimer = 2000;
                    configureMessagesList.First().RxExpTimer = 2000;
                    IsWaitTimeupdated = true;
                }

                if (buProc == AMS_validation.BringUpProcedure.ComplianceTest)
                {
                    binding_Lst = objBringUp.GenerateBU_Pakets(ObjTestCaseDetails, AMS_validation.BringUpProcedure.ComplianceTest);
                    objBringUp.UpdateBU_GroupMessageList(binding_Lst);
                }
                else
                {
                    binding_Lst = objBringUp.GenerateBU_Pakets(ObjTestCaseDetails, buProc);
                    objBringUp.UpdateBU_GroupMessageList(binding_Lst);
                }
                for (int iMsgInd = 0; iMsgInd < objBringUp.msgLst_BU.msgList.Count; iMsgInd++)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(objBringUp.msgLst_BU.msgList[iMsgInd]);
                }
                m_ObjPD2Helper.AddTestStAsrtMsg(true, TestCondInd, ObjTestCaseDetails);
                // The after-PDC offset is recorded before the optional reset and before the
                // AfterPDC messages are appended.
                modeDet.After_PDC_St_GrpMsgInd = m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count;
                if (!IsWaitTimeupdated)
                {
                    if (m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Count > 0)
                    {
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList[0].TxTimer = 2000;
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList[0].RxExpTimer = 2000;
                    }
                }
                if (m_ObjConfHelp.ResetConsolidatedMsgLst)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Clear();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebLog, $"Reset consolidated for {ObjTestCaseDetails.TestCaseEnum.DeclaredName()}");
                }
                for (int iMsgInd = 0; iMsgInd < m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Count; iMsgInd++)
                {
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(m_ObjConfHelp.MessageGroup_AfterPDC.msgList[iMsgInd]);
                }
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                if (ModuleHelper.DUTType == USBPDDeviceType.EPR_Cable
                    && (int)ObjTestCaseDetails.TestCaseEnum > (int)ComplianceTestEnum.AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR3)
                {
                    FwMsgCfg cfgMsg_Basedcableinstance = new FwMsgCfg(true, false, SOP_TYPE.SOP0, true);
                    cfgMsg_Basedcableinstance.TxTimer = 5;
                    cfgMsg_Basedcableinstance.RxExpTimer = 5;
                    m_ObjConfHelp.m_objPDCtrl.GetActiveCCLineDetails();
                    cfgMsg_Basedcableinstance.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(cfgMsg_Basedcableinstance);
                }
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                modeDet.VconnLev = m_ObjConfHelp.dVconn_Volt;

                // Only the total message count is updated. No dictionary element is added, because
                // this entry already exists.
                m_ObjPD2Helper.m_SupportedPDModes_Details.UpdateTotalCfgMsgCount(m_ObjConfHelp.MessageGroup_Consolidated.msgList.Count);
                objBringUp.ClearBU_GroupMessageList();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            finally
            {
                TestCondInd++;
            }
            return bRet;
        }

        /// <summary>
        /// Reads the capture (unless validating offline), builds and validates the AMS list, and
        /// then maps each configured condition to its captured range. Bring-up results are
        /// validated per distinct procedure. Both implementations follow the same order. The new
        /// one skips the protocol-analyser switch under firmware config, applies chunk details, and
        /// can drop bring-up validation for beta cases. Exceptions are logged, and the timing line
        /// is always written.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            string readStartTime = "";
            string readStopTime = "";
            // The read times stay empty in offline validation, so the logged read range is blank
            // in that mode.
            string validateStartTime = System.DateTime.Now.ToString("HH:mm:ss");
            TestCaseHelper.PDTestResult retTestResult = null;
            try
            {
                if (!PDValidationHelper.IsNewImp)
                {
                    if (!m_ObjPD2Helper.IsOffLineValidation)
                    {
                        readStartTime = System.DateTime.Now.ToString("HH:mm:ss");

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod, "Start : Read_All_Packets_Dynamic_Delay -->> "
                            + System.DateTime.Now.ToString() + " ");

                        // The second timeout is four times PacketReadWaitTimer_Sec. For example, 5
                        // gives 20.
                        m_ObjPD2Helper.Read_All_Packets_Dynamic_Delay(m_ObjConfHelp.MaxPktWaitTimeOut, m_ObjConfHelp.PacketReadWaitTimer_Sec * 4);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod, "Stop : Read_All_Packets_Dynamic_Delay -->> "
                            + System.DateTime.Now.ToString() + " ");
                        //Enable Tester Out
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                        // After reading, tester output is enabled and the controller is switched
                        // to protocol-analyser mode.
                        m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ProtocolAnalyser);

                        readStopTime = System.DateTime.Now.ToString("HH:mm:ss");
                    }

                    // The supported mode is pushed into the condition details before the AMS
                    // sequences are generated and validated.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.UpdateSupportedMode(m_SupportedPDVersion);

                    List<AtomicMessageSequence> lsAmsList = new List<AtomicMessageSequence>();
                    lsAmsList = m_ObjPD2Helper.Generate_And_ValidateAMS(ObjTestResults);
                    m_ObjConfHelp.StrmServ.GetAMSList_PortA = lsAmsList;
                    ConfiguredPacketDetails packetDet = m_ObjPD2Helper.m_SupportedPDModes_Details;
                    bool isPacketDetailsAltered = false;
                    // Index mapping runs after AMS generation because it looks up sequences by
                    // global message index. Step metadata is resolved only in firmware mode.
                    NewUpdate_RTAMSInfoToConfigurePDMode(packetDet, ObjTestCaseDetails);
                    if (IsFWImple) UpdateActualGlobalIndex_PDMStepMetaData();
                    UpdateBUDetails(packetDet, ObjTestCaseDetails.TestCaseEnum);
                    m_ObjPD2Helper.initial_PowerNegotiation = m_ObjPD2Helper.GetInitialPowerNegotiationStatus(m_ObjConfHelp.StrmServ.GetAMSList_PortA);
                    // The tester power role recorded during bring-up is applied after the initial
                    // power negotiation status is computed from the stored AMS list.
                    m_ObjPD2Helper.UpdateTesterPowerRole_TestCaseSpecific(objBringUp.PowerRole);
                    PDValidationHelper.LogExceptionIntoDebugLogger("Test conditions");
                    foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(item.Value.ToString());
                    }
                }
                else
                {
                    if (!m_ObjPD2Helper.IsOffLineValidation)
                    {
                        readStartTime = System.DateTime.Now.ToString("HH:mm:ss");

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod, "Start : Read_All_Packets_Dynamic_Delay -->> "
                            + System.DateTime.Now.ToString() + " ");

                        m_ObjPD2Helper.Read_All_Packets_Dynamic_Delay(m_ObjConfHelp.MaxPktWaitTimeOut, m_ObjConfHelp.PacketReadWaitTimer_Sec * 4);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod, "Stop : Read_All_Packets_Dynamic_Delay -->> "
                            + System.DateTime.Now.ToString() + " ");
                        //Enable Tester Out
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                        // Under the PDM firmware configuration the controller is not switched to
                        // protocol-analyser mode after reading.
                        if (!ModuleHelper.PDMFWImpleConfig)
                        {
                            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ProtocolAnalyser);
                        }

                        readStopTime = System.DateTime.Now.ToString("HH:mm:ss");
                    }

                    m_ObjPD2Helper.m_SupportedPDModes_Details.UpdateSupportedMode(m_SupportedPDVersion);

                    List<AtomicMessageSequence> amsList = new List<AtomicMessageSequence>();
                    amsList = m_ObjPD2Helper.Generate_And_ValidateAMS(ObjTestResults);
                    m_ObjConfHelp.StrmServ.GetAMSList_PortA = amsList;
                    ConfiguredPacketDetails configuredPacketDet = m_ObjPD2Helper.m_SupportedPDModes_Details;
                    NewUpdate_RTAMSInfoToConfigurePDMode(configuredPacketDet, ObjTestCaseDetails);
                    if (IsFWImple) UpdateActualGlobalIndex_PDMStepMetaData();
                    List<PDModeDetails> modeDetLst = configuredPacketDet.DictPDModeIndex.Values.ToList();
                    // Chunk details are refreshed from the dictionary's entry objects only under
                    // the firmware configuration.
                    if (ModuleHelper.PDMFWImpleConfig) m_ObjPD2Helper.UpdateChunkDetailsNew(modeDetLst);
                    List<AMS_validation.BringUpProcedure> lstBUProc = new List<AMS_validation.BringUpProcedure>();
                    // Collects each distinct bring-up procedure once, in dictionary order.
                    foreach (var modeDet in modeDetLst)
                    {
                        if (!lstBUProc.Contains(modeDet.BuProc))
                            lstBUProc.Add(modeDet.BuProc);
                    }
                    if (ObjTestCaseDetails.IsBetaVersion)
                    {
                        // Beta-version cases validate no bring-up at all, so an empty bring-up
                        // result is stored.
                        lstBUProc = new List<AMS_validation.BringUpProcedure>();
                    }
                    PDTestResult buTestRes = new PDTestResult("", "");
                    // Every procedure is validated, but only results for procedures other than
                    // ComplianceTest and None are added to the combined result.
                    foreach (var buProc in lstBUProc)
                    {
                        objBringUp.BringUp_ForValidation = buProc;
                        PDTestResult buProcTestRes = new PDTestResult(objBringUp.BringUp_ForValidation.ToString() ?? "", "");
                        objBringUp.ValidateBUProcHelper(buProcTestRes, ObjTestCaseDetails.TestCaseEnum);
                        if (buProc != AMS_validation.BringUpProcedure.ComplianceTest && buProc != AMS_validation.BringUpProcedure.None)
                            buTestRes.AddTest(buProcTestRes);
                    }
                    m_ObjPD2Helper.Update_BU_Testresult(buTestRes);
                    m_ObjPD2Helper.initial_PowerNegotiation = m_ObjPD2Helper.GetInitialPowerNegotiationStatus(m_ObjConfHelp.StrmServ.GetAMSList_PortA);
                    m_ObjPD2Helper.UpdateTesterPowerRole_TestCaseSpecific(objBringUp.PowerRole);
                    PDValidationHelper.LogExceptionIntoDebugLogger("Test conditions");
                    foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(item.Value.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            string validateStopTime = System.DateTime.Now.ToString("HH:mm:ss");
            FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.ForTestStatusWindow, "Base Validation time " + validateStartTime + " - " + validateStopTime
                + " \n Base Validation 1  time " + readStartTime + " - " + readStopTime);
            return retTestResult;
        }
        /// <summary>
        /// Validates each distinct bring-up procedure found in the condition entries, keeping
        /// first-seen order. For example, [ComplianceTest, DRS_DRP, DRS_DRP] becomes
        /// [ComplianceTest, DRS_DRP]. Both are validated, but only DRS_DRP's result is added.
        /// Exceptions are written to the debug log, and no combined result is stored in that case.
        /// </summary>
        private void UpdateBUDetails(ConfiguredPacketDetails PacketDet, ComplianceTestEnum en)
        {
            try
            {
                var PacketDetLst = PacketDet.DictPDModeIndex.Values.ToList();
                List<AMS_validation.BringUpProcedure> lstBUProc = new List<AMS_validation.BringUpProcedure>();
                for (int i = 0; i < PacketDetLst.Count; i++)
                {
                    if (lstBUProc.Count > 0)
                    {
                        if (lstBUProc.Contains(PacketDetLst[i].BuProc))
                        { }
                        else
                            lstBUProc.Add(PacketDetLst[i].BuProc);
                    }
                    else
                        lstBUProc.Add(PacketDetLst[i].BuProc);
                }
                PDTestResult newTestRes = new PDTestResult("", "");
                for (int i = 0; i < lstBUProc.Count; i++)
                {
                    objBringUp.BringUp_ForValidation = lstBUProc[i];
                    PDTestResult newTestResbuProc = new PDTestResult(objBringUp.BringUp_ForValidation.ToString() ?? "", "");
                    objBringUp.ValidateBUProcHelper(newTestResbuProc, en);
                    if (lstBUProc[i] != AMS_validation.BringUpProcedure.ComplianceTest && lstBUProc[i] != AMS_validation.BringUpProcedure.None)
                        newTestRes.AddTest(newTestResbuProc);
                }
                m_ObjPD2Helper.Update_BU_Testresult(newTestRes);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod, $"UpdateBUDetails -> {ex}");
            }
        }

        /// <summary>
        /// For each step condition, finds its step-assert marker (msgID equal to key minus 1). It
        /// then searches the window up to the next marker for transmitted messages whose msgID
        /// matches each step id, and stores their ActualGlobalIndex. ActualGlobalIndex is used as a
        /// position in TotalmsgList. The marker pointer i is shared across all step conditions, so
        /// markers are assumed to appear in the same order as the conditions.
        /// </summary>
        private void UpdateActualGlobalIndex_PDMStepMetaData()
        {
            try
            {
                int i = 0;
                int iActualGlobalStInd = 0;
                int iActualGlobalSpInd = 0;
                foreach (var item in objPDMTestStepMetaData.pdmTestStepConditions)
                {
                    iActualGlobalSpInd = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count;
                    // All step-assert markers are recollected for every step condition.
                    var msgLst = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.msgTypeSec == PDMEventType.EventPDM_StepAssertMsg);
                    if (msgLst != null)
                    {
                        int j = 0;
                        while (j < msgLst.Count)
                        {
                            // j is never advanced, and the break below ends the loop after one
                            // pass. Only the first marker matching this key, searched from the
                            // start, is used.
                            int index = msgLst.FindIndex(j, x => x.msgTypeSec == PDMEventType.EventPDM_StepAssertMsg && x.msgID == (item.Key - 1));
                            if (index != -1)
                            {
                                PDMessage pdmObj = msgLst[index];
                                if (pdmObj != null)
                                {
                                    // Window example: markers at global 10 and 40 in a 100-message
                                    // list. The first condition searches from 11 with count 40
                                    // minus 11 = 29, covering 11 to 39. The next condition starts
                                    // at 41 with count 100 minus 41 = 59, covering 41 to 99.
                                    iActualGlobalStInd = pdmObj.ActualGlobalIndex + 1;
                                    if ((msgLst.Count) > (i + 1))
                                    {
                                        i++;
                                        iActualGlobalSpInd = msgLst[i].ActualGlobalIndex - iActualGlobalStInd;
                                    }
                                    else
                                    {
                                        iActualGlobalSpInd = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count - (msgLst[i].ActualGlobalIndex + 1);
                                    }
                                    // Iterates a copy of the dictionary, so its values can be
                                    // overwritten during the loop. Step ids that are not found
                                    // keep their previous value.
                                    foreach (var val in item.Value.dicTStepID.ToList())
                                    {
                                        int ind = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.FindIndex(iActualGlobalStInd, iActualGlobalSpInd, x => x.msgTypeSec == PDMEventType.Event180_TxMsg && x.msgID == val.Key);
                                        if (ind != -1)
                                        {
                                            PDMessage pdObj = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[ind];
                                            if (pdObj != null)
                                            {
                                                item.Value.dicTStepID[val.Key] = pdObj.ActualGlobalIndex;
                                            }
                                        }
                                        else
                                        {
                                        }
                                    }
                                }
                            }
                            else
                            {
                            }
                            break;
                        }
                    }
                    else
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Ties each configured condition to its captured markers in two passes. The first pass
        /// uses test-condition markers to set the global start and stop and the first AMS. The
        /// second pass uses assertion markers to set the after-PDC start, the first AMS after PDC,
        /// and the last AMS of the condition. Entries are looked up by key j starting at the
        /// marker's own position i. Returns at once when packetDet is null.
        /// </summary>
        private void NewUpdate_RTAMSInfoToConfigurePDMode(ConfiguredPacketDetails packetDet, TestCaseDetails objTestCaseDetails)
        {
            try
            {
                if (packetDet == null)
                    return;
                List<PDMessage> lin_Total_MsgList = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;
                List<AtomicMessageSequence> lsAmsList = m_ObjPD2Helper.DataStrmService.GetAMSList_PortA;

                //Find all TestCases and its index in the overall message list
                List<PDMessage> testCondMsgLst = lin_Total_MsgList.FindAll(x => x.msgTypeSec == PDMEventType.EventPDM_TestCondInfo) ?? new List<PDMessage>();

                List<PDMessage> testAssertMsgLst = lin_Total_MsgList.FindAll(x => x.msgTypeSec == PDMEventType.EventPDM_AssertMsg) ?? new List<PDMessage>();
                for (int i = 0; i < testCondMsgLst.Count; i++)
                {
                    for (int j = i; j < packetDet.DictPDModeIndex.Count; j++)
                    {
                        // The captured name is the second space-separated token after the first
                        // colon. For example, "Cond: Src_PD3 x" yields "Src_PD3", so a space must
                        // follow the colon.
                        string configuredTestConditionStr = packetDet.DictPDModeIndex[j].TestConditionName;
                        string otherTestConditionStr = testCondMsgLst[i].MsgDesc.ToString().Split(':')[1].Split(' ')[1];
                        if (configuredTestConditionStr != otherTestConditionStr)
                        {
                            //Value Mismatch Mean, The TestConditions List are Not Equal
                            //In this case, Skip these Iteration and don't Fetch the RTMS info of the Test-cond in the packetDet Config. 
                            packetDet.DictPDModeIndex[j].IsConditionConfigured = false;
                            continue;
                        }
                        packetDet.DictPDModeIndex[j].GlobalStInd_CfgAsserMsg = testCondMsgLst[i].ActualGlobalIndex;
                        if (testCondMsgLst.Count > 1 && (i + 1) < testCondMsgLst.Count)
                        {
                            // A condition ends one message before the next condition marker. The
                            // last condition ends at the final captured message.
                            packetDet.DictPDModeIndex[j].GlobalSpInd__CfgAsserMsg = testCondMsgLst[i + 1].ActualGlobalIndex - 1;
                        }
                        else
                        {
                            packetDet.DictPDModeIndex[j].GlobalSpInd__CfgAsserMsg = lin_Total_MsgList.Count - 1;
                        }

                        //Find the Opt event according to SOP0 after the PDM test cond info
                        PDMessage opTestCondMsg = lin_Total_MsgList.GetNextPDMessage(testCondMsgLst[i].ActualGlobalIndex, GetStopIndex(testCondMsgLst, i));
                        if (opTestCondMsg != null)
                        {
                            AtomicMessageSequence AMS_OptAMS = lsAmsList.GetAMSForMsg(opTestCondMsg.ActualGlobalIndex);
                            if (AMS_OptAMS != null)
                            {
                                packetDet.DictPDModeIndex[j].FirstAMSInd_CurrentMode = AMS_OptAMS.AmsIndex;
                                packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = lsAmsList.Count - 1;
                            }
                            else
                            {
                                //Error
                            }
                        }
                        else
                        {
                            //Error
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogMethod
                            , $"{objTestCaseDetails.TestCaseEnum.DeclaredName()}Expected TestCondition:{otherTestConditionStr} and Configured TestCondition:{configuredTestConditionStr}");

                        // Only the first matching entry per marker is updated.
                        break;
                    }
                }
                for (int i = 0; i < testAssertMsgLst.Count; i++)
                {
                    // Assertion marker i is applied to the first still-configured entry from key i
                    // onward.
                    for (int j = i; j < packetDet.DictPDModeIndex.Count; j++)
                    {
                        if (!packetDet.DictPDModeIndex[j].IsConditionConfigured)
                        { continue; }
                        packetDet.DictPDModeIndex[j].After_PDC_GlobalStInd_CfgAsserMsg = testAssertMsgLst[i].ActualGlobalIndex;

                        //Find the Opt event according to SOP0 after the PDM assert message, bounded by the next test condition
                        PDMessage opTestCondMsg = lin_Total_MsgList.GetNextPDMessage(testAssertMsgLst[i].ActualGlobalIndex, GetStopIndex(testCondMsgLst, i));
                        if (opTestCondMsg != null)
                        {
                            AtomicMessageSequence AMS_OptAMS = lsAmsList.GetAMSForMsg(opTestCondMsg.ActualGlobalIndex);

                            if (AMS_OptAMS != null)
                            {
                                packetDet.DictPDModeIndex[j].After_PDC_FirstAMSInd_CurrentMode = AMS_OptAMS.AmsIndex;
                            }
                            else
                            {
                                // -1 marks that no AMS contains the first message after the
                                // assertion.
                                packetDet.DictPDModeIndex[j].After_PDC_FirstAMSInd_CurrentMode = -1;
                                //Error
                            }

                            if (testCondMsgLst.Count > 1 && (i + 1) < testCondMsgLst.Count)
                            {
                                // The stop AMS is the last one before the next condition marker.
                                // If there is none, it falls back to the first AMS, and the last
                                // condition uses the final AMS.
                                AtomicMessageSequence AMS_PreAMS = lsAmsList.GetPrevAMS(testCondMsgLst[i + 1].ActualGlobalIndex);
                                if (AMS_PreAMS != null)
                                {
                                    packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = AMS_PreAMS.AmsIndex;
                                }
                                else
                                {
                                    packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = packetDet.DictPDModeIndex[j].FirstAMSInd_CurrentMode;
                                }
                            }
                            else
                            {
                                packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = lsAmsList.Count - 1;
                            }
                        }
                        else
                        {
                            // With no message after the assertion, the stop AMS is the one before
                            // the condition's recorded end index, again falling back to its first
                            // AMS.
                            AtomicMessageSequence AMS_PreOATMS = lsAmsList.GetPrevAMS(packetDet.DictPDModeIndex[j].GlobalSpInd__CfgAsserMsg);
                            if (AMS_PreOATMS != null)
                            {
                                packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = AMS_PreOATMS.AmsIndex;
                            }
                            else
                            {
                                packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = packetDet.DictPDModeIndex[j].FirstAMSInd_CurrentMode;
                            }
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns the global index where the current filtered marker's range ends: the next
        /// marker's ActualGlobalIndex, or the last captured message's index for the final marker.
        /// For example, with markers at 5, 30 and 70 and a last message at 120, i=0 gives 30 and
        /// i=2 gives 120. A null or empty list returns -1. An empty total list throws, and -1 is
        /// returned after logging.
        /// </summary>
        private int GetStopIndex(List<PDMessage> filteredMsgCollec, int currentIterationIndex)
        {
            int stopIndex = -1; //default or last index in the main collection
            try
            {
                List<PDMessage> lin_Total_MsgList = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;
                if (filteredMsgCollec?.Count > 0)
                {
                    //get the stop index in main collection
                    if (filteredMsgCollec.Count > (currentIterationIndex + 1)) // should cover boundary conditions, because index starts from 0 and count != 0 only if data is available
                    // also (count - 1) should be the index of the last item, and incrementing the counter should meet the next TestCondInfo msg irrespective of the packet sequence
                    {
                        stopIndex = filteredMsgCollec[currentIterationIndex + 1].ActualGlobalIndex;
                    }
                    else
                    {
                        stopIndex = lin_Total_MsgList[lin_Total_MsgList.Count - 1].ActualGlobalIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return stopIndex;
        }

        /// <summary>
        /// Overridable hook. The base implementation builds nothing and reports success.
        /// </summary>
        public virtual bool ConstructAfterPDCMessageGroup()
        {
            return true;
        }
    }
}
