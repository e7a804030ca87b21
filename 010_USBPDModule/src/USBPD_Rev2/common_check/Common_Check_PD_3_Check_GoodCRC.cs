/*
 * Checks that the device under test answers each tester packet recorded on port A with a correctly
 * formed GoodCRC, within the timing limit. Validate walks the atomic message sequences of each
 * detected PD mode and passes every tester packet to ValidateDUTGoodCRC. That method either
 * records a missing acknowledgement or sends the pair on through ValidateGoodCRC to the timing and
 * header checks. The checks fill the shared error elements, one per rule. UpdateCommonTestDesc and
 * AddTesttoMain then turn those elements into the two assertions and the overall result, so
 * InitTestRes must run before Validate and both reporting methods after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Each failed rule adds the stream index of the offending packet to its own PD_Error_Element.
    /// An element with no indices means that rule passed for every checked pair.
    /// </summary>
    class Common_Check_PD_3_Check_GoodCRC : CommonCheck
    {
        #region Private members
        private PDTestResult assertion1 = null; // To place the test descriptions of assertion 1
        private PDTestResult assertion2 = null; // To place the test descriptions of assertion 2

        private PD_Error_Element Err_1 = null; // Time Validation
        private PD_Error_Element Err_2A = null; //Verify Extended Bit Value
        private PD_Error_Element Err_2B = null;//Verify Message ID Value
        private PD_Error_Element Err_2C_D = null; // Power Role
        private PD_Error_Element Err_2E_F = null;//Validate spec revision
        private PD_Error_Element Err_2G_H = null; // Verify Data Role
        private PD_Error_Element Err_2I = null;//Verify message type

        private PD_Error_Element Err_PacketMissing = null;//GoodCRC missing

        /// <summary>
        /// Holds the six header-field errors of assertion 2, so the reporting methods can test and
        /// register them as one group.
        /// </summary>
        private List<PD_Error_Element> ErrLstAsrt2 = null;

        /// <summary>
        /// Refreshed from the VIF at the start of every Validate call. Step2C_D reads it to choose
        /// the expected Cable Plug bit on SOP' and SOP'' acknowledgements.
        /// </summary>
        private VIF_Product_Type? prodType = null;
        #endregion

        public Common_Check_PD_3_Check_GoodCRC(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) :
            base(objConfigHelper, objValHelper)
        {
            // The list is created here, not in InitTestRes, so each InitTestRes call appends the
            // six elements to the same list again.
            prodType = VIF_Product_Type.Reserved;
            ErrLstAsrt2 = new List<PD_Error_Element>();
        }

        /// <summary>
        /// Initializes the error and assertion elements
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // Every result object and error element is rebuilt here. Validate and the
                // reporting methods therefore need this to have run first, or they work on null
                // references.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.GoodCRC_Check);
                ValidationResult = new PDTestResult(CommonValTypeEn.GoodCRC_Check.DeclaredName()??"", "");
                assertion1 = new PDTestResult("Check goodCRC response time", "");
                assertion1.TestAssertionDesc = "COMMON.CHECK.PD.3#1";
                assertion2 = new PDTestResult("Check goodCRC message header fields", "");
                assertion2.TestAssertionDesc = "COMMON.CHECK.PD.3#2";

                Err_1 = new PD_Error_Element("Timer Validation");
                Err_1.UpdateDescriptionID(CommonCheck_PD_Error.Time_Difference);
                Err_2A = new PD_Error_Element("Extended Bit");
                Err_2A.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_StatDet_Ext_Bit);
                Err_2B = new PD_Error_Element("Message ID");
                Err_2B.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_StatDet_Msg_ID);
                Err_2C_D = new PD_Error_Element("Power Role");
                Err_2C_D.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_StatDet_Pwr_Role);
                Err_2E_F = new PD_Error_Element("Specification Revision");
                Err_2E_F.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_StatDet_Spec_Rev);
                Err_2G_H = new PD_Error_Element("Data Role");
                Err_2G_H.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_StatDet_Datarole);
                Err_2I = new PD_Error_Element("Message Type");
                Err_2I.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_StatDet_MsgTy);
                Err_PacketMissing = new PD_Error_Element("DUT Didn't send GoodCRC");
                Err_PacketMissing.UpdateDescriptionID(CommonCheck_PD_Error.BR_GudCRC_PacketMissing);

                // The order of additions sets the order of the assertion 2 errors when ErrLstAsrt2
                // is mapped into the result and registered in AddTesttoMain.
                ErrLstAsrt2.Add(Err_2A);
                ErrLstAsrt2.Add(Err_2B);
                ErrLstAsrt2.Add(Err_2C_D);
                ErrLstAsrt2.Add(Err_2E_F);
                ErrLstAsrt2.Add(Err_2G_H);
                ErrLstAsrt2.Add(Err_2I);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Stays null until InitTestRes creates it, and AddTesttoMain fills it with the error
        /// elements.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst
        {
            get;
            set;
        }

        /// <summary>
        /// Overall result of the check. Several methods may set it to FA directly, besides the WA
        /// that UpdateCommonTestDesc derives from the missing-GoodCRC errors.
        /// </summary>
        public override PDTestResult ValidationResult
        {
            get;
            set;
        }

        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            // A missing VIF_Product_Type is turned into Reserved. Step2C_D then takes its last
            // branch for SOP' and SOP'' acknowledgements and marks the result FA.
            prodType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_Product_Type);

            if (prodType == null)
                prodType = VIF_Product_Type.Reserved;
            try
            {
                // For these two compliance steps the check is reported as not tested, and no
                // packet is examined.
                if (this.TestCase == ComplianceTestEnum.CBStep6_5A  ||
                    this.TestCase == ComplianceTestEnum.CBStep6_5B)
                {
                    ValidationResult.UpdateTestResult(TestResult.NT);
                    return;
                }

                bool UpdateTestRes = false;
                // IsCCLineMsgPresent sets the flag by reference. When no PD mode was detected, the
                // flag decides between FA and NT in UpdTstResModeDetInc. Otherwise it is stored in
                // the inherited UpdateTestRes member.
                m_ObjValHelper.IsCCLineMsgPresent(ref UpdateTestRes);

                if (m_ObjValHelper.m_SupportedPDModes_Details.SuppMode == SupportedPDMode.NOT_DETECTED)
                    UpdTstResModeDetInc(UpdateTestRes);
                else
                {
                    this.UpdateTestRes = UpdateTestRes;

                    // Each entry of the mode dictionary carries the spec revision (rev) of one
                    // detected mode. That revision is handed down to every timing and header check
                    // made for packets of that mode.
                    var aa = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                    List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int stind = 0;
                    int spind = 0;
                    PD_Spec_Revision rev = PD_Spec_Revision.undefined;
                    //For loop to check all 3 modes: PD2 , PD3 and Hybrid
                    for (int i = 0; i < aa.Count; i++)
                    {
                        rev = aa[i].Value.rev;
                        bool _IsCS = false;
                        // When the DUT is a consumer test device, GetAMSStSpInd gets true here,
                        // which it uses in finding the sequence range of the mode.
                        if (ModuleHelper.DUTType == USBPDDeviceType.ConsumerTestDevice)
                        {

                            _IsCS = true;
                        }

                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stind, out spind, m_ObjConfigHelper.StrmServ.GetAMSList_PortA, _IsCS);
                        // A negative start or stop index means no sequence range was found for
                        // this mode, so the mode is skipped. The range is inclusive at both ends:
                        // start 2 and stop 4 visits sequences 2, 3 and 4.
                        if (stind >= 0 && spind >= 0)
                        {
                            for (int amsInd = (stind); amsInd <= spind; amsInd++)
                            {
                                AtomicMessageSequence currAMS = m_ObjConfigHelper.StrmServ.GetAMSList_PortA[amsInd];

                                for (int amsEle = 0; amsEle < currAMS.ExpAMS.AmsElement.Count; amsEle++)
                                {
                                    AMSElement currElm = currAMS.ExpAMS.AmsElement[amsEle];
                                    // Only tester-sent elements are checked, because the GoodCRC
                                    // under test is the DUT's reply to a tester packet.
                                    if (currElm.IsTesterMsg)
                                    {
                                        int obtIndDUT = currElm.ObtainedPDMsgIndex;
                                        // An obtained index of 0 or less is treated as "not
                                        // matched in the stream", so index 0 of the message list
                                        // is never checked as a tester packet.
                                        if (obtIndDUT > 0)
                                        {
                                            PDMessage msgTesterPkt = msgList[obtIndDUT];

                                            // Hard Reset, ErrorCRC and Current_CrossingPoint
                                            // entries are excluded from the GoodCRC check and are
                                            // not reported as missing.
                                            if (msgTesterPkt.msgType == MsgType.Hard_Reset ||
                                                msgTesterPkt.msgType == MsgType.ErrorCRC ||
                                                msgTesterPkt.msgType == MsgType.Current_CrossingPoint)
                                                continue;
                                            ValidateDUTGoodCRC(msgList, rev, currElm, msgTesterPkt);
                                        }
                                    }  // if (currElm.IsTesterMsg) 
                                }      // for(int amsEle= 0; amsEle<currAMS.ExpAMS.AmsElement.Count;amsEle++)
                            }          // for (int amsInd = (stind); amsInd <= spind; amsInd++)
                        }
                    }         // for (int i = 0; i < aa.Count; i++)
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate the Good CRC response for the message sent by sink
        /// </summary>
        /// <param name="msgList">Sink messages</param>
        /// <param name="rev">Supported spec revision</param>
        /// <param name="currAMSEle">current AMS element</param>
        /// <param name="msgTesterPkt">Tester message reference</param>
        private void ValidateDUTGoodCRC(List<PDMessage> msgList, PD_Spec_Revision rev, AMSElement currAMSEle, PDMessage msgTesterPkt)
        {
            try
            {
                PDMessage msgGoodCRC = null;
                // The GoodCRC index counts only when it is above 0 and inside the message list.
                // Otherwise msgGoodCRC stays null and the packet goes down the missing path.
                if (currAMSEle.GoodCRCInd < msgList.Count)
                {
                    if (currAMSEle.GoodCRCInd > 0)
                    {
                        msgGoodCRC = msgList[currAMSEle.GoodCRCInd];
                    }
                }
                if (msgGoodCRC == null)
                {
                    // If the ignore list has an entry for the tester packet's global index, this
                    // check gets no missing-GoodCRC error for it.
                    ComValIgnMod currMatchingEle = this.m_ObjValHelper.IgnoreList.GetMatchingElement(msgTesterPkt.ActualGlobalIndex, false,
                    ComValType, false, PDOEnum.Skip_Reserved_Bits, false, AMSName.AMS_FIELD_IGNORE, MsgType.Invalid_Message, MsgType.Invalid_Message);
                    if(currMatchingEle == null)
                    {
                        if (this.TestCase == ComplianceTestEnum.BRGoodCRCStep20B && msgTesterPkt.msgType == MsgType.Reject && msgTesterPkt.sopType==SOP_TYPE.SOP_Prime && msgTesterPkt.IsTesterMsg)
                        {
                            //Skip, because DUT does not send GoodCRC for SOP' messages
                            return;
                        }
                        // A tester Source_Capabilities without a reply is reported only when the
                        // port is not both a Micro-A connector and a DRP dongle. Even then it is
                        // reported only when the TrackPDMode_AppMgr VIF value is absent or not
                        // FAIL. Any other tester packet without a reply is always reported.
                        if (msgTesterPkt!=null && msgTesterPkt.msgType == MsgType.Source_Capabilities && msgTesterPkt.IsTesterMsg)
                        {
                            VIF_Product_Type? _vifVal = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_Product_Type);
                            ConnectorType? ConnectorTy = ModuleHelper.GetVIFNewModel_P1.VifComponents[0].GetStaticPortElement(USB_PD_Module_C2_Enums.ConnectorType);
                            // When the typed ConnectorType lookup gives null, the raw spec value
                            // of the first VIF component is parsed. It is compared only against
                            // Micro_A, so any other number leaves ConnectorTy null. int.Parse
                            // throws on text that is not a number, and that exception reaches
                            // Validate through the rethrow below.
                            if (ConnectorTy == null)
                            {
                                VIFElementType elem = ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements.Find(x => x.Enum == USB_PD_Module_C2_Enums.ConnectorType);
                                if (elem != null)
                                {
                                    if (int.Parse(elem.SpecValue) == (int)ConnectorType.Micro_A)
                                        ConnectorTy = ConnectorType.Micro_A;
                                }
                            }
                            if (ConnectorTy != ConnectorType.Micro_A || _vifVal != VIF_Product_Type.DRP_Dongle)
                            {
                                Status? Mode = m_ObjValHelper.GetVIFValue(USB_PD_Module_C2_Enums.TrackPDMode_AppMgr, ValidationResult);
                                // Skip for Auto 3.0 Device AMS03 Soft Reset
                                if (Mode == null || (Mode != null && Mode != Status.FAIL))
                                {
                                    Err_PacketMissing.AddMessageInd(msgTesterPkt.ActualGlobalIndex);
                                }
                            }
                        }
                        else
                        Err_PacketMissing.AddMessageInd(msgTesterPkt.ActualGlobalIndex);
                    }
                }
                else
                {
                    // A packet sits at the GoodCRC index but is of another type, so it is counted
                    // as a missing GoodCRC, not as a wrong header.
                    if (msgGoodCRC.msgType == MsgType.GoodCRC)
                    {
                       ValidateGoodCRC(rev, msgTesterPkt, msgGoodCRC, currAMSEle);
                    }
                    else
                    {
                        Err_PacketMissing.AddMessageInd(msgTesterPkt.ActualGlobalIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                // The rethrow hands the exception to Validate's catch. There it is logged, and the
                // loops over the remaining sequences and modes stop.
                throw;
            }
        }

        /// <summary>
        /// Verifies whether the good CRC response of  given sink message is valid or not.
        /// </summary>
        /// <param name="rev"></param>
        /// <param name="msgTesterPkt">Message sent by Tester to sink</param>
        /// <param name="msgGoodCRC">Good CRC response sent by sink</param>
        /// <param name="currEle"> SinkResponds field</param>
        private void ValidateGoodCRC(PD_Spec_Revision rev, PDMessage msgTesterPkt, PDMessage msgGoodCRC, AMSElement currEle)
        {
            try
            {
                PDMessage TstrInit = msgTesterPkt;
                PDMessage DUTResp = msgGoodCRC;
                // An element without chunk details is a single packet, so one tester/GoodCRC pair
                // is checked. A chunked message is checked chunk by chunk, each with its own
                // indices, and the msgGoodCRC passed in is not used on that path.
                if (currEle.ChunkDetails.Count == 0)
                {
                    ValidateTimeDifferenceOtherSteps(rev, TstrInit, DUTResp);
                }
                else
                {
                    ValidateAllChunks(rev, msgTesterPkt,  currEle);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex); 
            }
        }

        /// <summary>
        /// This method is called, when the actual tester message requires multiple chunks. 
        /// </summary>
        /// <param name="rev">Supported spec revision value decided</param>
        /// <param name="currEle">current AMS element</param>
        /// <param name="msgTesterPkt">Tester message</param>
        private void ValidateAllChunks(PD_Spec_Revision rev, PDMessage msgTesterPkt, AMSElement currEle)
        {
            try
            {
                List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                for (int i = 0; i < currEle.ChunkDetails.Count; i++)
                {
                    ChunkDetails currchunk = currEle.ChunkDetails[i];
                    // Chunks sent by the DUT are skipped. For each tester chunk, both its packet
                    // index and its GoodCRC index must be above 0, or the whole check is marked FA
                    // with a description naming the tester packet.
                    if (currchunk.IsTesterMsg)
                    {
                        if (currchunk.ObtPDMsgIndex > 0 && currchunk.GoodCRCInd > 0)
                        {
                            ValidateTimeDifferenceOtherSteps(rev, msgList[currchunk.ObtPDMsgIndex], msgList[currchunk.GoodCRCInd]);
                        }
                        else
                        {
                            ValidationResult.UpdateTestResult(TestResult.FA);
                            ValidationResult.UpdateTestDesc(string.Format("{0}: Couldn't get chunk details for {1}{2} sequence",
                                this.TestCase.DeclaredName(), UsbPDHelper.PacketDesc, msgTesterPkt.ActualGlobalIndex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Check 2 time difference. Check data model,  PDO number, Evaluate Step2C, Step2D, Step2E and Step2F,  Step2G and Step2H and current message type,        
        /// </summary>
        /// <param name="rev">PD spec revision  being opted. Help to decide which tuple to use (2.0/3.0)</param>
        /// <param name="TstrInit">Tester message</param>
        /// <param name="DUTResp">SinkResponds field</param>
        private void ValidateTimeDifferenceOtherSteps(PD_Spec_Revision rev, PDMessage TstrInit, PDMessage DUTResp)
        {
            try
            {
                // Both microsecond limits are divided by 1000d, giving milliseconds with their
                // fractions kept. A 1500 us limit becomes 1.5, where integer division would give
                // 1. The timing check runs before the ignore-list lookup, so an ignored packet can
                // still get a timing error.
                var tmValid = m_ObjValHelper.ValidateTimeDiff(null, TstrInit, DUTResp, PDSpecLimits.tInterFrameGapMax_us / 1000d, PDSpecLimits.tTransmit_Max_us / 1000d, false);
                if (!tmValid)
                    Err_1.AddMessageInd(DUTResp.ActualGlobalIndex);
                PDOElement pdoMessageType = null;
                PDOElement PDO = null;
                PDOData header = UsbPDHelper.GetHeaderDetails(DUTResp.Header, DUTResp.sopType, DUTResp.msgType);
                // A matching ignore entry for the Specification_Revision field skips every header
                // check below for this GoodCRC, and only a debug log line is written.
                ComValIgnMod currMatchingEle = this.m_ObjValHelper.IgnoreList.GetMatchingElement(DUTResp.ActualGlobalIndex, false, CommonValTypeEn.GoodCRC_Check,
                    false, PDOEnum.Specification_Revision, false, AMSName.AMS_FIELD_IGNORE,
                    MsgType.Invalid_Message, MsgType.Invalid_Message);
                if (currMatchingEle == null)
                {
                    header.TryGetHeaderMsgElement(PDOEnum.Specification_Revision, out pdoMessageType);
                    // The DUT's Specification Revision value selects the field read next: value 2
                    // reads Extended_Bit, any other value reads Number_of_Data_Objects. If the
                    // lookup returns null, the next access throws and the catch below logs it, so
                    // the remaining header checks are skipped.
                    if (pdoMessageType.ParamValue == 2)
                        header.TryGetHeaderMsgElement(PDOEnum.Extended_Bit, out PDO);
                    else
                        header.TryGetHeaderMsgElement(PDOEnum.Number_of_Data_Objects, out PDO);
                    //If header spec revision is 2, check extended bit else number of data objects
                    if (PDO.ParamValue != 0 || (PDO.PdoType != PDOEnum.Extended_Bit && PDO.PdoType != PDOEnum.Number_of_Data_Objects))
                    {

                        Err_2A.AddMessageInd(DUTResp.ActualGlobalIndex);
                    }
                    // The GoodCRC must echo the Message ID of the packet it acknowledges. For
                    // example, tester ID 5 with DUT ID 4 records an Extended Bit error at the
                    // DUT's index.
                    if (TstrInit.msgID != DUTResp.msgID)
                    {
                        Err_2B.AddMessageInd(DUTResp.ActualGlobalIndex);
                    }
                    //Verify the Evaluate Step2C, Step2D of the message.
                    PDO = Step2C_D(TstrInit, DUTResp, PDO, header, m_ObjConfigHelper.StrmServ.GetAMSList_PortA);

                    // The DUT's Specification Revision element is read again here and passed to
                    // Step2E_F. That method compares it with the revision in the tester's header.
                    header.TryGetHeaderMsgElement(PDOEnum.Specification_Revision, out pdoMessageType);

                    //Verify Evaluate Step2E, Step2F of the message.
                    Step2E_F(rev, TstrInit, DUTResp, pdoMessageType);

                    //Verify the Evaluate Step2G, Step2H of the message.
                    Step2G_H(TstrInit, DUTResp);

                    //Verify current message type
                    if (DUTResp.msgType != MsgType.GoodCRC)
                    {
                        Err_2I.AddMessageInd(DUTResp.ActualGlobalIndex);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PD_Debug, string.Format("Skipped : Index{0} and MsgTy:{1}", DUTResp.ActualGlobalIndex, DUTResp.msgType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region  Update Assertion 1 and Assertion 2 types of validation
        /// <summary>
        /// Updates no supported mode detection description and result
        /// </summary>
        /// <param name="temp"></param>
        private void UpdTstResModeDetInc(bool temp)
        {
            // This flag is the one IsCCLineMsgPresent set in Validate. True marks the overall
            // result and both assertions FA, and false marks all three not tested.
            if (temp) // FA
            {
                ValidationResult.UpdateTestResult(TestResult.FA);
                ValidationResult.UpdateTestDesc(PDValidationHelper.PDModeErrorDescription);

                assertion1.UpdateTestResult(TestResult.FA);
                assertion1.UpdateTestDesc("");

                assertion2.UpdateTestResult(TestResult.FA);
                assertion2.UpdateTestDesc("");
            }
            else
            {
                ValidationResult.UpdateTestResult(TestResult.NT);
                assertion1.UpdateTestResult(TestResult.NT);
                assertion2.UpdateTestResult(TestResult.NT);
            }
        }
        #endregion

        /// <summary>
        /// Validate header PDO cable plug and Power Role based on supported mode/specification revision
        /// </summary>
        /// <param name="msgTesterPkt">Tester Message</param>
        /// <param name="msgGoodCRC">DUT Response to tester message</param>
        /// <param name="pdoExtended">Cable plug bit from GoodCRC Message header</param>
        /// <param name="header">DUT Response message Header</param>
        /// <param name="amsLst">AMS list of the port</param>
        private PDOElement Step2C_D(PDMessage msgTesterPkt, PDMessage msgGoodCRC, PDOElement pdoExtended, PDOData header, List<AtomicMessageSequence> amsLst)
        {
            try
            {
                #region Step2C Step2D
                // On SOP the power role is checked against the tester's role, and the rule depends
                // on the atomic sequence holding the GoodCRC. When no sequence holds it, an empty
                // AtomicMessageSequence is used, so the default rule in VerifyGoodCRCPowerRole
                // applies.
                if (msgGoodCRC.sopType == SOP_TYPE.SOP)
                {
                    var amsCurr = amsLst.GetAMSForMsg(msgGoodCRC.ActualGlobalIndex, false) ?? new AtomicMessageSequence();
                    // In a completed AMS06 sequence, the GoodCRC that answers the Accept must
                    // carry the same power role as the tester packet. Any other GoodCRC in that
                    // sequence gets the range-only rule. If no Accept index is found (-1), nothing
                    // is checked for this GoodCRC.
                    if (amsCurr.m_AMSName == AMSName.AMS06 && amsCurr.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        int obtInd;
                        amsCurr.ExpAMS.GetObtIndex(MsgType.Accept, out obtInd, false, false);
                        if (obtInd != -1)
                        {
                            if (msgGoodCRC.ActualGlobalIndex == amsCurr.ExpAMS.AmsElement[obtInd].GoodCRCInd)
                            {
                                // The Port Power Role bit holds Sink (0) or Source (1); any other value is out of range.
                                if (msgGoodCRC.msgPwrRole > Port_Power_Role.Source || (msgGoodCRC.msgPwrRole != msgTesterPkt.msgPwrRole))
                                {
                                    Err_2C_D.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                                }
                            }
                            else
                            {
                                VerifyGoodCRCPowerRole(amsCurr, msgTesterPkt, msgGoodCRC);
                            }
                        }
                    }
                    else
                    {
                        VerifyGoodCRCPowerRole(amsCurr, msgTesterPkt, msgGoodCRC);
                    }
                }
                else
                {
                    // On SOP' and SOP'' the Cable Plug bit is checked in place of the power role.
                    // A DFP dongle must send 1, and a DRP dongle must send 0 only when
                    // Manage_CAB_FRS_Support is PASS. Any other product type marks the whole check
                    // FA with a missing-VIF description.
                    header.TryGetHeaderMsgElement(PDOEnum.Cable_Plug, out pdoExtended);
                    if (prodType == VIF_Product_Type.DFP_Dongle)
                    {
                        if (pdoExtended.ParamValue != 1)
                        {
                            Err_2C_D.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                            Err_2C_D.AddErrorDescription(string.Format("[B8]:Cable plug Expected:{0} Obtained:{1}", 1, pdoExtended.ParamValue));
                        }
                    }
                    else if (prodType == VIF_Product_Type.DRP_Dongle)
                    {
                        Status? dataVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Manage_CAB_FRS_Support);
                        if (dataVal == Status.PASS)
                        {
                            if (pdoExtended.ParamValue != 0)
                            {
                                Err_2C_D.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                                Err_2C_D.AddErrorDescription(string.Format("[B8]:Cable plug Expected:{0} Obtained:{1}", 0, pdoExtended.ParamValue));
                            }
                        }
                    }
                    else
                    {
                        ValidationResult.UpdateTestResult(TestResult.FA);
                        ValidationResult.UpdateTestDesc("VIF field VIF_Product_Type is missing");
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // For SOP the returned element is the one passed in, unchanged. For other SOP types it
            // is the Cable_Plug element read from the header.
            return pdoExtended;
        }
        /// <summary>
        /// Power Role values above Source are always errors. Inside AMS06 or AMS21 only that range
        /// is checked. In any other sequence the GoodCRC's role must also differ from the tester's,
        /// so tester Source with DUT Source is recorded as an error.
        /// </summary>
        private void VerifyGoodCRCPowerRole(AtomicMessageSequence amsSeq,
            PDMessage msgTesterPkt, PDMessage msgGoodCRC)
        {
            if (amsSeq.m_AMSName == AMSName.AMS06 || amsSeq.m_AMSName == AMSName.AMS21)
            {
                if (msgGoodCRC.msgPwrRole > Port_Power_Role.Source)
                {
                    Err_2C_D.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                }
            }
            else
            {
                if (msgGoodCRC.msgPwrRole > Port_Power_Role.Source
                    || (msgGoodCRC.msgPwrRole == msgTesterPkt.msgPwrRole))
                {
                    Err_2C_D.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                }
            }
        }

        /// <summary>
        /// Method to evaluate spec revision of the given message pair as per the given spec rev steps.
        /// </summary>
        /// <param name="rev">Spec Rev opted</param>
        /// <param name="TstrInit">sent message by tester</param>
        /// <param name="DUTResp">micro responses to message sent</param>
        /// <param name="pdoPDRevision">Spec revision of Microcontroller sent message</param>
        private void Step2E_F(PD_Spec_Revision rev, PDMessage TstrInit, PDMessage DUTResp, PDOElement pdoPDRevision)
        {
            try
            {
                // The revision is read from the tester's own header, not from the mode revision.
                // Tester 1 requires the DUT to answer with 1. Tester 3 is a reserved value and
                // fails the overall result unless an ignore entry matches that index. Tester 0 or
                // 2 only forbids the DUT from answering with 3.
                PDOData header = UsbPDHelper.GetHeaderDetails(TstrInit.Header, TstrInit.sopType, TstrInit.msgType);
                PDOElement PDO = header.GetPDOElement(PDOEnum.Specification_Revision, "");
                if (PDO.PdoType == PDOEnum.Specification_Revision)
                {
                    if (PDO.ParamValue == 1)
                    {
                        if (pdoPDRevision.ParamValue != 1)
                        {
                            Err_2E_F.AddMessageInd(DUTResp.ActualGlobalIndex);
                        }
                    }
                    else if (PDO.ParamValue == 3)
                    {
                        ComValIgnMod currMatchingEle = this.m_ObjValHelper.IgnoreList.GetMatchingElementNew(TstrInit.ActualGlobalIndex, false,
                        CommonValTypeEn.GoodCRC_Check, SkipCondition.Only_When_Msg_Index);
                        if (currMatchingEle != null)
                        {
                            return;
                        }
                        ValidationResult.UpdateTestResult(TestResult.FA);
                        ValidationResult.UpdateTestDesc(string.Format("Specification Revision field of Tester Packet is set to Reserved at {0}{1} {2}.",
                            UsbPDHelper.PacketDesc, TstrInit.ActualGlobalIndex, this.TestCase.DeclaredName()));
                    }
                    else
                    {
                        if (pdoPDRevision.ParamValue == 3)
                        {
                            Err_2E_F.AddMessageInd(DUTResp.ActualGlobalIndex);
                        }
                    }

                }
                else
                {

                    // A tester header without a Specification Revision element fails the overall
                    // result, and the description holds the tester packet's text.
                    ValidationResult.UpdateTestResult(TestResult.FA);
                    ValidationResult.UpdateTestDesc(string.Format("Specification Revision field is missing in Header. {0}{1} ",
                        UsbPDHelper.PacketDesc, TstrInit.ActualGlobalIndex) +
                        this.TestCase.DeclaredName() + " " + TstrInit.ToString());
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Verifies whether message data role check passed for current PD message or not
        /// </summary>
        /// <param name="msgTesterPkt">Tester message</param>
        /// <param name="msgGoodCRC">Good CRC of DUT</param>
        private void Step2G_H(PDMessage msgTesterPkt, PDMessage msgGoodCRC)
        {
            try
            {
                // On SOP the GoodCRC's data role must be set and must differ from the tester's, so
                // tester DFP with DUT DFP is an error. The expected role in the text is DFP when
                // the tester's data role is Source and UFP otherwise. On SOP' and SOP'' the data
                // role must be NEITHER.
                if (msgGoodCRC.sopType == SOP_TYPE.SOP)
                {
                    if (msgGoodCRC.msgDataRole == PD_PORT_Type.NEITHER || (msgTesterPkt.msgDataRole == msgGoodCRC.msgDataRole))
                    {
                        Err_2G_H.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                        var expDatRole = msgTesterPkt.msgDataRole == PD_PORT_Type.Source ? "DFP" : "UFP";
                        var desErrMsg = string.Format("Data Role [Bit[5]] Obt Data Role:{0} and Exp Data Role:{1}", msgGoodCRC.msgDataRole.DeclaredName(), expDatRole);

                        Err_2G_H.AddErrorDescription(desErrMsg);
                    }
                }
                else if (msgGoodCRC.sopType == SOP_TYPE.SOP_Prime || msgGoodCRC.sopType == SOP_TYPE.SOP_DoublePrime)
                {
                    if (msgGoodCRC.msgDataRole != PD_PORT_Type.NEITHER)
                        Err_2G_H.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                }
                else
                {
                    // For any other SOP type only a description is added, and no message index is
                    // added, so this alone does not turn assertion 2 into WA.
                    Err_2G_H.AddErrorDescription(string.Format("Validation for SOP type {0} is not defined", msgGoodCRC.sopType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Get type of message. (Message or Good CRC)
        /// </summary>
        /// <param name="msg">PD Message</param>
        /// <returns>Always false</returns>
        public bool GetMessageofGoodCRCResponse(PDMessage msg)
        {
            // Nothing in the empty try block changes test, so this method returns false for any
            // message.
            bool test = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return test;
        }
        #region Abstract method overrides
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Runs after Validate. An assertion is set to WA when any of its error elements
                // holds a packet index, and to NT otherwise. The missing-GoodCRC element can only
                // raise the overall result to WA, never lower it. Each group is then mapped into
                // its result with the matching packet descriptions.
                if (Err_1.MsgInd.Count == 0)
                {
                    assertion1.UpdateTestResult(TestResult.NT);
                }
                else
                {
                    assertion1.UpdateTestResult(TestResult.WA);
                }
                MapPDPacketandErrorDescToTestResult(assertion1, Err_1);

                PD_Error_Element ele = ErrLstAsrt2.Find(x => x.MsgInd.Count > 0);
                if (ele == null)
                {
                    assertion2.UpdateTestResult(TestResult.NT);
                }
                else
                {
                    assertion2.UpdateTestResult(TestResult.WA);
                }
                MapPDPacketandErrorDescToTestResult(assertion2, ErrLstAsrt2);

                if (Err_PacketMissing.MsgInd.Count > 0)
                {
                    ValidationResult.UpdateTestResult(TestResult.WA);
                }
                MapPDPacketandErrorDescToTestResult(ValidationResult, Err_PacketMissing);
                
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
                // Registers the same error elements that UpdateCommonTestDesc mapped and attaches
                // both assertions under the overall result. Calling this twice would register and
                // attach them twice.
                ObjErrResults_EleLst.AddCommChkElement(Err_1);
                ObjErrResults_EleLst.AddCommChkElement(ErrLstAsrt2);
                ObjErrResults_EleLst.AddCommChkElement(Err_PacketMissing);

                ValidationResult.AddTest(assertion1);
                ValidationResult.AddTest(assertion2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
