/*
 * Extends DPAltModeFactory with a DisplayPort Alt Mode test, a controller-configuration routine
 * and an offline debug entry point. The test first checks the VIF-declared port type and SOP
 * capability. It then brings up the UUT and walks a fixed VDM exchange with the tester: Discover
 * Identity, DP Status Update, then DP Configuration. Each step searches the captured CC-line
 * message list, objTestComm.m_StrmSrv.GetCCLineMsg, for the expected message, and an earlier
 * step's message anchors the next search. Results go to the TestResultObject, and services are
 * stopped at the end unless the Status request is missing.
 */
namespace USB_PDModule
{
    using SelvaDex;
    using System;
    using System.Text;
    using System.Windows.Forms;
    using AppFrameWork;
    using System.ComponentModel;
    using System.Management;
    using Microsoft.Win32;
    using System.Linq;
    using BeltaRex;
    using USB_PDModule.USBPD_Rev2;
    using TestCaseHelper;
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// Checks the time from an HPD event to the PD message (informative test)
        /// </summary>
        public bool TC_10_2_4_Time_from_HPD_Event_to_PD_Message_Informative(TestCaseDetails testObj)
        {
            // bRet is both the applicability flag and the return value, and nothing after bring-up
            // resets it. The method can therefore return true while recording NotApplicable,
            // InCompleteTest or Passed, so callers must read the outcome from TestResultObject.
            bool bRet = true;
            try
            {
                PDValidationHelper objHelper = new PDValidationHelper(objConfigHelp);

                //DP_Alt_Mode_Device_Type(PortA)
                SelvaDex.DP_Alt_Mode_Device_Type dpDevTypePortA;
                SelvaDex.SOP_DP_Capability spDPCapPortA;
                SelvaDex.DPAM_Version dpamVerPortA;
                // The VIF values come from objConfigHelp through PDValidationHelper; this test
                // decides applicability only from the first two.
                objHelper.GetApplicableVIFFields(out dpDevTypePortA, out spDPCapPortA, out dpamVerPortA);

                // Both conditions must hold for the test to run. The device type must include
                // DFP_D, and the SOP capability must also include DFP_D. A port that fails either
                // check is marked NotApplicable, with the offending value's declared name in the
                // description.
                if (dpDevTypePortA == DP_Alt_Mode_Device_Type.DFP_D ||
                    dpDevTypePortA == DP_Alt_Mode_Device_Type.Both_DFP_D_and_UFP_D_Supported)
                {
                    //DP_SOP_Capability(PortA)
                    if (spDPCapPortA == SOP_DP_Capability.DFP_D_Mode_Supports_as_Source_DP_Source_Pins_Only ||
                        spDPCapPortA == SOP_DP_Capability.Both_UFP_D_and_DFP_D_Modes_Supported)
                    {
                        //Do nothing. Test case is applicable.
                        bRet = true;
                    }
                    else
                    {
                        bRet = false;
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability : {0}", spDPCapPortA.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    bRet = false;
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type : {0}", dpDevTypePortA.DeclaredName()), -1, false);
                }

                // A non-applicable port skips all tester traffic, goes straight to Stop_Service
                // and returns false.
                if (bRet)
                {
                    //Connect the UUT to the tester. 
                    bRet = TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, true, true);
                    if (bRet)
                    {
                        //Discover Identity (SOP)
                        ValidateMsgSeq objReq = new ValidateMsgSeq(VDM_CMD.VDM_DISCOVER_IDENTITY, VDM_CMD_Type.ACK,
                                    false, 0, SOP_TYPE.SOP_PACKET, 0, MsgType.DATA_VENDOR_DEFINED);
                        // If the Discover Identity ACK is not found in the captured list, every
                        // later step is skipped and this method records no further result.
                        PDMessage getReqMsg = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg,
                                        objReq, SOP_TYPE.SOP_PACKET, null, 0);

                        if (getReqMsg != null)
                        {
                            // The tester packs the nine field values into one 32-bit VDO; the
                            // literal values are passed through as given.
                            uint ProductVDO = objTester.GetVdoDpAltModeStatus_Response_UFP(
                                            0xFF01u,
                                            3u,
                                            0u,
                                            1u,
                                            0u,
                                            0u,
                                            0u,
                                            1u,
                                            0u);

                            // BitConverter.GetBytes uses the machine's byte order, so the payload
                            // is the VDO in host order, least significant byte first on
                            // little-endian hosts.
                            byte[] bData = BitConverter.GetBytes(ProductVDO);
                            objTester.SendRuntimeCommand(VDM_CMD.VDM_DP_STATUS_REQ, bData, SOP_TYPE.SOP_PACKET);

                            //Wait for DUT to process the VDM
                            objTestComm.WaitFor(4000);

                            //validate aginst PD messege.
                            ValidateMsgSeq VenReq = new ValidateMsgSeq(VDM_CMD.VDM_DP_STATUS_REQ,
                                            VDM_CMD_Type.REQ, true, 0, SOP_TYPE.SOP_PACKET, 0,
                                            MsgType.DATA_VENDOR_DEFINED);
                            // This confirms that the tester's own Status request appears on the CC
                            // line. Its dStartTime becomes the lower time bound for finding the
                            // DUT's reply.
                            PDMessage objVenVarReq = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg,
                                                    VenReq, SOP_TYPE.SOP_PACKET, null, 0);

                            if (objVenVarReq == null)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("Tester did not send a DP_StatusUpdate messege",
                                                                           -1, false);
                                return false;
                            }

                            ValidateMsgSeq dispStus = new ValidateMsgSeq(VDM_CMD.VDM_DP_STATUS_REQ,
                                                    VDM_CMD_Type.ACK, false, 0, SOP_TYPE.SOP_PACKET, 0,
                                                    MsgType.DATA_VENDOR_DEFINED);
                            // The window runs from the request's start time up to double.MaxValue,
                            // so there is no upper time limit on the ACK.
                            PDMessage dispStus_ack = objTestComm.objHelper.DP_ALT_Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, dispStus,
                                                                SOP_TYPE.SOP_PACKET, null, objVenVarReq.dStartTime, double.MaxValue);

                            // If no ACK is found, the same window is searched again for a NAK. A
                            // NAK marks the test NotApplicable; neither reply gives
                            // InCompleteTest.
                            if (dispStus_ack == null)
                            {
                                dispStus = new ValidateMsgSeq(VDM_CMD.VDM_DP_STATUS_REQ, VDM_CMD_Type.NAK, false, 0, SOP_TYPE.SOP_PACKET, 0,
                                                   MsgType.DATA_VENDOR_DEFINED);
                                dispStus_ack = objTestComm.objHelper.DP_ALT_Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, dispStus,
                                                                   SOP_TYPE.SOP_PACKET, null, objVenVarReq.dStartTime, double.MaxValue);

                                if (dispStus_ack != null)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                    testObj.TestResultObject.UpdateTestDesc("UUT sent NAK for the DP_StatusUpdate message",
                                                                               -1, false);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.InCompleteTest);
                                    testObj.TestResultObject.UpdateTestDesc("UUT did not send ACK/NAK for the DP_StatusUpdate message", -1, false);
                                }
                            }
                            else
                            {
                                PDOElement objpdoVDO2 = new PDOElement();

                                // The DP_CONNECTION field is parsed from the element at index 1 of
                                // the ACK's PdoList. If parsing fails, no result is recorded for
                                // this branch.
                                if (UsbPDHelper.TryGetHeaderMsgElement(dispStus_ack.PdoList[1], PDOEnum.DP_CONNECTION, out objpdoVDO2))
                                {
                                    //Only DP source device connected
                                    if (objpdoVDO2.ParamValue == 1u)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                        testObj.TestResultObject.UpdateTestDesc("Display Port Status Update is ACK indicating that only DP Source device is connected", -1, false);
                                    }
                                    else
                                    {
                                        //Tester sends the DP_Configuration message
                                        objTester.Configure_DpAltMode_VDM_DP_CONFIG_INIT(0xFF00u, 2u, 0u, 0u);
                                        // The 1000 ms wait separates the configuration setup from
                                        // the runtime command sent below.
                                        objTestComm.WaitFor(1000);
                                        uint configVDO = 0u;
                                        configVDO = objTester.GetVDO_DPConfig(0xFF01u, 2u, 0u, 1u);
                                        // Bytes 0 to 6 are sent unchanged. Bytes 7 to 10 are
                                        // placeholders that the next four lines overwrite.
                                        byte[] configData = new byte[] { 0x00, 0x4F, 0x20, 0x11, 0x81, 0x01, 0xFF, 0x00, 0x00, 0x00, 0x00 };
                                        // The VDO is written least significant byte first. For
                                        // example, configVDO 0x12345678 puts 0x78, 0x56, 0x34 and
                                        // 0x12 into bytes 7 to 10.
                                        configData[7] = (byte)(configVDO & 0xFFu);
                                        configData[8] = (byte)((configVDO >> 8) & 0xFFu);
                                        configData[9] = (byte)((configVDO >> 16) & 0xFFu);
                                        configData[10] = (byte)((configVDO >> 24) & 0xFFu);
                                        // The command argument is the enum's default value, so the
                                        // message content comes from the raw array.
                                        objTester.SendRuntimeCommand(default(VDM_CMD), configData, SOP_TYPE.SOP_PACKET);

                                        ValidateMsgSeq configReq = new ValidateMsgSeq(VDM_CMD.VDM_DP_CONFIG, true, 0, SOP_TYPE.SOP_PACKET);
                                        // The search starts at position 0 of the captured list. If
                                        // no DP Configure request is found, this method records no
                                        // result.
                                        PDMessage configReqMsg = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, configReq, 0, false);
                                        PDMessage configResp = null;
                                        if (configReqMsg != null)
                                        {
                                            // The scan starts at the request's own
                                            // ActualGlobalIndex and stops at the first DP_CONFIG
                                            // message typed ACK, NAK or BUSY. The request itself
                                            // matches only if its type is one of these.
                                            for (int index = configReqMsg.ActualGlobalIndex; index < objTestComm.m_StrmSrv.GetCCLineMsg.Count; index++)
                                            {
                                                PDMessage msg = objTestComm.m_StrmSrv.GetCCLineMsg[index];
                                                if (msg.vdmCmd == VDM_CMD.VDM_DP_CONFIG &&
                                                    (msg.vdmCmdType == VDM_CMD_Type.ACK ||
                                                     msg.vdmCmdType == VDM_CMD_Type.NAK ||
                                                     msg.vdmCmdType == VDM_CMD_Type.BUSY))
                                                {
                                                    configResp = msg;
                                                    break;
                                                }
                                            }

                                            // Any reply other than NAK falls through to Passed, so
                                            // a BUSY reply is counted the same as an ACK.
                                            if (configResp == null)
                                            {
                                                testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for the DP_Configuration message initiated by the tester", -1, false);
                                                testObj.TestResultObject.UpdateTestResult(TestResult.InCompleteTest);
                                            }
                                            else if (configResp.vdmCmdType == VDM_CMD_Type.NAK)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                                testObj.TestResultObject.UpdateTestDesc("DUT responded with NAK for the DP_Configuration", -1, false);
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // A caught exception is only logged. bRet keeps whatever value it had, and the
                // Stop_Service call below still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("DPAltModeFactory -->> TC_10_3_11_Time_from_HPD_Event_to_PD_Message_Informative {0}", exc), DebLogIdentifier.DebLogInfo);
            }

            //Stop Services
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRet;
        }

        /// <summary>
        /// Sets the controller configuration used to check the DUT type
        /// </summary>
        public void CheckDUT_Type()
        {
            //Set to Default controller configuration
            CheckDUTType_Method = true;
            // CheckDUTType_Method is set before the detach, and nothing in this method clears it
            // afterwards.
            Simulate_PDC_Detach("Sample", null, null, ControllerConfigEnum.Default);
            // The controller goes to Default first and then to Port_A_Device_Port_B, with a 1000
            // ms wait after each change.
            objTester.SetControllerConfiguration(ControllerConfigEnum.Default);
            objTestComm.WaitFor(1000);
            objTester.SetControllerConfiguration(ControllerConfigEnum.Port_A_Device_Port_B);
            objTestComm.WaitFor(1000);
            // The timestamped marker is written at Error level to the debug logger.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.DateTime.Now.ToString() + "-PDM#Val", DebLogIdentifier.DebLogInfo);
            int iCount = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
        }

        /// <summary>
        /// Only used for Debugging Offline
        /// </summary>
        public void Offline_Debug_DP()
        {
            try
            {
                // The test object is freshly constructed, so the test runs on its default
                // TestResultObject and DisplayName.
                TestCaseDetails siTest = new TestCaseDetails();

                // This test's return value and recorded result are not inspected here.
                TC_10_2_5_Proper_Pin_Assignment_Support_for_Recep(siTest);

                ValidateMsgSeq objectValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.VDM_DP_CONFIG,
                                    VDM_CMD_Type.REQ, false, 0, SOP_TYPE.SOP_PACKET, 0,
                                    MsgType.DATA_VENDOR_DEFINED);
                // A Rev3Helper searches Port A's full message list rather than GetCCLineMsg for a
                // DP Configure REQ, and the message it finds is not used afterwards.
                Rev3Helper pDHelper = new Rev3Helper();
                PDMessage responseMsg = pDHelper.Get_VDM_Message(objTestComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList,
                                objectValidateMsgSeq, SOP_TYPE.SOP_PACKET, null, 0);
            }
            catch (Exception exc)
            {
                // Exceptions from either call are logged with their full text and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ExecuteOfflineData_QC3Plus-->>" + exc, DebLogIdentifier.DebLogInfo);
            }
        }
    }
}
