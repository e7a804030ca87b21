/*
 * Runs a USB PD power-capacity test with the host on CC2 and records VBUS and VCONN readings as
 * grid rows and test results. With four or more ports, the test first negotiates the first Port A
 * PDO and applies its current as load. It then attaches Port B, validates it as the side port and
 * reads both ports at full and zero load. With fewer ports, only Port A is read, once at zero load
 * and once at the PDO current. Each reading follows the same chain: filtered ADC read,
 * hardware-drop correction, PreValidate, ManualDMMRead, then a grid update that uses either DMM or
 * ADC values. Two helpers build EPR Request messages from a PDO, and the finally block always
 * turns the eloads off and detaches Port B.
 */
using AppFrameWork;
using Brivatra.Core.FilesManager;
using SelvaDex;
using BeltaRex;
using BeltaRex.C2Gen2;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Media3D;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Takes one Port B reading and returns the next free grid row index. The steps are a
        /// filtered ADC read, hardware-drop correction, PreValidate, a manual DMM read and a grid
        /// write. portBGridRowIndex is passed by value, so the caller only sees the advanced row
        /// through the return value. pdoIndex selects the Port B PDO voltage that the readings are
        /// checked against.
        /// </summary>
        private int ReadLoadOnHostPortB(TestCaseHelper.PDTestResult pdoPortBCombinationTestResult, int portBGridRowIndex, int pdoIndex, double portBCur, bool isCCLineFlip = false,bool vconnpwrval=true)
        {
            try
            {

                // Uses the same communication setting (false) as SendPortBRequest. The Port A path
                // in the test method sets it to true before its request.
                SetPort_Communication(false);
                double d_measuredVbus_V = 0;
                double d_measuredVCONN_V = 0;
                double d_measuredVbus_cur = 0;
                double d_measuredVCONN_I = 0;

                USB_PDModule.TBT.TBTADCModel model = new USB_PDModule.TBT.TBTADCModel();
                double ch16Curr = 0;
                double VCONN_Filter = 0;
                double d_measuredVbus_Curr_DP = 0;
                double d_measuredVCONN_I_DP = 0;

                double hwDrop = 0.0;
                double hwDropAdcThreshold = 0.0;

                // The drop correction only applies under load. For example, portBCur 3.0 gives
                // hwDrop 3.0 and threshold 0.3. The zero-current call from the test method leaves
                // both at 0.0.
                if (portBCur > 0)
                {
                    hwDrop = portBCur;
                    hwDropAdcThreshold = 0.3;
                }
                List<LSADC_Channel> portB_FilteredChannels;
                // The CC-line flip flag picks which filtered Port B channel set is read. The same
                // flag is forwarded to every later call, so each step uses the matching channel
                // mapping.
                if (isCCLineFlip)
                {
                    portB_FilteredChannels = m_multiPortHelper.GetFilteredChannels(true, true);
                }
                else
                {
                    portB_FilteredChannels = m_multiPortHelper.GetFilteredChannels(true, false);
                }
                // The moving-average filter runs over the selected channels first. The read then
                // fills the four measurement outs and updates ch16Curr and VCONN_Filter through
                // ref, and both are passed on to PreValidate and the grid update.
                m_multiPortHelper.TBTNewReadVBUS_VCONN_VoltCrnt_PortB(m_multiPortHelper.MovingAvgFilter(portB_FilteredChannels, iMovFilter, false, false), out d_measuredVbus_V,
                     out d_measuredVCONN_V, out d_measuredVbus_cur, out d_measuredVCONN_I, ref ch16Curr,
                     ref VCONN_Filter, isCCLineFlip);
                // The VBUS voltage is corrected with hwDrop and the threshold, using the
                // downstream port voltage and current channel pair.
                d_measuredVbus_V = m_multiPortHelper.AddHWDrop(d_measuredVbus_V, hwDrop, hwDropAdcThreshold, LSADC_Channel.AC19_DOWNSTREAM_PORT_V, LSADC_Channel.AC7_DOWNSTREAM_PORT_I, isCCLineFlip, true);
                // The second corrected value uses a sink VCONN channel pair, and the pair differs
                // with the flip flag. Flipped uses AC12/AC9 and unflipped uses AC8/AC11.
                if (isCCLineFlip)
                {
                    d_measuredVbus_cur = m_multiPortHelper.AddHWDrop(d_measuredVbus_cur, hwDrop, hwDropAdcThreshold, LSADC_Channel.AC12_SINK_EXTERNAL_VCONN_V, LSADC_Channel.AC9_SINK_VCONN_I, isCCLineFlip, true);
                }
                else
                {
                    d_measuredVbus_cur = m_multiPortHelper.AddHWDrop(d_measuredVbus_cur, hwDrop, hwDropAdcThreshold, LSADC_Channel.AC8_SINK_VCONN_V, LSADC_Channel.AC11_SINK_EXTERNAL_VCONN_OUT_I, isCCLineFlip, true);
                }
                // This indexes SourcePDOs_PortB with pdoIndex. An index out of range throws, the
                // catch logs it, and the row index comes back unchanged.
                TbtMeasurementsUpdate result = m_multiPortHelper.PreValidate(portBGridRowIndex, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, d_measuredVbus_V, d_measuredVCONN_V, d_measuredVbus_cur, d_measuredVCONN_I, isCCLineFlip, ch16Curr, 
                    VCONN_Filter, 0, vconnpwrval);

                // Fills d_measuredVbus_Curr_DP and d_measuredVCONN_I_DP through ref. These two
                // values are only used when isDMMWrite is set.
                ManualDMMRead(result, ref measuredSrc, vconnVoltage, portBGridRowIndex, d_measuredVbus_V, d_measuredVCONN_V,
                    d_measuredVbus_cur, d_measuredVCONN_I, pdoIndex, hwDrop, hwDropAdcThreshold, true, isCCLineFlip, ref d_measuredVbus_Curr_DP, ref d_measuredVCONN_I_DP);
                
                // With DMM writing on, the DMM values take the VBUS voltage and VBUS current
                // argument slots of the grid update. The returned result then replaces the
                // PreValidate result before WriteDMMData stores it.
                if (isDMMWrite)
                {
                    // The post-increment writes the current row and advances the local index by
                    // one. slNo is shared, so each written row consumes one serial number.
                    result = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortBCombinationTestResult, portBGridRowIndex++, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, d_measuredVbus_Curr_DP, d_measuredVCONN_V, d_measuredVCONN_I_DP, d_measuredVCONN_I, model, isCCLineFlip,
                        ch16Curr, VCONN_Filter, slNo++, isDMMWrite, true);
                    WriteDMMData(result, d_measuredVbus_Curr_DP, d_measuredVCONN_I_DP);                    
                }
                else
                {
                    // Here the grid update's return value is dropped. The power figures are filled
                    // on the PreValidate result instead: for example, 5.0 V times 3.0 A gives a
                    // VBus_PowerCalulation of 15.0.
                    m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortBCombinationTestResult, portBGridRowIndex++, iPortBInd, ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage, portBCur, d_measuredVbus_V, d_measuredVCONN_V, d_measuredVbus_cur, d_measuredVCONN_I, model, isCCLineFlip,
                        ch16Curr, VCONN_Filter, slNo++, false, vconnpwrval);
                    result.VBus_PowerCalulation = result.dMeasure_Vbus_V * result.dMeasure_VBUS_crnt;
                    result.VCONN_PowerCalulation = result.dMeasure_VCONN_Volt * result.dMeasure_VCONN_crnt;
                }
               
            }
            catch (Exception ex)
            {
                // Any failure is only logged. Whatever row index has been reached so far is still
                // returned below.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            return portBGridRowIndex;
        }
        /// <summary>
        /// Sends a Request for one Port B source PDO and waits for the CC-line message count on
        /// Port B to change.
        /// </summary>
        private void SendPortBRequest(int pdoIndex, bool isConfigReqAfterPDC = false)
        {
            // The count is snapshotted before anything is sent, so VerifyChgInMsgCnt can detect
            // new messages relative to it.
            int i_listcount = objComm.m_StrmSrv.GetCCLineMsg_PortB.Count;


            SetPort_Communication(false);
            objComm.GetMsgCount((int)CCLineIndex.ForPortB);

            // Object positions are one-based, so PsIndex 0 requests position 1. The PDO current is
            // passed for both current arguments, and the giveback and capability-mismatch flags
            // come from the Port B settings.
            RequestMsgGrpCmdCfg(USbRegCode.RepeatMsg, (uint)(ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1),
            ModuleHelper.SourcePDOs_PortB[pdoIndex].Current, ModuleHelper.SourcePDOs_PortB[pdoIndex].Current, FwMsgCfgType.ADD_SNK_CAP,
            ModuleHelper.EnableGivebackflagPortB, ModuleHelper.EnableCapMismatchPortB, false, isConfigReqAfterPDC,
             Request_Cfg_Type.FIXED_VARIABLE_REQ);
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.SelTestMain, DateTime.Now.ToLongTimeString() + ": (Port-B): Tester Sent Request message {PDO# " + (ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1) + ", " + ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage + "V, " + ModuleHelper.SourcePDOs_PortB[pdoIndex].Current.ToString("#0.###") + "A} .");
            // Waits for the Port B message list to grow past the snapshot taken before the
            // request.
            objComm.VerifyChgInMsgCnt(10, 6, 8, i_listcount, CommunicationPORT.COMMPORT_B);
        }
        /// <summary>
        /// Runs the CC2 host power-capacity test and adds its results under cc2MainHostTestResult.
        /// The port count decides between the two-port flow and the Port A-only flow. The finally
        /// block resets the eloads and detaches Port B on every exit path, including the early
        /// returns.
        /// </summary>
        private void TBT_5_2_Power_Capacity_Host_CC2_Execution(TestCaseHelper.PDTestResult cc2MainHostTestResult, string testCaseEnum, string displayName)
        {
            // Declared outside the try so the catch block can still add a partly built result.
            TestCaseHelper.PDTestResult pdTestResult = null;
            try
            {
                // Four or more ports run the main Port A plus side Port B flow. Otherwise only
                // Port A is measured.
                if (ModuleHelper.TbtPortNo >= PortCount.Four_Port)
                {
                    PDMessage getReqMsg = null;
                    PDMessage getDataMsg = null;
                    PDMessage getDataMsgGoodCrc = null;
                    TestCaseHelper.PDTestResult pdVoltageValidationResult = null;
                    TestCaseHelper.PDTestResult pdoPortBCombinationTestResult = null;
                    pdTestResult = new TestCaseHelper.PDTestResult(displayName + "_CCLineFlip_MainPortA_SidePortB", "");
                    TestCaseHelper.PDTestResult pdTestResultPortB = new TestCaseHelper.PDTestResult(displayName + "_CCLineFlip_MainPortB_SidePortA", "");
                    int pdoIndex_PortA = 0;

                    int portAGridRowIndex = 0;
                    int portBGridRowIndex = 0;

                    int portB_Pre_Ehl = 0;
                    int portB_Post_Ehl = 0;
                    // Clears the flipped-line data lists so entries from an earlier run do not mix
                    // with this one.
                    ModuleHelper.objportAdatalst_CClineFlip.Clear();
                    ModuleHelper.objportBdatalst_CClineFlip.Clear();

                    // If the Port A contract fails, the method returns here, but the finally block
                    // still resets the eloads and detaches Port B.
                    TestCaseHelper.ReturnStatus rs = AttachPortA("", true, true, false);
                    if (rs.Status == false)
                    {
                        cc2MainHostTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        cc2MainHostTestResult.UpdateTestDesc("[Main]Port A: PD-Contract not negotiated", -1);
                        AddTestResult(pdTestResult, pdTestResult);
                        return;
                    }

                    // Port 1 is checked for a valid attach before the latest capabilities are
                    // loaded into the Port A PDO list.
                    if (m_multiPortHelper.Validate_DUT_Attach(cc2MainHostTestResult, 1, false))
                    {
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                        {
                            // Checks the maximum-PDO rule against both PDO lists, using Port A as
                            // the main port.
                            ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc2MainHostTestResult);
                            // Each DMM is initialized before its connection is opened, and each
                            // uses its own fixed resource string.
                            if (ModuleHelper.IsDmmEnable)
                            {
                                string usbdmm_1 = "USB0::0x2A8D::0x1401::MY57210661::0::INSTR";
                                string usbdmm_2 = "USB0::0x2A8D::0x1401::MY57224577::0::INSTR";

                                m_multiPortHelper.InitializeDMM_1();
                                m_multiPortHelper.OpenDMMConnection_1(usbdmm_1);

                                m_multiPortHelper.InitializeDMM_2();
                                m_multiPortHelper.OpenDMMConnection_2(usbdmm_2);
                            }
                            // Adds the host and device PDO rows for main Port A to the grid, and
                            // returns the updated row counter.
                            portB_Pre_Ehl = m_multiPortHelper.Update_Host_And_Device_MainPortA_PDOstoGrid(portB_Pre_Ehl, pdoIndex_PortA, true);
                            SetPort_Communication(true);
                            // For example, PsIndex 0 at 5 V and 3 A gives the name suffix
                            // _Port_A_PDO#1_5V_3A, because the #0.## format drops trailing zeros.
                            pdoPortBCombinationTestResult = new TestCaseHelper.PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[pdoIndex_PortA].PsIndex + 1) + "_" +
                                ModuleHelper.SourcePDOs_PortA[pdoIndex_PortA].Voltage.ToString("#0.##") + "V_" +
                                ModuleHelper.SourcePDOs_PortA[pdoIndex_PortA].Current.ToString("#0.##") + "A", "");
                            SendPortARequest(pdoIndex_PortA);
                            List<PDMessage> portAMsgLst = m_multiPortHelper.GetUpdatedMsgList(1);
                            // The Request is checked by object position only. The current is not
                            // validated here.
                            TestCaseHelper.ReturnStatus status = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(portAMsgLst, ModuleHelper.SourcePDOs_PortA[pdoIndex_PortA].PsIndex + 1, out getReqMsg, out getDataMsg, out getDataMsgGoodCrc);
                            if (status.Status)
                            {
                                // Applies a zero load first and then the full PDO current, so the
                                // load steps up before Port B is attached.
                                double crntLoad = 0.0;
                                ApplyLoadOnHostPortA(crntLoad, true);
                                crntLoad = ModuleHelper.SourcePDOs_PortA[pdoIndex_PortA].Current;
                                ApplyLoadOnHostPortA(crntLoad, true);

                                AttachPortB(displayName, true);
                                // Port 2 has to attach validly before the Port B PDOs are updated
                                // and the side-port checks run.
                                if (m_multiPortHelper.Validate_DUT_Attach(pdTestResult, 2, false))
                                {
                                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);
                                    if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                                    {
                                        // Checks the minimum-PDO rule, with the result attached to
                                        // pdTestResult.
                                        ModuleHelper.Validate_Thunderbolt_MinPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, pdTestResult);
                                        ExecuteAndValidateHostSidePortB(testCaseEnum, out getReqMsg, out getDataMsg, out pdVoltageValidationResult, ref portBGridRowIndex, ref portB_Post_Ehl, true);

                                        // The first Port A reading is taken at full load while the
                                        // side port is active.
                                        portAGridRowIndex = ReadLoadOnHostPortA(pdoPortBCombinationTestResult, portAGridRowIndex, pdoIndex_PortA, crntLoad, true, true);
                                        // Both loads are disabled, and the last eload command is
                                        // reported at zero current, before the second Port A
                                        // reading.
                                        DisableLoadInPortA_PortB(true, true);
                                        crntLoad = 0.0;
                                        m_multiPortHelper.GetLastEloadAssertionCommand(false, crntLoad, true);
                                        portAGridRowIndex = ReadLoadOnHostPortA(pdoPortBCombinationTestResult, portAGridRowIndex, pdoIndex_PortA, crntLoad, true, true);
                                        // Port B is read for PDO index 0 at zero current, so no
                                        // hardware-drop correction applies. Its rows go into the
                                        // side-port validation result.
                                        portBGridRowIndex = ReadLoadOnHostPortB(pdVoltageValidationResult, portBGridRowIndex, 0, 0, true, true);

                                    }
                                }
                                else
                                {
                                    pdTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    pdTestResult.UpdateTestDesc("[Side]Port B: PD-Contract not negotiated", -1);
                                }
                            }
                            else
                            {
                                // When no valid Request packet is found, the AMS sequence in the
                                // Port A message list is checked instead.
                                ValidateRequestAMS(portAMsgLst, pdoPortBCombinationTestResult, ModuleHelper.SourcePDOs_PortA[pdoIndex_PortA].PsIndex + 1);
                            }
                            // Both sub-results are added under pdTestResult, even when the Port B
                            // steps did not run.
                            AddTestResult(pdTestResult, pdoPortBCombinationTestResult);
                            AddTestResult(pdTestResult, pdVoltageValidationResult);
                        }
                        else
                        {
                            pdTestResult.UpdateTestDesc("Port A PDO list not updated. Please check capture", -1);
                            pdTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                    AddTestResult(cc2MainHostTestResult, pdTestResult);
                }
                else
                {
                    // In this flow the counter numbers the Port A grid rows.
                    int portBGridRowIndex = 0;
                    //Attach Port-A
                    m_multiPortHelper.ClearPDOCollections();
                    // Stored PDO collections are cleared before attaching, so capabilities from an
                    // earlier run are not reused.
                    TestCaseHelper.ReturnStatus rs = AttachPortA(displayName, false, true, false);

                    if (rs.Status == false)
                    {
                        cc2MainHostTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        cc2MainHostTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated", -1);
                        return;
                    }

                    if (m_multiPortHelper.Validate_DUT_Attach(cc2MainHostTestResult, 1, false))
                    {
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);
                        m_multiPortHelper.UpdatedPDOtoGrid(false, true);

                        // An empty PDO list after the update fails the test and returns, and the
                        // finally block still runs the cleanup.
                        if (ModuleHelper.SourcePDOs_PortA.Count == 0)
                        {
                            cc2MainHostTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            cc2MainHostTestResult.UpdateTestDesc("Port A: UUT couldn't sent 5V@3A", -1);
                            return;
                        }

                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc2MainHostTestResult);
                        
                        // The filtered Port A channel set is chosen once and reused for both the
                        // zero-load and full-load readings.
                        List<LSADC_Channel> portA_FilteredChannels = m_multiPortHelper.GetFilteredChannels(false, true);

                        double d_measuredVbus_V = 0.0;
                        double d_measuredVCONN_V = 0.0;
                        double d_measuredVbus_cur = 0.0;
                        double d_measuredVCONN_I = 0.0;
                        USB_PDModule.TBT.TBTADCModel model = new USB_PDModule.TBT.TBTADCModel();
                        PDMessage getReqMsg = null;
                        PDMessage getDataMsg = null;
                        PDMessage getDataMsgGoodCrc = null;
                        int pdoIndex = 0;
                        // Only the first PDO (index 0) is exercised in this flow.
                        TestCaseHelper.PDTestResult pdoPortACombinationTestResult = new TestCaseHelper.PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1) + "_" +
                                ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage.ToString("#0.##") + "V_" +
                                ModuleHelper.SourcePDOs_PortA[pdoIndex].Current.ToString("#0.##") + "A", "");
                        //Send Request
                        objComm.GetMsgCount((int)CCLineIndex.ForPortA);
                        // The Request goes straight through the tester with the first PDO's
                        // current. A fixed 8000 ms wait follows instead of a message-count check.
                        objtester.RequestPacketSetting(USbRegCode.RepeatMsg, (uint)(ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1), ModuleHelper.SourcePDOs_PortA[pdoIndex].Current,
                            ModuleHelper.SourcePDOs_PortA[pdoIndex].Current, ModuleHelper.EnableGivebackflagPortA, ModuleHelper.EnableCapMismatchPortA, false, false,
                            Request_Cfg_Type.FIXED_VARIABLE_REQ);
                        objComm.WaitFor(8000);
                        List<PDMessage> portAMsgLst = m_multiPortHelper.GetUpdatedMsgList(1);
                        // Unlike the four-port flow, this check passes the PDO current into the
                        // Request validation.
                        TestCaseHelper.ReturnStatus status = objComm.objHelper.GetRequestPacket(portAMsgLst, ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1, ModuleHelper.SourcePDOs_PortA[pdoIndex].Current, 0, out getReqMsg, out getDataMsg, out getDataMsgGoodCrc);
                        if (status.Status)
                        {
                            // Records the eload command index and timestamp against the captured
                            // data message before any load is applied.
                            m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(getDataMsg, 0);

                            double crntLoad = 0.0;
                            double hwDropAdcThreshold = 0.0;
                            double d_measuredVbus_Curr_DP = 0.0;
                            double d_measuredVCONN_I_DP = 0.0;
                            // First step: the eload is configured at 0 A, and the code waits
                            // eLoadDuration before reading, so the reading reflects the settled
                            // load.
                            m_multiPortHelper.EloadConfiguration_PortA(true, crntLoad);
                            objComm.WaitFor(eLoadDuration);
                            m_multiPortHelper.GetLastEloadAssertionCommand(true, crntLoad);
                            m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(portA_FilteredChannels, iMovFilter, true), out d_measuredVbus_V, out d_measuredVCONN_V, out d_measuredVbus_cur, out d_measuredVCONN_I, model);
                            // At zero load the drop threshold stays 0.0. Both corrections use the
                            // upstream and source-side channels, with the flip flag set to true.
                            d_measuredVbus_V = m_multiPortHelper.AddHWDrop(d_measuredVbus_V, crntLoad, hwDropAdcThreshold, LSADC_Channel.AC18_UPSTREAM_PORT_V, LSADC_Channel.AC0_UPSTREAM_PORT_I, true, false);
                            d_measuredVbus_cur = m_multiPortHelper.AddHWDrop(d_measuredVbus_cur, crntLoad, hwDropAdcThreshold, LSADC_Channel.AC5_SOURCE_EXTERNAL_VCONN_V, LSADC_Channel.AC2_SOURCE_VCONN_I, true, false);
                            // PreValidate is given zero current for this zero-load reading.
                            TbtMeasurementsUpdate result = m_multiPortHelper.PreValidate(portBGridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage,
                        0.0, d_measuredVbus_V, d_measuredVCONN_V, d_measuredVbus_cur, d_measuredVCONN_I, true, 0.0, 0.0, slNo, true);

                            ManualDMMRead(result, ref measuredSrc, vconnVoltage, portBGridRowIndex, d_measuredVbus_V, d_measuredVCONN_V,
                                d_measuredVbus_cur, d_measuredVCONN_I, pdoIndex, crntLoad, hwDropAdcThreshold, false, true, ref d_measuredVbus_Curr_DP, ref d_measuredVCONN_I_DP);
                            // The DMM values replace the VBUS voltage and VBUS current slots,
                            // exactly as in the Port B read.
                            if (isDMMWrite)
                            {
                                result = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portBGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, 0.0,
                            d_measuredVbus_Curr_DP, d_measuredVCONN_V, d_measuredVCONN_I_DP, d_measuredVCONN_I, model, true, 0.0, 0.0, slNo++, isDMMWrite, true);
                                WriteDMMData(result, d_measuredVbus_Curr_DP, d_measuredVCONN_I_DP);
                            }
                            else
                            {
                                m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portBGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, 0.0,
                                    d_measuredVbus_V, d_measuredVCONN_V, d_measuredVbus_cur, d_measuredVCONN_I, model, true, 0.0, 0.0, slNo++, false, true);
                                result.VBus_PowerCalulation = result.dMeasure_Vbus_V * result.dMeasure_VBUS_crnt;
                                result.VCONN_PowerCalulation = result.dMeasure_VCONN_Volt * result.dMeasure_VCONN_crnt;
                            }
                            // The DMM outputs go to the row just written. For example, writing row
                            // 0 advances the index to 1, so rowindx is 0.
                            if (ModuleHelper.IsDmmEnable == true)
                            {
                                int rowindx = portBGridRowIndex - 1;
                                double VBUS_DMM_Out = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                double VCONN_DMM_Out = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                m_multiPortHelper.UpdateDMM_To_Tbt_1(VBUS_DMM_Out, rowindx, iPortAInd, true, "C2");
                                m_multiPortHelper.UpdateDMM_To_Tbt_2(VCONN_DMM_Out, rowindx, iPortAInd, true, "C2");
                            }

                            // Second step: the full PDO current is applied, and the 0.3 drop
                            // threshold is used for this reading.
                            crntLoad = ModuleHelper.SourcePDOs_PortA[pdoIndex].Current;
                            hwDropAdcThreshold = 0.3;
                            d_measuredVbus_Curr_DP = 0.0;
                            d_measuredVCONN_I_DP = 0.0;
                            m_multiPortHelper.EloadConfiguration_PortA(true, crntLoad);
                            objComm.WaitFor(eLoadDuration);
                            m_multiPortHelper.GetLastEloadAssertionCommand(true, crntLoad);
                            m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(portA_FilteredChannels, iMovFilter, true), out d_measuredVbus_V, out d_measuredVCONN_V, out d_measuredVbus_cur, out d_measuredVCONN_I, model);
                            d_measuredVbus_V = m_multiPortHelper.AddHWDrop(d_measuredVbus_V, crntLoad, hwDropAdcThreshold, LSADC_Channel.AC18_UPSTREAM_PORT_V, LSADC_Channel.AC0_UPSTREAM_PORT_I, true, false);
                            d_measuredVbus_cur = m_multiPortHelper.AddHWDrop(d_measuredVbus_cur, crntLoad, hwDropAdcThreshold, LSADC_Channel.AC5_SOURCE_EXTERNAL_VCONN_V, LSADC_Channel.AC2_SOURCE_VCONN_I, true, false);
                            // This reading is validated against the PDO current rather than zero.
                            result = m_multiPortHelper.PreValidate(portBGridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage,
                                ModuleHelper.SourcePDOs_PortA[pdoIndex].Current, d_measuredVbus_V, d_measuredVCONN_V, d_measuredVbus_cur, d_measuredVCONN_I, true, 0.0, 0.0, slNo, true);
                            ManualDMMRead(result, ref measuredSrc, vconnVoltage, portBGridRowIndex, d_measuredVbus_V, d_measuredVCONN_V,
                            d_measuredVbus_cur, d_measuredVCONN_I, pdoIndex, crntLoad, hwDropAdcThreshold, false, true, ref d_measuredVbus_Curr_DP, ref d_measuredVCONN_I_DP);
                            if (isDMMWrite)//Apply DMM values
                            {
                                result = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portBGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage,
                            ModuleHelper.SourcePDOs_PortA[pdoIndex].Current, d_measuredVbus_Curr_DP, d_measuredVCONN_V, d_measuredVCONN_I_DP,
                            d_measuredVCONN_I, model, true, 0.0, 0.0, slNo++, isDMMWrite, true);
                                WriteDMMData(result, d_measuredVbus_Curr_DP, d_measuredVCONN_I_DP);
                            }
                            else
                            {
                                m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portBGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage,
                             ModuleHelper.SourcePDOs_PortA[pdoIndex].Current, d_measuredVbus_V, d_measuredVCONN_V, d_measuredVbus_cur,
                             d_measuredVCONN_I, model, true, 0.0, 0.0, slNo++, false, true);
                                result.VBus_PowerCalulation = result.dMeasure_Vbus_V * result.dMeasure_VBUS_crnt;
                                result.VCONN_PowerCalulation = result.dMeasure_VCONN_Volt * result.dMeasure_VCONN_crnt;
                            }
                            if (ModuleHelper.IsDmmEnable == true)
                            {
                                int rowindx = portBGridRowIndex - 1;
                                double VBUS_DMM_Out = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                double VCONN_DMM_Out = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                m_multiPortHelper.UpdateDMM_To_Tbt_1(VBUS_DMM_Out, rowindx, iPortAInd, true, "C2");
                                m_multiPortHelper.UpdateDMM_To_Tbt_2(VCONN_DMM_Out, rowindx, iPortAInd, true, "C2");
                            }
                        }
                        else
                        {
                            // A failed Request still uses up one row, so the row numbering stays
                            // aligned.
                            portBGridRowIndex++;
                            pdoPortACombinationTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            pdoPortACombinationTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated", -1);
                        }
                        // The eload enable flag passed with 0 A depends on the application type.
                        if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2_TBT3)
                        {
                            m_multiPortHelper.EloadConfiguration_PortA(true, 0);
                        }
                        else
                        {
                            m_multiPortHelper.EloadConfiguration_PortA(false, 0);
                        }
                        // The Port A result is added whether the Request succeeded or failed.
                        AddTestResult(cc2MainHostTestResult, pdoPortACombinationTestResult);
                    }
                }
                }
            catch(Exception ex)
            {
                // Clears the CC1 Ra flag, adds pdTestResult if it was created, and marks the whole
                // test failed.
                objComm.EnableRa_CC1 = false;
                if (pdTestResult != null)
                    AddTestResult(cc2MainHostTestResult, pdTestResult);
                cc2MainHostTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                cc2MainHostTestResult.UpdateTestDesc("Test aborted due to an unexpected error", -1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SelTestMain, "TBTPwrtesting-> TBT_5_2_Power_Capacity_for_Device_CC1Vconn()" + ex.ToString());
            }
            finally
            {
                // For this application type, the eload is disabled once under each communication
                // setting, with a 500 ms wait after each, before Port B is detached.
                if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2_TBT3)
                {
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
                    // Otherwise eload channels 1 and 3 are reset first. With four or more ports,
                    // channels 4 and 2 are also reset while CommPORT points to Port B.
                    objtester.ConfigEload(1, 0, false, 0, false);
                    objtester.ConfigEload(3, 0, false, 0, false);

                    if (ModuleHelper.TbtPortNo >= PortCount.Four_Port)
                    {
                        PD_Controller.CommPORT = CommunicationPORT.COMMPORT_B;
                        objtester.ConfigEload(4, 0, false, 0, false);
                        objtester.ConfigEload(2, 0, false, 0, false);
                        // CommPORT is restored to Port A so later calls are not left targeting
                        // Port B.
                        PD_Controller.CommPORT = CommunicationPORT.COMMPORT_A;
                    }
                    objComm.EnableRa_CC1 = false;
                    m_multiPortHelper.SimulateDetach_PortB();
                    PD_Controller.CommPORT = CommunicationPORT.COMMPORT_A;
                    // After the detach, the controller is configured for USB4 mode entry, and the
                    // eload is disabled last.
                    objtester.SetControllerConfiguration(ControllerConfigEnum.TBT_ENTER_USB4_MODE);
                    objtester.ConfigEload(false);
                }
            }
        }
        /// <summary>
        /// Send EPR Message Request
        /// </summary>
        /// <param name="EPRSrcCap">EPR Src Cap Message</param>
        /// <param name="pdoIndex">Index to Select PDO</param>
        public void Send_EPRRequest(PDMessage EPRSrcCap, int pdoIndex, bool isSWConfig = false, bool IsPPS = false)
        {
            #region Request
            // Reads the supply type and current fields of the PDO at index pdoIndex. pdoIndex is both the list
            // index and the object position.
            PDOElement Supply = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.PowerSupplyType);
            // The peak-current field decides whether a fixed-supply request data object is added.
            PDOElement RequestBlock = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.PeakCurrent, "");
            // The maximum-current field supplies both values passed to
            // AddFixedVariableRequestDataObj.
            PDOElement PDP = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MaximumCurrent, "");
            PDOElement APDO_IO_W = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MaximumCurrent, "");
            // Here the object position is pdoIndex itself, not PsIndex plus one as in
            // SendPortBRequest.
            uint ObjPos = (uint)pdoIndex;
            PowerSupplyType supplyType = UsbPDHelper.GetSupplyType(Supply.ParamValue);
            NorveVo.RequestMessage reqMsg = new NorveVo.RequestMessage(true);
            // Only a fixed-supply PDO with a peak-current decimal value of at least 1 gets a
            // request data object. Other supply types only get the raw PDO added below.
            if (supplyType == PowerSupplyType.FixedSupplyPDO)
            {
                if (RequestBlock.DecValue < 1)
                {

                }
                else
                {
                    // Builds the request data object from the maximum-current values at object
                    // position ObjPos.
                    reqMsg.AddFixedVariableRequestDataObj(APDO_IO_W.ParamValue, PDP.ParamValue, ObjPos);
                }
            }

            // Index 0 sends nothing. Only pdoIndex > 0 produces a message.
            if (pdoIndex > 0)
            {
                // The raw source PDO is appended after any request object. The message is then
                // sent through the EPR tester, and isSWConfig is passed through.
                reqMsg.m_ReqMsgPowerDataObject.Add(EPRSrcCap.PdoList[pdoIndex].PdoRawData);
                c2EprObjTester.SendEPRRequestMessage(reqMsg, isSWConfig);
            }
            #endregion
        }
        /// <summary>
        /// Builds the same EPR Request as Send_EPRRequest, but frames it as header bytes plus data
        /// bytes and passes them to the tester's configuration call.
        /// </summary>
        public void EPRRequestConfig(PDMessage EPRSrcCap, int pdoIndex)
        {
            #region Request
            PDOElement Supply = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.PowerSupplyType);
            PDOElement RequestBlock = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.PeakCurrent, "");
            PDOElement PDP = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MaximumCurrent, "");
            PDOElement APDO_IO_W = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MaximumCurrent, "");
            uint ObjPos = (uint)pdoIndex;
            // The supply type is decoded from the PDO's supply-type field and picks the
            // fixed-supply branch below.
            PowerSupplyType supplyType = UsbPDHelper.GetSupplyType(Supply.ParamValue);
            NorveVo.RequestMessage reqMsg = new NorveVo.RequestMessage(true);
            // As in Send_EPRRequest, a request data object is added only for a fixed-supply PDO
            // whose peak-current value is at least 1.
            if (supplyType == PowerSupplyType.FixedSupplyPDO)
            {
                if (RequestBlock.DecValue < 1)
                {

                }
                else
                {
                    reqMsg.AddFixedVariableRequestDataObj(APDO_IO_W.ParamValue, PDP.ParamValue, ObjPos);
                }
            }

            // Index 0 builds and sends nothing, matching Send_EPRRequest.
            if (pdoIndex > 0)
            {
                reqMsg.m_ReqMsgPowerDataObject.Add(EPRSrcCap.PdoList[pdoIndex].PdoRawData);
                // The header declares an EPR_Request from a Sink/UFP at revision 3.0 with one data
                // object per entry, normally the request object plus the appended PDO copy.
                List<byte> uPktHeaderRequestMessage = UsbPDHelper.GetPktHeader(MsgType.EPR_Request, Port_Power_Role.Sink, PD_PORT_Type.UFP, false, (byte)reqMsg.m_ReqMsgPowerDataObject.Count, SpecRevision.Revision_3P0);
                // The request's data objects are converted to a byte list for the configuration
                // call.
                List<byte> uBytePDODataRequest = UsbPDHelper.ConvertUNITtoBYTE(reqMsg.GetByteData());
                // Sends the header and data bytes, built for the given PDO, as the EPR Request
                // configuration.
                objtester.Send_EPR_Request_Configuration(1, false, 1, uPktHeaderRequestMessage, uBytePDODataRequest);
            }
            #endregion
        }
    }
}
