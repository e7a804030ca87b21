/*
 * Drives one device-side USB PD request on port A or port B, loads the port, reads back VBUS and
 * VCONN, and records the results in the grid. The ExecuteAndValidateDeviceSide methods select the
 * port with SetPort_Communication, write the PDOs to the grid and send a request for PDO index 0.
 * If the exchange is accepted, they timestamp the measurement, apply zero load and then the PDO
 * current, release the eload assertion and call the matching ReadLoadOnDevicePort method.
 * SwapTBTMeasurementInTable reorders the shared ModuleHelper measurement lists in place.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.TBT;
using System.Windows;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Management;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Function used for Load aplying and Measurement for all source type test cases 
        /// </summary>
        private int ReadLoadOnDevicePortA(TestCaseHelper.PDTestResult pdoPortACombinationTestResult, int portAGridRowIndex, int pdoIndex,  double portACur, bool isCCLineFlip = false)
        {
            // Any exception is logged and the method still returns portAGridRowIndex as it stands
            // at that point, so the caller keeps going with whatever rows were already written.
            try
            {
                // The port A execute path also passes true here and the port B path passes false,
                // so this call has to match the port being read.
                SetPort_Communication(true);
                double dVBUS = 0, dVCONN = 0, dMeasuredCrnt = 0, dMeasuredVCONNCrnt = 0;
                USB_PDModule.TBT.TBTADCModel objADCModel = new USB_PDModule.TBT.TBTADCModel();
                double iVBUSRxErrCnt = 0, iVCONNErrCnt = 0, dVCONNFromBRIVATRA = 0, dMeasuredCrntFromBRIVATRA = 0, _dExpected = 0, _dCapVol = 0;
                List<AppFrameWork.LSADC_Channel> AdcPsmiReadChannels = null;
                // The second flag to GetFilteredChannels follows isCCLineFlip, so a flipped plug
                // reads a different ADC channel set.
                if (isCCLineFlip)
                    AdcPsmiReadChannels = m_multiPortHelper.GetFilteredChannels(false, true);
                else
                    AdcPsmiReadChannels = m_multiPortHelper.GetFilteredChannels(false, false);
                // A positive load current takes the corrected path with a 0.300 value passed to
                // AddHWDrop. Zero or negative current keeps the raw ADC readings and passes 0.000
                // on to ManualDMMRead.
                if (portACur > 0)
                {
                    _dExpected = portACur;
                    _dCapVol = 0.300;
                    // The chosen channels go through MovingAvgFilter with iMovFilter before being
                    // split into the out values. The error counters start at zero and are filled
                    // by ref.
                    m_multiPortHelper.TBTNewReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(AdcPsmiReadChannels, iMovFilter, true, false), out dVBUS, out dMeasuredCrnt, out dVCONN, out dMeasuredVCONNCrnt, ref iVBUSRxErrCnt, ref iVCONNErrCnt, isCCLineFlip);
                    // Adjusts the raw VBUS reading using the expected load current and the 0.300
                    // value, paired with the VBUS voltage and 5V0 input channels.
                    dVBUS = m_multiPortHelper.AddHWDrop(dVBUS, _dExpected, _dCapVol, LSADC_Channel.ADC_VBUS_VOLT, LSADC_Channel.ADC_VIN_PP_5V0, isCCLineFlip, true);
                    // The VCONN correction uses CC1 with the VBUS current-sense channel when
                    // flipped, and CC2 with the VCONN current-sense channel otherwise.
                    if (isCCLineFlip)
                        dVCONN = m_multiPortHelper.AddHWDrop(dVCONN, _dExpected, _dCapVol, LSADC_Channel.ADC_CC1, LSADC_Channel.ADC_VBUS_CRNT_CSA, isCCLineFlip, true);
                    else
                        dVCONN = m_multiPortHelper.AddHWDrop(dVCONN, _dExpected, _dCapVol, LSADC_Channel.ADC_CC2, LSADC_Channel.ADC_VCONN_CRNT_CSA, isCCLineFlip, true);
                    // Built from the pre-increment row index, so it describes the same row that
                    // UpdateVBUS_VCONNGridCell writes next.
                    TbtMeasurementsUpdate obj = m_multiPortHelper.PreValidate(portAGridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, dVBUS, dMeasuredCrnt, dVCONN, dMeasuredVCONNCrnt, isCCLineFlip, iVBUSRxErrCnt, iVCONNErrCnt, 0, true);
                    // ManualDMMRead fills dVCONNFromBRIVATRA and dMeasuredCrntFromBRIVATRA by ref.
                    // These two values are used only in the isDMMWrite branch.
                    ManualDMMRead(obj, ref measuredSrc, vconnVoltage, portAGridRowIndex, dVBUS, dMeasuredCrnt, dVCONN, dMeasuredVCONNCrnt, pdoIndex, _dExpected, _dCapVol, false, isCCLineFlip, ref dVCONNFromBRIVATRA, ref dMeasuredCrntFromBRIVATRA);

                    // Exact double comparison, so only a PDO whose voltage is stored as exactly
                    // 5.0 updates Ivconn_min_portA.
                    if (ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage == 5.0)
                        m_multiPortHelper.Ivconn_min_portA = dMeasuredVCONNCrnt;

                    // In the DMM branch, the ManualDMMRead values go in the third and fifth
                    // measurement argument positions, where the other branch passes dVBUS and
                    // dVCONN. obj is then replaced by the returned update.
                    if (isDMMWrite)
                    {
                        // The post-increment writes the current row and advances the index. For
                        // example, a call starting at row 4 returns 5. slNo++ numbers the rows the
                        // same way.
                        obj = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portAGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, dVCONNFromBRIVATRA, dMeasuredCrnt, dMeasuredCrntFromBRIVATRA, dMeasuredVCONNCrnt, objADCModel, isCCLineFlip, iVBUSRxErrCnt, iVCONNErrCnt, slNo++, isDMMWrite, true);
                        WriteDMMData(obj, dVCONNFromBRIVATRA, dMeasuredCrntFromBRIVATRA);
                    }
                    else
                    {
                        // The return value is discarded, so the power figures below are set on the
                        // PreValidate object. For example, 5.0 V × 3.0 A gives
                        // VBus_PowerCalulation = 15.
                        m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portAGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, dVBUS, dMeasuredCrnt, dVCONN, dMeasuredVCONNCrnt, objADCModel, isCCLineFlip, iVBUSRxErrCnt, iVCONNErrCnt, slNo++, false, true);
                        obj.VBus_PowerCalulation = obj.dMeasure_Vbus_V * obj.dMeasure_VBUS_crnt;
                        obj.VCONN_PowerCalulation = obj.dMeasure_VCONN_Volt * obj.dMeasure_VCONN_crnt;

                    }
                }
                else
                {
                    _dExpected = portACur;
                    _dCapVol = 0.000;
                    // Same read as the loaded branch, but AddHWDrop is not applied, so the grid
                    // gets the filtered raw values.
                    m_multiPortHelper.TBTNewReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(AdcPsmiReadChannels, iMovFilter, true, false), out dVBUS, out dMeasuredCrnt, out dVCONN, out dMeasuredVCONNCrnt, ref iVBUSRxErrCnt, ref iVCONNErrCnt, isCCLineFlip);
                    TbtMeasurementsUpdate measurement = m_multiPortHelper.PreValidate(portAGridRowIndex, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, dVBUS, dMeasuredCrnt, dVCONN, dMeasuredVCONNCrnt, isCCLineFlip, iVBUSRxErrCnt, iVCONNErrCnt, 0, true);
                    ManualDMMRead(measurement, ref measuredSrc, vconnVoltage, portAGridRowIndex, dVBUS, dMeasuredCrnt, dVCONN, dMeasuredVCONNCrnt, pdoIndex, _dExpected, _dCapVol, false, isCCLineFlip, ref dVCONNFromBRIVATRA, ref dMeasuredCrntFromBRIVATRA);

                    if (isDMMWrite)
                    {
                        measurement = m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portAGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, dVCONNFromBRIVATRA, dMeasuredCrnt, dMeasuredCrntFromBRIVATRA, dMeasuredVCONNCrnt, objADCModel, isCCLineFlip, iVBUSRxErrCnt, iVCONNErrCnt, slNo++, isDMMWrite, true);
                        WriteDMMData(measurement, dVCONNFromBRIVATRA, dMeasuredCrntFromBRIVATRA);
                    }
                    else
                    {
                        m_multiPortHelper.UpdateVBUS_VCONNGridCell(pdoPortACombinationTestResult, portAGridRowIndex++, iPortAInd, ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage, portACur, dVBUS, dMeasuredCrnt, dVCONN, dMeasuredVCONNCrnt, objADCModel, isCCLineFlip, iVBUSRxErrCnt, iVCONNErrCnt, slNo++, false, true);
                        measurement.VBus_PowerCalulation = measurement.dMeasure_Vbus_V * measurement.dMeasure_VBUS_crnt;
                        measurement.VCONN_PowerCalulation = measurement.dMeasure_VCONN_Volt * measurement.dMeasure_VCONN_crnt;

                    }
                }
            }
            catch (Exception Ex)
            {

                // The logged label names ApplyLoadOnPortA even though this is the read method, so
                // search the log for that text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleOutput, "ApplyLoadOnPortA()" + Ex);
            }

            // The row index is advanced once per call on success, and the caller stores it for the
            // next read.
            return portAGridRowIndex;
        }


        /// <summary>
        /// The out test result is always created. portBGridRowIndex is advanced through
        /// ReadLoadOnDevicePortB only on success, and rowIndexPortB comes from the grid PDO writer.
        /// </summary>
        private void ExecuteAndValidateDeviceSidePortB(string testCaseEnum, out PDMessage reqMsg, out PDMessage accMsg, out TestCaseHelper.PDTestResult pdoPortBCombinationTestResult, ref int portBGridRowIndex, ref int rowIndexPortB, bool isCCLineFlip = false, bool SkipDefaultLoad = false)
        {
            SetPort_Communication(false);
            // Writes the host and device PDOs starting at rowIndexPortB and returns the next free
            // row.
            rowIndexPortB = m_multiPortHelper.Update_Host_And_Device_SidePortB_PDOstoGrid(rowIndexPortB, 0, isCCLineFlip);
            int pdoIndex = 0;
            // Names the result from PDO 0. For example, "TC1" with PsIndex 0, 5 V and 3 A gives
            // "TC1_Port_B_PDO#1_5V_3A", because "#0.##" drops trailing zeros and 1.50 prints as
            // "1.5".
            pdoPortBCombinationTestResult = new TestCaseHelper.PDTestResult(testCaseEnum + "_Port_B_PDO#" + (ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortB[pdoIndex].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortB[pdoIndex].Current.ToString("#0.##") + "A", "");
            // Only PDO index 0 is requested. The PsIndex + 1 values are the object positions used
            // in the name and in validation.
            SendPortBRequest(pdoIndex, false);
            // Port B waits here before collecting messages, while the port A path reads its
            // message list straight after sending.
            objComm.WaitFor(5000);
            // Port B asks for list 2 and port A for list 1.
            List<PDMessage> msgList = m_multiPortHelper.GetUpdatedMsgList(2);
            // The request and accept are checked without validating current. reqMsg and accMsg are
            // filled by this call on both outcomes.
            ReturnStatus pdStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(msgList, ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1, out reqMsg, out accMsg);
            // The accept message is used as the measurement timestamp reference for port B, while
            // port A uses PS_RDY.
            if (pdStatus.Status)
            {
                //updating commmand index and timestamp to measurement class
                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(accMsg, 0);

                double pdovalue = 0.0; // set current to 0 and wait to avoid Auto-Switching dip
                // Loading 0 A for 100 first and only then the PDO current avoids the
                // auto-switching dip. The target is then held for eLoadDuration.
                ApplyLoadOnDevicePortB(pdovalue, isCCLineFlip, 100);
                pdovalue = ModuleHelper.SourcePDOs_PortB[pdoIndex].Current; // set to required load                

                ApplyLoadOnDevicePortB(pdovalue, isCCLineFlip, eLoadDuration); // Load application time

                //unblock any 'ELoadAssertionAccepted' command 
                m_multiPortHelper.GetLastEloadAssertionCommand(false, pdovalue, true);

                // The load current just applied becomes the expected current, so a 0 A PDO takes
                // the uncorrected read path.
                portBGridRowIndex = ReadLoadOnDevicePortB(pdoPortBCombinationTestResult, portBGridRowIndex, pdoIndex, pdovalue, isCCLineFlip);
                
            }
            else
            {
                // On a failed exchange no load is applied and nothing is measured. The messages
                // are checked as an AMS case against the same object position.
                ValidateRequestAMS(msgList, pdoPortBCombinationTestResult, ModuleHelper.SourcePDOs_PortB[pdoIndex].PsIndex + 1);
            }
          
        }


        /// <summary>
        /// Mirrors the port B method, but also returns psRdyMsg, passes 0.3 to the grid writer,
        /// reads message list 1 and does not wait before reading.
        /// </summary>
        private void ExecuteAndValidateDeviceSidePortA(string testCaseEnum, out PDMessage reqMsg, out PDMessage accMsg, out PDMessage psRdyMsg, out TestCaseHelper.PDTestResult pdoPortACombinationTestResult, ref int portAGridRowIndex, ref int rowIndexPortA, bool isCCLineFlip = false)
        {
            SetPort_Communication(true);
            // Port A gets an extra 0.3 argument that the port B grid writer does not take.
            rowIndexPortA = m_multiPortHelper.Update_Host_And_Device_SidePortA_PDOstoGrid(rowIndexPortA, 0, isCCLineFlip, 0.3);
            int pdoIndex = 0;
            pdoPortACombinationTestResult = new TestCaseHelper.PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortA[pdoIndex].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[pdoIndex].Current.ToString("#0.##") + "A", "");
            SendPortARequest(pdoIndex);
            List<PDMessage> msgList = m_multiPortHelper.GetUpdatedMsgList(1);
            ReturnStatus pdStatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(msgList, ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1, out reqMsg, out accMsg, out psRdyMsg);
            if (pdStatus.Status)
            {
                //updating commmand index and timestamp to measurement class
                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(psRdyMsg, 0);

                double pdovalue = 0.0; // set current to 0 and wait to avoid Auto-Switching dip
                // Same zero-then-target sequence as port B, so the dip is avoided before the
                // measured load period.
                ApplyLoadOnDevicePortA(pdovalue, isCCLineFlip, 100);
                pdovalue = ModuleHelper.SourcePDOs_PortA[pdoIndex].Current; // set to required load
                ApplyLoadOnDevicePortA(pdovalue, isCCLineFlip, eLoadDuration); // Load application time

                //unblock any 'ELoadAssertionAccepted' command 
                m_multiPortHelper.GetLastEloadAssertionCommand(true, pdovalue, true);

                // The returned row index is what the caller must reuse for the next port A row.
                portAGridRowIndex = ReadLoadOnDevicePortA(pdoPortACombinationTestResult, portAGridRowIndex, pdoIndex, pdovalue, isCCLineFlip);
                
            }
            else
            {
                // reqMsg, accMsg and psRdyMsg keep whatever the request check set when the
                // exchange fails.
                ValidateRequestAMS(msgList, pdoPortACombinationTestResult, ModuleHelper.SourcePDOs_PortA[pdoIndex].PsIndex + 1);
            }
          
        }


        /// <summary>
        /// Swaps adjacent pairs in both the port A and port B measurement lists. isCC1Line true
        /// picks objportAdatalst and objportBdatalst, and false picks the _CClineFlip lists.
        /// </summary>
        private void SwapTBTMeasurementInTable(bool isCC1Line)
        {
            try
            {
                // Ports below PORT_3 keep their lists unchanged.
                if (ModuleHelper.TbtPortNo < TBTPortNo.PORT_3)
                    return;

                if (isCC1Line)
                {
                    List<USB_PDModule.TBT.TbtMeasurementsUpdate> lstSwapportAdatalst = new List<USB_PDModule.TBT.TbtMeasurementsUpdate>();
                    List<USB_PDModule.TBT.TbtMeasurementsUpdate> lstSwapportBdatalst = new List<USB_PDModule.TBT.TbtMeasurementsUpdate>();

                    // Example: [a,b,c,d,e] becomes [b,a,d,c,e]. Each pair is reversed and an odd
                    // last element stays at the end. An empty list stays empty.
                    for (int i = 0; i < ModuleHelper.objportAdatalst.Count; i += 2)
                    {
                        if (ModuleHelper.objportAdatalst.Count > 1)
                        {
                            // At an odd tail, i + 1 is out of range, so only element i is added.
                            if (i + 1 < ModuleHelper.objportAdatalst.Count)
                                lstSwapportAdatalst.Add(ModuleHelper.objportAdatalst[i + 1]);
                            lstSwapportAdatalst.Add(ModuleHelper.objportAdatalst[i]);
                        }
                        else
                        {
                            // A single-element list is copied unchanged and the loop stops.
                            lstSwapportAdatalst.Clear();
                            lstSwapportAdatalst.AddRange(ModuleHelper.objportAdatalst);
                            break;
                        }                        
                    }
                    for (int i = 0; i < ModuleHelper.objportBdatalst.Count; i += 2)
                    {
                        if (ModuleHelper.objportBdatalst.Count > 1)
                        {
                            if (i + 1 < ModuleHelper.objportBdatalst.Count)
                                lstSwapportBdatalst.Add(ModuleHelper.objportBdatalst[i + 1]);
                            lstSwapportBdatalst.Add(ModuleHelper.objportBdatalst[i]);
                        }
                        else
                        {
                            lstSwapportBdatalst.Clear();
                            lstSwapportBdatalst.AddRange(ModuleHelper.objportBdatalst);
                            break;
                        }
                    }
                    // The lists are refilled in place rather than reassigned, so any code holding
                    // these ModuleHelper list instances sees the new order.
                    ModuleHelper.objportAdatalst.Clear();
                    ModuleHelper.objportAdatalst.AddRange(lstSwapportAdatalst);
                    ModuleHelper.objportBdatalst.Clear();
                    ModuleHelper.objportBdatalst.AddRange(lstSwapportBdatalst);
                }
                else
                {
                    List<USB_PDModule.TBT.TbtMeasurementsUpdate> lstSwapportAdatalst = new List<USB_PDModule.TBT.TbtMeasurementsUpdate>();
                    List<USB_PDModule.TBT.TbtMeasurementsUpdate> lstSwapportBdatalst = new List<USB_PDModule.TBT.TbtMeasurementsUpdate>();

                    // Same pairwise swap as above, applied to the CC-line-flip lists.
                    for (int i = 0; i < ModuleHelper.objportAdatalst_CClineFlip.Count; i += 2)
                    {
                        if (ModuleHelper.objportAdatalst_CClineFlip.Count > 1)
                        {
                            if (i + 1 < ModuleHelper.objportAdatalst_CClineFlip.Count)
                                lstSwapportAdatalst.Add(ModuleHelper.objportAdatalst_CClineFlip[i + 1]);
                            lstSwapportAdatalst.Add(ModuleHelper.objportAdatalst_CClineFlip[i]);
                        }
                        else
                        {
                            lstSwapportAdatalst.Clear();
                            lstSwapportAdatalst.AddRange(ModuleHelper.objportAdatalst_CClineFlip);
                            break;
                        }
                    }
                    for (int i = 0; i < ModuleHelper.objportBdatalst_CClineFlip.Count; i += 2)
                    {
                        if (ModuleHelper.objportBdatalst_CClineFlip.Count > 1)
                        {
                            if (i + 1 < ModuleHelper.objportBdatalst_CClineFlip.Count)
                                lstSwapportBdatalst.Add(ModuleHelper.objportBdatalst_CClineFlip[i + 1]);
                            lstSwapportBdatalst.Add(ModuleHelper.objportBdatalst_CClineFlip[i]);
                        }
                        else
                        {
                            lstSwapportBdatalst.Clear();
                            lstSwapportBdatalst.AddRange(ModuleHelper.objportBdatalst_CClineFlip);
                            break;
                        }
                    }
                    ModuleHelper.objportAdatalst_CClineFlip.Clear();
                    ModuleHelper.objportAdatalst_CClineFlip.AddRange(lstSwapportAdatalst);
                    ModuleHelper.objportBdatalst_CClineFlip.Clear();
                    ModuleHelper.objportBdatalst_CClineFlip.AddRange(lstSwapportBdatalst);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged. Lists already cleared and refilled keep their new
                // order, and the remaining lists keep the old one.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleOutput, "SwapTBTMeasurementInTable()" + ex);
            }
        }
    }
}
