/*
 * Validates captured USB Power Delivery traces and reads DisplayPort settings from the VIF model,
 * writing each verdict into a PDTestResult through UpdateTestResult and UpdateTestDesc. The
 * Get_Sink_Cap and SOP' Discover Identity checks locate an atomic message sequence (AMS). They
 * then follow its element indexes into the full message list. The cable Discover Identity and
 * Discover Mode checks compare decoded VDO fields one by one against expected values in a
 * VDMFieldsDataModel. The timing helpers pick a Source_Capabilities message inside an index window
 * and chain the tVBUSOn and tFirstSourceCap checks. Every public method catches and logs its own
 * exceptions, so callers get the defaults or partial results set before the failure.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using SelvaDex;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.DisplayPortTests;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Walks the Get_Sink_Cap AMS as four steps: element 0 is the request and its GoodCRC, and
        /// element 1 is the sink's reply and the source's GoodCRC. isPotentialVconnSrc is only ever
        /// set to true, never cleared, so callers must initialise it. It becomes true only when the
        /// reply is a Sink_Capabilities message whose decoded header field equals 1.
        /// </summary>
        public void Validate_GetSinkCap(PDTestResult valTestResult, List<PDMessage> totalMsgList, AtomicMessageSequence getSinkCapAms, ref bool isPotentialVconnSrc)
        {
            try
            {
                // Describes the expected first element, a Get_Sink_Cap on SOP, for the presence
                // check that follows.
                ValidateMsgSeq entities = new ValidateMsgSeq(MsgType.GET_SINK_CAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TI_SEND_PRS_V3_DONE
                    );
                int index = 0;
                // Besides saying whether the request was found, this outputs delBaselineMsg. Its
                // ActualGlobalIndex is the packet reference in every failure text below. When the
                // check returns false, this method records no result of its own.
                bool isMsgAvailable = IsAMSElementPresentCheck(getSinkCapAms, index, valTestResult, entities, out PDMessage delBaselineMsg);

                if (isMsgAvailable)
                {
                    //2. sink performs Good CRC
                    int msgInd = getSinkCapAms.ExpAMS.AmsElement[index].GoodCRCInd;
                    // A negative GoodCRCInd means no GoodCRC was matched to the request, so the
                    // step fails before the reply is examined.
                    if (msgInd < 0)
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{OriginType.SINK.DeclaredName()} failed to send {MsgType.GOODCRC.DeclaredName()}. {UsbPDHelper.PacketDesc}{delBaselineMsg.ActualGlobalIndex}", TestResult.Failed.DeclaredName()), -1);
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        isMsgAvailable = false;
                    }
                    else
                    {
                        //3. Sink responds with its Sink Capabilities message
                        index += 1;
                        // Guards the second element. A sequence holding only the request is
                        // reported the same way as a reply that was never captured.
                        if (index < getSinkCapAms.ExpAMS.AmsElement.Count)
                        {
                            // ObtainedPDMsgIndex is a position in totalMsgList, and a negative
                            // value means the reply element was not matched to any captured
                            // message.
                            int capOccurance = getSinkCapAms.ExpAMS.AmsElement[index].ObtainedPDMsgIndex;
                            if (capOccurance < 0)
                            {
                                valTestResult.UpdateTestResult(TestResult.Failed);
                                valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{OriginType.SINK.DeclaredName()} failed to respond {MsgType.GET_SINK_CAP.DeclaredName()} PD Message." + $"{UsbPDHelper.PacketDesc}{delBaselineMsg.ActualGlobalIndex}", TestResult.Failed.DeclaredName()), -1);
                            }
                            else
                            {
                                // An index past the end of totalMsgList throws here and ends the
                                // method through the catch, with no verdict recorded for this
                                // step.
                                PDMessage delMsg = totalMsgList[capOccurance];
                                if (delMsg != null)
                                {
                                    // Only a Sink_Capabilities reply goes on to the GoodCRC and
                                    // VCONN checks. Any other reply type still passes, but the
                                    // report marks the sink as never a VCONN source.
                                    if (delMsg.msgType == MsgType.PD_SINK_CAP)
                                    {
                                        //4. Source sends GoodCRC
                                        msgInd = getSinkCapAms.ExpAMS.AmsElement[index].GoodCRCInd;
                                        // A missing GoodCRC after the sink's reply is recorded as
                                        // Abort, not Failed. The source side is the one that did
                                        // not acknowledge.
                                        if (msgInd < 0)
                                        {
                                            valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{OriginType.SOURCE.DeclaredName()} failed to send {MsgType.GOODCRC.DeclaredName()}. {UsbPDHelper.PacketDesc}{delMsg.ActualGlobalIndex}", TestResult.Abort.DeclaredName()), -1);
                                            valTestResult.UpdateTestResult(TestResult.Abort);
                                        }
                                        else
                                        {
                                            //Pot Vconn source-YES
                                            PDOElement element = new PDOElement();
                                            // The header field is read from the first entry of
                                            // PdoList. The method ignores the Try call's return
                                            // value and relies only on the element it outputs.
                                            UsbPDHelper.TryGetHeaderMsgElement(delMsg.PdoList[0], PDOEnum.HDR_REVISONmessageHeader_a_30_to_28_SOP_Capabilities_Rsvd_0_1_b_8_to_6, out element);
                                            if (element.DecValue == 1)
                                            {
                                                isPotentialVconnSrc = true;
                                            }
                                            // A Passed verdict here and at the non-Sink_Cap branch
                                            // both depend on the earlier GoodCRC and index checks
                                            // having succeeded in order.
                                            valTestResult.UpdateTestResult(TestResult.Passed);
                                            valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{OriginType.SINK.DeclaredName()} responded {delMsg.msgType.DeclaredName()} for {MsgType.GET_SINK_CAP.DeclaredName()} PD Message. {UsbPDHelper.PacketDesc}{delMsg.ActualGlobalIndex}", TestResult.Passed.DeclaredName()), -1);
                                        }
                                    }
                                    else
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Passed);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{OriginType.SINK.DeclaredName()} responded {delMsg.msgType.DeclaredName()} for {MsgType.GET_SINK_CAP.DeclaredName()} PD Message and {OriginType.SINK.DeclaredName()} is a Never Vconn Source. {UsbPDHelper.PacketDesc}{delBaselineMsg.ActualGlobalIndex}", TestResult.Passed.DeclaredName()), -1);
                                    }
                                }
                                else
                                {
                                    // A null entry at the matched index counts as no reply. Unlike
                                    // the other messages, this text has no bracketed verdict
                                    // prefix.
                                    valTestResult.UpdateTestDesc(string.Format("{0} failed to respond for the {1}. {2}{3}", OriginType.SINK.DeclaredName(), MsgType.GET_SINK_CAP.DeclaredName(), UsbPDHelper.PacketDesc, delBaselineMsg.ActualGlobalIndex), -1);
                                    valTestResult.UpdateTestResult(TestResult.Failed);
                                }
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Failed);
                            valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{OriginType.SINK.DeclaredName()} failed to respond {MsgType.GET_SINK_CAP.DeclaredName()} PD Message." + $"{UsbPDHelper.PacketDesc}{delBaselineMsg.ActualGlobalIndex}", TestResult.Failed.DeclaredName()), -1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so results recorded before it stay in
                // valTestResult and the ref flag keeps whatever it held.
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks nine fields of a TBT Discover Mode response, and only when the message has more
        /// than one PdoList entry and vdmFieldsData.isDiscMode is set. In every other case the
        /// method records nothing.
        /// </summary>
        public void ValidateSOP1TBTDiscoverModeResponse(PDTestResult valTestResult, PDMessage discModeRespPdMsg, VDMFieldsDataModel vdmFieldsData, bool isTesterMsg, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            try
            {
                // Requiring more than one entry ensures that at least one object follows the first
                // before any VDO field is decoded.
                if (discModeRespPdMsg.PdoList.Count > 1)
                {                    
                    if (vdmFieldsData.isDiscMode)
                    {
                        // Each call hands one PDOEnum field and its expected value to
                        // ValidateDFPUUTResponseMsgFields. That helper does the comparing and
                        // reporting, so the order of calls is the order of lines in the report.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.UFPVDOVersion, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_PD2_Active_Reserved_29_28, vdmFieldsData.Active_Passive, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.Reserved, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_PD2_Active_ActiveCablePlugLinkTraining_a_15_14_b_16_15, vdmFieldsData.ActiveCablePlugLinkTraining, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_Active_Retimer_a_13_0, vdmFieldsData.Retimer, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.HDR_Port_Number_229_to_227_Modeinfo, vdmFieldsData.Cable_Type, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_Passive_Reserved_Rounded_Support_a_11_to_10_b_13_to_12, vdmFieldsData.TBT_Rounded_Support, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_TBT_Cable_Speed, vdmFieldsData.CableSpeed, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_Passive_TBT_alternate_mode_b_18, vdmFieldsData.TBTAlternateMode, isTesterMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Checks the cable VDO of a Discover Identity response. The same guards apply: more than
        /// one PdoList entry and vdmFieldsData.isDiscID. Eleven common fields are always compared,
        /// then either four active-cable fields or two reserved ranges, depending on isActiveVDO1.
        /// </summary>
        public void ValidateCableDiscoverIDRespActivePassiveVDO1(PDTestResult valTestResult, PDMessage discIDMsg, VDMFieldsDataModel vdmFieldsData, bool isTesterMsg, SOP_TYPE sopType =SOP_TYPE.SOP)
        {
            try
            {
                if (discIDMsg.PdoList.Count > 1)
                {
                    if (vdmFieldsData.isDiscID)
                    {
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_PD2_Active_Cable_HW_Version, vdmFieldsData.HWVersion, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_PD2_Active_Cable_FW_Version, vdmFieldsData.FWVersion, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_Cable_VDO_Version, vdmFieldsData.VDOVersion, isTesterMsg);
                        // ListOfReserved must hold at least one entry here and at least three on
                        // the passive branch. A shorter list throws, and the catch stops
                        // validation after the fields already reported.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.ListOfReserved[0], isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_TypeC_Plug_to_TypeC_Captive, vdmFieldsData.TypeCPlugtoTypeCCaptive, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_PD2_Active_Cable_EPR_Cable, vdmFieldsData.EPR, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_Cable_Latency, vdmFieldsData.CableLatency, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_Cable_Termination_Type, vdmFieldsData.CableTerminationType, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_Max_VBUS_Voltage, vdmFieldsData.MaxVBUSVltg, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_VBUS_Current_Handling_Capability, vdmFieldsData.VBUSCurntHandlingCap, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Passive_USB_highest_speed, vdmFieldsData.USB_HighSpeed, isTesterMsg);
                        // The active-cable branch swaps the two reserved checks for the SBU,
                        // VBUS-through-cable and SOP'' controller fields.
                        if (vdmFieldsData.isActiveVDO1)
                        {
                            //As per Table 6-42 USB PD Specification Rev3.0
                            ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_SBU_Supported, vdmFieldsData.SBU_Supported, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_SBU_Type, vdmFieldsData.SBU_Type, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_VBUS_Through_Cable, vdmFieldsData.VBUS_Through_Cable, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_Lanes_of_SOP2_Controller, vdmFieldsData.SOP2_Controller_Present, isTesterMsg);
                        }
                        else
                        {
                            // Both reserved ranges use the same PDOEnum and expected-list
                            // positions 1 and 2. They are told apart only by the bit-range text
                            // passed as the last argument.
                            ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.ListOfReserved[1], isTesterMsg, "[8:7]"); //_8_7_Reserved
                            ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.ListOfReserved[2], isTesterMsg, "[4:3]"); //_4_3_Reserved
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares thirteen fixed fields of the second active-cable VDO, then either the USB4
        /// asymmetric-mode field or a reserved field, depending on isLRDActiveVDO2. Unlike the VDO1
        /// check, there is no PdoList count or isDiscID guard, so the caller must ensure that the
        /// message carries this VDO.
        /// </summary>
        public void ValidateCableDiscoverIDRespActiveVDO2(PDTestResult valTestResult, PDMessage discIDMsg, VDMFieldsDataModel vdmFieldsData, bool isTesterMsg, SOP_TYPE sopType= SOP_TYPE.SOP)
        {
            try
            {
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_Maximum_Operating_Temperature, vdmFieldsData.Maximum_Operating_Temperature, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_Shutdown_Temperature, vdmFieldsData.Shutdown_Temperature, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.Reserved, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_U3_CLd_Power, vdmFieldsData.U3_CLd_Power, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_U3_to_U0_transition_mode, vdmFieldsData.U3_to_U0_transition_mode, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_Physical_Connection, vdmFieldsData.PhysicalConnection, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_USB4_Supported, vdmFieldsData.USB4_Supported, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_USB_2_0_Hub_Hops_Consumed, vdmFieldsData.USB_2_0_Hub_Hops_Consumed, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_USB2_support, vdmFieldsData.USB_2_0_Supported, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_USB32_support, vdmFieldsData.USB_3_2_Supported, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_USB_lanes_support, vdmFieldsData.USB_Lanes_Supported, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_Optical_isolation, vdmFieldsData.Optically_Isolated_Active_Cable, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.VDO_Active_USB_Gen, vdmFieldsData.USB_Gen, isTesterMsg);

                // Selects the USB4 asymmetric-mode check or the reserved-field check for this last
                // bit range, depending on isLRDActiveVDO2.
                if (vdmFieldsData.isLRDActiveVDO2)
                {
                    ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.USB4_ASYM, vdmFieldsData.USB4_Asymmetric_Mode, isTesterMsg);
                }
                else
                {
                    ValidateDFPUUTResponseMsgFields(valTestResult, discIDMsg, PDOEnum.HDR_Object_Position_213_211_ModeResp, vdmFieldsData.Reserved, isTesterMsg);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the iOccurance-th SOP' Discover Identity AMS between the two AMS indexes and
        /// confirms that its first element is a Discover Identity request on SOP'. Unless any order
        /// is allowed, it also requires the first non-tester Source_Capabilities inside the index
        /// window to come after that request. The located sequence is returned whatever the
        /// verdict.
        /// </summary>
        public AtomicMessageSequence ValidateDFPUUTSop1DiscIdAms(PDTestResult valTestResult, List<PDMessage> totalMsgList, int stAMSIndex, int spAMSIndex, int iOccurance, int startIndex, int stopIndex, bool isDiscIDInAnyOrder = false)
        {
            // Starts as an empty sequence, so an exception thrown inside GetDesiredAMS still
            // returns a non-null object. A null returned by GetDesiredAMS itself is passed back
            // unchanged.
            AtomicMessageSequence disvery_Id_Ams = new AtomicMessageSequence();
            try
            {
                GetDesiredAMS_Param disvery_Id_Ams_Param = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.DISCOVER_ID, SOP_TYPE.SOP_PRIME);
                disvery_Id_Ams = GetDesiredAMS(disvery_Id_Ams_Param, false, iOccurance, AMSStatus.AMS_IS_INCOMPLETE_ATLEAST_1, false, true, AMSStatus_Secondary.NoResponse_or_ResponseNotValid);
                // Both a null result and a sequence of another AMS name lead to the same failure
                // text in the final else.
                if (disvery_Id_Ams != null && disvery_Id_Ams.m_AMSName == AMSName.DISCOVER_ID)
                {
                    int discIDMsgIndex = disvery_Id_Ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // A negative element index means the request was never matched, and it is
                    // treated like a missing request, not used to index the list.
                    PDMessage discIDMsgReq = (discIDMsgIndex >= 0) ? totalMsgList[discIDMsgIndex] : null;
                    // The request must carry the Discover Identity VDM command and travel on SOP'.
                    // A Discover Identity sent to the port partner on SOP fails here.
                    if (discIDMsgReq != null && discIDMsgReq.vdmCmd == VDM_CMD.Discover_Identity_Command_Request_Rsvd_and_VDM_CMD_0x01_SVDM && discIDMsgReq.sopType == SOP_TYPE.SOP_PRIME)
                    {
                        // When isDiscIDInAnyOrder is false, the position of Source_Capabilities in
                        // the trace decides the verdict. When it is true, finding the request
                        // alone is enough to pass.
                        if (!isDiscIDInAnyOrder) //In cable module, Discover ID Req/Res after initial contract,hence timing validation would be done
                        {
                            //(VESA- 5.4.1.3.1: Steps E-6 to E-11)
                            PDMessage pdMsgSrcCap = totalMsgList.Find(x => x.msgType == MsgType.PD_SRC_CAP && !x.IsTesterMsg && x.ActualGlobalIndex > startIndex && x.ActualGlobalIndex < stopIndex);
                            if (pdMsgSrcCap != null && pdMsgSrcCap.msgType == MsgType.PD_SRC_CAP)
                            {
                                // Compares the global indexes directly. With the request at 150, a
                                // Source_Capabilities at 170 passes, and one at 120 takes the
                                // failure branch.
                                if (pdMsgSrcCap.ActualGlobalIndex > discIDMsgReq.ActualGlobalIndex)
                                {
                                    valTestResult.UpdateTestResult(TestResult.Passed);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} sent {2} message after {3} {4} message at protocol index {5}.", TestResult.Passed.DeclaredName(), OriginType.SINK.DeclaredName(), MsgType.PD_SRC_CAP.DeclaredName(), SOP_TYPE.SOP_PRIME.DeclaredName(), VDM_CMD.Discover_Identity_Command_Request_Rsvd_and_VDM_CMD_0x01_SVDM.DeclaredName(), pdMsgSrcCap.ActualGlobalIndex), -1);
                                }
                                else
                                {
                                    valTestResult.UpdateTestResult(TestResult.Failed);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} {3} message before {4} message", TestResult.Failed.DeclaredName(), OriginType.SINK.DeclaredName(), SOP_TYPE.SOP_PRIME.DeclaredName(), VDM_CMD.Discover_Identity_Command_Request_Rsvd_and_VDM_CMD_0x01_SVDM.DeclaredName(), MsgType.PD_SRC_CAP.DeclaredName()), -1);
                                }
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(TestResult.Failed);
                                // No UUT-sent Source_Capabilities inside the window is reported as
                                // a missing initial contract, not as an ordering failure.
                                valTestResult.UpdateTestDesc(string.Format("[{0}] Initial PD contract is missing.Kindly check the trace and confirm failure", TestResult.Failed.DeclaredName()), -1);
                            }
                        }
                        else
                        {
                            // The any-order path skips the window search entirely and reports the
                            // request's own index.
                            valTestResult.UpdateTestResult(TestResult.Passed);
                            valTestResult.UpdateTestDesc(string.Format("{0} sent {1} {2} message at protocol index {3}", OriginType.SINK.DeclaredName(), SOP_TYPE.SOP_PRIME.DeclaredName(), VDM_CMD.Discover_Identity_Command_Request_Rsvd_and_VDM_CMD_0x01_SVDM.DeclaredName(), discIDMsgReq.ActualGlobalIndex), -1);
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} {3} message", TestResult.Failed.DeclaredName(), OriginType.SINK.DeclaredName(), SOP_TYPE.SOP_PRIME.DeclaredName(), VDM_CMD.Discover_Identity_Command_Request_Rsvd_and_VDM_CMD_0x01_SVDM.DeclaredName()), -1);
                    }
                }
                else
                {
                    // Reached when GetDesiredAMS finds no matching sequence or returns one under
                    // another AMS name.
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} {3} message", TestResult.Failed.DeclaredName(), OriginType.SINK.DeclaredName(), SOP_TYPE.SOP_PRIME.DeclaredName(), VDM_CMD.Discover_Identity_Command_Request_Rsvd_and_VDM_CMD_0x01_SVDM.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return disvery_Id_Ams;
        }
        /// <summary>
        /// Takes the first UUT-sent Source_Capabilities strictly inside the index window and runs
        /// the tVBUSOn check on it. It runs the tFirstSourceCap check only if that first check
        /// returns true. The returned value is the last check run, or false on an exception.
        /// </summary>
        public bool Validate_tVBUSON_tFirstSourceCap(PDTestResult valTestResult, List<PDMessage> pdMsgCollec, int startIndex, int stopIndex)
        {
            bool result = false;
            try
            {
                // No null check follows, so when no message matches, null is handed to
                // T_VBUSOn_Validation, which decides the outcome.
                PDMessage pdMsgSrcCap = pdMsgCollec.Find(x => x.msgType == MsgType.PD_SRC_CAP && !x.IsTesterMsg && x.ActualGlobalIndex > startIndex && x.ActualGlobalIndex < stopIndex);
                result = T_VBUSOn_Validation(valTestResult, pdMsgCollec, pdMsgSrcCap);
                if (result)
                {
                    result = T_FirstSourceCap_Validation(valTestResult, pdMsgSrcCap);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Variant for a UFP UUT. The Source_Capabilities is the one sent by the tester, and the
        /// tester's start-of-plug-discovery notification in the CHECKRP end state is the reference
        /// point. That notification must be present, or the test aborts and false is returned.
        /// </summary>
        public bool Validate_UFPUUT_tVBUSON_tFirstSourceCap(PDTestResult valTestResult, List<PDMessage> pdMsgCollec, int startIndex, int stopIndex)
        {
            bool result = false;
            try
            {
                // May be null if the tester sent no Source_Capabilities in the window. It is
                // passed on unchecked to both timing checks.
                PDMessage groundedSrcCap = pdMsgCollec.Find(x => x.msgType == MsgType.PD_SRC_CAP && x.IsTesterMsg && x.ActualGlobalIndex > startIndex && x.ActualGlobalIndex < stopIndex);
                //Rp is Ready                
                PDMessage rdStrtTrngMsg_USBPDC = pdMsgCollec.Find(x => x.msgType == MsgType.UFP_UUT_NOTIFY_START_PLUG_DISC_QUERY && x.fsmState_Present == MsgTypeSec.TC_CBL_DISC_ID_END_CHECKRP && x.IsTesterMsg && x.ActualGlobalIndex > startIndex && x.ActualGlobalIndex < stopIndex);
                if (rdStrtTrngMsg_USBPDC != null)
                {
                    // The notification message goes to the tVBUSOn check together with the
                    // Source_Capabilities, and tFirstSourceCap runs only if that check returns
                    // true.
                    result = T_VBUSOn_ValidationUFPUUT(valTestResult, pdMsgCollec, groundedSrcCap, rdStrtTrngMsg_USBPDC);
                    if (result)
                    {
                        result = T_FirstSourceCap_Validation(valTestResult, groundedSrcCap);
                    }
                }
                else
                {
                    // A missing reference notification is recorded as Abort, because neither
                    // timing check can run without it.
                    valTestResult.UpdateTestResult(TestResult.Abort);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Tester failed to apply Rp", TestResult.Abort.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// The three out values get their defaults before the try block. A failure while reading
        /// the VIF model therefore still leaves callers with UNKNOWN, Cable_Plug_Connected and
        /// version 1.0.
        /// </summary>
        public void GetApplicableVIFFields(out DP_Alt_Mode_Device_Type altModeDeviceType, out SOP_DP_Capability dpCapability, out DPAM_Version dpVersion)
        {
            altModeDeviceType = DP_Alt_Mode_Device_Type.UNKNOWN;
            dpCapability = SOP_DP_Capability.Cable_Plug_Connected;
            dpVersion = DPAM_Version._1point0;

            try
            {
                // All three values come from the DisplayPort optional content of the CTS VIF
                // component model, fetched fresh on each call.
                VIFOptionalComponentModel dppContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                var productSummary = dppContent.DisplayPort_Product_Summary;
                var SOPDPCaps = dppContent.SOP_DP_Capabilities;
                // Only the first entry of each collection's Values is used. An empty collection,
                // or a null from that entry's lookup, falls back to the same default set above.
                dpCapability = SOPDPCaps.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.DP_Capabilitiy)).FirstOrDefault() ?? SOP_DP_Capability.Cable_Plug_Connected;
                altModeDeviceType = productSummary.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type)).FirstOrDefault() ?? DP_Alt_Mode_Device_Type.UNKNOWN;
                dpVersion = productSummary.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.DPAM_Ver)).FirstOrDefault() ?? DPAM_Version._1point0;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reads the SOP DP suspend support value from the DisplayPort status section. It defaults
        /// to Not_Supported when the section is empty, the entry yields null, or the lookup throws.
        /// </summary>
        public void GetApplicableVIFFIeld_DPSuspendSupport(out SOP_DP_Suspend_Support dpSuspendSupport)
        {
            dpSuspendSupport = SOP_DP_Suspend_Support.Not_Supported;

            try
            {
                VIFOptionalComponentModel dppContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                var dpStatus = dppContent.DisplayPort_Status;
                dpSuspendSupport = dpStatus.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Suspend_Support)).FirstOrDefault() ?? SOP_DP_Suspend_Support.Not_Supported;

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns the VIF pin-assignment value shifted up two bit positions, or -1 when the field
        /// is absent or an exception occurs. Only the absent case also records a Failed verdict.
        /// For example, a SpecVal of 3 returns 12.
        /// </summary>
        public int GetPinAssignmentVIFValue(PDTestResult valTestResult, USB_PD_Module_C2_Enums Pin_Assignments)
        {
            int result = -1;
            try
            {
                VIFOptionalComponentModel dppContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                var SOPDPCaps = dppContent.SOP_DP_Capabilities;
                // The USB_PD_Module_C2_Enums argument selects which element is read from the first
                // SOP DP capabilities entry. A null here means the VIF does not contain that
                // element.
                VIFElementClass pin_assignmentField = SOPDPCaps.Values.Select(v => v.GetVifElement(Pin_Assignments)).FirstOrDefault();

                if (pin_assignmentField != null)
                {
                    int Pin_Assignment_Field = (int)pin_assignmentField.SpecVal;
                    // The shift multiplies by four. Callers compare the result with the field at
                    // that shifted position, not with the raw VIF value.
                    result = (Pin_Assignment_Field << 2);
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] " + $"{Pin_Assignments.DeclaredName()} field is missing in VIF", TestResult.Failed.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // An exception after the null check still returns -1 but records no verdict, so
                // callers must treat -1 as missing even when no failure was reported.
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
    }
}
