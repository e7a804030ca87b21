/*
 * Runs a source-side USB PD test in which the tester sends a Discover Identity request and the
 * module's reply or silence is graded against three reserved-field VIF settings. Configure either
 * relies on the base setup (firmware-implemented mode) or builds a request message and extra
 * post-contract messages before calling the base setup. Validate runs the base checks and stops
 * early when the common assertion check reports a result. In firmware-implemented mode it then
 * walks every supported PD mode and builds one result node per mode through
 * ValidationChanges_FWConfig and Validate_VDM, adding entries to the helper's shared IgnoreList
 * along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_VDM_SRC_2_Invalid_Fields_Discover_Identity : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to Both in the constructor, so the per-mode loop in validation can see PD 2.0 and PD
        /// 3.0 entries.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// class for PD2.0b Test- Test packet Validation for a valid SOP (non zero HIF 114, 113, 9) - SRC
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_VDM_SRC_2_Invalid_Fields_Discover_Identity(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.Both;
            // This flag picks the Configure path and decides whether Validate runs the per-mode
            // checks at all.
            IsFWImple = (AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl);
        }
        /// <summary>
        /// Function to implement the Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // Registered with the PD2 helper before the branch, so both configuration paths
                // carry the same tester-field settings.
                TesterFields_Validation objvalFld = new TesterFields_Validation(1, m_ObjConfHelp.m_iDualRolePower, 0);
                m_ObjPD2Helper.UpdateTesterField_BU_Validation(objvalFld);

                // In this path no request message or message group is built here, and retVal stays
                // true.
                if (this.IsFWImple)
                {
                    retVal = true;
                    base.Configure();
                }
                else
                {
                    // The request message must be stored on the config helper before
                    // base.Configure runs, so the base setup can pick it up.
                    RequestMessage objMsg = new RequestMessage(false);
                    objMsg.AddFixedVariableRequestDataObj(10u, 10u, 1u, false, true, true, false, false, false);
                    m_ObjConfHelp.ReqMsg = objMsg;

                    // Runs before base.Configure so the extra message groups are already in place
                    // when the base setup starts.
                    this.ConstructAfterPDCMessageGroup();
                    retVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // Any exception during setup reports the configuration as failed instead of
                // propagating.
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Function to Construct after message PDC configuration details
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Edits two of the config helper's message groups while tester communication is
            // switched off, then switches it back on. The DR swap reject message goes into the
            // before-BU group; two SOP messages go into the after-contract group, and that group
            // is written back at the end.
            bool retVal = true;
            try
            {
                ///Disable Tester comm intially 
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Both groups are fetched once and filled through msgList.Add; only the
                // after-contract group is assigned back at the end of the try block.
                FwMsgGrp objTstRdyMsg = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgGrp objFwMsgGrpsnkTstPktRxExpectInvalid = this.m_ObjConfHelp.MessageGroup_Before_BU;

                FwMsgCfg objDiscMsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                objDiscMsg.TxTimer = 5;
                // The DR swap reject is configured first, and the PD controller's data buffer is
                // copied into the message right after, so the message takes whatever that buffer
                // holds at this point.
                this.m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.Reject);
                objDiscMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                objFwMsgGrpsnkTstPktRxExpectInvalid.msgList.Add(objDiscMsg);

                // The same configure-then-copy order applies here: the sink error-case VDM packets
                // are configured before m_databuffer_PDC is read into this message.
                FwMsgCfg objFwMsgToSrc = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                this.m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets_ForErrorCase();
                objFwMsgToSrc.TxTimer = 100;
                objFwMsgToSrc.RxExpTimer = 100;
                objFwMsgToSrc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                // Added to the after-contract group ahead of the hand-built message below, so the
                // list keeps that order.
                objTstRdyMsg.msgList.Add(objFwMsgToSrc);

                ////PD2.0 , Only invalid request message should be sent from C2
                objFwMsgToSrc = new FwMsgCfg(false, false, SOP_TYPE.SOP, false);
                objFwMsgToSrc.TxTimer = 50;
                objFwMsgToSrc.RxExpTimer = 50;
                // The header and payload of this message are set directly, not from the controller
                // buffer. The upper half of the payload word, 0xEEEE, is the value Validate_VDM
                // expects back in a NAK's VDM header.
                objFwMsgToSrc.UpdateHeader(0x104F, 1, 1, false);
                objFwMsgToSrc.UpdatePayload((new List<uint> { 0xEEEE8001u }));
                objTstRdyMsg.msgList.Add(objFwMsgToSrc);

                // If an exception is thrown before this line, the group is not written back and
                // tester communication stays disabled.
                this.m_ObjConfHelp.MessageGroup_AfterPDC = objTstRdyMsg;
                ///Enable Tester Comm so that after FW starts VBUS will be enabled to send
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Function to implement the Validate functionality
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            //Create Test Case Result Container
            PDTestResult retVal = new PDTestResult(TestValidationPriority.NA);
            // When the common assertion check returns true, the container is returned with only
            // what that check wrote. The per-mode checks run only in firmware-implemented mode.
            try
            {
                base.Validate();

                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retVal))
                {
                    return retVal;
                }

                if (this.IsFWImple)
                {
                    this.ValidationChanges_FWConfig(retVal);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds one child result per supported PD mode. The mode dictionary is read by key with
        /// cnt, so its keys must run 0 to Count-1. A missing key throws, the catch logs it, and the
        /// remaining modes are skipped.
        /// </summary>
        private void ValidationChanges_FWConfig(PDTestResult retVal)
        {
            try
            {
                List<AtomicMessageSequence> amsLstA = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dicPDIndexVal = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                int iStAMS = 0, iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.MAXNoOfSupportedRevision;

                for (int cnt = 0; cnt < dicPDIndexVal.Count; cnt++)
                {
                    iStAMS = -1; iSpAMS = -1;
                    rev = dicPDIndexVal[cnt].rev;
                    // Finds the AMS start and stop indices that belong to this mode's slice of the
                    // port A AMS list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(cnt, out iStAMS, out iSpAMS, amsLstA);

                    ////Get packet st and sp Indx
                    int iStPkt = 0, iSpPkt = 0;
                    List<PDMessage> msgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Finds the packet start and stop indices for the same mode within the port A
                    // message list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(cnt, out iStPkt, out iSpPkt, msgLst);

                    ////Create Current iteration details based on assertion
                    CurrentIterationDetails objCurrentIterationData = new CurrentIterationDetails(msgLst, iStPkt, iSpPkt, amsLstA, iStAMS, iSpAMS);

                    // A new entry with index -1 is added on every pass, so the shared IgnoreList
                    // gains one Discover ID ACK entry for each mode.
                    ComValIgnMod objIgnoreTstPkt = new ComValIgnMod(-1, true, CommonValTypeEn.IsHeaderAct, false, null, false,
                         AMSName.DiscoverID, MsgType.DATA_VDM, VDM_CMD.ACK_CMD_TYPE, VDM_CMD_Type.RESPONSE);
                    m_ObjPD2Helper.IgnoreList.Add(objIgnoreTstPkt);

                    // The mode node takes the condition name, and its single child check is filled
                    // by Validate_VDM before it is attached.
                    PDTestResult objTemp = new PDTestResult(" ", "");
                    PDTestResult st1_Intruppt = new PDTestResult(string.Format("{0} Response Check", VDM_CMD.DISCOVER_IDENTITY.DeclaredName()), "TEST.PD.VDM.SRC.2#1");
                    objTemp.TestName = dicPDIndexVal[cnt].TestConditionName;
                    Validate_VDM(objTemp, st1_Intruppt, objCurrentIterationData, rev);
                    objTemp.AddTest(st1_Intruppt);

                    retVal.AddTest(objTemp);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades one mode's Discover Identity exchange into st1_Intruppt. A VIF problem gives NA.
        /// A missing sink-initiated AMS gives Fail, the only Fail outcome here. Otherwise the
        /// result depends on whether the module replied, what it replied with, and whether all
        /// three reserved-field VIF values are ActiveLow.
        /// </summary>
        public void Validate_VDM(PDTestResult objTestCase, PDTestResult st1_Intruppt, CurrentIterationDetails objCurrentIterationData, PD_Spec_Revision rev)
        {
            try
            {
                int iStAMS = objCurrentIterationData.iStAmsList, iSpAMS = objCurrentIterationData.iSPAmsList;
                List<PDMessage> msgLst = objCurrentIterationData.msgList;

                #region Get VIF fields value
                // These values are nullable. A null never equals Create_Issue, so it passes the
                // gate below, but it also makes bVIFFieldSetTo0 false.
                Status? vifRsv13LuN2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN2);
                Status? vifRsv13LuN1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN1);
                Status? vifMbz1LuN5 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_ReservedMBZ1_LuN5_4_Val);

                // If any of the three fields is Create_Issue, the check is NA and returns before
                // the request-message fields are validated.
                if (vifRsv13LuN2 == Status.Create_Issue ||
                     vifRsv13LuN1 == Status.Create_Issue ||
                     vifMbz1LuN5 == Status.Create_Issue)
                {
                    st1_Intruppt.UpdateTestResult(TestResult.NA);
                    st1_Intruppt.UpdateTestDesc(string.Format("Check the VIF field {0}. {1}. and {2} in VIF and re-run the test case, if required", USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN2.DeclaredName(), USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN1.DeclaredName(), USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_ReservedMBZ1_LuN5_4_Val.DeclaredName()), -1, false);
                    return;
                }
                #endregion

                // Request-message field checks go to the mode node, not to the Discover Identity
                // check.
                m_ObjPD2Helper.ValidateReqMsgFields(objTestCase, iStAMS, iSpAMS, msgLst);
                #region Sink initiates the Discover Identity message
                int m_iCheck = 1, iStEx = 0, iSpEx = 0;
                // Searches this iteration's AMS list for check 1 using the sink-initiated Discover
                // ID sequence name.
                AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(st1_Intruppt, m_iCheck, objCurrentIterationData, out iStEx, out iSpEx, AMSName.VDMDiscoverId_SinkInit);
                #endregion

                // Only a match named VDMDiscoverId_SinkInit is treated as the expected sequence; a
                // null or any other AMS falls through to Fail.
                if (ams != null && ams.m_AMSName == AMSName.VDMDiscoverId_SinkInit)
                {
                    #region Dependent check on the VIF reserved field values
                    // True only when all three are ActiveLow; for example ActiveLow, ActiveLow and
                    // null gives false.
                    bool bVIFFieldSetTo0 = ((vifRsv13LuN2 == Status.ActiveLow) &&
                         (vifRsv13LuN1 == Status.ActiveLow) &&
                         (vifMbz1LuN5 == Status.ActiveLow));
                    // The first AMS element's message index is marked ToBeIgnored, so common
                    // validation skips that matched message.
                    int iPDIndex = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    ComValIgnMod objIgnoreDiscID = new ComValIgnMod(iPDIndex, false, CommonValTypeEn.ToBeIgnored, false, null, false, AMSName.VDMDiscoverId_SinkInit, MsgType.DATA_VDM, VDM_CMD.ACK_CMD_TYPE, VDM_CMD_Type.RESPONSE);
                    m_ObjPD2Helper.IgnoreList.Add(objIgnoreDiscID);
                    #endregion

                    ////Check the command type of the second packet
                    PDMessage vdmResp = null;
                    // A single element means only the request was matched and no reply was paired
                    // with it. In that case only PD 2.0 and PD 3.0 write a result; any other
                    // revision leaves the check untouched.
                    if (ams.ExpAMS.AmsElement.Count == 1)
                    {
                        if (rev == PD_Spec_Revision.PD_Rev_2_0)
                        {
                            // Under PD 2.0, silence passes only when all three VIF fields are
                            // ActiveLow; otherwise it is NA.
                            st1_Intruppt.UpdateTestResult(bVIFFieldSetTo0 ? TestResult.Pass : TestResult.NA);
                            st1_Intruppt.UpdateTestDesc(string.Format("{0} ignored response message for the {1} initiated {2} message ", OriginType.P_Module.DeclaredName(), OriginType.Tester.DeclaredName(), VDM_CMD.DISCOVER_IDENTITY.DeclaredName()) +
                                string.Format("and the VIF values {0} : {1} . {2} : {3} and {4} :{5}", USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN2.DeclaredName(), vifRsv13LuN2?.DeclaredName(), USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN1.DeclaredName(), vifRsv13LuN1?.DeclaredName(),
                                USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_ReservedMBZ1_LuN5_4_Val.DeclaredName(), vifMbz1LuN5?.DeclaredName()), -1, false);
                        }
                        else if (rev == PD_Spec_Revision.PD_Rev_3_0)
                        {
                            // Under PD 3.0, silence is always NA whatever the VIF values are.
                            st1_Intruppt.UpdateTestResult(TestResult.NA);
                            st1_Intruppt.UpdateTestDesc(string.Format("{0} ignored response message for the {1} initiated {2} in {3} Mode", OriginType.P_Module.DeclaredName(), OriginType.Tester.DeclaredName(), VDM_CMD.DISCOVER_IDENTITY.DeclaredName(), PD_Spec_Revision.PD_Rev_3_0.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        // The second element holds the module's reply. A negative index means no
                        // message was matched, so vdmResp stays null and the no-response branch
                        // below is taken.
                        iPDIndex = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        vdmResp = (iPDIndex >= 0) ? this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iPDIndex] : null;

                        if (vdmResp != null)
                        {
                            // A Soft Reset counts only under PD 3.0 and passes only with all VIF
                            // fields ActiveLow. Under PD 2.0 it goes on to the NAK test.
                            if (vdmResp.msgType == MsgType.SOFT_RESET && rev == PD_Spec_Revision.PD_Rev_3_0)
                            {
                                st1_Intruppt.UpdateTestResult(bVIFFieldSetTo0 ? TestResult.Pass : TestResult.NA);
                                st1_Intruppt.UpdateTestDesc(string.Format("{0} sent {1} message for the {2} initiated {3} message ", OriginType.P_Module.DeclaredName(), vdmResp.msgType.DeclaredName(), OriginType.Tester.DeclaredName(), VDM_CMD.DISCOVER_IDENTITY.DeclaredName()) +
                                    string.Format("and the VIF values {0} : {1} . {2} : {3} and {4} :{5} . Protocol index {6}.", USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN2.DeclaredName(), vifRsv13LuN2?.DeclaredName(), USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN1.DeclaredName(), vifRsv13LuN1?.DeclaredName(),
                                        USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_ReservedMBZ1_LuN5_4_Val.DeclaredName(), vifMbz1LuN5?.DeclaredName(), vdmResp.ActualGlobalIndex), -1, false);
                            }
                            else if (vdmResp.vdmCmdType == VDM_CMD_Type.NAK)
                            {
                                // The SVID is checked only when the VIF fields are not all
                                // ActiveLow; a NAK with all of them ActiveLow is NA.
                                if (!bVIFFieldSetTo0)
                                {
                                    // This assumes the NAK carries at least one data object. An
                                    // empty list throws, the catch logs it, and the check keeps no
                                    // result.
                                    PDOData vdmHeader = vdmResp.PdoList[0];
                                    PDOElement vif = vdmHeader.GetPDOElement(PDOEnum.VIF_PCVDM_StVDMHeaderParam_VIF, "");

                                    uint respVal = vif.ParamValue;
                                    // The upper 16 bits of the VDM header VIF parameter are compared
                                    // with the tester's SVID; for example, 0xEEEE8001 shifted right
                                    // by 16 gives 0xEEEE.
                                    uint tstSVID = (respVal >> 16) & 0xFFFF;
                                    // A mismatched SVID gives NA, not Fail.
                                    st1_Intruppt.UpdateTestResult((tstSVID == 0xEEEE) ? TestResult.Pass : TestResult.NA);
                                    st1_Intruppt.UpdateTestDesc(string.Format("{0} responded with {1} {2} and replied with SVID : {3}. Expected : 0xEEEE. Protocol index {4}.", OriginType.P_Module.DeclaredName(), vdmResp.vdmCmd.DeclaredName(), vdmResp.vdmCmdType.DeclaredName(), tstSVID.ToString(), vdmResp.ActualGlobalIndex), -1, false);
                                }
                                else
                                {
                                    st1_Intruppt.UpdateTestResult(TestResult.NA);
                                    st1_Intruppt.UpdateTestDesc(string.Format("{0} respond with {1} at protocol index {2} but the VIF fields the VIF values {3} : {4} . {5} : {6} and {7} :{8} . Protocol index {9} .", OriginType.P_Module.DeclaredName(), vdmResp.vdmCmdType.DeclaredName(), vdmResp.ActualGlobalIndex,
                                        USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN2.DeclaredName(), vifRsv13LuN2?.DeclaredName(), USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_RSV13_LuN1.DeclaredName(), vifRsv13LuN1?.DeclaredName(),
                                        USB_PD_Module_C2_Enums.VIF_PCVDM_SOP_HIF_ReservedMBZ1_LuN5_4_Val.DeclaredName(), vifMbz1LuN5?.DeclaredName(), vdmResp.ActualGlobalIndex), -1, false);
                                }
                            }
                            else
                            {
                                // Any reply that is neither a PD 3.0 Soft Reset nor a NAK is NA.
                                st1_Intruppt.UpdateTestResult(TestResult.NA);
                                st1_Intruppt.UpdateTestDesc(string.Format("{0} responded with {1} message. Protocol index {2}.", OriginType.P_Module.DeclaredName(), vdmResp.msgType.DeclaredName(), vdmResp.ActualGlobalIndex), -1, false);
                            }
                        }
                        else
                        {
                            // The AMS had a second element but no message was matched to it, so
                            // the check is NA.
                            st1_Intruppt.UpdateTestResult(TestResult.NA);
                            st1_Intruppt.UpdateTestDesc(string.Format("{0} failed to respond to the {1} message at AMS index {2}.", OriginType.P_Module.DeclaredName(), OriginType.Tester.DeclaredName(), ams.AmsIndex), -1, false);
                        }
                    }
                }
                else
                {
                    // Reached when no AMS was found or the match had a different sequence name.
                    st1_Intruppt.UpdateTestResult(TestResult.Fail);
                    st1_Intruppt.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), VDM_CMD.DISCOVER_IDENTITY.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so st1_Intruppt keeps whatever it held when the
                // exception was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
