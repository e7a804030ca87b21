/*
 * Checks a captured USB PD trace of a charger for over-current protection in EPR mode, one pass
 * per supported PD mode, with each pass bounded to that mode's AMS and packet window. Each pass
 * runs a chain of checks: SPR contract with the EPR-capable bit, EPR mode entry and
 * acknowledgement, Enter Succeeded and EPR source capabilities, a tester request, a load draw with
 * a VBUS check, an over-current trigger, and SPR contract recovery. Every step writes into its own
 * PDTestResult, and later steps run only when earlier ones return the messages or flags they need.
 * All nine results of a pass are appended to the summary, including any the chain never reached.
 * Exceptions are logged and swallowed, so whatever was recorded before the throw is kept.
 */
using System;
using System.Linq;
using AppFrameWork;
using DPAuxDecoder;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using USB_PDModule.USBPD_Rev2;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Robustness test case that checks an existing trace rather than driving the link.
    /// PreConfigure limits it to chargers, Configure defers to the base class, and Validate walks
    /// the trace through the private helpers below.
    /// </summary>
    public class TC_7_Verification_of_OCP_in_EPR_Mode : USB_PDModule.Robustness.RobustnessTestcase
    {
        public TC_7_Verification_of_OCP_in_EPR_Mode(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objTestCaseDetails, tstrUtil, valHelper)
        {
        }

        /// <summary>
        /// Runs the base setup only when the device under test is a charger. Any other device type
        /// gets an NA result with a reason and false. An exception from the base setup is logged
        /// and also yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool isSetupCreated = false;
            try
            {
                if (ModuleHelper.DUTType == USBPDDeviceType.Charger)
                {
                    isSetupCreated = base.PreConfigure();
                }
                else
                {
                    // The NA result and description are written here, so a non-charger shows a
                    // reason instead of an empty result.
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()));
                }
                
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return isSetupCreated;
        }

        /// <summary>
        /// Delegates entirely to the base configuration. An exception is logged and reported as
        /// false instead of escaping to the caller.
        /// </summary>
        public override bool Configure()
        {
            bool teststatus = false;
            try
            {
                teststatus = base.Configure();
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return teststatus;
        }

        /// <summary>
        /// Loops once per entry in the supported PD mode dictionary. Each pass builds nine fresh
        /// assertions, locates that mode's AMS and packet window, runs the check chain as far as
        /// its gates allow, and appends all nine assertions to the summary. base.Validate is called
        /// first and its return value is ignored; the summary returned is the local objTestResults.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            base.Validate();
            var objTestResults = new TestCaseHelper.PDTestResult("OCP in EPR Mode test", "");
            try
            {
                var dictPDMode = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Index into the EPR source capabilities PDO list for the current pass. It starts
                // at 8 and is incremented once per pass at the end of the loop, so pass 0 checks
                // PdoList[8], pass 1 checks PdoList[9], and so on. Index 8 lines up with the
                // object position above 7 that Epr_SourceCapCheck treats as an EPR request.
                int pdoIndex = 8;
                bool validateSrcCap = false; //we require SPR Src_CAP
                for (int i = 0; i < dictPDMode.Count; i++)
                {
                    var assertion1 = new TestCaseHelper.PDTestResult("EPR Mode Capability Verification", "TC_7#1");
                    var assertion2 = new TestCaseHelper.PDTestResult("EPR Enter Mode Acknowledgement Verification", "TC_7#2");
                    var assertion3 = new TestCaseHelper.PDTestResult("EPR Enter Mode Completion Verification", "TC_7#3");
                    // Interpolation happens at construction, so these labels carry the pdoIndex
                    // value of the current pass.
                    var assertion4 = new TestCaseHelper.PDTestResult($"EPR PDO#{pdoIndex} Zero Operating Current Request Verification", "TC_7#4");
                    var assertion5 = new TestCaseHelper.PDTestResult($"EPR PDO#{pdoIndex} 90% Operating Current Request Verification", "TC_7#5");
                    var assertion6 = new TestCaseHelper.PDTestResult($"EPR PDO#{pdoIndex} Valid Voltage Verification under 90% Load", "TC_7#6");
                    var assertion7 = new TestCaseHelper.PDTestResult($"EPR PDO#{pdoIndex} Incremental Over-Current Ramp Verification", "TC_7#7");
                    var assertion8 = new TestCaseHelper.PDTestResult("EPR OCP Protection Response Verification", "TC_7#8");
                    var assertion9 = new TestCaseHelper.PDTestResult("SPR Recovery and PD Contract Re-establishment Verification", "TC_7#9");
                    // Both lists are re-read from the port A stream service on every pass. They
                    // are shared by all passes, and only the window indexes computed below
                    // separate one mode from another.
                    var amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var totalMessageList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int amsListindex = -1;
                    int subamsListindex = -1;
                    // Fills the start and stop AMS indexes for mode i, then the start and stop
                    // packet indexes. Every later search in this pass is limited by these four
                    // bounds through objCurrentIterationDetail.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsListindex, out subamsListindex, amsList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int stPacketIndex, out int spPacketIndex, totalMessageList);

                    // Bundles the message list, the AMS list and the window bounds. The helpers
                    // read msgList, amsList, iStMsgList, iSpMsgList, iStAmsList and iSPAmsList
                    // from this object.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMessageList, stPacketIndex, spPacketIndex, amsList, amsListindex, subamsListindex);
                    // The rest of the sequence runs only when this flag is true. It is set on the
                    // first iteration and kept for later iterations, which mark assertion 1 as NA.
                    if (i == 0)
                    {
                        validateSrcCap = ValidateSPRPDC(assertion1, objCurrentIterationDetail);
                    }
                    else
                    {
                        assertion1.UpdateTestResult(TestResult.NA);
                    }
                    if (validateSrcCap)
                    {
                        // Assertion 3 and everything after it are attempted only when the
                        // acknowledgement check passed and both out values were found.
                        // EPR_Mode_Enter can set either out value while still returning false.
                        var enterMode = EPR_Mode_Enter(assertion2, objCurrentIterationDetail, out var eprEnterAMS, out var uutEPREnter);
                        if (enterMode && uutEPREnter != null && eprEnterAMS != null)
                        {
                            // Returns true as soon as the Enter Succeeded message is confirmed,
                            // whether or not the EPR source capabilities message was found.
                            // eprSRCCapMSg carries that message back, or null.
                            var validateEnterMsg = ValidateEnterSucceedMsg(assertion3, assertion4, objCurrentIterationDetail, eprEnterAMS, uutEPREnter, pdoIndex, out var eprSRCCapMSg);

                            if (validateEnterMsg)
                            {

                                // Reads the supply type of the PDO at pdoIndex. For an SPR PPS
                                // PDO, assertions 5 and 6 are rebuilt with 80% labels, matching
                                // the 0.8 factor applied to that type in
                                // ValidateReqMsgwithMaxCurent and
                                // ValidateDrawCurrentAndVerifyVBUS.
                                var ams = (PowerSupplyType)eprSRCCapMSg.PdoList[pdoIndex].GetPDOElement(PDOEnum.AugmentedType).ParamValue;
                                if (ams == PowerSupplyType.ProgrammablePowerSupply)
                                {
                                    var ptype = (ProgrammablePowerSupplyType)eprSRCCapMSg.PdoList[pdoIndex].GetPDOElement(PDOEnum.ProgrammablePowerSupplyType).ParamValue;
                                    if (ptype == ProgrammablePowerSupplyType.SPR_PPS)
                                    {
                                        // Replacing the objects is safe at this point because
                                        // nothing has been written to assertions 5 and 6 yet. This
                                        // has to happen before they are passed to the helpers
                                        // below.
                                        assertion5 = new TestCaseHelper.PDTestResult($"PDO#{pdoIndex} 80% Operating Current Request Verification", "TC_7#5");
                                        assertion6 = new TestCaseHelper.PDTestResult($"EPR PDO#{pdoIndex} Valid Voltage Verification under 80% Load", "TC_7#6");

                                    }
                                }

                                // Returns the tester's EPR request message, or null. That message
                                // is the anchor for the load search in the next step; when it is
                                // null, assertion 6 is set to Fail there.
                                var reqMsg = ValidateReqMsgwithMaxCurent(assertion5, objCurrentIterationDetail, eprSRCCapMSg, pdoIndex, out var maxCurr); // Max CurrentReqMsg

                                //Draw current and check the VBUS          
                                ValidateDrawCurrentAndVerifyVBUS(assertion6, reqMsg, objCurrentIterationDetail, pdoIndex, eprSRCCapMSg, out var eloadMsg);


                                // Returns the first protection event found in the window, or null.
                                // The result alone decides assertion 8 and also anchors the AMS
                                // lookup for the recovery check.
                                var ocpTrigger = ValidateLoadDrawStepIncrementUntilOCPTrigger(assertion7, objCurrentIterationDetail);

                                // Assertion 8 depends only on whether a trigger message exists. It
                                // does not depend on assertion 7's outcome, so 8 can pass while 7
                                // is Incomplete.
                                if (ocpTrigger != null)
                                {
                                    assertion8.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    assertion8.UpdateTestResult(TestResult.Fail);
                                    assertion8.UpdateTestDesc("OCP trigger/HardReset/Error Recovery/ Message not found.Kindly verify trace and confirm failure");
                                }

                                AtomicMessageSequence SPRcapAMS2 = null;

                                if (ocpTrigger != null)
                                {
                                    // Takes the AMS that contains the trigger message, located by
                                    // its global index.
                                    SPRcapAMS2 = NorveVo.LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, ocpTrigger.ActualGlobalIndex);
                                }

                                // Falls back when no AMS was found or it has fewer than four
                                // elements, the source caps, request, accept and PS_RDY steps that
                                // ValidateSPRPDC reads. The fallback searches for a passing SPR
                                // source capabilities AMS from the EPR enter AMS up to the end of
                                // the window.
                                if (SPRcapAMS2 == null || SPRcapAMS2.ExpAMS.AmsElement.Count < 4)
                                {
                                    var param = new GetDesiredAMS_Param(eprEnterAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.SPR_Source_capabilities, SOP_TYPE.SOP, false, false, false);
                                    SPRcapAMS2 = ObjValHelp.GetDesiredAMS(param, false, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.Next);
                                }

                                if (SPRcapAMS2 != null)
                                {
                                    // Checks the recovered SPR contract and writes the result into
                                    // assertion 9.
                                    ObjValHelp.Validate_UUT_PDC_Check(assertion9, objCurrentIterationDetail, SPRcapAMS2);
                                }
                                else
                                {
                                    // When no SPR contract is found, the failure is written to
                                    // assertion 9.
                                    assertion9.UpdateTestResult(TestResult.Fail);
                                    assertion9.UpdateTestDesc("PD contract is not intiated by UUT");
                                }
                            }
                        }
                    }

                    // Incremented on every pass, even when the chain stopped early, so each mode
                    // always checks the PDO one position after the previous mode's.
                    pdoIndex++;
                    // All nine assertions are appended in a fixed order, including any the chain
                    // never touched, so every pass contributes the same nine rows.
                    ObjValHelp.AddTestResult(objTestResults, assertion1);
                    ObjValHelp.AddTestResult(objTestResults, assertion2);
                    ObjValHelp.AddTestResult(objTestResults, assertion3);
                    ObjValHelp.AddTestResult(objTestResults, assertion4);
                    ObjValHelp.AddTestResult(objTestResults, assertion5);
                    ObjValHelp.AddTestResult(objTestResults, assertion6);
                    ObjValHelp.AddTestResult(objTestResults, assertion7);
                    ObjValHelp.AddTestResult(objTestResults, assertion8);
                    ObjValHelp.AddTestResult(objTestResults, assertion9);
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the loop ends all remaining passes. Results appended by
                // earlier passes stay in objTestResults; the current pass's assertions are not
                // appended.
                LogExceptionIntoDebugLogger(ex);
            }

            return objTestResults;
        }

        /// <summary>
        /// Takes the EPR_ENTER_SUCCEEDED child AMS of the enter AMS and reads its first element
        /// from the port A total list. If that message is an extended-header
        /// EPR_Mode_EnterSucceeded, assertion 3 passes, true is returned, and Epr_SourceCapCheck
        /// supplies the EPR source capabilities message through eprSrcCapMSg. uutEPREnter is used
        /// only to point failure descriptions at a packet.
        /// </summary>
        private bool ValidateEnterSucceedMsg(TestCaseHelper.PDTestResult valAssertion3, TestCaseHelper.PDTestResult valAssertion4, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence eprEnterAMS, PDMessage uutEPREnter, int eprSrcIndex, out PDMessage eprSrcCapMSg)
        {
            bool enterStatus = false;
            eprSrcCapMSg = null;
            try
            {
                var uutEnterAMS = eprEnterAMS.GetDesiredChildList(AMSName.EPR_ENTER_SUCCEEDED, SOP_TYPE.SOP);
                if (uutEnterAMS != null && uutEnterAMS.ExpAMS.AmsElement.Count > 0)
                {
                    int msgIndex = uutEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // Indexes TotalmsgList directly, so an out-of-range index throws. The catch
                    // then logs it and the method returns false.
                    var uutSendPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];

                    if (uutEnterAMS != null)
                    {
                        if (uutSendPDMsg.msgType == MsgType.Dot_Extended_MessageHeader && uutSendPDMsg.msgTypeSec == MsgTypeSec.EPR_Mode_EnterSucceeded)
                        {
                            valAssertion3.UpdateTestDesc($"{OriginType.Src.DeclaredName()} sent Enter_Mode(Enter Succeeded) message at protocol index {uutSendPDMsg.ActualGlobalIndex}");
                            valAssertion3.UpdateTestResult(TestResult.Pass);
                            enterStatus = true;
                            // The source capabilities check runs only after Enter Succeeded is
                            // confirmed, and it fills assertion 4. Its returned message can be
                            // null even though enterStatus is already true.
                            eprSrcCapMSg = Epr_SourceCapCheck(valAssertion4, objCurrentIterationDetail, eprEnterAMS, uutSendPDMsg, eprSrcIndex);
                        }
                        else
                        {
                            valAssertion3.UpdateTestDesc($"{OriginType.Src.DeclaredName()} sent {uutSendPDMsg.msgType.DeclaredName()} - {uutSendPDMsg.msgTypeSec.DeclaredName()} " +
                                    $"at protocol index {uutSendPDMsg.ActualGlobalIndex} but expected is {MsgType.Dot_Extended_MessageHeader.DeclaredName()} - {MsgTypeSec.EPR_Mode_EnterSucceeded.DeclaredName()}");
                            valAssertion3.UpdateTestResult(TestResult.Fail);
                        }
                        // The packet is mapped in both the pass and fail branches so the report
                        // always points at the message that was checked.
                        valAssertion3.MapPacketDetails(uutSendPDMsg);
                    }
                    else
                    {
                        valAssertion3.UpdateTestDesc($"{OriginType.Src.DeclaredName()} failed to send the Enter_Mode(Enter Succeeded) message at protocol index {uutEPREnter.ActualGlobalIndex}");
                        valAssertion3.UpdateTestResult(TestResult.Fail);
                        valAssertion3.MapPacketDetails(uutEPREnter);
                    }
                }
                else
                {
                    // Covers both a missing child AMS and one with no elements. The failure is
                    // pinned to the acknowledgement packet, because no Enter Succeeded packet
                    // exists to point at.
                    valAssertion3.UpdateTestDesc($"{OriginType.Src.DeclaredName()} failed to send the Enter_Mode(Enter Succeeded) message at protocol index {uutEPREnter.ActualGlobalIndex}");
                    valAssertion3.UpdateTestResult(TestResult.Fail);
                    valAssertion3.MapPacketDetails(uutEPREnter);

                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return enterStatus;
        }

        /// <summary>
        /// Finds the EPR_ENTER_MODE AMS for this check. Element 0 must be the tester's EPR_Mode
        /// Enter message, and element 1 should be the source's acknowledgement. Returns true only
        /// when that acknowledgement is an extended-header EPR_Mode_EnterAcknowledged. currentAMS
        /// is returned whenever it was found, and uutEPREnter whenever element 1 resolved, even
        /// when the result is false.
        /// </summary>
        private bool EPR_Mode_Enter(TestCaseHelper.PDTestResult valAssertion2, CurrentIterationDetails objCurrentIterationDetail, out AtomicMessageSequence currentAMS, out PDMessage uutEPREnter)
        {
            bool srcEnterStatus = false;
            uutEPREnter = null;
            currentAMS = null;
            try
            {
                int actor, desired;
                // Same number as in this assertion's TC_7#2 id.
                int checkID = 2;
                currentAMS = m_ObjPD2Helper.FindAMSForCheckID(valAssertion2, checkID, objCurrentIterationDetail, out actor, out desired, AMSName.EPR_ENTER_MODE); //SNK EPR Request - Enter Mode(Enter)

                // When no AMS is found, or it has no elements, nothing is written to assertion 2
                // here and false is returned.
                if (currentAMS != null && currentAMS.ExpAMS.AmsElement.Count > 0)
                {
                    // Reads element 0 from the iteration's msgList by direct index; a bad index
                    // throws and is caught below.
                    var testerEprEnterMsg = objCurrentIterationDetail.msgList[currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];

                    if (testerEprEnterMsg != null)
                    {
                        // All three conditions must hold: extended header, EPR_Mode_Enter as the
                        // secondary type, and IsTesterMsg, so a source-originated message of the
                        // same type does not satisfy this branch.
                        if (testerEprEnterMsg.msgType == MsgType.Dot_Extended_MessageHeader && testerEprEnterMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Enter && testerEprEnterMsg.IsTesterMsg == true)
                        {

                            // Provisional Pass; it is overwritten a few lines later by the
                            // acknowledgement outcome, either Pass/Fail or Incomplete.
                            valAssertion2.UpdateTestResult(TestResult.Pass);
                            // -1 is passed when the AMS has only one element. A lookup that finds
                            // nothing is handled by the null check below.
                            int ackMsgIndex = currentAMS.ExpAMS.AmsElement.Count > 1 ? currentAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                            uutEPREnter = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ackMsgIndex);

                            if (uutEPREnter != null)
                            {
                                srcEnterStatus = uutEPREnter.msgType == MsgType.Dot_Extended_MessageHeader && uutEPREnter.msgTypeSec == MsgTypeSec.EPR_Mode_EnterAcknowledged;
                                valAssertion2.UpdateTestResult(srcEnterStatus? TestResult.Pass:TestResult.Fail);
                                valAssertion2.UpdateTestDesc($"{OriginType.Src.DeclaredName()} sent {uutEPREnter.msgType.DeclaredName()} - {uutEPREnter.msgTypeSec.DeclaredName()} at protocol index {uutEPREnter.ActualGlobalIndex}");
                                valAssertion2.MapPacketDetails(uutEPREnter);
                            }
                            else
                            {
                                // With no acknowledgement message in the trace, the result is
                                // Incomplete rather than Fail, and the packet mapped is the
                                // tester's Enter request.
                                valAssertion2.UpdateTestResult(TestResult.Incomplete);
                                valAssertion2.UpdateTestDesc($"{OriginType.Snk.DeclaredName()} failed to initiate the EPR_Mode(Ack) for the UUT's EPR_Mode(Enter) at protocol index {testerEprEnterMsg.ActualGlobalIndex}");
                                valAssertion2.MapPacketDetails(testerEprEnterMsg);
                            }
                        }
                        else
                        {
                            valAssertion2.UpdateTestResult(TestResult.Fail);
                            valAssertion2.UpdateTestDesc($"{OriginType.Src.DeclaredName()} sent {testerEprEnterMsg.msgType.DeclaredName()} at protocol index {testerEprEnterMsg.ActualGlobalIndex} but expected is EPR_Mode(Enter)");
                            valAssertion2.MapPacketDetails(testerEprEnterMsg);
                        }
                    }
                    else
                    {
                        valAssertion2.UpdateTestResult(TestResult.Fail);
                        valAssertion2.UpdateTestDesc($"{OriginType.Src.DeclaredName()} failed to send the EPR_Mode(Enter) message at protocol index {currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex}");

                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return srcEnterStatus;

        }

        /// <summary>
        /// Finds a passing SPR source capabilities AMS in the iteration window and walks its
        /// elements 0 to 3: UUT Source_Cap with the EPR-capable bit in PDO 0, tester Request with
        /// the same bit, UUT Accept, and UUT PS_RDY. Returns true as soon as the tester's request
        /// carries the bit, before Accept and PS_RDY are checked, so the EPR steps can run even
        /// when assertion 1 ends as Fail. The method has no try/catch; exceptions reach Validate's
        /// catch.
        /// </summary>
        private bool ValidateSPRPDC(TestCaseHelper.PDTestResult valAssertion1, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool validateSPRCap = false;
            var param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SPR_Source_capabilities, SOP_TYPE.SOP,false,false,false);
            var amsList = ObjValHelp.GetDesiredAMS(param, false, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.Next);
            if (amsList != null)
            {
                // -1 is used when the AMS has no elements; the null check below handles a failed
                // lookup. The later element reads use the same pattern with counts 1, 2 and 3.
                int msgIndex = amsList.ExpAMS.AmsElement.Count > 0 ? amsList.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex : -1;
                var uutSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                if (uutSrcCap != null && uutSrcCap.msgType == MsgType.Source_Cap)
                {
                    double eprCap = uutSrcCap.PdoList[0].GetPDOElement(PDOEnum.EPRMode_Capable).DecValue;
                    // An exact comparison with 1 on the decoded bit. A 0 leads to NA and false,
                    // and because Validate reads this only on pass 0, every later pass is then
                    // limited to an NA assertion 1.
                    if (eprCap == 1)
                    {
                        valAssertion1.UpdateTestResult(TestResult.Pass);

                        msgIndex = amsList.ExpAMS.AmsElement.Count > 1 ? amsList.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex : -1;
                        var testerReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                        if (testerReqMsg != null && testerReqMsg.msgType == MsgType.Request_Msg)
                        {
                            double eprmode = testerReqMsg.PdoList[0].GetPDOElement(PDOEnum.EPRMode_Capable).DecValue;
                            if (eprmode == 1)
                            {
                                // This is the only point that sets the return value to true; the
                                // Accept and PS_RDY outcomes below affect assertion 1 but not what
                                // is returned.
                                validateSPRCap = true;
                                msgIndex = amsList.ExpAMS.AmsElement.Count > 2 ? amsList.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex : -1;
                                var uutReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                                if (uutReqMsg != null && uutReqMsg.msgType == MsgType.Accept_Msg)
                                {
                                    valAssertion1.UpdateTestResult(TestResult.Pass);
                                    msgIndex = amsList.ExpAMS.AmsElement.Count > 3 ? amsList.ExpAMS.AmsElement[3].FirstObtainedPDMsgIndex : -1;
                                    var uutPSRDY = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                                    if (uutPSRDY != null && uutPSRDY.msgType == MsgType.PS_RDY)
                                    {
                                        valAssertion1.UpdateTestResult(TestResult.Pass);
                                        valAssertion1.UpdateTestDesc($"PD contract is established and the sequence has been followed as per CTS requirements");
                                        valAssertion1.MapPacketDetails(uutPSRDY);
                                    }
                                    else
                                    {
                                        valAssertion1.UpdateTestResult(TestResult.Fail);
                                        valAssertion1.UpdateTestDesc($"UUT failed to send {MsgType.PS_RDY.DeclaredName()} message at packet index{uutReqMsg.ActualGlobalIndex}");
                                        valAssertion1.MapPacketDetails(uutReqMsg);
                                    }

                                }
                                else
                                {
                                    valAssertion1.UpdateTestResult(TestResult.Fail);
                                    valAssertion1.UpdateTestDesc($"UUT failed to send {MsgType.Accept_Msg.DeclaredName()} message at packet index{testerReqMsg.ActualGlobalIndex}");
                                    valAssertion1.MapPacketDetails(testerReqMsg);
                                }
                            }
                            else
                            {
                                // A missing EPR-capable bit in the tester's own request makes the
                                // result Incomplete rather than Fail, and the method returns
                                // false.
                                valAssertion1.UpdateTestResult(TestResult.Incomplete);
                                valAssertion1.UpdateTestDesc($"{PDOEnum.EPRMode_Capable.DeclaredName()} bit is set to 0 in {testerReqMsg.msgType.DeclaredName()} message at packet index{testerReqMsg.ActualGlobalIndex}");
                                valAssertion1.MapPacketDetails(testerReqMsg);
                            }
                        }
                        else
                        {
                            // A missing or non-Request tester message is also Incomplete and
                            // points at the source capabilities packet.
                            valAssertion1.UpdateTestResult(TestResult.Incomplete);
                            valAssertion1.UpdateTestDesc($"Tester failed to send {MsgType.Request_Msg.DeclaredName()} message at packet index{uutSrcCap.ActualGlobalIndex}");
                            valAssertion1.MapPacketDetails(uutSrcCap);
                        }
                    }
                    else
                    {
                        // A source that does not advertise EPR gets NA, since EPR mode cannot be
                        // checked against it.
                        valAssertion1.UpdateTestResult(TestResult.NA);
                        valAssertion1.UpdateTestDesc($"{PDOEnum.EPRMode_Capable.DeclaredName()} bit is set to 0 in {uutSrcCap.msgType.DeclaredName()} message at packet index{uutSrcCap.ActualGlobalIndex}");
                        valAssertion1.MapPacketDetails(uutSrcCap);
                    }
                }
                else
                {
                    valAssertion1.UpdateTestResult(TestResult.Fail);
                    valAssertion1.UpdateTestDesc($"UUT failed to send {MsgType.Source_Cap.DeclaredName()} message.");
                }
            }
            else
            {
                valAssertion1.UpdateTestResult(TestResult.Fail);
                valAssertion1.UpdateTestDesc($"{OriginType.Src.DeclaredName()} did not send the {MsgType.Source_Cap.DeclaredName()} message.Please check the trace and confirm the failure");
            }

            return validateSPRCap;
        }

        /// <summary>
        /// Searches the iteration window, with strict bounds on both ends, in priority order: first
        /// a TriggerOcp or Hard_Reset message, then a Soft_Reset, then an InformMsg whose present
        /// or previous FSM state is ErrorRecovery. Find returns the earliest match in list order at
        /// each stage. If a trigger is found, the last SetLoad before it decides assertion 7. The
        /// trigger is returned even when assertion 7 is Incomplete.
        /// </summary>
        private PDMessage ValidateLoadDrawStepIncrementUntilOCPTrigger(TestCaseHelper.PDTestResult valAssertion7, CurrentIterationDetails objCurrentIterationDetail)
        {
            PDMessage ocpTrigger = null;
            try
            {
                //Find Hard Reset or TriggerOcp Message
                ocpTrigger = objCurrentIterationDetail.msgList.Find(x => (x.msgTypeSec == MsgTypeSec.TriggerOcp || x.msgType == MsgType.Hard_Reset) && x.ActualGlobalIndex > objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                if (ocpTrigger == null)
                {
                    // Soft_Reset is considered only when no TriggerOcp or Hard_Reset exists
                    // anywhere in the window, even if a Soft_Reset appears earlier in the trace.
                    ocpTrigger = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Soft_Reset && x.ActualGlobalIndex > objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                    if (ocpTrigger == null)
                        ocpTrigger = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.InformMsg && x.ActualGlobalIndex > objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList && (x.fsmState_Present == MsgTypeSec.ErrorRecovery || x.fsmState_Previous == MsgTypeSec.ErrorRecovery));
                }
                if (ocpTrigger != null)
                {
                    // FindLast selects the latest SetLoad between the window start and the
                    // trigger, which is the final load step before protection fired.
                    var setLoadMsg = objCurrentIterationDetail.msgList.FindLast(x => x.msgTypeSec == MsgTypeSec.SetLoad && x.ActualGlobalIndex > objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex < ocpTrigger.ActualGlobalIndex);

                    if (setLoadMsg != null)
                    {
                        if (setLoadMsg.ActualGlobalIndex > ocpTrigger.ActualGlobalIndex)
                        {
                            valAssertion7.UpdateTestResult(TestResult.Fail);
                            valAssertion7.UpdateTestDesc($"{ocpTrigger.msgType.DeclaredName()} Message is not within 25ms.Kindly verify trace and confirm failure");
                        }
                        else
                        {
                            valAssertion7.UpdateTestResult(TestResult.Pass);
                            valAssertion7.UpdateTestDesc($"{OriginType.Src.DeclaredName()} triggered the {ocpTrigger.msgType.DeclaredName()} Message at packet index{ocpTrigger.ActualGlobalIndex}");
                        }
                        valAssertion7.MapPacketDetails(ocpTrigger);
                    }
                    else
                    {
                        // A trigger with no preceding SetLoad in the window is Incomplete, since
                        // the ramp cannot be tied to the trigger.
                        valAssertion7.UpdateTestResult(TestResult.Incomplete);
                        valAssertion7.UpdateTestDesc($"load current messages not found.Kindly verify trace and confirm failure");
                    }
                }
                else
                {
                    //Fail Assertion
                    valAssertion7.UpdateTestResult(TestResult.Fail);
                    valAssertion7.UpdateTestDesc("OCP trigger/HardReset/Error Recovery/ Message not found.Kindly verify trace and confirm failure");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return ocpTrigger;
        }

        /// <summary>
        /// Takes the EPR_SOURCE_CAPABILITIES child AMS of the enter AMS. Element 0 is the source
        /// capabilities message; when it was chunked, the index of the last chunk is used. Element
        /// 1 is the tester's EPR request. The message at element 0's index is returned whatever its
        /// type, and the type check only affects assertion 4.
        /// </summary>
        private PDMessage Epr_SourceCapCheck(TestCaseHelper.PDTestResult valAssertion4, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence currentAMS, PDMessage EPRModeSuccess,int eprSrcIndex)
        {
            PDMessage uutrprSrccap = null;
            try
            {
                var eprSrcCap = currentAMS.GetDesiredChildList(AMSName.EPR_SOURCE_CAPABILITIES, SOP_TYPE.SOP);
                if (eprSrcCap != null)
                {
                    int msgIndex = 0;
                    // Reads AmsElement[0] without a count check. An empty element list throws and
                    // is caught, returning the value assigned so far.
                    if (eprSrcCap.ExpAMS.AmsElement[0].ChunkDetails.Count > 0)
                    {
                        var chunkdetails = eprSrcCap.ExpAMS.AmsElement[0].ChunkDetails.Last();
                        msgIndex = chunkdetails.ObtPDMsgIndex;
                    }
                    else
                    {
                        msgIndex = eprSrcCap.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    }

                    // Direct indexing of the total list; an out-of-range index throws into the
                    // catch, and null is returned.
                    uutrprSrccap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];

                    var uutrprRDOIndex = eprSrcCap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    var testerEprRdoMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[uutrprRDOIndex];
                    var eprRdoPdo = testerEprRdoMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);
                    if (uutrprSrccap != null && uutrprSrccap.msgType == MsgType.EPR_Source_Cap)
                    {
                        // When the tester message is not an Extd_CTRL_MSG, assertion 4 is left
                        // unwritten in this branch.
                        if (testerEprRdoMsg != null && testerEprRdoMsg.msgType == MsgType.Extd_CTRL_MSG)
                        {
                            // An object position above 7 sends the request through the zero
                            // operating current check. Position 7 or below passes immediately and
                            // is reported as an SPR RDO.
                            if (eprRdoPdo.ParamValue > 7)
                            {
                                ValidateReqMsgWith0mAOperatingCurrent(valAssertion4, objCurrentIterationDetail, eprSrcIndex, eprSrcCap, uutrprSrccap);
                            }
                            else
                            {
                                valAssertion4.UpdateTestResult(TestResult.Pass);
                                valAssertion4.UpdateTestDesc($"{OriginType.Src.DeclaredName()} sent {testerEprRdoMsg.msgType.DeclaredName()} with SPR RDO #index {eprRdoPdo.ParamValue} at protocol index# {testerEprRdoMsg.ActualGlobalIndex}");
                                valAssertion4.MapPacketDetails(testerEprRdoMsg);
                            }
                        }
                    }
                    else
                    {
                        valAssertion4.UpdateTestDesc($"{OriginType.Snk.DeclaredName()} failed to initiate the {MsgType.EPR_Source_Cap.DeclaredName()} message ");
                        valAssertion4.UpdateTestResult(TestResult.Incomplete);
                    }
                }
                else
                {
                    valAssertion4.UpdateTestDesc($"{OriginType.Snk.DeclaredName()} failed to initiate the {MsgType.EPR_Source_Cap.DeclaredName()} message ");
                    valAssertion4.UpdateTestResult(TestResult.Incomplete);
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return uutrprSrccap;
        }

        /// <summary>
        /// Verifies the tester's EPR request carries the expected operating current. The expected
        /// value depends on the PDO type at srccIndex: 0 for Fixed, 1 for SPR PPS, and 0 for other
        /// PPS types. maxCurrent is derived from the request: the Fixed current field, MaxpowerW /
        /// VoltageMaxV for SPR PPS, or MaxOperatingCurrent50mA otherwise. Any other supply type
        /// leaves both values at 0. The method writes nothing when the AMS or the request message
        /// does not match.
        /// </summary>
        private void ValidateReqMsgWith0mAOperatingCurrent(TestCaseHelper.PDTestResult valtReqMsg, CurrentIterationDetails objCurrentIterationDetail, int srccIndex, AtomicMessageSequence eprSrcCap, PDMessage eprSrcCapMsg)
        {
            try
            {
                if (eprSrcCap != null && eprSrcCap.m_AMSName == AMSName.EPR_SOURCE_CAPABILITIES)
                {
                    // Element 1 of the EPR source capabilities AMS is the tester's request; -1 is
                    // used when it is absent.
                    int srRDOIdex = eprSrcCap.ExpAMS.AmsElement.Count > 1 ? eprSrcCap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                    var testerReqMSg = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(srRDOIdex);
                    if (testerReqMSg != null && testerReqMSg.msgType == MsgType.Extd_CTRL_MSG)
                    {
                        if (eprSrcCapMsg != null)
                        {
                            var ampereType = (PowerSupplyType)eprSrcCapMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.AugmentedType).ParamValue;
                            var sprMaxCurrentValue = eprSrcCapMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.CurrentA_MaxVoltageV).DecValue;
                            var sprOperatingCurrentValue = testerReqMSg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent10mA);

                            double maxCurrent = 0;
                            double expOperatingCurrent = 0;
                            if (ampereType == PowerSupplyType.FixedSupply)
                            {
                                maxCurrent = testerReqMSg.PdoList[0].GetPDOElement(PDOEnum.CurrentA_MaxVoltageV).DecValue;
                            }
                            else if (ampereType == PowerSupplyType.ProgrammablePowerSupply)
                            {
                                var pType = (ProgrammablePowerSupplyType)eprSrcCapMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.ProgrammablePowerSupplyType).ParamValue;
                                if (pType == ProgrammablePowerSupplyType.SPR_PPS)
                                {
                                    var maxPower = testerReqMSg.PdoList[0].GetPDOElement(PDOEnum.MaxpowerW).DecValue;
                                    var vMax = testerReqMSg.PdoList[0].GetPDOElement(PDOEnum.VoltageMaxV).DecValue;

                                    // Example: a request with MaxpowerW 100 and VoltageMaxV 20
                                    // gives maxCurrent 5. This value only appears in the
                                    // description; for SPR PPS the verdict rests on the operating
                                    // current alone.
                                    maxCurrent = maxPower / vMax;
                                    expOperatingCurrent = 1;
                                }
                                else
                                {
                                    maxCurrent = testerReqMSg.PdoList[0].GetPDOElement(PDOEnum.MaxOperatingCurrent50mA).DecValue;
                                    expOperatingCurrent = 0;
                                }
                            }


                            // Exact double comparison. A Fixed PDO also passes when the request's
                            // max current equals the PDO's. For example, PDO max 5 and request max
                            // 5 pass even with an operating current of 3.
                            if (sprOperatingCurrentValue.DecValue == expOperatingCurrent || (ampereType == PowerSupplyType.FixedSupply && maxCurrent == sprMaxCurrentValue))
                            {
                                valtReqMsg.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                valtReqMsg.UpdateTestResult(TestResult.Fail);
                            }
                            // The description reports the obtained operating current and the
                            // derived maxCurrent, not the expected value.
                            valtReqMsg.UpdateTestDesc($"Tester sent PDO#{srccIndex} Request message with operating current::{sprOperatingCurrentValue.DecValue}A and Max current:{maxCurrent}A");
                            valtReqMsg.MapPacketDetails(testerReqMSg);
                        }
                        else
                        {
                            valtReqMsg.UpdateTestDesc($"UUT did not send the {MsgType.EPR_Source_Cap.DeclaredName()} message.Please check the trace and confirm the failure");
                            valtReqMsg.UpdateTestResult(TestResult.Fail);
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
        /// Finds the AMS for check 5 and accepts it only if it is named EPR_REQUEST. Element 0 is
        /// the tester's request, element 1 the UUT Accept, and element 2 the PS_RDY. The expected
        /// operating current is 0.9 x the request's Fixed max current, 0.8 x MaxpowerW /
        /// VoltageMaxV for SPR PPS, or MaxOperatingCurrent50mA for other PPS. The request message
        /// is returned once found, even when Accept or PS_RDY fail, so the load check still runs.
        /// </summary>
        private PDMessage ValidateReqMsgwithMaxCurent(TestCaseHelper.PDTestResult valtReqMsg, CurrentIterationDetails objCurrentIterationDetail, PDMessage srcCapPdMsg, int srccIndex, out double maxCurr)
        {
            maxCurr = 0;
            PDMessage uutReqMsg = null;
            try
            {
                if (srcCapPdMsg != null)
                {
                    var ampereType = (PowerSupplyType)srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.AugmentedType).ParamValue;
                    var pdomaxCurr = srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.CurrentA_MaxVoltageV).DecValue;

                    int checkID = 5;
                    int actor, desired;
                    var reqMsg = m_ObjPD2Helper.FindAMSForCheckID(valtReqMsg, checkID, objCurrentIterationDetail, out actor, out desired, AMSName.EPR_ENTER_MODE); // Tester EPR Request msg
                    if (reqMsg != null && reqMsg.m_AMSName == AMSName.EPR_REQUEST)
                    {
                        int msgIndex = reqMsg.ExpAMS.AmsElement.Count > 0 ? reqMsg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex : -1;
                        uutReqMsg = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                        if (uutReqMsg != null && uutReqMsg.msgType == MsgType.Extd_CTRL_MSG)
                        {
                            var reqCurrent = uutReqMsg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent10mA);
                            // maxCurr is still 0 here, so expReqCurr starts at 0. It keeps that
                            // value for supply types outside the two branches below.
                            double expReqCurr = 0.9 * maxCurr;

                            if (ampereType == PowerSupplyType.FixedSupply)
                            {
                                maxCurr = uutReqMsg.PdoList[0].GetPDOElement(PDOEnum.CurrentA_MaxVoltageV).DecValue;
                                // Example: a request max current of 5 gives an expected operating
                                // current of 4.5.
                                expReqCurr =  0.9 * maxCurr;
                            }
                            else if (ampereType == PowerSupplyType.ProgrammablePowerSupply)
                            {
                                var pType = (ProgrammablePowerSupplyType)srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.ProgrammablePowerSupplyType).ParamValue;
                                if (pType == ProgrammablePowerSupplyType.SPR_PPS)
                                {
                                    var maxPower = uutReqMsg.PdoList[0].GetPDOElement(PDOEnum.MaxpowerW).DecValue;
                                    var vMax = uutReqMsg.PdoList[0].GetPDOElement(PDOEnum.VoltageMaxV).DecValue;

                                    // Example: a request with MaxpowerW 100 and VoltageMaxV 25
                                    // gives maxCurr 4, so the expected operating current is 3.2.
                                    maxCurr = maxPower / vMax;
                                    expReqCurr = 0.8 * maxCurr;
                                }
                                else
                                {
                                    maxCurr = uutReqMsg.PdoList[0].GetPDOElement(PDOEnum.MaxOperatingCurrent50mA).DecValue;
                                    expReqCurr = maxCurr;
                                }
                            }

                            // Exact equality on doubles. A Fixed PDO also matches when the
                            // request's max current equals the PDO's max current, whatever the
                            // operating current is.
                            bool reqCurrentMatched = reqCurrent.DecValue == expReqCurr || (ampereType == PowerSupplyType.FixedSupply && maxCurr == pdomaxCurr);
                            if (reqCurrentMatched)
                            {
                                valtReqMsg.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                // A mismatched request is Incomplete rather than Fail, because the
                                // tester produced it. The accept and PS_RDY checks below can
                                // turn it into Fail but not into Pass.
                                valtReqMsg.UpdateTestResult(TestResult.Incomplete);
                            }
                            valtReqMsg.UpdateTestDesc($"Tester sent PDO#{srccIndex}Request message with operating current, expected:{expReqCurr} obtained:{reqCurrent.DecValue}A ");
                            valtReqMsg.MapPacketDetails(uutReqMsg);

                            // Elements 1 and 2 are read without count checks and indexed directly
                            // into msgList. A shorter AMS throws, and the catch keeps whatever
                            // result was written before.
                            int msgIndex2 = reqMsg.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                            var uutMsgAccept = objCurrentIterationDetail.msgList[msgIndex2];
                            if (uutMsgAccept != null && uutMsgAccept.msgType == MsgType.Accept_Msg)
                            {
                                // A present Accept keeps the request verdict, Pass or Incomplete,
                                // and the PS_RDY check below does the same. A missing Accept or
                                // PS_RDY forces Fail.
                                valtReqMsg.UpdateTestResult(reqCurrentMatched ? TestResult.Pass : TestResult.Incomplete);

                                msgIndex2 = reqMsg.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                var uutMsgPSRDY = objCurrentIterationDetail.msgList[msgIndex2];
                                if (uutMsgPSRDY != null && uutMsgPSRDY.msgType == MsgType.PS_RDY)
                                {
                                    valtReqMsg.UpdateTestResult(reqCurrentMatched ? TestResult.Pass : TestResult.Incomplete);
                                    valtReqMsg.UpdateTestDesc($"{OriginType.Src.DeclaredName()} sent {uutMsgPSRDY.msgType.DeclaredName()} message at packet index{uutMsgPSRDY.ActualGlobalIndex}");
                                    valtReqMsg.MapPacketDetails(uutMsgPSRDY);

                                }
                                else
                                {
                                    valtReqMsg.UpdateTestResult(TestResult.Fail);
                                    valtReqMsg.UpdateTestDesc($"{OriginType.Src.DeclaredName()} failed to send PSRDY message at packet index{uutMsgAccept.ActualGlobalIndex}");
                                    valtReqMsg.MapPacketDetails(uutMsgAccept);
                                }
                            }
                            else
                            {
                                valtReqMsg.UpdateTestResult(TestResult.Fail);
                                valtReqMsg.UpdateTestDesc($"{OriginType.Src.DeclaredName()} failed to send accept message at packet index{uutReqMsg.ActualGlobalIndex}");
                                valtReqMsg.MapPacketDetails(uutReqMsg);
                            }
                        }
                    }
                }
                else
                {
                    valtReqMsg.UpdateTestDesc($"UUT did not send the {MsgType.Source_Cap.DeclaredName()} message.Please check the trace and confirm the failure");
                    valtReqMsg.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return uutReqMsg;
        }

        /// <summary>
        /// Derives the load to draw from the request: 0.9 x its current field for Fixed and
        /// unmatched types, 0.8 x its operating current for SPR PPS, or its MaxOperatingCurrent50mA
        /// for other PPS. It then finds the matching SetLoad, checks the averaged current against
        /// limits, and checks averaged VBUS against a window built from the PDO voltage. The VBUS
        /// verdict is written last and decides the final Pass or Fail.
        /// </summary>
        private void ValidateDrawCurrentAndVerifyVBUS(TestCaseHelper.PDTestResult assertion6, PDMessage RequestMsg, CurrentIterationDetails objCurrentIterationDetail, int pdoIndex, PDMessage srcCapPdMsg, out PDMessage eloadMsg)
        {
            eloadMsg = null;
            try
            {
                if (RequestMsg != null)
                {
                    var requestedCurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.CurrentA_MaxVoltageV).DecValue;
                    // Despite its name, maxCurrent holds the PDO's VoltageV field; for SPR PPS it
                    // is replaced by VoltageMaxV. It is the reference for the VBUS window below.
                    var maxCurrent = srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.VoltageV).DecValue;
                    ProgrammablePowerSupplyType pType = ProgrammablePowerSupplyType.Reserved;


                    // This default also covers supply types that match neither branch below.
                    double drawCurrent = 0.9 * requestedCurrent;
                    var ampereType = (PowerSupplyType)srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.AugmentedType).ParamValue;
                    if (ampereType == PowerSupplyType.FixedSupply)
                    {
                        drawCurrent = 0.9 * requestedCurrent;
                    }
                    else if (ampereType == PowerSupplyType.ProgrammablePowerSupply)
                    {
                        pType = (ProgrammablePowerSupplyType)srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.ProgrammablePowerSupplyType).ParamValue;
                        if (pType == ProgrammablePowerSupplyType.SPR_PPS)
                        {
                            maxCurrent = srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.VoltageMaxV).DecValue;
                            requestedCurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent10mA).DecValue;
                            drawCurrent = 0.8 * requestedCurrent;
                        }
                        else
                        {
                            drawCurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.MaxOperatingCurrent50mA).DecValue;
                        }
                    }

                    // Takes the first SetLoad after the request and before the window end whose
                    // configured load is within 0.001 of drawCurrent. For example, with
                    // drawCurrent 4.5, a SetLoad of 4.4995 matches and one of 4.49 does not.
                    eloadMsg = objCurrentIterationDetail.msgList.Find(x => x.msgTypeSec == MsgTypeSec.SetLoad && Math.Abs(x.EloadConfiguredLoad - drawCurrent) < 0.001 && x.ActualGlobalIndex > RequestMsg.ActualGlobalIndex && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                    if (eloadMsg == null)
                    {
                        // Without a matching SetLoad, neither current nor VBUS can be checked, so
                        // the result is Incomplete. The reported PDO number is pdoIndex + 1.
                        assertion6.UpdateTestResult(TestResult.Incomplete);
                        assertion6.MapPacketDetails(RequestMsg);
                        if (pType != ProgrammablePowerSupplyType.Reserved && pType == ProgrammablePowerSupplyType.SPR_PPS)
                        {
                            assertion6.UpdateTestDesc($"PDO#{pdoIndex + 1}:Tester failed to draw load with Operating current as 80% of Maximum current {drawCurrent}A");
                        }
                        else
                        {
                            assertion6.UpdateTestDesc($"PDO#{pdoIndex + 1}:Tester failed to draw load with Operating current as 90% of Maximum current {drawCurrent}A");
                        }
                    }
                    else
                    {
                        // Averages channel 0 over a 0.5 window ending at the SetLoad's stop time,
                        // which is the 500ms named in the failure text. The limits come from
                        // drawCurrent with a 0.1 factor passed to GetLoadCurrentMinMaxLimit.
                        var obtainedCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, eloadMsg.dStopTime, 0.5, true);
                        ModuleHelper.GetLoadCurrentMinMaxLimit(drawCurrent, 0.1, out var loadCurrentMinLimit, out var loadCurrentMaxLimit);
                        if (obtainedCurrent < loadCurrentMinLimit || obtainedCurrent > loadCurrentMaxLimit)
                        {
                            assertion6.UpdateTestResult(TestResult.Fail);
                            assertion6.MapPacketDetails(eloadMsg);
                            if (pType != ProgrammablePowerSupplyType.Reserved && pType == ProgrammablePowerSupplyType.SPR_PPS)
                            {
                                assertion6.UpdateTestDesc($"Drawing request Current(80% of Maximum current = {drawCurrent}) for 500ms is not successfull, observed current {obtainedCurrent.ToString("0.##")}A");
                            }
                            else
                            {
                                assertion6.UpdateTestDesc($"Drawing request Current(90% of Maximum current = {drawCurrent}) for 500ms is not successfull, observed current {obtainedCurrent.ToString("0.##")}A");
                            }
                        }
                        else
                        {
                            // This current verdict is provisional; the VBUS check below overwrites
                            // it in every case.
                            assertion6.UpdateTestResult(TestResult.Pass);
                        }

                        // Averages channel 3 over a 0.005 window ending at the same SetLoad stop
                        // time. The min and max out values are not used.
                        double measuredVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, eloadMsg.dStopTime, 0.005, out double minVBus, out double maxVBus, true);
                        // The window runs from 0.95 to 1.1 times the PDO voltage. Example: 28
                        // gives [26.6, 30.8].
                        double vMaxVoltageMax = maxCurrent * 1.1;
                        double vMaxVoltageMin = maxCurrent * 0.95;

                        // Since this result is written after the current check, a current failure
                        // followed by a VBUS in range ends as Pass.
                        if (measuredVbus >= vMaxVoltageMin && measuredVbus <= vMaxVoltageMax)
                        {
                            assertion6.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            assertion6.UpdateTestResult(TestResult.Fail);
                        }

                        assertion6.UpdateTestDesc($"VBUS measured voltage  is {measuredVbus}V  and expected vSafe range [{vMaxVoltageMin}, {vMaxVoltageMax}] after drawing {drawCurrent}A");
                    }

                }
                else
                {
                    // A null request gives Fail with no description and no mapped packet.
                    assertion6.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
                // Unlike the other helpers, an exception here also marks the assertion Incomplete
                // and records the exception message.
                assertion6.UpdateTestResult(TestResult.Incomplete);
                assertion6.UpdateTestDesc($"Exception during VBUS check: {ex.Message}");
            }
        }
    }
}
