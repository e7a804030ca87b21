/*
 * Runs a DisplayPort Alternate Mode test for a UUT acting as a DisplayPort source on a DFP_U or
 * UFP_U_U port. PreConfigure reads the VIF fields and records NA unless the device type and DP
 * capability match. Validate then walks the captured port A trace once per supported PD mode,
 * cutting it to this mode's start and stop indexes in both the message list and the AMS list.
 * Inside a mode the checks form a chain: each step runs only if the previous one left bIsValid
 * true, and each hands the AMS it found to the next as its anchor, from Discover Identity through
 * Discover SVIDs, Discover Modes, Enter Mode and DP Status Update to DP Configure. Each mode's
 * twelve result objects are attached to one mode result whether or not their checks ran.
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
    /// version inside each, and adds a private Enter Mode check that Validate uses.
    /// </summary>
    class TC_10_3_19_Proper_Pin_Assignment_Selection_for_DFP_U_DP_Source_device_Connected_To_Plug : DPAltModeTestCases
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objConfigHelper"></param>
        /// <param name="objValHelper"></param>
        /// <param name="objCommonConfi"></param>
        public TC_10_3_19_Proper_Pin_Assignment_Selection_for_DFP_U_DP_Source_device_Connected_To_Plug(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
                              base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// In this method will be having all the necessary steps to configure the MUX Settings to start the Test case execution
        /// </summary>
        /// <returns> True if configuration is sucess</returns>
        public override bool PreConfigure()
        {
            // Stays false when the UUT is not applicable or an exception is thrown, so false is
            // returned without the base setup having run.
            bool bRetVal = false;

            #region Test case Description
            //This test verifies that a UFP_U or DFP_U properly enters the appropriate DisplayPort configuration mode. 

            #endregion Test case Description

            try
            {

                DP_Alt_Mode_Device_Type enDPAMDeviceType;
                SOP_DP_Capability enSOP_DP_Capability;
                DPAM_Version dpamVer;

                // Only the device type and the DP capability are compared below; they decide
                // applicability before any setup in base.PreConfigure.
                ObjValHelp.GetApplicableVIFFields(out enDPAMDeviceType, out enSOP_DP_Capability, out dpamVer);

                // Only DFP_U and UFP_U_U pass; any other type records NA with its declared name
                // and returns false.
                if ((enDPAMDeviceType == DP_Alt_Mode_Device_Type.DFP_U) || (enDPAMDeviceType == DP_Alt_Mode_Device_Type.UFP_U_U))
                {
                    // The UUT must be able to act as a DP source, so DP_SOURCE or BOTH pass and
                    // any other capability, such as DP_SINK alone, is NA.
                    if ((enSOP_DP_Capability == SOP_DP_Capability.DP_SOURCE) || (enSOP_DP_Capability == SOP_DP_Capability.BOTH))
                    {
                        // This is the only path that can return true; the result is whatever the
                        // base setup reports.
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
                // Exceptions are logged and swallowed rather than rethrown, leaving bRetVal false.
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
                // Adds nothing beyond the base configuration; an exception is logged and turns
                // into false.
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
            // Named after the concrete class so the report carries this test case's name; one
            // child result is added to it for each mode.
            PDTestResult valResult = new PDTestResult(GetType().Name);

            try
            {
                // Base validation runs first, before the per-mode trace checks.
                base.Validate();
                //validate tVBUSON and tFirstSourceCap
                // Discover ID ,Pin assignment and Dp conf Amses for the both the cable to proceed so having the For Loop, here

                Dictionary<int, PDModeDetails> dictModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // iModeCount runs from 0 to Count-1 and is used both as the mode index for the
                // window lookups and to pick the Discover Modes and DP Status arguments; with an
                // empty dictionary no mode results are added.
                for (int iModeCount = 0; iModeCount < dictModes.Count; iModeCount++)
                {

                    PDTestResult mode_Result = new PDTestResult("PD3 Mode");

                    // The same full port A lists are read on each pass; the per-mode windows
                    // computed below select the part that belongs to this mode.
                    List<AtomicMessageSequence> objAMSSeqList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> objMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // All twelve results are created up front so each can be added to the report
                    // even when an earlier failure stops the chain before its check runs.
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

                    // These stay -1 until GetAMSStSpInd fills in this mode's first and last AMS
                    // indexes; iOccurance stays 0 and is passed to every check below.
                    int iStAmsList = -1;
                    int iSPAmsList = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iModeCount, out iStAmsList, out iSPAmsList, objAMSSeqList, false);

                    int iStMsgList, iSpMsgList;
                    // Same mode window as above, but as indexes into the raw message list instead
                    // of the AMS list.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iModeCount, out iStMsgList, out iSpMsgList, objMsgList, false);

                    #region PRE- REQUISITE CHECKS

                    // Timing check over the message window; if it fails, no later check runs for
                    // this mode and only the results are added.
                    bool bIsValid = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(VBUS_FSC_Result, objMsgList, iStMsgList, iSpMsgList);

                    if (bIsValid)
                    {
                        // A non-null AMS from the SOP1 Discover Identity check counts as valid.
                        bIsValid = ObjValHelp.ValidateDFPUUTSop1DiscIdAms(Disc_ID_Result, objMsgList, iStAmsList, iSPAmsList, iOccurance, iStMsgList, iSpMsgList, false) != null;

                        // Bundles the message and AMS windows into one object that the later
                        // checks share; its iStAmsList is moved before the DP Configure step.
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

                            // Looks for the UUT-initiated SOP Discover Identity sequence inside
                            // the AMS window; the matching AMS comes back through the ref argument
                            // and anchors later steps.
                            bIsValid = ObjValHelp.Validate_Alt_Mode_Sequence(Disc_ID_SOP_Result, objMsgList, iOccurance, ObjCurrentMsg.iStAmsList, ObjCurrentMsg.iSPAmsList, DisplayPort_Discover_Identity, VDM_CMD.Discover_Identity, VDM_Initiator, ref DiscIDInititableVDO, ref AMSseqDiscIdentityInititable);

                            #endregion

                            #region 3.38.3.2.2	Test Sequence Step #3
                            /*Make sure that the UUT correctly sends a Discover SVID Command*/
                            if (bIsValid)
                            {
                                // Element 0 of the expected AMS stores the message-list index that
                                // its message was matched to, which is used to fetch the Discover
                                // Identity message itself.
                                int iDiscIdenitityIndx = AMSseqDiscIdentityInititable.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage DiscIDMsg = ObjCurrentMsg.msgList[iDiscIdenitityIndx];

                                // The DPAM version read here is passed to the Discover Modes check
                                // as an int and selects the DP Configure path; a false ValRetVal
                                // stops the chain for this mode.
                                SOPP_DPAM_Version enDPAmVer = ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(DiscIDMsg, Disc_ID_SOP_Result, out bool ValRetVal);

                                if (ValRetVal)
                                {
                                    AtomicMessageSequence DiscSVIDSOPSeq;
                                    // DiscSVIDSOPSeq is the starting point handed to the Discover
                                    // Modes check.
                                    bIsValid = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(Disc_SVID_SOP_Result, iOccurance, ObjCurrentMsg, out DiscSVIDSOPSeq);

                                    #endregion

                                    #region 3.38.3.2.16	Test Sequence Step #17
                                    /* Make sure that the UUT correctly sends a Discover Modes Command*/

                                    if (bIsValid)
                                    {
                                        // Per-mode arguments: mode 0 keeps iIndex 12 and iCount 0,
                                        // mode 1 keeps 12 with iCount 1, mode 2 uses 4 and mode 3
                                        // uses 16 with iCount 0, and any later mode keeps 12 and
                                        // 0. iIndex goes to Discover Modes and iCount to DP Status
                                        // Update.
                                        int iIndex = 12;
                                        int iCount = 0;
                                        if (iModeCount == 1)
                                        {
                                            iCount = 1;
                                        }
                                        else if (iModeCount == 2)
                                        {
                                            iIndex = 4;
                                        }
                                        else if (iModeCount == 3)
                                        {
                                            iIndex = 16;
                                        }

                                        AtomicMessageSequence DiscoverModeSOP;
                                        // Checks the SOP Discover Modes AMS after DiscSVIDSOPSeq,
                                        // using this mode's iIndex and the DPAM version; the
                                        // DiscoverModeSOP found here becomes the timing reference
                                        // for Enter Mode.
                                        bIsValid = ObjValHelp.ValidatePinAssignmentDiscModeAMS(Disc_Mode_SOP_Result, iOccurance, ObjCurrentMsg, DiscSVIDSOPSeq, 0, iIndex, USB_PDModule.USBPD_Rev2.PDDIconstants.C_EQUAL_TO_ZERO, (int)enDPAmVer, out DiscoverModeSOP, 1, true);

                                        #endregion

                                        #region 3.38.3.2.17	Test Sequence Step #18
                                        /* Make sure that the UUT correctly sends an Enter Mode Command*/

                                        #region Purpose

                                        //The purpose of this test is to check PD 3.0 UUT support for  Enter Mode Command
                                        #endregion Purpose

                                        #region Procedure
                                        //Verify that the UUT sends an Enter_Mode Command Message to the Cable Plug for that mode
                                        #endregion Procedure

                                        #region Expected result
                                        //UUT sends an Enter_Mode Command Message to the Cable Plug for that mode
                                        #endregion Expected result
                                        if (bIsValid)
                                        {
                                            AtomicMessageSequence objEnterModeAmsSeq_SOP;
                                            // Uses the local helper so that the Enter Mode AMS is
                                            // also timed against the Discover Modes AMS.
                                            bIsValid = ValidateEnterModeAMS(Enter_Mode_SOP, iOccurance, ObjCurrentMsg, DiscoverModeSOP, out objEnterModeAmsSeq_SOP);

                                            #endregion

                                            #region 3.38.3.2.18	Test Sequence Step #19
                                            /* Make sure that the UUT correctly sends a DP_Status_Update Command */


                                            #region Purpose


                                            //The purpose of this test is to check PD 3.0 UUT support for DP_Status_Update Command

                                            #endregion Purpose

                                            #region Procedure
                                            //Verify that the UUT sends a DP_Status_Update Command Message to the *DFP* for that mode.
                                            #endregion Procedure

                                            #region Expected result
                                            //Standard_PD_Test_UUT_Tx_DP_Status_Update_Command 
                                            #endregion Expected result


                                            if (bIsValid)
                                            {
                                                // Expected AMS revision passed to the DP Status
                                                // check; the sink-device variant of this test passes
                                                // 1 here.
                                                int DP_StatusUpdateExpAMSRevNo = 2;
                                                AtomicMessageSequence objDP_StatusAmsSeq;
                                                // Checks the DP Status Update AMS relative to the
                                                // Enter Mode AMS, using this mode's iCount.
                                                bIsValid = ObjValHelp.ValidatePinAssignmentDPStatusAMS(DP_StatusUpdate_Result, iOccurance, ObjCurrentMsg, DP_StatusUpdateExpAMSRevNo, iCount, objEnterModeAmsSeq_SOP, out objDP_StatusAmsSeq);

                                                #endregion 3.38.3.2.18	Test Sequence Step #19
                                                #region 3.38.3.2.19	Test Sequence Step #20
                                                /* Make sure that the UUT correctly sends a DP_Configure Command Message*/
                                                if (bIsValid)
                                                {
                                                    // Moves the shared window start back to the Discover
                                                    // Identity AMS before the configure checks; this
                                                    // changes ObjCurrentMsg for the rest of this pass.
                                                    ObjCurrentMsg.iStAmsList = AMSseqDiscIdentityInititable.AmsIndex;


                                                    // Version 1.0 validates DP Configure directly,
                                                    // version 2.0 first fetches a Discover Mode response
                                                    // and passes it in, and any other version fails
                                                    // Conf_Result with the version's declared name.
                                                    if (enDPAmVer == SOPP_DPAM_Version.DPAM_VER_1_0)
                                                    {
                                                        bIsValid = ObjValHelp.ValidateDp_Configuration(Conf_Result, iOccurance, ObjCurrentMsg, enDPAmVer);
                                                    }
                                                    else if (enDPAmVer == SOPP_DPAM_Version.DPAM_VER_2_0)
                                                    {
                                                        PDMessage EnterModeRespMsg = null;

                                                        // If this lookup returns false,
                                                        // ValidateDp_Configuration is not called for this
                                                        // mode.
                                                        if (ObjValHelp.GetDiscover_Mode_Response(Conf_Result, iOccurance, ObjCurrentMsg, ref EnterModeRespMsg))
                                                        {
                                                            bIsValid = ObjValHelp.ValidateDp_Configuration(Conf_Result, iOccurance, ObjCurrentMsg, enDPAmVer, EnterModeRespMsg);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Conf_Result.UpdateTestResult(TestResult.Fail);
                                                        Conf_Result.UpdateTestDesc($"Invalid DPAM Version - {enDPAmVer.DeclaredName()} ");
                                                    }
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
                    // Runs for every mode, including those where a prerequisite failed, so each
                    // mode result is given the same twelve results in this order.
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
                // mode being checked and any later ones are not added.
                LogExceptionIntoDebugLogger(Ex);
            }
            return valResult;
        }


        /// <summary>
        /// This is to validate Enter Mode
        /// </summary>
        /// <param name="valEnterModeSOP"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="discModeAmsSeq"></param>
        /// <param name="enterModeAmsSeq"></param>
        /// <returns></returns>
        private bool ValidateEnterModeAMS(PDTestResult valEnterModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail, AtomicMessageSequence discModeAmsSeq, out AtomicMessageSequence enterModeAmsSeq)
        {
            // Returns the outcome of the Enter Mode sequence search; the timeout check that
            // follows records into valEnterModeSOP but does not change the return value.
            bool bStatus = false;
            // The out parameter has to be assigned before any path returns, including the catch
            // path; callers get null when the search sets nothing or an exception occurs first.
            enterModeAmsSeq = null;

            try
            {
                PDMessage ErrorMessage = null;
                // Searches the shared AMS window for the UUT-initiated Enter Mode; ErrorMessage
                // only fills the ref parameter.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, DisplayPort_Enter_Mode, VDM_CMD.Enter_Mode, VDM_Initiator, ref ErrorMessage, ref enterModeAmsSeq);

                // Timing is checked whenever a sequence came back, even if the search reported
                // false; the last argument is true here and false in the sink-device variant.
                if (enterModeAmsSeq != null)
                {
                    ObjValHelp.Validate_Tester_Timeout(valEnterModeSOP, enterModeAmsSeq, discModeAmsSeq, true);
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
