//====================================================================================================
//File Name      : TEST_PD_VDM_SNK_4_Interruption_by_VDM_Message.cs
//Description    : 1. TestCase : TEST_PD_VDM_SNK_4_Interruption_by_VDM_Message
//                 Version No: 1
//====================================================================================================

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AppFrameWork;

    using NorveVo;
    using NorveVo.AMS_validation;

    using SelvaDex;
    using BeltaRex;

    using TestCaseHelper;

    /// <summary>
    /// Test case that queues tester-initiated Discover Identity and Discover SVID VDMs, with
    /// packet-interruption entries, into the tester message groups. It then grades, for each
    /// supported PD mode, whether a completed Discover SVID sequence was captured and how the DUT
    /// answered it, checked against three VIF fields. The IsFWImple flag picks the path: firmware
    /// message groups plus FW validation, or software configuration plus AMS-range validation.
    /// </summary>
    internal class TEST_PD_VDM_SNK_4_Interruption_by_VDM_Message : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to PD2_PD3 in the constructor, so both PD2 and PD3 modes are accepted by this test
        /// case.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// IsFWImple is read from the host once, here. Configure and Validate branch on this
        /// captured value, so a later change on the host has no effect on an existing instance.
        /// </summary>
        public TEST_PD_VDM_SNK_4_Interruption_by_VDM_Message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD2_PD3;
            this.IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Prepares the tester before the run and returns false only when an exception is caught.
        /// The software path must fill the message groups and tester fields before base.Configure
        /// runs, so that the base configuration sees them.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                // In the firmware path the method reports true whatever base.Configure returns.
                // The message groups are not built here on this path.
                if (this.IsFWImple == true)
                {
                    bRetVal = true;
                    base.Configure();
                    return bRetVal;
                }
                else
                {
                    // Must run before the next statement, because it sets
                    // m_ObjConfHelp.m_iDualRolePower to 0. That value is then passed into
                    // TesterFields_Validation, so the tester fields are built with dual-role power
                    // 0.
                    this.ConstructAfterPDCMessageGroup();
                    //to have successfull AMS for Discover Identity
                    TesterFields_Validation objTesterValidationFields = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    // The tester validation fields are pushed to the helper before base.Configure,
                    // so they are in place when the base configuration is applied.
                    this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterValidationFields);
                    bRetVal = base.Configure();
                }
            }
            catch (Exception generalEx)
            {
                // The exception is logged and not rethrown; the caller sees only the false return.
                bRetVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(generalEx);
            }

            return bRetVal;
        }

        /// <summary>
        /// Perform Check for Response Discover-Identity(),Discover-SVID()
        /// </summary>
        /// <param name="PD3_s1_DiscoverIDCheck"></param>
        /// <param name="PD3_s2_SVIDCheck"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="rev"></param>
        private void InterruptByVDM(PDTestResult PD3_s1_DiscoverIDCheck, PDTestResult PD3_s2_SVIDCheck, int iStAMS, int iSpAMS, PD_Spec_Revision rev)
        {
            // Judges one mode in the software path within AMS indices iStAMS..iSpAMS on SOP. It
            // first needs a COMPLETE Discover_Identity AMS; without one the identity check becomes
            // NotRun and the SVID check keeps its initial state. Next it needs a COMPLETE
            // Discover_SVID AMS and grades the captured reply. If that search fails, it retries
            // with the fifth GetDesiredAMS argument set to false. Both checks are changed in
            // place; the caller attaches them to its mode result.
            try
            {
                // get the reponse from VIF for each SOP'-UFP port for below params
                Status? Responds_To_Discov_SOP_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP);
                // The three VIF values are only ever compared to Status.PASS. A null never equals
                // PASS, so a field missing from the VIF leads to the Fail branches below, and its
                // ?.DeclaredName() adds an empty string to the message.
                Status? Responds_To_Discov_SOP_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP);
                Status? Attempts_Discov_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Attempts_Discov_SOP);
                // The search covers the AMS index range passed in for this mode, restricted to SOP
                // and to the Discover_Identity AMS.
                GetDesiredAMS_Param objGetAmsParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Discover_Identity, SOP_TYPE.SOP, false);

                // Only a sequence with status COMPLETE counts; null means no such sequence in the
                // range.
                NorveVo.AMS_validation.AtomicMessageSequence objDiscoverIDAMs = this.m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, AMSStatus.COMPLETE, true, true);
                if (objDiscoverIDAMs != null)
                {

                    // The identity check passes as soon as the sequence is found; nothing later in
                    // this method changes it.
                    PD3_s1_DiscoverIDCheck.UpdateTestResult(TestResult.Pass);

                    // The SVID search uses the same start and end indices as the identity search,
                    // not a range that begins after the identity AMS.
                    objGetAmsParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Discover_SVID, SOP_TYPE.SOP, false);

                    NorveVo.AMS_validation.AtomicMessageSequence objDiscoverSVIDAMs = this.m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, AMSStatus.COMPLETE, true, true);
                    if (objDiscoverSVIDAMs != null)
                    {

                        // Provisional Pass. Every branch below overwrites it with a final result
                        // and a description.
                        PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);

                        //Now lets check for the DIS-SVID with either ACK/NAK
                        int iMsgIndex1;
                        PDMessage ampObjPdMsg;

                        // More than one element means a second message was matched after the
                        // request. Element 1's ObtainedPDMsgIndex is an index into port A's total
                        // message list. With a single element no second message was matched, and
                        // the revision and VIF branch below decides.
                        if (objDiscoverSVIDAMs.ExpAMS.AmsElement.Count > 1)
                        {
                            //follow the below convention as the AMS Seq. will have multiple elements to check for answers
                            //loosely seperated DIS-SVID message
                            iMsgIndex1 = objDiscoverSVIDAMs.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;//AMS returned DIS-SVID valid message sucessfully
                            // Reads the matched message from the same port-A list that the AMS
                            // indices refer to.
                            ampObjPdMsg = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex1];

                            //Check whether we received Not_Supported response for Dis-SVID
                            if (ampObjPdMsg.msgType == MsgType.VDM)
                            {
                                // When the matched message type is VDM, the outcome depends only
                                // on the VIF. All three fields must be PASS. For example, UFP
                                // PASS, DFP PASS and Attempts null gives Fail, and the description
                                // lists the three values.
                                if (Responds_To_Discov_SOP_UFP == Status.PASS
                                    && Responds_To_Discov_SOP_DFP == Status.PASS
                                    && Attempts_Discov_SOP == Status.PASS)
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT sent Not_Supported to the Tester initiated Discover SVID message", -1, false);
                                }
                                else
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT sent Not_Supported for " + objDiscoverSVIDAMs.m_AMSName.DeclaredName()
                                        + " but in VIF Responds_To_Discov_SOP_UFP : "
                                        + Responds_To_Discov_SOP_UFP?.DeclaredName()
                                        + ",Attempts_Discov_SOP :"
                                        + Attempts_Discov_SOP?.DeclaredName()
                                        + " and Responds_To_Discov_SOP_DFP :"
                                        + Responds_To_Discov_SOP_DFP?.DeclaredName(),
                                        -1,
                                        false);
                                }
                            }
                            else
                            {
                                // When the message type is not VDM, the outcome depends only on
                                // whether its VDM command is NOT_SUPPORTED; the VIF is not
                                // consulted.
                                if (ampObjPdMsg.vdmCmd == SelvaDex.VDM_CMD.NOT_SUPPORTED)
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT respond with Discover SVID Responder", -1, false);
                                }
                                else
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT not respond with Discover SVID Responder", -1, false);
                                }
                            }
                        }
                        else
                        {
                            // No second message was matched. For PD2 the VIF decides as above. For
                            // any other revision the check fails unconditionally.
                            if (rev == PD_Spec_Revision.PD2)
                            {
                                //Check for VIF settings,for what is within standard
                                if (Responds_To_Discov_SOP_UFP == Status.PASS
                                    && Responds_To_Discov_SOP_DFP == Status.PASS
                                    && Attempts_Discov_SOP == Status.PASS)
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT ignored the Tester initiated Discover SVID message", -1, false);
                                }
                                else
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT ignored the response message for " + objDiscoverSVIDAMs.m_AMSName.DeclaredName()
                                        + " but in VIF Responds_To_Discov_SOP_UFP : "
                                        + Responds_To_Discov_SOP_UFP?.DeclaredName()
                                        + ",Attempts_Discov_SOP :"
                                        + Attempts_Discov_SOP?.DeclaredName()
                                        + " and Responds_To_Discov_SOP_DFP :"
                                        + Responds_To_Discov_SOP_DFP?.DeclaredName(),
                                        -1,
                                        false);
                                }
                            }
                            else
                            {
                                // In PD3, Spec says DUT has to response with NOT_SUPPORTED always for the INIT message from tester initiator
                                PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                PD3_s2_SVIDCheck.UpdateTestDesc("DUT ignored the Tester initiated Discover SVID message in PD3 Mode", -1, false);
                            }
                        }
                    }
                    else
                    {
                        // Fallback when no COMPLETE Discover_SVID AMS is found: the same range is
                        // searched again with the fifth GetDesiredAMS argument set to false.
                        objGetAmsParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Discover_SVID, SOP_TYPE.SOP, false);

                        objDiscoverSVIDAMs = this.m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, AMSStatus.COMPLETE, false, true);
                        if (objDiscoverSVIDAMs != null)
                        {
                            // The found sequence and the SVID check are handed to
                            // UpdateInComplete_Seq, which records the outcome for this case.
                            this.m_ObjPD2Helper.UpdateInComplete_Seq(PD3_s2_SVIDCheck, objDiscoverSVIDAMs);
                        }
                        else
                        {
                            // Neither search found a Discover_SVID sequence, so the SVID check is
                            // marked NotRun with a hint to rerun.
                            PD3_s2_SVIDCheck.UpdateTestDesc("Check the  Discover_SVID AMS and rerun the test case", -1, false);
                            PD3_s2_SVIDCheck.UpdateTestResult(TestResult.NotRun);
                        }
                    }
                }
                else
                {
                    // Without the identity sequence the SVID step is not attempted.
                    // PD3_s2_SVIDCheck keeps whatever state its constructor gave it.
                    PD3_s1_DiscoverIDCheck.UpdateTestDesc("Check the  Discover_Identity AMS and rerun the test case", -1, false);
                    PD3_s1_DiscoverIDCheck.UpdateTestResult(TestResult.NotRun);
                }
            }
            catch (Exception generalEx)
            {
                // Any exception is only logged; both checks keep the results set before the
                // failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(generalEx);
            }
        }
        /// <summary>
        /// Registers step ID "1" in pdmTestStepConditions, once for each key in the supported-mode
        /// dictionary. Validate calls it only in the firmware path, before any mode is validated.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> objPDMode in this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    this.objPDMTestStepMetaData.pdmTestStepConditions.Add(objPDMode.Key, new PDMStepID("1"));
                }
            }
            catch (Exception generalEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(generalEx);
            }
        }

        /// <summary>
        /// Builds a High-priority result and adds one child result per supported PD mode. Each
        /// child is produced by the firmware or software path, depending on IsFWImple.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult retVal = new PDTestResult(TestValidationPriority.High);
            try
            {
                // Step conditions are registered before any per-mode validation, and only in the
                // firmware path.
                if (IsFWImple)
                    this.PreVal();

                PDTestResult PD3_s1_DiscoverIDCheck = new PDTestResult("Discover ID Check", "");
                PDTestResult PD3_s2_SVIDCheck = new PDTestResult("Discover SVID ACK", "TEST.PD.VDM.SNK.4#1");

                PDTestResult PD2_s1_DiscoverIDCheck = new PDTestResult("Discover ID Check", "");
                PDTestResult PD2_s2_SVIDCheck = new PDTestResult("Discover SVID ACK", "TEST.PD.VDM.SNK.4#1");

                // The return value of base.Validate is not used. Check_PC_CP_Assertion then runs
                // on retVal, and when it returns true the method returns retVal as that call left
                // it, with no mode results added.
                base.Validate();
                if (this.m_ObjPD2Helper.Check_PC_CP_Assertion(retVal) == true)
                {
                    return retVal;
                }
                //--Common for both PD2 and PD3----
                ValidateMsgSeq validateResult = null;
                List<PDMessage> cclinePDMsgSeqList = this.m_ObjConfHelp.StrmServ.GetCCLineMsg;

                PDMessage objMsg1 = null;
                PDMessage objMsg2 = null;
                int iAMA = 0;
                int iMDP = 0;

                SOP_TYPE eSourceSOP_Type = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                    eSourceSOP_Type = SOP_TYPE.SOP1;

                //--Common for both PD2 and PD3----

                List<AtomicMessageSequence> objExpAMS_List = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary is copied to a list so that iCntr is a stable position. The same
                // position is passed to GetAMSStSpInd and GetAssertionPacketStSpInd to get this
                // mode's ranges.
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = 0;
                int iSpAMS = 0;

                PD_Spec_Revision stoutPDRev = PD_Spec_Revision.Any;
                string PD2TestCondtionName = "PD2 Mode";
                string PD3TestCondtionName = "PD3 Mode";

                PDTestResult PD2Result = new PDTestResult(PD2TestCondtionName, "");
                PDTestResult PD3Result = new PDTestResult(PD3TestCondtionName, "");

                // Every iteration creates fresh result objects, so no pass or fail state carries
                // over from one mode to the next.
                for (int iCntr = 0; iCntr < lstPDModes.Count; iCntr++)
                {
                    PD2Result = new PDTestResult(PD2TestCondtionName, "");
                    PD3Result = new PDTestResult(PD3TestCondtionName, "");
                    PD3_s1_DiscoverIDCheck = new PDTestResult("Discover ID Check", "");
                    PD3_s2_SVIDCheck = new PDTestResult("Discover SVID ACK", "TEST.PD.VDM.SNK.4#1");
                    PD2_s1_DiscoverIDCheck = new PDTestResult("Discover ID Check", "");
                    PD2_s2_SVIDCheck = new PDTestResult("Discover SVID ACK", "TEST.PD.VDM.SNK.4#1");

                    // Reset to -1 before the call; being out parameters, they are overwritten by
                    // GetAMSStSpInd anyway.
                    iStAMS = -1;
                    iSpAMS = -1;
                    // The mode's revision chooses the PD2 or PD3 result set below, and it is
                    // passed on to the grading logic.
                    stoutPDRev = lstPDModes[iCntr].Value.rev;
                    // Gets the start and end indices of this mode's AMS entries in the expected
                    // AMS list for port A.
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iCntr, out iStAMS, out iSpAMS, objExpAMS_List, false);
                    int iPkStartPosn = 0;
                    int iPkEndPosn = 0;
                    List<PDMessage> totalMsgList = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Gets the start and end positions of this mode's packets in port A's total
                    // message list. The firmware path uses them through CurrentIterationDetails.
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCntr, out iPkStartPosn, out iPkEndPosn, totalMsgList, false);
                    // Bundles both ranges so the firmware validation can search within this mode's
                    // slice of messages and AMS entries.
                    CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(totalMsgList, iPkStartPosn, iPkEndPosn, objExpAMS_List, iStAMS, iSpAMS);
                    PDMessage FW_Reported_AMS = null;
                    // The firmware-driven path or, when IsFWImple is false, the software path
                    // adds this mode's results to retVal.
                    if (this.IsFWImple)
                    {

                        // In the firmware path any revision other than PD2, including Any, goes to
                        // the PD3 result set. The software path instead adds nothing for a
                        // revision other than PD2 or PD3.
                        if (stoutPDRev == PD_Spec_Revision.PD2)
                        {
                            // The default "PD2 Mode" label is replaced with the mode's own
                            // condition name before validation fills the result.
                            PD2Result.TestName = lstPDModes[iCntr].Value.TestConditionName;
                            PD2Result = this.Validation_FW_Implemented_Config(objCurrentIterationDetails, PD2Result, PD2_s1_DiscoverIDCheck, PD2_s2_SVIDCheck, stoutPDRev);
                            retVal.AddTest(PD2Result);
                        }
                        else
                        {
                            PD3Result.TestName = lstPDModes[iCntr].Value.TestConditionName;
                            PD3Result = this.Validation_FW_Implemented_Config(objCurrentIterationDetails, PD3Result, PD3_s1_DiscoverIDCheck, PD3_s2_SVIDCheck, stoutPDRev);
                            retVal.AddTest(PD3Result);
                        }
                    }
                    else
                    {
                        // Both result sets are passed; the callee uses the pair that matches
                        // stoutPDRev and adds it to retVal itself.
                        this.Validation_SW_Implemented_Config(retVal, PD3Result, PD3_s1_DiscoverIDCheck, PD3_s2_SVIDCheck, PD2Result, PD2_s1_DiscoverIDCheck, PD2_s2_SVIDCheck, iStAMS, iSpAMS, stoutPDRev);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception, retVal still holds every mode result added before the
                // failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returned even after an exception, so callers always receive a result object.
            return retVal;
        }

        /// <summary>
        /// FW Validation, for any Mode supplied
        /// </summary>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="testResult"></param>
        /// <param name="s1_DiscoverIDCheck"></param>
        /// <param name="s2_SVIDCheck"></param>
        /// <param name="rev"></param>
        private PDTestResult Validation_FW_Implemented_Config(CurrentIterationDetails objCurentIterationDetail, PDTestResult testResult, PDTestResult s1_DiscoverIDCheck, PDTestResult s2_SVIDCheck, PD_Spec_Revision rev)
        {
            // Only the SVID check is attached to the mode result. s1_DiscoverIDCheck is passed on
            // but is never added here.
            try
            {
                this.InterruptByVDMFwVal(objCurentIterationDetail, s1_DiscoverIDCheck, s2_SVIDCheck, rev);

                testResult.AddTest(s2_SVIDCheck);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }

        private void Validation_SW_Implemented_Config(PDTestResult retVal, PDTestResult PD3, PDTestResult PD3_s1_DiscoverIDCheck, PDTestResult PD3_s2_SVIDCheck,
            PDTestResult PD2, PDTestResult PD2_s1_DiscoverIDCheck, PDTestResult PD2_s2_SVIDCheck, int iStAMS, int iSpAMS, PD_Spec_Revision rev)
        {
            // Grades one mode via InterruptByVDM with that revision's checks, then attaches both
            // checks to the mode result and the mode result to retVal.
            try
            {
                if (rev == PD_Spec_Revision.PD3)
                {
                    this.InterruptByVDM(PD3_s1_DiscoverIDCheck, PD3_s2_SVIDCheck, iStAMS, iSpAMS, PD_Spec_Revision.PD3);

                    PD3.AddTest(PD3_s1_DiscoverIDCheck);
                    PD3.AddTest(PD3_s2_SVIDCheck);
                    retVal.AddTest(PD3);
                }
                else if (rev == PD_Spec_Revision.PD2)
                {
                    this.InterruptByVDM(PD2_s1_DiscoverIDCheck, PD2_s2_SVIDCheck, iStAMS, iSpAMS, PD_Spec_Revision.PD2);

                    PD2.AddTest(PD2_s1_DiscoverIDCheck);
                    PD2.AddTest(PD2_s2_SVIDCheck);
                    retVal.AddTest(PD2);
                }
                else
                {
                    //Unknown --Not supported
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds firmware message entries for one option. Option 1 gives four entries and option 2
        /// gives three; any other value gives an empty list. Each entry taken from the PDC buffer
        /// is copied right after the m_objPDCtrl call that fills the buffer, so each call must stay
        /// directly before its AddRange.
        /// </summary>
        public List<FwMsgCfg> ConfigureVDM(SOP_TYPE soptype, int iOption)
        {
            // Placeholder only; both options replace it before adding it, and other options never
            // add it.
            FwMsgCfg msgVdmCurrentOne = new FwMsgCfg(false, true, 0, false);
            List<FwMsgCfg> msgVdmList = new List<FwMsgCfg>();

            try
            {
                // Option 1 order: the interruption entry, a Discover Identity entry written
                // directly with TxTimer 200, the Discover SVID INIT from PDC, then the Discover
                // Identity INIT from PDC.
                if (iOption == 1)
                {
                    //"DFP/UFP - Send Discover Identity (packet interruption for 50ms )"
                    msgVdmCurrentOne = new FwMsgCfg(false, false, soptype, true);
                    this.m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_VDM(true); //for Discov-ID Interruption
                    msgVdmCurrentOne.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgVdmList.Add(msgVdmCurrentOne);

                    //DFP/UFP - Send Discover Identity
                    FwMsgCfg objMsgCfg1 = new FwMsgCfg(false, false, soptype, false);
                    objMsgCfg1.TxTimer = 200; //to skip the control message and go the next data message
                    // This entry's header and one-word payload are set directly instead of being
                    // copied from m_databuffer_PDC.
                    objMsgCfg1.UpdateHeader(0x104F, 1, 1, false);
                    objMsgCfg1.UpdatePayload(new List<uint>(new uint[] { 0xFF008001 }));
                    msgVdmList.Add(objMsgCfg1);


                    //DM  Discover SVID 
                    FwMsgCfg objMsgCfg = new FwMsgCfg(false, false, soptype, true);

                    // Refills m_databuffer_PDC; the AddRange below copies the buffer's current
                    // items into the new entry.
                    this.m_ObjConfHelp.m_objPDCtrl.ConfigureDpAltModeVDM_DISCOV_SVID_INIT(false, false);


                    objMsgCfg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgVdmList.Add(objMsgCfg);

                    objMsgCfg1 = new FwMsgCfg(false, false, soptype, true);
                    // The same buffer is refilled here, so the SVID entry above must already have
                    // taken its copy.
                    this.m_ObjConfHelp.m_objPDCtrl.ConfigureDpAltModeVDM_DISCOV_ID_INIT(false, false);
                    objMsgCfg1.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgVdmList.Add(objMsgCfg1);

                }

                // A separate if, not else-if. The option values are exclusive, so at most one
                // block runs. Option 2 order: the interruption entry built with false, the
                // Discover SVID INIT from PDC, then a directly written entry whose payload word
                // ends in 8002 instead of 8001.
                if (iOption == 2)
                {
                    //"DFP/UFP - Send Discover Identity (packet interruption for 100ms )"
                    msgVdmCurrentOne = new FwMsgCfg(false, false, soptype, true);
                    this.m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_VDM(false); //for Discov-ID Interruption
                    msgVdmCurrentOne.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgVdmList.Add(msgVdmCurrentOne);
                    //DM  Discover SVID 
                    FwMsgCfg objMsgCfg = new FwMsgCfg(false, false, soptype, true);
                    this.m_ObjConfHelp.m_objPDCtrl.ConfigureDpAltModeVDM_DISCOV_SVID_INIT(false, false);
                    objMsgCfg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgVdmList.Add(objMsgCfg);
                    //DM  Discover SVID 
                    FwMsgCfg objMsgCfg1 = new FwMsgCfg(false, false, soptype, false);
                    objMsgCfg1.TxTimer = 200; //to skip the control message and go the next data message
                    objMsgCfg1.UpdateHeader(0x104F, 1, 1, false);
                    objMsgCfg1.UpdatePayload(new List<uint>(new uint[] { 0xFF008002 }));
                    msgVdmList.Add(objMsgCfg1);

                }
            }
            catch (Exception ex)
            {
                // Any failure discards the partial list, so callers receive either the full
                // sequence or an empty list.
                msgVdmList = new List<FwMsgCfg>();
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return msgVdmList;

        }

        /// <summary>
        /// Builds Discover Mode entries for each SVID, repeated iItrCount times. Each pass adds the
        /// PD interruption entry if requested, the VDM interruption entry plus a DISCOV_MODE_INIT
        /// entry if requested, then a directly written Discover Mode entry. Example: two SVIDs,
        /// iItrCount 1 and both flags true give 2 × (1 + 2 + 1) = 8 entries. With iItrCount 0 or an
        /// empty SVIDList the list stays empty.
        /// </summary>
        public List<FwMsgCfg> Configure_Mode(List<uint> SVIDList, SOP_TYPE soptype, int iItrCount = 1, bool bConfigurePktInterruption_PD = false, bool bPktInterruption_VDM = false, bool bEnVDM = true)
        {
            List<FwMsgCfg> msgVdmList = new List<FwMsgCfg>();

            try
            {
                //DisableCommandExecution
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Tester command execution stays off while the PDC buffer is filled; it is
                // switched back on at the end and also in the catch block.
                FwMsgCfg msgVdmCurrentOne = null;
                FwMsgCfg msgVdmModeOne = null;
                FwMsgCfg msgInterruptionPD = null;
                FwMsgCfg msgInterruptionVDM = null;

                //"DFP/UFP - Send Discover Identity (packet interruption for 50ms )"
                msgInterruptionPD = new FwMsgCfg(false, false, 0, true);
                this.m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_PD(); //for Discov-MODE Interruption
                msgInterruptionPD.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                //"DFP/UFP - Send Discover Identity (packet interruption for 100ms )"
                msgInterruptionVDM = new FwMsgCfg(false, false, 0, true);
                this.m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_VDM(false); //for Discov-MODE Interruption
                msgInterruptionVDM.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                for (int j = 0; j < iItrCount; j++)
                {


                    for (int iCntr = 0; iCntr < SVIDList.Count; iCntr++)
                    {
                        if (bConfigurePktInterruption_PD)
                        {
                            //all subsequent usb pd messages
                            msgVdmList.Add(msgInterruptionPD);
                        }

                        if (bPktInterruption_VDM)
                        {
                            msgVdmList.Add(msgInterruptionVDM);
                            msgVdmModeOne = new FwMsgCfg(false, false, soptype, true);
                            // Refills the PDC buffer for this SVID; the next line copies it into
                            // the new entry.
                            this.m_ObjConfHelp.m_objPDCtrl.Configure_DpAltMode_VDM_DISCOV_MODE_INIT(SVIDList[iCntr], bEnVDM, false);
                            msgVdmModeOne.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                            msgVdmList.Add(msgVdmModeOne);
                        }

                        //DM  Discover Mode
                        msgVdmCurrentOne = new FwMsgCfg(true, false, soptype, false);
                        msgVdmCurrentOne.UpdateHeader(0x104F, 1, 1, false);
                        // The SVID is shifted into the upper 16 bits of the payload word. For
                        // example, SVID 0xFF01 gives (0xFF01 << 16) | 0x8003 = 0xFF018003. On a
                        // uint, bits above bit 15 of the SVID are shifted out.
                        uint uiSVID_DiscoverMode = ((SVIDList[iCntr] << 16) | 0x8003);
                        msgVdmCurrentOne.UpdatePayload(new List<uint>(new uint[] { uiSVID_DiscoverMode }));
                        msgVdmList.Add(msgVdmCurrentOne);
                    }
                }

                //Enable Command execution.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                // Switched back on here so that a failure during building does not leave tester
                // command execution disabled.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // Partial entries are dropped, so the caller gets an empty list on failure.
                msgVdmList = new List<FwMsgCfg>();
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return msgVdmList;

        }


        /// <summary>
        /// EN Discover Identity (need for Discovering the command)
        /// </summary>
        /// <returns></returns> 
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Software-path setup, called from Configure before base.Configure. It adds a DR swap
            // entry to the before-BU group and the option-1 VDM entries to the after-PDC group,
            // and returns false only on an exception.
            bool bRetVal = true;
            try
            {
                // Configure reads this value right after this method returns and passes it into
                // the tester validation fields.
                this.m_ObjConfHelp.m_iDualRolePower = 0;
                // Disabled while m_objPDCtrl fills m_databuffer_PDC for the entries below, and
                // enabled again after all of them are added.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                FwMsgGrp MessageGroup_AfterPDC;
                FwMsgGrp MessageGroup_BeforeBU;
                MessageGroup_AfterPDC = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                MessageGroup_BeforeBU = this.m_ObjConfHelp.MessageGroup_Before_BU;

                // TxTimer 5 is carried by the DR swap entry. This entry goes into the before-BU
                // group, apart from the VDM entries placed in the after-PDC group.
                FwMsgCfg objMsgCfg1 = new FwMsgCfg(false, true, 0, true);
                objMsgCfg1.TxTimer = 5; //skip the Control message and send AMS
                // Fills m_databuffer_PDC with the DR swap toward DFP; the next line copies it into
                // the entry.
                this.m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.Swap_toDFP);
                objMsgCfg1.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                MessageGroup_BeforeBU.msgList.Add(objMsgCfg1);

                List<FwMsgCfg> msgListVDM = new List<FwMsgCfg>();
                List<FwMsgCfg> msgListMode = new List<FwMsgCfg>();
                // Option 1 yields the four entries in order. An empty list, which ConfigureVDM
                // returns on failure, adds nothing to the group.
                msgListVDM = this.ConfigureVDM(SOP_TYPE.SOP, 1);
                if (msgListVDM.Count > 0)
                {
                    for (int iCntr = 0; iCntr < msgListVDM.Count; iCntr++)
                    {
                        MessageGroup_AfterPDC.msgList.Add(msgListVDM[iCntr]);
                    }
                }
                // The after-PDC group is stored back on the config helper once all VDM entries
                // have been appended.
                this.m_ObjConfHelp.MessageGroup_AfterPDC = MessageGroup_AfterPDC;

                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                bRetVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }


        /// <summary>
        /// Firmware-path grading for one mode. It first finds the Discover_SVID_Interruption AMS in
        /// this iteration. From that AMS's index to the end of the iteration it then searches for a
        /// COMPLETE Discover_SVID AMS and grades it the same way as the software path. Only the
        /// SVID check is written; PD3_s1_DiscoverIDCheck is never changed here.
        /// </summary>
        private void InterruptByVDMFwVal(CurrentIterationDetails objCurentIterationDetail, PDTestResult PD3_s1_DiscoverIDCheck, PDTestResult PD3_s2_SVIDCheck, PD_Spec_Revision rev)
        {
            try
            { 
                // get the reponse from VIF for each SOP'-UFP port for below params
                Status? Responds_To_Discov_SOP_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP);
                Status? Responds_To_Discov_SOP_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP);
                Status? Attempts_Discov_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Attempts_Discov_SOP);


                // Passed as the second argument to FindAMSForCheckID. The out start and end
                // indices it returns are not used below.
                int iSvidAmsDesired = 1;
                int iStAMS = 0;
                int iSpAMS = 0;
                // FindAMSForCheckID receives the SVID check itself, together with the iteration
                // details for this mode.
                AtomicMessageSequence objDiscoverSVIDAMs = this.m_ObjPD2Helper.FindAMSForCheckID(PD3_s2_SVIDCheck, iSvidAmsDesired, objCurentIterationDetail, out iStAMS, out iSpAMS, AMSName.Discover_SVID_Interruption);
                if (objDiscoverSVIDAMs != null)
                {

                    // Provisional Pass; the response branches below replace it with a final result
                    // and a description.
                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                    // The search starts at the interruption AMS's index, so only a Discover_SVID
                    // sequence at or after it can match, up to this iteration's end index.
                    GetDesiredAMS_Param objGetAmsParam = new GetDesiredAMS_Param(objDiscoverSVIDAMs.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.Discover_SVID, SOP_TYPE.SOP, false);
                    objDiscoverSVIDAMs = this.m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, AMSStatus.COMPLETE, true, true);
                    if (objDiscoverSVIDAMs != null)
                    {

                        PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);

                        //Now lets check for the DIS-SVID with either ACK/NAK
                        int iMsgIndex1;
                        PDMessage ampObjPdMsg;

                        // Same rule as the software path: a second element gives the index of the
                        // matched message in port A's total list, and a single element falls to
                        // the revision and VIF branch.
                        if (objDiscoverSVIDAMs.ExpAMS.AmsElement.Count > 1)
                        {
                            //follow the below convention as the AMS Seq. will have multiple elements to check for answers
                            //loosely seperated DIS-SVID message
                            iMsgIndex1 = objDiscoverSVIDAMs.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;//AMS returned DIS-SVID valid message sucessfully
                            ampObjPdMsg = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex1];

                            //Check whether we received Not_Supported response for Dis-SVID
                            if (ampObjPdMsg.msgType == MsgType.VDM)
                            {
                                // All three VIF fields must be PASS; a null value counts as not
                                // PASS.
                                if (Responds_To_Discov_SOP_UFP == Status.PASS
                                    && Responds_To_Discov_SOP_DFP == Status.PASS
                                    && Attempts_Discov_SOP == Status.PASS)
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT sent Not_Supported to the Tester initiated Discover SVID message", -1, false);
                                }
                                else
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT sent Not_Supported for " + objDiscoverSVIDAMs.m_AMSName.DeclaredName()
                                        + " but in VIF Responds_To_Discov_SOP_UFP : "
                                        + Responds_To_Discov_SOP_UFP?.DeclaredName()
                                        + ",Attempts_Discov_SOP :"
                                        + Attempts_Discov_SOP?.DeclaredName()
                                        + " and Responds_To_Discov_SOP_DFP :"
                                        + Responds_To_Discov_SOP_DFP?.DeclaredName(),
                                        -1,
                                        false);
                                }
                            }
                            else
                            {
                                // When the message type is not VDM, only its VDM command decides
                                // the result.
                                if (ampObjPdMsg.vdmCmd == SelvaDex.VDM_CMD.NOT_SUPPORTED)
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT respond with Discover SVID Responder", -1, false);
                                }
                                else
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT not respond with Discover SVID Responder", -1, false);
                                }
                            }
                        }
                        else
                        {
                            // No second message was matched: PD2 is graded from the VIF, and every
                            // other revision fails.
                            if (rev == PD_Spec_Revision.PD2)
                            {
                                //Check for VIF settings,for what is within standard
                                if (Responds_To_Discov_SOP_UFP == Status.PASS
                                    && Responds_To_Discov_SOP_DFP == Status.PASS
                                    && Attempts_Discov_SOP == Status.PASS)
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Pass);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT ignored the Tester initiated Discover SVID message", -1, false);
                                }
                                else
                                {
                                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                    PD3_s2_SVIDCheck.UpdateTestDesc("DUT ignored the response message for " + objDiscoverSVIDAMs.m_AMSName.DeclaredName()
                                        + " but in VIF Responds_To_Discov_SOP_UFP : "
                                        + Responds_To_Discov_SOP_UFP?.DeclaredName()
                                        + ",Attempts_Discov_SOP :"
                                        + Attempts_Discov_SOP?.DeclaredName()
                                        + " and Responds_To_Discov_SOP_DFP :"
                                        + Responds_To_Discov_SOP_DFP?.DeclaredName(),
                                        -1,
                                        false);
                                }
                            }
                            else
                            {
                                // In PD3, Spec says DUT has to response with NOT_SUPPORTED always for the INIT message from tester initiator
                                PD3_s2_SVIDCheck.UpdateTestResult(TestResult.Fail);
                                PD3_s2_SVIDCheck.UpdateTestDesc("DUT ignored the Tester initiated Discover SVID message in PD3 Mode", -1, false);
                            }
                        }
                    }
                    else
                    {
                        // Fallback widens the search to the whole iteration range and sets the
                        // fifth GetDesiredAMS argument to false.
                        objGetAmsParam = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Discover_SVID, SOP_TYPE.SOP, false);

                        objDiscoverSVIDAMs = this.m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, AMSStatus.COMPLETE, false, true);
                        if (objDiscoverSVIDAMs != null)
                        {
                            // The sequence from the wider search is handed to UpdateInComplete_Seq
                            // together with the SVID check.
                            this.m_ObjPD2Helper.UpdateInComplete_Seq(PD3_s2_SVIDCheck, objDiscoverSVIDAMs);
                        }
                        else
                        {
                            PD3_s2_SVIDCheck.UpdateTestDesc("Check the  Discover_SVID AMS and rerun the test case", -1, false);
                            PD3_s2_SVIDCheck.UpdateTestResult(TestResult.NotRun);
                        }
                    }
                }
                else
                {
                    // Reached when no interruption AMS was found; the SVID check is marked NotRun
                    // and no other check is touched.
                    PD3_s2_SVIDCheck.UpdateTestDesc("Check the  Discover_Identity AMS and rerun the test case", -1, false);
                    PD3_s2_SVIDCheck.UpdateTestResult(TestResult.NotRun);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the SVID check keeps whatever result was set before
                // the failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
