/*
 * Judges how a device under test answered tester-initiated Discover Identity and Discover SVIDs
 * requests, checks a VDM that the tester interrupts with a second VDM, and extracts SVID values
 * from a response. The two response checks read static port fields from the VIF model and compare
 * them with the kind of reply found (none, Not_Supported, Responder NAK, BUSY or ACK) and with the
 * spec revision. They write verdicts and descriptions into two PDTestResult objects and pass a
 * bool back to the caller. For ACK replies they hand the second result object to the header or
 * SVID validators for detailed checks. The interrupt check and the Discover ID check search the
 * captured CC-line message list through objHelper, starting from caller-supplied message indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using BeltaRex;
using SelvaDex;
using static USB_PDModule.ModuleHelper;



using NorveVo.AMS_validation;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region VIF and Report validation

        // Common code for Discover Identity response messages check
        private bool DiscoverIDRespCheck(PDTestResult Snk1Check, PDTestResult Snk2Check, PDMessage respMsg, PD_Spec_Revision specRevision, NorveVo.AMS_validation.AMSName amsName, bool retVal, string VDMData)
        {
            try
            {
                // A null Status matches neither Yes nor IgnoreIfNA below, so it counts like No for
                // ignoreSupported, but it is not No for the RESP_NAK and RESP_ACK tests on the UFP
                // field.
                Status? Responds_To_Discover_SOP_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP);
                Status? Attempts_Discov_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Attempts_Discov_SOP);
                Status? Responds_To_Discov_SOP_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP);

                // True when any one of the three fields is Yes; for example, UFP=No, Attempts=Yes,
                // DFP=No gives true, while all three No or null gives false.
                bool ignoreSupported = false;
                if (Responds_To_Discover_SOP_UFP == Status.Yes || Attempts_Discov_SOP == Status.Yes || Responds_To_Discov_SOP_DFP == Status.Yes)
                {
                    ignoreSupported = true;
                }
                else
                {
                    ignoreSupported = false;
                }
                // Checked before the response so that a VIF field marked IgnoreIfNA fails both
                // results whatever the DUT sent; retVal is returned as the caller passed it.
                if (Responds_To_Discover_SOP_UFP == Status.IgnoreIfNA || Attempts_Discov_SOP == Status.IgnoreIfNA || Responds_To_Discov_SOP_DFP == Status.IgnoreIfNA)
                {
                    Snk1Check.UpdateTestResult(TestResult.Fail);
                    Snk1Check.UpdateTestDesc("Check the VIF field [Responds_To_Discov_SOP_DFP,Attempts_Discov_SOP and Responds_To_Discov_SOP_UFP ] in VIF and re-run the test case, if required");
                    Snk2Check.UpdateTestResult(TestResult.Fail);
                }
                else if (respMsg == null) //DUT not responding VDM messages
                {
                    // Under PD 2.0, silence passes only when no VIF field claims discovery
                    // support; a Yes in any field turns silence into a Fail.
                    if (specRevision == PD_Spec_Revision.PD_Rev_20)
                    {
                        if (ignoreSupported == false)
                        {
                            Snk1Check.UpdateTestResult(TestResult.Pass);
                            Snk1Check.UpdateTestDesc("DUT ignored the response message for " + VDMData);
                            Snk2Check.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            Snk1Check.UpdateTestResult(TestResult.Fail);
                            Snk1Check.UpdateTestDesc("DUT ignored the response message for " + VDMData + "but in VIF Responds_To_Discov_SOP_UFP : " + Responds_To_Discover_SOP_UFP?.DeclaredName() + ",Attempts_Discov_SOP :" + Attempts_Discov_SOP?.DeclaredName() + " and Responds_To_Discov_SOP_DFP :" + Responds_To_Discov_SOP_DFP?.DeclaredName());
                            Snk2Check.UpdateTestResult(TestResult.Fail);
                            retVal = false;
                        }
                    }
                    else
                    {
                        // Under any revision other than PD 2.0, silence fails regardless of the
                        // VIF fields.
                        Snk1Check.UpdateTestDesc("DUT ignored the response message for " + VDMData + " in " + specRevision.DeclaredName());
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                        retVal = false;
                    }
                }
                else if (respMsg.msgType == MsgType.NOT_SUPPORTED)
                {
                    // Not_Supported is accepted only under PD 3.0 and only when no field is Yes;
                    // every other revision fails it.
                    if (specRevision == PD_Spec_Revision.PD_Rev_30)
                    {
                        if (ignoreSupported == false)
                        {
                            Snk1Check.UpdateTestResult(TestResult.Pass);
                            Snk1Check.UpdateTestDesc("DUT sent Not_Supported for " + VDMData);
                            Snk2Check.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            Snk1Check.UpdateTestResult(TestResult.Fail);
                            Snk1Check.UpdateTestDesc("DUT sent Not_Supported for " + VDMData + " but in VIF Responds_To_Discov_SOP_UFP : " + Responds_To_Discover_SOP_UFP?.DeclaredName() + ",Attempts_Discov_SOP :" + Attempts_Discov_SOP?.DeclaredName() + " and Responds_To_Discov_SOP_DFP :" + Responds_To_Discov_SOP_DFP?.DeclaredName());
                            Snk2Check.UpdateTestResult(TestResult.Fail);
                            retVal = false;
                        }
                    }
                    else
                    {
                        Snk1Check.UpdateTestDesc(OriginType.DUT.DeclaredName() + " sent " + MsgType.NOT_SUPPORTED.DeclaredName() + " for " + VDMData + " in " + specRevision.DeclaredName());
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                        retVal = false;
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK)       //DUT Responds with RESP_NAK
                {
                    // With UFP equal to No, ignoreSupported can only be true because Attempts or
                    // DFP is Yes, so NAK passes for UFP=No, Attempts=Yes; if all three fields are
                    // No it fails.
                    if (Responds_To_Discover_SOP_UFP == Status.No && ignoreSupported)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Pass);
                        Snk1Check.UpdateTestDesc("DUT sent Responder_NAK for " + VDMData);
                        Snk2Check.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk1Check.UpdateTestDesc("DUT sent Responder_NAK for " + VDMData + " but in VIF Responds_To_Discov_SOP_UFP : " + Responds_To_Discover_SOP_UFP?.DeclaredName() + ",Attempts_Discov_SOP :" + Attempts_Discov_SOP?.DeclaredName() + " and Responds_To_Discov_SOP_DFP :" + Responds_To_Discov_SOP_DFP?.DeclaredName());
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                        retVal = false;
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.RESP_BUSY)  //DUT Responds with RESP_BUSY
                {
                    Snk1Check.UpdateTestDesc("DUT sent Responder_BUSY for " + VDMData);
                    // The BUSY verdict follows the retVal the caller passed in, and that value is
                    // returned unchanged; a passing case only gives ConditionalPass on the second
                    // result.
                    if (retVal == true)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Pass);
                        Snk2Check.UpdateTestResult(TestResult.ConditionalPass);
                    }
                    else
                    {
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK)   //DUT Responds with RESP_ACK
                {
                    // An ACK is rejected only when UFP is explicitly No; Yes or null moves on to
                    // the header checks.
                    if (Responds_To_Discover_SOP_UFP == Status.No)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk1Check.UpdateTestDesc("DUT sent Responder_ACK for " + VDMData + " but Responds_To_Discov_SOP_UFP :" + Responds_To_Discover_SOP_UFP?.DeclaredName());
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                        retVal = false;
                    }
                    else
                    {
                        Snk1Check.UpdateTestDesc("DUT sent Responder_ACK for " + VDMData + " at the protocol index " + respMsg.ActualGlobalIndex);
                        retVal = true;
                        // The second result is filled by the detailed validator that matches the
                        // AMS; for any other AMS name it keeps its earlier state.
                        if (amsName == AMSName.DISCOVER_IDENTITY)
                            Validate_Discover_Responder_Ack_Header(Snk2Check, respMsg, specRevision);
                        else if (amsName == AMSName.DISCOVER_SVIDS)
                            Validate_SVID_Responder_ACK(Snk2Check, respMsg, false);
                    }
                }
                else //DUT Responds with some other message
                {
                    // Only the first result is updated here, and retVal stays as passed in.
                    Snk1Check.UpdateTestResult(TestResult.Fail);
                    Snk1Check.UpdateTestDesc(string.Format("DUT responded with {0} for the Tester initiated {1} at protocol index {2}",respMsg.msgType.DeclaredName(),VDMData,respMsg.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns whatever retVal held when it was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Regression, "DiscoverIDRespCheck -->>" + ex, DebLogIdentifier.General);
            }
            return retVal;
        }

        // Common code for Discover SVIDs response messages check
        private bool DiscoverSVIDRespCheck(PDTestResult Snk1Check, PDTestResult Snk2Check, PDMessage respMsg, PD_Spec_Revision specRevision, NorveVo.AMS_validation.AMSName amsName, bool retVal, string VDMData)
        {
            try
            {
                // Only the modal-operation field decides this check; the discovery fields read by
                // DiscoverIDRespCheck play no part.
                Status? status = GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Modal_Operation_Sptd_SOP);

                // A missing field and IgnoreIfNA both fail before the response is looked at; in
                // these branches and most others retVal is left as passed in.
                if (!status.HasValue)
                {
                    Snk1Check.UpdateTestDesc("Check the Modal_Operation_Supported_SOP in VIF");
                    Snk1Check.UpdateTestResult(TestResult.Fail);
                    Snk2Check.UpdateTestResult(TestResult.Fail);
                }
                else if (status == Status.IgnoreIfNA)
                {
                    Snk1Check.UpdateTestDesc("Check the Modal_Operation_Supported_SOP in VIF");
                    Snk1Check.UpdateTestResult(TestResult.Fail);
                    Snk2Check.UpdateTestResult(TestResult.Fail);
                }
                else if (respMsg == null) //DUT not responding VDM messages
                {
                    // Silence depends only on the revision here: it passes under PD 2.0 and fails
                    // otherwise, whatever the VIF says.
                    if (specRevision == PD_Spec_Revision.PD_Rev_20)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Pass);
                        Snk1Check.UpdateTestDesc("DUT ignored the response message for " + VDMData);
                        Snk2Check.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        Snk1Check.UpdateTestDesc("DUT ignored the response message for " + VDMData);
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                    }
                }
                else if (respMsg.msgType == MsgType.NOT_SUPPORTED)
                {
                    // Under PD 2.0 Not_Supported fails the first result but still passes the
                    // second; under other revisions both pass, independent of the VIF field.
                    if (specRevision == PD_Spec_Revision.PD_Rev_20)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk1Check.UpdateTestDesc("DUT sent Not_Supported for " + VDMData + string.Format("at protocol index {0}",respMsg.ActualGlobalIndex));
                        Snk2Check.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        Snk1Check.UpdateTestResult(TestResult.Pass);
                        Snk1Check.UpdateTestDesc("DUT sent Not_Supported for " + VDMData + string.Format("at protocol index {0}", respMsg.ActualGlobalIndex));
                        Snk2Check.UpdateTestResult(TestResult.Pass);
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK)       //DUT Responds with RESP_NAK
                {
                    // NAK passes only when the VIF field is No; Yes fails it.
                    if (status == Status.No)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Pass);
                        Snk1Check.UpdateTestDesc("DUT sent Responder_NAK for " + VDMData);
                        Snk2Check.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk1Check.UpdateTestDesc("DUT sent Responder_NAK for " + VDMData + " but Modal_Operation_Supported_SOP in VIF is Yes");
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.RESP_BUSY)      //DUT Responds with RESP_BUSY
                {
                    // BUSY always fails here, unlike DiscoverIDRespCheck, where the caller's
                    // retVal decides.
                    Snk1Check.UpdateTestResult(TestResult.Fail);
                    Snk1Check.UpdateTestDesc("DUT sent Responder_BUSY for " + VDMData);
                    Snk2Check.UpdateTestResult(TestResult.Fail);
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK)       //DUT Responds with RESP_ACK
                {
                    // The ACK branch is the only one in this method that changes retVal: false
                    // when the VIF says No, true otherwise.
                    if (status == Status.No)
                    {
                        Snk1Check.UpdateTestResult(TestResult.Fail);
                        Snk1Check.UpdateTestDesc("DUT sent Responder_ACK for " + VDMData + " but Modal_Operation_Supported_SOP in VIF is No:");
                        Snk2Check.UpdateTestResult(TestResult.Fail);
                        retVal = false;
                    }
                    else
                    {
                        Snk1Check.UpdateTestDesc(string.Format("{0} sent {1} {2} for {3} at protocol index {4}.", OriginType.DUT.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMData, respMsg.ActualGlobalIndex));
                        retVal = true;
                        if (amsName == AMSName.DISCOVER_IDENTITY)
                            Validate_Discover_Responder_Ack_Header(Snk2Check, respMsg, specRevision);
                        else if (amsName == AMSName.DISCOVER_SVIDS)
                            Validate_SVID_Responder_ACK(Snk2Check, respMsg, false);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Regression, "DiscoverSVIDRespCheck -->>" + ex, DebLogIdentifier.General);
            }
            // A response that matches none of the branches leaves both results and retVal
            // unchanged.
            return retVal;
        }

        /// <summary>
        /// Looks for the tester's INITIATE of vdmCmd, then for the tester's INITIATE of
        /// vdmCmd_Inter sent right after its GoodCRC within the gap limit. It expects an ACK or NAK
        /// to the interrupting command and no ACK to the interrupted one. Problems on the tester
        /// side give Undefined, not Fail.
        /// </summary>
        public void Validate_VDM_Interrupt(PDTestResult testObj, int iPrevInd, VDM_CMD vdmCmd, VDM_CMD vdmCmd_Inter, SOP_TYPE sopType)
        {
            try
            {
                // Limit in microseconds; the measured gap must be greater than 0 and no more than
                // this to count as an interruption.
                double interFrameGapDel = 45.0; //45 us
                // Every search below runs over this one captured list, using message indices into
                // it.
                List<PDMessage> list = m_StrmServ.GetCCLineMsg;

                ValidateMsgSeq valmsg = null;
                PDMessage respMsg = null;
                PDMessage rspMsg2 = null;
                int iDummy = 0;

                // Pattern for the tester's INITIATE of the command being interrupted.
                valmsg = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.INITIATE, true, 0, sopType, 0, MsgType.VDM);
                respMsg = objHelper.Get_VDM_Message(list, valmsg, sopType, null, iPrevInd);
                if (respMsg != null)
                {
                    testObj.MapPacketDetails(respMsg, testObj);
                    // Moved one past the first request; the message search below and the later ACK
                    // search both start here.
                    iPrevInd = respMsg.MsgInd + 1;
                    rspMsg2 = objHelper.GetPDMsgResponseFromList(list, iPrevInd, valmsg, out iDummy, false);
                    if (rspMsg2 != null)
                    {
                        testObj.MapPacketDetails(respMsg, testObj);
                        // The message right after the first request must be the tester initiating
                        // the interrupting command; anything else is treated as a tester error.
                        if (rspMsg2.vdmCmd == vdmCmd_Inter && rspMsg2.vdmCmdType == VDM_CMD_Type.INITIATE)
                        {
                            bool isBusy = false;
                            int iActualInterFrmInd = 0;
                            // The GoodCRC for the first VDM is found from that request's index;
                            // the gap runs from the end of this GoodCRC to the start of the
                            // interrupting message.
                            PDMessage goodCrcMsg = objHelper.VerifyGoodCRCresponse(list, MsgType.VDM, respMsg.MsgInd, true, out iActualInterFrmInd, out isBusy, true);

                            double interFrameGapDelay = rspMsg2.dStartTime - goodCrcMsg.dStopTime;
                            // Times are in seconds; for example, a GoodCRC stop at 0.001000 and a
                            // start at 0.001030 give 0.000030, which becomes 30 us and is within
                            // the limit.
                            interFrameGapDelay *= 1000000;  //Convert it to micro seconds

                            double dTolerance = interFrameGapDel;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Regression, "#VDM_U_E17: Interframe gap delay " + interFrameGapDelay.ToString("#0.###") + "us", DebLogIdentifier.General);

                            if ((interFrameGapDelay > 0) && (interFrameGapDelay <= dTolerance))
                            {
                                valmsg = new ValidateMsgSeq(vdmCmd_Inter, VDM_CMD_Type.INITIATE, true, 0, sopType, 0, MsgType.VDM);
                                respMsg = objHelper.GetPDMsgResponseFromList(list, rspMsg2.MsgInd + 1, valmsg, out iDummy, true);
                                // A value of -1 from the search is taken to mean the GoodCRC for
                                // the interrupting packet was not found.
                                if (iDummy != -1)
                                {
                                    if (respMsg != null)
                                    {
                                        testObj.MapPacketDetails(respMsg, testObj);
                                        // Either ACK or NAK to the interrupting command passes;
                                        // any other command or type fails.
                                        if (respMsg.vdmCmd == vdmCmd_Inter && (respMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK || respMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK))
                                            testObj.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("Unexpected response from DUT for " + vdmCmd_Inter.DeclaredName());
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to respond for" + vdmCmd_Inter.DeclaredName() + " .Case:" + vdmCmd.DeclaredName());
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT failed to send goodCRC for interframe gap vendor defined packets");
                                }
                            }
                            else
                            {
                                // A gap outside the limit is the tester's timing, so the result is
                                // Undefined rather than Fail.
                                testObj.UpdateTestResult(TestResult.Undefined);
                                testObj.UpdateTestDesc("Tester's interframe gap delay. Exp: " + dTolerance.ToString("#0.###") + "us. Obtained " + interFrameGapDelay.ToString("#0.###") + "us ");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Undefined);
                            testObj.UpdateTestDesc("Tester initiated unexpected message");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Undefined);
                        testObj.UpdateTestDesc("Tester failed to initiate " + vdmCmd_Inter.DeclaredName() + " - within interframe gap delay for " + vdmCmd.DeclaredName());
                    }

                    // Runs after the interrupting step whatever its outcome. It searches from just
                    // after the first request for any ACK to the interrupted command.
                    valmsg = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.RESP_ACK, true, 0, sopType, 0, MsgType.VDM);
                    rspMsg2 = objHelper.Get_VDM_Message(list, valmsg, sopType, null, iPrevInd);
                    if (rspMsg2 != null)
                    {
                        testObj.MapPacketDetails(rspMsg2, testObj);
                        // Moves iPrevInd to the ACK; the method never reads it again.
                        iPrevInd = rspMsg2.MsgInd;
                        // Finding any ACK to the interrupted command fails the test and overrides
                        // an earlier Pass; finding none keeps the verdict above, so an Undefined
                        // interrupting step is not turned into a Pass.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT responded for " + vdmCmd.DeclaredName());
                    }
                    else if (testObj.TestResult != TestResult.Undefined)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // Without the first request nothing else is checked.
                    testObj.UpdateTestResult(TestResult.Undefined);
                    testObj.UpdateTestDesc("Tester failed to send " + vdmCmd.DeclaredName());
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Collects SVID values from a Discover SVIDs response as a flat list in PDO and element
        /// order; a null message or an empty PDO list gives an empty list.
        /// </summary>
        public List<uint> GetSVIDList(PDMessage pdmsg)
        {
            List<uint> retVal = new List<uint>();

            try
            {
                if (pdmsg != null)
                {
                    if (pdmsg.PdoList.Count > 0)
                    {
                        // Starts at 1, so the first PDO entry is never read; for example, a second
                        // entry with elements 5 and 0 yields just [5].
                        for (int i = 1; i < pdmsg.PdoList.Count; i++)
                        {
                            for (int j = 0; j < pdmsg.PdoList[i].ElementList.Count; j++)
                            {
                                uint bPDOElemValue = pdmsg.PdoList[i].ElementList[j].ParamValue;

                                // Zero values are dropped and duplicates are kept.
                                if (bPDOElemValue != 0)
                                {
                                    retVal.Add(bPDOElemValue);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the values collected so far are returned.
                LogExceptionIntoDebugLogger(ex);
                return retVal;
            }

            return retVal;
        }

        #region Common validation functions

        /// <summary>
        /// Finds the DUT's response to a given Discover Identity request. It returns false only
        /// when no response is found, which gives ConditionalPass; every other path, including a
        /// missing request or an exception, returns true.
        /// </summary>
        public bool ProperDiscoverIDCheck(PDTestResult testObj, SOP_TYPE sopType, List<PDMessage> msgList, ValidateMsgSeq valmsg, PDMessage msgRequest = null, PDMessage msgResponse = null, int iGoodCRCInd = 0, int iPrevInd = 0)
        {
            bool retVal = true;
            try
            {
                if (msgRequest != null)
                {
                    testObj.MapPacketDetails(msgRequest, testObj);
                    // Searches from the message after the request. Any msgResponse or iGoodCRCInd
                    // the caller supplied is overwritten, and the search result is seen only
                    // inside this method.
                    msgResponse = objHelper.GetPDMsgResponseFromList(msgList, msgRequest.MsgInd + 1, valmsg, out iGoodCRCInd, true);
                    // iPrevInd is a by-value parameter, so this update and the one below stay
                    // inside the method.
                    iPrevInd = msgRequest.MsgInd;
                    if (msgResponse == null)
                    {
                        // No response is read as the DUT not supporting VDMs; this branch alone
                        // returns false.
                        testObj.UpdateTestResult(TestResult.ConditionalPass);
                        testObj.UpdateTestDesc("DUT doesnt supports VDM packets");
                        return false;
                    }
                    else
                    {
                        // Maps the request again rather than the response, then marks Pass.
                        testObj.MapPacketDetails(msgRequest, testObj);
                        iPrevInd = msgResponse.MsgInd;
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // A missing request marks Undefined, but the method still returns true.
                    testObj.UpdateTestResult(TestResult.Undefined);
                    testObj.UpdateTestDesc("Tester failed to send Discover ID");
                }
            }
            catch (Exception ex)
            {
                // After an exception retVal is still true, so the caller cannot tell the failure
                // from success by the return value.
                LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }
        #endregion
        #endregion
    }
}
