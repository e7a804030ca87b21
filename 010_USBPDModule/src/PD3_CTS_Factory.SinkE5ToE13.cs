/*
 * Runs USB Power Delivery sink compliance checks in which the tester acts as source and drives a
 * device under test (DUT) over the CC line. Most checks follow the same steps. The tester first
 * sets up its source capabilities with ConfigSRCPDO and simulates a PD contract. It then loads a
 * message group from a paired Config method, switches the controller to Tx500usBypassError, waits
 * and counts messages. Finally it hands the captured CC-line list to a SinkTestsRev3 check, or
 * walks that list itself. IsUnchunkedExtendedSupported reads a static port setting that picks the
 * Configure_PDC mode for several contracts. Every test ends by calling Stop_Service, and some also
 * restore controller settings the test changed.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Management;
using System.Reflection;
using System.Threading;
using TestCaseHelper;
using static BeltaRex.PD_Controller;
using static USB_PDModule.ModuleHelper;
using TestResult = AppFrameWork.TestResult;

/// <summary>
///  Class constains PD3 CTS test apis 
/// </summary>

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        private bool IsUnchunkedExtendedSupported()
        {
            // Starts as true, so a missing setting or an exception both report support. Only a
            // setting read back as Status.OFF turns it off.
            bool autosupported = true;
            try
            {
                // A null result means the port element is absent, and the default stays in place.
                Status? isAutoUnchunkSupported = GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD3_Auto_Unchunk);
                if (isAutoUnchunkSupported != null)
                {
                    if (isAutoUnchunkSupported == Status.OFF)
                    {
                        autosupported = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged and the default true is returned, so callers go on
                // with the auto-unchunked contract mode.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return autosupported;
        }

        #region SNK Tests

        #region SNK3_E6_UnKnown_Status_Same_As_SourceNotResponsive
        /// <summary>
        /// SNK3_E6_UnKnown_Status_Same_As_SourceNotResponsive
        /// </summary>
        /// <returns>FwMsgGrp</returns>
		private FwMsgGrp Config_SNK_Tests6()
		{
			// The group is built in order: a leading entry with header values 282, 0, 0, then the
			// Alert message the DUT must react to.
			FwMsgGrp configMsgGrp = new FwMsgGrp();
			try
			{
                // Uses the same constructor flags and header as the leading entry of every other
                // Config method here, so these groups share the same first step.
                FwMsgCfg capcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                capcfg.UpdateHeader(282, 0, 0);
                configMsgGrp.msgList.Add(capcfg);

				FwMsgCfg cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                // Sets RxExpTimer to 10, which is far shorter than the 500 used for Get_Source_Cap
                // in the E12 group.
                cfg.RxExpTimer = 10;
				cfg.UpdateHeader(MsgType.Alert, 2, 1);
				// A single payload word with only bit 27 set (1 << 27 = 0x08000000). All other
				// bits are zero.
				cfg.UpdatePayload(new List<uint>() { 1 << 27 });
                configMsgGrp.msgList.Add(cfg);					
			}
			catch (Exception ex)
			{
				// On any failure the partly filled group is dropped and an empty one is returned.
				// The caller then loads a group with no messages instead of a half-built one.
				configMsgGrp = new FwMsgGrp();
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_SNK_Tests6()" + ex);
			}
			return configMsgGrp;
		}
        /// <summary>
        /// Exe_SNK_Tests6
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests6(TestCaseDetails testObj)
		{
			try
			{
				SinkTestsRev3 objSinkTestsRev3 = new SinkTestsRev3();
				// The contract uses SenderDR and default Rp, passes no pre-contract group, and
				// tells the tester to answer with Accept. The Alert is sent only after this
				// succeeds.
				ReturnStatus objStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SenderDR, RpValue.Def, null, new
					Configure_PDC(MsgType.Accept), testObj.DisplayName);
				if (objStatus.Status)
				{
					FwMsgGrp grp = Config_SNK_Tests6();
					// The group is marked as Message type before it is loaded, which is how the
					// later Config groups in this file are sent as well.
					grp.cfgType = FwMsgCfgType.Message;
					// The message count is read before the group is loaded and sent. The later
					// VerifyChangeInMsgCount and the field checks then look at traffic captured
					// after this point.
					ObjCommunication.GetMsgCount();
					objTester.ConfigGroupMsgs(grp);
					objTester.SetControllerConfiguration(ControllerConfigEnum.Tx500usBypassError);
					ObjCommunication.WaitFor(m_captureDelay);
					// Arguments 1, 4 and 2 are passed as is. E12 passes 2 as its first argument
					// for its longer group.
					ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
					objSinkTestsRev3.SNK3_E6_Get_Status_Fields_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
				}
				else
				{
					// A failed contract skips the group entirely, and the contract status is
					// recorded as the test failure.
					UpdatePDC_Fail(ComplianceTestEnum.SNK3_E6_UnKnown_Status_Same_As_SourceNotResponsive, objStatus);
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Exe_SRC_Tests6()" + ex);
			}
            // Runs after the try/catch, so the service is stopped whether the test passed, failed
            // or threw.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion

        #region SNK3_E9_Manufacturer_Info_Sent_Timely
        /// <summary>
        /// SNK3_E9_Manufacturer_Info_Sent_Timely
        /// </summary>
        /// <returns>FwMsgGrp</returns>
        private FwMsgGrp Config_SNC_Tests9()
        {
            // Same two-step shape as the E6 group: the leading entry, then one ManufacturerInfo
            // extended message.
            FwMsgGrp configMsgGrp = new FwMsgGrp();
            try
            {
                FwMsgCfg capcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                capcfg.UpdateHeader(282, 0, 0);
                configMsgGrp.msgList.Add(capcfg);

                //ManufacturerInfo Msg
                FwMsgCfg cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                // The extra true argument is passed only for this extended header. The
                // GetSourceCap header in test 10 omits it.
                cfg.UpdateHeader((MsgType)JE3MsgTypes.ManufacturerInfo, 2, 1, true);
                // Starts at 0x0002 for a DUT that handles unchunked extended messages.
                uint payload = 0x0002;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    // For a DUT that is not unchunked, bit 15 is added: 0x0002 | 0x8000 = 0x8002.
                    // This is the only difference between the two payloads.
                    payload = 0x8002;
                }
                cfg.UpdatePayload(new List<uint>() { payload });
                configMsgGrp.msgList.Add(cfg);
            }
            catch (Exception ex)
            {
                configMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_SNC_Tests9()" + ex);
            }
            return configMsgGrp;
        }

        /// <summary>
        /// Exe_SNK_Tests9
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests9(TestCaseDetails testObj)
        {
            try
            {
                // Source PDOs are set up before the contract, unlike E6, which starts the contract
                // directly.
                ConfigSRCPDO();
                SinkTestsRev3 objSinkTestsRev3 = new SinkTestsRev3();

                // The port setting picks the Configure_PDC constructor used below in place of a
                // fixed Accept reply.
                bool isautosupported = IsUnchunkedExtendedSupported();

                ReturnStatus objStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SenderDR, RpValue.Def, null, new
                    Configure_PDC(isautosupported), testObj.DisplayName);
                if (objStatus.Status)
                {
                    FwMsgGrp grp = Config_SNC_Tests9();
                    grp.cfgType = FwMsgCfgType.Message;
                    ObjCommunication.GetMsgCount();
                    objTester.ConfigGroupMsgs(grp);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Tx500usBypassError);
                    ObjCommunication.WaitFor(m_captureDelay);
                    // The message count and the capture delay follow the same order as in E6, so
                    // the ManufacturerInfo reply falls inside the captured window.
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                    objSinkTestsRev3.SNK3_E9_Manufacturer_Info_Sent_Timely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.SNK3_E9_Manufacturer_Info_Sent_Timely, objStatus);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Exe_SNK_Tests9()" + ex);
            }
            // Always stops the service, including after a logged exception.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        #endregion

        #region SNK3_E10_Source_Capabilities_Extended_sent_timely
        /// <summary>
        /// SNK3_E10_Source_Capabilities_Extended_sent_timely
        /// </summary>
        /// <returns>FwMsgGrp</returns>
        private FwMsgGrp Config_SNC_Tests10()
        {
            // The leading entry comes first, then a GetSourceCap control message with header
            // values 2 and 0 and no payload.
            FwMsgGrp configMsgGrp = new FwMsgGrp();
            try
            {
                FwMsgCfg capcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                capcfg.UpdateHeader(282, 0, 0);
                configMsgGrp.msgList.Add(capcfg);

                //GetSourceCap Msg
                FwMsgCfg cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                cfg.UpdateHeader((MsgType)JE3MsgTypes.GetSourceCap, 2, 0);
                configMsgGrp.msgList.Add(cfg);
            }
            catch (Exception ex)
            {
                // Returns an empty group on failure, as the other Config methods do.
                configMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_SNC_Tests10()" + ex);
            }
            return configMsgGrp;
        }

        /// <summary>
        /// Exe_SNK_Tests10
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests10(TestCaseDetails testObj)
        {
            try
            {
                // Same setup as E9: source PDOs first, then a contract whose mode comes from
                // IsUnchunkedExtendedSupported.
                ConfigSRCPDO();
                SinkTestsRev3 objSinkTestsRev3 = new SinkTestsRev3();

                bool isautosupported = IsUnchunkedExtendedSupported();

                ReturnStatus objStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SenderDR, RpValue.Def, null, new
                    Configure_PDC(isautosupported), "Exe_SNK_Tests10");
                if (objStatus.Status)
                {
                    FwMsgGrp grp = Config_SNC_Tests10();
                    grp.cfgType = FwMsgCfgType.Message;
                    ObjCommunication.GetMsgCount();
                    objTester.ConfigGroupMsgs(grp);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Tx500usBypassError);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                    // The extended source-capabilities timing check reads the whole captured
                    // CC-line list.
                    objSinkTestsRev3.SNK3_E10_Source_Capabilities_Extended_sent_timely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.SNK3_E10_Source_Capabilities_Extended_sent_timely, objStatus);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Exe_SNK_Tests10()" + ex);
            }
            // Always stops the service after the check, the failure update or a logged exception.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion

        #region SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended

        /// <summary>
        /// Exe_SNK_Tests5
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests5(TestCaseDetails testObj)
        {
            try
            {
                SinkTestsRev3 objSinkTestsRev3 = new SinkTestsRev3();
                // This group goes to SimulatePDContract itself, so its settings apply while the
                // contract is set up. The other tests configure the tester only after the
                // contract.
                FwMsgGrp msgGrp =new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.NotToSendReply;
                // Sets the tester not to reply to extended messages. The next AddRange takes what
                // m_databuffer_PDC then holds, so each configuration call must come before its
                // copy.
                objTester.ConfigExtnMsgResponse(MsgType.Extended, C2_CustomCfg.Not_To_Send_Reply);
                FwMsgCfg msg1 = new FwMsgCfg();
                // AddRange copies the buffer's current contents into the entry, so a later call
                // that writes m_databuffer_PDC does not change this entry.
                msg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                msgGrp.msgList.Add(msg1);
                // Sets a count of 50 for not sending Get_Source_Cap extended-control responses.
                // The cleanup below resets this count to 0.
                objTester.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.Extended, (VDM_CMD)EXTENDED_CONTROL_RspType.Get_Source_Cap);
                FwMsgCfg msg2 = new FwMsgCfg();
                msg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                msgGrp.msgList.Add(msg2);
                ReturnStatus objStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SenderDR, RpValue.Def, msgGrp, new
                         Configure_PDC(MsgType.Accept), testObj.DisplayName);
                if (objStatus.Status)
                {
                    // The check runs right after the contract, with no extra wait, on the CC-line
                    // list captured during setup.
                    objSinkTestsRev3.SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended, objStatus);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Exe_SRC_Tests6()" + ex);
            }
            // Cleanup runs outside the try/catch, so the tester goes back to replying with GoodCRC
            // on control messages and the not-send count goes back to 0, even after an exception.
            objTester.ConfigExtnMsgResponse(MsgType.Extended, C2_CustomCfg.Reply_Goodcrc_Ctrlmsg);
            objTester.CfgCnt_Not_To_Send_Packet_Extended(0, MsgType.Extended, (VDM_CMD)EXTENDED_CONTROL_RspType.Get_Source_Cap);
            // A 1000 wait between restoring the tester and stopping the service.
            ObjCommunication.WaitFor(1000);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion

        #region SNK3_E11_Receiving_chunked_extended_message
        public void SNK3_E11_Receiving_chunked_extended_message(TestCaseDetails testObj)
        {
            try
            {
                // ConfigSRCPDO(false) applies a different source PDO setup only for this test.
                ConfigSRCPDO(false);
                // Runs the chunked extended-message receive test with SenderDR.
                Receiving_chunked_extended_message(testObj, ControllerConfigEnum.SenderDR);
                // Puts back the usual source PDO setup. This line is skipped if the call above
                // throws, because the catch only logs.
                ConfigSRCPDO();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E1_Request_Fields_Checks()" + ex);
            }
        }
        #endregion

        #region SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value
        private FwMsgGrp Config_SNK3_E12()
        {
            // Starts as null, and null is also the failure result. A null return makes the
            // caller's grp.cfgType assignment throw into its own catch and cleanup.
            FwMsgGrp configMsgGrp = null;
            try
            {
                // Tester communication is switched off while the controller calls below fill
                // m_databuffer_PDC. It is switched back on after the try/catch on every path.
                objTester.IsTesterCommEn = false;

                // Five entries in order: DR_Swap without GoodCRC, change to RpDef, change Rd, the
                // leading entry, then Get_Source_Cap. The DUT's Soft_Reset is expected after that
                // sequence.
                configMsgGrp = new FwMsgGrp();

                //No GoodCRC
                FwMsgCfg cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Each entry copies the bytes in m_databuffer_PDC right after its controller call.
                // Reordering a call and its AddRange would copy the wrong settings.
                objTester.DisableGoodCRC_IndivdualPDMessage(MsgType.DR_Swap, false,0,true);  //DRSwap Message
                cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                configMsgGrp.msgList.Add(cfg);

                //do change DUT comm config
                cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetControllerConfiguration(ControllerConfigEnum.RpDef);
                cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                configMsgGrp.msgList.Add(cfg);

                //do change tester comm config
                cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rd_Change);
                cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                configMsgGrp.msgList.Add(cfg);

                FwMsgCfg capcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                capcfg.UpdateHeader(282, 0, 0);
                configMsgGrp.msgList.Add(capcfg);

                //Get_Source_Cap Msg
                cfg = new FwMsgCfg(true, false, SOP_TYPE.SOP, false);
                cfg.UpdateHeader(MsgType.Get_Source_Cap, 2, 0);
                // RxExpTimer and TxTimer are both 500 for the final Get_Source_Cap, so that
                // message waits longer than the E6 Alert's 10.
                cfg.RxExpTimer = 500;
                cfg.TxTimer = 500;
                configMsgGrp.msgList.Add(cfg);
            }
            catch (Exception ex)
            {
                // Also set true here before the unconditional reset below, so no failure path
                // leaves tester communication off.
                objTester.IsTesterCommEn = true;
                configMsgGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_SNK3_E12_Soft_Reset()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return configMsgGrp;
        }
        public bool SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value(TestCaseDetails testObj)
        {
            bool ret = false;
            try
            {
                ConfigSRCPDO();
                bool autosupported = IsUnchunkedExtendedSupported();
                // The contract name gets a "_Sink" suffix, and Stop_Service at the end uses the
                // same suffix.
                ReturnStatus objStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SenderDR, RpValue.Def, null, new Configure_PDC(autosupported), testObj.DisplayName + "_Sink");
                // A failed contract records the returned result and error and stops the service.
                // The early return skips the Normal, Rd_Normal and Rp3A0 restore at the end.
                if (!objStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objStatus.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                ObjCommunication.GetMsgCount();
                FwMsgGrp grp = Config_SNK3_E12();
                grp.cfgType = FwMsgCfgType.Message;
                // The count is read again after the group is built, just before it is loaded.
                ObjCommunication.GetMsgCount();
                objTester.ConfigGroupMsgs(grp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tx500usBypassError);
                // The scan below starts at m_PrevMsgind, so only messages after that index are
                // checked.
                ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);
                bool isGotoMinCaptured = false;
                bool isSourceCapCaptured = false;
                // Two flags are set in order. A tester-sent Get_Source_Cap sets the first, and
                // only after that does a DUT-sent Soft_Reset set the second and end the loop. A
                // Soft_Reset seen before the Get_Source_Cap is ignored.
                for (int i = ObjCommunication.m_PrevMsgind; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Get_Source_Cap && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                        isGotoMinCaptured = true;
                    if (isGotoMinCaptured && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Soft_Reset && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                    {
                        isSourceCapCaptured = true;
                        break;
                    }
                }
                if (isGotoMinCaptured)
                {
                    if (isSourceCapCaptured)
                    {
                        // The response time is measured from DR_Swap to the DUT's Soft_Reset, from
                        // m_PrevMsgind on, against the value 16.1.
                        ValidateMsgSeq mesgSeq1 = new ValidateMsgSeq(MsgType.DR_Swap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.IncomingMsg);
                        ValidateMsgSeq mesgSeq2 = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.IncomingMsg);
                        objHelper.ValidateResponseTime_Msgpck_PD3_Debug(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, mesgSeq1, mesgSeq2, 16.1, -1, false, ObjCommunication.m_PrevMsgind);
                    }
                    else
                    {
                        // The tester's Get_Source_Cap was captured but no later DUT Soft_Reset
                        // followed it.
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to Send SoftReset message");
                    }
                }
                else
                {
                    // Not even the tester's Get_Source_Cap was captured, so the result is WARNING
                    // rather than FAIL.
                    testObj.TestResultObject.UpdateTestResult(TestResult.WARNING);
                    testObj.TestResultObject.UpdateTestDesc("Could not able to Capture Get_Source Cap message, verify Protocol Capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                // Restores normal controller, Rd and Rp3A0 settings after an exception. The same
                // three calls run again just below, so this path restores twice.
                objTester.SetControllerConfiguration(ControllerConfigEnum.Normal);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rd_Normal);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rp3A0);
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value()" + ex);
            }
            // Undoes the RpDef and Rd_Change settings from the E12 group on both the normal and
            // the exception paths.
            objTester.SetControllerConfiguration(ControllerConfigEnum.Normal);
            objTester.SetControllerConfiguration(ControllerConfigEnum.Rd_Normal);
            objTester.SetControllerConfiguration(ControllerConfigEnum.Rp3A0);
            ObjCommunication.Stop_Service(testObj.DisplayName + "_Sink", true, testObj);
            return ret;
        }
        #endregion


        #region SNK3_E13_SinkPPSPeriodicTimer_Timeout
        public bool SNK3_E13_SinkPPSPeriodicTimer_Timeout(TestCaseDetails testObj)
        {
            bool ret = false;
            try
            {
                ConfigSRCPDO();
                // Contract with an Accept reply. The 10000 wait below runs before the status
                // check, even when the contract failed.
                ReturnStatus objStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.SenderDR, RpValue.Def, null, new
                        Configure_PDC(MsgType.Accept), testObj.DisplayName);
                ObjCommunication.WaitFor(10000);
                if (!objStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objStatus.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                // supplyType stays NONE if no DUT Request has a usable object position.
                PDOElement pdo = null;
                PowerSupplyType supplyType = PowerSupplyType.NONE;
                // Walks the whole capture for DUT Requests. The object position is 1-based:
                // position 3 becomes index 2 in the tester's source-capability list. The index is
                // used only when the list is long enough.
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Request && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                    {
                        UsbPDHelper.TryGetPayloadMsgElement(ObjCommunication.m_StrmSrv.GetCCLineMsg[i].PdoList, (PDOEnum)PPOStatus.Source_PDO_Position_Reported_in_Object_Position, out pdo);
                        if (pdo.ParamValue != 0)
                        {
                            // ParamValue is non-zero here, so subtracting 1 cannot wrap the
                            // unsigned value.
                            uint PDOPos = pdo.ParamValue - 1;
                            if (UsbPDHelper.m_Tester_src_capList.Count > PDOPos)
                            {
                                PDOElement vbusSupported = UsbPDHelper.m_Tester_src_capList[(int)PDOPos].GetPDOElement(PDOEnum.VBus, "");
                                // The VBus element of the chosen PDO decides the supply type. The
                                // loop stops at the first APDO. Otherwise supplyType keeps the
                                // type of the last Request checked.
                                supplyType = UsbPDHelper.GetSupplyType(vbusSupported.ParamValue);
                                if (supplyType == PowerSupplyType.APDO)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // The count is read again before the sequence check. The later periodic-request
                // scan starts from m_PrevMsgind.
                ObjCommunication.GetMsgCount();
                // Expects a tester Source_Capabilities followed by a DUT Request. If this is not
                // met, the result is NOT_APPLICABLE and not FAIL.
                ValidateMsgSeq mesgSeq1 = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.IncomingMsg);
                ValidateMsgSeq mesgSeq2 = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.IncomingMsg);

                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, mesgSeq1, mesgSeq2))
                {
                    if (supplyType == PowerSupplyType.APDO)
                    {

                        // The 11000 sleep lets the DUT send further Requests before the capture is
                        // scanned.
                        Thread.Sleep(11000);                       
                        bool isReqApproved = false;
                        int indx = 0;
                        for (int i = ObjCommunication.m_PrevMsgind; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Request && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                            {
                                // The gap is this Request's start minus the stop time of the
                                // message just before it. For example, with a stop of 100.0 and a
                                // start of 108.0, the gap is 8.0. That is below 15.0, so the
                                // Request counts.
                                if ((ObjCommunication.m_StrmSrv.GetCCLineMsg[i].dStartTime - ObjCommunication.m_StrmSrv.GetCCLineMsg[i - 1].dStopTime) < 15.0)
                                {
                                    // indx is still 0 at the first counted Request, so that
                                    // Request alone approves the test and ends the scan.
                                    if (indx == 0)
                                    {
                                        isReqApproved = true;
                                        break;
                                    }
                                    indx++;
                                }
                                else
                                {
                                    // A Request with a gap of 15.0 or more writes FAIL and the
                                    // scan goes on. A later Request within the limit still ends in
                                    // PASS below.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("DUT took more than tPPSRequest[12s] to send request message");
                                }
                            }
                        }

                        // PASS when a Request was counted. Otherwise FAIL with the auto-request
                        // description.
                        if (isReqApproved)
                            testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to Auto request APDO_Request");
                        }
                    }
                    else
                    {
                        // The DUT's Request did not pick an APDO, so the periodic timer does not
                        // apply.
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        testObj.TestResultObject.UpdateTestDesc("DUT doesn't Requested APDO");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc("DUT doesn't Requested APDO");
                }
            }
            catch (Exception ex)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E13_SinkPPSPeriodicTimer_Timeout()" + ex);
            }
            // Stops the service on every path except the early contract-failure return, which
            // stops it itself.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return ret;
        }
        #endregion

        #endregion

    }
}
