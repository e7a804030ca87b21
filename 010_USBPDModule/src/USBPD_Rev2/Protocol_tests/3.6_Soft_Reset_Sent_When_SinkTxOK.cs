using BeltaRex;
using System;
using System.Linq;
using SelvaDex;
using NorveVo.AMS_validation;
using System.Collections.Generic;
using AppFrameWork;


namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// #TEST.PD.PROT.SRC3.6
    /// </summary>
    class TEST_PD_PROT_SRC_3_6_Soft_Reset_Sent_When_SinkTxOK : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }
        public TEST_PD_PROT_SRC_3_6_Soft_Reset_Sent_When_SinkTxOK(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// To construct DTA message group for specific test cases
        /// </summary>
        /// <returns>bool</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool success = false;
            try
            {
                // Tester communication is off while the three entries are built and is switched
                // back on at the end. An exception before then leaves it off and returns false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp pdMessageGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg pdMessageCfgGoodCRC1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // This withholds the GoodCRC for the UUT's Source_Cap and fills m_databuffer_PDC
                // for the entry below. It must run before the copy.
                m_ObjConfHelp.m_objPDCtrl.DisableGoodCRC_IndivdualPDMessage(MsgType.SourceCap, false, 0, false);               
                // The buffer contents are copied now. Later calls overwrite the buffer, not this
                // entry.
                pdMessageCfgGoodCRC1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                pdMessageGrp.msgList.Add(pdMessageCfgGoodCRC1);

                // The second entry takes whatever the controller-configuration call writes into
                // the shared buffer.
                FwMsgCfg pdMessageCfgSoftReset1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
               
                // Sending SendGetSrcCap = 110, for making PDC to ignore the received Get_Source_Cap message.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SendGetSrcCap);

                // TxTimer 1 is set on the first (GoodCRC) entry, not on the entry being built
                // here.
                pdMessageCfgGoodCRC1.TxTimer = 1;
                // This copy must follow SetControllerConfiguration, because that call is what
                // fills the buffer.
                pdMessageCfgSoftReset1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                pdMessageGrp.msgList.Add(pdMessageCfgSoftReset1);

                // The third entry is built from the buffer contents left by SendCommand for
                // Get_Source_Cap on SOP.
                FwMsgCfg pdMessageCfgSoftReset2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                // SendCommand has to run before the copy on the next line so the buffer holds this
                // command.
                m_ObjConfHelp.m_objPDCtrl.SendCommand(new NorveVo.PDCommandParameter(MsgType.GetSourceCap, SOP_TYPE.SOP, VDM_CMD.VDM_ExitMode, 0));
                pdMessageCfgSoftReset2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                pdMessageGrp.msgList.Add(pdMessageCfgSoftReset2);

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
                #region Changes_for_Vendor_Defined_Alert 
                // Ignore the changes if firmware configiguration available. (Or) FW_IMPLEMENTATION switch is On.
                if (IsFWImple)
                {
                    // On the firmware path, success is true whatever base.Configure returns.
                    IsConfigSucess = true;
                    base.Configure();
                }
                else
                {
                    // Added changes for IPD support
                    if (ConstructAfterPDCMessageGroup())
                    {
                        // ConstructAfterPDCMessageGroup must succeed first. Otherwise
                        // base.Configure is skipped and false is returned.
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
            TestCaseHelper.PDTestResult FinalResult = new TestCaseHelper.PDTestResult("Validate Soft_Reset Sent Regardless of Rp Value", "");
            try
            {

                // PD3_Changes : TO Ignore DUT Initiator Cboks while power bank discover partner module
                // with PD2.0 specification case: MTP/Source
                ComValIgnMod comValObjignMod9 = new ComValIgnMod(true, true, CommonValTypeEn.IgnoreDUTInitiatorChecks);
                // The ignore entry is added before base.Validate so the generic checks see it.
                // Every call to Validate adds another one.
                m_ObjPD2Helper.IgnoreList.Add(comValObjignMod9);

                if (IsFWImple)
                    PreVal();

                base.Validate();

                // To Check for CC presence and PD communication.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(FinalResult))
                {
                    // A true result means the assertion check has already written the outcome, so
                    // the per-mode loop is skipped.
                    return FinalResult;
                }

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

            // This is a snapshot of the modes. Position i, not the dictionary key, selects the
            // iteration window.
            List<KeyValuePair<int, PDModeDetails>> Dict_List = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
            for (int i = 0; i < Dict_List.Count; i++)
            {
                TestCaseHelper.PDTestResult PDModeResult = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                PDModeResult.TestName = Dict_List[i].Value.TestConditionName;                
                ValidateGetSourceCapFwCfg(PDModeResult, i);
                baseTestResult.AddTest(PDModeResult);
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
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// To validate Source Caps send by Tester for fwconfig pd3 case.
        /// </summary>
        /// <param name="testCaseResult">test case result</param>
        private void ValidateGetSourceCapFwCfg(TestCaseHelper.PDTestResult testCaseResult
            ,int i)
        {
            // Create a list of AMS from given AMS database
            List<AtomicMessageSequence> AMSfulllist = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

            // Create a list of Remote device (here UUT) PD-Communication packets - Stream services only returns UUTTotalmsg list, 
            // hence having the UUT message list in hand, we have to construct the TestAppTotalmsg list as well. 
            // The algorithms will get the packet response for s_msg (start packet) and sp_msg (= end packet - 1). 
            // For instance some like - GetDesiredAMS(s_msg, UUTTotalmsg, AmsIns.AmsName);
            List<PDMessage> UUTTotalmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

            int iStAms = -1;
            int iSPAms = -1;
      
            // Get AMS stated and ended index for controlled iteration (for ESD/Discover identity)
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAms, out iSPAms, AMSfulllist);

            int iStCC = -1;
            int iSPCC = -1;
            // Get Assertion index stated and ended index for controlled iteration (for ESD/Discover identity)
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStCC, out iSPCC, UUTTotalmsg);

            CurrentIterationDetails currentIteration = new CurrentIterationDetails(UUTTotalmsg, iStCC, iSPCC, AMSfulllist, iStAms, iSPAms);

            // The check is named and tagged for SRC3.6 and is added to the mode result on every
            // path.
            TestCaseHelper.PDTestResult objTestResult1 = new TestCaseHelper.PDTestResult("Soft_Reset check", "TEST.PD.PROT.SRC3.6#1");
            int iDesireRetryAms = 1;
            int iAmsIndex = 0;
            int firstPacketIndex = 0;
            // This searches for the tester-initiated Get_Source_Cap sequence name within this iteration's
            // AMS window.
            AtomicMessageSequence amsOne = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, iDesireRetryAms,currentIteration, out iAmsIndex, out firstPacketIndex, AMSName.Get_Source_Capabilities);
            if (amsOne != null)
            {
                // The whole found sequence is excluded from the generic checks.
                ComValIgnMod comValObjignMod1 = new ComValIgnMod(amsOne.AmsIndex, true, CommonValTypeEn.IgnoreChecks);
                m_ObjPD2Helper.IgnoreList.Add(comValObjignMod1);
                int iObtainedPDMsgIndex = amsOne.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                // A negative index is rejected. The upper bound is compared with this iteration's
                // list, while the fetch uses the port's full list.
                if ((iObtainedPDMsgIndex > -1) && currentIteration.msgList.Count > iObtainedPDMsgIndex)
                {
                    //Tester sent Get Source Capablity message.
                    PDMessage pdmgetSrcCapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iObtainedPDMsgIndex);
                    testCaseResult.MapPacketDetails(pdmgetSrcCapMessage, null);

                    // To verify that the Tester sent Get_Source_cap message.
                    if (pdmgetSrcCapMessage.msgType == MsgType.GetSourceCap && pdmgetSrcCapMessage.IsTesterMsg)
                    {
                        // To verify the Uut responded with GoodCRC message.
                        int iAmsNoOFPckts = amsOne.ExpAMS.AmsElement[0].GoodCRCInd;

                        // As the GoodCRC is already Validated by AMS, considering the AMS index for finding the next packet
                        if (currentIteration.msgList.Count > iAmsNoOFPckts)
                        {
                            PDMessage pdmGoodCRCMsgType = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iAmsNoOFPckts);

                            //PD3_Change_PDC_acting_as_Pseudo_UUT_for_AMS : Adding changes with pdmGoodCRCMsgType.IsTesterMsg condition
                            if (pdmGoodCRCMsgType.msgType == MsgType.GoodCRC && !pdmGoodCRCMsgType.IsTesterMsg)
                            {
                                // PD3_Changes
                                if (amsOne.ExpAMS.AmsElement.Count > 1)
                                {
                                    // The second element's index points to the UUT message that
                                    // follows the GoodCRC.
                                    int uiNxtToGoodCRCIndex = amsOne.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                    // As the GoodCRC is already Validated by AMS, considering the AMS index for finding the next packet
                                    if (currentIteration.msgList.Count > uiNxtToGoodCRCIndex)
                                    {
                                        // Description : Message comparison - UUT should have sent the Source_Cap after GoodCRC.
                                        PDMessage pdmSoftRstMsgType = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(uiNxtToGoodCRCIndex);

                                        // To verify that the UUT responded with Source_Cap message after sending GoodCRC.
                                        // PD3_Change_PDC_acting_as_Pseudo_UUT_for_AMS 
                                        if (pdmSoftRstMsgType.msgType == MsgType.SourceCap && !pdmSoftRstMsgType.IsTesterMsg)
                                        {
                                            // PD3_Change_PDC_acting_as_Pseudo_UUT_for_AMS : Ignored GoodCRC as this scenario is redundant.
                                            comValObjignMod1 = new ComValIgnMod(pdmSoftRstMsgType.ActualGlobalIndex, false, CommonValTypeEn.ReceivedCorruptedMsg, true);
                                            // The UUT's Source_Cap goes on the ignore list as a
                                            // corrupted-message entry, so the missing GoodCRC is
                                            // not reported twice.
                                            m_ObjPD2Helper.IgnoreList.Add(comValObjignMod1);

                                            // A retry count of 4 or more fails the check without
                                            // measuring the soft reset timing.
                                            if (amsOne.ExpAMS.AmsElement[1].RetryCount < 4)
                                            {
                                                ValidateSoftResetFwCfg(objTestResult1, pdmSoftRstMsgType, currentIteration);
                                            }
                                            else
                                            {
                                                objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                objTestResult1.UpdateTestDesc(string.Format("UUT respond SoftReset,{0} message nRetryCount is {1} .", amsOne.ExpAMS.AmsElement[1].ReqMsgType.DeclaredName(), amsOne.ExpAMS.AmsElement[1].RetryCount));
                                            }
                                        }
                                        else
                                        {
                                            objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            // The description quotes the GoodCRC's index, not the
                                            // index of the unexpected message.
                                            objTestResult1.UpdateTestDesc(string.Format("UUT respond with incorrect message at protocol index {0}.", pdmGoodCRCMsgType.ActualGlobalIndex));
                                        }
                                    }
                                }

                            }
                            else
                            {
                                objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                objTestResult1.UpdateTestDesc(string.Format("UUT not respond to Get_Source_Cap message at protocol index {0}.", pdmgetSrcCapMessage.ActualGlobalIndex));
                            }

                        }
                    }
                    else
                    {
                        objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        objTestResult1.UpdateTestDesc(string.Format("Tester message is missing at AMS index {0}.", amsOne.AmsIndex));
                    }
                }
                else
                {
                    objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    objTestResult1.UpdateTestDesc(string.Format("Tester message is missing at AMS index {0}.", amsOne.AmsIndex));
                }     
            }
            else
            {
                // With no sequence found, a Sink or DRP tester falls back to checking Rp packets
                // of the last mode, assuming keys run 0..Count-1. A missing key passes a null
                // detail.
                if (objBringUp.PowerRole == TesterPowerRole.Sink || objBringUp.PowerRole == TesterPowerRole.DRP)
                {
                    //To find Src_caps from last index 
                    PDModeDetails objpPDModeDetail = null;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Count -1, out objpPDModeDetail);
                    m_ObjPD2Helper.ValidateRpPackets(objpPDModeDetail, objTestResult1);
                }
                else
                {
                    objTestResult1.UpdateTestDesc("Tester initiated message is missing");
                    objTestResult1.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                }
            }       

            testCaseResult.AddTest(objTestResult1);
        }
        /// <summary>
        /// To validate the SoftReset sent by Uut.
        /// </summary>
        /// <param name="testCaseResult">test case result</param>
        /// <param name="srcCapPDMsg">Source_Cap packet sent by UUT</param>
        /// <param name="objCurrentIterationDetail"></param>
        private void ValidateSoftResetFwCfg(TestCaseHelper.PDTestResult testCaseResult, PDMessage srcCapPDMsg, CurrentIterationDetails objCurrentIterationDetail)
        {
            
            // Gets SoftReset(tester) AMS and ObtainedPDMsg indexes.
            GetDesiredAMS_Param objGetDesiredAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SoftResetTesterInitiated, SOP_TYPE.SOP);
            // PD3_Changes : Data message should be ignored while checking for Assertion sequence
            AtomicMessageSequence amsSoftReset = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMSParam, false, 0, AMSStatus.DontCare, false, true, 
                AMSStatus_Secondary.Source_PostAssertionWaitLoop);

            string errormessage = string.Format("UUT not initiated Soft_Reset message at protocol index {0}.",
                srcCapPDMsg.ActualGlobalIndex);

            if (amsSoftReset != null)
            {
                ComValIgnMod comValObjignMod14 = new ComValIgnMod(amsSoftReset.AmsIndex, true, CommonValTypeEn.IgnoreChecks);
                // The soft reset sequence is excluded from the generic checks so that only this
                // timing check judges it.
                m_ObjPD2Helper.IgnoreList.Add(comValObjignMod14);

                // PD3_Changes : Message comparison
                int softResetIndex = amsSoftReset.ExpAMS.AmsElement[0].ObtainedPDMsgIndex - 1;

                //PD3_Changes : Edited!
                if (softResetIndex > -1 && m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > softResetIndex)
                {
                    // Find returns the first Soft_Reset in list order whose global index is at or
                    // after the computed index. That can be a tester message, which the next
                    // condition rejects.
                    PDMessage pdmSoftReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType ==
                    MsgType.SoftReset && x.ActualGlobalIndex >= softResetIndex);

                    // PD3_Change_PDC_acting_as_Pseudo_UUT_for_AMS : Modified the last condition.
                    if (pdmSoftReset != null && pdmSoftReset.msgType == MsgType.SoftReset && !pdmSoftReset.IsTesterMsg)
                    {
                        // PD3_Changes
                        double packetStartTime = pdmSoftReset.dStopTime;
                        double endTime = srcCapPDMsg.dStopTime;
                        // The interval runs from the end of the Source_Cap to the end of the
                        // Soft_Reset, in seconds.
                        double measuredTime = packetStartTime - endTime;

                        // This is tReceive max plus tSoftReset max, in seconds. With a 15 ms
                        // limit: 0.0011 + 0.015 = 0.0161 s.
                        double maxLimitInSec = 0.0011 + (PDSpecLimits.tSoftReset_Max / 1000.0);

                        // The comparison is strict, so an interval exactly at the limit fails.
                        testCaseResult.UpdateTestResult(maxLimitInSec > measuredTime ?
                            AppFrameWork.TestResult.Pass : AppFrameWork.TestResult.Fail);

                        testCaseResult.UpdateTestDesc(string.Format("UUT responded with {0} message.Expected response time is tReceiveMax" +
                            " (1.1 ms) + tSoftResetMax (15 ms). ", pdmSoftReset.msgType.DeclaredName()) +
                            string.Format("Measured time interval: {0} ms at packet index {1}.",
                                (measuredTime * 1000.0).ToString("#0.####"), pdmSoftReset.ActualGlobalIndex));
                    }
                    else
                    {
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond incorrect message at protocol index {0}.", srcCapPDMsg.ActualGlobalIndex));
                    }
                }
                else
                {
                    testCaseResult.UpdateTestDesc(errormessage);
                    testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
            }
            else
            {
                testCaseResult.UpdateTestDesc(errormessage);
                testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
            }
        }
    }
}
