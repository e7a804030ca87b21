/*
 * Drives the host-side two-port test steps for ports A and B: attaching each port through a
 * simulated contract, requesting the first source PDO, applying and removing electronic loads, and
 * reading VBUS and VCONN voltage and current into result grid rows. Each port-specific step first
 * calls SetPort_Communication, with true for port A and false for port B, before its helper calls.
 * ExecuteAndValidateHostSidePortA and ExecuteAndValidateHostSidePortB chain a request, a message
 * check, a zero-current load, the PDO-current load and a read. The port A read lets the operator
 * enter DMM voltages through ManualDMMRead. The isDMMWrite field carries that choice to the grid
 * update and to WriteDMMData, so those must run after ManualDMMRead.
 */
using System;
using System.Collections.Generic;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Method to print Vbus and Vconn value after OK and Cancel
        /// </summary>
        /// <param name="tbtMeasObj"></param>
        /// <param name="measuredSrc"></param>
        /// <param name="vconnVoltage"></param>
        /// <param name="rowIndex"></param>
        /// <param name="dVBUSvolt"></param>
        /// <param name="dVBUSCrnt"></param>
        /// <param name="dVCONNvolt"></param>
        /// <param name="dVCONNcrnt"></param>
        /// <param name="pdoIndex"></param>
        /// <param name="vbusEload"></param>
        /// <param name="vconnEload"></param>
        private void ManualDMMRead(USB_PDModule.TBT.TbtMeasurementsUpdate tbtMeasObj, ref String measuredSrc, double vconnVoltage, int rowIndex, double dVBUSvolt, double dVBUSCrnt, double dVCONNvolt, double dVCONNcrnt, int pdoIndex, double vbusEload, double vconnEload, bool isPortB, bool isCCLineFlip, ref double measVBUSVoltInDMM, ref double measVCONNVoltInDMM)
        {
            // Offers the operator a dialog to type DMM readings for the current PDO. On OK it
            // pushes them into the grid through the helper and returns them in the two ref
            // outputs. isDMMWrite is the real result: it ends true only when the reply is OK and
            // every following step finished, and false on every other path, including a thrown
            // exception. measuredSrc and the two ref values keep whatever the caller passed unless
            // OK is chosen.
            try
            {
                // With manual DMM measurement turned off, no dialog is shown and isDMMWrite is
                // cleared, so the caller keeps the ADC readings.
                if (ModuleHelper.IsDMMManualMeasurement)
                {
                    // Validation builds offer the dialog only for a measurement that already has a
                    // Pass or Fail verdict on VBUS or VCONN voltage. Other application types offer
                    // it for any non-null measurement object.
                    if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.Validation)
                    {
                        // A null measurement object, or one whose VBUS and VCONN voltage verdicts
                        // are neither Pass nor Fail, skips the dialog.
                        if (tbtMeasObj != null && ((tbtMeasObj.resultVBUSvolt == AppFrameWork.TestResult.Pass || tbtMeasObj.resultVBUSvolt == AppFrameWork.TestResult.Fail || tbtMeasObj.resultVCONNvolt == AppFrameWork.TestResult.Pass) || tbtMeasObj.resultVCONNvolt == AppFrameWork.TestResult.Fail))
                        {

                            // The PDO list is picked by port, so pdoIndex refers to that port's
                            // own source PDOs. An out-of-range pdoIndex throws, and the catch then
                            // clears isDMMWrite.
                            List<TestCaseHelper.PsTestSelection> sourcePDOs = null;
                            if (isPortB)
                            {
                                sourcePDOs = ModuleHelper.SourcePDOs_PortB;
                            }
                            else
                            {
                                sourcePDOs = ModuleHelper.SourcePDOs_PortA;
                            }
                            // PsIndex is zero-based, so adding one gives the PDO number; for
                            // example PsIndex 0 becomes PDO 1. The two eload values are the same
                            // load figures the caller used for its hardware-drop correction. slNo
                            // is read here but only advanced by the caller.
                            USB_PDModule.TBT.TBTCurrentPDO tbtPDOMeasureMeasur = m_multiPortHelper.GetCurrentPDOData(sourcePDOs[pdoIndex].PsIndex + 1, isPortB, sourcePDOs[pdoIndex].Voltage,
                                vbusEload, vconnVoltage, vconnEload);
                            //Helper function to send PDO data in Current Measurement State
                            AppFrameWork.WebAppModels.Thunderbolt.ThunderboltPowerData MsgDataObj = m_multiPortHelper.SendPDODetailsToUI(slNo, isPortB, tbtPDOMeasureMeasur, dVBUSvolt, dVCONNvolt, dVBUSCrnt, dVCONNcrnt);
                            //Message window to ask input for DMM if reading is required from DMM then OK will be clicked manually
                            AppFrameWork.WebUIMessageReply webUIMessageReply = AppFrameWork.FWAppObj.FWHost.ShowMessage(
                                                                                       "Do you want to read measument from DMM? " +
                                                                                       "Yes: Click okay to proceed " + "No: Click cancel",
                                                                                       "tbt_dmm_test_setup.png",
                                                                                       "Thunderbolt DMM",
                                                                                         System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                                         System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                                                       System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                                                       false, AppFrameWork.ResponseButton.No, 400, 0, "", false, null,
                                                                                       true, MsgDataObj, null, null);

                            // A null reply is treated like Cancel: nothing is written and
                            // isDMMWrite is cleared. MsgDataObj, built from the ADC readings
                            // passed in, is handed to the dialog as its data.
                            if (webUIMessageReply != null)
                            {
                                // Only the Okay button counts as accepting DMM entry. Any other
                                // button leaves the ADC readings in force.
                                if (webUIMessageReply.ResponseButton == AppFrameWork.ResponseButton.Okay)
                                {
                                    // measuredSrc is a ref to the caller's field, so the change to
                                    // DMM outlives this call. It is also passed to both grid
                                    // updates below.
                                    measuredSrc = "DMM";
                                    double dmmMeasVBUSVolt = 0, dmmMeasVCONNVolt = 0;
                                    // isDMMWrite is raised before parsing. If a value then fails
                                    // to parse, the catch lowers it again, so a half-read entry is
                                    // not reported as a DMM write.
                                    isDMMWrite = true;
                                    //DMM write
                                    if (isPortB)
                                    {
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVBUSLabelName]))
                                        {
                                            dmmMeasVBUSVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVBUSLabelName]);
                                        }
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVCONNLabelName]))
                                        {
                                            dmmMeasVCONNVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVCONNLabelName]);
                                        }
                                        // VBUS goes through UpdateDMM_To_Tbt_1 and VCONN through
                                        // UpdateDMM_To_Tbt_2. Both carry the port's index field,
                                        // so port B rows use iPortBInd.
                                        m_multiPortHelper.UpdateDMM_To_Tbt_1(dmmMeasVBUSVolt, rowIndex, iPortBInd, isCCLineFlip, measuredSrc);
                                        m_multiPortHelper.UpdateDMM_To_Tbt_2(dmmMeasVCONNVolt, rowIndex, iPortBInd, isCCLineFlip, measuredSrc);
                                    }
                                    else
                                    {
                                        // Port A mirrors the port B branch, using the port A label
                                        // names and iPortAInd.
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVBUSLabelName]))
                                        {
                                            dmmMeasVBUSVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVBUSLabelName]);
                                        }
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVCONNLabelName]))
                                        {
                                            dmmMeasVCONNVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVCONNLabelName]);
                                        }
                                        m_multiPortHelper.UpdateDMM_To_Tbt_1(dmmMeasVBUSVolt, rowIndex, iPortAInd, isCCLineFlip, measuredSrc);
                                        m_multiPortHelper.UpdateDMM_To_Tbt_2(dmmMeasVCONNVolt, rowIndex, iPortAInd, isCCLineFlip, measuredSrc);
                                    }

                                    // The ref outputs are written only after both grid updates
                                    // return. The caller therefore gets either the parsed values
                                    // or its own earlier values, never a mix from a failed update.
                                    measVBUSVoltInDMM = dmmMeasVBUSVolt;
                                    measVCONNVoltInDMM = dmmMeasVCONNVolt;
                                }
                                else
                                {
                                    // Cancel or any other non-Okay button.
                                    isDMMWrite = false;
                                }
                            }
                            else
                            {
                                isDMMWrite = false;
                            }
                        }
                        else
                        {
                            isDMMWrite = false;
                        }
                    }
                    else
                    {
                        // Outside Validation the dialog is offered for any non-null measurement
                        // object, whatever its verdicts. Everything below repeats the Validation
                        // branch step for step.
                        if (tbtMeasObj != null)
                        {

                            List<TestCaseHelper.PsTestSelection> sourcePDOs = null;
                            if (isPortB)
                            {
                                sourcePDOs = ModuleHelper.SourcePDOs_PortB;
                            }
                            else
                            {
                                sourcePDOs = ModuleHelper.SourcePDOs_PortA;
                            }
                            USB_PDModule.TBT.TBTCurrentPDO tbtPDOMeasureMeasur = m_multiPortHelper.GetCurrentPDOData(sourcePDOs[pdoIndex].PsIndex + 1, isPortB, sourcePDOs[pdoIndex].Voltage,
                                vbusEload, vconnVoltage, vconnEload);
                            //Helper function to send PDO data in Current Measurement State
                            AppFrameWork.WebAppModels.Thunderbolt.ThunderboltPowerData MsgDataObj = m_multiPortHelper.SendPDODetailsToUI(slNo, isPortB, tbtPDOMeasureMeasur, dVBUSvolt, dVCONNvolt, dVBUSCrnt, dVCONNcrnt);

                            //Message window to ask input for DMM if reading is required from DMM then OK will be clicked manually
                            AppFrameWork.WebUIMessageReply webUIMessageReply = AppFrameWork.FWAppObj.FWHost.ShowMessage(
                                                                                       "Do you want to read measument from DMM? " +
                                                                                       "Yes: Click okay to proceed " + "No: Click cancel",
                                                                                       "tbt_dmm_test_setup.png",
                                                                                       "Thunderbolt DMM",
                                                                                         System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                                         System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                                                       System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                                                       false, AppFrameWork.ResponseButton.No, 400, 0, "", false, null,
                                                                                       true, MsgDataObj, null, null);

                            if (webUIMessageReply != null)
                            {
                                // As above, only Okay switches the source to DMM.
                                if (webUIMessageReply.ResponseButton == AppFrameWork.ResponseButton.Okay)
                                {
                                    measuredSrc = "DMM";
                                    double dmmMeasVBUSVolt = 0, dmmMeasVCONNVolt = 0;
                                    isDMMWrite = true;
                                    //DMM write
                                    if (isPortB)
                                    {
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVBUSLabelName]))
                                        {
                                            dmmMeasVBUSVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVBUSLabelName]);
                                        }
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVCONNLabelName]))
                                        {
                                            dmmMeasVCONNVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortBVCONNLabelName]);
                                        }
                                        m_multiPortHelper.UpdateDMM_To_Tbt_1(dmmMeasVBUSVolt, rowIndex, iPortBInd, isCCLineFlip, measuredSrc);
                                        m_multiPortHelper.UpdateDMM_To_Tbt_2(dmmMeasVCONNVolt, rowIndex, iPortBInd, isCCLineFlip, measuredSrc);
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVBUSLabelName]))
                                        {
                                            dmmMeasVBUSVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVBUSLabelName]);
                                        }
                                        if (!string.IsNullOrEmpty(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVCONNLabelName]))
                                        {
                                            dmmMeasVCONNVolt = Convert.ToDouble(webUIMessageReply.requiredInputsObj.VoltageValues[m_multiPortHelper.PortAVCONNLabelName]);
                                        }
                                        m_multiPortHelper.UpdateDMM_To_Tbt_1(dmmMeasVBUSVolt, rowIndex, iPortAInd, isCCLineFlip, measuredSrc);
                                        m_multiPortHelper.UpdateDMM_To_Tbt_2(dmmMeasVCONNVolt, rowIndex, iPortAInd, isCCLineFlip, measuredSrc);
                                    }

                                    // Written only on the Okay path, after both grid updates.
                                    measVBUSVoltInDMM = dmmMeasVBUSVolt;
                                    measVCONNVoltInDMM = dmmMeasVCONNVolt;
                                }
                                else
                                {
                                    isDMMWrite = false;
                                }
                            }
                            else
                            {
                                isDMMWrite = false;
                            }

                        }
                        else
                        {
                            // A null measurement object leaves nothing to update or show.
                            isDMMWrite = false;
                        }
                    }
                }
                else
                {
                    isDMMWrite = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. isDMMWrite is cleared so the caller
                // carries on with the ADC values.
                isDMMWrite = false;
                // The log entry is the method name followed by the exception text, and the
                // exception is not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Product, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Method to Write value in grid Cell of DMM_VBUS_Voltage, VBus_PowerCalulation, DMM_VCONN_Voltage and VCONN_PowerCalulation
        /// </summary>
        /// <param name="tbtMeasObj"></param>
        /// <param name="dmmMeasVBUSVolt"></param>
        /// <param name="dmmMeasVCONNVolt"></param>
        private void WriteDMMData(USB_PDModule.TBT.TbtMeasurementsUpdate tbtMeasObj, double dmmMeasVBUSVolt, double dmmMeasVCONNVolt)
        {
            // Copies the operator's DMM voltages into the measurement object and recomputes both
            // powers from them, keeping the measured currents. It acts only while isDMMWrite is
            // true from ManualDMMRead, so a call made after a cancelled or skipped dialog changes
            // nothing.
            try
            {
                if (tbtMeasObj != null)
                {
                    if (isDMMWrite)
                    {
                        tbtMeasObj.DMM_VBUS_Voltage = dmmMeasVBUSVolt;
                        // Power is DMM voltage times measured current; for example 20.1 V at 3.0 A
                        // gives 60.3 W. The DMM value is assigned first because the product reads
                        // it back from the object.
                        tbtMeasObj.VBus_PowerCalulation = tbtMeasObj.DMM_VBUS_Voltage * tbtMeasObj.dMeasure_VBUS_crnt;

                        tbtMeasObj.DMM_VCONN_Voltage = dmmMeasVCONNVolt;
                        // VCONN power follows the same rule. A VCONN field left empty in the
                        // dialog was parsed as 0, so it yields 0 power.
                        tbtMeasObj.VCONN_PowerCalulation = tbtMeasObj.DMM_VCONN_Voltage * tbtMeasObj.dMeasure_VCONN_crnt;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Product level and swallowed.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Product, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Method to Attach Port B and assert the result.
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="isCCLineFlip"></param>
        private void AttachPortB(string displayName, bool isCCLineFlip = false, bool IsAttachToSinkingDevice = false)
        {
            // Attaches port B by simulating a controller contract with a requested PDO at 3.00 A,
            // then runs the CC-line message-count check on PDCPortB. Any exception is logged and
            // swallowed, so the caller gets no return value or signal if the attach failed.
            try
            {
                // false selects port B for the calls that follow.
                SetPort_Communication(false);

                // The requested PDO's current is fixed at 3.00 A whatever the port offers.
                TestCaseHelper.PsTestSelection pdoRequested = new TestCaseHelper.PsTestSelection(0, true);
                pdoRequested.Current = 3.00d;
                bool isConfigWithDelay = true;
                // Manufacturing runs configure without the delay; every other application type
                // keeps it.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.MFG)
                {
                    isConfigWithDelay = false;
                }
                /// Simulate Port B 
                if (isCCLineFlip)
                {
                    // isCC1Raflip is a shared helper flag, raised only around the flipped
                    // simulation and lowered right after, so later simulations start with it
                    // cleared. The flipped run also gets a suffixed display name; for example
                    // "TC1" becomes "TC1_CCLineFlip".
                    m_multiPortHelper.isCC1Raflip = true;
                    m_multiPortHelper.Simulate_PDC_Port(displayName + "_CCLineFlip", null, pdoRequested, SelvaDex.ControllerConfigEnum.DisableIdle, false, 2, isConfigWithDelay);
                    m_multiPortHelper.isCC1Raflip = false;
                }
                else
                {
                    m_multiPortHelper.Simulate_PDC_Port(displayName, null, pdoRequested, SelvaDex.ControllerConfigEnum.DisableIdle, false, 2, isConfigWithDelay);
                }

                //Assert CC lines
                objComm.VerifyChgInMsgCnt(10, 8, 8, 0, BeltaRex.CommunicationPORT.PDCPortB);
            }
            catch (Exception ex)
            {
                // Logged under the literal name AttachPortB() at Error level.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "AttachPortB()" + ex);
            }
        }

        /// <summary>
        /// Method to Attach Port A and assert the result.
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="portB"></param>
        /// <param name="isCCLineFlip"></param>
        /// <param name="mainPortB"></param>
        private TestCaseHelper.ReturnStatus AttachPortA(string displayName, bool portB = false, bool isCCLineFlip = false, bool mainPortB = false)
        {
            // cStatus stays null if anything throws before SimulatePDContract returns, so callers
            // see null rather than a failed status in that case.
            TestCaseHelper.ReturnStatus cStatus = null;
            try
            {
                // true selects port A for the calls that follow.
                SetPort_Communication(true);

                /// Configure PDC 
                Configure_PDC ePDC_TBT = new Configure_PDC(1, 3.0, 3.0, 5.0);
                // The giveback and capability-mismatch bits come from the TBT_ port A settings in
                // ModuleHelper.
                ePDC_TBT.setGivebackflag = ModuleHelper.TBT_EnableGivebackflagPortA;
                ePDC_TBT.setCapMismatchbit = ModuleHelper.TBT_EnableCapMismatchPortA;

                // The LSADC channels for the selected port are handed to the contract simulation.
                List<AppFrameWork.LSADC_Channel> LSADC_Channels = GetPort_LSADCChannels();
                bool isConfigWithDelay = true;
                // Manufacturing runs configure without the delay, as in AttachPortB.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.MFG)
                {
                    isConfigWithDelay = false;
                }
                //Port A Config
                if (isCCLineFlip)
                {
                    // EnableRa_CC1 is raised only around the flipped contract and lowered
                    // afterwards, the same pattern as isCC1Raflip in AttachPortB. The display name
                    // again gets the _CCLineFlip suffix.
                    objComm.EnableRa_CC1 = true;
                    cStatus = objComm.SimulatePDContract(SelvaDex.ControllerConfigEnum.DisableIdle, SelvaDex.RpValue.Rp_1A5,
                                null, ePDC_TBT, displayName + "_CCLineFlip", false, LSADC_Channels, false, 2, 8, false, false, true, portB, isConfigWithDelay);
                    objComm.EnableRa_CC1 = false;
                }
                else
                {
                    // The static VIF element for the SS control is read on every unflipped attach,
                    // even when the test below then turns out false.
                    SelvaDex.Status? ssControlStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.DUT_SS_BToUsbOCTSControl);
                    // PDM mode and the DeviceStartupWith28V EPR configuration are sent before the
                    // contract only when all three hold: the controller communicates on PDCPortA,
                    // mainPortB is false, and that VIF element is On.
                    if ((BeltaRex.PD_Controller.CommPORT == BeltaRex.CommunicationPORT.PDCPortA) && !isCCLineFlip && !mainPortB
                                && ssControlStatus == SelvaDex.Status.On)
                    {
                        objtester.SetPDMMode(true, true);
                        c2EprObjTester.EPRConfiguration(BeltaRex.EPRConfig.DeviceStartupWith28V, true);
                    }
                    // The unflipped contract passes the same arguments as the flipped one apart
                    // from the display name.
                    cStatus = objComm.SimulatePDContract(SelvaDex.ControllerConfigEnum.DisableIdle, SelvaDex.RpValue.Rp_1A5, null, ePDC_TBT,
                                displayName, false, LSADC_Channels, false, 2, 8, false, false, true, portB, isConfigWithDelay);
                }

                //Assert CC lines
                objComm.VerifyChgInMsgCnt(10, 8, 8, 0, BeltaRex.CommunicationPORT.PDCPortA);
            }
            catch (Exception ex)
            {
                // Logged under the literal name AttachPortA() at Error level. The method still
                // returns whatever cStatus held.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "AttachPortA()" + ex);
            }

            // The CC-line message-count check above is not folded into this status.
            return cStatus;
        }


        /// <summary>
        /// Method to disabled load on PortB
        /// </summary>
        /// <param name="isCCLineFlip"></param>
        private void DisableLoadInPortB_PortA(bool isCCLineFlip = false, bool isOnEload = false, int eLoadDuration = 100)
        {
            // Sets the port B eload and then the port A eload to 0 current, waiting eLoadDuration
            // after each, so the call spans at least two waits. isOnEload is passed as the first
            // eload argument to both calls.
            try
            {
                // Validation runs always pass false here, whatever the caller asked for.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.Validation)
                {
                    isOnEload = false;
                }
                // Each eload call is preceded by selecting its port, false for B and true for A.
                // The method therefore returns with port A selected.
                SetPort_Communication(false);
                m_multiPortHelper.EloadConfiguration_PortB(isOnEload, 0d, true, false, 1.5, isCCLineFlip, true);
                objComm.WaitFor(eLoadDuration);
                SetPort_Communication(true);
                m_multiPortHelper.EloadConfiguration_PortA(isOnEload, 0d, true, false, 1.5, isCCLineFlip, true);
                objComm.WaitFor(eLoadDuration);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Method to disabled load on PortA
        /// </summary>
        /// <param name="isCCLineFlip"></param>
        private void DisableLoadInPortA_PortB(bool isCCLineFlip = false, bool isOnEload = false, int eLoadDuration = 100)
        {
            // Same steps as DisableLoadInPortB_PortA in the opposite order, port A first and port
            // B second. It returns with port B selected.
            try
            {
                // Validation runs always pass false here, whatever the caller asked for.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.Validation)
                {
                    isOnEload = false;
                }
                SetPort_Communication(true);
                m_multiPortHelper.EloadConfiguration_PortA(isOnEload, 0d, true, false, 1.5, isCCLineFlip, true);
                objComm.WaitFor(eLoadDuration);
                SetPort_Communication(false);
                m_multiPortHelper.EloadConfiguration_PortB(isOnEload, 0d, true, false, 1.5, isCCLineFlip, true);
                objComm.WaitFor(eLoadDuration);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }




        /// <summary>
        /// Method to apply load on host PortA
        /// </summary>
        /// <param name="portACur"></param>
        /// <param name="isCCLineFlip"></param>
        private void ApplyLoadOnHostPortA(double portACur, bool isCCLineFlip = false, int eLoadDuration = 100)
        {
            // Selects port A and sets its eload to portACur, with the VCONN power argument fixed
            // at 1.5, then waits eLoadDuration before returning. Unlike ApplyLoadOnHostPortB, the
            // VCONN power cannot be chosen by the caller.
            try
            {
                SetPort_Communication(true);
                m_multiPortHelper.EloadConfiguration_PortA(true, portACur, true, false, 1.5, isCCLineFlip, true);
                objComm.WaitFor(eLoadDuration);

            }
            catch (Exception ex)
            {
                // Logged under the literal name ApplyLoadOnPortA(); exceptions are swallowed.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ApplyLoadOnPortA()" + ex);
            }

        }
        /// <summary>
        /// Method to Read Load Data on host PortA
        /// </summary>
        /// <param name="pdoPortACombinationTestResult"></param>
        /// <param name="rowIndex"></param>
        /// <param name="portACur"></param>
        /// <param name="isCCLineFlip"></param>
        /// <param name="vconnpwrval"></param>
        private int ReadLoadOnHostPortA(TestCaseHelper.PDTestResult pdoPortACombinationTestResult, int portAGridRowIndex, int pdoIndex, double portACur, bool isCCLineFlip = false, bool vconnpwrval = true)
        {
            // First reads port A's VBUS and VCONN voltage and current through a moving-average
            // filter and adds the hardware drop. It then pre-validates the readings into a
            // measurement object, offers DMM entry, and writes one grid row from either the DMM or
            // the ADC voltages. The returned index is advanced by one once the row is written; for
            // example row 5 in means row 5 is written and 6 is returned.
            try
            {

                // Port A stays selected for both the channel reads and the DMM dialog.
                SetPort_Communication(true);
                /// Apply the minumum cable drop
                double vbusReadedVal = 0.0d;
                double presentCurrentVal = 0.0d;
                double presentVconnVal = 0.0d;
                double presentVconnCrntVal = 0.0d;

                USB_PDModule.TBT.TBTADCModel eADCObj = new USB_PDModule.TBT.TBTADCModel();
                double dmmMeasVBUSVolt = 0, dmmMeasVCONNVolt = 0;
                List<AppFrameWork.LSADC_Channel> LSADC_Channels = null;
                double ePort_Vbus = 0.0d;
                double ePort_Vconn = 0.0d;
                // The ratios are filled by the read call and passed to both PreValidate and the
                // grid update.
                double vbusRatio = 0;
                double vconnRatio = 0;
                // With no load both drop inputs stay 0. With a load, VBUS uses the load current
                // and VCONN a fixed 0.3; for example portACur 3.0 gives 3.0 and 0.3.
                if (portACur > 0)
                {
                    ePort_Vbus = portACur;
                    ePort_Vconn = 0.3d;
                }
             
                // The flipped channel set is requested when the CC line is flipped, and the drop
                // correction below follows the same choice.
                if (isCCLineFlip)
                {
                    LSADC_Channels = m_multiPortHelper.GetFilteredChannels(false, true);
                }
                else
                {
                    LSADC_Channels = m_multiPortHelper.GetFilteredChannels(false);
                }

                //All PDO voltage/current level measurements are taken with moving average of 10.
                m_multiPortHelper.TBTNewReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(LSADC_Channels, iMovFilter),
                                                                     out vbusReadedVal, out presentCurrentVal, out presentVconnVal, out presentVconnCrntVal,
                                                                     ref vbusRatio, ref vconnRatio, isCCLineFlip);
                // AddHWDrop returns the corrected VBUS reading, which replaces the raw value for
                // every step that follows.
                vbusReadedVal = m_multiPortHelper.AddHWDrop(vbusReadedVal, ePort_Vbus, ePort_Vconn, AppFrameWork.LSADC_Channel.ADC_1_9, AppFrameWork.LSADC_Channel.ePort_VConn, isCCLineFlip);

                //Add Cable Drop
                if (isCCLineFlip)
                {
                    // The VCONN drop uses a different channel pair for flipped and unflipped
                    // wiring.
                    presentVconnVal = m_multiPortHelper.AddHWDrop(presentVconnVal, ePort_Vbus, ePort_Vconn, AppFrameWork.LSADC_Channel.eVBUS1Cur, AppFrameWork.LSADC_Channel.ePort_CUR, isCCLineFlip);
                }
                else
                {
                    presentVconnVal = m_multiPortHelper.AddHWDrop(presentVconnVal, ePort_Vbus, ePort_Vconn, AppFrameWork.LSADC_Channel.eVBUS0Cur, AppFrameWork.LSADC_Channel.ePort_VBUS, isCCLineFlip);
                }

                // PreValidate takes the nominal PDO voltage, the load current and the
                // drop-corrected readings, with 0 passed after the ratios. ManualDMMRead checks
                // the verdicts on the object it returns.
                USB_PDModule.TBT.TbtMeasurementsUpdate tbtMeasObj = m_multiPortHelper.PreValidate(portAGridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, vbusReadedVal, presentCurrentVal,
                                                                                                    presentVconnVal, presentVconnCrntVal, isCCLineFlip, vbusRatio, vconnRatio, 0, vconnpwrval);
                // false marks port A. measuredSrc and vconnVoltage are class fields, and
                // dmmMeasVBUSVolt and dmmMeasVCONNVolt stay 0 unless the operator pressed Okay.
                ManualDMMRead(tbtMeasObj, ref measuredSrc, vconnVoltage, portAGridRowIndex, vbusReadedVal, presentCurrentVal, presentVconnVal, presentVconnCrntVal, pdoIndex, ePort_Vbus, ePort_Vconn, false, isCCLineFlip, ref dmmMeasVBUSVolt, ref dmmMeasVCONNVolt);

                // isDMMWrite was just set by ManualDMMRead and decides which voltages go into the
                // grid row.
                if (isDMMWrite)
                {
                    // DMM voltages replace the ADC voltages, while the ADC currents are kept. The
                    // returned object then gets the DMM voltages and DMM-based power. The
                    // post-increments write the current row and serial number, then advance both
                    // for the next row.
                    tbtMeasObj = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portAGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur,
                                                                                dmmMeasVBUSVolt, presentCurrentVal, dmmMeasVCONNVolt, presentVconnCrntVal, eADCObj, isCCLineFlip, vbusRatio, vconnRatio
                                                                                     , slNo++, isDMMWrite, vconnpwrval);
                    WriteDMMData(tbtMeasObj, dmmMeasVBUSVolt, dmmMeasVCONNVolt);
                }
                else
                {
                    // On the ADC path the grid update's return value is discarded, so the power
                    // figures are written onto the PreValidate object instead.
                    m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portAGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur,
                                                                                     vbusReadedVal, presentCurrentVal, presentVconnVal, presentVconnCrntVal, eADCObj, isCCLineFlip, vbusRatio, vconnRatio
                                                                                     , slNo++, false, vconnpwrval);
                    // Each power is measured voltage times measured current; for example 19.8 V at
                    // 3.0 A gives 59.4 W.
                    tbtMeasObj.VBus_PowerCalulation = tbtMeasObj.dMeasure_Vbus_V * tbtMeasObj.dMeasure_VBUS_crnt;
                    tbtMeasObj.VCONN_PowerCalulation = tbtMeasObj.dMeasure_VCONN_Volt * tbtMeasObj.dMeasure_VCONN_crnt;
                }

            }
            catch (Exception ex)
            {
                // If the exception is thrown after the grid update, the advanced index is still
                // returned; if thrown before it, the index comes back unchanged.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ApplyLoadOnPortA()" + ex);
            }
            return portAGridRowIndex;
        }
        /// <summary>
        /// Method to Send port A request
        /// </summary>
        /// <param name="pdoIndex"></param>
        private void SendPortARequest(int pdoIndex)
        {
            // The CC-line message count is captured before the request and passed as the baseline
            // to the final VerifyChgInMsgCnt. There is no try/catch, so indexing or communication
            // exceptions reach the caller.
            int attachedMsgCount = objComm.m_StrmSrv.GetCCLineMsg.Count;
            objComm.GetMsgCount(1);
            // The request names the PDO by its one-based number and passes the PDO current for
            // both current arguments. Giveback and capability-mismatch come from ModuleHelper's
            // EnableGivebackflagPortA and EnableCapMismatchPortA, separate fields from the TBT_
            // ones used in AttachPortA.
            RequestMsgGrpCmdCfg(BeltaRex.USbRegCode.SnkAndSrcCaps_Req_220, (uint)ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1, ModuleHelper.SourcePDOs_PortA[pdoIndex].Current,
               ModuleHelper.SourcePDOs_PortA[pdoIndex].Current, BeltaRex.FwMsgCfgType.ByPassFreezeMbx, ModuleHelper.EnableGivebackflagPortA,
               ModuleHelper.EnableCapMismatchPortA, false, false, BeltaRex.Request_Cfg_Type.None, true, false);
            // Logged at Error level with the local time. For example PDO 1 at 5 V and 3 A logs
            // "{PDO# 1, 5V, 3A}", because the #0.### format drops trailing zeros.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, DateTime.Now.ToLongTimeString() + ": [Port A]: Tester Sent Request message {PDO# " + (ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1).ToString() +
                ", " + ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage.ToString() + "V, " +
               ModuleHelper.SourcePDOs_PortA[pdoIndex].Current.ToString("#0.###") + "A} .");
            objComm.VerifyChgInMsgCnt(10, 6, 8, attachedMsgCount, BeltaRex.CommunicationPORT.PDCPortA);
        }


        /// <summary>
        /// Method to execute and validate host side port B
        /// </summary>
        /// <param name="testCaseEnum"></param>
        /// <param name="reqMsg"></param>
        /// <param name="accMsg"></param>
        /// <param name="pdoPortBCombinationTestResult"></param>
        /// <param name="portBGridRowIndex"></param>
        /// <param name="rowIndexPortB"></param>
        /// <param name="isCCLineFlip"></param>
        private void ExecuteAndValidateHostSidePortB(string testCaseEnum, out SelvaDex.PDMessage reqMsg, out SelvaDex.PDMessage accMsg, out TestCaseHelper.PDTestResult pdoPortBCombinationTestResult, ref int portBGridRowIndex, ref int rowIndexPortB, bool isCCLineFlip = false)
        {
            // Runs the port B step with no exception handling of its own. It selects port B,
            // writes the PDO rows to the grid and requests the first source PDO. A good reply gets
            // a zero load, then the PDO-current load and a read; a bad reply goes to
            // ValidateRequestAMS.
            SetPort_Communication(false);
            // rowIndexPortB is replaced by the helper's return value, so the caller's ref tracks
            // where the next PDO rows go.
            rowIndexPortB = m_multiPortHelper.Update_Host_And_Device_SidePortB_PDOstoGrid(rowIndexPortB, 0, isCCLineFlip);
            /// PDO index  Ex: PDO 1, PDO 2 ....
            int pdoIndex = 0;
            /// Create the test result compatable with csv file
            pdoPortBCombinationTestResult = new TestCaseHelper.PDTestResult(testCaseEnum + "_Port_B_" + "PDO#" + (ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1).ToString()
                                                                      + "_" + ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage.ToString("#0.##") + "V_"
                                                                      + ModuleHelper.SourcePDOs_PortB[pdoIndex].Current.ToString("#0.##") + "A", "");

            // Only the first source PDO is tested. With PsIndex 0, 5.0 V and 3.0 A the result is
            // named e.g. TC1_Port_B_PDO#1_5V_3A, since #0.## drops trailing zeros.
            SendPortBRequest(pdoIndex);
            //Get received message 
            List<SelvaDex.PDMessage> receivedMsgList = m_multiPortHelper.GetUpdatedMsgList(2);

            //To assert Single message from the list based on passed parameters.
            TestCaseHelper.ReturnStatus MsgStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(receivedMsgList,
                                                              ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1, out reqMsg, out accMsg);
            // reqMsg and accMsg are assigned by the packet lookup whether or not it succeeds. The
            // message list for port B is fetched with 2, against 1 for port A.
            if (MsgStatus.Status)
            {
                //Update Port B Measurement EloadCommand
                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(accMsg);

                //Calculate current to be draw from PortB load
                double loadCurrent = 0;
                //Initilization is required as "IsCapableOfTwoPortOperation" value will not get updated in the first pass
                ///Apply periodic load to start the host-clock with 0 current.
                ApplyLoadOnHostPortB(loadCurrent, isCCLineFlip, 1.50d, 100);

                //Apply load on PDO current 
                loadCurrent = ModuleHelper.SourcePDOs_PortB[pdoIndex].Current;
                // The zero-current load runs first with a fixed 100 wait, then the PDO current
                // with the eLoadDuration field as the wait. Both calls pass 1.50 as VCONN power.
                ApplyLoadOnHostPortB(loadCurrent, isCCLineFlip, 1.50d, eLoadDuration);

                //Latest Eload assertion command type get updated in "Apply_V_I_Value()" method
                m_multiPortHelper.GetLastEloadAssertionCommand(false, loadCurrent);

                ///Read the required all param from host without any validation.
                portBGridRowIndex = ReadLoadOnHostPortB(pdoPortBCombinationTestResult, portBGridRowIndex, pdoIndex, loadCurrent, isCCLineFlip);
            }
            else
            {
                // A failed request check is handed to ValidateRequestAMS with the message list and
                // the PDO number. No load is applied, and portBGridRowIndex is left unchanged.
                ValidateRequestAMS(receivedMsgList, pdoPortBCombinationTestResult, ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1);
            }
        }
        /// <summary>
        /// Method to execute and validate host side port A
        /// </summary>
        /// <param name="testCaseEnum"></param>
        /// <param name="reqMsg"></param>
        /// <param name="accMsg"></param>
        /// <param name="psRdyMsg"></param>
        /// <param name="pdoPortACombinationTestResult"></param>
        /// <param name="portAGridRowIndex"></param>
        /// <param name="rowIndexPortA"></param>
        /// <param name="isCCLineFlip"></param>
        private void ExecuteAndValidateHostSidePortA(string testCaseEnum, out SelvaDex.PDMessage reqMsg, out SelvaDex.PDMessage accMsg, out SelvaDex.PDMessage psRdyMsg, out TestCaseHelper.PDTestResult pdoPortACombinationTestResult, ref int portAGridRowIndex, ref int rowIndexPortA, bool isCCLineFlip = false)
        {
            // Port A counterpart of the port B step. The PDO grid update gets an extra 0.3
            // argument, the message list is fetched with 1, and the packet lookup also returns the
            // PS_RDY message.
            SetPort_Communication(true);
            rowIndexPortA = m_multiPortHelper.Update_Host_And_Device_SidePortA_PDOstoGrid(rowIndexPortA, 0, isCCLineFlip, 0.3);
            /// PDO index  Ex: PDO 1, PDO 2 ....
            int pdoIndex = 0;
            /// Create the test result compatable with csv file
            pdoPortACombinationTestResult = new TestCaseHelper.PDTestResult(testCaseEnum + "_Port_A_" + "PDO#" + (ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1).ToString()
                                                                      + "_" + ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage.ToString("#0.##") + "V_"
                                                                      + ModuleHelper.SourcePDOs_PortA[pdoIndex].Current.ToString("#0.##") + "A", "");
            /// Send Port-A request
            SendPortARequest(pdoIndex);
            //Get received message
            List<SelvaDex.PDMessage> receivedMsgList = m_multiPortHelper.GetUpdatedMsgList(1);

            //To assert Single message from the list based on passed parameters.
            TestCaseHelper.ReturnStatus MsgStatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(receivedMsgList,
                   ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1, out reqMsg, out accMsg, out psRdyMsg);
            // On success the accept message stamps the eload command index and timestamp before
            // any load is applied.
            if (MsgStatus.Status)
            {
                //Update Port A Measurement EloadCommand
                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(accMsg);

                //Calculate current to be draw from PortA load
                double loadCurrent = 0;
                //Initilization is required as "IsCapableOfTwoPortOperation" value will not get updated in the first pass
                ///Apply periodic load to start the host-clock with 0 current.
                ApplyLoadOnHostPortA(loadCurrent, isCCLineFlip, 100);

                //Apply load on PDO current 
                loadCurrent = ModuleHelper.SourcePDOs_PortA[pdoIndex].Current;
                // The zero-current load with a fixed 100 wait runs first, then the PDO current
                // with the eLoadDuration field. The read that follows sees port A still selected.
                ApplyLoadOnHostPortA(loadCurrent, isCCLineFlip, eLoadDuration);

                //Latest Eload assertion command type get updated in "Apply_V_I_Value()" method
                m_multiPortHelper.GetLastEloadAssertionCommand(true, loadCurrent);

                ///Read the required all param from host without any validation.
                portAGridRowIndex = ReadLoadOnHostPortA(pdoPortACombinationTestResult, portAGridRowIndex, pdoIndex, loadCurrent, isCCLineFlip);
            }
            else
            {
                // On a failed check no load is applied, and portAGridRowIndex keeps the caller's
                // value.
                ValidateRequestAMS(receivedMsgList, pdoPortACombinationTestResult, ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1);
            }
        }

        /// <summary>
        /// Method to apply load on host PortB
        /// </summary>
        /// <param name="portBCur"></param>
        /// <param name="isCCLineFlip"></param>
        /// <param name="vconnPwr"></param>
        private void ApplyLoadOnHostPortB(double portBCur, bool isCCLineFlip = false, double vconnPwr = 1.50d, int eLoadDuration = 100)
        {
            //Eload on
            try
            {
                // Selects port B and sets its eload to portBCur with the caller's VCONN power,
                // then waits eLoadDuration.
                SetPort_Communication(false);
                m_multiPortHelper.EloadConfiguration_PortB(true, portBCur, true, false, vconnPwr, isCCLineFlip, true);
                objComm.WaitFor(eLoadDuration);
            }
            catch (Exception ex)
            {
                // Only the exception text is logged, and it is not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, ex + "");
            }
        }
    }
}
