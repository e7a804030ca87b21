/*
 * Runs a USB Power Delivery compliance test that grades how a device on port A enters USB4 through
 * Enter_USB messages, using traffic captured by the stream server. PreConfigure first checks VIF
 * fields through a USB4 helper. Validate then walks every supported PD mode, and ValidateFWConfig
 * finds the captured AMS and message range for that mode and grades five assertions. For DRD and
 * DFP devices, the tester's Precharge_Request must be answered with a GoodCRC. Then the SOP'
 * Enter_USB is checked for USB4 mode and reserved bits, and the SOP Enter_USB is checked for
 * timing, for a tester Wait reply, and for a later retry delay. Source-type devices start from the
 * PortConnectEvent AMS instead, with assertion 1 marked not tested.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;
using AppFrameWork;
using Flir.Atlas.Image;
using SelvaDex;
using NorveVo.AMS_validation;
using NorveVo;
using Flir.Atlas.Live.Device;

namespace USB_PDModule.USBPD_Rev2.USB4.Enter_USB
{
    internal class TEST_PD_USB4_EUSB_5_tEnterUSBWait_check_for_USB4_DFP : USBPD_2_TestCase
    {
        /// <summary>
        /// Used only in PreConfigure, to read VIF data and check the USB4 fields before the base
        /// setup is allowed to run.
        /// </summary>
        private USB4_Helper uSB4_Helper;
        /// <summary>
        /// Fixes the PD revision this test case runs under to the PD3_1 mode, overriding the base
        /// default.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set;} = SupportedPDMode.PD3_1;
        public TEST_PD_USB4_EUSB_5_tEnterUSBWait_check_for_USB4_DFP(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Copies the host's current firmware-implementation flag into this test case when it
            // is built.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            // Built from the same configuration and validation helpers that the base test case
            // receives, so both work against the same setup.
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bConstruct = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bConstruct;
        }
        /// <summary>
        /// VIF data is read first, and the field check against PRODUCT_TYPE_VDO then decides
        /// whether base PreConfigure runs at all. A failed check or an exception leaves the result
        /// false and skips the base setup entirely.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bretVal = false;
            try
            {
                uSB4_Helper.ReadVIFData();
                bretVal = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, USB_PD_Module_C2_Enums.PRODUCT_TYPE_VDO);
                if (bretVal)
                    bretVal = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bretVal;
        }
        /// <summary>
        /// Adds nothing to the base configuration. An exception from the base call is logged and
        /// turns the result into false instead of propagating.
        /// </summary>
        public override bool Configure()
        {
            bool bretVal = false;
            try
            {
                bretVal = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bretVal;
        }
        /// <summary>
        /// Builds one parent result and adds one child result per supported PD mode, each filled by
        /// ValidateFWConfig for that mode's index.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult pdTestResult = new PDTestResult("TEST_PD_USB4_EUSB_5_tEnterUSBWait_check_for_USB4_DFP validation", "");
            try
            {
                // Base validation runs before the per-mode loop, so its work is done before any
                // mode is graded here.
                base.Validate();
                Dictionary<int, PDModeDetails> objUsDic = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // The dictionary is indexed with the loop counter, so its keys must be 0 through
                // Count-1. A missing key throws KeyNotFoundException, which is logged, stops the
                // loop and returns only the modes graded so far.
                for (int iPDModeCounter = 0; iPDModeCounter < objUsDic.Count; iPDModeCounter++)
                {
                    TestCaseHelper.PDTestResult pdTestResult1 = new PDTestResult("PD3 Mode", "");
                    // Each child result takes the mode's TestConditionName in place of the
                    // placeholder name given to its constructor.
                    pdTestResult1.TestName = objUsDic[iPDModeCounter].TestConditionName;
                    ValidateFWConfig(pdTestResult1, iPDModeCounter);
                    pdTestResult.AddTest(pdTestResult1);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return pdTestResult;
        }
        /// <summary>
        /// Grades assertions TEST.PD.USB4.EUSB.5#1 to #5 for one test condition. It picks a path by
        /// device type, hands the Enter_USB checks to the helper methods below, and always reports
        /// all five results.
        /// </summary>
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            // All five results are created before the try block, so the finally block can add
            // every one of them even after an exception or the early return.
            PDTestResult pdAssert_1TestResult = new PDTestResult(String.Format("{0} PD Message response check", MsgType.Precharge_Request.DeclaredName()), "TEST.PD.USB4.EUSB.5#1");
            PDTestResult pdAssert_2TestResult = new PDTestResult(String.Format("SOP1 {0} PD Message USB mode response check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.5#2");
            PDTestResult pdAssert_3TestResult = new PDTestResult(String.Format("SOP1 {0} PD Message reserved fields check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.5#3");
            PDTestResult pdAssert_4TestResult = new PDTestResult(String.Format("SOP {0} PD Message response expiry time check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.5#4");
            PDTestResult pdAssert_5TestResult = new PDTestResult(String.Format("SOP {0} PD Message wait time check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.5#5");

            try
            {
                // Both the AMS list and the full message list come from port A. Later index
                // lookups through GetMessageFromTotallist read the same port A message list.
                List<AtomicMessageSequence> StrmSrvAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> actStreamerList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAmsList = -1;
                int iSpAmsList = -1;
                // Narrows the AMS list to the start and stop indexes that belong to this test
                // condition. Every later AMS search is bounded by these two values.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out iStAmsList, out iSpAmsList, StrmSrvAMS, false);
                int stPDIndex, eniPDIndex;
                // Finds the start and end message indexes for this condition, so the iteration
                // details carry both the AMS bounds and the packet bounds.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out stPDIndex, out eniPDIndex, actStreamerList, false);
                CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(actStreamerList, stPDIndex, eniPDIndex, StrmSrvAMS, iStAmsList, iSpAmsList);
                // Each call adds one new entry to the helper's shared IgnoreList. The entry names
                // the Precharge_Request AMS and the ENTER_USB initiator VDM command.
                ComValIgnMod temp = new ComValIgnMod(-1, false, CommonValTypeEn.APICallTime, false, null, false, AMSName.Precharge_Request, MsgType.Vendor_Defined, VDM_CMD.ENTER_USB, VDM_CMD_Type.InitiatorCommand);
                this.m_ObjPD2Helper.IgnoreList.Add(temp);
                // Sets the update priority on the condition's parent result before any child
                // result is added to it.
                valTestResult.SetTestResultUpdatePriority(TestValidationPriority.LOWOnFailure);
                AMSName usbValStartAMSName;
                // DRD and DFP devices are graded from the tester's Precharge_Request. Source-type
                // devices use the next branch, and every other device type gets NotTested on all
                // five assertions.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRD_Device || ModuleHelper.DUTType_P1 == USBPDDeviceType.DFP_Device) //UUT response check_id #1
                {
                    int checkId = 1;
                    int amsIndex = 0;
                    int checkIdIndex = 0;
                    usbValStartAMSName = AMSName.Precharge_Request;

                    // Looks up check ID 1, starting the search at the Precharge_Request AMS. A
                    // null result means the tester never sent it.
                    AtomicMessageSequence iStAmsObj = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, objCurentIterationDetail, out amsIndex, out checkIdIndex, usbValStartAMSName);
                    if (iStAmsObj != null)
                    {
                        // An expected AMS with one element or fewer has no response slot after the
                        // tester's message. All five assertions then fail.
                        if (iStAmsObj.ExpAMS.AmsElement.Count <= 1)
                        {
                            pdAssert_1TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {MsgType.Precharge_Request.DeclaredName()} PD Message");
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                        }
                        else
                        {
                            // Element 0 holds the index of the matched captured message. A
                            // negative index means no captured message was matched, which is
                            // graded Undefined rather than Fail.
                            int msgIndex = iStAmsObj.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (msgIndex >= 0)
                            {
                                PDMessage pdMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                                if (pdMessage != null)
                                {
                                    // The first message must be the Precharge_Request itself. Any
                                    // other type points at the tester side, so all five assertions
                                    // become Undefined.
                                    if (pdMessage.msgType == MsgType.Precharge_Request)
                                    {
                                        bool IsMessageExchangeDone = false;

                                        // Searches the condition's AMS range for the
                                        // USB4_Epr_Request_Resolution exchange, expecting the
                                        // reply at element 1. It returns the device's response
                                        // message, or null when there is none.
                                        PDMessage usb4ResResponseMsg = this.m_ObjPD2Helper.ValidateWaitMessage(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.USB4_Epr_Request_Resolution, ref IsMessageExchangeDone, expectedWaitAMSElement: 1);

                                        if (usb4ResResponseMsg != null)
                                        {
                                            pdAssert_1TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {usb4ResResponseMsg.msgType.DeclaredName()} to {MsgType.Precharge_Request.DeclaredName()} PD Message");
                                            // Only a GoodCRC reply passes assertion 1. Any other
                                            // reply type fails all five assertions, and the
                                            // description already names the reply that was seen.
                                            if (usb4ResResponseMsg.msgType == MsgType.GoodCRC)
                                            {
                                                pdAssert_1TestResult.UpdateTestResult(TestResult.Pass);
                                                int iGoodCrcIndex = -1;
                                                bool IsExitAMS;

                                                // Validate Enter USB PD Message
                                                ValidateEnterUSBSOP1(pdAssert_2TestResult, pdAssert_3TestResult, objCurentIterationDetail);

                                                // Finds the GoodCRC that follows the response
                                                // message. Its stop time becomes the reference point
                                                // for the timing check on the SOP Enter_USB.
                                                PDMessage enterUSB_GCMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList, MsgType.GoodCRC, usb4ResResponseMsg.ActualGlobalIndex, false, out iGoodCrcIndex, out IsExitAMS, false);

                                                // Validate Enter USB PD Message 
                                                ValidateEnterUSBSOP(pdAssert_4TestResult, pdAssert_5TestResult, objCurentIterationDetail, enterUSB_GCMsg);

                                            }
                                            else
                                            {
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                                            }
                                        }
                                        else
                                        {
                                            pdAssert_1TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {MsgType.Precharge_Request.DeclaredName()} PD Message");
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                                        }
                                    }
                                    else
                                    {
                                        pdAssert_1TestResult.UpdateTestDesc($"Check the Tester initiated PD Message and confirm the failure");
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Undefined, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                                    }
                                }
                                else
                                {
                                    pdAssert_1TestResult.UpdateTestDesc($"Check the AMS index and check ID {checkId}");
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Undefined, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                                }
                            }
                            else
                            {
                                pdAssert_1TestResult.UpdateTestDesc($"Check the AMS index and check ID {checkId}");
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Undefined, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                            }
                        }
                    }
                    else
                    {
                        // When the Precharge_Request AMS is missing, all five assertions are set
                        // to Undefined and the method returns at once. The finally block still
                        // adds the results.
                        pdAssert_1TestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.Precharge_Request.DeclaredName()} PD Message");
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Undefined, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                        return;
                    }
                }
                else if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP_UFPU5V_Alone_Device || ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP_UFPU5V_Type_C_2_Device ||
                    ModuleHelper.DUTType_P1 == USBPDDeviceType.SRC_Device)
                {
                    // Source-type devices are never sent a Precharge_Request here, so assertion 1
                    // is marked NotTested first and the run is graded from the port connect
                    // sequence.
                    pdAssert_1TestResult.UpdateTestResult(TestResult.NotTested);
                    int amsIndex = -1;
                    bool iGoodCrcFound = false;
                    GetDesiredAMS_Param getDesiredAMS = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.PortConnectEvent, SOP_TYPE.SOP, false, false, false);
                    // Searches on SOP within the condition's AMS range for a PortConnectEvent AMS
                    // with pass status. A null result fails assertion 4 and leaves 2, 3 and 5
                    // NotTested.
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS, false, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.Fail);
                    if (objAMS != null)
                    {
                        // With one element or fewer there is no reply to Source_Capabilities, so
                        // assertions 2 to 5 become Undefined. Assertion 1 keeps its NotTested
                        // verdict.
                        if (objAMS.ExpAMS.AmsElement.Count <= 1)
                        {
                            pdAssert_4TestResult.UpdateTestDesc($"Tester failed to respond for {MsgType.Source_Capabilities.DeclaredName()} PD Message");
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Undefined, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                        }
                        else
                        {
                            int msgIndex = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (msgIndex >= 0)
                            {
                                PDMessage pdMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                                if (pdMessage != null)
                                {
                                    // The first message of the connect AMS must be
                                    // Source_Capabilities before the Enter_USB checks run.
                                    if (pdMessage.msgType == MsgType.Source_Capabilities)
                                    {
                                        ValidateEnterUSBSOP1(pdAssert_2TestResult, pdAssert_3TestResult, objCurentIterationDetail);

                                        // Searches from the Source_Capabilities message's index
                                        // for the message that follows it. The returned message's
                                        // stop time is the reference for the assertion 4 timing
                                        // check.
                                        PDMessage enterUSB_GCMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList, MsgType.Source_Capabilities, pdMessage.ActualGlobalIndex, false, out amsIndex, out iGoodCrcFound, false);

                                        ValidateEnterUSBSOP(pdAssert_4TestResult, pdAssert_5TestResult, objCurentIterationDetail, enterUSB_GCMsg);
                                    }
                                    else
                                    {
                                        // A connect AMS that does not start with
                                        // Source_Capabilities fails assertion 4, while assertions
                                        // 2, 3 and 5 are marked NotTested.
                                        pdAssert_4TestResult.UpdateTestDesc($"Check the {AMSName.PortConnectEvent.DeclaredName()} AMS");
                                        pdAssert_4TestResult.UpdateTestResult(TestResult.Fail);
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_5TestResult);
                                    }
                                }
                                else
                                {
                                    pdAssert_4TestResult.UpdateTestDesc($"Check the {AMSName.PortConnectEvent.DeclaredName()} AMS");
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                                }
                            }
                            else
                            {
                                pdAssert_4TestResult.UpdateTestDesc($"Check the {AMSName.PortConnectEvent.DeclaredName()} AMS");
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                            }
                        }
                    }
                    else
                    {
                        pdAssert_4TestResult.UpdateTestDesc($"Check the {AMSName.PortConnectEvent.DeclaredName()} AMS");
                        pdAssert_4TestResult.UpdateTestResult(TestResult.Fail);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_5TestResult);
                    }
                }
                else
                {
                    // Any device type not listed in the two branches above gets NotTested on all
                    // five assertions.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, pdAssert_1TestResult, pdAssert_2TestResult, pdAssert_3TestResult, pdAssert_4TestResult, pdAssert_5TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Results are always added in order #1 to #5, whichever branch ran or returned
                // early.
                this.m_ObjPD2Helper.AddTestResult(valTestResult, pdAssert_1TestResult);
                this.m_ObjPD2Helper.AddTestResult(valTestResult, pdAssert_2TestResult);
                this.m_ObjPD2Helper.AddTestResult(valTestResult, pdAssert_3TestResult);
                this.m_ObjPD2Helper.AddTestResult(valTestResult, pdAssert_4TestResult);
                this.m_ObjPD2Helper.AddTestResult(valTestResult, pdAssert_5TestResult);
            }
        }
        /// <summary>
        /// Grades assertions 2 and 3 from the SOP' (SOP1) Enter_USB AMS in the condition's range.
        /// It returns true only when that Enter_USB is followed by a GoodCRC.
        /// </summary>
        private bool ValidateEnterUSBSOP1(PDTestResult asser2Result, PDTestResult asser3TestResult, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bMsgFound = false;
            try
            {
                GetDesiredAMS_Param scanAMS_Param1 = new GetDesiredAMS_Param(
                    iStAMSIndex: objCurentIterationDetail.iStAmsList, iSpAMSIndex: objCurentIterationDetail.iSPAmsList,
                    msgtype: AMSName.Enter_USB, sop: SOP_TYPE.SOP1, iExact_StAMSIndex: false,
                    is1stScanMsg: false, isMFTP: false);

                AtomicMessageSequence objAMS = m_ObjPD2Helper.GetDesiredAMS(
                    scanAMS_Param1, amsStatus: AMSStatus.Pass, amsStatus_Sec: AMSStatus_Secondary.Fail);

                if (objAMS != null)
                {
                    // One element or fewer means the tester gave no reply. Only assertion 2 is
                    // marked Undefined, and assertion 3 keeps whatever it held before.
                    if (objAMS.ExpAMS.AmsElement.Count <= 1)
                    {
                        asser2Result.UpdateTestDesc($"Tester failed to respond for {MsgType.Enter_USB.DeclaredName()} PD Message");
                        asser2Result.UpdateTestResult(TestResult.Undefined);
                    }
                    else
                    {
                        int msgIndex = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (msgIndex >= 0)
                        {
                            PDMessage pdMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                            if (pdMessage != null)
                            {
                                if (pdMessage.msgType == MsgType.Enter_USB)
                                {
                                    PDOElement payLoad = null;
                                    // The USB4_Mode field must be present in the Enter_USB payload
                                    // and hold the value 2. A missing field fails assertion 2 the
                                    // same way as a wrong value does.
                                    UsbPDHelper.TryGetPayloadMsgElement(pdMessage.PdoList, PDOEnum.USB4_Mode, out payLoad);
                                    if (payLoad != null && payLoad.ParamValue == 2)
                                    {
                                        asser2Result.UpdateTestDesc($"{pdMessage} Message is received with {PDOEnum.USB4_Mode.DeclaredName()} value is {payLoad.ParamValue}");
                                        asser2Result.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        asser2Result.UpdateTestDesc($"Check {pdMessage} Message received {PDOEnum.USB4_Mode.DeclaredName()} value");
                                        asser2Result.UpdateTestResult(TestResult.Fail);
                                    }

                                    // Bit Value Check
                                    bool bresval31 = ValidateReservedFeild(pdMessage, "[31]", asser3TestResult);
                                    // The reserved-bit checks are separate statements, so all four
                                    // bit ranges are checked and described even after one fails.
                                    // Each one writes its own description into assertion 3.
                                    bool bresval27 = ValidateReservedFeild(pdMessage, "[27]", asser3TestResult);
                                    bool bresval24 = ValidateReservedFeild(pdMessage, "[24]", asser3TestResult);
                                    bool bresval12_0 = ValidateReservedFeild(pdMessage, "[12:0]", asser3TestResult);
                                    // Assertion 3 passes on the reserved bits only when bits 31,
                                    // 27 and 24 and range 12:0 all read zero.
                                    if (bresval31 && bresval27 && bresval24 && bresval12_0)
                                    {
                                        asser3TestResult.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        asser3TestResult.UpdateTestResult(TestResult.Fail);
                                    }

                                    // Element 1 is the tester's reply. Assertion 3 is updated
                                    // again from it after the reserved-bit verdict: Pass for a
                                    // GoodCRC, Undefined otherwise.
                                    int GoodCrcIndex = objAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    if (GoodCrcIndex >= 0)
                                    {
                                        PDMessage goodCRCMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(GoodCrcIndex);
                                        if (goodCRCMsg != null)
                                        {
                                            asser3TestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} respond {goodCRCMsg.msgType.DeclaredName()} for {MsgType.Enter_USB.DeclaredName()} PD Message");
                                            if (goodCRCMsg.msgType == MsgType.GoodCRC)
                                            {
                                                asser3TestResult.UpdateTestResult(TestResult.Pass);
                                                bMsgFound = true;
                                            }
                                            else
                                            {
                                                asser3TestResult.UpdateTestResult(TestResult.Undefined);
                                            }
                                        }
                                        else
                                        {
                                            asser3TestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to respond {MsgType.Enter_USB.DeclaredName()} PD Message");
                                            asser3TestResult.UpdateTestResult(TestResult.Undefined);
                                        }

                                    }
                                    else
                                    {
                                        // A negative index for the reply means no GoodCRC was
                                        // captured, so assertion 3 is Undefined.
                                        asser3TestResult.UpdateTestDesc($"Check the UUT initiated PD Message and confirm the failure");
                                        asser3TestResult.UpdateTestResult(TestResult.Undefined);
                                    }
                                }
                                else
                                {
                                    // An AMS whose first message is not Enter_USB marks both
                                    // assertions NotTested, then sets assertion 2's description.
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, asser2Result, asser3TestResult);
                                    asser2Result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated {MsgType.Enter_USB.DeclaredName()} PD Message");
                                }
                            }
                            else
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, asser2Result, asser3TestResult);
                                asser2Result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated {MsgType.Enter_USB.DeclaredName()} PD Message");
                            }
                        }
                        else
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, asser2Result, asser3TestResult);
                            asser2Result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated {MsgType.Enter_USB.DeclaredName()} PD Message");
                        }
                    }
                }
                else
                {
                    // With no SOP1 Enter_USB AMS at all, both assertions are NotTested and the
                    // method returns false before the catch.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, asser2Result, asser3TestResult);
                    asser2Result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated {MsgType.Enter_USB.DeclaredName()} PD Message");
                    return false;
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bMsgFound;
        }
        /// <summary>
        /// Grades assertions 4 and 5 from the SOP Enter_USB AMS. It measures the gap from the stop
        /// time of valGoodCRC to the start of the device's Enter_USB, then checks that the tester
        /// answered with Wait.
        /// </summary>
        private bool ValidateEnterUSBSOP(PDTestResult asser4TestResult, PDTestResult asser5TestResult, CurrentIterationDetails objCurentIterationDetail, PDMessage valGoodCRC)
        {
            bool bMsgFound = false;
            try
            {
                GetDesiredAMS_Param scanAMS_Param1 = new GetDesiredAMS_Param(
                    iStAMSIndex: objCurentIterationDetail.iStAmsList, iSpAMSIndex: objCurentIterationDetail.iSPAmsList,
                    msgtype: AMSName.Enter_USB, sop: SOP_TYPE.SOP, iExact_StAMSIndex: false,
                    is1stScanMsg: false, isMFTP: false);

                AtomicMessageSequence objAMS = m_ObjPD2Helper.GetDesiredAMS(
                    scanAMS_Param1, amsStatus: AMSStatus.Pass, amsStatus_Sec: AMSStatus_Secondary.Fail);

                // A null AMS fails assertion 4, marks assertion 5 NotTested and returns false.
                if (objAMS != null)
                {
                    // One element or fewer means there is no tester reply to grade, so both
                    // assertions become Undefined.
                    if (objAMS.ExpAMS.AmsElement.Count <= 1)
                    {
                        asser4TestResult.UpdateTestDesc($"Tester failed to respond for {MsgType.Enter_USB.DeclaredName()} PD Message");
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Undefined, asser4TestResult, asser5TestResult);
                    }
                    else
                    {
                        int msgIndex = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (msgIndex >= 0)
                        {
                            PDMessage pdMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                            // Only an Enter_USB sent by the device counts. A tester-sent message,
                            // a null message or another type fails assertion 4 and leaves
                            // assertion 5 NotTested.
                            if (pdMessage != null && (pdMessage.msgType == MsgType.Enter_USB && !pdMessage.IsTesterMsg))
                            {
                                // Times are in seconds. For example, a GoodCRC stopping at 1.200 s
                                // and an Enter_USB starting at 1.250 s give dDiff 0.050, reported
                                // as 50 mS.
                                double dDiff = pdMessage.dStartTime - valGoodCRC.dStopTime;
                                // The gap passes only if it is zero or more and strictly below
                                // tUSB4Timeout_InSec. A negative gap, meaning the Enter_USB
                                // started before the GoodCRC ended, fails.
                                if (dDiff >= 0.0 && dDiff < PDSpecLimits.tUSB4Timeout_InSec)
                                {
                                    asser4TestResult.UpdateTestResult(TestResult.Pass);
                                    asser4TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} initiated {MsgType.Enter_USB.DeclaredName()} PD Message with in {dDiff * 1000} mS at protocol index {pdMessage.ActualGlobalIndex}");
                                    // Validate wait.
                                    int waitIndex = objAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    // Element 1 of the same AMS must hold the tester's reply. A
                                    // negative index leaves assertion 5 Undefined.
                                    if (waitIndex >= 0)
                                    {
                                        PDMessage waitMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(waitIndex);
                                        // The reply must be a WaitReq sent by the tester. A
                                        // device-sent message or any other type leaves assertion 5
                                        // Undefined.
                                        if (waitMsg != null && (waitMsg.msgType == MsgType.WaitReq && waitMsg.IsTesterMsg))
                                        {
                                            asser5TestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} response for {MsgType.Enter_USB.DeclaredName()} PD Message is {waitMsg.msgType.DeclaredName()} PD Message at protocol index {waitMsg.ActualGlobalIndex}");
                                            // The search for the retried Enter_USB starts one AMS
                                            // after the current one and ends at the condition's
                                            // stop index, so the AMS just graded is not found
                                            // again.
                                            ValidateAsser5(objAMS.AmsIndex + 1, objCurentIterationDetail.iSPAmsList, asser5TestResult, waitMsg);
                                        }
                                        else
                                        {
                                            asser5TestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.WaitReq.DeclaredName()} PD Message");
                                            asser5TestResult.UpdateTestResult(TestResult.Undefined);
                                        }
                                    }
                                    else
                                    {
                                        asser5TestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.WaitReq.DeclaredName()} PD Message");
                                        asser5TestResult.UpdateTestResult(TestResult.Undefined);
                                    }
                                }
                                else
                                {
                                    // A gap outside the allowed window fails assertion 4 and marks
                                    // assertion 5 NotTested. The measured gap still appears in
                                    // milliseconds in the description.
                                    asser4TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} initiated {MsgType.Enter_USB.DeclaredName()} PD Message with in {dDiff * 1000} mS at protocol index {pdMessage.ActualGlobalIndex}");
                                    asser4TestResult.UpdateTestResult(TestResult.Fail);
                                    asser5TestResult.UpdateTestResult(TestResult.NotTested);
                                }
                            }
                            else
                            {
                                asser4TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message");
                                asser4TestResult.UpdateTestResult(TestResult.Fail);
                                asser5TestResult.UpdateTestResult(TestResult.NotTested);
                            }
                        }
                        else
                        {
                            asser4TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message");
                            asser4TestResult.UpdateTestResult(TestResult.Fail);
                            asser5TestResult.UpdateTestResult(TestResult.NotTested);
                        }
                    }
                }
                else
                {
                    asser4TestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {AMSName.Enter_USB.DeclaredName()} AMS");
                    asser4TestResult.UpdateTestResult(TestResult.Fail);
                    asser5TestResult.UpdateTestResult(TestResult.NotTested);
                    return false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bMsgFound;
        }
        /// <summary>
        /// Grades assertion 5 by finding the next SOP Enter_USB AMS from iStAMSIndex to
        /// iSpAMSIndex. The device's new Enter_USB must start more than tEnterUSBWait_InSec after
        /// the Wait message stops.
        /// </summary>
        private bool ValidateAsser5(int iStAMSIndex, int iSpAMSIndex, PDTestResult valAsser5, PDMessage waitMessage)
        {
            bool bMsgFound = false;
            try
            {
                GetDesiredAMS_Param scanAMS_Param1 = new GetDesiredAMS_Param(
                    iStAMSIndex: iStAMSIndex, iSpAMSIndex: iSpAMSIndex,
                    msgtype: AMSName.Enter_USB, sop: SOP_TYPE.SOP, iExact_StAMSIndex: false,
                    is1stScanMsg: false, isMFTP: false);

                AtomicMessageSequence objAMS = m_ObjPD2Helper.GetDesiredAMS(
                    scanAMS_Param1, amsStatus: AMSStatus.Pass, amsStatus_Sec: AMSStatus_Secondary.Fail);

                if (objAMS != null)
                {
                    // Element 0 is read without a count check. A negative index or a message that
                    // is not the device's Enter_USB fails assertion 5.
                    int msgIndex = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (msgIndex >= 0)
                    {
                        PDMessage pdMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                        if (pdMessage != null && (pdMessage.msgType == MsgType.Enter_USB && !pdMessage.IsTesterMsg))
                        {
                            // For example, a Wait stopping at 2.000 s and an Enter_USB starting at
                            // 2.150 s give dDiff 0.150, which is compared with the limit in
                            // seconds.
                            double dDiff = pdMessage.dStartTime - waitMessage.dStopTime;
                            // The comparison is strict, so a gap exactly equal to
                            // tEnterUSBWait_InSec fails.
                            if (dDiff > PDSpecLimits.tEnterUSBWait_InSec)
                            {
                                valAsser5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} initiated {pdMessage.msgType.DeclaredName()} PD Message at protocol index {pdMessage.ActualGlobalIndex}. Expected time: > {PDSpecLimits.tEnterUSBWait_InSec} S. Obtained time {dDiff} S");
                                valAsser5.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                valAsser5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} initiated {pdMessage.msgType.DeclaredName()} PD Message within {dDiff} S at protocol index {pdMessage.ActualGlobalIndex}. Expected time: > {PDSpecLimits.tEnterUSBWait_InSec} S");
                                valAsser5.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            valAsser5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed sent the {MsgType.Enter_USB.DeclaredName()} message.");
                            valAsser5.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        valAsser5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed sent the {MsgType.Enter_USB.DeclaredName()} message.");
                        valAsser5.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // When no later Enter_USB AMS exists, the device did not retry, so assertion 5
                    // fails and the method returns false.
                    valAsser5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} didn't initiate {AMSName.Enter_USB.DeclaredName()} AMS");
                    valAsser5.UpdateTestResult(TestResult.Fail);
                    return false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bMsgFound;
        }
        /// <summary>
        /// Looks up the Readable_Reserved payload element at the given bit index text, such as
        /// "[31]" or "[12:0]". It returns true only when that element exists and reads zero, and
        /// writes a description to the result either way.
        /// </summary>
        private bool ValidateReservedFeild(PDMessage enterUSBPdMsg, string bitIndex, PDTestResult pdoTestResult)
        {
            bool bretVal = false;
            try
            {
                PDOElement pdoElement = null;
                UsbPDHelper.TryGetPayloadMsgElementWithBitIndex(enterUSBPdMsg.PdoList, PDOEnum.Readable_Reserved, out pdoElement, bitIndex);
                // A missing element is handled the same as a non-zero value: the method returns
                // false with the "Check" description.
                if(pdoElement != null && pdoElement.ParamValue == 0)
                {
                    pdoTestResult.UpdateTestDesc($"{enterUSBPdMsg} Message is received with {PDOEnum.Readable_Reserved.DeclaredName()} at {bitIndex} value is {pdoElement.ParamValue}");
                    bretVal = true;
                }
                else
                    pdoTestResult.UpdateTestDesc($"Check {enterUSBPdMsg} Message received {PDOEnum.Readable_Reserved.DeclaredName()} value at {bitIndex}");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bretVal;
        }
    }
}
