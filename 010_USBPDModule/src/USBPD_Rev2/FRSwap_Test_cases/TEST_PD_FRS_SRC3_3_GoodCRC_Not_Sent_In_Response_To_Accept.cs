/*
 * Runs an FR Swap check in which the tester turns GoodCRC sending off before the swap, then grades
 * the UUT's Accept retries and the Hard Reset that follows. PreConfigure screens the UUT by device
 * type and VIF fields, and can end the run as INCONCLUSIVE or not applicable. Configure either
 * hands the run to firmware test conditions or builds the post-contract message group itself
 * through ConstructAfterPDCMessageGroup. That group is an ordered, timed list of tester control
 * entries that switch external power, arm FR swap detection and toggle GoodCRC sending. Validate
 * runs the firmware DC condition and the base checks. Unless Check_PC_CP_Assertion returns true,
 * ValidationChanges_FirmwareConfig then finds, for each PD mode, the FR_Swap AMS or its fallback
 * markers and fills two assertions through the PD and VBUS sub-step helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using System.Windows;
using NorveVo.AMS_validation;
using NorveVo;
using TestCaseHelper;
namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// Keeps state across the PreConfigure, Configure, ConstructAfterPDCMessageGroup and Validate
    /// overrides, so the fields below carry decisions from one phase into the next.
    /// </summary>
    class TEST_PD_FRS_SRC3_3_GoodCRC_Not_Sent_In_Response_To_Accept : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Power interruption capability passed to the firmware AC and DC conditions and tested by
        /// Configure. It starts at NoInterruption_Possible and is replaced from VIF only for a port
        /// product whose DataSwpA is HOST; a missing VIF value is then read as Not_Available.
        /// </summary>
        PowerInterruptionAvailable? PowIntrAvail;
        /// <summary>
        /// FR swap capability that IsFRSwapSupportedAsInitialSource fills through ref in
        /// ConstructAfterPDCMessageGroup. Its value is copied into every generated source profile,
        /// so it must hold a value before the PDO loop reads .Value.
        /// </summary>
        FRSwap? fRSReqdCurr = null;
        /// <summary>
        /// Configure sets this to 1 only for interruption modes other than
        /// Only_Interruption_Before_Swap and Possible_Interruption_During_Swap.
        /// ConstructAfterPDCMessageGroup reads it to pick the polarity of its three
        /// ControlExternalPowerConnector calls.
        /// </summary>
        int testCondIter = 0;
        /// <summary>
        /// Holds the return of ExecuteFRSwap_DC_TestCondition, which Validate calls for
        /// firmware-run cases.
        /// </summary>
        bool isDCExecuted = false;
        public TEST_PD_FRS_SRC3_3_GoodCRC_Not_Sent_In_Response_To_Accept(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The test runs in PD3 mode. IsFWImple marks test cases listed in FwImpTestCases, and
            // Configure and Validate use it to choose the firmware path over the locally built
            // message group.
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);

            // Until PreConfigure replaces it, this default makes the first availability check
            // there end the run as INCONCLUSIVE.
            PowIntrAvail = PowerInterruptionAvailable.NoInterruption_Possible;
        }

        public override bool PreConfigure()
        {
            bool ret = false;
            try
            {
                // The condition holds when the DUT type is Source, Dual or Sink. Any other type is
                // reported as not applicable in the else branch.
                if (!(ModuleHelper.DUTType_P1 != USBPDDeviceType.Source &&
                    ModuleHelper.DUTType_P1 != USBPDDeviceType.Dual) || ModuleHelper.DUTType_P1 == USBPDDeviceType.Sink) // To execute test case for DRP Types or Sink/Source Types
                {
                    // A missing FR_Swap_Caps_Static stays null here and is caught by the HasValue
                    // test below.
                    FRSwap? fRSReqd = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap_Caps_Static);
                    // Product type and DataSwpA fall back to Undefined and BOTH when absent.
                    // Either fallback keeps the interruption value from being read from VIF, so it
                    // stays at its constructor default.
                    VIF_Product_Type? Product_Type = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.Product_Type) ?? VIF_Product_Type.Undefined;
                    Status DataSwpA = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DataSwpA) ?? Status.BOTH;
                    if (Product_Type == VIF_Product_Type.Port_Product && DataSwpA == Status.HOST)
                    {
                        PowIntrAvail = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Power_Interruption_Available) ?? PowerInterruptionAvailable.Not_Available; //Non Hub UUT + Host Definition
                    }

                    // A null capability, or an interruption value of Not_Available or
                    // NoInterruption_Possible, ends the run as INCONCLUSIVE with ret left false.
                    if (!fRSReqd.HasValue || PowIntrAvail == PowerInterruptionAvailable.Not_Available || PowIntrAvail == PowerInterruptionAvailable.NoInterruption_Possible)
                    {
                        this.ObjTestResults.UpdateTestResult(TestResult.INCONCLUSIVE);
                        this.ObjTestResults.UpdateTestDesc($"VIF fields {USB_PD_Module_C2_Enums.FR_Swap_Caps_Static.DeclaredName()} or {USB_PD_Module_C2_Enums.Power_Interruption_Available.DeclaredName()} is not available", -1, false);
                    }
                    else if (fRSReqd == FRSwap.NoSupport || PowIntrAvail == PowerInterruptionAvailable.NoInterruption_Possible)
                    {
                        this.ObjTestResults.UpdateTestResult(TestResult.INCONCLUSIVE);
                        this.ObjTestResults.UpdateTestDesc($"VIF fields {USB_PD_Module_C2_Enums.FR_Swap_Caps_Static.DeclaredName()} is set to 00b or " +
                       $"{USB_PD_Module_C2_Enums.Power_Interruption_Available.DeclaredName()} is set to No_Interruption_Possible", -1, false);
                    }
                    else
                    {
                        // Only a UUT that passes both checks reaches base PreConfigure. The
                        // streamer sub-sampling ratio then comes from SetSamplingRatio called with
                        // 50, false and 100.
                        ret = base.PreConfigure();
                        this.m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50, false, 100);
                    }
                }
                else //Not for source only types
                {
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestResults);
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
            // Exceptions are logged and swallowed, so a failure inside the try also returns false.
            return ret;
        }
        public override bool Configure()
        {
            bool ret = false;
            try
            {
                // Without the PDM FR Swap board the run ends as INCONCLUSIVE, which in turn makes
                // the check after the catch skip CC/CP validation.
                if (ModuleHelper.IsPDMFrSwapBoardConnected)
                {
                    if (IsFWImple)
                    {
                        // The firmware path sends the AC test condition for the current
                        // interruption mode. ret is set to true before base.Configure runs, so the
                        // method's result depends only on the AC condition.
                        if (m_ObjPD2Helper.ExecuteFRSwap_AC_TestCondition(PowIntrAvail))
                        {
                            ret = true;
                            base.Configure();
                        }
                        else
                        {
                            // A false return from the AC condition is recorded as NOT_DONE with a
                            // request to connect the box.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_DONE);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case", -1, false);
                        }

                    }
                    else
                    {
                        // These two interruption modes leave testCondIter at 0, so the built group
                        // runs its power commands with disableVbus false. The tester-field
                        // validation is given zeros before base.Configure.
                        if (PowIntrAvail == PowerInterruptionAvailable.Only_Interruption_Before_Swap || PowIntrAvail == PowerInterruptionAvailable.Possible_Interruption_During_Swap)
                        {
                            ConstructAfterPDCMessageGroup();
                            TesterFields_Validation c = new TesterFields_Validation(0, 0, 0);
                            m_ObjPD2Helper.UpdateTesterField_BU_Validation(c);
                            ret = base.Configure();
                        }
                        else
                        {
                            // Every other interruption mode sets testCondIter to 1 before the
                            // group is built, which flips disableVbus to true.
                            // MessageGroup_AfterPDC is first replaced with an empty group.
                            testCondIter = 1;
                            this.m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                            ConstructAfterPDCMessageGroup();
                            ret = base.Configure();
                        }
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case", -1, false);
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
            // This check runs after the catch, so INCONCLUSIVE set in PreConfigure or earlier in
            // this method still skips CC/CP validation.
            if (ObjTestCaseDetails.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
            {
                m_ObjPD2Helper.SkipCc_CpValidation();   //Not required in operational model, so ignoring evrything
            }
            return ret;
        }

        /// <summary>
        /// Builds the Initialization group that the tester runs after the power contract and stores
        /// it in MessageGroup_AfterPDC. Each step calls an m_objPDCtrl method that fills
        /// m_databuffer_PDC, and that buffer is copied into a fresh FwMsgCfg right after the call,
        /// so a step and its copy must stay together and in this order. Most entries use TxTimer 1;
        /// the entry after GoodCRC is enabled uses 50 and each of the two timestamp waits uses
        /// 30000.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp ret = new FwMsgGrp();
            ret.cfgType = FwMsgCfgType.Initialization;
            //For resetting any cc/cp params between test cases
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            // This entry is created before the try but is filled only after the source
            // capabilities entry; it carries the first external power command.
            FwMsgCfg msgCfg = new FwMsgCfg(false);
            try
            {
                // Sets fRSReqdCurr through ref. If it stays null, the .Value read in the loop
                // throws; the catch logs the exception, and the partly built group is still
                // stored.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSource(ObjTestResults, ref fRSReqdCurr);

                List<PowerProfile> pp = new List<PowerProfile>();
                // Each sink PDO from the UUT's VIF supplies its maximum operating current, maximum
                // voltage and supply type, decoded from VIF elements, to shape one profile.
                foreach (var kvp in ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO())
                {
                    var kvValue = kvp.Value;
                    VIFElementClass cur = kvValue.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Operating_Current10ma_10);
                    VIFElementClass vol = kvValue.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Voltage_Snk);
                    PowerSupplyType pst = kvValue.GetVifElement(USB_PD_Module_C2_Enums.Power_Supply_Type_8);
                    // Each sink PDO from VIF is turned into a profile; frSwapCap follows the FR
                    // swap capability found above.
                    var profile = m_ObjPD2Helper.UpdateSinkPDOProfile(cur.DecodedVal, vol.DecodedVal, powerSupplyType: pst, isExtPwr: false, isUSBCommnCap: false, frSwapCap: fRSReqdCurr.Value);
                    pp.Add(profile);
                }
                // The profiles become the tester's source capabilities, so the capabilities the
                // tester advertises follow the UUT's own sink PDOs.
                m_ObjConfHelp.CapabilityResp_Src_PDO = pp;
                bool disableVbus = false;
                // disableVbus sets the polarity of the three power connector calls. With
                // testCondIter 0 they run false, true, false; with testCondIter 1 they run true,
                // false, true.
                if (testCondIter == 1)
                {
                    disableVbus = true;
                }

                // The (false, true) entry carries the source capability control data that
                // SetSourceCapabilities writes into the buffer.
                FwMsgCfg msgCfg1 = new FwMsgCfg(false, true);
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.CapabilityResp_Src_PDO);
                msgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg1.TxTimer = 1;
                ret.msgList.Add(msgCfg1);

                // This is the first power command and uses disableVbus as it is.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(disableVbus); //To keep VBUS connected for few test cases

                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);
                msgCfg = new FwMsgCfg(false);
                
                // Sets the CC line threshold used for FR swap signal detection, with the arguments
                // 550, 52 and false.
                m_ObjConfHelp.m_objPDCtrl.CClineThresholdfor_FRswapDetection(550, 52, false);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false);
                // Detection stays disabled until the last entry, so the setup steps in between
                // cannot trigger it.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(false); // Disable PP_5V0FaultOccuranceForMaxDetection interrupt
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);

              

                // Unlike the control entries, this entry is given a message header:
                // Sink_Capabilities on SOP0, with 2, 0 and false passed to UpdateHeader.
                msgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP0, false);
                msgCfg.UpdateHeader(MsgType.Data_Sink_Capabilities,

                    2, 0, false);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);

                

                msgCfg = new FwMsgCfg(false);
                // GoodCRC sending is allowed during setup. This entry waits 50 timer units before
                // the next step.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(crc_allow_snd: true, NumberOfMsg_toStop: false, msgHdr_data: false);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 50;
                ret.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false);
                // The second power command is the inverse of the first.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(!disableVbus);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);

                // Two timestamp assertion entries, each with TxTimer 30000, give the longest waits
                // in the group before the FR swap stage.
                for (int i = 0; i < 2; i++)
                {
                    msgCfg = new FwMsgCfg(false);
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    msgCfg.TxTimer = 30000;
                    msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    ret.msgList.Add(msgCfg);
                }
                msgCfg = new FwMsgCfg(false);
                // GoodCRC sending is turned off just before power is switched. The UUT's messages
                // after the FR_Swap, its Accept included, then get no GoodCRC, and the validation
                // methods expect retries and a Hard Reset.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(crc_allow_snd: false, NumberOfMsg_toStop: false, msgHdr_data: false);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false);
                // The third power command returns to disableVbus; with testCondIter 0 this is the
                // false that follows true.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(disableVbus); //Required to micro sec timing
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false);
                // FR swap detection is enabled as the last step, after power has been switched.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(true);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgCfg.TxTimer = 1;
                ret.msgList.Add(msgCfg);
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
            // The group is stored even after an exception and holds the entries added up to that
            // point. The method returns true in every case.
            m_ObjConfHelp.MessageGroup_AfterPDC = ret;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        public override PDTestResult Validate()
        {
            // res is the PD3 node returned to the caller, and genrict collects the per-mode
            // firmware results under it.
            PDTestResult res = new PDTestResult("PD3 Mode", "");
            PDTestResult genrict = new PDTestResult(TestValidationPriority.MainCharacteristics);
            try
            {
                if (IsFWImple)
                {
                    // On the firmware path the DC condition runs before base.Validate, and PreVal
                    // registers step 2 for each PD mode.
                    isDCExecuted = m_ObjPD2Helper.ExecuteFRSwap_DC_TestCondition(PowIntrAvail);
                    PreVal();
                }
                base.Validate();
                // When the CC/CP assertion check returns true, validation ends with res alone and
                // the mode results are not added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(res))
                {
                    return res;
                }
                if (IsFWImple)
                {
                    // genrict is passed by ref and comes back as the same node, now holding one
                    // child per PD mode.
                    ValidationChanges_FirmwareConfig(ref genrict);
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
            // On the non-firmware path genrict is added with no children.
            res.AddTest(genrict);
            return res;
        }
		
        /// <summary>
        /// For each PD mode in DictPDModeIndex, narrows the captured AMS and packet lists to that
        /// mode's start and stop indices. It then grades assertion 1 (FR swap and VBUS) and
        /// assertion 2 (PD message steps) and adds both under a node named after the mode's test
        /// condition.
        /// </summary>
        private PDTestResult ValidationChanges_FirmwareConfig(ref PDTestResult SelectedTestCond)
        {
            // allModes keeps the caller's node because the loop reuses SelectedTestCond for each
            // mode's node. Restoring it at the end hands the caller back that same node, now
            // holding the mode results.
            PDTestResult allModes = SelectedTestCond;
            try
            {
                // MaxPktWaitTimeOut is set to 500 before any lookups run.
                m_ObjConfHelp.MaxPktWaitTimeOut = 500;
                var totAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var pdModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                var totPktList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAms = 0;
                int iSpAms = 0;
                int iStPkt = 0;
                int iSpPkt = 0;
                PD_Spec_Revision revision = PD_Spec_Revision.PD_3_0;
                // One test condition result is built per supported PD mode and, with its checks,
                // added to the node the caller passed in.
                for (int i = 0; i < pdModes.Count; i++)
                {

                    iStAms = -1;
                    revision = pdModes[i].Value.rev;
                    iSpAms = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAms, out iSpAms, totAmsList);

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStPkt, out iSpPkt, totPktList);

                    // CurrentIterationDetails bounds this mode's packets and AMS entries; its
                    // msgList is the packet window searched below.
                    var ckList = new CurrentIterationDetails(totPktList, iStPkt, iSpPkt, totAmsList, iStAms, iSpAms);
                    var SelPktList = ckList.msgList;


                    SelectedTestCond = new PDTestResult(pdModes[i].Value.TestConditionName, "");

                    PDTestResult Assert1 = new PDTestResult("FR Swap AMS Check and VBUS electrical steps", "TEST.PD.FRS.SRC3.3#1");
                    PDTestResult Assert2 = new PDTestResult("PD Message steps", "TEST.PD.FRS.SRC3.3#2");

                    int checkID = 1;
                    int iStAMS = 0;
                    int iSpAMS = 0;

                    // checkID 1 is also the message ID that the fallback VDM search matches when
                    // no FR_Swap AMS is found.
                    AtomicMessageSequence FRSwapAms = m_ObjPD2Helper.FindAMSForCheckID(SelectedTestCond, checkID, ckList,
                            out iStAMS, out iSpAMS, amsName: AMSName.FR_SWAP_Port_Power_Role);

                    // With an FR_Swap AMS found, two common validations are put on the ignore
                    // list. One is GoodCRC matching for a Displayport_Status_Update VDM initiator
                    // ACK inside this AMS; the other is the GoodCRC check in the PC/CP response.
                    if (FRSwapAms != null)
                    {
                        
                            ComValIgnMod objComVal = new ComValIgnMod(FRSwapAms.AmsIndex, true,
                                    CommonValTypeEn.GCRC_If_No_AMS_Match_For_CC_Message,
                                    false, null, false, AMSName.FR_SWAP_Port_Power_Role,
                                    MsgType.Vendor_Defined_Message, VDM_CMD.Displayport_Status_Update, VDM_CMD_Type.Initiator_ACK);
                            m_ObjPD2Helper.IgnoreList.Add(objComVal);

                            ComValIgnMod objComVal2 = new ComValIgnMod(true, true,
                                    CommonValTypeEn.Check_GCRC_In_PC_Cp_Response);
                            m_ObjPD2Helper.IgnoreList.Add(objComVal2);
                            
                            // The reference points are the last tester DISABLE_VBUS packet and the
                            // last UUT FR_SWAP_Signal packet, each at or before the AMS start
                            // index.
                            var sigmsg = SelPktList.FindLast(x => x.msgTypeSec == MsgTypeSec.DISABLE_VBUS && x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && x.IsTesterMsg);
                            var sigmsg2 = SelPktList.FindLast(x => x.msgTypeSec == MsgTypeSec.FR_SWAP_Signal && x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && !x.IsTesterMsg);

                            // A missing DISABLE_VBUS gives WARNING on both assertions, and a
                            // missing signal gives FAIL on both. A gap of 60 or more in dStartTime
                            // units gives WARNING, and only a smaller gap passes assertion 1 and
                            // runs the sub-steps. For example, DISABLE_VBUS at 12.0000 and the
                            // signal at 12.0001 leave a gap of 0.0001, which passes.
                            if (sigmsg != null)
                            {
                                if (sigmsg2 != null)
                                {
                                    if (Math.Abs(sigmsg2.dStartTime - sigmsg.dStartTime) < 60)
                                    {
                                        Assert1.UpdateTestDesc($"FR Swap Signal recieved within 60seconds {UsbPDHelper.PacketDesc} {sigmsg2.ActualGlobalIndex}");
                                        Assert1.UpdateTestResult(TestResult.PASS);
                                        // The PD sub-steps can overwrite the PASS just set on
                                        // assertion 1 and set assertion 2; the VBUS sub-step only
                                        // adds descriptions.
                                        ValidatePdSubStepsNew(Assert1, Assert2, FRSwapAms, ckList);
                                        ValidateVbusSubSteps(Assert1, sigmsg2, sigmsg);
                                    }
                                    else
                                    {
                                        Assert1.UpdateTestDesc($"FR Swap signal is not recieved within 60seconds..");
                                        Assert1.UpdateTestResult(TestResult.WARNING);
                                        Assert2.UpdateTestDesc($"FR Swap signal is not recieved within 60seconds..");
                                        Assert2.UpdateTestResult(TestResult.WARNING);
                                    }
                                }
                                else
                                {
                                    Assert1.UpdateTestDesc($"FR Swap signal is not recieved.");
                                    Assert1.UpdateTestResult(TestResult.FAIL);
                                    Assert2.UpdateTestDesc($"FR Swap signal is not recieved.");
                                    Assert2.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                Assert1.UpdateTestDesc("Tester does not operate power disconnection.");
                                Assert1.UpdateTestResult(TestResult.WARNING);
                                Assert2.UpdateTestDesc($"Tester does not operate power disconnection.");
                                Assert2.UpdateTestResult(TestResult.WARNING);
                            }
                    }
                    else
                    {
                        // Without an FR_Swap AMS, a Structured_VDM with secondary type 0xB3 and
                        // message ID equal to checkID marks the point from which
                        // GetFRswap_timingMessage searches.
                        var dpsMsg = ckList.msgList.Find(x => x.msgType == MsgType.Structured_VDM && (int)x.msgTypeSec == 0xB3 && x.msgID == checkID);

                        

                        if (dpsMsg != null)
                        {
                            // The first lookup fills the power disconnection role and the second
                            // the FR swap signal role, matching the order in which they are passed
                            // to ValidateVbusSubSteps.
                            var fwswpsig = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(ckList.msgList, true, true, dpsMsg.ActualGlobalIndex);
                            if (fwswpsig != null)
                            {
                                var sigmsg2 = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(ckList.msgList, false, false, dpsMsg.ActualGlobalIndex);
                                if (sigmsg2 != null)
                                {
                                    // The same 60-unit gap test as the AMS path applies, measured
                                    // from the disconnection reference to the signal.
                                    if (Math.Abs(sigmsg2.dStartTime - fwswpsig.dStartTime) < 60)
                                    {
                                        Assert1.UpdateTestDesc($"FR Swap Signal recieved within 60seconds {UsbPDHelper.PacketDesc} {sigmsg2.ActualGlobalIndex}");
                                        Assert1.UpdateTestResult(TestResult.PASS);
                                        // The FR_Swap message is searched for from the signal's
                                        // global index. The PD and VBUS sub-steps run only if the
                                        // message found is an FR_Swap.
                                        var FrSig = new ValidateMsgSeq(MsgType.FR_Swap, true, 0, SOP_TYPE.SOP0, sigmsg2.ActualGlobalIndex, MsgTypeSec.DISPLAYPORT_CONFIGURATIONS_HPD_STATE);
                                        var msg = m_ObjPD2Helper.GetPDMsgFromList(ckList.msgList, FrSig, FrSig.iPktIndex);
                                        if (msg != null && msg.msgType == MsgType.FR_Swap)
                                        {
                                            ValidatePdSubStepsUsingPDMsg(Assert1, Assert2, msg, ckList);
                                            ValidateVbusSubSteps(Assert1, sigmsg2, fwswpsig);
                                        }
                                    }
                                    else
                                    {
                                        Assert1.UpdateTestDesc($"FR Swap signal is not recieved within 60seconds..");
                                        Assert1.UpdateTestResult(TestResult.WARNING);
                                        Assert2.UpdateTestDesc($"FR Swap signal is not recieved within 60seconds..");
                                        Assert2.UpdateTestResult(TestResult.WARNING);
                                    }
                                }
                                else
                                {
                                    Assert1.UpdateTestDesc($"FR Swap signal is not recieved.");
                                    Assert1.UpdateTestResult(TestResult.FAIL);
                                    Assert2.UpdateTestDesc($"FR Swap signal is not recieved.");
                                    Assert2.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                Assert1.UpdateTestDesc("Tester does not operate power disconnection.");
                                Assert1.UpdateTestResult(TestResult.WARNING);
                                Assert2.UpdateTestDesc($"Tester does not operate power disconnection.");
                                Assert2.UpdateTestResult(TestResult.WARNING);
                            }
                            

                        }
                        else
                        {
                            // With no marker VDM the disconnection cannot be located, and both
                            // assertions get WARNING.
                            var msg = $"Tester failed to disconnect the power. Kindly check trace and confirm the failure";
                            Assert1.UpdateTestDesc(msg);
                            Assert1.UpdateTestResult(TestResult.WARNING);
                            Assert2.UpdateTestDesc(msg);
                            Assert2.UpdateTestResult(TestResult.WARNING);
                        }
                    }
                    // Both assertions are attached to the mode node whatever their outcome, and
                    // the mode node is attached to the caller's node.
                    SelectedTestCond.AddTest(Assert1);
                    SelectedTestCond.AddTest(Assert2);
                    allModes.AddTest(SelectedTestCond);
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
            SelectedTestCond = allModes;
            return SelectedTestCond;
        }

        /// <summary>
        /// Grades the AMS path. Expected element 0 is taken as the tester's FR_Swap and element 1
        /// as the UUT's Accept, each resolved to a captured message through ObtainedPDMsgIndex.
        /// </summary>
        public void ValidatePdSubStepsNew(PDTestResult asrt1, PDTestResult asrt2, AtomicMessageSequence FrsAms, CurrentIterationDetails currentIterationDetails)
        {
            try
            {
                var obtPdmsgIndex = FrsAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                var Frspdmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtPdmsgIndex);
                // With no captured FR_Swap, both assertions get WARNING, because the Accept cannot
                // be judged without it.
                if (Frspdmsg == null)
                {
                    asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.");
                    asrt1.UpdateTestResult(TestResult.WARNING);
                    asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.");
                    asrt2.UpdateTestResult(TestResult.WARNING);
                }
                else
                {
                    asrt1.UpdateTestDesc($"Tester initiates a FR_Swap message {UsbPDHelper.PacketDesc} {Frspdmsg.ActualGlobalIndex}.");
                    asrt1.UpdateTestResult(TestResult.PASS);

                    // Fewer than two expected elements, or no captured Accept, fails assertion 2.
                    if (FrsAms.ExpAMS.AmsElement.Count >= 2)
                    {
                        var obtPdmsgIndex1 = FrsAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        var Mspdmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtPdmsgIndex1);
                        if (Mspdmsg != null)
                        {
                            // A negative GoodCRCInd means no GoodCRC was matched to the Accept,
                            // the condition this test sets up. A matched GoodCRC gives WARNING
                            // instead.
                            if (FrsAms.ExpAMS.AmsElement[1].GoodCRCInd < 0)
                            {
                                // The Accept must show exactly nRetryCount_3_0 retries before the
                                // Hard Reset is looked for; any other count fails.
                                if (FrsAms.ExpAMS.AmsElement[1].RetryCount == PDSpecLimits.nRetryCount_3_0)
                                {
                                    // The ErrorRecovery AMS with HARD_RESET is searched within
                                    // this iteration's AMS start and stop indices.
                                    var rsthrdParam = new GetDesiredAMS_Param(currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList, AMSName.ErrorRecovery,
                           SOP_TYPE.HARD_RESET);
                                    var rsthrdResp = m_ObjPD2Helper.GetDesiredAMS(rsthrdParam);
                                    // A missing AMS, an empty element list or an uncaptured Hard
                                    // Reset each fail assertion 2 with the same message.
                                    if (rsthrdResp != null)
                                    {
                                        if (rsthrdResp.ExpAMS.AmsElement.Count > 0)
                                        {
                                            var pdmsgIndex = rsthrdResp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                            var pdmsg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pdmsgIndex);
                                            if (pdmsg1 != null)
                                            {
                                                // The gap runs from the captured Accept's stop time
                                                // to the Hard Reset's start and must be under the
                                                // absolute value of 1.1 plus tProtErrHardReset_ms.
                                                // For example, an Accept ending at 3.200 and a Hard
                                                // Reset starting at 3.205 give 0.005, which is
                                                // compared with that limit.
                                                var diff = Math.Abs(pdmsg1.dStartTime - Mspdmsg.dStopTime);
                                                var treset = Math.Abs(1.1 + PDSpecLimits.tProtErrHardReset_ms);
                                                if (diff < treset)
                                                {
                                                    asrt2.UpdateTestDesc($"{MsgType.Hard_Reset.DeclaredName()} is detected within the expected time:{Math.Round(treset, 3)}  , obtained time:{Math.Round(diff, 3)}S");
                                                    asrt2.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    asrt2.UpdateTestDesc($"{MsgType.Hard_Reset.DeclaredName()} is not detected within the expected time , obtained time:{Math.Round(diff, 3)}S");
                                                    asrt2.UpdateTestResult(TestResult.FAIL);
                                                }
                                            }
                                            else
                                            {
                                                asrt2.UpdateTestDesc($"DUT failed to initiate {MsgType.Hard_Reset.DeclaredName()} message at protocol index {Mspdmsg.ActualGlobalIndex}");
                                                asrt2.UpdateTestResult(TestResult.FAIL);
                                            }
                                        }
                                        else
                                        {
                                            asrt2.UpdateTestDesc($"DUT failed to initiate {MsgType.Hard_Reset.DeclaredName()} message at protocol index {Mspdmsg.ActualGlobalIndex}");
                                            asrt2.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        asrt2.UpdateTestDesc($"DUT failed to initiate {MsgType.Hard_Reset.DeclaredName()} message at protocol index {Mspdmsg.ActualGlobalIndex}");
                                        asrt2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                else
                                {
                                    asrt2.UpdateTestDesc($"Retry count of {MsgType.Accept.DeclaredName()} message is not equal to {PDSpecLimits.nRetryCount_3_0}.");
                                    asrt2.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                asrt2.UpdateTestDesc($"Tester replies with a {MsgType.GoodCRC.DeclaredName()} message.");
                                asrt2.UpdateTestResult(TestResult.WARNING);
                            }
                        }
                        else
                        {
                            asrt2.UpdateTestResult(TestResult.FAIL);
                            asrt2.UpdateTestDesc($"DUT didn't respond with {MsgType.Accept.DeclaredName()} message for {MsgType.FR_Swap.DeclaredName()}");
                        }
                    }
                    else
                    {
                        asrt2.UpdateTestResult(TestResult.FAIL);
                        asrt2.UpdateTestDesc($"DUT didn't respond with {MsgType.Accept.DeclaredName()} message for {MsgType.FR_Swap.DeclaredName()}");
                    }
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
        }

        /// <summary>
        /// Grades the fallback path from a captured FR_Swap message instead of an AMS. It finds the
        /// response that follows the FR_Swap, counts the UUT Accept messages after it, then looks
        /// for the Hard Reset and times it.
        /// </summary>
        public void ValidatePdSubStepsUsingPDMsg(PDTestResult asrt1, PDTestResult asrt2, PDMessage frSwapPdMsg, CurrentIterationDetails currentIterationDetails)
        {
            try
            {
                if (frSwapPdMsg == null)
                {
                    asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.");
                    asrt1.UpdateTestResult(TestResult.WARNING);
                    asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.");
                    asrt2.UpdateTestResult(TestResult.WARNING);
                }
                else
                {
                    asrt1.UpdateTestDesc($"Tester initiates a FR_Swap message {UsbPDHelper.PacketDesc} {frSwapPdMsg.ActualGlobalIndex}.");
                    asrt1.UpdateTestResult(TestResult.PASS);

                    if (frSwapPdMsg != null)
                    {
                        

                            // The response search starts one index past the FR_Swap. A
                            // non-negative position is reported as the tester replying with
                            // GoodCRC, which gives WARNING.
                            ValidateMsgSeq FrsComp = new ValidateMsgSeq(MsgType.FR_Swap, 
                                true, 0, SOP_TYPE.SOP0,
                                frSwapPdMsg.ActualGlobalIndex + 1, 
                                MsgTypeSec.DISPLAYPORT_CONFIGURATIONS_HPD_STATE);

                            int position = -1;
                            var Frspdmsg = m_ObjPD2Helper.GetPDMsgResponseFromList(currentIterationDetails.msgList, FrsComp.iPktIndex, FrsComp, out position);


                            if (Frspdmsg != null)
                            {
                                int acceptCount = 0;
                                // Counting starts at msgList index FR_Swap global index plus 2.
                                // Non-atomic PR_Swap and VDM messages are skipped; among the rest,
                                // each UUT Accept adds one and the first other message stops the
                                // count. For example, FR_Swap at 40, its response at 41, UUT
                                // Accepts at 42, 43 and 44, then a Hard_Reset at 45 give
                                // acceptCount 3.
                                for (int i = frSwapPdMsg.ActualGlobalIndex + 2; i < currentIterationDetails.msgList.Count; i++)
                                {
                                    var pdmsg = currentIterationDetails.msgList[i];
                                    if(pdmsg.m_MsgCategory == MsgCatagory.AtomicMsg || 
                                        (pdmsg.msgType != MsgType.PR_Swap && pdmsg.msgType != MsgType.Vendor_Defined_Message))
                                    {
                                        if(pdmsg.msgType == MsgType.Accept && pdmsg.IsTesterMsg == false)
                                        {
                                            acceptCount++;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (position < 0)
                                {

                                    // The count must equal nRetryCount_3_0 exactly; more or fewer
                                    // fails assertion 2.
                                    if (acceptCount == PDSpecLimits.nRetryCount_3_0)
                                    {
                                        // The Hard Reset is searched from the response's global
                                        // index, and its start is timed against the response's
                                        // stop time with the same limit as the AMS path.
                                        var rstcheck = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP0, Frspdmsg.ActualGlobalIndex, MsgTypeSec.DISPLAYPORT_CONFIGURATIONS_HPD_STATE);
                                        var rstReq = m_ObjPD2Helper.GetPDMsgFromList(currentIterationDetails.msgList, rstcheck, rstcheck.iPktIndex, true);
                                        if (rstReq != null)
                                        {
                                            var diff = Math.Abs(rstReq.dStartTime - Frspdmsg.dStopTime);
                                            var treset = Math.Abs(1.1 + PDSpecLimits.tProtErrHardReset_ms);
                                            if (diff < treset)
                                            {
                                                asrt2.UpdateTestDesc($"{MsgType.Hard_Reset.DeclaredName()} is detected within the expected time:{Math.Round(treset, 3)}  , obtained time:{Math.Round(diff, 3)}S");
                                                asrt2.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                asrt2.UpdateTestDesc($"{MsgType.Hard_Reset.DeclaredName()} is not detected within the expected time , obtained time:{Math.Round(diff, 3)}S");
                                                asrt2.UpdateTestResult(TestResult.FAIL);
                                            }
                                        }
                                        else
                                        {
                                            asrt2.UpdateTestDesc($"DUT failed to initiate {MsgType.Hard_Reset.DeclaredName()} message at protocol index {Frspdmsg.ActualGlobalIndex}");
                                            asrt2.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        asrt2.UpdateTestDesc($"Retry count of {MsgType.Accept.DeclaredName()} message is not equal to {PDSpecLimits.nRetryCount_3_0}.");
                                        asrt2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                else
                                {
                                    asrt2.UpdateTestDesc($"Tester replies with a {MsgType.GoodCRC.DeclaredName()} message.");
                                    asrt2.UpdateTestResult(TestResult.WARNING);
                                }
                            }
                            else
                            {
                                asrt2.UpdateTestResult(TestResult.FAIL);
                                asrt2.UpdateTestDesc($"DUT didn't respond with {MsgType.Accept.DeclaredName()} message for {MsgType.FR_Swap.DeclaredName()}");
                            }
                        
                    }
                    else
                    {
                        asrt2.UpdateTestResult(TestResult.FAIL);
                        asrt2.UpdateTestDesc($"DUT didn't respond with {MsgType.Accept.DeclaredName()} message for {MsgType.FR_Swap.DeclaredName()}");
                    }

                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
        }

        /// <summary>
        /// Registers test step ID "2" for every PD mode key in the step metadata. Validate calls it
        /// only on the firmware path, after the DC condition.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var kvp in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {

                    objPDMTestStepMetaData.pdmTestStepConditions.Add(kvp.Key, new PDMStepID("2"));

                }


            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
        }
        /// <summary>
        /// Grades the same FR_Swap, Accept and Hard Reset chain as ValidatePdSubStepsNew, but
        /// resolves each message through GetObtIndex into a list and AMS bounds supplied by the
        /// caller. It uses a fixed limit of 1.115 for the Hard Reset gap and has no try/catch, so
        /// exceptions reach the caller.
        /// </summary>
        public void ValidatePdSubSteps(PDTestResult asrt1, PDTestResult asrt2, AtomicMessageSequence FrsAms, List<PDMessage> MsgLst,
            int iStAMS, int iSpAMS)
        {
            ///Sub Step 2.1
            ///Check for fr_Swap Message
            int ind = FrsAms.ExpAMS.GetObtIndex(MsgType.FR_Swap, out int exp, false);
            // ElementAtOrDefault returns null for an index outside the list, which is read as no
            // FR_Swap.
            var FrsMsg = MsgLst.ElementAtOrDefault(ind);
            if (FrsMsg == null)
            {
                asrt1.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt1.UpdateTestResult(TestResult.WARNING);
                asrt2.UpdateTestDesc("Tester does not send a FR_Swap message.");
                asrt2.UpdateTestResult(TestResult.WARNING);
            }
            else
            {
                asrt1.UpdateTestDesc($"Tester initiates a FR_Swap message {UsbPDHelper.PacketDesc} {FrsMsg.ActualGlobalIndex}.");
                asrt1.UpdateTestResult(TestResult.PASS);
                // exp from GetObtIndex selects the Accept element. Its ObtainedPDMsgIndex picks
                // the message whose stop time starts the Hard Reset gap.
                ind = FrsAms.ExpAMS.GetObtIndex(MsgType.Accept, out exp, false);
                var ams = FrsAms.ExpAMS.AmsElement[exp];
                var ExMsg = MsgLst.ElementAtOrDefault(ams.ObtainedPDMsgIndex);
                if (ams != null)
                {
                    // Only a GoodCRCInd of exactly -1 is read as no GoodCRC from the tester; any
                    // other value gives WARNING.
                    if (ams.GoodCRCInd == -1)
                    {
                        if (ams.RetryCount == PDSpecLimits.nRetryCount_3_0)
                        {
                            var rsthrdParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.ErrorRecovery,
                   SOP_TYPE.HARD_RESET);
                            var rsthrdResp = m_ObjPD2Helper.GetDesiredAMS(rsthrdParam);
                            ind = rsthrdResp.ExpAMS.GetObtIndex(MsgType.Hard_Reset, out exp);
                            var rstMsg = MsgLst.ElementAtOrDefault(ind);
                            var diff = Math.Abs(rstMsg.dStartTime - ExMsg.dStopTime);
                            if (diff < Math.Abs(1.115))
                            {
                                asrt2.UpdateTestDesc($"Hard Reset is detected within the expected time , obtained time:{Math.Round(diff, 3)}S");
                                asrt2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                asrt2.UpdateTestDesc($"Hard Reset is not detected within the expected time , obtained time:{Math.Round(diff, 3)}S");
                                asrt2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            asrt2.UpdateTestDesc($"Retry count of accept message is lesser than {PDSpecLimits.nRetryCount_3_0}.");
                            asrt2.UpdateTestResult(TestResult.FAIL);
                        }

                    }
                    else
                    {
                        asrt2.UpdateTestDesc($"Tester replies with a GoodCRC message.");
                        asrt2.UpdateTestResult(TestResult.WARNING);
                    }
                }
                else
                {
                    asrt2.UpdateTestDesc($"Accept message not recieved from the UUT.");
                    asrt2.UpdateTestResult(TestResult.WARNING);
                }
            }
        }

        /// <summary>
        /// Reads the VBUS and IBUS streams around the swap and only appends descriptions to
        /// assertion 1, never changing its result.
        /// </summary>
        public static void ValidateVbusSubSteps(PDTestResult Assert1, PDMessage FRSWapSignal, PDMessage FRSwapDisconnectionMsg)
        {
            ///Sub Step 2.2
            long tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)ATE_RTInterface.StreamDataTypes.VBUS_StreamedData, FRSwapDisconnectionMsg.dStopTime,
                0.2, PDSpecLimits.vSafe5V_Min, false);
            double t_vol = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
            double Vol = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ATE_RTInterface.StreamDataTypes.VBUS_StreamedData, t_vol, 0.01);

            double cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ATE_RTInterface.StreamDataTypes.IBUS_StreamedData, t_vol, 0.01);

            // Power is volts times amps, scaled by 1000 below to milliwatts, just as cur * 1000 is
            // shown in mA. For example, 4.8 V and 0.3 A give 1440 mW and read as no longer
            // sinking, while 0.6 A gives 2880 mW and reads as still sinking.
            var pow = Vol * cur;
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlwaysLog, $"Voltage drop time:{t_vol}", 0);
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlwaysLog, $"Voltage:{Vol}", 0);
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlwaysLog, $"Cur:{cur}", 0);
            // Power under 2500 mW counts as the tester no longer sinking current; both results only
            // add a description and do not change the pass result.
            if (pow * 1000 < 2500)
            {
                Assert1.UpdateTestDesc($"Tester stops sinking current after detecting FRSwap signal. Detected current {cur*1000}mA");
            }
            else
            {
                Assert1.UpdateTestDesc($"Tester does not stop sinking current after detecting FRSwap signal. Detected current {cur*1000}mA");
            }
            // A voltage at or above vSafe5V_Min does not count here; only a value at or below it
            // is reported as a drop, with its time rounded to three places.
            if (Vol <= PDSpecLimits.vSafe5V_Min)
            {
                Assert1.UpdateTestDesc($"VBUS voltage drops below 4.75V at time :{Math.Round(t_vol, 3)}s , detected voltage :{Vol}V.");
            }
            else
            {
                Assert1.UpdateTestDesc($"VBUS voltage does not drop below vSafe5V_Min {PDSpecLimits.vSafe5V_Min}V.");
            }
            ///Sub Step 2.3
            double vol4 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ATE_RTInterface.StreamDataTypes.VBUS_StreamedData,
                    FRSWapSignal.dStopTime + 0.00015, 0.01);
            if ((vol4 > PDSpecLimits.vSafe5V_Min) && (vol4 < PDSpecLimits.vSafe5V_Max))
            {
                Assert1.UpdateTestDesc($"Tester applies vSafe5V on VBUS after recieving FR Swap signal .VBUS voltage detected :{vol4}V.");
            }
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlwaysLog, $"Voltage:{vol4}", 0);
        }

    }
}
