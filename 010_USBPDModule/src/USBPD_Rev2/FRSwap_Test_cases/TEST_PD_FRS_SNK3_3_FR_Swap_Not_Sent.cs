/*
 * Configures and checks a USB PD fast-role-swap test in which the UUT sends FR_Swap and is
 * expected to follow with PS_RDY or GoodCRC within 15 ms. PreConfigure runs first and decides
 * applicability from the DUT type and the VIF FR swap capability. Configure then either defers to
 * the base class (firmware-implemented cases) or builds the after-PDC message group. Validate runs
 * the base checks and then, for firmware cases only, the per-PD-mode checks, producing two results
 * per mode. The frSwapSinkCapabilities field is filled while the message group is built and drives
 * the sink PDO current.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using System.Windows.Documents;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    class TEST_PD_FRS_SNK3_3_FR_Swap_Not_Sent : USBPD_2_TestCase
    {
        #region User variables
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Stays null until ConstructAfterPDCMessageGroup fills it by ref; reading .Value while it
        /// is still null throws, the catch there logs it, and the message group is stored empty.
        /// </summary>
        FRSwap? frSwapSinkCapabilities = null;
        #endregion

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public TEST_PD_FRS_SNK3_3_FR_Swap_Not_Sent(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3Mode;
            // True when this test case's enum is in the firmware list; this flag chooses the
            // branch taken in both Configure and Validate.
            IsFWImple = (m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum));
        }

        #region Overridden methods

        /// <summary>
        /// Configures the test case testers.
        /// </summary>
        /// <returns>Returns whether the test case testers are successfully configured or not.</returns>
        public override bool Configure()
        {
            bool m_result = false;
            try
            {
                // On the firmware path the result is true whatever base.Configure returns, and no
                // after-PDC message group is built here.
                if (IsFWImple)
                {
                    m_result = true;
                    base.Configure();
                }
                else
                {
                    //Constructs messages to be sent after PDC assertion message 
                    ConstructAfterPDCMessageGroup();
                    //Update the tester field ID-045 as follows: Bit 0: 1b, Bit 1 : 0
                    TesterFields_Validation testerFields = new TesterFields_Validation(0, 1, 0);
                    // The tester field update and the message group are both set before
                    // base.Configure runs.
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                    m_result = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // Any exception during configuration reports failure and is written to the
                // developer debug log.
                m_result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure() -->>" + ex, DebLogIdentifier.DEVELOPER);
            }
            return m_result;
        }

        /// <summary>
        /// Acts 1 before launch Start_Sequence().
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            bool m_result = false;
            try
            {
                // Only DRP, Sink and SourceAndSink DUTs can act as initial sink; any other type is
                // marked not applicable with m_result left false.
                if ((ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP) || (ModuleHelper.DUTType_P1 == USBPDDeviceType.Sink) || (ModuleHelper.DUTType_P1 == USBPDDeviceType.SourceAndSink))
                {
                    //As per the test coverage: 
                    //Only applicable if Fast Role Swap is supported as an Initial Sink (VIF field FR_Swap_Type_C_Current_Capability_As_Initial_Sink (ID 107) set to a value of 01b, 10b, or 11b). 
                    //Otherwise, the test result shall be “NA”.
                    FRSwap? FR_Swap_Details = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Tag_FR_Swap);

                    // A null or NotSupported FR swap capability means the DUT cannot
                    // fast-role-swap as initial sink. The result is recorded as not applicable with an
                    // explanatory text, while m_result stays false so the run does not continue.
                    if (FR_Swap_Details == null || FR_Swap_Details == FRSwap.NotSupported)
                    {
                        m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field FR_Swap_Type_C_Current_Capability_As_Initial_Sink set to 00b");
                    }
                    else
                    {
                        // Only when an FR swap capability other than NotSupported is present does
                        // the base PreConfigure decide the result.
                        m_result = base.PreConfigure();
                    }
                }
                else
                {
                    // Unlike the VIF case above, no explanatory text is added here.
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
                }
            }
            catch (Exception ex)
            {
                // m_result keeps its false value, so an exception also stops the run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PreConfigure() -->>" + ex, DebLogIdentifier.DEVELOPER);
            }
            return m_result;
        }

        /// <summary>
        /// It validates the test case after the UUT processed the testers' messages.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Top-level container that receives one iteration result per supported PD mode from
            // the firmware validation.
            PDTestResult mainTestResult = new PDTestResult("PD3 Mode", "");
            try
            {
                //It validates PD register and other common validation methods which are implemented in the base class.
                base.Validate();
                // When the PC/CP assertion check returns true, the method returns at once and the
                // firmware checks are skipped.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(mainTestResult))
                    return mainTestResult;

                //If it's supported by FW, then follows the FW validation.
                if (IsFWImple)
                {
                    // On the non-firmware path this method adds nothing beyond base.Validate.
                    ValidationChanges_FirmwareConfig(mainTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return mainTestResult;
        }
        #endregion Overridden methods

        /// <summary>
        /// Implements the FW test case validations.
        /// </summary>
        /// <param name="MainTestRes"></param>

        void ValidationChanges_FirmwareConfig(PDTestResult MainTestRes)
        {
            // One iteration container is reused for every mode; the finally block adds it to
            // MainTestRes even after an exception.
            PDTestResult iterationResult = new PDTestResult("", "");
            PDTestResult mainTestResult1 = null;
            PDTestResult mainTestResult2 = null;
            try
            {
                // Port A's captured AMS list, the PD mode table and the full message list are read
                // once and shared by every iteration.
                List<AtomicMessageSequence> StPort_AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<Int32, PDModeDetails> SupportedPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> PDMsg_List = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int StAmsList = 0;
                int StMsgList = 0;
                int SpMsgList = 0;
                int SpAmsList = 0;
                PD_Spec_Revision specrev = PD_Spec_Revision.Revision3p0;

                // Modes are looked up by keys 0 to Count-1, so the dictionary keys must be
                // contiguous from 0; a missing key throws and is logged by the catch below.
                for (int iCount = 0; iCount < SupportedPDModes.Count; iCount++)
                {
                    iterationResult.TestName = SupportedPDModes[iCount].TestConditionName;
                    StAmsList = -1;
                    specrev = SupportedPDModes[iCount].rev;
                    StMsgList = -1;
                    SpMsgList = -1;
                    SpAmsList = -1;
                    // Fills the start AMS and start message indices for this mode; the next call
                    // fills the stop indices taken from the assertion packet, and together they
                    // bound the iteration's window.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iCount, out StAmsList, out StMsgList, StPort_AMSList, true);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCount, out SpMsgList, out SpAmsList, PDMsg_List);

                    // Packs the window indices and the message list for this mode so the helpers
                    // below all read the same range.
                    CurrentIterationDetails currIterationDetails = new CurrentIterationDetails(PDMsg_List, SpMsgList, SpAmsList, StPort_AMSList, StAmsList, StMsgList);
                    int iStAmsList = currIterationDetails.iStAmsList;
                    int iSPAmsList = currIterationDetails.iSPAmsList;
                    int iStMsgList = currIterationDetails.iStMsgList;
                    int iSpMsgList = currIterationDetails.iSpMsgList;
                    var msgList = currIterationDetails.msgList;

                    mainTestResult1 = new PDTestResult("Check to verify DUT sends FR Swap message is sent by the UUT", "TEST.PD.FRS.SNK3.3#1");
                    mainTestResult2 = new PDTestResult("Check to verify if PS_RDY message is recieved from the UUT", "TEST.PD.FRS.SNK3.3#2");

                    int stepInd = 1;
                    int SOP_obj, Id_msg;
                    // Looks up the FR_Swap AMS for check step 1; null fails both checks with "FR
                    // Swap sequence is missing".
                    AtomicMessageSequence sequence = m_ObjPD2Helper.FindAMSForCheckID(iterationResult, stepInd, currIterationDetails, out Id_msg, out SOP_obj, AMSName.FRSwap);

                    if (sequence != null)
                    {
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.PSReady, SOP_TYPE.SOP, false, false, false);
                        // Searches the iteration's AMS range for a PS_Ready sequence on SOP; null
                        // fails both checks the same way as a missing FR_Swap AMS.
                        AtomicMessageSequence PD2_FR_SWAP_NOT_SENT_AMS = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.Normal, false, true, AMSStatus_Secondary.Abnormal);

                        if (PD2_FR_SWAP_NOT_SENT_AMS != null)
                        {
                            // Keeps CC and CP validation out of the span from the start message to
                            // this sequence.
                            m_ObjPD2Helper.SkipAllCCandCPValidation(StMsgList, PD2_FR_SWAP_NOT_SENT_AMS, msgList);

                            //Verify if the DUT sent FR_Swap signal to the tester
                            PDMessage PDMsgindexFrs = null;
                            // Fills PDMsgindexFrs by ref with the detected FR swap signal; if this
                            // returns false nothing further runs and mainTestResult2 gets no
                            // verdict here.
                            if (m_ObjPD2Helper.ValidateFRSwapAssertedSignal(msgList, mainTestResult1, true, ref PDMsgindexFrs))
                            {
                                // Both VBUS electrical steps only write into check 1; their
                                // outcome does not gate the steps that follow.
                                m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsOne(mainTestResult1, PDMsgindexFrs);
                                m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsTwo(mainTestResult1, PDMsgindexFrs);
                                //Verify if the DUT sends FR_Swap message
                                if (m_ObjPD2Helper.ValidateFRSwapPDMessageStepTwo(PDMsgindexFrs, mainTestResult1, PD2_FR_SWAP_NOT_SENT_AMS))
                                {

                                    #region Verification of PS_Ready message from UUT
                                    int index;
                                    // The out index locates the FR_Swap element inside the
                                    // expected AMS; only the index is used below.
                                    var atomicPart = PD2_FR_SWAP_NOT_SENT_AMS.ExpAMS.GetObtIndex(MsgType.FR_Swap, out index, false, false);
                                    AMSElement Part = PD2_FR_SWAP_NOT_SENT_AMS.ExpAMS.AmsElement[index];
                                    // ElementAtOrDefault yields null when ObtainedPDMsgIndex is
                                    // outside the list, for example -1, which is reported as the
                                    // UUT not sending FR_Swap.
                                    PDMessage FRSwapMessage = PDMsg_List.ElementAtOrDefault(Part.ObtainedPDMsgIndex);
                                    if (FRSwapMessage != null)
                                    {
                                        // The timing check runs only when no GoodCRC index is
                                        // recorded (-1); any other value is reported as the tester
                                        // having acknowledged FR_Swap, and check 2 fails.
                                        if (Part.GoodCRCInd == -1)
                                        {
                                            // Finds the first non-tester PS_RDY or GoodCRC whose
                                            // global index lies from the FR_Swap index up to
                                            // SpAmsList, both ends inclusive.
                                            PDMessage PSReady_GoodCRC_Message = PDMsg_List.Find(x => (x.msgType == MsgType.PS_RDY || x.msgType == MsgType.GoodCRC)
                                                                                        && (x.ActualGlobalIndex >= FRSwapMessage.ActualGlobalIndex && x.ActualGlobalIndex <= SpAmsList)
                                                                                        && (!x.IsTesterMsg));

                                            if (PSReady_GoodCRC_Message != null)
                                            {
                                                // Time in seconds from the end of FR_Swap to the
                                                // start of the reply.
                                                double Msg_Timereceive_diff = PSReady_GoodCRC_Message.dStartTime - FRSwapMessage.dStopTime;
                                                // The window is 0 inclusive to 0.015 s exclusive:
                                                // FR_Swap stopping at 1.2000 s and the reply
                                                // starting at 1.2090 s gives 0.009, a pass; exactly
                                                // 0.015, or a negative gap from overlapping
                                                // messages, fails.
                                                bool ps_ready_detected = (Msg_Timereceive_diff >= 0.0 && Msg_Timereceive_diff < 0.015);
                                                string detectedText = ps_ready_detected ? "is detected" : "is not detected";
                                                // Limit and measured gap are both scaled by a
                                                // thousand; with the format "#0.######", 0.009 s
                                                // prints as 9.
                                                mainTestResult2.UpdateTestDesc(string.Format("ErrorRecovery {0} within {1}ms .Obtained time duration: {2:#0.######}ms ", detectedText, (0.015 * PDSpecLimits.Thousand), (Msg_Timereceive_diff * 1000)));
                                                mainTestResult2.UpdateTestResult((ps_ready_detected ? TestResult.Pass : TestResult.Fail));
                                            }
                                            else//No errorrecovery is detected.
                                            {
                                                // No UUT PS_RDY or GoodCRC was found in the window
                                                // after FR_Swap.
                                                mainTestResult2.UpdateTestDesc("ErrorRecovery is not detected.");
                                                mainTestResult2.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            mainTestResult2.UpdateTestDesc("Tester replies with a GoodCRC message to the FR_Swap message recieved.");
                                            mainTestResult2.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else//FR_Swap message is not found
                                    {
                                        mainTestResult2.UpdateTestDesc("UUT fails to send FR_Swap Message.");
                                        mainTestResult2.UpdateTestResult(TestResult.Fail);
                                    }
                                    #endregion                                    
                                }
                            }
                        }
                        else
                        {
                            mainTestResult1.UpdateTestDesc("FR Swap sequence is missing.");
                            mainTestResult1.UpdateTestResult(TestResult.Fail);
                            mainTestResult2.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        mainTestResult1.UpdateTestDesc("FR Swap sequence is missing.");
                        mainTestResult1.UpdateTestResult(TestResult.Fail);
                        mainTestResult2.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                iterationResult.AddTest(mainTestResult1);
                iterationResult.AddTest(mainTestResult2);
                MainTestRes.AddTest(iterationResult);
            }
        }

        /// <summary>
        /// Configures messages to CLine streamer after the PDC assertion message
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {

            FwMsgGrp msgGrp_Obj = new FwMsgGrp();
            msgGrp_Obj.cfgType = FwMsgCfgType.Commands;
            // Tester communication is switched off while the group is built and switched back on
            // at the end, even after an exception.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            try
            {
                // Fills frSwapSinkCapabilities by ref; the next line reads .Value from it.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSink(ObjTestResults, ref frSwapSinkCapabilities);
                double vsnk = 5;
                // The sink PDO is fixed at 5 V, with its current taken from the FR swap
                // capability.
                double i_snk = m_ObjPD2Helper.GetCurrentFromFRSwap(frSwapSinkCapabilities.Value);

                #region Adding message in the allowablecount 3
                #region Update PDO
                List<PowerProfile> Snk_PDO = new List<PowerProfile>();
                PowerProfile objProfile = m_ObjPD2Helper.UpdateSinkPDOProfile(vsnk, i_snk, frSwapCap: frSwapSinkCapabilities.Value);
                // A null profile leaves Snk_PDO empty, and the empty list is still assigned.
                if (objProfile != null)
                {
                    Snk_PDO.Add(objProfile);
                }
                m_ObjConfHelp.Snk_PDO = Snk_PDO;
                #endregion
                #region Add Request message
                // Each block below follows the same order: a fresh config, one helper call that
                // fills m_databuffer_PDC, AddRange copying that buffer as it stands, then
                // appending to the group, so each copy must come before the next helper call.
                fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                // This entry and the FRS signal entry use TxTimer 500; the later timestamp entry
                // uses 10000.
                fwMsgCfg.TxTimer = 500;
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_Obj.msgList.Add(fwMsgCfg);
                #endregion
                #region Send PS_Ready messages Indefinetly
                fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Sets the PS_RDY request to repeat indefinitely, with GoodCRC for PS_RDY and its
                // toggle both off.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(isGoodCRC_PS_Rdy: false, isGoodCRC_PS_Rdy_toggle: false, PS_RDY_inf_req: true);
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_Obj.msgList.Add(fwMsgCfg);
                #endregion
                #region Disable message
                fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // The disable list contains one entry, GoodCRC_Request.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages>()
                {
                    TesterDisableMessages.GoodCRC_Request
                });
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_Obj.msgList.Add(fwMsgCfg);
                #endregion
                #region Update FRSwap Signal
                fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Builds the FR swap signal entry that the UUT is expected to answer with FR_Swap.
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();
                fwMsgCfg.TxTimer = 500;
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_Obj.msgList.Add(fwMsgCfg);
                #endregion
                #region
                fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                fwMsgCfg.TxTimer = 10000;
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_Obj.msgList.Add(fwMsgCfg);
                #endregion
                #region Enable message
                fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // The same helper as the PS_Ready block, now with PS_RDY_inf_req false, closing
                // the sequence.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(false, false,false);
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp_Obj.msgList.Add(fwMsgCfg);
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Assigned whether or not an exception occurred, so a partly built group can be
            // stored, and the method always returns true.
            m_ObjConfHelp.MessageGroup_AfterPDC = msgGrp_Obj;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

    }
}
