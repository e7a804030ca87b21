/*
 * Checks a captured USB Power Delivery trace on port A for DisplayPort Alt Mode entry, with a
 * cable answering on SOP1 alongside the port partner on SOP. PreConfigure decides applicability
 * from three VIF-derived values, and Configure defers to the base class. Validate walks each
 * supported PD mode and finds its message range and atomic-sequence range. It then runs a chain of
 * checks, in which each later step runs only if the earlier one passed: VBUS timing, PD contract,
 * cable and partner Discover ID, Discover SVIDs, Discover Modes, Enter Mode, DP Status and DP
 * Configure. The helpers share one CurrentIterationDetails instance, and the two Discover ID
 * helpers move its start AMS index to the response they found. Each step writes into its own
 * PDTestResult, and all of these are attached for every mode.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using Newtonsoft.Json;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Members used here but not declared here, such as ObjValHelp, ObjTestResults and ObjTstrUtil,
    /// come from the DPAltModeTestCases base.
    /// </summary>
    internal class TC_10_3_3_DPAM2_1_Entry_with_C_to_C_Passive_TBT3_cable : DPAltModeTestCases
    {
        /// <summary>
        /// Adds no state of its own; all four helpers go straight to the base constructor.
        /// </summary>
        public TC_10_3_3_DPAM2_1_Entry_with_C_to_C_Passive_TBT3_cable(TestCaseDetails objTestCaseDetails,
            USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfig)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfig)
        {
        }

        /// <summary>
        /// overridden prec configure method
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Stays false unless every applicability condition holds and base.PreConfigure
            // succeeds, so a setup that does not apply and an exception both return false.
            bool bReturn = false;
            try
            {
                DP_Alt_Mode_Device_Type AppDPAMDeviceType;
                SOP_DP_Capability SOPDPCapType;
                DPAM_Version AppDPAMVersion;
                // Reads the device type, SOP capability and DPAM version together; the nested
                // checks below test them in that order.
                ObjValHelp.GetApplicableVIFFields(out AppDPAMDeviceType, out SOPDPCapType, out AppDPAMVersion);

                // Only DFP_D and UFP_D qualify; any other device type falls to the last else,
                // which records Info with the type's declared name.
                if (AppDPAMDeviceType == DP_Alt_Mode_Device_Type.DFP_D || AppDPAMDeviceType == DP_Alt_Mode_Device_Type.UFP_D)
                {
                    // Second gate: the SOP capability must be SOP1 or SOP2, otherwise Info with
                    // the capability name.
                    if (SOPDPCapType == SOP_DP_Capability.SOP1 || SOPDPCapType == SOP_DP_Capability.SOP2)
                    {
                        // Last gate: only v2_X reaches the base pre-configuration. For example, a
                        // DFP_D device with SOP1 but another version still ends as Info with false
                        // returned.
                        if(AppDPAMVersion == DPAM_Version.v2_X)
                        {
                            bReturn = base.PreConfigure();
                        }
                        else
                        {
                            // Info rather than Fail marks the case as not applicable; like every
                            // UpdateTestDesc call in this file, it passes -1 as the second
                            // argument.
                            ObjTestResults.UpdateTestResult(TestResult.Info);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", AppDPAMVersion.DeclaredName()), -1);
                        }
                       
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Info);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", SOPDPCapType.DeclaredName()), -1);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Info);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", AppDPAMDeviceType.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; bReturn keeps false, so the caller sees a failed
                // pre-configuration.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bReturn;
        }

        public override bool Configure()
        {
            bool bReturn = false;
            try
            {

                // Pure delegation; the wrapper only turns an exception from the base into a logged
                // false.
                bReturn = base.Configure();
             
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bReturn;
        }

        /// <summary>
        /// overridden validate method
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Top-level result named after the runtime class. Per-mode results are appended to it,
            // and it is returned even when an exception cuts the loop short.
            PDTestResult objPDTestResult = new PDTestResult(GetType().Name, "");

            try
            {
                // Base validation runs before any per-mode checks.
                base.Validate();
                var dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // One pass per entry in DictPDModeIndex, with the counter j used as the mode
                // index. With zero entries, nothing is appended and an empty top-level result
                // comes back.
                for (int j = 0; j < dictPDModeIndex.Count; j++)
                {
                    var dpPDModeRes = new PDTestResult("PD3 Mode", "");
                    // Port A's atomic message sequences and raw messages; every index computed
                    // below points into one of these two lists.
                    List<AtomicMessageSequence> amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Twelve result objects, one per check, are created up front so each can be
                    // attached below even if its check never runs.
                    PDTestResult vbus_result = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    PDTestResult valResultDiscId_SOP1 = new PDTestResult(SOP_TYPE.SOP1.DeclaredName() + " " + VDM_CMD.Discover_Id.DeclaredName() + " check", "");
                    PDTestResult valResult_PDC = new PDTestResult("Explicit PD Contract check", "");
                    PDTestResult valResultDiscId_SOP1_TBT_Cables = new PDTestResult(SOP_TYPE.SOP1.DeclaredName() + " TBT Cable " + VDM_CMD.Discover_Id.DeclaredName() + " check", "");
                    PDTestResult valResultDiscId_SOP = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " + VDM_CMD.Discover_Id.DeclaredName() + " check", "");
                    PDTestResult valResultDiscSvid_SOP1_TBT = new PDTestResult(SOP_TYPE.SOP1.DeclaredName() + " TBT" + " " + VDM_CMD.Discover_SVIDs.DeclaredName() + " check", "");

                    PDTestResult valResultDiscmode_SOP1_Intel = new PDTestResult(SOP_TYPE.SOP1.DeclaredName() + " Intel" + " " + VDM_CMD.Discover_Mode.DeclaredName() + " check", "");
                    PDTestResult valResultDiscSvid_SOP = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " + VDM_CMD.Discover_SVIDs.DeclaredName() + " check", "");
                    PDTestResult valResultDiscMode_SOP = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " + VDM_CMD.Discover_Mode.DeclaredName() + " check", "");
                    PDTestResult valResult_Enter_Mode = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " + VDM_CMD.Enter_Mode.DeclaredName() + " check", "");

                    //#6 VDM: Display Port Status Check
                    PDTestResult valResult_DP_Status = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " + VDM_CMD.Dp_Status.DeclaredName() + " check", "");

                    //#8 VDM: Display Port Configuration Check
                    PDTestResult valResultDPconfig_Multifunc = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " + VDM_CMD.Dp_Configure.DeclaredName() + " check", "");

                    // iOccurance stays 0 and is passed unchanged to every check in the chain.
                    int nStAMSInd = -1, nSpAMSInd = -1; int iOccurance = 0;
                    // Resolves the start and stop AMS indices for mode j within amsList.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(j, out nStAMSInd, out nSpAMSInd, amsList, false);



                    int assertionStMsgInd, assertionSpMsgInd = 0;
                    // Resolves the start and stop message indices for mode j within msgList. These
                    // bound the VBUS timing check and the first SOP1 Discover ID check.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(j, out assertionStMsgInd, out assertionSpMsgInd, msgList, false);

                    // The VBUS-on and first Source Capabilities timing check gates the whole
                    // chain. When it fails, only vbus_result holds findings and the other eleven
                    // results are attached as created.
                    bool isValidated = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(vbus_result, msgList, assertionStMsgInd, assertionSpMsgInd);
                    if (isValidated)
                    {
                        //#3-1 VDM: SOP: Discover Check
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valResultDiscId_SOP1, msgList, nStAMSInd, nSpAMSInd, 0, assertionStMsgInd, assertionSpMsgInd, true);

                        // Bundles both lists and both index pairs. The helpers below read from it,
                        // and the Discover ID helpers overwrite its iStAmsList, so it must exist
                        // before them and be shared by all of them.
                        CurrentIterationDetails details = new CurrentIterationDetails(msgList, assertionStMsgInd, assertionSpMsgInd, amsList, nStAMSInd, nSpAMSInd);

                        AtomicMessageSequence conta;
                        // The explicit contract check reads its AMS range from details; only a
                        // passing contract opens the Discover sequence checks.
                        isValidated = ObjValHelp.Initial_UUT_PDC_Check(valResult_PDC, iOccurance,
                                    details.iStAmsList, details.iSPAmsList, out conta);

                        if (isValidated)
                        {
                            // Calling Discoveris Function SOP1 Cmd of TBT Cable
                            Validate_UUT_DiscID_Resp_SOP1(valResultDiscId_SOP1_TBT_Cables, iOccurance, details);

                           // #4        Validate discoveries SOP Cmd of TBT Cable-1
                            isValidated = Validate_UUT_Disc_ID_Resp_SOP(valResultDiscId_SOP, iOccurance, details);

                            // From here each step is nested inside the previous one's success, so
                            // the order is fixed: SOP Discover ID, SOP1 SVIDs, SOP1 Modes, SOP
                            // SVIDs, SOP Modes, Enter Mode, DP Status, DP Configure.
                            if (isValidated)
                            {
                                // #4        Validate discoveries SVID SOP1  Cmd of TBT Cable-2
                                isValidated = Validate_UUT_DiscSVID_Resp_SOP1(valResultDiscSvid_SOP1_TBT, iOccurance, details);
                                if (isValidated)
                                {
                                    // #4        Validate discoveries mode SOP1  Cmd of TBT Cable-3
                                    isValidated = Validate_UUT_DiscMode_Resp_SOP1(valResultDiscmode_SOP1_Intel, iOccurance, details);
                                    if (isValidated)
                                    {
                                        // Validate_UUT_DiscSVID_Resp_SOP
                                        isValidated = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valResultDiscSvid_SOP, iOccurance, details);
                                        if (isValidated)
                                        {
                                            AtomicMessageSequence ResponseAtomicSeqObj;
                                            isValidated = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valResultDiscMode_SOP, iOccurance, details, out ResponseAtomicSeqObj);
                                            if (isValidated)
                                            {
                                                // Created before the call because it is passed by
                                                // ref. The Enter Mode lookup fills it, and it is
                                                // then handed to the DP Status check.
                                                AtomicMessageSequence enter_modeAmsRes = new AtomicMessageSequence();
                                                isValidated = Validate_UUT_EnterMode_Resp_SOP(valResult_Enter_Mode, iOccurance, details, ref enter_modeAmsRes);

                                                if (isValidated)
                                                {
                                                    // 6. Display Port Status Check
                                                    AtomicMessageSequence DPstatusResAtomicSeqObj;
                                                    // The DP Status response sequence comes back through
                                                    // DPstatusResAtomicSeqObj and is passed on to the DP
                                                    // Configure check.
                                                    isValidated = ObjValHelp.Validate_DP_Status(valResult_DP_Status, iOccurance, details, enter_modeAmsRes, out DPstatusResAtomicSeqObj);
                                                    if (isValidated)
                                                    {
                                                        // 7. DisplayPort Configuration-Multi-function (VDM version 1.0)
                                                        VDMFieldsDataModel objDPConfigData = new VDMFieldsDataModel
                                                        {
                                                            SelectConfigure = new List<int> { 2 },
                                                            DpSignal = new List<int> { 7 },
                                                            UfpdPinAssignment = new List<int> { 4 },
                                                            CableSupport = new List<int> { 1 },
                                                            ActiveComponent = new List<int> { 0 },
                                                            DpamVersion = new List<int> { 1 }

                                                        };
                                                        // The isDPConfig flag, set after the initializer,
                                                        // and the six single-entry lists above together form
                                                        // the expected values for ValidateDpConfiguration.
                                                        objDPConfigData.isDPConfig = true;


                                                        // Last step of the chain, checked on SOP, with the
                                                        // DP Status response sequence as its reference.
                                                        ObjValHelp.ValidateDpConfiguration(valResultDPconfig_Multifunc, iOccurance, details, objDPConfigData, DPstatusResAtomicSeqObj, SOP_TYPE.SOP);
                                                    }
                                                }
                                            }


                                        }
                                    }
                                }
                            }

                        }
                    }


                    // All twelve results are attached in a fixed order for every mode, whatever
                    // stage the chain reached, so the report layout is the same for each mode.
                    ObjValHelp.AddTestResult(dpPDModeRes, vbus_result);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscId_SOP1);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResult_PDC);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscId_SOP1_TBT_Cables);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscId_SOP);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscSvid_SOP1_TBT);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscmode_SOP1_Intel);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscSvid_SOP);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDiscMode_SOP);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResult_Enter_Mode);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResult_DP_Status);
                    ObjValHelp.AddTestResult(dpPDModeRes, valResultDPconfig_Multifunc);

                    // Each mode's results sit under their own node, named PD3 Mode, in the
                    // top-level result.
                    objPDTestResult.AddTest(dpPDModeRes);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop for all remaining modes. The mode being processed at
                // that moment is not appended, but modes finished earlier stay in the returned
                // result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return objPDTestResult;
        }

        /// <summary>
        /// #Global Index So.no 2:1,4:3
        /// VDM: SOP’/’(1)  Cmd of TBT Cable-1
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private void Validate_UUT_DiscID_Resp_SOP1(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {

            try
            {
                // Both are filled through ref by the sequence lookup. They start null so the check
                // below can tell whether a message was found.
                PDMessage discIdMsg = null;
                AtomicMessageSequence responseAtomicSeqObj = null;

                // Looks for a Discover ID ACK on SOP1 between the start and stop AMS indices held
                // in the shared details.
                bool isValidated = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList,
                                           iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                           AMSName.Discover_Id, VDM_CMD.Discover_Id, VDM_CMD_Type.Responder_ACK,
                                           ref discIdMsg, ref responseAtomicSeqObj, false, SOP_TYPE.SOP1);

                // Validate Discover Id response SOP1
                if (isValidated && discIdMsg != null)
                {
                    // Expected ID header fields for the SOP1 answer, including DP_GRLVID as the
                    // vendor ID; the second model below holds the expected cable VDO fields.
                    VDMFieldsDataModel objData = new VDMFieldsDataModel
                    {
                        Data_cable_host = 0,// 0.Cable
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = 3,
                        ModalOpp = 1,
                        SOP1Reserved = 0,
                        connectorType = 0,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                        isDiscID = true
                    };
                    // Checks the header fields of discIdMsg against objData on SOP1; results go
                    // into valTestResult.
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, discIdMsg, objData, true, SOP_TYPE.SOP1);

                    objData = new VDMFieldsDataModel
                    {
                        HWVersion = 1,
                        FWVersion = 1,
                        VDOVersion = 0,
                        Reserved = 0,
                        TypeCPlugtoTypeCCaptive = 2,
                        EPR = 0,
                        CableLatency = 1,
                        CableTerminationType = 0,
                        MaxVBUSVltg = 0,
                        VBUSCurntHandlingCap = 2,
                        USB_HighSpeed = new List<int>() { 2 },
                        ListOfReserved = new List<int>() { 0, 0, 0 }

                    };
                    objData.isDiscID = true;
                    // The isDiscID flag is set on this second model too before the cable VDO check
                    // runs on the same message.
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, discIdMsg, objData, true, SOP_TYPE.SOP1);

                    // Moves the shared start AMS index to the found response sequence, so the SOP
                    // Discover ID lookup that runs next begins there instead of at the mode's
                    // first sequence.
                    objCurentIterationDetail.iStAmsList = responseAtomicSeqObj.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; this method reports only through
                // valTestResult.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// #Global Index So.no 7
        /// VDM: SOP: Discover ID, Cmd of TBT Cable-1
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private bool Validate_UUT_Disc_ID_Resp_SOP(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            // Returned to Validate as the gate for the rest of the chain. It reflects only the
            // sequence lookup, not the field checks that follow it.
            bool isValidated = false;
            try
            {
                PDMessage discIdMsg2 = null;
                AtomicMessageSequence responseAtomicSeqObj = null;

                isValidated = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList,
                                           iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                           AMSName.Discover_Id, VDM_CMD.Discover_Id, VDM_CMD_Type.Responder_ACK,
                                           ref discIdMsg2, ref responseAtomicSeqObj, false, SOP_TYPE.SOP);

                if (isValidated)
                {

                    // Expected ID header for the partner on SOP. Compared with the SOP1 model,
                    // Data_Cab_Usb_Dev is 1, productype_UFP is 2 and connectorType is 2,
                    // productype_DFP 0 is added and SOP1Reserved is left out.
                    VDMFieldsDataModel objData = new VDMFieldsDataModel
                    {
                        Data_cable_host = 0,// 0.Cable
                        Data_Cab_Usb_Dev = 1,
                        productype_UFP = 2,
                        ModalOpp = 1,
                        productype_DFP = 0,
                        connectorType = 2,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID
                    };
                    objData.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, discIdMsg2, objData, true, SOP_TYPE.SOP);

                    // Expected UFP VDO fields, validated at the position that the scan below
                    // finds.
                    objData = new VDMFieldsDataModel
                    {
                        UFPVDOVersion = 0x3,
                        Reserved = 0,
                        Device_Capability_UFP_VDO = 5,
                        connectorType = 0,
                        VCONNPower = 0,
                        VCONNRequired = 0,
                        VBUSRequired = 0,
                        AlternateModes = 2,
                        USB_HighSpeed = new List<int>() { 2 },
                    };
                    objData.isDiscID = true;

                    // Stays -1 if no entry is named UFP VDO, and that value is then passed on as
                    // it is.
                    int ufpVdoIndex = -1;
                    for (int i = 0; i < discIdMsg2.PdoList.Count; i++)
                    {
                        // Takes the text before the first colon of the entry's description, so a
                        // description like "UFP VDO: ..." matches; the first match wins.
                        string pdoName = discIdMsg2.PdoList[i].PdoDesc.ToString().Split(':')[0];
                        if (pdoName == "UFP VDO")
                        {
                            ufpVdoIndex = i;
                            break;
                        }
                    }

                    ObjValHelp.Validate_UFP_VDO(valTestResult, discIdMsg2, objData, true, ufpVdoIndex);
                    // Same hand-off as in the SOP1 Discover ID helper: the SVID lookup that
                    // follows starts from this response's sequence.
                    objCurentIterationDetail.iStAmsList = responseAtomicSeqObj.AmsIndex;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }


            return isValidated;

        }

        /// <summary>
        /// #Global Index So.no 2:2,4:5
        /// VDM: SOP’/’(2): Discover SVID (REQ, SOP’ToSOP’’) Cmd of TBT Cable-1
        /// 
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool isValidated = false;

            try
            {

                PDMessage discSVidMsg = null;
                AtomicMessageSequence responseAtomicSeqObj = null;

                // Looks for the SOP1 Discover SVIDs ACK, starting from the index the Discover ID
                // helpers left in details.
                isValidated = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance,
                                        objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                            AMSName.Discover_SVIDs, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Responder_ACK, ref discSVidMsg,
                                            ref responseAtomicSeqObj, false, SOP_TYPE.SOP1
                    );

                // SVID contents are checked only when the lookup passed and returned a message.
                // Their outcome goes into valTestResult and does not change the returned value.
                if (isValidated && discSVidMsg != null)
                {
                    Is_DP_SVID_Available(discSVidMsg, valTestResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns without moving iStAmsList, so the Discover Mode lookup that follows searches
            // from the same start index.
            return isValidated;
        }

        /// <summary>
        /// #Global Index So.no 2:3,4:8
        /// VDM: SOP’/’(3): Discover Mode (REQ, SOP’ToSOP’’)  Cmd of TBT Cable-1
        /// 
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool isValidated = false;
            try
            {

                PDMessage discModeMsg = null;
                AtomicMessageSequence responseAtomicSeqObj = null;

                // Looks for the SOP1 Discover Modes ACK within the shared AMS range.
                isValidated = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList,
                                       iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                       AMSName.Discover_Mode, VDM_CMD.Discover_Mode, VDM_CMD_Type.Responder_ACK,
                                       ref discModeMsg, ref responseAtomicSeqObj, false, SOP_TYPE.SOP1
                  );

                if (isValidated && discModeMsg != null)
                {
                    // Validate SOP1 Discover Mode Response
                    VDMFieldsDataModel objData = new VDMFieldsDataModel
                    {
                        Active_Passive = new List<int> { 0 },
                        ActiveCablePlugLinkTraining = new List<int> { 0 },
                        Retimer = new List<int> { 0 },
                        Cable_Type = new List<int> { 0 },
                        TBT_Rounded_Support = new List<int> { 0 },
                        CableSpeed = new List<int> { 3 },
                        Reserved = 0,
                        TBTAlternateMode = new List<int> { 1 }
                    };
                    // Every field holds one expected value; CableSpeed 3 and TBTAlternateMode 1
                    // are the only non-zero ones. The isDiscMode flag is set after the
                    // initializer.
                    objData.isDiscMode = true;

                    // This is the cable Discover Mode on SOP1, so SOP_TYPE.SOP1 is passed here,
                    // as in the sequence lookup above.
                    ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, discModeMsg, objData, true, SOP_TYPE.SOP1);

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Only the lookup result is returned, and iStAmsList is left unchanged for the SOP
            // SVID step.
            return isValidated;
        }

        /// <summary>
        /// #Global Index So.no 8:1
        /// VDM: SOP: Enter Mode (Req), Cmd of TBT Cable-1
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="enterModeAmsSeq"></param>
        private bool Validate_UUT_EnterMode_Resp_SOP(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail, ref AtomicMessageSequence enterModeAmsSeq)
        {
            bool isValidated = false;

            try
            {

                // The matched message stays local; only the response sequence goes back to
                // Validate, through enterModeAmsSeq.
                PDMessage enterModeMsg = null;
                //Method to validate the Enter Mode
                isValidated = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList,
                                       iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                       AMSName.Enter_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.Responder_ACK,
                                       ref enterModeMsg, ref enterModeAmsSeq, false, SOP_TYPE.SOP
                  );

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Only the lookup result is returned; the ref sequence carries the rest to the DP
            // Status check.
            return isValidated;
        }

        /// <summary>
        /// Checks SVID entries of a Discover SVIDs response, adding one Pass or Fail line per entry
        /// to valTestResult; it returns nothing.
        /// </summary>
        private void Is_DP_SVID_Available(PDMessage svidRespPdMsg, PDTestResult valTestResult)
        {
            try
            {
                // Always reads the entry at position 1 of PdoList. With fewer than two entries the
                // indexer throws, the catch logs it and no line is added.
                int mesaageCount = 1;
                // Two passes, for the PDOEnum values 64 and 65, each asking that entry for the
                // element of that type.
                for (int i = 64; i < 66; i++)
                {
                    PDOElement ele;
                    UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[mesaageCount], (PDOEnum)i, out ele);
                    int dpSvid = 0;
                    // Only the first pass expects PDSpecLimits.DP_TBTSVID. On the second pass
                    // dpSvid stays 0, so that element must read 0 to pass.
                    if (i == 64)
                    {
                        dpSvid = PDSpecLimits.DP_TBTSVID;
                    }
                    // Passes only if an element was found, its PdoType equals the requested value
                    // and its decimal value equals dpSvid.
                    if (ele != null && (int)ele.PdoType == i && ele.DecValue == dpSvid)
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} value is {2}", TestResult.Pass.DeclaredName(), ((PDOEnum)i).DeclaredName(), ele.DecValue), -1);
                    }
                    else
                    {
                        // The Fail line gives the message's ActualGlobalIndex rather than the
                        // field value, so the trace position can be located.
                        valTestResult.UpdateTestDesc(string.Format("[{0}] check value's of SVID at protocol index {1} ", TestResult.Fail.DeclaredName(), svidRespPdMsg.ActualGlobalIndex), -1);
                    }

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged; lines already added to valTestResult stay.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
