/*
 * Runs one USB PD protocol test that sends a Get_Battery_Status request and grades how the device
 * answers it. Configure takes one of two paths. On the non-firmware path,
 * ConstructAfterPDCMessageGroup queues an Attention VDM and then Get_Battery_Status into the
 * after-contract message group, and UpdateBringUpDefaultValues and base.Configure run after it. On
 * the firmware path, Validate calls PreVal to register steps "1,2" for every PD mode before
 * base.Validate runs. It then walks each mode index through
 * ValidateGetBatteryStatusRespondMessageFwCfg, which checks the reply to the initial message and
 * then the reply to Get_Battery_Status. That second check branches on whether the reply is
 * Not_Supported or Battery_Status.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;


namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal class TEST_PD_PROT_PORT_3_2_Invalid_Battery_Status : USBPD_2_TestCase
    {
        #region variableDecleration

        /// <summary>
        /// Set to 8 in the constructor and read only when building the Get_Battery_Status data
        /// word, where it fills the bits from 16 upward.
        /// </summary>
        uint batStatusRef;

        #endregion

        #region OverrideProperties
        /// <summary>
        /// Plain auto-property override with no logic; nothing in this class reads or assigns it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        public TEST_PD_PROT_PORT_3_2_Invalid_Battery_Status(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            batStatusRef = 8;
            // Read once when the test is constructed; it chooses the firmware or non-firmware path
            // in both Configure and Validate.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #region Configuration Methods
        /// <summary>
        /// Returns true only when messages were queued, which is every DUT type except NUT_SNK; a
        /// false return makes Configure skip the base configuration.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool rtnVal = false;
            // The tester-communication flag is cleared around the SendCommand call below and set
            // again at the end on both the queued and skipped paths.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.NUT_SNK)
            {
                BeltaRex.FwMsgGrp PDCMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                BeltaRex.FwMsgCfg fwMsgCfg;
                // One message entry for SOP; its header and payload come from whatever SendCommand
                // leaves in m_databuffer_PDC.
                fwMsgCfg = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SendCommand(new NorveVo.PDCommandParameter(MsgType.Vendor_Defined, SOP_TYPE.SOP, VDM_CMD.Attention, 0));
                // The buffer is copied straight after SendCommand, so the Attention bytes must be
                // read before any other command refills m_databuffer_PDC.
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                PDCMsgGrp.msgList.Add(fwMsgCfg);
                uint batStatusInd = batStatusRef;
                // Puts the reference value in the upper half-word and sets bit 0; with
                // batStatusRef = 8 this gives (8 << 16) | 1 = 0x00080001.
                uint batRefIndex = (batStatusInd << 16) | 1;
                // Also sets bit 15, so the single data word becomes 0x00080001 | 0x8000 =
                // 0x00088001.
                uint batRefWiSum = batRefIndex | (1 << 15);
                List<uint> udo = new List<uint> { batRefWiSum };
                BeltaRex.FwMsgCfg batStatusMsg = m_ObjConfHelp.ConfigurePDMessages(MsgType.Get_Battery_Status, 2, 1, true, udo, true, true);
                // Added after the Attention entry, so the group's message list holds Attention
                // first and Get_Battery_Status second.
                PDCMsgGrp.msgList.Add(batStatusMsg);
                rtnVal = true;
            }
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return rtnVal;
        }

        /// <summary>
        /// Wraps the base pre-configuration so that an exception is logged and reported as false
        /// instead of propagating.
        /// </summary>
        public override bool PreConfigure()
        {
            bool rtnVal = false;
            try
            {
                rtnVal = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return rtnVal;
        }
        /// <summary>
        /// Returns false when an exception is logged on the non-firmware path, or when
        /// ConstructAfterPDCMessageGroup declines because the DUT is a NUT_SNK.
        /// </summary>
        public override bool Configure()
        {
            bool rtnVal = false;
            try
            {
                if (IsFWImple)
                {
                    // rtnVal is set before the base call and its result is ignored, so this branch
                    // returns true even if base.Configure returns false or throws.
                    rtnVal = true;
                    base.Configure();
                }
                else
                {
                    // The message group has to be built before UpdateBringUpDefaultValues and
                    // base.Configure run; when nothing is queued, both calls are skipped.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        UpdateBringUpDefaultValues();
                        rtnVal = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return rtnVal;
        }
        #endregion

        #region Validate Methods

        /// <summary>
        /// One top-level result collects a child result per PD mode, and each child holds its check
        /// results; on the non-firmware path only base.Validate and the assertion check contribute.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult currentTestCaseResult = new PDTestResult($"Validate Invalid Battery_Status message.", "");
            try
            {
                if (IsFWImple)
                    PreVal();

                base.Validate();
                // When the assertion check reports a hit, the result is returned at once and no
                // per-mode battery checks run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(currentTestCaseResult))
                {
                    return currentTestCaseResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(currentTestCaseResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return currentTestCaseResult;
        }

        /// <summary>
        /// Iterates indexes 0 to Count-1 and uses each as a dictionary key, so the mode keys must
        /// run contiguously from 0. A missing key throws, is logged below, and stops any further
        /// modes from being added.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                Dictionary<int, PDModeDetails> pdModeIndexDctn = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < pdModeIndexDctn.Count; i++)
                {
                    // The DUT-type test does not depend on i, so for NUT_SNK or any type not
                    // listed here, no mode results are added at all.
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP ||
                             ModuleHelper.DUTType_P1 == USBPDDeviceType.NUT_SRC ||
                             ModuleHelper.DUTType_P1 == USBPDDeviceType.ADAPTER ||
                             ModuleHelper.DUTType_P1 == USBPDDeviceType.UUT_SRC ||
                             ModuleHelper.DUTType_P1 == USBPDDeviceType.UUT_SNK)
                    {
                        PDTestResult rev3TestResult = new PDTestResult($"PD3 Mode", "");
                        rev3TestResult.TestName = pdModeIndexDctn[i].TestConditionName;
                        // The tester power role for this mode is passed on so that the expected
                        // initial and response message types can be chosen for it.
                        ValidateGetBatteryStatusRespondMessageFwCfg(rev3TestResult, i, pdModeIndexDctn[i].TstPwrRle);
                        baseTestResult.AddTest(rev3TestResult);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades mode i using the message and AMS index ranges computed for that mode. It produces
        /// results #1 and #2 always, and #3 or #4 depending on the reply. The message found by
        /// check #1 is kept in resPdMsg and reused by the Not_Supported branch of check #2.
        /// </summary>
        private void ValidateGetBatteryStatusRespondMessageFwCfg(PDTestResult rev3TestResult, int i, TesterPowerRole tstrPwrRole)
        {
            try
            {
                var amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var allmsglist = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int startingIndex = -1, endIndex = -1;
                // The AMS search for this mode is limited to the start and stop indexes returned
                // here.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out startingIndex, out endIndex, amsList);
                int AmsSt = -1, AmsSp = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out AmsSt, out AmsSp, allmsglist);
                //get appropriate response message according test step
                MsgType uutInitRespMsg, tstrInitRespMsg;
                // Picks the message types expected from the UUT and from the tester for this power
                // role and step.
                m_ObjPD2Helper.GetInitRespMsg_BatteryCases(tstrPwrRole, i, out uutInitRespMsg, out tstrInitRespMsg);

                CurrentIterationDetails current = new CurrentIterationDetails(allmsglist, AmsSt, AmsSp, amsList, startingIndex, endIndex);
                PDTestResult Get_Battery_StatusResp = new PDTestResult($"{uutInitRespMsg.DeclaredName()} response check", "TEST.PD.PROT.PORT3.2#1");
                PDTestResult Get_Battery_StatusCmd = new PDTestResult($"Get_Battery_Status response check", "TEST.PD.PROT.PORT3.2#2");
                PDTestResult notsupportedMsg = new PDTestResult($"Not_Supported message check", "TEST.PD.PROT.PORT3.2#3");
                PDTestResult batteryInfo = new PDTestResult($"Battery_Status message check", "TEST.PD.PROT.PORT3.2#4");
                PDMessage resPdMsg = null;

                //Get_Battery_Status message response received from respective uut/tester
                int Get_Battery_StatusResp_CheckID = 1;
                int index = 0, uutd = 0;
                // Check ID 1 looks up the battery-reference AMS; when it comes back null, the
                // tester's initiating message was not found and the result is Blocked instead of
                // Failed.
                AtomicMessageSequence Get_Battery_StatusRespAMS = m_ObjPD2Helper.FindAMSForCheckID(rev3TestResult, Get_Battery_StatusResp_CheckID, current, out index, out uutd, AMSName.Get_BAT_STATUS_BatteryReference);
                if (Get_Battery_StatusRespAMS != null)
                {
                    // Element 0 is the initiating message and element 1 is the reply, so a count
                    // of one or less means no reply was matched.
                    if (Get_Battery_StatusRespAMS.ExpAMS.AmsElement.Count <= 1)
                    {
                        Get_Battery_StatusResp.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not responding to {uutInitRespMsg.DeclaredName()}");
                        Get_Battery_StatusResp.UpdateTestResult(TestResult.Failed);
                    }
                    else
                    {
                        var respIndex = Get_Battery_StatusRespAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        resPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respIndex);

                        // A reply marked as a tester message does not count as the UUT answering.
                        if (resPdMsg != null && resPdMsg.IsTesterMsg == false)
                        {
                            Get_Battery_StatusResp.MapPacketDetails(resPdMsg);
                            m_ObjPD2Helper.ValidateUUTRespMsg(uutInitRespMsg, tstrInitRespMsg, Get_Battery_StatusResp, resPdMsg);
                        }
                        else
                        {
                            Get_Battery_StatusResp.UpdateTestResult(TestResult.Failed);
                            Get_Battery_StatusResp.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to {uutInitRespMsg.DeclaredName()} message.");
                        }
                    }
                }
                else
                {
                    Get_Battery_StatusResp.UpdateTestResult(TestResult.Blocked);
                    Get_Battery_StatusResp.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} message is missing.");
                }
                // Added whatever the outcome, so result #1 is always present unless an exception
                // occurred earlier.
                rev3TestResult.AddTest(Get_Battery_StatusResp);


                //Get_Battery_Status message Command sent to respective uut/tester
                int Get_Battery_StatusCmd_CheckID = 2;
                int recindex = 0;
                // Check ID 2 uses the same search window but looks for the Get_Battery_Status
                // command AMS.
                AtomicMessageSequence Get_Battery_StatusCmdAMS = m_ObjPD2Helper.FindAMSForCheckID(rev3TestResult, Get_Battery_StatusCmd_CheckID, current, out recindex, out int uutrd, AMSName.Get_BAT_STATUS_COMMAND);
                if (Get_Battery_StatusCmdAMS != null)
                {
                    if (Get_Battery_StatusCmdAMS.ExpAMS.AmsElement.Count <= 1)
                    {
                        Get_Battery_StatusCmd.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to {MsgType.Get_Battery_Status.DeclaredName()} message.");
                        Get_Battery_StatusCmd.UpdateTestResult(TestResult.Failed);
                    }
                    else
                    {
                        var respIndex = Get_Battery_StatusCmdAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage respmulReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respIndex);

                        if (respmulReqMsg != null)
                        {
                            // Not_Supported is accepted for the command. Result #3 then holds the
                            // VIF battery-count check, and the battery data objects are compared
                            // only when check #1 captured Source or Sink_Capabilities with at
                            // least one PDO.
                            if (respmulReqMsg.msgType == MsgType.Not_Supported)
                            {
                                Get_Battery_StatusCmd.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {respmulReqMsg.msgType.DeclaredName()} to {MsgType.Get_Battery_Status.DeclaredName()} message.");
                                Get_Battery_StatusCmd.UpdateTestResult(TestResult.Passed);
                                if (resPdMsg != null)
                                {
                                    ValidateVIFElements(notsupportedMsg);
                                    if (resPdMsg.msgType == MsgType.Source_Capabilities || resPdMsg.msgType == MsgType.Sink_Capabilities)
                                    {
                                        if (resPdMsg.PdoList.Count > 0)
                                            m_ObjPD2Helper.ValidateBatteryDataObject(notsupportedMsg, resPdMsg, respmulReqMsg);
                                    }
                                }
                                else
                                {
                                    // With no reply from check #1 there is nothing to compare
                                    // against, so #3 fails instead of running the VIF check.
                                    notsupportedMsg.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not responding to {uutInitRespMsg.DeclaredName()} message.");
                                    notsupportedMsg.UpdateTestResult(TestResult.Failed);
                                }
                                rev3TestResult.AddTest(notsupportedMsg);
                            }
                            else if (respmulReqMsg.msgType == MsgType.Battery_Status)
                            {
                                Get_Battery_StatusCmd.UpdateTestResult(TestResult.Passed);
                                Get_Battery_StatusCmd.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {respmulReqMsg.msgType.DeclaredName()} to Get_Battery_Status message");
                                // An empty PDO list throws here, and the catch below then skips
                                // adding both #4 and #2.
                                var pdobj = respmulReqMsg.PdoList[0];
                                var batstausinfor = pdobj.GetPDOElement(PDOEnum.Reserved);
                                if (batstausinfor.ParamValue == 0)
                                {
                                    batteryInfo.UpdateTestDesc("Battery Info Field : BSDO bits are zero");
                                    batteryInfo.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    batteryInfo.UpdateTestDesc("Battery Info Field : BSDO bits are not zero");
                                    batteryInfo.UpdateTestResult(TestResult.Failed);
                                }
                                var objbatinfo = pdobj.GetPDOElement(PDOEnum.Battery_Info);
                                var objinvbatstaus = objbatinfo.GetPDOSub_Element(PDOEnum.Invalid_Battery_Reference);
                                // The Invalid_Battery_Reference sub-field must be exactly 1 to
                                // pass.
                                if(objinvbatstaus.ParamValue==1)
                                {
                                    batteryInfo.UpdateTestDesc("In Battery_Status message Invalid_Battery_Ref field is correct.");
                                    batteryInfo.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    batteryInfo.UpdateTestDesc("In Battery_Status message Invalid_Battery_Ref field is incorrect.");
                                    batteryInfo.UpdateTestResult(TestResult.Failed); 
                                }
                                var objpowinfo = objbatinfo.GetPDOSub_Element(PDOEnum.Power_State);
                                var objbatstatus = objbatinfo.GetPDOSub_Element(PDOEnum.Battery_Status);
                                var objreserved = objbatinfo.GetPDOSub_Element(PDOEnum.Reserved);
                                // Passes when Power_State is 0, or when both the Battery_Status
                                // and Reserved sub-fields are 0; any other combination fails.
                                if (objpowinfo.ParamValue == 0 || (objbatstatus.ParamValue == 0 && objreserved.ParamValue == 0))
                                {
                                    batteryInfo.UpdateTestDesc("Battery_Info field is correct from 1 to 7 bits.");
                                    batteryInfo.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    batteryInfo.UpdateTestDesc("Battery_Info field is incorrect from 1 to 7 bits.");
                                    batteryInfo.UpdateTestResult(TestResult.Failed);
                                }
                                rev3TestResult.AddTest(batteryInfo);
                            }
                            else
                            {
                                // Any other message type fails, and the report gives that
                                // message's global protocol index.
                                Get_Battery_StatusCmd.UpdateTestResult(TestResult.Failed);
                                Get_Battery_StatusCmd.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond incorrect message to {MsgType.Get_Battery_Status.DeclaredName()} at protocol index {respmulReqMsg.ActualGlobalIndex}.");
                            }
                        }
                        else
                        {
                            Get_Battery_StatusCmd.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to {MsgType.Get_Battery_Status.DeclaredName()} message.");
                            Get_Battery_StatusCmd.UpdateTestResult(TestResult.Failed);
                        }
                    }
                }
                else
                {
                    Get_Battery_StatusCmd.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} initiated message is missing.");
                    Get_Battery_StatusCmd.UpdateTestResult(TestResult.Blocked);
                }
                rev3TestResult.AddTest(Get_Battery_StatusCmd);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion

        #region Steps MetaData Update
        /// <summary>
        /// Each PD mode key is mapped to steps "1,2", which match the two check IDs used in
        /// ValidateGetBatteryStatusRespondMessageFwCfg.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var iterObj in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(iterObj.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// For source-type DUTs, this clears dual-role power and, when a source PDO exists, clears
        /// its unchunked flag. The tester field object is then built from the current dual-role
        /// value, so other DUT types pass their existing setting through. The check reads DUTType,
        /// not DUTType_P1 as used elsewhere.
        /// </summary>
        private void UpdateBringUpDefaultValues()
        {
            if (ModuleHelper.DUTType == USBPDDeviceType.NUT_SRC || ModuleHelper.DUTType == USBPDDeviceType.UUT_SRC || ModuleHelper.DUTType == USBPDDeviceType.ADAPTER)
            {
                m_ObjConfHelp.m_iDualRolePower = 0x00;
                if (m_ObjConfHelp.CapabilityResp_Src_PDO.Count > 0)
                    m_ObjConfHelp.CapabilityResp_Src_PDO[0].Isunchunked = false;
            }

            TesterFields_Validation testerCapFields = new TesterFields_Validation(0x00, m_ObjConfHelp.m_iDualRolePower, 0x0);

            m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerCapFields);
        }
#endregion
        /// <summary>
        /// Grades the Not_Supported reply against the VIF. A missing fixed-battery element fails
        /// without regard to the second element. When both elements are present, the outcome
        /// depends on their values.
        /// </summary>
        private void ValidateVIFElements(PDTestResult testCaseResult)
        {
            VIFElementClass fbvif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false)
                .GetStaticPortElement(USB_PD_Module_C2_Enums.CGM_USB_C_VIF_PD_NUMFIXEDBATTERY);
            // The presence lookup writes into the same result object that the verdicts below then
            // update.
            bool isFBPresent = ModuleHelper.TryGetVIFElementStatus_New(fbvif, testCaseResult, USB_PD_Module_C2_Enums.CGM_USB_C_VIF_PD_NUMFIXEDBATTERY);
            VIFElementClass bsvif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false)
                .GetStaticPortElement(USB_PD_Module_C2_Enums.CGM_USB_C_VIF_PD_NUMBATTERYSRTPORT);
            bool isBSPresent = ModuleHelper.TryGetVIFElementStatus_New(bsvif, testCaseResult, USB_PD_Module_C2_Enums.CGM_USB_C_VIF_PD_NUMBATTERYSRTPORT);
            if (isFBPresent)
            {
                if (isBSPresent)
                {
                    // Fails when either count is non-zero. Only a zero in both fields passes.
                    if (fbvif.SpecVal != 0 || bsvif.SpecVal != 0)
                    {
                        testCaseResult.UpdateTestResult(TestResult.Failed);
                        testCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond Not_Supported to Get_Battery_Status message." +
                            $"The values of VIF fields\n Num_Fixed_Batteries and " +
                            $"Num_Swappable_Battery_Slots are non-zero.");
                    }
                    else
                    {
                        testCaseResult.UpdateTestResult(TestResult.Passed);
                        testCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond Not_Supported to Get_Battery_Status message." +
                            $"The values of VIF fields\n Num_Fixed_Batteries and " +
                            $"Num_Swappable_Battery_Slots are zero.");
                    }
                }
                else
                {
                    testCaseResult.UpdateTestResult(TestResult.Failed);
                    testCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond Not_Supported to Get_Battery_Status message." +
                            $"The values of VIF fields\n Num_Swappable_Battery_Slots not updated in VIF file.");
                }
            }
            else
            {
                testCaseResult.UpdateTestResult(TestResult.Failed);
                testCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond Not_Supported to Get_Battery_Status message." +
                            $"The values of VIF fields\n Num_Fixed_Batteries not updated in VIF file.");
            }    
        }
    }
}
