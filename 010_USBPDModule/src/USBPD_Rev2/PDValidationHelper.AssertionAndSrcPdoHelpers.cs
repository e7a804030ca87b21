/*
 * Helpers for USB Power Delivery validation that work on the captured message stream of port A and
 * on VIF data. Tolerance helpers build min/max voltage and current windows from a Request's
 * payload or from the PDO under test. Search helpers scan the captured message list, the assertion
 * list or a chunk list for a message that matches type, role, SOP, FSM state and occurrence rules.
 * A separate path reads the DUT's sink PDOs from the VIF, turns each into a tester source profile,
 * and packs them into a Source_Capabilities byte buffer with four leading header bytes. Most
 * methods catch every exception, write it to the debug logger and return a default such as null,
 * false or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Picks the voltage window for checking the supply after a Request. The branch depends on
        /// the supply type of the PDO under test, not on the Request.
        /// </summary>
        private static void MinMaxVoltageLevels(PDMessage Request, out double minVol, out double maxVol, PsTestSelection currentReqPDO)
        {
            // Both outputs are set before the try so that they are definitely assigned on the
            // exception path, where the caller sees a 0..0 window.
            minVol = 0;
            maxVol = 0;

            try
            {
                if (currentReqPDO.supplytype == PowerSupplyType.SPR_AVS)
                {
                    PDOElement pdoele = null;
                    double Voltage = 0;

                    // Starts from the output-voltage field of the Request payload. If that field
                    // is absent, Voltage stays 0 and the window collapses to 0..0.
                    UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.USBPD_MESG_SOURCE_OUTPUT_VOLTAGE_FIELD, out pdoele);

                    if (pdoele != null)
                        Voltage = pdoele.DecValue;

                    // When the element found is tagged as the sink AVS fixed-PDO LSB field, the
                    // max-voltage field of the payload replaces it as the nominal value.
                    if (pdoele != null && pdoele.PdoType == PDOEnum.USBPD_MESG_SINK_AVS_FIXEDPDO_LSB_FIELD)
                    {
                        UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.USBPD_MESG_SINK_AVS_MAX_VOLTAGE_FIELD, out pdoele);
                        if (pdoele != null)
                            Voltage = pdoele.DecValue;
                    }

                    // Applies ±10% around the nominal value, so 9 V gives 8.1 V to 9.9 V.
                    minVol = Voltage - (Voltage * 0.1);
                    maxVol = Voltage + (Voltage * 0.1);
                }
                else if (currentReqPDO.supplytype == PowerSupplyType.PPS || currentReqPDO.supplytype == PowerSupplyType.Augmented)
                {
                    PDOElement ele = null;
                    // PPS and Augmented requests carry their own range. Min and max come straight
                    // from the payload fields, and a missing field leaves that bound at 0.
                    UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.USBPD_MESG_SINK_AVS_MIN_VOLTAGE_FIELD, out ele);

                    if (ele != null)
                        minVol = ele.DecValue;

                    PDOElement ele1 = null;
                    UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.USBPD_MESG_SINK_AVS_MAX_VOLTAGE_FIELD, out ele1);

                    if (ele1 != null)
                        maxVol = ele1.DecValue;

                }
                else
                {
                    // Every other supply type uses the nominal voltage of the selected test PDO
                    // ±10%, so 5 V gives 4.5 V to 5.5 V.
                    minVol = currentReqPDO.Voltage * 0.9;
                    maxVol = currentReqPDO.Voltage * 1.1;

                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Builds a ±20% current window from the operating-current field of the Request, whatever
        /// the supply type.
        /// </summary>
        private static void MinMaxCurrentLevels(PDMessage Request, out double minCur, out double maxCur, PsTestSelection currentReqPDO)
        {
            minCur = 0;
            maxCur = 0;

            try
            {
                PDOElement pdele = null;
                double Current = 0;
                UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.USBPD_MESG_SOURCE_OPERATING_CURRENT_FIELD, out pdele);

                if (pdele != null)
                    Current = pdele.DecValue;

                // For example, 3 A gives 2.4 A to 3.6 A.
                minCur = Current - (Current * 0.2);
                maxCur = Current + (Current * 0.2);

                // A zero or missing operating current would give a 0..0 window, so a band of ±0.05
                // around zero is used instead.
                if (Current == 0)
                {
                    minCur = -0.05;
                    maxCur = 0.05;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Replaces SrcCapMsg with the captured message that the last chunk points to, so a chunked
        /// message is checked on its final chunk. With an empty chunk list or a null last entry,
        /// the caller's message is left unchanged.
        /// </summary>
        public void ConsiderTheLastChunkMessage(List<ChunkDetails> lsChunkDetails, ref PDMessage SrcCapMsg)
        {
            try
            {
                int ActGlobalInd = 0;
                if (lsChunkDetails.Count > 0)
                {
                    //Here I am taking the Chunk Details which belongs to the source capabilities message object; last chunk of the source cap message should be verified
                    ChunkDetails chkLast = lsChunkDetails.Last();
                    if (chkLast != null)
                    {
                        // ObtPDMsgIndex is used as a position in port A's message list. An index
                        // outside that list throws and is only logged, which again leaves
                        // SrcCapMsg as it was.
                        ActGlobalInd = chkLast.ObtPDMsgIndex;
                        SrcCapMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ActGlobalInd];
                    }

                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Firmware test ids of the EPR source tests (SRC 3.1 is 11, SRC 3.4 is 14 ...).
        /// </summary>
        public static class SrcEPRTestCases
        {
            public const int SRC_3_5 = 15;
        }

        /// <summary>
        /// Sets the test identifier (if new model is selected)
        /// </summary>
        public int SetTestId(int testId, ComplianceTestEnum en)
        {
            // With the new API flag on, the id is the enum's integer value shifted down by a fixed
            // offset and testId is ignored. Otherwise testId is returned unchanged.
            try
            {
                //Start 87 + 389s respectively C+ ones
                if (ModuleHelper.NewAPIChanges == true)
                    return ((int)en - 476);

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return testId;
        }

        /// <summary>
        /// Two-phase search. First an optional anchor message (testerInitMsg) is located; then the
        /// first acceptable getMsgType match at or after that anchor is returned with MsgInd set to
        /// its list position, or null if none qualifies.
        /// </summary>
        public PDMessage GetPDMessage(List<PDMessage> msgList, ValidateMsgSeq getMsgType, SOP_TYPE sopTyp = SOP_TYPE.SOP, ValidateMsgSeq testerInitMsg = null, int startIndex = 0)
        {
            PDMessage pdmessage = null;

            try
            {
                int count = 0;
                int counttes = 0;
                bool found = false;
                int foundInd = 0;


                // Phase one. Without testerInitMsg the anchor is simply startIndex. With it, a
                // match counts only at the last message of a run of equal types, and iOccurnInd
                // such runs are passed over first.
                for (int j = startIndex; j < msgList.Count; j++)
                {
                    if (testerInitMsg != null)
                    {
                        if (msgList[j].msgType == testerInitMsg.MsgTyp && msgList[j].IsTesterMsg == testerInitMsg.IstesterMsg && msgList[j].sopType == testerInitMsg.soptype)
                        {
                            #region Scenario 1: 1,1,2,1,1
                            // Example with iOccurnInd 1 and types 1,1,2,1,1: j=0 is skipped
                            // because j=1 has the same type; j=1 ends the first run and raises
                            // counttes to 1; j=3 is skipped; j=4 becomes the anchor.
                            if ((j + 1 < msgList.Count) && (msgList[j + 1].msgType == testerInitMsg.MsgTyp))
                            {
                                continue;
                            }

                            #endregion

                            #region Scenario 2: 1,1,1,2,2,1,1
                            else if (counttes < testerInitMsg.iOccurnInd)
                            {
                                counttes++;
                            }

                            else
                            {
                                found = true;
                                foundInd = j;
                                break;
                            }
                            #endregion


                        }
                    }
                    else
                    {
                        found = true;
                        foundInd = startIndex;
                        break;
                    }

                }



                // Phase two starts at the anchor itself. If phase one found no anchor, found stays
                // false, nothing can match and null is returned.
                for (int i = foundInd; i < msgList.Count; i++)
                {
                    if (found && msgList[i].msgType == getMsgType.MsgTyp && msgList[i].IsTesterMsg == getMsgType.IstesterMsg && msgList[i].sopType == getMsgType.soptype)
                    {
                        int nextInd = i + 1;
                        // A match is passed over when the next message has the same type or when
                        // the next message is not in the Hard category. Only a match followed by a
                        // Hard message, or the last message of the list, is accepted.
                        if (nextInd < msgList.Count && ((msgList[nextInd].msgType == getMsgType.MsgTyp && msgList[i].IsTesterMsg == getMsgType.IstesterMsg) || msgList[nextInd].m_MsgCategory != MsgCatagory.Hard))
                        {
                            continue;
                        }

                        // Occurrence counting applies only without an anchor, where the first
                        // iOccurnInd accepted matches are skipped. With an anchor, the first
                        // accepted match is returned.
                        if (testerInitMsg == null)
                        {

                            if (count < getMsgType.iOccurnInd)
                            {
                                count++;
                                continue;
                            }
                        }
                        {
                            pdmessage = msgList[i];
                            // MsgInd is the position in the msgList passed in, not necessarily a
                            // global index.
                            pdmessage.MsgInd = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                pdmessage = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }
            return pdmessage;
        }

        /// <summary>
        /// Reports whether any message from startIndex to endIndex, both inclusive, has the
        /// secondary type chosen by the firmware configuration. That is GetFWVersion or
        /// GetFWMetadata when PDMFWImpleConfig is on, and the generic test package version query
        /// otherwise.
        /// </summary>
        public bool CheckPrevIndexIsGrpCmdPacket(List<PDMessage> pdMsgCollec, int startIndex, int endIndex)
        {
            bool found = false;
            if (pdMsgCollec != null)
            {
                // There is no try/catch here, so an index beyond the list throws to the caller. A
                // null list returns false.
                for (int i = startIndex; i <= endIndex; i++)
                {
                    PDMessage pdmessage = pdMsgCollec[i];
                    if (ModuleHelper.PDMFWImpleConfig == true)
                    {
                        if (pdmessage.msgTypeSec == MsgTypeSec.GetFWVersion || pdmessage.msgTypeSec == MsgTypeSec.GetFWMetadata)
                        {
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        if (pdmessage.msgTypeSec == MsgTypeSec.SAR_SI_GetGenericTestPackageInformationVersion)
                        {
                            found = true;
                            break;

                        }
                    }
                }
            }

            return found;

        }

        /// <summary>
        /// Reads the unchunked-extended-messages VIF field. A missing value and U both give false;
        /// any other value gives true.
        /// </summary>
        public bool CheckUnchunkedExtendedMessageSupported()
        {

            bool res = false;
            try
            {
                Status? VifElement = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VDO_UnchunkedExtendedMessagesSupported);
                if (VifElement != null)
                {
                    if (VifElement == Status.U)
                    {
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }
            return res;
        }

        /// <summary>
        /// Merges a sub-result into the base result only when both exist and the sub-result is not
        /// Block, so blocked checks are never added.
        /// </summary>
        public void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.Block)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }
        }

        /// <summary>
        /// use to find the PDMessage of assertion msgs
        /// </summary>
        public PDMessage GetAssertionMessage(int startInd, MsgType msgType, MsgTypeSec secType = MsgTypeSec.Undefined, MsgTypeSec fsmPrev = MsgTypeSec.Undefined, MsgTypeSec fsmPres = MsgTypeSec.Undefined, int endGLobalInd = -1, int msgInd = -1)
        {
            // Scans port A's captured messages from startInd up to, but not including,
            // endGLobalInd. Returns the first message whose type, secondary type and both FSM
            // states equal the arguments, or null when none does.
            PDMessage pdMessage = null;

            bool isValid = true;
            // A msgInd of -1 switches the ID test off: inside the loop msgInd is then set to each
            // message's own msgID, so that comparison always holds.
            if (msgInd == -1) isValid = false;

            try
            {

                // A zero or negative end index means the whole list.
                if (endGLobalInd <= 0) endGLobalInd = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count;

                for (int i = startInd; i < endGLobalInd; i++)
                {
                    var tempMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                    // Hard-category messages are skipped except Reset1 and Reset2, so resets can
                    // still be matched.
                    if (tempMessage.m_MsgCategory == MsgCatagory.Hard && tempMessage.msgType != MsgType.Reset1 && tempMessage.msgType != MsgType.Reset2)
                        continue;

                    if (!isValid) msgInd = tempMessage.msgID;

                    // The optional arguments default to Undefined and are compared exactly. A
                    // message with a defined secondary type or FSM state is found only when the
                    // caller passes that value.
                    if (tempMessage.msgType == msgType && tempMessage.msgTypeSec == secType && tempMessage.fsmState_Present == fsmPres && tempMessage.fsmState_Previous == fsmPrev && msgInd == tempMessage.msgID)
                        return tempMessage;
                }
            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }

            return pdMessage;
        }

        /// <summary>
        /// Same matching rules as GetAssertionMessage, but over the stream service's assertion
        /// message list, so startInd and endGLobalInd are positions in that list.
        /// </summary>
        public PDMessage GetAssertionMessageFromAssertionList(int startInd, MsgType msgType, MsgTypeSec secType = MsgTypeSec.Undefined, MsgTypeSec fsmPrev = MsgTypeSec.Undefined, MsgTypeSec fsmPres = MsgTypeSec.Undefined, int endGLobalInd = -1, int msgInd = -1)
        {
            PDMessage pdMessage = null;

            bool isValid = true;
            if (msgInd == -1) isValid = false;

            try
            {

                if (endGLobalInd <= 0) endGLobalInd = m_ObjConfHelp.StrmServ.GetAssertionMsgs.Count;

                for (int i = startInd; i < endGLobalInd; i++)
                {
                    var tempMessage = m_ObjConfHelp.StrmServ.GetAssertionMsgs[i];
                    if (tempMessage.m_MsgCategory == MsgCatagory.Hard && tempMessage.msgType != MsgType.Reset1 && tempMessage.msgType != MsgType.Reset2)
                        continue;

                    if (!isValid) msgInd = tempMessage.msgID;

                    if (tempMessage.msgType == msgType && tempMessage.msgTypeSec == secType && tempMessage.fsmState_Present == fsmPres && tempMessage.fsmState_Previous == fsmPrev && msgInd == tempMessage.msgID)
                        return tempMessage;
                }
            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }

            return pdMessage;
        }

        /// <summary>
        /// Updating ignore list.Please call before callling any method in CommonValidations class object.
        /// </summary>
        public void UpdateIgnoreList(SOP_TYPE SopTy)
        {
            try
            {
                // A Key-type ignore entry is added on every call. IgnoreList is only appended to
                // here, so repeated calls add the entries again.
                ComValIgnMod ignMod = new ComValIgnMod(false,
                  true,
                  CommonValTypeEn.Key);
                IgnoreList.Add(ignMod);

                List<PDMessage> totalmsgList = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;
                // Only the first tester-sent PR_Swap in the capture is considered, whatever its
                // SOP. Without one, only the Key entry is added.
                PDMessage pdmsg = totalmsgList.Find(x => x.IsTesterMsg && x.msgType == MsgType.Pr_Swap);
                if (pdmsg != null)
                {
                    ValidateMsgSeq getMsgType = new ValidateMsgSeq(MsgType.Pr_Swap, true, 0, SopTy);
                    PDMessage msg;
                    int outInd;
                    // Looks for the PR_Swap response starting just after the tester's request,
                    // using the SOP passed in.
                    msg = GetPDMsgResponseFromList(totalmsgList, pdmsg.ActualGlobalIndex + 1, getMsgType, out outInd, true, true);
                    ComValIgnMod ignMod1 = null;
                    if (msg != null)
                    {
                        // When the response belongs to an atomic message sequence, an entry keyed
                        // by that AMS's index is added. It carries the same AMS name and VDM
                        // Discover_Identity initiator arguments as the two entries below.
                        AtomicMessageSequence item = DataStrmService.GetAMSList_PortA.GetAMSForMsg(msg.ActualGlobalIndex);
                        if (item != null)
                        {
                            ignMod1 = new ComValIgnMod(item.AmsIndex,
                                true,
                                CommonValTypeEn.AMSIndex,
                                false,
                                null,
                                false,
                                AMSName.PD_REQ_Accepted_NOT_READY_ACCEPT, MsgType.VDM, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator);
                            IgnoreList.Add(ignMod1);
                        }

                        // The next two entries are keyed by the response's global index rather
                        // than an AMS index: one as an AMSIndex-type entry and one as a
                        // MsgMsgInd-type entry, with different boolean flags.
                        ignMod1 = new ComValIgnMod(msg.ActualGlobalIndex,
                            false,
                            CommonValTypeEn.AMSIndex,
                            true,
                            null,
                            false,
                            AMSName.PD_REQ_Accepted_NOT_READY_ACCEPT, MsgType.VDM, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator);
                        IgnoreList.Add(ignMod1);

                        ignMod1 = new ComValIgnMod(msg.ActualGlobalIndex,
                            false,
                            CommonValTypeEn.MsgMsgInd,
                            false,
                            null,
                            false,
                            AMSName.PD_REQ_Accepted_NOT_READY_ACCEPT, MsgType.VDM, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator);
                        IgnoreList.Add(ignMod1);

                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds the tester's Source_Capabilities reply from the DUT's sink PDOs in the VIF.
        /// usbCommsCapable and drSwapUfpSupp are set to 1 when their VIF fields read S and
        /// otherwise keep the caller's value; numObjects becomes the sink PDO count.
        /// </summary>
        public byte[] ConstructSrcPdoGetSrcCapResp(PD_Spec_Revision CurrentSpecRev, ref int numObjects, ref int drSwapUfpSupp, ref int usbCommsCapable)
        {
            byte[] SourceCapsPDO = null;
            try
            {
                Status? VifElement = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SNK_USB_CommsCapable);
                if (VifElement != null && VifElement == Status.S)
                    usbCommsCapable = 1;

                Status? drSwapElement = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VDO_USBTypeCCurrentSinkCapableOfAcceptingSwapToSource);
                if (drSwapElement != null && drSwapElement == Status.S)
                    drSwapUfpSupp = 1;

                //Construct a USB PD Message
                // -----------------------------------------------------------
                // | 16 ---> SRC PDO |[15:0]-Header [Msg Type/ # Data Objects ]
                // -----------------------------------------------------------

                List<PowerProfile> sourcePDOList = new List<PowerProfile>();
                // One source PDO is made per sink PDO, in the same order, so the reply carries as
                // many objects as the DUT lists sink capabilities.
                var SinkPDOList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSinkPDO();
                numObjects = SinkPDOList.Count;
                PowerProfile sourcePDO = null;
                foreach (var sinkPDo in SinkPDOList)
                {
                    // Bring_Up_Procedures does the sink-to-source translation; this method only
                    // collects and encodes the results.
                    sourcePDO = Bring_Up_Procedures.ConstructTesterSourcePDO_Using_DUT_Sink_Capabilities(sinkPDo);
                    sourcePDOList.Add(sourcePDO);
                }
                // On an exception the method returns null, and any ref values set before the
                // failure keep their new values.
                SourceCapsPDO = ConstructSourceCapabilitiesPdo(sourcePDOList, CurrentSpecRev).ToArray();
            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }

            return SourceCapsPDO; ;
        }

        /// <summary>
        /// Construct source capabilities power data object.
        /// </summary>
        public static byte[] ConstructSourceCapabilitiesPdo(List<PowerProfile> listPowProf, PD_Spec_Revision CurrentSpecRev)
        {
            // An empty list returns a zero-length array. Otherwise the buffer holds 4 leading
            // bytes, left zero, followed by one 4-byte little-endian PDO per profile, so 2
            // profiles give 12 bytes.
            byte[] SrcCapsCapsPDO = new byte[0];
            try
            {

            int index = 0;

            if (listPowProf.Count > 0)
            {
                int Byte_len = 4 + (listPowProf.Count * 4);
                SrcCapsCapsPDO = new byte[Byte_len];

            }

            // The first PDO is written at offset 4. index advances by 4 per profile even for
            // supply types with no branch below, which leaves those 4 bytes zero.
            index = 4;

            List<uint> srcPower = new List<uint>();

            for (int count = 0; count < listPowProf.Count; count++)
            {
                if (listPowProf[count].supplyType == PowerSupplyType.SPR_AVS)
                {
                    // SPR AVS packs current in 50 mA steps into the low bits, minimum voltage in
                    // 100 mV steps (rounded up) shifted by 8, and voltage in 100 mV steps shifted
                    // by 17, with bits 31 and 30 set. The other casts truncate toward zero.
                    double Current_tenBitValue = listPowProf[count].Current / 0.05;
                    double Voltage_OTenBit = listPowProf[count].Voltage / 0.1;
                    double MinVoltage_OTenBit = listPowProf[count].MinVoltage / 0.1;

                    // Convert the values to uints
                    uint Curr = (uint)Current_tenBitValue;
                    uint Voltage_10Bit = (uint)Voltage_OTenBit;
                    uint MinVoltage_8bit = (uint)Math.Ceiling(MinVoltage_OTenBit);

                    //PDO as per USBPD Spec
                    uint OptionMask = 0xC0000000;
                    // For example, 15 V, a 9 V minimum and 3 A map to 150, 90 and 60, giving
                    // 0xC0000000 | (150 << 17) | (90 << 8) | 60 = 0xC12C5A3C. No mask is applied
                    // here, unlike the PPS branch.
                    OptionMask = OptionMask | (Voltage_10Bit << 17) | (MinVoltage_8bit << 8) | (Curr);
                    SrcCapsCapsPDO[index] = (byte)(OptionMask & 0x000000FF);
                    SrcCapsCapsPDO[index + 1] = (byte)((OptionMask & 0x0000FF00) >> 8);
                    SrcCapsCapsPDO[index + 2] = (byte)((OptionMask & 0x00FF0000) >> 16);
                    SrcCapsCapsPDO[index + 3] = (byte)((OptionMask & 0xFF000000) >> 24);


                }
                else if (listPowProf[count].supplyType == PowerSupplyType.Fixed)
                {
                    // Fixed packs voltage in 50 mV steps shifted by 10 and current in 10 mA steps
                    // in the low bits, leaving bits 31 and 30 at 00.
                    double Voltage_tenBitValue = listPowProf[count].Voltage / 0.05;
                    double Current_OtenBitValue = listPowProf[count].Current / 0.01;

                    // Convert the values to uints
                    uint Voltage = (uint)Voltage_tenBitValue;
                    uint Current = (uint)Current_OtenBitValue;

                    //PDO as per USBPD Spec
                    uint OptionMask = 0x32000000;
                    // For example, 5 V and 3 A give 100 and 300, so before the flag bits the word
                    // is 0x32000000 | 0x19000 | 0x12C = 0x3201912C.
                    OptionMask = OptionMask | (Voltage << 10) | Current;

                    srcPower.Add(OptionMask);

                    // Each flag below sets or clears one bit, and bits 29, 28 and 25 of the
                    // 0x32000000 seed are among them. The final word therefore follows the flags,
                    // not the seed; with all flags false the example becomes 0x0001912C.
                    if (listPowProf[count].IsExtPowered == true)
                        OptionMask = OptionMask | 0x08000000;
                    else
                        OptionMask = OptionMask & 0xF7ffffff;


                    if (listPowProf[count].USBSuspendedbitSet == true)
                        OptionMask = OptionMask | 0x10000000;
                    else
                        OptionMask = OptionMask & 0xEFFFFFFF;


                    if (listPowProf[count].DualRolePowerbitSet == true)
                        OptionMask = OptionMask | 0x20000000;
                    else
                        OptionMask = OptionMask & 0xDFFFFFFF;


                    // A true USBCommCapbitCleared sets bit 26, and a true dataRoleSwapbitCleared
                    // sets bit 25.
                    if (listPowProf[count].USBCommCapbitCleared == true)
                        OptionMask = OptionMask | 0x04000000;
                    else
                        OptionMask = OptionMask & 0xFBFFFFFF;

                    if (listPowProf[count].dataRoleSwapbitCleared == true)
                        OptionMask = OptionMask | 0x02000000;
                    else
                        OptionMask = OptionMask & 0xFDFFFFFF;

                    // Bit 24 is written only for the PD 3.0 revision. For any other revision it
                    // keeps its value from the seed, which is 0.
                    if (CurrentSpecRev == PD_Spec_Revision.PD_3_0)
                    {
                        if (listPowProf[count].Isunchunked == true)
                            OptionMask = OptionMask | 0x01000000;
                        else
                        {
                            OptionMask = OptionMask & 0xFEFFFFFF;


                        }
                    }

                    // The word is stored little-endian, so 0x0001912C is written as bytes 2C 91 01
                    // 00.
                    SrcCapsCapsPDO[index] = (byte)(OptionMask & 0x000000FF);
                    SrcCapsCapsPDO[index + 1] = (byte)((OptionMask & 0x0000FF00) >> 8);
                    SrcCapsCapsPDO[index + 2] = (byte)((OptionMask & 0x00FF0000) >> 16);
                    SrcCapsCapsPDO[index + 3] = (byte)((OptionMask & 0xFF000000) >> 24);


                }
                else if (listPowProf[count].supplyType == PowerSupplyType.PPS)
                {
                    // PPS packs voltage and minimum voltage in 50 mV steps and current in 10 mA
                    // steps, each masked to 10 bits and placed at bits 20, 10 and 0 under the
                    // 0x80000000 marker.
                    double outputVol_tenbitValue = listPowProf[count].Voltage / 0.05;
                    double Minoutvol_tenbitValue = listPowProf[count].MinVoltage / 0.05;
                    double maxcur_sevenbitValue = listPowProf[count].Current / 0.01;
                    uint OP = (uint)outputVol_tenbitValue;
                    uint MV = (uint)Minoutvol_tenbitValue;
                    uint MC = (uint)maxcur_sevenbitValue;
                    // Masking keeps each field to 10 bits by dropping high bits, so 1200 steps
                    // becomes 176.
                    OP = OP & 0x0000003ff;
                    MV = MV & 0x0000003ff;
                    MC = MC & 0x0000003ff;
                    uint PPSOptionMask = 0x80000000;
                    PPSOptionMask = PPSOptionMask | (OP << 20);
                    PPSOptionMask = PPSOptionMask | (MV << 10);
                    PPSOptionMask = PPSOptionMask | MC;
                    SrcCapsCapsPDO[index] = (byte)(PPSOptionMask & 0x000000FF);
                    SrcCapsCapsPDO[index + 1] = (byte)((PPSOptionMask & 0x0000FF00) >> 8);
                    SrcCapsCapsPDO[index + 2] = (byte)((PPSOptionMask & 0x00FF0000) >> 16);
                    SrcCapsCapsPDO[index + 3] = (byte)((PPSOptionMask & 0xFF000000) >> 24);
                }
                else if (listPowProf[count].supplyType == PowerSupplyType.Augmented)
                {

                    // Augmented uses the PPS layout with marker 0x40000000, but the low field is
                    // dpower in quarter units, so 100 gives 400.
                    double outputVol_tenbitValue = listPowProf[count].Voltage / 0.05;
                    double Minoutvol_tenbitValue = listPowProf[count].MinVoltage / 0.05;
                    double maxpower_sevenbitValue = listPowProf[count].dpower / 0.25;
                    uint OP = (uint)outputVol_tenbitValue;
                    uint MV = (uint)Minoutvol_tenbitValue;
                    uint MP = (uint)maxpower_sevenbitValue;
                    OP = OP & 0x0000003ff;
                    MV = MV & 0x0000003ff;
                    MP = MP & 0x0000003ff;
                    uint AugmentedOptionMask = 0x40000000;
                    AugmentedOptionMask = AugmentedOptionMask | (OP << 20);
                    AugmentedOptionMask = AugmentedOptionMask | (MV << 10);
                    AugmentedOptionMask = AugmentedOptionMask | MP;
                    SrcCapsCapsPDO[index] = (byte)(AugmentedOptionMask & 0x000000FF);
                    SrcCapsCapsPDO[index + 1] = (byte)((AugmentedOptionMask & 0x0000FF00) >> 8);
                    SrcCapsCapsPDO[index + 2] = (byte)((AugmentedOptionMask & 0x00FF0000) >> 16);
                    SrcCapsCapsPDO[index + 3] = (byte)((AugmentedOptionMask & 0xFF000000) >> 24);
                }
                index += 4;

            }

            // The whole buffer, header bytes included, is logged as hex. ToString("X") does not
            // pad, so a byte of 5 appears as 0x5.
            string pdoBytesText = "";
            for (int i = 0; i < SrcCapsCapsPDO.Length; i++)
            {
                pdoBytesText += "0x" + SrcCapsCapsPDO[i].ToString("X") + ", ";

            }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + pdoBytesText);

        }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }
            // A null list throws before allocation, so the caught path returns the zero-length
            // array. A failure inside the loop returns the partly filled buffer.
            return SrcCapsCapsPDO;
        }

        /// <summary>
        /// Reads the VIF field for dual-role swaps to sink and source. Returns true only when the
        /// field is valid and not the enum's default value; otherwise the assertion result is
        /// failed with a description and false is returned. The ref argument receives the VIF value
        /// whenever the read succeeds.
        /// </summary>
        public bool IsFRSwapSupportedAsInitialSink(PDTestResult assertionTestResult, ref FRSwap? frSwapSinkCapabilities)
        {
            bool found = false;
            try
            {


                frSwapSinkCapabilities = (FRSwap?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VDO_DualRoleSwapsToSinkAndSourceRequired);
                // The validity test is left to TryGetVIFElementStatus_New, which also receives the
                // assertion result. When it reports false, only a generic description is written
                // here.
                bool isValidVifElement = ModuleHelper.TryGetVIFElementStatus_New(frSwapSinkCapabilities, assertionTestResult, USB_PD_Module_C2_Enums.VDO_DualRoleSwapsToSinkAndSourceRequired, true);
                if (isValidVifElement)
                {
                    // default(FRSwap) is the enum's zero value and is treated here as no support.
                    // The description names the VIF field and its value.
                    if (frSwapSinkCapabilities.Value == default(FRSwap))
                    {
                        assertionTestResult.UpdateTestDesc(string.Format("UUT unable to support for FRSwap.VIF field {0} is {1}", USB_PD_Module_C2_Enums.VDO_DualRoleSwapsToSinkAndSourceRequired.DeclaredName(), frSwapSinkCapabilities.Value.DeclaredName()));
                        assertionTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        found = true;

                    }
                }
                else
                {
                    assertionTestResult.UpdateTestDesc("UUT unable to support for FRSwap.");
                    assertionTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }
            return found;
        }

        /// <summary>
        /// Same checks as IsFRSwapSupportedAsInitialSink, but on the VIF field for swapping to
        /// source before sink.
        /// </summary>
        public bool IsFRSwapSupportedAsInitialSource(PDTestResult assertionTestResult, ref FRSwap? frSwapSrcCapabilities)
        {
            bool found = false;
            try
            {
                frSwapSrcCapabilities = (FRSwap?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VDO_DualRoleSwapsToSourceBeforeSink);
                bool isValidVifElement = ModuleHelper.TryGetVIFElementStatus_New(frSwapSrcCapabilities, assertionTestResult, USB_PD_Module_C2_Enums.VDO_DualRoleSwapsToSourceBeforeSink, true);
                if (isValidVifElement)
                {
                    if (frSwapSrcCapabilities.Value == default(FRSwap))
                    {
                        assertionTestResult.UpdateTestDesc(string.Format("UUT unable to support for FRSwap.VIF field {0} is {1}", USB_PD_Module_C2_Enums.VDO_DualRoleSwapsToSourceBeforeSink.DeclaredName(), frSwapSrcCapabilities.Value.DeclaredName()));
                        assertionTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        found = true;

                    }
                }
                else
                {
                    assertionTestResult.UpdateTestDesc("UUT unable to support for FRSwap.");
                    assertionTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                Host objHost = FWAppObj.FWHost;
                objHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.Debug);
            }
            return found;
        }

    }
}
