/*
 * Runs Thunderbolt power-capacity checks on a PD tester. It configures ports A and B, collects
 * CC-line messages, drives an electronic load, and judges DUT voltage and current against
 * negotiated values. TBT_5_2_Power_Capacity_Host_And_Device_Execution is the entry point: it picks
 * the host or device flow from static ModuleHelper settings, which ExecuteOfflineTBTTests can
 * preset, and brackets the CC1/CC2 runs with Start_Service and Stop_Service. TBT_2_10_Validate
 * walks a captured message list once per source PDO, finding message windows and sampling
 * real-time voltage and current between them. Power_ConsumptionTestcase attaches both ports, loads
 * port B and reads port A VBUS. Before each port-specific command the code selects a port through
 * PD_Controller.CommPORT, and it switches back to port A afterwards.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using System.Windows;
using System.Windows.Forms;
using CalibLibrary;
using AppType = AppFrameWork.AppType;
using Brivatra.Core.FilesManager;
using Microsoft.AspNetCore.Http.Features;
using MigraDocCore.DocumentObjectModel;
using Newtonsoft.Json;
using AppFrameWork.WebAppModels;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Verify capacity mismatch notification sequence msgs
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="testres1"></param>
        /// <param name="srcPdoVoltage"></param>
        /// <param name="srcPdoCurrent"></param>
        private void TBT_2_10_Validate(TestCaseDetails testObj, PDTestResult testres1, List<int> srcPdoVoltage, List<int> srcPdoCurrent)
        {
            // Any exception from the searches, indexing or measurements lands in the catch below,
            // which only logs it. AddTest at the end is then skipped, so testres1 is not attached
            // to testObj.
            try
            {
                // Selects which srcPdoCurrent entry is printed in every result text; it starts at
                // the first entry.
                int currentInd = 0;
                ValidateMsgSeq msgValSeqcfgEr_ED1 = null;
                PDMessage msgAssertionCfg_ED1 = null;
                // msgAssertionCfg_St and nxtAssertionMsgCfg bound the per-PDO window that is
                // scanned for resets. msgAssertionCfg_ED1 holds the ER message found for the
                // current PDO.
                PDMessage nxtAssertionMsgCfg = null;
                PDMessage msgAssertionCfg_St = null;
                // Every search below runs on the full port A message list. Messages are compared
                // by ActualGlobalIndex, and MsgInd is used as a position in this same list.
                List<PDMessage> totalMsgList = objComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                // One pass per source PDO. srcPdoVoltage sets the count, while srcPdoCurrent is
                // read only through currentInd, so it needs a second entry once the switch below
                // fires.
                for (int i = 0; i < srcPdoVoltage.Count; i++)
                {
                    // Latch: once any voltage entry equals 0x14, currentInd stays 1 for that entry
                    // and every later one. For example, voltages {5, 9, 0x14, 0x14} print
                    // srcPdoCurrent[0], [0], [1], [1].
                    if (srcPdoVoltage[i] == 0x14)
                        currentInd = 1;
                    // The ER config built with index i is reused for both branches below and for
                    // the later type check at the ER/tester test.
                    ValidateMsgSeq msgValSeqcfgEr = new ValidateMsgSeq(MsgType.ER, true, i, SOP_TYPE.SOPP, 0, MsgTypeSec.None);

                    // For the first PDO the window starts at the ST message, and the ER is
                    // searched with no reference config.
                    if (i == 0)
                    {
                        msgAssertionCfg_ED1 = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgEr, SOP_TYPE.SOPP, null, 0);
                        ValidateMsgSeq msgValSeqcfgST = new ValidateMsgSeq(MsgType.ST, true, 0, SOP_TYPE.SOPPPP, 0, MsgTypeSec.None);
                        msgAssertionCfg_St = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgST, SOP_TYPE.SOPPPP, null, 0);
                    }
                    else
                    {
                        
                        // For later PDOs the window starts at the FS built with the previous index
                        // (i - 1). The ER is then searched with that FS config as reference, so it
                        // is matched after the previous step.
                        ValidateMsgSeq msgValSeqcfgFS = new ValidateMsgSeq(MsgType.FS, false, (i - 1), SOP_TYPE.SOPPPP, 0, MsgTypeSec.None);
                        msgAssertionCfg_St = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgFS, SOP_TYPE.SOPPPP, null, 0);

                        msgAssertionCfg_ED1 = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgEr, SOP_TYPE.SOPP, msgValSeqcfgFS, 0);
                    }

                    // The window end is the FS built with index i, except for the last PDO, whose
                    // window ends at ED. With three PDOs the windows are ST..FS(0), FS(0)..FS(1)
                    // and FS(1)..ED.
                    if (i == srcPdoVoltage.Count - 1)
                    {
                        msgValSeqcfgEr_ED1 = new ValidateMsgSeq(MsgType.ED, true, 0, SOP_TYPE.SOPPPP, 0, MsgTypeSec.None);
                        nxtAssertionMsgCfg = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgEr_ED1, SOP_TYPE.SOPPPP, null, 0);

                    }
                    else
                    {       
                        msgValSeqcfgEr_ED1 = new ValidateMsgSeq(MsgType.FS, false, i, SOP_TYPE.SOPPPP, 0, MsgTypeSec.None);
                        nxtAssertionMsgCfg = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgEr_ED1, SOP_TYPE.SOPPPP, null, 0);

                    }


                    // Both bounds are inclusive. Any RST or SoftReset sent by the tester inside
                    // the window fails this PDO, and a window with a missing bound is not scanned.
                    if (msgAssertionCfg_St != null && nxtAssertionMsgCfg != null)
                    {
                        List<PDMessage> lstProtocolError = totalMsgList.FindAll(x => (x.ActualGlobalIndex >= msgAssertionCfg_St.ActualGlobalIndex && x.ActualGlobalIndex <= nxtAssertionMsgCfg.ActualGlobalIndex &&
                        (x.msgType == MsgType.RST || x.msgType == MsgType.SoftReset)) && x.IsTesterMsg);
                        // The FAIL is recorded, but the loop still runs the remaining checks for
                        // this PDO, so further results can follow for the same index.
                        if(lstProtocolError.Count > 0)
                        {
                            //indicating Hardreset or softreset is initiated by the tester as part of Host Protocol error
                            testres1.UpdateTestResult(TestResult.FAIL);
                            testres1.UpdateTestDesc(string.Format("[FAIL]Source Profile: [Voltage: {0}V Current: {1}A] Incomplete Sequence since Hard Reset/Soft Reset was initiated at protocol index: {2}", srcPdoVoltage[i], srcPdoCurrent[currentInd], 
                                lstProtocolError[0].ActualGlobalIndex));
                        }
                    }
                    // The rest of the per-PDO checks run only when the found message really is an
                    // ER sent by the tester. Otherwise the PDO is marked INCOMPLETE at the final
                    // else.
                    if (msgAssertionCfg_ED1 != null && msgAssertionCfg_ED1.msgType == MsgType.ER && msgAssertionCfg_ED1.IsTesterMsg == true)
                    {
                        ValidateMsgSeq msgValSeqER = new ValidateMsgSeq(MsgType.Request, false, i, SOP_TYPE.SOPP, 0, MsgTypeSec.None);

                        // Looks for the DUT's Request with index i; a Request sent by the tester
                        // does not satisfy the check below.
                        PDMessage msgassertionCfgReject = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqER, SOP_TYPE.SOPP, null, 0);

                        if (msgassertionCfgReject != null && msgassertionCfgReject.msgType == MsgType.Request && msgassertionCfgReject.IsTesterMsg == false)
                        {
                            PDOElement poweMes;
                            // The Request's EDR1_PPS_SOURCECODE element is a 1-based position into
                            // the ER message's PDO list. For example, ParamValue 2 selects
                            // PdoList[1].
                            UsbPDHelper.TryGetPayloadMsgElement(msgassertionCfgReject.PdoList, PDOEnum.EDR1_PPS_SOURCECODE, out poweMes);
                            PDOData requesFixFixeMsg = msgAssertionCfg_ED1.PdoList[(int)poweMes.ParamValue - 1];
                            // The sink current of the selected PDO becomes the limit that the
                            // measured average and maximum current are judged against.
                            PDOElement maxCurrent = requesFixFixeMsg.GetPDOElement(PDOEnum.EDR1_PPS_SINKCURRENT);
                            // The message two list positions after the Request must be an Accept
                            // sent by the tester. If MsgInd + 2 is past the end of the list, the
                            // indexer throws and the outer catch ends the whole validation.
                            PDMessage goodCRCmsgDevice = totalMsgList[msgassertionCfgReject.MsgInd + 2];
                            if (goodCRCmsgDevice != null && goodCRCmsgDevice.msgType == MsgType.Accept && goodCRCmsgDevice.IsTesterMsg)
                            {
                                //to verify notification was initiated by the Tester
                                ValidateMsgSeq msgValSeqcfgESS = new ValidateMsgSeq(MsgType.SS, true, i, SOP_TYPE.SOPP, 0, MsgTypeSec.None);
                                // The SS message with index i must come from the tester; without
                                // it the PDO is INCOMPLETE rather than FAIL.
                                PDMessage msgNotifyCfg = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgESS, SOP_TYPE.SOPP, null, 0);
                                if (msgNotifyCfg != null)
                                {
                                    //to verify DUT responded with CRC_MSG
                                    ValidateMsgSeq msgValCRCMSG = new ValidateMsgSeq(MsgType.CRC_MSG, false, i, SOP_TYPE.SOPP, 0, MsgTypeSec.None);
                                    // The DUT's CRC_MSG is searched with the SS config as
                                    // reference, so it is matched to that notification.
                                    PDMessage CRCMsg = objComm.objHelper.Get_PDMessage(totalMsgList, msgValCRCMSG, SOP_TYPE.SOPP, msgValSeqcfgESS, 0);
                                    // The six measurement values stay 0.0 unless the sampling
                                    // below runs.
                                    double avgcurr = 0.0;
                                    double maxcurr = 0.0;
                                    double minCurrent = 0.0;
                                    double avgvoltage = 0.0;
                                    double maxvolt = 0.0;
                                    double minvoltage = 0.0;
                                    if (msgValSeqcfgEr_ED1 != null)
                                    {
                                        // A missing CRC_MSG, or one of another type, fails the PDO
                                        // before any measurement.
                                        if (CRCMsg != null && CRCMsg.msgType == MsgType.CRC_MSG)
                                        {
                                            ValidateMsgSeq msgValSeqcfgSR = new ValidateMsgSeq(MsgType.ER, true, i + 1, SOP_TYPE.SOPP, 0, MsgTypeSec.None);
                                            // The next ER, built with index i + 1 and searched
                                            // relative to the window-end config, marks the end of
                                            // the measuring window for this PDO.
                                            PDMessage msgAssertionCfgSR = objComm.objHelper.Get_PDMessage(totalMsgList, msgValSeqcfgSR, SOP_TYPE.SOPP, msgValSeqcfgEr_ED1, 0);
                                            double time = 0.0;
                                            if(msgAssertionCfgSR != null)
                                            {
                                                // The window runs from the end of the CRC_MSG to the
                                                // start of the next ER. For example, a stop time of
                                                // 12.30 and a next ER start of 12.80 give a window
                                                // of 0.50.
                                                time = msgAssertionCfgSR.dStartTime - CRCMsg.dStopTime;
                                            }
                                            else
                                            {
                                                // When no next ER is found, such as after the last
                                                // PDO, a fixed window length of 15 is used instead.
                                                time = 15;
                                            }
                                            // Samples start at the CRC_MSG stop time and span the
                                            // computed window. The average is returned, and the
                                            // minimum and maximum come back through the out
                                            // parameters; voltage is sampled the same way on the
                                            // next line.
                                            avgcurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDataType.CURRENT, CRCMsg.dStopTime, time, out minCurrent, out maxcurr, true);
                                            avgvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDataType.VOLTAGE, CRCMsg.dStopTime, time, out minvoltage, out maxvolt, true);
                                            // Logged at ERROR level so the raw measurement is
                                            // visible in the debug log even when the PDO passes.
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("TBT2.10 #3: Obtained current:{0} Obtained voltage:{1} goodcrc stoptime: {2}, time interval in seconds: {3}",avgcurr, avgvoltage, CRCMsg.dStopTime, time.ToString("#0.0###")));
                                        }
                                        else
                                        {
                                            testres1.UpdateTestResult(TestResult.FAIL);
                                            testres1.UpdateTestDesc(string.Format("[FAIL]Source Profile: [Voltage: {0}V Current: {1}A] DUT did not respond with goodCRC for Tester initiated {2} message", srcPdoVoltage[i], srcPdoCurrent[currentInd], MsgType.SS.DeclaredName()));
                                            // continue skips the voltage and current checks,
                                            // because no measurement window exists for this PDO.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        testres1.UpdateTestResult(TestResult.FAIL);
                                        testres1.UpdateTestDesc("Incomplete sequence : Timing assertions are not getting initiated");

                                    }
                                    // A minimum VBUS below 4 in the sampled window fails the PDO
                                    // before the current is judged.
                                    if (minvoltage < 4)
                                    {
                                        testres1.UpdateTestResult(TestResult.FAIL);
                                        testres1.UpdateTestDesc(string.Format("[FAIL]Source Profile: [Voltage: {0}V Current: {1}A] : DUT voltage level is less than expected minimum voltage[4V], Obtained: {2}",
                                            srcPdoVoltage[i], srcPdoCurrent[currentInd], minvoltage));
                                        continue;
                                    }
                                    else
                                    {
                                        // The limit is the negotiated sink current plus 5 percent.
                                        // With DecValue 3.0 the limit is 3.15, so an average or
                                        // maximum of 3.15 or more fails.
                                        if (avgcurr >= (maxCurrent.DecValue + (maxCurrent.DecValue * 5) / 100) || maxcurr >= (maxCurrent.DecValue + (maxCurrent.DecValue * 5) / 100))
                                        {
                                            testres1.UpdateTestResult(TestResult.FAIL);
                                            testres1.UpdateTestDesc(string.Format("[FAIL]Source Profile: [Voltage: {0}V Current: {1}A] : DUT exceeded the negotiated current range. Expected: {2}A and Obtained: [Average: {3}A, Max Current: {4}A]", srcPdoVoltage[i], 
                                                srcPdoCurrent[currentInd], maxCurrent.DecValue, avgcurr.ToString("#0.0###"), maxcurr.ToString("#0.0###")));
                                            continue;
                                        }
                                        else if(avgcurr >= maxCurrent.DecValue && avgcurr <= (maxCurrent.DecValue + (maxCurrent.DecValue * 5) / 100))
                                        {
                                            // Reached only when both average and maximum are below
                                            // the limit, with the average at or above the
                                            // negotiated value. With DecValue 3.0, an average of
                                            // 3.05 and a maximum of 3.10 give WARNING.
                                            testres1.UpdateTestResult(TestResult.WARNING);
                                            testres1.UpdateTestDesc(string.Format("[WARNING]Source Profile: [Voltage: {0}V Current: {1}A] : DUT exceeded the negotiated current range. Expected: {2}A and Obtained: [Average: {3}A, Max Current: {4}A]", srcPdoVoltage[i],
                                                 srcPdoCurrent[currentInd], maxCurrent.DecValue, avgcurr.ToString("#0.0###"), maxcurr.ToString("#0.0###")));
                                            continue;
                                        }
                                        else
                                        {
                                            // An average below the negotiated value, with a
                                            // maximum below the 5 percent limit, passes. For
                                            // example, an average of 2.9 and a maximum of 3.1 pass
                                            // for DecValue 3.0.
                                            testres1.UpdateTestResult(TestResult.PASS);
                                            testres1.UpdateTestDesc(string.Format("[PASS]Source Profile: [Voltage: {0}V Current: {1}A] : DUT draws the current within the negotiated power range. Expected: {2}A and Obtained: [Average: {3}A, Max Current: {4}A]",
                                                srcPdoVoltage[i], srcPdoCurrent[currentInd], maxCurrent.DecValue, avgcurr.ToString("#0.0###"), maxcurr.ToString("#0.0###")));
                                        }
                                    }                              
                                }
                                else
                                {
                                    // The tester did not send the SS notification, so the sequence
                                    // is reported INCOMPLETE and no measurement is taken.
                                    testres1.UpdateTestResult(TestResult.INCOMPLETE);
                                    testres1.UpdateTestDesc(string.Format("Source Profile: [Voltage: {0}V Current: {1}A] : Tester failed to initiate {2} message", srcPdoVoltage[i], srcPdoCurrent[currentInd], MsgType.SS.DeclaredName()));
                                }
                            }
                            else
                            {
                                // The message after the DUT Request was not a tester Accept. Its
                                // actual type is printed in the description.
                                testres1.UpdateTestResult(TestResult.INCOMPLETE);
                                testres1.UpdateTestDesc(string.Format("Source Profile: [Voltage: {0}V Current: {1}A] : [Incomplete] : Tester responded with {2} for DUT's {3} message", srcPdoVoltage[i], srcPdoCurrent[currentInd], goodCRCmsgDevice.msgType.DeclaredName(), MsgType.Request.DeclaredName()));
                            }
                        }
                        else
                        {
                            // The DUT sent no Request after the tester's ER. The ER's global index
                            // is reported to locate it in the trace.
                            testres1.UpdateTestResult(TestResult.FAIL);
                            testres1.UpdateTestDesc(string.Format("[FAIL]Source Profile: [Voltage: {0}V Current: {1}A] DUT failed to respond to the {2} message initiated by the Tester at protocol index: {3}",
                                    srcPdoVoltage[i], srcPdoCurrent[currentInd], MsgType.ER.DeclaredName(), msgAssertionCfg_ED1.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        // No tester-sent ER was found for this PDO, so none of its timing or
                        // current checks can run.
                        testres1.UpdateTestResult(TestResult.INCOMPLETE);
                        testres1.UpdateTestDesc(string.Format("Tester failed to initiate {0} message",MsgType.ER.DeclaredName()));
                    }
                }
                // testres1 is attached only once, after all PDOs, carrying every result and
                // description update made in the loop.
                testObj.TestResultObject.AddTest(testres1);
                return;
            }
            catch (Exception ex)
            {
                // The exception is only logged; testres1 is not added in this case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TBTPwrtesting-> Power_ConsumptionTestcase()" + ex);
            }
        }
               
        /// <summary>
        /// Verify Max current for a given PDO during post ConstantLoad mode transition
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="dPDCVolt"></param>
        /// <param name="IpdoCurrent"></param>
        public bool Power_ConsumptionTestcase(PDTestResult testObj, double dPDCVolt, double IpdoCurrent)
        {
            bool TBT_Pwr_BurstMode = false;
            try
            {
                // Port A is selected first, because the message count and the Thunderbolt
                // simulation below target port A.
                PD_Controller.CommPORT = CommunicationPORT.CommPORTA;
                // Takes the message-count snapshot whose objComm.m_PrevMsgind starts the message
                // slice used for attach validation.
                objComm.GetMsgCount();
                // These two channels feed the moving-average filter when port A VBUS is read after
                // loading.
                List<LSADC_Channel> Channels = new List<LSADC_Channel> { LSADC_Channel.VBUS_VOLT, LSADC_Channel.SBU2IN };
                //configure e_load for TBT testcases
                m_multiPortHelper.dPDCVolt = dPDCVolt;
                //Set Controller Port A and Port B into Thunderbolt
                m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, null, ControllerConfigEnum.Thunderbolt, false, 1);
                // Only messages from m_PrevMsgind to the end of the port A list are validated.
                // GetRange throws if that index exceeds the count, and the catch below absorbs it.
                List<PDMessage> totalmsgsList = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                // Source selection passed to the port B simulation, with its current set to 3.0.
                PsTestSelection objpstest = new PsTestSelection(0, true);
                objpstest.Current = 3.0;
                // Port 1 must show a valid DUT attach, or the method returns with no result
                // update.
                if (m_multiPortHelper.Validate_DUT_Attach(testObj, 1, true, totalmsgsList)) 
                {
                    
                    USBPDDeviceType DUTType = USBPDDeviceType.None;
                    string value = "";
                    int res = 0;
                    int.TryParse(value, out res);

                    // The DUT type stored for port 2 decides whether a second port is exercised.
                    // Only Dock and Multiport continue to the loading step.
                    DUTType = ModuleHelper.DUTType_P2;

                    if (DUTType == USBPDDeviceType.Dock || DUTType == USBPDDeviceType.Multiport)
                    {
                        PD_Controller.CommPORT = CommunicationPORT.CommPORTB;
                        // A new count snapshot is taken for port B, so m_PrevMsgind now refers to
                        // the port B list.
                        objComm.GetMsgCount(2);
                        m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, objpstest, ControllerConfigEnum.Default, false, 2);
                        // Both the count and the range are taken from the port B message list.
                        totalmsgsList = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                        if (m_multiPortHelper.Validate_DUT_Attach(testObj, 2, false, totalmsgsList))
                        {
                            PD_Controller.CommPORT = CommunicationPORT.CommPORTB;
                            // Port B is loaded using IpdoCurrent, so the DUT draws power through
                            // port A while port B sinks current.
                            objtester.ConfigEload(3, IpdoCurrent, true, 0, false, 0x64, VCONNLoading.DontDefine, true);
                            int dly = 60000;
                            // Waits dly (60000) so the load has settled before port A is sampled.
                            objComm.WaitFor(dly);
                            double setVol = 0.0;
                            double setCurr = 0.0;
                            double filVol = 0.0;
                            double filCur = 0.0;
                            double setPow = 0.0;
                            double filPow = 0.0;
                            
                            PD_Controller.CommPORT = CommunicationPORT.CommPORTA;
                            // Port A VBUS voltage and current are read through the moving-average
                            // filter on the channels above, with 300 as the filter argument.
                            // setCurr is the value judged below.
                            m_multiPortHelper.ReadVBUSVoltageCrnt_PortA(m_multiPortHelper.MovingAvgFilter(Channels, 300), out setVol, out setCurr, out filVol, out filCur, out setPow, out filPow);

                            PD_Controller.CommPORT = CommunicationPORT.CommPORTB;
                            // The port B load is released before the verdict, so it is not left
                            // enabled after the measurement.
                            objtester.ConfigEload(3, 0, false, 0, false, 0x64, VCONNLoading.DontDefine, true);

                            // Allows 0.2 above IpdoCurrent. With IpdoCurrent 3.0, a reading of
                            // 3.25 fails, while 3.2 passes.
                            if (setCurr > (IpdoCurrent + 0.2))
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("Maximum current drawn by the DUT is > Ipdo");
                            }
                            else
                                testObj.UpdateTestResult(TestResult.PASS);
                        }
                    }
                    else
                    {
                        // Any DUT type other than Dock or Multiport is marked FAIL here without
                        // loading port B.
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT Failue to Negotiate PD contract on another Ports to Load Current.");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and execution falls through to the restore steps below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TBTPwrtesting-> Power_ConsumptionTestcase()" + ex);
            }
            //set back to default
            objtester.SetControllerConfiguration(ControllerConfigEnum.TBTPowerconsumption);
            // Runs after the try/catch on every path, leaving the controller configuration
            // restored and port A selected for the next test.
            PD_Controller.CommPORT = CommunicationPORT.CommPORTA;
            return TBT_Pwr_BurstMode;
        }

        public void ExecuteOfflineTBTTests()
        {
            try
            {
                // Sets up a device-type test case and static Thunderbolt settings for runs without
                // user selection.
                SupportedDevice TBT_Execute = new SupportedDevice(false, true, true, true, true, true);
                TestCaseDetails TBT_2_2_Power_Capacity_Device = new TestCaseDetails(ComplianceTestEnum.TBT_2_3_Power_Capacity_Device, "TBT_2_2_Power_Capacity_Device", TestGroup.TBT, TBT_Execute, "3");

                //Variables
                ModuleHelper.TbtDevicetyp = TBTDeviceType.Device_TBT2_1;
                // These static settings steer TBT_5_2_Power_Capacity_Host_And_Device_Execution.
                // Device_TBT2_1 selects the device flow, and Two_Port adds port B sink
                // capabilities and port B LSADC channels.
                ModuleHelper.TbtPortNo = PortCount.Two_Port;
                ModuleHelper.TBT_EnableCapMismatchPortB = true;
                ModuleHelper.TbtpwredType = TBTPoweredtype.Both;
            }
            catch (Exception ex)
            {
                // Failures while presetting are only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ExecuteOfflineTBTTests" + ex);
            }
        }
        /// <summary>
        /// Verify max current is within negotiated Source PDO value after CL mode enable
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TBT_5_2_Power_Capacity_Host_And_Device_Execution(TestCaseDetails testObj)
        {
            bool IsSuccess = false;
            try
            {
                // Four-port setups take a separate flow and return at once. The finally block
                // still closes DMMs and resets the eload command index.
                if(ModuleHelper.TbtPortNo == PortCount.Four_Port)
                {
                    TBT_Power_Capacity_Host_And_Device_Four_Port_Execution(testObj);
                    return IsSuccess;
                }
                // Port A and then port B are each put into their Thunderbolt attached
                // configuration, with a wait of 1000 after each.
                SetPort_Communication();
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TbtPortAattached);
                objComm.WaitFor(1000);
                SetPort_Communication(false);
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TbtPortBattached);
                objComm.WaitFor(1000);

                // Decides whether a second CC-line run with flipped orientation is performed in
                // the branches below.
                bool IsFlipNeeded =  m_multiPortHelper.ExecuteCClineFlip();

                // Sink capabilities are written before any measurement. It leaves port A selected.
                SetSinkCapConfiguration();
                //Below is to avoid Sampling rate issue, if the user is changing the script during mid flow.
                objComm.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, false, 100);

                string imgpath = string.Empty; ;
                // The connection image shown in the prompt depends on the configured port count.
                imgpath = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);

                // The host flow runs only for a Host_TBT2_0 type with the host test case; the
                // mismatched combination is marked SKIPPED below.
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host_TBT2_0 && testObj.TestCaseEnum == ComplianceTestEnum.TBT_2_2_Power_Capacity_Host)
                {
                    WebUIMessageReply messageReply = FWAppObj.FWHost.ShowMessage(string.Format("Please connect {0} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", OriginType.TBT.DeclaredName()), imgpath,
                        ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true, ResponseButton.None, 400);
                    // Cancel skips the test without updating its result; only a log entry is
                    // written.
                    if (messageReply.ResponseButton == ResponseButton.OK)
                    {
                        // Loads are disabled on port A, then on port B. Web builds use
                        // ConfigEload, and other builds use the helper's per-port configuration.
                        SetPort_Communication(); //set port A communciations
                        //disable loads
                        if (FWAppObj.FWHost.ApplicationType == AppType.Web)
                        {
                            objComm.objTester.ConfigEload(false, null);//port A
                        }
                        else
                        {
                            m_multiPortHelper.EloadConfiguration_PortA();
                        }

                        objComm.WaitFor(200);
                        SetPort_Communication(false); //set port B communications
                        if (FWAppObj.FWHost.ApplicationType == AppType.Web)
                        {
                            objComm.objTester.ConfigEload(false, null);//port B
                        }
                        else
                        {
                            m_multiPortHelper.EloadConfiguration_PortB();
                        }
                        objComm.WaitFor(200);

                        // Port A is reselected before the service starts, so later commands
                        // default to port A.
                        SetPort_Communication();

                        bool IsPortB = false;
                        // With two or more ports, port B's LSADC channels are monitored.
                        if (ModuleHelper.TbtPortNo >= PortCount.Two_Port)
                            IsPortB = true;
                        List<LSADC_Channel> Channels = GetPort_LSADCChannels(IsPortB);
                        objComm.Start_Service(testObj.DisplayName, Channels, false, false, IsPortB);
                        // Waits 5000 after starting the service before the CC runs begin.
                        objComm.WaitFor(5000);

                        PDTestResult testObjcc1 = new PDTestResult(testObj.DisplayName + "_CCLine", "");//Without Flip
                        // The unflipped CC-line run gets its own result object, named with the
                        // _CCLine suffix, which is added under the test case.
                        TBT_5_2_Power_Capacity_Host_CC1_Execution(testObjcc1, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName());
                        AddTestResult(testObj.TestResultObject, testObjcc1);

                        // In the host flow, the table swap for the first run happens right after
                        // it, and the flip run is followed by its own swap.
                        SwapTBTMeasurementInTable(true);

                        // The flipped run and its swap happen only when ExecuteCClineFlip
                        // requested a flip.
                        if (IsFlipNeeded == true)
                        {
                            PDTestResult testObjcc2 = new PDTestResult(testObj.DisplayName + "_CCLineFlip", "");
                            TBT_5_2_Power_Capacity_Host_CC2_Execution(testObjcc2, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName());
                            AddTestResult(testObj.TestResultObject, testObjcc2);

                            SwapTBTMeasurementInTable(false);
                        }

                        // Stop_Service closes the measurement session opened by Start_Service,
                        // passing testObj.
                        objComm.Stop_Service(testObj.DisplayName, true, testObj);
                        // Manual DMM runs get a completion prompt so the operator knows
                        // measurement has ended.
                        if (ModuleHelper.IsDMMManualMeasurement)
                        {
                            FWAppObj.FWHost.ShowMessage("TBT DMM execution done", string.Empty, "Thunderbolt DMM", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true);
                        }

                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "User clicked Cancel in the UUT selection");
                    }
                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host_TBT2_0 && testObj.TestCaseEnum == ComplianceTestEnum.TBT_2_3_Power_Capacity_Device)
                {
                    // A device test case on a host-type unit is marked SKIPPED. Combinations
                    // matching neither branch leave the result untouched.
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testObj.TestResultObject.UpdateTestDesc("Device test cases is not applicable for Host TBT type.");
                }

                // The device flow mirrors the host flow, except that both CC runs finish before
                // the two table swaps.
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Device_TBT2_1 && testObj.TestCaseEnum == ComplianceTestEnum.TBT_2_3_Power_Capacity_Device)
                {
                    WebUIMessageReply messageReply = FWAppObj.FWHost.ShowMessage(string.Format("Please connect {0} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", OriginType.TBT.DeclaredName()), imgpath,
                        ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true, ResponseButton.None, 400);
                    if (messageReply.ResponseButton == ResponseButton.OK)
                    {
                        SetPort_Communication(); //set port A communciations
                        //disable loads
                        if (FWAppObj.FWHost.ApplicationType == AppType.Web)
                        {
                            objComm.objTester.ConfigEload(false, null);//port A
                        }
                        else
                        {
                            m_multiPortHelper.EloadConfiguration_PortA();
                        }

                        objComm.WaitFor(200);
                        SetPort_Communication(false); //set port B communications
                        if (FWAppObj.FWHost.ApplicationType == AppType.Web)
                        {
                            objComm.objTester.ConfigEload(false, null);//port B
                        }
                        else
                        {
                            m_multiPortHelper.EloadConfiguration_PortB();
                        }
                        objComm.WaitFor(200);

                        SetPort_Communication();

                        bool IsPortB = false;
                        if (ModuleHelper.TbtPortNo >= PortCount.Two_Port)
                            IsPortB = true;
                        List<LSADC_Channel> Channels = GetPort_LSADCChannels(IsPortB);
                        objComm.Start_Service(testObj.DisplayName, Channels, false, false, IsPortB);
                        objComm.WaitFor(5000);

                        PDTestResult testObjcc1 = new PDTestResult(testObj.DisplayName + "_CCLine", ""); //Without Flip
                        // The device CC1 routine is used here instead of the host one, with the
                        // same result naming.
                        TBT_5_2_Power_Capacity_Device_CC1_Execution(testObjcc1, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName());
                        AddTestResult(testObj.TestResultObject, testObjcc1);

                        
                        if (IsFlipNeeded == true)
                        {
                            PDTestResult testObjcc2 = new PDTestResult(testObj.DisplayName + "_CCLineFlip", "");
                            TBT_5_2_Power_Capacity_Device_CC2_Execution(testObjcc2, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName());
                            AddTestResult(testObj.TestResultObject, testObjcc2);
                        }
                        // Both swaps run after the CC runs, even when no flip run took place.
                        SwapTBTMeasurementInTable(true);
                        SwapTBTMeasurementInTable(false);
                        objComm.Stop_Service(testObj.DisplayName, true, testObj);
                        if (ModuleHelper.IsDMMManualMeasurement)
                        {
                            FWAppObj.FWHost.ShowMessage("TBT DMM execution done", string.Empty, "Thunderbolt DMM", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "User clicked Cancel in the UUT selection");
                    }
                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Device_TBT2_1 && testObj.TestCaseEnum == ComplianceTestEnum.TBT_2_2_Power_Capacity_Host)
                {
                    // A host test case on a device-type unit is marked SKIPPED.
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testObj.TestResultObject.UpdateTestDesc("Host test cases is not applicable for Device TBT type.");
                }
            }
            catch (Exception ex)
            {
                IsSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TBT_5_2_Power_Capacity_Host_And_Device_Execution()" + ex);
            }
            finally
            {
                // Runs on every path, including the four-port early return and exceptions. Both
                // DMM connections are closed when DMM use is enabled.
                if (ModuleHelper.IsDmmEnable)
                {
                    m_multiPortHelper.CloseDMMConnection_1();
                    m_multiPortHelper.CloseDMMConnection_2();
                }
                // The eload command index is reset whenever this method exits.
                m_multiPortHelper.ResetEloadCommandIndex();
            }
            return IsSuccess;
        }

        private void SetSinkCapConfiguration()
        {
            SetPort_Communication();
            // Port A gets these sink capabilities, and the same arguments are written to port B
            // when present.
            objtester.SetSinkCapabilities(3, 5, 5, 12, 5, 20, 5);
            objComm.WaitFor(500);

            // Port B Sink Config
            if (ModuleHelper.TbtPortNo >= PortCount.Two_Port)
            {
                // Port B is configured only with two or more ports. Port A is reselected
                // afterwards, so callers continue on port A.
                SetPort_Communication(false);
                objtester.SetSinkCapabilities(3, 5, 5, 12, 5, 20, 5);
                objComm.WaitFor(500);

                SetPort_Communication();
            }
        }

        private List<LSADC_Channel> GetPort_LSADCChannels(bool isPortB = false)
        {
            List<LSADC_Channel> Channels = null;
            try
            {
                // With a single port, isPortB is ignored and port A channels are always returned.
                if(ModuleHelper.TbtPortNo >= PortCount.Two_Port)
                {
                    Channels = m_multiPortHelper.GetChannels(isPortB);                    

                }
                else
                {
                    Channels = m_multiPortHelper.GetChannels(false);
                }
            }
            catch (Exception ex)
            {
                // On failure the method returns null, since Channels is initialised to null.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, "GetPort_LSADCChannels" + ex);
            }
            return Channels;
        }

        /// <summary>
        /// The default argument true selects port A, and false selects port B. It only sets
        /// PD_Controller.CommPORT, and later commands go to the selected port.
        /// </summary>
        private void SetPort_Communication(bool isPortA = true)
        {
            try
            {
                if (isPortA)
                    PD_Controller.CommPORT = CommunicationPORT.CommPORTA;
                else
                    PD_Controller.CommPORT = CommunicationPORT.CommPORTB;
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, "SetPort_Communication()" + ex);
            }
               
        }

    }

}
