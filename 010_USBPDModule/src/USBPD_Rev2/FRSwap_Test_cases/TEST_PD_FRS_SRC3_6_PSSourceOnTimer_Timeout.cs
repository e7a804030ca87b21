/*
 * Runs a USB PD Fast Role Swap test case: it builds a firmware message group that takes the UUT
 * through an FR Swap, then checks the captured PD traffic and VBUS samples. The calls run in order
 * PreConfigure, Configure, Validate. PreConfigure decides applicability from the DUT type and VIF
 * fields and sets PowIntrAvail. Configure either hands off to the firmware AC test condition or
 * builds the after-PDC group in ConstructAfterPDCMessageGroup, whose power connector roles depend
 * on testCondIter. Validate runs base validation and, on the firmware path, per-mode checks that
 * call ValidatePdSubStepsNew and ValidateVbusSubSteps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

using USB_PDModule;

using AppFrameWork;
using CalibLibrary;
using PelvoTec;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using Brivatra.Report.SignLib;

using SelvaDex;

using Flir.Atlas.Image;
using Flir.Atlas.Live;

using Microsoft.Win32;

using DevComponents.DotNetBar;

using Flir.Atlas.Live.Device;



namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// Test case whose overrides are called in the order PreConfigure, Configure, Validate; the
    /// fields below carry values from one of those calls to the next.
    /// </summary>
    class TEST_PD_FRS_SRC3_6_PSSourceOnTimer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Set once in the constructor to PD Rev 3.0 with PPS support; the setter also lets the
        /// base class or callers replace it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Nullable FR_Swap current requirement, filled by reference in
        /// ConstructAfterPDCMessageGroup through IsFRSwapSupportedAsInitialSource. Its .Value is
        /// read for every sink PDO, so it must be set before that loop runs.
        /// </summary>
        FRSwap? fRSReqdCurr = null;
        /// <summary>
        /// Power interruption capability read from the VIF in PreConfigure and passed to the
        /// firmware AC and DC test condition calls; Configure picks the message group variant from
        /// it.
        /// </summary>
        PowerInterruptionAvailable? PowIntrAvail;
        /// <summary>
        /// Starts PowIntrAvail at No_Interruption_Possible, so the applicability check reports
        /// Notify unless PreConfigure overwrites it from the VIF. IsFWImple is true only when this
        /// test's enum is in the helper's firmware-implemented list, and it selects the firmware
        /// path in Configure and Validate.
        /// </summary>
        public TEST_PD_FRS_SRC3_6_PSSourceOnTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PDRev30_PPSSupported;
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);

            PowIntrAvail = PowerInterruptionAvailable.No_Interruption_Possible;
        }
        // Below function is used to check the applicability .
        // If YES ,continue test (or) NO skip the test .
        public override bool PreConfigure()
        {
            bool retval = false;
            try
            {
                // Only mobile devices and the two hard-cable types are checked further; every
                // other DUT type gets the helper's non-applicability result and retval stays
                // false.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.MobileDevice ||
                    ModuleHelper.DUTType_P1 == USBPDDeviceType.HardCablePortable ||
                    ModuleHelper.DUTType_P1 == USBPDDeviceType.HardCableNB)
                {
                    // A missing FR_Swap VIF element leaves fRSwapVif null, which the first branch
                    // below treats as not available.
                    FRSwap? fRSwapVif = (FRSwap?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap);
                    // A missing product type falls back to Blank_Value, which never equals Device,
                    // so PowIntrAvail then keeps its constructor value.
                    VIF_Product_Type? vif_Product_Type = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_Product_Type) ?? VIF_Product_Type.Blank_Value;

                    Status PwrIntrn = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Status)
                        ?? (Status.Blank_Value));

                    // The VIF Power_Interruption_Available value is read only for a Device whose
                    // Status is Port_Is_SinkORSource. A Device with any other Status keeps
                    // No_Interruption_Possible and ends in the Notify branch below.
                    if (vif_Product_Type == VIF_Product_Type.Device && PwrIntrn == Status.Port_Is_SinkORSource)
                    {
                        this.PowIntrAvail = (PowerInterruptionAvailable?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Power_Interruption_Available)
                            ?? (PowerInterruptionAvailable.Blank_Value);
                    }

                    // A missing FR_Swap element, a blank interruption field or
                    // No_Interruption_Possible each give Notify with retval false, so the test
                    // does not continue.
                    if ((!fRSwapVif.HasValue || PowIntrAvail == PowerInterruptionAvailable.Blank_Value)
                        || PowIntrAvail == PowerInterruptionAvailable.No_Interruption_Possible)
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Notify);
                        ObjTestResults.UpdateTestDesc(string.Format("VIF fields {0} or {1} is not available", USB_PD_Module_C2_Enums.FR_Swap.DeclaredName(), USB_PD_Module_C2_Enums.Power_Interruption_Available.DeclaredName()), -1, false);
                    }
                    else if (fRSwapVif == FRSwap.Not_Supported
                        || PowIntrAvail == PowerInterruptionAvailable.No_Interruption_Possible)
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Notify);
                        ObjTestResults.UpdateTestDesc(string.Format("VIF fields {0} is set to 00b or ", USB_PD_Module_C2_Enums.FR_Swap.DeclaredName())
                            + string.Format("{0} is set to No_Interruption_Possible", USB_PD_Module_C2_Enums.Power_Interruption_Available.DeclaredName()), -1, false);
                    }
                    else
                    {
                        // The base result decides applicability. The sub-sampling ratio is then
                        // set from SetSamplingRatio(50, false) whatever the base returned.
                        retval = base.PreConfigure();
                        (m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio) = (int)ModuleHelper.SetSamplingRatio(50, false);
                    }
                }
                else
                {
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestResults);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. retval keeps its current value, which is false
                // unless base.PreConfigure has already returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retval;
        }

        /// <summary>
        /// Result of the firmware DC test condition, stored by Validate on the firmware path.
        /// </summary>
        bool isDCExecuted=false;

        // Below function is used to configure the template message group . 
        //DUT –3 –6–PSSourceOnTimer Timeout
        int testCondIter = 0;
        /// <summary>
        /// Requires the FR Swap board; without it the result is Notify. On the firmware path
        /// success comes from ExecuteFRSwap_AC_TestCondition and the return of base.Configure is
        /// ignored. Otherwise the message group is built here, and the field testCondIter decides
        /// whether ConstructAfterPDCMessageGroup uses Role true (1) or false (0).
        /// </summary>
        public override bool Configure()
        {
            bool retval = false;
            try
            {
                if (ModuleHelper.IsPDMFrSwapBoardConnected)
                {
                    if (IsFWImple)
                    {
                        // A false return sets NonTestParameter rather than Notify, so the CC/CP
                        // skip at the end of the method is not triggered by this branch.
                        if (m_ObjPD2Helper.ExecuteFRSwap_AC_TestCondition(PowIntrAvail))
                        {
                            retval = true;
                            base.Configure();
                        }
                        else
                        {

                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NonTestParameter);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case", -1, false);
                        }
                    }
                    else
                    { 

                        // Both interruption-possible values keep testCondIter at 0, so the
                        // external power connector steps start with Role false; the tester fields
                        // validation is reset with all three values 0.
                        if (PowIntrAvail == PowerInterruptionAvailable.PowerInterruption_Possible
                            || PowIntrAvail == PowerInterruptionAvailable.Interruption_Possible_FRS_Required)
                        {
                            ConstructAfterPDCMessageGroup();
                            TesterFields_Validation t = new TesterFields_Validation(0, 0, 0);
                            m_ObjPD2Helper.UpdateTesterField_BU_Validation(t);
                            retval = base.Configure();
                        }
                        else
                        {
                            // Any other interruption value sets testCondIter to 1 before the group
                            // is built, which flips Role to true. The group is cleared first and
                            // then replaced by the assignment at the end of
                            // ConstructAfterPDCMessageGroup.
                            testCondIter = 1;
                            m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                            ConstructAfterPDCMessageGroup();
                            retval = base.Configure();
                        }
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Notify);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case"
                    , -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Checked after the try, so a Notify set by any branch above, including the
            // missing-board case, also skips CC/CP validation.
            if (ObjTestCaseDetails.TestResultObject.TestResult == TestResult.Notify)
            {
                m_ObjPD2Helper.SkipCc_CpValidation();
            }
            return retval;
        }
        // Below function is used to validate the test case .
        // This is the default template validation function ;
        public override TestCaseHelper.PDTestResult Validate()
        {


            // Result gathers the per-mode assertions through AssertBase, which starts as
            // Informative and is added at the end.
            TestCaseHelper.PDTestResult Result = new TestCaseHelper.PDTestResult("PD3 Mode", "");
            TestCaseHelper.PDTestResult AssertBase = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Informative);
            try
            {
                if (IsFWImple)
                {
                    // On the firmware path the DC test condition runs and PreVal records step
                    // metadata before base.Validate reads the capture.
                    isDCExecuted = m_ObjPD2Helper.ExecuteFRSwap_DC_TestCondition(PowIntrAvail);
                    PreVal();
                }
                // Call the base class validate for default validation routine.
                base.Validate();
                // When the PC/CP assertion check reports true, Result is returned without
                // AssertBase, so none of this class's FR Swap assertions are added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(Result))
                {
                    return Result;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(ref AssertBase);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex); 
            }
            // Also reached after an exception, so Result carries AssertBase unless the early
            // return above was taken. On the non-firmware path AssertBase holds no sub-tests from
            // this class.
            Result.AddTest(AssertBase);
            return Result;
        }

        /// <summary>
        /// Maps each PD mode index key to step ID "2" in the step metadata. If an exception is
        /// thrown, it is logged and the remaining keys are skipped.
        /// </summary>
        private void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> kvp in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(kvp.Key, new PDMStepID("2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds one mode result per supported PD mode, each holding two assertions. Assert1
        /// covers the FR Swap signal, the disconnection and the VBUS steps; Assert2 covers the
        /// message sequence and error recovery. Mode results go into SelectedTestCond, which is
        /// passed by ref and also returned, so the caller's AssertBase receives them either way.
        /// </summary>
        private TestCaseHelper.PDTestResult ValidationChanges_FirmwareConfig(ref TestCaseHelper.PDTestResult SelectedTestCond)
        {
            try
            {
                // The wait timeout is set to 500 before any message list is read here.
                m_ObjConfHelp.MaxPktWaitTimeOut = 500;

                // The port A AMS list and total message list are taken once and shared by all mode
                // passes; each pass narrows them by index range.
                List<AtomicMessageSequence> Port1AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstPDModesDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                // The assertion packet indices from GetAssertionPacketStSpInd index into this full
                // port A list.
                List<PDMessage> MsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int iGlobStIndTestLoop = 0, iSpTestInd = 0, iGlobStIndAssert = 0, iSpAssert = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.Blank_Value;

                for (int iKvp = 0; iKvp < lstPDModesDetails.Count; iKvp++)
                {
                    iGlobStIndTestLoop = -1; rev = lstPDModesDetails[iKvp].Value.rev; iSpTestInd = -1;
                    // These outputs bound this mode's AMS range in Port1AMSList and its assertion
                    // packet range in MsgLst. CurrentIterationDetails combines both ranges and
                    // exposes msgList, which is searched below for this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iKvp, out iGlobStIndTestLoop, out iSpTestInd, Port1AMSList);

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iKvp, out iGlobStIndAssert, out iSpAssert, MsgLst);

                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(MsgLst, iGlobStIndAssert, iSpAssert, Port1AMSList, iGlobStIndTestLoop, iSpTestInd);

                    List<PDMessage> MsgDecoded = currentIterationDetails.msgList;

                    // Each pass builds its own mode result, which is added to SelectedTestCond at
                    // the end of the pass.
                    TestCaseHelper.PDTestResult ModeTestCond = new TestCaseHelper.PDTestResult(lstPDModesDetails[iKvp].Value.TestConditionName, "");
                    // The tags TEST.PD.FRS.SRC3.6#1 and #2 identify the two assertions reported
                    // under each mode.
                    TestCaseHelper.PDTestResult Assert1 = new TestCaseHelper.PDTestResult("Check for FR Swap message sent by the tester and VBUS electrical steps .","TEST.PD.FRS.SRC3.6#1");
                    TestCaseHelper.PDTestResult Assert2 = new TestCaseHelper.PDTestResult("Check to verify if Error Recovery message is detected", "TEST.PD.FRS.SRC3.6#2");

                    //Check ID 1 is the FRSwap AMS that would occur during Assertion.
                    int checkID = 1;
                    int iSt = 0, iSp = 0;
                    // Looks for an FR_Swap AMS for check 1 and outputs its start and stop indices
                    // in iSt and iSp. A null return selects the fallback search over msgList.
                    AtomicMessageSequence FRSwapAms = m_ObjPD2Helper.FindAMSForCheckID(ModeTestCond, checkID, currentIterationDetails, out iSt, out iSp, AMSName.FR_Swap);

                    if (FRSwapAms != null)
                    {
                        // Two ignore entries are added on every pass: one for Power_Port checks
                        // and one for a Vendor_Defined Exit ACK tied to this AMS's index within
                        // FR_Swap.
                        ComValIgnMod newCommValIg = new ComValIgnMod(false, true, CommonValTypeEn.Power_Port, null);
                        m_ObjPD2Helper.IgnoreList.Add(newCommValIg);
                        ComValIgnMod newCommValIg2 = new ComValIgnMod(FRSwapAms.AmsIndex, true, CommonValTypeEn.VDM_Port, false,
                        null, false, AMSName.FR_Swap, MsgType.Vendor_Defined, VDM_CMD.Exit, VDM_CMD_Type.ACK);
                        //Suppress Rule 1 check swhen packet is repeated when sent in specific VDMmode .
                        m_ObjPD2Helper.IgnoreList.Add(newCommValIg2);

                        // Get Swap request at the start of test .
                        PDMessage FRSwapSignal = MsgDecoded.FindLast(x => x.msgTypeSec == MsgTypeSec.FR_Swap_Signal
                        && x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && x.IsTesterMsg);

                        // Both searches take the last match at or before the AMS start. The signal
                        // must come from the tester; the disconnection must not.
                        PDMessage FRSwapDisconnectionMsg = MsgDecoded.FindLast(x => x.msgTypeSec == MsgTypeSec.Power_Disconnection
                        && x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && !x.IsTesterMsg);

                        if (FRSwapSignal != null)
                        {
                            if (FRSwapDisconnectionMsg != null)
                            {
                                // The two start times are compared in either order. For example, a
                                // signal at 3.20 and a disconnection at 3.25 give 0.05, which
                                // passes and runs the PD and VBUS sub-steps.
                                if (Math.Abs(FRSwapDisconnectionMsg.dStartTime - FRSwapSignal.dStartTime) < 60)
                                {
                                    Assert1.UpdateTestDesc(
                                    string.Format("FR Swap Signal recieved within 60seconds {0} {1}"
                                    , UsbPDHelper.PacketDesc, FRSwapDisconnectionMsg.ActualGlobalIndex), -1, false);
                                    Assert1.UpdateTestResult(TestResult.OK);
                                    // May replace Assert1's OK with Fail when the AMS has no
                                    // FR_Swap message, and it sets Assert2 on every return path.
                                    ValidatePdSubStepsNew(Assert1, Assert2, FRSwapAms, currentIterationDetails);
                                    // The signal is passed as the second argument.
                                    // Inside ValidateVbusSubSteps the second parameter is the one
                                    // named FRSWapSignal.
                                    ValidateVbusSubSteps(Assert1, FRSwapSignal, FRSwapDisconnectionMsg);
                                }
                                else
                                {
                                    // A gap of 60 or more marks both assertions Incomplete rather
                                    // than Fail.
                                    Assert1.UpdateTestDesc("FR Swap signal is not recieved.", -1, false);
                                    Assert1.UpdateTestResult(TestResult.Incomplete);

                                    Assert2.UpdateTestDesc("FR Swap signal is not recieved.", -1, false);
                                    Assert2.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                Assert1.UpdateTestDesc("Tester does not operate the appropriate power disconnection switch. Terminating test.", -1, false);
                                Assert1.UpdateTestResult(TestResult.Incomplete);

                                Assert2.UpdateTestDesc("Tester does not operate the appropriate power disconnection switch. Terminating test.", -1, false);
                                Assert2.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            // With no tester FR_Swap signal before the AMS, both assertions fail,
                            // whereas a missing disconnection gives Incomplete.
                            Assert1.UpdateTestDesc("FR Swap sequence is missing", -1, false);
                            Assert1.UpdateTestResult(TestResult.Fail);

                            Assert2.UpdateTestDesc("FR Swap sequence is missing", -1, false);
                            Assert2.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // Fallback when no FR_Swap AMS matched: the message type and its secondary
                        // type must both match.
                        PDMessage FRSwapMessage = currentIterationDetails.msgList.Find(x => x.msgType == MsgType.FR_Swap
                        && (int)x.msgTypeSec == (int)ControlMessageTypeSec.FR_Swap);

                        // Found as the first FR_Swap control message in msgList. Its global index
                        // anchors both timing lookups: the first with both flags true, the second
                        // with both flags false.
                        if (FRSwapMessage != null)
                        {
                            //Get Swap request at the start of test .
                            PDMessage FRSwapSignal = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(currentIterationDetails.msgList,true,true,FRSwapMessage.ActualGlobalIndex);

                            // The fallback outcomes differ from the AMS path. Here a missing
                            // disconnection gives Incomplete, while a missing signal or a gap of
                            // 60 or more gives Fail.
                            if (FRSwapSignal != null)
                            {
                                PDMessage FRSwapDisconnectionMsg = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(currentIterationDetails.msgList, false, false, FRSwapMessage.ActualGlobalIndex);
                                if (FRSwapDisconnectionMsg != null)
                                {
                                    if (Math.Abs(FRSwapDisconnectionMsg.dStartTime - FRSwapSignal.dStartTime) < 60)
                                    {
                                        Assert1.UpdateTestDesc(
                                        string.Format("FR Swap Signal recieved within 60seconds {0} {1}"
                                       , UsbPDHelper.PacketDesc, FRSwapDisconnectionMsg.ActualGlobalIndex), -1, false);
                                        Assert1.UpdateTestResult(TestResult.OK);

                                        // Looks for an Accept on SOP starting at the
                                        // disconnection's global index. A missing match, or a
                                        // message of another type, fails both assertions; a match
                                        // leaves Assert2 as constructed.
                                        ValidateMsgSeq Accept = new ValidateMsgSeq(MsgType.Accept, true, 0
                                        , SOP_TYPE.SOP, FRSwapDisconnectionMsg.ActualGlobalIndex, MsgTypeSec.SourcePS_RDY);

                                        PDMessage acceptMsg = m_ObjPD2Helper.GetPDMsgFromList(currentIterationDetails.msgList, Accept, Accept.iPktIndex);

                                        if (acceptMsg == null || acceptMsg.msgType != MsgType.Accept)
                                        {
                                            string desc = string.Format("Tester failed to initiate {0} PD message", MsgType.Accept.DeclaredName());
                                            Assert1.UpdateTestDesc(desc, -1, false);
                                            Assert1.UpdateTestResult(TestResult.Fail);

                                            Assert2.UpdateTestDesc(desc, -1, false);
                                            Assert2.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        string desc = "FR Swap signal is not recieved within 60seconds.";
                                        Assert1.UpdateTestDesc(desc, -1, false);
                                        Assert1.UpdateTestResult(TestResult.Fail);

                                        Assert2.UpdateTestDesc(desc, -1, false);
                                        Assert2.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    string desc = "FR Swap signal is not recieved";
                                    Assert1.UpdateTestDesc(desc, -1, false);
                                    Assert1.UpdateTestResult(TestResult.Incomplete);

                                    Assert2.UpdateTestDesc(desc, -1, false);
                                    Assert2.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                string desc = "Tester does not operate power disconnection.";
                                Assert1.UpdateTestDesc(desc, -1, false);
                                Assert1.UpdateTestResult(TestResult.Fail);

                                Assert2.UpdateTestDesc(desc, -1, false);
                                Assert2.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            // With no FR_Swap control message at all, both assertions fail with
                            // text that asks for a trace check.
                            string desc = "Tester failed to disconnect the power. Kindly check trace and confirm the failure";
                            Assert1.UpdateTestDesc(desc, -1, false);
                            Assert1.UpdateTestResult(TestResult.Fail);

                            Assert2.UpdateTestDesc(desc, -1, false);
                            Assert2.UpdateTestResult(TestResult.Fail);
                        }
                    }

                    // Both assertions are added even when neither was updated, and each pass adds
                    // its own mode result.
                    ModeTestCond.AddTest(Assert1);
                    ModeTestCond.AddTest(Assert2);
                    SelectedTestCond.AddTest(ModeTestCond);
                }
            }
            catch (Exception ex)
            {
                //Catch all exceptions that are caused in above test steps and log the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }


            // Also returned after an exception, and any mode results added before it remain.
            return SelectedTestCond;
        }

        /// <summary>
        /// Describes the steps to Validate V bus upon receipt of FR Swap Message.
        /// </summary>
        /// <param name="Assert1"></param>
        /// <param name="FRSWapSignal"></param>
        /// <param name="FRSwapDisconnectionMsg"></param>
        public static void ValidateVbusSubSteps(TestCaseHelper.PDTestResult Assert1, PDMessage FRSWapSignal, PDMessage FRSwapDisconnectionMsg)
        {
            long ticks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, FRSwapDisconnectionMsg.dStopTime
                , 0.2, PDSpecLimits.vSafe5V_Min, false);
            double VDrop_Time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
            double _V_val = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, VDrop_Time, 0.01, true);
            double _I_val = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, VDrop_Time, 0.01, true);

            // Channel 3 is compared with voltage limits, and channel 0 is printed as mA after
            // multiplying by 1000, so the product is read as watts. For example, 4.6 and 0.5 give
            // 2.3, and 2300 < 2500 is reported as current stopped.
            double pwr = _V_val * _I_val;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLine, string.Format("Voltage drop time:{0}", VDrop_Time));
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLine, string.Format("Voltage:{0}", _V_val));
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLine, string.Format("Cur:{0}", _I_val));
            if (pwr * 1000 < 2500) Assert1.UpdateTestDesc(string.Format("Tester stops sinking current after detecting FRSwap signal. Detected current {0}mA", _I_val * 1000), -1, false);
            else Assert1.UpdateTestDesc(string.Format("Tester does not stop sinking current after detecting FRSwap signal. Detected current {0}mA", _I_val * 1000), -1, false);

            // A value equal to vSafe5V_Min counts as a drop, while the text prints 4.75 as a fixed
            // number.
            if (_V_val <= PDSpecLimits.vSafe5V_Min) Assert1.UpdateTestDesc(string.Format("VBUS voltage drops below 4.75V at time :{0:#0.###}s , detected voltage :{1}V.", VDrop_Time, _V_val), -1, false);
            else Assert1.UpdateTestDesc(string.Format("VBUS voltage does not drop below vSafe5V_Min {0}V.", PDSpecLimits.vSafe5V_Min), -1, false);

            //Below statements check the vSafe5V after FR Swap reception.
            double Safe5V_val = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, FRSWapSignal.dStopTime + 150e-6, 0.01, true);
            // Both bounds are exclusive, and nothing is added when the value lies outside them.
            if (Safe5V_val > PDSpecLimits.vSafe5V_Min && Safe5V_val < PDSpecLimits.vSafe5V_Max) Assert1.UpdateTestDesc(string.Format("Tester applies vSafe5V on VBUS after recieving FR Swap signal .VBUS voltage detected :{0}V.", Safe5V_val), -1, false);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLine, string.Format("Voltage:{0}", Safe5V_val));
        }

        /// <summary>
        /// Below statement examines the test steps.
        /// </summary>
        /// <param name="asrt1"></param>
        /// <param name="asrt2"></param>
        /// <param name="FrsAms"></param>
        /// <param name="currentIterationDetails"></param>
        public void ValidatePdSubStepsNew(TestCaseHelper.PDTestResult asrt1, TestCaseHelper.PDTestResult asrt2, AtomicMessageSequence FrsAms, CurrentIterationDetails currentIterationDetails)
        {
            List<PDMessage> MsgLst = currentIterationDetails.msgList;
            // iSpMsgList is the inclusive upper global index bound for the error recovery search.
            int iSpTestInd = currentIterationDetails.iSpMsgList;

            // Elements [0], [2] and [3] are resolved through GetMessageFromTotallist using their
            // obtained PD message indices.
            int FRSwap_Ind = FrsAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
            PDMessage FrSwapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(FRSwap_Ind);

            if (FrSwapMsg == null)
            {
                asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.", -1, false);
                asrt1.UpdateTestResult(TestResult.Fail);

                asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.", -1, false);
                asrt2.UpdateTestResult(TestResult.Fail);
            }
            else
            {
                asrt1.UpdateTestDesc(string.Format("Tester initiates a FR_Swap message {0} {1}.", UsbPDHelper.PacketDesc, FrSwapMsg.ActualGlobalIndex), -1, false);
                asrt1.UpdateTestResult(TestResult.OK);
                if (FrsAms.ExpAMS.AmsElement.Count < 2)
                {
                    asrt2.UpdateTestDesc("UUT failed to respond FRSwap PD Message", -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                    return;
                }

                int ind = FrsAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                AMSElement el = FrsAms.ExpAMS.AmsElement[1];
                if (el == null)
                {
                    asrt2.UpdateTestDesc("UUT failed to respond FRSwap PD Message", -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                    return;
                }

                // A GoodCRCInd of -1 is reported as no GoodCRC reply and fails Assert2.
                if (el.GoodCRCInd == -1)
                {
                    asrt2.UpdateTestDesc("Tester does not reply with a GoodCRC Message.", -1, false);
                    asrt2.UpdateTestResult(TestResult.Fail);
                    return;
                }

                if (FrsAms.ExpAMS.AmsElement.Count < 3)
                {
                    asrt2.UpdateTestDesc("DUT does not initiate PS_RDY Message", -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                    return;
                }
                

                ind = FrsAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                PDMessage PsRdyDUT = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);

                if (PsRdyDUT == null)
                {
                    asrt2.UpdateTestDesc("DUT does not initiate PS_RDY Message", -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                    return;
                }

                if (FrsAms.ExpAMS.AmsElement[2].GoodCRCInd == -1)
                {
                    asrt2.UpdateTestDesc("Tester does not reply with GoodCRC message upon reciept of PS_RDY message", -1, false);
                    asrt2.UpdateTestResult(TestResult.Fail);
                    return;
                }

                // With only three elements the tester sent no PS_RDY. That passes Assert2 and
                // returns before the error recovery check.
                if (FrsAms.ExpAMS.AmsElement.Count < 4)
                {
                    asrt2.UpdateTestDesc("[PASS]Tester does not send PS_RDY message.", -1, false);
                    asrt2.UpdateTestResult(TestResult.OK);
                    return;
                }

                ind = FrsAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                PDMessage PsRdyPD = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);

                // This GoodCRC after the DUT's PS_RDY is taken by position in MsgLst, and its
                // start time is the reference for the recovery timing below.
                PDMessage GoodCrc = MsgLst.ElementAtOrDefault(FrsAms.ExpAMS.AmsElement[2].GoodCRCInd);
                if (PsRdyPD == null)
                {
                    asrt2.UpdateTestDesc("[PASS]Tester does not send PS_RDY message.", -1, false);
                    asrt2.UpdateTestResult(TestResult.OK);
                }
                else
                {
                    asrt2.UpdateTestDesc(string.Format("Tester sends a PS_RDY message {0} {1}", UsbPDHelper.PacketDesc, PsRdyPD.ActualGlobalIndex), -1, false);
                    asrt2.UpdateTestResult(TestResult.Fail);
                }

                // Error recovery is the first Control_Message or Unrecognized entry whose global
                // index lies from the AMS start to iSpTestInd inclusive. This check runs after the
                // PS_RDY outcome and updates Assert2 again.
                PDMessage errRecoveryMsg = MsgLst.Find(x => (x.msgType == MsgType.Control_Message ||
                x.msgType == MsgType.Unrecognized) && x.ActualGlobalIndex >= FrsAms.GlobalStIndex
                && x.ActualGlobalIndex <= iSpTestInd);

                if (errRecoveryMsg != null)
                {
                    // The duration runs from the GoodCRC start to the recovery message's stop, and
                    // both limits are exclusive. For example, GoodCRC at 2.100 and recovery ending
                    // at 2.530 give 0.430, which is checked against tPSSourceOn_Min and
                    // tPSSourceOn_Max. The range in the text is printed as 0.39 and 0.48.
                    double packetTimeDuration = errRecoveryMsg.dStopTime - GoodCrc.dStartTime;
                    if (packetTimeDuration > PDSpecLimits.tPSSourceOn_Min && packetTimeDuration < PDSpecLimits.tPSSourceOn_Max)
                    {
                        asrt2.UpdateTestDesc(string.Format("Error Recovery is detected within the expected time : ({0}~{1})s. Obtained time duration: {2:#0.###}s at protocol index {3}"
                        , 0.39, 0.48, packetTimeDuration, errRecoveryMsg.ActualGlobalIndex), -1, false);
                        asrt2.UpdateTestResult(TestResult.OK);
                    }
                    else
                    {
                        asrt2.UpdateTestDesc(string.Format("Error Recovery is not detected within the expected time : ({0}~{1})s."
                        , 0.39, 0.48), -1, false);
                        asrt2.UpdateTestResult(TestResult.Incomplete);
                    }
                }
                else
                {
                    asrt2.UpdateTestDesc("Error Recovery is not detected", -1, false);
                    asrt2.UpdateTestResult(TestResult.Incomplete);
                }
            }
        }
        /// <summary>
        /// Gives the same two assertions as ValidatePdSubStepsNew, but finds elements with
        /// GetObtIndex by message type and takes messages by position in MsgLst; each chkind output
        /// picks the element for the next check. Here error recovery is the last tester Soft Reset
        /// in range, and a missing or late one fails Assert2.
        /// </summary>
        public void ValidatePdSubSteps(TestCaseHelper.PDTestResult asrt1, TestCaseHelper.PDTestResult asrt2, AtomicMessageSequence FrsAms, List<PDMessage> MsgLst, int iSpTestInd)
        {
            //Tester heard the swap message .
            int FRSwap_Ind = FrsAms.ExpAMS.GetObtIndex(MsgType.Accept, out int chkind);
            PDMessage FrSwapMsg = MsgLst.ElementAtOrDefault(FRSwap_Ind);

            if (FrSwapMsg == null)
            {
                asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.", -1, false);
                asrt1.UpdateTestResult(TestResult.Fail);

                asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.", -1, false);
                asrt2.UpdateTestResult(TestResult.Fail);
            }
            else
            {
                asrt1.UpdateTestDesc(string.Format("Tester initiates a FR_Swap message {0} {1}.", UsbPDHelper.PacketDesc, FrSwapMsg.ActualGlobalIndex), -1, false);
                asrt1.UpdateTestResult(TestResult.OK);

                int iGoodCRC = FrsAms.ExpAMS.GetObtIndex(MsgType.GoodCRC, out chkind);
                AMSElement goodCrc = FrsAms.ExpAMS.AmsElement[chkind];

                if (goodCrc == null)
                {
                    asrt2.UpdateTestDesc("Accept message not recieved from the UUT.", -1, false);
                    asrt2.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    if (goodCrc.GoodCRCInd == -1)
                    {
                        asrt2.UpdateTestDesc("Tester does not reply with a GoodCRC message.", -1, false);
                        asrt2.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        // The two PS_RDY lookups differ only in the extra true flag, which gives
                        // separate elements for the DUT's PS_RDY and the tester's PS_RDY.
                        int GoodCrcPsRdy = FrsAms.ExpAMS.GetObtIndex(MsgType.PS_RDY, out chkind, true);
                        AMSElement GoodCrcPsRdyEl = FrsAms.ExpAMS.AmsElement[chkind];

                        int GoodCrcPsRdy2 = FrsAms.ExpAMS.GetObtIndex(MsgType.PS_RDY, out chkind, true, true);
                        AMSElement GoodCrcPsRdyEl2 = FrsAms.ExpAMS.AmsElement[chkind];

                        PDMessage PsRdyDUT = MsgLst.ElementAtOrDefault(GoodCrcPsRdyEl.ObtainedPDMsgIndex);
                        PDMessage PsRdyPD = MsgLst.ElementAtOrDefault(GoodCrcPsRdyEl2.ObtainedPDMsgIndex);

                        if (PsRdyDUT == null)
                        {
                            asrt2.UpdateTestDesc("DUT does not initiate PS_RDY message", -1, false);
                            asrt2.UpdateTestResult(TestResult.Incomplete);
                        }
                        else
                        {
                            if (GoodCrcPsRdyEl.GoodCRCInd == -1)
                            {
                                asrt2.UpdateTestDesc("Tester does not reply with GoodCRC message upon reciept of PS_RDY message", -1, false);
                                asrt2.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                PDMessage GoodCrcPs = MsgLst.ElementAtOrDefault(GoodCrcPsRdyEl.GoodCRCInd);
                                if (PsRdyPD == null)
                                {
                                    asrt2.UpdateTestDesc("Tester does not send PS_RDY message.", -1, false);
                                    asrt2.UpdateTestResult(TestResult.OK);
                                }
                                else
                                {
                                    asrt2.UpdateTestDesc(string.Format("Tester sends a PS_RDY message {0} {1}", UsbPDHelper.PacketDesc, PsRdyPD.ActualGlobalIndex), -1, false);
                                    asrt2.UpdateTestResult(TestResult.Fail);
                                }

                                // Runs after the tester PS_RDY outcome, so Assert2 is updated a
                                // second time from the Soft Reset timing.
                                PDMessage errRecoveryMsg = MsgLst.FindLast(x => x.msgTypeSec == MsgTypeSec.SoftReset &&
                                x.ActualGlobalIndex >= FrsAms.GlobalStIndex && x.ActualGlobalIndex <= iSpTestInd
                                && x.IsTesterMsg);

                                if (errRecoveryMsg != null)
                                {
                                    double packetTimeDuration = errRecoveryMsg.dStopTime - GoodCrcPs.dStartTime;
                                    if (packetTimeDuration > PDSpecLimits.tPSSourceOn_Min && packetTimeDuration < PDSpecLimits.tPSSourceOn_Max)
                                    {
                                        asrt2.UpdateTestDesc(string.Format("Tester sends a FRSwapErrorRecoveryMsg message within the expected time .Obtained time duration: {0:#0.###}ms "
                                        , packetTimeDuration), -1, false);
                                        asrt2.UpdateTestResult(TestResult.OK);
                                    }
                                    else
                                    {
                                        asrt2.UpdateTestDesc(string.Format("Tester does not send a FRSwapErrorRecoveryMsg message within the expected time . obtained time duration: {0:#0.###}ms "
                                        , packetTimeDuration), -1, false);
                                        asrt2.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    asrt2.UpdateTestDesc("Tester does not send FRSwapErrorRecoveryMsg message.", -1, false);
                                    asrt2.UpdateTestResult(TestResult.Fail);
                                }
                            }
                        }
                    }
                }
            }
        }
        //Below function is used to configure things at a receipt of PDC among others.
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp msgGrp_AfterPDC = new FwMsgGrp();
            msgGrp_AfterPDC.cfgType = FwMsgCfgType.Not_Ordered;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            try
            {
                // Fills fRSReqdCurr by reference. If it stays null, the .Value read in the loop
                // below throws, and the catch keeps the partly built group.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSource(ObjTestResults, ref fRSReqdCurr);

                List<PowerProfile> templist = new List<PowerProfile>();
                Dictionary<int, VIFComplexType> lstVIFCompType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSinkPDO();

                // Each UUT sink PDO in the VIF becomes one profile built from its maximum voltage,
                // maximum operational current and supply type; the list becomes the source
                // capabilities the tester sends.
                foreach (KeyValuePair<int, VIFComplexType> pair in lstVIFCompType)
                {
                    VIFComplexType currTypePDO = pair.Value;

                    VIFElementClass CV_element = currTypePDO.GetVifElement(USB_PD_Module_C2_Enums.MaximumVoltage);
                    VIFElementClass OV_element = currTypePDO.GetVifElement(USB_PD_Module_C2_Enums.OperationalCurrentMaximum);
                    PowerSupplyType psType = (PowerSupplyType)currTypePDO.GetVifElement(USB_PD_Module_C2_Enums.PowerSupplyType);


                    PowerProfile profileData = m_ObjPD2Helper.UpdateSinkPDOProfile(CV_element.DecodedVal,
                        OV_element.DecodedVal, true, psType, true, false, false, false, fRSReqdCurr.Value);

                    templist.Add(profileData);
                }
                m_ObjConfHelp.CapabilityResp_Src_PDO = templist;

                // Role is false for testCondIter 0 and true for 1. The external power connector is
                // set to Role, switched to !Role before the FR Swap waits, and set back to Role
                // afterwards.
                bool Role = false;
                if (testCondIter == 1)
                {
                    Role = true;
                }

                // The only entry built with a true second flag; it carries the source capabilities
                // with TxTimer 1.
                FwMsgCfg msgdescForSet = new FwMsgCfg(false, true, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.CapabilityResp_Src_PDO);

                msgdescForSet.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgdescForSet.TxTimer = 1;
                msgGrp_AfterPDC.msgList.Add(msgdescForSet);

                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(Role);
                // msgdesc was created before the try and is reused here for the first power
                // connector step; each later step gets a new FwMsgCfg.
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                //Set CLine
                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // 550 and 52 are passed as given for the CC line FR Swap detection threshold. FR
                // swap then stays disabled until the last entry enables it.
                m_ObjConfHelp.m_objPDCtrl.CClineThresholdfor_FRswapDetection(550, 52, false);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(false);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // A timestamp marker with TxTimer 1000 is followed by a PS_RDY setup of the
                // start-timeout type that passes 393.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                msgdesc.TxTimer = 1000;
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                //PS_RDY transmission from the Tester to UUT.
                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PD3_FR_Swap_PS_RDY_On_Start_Timeout, true, true, 393, true, true);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.Disable_Bootup_Sel_Cap_after_PR_SWAP }, false, false);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Configures one PS_RDY not to be sent. Validation then fails Assert2 when a
                // tester PS_RDY appears in the FR_Swap AMS.
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.PS_RDY, VDM_CMD.Exit, false);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(!Role);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);


                //FRSwap signal from UUT
                for (int iInd = 0; iInd < 2; iInd++)
                {
                    msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    msgdesc.TxTimer = 30000;
                    msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgGrp_AfterPDC.msgList.Add(msgdesc);
                }

                //PS_RDY transmission from the Tester to UUT.
                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // A second PS_RDY setup of the same type passes 5 instead of 393. After it, the
                // disable list is cleared and the connector returned to Role before FR swap is
                // enabled.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PD3_FR_Swap_PS_RDY_On_Start_Timeout, true, true, 5, true, true);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true, false);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(Role);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);

                msgdesc = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(true);
                msgdesc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_AfterPDC.msgList.Add(msgdesc);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Assigned outside the try, so it is set after an exception as well, and communication
            // is re-enabled on every path.
            m_ObjConfHelp.MessageGroup_AfterPDC = msgGrp_AfterPDC;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }
    }
}
