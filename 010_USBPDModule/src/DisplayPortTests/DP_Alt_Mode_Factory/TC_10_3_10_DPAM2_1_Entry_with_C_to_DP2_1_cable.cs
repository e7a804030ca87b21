/*
 * Runs a DisplayPort Alt Mode 2.1 entry test against captured USB PD traffic and grades each step
 * into nested PDTestResult objects. PreConfigure reads the UUT's VIF fields and marks the test NA
 * unless device type, DFP_D capability and DPAM version 2.1 all match; otherwise it hands setup to
 * the base class. Validate loops over each supported PD mode, takes per-mode index ranges into the
 * port A message and AMS lists, and checks VBUS and first Source_Capabilities timing, the SOP1
 * Discover ID, the explicit contract and then the VDM chain. ValidateVDMSeqence walks the Discover
 * ID, Discover SVID, Discover Mode, Enter Mode, DP Status and DP Configure exchanges in order. A
 * shared CurrentIterationDetails carries the AMS start index forward, and the captured SOP1
 * Discover Mode response supplies expected values for the final DP Configure check.
 */
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Windows;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// 10.3.10   DPAM2.1 Entry with Type-C to DP2.1 Cable
    /// </summary>
    internal class TC_10_3_10_DPAM2_1_Entry_with_C_to_DP2_1_cable : DPAltModeTestCases
    {
        /// <summary>
        /// Adds no state of its own; every collaborator used below arrives through the base
        /// constructor.
        /// </summary>
        public TC_10_3_10_DPAM2_1_Entry_with_C_to_DP2_1_cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
           : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        { }

        /// <summary>
        /// This method gets applicable VIF fields and based on which we need to Execute the test case.
        /// If UUT VIF is not applicable to execute the test case, then we need mark that test case result as NA
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Only base.PreConfigure can make this true, so false comes back both for an NA
            // outcome and for an exception.
            bool TestStatus = false;
            try
            {
                DP_Alt_Mode_Device_Type m_DPAM_DeviceType;
                SOP_DP_Capability m_SOP_DP_Capability;
                DPAM_Version m_DPAM_Version;
                // Reads three VIF values through out parameters. The nested checks below each test
                // one of them, outermost first, and the first check that fails decides which NA
                // message is written.
                ObjValHelp.GetApplicableVIFFields(out m_DPAM_DeviceType, out m_SOP_DP_Capability, out m_DPAM_Version);

                // Example: a NONACCESSORY device reporting UFP_D_CAPABLE_DFP_D_CAPABLE and
                // VERSION_2_1 passes all three checks and reaches base.PreConfigure. The same
                // device with any capability other than the two listed stops at the capability
                // check with an NA result.
                if (m_DPAM_DeviceType == DP_Alt_Mode_Device_Type.ACCESSORY || 
                    m_DPAM_DeviceType == DP_Alt_Mode_Device_Type.NONACCESSORY) 
                {
                    if(m_SOP_DP_Capability == SOP_DP_Capability.DFP_D_CAPABLE || 
                        m_SOP_DP_Capability == SOP_DP_Capability.UFP_D_CAPABLE_DFP_D_CAPABLE)
                    {
                        // Only DPAM version 2.1 proceeds; any other version is reported NA with
                        // its declared name in the description.
                        if (m_DPAM_Version == DPAM_Version.VERSION_2_1)
                        {
                            //Base class will initialize the test case
                            TestStatus = base.PreConfigure();
                        }
                        else
                        {
                            // NA is recorded in ObjTestResults, but TestStatus stays false, so the
                            // return value alone does not separate NA from a failed setup.
                            ObjTestResults.UpdateTestResult(TestResult.NA);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Version - {m_DPAM_Version.DeclaredName()} ");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NA);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {m_SOP_DP_Capability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {m_DPAM_DeviceType.DeclaredName()} ");
                }
            }
            catch (Exception ex)
            {
                // The assignment from base.PreConfigure is the last statement on the success path,
                // so an exception anywhere in the try block always ends in a false return after
                // logging.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestStatus;
        }

        public override bool Configure()
        {
            bool TestStatus = false;
            try
            {
                // Adds nothing to the base configuration; an exception from base.Configure is
                // logged and becomes false.
                TestStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestStatus;
        }

        public override PDTestResult Validate()
        {
            // The top-level result is named after the runtime class, and one child result per
            // supported PD mode is added to it.
            PDTestResult valPDTestResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                base.Validate();
                // Only the dictionary's Count is used here: it sets how many mode iterations run.
                // The loop index selects each mode's ranges through GetAMSStSpInd and
                // GetAssertionPacketStSpInd.
                Dictionary<int, PDModeDetails> validPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iOccurrence = 0; iOccurrence < validPDModes.Count; iOccurrence++)
                {
                    // Per-mode container. Every named sub-result below is added to it whether or
                    // not its check actually ran.
                    PDTestResult valFinalPDTestResult = new PDTestResult("PD3 Mode", "");
                    // Both lists are re-read from the port A streamer on each iteration, and the
                    // index ranges computed below refer into these same lists.
                    List<AtomicMessageSequence> amsList = this.ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> packetsList = this.ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    //VBUSON and First PDO Check
                    PDTestResult valTestResult1 = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    //SOP1 Discover ID
                    PDTestResult valTestResult2_1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DISCOVER_ID.DeclaredName()} check", "");
                    PDTestResult valTestResult3 = new PDTestResult("Explicit PD Contract check", "");
                    //SOP1 Discover ID Header and Passive/Active Cable VDO Check
                    PDTestResult valTestResult4 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DISCOVER_ID.DeclaredName()} Header and  Passive Cable VDO check", "");
                    //DISCOVER ID SOP
                    PDTestResult valTestResult2 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DISCOVER_ID.DeclaredName()} check", "");
                    //SOP1 SVID
                    PDTestResult valTestResult5_1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DISCOVER_SVID.DeclaredName()} check", "");
                    PDTestResult valTestResult6 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DISCOVER_MODE.DeclaredName()} check", "");
                    //DISCOVER SVID SOP
                    PDTestResult valTestResult5 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DISCOVER_SVID.DeclaredName()} check", "");
                    //DISCOVER MODE
                    PDTestResult valTestResult7 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DISCOVER_MODE.DeclaredName()} check", "");
                    //ENTER MODE SOP
                    PDTestResult valTestResult8 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.ENTER_MODE.DeclaredName()} check", "");
                    //DPStatus SOP
                    PDTestResult valTestResult9 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_STATUS.DeclaredName()} check", "");
                    //DP Configure SOP
                    PDTestResult valTestResult10 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_CONFIGURATION.DeclaredName()} check", "");
                    // Placeholder values for the out arguments. GetAMSStSpInd must assign both, so
                    // -1 is never what the helpers receive.
                    int stAmsList = -1;
                    int spAmsList = -1;
                    // Passed as the occurrence argument to every helper in this iteration. The
                    // loop index only chooses the index ranges; the helpers always receive 0.
                    int iOccurrence1 = 0;
                    // Filled by ValidateDiscoverModeSOP1 through ValidateVDMSeqence and later read
                    // as the source of expected DP Configure values. It stays null if the chain
                    // stops before that step.
                    PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg = null;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iOccurrence, out stAmsList, out spAmsList, amsList, false);

                    int iStAssertion, iSpAssertion;
                    // This second index pair bounds the raw packet list, separately from the AMS
                    // bounds above; the timing check uses only this packet range.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iOccurrence, out iStAssertion, out iSpAssertion, packetsList, false);
                    // Gates all VDM checks. If the VBUS-on or first Source_Capabilities timing
                    // fails, every later sub-result for this mode is still added to the report but
                    // stays as created.
                    bool TestStatus = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTestResult1, packetsList, iStAssertion, iSpAssertion);
                    if (TestStatus)
                    {
                        #region MODULE C CHANGES
                        // Its outcome is recorded only in valTestResult2_1; the return value does
                        // not stop the sequence.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valTestResult2_1, packetsList, stAmsList, spAmsList, iOccurrence1, iStAssertion, iSpAssertion, true);
                        // Bundles both index ranges and both lists into one object that later
                        // steps share and update, notably iStAmsList, so the order of the calls
                        // below matters.
                        CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(packetsList, iStAssertion, iSpAssertion, amsList, stAmsList, spAmsList);
                        //UUT PD CONTRACT 
                        AtomicMessageSequence ams;
                        // Checks that the UUT reached an explicit contract within the AMS range.
                        // The VDM chain runs only when this returns true.
                        TestStatus = ObjValHelp.Initial_UUT_PDC_Check(valTestResult3, iOccurrence1, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out ams);
                        if (TestStatus)
                        {
                            // Nine sub-results are passed by position. Because they share one
                            // type, a swapped argument would compile silently, so the order must
                            // match ValidateVDMSeqence's parameter list; for example,
                            // valTestResult4 lands in valPassiveCable and valTestResult2 in
                            // valDiscIDSOP.
                            ValidateVDMSeqence(packetsList, valTestResult4, valTestResult2, valTestResult5_1, valTestResult6, valTestResult5, valTestResult7, valTestResult8, valTestResult9, valTestResult10, iOccurrence1, ref SOP1DisplayPortDiscoverModeResponsePdMsg, objCurrentIterationDetail);
                        }
                        #endregion
                    }
                    // Results are added in exchange order: SOP1 Discover ID, contract, cable VDO,
                    // SOP Discover ID, SOP1 SVID and Mode, then SOP SVID, Mode, Enter Mode, DP
                    // Status and DP Configure. This order holds even where the variable numbering
                    // differs.
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult1);
                    //UUT DISC ID PD messages validation
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult2_1);
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult3);
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult4);
                    //SOP Disc ID
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult2);
                    //SOP1 SVID
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult5_1);
                    //SOP1 Disc Mode
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult6);
                    //SOP Disc SVID
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult5);
                    //SOP Disc Mode
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult7);
                    //SOP Enter Mode
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult8);
                    //SOP DP Status
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult9);
                    //SOP DP Configure
                    ObjValHelp.AddTestResult(valFinalPDTestResult, valTestResult10);
                    // Each mode iteration contributes one child result. An exception ends the loop
                    // early and returns whatever children were already added.
                    valPDTestResult.AddTest(valFinalPDTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valPDTestResult;
        }

        /// <summary>
        /// After the SOP1 Discover ID check, each step runs only if the previous one returned true,
        /// so the first failure leaves all later sub-results untouched. The two Discover ID checks
        /// move objCurrentIterationDetail.iStAmsList to their own AMS, so later searches start from
        /// there and reordering the steps changes what they can find. The ref parameter lets the
        /// caller see the captured SOP1 Discover Mode response.
        /// </summary>
        public void ValidateVDMSeqence(List<PDMessage> totalMsgList, PDTestResult valPassiveCable,
            PDTestResult valDiscIDSOP, PDTestResult valDiscSVIDSOP1, PDTestResult valDiscModeSOP1, PDTestResult valDiscSVIDSOP,
            PDTestResult valDiscModeSOP, PDTestResult valEnterModeSOP, PDTestResult valDPStatusSOP, PDTestResult valDPConfigSOP,
            int iOccurrence, ref PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                bool TestStatus = false;
                // UUT AP Disc ID  Validation - Validate_SOP1_DiscID_Resp_Fields
                Validate_SOP1_DiscID_Resp_Fields(valPassiveCable, totalMsgList, iOccurrence, objCurrentIterationDetail);

                // UUT DiscID Validation
                TestStatus = Validate_UUT_DiscID_Resp_SOP(valDiscIDSOP, iOccurrence, objCurrentIterationDetail);
                if (TestStatus)
                {
                    // UUT AP DiscSVID  Validation - Validate_UUT_DiscSVID_Resp_SOP1
                    TestStatus = Validate_UUT_DiscSVID_Resp_SOP1(valDiscSVIDSOP1, iOccurrence, objCurrentIterationDetail);
                    if (TestStatus)
                    {
                        // UUT AP Disc Mode 
                        TestStatus = ValidateDiscoverModeSOP1(valDiscModeSOP1, iOccurrence, objCurrentIterationDetail, ref SOP1DisplayPortDiscoverModeResponsePdMsg);
                        
                        // The SOP1 Discover Mode response is captured here, before the SOP
                        // Discover SVID step, and is kept for the final DP Configure check.
                        if (TestStatus)
                        {
                            // UUT SOP Discover SVID
                            TestStatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSVIDSOP, iOccurrence, objCurrentIterationDetail);
                            if (TestStatus)
                            {
                                // UUT SOP Discover Mode
                                TestStatus = ValidateDiscoverMode(valDiscModeSOP, iOccurrence, objCurrentIterationDetail);
                                if (TestStatus)
                                {
                                    PDMessage enterModePDMsg = null;
                                    AtomicMessageSequence enterModeAmsSeq = null;
                                    // Enter Mode is matched as an INIT message rather than an ACK.
                                    // The matched AMS is kept through the ref parameter for the DP
                                    // Status check.
                                    TestStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SOPENTERMODEVDM, VDM_CMD.ENTER_MODE, VDM_CMD_Type.INIT, ref enterModePDMsg, ref enterModeAmsSeq, false, SOP_TYPE.SOP);
                                    if (TestStatus)
                                    {
                                        AtomicMessageSequence dpStatusAmsSeq;
                                        // DP Status receives the Enter Mode AMS, and returns its
                                        // own AMS through the out parameter for DP Configure.
                                        TestStatus = ObjValHelp.Validate_DP_Status(valDPStatusSOP, iOccurrence, objCurrentIterationDetail, enterModeAmsSeq, out dpStatusAmsSeq);
                                        if (TestStatus)
                                        {
                                            //Validate UFPD_CONFIGURE
                                            Validate_DPConfigure(valDPConfigSOP, iOccurrence, objCurrentIterationDetail, dpStatusAmsSeq, SOP1DisplayPortDiscoverModeResponsePdMsg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the chain is logged, and sub-results not yet reached
                // keep their initial state.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validation on Responder DISCOVER ID response message
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            // The return value reflects only whether the SOP Discover ID ACK was located. The
            // field checks below write into valTestResult but never change TestStatus.
            bool TestStatus = false; ;
            try
            {
                // Validation fo Discover ID SOP General Fields 
                PDMessage discoverIDPdMsg = null;
                AtomicMessageSequence discIdAms = null;
                // Searches the current AMS range for an SOP Discover ID exchange. The ref
                // parameters return both its ACK message and the AMS itself, and both are used
                // below.
                TestStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOPDISCOVERIDVDM, VDM_CMD.DISCOVER_ID, VDM_CMD_Type.ACK, ref discoverIDPdMsg, ref discIdAms, false, SOP_TYPE.SOP);
                if (TestStatus)
                {
                    // Validation of Discover ID SOP Header Fields
                    // Fields to validated from Discover ID SOP Responder ACK message in SOP Header
                    VDMFieldsDataModel vdmFieldsDataModel_SOP = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0x0,
                        Data_Cab_Usb_Dev = 0x1,
                        productype_UFP = 0x2,
                        ModalOpp = 1,
                        productype_DFP = 0x2,
                        connectorType = 0x3,
                        Reserved = 0x0,
                        usb_VID = PDSpecLimits.DP_GRLVID
                    };
                    // Set outside the initializer; every field model built in this class gets its
                    // flag this way before it is passed on.
                    vdmFieldsDataModel_SOP.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, discoverIDPdMsg, vdmFieldsDataModel_SOP, true, SOP_TYPE.SOP);

                    // Validation of Discover ID SOP Responder VDO-1 fields
                    // Fields to validated from Discover ID SOP Responder ACK message VDO-1
                    vdmFieldsDataModel_SOP = new VDMFieldsDataModel()
                    {
                        UFPVDOVersion = 0x3,
                        Reserved = 0x0,
                        Device_Capability_UFP_VDO = 0x2,
                        connectorType = 0x0,
                        VCONNPower = 0x1,
                        VCONNRequired = 0x1,
                        VBUSRequired = 0x0,
                        AlternateModes = 0x2,
                        USB_HighSpeed = new List<int>() { 0x0 },
                    };
                    vdmFieldsDataModel_SOP.isDiscID = true;
                    // Stays -1 if no payload object's description begins with the label UFP VDO,
                    // and is then passed to Validate_UFP_VDO as is.
                    int index_UFP_VDO = -1;
                    for (int noOfPdos = 0; noOfPdos < discoverIDPdMsg.PdoList.Count; noOfPdos++)
                    {
                        // Keeps the text before the first colon. A description built like "DFP
                        // VDO: 0x..." yields "DFP VDO", and a description without a colon is
                        // compared whole.
                        string strPDOType = discoverIDPdMsg.PdoList[noOfPdos].PdoDesc.ToString().Split(':')[0];
                        // The comparison is exact and case-sensitive, so the label must match the
                        // parsed description text character for character.
                        if (strPDOType == "UFP VDO")
                        {
                            index_UFP_VDO = noOfPdos;
                            break;
                        }
                    }                
                    ObjValHelp.Validate_UFP_VDO(valTestResult, discoverIDPdMsg, vdmFieldsDataModel_SOP, true, index_UFP_VDO);
                    vdmFieldsDataModel_SOP = new VDMFieldsDataModel()
                    {
                        DFPVDOVersion = 0x2,
                        HostCapability = 0x0,
                        connectorType = 0x0,
                        ListOfReserved = new List<int>() { 0x0, 0x0 },
                        PortNumber = 0x1
                    };
                    vdmFieldsDataModel_SOP.isDiscID = true;

                    // Only the first DFP VDO found is decoded and checked. If none is present, no
                    // DFP VDO entries are written to valTestResult.
                    for (int noOfPdos = 0; noOfPdos < discoverIDPdMsg.PdoList.Count; noOfPdos++)
                    {
                        string strPDOType = discoverIDPdMsg.PdoList[noOfPdos].PdoDesc.ToString().Split(':')[0];
                        if (strPDOType == "DFP VDO")
                        {
                            // The raw 32-bit value is decoded locally by
                            // GetVDM_DISCOV_ID_RES_DFP_VDO rather than taken from the parsed
                            // message elements.
                            uint uiPDO = discoverIDPdMsg.PdoList[noOfPdos].PdoRawData;
                            PDOData pdo = GetVDM_DISCOV_ID_RES_DFP_VDO(uiPDO);
                            Validate_DFP_VDO(valTestResult, discoverIDPdMsg, pdo);
                            break;
                        }
                    }

                    // Moves the shared AMS start index to this Discover ID AMS, so the SVID and
                    // Mode searches that follow begin at this point in the capture.
                    objCurentIterationDetail.iStAmsList = discIdAms.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestStatus;
        }

        public void Validate_DFP_VDO(PDTestResult valTestResult, PDMessage discIdRespPdMsg, PDOData pdo)
        {
            try
            {
                // GetVDM_DISCOV_ID_RES_DFP_VDO adds six elements when it completes; a list with
                // one element or none skips every check.
                if (pdo.ElementList.Count > 1) 
                {
                    // Each call scans the element list by PDOEnum type. A type that matches no
                    // element leaves valTestResult unchanged for that field.
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.DFPDVDOVERSION, 0x2);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.HOST_CAPABILITY, 0x0);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.CONNECTORTYPE, 0x0);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.PORTNUMBER, 0x0);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.RESERVED, 0x1);
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares the first element of the given type with expValue, records PASS or FAIL with
        /// the expected and obtained values, and returns that result's declared name. It returns an
        /// empty string when no element has that type. Example: a VDO decoded from 0x40400000 has
        /// DFPDVDOVERSION 2, which equals 0x2 and passes.
        /// </summary>
        private string ValidateDFPVDOFields(PDTestResult valTestResult, PDMessage discIdRespPdMsg, PDOData pdo, PDOEnum pdoEnum, double expValue)
        {
            string Status = string.Empty;
            try
            {
                foreach (PDOElement field in pdo.ElementList)
                {
                    if (field != null && field.PdoType == pdoEnum)
                    {
                        if (field.DecValue == expValue)
                        {
                            valTestResult.UpdateTestResult(TestResult.PASS);
                            Status = TestResult.PASS.DeclaredName();
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.FAIL);
                            Status = TestResult.FAIL.DeclaredName();
                        }
                        // The entry shows the expected value and the element's ParamValue next to
                        // the message's global index, so a FAIL can be traced to its packet.
                        valTestResult.UpdateTestDesc($"[{Status}] {field.PdoType.DeclaredName()} value Exp:{expValue} and Obt:{field.ParamValue}. {UsbPDHelper.PacketDesc} {discIdRespPdMsg.ActualGlobalIndex}");
                        // Stops at the first element of the requested type, so when two elements
                        // share a type only the first one is compared.
                        break;
                    }
                    else if (field == null)
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc($"[{Status}] {field.PdoType.DeclaredName()} is missing in DFP VDO within the {discIdRespPdMsg.vdmCmd.DeclaredName()} {discIdRespPdMsg.vdmCmdType.DeclaredName()} message. {UsbPDHelper.PacketDesc} {discIdRespPdMsg.ActualGlobalIndex}");
                    }
                }

            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Status;
        }
        /// <summary>
        /// Decodes a raw 32-bit DFP VDO into a PDOData holding six elements, each labelled with its
        /// bit range. Example: 0x40400000 gives version 2 from bits 31-29, host capability 0,
        /// connector type 0, port number 1 from bits 23-22, and 0 in both reserved ranges.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_DFP_VDO(uint uiPDO)
        {
            // PdoRawData keeps the input even if decoding throws. PdoDesc is set below to a "DFP
            // VDO: " prefix followed by the hex value.
            PDOData vdm_DISCOV_ID_RES_DFP_VDO = new PDOData("");
            vdm_DISCOV_ID_RES_DFP_VDO.PdoRawData = uiPDO;
            try
            {
                // Each field is a shift by its low bit followed by a mask of its width; for
                // example, bits 31-29 use >> 29 and the 3-bit mask 0b111.
                uint dfpd_Version = (uiPDO >> 29) & 0b111;
                uint host_Capability = (uiPDO >> 27) & 0b11;
                uint connectorType = (uiPDO >> 24) & 0b111;
                uint port_Number_DFP = (uiPDO >> 22) & 0b11;
                // The 17-bit mask 0x1FFFF covers bits 21 down to 5, and together with bits 4-0
                // this spans the 22 low bits.
                uint reserved = (uiPDO >> 5) & 0x1FFFF;
                uint reserved_DFP = (uiPDO >> 0) & 0x1F;

                string sdfpd_Version = "[B31-29]";
                string shost_Capability = "[B28-27]";
                string sconnectorType = "[B26-24]";
                string sport_Number_DFP = "[B23-22]";
                string sreserved = "[B21-5]";
                string sreservedDFP = " [B4-0]";

                string strParamValue = UsbPDHelper.GetHexString(uiPDO, 32);
                string pdodesc = $"DFP VDO: {strParamValue}";
                vdm_DISCOV_ID_RES_DFP_VDO.PdoDesc = pdodesc;
                vdm_DISCOV_ID_RES_DFP_VDO.ElementList.Add(new PDOElement(PDOEnum.DFPDVDOVERSION, dfpd_Version, dfpd_Version, "", sdfpd_Version));
                vdm_DISCOV_ID_RES_DFP_VDO.ElementList.Add(new PDOElement(PDOEnum.HOST_CAPABILITY, host_Capability, host_Capability, "", shost_Capability));
                vdm_DISCOV_ID_RES_DFP_VDO.ElementList.Add(new PDOElement(PDOEnum.CONNECTORTYPE, connectorType, connectorType, "", sconnectorType));
                vdm_DISCOV_ID_RES_DFP_VDO.ElementList.Add(new PDOElement(PDOEnum.PORTNUMBER, port_Number_DFP, port_Number_DFP, "", sport_Number_DFP));
                vdm_DISCOV_ID_RES_DFP_VDO.ElementList.Add(new PDOElement(PDOEnum.HOST_CAPABILITY, reserved, reserved, "", sreserved));
                vdm_DISCOV_ID_RES_DFP_VDO.ElementList.Add(new PDOElement(PDOEnum.RESERVED, reserved_DFP, reserved_DFP, "", sreservedDFP));
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vdm_DISCOV_ID_RES_DFP_VDO;
        }

        private void Validate_DPConfigure(PDTestResult valDPConfigSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence dpStatusAmsSeq, PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg)
        {
            try
            {
                // The lists start empty so the Add calls can fill them. Any list still empty after
                // this block is passed to ValidateDpConfiguration as it is.
                VDMFieldsDataModel vdmFieldDataModel_SOP_ = new VDMFieldsDataModel()
                {
                    SelectConfigure = new List<int>(),
                    DpSignal = new List<int>(),
                    UfpdPinAssignment = new List<int>(),
                    CableSupport = new List<int>(),
                    ActiveComponent = new List<int>(),
                    DpamVersion = new List<int>(),
                };
                 // Called from ValidateVDMSeqence after ValidateDiscoverModeSOP1 returned true and
                 // stored its response here. An empty payload list leaves all six lists empty.
                 if (SOP1DisplayPortDiscoverModeResponsePdMsg.PdoList.Count > 0)
                {
                    // SelectConfigure, UfpdPinAssignment and DpamVersion get fixed values.
                    // DpSignal, CableSupport and ActiveComponent are copied from the SOP1 Discover
                    // Mode response, so the configuration is checked against what that response
                    // reported.
                    vdmFieldDataModel_SOP_.SelectConfigure.Add(0x02);
                    PDOEnum pdoEnum = PDOEnum.Signal_Direction;
                    PDOElement pdoElement;
                    // If the response has no Signal_Direction element, DpSignal stays empty
                    // instead of receiving a value.
                    if (UsbPDHelper.TryGetPayloadMsgElement(SOP1DisplayPortDiscoverModeResponsePdMsg.PdoList, pdoEnum, out pdoElement))
                    {
                        vdmFieldDataModel_SOP_.DpSignal.Add((int)pdoElement.ParamValue);
                    }
                    vdmFieldDataModel_SOP_.UfpdPinAssignment.Add(0x10);
                    pdoEnum = PDOEnum.CABLESUPPORT;
                    if (UsbPDHelper.TryGetPayloadMsgElement(SOP1DisplayPortDiscoverModeResponsePdMsg.PdoList, pdoEnum, out pdoElement))
                    {
                        vdmFieldDataModel_SOP_.CableSupport.Add((int)pdoElement.ParamValue);
                    }
                    pdoEnum = PDOEnum.ACTIVECOMPONENT_SOP_PORT;
                    if (UsbPDHelper.TryGetPayloadMsgElement(SOP1DisplayPortDiscoverModeResponsePdMsg.PdoList, pdoEnum, out pdoElement))
                    {
                        vdmFieldDataModel_SOP_.ActiveComponent.Add((int)pdoElement.ParamValue);
                    }
                    vdmFieldDataModel_SOP_.DpamVersion.Add(0x01);
                }
                vdmFieldDataModel_SOP_.isDPConfig = true;
                // The DP Status AMS found earlier is passed along with the field model, and
                // matching and reporting happen inside ValidateDpConfiguration.
                ObjValHelp.ValidateDpConfiguration(valDPConfigSOP, iOccurrence, objCurrentIterationDetail, vdmFieldDataModel_SOP_, dpStatusAmsSeq, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validating Turn 4. Disco Mode SOP
        /// </summary>
        /// <param name="valDiscModeSOP"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private bool ValidateDiscoverMode(PDTestResult valDiscModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            // Builds fixed expected values for the UUT's SOP Discover Mode response and leaves the
            // match and field checks to the shared helper.
            bool disscModeRespStatus = false;
            try
            {
                // Validating Turn 4. Discover Mode Responder fields
                VDMFieldsDataModel vdmFieldDataModel_SOP_ = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int>() { 0x1 },
                    DpSignal = new List<int>() { 0x1 },
                    RecepIndication = new List<int>() { 0x0 },
                    USB2_Signaling = new List<int>() { 0x1 },
                    DfpdPinAssignment = new List<int>() { 0x10 },
                    UfpdPinAssignment = new List<int>() { 0x10 },
                    DpamVersion = new List<int>() { 0x01 },                    
                };
                vdmFieldDataModel_SOP_.isDiscMode = true;
                AtomicMessageSequence discModeAms;
                // The helper's returned status becomes this method's result, and the result is
                // false when an exception occurs.
                disscModeRespStatus = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out discModeAms, vdmFieldDataModel_SOP_, null);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return disscModeRespStatus;
        }

        /// <summary>
        /// Validating DISCOVER ID message SOP1
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private AtomicMessageSequence Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            // Returns whatever the search assigned to discIdAms, or null if nothing was assigned.
            PDMessage discoverIDPdMsg = null;
            AtomicMessageSequence discIdAms = null;
            try
            {
                // Validation fo Discover ID SOP1 General Fields 
                bool res = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOPDISCOVERIDVDM, VDM_CMD.DISCOVER_ID, VDM_CMD_Type.ACK, ref discoverIDPdMsg, ref discIdAms, false, SOP_TYPE.SOP1);

                // Field checks run only when the ACK was both matched and returned; otherwise
                // valTestResult holds only what the search recorded.
                if (res && discoverIDPdMsg != null)
                {
                    // The message at the first AMS element's obtained index is used as the request
                    // paired with this ACK in the response check.
                    int obtMesInd = discIdAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage reqMessage = totalMsgList[obtMesInd];
                    ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, reqMessage, discoverIDPdMsg, true);
                    // PASS is recorded for the exchange itself before the header and cable VDO
                    // checks, which then add their own entries.
                    valTestResult.UpdateTestResult(TestResult.PASS);
                    valTestResult.UpdateTestDesc($"[{TestResult.PASS.DeclaredName()}]{OriginType.UUT.DeclaredName()} responded for {SOP_TYPE.SOP1.DeclaredName()}" +
                        $"{VDM_CMD.DISCOVER_ID.DeclaredName()} message with {discoverIDPdMsg.vdmCmdType.DeclaredName()}..{UsbPDHelper.PacketDesc}{discoverIDPdMsg.ActualGlobalIndex}");

                    // Validating Header for the UUT Discover ID Responder VDM Header
                    VDMFieldsDataModel vdmFieldDataModel_SOP1_DiscID = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0x0,
                        Data_Cab_Usb_Dev = 0x0,
                        productype_UFP = 0x3,
                        ModalOpp = 1,
                        SOP1Reserved = 0x0,
                        connectorType = 0x3,
                        Reserved = 0x0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                    };
                    vdmFieldDataModel_SOP1_DiscID.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, discoverIDPdMsg, vdmFieldDataModel_SOP1_DiscID, true, SOP_TYPE.SOP1);
                    // Validation of UUT Discover ID SOP1 Responder ACK Active VDO-1 fields
                    // Fields to validated from Discover ID SOP Responder ACK message Active VDO-1
                    VDMFieldsDataModel vdmFieldsDataModel_SOP1 = new VDMFieldsDataModel()
                    {
                        HWVersion = 0x1,
                        FWVersion = 0x1,
                        VDOVersion = 0x0,
                        TypeCPlugtoTypeCCaptive = 0x3,
                        EPR = 0x0,
                        CableLatency = 0x1,
                        CableTerminationType = 0x1,
                        MaxVBUSVltg = 0x0,
                        VBUSCurntHandlingCap = 0x1,
                        USB_HighSpeed = new List<int>() { 0x1, 0x2, 0x3, 0x4 },
                        ListOfReserved = new List<int>() { 0x0, 0x0, 0x0 },
                    };
                    vdmFieldsDataModel_SOP1.isDiscID = true;
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, discoverIDPdMsg, vdmFieldsDataModel_SOP1, true, SOP_TYPE.SOP1);
                    // As in Validate_UUT_DiscID_Resp_SOP, this moves the shared start index to the
                    // AMS, so the SOP Discover ID search begins here.
                    objCurentIterationDetail.iStAmsList = discIdAms.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return discIdAms;
        }

        /// <summary>
        /// Validating the Discover SVID - SVID1 should be DP_SVID and SVID2 should be 0x0
        /// </summary>
        /// <param name="valDiscSVIDSOP1"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            // Returns true once the SOP1 Discover SVID ACK is matched, even when the DP SVID check
            // below fails; that failure is recorded only in valDiscSVIDSOP1.
            bool TestStatus = false;
            try
            {
                AtomicMessageSequence discSOPAMS = null;
                PDMessage discoverSvidSOP1 = null;
                // The search reads iStAmsList from the shared object, which the preceding Discover
                // ID checks may have moved forward.
                TestStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOPDISCOVERSVID, VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.ACK, ref discoverSvidSOP1, ref discSOPAMS, false, SOP_TYPE.SOP1);

                if (TestStatus)
                {
                    // Validation on SVID1 to be DP Standard SVID 0xFF01 in data of Discover SVID from UUT
                    bool statusSVID = ObjValHelp.Is_DP_SVID_Available(discoverSvidSOP1, null);
                    if (statusSVID)
                    {
                        // On success only a description is added; the result state stays as the
                        // sequence search left it.
                        valDiscSVIDSOP1.UpdateTestDesc($"[{TestResult.PASS.DeclaredName()}] {discoverSvidSOP1} message SVID1 {PDSpecLimits.DP_SID} and SVID2 {0x0000} at protocol index {discoverSvidSOP1.ActualGlobalIndex}");
                    }
                    else
                    {
                        valDiscSVIDSOP1.UpdateTestResult(TestResult.FAIL);
                        valDiscSVIDSOP1.UpdateTestDesc($"[{TestResult.FAIL.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to set the DP_SVID (0xFF01) in {VDM_CMD.DISCOVER_SVID.DeclaredName()} ACK PD Message." +
                            $"{UsbPDHelper.PacketDesc}{discoverSvidSOP1?.ActualGlobalIndex}");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestStatus;
        }

        /// <summary>
        /// Matches the SOP1 Discover Mode ACK, checks its DisplayPort mode fields, and hands the
        /// message back through the ref parameter for the DP Configure step.
        /// </summary>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg)
        {
            bool TestStatus = false;
            try
            {
                AtomicMessageSequence dpDiscoverModeIAms = null;
                PDMessage dpDiscoverModeIPdmsg = null;
                TestStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SOPDISCOVERMODEVDM, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.ACK, ref dpDiscoverModeIPdmsg, ref dpDiscoverModeIAms, false, SOP_TYPE.SOP1);
                if (TestStatus)
                {
                    VDMFieldsDataModel vdmFieldDataModel_SOP_ = new VDMFieldsDataModel()
                    {
                        DpSignal = new List<int>() { 0x07 },
                        DfpdPinAssignment = new List<int>() { 0x10 },
                        UfpdPinAssignment = new List<int>() { 0x10 },
                        CableSupport = new List<int>() { 0x01 },
                        ActiveComponent = new List<int>() { 0x00 },
                        DpamVersion = new List<int>() { 0x01 }
                    };
                    vdmFieldDataModel_SOP_.isDiscMode = true;
                    // Field mismatches are recorded in valTestResult but leave TestStatus
                    // unchanged, so the return value reflects only the sequence match.
                    ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, dpDiscoverModeIPdmsg, vdmFieldDataModel_SOP_, true, false);
                    // Assigned only after a successful match. On failure the caller's variable
                    // keeps its earlier value, which is null from Validate.
                    SOP1DisplayPortDiscoverModeResponsePdMsg = dpDiscoverModeIPdmsg;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestStatus;
        }
    }
}
