/*
 * Runs a USB PD Fast Role Swap test that checks the exchange around PS_RDY when no GoodCRC is sent
 * for it, and then looks for a USB Type-C error recovery, grading the capture once per supported
 * PD mode. PreConfigure reads VIF elements to decide whether the test can run and stores the
 * power-interruption setting in PowIntrAvail, which Configure and Validate pass on to the FR swap
 * helper calls. Configure either takes the firmware-implemented route or builds, in
 * ConstructAfterPDCMessageGroup, a message group that is played after the PD contract. Validate
 * finds, per mode, the FR swap AMS or a fallback marker in the stream, and fills three result
 * nodes: swap signal with VBUS, PS_RDY timing, and error recovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using NorveVo.AMS_validation;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// PowIntrAvail, fRSReqdCurr and testCondIter are written in PreConfigure and Configure and
    /// read later in ConstructAfterPDCMessageGroup and Validate, so the methods rely on being
    /// called in that order.
    /// </summary>
    class TEST_PD_FRS_SRC3_4_GoodCRC_Not_Sent_In_Response_To_PS_RDY : USBPD_2_TestCase
    {
        /// <summary>
        /// Power-interruption setting from VIF element 103. It keeps the constructor's
        /// No_Interruption_possible unless PreConfigure reads it for a PD manager product with Full
        /// source status. It selects the branch in Configure and is passed to the AC and DC test
        /// condition helpers.
        /// </summary>
        private PowerInterruptionAvailable? PowIntrAvail;
        public override  SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// FR swap required-current value filled by IsFRSwapSupportedAsInitialSource in
        /// ConstructAfterPDCMessageGroup and passed through .Value to every sink PDO profile; if it
        /// is still null there, .Value throws and the catch ends the group build early.
        /// </summary>
        private SelvaDex.FRSwap? fRSReqdCurr = default(SelvaDex.FRSwap?);
        /// <summary>
        /// Set to 1 only on the non-firmware path without a scheduled or unscheduled interruption;
        /// ConstructAfterPDCMessageGroup then drives the external power connector true first
        /// instead of false.
        /// </summary>
        private int testCondIter = 0;
        /// <summary>
        /// Holds the return value of ExecuteFRSwap_DC_TestCondition, set in Validate on the
        /// firmware path.
        /// </summary>
        private bool isDCExecuted = false;


        /// <summary>
        /// Fixes the test to PD Rev3 and marks it firmware-implemented when its enum is in the
        /// helper's FwImpTestCases list. PowIntrAvail is preset to No_Interruption_possible, so
        /// PreConfigure rejects the run unless the VIF supplies another value.
        /// </summary>
        public TEST_PD_FRS_SRC3_4_GoodCRC_Not_Sent_In_Response_To_PS_RDY(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PDRev3;
            this.IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
            this.PowIntrAvail = PowerInterruptionAvailable.No_Interruption_possible;
        }
        public override bool PreConfigure()
        {
            // Stays false on every branch except the one that reaches base.PreConfigure, including
            // when an exception is caught and logged.
            bool retVal = false;
            // This local is separate from the fRSReqdCurr field; the field is filled later in
            // ConstructAfterPDCMessageGroup.
            SelvaDex.FRSwap? fRSReqdCurr = default(SelvaDex.FRSwap?);
            try
            {
                // Only DUT types None, Sink or DRP on port 1 run the checks; any other type is
                // reported as not applicable.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.None || ModuleHelper.DUTType_P1 == USBPDDeviceType.Sink || ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP)
                {
                    //Check the VIF Elements to execute the test.
                    //1) VIF element 50 and 103                 
                    fRSReqdCurr = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DefVal_F_50_CHKOVERLOADCURR_50_DECODEDVAL);
                    // A missing product type defaults to Reserved and a missing source status to
                    // NA, so either absence fails the PD manager test below and leaves
                    // PowIntrAvail at its preset.
                    SelvaDex.VIF_Product_Type? productType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.DefVal_N_12_SOURCERTYPE_12_DECODEDVAL) ?? VIF_Product_Type.Reserved;
                    Status sourceStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DefVal_F_45_SOURCERTYPE1_45_DECODEDVAL) ?? Status.NA;

                    if (productType == VIF_Product_Type.PDManager
                        && sourceStatus == Status.Full)
                    {
                        // Element 103 is read only for a PD manager product with Full source
                        // status; when the element is absent the value becomes Not_Available,
                        // which is then rejected.
                        PowIntrAvail = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DefVal_F_103_CHKOVERLOADCURR_103_DECODEDVAL) ?? PowerInterruptionAvailable.Not_Available;
                    }

                    // Unless the read above produced another value, PowIntrAvail still holds
                    // No_Interruption_possible, so this branch marks the result INCOMPLETE; a null
                    // element 50 does the same.
                    if (fRSReqdCurr == null || PowIntrAvail == PowerInterruptionAvailable.Not_Available || PowIntrAvail == PowerInterruptionAvailable.No_Interruption_possible)
                    {
                        //vif elements are not available
                        ObjTestResults.UpdateTestResult(TestResult.INCOMPLETE_TR);
                        ObjTestResults.UpdateTestDesc(String.Format("VIF fields {0} or {1} is not available",
                                                  USB_PD_Module_C2_Enums.DefVal_F_50_CHKOVERLOADCURR_50_DECODEDVAL.DeclaredName(),
                                                   USB_PD_Module_C2_Enums.DefVal_F_103_CHKOVERLOADCURR_103_DECODEDVAL.DeclaredName()));
                    }
                    else if (fRSReqdCurr == SelvaDex.FRSwap.NA_Not_supported
                        || PowIntrAvail == PowerInterruptionAvailable.No_Interruption_possible)
                    {
                        //vif details are available, however not accepted by test team
                        ObjTestResults.UpdateTestResult(TestResult.INCOMPLETE_TR);
                        // Reached when element 50 decodes to NA_Not_supported; the description
                        // joins two formatted parts naming elements 50 and 103.
                        ObjTestResults.UpdateTestDesc(String.Format("VIF fields {0} is set to 00b or ",
                                                 USB_PD_Module_C2_Enums.DefVal_F_50_CHKOVERLOADCURR_50_DECODEDVAL.DeclaredName())
                                                 + String.Format("{0} is set to No_Interruption_Possible", USB_PD_Module_C2_Enums.DefVal_F_103_CHKOVERLOADCURR_103_DECODEDVAL.DeclaredName()));
                    }
                    else
                    {
                        // Only this branch returns the base result; the sub-sampling ratio is then
                        // set whatever base.PreConfigure returned.
                        retVal = base.PreConfigure();
                        m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50, false);
                    }
                }
                else
                {
                    // Other DUT types get a not-applicable result while retVal stays false.
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestResults);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }


        /// <summary>
        /// Chooses between the firmware-implemented setup and a locally built after-contract
        /// message group; returns true only when base.Configure is reached and returns true.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // Without the FR swap board no setup runs and the result is INCOMPLETE.
                if (ModuleHelper.IsPDMFrSwapBoardConnected)
                {
                    if (IsFWImple)
                    {
                        // Firmware path: the helper runs the AC test condition for the stored
                        // interruption setting, and base.Configure is called only when that
                        // returns true.
                        if (m_ObjPD2Helper.ExecuteFRSwap_AC_TestCondition(PowIntrAvail))
                        {
                            //this takes to fw configure
                            retVal = base.Configure();


                        }
                        else
                        {
                            // Inconclusive rather than INCOMPLETE, so the CC/CP skip after the try
                            // does not apply to this outcome.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Inconclusive_TR);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");
                        }
                    }
                    else
                    {
                        // Non-firmware path with a scheduled or unscheduled interruption: the
                        // group is built with testCondIter still 0, and the tester-field
                        // validation is set from a TesterFields_Validation built with (0, 0, 0)
                        // before base.Configure.
                        if (PowIntrAvail == PowerInterruptionAvailable.Has_a_scheduled_Power_interruption
                            || PowIntrAvail == PowerInterruptionAvailable.Has_an_unscheduled_Power_interruption)
                        {
                            ConstructAfterPDCMessageGroup();

                            TesterFields_Validation task = new TesterFields_Validation(0, 0, 0);
                            m_ObjPD2Helper.UpdateTesterField_BU_Validation(task);

                            //this takes to fw configure
                            retVal = base.Configure();
                        }
                        else
                        {
                            // Any other interruption value sets testCondIter to 1 before the
                            // build, which reverses the connector sequence in
                            // ConstructAfterPDCMessageGroup; MessageGroup_AfterPDC is first set to
                            // an empty group, and the build then installs its own group.
                            testCondIter = 1;
                            m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                            ConstructAfterPDCMessageGroup();

                            //this takes to fw configure
                            retVal = base.Configure();

                        }

                    }
                }
                else
                {
                    // This INCOMPLETE result makes the check after the try call
                    // SkipCc_CpValidation.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE_TR);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Checked after the try, so it also runs after a caught exception and reacts to any
            // INCOMPLETE already on this result object.
            if (ObjTestCaseDetails.TestResultObject.TestResult == TestResult.INCOMPLETE_TR)
            {
                m_ObjPD2Helper.SkipCc_CpValidation();
            }

            return retVal;
        }

        /// <summary>
        /// Builds a root node with one child, testStepVal, under which
        /// ValidationChanges_FirmwareConfig adds one node per mode.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult SelectedTestCond = new TestCaseHelper.PDTestResult("PD3 Mode", ""); //Do not update result for this node
            TestCaseHelper.PDTestResult testStepVal = new TestCaseHelper.PDTestResult();

            try
            {

                // On the firmware path the DC test condition and the step metadata are set up
                // before base.Validate reads the capture.
                if (IsFWImple)
                {
                    isDCExecuted = m_ObjPD2Helper.ExecuteFRSwap_DC_TestCondition(PowIntrAvail);
                    PreVal();
                }

                base.Validate();

                // When the CC/CP assertion check reports on the root node, that node is returned
                // at once and testStepVal is never attached.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(SelectedTestCond))
                {
                    return SelectedTestCond;
                }

                // Mode checks run only on the firmware path; otherwise testStepVal is attached
                // empty.
                if (IsFWImple)
                {
                    //Validate Result from AMS
                    ValidationChanges_FirmwareConfig(ref testStepVal);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Also reached after a caught exception, so testStepVal is attached with whatever it
            // holds at that point.
            SelectedTestCond.AddTest(testStepVal);

            return SelectedTestCond;
        }
        public void PreVal()
        {
            try
            {
                // Maps each supported PD mode key to step ID "2" in the test step metadata; an
                // exception is logged and ends the loop at the entry that threw.
                foreach (KeyValuePair<Int32, PDModeDetails> obj in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(obj.Key, new PDMStepID("2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the three checks (swap signal, PS_RDY timing, error recovery) for each supported PD
        /// mode. The node for each mode is added to the node passed in the ref argument.
        /// </summary>
        private TestCaseHelper.PDTestResult ValidationChanges_FirmwareConfig(ref TestCaseHelper.PDTestResult SelectedTestCond)
        {
            // Keeps the caller's node, because SelectedTestCond is reused for each mode node in
            // the loop; it is set back to this node before returning, so the ref argument ends up
            // unchanged even after an exception.
            TestCaseHelper.PDTestResult allModes = SelectedTestCond;
            try
            {
                //Get the list of AMS
                m_ObjConfHelp.MaxPktWaitTimeOut = 500;
                // The AMS list, the mode list and the full message list are read once for port A;
                // each mode then works on the slices between its own start and stop indices.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Turning the dictionary into a list lets the loop address modes by position, the
                // same index given to GetAMSStSpInd and GetAssertionPacketStSpInd.
                List<KeyValuePair<int, PDModeDetails>> amsSp = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> MsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int amsStInd = 0, amsSpInd = 0, amsStInd1 = 0, amsSpInd1 = 0;

                SelvaDex.PD_Spec_Revision PDSpec = SelvaDex.PD_Spec_Revision.Rev3_0;

                for (int mode = 0; mode < amsSp.Count; mode++)
                {
                    // All four indices are reset for each mode before they are filled through out
                    // parameters.
                    amsStInd = -1;
                    PDSpec = amsSp[mode].Value.rev;

                    amsSpInd = -1;
                    amsStInd1 = -1;
                    amsSpInd1 = -1;
                    //get the start and end of group index of PS_RDY message 
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(mode, out amsStInd, out amsSpInd, amsList, false);
                    // This pair bounds the assertion packets in the total message list, while the
                    // first pair bounds the AMS list; CurrentIterationDetails bundles both slices
                    // for the mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(mode, out amsStInd1, out amsSpInd1, MsgLst, false);

                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(MsgLst, amsStInd1, amsSpInd1, amsList, amsStInd, amsSpInd);

                    // Per-mode message slice used by the searches on this mode's paths.
                    List<PDMessage> msgList = objCurentIterationDetail.msgList;

                    // A new node is created for each mode and, with its checks, added to the
                    // caller's testStepVal node.
                    SelectedTestCond = new TestCaseHelper.PDTestResult(amsSp[mode].Value.TestConditionName, "");
                    // The nodes tagged #1 to #3 carry the verdicts; when an early step fails, the
                    // three usually get the same text and verdict.
                    TestCaseHelper.PDTestResult FRSwapCheck = new TestCaseHelper.PDTestResult("Check for FR Swap message sent by the tester and VBUS electrical steps", "TEST.PD.FRS.SRC3.4#1");
                    TestCaseHelper.PDTestResult PS_RDYcheck = new TestCaseHelper.PDTestResult("Check to verify the time delay in which PD_RDY is recieved", "TEST.PD.FRS.SRC3.4#2");
                    TestCaseHelper.PDTestResult Error_Recovery_check = new TestCaseHelper.PDTestResult("Check to verify if USB Type-C Error Recovery is detected within 15ms", "TEST.PD.FRS.SRC3.4#3");

                    // checkID 1 selects the AMS looked up here and is also the msgID of the
                    // Interrupt_Postmark marker used when no AMS is found.
                    int checkID = 1;
                    int startInd = 0, endInd = 0;

                    //Firstcheck whether the tester has performed the power disconnection
                    AtomicMessageSequence FRSwapAms = m_ObjPD2Helper.FindAMSForCheckID(SelectedTestCond, checkID, objCurentIterationDetail, out startInd, out endInd, AMSName.AMS);

                    // AMS path: the FR swap AMS is added to the helper's IgnoreList as a tester FR
                    // swap SIO write VDM at its AMS index; the list lives on the helper, so one
                    // entry is added for each mode that takes this path.
                    if (FRSwapAms != null)
                    {
                        //ADD TO IGNORE LIST
                        ComValIgnMod IgnoreMod = new ComValIgnMod(FRSwapAms.AmsIndex
                                                                , true, CommonValTypeEn.AMS_GlobalIndex, false
                                                                , null, false
                                                                , AMSName.AMS, MsgType.VDM_DHR, VDM_CMD.TESTER_FRSWAP_SIO_WRITE);
                        //Adding to IgnoreList 
                        m_ObjPD2Helper.IgnoreList.Add(IgnoreMod);

                        // Both searches take the last match at or before the AMS start: the
                        // tester's source-enable packet, and the FR swap DC packet that is not a
                        // tester message.
                        PDMessage FRSwapPkt = msgList.FindLast(x => x.msgTypeSec == MsgTypeSec.PRsourceEnable_Msg &&
                                                                                                    x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && x.IsTesterMsg);
                        PDMessage FRSwap_DC_Pkt = msgList.FindLast(x => x.msgTypeSec == MsgTypeSec.SinkFrSwap_DC &&
                                                                                                       x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && x.IsTesterMsg == false);
                        if (FRSwapPkt != null)
                        {
                            if (FRSwap_DC_Pkt != null)
                            {
                                // dStartTime is in seconds, as the ×1000 conversions elsewhere
                                // show, so the two packets must start less than 60 s apart; for
                                // example 12.3 s and 40.0 s give 27.7, a pass, and the sub-steps
                                // run.
                                if ((Math.Abs(FRSwap_DC_Pkt.dStartTime - FRSwapPkt.dStartTime)) < 60)
                                {
                                    FRSwapCheck.UpdateTestDesc(String.Format("FR Swap Signal recieved within 60seconds {0} {1}", UsbPDHelper.PacketDesc, FRSwap_DC_Pkt.ActualGlobalIndex));
                                    FRSwapCheck.UpdateTestResult(TestResult.PASS_TR);
                                    // The PD sub-steps fill #2 and #3 and overwrite #1's verdict;
                                    // the VBUS step then only adds descriptions to #1. The DC
                                    // packet is passed as the FR swap signal and the source-enable
                                    // packet as the disconnection message.
                                    ValidatePdSubStepsNew(FRSwapCheck, PS_RDYcheck, Error_Recovery_check, FRSwapAms, objCurentIterationDetail);
                                    ValidateVbusSubSteps(FRSwapCheck, FRSwap_DC_Pkt, FRSwapPkt);
                                }
                                else
                                {
                                    FRSwapCheck.UpdateTestDesc("Fast Swap Signal is not detected in 60seconds. Terminating test.");
                                    FRSwapCheck.UpdateTestResult(TestResult.FAIL_TR);
                                    PS_RDYcheck.UpdateTestDesc("Fast Swap Signal is not detected in 60seconds. Terminating test.");
                                    PS_RDYcheck.UpdateTestResult(TestResult.FAIL_TR);

                                    Error_Recovery_check.UpdateTestDesc("Fast Swap Signal is not detected in 60seconds. Terminating test.");
                                    Error_Recovery_check.UpdateTestResult(TestResult.FAIL_TR);

                                }

                            }
                            else
                            {
                                // No DC packet before the AMS start fails all three checks.
                                FRSwapCheck.UpdateTestDesc("FR Swap signal is not recieved.");
                                FRSwapCheck.UpdateTestResult(TestResult.FAIL_TR);
                                PS_RDYcheck.UpdateTestDesc("FR Swap signal is not recieved.");
                                PS_RDYcheck.UpdateTestResult(TestResult.FAIL_TR);
                                Error_Recovery_check.UpdateTestDesc("FR Swap signal is not recieved.");
                                Error_Recovery_check.UpdateTestResult(TestResult.FAIL_TR);
                            }
                        }
                        else
                        {
                            // No tester source-enable packet before the AMS start means the power
                            // switch was not operated, and all three checks fail.
                            FRSwapCheck.UpdateTestDesc("Tester does not operate the appropriate power disconnection switch.");
                            FRSwapCheck.UpdateTestResult(TestResult.FAIL_TR);
                            PS_RDYcheck.UpdateTestDesc("Tester does not operate the appropriate power disconnection switch.");
                            PS_RDYcheck.UpdateTestResult(TestResult.FAIL_TR);
                            Error_Recovery_check.UpdateTestDesc("Tester does not operate the appropriate power disconnection switch.");
                            Error_Recovery_check.UpdateTestResult(TestResult.FAIL_TR);
                        }

                    }
                    else
                    {
                        // Fallback when no AMS matched: find the Interrupt_Postmark data message
                        // whose msgID equals checkID and base the FR swap searches on its global
                        // index.
                        PDMessage msg1 = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.Data_Msg && (int)x.msgTypeSec == (int)MessagesTypeSec.Interrupt_Postmark && x.msgID == checkID);
                        if (msg1 != null)
                        {
                            //Validation goes here for FR_swap - not sent
                            PDMessage tesFrswapMsg = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(objCurentIterationDetail.msgList, true, true, msg1.ActualGlobalIndex);
                            if (tesFrswapMsg != null)
                            {
                                // The two GetFRswap_timingMessage calls differ only in their
                                // flags, true/true and false/false, and both start from the
                                // marker's index; their start times are compared as on the AMS
                                // path.
                                PDMessage FRswap_DC_Pkt = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(objCurentIterationDetail.msgList, false, false, msg1.ActualGlobalIndex);

                                if (FRswap_DC_Pkt != null)
                                {
                                    if ((Math.Abs(FRswap_DC_Pkt.dStartTime - tesFrswapMsg.dStartTime)) < 60)
                                    {
                                        FRSwapCheck.UpdateTestDesc(String.Format("FR Swap Signal recieved within 60seconds {0} {1}", UsbPDHelper.PacketDesc, FRswap_DC_Pkt.ActualGlobalIndex));
                                        FRSwapCheck.UpdateTestResult(TestResult.PASS_TR);
                                        //Final state validation  
                                        ValidateMsgSeq objFinal = new ValidateMsgSeq(MsgType.FR_Swap, true, 0, SOP_TYPE.SOP0, FRswap_DC_Pkt.ActualGlobalIndex, MsgTypeSec.SinkFrSwap_State2);
                                        //As per R2.0 constraint: Sink shall accept FR_Swap shall immediatley send PS_Rdy. Hence next message after FR_Swap
                                        PDMessage FinMsgDes = m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, objFinal, objFinal.iPktIndex);

                                        if (FinMsgDes != null && FinMsgDes.msgType == MsgType.FR_Swap)
                                        {
                                        }
                                        else
                                        {
                                            string AssertDesc = String.Format("Tester failed to initiate {0} PD message", MsgType.FR_Swap.DeclaredName());
                                            FRSwapCheck.UpdateTestDesc(AssertDesc);
                                            FRSwapCheck.UpdateTestResult(TestResult.WARNING_TR);
                                            PS_RDYcheck.UpdateTestDesc(AssertDesc);
                                            PS_RDYcheck.UpdateTestResult(TestResult.WARNING_TR);
                                            Error_Recovery_check.UpdateTestDesc(AssertDesc);
                                            Error_Recovery_check.UpdateTestResult(TestResult.WARNING_TR);
                                        }
                                    }
                                    else
                                    {
                                        // A gap of 60 s or more is a WARNING on this path, where
                                        // the AMS path gives FAIL.
                                        string AssertDesc = "FR Swap signal is not recieved within 60seconds.";
                                        FRSwapCheck.UpdateTestDesc(AssertDesc);
                                        FRSwapCheck.UpdateTestResult(TestResult.WARNING_TR);
                                        PS_RDYcheck.UpdateTestDesc(AssertDesc);
                                        PS_RDYcheck.UpdateTestResult(TestResult.WARNING_TR);
                                        Error_Recovery_check.UpdateTestDesc(AssertDesc);
                                        Error_Recovery_check.UpdateTestResult(TestResult.WARNING_TR);
                                    }
                                }
                                else
                                {
                                    // A missing DC packet fails all three checks on both paths.
                                    string AssertDesc = "FR Swap signal is not recieved";
                                    FRSwapCheck.UpdateTestDesc(AssertDesc);
                                    FRSwapCheck.UpdateTestResult(TestResult.FAIL_TR);
                                    PS_RDYcheck.UpdateTestDesc(AssertDesc);
                                    PS_RDYcheck.UpdateTestResult(TestResult.FAIL_TR);
                                    Error_Recovery_check.UpdateTestDesc(AssertDesc);
                                    Error_Recovery_check.UpdateTestResult(TestResult.FAIL_TR);
                                }
                            }
                            else
                            {
                                // No tester timing message after the marker gives WARNING on all
                                // three checks.
                                string AssertDesc = "Tester does not operate power disconnection.";
                                FRSwapCheck.UpdateTestDesc(AssertDesc);
                                FRSwapCheck.UpdateTestResult(TestResult.WARNING_TR);
                                PS_RDYcheck.UpdateTestDesc(AssertDesc);
                                PS_RDYcheck.UpdateTestResult(TestResult.WARNING_TR);
                                Error_Recovery_check.UpdateTestDesc(AssertDesc);
                                Error_Recovery_check.UpdateTestResult(TestResult.WARNING_TR);
                            }
                        }
                        else
                        {
                            // No marker at all gives WARNING and leaves the decision to a manual
                            // look at the trace.
                            string AssertDesc = "Tester failed to disconnect the power. Kindly check trace and confirm the failure";
                            FRSwapCheck.UpdateTestDesc(AssertDesc);
                            FRSwapCheck.UpdateTestResult(TestResult.WARNING_TR);
                            PS_RDYcheck.UpdateTestDesc(AssertDesc);
                            PS_RDYcheck.UpdateTestResult(TestResult.WARNING_TR);
                            Error_Recovery_check.UpdateTestDesc(AssertDesc);
                            Error_Recovery_check.UpdateTestResult(TestResult.WARNING_TR);
                        }
                    }

                    // The three checks go under the mode node in order #1, #2, #3, and the mode
                    // node goes under the caller's node, once per mode.
                    SelectedTestCond.AddTest(FRSwapCheck);
                    SelectedTestCond.AddTest(PS_RDYcheck);
                    SelectedTestCond.AddTest(Error_Recovery_check);
                    allModes.AddTest(SelectedTestCond);

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            SelectedTestCond = allModes;
            return SelectedTestCond;
        }
        /// <summary>
        /// Reads the FR swap AMS by position: element 0 is the FR_Swap, element 1 the Accept and
        /// element 2 the PS_RDY. Each holds an index into the streamer's total message list, and
        /// GoodCRCInd holds the index of its GoodCRC or -1 when none was captured.
        /// </summary>
        private void ValidatePdSubStepsNew(TestCaseHelper.PDTestResult asrt1, TestCaseHelper.PDTestResult asrt2, TestCaseHelper.PDTestResult asrt3, NorveVo.AMS_validation.AtomicMessageSequence FrsAms, CurrentIterationDetails objCurentIterationDetail)
        {
            List<PDMessage> MsgLst = objCurentIterationDetail.msgList;
            // Mode stop index, the upper bound of the error recovery search.
            int iSpTestInd = objCurentIterationDetail.iSpMsgList;

            //Tester initiates PD FR swap
            int FrsPktIndex = FrsAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
            // Packets are fetched from the total list by their obtained index, not from the
            // per-mode slice.
            PDMessage FrsPkt = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(FrsPktIndex);

            if (FrsPkt == null)
            {
                asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt1.UpdateTestResult(TestResult.WARNING_TR);
                asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt2.UpdateTestResult(TestResult.WARNING_TR);
                asrt3.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt3.UpdateTestResult(TestResult.WARNING_TR);
            }
            else
            {
                asrt1.UpdateTestDesc(String.Format("Tester initiates a FR_Swap message {0} {1}.", UsbPDHelper.PacketDesc, FrsPkt.ActualGlobalIndex));
                asrt1.UpdateTestResult(TestResult.PASS_TR);

                //Tester shall reply with Accept message
                if (FrsAms.ExpAMS.AmsElement.Count >= 2)
                {
                    // Reached with at least two elements; a null second element, like too few
                    // elements, fails #2 and #3 as a missing Accept.
                    if (FrsAms.ExpAMS.AmsElement[1] != null)
                    {
                        // A -1 on the Accept element means no GoodCRC was captured for it; that
                        // gives WARNING, since PS_RDY timing is measured from that GoodCRC.
                        if (FrsAms.ExpAMS.AmsElement[1].GoodCRCInd != -1)
                        {
                            //Tester replies with a GoodCRC message for Accept message.
                            //PS_RDY recieved from the tester confirms tester sent GoodCRC.                            
                            //Tester send a PS_RDY message to the DUT 
                            if (FrsAms.ExpAMS.AmsElement.Count >= 3)
                            {
                                // PS_RDY is element 2; the Accept's GoodCRC, fetched next, marks
                                // the start of the timing window.
                                int PsRdyPktIndex = FrsAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                PDMessage PsPkt = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(PsRdyPktIndex);

                                int GoodCKIndex = FrsAms.ExpAMS.AmsElement[1].GoodCRCInd;
                                PDMessage GoodCRCPkt = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(GoodCKIndex);
                                //Validate PS_RDY , the steps were validated in AMS


                                if (PsPkt != null)
                                {
                                    // Times are in seconds: PS_RDY start minus the stop of the
                                    // Accept's GoodCRC is compared with 0.75 s and shown as 750
                                    // ms; for example 0.5123 s prints as 512.3 ms and passes, 0.8
                                    // s fails.
                                    double dTimeStap = Math.Abs(PsPkt.dStartTime - GoodCRCPkt.dStopTime);

                                    if (dTimeStap <= 0.75)
                                    {
                                        asrt2.UpdateTestDesc(String.Format("PS_RDY message is recieved within the expected time {0:#0.###}ms, obtained time:{1:#0.###}ms",
                                            750.0, dTimeStap * 1000));
                                        asrt2.UpdateTestResult(TestResult.PASS_TR);
                                    }
                                    else
                                    {
                                        asrt2.UpdateTestDesc(String.Format("PS_RDY message is not recieved within the expected time {0:#0.###}ms , obtained time:{1:#0.###}ms",
                                            750.0, dTimeStap * 1000));
                                        asrt2.UpdateTestResult(TestResult.FAIL_TR);
                                    }
                                    //Validate Error Recovery message
                                    if (FrsAms.ExpAMS.AmsElement[2].GoodCRCInd == -1)
                                    {
                                        //Tester doest send a GoodCRC message to the PS_RDY message
                                        asrt3.UpdateTestDesc("[PASS]Tester does not reply with a GoodCRC message to the PS_RDY message");
                                        // #3 is marked PASS for the missing GoodCRC first, then
                                        // overwritten by the error recovery result below.
                                        asrt3.UpdateTestResult(TestResult.PASS_TR);

                                        // Takes the first InvalidSpec2 message flagged IsTesterMsg
                                        // between the AMS stop index and the mode stop index, both
                                        // inclusive, as the error recovery.
                                        PDMessage Error_Recover = MsgLst.Find(x => x.msgTypeSec == MsgTypeSec.InvalidSpec2
                                                          && x.ActualGlobalIndex >= FrsAms.GlobalSpIndex && x.ActualGlobalIndex <= iSpTestInd && x.IsTesterMsg);

                                        if (Error_Recover != null)
                                        {
                                            // The gap is converted to ms before the compare:
                                            // PS_RDY stop at 2.100 s and recovery at 2.109 s give
                                            // 9 ms, under 15, a pass; 20 ms fails.
                                            dTimeStap = Math.Abs((Error_Recover.dStartTime - PsPkt.dStopTime) * 1000);

                                            if (dTimeStap < 15)
                                            {
                                                asrt3.UpdateTestDesc(String.Format("USB Type-C Error Recovery message is detected within 15ms , obtained time {0:#0.###}ms", dTimeStap));
                                                asrt3.UpdateTestResult(TestResult.PASS_TR);
                                            }
                                            else
                                            {
                                                asrt3.UpdateTestDesc(String.Format("USB Type-C Error Recovery message is not detected within 15ms , obtained time {0:#0.###}ms", dTimeStap));
                                                asrt3.UpdateTestResult(TestResult.FAIL_TR);
                                            }
                                        }
                                        else
                                        {
                                            asrt3.UpdateTestDesc(String.Format("UUT does not send FR Swap Error Recovery:Rp Asserted message"));
                                            asrt3.UpdateTestResult(TestResult.FAIL_TR);
                                        }

                                    }
                                    else
                                    {
                                        //Tester replies with a GoodCRC message to the PS_RDY message
                                        asrt3.UpdateTestDesc("Tester replies with a GoodCRC message to the PS_RDY message");
                                        // A captured GoodCRC for PS_RDY leaves the PS_RDY timing
                                        // verdict as set and makes #3 a WARNING without looking
                                        // for error recovery.
                                        asrt3.UpdateTestResult(TestResult.WARNING_TR);
                                    }
                                }
                                else
                                {
                                    asrt2.UpdateTestDesc("PS_RDY message is not recieved.");
                                    asrt2.UpdateTestResult(TestResult.FAIL_TR);
                                    asrt3.UpdateTestDesc("PS_RDY message is not recieved.");
                                    asrt3.UpdateTestResult(TestResult.FAIL_TR);
                                }

                            }
                            else
                            {
                                // Fewer than three AMS elements is reported as PS_RDY not
                                // received.
                                asrt2.UpdateTestDesc("PS_RDY message is not recieved.");
                                asrt2.UpdateTestResult(TestResult.FAIL_TR);
                                asrt3.UpdateTestDesc("PS_RDY message is not recieved.");
                                asrt3.UpdateTestResult(TestResult.FAIL_TR);
                            }
                        }
                        else
                        {

                            asrt2.UpdateTestDesc("Tester does not reply with a GoodCRC message.");
                            asrt2.UpdateTestResult(TestResult.WARNING_TR);
                            asrt3.UpdateTestDesc("Tester does not reply with a GoodCRC message.");
                            asrt3.UpdateTestResult(TestResult.WARNING_TR);
                        }

                    }
                    else
                    {
                        asrt2.UpdateTestDesc("Accept message not recieved from the UUT.");
                        asrt2.UpdateTestResult(TestResult.FAIL_TR);
                        asrt3.UpdateTestDesc("Accept message not recieved from the UUT.");
                        asrt3.UpdateTestResult(TestResult.FAIL_TR);
                    }


                }
                else
                {
                    // Fewer than two AMS elements is reported as no Accept from the unit.
                    asrt2.UpdateTestDesc(String.Format("{0} message not recieved from the UUT.", MsgType.Accept.DeclaredName()));
                    asrt2.UpdateTestResult(TestResult.FAIL_TR);
                    asrt3.UpdateTestDesc(String.Format("{0} message not recieved from the UUT.", MsgType.Accept.DeclaredName()));
                    asrt3.UpdateTestResult(TestResult.FAIL_TR);
                }

            }
        }

        /// <summary>
        /// Same three checks as ValidatePdSubStepsNew, but elements are found by message type
        /// through GetObtIndex and packets are indexed in the MsgLst passed in. The last error
        /// recovery match in range is used, and a late or missing recovery is a WARNING instead of
        /// a FAIL.
        /// </summary>
        public void ValidatePdSubSteps(TestCaseHelper.PDTestResult asrt1, TestCaseHelper.PDTestResult asrt2, TestCaseHelper.PDTestResult asrt3,
                                NorveVo.AMS_validation.AtomicMessageSequence FrsAms, List<PDMessage> MsgLst, int iSpTestInd)
        {

            int FrsPktIndex;
            //Tester initiates PD FR swap
            FrsPktIndex = FrsAms.ExpAMS.GetObtIndex(MsgType.FR_Swap, out int dOffset, false);
            // ElementAtOrDefault returns null for an index out of range, negative ones included,
            // so a failed lookup lands in the WARNING branch.
            PDMessage FrsPkt = MsgLst.ElementAtOrDefault(FrsPktIndex);

            if (FrsPkt == null)
            {
                asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt1.UpdateTestResult(TestResult.WARNING_TR);
                asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt2.UpdateTestResult(TestResult.WARNING_TR);
                asrt3.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt3.UpdateTestResult(TestResult.WARNING_TR);
            }
            else
            {
                asrt1.UpdateTestDesc(String.Format("Tester initiates a FR_Swap message {0} {1}.", UsbPDHelper.PacketDesc, FrsPkt.ActualGlobalIndex));
                asrt1.UpdateTestResult(TestResult.PASS_TR);

                //Tester shall reply with Accept message
                FrsAms.ExpAMS.GetObtIndex(MsgType.Accept, out int elemOffset, false);
                // elemOffset from GetObtIndex selects the Accept element; its GoodCRCInd indexes
                // MsgLst for the GoodCRC used as the timing start.
                AMSElement accpElem = FrsAms.ExpAMS.AmsElement[elemOffset];
                if (accpElem != null)
                {

                    if (accpElem.GoodCRCInd != -1)
                    {
                        //Tester replies with a GoodCRC message for Accept message.
                        //PS_RDY recieved from the tester confirms tester sent GoodCRC.

                        //Tester send a PS_RDY message to the DUT 
                        FrsAms.ExpAMS.GetObtIndex(MsgType.PS_RDY, out elemOffset, false);
                        // The same out variable is reused for the PS_RDY element's offset.
                        AMSElement psRdyElem = FrsAms.ExpAMS.AmsElement[elemOffset];
                        PDMessage PsPkt = MsgLst.ElementAtOrDefault(psRdyElem.ObtainedPDMsgIndex);
                        PDMessage GoodCRCPkt = MsgLst.ElementAtOrDefault(accpElem.GoodCRCInd);
                        //Validate PS_RDY , the steps were validated in AMS


                        if (PsPkt != null)
                        {
                            // Same 0.75 s window as in ValidatePdSubStepsNew, displayed in ms.
                            double dTimeStap = Math.Abs(PsPkt.dStartTime - GoodCRCPkt.dStopTime);

                            if (dTimeStap <= 0.75)
                            {
                                asrt2.UpdateTestDesc(String.Format("PS_RDY message is recieved within the expected time {0:#0.###}ms, obtained time:{1:#0.###}ms",
                                    750.0, dTimeStap * 1000));
                                asrt2.UpdateTestResult(TestResult.PASS_TR);
                            }
                            else
                            {
                                asrt2.UpdateTestDesc(String.Format("PS_RDY message is not recieved within the expected time {0:#0.###}ms , obtained time:{1:#0.###}ms",
                                    750.0, dTimeStap * 1000));
                                asrt2.UpdateTestResult(TestResult.FAIL_TR);
                            }
                            //Validate Error Recovery message
                            if (psRdyElem.GoodCRCInd == -1)
                            {
                                //Tester doest send a GoodCRC message to the PS_RDY message
                                asrt3.UpdateTestDesc("Tester does not reply with a GoodCRC message to the PS_RDY message");
                                asrt3.UpdateTestResult(TestResult.PASS_TR);

                                // FindLast takes the latest match in range, so with several
                                // recovery events the timing is measured to the last one.
                                PDMessage Error_Recover = MsgLst.FindLast(x => x.msgTypeSec == MsgTypeSec.InvalidSpec2
                                                  && x.ActualGlobalIndex >= FrsAms.GlobalSpIndex && x.ActualGlobalIndex <= iSpTestInd && x.IsTesterMsg);

                                if (Error_Recover != null)
                                {
                                    dTimeStap = Math.Abs((Error_Recover.dStartTime - PsPkt.dStopTime) * 1000);

                                    if (dTimeStap < 15)
                                    {
                                        asrt3.UpdateTestDesc(String.Format("USB Type-C Error Recovery message is detected within 15ms , obtained time {0:#0.###}ms", dTimeStap));
                                        asrt3.UpdateTestResult(TestResult.PASS_TR);
                                    }
                                    else
                                    {
                                        asrt3.UpdateTestDesc(String.Format("USB Type-C Error Recovery message is not detected within 15ms , obtained time {0:#0.###}ms", dTimeStap));
                                        // Missing the 15 ms window gives only a WARNING in this
                                        // method.
                                        asrt3.UpdateTestResult(TestResult.WARNING_TR);
                                    }
                                }
                                else
                                {
                                    asrt3.UpdateTestDesc(String.Format("Tester does not send FR Swap Error Recovery:Rp Asserted message"));
                                    asrt3.UpdateTestResult(TestResult.WARNING_TR);
                                }

                            }
                            else
                            {
                                //Tester replies with a GoodCRC message to the PS_RDY message
                                asrt3.UpdateTestDesc("Tester replies with a GoodCRC message to the PS_RDY message");
                                asrt3.UpdateTestResult(TestResult.WARNING_TR);
                            }
                        }
                        else
                        {
                            asrt2.UpdateTestDesc("PS_RDY message is not recieved.");
                            asrt2.UpdateTestResult(TestResult.FAIL_TR);
                            asrt3.UpdateTestDesc("PS_RDY message is not recieved.");
                            asrt3.UpdateTestResult(TestResult.FAIL_TR);
                        }

                    }
                    else
                    {

                        asrt2.UpdateTestDesc("Tester does not reply with a GoodCRC message.");
                        asrt2.UpdateTestResult(TestResult.WARNING_TR);
                        asrt3.UpdateTestDesc("Tester does not reply with a GoodCRC message.");
                        asrt3.UpdateTestResult(TestResult.WARNING_TR);
                    }

                }
                else
                {
                    asrt2.UpdateTestDesc("Accept message not recieved from the UUT.");
                    asrt2.UpdateTestResult(TestResult.FAIL_TR);
                    asrt3.UpdateTestDesc("Accept message not recieved from the UUT.");
                    asrt3.UpdateTestResult(TestResult.FAIL_TR);
                }
            }
        }

        /// <summary>
        /// Writes descriptions to the node but never sets a verdict; samples come from the
        /// real-time VBUS and current-monitor charts.
        /// </summary>
        public static void ValidateVbusSubSteps(TestCaseHelper.PDTestResult Assert1
                                                , PDMessage FRSWapSignal, PDMessage FRSwapDisconnectionMsg)
        {

            // Finds the clock tick at which VBUS reaches vSafe5V_Min, starting from the
            // disconnection message's stop time with a 0.2 argument, and converts it to a time so
            // the samples below are taken at the drop.
            long tck = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(chartname.VBUS, FRSwapDisconnectionMsg.dStopTime, 0.2, PDSpecLimits.vSafe5V_Min);
            double dTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tck);

            // VBUS and current are averaged over 0.01 at that time; the current is read in amps,
            // matching its ×1000 mA printout.
            double dVBUS = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(chartname.VBUS, dTime, 0.01, true);
            double dSrcCur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(chartname.CurrMon, dTime, 0.01, true);
            // The pass/fail wording depends on the VBUS × current product compared in mW with 2500. The
            // current is printed × 1000 as mA.
            double dBddvUsbPower = dVBUS * dSrcCur;
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.BrivatraDebug, String.Format("Voltage drop time:{0}", dTime));
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.BrivatraDebug, String.Format("Voltage:{0}", dVBUS));
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.BrivatraDebug, String.Format("Cur:{0}", dSrcCur));

            // For example 4.6 V × 0.5 A gives 2300 mW, under 2500, so the tester is reported as
            // having stopped sinking current; 5.0 V × 0.6 A gives 3000 mW and is not.
            if ((dBddvUsbPower) * 1000 < 2500)
                Assert1.UpdateTestDesc(String.Format("Tester stops sinking current after detecting FRSwap signal. Detected current {0}mA", dSrcCur * 1000));
            else
                Assert1.UpdateTestDesc(String.Format("Tester does not stop sinking current after detecting FRSwap signal. Detected current {0}mA", dSrcCur * 1000));

            // The drop is judged against vSafe5V_Min, the same limit used to find the tick above.
            if (dVBUS <= (PDSpecLimits.vSafe5V_Min))
                Assert1.UpdateTestDesc(String.Format("VBUS voltage drops below 4.75V at time :{0:#0.###}s , detected voltage :{1}V.", dTime, dVBUS));
            else
                Assert1.UpdateTestDesc(String.Format("VBUS voltage does not drop below vSafe5V_Min {0}V.", PDSpecLimits.vSafe5V_Min));

            //After FRSwap signal is sent
            double dVBUS1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(chartname.VBUS, (FRSWapSignal.dStopTime + (0.15 / 1000)), 0.01, true);
            // VBUS averaged from 0.15 ms after the FR swap signal's stop must lie strictly between
            // vSafe5V_Min and vSafe5V_Max; outside that range no description is written.
            if ((dVBUS1 > PDSpecLimits.vSafe5V_Min) && (dVBUS1 < PDSpecLimits.vSafe5V_Max))
            {
                Assert1.UpdateTestDesc(String.Format("Tester applies vSafe5V on VBUS after recieving FR Swap signal .VBUS voltage detected :{0}V.", dVBUS1));
            }

            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.BrivatraDebug, String.Format("Voltage:{0}", dVBUS1));
        }
        /// <summary>
        /// Builds an Edit-type message group for after the PD contract. Each step calls an
        /// m_objPDCtrl method that fills m_databuffer_PDC, copies that buffer into a fresh FwMsgCfg
        /// and appends it, so the entries keep the order of the calls. The method always returns
        /// true and always installs the group, even a partial one after a caught exception.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            BeltaRex.FwMsgGrp afterPDCGoodCRC_FRS = new BeltaRex.FwMsgGrp();
            afterPDCGoodCRC_FRS.cfgType = FwMsgCfgType.Edit;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;// Disabled microcontroller to Tester communication so that FR swap goes undetected and only normal PD messages are strembled and send to source
            // Created before the try and used for the first connector step.
            FwMsgCfg conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

            try
            {
                // Fills the fRSReqdCurr field that .Value reads in the PDO loop below.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSource(ObjTestResults, ref fRSReqdCurr);
                List<SelvaDex.PowerProfile> _ListofPDOS = new List<SelvaDex.PowerProfile>();
                // One sink PDO profile per VIF sink PDO, built from its voltage, operating current
                // and supply type elements; the list becomes the source capabilities sent first in
                // the group.
                foreach (KeyValuePair<int, VIFComplexType> entry in ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO())
                {
                    SelvaDex.VIFComplexType currVIFModel = entry.Value;
                    SelvaDex.VIFElementClass ChkVolCurr = currVIFModel.GetVifElement(USB_PD_Module_C2_Enums.DefVal_F_125_MIN_VALT1_125_DECODEDVAL);
                    SelvaDex.VIFElementClass ChkOpCurr = currVIFModel.GetVifElement(USB_PD_Module_C2_Enums.DefVal_F_122_OP_CUR_122_DECODEDVAL);
                    SelvaDex.PowerSupplyType PDOType = currVIFModel.GetVifElement(USB_PD_Module_C2_Enums.DefVal_F_124_PDO_TYPE_124_DECODEDVAL);


                    SelvaDex.PowerProfile PDOProf = m_ObjPD2Helper.UpdateSinkPDOProfile(ChkVolCurr.DecodedVal, ChkOpCurr.DecodedVal, true, PDOType, true, false, false, false, fRSReqdCurr.Value);
                    _ListofPDOS.Add(PDOProf);
                }
                m_ObjConfHelp.CapabilityResp_Src_PDO = _ListofPDOS;

                // vConnCtrl is true only for testCondIter 1; the connector is then driven to
                // vConnCtrl, its inverse and vConnCtrl again across the steps below.
                bool vConnCtrl = false;
                if (testCondIter == 1)
                {
                    vConnCtrl = true;
                }
                // The source capabilities entry is the only one built with the second constructor
                // flag true, and it uses TxTimer 1.
                FwMsgCfg conv2SRCGeneralConfig = new FwMsgCfg(false, true, SOP_TYPE.SOP0, true);
                //Construct and send Source Capabilities After FR swap is configured                
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.CapabilityResp_Src_PDO);
                conv2SRCGeneralConfig.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                conv2SRCGeneralConfig.TxTimer = 1;
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCGeneralConfig);


                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(vConnCtrl);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);
                // A new FwMsgCfg is made after each append; reusing the appended object would add
                // the next buffer to an entry already in the list.
                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                // Sets the CC line thresholds for FR swap detection with 550 and 52.
                m_ObjConfHelp.m_objPDCtrl.CClineThresholdfor_FRswapDetection(550, 52, false);

                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);

                //Disable FR Swap Signal Generation by Tester - when CClatches More.
                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                // Stays off through the pause, the GoodCRC setting and the long waits, and is
                // turned back on as the last entry.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(false);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);

                //Do nothing for 1s.
                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                // Inserts an assertion-list timestamp with argument 1; TxTimer 1000 on this entry
                // gives the pause.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1);
                conv2SRCpdo.TxTimer = 1000;
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);

                //Configure ignore of GoodCRC in response to PS_RDY
                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                // The FRS AMS GoodCRC setting changes to (false, true, false) here and goes back
                // to all false after the two long waits.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(false, true, false);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);

                //Remove Rp to Converge to SNK and Re-assert Rp
                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                // Connector driven to the inverse of vConnCtrl, between the GoodCRC setting and
                // the waits.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(!vConnCtrl);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);


                // Two timestamp entries with TxTimer 30000 each, thirty times the 1000 used for
                // the one-second pause.
                for (int i = 0; i < 2; i++)
                {
                    conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1);
                    conv2SRCpdo.TxTimer = 30000;
                    conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);
                }

                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                // Restores the GoodCRC setting to (false, false, false) once the waits are over.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(false, false, false);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);

                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);

                // Connector returns to vConnCtrl, its state before the inversion.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(vConnCtrl);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);


                //Enable FR Swap detection        
                conv2SRCpdo = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                // Last entry re-enables FR swap, undoing the disable earlier in the group.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(true);
                conv2SRCpdo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCGoodCRC_FRS.msgList.Add(conv2SRCpdo);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }

            // Installed after the catch, so a partial group is still used when the build throws.
            m_ObjConfHelp.MessageGroup_AfterPDC = afterPDCGoodCRC_FRS;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;//Enable FR swap signaling after GenSinkPDCMesList is complete.
            return true;
        }
    }
}
