/*
 * Runs a USB PD protocol test in which the tester sends Get_Manufacturer_Info after the power
 * contract and grades the device's reply. Configure builds the after-contract message group
 * through ConstructAfterPDCMessageGroup and configureManufactureInfo. The isChunked flag picks the
 * payload, and the device type picks an SOP or SOP' target. On the firmware implementation,
 * Validate walks each supported PD mode in ValidationChanges_FirmwareConfig. That loop stores the
 * mode's test condition in currentTestCondition before calling the iteration overload of
 * PD3_ManufacturerInfo_Validation, which reads it. A Manufacturer_Info reply then goes through
 * ManufacturerInfo_String_Check and the VID check.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_ALL3_4_Invalid_Manufacturer_Info_Ref : USBPD_2_TestCase
    {
        /// <summary>
        /// Test condition of the PD mode being validated. The loop in
        /// ValidationChanges_FirmwareConfig writes it, and the iteration overload of
        /// PD3_ManufacturerInfo_Validation reads it, so that overload must run after the loop has
        /// set it for the current mode.
        /// </summary>
        private PDM_TestConditions currentTestCondition;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        private bool isVIFCableProduct = false;
        /// <summary>
        /// Chooses the Get_Manufacturer_Info payload in configureManufactureInfo, so it must hold
        /// its final value before ConstructAfterPDCMessageGroup is called.
        /// </summary>
        private bool isChunked = false;
        /// <summary>
        /// Filled from the device's test details in Configure; its negation becomes isChunked for
        /// the second message group.
        /// </summary>
        private bool IsUnChunkedSupported = false;

        public TEST_PD_PROT_ALL3_4_Invalid_Manufacturer_Info_Ref(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;

            isVIFCableProduct = false;
            isChunked = false;
            IsUnChunkedSupported = false;

            // Decides both which Configure path runs and whether Validate does any per-mode
            // checking.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns the result of the last base.Configure call, or false if any step throws; on the
        /// firmware path only the base configuration runs.
        /// </summary>
        public override bool Configure()
        {
            bool blnResult = true;
            try
            {
                if (IsFWImple)
                {
                    blnResult = true;
                    blnResult = base.Configure();
                }
                else
                {
                    if (ModuleHelper.DUTType == USBPDDeviceType.Source || ModuleHelper.DUTType == USBPDDeviceType.Sink || ModuleHelper.DUTType == USBPDDeviceType.DRP)
                        m_ObjConfHelp.m_iDualRolePower = VIFDualRolePower.DFP;

                    // Non-cable devices get two passes: first a chunked request with VCONN
                    // disabled, then a request rebuilt from an empty group with the unchunked
                    // choice and VCONN enabled. base.Configure runs after each pass, so the final
                    // setup reflects the second one.
                    if (ModuleHelper.DUTType != USBPDDeviceType.Cable)
                    {
                        m_ObjConfHelp.m_iDualRolePower = VIFDualRolePower.DFP;
                        isChunked = true;

                        // isChunked is true here, so the first request carries the 0x08018002
                        // payload.
                        ConstructAfterPDCMessageGroup();

                        TesterFields_Validation objPD3_FieldVal = new TesterFields_Validation(VIFDataRoleType.DFP, m_ObjConfHelp.m_iDualRolePower, VIFVConnPowerSupport.VconnDisabled);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objPD3_FieldVal);

                        blnResult = base.Configure();

                        IsUnChunkedSupported = ModuleHelper.CheckUnChunkedSupported_Field(IsUnChunkedSupported, ObjTestCaseDetails);

                        // Example: if the device supports unchunked messages, IsUnChunkedSupported
                        // is true and isChunked becomes false, so the rebuilt request uses
                        // 0x08010002; otherwise the chunked payload is kept.
                        isChunked = !IsUnChunkedSupported;

                        RequestMessage Variable = new RequestMessage();

                        //Create Variable Request
                        Variable.AddFixedVariableRequestDataObj(10, 10, 1,
                                                                false, false, false,
                                                                true, true, false);

                        m_ObjConfHelp.ReqMsg = Variable;

                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        // Replacing the group drops the request added by the first
                        // ConstructAfterPDCMessageGroup call, so only the rebuilt request remains.
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        ConstructAfterPDCMessageGroup();

                        objPD3_FieldVal = new TesterFields_Validation(VIFDataRoleType.DFP, m_ObjConfHelp.m_iDualRolePower, VIFVConnPowerSupport.VconnEnabled);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objPD3_FieldVal);

                        blnResult = base.Configure();
                    }
                    else
                    {
                        // Cable devices always get the chunked payload and, through
                        // configureManufactureInfo, an SOP' target.
                        isChunked = true;
                        if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                        {
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn30;
                        }

                        ConstructAfterPDCMessageGroup();

                        TesterFields_Validation objPD3_FieldVal = new TesterFields_Validation(VIFDataRoleType.DFP, m_ObjConfHelp.m_iDualRolePower, VIFVConnPowerSupport.VconnDisabled);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objPD3_FieldVal);

                        blnResult = base.Configure();

                        //Check for product Type,suppporting only building cable at the moment
                        if (((VIF_Product_Type?)ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.Product_Type)).GetValueOrDefault() == VIF_Product_Type.CableSettings)
                        {
                            // Reached only when the VIF product type reads as CableSettings; a
                            // missing element becomes the enum default through GetValueOrDefault
                            // and skips this block. VCONN drops from Vconn30 to Vconn20 and
                            // base.Configure runs again so the lower level takes effect.
                            isVIFCableProduct = true;
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn20;
                            blnResult = base.Configure();
                        }
                    }
                }//End of else for test frame work implementation
            }
            catch (Exception ex)
            {
                // Any exception makes Configure report failure; it is logged, not rethrown.
                blnResult = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Compares the manufacturer string in a Manufacturer_Info reply against a fixed text and
        /// writes Pass or Fail into ObjAddCheck. Exceptions are logged and leave the result as it
        /// was.
        /// </summary>
        public void ManufacturerInfo_String_Check(PDTestResult ObjAddCheck, PDMessage resMsg)
        {
            try
            {
                string Manufacturestr = default(string);
                // 13 characters plus a NUL terminator, 14 in all, matching the 14 bytes read from
                // the reply below.
                string ExpectedNegtveString = "Not Supported" + Convert.ToChar(0x00);

                ObjAddCheck.MapPacketDetails(resMsg, null, null);
                // At least 20 bytes are needed because the string is read from indexes 6 to 19.
                if (resMsg.PdoByteList.Count < 20)
                {
                    ObjAddCheck.UpdateTestDesc("DUT sent Invalid Byte List", -1, false);
                    ObjAddCheck.UpdateTestResult(TestResult.Fail);
                    return;
                }


                // Each byte becomes the char with the same code. Bytes 'N','o','t',' ' and so on,
                // with 0x00 at index 19, build exactly the expected text. The string starts null,
                // and concatenating a char onto null yields just that char.
                for (int i = 6; i < 20; i++)
                {
                    Manufacturestr += Convert.ToChar(resMsg.PdoByteList[i]);
                }


                // Ordinal comparison: any difference in case, padding or terminator fails the
                // check.
                if (Manufacturestr.Equals(ExpectedNegtveString))
                {
                    ObjAddCheck.UpdateTestDesc("DUT manufacture info string matched with specified format", -1, false);
                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    ObjAddCheck.UpdateTestDesc("Decoded manufacture info string [" + Manufacturestr + "] is not matched with expected string format [" + ExpectedNegtveString + "]", -1, false);
                    ObjAddCheck.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades the reply to the tester's Get_Manufacturer_Info within one PD mode iteration:
        /// ObjResponse for the reply type, ObjAddCheck for the follow-up checks. The expected
        /// behavior depends on currentTestCondition, which must already be set for this iteration.
        /// </summary>
        public void PD3_ManufacturerInfo_Validation(CurrentIterationDetails objCurrentIterationDetails, PDTestResult ObjResponse, PDTestResult ObjAddCheck, PDTestResult ObjTestResult)
        {
            try
            {
                int iStAmsList = objCurrentIterationDetails.iStAmsList;

                int iSPAmsList = objCurrentIterationDetails.iSPAmsList;

                List<PDMessage> objMessages = objCurrentIterationDetails.msgList;


                bool isSendManufacturerinfo = false;
                SOP_TYPE eSourceOrSink = SOP_TYPE.SOP;
                // When the test condition does not apply, the reply is looked for on SOP'; the
                // same condition below selects the lenient grading.
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    eSourceOrSink = SOP_TYPE.SOP_Prime;

                }
                int iPortTypeIndex = 1;

                int iPortWithStartIndex = 0;
                int iPortWithStartInd = 0;

                // If no Get_Manufacturer_Info sequence is found, the method ends with both results
                // unchanged.
                AtomicMessageSequence objMessageSequence = m_ObjPD2Helper.FindAMSForCheckID(ObjResponse, iPortTypeIndex, objCurrentIterationDetails, out iPortWithStartIndex, out iPortWithStartInd, AMSName.Get_Manufacturer_Info);
                if (objMessageSequence != null)
                {
                    GetDesiredAMS_Param iParam = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.Manufacturer_Info, eSourceOrSink, false, false, false);
                    // The search is bounded by this iteration's start and stop AMS indexes.
                    AtomicMessageSequence SuitableAMS = m_ObjPD2Helper.GetDesiredAMS(iParam, true, 0);
                    if (SuitableAMS != null)
                    {
                        int iObtainedMsgIndex = SuitableAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative index means the request has no captured message, graded as
                        // Error on both results.
                        if (iObtainedMsgIndex < 0)
                        {
                            ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", -1, false);
                            ObjResponse.UpdateTestResult(TestResult.Error);
                            ObjAddCheck.UpdateTestResult(TestResult.Error);
                        }
                        else
                        {
                            if (SuitableAMS.AMSCompletionStatus == PDAssertion.AMSStatus.Success)
                            {
                                PDMessage resMsg = null;
                                // The second AMS element holds the reply; with a single element
                                // resMsg stays null and counts as an ignored request. The index
                                // points into port A's full captured message list.
                                if (SuitableAMS.ExpAMS.AmsElement.Count > 1)
                                {
                                    iObtainedMsgIndex = SuitableAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    resMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iObtainedMsgIndex];
                                }

                                // SOP' grading: silence passes both results. Manufacturer_Info
                                // passes the response and goes on to the string check. Any other
                                // message fails the response with a Warn on the additional check.
                                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                                {
                                    if (resMsg == null)
                                    {
                                        ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info", -1, false);
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    }
                                    else if (resMsg.msgType == MsgType.Manufacturer_Info)
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent Manufacturer_Info message for the Get_Manufacturer_Info", -1, false);
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                        isSendManufacturerinfo = true;
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent " + resMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info", -1, false);
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjAddCheck.UpdateTestResult(TestResult.Warn);
                                        ObjAddCheck.UpdateTestDesc("Cable UUT can ignore the Get_Manufacturer_Info", -1, false);
                                    }
                                }
                                else
                                {
                                    // SOP grading: Not_Supported or Manufacturer_Info pass the
                                    // response. Not_Supported also passes the additional check at
                                    // once, while Manufacturer_Info leaves it to the string and
                                    // VID checks. Other messages or silence fail the response and
                                    // warn.
                                    if (resMsg != null)
                                    {
                                        if (resMsg.msgType == MsgType.Not_Supported || resMsg.msgType == MsgType.Manufacturer_Info)
                                        {
                                            if (resMsg.msgType == MsgType.Manufacturer_Info)
                                            {
                                                isSendManufacturerinfo = true;

                                            }
                                            else if (resMsg.msgType == MsgType.Not_Supported)
                                            {
                                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                                ObjAddCheck.MapPacketDetails(resMsg, null, null);
                                            }
                                            ObjResponse.UpdateTestDesc("DUT sent " + resMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info", -1, false);
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc("DUT sent " + resMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info", -1, false);
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                            ObjAddCheck.UpdateTestResult(TestResult.Warn);

                                        }

                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info", -1, false);
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjAddCheck.UpdateTestResult(TestResult.Warn);
                                        ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info", -1, false);
                                    }
                                }

                                if (isSendManufacturerinfo)
                                {
                                    // Pass is set first so that ManufacturerInfo_String_Check or
                                    // the VID check can overwrite it with Fail; both read the same
                                    // reply.
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    ManufacturerInfo_String_Check(ObjAddCheck, resMsg);
                                    m_ObjPD2Helper.Validate_VID_ManufactureRsp(ObjAddCheck, resMsg);
                                }

                            }
                            else
                            {
                                // An incomplete sequence is graded by the helper, and the
                                // additional check copies whatever result it gave.
                                m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, SuitableAMS);
                                ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                            }
                        }
                    }
                    else
                    {
                        // No Manufacturer_Info sequence in range means the tester's request was
                        // not seen, graded as Error on both results.
                        ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info", -1, false);
                        ObjResponse.UpdateTestResult(TestResult.Error);
                        ObjAddCheck.UpdateTestResult(TestResult.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Range-based variant of the same grading: it takes AMS indexes directly and picks SOP or
        /// SOP' from the device type instead of the test condition. It also skips the
        /// Get_Manufacturer_Info lookup that the iteration overload does first.
        /// </summary>
        public void PD3_ManufacturerInfo_Validation(int stIndex, int spIndex, PDTestResult ObjResponse, PDTestResult ObjAddCheck)
        {
            try
            {
                bool isSendManufacturerinfo = false;
                SOP_TYPE eSourceOrSink = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                {
                    eSourceOrSink = SOP_TYPE.SOP_Prime;

                }
                GetDesiredAMS_Param iParam = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.Manufacturer_Info, eSourceOrSink, false, false, false);
                AtomicMessageSequence SuitableAMS = m_ObjPD2Helper.GetDesiredAMS(iParam, true, 0);
                if (SuitableAMS != null)
                {
                    int iObtainedMsgIndex = SuitableAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (iObtainedMsgIndex < 0)
                    {
                        ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", -1, false);
                        ObjResponse.UpdateTestResult(TestResult.Error);
                        ObjAddCheck.UpdateTestResult(TestResult.Error);
                    }
                    else
                    {
                        if (SuitableAMS.AMSCompletionStatus == PDAssertion.AMSStatus.Success)
                        {
                            PDMessage resMsg = null;
                            if (SuitableAMS.ExpAMS.AmsElement.Count > 1)
                            {
                                iObtainedMsgIndex = SuitableAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                resMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iObtainedMsgIndex];
                            }
                            if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                            {
                                if (resMsg == null)
                                {
                                    ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info", -1, false);
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                }
                                else if (resMsg.msgType == MsgType.Manufacturer_Info)
                                {
                                    ObjResponse.UpdateTestDesc("DUT sent Manufacturer_Info message for the Get_Manufacturer_Info", -1, false);
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                    isSendManufacturerinfo = true;
                                }
                                else
                                {
                                    // Unlike the iteration overload, a cable reply of another type
                                    // still passes the additional check.
                                    ObjResponse.UpdateTestDesc("DUT sent " + resMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info", -1, false);
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestDesc("Cable UUT can ignore the Get_Manufacturer_Info", -1, false);
                                }
                            }
                            else
                            {
                                if (resMsg != null)
                                {
                                    // A non-cable reply of any other type matches no branch here,
                                    // so both results keep their prior values.
                                    if (resMsg.msgType == MsgType.Not_Supported || resMsg.msgType == MsgType.Manufacturer_Info)
                                    {
                                        if (resMsg.msgType == MsgType.Manufacturer_Info)
                                        {
                                            isSendManufacturerinfo = true;

                                        }
                                        else if (resMsg.msgType == MsgType.Not_Supported)
                                        {
                                            ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                            ObjAddCheck.MapPacketDetails(resMsg, null, null);
                                        }
                                        ObjResponse.UpdateTestDesc("DUT sent " + resMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info", -1, false);
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                    }
                                }
                                else
                                {
                                    // Silence from a non-cable device fails both results here,
                                    // where the iteration overload only warns on the additional
                                    // check.
                                    ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info", -1, false);
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                    ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                    ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info", -1, false);
                                }

                            }

                            if (isSendManufacturerinfo)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                ManufacturerInfo_String_Check(ObjAddCheck, resMsg);
                                m_ObjPD2Helper.Validate_VID_ManufactureRsp(ObjAddCheck, resMsg);
                            }

                        }
                        else
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, SuitableAMS);
                            ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                        }
                    }
                }
                else
                {
                    ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info", -1, false);
                    ObjResponse.UpdateTestResult(TestResult.Error);
                    ObjAddCheck.UpdateTestResult(TestResult.Error);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Returns the top-level PD3 Mode result; per-mode checks run only on the firmware
        /// implementation.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objResult = new PDTestResult("PD3 Mode", "");

            try
            {
                base.Validate();
                // When the assertion check reports true, the result is returned as that helper
                // filled it, without the Manufacturer_Info checks.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objResult))
                {
                    return objResult;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(objResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objResult;
        }

        /// <summary>
        /// Runs one validation round per supported PD mode and collects each mode's response and
        /// string checks under a child result added to ObjPD3_Tst.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjPD3_Tst)
        {
            try
            {
                PDTestResult Tst_Assertion = new PDTestResult("Get_Manufacturer_Info with Chunk request", "");
                PDTestResult ManufacturerInfoValidation = new PDTestResult("Get_Manufacturer_Info with Unchunked request", "");
                PDTestResult objManufacturerInfoPacketCheck = new PDTestResult("", "");
                PDTestResult objTestResult = new PDTestResult("", "");
                PDTestResult objResponseCheck = null;
                PDTestResult objAdditonalCheck = null;

                PDTestResult USBPD_3_1_Mode_Validation = new PDTestResult("", "");

                List<AtomicMessageSequence> objAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Dictionary entries are copied to a list so the loop index can serve as the mode
                // index passed to GetAMSStSpInd and GetAssertionPacketStSpInd.
                List<KeyValuePair<int, PDModeDetails>> supPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int objStAMsIndex = 0;
                int objSpAMsIndex = 0;
                PD_Spec_Revision PD_Verion = PD_Spec_Revision.PD_Rev_3_1;
                List<PDMessage> objMessages = new List<PDMessage>();
                for (int itrLoop = 0; itrLoop < supPDModes.Count; itrLoop++)
                {
                    USBPD_3_1_Mode_Validation = new PDTestResult("", "");
                    USBPD_3_1_Mode_Validation.TestName = supPDModes[itrLoop].Value.TestConditionName;
                    // Must be assigned before PD3_ManufacturerInfo_Validation runs, which reads it
                    // to choose SOP or SOP' grading.
                    currentTestCondition = supPDModes[itrLoop].Value.TestCondition;
                    string testcaseNumber = "";
                    // The response check is labeled #1 when the condition does not apply and #2
                    // when it does; the string check is always #3.
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        testcaseNumber = "TEST.PD.PROT.ALL3.4#1";
                    else testcaseNumber = "TEST.PD.PROT.ALL3.4#2";


                    objManufacturerInfoPacketCheck = new PDTestResult("Response Check", testcaseNumber);
                    objAdditonalCheck = new PDTestResult("Manufacturer String Check", "TEST.PD.PROT.ALL3.4#3");

                    objStAMsIndex = -1;
                    PD_Verion = supPDModes[itrLoop].Value.rev;

                    objSpAMsIndex = -1;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(itrLoop, out objStAMsIndex, out objSpAMsIndex, objAMSList);
                    objMessages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iObjAssertionPktValStIndex = 0, iObjAssertionPktValEndIndex = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(itrLoop, out iObjAssertionPktValStIndex, out iObjAssertionPktValEndIndex, objMessages);
                    // Bundles the captured messages, the assertion packet range, the AMS list and
                    // the AMS range for this mode.
                    CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(objMessages, iObjAssertionPktValStIndex, iObjAssertionPktValEndIndex, objAMSList, objStAMsIndex, objSpAMsIndex);

                    // Only PD Rev 3.0 modes are graded; any other revision marks the parent result
                    // Fail and adds no child result.
                    if (PD_Verion == PD_Spec_Revision.PD_Rev_3_0)
                    {
                        PD3_ManufacturerInfo_Validation(objCurrentIterationDetails, objManufacturerInfoPacketCheck, objAdditonalCheck, USBPD_3_1_Mode_Validation);
                        USBPD_3_1_Mode_Validation.AddTest(objManufacturerInfoPacketCheck);
                        USBPD_3_1_Mode_Validation.AddTest(objAdditonalCheck);
                        ObjPD3_Tst.AddTest(USBPD_3_1_Mode_Validation);
                    }
                    else
                    {
                        ObjPD3_Tst.UpdateTestDesc("Check PD_Spec_Revision", -1, false);
                        ObjPD3_Tst.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Always returns true; an exception from configureManufactureInfo is logged and does not
        /// change the return value.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool isConfigurationSuccess = true;

            try
            {

                configureManufactureInfo();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isConfigurationSuccess;
        }

        /// <summary>
        /// Appends one Get_Manufacturer_Info request to the after-contract message group; each call
        /// adds another entry rather than replacing one.
        /// </summary>
        private void configureManufactureInfo()
        {
            try
            {
                // Tester communication is switched off while the group is edited and back on
                // afterwards; if an exception occurs in between, the catch leaves it off.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp msggrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg messageConfig = new FwMsgCfg(true, true);

                // Cable devices are addressed on SOP'; all others keep the default configuration.
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    messageConfig = new FwMsgCfg(true, true, SOP_TYPE.SOP_Prime);

                messageConfig.UpdateHeader(MsgType.Get_Manufacturer_Info, 0x2, 0x1, true);

                // The chunked payload differs from this one only in bit 15: 0x08010002 | 0x8000 =
                // 0x08018002.
                uint dataValue = 0x08010002;

                if (isChunked)
                    dataValue = 0x08018002;

                messageConfig.UpdatePayload(new List<uint> { dataValue });

                msggrp.msgList.Add(messageConfig);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
