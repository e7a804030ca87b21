/*
 * Checks captured USB PD traffic on port A against two common procedures: a sink starting an AMS,
 * and the EPR keep-alive exchange. Both classes follow the same cycle from the CommonValidation
 * base. InitTestRes builds the result holder, one assertion and one error element. Validate walks
 * the captured message list and logs or records problems. UpdateCommonTestDesc turns the error
 * element's recorded message indices into a result, and AddTesttoMain attaches the assertion and
 * error element to the containers. The assertion and error fields stay null until InitTestRes
 * runs, and every step catches its own exceptions and writes them to the debug logger instead of
 * throwing.
 */
using System;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using static NorveVo.LibExtension;
using GRLPDTests = TestCaseHelper.ComplianceTestEnum;
using PDHeader_BitField = SelvaDex.PDOData;
using PDOValue = SelvaDex.PDOElement;


namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
   /// <summary>
   /// Adds nothing to CommonValidation beyond passing both helpers to its constructor, giving the
   /// concrete procedures below a shared base type.
   /// </summary>
   public abstract class CommonProcedure : CommonValidation
   {
      public CommonProcedure(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
      {
      }
   }

   internal class Common_Proc_PD3_1_Sink_Start_an_AMS : CommonProcedure
   {
      /// <summary>
      /// Stays null until InitTestRes; UpdateCommonTestDesc and AddTesttoMain both read it.
      /// </summary>
      private PDTestResult Assertion_1 = null;
      /// <summary>
      /// Its count of recorded message indices alone decides the assertion's result in
      /// UpdateCommonTestDesc.
      /// </summary>
      private PD_Error_Element Err1 = null;
      public Common_Proc_PD3_1_Sink_Start_an_AMS(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
      {


      }
      public override Common_Check_PD_Element_List ObjErrResults_EleLst
      {
         get;
         set;
      }

      public override PDTestResult ValidationResult
      {
         get;
         set;
      }

      /// <summary>
      /// Must run before the other overrides, since it creates every object they touch; calling it
      /// again replaces them and discards earlier results.
      /// </summary>
      public override void InitTestRes()
      {
         try
         {
            ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CommonProc_Proc_PD3_1_Sink_Start_an_AMS);
            ValidationResult = new PDTestResult(CommonValTypeEn.CommonProc_Proc_PD3_1_Sink_Start_an_AMS.DeclaredName(), "");
            Assertion_1 = new PDTestResult("Sink Start AMS", "");
            Assertion_1.TestAssertionDesc = "COMMON.PROC.PD3.1#1";

            Err1 = new PD_Error_Element("SinkTxOK Check");
            Err1.UpdateDescriptionID(CommonProcedure_PD_Error.COMM_PROC_PD3_1Err1);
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
            // An empty index list gives Pass and any entry gives Warning, so a problem here is not
            // reported as Fail, unlike the keep-alive procedure below.
            if (Err1.MsgInd.Count == 0)
            {
               Assertion_1.UpdateTestResult(TestResult.Pass);
            }
            else
            {
               Assertion_1.UpdateTestResult(TestResult.Warning);
            }
            MapPDPacketandErrorDescToTestResult(Assertion_1, Err1);
         }
         catch (Exception ex)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(ex);

         }
      }
      public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
      {
         try
         {
            // The whole port A capture is scanned; the stInd and spInd range parameters are not
            // used by this method.
            System.Collections.Generic.List<PDMessage> Pdmsglist = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            // Carries over between loop passes, so it always holds the latest GoodCRC or
            // VDM_DiscoverNotSupRes_NACK seen before the current message; messages skipped by an
            // earlier continue never update it.
            PDMessage DUTGoodCRC = null;
            // Message types that count as opening an AMS; SourceCap is added twice, which Contains
            // below treats the same as once.
            System.Collections.Generic.List<MsgType> SinkStartAMSFirstMsg = new System.Collections.Generic.List<MsgType>();
            //Exit procedure for PR_SWAP
            SinkStartAMSFirstMsg.Add(MsgType.Accept);  // 1st expected message for PR_SWAP initiated by partner port is accept message
            SinkStartAMSFirstMsg.Add(MsgType.PR_Swap); // 1st expected message for PR_SWAP initiated by DUT is PR_SWAP message
            SinkStartAMSFirstMsg.Add(MsgType.Wait);
                        SinkStartAMSFirstMsg.Add(MsgType.ExtendedExchangeStatus);
            SinkStartAMSFirstMsg.Add(MsgType.SourceCapExtendedPPS);
            SinkStartAMSFirstMsg.Add(MsgType.SourceCapExtended);
            SinkStartAMSFirstMsg.Add(MsgType.SourceCap);
            SinkStartAMSFirstMsg.Add(MsgType.ChunkedExtendedMsg);
            SinkStartAMSFirstMsg.Add(MsgType.Reject);
            SinkStartAMSFirstMsg.Add(MsgType.Sink_Cap);
            SinkStartAMSFirstMsg.Add(MsgType.Request);
            SinkStartAMSFirstMsg.Add(MsgType.GetSource_Cap);
            SinkStartAMSFirstMsg.Add(MsgType.GetSinkCap);
            SinkStartAMSFirstMsg.Add(MsgType.Soft_Reset);
            SinkStartAMSFirstMsg.Add(MsgType.DR_Swap);
            SinkStartAMSFirstMsg.Add(MsgType.VCONN_Swap);
            SinkStartAMSFirstMsg.Add(MsgType.GetStatus);
            SinkStartAMSFirstMsg.Add(MsgType.GetSourceCapExt);
            SinkStartAMSFirstMsg.Add(MsgType.GetSinkCapExt);
            SinkStartAMSFirstMsg.Add(MsgType.Status);
            SinkStartAMSFirstMsg.Add(MsgType.Alert);
            SinkStartAMSFirstMsg.Add(MsgType.SinkCapExtended);
            SinkStartAMSFirstMsg.Add(MsgType.SourceCap);
            for (int i = 0; i < Pdmsglist.Count; i++)
            {
               int msgIndex = i;
               PDMessage currMsg = Pdmsglist[msgIndex];
               // For the five listed test cases, GetSourceCapExt messages are left out of this
               // check entirely and also cannot become the tracked GoodCRC.
               if ((currMsg.msgType == MsgType.GetSourceCapExt))
               {
                  if (TestCase == GRLPDTests.PD3_1_537 || TestCase == GRLPDTests.PD3_1_538 ||
                      TestCase == GRLPDTests.PD3_1_539 || TestCase == GRLPDTests.PD3_1_540 ||
                      TestCase == GRLPDTests.PD3_1_542)
                  {
                     continue;
                  }
               }

               //Skip message which are assigned to other element check
               ComValIgnMod ObjSkip = m_ObjValHelper.IgnoreList.GetMatchingElementNew(currMsg.ActualGlobalIndex, false, CommonValTypeEn.CommonProc_Proc_PD3_1_Sink_Start_an_AMS);
               // A message already claimed by another element check for this procedure type is
               // skipped before any other test.
               if (ObjSkip != null)
               {
                  continue;
               }
               if ((currMsg.msgType == MsgType.VDM_DiscoverNotSupRes_NACK) || (currMsg.msgType == MsgType.GoodCRC))
               {
                  DUTGoodCRC = currMsg;
               }
               else if ((currMsg.msgType != MsgType.Unsupported) && (currMsg.sopType == SOP_TYPE.SOP) && (currMsg.msgType != MsgType.NOTSET))
               {
                  // Only SOP data messages reach the revision read; vendor-defined and BIST data
                  // messages are excluded.
                  if ((currMsg.m_MsgCategory == MsgCatagory.Data_Msg) &&
                      (currMsg.msgType != MsgType.VENDORDEFINED) &&
                      (currMsg.msgType != MsgType.BIST))
                  {
                     double DUTRevision;
                     // The revision is taken from the decoded message header, and its decimal
                     // field value is what the comparison below uses.
                     PDHeader_BitField header = UsbPDHelper.GetHeaderDetails(currMsg.Header, currMsg.sopType, currMsg.msgType);
                     PDOValue PDOElement = header.GetPDOElement(PDOEnum.Revision, "");
                     DUTRevision = PDOElement.DecValue;

                     // Only messages sent by the tester in the sink power role whose header
                     // revision value is 2 are checked further.
                     if (currMsg.IsTesterMsg && (currMsg.msgPwrRole == Port_Power_Role.SINK) && (DUTRevision == 2))
                     {
                        if (SinkStartAMSFirstMsg.Contains(currMsg.msgType) ||
                            ((currMsg.msgType == MsgType.VDM) && (currMsg.vdmCmdType == VDM_CMD_Type.REQ)))
                        {
                           //Skip, if PD message was part of PR_SWAP AMS - since DUT initiating the PR_SWAP 
                           AtomicMessageSequence objAMS = m_ObjConfigHelper.StrmServ.GetAMSList_PortA.GetAMSForMsg(currMsg.ActualGlobalIndex, false);
                           // An Accept that belongs to a CONSUMER_SNK_PR_SWAP_STEADY AMS is
                           // skipped, so a power-role-swap acceptance is not timed as a
                           // sink-started AMS.
                           if ((objAMS != null) && (currMsg.msgType == MsgType.Accept) && (objAMS.m_AMSName == AMSName.CONSUMER_SNK_PR_SWAP_STEADY))
                           {
                              continue;
                           }
                           // Set for every qualifying message, whether or not the timing check
                           // below passes.
                           UpdateTestRes = true;
                           if (DUTGoodCRC != null)
                           {
                              // When the preceding GoodCRC acknowledges an Accept or a Soft_Reset,
                              // no delay is measured.
                              if ((DUTGoodCRC.msgTypeSec == MsgTypeSec.Accept) || (DUTGoodCRC.msgTypeSec == MsgTypeSec.Soft_Reset))
                              { }
                              else
                              {
                                 if (currMsg != null)
                                 {
                                    // Times are in seconds, so the gap is scaled to milliseconds:
                                    // a GoodCRC stopping at 1.000 and a message starting at 1.020
                                    // give 0.020 × 1000 = 20 ms, compared against tSinkDelay_ms.
                                    double dTimeDiff = currMsg.dStartTime - DUTGoodCRC.dStopTime;
                                    double diff_in_millisec = dTimeDiff * 1000;
                                    if (diff_in_millisec > PDSpecLimits.tSinkDelay_ms)
                                    {
                                       AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("CP3.1 error: tSinkDelay : Packet index {0}, Message {1}", currMsg.ActualGlobalIndex, currMsg.msgType.DeclaredName()));
                                    }
                                 }
                                 else
                                 {
                                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "CP3.1 error: PD message not initiated");
                                 }
                              }
                           }
                           else
                           {
                              // Reached when no GoodCRC was seen before the first qualifying
                              // message, so there is nothing to time from.
                              AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "CP3.1 error: Couldn't detect Rp level");
                           }
                        }
                     }
                  }
               }
            }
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
            ValidationResult.AddTest(Assertion_1);
            ObjErrResults_EleLst.AddCommChkElement(Err1);
         }
         catch (Exception ex)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(ex);
         }
      }
   }
   internal class COMMON_PROC_PD3_7_Tester_Sends_EPR_KeepAlive_Message : CommonProcedure
   {
      public Rev3Helper objHelper;
      private PDTestResult Assertion_1 = null;
      /// <summary>
      /// Collects both missing or wrong replies and out-of-range timings; any entry makes the
      /// assertion fail.
      /// </summary>
      private PD_Error_Element ErrNoEPRKeepAliveResp = null;


      public COMMON_PROC_PD3_7_Tester_Sends_EPR_KeepAlive_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
      {
      }

      public override void InitTestRes()
      {
         try
         {
            ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CommonProc_PD3_7_Tester_Sends_EPR_KeepAlive_Message);
            ValidationResult = new PDTestResult(CommonValTypeEn.CommonProc_PD3_7_Tester_Sends_EPR_KeepAlive_Message.DeclaredName(), "");
            Assertion_1 = new PDTestResult("Validate EPR_KeepAlive response message initiated by DUT", "");
            Assertion_1.TestAssertionDesc = "COMMON.PROC.PD3.7#1";
            ErrNoEPRKeepAliveResp = new PD_Error_Element("UUT didn't responded with EPR_KeepAlive_Ack");
            ErrNoEPRKeepAliveResp.UpdateDescriptionID(CommonProcedure_PD_Error.COMM_PROC_PD3_7_Err1);
         }
         catch (Exception ex)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(ex);
         }
      }
      public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

      public override PDTestResult ValidationResult
      {
         get;
         set;
      }

      public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
      {
         try
         {
            bool found = false;
            // The per-mode scan runs only if at least one ExtendedControl message with secondary
            // type EPR_KeepAlive exists in the capture; otherwise nothing is recorded and the
            // assertion passes.
            m_ObjValHelper.IsSpecificMsgFound(ref found, MsgType.ExtendedControl, false, VDM_CMD.EXIT_MODE, VDM_CMD_Type.NOTSET, MsgTypeSec.EPR_KeepAlive);
            if (found)
            {
               // Each dictionary entry is visited by its position p, which GetAMSStSpInd maps to a
               // start and stop index in the AMS list.
               System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, PDModeDetails>> lstPDModeDetails = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
               System.Collections.Generic.List<AtomicMessageSequence> amsLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
               System.Collections.Generic.List<PDMessage> Pdmsglist = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
               int amsStInd = -1, amsSpInd = -1;
               for (int p = 0; p < lstPDModeDetails.Count; p++)
               {
                  m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(p, out amsStInd, out amsSpInd, amsLst);

                  // A negative start or stop index records message index 0 with a "missing
                  // sequence" description, and the scan moves on to the next mode.
                  if ((amsStInd < 0) || (amsSpInd < 0))
                  {
                      ErrNoEPRKeepAliveResp.AddMessageInd(0);
                      ErrNoEPRKeepAliveResp.AddErrorDescription("Message sequence is missing" );
                     continue;
                  }
                  for (int i = amsStInd; i <= amsSpInd; i++)
                  {
                     GetDesiredAMS_Param objStartAMS = new GetDesiredAMS_Param(i, amsSpInd, AMSName.SingleMsgExchange, SOP_TYPE.SOP, false);
                     // Finds the next SingleMsgExchange AMS on SOP at or after index i and no
                     // later than amsSpInd; none left ends the scan for this mode.
                     AtomicMessageSequence objCurAMSinfo = m_ObjValHelper.GetDesiredAMS(objStartAMS, true, 0, AMSStatus.Set, true, true, AMSStatus_Secondary.Set);
                     if (objCurAMSinfo == null)
                     {
                        break;
                     }
                     // Takes the AMS just before the one found as the reference for timing, so a
                     // match at AMS index 0 throws here and the catch ends the whole validation.
                     AtomicMessageSequence prevAms = amsLst[objCurAMSinfo.AmsIndex - 1];
                     // Element 0 of the found exchange is treated as the keep-alive request and
                     // element 1 as its reply.
                     int index = objCurAMSinfo.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                     PDMessage keepAliveDUTReq = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                     TimeDiffCheck_EPR_KeepAlive(ErrNoEPRKeepAliveResp, prevAms, keepAliveDUTReq);

                     int indexAck = objCurAMSinfo.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                     PDMessage keepAliveTesterAck = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indexAck];
                     // A reply whose secondary type is not EPR_KeepAlive_Ack is recorded under the
                     // request's index.
                     if (keepAliveTesterAck.msgTypeSec != MsgTypeSec.EPR_KeepAlive_Ack)
                     {
                        ErrNoEPRKeepAliveResp.AddMessageInd(objCurAMSinfo.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                     }
                     // Jumps to the found AMS, so after the loop's increment the search resumes at
                     // the next AMS instead of rescanning it.
                     i = objCurAMSinfo.AmsIndex;
                  }
               }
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
            // Any recorded index makes this assertion Fail, not Warning.
            if (ErrNoEPRKeepAliveResp.MsgInd.Count == 0)
            {
               Assertion_1.UpdateTestResult(TestResult.Pass);
            }
            else
            {
               Assertion_1.UpdateTestResult(TestResult.Fail);
            }

            MapPDPacketandErrorDescToTestResult(Assertion_1, ErrNoEPRKeepAliveResp);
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
            ValidationResult.AddTest(Assertion_1);
            ObjErrResults_EleLst.AddCommChkElement(ErrNoEPRKeepAliveResp);
         }
         catch (Exception ex)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(ex);
         }
      }
      /// <summary>
      /// Takes the last message of the preceding AMS, finds the matching EPR_KeepAlive_Ack GoodCRC
      /// from that point, and requires the gap from it to the given request to fall inside the
      /// tSinkEPRKeepAlive limits; it writes only to the error element passed in.
      /// </summary>
      public void TimeDiffCheck_EPR_KeepAlive(PD_Error_Element ErrNoEPRKeepAliveResp, NorveVo.AMS_validation.AtomicMessageSequence prevAms, PDMessage keepAliveDUTReq)
      {
         try
         {
            int msgInd;
            int lengthInd;

            // Without child AMSs the last expected element of prevAms is used; otherwise the last
            // element of its last child, so the reference is the final message of the whole
            // exchange.
            if ((prevAms.ChildAMSLst == null) || (prevAms.ChildAMSLst.Count == 0))
            {
               lengthInd = prevAms.ExpAMS.AmsElement.Count;
               msgInd = prevAms.ExpAMS.AmsElement[lengthInd - 1].ObtainedPDMsgIndex;
            }
            else
            {
               int ind = prevAms.ChildAMSLst.Count;
               lengthInd = prevAms.ChildAMSLst[ind - 1].ExpAMS.AmsElement.Count;
               msgInd = prevAms.ChildAMSLst[ind - 1].ExpAMS.AmsElement[lengthInd - 1].ObtainedPDMsgIndex;
            }
            PDMessage KeepAlivePartner = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd];
            // Searches for a message with secondary type EPR_KeepAlive_Ack_GoodCRC sent by the
            // opposite side to that final message, starting at its global index.
            ValidateMsgSeq tobeValidateMsg = new ValidateMsgSeq(MsgType.NOTSET, !KeepAlivePartner.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_KeepAlive_Ack_GoodCRC);
            PDMessage keepAliveACK = m_ObjValHelper.objHelper.Get_PDMessage(m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, tobeValidateMsg, SOP_TYPE.SOP, null, KeepAlivePartner.ActualGlobalIndex);

            // Math.Abs makes the order of the two times irrelevant, and no unit scaling is
            // applied: an ack GoodCRC stopping at 10.0 and a request starting at 10.9 give 0.9,
            // compared directly with the limits.
            double TimeDiff = Math.Abs(keepAliveDUTReq.dStartTime - keepAliveACK.dStopTime);

            // Both limits are inclusive; a gap exactly equal to either one passes.
            if ((TimeDiff >= PDSpecLimits.tSinkEPRKeepAlive_min) && (TimeDiff <= PDSpecLimits.tSinkEPRKeepAlive_max))
            { }
            else
            {
               // The error points at the first message of the preceding AMS, not at the late
               // request, and the description prints the maximum limit followed by "s".
               ErrNoEPRKeepAliveResp.AddMessageInd(prevAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
               ErrNoEPRKeepAliveResp.AddErrorDescription(string.Format("Tester failed to sent EPR_KeepAlive within {0}s", PDSpecLimits.tSinkEPRKeepAlive_max));
            }
         }
         catch (Exception ex)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(ex);
         }
      }
   }
}
