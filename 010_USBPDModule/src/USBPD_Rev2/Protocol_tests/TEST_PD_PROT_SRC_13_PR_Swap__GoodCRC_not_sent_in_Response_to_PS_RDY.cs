/*
 * Drives a USB PD protocol test in which the tester sends PR_Swap to the unit under test and then
 * judges the reply, the PS_RDY that follows, its repeats and the recovery after them. Configure
 * either defers to the firmware implementation chosen by IsFWImple, or first builds an after-PDC
 * firmware message group and a request message. That group calls DisableGoodCRC_IndivdualPDMessage
 * for PS_RDY before the PR_Swap step. Validate runs only in firmware mode. For each supported PD
 * mode it finds the PR_Swap atomic message sequence in the captured port A traffic and fills three
 * sub-results: the PR_Swap reply, the PS_RDY level and timing, and the retry count with Type-C
 * error recovery. The checks share m_ObjPD2Helper.IgnoreList, which gains entries for the PR_Swap
 * AMS, each PS_RDY copy and late responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Overrides the USBPD_2_TestCase hooks PreConfigure, Configure and Validate. Each overridden
    /// hook catches any exception, logs it through PDValidationHelper and returns false or a partly
    /// filled result instead of throwing.
    /// </summary>
    class TEST_PD_PROT_SRC_13_PR_Swap__GoodCRC_not_sent_in_Response_to_PS_RDY : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to PD3 in the constructor and not changed anywhere else in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Starts as an empty list. ValidationChanges_FirmwareConfig replaces it with the port A
        /// AMS list before any per-mode search. ValidatePR_SwapNew reads it to map the tester
        /// PR_Swap to the sequence that contains it.
        /// </summary>
        private List<NorveVo.AMS_validation.AtomicMessageSequence> amsList = null;


        public TEST_PD_PROT_SRC_13_PR_Swap__GoodCRC_not_sent_in_Response_to_PS_RDY(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil,
            PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            amsList = new List<AtomicMessageSequence>();
            // Configure and Validate both branch on this value. True skips building the local
            // message group and is the only case in which validation results are produced.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Appends five firmware message configs to MessageGroup_AfterPDC, in this order: the
        /// PS_RDY GoodCRC setting, a controller configuration, the PR_Swap request, an assertion
        /// timestamp and a GoodCRC reset. It returns true only when every step ran without
        /// throwing.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = false;
            FwMsgCfg objmsgcfg;
            try
            {
                // Tester communication is switched off while the group is built and switched back
                // on at the end of the try block. If any step throws before that, the flag stays
                // false and the method returns false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp messageGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                // Each entry follows the same pattern: create a FwMsgCfg, call one controller
                // method that writes into m_databuffer_PDC, then copy that buffer into MsgHdrPld.
                // The copy has to come after the controller call so the bytes added are the ones
                // that call produced.
                objmsgcfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.DisableGoodCRC_IndivdualPDMessage(MsgType.MSG_PS_RDY,
                    false, 0, false, false, false);  

                objmsgcfg.TxTimer = 5;
                objmsgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGrp.msgList.Add(objmsgcfg);

                // The second entry applies PD3_SinkSRCConfig to the controller and uses the same
                // TxTimer of 5 as the first entry.
                objmsgcfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PD3_SinkSRCConfig);
                objmsgcfg.TxTimer = 5;
                objmsgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGrp.msgList.Add(objmsgcfg);

                // From here on, each config is built with the second constructor flag false,
                // unlike the first two. This entry carries the PR_Swap request built with
                // PR_SWAP_ENUM.SOURCE.
                objmsgcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objmsgcfg.TxTimer = 10;
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SOURCE, false, false);
                objmsgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGrp.msgList.Add(objmsgcfg);

                objmsgcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // TxTimer 4000 on the assertion-timestamp entry is the largest in the group. The
                // other entries use 5 or 10.
                objmsgcfg.TxTimer = 4000;
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1);
                objmsgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGrp.msgList.Add(objmsgcfg);

                objmsgcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The last entry pairs with the first one: the first calls
                // DisableGoodCRC_IndivdualPDMessage for PS_RDY, and this one calls
                // ResetAllGcrcDelay_DisbleFeature later in the same group.
                m_ObjConfHelp.m_objPDCtrl.ResetAllGcrcDelay_DisbleFeature();
                objmsgcfg.TxTimer = 10;
                objmsgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                messageGrp.msgList.Add(objmsgcfg);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                // Configure reads this value to decide whether base.Configure is called at all.
                bRetVal = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Adds only exception handling around base.PreConfigure. A thrown exception is logged and
        /// reported as false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bReturn = false;
            try
            {
                bReturn = base.PreConfigure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bReturn;
        }
        /// <summary>
        /// Prepares the run in one of two ways, depending on IsFWImple. The firmware path hands
        /// everything to the base class; the other path builds the message group and a request
        /// message first.
        /// </summary>
        public override bool Configure()
        {
            bool bRetValue = false;
            try
            {
                if (IsFWImple)
                {
                    // In firmware mode the method returns true whatever base.Configure returns. No
                    // message group or request message is built here.
                    bRetValue = true;
                    base.Configure();
                }
                else
                {
                    // If the message group fails to build, base.Configure is never called and
                    // false is returned.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        // The request message is stored in m_ObjConfHelp.ReqMsg before
                        // base.Configure runs, so the values given to
                        // AddFixedVariableRequestDataObj are already in place when the base
                        // configuration uses m_ObjConfHelp.
                        RequestMessage reqMsg = new RequestMessage(false);
                        reqMsg.AddFixedVariableRequestDataObj(10, 10,
                            1, false, true, false,false,false,false);
                        m_ObjConfHelp.ReqMsg = reqMsg;
                        bRetValue = base.Configure();
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bRetValue;
        }
        /// <summary>
        /// Runs base.Validate first, then adds one child result per supported PD mode, but only in
        /// firmware mode. Outside firmware mode the returned result gets no children here.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult testResult = new PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                base.Validate();
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testResult);
                }
                else
                {
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return testResult;
        }
        /// <summary>
        /// Iterates over the supported PD modes. For each mode it works out the AMS range and the
        /// assertion packet range, then hands them to ValidatePR_SwapNew and adds the per-mode
        /// result to testResult.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                List<PDMessage> lstPDMsg = new List<PDMessage>();

                // Every mode works on this same full port A message list and narrows it only
                // through the index bounds computed below.
                lstPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                Dictionary<int, PDModeDetails> dictModeDetails = new Dictionary<int, PDModeDetails>();
                dictModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The loop looks up dictModeDetails by key i for the name and by enumeration
                // position i for rev, so it expects keys 0 to Count-1 in enumeration order. A
                // missing key throws, the catch logs it, and the remaining modes are skipped.
                for (int i = 0; i < dictModeDetails.Count; i++)
                {
                    int tempIndex = 0;
                    int pdoStart, pdoStop;
                    int tempIndex1 = 0;
                    // The AMS bounds (pdoStart, pdoStop) and the assertion packet bounds
                    // (tempIndex, tempIndex1) for mode i are packed into CurrentIterationDetails.
                    // Every later check reads its message list and ranges from that object.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out pdoStart, out pdoStop, amsList);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out tempIndex, out tempIndex1, lstPDMsg);
                    PDTestResult revTestResult = new PDTestResult("PD2 and PD3 Mode", "");
                    revTestResult.TestName = dictModeDetails[i].TestConditionName;
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(lstPDMsg, tempIndex, tempIndex1, amsList, 
                        pdoStart, pdoStop);
                    ValidatePR_SwapNew(revTestResult, dictModeDetails.ToList()[i].Value.rev, objCurrentIterationDetail);
                    // Each mode's result is attached whether its checks passed, failed or warned.
                    testResult.AddTest(revTestResult);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Locates the tester-initiated PR_Swap sequence for this check ID, then follows it through
        /// any Wait replies. It scores #1 from the UUT's reply and the VIF port fields, #2 from the
        /// PS_RDY VBUS level and timing, and #3 from the PS_RDY retry count and the error-recovery
        /// evidence.
        /// </summary>
        private void ValidatePR_SwapNew(PDTestResult revTestResult, PD_Spec_Revision specRev, CurrentIterationDetails 
            objCurrentIterationDetail)
        {
            try
            {
                // The three sub-results are created first and always added to revTestResult at the
                // end, even when no sequence is found and none of them was updated.
                PDTestResult valOneTestResult = new PDTestResult("PR_Swap response check", "TEST.PD.PROT.SRC.13#1");
                PDTestResult valTwoTestResult = new PDTestResult("PS_RDY message check", "TEST.PD.PROT.SRC.13#2");
                PDTestResult valThreeTestResult = new PDTestResult("USB Type-C Error_Recovery check", "TEST.PD.PROT.SRC.13#3");

                // count is the number of Wait replies seen so far, and it selects which PR_Swap
                // sequence is fetched. loopCount caps the total number of passes at nCtsWaitCount
                // + 5, so the loop ends even when neither contFlag nor count changes.
                int count = 0;
                bool contFlag = true;
                int loopCount = 0;
                int startCheckIdAmsIndex = 1;
                int startIndex = 0;
                int endIndex = 0;

                // The search parameters are limited to UUT_PR_SWAP sequences on SOP inside this
                // iteration's AMS bounds. The same object is reused for every later fetch; only
                // count varies between fetches.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList,
                    objCurrentIterationDetail.iSPAmsList, AMSName.UUT_PR_SWAP, SOP_TYPE.SOP, false, false, false);
                // The first sequence comes from the check-ID lookup starting at AMS index 1. If
                // the lookup finds nothing, the loop is skipped and the fallback at the bottom of
                // the method runs.
                AtomicMessageSequence currentAms = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, startCheckIdAmsIndex, 
                    objCurrentIterationDetail, out startIndex, out endIndex, AMSName.CHECKID_ATOMIC_MESSGSEQ_PR_SWAP);
                if (currentAms != null)
                {
                    // Example with a sample nCtsWaitCount of 2: Wait, Wait, Wait raises count to
                    // 1, 2 and then 3. The third Wait fails #1, and 3 <= 2 is false, so the loop
                    // ends. An Accept, Reject, Not_Supported or any other reply sets contFlag
                    // false and ends the loop after that pass.
                    while (contFlag && count <= PDSpecLimits.nCtsWaitCount && loopCount < PDSpecLimits.nCtsWaitCount + 5)
                    {
                        // The first pass uses the sequence from the check-ID lookup. Later passes
                        // ask GetDesiredAMS for the sequence that matches the current Wait count.
                        if (count > 0)
                        {
                            currentAms = m_ObjPD2Helper.GetDesiredAMS(param, true, count);
                        }

                        // A null sequence ends the loop without touching the sub-results, so they
                        // keep whatever the previous pass wrote.
                        if (currentAms == null)
                        {
                            break;
                        }

                        // Only tester-initiated UUT_PR_SWAP sequences are judged. Any other
                        // sequence goes to the else branch, which fetches again with the same
                        // count.
                        if (currentAms.m_AMSName == AMSName.UUT_PR_SWAP && currentAms.BIsTesterInit == true)
                        {
                            // The packet index is resolved through GetMessageFromTotallist, and
                            // the result is null-checked before any field is read.
                            int i = currentAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;  //Tester PR_Swap packet
                            PDMessage uutPrSwamp = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(i);

                            if (uutPrSwamp != null)
                            {
                            // The packet must be a PR_Swap and must have been sent by the tester.
                            // Otherwise all three sub-results become Warn, and contFlag and count
                            // stay as they are, so later passes take the same path until loopCount
                            // reaches its cap.
                            if (uutPrSwamp.msgType == MsgType.MSG_PR_SWAP && uutPrSwamp.IsTesterMsg)
                            {
                                // The AMS containing this PR_Swap is looked up by the packet's
                                // global index. If found, it is added to IgnoreList, keyed by its
                                // AmsIndex with the ComIgn_CheckID_Specif type.
                                AtomicMessageSequence uutPrSwampAMS = NorveVo.LibExtension.GetAMSForMsg(amsList,
                                    uutPrSwamp.ActualGlobalIndex);

                                if (uutPrSwampAMS != null)
                                {
                                    ComValIgnMod obj = new ComValIgnMod(uutPrSwampAMS.AmsIndex, true,
                                        CommonValTypeEn.ComIgn_CheckID_Specif, false, null, false, AMSName.UUT_PR_SWAP, MsgType.MSG_NONE,
                                        VDM_CMD.NONE, VDM_CMD_Type.CMD_NONE);
                                    m_ObjPD2Helper.IgnoreList.Add(obj);
                                }

                                // Element 1 holds the UUT reply. Its type picks one of five
                                // branches: Accept, Reject, Wait, Not_Supported, or anything else,
                                // which includes a message the tester sent.
                                int j = currentAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;  //UUT response
                                PDMessage uutResp = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(j);

                                if (uutResp != null)
                                {
                                    // An Accept ends the loop and leads to the full check: port
                                    // type for #1, then tester GoodCRC, PS_RDY, VBUS level and
                                    // timing for #2, and retries plus error recovery for #3.
                                    if (uutResp.msgType == MsgType.MSG_ACCEPT && !uutResp.IsTesterMsg)
                                    {
                                        contFlag = false;

                                        // PD_Port_Type comes from the VIF. UFP, DFP and DRP pass
                                        // #1, any other value fails it, and a missing value fails
                                        // it with a missing-field message.
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDPort_type);
                                        if (portType.HasValue)
                                        {
                                            if (portType == USBPDDeviceType.UsbPDTypeUFP || portType == USBPDDeviceType.UsbPDTypeDFP ||
                                                portType == USBPDDeviceType.DRP)
                                            {
                                                valOneTestResult.UpdateTestDesc("UUT respond Accept to PR_Swap message." +
                                                    "The VIF field PD_Port_Type is set to" +
                                                    " " + portType?.DeclaredName() + " at protocol index " + uutResp.ActualGlobalIndex + ".");

                                                valOneTestResult.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                valOneTestResult.UpdateTestDesc("UUT respond Accept to PR_Swap message." +
                                                    "The VIF field PD_Port_Type is set to" +
                                                    " " + portType?.DeclaredName() + " at protocol index " + uutResp.ActualGlobalIndex + ".");

                                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to " + uutPrSwamp.msgType.DeclaredName() + " message." +
                                                USB_PD_Module_C2_Enums.PDPort_type.DeclaredName() + " field is missing in VIF at protocol index " +
                                                uutResp.ActualGlobalIndex + ".");
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        // The stop time of this tester GoodCRC is the starting
                                        // point for the PS_RDY timing and for the VBUS level
                                        // search below.
                                        int k = currentAms.ExpAMS.AmsElement[1].GoodCRCInd; //TesterGoodCrc
                                        PDMessage testGoodCrc = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(k);

                                        if (testGoodCrc != null)
                                        {
                                            if (testGoodCrc.msgType == MsgType.MSG_GOODCRC && testGoodCrc.IsTesterMsg)
                                            {
                                                // Element 2 must be a PS_RDY from the UUT. A
                                                // different message or no message fails #2 and
                                                // leaves #3 as it was created.
                                                int m = currentAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;  //UUT PS_RDY 
                                                PDMessage psRdy = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(m);

                                                if (psRdy != null)
                                                {
                                                    if (psRdy.msgType == MsgType.MSG_PS_RDY && !psRdy.IsTesterMsg)
                                                    {
                                                        // The PS_RDY is added to IgnoreList by its global
                                                        // index under MsgSpecific_PRSRCSPECSTARTUPPROC and
                                                        // tied to the check-ID PR_Swap AMS.
                                                        ComValIgnMod ps_Rdy_Obj = new ComValIgnMod(psRdy.ActualGlobalIndex, false,
                                                            CommonValTypeEn.MsgSpecific_PRSRCSPECSTARTUPPROC, true, null, false, AMSName.CHECKID_ATOMIC_MESSGSEQ_PR_SWAP,
                                                            MsgType.MSG_NONE, VDM_CMD.NONE, VDM_CMD_Type.CMD_NONE);
                                                        m_ObjPD2Helper.IgnoreList.Add(ps_Rdy_Obj);

                                                        // Walks forward from the position after the PS_RDY's
                                                        // global index, using that index as a position in
                                                        // msgList. Each following message that Equals the
                                                        // PS_RDY gets its own ignore entry, and the first
                                                        // one that does not stops the walk. Example: PS_RDY
                                                        // at 20, equal messages at 21 and 22, something else
                                                        // at 23, gives ignore entries for 20, 21 and 22.
                                                        for (int itemp = psRdy.ActualGlobalIndex + 1; 
                                                            itemp < objCurrentIterationDetail.msgList.Count; itemp++)
                                                        {
                                                            if (objCurrentIterationDetail.msgList[itemp].Equals(psRdy))
                                                            {
                                                                ComValIgnMod temp_Ps_Rdy_Obj = new ComValIgnMod
                                                                    
                                                                    (objCurrentIterationDetail.msgList[itemp].ActualGlobalIndex, false,
                                                                    CommonValTypeEn.MsgSpecific_PRSRCSPECSTARTUPPROC, true, null, false,
                                                                    AMSName.CHECKID_ATOMIC_MESSGSEQ_PR_SWAP, MsgType.MSG_NONE, VDM_CMD.NONE, VDM_CMD_Type.CMD_NONE);
                                                                m_ObjPD2Helper.IgnoreList.Add(temp_Ps_Rdy_Obj);
                                                            }
                                                            else
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        // difference runs from the end of the tester GoodCRC
                                                        // to the start of PS_RDY, in the same units as
                                                        // dStopTime and dStartTime. The VBUS level search
                                                        // also starts from this GoodCRC end.
                                                        double startTime = testGoodCrc.dStopTime;
                                                        double stopTime = psRdy.dStartTime;
                                                        double difference = (stopTime - startTime);

                                                        double var_StartTime = 0;
                                                        double var_EndTime = 0;
                                                        // This searches from the GoodCRC stop time for the
                                                        // first sample at or below vSafe0V_Max, within a 0.5
                                                        // s window. A result of -1 means no such sample was
                                                        // found. In that case the average below is taken
                                                        // from the GoodCRC stop time, not from the drop point.
                                                        long ticks =FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                                                            3, startTime, 0.5, PDSpecLimits.vSafe0V_Max);
                                                        double desiredStartTime = startTime;

                                                        if (ticks != -1)
                                                        {
                                                            desiredStartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                                                        }

                                                        // Averages channel 3 over 0.005 from
                                                        // desiredStartTime. Only averageValue is used
                                                        // afterwards, and it must be strictly below
                                                        // vSafe0V_Max for this part of #2 to pass.
                                                        double averageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue
                                                            (3, desiredStartTime, 0.005,
                                                            out var_StartTime, out var_EndTime);

                                                        if (averageValue < PDSpecLimits.vSafe0V_Max)
                                                        {
                                                            valTwoTestResult.UpdateTestDesc("UUT sent PS_RDY message to PR_SWap response after VBUS voltage to vSafe0V(0V-0.8V)." +
                                                                "The present voltage is " + averageValue.ToString("#0.####") + "V." + "Protocol index " + psRdy.ActualGlobalIndex);

                                                            valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            valTwoTestResult.UpdateTestDesc("UUT sent PS_RDY message to PR_SWap response but VBUS voltage not vSafe0V(0V-0.8V))." +
                                                                "The present voltage is " + averageValue.ToString("#0.####") + "V." + "Protocol index " + psRdy.ActualGlobalIndex);

                                                            valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                        }

                                                        // 0.685 s is the sum of the two limits named in the
                                                        // messages below: 35 ms + 650 ms = 685 ms. Example:
                                                        // GoodCRC ends at 1.200 and PS_RDY starts at 1.800,
                                                        // so difference is 0.600, which is below 0.685, and
                                                        // timing passes. Both this check and the voltage
                                                        // check write to #2, voltage first.
                                                        double limtOfMargin = 0.685;

                                                        if (difference < limtOfMargin)
                                                        {
                                                            valTwoTestResult.UpdateTestDesc("UUT sent PS_RDY within tSrcTransition_Max(35ms) + tSrcSwapStdby_Max(650ms) time." +
                                                                "The time interval is " + difference.ToString("#0.####") + "s." + "Protocol index " + psRdy.ActualGlobalIndex);

                                                            valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            valTwoTestResult.UpdateTestDesc("UUT sent PS_RDY not within tSrcTransition_Max(35ms) + tSrcSwapStdby_Max(650ms) time." +
                                                                "The time interval is " + difference.ToString("#0.####") + "s." + "Protocol index " + psRdy.ActualGlobalIndex);

                                                            valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                        }

                                                        // structMsg describes UUT PS_RDY messages and is
                                                        // built with the Accept's global index. Its
                                                        // iPktIndex is passed as the search start, and
                                                        // GetLastOccurrence_PDMessage writes the length of
                                                        // the back-to-back PS_RDY run into its iOccurnInd.
                                                        ValidateMsgSeq structMsg = new ValidateMsgSeq(MsgType.MSG_PS_RDY, false, 0, SOP_TYPE.SOP, uutResp.ActualGlobalIndex,MsgTypeSec.UUT_TEST_GOODCRC_UUT_PS_RDY);
                                                        PDMessage lastPsRdy = GetLastOccurrence_PDMessage(objCurrentIterationDetail.msgList, ref structMsg, 
                                                            structMsg.iPktIndex);
                                                        if (psRdy != null)
                                                        {
                                                            // iOccurnInd counts the first PS_RDY plus its
                                                            // repeats, so 2 or more means at least one
                                                            // retransmission and triggers the retry and
                                                            // error-recovery checks. Anything lower fails #3.
                                                            int retryCount = structMsg.iOccurnInd;
                                                            if (retryCount >= 2)
                                                            {
                                                                // RetryCountValidation and
                                                                // ValidateUSBType_C_ErrorRecovery both write to #3,
                                                                // in that order.
                                                                RetryCountValidation(valThreeTestResult, retryCount, "PS_RDY", specRev);
                                                                ValidateUSBType_C_ErrorRecovery(valThreeTestResult, psRdy, objCurrentIterationDetail);
                                                            }
                                                            else
                                                            {
                                                                valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                                                valThreeTestResult.UpdateTestDesc("Tester respond GoodCRC to PS_RDY message");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                                            valThreeTestResult.UpdateTestDesc("DUT failed to respond PS_RDY message");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valTwoTestResult.UpdateTestDesc("UUT sent incorrect message after received Accept.");
                                                        valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    valTwoTestResult.UpdateTestDesc("UUT not sent PS_RDY message after received Accept.");
                                                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                valTwoTestResult.UpdateTestDesc("Tester packet is missing");
                                                valTwoTestResult.UpdateTestResult(TestResult.Warn);
                                            }
                                        }
                                        else
                                        {
                                            valTwoTestResult.UpdateTestDesc("Tester packet is missing");
                                            valTwoTestResult.UpdateTestResult(TestResult.Warn);
                                        }
                                    }
                                    else if (uutResp.msgType == MsgType.MSG_REJECT && !uutResp.IsTesterMsg)
                                    {
                                        contFlag = false;
                                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDPort_type) == USBPDDeviceType.MethodB_SourceOnly)
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                                "The VIF field PD_Port_Type is set to" +
                                                " Provider Only" + " at protocol index " + uutResp.ActualGlobalIndex + ".");

                                            valOneTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                        else if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Power_Dual_role) == Status.Yes)
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                               "The VIF field PD3_Power_Dual_role value is " + ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Power_Dual_role)
                                               + " at protocol index " + uutResp.ActualGlobalIndex + ".");
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Power_Dual_role) == Status.No)
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                               "The VIF field PD3_Power_Dual_role value is " + ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Power_Dual_role)
                                               + " at protocol index " + uutResp.ActualGlobalIndex + ".");
                                            valOneTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                                "The VIF field " + USB_PD_Module_C2_Enums.PDPort_type.DeclaredName() + " is missing at " +
                                                "protocol index " + uutResp.ActualGlobalIndex + ".");
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                        valThreeTestResult.UpdateTestResult(TestResult.Pass);
                                    }
                                    else if (uutResp.msgType == MsgType.MSG_WAIT && !uutResp.IsTesterMsg)
                                    {
                                        contFlag = true;
                                        count++;
                                        valOneTestResult.UpdateTestDesc("UUT respond Wait to PR_Swap message" + " at protocol index " + uutResp.ActualGlobalIndex + ".");
                                        // count has already been raised, so the Wait that takes it
                                        // above nCtsWaitCount is the one that fails #1. That same
                                        // value also fails the while condition and ends the loop.
                                        if (count > PDSpecLimits.nCtsWaitCount)
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                        valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                        valThreeTestResult.UpdateTestResult(TestResult.Pass);
                                    }
                                    else if (uutResp.msgType == MsgType.MSG_NOT_SUPPORTED && !uutResp.IsTesterMsg)
                                    {
                                        contFlag = false;

                                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDPort_type) == USBPDDeviceType.MethodB_SourceOnly)
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                                "The VIF field " + USB_PD_Module_C2_Enums.PDPort_type.DeclaredName() + " value is " + "Provider Only" 
                                                + " at protocol index " + uutResp.ActualGlobalIndex + ".");

                                            valOneTestResult.UpdateTestResult(TestResult.Pass);

                                            if (specRev == PD_Spec_Revision.Rev_2)
                                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).
                                            GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Power_Dual_role) == Status.Yes)
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                               "The VIF field " + USB_PD_Module_C2_Enums.PD3_Power_Dual_role.DeclaredName() + " value is " 

                                               + ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                                               (USB_PD_Module_C2_Enums.PD3_Power_Dual_role) + " at protocol index " 
                                                + uutResp.ActualGlobalIndex + ".");

                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).
                                            GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Power_Dual_role) == Status.No)
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                               "The VIF field " + USB_PD_Module_C2_Enums.PD3_Power_Dual_role.DeclaredName() + " value is " + 

                                               ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                                               (USB_PD_Module_C2_Enums.PD3_Power_Dual_role) + " at protocol index " 
                                               + uutResp.ActualGlobalIndex + ".");

                                            valOneTestResult.UpdateTestResult(TestResult.Pass);

                                            if (specRev == PD_Spec_Revision.Rev_2)
                                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message." +
                                                "The VIF field " + USB_PD_Module_C2_Enums.PDPort_type.DeclaredName() + " is missing at " +
                                                "protocol index " + uutResp.ActualGlobalIndex + ".");
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);

                                            if (specRev == PD_Spec_Revision.Rev_2)
                                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                        valThreeTestResult.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        // Any other reply type, or an Accept, Reject, Wait or
                                        // Not_Supported that the tester sent, fails #1 and ends
                                        // the loop.
                                        contFlag = false;
                                        valOneTestResult.UpdateTestDesc("UUT respond " + uutResp.msgType.DeclaredName() + " to PR_Swap message "
                                            + "at protocol index " + uutResp.ActualGlobalIndex + ".");
                                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                        valThreeTestResult.UpdateTestResult(TestResult.Pass);
                                    }
                                }
                                else
                                {
                                    // A missing message at element 1's index fails all three
                                    // sub-results. contFlag and count stay unchanged, so the same
                                    // sequence is examined again until loopCount reaches its cap.
                                    valOneTestResult.UpdateTestDesc("UUT not respond to PR_Swap message at the protocol index " + uutPrSwamp.ActualGlobalIndex + ".");
                                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                    valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                valOneTestResult.UpdateTestDesc(MsgType.MSG_PR_SWAP.DeclaredName() + " - Tester packet is missing");
                                valOneTestResult.UpdateTestResult(TestResult.Warn);
                                valTwoTestResult.UpdateTestResult(TestResult.Warn);
                                valThreeTestResult.UpdateTestResult(TestResult.Warn);
                            }
                            }
                            else
                            {
                                // If no packet exists at element 0's index and the tester is
                                // source capable or the VBUS provider, Rp packets are validated
                                // against the PD mode stored at key 1. If that key is absent, null
                                // is passed. Otherwise revTestResult gets a Warn. contFlag and
                                // count stay unchanged here too.
                                if (objBringUp.PowerRole == TesterPowerRole.SourceCapable ||
                                    objBringUp.PowerRole == TesterPowerRole.TesterVBusProvider)
                                {
                                    PDModeDetails objPDRPPDV20 = null;
                                    m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out objPDRPPDV20);
                                    m_ObjPD2Helper.ValidateRpPackets(objPDRPPDV20, revTestResult);
                                }
                                else
                                {
                                    revTestResult.UpdateTestDesc("Tester packet is missing");
                                    revTestResult.UpdateTestResult(TestResult.Warn);
                                }
                            }
                        }
                        else
                        {
                            // While count is still 0, the next pass skips the refetch at the top,
                            // so the sequence fetched here is the one examined next. Once count is
                            // above 0, the top of the loop fetches again anyway.
                            currentAms = m_ObjPD2Helper.GetDesiredAMS(param, true, count);
                        }
                        loopCount++;
                    }
                }
                else
                {
                    // When the check-ID lookup found no PR_Swap sequence, the same Rp fallback
                    // applies. Otherwise revTestResult gets a Warn asking for the check ID to be
                    // confirmed.
                    if (objBringUp.PowerRole == TesterPowerRole.SourceCapable ||
                                    objBringUp.PowerRole == TesterPowerRole.TesterVBusProvider)
                    {
                        PDModeDetails objPDRPPDV20 = null;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out objPDRPPDV20);
                        m_ObjPD2Helper.ValidateRpPackets(objPDRPPDV20, revTestResult);
                    }
                    else
                    {
                        revTestResult.UpdateTestDesc("Kindly check the check ID and confirm the failure");
                        revTestResult.UpdateTestResult(TestResult.Warn);
                    }
                }
                revTestResult.AddTest(valOneTestResult);
                revTestResult.AddTest(valTwoTestResult);
                revTestResult.AddTest(valThreeTestResult);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Counts how many matching messages appear back to back, starting from the first match at
        /// or after iStartIndex. The count goes into msgSeq.iOccurnInd, and the last repeat of the
        /// run is returned.
        /// </summary>
        private PDMessage GetLastOccurrence_PDMessage(List<PDMessage> msgList, ref ValidateMsgSeq msgSeq, int iStartIndex)
        {
            PDMessage timeStampOfMsg = null;
            try
            {
                var iOccurrenceIndex = 1;
                bool isMsgStatus = false;
                // The outer loop finds the first message that matches both MsgTyp and IstesterMsg.
                // The inner loop then counts the matching wanted messages that follow it.
                for (int index = iStartIndex; index < msgList.Count; index++)
                {
                    if ((msgList[index].msgType == msgSeq.MsgTyp) && (msgList[index].IsTesterMsg == msgSeq.IstesterMsg))
                    {
                        int tempVar = index + 1;
                        while (tempVar < msgList.Count)
                        {
                            // Messages in neither category are passed over as well, because only
                            // WantedMsg entries reach the comparison.
                            if (msgList[tempVar].m_MsgCategory == MsgCatagory.UnWantedMsg)
                            {
                                //ignore all the unwanted messages in log buffer
                            }
                            else if (msgList[tempVar].m_MsgCategory == MsgCatagory.WantedMsg)
                            {
                                if ((msgList[tempVar].msgType == msgSeq.MsgTyp) && (msgList[tempVar].IsTesterMsg == msgSeq.IstesterMsg))
                                {
                                    iOccurrenceIndex = iOccurrenceIndex + 1;
                                    timeStampOfMsg = msgList[tempVar];
                                }
                                else
                                {
                                    // The first wanted message that does not match ends the run
                                    // and sets iOccurnInd. Example: match at 5, wanted matches at
                                    // 6 and 7, unwanted at 8, a different wanted message at 9:
                                    // iOccurnInd becomes 3 and the message at 7 is returned.
                                    msgSeq.iOccurnInd = iOccurrenceIndex;
                                    isMsgStatus = true;
                                    break;
                                }
                            }
                            tempVar++;
                        }
                    }
                    // If the list ends before a non-matching wanted message appears, iOccurnInd is
                    // not written and the outer loop moves on to the next index. There a later
                    // match starts a new count, and timeStampOfMsg keeps the last match seen.
                    if (isMsgStatus)
                    {
                        break;
                    }
                }
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetLastOccurance_PDMessage()" + exe);
            }
            // Returns null when the first match had no matching follower. Callers read the count
            // through msgSeq, not through the return value.
            return timeStampOfMsg;
        }

        /// <summary>
        /// retryCnt is the total number of transmissions, so the retries reported are retryCnt - 1.
        /// Rev_3 passes only at exactly 3, and any other revision only at exactly 4. Values of 0 or
        /// below are treated as 1. Example: three PS_RDY copies pass under Rev_3 with 2 retries
        /// reported and fail under Rev_2.
        /// </summary>
        private void RetryCountValidation(PDTestResult testResult, int retryCnt, string msg, PD_Spec_Revision specRev)
        {
            if (specRev == PD_Spec_Revision.Rev_3)
            {
                if (!(retryCnt > 0))
                    retryCnt = 1;
                if (retryCnt == 3)
                {
                    testResult.UpdateTestDesc("Expected nRetryCount is 2." +
                                              "Obtained retry count is " + (retryCnt - 1));

                    testResult.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Fail);
                    testResult.UpdateTestDesc("DUT failed to set nRetryCount of " + msg + " Messages, " +
                                              "DUT retry count is: [" + (retryCnt - 1) + "]");
                }
            }
            else
            {
                if (!(retryCnt > 0))
                    retryCnt = 1;
                if (retryCnt == 4)
                {
                    testResult.UpdateTestDesc("Expected nRetryCount is 3." +
                                              "Obtained retry count is " + (retryCnt - 1));
                    testResult.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Fail);
                    testResult.UpdateTestDesc("DUT failed to set nRetryCount of " + msg + " Messages, " +
                                              "DUT retry count is: [" + (retryCnt - 1) + "]");
                }
            }
        }

        /// <summary>
        /// USB type-C check to verfiy that USB suspend will occur
        /// </summary>
        private void ValidateUSBType_C_ErrorRecovery(PDTestResult valThreeTestResult, PDMessage psRdyPdMsg, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // A LateResponseEn ignore entry is added before any timing check. The evidence is
                // then tried in order, and the chain stops once CheckTimeDifference passes: a UUT
                // or tester hard reset message, a hard reset signalling state change, the CC line,
                // and finally the VBUS drop.
                ComValIgnMod uutSoftReset = new ComValIgnMod(false, true, CommonValTypeEn.LateResponseEn);
                m_ObjPD2Helper.IgnoreList.Add(uutSoftReset);
                var checkStatus = false;
                double secondsToMs = 0;
                // A. Sink pull CC high for value tSinkDisconnect(15ms)
                //1. chek for hard reset
                var hardReset = objCurrentIterationDetail.msgList.Find(x =>
                (x.ActualGlobalIndex > psRdyPdMsg.ActualGlobalIndex) && (x.msgType == MsgType.MSG_UUTHardReset || x.msgType == MsgType.MSG_TestHardReset));
                if (hardReset != null)
                {
                    // The hard reset is timed from the PS_RDY stop to its own start. The first
                    // matching message after PS_RDY is the only one considered.
                    checkStatus = CheckTimeDifference(psRdyPdMsg.dStopTime, hardReset.dStartTime, ref secondsToMs);
                }
                if (!checkStatus)
                {
                    //check for SOP_RESET signalling
                    hardReset = objCurrentIterationDetail.msgList.Find(x =>
                                                (x.ActualGlobalIndex > psRdyPdMsg.ActualGlobalIndex) &&
                                                (x.msgType == MsgType.MSG_HRSTSIGNALSENT && ((x.fsmState_Previous == MsgTypeSec.HARDRESETSENT &&
                                                x.fsmState_Present == MsgTypeSec.SENDINGSIGNAL) || (x.fsmState_Previous == MsgTypeSec.UUT_HARDRESET_SENT &&
                                                x.fsmState_Present == MsgTypeSec.UUT_HARD_RESET_SENDING_SIGNALLING))));
                    // hardReset now holds only the result of the signalling search. A hard reset
                    // message found earlier is dropped if no signalling entry exists, and the CC
                    // line check is then skipped.
                    if (hardReset != null)
                    {
                        checkStatus = CheckTimeDifference(psRdyPdMsg.dStopTime, hardReset.dStartTime, ref secondsToMs);
                    }
                }

                //check for CC line voltage
                if (!checkStatus && hardReset != null)
                {
                    // The CC line check runs only when a signalling entry exists but fell outside
                    // the 0 to 15 ms window. It searches from the PS_RDY stop over tSinkDisconnect
                    // / Thousand.
                    checkStatus = ValidateType_CCLineVoltageFor_ErrorRecovery(psRdyPdMsg, (PDSpecLimits.tSinkDisconnect/PDSpecLimits.Thousand), 
                        objCurrentIterationDetail, ref secondsToMs);
                }

                //B. VBUS to drop to vSafe0V(0v-0.8V)
                if (!checkStatus)
                {
                    // VBUS is the last fallback. It runs whenever every earlier check failed,
                    // including when no hard reset of either kind was found.
                    checkStatus = ValidateVBUSDrop(psRdyPdMsg, ref secondsToMs);
                }

                // secondsToMs holds the value from the last check that found an event, or 0 if
                // none did. The printed limit uses PDSpecLimits.tSinkDisconnect, while
                // CheckTimeDifference compares against a fixed 15.
                valThreeTestResult.UpdateTestDesc(USBPDActiveContract.ContractState + " response time:(" + Math.Round(secondsToMs, 5) + " mS),"
                    + "spec limit time interval is:" + "[" + "<= " + PDSpecLimits.tSinkDisconnect + " mS" + "]");

                valThreeTestResult.UpdateTestResult(checkStatus ? TestResult.Pass : TestResult.Fail);
            }
            catch (Exception exe)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exe);
            }
        }

        /// <summary>
        /// Validate that a UUT ping follows or the CC line voltage drops within the specified interval
        /// </summary>
        /// <param name="startPdMsg"> PS_RDY message after which the check starts</param>
        /// <param name="measurementDuration"> time interval to check the CC line voltage</param>
        /// <returns> returns true if the response is within the spec limit time</returns>
        private bool ValidateType_CCLineVoltageFor_ErrorRecovery(PDMessage startPdMsg, double measurementDuration, CurrentIterationDetails objCurrentIterationDetail, ref double secToMS)
        {
            bool retbool = false;
            try
            {
                PDMessage stopPdMsg;
                //check for PD_CTRL_PING message
                stopPdMsg = objCurrentIterationDetail.msgList.Find(x =>
                                                (x.ActualGlobalIndex > startPdMsg.ActualGlobalIndex) &&
                                                (x.msgType == MsgType.MSG_PINGPACKET && x.msgTypeSec == MsgTypeSec.UUT_PING_PACKET));
                // A UUT ping after PS_RDY takes priority over the CC voltage. Its stop time, not
                // its start time, is compared with the PS_RDY stop time.
                if (stopPdMsg != null)
                {
                    retbool = CheckTimeDifference(startPdMsg.dStopTime, stopPdMsg.dStopTime, ref secToMS);
                }
                else
                {
                    // A return value of 2 from GetCCLineActive selects the CC2 channel; any other
                    // value selects CC1.
                    int tempIndex = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    var channel = tempIndex == 2 ? LSADC_Channel.ch4_PD_CC2 : LSADC_Channel.ch5_PD_CC1;

                    long ticks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)channel, startPdMsg.dStopTime, measurementDuration,
                                PDSpecLimits.vCCLine_Max_Voltage);

                    // Here a tick of 0 counts as not found, while ValidateVBUSDrop accepts 0. When
                    // no tick qualifies, retbool stays false and secToMS is left as it was.
                    if (ticks > 0)
                    {
                        double timeInSeconds = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                        double ccLineVoltageValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)channel, ticks, true);

                        retbool = CheckTimeDifference(startPdMsg.dStopTime, timeInSeconds, ref secToMS);

                        // The logged voltage is for diagnosis only. The pass or fail comes from
                        // the drop time alone.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log,
                        string.Format("CC line drop time:{0}sec and CC line voltage is {1}V.", timeInSeconds, ccLineVoltageValue));
                    }
                }
            }
            catch (Exception exe)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exe);
            }
            return retbool;
        }

        /// <summary>
        ///  to check for VBUS voltage below vSafe0V within a time interval
        /// </summary>
        /// <param name="pdMsg"> PS_RDY message after which the check starts</param>
        /// <returns> returns true for VBUS voltage below vSafe0V within a time interval</returns>
        private bool ValidateVBUSDrop(PDMessage pdMsg, ref double secToMS)
        {
            bool retCheckStatus = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Message stop time:" + pdMsg.dStopTime);
                // Searches channel 3 from the PS_RDY stop time against vSafe0V_Max, with
                // tSinkDisconnect / Thousand as the window. Validate's VBUS level search uses the
                // same channel and threshold with a window of 0.5.
                long tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, pdMsg.dStopTime, (PDSpecLimits.tSinkDisconnect / PDSpecLimits.Thousand),
                    PDSpecLimits.vSafe0V_Max);

                if (tick > -1)
                {
                    double timeInSeconds = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                    double vBusVoltageValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime(VIChannel.Voltage, tick, true);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log,
                        string.Format("VBUS drop time:{0}sec and VBUS voltage is {1}V.", timeInSeconds, vBusVoltageValue));
                    // A found tick must also map to a time above 0 before it is timed. The value
                    // read through VIChannel.Voltage is only logged and does not affect the
                    // result.
                    if (timeInSeconds > 0)
                    {
                        retCheckStatus = CheckTimeDifference(pdMsg.dStopTime, timeInSeconds, ref secToMS);
                    }
                }
            }
            catch (Exception exe)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exe);
            }
            return retCheckStatus;
        }
        /// <summary>
        /// Converts stopTime - startTime to milliseconds in responseTimeMs and passes only for 0 to
        /// 15 inclusive. responseTimeMs is written even when the check fails, which is why
        /// error-recovery messages show the measured time. Example: 2.010 - 2.000 gives 10 ms and
        /// true; 0.016 gives 16 ms and false; a stop before the start is negative and false.
        /// </summary>
        private bool CheckTimeDifference(double startTime, double stopTime, ref double responseTimeMs)
        {
            bool retCurrentdroptime = false;
            try
            {
                var timeDifference = stopTime - startTime;
                responseTimeMs = timeDifference * 1000;
                retCurrentdroptime = (responseTimeMs>=0 && responseTimeMs <=15);
                
            }
            catch (Exception exe)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exe);
            }
            return retCurrentdroptime;
        }
    }
}
