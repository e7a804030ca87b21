/*
 * Validates a UFP unit under test that reports low power in DisplayPort Alt Mode and then exits
 * the mode, and measures the VBUS and VCONN power it draws on port A of the tester. The entry
 * method runs the 10.1.2 bring-up and notes the tester's power after the contract. It then walks
 * the captured atomic message sequences (AMS) in order: the DP Status exchange that signals low
 * power, then the Exit Mode ACK, then a power check over the time span between those two messages.
 * Search windows are handed between steps through the shared CurrentIterationDetails fields
 * iStAmsList and iSPAmsList, which the helpers overwrite as they go, so the order of calls
 * matters. Every method logs and swallows its exceptions and returns whatever value it holds at
 * that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule.DisplayPortTests;
using System.Text;

using AppFrameWork;
using TestCaseHelper;
using System.Reflection;

using NorveVo;
using SelvaDex;
using static TestCaseHelper.PDTestResult;
using AtomicMessageSequence = NorveVo.AMS_validation.AtomicMessageSequence;
using AMSName = NorveVo.AMS_validation.AMSName;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region USBPD_Rev2_1.BringUp_10_1_2_UFP_SOP

        /// <summary>
        /// Returns true only when the bring-up, the low-power DP Status exchange, the Exit Mode ACK
        /// and the power check all pass, because each stage runs only after the one before it has
        /// passed. isVPD selects a VCONN-only power check against the VPD limit instead of the
        /// combined VBUS and VCONN check. All sub-results are attached to valTestResult at the end,
        /// whatever the outcome.
        /// </summary>
        public bool EntryIntoLowPowerStatewithVBUSVCONNPoweredDPSinkExitingDPAltMode(PDTestResult valTestResult, int iOccurance,
            CurrentIterationDetails objCurrentIterationDetail, bool isVPD)
        {
            bool isValpassed = false;
            try
            {


                // These results are added to valTestResult in a fixed order after the checks, so a
                // step that never ran still shows up as it was created here.
                PDTestResult valBring_up_10_1_2 = new PDTestResult("Bring-up Procedure 10.1.2 for UFP UUT");
                PDTestResult valTestPowerNegotiation = new PDTestResult(SelvaDex.OriginType.Tester.DeclaredName() + " and " +
                    SelvaDex.OriginType.Uut.DeclaredName() + " power contract check");

                PDTestResult valPSSwithLowPwr = new PDTestResult(SelvaDex.SOP_TYPE.SOP.DeclaredName() + " " +
                    SelvaDex.VDM_CMD.DP_CMD_STATUS_UPDATE.DeclaredName() + " with low power");

                PDTestResult valPSSwithLowPwrAccept = new PDTestResult(SelvaDex.SOP_TYPE.SOP.DeclaredName() + " " +
                    SelvaDex.VDM_CMD.CMD_EXIT_MODE.DeclaredName() + " check");

                // This starts with an empty name and is replaced by a named result only when the
                // power step actually runs.
                PDTestResult valPSSwithLowPwrPSRdy = new PDTestResult("");
                PDTestResult valPSSwithLowPwrResponse = new PDTestResult(SelvaDex.SOP_TYPE.SOP.DeclaredName() + " " +
                    SelvaDex.VDM_CMD.DP_CMD_CONFIG.DeclaredName() + " check");

                NorveVo.AMS_validation.AtomicMessageSequence amsSPWithHighPwr = new NorveVo.AMS_validation.AtomicMessageSequence();
                // These flags select which VDM exchanges the bring-up validates: Discover
                // Identity, Discover SVIDs, Discover Modes, DP Enter Mode, DP Status and DP
                // Config.
                VDMFieldsDataModel vdmFieldsDataModel = new VDMFieldsDataModel() { isDiscID = true, isDiscSVID = true, isDiscMode = true, isDPEnterMode = true, isDPStatus = true, isDPConfig = true };

                // The out argument replaces the instance created above with the power negotiation
                // AMS found during bring-up, which the next step reads to measure tester power.
                // The AMS returned at the UFP is not used.
                isValpassed = BringUp_10_1_2_UFP_SOP(valBring_up_10_1_2, vdmFieldsDataModel, objCurrentIterationDetail, iOccurance, out var stAmsAtUFP, out amsSPWithHighPwr, false);

                StringBuilder stblpowerNegotiationString = new StringBuilder();
                // This value is passed as the averaging window length that follows the PS_RDY
                // message in GetTesterPowerContractWithUUT.
                double maximumCurrentDeviation = 15.0 / PDSpecLimits.Thousand;

                // Only the appended text is used here and the returned power is ignored. The
                // result is recorded as Info even when the bring-up failed.
                GetTesterPowerContractWithUUT(stblpowerNegotiationString, amsSPWithHighPwr, objCurrentIterationDetail,
                    maximumCurrentDeviation);
                valTestPowerNegotiation.UpdateTestResult(TestResult.Info);
                valTestPowerNegotiation.UpdateTestDesc(stblpowerNegotiationString.ToString());

                if (isValpassed)
                {
                    // The check ID tells FindAMSForCheckID which UUT-initiated DP Status AMS to
                    // look for.
                    int checkID = 2;
                    // These are the expected fields of a sink that reports low power.
                    // ValidateDPStatusInitiatorResponderACK checks the request with Enabled = 0,
                    // then sets Enabled to 1 on this same object before it checks the ACK.
                    vdmFieldsDataModel = new VDMFieldsDataModel()
                    {
                        DPSrc_Snk_Connected = new List<int> { 1 },    //Atleast 1 Port is connected
                        PowerLow = 1,                                 //Indicates DisplayPort Sink is in Low power state
                        Enabled = 0,                                  //Indicates DisplayPort Sink is not enabled,DisplayPort Source/Sink should not send PDVDMs/User data.
                        MultifunctionPreferred = 0,                   //Multifunction is not preferred, The device is asserting its alternate mode support for DisplayPort only.
                        DPConfigRequest = 0,                          //This indicates DPSink is not Requesting for DisplayPort configuration
                        Exit_DPAltMode_Request = 0,                   //DisplayPort Sink is not requesting to exit DP Alt.Mode
                        HPD_State = 1,                                //Indicates DP HPD State for Sink
                        IRQ_HPD = 0,                                  //Indicates Sink is not Requesting HPD further communication
                        NO_DPAM_SUSPEND = 0,                          //DisplayPort Sink support for DisplayPort Mode is not disabled
                        isDPStatus = true

                    };


                    // dpSnkStatusMsg receives the DP Status request message, and its start time
                    // later marks the beginning of the power measurement window.
                    isValpassed = ValidateDPStatusInitiatorResponderACK(checkID, vdmFieldsDataModel, valPSSwithLowPwr, objCurrentIterationDetail.msgList,
                        objCurrentIterationDetail.amsList, iOccurance, objCurrentIterationDetail, SOP_TYPE.SOP, out var dpSnkStatusMsg);


                    if (isValpassed)
                    {
                        // The second lookup uses check ID 3 with the same AMS name, so it finds
                        // the status exchange that precedes the Exit Mode request.
                        checkID = 3;
                        int iEndingIndex = 0, iStartIndex = 0;
                        PDMessage rcvdPSSwithLowPwrMsg = null;
                        AtomicMessageSequence objAms = null;
                        //Validate Responder signals "PowerLow" with VDM command Exit DP Alt.Mode to Initiator and ACK is Recived by Inittor
                        var checkIDforEntryIntoASStatewithExitingDPAMSecComm = FindAMSForCheckID(valTestResult, checkID, objCurrentIterationDetail, out iEndingIndex, out iStartIndex,
                            AMSName.DISPLAY_PORT_UUT_STATUS_INITIATOR);

                        // If no status AMS is found for this check, the exit-mode and power steps
                        // are skipped and the method returns false.
                        isValpassed = checkIDforEntryIntoASStatewithExitingDPAMSecComm != null;
                        if (checkIDforEntryIntoASStatewithExitingDPAMSecComm != null)
                        {
                            int lastIndex = 0;

                            // Validate_Alt_Mode_Sequence reads this start index, so it must be set
                            // before that call.
                            objCurrentIterationDetail.iStAmsList = checkIDforEntryIntoASStatewithExitingDPAMSecComm.AmsIndex;

                            // Get the Last AMS performed to know the end of the VDM Exit from previous frame
                            AtomicMessageSequence lstAmsobjAms = LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, (iStartIndex - 1), false);
                            // When no AMS covers the message just before the found AMS, the
                            // iteration's stop index iSPAmsList is used as the second window bound
                            // instead.
                            if (lstAmsobjAms != null)
                            {
                                lastIndex = lstAmsobjAms.AmsIndex;
                            }
                            else
                            {
                                lastIndex = objCurrentIterationDetail.iSPAmsList;
                            }

                            // This expects an Exit Mode ACK on SOP inside the window. The matched
                            // message is returned in rcvdPSSwithLowPwrMsg, and its stop time
                            // closes the power measurement window.
                            isValpassed = Validate_Alt_Mode_Sequence(valPSSwithLowPwrAccept, objCurrentIterationDetail.msgList,
                                iOccurance, objCurrentIterationDetail.iStAmsList, lastIndex,
                                AMSName.DISPLAY_PORT_UUT_EXIT_SEC_MODE_INITIATOR,
                                VDM_CMD.CMD_EXIT_MODE, VDM_CMD_Type.SVDM_CMD_ACK, ref rcvdPSSwithLowPwrMsg, ref objAms, true, SOP_TYPE.SOP);

                            if (isValpassed)
                            {
                                // When isVPD is true, only VCONN is measured, against the VPD
                                // limit. Otherwise VBUS and VCONN are both measured, against the
                                // VBUS-powered limits.
                                if (isVPD)
                                {
                                    valPSSwithLowPwrPSRdy = new PDTestResult("Check VCONN_power_device VCONN power");
                                    isValpassed = ValidateDPVCONNPower(valPSSwithLowPwrPSRdy, dpSnkStatusMsg, rcvdPSSwithLowPwrMsg);
                                }
                                else
                                {
                                    valPSSwithLowPwrPSRdy = new PDTestResult("Check VBUS_power_device VBUS and VCONN power");
                                    isValpassed = ValidateDPVBUSVCONNPower(valPSSwithLowPwrPSRdy, dpSnkStatusMsg, rcvdPSSwithLowPwrMsg);
                                }
                            }
                        }
                    }
                }
                // The results are appended in this fixed order. This block is skipped only if an
                // exception is thrown earlier.
                AddTestResult(valTestResult, valBring_up_10_1_2);
                AddTestResult(valTestResult, valTestPowerNegotiation);
                AddTestResult(valTestResult, valPSSwithLowPwr);
                AddTestResult(valTestResult, valPSSwithLowPwrAccept);
                AddTestResult(valTestResult, valPSSwithLowPwrPSRdy);
                AddTestResult(valTestResult, valPSSwithLowPwrResponse);


            }
            catch (Exception Ex)
            {
                // After an exception, the method returns isValpassed as it stood when the
                // exception was thrown.
                LogExceptionIntoDebugLogger(Ex);
            }

            return isValpassed;
        }

        /// <summary>
        /// Finds the UUT-initiated DP Status AMS for checkID, validates the status ACK sequence and
        /// its request and ACK fields, and then validates a DP Config ACK in the same AMS window.
        /// Only the sequence checks decide the return value, because the field checks only write
        /// sub-results. On success the list holds the status request followed by the config
        /// message, and iStAmsList is advanced to the config AMS.
        /// </summary>
        private bool ValidateDPStatusDPConfigInitiatorResponderACK(int checkID, VDMFieldsDataModel vdmFieldsData, PDTestResult dpStatusVDOTestResult, PDTestResult discConfigResp, int iOccurance, CurrentIterationDetails objCurentIterationDetail,
         SOP_TYPE sopType, out List<PDMessage> listOfVDMMessage)
        {
            bool isValpassed = false;
            // The list is never null and stays empty unless the config step passes.
            listOfVDMMessage = new List<PDMessage>();

            try
            {
                int iEndingIndex = 0, iStartIndex = 0;
                PDTestResult valCheckIDTestResult = new PDTestResult(TestValidationPriority.NotOverriden);

                PDTestResult valDPStatusRequestAckParamTest = new PDTestResult(SelvaDex.SOP_TYPE.SOP.DeclaredName() + " " +
                        SelvaDex.VDM_CMD.DP_CMD_STATUS_UPDATE.DeclaredName() +
                        " " + SelvaDex.VDM_CMD_Type.SVDM_CMD_REQ.DeclaredName() + " parameters check");

                PDTestResult valDPStatusResponderAckParamTest = new PDTestResult(SelvaDex.SOP_TYPE.SOP.DeclaredName() + " " +
                        SelvaDex.VDM_CMD.DP_CMD_STATUS_UPDATE.DeclaredName() +
                        " " + SelvaDex.VDM_CMD_Type.SVDM_CMD_ACK.DeclaredName() + " parameters check");

                AtomicMessageSequence valDPStatusAMS = FindAMSForCheckID(valCheckIDTestResult, checkID, objCurentIterationDetail,
                        out iEndingIndex, out iStartIndex, AMSName.DISPLAY_PORT_UUT_STATUS_INITIATOR);


                if (valDPStatusAMS != null)
                {
                    // This records the found AMS as the window start for both
                    // Validate_Alt_Mode_Sequence calls below.
                    objCurentIterationDetail.iStAmsList = valDPStatusAMS.AmsIndex;
                    int LstAmsIndex = 0;

                    // The second window bound is the AMS that GetNextAMS returns from the found
                    // start index. If that is null, the iteration's stop index is used.
                    AtomicMessageSequence objAms = LibExtension.GetNextAMS(objCurentIterationDetail.amsList, iStartIndex, 0);
                    if (objAms != null)
                    {
                        LstAmsIndex = objAms.AmsIndex;
                    }
                    else
                    {
                        LstAmsIndex = objCurentIterationDetail.iSPAmsList;
                    }


                    PDMessage msgDPStatus_UFP = null;
                    AtomicMessageSequence DPStatusWithAckResp = null;

                    PDMessage msgDPStatus_UFP1 = null;

                    // The ACK message is returned in msgDPStatus_UFP and the matched AMS in
                    // DPStatusWithAckResp. DPStatusWithAckResp is tested on its own rather than
                    // through isValpassed, so the request fields are checked whenever an AMS comes
                    // back.
                    isValpassed = Validate_Alt_Mode_Sequence(dpStatusVDOTestResult, objCurentIterationDetail.msgList,
                        iOccurance, objCurentIterationDetail.iStAmsList, LstAmsIndex, AMSName.DISPLAY_PORT_UFP_INITIATOR_STATUS,
                     VDM_CMD.DP_CMD_STATUS_UPDATE, VDM_CMD_Type.SVDM_CMD_ACK, ref msgDPStatus_UFP, ref DPStatusWithAckResp, true, sopType);


                    if (DPStatusWithAckResp != null)
                    {
                        // The first expected element of the matched AMS is the initiator's
                        // request, and ObtainedPDMsgIndex gives its position in msgList.
                        int DPStatusMsgIndex = DPStatusWithAckResp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        msgDPStatus_UFP1 = objCurentIterationDetail.msgList[DPStatusMsgIndex];

                        // The request fields are checked only when that message is a DP Status
                        // command. For any other command the request check is skipped and its
                        // sub-result is left as created.
                        if (msgDPStatus_UFP1.vdmCmd == VDM_CMD.DP_CMD_STATUS_UPDATE)
                        {
                            Validate_DpStatus_Fields(valDPStatusRequestAckParamTest, vdmFieldsData, msgDPStatus_UFP1, true);
                        }
                        else
                        {
                            //we received nak  in previos AMS 
                        }
                    }

                    //Validate ACK response for DP Status  
                    if (isValpassed)
                    {
                        // The last argument is true for the request check above and false here,
                        // where the responder's ACK is checked against the same expected fields.
                        Validate_DpStatus_Fields(valDPStatusResponderAckParamTest, vdmFieldsData, msgDPStatus_UFP, false);

                        PDMessage dpConfigMsg = null;
                        AtomicMessageSequence amsDPConfig = null;

                        // The DP Config ACK is searched for between the same two AMS indices as
                        // the status exchange.
                        isValpassed = Validate_Alt_Mode_Sequence(discConfigResp, objCurentIterationDetail.msgList, iOccurance,
                             objCurentIterationDetail.iStAmsList, LstAmsIndex, AMSName.DISPLAY_PORT_UFP_INITIATOR_CONFIG, VDM_CMD.DP_CMD_CONFIG,
                             VDM_CMD_Type.SVDM_CMD_ACK, ref dpConfigMsg, ref amsDPConfig, true, sopType);

                        if (isValpassed)
                        {
                            // Callers depend on this order: index 0 is the status request and
                            // index 1 is the config message.
                            listOfVDMMessage.Add(msgDPStatus_UFP1);
                            listOfVDMMessage.Add(dpConfigMsg);
                            // Later searches that read iStAmsList start from the config AMS.
                            objCurentIterationDetail.iStAmsList = amsDPConfig.AmsIndex;
                        }
                    }
                    else
                    {
                        //configuration message couldn't get detcted 
                    }
                }

                // Both field sub-results are nested under dpStatusVDOTestResult even if their
                // checks never ran.
                AddTestResult(dpStatusVDOTestResult, valDPStatusRequestAckParamTest);
                AddTestResult(dpStatusVDOTestResult, valDPStatusResponderAckParamTest);
            }
            catch (Exception Ex)
            {

                LogExceptionIntoDebugLogger(Ex);
            }

            return isValpassed;

        }


        /// <summary>
        /// Does the DP Status part of the method above without the config step. It uses the message
        /// and AMS lists passed in, and it takes the second window bound from the AMS that holds
        /// the message just before the found AMS start. It returns whether the status ACK sequence
        /// passed and outputs the initiator's request message.
        /// </summary>
        private bool ValidateDPStatusInitiatorResponderACK(int checkID, VDMFieldsDataModel vdmFieldsData, PDTestResult dpStatusVDOTestResult,
                List<PDMessage> totalMsgList, List<AtomicMessageSequence> amsList, int iOccurance, CurrentIterationDetails objCurentIterationDetail,
                SOP_TYPE sopType, out PDMessage dpStatusMsg)
        {
            bool isValpassed = false;
            // This is set as soon as a matched AMS is returned, even when that message turns out
            // not to be a DP Status command.
            dpStatusMsg = null;

            try
            {
                int iEndingIndex = 0, iStartIndex = 0;
                PDTestResult valCheckIDTestResult = new PDTestResult(TestValidationPriority.NotOverriden);

                PDTestResult valDPStatusRequestAckParamTest = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " +
                        VDM_CMD.DP_CMD_STATUS_UPDATE.DeclaredName() +
                        " " + VDM_CMD_Type.SVDM_CMD_REQ.DeclaredName() + " parameters check");

                PDTestResult valDPStatusResponderAckParamTest = new PDTestResult(SOP_TYPE.SOP.DeclaredName() + " " +
                        VDM_CMD.DP_CMD_STATUS_UPDATE.DeclaredName() +
                        " " + VDM_CMD_Type.SVDM_CMD_ACK.DeclaredName() + " parameters check");

                AtomicMessageSequence valDPStatusAMS = FindAMSForCheckID(valCheckIDTestResult, checkID, objCurentIterationDetail,
                        out iEndingIndex, out iStartIndex, AMSName.DISPLAY_PORT_UUT_STATUS_INITIATOR);

                if (valDPStatusAMS != null)
                {
                    // The found status AMS becomes the shared window start that
                    // Validate_Alt_Mode_Sequence reads below.
                    objCurentIterationDetail.iStAmsList = valDPStatusAMS.AmsIndex;
                    int LstAmsIndex = 0;

                    AtomicMessageSequence objAms = LibExtension.GetAMSForMsg(amsList, (iStartIndex - 1), false);

                    if (objAms != null)
                    {
                        LstAmsIndex = objAms.AmsIndex;
                    }
                    else
                    {
                        // The iteration's stop index serves as the fallback bound when no AMS
                        // holds the earlier message.
                        LstAmsIndex = objCurentIterationDetail.iSPAmsList;
                    }


                    PDMessage msgDPStatus_UFP = null;
                    AtomicMessageSequence DPStatusWithAckResp = null;

                    isValpassed = Validate_Alt_Mode_Sequence(dpStatusVDOTestResult, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList,
                        LstAmsIndex, AMSName.DISPLAY_PORT_UFP_INITIATOR_STATUS, VDM_CMD.DP_CMD_STATUS_UPDATE, VDM_CMD_Type.SVDM_CMD_ACK, ref msgDPStatus_UFP,
                        ref DPStatusWithAckResp, true, sopType);

                    if (DPStatusWithAckResp != null)
                    {
                        int DPStatusMsgIndex = DPStatusWithAckResp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // totalMsgList must be the list the AMS indices refer to, because the
                        // element's obtained index is used directly as a position in it.
                        dpStatusMsg = totalMsgList[DPStatusMsgIndex];

                        if (dpStatusMsg.vdmCmd == VDM_CMD.DP_CMD_STATUS_UPDATE)
                        {
                            Validate_DpStatus_Fields(valDPStatusRequestAckParamTest, vdmFieldsData, dpStatusMsg, true);
                        }
                        else
                        {
                            //we received nak  in previos AMS 
                        }
                    }

                    //Validate ACK response for DP Status  
                    if (isValpassed)
                    {
                        // The responder's ACK is expected to report Enabled = 1. Because
                        // vdmFieldsData belongs to the caller, this change stays in the caller's
                        // object after the method returns.
                        vdmFieldsData.Enabled = 1;
                        Validate_DpStatus_Fields(valDPStatusResponderAckParamTest, vdmFieldsData, msgDPStatus_UFP, false);
                    }
                    else
                    {
                        //configuration message couldn't get detcted 
                    }
                }

                AddTestResult(dpStatusVDOTestResult, valDPStatusRequestAckParamTest);
                AddTestResult(dpStatusVDOTestResult, valDPStatusResponderAckParamTest);
            }
            catch (Exception Ex)
            {

                LogExceptionIntoDebugLogger(Ex);
            }

            return isValpassed;

        }


        /// <summary>
        /// Averages VBUS and VCONN voltage and current from the start of stPDMessage to the stop of
        /// spPDMessage, multiplies each pair into watts and takes the absolute value. It passes
        /// only when both powers are above zero and no higher than their limits. For example, 5.0 V
        /// and -0.1 A give 0.5 W, which passes if the VBUS limit is at least 0.5.
        /// </summary>
        public bool ValidateDPVBUSVCONNPower(PDTestResult valTestResult,
            SelvaDex.PDMessage stPDMessage, SelvaDex.PDMessage spPDMessage)
        {
            bool isPassed = false;

            try
            {
                double DP_SnkVbus_VoltAveVal = 0.0, DP_SnkVbus_Ave_Current = 0.0, RMS_CCLine_Voltage = 0.0;
                double RMS_CCLine_Cur = 0.0;

                // The window length is the stop time of the end message minus the start time of
                // the start message, and averaging begins at the start message's start time.
                var pdIntervalTime = (spPDMessage.dStopTime - stPDMessage.dStartTime);

                //Get average VBUS voltage and current over the PD interval time
                DP_SnkVbus_VoltAveVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE,
                    stPDMessage.dStartTime, pdIntervalTime, true);
                DP_SnkVbus_Ave_Current = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_CURRENT,
                    stPDMessage.dStartTime, pdIntervalTime, true);

                var CVLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                // An active line value of 1 reads the CC2 channels and 2 reads the CC1 channels,
                // so VCONN is measured on the other CC pin.
                if (CVLine == 1)
                {
                    RMS_CCLine_Voltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC2_VOLTAGE,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                    RMS_CCLine_Cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC2_CURRENT,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                }
                else if (CVLine == 2)
                {
                    RMS_CCLine_Voltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC1_VOLTAGE,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                    RMS_CCLine_Cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC1_CURRENT,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                }
                else
                {
                    // For any other line value, the value is logged after the method name, and
                    // both CC readings stay 0. The zero VCONN power then fails the check below.
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemLogOut, MethodBase.GetCurrentMethod().Name + CVLine.ToString(),
                        DebLogIdentifier.ToView);
                }

                var vbusAvgPower = DP_SnkVbus_VoltAveVal * DP_SnkVbus_Ave_Current;
                var vconnAvgPower = RMS_CCLine_Voltage * RMS_CCLine_Cur;

                // The absolute value keeps the test from depending on the sign of the measured
                // current.
                vbusAvgPower = Math.Abs(vbusAvgPower);
                vconnAvgPower = Math.Abs(vconnAvgPower);

                StringBuilder s = new StringBuilder();
                //Check Vbus and Vconn power is within limit 
                if ((vbusAvgPower > 0) && (vbusAvgPower <= PDSpecLimits.NonVGA_UFP_U_VbusPD_DP_Snk_VBUS_Max_Pwr) &&
                    (vconnAvgPower > 0) && (vconnAvgPower <= PDSpecLimits.NonVGA_UFP_U_VbusPD_DP_Snk_VCONN_Max_Pwr))
                {
                    isPassed = true;

                    valTestResult.UpdateTestResult(TestResult.Passed);
                    s.Append($"[{TestResult.Passed.DeclaredName()}]");
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    s.Append($"[{TestResult.Failed.DeclaredName()}]");
                }


                // The expected value shown in the text is the upper limit, and the measured powers
                // are rounded to 6 decimal places.
                s.Append($" VBUS power Expected {PDSpecLimits.NonVGA_UFP_U_VbusPD_DP_Snk_VBUS_Max_Pwr} W and obtained {Math.Round(vbusAvgPower, 6)} W.");
                s.Append($"\n VCONN power Expected {PDSpecLimits.NonVGA_UFP_U_VbusPD_DP_Snk_VCONN_Max_Pwr} W and obtained {Math.Round(vconnAvgPower, 6)} W.");
                s.Append($"\n measured from message {stPDMessage.vdmCmd.DeclaredName()} at protocol index {stPDMessage.ActualGlobalIndex} to at " +
                    $"protocol index {spPDMessage.vdmCmd.DeclaredName()} {spPDMessage.ActualGlobalIndex}");

                valTestResult.UpdateTestDesc(s.ToString());
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return isPassed;
        }

        /// <summary>
        /// Does the same as ValidateDPVBUSVCONNPower, but measures VCONN only, between the two
        /// messages, and checks it against the VPD sink VCONN limit. An unrecognised active CC line
        /// leaves the power at 0, which fails.
        /// </summary>
        private bool ValidateDPVCONNPower(PDTestResult valTestResult, SelvaDex.PDMessage stPDMessage, SelvaDex.PDMessage spPDMessage)
        {
            bool isPassed = false;

            try
            {
                double RMS_CCLine_Voltage = 0.0, RMS_CCLine_Cur = 0.0;

                // The window runs from the start time of the status request to the stop time of
                // the Exit Mode ACK.
                var pdIntervalTime = (spPDMessage.dStopTime - stPDMessage.dStartTime);

                var CVLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                if (CVLine == 1)
                {
                    RMS_CCLine_Voltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC2_VOLTAGE,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                    RMS_CCLine_Cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC2_CURRENT,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                }
                else if (CVLine == 2)
                {
                    RMS_CCLine_Voltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC1_VOLTAGE,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                    RMS_CCLine_Cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC1_CURRENT,
                        stPDMessage.dStartTime, pdIntervalTime, true);
                }
                else
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemLogOut, MethodBase.GetCurrentMethod().Name + CVLine.ToString(),
                        DebLogIdentifier.ToView);
                }

                var vconnAvgPower = RMS_CCLine_Voltage * RMS_CCLine_Cur;

                vconnAvgPower = Math.Abs(vconnAvgPower);

                StringBuilder s = new StringBuilder();
                //Check Vconn power is within limit 
                if ((vconnAvgPower > 0) && (vconnAvgPower <= PDSpecLimits.NonVGA_UFP_U_VPD_DP_Snk_VCONN_Max_Pwr))
                {
                    isPassed = true;

                    valTestResult.UpdateTestResult(TestResult.Passed);
                    s.Append($"[{TestResult.Passed.DeclaredName()}]");
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    s.Append($"[{TestResult.Failed.DeclaredName()}]");
                }
                s.Append($" VCONN power Expected {PDSpecLimits.NonVGA_UFP_U_VPD_DP_Snk_VCONN_Max_Pwr} W and obtained {Math.Round(vconnAvgPower, 6)} W. ");
                s.Append($"\n measured from message {stPDMessage.vdmCmd.DeclaredName()} at protocol index {stPDMessage.ActualGlobalIndex} to {spPDMessage.vdmCmd.DeclaredName()} at " +
                    $"protocol index {spPDMessage.ActualGlobalIndex}");

                valTestResult.UpdateTestDesc(s.ToString());


            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isPassed;
        }



        /// <summary>
        /// Checks that the UUT re-negotiated its contract. In the window from iStAmsList to
        /// iSPAmsList it finds a completed UUT-initiated request AMS with Source Capabilities,
        /// Request and PS_RDY at positions 0, 1 and 2. It then compares the VBUS power measured
        /// after that PS_RDY with the tester's power from powerNegAMS. The result is DidNotExecute
        /// when powerNegAMS is null or has 3 or fewer elements.
        /// </summary>
        private bool ValidateUUTReNegRequestwithPwrNegAMS(PDTestResult valTestResult, NorveVo.AMS_validation.AtomicMessageSequence powerNegAMS,
            CurrentIterationDetails objCurrentIteration)
        {
            bool isValpassed = false;

            try
            {
                // More than 3 elements are required because GetTesterPowerContractWithUUT reads
                // element index 3 of this AMS.
                if (powerNegAMS != null && powerNegAMS.ExpAMS.AmsElement.Count > 3)
                {
                    NorveVo.AMS_validation.GetDesiredAMS_Param valAMSParam = new NorveVo.AMS_validation.GetDesiredAMS_Param(objCurrentIteration.iStAmsList,
                        objCurrentIteration.iSPAmsList, NorveVo.AMS_validation.AMSName.PWR_NEG_UUT_INITIATOR_REQ,
                        SelvaDex.SOP_TYPE.SOP, false, false, false);

                    //Get the Power Neg AMS for UUT initiated Sink_Request
                    var powerNegWithUUTinitiatorRequest = GetDesiredAMS(valAMSParam, false, 0, NorveVo.AMS_validation.AMSStatus.None,false, true, NorveVo.AMS_validation.AMSStatus_Secondary.Completed);

                    // The name is compared again because the returned AMS is used only if it
                    // really is the UUT-initiated request type.
                    if (powerNegWithUUTinitiatorRequest != null && powerNegWithUUTinitiatorRequest.m_AMSName == NorveVo.AMS_validation.AMSName.PWR_NEG_UUT_INITIATOR_REQ)
                    {
                        ValidateMsgSeq amsSrc_cap = new ValidateMsgSeq(SelvaDex.MsgType.TX_SOURCE_CAP_MSG, false, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.eEPRSrcCapMessage);
                        int amsIterator = 0;

                        // Each element check passes its message out to the next step and stops the
                        // chain when it fails, and amsIterator tracks the expected position.
                        isValpassed = IsAMSElementPresentCheck(powerNegWithUUTinitiatorRequest, amsIterator, valTestResult, amsSrc_cap, out var srcCap, false);

                        if (isValpassed)
                        {
                            var sinkRequest_0 = new ValidateMsgSeq(SelvaDex.MsgType.REQUEST, true, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.eEPRSrcCapMessage);
                            amsIterator += 1; //sinkRequest_0  index  
                            isValpassed = IsAMSElementPresentCheck(powerNegWithUUTinitiatorRequest, amsIterator, valTestResult, sinkRequest_0, out var sinkRequestMessage, false);

                            if (isValpassed)
                            {
                                var ams_Supply_Power = new ValidateMsgSeq(SelvaDex.MsgType.TX_PS_RDY, true, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.eEPRSrcCapMessage);
                                amsIterator += 1; //ams_Supply_Power  index  
                                isValpassed = IsAMSElementPresentCheck(powerNegWithUUTinitiatorRequest, amsIterator, valTestResult,
                                    ams_Supply_Power, out var ams_supplyPower, false);
                                if (isValpassed)
                                {
                                    double intervalTime = 15.0 / PDSpecLimits.Thousand;
                                    // The UUT's power is averaged over intervalTime starting at
                                    // the start time of its PS_RDY message.
                                    var UUTEstablishedPower = ValidatePDVBUSVCONNPowerPort1(ams_supplyPower, true, intervalTime);

                                    StringBuilder s = new StringBuilder();
                                    // The tester's line is written into s first, and the UUT line
                                    // is appended after it.
                                    var TesterPower = GetTesterPowerContractWithUUT(s, powerNegAMS, objCurrentIteration, intervalTime);
                                    var operatingPower = Math.Abs(UUTEstablishedPower);

                                    // The deviation is the absolute difference in watts. For
                                    // example, 15.0 W from the tester and 14.6 W from the UUT give
                                    // 0.4 W, which passes under APP2_0 if 0.4 is no more than
                                    // C2_EPR_Tolerance_Power.
                                    var deviation = TesterPower - operatingPower;
                                    var deviationinPercentage = Math.Abs(deviation);

                                    if (FWAppObj.FWHost.ApplicationType == AppType.APP2_0 && deviationinPercentage >= 0 && deviationinPercentage <= PDSpecLimits.C2_EPR_Tolerance_Power)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Passed);
                                    }
                                    else if (FWAppObj.FWHost.ApplicationType == AppType.APP1_0 && deviationinPercentage >= 0 && deviationinPercentage <= PDSpecLimits.C2_Tolerance_Power)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        // Any ApplicationType other than APP2_0 or APP1_0 ends up
                                        // here and fails.
                                        isValpassed = false;
                                        //We couldn't match the values within expecteed tolerance, consider this scenario as Fail for AMS
                                        valTestResult.UpdateTestResult(TestResult.Failed);

                                    }

                                    // The UUT power is shown without rounding, while the tester
                                    // power in the line above is rounded to 6 places.
                                    s.Append($"{OriginType.Uut.DeclaredName()} re-negotiated the power contract at protocol index" +
                                        $" {ams_supplyPower.ActualGlobalIndex} is {UUTEstablishedPower} W");
                                    valTestResult.UpdateTestDesc(s.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        valTestResult.UpdateTestDesc($"{OriginType.Uut.DeclaredName()} failed to re-negotiates the power contract with the noted " +
                            $"{OriginType.Tester.DeclaredName()} power");
                    }


                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.DidNotExecute);
                    valTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to establish the {NorveVo.AMS_validation.AMSName.PWR_NEG_TESTER_INITIATOR.DeclaredName()} AMS");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return isValpassed;
        }


        /// <summary>
        /// Returns the absolute power averaged over IntervalTime from the message's start time,
        /// either VBUS (isVbusPower) or VCONN on the CC pin opposite the active line. It also logs
        /// the raw voltage, current and power. It returns 0 when an exception is thrown, or in the
        /// VCONN branch when the active line is neither 1 nor 2.
        /// </summary>
        public double ValidatePDVBUSVCONNPowerPort1(
                SelvaDex.PDMessage stPDMessage, bool isVbusPower, double IntervalTime)
        {
            double UUTPower = 0.0;

            try
            {
                double Vbus_Volt = 0.0, Vbus_Current = 0.0;
                double Vconn_Volt = 0.0, Vconn_Cur = 0.0;

                if (isVbusPower)

                {
                    Vbus_Volt = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, stPDMessage.dStartTime,
                        IntervalTime, true);

                    Vbus_Current = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_CURRENT, stPDMessage.dStartTime,
                        IntervalTime, true);

                    var vbusPower = Vbus_Volt * Vbus_Current;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemLogOut,
                    $"{MethodBase.GetCurrentMethod().Name}" + $"VBUS voltage {Vbus_Volt} V" + $"VBUS current {Vbus_Current} A" + $"VBUS power {vbusPower} W",
                        DebLogIdentifier.ToView);
                    // The absolute value makes the result independent of the current's sign. For
                    // example, 20 V and -3 A give 60 W.
                    UUTPower = Math.Abs(vbusPower);

                }
                else
                {
                    var CVLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                    // As in the other power checks, line value 1 reads the CC2 channels and 2
                    // reads the CC1 channels.
                    if (CVLine == 1)
                    {
                        Vconn_Volt = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC2_VOLTAGE,
                            stPDMessage.dStartTime, IntervalTime, true);
                        Vconn_Cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC2_CURRENT,
                            stPDMessage.dStartTime, IntervalTime, true);
                    }
                    else if (CVLine == 2)
                    {
                        Vconn_Volt = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC1_VOLTAGE,
                           stPDMessage.dStartTime, IntervalTime, true);
                        Vconn_Cur = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_CC1_CURRENT,
                            stPDMessage.dStartTime, IntervalTime, true);

                    }
                    else
                    {
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemLogOut,
                            $"{MethodBase.GetCurrentMethod().Name}" + CVLine.ToString(), DebLogIdentifier.ToView);
                    }
                    // With an unrecognised line both readings are 0, so the logged and returned
                    // power is 0.
                    var vconnPower = Vconn_Volt * Vconn_Cur;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemLogOut,
                        $"{MethodBase.GetCurrentMethod().Name}" + $"VCONN voltage {Vconn_Volt} V" + $"VCONN current {Vconn_Cur} A" + $"VCONN power {vconnPower} W",
                    DebLogIdentifier.ToView);
                    
                    UUTPower = Math.Abs(vconnPower);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return UUTPower;
        }

        /// <summary>
        /// Reads element index 3 of the power negotiation AMS and, if that message is a PS_RDY,
        /// measures the VBUS power averaged over intervalTime from its start time and appends a
        /// line to s. Otherwise it returns 0 and leaves s unchanged.
        /// </summary>
        private double GetTesterPowerContractWithUUT(StringBuilder s, NorveVo.AMS_validation.AtomicMessageSequence powerNegAms,
            CurrentIterationDetails objCurrentIteration, double intervalTime)
        {
            double TesterPower = 0.0;

            try
            {
                if (powerNegAms != null && powerNegAms.ExpAMS.AmsElement.Count > 3)
                {
                    // The element's obtained message index points into
                    // objCurrentIteration.msgList, so that list must be the one the AMS was built
                    // from.
                    var stAMSPDMessageindex = powerNegAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;

                    var obtainedSrc_cap = objCurrentIteration.msgList[stAMSPDMessageindex];

                    // The measurement runs only when the message at that index is a PS_RDY, the
                    // point where the new contract takes effect.
                    if (obtainedSrc_cap != null && obtainedSrc_cap.msgType == MsgType.TX_PS_RDY)
                    {
                        TesterPower = ValidatePDVBUSVCONNPowerPort1(obtainedSrc_cap, true, intervalTime);
                        var OperatingCurrent = Math.Abs(TesterPower);

                        // The reported power is rounded to 6 decimal places in the text, while the
                        // returned value is not rounded.
                        s.Append($"Noted {OriginType.Tester.DeclaredName()} power at protocol index {obtainedSrc_cap.ActualGlobalIndex} is " +
                        $"{Math.Round(OperatingCurrent, 6)} W");
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return TesterPower;
        }
        #endregion


    }
}
