/*
 * For each supported PD mode, this test checks a SOP' Discover Identity, SOP' Discover SVIDs and
 * per-SVID SOP' Discover Modes exchange, along with the tester's power-up timing, the explicit
 * contract and the SOP Discover Identity exchange. PreConfigure decides whether the test applies,
 * using the VIF device type, the DPAM version and two tester elements, and calls the base setup
 * only when every gate passes. Validate cuts the captured message and AMS lists down to each
 * mode's range and runs the checks as a chain, where a check runs only if the one before it
 * passed. It then attaches all six child results to that mode's result. When a Discover Modes AMS
 * has at most one element, the VIF DisplayPort fields are compared with zero instead.
 */
using AppFrameWork;
using PelvoTec;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using Brivatra.Core.FilesManager;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Media.TextFormatting;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
	/// <summary>
	/// Each override catches and logs its own exceptions instead of letting them propagate, so a
	/// failure shows up as a false return or as a partly filled result.
	/// </summary>
	internal class TC_10_7_1_SOP1_Discover_Identity_and_SOP1_DisplayPort_Discover_Modes : DPAltModeTestCases
	{
		public TC_10_7_1_SOP1_Discover_Identity_and_SOP1_DisplayPort_Discover_Modes(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
		{
		}

		/// <summary>
		/// Returns true only when every applicability gate passes and base.PreConfigure succeeds.
		/// On any other path it marks the test NotApplicable, records the reason and returns false.
		/// </summary>
		public override bool PreConfigure()
		{
			bool result = false;
			try
			{
				// A missing TesterType element becomes NotApplicable, which then fails the Enable
				// check below. TesterCombinedPowerRole falls back to Disable, so status2 is never
				// null in practice.
				Status status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TesterType) ?? Status.NotApplicable;
				Status? status2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TesterCombinedPowerRole) ?? Status.Disable;
				DP_Alt_Mode_Device_Type dpalt_Mode_Device_Type;
				SOP_DP_Capability sop_DP_Capability;
				DPAM_Version dpam_Version;
				this.ObjValHelp.GetApplicableVIFFields(out dpalt_Mode_Device_Type, out sop_DP_Capability, out dpam_Version);
			    // Only Dock, Adapter, Cable and DFP_D qualify. Any other type, such as UFP_D, goes
			    // to the default branch.
			    switch (dpalt_Mode_Device_Type)
			    {
			        case DP_Alt_Mode_Device_Type.Dock:
			        case DP_Alt_Mode_Device_Type.Adapter:
			        case DP_Alt_Mode_Device_Type.Cable:
			        case DP_Alt_Mode_Device_Type.DFP_D:
			            // Only DPAM 2.0 or 2.1 qualifies. Other versions are reported through
			            // their declared name.
			            if (dpam_Version == DPAM_Version.DPAM_Version_2_1 || dpam_Version == DPAM_Version.DPAM_Version_2_0)
			            {
			                // Both tester elements must be Enable. For example, TesterType Enable
			                // with TesterCombinedPowerRole Disable produces a NotApplicable result
			                // whose message names TesterCombinedPowerRole and Disable.
			                if (status == Status.Enable)
			                {
			                    if (status2 == Status.Enable)
			                    {
			                        result = base.PreConfigure();
			                    }
			                    else
			                    {
			                        base.ObjTestResults.UpdateTestResult(TestResult.TestCaseNotApplicapable);
			                        base.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for when {0} set to {1}", USB_PD_Module_C2_Enums.TesterCombinedPowerRole.DeclaredName(), status2?.DeclaredName()), -1, false);
			                    }
			                }
			                else
			                {
			                    base.ObjTestResults.UpdateTestResult(TestResult.TestCaseNotApplicapable);
			                    base.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for when {0} set to {1}", USB_PD_Module_C2_Enums.TesterType.DeclaredName(), status.DeclaredName()), -1, false);
			                }
			            }
			            else
			            {
			                base.ObjTestResults.UpdateTestResult(TestResult.TestCaseNotApplicapable);
			                base.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", dpam_Version.DeclaredName()), -1, false);
			            }

			            break;
			        default:
			            base.ObjTestResults.UpdateTestResult(TestResult.TestCaseNotApplicapable);
			            base.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", dpalt_Mode_Device_Type.DeclaredName()), -1, false);
			            break;
			    }
			}
			catch (Exception ex)
			{
				// An exception here leaves result false, so the test does not proceed.
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
			return result;
		}

		public override bool Configure()
		{
			bool result = false;
			try
			{
				result = base.Configure();
			}
			catch (Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
			return result;
		}

		/// <summary>
		/// Builds one "PD3 Mode" child result per supported mode. An exception stops the loop, but
		/// the results collected so far are still returned.
		/// </summary>
		public override PDTestResult Validate()
		{
			PDTestResult pdtestResult = new PDTestResult(base.GetType().Name);
			try
			{
				base.Validate();
				// The loop index i is passed to the range lookups as the mode index. It is not
				// used as a dictionary key.
				Dictionary<int, PDModeDetails> dictPDModeIndex = this.ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
				for (int i = 0; i < dictPDModeIndex.Count; i++)
				{
					PDTestResult pdtestResult2 = new PDTestResult("PD3 Mode");
					// Both lists hold the whole port A capture. The start and stop indices below
					// limit each check to mode i.
					List<AtomicMessageSequence> amslist_PortA = this.ObjTstrUtil.StrmServ.GetAMSList_PortA;
					List<PDMessage> totalmsgList = this.ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
					PDTestResult pdtestResult3 = new PDTestResult("tVBUSOn and tFirstSourceCap check");
					PDTestResult pdtestResult4 = new PDTestResult("Explicit PD Contract check");
					PDTestResult pdtestResult5 = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DiscoverIdentity.DeclaredName()));
					PDTestResult pdtestResult6 = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DiscoverIdentity.DeclaredName()));
					PDTestResult pdtestResult7 = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DiscoverSVIDs.DeclaredName()));
					PDTestResult pdtestResult8 = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DiscoverModes.DeclaredName()));
					// num stays 0. It is the index argument passed to the Discover Identity,
					// contract and SVIDs lookups.
					int iSOPStAms = -1;
					int iSOPSpAms = -1;
					int num = 0;
					this.ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iSOPStAms, out iSOPSpAms, amslist_PortA, false);
					int iSOPStMsg;
					int iSOPSpMsg;
					this.ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iSOPStMsg, out iSOPSpMsg, totalmsgList, false);
					CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(totalmsgList, iSOPStMsg, iSOPSpMsg, amslist_PortA, iSOPStAms, iSOPSpAms);
					// Every later check depends on this timing check. If it fails, the other five
					// results stay as created but are still attached at the end.
					bool flag = this.ObjValHelp.Validate_UFPUUT_tVBUSON_tFirstSourceCap(pdtestResult3, currentIterationDetails.msgList, currentIterationDetails.iStMsgList, currentIterationDetails.iSpMsgList);
					if (flag)
					{
						PDMessage pdmessage = null;
						AtomicMessageSequence atomicMessageSequence = null;
						// The matched SOP' Discover Identity message and AMS come back by ref. The
						// AMS index is the start point for the contract check, and the message is
						// later read for its modal operation bit.
						flag = this.ObjValHelp.Validate_Alt_Mode_Sequence(pdtestResult5, totalmsgList, num, currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList, AMSName.DiscoverIdentity, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INIT, ref pdmessage, ref atomicMessageSequence, true, SOP_TYPE.SOP1);
						if (flag)
						{
							// Searches from the SOP' Discover Identity AMS index. This relies on
							// the previous call having set atomicMessageSequence when it passed.
							flag = this.ObjValHelp.Initial_Tester_PDC_Check(pdtestResult4, num, atomicMessageSequence.AmsIndex, currentIterationDetails.iSPAmsList, out AtomicMessageSequence atomicMessageSequence2);
							if (flag)
							{
								PDMessage pdmessage2 = null;
								AtomicMessageSequence atomicMessageSequence3 = null;
								// The SOP Discover Identity response (pdmessage2) is captured by
								// ref for the DPAM version lookup that follows.
								flag = this.ObjValHelp.Validate_Alt_Mode_Sequence(pdtestResult6, totalmsgList, num, currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList, AMSName.DiscoverIdentity, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INIT, ref pdmessage2, ref atomicMessageSequence3, true, SOP_TYPE.SOP);
								if (flag)
								{
									bool isDpam2Supported;
									// The DPAM version is read from the SOP Discover Identity
									// response, but its outcome is written into the SOP' identity
									// result. When isDpam2Supported is false, that result is marked
									// NotApplicable and the SVID and mode checks are skipped.
									this.ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(pdmessage2, pdtestResult5, out isDpam2Supported);
									if (isDpam2Supported)
									{
										// Reads the modal operation bit from the SOP' Discover
										// Identity response and records the outcome under the
										// SVIDs result.
										flag = this.ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(pdmessage, pdtestResult7, true);
										if (flag)
										{
											PDMessage pdmessage3 = null;
											AtomicMessageSequence atomicMessageSequence4 = null;
											flag = this.ObjValHelp.Validate_Alt_Mode_Sequence(pdtestResult7, totalmsgList, num, currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList, AMSName.DiscoverSVIDs, VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.INIT, ref pdmessage3, ref atomicMessageSequence4, true, SOP_TYPE.SOP1);
											if (flag)
											{
												// One Discover Modes lookup runs for each SVID in
												// the SVIDs response, with j passed as the index
												// argument. For example, two SVIDs give j = 0 and j
												// = 1.
												List<uint> sVIDList = this.ObjValHelp.GetSVIDList(pdmessage3);
												for (int j = 0; j < sVIDList.Count; j++)
												{
													PDMessage pdmessage4 = null;
													// The search starts at the SVIDs AMS and is limited
													// to this mode's AMS stop index.
													GetDesiredAMS_Param getDesiredAMS_Param = new GetDesiredAMS_Param(atomicMessageSequence4.AmsIndex, currentIterationDetails.iSPAmsList, AMSName.Discover_Mode, SOP_TYPE.SOP1, false, false, false);
													AtomicMessageSequence desiredAMS = this.ObjValHelp.GetDesiredAMS(getDesiredAMS_Param, true, j, AMSStatus.Success, false, true, AMSStatus_Secondary.NotApplicable);
													// A missing or wrongly named AMS is recorded as a
													// Warning, not a Fail, and the loop continues with
													// the next SVID.
													if (desiredAMS != null && desiredAMS.m_AMSName == AMSName.Discover_Mode)
													{
														// An AMS with more than one element is validated as
														// an exchange. One element or fewer routes to the
														// zero-valued VIF comparison.
														if (desiredAMS.ExpAMS.AmsElement.Count > 1)
														{
															PDTestResult valTestResult = new PDTestResult(string.Format("{0} {1} check for SVID {2}", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DiscoverModes.DeclaredName(), sVIDList[j]));
															flag = this.ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalmsgList, j, atomicMessageSequence4.AmsIndex, currentIterationDetails.iSPAmsList, AMSName.Discover_Mode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref pdmessage4, ref desiredAMS, true, SOP_TYPE.SOP1);
															// The DPAM 2.x VDO and VIF capability checks run
															// only for the DisplayPort SID and only when the
															// sequence check passed. isDpam2Supported is always
															// true inside this branch.
															if (flag && isDpam2Supported && sVIDList[j] == (long)((ulong)PDSpecLimits.DP_SID))
															{
																this.ObjValHelp.ValidateDiscoverModeVDODPAMVer2_0_2_1(pdmessage4, valTestResult);
																this.ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valTestResult, pdmessage4, true);
															}
															// Each per-SVID result is nested under the Discover
															// Modes result, so one failing SVID does not replace
															// another SVID's entry.
															this.ObjValHelp.AddTestResult(pdtestResult8, valTestResult);
														}
														else
														{
															this.ValidationVIFWithNotRespondedDiscoverMode(pdtestResult8);
														}
													}
													else
													{
														pdtestResult8.UpdateTestDesc(string.Format("{0} failed to initiate {1} AMS", OriginType.UUT.DeclaredName(), AMSName.Discover_Mode.DeclaredName()), -1, false);
														pdtestResult8.UpdateTestResult(TestResult.Warning);
													}
												}
											}
										}
									}
									else
									{
										// The NotApplicable mark goes on the SOP' Discover
										// Identity result, even though the DPAM version was read
										// from the SOP response.
										pdtestResult5.UpdateTestResult(TestResult.TestCaseNotApplicapable);
									}
								}
							}
						}
					}
					// All six results are attached whether the chain ran fully or stopped early.
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult3);
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult4);
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult5);
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult6);
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult7);
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult8);
					pdtestResult.AddTest(pdtestResult2);
				}
			}
			catch (Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
			return pdtestResult;
		}

		/// <summary>
		/// Builds a model in which every field is a single 0 and checks seven DisplayPort cable VIF
		/// elements against it. Each element is therefore expected to read 0 when no Discover Modes
		/// exchange was found.
		/// </summary>
		private void ValidationVIFWithNotRespondedDiscoverMode(PDTestResult valTestResult)
		{
			try
			{
				VDMFieldsDataModel vdmfieldsDataModel = new VDMFieldsDataModel
				{
					DpSignal = new List<int>
					{
						0
					},
					DfpdPinAssignment = new List<int>
					{
						0
					},
					UfpdPinAssignment = new List<int>
					{
						0
					},
					CableSupport = new List<int>
					{
						0
					},
					ActiveComponent = new List<int>
					{
						0
					},
					DpamVersion = new List<int>
					{
						0
					},
					DP80LLLossBudgetSupport = new List<int>
					{
						0
					}
				};
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.DpSignal, valTestResult, USB_PD_Module_C2_Enums.DisplayPortDeviceType);
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.DfpdPinAssignment, valTestResult, USB_PD_Module_C2_Enums.DP_Cable_DFPD_Pin_Assignment);
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.UfpdPinAssignment, valTestResult, USB_PD_Module_C2_Enums.DP_Cable_UFPD_Pin_Assignment);
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.CableSupport, valTestResult, USB_PD_Module_C2_Enums.DP_Cable_Support_Pin_Assig_B6);
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.ActiveComponent, valTestResult, USB_PD_Module_C2_Enums.Active_Component_Support);
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.DpamVersion, valTestResult, USB_PD_Module_C2_Enums.DP_Alt_Mode_Version_Support);
				this.ObjValHelp.ValidateVIFElement(vdmfieldsDataModel.DP80LLLossBudgetSupport, valTestResult, USB_PD_Module_C2_Enums.DP_Cable_DP_2_0_LL_Loss_Budget_Support);
			}
			catch (Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
		}
	}
}
