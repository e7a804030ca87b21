/*
 * Runs DisplayPort Alternate Mode and Vconn_Swap compliance test cases against a unit under test
 * (UUT) and records verdicts on PDTestResult trees. The tester is driven through objTester and the
 * captured CC-line message list is read through objTestComm. Each public test case first reads VIF
 * fields to decide applicability, and marks the result NOT_APPLICABLE with the mismatching field
 * and its value when the device type, SOP capability or power role does not fit. The pin
 * assignment cases share one pattern: bring up as DFP, confirm the video sink/source check, look
 * up Discover Identity through GetDPAMVersionFromDiscID, then run one bring-up helper several
 * times with different arguments. The Vconn_Swap case takes the message count before sending, so
 * Validate_VconnSwap and Validate_PsRdy only scan messages captured after the request.
 */
using System;
using System.Collections.Generic;
using USB_PDModule;
using System.Windows.Forms;
using System.Timers;
using System.Linq.Expressions;
using BeltaRex;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System.Windows;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        #region 10_3_19
        /// <summary>
        /// Pin assignment test for a DFP attached to a plug. It runs only when the VIF device type
        /// is UFP_D_OR_DFP_D or USB_TURNCABLE_DONGLE and the SOP capability is SOP_DP_PLUG or
        /// PLUG_OR_RECPTCLE; any other combination sets NOT_APPLICABLE and names the field that
        /// failed the check.
        /// </summary>
        public bool TC_10_3_19_Proper_Pin_Assignment_Selection_DFP_Connected_To_Plug(TestCaseDetails testObj)
        {
            // Verdicts are recorded on testObj.TestResultObject; nothing below assigns this flag,
            // so the method returns it as initialized.
            bool bTestPass = false;
            try
            {
                PDValidationHelper objValHelper = new PDValidationHelper(this.objConfigHelp);
                DP_Alt_Mode_Device_Type objDP_Alt_Device;
                SOP_DP_Capability objDpApplicable;
                DPAM_Version dPAM_Version;

                // Fills all three VIF-derived values; dPAM_Version is read but the checks below
                // use only the device type and the capability.
                objValHelper.GetApplicableVIFFields(out objDP_Alt_Device, out objDpApplicable, out dPAM_Version);


                if ((objDP_Alt_Device == DP_Alt_Mode_Device_Type.UFP_D_OR_DFP_D) ||
                objDP_Alt_Device == DP_Alt_Mode_Device_Type.USB_TURNCABLE_DONGLE)
                {
                    if (objDpApplicable == SOP_DP_Capability.SOP_DP_PLUG || objDpApplicable == SOP_DP_Capability.PLUG_OR_RECPTCLE)
                    {
                        // Brings the tester up as DFP and records into testObj's result;
                        // GetMsgCount(1) follows the bring-up and comes before any check of the
                        // captured messages.
                        TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject);
                        objTestComm.GetMsgCount(1);

                        bool bFlipDetect = false;
                        // Passing true selects the check variant used by this plug case, while the
                        // 10_3_20 and 10_3_21 cases pass false. When it returns false, no pin
                        // assignment run happens and only what the check itself recorded remains.
                        bFlipDetect = ValidateDUTVideoSink_SourceCheck(testObj, true);
                        if (bFlipDetect)
                        {
                            // Matcher for a Discover Identity VDM on SOP, handed to
                            // GetDPAMVersionFromDiscID so it can locate that message in the
                            // capture.
                            ValidateMsgSeq discoverId = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.INITIATORS, false, 0, SOP_TYPE.SOP, 0, MsgType.Vendor_Defined);

                            // Evaluates to 1 when the found message passes the SVDM version
                            // validation and 0 otherwise; the same value is handed to every run
                            // below.
                            uint discovIDVersion = GetDPAMVersionFromDiscID(testObj, objValHelper, discoverId);

                            // Four runs of the same bring-up helper, labelled "1" to "4" by the
                            // fourth argument and differing in the first two arguments. They run
                            // in sequence; because the catch sits outside them, an exception in
                            // one run skips the remaining runs.
                            Execute_DFP_Bringup_With_Pin_Assignments_12(0x0C, 0x00, 0x00, "1", testObj, discovIDVersion, false);
                            Execute_DFP_Bringup_With_Pin_Assignments_12(0x0C, 0x01, 0x00, "2", testObj, discovIDVersion, false);
                            Execute_DFP_Bringup_With_Pin_Assignments_12(0x04, 0x00, 0x00, "3", testObj, discovIDVersion, false);
                            Execute_DFP_Bringup_With_Pin_Assignments_12(0x10, 0x00, 0x00, "4", testObj, discovIDVersion, false);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.SOP_DP_Capablity.DeclaredName(), objDpApplicable.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DPDgctype.DeclaredName(), objDP_Alt_Device.DeclaredName()));
                }
            }
            catch (Exception eX)
            {
                // Exceptions are only logged; the result object keeps whatever was recorded before
                // the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "DPAltModeFactory-> TC_10_3_12_Proper_Pin_Assignment_Selection_DFP_Connected_To_Plug()" + eX);
            }
            // Placed after the try/catch, so Stop_Service runs on every path, including the
            // not-applicable branches and the exception path.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bTestPass;
        }
        /// <summary>
        /// Looks up the message matching discoverId on SOP in the captured CC-line list and returns
        /// 1 when objValHelper's SVDM version validation accepts it. It returns 0 when no message
        /// is found, when the validation fails, or when an exception is thrown and logged. The
        /// validation also receives testObj's result object.
        /// </summary>
        private uint GetDPAMVersionFromDiscID(TestCaseDetails testObj, PDValidationHelper objValHelper, ValidateMsgSeq discoverId)
        {
            uint currentSVDMVersion = 0;
            try
            {
                PDMessage vdmRsp = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, discoverId, SOP_TYPE.SOP);
                if (vdmRsp != null)
                {
                    bool bSVDMVersion = objValHelper.ValidationSVDMVersion(testObj.TestResultObject, vdmRsp);
                    if (bSVDMVersion)
                    {
                        currentSVDMVersion = 1;
                    }
                }
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "DPAltModeFactory-> GetDPAMVersion()" + eX);
            }
            return currentSVDMVersion;
        }
        #endregion

        #region HBR-9 CTS
        #region 10_3_13
        /// <summary>
        /// Timing test for tFirstSourceCap and tTypeCSendSourceCap. It is not applicable when the
        /// VIF dynamic power role is DRP, and is then gated by the same device type and plug
        /// capability checks as 10_3_19. Only after that does it configure the tester's responses,
        /// reattach and measure against the VBUS 5 V time.
        /// </summary>
        public bool TC_10_3_13_tFirstSourceCap_tTypeCSrcCapMeasurements(TestCaseDetails testObj)
        {
            bool bTestPass = false;
            try
            {
                PDValidationHelper objValHelper = new PDValidationHelper(this.objConfigHelp);
                VIFOptionalComponentModel voModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                Dictionary<int, VIFComplexType> complexModelDict = voModel.DisplayPort_Product_Summary;
                // Nullable power role; only DRP is excluded, so a null value falls through to the
                // device-type checks.
                Type_C_Power_SRC? powerRole = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Dynamic_Power_Role);
                DP_Alt_Mode_Device_Type objDP_Alt_Device;
                SOP_DP_Capability objDpApplicable;
                DPAM_Version dPAM_Version;

                objValHelper.GetApplicableVIFFields(out objDP_Alt_Device, out objDpApplicable, out dPAM_Version);

                if (powerRole == Type_C_Power_SRC.DRP)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.Dynamic_Power_Role.DeclaredName(),
                        powerRole?.DeclaredName()));
                }
                else
                {
                    if ((objDP_Alt_Device == DP_Alt_Mode_Device_Type.UFP_D_OR_DFP_D) ||
                    objDP_Alt_Device == DP_Alt_Mode_Device_Type.USB_TURNCABLE_DONGLE)
                    {
                        if (objDpApplicable == SOP_DP_Capability.SOP_DP_PLUG || objDpApplicable == SOP_DP_Capability.PLUG_OR_RECPTCLE)
                        {


                            // The tester is detached before its VDM responses are configured and
                            // attached again only after all of them are set, so the new attach
                            // happens with the full configuration in place.
                            Simulate_PDC_Detach(testObj.DisplayName);
                            // Configures the Discover Modes response for SVID 0xFF01; a second
                            // call below configures it again with a different argument set before
                            // the attach.
                            objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xFF01, 1, 1,
                                                                                    0, 1, 0x00,
                                                                                    0x0C, 0);

                            // SVID list for the tester's SVID response as UFP, holding 0xFF01
                            // followed by 0.
                            List<uint> aSVids = new List<uint>();
                            aSVids.Add(0xFF01);
                            aSVids.Add(0);
                            objTester.Configure_SVID_Response_UFP(aSVids);

                            objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xFF01, 3, 1,
                                                                                   0, 1, 0x3F, 0x1F, 0);

                            objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01);

                            // The data role swap request from DFP to UFP comes after every
                            // response is configured and before the attach as dfp.
                            objTester.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DFP_TO_UFP);

                            // A failed attach marks RE_RUN but does not return, so the VBUS time
                            // lookup and the timing check below still run afterwards.
                            bool isAttached = Simulate_PDC_Attach(testObj.TestResultObject, ControllerConfigEnum.dfp);
                            if (!isAttached)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.RE_RUN);
                                testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                            }
                            string sMsg;
                            
                            // Time at which VBUS reached 5 V, looked up in the capture. A value of
                            // 0 or less leads to RE_RUN, with sMsg from the lookup used as the
                            // description.
                            double timeVBUS = GetTimeAtVBUS5V(out sMsg);
                            if (timeVBUS > 0)
                            {
                                // The DP test engine checks the source capability timing against
                                // timeVBUS using the captured CC-line messages and records into
                                // testObj's result.
                                m_DpTestEngine.TC_10_3_12_tFirstSourceCap_and_tTypeCSendSourceCap(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg, timeVBUS);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.RE_RUN);
                                testObj.TestResultObject.UpdateTestDesc(sMsg);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                            testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.SOP_DP_Capablity.DeclaredName(), objDpApplicable.DeclaredName()));
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DPDgctype.DeclaredName(), objDP_Alt_Device.DeclaredName()));
                    }
                }
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "DPAltModeFactory-> TC_10_3_13_tFirstSourceCap_tTypeCSrcCapMeasurements()" + eX);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bTestPass;
        }
        #endregion

        #region TC_10_3_20
        /// <summary>
        /// Pin assignment test for a receptacle. The applicable device types are UFP_D_OR_DFP_D and
        /// USB_ONLY_DEVICE, and the applicable capabilities are SOP_DP_PLUG and
        /// RECPTCLE_IN_REPEATER_CABLE_OR_DOCK; any other combination sets NOT_APPLICABLE.
        /// </summary>
        public bool TC_10_3_20_Proper_Pin_Assignment_Selection_DFP_UFP_Connected_To_Receptacle(TestCaseDetails testObj)
        {
            bool bTestPass = false;
            try
            {
                PDValidationHelper objValHelper = new PDValidationHelper(this.objConfigHelp);
                DP_Alt_Mode_Device_Type objDP_Alt_Device;
                SOP_DP_Capability objDpApplicable;
                DPAM_Version dPAM_Version;

                objValHelper.GetApplicableVIFFields(out objDP_Alt_Device, out objDpApplicable, out dPAM_Version);


                if ((objDP_Alt_Device == DP_Alt_Mode_Device_Type.UFP_D_OR_DFP_D) ||
                    objDP_Alt_Device == DP_Alt_Mode_Device_Type.USB_ONLY_DEVICE)
                {
                    if (objDpApplicable == SOP_DP_Capability.SOP_DP_PLUG || objDpApplicable == SOP_DP_Capability.RECPTCLE_IN_REPEATER_CABLE_OR_DOCK)
                    {
                        TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject);
                        objTestComm.GetMsgCount(1);

                        bool bFlipDetect = false;
                        // false selects the check variant shared with 10_3_21; when it returns
                        // false, none of the runs below happen.
                        bFlipDetect = ValidateDUTVideoSink_SourceCheck(testObj, false);

                        if (bFlipDetect)
                        {

                            ValidateMsgSeq discoverId = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.INITIATORS, false, 0, SOP_TYPE.SOP, 0, MsgType.Vendor_Defined);

                            uint discovIDVersion = GetDPAMVersionFromDiscID(testObj, objValHelper, discoverId);
                            // Note handed to each run so that its outcome carries the
                            // applicability caveat about video sinks on Type-C receptacles.
                            string msg = "This test case is only applicable to DP Alt Mode video sinks implemented on Type-C receptacles. Ignore failure if dut does not fall under this catagory";

                            // Three runs labelled 1 to 3 through the _20 helper, each with true
                            // and the note. The third argument is 0x01 in every run, whereas
                            // 10_3_19 and 10_3_21 pass 0x00.
                            Execute_DFP_Bringup_With_Pin_Assignments_20(0x1C, 0x00, 0x01, "1", testObj, discovIDVersion, true, msg);
                            Execute_DFP_Bringup_With_Pin_Assignments_20(0x1C, 0x01, 0x01, "2", testObj, discovIDVersion, true, msg);
                            Execute_DFP_Bringup_With_Pin_Assignments_20(0x14, 0x00, 0x01, "3", testObj, discovIDVersion, true, msg);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.SOP_DP_Capablity.DeclaredName(), objDpApplicable.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DPDgctype.DeclaredName(), objDP_Alt_Device.DeclaredName()));
                }
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "DPAltModeFactory-> TC_10_3_13_Proper_Pin_Assignment_Selection_DFP_UFP_Connected_To_Receptacle()" + eX);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bTestPass;
        }
        #endregion

        #region TC_10_3_21
        /// <summary>
        /// Same applicability rules as 10_3_20, but the tester requests a data role swap from DFP
        /// to UFP before the DFP bring-up, and GetMsgCount is not called before the check.
        /// </summary>
        public bool TC_10_3_21_Proper_Pin_Assignment_Selection_DFP_UFP_Connected_To_Plug(TestCaseDetails testObj)
        {
            bool bTestPass = false;
            try
            {
                PDValidationHelper objValHelper = new PDValidationHelper(this.objConfigHelp);
                DP_Alt_Mode_Device_Type objDP_Alt_Device;
                SOP_DP_Capability objDpApplicable;
                DPAM_Version dPAM_Version;

                objValHelper.GetApplicableVIFFields(out objDP_Alt_Device, out objDpApplicable, out dPAM_Version);


                if ((objDP_Alt_Device == DP_Alt_Mode_Device_Type.UFP_D_OR_DFP_D) ||
                    objDP_Alt_Device == DP_Alt_Mode_Device_Type.USB_ONLY_DEVICE)
                {
                    if (objDpApplicable == SOP_DP_Capability.SOP_DP_PLUG || objDpApplicable == SOP_DP_Capability.RECPTCLE_IN_REPEATER_CABLE_OR_DOCK)
                    {
                        objTester.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DFP_TO_UFP);
                        TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject);

                        bool bFlipDetect = false;
                        bFlipDetect = ValidateDUTVideoSink_SourceCheck(testObj, false);
                        if (bFlipDetect)
                        {
                            ValidateMsgSeq discoverId = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.INITIATORS, false, 0, SOP_TYPE.SOP, 0, MsgType.Vendor_Defined);

                            uint discovIDVersion = GetDPAMVersionFromDiscID(testObj, objValHelper, discoverId);
                            string msg = "This test casse is only applicable to DP Alt Mode video sinks implemented on Type-C receptacles. Ignore failure if dut does not fall under this catagory";
                            // Four runs through the _21 helper, using the same first three
                            // argument sets as 10_3_19, plus true and the applicability note.
                            Execute_DFP_Bringup_With_Pin_Assignments_21(0x0C, 0x00, 0x00, "1", testObj, discovIDVersion, true, msg);
                            Execute_DFP_Bringup_With_Pin_Assignments_21(0x0C, 0x01, 0x00, "2", testObj, discovIDVersion, true, msg);
                            Execute_DFP_Bringup_With_Pin_Assignments_21(0x04, 0x00, 0x00, "3", testObj, discovIDVersion, true, msg);
                            Execute_DFP_Bringup_With_Pin_Assignments_21(0x10, 0x00, 0x00, "4", testObj, discovIDVersion, true, msg);

                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.SOP_DP_Capablity.DeclaredName(), objDpApplicable.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DPDgctype.DeclaredName(), objDP_Alt_Device.DeclaredName()));
                }
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "DPAltModeFactory-> TC_10_3_14_Proper_Pin_Assignment_Selection_DFP_UFP_Connected_To_Plug()" + eX);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bTestPass;
        }

        #endregion 
        #endregion

        #region PD CTS
        #region Report Validation
        /// <summary>
        /// Searches from StartIndex for a PS_RDY on SOP and checks the Vconn channel average around
        /// it, then adds a child result named "Vconn Measurement" to ObjTesCase. The sample time is
        /// the message start time plus 0.025, so a PS_RDY at 1.200 s is sampled at 1.225 s. The
        /// inclusive 3.0–5.5 V window decides PASS or FAIL: 3.0 passes and 5.51 fails. A missing
        /// PS_RDY gives INFORMATION.
        /// </summary>
        public void Validate_PsRdy(TestCaseHelper.PDTestResult ObjTesCase, int StartIndex)
        {

            PDTestResult testObj = new PDTestResult("Vconn Measurement", "");
            try
            {
                ValidateMsgSeq receivedMessages = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Vconn_Measurement);
                PDMessage psReadyMsg = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, receivedMessages, StartIndex);
                if (psReadyMsg != null)
                {
                    double time = psReadyMsg.dStartTime + .025;
                    // Average of the Vconn channel taken at the computed time with a 0.05 width,
                    // as accepted by RTDataManager.GetAverageValue.
                    double VconnVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, time, 0.05);
                    testObj.MapPacketDetails(time, null);
                    if (VconnVoltage >= 3.0 && VconnVoltage <= 5.5)
                    {
                        testObj.UpdateTestDesc("Measured Vconn voltage :" + VconnVoltage + "  is within the expected limit [3.0 - 5.5]V, at time : " + time + "s");
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.UpdateTestDesc("Measured Vconn voltage :" + VconnVoltage + "  is not within the expected limit [3.0 - 5.5]V, at time : " + time + "s");
                        testObj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    testObj.UpdateTestDesc("Tester failed to send PS_RDY message");
                    testObj.UpdateTestResult(TestResult.INFORMATION);
                }

                // The child result is added only when no exception occurs; on an exception the
                // parent ObjTesCase itself is set to INFORMATION instead.
                ObjTesCase.AddTest(testObj);
            }
            catch (Exception eX)
            {
                ObjTesCase.UpdateTestResult(TestResult.INFORMATION);
                ObjTesCase.UpdateTestDesc("Unexpected sequence, Check the protocol capture and confrim the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "Validate_PsRdy -->>" + eX);
            }
        }

        /// <summary>
        /// Checks the UUT's answer to a tester Vconn_Swap. MsgIndex is the message count taken
        /// before the swap was sent, so the request is searched from MsgIndex - 1 and responses
        /// from MsgIndex. An ACCEPT not sent by the tester is a FAIL and is followed by the PS_RDY
        /// Vconn check; no such ACCEPT is a PASS. For example, with 40 messages captured before
        /// sending, the request search starts at 39 and the scan covers index 40 to the end of the
        /// list.
        /// </summary>
        public void Validate_VconnSwap(int MsgIndex, TestCaseHelper.PDTestResult testObj)
        {
            try
            {
                bool bIfAcceptResponseFound = false;
                bool bVconnPresent = false;
                int Index = 0;
                ValidateMsgSeq receivedMessages = new ValidateMsgSeq(MsgType.VCONN_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Vconn_Measurement);
                PDMessage psReadyMsg = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, receivedMessages, MsgIndex - 1);
                if (psReadyMsg != null)
                {
                    // Scans in capture order and stops at the first ACCEPT from the UUT; other
                    // message types and tester messages in between are skipped.
                    for (int Count = MsgIndex; Count < objTestComm.m_StrmSrv.GetCCLineMsg.Count; Count++)
                    {
                        if (objTestComm.m_StrmSrv.GetCCLineMsg[Count].msgType == MsgType.ACCEPT && objTestComm.m_StrmSrv.GetCCLineMsg[Count].IsTesterMsg == false)
                        {
                            bIfAcceptResponseFound = true;
                            // Index takes MsgIndex, not Count, so the PS_RDY search starts at the
                            // same point as this scan.
                            Index = MsgIndex;
                            testObj.MapPacketDetails(objTestComm.m_StrmSrv.GetCCLineMsg[Count], null);
                            break;
                        }
                    }
                    if (bIfAcceptResponseFound)
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("UUT response to Vconn_Swap is Accept");
                        // Validate_PsRdy adds its Vconn measurement as a child of testObj after
                        // the FAIL has been set here; that child can pass even though testObj
                        // stays FAIL.
                        Validate_PsRdy(testObj, Index);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.PASS);
                        testObj.UpdateTestDesc("UUT response to Vconn_Swap is not Accept");
                    }
                }
                else
                {
                    // The request itself was not found in the capture, so nothing about the
                    // response is judged and the result is INFORMATION.
                    testObj.UpdateTestDesc("Tester failed to initiate the Vconn_Swap");
                    testObj.UpdateTestResult(TestResult.INFORMATION);
                }
            }
            catch (Exception eX)
            {
                // Exceptions are only logged; testObj is left as it was set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "Validate_VconnSwap -->>" + eX);
            }
        }
        #endregion

        #region Power provider rdr(PS Provider)          
        /// <summary>
        /// Takes the current message count before sending Vconn_Swap, so that Validate_VconnSwap
        /// only considers messages captured afterwards. The 500 wait and the packet read come
        /// between the send and the validation, so the UUT's response is read from the capture
        /// before it is judged.
        /// </summary>
        public void Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry(TestCaseHelper.PDTestResult ObjtestCase)
        {
            try
            {
                int count = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                objTester.SendCommand(new PDCommandParameter(MsgType.VCONN_Swap, SOP_TYPE.SOP, VDM_CMD.Attention, 0));
                objTestComm.WaitFor(500);
                Read_All_Packets_Dynamic_Delay(360, 6);
                Validate_VconnSwap(count, ObjtestCase);
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry -->>" + eX);
            }
        }
        /// <summary>
        /// Same sequence as the Before variant: take the message count, send Vconn_Swap on SOP,
        /// wait, read packets, then validate into ObjtestCase.
        /// </summary>
        public void Receptacle_Power_Provider_Vconn_Swap_Response_After_DP_Alt_Mode_Entry(TestCaseHelper.PDTestResult ObjtestCase)
        {
            try
            {
                int count = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                objTester.SendCommand(new PDCommandParameter(MsgType.VCONN_Swap, SOP_TYPE.SOP, VDM_CMD.Attention, 0));
                objTestComm.WaitFor(500);
                Read_All_Packets_Dynamic_Delay(360, 6);
                Validate_VconnSwap(count, ObjtestCase);
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry -->>" + eX);
            }
        }
        /// <summary>
        /// Reattaches the tester between the PD 3.0 and PD 2.0 passes of 10_3_15. The controller is
        /// disabled, the tester message revision is set to 2.0 while it is disabled, and the tester
        /// is then configured as dfp and afterwards as DFP_without_Src_Caps. Packets are read after
        /// each controller step; exceptions are only logged.
        /// </summary>
        public void AttachDetach()
        {
            try
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.disable);
                Read_All_Packets_Dynamic_Delay(360, 6);
                objTester.SetTesterMsgRevNum((byte)PD_Spec_Revision.Version2_0, true);
                objTester.SetControllerConfiguration(ControllerConfigEnum.dfp);
                Read_All_Packets_Dynamic_Delay(360, 6);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_without_Src_Caps);
                Read_All_Packets_Dynamic_Delay(360, 6);
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "AttachDetach -->>" + eX);
            }
        }
        /// <summary>
        /// Vconn_Swap test before DP Alt Mode entry. After a PD contract as dfp with default Rp,
        /// GetPD_Rev decides the passes: a 3.0 UUT is tested at 3.0, reattached through
        /// AttachDetach and tested again at 2.0, while any other revision gets a single 2.0 pass.
        /// If GetPD_Rev fails, no child results are added; a failed contract gives RE_RUN.
        /// </summary>
        public bool TC_10_3_15_Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry(TestCaseHelper.TestCaseDetails testObj)
        {
            bool status = false;
            try
            {
                // Sets the tester message revision to 3.0 before the contract; each pass below
                // sets the revision again explicitly before it sends its Vconn_Swap.
                objTester.SetTesterMsgRevNum((byte)PD_Spec_Revision.Version3_0, false);
                // The CC1, CC2, CC1_RA and CC2_RA channels are passed to the contract simulation
                // together with a REQUEST configuration and the display name.
                ReturnStatus returnStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.dfp, RpValue.DEF,
                                                     null, new Configure_PDC(MsgType.REQUEST), testObj.DisplayName.ToString(),
                                                     false, new List<LSADC_Channel>() { LSADC_Channel.CC1, LSADC_Channel.CC2, LSADC_Channel.CC1_RA, LSADC_Channel.CC2_RA }, true); ;

                if (returnStatus.Status)
                {
                    List<PDMessage> pdmsg = objTestComm.m_StrmSrv.GetCCLineMsg;
                    // Starting value handed by ref to GetPD_Rev, whose value afterwards selects
                    // between the two-pass and single-pass branches.
                    PD_Spec_Revision ObjPd_spec_rev = PD_Spec_Revision.Version2_0;
                    bool bVersionSuccess = GetPD_Rev(testObj.TestResultObject, ref ObjPd_spec_rev);
                    if (bVersionSuccess == true)
                    {
                        if (ObjPd_spec_rev == PD_Spec_Revision.Version3_0)
                        {
                            PDTestResult testObjDescription = new PDTestResult("PD revision capable", "");
                            testObjDescription.UpdateTestResult(TestResult.INFORMATION);
                            testObjDescription.UpdateTestDesc("UUT is PD2 & PD3 capable");
                            testObj.TestResultObject.AddTest(testObjDescription);
                            PDTestResult TestPD30 = new PDTestResult("Validate in PD3.0 Mode ", "");
                            objTester.SetTesterMsgRevNum((byte)PD_Spec_Revision.Version3_0, false);
                            PDTestResult TestVconn30 = new PDTestResult("Tester Sends Vconn_Swap", "");
                            Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry(TestVconn30);
                            TestPD30.AddTest(TestVconn30);
                            // AttachDetach runs between the two passes, so the 2.0 pass starts
                            // after a new attach with the tester at revision 2.0.
                            AttachDetach();
                            PDTestResult TestPD20 = new PDTestResult("Validate in PD2.0 Mode ", "");
                            objTester.SetTesterMsgRevNum((byte)PD_Spec_Revision.Version2_0, true);
                            PDTestResult TestVconn20 = new PDTestResult("Tester Sends Vconn_Swap", "");
                            Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry(TestVconn20);
                            TestPD20.AddTest(TestVconn20);
                            // Both pass containers are attached to the test result only after both
                            // passes have run, with TestPD30 first.
                            testObj.TestResultObject.AddTest(TestPD30);
                            testObj.TestResultObject.AddTest(TestPD20);
                        }
                        else
                        {
                            // PD 2.0-only branch: the description and the single Vconn_Swap result
                            // are added directly to the test result, with no pass container around
                            // them.
                            PDTestResult testObjDescription = new PDTestResult("PD revision capable", "");
                            testObjDescription.UpdateTestResult(TestResult.INFORMATION);
                            testObjDescription.UpdateTestDesc("UUT is a PD2 capable");
                            objTester.SetTesterMsgRevNum((byte)PD_Spec_Revision.Version2_0, true);
                            PDTestResult TestVconn20 = new PDTestResult("Tester Sends Vconn_Swap", "");
                            Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry(TestVconn20);
                            testObj.TestResultObject.AddTest(testObjDescription);
                            testObj.TestResultObject.AddTest(TestVconn20);
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.RE_RUN);
                    testObj.TestResultObject.UpdateTestDesc("PD Contract Fail, Check the protocol capture and re-run!");
                }
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_TOTAL, "TC_10_3_15_Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry -->>" + eX);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return status;
        }
        #endregion
        #endregion
    }

}
