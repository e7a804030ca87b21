/*
 * Runs a VCONN swap check in which the tester controller captures the DUT side, acts as consumer,
 * and sends VCONN_SWAP messages as a one-message timed group. The flow reads the RA test mode and
 * the vendor VIF fields first, then sets up the controller. For source types it negotiates a
 * contract with the tester as PORT_SRC; for sink types it does the same with the tester as
 * PORT_SNK. In each branch it runs up to two swap rounds and validates each one. Every round calls
 * ConfigGroupMsgs and GetMsgCount(1), then starts the group with GET_CHRGNG_LSADC_VALUE. It then
 * waits the group's TxRx time plus 3000 ms and reloads the shared m_msgList through
 * GetUpdatedMsgs. The message from the first round is later the reference point for a detach check
 * in the second round.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AppFrameWork;
using CalibLibrary;
using DPAuxDecoder;
using Brivatra.Core.FilesManager;
using PelvoTec;
using SelvaDex;
using BeltaRex;
using MigraDocCore.DocumentObjectModel;
using TestCaseHelper;

namespace USB_PDModule
{
	public partial class PD2_CTS_Factory_C2
	{
		/// <summary>
		/// Runs the VCONN swap sequence check against the DUT as a source, as a sink, or both when
		/// the type is USB_NonBRIVATRA, and adds one PDTestResult per sub-step. It returns false on an
		/// exception or on an early failure, and true when the test is skipped as not applicable.
		/// </summary>
		public bool ProtocolTest_PT_13_12_7_BMC_PROT_SEQ_VCSWAP(TestCaseHelper.TestCaseDetails testInfo)
		{
			// Only the catch block sets this to false. Returns inside the try hand back their own
			// value instead.
			bool bResult = true;

			try
			{
				// The RA test-mode field decides the whole run. If it cannot be read, the method
				// returns false before the controller is touched.
				Status? RAStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.RATestMode);

				if (!ModuleHelper.TryGetVIFElementStatus_New(RAStatus, testInfo.TestResultObject, USB_PD_Module_C2_Enums.RATestMode, true))
					return false;

				// Enabled means captive cable, so the case ends as Not_Tested with a true return,
				// and no contract or session has been started yet.
				if (RAStatus == Status.Enabled)
				{
					testInfo.TestResultObject.UpdateTestResult(TestResult.Not_Tested);
					testInfo.TestResultObject.UpdateTestDesc("Test case is not applicable for Captive cable Devices.");
					return true;
				}


				// Every later step depends on the RA cable being present. Without it the case
				// fails at this point, before any capture is set up.
				if (!ModuleHelper.Enable_Ra)
				{
					testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
					testInfo.TestResultObject.UpdateTestDesc("This Test case requires Northwind-SPL cable, please connect Northwind-SPL cable and re-run.");
					return false;
				}


				// Capturing the VCONN state machine entirely using 
				// Setup the DUT side for capture
				DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SETUP_DUT_SIDE_CAPTURE);
				// Set UUT PD Controller in Consumer Mode 
				DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.UUT_PORT_SNK);
				// PR, DR and VCONN swap behaviour and tester VCONN off are all applied here, ahead
				// of either contract simulation below.
				DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.INITIATE_NO_MSG_BYTES);
				DevPdCtrl.SendDRSwap(BeltaRex.DR_SWAP_ENUM.AS_UFP);
				DevPdCtrl.SendVCONNSwap(BeltaRex.VCONN_SWAP_ENUM.INITIATE_NO_MSG_BYTES);
				DevPdCtrl.ConfigureTesterVCONN(false);

				// These two flags are copied out of the vendor fields below. The swap validations
				// then use them as their expected-behaviour argument.
				bool stsVconnJustNeeded = false;
				bool stsNoVCONN = false;
				//// Unsupported , Not_Supported will be used to check the message rxd
				Status stsVCONNSmplSwap = Status.Unsupported;
				Status stsNoVCONNSmplSwap = Status.Unsupported;



				// Both vendor fields are read the same way. A field that cannot be read leaves its
				// variable at the Unsupported sentinel set above.
				Status? TEMPValueSrcVCONNSmplSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VendorTestVCONNSwap1);
				Status? TEMPValueNoVCONNSmplSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VendorTestVCONNSwap2);
				bool bsrcdvcSmplVCONNMgmt = ModuleHelper.TryGetVIFElementStatus_New(TEMPValueSrcVCONNSmplSwap, testInfo.TestResultObject, USB_PD_Module_C2_Enums.VendorTestVCONNSwap1, true);
				bool bsrcdvcNoVCONNMgmt = ModuleHelper.TryGetVIFElementStatus_New(TEMPValueNoVCONNSmplSwap, testInfo.TestResultObject, USB_PD_Module_C2_Enums.VendorTestVCONNSwap2, true);

				if (bsrcdvcSmplVCONNMgmt)
					stsVCONNSmplSwap = TEMPValueSrcVCONNSmplSwap.Value;

				if (bsrcdvcNoVCONNMgmt)
					stsNoVCONNSmplSwap = TEMPValueNoVCONNSmplSwap.Value;

				Status? SRCChargingTEMPValueSrcVCONNSrcRequire = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCChargingVendorVCONN);

				bool bSRCChrgngMgmt = ModuleHelper.TryGetVIFElementStatus_New(SRCChargingTEMPValueSrcVCONNSrcRequire, testInfo.TestResultObject, USB_PD_Module_C2_Enums.SRCChargingVendorVCONN, true);

				Status SRCChrgngVCONNSrcRequrdStates = Status.Unsupported;
				if (bSRCChrgngMgmt)
					SRCChrgngVCONNSrcRequrdStates = SRCChargingTEMPValueSrcVCONNSrcRequire.Value;



				// This check requires only VendorTestVCONNSwap1. VendorTestVCONNSwap2 is checked
				// only when the sink branch starts.
				if (stsVCONNSmplSwap == Status.Unsupported)
				{
					testInfo.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);

					testInfo.TestResultObject.UpdateTestDesc("Vendor Info VCONN_SWAP_TO_OFF_SUPPORTED field is not updated");
					return false;
				}
				// Example: Swap1 Enabled and Swap2 Disabled gives stsVconnJustNeeded true and
				// stsNoVCONN false. The source branch validates round one with true and round two
				// with false; the sink branch uses the reverse order.
				if (stsVCONNSmplSwap == Status.Enabled)
					stsVconnJustNeeded = true;
				if (stsNoVCONNSmplSwap == Status.Enabled)
					stsNoVCONN = true;

				/// get the vconn messages. 
				FwMsgGrp msggrpVconn = new FwMsgGrp();
				// This single timed VCONN_SWAP group is reused for every swap round in both
				// branches; only cfgType is reassigned.
				msggrpVconn.cfgType = FwMsgCfgType.TIME_DEFINED;
				FwMsgCfg VconnAccpt = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
				VconnAccpt.UpdateHeader(MsgType.VCONN_SWAP, 1, 0, false);
				msggrpVconn.msgList.Add(VconnAccpt);

				// SRCV and CC are the channels passed to both contract simulations.
				List<LSADC_Channel> ListChrgChnl = new List<LSADC_Channel>();
				ListChrgChnl.Add(LSADC_Channel.SRCV);
				ListChrgChnl.Add(LSADC_Channel.CC);

				// USB_NonBRIVATRA matches both this condition and the sink condition below, so for that
				// type the source and sink steps both run in the same session.
				if ((DUTType == SelvaDex.USBPDDeviceType.SRCCHRGNG_PD20 || DUTType == SelvaDex.USBPDDeviceType.SRC_V13) || DUTType == SelvaDex.USBPDDeviceType.USB_NonBRIVATRA)
				{
					if (stsVCONNSmplSwap == Status.Unsupported)
					{
						testInfo.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Not_Tested);
						testInfo.TestResultObject.UpdateTestDesc("Vendor Info is not imported");
						return false;
					}

					ControllerConfigEnum configSetting = ControllerConfigEnum.PORT_SRC;
					// Only the source branch sets the sub-sample value. For USB_NonBRIVATRA the
					// sink branch therefore runs with 1000 still set.
					objHelper.LSADC_FPGA_SUB_SAMPLE = 1000;
					// If no contract is negotiated, the result is Error and the session is stopped
					// here, because this return never reaches the Stop_Service call at the end.
					TestCaseHelper.ReturnStatus tempRtn = objHelper.SimulatePDContract(configSetting, m_testerRpval, null,
						new Configure_PDC(1, 0.1f, 0.1f, 5f), testInfo.DisplayName, false, ListChrgChnl, true, 2, 8, false, false, true, false, false, true, true);
					if (!tempRtn.Status)
					{
						testInfo.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
						testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
						objHelper.Stop_Service(testInfo.DisplayName, true, testInfo, false);
						return tempRtn.Status;
					}


					LSADC_Channel CABLECapabilitiesCheck_CCline = LSADC_Channel.CC;
					int ActiveLine = this.DevPdCtrl.GetCCLineActive();
					if (ActiveLine == 2)
						CABLECapabilitiesCheck_CCline = LSADC_Channel.SRCV;

					if (ModuleHelper.Enable_Ra)
						CABLECapabilitiesCheck_CCline = LSADC_Channel.CC;

					// The SOP' lookup searches the full CC line log, not m_msgList.
					ValidateMsgSeq VconnMsgIndex = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.REQUEST, false, 0, SOP_TYPE.SOP_PRIME, 0, MsgType.VENDOR_DEFINED);
					// The code looks first for a Discover SVIDs request on SOP'. If there is none,
					// it falls back to any SOP message that is not a BRIVATRA-special VDM. The result
					// is only logged.
					PDMessage pdMagPrime = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, VconnMsgIndex, SOP_TYPE.SOP_PRIME);
					if (pdMagPrime == null)
					{
						VconnMsgIndex = new ValidateMsgSeq(MsgType.UNKNOWN, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);
						pdMagPrime = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, VconnMsgIndex, SOP_TYPE.SOP);
					}
					if (pdMagPrime != null)
						FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MINIMAL, "PDmesgtype- " + pdMagPrime.msgType.DeclaredName() + "Time: " + pdMagPrime.dStopTime.ToString());
					/////////////////////// For Sourcing vconn 

					PDTestResult VCONNSrc1 = new PDTestResult("PT_" + testInfo.TestCaseEnum.DeclaredName() + "_DUT_Src_1_2", 0);
					msggrpVconn.cfgType = FwMsgCfgType.TIME_DEFINED;
					this.DevPdCtrl.ConfigGroupMsgs(msggrpVconn, FwMsgGroupCategory.Dummy);
					objHelper.GetMsgCount(1);

					this.DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.GET_CHRGNG_LSADC_VALUE);
					objHelper.WaitFor(msggrpVconn.GetTotalTime_TxRx() + 3000);
					GetUpdatedMsgs();
					var CCLineVconnReqMsg = Validate_VCONN_swap(VCONNSrc1, m_msgList, stsVconnJustNeeded, configSetting);
					testInfo.TestResultObject.AddTest(VCONNSrc1);


					// VCONNSrc2 grades the DUT's reply to VCONN_SWAP in the round-one capture.
					// Accept leads to a sourcing check on the last captured message. Reject,
					// Not_Supported or no match only sets a description and marks the step
					// Not_Tested.
					PDTestResult VCONNSrc2 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() + "DUT_Src_7", 1);
					ValidateMsgSeq Reqsrcsts = new ValidateMsgSeq(MsgType.VCONN_SWAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);

					ValidateMsgSeq PsRdysts = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);

					// The swap request and the reply are looked up separately. The reply search
					// also receives the request sequence as an extra argument.
					var cDut = objHelper.objHelper.Get_PDMessage(m_msgList, Reqsrcsts, SOP_TYPE.SOP);
					var psrdymessage = objHelper.objHelper.Get_PDMessage(m_msgList, PsRdysts, SOP_TYPE.SOP, Reqsrcsts);

					if (psrdymessage != null)
						ValidateTypeCSourcingVCONN(ref VCONNSrc2, m_msgList[m_msgList.Count - 1], Status.Disabled, CABLECapabilitiesCheck_CCline, false, configSetting);
					else
					{
						PsRdysts = new ValidateMsgSeq(MsgType.REJECT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);
						psrdymessage = objHelper.objHelper.Get_PDMessage(m_msgList, PsRdysts, SOP_TYPE.SOP, Reqsrcsts);
						if (psrdymessage != null)
							VCONNSrc2.UpdateTestDesc("DUT sent Reject message.");

						else
						{
							PsRdysts = new ValidateMsgSeq(MsgType.NOT_SUPPORTED, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);
							psrdymessage = objHelper.objHelper.Get_PDMessage(m_msgList, PsRdysts, SOP_TYPE.SOP, Reqsrcsts);
							if (psrdymessage != null)
								VCONNSrc2.UpdateTestDesc("DUT sent Not_Supported message.");

							else
							{
								VCONNSrc2.UpdateTestDesc("DUT sent Unexpected message, verify capture and confirm failure.");
							}
						}
						VCONNSrc2.UpdateTestResult(AppFrameWork.TestResult.Not_Tested);
					}



					// Round two runs only if a VCONN_SWAP was found in round one. Both VCONNSrc3
					// and VCONNSrc2 are added to the results only inside this block, with
					// VCONNSrc3 first.
					if (cDut != null)
					{
						PDTestResult VCONNSrc3 = new PDTestResult("PT_" + testInfo.TestCaseEnum.DeclaredName() + "_DUT_Src_3_4", 0);
						msggrpVconn.cfgType = FwMsgCfgType.TIME_DEFINED;
						objHelper.GetMsgCount(1);
						this.DevPdCtrl.ConfigGroupMsgs(msggrpVconn, FwMsgGroupCategory.Dummy);
						this.DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.GET_CHRGNG_LSADC_VALUE);
						objHelper.WaitFor(msggrpVconn.GetTotalTime_TxRx() + 3000);
						GetUpdatedMsgs();
						bool stsfaultDetected = false;

						// The detach check scans the full CC line log from round one's global
						// index. If a detach is found, the step fails and the second swap is not
						// validated.
						if (CCLineVconnReqMsg != null)
						{
							stsfaultDetected = VerifyDetachBetweenVconnSwap(CCLineVconnReqMsg.ActualGlobalIndex, objHelper.m_StrmSrv.GetCCLineMsg);
						}
						if (stsfaultDetected)
						{
							VCONNSrc3.UpdateTestResult(AppFrameWork.TestResult.Fail);
							VCONNSrc3.UpdateTestDesc("Detach found inbetween tester initiated first to next VCONN swap message AMS sequence, Please re-run the tets case");
						}
						else Validate_VCONN_swap(VCONNSrc3, m_msgList, stsNoVCONN, configSetting, false);
						testInfo.TestResultObject.AddTest(VCONNSrc3);
						testInfo.TestResultObject.AddTest(VCONNSrc2);
					}


				}
				// USB_NonBRIVATRA also reaches this branch after the source branch, so its
				// contract is negotiated a second time, now as sink.
				if (DUTType == USBPDDeviceType.SNKCHRGNG_PD20 || DUTType == USBPDDeviceType.SNKCHRGNG_PD30 || DUTType == USBPDDeviceType.USB_NonBRIVATRA)
				{
					// VendorTestVCONNSwap2 is required only in this branch. A missing value fails
					// the case here even after source steps have already passed.
					if (stsNoVCONNSmplSwap == Status.Unsupported)
					{
						testInfo.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
						testInfo.TestResultObject.UpdateTestDesc("Vendor Info is not imported");
						// Only USB_NonBRIVATRA has a session running here, from the source steps.
						if (DUTType == USBPDDeviceType.USB_NonBRIVATRA)
							objHelper.Stop_Service(testInfo.DisplayName, true, testInfo, false);
						return false;
					}

					bool dutVCONNEdMarkerCheck = true;
					// For USB_NonBRIVATRA, the end-marker check inside SimulatePDContract is turned
					// off.
					if (DUTType == USBPDDeviceType.USB_NonBRIVATRA)
						dutVCONNEdMarkerCheck = false;
					// The sink contract uses the same channels and timing values as the source
					// contract. Only the port role changes, along with the end-marker flag chosen
					// above.
					ControllerConfigEnum configSetting = ControllerConfigEnum.PORT_SNK;
					TestCaseHelper.ReturnStatus tempRtn = objHelper.SimulatePDContract(configSetting, m_testerRpval, null,
						new Configure_PDC(1, 0.1f, 0.1f, 5f), testInfo.DisplayName, false, ListChrgChnl, dutVCONNEdMarkerCheck, 2, 8, false, false, true, false, false, true, true);
					if (!tempRtn.Status)
					{
						testInfo.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
						testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
						objHelper.Stop_Service(testInfo.DisplayName, true, testInfo, false);
						return tempRtn.Status;
					}
					LSADC_Channel CABLECapabilitiesCheck_CCline = LSADC_Channel.CC;

					Status TempActiveLine = Status.Disabled;
					if (ModuleHelper.Enable_Ra)
						TempActiveLine = Status.Disabled;

					// This sourcing check reads the last message of the full CC line log, because
					// no swap round has updated m_msgList yet.
					PDTestResult VCONNSnk1 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() + "DUT_Snk_7", 1);
					ValidateTypeCSourcingVCONN(ref VCONNSnk1, objHelper.m_StrmSrv.GetCCLineMsg.Last(), TempActiveLine, CABLECapabilitiesCheck_CCline, false, configSetting, false);
					testInfo.TestResultObject.AddTest(VCONNSnk1);

					// The first sink round validates with stsNoVCONN, which is the opposite order
					// to the source branch.
					PDTestResult VCONNSnk2 = new PDTestResult("PT_" + testInfo.TestCaseEnum.DeclaredName() + "_DUT_Snk_8_9", 0);
					this.DevPdCtrl.ConfigGroupMsgs(msggrpVconn, FwMsgGroupCategory.Dummy);
					objHelper.GetMsgCount(1);
					this.DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.GET_CHRGNG_LSADC_VALUE);
					objHelper.WaitFor(msggrpVconn.GetTotalTime_TxRx() + 3000);
					GetUpdatedMsgs();
					var CCLineVconnReqMsg = Validate_VCONN_swap(VCONNSnk2, m_msgList, stsNoVCONN, configSetting, false);
					testInfo.TestResultObject.AddTest(VCONNSnk2);


					///// for sink Mode 
					ValidateMsgSeq Reqsrcsts = new ValidateMsgSeq(MsgType.VCONN_SWAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);

					ValidateMsgSeq PsRdysts = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_NOT_BRIVATRA_SPL);

					// In this branch cDut is the Accept that follows a VCONN_SWAP, not the request
					// itself. Round two runs only when the first swap was accepted.
					var cDut = objHelper.objHelper.Get_PDMessage(m_msgList, PsRdysts, SOP_TYPE.SOP, Reqsrcsts);
					if (cDut != null)
					{
						this.DevPdCtrl.ConfigGroupMsgs(msggrpVconn, FwMsgGroupCategory.Dummy);
						objHelper.GetMsgCount(1);
						this.DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.GET_CHRGNG_LSADC_VALUE);
						objHelper.WaitFor(msggrpVconn.GetTotalTime_TxRx() + 3000);
						GetUpdatedMsgs();

						PDTestResult VCONNSnk3 = new PDTestResult("PT_" + testInfo.TestCaseEnum.DeclaredName() + "_DUT_Snk_12_13", 0);
						// If the first swap returned no message, the detach check is skipped and
						// the second swap is validated directly.
						bool stsfaultDetected = CCLineVconnReqMsg != null && VerifyDetachBetweenVconnSwap(CCLineVconnReqMsg.ActualGlobalIndex, objHelper.m_StrmSrv.GetCCLineMsg);

						if (stsfaultDetected)
						{
							VCONNSnk3.UpdateTestResult(AppFrameWork.TestResult.Fail);
							VCONNSnk3.UpdateTestDesc("Detach found inbetween tester initiated first to next VCONN swap message AMS sequence, Please re-run the tets case");
							// Besides failing the sub-step, this path also sets the overall result
							// to Fail directly.
							testInfo.TestResultObject.TestResult = AppFrameWork.TestResult.Fail;
						}
						else
						{
							// The second sink round expects stsVconnJustNeeded and passes true as
							// the final argument.
							Validate_VCONN_swap(VCONNSnk3, m_msgList, stsVconnJustNeeded, configSetting, true);
						}
						testInfo.TestResultObject.AddTest(VCONNSnk3);
					}
				}

				// An overall result still at Not_Tested after the steps is reported as
				// NotCompleted. Results set to any other value are kept.
				if (testInfo.TestResultObject.TestResult == AppFrameWork.TestResult.Not_Tested)
					testInfo.TestResultObject.TestResult = AppFrameWork.TestResult.NotCompleted;


			}
			catch (Exception ex)
			{


				// An exception anywhere in the sequence still reaches the Stop_Service call below,
				// because the catch block does not return.
				bResult = false;

				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MINIMAL, "ComplianceTest : ProtocolTest_PT_13_12_7_BMC_PROT_SEQ_VCSWAP() -> ", ex);
			}
			// Returns inside the try skip this line. The contract-failure paths and the sink
			// vendor-info path stop the service themselves before returning.
			objHelper.Stop_Service(testInfo.DisplayName, true, testInfo, false);

			return bResult;
		}
	}
}
