using DPAuxDecoder;
using NorveVo.AMS_validation;
using Brivatra.Report.SignLib;
using SelvaDex;
using USB_PDModule.DisplayPortTests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppFrameWork;
using System.Diagnostics;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region 10.1.2     DP Alt Mode UFP
        public void GetSOPDPCapVIFValues(TestCaseHelper.PDTestResult valTestResult, ref VDMFieldsDataModel vdmFieldsData)
        {
            try
            {
                var OptionalComponentModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();
                var sopDpCapabilities = OptionalComponentModel.SOP_DP_Capabilities;

                // Each pass replaces vdmFieldsData rather than appending, so only the last
                // SOP_DP_Capabilities entry survives; with no entries the ref argument is left
                // unchanged.
                foreach (var item in sopDpCapabilities)
                {
                    // Missing VIF elements fall back to fixed defaults (Receptacle, USB2p0,
                    // NotUsed) so the expected fields are always populated.
                    var dpCap = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Capability) ?? SOP_DP_Capability.Receptacle;
                    var recepIndication = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Receptacle_Indication) ?? SOP_DP_Receptacle_Indication.USB2p0;
                    var usb2Signaling = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_USB2_Not_Used) ?? SOP_USB2_Not_Used.NotUsed;
                    var dfpDPinPinAssignment = GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.SOP_DP_Pin_Assignment_Both);
                    var upDfpDPinPinAssignment = GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.SOP_DP_Pin_Assignment_UFP_D_Only);
                    // The DPAM version is read from the first DP product summary entry only; any
                    // further entries are ignored, and V_1_2 is used when none exists.
                    var dpamVersion = OptionalComponentModel.GetDPProductSummary().Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.DP_DPAM_VERSION)).FirstOrDefault() ?? DPAM_Version.V_1_2;
                    // DpSignal is always expected as 1 for SOP, regardless of what the VIF
                    // declares.
                    vdmFieldsData = new VDMFieldsDataModel
                    {
                        PortCapability = new List<int> { (int)dpCap },
                        RecepIndication = new List<int> { (int)recepIndication },
                        USB2_Signaling = new List<int> { (int)usb2Signaling },
                        DpSignal = new List<int> { 1 },
                        DfpdPinAssignment = new List<int> { (int)dfpDPinPinAssignment.SpecVal },
                        UfpdPinAssignment = new List<int> { (int)upDfpDPinPinAssignment.SpecVal },
                        DpamVersion = new List<int> { (int)dpamVersion }
                    };
                }
            }
            catch (Exception e1)
            {
                // Exceptions are only logged, so on failure vdmFieldsData may be partly stale or
                // unchanged and the caller gets no signal.
                LogExceptionIntoDebugLogger(e1);
            }
        }

        /// <summary>
        /// Get VIF element values for pin assignment from the specified vifComplexType and enumeration value.
        /// </summary>
        /// <param name="dpCaps">Complex VIF element for the dp capability</param>
        /// <param name="pinAssignmentEnum">VIF element from enumeration</param>
        /// <returns>The VIF element if it is found in the xml file, otherwise an element with zero values.</returns>
        public static VIFElementClass GetPinAssignmentVifElement(VIFComplexType dpCaps, USB_PD_Module_C2_Enums pinAssignmentEnum)
        {
            VIFElementClass element = null;

            try
            {
                // A null dpCaps leaves element null, which the following check turns into a
                // zero-valued element.
                if (dpCaps != null)
                    element = dpCaps.GetVifElement(pinAssignmentEnum);

                // Both a missing element and a SpecVal of uint.MaxValue are treated as "not
                // declared" and mapped to a zero-valued element, so callers can read SpecVal
                // without a null check.
                if (element == null || element.SpecVal == uint.MaxValue)
                    return new VIFElementClass(0, 0);

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            // This is reached with null only if an exception was thrown before the null check;
            // otherwise a non-null element is returned.
            return element;
        }

        /// <summary>
        /// Checks for a polling assertion message from the PDMessage starting at a specific index.
        /// This method continues scanning messages until it finds a polling assertion message or reaches the end of the list.
        /// </summary>
        /// <param name="startIndex">The starting index to begin searching for the polling assertion message.</param>
        /// <returns>True if a polling assertion message is found; otherwise, false.</returns>
        public bool GetPollingAssertionFromPDMessage(int startIndex)
        {
            var result = false;

            try
            {
                // Only port A's message stream is searched.
                var msgList = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Search for a polling assertion message starting from the specified index
                result = msgList.Find(x => x.IsTesterMsg && x.msgType == MsgType.Assertion && x.msgTypeSec == MsgTypeSec.PollingRequest && x.ActualGlobalIndex > startIndex) != null;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Retrieves VIF values from the SOP_P_DP_Capabilities and DP_Product_Summary sections
        /// and updates the provided VDMFieldsDataModel object.
        /// </summary>
        /// <param name="valTestResult">Test result object to update with validation status.</param>
        /// <param name="vdmFieldsData">Reference to the VDMFieldsDataModel object to populate with extracted data.</param>
        /// <param name="IsBudget_Support">Flag to decide whether budget support data should be included.</param>
        public void GetSOP_P_DPCapVIFValues(TestCaseHelper.PDTestResult valTestResult, ref VDMFieldsDataModel vdmFieldsData, bool IsBudget_Support = false)
        {
            try
            {
                var OptionalComponentModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();
                var sopDpCapabilities = OptionalComponentModel.SOPP_DisplayPort_Capabilities;

                // Extract shared values from sopDpCapabilities for all iterations.
                var dpSignal = sopDpCapabilities.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_P_DP_Signaling_Rate)).FirstOrDefault() ?? SOPP_DP_Signaling_Rate.HBR;
                var hbr13_5_spt = sopDpCapabilities.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_P_DP_UHBR13p5_Support)).FirstOrDefault() ?? SOPP_DP_UHBR13p5_Support.NotSupported;
                var cableSupport = sopDpCapabilities.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_P_DP_Active_Component)).FirstOrDefault() ?? SOPP_DP_Active_Component.Passive;
                var dpamVersion = sopDpCapabilities.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_P_DP_DPAM_VERSION)).FirstOrDefault() ?? SOPP_DPAM_Version.V_1_2;

                vdmFieldsData = new VDMFieldsDataModel
                {
                    DpSignal = new List<int> { (int)dpSignal },
                    DfpdPinAssignment = new List<int> { GetSOP_P_PinAssignmentVIFValue(valTestResult, USB_PD_Module_C2_Enums.SOP_P_Pin_Assignment_DFP_D_Only) },
                    UfpdPinAssignment = new List<int> { GetSOP_P_PinAssignmentVIFValue(valTestResult, USB_PD_Module_C2_Enums.SOP_P_Pin_Assignment_UFP_D_Only) },
                    CableSupport = new List<int> { (int)hbr13_5_spt },
                    ActiveComponent = new List<int> { (int)cableSupport },
                    DpamVersion = new List<int> { (int)dpamVersion }
                };

                if (IsBudget_Support)
                {
                    // Extract shared values from DisplayPort_Product_Summary for all iterations.
                    int portCapability = 0;
                    // isDFPDPort is set equal to iCheck, so the first half of the condition is
                    // always true and the result depends only on the device type and cable
                    // activity.
                    int iCheck = 1;
                    int isDFPDPort = iCheck;
                    var dPAltModeDeviceType = OptionalComponentModel.DisplayPort_Product_Summary.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.DP_PortCapability)).FirstOrDefault() ?? DP_Alt_Mode_Device_Type.Port_DP_Source;

                    // Loss budget support is expected as 1 only for a Source_Sink port combined
                    // with an active cable of 1m to 2m or 2m to 4m; every other combination gives
                    // 0.
                    if (((isDFPDPort == iCheck) && (dPAltModeDeviceType == DP_Alt_Mode_Device_Type.Port_DP_Source_Sink)) &&
                        ((cableSupport == SOPP_DP_Active_Component.Active1mTo2m) || (cableSupport == SOPP_DP_Active_Component.Active2mTo4m)))
                    {
                        portCapability = 1;
                    }
                    vdmFieldsData.DP80LLLossBudgetSupport = new List<int> { portCapability };
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Validates VIF elements by checking if the given list of values is null or if all values are zero.
        /// </summary>
        /// <param name="vifValues">List of integer values representing VIF elements to validate.</param>
        /// <param name="valTestResult">VIF Test Result / Status Message</param>
        /// <param name="vifEnum">Enum of messages</param>
        public void ValidateVIFElement(List<int> vifValues, TestCaseHelper.PDTestResult valTestResult, USB_PD_Module_C2_Enums vifEnum)
        {
            try
            {
                // Check if vifValues is not null and all values in the list are zero
                bool allValuesZero = vifValues != null && vifValues.TrueForAll(v => v == 0);

                if (allValuesZero)
                {
                    // If all values are zero, update the test result to pass and provide a test description
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    // The -1 argument is passed through unchanged to UpdateTestDesc; its meaning
                    // is defined there.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] All values in VIF {1} are zero.", TestResult.Pass.DeclaredName(), vifEnum.DeclaredName()), -1);
                }
                else
                {
                    // If not all values are zero or the vifValues list is null, update the test result to fail and provide a test description
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Not all values in VIF {1} are zero or the list is null.", TestResult.Fail.DeclaredName(), vifEnum.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // Log any exception that occurs during the validation process
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        ///  Searches for an assertion message of a given type, starting from a specified index, within the current session's command list.
        /// It retries the search until either the message is found or the specified timeout is reached.
        /// </summary>
        /// <param name="valTestResult">Test Result</param>
        /// <param name="stIndex">Start Message Index</param>
        /// <param name="timeout">Maximum time to search for the assertion message.</param>
        /// <param name="assertionMsg">The type of assertion message to search for.</param>
        /// <returns>The found message or null if not found.</returns>
        public PDMessage FindAssertionMsgWithTimeout(TestCaseHelper.PDTestResult valTestResult, int stIndex, TimeSpan timeout, MsgTypeSec assertionMsg)
        {
            PDMessage objpdMessage = null;
            try
            {
                bool messageFound = false;
                var stopwatch = Stopwatch.StartNew();

                // The loop has no sleep, so it polls the assertion list continuously until a match
                // or the timeout; a zero or negative timeout skips the search entirely and returns
                // null.
                while (!messageFound && stopwatch.Elapsed.TotalSeconds < timeout.TotalSeconds)
                {
                    // Search for an assertion message starting from the specified index
                    int pollingMsgIndex = m_StrmServ.GetAssertionMsgs.FindIndex(x => x.IsTesterMsg && x.msgTypeSec == assertionMsg && x.ActualGlobalIndex > stIndex);

                    // If an assertion message is found, update the flag
                    if (pollingMsgIndex != -1)
                    {
                        objpdMessage = m_StrmServ.GetAssertionMsgs[pollingMsgIndex];
                        messageFound = true;
                    }
                }

                // If the loop exits without finding the message, handle it as a timeout
                if (!messageFound)
                {
                    // A timeout only adds a description and does not set a fail result; callers
                    // must check for the null return to detect it.
                    valTestResult.UpdateTestDesc("Timeout reached without finding the desired message.");
                }

                return objpdMessage;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return objpdMessage;
        }
        /// <summary>
        /// Validates the first attention message for display port sink device by performing iterations of UFP BU message, DR Swap UFP to DFP, Discovery,DP Config and DP Status
        /// </summary>
        /// <param name="val_1st_AttentionSOP">VIF element for the first attention message SOP</param>
        /// <param name="objCurentIterationDetail">Object containing details of the current iteration</param>
        /// <param name="iOccurance">Occurence number of the attention message</param>
        /// <param name="dpSinkDevice">List of interger values that specifies the DisplayPort sink device configuration (e.g., Multi-Function port belongs to the UFPD interface or Receptacle of Multi-Function Hub or Receptacle of UFPD Hub or Multi-Function Receptacle.</param>
        /// <param name="iHPDStateValue">List of integer values that indicate the state of the HPD (Hotplug Detect) during the attention message</param>
        /// <returns>True if validation is successful, false otherwise</returns>
        public bool Validate1StAttentionMessage(TestCaseHelper.PDTestResult val_1st_AttentionSOP, CurrentIterationDetails objCurentIterationDetail, int iOccurance, List<int> dpSinkDevice, List<int> iHPDStateValue)
        {
            var result = false;
            try
            {
                VDMFieldsDataModel vdmFieldsData = new VDMFieldsDataModel
                {
                    isDiscID = true,
                    isDiscSVID = true,
                    isDiscMode = true,
                    isDPEnterMode = true,
                    isDPStatus = true,
                    isDPConfig = true
                };

                // The bring-up enables every discovery and DP VDM step; the attention message is
                // checked only when this whole sequence succeeds.
                result = BringUp_10_1_2_UFP_SOP(val_1st_AttentionSOP, vdmFieldsData, objCurentIterationDetail, iOccurance, out AtomicMessageSequence reqAtomicMessageSequenceUFP, out AtomicMessageSequence reqAtomicMessageSequenceDFP, false);

                if (result)
                {
                    // The last AMS recorded for this iteration is the one compared against the
                    // attention message; if the list is empty, null is passed.
                    ValidateAttentionMessage(val_1st_AttentionSOP, reqAtomicMessageSequenceUFP, objCurentIterationDetail.amsList.LastOrDefault(), iOccurance, dpSinkDevice, iHPDStateValue);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            // The return reflects bring-up success only; the outcome of ValidateAttentionMessage
            // is recorded in the test result and is not returned.
            return result;
        }
       #endregion

    }


}
