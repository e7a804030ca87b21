/*
 * Builds a tester message group for power-up, then grades the captured port A traffic for each
 * supported PD mode. When the firmware-implementation flag is off, Configure selects a bring-up
 * procedure and queues controller, source-capability, timer and timestamp messages through
 * ConstructAfterPDCMessageGroup. When the flag is on, Configure defers to the base class, and
 * Validate registers step IDs through PreVal before running the per-mode checks. Those checks pass
 * from ValidationChanges_FirmwareConfig, which finds one SourceCap sequence per mode, to
 * ValidateRequestMessage, which expects the sequence elements in the order SourceCap, Accept,
 * PS_RDY, GoodCRC.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal class TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup : USBPD_2_TestCase
    {
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Fixes the supported PD version at PD3 and copies the host's firmware-implementation flag
        /// into IsFWImple, which both Configure and Validate branch on.
        /// </summary>
        public TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SelvaDex.SupportedPDMode.PD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
                     
        }

        /// <summary>
        /// Returns false when an exception is caught before isConfigured is set. On the firmware
        /// path it returns true and ignores the result of base.Configure. On the other path it
        /// returns whatever base.Configure returns, once the message group and tester fields are in
        /// place.
        /// </summary>
        public override bool Configure()
        {
            bool isConfigured = false;
            try
            {
                if (IsFWImple)
                {
                    isConfigured = true;
                    base.Configure();
                }
                else
                {
                    // The bring-up selection, the queued message group and the tester fields are
                    // all set before base.Configure is called, since that call comes last on this
                    // path.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.BringUpProcedure12;
                    ConstructAfterPDCMessageGroup();
                    // All three tester-field arguments are zero here, and the object is handed to
                    // the helper before base.Configure runs.
                    var objTester = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTester);
                    isConfigured = base.Configure();
                  
                }                                 
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isConfigured;
        }

        /// <summary>
        /// Appends six messages to MessageGroup_AfterPDC in a fixed order: controller toggle,
        /// source-cap delay, source capabilities, T1 timer, T2 timer and timestamp assertion.
        /// Nothing clears msgList first, so each call adds another six entries. Tester
        /// communication is switched off while the group is built and switched back on at the end,
        /// and the method always returns true when it completes.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgGrp objFWmsggrp = m_ObjConfHelp.MessageGroup_AfterPDC;
           
            ControllerConfigEnum configench = ControllerConfigEnum.TsrcToggleOff;
            var aefwConfigmsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true); ;
            // Each message is filled by reading the shared m_databuffer_PDC right after one call
            // on m_objPDCtrl. AddRange copies the buffer's current elements, so a message keeps
            // what the buffer held at that moment. Moving a call away from its AddRange would pair
            // the message with another step's buffer.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(configench);           
            aefwConfigmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFWmsggrp.msgList.Add(aefwConfigmsg);

            var afterPDCmsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);            
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(1,true,true,1);
            afterPDCmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFWmsggrp.msgList.Add(afterPDCmsg);
            
            //After PDF Controller config
            var objSrcCAp = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
            // Only the first entry of Src_PDO is edited here: its supply type is forced to Fixed
            // and its USB-suspend bit is cleared.
            m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.Fixed;

            if (m_ObjConfHelp.m_iDualRolePower == 0)
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            else
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;

            m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
            m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            // The whole Src_PDO array is encoded, so any entries after the first go out with
            // whatever values they already hold.
            m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO,5,0.100,5,2,5,3);
            objSrcCAp.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFWmsggrp.msgList.Add(objSrcCAp);

            #region Timers initialisation
            // The two timer messages share a TxTimer of 500 but differ in RxExpTimer: 500 after
            // the T1 configuration and 1000 after T2.
            var TxTimerCon = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.T1);
            TxTimerCon.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            TxTimerCon.TxTimer = 500; //adjust this parameter to decide the tool transmission intercal
            TxTimerCon.RxExpTimer = 500;
            objFWmsggrp.msgList.Add(TxTimerCon);

            var TxTimerConInfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.T2);
            TxTimerConInfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            TxTimerConInfg.TxTimer = 500;
            TxTimerConInfg.RxExpTimer = 1000;
            objFWmsggrp.msgList.Add(TxTimerConInfg);

            // The last message carries only the timestamp assertion built by
            // InsertAssertionMessageListTimestamp(1, 1). It sets TxTimer and leaves RxExpTimer at
            // its default.
            var afterPDCmsg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            afterPDCmsg2.TxTimer = 500;
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            afterPDCmsg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFWmsggrp.msgList.Add(afterPDCmsg2);
            #endregion

            // Communication is re-enabled only when every step above completes. An exception
            // thrown earlier leaves IsTesterCommEn false, because this method does not catch it.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        public override PDTestResult Validate()
        {
            var result = new PDTestResult("Valid Use of GoodCRC on Power up", "");
            // PreVal runs before base.Validate, so the per-mode step IDs are registered before the
            // base validation starts.
            if (IsFWImple)
                PreVal();

            base.Validate();

            // When Check_PC_CP_Assertion returns true, the result it was handed is returned at
            // once and no PD mode is checked.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(result))
                return result;

            try
            {
                if (IsFWImple)
                {
                    // Per-mode checks run only on the firmware path. An exception they raise is
                    // logged, and the result gathered up to that point is still returned.
                    ValidationChanges_FirmwareConfig(result);
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// For each entry in DictPDModeIndex, in the order ToList yields them, asks for that mode's
        /// source and sink step indices within port A's sequence list. It then searches for a
        /// SourceCap sequence on SOP and adds one child result named after the mode's
        /// TestConditionName. Example: with two mode entries, baseTestResult gains two children,
        /// and each child is Incomplete if its SourceCap sequence cannot be found.
        /// </summary>
        void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                List<KeyValuePair<int, PDModeDetails>> listofPDmode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<AtomicMessageSequence> objectACs_params = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                int tStep_AtSrc = 0, tStep_AtSnk = 0;
                PD_Spec_Revision defaultPDRev = PD_Spec_Revision.PD2;
                for (int PD_index = 0; PD_index < listofPDmode.Count; PD_index++)
                {
                    tStep_AtSrc = -1;
                    defaultPDRev = listofPDmode[PD_index].Value.rev;
                    tStep_AtSnk = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(PD_index, out tStep_AtSrc, out tStep_AtSnk, objectACs_params);
                    var curTestRes = new PDTestResult("PD2 and PD3 Mode", "");
                    curTestRes.TestName = listofPDmode[PD_index].Value.TestConditionName;
                    // The step indices just returned for this mode go into the search parameters,
                    // together with the SourceCap name and SOP.
                    var objGetAMS_par = new GetDesiredAMS_Param(tStep_AtSrc, tStep_AtSnk, AMSName.SourceCap, SOP_TYPE.SOP, false, false, false);
                    var useAMS = m_ObjPD2Helper.GetDesiredAMS(objGetAMS_par, true, 0, AMSStatus.UndefinedAMS, true, true, AMSStatus_Secondary.NonIdleAMS);
                    // A null sequence marks the mode Incomplete rather than Fail, and
                    // ValidateRequestMessage is skipped for that mode.
                    if (useAMS != null)
                    {
                        ValidateRequestMessage(useAMS, ref curTestRes);
                    }
                    else
                    {
                        curTestRes.UpdateTestResult(TestResult.Incomplete);
                        curTestRes.UpdateTestDesc("Tester failed to initiate SourceCap message", -1);
                    }
                    baseTestResult.AddTest(curTestRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Registers the same step ID string "1,2" under every PD mode key. An exception stops the
        /// loop at that mode and is only logged, so later modes get no entry.
        /// </summary>
        public void PreVal()
        {
            
            try
            {
                foreach (var curPDMode in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(curPDMode.Key, new PDMStepID("1,2"));
                }

            }
            
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Resolves each element of the expected sequence to a captured message through its
        /// ObtainedPDMsgIndex. Element 0 must be SourceCap, 1 Accept, 2 PS_RDY and 3 GoodCRC, and
        /// each stage runs only when the one before it matched. The first missing or wrong message
        /// ends the chain with one description and verdict on testResult. That result is added to
        /// testConditionresult even after a caught exception.
        /// </summary>
        public void ValidateRequestMessage(AtomicMessageSequence curAMS, ref PDTestResult testConditionresult)
        {
            // The full port A message list is read before the try block and is passed only to the
            // transition-timer check at the end.
            List<PDMessage> curList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            var testResult = new PDTestResult("UUT Response with Request message", "TEST.PD.PROT.SNK.14#1");
            try
            {
                if (curAMS != null)
                {
                    // An empty expected sequence is a Fail here. A first element whose message
                    // lookup returns null is reported as Incomplete further down.
                    if (curAMS.ExpAMS.AmsElement.Count < 1)
                    {
                        testResult.UpdateTestDesc("Expected power negotiation not found", -1);
                        testResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        int SrcCAp = curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage objRecMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(SrcCAp);

                        if (objRecMessage != null)
                        {
                            if (objRecMessage.msgType == MsgType._CTRLDA_SourceCapabilities)
                            {
                                // The SourceCap PDOs are validated as soon as the message is
                                // found, before the sequence length is checked. Their findings are
                                // therefore recorded even when the negotiation is cut short.
                                m_ObjPD2Helper.Validate_SrcCapPDO(objRecMessage, testResult);

                                if (curAMS.ExpAMS.AmsElement.Count < 2)
                                {
                                    testResult.UpdateTestDesc($"InComplete power negotiation at protocol index #{objRecMessage.ActualGlobalIndex}", -1);
                                    testResult.UpdateTestResult(TestResult.Fail);
                                }
                                else
                                {
                                    int acceptmsgid = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PDMessage objAcceptmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(acceptmsgid);

                                    if (objAcceptmsg != null)
                                    {
                                        if (objAcceptmsg.msgType == MsgType._CTRLDA_Accept)
                                        {
                                            // At least three elements are needed before the timing
                                            // and PS_RDY checks below. The Count checks at each
                                            // level keep every indexed access into AmsElement
                                            // within range.
                                            if (curAMS.ExpAMS.AmsElement.Count < 3)
                                            {
                                                testResult.UpdateTestDesc($"InComplete power negotiation at protocol index #{objAcceptmsg.ActualGlobalIndex}", -1);
                                                testResult.UpdateTestResult(TestResult.Fail);
                                            }
                                            else
                                            {

                                                #region tReceiverResponse
                                                // This index is the GoodCRC attached to the
                                                // SourceCap element, not a message index from the
                                                // sequence. A missing GoodCRC is reported as a
                                                // failure instead of a timing result.
                                                int SendGoodCRC = curAMS.ExpAMS.AmsElement[0].GoodCRCInd;
                                                PDMessage objSendmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(SendGoodCRC);

                                                // Times are multiplied by 1000 to compare against a
                                                // limit reported in ms. Example: a GoodCRC stop of
                                                // 1.2040 and an Accept start of 1.2065 give (1.2065
                                                // - 1.2040) * 1000 = 2.5, which passes when
                                                // tReceiverResponse_Max is at least 2.5.
                                                // double.MaxValue is used when the GoodCRC is
                                                // absent, so that case can never meet the limit.
                                                double  diffInMiliSec = objSendmsg != null ? (objAcceptmsg.dStartTime - objSendmsg.dStopTime) * 1000 : double.MaxValue;
                                                
                                                if (objSendmsg == null)
                                                {
                                                    testResult.UpdateTestDesc($"UUT failed to send GoodCRC for SourceCap at protocol index #{objRecMessage.ActualGlobalIndex}", -1);
                                                    testResult.UpdateTestResult(TestResult.Fail);
                                                }
                                                else if (diffInMiliSec <= PDSpecLimits.tReceiverResponse_Max)
                                                {
                                                    testResult.UpdateTestDesc($"UUT respond with a {objAcceptmsg.msgType.DeclaredName()} message within tReceiverResponse_Max {PDSpecLimits.tReceiverResponse_Max}ms at protocol index #{objAcceptmsg.ActualGlobalIndex}", -1);
                                                    testResult.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    testResult.UpdateTestDesc($"UUT failed to respond with a {objAcceptmsg.msgType.DeclaredName()} message within tReceiverResponse_Max {PDSpecLimits.tReceiverResponse_Max}ms at protocol index #{objAcceptmsg.ActualGlobalIndex}", -1);
                                                    testResult.UpdateTestResult(TestResult.Fail);
                                                }

                                                #endregion

                                                #region tSrcTransition verification

                                                // Element 2 is in range because the count was
                                                // checked to be at least 3 above. This check runs
                                                // whatever the timing verdict was, and both checks
                                                // write to the same testResult.
                                                int respond_tSrcReady = curAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                PDMessage objPSReady = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respond_tSrcReady);

                                                // A missing entry is an incomplete negotiation, as
                                                // when the sequence is too short to hold it.
                                                if (objPSReady == null)
                                                {
                                                    testResult.UpdateTestDesc($"InComplete power negotiation at protocol index #{objAcceptmsg.ActualGlobalIndex}", -1);
                                                    testResult.UpdateTestResult(TestResult.Fail);
                                                }
                                                else if (objPSReady.msgType == MsgType._CTRLDA_Ready)
                                                {
                                                    // A fourth element must follow PS_RDY before the
                                                    // transition timer can be measured.
                                                    if (curAMS.ExpAMS.AmsElement.Count < 4)
                                                    {
                                                        testResult.UpdateTestDesc($"InComplete power negotiation at protocol index #{objAcceptmsg.ActualGlobalIndex}", -1);
                                                        testResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                    else
                                                    {
                                                        int respond_GoodCRC = curAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                                        PDMessage objgoodCRC_SrcReady = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respond_GoodCRC);
                                                        if (objgoodCRC_SrcReady != null)
                                                        {
                                                            if (objgoodCRC_SrcReady.msgType == MsgType._CTRLDA_GoodCRC)
                                                            {
                                                                // The PS_RDY and the GoodCRC that follows it are
                                                                // passed, with the full port A list, to the helper
                                                                // that checks tSrcTransReqTimer.
                                                                m_ObjPD2Helper.ValidatetSrcTransReqTimer(testResult,curList, objPSReady, objgoodCRC_SrcReady); //tSrcTransReqTimer verification
                                                            }
                                                            else
                                                            {
                                                                testResult.UpdateTestDesc($"Tester does not send a PS_RDY message", -1);
                                                                testResult.UpdateTestResult(TestResult.Incomplete);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            testResult.UpdateTestDesc($"Tester failed to respond", -1);
                                                            // A null lookup for element 3 counts as Incomplete
                                                            // rather than Fail.
                                                            testResult.UpdateTestResult(TestResult.Incomplete);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    testResult.UpdateTestDesc($"Tester failed to respond Accept message", -1);
                                                    testResult.UpdateTestResult(TestResult.Incomplete);
                                                }


                                                #endregion
                                            }
                                        }
                                        else
                                        {
                                            // Element 1 exists but is not Accept. The type
                                            // actually seen is named in the description, and the
                                            // UUT fails.
                                            testResult.UpdateTestDesc($"UUT responed with a {objAcceptmsg.msgType.DeclaredName()} message at protocol index {objAcceptmsg.ActualGlobalIndex}", -1);
                                            testResult.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        testResult.UpdateTestDesc($"UUT failed to respond to the Tester initiated {objRecMessage.msgType.DeclaredName()}, Please check the protocol capture", -1);
                                        testResult.UpdateTestResult(TestResult.Fail);
                                    }
                                }

                            }
                            else
                            {
                                // A first element other than SourceCap is reported as Incomplete,
                                // not Fail, with the type actually seen and its protocol index.
                                testResult.UpdateTestDesc($"Tester intiated {objRecMessage.msgType.DeclaredName()} message at protocol index {objRecMessage.ActualGlobalIndex} Expected message: SourceCap", -1);
                                testResult.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            // The first element's index did not resolve to a captured message, so
                            // the negotiation is Incomplete.
                            testResult.UpdateTestDesc($"Expected power negotiation not found", -1);
                            testResult.UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Runs outside the try block, so any descriptions set before an exception still reach
            // the mode's result.
            testConditionresult.AddTest(testResult);
        }


    }
}
