/*
 * Runs DP alternate-mode bring-up and UFP/DFP test cases against a USB PD tester. Each flow
 * detaches the simulated port, programs the tester's canned responses (SVIDs, Discover Modes,
 * Enter Mode, Status), re-attaches, and passes the captured CC-line traffic to m_DpTestEngine or
 * the validation helpers. That traffic is shared through objTestComm.m_StrmSrv.GetCCLineMsg, which
 * later steps slice or scan once the attach completes. Verdicts are written into PDTestResult
 * objects. Methods with try blocks log caught exceptions to the debug logger instead of rethrowing
 * them.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule.DisplayPortTests;
using USB_PDModule.USBPD_Rev2;
using static USB_PDModule.ModuleHelper;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// Makes the tester a UFP_D-capable responder using the given UFP_D pin assignments. After
        /// attach, it checks that the unit's Discover SVIDs/Modes and DP Status/Configure traffic
        /// matches the fields the tester advertised. The return value only reports whether the PD
        /// contract formed, not the test verdict, which ends up in testResult.
        /// </summary>
        public bool Execute_DFP_Bringup_With_Pin_Assignments(uint ufp_d_Pin_Assignments, uint multi_functional_bit,
            uint receptacle_Indication, string test_Case_Interation, TestCaseDetails testObj, uint dpamVersion,bool fail_If_DiscoveryMode_Missing = false, string discoverModeFailDescription = "",uint hpd_State = 0, uint IRQ_HPD=0)
        {
            // SVID list the tester reports in its Discover SVIDs response. 0xFF01 is the same
            // value as the 65281 passed to the Discover Modes, Enter Mode and Status configuration
            // calls below.
            List<uint> useSvidList = new List<uint>
            {
                0xFF01,
                0
            };

            objTestComm.GetMsgCount(1);
            // The result name is the declared name of the test case enum with the iteration label
            // appended, so each iteration gets its own entry.
            var testResult = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + test_Case_Interation);
            Simulate_PDC_Detach(m_DpPDCFilename);
            // The responses are set between detach and attach so they are in place before the next
            // attach. The second argument is 1 here, and the expected VIF below uses
            // PortCapability 1 with it. DFP pins are passed as 0 and UFP pins as the caller's
            // value.
            objTester.ConfigureDpAltModeVDM_DiscovMode_Response(65281, 1, 1, receptacle_Indication,
                    1, 0, ufp_d_Pin_Assignments, dpamVersion);
            objTester.Configure_SVID_Response_UFP(useSvidList);
            objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(65281);
            // The hpd_State and IRQ_HPD arguments go into the tester's Status response, so callers
            // can drive those bits. When left out, both default to 0.
            objTester.ConfigureDpAltModeStatus_Response_UFP(65281, 2, 0, 1, multi_functional_bit, 0, 0, hpd_State, IRQ_HPD);
            var pdStatus = Simulate_PDC_Attach(testResult);

            // Keeps only the messages from index m_PrevMsgind to the end of the capture. GetRange
            // throws if m_PrevMsgind is larger than the current count.
            var CClineMsg = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind,
                objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
            // When the contract fails, the result is marked Fail and the field checks are skipped.
            // The result is still added to the test case below.
            if (!pdStatus)
            {
                testResult.UpdateTestResult(TestResult.Fail);
                testResult.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
            }
            else
            {

                // Expected VIF fields mirror what the tester was just told to advertise. The
                // checks then compare the unit's traffic against these values rather than against
                // fixed constants.
                var objRequestedVIF = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int> { 1 },
                    DpSignal = new List<int> { 1 },
                    RecepIndication = new List<int> { (int)receptacle_Indication },
                    USB2_Signaling = new List<int> { 1 },
                    DfpdPinAssignment = new List<int> { 0 },
                    UfpdPinAssignment = new List<int> { (int)ufp_d_Pin_Assignments },
                };
                // Its out values (whether a DP Status was found, and that message) feed straight
                // into the Status/Configure field checks on the next call. The order of the two
                // calls therefore matters.
                m_DpTestEngine.TC_10_3_1_Discover_SVIDs_ACK(testResult, CClineMsg, objRequestedVIF, out bool isDpStatusFound, out PDMessage dpStatusMsg,
                    fail_If_DiscoveryMode_Missing, discoverModeFailDescription);
                m_DpTestEngine.Field_Checks_DP_Status_DP_Configure(testResult, CClineMsg, isDpStatusFound,
                   multi_functional_bit, dpStatusMsg, true, 2);
                //use the shared data we have received from DP_Status, to do validations for DP Configure
            }
            // Added on both the pass and fail paths, so every call leaves exactly one result on
            // the test case.
            testObj.TestResultObject.AddTest(testResult);
            return pdStatus;
        }

        /// <summary>
        /// Mirror of the method above for the DFP_D side. The tester advertises port capability 2
        /// with the caller's DFP_D pin assignments and UFP pins of 0. The Status response and the
        /// final field check use 1 and false where the UFP_D variant uses 2 and true.
        /// </summary>
        public bool Execute_DFP_Bringup_With_Pin_Assignments_20(uint dfp_d_Pin_Assignments, uint multi_functional_bit, uint receptacle_Indication,
            string test_Case_Interation, TestCaseDetails testObj, uint dpamVersion, bool fail_If_DiscoveryMode_Missing = false, string discoverModeFailDescription = "",
            uint hpd_State = 0, uint IRQ_HPD = 0)
        {

            List<uint> useSvidList = new List<uint>
            {
                0xFF01,
                0
            };

            objTestComm.GetMsgCount(1);
            var testResult = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + test_Case_Interation);
            Simulate_PDC_Detach(m_DpPDCFilename);
            // DFP pins come from dfp_d_Pin_Assignments and UFP pins are 0, the reverse of the
            // UFP_D variant.
            objTester.ConfigureDpAltModeVDM_DiscovMode_Response(65281, 2, 1, receptacle_Indication,
                   1, dfp_d_Pin_Assignments, 0, dpamVersion);
            objTester.Configure_SVID_Response_UFP(useSvidList);
            objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(65281);
            // The second argument is 1 here. The last argument passed to the field check below
            // (also 1) matches it.
            objTester.ConfigureDpAltModeStatus_Response_UFP(65281, 1, 0, 1, multi_functional_bit, 0, 0, hpd_State, IRQ_HPD);
            var pdStatus = Simulate_PDC_Attach(testResult);

            var CClineMsg = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind,
                objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
            if (!pdStatus)
            {
                testResult.UpdateTestResult(TestResult.Fail);
                testResult.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
            }
            else
            {
                // PortCapability 2 and the DFP pin list match the Discover Modes response
                // configured above.
                var objRequestedVIF = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    RecepIndication = new List<int> { (int)receptacle_Indication },
                    USB2_Signaling = new List<int> { 1 },
                    DfpdPinAssignment = new List<int> { (int)dfp_d_Pin_Assignments },
                    UfpdPinAssignment = new List<int> { 0 },
                };
                m_DpTestEngine.TC_10_3_1_Discover_SVIDs_ACK(testResult, CClineMsg, objRequestedVIF, out bool isDpStatusFound, out PDMessage dpStatusMsg,
                    fail_If_DiscoveryMode_Missing, discoverModeFailDescription);
                // The Boolean and trailing number differ from the UFP_D variant (false, 1 instead
                // of true, 2), in step with the port capability the tester advertised.
                m_DpTestEngine.Field_Checks_DP_Status_DP_Configure(testResult, CClineMsg, isDpStatusFound,
                   multi_functional_bit, dpStatusMsg, false, 1);
                //use the shared data we have received from DP_Status, to do validations for DP Configure

            }
            testObj.TestResultObject.AddTest(testResult);
            return pdStatus;
        }
        /// <summary>
        /// Same flow as the _20 variant, but it always leaves HPD and IRQ_HPD at their default
        /// state.
        /// </summary>
        public bool Execute_DFP_Bringup_With_Pin_Assignments_21(uint dfp_d_Pin_Assignments, uint multi_functional_bit, uint receptacle_Indication,
            string test_Case_Interation, TestCaseDetails testObj, uint dpamVersion, bool fail_If_DiscoveryMode_Missing = false, string discoverModeFailDescription = "")
        {
            // Same SVID list as the other bring-up variants: 0xFF01 followed by a 0 entry.
            List<uint> useSvidList = new List<uint>
            {
                0xFF01,
                0
            };

            objTestComm.GetMsgCount(1);
            var testResult = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + test_Case_Interation);
            Simulate_PDC_Detach(m_DpPDCFilename);
            objTester.ConfigureDpAltModeVDM_DiscovMode_Response(65281, 2, 1, receptacle_Indication,
                   1, dfp_d_Pin_Assignments, 0, dpamVersion);
            objTester.Configure_SVID_Response_UFP(useSvidList);
            objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(65281);
            // The HPD and IRQ_HPD arguments are omitted here, so the tester's defaults for those
            // parameters apply.
            objTester.ConfigureDpAltModeStatus_Response_UFP(65281, 1, 0, 1, multi_functional_bit, 0, 0);
            var pdStatus = Simulate_PDC_Attach(testResult);

            var CClineMsg = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind,
                objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
            if (!pdStatus)
            {
                testResult.UpdateTestResult(TestResult.Fail);
                testResult.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
            }
            else
            {
                var objRequestedVIF = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    RecepIndication = new List<int> { (int)receptacle_Indication },
                    USB2_Signaling = new List<int> { 1 },
                    DfpdPinAssignment = new List<int> { (int)dfp_d_Pin_Assignments },
                    UfpdPinAssignment = new List<int> { 0 },
                };
                // Discovery checks run first so their out values are available to the
                // Status/Configure checks.
                m_DpTestEngine.TC_10_3_1_Discover_SVIDs_ACK(testResult, CClineMsg, objRequestedVIF, out bool isDpStatusFound, out PDMessage dpStatusMsg,
                    fail_If_DiscoveryMode_Missing, discoverModeFailDescription);
                m_DpTestEngine.Field_Checks_DP_Status_DP_Configure(testResult, CClineMsg, isDpStatusFound,
                   multi_functional_bit, dpStatusMsg, false, 1);
            }
            testObj.TestResultObject.AddTest(testResult);
            return pdStatus;
        }

        /// <summary>
        /// Puts the controller through two configuration changes, with the tester's sink-mode VDM
        /// settings applied between them. It sends no PD traffic itself.
        /// </summary>
        public bool TC_10_1_1_Disconnect_Bring_Up_UFP()
        {
            bool IsSuccess = false;
            try
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.UFPpwrsnkdrDatasnkCaptouts);
                objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                objTester.SetControllerConfiguration(ControllerConfigEnum.UFPpwrsnkdrDatasnkCaptoutd);

            }
            catch (Exception e)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_1_1_Disconnect_Bring_Up_UFP()" + e);
            }

            return IsSuccess;
        }

        /// <summary>
        /// Detaches with a 5 V, 0.5 A power-supply selection and the given ADC channels, then
        /// re-attaches.
        /// </summary>
        public bool TC_10_1_1_Disconnect_Bring_Up_DFP(string testname,List<LSADC_Channel> ADCcnlList)
        {
            bool IsSuccess = false;
            try
            {
                var psTest = new PsTestSelection(1)
                {
                    Voltage = 5,
                    Current = 0.5
                };

                Simulate_PDC_Detach(testname, ADCcnlList: ADCcnlList, psTest: psTest, IsLiveRun: true);
                // The attach writes into a new, discarded PDTestResult, so a contract failure here
                // is not recorded on any caller's result.
                var result = Simulate_PDC_Attach(new PDTestResult());

            }
            catch (Exception e)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_1_1_Disconnect_Bring_Up_DFP()" + e);
            }
            return IsSuccess;

        }
        public bool TC_10_1_1_Disconnect_Bring_Up_Cable()
        {
            bool IsSuccess = false;
            try
            {
                // Only prepares the cable tester mode. No attach or message checks follow in this
                // method.
                objTester.PrepareCableTesterMode(5);
            }
            catch (Exception e)
            {
                IsSuccess = false;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_1_1_Disconnect_Bring_Up_Cable()" + e);
            }
            return IsSuccess;
        }

        /// <summary>
        /// Waits in 500 ms steps until the CC-line capture stops growing. Any new packet resets the
        /// idle countdown to iItrCnt_500ms. With the default 6, six waits in a row with no new
        /// packets (about 3 s of quiet) end the loop.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 360, int iItrCnt_500ms = 6)
        {
            int iItrCntFor500sDelay = iItrCnt_500ms;
            // Because this is a do-while, at least one 500 ms wait always happens. A count of 0 or
            // less still waits once and then exits.
            int iFinalItrCnt = iItrCntFor500sDelay;
            int iPreviousPacketCnt = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
            int iTotal500msDelayCnt = 0;
            do
            {
                if (objTestComm.m_StrmSrv.GetCCLineMsg.Count > iPreviousPacketCnt)
                {
                    iPreviousPacketCnt = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                    iFinalItrCnt = iItrCntFor500sDelay;
                }
                else
                    iFinalItrCnt--;
                objTestComm.WaitFor(500);
                iTotal500msDelayCnt = iTotal500msDelayCnt + 1;
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.Considerable,
                    string.Format("#Phy E7 debug - Time: {0}  , Packet count: {1}", DateTime.Now.ToString(), objTestComm.m_StrmSrv.GetCCLineMsg.Count)
                    );
                // The cap is compared against the number of 500 ms waits, not seconds. With the
                // default 360, the loop breaks after the 361st wait, about 180 seconds in total.
                if (iTotal500msDelayCnt > iMaxTimeout_sec)
                    break;
            } while (iFinalItrCnt > 0);
        }
        /// <summary>
        /// Brings the unit up with the tester as sink, then has the tester start discovery on SOP
        /// and wait for an Enter Mode ACK. It returns the result of the Discover Identity checks,
        /// so it returns false whenever IsValidateMsgs is false.
        /// </summary>
        public bool TC_10_1_1_Bring_Up_UFP(PDTestResult testObj, List<LSADC_Channel> ADCcnlList, bool IsValidateMsgs = true, bool updateNAforNAK = false)
        {
            bool isSuccess = false;
            try
            {
                Simulate_PDC_Detach(testObj.TestName, ADCcnlList: ADCcnlList, psTest: null, ControllerConfigEnum.SNK, IsLiveRun: true);
                var result = Simulate_PDC_Attach(new PDTestResult(), ControllerConfigEnum.SNK);
                // A failed contract marks testObj as Fail but does not stop the method. The
                // discovery messages are still configured and sent.
                if (!result)
                {
                    testObj.UpdateTestDesc("PD_Contract Fail, check the protocol capture and re-run");
                    testObj.UpdateTestResult(TestResult.Fail);
                }
                var msgGrp = ConfigureDiscID_Init_msgs();
                // The discovery group is sent once in Single_Mode. The msgTx_SOP_init
                // configuration on the next line starts it.
                msgGrp.cfgType = FwMsgCfgType.Single_Mode;
                objTester.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.Msg_Group);
                objTester.SetControllerConfiguration(ControllerConfigEnum.msgTx_SOP_init);
                // Waits for a responder ACK to Enter Mode, passing 10 as the limit, before the
                // capture is inspected.
                objTestComm.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.Responder_ACK, false), 10);
                var ProtocolCapture = objTestComm.m_StrmSrv.GetCCLineMsg;

                // Set elsewhere in this class when a data role swap was started. In that case the
                // capture must show a DR_Swap followed by an Accept.
                if (m_IsDataRoleSawpInitiated)
                {
                    ValidateMsgSeq MsgSeq_prc = new ValidateMsgSeq(MsgType.DR_Swap, true);
                    ValidateMsgSeq MsgSeq_rsp = new ValidateMsgSeq(MsgType.Accept, false);

                    objTestComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, objTestComm.m_StrmSrv.GetCCLineMsg, MsgSeq_prc, MsgSeq_rsp);
                }

                if (IsValidateMsgs)
                {
                    // The Discover Identity checks decide isSuccess. updateNAforNAK is passed
                    // through to them.
                    isSuccess = Validate_DiscIDMsgs_TesterInit(testObj, updateNAforNAK);

                    //This is just a rigorous validation of msgids
                    if (isSuccess)
                    {
                        // The message-ID check on the whole capture runs only after the discovery
                        // checks have passed.
                        PROT_GCRC_UUT(objTestComm.m_StrmSrv.GetCCLineMsg, testObj);
                    }
                }
            }
            catch (Exception e)
            {
                isSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_1_1_Disconnect_Bring_Up_UFP()" + e);
            }
            return isSuccess;
        }
        /// <summary>
        /// Makes the tester act as a sink/UFP responder that advertises one SVID, answers Discover
        /// Modes and ACKs Enter Mode. The unit acting as DFP then drives discovery, and the
        /// tester's responses are validated.
        /// </summary>
        public bool TC_10_1_1_Bring_Up_DFP(PDTestResult testObj, List<LSADC_Channel> ADCcnlList = null, bool IsValidatemsgs = true)
        {
            bool IsSuccess = false;
            try
            {

                objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                Simulate_PDC_Detach(testObj.TestName, null, null, IsLiveRun: true);
                var VdomSVidlist = new List<uint> { 0xFF01, 0 };
                objTester.Configure_SVID_Response_UFP(VdomSVidlist);
                // The Discover Modes response here uses fixed capability, pin and version values
                // rather than caller-supplied ones.
                objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xFF01, 3, 1, 0, 1, 0x3F, 0x1F, 0);
                objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01, true);

                // The DR_Swap reject is configured before the attach, so it is in place for any
                // swap the unit tries during bring-up.
                objTester.SendDRSwap(DR_SWAP_ENUM.Reject);
                bool IsConredLive = Simulate_PDC_Attach(testObj);

                if (IsConredLive)
                {
                    // The tester-response checks run only when the contract formed and
                    // IsValidatemsgs is true.
                    if (IsValidatemsgs)
                        Validate_DiscIDMsgs_TesterResp(testObj);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("PD Contract Fail, Check the protocol capture and re-run!");
                }

            }
            catch (Exception e)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_1_1_Disconnect_Bring_Up_DFP()" + e);
            }
            return IsSuccess;
        }

        /// <summary>
        /// Reads the VBUS setting and the DP device and sink types into locals. It then applies the
        /// UFPpwrsnkdrDatasnkCaptoute controller configuration once for each selected test case in
        /// TestCaseList.
        /// </summary>
        public void Execute_DPC10_UFP()
        {
            try
            {
                bool isDRD = false;
                bool isMultifunctional = false;
                Status? vbusStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VBUS_Voltage);

                if (ModuleHelper.DpDeviceType == DPAltModeDeviceType.DRD)
                    isDRD = true;
                if (ModuleHelper.DPSinkType == DPAltModeSinkType.MultiFunctionalDisplay)
                    isMultifunctional = true;
                int CCMsgCount_Bef = objTestComm.m_StrmSrv.GetCCLineMsg.Count();


                for (int i = 0; i < TestCaseList.Count; i++)
                {
                    TestCaseDetails testObj = TestCaseList[i];
                    if (testObj.IsSelected)
                    {
                        objTester.SetControllerConfiguration(ControllerConfigEnum.UFPpwrsnkdrDatasnkCaptoute);
                    }

                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, ("DPAltModeFactory-> Execute_DPC10_UFP()" + e));
            }
        }

        /// <summary>
        /// Runs only for a DFP, DFP cable plug or DRD device whose SOP capability is UfpD or Both.
        /// Anything else is marked NotApplicable with the value that failed the check.
        /// </summary>
        public bool TC_10_2_1_Enter_Mode_ACK_Response(TestCaseDetails testObj)
        {
            bool IsSuccess = false;
            try
            {
                PDValidationHelper PDVHelper = new PDValidationHelper(objConfigHelp);

                //For Status as well as Configure, we need to ensure that the SOP fields are matching as per the supported fields.
                //So need to get the supported features for SOP.
                PDVHelper.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type DeviceType, out SOP_DP_Capability UFPDCapability, out DPAM_Version DPAM_Version);
                if ((DeviceType == DP_Alt_Mode_Device_Type.DFP || DeviceType == DP_Alt_Mode_Device_Type.DFP_Cable_Plug) || (DeviceType == DP_Alt_Mode_Device_Type.DRD))
                {
                    if ((UFPDCapability == SOP_DP_Capability.UfpD) || (UFPDCapability == SOP_DP_Capability.Both))
                    {
                        // Message validation is turned off during bring-up, so only the Enter Mode
                        // ACK check below decides the verdict.
                        TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, IsValidateMsgs: false);
                        m_DpTestEngine.TC_10_2_1_Enter_Modes_ACK_Response(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Capability : {UFPDCapability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for  DP_Alt_Mode_Device_Type : {DeviceType.DeclaredName()}");
                }

            }
            catch (Exception e)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_2_1_Enter_Mode_ACK_Response()" + e);
            }
            // Runs after the try/catch, so the service stops whether the test ran, was not
            // applicable, or threw.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return IsSuccess;
        }
        /// <summary>
        /// Brings up the UFP side with full discovery validation, sends a DP Status command and
        /// checks the reply. Unlike TC_10_2_2_Status_Update_Command, it has no applicability check,
        /// does not call Stop_Service, and passes false as the last argument to the status check.
        /// </summary>
        public bool TC_10_2_2_Status_Update_Command_Connector_Cases(TestCaseDetails testObj, int expectedStatusBits = -1)
        {
            bool IsSuccess = false;
            try
            {
                bool result = TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, IsValidateMsgs: true);
                if (result)
                {
                    // Builds the Status VDO from fixed field values. Only its 32-bit result is
                    // used, as the runtime command payload.
                    uint objDPSTatus = objTester.GetVdoDpAltModeStatus_Response_UFP(65281, 1, 0, 1, 0, 0, 0, 1, 0);

                    // BitConverter.GetBytes gives 4 bytes in the machine's byte order (least
                    // significant byte first on little-endian hosts).
                    byte[] dataArray = BitConverter.GetBytes(objDPSTatus);
                    objTester.SendRuntimeCommand(VDM_CMD.DpStatus, dataArray);
                    // Gives the unit time to answer before the capture is checked.
                    objTestComm.WaitFor(4000);
                    // expectedStatusBits defaults to -1 when the caller gives no expected status
                    // bits.
                    m_DpTestEngine.TC_10_2_2_Status_Update_Command(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg, expectedStatusBits, false);
                }
            }
            catch (Exception e)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_2_2_Status_Update_Command()" + e);
            }

            return IsSuccess;
        }

        /// <summary>
        /// Same Status-command flow as the connector variant, with the device-type and capability
        /// applicability checks and a final Stop_Service. Bring-up runs without discovery
        /// validation, and the last argument to the status check is true.
        /// </summary>
        public bool TC_10_2_2_Status_Update_Command(TestCaseDetails testObj, int expectedStatusBits = -1)
        {
            bool IsSuccess = false;
            try
            {
                PDValidationHelper PDVHelper = new PDValidationHelper(objConfigHelp);

                //For Status as well as Configure, we need to ensure that the SOP fields are matching as per the supported fields.
                //So need to get the supported features for SOP.
                PDVHelper.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type DeviceType, out SOP_DP_Capability UFPDCapability, out DPAM_Version DPAM_Version);
                if ((DeviceType == DP_Alt_Mode_Device_Type.DFP || DeviceType == DP_Alt_Mode_Device_Type.DFP_Cable_Plug) || (DeviceType == DP_Alt_Mode_Device_Type.DRD))
                {
                    if ((UFPDCapability == SOP_DP_Capability.UfpD) || (UFPDCapability == SOP_DP_Capability.Both))
                    {
                        // The bring-up result is ignored here, so the Status command is sent even
                        // if the contract or discovery failed.
                        TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, IsValidateMsgs:false);
                        uint objDPSTatus = objTester.GetVdoDpAltModeStatus_Response_UFP(65281, 1, 0, 1, 0, 0, 0, 1, 0);
                        byte[] dataArray = BitConverter.GetBytes(objDPSTatus);
                        objTester.SendRuntimeCommand(VDM_CMD.DpStatus, dataArray);
                        objTestComm.WaitFor(4000);
                        m_DpTestEngine.TC_10_2_2_Status_Update_Command(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg, expectedStatusBits, true);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Capability : {UFPDCapability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type : {DeviceType.DeclaredName()}");
                }

            }
            catch (Exception e)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> TC_10_2_2_Status_Update_Command()" + e);
            }
            // Stops the service on every path, including NotApplicable and exceptions.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return IsSuccess;
        }
        /// <summary>
        /// Reports whether the unit's cable is captive by reading the CableVdo field of the SOP
        /// Discover Modes ACK. It returns true when the request or ACK is missing, or when the
        /// field is neither 0 nor 1, and false on any exception.
        /// </summary>
        public bool ValidateCativeCableSupportCaps(TestCaseDetails testObj)
        {
            bool isCaptive = true;
            try
            {
                PDOElement currentPDOElement = new PDOElement();
                ValidateMsgSeq MsgSeq_prc = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.Initiator_REQ, true);
                ValidateMsgSeq MsgSeq_rsp = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.Responder_ACK, false);

                // The ACK is looked up only after a Discover Modes request from the initiator is
                // found on SOP.
                PDMessage objDIDPrc = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, MsgSeq_prc, SOP_TYPE.SOP);

                if (objDIDPrc is object)
                {
                    PDMessage objDIDRes = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, MsgSeq_rsp, SOP_TYPE.SOP);

                    if (objDIDRes is object)
                    {
                        // Reads entry 1 of the ACK's PdoList. If the list is too short, the
                        // exception is caught and the result becomes false.
                        if (UsbPDHelper.TryGetHeaderMsgElement(objDIDRes.PdoList[1], PDOEnum.CableVdo, out currentPDOElement))
                        {
                            // 0 means captive (true) and 1 means not captive (false). Any other
                            // value keeps the initial true.
                            if (currentPDOElement.DecValue == 0d)
                            {
                                isCaptive = true;
                            }
                            else if (currentPDOElement.DecValue == 1d)
                            {
                                isCaptive = false;
                            }

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "Captive Cable Dec Value ::" + currentPDOElement.DecValue.ToString() + ", Description : " + currentPDOElement.Desc);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                isCaptive = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Considerable, "DPAltModeFactory-> ValidateCativeCableSupportCaps()" + e);
            }
            return isCaptive;
        }
    }
}
