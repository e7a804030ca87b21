/*
 * Measures a device's power capacity with the CC line flipped, on one Thunderbolt port or on two.
 * The main method picks its path from the configured port count. With Port B in use, it attaches
 * Port A, requests the first PDO, loads Port A, attaches Port B, and reads both sides. With only
 * Port A, it requests the first PDO and records a zero-load row and a full-load row. The helpers
 * step an electronic load up to a target current, and read VBUS/VCONN back into grid rows and
 * child PDTestResult objects. Which port a load or read call reaches depends on
 * SetPort_Communication, so each helper selects its port before acting, and the finally block
 * clears the loads on both paths.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Records every outcome into cc2MainDeviceTestResult; testCaseEnum and displayName only
        /// prefix the names of the child results. A failed Port A attach ends the method early in
        /// both branches, as does an empty PDO list in the single-port branch. The finally block
        /// runs its cleanup in every case.
        /// </summary>
        private void TBT_5_2_Power_Capacity_Device_CC2_Execution(PDTestResult cc2MainDeviceTestResult, string testCaseEnum, string displayName)
        {
            try
            {
                // These receive the request, VDM and sink-capability messages picked from the
                // capture. ExecuteAndValidateDeviceSidePortB later overwrites the first two.
                PDMessage requestAMS = null, RequestVDMPortA = null, sinkCapPortA = null;
                // ObjPdoTestResultDeviceSidePortB is set only by
                // ExecuteAndValidateDeviceSidePortB, so on any earlier exit from the dual-port
                // path it is still null when passed on.
                PDTestResult objbPdoPortAVsPortB = null, ObjPdoTestResultPortB = null, ObjPdoTestResultPortA = null, ObjPdoTestResultDeviceSidePortB = null, dFrmTestResult = null;

                // varAPDOC is only passed by value and stays 0, so Port A always uses the first
                // entry of SourcePDOs_PortA. The grid row indices start at 0 and are threaded
                // through the read helpers, which return the next free row.
                int portAGridRowInd = 0, portBGridRowInd = 0, _gridRowInd = 0, varAPDOC = 0, varBPDOC = 0;
                // The negated comparison selects the dual-port branch when TbtPortNo is PortB or
                // higher; the else branch covers the Port A only setup.
                if (!(ModuleHelper.TbtPortNo < TbtPort.PortB))
                {
                    // The suffix names the flipped pairing: the main device is on Port A and the
                    // side is on Port B.
                    objbPdoPortAVsPortB = new PDTestResult(displayName + "_CCLineFlip_MainPortA_SidePortB", "");
                    ObjPdoTestResultPortB = new PDTestResult(displayName + "_CCLineFlip_MainPortB_SidePortA", "");

                    // Both flip data lists are emptied before the attach, so this run starts with
                    // no earlier data in them.
                    ModuleHelper.objportAdatalst_CClineFlip.Clear();
                    ModuleHelper.objportBdatalst_CClineFlip.Clear();
                    // If the attach fails, the still-empty pairing result is added under the main
                    // result, so the report keeps an entry for it before the early return.
                    ReturnStatus attachResult = AttachPortA(string.Empty, true, true, false);
                    if (!attachResult.Status)
                    {
                        cc2MainDeviceTestResult.UpdateTestResult(TestResult.Warn);
                        cc2MainDeviceTestResult.UpdateTestDesc($"[Main]{ModuleHelper.strPortA}: PD-Contract not negotiated", -1, false);
                        AddTestResult(cc2MainDeviceTestResult, objbPdoPortAVsPortB);
                        return;
                    }
                    // In these helper calls, index 1 addresses Port A and index 2 addresses Port
                    // B.
                    if (m_multiPortHelper.Validate_DUT_Attach(cc2MainDeviceTestResult, 1, false))
                    {
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1);
                        // With an empty Port A PDO list, no request is sent and the pairing result
                        // is marked Warn further down.
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                        {
                            ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc2MainDeviceTestResult, "");
                            // Both meters are initialised and opened one after the other, and only
                            // when DMM use is enabled. Their readings are taken elsewhere.
                            if (ModuleHelper.IsDmmEnable)
                            {
                                string DMM1VISAADD = "USB0::0x2A8D::0x1401::MY57210661::0::INSTR";
                                string DMM2VISAADD = "USB0::0x2A8D::0x1401::MY57224577::0::INSTR";
                                m_multiPortHelper.InitializeDMM_1();
                                m_multiPortHelper.OpenDMMConnection_1(DMM1VISAADD);
                                m_multiPortHelper.InitializeDMM_2();
                                m_multiPortHelper.OpenDMMConnection_2(DMM2VISAADD);
                            }
                            //update max pdo to grid and return gridRowIndex.
                            _gridRowInd = m_multiPortHelper.Update_Host_And_Device_MainPortA_PDOstoGrid(_gridRowInd, varAPDOC, true);

                            //To communicate with device in Main Port set ApplicationType_Port
                            SetPort_Communication(true);
                           
                            // The name is built from the PDO. For example, PsIndex 0, 20 V and 5 A
                            // give "<testCaseEnum>_Port_A_PDO#1_20V_5A"; the format "#0.##" drops
                            // trailing zeros, so 1.50 prints as 1.5.
                            ObjPdoTestResultPortA = new PDTestResult(testCaseEnum + $"_Port_A_PDO#{ModuleHelper.SourcePDOs_PortA[varAPDOC].PsIndex + 1}_{ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage:#0.##}V_{ModuleHelper.SourcePDOs_PortA[varAPDOC].Current:#0.##}A", "");
                            SendPortARequest(varAPDOC);

                            // The Port A message list is fetched after the request, so the request
                            // exchange should be part of it.
                            List<PDMessage> objPDMessageList = m_multiPortHelper.GetUpdatedMsgList(1);

                            // PsIndex is 0-based, while the request's object position is 1-based,
                            // hence the +1. The current is not checked on this path.
                            ReturnStatus ObjDevMsgPortAStatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(objPDMessageList,
                                ModuleHelper.SourcePDOs_PortA[varAPDOC].PsIndex + 1, out requestAMS, out RequestVDMPortA, out sinkCapPortA);

                            // On failure no load is applied, and ValidateRequestAMS writes its
                            // findings for the same message list into the Port A result.
                            if (ObjDevMsgPortAStatus.Status)
                            {
                                double MaxCombineExpectedCrntA = 0;
                                // The first call takes the zero branch: the load is set once to 0
                                // A and the call waits 100 ms. The second call steps up in
                                // quarters; for 3 A that is 0.75, 1.5, 2.25 and 3.0 A, about 4.1 s
                                // apart.
                                ApplyLoadOnDevicePortA(MaxCombineExpectedCrntA, true);
                                MaxCombineExpectedCrntA = ModuleHelper.SourcePDOs_PortA[varAPDOC].Current;
                                ApplyLoadOnDevicePortA(MaxCombineExpectedCrntA, true);

                                // Port B is attached while Port A still carries its full load.
                                AttachPortB(displayName);

                                if (m_multiPortHelper.Validate_DUT_Attach(objbPdoPortAVsPortB, 2, false))//Main: UUT source. Side: TBTool
                                {
                                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2);
                                    
                                    if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                                    {
                                        // Port B's minimum PDO is checked against the lists of
                                        // both ports, and any finding goes to the pairing result.
                                        ModuleHelper.Validate_Thunderbolt_MinPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, objbPdoPortAVsPortB, "");
                                        // This sets up the device-side Port B result, advances
                                        // portBGridRowInd and may change varBPDOC through ref.
                                        ExecuteAndValidateDeviceSidePortB(testCaseEnum, out requestAMS,
                                            out RequestVDMPortA,
                                            out ObjPdoTestResultDeviceSidePortB, ref portBGridRowInd, ref varBPDOC, true);

                                        /******** STEP-1: With UUT PortA-A PDO & PortB-A PDO *************************************/
                                        portAGridRowInd = ReadLoadOnDevicePortA(ObjPdoTestResultPortA, portAGridRowInd,
                                         varAPDOC, MaxCombineExpectedCrntA, true);
                                        // This first read of Port A records its row under full
                                        // load. Only then are the loads on both ports disabled, so
                                        // the reads that follow show the unloaded state.
                                        DisableLoadInPortA_PortB(true, true);
                                        /******* Disable Load In Port A*******/
                                        MaxCombineExpectedCrntA = 0;
                                        // The expected current is reset to 0 so that the next Port
                                        // A row is judged against zero load.
                                        m_multiPortHelper.GetLastEloadAssertionCommand(false, MaxCombineExpectedCrntA, true);
                                        // The returned index moves Port A to a new row, so the
                                        // unloaded reading sits below the loaded one.
                                        portAGridRowInd = ReadLoadOnDevicePortA(ObjPdoTestResultPortA, portAGridRowInd,
                                         varAPDOC, MaxCombineExpectedCrntA, true);
                                        // Current 0 sends this read down the helper's zero-load
                                        // path, which applies no hardware-drop correction.
                                        portBGridRowInd = ReadLoadOnDevicePortB(ObjPdoTestResultDeviceSidePortB, portBGridRowInd,
                                            0, 0, true);
                                    }
                                }
                                else
                                {
                                    // This runs when Port B does not reach a contract; the Port A
                                    // result is still attached below.
                                    objbPdoPortAVsPortB.UpdateTestResult(TestResult.Warn);
                                    objbPdoPortAVsPortB.UpdateTestDesc($"[Side]{ModuleHelper.strPortB}: PD-Contract not negotiated", -1, false);
                                }
                            }
                            else
                            {
                                // The same 1-based PDO position is used as in the request check
                                // above.
                                ValidateRequestAMS(objPDMessageList, ObjPdoTestResultPortA, ModuleHelper.SourcePDOs_PortA[varAPDOC].PsIndex + 1);
                            }
                            // Both children go under the pairing result, which is itself attached
                            // to the main result after the attach check.
                            AddTestResult(objbPdoPortAVsPortB, ObjPdoTestResultPortA);
                            AddTestResult(objbPdoPortAVsPortB, ObjPdoTestResultDeviceSidePortB);
                        }
                        else
                        {
                            // The description is set before the Warn status, the reverse of the
                            // order used elsewhere.
                            objbPdoPortAVsPortB.UpdateTestDesc($"{ModuleHelper.strPortA} PDO list not updated. Please check capture", -1, false);
                            objbPdoPortAVsPortB.UpdateTestResult(TestResult.Warn);
                        }


                    }

                    // This runs whether or not the DUT attach check passed, so a successful Port A
                    // attach always leaves the pairing result in the report.
                    AddTestResult(cc2MainDeviceTestResult, objbPdoPortAVsPortB);


                }
                else
                {
                    // This is the only grid row counter in the single-port path; it goes up by one
                    // for each written row.
                    int gridRowIndex = 0;

                    /*Device connected Port A*/
                    /*1. Connect plug to PortA receptacle. This will signal PSU on PortA. Verify PD negotiation is successful*/
                    m_multiPortHelper.ClearPDOCollections();
                    
                    // Unlike the dual-port attach, the display name is passed and the second flag
                    // is false.
                    ReturnStatus ObjAttachStatus = AttachPortA(displayName, false, true, false);
                    // The early return adds no child result; only the main result is marked Warn.
                    if(!ObjAttachStatus.Status)
                    {
                        cc2MainDeviceTestResult.UpdateTestResult(TestResult.Warn);
                        cc2MainDeviceTestResult.UpdateTestDesc($"{ModuleHelper.strPortA}: PD-Contract not negotiated", -1, false);                      
                        return;
                    }
                    if (m_multiPortHelper.Validate_DUT_Attach(cc2MainDeviceTestResult, 1, false))
                    {
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1);
                        // The latest PDOs are written to the grid before the empty check, so the
                        // grid shows what was received even on failure.
                        m_multiPortHelper.UpdatedPDOtoGrid(false, true);
                        if (ModuleHelper.SourcePDOs_PortA.Count == 0)
                        {
                            cc2MainDeviceTestResult.UpdateTestResult(TestResult.Warn);
                            cc2MainDeviceTestResult.UpdateTestDesc($"{ModuleHelper.strPortA}: UUT couldn't sent 5V@3A", -1, false);                          
                            return;
                        }
                        // The maximum-PDO check records its findings on the main result, not on
                        // the per-PDO result created below.
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true,ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc2MainDeviceTestResult, "");
                                            
                        // The moving-average channel set is chosen with isPortB false and the
                        // CC-flip flag set. That pairing is what this flipped single-port path
                        // reads through.
                        var  movingAvgFilter_Port_A = m_multiPortHelper.GetFilteredChannels(isPortB: false, true);
                        // The four values are filled by the Port A read. The first and third then
                        // receive the hardware-drop correction.
                        double cur_portA = 0, prevVoltage = 0, portA_vconVol = 0, portA_vconCur = 0;
                        // A single model instance goes to both reads and both grid writes.
                        TBTADCModel objAnalogModel_PortA = new TBTADCModel();
                       
                        dFrmTestResult = new PDTestResult(testCaseEnum + $"_Port_A_PDO#{ModuleHelper.SourcePDOs_PortA[varAPDOC].PsIndex + 1}_{ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage:#0.##}V_{ModuleHelper.SourcePDOs_PortA[varAPDOC].Current:#0.##}A", "");
                        objComm.GetMsgCount(1); //clear the message

                        // The request is configured straight through the tester: position
                        // PsIndex+1, with the PDO current as both requested values, and the
                        // giveback and mismatch flags taken from ModuleHelper.
                        objtester.RequestPacketSetting(USbRegCode.PD_RX_MAX_PDO, ((uint)ModuleHelper.SourcePDOs_PortA[varAPDOC].PsIndex)+1, ModuleHelper.SourcePDOs_PortA[varAPDOC].Current,
                            ModuleHelper.SourcePDOs_PortA[varAPDOC].Current, ModuleHelper.EnableGivebackflagPortA, ModuleHelper.EnableCapMismatchPortA);

                        // The 8000 ms pause gives the negotiation time to finish before the
                        // message list is fetched.
                        objComm.WaitFor(8000);
                            
                        List<PDMessage> objPDMessageList = m_multiPortHelper.GetUpdatedMsgList(1);
                      
                        // The request is matched against the PDO position and its current. A
                        // failure skips all measurements, advances the grid row and marks the
                        // PDO result.
                        ReturnStatus ObjDevMsgPortAStatus = objComm.objHelper.GetRequestPacket(objPDMessageList,
                            ModuleHelper.SourcePDOs_PortA[varAPDOC].PsIndex + 1, ModuleHelper.SourcePDOs_PortA[varAPDOC].Current,
                            0.0, out requestAMS, out RequestVDMPortA, out sinkCapPortA);
                        if (ObjDevMsgPortAStatus.Status)
                        {
                            // The sink capability message found above sets the measurement command
                            // index and time stamp before any load is applied.
                            m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(sinkCapPortA);
                            // All four values start at zero, so the first row is a zero-load
                            // measurement.
                            double expectedCrntPortA = 0.0,
                                expectedCrnt = 0.0,
                                dmmVBusCur = 0.0,
                                dmmVconnCur = 0.0;

                            /*MIN-LOAD 0mA*/
                            m_multiPortHelper.EloadConfiguration_PortA(true, expectedCrntPortA, true, false, 1.5, true);
                            // Zero-load readings are taken after the default load settle time.
                            objComm.WaitFor(defaulteLoadDuration);
                            m_multiPortHelper.GetLastEloadAssertionCommand(true, expectedCrntPortA, false);
                            // The moving-average filter is applied to the chosen channel set, and
                            // its output feeds the Port A read.
                            m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(movingAvgFilter_Port_A, iMovFilter, true, false), out cur_portA,
                                                                                                       out prevVoltage,
                                                                                                       out portA_vconVol,
                                                                                                       out portA_vconCur, objAnalogModel_PortA);
                            // Both expected currents are 0 here, so the correction is computed for
                            // the zero-load case on each channel pair.
                            cur_portA = m_multiPortHelper.AddHWDrop(cur_portA, expectedCrntPortA, expectedCrnt, LSADC_Channel.LSADC_CH42, LSADC_Channel.LSADC_CH0, true, false);
                            portA_vconVol = m_multiPortHelper.AddHWDrop(portA_vconVol, expectedCrntPortA, expectedCrnt, LSADC_Channel.LSADC_CH5, LSADC_Channel.LSADC_CH2, true, false);

                            // The expected current passed is 0.0, which matches the load that was
                            // applied.
                            TbtMeasurementsUpdate eStatus = m_multiPortHelper.PreValidate(gridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage, 0.0, cur_portA, prevVoltage, portA_vconVol, portA_vconCur, true);
                            // ManualDMMRead can fill dmmVBusCur and dmmVconnCur through ref;
                            // isDMMWrite then decides which grid write runs.
                            ManualDMMRead(eStatus, ref measuredSrc, vconnVoltage, gridRowIndex, cur_portA, prevVoltage, portA_vconVol, portA_vconCur, varAPDOC, expectedCrntPortA, expectedCrnt, false, true, ref dmmVBusCur, ref dmmVconnCur);
                            // In DMM mode the status returned by the grid write replaces eStatus
                            // and the meter values are written. Otherwise the PreValidate status
                            // gets its power computed locally; for example 5 V × 0.5 A gives 2.5
                            // W.
                            if (isDMMWrite)
                            {
                                // The post-increment writes this row and then moves the index on.
                                // slNo advances in the same way.
                                eStatus = m_multiPortHelper.UpdateVBUS_VCONNGridCell(dFrmTestResult, gridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage, 0.0, cur_portA, prevVoltage, portA_vconVol, portA_vconCur, objAnalogModel_PortA, true, 0.0, 0.0, slNo++, isDMMWrite, true);
                                WriteDMMData(eStatus,dmmVBusCur,dmmVconnCur);
                            }
                            else
                            {
                                m_multiPortHelper.UpdateVBUS_VCONNGridCell(dFrmTestResult, gridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage,
                                    0.0, cur_portA, prevVoltage, portA_vconVol,
                                    portA_vconCur, objAnalogModel_PortA, true, 0.0, 0.0, slNo++, false, true);
                                eStatus.VBus_PowerCalulation = eStatus.dMeasure_Vbus_V * eStatus.dMeasure_VBUS_crnt;
                                eStatus.VCONN_PowerCalulation = eStatus.dMeasure_VCONN_Volt * eStatus.dMeasure_VCONN_crnt;
                            }
                            if (ModuleHelper.IsDmmEnable)
                            {
                                // The meters are read for the row just written, hence gridRowIndex
                                // - 1.
                                int gridRowindex3 = gridRowIndex - 1;
                                double vBusCurr_dmm1_3 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                double vBusCurr_dmm2_3 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                m_multiPortHelper.UpdateDMM_To_Tbt_1(vBusCurr_dmm1_3, gridRowindex3, iPortAInd, true,"C2");
                                m_multiPortHelper.UpdateDMM_To_Tbt_2(vBusCurr_dmm2_3, gridRowindex3, iPortAInd, true, "C2");
                            }


                            // Index 0 is used here, which is the same entry as varAPDOC, since
                            // varAPDOC stays 0.
                            expectedCrntPortA = ModuleHelper.SourcePDOs_PortA[0].Current;
                            // The 0.3 goes to AddHWDrop and ManualDMMRead as the second expected
                            // current for the loaded row.
                            expectedCrnt = 0.3;
                            dmmVBusCur = 0;
                            dmmVconnCur = 0;
                            // The load steps through 25, 50, 75 and 100 % of the PDO current with
                            // no wait between steps; for 3 A that is 0.75, 1.5, 2.25 and 3.0 A.
                            m_multiPortHelper.EloadConfiguration_PortA(true, ModuleHelper.SourcePDOs_PortA[0].Current * 0.25, true, false, 1.5, true);
                            m_multiPortHelper.EloadConfiguration_PortA(true, ModuleHelper.SourcePDOs_PortA[0].Current * 0.50, true, false, 1.5, true);
                            m_multiPortHelper.EloadConfiguration_PortA(true, ModuleHelper.SourcePDOs_PortA[0].Current * 0.75, true, false, 1.5, true);
                            m_multiPortHelper.EloadConfiguration_PortA(true, ModuleHelper.SourcePDOs_PortA[0].Current, true, false, 1.5, true);


                            // The only settle wait on this path comes after the last step, at full
                            // load.
                            objComm.WaitFor(eLoadDuration);
                            m_multiPortHelper.GetLastEloadAssertionCommand(true, expectedCrntPortA, false);

                            m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(movingAvgFilter_Port_A, iMovFilter, true, false), out cur_portA,
                                                                                                        out prevVoltage,
                                                                                                        out portA_vconVol,
                                                                                                        out portA_vconCur, objAnalogModel_PortA);
                            cur_portA = m_multiPortHelper.AddHWDrop(cur_portA, expectedCrntPortA, expectedCrnt, LSADC_Channel.LSADC_CH42, LSADC_Channel.LSADC_CH0, true, false);
                            portA_vconVol = m_multiPortHelper.AddHWDrop(portA_vconVol, expectedCrntPortA, expectedCrnt, LSADC_Channel.LSADC_CH5, LSADC_Channel.LSADC_CH2, true, false);
                            // This time the expected current passed is the PDO current, so the row
                            // is validated against full load.
                            eStatus = m_multiPortHelper.PreValidate(gridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage, ModuleHelper.SourcePDOs_PortA[varAPDOC].Current, cur_portA, prevVoltage, portA_vconVol, portA_vconCur, true);
                            ManualDMMRead(eStatus, ref measuredSrc, vconnVoltage, gridRowIndex, cur_portA, prevVoltage, portA_vconVol, portA_vconCur, varAPDOC, expectedCrntPortA, expectedCrnt, false, true, ref dmmVBusCur, ref dmmVconnCur);
                            if (isDMMWrite)
                            {
                                eStatus = m_multiPortHelper.UpdateVBUS_VCONNGridCell(dFrmTestResult, gridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage, ModuleHelper.SourcePDOs_PortA[varAPDOC].Current, cur_portA, prevVoltage, portA_vconVol, portA_vconCur, objAnalogModel_PortA, true, 0.0, 0.0, slNo++, isDMMWrite, true);
                                WriteDMMData(eStatus, dmmVBusCur, dmmVconnCur);
                            }
                            else
                            {
                                // As in the zero-load row, the returned status is not used, and
                                // power is computed from the PreValidate status.
                                m_multiPortHelper.UpdateVBUS_VCONNGridCell(dFrmTestResult, gridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[varAPDOC].Voltage,
                                    ModuleHelper.SourcePDOs_PortA[varAPDOC].Current, cur_portA, prevVoltage, portA_vconVol,
                                    portA_vconCur, objAnalogModel_PortA, true, 0.0, 0.0, slNo++, false, true);
                                eStatus.VBus_PowerCalulation = eStatus.dMeasure_Vbus_V * eStatus.dMeasure_VBUS_crnt;
                                eStatus.VCONN_PowerCalulation = eStatus.dMeasure_VCONN_Volt * eStatus.dMeasure_VCONN_crnt;
                            }
                           

                            if (ModuleHelper.IsDmmEnable)
                            {

                                // As above, the meter values go to the row that was just written.
                                int gridRowindex5 = gridRowIndex - 1;
                                double vBusCurr_dmm1_5 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                double vBusCurr_dmm2_5 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();

                                m_multiPortHelper.UpdateDMM_To_Tbt_1(vBusCurr_dmm1_5, gridRowindex5, iPortAInd, true,"C2");
                                m_multiPortHelper.UpdateDMM_To_Tbt_2(vBusCurr_dmm2_5, gridRowindex5, iPortAInd, true, "C2");
                            }
                        
                        }
                        else
                        {
                            // The row index still moves on after a failed request, though nothing
                            // was measured.
                            gridRowIndex++;
                            dFrmTestResult.UpdateTestResult(TestResult.Warn);
                            dFrmTestResult.UpdateTestDesc($"{ModuleHelper.strPortA}: PD request/accept/PS_RDY sequence failed", -1, false);
                        }

                        // The load is set to 0 A with the enable flag true under IHost and false
                        // otherwise.
                        if (FWAppObj.FWHost.ApplicationType == AppType.IHost)
                        {
                            m_multiPortHelper.EloadConfiguration_PortA(true, 0.0, true, false, 1.5, true);
                        }
                        else
                        {
                            m_multiPortHelper.EloadConfiguration_PortA(false, 0.0, true, false, 1.5, true);
                        }
                        // The per-PDO result is attached only after the load is released and has
                        // settled.
                        objComm.WaitFor(defaulteLoadDuration);
                        AddTestResult(cc2MainDeviceTestResult, dFrmTestResult);
                    }
                
                
                }
            }
            catch (Exception ex)
            {
                // Any exception from either branch lands here: the main result is marked Failed
                // and the exception text is logged. Cleanup follows in finally.
                objComm.EnableRa_CC1 = false;
                cc2MainDeviceTestResult.UpdateTestResult(TestResult.Failed);
                cc2MainDeviceTestResult.UpdateTestDesc("Test aborted due to an exception", -1, false);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CaughtException, "TBTPwrtesting-> TBT_5_2_Power_Capacity_for_Device_CC1Vconn()" + ex);
            }
            finally
            {
                // This runs after every path through the method, including the early returns.
                if (FWAppObj.FWHost.ApplicationType == AppType.IHost)
                {
                    // Under IHost, communication is pointed at each port in turn and the load is
                    // switched off, with a 500 ms pause after each; Port B is then detached.
                    SetPort_Communication(true);
                    objtester.ConfigEload(false, null);
                    objComm.WaitFor(500);
                    SetPort_Communication(false);
                    objtester.ConfigEload(false, null);
                    objComm.WaitFor(500);
                    m_multiPortHelper.SimulateDetach_PortB();
                }
                else
                {
                    // Loads 1 and 3 are zeroed first. Loads 4 and 2 are zeroed over COM_4 only
                    // when Port B is in use, and the port is switched back to COM_1 afterwards.
                    objtester.ConfigEload(1, 0.0, false, 0, false);
                    objtester.ConfigEload(3, 0.0, false, 0, false);
                    if (ModuleHelper.TbtPortNo >= TbtPort.PortB) //Both Port A and Port B Used
                    {
                        PD_Controller.CommPORT = CommunicationPORT.COM_4;
                        objtester.ConfigEload(4, 0.0, false, 0, false);
                        objtester.ConfigEload(2, 0.0, false, 0, false);
                        PD_Controller.CommPORT = CommunicationPORT.COM_1;
                    }
                    objComm.EnableRa_CC1 = false;
                    m_multiPortHelper.SimulateDetach_PortB();
                    // COM_1 is set again, whichever branch ran above, before the controller data
                    // block is reset.
                    PD_Controller.CommPORT = CommunicationPORT.COM_1;
                    objtester.SetControllerConfiguration(ControllerConfigEnum.ResetDataBlockSA1);
                    objtester.ConfigEload(false, null);
                }
            }
        }
        /// <summary>
        /// A positive target is reached in four steps: 25, 50 and 75 % with a 4110 ms wait after
        /// each, then 100 % followed by eLoadDuration. For example, 2 A gives 0.5, 1.0, 1.5 and 2.0
        /// A. A target of zero or less is sent once. Exceptions are only logged, so the caller is
        /// not told of a failure.
        /// </summary>
        private void ApplyLoadOnDevicePortB(double portBCur, bool isCCLineFlip = false, int eLoadDuration = 100)
        {
            try
            {
                // This must come before any load call, because the load helpers reach whichever
                // port communication is currently set to.
                SetPort_Communication(false);
                if (portBCur > 0)
                {
                    double setCurrent = portBCur;
                    portBCur = setCurrent * 0.25;
                    m_multiPortHelper.EloadConfiguration_PortB(true, portBCur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(4110);

                    portBCur = setCurrent * 0.50;
                    m_multiPortHelper.EloadConfiguration_PortB(true, portBCur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(4110);

                    portBCur = setCurrent * 0.75;
                    m_multiPortHelper.EloadConfiguration_PortB(true, portBCur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(4110);

                    portBCur = setCurrent;
                    m_multiPortHelper.EloadConfiguration_PortB(true, portBCur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(eLoadDuration);
                }
                else
                {
                    m_multiPortHelper.EloadConfiguration_PortB(true, portBCur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(eLoadDuration);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CaughtException, "ApplyLoadOnDevicePortB()" + ex);
            }
        }
        /// <summary>
        /// Reads Port B once, applies corrections when the current is positive, and prevalidates,
        /// then writes exactly one grid row. It returns the next row index. On an exception it
        /// returns the index as far as it had advanced.
        /// </summary>
        private int ReadLoadOnDevicePortB(PDTestResult pdoPortBCombinationTestResult, int portBGridRowIndex,
            int pdoIndex = 0, double portBCur = 0, bool isCCLineFlip = false)
        {
            try
            {
                // Port B is selected before the filtered channels are read.
                SetPort_Communication(false);

                double measurementValue_0 = 0.0, measurementValue_1 = 0.0, measurementValue_2 = 0, measurementValue_3 = 0, prevVoltage = 0.0, prevCurrent = 0.0,
                    cur_portBCrnt = 0;
                double expectedCrnt = 0, dYokogawaVoltage = 0.0, dYokogawaCurrent=0.0;
                

                TBTADCModel portBAnalogModel = new TBTADCModel();

                List<LSADC_Channel> filteredPortBChannels;
                // The flip flag picks the channel set and is passed on to every read, correction
                // and grid call below.
                if (isCCLineFlip)
                {
                    // The channel set is picked with isPortB true, together with the CC-flip flag.
                    filteredPortBChannels = m_multiPortHelper.GetFilteredChannels(isPortB: true, true);
                }
                else
                {
                    filteredPortBChannels = m_multiPortHelper.GetFilteredChannels(isPortB: true, false);
                }

                // A positive current sets the second expected current to 0.3 and applies the
                // hardware-drop corrections; zero skips both.
                if (portBCur > 0)
                {
                    cur_portBCrnt = portBCur;
                    expectedCrnt = 0.3;
                    m_multiPortHelper.TBTNewReadVBUS_VCONN_VoltCrnt_PortB(dataread:
                        m_multiPortHelper.MovingAvgFilter(filteredPortBChannels, iMovFilter, false, false), out measurementValue_0,
                        out measurementValue_1,
                        out measurementValue_2,
                        out measurementValue_3,
                        ref prevVoltage, ref prevCurrent, isCCLineFlip);

                    // The first output is always corrected with CH43/CH9. For the third output,
                    // the channel pair depends on the flip: CH14/CH11 when flipped and CH13/CH10
                    // otherwise.
                    measurementValue_0 = m_multiPortHelper.AddHWDrop(measurementValue_0, cur_portBCrnt, expectedCrnt, LSADC_Channel.LSADC_CH43, LSADC_Channel.LSADC_CH9, isCCLineFlip, true);
                    if (isCCLineFlip)
                    {
                        measurementValue_2 = m_multiPortHelper.AddHWDrop(measurementValue_2, cur_portBCrnt, expectedCrnt, LSADC_Channel.LSADC_CH14, LSADC_Channel.LSADC_CH11, isCCLineFlip, true);
                    }
                    else
                    {
                        measurementValue_2 = m_multiPortHelper.AddHWDrop(measurementValue_2, cur_portBCrnt, expectedCrnt, LSADC_Channel.LSADC_CH13, LSADC_Channel.LSADC_CH10, isCCLineFlip, true);
                    }
                    
                        var validateStatus = m_multiPortHelper.PreValidate(portBGridRowIndex, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, measurementValue_0, measurementValue_1, measurementValue_2, measurementValue_3, isCCLineFlip, prevVoltage, prevCurrent);
                        // When the meter supplies them, the two ref values replace the first and
                        // third measurements in the DMM grid write.
                        ManualDMMRead(validateStatus,ref measuredSrc, vconnVoltage,portBGridRowIndex, measurementValue_0, measurementValue_1, measurementValue_2, measurementValue_3, pdoIndex, cur_portBCrnt, expectedCrnt, true, isCCLineFlip, ref dYokogawaVoltage, ref dYokogawaCurrent);
                    // Only a PDO of exactly 5 V stores the fourth measurement in Ivconn_min_portB,
                    // because the comparison is exact equality on a double.
                    if (ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage == 5)
                        m_multiPortHelper.Ivconn_min_portB = measurementValue_3;
                    if (isDMMWrite)
                    {
                        // In DMM mode, the status returned by the grid write replaces the
                        // PreValidate status before the meter data is written.
                        validateStatus = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortBCombinationTestResult, portBGridRowIndex++, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, dYokogawaVoltage, measurementValue_1, dYokogawaCurrent, measurementValue_3, portBAnalogModel, isCCLineFlip, prevVoltage, prevCurrent, slNo++, isDMMWrite,true);
                        WriteDMMData(validateStatus,dYokogawaVoltage, dYokogawaCurrent);
                    }
                    else
                    {
                        m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortBCombinationTestResult, portBGridRowIndex++, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur,
                            measurementValue_0, measurementValue_1, measurementValue_2, measurementValue_3, portBAnalogModel, isCCLineFlip, prevVoltage,
                            prevCurrent, slNo++, false,true);
                        // The power is the product of voltage and current; for example 20 V × 3 A
                        // gives 60 W.
                        validateStatus.VBus_PowerCalulation = validateStatus.dMeasure_Vbus_V * validateStatus.dMeasure_VBUS_crnt;
                        validateStatus.VCONN_PowerCalulation = validateStatus.dMeasure_VCONN_Volt * validateStatus.dMeasure_VCONN_crnt;
                    }

                }
                else
                {
                    // In the zero-load path no hardware-drop correction is applied, so the raw
                    // filtered values are validated.
                    cur_portBCrnt = portBCur;
                    expectedCrnt = 0.0;

                    m_multiPortHelper.TBTNewReadVBUS_VCONN_VoltCrnt_PortB(dataread:
                      m_multiPortHelper.MovingAvgFilter(filteredPortBChannels, iMovFilter, false, false), out measurementValue_0,
                      out measurementValue_1,
                      out measurementValue_2,
                      out measurementValue_3,
                      ref prevVoltage, ref prevCurrent,isCCLineFlip);

                    var validateStatus = m_multiPortHelper.PreValidate(portBGridRowIndex, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, measurementValue_0, measurementValue_1, measurementValue_2, measurementValue_3, isCCLineFlip, prevVoltage, prevCurrent);
                    ManualDMMRead(validateStatus, ref measuredSrc, vconnVoltage, portBGridRowIndex, measurementValue_0, measurementValue_1, measurementValue_2, measurementValue_3, pdoIndex, cur_portBCrnt, expectedCrnt, true, isCCLineFlip, ref dYokogawaVoltage, ref dYokogawaCurrent);
                    if (isDMMWrite)
                    {
                        validateStatus = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortBCombinationTestResult, portBGridRowIndex++, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, dYokogawaVoltage, measurementValue_1,
                        dYokogawaCurrent, measurementValue_3, portBAnalogModel, isCCLineFlip, prevVoltage, prevCurrent, slNo++, isDMMWrite,true);
                        WriteDMMData(validateStatus,dYokogawaVoltage, dYokogawaCurrent);
                    }
                    else
                    {
                        m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortBCombinationTestResult, portBGridRowIndex++, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur,
                            measurementValue_0, measurementValue_1, measurementValue_2, measurementValue_3, portBAnalogModel, isCCLineFlip, prevVoltage,
                            prevCurrent, slNo++, false,true);
                        validateStatus.VBus_PowerCalulation = validateStatus.dMeasure_Vbus_V * validateStatus.dMeasure_VBUS_crnt;
                        validateStatus.VCONN_PowerCalulation = validateStatus.dMeasure_VCONN_Volt * validateStatus.dMeasure_VCONN_crnt;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CaughtException, "ReadLoadOnDevicePortB()" + ex);
            }
            // Each call adds at most one row, so a successful call returns the input index plus
            // one.
            return portBGridRowIndex;
        }

        /// <summary>
        /// Works the same way as the Port B load helper but selects Port A: a positive target is
        /// stepped in quarters with 4110 ms waits, and a target of zero or less is sent once.
        /// Exceptions are only logged.
        /// </summary>
        private void ApplyLoadOnDevicePortA(double portACur, bool isCCLineFlip = false, int eLoadDuration = 100)
        {
            
            try
            {
                SetPort_Communication(true);

                if (portACur > 0)
                {
                    double setCurrent = portACur;
                    portACur = setCurrent * 0.25;
                    m_multiPortHelper.EloadConfiguration_PortA(true, portACur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(4110);

                    portACur = setCurrent * 0.50;
                    m_multiPortHelper.EloadConfiguration_PortA(true, portACur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(4110);

                    portACur = setCurrent * 0.75;
                    m_multiPortHelper.EloadConfiguration_PortA(true, portACur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(4110);

                    portACur = setCurrent;
                    m_multiPortHelper.EloadConfiguration_PortA(true, portACur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(eLoadDuration);
                }
                else
                {                   
                    // The zero path sends one setting and waits eLoadDuration, 100 ms by default,
                    // instead of 4110 ms.
                    m_multiPortHelper. EloadConfiguration_PortA(true, portACur, true, false, 1.5, isCCLineFlip);
                    objComm.WaitFor(eLoadDuration);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CaughtException, "ApplyLoadOnPortA()" + ex);
            }
        }
    }
}
