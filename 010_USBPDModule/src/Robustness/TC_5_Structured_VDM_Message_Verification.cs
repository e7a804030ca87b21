/*
 * Checks a captured USB PD trace for how the device under test answers structured VDM traffic,
 * once for each supported PD mode. For each mode, Validate limits the port A AMS list and message
 * list to that mode, checks the initial contract, and then walks a chain in which each stage runs
 * only if the one before returned true: the swap response, Discover Identity, Discover SVIDs,
 * Discover Mode with Enter and Exit Mode for each listed SVID, and finally Attention. Seven
 * assertion results are created fresh for each mode, and all of them are added to the summary
 * whether or not their stage ran. The CurrentIterationDetails object is shared through the chain,
 * and ValidateDiscModeAMS moves its AMS start index forward, so the later Enter, Exit and
 * Attention lookups use the moved start.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
  /// <summary>
  /// Structured VDM message verification test case.
  /// </summary>
  public class TC_5_Structured_VDM_Message_Verification : RobustnessTestcase
  {
    /// <summary>
    /// Constructor of the class.
    /// </summary>
    /// <param name="objTestCaseDetails"></param>
    /// <param name="tstrUtil"></param>
    /// <param name="valHelper"></param>
    public TC_5_Structured_VDM_Message_Verification(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objTestCaseDetails, tstrUtil, valHelper)
    {

    }

    /// <summary>
    /// Pre configure
    /// </summary>
    /// <returns></returns>
    public override bool PreConfigure()
    {
      // returnVal stays false unless the DUT is DRP or UFP and the base PreConfigure succeeds; an
      // exception is logged and also yields false.
      bool returnVal = false;
      try
      {
        if (ModuleHelper.DUTType == USBPDDeviceType.DRP || ModuleHelper.DUTType == USBPDDeviceType.UFP)
        {
          returnVal = base.PreConfigure();
        }
        else
        {
          // Any other DUT type records NotApplicable on the case result and skips the base
          // preconfiguration entirely.
          ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
          ObjTestResults.UpdateTestDesc($"This test case is not applicable for DUTType - {ModuleHelper.DUTType.DeclaredName()} ",-1);
        }
      }
      catch (Exception e)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(e);
      }
      return returnVal;
    }

    /// <summary>
    /// Configure function
    /// </summary>
    /// <returns></returns>
    public override bool Configure()
    {
      // Adds nothing to the base configuration except catching and logging an exception, which
      // turns a throw into a false return.
      bool returnVal = false;

      try
      {
        returnVal = base.Configure();
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return returnVal;
    }

    /// <summary>
    /// Validate func
    /// </summary>
    public override PDTestResult Validate()
    {
      // The base result is not kept; valPDResult is the summary that every per-mode assertion is
      // folded into, and it is returned even when an exception cuts the loop short.
      base.Validate();
      PDTestResult valPDResult = new PDTestResult("Structured VDM Message test", "");
      try
      {
        // Only the count of this dictionary is used; pdMode takes the values 0 to Count-1 and is
        // passed as the mode index to the range lookups below.
        Dictionary<int, PDModeDetails> dtPdMode = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

        for (int pdMode = 0; pdMode < dtPdMode.Count; pdMode++)
        {
          // The assertions are rebuilt on every mode pass, so a mode whose chain stops early still
          // reports the later assertions in their freshly created state.
          PDTestResult valAssertion1 = new PDTestResult("Initial PD Contract and DR SWap Response Verification", "TC_5#1");
          PDTestResult valAssertion2 = new PDTestResult("Discover Identity Response Verification", "TC_5#2");
          PDTestResult valAssertion3 = new PDTestResult("Discover SVIDs Response Verification", "TC_5#3");
          PDTestResult valAssertion4 = new PDTestResult("Discover Modes Response Verification", "TC_5#4");
          PDTestResult valAssertion5 = new PDTestResult("Enter Mode Response Verification", "TC_5#5");
          PDTestResult valAssertion6 = new PDTestResult("Exit Mode Response Verification", "TC_5#6");
          PDTestResult valAssertion7 = new PDTestResult("Attention Message Handling Verification", "TC_5#7");
          
          // Both lists come from port A and cover the whole capture; the two range lookups below
          // find this mode's slice within them.
          List<AtomicMessageSequence> amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
          List<PDMessage> pdMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
          // These initial values are replaced by the out parameters of the next call before they
          // are read.
          int stAmsInd = -1; int spAmsInd = -1;
          int spKtrlMsgInd = 0;

          // Finds this mode's AMS range, and the next call finds its message range; both ranges go
          // into CurrentIterationDetails so that every later search stays within this mode.
          ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(pdMode, out stAmsInd, out spAmsInd, amsList);
          ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdMode, out int asyStMsgInd, out int asySpMsgInd, pdMsgList);
          CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(pdMsgList, asyStMsgInd, asySpMsgInd, amsList, stAmsInd, spAmsInd);
          AtomicMessageSequence contractAMS;
          // Fills valAssertion1 with the initial contract check; ValidateDRSwapAMS may later
          // overwrite the result and description on the same object.
          ObjValHelp.Validate_UUT_PDC_Check(valAssertion1, objCurrentIterationDetail, out contractAMS);
          // verification of structured VDM structure for each mode supported by UUT starts here

          // validate DR Swap AMS
          bool isValid = ValidateDRSwapAMS(valPDResult, valAssertion1, objCurrentIterationDetail);
          
          // Each stage gates the next: if the swap check does not return true, assertions 2 to 7
          // are added as created.
          if (isValid)
          {
            int checkId = 2; int iStAmsList = 0; int iSpAmsList = 0;
            // Check ID 2 selects the AMS handed to the Discover Identity stage. The same AMS is
            // passed again to the Discover SVIDs stage, which keeps it as the Discover Identity
            // reference for its NAK handling.
            AtomicMessageSequence curAms = m_ObjPD2Helper.FindAMSForCheckID(valPDResult, checkId, objCurrentIterationDetail, out iStAmsList, out iSpAmsList, AMSName.ReceivedMsgIgnored_Check);
            PDMessage stucturVDMMsg;
            // On success stucturVDMMsg holds the DUT's Discover Identity ACK; the SVID stage below
            // overwrites it.
            isValid = Validate_VDM_Sequence(valAssertion2, objCurrentIterationDetail, AMSName.DiscID, VDM_CMD.DiscoverIdentity, curAms, out stucturVDMMsg);

            if (isValid)
            {
              isValid = Validate_VDM_Sequence(valAssertion3, objCurrentIterationDetail, AMSName.DiscSVID, VDM_CMD.DiscoverSVIDs, curAms, out stucturVDMMsg);

              if (isValid)
              {
                // stucturVDMMsg is now the DUT's Discover SVIDs ACK, whose SVID fields drive the
                // per-SVID Discover, Enter and Exit Mode checks.
                ValidateDiscModeAMS(valAssertion4, valAssertion5, valAssertion6, stucturVDMMsg, objCurrentIterationDetail);
                // Runs after ValidateDiscModeAMS, so its AMS search starts from whatever start
                // index that method last set on objCurrentIterationDetail.
                ValidateAttentionAMS(valAssertion7, objCurrentIterationDetail);
              }
            }
          }
          // Added unconditionally, including assertions whose stage was never reached.
          ObjValHelp.AddTestResult(valPDResult, valAssertion1);
          ObjValHelp.AddTestResult(valPDResult, valAssertion2);
          ObjValHelp.AddTestResult(valPDResult, valAssertion3);
          ObjValHelp.AddTestResult(valPDResult, valAssertion4);
          ObjValHelp.AddTestResult(valPDResult, valAssertion5);
          ObjValHelp.AddTestResult(valPDResult, valAssertion6);
          ObjValHelp.AddTestResult(valPDResult, valAssertion7);
        }
      }
      catch (Exception ex)
      {
        // An exception in any mode ends the whole loop; results already added for earlier modes
        // stay in valPDResult, and those of the current mode are not added.
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return valPDResult;
    }

    /// <summary>
    /// Validate DR Swap AMS
    /// </summary>
    /// <param name="valTestResult"></param>
    /// <param name="valAssertion1"></param>
    /// <param name="objCurrentIterationDetail"></param>
    /// <returns></returns>
    private bool ValidateDRSwapAMS(PDTestResult valTestResult, PDTestResult valAssertion1, CurrentIterationDetails objCurrentIterationDetail)
    {
      // Returns true only when the DUT answers the tester's swap request with GoodCRC, on the
      // first attempt or on a resend. Every other outcome returns false, including those marked
      // NotApplicable.
      bool isValid = false;

      try
      {
        //Check if UUT will respond with a GoodCRC
        int checkId = 1; int iStAmsList = 0; int iSpAmsList = 0;
        // Check ID 1 locates the tester-initiated swap AMS. If it is missing or has another name,
        // nothing is written to valAssertion1 and false is returned, which leaves the contract
        // result from Validate_UUT_PDC_Check in place.
        AtomicMessageSequence curAms = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, objCurrentIterationDetail, out iStAmsList, out iSpAmsList, AMSName.ReceivedMsgIgnored_Check);
        if (curAms != null && curAms.m_AMSName == AMSName.TST_ToDUTPRswap)
        {
          // Element 1 of the expected AMS holds the DUT's reply. With fewer than two elements the
          // request was not matched, and the assertion is reported as Skip.
          if (curAms.ExpAMS.AmsElement.Count > 1)
          {
            int ObtainedPDMsgIndex = curAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
            PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ObtainedPDMsgIndex);
            // A null message, or one sent by the tester, means no DUT reply occupies the reply
            // slot.
            if (pdMsg != null && !pdMsg.IsTesterMsg)
            {
              if (pdMsg.msgType == MsgType.GoodCRC)
              {
                valAssertion1.UpdateTestResult(TestResult.Pass);
                isValid = true;
                //DR Swap PD Message verification start
                valAssertion1.UpdateTestDesc($"UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                valAssertion1.MapPacketDetails(pdMsg);
              }
              else if(pdMsg.msgType == MsgType.Accept || pdMsg.msgType == MsgType.Not_Supported)
              {
                valAssertion1.UpdateTestResult(TestResult.NotApplicable);
                valAssertion1.UpdateTestDesc($"[{TestResult.NotApplicable.DeclaredName()}] UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                valAssertion1.MapPacketDetails(pdMsg);
              }
              else if (pdMsg.msgType == MsgType.Wait)
              {
                // After a Wait, this collects the tester's further PR_Swap messages strictly
                // inside this mode's message range; each one is mapped back to its AMS and its
                // reply is checked in order.
                List<PDMessage> resendDRSwapMsgs = objCurrentIterationDetail.msgList.FindAll(x => 
                      x.msgType == MsgType.PR_Swap &&
                      x.IsTesterMsg &&
                      x.ActualGlobalIndex > objCurrentIterationDetail.iStMsgList &&
                      x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);

                if (resendDRSwapMsgs != null && resendDRSwapMsgs.Count > 0)
                {
                  // Example: for resends answered Wait, Wait, GoodCRC, the first two set Fail and
                  // continue, and the third sets Pass and breaks with isValid true. Any other
                  // reply type sets NotApplicable and stops the loop; a missing reply sets Fail
                  // and moves on to the next resend.
                  foreach (PDMessage pdMsgs in resendDRSwapMsgs)
                  {
                    curAms = LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, pdMsgs.ActualGlobalIndex);
                    if (curAms != null)
                    {
                      if (curAms.ExpAMS.AmsElement.Count > 1)
                      {
                        ObtainedPDMsgIndex = curAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ObtainedPDMsgIndex);
                        if (pdMsg != null && !pdMsg.IsTesterMsg)
                        {
                          valAssertion1.MapPacketDetails(pdMsg);
                          if (pdMsg.msgType == MsgType.GoodCRC)
                          {
                            valAssertion1.UpdateTestResult(TestResult.Pass);
                            isValid = true;
                            //DR Swap PD Message verification start
                            valAssertion1.UpdateTestDesc($"UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                            break;
                          }
                          else if (pdMsg.msgType == MsgType.Wait)
                          {
                            valAssertion1.UpdateTestResult(TestResult.Fail);
                            valAssertion1.UpdateTestDesc($"UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                            continue;
                          }
                          else
                          {
                            valAssertion1.UpdateTestResult(TestResult.NotApplicable);
                            valAssertion1.UpdateTestDesc($"[{TestResult.NotApplicable.DeclaredName()}] UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                            break;
                          }
                        }
                        else
                        {
                          valAssertion1.UpdateTestResult(TestResult.Fail);
                          valAssertion1.UpdateTestDesc($"UUT failed to respond for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsgs.ActualGlobalIndex}");
                        }
                      }
                    }
                  }

                  // Checked after the loop whatever its outcome: with ten or more resends the
                  // assertion ends as Fail even if a resend got GoodCRC, while isValid keeps the
                  // value the loop left.
                  if (resendDRSwapMsgs.Count >= 10)
                  {
                    valAssertion1.UpdateTestResult(TestResult.Fail);
                    valAssertion1.UpdateTestDesc($"Tester resent DR_Swap for 10 times");
                  }
                }
                else
                {
                  // No resend was found after the Wait, so the Wait reply itself is the final
                  // answer and counts as a failure.
                  valAssertion1.UpdateTestResult(TestResult.Fail);
                  valAssertion1.UpdateTestDesc($"UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                  valAssertion1.MapPacketDetails(pdMsg);
                }
              }
              else
              {
                // Any reply type not handled above is a failure.
                valAssertion1.UpdateTestDesc($"UUT responded with {pdMsg.msgType.DeclaredName()} message for Tester's {MsgType.PR_Swap.DeclaredName()} message at paket index {pdMsg.ActualGlobalIndex}");
                valAssertion1.MapPacketDetails(pdMsg);
                valAssertion1.UpdateTestResult(TestResult.Fail);
              }
            }
            else
            {
              // With no DUT reply, the packet index reported is the start of the swap AMS.
              valAssertion1.UpdateTestDesc($"UUT failed to respond for Tester's {MsgType.PR_Swap.DeclaredName()} messageat packet index {curAms.GlobalStIndex}");
              valAssertion1.UpdateTestResult(TestResult.Fail);
            }
          }
          else
          {
            valAssertion1.UpdateTestDesc($"Tester failed to initiate {MsgType.PR_Swap.DeclaredName()} message");
            // A missing reply element is reported as Skip rather than Fail, since the tester's
            // request was not matched.
            valAssertion1.UpdateTestResult(TestResult.Skip);
          }
        }
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return isValid;
    }

    /// <summary>
    /// Data structured message verification
    /// </summary>
    /// <param name="valTestResult"></param>
    /// <param name="objCurrentIterationDetail"></param>
    /// <param name="amsName"></param>
    /// <param name="vdmCmd"></param>
    /// <param name="vdmAMS"></param>
    /// <param name="respMsg"></param>
    public bool Validate_VDM_Sequence(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, AMSName amsName, VDM_CMD vdmCmd, AtomicMessageSequence vdmAMS, out PDMessage respMsg)
    {
      // respMsg is set only on an ACK; every other path leaves it null and returns false.
      respMsg = null;
      bool isValid = false;
      try
      {
        //Discover identity verification
        AtomicMessageSequence stucturVDMAms = null;
        // For Discover SVIDs, the passed AMS is kept as the Discover Identity reference, and the
        // SVID AMS is searched for within the current AMS range instead. For Discover Identity,
        // the passed AMS is checked directly.
        if (vdmCmd == VDM_CMD.DiscoverSVIDs)
        {
          stucturVDMAms = vdmAMS;
          GetDesiredAMS_Param desAms = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName);
          vdmAMS = ObjValHelp.GetDesiredAMS(desAms);
        }

        // The AMS must carry the expected name; otherwise the tester counts as not having sent the
        // request and the assertion becomes Skip.
        if (vdmAMS != null && vdmAMS.m_AMSName == amsName)
        {
          // Element 0 is the tester's request; its VDM command must equal vdmCmd, or the result is
          // also Skip.
          int idx = vdmAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
          PDMessage stucturVDMMs = objCurrentIterationDetail.msgList[idx];
          if (stucturVDMMs != null && stucturVDMMs.vdmCmd == vdmCmd)
          {
            if (1 < vdmAMS.ExpAMS.AmsElement.Count)
            {
              idx = vdmAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
              // A negative obtained index means no message was matched to the response slot, which
              // is reported as Fail.
              if (idx >= 0)
              {
                PDMessage stucturAckMsg = objCurrentIterationDetail.msgList[idx];
                if (stucturAckMsg != null && stucturAckMsg.msgType == MsgType.PDMsg_VDM && stucturAckMsg.vdmCmdType == VDM_CMD_Type.ACK)
                {
                  respMsg = stucturAckMsg;
                  valTestResult.UpdateTestResult(TestResult.Pass);
                  valTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} responded with {VDM_CMD_Type.ACK.DeclaredName()} for tester's {vdmCmd.DeclaredName()} message at packet index {stucturAckMsg.ActualGlobalIndex}");
                  valTestResult.MapPacketDetails(stucturAckMsg);
                  isValid = true;
                }
                else if (stucturAckMsg != null && stucturAckMsg.msgType == MsgType.PDMsg_VDM && stucturAckMsg.vdmCmdType == VDM_CMD_Type.NAK)
                {
                  // A NAK passes but returns false, so the chain in Validate stops here. For
                  // Discover Identity, no description or packet is recorded on this path.
                  valTestResult.UpdateTestResult(TestResult.Pass);
                  // The command test comes first, so stucturVDMAms, which stays null for Discover
                  // Identity, is read only on the SVID path.
                  if (stucturVDMMs.vdmCmd == VDM_CMD.DiscoverSVIDs && stucturVDMAms.m_AMSName == AMSName.DiscID)
                  {
                    // Modal Operation field of the Discover ID response
                    PDMessage stucturVDMMs2 = objCurrentIterationDetail.msgList[stucturVDMAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                    // Reads the first PDO of the DUT's Discover Identity reply, which is element 1
                    // of the reference AMS, and casts its modal operation parameter to Status.
                    // Only ResultContainsInfo keeps the Pass.
                    Status modalOpBit = (Status)(int)stucturVDMMs2.PdoList[0].GetPDOElement(PDOEnum.ModalOpBitDiscoverID).ParamValue;
                    if (modalOpBit == Status.ResultContainsInfo)
                      valTestResult.UpdateTestResult(TestResult.Pass);
                    else
                      valTestResult.UpdateTestResult(TestResult.Fail);

                    valTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} responded with NAK and Modal operation field in Discover ID is set to {modalOpBit.DeclaredName()} at packet index {stucturAckMsg.ActualGlobalIndex}");
                    valTestResult.MapPacketDetails(stucturAckMsg);
                  }
                }
                else
                {
                  // A reply that is neither an ACK nor a NAK VDM, including a null message, fails.
                  valTestResult.UpdateTestResult(TestResult.Fail);
                  valTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond for {vdmCmd.DeclaredName()} message at packet index {stucturVDMMs.ActualGlobalIndex}");
                }
              }
              else
              {
                valTestResult.UpdateTestResult(TestResult.Fail);
                valTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond for Tester's {vdmCmd.DeclaredName()} message at packet index {stucturVDMMs.ActualGlobalIndex}");
                valTestResult.MapPacketDetails(stucturVDMMs);
              }
            }
            else
            {
              // The AMS holds only the request element, so no response was recorded.
              valTestResult.UpdateTestResult(TestResult.Fail);
              valTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond for {vdmCmd.DeclaredName()} message at packet index {stucturVDMMs.ActualGlobalIndex}");
            }
          }
          else
          {
            valTestResult.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {amsName.DeclaredName()} PD Message");
            valTestResult.UpdateTestResult(TestResult.Skip);
          }
        }
        else
        {
          valTestResult.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {amsName.DeclaredName()} PD Message");
          valTestResult.UpdateTestResult(TestResult.Skip);
        }
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
      return isValid;
    }

    /// <summary>
    /// Discover mode verification
    /// </summary>
    /// <param name="valAssertion4"></param>
    /// <param name="valAssertion5"></param>
    /// <param name="valAssertion6"></param>
    /// <param name="svidRespPdMsg"></param>
    /// <param name="objCurrentIterationDetail"></param>
    public void ValidateDiscModeAMS(PDTestResult valAssertion4, PDTestResult valAssertion5, PDTestResult valAssertion6, PDMessage svidRespPdMsg, CurrentIterationDetails objCurrentIterationDetail)
    {
      try
      {
        // Counts the Discover Mode AMSs found so far. Example: if the SVID ACK lists two nonzero
        // SVIDs, the first is paired with occurrence 0 and the second with occurrence 1. An SVID
        // for which no AMS is found leaves the counter unchanged, so the next SVID reuses that
        // occurrence.
        int occurrance = 0;

        // Dynamically find all the PDO-Fields starting with DiscModeSVID
        for (int pdoEnumNum = (int)PDOEnum.DiscModeSVID1; pdoEnumNum <= (int)PDOEnum.DiscModeSVIDNoOfModes; pdoEnumNum++)
        {
          // Only the second PDO of the SVID ACK is searched. A field counts as a listed SVID when
          // it exists, its PdoType equals the enum value being probed, and its decimal value is
          // nonzero, so zero-filled slots are skipped.
          if (UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[1], (PDOEnum)pdoEnumNum, out PDOElement discModeSVID) &&
              discModeSVID != null &&
              (int)discModeSVID.PdoType == pdoEnumNum &&
              discModeSVID.DecValue != 0)
          {
            //find NorveVo.AMS_validation.AMSName.DiscMode_ResponderToInitiator
            GetDesiredAMS_Param desAms = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscMode_ResponderToInitiator);
            // The lookup uses the current iStAmsList, which an ACK for an earlier SVID may have
            // moved, together with the occurrence count.
            AtomicMessageSequence curAms = ObjValHelp.GetDesiredAMS(desAms, true, occurrance);

            // if UUT supports specific PD mode
            if (curAms != null && curAms.ExpAMS.AmsElement.Count > 0)
            {
              // Element 0 is the tester's Discover Mode request; its SVID field must equal the
              // listed SVID for the exchange to count as this SVID's.
              PDMessage stucturVDMmsPD = objCurrentIterationDetail.msgList[curAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
              if (stucturVDMmsPD != null)
              {
                double svidVal = stucturVDMmsPD.PdoList[0].GetPDOElement(PDOEnum.DiscModeSVID11).DecValue;
                // Example: with 100 listed and 100 in the request, the reply is examined; with 200
                // in the request, the assertion becomes Skip as not sent.
                if (svidVal == discModeSVID.DecValue)
                {
                  // Pass is set before the reply is seen; a missing reply element then overwrites
                  // it with Skip, and a non-ACK reply with Fail.
                  valAssertion4.UpdateTestResult(TestResult.Pass);
                  // If DUT respond with ACK
                  if (curAms.ExpAMS.AmsElement.Count > 1)
                  {
                    PDMessage stucturAckMsg = objCurrentIterationDetail.msgList[curAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                    if (stucturAckMsg != null && stucturAckMsg.vdmCmdType == VDM_CMD_Type.ACK)
                    {
                      valAssertion4.UpdateTestResult(TestResult.Pass);
                      valAssertion4.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} responded with {stucturAckMsg.vdmCmdType.DeclaredName()} for Tester's {stucturVDMmsPD.vdmCmd.DeclaredName()} Message at packet index {stucturAckMsg.ActualGlobalIndex}");
                      valAssertion4.MapPacketDetails(stucturAckMsg);

                      // Set the test case iteration start index to the current mode AMS since same array is being
                      // used while ValidateEnterAndExitModeAMS function gets called
                      objCurrentIterationDetail.iStAmsList = curAms.AmsIndex;
                      // The Enter and Exit checks run only for SVIDs whose Discover Mode got an
                      // ACK, and both reuse this SVID's occurrence index. Each later SVID writes
                      // again into the same two assertion objects.
                      ValidateEnterAndExitModeAMS(valAssertion5, objCurrentIterationDetail, discModeSVID, AMSName.EnterMode_ResponderToInitiator, occurrance);
                      ValidateEnterAndExitModeAMS(valAssertion6, objCurrentIterationDetail, discModeSVID, AMSName.ExitMode_ResponderToInitiator, occurrance);
                    }
                    else
                    {
                      valAssertion4.UpdateTestResult(TestResult.Fail);
                      valAssertion4.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to send {VDM_CMD_Type.ACK.DeclaredName()} for Tester's {AMSName.DiscMode_ResponderToInitiator.DeclaredName()} Message");
                      valAssertion5.MapPacketDetails(stucturVDMmsPD);
                    }
                  }
                  else
                  {
                    // Only the request element is present, so no reply was matched; this is
                    // reported as Skip with the expected and obtained SVID.
                    valAssertion4.UpdateTestResult(TestResult.Skip);
                    valAssertion4.UpdateTestDesc($"{OriginType.TST.DeclaredName()} send the {AMSName.DiscMode_ResponderToInitiator.DeclaredName()} message with SVID value, Exp:{discModeSVID.DecValue} and Obt:{svidVal} at packet index{stucturVDMmsPD.ActualGlobalIndex}");
                    valAssertion5.MapPacketDetails(stucturVDMmsPD);
                  }
                }
                else
                {
                  valAssertion4.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {AMSName.DiscMode_ResponderToInitiator.DeclaredName()} message");
                  valAssertion4.UpdateTestResult(TestResult.Skip);
                  valAssertion5.MapPacketDetails(stucturVDMmsPD);
                }
              }
              else
              {
                valAssertion4.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {AMSName.DiscMode_ResponderToInitiator.DeclaredName()} AMS");
                valAssertion4.UpdateTestResult(TestResult.Skip);
              }
              // Counted for every AMS found, whatever the outcome of its checks.
              occurrance++;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // An exception for any SVID ends the remaining SVIDs. This includes exceptions from
        // ValidateEnterAndExitModeAMS, which has no handler of its own.
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
    }

    /// <summary>
    /// Entermode and exit mode verification
    /// </summary>
    /// <param name="valAssertion5"></param>
    /// <param name="objCurrentIterationDetail"></param>
    /// <param name="dpSvidElement"></param>
    /// <param name="amsName"></param>
    /// <param name="occurance"></param>
    private void ValidateEnterAndExitModeAMS(PDTestResult valAssertion5, CurrentIterationDetails objCurrentIterationDetail, PDOElement dpSvidElement, AMSName amsName, int occurance)
    {
      //find EnterMode/ExitMode ResponderToInitiator
      GetDesiredAMS_Param desAms = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName);
      // Uses the start index that ValidateDiscModeAMS just set and the same occurrence as the
      // matching Discover Mode exchange.
      AtomicMessageSequence curAms = ObjValHelp.GetDesiredAMS(desAms, true, occurance);

      if (curAms != null && curAms.ExpAMS.AmsElement.Count > 0)
      {
        PDMessage stucturVDMmsPD = objCurrentIterationDetail.msgList[curAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
        if (stucturVDMmsPD != null)
        {
          // The request must name the same SVID as dpSvidElement; otherwise the exchange is
          // reported as Skip with the expected and obtained values.
          double svidVal = stucturVDMmsPD.PdoList[0].GetPDOElement(PDOEnum.DiscModeSVID11).DecValue;
          if (svidVal == dpSvidElement.DecValue)
          {
            // The reply index is checked against the bounds of msgList. A missing second element
            // yields -1, which fails just as an out-of-range index does.
            int ackMsgIndex = curAms.ExpAMS.AmsElement.Count > 1 ? curAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
            if (ackMsgIndex >= 0 && ackMsgIndex < objCurrentIterationDetail.msgList.Count)
            {
              PDMessage stucturAckMsg = objCurrentIterationDetail.msgList[ackMsgIndex];
              if (stucturAckMsg != null && stucturAckMsg.vdmCmdType == VDM_CMD_Type.ACK)
              {
                valAssertion5.UpdateTestResult(TestResult.Pass);
                valAssertion5.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} responded with {stucturAckMsg.vdmCmdType.DeclaredName()} for Tester's {stucturVDMmsPD.vdmCmd.DeclaredName()} Message at packet index {stucturAckMsg.ActualGlobalIndex}");
                valAssertion5.MapPacketDetails(stucturAckMsg);
              }
              else
              {
                valAssertion5.UpdateTestResult(TestResult.Fail);
                valAssertion5.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to send {VDM_CMD_Type.ACK.DeclaredName()} for Tester's {stucturVDMmsPD.vdmCmd.DeclaredName()} Message");
                valAssertion5.MapPacketDetails(stucturVDMmsPD);
              }
            }
            else
            {
              valAssertion5.UpdateTestResult(TestResult.Fail);
              valAssertion5.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to send {VDM_CMD_Type.ACK.DeclaredName()} for Tester's {stucturVDMmsPD.vdmCmd.DeclaredName()} Message");
              valAssertion5.MapPacketDetails(stucturVDMmsPD);
            }
          }
          else
          {
            valAssertion5.UpdateTestResult(TestResult.Skip);
            valAssertion5.UpdateTestDesc($"{OriginType.TST.DeclaredName()} send the {stucturVDMmsPD.vdmCmd.DeclaredName()} message with SVID value, Exp:{dpSvidElement.DecValue} and Obt:{svidVal} at packet index{stucturVDMmsPD.ActualGlobalIndex}");
            valAssertion5.MapPacketDetails(stucturVDMmsPD);
          }
        }
        else
        {
          // A null request message counts as not sent, giving Skip.
          valAssertion5.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {amsName.DeclaredName()} message");
          valAssertion5.UpdateTestResult(TestResult.Skip);
        }
      }
      else
      {
        valAssertion5.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {amsName.DeclaredName()} AMS");
        valAssertion5.UpdateTestResult(TestResult.Skip);
      }
    }

    /// <summary>
    /// Attention message verification
    /// </summary>
    /// <param name="valAssertion7"></param>
    /// <param name="objCurrentIterationDetail"></param>
    private void ValidateAttentionAMS(PDTestResult valAssertion7, CurrentIterationDetails objCurrentIterationDetail)
    {
      try
      {
        //find Attention
        GetDesiredAMS_Param desAms = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Attention_ResponderToInitiator);
        // Searched without an occurrence count, from the start index left by the Discover Mode
        // stage.
        AtomicMessageSequence curAms = ObjValHelp.GetDesiredAMS(desAms);
        if (curAms != null && curAms.ExpAMS.AmsElement.Count > 0)
        {
          PDMessage stucturVDMMs = objCurrentIterationDetail.msgList[curAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
          if (stucturVDMMs != null)
          {
            if (curAms.ExpAMS.AmsElement.Count > 1)
            {
              PDMessage stucturAckMsg = objCurrentIterationDetail.msgList[curAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
              // The DUT is expected to send no VDM reply to Attention: a null reply slot passes,
              // and so does a missing reply element.
              if (stucturAckMsg == null)
              {
                valAssertion7.UpdateTestResult(TestResult.Pass);
                valAssertion7.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} did not responded for Tester's {VDM_CMD.Attention.DeclaredName()} Message at packet index {stucturVDMMs.ActualGlobalIndex}");
                valAssertion7.MapPacketDetails(stucturVDMMs);
              }
              else
              {
                // ACK, NAK or Busy in reply to Attention fail, and any other reply type passes;
                // the reply message object itself is formatted into the description.
                if (stucturAckMsg.vdmCmdType == VDM_CMD_Type.ACK || 
                    stucturAckMsg.vdmCmdType == VDM_CMD_Type.NAK || stucturAckMsg.vdmCmdType == VDM_CMD_Type.Busy)
                {
                  valAssertion7.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                  valAssertion7.UpdateTestResult(TestResult.Pass);
                }
                valAssertion7.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} responded with {stucturAckMsg} for Tester's {VDM_CMD.Attention.DeclaredName()} Message at packet index {stucturAckMsg.ActualGlobalIndex}");
                valAssertion7.MapPacketDetails(stucturAckMsg);
              }
            }
            else
            {
              valAssertion7.UpdateTestResult(TestResult.Pass);
              valAssertion7.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} did not responded for Tester's {VDM_CMD.Attention.DeclaredName()} Message at packet index {stucturVDMMs.ActualGlobalIndex}");
              valAssertion7.MapPacketDetails(stucturVDMMs);
            }
          }
          else
          {
            // A null request message counts as not sent, so the assertion becomes Skip.
            valAssertion7.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {VDM_CMD.Attention.DeclaredName()} message");
            valAssertion7.UpdateTestResult(TestResult.Skip);
          }
        }
        else
        {
          valAssertion7.UpdateTestDesc($"{OriginType.TST.DeclaredName()} failed to send the {AMSName.Attention_ResponderToInitiator.DeclaredName()} AMS");
          valAssertion7.UpdateTestResult(TestResult.Skip);
        }
      }
      catch (Exception ex)
      {
        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
      }
    }
  }
}
