/*
 * Checks captured USB PD message traces against expected behaviour and records each outcome (pass,
 * fail, protocol fail, cannot run) with a description in PDTestResult objects. One group of
 * helpers reads VIF values or a Discover Identity reply. The pre-configuration gates combine a
 * caller predicate with VIF support flags to decide whether a test may run. The bring-up routine
 * validates a chain of atomic message sequences (AMS) in order, and each step begins its search at
 * the AMS index of the previous successful step. The low-power test reuses that bring-up and then
 * checks two DP_Status/DP_Config exchanges and a power renegotiation. The methods share the
 * iteration details object: its message list and its start and stop AMS indexes, which some
 * methods advance. Most methods catch every exception and log it, so a failure shows up as a false
 * or default return value.
 */
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using System.Windows.Forms;
using System.Linq.Expressions;
using USB_PDModule.DisplayPortTests;
using USB_PDModule.USBPD_Rev2;
using System.Data;


namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region validation modules


        /// <summary>
        /// Looks up occurrence iOccurance of the SOP1 Discover_Identity_UFP AMS. AMS element 0 is
        /// taken as the request and element 1 as the reply. Only an ACK reply reaches field
        /// validation, and that validation alone decides the return value. Each other path writes a
        /// failure into valTestResult and returns false. The tester side failing to send the
        /// request is recorded as Fail_Protocol, while the UUT failing to reply is recorded as
        /// Fail.
        /// </summary>
        public bool ValidateSop1DiscIdAms_With_Modl_Oper_Supported(PDTestResult valTestResult, List<PDMessage> totalMsgList, CurrentIterationDetails objCurrentIterDetails, int iOccurance, out PDMessage dpAltRespPdMsg)
        {
            bool status = false;
            // The out parameter must be assigned on every path. It stays null unless the AMS has a
            // second element.
            dpAltRespPdMsg = null;

            try
            {
                var getDesired_AMSparam = new GetDesiredAMS_Param(
                        objCurrentIterDetails.iStAmsList, objCurrentIterDetails.iSPAmsList,
                        AMSName.Discover_Identity_UFP, SOP_TYPE.SOP1,
                        false, false, false);

                // The search is bounded by the iteration's start and stop AMS indexes. A null
                // result, or an AMS with a different name, is treated as the tester not having
                // initiated the request.
                var validatedNewAmsType = GetDesiredAMS(getDesired_AMSparam, true, iOccurance, AMSStatus.Latest, false, true, AMSStatus_Secondary.Responder);

                if (validatedNewAmsType != null && validatedNewAmsType.m_AMSName == AMSName.Discover_Identity_UFP)
                {

                    // ObtainedPDMsgIndex is a position in totalMsgList. An index outside the list
                    // throws, the catch block logs it, and the method returns false.
                    var new_Ams_Initiator_Index = validatedNewAmsType.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    var discIdPdMsg = totalMsgList[new_Ams_Initiator_Index];
                    if (discIdPdMsg != null && discIdPdMsg.vdmCmd == VDM_CMD.Discover_Identity)
                    {
                        // An AMS with only its first element means the capture holds a request but
                        // no reply.
                        if (validatedNewAmsType.ExpAMS.AmsElement.Count > 1)
                        {
                            var new_Ams_Responder_Index = validatedNewAmsType.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            // The reply is stored in the out parameter before its type is checked,
                            // so callers can see the captured reply even when this method returns
                            // false.
                            dpAltRespPdMsg = totalMsgList[new_Ams_Responder_Index];
                            if (dpAltRespPdMsg != null && dpAltRespPdMsg.vdmCmdType == VDM_CMD_Type.ACK)
                            {
                                //VALIDATE DP ALT ACK PD MSG

                                T_VDMReceiverResponse_Validation(valTestResult, discIdPdMsg, dpAltRespPdMsg);

                                valTestResult.UpdateTestDesc(string.Format("[{0}]{1} responded for {2} {3} message with {4}..{5}{6}", TestResult.Information.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), dpAltRespPdMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, dpAltRespPdMsg.ActualGlobalIndex));
                                // Moves the iteration's start AMS index to this AMS, so later
                                // searches that use iStAmsList begin from here rather than from
                                // the original start.
                                objCurrentIterDetails.iStAmsList = validatedNewAmsType.AmsIndex;

                                ///validate fields
                                status = ValidateDFPUUTResponseMsgFields(valTestResult, dpAltRespPdMsg, PDOEnum.Bist_Vconn_Power, 1, false);
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(TestResult.Fail);
                                valTestResult.UpdateTestDesc(string.Format("[{0}]{1} failed to responded for {2} {3} message.", TestResult.Fail.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[{0}]{1} failed to responded for {2} {3} message at protocol index {4}", TestResult.Fail.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), discIdPdMsg.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        // The message at the initiator index is missing or is not a
                        // Discover_Identity command, so the result is blamed on the tester side
                        // rather than the UUT.
                        valTestResult.UpdateTestResult(TestResult.Fail_Protocol);
                        valTestResult.UpdateTestDesc(string.Format("[{0}]{1} failed to initiate  {2} {3} message.", TestResult.Fail_Protocol.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    }
                }
                else
                {
                    // Reached when no occurrence of the requested AMS was found within the bounds.
                    // The outcome matches the case above.
                    valTestResult.UpdateTestDesc(string.Format("[{0}]{1} failed to initiate {2} {3} message.", TestResult.Fail_Protocol.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.Fail_Protocol);
                }

            }
            catch (Exception ex)
            {
                // Any exception leaves status false. It is not reported in valTestResult, only
                // logged.
                LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }

        /// <summary>
        /// Fills a VDM data model from the VIF SOP' DisplayPort capabilities, then compares the
        /// Discover Mode reply against it in a separate child result, which is attached to
        /// valTestResult afterwards. Problems found while reading the VIF are written to
        /// valTestResult itself, while comparison outcomes go to the child. There is no return
        /// value, so callers learn the outcome only through the result tree.
        /// </summary>
        public void ValidationDiscoverModeWithVIFSOPPDPCaps(PDTestResult valTestResult, PDMessage discModeRespPdMsg, bool budget_Support = false)
        {
            try
            {
                var discModeVIF = new PDTestResult("Discovery mode VIF value comparison", "");

                VDMFieldsDataModel data = new VDMFieldsDataModel();
                // budget_Support is passed both to the VIF read and to the comparison, so the
                // expected values and the checks are selected the same way.
                GetSOP_P_DPCapVIFValues(valTestResult, ref data,budget_Support);
                data.isDiscMode = true; //to Skip SVVAN Profile checks

                //Validate_Tester_SOP1_Discover_Mode_Configuration
                Validate_Tester_SOP1_Discover_Mode_Configuration(discModeVIF, discModeRespPdMsg, data, false, budget_Support);

                // The child result is attached only if no exception occurred earlier. If one did,
                // the comparison outcome is lost and only the log records it.
                valTestResult.AddTest(discModeVIF);

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Returns the VIF spec value of the requested pin-assignment field, or 0 when the field
        /// cannot be found or an exception occurs. A missing field also marks valTestResult as
        /// Fail. A genuine spec value of 0 therefore looks the same as a missing field unless the
        /// caller checks the result.
        /// </summary>
        public int GetSOP_P_PinAssignmentVIFValue(PDTestResult valTestResult, USB_PD_Module_C2_Enums Pin_Assignments)
        {
            int PinAssignModeVIF = 0;
            try
            {
                var DPOptionalContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                var SOPP_DP_Capability = DPOptionalContent.SOPP_DisplayPort_Capabilities;

                // FirstOrDefault takes the projection of the first capability entry only. If that
                // entry has no such element, the value is null even when later entries have it. An
                // empty dictionary also yields null.
                VIFElementClass vifElement = SOPP_DP_Capability.Values.Select(v => v.GetVifElement(Pin_Assignments)).FirstOrDefault();
                if (vifElement != null)
                {
                    PinAssignModeVIF = (int)vifElement.SpecVal;
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc(string.Format("{0} field is missing in VIF", Pin_Assignments.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return PinAssignModeVIF;
        }



        /// <summary>
        /// Infers the DisplayPort alternate-mode version from two bits of a Discover Identity
        /// reply. DP support 1 with 2.1 support 1 gives Both_2_0_and_2_1. DP support 1 with 2.1
        /// support 0 gives DPAM_2_0. DP support 0 gives DPAM_2_0. In these three cases
        /// isDPAMVer2Supp becomes true. Any missing element or other value gives DPAM_2_1, leaves
        /// the flag false, and adds a note asking for a manual check. An exception returns the
        /// default DPAM_2_0 with the flag false.
        /// </summary>
        public SOPP_DPAM_Version Get_DPAM_Version_from_DiscoverID_SVID(PDMessage discRespPdMsg, PDTestResult testResultDiscMsg, out bool isDPAMVer2Supp)
        {
            SOPP_DPAM_Version SOP_DPAM_Version = SOPP_DPAM_Version.DPAM_2_0;
            isDPAMVer2Supp = false;
            try
            {
                PDOElement SOP_P_VID_DP_Support;
                // The return value of the Try call is not used. The null checks below decide
                // whether each element was found.
                UsbPDHelper.TryGetPayloadMsgElement(discRespPdMsg.PdoList, PDOEnum.SOP_P_VID_DP_SUPP, out SOP_P_VID_DP_Support);

                PDOElement SOP_P_VID_DP_DPAM_21_Support;
                UsbPDHelper.TryGetPayloadMsgElement(discRespPdMsg.PdoList, PDOEnum.SOP_P_VID_DP_DPAM_21_SUPP, out SOP_P_VID_DP_DPAM_21_Support);

                if (SOP_P_VID_DP_Support != null && SOP_P_VID_DP_Support.DecValue == 1)
                {
                    if (SOP_P_VID_DP_DPAM_21_Support != null && SOP_P_VID_DP_DPAM_21_Support.DecValue == 1)
                    {
                        SOP_DPAM_Version = SOPP_DPAM_Version.Both_2_0_and_2_1;
                        isDPAMVer2Supp = true;
                    }
                    else if (SOP_P_VID_DP_DPAM_21_Support != null && SOP_P_VID_DP_DPAM_21_Support.DecValue == 0)
                    {
                        SOP_DPAM_Version = SOPP_DPAM_Version.DPAM_2_0;
                        isDPAMVer2Supp = true;
                    }
                    else
                    {
                        // Covers DP support 1 with the 2.1 element absent or holding a value other
                        // than 0 or 1.
                        SOP_DPAM_Version = SOPP_DPAM_Version.DPAM_2_1;
                        testResultDiscMsg.UpdateTestDesc(string.Format("Check value of {0} at protocol index {1}", PDOEnum.SOP_P_VID_DP_SUPP.DeclaredName(), discRespPdMsg.ActualGlobalIndex));
                    }
                }
                else if (SOP_P_VID_DP_Support != null && SOP_P_VID_DP_Support.DecValue == 0)
                {
                    isDPAMVer2Supp = true;
                    SOP_DPAM_Version = SOPP_DPAM_Version.DPAM_2_0;
                }
                else
                {
                    // Covers the DP support element being absent or holding a value other than 0
                    // or 1. The same note is added as in the 2.1 case.
                    SOP_DPAM_Version = SOPP_DPAM_Version.DPAM_2_1;
                    testResultDiscMsg.UpdateTestDesc(string.Format("Check value of {0} at protocol index {1}", PDOEnum.SOP_P_VID_DP_SUPP.DeclaredName(), discRespPdMsg.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return SOP_DPAM_Version;
        }

        /// <summary>
        /// Gate for tests that may run only on certain cable devices. The VIF device type and DPAM
        /// version must first satisfy conditionCheck, then the SOP' UFP_U support flag must be
        /// Enable. Only the first unmet condition is reported, as Cannot_run. The method returns
        /// true only when both hold, and an exception returns false.
        /// </summary>
        public bool PreConfigForCableDevice(PDTestResult valTestResult, Func<DP_Alt_Mode_Device_Type, DPAM_Version, bool> conditionCheck)
        {
            var status = false;

            try
            {
                // A VIF field that is absent is treated as Disable through the null-coalescing
                // default, which makes the test not applicable.
                Status DP_UFP_U_Supp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOPP_DP_UFP_U_Support) ?? Status.Disable;

                SOP_DP_Capability sopPCableResp;
                DP_Alt_Mode_Device_Type alt_Mode_Dev_Type;
                DPAM_Version DPAM_VER;
                GetApplicableVIFFields(out alt_Mode_Dev_Type, out sopPCableResp, out DPAM_VER);


                // The predicate is checked before the UFP_U flag. A device that fails both is
                // therefore reported only for its device type.
                if (conditionCheck(alt_Mode_Dev_Type, DPAM_VER))
                {
                    if (DP_UFP_U_Supp == Status.Enable)
                    {
                        status = true;
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Cannot_run);
                        valTestResult.UpdateTestDesc(string.Format("This test case is not applicable when {0} set to {1}", USB_PD_Module_C2_Enums.SOPP_DP_UFP_U_Support.DeclaredName(), DP_UFP_U_Supp.DeclaredName()));
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Cannot_run);
                    valTestResult.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.SOPP_DP_DEVICE.DeclaredName(), alt_Mode_Dev_Type.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Sends its cable predicate to PreConfigForPortDevice, so the repeater flag must also be
        /// enabled. The predicate accepts a passive CABLE with DPAM 2.0 or 2.1, or an ACTIVE_CABLE
        /// with DPAM 2.1 only. For example, an ACTIVE_CABLE reporting DPAM_2_0 is marked
        /// Cannot_run.
        /// </summary>
        public bool PreConfigFor_DPAM_2_0_Or_2_1_Cables(PDTestResult ObjTestResults)
        {
            return PreConfigForPortDevice(ObjTestResults, (altModeDeviceType, dpVersion) => (altModeDeviceType == DP_Alt_Mode_Device_Type.CABLE && (dpVersion == DPAM_Version.DPAM_2_0 || dpVersion == DPAM_Version.DPAM_2_1)) || (altModeDeviceType == DP_Alt_Mode_Device_Type.ACTIVE_CABLE && dpVersion == DPAM_Version.DPAM_2_1));

        }

        /// <summary>
        /// Uses the same predicate as the method above but sends it to PreConfigForCableDevice.
        /// Here only the UFP_U flag is required, with no repeater check.
        /// </summary>
        public bool PreConfigurationForCableDevice(PDTestResult ObjTestResults)
        {
            return PreConfigForCableDevice(ObjTestResults, (altModeDeviceType, dpVersion) => (altModeDeviceType == DP_Alt_Mode_Device_Type.CABLE && (dpVersion == DPAM_Version.DPAM_2_0 || dpVersion == DPAM_Version.DPAM_2_1)) || (altModeDeviceType == DP_Alt_Mode_Device_Type.ACTIVE_CABLE && dpVersion == DPAM_Version.DPAM_2_1));
        }

        /// <summary>
        /// Like PreConfigForCableDevice, with one more requirement. The checks run in order:
        /// conditionCheck, then SOP' repeater support, then SOP' UFP_U support. The first failure
        /// is written as Cannot_run, and true is returned only when all three pass. Absent VIF
        /// flags default to Disable.
        /// </summary>
        public bool PreConfigForPortDevice(PDTestResult valTestResult, Func<DP_Alt_Mode_Device_Type, DPAM_Version, bool> conditionCheck)
        {
            var status = false;

            try
            {
                Status SOPP_DP_UFP_U_Support = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOPP_DP_UFP_U_Support) ?? Status.Disable;
                Status SOPP_DP_Repeater_Support = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOPP_DP_Repeater_Support) ?? Status.Disable;

                DP_Alt_Mode_Device_Type alt_Mode_Dev_Type;
                SOP_DP_Capability sopPCableResp;
                DPAM_Version DPAM_VER;
                GetApplicableVIFFields(out alt_Mode_Dev_Type, out sopPCableResp, out DPAM_VER);


                if (conditionCheck(alt_Mode_Dev_Type, DPAM_VER))
                {
                    if (SOPP_DP_Repeater_Support == Status.Enable)
                    {
                        if (SOPP_DP_UFP_U_Support == Status.Enable)
                        {
                            status = true;
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Cannot_run);
                            valTestResult.UpdateTestDesc(string.Format("This test case is not applicable when {0} set to {1}", USB_PD_Module_C2_Enums.SOPP_DP_UFP_U_Support.DeclaredName(), SOPP_DP_UFP_U_Support.DeclaredName()));
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Cannot_run);
                        valTestResult.UpdateTestDesc(string.Format("This test case is not applicable when {0} set to {1}", USB_PD_Module_C2_Enums.SOPP_DP_Repeater_Support.DeclaredName(), SOPP_DP_Repeater_Support.DeclaredName()));
                    }


                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Cannot_run);
                    // The device type and DPAM version are both named here because the predicate
                    // may reject either one.
                    valTestResult.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1} and {2}: {3}", USB_PD_Module_C2_Enums.SOPP_DP_DEVICE.DeclaredName(), alt_Mode_Dev_Type.DeclaredName(), USB_PD_Module_C2_Enums.SOPP_DPAM_VERSION.DeclaredName(), DPAM_VER.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Runs the UFP bring-up checks over the captured trace. The first check is VBUS-on and
        /// first Source_Capabilities timing. If it passes, SOP1 alt-mode validation runs, then the
        /// explicit PD contract check, then SOP0 Discover Identity, Discover SVIDs, Discover Modes,
        /// Enter Mode, DP_Status and DP_Config. Each SOP0 step runs only if the previous one passed
        /// and its flag in vDMFieldsDataModel is set. The return value is the status of the last
        /// step executed. A cleared flag ends the chain without changing status.
        /// </summary>
        public bool BringUp_10_1_2_UFP_SOP(PDTestResult valTestResult, VDMFieldsDataModel vDMFieldsDataModel, CurrentIterationDetails objCurrentIterationDetail, int iOccurrence,out AtomicMessageSequence lastSuccesfulAMS,out AtomicMessageSequence powerNegAMS ,bool isTesterMsg = false)
        {
            bool status = false;
            lastSuccesfulAMS = null; //Last AMS after Bring up is passed
            powerNegAMS=null;// pwr nego needed for Alt mode Test 10.3.x
            try
            {
                //TESTER Check: tVBUSOn and tFirstSourceCap
                var tVBUSOndCheck = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");

                var PDC_Check = new PDTestResult("Explicit PD Contract check", "");

                var SOP0_Discover_ID = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), "");

                var SOP0_Discover_SVID = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.Discover_SVIDS.DeclaredName()), "");

                var SOP0_Discover_MODE = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.Discover_MODES.DeclaredName()), "");

                var SOP0_Discover_Enter_DPMode_VDM = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");

                var SOP0_Discover_DP_Status_VDM = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.DP_Status.DeclaredName()), "");

                var SOP0_Discover_DP_CONF_VDM = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.DP_Config.DeclaredName()), "");



                var DiscID_SOP_P = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), "");

                var DiscSVID_SOP_P = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_SVIDS.DeclaredName()), "");

                var DISC_MODE_SOP_P = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_MODES.DeclaredName()), "");

                var ENTER_MODE_SOP_P = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");

                var DP_CONF_SOP_P = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DP_Config.DeclaredName()), "");


                // This timing check uses the iteration's message-list start and stop indexes, not
                // the AMS indexes the later steps use.
                status = Validate_UFPUUT_tVBUSON_tFirstSourceCap(tVBUSOndCheck, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, objCurrentIterationDetail.iSpMsgList);

                // When the timing check fails, no other check runs, but every child result is
                // still attached below. The SOP1 validation result is not stored, so its failures
                // appear only in its own child results and do not change status.
                if (status)
                {
                    //TESTER_CHECK: UUT DISCOVER_ID (AMS-SOP1) -02-03-2023
                    Validate_UUT_Alt_Mode_sop1(DiscID_SOP_P, DiscSVID_SOP_P, DISC_MODE_SOP_P, ENTER_MODE_SOP_P, DP_CONF_SOP_P, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail, isTesterMsg);

                    //VALIDATE TRUE PD CONTRACT
                    status = Initial_Tester_PDC_Check(PDC_Check, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList , out lastSuccesfulAMS);
                    // Copied here before the SOP0 chain reassigns lastSuccesfulAMS by ref. This
                    // way powerNegAMS keeps the PD contract AMS for later renegotiation checks.
                    powerNegAMS = lastSuccesfulAMS;
                    //VALIDATE DISCOVER_ID (SOP0)

                    if (status && vDMFieldsDataModel.isDiscID)
                    {
                        PDMessage discIdResp = null;
                        // The first SOP0 step searches from the iteration's start AMS index. Each
                        // later step starts from lastSuccesfulAMS.AmsIndex, which every call
                        // updates, so the steps must appear in the trace in this order.
                        status = Validate_UFP_Alt_Mode_Sequence(SOP0_Discover_ID, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                        AMSName.Discover_Identity_UFP, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, ref discIdResp, ref lastSuccesfulAMS);

                        if (status && vDMFieldsDataModel.isDiscSVID)
                        {
                            PDMessage discSVIDResp = null;
                            //VALIDATE DISCOVERY SVID
                            status = Validate_UFP_Alt_Mode_Sequence(SOP0_Discover_SVID, objCurrentIterationDetail.msgList, iOccurrence, lastSuccesfulAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                            AMSName.Discover_SVID_UFP, VDM_CMD.Discover_SVIDS, VDM_CMD_Type.ACK, ref discSVIDResp, ref lastSuccesfulAMS);

                            if (status && vDMFieldsDataModel.isDiscMode)
                            {
                                // 0xFF01 is the standard DisplayPort SVID. A result of -1 means
                                // the Discover SVIDs reply does not list it. The position that is
                                // found is passed as the occurrence argument of the Discover Modes
                                // search in place of iOccurrence.
                                int Next_Index = GetParameterPassedSVIDIndex(discSVIDResp, 0xFF01);

                                if (Next_Index > -1)
                                {
                                    PDMessage discModeResp = null;
                                    //VALIDATE DISCOVERY MODE
                                    status = Validate_UFP_Alt_Mode_Sequence(SOP0_Discover_MODE, objCurrentIterationDetail.msgList, Next_Index, lastSuccesfulAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                    AMSName.Discover_Mode_UFP, VDM_CMD.Discover_MODES, VDM_CMD_Type.ACK, ref discModeResp, ref lastSuccesfulAMS);

                                    if (status && vDMFieldsDataModel.isDPEnterMode)
                                    {
                                        PDMessage enterModelResp = null;

                                        status = Validate_UFP_Alt_Mode_Sequence(SOP0_Discover_Enter_DPMode_VDM, objCurrentIterationDetail.msgList, iOccurrence, lastSuccesfulAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                        AMSName.Enter_DPAlt_Mode_UFP, VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK, ref enterModelResp, ref lastSuccesfulAMS);


                                        //VALIDATE DP_STATUS
                                        if (status && vDMFieldsDataModel.isDPStatus)
                                        {
                                            PDMessage dp_Status_Resp = null;

                                            status = Validate_UFP_Alt_Mode_Sequence(SOP0_Discover_DP_Status_VDM, objCurrentIterationDetail.msgList, iOccurrence, lastSuccesfulAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                            AMSName.DP_Status_UFP, VDM_CMD.DP_Status, VDM_CMD_Type.ACK, ref dp_Status_Resp, ref lastSuccesfulAMS);

                                            // DP Config
                                            if (status && vDMFieldsDataModel.isDPConfig)
                                            {

                                                PDMessage dp_Config_Resp = null;

                                                status = Validate_UFP_Alt_Mode_Sequence(SOP0_Discover_DP_CONF_VDM, objCurrentIterationDetail.msgList, iOccurrence, lastSuccesfulAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                              AMSName.DP_config_UFP, VDM_CMD.DP_Config, VDM_CMD_Type.ACK, ref dp_Config_Resp, ref lastSuccesfulAMS);

                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Only the Discover Modes child is marked Fail here. The
                                    // description uses the protocol index of the SVID reply.
                                    SOP0_Discover_MODE.UpdateTestResult(TestResult.Fail);
                                    SOP0_Discover_MODE.UpdateTestDesc(string.Format("{0} not initiated SVID {1} at protocol index {2}", OriginType.UUT.DeclaredName(), PDSpecLimits.DP_SID, discSVIDResp.ActualGlobalIndex));
                                }
                            }
                        }
                    }

                }

                // All thirteen child results are passed to AddTestResult in this fixed order,
                // whether or not their stage ran. SOP1 and SOP0 entries alternate in this order
                // rather than following the order in which they were checked.
                AddTestResult(valTestResult, tVBUSOndCheck);
                AddTestResult(valTestResult, DiscID_SOP_P);
                AddTestResult(valTestResult, PDC_Check);
                AddTestResult(valTestResult, SOP0_Discover_ID);
                AddTestResult(valTestResult, DiscSVID_SOP_P);
                AddTestResult(valTestResult, DISC_MODE_SOP_P);
                AddTestResult(valTestResult, SOP0_Discover_SVID);
                AddTestResult(valTestResult, SOP0_Discover_MODE);
                AddTestResult(valTestResult, ENTER_MODE_SOP_P);
                AddTestResult(valTestResult, SOP0_Discover_Enter_DPMode_VDM);
                AddTestResult(valTestResult, SOP0_Discover_DP_Status_VDM);
                AddTestResult(valTestResult, DP_CONF_SOP_P);
                AddTestResult(valTestResult, SOP0_Discover_DP_CONF_VDM);
            }
            catch (Exception ex)
            {
                // status keeps whatever value it had when the exception was thrown. An exception
                // after a passing step can therefore still return true.
                LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }

        /// <summary>
        /// Runs a full bring-up with every SOP0 step enabled. Step 2 then expects a
        /// DP_Status/DP_Config exchange with PowerLow set to 1, followed by a power check. Step 3
        /// expects the same exchange with PowerLow set to 0, followed by a check of the UUT's power
        /// renegotiation against the contract AMS captured during bring-up. Each stage runs only if
        /// the previous one passed. All child results are attached in a fixed order at the end.
        /// </summary>
        public bool EntryIntoLowPowerStatewithVBUSVCONNPoweredDPSinkMaintainingDPAltMode(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurrentIterationDetail, bool isVPD)
        {
            bool status = false;

            try
            {
                var bring_Up_Test_Result = new PDTestResult("Bring-up Procedure 10.1.2 for UFP UUT", "");
                var dpStatusLowPower = new PDTestResult(string.Format("{0} {1} with low power", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.DP_Status.DeclaredName()), "");
                var dpStatusNormalPower = new PDTestResult(string.Format("{0} {1} with normal power", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.DP_Status.DeclaredName()), "");

                var dpConfigLowPower = new PDTestResult(string.Format("{0} {1} check with low power", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.DP_Config.DeclaredName()), "");
                var dpConfigNormalPower = new PDTestResult(string.Format("{0} {1} check with normal power", SOP_TYPE.SOP0.DeclaredName(), VDM_CMD.DP_Config.DeclaredName()), "");
                // This unnamed placeholder is attached when the power check is never reached.
                // Otherwise it is replaced by a named result.
                var pwrResult = new PDTestResult("", "");

                var ReNegResp = new PDTestResult(string.Format("{0} and {1} re-negotiate power contract check", OriginType.Tester.DeclaredName(), OriginType.UUT.DeclaredName()), "");

                AtomicMessageSequence pwrNegAMS = new AtomicMessageSequence();

                VDMFieldsDataModel vdmDataModel = new VDMFieldsDataModel()
                {
                    isDiscID = true,
                    isDiscSVID = true,
                    isDiscMode = true,
                    isDPEnterMode = true,
                    isDPStatus = true,
                    isDPConfig = true
                };
                AtomicMessageSequence lastAMS;
                // pwrNegAMS is overwritten here with the PD contract AMS from bring-up, which the
                // renegotiation check uses later.
                status = BringUp_10_1_2_UFP_SOP(bring_Up_Test_Result, vdmDataModel, objCurrentIterationDetail, iOccurance,out lastAMS, out pwrNegAMS,false);
                if (status)
                {
                    // Step 2 and step 3 use the same expected field values except PowerLow, which
                    // is 1 here and 0 later.
                    var step = 2;
                    var vdmStatus = new VDMFieldsDataModel()
                    {
                        DPSrc_Snk_Connected = new List<int> { 1 },   //Sink ))bt10
                        PowerLow = 1,//LowPowr
                        Enabled = 1,
                        MultifunctionPreferred = 0,
                        DPConfigRequest = 0,
                        Exit_DPAltMode_Request = 0,
                        HPD_State = 1,
                        IRQ_HPD = 0,
                        NO_DPAM_SUSPEND = 0,
                        isDPStatus = true,

                    };

                    // SECOND PART : DP_STATUS and DP_config FOR LOW POWER OPERATION
                    List<PDMessage> dpStatus_ConfigSeqLow = null; //losePowerNegotiation
                    //VALIDATE DPUUT RESPONSES FOR DP_STATUS AND DP_CONFIG MESSAGES OCCR2 WITH LOWPOWER
                    status = ValidateDPStatusDPConfigInitiatorResponderACK(step, vdmStatus, dpStatusLowPower, dpConfigLowPower, iOccurance, objCurrentIterationDetail, SOP_TYPE.SOP0, out dpStatus_ConfigSeqLow);

                    // The power check reads the first two messages of the step 2 sequence. A
                    // sequence with fewer than two messages throws, and the catch block ends the
                    // test without attaching any result.
                    if (status)
                    {
                        //Check VBUS_power_device and VCONN power or VBUS and VCONN power
                        if (isVPD)
                        {
                            pwrResult = new PDTestResult("Check VCONN_power_device VCONN power", "");
                            ValidateDPVCONNPower(pwrResult, dpStatus_ConfigSeqLow[0], dpStatus_ConfigSeqLow[1]);
                        }
                        else
                        {
                            pwrResult = new PDTestResult("Check VBUS_power_device VBUS and VCONN power", "");
                            ValidateDPVBUSVCONNPower(pwrResult, dpStatus_ConfigSeqLow[0], dpStatus_ConfigSeqLow[1]);
                        }

                        step = 3;
                        vdmStatus = new VDMFieldsDataModel()
                        {
                            DPSrc_Snk_Connected = new List<int> { 1 },   //Sink ))bt10
                            PowerLow = 0,//LowPowr
                            Enabled = 1,
                            MultifunctionPreferred = 0,
                            DPConfigRequest = 0,
                            Exit_DPAltMode_Request = 0,
                            HPD_State = 1,
                            IRQ_HPD = 0,
                            NO_DPAM_SUSPEND = 0,
                            isDPStatus = true,

                        };


                        // 3)	Validate UUT initiated PD contract check for RE-NEGOTATION
                        List<PDMessage> dpStatus_ConfigSeqNormalPower = null;

                        // This status replaces the step 2 status, so it decides whether the
                        // renegotiation check runs and what the method returns.
                        status = ValidateDPStatusDPConfigInitiatorResponderACK(step, vdmStatus, dpStatusNormalPower, dpConfigNormalPower, iOccurance, objCurrentIterationDetail, SOP_TYPE.SOP0, out dpStatus_ConfigSeqNormalPower);

                        // The renegotiation check writes only to ReNegResp. The method's return
                        // value still comes from the step 3 exchange.
                        if (status)
                        {
                            //Validating Re-Negotation Response Occr-2
                            ValidateUUTReNegRequestwithPwrNegAMS(ReNegResp, pwrNegAMS, objCurrentIterationDetail);
                        }



                    }
                }

                // Results are attached in procedure order, including any stages that never ran.
                // The attachment is skipped if an exception occurred earlier.
                AddTestResult(valTestResult, bring_Up_Test_Result);
                AddTestResult(valTestResult, dpStatusLowPower);
                AddTestResult(valTestResult, dpConfigLowPower);
                AddTestResult(valTestResult, pwrResult);
                AddTestResult(valTestResult, dpStatusNormalPower);
                AddTestResult(valTestResult, dpConfigNormalPower);
                AddTestResult(valTestResult, ReNegResp);

            }

            catch (Exception ex)
            {
                // As in bring-up, status keeps the value it had when the exception was thrown.
                LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }
        #endregion

    }
}
