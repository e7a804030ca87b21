/*
 * Checks a captured port A trace for correct Rp-based collision avoidance by a PD 3.0 device. As a
 * source, the device must signal SinkTxNG long enough before it starts an AMS and release the bus
 * soon after. As a sink, it must start an AMS only within a delay after Rp changes. InitTestRes
 * must run first, because it creates the result objects and the three shared error elements.
 * Validate then walks each REV3_0 contract's AMS range and calls the three step methods, which add
 * message indices and descriptions to those error elements. UpdateCommonTestDesc turns the
 * collected errors into the assertion result, and AddTesttoMain attaches it. Timings come from
 * message timestamps in seconds, with CC-line voltage samples as a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.common_check
{
  internal class Common_Check_PD_13_Check_Correct_Use_of_Rp : CommonCheck
  {
    /// <summary>
    /// Replaced by InitTestRes; AddTesttoMain later adds Err1 to it.
    /// </summary>
    public override TestCaseHelper.Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

    /// <summary>
    /// Contract-level result; InitTestRes creates it and AddTesttoMain adds assertion1 to it.
    /// Validate writes to it directly only when a contract had no checkable AMS.
    /// </summary>
    public override TestCaseHelper.PDTestResult ValidationResult { get; set; }

    /// <summary>
    /// Err1 collects failures from Step1Validation's SinkTxNG checks, Err2 collects bus-hold
    /// failures from Step1Validation and Step2Validation, and Err3 collects Step3Validation
    /// failures. All three stay null until InitTestRes runs.
    /// </summary>
    private TestCaseHelper.PD_Error_Element Err1 = null;
    private TestCaseHelper.PD_Error_Element Err2 = null;
    private TestCaseHelper.PD_Error_Element Err3 = null;
    /// <summary>
    /// Single assertion whose pass or fail state UpdateCommonTestDesc derives from ErrLst.
    /// </summary>
    private TestCaseHelper.PDTestResult assertion1 = null;
    /// <summary>
    /// Created once here; each InitTestRes call appends Err1, Err2 and Err3 again, so the list
    /// holds duplicates if it is called more than once.
    /// </summary>
    private List<TestCaseHelper.PD_Error_Element> ErrLst = null;

    public Common_Check_PD_13_Check_Correct_Use_of_Rp(
      USBPDConfigHelper objConfigHelper,
      PDValidationHelper objValHelper)
      : base(objConfigHelper, objValHelper)
    {
      this.ErrLst = new List<TestCaseHelper.PD_Error_Element>();
    }

    public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
    {
      try
      {
        // For a cable DUT, Validate returns at once and leaves every result untouched.
        if (ModuleHelper.DUTType == USBPDDeviceType.CBL)
          return;
        List<AtomicMessageSequence> allPdMsgSeq = this.m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
        // The list position, not the dictionary key, is what is later passed to GetAMSStSpInd as
        // pdModeIndex.
        List<KeyValuePair<int, PDModeDetails>> ltSuppPDModeDetails = this.m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList<KeyValuePair<int, PDModeDetails>>();
        // This list is indexed by the GlobalStIndex and GlobalSpIndex values of the AMS objects
        // throughout this class.
        List<PDMessage> TotalmsgList = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
        // Runs over the whole trace before any contract is checked, and only sets the inherited
        // UpdateTestRes flag.
        this.IsPacketFound(TotalmsgList);
        for (int pdModeIndex = 0; pdModeIndex < ltSuppPDModeDetails.Count; ++pdModeIndex)
        {
          // Contracts of any other revision get neither validation nor a result entry.
          if (ltSuppPDModeDetails[pdModeIndex].Value.rev == PD_Spec_Revision.REV3_0)
          {
            int iStAMS;
            int iSpAMS;
            // Yields an inclusive range of positions in allPdMsgSeq for this contract.
            this.m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(pdModeIndex, out iStAMS, out iSpAMS, allPdMsgSeq);
            // anyAmsChecked turns true only for an AMS that is not on the ignore list; resetFound
            // stays set for the rest of this contract once a reset is seen.
            bool anyAmsChecked = false;
            bool resetFound = false;
            int unresolvedIndex = -1;
            // GetAMSStSpInd reports a range that cannot be resolved with -1; such a contract is
            // skipped, and then anyAmsChecked stays false.
            if (iStAMS > unresolvedIndex && iSpAMS > unresolvedIndex)
            {
              for (int amsIndex = iStAMS; amsIndex <= iSpAMS; ++amsIndex)
              {
                // A non-null match means this AMS is listed as ignored for the ContractNeg check,
                // so it is neither validated nor counted in anyAmsChecked.
                ComValIgnMod matchingElement = this.m_ObjValHelper.IgnoreList.GetMatchingElement(amsIndex, true, CommonValTypeEn.ContractNeg, false, PDOEnum.Unknown, false, AMSName.SoftReset, MsgType.UnKnown, MsgType.UnKnown);
                if (matchingElement == null)
                {
                  anyAmsChecked = true;
                  AtomicMessageSequence atomicMessageSequence = allPdMsgSeq[amsIndex];
                  // The successor is looked up from the current AMS's start index, and its start
                  // bounds the reset scan and Step2's window.
                  AtomicMessageSequence nextAms = LibExtension.GetNextAMS(allPdMsgSeq, atomicMessageSequence.GlobalStIndex, 0);
                  if (atomicMessageSequence.m_AMSName != AMSName.SoftReset)
                  {
                    // An AMS with no following AMS is never validated.
                    if (nextAms != null)
                    {
                      bool skipAms;
                      // An AMS is validated only if it is SOP, is neither GoodCrc nor NOT_MATCHED,
                      // its successor is neither GoodCrc nor VDM, its first expected request is
                      // not Discover_Identity, and the tester did not start it. If BIsTesterInit
                      // is null, reading .Value throws, and the outer catch ends the whole
                      // validation. SoftReset was already excluded above, so any AMS that meets
                      // every condition gets validated.
                      if (atomicMessageSequence.SopType == SOP_TYPE.SOP && atomicMessageSequence.m_AMSName != AMSName.GoodCrc && (atomicMessageSequence.m_AMSName != AMSName.NOT_MATCHED && nextAms.m_AMSName != AMSName.GoodCrc) && (nextAms.m_AMSName != AMSName.VDM && atomicMessageSequence.ExpAMS.AmsElement[0].ReqMsgType != MsgType.Discover_Identity && !atomicMessageSequence.BIsTesterInit.Value))
                        skipAms = atomicMessageSequence.m_AMSName == AMSName.SoftReset;
                      else
                        skipAms = true;
                      if (skipAms)
                      {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, string.Format("Skipped: {0} Index: {1}", atomicMessageSequence.m_AMSName.DeclaredName(), atomicMessageSequence.AmsIndex));
                      }
                      else
                      {
                        if (nextAms.m_AMSName != AMSName.SoftReset && atomicMessageSequence.m_AMSName != AMSName.SoftReset)
                        {
                          // The scan reads the message after each index. For example, with a stop
                          // index of 10 and a next start of 13, messages 11, 12 and 13 are
                          // inspected, so the next AMS's first message is included.
                          for (int msgIndex = atomicMessageSequence.GlobalSpIndex; msgIndex < nextAms.GlobalStIndex; ++msgIndex)
                          {
                            if (msgIndex > 0)
                            {
                              PDMessage nextMsg = TotalmsgList[msgIndex + 1];
                              // The parentheses group the Control test with the GotoMin state: a
                              // Soft_Reset message alone is enough, but a Control message counts
                              // only when its present FSM state is GotoMin.
                              if (nextMsg != null && (nextMsg.msgType == MsgType.Soft_Reset || nextMsg.msgType == MsgType.Control && nextMsg.fsmState_Present == MsgTypeSec.GotoMin))
                              {
                                resetFound = true;
                                break;
                              }
                            }
                          }
                        }
                        // resetFound is not reset inside the loop, so after one reset is found, every
                        // later AMS in the same contract is skipped.
                        if (resetFound)
                        {
                          FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, string.Format("Skipped: {0} Index: {1}", atomicMessageSequence.m_AMSName.DeclaredName(), atomicMessageSequence.AmsIndex));
                        }
                        else
                        {
                          FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, string.Format("Validating: {0} Index: {1}", atomicMessageSequence.m_AMSName.DeclaredName(), atomicMessageSequence.AmsIndex));
                          // Step1 and Step2 act only when the AMS power role is Source, and Step3
                          // only when it is Sink, so each AMS is checked by either the first two
                          // steps or the last one.
                          this.Step1Validation(atomicMessageSequence);
                          this.Step2Validation(nextAms, atomicMessageSequence);
                          this.Step3Validation(atomicMessageSequence, amsIndex, allPdMsgSeq);
                        }
                      }
                    }
                  }
                  else
                    continue;
                }
              }
            }
            // Reached when the range was unresolved or every AMS in it was on the ignore list. A
            // matched AMS inside the index range still gives Pass with a missing-sequence note;
            // otherwise only a description is written.
            if (!anyAmsChecked)
            {
              AtomicMessageSequence atomicMessageSequence = allPdMsgSeq.Find(x => x.m_AMSName != AMSName.NOT_MATCHED && x.AmsIndex >= iStAMS && x.AmsIndex <= iSpAMS);
              if (atomicMessageSequence != null)
              {
                this.ValidationResult.UpdateTestResult(TestResult.Pass);
                this.ValidationResult.UpdateTestDesc(this.TestId + ": Message sequence is missing", -1, true);
              }
              else
                this.ValidationResult.UpdateTestDesc("No AMS sequence", -1, false);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // An exception here stops the loop over all remaining contracts, but errors already
        // collected in Err1, Err2 and Err3 are kept.
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
    }

    /// <summary>
    /// Decodes each message header with its SOP type and message type, and sets UpdateTestRes when
    /// the PowerRole parameter equals 2. It stops at the first such message; a null or empty list
    /// leaves the flag unchanged.
    /// </summary>
    private void IsPacketFound(List<PDMessage> MsgLst)
    {
      if (MsgLst == null)
        return;
      for (int index = 0; index < MsgLst.Count; ++index)
      {
        PDMessage pdMessage = MsgLst[index];
        if (UsbPDHelper.GetHeaderDetails(pdMessage.Header, pdMessage.sopType, pdMessage.msgType).GetPDOElement(PDOEnum.PowerRole).ParamValue == 2U)
        {
          this.UpdateTestRes = true;
          break;
        }
      }
    }

    /// <summary>
    /// Checks a sink-started AMS against the most recent Rp-level message at or before its start,
    /// found by searching backward by ActualGlobalIndex. The SinkTxOK-group and SinkTxNG-group
    /// candidates are compared by start time. The AMS passes at once when no NG message exists or
    /// the latest OK message is newer. When NG is the newer one, the AMS must start more than 0 ms
    /// and less than tSinkDelay_ms after it. For example, NG at 1.2000 s and AMS start at 1.2150 s
    /// gives 15 ms.
    /// </summary>
    private void Step3Validation(
      AtomicMessageSequence CurrSeq,
      int currAMSInd,
      List<AtomicMessageSequence> msgSeq)
    {
      try
      {
        if (CurrSeq.PwrRole != Port_Power_Role.Sink)
          return;
        PDMessage amsStartMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[CurrSeq.GlobalStIndex];
        PDMessage sinkTxOkMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => (x.msgTypeSec == MsgTypeSec.REQDef || x.msgTypeSec == MsgTypeSec.REQDef3p0 || x.msgTypeSec == MsgTypeSec.GetRDODef3p0) && x.ActualGlobalIndex <= CurrSeq.GlobalStIndex);
        PDMessage sinkTxNgMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => (x.msgTypeSec == MsgTypeSec.REQ || x.msgTypeSec == MsgTypeSec.REQ3p0 || x.msgTypeSec == MsgTypeSec.GetRDO3p0) && x.ActualGlobalIndex <= CurrSeq.GlobalStIndex);
        // Neither Rp-level message was seen before the AMS, so the Rp level at its start is
        // unknown and the AMS is recorded as a failure.
        if (sinkTxOkMsg == null && sinkTxNgMsg == null)
        {
          this.Err3.AddMessageInd(amsStartMsg.ActualGlobalIndex);
          this.Err3.AddErrorDescription("Couldn't capture Rp Level");
        }
        else
        {
          if (sinkTxNgMsg == null || sinkTxOkMsg != null && sinkTxOkMsg.dStartTime > sinkTxNgMsg.dStartTime)
            return;
          // An AMS at position 0 has no earlier sequence in the trace, so it is reported instead
          // of timed.
          if (currAMSInd <= 0)
          {
            this.Err3.AddMessageInd(amsStartMsg.ActualGlobalIndex);
            this.Err3.AddErrorDescription("Sequence is missing");
          }
          else if (msgSeq != null)
          {
            // Timestamps are in seconds, so the gap is scaled by 1000. A gap of exactly 0 ms fails
            // the strict lower bound.
            double totalMilliSeconds = Math.Abs(amsStartMsg.dStartTime - sinkTxNgMsg.dStartTime) * 1000.0;
            if (totalMilliSeconds > 0.0 && totalMilliSeconds < PDSpecLimits.tSinkDelay_ms)
            {
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, string.Format("Step-3B Obt:{0}ms and Exp: Less than {1}ms", totalMilliSeconds.ToString("#0.#####"), PDSpecLimits.tSinkDelay_ms));
            }
            else
            {
              this.Err3.AddMessageInd(amsStartMsg.ActualGlobalIndex);
              this.Err3.AddErrorDescription(string.Format("tSinkDelay timer validation. Exp:{0}ms and obt:{1}ms", PDSpecLimits.tSinkDelay_ms, totalMilliSeconds.ToString("#0.#####")));
            }
          }
          else
          {
            this.Err3.AddMessageInd(amsStartMsg.ActualGlobalIndex);
            this.Err3.AddErrorDescription("Capture for SinkTxNG is missing");
          }
        }
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
        this.Err3.AddErrorDescription("Error occured.3");
      }
    }

    /// <summary>
    /// Checks how long a source holds the bus after its AMS ends. The window runs from the AMS
    /// start to the next AMS start, or to the last message when there is none. The first Request or
    /// Accept in that window, excluding the PR_Swap and REQ secondary types, is taken as the
    /// release point. It must start within tSrcHoldsBus_ms of the AMS's last message. For example,
    /// last message at 2.000 s and release at 2.012 s gives 12 ms.
    /// </summary>
    private void Step2Validation(AtomicMessageSequence NextAMS, AtomicMessageSequence CurrSeq)
    {
      try
      {
        if (CurrSeq.PwrRole != Port_Power_Role.Source)
          return;
        int endIndex = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1;
        if (NextAMS != null)
          endIndex = NextAMS.GlobalStIndex;
        PDMessage amsStartMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[CurrSeq.GlobalStIndex];
        PDMessage amsLastMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[CurrSeq.GlobalSpIndex];
        // The bounds compare ActualGlobalIndex values with endIndex and amsStartMsg, which mixes
        // message fields with list positions.
        PDMessage busReleaseMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (x.msgType == MsgType.Request || x.msgType == MsgType.Accept) && x.msgTypeSec != MsgTypeSec.PR_Swap && x.msgTypeSec != MsgTypeSec.REQ && x.ActualGlobalIndex <= endIndex && x.ActualGlobalIndex >= amsStartMsg.ActualGlobalIndex);
        if (amsLastMsg != null && busReleaseMsg != null)
        {
          double holdTimeMs = Math.Abs(busReleaseMsg.dStartTime - amsLastMsg.dStartTime) * 1000.0;
          if (holdTimeMs >= 0.0 && holdTimeMs <= PDSpecLimits.tSrcHoldsBus_ms)
            return;
          this.Err2.AddMessageInd(amsLastMsg.ActualGlobalIndex);
          this.Err2.AddErrorDescription(string.Format("tSrcHoldsBus timer validation fails. Exp: {0}ms and obt: {1}ms", PDSpecLimits.tSrcHoldsBus_ms, holdTimeMs.ToString("#0.#####")));
        }
        else
        {
          // With no release message, the first message of the next AMS stands in for it, and the
          // gap is measured from start time to start time.
          PDMessage endMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[endIndex];
          double holdTimeMs = endMsg != null ? Math.Abs(endMsg.dStartTime - amsLastMsg.dStartTime) * 1000.0 : 0.0;
          if (holdTimeMs > PDSpecLimits.tSrcHoldsBus_ms)
          {
            // The error is recorded only when the later message was sent in the Source role;
            // otherwise the long gap is just logged.
            if (endMsg.msgPwrRole == Port_Power_Role.Source)
            {
              this.Err2.AddMessageInd(endMsg.ActualGlobalIndex);
              this.Err2.AddErrorDescription(string.Format("tSrcHoldsBus timer validation fails for {0} AMS. Exp: {1}ms and obt: {2}ms", NextAMS.m_AMSName.DeclaredName(), PDSpecLimits.tSrcHoldsBus_ms, holdTimeMs.ToString("#0.#####")));
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, string.Format("DUT initiated next AMS within 50ms. Initiated msg: Glb Index:{0}", endIndex) + string.Format(" and msg type: {0}", endMsg.msgType.DeclaredName()));
          }
          else
          {
            // When the message gap is within the limit, a reset at the boundary passes outright.
            // Otherwise the CC-voltage estimate decides, and a failed voltage search returns 0.0,
            // which also passes. Any failure is reported with the message-based gap, not the
            // voltage-based one.
            if (endMsg.msgType == MsgType.Hard_Reset || endMsg.msgType == MsgType.Soft_Reset || this.Validate_tSrcHoldsBus_Using_CCVoltage(amsLastMsg, endMsg) * 1000.0 <= PDSpecLimits.tSrcHoldsBus_ms)
              return;
            this.Err2.AddMessageInd(CurrSeq.GlobalSpIndex);
            this.Err2.AddErrorDescription(string.Format("tSrcHoldsBus timer validation fails. Exp: {0}ms and Obt: {1}ms", PDSpecLimits.tSrcHoldsBus_ms, holdTimeMs.ToString("#0.#####")));
          }
        }
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
        this.Err2.AddErrorDescription("Error occured.2");
      }
    }

    /// <summary>
    /// Checks a source-started AMS against the last PR_Swap, REQ3p0 or REQ message (the NG group)
    /// and the last matching default-type message (the OK group) at or before its start. An OK
    /// message newer than the NG message means SinkTxNG was not in force, which is an Err1 failure.
    /// Otherwise the gap from the NG message to the AMS start must reach tSinkTx_Min_ms. A gap that
    /// is too short is re-measured from the CC voltage.
    /// </summary>
    private void Step1Validation(AtomicMessageSequence CurrSeq)
    {
      try
      {
        if (CurrSeq.PwrRole != Port_Power_Role.Source)
          return;
        PDMessage sinkTxNgMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => (x.msgTypeSec == MsgTypeSec.PR_Swap || x.msgTypeSec == MsgTypeSec.REQ3p0 || x.msgTypeSec == MsgTypeSec.REQ) && x.ActualGlobalIndex <= CurrSeq.GlobalStIndex);
        PDMessage sinkTxOkMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => (x.msgTypeSec == MsgTypeSec.PR_SwapDef || x.msgTypeSec == MsgTypeSec.REQDef3p0 || x.msgTypeSec == MsgTypeSec.REQDef) && x.ActualGlobalIndex <= CurrSeq.GlobalStIndex);
        if (sinkTxOkMsg != null && sinkTxNgMsg != null && sinkTxOkMsg.ActualGlobalIndex > sinkTxNgMsg.ActualGlobalIndex)
        {
          this.Err1.AddMessageInd(CurrSeq.GlobalStIndex);
          this.Err1.AddErrorDescription("SinkTxNG is not set");
        }
        else
        {
          // The start time comes from the first obtained message of the first expected element,
          // not from GlobalStIndex as in the other steps.
          PDMessage amsStartMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[CurrSeq.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex];
          if (sinkTxNgMsg != null)
          {
            double gapMs = Math.Abs(amsStartMsg.dStartTime - sinkTxNgMsg.dStartTime) * 1000.0;
            if (gapMs >= PDSpecLimits.tSinkTx_Min_ms)
            {
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, "tSinkTx_Min_ms Time Dif: " + gapMs.ToString("#0.#####") + "ms");
              // The AMS that follows the NG message is examined only when it lies before the
              // current AMS and is SOP with a known stop index. The bus-hold gap is then
              // remeasured from that AMS's last message stop time to the current start.
              AtomicMessageSequence nextAms = LibExtension.GetNextAMS(this.m_ObjConfigHelper.StrmServ.GetAMSList_PortA, sinkTxNgMsg.ActualGlobalIndex, 0);
              if (nextAms != null && nextAms.AmsIndex < CurrSeq.AmsIndex && nextAms.SopType == SOP_TYPE.SOP && nextAms.GlobalSpIndex > -1)
              {
                PDMessage nextAmsLastMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[nextAms.GlobalSpIndex];
                gapMs = Math.Abs(amsStartMsg.dStartTime - nextAmsLastMsg.dStopTime) * 1000.0;
                if (gapMs >= PDSpecLimits.tSrcHoldsBus_ms)
                {
                  AtomicMessageSequence prevAms = LibExtension.GetPrevAMS(this.m_ObjConfigHelper.StrmServ.GetAMSList_PortA, CurrSeq.GlobalStIndex);
                  bool prevAmsStartedByDut;
                  if (prevAms == null)
                  {
                    prevAmsStartedByDut = false;
                  }
                  else
                  {
                    bool? bisTesterInit = prevAms.BIsTesterInit;
                    // The & operator binds tighter than &&, so this is true only when
                    // BIsTesterInit is known to be false and the NG message comes before the
                    // previous AMS starts.
                    prevAmsStartedByDut = bisTesterInit.GetValueOrDefault() == false & bisTesterInit.HasValue && sinkTxNgMsg.ActualGlobalIndex < prevAms.GlobalStIndex;
                  }
                  // In that case the bus-hold gap is measured again from the previous AMS's end,
                  // and an error is recorded only if that gap also reaches the limit. In every
                  // other case the earlier gap is reported as a failure at once.
                  if (prevAmsStartedByDut)
                  {
                    if (prevAms.GlobalSpIndex > -1)
                    {
                      PDMessage prevAmsLastMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[prevAms.GlobalSpIndex];
                      gapMs = Math.Abs(amsStartMsg.dStartTime - prevAmsLastMsg.dStopTime) * 1000.0;
                      if (gapMs >= PDSpecLimits.tSrcHoldsBus_ms)
                      {
                        this.Err2.AddMessageInd(CurrSeq.GlobalStIndex);
                        this.Err2.AddErrorDescription(string.Format("Failure in tSrcHoldBus timer validation.Exp: Max: {0}ms, obt: {1}ms", PDSpecLimits.tSrcHoldsBus_ms, gapMs.ToString("#0.#####")));
                      }
                    }
                    else
                      FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Previous AMS index is not taking properly. Cur AMS index {0}", CurrSeq.AmsIndex));
                  }
                  else
                  {
                    this.Err2.AddMessageInd(CurrSeq.GlobalStIndex);
                    this.Err2.AddErrorDescription(string.Format("Failure in tSrcHoldBus timer validation.Exp: Max: {0}ms, obt: {1}ms", PDSpecLimits.tSrcHoldsBus_ms, gapMs.ToString("#0.#####")));
                  }
                }
                // Logs whichever gap value was computed last on the path taken above.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DetailedInfo, "tSrcHoldsBus_ms Time Dif: " + gapMs.ToString("#0.#####") + "ms");
              }
            }
            else
            {
              // Adds 1.6 ms before comparing again; for example, 14.5 ms becomes 16.1 ms. Only a
              // gap still below the minimum falls back to the voltage estimate.
              gapMs += 1.6;
              if (gapMs < PDSpecLimits.tSinkTx_Min_ms)
              {
                // The voltage estimate replaces the message gap, and a 0.0 result from a failed
                // search is compared the same way.
                gapMs = this.Validate_tSinkTx_Using_CCVoltage(CurrSeq, amsStartMsg.dStartTime, sinkTxNgMsg) * 1000.0;
                if (gapMs < PDSpecLimits.tSinkTx_Min_ms)
                {
                  this.Err1.AddMessageInd(CurrSeq.GlobalStIndex);
                  this.Err1.AddErrorDescription(string.Format("Failure in tSinkTx min timer validation.Exp: Min: {0}ms, Obt: {1}ms", PDSpecLimits.tSinkTx_Min_ms, gapMs.ToString("#0.#####")));
                }
              }
            }
          }
          else
          {
            // With no NG message at all, the Rp change can only be located from the CC voltage.
            double gapMs = this.Validate_tSinkTx_Using_CCVoltage(CurrSeq, amsStartMsg) * 1000.0;
            if (gapMs < PDSpecLimits.tSinkTx_Min_ms)
            {
              this.Err1.AddMessageInd(CurrSeq.GlobalStIndex);
              this.Err1.AddErrorDescription("SinkTxNG is not set");
            }
          }
        }
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
        this.Err1.AddErrorDescription("Error occured.1");
      }
    }

    /// <summary>
    /// Must run before Validate, because it creates every object the steps and reports write to.
    /// </summary>
    public override void InitTestRes()
    {
      try
      {
        this.ObjErrResults_EleLst = new TestCaseHelper.Common_Check_PD_Element_List(CommonValTypeEn.ContractNeg);
        this.ValidationResult = new TestCaseHelper.PDTestResult(CommonValTypeEn.ContractNeg.DeclaredName() ?? "", "");
        this.assertion1 = new TestCaseHelper.PDTestResult("Rp Level Validation", "");
        this.assertion1.TestAssertionDesc = "COMMON.CHECK.PD.13#1";
        this.Err1 = new TestCaseHelper.PD_Error_Element("Source UUT starts AMS");
        this.Err1.UpdateDescriptionID(CommonCheck_PD_Error.CommonCheck_PD_13E88);
        this.Err2 = new TestCaseHelper.PD_Error_Element("End of Source UUT AMS");
        this.Err2.UpdateDescriptionID(CommonCheck_PD_Error.CommonCheck_PD_13E89);
        this.Err3 = new TestCaseHelper.PD_Error_Element("Sink UUT starts an AMS");
        this.Err3.UpdateDescriptionID(CommonCheck_PD_Error.CommonCheck_PD_13E90);
        this.ErrLst.Add(this.Err1);
        this.ErrLst.Add(this.Err2);
        this.ErrLst.Add(this.Err3);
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
        // Fail is set when any error element has at least one message index, and NOTTESTED
        // otherwise, so this assertion is never set to Pass here. Entries written only by catch
        // blocks add a description without an index, so on their own they do not cause Fail.
        if (this.ErrLst.Find(x => x.MsgInd.Count > 0) == null)
          this.assertion1.UpdateTestResult(TestResult.NOTTESTED);
        else
          this.assertion1.UpdateTestResult(TestResult.Fail);
        this.MapPDPacketandErrorDescToTestResult(this.assertion1, this.ErrLst);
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
        this.ValidationResult.AddTest(this.assertion1);
        // Only Err1 is added to the element list; Err2 and Err3 reach the report through ErrLst in
        // UpdateCommonTestDesc.
        this.ObjErrResults_EleLst.AddCommChkElement(this.Err1);
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
    }

    /// <summary>
    /// Estimates, in seconds, how long before the current AMS start the CC line passed a threshold
    /// 0.1 V above the voltage sampled at the NG message's stop time. The search starts 2 ms after
    /// the previous AMS's last message. It returns 0.0 whenever the previous AMS, its last message,
    /// a positive voltage or a matching tick cannot be found. For example, a start at 5.030 s and a
    /// crossing at 5.012 s give 0.018.
    /// </summary>
    private double Validate_tSinkTx_Using_CCVoltage(
      AtomicMessageSequence curAmsSeq,
      double curAmsPdMsgStartTime,
      PDMessage rpChangeAssertMsg)
    {
      double timeDiff = 0.0;
      try
      {
        int activeCcLine = ModuleHelper.GetActiveCCLine(this.m_ObjConfigHelper.m_objPDCtrl);
        AtomicMessageSequence prevAms = LibExtension.GetPrevAMS(this.m_ObjConfigHelper.StrmServ.GetAMSList_PortA, curAmsSeq.GlobalStIndex);
        if (prevAms != null)
        {
          // The GoodCRC index of the previous AMS's last expected element is preferred. A negative
          // value falls back to the first obtained message index, and an index of 0 or less leaves
          // the message null.
          int lastMsgIndex = prevAms.ExpAMS.AmsElement[prevAms.ExpAMS.AmsElement.Count - 1].GoodCRCInd;
          PDMessage prevAmsLastPdMsg = null;
          if (lastMsgIndex < 0)
            lastMsgIndex = prevAms.ExpAMS.AmsElement[prevAms.ExpAMS.AmsElement.Count - 1].FirstObtainedPDMsgIndex;
          if (lastMsgIndex > 0)
            prevAmsLastPdMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[lastMsgIndex];
          if (prevAmsLastPdMsg != null)
          {
            double rpChangeCCVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime(activeCcLine, rpChangeAssertMsg.dStopTime);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} Rp change voltage : {2} at Time {3} ms and previous AMS start time {4}ms and stop time {5} ms", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeCCVoltage, rpChangeAssertMsg.dStopTime, prevAmsLastPdMsg.dStartTime, prevAmsLastPdMsg.dStopTime));
            if (rpChangeCCVoltage > 0.0)
            {
              rpChangeCCVoltage += 0.1;
              double measurementInterval = this.Get_Ams_Max_Measurement_Interval(prevAmsLastPdMsg.dStopTime, rpChangeAssertMsg.dStopTime);
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} Rp change measurement duration in sec : {2} sec, Rp voltage : {3}V", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, measurementInterval, rpChangeCCVoltage));
              // Passes false as the last argument, where the bus-hold search passes true. The
              // window is at least tSrcHoldsBus_InSec long.
              long rpChangeTime = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(activeCcLine, prevAmsLastPdMsg.dStopTime + 0.002, measurementInterval, rpChangeCCVoltage, false);
              if (rpChangeTime > 0L)
              {
                double rpChangeTimeInSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rpChangeTime);
                timeDiff = curAmsPdMsgStartTime - rpChangeTimeInSec;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} Rp time difference : {2} sec, Previous start Time : {3} ms at index #{4}, Rp change voltage : {5}V", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, timeDiff, (prevAmsLastPdMsg.dStopTime + 0.002), prevAmsLastPdMsg.ActualGlobalIndex, rpChangeCCVoltage));
              }
              else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} rpChangeTime : {2}, rpChangeCCVoltage : {3}", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeTime, rpChangeCCVoltage));
            }
            else
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} rpChangeCCVoltage : {2}V", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeCCVoltage));
          }
          else
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + MethodBase.GetCurrentMethod().Name + " prevAmsLastPdMsg is null");
        }
        else
          FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + MethodBase.GetCurrentMethod().Name + " prevAms is null");
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return timeDiff;
    }

    /// <summary>
    /// Same search as the overload above, but the reference voltage is sampled 2 ms before the
    /// current AMS's first message. The result is measured from that message's stop time rather
    /// than its start time, and it is 0.0 on every failure path.
    /// </summary>
    private double Validate_tSinkTx_Using_CCVoltage(AtomicMessageSequence curAmsSeq, PDMessage curAmsPdMsg)
    {
      double timeDiff = 0.0;
      try
      {
        int activeCcLine = ModuleHelper.GetActiveCCLine(this.m_ObjConfigHelper.m_objPDCtrl);
        AtomicMessageSequence prevAms = LibExtension.GetPrevAMS(this.m_ObjConfigHelper.StrmServ.GetAMSList_PortA, curAmsSeq.GlobalStIndex);
        if (prevAms != null)
        {
          int lastMsgIndex = prevAms.ExpAMS.AmsElement[prevAms.ExpAMS.AmsElement.Count - 1].GoodCRCInd;
          PDMessage prevAmsLastPdMsg = null;
          if (lastMsgIndex < 0)
            lastMsgIndex = prevAms.ExpAMS.AmsElement[prevAms.ExpAMS.AmsElement.Count - 1].FirstObtainedPDMsgIndex;
          if (lastMsgIndex > 0)
            prevAmsLastPdMsg = this.m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[lastMsgIndex];
          if (prevAmsLastPdMsg != null)
          {
            double rpChangeCCVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime(activeCcLine, curAmsPdMsg.dStartTime - 0.002);
            if (rpChangeCCVoltage > 0.0)
            {
              rpChangeCCVoltage += 0.1;
              double measurementInterval = this.Get_Ams_Max_Measurement_Interval(prevAmsLastPdMsg.dStopTime, curAmsPdMsg.dStartTime);
              long rpChangeTime = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(activeCcLine, prevAmsLastPdMsg.dStopTime + 0.002, measurementInterval, rpChangeCCVoltage, false);
              if (rpChangeTime > 0L)
              {
                double rpChangeTimeInSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rpChangeTime);
                timeDiff = curAmsPdMsg.dStopTime - rpChangeTimeInSec;
              }
              else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} rpChangeTime : {2}", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeTime));
            }
            else
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} rpChangeCCVoltage : {2}V", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeCCVoltage));
          }
          else
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + MethodBase.GetCurrentMethod().Name + " prevAmsLastPdMsg is null");
        }
        else
          FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + MethodBase.GetCurrentMethod().Name + " prevAms is null");
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return timeDiff;
    }

    /// <summary>
    /// Estimates, in seconds, when the CC voltage crossed 0.1 V below the level seen 2 ms before
    /// the next AMS's first message, searching from the current AMS's last stop time with the last
    /// argument true. It returns the crossing time minus that stop time; for example, a stop at
    /// 3.100 s and a crossing at 3.115 s give 0.015. It returns 0.0 when no positive voltage or
    /// matching tick is found.
    /// </summary>
    private double Validate_tSrcHoldsBus_Using_CCVoltage(PDMessage curAmsSeqLastPdMsg, PDMessage nxtAmsSeqFirstPdMsg)
    {
      double timeDiff = 0.0;
      try
      {
        int activeCcLine = ModuleHelper.GetActiveCCLine(this.m_ObjConfigHelper.m_objPDCtrl);
        double rpChangeCCVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime(activeCcLine, nxtAmsSeqFirstPdMsg.dStartTime - 0.002);
        if (rpChangeCCVoltage > 0.0)
        {
          rpChangeCCVoltage -= 0.1;
          double measurementInterval = this.Get_Ams_Max_Measurement_Interval(curAmsSeqLastPdMsg.dStopTime, nxtAmsSeqFirstPdMsg.dStartTime);
          long rpChangeTime = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(activeCcLine, curAmsSeqLastPdMsg.dStopTime, measurementInterval, rpChangeCCVoltage, true);
          if (rpChangeTime > 0L)
          {
            double rpChangeTimeInSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rpChangeTime);
            timeDiff = rpChangeTimeInSec - curAmsSeqLastPdMsg.dStopTime;
          }
          else
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} rpChangeTime : {2}", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeTime));
        }
        else
          FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1} rpChangeCCVoltage : {2}", FWAppObj.FWHost.GetCurrentDateAndTime(), MethodBase.GetCurrentMethod().Name, rpChangeCCVoltage));
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return timeDiff;
    }

    /// <summary>
    /// Returns the absolute span between the two times in seconds, raised to tSrcHoldsBus_InSec
    /// when shorter, so a voltage search window is never narrower than that limit.
    /// </summary>
    private double Get_Ams_Max_Measurement_Interval(double startTimeInSec, double stopTimeInSec)
    {
      double interval = 0.0;
      try
      {
        interval = Math.Abs(stopTimeInSec - startTimeInSec);
        if (interval < PDSpecLimits.tSrcHoldsBus_InSec)
          interval = PDSpecLimits.tSrcHoldsBus_InSec;
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return interval;
    }
  }
}
