/*
 * Checks a captured USB Power Delivery message trace against expected exchanges and records the
 * outcome on test result objects. One check finds a tester Request for a given PDO position and
 * occurrence, then walks the UUT's Accept and PS_RDY replies and the GoodCRC acknowledgements
 * around them. Other checks compare whether the UUT starts Discover Identity with the VIF
 * 'Attempts to Discover SOP' field, confirm that a Discover Identity ACK answers a tester request,
 * and compare average Port A VBUS voltage over a time window with the vSafe5V minimum. The message
 * searches read the captured CC line lists held by m_StrmServ, through GetDesiredAMS and
 * objHelper.
 */
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System;
using System.Windows.Forms;
using TestCaseHelper;
using System.Linq;
using System.Windows.Documents;
using NorveVo.AMS_validation;
using VIFComponent = SelvaDex.VIFComponentModel;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
   {
        /// <summary>
        /// Scans MsgList from iStInd and returns a ReturnStatus whose Status, PDCtestRes and error
        /// text report how far the Request/Accept/PS_RDY exchange got. The matched messages come
        /// back through the out parameters.
        /// </summary>
        public ReturnStatus ValidateRequestAms(List<PDMessage> MsgList, int PDOInd, out PDMessage ReqMsg, out PDMessage AcceptMsg, out PDMessage PSRdyMsg, int iOccurrence, int iStInd = 0)
        {
            ReturnStatus objstate = new ReturnStatus(false);
            // The out messages start as empty instances, so callers get non-null objects even when
            // nothing matches.
            ReqMsg = new PDMessage();
            AcceptMsg = new PDMessage();
            PSRdyMsg = new PDMessage();
            try
            {
                bool bAcceptmsgFnd = false;
                bool bPsRdyGcFnd = false;
                bool bReqGcFnd = false;
                // These two flags mark the tester's GoodCRC after the UUT's Accept and after the
                // UUT's PS_RDY.
                bool bChkAcceptPausedreig = false;
                bool bChkreqPausedreig = false;
                bool breqtesterfnd = false;
                // Counts matching requests already skipped, so that the occurrence given by
                // iOccurrence can be selected.
                int iPDOCounter = 0;
                if (iStInd < 0)
                    iStInd = 0;
                for (int li_index = iStInd; li_index < MsgList.Count; li_index++)
                {
                    // Updated on every pass, so on return it holds the index where the scan
                    // stopped, and a caller can resume from there.
                    objstate.iPrevmsgInd = li_index;
                    // Only Normal category messages take part; other categories are passed over
                    // without changing any stage flag.
                    if (MsgList[li_index].m_MsgCategory == MsgCatagory.Normal)
                    {
                        PDMessage objMessage = MsgList[li_index];
                        // A Hard Reset ends the scan, and the result is judged from whichever
                        // stages were already reached.
                        if (objMessage.msgType == MsgType.Hard_Reset)
                        {
                            break;
                        }
                        if (!breqtesterfnd)
                        {
                            if (objMessage.msgType == MsgType.Request && objMessage.IsTesterMsg == true)
                            {
                                if ((li_index + 1) >= MsgList.Count)
                                {
                                    break;
                                }
                                PDMessage objPdMsg = MsgList[li_index + 1];
                                // In a run of consecutive tester Requests only the last one is
                                // considered. For example, with tester Requests at indices 10 and
                                // 11, index 10 is skipped and index 11 is checked.
                                if (objPdMsg.msgType == MsgType.Request && objPdMsg.IsTesterMsg == true)
                                    continue;
                                PDOElement objPDO = null;
                                UsbPDHelper.TryGetPayloadMsgElement(objMessage.PdoList, PDOEnum.DO_ObjectPosition, out objPDO);
                                if (objPDO.DecValue == PDOInd)
                                {
                                    // Earlier matches are skipped until the counter reaches
                                    // iOccurrence. With iOccurrence 0 the first match is taken;
                                    // with 1 the first match raises the counter to 1 and the
                                    // second match is taken.
                                    if (iPDOCounter < iOccurrence)
                                    {
                                        iPDOCounter++;
                                        continue;
                                    }
                                    ReqMsg = objMessage;
                                    breqtesterfnd=true;
                                }
                            }
                        }

                        // The request that just matched falls into this block in the same
                        // iteration, where the tester-Request branch of the first stage simply
                        // continues.
                        if (breqtesterfnd)
                        {
                            if (!bReqGcFnd)
                            {
                                // First stage: the Request must be acknowledged by a GoodCRC or by
                                // a UUT message of Unknown type. Repeated tester Requests are
                                // tolerated, and any other message ends the scan.
                                if (objMessage.msgType == MsgType.Goodcrc || (objMessage.msgType == MsgType.Unknown && objMessage.IsTesterMsg == false))
                                {
                                    bReqGcFnd = true;
                                    continue;
                                }
                                else if (objMessage.msgType == MsgType.Request && objMessage.IsTesterMsg == true)
                                    continue;
                                else
                                    break;
                            }
                            if (!bAcceptmsgFnd)
                            {
                                // The next Normal message must be an Accept from the UUT, or the
                                // scan ends.
                                if (objMessage.msgType == MsgType.Accept && objMessage.IsTesterMsg == false)
                                {
                                    AcceptMsg = objMessage;
                                    bAcceptmsgFnd = true;
                                    continue;
                                }
                                else
                                    break;
                            }
                            if (!bChkAcceptPausedreig)
                            {
                                // Waits for the tester's GoodCRC to the Accept, tolerating
                                // repeated UUT Accepts.
                                if (objMessage.msgType == MsgType.Goodcrc && objMessage.IsTesterMsg == true)
                                {
                                    bChkAcceptPausedreig = true;
                                    continue;
                                }
                                else if (objMessage.msgType == MsgType.Accept && objMessage.IsTesterMsg == false)
                                    continue;
                                else
                                    break;
                            }
                            if (!bPsRdyGcFnd)
                            {
                                // The UUT's PS_RDY must come next.
                                if (objMessage.msgType == MsgType.PS_RDY && objMessage.IsTesterMsg == false)
                                {
                                    PSRdyMsg = objMessage;
                                    bPsRdyGcFnd = true;
                                    continue;
                                }
                                else
                                    break;
                            }
                            if (!bChkreqPausedreig)
                            {
                                // The tester's GoodCRC to PS_RDY completes the exchange and stops
                                // the scan. A repeated PS_RDY from the UUT is tolerated while
                                // waiting.
                                if (objMessage.msgType == MsgType.Goodcrc && objMessage.IsTesterMsg == true)
                                {
                                    bChkreqPausedreig = true;
                                    break;
                                }
                                else if (objMessage.msgType == MsgType.PS_RDY && objMessage.IsTesterMsg == false)
                                    continue;
                                else
                                    break;
                            }
                            if (bReqGcFnd)
                            {
                                if (objMessage.msgType == MsgType.Request)
                                {
                                    break;
                                }
                                else if (objMessage.msgType == MsgType.Accept || objMessage.msgType == MsgType.PS_RDY || objMessage.msgType == MsgType.Goodcrc)
                                    continue;
                                else
                                    break;
                            }
                        }

                    }

                }

                // Each flag can only be set after the ones before it, so the first false flag
                // tells at which stage the exchange stopped.
                if (!bReqGcFnd || !bChkAcceptPausedreig || !bChkreqPausedreig)
                {
                    if (!bReqGcFnd)
                    {
                        // A missing Request or a missing acknowledgement is reported as Skip, not
                        // Fail. If no request matched, ReqMsg is still the empty instance whose
                        // index is reported.
                        objstate.PDCtestRes = TestResult.Skip;
                        objstate.Status = false;
                        objstate.UpdateError(String.Format("Tester failed to send the {0} message at the packet# index {1}.", MsgType.Request.DeclaredName(), ReqMsg.ActualGlobalIndex));
                    }
                    else
                    {

                        if (!bChkAcceptPausedreig)
                        {
                            // The Accept or its tester GoodCRC is missing, so the UUT is failed.
                            objstate.PDCtestRes = TestResult.Fail;
                            objstate.Status = false;
                            objstate.UpdateError(String.Format("UUT failed to send the {0} message at the packet# index {1}", MsgType.Accept.DeclaredName(), ReqMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            // The PS_RDY or its tester GoodCRC is missing. The reported index is
                            // the Accept's.
                            objstate.PDCtestRes = TestResult.Fail;
                            objstate.Status = false;
                            objstate.UpdateError(String.Format("UUT failed to send the {0} message at the packet# index {1}", MsgType.PS_RDY.DeclaredName(), AcceptMsg.ActualGlobalIndex));

                        }


                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Before, "Messages count:" + MsgList.Count.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Before, "Start Msg Index:" + iStInd.ToString());
                    // The labels bAccGcFnd and bPsRdyGcFnd print the two tester-GoodCRC flags, not
                    // the flags of the same name.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Before,
                        String.Format("bReqGcFnd {0} bAccGcFnd {1}  bPsRdyGcFnd {2}",
                        bReqGcFnd,
                        bChkAcceptPausedreig, bChkreqPausedreig));
                }
                else
                {
                    // Every stage completed, and the result passes only when both captured reply
                    // messages are non-null.
                    if (AcceptMsg == null || PSRdyMsg == null)
                    {
                        objstate.PDCtestRes = TestResult.Skip;
                        objstate.Status = false;
                        objstate.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                    }
                    else
                    {
                        objstate.PDCtestRes = TestResult.Pass;
                        objstate.Status = true;
                    }

                }



            
            }
            catch (Exception ex)
            {
                // Only Status and the error text are set here; PDCtestRes keeps whatever value it
                // already had.
                objstate.Status = false;
                objstate.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Before, "PD2_CTS_Factory_C1-> GetRequestSequenceMsgs()" + ex);
            }
            return objstate;
        }
        /// <summary>
        /// To Update the Invalid Specification Revision.
        /// </summary>
        /// <param name="objTestCase"></param>
        public void Update_InValidSpecRevision(PDTestResult objTestCase)
        {
            try
            {
                // The result is set before the description. An exception is only logged and is not
                // passed to the caller.
                objTestCase.UpdateTestResult(TestResult.Skip);
                objTestCase.UpdateTestDesc("Invalid Specification Revision");

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }


        }         
        /// <summary>
        /// Validate Vif check and Discover Identity 
        /// </summary>
        /// <param name="st_VifCheck"></param>
        /// <param name="stIndex"></param>
        /// <param name="spIndex"></param>
        /// <returns></returns>
        public bool Validate_VDM_VIf_Check(PDTestResult st_VifCheck, int stIndex, int spIndex)
        {
            // Stays true only when the UUT's Discover Identity exchange is found, the following
            // PS_RDY check runs, and the VIF field says Yes.
            bool res = true;
            try
            {
                double dTim_Diff = 0;
                bool isMsgFound = false;
                PDMessage Actual_Message = null;
                bool bIsAttemptSOP_fieldYes = false;

                #region VIF Report File Reading
                // Get the PDC IO Port - VIF Component.  
                VIFComponent objVifCompModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                // Get the Static Port Element - VIF Element  
                Status vifStatus = objVifCompModel.GetStaticPortElement(USB_PD_Module_C2_Enums.VDM_FW_V2_Attempts_to_Discover_SOP);
                // A pass status from the VIF element means Yes and fail means No. Any other status
                // marks the result Fail with a hint about the field, but the check goes on with
                // the flag false, which is the same as No.
                if (vifStatus == Status.pass)
                    bIsAttemptSOP_fieldYes = true;
                else if (vifStatus == Status.fail)
                    bIsAttemptSOP_fieldYes = false;
                else
                {
                    st_VifCheck.UpdateTestDesc("Check field 'Attempts_Discov_SOP' in VIF ");
                    st_VifCheck.UpdateTestResult(TestResult.Fail);
                }
                #endregion
                #region Checking VDM Discover ID sequence
                // Looks between stIndex and spIndex for the UUT-initiated Discover Identity
                // sequence on SOP.
                GetDesiredAMS_Param objPDCDiscoverReq = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.PDC_Discover_Ident_R, SOP_TYPE.SOP);
                AtomicMessageSequence objPDCDiscoverReqAMS = GetDesiredAMS(objPDCDiscoverReq);
                if (objPDCDiscoverReqAMS != null)
                {
                    #region Tester Discover ID with SS => Tester VDM Request received                           
                    // The last element of the expected sequence gives the index of the message in
                    // the Port A total message list. That message is mapped into the result's
                    // packet details.
                    int GCindex = objPDCDiscoverReqAMS.ExpAMS.AmsElement[objPDCDiscoverReqAMS.ExpAMS.AmsElement.Count - 1].ObtainedPDMsgIndex;
                    Actual_Message = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[GCindex];
                    isMsgFound = true;
                    st_VifCheck.MapPacketDetails(Actual_Message);
                    #endregion
                }
                else
                {
                    #region Tester Discover ID with OS => No PDC AMS found           
                    // With no sequence found, the outcome depends only on the VIF field: No passes
                    // and Yes fails. Both cases return false, so the PS_RDY check below does not
                    // run.
                    if (!bIsAttemptSOP_fieldYes)
                    {
                        st_VifCheck.UpdateTestDesc("UUT does not send Discover ID, VIF field Attemp_to_Discover_SOP is NO");
                        st_VifCheck.UpdateTestResult(TestResult.Pass);
                    }
                    else if (bIsAttemptSOP_fieldYes)
                    {
                        st_VifCheck.UpdateTestDesc("UUT failed to send Discover ID, but VIF field Attemp_to_Discover_SOP is YES");
                        st_VifCheck.UpdateTestResult(TestResult.Fail);
                    }
                    return false;
                    #endregion
                }
                #endregion
                #region To Check VIF 10 second check through VDM sequence Discover ID
                ValidateMsgSeq objmessage = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_READY);
                // Finds the PS_RDY tied to the sink-ready state on SOP among the CC line messages.
                PDMessage objDisReqOsMsg = this.objHelper.Get_PDMessage(m_StrmServ.GetCCLineMsg, objmessage, SOP_TYPE.SOP);
                if (objDisReqOsMsg != null)
                {
                    #region Check the time diff between Discover ID Request By UUT to PD RDY
                    // Start time of the Discover Identity message minus stop time of PS_RDY. For
                    // example, 12.0 minus 2.0 gives 10.0.
                    if (Actual_Message != null) { dTim_Diff = Actual_Message.dStartTime - objDisReqOsMsg.dStopTime; }
                    #endregion
                    #region VIF field 'Attempts_Discov_SOP' is YES and the UUT sent Discover Identity Request
                    // Reaching here means the sequence was found, so isMsgFound is true. A Yes
                    // field passes with res true, and a No field, including an unreadable one,
                    // falls to the branch that fails and sets res false.
                    if (bIsAttemptSOP_fieldYes && (isMsgFound))
                    {
                        st_VifCheck.UpdateTestResult(TestResult.Pass);
                    }
                    #endregion
                    #region VIF field 'Attempts_Discov_SOP' is NO and the UUT did not send Discover Identity Request
                    if (!bIsAttemptSOP_fieldYes && (!isMsgFound))
                    {
                        st_VifCheck.UpdateTestResult(TestResult.Pass);
                        st_VifCheck.UpdateTestDesc("Attempts_Discov_SOP = No and the UUT does not send Discover Identity Request message ");
                        return false;
                    }
                    #endregion
                    #region VIF field 'Attempts_Discov_SOP' is YES but the UUT failed to send Discover Identity Request
                    if (bIsAttemptSOP_fieldYes && (!isMsgFound))
                    {
                        st_VifCheck.UpdateTestDesc("UUT does not send Discover Identity Request message after 10 second but Attempts_Discov_SOP in VIF is YES ");
                        st_VifCheck.UpdateTestResult(TestResult.Fail);
                        res = false;
                    }
                    #endregion
                    #region VIF field 'Attempts_Discov_SOP' is NO but the UUT sent Discover Identity Request
                    else if (!bIsAttemptSOP_fieldYes && (isMsgFound))
                    {
                        st_VifCheck.UpdateTestDesc("UUT sent Discover Identity Request message but Attempts_Discov_SOP in VIF is NO ");
                        st_VifCheck.UpdateTestResult(TestResult.Fail);
                        res = false;
                    }
                    #endregion
                    else
                    {
                        st_VifCheck.UpdateTestResult(TestResult.Pass);
                    }       
                }
                else
                {                    
                    // Without the PS_RDY the timing cannot be related, so the check is skipped and
                    // reports false.
                    st_VifCheck.UpdateTestDesc("Check the PDC AMS sequence");
                    st_VifCheck.UpdateTestResult(TestResult.Skip);
                    res = false;
                }
                #endregion
            }
            catch (Exception Ex)
            {
                res = false;
                LogExceptionIntoDebugLogger(Ex);
            }
            return res;
        }
        /// <summary>
        /// Non-Cable VDM. Validate DiscoverID payload responses.
        /// </summary>
        /// <param name="objDiscover_ID"></param>
        /// <param name="stIndex"></param>
        /// <param name="spIndex"></param>
        /// <param name="soptype"></param>
        /// <returns></returns>
        public bool Validate_DiscoverID(PDTestResult objDiscover_ID, int stIndex, int spIndex, SOP_TYPE soptype)
        {
            // True only when the tester's Discover Identity sequence is found and an ACK response
            // follows it.
            bool res = true;
            try
            {
                int actindex = 0;
                // The tester sequence is always searched on SOP. The soptype argument is used only
                // for the response search below.
                GetDesiredAMS_Param objPDCDiscoverReq = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.PDC_Discover_Ident_R, SOP_TYPE.SOP);
                AtomicMessageSequence objPDCDiscoverReqAMS = GetDesiredAMS(objPDCDiscoverReq, true);
                if (objPDCDiscoverReqAMS != null)
                {
                    // The first element of the expected sequence anchors the search, which starts
                    // one message after its MsgInd.
                    int GCindex = objPDCDiscoverReqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage GCMessage = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[GCindex];
                    
                    int GCindex1 = objPDCDiscoverReqAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage GCMessage1 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[GCindex1];

                    // Expects a Discover Identity VDM with a responder ACK on the requested SOP
                    // type.
                    ValidateMsgSeq objmessage = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.Responder_ACK, true, 0, soptype, 0, MsgType.Vdm);
                    PDMessage DiscoverIDRsnd = this.objHelper.GetPDMsgResponseFromList(m_StrmServ.GetCCLineMsg, GCMessage.MsgInd + 1, objmessage, out actindex, true, true);
                    if (DiscoverIDRsnd == null)
                    {
                        res = false;
                        // No ACK gives a Warning rather than a Fail, but the method still returns
                        // false.
                        objDiscover_ID.UpdateTestResult(TestResult.Warning);
                        objDiscover_ID.UpdateTestDesc( "DUT doesn't supports VDM packets");
                    }
                    else
                    {
                        objDiscover_ID.UpdateTestResult(TestResult.Pass);

                    }
                }
                else
                {
                    // Without the tester's Discover Identity sequence there is nothing to answer,
                    // so the result is Skip.
                    res = false;
                    objDiscover_ID.UpdateTestDesc("Tester failed to initiate Discover ID");
                    objDiscover_ID.UpdateTestResult(TestResult.Skip);
                }
            }
            catch (Exception Ex)
            {
                // An exception sets res to false, so callers see it as a failed check.
                res = false;
                LogExceptionIntoDebugLogger(Ex);
            }
            return res;
        }
        public bool ValidateVBusVoltageLevel(double stTime, double spTime)
        {
            bool vbusres = false;
            double EndTIME;
            double dOtherValue;
            double vbusavg;
            // The averaging window runs from stTime for spTime minus stTime. For example, 1.0 and
            // 1.5 average 0.5 time units of Port A VBUS samples.
            double dTimeDiff = spTime - stTime;
            double dMinVoltage = PDSpecLimits.vSafe5V_Min;
            vbusavg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, stTime, dTimeDiff, out EndTIME, out dOtherValue, true);
            // The limit is inclusive: an average exactly equal to vSafe5V_Min passes. This method
            // has no exception handling, so errors from the data manager reach the caller.
            if (vbusavg >= dMinVoltage)
            {
                vbusres = true;
            }

            return vbusres;
        }
        public void SecDescForVIFComp(PDTestResult objtestResult, string VIFData = "", string DUTData = "")
        {
            try
            {
                // Both values default to empty, so a call with neither gives "VIF data :  and DUT
                // data : ".
                objtestResult.UpdateTestDesc("VIF data : " + VIFData + " and DUT data : " + DUTData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Before, "SecDescForVIFComp -->>" + ex);
            }
        }
    }
}
