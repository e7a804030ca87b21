/*
 * Runs a USB PD robustness compliance test in three stages. PreConfigure sets the sampling ratio,
 * the ADC channels and the default tester state. Configure then queues controller messages into
 * MessageGroup_Consolidated: an RCTS setup message and, if that setup succeeds, the robustness
 * test selected by a 1-based case index. Validate reads the captured packets, builds the AMS list
 * and records, for each negotiated PD mode, the message and AMS ranges between Request and
 * Source_Capabilities messages. Each stage catches its own exceptions and logs them.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using AppFrameWork;
using System.Linq;

using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;

using SelvaDex;
using BeltaRex;

using NorveVo;
using NorveVo.AMS_validation;


using System.Collections.Generic;

namespace USB_PDModule.Robustness
{
	/// <summary>
	/// Base for robustness test cases; a subclass supplies only the test case details, since the
	/// configuration and validation flow is shared here.
	/// </summary>
	public abstract class RobustnessTestcase : TestCase
	{
		/// <summary>
		/// Same helper objects passed to the base constructor, kept under the names this class
		/// uses.
		/// </summary>
		public PDValidationHelper m_ObjPD2Helper = null;
		public USBPDConfigHelper m_ObjConfHelp = null;

		public Bring_Up_Procedures objBringUp = null;

		public RobustnessTestcase(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objTestCaseDetails, tstrUtil, valHelper)
		{
			m_ObjPD2Helper = valHelper;
			m_ObjConfHelp = tstrUtil;

		}

		public override bool PreConfigure()
		{
			// The ratio from SetSamplingRatio becomes both the tester default and the streamer's
			// active sub-sampling ratio.
			ObjTstrUtil.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(100, false, 100);
			ObjTstrUtil.m_Stmr_Requisites.SubSamplingRatio = ObjTstrUtil.DEFAULT_SUB_SAMPLING_RATIO;
			
			// ADC channels and default tester values must be in place before base.PreConfigure
			// runs, so the base sees this test's setup.
			SetDefault_ADC_Configuration();

			Set_Default_Values();

			return base.PreConfigure();
		}

		private void Set_Default_Values()
		{
			try
			{
				// Swap requests of all three kinds are accepted, and the tester runs at PD
				// revision 2 with VDM 2.0.
				ObjTstrUtil.m_DR_Swap_Resp = BeltaRex.DR_SWAP_ENUM.DR_SWAP_ACCEPT;
				ObjTstrUtil.m_VconnSwapResp = BeltaRex.VCONN_SWAP_ENUM.VCONN_SWAP_ACCEPT;
				ObjTstrUtil.m_PR_Swap_Resp = BeltaRex.PR_SWAP_ENUM.PR_SWAP_ACCEPT;
				ObjTstrUtil.PdSpecRev = SelvaDex.PD_Spec_Revision.Ver2;
				ObjTstrUtil.VdmVersion = VDM_VERSION.VERSION_2_0;
				NorveVo.PDClassFactory.bIsPD_Merged_Active = true;

				ObjTstrUtil.m_iDualRolePower = 0;

				// Each message group is replaced by a new empty Generic group, so messages queued
				// by an earlier test case are not carried into this one.
				ObjTstrUtil.MessageGroup_AfterPDC = new FwMsgGrp();
				ObjTstrUtil.MessageGroup_AfterPDC.cfgType = FwMsgCfgType.FwMsgCfgType_Generic;

				ObjTstrUtil.MessageGroup_Consolidated = new FwMsgGrp();
				ObjTstrUtil.MessageGroup_Consolidated.cfgType = FwMsgCfgType.FwMsgCfgType_Generic;


				ObjTstrUtil.MessageGroup_Before_BU = new FwMsgGrp();
				ObjTstrUtil.MessageGroup_Before_BU.cfgType = FwMsgCfgType.FwMsgCfgType_Generic;
				ObjTstrUtil.MessageGroup_BU = new FwMsgGrp();
				ObjTstrUtil.MessageGroup_BU.cfgType = FwMsgCfgType.FwMsgCfgType_Generic;

				ObjTstrUtil.PacketReadWaitTimer_Sec = 10;
				ObjTstrUtil.RespondCaps_GetSrcCap = false;
				ObjTstrUtil.RespondCaps_GetSnkCap = false;
				ObjTstrUtil.MaxPktWaitTimeOut = 120;
				// This later assignment overrides the 10 set above, so 5 seconds is the value
				// Validate uses.
				ObjTstrUtil.PacketReadWaitTimer_Sec = 5;
			}
			catch (Exception ex)
			{
				USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
		}

		public override bool Configure()
		{
			bool bResult = false;

			try
			{
				ObjTstrUtil.m_objPDCtrl.IsTesterCommEn = false;

				//configure UFP
				FwMsgCfg objSinkUFPCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
				// Holds the RCTS configuration bytes; it is queued ahead of the robustness test
				// message.
				FwMsgCfg objyGoodCRCAct = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);

				// Offset so the first RCP case maps to 1: for RCP_Invalid_Message_Test the result
				// is value - (value - 1) = 1. The switch sets the listed cases explicitly, and any
				// other enum keeps this offset.
				int complianceTestCaseIndex = (int)ObjTestCaseDetails.TestCaseEnum - ((int)ComplianceTestEnum.RCP_Invalid_Message_Test - 1);
				switch (ObjTestCaseDetails.TestCaseEnum)
				{
					case ComplianceTestEnum.RCP_Invalid_Message_Test:
						complianceTestCaseIndex = 1;
						break;
					case ComplianceTestEnum.RCP_Invalid_Message_Parameter_Test:
						complianceTestCaseIndex = 2;
						break;
					case ComplianceTestEnum.RCP_Invalid_Message_Sequence_Test:
						complianceTestCaseIndex = 3;
						break;
					case ComplianceTestEnum.RCP_Discarded_Message_Test:
						complianceTestCaseIndex = 4;
						break;
					case ComplianceTestEnum.RCP_Delayed_ACCEPT_Message_Test:
						complianceTestCaseIndex = 5;
						break;
					case ComplianceTestEnum.RCP_Invalid_Message_ID_Order_Test:
						complianceTestCaseIndex = 6;
						break;
					case ComplianceTestEnum.RCP_Empty_Message_Test:
						complianceTestCaseIndex = 7;
						break;
					case ComplianceTestEnum.RCP_Source_Capability_Message_Reception_Test:
						complianceTestCaseIndex = 8;
						break;
					case ComplianceTestEnum.RCP_Request_Message_Test:
						complianceTestCaseIndex = 9;
						break;
					case ComplianceTestEnum.RCP_GET_Status_Test:
						complianceTestCaseIndex = 10;
						break;

				}
				bool bIsTestCableCROrKit = false;
				// Both the built-in CR cable and the Kit count as the same cable setting for the
				// RCTS configuration.
				if (ModuleHelper.TestCable_P1 == TestCable.in_built_CR || ModuleHelper.TestCable_P1 == TestCable.Kit)
					bIsTestCableCROrKit = true;

				//Config Controller Communication...
				ObjTstrUtil.m_objPDCtrl.IsTesterCommEn = false;

				// Passed to the robustness test call and never changed in this method, so it is
				// always false there.
				bool bGoodCRCTx = false;

				// Case 7 (empty message test) first queues a Disable_PDM controller configuration
				// and a PDM mode change, each with 50 ms Tx and Rx timers, ahead of the test
				// setup.
				if (complianceTestCaseIndex == 7)
				{
					FwMsgCfg objyGoodCRCActNew = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);

					//Disable PDM
					m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Controller_Disable_PDM);
					objyGoodCRCActNew.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
					objyGoodCRCActNew.TxTimer = 50;
					objyGoodCRCActNew.RxExpTimer = 50;

					//Add message to MessageGroup
					m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(objyGoodCRCActNew);

					//Configure message
					FwMsgCfg objDisablePDMCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
					m_ObjConfHelp.m_objPDCtrl.SetPDMMode(false, true);
					objDisablePDMCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
					objDisablePDMCfg.TxTimer = 50;
					objDisablePDMCfg.RxExpTimer = 50;

					//Add message to MessageGroup
					m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(objDisablePDMCfg);
				}

				//Configure GoodCRC Transmission
				bool bConfigureRCTS = false;
				// Takes the first non-null setting in order: time duration, current threshold, SoC
				// limit, temperature limit. Only the SoC limit is scaled, e.g. a limit of 5
				// becomes 50. If all four are null, 0 is used.
				byte requestedPercenT = 0;
				if (ModuleHelper.usbPDFun_TimeDuration != null)
				{
					requestedPercenT = (byte)(ModuleHelper.usbPDFun_TimeDuration.Value);
				}
				else if (ModuleHelper.usbPDFun_CurntThreshold != null)
				{
					requestedPercenT = (byte)(ModuleHelper.usbPDFun_CurntThreshold.Value);
				}
				else if (ModuleHelper.usbPDFun_socLimit != null)
				{
					requestedPercenT = (byte)(ModuleHelper.usbPDFun_socLimit.Value * 10);
				}
				else if (ModuleHelper.usbPDFun_tempLimit != null)
				{
					requestedPercenT = (byte)(ModuleHelper.usbPDFun_tempLimit.Value);
				}
				// Case 10 (GET_Status) passes charging type, charger type and the requested value
				// to the RCTS setup; every other case passes only the DUT type.
				if (complianceTestCaseIndex == 10)
				{
					bConfigureRCTS = ObjTstrUtil.m_objPDCtrl.Execute_RCTS_Config_API(bIsTestCableCROrKit, (byte)ModuleHelper.usbPDFun_ChargingType, (byte)ModuleHelper.usbPDFun_testChargerType, requestedPercenT);
					objyGoodCRCAct.MsgHdrPld.AddRange(ObjTstrUtil.m_objPDCtrl.m_databuffer_PDC);
				}
				else
				{
					bConfigureRCTS = ObjTstrUtil.m_objPDCtrl.Execute_RCTS_Config_API(bIsTestCableCROrKit, ModuleHelper.DUTType);
					objyGoodCRCAct.MsgHdrPld.AddRange(ObjTstrUtil.m_objPDCtrl.m_databuffer_PDC);
				}
				// The RCTS message is queued whether or not its setup succeeded.
				ObjTstrUtil.MessageGroup_Consolidated.msgList.Add(objyGoodCRCAct);

				// The test message is built and bResult becomes true only when RCTS setup
				// succeeded; otherwise Configure returns false.
				if (bConfigureRCTS)
				{
					//Configure UFP only for valid test cases.
					ObjTstrUtil.m_objPDCtrl.Execute_Robustness_Compliance_test(complianceTestCaseIndex, bGoodCRCTx);
					objSinkUFPCfg.MsgHdrPld.AddRange(ObjTstrUtil.m_objPDCtrl.m_databuffer_PDC);

					//Add message to MessageGroup
					ObjTstrUtil.MessageGroup_Consolidated.msgList.Add(objSinkUFPCfg);
					bResult = true;

					// For case 7, the matching PDM mode change is queued after the test message,
					// closing the pair opened before the RCTS setup.
					if (complianceTestCaseIndex == 7)
					{
						//Configure message
						FwMsgCfg objEnablePDMCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
						m_ObjConfHelp.m_objPDCtrl.SetPDMMode(false, false);
						objEnablePDMCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
						objEnablePDMCfg.TxTimer = 50;
						objEnablePDMCfg.RxExpTimer = 50;

						//Add message to MessageGroup
						m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(objEnablePDMCfg);
					}
				}
			}
			catch (Exception ex)
			{
				AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
			}

			return bResult;
		}

		/// <summary>
		/// Returns testResult, which nothing in this method assigns.
		/// </summary>
		public override PDTestResult Validate()
		{
			string valStartTime = "";
			string valEndTime = "";

			string ams_Gen_StartTime = DateTime.Now.ToString("HH:mm:ss");

			PDTestResult testResult = null;

			try
			{
				// Live runs first drain packets from the tester; with the defaults set above, the
				// wait values passed are 120 and 5 * 4 = 20. Offline validation skips straight to
				// AMS generation.
				if (!ObjValHelp.IsOffLineValidation)
				{
					valStartTime = DateTime.Now.ToString("HH:mm:ss");
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, FWAppObj.FWHost.GetCurrentDateAndTime() +" - Start : Read_All_Packets_Dynamic_Delay", DebLogIdentifier.None);
					ObjValHelp.Read_All_Packets_Dynamic_Delay(ObjTstrUtil.MaxPktWaitTimeOut, ObjTstrUtil.PacketReadWaitTimer_Sec * 4);
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, FWAppObj.FWHost.GetCurrentDateAndTime() +" - Stop : Read_All_Packets_Dynamic_Delay", DebLogIdentifier.None);
					// Tester communication, turned off during Configure, is turned back on once
					// reading has finished.
					ObjTstrUtil.m_objPDCtrl.IsTesterCommEn = true;
					valEndTime = DateTime.Now.ToString("HH:mm:ss");
				}

				//Generate AMS List
				//Wait for sometime until all packets are logged and ready for creating Configured Packets
				FWAppObj.FWHost.WaitFor(5000);


				List<AtomicMessageSequence> AMSList = new List<AtomicMessageSequence>();

				// The generated list replaces the empty list created above and is stored as the
				// port A AMS collection, which GetInitialPowerNegotiationStatus reads later.
				AMSList = ObjValHelp.Generate_And_ValidateAMS(ObjTestResults, null);

				//Update AMS Collection
				ObjTstrUtil.StrmServ.GetAMSList_PortA = AMSList;

				ConfiguredPacketDetails packetDet = ObjValHelp.m_SupportedPDModes_Details;

				// Mode ranges are filled in before the initial power negotiation status is
				// computed.
				NewUpdate_RTAMSInfoToConfigurePDMode(packetDet, ObjTestCaseDetails);

				//Determine Any Contract 

				ObjValHelp.initial_PowerNegotiation = ObjValHelp.GetInitialPowerNegotiationStatus(ObjTstrUtil.StrmServ.GetAMSList_PortA);
			}
			catch (Exception ex)
			{
				AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
			}

			return testResult;
		}

		#region General helper classes

		/// <summary>
		/// Enables six LSADC channels: VBUS plus CC1 and CC2 for port A, then the same three for
		/// port B.
		/// </summary>
		void SetDefault_ADC_Configuration()
		{
			try
			{
				//Default Channel configuration
				LSADC_Configuration objAdcConfig = new LSADC_Configuration();
				List<LSADC_Channel> lsAdcChannelList = new List<LSADC_Channel>();
				lsAdcChannelList.Add(LSADC_Channel.Channel_5_VBUS_A);
				lsAdcChannelList.Add(LSADC_Channel.Channel_2_VBUS_A_CC1);
				lsAdcChannelList.Add(LSADC_Channel.Channel_4_VBUS_A_CC2);
				lsAdcChannelList.Add(LSADC_Channel.Channel_1_VBUS_B);
				lsAdcChannelList.Add(LSADC_Channel.Channel_3_VBUS_B_CC1);
				lsAdcChannelList.Add(LSADC_Channel.Channel_0_VBUS_B_CC2);
				objAdcConfig.AddChannelConfiguration(lsAdcChannelList);
				ObjTstrUtil.m_Stmr_Requisites.m_LsadcCfg = objAdcConfig;
			}
			catch (Exception ex)
			{
				USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
		}

		/// <summary>
		/// Adds one PDModeDetails per Request message, then fills in each mode's ranges from the
		/// port A message list and AMS list. Returns at once when there are no configured packet
		/// details.
		/// </summary>
		private void NewUpdate_RTAMSInfoToConfigurePDMode(ConfiguredPacketDetails packetDet, TestCaseDetails objTestCaseDetails)
		{
			try
			{
				if (packetDet == null)
					return;

				List<PDMessage> msgCollec = ObjValHelp.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;
				List<AtomicMessageSequence> originalAMS = ObjValHelp.DataStrmService.GetAMSList_PortA;
				List<PDMessage> rdoMsgCollec = msgCollec.FindAll(x => x.msgTypeSec == USBPD_Rev2.PDMessageType.Request) ?? new List<PDMessage>();
				List<PDMessage> soucCapMsgCollec = msgCollec.FindAll(x => x.msgTypeSec == USBPD_Rev2.PDMessageType.Source_Capabilities) ?? new List<PDMessage>();

				// The entries are appended to whatever the dictionary already holds.
				for (int k = 0; k < rdoMsgCollec.Count; k++)
				{
					packetDet.AddElementToDictionary(new PDModeDetails());
				}
				//Iterate 0th index first.
				for (int i = 0; i < rdoMsgCollec.Count; i++)
				{
					// The break at the end of the body means only key j = i is updated on each
					// pass.
					for (int j = i; j < packetDet.DictPDModeIndex.Count; j++)
					{
						packetDet.DictPDModeIndex[j].GlobalStInd_CfgAsserMsg = rdoMsgCollec[i].ActualGlobalIndex;
						if (rdoMsgCollec.Count > 1 && i + 1 < rdoMsgCollec.Count)
						{
							// A mode runs from its Request to the message before the next Request,
							// or to the last message for the final Request. Example: Requests at
							// global indexes 4 and 12 in 20 messages give ranges 4..11 and 12..19.
							packetDet.DictPDModeIndex[j].GlobalSpInd__CfgAsserMsg = rdoMsgCollec[i + 1].ActualGlobalIndex - 1;
						}
						else
						{
							//For last request message
							packetDet.DictPDModeIndex[j].GlobalSpInd__CfgAsserMsg = msgCollec.Count - 1; //total msg collection count.
						}

						//Forward look-up to find any messages exists
						PDMessage nextMsg = LibExtension.GetNextPDMessage(msgCollec, rdoMsgCollec[i].ActualGlobalIndex, GetStopIndex(rdoMsgCollec, i));

						if (nextMsg != null)
						{
							//Find First AMS
							AtomicMessageSequence fAMS = originalAMS.GetAMSForMsg(nextMsg.ActualGlobalIndex);

							if (fAMS != null)
							{
								packetDet.DictPDModeIndex[j].FirstAMSInd_CurrentMode = fAMS.AmsIndex;

								// With no Source_Capabilities captured, the mode's last AMS is the
								// last AMS in the list.
								if (soucCapMsgCollec.Count == 0)
								{
									//No more RDO exists in collection
									packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = originalAMS.Count - 1; //Excepts that only one PDO is reported.  (NEED TO MANUALLY CALCULATE)
								}
							}
							else
							{ }
						}
						else
						{
							//Wrong case
						}
						break;
					}
				}


				//Find and Update last attributes of each PD Mode
				for (int i = 0; i < soucCapMsgCollec.Count; i++)
				{
					// Again only key j = i is updated, because of the break below. The look-ahead
					// is bounded by the next Request, not by the next Source_Capabilities message.
					for (int j = i; j < packetDet.DictPDModeIndex.Count; j++)
					{

						packetDet.DictPDModeIndex[j].After_PDC_GlobalStInd_CfgAsserMsg = soucCapMsgCollec[i].ActualGlobalIndex;

						//Forward look-up to find if RDO exists
						PDMessage nextMsg = LibExtension.GetNextPDMessage(msgCollec, soucCapMsgCollec[i].ActualGlobalIndex, GetStopIndex(rdoMsgCollec, i));

						if (nextMsg != null)
						{
							//Find First AMS
							AtomicMessageSequence fAMS = originalAMS.GetAMSForMsg(nextMsg.ActualGlobalIndex);

							if (fAMS != null)
							{
								packetDet.DictPDModeIndex[j].After_PDC_FirstAMSInd_CurrentMode = fAMS.AmsIndex;
							}
							else
							{
								// -1 marks that no AMS holds the message after
								// Source_Capabilities.
								packetDet.DictPDModeIndex[j].After_PDC_FirstAMSInd_CurrentMode = -1;
							}

							//Update Second Attribute
							if (rdoMsgCollec.Count > 1 && i + 1 < rdoMsgCollec.Count)  //Multiple RDO exists
							{
								//New request message available.
								AtomicMessageSequence stopAMS = LibExtension.GetPrevAMS(originalAMS, rdoMsgCollec[i + 1].ActualGlobalIndex);

								if (stopAMS != null)
								{
									packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = stopAMS.AmsIndex;
								}
								else
								{
									//No AMS Before Request Message
									packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = packetDet.DictPDModeIndex[j].FirstAMSInd_CurrentMode;
								}
							}
							else
							{
								//For last request message
								packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = originalAMS.Count - 1; //total msg collection count.
							}
						}
						else
						{
							//Find Last AMS
							AtomicMessageSequence stopAMS = LibExtension.GetPrevAMS(originalAMS, packetDet.DictPDModeIndex[j].GlobalSpInd__CfgAsserMsg);

							if (stopAMS != null)
							{
								packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = stopAMS.AmsIndex;
							}
							else
							{
								packetDet.DictPDModeIndex[j].GlobalAMSSpInd_CurrentMode = packetDet.DictPDModeIndex[j].FirstAMSInd_CurrentMode;
							}
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
		}

		/// <summary>
		/// Returns the global index of the filtered message after currentIterationIndex, or of the
		/// last message in the full list when there is none. Example: for a Request list with
		/// global indexes [4, 12], index 0 gives 12 and index 1 gives the final message's index.
		/// Returns -1 for a null or empty list, or on an exception.
		/// </summary>
		private int GetStopIndex(List<PDMessage> filteredMsgCollec, int currentIterationIndex)
		{
			int stopIndex = -1;

			try
			{
				List<PDMessage> msgCollec = ObjValHelp.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;

				if (filteredMsgCollec?.Count > 0)
				{
					if (filteredMsgCollec.Count > currentIterationIndex + 1)
					{
						stopIndex = filteredMsgCollec[currentIterationIndex + 1].ActualGlobalIndex;
					}
					else
					{
						stopIndex = msgCollec[msgCollec.Count - 1].ActualGlobalIndex;
					}
				}
			}
			catch (Exception ex)
			{
				USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}

			return stopIndex;
		}

		#endregion
	}

}
