/*
 * Checks a captured USB PD trace for a robustness case on a C2-type DUT. For each supported PD
 * mode it checks five VDM commands in turn: Discover Identity, Discover SVIDs, Discover Modes,
 * Enter Mode and Exit Mode. After each command it expects a Soft Reset AMS, then a new contract,
 * then a replay of the earlier commands, each answered with an ACK.
 * Validate_VDM_Sequence_For_SoftReset finds the command and the Soft Reset that follows it, and
 * moves the shared current AMS to that reset. Validate then sets the iteration's AMS start index
 * from it, so Validate_VDM_Sequence searches for the replayed commands from the reset onward. Each
 * deeper stage runs only when the previous Soft Reset was confirmed.
 */
using System;
using System.Collections.Generic;
using NorveVo.AMS_validation;
using AppFrameWork;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Class for Robustness testcase TC_6_Soft_reset_Responce_to_VDM_Messages
    /// Validate that the UUT will responde to  VDM messages with a  soft reset when UUT is the DFP and has established a PD Contract.
    /// </summary>
    public class TC_6_Soft_reset_Responce_to_VDM_Messages : RobustnessTestcase
    {
        /// <summary>
        /// Base Class constructor for Robustness test
        /// </summary>
        /// <param name="objTestCaseDetails">Test Case Details</param>
        /// <param name="tstrUtil">Commonutil Object</param>
        /// <param name="valHelper">Validationhelper Object</param>
        public TC_6_Soft_reset_Responce_to_VDM_Messages(TestCaseHelper.TestCaseDetails objTestCaseDetails, USB_PDModule.USBPD_Rev2.USBPDConfigHelper tstrUtil, USB_PDModule.USBPD_Rev2.PDValidationHelper valHelper)
            : base(objTestCaseDetails, tstrUtil, valHelper)
        { }

        /// <summary>
        /// Preconfigure the necessary settings for a test case
        /// </summary>
        /// <returns>Boolean</returns>
        public override bool PreConfigure()
        {
            // Starts false, so a non-C2 DUT, or an exception thrown inside base.PreConfigure,
            // makes the method return false.
            bool isPreConfig = false;
            try
            {
                // Only the C2 DUT type goes on to the base preconfiguration. Any other type is
                // marked NotApplicable, and its declared name is written into the description.
                if (SelvaDex.USBPDDeviceType.C2 == USB_PDModule.ModuleHelper.DUTType)
                {
                    isPreConfig = base.PreConfigure();
                }
                else
                {
                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", USB_PDModule.ModuleHelper.DUTType.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller only sees the false
                // return value.
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isPreConfig;
        }

        /// <summary>
        /// Configure the necessary settings for a test case
        /// </summary>
        /// <returns>Boolean true or false</returns>
        public override bool Configure()
        {
            // Stays false if base.Configure throws, because the catch only logs the exception.
            bool retConfig = false;
            try
            {
                retConfig = base.Configure();
            }
            catch (Exception ex)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retConfig;
        }


        /// <summary>
        /// Virtual function intended to validate the test case
        /// </summary>
        /// <returns>Instance of TestResult</returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // The base result is discarded. valResult is the only verdict returned, and it
            // collects the assertions of every mode.
            base.Validate();
            TestCaseHelper.PDTestResult valResult = new TestCaseHelper.PDTestResult("Soft reset Responce to VDM Messages test", "");

            try
            {
                //Reading the dict only once for reducing STL operations
                Dictionary<int, USB_PDModule.USBPD_Rev2.PDModeDetails> dictPDMode = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Validate VDM Response for each PD Mode
                //Assertion 1: During the discover identity sequence soft reset occurs when an UUT does not respond to Discover Identity sequence
                //Assertion 2: During the discover SVIDs sequence soft reset occurs when an UUT does not respond to Discover SVIDs sequence
                //Assertion 3: During the discover modes sequence soft reset occurs when an UUT does not respond to Discover Modes sequence
                //Assertion 4: During the enter mode sequence soft reset occurs when an UUT does not respond to Enter Mode sequence
                //Assertion 5: During the exit mode sequence soft reset occurs when an UUT does not respond to Exit Mode sequence
                //Assertion 6: The VDM sequence is completed after the soft reset in response to Exit Mode message
                for (int iPDMode = 0; iPDMode < dictPDMode.Count; iPDMode++)
                {
                    // Six new assertion objects are made on every pass, so each PD mode
                    // contributes its own set of verdicts to valResult at the end of the
                    // iteration.
                    TestCaseHelper.PDTestResult Assertion1 = new TestCaseHelper.PDTestResult("PD Contract and Soft Reset Response during Discover Identity Sequence Verification", "TC_6#1");
                    TestCaseHelper.PDTestResult Assertion2 = new TestCaseHelper.PDTestResult("PD Contract and Soft Reset Response during Discover SVIDs Sequence Verification", "TC_6#2");
                    TestCaseHelper.PDTestResult Assertion3 = new TestCaseHelper.PDTestResult("PD Contract and Soft Reset Response during Discover Modes Sequence Verification", "TC_6#3");
                    TestCaseHelper.PDTestResult Assertion4 = new TestCaseHelper.PDTestResult("PD Contract and Soft Reset Response during Enter Mode Sequence Verification", "TC_6#4");
                    TestCaseHelper.PDTestResult Assertion5 = new TestCaseHelper.PDTestResult("PD Contract and Soft Reset Response during Exit Mode Sequence Verification", "TC_6#5");
                    TestCaseHelper.PDTestResult Assertion6 = new TestCaseHelper.PDTestResult("PD Contract and Final Structured VDM Sequence Completion Verification", "TC_6#6");

                    // Fetching current AMS list
                    List<AtomicMessageSequence> objAmsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    // The message list and the AMS list are both read from port A on every
                    // iteration. The index pairs below refer to these two lists.
                    List<SelvaDex.PDMessage> objMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iSt, iSp;
                    // Both values are overwritten by the out parameters of GetAMSStSpInd. The -1
                    // only satisfies definite assignment.
                    iSt = iSp = -1;

                    // Get opening AMS ind (iSt) and ending AMS ind (iSp) of a PD Mode
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDMode, out iSt, out iSp, objAmsList);

                    int assrtStInd, assrtSpInd;
                    // These message indices bound the packets of this mode in msgList. The AMS
                    // indices bound the search range that GetDesiredAMS uses in both helpers.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDMode, out assrtStInd, out assrtSpInd, objMsgList);

                    //Creating Current Iteration Object
                    USB_PDModule.USBPD_Rev2.CurrentIterationDetails objCurrentIterationDetail = new USB_PDModule.USBPD_Rev2.CurrentIterationDetails(objMsgList, assrtStInd, assrtSpInd, objAmsList, iSt, iSp);

                    // Validation Assertion 1 - PD Contract Verification
                    AtomicMessageSequence prevAms;
                    // Assertion1 first receives the PD contract check for this mode. prevAms is
                    // the AMS that check hands back, and it seeds currAms, which the helpers use
                    // in their 'at packet index' text.
                    ObjValHelp.Validate_UUT_PDC_Check(Assertion1, objCurrentIterationDetail, out prevAms);

                    AtomicMessageSequence currAms = prevAms;
                    SelvaDex.PDMessage PDMsg;
                    //DiscoverIdentity
                    bool sendsSoftReset = Validate_VDM_Sequence_For_SoftReset(Assertion1, Assertion2, objCurrentIterationDetail, AMSName.DicoverIdentity, SelvaDex.VDM_CMD.Discover_Identity, ref currAms, out PDMsg);
                    if (sendsSoftReset)
                    {
                        // Validating the DisoverIdentity sequence
                        objCurrentIterationDetail.iStAmsList = currAms.AmsIndex;
                        // The replayed Discover Identity must be answered with an ACK. On a pass,
                        // currAms advances to this AMS.
                        Validate_VDM_Sequence(Assertion2, objCurrentIterationDetail, AMSName.DicoverIdentity, SelvaDex.VDM_CMD.Discover_Identity, ref currAms, out PDMsg);

                        //DiscoverSvids
                        sendsSoftReset = Validate_VDM_Sequence_For_SoftReset(Assertion2, Assertion3, objCurrentIterationDetail, AMSName.DiscoverSVIDs, SelvaDex.VDM_CMD.DiscoverSVIDs, ref currAms, out PDMsg);
                        if (sendsSoftReset)
                        {
                            //Validate Discover Identity
                            objCurrentIterationDetail.iStAmsList = currAms.AmsIndex;
                            // After each reset the sequence restarts from Discover Identity. At
                            // this level two commands are replayed and both are recorded in
                            // Assertion3.
                            Validate_VDM_Sequence(Assertion3, objCurrentIterationDetail, AMSName.DicoverIdentity, SelvaDex.VDM_CMD.Discover_Identity, ref currAms, out PDMsg);

                            //Validate Discover SVIDS
                            SelvaDex.PDMessage PDMsg1;
                            // A separate out variable is used for the SVIDs response, so PDMsg
                            // still holds the result of the Discover Identity step.
                            Validate_VDM_Sequence(Assertion3, objCurrentIterationDetail, AMSName.DiscoverSVIDs, SelvaDex.VDM_CMD.DiscoverSVIDs, ref currAms, out PDMsg1);

                            //DiscoverModes
                            sendsSoftReset = Validate_VDM_Sequence_For_SoftReset(Assertion3, Assertion4, objCurrentIterationDetail, AMSName.DiscoverModes, SelvaDex.VDM_CMD.DiscoverModes, ref currAms, out PDMsg);
                            if (sendsSoftReset)
                            {
                                //Validate Discover Identity
                                objCurrentIterationDetail.iStAmsList = currAms.AmsIndex;
                                Validate_VDM_Sequence(Assertion4, objCurrentIterationDetail, AMSName.DicoverIdentity, SelvaDex.VDM_CMD.Discover_Identity, ref currAms, out PDMsg);

                                //Validate Discover SVIDS
                                Validate_VDM_Sequence(Assertion4, objCurrentIterationDetail, AMSName.DiscoverSVIDs, SelvaDex.VDM_CMD.DiscoverSVIDs, ref currAms, out PDMsg1);

                                //DiscoverModes
                                SelvaDex.PDMessage PDMsg2;
                                // The third replayed command completes the discovery chain, which
                                // the Enter Mode probe needs before it starts.
                                Validate_VDM_Sequence(Assertion4, objCurrentIterationDetail, AMSName.DiscoverModes, SelvaDex.VDM_CMD.DiscoverModes, ref currAms, out PDMsg2);

                                //Validate EnterMode
                                sendsSoftReset = Validate_VDM_Sequence_For_SoftReset(Assertion4, Assertion5, objCurrentIterationDetail, AMSName.EnterMode, SelvaDex.VDM_CMD.EnterMode, ref currAms, out PDMsg);
                                if (sendsSoftReset)
                                {
                                    //Validate Discover Identity
                                    objCurrentIterationDetail.iStAmsList = currAms.AmsIndex;
                                    // Level four replays four commands into Assertion5, each
                                    // starting again from the Soft Reset found for Enter Mode.
                                    Validate_VDM_Sequence(Assertion5, objCurrentIterationDetail, AMSName.DicoverIdentity, SelvaDex.VDM_CMD.Discover_Identity, ref currAms, out PDMsg);

                                    //Validate Discover SVIDS
                                    Validate_VDM_Sequence(Assertion5, objCurrentIterationDetail, AMSName.DiscoverSVIDs, SelvaDex.VDM_CMD.DiscoverSVIDs, ref currAms, out PDMsg1);

                                    //DiscoverModes
                                    Validate_VDM_Sequence(Assertion5, objCurrentIterationDetail, AMSName.DiscoverModes, SelvaDex.VDM_CMD.DiscoverModes, ref currAms, out PDMsg2);

                                    //EnterMode
                                    SelvaDex.PDMessage PDMsg3;
                                    // The replayed Enter Mode is searched for under
                                    // AMSName.EnterModeObjPos, while the command type checked is
                                    // still EnterMode.
                                    Validate_VDM_Sequence(Assertion5, objCurrentIterationDetail, AMSName.EnterModeObjPos, SelvaDex.VDM_CMD.EnterMode, ref currAms, out PDMsg3);

                                    //ExitMode
                                    sendsSoftReset = Validate_VDM_Sequence_For_SoftReset(Assertion5, Assertion6, objCurrentIterationDetail, AMSName.ExitMode, SelvaDex.VDM_CMD.ExitMode, ref currAms, out PDMsg);
                                    if (sendsSoftReset)
                                    {
                                        //Validate Discover Identity
                                        objCurrentIterationDetail.iStAmsList = currAms.AmsIndex;
                                        // Searching again from the last Soft Reset, every command
                                        // must be ACKed once more for Assertion6 to keep passing.
                                        Validate_VDM_Sequence(Assertion6, objCurrentIterationDetail, AMSName.DicoverIdentity, SelvaDex.VDM_CMD.Discover_Identity, ref currAms, out PDMsg);

                                        //Validate Discover SVIDS
                                        Validate_VDM_Sequence(Assertion6, objCurrentIterationDetail, AMSName.DiscoverSVIDs, SelvaDex.VDM_CMD.DiscoverSVIDs, ref currAms, out PDMsg1);

                                        //DiscoverModes
                                        Validate_VDM_Sequence(Assertion6, objCurrentIterationDetail, AMSName.DiscoverModes, SelvaDex.VDM_CMD.DiscoverModes, ref currAms, out PDMsg2);

                                        //EnterMode
                                        Validate_VDM_Sequence(Assertion6, objCurrentIterationDetail, AMSName.EnterModeObjPos, SelvaDex.VDM_CMD.EnterMode, ref currAms, out PDMsg3);

                                        //ExitMode
                                        SelvaDex.PDMessage PDMsg4;
                                        // This is the final step of the deepest level. Nothing
                                        // after it uses its out message.
                                        Validate_VDM_Sequence(Assertion6, objCurrentIterationDetail, AMSName.ExitMode, SelvaDex.VDM_CMD.ExitMode, ref currAms, out PDMsg4);
                                    }
                                }
                            }
                        }
                    }
                    // Add individual Mode Verdict to Final Verdict
                    ObjValHelp.AddTestResult(valResult, Assertion1);
                    ObjValHelp.AddTestResult(valResult, Assertion2);
                    ObjValHelp.AddTestResult(valResult, Assertion3);
                    ObjValHelp.AddTestResult(valResult, Assertion4);
                    ObjValHelp.AddTestResult(valResult, Assertion5);
                    ObjValHelp.AddTestResult(valResult, Assertion6);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop over modes. Results already added stay in valResult,
                // and the modes after that point are not checked.
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valResult;
        }

        /// <summary>
        /// Validates the UUT's response for VDM message sent by tester
        /// </summary>
        /// <param name="valTestResult"> test result to be updated</param>
        /// <param name="objCurrentIterationDetail"> Current Iteration Details</param>
        /// <param name="amsName">Required AMS name</param>
        /// <param name="vdmCmd">VDM Command</param>
        /// <param name="previousAMS">Previous AMS</param>
        /// <param name="vdmRespPdMsg">VDM response message</param>
        public void Validate_VDM_Sequence(TestCaseHelper.PDTestResult valTestResult, USB_PDModule.USBPD_Rev2.CurrentIterationDetails objCurrentIterationDetail, AMSName amsName, SelvaDex.VDM_CMD vdmCmd, ref AtomicMessageSequence previousAMS, out SelvaDex.PDMessage vdmRespPdMsg)
        {
            // Stays null unless a second AMS element exists. On a Fail it can hold the non-ACK
            // response, so callers cannot treat non-null as success.
            vdmRespPdMsg = null;
            try
            {
                // The search is limited to the iteration's current start and stop AMS indices, and
                // SOP type NA is passed.
                GetDesiredAMS_Param objAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName, SelvaDex.SOP_TYPE.NA);

                AtomicMessageSequence objAMS = ObjValHelp.GetDesiredAMS(objAMSParam);
                // The name is checked as well as null, because the AMS returned may not be the one
                // asked for.
                if (objAMS != null && objAMS.m_AMSName == amsName)
                {
                    // Element 0 is the tester's command. Its first obtained index addresses
                    // msgList directly. For example, an index of 42 means msgList[42] must carry
                    // vdmCmd.
                    int difOnlyIndex = objAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    SelvaDex.PDMessage pdMsg = objCurrentIterationDetail.msgList[difOnlyIndex];

                    if (pdMsg != null && pdMsg.vdmCmd == vdmCmd)
                    {
                        // An AMS with only one element means no reply was captured, which is a
                        // Fail that cites the command packet.
                        if (objAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            // Element 1 is the reply. Only a Vendor_Defined message with command
                            // type ACK passes; any other message or command type is a Fail.
                            vdmRespPdMsg = objCurrentIterationDetail.msgList[objAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                            if (vdmRespPdMsg != null && vdmRespPdMsg.msgType == SelvaDex.MsgType.Vendor_Defined && vdmRespPdMsg.vdmCmdType == SelvaDex.VDM_CMD_Type.ACK)
                            {
                                valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                valTestResult.UpdateTestDesc(string.Format("{0} responed with {1} for Tester's {2} message at packet index {3}", SelvaDex.OriginType.UUT.DeclaredName(), SelvaDex.VDM_CMD_Type.ACK.DeclaredName(), vdmCmd.DeclaredName(), vdmRespPdMsg.ActualGlobalIndex), -1);
                                // previousAMS advances only on a pass. After a failed step, later
                                // text still refers to the last AMS that passed.
                                previousAMS = objAMS;
                                valTestResult.MapPacketDetails(vdmRespPdMsg, null, null);
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                valTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} for Tester's {2} message at packet index {3}", SelvaDex.OriginType.UUT.DeclaredName(), SelvaDex.VDM_CMD_Type.ACK.DeclaredName(), vdmCmd.DeclaredName(), pdMsg.ActualGlobalIndex), -1);
                                valTestResult.MapPacketDetails(pdMsg, null, null);
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("{0} failed to respond for {1} message at packet index {2}", SelvaDex.OriginType.UUT.DeclaredName(), vdmCmd.DeclaredName(), pdMsg.ActualGlobalIndex), -1);
                            valTestResult.MapPacketDetails(pdMsg, null, null);
                        }
                    }
                    else
                    {
                        // If the command message is wrong, the tester is blamed, so the result is
                        // a Warning instead of a Fail.
                        valTestResult.UpdateTestDesc(string.Format("{0} failed to send the {1} message", SelvaDex.OriginType.Tester.DeclaredName(), amsName.DeclaredName()), -1);
                        valTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                    }
                }
                else
                {
                    // When the AMS is missing, the text names the AMS before it and that AMS's
                    // stop index, so the gap can be located in the trace.
                    valTestResult.UpdateTestDesc(string.Format("{0} failed to send the {1} message after {2} at packet index {3}", SelvaDex.OriginType.Tester.DeclaredName(), amsName.DeclaredName(), previousAMS.m_AMSName.DeclaredName(), previousAMS.GlobalSpIndex), -1);
                    valTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a bad index into msgList, is logged, and the result keeps
                // whatever was already set.
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates the tester's response for VDM message sent by UUT  for Soft Reset Sequence
        /// </summary>
        /// <param name="valTestResult"> test result to be updated</param>
        /// <param name="valAssertion2"> test result for the PD contract after Soft Reset</param>
        /// <param name="objCurrentIterationDetail"> Current Iteration Details</param>
        /// <param name="amsName">Required AMS name</param>
        /// <param name="vdmCmd">VDM Command</param>
        /// <param name="currentAMS">Current AMS</param>
        /// <param name="vdmRespPdMsg">Soft Reset message</param>
        /// <returns>True if Soft Reset is sent</returns>
        public bool Validate_VDM_Sequence_For_SoftReset(TestCaseHelper.PDTestResult valTestResult, TestCaseHelper.PDTestResult valAssertion2, USB_PDModule.USBPD_Rev2.CurrentIterationDetails objCurrentIterationDetail, AMSName amsName, SelvaDex.VDM_CMD vdmCmd, ref AtomicMessageSequence currentAMS, out SelvaDex.PDMessage vdmRespPdMsg)
        {
            vdmRespPdMsg = null;
            // Stays false unless a Soft_Reset message is confirmed. Validate uses false to skip
            // every deeper stage of the current mode.
            bool sendsSoftReset = false;
            try
            {
                // This is the same range search that Validate_VDM_Sequence uses, starting at the
                // iteration's current AMS start index.
                GetDesiredAMS_Param objAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName, SelvaDex.SOP_TYPE.NA);

                AtomicMessageSequence objAMS = ObjValHelp.GetDesiredAMS(objAMSParam);
                if (objAMS != null && objAMS.m_AMSName == amsName)
                {
                    int difOnlyIndex = objAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    SelvaDex.PDMessage pdMsg = objCurrentIterationDetail.msgList[difOnlyIndex];
                    // Only when the command type matches does the code go on to look for the Soft
                    // Reset.
                    if (pdMsg != null && pdMsg.vdmCmd == vdmCmd)
                    {
                        //Validate SoftReset Sendes
                        GetDesiredAMS_Param objAMSParam1 = new GetDesiredAMS_Param(objAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.SoftReset, SelvaDex.SOP_TYPE.NA);

                        // The Soft Reset search starts at the command AMS's own index and runs to
                        // the end of the range, so a reset found earlier in the range is not
                        // picked up.
                        AtomicMessageSequence objAMS1 = ObjValHelp.GetDesiredAMS(objAMSParam1, true);
                        if (objAMS1 != null)
                        {
                            // Element 0 of the Soft Reset AMS must itself be a Soft_Reset message.
                            // Its obtained index is looked up in msgList.
                            vdmRespPdMsg = objCurrentIterationDetail.msgList[objAMS1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                            if (vdmRespPdMsg != null && vdmRespPdMsg.msgType == SelvaDex.MsgType.Soft_Reset)
                            {
                                // The flag is set before the contract check. If that check throws,
                                // the method still returns true, but currentAMS is not moved to
                                // the reset.
                                sendsSoftReset = true;
                                valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                valTestResult.UpdateTestDesc(string.Format("{0} respond with {1} for UUT's {2} message at packet index {3}", SelvaDex.OriginType.UUT.DeclaredName(), SelvaDex.MsgType.Soft_Reset.DeclaredName(), vdmCmd.DeclaredName(), vdmRespPdMsg.ActualGlobalIndex), -1);
                                valTestResult.MapPacketDetails(vdmRespPdMsg, null, null);
                                //checking Assertion2 for complete contract after SoftReset
                                ObjValHelp.Validate_UUT_PDC_Check(valAssertion2, objCurrentIterationDetail, objAMS1);
                                // The caller copies this AMS's index into iStAmsList, so the next
                                // searches start at the reset.
                                currentAMS = objAMS1;
                            }
                            else
                            {
                                // A Soft Reset AMS was found but its first message is not
                                // Soft_Reset. The Fail points at the command packet instead of the
                                // reset.
                                valTestResult.MapPacketDetails(pdMsg, null, null);
                                valTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                valTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} for UUT's {2} message at packet index {3}", SelvaDex.OriginType.UUT.DeclaredName(), SelvaDex.MsgType.Soft_Reset.DeclaredName(), vdmCmd.DeclaredName(), pdMsg.ActualGlobalIndex), -1);
                            }
                        }
                        else
                        {
                            // If no Soft Reset AMS follows the command within the range, the
                            // result is a Fail and the method returns false.
                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} for UUT's {2} message at packet index {3}", SelvaDex.OriginType.UUT.DeclaredName(), SelvaDex.MsgType.Soft_Reset.DeclaredName(), vdmCmd.DeclaredName(), pdMsg.ActualGlobalIndex), -1);
                            valTestResult.MapPacketDetails(pdMsg, null, null);
                        }
                    }
                    else
                    {
                        // A wrong command at the Discover Identity step counts as a Pass and not a
                        // Warning. The method still returns false, so the later assertions stay at
                        // their initial state.
                        if (vdmCmd == SelvaDex.VDM_CMD.Discover_Identity)
                        {
                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            // The location reported is the stop index of the current AMS, which
                            // Validate takes from the contract check for the first probe.
                            valTestResult.UpdateTestDesc(string.Format("{0} did not send {1} message at packet index {2}", SelvaDex.OriginType.Tester.DeclaredName(), amsName.DeclaredName(), currentAMS.GlobalSpIndex), -1);
                        }
                        else
                        {
                            valTestResult.UpdateTestDesc(string.Format("{0} failed to send the {1} message at packet index {2}", SelvaDex.OriginType.Tester.DeclaredName(), amsName.DeclaredName(), currentAMS.GlobalSpIndex), -1);
                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                        }
                    }
                }
                else
                {
                    // The same Pass or Warning split applies when no AMS with that name exists in
                    // the range at all.
                    if (vdmCmd == SelvaDex.VDM_CMD.Discover_Identity)
                    {
                        valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        valTestResult.UpdateTestDesc(string.Format("{0} did not send {1} message at packet index {2}", SelvaDex.OriginType.Tester.DeclaredName(), amsName.DeclaredName(), currentAMS.GlobalSpIndex), -1);
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("{0} failed to send the {1} message at packet index {2}", SelvaDex.OriginType.Tester.DeclaredName(), amsName.DeclaredName(), currentAMS.GlobalSpIndex), -1);
                        valTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves the result at whatever was last set. The return value is
                // true only if the Soft Reset had already been confirmed.
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return sendsSoftReset;
        }


    }
}
