/*
 * Runs a USB PD fast role swap check in which the tester is the source and must send PS_RDY close
 * to a deadline, and grades each supported PD mode. PreConfigure decides applicability from the
 * DUT type and VIF fields and leaves the power interruption behavior in PowIntrAvail, which
 * Configure and Validate read later. Configure either starts firmware AC conditions or builds the
 * after-contract firmware message group, setting testCondIter first because the group builder
 * reads it. Validate then slices the captured message stream per mode, finds the FRSwap sequence,
 * and fills three assertions through the PD sub-step and VBUS checks.
 */
#region Import namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using NorveVo.AMS_validation;
#endregion

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// The three overrides share fields, so PreConfigure has to run before Configure, and Configure
    /// before Validate, for PowIntrAvail and testCondIter to hold the values each later step
    /// expects.
    /// </summary>
    class TEST_PD_FRS_SRC3_5_PSSourceOnTimer_Deadline : USBPD_2_TestCase
    {
        #region Member Fields

        /// <summary>
        /// Object to store the FRSwap parameter of the DUT
        /// </summary>
        FRSwap? fRSReqdCurr = default(FRSwap?);

        /// <summary>
        /// variable to store VIF field of Power interruption
        /// </summary>
        PowerInterruptionAvailable? PowIntrAvail;

        /// <summary>
        /// Iteration to configure additional VBUS_POWER_EN command to the FW
        /// </summary>
        int testCondIter = 0;

        /// <summary>
        /// Receives the return value of ExecuteFRSwap_DC_TestCondition on the firmware path of
        /// Validate; nothing else in this class reads it.
        /// </summary>
        bool isDCExecuted = false;
        #endregion

        /// <summary>
        /// Sets up the mode, picks the firmware or message-group path, and seeds the interruption
        /// behavior before any VIF data is read.
        /// </summary>
        public TEST_PD_FRS_SRC3_5_PSSourceOnTimer_Deadline(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Marks the test as PD2 mode through the overridden property below.
            m_SupportedPDVersion = SupportedPDMode.PD2;
            // IsFWImple is true only when this test case's enum is in the helper's firmware list;
            // it sends Configure and Validate down their firmware branches.
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
            // With this default, the test stays Not_Applicable unless PreConfigure replaces it
            // with a value read from VIF, because the check in PreConfigure rejects
            // No_Interruption_Possible.
            PowIntrAvail = PowerInterruptionAvailable.No_Interruption_Possible;
        }

        #region Properties

        /// <summary>
        /// Backing property for the mode the constructor sets; base class code reads it through the
        /// override.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #endregion


        #region IPDTestCase Members

        /// <summary>
        /// Returns true only when every VIF gate passes and base.PreConfigure succeeds;
        /// Not_Applicable paths and exceptions all return false.
        /// </summary>
        public override bool PreConfigure()
        {

            // Stays false on every early exit, so a caller sees false whenever the test was marked
            // not applicable.
            bool flag = false;
            try { 


                // The condition simplifies to: the DUT is a USB_Flashlight, a PD3_HUB or a
                // USB_Monitor. For example, a USB_Monitor passes through the right-hand side, and
                // a PD3_HUB makes the negated part true; any other type goes to the
                // non-applicability branch.
                if (!(ModuleHelper.DUTType_P1 != USBPDDeviceType.USB_Flashlight && ModuleHelper.DUTType_P1 != USBPDDeviceType.PD3_HUB) || ModuleHelper.DUTType_P1 == USBPDDeviceType.USB_Monitor)
                {

                    // A missing FRSwap element leaves frSwap null, which the first check below
                    // treats as not applicable.
                    FRSwap? frSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_FRSwap);
                    // When the product type is absent, PRODUCT is assumed, so the cable-tester
                    // branch below is not taken.
                    VIF_Product_Type? productType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_Product_Type_2) ?? VIF_Product_Type.PRODUCT;
                    // A missing power interruption element is read as Not_Available, which also
                    // keeps PowIntrAvail at its constructor default.
                    Status powerInterruption = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Power_InterruptionA) ?? Status.Not_Available;

                    // PowIntrAvail is read from VIF only for a CABLE_TESTER that reports power
                    // interruption as Available; a missing behavior element becomes NA. For every
                    // other product it keeps No_Interruption_Possible, so the next check marks the
                    // test Not_Applicable.
                    if (productType == VIF_Product_Type.CABLE_TESTER && powerInterruption == Status.Available)
                        PowIntrAvail = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Power_Interruption_BehaviorA) ?? PowerInterruptionAvailable.NA;


                    // Rejects a missing FRSwap field, a null or NA behavior, and
                    // No_Interruption_Possible, so any run that continues past here has a concrete
                    // interruption behavior.
                    if (frSwap == null || (PowIntrAvail ?? PowerInterruptionAvailable.NA) == PowerInterruptionAvailable.NA || PowIntrAvail == PowerInterruptionAvailable.No_Interruption_Possible)
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                        ObjTestResults.UpdateTestDesc(string.Format("VIF fields {0} or {1} is not available", USB_PD_Module_C2_Enums.VIF_FRSwap.DeclaredName(), USB_PD_Module_C2_Enums.VIF_Power_Interruption_BehaviorA.DeclaredName()));
                    }
                    else if ((frSwap == FRSwap.None_Supported) || (PowIntrAvail == PowerInterruptionAvailable.No_Interruption_Possible))
                    {
                        // A DUT whose FRSwap field reads None_Supported ends up in this branch.
                        ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                        ObjTestResults.UpdateTestDesc(string.Format("VIF fields {0} is set to 00b or ", USB_PD_Module_C2_Enums.VIF_FRSwap.DeclaredName()) + string.Format("{0} is set to No_Interruption_Possible", USB_PD_Module_C2_Enums.VIF_Power_Interruption_BehaviorA.DeclaredName()));
                    }
                    else
                    {
                        // Only this branch calls base.PreConfigure, and its result becomes the
                        // method's return value.
                        flag = base.PreConfigure();
                        // Passes 50 to SetSamplingRatio and stores the result as the streamer
                        // sub-sampling ratio used for the capture.
                        m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50, false);

                    }
                }
                else
                {
                    // DUT types outside the accepted set get the helper's standard
                    // non-applicability result.
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestResults);
                }
            }
            catch (Exception eobj)
            {

                // The exception is logged and flag stays at its last value, false unless
                // base.PreConfigure had already returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(eobj);

            }
            return flag;

        }
        /// <summary>
        /// Returns true when the firmware AC condition succeeds or when base.Configure succeeds on
        /// the message-group path; otherwise false.
        /// </summary>
        public override bool Configure()
        {

            // Stays false whenever the FRSwap board is absent, the AC condition fails, or an
            // exception is thrown.
            bool func = false;


            try
            {
                // Without the FRSwap board, no path here can run the swap, so the test is marked
                // Not_Applicable.
                if (ModuleHelper.IsPDMFrSwapBoardConnected)
                {
                    // The firmware path relies on the helper's AC test condition instead of the
                    // message group built in this class.
                    if (IsFWImple)
                    {
                        // The AC condition receives PowIntrAvail as PreConfigure left it; on
                        // success func is set true before base.Configure runs, and
                        // base.Configure's return value is not used.
                        if(m_ObjPD2Helper.ExecuteFRSwap_AC_TestCondition(PowIntrAvail)){
                        func = true;
                        base.Configure();
                        }
                        else
                        {
                            // A failed AC condition is recorded as Error, not Not_Applicable, so
                            // the CC/CP skip at the end of this method does not apply to it.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");

                        }

                    }
                    else
                    {
                        // For RDO_Bit3 and RDO_Bit3_and_Both_Prop, testCondIter stays 0, so the
                        // message group drives the external power connector as false, true, false.
                        if(PowIntrAvail ==PowerInterruptionAvailable.RDO_Bit3 || PowIntrAvail ==PowerInterruptionAvailable.RDO_Bit3_and_Both_Prop){

                            // The group is built before the tester fields are updated, and
                            // base.Configure runs last so it sees both.
                            ConstructAfterPDCMessageGroup();
                            // Tester fields are built from three zero values and handed to the
                            // helper's BU validation update.
                            TesterFields_Validation testerfield = new TesterFields_Validation(0, 0, 0);
                            m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerfield);
                            func = base.Configure();

                        }
                        else
                        {
                            // Must be set before ConstructAfterPDCMessageGroup runs, because the
                            // builder reads it to flip every external power connector step to
                            // true, false, true.
                            testCondIter = 1;

                            // Starts from an empty after-contract group before the builder assigns
                            // the new one.
                            m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                            ConstructAfterPDCMessageGroup();

                            // On this path the method returns whatever base.Configure returns.
                            func = base.Configure();

                        }
                       

                    }
                }
                else
                {
                    // Records Not_Applicable with the same description used for a failed AC
                    // condition.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Not_Applicable);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and func keeps its current value, so an exception thrown
                // inside base.Configure can still leave func true on the firmware path.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            // Runs after both success and failure paths; only a Not_Applicable result, from any
            // step so far, turns off CC/CP validation.
            if (ObjTestCaseDetails.TestResultObject.TestResult == TestResult.Not_Applicable)
            {
                // Error results do not reach this call, so CC/CP validation is still expected for
                // them.
                m_ObjPD2Helper.SkipCc_CpValidation();
            }

            // The result is set only by the branches above; Not_Applicable and Error paths leave
            // it false.
            return func;
        }

        /// <summary>
        /// Builds one top-level result and attaches all per-mode results to it through
        /// SelectedTestCond.
        /// </summary>
        public override PDTestResult Validate()
        {
            // The top-level node is labelled "PD3 Mode" with an empty ID, and every per-mode node
            // ends up under it.
            PDTestResult overAllResult = new PDTestResult("PD3 Mode", "");
            // Collects one child per supported mode; it stays empty on the non-firmware path.
            PDTestResult SelectedTestCond = new PDTestResult(TestValidationPriority.Med);
            try
            {
                // The DC condition runs before the step IDs are registered and before
                // base.Validate reads the capture.
                if (IsFWImple)
                {
                    // Receives PowIntrAvail, so the DC condition sees the same interruption
                    // behavior as the AC condition did in Configure.
                    isDCExecuted = m_ObjPD2Helper.ExecuteFRSwap_DC_TestCondition(PowIntrAvail);
                    PreVal();
                }

                // The return value is not used; only side effects of the base validation matter
                // here.
                base.Validate();

                // When the helper reports a PC/CP assertion outcome into overAllResult, the method
                // returns at once and SelectedTestCond is not attached.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(overAllResult))
                {
                    return overAllResult;
                }

                // Per-mode assertions are produced only on the firmware path.
                if (IsFWImple)
                {
                    // SelectedTestCond is filled in place through the ref parameter; the returned
                    // copy is ignored.
                    ValidationChanges_FirmwareConfig(ref SelectedTestCond);
                }
            }
            catch (Exception ex)
            {

                // Anything thrown before the attach step is logged, and the partial
                // SelectedTestCond is still attached below.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            // Runs after normal completion and after a caught exception, but not after the early
            // return above.
            overAllResult.AddTest(SelectedTestCond);

            return overAllResult;
        }

        /// <summary>
        /// Registers test step "2" under the key of every supported PD mode in the step metadata.
        /// </summary>
        private void PreVal()
        {

            try
            {
                // Iterates the same mode dictionary that ValidationChanges_FirmwareConfig walks,
                // so each mode has a step entry.
                foreach (var sp in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Each call adds a fresh PDMStepID("2") for its key.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(sp.Key, new PDMStepID("2"));
                }

            }
            catch (Exception ex)
            {
                // Logging here keeps a failed registration from stopping Validate.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }

        }

        /// <summary>
        /// For each supported mode j, finds the FRSwap sequence inside that mode's slice of the
        /// capture and grades three assertions, adding one child per mode to SelectedTestCond.
        /// </summary>
        private PDTestResult ValidationChanges_FirmwareConfig(ref PDTestResult SelectedTestCond)
        {
            try
            {
                // Raises the packet wait timeout to 500 before any lookups below run.
                m_ObjConfHelp.MaxPktWaitTimeOut = 500;
                // The port A sequence list and the total message list are read once and shared by
                // all modes.
                List<AtomicMessageSequence> PortAamslst = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Mode j in this list is the index passed to GetAMSStSpInd and
                // GetAssertionPacketStSpInd, so both lookups stay aligned with the mode being
                // graded.
                var list = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // These four indices are reset for every mode and then filled as out arguments of
                // the two index lookups.
                int spMsgIndex = 0, expstMsgIndex = 0, timestampmsgIndex = 0, AssertionTimestampmsgIndex = 0;
                PD_Spec_Revision revision = PD_Spec_Revision.REV_2_0;

                for (int j = 0; j < list.Count; j++)
                {
                    #region variables

                    // Each index restarts at -1 for every mode before the lookups write it.
                    spMsgIndex = -1;
                    revision = list[j].Value.rev;
                    expstMsgIndex = -1;
                    timestampmsgIndex = -1;
                    AssertionTimestampmsgIndex = -1;
                    #endregion


                    // Gets the start and stop positions of mode j's sequences in the port A
                    // sequence list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(j, out spMsgIndex, out expstMsgIndex, PortAamslst, false);
                    // Gets the timestamp bounds of mode j's assertion packets in the total message
                    // list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(j, out timestampmsgIndex, out AssertionTimestampmsgIndex, totalmsgList, false);

                    // Combines both index pairs into one iteration view; its msgList holds the
                    // messages searched for the rest of this mode.
                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(totalmsgList, timestampmsgIndex, AssertionTimestampmsgIndex, PortAamslst, spMsgIndex, expstMsgIndex);
                    // Shared with ValidatePdSubStepsNew through currentIterationDetails, which
                    // reads the same list.
                    List<PDMessage> MsgLst = currentIterationDetails.msgList;

                    // Each mode's result is added to SelectedTestCond, which is returned to
                    // Validate and added there.
                    PDTestResult modeTestCond = new PDTestResult(list[j].Value.TestConditionName, "");

                    // The three assertions use the IDs TEST.PD.FRS.SRC3.5#1 to #3, and every
                    // branch below updates all three or leaves them to the sub-step checks.
                    PDTestResult assertion1 = new PDTestResult("Check for FR Swap message sent by the tester and VBUS electrical steps", "TEST.PD.FRS.SRC3.5#1");
                    
                    PDTestResult assertion2 = new PDTestResult("Check to verify GoodCRC is recieved", "TEST.PD.FRS.SRC3.5#2");
        
                    PDTestResult assertion3 = new PDTestResult("Check to verify if USB Type-C Error Recovery is detected ", "TEST.PD.FRS.SRC3.5#3");

                    // msgTypeInstance 1 is the msgID a Not_Supported control message must carry in
                    // the fallback search below.
                    int msgTypeInstance = 1, expStIndex = 0, spStIndex = 0;
                    // Looks for the FRSwap sequence for check 1 in this mode; the two index
                    // outputs are not used afterwards.
                    AtomicMessageSequence FrsAms = m_ObjPD2Helper.FindAMSForCheckID(modeTestCond, 1, currentIterationDetails, out expStIndex, out spStIndex, AMSName.FRSwap);

                    if (FrsAms != null)
                    {
                        // Takes the last tester power-disconnect message and the last non-tester
                        // FR Swap signal at or before the sequence start, so the timing check uses
                        // the pair nearest to the swap.
                        PDMessage msg1 = MsgLst.FindLast(x => x.msgTypeSec == MsgTypeSec.FRSwap_PowerDisconnect && x.ActualGlobalIndex <= FrsAms.GlobalStIndex && x.IsTesterMsg);
                        PDMessage msg2 = MsgLst.FindLast(x => x.msgTypeSec == MsgTypeSec.FRSwap_Signal && x.ActualGlobalIndex <= FrsAms.GlobalStIndex && !x.IsTesterMsg);

                        if (msg1 != null)
                        {
                            if (msg2 != null)
                            {
                                // The start times are compared as seconds against a 60 limit. For
                                // example, a disconnect at 12.000 and a signal at 12.004 give
                                // 0.004, which passes.
                                if (Math.Abs(msg2.dStartTime - msg1.dStartTime) < 60)
                                {
                                    assertion1.UpdateTestDesc(string.Format("FR Swap Signal recieved within 60seconds {0} {1}", UsbPDHelper.PacketDesc, msg2.ActualGlobalIndex), -1, false);
                                    // Pass is set before the sub-step check, which can overwrite
                                    // it with Fail if the tester's FR_Swap message is missing.
                                    assertion1.UpdateTestResult(TestResult.Pass);

                                    // Grades the FR_Swap, Accept, PS_RDY and GoodCRC steps from
                                    // the sequence elements and sets assertions 2 and 3.
                                    ValidatePdSubStepsNew(assertion1, assertion2, assertion3, FrsAms, currentIterationDetails);
                               
                                    // Appends VBUS current and voltage descriptions to assertion 1
                                    // without changing its result.
                                    ValidateVbusSubSteps(assertion1, msg2,msg1);
                                }
                                else
                                {
                                    // A signal more than 60 apart from the disconnect leaves all
                                    // three assertions Incomplete instead of Fail.
                                    assertion1.UpdateTestDesc(string.Format("Fast Swap Signal is not detected in 60seconds. Terminating test."), -1, false);
                                    assertion1.UpdateTestResult(TestResult.Incomplete);
                                    assertion2.UpdateTestDesc(string.Format("Fast Swap Signal is not detected in 60seconds. Terminating test."), -1, false);
                                    assertion2.UpdateTestResult(TestResult.Incomplete);
                                    assertion3.UpdateTestDesc(string.Format("Fast Swap Signal is not detected in 60seconds. Terminating test."), -1, false);
                                    assertion3.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                // A disconnect with no matching FR Swap signal also leaves every
                                // assertion Incomplete.
                                assertion1.UpdateTestDesc(string.Format("FR Swap signal is not recieved."), -1, false);
                                assertion1.UpdateTestResult(TestResult.Incomplete);
                                assertion2.UpdateTestDesc(string.Format("FR Swap signal is not recieved."), -1, false);
                                assertion2.UpdateTestResult(TestResult.Incomplete);
                                assertion3.UpdateTestDesc(string.Format("FR Swap signal is not recieved."), -1, false);
                                assertion3.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            // Without a tester power-disconnect message, nothing later can be
                            // timed, so all three are Incomplete.
                            assertion1.UpdateTestDesc(string.Format("Tester does not operate the appropriate power disconnection switch."), -1, false);
                            assertion1.UpdateTestResult(TestResult.Incomplete);
                            assertion2.UpdateTestDesc(string.Format("Tester does not operate the appropriate power disconnection switch."), -1, false);
                            assertion2.UpdateTestResult(TestResult.Incomplete);
                            assertion3.UpdateTestDesc(string.Format("Tester does not operate the appropriate power disconnection switch."), -1, false);
                            assertion3.UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        // Without an FRSwap sequence, the first Not_Supported control message with
                        // msgID 1 becomes the anchor for the timing searches.
                        PDMessage critical_msg = currentIterationDetails.msgList.Find(x => (x.msgType == MsgType.Control_Msg && (int)x.msgTypeSec == (int)CtrlmsgTypeSec.Not_Supported && x.msgID == msgTypeInstance));
                        
                        if (critical_msg != null)
                        {
                            // Both timing messages are searched relative to the anchor's global
                            // index; a null first result is reported as the tester not operating
                            // the disconnect switch, a null second result as no FR Swap signal.
                            PDMessage msg1 = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(currentIterationDetails.msgList, true, true, critical_msg.ActualGlobalIndex);
                            if (msg1 != null)
                            {
                                PDMessage msg2 = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(currentIterationDetails.msgList, false, false, critical_msg.ActualGlobalIndex);
                                if (msg2 != null)
                                {
                                    // Applies the same 60 limit to the start times as the sequence
                                    // branch does.
                                    if (Math.Abs(msg2.dStartTime - msg1.dStartTime) < 60)
                                    {
                                        assertion1.UpdateTestDesc(string.Format("FR Swap Signal recieved within 60seconds {0} {1}", UsbPDHelper.PacketDesc, msg2.ActualGlobalIndex), -1, false);
                                        assertion1.UpdateTestResult(TestResult.Pass);

                                        // Builds an expected FR_Swap element starting at the
                                        // signal's global index, so the search runs from the
                                        // signal onward.
                                        ValidateMsgSeq ExpAMSElement = new ValidateMsgSeq(MsgType.FR_Swap, true, 0, 0, msg2.ActualGlobalIndex);
                                        PDMessage PDMsg = m_ObjPD2Helper.GetPDMsgFromList(currentIterationDetails.msgList, ExpAMSElement, ExpAMSElement.iPktIndex, false, 0);

                                        // When the tester's FR_Swap is found, assertion 1 keeps
                                        // its Pass and assertions 2 and 3 are left as they are.
                                        if (PDMsg != null && PDMsg.msgType == MsgType.FR_Swap)
                                        {

                                        }
                                        else
                                        {
                                            // A missing or different message fails all three
                                            // assertions with the same reason.
                                            string failreason = string.Format("Tester failed to initiate {0} PD message", MsgType.FR_Swap.DeclaredName());
                                            assertion1.UpdateTestDesc(failreason, -1, false);
                                            assertion1.UpdateTestResult(TestResult.Fail);
                                            assertion2.UpdateTestDesc(failreason, -1, false);
                                            assertion2.UpdateTestResult(TestResult.Fail);
                                            assertion3.UpdateTestDesc(failreason, -1, false);
                                            assertion3.UpdateTestResult(TestResult.Fail);
                                        }

                                    }
                                    else
                                    {
                                        assertion1.UpdateTestDesc(string.Format("Fast Swap Signal is not detected in 60seconds. Terminating test."), -1, false);
                                        assertion1.UpdateTestResult(TestResult.Incomplete);
                                        assertion2.UpdateTestDesc(string.Format("Fast Swap Signal is not detected in 60seconds. Terminating test."), -1, false);
                                        assertion2.UpdateTestResult(TestResult.Incomplete);
                                        assertion3.UpdateTestDesc(string.Format("Fast Swap Signal is not detected in 60seconds. Terminating test."), -1, false);
                                        assertion3.UpdateTestResult(TestResult.Incomplete);
                                    }
                                }
                                else
                                {
                                    assertion1.UpdateTestDesc(string.Format("FR Swap signal is not recieved."), -1, false);
                                    assertion1.UpdateTestResult(TestResult.Incomplete);
                                    assertion2.UpdateTestDesc(string.Format("FR Swap signal is not recieved."), -1, false);
                                    assertion2.UpdateTestResult(TestResult.Incomplete);
                                    assertion3.UpdateTestDesc(string.Format("FR Swap signal is not recieved."), -1, false);
                                    assertion3.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                assertion1.UpdateTestDesc(string.Format("Tester does not operate the appropriate power disconnection switch."), -1, false);
                                assertion1.UpdateTestResult(TestResult.Incomplete);
                                assertion2.UpdateTestDesc(string.Format("Tester does not operate the appropriate power disconnection switch."), -1, false);
                                assertion2.UpdateTestResult(TestResult.Incomplete);
                                assertion3.UpdateTestDesc(string.Format("Tester does not operate the appropriate power disconnection switch."), -1, false);
                                assertion3.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            // With neither an FRSwap sequence nor a Not_Supported anchor, all
                            // three assertions fail.
                            assertion1.UpdateTestDesc(string.Format("FR Swap sequence is missing"), -1, false);
                            assertion1.UpdateTestResult(TestResult.Fail);
                            assertion2.UpdateTestDesc(string.Format("FR Swap sequence is missing"), -1, false);
                            assertion2.UpdateTestResult(TestResult.Fail);
                            assertion3.UpdateTestDesc(string.Format("FR Swap sequence is missing"), -1, false);
                            assertion3.UpdateTestResult(TestResult.Fail);
                        }
                    }

                    // The three assertions are attached even when they were never updated, so each
                    // mode always reports three entries.
                    modeTestCond.AddTest(assertion1);
                    modeTestCond.AddTest(assertion2);
                    modeTestCond.AddTest(assertion3);
                    SelectedTestCond.AddTest(modeTestCond);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return SelectedTestCond;
        }


        /// <summary>
        /// Reads the FRSwap sequence elements by position: element 0 is the tester FR_Swap, 1 the
        /// Accept, 2 the PS_RDY and 3 the message whose start time ends the deadline. Anything
        /// thrown here goes to the caller's catch, which logs it and skips the remaining modes.
        /// </summary>
        public void ValidatePdSubStepsNew(PDTestResult asrt1,PDTestResult asrt2, PDTestResult asrt3, AtomicMessageSequence FrsAms, CurrentIterationDetails currentIterationDetails)
        {
            var MsgLst = currentIterationDetails.msgList;
            // Upper bound for the error-recovery PS_RDY search below.
            var iSpTestInd = currentIterationDetails.iSpMsgList;

            // Obtained indices are global, so messages are fetched from the total list rather than
            // from MsgLst.
            int testerFRSwapTransferInd = FrsAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

            PDMessage FrsTesterTransfer = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(testerFRSwapTransferInd);



            // Without the tester FR_Swap, all three assertions fail, including assertion 1 that
            // the caller had just set to Pass.
            if (FrsTesterTransfer == null)
            {
                string failreason = string.Format("Tester does not send a FR_Swap message.");
                asrt1.UpdateTestDesc(failreason, -1, false);
                asrt1.UpdateTestResult(TestResult.Fail);
                asrt2.UpdateTestDesc(failreason, -1, false);
                asrt2.UpdateTestResult(TestResult.Fail);
                asrt3.UpdateTestDesc(failreason, -1, false);
                asrt3.UpdateTestResult(TestResult.Fail);
            }
            else
            {
                asrt1.UpdateTestDesc(string.Format("Tester initiates a FR_Swap message {0} {1}.", UsbPDHelper.PacketDesc, FrsTesterTransfer.ActualGlobalIndex), -1, false);
                asrt1.UpdateTestResult(TestResult.Pass);
                // Fewer than two elements means no Accept was matched, so assertions 2 and 3 are
                // Incomplete.
                if (FrsAms.ExpAMS.AmsElement.Count >= 2)
                {
                    int index = FrsAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage AcceptMsgD = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);

                    if (AcceptMsgD == null)
                    {
                        asrt2.UpdateTestDesc(string.Format("Accept message not recieved from the UUT."), -1, false);
                        asrt2.UpdateTestResult(TestResult.Incomplete);
                        asrt3.UpdateTestDesc(string.Format("Accept message not recieved from the UUT."), -1, false);
                        asrt3.UpdateTestResult(TestResult.Incomplete);
                    }
                    else
                    {
                        // A GoodCRCInd of -1 means element 1 was matched without a GoodCRC, which
                        // fails assertions 2 and 3.
                        if (FrsAms.ExpAMS.AmsElement[1].GoodCRCInd != -1)
                        {
                            // A third element is needed to locate the PS_RDY.
                            if (FrsAms.ExpAMS.AmsElement.Count >= 3)
                            {
                                int index1 = FrsAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                PDMessage FrsmsgTesterFRS_RDY = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index1);

                                if (FrsmsgTesterFRS_RDY == null)
                                {
                                    asrt2.UpdateTestDesc(string.Format("PS_RDY message is not recieved."), -1, false);
                                    asrt2.UpdateTestResult(TestResult.Incomplete);
                                    asrt3.UpdateTestDesc(string.Format("PS_RDY message is not recieved."), -1, false);
                                    asrt3.UpdateTestResult(TestResult.Incomplete);
                                }
                                else
                                {
                                    // The deadline can only be measured when element 2 has a
                                    // GoodCRC, because that GoodCRC's stop time is the start of
                                    // the interval.
                                    if (FrsAms.ExpAMS.AmsElement[2].GoodCRCInd != -1)
                                    {
                                        int index2 = FrsAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                        PDMessage FrsmsgGoodCRCFRSPSRDY = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index2);

                                        int index3 = FrsAms.ExpAMS.AmsElement[2].GoodCRCInd;
                                        // GoodCRCInd is used as a position in the iteration's
                                        // msgList, while the other messages come from the total
                                        // list.
                                        PDMessage FrsmsgAccept = currentIterationDetails.msgList[index3];
                                        // The gap runs from that GoodCRC's stop time to element
                                        // 3's start time, in seconds, and is taken as an absolute
                                        // value so the order of the two does not change the sign.
                                        double pdRdyDeadline = Math.Abs(FrsmsgGoodCRCFRSPSRDY.dStartTime - FrsmsgAccept.dStopTime);
                                        // Only gaps from 0.38 to 0.39 inclusive pass. For example,
                                        // 0.385 passes, while 0.379 and 0.391 fail assertions 2
                                        // and 3.
                                        if (pdRdyDeadline >=0.38 && pdRdyDeadline <=0.39)
                                        {


                                            // The obtained time is printed in seconds next to an
                                            // expected value of 390 labelled ms.
                                            asrt2.UpdateTestDesc(string.Format("Tester sends PS_RDY message at the deadline limit , obtained time :{0:#0.###}s , expected time :{1:#0.###}ms ", pdRdyDeadline, 390d), -1, false);
                                            asrt2.UpdateTestResult(TestResult.Pass);


                                            // A GoodCRC for element 3 replaces the deadline
                                            // description with a GoodCRC description; otherwise
                                            // assertion 2 becomes Incomplete and assertion 3 is
                                            // left untouched.
                                            if (FrsAms.ExpAMS.AmsElement[3].GoodCRCInd != -1)
                                            {
                                                asrt2.UpdateTestDesc(string.Format("GoodCRC message is recieved from the DUT."), -1, false);
                                                asrt2.UpdateTestResult(TestResult.Pass);
                                                // Finds the last tester PS_RDY between the sequence
                                                // start and the iteration stop index.
                                                PDMessage PS_RDYerrorrec = MsgLst.FindLast(x => (x.msgTypeSec == MsgTypeSec.PS_RDY  && x.ActualGlobalIndex >= FrsAms.GlobalStIndex && x.ActualGlobalIndex <= iSpTestInd && x.IsTesterMsg));


                                                if (PS_RDYerrorrec != null)
                                                {
                                                    // Error recovery is reported when that PS_RDY comes
                                                    // before either element 3's GoodCRC or its obtained
                                                    // message. For example, a PS_RDY at 40 with element
                                                    // 3's GoodCRC at 45 fails assertion 3.
                                                    if (PS_RDYerrorrec.ActualGlobalIndex < FrsAms.ExpAMS.AmsElement[3].GoodCRCInd || PS_RDYerrorrec.ActualGlobalIndex < FrsAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex)
                                                    {
                                                        asrt3.UpdateTestDesc(string.Format("Error Recovery is detected. Packet index {0}", PS_RDYerrorrec.ActualGlobalIndex), -1, false);
                                                        asrt3.UpdateTestResult(TestResult.Fail);
                                                    }
                                                    else
                                                    {
                                                        asrt3.UpdateTestDesc(string.Format("Error Recovery is not detected"), -1, false);
                                                        asrt3.UpdateTestResult(TestResult.Pass);
                                                    }
                                                }
                                                else
                                                {
                                                    // No tester PS_RDY in the range counts as no error
                                                    // recovery, so assertion 3 passes.
                                                    asrt3.UpdateTestDesc(string.Format("USB Type-C Error Recovery is not detected."), -1, false);
                                                    asrt3.UpdateTestResult(TestResult.Pass);
                                                }
                                            }
                                            else
                                            {
                                                asrt2.UpdateTestDesc(string.Format("UUT failed to send the GoodCRC."), -1, false);
                                                asrt2.UpdateTestResult(TestResult.Incomplete);
                                            }
                                        }
                                        else
                                        {
                                            // Outside the window, assertions 2 and 3 both fail
                                            // with the measured gap in the description.
                                            asrt2.UpdateTestDesc(string.Format("Tester does not send PS_RDY message at the deadline limit , obtained time :{0:#0.###}s , expected time :{1:#0.###}ms ", pdRdyDeadline, 390d), -1, false);
                                            asrt2.UpdateTestResult(TestResult.Fail);
                                            asrt3.UpdateTestDesc(string.Format("Tester does not send PS_RDY message at the deadline limit , obtained time :{0:#0.###}s , expected time :{1:#0.###}ms ", pdRdyDeadline, 390d), -1, false);
                                            asrt3.UpdateTestResult(TestResult.Fail);
                                        }

                                    }
                                    else
                                    {
                                        // A missing GoodCRC on element 2 leaves assertions 2 and 3
                                        // Incomplete, since the deadline cannot be measured.
                                        asrt2.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message to the PD_RDY message"), -1, false);
                                        asrt2.UpdateTestResult(TestResult.Incomplete);
                                        asrt3.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message to the PD_RDY message"), -1, false);
                                        asrt3.UpdateTestResult(TestResult.Incomplete);
                                    }
                                }

                            }
                            else
                            {
                                asrt2.UpdateTestDesc(string.Format("PS_RDY message is not recieved."), -1, false);
                                asrt2.UpdateTestResult(TestResult.Incomplete);
                                asrt3.UpdateTestDesc(string.Format("PS_RDY message is not recieved."), -1, false);
                                asrt3.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            asrt2.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message."), -1, false);
                            asrt2.UpdateTestResult(TestResult.Fail);
                            asrt3.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message."), -1, false);
                            asrt3.UpdateTestResult(TestResult.Fail);
                        }
                    }


                }
                else
                {
                    asrt2.UpdateTestDesc(string.Format("Accept message not recieved from the UUT."), -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                    asrt3.UpdateTestDesc(string.Format("Accept message not recieved from the UUT."), -1, false);
                    asrt3.UpdateTestResult(TestResult.Incomplete);
                }

            }
            
        }


        /// <summary>
        /// Grades the same three steps as ValidatePdSubStepsNew, but finds elements through
        /// GetObtIndex lookups by message type and fetches messages from MsgLst, with a ±19.5 ms
        /// window around 390 ms.
        /// </summary>
        public void ValidatePdSubSteps(PDTestResult asrt1,PDTestResult asrt2, PDTestResult asrt3, AtomicMessageSequence FrsAms,List<PDMessage> MsgLst, int iSpTestInd)
        {
            int index = 0;

            // index is passed as the out argument and then assigned the return value, so the
            // returned value is the one used.
            index = FrsAms.ExpAMS.GetObtIndex(MsgType.FR_Swap, out index, false);

            // ElementAtOrDefault gives null for an index outside MsgLst, which leads to the
            // failure branch.
            PDMessage FrsmsgTesterTransfer = MsgLst.ElementAtOrDefault(index);


            if (FrsmsgTesterTransfer == null)
            {
                string failreason = string.Format("Tester does not send a FR_Swap message.");
                asrt1.UpdateTestDesc(failreason, -1, false);
                asrt1.UpdateTestResult(TestResult.Fail);
                asrt2.UpdateTestDesc(failreason, -1, false);
                asrt2.UpdateTestResult(TestResult.Fail);
                asrt3.UpdateTestDesc(failreason, -1, false);
                asrt3.UpdateTestResult(TestResult.Fail);
            }
            else
            {
                asrt1.UpdateTestDesc(string.Format("Tester initiates a FR_Swap message {0} {1}.", UsbPDHelper.PacketDesc, FrsmsgTesterTransfer.ActualGlobalIndex), -1, false);
                asrt1.UpdateTestResult(TestResult.Pass);

                //Accept
                int indexrec = FrsAms.ExpAMS.GetObtIndex(MsgType.Accept, out index, false);
                // The Accept element is taken at the index that GetObtIndex wrote to the out
                // argument.
                AMSElement ele = FrsAms.ExpAMS.AmsElement[index];
                if (ele != null)
                {
                    if (ele.GoodCRCInd != -1)
                    {
                        // Two SoP lookups with different flags pick the element timed as the
                        // accepted SoP and the element treated as the PS_RDY.
                        FrsAms.ExpAMS.GetObtIndex(MsgType.SoP, out index, true);
                        AMSElement SopElement = FrsAms.ExpAMS.AmsElement[index];
                        FrsAms.ExpAMS.GetObtIndex(MsgType.SoP, out index, true, true);
                        AMSElement PSRDYglobal = FrsAms.ExpAMS.AmsElement[index];

                        // Both messages are taken by their obtained index; an out-of-range index
                        // gives null.
                        PDMessage FrsmsgTesterSopAccept = MsgLst.ElementAtOrDefault(SopElement.ObtainedPDMsgIndex);
                        PDMessage FrsmsgTesterPDRDYbyte = MsgLst.ElementAtOrDefault(PSRDYglobal.ObtainedPDMsgIndex);

                        if (FrsmsgTesterSopAccept != null)
                        {

                            if (SopElement.GoodCRCInd != -1)
                            {
                                PDMessage GailtrMsgAcceptCRC = MsgLst.ElementAtOrDefault(SopElement.GoodCRCInd);

                                // Converts the gap to ms. For example, 0.3862 s gives 386.2 ms,
                                // which lies inside 370.5 to 409.5.
                                double psRdyDelayMs = Math.Abs(FrsmsgTesterPDRDYbyte.dStartTime - GailtrMsgAcceptCRC.dStopTime) * 1000;
                                double tolerance = 19.5;

                                // Both bounds are inclusive: 390 − 19.5 = 370.5 and 390 + 19.5 =
                                // 409.5.
                                if (psRdyDelayMs >= (390d - tolerance) && psRdyDelayMs <= (390d + tolerance))
                                {
                                    asrt2.UpdateTestDesc(string.Format("Tester sends PS_RDY message at the deadline limit , obtained time :{0:#0.###}ms , expected time :{1:#0.###}ms ", psRdyDelayMs, 390d), -1, false);
                                    asrt2.UpdateTestResult(TestResult.Pass);

                                    // The PS_RDY element's GoodCRC has to be present before the
                                    // error-recovery search runs.
                                    if (PSRDYglobal.GoodCRCInd != -1)
                                    {
                                        asrt2.UpdateTestDesc(string.Format("GoodCRC message is recieved from the DUT."), -1, false);
                                        asrt2.UpdateTestResult(TestResult.Pass);

                                        // Same search as in ValidatePdSubStepsNew: the last tester
                                        // PS_RDY from the sequence start up to iSpTestInd.
                                        PDMessage MsgRdyEr = MsgLst.FindLast(x => (x.msgTypeSec == MsgTypeSec.PS_RDY && x.ActualGlobalIndex >= FrsAms.GlobalStIndex && x.ActualGlobalIndex <= iSpTestInd && x.IsTesterMsg));

                                        if (MsgRdyEr != null)
                                        {

                                            // Fails when that PS_RDY lies before the PS_RDY
                                            // element's GoodCRC or before its obtained message.
                                            if (MsgRdyEr.ActualGlobalIndex < PSRDYglobal.GoodCRCInd || MsgRdyEr.ActualGlobalIndex < PSRDYglobal.ObtainedPDMsgIndex)
                                            {
                                                asrt3.UpdateTestDesc(string.Format("USB Type-C Error Recovery message is detected before sending PS_RDY or while waiting for GoodCRC") + string.Format("Error Recovery packet index {0}, tester PS_RDY packet index {1} , GoodCRC packet index {2}.", MsgRdyEr.ActualGlobalIndex, PSRDYglobal.ObtainedPDMsgIndex, PSRDYglobal.GoodCRCInd), -1, false);
                                                asrt3.UpdateTestResult(TestResult.Fail);
                                            }
                                            else
                                            {
                                                asrt3.UpdateTestDesc(string.Format("USB Type-C Error Recovery message is not detected before sending PS_RDY or while waiting for GoodCRC") + string.Format("Error Recovery packet index {0}, tester PS_RDY packet index {1} , GoodCRC packet index {2}.", MsgRdyEr.ActualGlobalIndex, PSRDYglobal.ObtainedPDMsgIndex, PSRDYglobal.GoodCRCInd), -1, false);
                                                asrt3.UpdateTestResult(TestResult.Pass);
                                            }


                                        }
                                        else
                                        {
                                            // With no tester PS_RDY in range, assertion 3 passes.
                                            asrt3.UpdateTestDesc(string.Format("USB Type-C Error Recovery message is not detected."), -1, false);
                                            asrt3.UpdateTestResult(TestResult.Pass);
                                        }
                                    }
                                    else
                                    {

                                        // A missing GoodCRC leaves assertion 2 Incomplete and
                                        // assertion 3 untouched.
                                        asrt2.UpdateTestDesc(string.Format("GoodCRC message is not recieved from the DUT."), -1, false);
                                        asrt2.UpdateTestResult(TestResult.Incomplete);


                                    }

                                }
                                else
                                {
                                    // A gap outside the window fails assertions 2 and 3 and prints
                                    // the gap in ms.
                                    asrt2.UpdateTestDesc(string.Format("Tester does not send PS_RDY message at the deadline limit , obtained time :{0:#0.###}ms , expected time :{1:#0.###}ms ", psRdyDelayMs, 390d), -1, false);
                                    asrt2.UpdateTestResult(TestResult.Fail);
                                    asrt3.UpdateTestDesc(string.Format("Tester does not send PS_RDY message at the deadline limit , obtained time :{0:#0.###}ms , expected time :{1:#0.###}ms ", psRdyDelayMs, 390d), -1, false);
                                    asrt3.UpdateTestResult(TestResult.Fail);
                                }




                            }
                            else
                            {
                                // A missing GoodCRC on the SoP element leaves both assertions
                                // Incomplete.
                                asrt2.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message to the PD_RDY message"), -1, false);
                                asrt2.UpdateTestResult(TestResult.Incomplete);
                                asrt3.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message to the PD_RDY message"), -1, false);
                                asrt3.UpdateTestResult(TestResult.Incomplete);
                            }


                        }
                        else
                        {
                            // A null SoP message is reported as a missing PS_RDY.
                            asrt2.UpdateTestDesc(string.Format("PS_RDY message is not recieved."), -1, false);
                            asrt2.UpdateTestResult(TestResult.Incomplete);
                            asrt3.UpdateTestDesc(string.Format("PS_RDY message is not recieved."), -1, false);
                            asrt3.UpdateTestResult(TestResult.Incomplete);

                        }
                    }
                    else
                    {
                        // No GoodCRC on the Accept element fails assertions 2 and 3.
                        asrt2.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message."), -1, false);
                        asrt2.UpdateTestResult(TestResult.Fail);
                        asrt3.UpdateTestDesc(string.Format("Tester does not reply with a GoodCRC message."), -1, false);
                        asrt3.UpdateTestResult(TestResult.Fail);
                    }

                }
                else
                {
                    // A null Accept element leaves assertions 2 and 3 Incomplete.
                    asrt2.UpdateTestDesc(string.Format("Accept message not recieved from the UUT."), -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                    asrt3.UpdateTestDesc(string.Format("Accept message not recieved from the UUT."), -1, false);
                    asrt3.UpdateTestResult(TestResult.Incomplete);
                }
            }
            
        }



        /// <summary>
        /// Method to validate the VBUS electrical states
        /// </summary>
        public static void ValidateVbusSubSteps(PDTestResult Assert1, PDMessage FRSWapSignal, PDMessage FRSwapDisconnectionMsg)
        {
            // Finds the clock tick on channel 3 for the vSafe5V_Min value, starting at the
            // disconnect message's stop time and passing 0.2 as an argument.
            long xDisconnectPowerStart = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, FRSwapDisconnectionMsg.dStopTime, 0.2, PDSpecLimits.vSafe5V_Min, false);
            // Converts that tick to a time; voltage and current are both averaged over 0.01 from
            // this moment.
            double tVBusminpwrdrop = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(xDisconnectPowerStart);
            // Channel 3 gives the voltage in V, as the messages below print it.
            double vBusminpwrdrop = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, tVBusminpwrdrop, 0.01, true);
            // Channel 0 gives the current, which the descriptions print after multiplying by 1000
            // as mA.
            double tVBuscur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, tVBusminpwrdrop, 0.01, true);
            // The product of volts and amps gives power and is compared in mW against 2500. For example,
            // 4.5 V × 0.4 A = 1800 mW is below the limit. The message prints the current scaled by
            // 1000 as mA.
            double vBuscur = vBusminpwrdrop * tVBuscur;


            // The drop time, voltage and current are logged for analysis whichever outcome
            // follows.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Analysis, string.Format("Voltage drop time:{0}", tVBusminpwrdrop), DebLogIdentifier.Validation);
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Analysis, string.Format("Voltage:{0}", vBusminpwrdrop), DebLogIdentifier.Validation);
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Analysis, string.Format("Cur:{0}", tVBuscur), DebLogIdentifier.Validation);


            // Only the description changes; the result of Assert1 is left as the caller set it.
            if (vBuscur * 1000 < 2500)
                Assert1.UpdateTestDesc(string.Format("Tester stops sinking current after detecting FRSwap signal. Detected current {0}mA", tVBuscur * 1000));
            else
                Assert1.UpdateTestDesc(string.Format("Tester does not stop sinking current after detecting FRSwap signal. Detected current {0}mA", tVBuscur * 1000));


            // The check is inclusive, so a voltage exactly at vSafe5V_Min counts as a drop.
            if (vBusminpwrdrop<=PDSpecLimits.vSafe5V_Min)
            {
                Assert1.UpdateTestDesc(string.Format("VBUS voltage drops below 4.75V at time :{0:#0.###}s , detected voltage :{1}V.", tVBusminpwrdrop, vBusminpwrdrop));
            }
            else
            {
                Assert1.UpdateTestDesc(string.Format("VBUS voltage does not drop below vSafe5V_Min {0}V.", PDSpecLimits.vSafe5V_Min));
            }

            //vSafe5V
            double vSafe5V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, FRSWapSignal.dStopTime + 0.00015, 0.01, true);
            // The voltage is averaged from 0.00015 after the FR Swap signal's stop time; it must
            // lie strictly between vSafe5V_Min and vSafe5V_Max, and nothing is appended otherwise.
            if (vSafe5V > PDSpecLimits.vSafe5V_Min && vSafe5V < PDSpecLimits.vSafe5V_Max)
                Assert1.UpdateTestDesc(string.Format("Tester applies vSafe5V on VBUS after recieving FR Swap signal .VBUS voltage detected :{0}V.", vSafe5V));

            // The sampled vSafe5V value is logged whether or not it fell inside the range.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Analysis, string.Format("Voltage:{0}", vSafe5V), DebLogIdentifier.Validation);
        }


        /// <summary>
        /// Builds the after-contract firmware group from a fixed sequence of commands; each step
        /// runs one PD control call and copies m_databuffer_PDC into a new FwMsgCfg, so the order
        /// of the calls is the order sent to the firmware.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp messageGroup = new FwMsgGrp();
            messageGroup.cfgType = FwMsgCfgType.FWMsgGrp;
            // Tester communication is turned off while the group is built and turned back on after
            // the try block, even when an exception was thrown.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            // The first config object is only used for the first external power connector command;
            // later steps create fresh objects.
            FwMsgCfg config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);


            try
            {

                // Fills fRSReqdCurr; if it is still null, the .Value access below throws, the
                // catch logs it, and whatever was added to the group up to that point is still
                // assigned.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSource(this.ObjTestResults, ref fRSReqdCurr);

                List<PowerProfile> initialSrcPDO = new List<PowerProfile>();
                // Each sink PDO from VIF becomes one entry of the tester's source capabilities,
                // with voltage, current and supply type taken from that PDO.
                Dictionary<int, VIFComplexType> SinkPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSinkPDO();
                foreach (KeyValuePair<int, VIFComplexType> kvp in SinkPDO)
                {
                    VIFComplexType pdobj = kvp.Value;
                    VIFElementClass pdoVoltage = pdobj.GetVifElement(USB_PD_Module_C2_Enums.VIF_Voltage_1);
                    VIFElementClass pdoMaxCurrent = pdobj.GetVifElement(USB_PD_Module_C2_Enums.VIF_Current_1);
                    PowerSupplyType pdoType = pdobj.GetVifElement(USB_PD_Module_C2_Enums.VIF_Power_Supply_Type_1);
                    PowerProfile pwrProfilelocal = m_ObjPD2Helper.UpdateSinkPDOProfile(pdoVoltage.DecodedVal, pdoMaxCurrent.DecodedVal, true, pdoType, true, false, false, false, fRSReqdCurr.Value);
                    initialSrcPDO.Add(pwrProfilelocal);

                }
                // These profiles are the ones SetSourceCapabilities sends below.
                m_ObjConfHelp.CapabilityResp_Src_PDO = initialSrcPDO;

                bool measureBCvoltageinVCONN = false;

                // testCondIter 1 inverts all three connector commands: iteration 0 gives false,
                // true, false, and iteration 1 gives true, false, true.
                if (testCondIter == 1)
                {

                    measureBCvoltageinVCONN = true;

                }
                // Unlike the other steps, the source capabilities step uses true as its second
                // constructor argument.
                FwMsgCfg configs = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.CapabilityResp_Src_PDO, 5, 0.1, 5, 2, 5, 3);
                // AddRange copies the buffer's current contents, so the next control call can
                // reuse m_databuffer_PDC without changing this entry.
                configs.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                configs.TxTimer = 1; //Supply the control command within 1us
                messageGroup.msgList.Add(configs);


                // First connector state, before FR swap detection is set up.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(measureBCvoltageinVCONN);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);


                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sets the CC line threshold used for FR swap detection, with 550 and 52 as its
                // arguments.
                m_ObjConfHelp.m_objPDCtrl.CClineThresholdfor_FRswapDetection(550, 52, false);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // FR swap is disabled here and enabled again only as the last step of the group.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(false);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Inserts an assertion timestamp entry with a 1000 TxTimer before the first PS_RDY
                // configuration.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                config.TxTimer = 1000; //1MS
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The first PS_RDY configuration passes 383; the second one later passes 5 with
                // otherwise identical arguments.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY_With_ConfigureCC, true, true, 383, true, true);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
               messageGroup.msgList.Add(config);

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Switches the connector to the opposite state between the two PS_RDY
                // configurations.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(!measureBCvoltageinVCONN);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);

                // Adds two timestamp entries, each with a 30000 TxTimer, between the two PS_RDY
                // configurations.
                for (int i = 0; i < 2; i++)
                {
                    config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    config.TxTimer = 30000; //30ms
                    config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    messageGroup.msgList.Add(config);
                }

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The second PS_RDY configuration differs from the first only in the value 5.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY_With_ConfigureCC, true, true, 5, true, true);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Returns the connector to the state used in the first connector step.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(measureBCvoltageinVCONN);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);

                config = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Enables FR swap last, so that detection starts only after every other step in
                // the group.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(true);
                config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(config);



            }
            catch (Exception eobj)
            {
                // The exception is logged and the group built so far is still installed below.
                PDValidationHelper.LogExceptionIntoDebugLogger(eobj);
            }

            // The group is installed on every path, and the method always returns true.
            m_ObjConfHelp.MessageGroup_AfterPDC = messageGroup;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        #endregion

    }
}
