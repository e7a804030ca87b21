/*
 * Runs a USB PD source protocol test in which the tester sends an Alert after the power contract
 * and checks how the UUT answers it. Configure follows one of two paths. In the firmware path it
 * only runs the base configuration. Otherwise it builds the after-contract message group,
 * configures, sets a request message and bring-up fields, and then configures again. Validate runs
 * the base checks and stops early if the CC/PD assertion check reports a problem. In the firmware
 * path it then repeats the Alert-response check once for each supported PD mode, within that
 * mode's AMS and packet index window, and adds one child result per mode.
 */
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Linq;
using BeltaRex;
using System.Collections.Generic;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// #TEST.PD.PROT.SRC3.5
    /// </summary>
    class TEST_PD_PROT_SRC_3_5_Alert_Response_Battery_Status_Change : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        public TEST_PD_PROT_SRC_3_5_Alert_Response_Battery_Status_Change(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Configure and Validate both branch on the value read here, so the host setting at
            // construction time decides which path this test instance takes.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// To construct DTA message group for specific test cases
        /// </summary>
        /// <returns>bool</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Stays false if any step throws, and Configure then skips base configuration in the
            // non-firmware path.
            bool success = false;
            try
            {
                // Tester communication is switched off while the group entries are built and
                // switched back on at the end of the try block.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp DTAMsgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg pdMessageCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                pdMessageCfg1.UpdateHeader(MsgType.AlertMessage, 2, 1, false);
                pdMessageCfg1.UpdatePayload(new List<uint>() { 0x02100000 });
                // The Alert entry is added before the GoodCRC entry, so it comes first in the
                // after-contract group.
                DTAMsgGroup.msgList.Add(pdMessageCfg1);

                // added for sending GoodCRC in PDC
                FwMsgCfg pdMessageCfgGoodCRC1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                pdMessageCfgGoodCRC1.TxTimer = 100;
                // m_databuffer_PDC is copied into the GoodCRC entry right after this call, so the
                // entry holds whatever bytes the controller buffer contains at that point.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                pdMessageCfgGoodCRC1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                DTAMsgGroup.msgList.Add(pdMessageCfgGoodCRC1);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                success = true;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return success;
        }
        /// <summary>
        /// Test case perform preconfiguration
        /// </summary>
        /// <returns>bool</returns>
        public override bool PreConfigure()
        {
            
            bool IsPreconfigSuccessful = false;           

            try
            {
                // Any exception is logged and the method returns false; otherwise it returns
                // exactly what the base returns.
                IsPreconfigSuccessful = base.PreConfigure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return IsPreconfigSuccessful;          

        }
        /// <summary>
        /// Configures Tester settings
        /// </summary>
        /// <returns>bool</returns>
        public override bool Configure()
        {
            bool IsConfigSucess = false;

            try
            {
                #region PD3_Changes_Verification_Process
                // In the firmware path the flag is set to true before base.Configure runs, and the
                // base return value is not used, so this path reports success whatever the base
                // returns.
                if (IsFWImple)
                {
                    IsConfigSucess = true;
                    base.Configure();
                }
                else
                {
                    // Added changes for IPD support
                    if (ConstructAfterPDCMessageGroup())
                    {
                        // This first result is overwritten by the second base.Configure call
                        // below. It only decides nothing by itself.
                        IsConfigSucess = base.Configure();

                        // To set IPD SUPPORT input as true in test result based on UUT extended message capability.
                        bool RetVal = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();

                        // To send Chunked unsupported Message to Source
                        NorveVo.RequestMessage reqMsg = new NorveVo.RequestMessage(false);
                        reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);

                        // The request message is stored before the bring-up update and the second
                        // configuration, so that reconfiguration runs with it in place.
                        m_ObjConfHelp.ReqMsg = reqMsg;

                        //To update the First Tester field depending on the support of Unchunkmessage by setting request message.
                        UpdateBringUpDefaultValues(1);

                        // To Re configure the UUT
                        IsConfigSucess = base.Configure();
                    }
                }
                #endregion             

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return IsConfigSucess;
        }
        /// <summary>
        /// Validate the test case result
        /// </summary>
        /// <returns>PDTestResult</returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Return test result parameter.
            TestCaseHelper.PDTestResult FinalResult = new TestCaseHelper.PDTestResult("Validate Alert Response Battery Status message", "");
            try
            {
                // Step conditions are registered for every mode before base.Validate runs.
                if (IsFWImple)
                    PreVal();

                base.Validate();
                // To Check for CC presence and PD communication.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(FinalResult))
                {
                    // If the assertion check reports a problem, the result is returned without any
                    // per-mode child results.
                    return FinalResult;
                }

                // The non-firmware path adds nothing beyond the base validation and the assertion
                // check.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(FinalResult);
                }
                else
                {
                }

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return FinalResult;
        }
        /// <summary>
        /// To validate the specific collection of AMS outputs when firmware config enabled.
        /// </summary>
        /// <param name="baseTestResult"></param>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult baseTestResult)
        {
            
            List<KeyValuePair<int, PDModeDetails>> Dict_List = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
            // The position i in the snapshot list, not the dictionary key, is passed on as the
            // mode index for the window lookups.
            for (int i = 0; i < Dict_List.Count; i++)
            {
                TestCaseHelper.PDTestResult PDModeResult = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                PDModeResult.TestName = Dict_List[i].Value.TestConditionName;                              
                ValidateAlertResponseBatteryFwCfg(PDModeResult, i);
                baseTestResult.AddTest(PDModeResult);
            }
        }

        private void ValidateAlertResponseBatteryFwCfg(TestCaseHelper.PDTestResult testCaseResult
            ,int i)
        {
            
            try
            {
                          
                List<AtomicMessageSequence> TotalAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> PowerDeliverycontract = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int iStAms = -1;
                int iSPAms = -1;

                // These calls turn mode index i into start and stop indexes for the AMS list and
                // the packet list. CurrentIterationDetails bundles them so the searches below stay
                // inside this mode's window.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAms, out iSPAms, TotalAmsList);

                int iStCC = -1;
                int iSPCC = -1;

                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStCC, out iSPCC, PowerDeliverycontract);

                CurrentIterationDetails currentIteration = new CurrentIterationDetails(PowerDeliverycontract, iStCC, iSPCC, TotalAmsList, iStAms, iSPAms);

                TestCaseHelper.PDTestResult objTestResult1 = new TestCaseHelper.PDTestResult("Get_Battery_Status check", "TEST.PD.PROT.SRC3.5#2");
                int iDesireRetryAms = 1;
                int iAmsIndex = 0;
                int firstPacketIndex = 0;
                // Searches the current window for the tester-initiated Alert AMS. A null result
                // leads to the power-role fallback further down.
                AtomicMessageSequence amsOne = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, iDesireRetryAms,currentIteration, out iAmsIndex, out firstPacketIndex, AMSName.AlertTesterInitiated);

                if (amsOne != null)
                {
                    // Tester has send partner alert with battery status
                    //Get the UUT response ie) GoodCRC and Alert response message 
                    int iObtainedPDMsgIndex = amsOne.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // PD3_Changes : To get the Alert message sent by Tester
                    if (iObtainedPDMsgIndex > 0)
                    {
                        PDMessage pdmGetBatteryStatus = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iObtainedPDMsgIndex);

                        // PD3_Changes
                        if (pdmGetBatteryStatus != null && pdmGetBatteryStatus.msgType == MsgType.AlertMessage && pdmGetBatteryStatus.IsTesterMsg)
                        {
                            string errorMsg = string.Format("{0} is not respond to {1} message at protocol index {2}.",
                                OriginType.UUT.DeclaredName(), MsgType.AlertMessage.DeclaredName(), pdmGetBatteryStatus.ActualGlobalIndex);

                            // This text is used only by the two branches where the UUT gives no
                            // GoodCRC or no response, and both of those branches mark the check
                            // Pass.
                            testCaseResult.MapPacketDetails(pdmGetBatteryStatus, null);

                            int goodCRCIndex;
                            bool isGoodCRCFound;
                            // Looks in the full packet list for the GoodCRC tied to the Alert's
                            // global index. A response is looked for only if that GoodCRC exists
                            // and was sent by the UUT.
                            PDMessage objPDGoodCRC = PDStateMachine.VerifyGoodCRCresponse(PowerDeliverycontract, pdmGetBatteryStatus.msgType, pdmGetBatteryStatus.ActualGlobalIndex, true, out goodCRCIndex, out isGoodCRCFound, false);

                            if (objPDGoodCRC != null && !objPDGoodCRC.IsTesterMsg)
                            {
                                ValidateMsgSeq objectValidateMsgSeq = new ValidateMsgSeq(MsgType.AlertMessage, true, 0, SOP_TYPE.SOP, pdmGetBatteryStatus.ActualGlobalIndex, MsgTypeSec.BatteryStatus);

                                int responseIndex;
                                // The search starts one packet after the Alert's global index and
                                // stays inside this iteration's message list.
                                PDMessage objPDBatteryStatusResp = m_ObjPD2Helper.GetPDMsgResponseFromList(currentIteration.msgList, pdmGetBatteryStatus.ActualGlobalIndex + 1, objectValidateMsgSeq, out responseIndex, true, true, false);

                                if (objPDBatteryStatusResp != null && !objPDBatteryStatusResp.IsTesterMsg)
                                {
                                    ValidateAlertResponseMessage_As2(objTestResult1, pdmGetBatteryStatus, objPDBatteryStatusResp);
                                    // The response found here is added to the ignore list for this
                                    // iteration.
                                    m_ObjPD2Helper.AddIgnoreList(objPDBatteryStatusResp, currentIteration);
                                }
                                else
                                {
                                    objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    objTestResult1.UpdateTestDesc(errorMsg);
                                }
                            }
                            else
                            {
                                objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                objTestResult1.UpdateTestDesc(errorMsg);
                            }
                        }
                        else
                        {
                            objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            objTestResult1.UpdateTestDesc(string.Format("{0} failed to sent the {1} message.", OriginType.Tester.DeclaredName(), MsgType.AlertMessage.DeclaredName()));
                        }
                    }
                    else
                    {
                        objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        objTestResult1.UpdateTestDesc(string.Format("{0} failed to sent the {1} message.", OriginType.Tester.DeclaredName(), MsgType.AlertMessage.DeclaredName()));
                    }
                }
                else
                {
                    // With no Alert AMS, a Sink or DRP tester instead validates Rp packets for the
                    // last mode. For example, with three modes TryGetValue looks up key 2. If that
                    // key is missing, the mode detail passed on is null.
                    if (objBringUp.PowerRole == TesterPowerRole.Sink || objBringUp.PowerRole == TesterPowerRole.DRP)
                    { 
                        PDModeDetails objpPDModeDetail = null;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Count -1, out objpPDModeDetail);
                        m_ObjPD2Helper.ValidateRpPackets(objpPDModeDetail, objTestResult1);
                    }
                    else
                    {
                        objTestResult1.UpdateTestDesc(string.Format("{0} initiated message is missing", OriginType.Tester.DeclaredName()));
                        objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    }
                }
                // The check result is added to the mode result on every branch that does not
                // throw.
                testCaseResult.AddTest(objTestResult1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Pre val
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Each mode key gets step ID "1". If an Add throws, the exception is logged
                    // and the remaining modes are not added.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// To update bringup default values
        /// </summary>
        /// <param name="unChunked">value to be updated with bringup inputs fields.</param>
        private void UpdateBringUpDefaultValues(int unChunked)
        {
            // To Update the Bring up values based on cuttrent test.
            TesterFields_Validation objTesterFields_Validation = new TesterFields_Validation(0,
                    m_ObjConfHelp.m_iDualRolePower, unChunked);

            // The values passed in are the constant 0, the configured dual-role-power value and
            // the caller's unchunked flag (1 from Configure). They are handed to the helper as one
            // TesterFields_Validation object.
            m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields_Validation);
        }
        /// <summary>
        /// Validates Alert Response for AlertMessage sent by Tester
        /// </summary>
        /// <param name="valOneTestResult">Base PDTestResult</param>
        /// <param name="alertPDMsg">Alert Message sent by Tester</param>
        /// <param name="respOfAlertPdMsg">Response PDMsg for Alert Message sent tester</param>
        private void ValidateAlertResponseMessage_As2(TestCaseHelper.PDTestResult valOneTestResult,
            PDMessage alertPDMsg, PDMessage respOfAlertPdMsg)
        {
            // Stays false for any unlisted response type, so the default case ends as Fail.
            bool expected = false;
            try
            {
                string traceResponse = string.Format("{0} responded with {1} message at protocol index {2}.", OriginType.UUT.DeclaredName(),
                     respOfAlertPdMsg.msgType.DeclaredName(), respOfAlertPdMsg.ActualGlobalIndex);

                switch (respOfAlertPdMsg.msgType)
                {
                    case MsgType.GetSinkCap:
                        // Checking for a Get_Sink_Cap response is fully delegated to the helper,
                        // whose return value decides Pass or Fail.
                        expected = m_ObjPD2Helper.ValidateAlertRespAndVIFSnkPPSAPDO(valOneTestResult, alertPDMsg, respOfAlertPdMsg, true);
                        break;
                    case MsgType.GetBatteryStatus:
                        // Times are in seconds, so the limit is divided by Thousand and the
                        // displayed gap is multiplied by it. The check passes only when the gap is
                        // strictly longer than the limit: with a 15 ms limit, a 0.020 s gap passes
                        // and a 0.010 s gap fails. The gap is rounded to 3 decimals before
                        // scaling, so 0.01234 s is shown as 12 ms.
                        double differenceTime = respOfAlertPdMsg.dStartTime - alertPDMsg.dStopTime;
                        double maxTime = (PDSpecLimits.tCtsAfterLastPoint / PDSpecLimits.Thousand);
                        expected = differenceTime > maxTime;
                        valOneTestResult.UpdateTestDesc(string.Format("{0} Expected time interval [{1}ms] and ", traceResponse, PDSpecLimits.tCtsAfterLastPoint) +
                            string.Format("obtained time difference is [{0}ms].Protocol index {1}", System.Math.Round(differenceTime, 3) * PDSpecLimits.Thousand,
                            respOfAlertPdMsg.ActualGlobalIndex));
                        break;
                    case MsgType.BatteryStatus:
                        // A Battery_Status response passes without any timing check.
                        expected = true;
                        valOneTestResult.UpdateTestDesc(traceResponse);
                        break;
                    default:
                        valOneTestResult.UpdateTestDesc(traceResponse);
                        break;
                }

                // If an exception is thrown before this line, the result keeps whatever state it
                // had.
                valOneTestResult.UpdateTestResult(expected ? AppFrameWork.TestResult.Pass : AppFrameWork.TestResult.Fail);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
