/*
 * Checks USB4 and USB PD test captures against the device's VIF declarations. ReadVIFData copies
 * VIF fields into member state. The validators then look at captured PD messages (Data_Reset,
 * Enter_USB, VCONN_Swap, Discover Identity) and at sampled VCONN and VBUS voltages, writing a
 * result and a description into the PDTestResult objects they are given. PD messages are located
 * through m_ObjConfHelp's port A streamer and m_ObjPD2Helper, and analog samples through
 * FWAppObj.FWHost.RTDataManager on the CC line reported by GetCCLineActive. Every method except
 * ValidateVconnSwapMessage catches and logs exceptions, then returns whatever its flag holds at
 * that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using System.Windows.Forms;
using PDFSM_State = SelvaDex.MsgTypeSec;

namespace USB_PDModule.USBPD_Rev2.USB4
{
    /// <summary>
    /// One instance holds the VIF values for one port. Validators that compare UUT replies with VIF
    /// fields read these cached fields rather than the VIF itself, so ReadVIFData has to run on the
    /// same instance first; until then they see the constructor's values.
    /// </summary>
    class USB4_Helper
    {
        #region Member variables
        /// <summary>
        /// Cached USB4_or_USB3_2_Support_for_Full_Feature value. VIFFieldCheck and
        /// ValidateDataResetResponse both branch on it.
        /// </summary>
        internal Status USB4_VIF_Status;
        /// <summary>
        /// Cached Product_Notice_VCONN_On value. It is only consulted when VIFFieldCheck is called
        /// with isVCONNCheck set.
        /// </summary>
        internal Status VCONN_On_Status;
        /// <summary>
        /// Nullable, but the constructor and ReadVIFData both replace a missing value with
        /// Undefined, so the validators never see null here.
        /// </summary>
        internal VDM_PRODUCT_Type_Cable? ProdType;
        /// <summary>
        /// Cached Support_for_USB4_Devices value. The Enter_USB validators use it to decide whether
        /// Reject, Not_Supported, Accept or silence is the correct reply.
        /// </summary>
        internal Status Enter_USB_Supported;
        /// <summary>
        /// Cached Supports_USB4 value. Together with Enter_USB_Supported it separates the case
        /// where Accept is expected from the case where Not_Supported is expected.
        /// </summary>
        internal Status USB4_Supported;
        internal Status CaptiveCable;
        internal Status USB4_UFP_Supported_Status;
        internal Status USB4_DFP_Supported_Status;
        /// <summary>
        /// Overwritten by every USB4VIFFieldCheck call with whichever field that call asked about,
        /// so it only reflects the most recent check.
        /// </summary>
        internal Status USB4_VIF_Supported_Status;
        internal Status Type_C_Can_Act_As_Device;
        internal Status USB4_PCIe_Tunneling_Supported;
        internal Status USB4_DP_Tunneling_Supported;
        internal Status USB4_TBT3_Compatibility_Supported;
        /// <summary>
        /// Falls back to SS_CAP, not to an Undefined value, when the VIF has no Device_Speed entry.
        /// </summary>
        internal USB_SPEED Device_Speed;
        // Check-ID lookups of the Data_Reset tests that hold both a VCONN_Swap and a Data_Reset sequence: no AMS name filter.
        internal const AMSName strDataReset_VConnSwap_USB = AMSName.ALL;
        internal VDM_PRODUCT_Type_DFP Product_Type_DFP_SOP;
        /// <summary>
        /// Supplies the active CC line (through m_objPDCtrl) and the port A streamer that turns AMS
        /// packet indices into PDMessage objects. Every analog and message validator depends on it
        /// being non-null.
        /// </summary>
        internal USBPDConfigHelper m_ObjConfHelp = null;
        /// <summary>
        /// Supplies response lookup, AMS selection and Wait-retry handling for the message
        /// validators.
        /// </summary>
        internal PDValidationHelper m_ObjPD2Helper = null;
        /// <summary>
        /// Added to tVconnReapplied_Max_Sec, so it is in seconds: 0.005 widens the rising-edge
        /// search window by 5 ms. The pass test afterwards still uses the unwidened maximum, so a
        /// rise found in the extra 5 ms is reported with its time but fails.
        /// </summary>
        private const double error_switching_on_off_vconn = 0.005;

        #endregion

        /// <summary>
        /// parameterized constructor
        /// </summary>
        /// <param name="objConfigHelper"></param>
        /// <param name="objPD2Helper"></param>
        internal USB4_Helper(USBPDConfigHelper objConfigHelper, PDValidationHelper objPD2Helper)
        {
            // These six fields start as DeviceNotPresent or Undefined, so a validator called
            // before ReadVIFData treats them as absent from the VIF. The other Status fields keep
            // their enum's default until ReadVIFData assigns them.
            USB4_VIF_Status = Status.DeviceNotPresent;
            ProdType = VDM_PRODUCT_Type_Cable.Undefined;
            Enter_USB_Supported = Status.DeviceNotPresent;
            USB4_Supported = Status.DeviceNotPresent;
            VCONN_On_Status = Status.DeviceNotPresent;
            CaptiveCable = Status.DeviceNotPresent;
            m_ObjConfHelp = objConfigHelper;
            m_ObjPD2Helper = objPD2Helper;
        }

        /// <summary>
        /// This method is to read VIF fields
        /// </summary>
        public void ReadVIFData()
        {
            try
            {
                // Without a loaded VIF no field is touched, so values from an earlier call or from
                // the constructor remain.
                if (ModuleHelper.IsVIFLoaded)
                {
                    // Each lookup is ?? defaulted, so a field missing from the VIF reads as
                    // DeviceNotPresent (or Undefined or SS_CAP for the non-Status fields) rather
                    // than null.
                    USB4_VIF_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB4_or_USB3_2_Support_for_Full_Feature) ?? Status.DeviceNotPresent;
                    CaptiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Captive_Cable_Legacy_and_Type_C_Can_Act_as_Device) ?? Status.DeviceNotPresent;
                    VCONN_On_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Notice_VCONN_On) ?? Status.DeviceNotPresent;
                    Enter_USB_Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Support_for_USB4_Devices) ?? Status.DeviceNotPresent;
                    USB4_Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Supports_USB4) ?? Status.DeviceNotPresent;
                    ProdType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_Plug_Type) ?? VDM_PRODUCT_Type_Cable.Undefined;
                    USB4_UFP_Supported_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB4_UFP_Support_for_Full_Feature) ?? Status.DeviceNotPresent;
                    USB4_DFP_Supported_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Supports_USB4_DFP_Connections) ?? Status.DeviceNotPresent;
                    Type_C_Can_Act_As_Device = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Can_Act_as_Device) ?? Status.DeviceNotPresent;
                    USB4_PCIe_Tunneling_Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Supports_USB4_PCIe_Tunneling) ?? Status.DeviceNotPresent;
                    USB4_DP_Tunneling_Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Supports_USB4_DisplayPort_Tunneling) ?? Status.DeviceNotPresent;
                    USB4_TBT3_Compatibility_Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Supports_USB4_TBT3_Compatibility_Mode) ?? Status.DeviceNotPresent;
                    Product_Type_DFP_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_DFP_SOP) ?? VDM_PRODUCT_Type_DFP.Undefined;
                    Device_Speed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Device_Speed) ?? USB_SPEED.SS_CAP;
                }
            }
            catch (Exception ex)
            {
                // Assignments run in order, so an exception part-way through leaves the earlier
                // fields updated and the later ones unchanged.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reads only the cached fields, so it reflects the VIF as of the last ReadVIFData call. It
        /// returns true only when USB4_VIF_Status is DeviceFullySupported and, with isVCONNCheck,
        /// VCONN_On_Status is too. In every other case it returns false: NotUpdated is recorded
        /// when the VIF is loaded but a field is not fully supported, and Fail when no VIF is
        /// loaded.
        /// </summary>
        public bool VIFFieldCheck(PDTestResult valTestResult, bool isVCONNCheck = false)
        {
            bool retVal = false;
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    // With the VCONN check, both fields must be fully supported. For example, USB4
                    // fully supported with VCONN_On DeviceNotSupported gives false and a
                    // description naming both values.
                    if (isVCONNCheck)
                    {
                        if (USB4_VIF_Status == Status.DeviceFullySupported && VCONN_On_Status == Status.DeviceFullySupported)
                        {
                            retVal = true;
                        }
                        else
                        {
                            // The description names both fields and their values so the report
                            // shows which one blocked the test.
                            valTestResult.UpdateTestDesc(string.Format("In VIF {0} field is {1} and {2} field is {3}", USB_PD_Module_C2_Enums.USB4_or_USB3_2_Support_for_Full_Feature.DeclaredName(), USB4_VIF_Status.DeclaredName(),USB_PD_Module_C2_Enums.Product_Notice_VCONN_On.DeclaredName(), VCONN_On_Status.DeclaredName()));
                            valTestResult.UpdateTestResult(TestResult.NotUpdated);
                        }
                    }
                    else
                    {
                        if (USB4_VIF_Status == Status.DeviceFullySupported)
                        {
                            retVal = true;
                        }
                        else
                        {
                            // NotUpdated is recorded here rather than Fail, so an unsupported
                            // field does not count as a device failure.
                            valTestResult.UpdateTestDesc(string.Format("In VIF {0} field is {1}", USB_PD_Module_C2_Enums.USB4_or_USB3_2_Support_for_Full_Feature.DeclaredName(), USB4_VIF_Status.DeclaredName()));
                            valTestResult.UpdateTestResult(TestResult.NotUpdated);
                        }
                    }
                }
                else
                {
                    // A missing VIF is the one case that records Fail, because the check cannot be
                    // made at all.
                    valTestResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc);
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Unlike VIFFieldCheck, it queries the requested field directly from the VIF on every call
        /// and stores it in USB4_VIF_Supported_Status. It returns true only for
        /// DeviceFullySupported. Any other value, including the DeviceNotPresent fallback for a
        /// missing entry, records NotUpdated with the field's name and value. A missing VIF records
        /// Fail.
        /// </summary>
        public bool USB4VIFFieldCheck(PDTestResult valTestResult, USB_PD_Module_C2_Enums uSB_PD_Module_C2_Enums)
        {
            bool retVal = false;
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    // The ?? fallback makes an absent VIF entry behave like DeviceNotPresent,
                    // which lands in the final else branch below.
                    USB4_VIF_Supported_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(uSB_PD_Module_C2_Enums) ?? Status.DeviceNotPresent;
                    if (USB4_VIF_Supported_Status == Status.DeviceFullySupported)
                    {
                        retVal = true;
                    }
                    else if (USB4_VIF_Supported_Status == Status.DeviceNotSupported)
                    {
                        // DeviceNotSupported gets the same NotUpdated result and description as
                        // the other non-supported values.
                        valTestResult.UpdateTestDesc(string.Format("In VIF {0} field is {1}", uSB_PD_Module_C2_Enums.DeclaredName(), USB4_VIF_Supported_Status.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.NotUpdated);
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("In VIF {0} field is {1}", uSB_PD_Module_C2_Enums.DeclaredName(), USB4_VIF_Supported_Status.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.NotUpdated);
                    }
                }
                else
                {
                    valTestResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc);
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Uses the cached USB4 field to decide which reply to Data_Reset is correct. When the
        /// field is fully supported, Accept passes and Reject fails. When it is not supported,
        /// Reject passes and Accept fails. Any other reply type fails under either setting, and a
        /// field with any other value, such as DeviceNotPresent, fails regardless of the reply. It
        /// returns true only when the result was Pass.
        /// </summary>
        public bool ValidateDataResetResponse(PDTestResult valTestResult, PDMessage dataResetRespPdMsg)
        {
            bool retVal = false;
            try
            {
                // Checks the cached field, so ReadVIFData must already have run. Otherwise the
                // field still holds its DeviceNotPresent start value and the method falls into the
                // final branch.
                if (USB4_VIF_Status == Status.DeviceFullySupported)
                {
                    if (dataResetRespPdMsg.msgType == MsgType.Accept)
                    {
                        valTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} command at protocol index {2}", dataResetRespPdMsg.msgType.DeclaredName(), MsgType.DataResetRequest.DeclaredName(), dataResetRespPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        retVal = true;
                    }
                    else if (dataResetRespPdMsg.msgType == MsgType.Reject)
                    {
                        valTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} command at protocol index {2}", dataResetRespPdMsg.msgType.DeclaredName(), MsgType.DataResetRequest.DeclaredName(), dataResetRespPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("Check the {0} command response and confirm the failure", MsgType.DataResetRequest.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else if (USB4_VIF_Status == Status.DeviceNotSupported)
                {
                    // Reversed expectation: a port declaring no USB4 support is expected to reject
                    // Data_Reset, so Accept is the failing reply here.
                    if (dataResetRespPdMsg.msgType == MsgType.Accept)
                    {
                        valTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} command at protocol index  {2}", dataResetRespPdMsg.msgType.DeclaredName(), MsgType.DataResetRequest.DeclaredName(), dataResetRespPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    else if (dataResetRespPdMsg.msgType == MsgType.Reject)
                    {
                        valTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} command at protocol index  {2}", dataResetRespPdMsg.msgType.DeclaredName(), MsgType.DataResetRequest.DeclaredName(), dataResetRespPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        retVal = true;
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("Check the {0} command response and confirm the failure", MsgType.DataResetRequest.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // The field is neither fully supported nor not supported (for example
                    // DeviceNotPresent), so no reply can be judged and the test fails with a
                    // prompt to check the field.
                    valTestResult.UpdateTestDesc(string.Format("Check the {0} VIF field and {1} command response",USB_PD_Module_C2_Enums.USB4_or_USB3_2_Support_for_Full_Feature.DeclaredName(),MsgType.DataResetRequest.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// pdMsg must be the DataResetComplete message. The tester's GoodCRC for it is searched
        /// from its global index, and the method returns true only when that GoodCRC is found. The
        /// found message is returned through goodCRCPdMsg, which can be passed on to
        /// ValidateCCLineTermination as the point to start scanning. Any other message type at
        /// pdMsg records Error rather than Fail, since the AMS lookup picked the wrong packet.
        /// </summary>
        public bool ValidateDataResetCompleteCommand(List<PDMessage> pdMsgCollec, PDMessage pdMsg, PDTestResult valTestResult, int checkId, out PDMessage goodCRCPdMsg)
        {
            bool isCommandPassed = false;
            // Stays null when pdMsg is not DataResetComplete or an exception occurs. Callers must
            // handle null before using it.
            goodCRCPdMsg = null;
            try
            {
                //if data reset complete command found
                if (pdMsg.msgType == MsgType.DataResetComplete)
                {
                    bool isDataResetfound = false;

                    int AMSMsgSetIndex;
                    // The search starts at pdMsg's global index in pdMsgCollec. The reply is
                    // accepted only if its type is GoodCRC, checked on the next line.
                    goodCRCPdMsg = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(pdMsgCollec, pdMsg.msgType, pdMsg.ActualGlobalIndex, true, out AMSMsgSetIndex, out isDataResetfound);

                    //check whether goodCRC response captured or not
                    if (goodCRCPdMsg != null && goodCRCPdMsg.msgType == MsgType.GoodCRC)
                    {
                        valTestResult.UpdateTestDesc(string.Format("{0} sent {1} for {2} command at protocol index {3}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), pdMsg.msgType.DeclaredName(), goodCRCPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        isCommandPassed = true;
                    }
                    else
                    {
                        // goodCRCPdMsg may be null here, so the null-conditional access prints an
                        // empty index in that case instead of throwing.
                        valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} for {2} command at protocol index {3}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), pdMsg.msgType.DeclaredName(), goodCRCPdMsg?.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // Error, not Fail: the message at the AMS index was not DataResetComplete,
                    // which points to an AMS or check-ID mismatch rather than device behavior.
                    valTestResult.UpdateTestDesc(string.Format("Check the AMS index,check ID {0} and confirm the failure",checkId));
                    valTestResult.UpdateTestResult(TestResult.Error);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isCommandPassed;
        }

        /// <summary>
        /// Returns true when a disconnect is seen, and in that case records Fail. It scans
        /// pdMsgCollec from the GoodCRC's ActualGlobalIndex up to, but not including,
        /// nextCheckIdPdMsgIndex, so list positions are assumed to equal global indices. A null
        /// goodCRCPdMsg writes nothing and returns false.
        /// </summary>
        public bool ValidateCCLineTermination(List<PDMessage> pdMsgCollec, PDMessage goodCRCPdMsg, int nextCheckIdPdMsgIndex, PDTestResult valTestResult)
        {
            bool isDisconnected = false;
            try
            {
                if (goodCRCPdMsg != null)
                {
                    int endIndex = nextCheckIdPdMsgIndex;
                    // Clamps the end of the scan to the list length. For example, with 120
                    // messages and nextCheckIdPdMsgIndex 150, the scan stops at index 119.
                    if (pdMsgCollec.Count < nextCheckIdPdMsgIndex)
                    {
                        endIndex = pdMsgCollec.Count;
                    }
                    for (int index = goodCRCPdMsg.ActualGlobalIndex; index < endIndex; index++)
                    {
                        PDMessage dataResetCmpltMsg = pdMsgCollec[index];
                        // Any of these three state-machine states on a message counts as the CC
                        // connection dropping. The first one found ends the scan.
                        if (dataResetCmpltMsg.fsmState_Present == PDFSM_State.CC_Inactive
                            || dataResetCmpltMsg.fsmState_Present == PDFSM_State.Trans_CC_Active ||
                            dataResetCmpltMsg.fsmState_Present == PDFSM_State.Wait_To_Detach)
                        {
                            isDisconnected = true;
                            break;
                        }
                    }
                    if (isDisconnected)
                    {
                        valTestResult.UpdateTestDesc("CC terminated. Kindly check capture and confirm the failure");
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc("No disconnect in CC termination");
                        valTestResult.UpdateTestResult(TestResult.Pass);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isDisconnected;
        }

        /// <summary>
        /// Finds the first crossing of thresholdValue on the VCONN channel of the active CC line,
        /// searching measurementDuration from startTime; isRisingEdge picks the edge direction. The
        /// sample at that tick goes into voltageValue and its time into tVconnDroptime. The return
        /// value is true when no crossing was found or an exception occurred. Only the description
        /// is written; the caller records the result.
        /// </summary>
        public bool ValidateVCONNVoltage(double startTime, PDTestResult valTestResult, double measurementDuration, double thresholdValue, bool isRisingEdge, ref double tVconnDroptime, ref double voltageValue)
        {
            bool isVconnValueMissing = false;
            try
            {
                int enabledLine = 0;
                long clockTick = 0;

                // 1 selects CC1 and 2 selects CC2. Any other value is only logged, and clockTick
                // stays at its initial value.
                enabledLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                if (enabledLine == 1)
                    clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC1, startTime, measurementDuration, thresholdValue, isRisingEdge);
                else if (enabledLine == 2)
                    clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC2, startTime, measurementDuration, thresholdValue, isRisingEdge);
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodInfo.GetCurrentMethod().Name + enabledLine.ToString(), DebLogIdentifier.Tester);
                }

                // GetClockTickForValue signals "no crossing in the window" with -1.
                if (clockTick > -1)
                {
                    if (enabledLine == 1)
                    {
                        voltageValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PD_VCONN_CC1, clockTick, true);
                    }
                    else if (enabledLine == 2)
                    {
                        voltageValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PD_VCONN_CC2, clockTick, true);
                    }
                    // Converts the tick back to capture time in seconds. ValidateVCONNPowerCycle
                    // uses this value as the start of its re-apply search.
                    tVconnDroptime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);
                    if (enabledLine == 1)
                    {
                        valTestResult.UpdateTestDesc(string.Format("VCONN voltage at {0} is {1}v at {2} Sec",
                                                                     LSADC_Channel.PD_VCONN_CC1.DeclaredName(), voltageValue.ToString("F4"), tVconnDroptime.ToString("F4")));
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("VCONN voltage at {0} is {1}v at {2} Sec",
                                                                 LSADC_Channel.PD_VCONN_CC2.DeclaredName(), voltageValue.ToString("F4"), tVconnDroptime.ToString("F4")));
                    }
                }
                else
                {
                    // No crossing was found: the description asks for a manual look and the return
                    // flag is set. The test result is left for the caller.
                    valTestResult.UpdateTestDesc("Check the VCONN value in the capture manually");
                    isVconnValueMissing = true;
                }
            }
            catch (Exception ex)
            {
                isVconnValueMissing = true;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isVconnValueMissing;
        }

        /// <summary>
        /// Searches for VCONN rising back through thresholdValue after startTime on the active CC
        /// line. It returns true only when the rise falls inside the tVconnReapplied range, and
        /// only then sets tVconnres to the absolute time of the rise. No rise in the window, or a
        /// rise outside the range, records Fail and returns false.
        /// </summary>
        public bool ValidateVconnReappliedTime(double startTime,PDTestResult valTestResult, double thresholdValue, ref double tVconnres)
        {
            bool isVconnValueMissing = false;
            try
            {
                long clockTick = 0;
                int enabledLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                string lineNumber = string.Format("{0}", LSADC_Channel.PD_VCONN_CC1.DeclaredName());
                // The window is the spec maximum plus 5 ms. For example, a maximum of 0.010 s
                // would give a 0.015 s window.
                double measurementDuration = (PDSpecLimits.tVconnReapplied_Max_Sec + error_switching_on_off_vconn);
                if (enabledLine == 1)
                {
                    clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC1, startTime, measurementDuration, thresholdValue, true);
                }
                else if (enabledLine == 2)
                {
                    clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC2, startTime, measurementDuration, thresholdValue, true);
                    lineNumber = string.Format("{0}", LSADC_Channel.PD_VCONN_CC2.DeclaredName());
                }
                // -1 means VCONN never rose through the threshold within the window, which is
                // reported as vRaReconnect being held too long.
                if (clockTick == -1)
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc(string.Format("{0} maintained vRaReconnect for more than expected range.Expected Range [{1} - {2}]ms",
                                                            OriginType.Tester.DeclaredName(), PDSpecLimits.tVconnReapplied_Min_ms, PDSpecLimits.tVconnReapplied_Max_ms));
                }
                else
                {
                    double obtClkTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"obtClkTime:{obtClkTime} ClkTick:{clockTick} startTime:{startTime}", DebLogIdentifier.Tester);
                    // The interval runs from the given startTime, not from the crossing's own
                    // start. For example, startTime 2.000 s and a crossing at 2.012 s give 0.012
                    // s, which is then compared with the minimum in ms divided by 1000 and the
                    // maximum in seconds.
                    double vConnResTime = obtClkTime - startTime;
                    if (vConnResTime >= (PDSpecLimits.tVconnReapplied_Min_ms / 1000) && vConnResTime <= PDSpecLimits.tVconnReapplied_Max_Sec)
                    {
                        isVconnValueMissing = true;
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        tVconnres = obtClkTime;
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }

                    // Written after the result on both branches, so the measured interval is
                    // reported whether it passed or failed.
                    valTestResult.UpdateTestDesc(string.Format("{0} maintained vRaReconnect for {1:F4}s.Expected Range [{2} - {3}]ms",
                                                                OriginType.Tester.DeclaredName(), vConnResTime, PDSpecLimits.tVconnReapplied_Min_ms, PDSpecLimits.tVconnReapplied_Max_ms));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isVconnValueMissing;
        }

        /// <summary>
        /// Returns the average VBUS over measurementDuration starting at pdMsg's stop time, with no
        /// pass or fail judgment. Port A reads the ROLE_12V_SOURCE_VOLTAGE channel and port B reads
        /// PORTB_VBUS_MONITOR. It returns 0 if an exception occurs, so callers cannot tell that
        /// case from a real 0 V reading.
        /// </summary>
        public double ValidateVbusVoltage(PDMessage pdMsg, double measurementDuration, bool isPortA = true)
        {
            double vbusValue = 0;
            try
            {
                if (isPortA)   // port A
                {
                    vbusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.ROLE_12V_SOURCE_VOLTAGE, pdMsg.dStopTime, measurementDuration, true);
                }
                else // Port B
                {
                    vbusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTB_VBUS_MONITOR, pdMsg.dStopTime, measurementDuration, true);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vbusValue;
        }

        /// <summary>
        /// Looks up the GoodCRC that follows pdMsg and compares the data role carried in that
        /// GoodCRC with expectedRole. It returns true only on a match. A missing GoodCRC, or a
        /// GoodCRC with a different role, records Fail.
        /// </summary>
        public bool ValidateDataRole(List<PDMessage> pdMsgCollec, PDMessage pdMsg, PDTestResult valTestResult, PD_PORT_Type expectedRole)
        {
            bool isExpectedRole = false;
            try
            {
                bool isGoodCRCFound = false; int AMSMsgSetIndex = -1;
                PDMessage goodCRCPdMsg = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(pdMsgCollec, pdMsg.msgType, pdMsg.ActualGlobalIndex, true, out AMSMsgSetIndex, out isGoodCRCFound);
                if (goodCRCPdMsg != null && goodCRCPdMsg.msgType == MsgType.GoodCRC)
                {
                    valTestResult.UpdateTestDesc(string.Format("{0} sent {1} for {2}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), pdMsg.msgType.DeclaredName()));
                    // Ties the result to the GoodCRC's start time in the capture so the report can
                    // point at that packet.
                    valTestResult.MapPacketDetails(goodCRCPdMsg.dStartTime);
                    // The role comes from the GoodCRC's header, not from pdMsg, so it reflects the
                    // role in effect when the GoodCRC was sent.
                    if (goodCRCPdMsg.msgDataRole == expectedRole)
                    {
                        valTestResult.UpdateTestDesc(string.Format("Data role is same. Obtained data role {0} at protocol index {1}", goodCRCPdMsg.msgDataRole.DeclaredName(), goodCRCPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        isExpectedRole = true;
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("Data role is not same. Obtained data role {0} at protocol index {1}", goodCRCPdMsg.msgDataRole.DeclaredName(), goodCRCPdMsg.MsgInd));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} for {2}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), pdMsg.msgType.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isExpectedRole;
        }

        /// <summary>
        /// Two-phase VCONN check. Phase 1, through ValidateVCONNVoltage, finds the VCONN crossing
        /// after msgStTime and requires the voltage there to be at most vRaReconnect_V plus 25%; it
        /// records assertionTestResult1. Phase 2 then times VCONN rising again from that point and
        /// records assertionTestResult2. The return value is true when either phase failed or an
        /// exception occurred, and false when both passed.
        /// </summary>
        public bool ValidateVCONNPowerCycle(double msgStTime, PDTestResult assertionTestResult1, PDTestResult assertionTestResult2, double measurementDuration, double thresholdValue, bool isRisingEdge, ref double tVconnres, ref double vconnVltg)
        {
            bool comparisonPassed = false;
            try
            {
                // Fills tVconnres and vconnVltg by reference, and writes assertionTestResult1's
                // description. Phase 2 relies on tVconnres from here.
                bool isVconnMissing = ValidateVCONNVoltage(msgStTime, assertionTestResult1, measurementDuration, thresholdValue, isRisingEdge, ref tVconnres, ref vconnVltg);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodInfo.GetCurrentMethod().Name + string.Format("Stop time of vRaReconnect {0} sec", tVconnres), DebLogIdentifier.Tester);
                // The ceiling is vRaReconnect_V plus 25% of itself. For example, a vRaReconnect_V
                // of 1.0 gives a ceiling of 1.25.
                if (!isVconnMissing && vconnVltg <= (PDSpecLimits.vRaReconnect_V + GetOffsetValue(PDSpecLimits.vRaReconnect_V, 25)))
                {
                    assertionTestResult1.UpdateTestResult(TestResult.Pass);

                    long clockTick = 0;
                    int enabledLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    string lineNumber = string.Format("{0}", LSADC_Channel.PD_VCONN_CC1.DeclaredName());
                    // The caller's measurementDuration only applies to phase 1. Phase 2 always
                    // uses the spec maximum plus 5 ms.
                    measurementDuration = (PDSpecLimits.tVconnReapplied_Max_Sec + error_switching_on_off_vconn);
                    if (enabledLine == 1)
                    {
                        // Phase 2 always searches for a rising edge through the same
                        // thresholdValue, whatever isRisingEdge was in phase 1.
                        clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC1, tVconnres, measurementDuration, thresholdValue, true);
                    }
                    else if (enabledLine == 2)
                    {
                        clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC2, tVconnres, measurementDuration, thresholdValue, true);
                        lineNumber = string.Format("{0}", LSADC_Channel.PD_VCONN_CC2.DeclaredName());
                    }

                    // No rise was found within the window, so assertionTestResult2 fails and the
                    // method reports failure.
                    if (clockTick == -1)
                    {
                        assertionTestResult2.UpdateTestResult(TestResult.Fail);
                        assertionTestResult2.UpdateTestDesc(string.Format("{0} maintained vRaReconnect for more than expected range.Expected Range [{1} - {2}]ms",
                                                                OriginType.Tester.DeclaredName(), PDSpecLimits.tVconnReapplied_Min_ms, PDSpecLimits.tVconnReapplied_Max_ms));
                        comparisonPassed = true;
                    }
                    else
                    {
                        double obtClkTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);
                        // The interval is measured from the time the vRaReconnect level was found,
                        // not from the message time. tVconnres must therefore already hold the
                        // result of ValidateVCONNVoltage.
                        double vConnResTime = obtClkTime - tVconnres;
                        if (vConnResTime >= (PDSpecLimits.tVconnReapplied_Min_ms / 1000) && vConnResTime <= PDSpecLimits.tVconnReapplied_Max_Sec)
                        {
                            assertionTestResult2.UpdateTestResult(TestResult.Pass);
                            // On a pass, tVconnres moves forward to the re-apply time, so the
                            // caller receives the end of the off period rather than its start.
                            tVconnres = obtClkTime;
                        }
                        else
                        {
                            assertionTestResult2.UpdateTestResult(TestResult.Fail);
                            comparisonPassed = true;
                        }

                        assertionTestResult2.UpdateTestDesc(string.Format("{0} maintained vRaReconnect for {1}s.Expected Range [{2} - {3}]ms",
                                                                    OriginType.Tester.DeclaredName(), vConnResTime, PDSpecLimits.tVconnReapplied_Min_ms, PDSpecLimits.tVconnReapplied_Max_ms));
                    }
                }
                else
                {
                    // Phase 1 either found no crossing or found a voltage above the ceiling. Both
                    // assertions fail, and assertionTestResult2 gets no description of its own.
                    assertionTestResult1.UpdateTestResult(TestResult.Fail);
                    assertionTestResult2.UpdateTestResult(TestResult.Fail);
                    comparisonPassed = true;
                }
            }
            catch (Exception ex)
            {
                comparisonPassed = true;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return comparisonPassed;
        }

        /// <summary>
        /// Unlike the other methods, this one has no try/catch, so exceptions reach the caller. The
        /// first AMS element is the tester's VCONN_Swap, and the UUT reply is searched on SOP from
        /// the following global index. proceed is set true only on Accept, and false on the
        /// Wait-overflow, non-Accept and PS_RDY failure paths; the other failure paths leave the
        /// caller's value unchanged.
        /// </summary>
        public void ValidateVconnSwapMessage(AtomicMessageSequence curAMS, CurrentIterationDetails objCurentIterationDetail, PDTestResult vconnSwapTestResult, ref bool proceed,bool isPSRDYResp = false)
        {
            if (curAMS != null)
            {
                // With at most one element, the AMS recorded no reply to the VCONN_Swap.
                if (curAMS.ExpAMS.AmsElement.Count <= 1)
                {
                    vconnSwapTestResult.UpdateTestDesc(string.Format("UUT failed to respond {0} command", MsgType.VCONN_Swap.DeclaredName()));
                    vconnSwapTestResult.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    // A negative index means the expected packet was not matched in the capture.
                    int VconnPktIndex = curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;   // get index 

                    if (VconnPktIndex >= 0)
                    {
                        PDMessage vconnSwapCmdPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(VconnPktIndex);   // get PD message

                        if (vconnSwapCmdPDMsg != null)
                        {
                            if (vconnSwapCmdPDMsg.msgType == MsgType.VCONN_Swap)
                            {
                                // Describes the expected exchange: a VCONN_Swap on SOP, with the
                                // reply searched from the packet right after the command.
                                ValidateMsgSeq msgSeqArg1 = new ValidateMsgSeq(MsgType.VCONN_Swap, true, 0, SOP_TYPE.SOP, vconnSwapCmdPDMsg.ActualGlobalIndex + 1, MsgTypeSec.None);
                                int AMSMsgSetIndex = -1;
                                PDMessage portUUTResponsePDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurentIterationDetail.msgList, msgSeqArg1.iPktIndex, msgSeqArg1, out AMSMsgSetIndex, true);
                                if (portUUTResponsePDMsg != null)
                                {
                                    // On Wait, ValidateWaitMessage follows the AMS7 retry
                                    // sequence. The message it returns replaces the reply and is
                                    // then checked below like a direct reply.
                                    if (portUUTResponsePDMsg.msgType == MsgType.Wait)
                                    {
                                        bool IsWaitResendCountExceded = false;
                                        PDMessage goodCRCPdMsg = m_ObjPD2Helper.ValidateWaitMessage(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.AMS7, ref IsWaitResendCountExceded, true, 1);
                                        if (goodCRCPdMsg != null && !IsWaitResendCountExceded)
                                        {
                                            portUUTResponsePDMsg = goodCRCPdMsg;
                                        }
                                        else
                                        {
                                            // When retries run out, the reply is still the Wait
                                            // message. The Accept test below therefore takes the
                                            // non-Accept branch, whose description then replaces
                                            // this one while the result stays Fail.
                                            proceed = false;
                                            vconnSwapTestResult.UpdateTestResult(TestResult.Fail);
                                            vconnSwapTestResult.UpdateTestDesc(string.Format("Tester resent {0} more than {1} times", MsgType.VCONN_Swap.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                                        }
                                    }
                                    if (portUUTResponsePDMsg.msgType == MsgType.Accept)
                                    {
                                        proceed = true;
                                        vconnSwapTestResult.UpdateTestResult(TestResult.Pass);
                                        vconnSwapTestResult.UpdateTestDesc(string.Format("DUT sent {0} message for {1} message at protocol index {2}", MsgType.Accept.DeclaredName(), MsgType.VCONN_Swap.DeclaredName(), portUUTResponsePDMsg.ActualGlobalIndex));
                                        if (isPSRDYResp)
                                        {
                                            // When isPSRDYResp is set, the third AMS element is
                                            // read as the tester's PS_RDY after the Accept.
                                            int VconnOnIndex = curAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;   // get index 

                                            if (VconnOnIndex >= 0)
                                            {
                                                PDMessage vconnONCmdPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(VconnOnIndex);   // get PD message

                                                if (vconnONCmdPDMsg != null)
                                                {
                                                    // The PS_RDY is sent by the tester, so a wrong
                                                    // message here records Error rather than a device
                                                    // Fail.
                                                    if (vconnONCmdPDMsg.msgType == MsgType.PSRDY)
                                                    {
                                                        vconnSwapTestResult.UpdateTestResult(TestResult.Pass);
                                                        vconnSwapTestResult.UpdateTestDesc(string.Format("Tester sent {0} message upon {1} message at protocol index {2}", MsgType.PSRDY.DeclaredName(), MsgType.Accept.DeclaredName(), vconnONCmdPDMsg.ActualGlobalIndex));
                                                    }
                                                    else
                                                    {
                                                        proceed = false;
                                                        vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                                                        vconnSwapTestResult.UpdateTestDesc(string.Format("Tester sent {0} message upon {1} message at protocol index {2}", vconnONCmdPDMsg.msgType.DeclaredName(), MsgType.Accept.DeclaredName(), vconnONCmdPDMsg.ActualGlobalIndex));
                                                    }
                                                }
                                                else
                                                {
                                                    proceed = false;
                                                    vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                                                    vconnSwapTestResult.UpdateTestDesc(string.Format("Tester failed to respond {0} message for {1} message", MsgType.PSRDY.DeclaredName(), MsgType.Accept.DeclaredName()));
                                                }
                                            }
                                            else
                                            {
                                                proceed = false;
                                                vconnSwapTestResult.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                                vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        proceed = false;
                                        vconnSwapTestResult.UpdateTestDesc(string.Format("DUT sent {0} message for {1} message at protocol index {2}", portUUTResponsePDMsg.msgType.DeclaredName(), MsgType.VCONN_Swap.DeclaredName(), portUUTResponsePDMsg.ActualGlobalIndex));
                                        vconnSwapTestResult.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // A VCONN_Swap was found but no UUT reply was matched after
                                    // it.
                                    vconnSwapTestResult.UpdateTestDesc(string.Format("UUT failed to respond {0} command", vconnSwapCmdPDMsg.msgType.DeclaredName()));
                                    vconnSwapTestResult.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                vconnSwapTestResult.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            vconnSwapTestResult.UpdateTestDesc("Check the AMS index and check ID");
                            vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        vconnSwapTestResult.UpdateTestDesc("Check the AMS index and check ID");
                        vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                    }
                }
            }
            else
            {
                // A null AMS means the tester's VCONN_Swap sequence was never located, which is
                // reported as Error.
                vconnSwapTestResult.UpdateTestResult(TestResult.Error);
                vconnSwapTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0}", MsgType.VCONN_Swap.DeclaredName()));
            }
        }

        /// <summary>
        /// Returns true when vconnValue exceeds vRaReconnect_V. In that case it records Fail with
        /// "VCONN is present"; otherwise it records Pass.
        /// </summary>
        public bool ValidatePDMsgVCONNSourceDischarge(PDMessage pdMsg, PDTestResult valTestResult)
        {
            bool isCommandPassed = false;
            try
            {
                int enabledLine = 0;
                double vconnValue = 0.0;

                enabledLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                if (vconnValue > PDSpecLimits.vRaReconnect_V)
                {
                    isCommandPassed = true;
                }

                if (isCommandPassed)
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc("VCONN is present");
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc("VCONN is not present");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isCommandPassed;
        }

        /// <summary>
        /// Nothing is returned; the outcome is only written to valTestResult. The first attempt
        /// times the gap between the two messages in milliseconds against minVltgLimit and
        /// maxVltgLimit. When that gap is out of range, the method falls back to locating a falling
        /// edge through 0.250 on a VCONN channel and times that edge from startPdMsg's stop time.
        /// If the fallback finds no tick above 0, no result is written.
        /// </summary>
        public void ValidateVconnRecovery(PDMessage startPdMsg, PDMessage spPdMsg, double measurementDuration, double minVltgLimit, double maxVltgLimit, PDTestResult valTestResult)
        {
            double stTime = 0, spTime = 0;
            try
            {
                stTime = startPdMsg.dStopTime;
                spTime = spPdMsg.dStartTime;
                // The gap runs from the end of startPdMsg to the start of spPdMsg. For example,
                // 1.0000 s and 1.0080 s give 0.008 s, which is 8 ms.
                double timeInterval = spTime-stTime;
                double timeinMs = timeInterval * 1000;
                if (timeinMs >= minVltgLimit && timeinMs <= maxVltgLimit)
                {
                    valTestResult.UpdateTestDesc("UUT response time:(" + timeinMs.ToString("#0.######") + " mS),spec limit time interval is:[<= 15.0 mS]");
                    valTestResult.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    LSADC_Channel pdVconnChannel = LSADC_Channel.PD_VCONN_CC2;
                    int enabledLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    if (enabledLine == 2)
                        pdVconnChannel = LSADC_Channel.PD_VCONN_CC1;
                    // The search starts 1.5 ms before startPdMsg ends, so an edge slightly before
                    // the message end can still be found.
                    long clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)pdVconnChannel, startPdMsg.dStopTime - 0.0015, measurementDuration, 0.250, false);
                    if (clockTick > 0)
                    {
                        double vconnValueTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);
                        double stPointTime = startPdMsg.dStopTime;
                        // Measured from startPdMsg's stop time, not from the earlier search start.
                        // An edge found inside the first 1.5 ms therefore gives a negative time
                        // and fails any positive minimum.
                        double vconnTime = vconnValueTime - stPointTime;
                        double timeValue = vconnTime * 1000;
                        if (timeValue >= minVltgLimit && timeValue <= maxVltgLimit)
                        {
                            valTestResult.UpdateTestDesc(string.Format("UUT response time:({0} mS),spec limit time interval is:[<= {1} mS]", timeValue.ToString("#0.######"), maxVltgLimit));
                            valTestResult.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            valTestResult.UpdateTestDesc(string.Format("UUT response time:({0} mS),spec limit time interval is:[<= {1} mS]", timeValue.ToString("#0.######"), maxVltgLimit));
                            valTestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Works like ValidateVCONNVoltage but returns the voltage at the crossing instead of a
        /// flag. It returns 0.0 when no crossing is found or an exception occurs. Only the
        /// description is written; no result is recorded.
        /// </summary>
        public double GetVconnChannelValue(double stTime, PDTestResult valTestResult, double measurementDuration, double thresholdValue, bool isRisingEdge, ref double startTime)
        {
            double vconnValue = 0.0;
            try
            {
                int enabledLine = 0;
                long clockTick = 0;

                enabledLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                if (enabledLine == 1)
                    clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC1, stTime, measurementDuration, thresholdValue, isRisingEdge);
                else if (enabledLine == 2)
                    clockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PD_VCONN_CC2, stTime, measurementDuration, thresholdValue, isRisingEdge);
                else
                {
                    // An unexpected CC line value is only logged.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodInfo.GetCurrentMethod().Name + enabledLine.ToString(), DebLogIdentifier.Tester);
                }

                if (clockTick > -1)
                {
                    // startTime is set before the voltage read so that the caller can use it as the
                    // start of the re-apply interval.
                    startTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);
                    if (enabledLine == 1)
                    {
                        vconnValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PD_VCONN_CC1, clockTick, true);
                    }
                    else if (enabledLine == 2)
                    {
                        vconnValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PD_VCONN_CC2, clockTick, true);
                    }

                    if (enabledLine == 1)
                    {
                        valTestResult.UpdateTestDesc(string.Format("VCONN voltage at {0} is {1}v ",
                                                                        LSADC_Channel.PD_VCONN_CC1.DeclaredName(), vconnValue));
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("VCONN voltage at {0} is {1}v ",
                                                                 LSADC_Channel.PD_VCONN_CC2.DeclaredName(), vconnValue));
                    }
                }
                else
                {
                    valTestResult.UpdateTestDesc("Check the VCONN value in the capture manually");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vconnValue;
        }

        /// <summary>
        /// Measures from the stop of the GoodCRC that acknowledged Accept to the start of
        /// DataResetComplete, and fails when that exceeds tLimit. The times are in seconds, so
        /// tLimit must be too. For example, a stop at 1.000 s, a start at 1.250 s and a tLimit of
        /// 0.5 give 0.25 s, which passes. It returns true only on a pass.
        /// </summary>
        public bool ValDataResetCompleteRespTime(PDMessage acceptMsgGoodCRC, PDMessage dataRstCmpltMsg, PDTestResult dataRstCmpltRespTimeCheckTestResult, double tLimit)
        {
            bool isTimePassed = false;
            try
            {
                double startTime = acceptMsgGoodCRC.dStopTime;
                double respTime = dataRstCmpltMsg.dStartTime;
                double timeTaken = respTime - startTime;
                // Strictly greater fails, so a time exactly equal to tLimit passes.
                if (timeTaken > tLimit)
                {
                    dataRstCmpltRespTimeCheckTestResult.UpdateTestResult(TestResult.Fail);
                    dataRstCmpltRespTimeCheckTestResult.UpdateTestDesc(string.Format("{0} message received after {1}s from {2} {3} received at protocol index {4}", dataRstCmpltMsg.msgType.DeclaredName(), Math.Round(timeTaken, 6), MsgType.Accept.DeclaredName(), MsgType.GoodCRC.DeclaredName(), dataRstCmpltMsg.ActualGlobalIndex));
                }
                else
                {
                    dataRstCmpltRespTimeCheckTestResult.UpdateTestResult(TestResult.Pass);
                    dataRstCmpltRespTimeCheckTestResult.UpdateTestDesc(string.Format("{0} message received in {1} s at protocol index {2}",dataRstCmpltMsg.msgType.DeclaredName(), Math.Round(timeTaken, 6), dataRstCmpltMsg.ActualGlobalIndex));
                    isTimePassed = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isTimePassed;
        }
        /// <summary>
        /// Selects the AMS23 sequence between iStAMS and spAMSIndex on the given SOP. Its first
        /// element must be a Discover_Identity VDM whose IsTesterMsg is false. If it is, the test
        /// passes and the GoodCRC that follows is found; when that GoodCRC exists,
        /// Validate_tCtsDataResetDiscovEntry then times the next element and can replace the
        /// result. A missing AMS or a negative index records Fail.
        /// </summary>
        public void ValidateVDMMessage(CurrentIterationDetails objCurentIterationDetail, int iStAMS, int spAMSIndex, PDTestResult vdmTestResult, SOP_TYPE SOP = SOP_TYPE.SOP)
        {
            try
            {
                int AMSMsgSetIndex = -1;
                bool isGoodCRCFound = false;
                GetDesiredAMS_Param getDesiredAMSArg = new GetDesiredAMS_Param(iStAMS, spAMSIndex, AMSName.AMS23, SOP, isDP_DRD_AMS: false, forcedNextAMSDeciderDetails: false);

                AtomicMessageSequence UsbPdAms = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSArg, false);
                if (UsbPdAms != null)
                {
                    int uutMessageIndex = UsbPdAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (uutMessageIndex >= 0)
                    {
                        PDMessage discoverIDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(uutMessageIndex);
                        // All four conditions must hold. A VDM with any other command, or one
                        // flagged as a tester message, fails.
                        if (discoverIDMsg != null && discoverIDMsg.msgType == MsgType.VDM && !discoverIDMsg.IsTesterMsg && discoverIDMsg.vdmCmd == VDM_CMD.Discover_Identity)
                        {
                            vdmTestResult.UpdateTestResult(TestResult.Pass);
                            vdmTestResult.UpdateTestDesc(string.Format("{0} initiated {1} command at protocol index {2}", OriginType.Tester.DeclaredName(), discoverIDMsg.msgType.DeclaredName(), discoverIDMsg.ActualGlobalIndex));
                            PDMessage discoverIDAckMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList, MsgType.VDM, discoverIDMsg.ActualGlobalIndex, false, out AMSMsgSetIndex, out isGoodCRCFound);
                            // When no GoodCRC is found, the Pass recorded above stands without a
                            // timing check.
                            if (discoverIDAckMsg != null)
                                Validate_tCtsDataResetDiscovEntry(vdmTestResult, discoverIDAckMsg, UsbPdAms, isGoodCRCFound, SOP);
                        }
                        else
                        {
                            vdmTestResult.UpdateTestResult(TestResult.Fail);
                            vdmTestResult.UpdateTestDesc(string.Format("{0} initiated {1} command at protocol index {2}", OriginType.Tester.DeclaredName(), discoverIDMsg.msgType.DeclaredName(), discoverIDMsg.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        vdmTestResult.UpdateTestResult(TestResult.Fail);
                        vdmTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.Tester.DeclaredName(), MsgType.VDM.DeclaredName()));
                    }
                }
                else
                {
                    vdmTestResult.UpdateTestResult(TestResult.Fail);
                    vdmTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.Tester.DeclaredName(), MsgType.VDM.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// This checks the device's reply to the tester's Enter_USB against the VIF. When
        /// uUTInitiatedCommonValidated (the expected-response flag) is false, the reply must agree with the Support_for_USB4_Devices and
        /// Supports_USB4 fields. When it is true, Wait and Accept pass, Not_Supported is a Warning,
        /// and anything else fails.
        /// </summary>
        public bool ValidateEnterUSB_ValidCase(List<PDMessage> pdMsgCollec, AtomicMessageSequence pdAMS, PDTestResult valTestResult, int checkID, SOP_TYPE sopType, bool uUTInitiatedCommonValidated)
        {
            bool isCommandPassed = false;
            try
            {
                // The first AMS element is expected to be the tester's Enter_USB. A negative index
                // means it was not matched in the capture.
                int pktIndex = pdAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;   // get index 
                if (pktIndex >= 0)
                {
                    PDMessage tstrInitPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndex);   // get PD message
                    if (tstrInitPdMsg != null)
                    {
                        //if Enter_USB command
                        if (tstrInitPdMsg.msgType == MsgType.Enter_USB && tstrInitPdMsg.IsTesterMsg)
                        {
                            int AMSMsgSetIndex = -1;
                            // The reply is searched from the packet right after the tester's
                            // Enter_USB, on the SOP the caller passes.
                            ValidateMsgSeq objMsgArg = new ValidateMsgSeq(MsgType.Enter_USB, true, 0, sopType, tstrInitPdMsg.ActualGlobalIndex + 1);
                            PDMessage portUUTResponsePDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(pdMsgCollec, objMsgArg.iPktIndex, objMsgArg, out AMSMsgSetIndex, true);
                            if (portUUTResponsePDMsg != null)
                            {
                                if (!uUTInitiatedCommonValidated)
                                {
                                    // Reject passes only when the VIF explicitly says
                                    // DeviceNotSupported. A DeviceNotPresent field therefore fails
                                    // on Reject.
                                    if (portUUTResponsePDMsg.msgType == MsgType.Reject)
                                    {
                                        //check if enter usb not supported
                                        if (Enter_USB_Supported != Status.DeviceNotSupported)
                                        {
                                            valTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            valTestResult.UpdateTestResult(TestResult.Pass);
                                            isCommandPassed = true;
                                        }
                                        // The result is set before the description so that the
                                        // [..] prefix shows the outcome just recorded.
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message. {3} VIF field is {4}", 
                                                                                    valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(),USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(),Enter_USB_Supported.DeclaredName() ));
                                    }
                                    else if (portUUTResponsePDMsg.msgType == MsgType.Not_Supported)
                                    {
                                        // Not_Supported is correct only when the port declares
                                        // USB4 device support but not USB4 itself.
                                        if (Enter_USB_Supported == Status.DeviceFullySupported && USB4_Supported == Status.DeviceNotSupported)
                                        {
                                            valTestResult.UpdateTestResult(TestResult.Pass);
                                            isCommandPassed = true;
                                        }
                                        else
                                        {
                                            valTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message. VIF field {3} is {4} and {5} is {6}",
                                                                                    valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(),USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(),
                                                                                    Enter_USB_Supported.DeclaredName(), USB_PD_Module_C2_Enums.Supports_USB4.DeclaredName(), USB4_Supported.DeclaredName()));
                                    }
                                    else if (portUUTResponsePDMsg.msgType == MsgType.Accept)
                                    {
                                        // Accept is correct only when both fields are fully
                                        // supported. For example, Support_for_USB4_Devices fully
                                        // supported with Supports_USB4 not supported makes Accept
                                        // fail.
                                        if (Enter_USB_Supported == Status.DeviceFullySupported && USB4_Supported == Status.DeviceFullySupported)
                                        {
                                            valTestResult.UpdateTestResult(TestResult.Pass);
                                            isCommandPassed = true;
                                        }
                                        else
                                        {
                                            valTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message. VIF field {3} is {4} and {5} is {6}",
                                                                                    valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(),
                                                                                    Enter_USB_Supported.DeclaredName(), USB_PD_Module_C2_Enums.Supports_USB4.DeclaredName(), USB4_Supported.DeclaredName()));
                                    }
                                    else
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]:  UUT respond {1} to {2} PD Message.",
                                                                                    valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                                    }
                                }
                                else
                                {
                                    // With the flag set, the reply type alone decides the outcome
                                    // and the VIF is not consulted.
                                    if (portUUTResponsePDMsg.msgType == MsgType.Wait)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Pass);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message.",
                                                                                  valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                                        isCommandPassed = true;
                                    }
                                    else if (portUUTResponsePDMsg.msgType == MsgType.Not_Supported)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Warning);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message.",
                                                                                  valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                                    }
                                    else if (portUUTResponsePDMsg.msgType == MsgType.Accept)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Pass);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message.",
                                                                                  valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                                        isCommandPassed = true;
                                    }
                                    else
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message.",
                                                                                  valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                                    }
                                }
                            }
                            else if(portUUTResponsePDMsg == null && !uUTInitiatedCommonValidated)
                            {
                                // No reply while the flag is false. A missing VIF field fails with
                                // a note that it is missing. Otherwise silence passes only when
                                // the field says DeviceNotSupported.
                                if (Enter_USB_Supported == Status.DeviceNotPresent)
                                {
                                    valTestResult.UpdateTestResult(TestResult.Fail);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT not respond for {1} PD Message. {2} VIF field is missing",
                                                                                  valTestResult.TestResult.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName()));
                                }
                                else
                                {
                                    //check if enter usb not supported
                                    if (Enter_USB_Supported != Status.DeviceNotSupported)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Pass);
                                        isCommandPassed = true;
                                    }
                                    valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT not respond for {1} PD Message. {2} VIF field is {3}",
                                                                                    valTestResult.TestResult.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(), Enter_USB_Supported.DeclaredName()));
                                }
                            }
                            else
                            {
                                // No reply while the flag is true always fails.
                                valTestResult.UpdateTestResult(TestResult.Fail);
                                valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT not respond for {1} PD Message.",
                                                                                  valTestResult.TestResult.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                            }
                        }
                        else
                        {
                            // The packet at the AMS index was not a tester Enter_USB, so the
                            // exchange itself is in question and Error is recorded rather than
                            // Fail.
                            valTestResult.UpdateTestResult(TestResult.Error);
                            valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the Tester initiated PD Message and confirm the failure", valTestResult.TestResult.DeclaredName()));
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Error);
                        valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the AMS index and check ID {1}", valTestResult.TestResult.DeclaredName(), checkID));
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Error);
                    valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the AMS index and check ID {1}", valTestResult.TestResult.DeclaredName(), checkID));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isCommandPassed;
        }

        /// <summary>
        /// Judges a cable UUT's reply to an Enter_USB that the test treats as invalid. With a
        /// reply: DeviceNotSupported fails; DeviceFullySupported passes only on Not_Supported; any
        /// other field value writes a description but leaves the result as it was. Without a reply:
        /// the test passes only for DeviceNotSupported. It returns true only on those passing
        /// paths.
        /// </summary>
        public bool Validate_CableUUT_EnterUSB_InvalidCase(List<PDMessage> pdMsgCollec, AtomicMessageSequence pdAMS, PDTestResult valTestResult, int checkID, SOP_TYPE sopType)
        {
            bool isCommandPassed = false;
            try
            {
                int pktIndex = pdAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;   // get index 
                if (pktIndex >= 0)
                {
                    PDMessage tstrInitPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndex);   // get PD message
                    if (tstrInitPdMsg != null)
                    {
                        //if Enter_USB command
                        if (tstrInitPdMsg.msgType == MsgType.Enter_USB && tstrInitPdMsg.IsTesterMsg)
                        {
                            int AMSMsgSetIndex = -1;
                            ValidateMsgSeq objMsgArg = new ValidateMsgSeq(MsgType.Enter_USB, true, 0, sopType, tstrInitPdMsg.ActualGlobalIndex + 1);
                            PDMessage portUUTResponsePDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(pdMsgCollec, objMsgArg.iPktIndex, objMsgArg, out AMSMsgSetIndex, true);
                            if (portUUTResponsePDMsg != null)
                            {
                                // A port declaring no Enter_USB support is expected to stay
                                // silent, so any reply at all fails.
                                if (Enter_USB_Supported == Status.DeviceNotSupported)
                                {
                                    valTestResult.UpdateTestResult(TestResult.Fail);
                                }
                                else if (Enter_USB_Supported == Status.DeviceFullySupported)
                                {
                                    //check if enter usb  supported
                                    if (portUUTResponsePDMsg.msgType == MsgType.Not_Supported)
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Pass);
                                        isCommandPassed = true;
                                    }
                                    else
                                    {
                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                // Written for every reply, including the case where no branch
                                // above updated the result, so the [..] prefix then shows the
                                // earlier result.
                                valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message. {3} VIF field is {4}",
                                                                                valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(), Enter_USB_Supported.DeclaredName()));
                            }
                            else
                            {
                                // Silence is only correct when the VIF says Enter_USB is not
                                // supported.
                                if (Enter_USB_Supported == Status.DeviceNotSupported)
                                {
                                    valTestResult.UpdateTestResult(TestResult.Pass);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT ignored to respond {1} PD Message. {2} VIF feild is{3}", 
                                                                                    valTestResult.TestResult.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(), Enter_USB_Supported.DeclaredName()));
                                    isCommandPassed = true;
                                }
                                else
                                {
                                    valTestResult.UpdateTestResult(TestResult.Fail);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT ignored to respond {1} PD Message. {2} VIF feild is{3}", 
                                                                                    valTestResult.TestResult.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Support_for_USB4_Devices.DeclaredName(), Enter_USB_Supported.DeclaredName()));
                                }
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Error);
                            valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the Tester initiated PD Message and confirm the failure", valTestResult.TestResult.DeclaredName()));
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Error);
                        valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the AMS index and check ID {1}", valTestResult.TestResult.DeclaredName(), checkID));
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Error);
                    valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the AMS index and check ID {1}", valTestResult.TestResult.DeclaredName(), checkID));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isCommandPassed;
        }

        /// <summary>
        /// Returns offsetPercentage percent of actualValue, not actualValue plus that percentage;
        /// callers add it themselves. For example, 2.0 and 25 give 0.5.
        /// </summary>
        public double GetOffsetValue(double actualValue, int offsetPercentage)
        {
            double threshholdValue = 0;
            try
            {
                // Dividing by 100d forces floating-point division. With an integer 100, 25 / 100
                // would be 0 and every offset would come out 0.
                threshholdValue = actualValue * (offsetPercentage / 100d);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return threshholdValue;
        }

        /// <summary>
        /// Judges a port UUT's reply to an invalid Enter_USB without consulting the VIF. Only a
        /// Not_Supported reply passes; any other reply, or no reply, fails. The outcome is written
        /// to valTestResult only, since nothing is returned. AMS lookup problems and a non-tester
        /// first message record Error.
        /// </summary>
        public void Validate_PortUUT_EnterUSB_InvalidCase(List<PDMessage> pdMsgCollec, AtomicMessageSequence pdAMS, PDTestResult valTestResult, int checkID, SOP_TYPE sopType)
        {
            try
            {
                int pktIndex = pdAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;   // get index 
                if (pktIndex >= 0)
                {
                    PDMessage tstrInitPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndex);   // get PD message
                    if (tstrInitPdMsg != null)
                    {
                        //if Enter_USB command
                        if (tstrInitPdMsg.msgType == MsgType.Enter_USB && tstrInitPdMsg.IsTesterMsg)
                        {
                            int AMSMsgSetIndex = -1;
                            ValidateMsgSeq objMsgArg = new ValidateMsgSeq(MsgType.Enter_USB, true, 0, sopType, tstrInitPdMsg.ActualGlobalIndex + 1);
                            PDMessage portUUTResponsePDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(pdMsgCollec, objMsgArg.iPktIndex, objMsgArg, out AMSMsgSetIndex, true);
                            if (portUUTResponsePDMsg != null)
                            {
                                // Not_Supported is the only reply type accepted here; Reject and
                                // Accept both fail.
                                if (portUUTResponsePDMsg.msgType == MsgType.Not_Supported)
                                {
                                    valTestResult.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    valTestResult.UpdateTestResult(TestResult.Fail);
                                }
                                valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT respond {1} to {2} PD Message.",
                                                                                valTestResult.TestResult.DeclaredName(), portUUTResponsePDMsg.msgType.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(TestResult.Fail);
                                valTestResult.UpdateTestDesc(string.Format("[{0}]: UUT ignored to respond {1} PD Message",
                                    valTestResult.TestResult.DeclaredName(), tstrInitPdMsg.msgType.DeclaredName()));
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Error);
                            valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the Tester initiated PD Message and confirm the failure", valTestResult.TestResult.DeclaredName()));
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Error);
                        valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the AMS index and check ID {1}", valTestResult.TestResult.DeclaredName(), checkID));
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Error);
                    valTestResult.UpdateTestDesc(string.Format("[{0}]:Check the AMS index and check ID {1}", valTestResult.TestResult.DeclaredName(), checkID));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Times the UUT's next VDM after the tester's GoodCRC of the Discover Identity exchange,
        /// against a fixed 2-second limit. The message is taken from the second AMS element. When
        /// isGoodCRCFound is false nothing is written, so the caller's earlier result stands. A
        /// negative index for the second element records Fail.
        /// </summary>
        public void Validate_tCtsDataResetDiscovEntry(PDTestResult vdmTestResult, PDMessage discoverIDMsgGoodCRC, AtomicMessageSequence discoverIDAMS, bool isGoodCRCFound, SOP_TYPE SOP)
        {
            try
            {
                if (isGoodCRCFound)
                {
                    int UsbPdMessageIndex = discoverIDAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage uutMsgId = null;

                    if (UsbPdMessageIndex >= 0)
                    {
                        uutMsgId = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(UsbPdMessageIndex);
                        // Fixed at 2 in the same seconds unit as the message times, not read from
                        // PDSpecLimits like the other limits.
                        double tCtsDataResetDiscovEntryLimit = 2;
                        double dataInitiatorStopTime = uutMsgId.dStartTime;
                        double responderStartTime = discoverIDMsgGoodCRC.dStopTime;
                        // Runs from the GoodCRC's stop to the UUT message's start. For example,
                        // 3.0 s and 4.5 s give 1.5 s, which is within 2 s and passes.
                        double timeTaken = dataInitiatorStopTime - responderStartTime;
                        // Strictly greater fails, so exactly 2 seconds still passes.
                        if (timeTaken > tCtsDataResetDiscovEntryLimit)
                        {
                            vdmTestResult.UpdateTestDesc(string.Format("{0} {1} {2} didn't seen within {3}sec", OriginType.Tester.DeclaredName(), uutMsgId.vdmCmd.DeclaredName(), SOP.DeclaredName(), tCtsDataResetDiscovEntryLimit));
                            vdmTestResult.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            vdmTestResult.UpdateTestDesc(string.Format("{0} {1} {2} seen within {3}sec", OriginType.Tester.DeclaredName(), uutMsgId.vdmCmd.DeclaredName(),SOP.DeclaredName(),tCtsDataResetDiscovEntryLimit));
                            vdmTestResult.UpdateTestResult(TestResult.Pass);
                        }
                    }
                    else
                    {
                        vdmTestResult.UpdateTestResult(TestResult.Fail);
                        vdmTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} ACK command", OriginType.Tester.DeclaredName(), MsgType.VDM.DeclaredName()));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
