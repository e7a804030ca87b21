/*
 * Runs an invalid-reset-signal test case for USB PD Rev3 modes: it prepares a scripted message
 * group for the PD controller, then checks the captured port A traffic against it. Configure
 * either defers to the base class when the host selects the firmware implementation, or builds the
 * group through ConstructAfterPDCMessageGroup. That method drives the controller object so that it
 * fills m_databuffer_PDC, then copies that buffer into each entry. Validate first checks for an
 * aborted run, then walks each supported PD mode, derives its AMS and packet index ranges and
 * hands them to Validate_Invalid_Reset_Signal. That method checks the BIST message, its GoodCRC
 * and a StxAMS before calling Validate_HardReset_Check six times. Both validation paths add
 * entries to the shared IgnoreList and end by restoring the SOP setting and switching the
 * controller configuration.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.Model;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    /// <summary>
    /// Plugs into the USBPD_2_TestCase flow through its constructor, Configure and Validate
    /// overrides; m_ObjConfHelp supplies the PD controller and captured stream, m_ObjPD2Helper the
    /// validation helpers and the ignore list.
    /// </summary>
    class TEST_PD_PHY_PORT_1_Invalid_Reset_Signals : USBPD_2_TestCase
    {
        /// <summary>
        /// As per TDP rev 0.95 -> Table 2-1 TDP Sinks or Sources + DRP, supports PDR2.0 and Rev 3.0
        /// As per TDP rev 0.95 -> Table 2-2 TDP Cables, support PDR 2.0 and Rev 3.0
        ///  Unwanted case -> TDP rev 0.95 -> Table 2-3 TDP PD Controller(A.K.A Monitor), supports PDR 2.0 and Rev 3.0
        /// </summary>
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }

        private SOP_TYPE sopType = SOP_TYPE.SOP;

        /// <summary>
        /// Switches the controller to the PD3 message-group configuration and reads the
        /// firmware-implementation flag from the host; that flag later picks both the Configure
        /// path and the Validate path.
        /// </summary>
        public TEST_PD_PHY_PORT_1_Invalid_Reset_Signals(TestCaseDetails objtstCaseDetails,
         USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ConfigurePDPD3MessageGroup);
            sopType = SOP_TYPE.SOP;
           
            m_SupportedPDVersion = SupportedPDMode.PD2;
             IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            return base.PreConfigure();
        }
        public override bool Configure()
        {
            bool _success = true;

            // Firmware path: base.Configure still runs, but its result is discarded and true is
            // returned whatever it reports.
            if (IsFWImple)
            {
                _success = true;
                base.Configure();                
                return _success;
            }

            // The message group is built before the base class configures, so
            // MessageGroup_AfterPDC is already set when base.Configure runs.
            ConstructAfterPDCMessageGroup();
            if ((ModuleHelper.DUTType == USBPDDeviceType.Source
               || ModuleHelper.DUTType == USBPDDeviceType.DRD)
               || ModuleHelper.DUTType == USBPDDeviceType.HostPC)
            {
                // Guards the index 0 access; with an empty PDO list no PDO is changed.
                if (m_ObjConfHelp.CapabilityResp_Src_PDO.Count > 0)
                {
                    m_ObjConfHelp.CapabilityResp_Src_PDO[0].Isunchunked = false;
                }
            }

            TesterFields_Validation testerFields = new TesterFields_Validation(
                                          0,
                                          0,
                                          0);

            // All three tester fields are handed over as zero before base configuration.
            m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);

            return base.Configure();
        }

        //im-fw
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool _success = false;
            try
            {
                // Tester communication is off while the controller calls below fill
                // m_databuffer_PDC for copying into entries, and it is turned back on at the end.
                // An exception skips that re-enable, leaves MessageGroup_AfterPDC unchanged and is
                // only logged.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                FwMsgGrp prptdMsgGrp = new FwMsgGrp();
                // CableFlip DUTs get the first two entries addressed to SOP1 instead of SOP.
                SOP_TYPE sop_p1p = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.CableFlip)
                    sop_p1p = SOP_TYPE.SOP1;

                var fwMsgCfg = new FwMsgCfg(true, false, sop_p1p, false);
                // Seven payload words; the count passed to UpdateHeader comes from this list, so
                // header and payload stay in step if words are added or removed.
                List<uint> header2_EPR = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };
                fwMsgCfg.UpdateHeader(MsgType.PD_DATA_BIST, 2, header2_EPR.Count, false);
                fwMsgCfg.UpdatePayload(header2_EPR);
                fwMsgCfg.TxTimer = 15;
                fwMsgCfg.RxExpTimer = 15;
                prptdMsgGrp.msgList.Add(fwMsgCfg);

                var fwMsgCfg3 = new FwMsgCfg(true, true, sop_p1p, true);
                // The buffer read on the next line is taken after this call, so the Cable_Reset
                // VDM command must be issued first; swapping the two lines would copy stale bytes.
                m_ObjConfHelp.m_objPDCtrl.SendCommand(new PDCommandParameter(MsgType.VENDOR_DEFINED_MSG, SOP_TYPE.SOP, VDM_CMD.CBL_RESET, 0));
                fwMsgCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgCfg.TxTimer = 2000;
                fwMsgCfg.RxExpTimer = 2000;
                prptdMsgGrp.msgList.Add(fwMsgCfg3);

                // Six values, one per loop pass, each handed to Configure_SOP(false, ...) to set
                // up the SOP' entry of that pass.
                long[] CBL_RST = { 0xC9EF7, 0xCDCF7, 0xD9CF7, 0xCDEE7, 0xD9EE7, 0xDDCE7 };

                FwMsgCfg fwMsgCfg4 = null;
                FwMsgCfg fwMsgCfg5;
                // Each pass appends four entries: an SOP' entry set up from CBL_RST[i], an SOP'
                // Hard Reset, an SOP entry taken after Configure_SOP(true, 0), and an SOP Hard
                // Reset built from the header alone. With two entries before the loop and one
                // after, the group holds 2 + 6 × 4 + 1 = 27 entries.
                for (int i = 0; i < 6; i++)
                {
                    fwMsgCfg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP_P_PRIME, true); //SOP'
                    m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, CBL_RST[i]);
                    // AddRange takes the buffer's contents right after Configure_SOP, so each fill
                    // call must come directly before its copy.
                    fwMsgCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgCfg4.TxTimer = 100;
                    fwMsgCfg4.RxExpTimer = 100;
                    prptdMsgGrp.msgList.Add(fwMsgCfg4);

                    fwMsgCfg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP_P_PRIME, true); //SOP' Hard Reset
                    m_ObjConfHelp.m_objPDCtrl.SendHardReset(true);
                    fwMsgCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgCfg4.TxTimer = 1500;
                    fwMsgCfg4.RxExpTimer = 1500;
                    prptdMsgGrp.msgList.Add(fwMsgCfg4);

                    var fwMsgCfg4_1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true); //SOP (change header for HardReset)
                    // Puts the SOP configuration back so the next pass, and the closing entry,
                    // start from SOP again.
                    m_ObjConfHelp.m_objPDCtrl.Configure_SOP(true, 0);
                    fwMsgCfg4_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgCfg4_1.TxTimer = 100;
                    fwMsgCfg4_1.RxExpTimer = 100;
                    prptdMsgGrp.msgList.Add(fwMsgCfg4_1);

                    var fwMsgCfg5_1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false); //SOP
                    // Built from UpdateHeader only, with a zero count and no bytes copied from the
                    // controller buffer.
                    fwMsgCfg5_1.UpdateHeader(MsgType.PD_HARD_RESET, 2, 0, false);
                    fwMsgCfg5_1.TxTimer = 1400;
                    fwMsgCfg5_1.RxExpTimer = 1400;
                    prptdMsgGrp.msgList.Add(fwMsgCfg5_1);
                }

                // Closing entry returns the header to SOP once the last pass is done.
                fwMsgCfg5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true); //SOP
                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(true, 0);
                fwMsgCfg5.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgCfg5.TxTimer = 100;
                fwMsgCfg5.RxExpTimer = 100;
                prptdMsgGrp.msgList.Add(fwMsgCfg5);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // Published only when every entry was added without an exception.
                m_ObjConfHelp.MessageGroup_AfterPDC = prptdMsgGrp;
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info
                    , "TEST_PD_PHY_PORT_1_Invalid_Reset_Signals()->" + ex, DebLogIdentifier.Normal);
            }
            return _success;
        }

        /// <summary>
        /// The base result is discarded. Testcase1 is returned even when an exception is caught,
        /// carrying whatever sub-results were added before it.
        /// </summary>
        public override PDTestResult Validate()
        {
            //ADDED TO SIMPLIFIED VALIDATION FUNCTIONS
            base.Validate();

            PDTestResult Testcase1 = new PDTestResult(TestValidationPriority.SourceValidations);

            try
            {
                //First checking the test result as Test Abort, if then no need to go with further validation
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(Testcase1))
                {
                    // Returned as Check_PC_CP_Assertion left it, with no mode-level checks added.
                    return Testcase1;
                }

                // The flag read in the constructor picks how per-mode results are named and
                // grouped.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(Testcase1);
                }
                else
                {
                    ValidationChanges_SW_Config(Testcase1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate() -->>" + ex);
            }

            return Testcase1;
        }

        /// <summary>
        /// Builds one result per supported mode, named after that mode's TestConditionName. The
        /// Testcase1 created on the next line is replaced on every pass.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjtestCase)
        {
            try
            {
                PDTestResult Testcase1 = new PDTestResult("", ""); //Source
                

                // Added before the mode loop so every mode's checks see this initiator Cable_Reset
                // VDM entry for CablResetRcvyAMS; a new copy is appended each time validation
                // runs.
                ComValIgnMod objignore_o = new ComValIgnMod
                 (-1, true, CommonValTypeEn.MsgType,
                false, null, false, NorveVo.AMS_validation.AMSName.CablResetRcvyAMS, MsgType.PD_DATA_VENDOR_DEFINED, VDM_CMD.CBL_RESET
                , VDM_CMD_Type.Initiator);
                m_ObjPD2Helper.IgnoreList.Add(objignore_o);

                List<NorveVo.AMS_validation.AtomicMessageSequence> objList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // Modes are processed in the dictionary's enumeration order. The list position i,
                // not the key, is what GetAMSStSpInd and GetAssertionPacketStSpInd receive.
                List<KeyValuePair<int, PDModeDetails>> KVList_PDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int StIndex = 0, SPIndex = 0;
                PD_Spec_Revision specrev = PD_Spec_Revision.Reserved;
                for (int i = 0; i < KVList_PDModes.Count; i++)
                {
                    Testcase1 = new PDTestResult("", "");

                    // Both are out arguments, so the callee always overwrites these -1 presets.
                    StIndex = -1;
                    SPIndex = -1;
                    specrev = KVList_PDModes[i].Value.rev;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out StIndex, out SPIndex, objList);

                    // GET ONLY 1 ITERATION OF MSG LIST
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int StopIndex = 0, StartIndex = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out StartIndex, out StopIndex, msgList);

                    // Packs the packet range and AMS range for this pass; the four fields passed
                    // on fill stIndex, spIndex, startIndex and stopIndex in that order.
                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(msgList, StartIndex, StopIndex, objList, StIndex, SPIndex);

                    if (specrev == PD_Spec_Revision.Spec_Rev3)
                    {
                        Testcase1.TestName = KVList_PDModes[i].Value.TestConditionName;

                        Validate_Invalid_Reset_Signal(Testcase1, currentIterationDetails.iStAmsList,
                                                           currentIterationDetails.iSPAmsList,
                                                           currentIterationDetails.iStMsgList,
                                                           currentIterationDetails.iSpMsgList);
                        ObjtestCase.AddTest(Testcase1);
                    }

                    else
                    {
                        // A non-Rev3 mode marks the whole test failed, but the loop continues with
                        // the remaining modes.
                        ObjtestCase.UpdateTestDesc("Invalid Spec Revision");
                        ObjtestCase.UpdateTestResult(TestResult.Result_Fail);
                    }
                }

                // Runs after all modes: puts the SOP setting back and switches the controller to
                // the invalid-reset-signal PD3 configuration.
                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(true, 0);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Configure_Invalid_Reset_Signal_PD3);
            }
            catch (Exception ec)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ec);
            }
        }

        /// <summary>
        /// Uses two fixed result objects instead of one per mode. Sink DUTs report under
        /// Rev3ChkdSrc and Source DUTs under Rev3ChkdSnk. Any other DUT type sends mode 0 to
        /// Rev3ChkdSrc and later modes to Rev3ChkdSnk.
        /// </summary>
        private void ValidationChanges_SW_Config(PDTestResult ObjtestCase)
        {
            try
            {
                PDTestResult Testcase1 = new PDTestResult("Rev3ChkdSrc", "");
                PDTestResult Testcase2 = new PDTestResult("Rev3ChkdSnk", "");

                ComValIgnMod objignore_o = new ComValIgnMod
                 (-1, true, CommonValTypeEn.MsgType,
                false, null, false, NorveVo.AMS_validation.AMSName.CablResetRcvyAMS, 
                MsgType
                .PD_DATA_VENDOR_DEFINED, VDM_CMD.CBL_RESET
                , VDM_CMD_Type.Initiator);
                m_ObjPD2Helper.IgnoreList.Add(objignore_o);

                List<NorveVo.AMS_validation.AtomicMessageSequence> objList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> KVList_PDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int StIndex = 0, SPIndex = 0;
                PD_Spec_Revision specrev = PD_Spec_Revision.Reserved;
                // Because the same object can serve several modes, its sub-results accumulate and
                // it goes to AddTest once per mode that selects it. With two Rev3 modes and a Sink
                // DUT, Testcase1 gets both modes' checks and is added twice.
                for (int i = 0; i < KVList_PDModes.Count; i++)
                {
                    StIndex = -1;
                    SPIndex = -1;
                    specrev = KVList_PDModes[i].Value.rev;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out StIndex, out SPIndex, objList);

                    // GET ONLY 1 ITERATION OF MSG LIST
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int StopIndex = 0, StartIndex = 0;
                    // PDC data starting index and end stop index for BRIVATRA_COmmon messages
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out StartIndex, out StopIndex, msgList);


                    if (specrev == PD_Spec_Revision.Spec_Rev3)
                    {
                        if (ModuleHelper.DUTType == USBPDDeviceType.Sink)
                        {
                            Validate_Invalid_Reset_Signal(Testcase1, StIndex,
                                                           SPIndex,
                                                           StartIndex,
                                                           StopIndex);

                            ObjtestCase.AddTest(Testcase1);
                        }
                        else if (ModuleHelper.DUTType == USBPDDeviceType.Source)
                        {
                            Validate_Invalid_Reset_Signal(Testcase2, StIndex,
                                                           SPIndex,
                                                           StartIndex,
                                                           StopIndex);

                            ObjtestCase.AddTest(Testcase2);
                        }

                        // If PC use Common Rev3ChkdSrc
                        else
                        {
                            if (i == 0)
                            {
                                Validate_Invalid_Reset_Signal(Testcase1, StIndex,
                                                           SPIndex,
                                                           StartIndex,
                                                           StopIndex);

                                ObjtestCase.AddTest(Testcase1);
                            }
                            else
                            {
                                Validate_Invalid_Reset_Signal(Testcase2, StIndex,
                                                           SPIndex,
                                                           StartIndex,
                                                           StopIndex);
                                ObjtestCase.AddTest(Testcase2);
                            }
                        }
                    }

                    else
                    {
                        ObjtestCase.UpdateTestDesc("Invalid Spec Revision");
                        ObjtestCase.UpdateTestResult(TestResult.Result_Fail);
                    }
                }

                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(true, 0);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Configure_Invalid_Reset_Signal_PD3);
            }
            catch (Exception ec)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ec);
            }
        }

        /// <summary>
        /// Checks one mode in stages, each reached only if the previous one found its message.
        /// First comes the BIST Carrier Mode message from startIndex, then the GoodCRC for it, then
        /// a successful StxAMS between stIndex and spIndex. Sub-result #1 records the first failing
        /// stage or the StxAMS element count, and #2 is filled by Validate_HardReset_Check. Both
        /// are added to testObj whatever happened, so #2 can be added untouched.
        /// </summary>
        public void Validate_Invalid_Reset_Signal(PDTestResult testObj, int stIndex, int spIndex, int startIndex, int stopIndex)
        {
            try
            {
                // get all necessary PDMessages
                PDTestResult Testcase1 = new PDTestResult("Check Response message", "TEST.PD.PHY.PORT.1#1");
                PDTestResult Testcase2 = new PDTestResult("Check Response message", "TEST.PD.PHY.PORT.1#2");
                // The whole captured list is searched each time; only startIndex bounds where the
                // lookups below begin.
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                SOP_TYPE sopType_P1 = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.CableFlip)
                    sopType_P1 = SOP_TYPE.SOP1;

                // Validating Forced Hard Reset
                /* Tested as per Rev3.0v1.1(050PA) spec added on 7/24/2019 */
                ValidateMsgSeq objper_Filter_BIST_Vdm_v2 = new ValidateMsgSeq(MsgType.PD_DATA_BIST, true, 0, sopType_P1, 0,
                    MsgTypeSec.BIST_Carrier_Mode);
                PDMessage CBL_Rst_From_Tester = m_ObjPD2Helper.objHelper.GetPDMsgFromList(msgList, 
                                                                       objper_Filter_BIST_Vdm_v2, startIndex);
                // Found packet details go onto testObj itself, while pass or fail goes onto the #1
                // sub-result.
                if (CBL_Rst_From_Tester != null)
                {
                    // Update the details in test
                    testObj.MapPacketDetails(CBL_Rst_From_Tester, testObj, null);
                    PDMessage GoodCRC_Inr2_Resp = m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(Testcase1,
                                                   msgList,
                                                   MsgType.PD_DATA_BIST,
                                                   sopType_P1,
                                                   0,
                                                   true, true, startIndex
                                                   );

                    if (GoodCRC_Inr2_Resp != null)
                    {
                        //Update the details in test
                        testObj.MapPacketDetails(GoodCRC_Inr2_Resp, testObj, null);
                        GetDesiredAMS_Param objamsparam1 = new GetDesiredAMS_Param
                        (stIndex, spIndex
                        , NorveVo.AMS_validation.AMSName.StxAMS
                        , SOP_TYPE.SOP_ANY
                        , false, false, false);

                        NorveVo.AMS_validation.AtomicMessageSequence ExpObj_AMS1 =  m_ObjPD2Helper.GetDesiredAMS(objamsparam1
                            , true, 0, NorveVo.AMS_validation.AMSStatus.Success, false, true, NorveVo.AMS_validation.AMSStatus_Secondary.Actual_AMS_Stat_PortA);
                        if (ExpObj_AMS1 != null)
                        {
                            // Update the Invaild Reset Signal to UUT 
                            if (ExpObj_AMS1.ExpAMS.AmsElement.Count < 2)
                            {
                                Testcase1.UpdateTestResult(TestResult.Result_NA);
                            }
                            else
                            {
                                Testcase1.UpdateTestResult(TestResult.Result_Pass);
                                Testcase1.UpdateTestDesc("DUT respond for the tester initiated Cable Reset message");
                            }
                            // Validate Hard Reset message from UUT 
                            for (int i = 0; i < 6; i++)
                            {
                                Validate_HardReset_Check(Testcase2, stIndex, spIndex, i);
                            }
                        }
                        else
                        {
                            Testcase1.UpdateTestResult(TestResult.Result_Fail);
                            Testcase1.UpdateTestDesc("Tester failed to send Cable Reset Signal'");
                        }
                    }
                    else
                    {
                        Testcase1.UpdateTestResult(TestResult.Result_Fail);
                        Testcase1.UpdateTestDesc("DUT failed to send GoodCRC for BIST with SOP'");
                    }
                }
                else
                {
                    Testcase1.UpdateTestResult(TestResult.Result_Fail);
                    Testcase1.UpdateTestDesc("Tester failed to send BIST with SOP'");
                }
                testObj.AddTest(Testcase1);
                testObj.AddTest(Testcase2);
            }

            catch (Exception ec)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ec);
            }
        }

        /// <summary>
        /// Grades one occurrence of CablResetRcvyAMS into testObj. If the captured list holds no
        /// Hard Reset at all, nothing is written to testObj and the call returns true.
        /// </summary>
        public bool Validate_HardReset_Check(PDTestResult testObj, int stIndex, int spIndex, int occuranceIndex)
        {
            bool _pass = true;
            try
            {
                ValidateMsgSeq per_amsParam2Desc = new ValidateMsgSeq(MsgType.PD_CTRL_HARD_RESET, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.BIST_Carrier_Mode);
                // Searches the full list, not the stIndex to spIndex range, and takes the first
                // Hard Reset; it only gates whether the sequence check runs.
                PDMessage HardReset_IN1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList
                    .Where(x => x.msgType == MsgType.PD_CTRL_HARD_RESET).FirstOrDefault();
                if (HardReset_IN1 != null)
                {
                     /* As per Forced Cable_Reset */
                   if (HardReset_IN1.msgType == MsgType.PD_CTRL_HARD_RESET)
                    {
                        GetDesiredAMS_Param objamsparam4 = new GetDesiredAMS_Param
                            (stIndex, spIndex
                            , NorveVo.AMS_validation.AMSName.CablResetRcvyAMS
                            , SOP_TYPE.SOP
                            , false, false, false);

                        NorveVo.AMS_validation.AtomicMessageSequence ExpObj_AMS4 = m_ObjPD2Helper.GetDesiredAMS(objamsparam4
                            , true, occuranceIndex, NorveVo.AMS_validation.AMSStatus.Success, false, true, NorveVo.AMS_validation.AMSStatus_Secondary.Actual_AMS_Stat_PortA);
                        // HostPC DUTs get a second lookup with the first flag cleared when the
                        // first lookup finds nothing.
                        if(ExpObj_AMS4 == null && ModuleHelper.DUTType == USBPDDeviceType.HostPC)
                        {
                            ExpObj_AMS4 = m_ObjPD2Helper.GetDesiredAMS(objamsparam4
                   , false, occuranceIndex, NorveVo.AMS_validation.AMSStatus.Success, false, true, NorveVo.AMS_validation.AMSStatus_Secondary.Actual_AMS_Stat_PortA);
                        }
                        
                        if (ExpObj_AMS4 != null)
                        {
                            // Ignore ALL message header comparison for failed duplicate AMS
                            ComValIgnMod objignore1 = new ComValIgnMod
                               (ExpObj_AMS4.AmsIndex, true, CommonValTypeEn.MsgHeaderKnownValue,
                               false, null, false, NorveVo.AMS_validation.AMSName.CblGetSksCapAMS, MsgType
                               .PD_DATA_VENDOR_DEFINED, VDM_CMD.CBL_RESET
                               , VDM_CMD_Type.Initiator);
                            // Both entries are keyed to this sequence's AmsIndex, so only the
                            // found occurrence is affected; each of the six calls adds its own
                            // pair.
                            m_ObjPD2Helper.IgnoreList.Add(objignore1);
                            // Ignore ALL message comparison for failed duplicate AMS as such message differ from DUT to DUT 
                            ComValIgnMod objignore = new ComValIgnMod
                             (ExpObj_AMS4.AmsIndex, true, CommonValTypeEn.MsgType,
                             false, null, false, NorveVo.AMS_validation.AMSName.CblGetSksCapAMS, MsgType
                             .PD_DATA_VENDOR_DEFINED, VDM_CMD.CBL_RESET
                               , VDM_CMD_Type.Initiator);
                            m_ObjPD2Helper.IgnoreList.Add(objignore);

                            // A non-successful sequence can still pass. With more than one element
                            // and element 1 of type OS_XMT_GET_SNK_CAP, it passes only when a
                            // packet was matched; an index of -1 gives Not Applicable. Any other
                            // element 1 type passes outright, and a single element is Not
                            // Applicable.
                            if (ExpObj_AMS4.AMSCompletionStatus != AMSStatus.Success)
                            {
                                if (ExpObj_AMS4.ExpAMS.AmsElement.Count > 1)
                                {
                                    if (ExpObj_AMS4.ExpAMS.AmsElement[1].ReqMsgType == MsgType.OS_XMT_GET_SNK_CAP)
                                    {
                                        if (ExpObj_AMS4.ExpAMS.AmsElement[1].ObtainedPDMsgIndex == -1)
                                        {
                                            testObj.UpdateTestResult(TestResult.Result_NA);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Result_Pass);
                                            testObj.UpdateTestDesc(string.Format("UUT respond for the Tester initiated Get_Sink_Cap message at the protocol index {0}",
                                                  ExpObj_AMS4.ExpAMS.AmsElement[1].ObtainedPDMsgIndex));
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Result_Pass);
                                        testObj.UpdateTestDesc("UUT respond for the Tester initiated Get_Sink_Cap message");
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Result_NA);
                                }
                            }
                            else
                            {
                                // For a successful sequence, element 1 must be OS_XMT_GET_SNK_CAP,
                                // OS_XMT_GET_SNK_CAP_EXT or OS_XMT_GET_SRC_CAP_EXT to pass; any
                                // other type, or a single element, is Not Applicable.
                                if (ExpObj_AMS4.ExpAMS.AmsElement.Count > 1)
                                {
                                    if (ExpObj_AMS4.ExpAMS.AmsElement[1].ReqMsgType == MsgType.OS_XMT_GET_SNK_CAP ||
                                        ExpObj_AMS4.ExpAMS.AmsElement[1].ReqMsgType == MsgType.OS_XMT_GET_SNK_CAP_EXT ||
                                        ExpObj_AMS4.ExpAMS.AmsElement[1].ReqMsgType == MsgType.OS_XMT_GET_SRC_CAP_EXT)
                                    {
                                        testObj.UpdateTestResult(TestResult.Result_Pass);
                                        testObj.UpdateTestDesc(string.Format("UUT respond for the Tester initiated Get_Sink_Cap message at the protocol index {0}",
                                        ExpObj_AMS4.ExpAMS.AmsElement[1].ObtainedPDMsgIndex));
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Result_NA);
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Result_NA);

                                }
                            }
                        }
                        else
                        {
                            // Reached when no matching sequence exists for this occurrence, even
                            // after the HostPC retry.
                            testObj.UpdateTestDesc("Tester failed to initiate GetSinkCap");
                            testObj.UpdateTestResult(TestResult.Result_Fail);

                        }
                    }
                    else
                    {
                        testObj.UpdateTestDesc("Tester packet is missing.");
                        testObj.UpdateTestResult(TestResult.Result_Pass);
                    }
                }
            }
            catch (Exception ec)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ec);
            }

            return _pass;
        }
    }
}
