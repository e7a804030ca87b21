/*
 * For each supported PD mode, this test brings the tester up through SOP Discover Identity and
 * Discover SVIDs. It then finds the Discover Modes AMS for the SVID that PDSpecLimits.DP_SID names
 * and checks its response against the VIF SOP DisplayPort capabilities. PreConfigure allows the
 * test only for five DisplayPort device types, two SOP DP capability values and any DPAM version
 * except 1.0. In Validate, a failed bring-up leaves the Discover Modes result unset. A missing
 * SVID or AMS marks it Fail. A Discover Modes AMS with no elements is handled by comparing the VIF
 * fields alone.
 */
using AppFrameWork;
using PelvoTec;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.TextFormatting;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
	/// <summary>
	/// Each override catches and logs its own exceptions, so a failure shows up as a false return
	/// or as a partial result instead of propagating.
	/// </summary>
	internal class TC_10_7_2_SOP_Discover_Identity_and_SOP_DisplayPort_Discover_Mode : DPAltModeTestCases
	{
		public TC_10_7_2_SOP_Discover_Identity_and_SOP_DisplayPort_Discover_Mode(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
		{
		}

		/// <summary>
		/// Returns true only after every gate passes and base.PreConfigure succeeds. Otherwise it
		/// records NotApplicable with the failing field's declared name.
		/// </summary>
		public override bool PreConfigure()
		{
			bool result = false;
			try
			{
				DP_Alt_Mode_Device_Type dpalt_Mode_Device_Type;
				SOP_DP_Capability sop_DP_Capability;
				DPAM_Version dpam_Version;
				this.ObjValHelp.GetApplicableVIFFields(out dpalt_Mode_Device_Type, out sop_DP_Capability, out dpam_Version);
			    switch (dpalt_Mode_Device_Type)
			    {
			        case DP_Alt_Mode_Device_Type.DFP_D:
			        case DP_Alt_Mode_Device_Type.UFP_D:
			        case DP_Alt_Mode_Device_Type.DFP_D_and_UFP_D:
			        case DP_Alt_Mode_Device_Type.Adapter:
			        case DP_Alt_Mode_Device_Type.Dock:
			            // Only the two capability values listed here qualify. Any other value is
			            // reported by name.
			            if (sop_DP_Capability == SOP_DP_Capability.SOP_Prime_Prime_SOP_Prime_SOP_Prime || sop_DP_Capability == SOP_DP_Capability.SOP_Prime_Prime_SOP_Prime)
			            {
			                // Any version except 1.0 passes, including 2.0 and 2.1.
			                if (dpam_Version != DPAM_Version.DPAM_Version_1_0)
			                {
			                    result = base.PreConfigure();
			                }
			                else
			                {
			                    base.ObjTestResults.UpdateTestResult(TestResult.TestCaseNotApplicapable);
			                    base.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", dpam_Version.DeclaredName()), -1, false);
			                }
			            }
			            else
			            {
			                base.ObjTestResults.UpdateTestResult(TestResult.TestCaseNotApplicapable);
			                base.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for SOP_DP_Capability - {0} ", sop_DP_Capability.DeclaredName()), -1, false);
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

		public override PDTestResult Validate()
		{
			PDTestResult pdtestResult = new PDTestResult(base.GetType().Name);
			try
			{
				base.Validate();
				Dictionary<int, PDModeDetails> dictPDModeIndex = this.ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
				// The loop index i selects the mode's message and AMS ranges. The dictionary keys
				// are not used.
				for (int i = 0; i < dictPDModeIndex.Count; i++)
				{
					PDTestResult pdtestResult2 = new PDTestResult("PD3 Mode");
					PDTestResult pdtestResult3 = new PDTestResult(string.Format("{0} {1} to the DPAM VIF {2} DisplayPort Capabilities check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DiscoverModes.DeclaredName(), SOP_TYPE.SOP.DeclaredName()));
					List<AtomicMessageSequence> amslist_PortA = this.ObjTstrUtil.StrmServ.GetAMSList_PortA;
					List<PDMessage> totalmsgList = this.ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
					int iSOPStAms = -1;
					int iSOPSpAms = -1;
					int num = 0;
					this.ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iSOPStAms, out iSOPSpAms, amslist_PortA, false);
					int iSOPStMsg;
					int iSOPSpMsg;
					this.ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iSOPStMsg, out iSOPSpMsg, totalmsgList, false);
					CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(totalmsgList, iSOPStMsg, iSOPSpMsg, amslist_PortA, iSOPStAms, iSOPSpAms);
					// These flags ask the bring-up to cover both Discover Identity and Discover
					// SVIDs.
					VDMFieldsDataModel vdmfields = new VDMFieldsDataModel
					{
						isDiscID = true,
						isDiscSVID = true
					};
					bool flag;
					AtomicMessageSequence atomicMessageSequence;
					AtomicMessageSequence atomicMessageSequence2;
					// On success, atomicMessageSequence is the AMS whose second element supplies
					// the SVID list read below. Its index is also the start point for the Discover
					// Modes search.
					flag = this.ObjValHelp.BringUp_10_1_2_UFP_SOP(pdtestResult2, vdmfields, currentIterationDetails, num, out atomicMessageSequence, out atomicMessageSequence2, false);
					if (flag)
					{
						// Element 1's obtained message index is used, so this relies on the AMS
						// having at least two elements once bring-up has passed.
						PDMessage pdmessage = currentIterationDetails.msgList[atomicMessageSequence.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
						// Returns the SVID's position in the response, or -1 if it is absent. The
						// failure message reports the searched value as PDSpecLimits.DP_SID.
						int parameterPassedSVIDIndex = this.ObjValHelp.GetParameterPassedSVIDIndex(pdmessage, 65281);
						if (parameterPassedSVIDIndex > -1)
						{
							GetDesiredAMS_Param getDesiredAMS_Param = new GetDesiredAMS_Param(atomicMessageSequence.AmsIndex, currentIterationDetails.iSPAmsList, AMSName.Discover_Mode, SOP_TYPE.SOP, false, false, false);
							// The SVID position is passed as the index argument, so the Discover
							// Modes AMS is chosen by that SVID's position in the list.
							AtomicMessageSequence desiredAMS = this.ObjValHelp.GetDesiredAMS(getDesiredAMS_Param, true, parameterPassedSVIDIndex, AMSStatus.Success, false, true, AMSStatus_Secondary.NotApplicable);
							// A missing or wrongly named AMS is a Fail here, charged to the
							// tester.
							if (desiredAMS == null || desiredAMS.m_AMSName != AMSName.Discover_Mode)
							{
								pdtestResult3.UpdateTestDesc(string.Format("{0} failed to initiate {1} AMS", OriginType.Tester.DeclaredName(), AMSName.Discover_Mode.DeclaredName()), -1, false);
								pdtestResult3.UpdateTestResult(TestResult.Fail);
							}
							else if (desiredAMS.ExpAMS.AmsElement.Count < 1)
							{
								this.ValidationVIFwithNotRespondedDiscoverMode(pdtestResult3);
							}
							else
							{
								PDMessage pdmessage2 = null;
								AtomicMessageSequence atomicMessageSequence3 = null;
								// pdmessage2 receives the Discover Modes response by ref. The
								// response is checked against the VIF only if this sequence check
								// passes.
								flag = this.ObjValHelp.Validate_UFP_Alt_Mode_Sequence(pdtestResult3, currentIterationDetails.msgList, parameterPassedSVIDIndex, atomicMessageSequence.AmsIndex, currentIterationDetails.iSPAmsList, AMSName.Discover_Mode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref pdmessage2, ref atomicMessageSequence3, SOP_TYPE.SOP);
								if (flag)
								{
									this.ValidationDiscoverModeAMS(pdtestResult3, pdmessage2);
								}
							}
						}
						else
						{
							// Reports the global index of the SVIDs response so that the missing
							// SVID can be found in the capture.
							pdtestResult3.UpdateTestResult(TestResult.Fail);
							pdtestResult3.UpdateTestDesc(string.Format("{0} not initiated SVID {1} at protocol index {2}", OriginType.Tester.DeclaredName(), PDSpecLimits.DP_SID, pdmessage.ActualGlobalIndex), -1, false);
						}
					}
					// The Discover Modes result is attached even when bring-up failed, in which
					// case it keeps its initial state.
					this.ObjValHelp.AddTestResult(pdtestResult2, pdtestResult3);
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
		/// Loads the VIF SOP DisplayPort values into a model, sets isDiscMode, and compares the
		/// Discover Modes response against that model.
		/// </summary>
		private void ValidationDiscoverModeAMS(PDTestResult valTestResult, PDMessage discModeRespPdMsg)
		{
			try
			{
				VDMFieldsDataModel vdmfieldsDataModel = new VDMFieldsDataModel();
				this.ObjValHelp.GetSOPDPCapVIFValues(valTestResult, ref vdmfieldsDataModel);
				vdmfieldsDataModel.isDiscMode = true;
				this.ObjValHelp.Validate_Tester_SOP_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmfieldsDataModel, false, true);
			}
			catch (Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
		}

		/// <summary>
		/// Loads the same VIF SOP DisplayPort values and runs six single-element VIF checks on
		/// them, with no response message involved.
		/// </summary>
		private void ValidationVIFwithNotRespondedDiscoverMode(PDTestResult valTestResult)
		{
			try
			{
				VDMFieldsDataModel discoverModeFields = new VDMFieldsDataModel();
				this.ObjValHelp.GetSOPDPCapVIFValues(valTestResult, ref discoverModeFields);
				this.ObjValHelp.ValidateVIFElement(discoverModeFields.PortCapability, valTestResult, USB_PD_Module_C2_Enums.DisplayPortDeviceType);
				this.ObjValHelp.ValidateVIFElement(discoverModeFields.RecepIndication, valTestResult, USB_PD_Module_C2_Enums.Receptacle_Indication);
				this.ObjValHelp.ValidateVIFElement(discoverModeFields.USB2_Signaling, valTestResult, USB_PD_Module_C2_Enums.USB_Signaling);
				this.ObjValHelp.ValidateVIFElement(discoverModeFields.DfpdPinAssignment, valTestResult, USB_PD_Module_C2_Enums.DFPD_Pin_Assignment);
				this.ObjValHelp.ValidateVIFElement(discoverModeFields.UfpdPinAssignment, valTestResult, USB_PD_Module_C2_Enums.UFPD_Pin_Assignment);
				this.ObjValHelp.ValidateVIFElement(discoverModeFields.DpamVersion, valTestResult, USB_PD_Module_C2_Enums.DP_Alt_Mode_Version_Support);
			}
			catch (Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
		}
	}
}
