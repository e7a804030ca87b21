/*
 * Runs DisplayPort Alternate Mode checks where the unit under test acts as UFP_U, plus two helpers
 * that decide whether the unit counts as a DP video source or sink. Each test method first reads
 * the DP device type and DP capability from the VIF through PDValidationHelper. If either value
 * does not fit, the method records NA; otherwise it programs the tester's VDM replies between a
 * simulated detach and attach. Most methods then pass the captured CC line messages to
 * m_DpTestEngine, which gives the verdict. Results and descriptions are written to
 * testObj.TestResultObject, and every test method ends by calling objTestComm.Stop_Service.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        #region Methods

        /// <summary>
        /// This Method is used to execute "TC_10_3_13_DisplayPort_Not_Connected_At_UFP_U_Then_Connected". 
        /// Checks does the UFP_U keep track of whether the DisplayPorttM session can be supported when it gets connected at a later stage.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_13_DisplayPort_Not_Connected_At_UFP_U_Then_Connected(TestCaseDetails testObj)
        {
            // The verdict is written to testObj.TestResultObject, and nothing in this method sets
            // this flag to true, so callers should read the result object rather than the return
            // value.
            bool result = false;
            try
            {
                // A helper is built for each call on the shared objConfigHelp; here it is used
                // only to read the VIF fields below.
                PDValidationHelper objValidationHelp = new PDValidationHelper(objConfigHelp);

                DP_Alt_Mode_Device_Type eDP_Alt_Mode_Device_Type;
                SOP_DP_Capability eDP_Source_Capability;
                DPAM_Version eDPAMversion;
                // Fills the three VIF-derived values; the branches below look only at device type
                // and DP capability.
                objValidationHelp.GetApplicableVIFFields(out eDP_Alt_Mode_Device_Type, out eDP_Source_Capability, out eDPAMversion);

                // First applicability gate: only a UFP_D or Both_DRP device type runs the test;
                // every other type falls to the NA branch, which reports the type's declared name.
                if (eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D || eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both_DRP)
                {
                    // Second gate on DP capability: only Sink_Only_DFP_D_Capable and
                    // Both_DFP_D_and_UFP_D_Capable continue; any other capability records NA with
                    // its declared name.
                    if (eDP_Source_Capability == SOP_DP_Capability.Sink_Only_DFP_D_Capable || eDP_Source_Capability == SOP_DP_Capability.Both_DFP_D_and_UFP_D_Capable)
                    {
                        // All tester setup from here to the attach happens while detached, so the
                        // next attach is the first contract that runs with these replies.
                        Simulate_PDC_Detach(testObj.DisplayName);

                        objTester.SendDRSwap(DR_SWAP_ENUM.ATS_REQUESTED);

                        // 0xFF01 is the DisplayPort SVID the tester advertises in its SVID reply;
                        // the list is passed as built, including its second, zero entry.
                        List<uint> lstSVIDs = new List<uint>() { 0xFF01, 0x0 };
                        objTester.Configure_SVID_Response_UFP(lstSVIDs);

                        // Discover Modes reply for the DP SVID. TC_10_3_15 uses the same
                        // arguments, while TC_10_3_16 replaces only the second argument with a
                        // value derived from the unit's status.
                        objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xff01, 3, 1, 0, 1, 0x3f, 0x1f, 0);

                        objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xff01);

                        // All four DPSW configuration flags are set true; in this test this
                        // happens after the DR swap and the other VDM replies, but before the
                        // Status and Attention setup.
                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);

                        // The Status reply here and the Attention below share the SVID and most
                        // arguments, but differ in the second (0x0 vs 0x2) and eighth (0 vs 1).
                        // The nine leading Attention values reappear as the Status reply in
                        // TC_10_3_17.
                        objTester.ConfigureDpAltModeStatus_Response_UFP(0xff01, 0x0, 0, 1, 0x0, 0, 0, 0, 0);

                        objTester.ConfigureDpAltModeAttention(0xff01, 0x2, 0, 1, 0, 0, 0, 1, 0x0, true, true);

                        // Attach runs the PD contract. A false return means no contract, so the DP
                        // checks are skipped and FAIL is recorded instead.
                        bool bAttach = Simulate_PDC_Attach(testObj.TestResultObject);
                        // On success, this test hands the engine the full GetCCLineMsg list,
                        // whereas TC_10_3_16 and TC_10_3_17 pass a slice that starts at
                        // m_PrevMsgind.
                        if (!bAttach)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                            m_DpTestEngine.TC_10_3_13_DisplayPort_Not_Connected(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                    }
                    else
                    {
                        // Partner already is having receptacle and cable connected ie., required capability
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        // The NA description names the capability that failed the gate, so the
                        // report shows why the test was skipped.
                        testObj.TestResultObject.UpdateTestDesc($"DP_Capability : {eDP_Source_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    // Same reporting for a device type that failed the first gate.
                    testObj.TestResultObject.UpdateTestDesc($"DP_Alt_Mode_Device_Type : {eDP_Alt_Mode_Device_Type.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                // Any exception is only logged. The test result keeps whatever was recorded before
                // the throw, and control still reaches Stop_Service below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DPAltModeFactory-> TC_10_3_5_DisplayPort_Not_Connected_At_UFP_U_Then_Connected(){ex}");
            }
            // Reached on every path of this method, including after an exception, so the service
            // is stopped exactly once.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }

        /// <summary>
        /// This Method is used to execute "10.3.19 - Proper Status Update Message Sent When Connection State is Changed" test case.
        /// Confirms if the UFP_U sends a Status Update to the connected DFP_U device when the Connection State bit in the VDOstatus is changed 
        /// without any other change in the other bits within the VDO
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_14_Status_Update(TestCaseDetails testObj)
        {
            // As in TC_10_3_13, the outcome lives on TestResultObject and this flag stays false.
            bool result = false;
            try
            {
                PDValidationHelper objValidationHelp = new PDValidationHelper(objConfigHelp);

                DP_Alt_Mode_Device_Type eDP_Alt_Mode_Device_Type;
                SOP_DP_Capability eDP_Source_Capability;
                DPAM_Version eDPAMversion;
                // Same two-gate applicability check as the other tests; the DPAM version is read
                // but the gates test only type and capability.
                objValidationHelp.GetApplicableVIFFields(out eDP_Alt_Mode_Device_Type, out eDP_Source_Capability, out eDPAMversion);

                if (eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D || eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both_DRP)
                {
                    if (eDP_Source_Capability == SOP_DP_Capability.Sink_Only_DFP_D_Capable || eDP_Source_Capability == SOP_DP_Capability.Both_DFP_D_and_UFP_D_Capable)
                    {
                        // Unlike TC_10_3_13, the DPSW configuration is applied before the detach
                        // rather than after it.
                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);
                        Simulate_PDC_Detach(testObj.DisplayName);

                        List<uint> lstSVIDs = new List<uint>() { 0xFF01, 0x0 };
                        // Only the SVID reply and the Enter Mode reply are configured in this
                        // method; the Discover Modes and Status replies are not set here.
                        objTester.Configure_SVID_Response_UFP(lstSVIDs);

                        objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xff01);

                        // The DR swap request comes after the VDM replies here, whereas TC_10_3_13
                        // issues it right after the detach.
                        objTester.SendDRSwap(DR_SWAP_ENUM.ATS_REQUESTED);

                        // A failed contract records FAIL and skips the engine check, as in the
                        // other tests.
                        bool bAttach = Simulate_PDC_Attach(testObj.TestResultObject);
                        // On success, the engine receives the full live CC message list.
                        if (!bAttach)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                            m_DpTestEngine.TC_10_3_14_Status_Update(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                    }
                    else
                    {
                        // Partner already is having receptacle and cable connected ie., required capability
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc($"DP_Capability : {eDP_Source_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc($"DP_Alt_Mode_Device_Type : {eDP_Alt_Mode_Device_Type.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to Stop_Service.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DPAltModeFactory-> TC_10_3_14_Status_Update(){ex}");
            }
            // Single shutdown point for every path of this test.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }

        /// <summary>
        /// This Method is used to Execute "TC_10_3_2_Status_Update_Port_Resolution" test case. 
        /// Confirms if the UFP_U sends a Status Update to the connected DFP_U device when the Port Connection State bit in the VDOstatus is changed and does not send the updated status.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_15_Status_Update_Port_Resolution(TestCaseDetails testObj)
        {
            // Outcome reported through TestResultObject; this flag stays false.
            bool result = false;
            try
            {
                PDValidationHelper objValidationHelp = new PDValidationHelper(objConfigHelp);

                DP_Alt_Mode_Device_Type eDP_Alt_Mode_Device_Type;
                SOP_DP_Capability eDP_Source_Capability;
                DPAM_Version eDPAMversion;
                objValidationHelp.GetApplicableVIFFields(out eDP_Alt_Mode_Device_Type, out eDP_Source_Capability, out eDPAMversion);

                if (eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D || eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both_DRP)
                {
                    if (eDP_Source_Capability == SOP_DP_Capability.Sink_Only_DFP_D_Capable || eDP_Source_Capability == SOP_DP_Capability.Both_DFP_D_and_UFP_D_Capable)
                    {

                        // Detach first so every reply below is in place before the reattach.
                        Simulate_PDC_Detach(testObj.DisplayName);

                        // Passed below as the single attribute value of the tester's Status reply
                        // (the two-argument overload), not to the Discover Modes reply.
                        uint uiVDM_DISCOV_MODE_STRUCTURE_VDOAttributes = 0x19B;

                        List<uint> lstSVIDs = new List<uint>() { 0xFF01, 0x0 };
                        objTester.Configure_SVID_Response_UFP(lstSVIDs);

                        // Same Discover Modes arguments as in TC_10_3_13.
                        objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xff01, 3, 1, 0, 1, 0x3f, 0x1f, 0);

                        objTester.ConfigureDpAltModeStatus_Response_UFP(0xff01, uiVDM_DISCOV_MODE_STRUCTURE_VDOAttributes);

                        objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xff01);

                        // Here the DR swap and DPSW configuration come after all VDM replies,
                        // which is the last setup done before the attach.
                        objTester.SendDRSwap(DR_SWAP_ENUM.ATS_REQUESTED);

                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);

                        // Without a contract the port-resolution check cannot run, so FAIL is
                        // recorded instead.
                        bool bAttach = Simulate_PDC_Attach(testObj.TestResultObject);
                        if (!bAttach)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                            m_DpTestEngine.TC_10_3_15_Status_Update_Port_Res(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                    }
                    else
                    {
                        // Partner already is having receptacle and cable connected ie., required capability
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc($"DP_Capability : {eDP_Source_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc($"DP_Alt_Mode_Device_Type : {eDP_Alt_Mode_Device_Type.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                // Logged only; execution continues to Stop_Service.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DPAltModeFactory-> TC_10_3_7_Status_Update_Port_Resolution(){ex}");
            }
            // Stops the service on every path that reaches the end of the method.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }

        /// <summary>
        /// Protection Test Case Check whether the mode is entered even when the DFP_D Device is Not capable of connecting to a 
        /// Connector with the UFP_U device providing the Pin Assignments that DisplayPortTM Sink is capable of supporting.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>

        public bool TC_10_3_16_DP_Mode_Not_Compatible(TestCaseDetails testObj)  //mode_not_compatible
        {
            // Outcome goes to TestResultObject; the flag stays false on every path, including the
            // early NA returns.
            bool result = false;
            try
            {
                PDValidationHelper objValidationHelp = new PDValidationHelper(objConfigHelp);

                DP_Alt_Mode_Device_Type eDP_Alt_Mode_Device_Type;
                SOP_DP_Capability eDP_Source_Capability;
                DPAM_Version eDPAMversion;
                objValidationHelp.GetApplicableVIFFields(out eDP_Alt_Mode_Device_Type, out eDP_Source_Capability, out eDPAMversion);

                if (eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D || eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both_DRP)
                {
                    if (eDP_Source_Capability == SOP_DP_Capability.Sink_Only_DFP_D_Capable || eDP_Source_Capability == SOP_DP_Capability.Both_DFP_D_and_UFP_D_Capable)
                    {

                        // Brings up a DFP session first so the unit's own DP Status Update can be
                        // captured. Its outcome is not checked here; the message lookup below
                        // decides whether to continue.
                        TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject);

                        uint uiPinAssignments;

                        // Searches the CC log for a DP Status Update VDM of the UFP_U DisplayPort
                        // kind. A null result means the unit sent none, which ends the test as NA.
                        ValidateMsgSeq vSeq = new ValidateMsgSeq(VDM_CMD.DP_Status_Update, VDM_CMD_Type.UFP_U_DSPLYPORT);
                        PDMessage Resp = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, vSeq);
                        if (Resp != null)
                        {
                            // Copies the packet details of the found Status Update into the result
                            // for the report.
                            testObj.TestResultObject.MapPacketDetails(Resp, testObj.TestResultObject, null, false, "");
                            PDOElement enable_ar_connected_bit = new PDOElement();
                            // Reads the DFP_D connected field from the second data object
                            // (PdoList[1]). A message with fewer than two objects throws here, and
                            // the exception lands in the catch.
                            UsbPDHelper.TryGetHeaderMsgElement(Resp.PdoList[1], PDOEnum.STATUS_UPDT_DFP_D_CONNECTED_BIT, out enable_ar_connected_bit);
                            // Maps the connected field to the pin-assignment value for the next
                            // Discover Modes reply: 0 gives 0, 1 gives 2, 2 gives 1. For example,
                            // a unit reporting 1 gets a reply carrying 2 where TC_10_3_13 uses 3.
                            if (enable_ar_connected_bit.ParamValue == 0)
                                uiPinAssignments = 0;
                            else if (enable_ar_connected_bit.ParamValue == 1)
                                uiPinAssignments = 2;
                            else
                                uiPinAssignments = 1;
                            // A value of 3 ends the test as NA before any reattach. Stop_Service
                            // is called here because this return skips the call at the end of the
                            // method.
                            if (enable_ar_connected_bit.ParamValue == 3)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                testObj.TestResultObject.UpdateTestDesc("DUT enabled DFP_UFP ar connected bit in Status message.");
                                objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
                                return false;
                            }
                        }
                        else
                        {
                            // No Status Update from the unit means the test cannot be set up, so
                            // it is marked NA.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                            testObj.TestResultObject.UpdateTestDesc("DUT not initiated Status message.");
                            // This early exit stops the service itself, since the shared
                            // Stop_Service at the end is not reached.
                            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }


                        // Takes the stream service's CC message list to give to the engine as the
                        // earlier capture, alongside the post-contract slice below.
                        List<PDMessage> lstOut = objTestComm.m_StrmSrv.GetCCLineMsg;
                        objTestComm.GetMsgCount(1);
                        // Detach with the default controller config and a false final flag, the
                        // same form TC_10_3_17 uses.
                        Simulate_PDC_Detach(testObj.DisplayName, null, null, default(ControllerConfigEnum), false);
                        // Only the second argument differs from the reply in TC_10_3_13; it
                        // carries the pin-assignment value mapped from the unit's status above.
                        objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xff01, uiPinAssignments, 1, 0, 1, 0x3f, 0x1f, 0);

                        bool bAttach = Simulate_PDC_Attach(testObj.TestResultObject);
                        // Takes messages from m_PrevMsgind to the end of the log; for example,
                        // with m_PrevMsgind 40 and 55 messages it takes 15. This runs before
                        // bAttach is checked, and an m_PrevMsgind beyond Count makes GetRange
                        // throw into the catch.
                        List<PDMessage> PostContract_messages = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind, objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
                        // A failed contract records FAIL; otherwise the engine compares the
                        // earlier list with the post-contract slice.
                        if (!bAttach)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                            m_DpTestEngine.TC_10_3_8_DP_Mode_Device_Not_Compatible(testObj.TestResultObject, lstOut, PostContract_messages);
                    }
                    else
                    {
                        // Partner already is having receptacle and cable connected ie., required capability
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc($"DP_Capability : {eDP_Source_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc($"DP_Alt_Mode_Device_Type : {eDP_Alt_Mode_Device_Type.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                // Logs and falls through, so the service is still stopped below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DPAltModeFactory-> TC_10_3_8_DP_Mode_Not_Compatible(){ex}");
            }
            // Shared shutdown for paths that did not return early.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }


        // DisplayPort Configuration Test Case Validate that UUT configures correctly using Config Message.
        public bool TC_10_3_17_Displayport_Configure(TestCaseDetails testObj)
        {
            // Outcome reported on TestResultObject; this flag stays false.
            bool result = false;
            try
            {
                PDValidationHelper objValidationHelp = new PDValidationHelper(objConfigHelp);


                DP_Alt_Mode_Device_Type eDP_Alt_Mode_Device_Type;
                SOP_DP_Capability eDP_Source_Capability;
                DPAM_Version eDPAMversion;
                objValidationHelp.GetApplicableVIFFields(out eDP_Alt_Mode_Device_Type, out eDP_Source_Capability, out eDPAMversion);

                if (eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D || eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both_DRP)
                {
                    if (eDP_Source_Capability == SOP_DP_Capability.Sink_Only_DFP_D_Capable || eDP_Source_Capability == SOP_DP_Capability.Both_DFP_D_and_UFP_D_Capable)
                    {
                        // DFP bring-up comes first so the unit's Status Update can be found in the
                        // CC log.
                        TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject);

                        uint uiPinAssignments = 0;
                        ValidateMsgSeq vSeq = new ValidateMsgSeq(VDM_CMD.DP_Status_Update, VDM_CMD_Type.UFP_U_DSPLYPORT);
                        // The test continues only if a DP Status Update from the unit is found in
                        // the log.
                        PDMessage Resp = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, vSeq);
                        if (Resp != null)
                        {
                            PDOElement enable_ar_connected_bit = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(Resp.PdoList[1], PDOEnum.STATUS_UPDT_DFP_D_CONNECTED_BIT, out enable_ar_connected_bit);
                            if (enable_ar_connected_bit.ParamValue == 1)
                                uiPinAssignments = 2;
                            else if (enable_ar_connected_bit.ParamValue == 1)
                                uiPinAssignments = 1;
                            else
                                uiPinAssignments = 3;
                        }
                        else
                        {
                            // No Status Update ends the test as NA, with its own Stop_Service call
                            // before returning.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                            testObj.TestResultObject.UpdateTestDesc("DUT not initiated Status message.");
                            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }
                        objTestComm.GetMsgCount(1);
                        // Same detach form as TC_10_3_16, followed by pauses through WaitFor(1000)
                        // on both sides of the Status reply setup.
                        Simulate_PDC_Detach(testObj.DisplayName, null, null, default(ControllerConfigEnum), false);
                        objTestComm.WaitFor(1000);

                        // The tester's Status reply uses the same nine values as the Attention set
                        // up in TC_10_3_13 (second argument 0x2, eighth 1).
                        objTester.ConfigureDpAltModeStatus_Response_UFP(0xff01, 0x2, 0, 1, 0x0, 0, 0, 0x1, 0x0);
                        objTestComm.WaitFor(1000);
                        bool bAttach = Simulate_PDC_Attach(testObj.TestResultObject);
                        // Post-contract slice from m_PrevMsgind to the end, taken before bAttach
                        // is checked; an index past Count throws into the catch.
                        List<PDMessage> PostContract_messages = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind, objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
                        if (!bAttach)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                        {
                            // After a good contract, the unit's Discover Identity reply is looked
                            // up in the full CC log rather than in the slice.
                            ValidateMsgSeq vSeqDiscovID = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.UFP_U_DSPLYPORT);
                            PDMessage VerDisocvResp = objValidationHelp.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, vSeqDiscovID);
                            if (VerDisocvResp != null)
                            {
                                // The SVDM version verdict is passed with the post-contract slice
                                // to the engine's field checks for the Configure exchange.
                                bool bVersionResult = objValidationHelp.ValidationSVDMVersion(testObj.TestResultObject, VerDisocvResp);
                                m_DpTestEngine.TC_10_3_17_Field_Checks_DisplayPort_Configure(testObj.TestResultObject, PostContract_messages, bVersionResult);
                            }
                        }
                    }
                    else
                    {
                        // Partner already is having receptacle and cable connected ie., required capability
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc($"DP_Capability : {eDP_Source_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc($"DP_Alt_Mode_Device_Type : {eDP_Alt_Mode_Device_Type.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                // Logged only; the flow continues to Stop_Service.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DPAltModeFactory-> TC_10_3_9_Displayport_Configure(){ex}");
            }
            // Stops the service for every path that did not return early.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }

        /// <summary>
        /// Decides from static VIF port elements whether the unit qualifies for a test. With
        /// VideoSource_Validation true it reads UUT_Port_Present; otherwise it reads
        /// UFP_Dev_Present. ON returns true, while null or OFF records NA with a skip message and
        /// returns false.
        /// </summary>
        public bool ValidateDUTVideoSink_SourceCheck(TestCaseDetails testObj, bool VideoSource_Validation = true)
        {
            bool result = false;
            try
            {
                if (VideoSource_Validation)
                {
                    // GetStaticPortElement returns a nullable Status; null is handled the same way
                    // as OFF.
                    Status? eUUTPortStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_Port_Present);
                    if (eUUTPortStatus == null || eUUTPortStatus == Status.OFF)
                    {
                        testObj.TestResultObject.UpdateTestDesc("UUT is not a DP Alt Mode Video Source on a type-c receptacle; test skipped");
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    }
                    else if (eUUTPortStatus == Status.ON)
                    {
                        // Only ON gives true. Any other non-null value leaves the result false
                        // without touching the test result.
                        result = true;
                    }

                }
                else
                {
                    Status? eUFPDevStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UFP_Dev_Present);
                    if (eUFPDevStatus == null || eUFPDevStatus == Status.OFF)
                    {
                        testObj.TestResultObject.UpdateTestDesc("UUT is not a DP Alt Mode Video Sink on a type-c receptacle; test skipped");
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    }
                    else if (eUFPDevStatus == Status.ON)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
                // On an exception, only a fixed message is logged and the method returns false
                // with no NA recorded, so the caller just skips its steps.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory -->> ValidateDUTVideoSink_SourceCheck");
            }
            return result;
        }

        /// <summary>
        /// This Method is used to Validate whether the UUT is a DP Alt Mode Video Source/Sink on a type-c receptacle or not.
        /// </summary>
        /// <param name="VideoSource_Validation">
        /// TRUE => Video Source Capabilities
        /// FALSE => Video Sink Capabilities
        /// </param>
        /// <returns></returns>
        public bool ValidateDUTVideoCaps(TestCaseDetails testObj, bool VideoSource_Validation = true)
        {
            // Makes the same source/sink decision as the method above, but from the stored
            // DPDiscovMsgResp instead of the VIF.
            bool result = false;
            // iVDMIndex is always 0, so the lookups below read PdoList[1], then ElementList[2] and
            // ElementList[0].
            int iVDMIndex = 0;
            string strVideo = "";
            // strVideo is used only to build the NA skip message.
            if (VideoSource_Validation)
            {
                strVideo = "Source";
            }
            else
            {
                strVideo = "Sink";
            }
            try
            {
                // If no discovery response is stored, nothing is recorded and false is returned.
                if (this.DPDiscovMsgResp != null)
                {
                    // The third element of the second data object must equal 1 to reach the
                    // capability check; any other value records NA.
                    double dVDM_DFP_UFP_RECPT_VAL = this.DPDiscovMsgResp.PdoList[iVDMIndex + 1].ElementList[iVDMIndex + 2].DecValue;

                    if (dVDM_DFP_UFP_RECPT_VAL == 0x01)
                    {
                        // The first element of the same object holds the capability code checked
                        // against the source and sink rules.
                        double dVDM_DFP_UFP_Caps = this.DPDiscovMsgResp.PdoList[iVDMIndex + 1].ElementList[iVDMIndex + 0].DecValue;
                        if (VideoSource_Validation)
                        {
                            // Source rule: any code above 1 passes. For example, 2 and 3 pass
                            // while 1 records NA.
                            if (dVDM_DFP_UFP_Caps > 0x01)
                            {
                                result = true;
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("UUT is not a DP Alt Mode Video " + strVideo + " on a type-c receptacle; test skipped");
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                            }
                        }
                        else
                        {
                            // Sink rule: only 1 or 3 passes, so code 3 qualifies as both source
                            // and sink, and code 2 as source only.
                            if (dVDM_DFP_UFP_Caps == 0x01 || dVDM_DFP_UFP_Caps == 0x03)
                            {
                                result = true;
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("UUT is not a DP Alt Mode Video " + strVideo + " on a type-c receptacle; test skipped");
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("UUT is not a DP Alt Mode Video " + strVideo + " on a type-c receptacle; test skipped");
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    }
                }
            }
            catch (Exception)
            { }
            // An indexing exception is swallowed above, so a short or malformed response also
            // returns false with no NA recorded.
            return result;
        }


        /// <summary>
        /// This Method is used to Execute "TC_10_3_11_Proper_Pin_Assignment_Selection_DFP_Connected_To_Receptacle" test case.
        /// Check that the UFP_U chooses the correct pin assignments when a DFP_U device is connected to a type-C receptacle.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_18_Proper_Pin_Assignment_Selection_DFP_Connected_To_Receptacle(TestCaseDetails testObj)
        {
            // Outcome is recorded by the steps below on TestResultObject; this flag stays false.
            bool result = false;
            try
            {
                PDValidationHelper objValidationHelp = new PDValidationHelper(objConfigHelp);

                DP_Alt_Mode_Device_Type eDP_Alt_Mode_Device_Type;
                SOP_DP_Capability eDP_Source_Capability;
                DPAM_Version eDPAMversion;
                objValidationHelp.GetApplicableVIFFields(out eDP_Alt_Mode_Device_Type, out eDP_Source_Capability, out eDPAMversion);

                if (eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D || eDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both_DRP)
                {
                    if (eDP_Source_Capability == SOP_DP_Capability.Sink_Only_DFP_D_Capable || eDP_Source_Capability == SOP_DP_Capability.Both_DFP_D_and_UFP_D_Capable)
                    {
                        // The DFP session is brought up before the source check and the three
                        // pin-assignment steps.
                        TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject);

                        objTestComm.GetMsgCount(1);

                        bool bValidDeviceType = false;

                        // VIF-based source check; false means NA was already recorded (or nothing,
                        // after an exception), and all three steps are skipped.
                        bValidDeviceType = ValidateDUTVideoSink_SourceCheck(testObj, true);
                        if (bValidDeviceType)
                        {
                            ValidateMsgSeq vSeqDiscovID = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.UFP_U_DSPLYPORT);
                            // The unit's DPAM version, read from its Discover Identity reply, goes
                            // unchanged to each step. The steps run in order with the same third
                            // argument 1: steps 1 and 2 both use 0x1C but differ in the second
                            // argument (0 vs 1), and step 3 uses 0x14 with 0.
                            uint uiDPAMVersion = GetDPAMVersionFromDiscID(testObj, objValidationHelp, vSeqDiscovID);
                            //Step 1.
                            Execute_DFP_Bringup_With_Pin_Assignments(0x1C, 0, 1, "1", testObj, uiDPAMVersion);

                            //Step 2.
                            Execute_DFP_Bringup_With_Pin_Assignments(0x1C, 1, 1, "2", testObj, uiDPAMVersion);

                            //Step 3.
                            Execute_DFP_Bringup_With_Pin_Assignments(0x14, 0, 1, "3", testObj, uiDPAMVersion);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        // This NA text names the VIF field through USB_PD_Module_C2_Enums and adds
                        // the value, which is longer than the NA text in the other tests.
                        testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DP_Capability.DeclaredName()}: {eDP_Source_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    // Same field-and-value NA text for a device type that failed the gate.
                    testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName()}: {eDP_Alt_Mode_Device_Type.DeclaredName()}");
                }
            }
            catch (Exception ex)
            {
                // Logged only; the service is still stopped below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DPAltModeFactory-> TC_10_3_11_Proper_Pin_Assignment_Selection_DFP_Connected_To_Receptacle(){ex}");
            }
            // Reached on every path, since this test has no early return.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }

        #endregion
    }
}
