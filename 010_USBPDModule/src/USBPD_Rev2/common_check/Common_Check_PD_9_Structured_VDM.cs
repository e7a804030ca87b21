/*
 * Checks the header fields of Structured Vendor Defined messages in a captured USB PD trace and
 * collects failures per field. InitTestRes creates the assertion and seven error elements, and
 * these must exist before Validate runs. Validate then walks, for each supported PD mode, the
 * atomic message sequences and their children, and GetVDM_AMS picks which message of a VDM
 * sequence to check. VDMHeaderFieldsCheck runs the per-field validators, which record failing
 * message indices in the error elements. UpdateCommonTestDesc turns those indices into the
 * assertion result, and AddTesttoMain attaches the results. A separate small class accumulates the
 * names of null values.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Each public override wraps its body in a try/catch that only logs, so an exception part way
    /// through leaves whatever results were already recorded and carries on silently.
    /// </summary>
    public class Common_Check_PD_9_Structured_VDM : CommonCheck
    {
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Created once in the constructor, while InitTestRes appends the seven elements, so every
        /// extra InitTestRes call adds another seven to this list.
        /// </summary>
        List<PD_Error_Element> ErrLst = null;
        /// <summary>
        /// Receives vendor ID failures for command types 1 and 2. Validate also puts index 0 and a
        /// text here when a mode has no sequence range or meets a null sequence.
        /// </summary>
        private PD_Error_Element Err_1A = null;
        /// <summary>
        /// Receives messages whose command type is above 15 while the vendor ID field equals
        /// 0xFF00.
        /// </summary>
        private PD_Error_Element Err_1B = null;
        /// <summary>
        /// Receives VDM version mismatches, and header Specification Revision mismatches when the
        /// test runs below Rev_3_0.
        /// </summary>
        private PD_Error_Element Err_2_3 = null;
        /// <summary>
        /// Receives bits 12..11 failures from Validate_VDM_Header_Command_Ver_B12_11, although
        /// InitTestRes labels it "Reserved".
        /// </summary>
        private PD_Error_Element Err_4A = null;
        /// <summary>
        /// Receives object position values that fall outside the range chosen for the command, and
        /// object positions that fail to decode.
        /// </summary>
        private PD_Error_Element Err_5 = null;
        /// <summary>
        /// Receives messages whose bit 5 is non-zero.
        /// </summary>
        private PD_Error_Element Err_6 = null;
        /// <summary>
        /// Receives command values outside 1..6 and 16..31.
        /// </summary>
        private PD_Error_Element Err_7 = null;

        /// <summary>
        /// Collects text notes for undecodable fields and incomplete sequences during validation;
        /// UpdateCommonTestDesc sets its final result.
        /// </summary>
        private PDTestResult Assertion_1 = null;

        public Common_Check_PD_9_Structured_VDM(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {

            ErrLst = new List<PD_Error_Element>();
        }
        /// <summary>
        /// Reset to false for each PD mode. A sequence not sent by the tester on SOP1_Port_A at the
        /// start index sets it to true, and so does CableMessagingEnterModeTransaction; any other
        /// non-VDM sequence sets it to false. It is then handed to the header check.
        /// </summary>
        private bool isVDMSop1FirstPkt = false;


        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                PD_Spec_Revision rev = PD_Spec_Revision.NOVAL;
                // PDM is the position in this enumerated list, and the range helpers take that
                // position rather than the dictionary key.
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                // Only the port A sequence list and message list are read.
                List<AtomicMessageSequence> seqList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int stAMSInd = -1;
                int spAMSInd = -1;

                for (int PDM = 0; PDM < lstPDModes.Count; PDM++)
                {
                    // Both indices are reset before the lookup, so a lookup that finds nothing
                    // leaves -1 and takes the missing-sequence branch.
                    stAMSInd = spAMSInd = -1;
                    rev = lstPDModes[PDM].Value.rev;
                    bool isNeglectAssertption = false;
                    // For a hub device under test the flag is passed to the sequence range lookup
                    // as true; for other device types it is false.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Hub)
                    {
                        isNeglectAssertption = true;
                    }
                    m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(PDM, out stAMSInd, out spAMSInd, seqList, isNeglectAssertption);
                    int stAssertionPktInd, spAssertionPktInd;
                    // The start of this packet range is later used as the lower bound when
                    // GetVDM_AMS searches for a Soft_Reset.
                    m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(PDM, out stAssertionPktInd, out spAssertionPktInd,msgList);
                    isVDMSop1FirstPkt = false;

                    bool isFound = false;
                    // Sequences are walked only when this search finds a Vendor_Defined InitResp
                    // message of the given secondary type. The arguments do not depend on PDM, so
                    // each mode gets the same answer.
                    m_ObjValHelper.IsSpecificMsgFound(ref isFound,MsgType.Vendor_Defined, false, VDM_CMD.NA, VDM_CMD_Type.InitResp, MsgTypeSec.SOP3_dfp_Transmitter_USB32);                    
                    if (isFound)
                    {
                        // The range is inclusive at both ends, so start 3 and stop 5 visit
                        // sequences 3, 4 and 5.
                        if (stAMSInd >= 0 && spAMSInd >= 0)
                        {
                            for (int stAMS = stAMSInd; stAMS <= spAMSInd; stAMS++)
                            {
                                AtomicMessageSequence amsCurrent = seqList[stAMS];
                                if (null != amsCurrent)
                                {
                                    // The parent is checked before its children, and all of them
                                    // share isVDMSop1FirstPkt in that order.
                                    GetVDM_AMS(msgList, rev, amsCurrent, stAssertionPktInd, spAssertionPktInd, stAMSInd, spAMSInd);
                                    for (int ams = 0; ams < amsCurrent.ChildAMSLst.Count; ams++)
                                    {
                                        GetVDM_AMS(msgList, rev, amsCurrent.ChildAMSLst[ams], stAssertionPktInd, spAssertionPktInd, stAMSInd, spAMSInd);
                                    }
                                }
                                else
                                {
                                    // Index 0 makes the error element's index list non-empty,
                                    // which is what makes UpdateCommonTestDesc fail the assertion.
                                    Err_1A.AddMessageInd(0);
                                    Err_1A.AddErrorDescription("AMS sequence is missing");
                                }
                            }

                        }
                        else
                        {
                            Err_1A.AddMessageInd(0);
                            Err_1A.AddErrorDescription("Message sequence is missing");

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The try covers every mode, so an exception also skips all the modes that follow.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Only stInd, the start of the assertion packet range, and stAmsInd feed the logic.
        /// stAmsInd is a copy, so changing it affects only this call.
        /// </summary>
        private void GetVDM_AMS(List<PDMessage> msgList,PD_Spec_Revision rev, AtomicMessageSequence amsCurrent, int stInd, int spInd, int stAmsInd, int spAmsInd)
        {
            try
            {
                // This matches when the name is one of the six VDMSent/AllVdmsSent names or is
                // VDMTransaction. For example, VDMSentAck enters here,
                // CableMessagingEnterModeTransaction goes to the second branch, and any other name
                // goes to the last branch.
                if ( !(amsCurrent.m_AMSName != AMSName.AllVdmsSent 
                    && amsCurrent.m_AMSName != AMSName.VDMSentUnAck
                    && amsCurrent.m_AMSName != AMSName.VDMSentNak 
                    && amsCurrent.m_AMSName != AMSName.VDMSentAck 
                    && amsCurrent.m_AMSName != AMSName.VDMSentBsy 
                    && amsCurrent.m_AMSName != AMSName.VDMSentNoRsp )
                    || amsCurrent.m_AMSName == AMSName.VDMTransaction)
                {
                    // Sets the inherited flag for every VDM sequence reached, whether or not a
                    // check later fails.
                    UpdateTestRes = true;
                    // The first expected element holds the obtained index of the initiating
                    // message.
                    int iVDMInit = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    PDMessage pktInit = msgList.Find(x => x.msgType == MsgType.Soft_Reset && (x.ActualGlobalIndex <= iVDMInit && x.ActualGlobalIndex >= stInd));
                    stAmsInd = pktInit != null ? amsCurrent.AmsIndex : stAmsInd;
                    // An obtained index of 0 or less means the initiator was not found. The result
                    // is Fail when the tester did not initiate, and Incomplete when it did or when
                    // BIsTesterInit is null.
                    if (iVDMInit <= 0)
                    {
                        if (amsCurrent.BIsTesterInit == false)
                        {
                            Assertion_1.UpdateTestResult(TestResult.Fail);
                            Assertion_1.UpdateTestDesc(String.Format("AMS {0} is incomplete #{1}", amsCurrent.m_AMSName.DeclaredName(), amsCurrent.AmsIndex), -1, false);
                        }
                        else
                        {
                            Assertion_1.UpdateTestResult(TestResult.Incomplete);
                            Assertion_1.UpdateTestDesc(String.Format("AMS {0} is incomplete #{1}", amsCurrent.m_AMSName.DeclaredName(), amsCurrent.AmsIndex), -1, false);
                        }

                    }
                    else
                    {
                        // BIsTesterInit can be null, so it is tested for null before it is
                        // compared with false.
                        if (amsCurrent.BIsTesterInit != null && amsCurrent.BIsTesterInit == false && amsCurrent.SopType == SOP_TYPE.SOP1_Port_A)
                        {
                            if (amsCurrent.AmsIndex == stAmsInd)
                                isVDMSop1FirstPkt = true;
                        }
                        // The obtained index is used directly as a position in msgList; an
                        // out-of-range value throws and is only logged by the catch.
                        PDMessage pktInit_msg = msgList[iVDMInit];
                        // When the tester sent the request, the response from the device is what
                        // gets checked.
                        if (pktInit_msg.IsTesterMsg)
                        {

                            int iVDMResp = 0;
                            if (amsCurrent.ExpAMS.AmsElement.Count > 1)
                            {
                                iVDMResp = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            }
                            else
                            {
                                // A sequence with only one expected element ends here with no
                                // check and no result.
                                return;
                            }
                            if (iVDMResp <= 0)
                            {
                                // The expected response was not obtained, so the sequence is
                                // failed as incomplete.
                                Assertion_1.UpdateTestResult(TestResult.Fail);
                                Assertion_1.UpdateTestDesc(String.Format("AMS {0} is incomplete #{1}", amsCurrent.m_AMSName.DeclaredName(), amsCurrent.AmsIndex), -1, false);
                            }
                            else
                            {
                                PDMessage msgResp = msgList[iVDMResp];
                                // The initiator goes along with the response so the vendor ID
                                // check can look up the ignore list by the initiator's index.
                                VDMHeaderFieldsCheck(rev, msgResp, pktInit_msg, isVDMSop1FirstPkt);
                            }
                        }
                        else
                        {
                            // A request from the device is checked on its own, so it is passed as
                            // both arguments.
                            VDMHeaderFieldsCheck(rev, pktInit_msg, pktInit_msg, isVDMSop1FirstPkt);
                        }
                    }
                }
                else if (amsCurrent.m_AMSName == AMSName.CableMessagingEnterModeTransaction)
                {
                    isVDMSop1FirstPkt = true;
                }
                else
                {
                    isVDMSop1FirstPkt = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validators run in a fixed order. The command element returned by the first is reused by
        /// the command check, and the version element is passed on to the command version check.
        /// </summary>
        private void VDMHeaderFieldsCheck(PD_Spec_Revision testExeRev, PDMessage vdmMessage_Init_or_Resp, PDMessage vdmMessageInit, bool isVDMSOP1FirstPkt = false)
        {
            try
            {
                // Only requests and ACK, NAK and BUSY responses are checked; any other message or
                // command type returns without a result.
                if (vdmMessage_Init_or_Resp.msgType == MsgType.Vendor_Defined 
                    && (vdmMessage_Init_or_Resp.vdmCmdType == VDM_CMD_Type.InitReqd 
                    || vdmMessage_Init_or_Resp.vdmCmdType == VDM_CMD_Type.RespAck 
                    || vdmMessage_Init_or_Resp.vdmCmdType == VDM_CMD_Type.RespNak
                    || vdmMessage_Init_or_Resp.vdmCmdType == VDM_CMD_Type.RespBsy))
                {
                    // The first data object holds the VDM header that every validator reads.
                    if (vdmMessage_Init_or_Resp.PdoList.Count > 0)
                    {
                        PDOData pdoData = vdmMessage_Init_or_Resp.PdoList[0];
                        PDOElement eleVdmCmd = Validate_VDM_Header_Command_B31_16(vdmMessage_Init_or_Resp,vdmMessageInit);
                        PDOElement eleVdmVersion = Validate_VDM_Header_VDM_Ver_B14_13(testExeRev,vdmMessage_Init_or_Resp, isVDMSOP1FirstPkt);                        
                        // This validator has no try/catch of its own, so an exception in it
                        // reaches the catch below and skips the object position, bit 5 and command
                        // checks.
                        Validate_VDM_Header_Command_Ver_B12_11(testExeRev,vdmMessage_Init_or_Resp,eleVdmVersion);
                        Validate_VDM_Header_Object_Position_B10_8(vdmMessage_Init_or_Resp);
                        Validate_VDM_Header_Reserved_B5(vdmMessage_Init_or_Resp);
                        Validate_VDM_Header_Command_B4_0(vdmMessage_Init_or_Resp,eleVdmCmd);
                    }
                    else
                    {
                        // An empty object list counts as Incomplete for a tester message and as
                        // Fail for a message from the device.
                        if (vdmMessage_Init_or_Resp.IsTesterMsg == true)
                            Assertion_1.UpdateTestResult(TestResult.Incomplete);
                        else
                            Assertion_1.UpdateTestResult(TestResult.Fail);
                        Assertion_1.UpdateTestDesc(String.Format("PDO's is not decoded properly {0} #{1}", vdmMessage_Init_or_Resp.msgType.DeclaredName(), vdmMessage_Init_or_Resp.ActualGlobalIndex), -1, false);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // The result is Fail if any error element holds at least one message index, and NA
                // if none does. The Fail, Incomplete and notes set during Validate are passed to
                // this same object before the mapping below.
                PD_Error_Element errVal = ErrLst.Find(x => x.MsgInd.Count > 0);
                if (errVal == null)
                {
                    Assertion_1.UpdateTestResult(TestResult.NA);
                }
                else
                {
                    Assertion_1.UpdateTestResult(TestResult.Fail);
                }
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrLst);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void InitTestRes()
        {
            try
            {
                // These result objects are recreated on every call, but the error elements are
                // appended to the list that the constructor created.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_9_Structured_VDM);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD_9_Structured_VDM.DeclaredName(), "");
                Assertion_1 = new PDTestResult("Structured VDM header field check", "");
                Assertion_1.TestAssertionDesc = "COMMON.CHECK.PD.9#1";

                // The list order set below is fixed: Err_1A, Err_1B, Err_2_3, Err_4A, Err_5,
                // Err_6, Err_7.
                Err_1A = new PD_Error_Element("SVID");
                Err_1A.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_0);
                Err_1B = new PD_Error_Element("SVID Specific");
                Err_1B.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_0A);
                Err_2_3 = new PD_Error_Element("VDM version");
                Err_2_3.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_1);
                Err_4A = new PD_Error_Element("Reserved");
                Err_4A.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_2);
                Err_5 = new PD_Error_Element("Object position");
                Err_5.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_3A);
                Err_6 = new PD_Error_Element("Reserved");
                Err_6.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_3B);
                Err_7 = new PD_Error_Element("Command");
                Err_7.UpdateDescriptionID(CommonCheck_PD_Error.COMMON_CHECK_PD_7_ERROR_DESC_4A);

                ErrLst.Add(Err_1A);
                ErrLst.Add(Err_1B);
                ErrLst.Add(Err_2_3);
                ErrLst.Add(Err_4A);
                ErrLst.Add(Err_5);
                ErrLst.Add(Err_6);
                ErrLst.Add(Err_7);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void AddTesttoMain()
        {
            try
            {
                // Pushes the whole error list and the single assertion into the results for
                // reporting; it needs InitTestRes to have run first.
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);
                ValidationResult.AddTest(Assertion_1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //B31-16 - Standard or Vendor ID
        private PDOElement Validate_VDM_Header_Command_B31_16(PDMessage vdmMsg_Init_or_Resp,PDMessage vdmMsg_Init)
        {
            // Returns the command type element even when the vendor ID check cannot run, so the
            // command check can still use it or report a decode failure. The method returns null
            // only when an exception is caught.
            PDOElement eleToBeReturned = null;
            try
            {
                PDOElement eleVdmCmd = vdmMsg_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.VDM_Command_Type, "");
                PDOElement eleVendorID = vdmMsg_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.VDM_Vendor_ID, "");
                eleToBeReturned = eleVdmCmd;
                if (eleVdmCmd.PdoType != PDOEnum.DecodeFail)
                {
                    if (eleVendorID.PdoType != PDOEnum.DecodeFail)
                    {
                        // Command types 1 and 2 must carry vendor ID 0xFF00, while types above 15
                        // must not. Types 3 to 15 are not checked here.
                        switch (eleVdmCmd.DecValue)
                        {
                            case 1:
                            case 2:
                                {
                                    if (eleVendorID.DecValue != 0xFF00)
                                    {
                                        if(vdmMsg_Init!=null)
                                        {
                                            // The ignore list is looked up by the initiator's
                                            // index, so a listed request also exempts the response
                                            // checked against it. A skip is logged instead of
                                            // recorded as an error.
                                            ComValIgnMod elemtPkt = m_ObjValHelper.IgnoreList.GetMatchingElement(vdmMsg_Init.ActualGlobalIndex, false, CommonValTypeEn.Common_Check_PD_9_Structured_VDM, false, PDOEnum.DecodeFail, false, AMSName.NA, MsgType.All, MsgType.All);
                                            if(elemtPkt==null)
                                                Err_1A.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                            else
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, string.Format("Skipped #{0} {1} message", UsbPDHelper.PacketDesc, vdmMsg_Init.ActualGlobalIndex), DebLogIdentifier.PD_Report);
                                        }
                                        else
                                            Err_1A.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                    }
                                    break;
                                }
                            default:
                                {
                                    // For example, a command type of 16 with vendor ID 0xFF00 is
                                    // recorded in Err_1B, while 16 with any other vendor ID
                                    // passes.
                                    if (eleVdmCmd.DecValue > 15)
                                    {
                                        if (eleVendorID.DecValue == 0xFF00)
                                        {
                                            Err_1B.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                        }
                                    }
                                    break;
                                }

                        }

                    }
                    else
                    {
                        // A decode failure only adds text to the assertion; it adds no message
                        // index.
                        Assertion_1.UpdateTestDesc(string.Format("Vendor ID(B31...16) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMsg_Init_or_Resp.ActualGlobalIndex), -1, false);
                    }
                }
                else
                {
                    Assertion_1.UpdateTestDesc(string.Format("Command(B4...0) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMsg_Init_or_Resp.ActualGlobalIndex), -1, false);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eleToBeReturned;
        }

        //B14-13 - VDM version
        private PDOElement Validate_VDM_Header_VDM_Ver_B14_13(PD_Spec_Revision testExecutionRev, PDMessage vdmMsg_Init_or_Resp, bool isVDMSOP1FirstPkt = false)
        {
            PDOElement eleVdmVersionToBeReturned = null;
            try
            {
                PDOElement eleVdmVersion = vdmMsg_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.VDM_Structured_Version, "");
                // The revision compared here comes from the message's own header, not from the PD
                // mode under test.
                PDOElement eleSpecRevision = UsbPDHelper.GetHeaderDetails(vdmMsg_Init_or_Resp.Header, vdmMsg_Init_or_Resp.sopType, vdmMsg_Init_or_Resp.msgType).GetPDOElement(PDOEnum.Specification_Revision, "");
                eleVdmVersionToBeReturned = eleVdmVersion;
                if (eleVdmVersion.PdoType != PDOEnum.DecodeFail)
                {
                    if (eleSpecRevision.PdoType != PDOEnum.DecodeFail)
                    {
                        PD_Spec_Revision rev = (PD_Spec_Revision)((int)eleSpecRevision.DecValue);
                        // On SOP1_Port_A only the header revision counts: Rev_3_0 expects version
                        // 1 and any other revision expects 0, whatever revision the test runs.
                        if(vdmMsg_Init_or_Resp.sopType== SOP_TYPE.SOP1_Port_A)
                        {
                            switch(rev)
                            {
                                case PD_Spec_Revision.Rev_3_0:
                                    {
                                        if(eleVdmVersion.DecValue!=1)
                                        {
                                            Err_2_3.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                            Err_2_3.AddErrorDescription(String.Format("VDM Version Obt:{0} and Exp:{1}", eleVdmVersion.DecValue,1));
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        if (eleVdmVersion.DecValue != 0)
                                        {
                                            Err_2_3.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                            Err_2_3.AddErrorDescription(String.Format("VDM Version Obt:{0} and Exp:{1}", eleVdmVersion.DecValue, 0));
                                        }
                                        break;
                                    }
                            }

                        }
                        else
                        {
                            // On other SOP types the test revision decides. Under Rev_3_0 the
                            // header revision picks the expected version, 1 or 0.
                            switch (testExecutionRev)
                            {
                                case PD_Spec_Revision.Rev_3_0:
                                    {
                                        if(rev!= PD_Spec_Revision.Rev_3_0)
                                        {
                                            if (eleVdmVersion.DecValue != 0)
                                            {
                                                Err_2_3.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                                Err_2_3.AddErrorDescription(String.Format("VDM Version Obt:{0} and Exp:{1}", eleVdmVersion.DecValue, 0));
                                            }
                                        }
                                        else
                                        {
                                            if (eleVdmVersion.DecValue != 1)
                                            {
                                                Err_2_3.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                                Err_2_3.AddErrorDescription(String.Format("VDM Version Obt:{0} and Exp:{1}", eleVdmVersion.DecValue, 1));
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        // Below Rev_3_0, a Rev_3_0 header is itself the error. For
                                        // example, a test at Rev_2_0 with a Rev_3_0 header records
                                        // the expected revision as Rev_2_0, and the version field
                                        // is not checked.
                                        if (rev == PD_Spec_Revision.Rev_3_0)
                                        {
                                            Err_2_3.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                            Err_2_3.AddErrorDescription(String.Format("Specification Revision Obt:{0} and Exp:{1}", rev.DeclaredName(), PD_Spec_Revision.Rev_2_0.DeclaredName()));
                                        }
                                        else                                        
                                        {
                                            if (eleVdmVersion.DecValue != 0)
                                            {
                                                Err_2_3.AddMessageInd(vdmMsg_Init_or_Resp.ActualGlobalIndex);
                                                Err_2_3.AddErrorDescription(String.Format("VDM Version Obt:{0} and Exp:{1}", eleVdmVersion.DecValue, 0));
                                            }
                                        }

                                        break;
                                    }
                            }
                        }

                    }
                    else
                    {
                        Assertion_1.UpdateTestDesc(string.Format("Specification Revision(B7...6) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMsg_Init_or_Resp.ActualGlobalIndex), -1, false);
                    }
                }
                else
                {
                    Assertion_1.UpdateTestDesc(string.Format("VDM_Version(B14...13) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMsg_Init_or_Resp.ActualGlobalIndex), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eleVdmVersionToBeReturned;
        }

        //B12-11 - Command Version
        private void Validate_VDM_Header_Command_Ver_B12_11(PD_Spec_Revision testExeRev, PDMessage vdmMessage_Init_or_Resp,PDOElement eleVdmVersion)
        {
            PDOElement ele_b12_11 = null;
            // The header revision decides the check. Rev_3_0 expects element "12" to read 1,
            // unless the message is on the ignore list; any other revision expects the reserved
            // element "12" to read 0.
            PDOElement eleSpecRevision = UsbPDHelper.GetHeaderDetails(vdmMessage_Init_or_Resp.Header, vdmMessage_Init_or_Resp.sopType, vdmMessage_Init_or_Resp.msgType).GetPDOElement(PDOEnum.Specification_Revision, "");
            if (eleSpecRevision.PdoType != PDOEnum.DecodeFail)
            {
                // The ignore-list lookup is made for every message, but its result only matters in
                // the Rev_3_0 branch.
                ComValIgnMod elemt = m_ObjValHelper.IgnoreList.GetMatchingElement(vdmMessage_Init_or_Resp.ActualGlobalIndex, false, CommonValTypeEn.Common_Check_PD_9_Structured_VDM, false, PDOEnum.DecodeFail, false, AMSName.NA, MsgType.All, MsgType.All);
                PD_Spec_Revision rev = (PD_Spec_Revision)((int)eleSpecRevision.DecValue);
                if (rev == PD_Spec_Revision.Rev_3_0)
                {
                    if(elemt==null)
                    {
                        ele_b12_11 = vdmMessage_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.BIST, "12");
                        if (ele_b12_11.ParamValue != 1)
                        {
                            Err_4A.AddMessageInd(vdmMessage_Init_or_Resp.ActualGlobalIndex);
                            Err_4A.AddErrorDescription(string.Format("{0} [b{1}] Obt:{2} and Exp: {3}", ele_b12_11.PdoType.DeclaredName(), ele_b12_11.BitIndexRange, ele_b12_11.ParamValue, 1));
                        }
                    }
                }
                else
                {
                    // The ignore list is not consulted here, so a listed message below Rev_3_0 is
                    // still checked.
                    ele_b12_11 = vdmMessage_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.BIST_Reserved_bits, "12");
                    if (ele_b12_11.ParamValue != 0)
                    {
                        Err_4A.AddMessageInd(vdmMessage_Init_or_Resp.ActualGlobalIndex);
                        Err_4A.AddErrorDescription(string.Format("{0} [b{1}] Obt:{2} and Exp: {3}", ele_b12_11.PdoType.DeclaredName(), ele_b12_11.BitIndexRange, ele_b12_11.ParamValue, 0));
                    }
                }
            }
            else
            {
                Assertion_1.UpdateTestDesc(string.Format("Specification Revision(B7...6) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMessage_Init_or_Resp.ActualGlobalIndex), -1, false);
            }
        }

        //B4-0 Command		
        private void Validate_VDM_Header_Command_B4_0(PDMessage vdmMessage_Init_or_Resp,PDOElement eleVDMCommand)
        {
            // The element is the command type element returned by
            // Validate_VDM_Header_Command_B31_16, so that method must run first.
            if (eleVDMCommand.PdoType != PDOEnum.DecodeFail)
            {
                // Values 1..6 and 16..31 pass. For example, 0 fails the inner condition, 7 fails
                // because it is neither ≤6 nor ≥16, 16 passes, and 32 fails the >31 test.
                if (!((eleVDMCommand.ParamValue <= 6 || eleVDMCommand.ParamValue >= 16) && eleVDMCommand.ParamValue != 0) || eleVDMCommand.ParamValue > 31)
                {
                    Err_7.AddMessageInd(vdmMessage_Init_or_Resp.ActualGlobalIndex);
                }
            }
            else
            {
                Assertion_1.UpdateTestDesc(string.Format("Command(B4...0) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMessage_Init_or_Resp.ActualGlobalIndex), -1, false);
            }

        }

        //B5 - Reserved
        private void Validate_VDM_Header_Reserved_B5(PDMessage vdmMessage_Init_or_Resp)
        {
            // A decode failure only adds text to the assertion, while a decoded non-zero value
            // records the message in Err_6.
            PDOElement ele_b5 = vdmMessage_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.BIST_Reserved_bits, "5");
            if (ele_b5.PdoType != PDOEnum.DecodeFail)
            {
                if (ele_b5.ParamValue != 0)
                {
                    Err_6.AddMessageInd(vdmMessage_Init_or_Resp.ActualGlobalIndex);
                }
            }
            else
            {
                Assertion_1.UpdateTestDesc(string.Format("Reserved(B5) field unable to decode.{0}{1})", UsbPDHelper.PacketDesc, vdmMessage_Init_or_Resp.ActualGlobalIndex), -1, false);
            }
        }
         
        //B10-8 - Object Position
        private void Validate_VDM_Header_Object_Position_B10_8(PDMessage vdmMessage_Init_or_Resp)
        {
            // The default range is 1 to 7. EnterMode and Attention narrow it to 1 to 6, and the
            // three Discover commands require exactly 0.
            int min_30_ObjPos = 1, max_30_ObjPos = 7; ;
            if (vdmMessage_Init_or_Resp.vdmCmd == VDM_CMD.EnterMode || vdmMessage_Init_or_Resp.vdmCmd == VDM_CMD.Attention)
            {
                max_30_ObjPos = 6;
            }
            else
            {
                if (vdmMessage_Init_or_Resp.vdmCmd == VDM_CMD.DiscoverIdentity || vdmMessage_Init_or_Resp.vdmCmd == VDM_CMD.DiscoverSVIDs || vdmMessage_Init_or_Resp.vdmCmd == VDM_CMD.DiscoverModes)
                {
                    max_30_ObjPos = 0;
                    min_30_ObjPos = 0;
                }
            }

            PDOElement eleObjPos = vdmMessage_Init_or_Resp.PdoList[0].GetPDOElement(PDOEnum.VDM_HeaderO, "");
            // A decode failure is recorded in the same way as an out-of-range value. For example,
            // DiscoverSVIDs with position 1 is reported as "Exp:0 to 0".
            if (eleObjPos.PdoType == PDOEnum.DecodeFail || eleObjPos.ParamValue < (uint)min_30_ObjPos || eleObjPos.ParamValue > (uint)max_30_ObjPos)
            {
                Err_5.AddMessageInd(vdmMessage_Init_or_Resp.ActualGlobalIndex);
                Err_5.AddErrorDescription(String.Format("Object Position Obt:{0} and Exp:{1} to {2}", eleObjPos.ParamValue, min_30_ObjPos ,max_30_ObjPos));
            }
        }
    }

    public class Vif_Null_Checker
    {
        /// <summary>
        /// Accumulates across calls on the same instance and is never cleared by this class.
        /// </summary>
        public string nullVifElements = "";
        public Vif_Null_Checker()
        {
        }
        /// <summary>
        /// Each call builds a one-entry dictionary from its two arguments, so the loop runs once
        /// per call.
        /// </summary>
        public string CheckVifElementIsNull(USB_PD_Module_C2_Enums enumVal,object ob)
        {
            Dictionary<USB_PD_Module_C2_Enums, object> dictToBeAdded = new Dictionary<USB_PD_Module_C2_Enums, object>();
            dictToBeAdded.Add(enumVal, ob);

            foreach (var itemVif in dictToBeAdded.ToList())
            {
                if (itemVif.Value == null)
                {
                    // For example, calls made with null, then a non-null value, then null for keys
                    // A, B and C return "A\n", "A\n" and then "A\nC\n", using each key's declared
                    // name.
                    nullVifElements += String.Format("{0}\n", itemVif.Key.DeclaredName());
                }
            }
            return nullVifElements;
        }
    }
}
