/*
 * Checks that, after the tester sends an Alert to a Source unit under test, the port partner
 * answers with Accept or Acknowledge. Validate runs the base validation and then
 * ValidationChanges_FirmwareConfig. That method loops over the mode entries, works out each
 * iteration's AMS range and captured-packet range, and hands them to ValidateAlertMessage. When
 * the reply to the Alert is not Accept or Acknowledge, ValidateAlertMessage falls back to
 * ValidateAcceptMessage, which checks a Get_Sink_Cap exchange and writes into the same check
 * result. Every method logs and swallows its own exceptions, so a failure leaves the results as
 * far as they were built.
 */
using System;
using System.Collections.Generic;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;


namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC3_15_Alert_Response_Extended_Alert : USBPD_2_TestCase
    {
        /// <summary>
        /// This means this test cae can be supported as what type of device?
        /// If it supports both transit the  m_SupportedPDVersion = SupportedPDMode.SOURCE_SINK;
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        public TEST_PD_PROT_SRC3_15_Alert_Response_Extended_Alert(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil,
                                          PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Marks the case as runnable only when the unit under test acts as a Source.
            m_SupportedPDVersion = SupportedPDMode.SOURCE;
            // Copies the host's current firmware-implementation flag into the case.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns the base configuration result, or false if the base call throws.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = base.Configure();
            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns the base pre-configuration result, or false if the base call throws.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = base.PreConfigure();
            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return bRetVal;
        }

        /// <summary>
        /// The combined result is named after the runtime class name, and one child result is
        /// appended to it for each mode iteration.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult combinedTestResults = new PDTestResult(GetType().Name, "");
            try
            {
                // The base validation must run before the per-iteration checks; its returned
                // result is not merged here.
                base.Validate();

                ValidationChanges_FirmwareConfig(combinedTestResults);

            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return combinedTestResults;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // These starting values never reach the helpers, because each is an out argument
                // that the calls in the loop overwrite.
                int iCapIndex = 0, iCapSequenceIndex = 0, stAmsSequenceIndex = -1, spAmsSequenceIndex = -1; ;

                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // iCount is also used as the dictionary key, so the keys must run from 0 to
                // Count-1. A missing key throws, and the catch below then ends all remaining
                // iterations.
                for (int iCount = 0; iCount < dictModeDetails.Count; iCount++)
                {
                    PDTestResult objOneTestResult = new PDTestResult("", "");
                    // Narrows the port's full AMS list to the start and stop AMS indexes belonging
                    // to this mode iteration.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iCount, out stAmsSequenceIndex, out spAmsSequenceIndex, amsList, false);
                    // Narrows the full captured message list to this iteration's assertion-packet
                    // start and stop indexes.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCount, out iCapIndex, out iCapSequenceIndex, msgList, false);
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iCapIndex, iCapSequenceIndex, amsList, stAmsSequenceIndex, spAmsSequenceIndex);
                    objOneTestResult.TestName = dictModeDetails[iCount].TestConditionName;
                    this.ValidateAlertMessage(objCurrentIterationDetail, objOneTestResult);
                    // The child result is appended even if ValidateAlertMessage caught an
                    // exception and recorded nothing in it.
                    baseTestResult.AddTest(objOneTestResult);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs check 1. It finds the tester-initiated Alert AMS in the iteration, then looks at
        /// the first message after the Alert for a partner Accept or Acknowledge. If no such reply
        /// is found, check 2 runs.
        /// </summary>
        private void ValidateAlertMessage(CurrentIterationDetails objCurrentIterationDetail, PDTestResult srcTestResult)
        {
            try
            {
                bool bRetVal = false;

                // The flag passed to GetDesiredAMS is true only when the unit under test is a
                // Source.
                if (ModuleHelper.DUTType == USBPDDeviceType.SRC)
                {
                    bRetVal = true;
                }
                GetDesiredAMS_Param objMsgParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Unknown, SOP_TYPE.SOP, false, false, false);
                
                // Fetches an AMS of any name on SOP within this iteration's AMS range, so that its
                // first message can be excluded below.
                AtomicMessageSequence objTmpAMS = m_ObjPD2Helper.GetDesiredAMS(objMsgParam, bRetVal, 0, default(AMSStatus), false);

                if (objTmpAMS != null)
                {
                    // Takes the capture index of that AMS's first element and adds it to the
                    // shared IgnoreList, so the common checks skip that message.
                    ComValIgnMod obj = new ComValIgnMod(objTmpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    m_ObjPD2Helper.IgnoreList.Add(obj);
                }
                PDTestResult objOneTestResult = new PDTestResult("Accept message check", "TEST.PD.PROT.SRC3.15#1");
                int iCheckId = 1;
                int iCheckScopeIndex;
                int iSeqIndex;
                // The scope and sequence indexes returned here are not read again in this method.
                AtomicMessageSequence desiredAMSForCheckID = m_ObjPD2Helper.FindAMSForCheckID(objOneTestResult, iCheckId, objCurrentIterationDetail, out iCheckScopeIndex, out iSeqIndex
                                                                                   , AMSName.Port_Partner_Port_Partner_Requests_Alert);

                // Describes the expected element as an SOP Alert with secondary type SPR_Alert.
                // The same descriptor is reused for the reply search.
                ValidateMsgSeq valSequence = new ValidateMsgSeq(MsgType.ALERT, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SPR_Alert);

                int iPSeqIndexPresentCheck = 0;
                if (desiredAMSForCheckID != null)
                {
                    bool bIsPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(desiredAMSForCheckID, iPSeqIndexPresentCheck,
                                                                              objOneTestResult, valSequence, out PDMessage devicePartnerResponse);
                    if (bIsPresent == true)
                    {

                        // The matched element must be an Alert that the tester sent. Any other
                        // type or origin fails check 1.
                        if (devicePartnerResponse != null && (devicePartnerResponse.msgType == MsgType.ALERT && devicePartnerResponse.IsTesterMsg == true))
                        {
                            // The reply search starts at the message right after the Alert's
                            // global index, and a GoodCRC is expected on it.
                            PDMessage objRspMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, devicePartnerResponse.ActualGlobalIndex + 1
                                                                                   , valSequence, out _, bIsGodCRCExp: true);
                            // Only Accept or Acknowledge counts as a pass, and it must come from
                            // the partner, not the tester.
                            if (objRspMsg != null && (objRspMsg.msgType == MsgType.ACCEPT || objRspMsg.msgType == MsgType.ACKNOWLEDGE) &&
                                objRspMsg.IsTesterMsg != true)
                            {
                                objOneTestResult.UpdateTestResult(TestResult.Passed);
                                objOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message at protocol Index #{2}.", OriginType.Port_Partner.DeclaredName(), objRspMsg.msgType.DeclaredName(), objRspMsg.ActualGlobalIndex), -1, false);
                                // The accepted reply is added to the ignore list for this
                                // iteration.
                                m_ObjPD2Helper.AddIgnoreList(objRspMsg, objCurrentIterationDetail);
                            }
                            else
                            {
                                // Falls back to check 2, which records its outcome into this same
                                // check-1 result object.
                                ValidateAcceptMessage(objCurrentIterationDetail, objOneTestResult);
                            }
                        }
                        else
                        {
                            objOneTestResult.UpdateTestResult(TestResult.Failed);
                            objOneTestResult.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message.", OriginType.Tester.DeclaredName(), MsgType.ALERT.DeclaredName()), -1, false);
                        }

                    }
                    else
                    {
                    }
                }
                else
                {
                    objOneTestResult.UpdateTestResult(TestResult.Failed);
                    objOneTestResult.UpdateTestDesc(string.Format("{0} failed to initiate the {1} AMS.", OriginType.Tester.DeclaredName(), AMSName.Port_Partner_Port_Partner_Requests_Alert.DeclaredName()), -1, false);
                }
                // The check result is appended whichever branch ran, unless an exception skipped
                // this line.
                srcTestResult.AddTest(objOneTestResult);

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

        }
        /// <summary>
        /// Check 2 looks for the SPR_Power_Role_Swap_with_Accept_Not_Capable_Partner AMS and
        /// expects a tester-sent Get_Sink_Cap in it. The partner's next message then decides the
        /// outcome: Accept or Acknowledge gives Informational, anything else gives Warning. A
        /// missing AMS, or a first element that is not a tester Get_Sink_Cap, gives Failed.
        /// </summary>
        private void ValidateAcceptMessage(CurrentIterationDetails objCurrentIterationDetail, PDTestResult objOneTestResult)
        {
            try
            {
                int iCheckId = 2;
                AtomicMessageSequence desiredAMSForCheckID = m_ObjPD2Helper.FindAMSForCheckID(objOneTestResult, iCheckId, objCurrentIterationDetail, out _, out _
                                                                                   , AMSName.SPR_Power_Role_Swap_with_Accept_Not_Capable_Partner);

                if (desiredAMSForCheckID != null)
                {
                    ValidateMsgSeq valSequence = new ValidateMsgSeq(MsgType.GETSNKCAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SPR_Alert);

                    int iPSeqIndexPresentCheck = 0;
                    bool bIsPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(desiredAMSForCheckID, iPSeqIndexPresentCheck,
                                                                              objOneTestResult, valSequence, out PDMessage devicePartnerResponse);
                    if (bIsPresent == true)
                    {
                        if (devicePartnerResponse != null && (devicePartnerResponse.msgType == MsgType.GETSNKCAP && devicePartnerResponse.IsTesterMsg == true))
                        {
                            // Searches for the partner reply from the message after Get_Sink_Cap,
                            // with a GoodCRC expected.
                            PDMessage objRspMsgAccept = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, devicePartnerResponse.ActualGlobalIndex + 1
                                                                                   , valSequence, out _, bIsGodCRCExp: true);
                            if (objRspMsgAccept != null && ((objRspMsgAccept.msgType == MsgType.ACCEPT || objRspMsgAccept.msgType == MsgType.ACKNOWLEDGE) && objRspMsgAccept.IsTesterMsg != true))
                            {
                                objOneTestResult.UpdateTestResult(TestResult.Informational);
                                objOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message at Protocol Index {2}", OriginType.Port_Partner.DeclaredName(), objRspMsgAccept.msgType.DeclaredName(), objRspMsgAccept.ActualGlobalIndex), -1, false);
                            }
                            else
                            {
                                objOneTestResult.UpdateTestResult(TestResult.Warning);
                                // With no acceptable reply, the description reports the tester's
                                // Get_Sink_Cap type and index instead of a reply.
                                objOneTestResult.UpdateTestDesc(string.Format("{0} failed to sent the response {1} message at protocol index {2}", OriginType.Port_Partner.DeclaredName(), devicePartnerResponse.msgType.DeclaredName(), devicePartnerResponse.ActualGlobalIndex), -1, false);
                            }
                        }
                        else
                        {
                            objOneTestResult.UpdateTestResult(TestResult.Failed);
                            objOneTestResult.UpdateTestDesc(string.Format("{0} didn't responded with {1} message", OriginType.Tester.DeclaredName(), MsgType.GETSNKCAP.DeclaredName()), -1, false);
                        }
                    }
                }
                else
                {
                    objOneTestResult.UpdateTestResult(TestResult.Failed);
                    objOneTestResult.UpdateTestDesc("Kindly check the AMS sequence and confirm the failure .", -1, false);

                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }


        }
    }
}
