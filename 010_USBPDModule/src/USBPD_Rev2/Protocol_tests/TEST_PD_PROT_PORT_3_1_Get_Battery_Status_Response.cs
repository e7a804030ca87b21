/*
 * Tests how the device under test answers Get_Battery_Status requests on port A. In the
 * non-firmware path, Configure builds the after-PDC message group, writes bring-up tester fields
 * and then hands off to the base configuration. The group holds one config filled from the
 * controller buffer after a Discover_Identity command, followed by eight Get_Battery_Status
 * requests whose data objects carry the slot index. Validation runs the base checks and, in the
 * firmware path only and unless Check_PC_CP_Assertion reports an assertion, walks every supported
 * PD mode. For each mode it finds the tester request and the UUT reply for check #1, then repeats
 * the Battery_Status checks once per slot for checks #2 to #4. One CurrentIterationDetails object
 * is carried through those per-slot calls, and the static testResult field is scratch shared by
 * the instance and static validators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;

using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// IsFWImple, set in the constructor, decides the branch taken in both Configure and Validate.
    /// </summary>
    internal class TEST_PD_PROT_PORT_3_1_Get_Battery_Status_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Number of slots exercised: ConfigureGetBatteryStatus builds this many Get_Battery_Status
        /// requests (indices 0 to 7), and Validate_Rev3FwCfg runs the per-slot check this many
        /// times, so both sides change together when this value is edited.
        /// </summary>
        private int batStatusMaxRef = 8;
        /// <summary>
        /// Scratch pass/fail value. It is static so the static ValidateBatteryStatus can write it
        /// too. Every read in this class comes right after an assignment in the same branch, so no
        /// value carries over from one check to the next.
        /// </summary>
        private static AppFrameWork.TestResult testResult = AppFrameWork.TestResult.NotExecuted;
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_PROT_PORT_3_1_Get_Battery_Status_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Captures the firmware-implementation flag once per instance; Configure and Validate
            // branch on it.
            this.IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Wraps the message-group build with IsTesterCommEn switched off and then back on, so the
        /// Discover_Identity command sent inside ConfigureGetBatteryStatus runs with tester
        /// communication disabled. Returns false for a Hub DUT, and Configure then skips the base
        /// configuration.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool isGetAMSConstructed = false;

            this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            isGetAMSConstructed = this.ConfigureGetBatteryStatus(batStatusMaxRef);
            this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            return isGetAMSConstructed;
        }
        /// <summary>
        /// Delegates to the base pre-configuration; any exception is logged and reported as false
        /// rather than propagated.
        /// </summary>
        public override bool PreConfigure()
        {
            bool isPreConfigured = false;

            try
            {
                isPreConfigured = base.PreConfigure();
            }
            catch (Exception ex)
            {
                // Logged only, so a throwing base step shows up to the caller as an ordinary
                // false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isPreConfigured;

        }
        /// <summary>
        /// In firmware mode nothing is built here. Otherwise the after-PDC group must be built
        /// first, the bring-up fields are written next, and only then does base.Configure run and
        /// supply the result. An exception in the non-firmware path is logged and leaves the result
        /// false.
        /// </summary>
        public override bool Configure()
        {
            bool isConfigured = false;

            try
            {
                if (this.IsFWImple)
                {
                    // Set before base.Configure runs, so firmware mode reports true whatever
                    // base.Configure returns and even if it throws.
                    isConfigured = true;
                    base.Configure();
                }
                else
                {
                    if (this.ConstructAfterPDCMessageGroup())
                    {
                        this.UpdateBringUpDefaultValues();
                        isConfigured = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return isConfigured;
        }

        /// <summary>
        /// For DRP, SNK or UFPGadget DUTs the dual-role-power setting is forced to 0 before it is
        /// packed, between two zero fields, into the bring-up tester fields.
        /// </summary>
        private void UpdateBringUpDefaultValues()
        {
            if (ModuleHelper.DUTType == USBPDDeviceType.DRP || ModuleHelper.DUTType == USBPDDeviceType.SNK || ModuleHelper.DUTType == USBPDDeviceType.UFPGadget)
            {
                this.m_ObjConfHelp.m_iDualRolePower = 0;
            }

            TesterFields_Validation bringUpTestFields = new TesterFields_Validation(0, this.m_ObjConfHelp.m_iDualRolePower, 0);

            this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(bringUpTestFields);
        }
        /// <summary>
        /// Builds the after-PDC sequence in MessageGroup_AfterPDC: one config filled from the
        /// controller's PDC data buffer, then maxIndex Get_Battery_Status messages. This method
        /// only appends to the group's msgList. Returns true only when the port-1 DUT is not a Hub;
        /// for a Hub nothing is added.
        /// </summary>
        private bool ConfigureGetBatteryStatus(int maxIndex)
        {

            bool isConfigured = false;

            // The Hub check reads DUTType_P1, while UpdateBringUpDefaultValues tests DUTType.
            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Hub)
            {
                FwMsgGrp messageGroup = this.m_ObjConfHelp.MessageGroup_AfterPDC;


                // The first config is built with flags true, true, SOP and true; its payload comes
                // from the PDC buffer below rather than from ConfigurePDMessages.
                FwMsgCfg hardwareReset = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP, true);

                // The Discover_Identity command is sent first, and whatever m_databuffer_PDC holds
                // afterwards is copied into the first config's header/payload. These two steps
                // must stay in this order.
                this.m_ObjConfHelp.m_objPDCtrl.SendCommand(new NorveVo.PDCommandParameter(MsgType.Discovery_Identity, SelvaDex.SOP_TYPE.SOP, VDM_CMD.Discover_Identity, 0u));

                hardwareReset.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGroup.msgList.Add(hardwareReset);

                for (int i = 0; i < maxIndex; i++)
                {
                    uint index = Convert.ToUInt32(i);

                    // Data object layout built here: bit 0 set, slot index from bit 16 upward, and
                    // bit 15 (32768, i.e. 0x8000) set on the next line. For i = 3: 1 | (3 << 16) =
                    // 0x30001, then | 0x8000 = 0x38001. With maxIndex 8 the index uses bits 16 to
                    // 18 only.
                    uint header = Convert.ToUInt32(1) | (index << 16);

                    uint pdoFixed = header | 32768;

                    List<uint> getSourceData = new List<uint>() { pdoFixed };

                    // Each request carries a one-element data list holding the value built above;
                    // the 2, 1 and true arguments go to ConfigurePDMessages unchanged.
                    FwMsgCfg getBatteryState = this.m_ObjConfHelp.ConfigurePDMessages(MsgType.Get_Battery_Status, 2, 1, true, getSourceData);

                    // Appended after the first config, so the group ends with requests in slot
                    // order 0, 1, ... maxIndex - 1.
                    messageGroup.msgList.Add(getBatteryState);
                }
                isConfigured = true;
            }

            return isConfigured;

        }

        /// <summary>
        /// Returns one aggregate result. In firmware mode PreVal registers step conditions before
        /// base.Validate runs. If Check_PC_CP_Assertion reports true, the aggregate is returned
        /// without per-mode checks. Outside firmware mode no checks beyond the base ones are added.
        /// Exceptions are logged, and whatever was recorded so far is returned.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult("Validate Get_Battery_Status Response", "");
            try
            {
                if (IsFWImple) this.PreVal();
                base.Validate();

                if (this.m_ObjPD2Helper.Check_PC_CP_Assertion(testCaseResult))
                {
                    return testCaseResult;
                }

                if (this.IsFWImple)
                {
                    this.ValidationChanges_FirmwareConfig(testCaseResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testCaseResult;
        }
        /// <summary>
        /// Creates one child result per supported PD mode, named by its TestConditionName, and
        /// fills it through Validate_Rev3FwCfg. The index passed on is the position in the list
        /// made from DictPDModeIndex, not the dictionary key. The helper lookups use that position
        /// to find the mode's AMS and assertion ranges.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult baseTestResult)
        {
            List<KeyValuePair<int, PDModeDetails>> pdObjToList = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

            for (int i = 0; i < pdObjToList.Count; i++)
            {
                TestCaseHelper.PDTestResult revResult = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                revResult.TestName = pdObjToList[i].Value.TestConditionName;

                this.Validate_Rev3FwCfg(revResult, i, pdObjToList[i].Value.TstPwrRle);
                baseTestResult.AddTest(revResult);
            }
        }
        /// <summary>
        /// Registers step condition "1,2" under every supported PD mode key. An exception from any
        /// Add is logged and stops the loop, leaving earlier entries in place.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Handles one PD mode. It narrows the port-A AMS list and message list to this iteration's
        /// start/stop indices and asks the helper for the request and expected response types for
        /// the tester's power role. It then records check #1 from the Get_Battery_Status AMS and
        /// runs the per-slot checks #2 to #4.
        /// </summary>
        private void Validate_Rev3FwCfg(TestCaseHelper.PDTestResult rev3TestResult, int i, TesterPowerRole tstrPwrRole)
        {
            try
            {
                List<AtomicMessageSequence> amsList = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalMessageList = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int removedGrpstAMSindex = -1, removedGrpspAMSindex = -1;

                // Both index pairs start at -1 and are filled by the helper for position i.
                // CurrentIterationDetails bundles them with the lists so that later
                // FindAMSForCheckID calls receive this mode's window.
                this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out removedGrpstAMSindex, out removedGrpspAMSindex, amsList);
                
                int stAssertMsgInd, spAssertMsgInd;

                this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stAssertMsgInd, out spAssertMsgInd, totalMessageList);

                CurrentIterationDetails currentIterationInds = new CurrentIterationDetails(totalMessageList, stAssertMsgInd, spAssertMsgInd, amsList, removedGrpstAMSindex, removedGrpspAMSindex);

                MsgType reqType, respMsgType;

                // reqType and respMsgType depend on the tester power role and mode position i.
                // reqType names check #1, and both are handed to ValidateUUTRespMsg.
                m_ObjPD2Helper.GetInitRespMsg_BatteryCases(tstrPwrRole, i, out reqType, out respMsgType);

                TestCaseHelper.PDTestResult valOneTestResult = new TestCaseHelper.PDTestResult($"{reqType.DeclaredName()} response check", "TEST.PD.PROT.PORT3.1#1");


                PDMessage getBatteryMessage = null;
                PDMessage batteryStatusMsg = null;
                bool isValidRespFlag = false;

                int amsIndex = 1, atIndex = 0, packetIndex = 0 ;



                // Looks for the Get_Battery_Status AMS as AMS number 1 within this iteration's
                // window.
                AtomicMessageSequence getbatteryStatus = this.m_ObjPD2Helper.FindAMSForCheckID(rev3TestResult, amsIndex, currentIterationInds, out atIndex, out packetIndex, AMSName.Get_Battery_Status);


                if (getbatteryStatus != null)
                {
                    // At least two elements are needed. The request from element 0 is stored in
                    // batteryStatusMsg and the reply from element 1 in getBatteryMessage; the
                    // per-slot check receives these as reqPDMsg and respPDMsg respectively.
                    if (getbatteryStatus.ExpAMS.AmsElement.Count > 1)
                    {
                        int getBatteryIndex = getbatteryStatus.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        batteryStatusMsg = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(getBatteryIndex);

                        // If element 0 is missing or not a tester message, the check is Incomplete
                        // rather than Failed, because the tester side did not start the exchange.
                        if (batteryStatusMsg != null && batteryStatusMsg.IsTesterMsg)
                        {
                            int batteryStatusIndex = getbatteryStatus.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            getBatteryMessage = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(batteryStatusIndex);

                            // The reply must exist and come from the UUT; otherwise #1 fails.
                            if (getBatteryMessage != null && !getBatteryMessage.IsTesterMsg)
                            {
                                // The UUT reply is mapped into #1's packet details before
                                // ValidateUUTRespMsg judges it against the expected response type.
                                valOneTestResult.MapPacketDetails(getBatteryMessage);
                                this.m_ObjPD2Helper.ValidateUUTRespMsg(reqType, respMsgType, valOneTestResult, getBatteryMessage);
                                // isValidRespFlag is set only when both sides of the exchange were
                                // found. Without it, the per-slot check records no Not_Supported
                                // or Battery_Status results.
                                isValidRespFlag = true;
                            }
                            else
                            {
                                valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {reqType.DeclaredName()} message.");
                            }
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            valOneTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed initiate the {reqType.DeclaredName()}.");
                        }
                    }
                    else
                    {
                        // Fewer than two elements means no reply was matched, which counts as a
                        // UUT failure.
                        valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to {reqType.DeclaredName()} message");
                        valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                    }
                }
                else
                {
                    // No AMS at all is recorded as Incomplete.
                    valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    valOneTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} message is missing");
                }

                // Check #1 is always added. Checks #2 to #4 are created once and shared by all
                // slot iterations, each of which updates them in turn.
                rev3TestResult.AddTest(valOneTestResult);
                TestCaseHelper.PDTestResult valTwoTestResult = new TestCaseHelper.PDTestResult($"Get_Battery_Status response check", "TEST.PD.PROT.PORT3.1#2");
                TestCaseHelper.PDTestResult valThreeTestResult = new TestCaseHelper.PDTestResult($"Not_Supported message check", "TEST.PD.PROT.PORT3.1#3");
                TestCaseHelper.PDTestResult valFourTestResult = new TestCaseHelper.PDTestResult($"Battery_Status message check", "TEST.PD.PROT.PORT3.1#4");


                // All iterations share currentIterationInds. Each call sets its iStMsgList from
                // the Battery_Status AMS it found, and the next call's FindAMSForCheckID receives
                // that updated object, so slots run in order 0 to 7.
                for (int j = 0; j < this.batStatusMaxRef; j++)
                {
                    this.ValidateGetBatteryStatusRespondMessageFWCfg(valTwoTestResult, valThreeTestResult, valFourTestResult, getBatteryMessage, batteryStatusMsg, currentIterationInds, rev3TestResult, isValidRespFlag, j);
                }
                // Each of #2 to #4 is added to the mode's result unless it ended Aborted.
                AddExecutedTestResult(valTwoTestResult, rev3TestResult);
                AddExecutedTestResult(valThreeTestResult, rev3TestResult);
                AddExecutedTestResult(valFourTestResult, rev3TestResult);



            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks one slot's Battery_Status exchange (AMS number 2) and updates the shared results:
        /// #2 for the reply type, #3 for the Not_Supported path and #4 for the Battery_Status
        /// fields. isValid is true only when Validate_Rev3FwCfg found the UUT reply, so respPDMsg
        /// is non-null wherever the inner checks read it. When isValid is false, only #2's
        /// missing-AMS, short-AMS or missing-message outcomes can be recorded.
        /// </summary>
        private void ValidateGetBatteryStatusRespondMessageFWCfg(TestCaseHelper.PDTestResult valTwoTestResult, TestCaseHelper.PDTestResult valThreeTestResult, TestCaseHelper.PDTestResult valFourTestResult, PDMessage respPDMsg, PDMessage reqPDMsg, CurrentIterationDetails currentIterationDetails, TestCaseHelper.PDTestResult rev3TestResult, bool isValid, int j)
        {
            try
            {
                int amsIndex = 2, atIndex = 0, packetIndex = 0;

                PDOElement state = null;

                AtomicMessageSequence batteryStatusResp = m_ObjPD2Helper.FindAMSForCheckID(rev3TestResult, amsIndex, currentIterationDetails, out atIndex, out packetIndex, AMSName.Battery_Status);

                // No Battery_Status AMS leaves #2 Incomplete for this slot.
                if (batteryStatusResp == null)
                {

                    valTwoTestResult.UpdateTestDesc($"Check the {OriginType.Tester.DeclaredName()} initiated {MsgType.Get_Battery_Status.DeclaredName()} AMS and confirm the failure");
                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                }
                else
                {
                    if (batteryStatusResp.ExpAMS.AmsElement.Count > 1)
                    {
                        // Element 1 is the message checked below, and iStMsgList is moved to it.
                        // When element 1 is -1, iStMsgList becomes element 0's index + 1 instead;
                        // for example, element 0 at 40 gives 41. The lookup below still uses
                        // reqIndex, even when it is -1.
                        int reqIndex = batteryStatusResp.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                        if (reqIndex != -1)
                        {
                            currentIterationDetails.iStMsgList = reqIndex;
                        }
                        else
                        {
                            int batteryIndex = batteryStatusResp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            currentIterationDetails.iStMsgList = batteryIndex + 1;
                        }

                        PDMessage batteryStatus = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(reqIndex);


                        if (batteryStatus != null)
                        {
                            if (isValid)
                            {
                                // A Not_Supported message passes #2. If the earlier reply was
                                // Battery_Status (either variant), #3 checks its data objects, or
                                // fails when it has none.
                                if (batteryStatus.msgType == MsgType.Not_Supported)
                                {
                                    valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {batteryStatus.msgType.DeclaredName()} PD Message." +
                                        $"{UsbPDHelper.PacketDesc} index {batteryStatus.ActualGlobalIndex}");

                                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);

                                    if (respPDMsg.msgType == MsgType.Battery_Status || respPDMsg.msgType == MsgType.Battery_Status_Reserved3)
                                    {
                                        if (respPDMsg.PdoList.Count > 0)
                                        {
                                            this.m_ObjPD2Helper.ValidateBatteryDataObject(valThreeTestResult, respPDMsg, batteryStatus);
                                        }
                                        else
                                        {
                                            valThreeTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {respPDMsg.msgType.DeclaredName()} PD Message." +
                                        $"{UsbPDHelper.PacketDesc} index {respPDMsg.ActualGlobalIndex}.");

                                            valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        }
                                    }
                                    // Called with the default obtained counts 0 and 0, so #3
                                    // passes here only when the VIF lists zero fixed and zero
                                    // hot-swap batteries.
                                    ValidateBatteryStatus(valThreeTestResult);
                                }

                                else if (batteryStatus.msgType == MsgType.Battery_Status)
                                {
                                    // Picks the element looked up in the reply's data objects:
                                    // Battery_Status when the reply type is
                                    // Battery_Status_Reserved3, and BatteryStatus_Reserved3 for
                                    // any other type.
                                    PDOEnum batteryStatusTarget = (respPDMsg.msgType == MsgType.Battery_Status_Reserved3 ? PDOEnum.Battery_Status : PDOEnum.BatteryStatus_Reserved3);

                                    valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {batteryStatus.msgType.DeclaredName()} PD Message." +
                                        $"{UsbPDHelper.PacketDesc} index {batteryStatus.ActualGlobalIndex}");
                                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);

                                    // Reads the first data object of this slot's message. Its
                                    // Battery_Status_Reserved element must be zero for #4 to pass
                                    // this step.
                                    PDOData newBatteryStatus = batteryStatus.PdoList[0];
                                    PDOElement onlyBSDO = newBatteryStatus.GetPDOElement(PDOEnum.Battery_Status_Reserved);
                                    if (onlyBSDO.ParamValue == 0)
                                    {
                                        valFourTestResult.UpdateTestDesc($"[PASS]Battery Info Field : BSDO bits zero");
                                        valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    }
                                    else
                                    {
                                        valFourTestResult.UpdateTestDesc($"[FAIL]Battery Info Field : BSDO bits not zero");
                                        valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    }

                                    // The Battery_Status element holds the sub-fields used below:
                                    // its reserved bits, INVALID_CHARGING, BATTERY_CHARGING_STATUS
                                    // and BATTERY_PRESENT.
                                    PDOElement batteryInfo = newBatteryStatus.GetPDOElement(PDOEnum.Battery_Status);

                                    PDOElement reservedBit = batteryInfo.GetPDOSub_Element(PDOEnum.Battery_Status_Reserved);

                                    if (reservedBit.ParamValue == 0)
                                    {
                                        valFourTestResult.UpdateTestDesc($"[PASS]Battery Info Field : Reserved bits zero");
                                        valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    }
                                    else
                                    {
                                        valFourTestResult.UpdateTestDesc($"[FAIL]Battery Info Field : Reserved bits not zero");
                                        valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    }

                                    PDOElement invalidBatteryRef = batteryInfo.GetPDOSub_Element(PDOEnum.INVALID_CHARGING);

                                    // respPDMsg is non-null here whenever isValid held, so this
                                    // else path describes a reply that was never found.
                                    if (respPDMsg != null)
                                    {

                                        valFourTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {respPDMsg.msgType.DeclaredName()} to {reqPDMsg.msgType.DeclaredName()} message.");
                                        if (respPDMsg.msgType == MsgType.Battery_Status || respPDMsg.msgType == MsgType.Battery_Status_Reserved3)
                                        {
                                            PDOData batteryData = null;

                                            // Takes the first data object whose element for
                                            // batteryStatusTarget reports that same PdoType. When
                                            // none matches, state stays null and the
                                            // fixed/hot-swap count check is skipped.
                                            for (int payLoadIndex = 0; payLoadIndex < respPDMsg.PdoList.Count; payLoadIndex++)
                                            {
                                                if (respPDMsg.PdoList[payLoadIndex].GetPDOElement(batteryStatusTarget).PdoType == batteryStatusTarget)
                                                {
                                                    batteryData = respPDMsg.PdoList[payLoadIndex];
                                                    break;
                                                }
                                            }
                                            if (batteryData != null)
                                            {
                                                state = batteryData.GetPDOElement(batteryStatusTarget);

                                                PDOElement fixedBatteryRef = state.GetPDOSub_Element(PDOEnum.BSDO_FIXED_BATTERY_SLOTS);
                                                PDOElement hotSwappleBatteryRef = state.GetPDOSub_Element(PDOEnum.BSDO_HOT_SWAPBAL_BATTERIES);

                                                // Compares the reported fixed-slot and hot-swap
                                                // counts with the VIF counts. For example, VIF 1
                                                // fixed and 0 hot-swap with reported 1 and 0 passes,
                                                // while reported 2 and 0 fails.
                                                ValidateBatteryStatus(valFourTestResult, fixedBatteryRef.ParamValue, hotSwappleBatteryRef.ParamValue);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        valFourTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to Get_Source_Cap_Extended message");
                                        valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    }


                                    // The second data object (index 1) of the message at element 0
                                    // of the Battery_Status AMS supplies the charging-status
                                    // reference that the rule below compares against 0 to 3.
                                    int invalidChargeInd = batteryStatusResp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    PDMessage invalidChargingMessage = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(invalidChargeInd);
                                    PDOData invalidRef = invalidChargingMessage.PdoList[1];
                                    PDOElement batteryChargingStatus = batteryInfo.GetPDOSub_Element(PDOEnum.BATTERY_CHARGING_STATUS);

                                    PDOElement batteryPresent = batteryInfo.GetPDOSub_Element(PDOEnum.BATTERY_PRESENT);



                                    PDOElement batterySlot = invalidRef.GetPDOElement(PDOEnum.BATTERY_CHARGING_STATUS);

                                    // The helper field check runs for any reply except
                                    // Not_Supported. It receives the slot number j, the
                                    // INVALID_CHARGING value and state, which may still be null.
                                    if (respPDMsg != null && !(respPDMsg.msgType == MsgType.Not_Supported))
                                    {
                                        this.m_ObjPD2Helper.ValidateBatteryField(valFourTestResult, state, batteryStatus, respPDMsg, invalidBatteryRef.ParamValue, j);
                                    }

                                    // Cross-checks INVALID_CHARGING against BATTERY_PRESENT. When
                                    // INVALID_CHARGING is 0 and the referenced status is 0 to 3,
                                    // the battery must be present (1); when INVALID_CHARGING is 1,
                                    // present must be 0. For example, 0 with reference 2 and
                                    // present 1 passes, while 1 with present 1 fails. Other values
                                    // record nothing here.
                                    if (invalidBatteryRef.ParamValue == 0 && (batterySlot.ParamValue >= 0 && batterySlot.ParamValue <= 3))
                                    {
                                        if (batteryPresent.ParamValue == 1)
                                        {
                                            testResult = AppFrameWork.TestResult.Passed;
                                        }
                                        else
                                        {
                                            testResult = AppFrameWork.TestResult.Failed;
                                        }
                                        valFourTestResult.UpdateTestResult(testResult);
                                        valFourTestResult.UpdateTestDesc($"[{testResult.DeclaredName()}]In BSDO Invalid Battery Reference bit{invalidBatteryRef.BitIndexRange} is {invalidBatteryRef.ParamValue}." +
                                            $"Battery present bit{batteryPresent.BitIndexRange} is {batteryPresent.ParamValue}." +
                                            $"In GBSDB Battery status ref field is {batterySlot.ParamValue}");
                                    }
                                    else if (invalidBatteryRef.ParamValue == 1)
                                    {
                                        if (batteryPresent.ParamValue == 0)
                                        {
                                            testResult = AppFrameWork.TestResult.Passed;
                                        }
                                        else
                                        {
                                            testResult = AppFrameWork.TestResult.Failed;
                                        }
                                        valFourTestResult.UpdateTestResult(testResult);
                                        valFourTestResult.UpdateTestDesc($"[{testResult.DeclaredName()}]In BSDO Invalid Battery Reference bit{invalidBatteryRef.BitIndexRange} is {invalidBatteryRef.ParamValue}." +
                                            $"Battery present bit{batteryPresent.BitIndexRange} is {batteryPresent.ParamValue}." +
                                            $"Battery charging status bit{batteryChargingStatus.BitIndexRange} is {batteryChargingStatus.ParamValue}");
                                    }


                                    // This rule is independent of the one above: a present battery
                                    // may report any charging status except 3, and an absent
                                    // battery must report 0. For example, present 1 with status 3
                                    // fails, and present 0 with status 1 fails.
                                    if (batteryPresent.ParamValue == 1)//In BSDO Battery present
                                    {
                                        if (batteryChargingStatus.ParamValue != 3)
                                        {
                                            testResult = AppFrameWork.TestResult.Passed;
                                        }
                                        else
                                        {
                                            testResult = AppFrameWork.TestResult.Failed;
                                        }
                                        valFourTestResult.UpdateTestResult(testResult);
                                        valFourTestResult.UpdateTestDesc($"[{testResult.DeclaredName()}]In BSDO Battery present bit{batteryPresent.BitIndexRange} is {batteryPresent.ParamValue}." +
                                            $"Battery charging status bit{batteryChargingStatus.BitIndexRange} is {batteryChargingStatus.ParamValue}");
                                    }
                                    else if (batteryPresent.ParamValue == 0)
                                    {
                                        if (batteryChargingStatus.ParamValue == 0)
                                        {
                                            testResult = AppFrameWork.TestResult.Passed;
                                        }
                                        else
                                        {
                                            testResult = AppFrameWork.TestResult.Failed;
                                        }
                                        valFourTestResult.UpdateTestResult(testResult);
                                        valFourTestResult.UpdateTestDesc($"[{testResult.DeclaredName()}]In BSDO Battery present bit{batteryPresent.BitIndexRange} is {batteryPresent.ParamValue}." +
                                            $"Battery charging status bit{batteryChargingStatus.BitIndexRange} is {batteryChargingStatus.ParamValue}");
                                    }
                                }
                                else
                                {
                                    // Any message type other than Not_Supported or Battery_Status
                                    // fails #2.
                                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with incorrect message to {MsgType.Get_Battery_Status.DeclaredName()} message");
                                }

                            }
                        }
                        else
                        {
                            // A null message at reqIndex fails #2 for this slot.
                            valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to {MsgType.Get_Battery_Status.DeclaredName()} message.");
                            valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                        }
                    }
                    else
                    {
                        // A Battery_Status AMS with fewer than two elements also fails #2.
                        valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond to {MsgType.Get_Battery_Status.DeclaredName()} message");
                        valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Both obtained counts default to 0. The result is Failed when either the fixed count
        /// or the hot-swap count differs from the VIF values.
        /// </summary>
        private static void ValidateBatteryStatus(TestCaseHelper.PDTestResult testCaseResult, uint pdoFixedBatElement = 0, uint pdoSwapBatElement = 0)
        {
            // Both expected counts come from the port's static VIF elements.
            // TryGetVIFElementStatus_New reports whether each one is available and receives the
            // result object as well.
            VIFElementClass numObj = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_FIXED_BATTERIES);
            bool numFixedBatteries = ModuleHelper.TryGetVIFElementStatus_New(numObj, testCaseResult, USB_PD_Module_C2_Enums.NUM_FIXED_BATTERIES, true);

            VIFElementClass numSwapBatObj = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_HOTSWAP_BATTERIES);
            bool numSwappableBatteries = ModuleHelper.TryGetVIFElementStatus_New(numSwapBatObj, testCaseResult, USB_PD_Module_C2_Enums.NUM_HOTSWAP_BATTERIES, true);

            // The counts are compared only when both VIF entries are available; either mismatch
            // fails.
            if (numFixedBatteries && numSwappableBatteries)
            {
                if (numObj != null && numSwapBatObj != null && (numObj.SpecVal != pdoFixedBatElement || numSwapBatObj.SpecVal != pdoSwapBatElement))
                {
                    testResult = AppFrameWork.TestResult.Failed;
                }
                else
                {
                    testResult = AppFrameWork.TestResult.Passed;
                }
                // The description lists the expected VIF values next to the obtained counts, e.g.
                // expected 1 and 0 against obtained 1 and 0.
                testCaseResult.UpdateTestResult(testResult);
                testCaseResult.UpdateTestDesc($"[{testResult.DeclaredName()}]The values of VIF fields" +
                   $" Num_Fixed_Batteries(Expected) : {numObj.SpecVal}, Fixed_Batteries(Obtained) : {pdoFixedBatElement} \n" +
                     $" Num_Swappable_Battery_Slots(Expected) : {numSwapBatObj.SpecVal}, Hot_Swap_Batteries(Obtained) : {pdoSwapBatElement}");
            }
            else if (numFixedBatteries)
            {
                testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                testCaseResult.UpdateTestDesc($"[FAIL]The values of VIF fields Num_Swappable_Battery_Slots not updated in VIF file.");
            }
            else
            {
                testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                testCaseResult.UpdateTestDesc($"[FAIL]The values of VIF fields Num_Fixed_Batteries not updated in VIF file.");
            }
        }

        /// <summary>
        /// Adds a check result to its parent unless its TestResult is Aborted.
        /// </summary>
        private void AddExecutedTestResult(TestCaseHelper.PDTestResult valTestResult, TestCaseHelper.PDTestResult revTestResult)
        {
            if (valTestResult.TestResult != AppFrameWork.TestResult.Aborted)
            {
                revTestResult.AddTest(valTestResult);
            }
        }
    }
}
