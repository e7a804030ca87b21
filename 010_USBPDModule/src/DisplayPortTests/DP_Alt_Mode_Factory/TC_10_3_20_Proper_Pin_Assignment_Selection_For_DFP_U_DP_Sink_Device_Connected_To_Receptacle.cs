/*
 * Runs a DisplayPort Alternate Mode test for a DFP_U UUT that can act as a DisplayPort sink.
 * PreConfigure turns non-matching VIF fields into an NA result. Validate checks each supported PD
 * mode inside its own window of the port A trace. Inside a mode each step runs only if the
 * previous one passed and hands the AMS it found to the next, from Discover Identity through
 * Discover SVIDs, Discover Modes, Enter Mode and DP Status Update to DP Configure. The twelve
 * per-mode results are attached whether or not their checks ran, and the Discover Modes and DP
 * Configure steps take different arguments from the source-device variant.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;
using SelvaDex;

using static NorveVo.AMS_validation.AMSName;
using static SelvaDex.OriginType;
using static SelvaDex.SOP_TYPE;
using static SelvaDex.VDM_CMD;
using static SelvaDex.VDM_CMD_Type;
using static AppFrameWork.TestResult;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;
using USB_PDModule.DisplayPortTests;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Overrides PreConfigure, Configure and Validate of DPAltModeTestCases, calling the base
    /// version inside each, and adds its own private Enter Mode check with a different timeout
    /// flag.
    /// </summary>
    class TC_10_3_20_Proper_Pin_Assignment_Selection_For_DFP_U_DP_Sink_Device_Connected_To_Receptacle : DPAltModeTestCases
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public TC_10_3_20_Proper_Pin_Assignment_Selection_For_DFP_U_DP_Sink_Device_Connected_To_Receptacle(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
                              base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// In this method will be having all the necessary steps to configure the MUX Settings to start the Test case execution
        /// </summary>
        /// <returns> True if configuration is sucess</returns>
        public override bool PreConfigure()
        {
            // Stays false for an inapplicable UUT or an exception, so false is returned without
            // the base setup having run.
            bool bRetVal = false;

            #region Test case Description
            //This test verifies that a DFP_U properly enters the appropriate DisplayPort configuration mode. 

            #endregion Test case Description

            try
            {

                DP_Alt_Mode_Device_Type enDPAMDeviceType;
                SOP_DP_Capability enSOP_DP_Capability;
                DPAM_Version dpamVer;

                // Only the device type and the DP capability decide applicability here, before
                // base.PreConfigure is reached.
                ObjValHelp.GetApplicableVIFFields(out enDPAMDeviceType, out enSOP_DP_Capability, out dpamVer);

                // Only DFP_U passes; unlike the source-device variant, UFP_U_U is recorded as NA
                // here.
                if ((enDPAMDeviceType == DP_Alt_Mode_Device_Type.DFP_U) )
                {
                    // The UUT must be able to act as a DP sink, so DP_SINK or BOTH pass and
                    // DP_SOURCE alone is NA.
                    if ((enSOP_DP_Capability == SOP_DP_Capability.DP_SINK) || (enSOP_DP_Capability == SOP_DP_Capability.BOTH))
                    {
                        // The only path that can return true; the value is whatever the base setup
                        // reports.
                        bRetVal = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NA);
                        ObjTestResults.UpdateTestDesc(testDesc: $"This test case is not applicable for DP_Capability - {enSOP_DP_Capability.DeclaredName()} ");

                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc(testDesc: $"This test case is not applicable for DP_Alt_Mode_Device_Type - {enDPAMDeviceType.DeclaredName()} ");
                }
            }
            catch (Exception Ex)
            {
                // The exception is logged and not rethrown, so the method returns false.
                LogExceptionIntoDebugLogger(Ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// In this method will be having all the necessary steps for configuration required for the currnet test case script
        /// (To be called in the TestCaseBaseClass and implemented in the child classes )
        /// </summary>
        /// <returns> True if configuration is successful</returns>
        public override bool Configure()
        {
            bool bRetVal = false;

            try
            {
                // Adds nothing beyond the base configuration; an exception is logged and becomes
                // false.
                bRetVal = base.Configure();
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// To be ovveridden in the child classes
        /// This method must be called after a succussful configuration session
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Named after the concrete class; one child result per mode is added to it.
            PDTestResult valResult = new PDTestResult(GetType().Name);

            try
            {
                base.Validate();
                //validate tVBUSON and tFirstSourceCap
                // Discover ID ,Pin assignment and Dp conf Amses for the both the cable to proceed so having the For Loop, here

                Dictionary<int, PDModeDetails> dictModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // iModeCount runs from 0 to Count-1 and serves as the mode index for the window
                // lookups and the Discover Modes and DP Status arguments; an empty dictionary adds
                // no mode results.
                for (int iModeCount = 0; iModeCount < dictModes.Count; iModeCount++)
                {

                    PDTestResult mode_Result = new PDTestResult("PD3 Mode");

                    // The same full port A lists are read on every pass; the per-mode indexes
                    // below narrow them to this mode.
                    List<AtomicMessageSequence> objAMSSeqList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> objMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // All twelve results exist from the start so each is reported even when the
                    // chain stops before its check.
                    PDTestResult VBUS_FSC_Result = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult Disc_ID_Result = new PDTestResult($"{Source_Originated.DeclaredName()} message is received from the {UUT_Port.DeclaredName()} before the {SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult explicit_Result = new PDTestResult("Explicit PD Contract check");
                    PDTestResult Disc_ID_SOP1_Result = new PDTestResult($"{SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} Header and  Passive Cable VDO check");
                    PDTestResult Disc_ID_SOP_Result = new PDTestResult($"{SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult Disc_SVID_SOP1_Result = new PDTestResult($"{SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check");
                    PDTestResult Disc_Mode_SOP1_Result = new PDTestResult($"{SOP1.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult Disc_SVID_SOP_Result = new PDTestResult($"{SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check");
                    PDTestResult Disc_Mode_SOP_Result = new PDTestResult($"{SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult Enter_Mode_SOP = new PDTestResult($"{SOP.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult DP_StatusUpdate_Result = new PDTestResult($"{SOP.DeclaredName()} {DP_StatusUpdate.DeclaredName()} check");
                    PDTestResult Conf_Result = new PDTestResult($"{SOP.DeclaredName()} {DP_Configure.DeclaredName()} check");

                    // Filled with this mode's first and last AMS indexes by GetAMSStSpInd;
                    // iOccurance is 0 for every check below.
                    int iStAmsList = -1;
                    int iSPAmsList = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iModeCount, out iStAmsList, out iSPAmsList, objAMSSeqList, false);

                    int iStMsgList, iSpMsgList;
                    // Same mode window expressed as indexes into the raw message list.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iModeCount, out iStMsgList, out iSpMsgList, objMsgList, false);

                    #region PRE- REQUISITE CHECKS

                    // If the timing check fails, no later check runs for this mode and only the
                    // results are added.
                    bool bIsValid = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(VBUS_FSC_Result, objMsgList, iStMsgList, iSpMsgList);

                    if (bIsValid)
                    {
                        // A non-null AMS from the SOP1 Discover Identity check counts as valid.
                        bIsValid = ObjValHelp.ValidateDFPUUTSop1DiscIdAms(Disc_ID_Result, objMsgList, iStAmsList, iSPAmsList, iOccurance, iStMsgList, iSpMsgList, false) != null;

                        // Shared window object for the later checks; its iStAmsList is moved
                        // before DP Configure.
                        CurrentIterationDetails ObjCurrentMsg = new CurrentIterationDetails(objMsgList, iStMsgList, iSpMsgList, objAMSSeqList, iStAmsList, iSPAmsList);

                        #region UFP_U AMSSeqRes1
                        AtomicMessageSequence DiscUFPCapAms;

                        // Check for AMS is UFP_U capable
                        bIsValid = ObjValHelp.Initial_UUT_PDC_Check(explicit_Result, iOccurance, ObjCurrentMsg.iStAmsList, ObjCurrentMsg.iSPAmsList, out DiscUFPCapAms);

                        #endregion UFP_U AMSSeqRes1


                        #endregion PRE- REQUISITE CHECKS

                        #region Test case steps

                        #region 3.38.3.2.2	Test Sequence Step #2
                        // Make sure that the UUT correctly sends a Discover Identity Command
                        if (bIsValid)
                        {

                            PDMessage DiscIDInititableVDO = null;
                            AtomicMessageSequence AMSseqDiscIdentityInititable = null;

                            // Finds the UUT-initiated SOP Discover Identity AMS, which is returned
                            // through the ref argument and anchors the later steps.
                            bIsValid = ObjValHelp.Validate_Alt_Mode_Sequence(Disc_ID_SOP_Result, objMsgList, iOccurance, ObjCurrentMsg.iStAmsList, ObjCurrentMsg.iSPAmsList, DisplayPort_Discover_Identity, VDM_CMD.Discover_Identity, VDM_Initiator, ref DiscIDInititableVDO, ref AMSseqDiscIdentityInititable);

                            #endregion

                            #region 3.38.3.2.2	Test Sequence Step #3
                            /*Make sure that the UUT correctly sends a Discover SVID Command*/
                            if (bIsValid)
                            {
                                // ObtainedPDMsgIndex of element 0 is the message-list position
                                // matched for this AMS, used to fetch the Discover Identity
                                // message.
                                int iDiscIdenitityIndx = AMSseqDiscIdentityInititable.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage DiscIDMsg = ObjCurrentMsg.msgList[iDiscIdenitityIndx];

                                // The version read here feeds the Discover Modes check as an int
                                // and decides whether Discover Mode applies in DP Configure; a
                                // false ValRetVal ends the chain.
                                SOPP_DPAM_Version enDPAmVer = ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(DiscIDMsg, Disc_ID_SOP_Result, out bool ValRetVal);

                                if (ValRetVal)
                                {

                                    AtomicMessageSequence DiscSVIDSOPSeq;
                                    // DiscSVIDSOPSeq is where the Discover Modes check starts.
                                    bIsValid = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(Disc_SVID_SOP_Result, iOccurance, ObjCurrentMsg, out DiscSVIDSOPSeq);

                                    #endregion

                                    #region 3.38.3.2.16	Test Sequence Step #17
                                    /* Make sure that the UUT correctly sends a Discover Modes Command*/

                                    if (bIsValid)
                                    {
                                        // Per-mode arguments: modes 0 and 3 and any later mode
                                        // keep iIndex 28 with iCount 0, mode 1 keeps 28 with
                                        // iCount 1, and mode 2 uses 20 with iCount 0; there is no
                                        // separate mode 3 value as in the source-device variant.
                                        int iIndex = 28;
                                        int iCount = 0;
                                        if (iModeCount == 1)
                                        {
                                            iCount = 1;
                                        }
                                        else if (iModeCount == 2)
                                        {
                                            iIndex = 20;
                                        }

                                        AtomicMessageSequence DiscoverModeSOP;
                                        // Compared with the source-device variant, this call
                                        // passes 1 instead of 0, 2 instead of 1 and false instead
                                        // of true; DiscoverModeSOP becomes the timing reference
                                        // for Enter Mode.
                                        bIsValid = ObjValHelp.ValidatePinAssignmentDiscModeAMS(Disc_Mode_SOP_Result, iOccurance, ObjCurrentMsg, DiscSVIDSOPSeq, 1, iIndex, USB_PDModule.USBPD_Rev2.PDDIconstants.C_EQUAL_TO_ZERO, (int)enDPAmVer, out DiscoverModeSOP, 2, false);

                                        #endregion

                                        #region 3.38.3.2.17	Test Sequence Step #18
                                        /* Make sure that the UUT correctly sends an Enter Mode Command*/

                                        #region Purpose

                                        //The purpose of this test is to check PD 3.0 UUT support for  Enter Mode Command
                                        #endregion Purpose

                                        #region Procedure
                                        //Verify that the UUT sends an Enter_Mode Command Message to the port partner for that mode
                                        #endregion Procedure

                                        #region Expected result
                                        //UUT sends an Enter_Mode Command Message to the port partner for the mode
                                        #endregion Expected result
                                        if (bIsValid)
                                        {
                                            AtomicMessageSequence objEnterModeAmsSeq_SOP;
                                            // Uses this class's helper, which times Enter Mode
                                            // against the Discover Modes AMS with its flag set to
                                            // false.
                                            bIsValid = ValidateEnterModeAMS(Enter_Mode_SOP, iOccurance, ObjCurrentMsg, DiscoverModeSOP, out objEnterModeAmsSeq_SOP);

                                            #endregion

                                            #region 3.38.3.2.18	Test Sequence Step #19
                                            /* Make sure that the UUT correctly sends a DP_Status_Update Command Message */


                                            #region Purpose
                                            //The purpose of this test is to check PD 3.0 UUT support for DP_Status_Update Message

                                            #endregion Purpose

                                            #region Procedure
                                            //Verify that the UUT sends a DP_Status_Update Message to the *UFP* for that mode.
                                            #endregion Procedure

                                            #region Expected result

                                            //Standard_PD_Test_UUT_Tx_DP_Status_Update_Command 
                                            #endregion Expected result
                                            if (bIsValid)
                                            {
                                                // Expected AMS revision for the DP Status check; the
                                                // source-device variant passes 2.
                                                int DP_StatusUpdateExpAMSRevNo = 1;
                                                AtomicMessageSequence objDP_StatusAmsSeq;
                                                // objDP_StatusAmsSeq found here is passed on to the
                                                // DP Configure check.
                                                bIsValid = ObjValHelp.ValidatePinAssignmentDPStatusAMS(DP_StatusUpdate_Result, iOccurance, ObjCurrentMsg, DP_StatusUpdateExpAMSRevNo, iCount, objEnterModeAmsSeq_SOP, out objDP_StatusAmsSeq);

                                                #endregion 3.38.3.2.18	Test Sequence Step #19

                                                #region 3.38.3.2.19	Test Sequence Step #20
                                                /* Make sure that the UUT correctly sends a DP_Configure Command Message*/
                                                if (bIsValid)
                                                {
                                                    // Set only for DPAM version 2.0; 1.0 and any other
                                                    // version leave it false.
                                                    bool IsDiscoverModeApplicable = false;

                                                    if (enDPAmVer == SOPP_DPAM_Version.DPAM_VER_2_0)
                                                    {
                                                        IsDiscoverModeApplicable = true;
                                                    }

                                                    // Moves the shared window start back to the Discover
                                                    // Identity AMS before the configure check; this
                                                    // changes ObjCurrentMsg for the rest of this pass.
                                                    ObjCurrentMsg.iStAmsList = AMSseqDiscIdentityInititable.AmsIndex;

                                                    // The outcome is recorded only in Conf_Result;
                                                    // bIsValid is not updated from this call.
                                                    ObjValHelp.ValidateDPConfigureAMS(Conf_Result, iOccurance, ObjCurrentMsg, IsDiscoverModeApplicable, objDP_StatusAmsSeq, enDPAmVer);
                                                }
                                                #endregion 3.38.3.2.19	Test Sequence Step #20
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion Test case steps

                    }
                    #region Add results
                    // Runs for every mode, even after a failed prerequisite, passing the same
                    // twelve results in this order.
                    ObjValHelp.AddTestResult(mode_Result, VBUS_FSC_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_ID_Result);
                    ObjValHelp.AddTestResult(mode_Result, explicit_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_ID_SOP1_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_ID_SOP_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_SVID_SOP1_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_Mode_SOP1_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_SVID_SOP_Result);
                    ObjValHelp.AddTestResult(mode_Result, Disc_Mode_SOP_Result);
                    ObjValHelp.AddTestResult(mode_Result, Enter_Mode_SOP);
                    ObjValHelp.AddTestResult(mode_Result, DP_StatusUpdate_Result);
                    ObjValHelp.AddTestResult(mode_Result, Conf_Result);
                    valResult.AddTest(mode_Result);

                    #endregion
                }
            }
            catch (Exception Ex)
            {
                // An exception ends the loop: modes added before it stay in valResult, while the
                // current mode and later ones are not added.
                LogExceptionIntoDebugLogger(Ex);
            }
            return valResult;
        }

        /// <summary>
        /// This is to validate Enter Mode
        /// </summary>
        /// <param name="valEnterModeSOP"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="discModeAmsSeq"></param>
        /// <param name="enterModeAmsSeq"></param>
        /// <returns></returns>
        private bool ValidateEnterModeAMS(PDTestResult valEnterModeSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence discModeAmsSeq, out AtomicMessageSequence enterModeAmsSeq)
        {
            // The return value comes only from the sequence search; the timeout check below writes
            // to valEnterModeSOP without changing it.
            bool bStatus = false;
            // The out parameter must be assigned before any return, including the catch path;
            // callers get null if nothing was found or an exception came first.
            enterModeAmsSeq = null;

            try
            {
                PDMessage ErrorMessage = null;
                // Searches the shared AMS window for the UUT-initiated Enter Mode; ErrorMessage
                // only fills the ref parameter.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, DisplayPort_Enter_Mode, VDM_CMD.Enter_Mode, VDM_Initiator, ref ErrorMessage, ref enterModeAmsSeq);

                if (enterModeAmsSeq != null)
                {
                    // Runs whenever a sequence came back, even if the search returned false; false
                    // is passed here, where the source-device variant passes true.
                    ObjValHelp.Validate_Tester_Timeout(valEnterModeSOP, enterModeAmsSeq, discModeAmsSeq, false);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
    }
}
