/*
 * Runs a power-capacity check of a device on Thunderbolt host Port A, and on Port B as well when
 * two ports are configured. The main method picks its path from ModuleHelper.TbtPortNo. The
 * dual-port path attaches Port A, checks its maximum PDO, optionally opens two DMMs, and hands off
 * to SourcePDOValidation. That method requests each Port A PDO, attaches Port B once, and drives
 * the Port B side. The single-port path requests each Port A PDO itself and takes a zero-load
 * reading and a stepped full-load reading, writing grid rows for each. Both paths share the static
 * PDO lists in ModuleHelper, m_multiPortHelper and objComm, and the finally block always switches
 * the eLoads off and simulates a Port B detach.
 */
using AppFrameWork;
using CalibLibrary;
using AppType = AppFrameWork.AppType;
using Brivatra.Core.FilesManager;
using Brivatra.Report.SignLib;
using NorveVo;
using BeltaRex;
using SelvaDex;
using MigraDocCore.DocumentObjectModel.Shapes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
		/// 5.2_TBT_Power_Capacity_Device_CC1_Execution
		/// </summary>
        public bool TBT_5_2_Power_Capacity_Device_CC1_Execution(PDTestResult cc1MainDeviceTestResult, string displayName, string testCaseEnum)
        {
            // No path in this method sets result to true. Pass and fail are recorded in
            // cc1MainDeviceTestResult and the child results added to it.
            bool result = false;
            try
            {
                // This is an enum comparison, so PortAB and any value ordered after it take the
                // dual-port path. Lower values take the Port A-only path in the else branch.
                if (ModuleHelper.TbtPortNo >= TbtHostCC1_PortType.PortAB)
                {
                    // Initial Attach to portA
                    PDMessage reqMsg = null;
                    PDMessage accMsg = null;
                    PDMessage psRdyMsg = null;
                    // These start as null and are assigned inside SourcePDOValidation through ref
                    // parameters, one pair per Port A PDO.
                    PDTestResult pdoPortACombinationTestResult = null;
                    PDTestResult pdoPortBCombinationTestResult = null;
                    // Container for the Port A sweep. It is added to the device result on attach
                    // failure (below) or after the sweep, but not when Validate_DUT_Attach fails.
                    var cc1MainPortATestResult = new PDTestResult(displayName + "_CCLine_MainPortA_SidePortB", "");
                    var cc1MainPortBTestResult = new PDTestResult(displayName + "_CCLine_MainPortB_SidePortA", "");
                    // Grid row counters start at 0. They are passed by ref so each helper call
                    // continues from the row the previous call returned.
                    int portAGridRowIndex = 0;
                    int portBGridRowIndex = 0;
                    int rowIndexPortA = 0;
                    int rowIndexPortB = 0;
                    // Both static per-port data lists are emptied before attach, so rows from an
                    // earlier run do not mix with this one.
                    ModuleHelper.objportAdatalst.Clear();
                    ModuleHelper.objportBdatalst.Clear();
                    ReturnStatus retStatus = AttachPortA(displayName);
                    // On a failed contract, the failure goes into a Port A child result attached
                    // to the device result before the early return. The finally block still runs
                    // and stops the loads.
                    if (!retStatus.Status)
                    {
                        cc1MainPortATestResult.UpdateTestResult(TestResult.Failed);
                        cc1MainPortATestResult.UpdateTestDesc("[Main]Port A: PD-Contract not negotiated", -1);
                        AddTestResult(cc1MainDeviceTestResult, cc1MainPortATestResult);
                        return result;
                    }
                    // Exp:1: Validate Device is attached and sent Capabilities Msg in Port A
                    if (m_multiPortHelper.Validate_DUT_Attach(cc1MainPortATestResult))
                    {
                        // pdMsg is the latest capabilities message. Its msgType later chooses
                        // between the EPR request path and the standard request path.
                        var pdMsg = m_multiPortHelper.UpdatePDOFromLatestCapabilities(TbtPortType.PortA);
                        // With an empty Port A PDO list nothing is swept. The Port A result is
                        // marked failed and is still added to the device result afterwards.
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                        {
                            ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc1MainPortATestResult);

                            if (ModuleHelper.IsDmmEnable)
                            {
                                // These resource strings are passed unchanged to the two DMM
                                // connections. The first opens on DMM 1 and the second on DMM 2.
                                string dmmAdd = "USB0::0x2A8D::0x1401::MY57210661::0::INSTR";
                                string dmmCurrAdd = "USB0::0x2A8D::0x1401::MY57224577::0::INSTR";
                                // Both meters are initialised and opened before
                                // SourcePDOValidation starts, so they are connected for the whole
                                // sweep.
                                m_multiPortHelper.InitializeDMM_1();
                                m_multiPortHelper.OpenDMMConnection_1(dmmAdd);
                                m_multiPortHelper.InitializeDMM_2();
                                m_multiPortHelper.OpenDMMConnection_2(dmmCurrAdd);
                            }
                            // Every ref argument carries state back out. After return, retStatus,
                            // the message refs and the row counters hold the values from the last
                            // PDO processed.
                            SourcePDOValidation(displayName, testCaseEnum, ref reqMsg, ref accMsg, ref psRdyMsg, ref pdoPortACombinationTestResult, ref pdoPortBCombinationTestResult, cc1MainPortATestResult, ref portAGridRowIndex, ref portBGridRowIndex, ref rowIndexPortA, ref rowIndexPortB, ref retStatus, pdMsg);
                        }
                        else
                        {
                            cc1MainPortATestResult.UpdateTestDesc("Port A PDO list not updated. Please check capture", -1);
                            cc1MainPortATestResult.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        // If attach validation fails, the method returns without adding
                        // cc1MainPortATestResult to the device result.
                        return result;
                    }
                    AddTestResult(cc1MainDeviceTestResult, cc1MainPortATestResult);
                }
                else
                {
                    #region Port A execution
                    // Grid row index for VBUS/VCONN rows. A successful PDO advances it twice
                    // (zero-load row, then full-load row) and a failed PDO advances it once.
                    // Example: 5 V and 9 V both succeed, so the rows are 0, 1, 2, 3.
                    int iVCONN_Indx = 0;
                    m_multiPortHelper.ClearPDOCollections();
                    // Here the PDO collections are cleared first, and AttachPortA is called with
                    // false as its second argument, unlike the dual-port path.
                    ReturnStatus retStatus = AttachPortA(displayName, false);
                    if (!retStatus.Status)
                    {
                        // In this path the failure is written straight onto the device result, not
                        // onto a Port A child result.
                        cc1MainDeviceTestResult.UpdateTestResult(TestResult.Failed);
                        cc1MainDeviceTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated", -1);
                        return result;
                    }
                    // Expl:1: If Device is attached in Port A and Sent Capabilities Msg
                    if (m_multiPortHelper.Validate_DUT_Attach(cc1MainDeviceTestResult))
                    {
                        var pdMsg = m_multiPortHelper.UpdatePDOFromLatestCapabilities(TbtPortType.PortA);
                        m_multiPortHelper.UpdatedPDOtoGrid(true, false);
                        // An empty PDO list fails the test immediately. This also guarantees that
                        // the last-element index used after the loop is valid.
                        if (ModuleHelper.SourcePDOs_PortA.Count == 0)
                        {
                            cc1MainDeviceTestResult.UpdateTestResult(TestResult.Failed);
                            cc1MainDeviceTestResult.UpdateTestDesc("Port A: UUT couldn't sent 5V@3A", -1);
                            return result;
                        }
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc1MainDeviceTestResult);
                        PDTestResult testdPDOResult = null;
                        // The channel set is computed once. It is reused, through MovingAvgFilter
                        // with iMovFilter, for every reading in the loop.
                        var filteredchannels = m_multiPortHelper.GetFilteredChannels(false, false);

                        double vBusVolatge = 0;
                        double vConnVolatge = 0;
                        double vbusCurr = 0;
                        double vConnCurr = 0;

                        // A single ADC model instance is passed to every read and every grid
                        // update for this port.
                        var objTBTADC = new TBTADCModel();

                        PDMessage reqMsg = null;
                        PDMessage accMsg = null;
                        PDMessage psRdyMsg = null;

                        // Entries with zero or negative voltage are skipped. They get no result,
                        // no grid row and no load change.
                        for (int i = 0; i < ModuleHelper.SourcePDOs_PortA.Count; i++)
                        {
                            if (ModuleHelper.SourcePDOs_PortA[i].Voltage <= 0)
                                continue;

                            objComm.GetMsgCount(1);
                            // The EPR path names the result and matches the request with PsIndex
                            // as is, while the standard path uses PsIndex + 1. Example: PsIndex 2
                            // gives "PDO#2" for EPR and "PDO#3" for the standard path.
                            // Send_EPRRequest gets the loop position i + 1, whereas
                            // SendPortARequest gets i.
                            if (pdMsg.msgType == MsgType.ExtendedControl)
                            {
                                // The name has the form testCaseEnum_Port_A_PDO#n_<V>V_<I>A. The
                                // "#0.##" format drops trailing zeros, so 20.0 prints as "20" and
                                // 1.50 as "1.5".
                                testdPDOResult = new PDTestResult(string.Concat(testCaseEnum, "_Port_A_PDO#", ModuleHelper.SourcePDOs_PortA[i].PsIndex.ToString(),
                                "_", (ModuleHelper.SourcePDOs_PortA[i].Voltage).ToString("#0.##"), "V_", (ModuleHelper.SourcePDOs_PortA[i]).Current.ToString("#0.##"),
                                "A"), "");
                                // Send EPR requests to device connected in TBT host Port A, and request for the max current of each PDO
                                Send_EPRRequest(pdMsg, i + 1, IsPPS: false);
                                // Wait for the request response
                                objComm.WaitFor(8000);
                                // Get list of all the host messages captured
                                var allMsgs = m_multiPortHelper.GetUpdatedMsgList(TbtPortType.PortA);
                                // This EPR check matches only on PsIndex. The standard-path check
                                // below also receives the PDO current.
                                retStatus = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(allMsgs,
                                    ModuleHelper.SourcePDOs_PortA[i].PsIndex, out reqMsg, out accMsg, out psRdyMsg);
                            }
                            else if (pdMsg.msgType == MsgType.BitsOfCapabilities)
                            {
                                testdPDOResult = new PDTestResult(string.Concat(testCaseEnum, "_Port_A_PDO#", (ModuleHelper.SourcePDOs_PortA[i].PsIndex + 1).ToString(),
                                "_", (ModuleHelper.SourcePDOs_PortA[i].Voltage).ToString("#0.##"), "V_", (ModuleHelper.SourcePDOs_PortA[i]).Current.ToString("#0.##"),
                                "A"), "");
                                // Send PD requests in TBT host Port A, and request for the max current of each PDO
                                SendPortARequest(i);
                                // Wait for the request response
                                objComm.WaitFor(8000);
                                // Get list of all the host messages for validation
                                var allMsgs = m_multiPortHelper.GetUpdatedMsgList(TbtPortType.PortA);
                                // Looks for the request/accept/PS_RDY sequence for position
                                // PsIndex + 1 at the PDO's current, and returns the three messages
                                // through out parameters.
                                retStatus = objComm.objHelper.GetRequestPacket(allMsgs, ModuleHelper.SourcePDOs_PortA[i].PsIndex + 1,
                                     ModuleHelper.SourcePDOs_PortA[i].Current, 0, out reqMsg, out accMsg, out psRdyMsg);
                            }
                            // If PD request is OK or EPR sequence is OK
                            if (retStatus.Status)
                            {
                                // The Accept message from the matched sequence is passed to the
                                // helper that records the eLoad command index and timestamp,
                                // before any load is applied.
                                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(accMsg);
                                // First reading is taken with 0 A VBUS load, and VCONN power is
                                // set to 1.5.
                                m_multiPortHelper.EloadConfiguration_PortA(true, 0,
                                true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                                objComm.WaitFor(defaulteLoadDuration);
                                // These are reset for every PDO. With vbusMaxRequestCurrent and
                                // vbus_HWDrop still 0, AddHWDrop receives zero current and zero
                                // drop for the zero-load reading.
                                double vbusMaxRequestCurrent = 0;
                                double vbus_HWDrop = 0;
                                double dmmVbusVoltage = 0;
                                double dmmVbusCurrent = 0;
                                m_multiPortHelper.GetLastEloadAssertionCommand(true, vbusMaxRequestCurrent);
                                m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(filteredchannels, iMovFilter),
                                    out vBusVolatge, out vConnVolatge, out vbusCurr, out vConnCurr, objTBTADC);
                                vBusVolatge = m_multiPortHelper.AddHWDrop(vBusVolatge, vbusMaxRequestCurrent, vbus_HWDrop,
                                    LSADC_Channel.AIN_LDROP_VREF, LSADC_Channel.AIN_VBUS_VREF);
                                vbusCurr = m_multiPortHelper.AddHWDrop(vbusCurr, vbusMaxRequestCurrent, vbus_HWDrop,
                                    LSADC_Channel.AIN_VCONN_VREF, LSADC_Channel.AIN_CINMID_VREF);
                                // Pre-validation for the zero-load row passes 0 as the expected
                                // current.
                                var obj = m_multiPortHelper.PreValidate(iVCONN_Indx, iPortAInd, ModuleHelper.SourcePDOs_PortA[i].Voltage, 0,
                                    vBusVolatge, vConnVolatge, vbusCurr, vConnCurr);
                                // ManualDMMRead fills dmmVbusVoltage and dmmVbusCurrent by ref.
                                // Those values are used only when isDMMWrite is set.
                                ManualDMMRead(obj, ref measuredSrc, vconnVoltage, iVCONN_Indx, vBusVolatge, vConnVolatge,
                                    vbusCurr, vConnCurr, i, vbusMaxRequestCurrent, vbus_HWDrop, false, false, ref dmmVbusVoltage, ref dmmVbusCurrent);
                                // With isDMMWrite, the DMM VBUS values replace the ADC VBUS values
                                // in the row, while VCONN still comes from the ADC. Otherwise the
                                // ADC values are written, and power is computed on the PreValidate
                                // object, for example 20 V × 3 A = 60 W.
                                if (isDMMWrite)
                                {
                                    // Both iVCONN_Indx and slNo are post-incremented. The row uses
                                    // the current value and the counter then advances for the next
                                    // row.
                                    obj = m_multiPortHelper.UpdateVBUS_VCONNGridCell(testdPDOResult, iVCONN_Indx++, iPortAInd,
                                    ModuleHelper.SourcePDOs_PortA[i].Voltage, 0, dmmVbusVoltage, vConnVolatge, dmmVbusCurrent, vConnCurr,
                                    objTBTADC, false, 0, 0, slNo++, isDMMWrite);
                                    WriteDMMData(obj, dmmVbusVoltage, dmmVbusCurrent);
                                }
                                else
                                {
                                    m_multiPortHelper.UpdateVBUS_VCONNGridCell(testdPDOResult, iVCONN_Indx++, iPortAInd,
                                    ModuleHelper.SourcePDOs_PortA[i].Voltage, 0, vBusVolatge, vConnVolatge, vbusCurr, vConnCurr,
                                    objTBTADC, false, 0, 0, slNo++, false);
                                    obj.VBus_PowerCalulation = obj.dMeasure_Vbus_V * obj.dMeasure_VBUS_crnt;
                                    obj.VCONN_PowerCalulation = obj.dMeasure_VCONN_Volt * obj.dMeasure_VCONN_crnt;
                                }
                                if (ModuleHelper.IsDmmEnable)
                                {
                                    // refCount is iVCONN_Indx - 1 because the grid update above
                                    // already advanced the index. It therefore points back at the
                                    // row just written.
                                    var refCount = iVCONN_Indx - 1;
                                    double voltAggregateVal = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                    double currentAggregateVal = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                    m_multiPortHelper.UpdateDMM_To_Tbt_1(voltAggregateVal, refCount, iPortAInd);
                                    m_multiPortHelper.UpdateDMM_To_Tbt_2(currentAggregateVal, refCount, iPortAInd);
                                }

                                // Full-load step: the expected current becomes the PDO maximum, a
                                // 0.3 hardware drop is applied, and the DMM values are cleared.
                                vbusMaxRequestCurrent = ModuleHelper.SourcePDOs_PortA[i].Current;
                                vbus_HWDrop = 0.3;
                                dmmVbusVoltage = 0;
                                dmmVbusCurrent = 0;
                                // The load steps through 25 %, 50 %, 75 % and 100 % of the PDO
                                // current with no wait between steps, then waits once. Example: a
                                // 3 A PDO is loaded at 0.75, 1.5, 2.25 and 3 A.
                                m_multiPortHelper.EloadConfiguration_PortA(true, vbusMaxRequestCurrent * 0.25,
                                true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                                m_multiPortHelper.EloadConfiguration_PortA(true, vbusMaxRequestCurrent * 0.5,
                                true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                                m_multiPortHelper.EloadConfiguration_PortA(true, vbusMaxRequestCurrent * 0.75,
                                true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                                m_multiPortHelper.EloadConfiguration_PortA(true, vbusMaxRequestCurrent,
                                true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                                objComm.WaitFor(eLoadDuration);
                                m_multiPortHelper.GetLastEloadAssertionCommand(true, vbusMaxRequestCurrent);
                                m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(filteredchannels, iMovFilter),
                                    out vBusVolatge, out vConnVolatge, out vbusCurr, out vConnCurr, objTBTADC);
                                vBusVolatge = m_multiPortHelper.AddHWDrop(vBusVolatge, vbusMaxRequestCurrent, vbus_HWDrop,
                                    LSADC_Channel.AIN_LDROP_VREF, LSADC_Channel.AIN_VBUS_VREF);
                                vbusCurr = m_multiPortHelper.AddHWDrop(vbusCurr, vbusMaxRequestCurrent, vbus_HWDrop,
                                    LSADC_Channel.AIN_VCONN_VREF, LSADC_Channel.AIN_CINMID_VREF);
                                // This time the PDO current is passed as the expected current for
                                // pre-validation.
                                obj = m_multiPortHelper.PreValidate(iVCONN_Indx, iPortAInd, ModuleHelper.SourcePDOs_PortA[i].Voltage,
                                    ModuleHelper.SourcePDOs_PortA[i].Current, vBusVolatge, vConnVolatge, vbusCurr, vConnCurr);
                                ManualDMMRead(obj, ref measuredSrc, vconnVoltage, iVCONN_Indx, vBusVolatge, vConnVolatge,
                                    vbusCurr, vConnCurr, i, vbusMaxRequestCurrent, vbus_HWDrop, false, false, ref dmmVbusVoltage, ref dmmVbusCurrent);
                                // Exact comparison: only a PDO of exactly 5 V stores its full-load
                                // VCONN current as Ivconn_min_portA.
                                if (ModuleHelper.SourcePDOs_PortA[i].Voltage == 5)
                                    m_multiPortHelper.Ivconn_min_portA = vConnCurr;
                                if (isDMMWrite)
                                {
                                    obj = m_multiPortHelper.UpdateVBUS_VCONNGridCell(testdPDOResult, iVCONN_Indx++, iPortAInd,
                                                ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current,
                                                dmmVbusVoltage, vConnVolatge, dmmVbusCurrent, vConnCurr,
                                                objTBTADC, false, 0, 0, slNo++, isDMMWrite);
                                    WriteDMMData(obj, dmmVbusVoltage, dmmVbusCurrent);
                                }
                                else
                                {
                                    m_multiPortHelper.UpdateVBUS_VCONNGridCell(testdPDOResult, iVCONN_Indx++, iPortAInd,
                                    ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current,
                                    vBusVolatge, vConnVolatge, vbusCurr, vConnCurr,
                                    objTBTADC, false, 0, 0, slNo++, false);
                                    obj.VBus_PowerCalulation = obj.dMeasure_Vbus_V * obj.dMeasure_VBUS_crnt;
                                    obj.VCONN_PowerCalulation = obj.dMeasure_VCONN_Volt * obj.dMeasure_VCONN_crnt;
                                }
                                // Same DMM read as for the zero-load row. refCount again refers to
                                // the full-load row just written.
                                if (ModuleHelper.IsDmmEnable)
                                {
                                    var refCount = iVCONN_Indx - 1;
                                    double voltAggregateVal = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                    double currentAggregateVal = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                    m_multiPortHelper.UpdateDMM_To_Tbt_1(voltAggregateVal, refCount, iPortAInd);
                                    m_multiPortHelper.UpdateDMM_To_Tbt_2(currentAggregateVal, refCount, iPortAInd);
                                }
                            }
                            else
                            {
                                // A failed sequence writes no row but still advances the index by
                                // one.
                                iVCONN_Indx++;
                                // testdPDOResult can be null here when pdMsg is neither an EPR nor
                                // a capabilities message, hence the null-conditional calls.
                                testdPDOResult?.UpdateTestResult(TestResult.Failed);
                                testdPDOResult?.UpdateTestDesc("Port A: PD request/accept/PS_RDY sequence failed", -1);
                            }
                            // After each PDO the load is set back to 0. The VM application keeps
                            // the first flag true, and other application types pass false.
                            if (FWAppObj.FWHost.ApplicationType == AppType.VMApp)
                            {
                                m_multiPortHelper.EloadConfiguration_PortA(true, 0, true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                            }
                            else
                            {
                                m_multiPortHelper.EloadConfiguration_PortA(false, 0, true, VConnPwr: 1.5, IssCClineFlip: false, bdefaultVconnpwr: true);
                            }
                            objComm.WaitFor(defaulteLoadDuration);
                            // The per-PDO result is added after the load reset, whether or not the
                            // request sequence succeeded.
                            AddTestResult(cc1MainDeviceTestResult, testdPDOResult);
                        }
                        // Uses the last entry of the list, even if it was skipped for non-positive
                        // voltage. Above 21 V an EPR exit message is sent once, after the whole
                        // sweep.
                        if (ModuleHelper.SourcePDOs_PortA[ModuleHelper.SourcePDOs_PortA.Count - 1].Voltage > 21)
                            c2EprObjTester.SendEPRExitMessage();
                    }
                    else
                    {
                        return result;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The communication port is set back to USB_PORT before the failure is recorded.
                // The finally block then runs its cleanup.
                PD_Controller.CommPORT = CommunicationPORT.USB_PORT;

                result = false;
                cc1MainDeviceTestResult.UpdateTestResult(TestResult.Failed);
                cc1MainDeviceTestResult.UpdateTestDesc("Test aborted due to an exception", -1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_2_Power_Capacity_for_Host()" + ex, DebLogIdentifier.None);
            }
            finally
            {
                // The finally block runs on every path, including the early returns after attach
                // failures.
                if (FWAppObj.FWHost.ApplicationType == AppType.VMApp)
                {
                    // In the VM application, ConfigEload(false) is sent once with port
                    // communication set to true and once with it set to false, each followed by a
                    // wait.
                    SetPort_Communication(true);
                    objtester.ConfigEload(false);
                    objComm.WaitFor(500);
                    SetPort_Communication(false);
                    objtester.ConfigEload(false);
                    objComm.WaitFor(500);
                    m_multiPortHelper.SimulateDetach_PortB();
                }
                else
                {
                    // Done to stop eLoad
                    objtester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.NA);
                    objtester.ConfigEload(3, 0, false, 0, false, 100, VCONNLoading.NA);
                    if (ModuleHelper.TbtPortNo >= TbtHostCC1_PortType.PortAB)
                    {
                        // For the dual-port path, channels 4 and 2 are switched off through the
                        // port-side USB link. The port is then restored to USB_PORT.
                        PD_Controller.CommPORT = CommunicationPORT.USB_PORT_PORTSIDE;
                        objtester.ConfigEload(4, 0, false, 0, false, 100, VCONNLoading.NA);
                        objtester.ConfigEload(2, 0, false, 0, false, 100, VCONNLoading.NA);
                        PD_Controller.CommPORT = CommunicationPORT.USB_PORT;
                    }
                    objtester.ConfigEload(false);
                    // The Port B detach is simulated on both paths, including when only Port A was
                    // used.
                    m_multiPortHelper.SimulateDetach_PortB();
                }
            }
            return result;
        }
        /// <summary>
        /// SourcePDOValidation
        /// </summary>
        private void SourcePDOValidation(string displayName, string testCaseEnum, ref PDMessage reqMsg,
            ref PDMessage accMsg, ref PDMessage psRdyMsg, ref PDTestResult pdoPortACombinationTestResult, ref PDTestResult pdoPortBCombinationTestResult,
            PDTestResult cc1MainPortATestResult, ref int portAGridRowIndex, ref int portBGridRowIndex,
            ref int rowIndexPortA, ref int rowIndexPortB, ref ReturnStatus retStatus, PDMessage pdMsg)
        {
            // For each Port A PDO this method requests the PDO, loads Port A at 0 and then at full
            // current, runs the Port B device-side steps, and reads both ports. Exceptions are
            // caught here and are not passed back to the caller.
            try
            {
                // allMsgs is declared outside the loop so the failure branch can validate the
                // message list captured in the same iteration.
                List<PDMessage> allMsgs = null;
                // Set after the first successful Port A request, so AttachPortB runs at most once
                // per call.
                bool isPortBAttached = false;
                for (int i = 0; i < ModuleHelper.SourcePDOs_PortA.Count; i++)
                {
                    if (ModuleHelper.SourcePDOs_PortA[i].Voltage <= 0)
                        continue;

                    // The helper returns the next Port A row index, which is stored back into the
                    // ref counter for the following PDOs.
                    rowIndexPortA = m_multiPortHelper.Update_Host_And_Device_MainPortA_PDOstoGrid(rowIndexPortA, i,
                        isCCLineFlip: false);

                    // Port communication is set to true at the start of every PDO, before any
                    // request is sent.
                    SetPort_Communication(true);
                    // The message type is logged at Error level, as either the EPR or the standard
                    // request path is chosen.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PortA EPR/SPR : {0}", pdMsg.msgType.DeclaredName()), DebLogIdentifier.None);
                    if (pdMsg.msgType == MsgType.ExtendedControl)
                    {
                        pdoPortACombinationTestResult = new PDTestResult(string.Concat(testCaseEnum, "_Port_A_PDO#", ModuleHelper.SourcePDOs_PortA[i].PsIndex.ToString(),
                            "_", (ModuleHelper.SourcePDOs_PortA[i].Voltage).ToString("#0.##"), "V_", (ModuleHelper.SourcePDOs_PortA[i]).Current.ToString("#0.##"),
                            "A"), "");
                        // As in the single-port path, the EPR request uses loop position i + 1 and
                        // is matched by PsIndex without a current check.
                        Send_EPRRequest(pdMsg, i + 1, IsPPS: false);
                        objComm.WaitFor(8000);
                        allMsgs = m_multiPortHelper.GetUpdatedMsgList(TbtPortType.PortA);
                        retStatus = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(allMsgs,
                            ModuleHelper.SourcePDOs_PortA[i].PsIndex, out reqMsg, out accMsg, out psRdyMsg);
                    }
                    else if (pdMsg.msgType == MsgType.BitsOfCapabilities)
                    {
                        pdoPortACombinationTestResult = new PDTestResult(string.Concat(testCaseEnum, "_Port_A_PDO#", (ModuleHelper.SourcePDOs_PortA[i].PsIndex + 1).ToString(),
                            "_", (ModuleHelper.SourcePDOs_PortA[i].Voltage).ToString("#0.##"), "V_", (ModuleHelper.SourcePDOs_PortA[i]).Current.ToString("#0.##"),
                            "A"), "");
                        // The standard request uses loop position i and is matched at PsIndex + 1
                        // with the PDO current.
                        SendPortARequest(i);
                        objComm.WaitFor(8000);
                        allMsgs = m_multiPortHelper.GetUpdatedMsgList(TbtPortType.PortA);
                        retStatus = objComm.objHelper.GetRequestPacket(allMsgs, ModuleHelper.SourcePDOs_PortA[i].PsIndex + 1,
                             ModuleHelper.SourcePDOs_PortA[i].Current, 0d, out reqMsg, out accMsg, out psRdyMsg);
                    }
                    if (retStatus.Status)
                    {
                        // Port A is loaded first at 0 and then at the PDO's full current. load1
                        // keeps that current so the first Port A reading below uses it.
                        double load1 = 0;
                        ApplyLoadOnDevicePortA(load1);
                        load1 = ModuleHelper.SourcePDOs_PortA[i].Current;
                        ApplyLoadOnDevicePortA(load1);

                        // Port B is attached and its capabilities read only once, on the first
                        // Port A PDO whose request succeeds; later PDOs reuse the Port B PDO list
                        // already in ModuleHelper.
                        if (!isPortBAttached)
                        {
                            #region Port B execution

                            // Port B is attached as a non-sinking device, and its attach result
                            // goes into a temporary result object.
                            AttachPortB(displayName, IsAttachToSinkingDevice: false);
                            isPortBAttached = true;
                            var cc1MainPortBTestResult = new PDTestResult("Main PortA and Side PortB", "");
                            if (m_multiPortHelper.Validate_DUT_Attach(cc1MainPortBTestResult, TbtPortType.PortB))
                            {
                                // Unless Port B validation reports Skip, its result and
                                // description overwrite those of the Port A container.
                                if (cc1MainPortBTestResult != null && cc1MainPortBTestResult.TestResult != TestResult.Skip)
                                {
                                    cc1MainPortATestResult.UpdateTestResult(cc1MainPortBTestResult.TestResult);
                                    cc1MainPortATestResult.UpdateTestDesc(cc1MainPortBTestResult.TestDesc);
                                }

                                m_multiPortHelper.UpdatePDOFromLatestCapabilities(TbtPortType.PortB);
                                // If Port B reports no PDOs, no Port B validation or readings take
                                // place for this PDO, but the Port A result is still added below.
                                if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                                {
                                    ModuleHelper.Validate_Thunderbolt_MinPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc1MainPortATestResult);
                                    // The out arguments overwrite reqMsg and accMsg, which so far
                                    // held the Port A messages.
                                    ExecuteAndValidateDeviceSidePortB(testCaseEnum, out reqMsg, out accMsg, out pdoPortBCombinationTestResult, ref portBGridRowIndex,
                                       ref rowIndexPortB, SkipDefaultLoad: false);
                                    // The order is: read Port A under full load, disable both
                                    // loads, read Port A again at 0, then read Port B. Each read
                                    // returns the next row index.
                                    portAGridRowIndex = ReadLoadOnDevicePortA(pdoPortACombinationTestResult, portAGridRowIndex, i, load1);
                                    DisableLoadInPortA_PortB();
                                    load1 = 0;
                                    m_multiPortHelper.GetLastEloadAssertionCommand(false, load1);
                                    portAGridRowIndex = ReadLoadOnDevicePortA(pdoPortACombinationTestResult, portAGridRowIndex, i, load1);
                                    portBGridRowIndex = ReadLoadOnDevicePortB(pdoPortBCombinationTestResult, portBGridRowIndex);
                                }
                            }
                            else
                            {
                                // Port B attach failure is recorded on the Port A container, and
                                // the sweep continues with the next Port A PDO.
                                cc1MainPortATestResult.UpdateTestResult(TestResult.Failed);
                                cc1MainPortATestResult.UpdateTestDesc("[Side]Port B: PD-Contract not negotiated", -1);
                            }

                            #endregion
                        }
                        else
                        {
                            #region Device C side Port B PDO validation, and execution

                            // Later PDOs skip AttachPortB and reuse the Port B PDO list read on
                            // the first attach.
                            if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                            {
                                ExecuteAndValidateDeviceSidePortB(testCaseEnum, out reqMsg, out accMsg, out pdoPortBCombinationTestResult, ref portBGridRowIndex, ref rowIndexPortB,
                                   SkipDefaultLoad: false);
                                portAGridRowIndex = ReadLoadOnDevicePortA(pdoPortACombinationTestResult, portAGridRowIndex, i, load1);
                                DisableLoadInPortA_PortB();
                                load1 = 0;
                                m_multiPortHelper.GetLastEloadAssertionCommand(false, load1);
                                portAGridRowIndex = ReadLoadOnDevicePortA(pdoPortACombinationTestResult, portAGridRowIndex, i, load1);
                                // Only in this branch, and only for the final list index above 21
                                // V, an EPR exit is sent before the Port B reading.
                                if ((i == (ModuleHelper.SourcePDOs_PortA.Count - 1)) && (ModuleHelper.SourcePDOs_PortA[i].Voltage > 21))
                                    c2EprObjTester.SendEPRExitMessage();
                                portBGridRowIndex = ReadLoadOnDevicePortB(pdoPortBCombinationTestResult, portBGridRowIndex);
                            }

                            #endregion
                        }
                    }
                    else
                    {
                        // A failed Port A request is checked against the captured messages at
                        // position PsIndex + 1 on both the EPR and standard paths.
                        ValidateRequestAMS(allMsgs, pdoPortACombinationTestResult, ModuleHelper.SourcePDOs_PortA[i].PsIndex + 1);
                    }
                    // Both the Port A and Port B results are added to the Port A container in
                    // every iteration, whether or not the request succeeded.
                    AddTestResult(cc1MainPortATestResult, pdoPortACombinationTestResult);
                    AddTestResult(cc1MainPortATestResult, pdoPortBCombinationTestResult);
                }
            }
            catch (Exception ex)
            {
                // Ra on CC1 is disabled, and the main Port A result is marked failed. Control then
                // returns normally to the caller, which still adds that result to the device
                // result.
                objComm.EnableRa_CC1 = false;
                cc1MainPortATestResult.UpdateTestResult(TestResult.Failed);
                cc1MainPortATestResult.UpdateTestDesc("Port A/Port B sweep aborted due to an exception", -1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> SourcePDOValidation()" + ex, DebLogIdentifier.None);
            }
        }
    }
}
