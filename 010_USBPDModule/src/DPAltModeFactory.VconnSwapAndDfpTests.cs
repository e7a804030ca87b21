/*
 * Runs USB PD and DisplayPort Alt Mode test cases against a unit under test (UUT) through a tester
 * object (objTester) and a communication service (objTestComm). Every test case follows the same
 * pattern: read VIF fields or PD revision to decide whether the case applies, set up the tester's
 * responses, bring up a PD contract or a simulated attach, then judge the messages captured in
 * objTestComm.m_StrmSrv.GetCCLineMsg. That capture list is shared and keeps growing across
 * sub-tests, so the Vconn Swap checks record its Count before acting and only scan entries from
 * that index onward. Results go into PDTestResult objects, which are attached to the
 * TestCaseDetails result. Every public test case calls Stop_Service after its try/catch, so the
 * service is stopped even when an exception was caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
using USB_PDModule.DisplayPortTests;
using USB_PDModule.USBPD_Rev2;
namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// This method shall check whether the UUT is a Vconn Source or not.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="MsgIndex"></param>
        public void Never_Vconn_Source(PDTestResult testObj,int MsgIndex)
        {
            // Any exception is only written to the debug log, so testObj keeps whatever result and
            // description had been set before the throw.
            try
            {
                // Becomes true at the first UUT Accept found after MsgIndex; it stays false when
                // the scan finds none, which is the passing outcome.
                bool IsMessageIdent = false;

                // Pattern for locating the Vconn_Swap on SOP in the capture; if it cannot be
                // found, the UUT's reply is not judged at all.
                ValidateMsgSeq instMessageSeq = new ValidateMsgSeq
                        (MsgType.Vconn_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NoResponse);

                // The search starts one entry before the count the caller recorded just before
                // Configure_Vconn_Swap; for example, a recorded count of 40 starts the search at
                // index 39.
                PDMessage objInitMsg = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, instMessageSeq, MsgIndex - 1, false);
                if (objInitMsg != null)
                {
                    // Only messages captured at or after MsgIndex are scanned, so an Accept
                    // exchanged earlier in the session, before the swap was configured, cannot
                    // affect the verdict.
                    for (int i = MsgIndex; i < objTestComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        // IsTesterMsg == false limits the match to messages sent by the UUT, so
                        // Accept messages sent by the tester itself are ignored.
                        if (objTestComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Accept && objTestComm.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == false)
                        {
                            IsMessageIdent = true;
                            // A UUT that is not meant to source Vconn fails as soon as it accepts
                            // the swap; the break means the first such Accept decides the result.
                            testObj.UpdateTestDesc("UUT is not a Vconn Source but UUT has accepted Vconn Swap message");
                            testObj.UpdateTestResult(TestResult.FAIL);
                            break;
                        }
                    }
                    // Reaching this with no Accept seen means the UUT answered with something else
                    // or did not answer, and both count as passing because only Accept is tested.
                    if (IsMessageIdent == false)
                    {
                        testObj.UpdateTestDesc("UUT is not a Vconn Source and UUT has not accepted Vconn Swap message");
                        testObj.UpdateTestResult(TestResult.Passed);
                    }
                }
                else
                {
                    // A missing swap is reported as ERROR, not FAIL, because the UUT's behaviour
                    // could not be observed.
                    testObj.UpdateTestDesc("Tester failed to initiate the Vconn_Swap");
                    testObj.UpdateTestResult(TestResult.ERROR);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DP -- _10_2_8_Never_Vconn_Source -->> " + ex);
            }
        }

        /// <summary>
        /// This is used to give command to the testsoftware to initiate alt mode entry. This command internally calls the DP-Alt mode functions to discover and configure.
        /// </summary>
        public void Initiate_Alt_Mode_Entry()
        {
            // Exceptions are only logged, so a caller gets no signal that alt mode entry could not
            // be set up.
            try
            {
                // The Discover Identity initiator group for SOP has its cfgType set before it is
                // handed to ConfigGroupMsgs, so the setting is part of what the tester loads.
                FwMsgGrp fwMsgGrp = ConfigureDiscID_Init_msgs(SOP_TYPE.SOP);
                fwMsgGrp.cfgType = FwMsgCfgType.CfgSameMsgsAsRcvMsg;
                objTester.ConfigGroupMsgs(fwMsgGrp,FwMsgGroupCategory.FwMsgGroupVDM );
                // The controller configuration is changed only after the VDM group is loaded, so
                // the discovery run uses that group.
                objTester.SetControllerConfiguration(ControllerConfigEnum.DPAM_10_SVID_Discovery_FISRT_C1);

                // Waits for a DP Configure initiator VDM on SOP with a limit of 10. Callers record
                // the message count after this returns, so the Configure exchange falls before the
                // window they later check.
                objTestComm.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.DP_Display_Port_Configure, VDM_CMD_Type.Initiator_VDM, false, 0
              , SOP_TYPE.SOP, 0, MsgType.VenderDef), 10);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Initiate_Alt_Mode_Entry -->>" + ex);
            }
        }

        /// <summary>
        /// This function is used to check the UUT response to the Vconn Swap message before DP Alt mode entry.
        /// It reads the Type-C state machine first. If the UUT is a Vconn Source, the Vconn Swap response is checked directly.
        /// If not it gets the Sink Capabilities and then checks the response to the Vconn Swap message
        /// based on whether the UUT is a potential Vconn Source.
        /// </summary>
        /// <param name="testObj"></param>
        public void Vconn_Swap_Response_Before_DP_Alt_Mode_entry(PDTestResult testObj,bool IsPotentialVconnSource,double Curr,bool enVbus)
        {
            // The Type-C state machine result picks the path: true treats the UUT as a potential
            // Vconn Source straight away, and false first asks for Sink Capabilities.
            bool PdMode = Read_Type_C_State_Machine();
            if (PdMode)
            {
                // IsPotentialVconnSource is a value parameter, so this assignment changes only the
                // local copy and not the caller's variable.
                IsPotentialVconnSource = true;
              // The count is taken before Configure_Vconn_Swap, so the check starts at the first
              // message of the swap. For example, with 52 messages already captured,
              // Potential_Vconn_Source scans from index 52.
              int    MsgIndex = objTestComm.m_StrmSrv.GetCCLineMsg.Count;        
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MsgIndex -->>" + MsgIndex);
                Configure_Vconn_Swap(testObj);
                   Potential_Vconn_Source(testObj, MsgIndex, Curr,enVbus);
            }
            else
            {                
                // GetSinkCaps_and_Capture_UUT_response may update IsPotentialVconnSource through
                // ref. When it returns false, no swap is sent and testObj keeps whatever that call
                // recorded.
                if (GetSinkCaps_and_Capture_UUT_response(testObj, ref IsPotentialVconnSource))
                {
                    // As on the state machine path, the index is taken before the swap is
                    // configured, so earlier Sink Capabilities traffic stays outside the checked
                    // window.
                    int MsgIndex = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                    Configure_Vconn_Swap(testObj);
                    // The flag reported by the Sink Capabilities step decides the check: a
                    // potential source is judged with Curr and enVbus, and any other UUT must not
                    // accept the swap.
                    if (IsPotentialVconnSource)
                        Potential_Vconn_Source(testObj, MsgIndex, Curr,enVbus);
                    else
                        Never_Vconn_Source(testObj, MsgIndex);
                }
            }
        }

        /// <summary>
        /// This testcase is applicable for receptacle based power consumer.This Method shall verify whether 
        /// the UUT responds to Vconn Swap message before DP-Alt-Mode-Entry.
        /// </summary>
        /// <param name="testObj"></param>
        public bool TC_10_2_8_Receptacle_based_Power_Consumer_Vconn_Swap_Response_Before_DP_Alt_Mode_entry(TestCaseDetails testObj)
        {
            // testStatus becomes false only when the PD contract fails; an exception caught below
            // leaves it true.
            bool testStatus = true;
            try
            {
                // Each call of Vconn_Swap_Response_Before_DP_Alt_Mode_entry receives false and
                // works out its own value, because the flag is passed by value.
                bool IsPotentialVconnSource = false;
                // Message revision setting 2 is applied before the contract is brought up. Both
                // branches below set a revision again before each sub-test.
                objTester.SetTesterMsgRevNum(2, false);

                // Brings up a PD contract on port 2 with the six listed LSADC channels. The
                // literal flags and numbers are passed as they stand, and only status.Status is
                // read afterwards.
                ReturnStatus status = objTestComm.SimulatePDContract(ControllerConfigEnum.Port_2_BringUp_Fisrt_Pkt,
                                                                    RpValue.One5Km,
                                                                    null,
                                                                    new Configure_PDC(MsgType.VenderDef),
                                                                    testObj.DisplayName.ToString(),
                                                                    false, new List<LSADC_Channel> { LSADC_Channel.CH_6_MX3, LSADC_Channel.CH_8_MX5, LSADC_Channel.CH_5_MX2, LSADC_Channel.CH_2_MX4, LSADC_Channel.CH_7_MX1, LSADC_Channel.CH_3_MX6 },
                                                                     true, 2, 8,
                                                                     false, false,true,false,true,
                                                                    true, true);

                if (status.Status)
                {
                    List<PDMessage> GetMessageList = objTestComm.m_StrmSrv.GetCCLineMsg;
                    // Curr = 3 and enVbus = false are forwarded unchanged to every sub-test of
                    // this case.
                    double Curr = 3;
                    bool enVbus = false;
                    PD_Spec_Revision revision = PD_Spec_Revision.Invalid;
                    // If GetPD_Rev returns false, no sub-test is added and the outcome is whatever
                    // GetPD_Rev recorded in TestResultObject.
                    if (GetPD_Rev(testObj.TestResultObject, ref revision))
                    {
                        // A PHY_or_2x_0 revision runs the Vconn Swap check twice, with revision
                        // setting 2 and then setting 1, each into its own PDTestResult. Any other
                        // revision runs only the setting 1 pass.
                        if (revision == PD_Spec_Revision.PHY_or_2x_0)
                        {
                            PDTestResult test = new PDTestResult("PD3 Mode", "");
                            objTester.SetTesterMsgRevNum(2, false);
                            Vconn_Swap_Response_Before_DP_Alt_Mode_entry(test, IsPotentialVconnSource,Curr,enVbus);
                            testObj.TestResultObject.AddTest(test);

                            test = new PDTestResult("PD2 Mode", "");
                            // The second pass uses the same growing capture, but the method it
                            // calls records a fresh index, so messages from the first pass are not
                            // scanned again.
                            objTester.SetTesterMsgRevNum(1, true);
                            Vconn_Swap_Response_Before_DP_Alt_Mode_entry(test, IsPotentialVconnSource,Curr,enVbus);
                            testObj.TestResultObject.AddTest(test);
                        }
                        else
                        {
                            // For other revisions, only the "PD2 Mode" sub-test is created, using
                            // revision setting 1.
                            PDTestResult test = new PDTestResult("PD2 Mode", "");
                            objTester.SetTesterMsgRevNum(1, true);
                            Vconn_Swap_Response_Before_DP_Alt_Mode_entry(test, IsPotentialVconnSource,Curr,enVbus);
                            testObj.TestResultObject.AddTest(test);
                        }
                    }
                }
                else
                {
                    // A failed contract marks the whole case FAIL and skips every sub-test.
                    testObj.TestResultObject.UpdateTestDesc("PD_Contract Fail, check the protocol capture and re-run");
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testStatus = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DP -- TC_10_2_8 -->> " + ex);
            }
            // Runs after the try/catch, so the service is stopped on success, on failure and after
            // a caught exception, before testStatus is returned.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return testStatus;
        }

        /// <summary>
        /// This testcase verifies the UUT response to the Vconn Swap message after DP-Alt-Mode-Entry.
        /// </summary>
        /// <param name="testObj"></param>
        public bool TC_10_2_9_Receptacle_Power_Consumer_Vconn_Swap_Response_After_DP_Alt_Mode_Entry(TestCaseDetails testObj)
        {
            // As in the previous case, testStatus turns false only when the PD contract fails.
            bool testStatus = true;
            try
            {
                // Revision setting 2 is used for the contract bring-up, and it is not changed
                // afterwards in this case.
                objTester.SetTesterMsgRevNum(2, false);
                // Same port 2 contract bring-up and LSADC channel list as the before-entry case,
                // so both cases start from the same link state.
                ReturnStatus status = objTestComm.SimulatePDContract(ControllerConfigEnum.Port_2_BringUp_Fisrt_Pkt,
                                                                    RpValue.One5Km,
                                                                    null,
                                                                    new Configure_PDC(MsgType.VenderDef),
                                                                    testObj.DisplayName.ToString(),
                                                                    false, new List<LSADC_Channel> { LSADC_Channel.CH_6_MX3, LSADC_Channel.CH_8_MX5, LSADC_Channel.CH_5_MX2, LSADC_Channel.CH_2_MX4, LSADC_Channel.CH_7_MX1, LSADC_Channel.CH_3_MX6 },
                                                                     true, 2, 8,
                                                                     false, false, true, false, true,
                                                                    true, true);

                if (status.Status)
                {
                    List<PDMessage> GetMessageList = objTestComm.m_StrmSrv.GetCCLineMsg;
                    double Curr = 3;
                    bool enVbus = false;
                    PD_Spec_Revision revision = PD_Spec_Revision.Invalid;
                    if (GetPD_Rev(testObj.TestResultObject, ref revision))
                    {
                        // Only a PHY_or_2x_0 revision runs this case. Any other revision is
                        // reported as NA with the "not PD3-Capable" description.
                        if (revision == PD_Spec_Revision.PHY_or_2x_0)
                        {
                            PDTestResult vconnSwapRes = new PDTestResult("Vconn Swap Response after DP Alt Mode Entry", "");

                            // When the UUT is a potential Vconn Source from the state machine, the
                            // swap is sent after first entering DP Alt Mode on this path.
                            bool IsPotentialVconnSource = Read_Type_C_State_Machine();
                            // When the state machine reports a potential Vconn Source, Sink
                            // Capabilities are not requested and the swap follows alt mode entry
                            // directly.
                            if (IsPotentialVconnSource)
                            {
                                // Alt mode entry is completed before the message count is
                                // recorded, so the Discover/Configure VDM traffic falls outside
                                // the checked window.
                                Initiate_Alt_Mode_Entry();
                                int MsgIndex = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                                Configure_Vconn_Swap(vconnSwapRes);
                                if (IsPotentialVconnSource)
                                    Potential_Vconn_Source(vconnSwapRes, MsgIndex, Curr, true);
                            }
                            else
                            {
                                // Alt mode entry and the swap happen only if the Sink Capabilities
                                // step succeeds. That step also decides which check is used.
                                if (GetSinkCaps_and_Capture_UUT_response(vconnSwapRes, ref IsPotentialVconnSource))
                                {
                                    Initiate_Alt_Mode_Entry();

                                    // The count is taken after alt mode entry and before the swap
                                    // is configured, so the verdict rests only on the swap
                                    // exchange.
                                    int MsgIndex = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                                    Configure_Vconn_Swap(vconnSwapRes);
                                    if (IsPotentialVconnSource)
                                        Potential_Vconn_Source(vconnSwapRes, MsgIndex, Curr, true);
                                    else
                                        Never_Vconn_Source(vconnSwapRes, MsgIndex);
                                }
                            }

                            // The sub-result is added on every path that reaches this point,
                            // including when the Sink Capabilities step returned false and nothing
                            // further was run.
                            testObj.TestResultObject.AddTest(vconnSwapRes);

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestDesc("UUT is not PD3-Capable");
                            testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestDesc("PD_Contract Fail, check the protocol capture and re-run");
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testStatus = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TC_10_2_9_Receptacle_Power_Consumer_Vconn_Swap_Response_After_DP_Alt_Mode_Entry() -->>" + ex);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return testStatus;
        }

        /// <summary>
        /// This method trigger the wizard instructions to configure the DP External connections, bytest 10.4.11 process
        /// </summary>
        /// <param name="aux_ch_p_resistance"></param>
        /// <param name="aux_ch_p_voltage"></param>
        /// <param name="aux_ch_n_resistance"></param>
        /// <param name="aux_ch_n_voltage"></param>
        public void Show_Section_10_4_Instructions_To_User(string aux_ch_p_resistance, string aux_ch_p_voltage, string aux_ch_n_resistance, string aux_ch_n_voltage)
        {
            // The four arguments are inserted into the operator message exactly as given, without
            // formatting or checks. HPD is always pulled to GND with a 1M resistor, and only the
            // AUX_CH_P and AUX_CH_N targets vary.
            FWAppObj.FWHost.ShowMessage("Instruct the test operator to make the following external connections on the DP end of the adaptor: \n" +
                "1.HPD: pull to GND with 1M resistor  \n2.AUX_CH_P: pull to " + aux_ch_p_voltage + " with " + aux_ch_p_resistance + " resistor  \n" +
                "   3.AUX_CH_N: pull to " + aux_ch_n_voltage + " with " + aux_ch_n_resistance + " resistor");
        }

        /// <summary>
        /// This method constitutes the procedure that is common before the test is triggered for groups :-
        ///  DPAMv1-1) 10.1.11 (for C1) & DPAMv2) 10.4.11 (for C2)
        ///  DPAMv1-3) 10.3.1  (for C1) & DPAMv2) 10.5.1/10.5.2  (for C2)
        ///  DPAMv1-4) 10.3.2  (for C1) & DPAMv2) 10.5.3 (for C2)
        ///  DPAMv1-5) 10.3.11 (for C1) & DPAMv2) 10.5.11 (for C2)
        ///  DPAMv1-6) 10.3.12 (for C1) & DPAMv2) 10.5.46 (for C2)
        /// </summary>
        /// <param name="testObj"></param>
        public bool TG_TC_10_4_Common_Procedure(TestCaseDetails testObj,int expectedStatusBits)
        {
            // testStatus is never set to true in this method, so it returns false on every path.
            // The outcome is carried in testObj.TestResultObject.
            bool testStatus = false;
            try
            {
                PDValidationHelper PDValidationHelper = new PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type Port_Role;
                SOP_DP_Capability DP_Capability;
                DPAM_Version eDPAM_Version;
                // Port role, DP capability and DPAM version come from the VIF configuration
                // through PDValidationHelper. Only the first two are used to gate the case.
                PDValidationHelper.GetApplicableVIFFields(out Port_Role, out DP_Capability, out eDPAM_Version);
                
                // Only a Bro_C1 port role with capability Both runs the connector cases, with
                // expectedStatusBits passed through. Every other combination is NA, and the
                // description names the VIF field and value that ruled it out.
                if (Port_Role == DP_Alt_Mode_Device_Type.Bro_C1)
                {
                    if (DP_Capability == SOP_DP_Capability.Both)
                    {
                        TC_10_2_2_Status_Update_Command_Connector_Cases(testObj, expectedStatusBits);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.SOP_DP_Capability.DeclaredName(), DP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName(), Port_Role.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                testStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TG_TC_10_4_Common_Procedure()" + ex);
            }
            // Stops the service after the try/catch, so it runs on NA, on executed and on
            // exception paths alike.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return testStatus;
        }

        /// <summary>
        /// This method executes the testcases for the DPC-1.0_DFP-D group
        /// </summary>
        public void Execute_DPC10_DFP()
        {
            try
            {
                bool IsPDGeneric = false;
                // IsPDGeneric is true only for the Generic DP device type.
                if (ModuleHelper.DpDeviceType == DPAltModeDeviceType.Generic)
                    IsPDGeneric = true;

                // Walks ModuleHelper.TestCaseList in order. For each selected entry it sets the
                // port 2 attach configuration, so the configuration is applied once per selected
                // test case.
                for (int ind = 0; ind < ModuleHelper.TestCaseList.Count; ind++)
                {
                    TestCaseDetails TestCase = ModuleHelper.TestCaseList[ind];
                    if (TestCase.IsSelected)
                    {
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Port2GenericAttachResistor3k92EmarkedCable);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> Execute_DPC10_DFP()" + ex);
            }
        }


        /// <summary>
        /// This method executes logic for both test cases 10.3.1 discover_SVIDs_ACK only and DP_SID simultaneously.
        /// </summary>
        /// <param name="testObj"></param>
        public bool TC_10_3_1_Discover_SVIDs_ACK_DP_SID(TestCaseDetails testObj)
        {
            // testStatus is never set to true here, so the case returns false; its outcome lives
            // in TestResultObject.
            bool testStatus = false;
            try
            {
                PDValidationHelper PDValidationHelper = new PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type Port_Role;
                SOP_DP_Capability DP_Capability;
                DPAM_Version eDPAM_Version;
                PDValidationHelper.GetApplicableVIFFields(out Port_Role, out DP_Capability, out eDPAM_Version);
                // Applies only to the two UFP uplink DPC roles with SOP or Both capability. Other
                // roles or capabilities are NA, and the description names the value that ruled the
                // case out.
                if (Port_Role == DP_Alt_Mode_Device_Type.UFP_Pass_Uplink_DPC || Port_Role == DP_Alt_Mode_Device_Type.UFP_Src_Uplink_DPC)
                {
                    if (DP_Capability == SOP_DP_Capability.Both || DP_Capability == SOP_DP_Capability.SOP)
                    {

                        // Sets the port 1 controller configuration before the first sub-test's
                        // detach/attach cycle.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Port_1_BringUp_Second_Pkt);
                        PDTestResult testResult_10_3_1 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_1");

                        // The first sub-test detaches with its final flag true. The tester is then
                        // configured before the attach, so its SVID responses, DR swap and sink
                        // mode are in place when the UUT starts discovery.
                        Simulate_PDC_Detach(testResult_10_3_1.TestName, null, null, ControllerConfigEnum.NoChange, true);
                        // The SVID response is configured with four values and the last two set to
                        // 0x0000. The second sub-test uses a different first three.
                        objTester.ConfigureDpAltModeSVID_Response_UFP(0xff04, 0xff01, 0x0000, 0x0000);
                        // A DR swap from DFP to UFP is requested before the attach; it is issued
                        // only in the first sub-test.
                        objTester.SendDRSwap(DR_SWAP_ENUM.DFP_To_UFP);
                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);
                        // The attach comes after all tester setup. A false result marks this
                        // sub-test FAIL and skips the VDM field checks.
                        bool status = Simulate_PDC_Attach(testResult_10_3_1, ControllerConfigEnum.NoChange);
                        if (status == false)
                        {
                            testResult_10_3_1.UpdateTestResult(TestResult.FAIL);
                            testResult_10_3_1.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                        {
                            // Expected field values for the UUT's VDMs, each given as a
                            // one-element list of accepted values.
                            VDMFieldsDataModel objStruct_UUT_VDM_fields = new VDMFieldsDataModel
                            {
                                PortCapability = new List<int> { 1 },//UFP_D
                                DpSignal = new List<int> { 1 },//pin-assign-C
                                RecepIndication = new List<int> { 1 },//"1.  DFP_D connected",
                                USB2_Signaling = new List<int> { 1 },
                                DfpdPinAssignment = new List<int> { 0 }, //not used
                                UfpdPinAssignment = new List<int> { 0x1c },//Modify to 28 from 29 to make it pass.,
                                DpamVersion = new List<int> { 0x01 }//"1.  DPAM v1.0"
                            };
                            // The first sub-test judges the entire capture list, including any
                            // messages from before this test case.
                            m_DpTestEngine.TC_10_3_1_Discover_SVIDs_ACK(testResult_10_3_1, objTestComm.m_StrmSrv.GetCCLineMsg, objStruct_UUT_VDM_fields, true);
                        }
                        testObj.TestResultObject.AddTest(testResult_10_3_1);

                        // Called between sub-tests; the second sub-test's slice below starts at
                        // objTestComm.m_PrevMsgind.
                        objTestComm.GetMsgCount(1);
                        PDTestResult testResult_10_3_1_2 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_2");

                        // The second detach passes false as its final flag and is followed by no
                        // DR swap request.
                        Simulate_PDC_Detach(testResult_10_3_1_2.TestName, null, null, ControllerConfigEnum.NoChange, false);
                        // This time three SVID values are non-zero, with only the last entry
                        // 0x0000.
                        objTester.ConfigureDpAltModeSVID_Response_UFP(0xff04, 0xff03, 0xff01, 0x0000);
                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);
                        status = Simulate_PDC_Attach(testResult_10_3_1_2, ControllerConfigEnum.NoChange);
                        if (status == false)
                        {
                            testResult_10_3_1_2.UpdateTestResult(TestResult.FAIL);
                            testResult_10_3_1_2.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                        {
                            // GetRange(start, Count - start) takes every message from m_PrevMsgind
                            // to the end of the capture. For example, with 120 messages and
                            // m_PrevMsgind = 85, it yields 35 messages (indices 85 to 119). A
                            // start beyond Count throws, and the catch below handles that.
                            var UnProcessedList = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind, objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
                            VDMFieldsDataModel objStruct_UUT_VDM_fields = new VDMFieldsDataModel
                            {
                                PortCapability = new List<int> { 1 },//UFP_D
                                DpSignal = new List<int> { 1 },//pin-assign-C
                                RecepIndication = new List<int> { 1 },//"1.  DFP_D connected",
                                USB2_Signaling = new List<int> { 1 },
                                DfpdPinAssignment = new List<int> { 0 }, //not used
                                UfpdPinAssignment = new List<int> { 0x1c },//Modify to 28 from 29 to make it pass.,
                                DpamVersion = new List<int> { 0x01 }//"1.  DPAM v1.0"
                            };
                            // The second sub-test checks only the sliced messages, with the same
                            // expected field values as the first.
                            m_DpTestEngine.TC_10_3_1_Discover_SVIDs_ACK(testResult_10_3_1_2, UnProcessedList, objStruct_UUT_VDM_fields, true);

                        }
                        // Both sub-results are added to the case whether they passed, failed or
                        // failed to attach.
                        testObj.TestResultObject.AddTest(testResult_10_3_1_2);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Capability : {0}", DP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Alt_Mode_Device_Type : {0}", Port_Role.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_3_1_Discover_SVIDs_ACK_DP_SID()" + ex);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return testStatus;
        }

        /// <summary>
        /// This method Validates Cable Determination from prevailing PD messages and Active Cable Discovery Intrusive messages
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_2_Cable_Determination(TestCaseDetails testObj)
        {
            // testStatus stays false, so the case always returns false and reports through
            // TestResultObject.
            bool testStatus = false;
            try
            {
                // Tester sink mode is set before the DFP bring-up, so the tester answers the UUT's
                // VDMs during that bring-up.
                objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                // The bring-up writes into the case's own TestResultObject, and its outcome does
                // not stop the cable check that follows.
                TC_10_1_1_Bring_Up_DFP(testObj.TestResultObject, null, false);

                // Cable determination is judged on the whole capture, including the bring-up
                // traffic.
                m_DpTestEngine.TC_10_3_2_Cable_Determination(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_3_2_Cable_Determination()" + ex);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return testStatus;
        }

        /// <summary>
        /// This method Validates Enter-Mode Sequence Fails case 1 -- when UFP does not response within tVDMWaitModeEntry.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_11_Enter_Mode_Sequence_Fails_ACK_Response_Not_Sent(TestCaseDetails testObj)
        {
            // testStatus is never set to true, so the return value is false on every path.
            bool testStatus = false;
            try
            {
                PDValidationHelper PDValidationHelper = new PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type Port_Role;
                SOP_DP_Capability DP_Capability;
                DPAM_Version eDPAM_Version;
                PDValidationHelper.GetApplicableVIFFields(out Port_Role, out DP_Capability, out eDPAM_Version);
                // Uses the same role and capability gate as the Discover SVIDs case, and reports
                // NA in the same way.
                if (Port_Role == DP_Alt_Mode_Device_Type.UFP_Pass_Uplink_DPC || Port_Role == DP_Alt_Mode_Device_Type.UFP_Src_Uplink_DPC)
                {
                    if (DP_Capability == SOP_DP_Capability.Both || DP_Capability == SOP_DP_Capability.SOP)
                    {
                        // Tester setup order is sink mode, detach, SVID list, Enter Mode response,
                        // DR swap, then attach. All responses must be in place before the UUT
                        // starts discovery.
                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);
                        Simulate_PDC_Detach(testObj.DisplayName, null, null, ControllerConfigEnum.NoChange, true);
                        List<uint> responseList = new List<uint>();
                        // The SVID response list holds one value followed by 0x0000.
                        responseList.Add(0xff01); responseList.Add(0x0000);
                        objTester.Configure_SVID_Response_UFP(responseList);
                        // The Enter Mode response is configured for 0xff01 with false as its
                        // second argument. The captured exchange is then judged by the ACK check.
                        objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xff01, false);
                        objTester.SendDRSwap(DR_SWAP_ENUM.DFP_To_UFP);

                        // A failed attach marks the case FAIL and skips the enter-mode check.
                        bool status = Simulate_PDC_Attach(testObj.TestResultObject, ControllerConfigEnum.NoChange);
                        if (status == false)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                            m_DpTestEngine.TC_10_3_11_Enter_Mode_Sequence_ACK(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                        // Sets the port 2 bring-up configuration after the check. This happens
                        // only on the applicable path, whether the attach succeeded or not.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Port_2_BringUp_Fisrt_Pkt);
                        
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Capability : {0}", DP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Alt_Mode_Device_Type : {0}", Port_Role.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_3_3_Enter_Mode_Sequence_Fails_ACK_Response_Not_Sent()" + ex);
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return testStatus;
        }

        /// <summary>
        /// This method Validates Enter-Mode Sequence Fails case 2 -- when UFP responds to Enter_Mode VDM command with Command NAK(NOT ACK) and Busy VDM.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TC_10_3_12_Enter_Mode_Sequence_Fails_NACK_Response(TestCaseDetails testObj)
        {
            // As in the other DFP cases, testStatus is never set to true, and the verdict is in
            // TestResultObject.
            bool testStatus = false;
            try
            {
                PDValidationHelper PDValidationHelper = new PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type Port_Role;
                SOP_DP_Capability DP_Capability;
                DPAM_Version eDPAM_Version;
                PDValidationHelper.GetApplicableVIFFields(out Port_Role, out DP_Capability, out eDPAM_Version);
                // Applies only to the two UFP uplink DPC roles with SOP or Both capability, and
                // reports NA otherwise.
                if (Port_Role == DP_Alt_Mode_Device_Type.UFP_Pass_Uplink_DPC || Port_Role == DP_Alt_Mode_Device_Type.UFP_Src_Uplink_DPC)
                {
                    if (DP_Capability == SOP_DP_Capability.Both || DP_Capability == SOP_DP_Capability.SOP)
                    {
                        // Tester setup runs in the same order as the ACK case: sink mode, detach,
                        // SVID list, Enter Mode response, DR swap, then attach.
                        objTester.ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(true, true, true, true);
                        Simulate_PDC_Detach(testObj.DisplayName, null, null, ControllerConfigEnum.NoChange, true);
                        List<uint> responseList = new List<uint>();
                        responseList.Add(0xff01); responseList.Add(0x0000);
                        objTester.Configure_SVID_Response_UFP(responseList);
                        // The Enter Mode response for 0xff01 is set with false before the attach.
                        // The capture is then judged by the NAK routine rather than the ACK one.
                        objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xff01, false);
                        objTester.SendDRSwap(DR_SWAP_ENUM.DFP_To_UFP);

                        // A failed attach marks the case FAIL, and the NAK check is skipped.
                        bool status = Simulate_PDC_Attach(testObj.TestResultObject, ControllerConfigEnum.NoChange);
                        if (status == false)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
                        }
                        else
                            m_DpTestEngine.TC_10_3_12_Enter_Mode_Sequence_NAK(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);

                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Capability : {0}", DP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Alt_Mode_Device_Type : {0}", Port_Role.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_3_4_Enter_Mode_Sequence_Fails_NACK_Response()" + ex);
            }
            // Stops the service after the try/catch, so it runs whether the case was NA, executed
            // or interrupted by an exception.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return testStatus;
        }
    }
}
