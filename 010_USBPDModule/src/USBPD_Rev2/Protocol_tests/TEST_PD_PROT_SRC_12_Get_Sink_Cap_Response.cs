/*
 * Tests whether the UUT answers a Get_Sink_Cap request correctly for its device type and PD
 * revision. Outside firmware mode, Configure first builds a one-entry message group that sends a
 * Get_Sink_Cap header after the power contract. PreConfigure ends the test as unsupported for two
 * port 1 device types. Validate runs the base validation and, in firmware mode, takes each PD mode
 * in dictionary order. For each mode it finds the Get_Sink_Cap sequence in that mode's window and
 * reads the element at position 1 as the UUT's reply.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using TestResult = AppFrameWork.TestResult;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_12_Get_Sink_Cap_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC_12_Get_Sink_Cap_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2_N_PD3;
            // Captured once here; it chooses between building the group locally and running the
            // per-mode checks in Validate.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool BSts = false;
            try
            {
                // Communication is disabled while the group is edited and is enabled again right
                // after the single entry is added.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp FWMsgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg FwMsgGrp_GetSinkCap = new FwMsgCfg(true, true, SOP_TYPE.SOP_MSG, false);
                // The group holds only this Get_Sink_Cap header, sent with a TxTimer of 50.
                FwMsgGrp_GetSinkCap.UpdateHeader(MsgType.GetSinkCap, 2, 0, false);
                FwMsgGrp_GetSinkCap.TxTimer = 50;
                FWMsgGroup.msgList.Add(FwMsgGrp_GetSinkCap);
                BSts = true;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return BSts;
        }

        public override bool Configure()
        {
            bool BSts = false;
            try
            {
                // Firmware mode skips group construction and reports success whatever
                // base.Configure returns.
                if (IsFWImple)
                {
                    BSts = true;
                    base.Configure();
                }
                else
                {
                    // The base configuration runs only after the group is built; if construction
                    // fails, Configure returns false without calling base.Configure.
                    if (ConstructAfterPDCMessageGroup())
                        BSts = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return BSts;
        }

        public override bool PreConfigure()
        {
            var bStatus = false;
            try
            {
                // Only DFP_N_UFP and PD2_CBL_RESP on port 1 are rejected. These get UNSUPP on
                // ObjTestResults and a false return, so the base pre-configuration is skipped.
                if (ModuleHelper.DUTType_P1 != USBPDDeviceType.DFP_N_UFP && ModuleHelper.DUTType_P1 != USBPDDeviceType.PD2_CBL_RESP)
                {
                    bStatus = base.PreConfigure();
                }
                else
                {
                    ObjTestResults.UpdateTestDesc("UUT is not applicable to this tests");
                    ObjTestResults.UpdateTestResult(TestResult.UNSUPP);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        public override PDTestResult Validate()
        {
            PDTestResult objPDTestResult = new PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                base.Validate();
                // Outside firmware mode only the base validation runs, and the returned result has
                // no per-mode entries.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(objPDTestResult);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objPDTestResult;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // The dictionary is copied to a list and indexed by position rather than by key,
                // so the keys need not be contiguous. The position is still what selects each
                // mode's AMS and assertion windows.
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int index = 0; index < lstPDModes.Count; index++)
                {
                    PDTestResult PDCurrentResult = new PDTestResult("PD2 and PD3 Mode", "");
                    PDCurrentResult.TestName = lstPDModes[index].Value.TestConditionName;
                    // The mode's spec revision is passed on, because cable-responder verdicts
                    // depend on it.
                    ValidateGetSinkCapNew(PDCurrentResult, index, lstPDModes[index].Value.rev);
                    testResult.AddTest(PDCurrentResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidateGetSinkCapNew(PDTestResult revTestResult, int i, PD_Spec_Revision specRev)
        {
            try
            {
                var lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                #region Retrieving the AMS start and end index..
                int iStAmsList = -1;
                int iSPAmsList = -1;
                // Bounds start at -1 and are filled with this mode's range in the port A AMS list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, lstAMS, false);

                int iStAssertionPack;
                int iSpAssertionPack;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStAssertionPack, out iSpAssertionPack, msgList, false);

                CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(msgList, iStAssertionPack, iSpAssertionPack, lstAMS, iStAmsList, iSPAmsList);
                #endregion

                int amsIndex = 1;
                int iStGlobalIndex = 0;
                int iSPGlobalIndex = 0;
                // The Get_Sink_Cap sequence is looked up at position 1 within this mode's window.
                AtomicMessageSequence amsGetSinkCap = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, amsIndex, currentIterationDetails, out iStGlobalIndex, out iSPGlobalIndex, AMSName.Check_UUT_Sends_Get_SINK_Cap_Response);
                if (amsGetSinkCap != null)
                {
                    // At least two elements are needed, because the reply is read from position 1.
                    // With one element or fewer, the whole mode is marked FAIL without a
                    // sub-result.
                    if (amsGetSinkCap.ExpAMS.AmsElement.Count > 1)
                    {
                        PDTestResult SinkCapResult = new PDTestResult("Get_Sink_Cap response check", "TEST.PD.PROT.SRC.12#1");
                        // The element's obtained message index is used as a global index into the
                        // full captured message list.
                        int index1 = amsGetSinkCap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        var msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index1);

                        if (msg != null)
                        {
                            // For a PD3 cable responder, a Reject passes only under PD2 and a
                            // Not_Supported passes only under PD3. Any other reply fails, and the
                            // sender is not checked on this path.
                            if (ModuleHelper.DUTType == USBPDDeviceType.PD3_Cbl_Resp)
                            {
                                if (msg.msgType == MsgType.Reject)
                                {
                                    SinkCapResult.UpdateTestDesc(string.Format("UUT respond {0} to Get_Sink_Cap message.Protocol index {1}", msg.msgType.DeclaredName(), msg.ActualGlobalIndex));
                                    if (specRev == PD_Spec_Revision.PD2)
                                        SinkCapResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        SinkCapResult.UpdateTestResult(TestResult.FAIL);
                                }
                                else
                                {
                                    SinkCapResult.UpdateTestDesc(string.Format("UUT respond {0} to Get_Sink_Cap message at protocol index {1}", msg.msgType.DeclaredName(), msg.ActualGlobalIndex));
                                    if (msg.msgType == MsgType.Not_Supported)
                                    {
                                        if (specRev == PD_Spec_Revision.PD3)
                                            SinkCapResult.UpdateTestResult(TestResult.PASS);
                                        else
                                            SinkCapResult.UpdateTestResult(TestResult.FAIL);
                                    }
                                    else
                                        SinkCapResult.UpdateTestResult(TestResult.FAIL);

                                }
                            }
                            else if (ModuleHelper.DUTType == USBPDDeviceType.DFP
                                || ModuleHelper.DUTType == USBPDDeviceType.UFP || ModuleHelper.DUTType == USBPDDeviceType.DRP)
                            {
                                // DFP, UFP and DRP UUTs pass only when the reply is
                                // Sink_Capabilities sent by the UUT rather than the tester.
                                if (msg.msgType == MsgType.SinkCapabilities
                                   && msg.IsTesterMsg == false)
                                {
                                    SinkCapResult.UpdateTestDesc(string.Format("UUT respond {0} to Get_Sink_Cap message.Protocol index {1}", msg.msgType.DeclaredName(), msg.ActualGlobalIndex));
                                    SinkCapResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    SinkCapResult.UpdateTestDesc(string.Format("UUT respond {0} to Get_Sink_Cap message at protocol index {1}", msg.msgType.DeclaredName(), msg.ActualGlobalIndex));
                                    SinkCapResult.UpdateTestResult(TestResult.FAIL);
                                }

                            }
                            else
                            {
                                // Any other UUT type is marked unsupported for this mode only, not
                                // for the whole test.
                                SinkCapResult.UpdateTestDesc("UUT is not applicable to this tests");
                                SinkCapResult.UpdateTestResult(TestResult.UNSUPP);
                            }
                        }
                        else
                        {
                            // A null message means the reply index did not resolve in the total
                            // list. The failure cites the sequence's AMS index because there is no
                            // protocol index to report.
                            SinkCapResult.UpdateTestDesc(string.Format("UUT not respond to Get_Sink_Cap message at AMS index {0}.", amsGetSinkCap.AmsIndex));
                            SinkCapResult.UpdateTestResult(TestResult.FAIL);
                        }
                        revTestResult.AddTest(SinkCapResult);
                    }
                    else
                    {
                        revTestResult.UpdateTestDesc("UUT not respond to Get_Sink_Cap message");
                        revTestResult.UpdateTestResult(TestResult.FAIL);
                    }

                }
                else
                {
                    // With no sequence found, a Sink or DRP tester falls back to validating Rp
                    // packets for the mode under key 1. Any other power role marks this mode
                    // UNDEF.
                    if (objBringUp.PowerRole == TesterPowerRole.Sink ||
                       objBringUp.PowerRole == TesterPowerRole.DRP)
                    {
                        //and Rp is DUT validate
                        PDModeDetails pdModeDetails1 = null;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out pdModeDetails1);
                        m_ObjPD2Helper.ValidateRpPackets(pdModeDetails1, revTestResult);
                    }
                    else
                    {
                        revTestResult.UpdateTestDesc("Tester message is missing");
                        revTestResult.UpdateTestResult(TestResult.UNDEF);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a mode can end with partial or no sub-results.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }

}
