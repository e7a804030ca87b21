/*
 * Runs USB PD measurements through the shared objtester, objComm and FWAppObj objects.
 * RunPDOToCeaseCurrentInGen2 raises an electronic load on port A or B until the device folds back,
 * then grades the result against twice the PDO current. Send_All_Request does not send anything
 * itself: it calls tester configuration methods and copies objtester.m_databuffer_PDC after each
 * one into a firmware message group. Each buffer read must therefore follow the call that fills
 * it. AddHWDrop adds calculated resistive drops to a measured voltage, and SaveStreamerData writes
 * streamed ADC samples to CSV files. Each method catches and logs exceptions instead of
 * rethrowing, so a failure leaves a partial or unchanged result.
 */
using AppFrameWork;
using RealTimeDataModule = AppFrameWork.RealTimeDataModule;
using NorveVo;
using BeltaRex;
using BeltaRex.SysData.C2SysData;
using SelvaDex;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Concurrent;
using TestCaseHelper;
using Newtonsoft.Json;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {
        /// <summary>
        /// Ramps the load on the selected port up to the foldback point, reads back the current the
        /// device stopped at, and writes a verdict and description into PDOtest. The caller sees
        /// the result only through PDOtest, because exceptions are logged and swallowed.
        /// </summary>
        public void RunPDOToCeaseCurrentInGen2(ref TestCaseHelper.PDTestResult PDOtest, TestCaseHelper.PsTestSelection SrcPDO, int Port)
        {
            // Starts on port A and is switched for port B below; the finally block uses whatever
            // value it ends with to zero the load.
            C2EloadInd sink = C2EloadInd.PORTA;
            try
            {
                // Caps the current at 3.0 only when both limits are exceeded, e.g. 5 A at 48 V
                // becomes 3 A, while 5 A at 20 V is kept. The cap changes the caller's SrcPDO
                // object, since it is a reference passed in.
                if (SrcPDO.Current > 3.0 && SrcPDO.Voltage > 21.0)
                {
                    SrcPDO.Current = 3.0;
                }
                double Delta = 0.25;
                // The ramp starts 0.25 below the PDO current and is floored at zero, e.g. 3 A
                // gives 2.75 and 0.1 A gives 0.
                double CNT_LIMIT = SrcPDO.Current - Delta;
                if (CNT_LIMIT < 0)
                    CNT_LIMIT = 0;

                // Spreads the span from the start value to 2·I+1 over 1000 steps. For I = 3: (7 −
                // 2.75) / 1000 = 0.00425, which is below 0.01 and so becomes 0.008.
                double ISTEP = ((2.0 * SrcPDO.Current + 1) - CNT_LIMIT) / 1000;
                if (ISTEP < 0.01)
                    ISTEP = 0.008;

                // Port A defaults for the current-sense channel and the PD communication port. The
                // port B block below overrides both.
                LSADC_Channel VbusChannel = LSADC_Channel.PD_CURRENT_IN;
                PD_Controller.CommPORT = CommunicationPORT.PORTA;

                // Only the USBPDConsoleC2 application zeroes the load here before the ramp starts.
                if (FWAppObj.FWHost.ApplicationType == AppType.USBPDConsoleC2)
                {
                    objtester.ConfigEload((int)sink, 0, true, 0, false, 100, VCONNLoading.OFF, true);
                }

                if (Port == (int)Port_Num.B)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORTB;
                    VbusChannel = LSADC_Channel.PD_CURRENT_IN_PORTB;
                    sink = C2EloadInd.PORTB;
                }


                #region One time configuration
                // Counts the assertion messages already received before the ramp starts. The
                // GetRange calls below can then slice out only the messages that arrive during
                // this test.
                int lengthAssertion = objComm.m_StrmSrv.GetAssertionMsgs.Count;
                if (Port == (int)Port_Num.B)
                    lengthAssertion = objComm.m_StrmSrv.GetAssertionMsgs_PortB.Count;

                // Values in amps are scaled by 1000 before being passed. For I = 3 the start is
                // 2750, the step is (int)(0.008 × 1000) = 8, and the end is (6 + 0.25) × 1000 =
                // 6250.
                objtester.ConfigLoadUptoCurrentFoldbackInGen2(sink,
                    CNT_LIMIT * 1000,
                    (int)(ISTEP * 1000),
                    (2 * SrcPDO.Current + Delta) * 1000,
                    4000,
                    100,
                    EloadMode.CC,
                    1,
                    false,
                    VCONNLoading.OFF, 0, 0, 250);

                // Waits for the firmware to report that the configuration ran before reading the
                // foldback result.
                objComm.VerifyIfFwConfigurationExecuted(200);
                #endregion

                double Current = 0;
                double temp = -1;
                double Cnt_Limit = 0;
                #region Current Foldback
                // Only Current is used afterwards. temp is overwritten by the timestamp lookup
                // below, and Cnt_Limit is not read again.
                objtester.ReadFoldbackCurrent(out Current, out Cnt_Limit, out temp);
                // Lets assertion messages from the ramp reach the streamer lists before they are
                // sliced.
                objComm.WaitFor(5000);



                // Stays empty when Port is neither A nor B, and the timestamp lookup below then
                // gets an empty list.
                List<PDMessage> AssertionMsgs = new List<PDMessage>();
                if (Port == (int)Port_Num.A)
                    AssertionMsgs = objComm.m_StrmSrv.GetAssertionMsgs.GetRange(lengthAssertion, objComm.m_StrmSrv.GetAssertionMsgs.Count - lengthAssertion);
                else if (Port == (int)Port_Num.B)
                    AssertionMsgs = objComm.m_StrmSrv.GetAssertionMsgs_PortB.GetRange(lengthAssertion, objComm.m_StrmSrv.GetAssertionMsgs_PortB.Count - lengthAssertion);






                if (Current > 2 * SrcPDO.Current)
                {
                    PDOtest.UpdateTestResult(TestResult.FAIL);
                    PDOtest.UpdateTestDesc("DUT went more than PDO current, Measured current is:" + Current.ToString("#.#####") + " A, [Spec Limit(2*Ipdo) : " + (2 * SrcPDO.Current).ToString("#0.#####") + "A]");
                }
                else
                {

                    // A reading below 95 % of the PDO current (2.85 A for 3 A) means the device
                    // may never have been pushed far enough. The real-time stream is then checked
                    // to see how high the tester actually drove the current.
                    if (Current < SrcPDO.Current * 0.95)
                    {
                        // Gets the time, in seconds as the log line shows, that the assertion
                        // messages mark for the drop.
                        double Time = get_Timestampfordropvoltage(AssertionMsgs, SrcPDO.Current, out temp);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "TBTPwrtesting-> Current1: " + Time.ToString("#0.#####") + "s", DebLogIdentifier.NONE);
                        // Averages the port's current channel starting 0.1 s before that
                        // timestamp, to get the current that was flowing just before the drop.
                        double Ctesterlimit = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)VbusChannel, Time - 0.1, 0.001, true);

                        // If even the streamed average is under 95 % of the PDO current, the
                        // tester never reached the range. The result is NOT_DONE rather than a
                        // device verdict.
                        if (Ctesterlimit < SrcPDO.Current * 0.95)
                        {
                            PDOtest.UpdateTestResult(TestResult.NOT_DONE);
                            PDOtest.UpdateTestDesc("Tester could not increased current, Tester current :" + Ctesterlimit.ToString("#0.#####") + " A.");
                        }

                        else
                        {
                            // The tester did reach the range, so the streamed average is reported
                            // as the point where the device ceased.
                            PDOtest.UpdateTestResult(TestResult.OPERATOR_ASSERTED);
                            PDOtest.UpdateTestDesc("DUT ceased the current at :" + Ctesterlimit.ToString("#0.#####") + " A, [Spec Limit(2*Ipdo) : " + (2 * SrcPDO.Current).ToString("#0.#####") + "A]");
                        }
                    }
                    else
                    {
                        PDOtest.UpdateTestResult(TestResult.OPERATOR_ASSERTED);
                        PDOtest.UpdateTestDesc("DUT ceased the current at :" + (Current).ToString("#0.#####") + " A, [Spec Limit(2*Ipdo) : " + (2 * SrcPDO.Current).ToString("#0.#####") + "A]");
                    }

                }


                #endregion
            }
            catch (Exception e)
            {
                // The exception is only logged. PDOtest keeps whatever result was set before the
                // failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.NONE);
            }
            finally
            {
                // Runs on both success and exception, so the load on the port actually used is
                // always set back to zero.
                objtester.ConfigEload((int)sink, 0, true, 0, false, 100, VCONNLoading.OFF, true);
            }
        }

        /// <summary>
        /// Builds one firmware message group for all given profiles. The group holds a zero-load
        /// step first, then, for each profile and each of nine load steps, an Accept entry, a
        /// PS_RDY entry and a load setting. For two profiles that is 1 + 2 × 9 × 3 = 55 entries.
        /// </summary>
        public FwMsgGrp Send_All_Request(List<PowerProfile> PDOList)
        {
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                // The group type is set before any message is added. If an exception occurs, the
                // caller still gets a typed, partly filled group.
                fwMsgGrp.cfgType = FwMsgCfgType.FLOWCTRL_CTRLINFRA_ONLY;
                // Set to false here and not restored in this method. The code that follows relies
                // only on the calls filling m_databuffer_PDC.
                objtester.IsTesterCommEn = false;
                List<double> VINs = new List<double>();

                // Load percentages that step up from 0 to 100 in quarters and back down to 0, nine
                // steps in all.
                VINs.Add(0.0);
                VINs.Add(25.0);
                VINs.Add(50.0);
                VINs.Add(75.0);
                VINs.Add(100.0);
                VINs.Add(75.0);
                VINs.Add(50.0);
                VINs.Add(25.0);
                VINs.Add(0.0);


                // First entry: a zero-load setting with a 2000 TxTimer, taken from the buffer the
                // ConfigEload call just filled.
                FwMsgCfg fwMsgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                fwMsgCfg1.TxTimer = 2000;
                objtester.ConfigEload((int)C2EloadInd.PORTA, 0, true, 0, false, 100, VCONNLoading.OFF, true);
                fwMsgCfg1.MsgHdrPld.AddRange(objtester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg1);

                // Outer loop over profiles, inner loop over load steps, so each profile goes
                // through the full ramp before the next one starts.
                for (int i = 0; i < PDOList.Count; i++)
                {
                    for (int j = 0; j < VINs.Count; j++)
                    {
                        FwMsgCfg fwMsgCfg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        var vin = VINs[j];

                        // The load is the profile current times the step percentage, e.g. 3 A at
                        // 50 gives 1.5 A. The buffer is copied into fwMsgCfg2 right away, before
                        // later calls overwrite it.
                        objtester.ConfigEload((int)C2EloadInd.PORTA, PDOList[i].Current * (vin / 100), true, 0, true, 100, VCONNLoading.OFF, true);
                        fwMsgCfg2.TxTimer = 250;
                        fwMsgCfg2.MsgHdrPld.AddRange(objtester.m_databuffer_PDC);
                        // The RequestMessage object gets its data object from one of the two
                        // branches below. It is then reused by the PS_RDY setting call further
                        // down.
                        RequestMessage PDOrequest = new RequestMessage(false);

                        if (PDOList[i].supplyType == PowerSupplyType.FIXED || PDOList[i].supplyType == PowerSupplyType.PPS)
                        {
                            // Current × vin equals the step's load current in hundredths of an
                            // amp, e.g. 3 A at 50 gives 150 (1.5 A). At vin 0 both fields are 0,
                            // so the two branches give the same values there.
                            if (vin == 0)
                                PDOrequest.AddFixedVariableRequestDataObj(0, (uint)(PDOList[i].Current * vin), (uint)PDOList[i].Index);
                            else
                                PDOrequest.AddFixedVariableRequestDataObj((uint)(PDOList[i].Current * vin), (uint)(PDOList[i].Current * vin), (uint)PDOList[i].Index);
                            // Called with MSG_REQ_NEX. m_databuffer_PDC holds the result that the
                            // Accept entry below copies.
                            objtester.RequestPacketSetting(USbRegCode.MSG_REQ_NEX, Request_Cfg_Type.b1_Cfg_Tx_Continuous, PDOrequest, 3, true);
                        }
                        else if (PDOList[i].supplyType == PowerSupplyType.Augmented)
                        {
                            // For Augmented entries the operating value is Current*20 and the
                            // voltage is Voltage*50. Both are scaled before conversion to uint.
                            // The request does not follow vin except at zero load.
                            if (vin == 0)
                                PDOrequest.AddProgramRequestDataObj(0, (uint)(PDOList[i].Voltage * 50), (uint)PDOList[i].Index);
                            else
                                PDOrequest.AddProgramRequestDataObj((uint)(PDOList[i].Current * 20), (uint)(PDOList[i].Voltage * 50), (uint)PDOList[i].Index);

                            // Augmented profiles use the PPS variant of the same setting call.
                            objtester.RequestPacketSetting_PPS(USbRegCode.MSG_REQ_NEX, Request_Cfg_Type.b1_Cfg_Tx_Continuous, PDOrequest, 3, true);
                        }

                        //GetAcceptMessage
                        FwMsgCfg AcceptMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        // Copies the buffer left by the request setting call, so this line must
                        // stay after it.
                        AcceptMsgCfg.MsgHdrPld.AddRange(objtester.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(AcceptMsgCfg);

                        FwMsgCfg PSrdyMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                        // The header is set to PS_RDY here. Its 32-bit payload is filled further
                        // down, from a separate setting call.
                        PSrdyMsgCfg.UpdateHeader(MsgType.PS_RDY, 1, 1, false);
                        PSrdyMsgCfg.TxTimer = 1000;
                        // Same supply-type split as above. A profile of any other type gets no
                        // request or PS_RDY setting, and the buffer keeps its earlier contents.
                        if (PDOList[i].supplyType == PowerSupplyType.FIXED || PDOList[i].supplyType == PowerSupplyType.PPS)
                        {
                            objtester.RequestPacketSetting(USbRegCode.MSG_REQ_PS_RDY, Request_Cfg_Type.b1_Cfg_Tx_Continuous, PDOrequest, 3, true);

                        }
                        else if (PDOList[i].supplyType == PowerSupplyType.Augmented)
                        {
                            objtester.RequestPacketSetting_PPS(USbRegCode.MSG_REQ_PS_RDY, Request_Cfg_Type.b1_Cfg_Tx_Continuous, PDOrequest, 3, true);
                        }

                        // The PS_RDY payload comes from the buffer just refreshed by the
                        // RequestPacketSetting call above, so it must be read after that call.
                        byte[] array = objtester.m_databuffer_PDC;
                        // Builds a little-endian uint from the last four buffer bytes. For
                        // example, trailing bytes 0x11 0x22 0x33 0x44 give 0x44332211. A buffer
                        // shorter than four bytes throws, and the catch returns the group built so
                        // far.
                        uint num = ((uint)array[array.Length - 1]) << 24 | ((uint)array[array.Length - 2]) << 16 | ((uint)array[array.Length - 3]) << 8 | array[array.Length - 4];
                        PSrdyMsgCfg.UpdatePayload(new List<uint> { num });
                        // PS_RDY is queued before the load entry from this step, so the load
                        // changes only after PS_RDY in the group.
                        fwMsgGrp.msgList.Add(PSrdyMsgCfg);
                        fwMsgGrp.msgList.Add(fwMsgCfg2);
                    }
                }

            }
            catch (Exception e)
            {
                // Only logs. Entries already added stay in the returned group.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, e.ToString(), DebLogIdentifier.NONE);
            }
            // Returned in all cases, possibly partly filled if an exception stopped the loops.
            return fwMsgGrp;
        }



        /// <summary>
        /// Adds resistance-times-current drops to a measured voltage. The channel being measured
        /// decides which resistance table entries and which measured currents go into the sum.
        /// Outside the USBeVALC2 application, or for any other voltage channel, the input is
        /// returned unchanged. If an exception occurs, the result is the input voltage, because the
        /// sum is assigned only at the end of each branch.
        /// </summary>
        public double AddHWDrop(double actualVoltage, double vbusLoad, double vconnLoad, LSADC_Channel voltageChannel, LSADC_Channel currentChannel, bool isCC1 = true, bool isTwoPort = false)
        {
            double actualVoltageUpdated = actualVoltage;

            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.USBeVALC2)
                {
                    List<LSADC_Channel> adcChannels = new List<LSADC_Channel>();
                    // The set of channels read depends on isTwoPort.
                    var channels = GetChannels(isTwoPort);

                    for (int i = 0; i < channels.Count; i++)
                    {
                        var channel = channels[i];
                        adcChannels.Add(channel);
                    }

                    var lsadcData = objtester.ReadLSADCregisters(adcChannels);

                    // Each value starts at 0 and is updated only if its channel is in the read. A
                    // channel missing from the read contributes no drop.
                    double vconnA = 0, vconnAVbus = 0, vconnAVconn = 0, vconnB = 0, vconnBVbus = 0, vconnBVconn = 0;
                    // Maps each ADC reading to one of six currents: port A VBUS, port A CC1, port
                    // A CC2, and the same three for port B.
                    for (int i = 0; i < lsadcData.Count; i++)
                    {
                        var adcValue = lsadcData[i];

                        if (adcValue.m_Channel == LSADC_Channel.PD_CURRENT_IN)
                        {
                            vconnA = adcValue.dValue;
                        }
                        else if (adcValue.m_Channel == LSADC_Channel.VCONN_CURRENT_CC1)
                        {
                            vconnAVbus = adcValue.dValue;
                        }
                        else if (adcValue.m_Channel == LSADC_Channel.VCONN_CURRENT_CC2)
                        {
                            vconnAVconn = adcValue.dValue;
                        }
                        else if (adcValue.m_Channel == LSADC_Channel.PD_CURRENT_IN_PORTB)
                        {
                            vconnB = adcValue.dValue;
                        }
                        else if (adcValue.m_Channel == LSADC_Channel.VCONN_CURRENT_CC1_PORTB)
                        {
                            vconnBVbus = adcValue.dValue;
                        }
                        else if (adcValue.m_Channel == LSADC_Channel.VCONN_CURRENT_CC2_PORTB)
                        {
                            vconnBVconn = adcValue.dValue;
                        }
                    }

                    // R1 is reused for every lookup. Each product is taken right after its lookup,
                    // so each drop uses its own resistance.
                    double VConnLastPort = 0, VConnPortBCurrentPort = 0, VConnPortBNextPort = 0, VConnPortBLastPort = 0;
                    double R1 = 0;

                    // Port A VBUS voltage: the lookups pass true as the first argument and use
                    // STEP_1. Port B terms are added only when isTwoPort is set.
                    if (voltageChannel == LSADC_Channel.PD_VOLTAGE_IN || voltageChannel == LSADC_Channel.VBUS_DMA_VOLTAGE)
                    {

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"DMA voltage: {LSADC_Channel.VBUS_DMA_VOLTAGE.DeclaredName()}: {actualVoltage}", DebLogIdentifier.NONE);

                        // The resistance data is indexed by the current controller index, so each
                        // controller uses its own table.
                        R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBLastPort = R1 * vconnA;

                        // isCC1 decides whether the CC1 or the CC2 VCONN current and resistance
                        // are added.
                        if (isCC1)
                        {
                            R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC1, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnLastPort = R1 * vconnAVbus;

                            if (isTwoPort)
                            {
                                R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC1_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                                VConnPortBCurrentPort = R1 * vconnBVbus;

                                R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                                VConnPortBNextPort = R1 * vconnB;
                            }
                        }
                        else
                        {
                            R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC2, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnLastPort = R1 * vconnAVconn;

                            if (isTwoPort)
                            {
                                R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC2_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                                VConnPortBCurrentPort = R1 * vconnBVconn;

                                R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                                VConnPortBNextPort = R1 * vconnB;
                            }
                        }
                        // Example: 20.0 V measured, R 0.05 Ω at 3 A and R 0.1 Ω at 0.2 A on one
                        // port give 20.0 + 0.15 + 0.02 = 20.17 V.
                        actualVoltageUpdated = actualVoltage + VConnLastPort + VConnPortBCurrentPort + VConnPortBNextPort + VConnPortBLastPort;
                    }
                    else if (voltageChannel == LSADC_Channel.PD_VOLTAGE_IN_PORTB || voltageChannel == LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"DMA voltage: {LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB.DeclaredName()}: {actualVoltage}", DebLogIdentifier.NONE);
                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBLastPort = R1 * vconnB;

                        if (isCC1)
                        {
                            R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC1, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnLastPort = R1 * vconnAVbus;

                            R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC1_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBCurrentPort = R1 * vconnBVbus;

                            R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBNextPort = R1 * vconnA;
                        }
                        else
                        {
                            R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC2, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnLastPort = R1 * vconnAVconn;

                            R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VCONN_VOLTAGE_CC2_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBCurrentPort = R1 * vconnBVconn;

                            R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_1, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBNextPort = R1 * vconnA;
                        }
                        // Port B VBUS voltage gets the same four-term sum.
                        actualVoltageUpdated = actualVoltage + VConnLastPort + VConnPortBCurrentPort + VConnPortBNextPort + VConnPortBLastPort;
                    }
                    else if (voltageChannel == LSADC_Channel.VCONN_VOLTAGE_CC1)
                    {
                        // Port A CC1 VCONN voltage uses STEP_2 resistances: VBUS and CC1 on port
                        // A, plus port B terms only with isTwoPort.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"DMA voltage: {LSADC_Channel.VCONN_VOLTAGE_CC1.DeclaredName()}: {actualVoltage}", DebLogIdentifier.NONE);

                        R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnLastPort = R1 * vconnA;

                        R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VCONN_VOLTAGE_CC1, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBLastPort = R1 * vconnAVbus;

                        if (isTwoPort)
                        {
                            R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBCurrentPort = R1 * vconnB;

                            R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VCONN_VOLTAGE_CC1_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBNextPort = R1 * vconnBVbus;
                        }
                        actualVoltageUpdated = actualVoltage + VConnLastPort + VConnPortBCurrentPort + VConnPortBNextPort + VConnPortBLastPort;
                    }
                    else if (voltageChannel == LSADC_Channel.VCONN_VOLTAGE_CC2)
                    {
                        // Port A CC2 VCONN voltage follows the same pattern as CC1, but with the
                        // TBT_RESISTANCE_CHN_VBUS table channel.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"DMA voltage: {LSADC_Channel.VCONN_VOLTAGE_CC2.DeclaredName()}: {actualVoltage}", DebLogIdentifier.NONE);

                        R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnLastPort = R1 * vconnA;

                        R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VCONN_VOLTAGE_CC2, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBLastPort = R1 * vconnAVconn;

                        if (isTwoPort)
                        {
                            R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBCurrentPort = R1 * vconnB;

                            R1 = ModuleHelper.GetResistance(true, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VCONN_VOLTAGE_CC2_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            VConnPortBNextPort = R1 * vconnBVconn;
                        }
                        actualVoltageUpdated = actualVoltage + VConnLastPort + VConnPortBCurrentPort + VConnPortBNextPort + VConnPortBLastPort;
                    }
                    else if (voltageChannel == LSADC_Channel.VCONN_VOLTAGE_CC1_PORTB)
                    {
                        // Port B CC1 VCONN voltage: false-flag STEP_2 lookups, with all four terms
                        // always added.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"DMA voltage: {LSADC_Channel.VCONN_VOLTAGE_CC1_PORTB.DeclaredName()}: {actualVoltage}", DebLogIdentifier.NONE);
                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnLastPort = R1 * vconnA;

                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VCONN_VOLTAGE_CC1, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBCurrentPort = R1 * vconnAVbus;

                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBNextPort = R1 * vconnB;

                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_STEP_2, LSADC_Channel.VCONN_VOLTAGE_CC1_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBLastPort = R1 * vconnBVbus;
                        actualVoltageUpdated = actualVoltage + VConnLastPort + VConnPortBCurrentPort + VConnPortBNextPort + VConnPortBLastPort;
                    }
                    else if (voltageChannel == LSADC_Channel.VCONN_VOLTAGE_CC2_PORTB)
                    {
                        // Port B CC2 VCONN voltage: false-flag CHN_VBUS lookups, with all four
                        // terms always added.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"DMA voltage: {LSADC_Channel.VCONN_VOLTAGE_CC2_PORTB.DeclaredName()}: {actualVoltage}", DebLogIdentifier.NONE);
                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VBUS_DMA_VOLTAGE, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnLastPort = R1 * vconnA;

                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VCONN_VOLTAGE_CC2, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBCurrentPort = R1 * vconnAVconn;

                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VBUS_DMA_VOLTAGE_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBNextPort = R1 * vconnB;

                        R1 = ModuleHelper.GetResistance(false, TBT_RESISTANCE_CHANNEL.TBT_RESISTANCE_CHN_VBUS, LSADC_Channel.VCONN_VOLTAGE_CC2_PORTB, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        VConnPortBLastPort = R1 * vconnBVconn;
                        actualVoltageUpdated = actualVoltage + VConnLastPort + VConnPortBCurrentPort + VConnPortBNextPort + VConnPortBLastPort;
                    }


                }


                else
                {
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.NONE);
            }

            // Returns the corrected voltage from a matching branch, or the measured voltage
            // otherwise.
            return actualVoltageUpdated;
        }

        /// <summary>
        /// Writes streamed samples to two timestamped CSV files in a fixed report folder. One file
        /// comes from ConstructDataTable with its flag false, named Data_, and the other with the
        /// flag true, named ADC_. A null list writes nothing.
        /// </summary>
        public void SaveStreamerData(List<RealTimeDataModule.LSADC_DMARead> streamerDatas)
        {
            try
            {
                if (streamerDatas != null)
                {
                    DataTable streamerData = new DataTable();
                    // Groups the samples by channel. LINQ GroupBy keeps the order in which each
                    // channel first appears, and both tables are built from this same grouping.
                    List<List<RealTimeDataModule.LSADC_DMARead>> groupBy = streamerDatas.GroupBy(sample => sample.Channel)
                               .Select(grp => grp.ToList()).ToList();
                    ConstructDataTable(streamerData, groupBy, false);

                    string streamerDataPath = "C:\\Tekvale\\USBPD-C2-Browser-App\\Report\\TempReport\\TBT\\";
                    // Creates the folder on first use so that the CSV writes do not fail on a
                    // missing directory.
                    if (!Directory.Exists(streamerDataPath))
                    {
                        Directory.CreateDirectory(streamerDataPath);
                    }

                    // A fresh timestamp is taken for each file name, so two runs do not overwrite
                    // each other's files.
                    string fileDataPath = streamerDataPath + "Data_" + ModuleHelper.GetCurrentDateAndTime() + ".csv";
                    DataTableToCSV(streamerData, fileDataPath);

                    DataTable streamerAdcData = new DataTable();
                    // A second table built from the same groups with the flag set to true, written
                    // to the ADC_ file.
                    ConstructDataTable(streamerAdcData, groupBy, true);

                    fileDataPath = streamerDataPath + "ADC_" + ModuleHelper.GetCurrentDateAndTime() + ".csv";
                    DataTableToCSV(streamerAdcData, fileDataPath);
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged. If the first file was written before the failure, it
                // stays on disk without its ADC_ partner.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.NONE);
            }
        }

    }
}
