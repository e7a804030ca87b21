/*
 * Checks the VBUS and VCONN voltages that a set of tester ports deliver during a test run, and
 * collects the outcome into report rows and a pass/fail result tree. Port data for each iteration
 * moves through several steps in turn. UpdateTheMeasurement samples recorded channel data at the
 * iteration's time-stamped message. AddHardwareDrop, when called, adds back the resistive drop
 * computed from the measured currents. ValidateTheMeasurement then applies the voltage and current
 * limits. Update_TS_Assertion must run before UpdateTheMeasurement, because iterations without a
 * time-stamped message are skipped; report rows go to shared lists on ModuleHelper, which the
 * constructor and Clear_TheReportTable empty, and the class also decodes raw capability payloads
 * into PD messages and PDO selections.
 */
namespace C2APIScript.Helpers
{
    using AppFrameWork;
    using C2APIScript.Model;
    using C2APIScript.ViewModel;
    using SelvaDex;
    using BeltaRex.SysData;
    using C2SysData = CalibLibrary.SysData.C2EPR.Baseboard.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization.Json;
    using System.Windows.Forms;
    using USB_PDModule.TBT;
    using IxneRio;
    using System.Diagnostics.Eventing.Reader;
    using USB_PDModule;
    using TestCaseHelper;
    using Newtonsoft.Json;
    using SelvaDex.PD_Model;
    using System.Runtime.CompilerServices;
    using TestType = SelvaDex.MsgTypeSec;

    /// <summary>
    /// Holds the controller used for channel selection and capability reads, and the test name
    /// shown in progress output. Most methods catch their own exceptions and log them through the
    /// host's debug logger. Callers therefore see a null, a default value or unchanged data rather
    /// than an exception.
    /// </summary>
    public class TBT_Validation_Helper
    {
        #region Private variables
        /// <summary>
        /// Controller passed in at construction. It selects the active controller index before a
        /// port is sampled or corrected, and it reads capability payloads. It is not null-checked,
        /// so a null here shows up as a logged exception on first use.
        /// </summary>
        private BrivatraC2Controller _apiControllerObj;
        /// <summary>
        /// Name of the compliance test; it is read only by UpdateProgressStatus, to label the
        /// console line.
        /// </summary>
        private string m_ComplianceTestEnum;
        #endregion

        #region Public Property
        /// <summary>
        /// Plain accessor for the test name. Set it before calling UpdateProgressStatus so the
        /// progress line names the test.
        /// </summary>
        public string ComplianceTestEnum
        {
            get { return m_ComplianceTestEnum; }
            set { m_ComplianceTestEnum = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructing a helper empties the shared report lists on ModuleHelper, so rows built by
        /// an earlier helper are lost. Create the helper before any rows are added for the run that
        /// is to be reported.
        /// </summary>
        public TBT_Validation_Helper(BrivatraC2Controller apiControllerObj)
        {
            _apiControllerObj = apiControllerObj;
            Clear_TheReportTable();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Wraps the Port_Execution_Model constructor so that a throwing constructor gives a logged
        /// error and a null return instead of an exception. Callers must check for null before
        /// adding the result to an iteration. isMainPort and isCClineFlip default to false.
        /// </summary>
        public Port_Execution_Model Compose_Port_Execution_Data(int testerIndex, ControllerPort port, int pdoIndex, double vbusVoltage, double vbusCur, double vconnPwr, bool isMainPort = false, bool isCClineFlip = false)
        {
            Port_Execution_Model _tempData = null;
            try
            {
                _tempData = new Port_Execution_Model(testerIndex, port, pdoIndex, vbusVoltage, vbusCur, vconnPwr, isMainPort, isCClineFlip);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }            
            return _tempData;
        }

        /// <summary>
        /// Finds the next time-stamped assertion for the iteration's main port, taken here as
        /// tester 0 on P1. A match is the first message on that port whose object position equals
        /// the port's PDO index and whose global index is greater than startIndex. On a match the
        /// message is stored on the iteration and its global index is returned, so feeding that
        /// back as startIndex makes each later search begin after the last match. Example:
        /// startIndex 10 with matches at 12 and 30 returns 12, and the next call from 12 finds 30.
        /// With no match, startIndex comes back unchanged.
        /// </summary>
        private int Get_TS_Assertion(List<PDMessage> pdMsgCollec,
            Iteration_Data iterData,
            int startIndex)
        {
            try
            {                
                if (iterData != null)
                {
                    Port_Execution_Model mainPortData = iterData.PortExecutionDatas.Find(x => x.TesterIndex == 0 && x.Port == ControllerPort.P1);
                    if (mainPortData != null)
                    {
                        PDMessage pdMsg = pdMsgCollec?.Find(x => x.TimeStampData.Port == mainPortData.Port && x.TimeStampData.ObjectPosition == mainPortData.PdoIndex && x.ActualGlobalIndex > startIndex);
                        if (pdMsg != null)
                        {
                            iterData.TS_Assertion_Msg = pdMsg;
                            startIndex = pdMsg.ActualGlobalIndex;
                        }
                    }
                }                
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return startIndex;
        }
        /// <summary>
        /// Pairs iterations with time-stamped messages by position only: the i-th Time_Stamped
        /// message becomes the i-th iteration's TS_Assertion_Msg. Nothing is assigned unless the
        /// two counts are equal. For example, 4 iterations and 4 messages pair one to one, while 4
        /// and 5 leave every TS_Assertion_Msg as it was. A null message collection makes the Count
        /// call throw, and the catch only logs it.
        /// </summary>
        public void Update_TS_Assertion(List<Iteration_Data> iterDatas,
            List<PDMessage> ctrl1_P1_MsgCollec)
        {
            try
            {
                List<PDMessage> tsLst = ctrl1_P1_MsgCollec?.FindAll(x => x.msgTypeSec == TestType.Time_Stamped);
                if (iterDatas.Count == tsLst.Count)
                {
                    for (int i = 0; i < iterDatas.Count; i++)
                    {
                        Iteration_Data iterData = iterDatas[i];
                        iterData.TS_Assertion_Msg = tsLst[i];
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }

        /// <summary>
        /// Fills the measured voltage and current fields of each port from recorded channel data.
        /// All four values for a port are sampled at the same instant, the stop time of the
        /// iteration's assertion message. The try wraps the whole loop, so one exception stops all
        /// remaining iterations and ports.
        /// </summary>
        public void UpdateTheMeasurement(List<Iteration_Data> fourPortIterDatas)
        {
            try
            {
                for (int i = 0; i < fourPortIterDatas.Count; i++)
                {
                    Iteration_Data iterDatum = fourPortIterDatas[i];
                    if (iterDatum.TS_Assertion_Msg != null)
                    {
                        for (int j = 0; j < iterDatum.PortExecutionDatas.Count; j++)
                        {
                            // Default channel set, used for ports other than P2 and P4 when there
                            // is no flip. DMA3 feeds the VBUS voltage, DMA4 the VCONN voltage,
                            // DMA0 Measured_VBUS_Cur and DMA1 Measured_VCONN_Cur. The set is
                            // declared anew for each port, so one port's overrides never carry
                            // over to the next.
                            LSADC_Channel vConn = LSADC_Channel.DMA4, vBus = LSADC_Channel.DMA3, ccLine_I = LSADC_Channel.DMA0, ccLine_V = LSADC_Channel.DMA1;
                            Port_Execution_Model portExeDatum = iterDatum.PortExecutionDatas[j];
                            // P2 and P4 read a second bank of channels: DMA12, DMA13, DMA9 and
                            // DMA10. A CC line flip moves only the VCONN voltage channel and the
                            // ccLine_V channel: to DMA14 and DMA11 for these ports, or to DMA5 and
                            // DMA2 for the others.
                            if (portExeDatum.Port == ControllerPort.P2 || portExeDatum.Port == ControllerPort.P4)
                            {
                                vBus = LSADC_Channel.DMA12; vConn = LSADC_Channel.DMA13;
                                ccLine_I = LSADC_Channel.DMA9; ccLine_V = LSADC_Channel.DMA10;
                                if (portExeDatum.IsCCLineFlip)
                                {
                                    vConn = LSADC_Channel.DMA14;
                                    ccLine_V = LSADC_Channel.DMA11;
                                }
                            }
                            else
                            {
                                if (portExeDatum.IsCCLineFlip)
                                {
                                    vConn = LSADC_Channel.DMA5;
                                    ccLine_V = LSADC_Channel.DMA2;
                                }
                            }
                            // The controller index is set to the port's tester before the chunk
                            // lookup and the sampling that follow.
                            _apiControllerObj.SetControllerIndex(portExeDatum.TesterIndex);
                            int intChunkStartIndex = 0;
                            // Looks up the recorded chunk for the assertion's stop time and fills
                            // intChunkStartIndex through out, for use by each sample below. When
                            // no chunk is found, the port's measured fields keep whatever they
                            // held before.
                            RTDataChunk rtDataChunk = FWAppObj.FWHost.RTDataManager.Get_ExpectedRTChunk(iterDatum.TS_Assertion_Msg.dStopTime, out intChunkStartIndex);
                            if (rtDataChunk != null)
                            {
                                // Each channel enum is cast to int to serve as the channel
                                // argument, and every read uses the same chunk, start index and
                                // stop time.
                                portExeDatum.Measured_VBUS_Volt = FWAppObj.FWHost.RTDataManager.GetValueAtTime(rtDataChunk, intChunkStartIndex, (int)vBus, iterDatum.TS_Assertion_Msg.dStopTime,true);
                                portExeDatum.Measured_VCONN_Volt = FWAppObj.FWHost.RTDataManager.GetValueAtTime(rtDataChunk, intChunkStartIndex, (int)vConn, iterDatum.TS_Assertion_Msg.dStopTime,true);
                                portExeDatum.Measured_VBUS_Cur = FWAppObj.FWHost.RTDataManager.GetValueAtTime(rtDataChunk, intChunkStartIndex, (int)ccLine_I, iterDatum.TS_Assertion_Msg.dStopTime,true);
                                portExeDatum.Measured_VCONN_Cur = FWAppObj.FWHost.RTDataManager.GetValueAtTime(rtDataChunk, intChunkStartIndex, (int)ccLine_V, iterDatum.TS_Assertion_Msg.dStopTime,true);
                            }
                        }
                    }

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }

        /// <summary>
        /// Builds one result group per iteration, with one child result per port inside it. Each
        /// port is checked against limits derived from its applied VBUS voltage and against the
        /// fixed VCONN range of 4.25 V to 5.5 V. The same limit values are repeated in
        /// updatetesttabel and Update_TheReportTable, so a change must be made in all three places.
        /// With vconnpwrval false, the VCONN check looks at voltage only. fourPortValidData must be
        /// non-null; a null iteration list ends the loop at once because of the null-conditional
        /// Count.
        /// </summary>
        public void ValidateTheMeasurement(List<Iteration_Data> fourPortIterDatas,
            Port_Validation_Data fourPortValidData,
            bool vconnpwrval= true)

        {
            try
            {
                for (int iPort = 0; iPort < fourPortIterDatas?.Count; iPort++)
                {
                    Iteration_Data iterationDatum = fourPortIterDatas[iPort];
                    Port_Execution_Model mainPortData = iterationDatum.GetMainPortExeData();
                    PDTestResult valTestResult = new PDTestResult("", "");

                    // The group name is taken from the main port and gets a "CCline flip:" prefix
                    // when that port's flip flag is set.
                    if (mainPortData.IsCCLineFlip)
                    {
                        valTestResult.TestName = string.Format("CCline flip: Controller_{0}_Main Port_{1}", mainPortData.TesterIndex, mainPortData.Port.DeclaredName());
                    }
                    else
                    {
                        valTestResult.TestName = string.Format("Controller_{0}_Main Port_{1}", mainPortData.TesterIndex, mainPortData.Port.DeclaredName());
                    }

                    // Adds one sorted row group for the whole iteration before the per-port loop
                    // below adds per-port rows to the A and B lists, so each port appears in both
                    // report forms.
                    updatetesttabel(iterationDatum.PortExecutionDatas, mainPortData, vconnpwrval);

                    for (int iportexedata = 0; iportexedata < iterationDatum.PortExecutionDatas.Count; iportexedata++)
                    {
                        Port_Execution_Model portExeDatum = iterationDatum.PortExecutionDatas[iportexedata];
                        // The child name lists controller, port, PDO index and the applied VBUS
                        // and VCONN values. The two checks below write their descriptions into
                        // this same object.
                        PDTestResult singleTestResult = new PDTestResult(string.Format("Controller {0} - Port {1} - PDO#: {2} VBUS {3}V@{4}A VCONN {5}V@{6}A", portExeDatum.TesterIndex, portExeDatum.Port.DeclaredName(), portExeDatum.PdoIndex, portExeDatum.Applied_VBUS_Voltage, portExeDatum.Applied_VBUS_Cur, portExeDatum.Applied_VCONN_Voltage, portExeDatum.Applied_VCONN_Cur), "");
                        // Example: an applied 20 V gives limits of 19 V to 21 V, while exactly 5 V
                        // gives 4.75 V to 5.5 V.
                        double vbusMinLimit = Get_VBUS_Min_Limit(portExeDatum.Applied_VBUS_Voltage);
                        double vbusMaxLimit = Get_VBUS_Max_Limit(portExeDatum.Applied_VBUS_Voltage);
                        double vconnMinLimit = 4.25;
                        double vconnMaxLimit = 5.5;
                        // The VBUS and VCONN checks both write to the same result; a VCONN pass
                        // does not replace a VBUS failure.
                        Validate_VBUS_Volt(portExeDatum.Measured_VBUS_Volt, vbusMinLimit, vbusMaxLimit, portExeDatum.Measured_VBUS_Cur, portExeDatum.Applied_VBUS_Cur, portExeDatum.TesterIndex, portExeDatum.Port, singleTestResult);
                        // The VBUS outcome is captured here because the VCONN check overwrites the
                        // shared result. If VCONN leaves anything other than Pass, that result
                        // stands; only a VCONN Pass is replaced by the saved VBUS outcome.
                        TestResult vbusResult = singleTestResult.TestResult;
                        Validate_VCONN_Volt(portExeDatum.Measured_VCONN_Volt, vconnMinLimit, vconnMaxLimit, portExeDatum.Measured_VCONN_Cur, portExeDatum.Applied_VCONN_Pwr, portExeDatum.TesterIndex, portExeDatum.Port, singleTestResult, vconnpwrval);
                        if (singleTestResult.TestResult == TestResult.Pass)
                            singleTestResult.TestResult = vbusResult;
                        // Update_TheReportTable works out the row's pass state again from the same
                        // measured values, independently of singleTestResult.
                        Update_TheReportTable(portExeDatum, vconnpwrval);
                        valTestResult.AddTest(singleTestResult);
                    }
                    fourPortValidData.TestDetails.TestResultObject.AddTest(valTestResult);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }      

        /// <summary>
        /// The lower limit is 95% of the applied voltage; for example, 9 V gives 8.55 V and 0 gives
        /// 0.
        /// </summary>
        public double Get_VBUS_Min_Limit(double inputVolt)
        {
            double vMinLimit = 0.0;
            try { vMinLimit = inputVolt * 0.95; }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return vMinLimit;
        }
        /// <summary>
        /// The upper limit is 105% of the applied voltage, except at exactly 5.0 V, which gets a
        /// fixed 5.5 V instead of 5.25 V. The comparison is exact, so 4.999 V falls under the 105%
        /// rule and gets about 5.249 V.
        /// </summary>
        public double Get_VBUS_Max_Limit(double inputVolt)
        {
            double vMaxLimit = 0.0;
            try
            {
                if (inputVolt == 5.0)
                    vMaxLimit = 5.5;
                else
                    vMaxLimit = inputVolt * 1.05;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return vMaxLimit;
        }
        /// <summary>
        /// appliedLoad is the port's applied VBUS current, and the outcome plus a description are
        /// written into valTestResult. Example: appliedLoad 3 A puts the threshold at 1.8 A; a
        /// measured 2.9 A then leads to the voltage check, while 1.2 A reports
        /// Fail_Tester_Load_Not_Applied. With appliedLoad 0 the threshold is 0, so any positive
        /// current leads to the voltage check.
        /// </summary>
        public void Validate_VBUS_Volt(double vbusVolt,
            double vbusMinLimit,
            double vbusMaxLimit,
            double vbusCur,
            double appliedLoad,
            int testerIndex,
            ControllerPort port,
            PDTestResult valTestResult)

        {
            try
            {
                double maxLoadPerPort = 0.6;
                double maxCurrentLimit = maxLoadPerPort * appliedLoad; // In terms of percentage applied to Tester Current. If tester max load is 100%(3A) CC1 limit = +/-3A*60%, if load is 10%(0.3A) CC1 Limit = +/-0.3A*60%. Fixed the VBUSCC1minLoading = CC1*.6
                // The voltage is judged only when the measured VBUS current is above 60% of the
                // applied load. At or below that, the result is Fail_Tester_Load_Not_Applied,
                // whatever the voltage.
                if (vbusCur > maxCurrentLimit)
                {
                    // Both limits are inclusive. The measured voltage is printed with up to six
                    // decimals, while the limits use default formatting.
                    if (vbusVolt >= vbusMinLimit && vbusVolt <= vbusMaxLimit)
                    {
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VBUS voltage within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vbusVolt.ToString("0.######"), vbusMinLimit, vbusMaxLimit));
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VBUS voltage is not within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vbusVolt.ToString("0.######"), vbusMinLimit, vbusMaxLimit));
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail_Tester_Load_Not_Applied);
                    valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} Tester failed to apply the e-Load. Obtained current {2}A", testerIndex, port.DeclaredName(), vbusCur.ToString("0.######")));
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }
        /// <summary>
        /// Judges VCONN and writes the result into valTestResult. With vconnpwrval true, the
        /// measured current decides whether the voltage is judged at all; with it false, only the
        /// inclusive voltage range counts.
        /// </summary>
        public void Validate_VCONN_Volt(double vconnVolt, double vconnMinLimit, double vconnMaxLimit,double vconnCur,
                                           double appliedVconnPwr,int testerIndex, ControllerPort port, PDTestResult valTestResult, bool vconnpwrval=true)
        {
            try
            {
                if (vconnpwrval)
                {
                    // When VCONN power was applied, more than 0.1 A must flow. When none was
                    // applied the threshold drops to 0, so any positive current still leads to the
                    // voltage check.
                    double maxCurrentLimit = 0.1; // In terms of Amps.
                    if (appliedVconnPwr == 0)
                    {
                        maxCurrentLimit = 0;
                    }
                    if (vconnCur > maxCurrentLimit)
                    {
                        if (vconnVolt >= vconnMinLimit && vconnVolt <= vconnMaxLimit)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN voltage within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vconnVolt.ToString("0.######"), vconnMinLimit, vconnMaxLimit));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN voltage is not within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vconnVolt.ToString("0.######"), vconnMinLimit, vconnMaxLimit));
                        }
                    }
                    else
                    {
                        // Applied power with current at or below 0.1 A always ends in
                        // Fail_Tester_Load_Not_Applied, in the outer else branch. Without applied
                        // power, a small negative reading is tolerated: from -0.01 A up to 0 A the
                        // voltage is still checked, and only a reading below -0.01 A fails.
                        // Example: -0.005 A at 5.0 V passes, while -0.02 A fails as load not
                        // applied.
                        if (appliedVconnPwr == 0)
                        {
                            double maxCurrentLimitForDisabled = -0.01;
                            if (vconnCur < maxCurrentLimitForDisabled)
                            {
                                valTestResult.UpdateTestResult(TestResult.Fail_Tester_Load_Not_Applied);
                                valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN Current is not within range. Obtained current {2}A.", testerIndex, port.DeclaredName(), vconnCur.ToString("0.######")));
                            }
                            else
                            {
                                if (vconnVolt >= vconnMinLimit && vconnVolt <= vconnMaxLimit)
                                {
                                    valTestResult.UpdateTestResult(TestResult.Pass);
                                    valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN voltage within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vconnVolt.ToString("0.######"), vconnMinLimit, vconnMaxLimit));
                                }
                                else
                                {
                                    valTestResult.UpdateTestResult(TestResult.Fail);
                                    valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN voltage is not within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vconnVolt.ToString("0.######"), vconnMinLimit, vconnMaxLimit));
                                }
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail_Tester_Load_Not_Applied);
                            valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN Current is not within range. Obtained current {2}A.", testerIndex, port.DeclaredName(), vconnCur.ToString("0.######")));
                        }
                    }

                }
                else
                {
                    // With the power check turned off, only the inclusive voltage range decides
                    // the result.
                    if (vconnVolt >= vconnMinLimit && vconnVolt <= vconnMaxLimit)
                    {
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN voltage within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vconnVolt.ToString("0.######"), vconnMinLimit, vconnMaxLimit));
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc(string.Format("Tester_{0}:Port_{1} VCONN voltage is not within range. Obtained voltage {2}V. Spec limit {3}V: {4}V", testerIndex, port.DeclaredName(), vconnVolt.ToString("0.######"), vconnMinLimit, vconnMaxLimit));
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }
        /// <summary>
        /// Appends the rows in Table_Data to all four shared report lists, so the same row objects
        /// appear in each list. A null or empty Table_Data adds nothing.
        /// </summary>
        public TbtMeasurementsUpdate UpdateTable(Port_Validation_Data fourPortValidData)
        {
            TbtMeasurementsUpdate _tempData = null;
            try
            {
                if (fourPortValidData.Table_Data?.Count > 0)
                {
                    ModuleHelper.objportAdatalst.AddRange(fourPortValidData.Table_Data);
                    ModuleHelper.objportBdatalst.AddRange(fourPortValidData.Table_Data);
                    ModuleHelper.objportAdatalst_CClineFlip.AddRange(fourPortValidData.Table_Data);
                    ModuleHelper.objportBdatalst_CClineFlip.AddRange(fourPortValidData.Table_Data);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return _tempData;
        }

        /// <summary>
        /// Adds the result to ModuleHelper.ComplTestList. When that list is null, the result is
        /// dropped with no log entry.
        /// </summary>
        public void AddTestResult(PDTestResult valTestResult)
        {
            try
            {
                if (ModuleHelper.ComplTestList != null)
                {
                    ModuleHelper.ComplTestList.Add(valTestResult);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }

        /// <summary>
        /// Updating report table
        /// </summary>
        private void updatetesttabel(List<Port_Execution_Model> portExeDatas, Port_Execution_Model mainPortExeData, bool vconnpwrval = true)
        {
            // Builds one report row per port of the iteration. Each row carries the applied VBUS
            // values, the fixed VCONN values 5 and 0.3, the measured values, and a pass state from
            // Validate using the same limit values as ValidateTheMeasurement. The rows are stored
            // as a single list inside objporttbtDatalst_Flip or objporttbtDatalst, chosen by the
            // main port's flip flag rather than each port's own. There is no catch here, so an
            // exception goes up to ValidateTheMeasurement's handler.
            List<TbtMeasurementsUpdate> portDatalst = new List<TbtMeasurementsUpdate>();
            
            for (int j = 0; j < portExeDatas.Count; j++)
            {
                Port_Execution_Model portExeDatum = portExeDatas[j];
                TbtMeasurementsUpdate TstTbtMeas = new TbtMeasurementsUpdate(portExeDatum.PdoIndex, portExeDatum.TesterIndex, portExeDatum.IsMainPort, portExeDatum.Port);
                TstTbtMeas.Update_Initial_Values(portExeDatum.Applied_VBUS_Voltage, portExeDatum.Applied_VBUS_Cur, 5, 0.3);
                TstTbtMeas.Update_Measured_Values(portExeDatum.Measured_VBUS_Volt, portExeDatum.Measured_VBUS_Cur, portExeDatum.Measured_VCONN_Volt, portExeDatum.Measured_VCONN_Cur);
                double vbusMinLimit =  Get_VBUS_Min_Limit(portExeDatum.Applied_VBUS_Voltage);
                double vbusMaxLimit = Get_VBUS_Max_Limit(portExeDatum.Applied_VBUS_Voltage);
                double vconnMinLimit = 4.25;
                double vconnMaxLimit = 5.5;
                TstTbtMeas.Validate(vbusMinLimit, vbusMaxLimit, vconnMinLimit, vconnMaxLimit, vconnpwrval);
                portDatalst.Add(TstTbtMeas);
            }
            // Rows are ordered by tester index, then by the port enum's value, so all of tester
            // 0's rows come before tester 1's. Both branches sort the same way and differ only in
            // the target list.
            if (mainPortExeData.IsCCLineFlip)
            {
                var ordList = portDatalst.OrderBy(order => order.TesterIndex).ThenBy(order => order.Port).ToList();
                ModuleHelper.objporttbtDatalst_Flip.Add(ordList);
            }
            else
            {
                var ordList = portDatalst.OrderBy(order => order.TesterIndex).ThenBy(order => order.Port).ToList();
                ModuleHelper.objporttbtDatalst.Add(ordList);
            }
        }

        /// <summary>
        /// Adds two rows for one port that are built separately but are identical, one to an A list
        /// and one to a B list. Because they are separate instances, changing one list's row does
        /// not show in the other. The port's own flip flag picks the _CClineFlip lists over the
        /// plain ones.
        /// </summary>
        private void Update_TheReportTable(Port_Execution_Model portExeData, bool vconnpwrval = true)
        {
            try
            {
                TbtMeasurementsUpdate tstTbtMeas = new TbtMeasurementsUpdate(portExeData.PdoIndex, portExeData.TesterIndex, portExeData.IsMainPort, portExeData.Port);
                tstTbtMeas.Update_Initial_Values(portExeData.Applied_VBUS_Voltage, portExeData.Applied_VBUS_Cur, 5, 0.3); // 5V 0.3A is always applied to VCONN.
                tstTbtMeas.Update_Measured_Values(portExeData.Measured_VBUS_Volt, portExeData.Measured_VBUS_Cur, portExeData.Measured_VCONN_Volt, portExeData.Measured_VCONN_Cur);
                double vbusMinLimit = Get_VBUS_Min_Limit(portExeData.Applied_VBUS_Voltage);
                double vbusMaxLimit = Get_VBUS_Max_Limit(portExeData.Applied_VBUS_Voltage);
                double vconnMinLimit = 4.25;
                double vconnMaxLimit = 5.5;
                // Validate receives the same limit values used by the checks in
                // ValidateTheMeasurement.
                tstTbtMeas.Validate(vbusMinLimit, vbusMaxLimit, vconnMinLimit, vconnMaxLimit,vconnpwrval);
                if (portExeData.IsCCLineFlip)
                {
                    ModuleHelper.objportAdatalst_CClineFlip.Add(tstTbtMeas);
                }
                else
                {
                    ModuleHelper.objportAdatalst.Add(tstTbtMeas);
                }
                TbtMeasurementsUpdate tstTbtMeas1 = new TbtMeasurementsUpdate(portExeData.PdoIndex, portExeData.TesterIndex, portExeData.IsMainPort, portExeData.Port);
                tstTbtMeas1.Update_Initial_Values(portExeData.Applied_VBUS_Voltage, portExeData.Applied_VBUS_Cur, 5, 0.3); // 5V 0.3A is always applied to VCONN.
                tstTbtMeas1.Update_Measured_Values(portExeData.Measured_VBUS_Volt, portExeData.Measured_VBUS_Cur, portExeData.Measured_VCONN_Volt, portExeData.Measured_VCONN_Cur);
                tstTbtMeas1.Validate(vbusMinLimit, vbusMaxLimit, vconnMinLimit, vconnMaxLimit,vconnpwrval);
                if (portExeData.IsCCLineFlip)
                {
                    ModuleHelper.objportBdatalst_CClineFlip.Add(tstTbtMeas1);
                }
                else
                {
                    ModuleHelper.objportBdatalst.Add(tstTbtMeas1);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }

        /// <summary>
        /// Clears the in-memory active report table
        /// </summary>
        public void Clear_TheReportTable()
        {
            // Empties all six shared lists; the null-conditional calls skip any list that is null.
            // The constructor calls this, and it is public, so it can also be called between runs.
            try
            {
                ModuleHelper.objportAdatalst?.Clear();
                ModuleHelper.objportAdatalst_CClineFlip?.Clear();
                ModuleHelper.objportBdatalst?.Clear();
                ModuleHelper.objportBdatalst_CClineFlip?.Clear();
                ModuleHelper.objporttbtDatalst?.Clear();
                ModuleHelper.objporttbtDatalst_Flip?.Clear();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }

        /// <summary>
        /// Turns a raw capability payload into a PDMessage. The payload is a 2-byte header followed
        /// by 4-byte data objects, which are collected into a dictionary keyed from 1 in read order
        /// and decoded together. A null or empty payload returns null. If an exception occurs after
        /// the message has been created, the partly filled message is returned.
        /// </summary>
        public PDMessage DecodeCapabilityPayload(Byte[] payloadArr, bool isTesterCapability)
        {
            PDMessage pdMsg = null;
            try
            {
                if (payloadArr != null && payloadArr.Length!=0)
                {
                    pdMsg = new PDMessage();
                    
                    Byte[] data = new Byte[2];
                    byte headerLen = 2;
                    // Copies at most two header bytes; a 1-byte payload leaves the second byte 0
                    // rather than throwing.
                    Buffer.BlockCopy(payloadArr, 0, data, 0, (payloadArr.Length < headerLen  ? payloadArr.Length : headerLen));
                    UInt16 pdMsgHeader = BitConverter.ToUInt16(data, 0); //Get PD Message Header Field (2 bytes)
                    MessageHeader msgHeader = UsbPDHelper.UpdateMsgHeader(pdMsgHeader);
                    Dictionary<byte, byte[]> dictPayloads = new Dictionary<byte, byte[]>();
                    MsgType msgtype = UsbPDHelper.GetPD_MsgType((uint)msgHeader.MsgType, (uint)msgHeader.NoOfDataObj, (uint)msgHeader.SpecRev, (uint)msgHeader.Extended);
                    bool blnIsValidPayload = true;
                    byte payloadCnt = 1;
                    int _currOffsetInCapabilityPayload = headerLen;
                    // For ordinary messages, data objects are read from offset 2 until
                    // IsValidPayload rejects one, and the rejected object is not stored. The loop
                    // depends on GetPayloadBytes moving the offset forward through its ref
                    // argument.
                    if (msgtype != MsgType.ExtendedSourceCapabilities)
                    {
                        while (blnIsValidPayload)
                        {
                            byte[] payload4Bytes = UsbPDHelper.GetPayloadBytes(payloadArr, ref _currOffsetInCapabilityPayload);
                            blnIsValidPayload = UsbPDHelper.IsValidPayload(payload4Bytes);
                            if (blnIsValidPayload)
                            {
                                dictPayloads.Add(payloadCnt, payload4Bytes);
                                payloadCnt++;
                            }
                        }
                    }
                    else
                    {
                        // In BAB5.0.0 the Pin Assignment-CMP was modified and it applies to all port. Obtain the PD3.1 baseline of EPR CAP then.
                        var eeprData = payloadArr.Skip(2).ToList();
                        // Combines the two extended-header bytes that follow the message header,
                        // low byte first; for example, 0x1A then 0x00 gives 0x001A. The mask keeps
                        // 16 bits, and a payload shorter than four bytes throws here and ends in
                        // the catch.
                        uint uintHeader = (((uint)eeprData[1] << 8) | (eeprData[0])) & 0xFFFF;
                        var epRDOData = UsbPDHelper.GetExtendedHeaderDetails(uintHeader);
                        var eprPDOElement = epRDOData.GetPDOElement(PDOEnum.poi_MaxEPRAVPPDOByte1, "");
                        // Data objects begin after both headers, at byte offset 4.
                        _currOffsetInCapabilityPayload = 4;
                        int iterationCount = 0;
                        while (blnIsValidPayload)
                        {
                            byte[] payload4Bytes = UsbPDHelper.GetPayloadBytes(payloadArr, ref _currOffsetInCapabilityPayload);
                            // The EPR check uses the maximum AVS PDO value from the extended
                            // header. iterationCount carries state between successive calls, so it
                            // must not be reset inside the loop.
                            blnIsValidPayload = UsbPDHelper.IsValidEPRPayload(payload4Bytes, eprPDOElement.ParamValue,ref iterationCount);
                            if (blnIsValidPayload)
                            {
                                dictPayloads.Add(payloadCnt, payload4Bytes);
                                payloadCnt++;
                            }
                        }
                    }
                    List<byte> portPinAssgnmtDetailedCollec = new List<byte>();
                    // DecodePayload receives the whole dictionary together with the message type
                    // and spec revision. A null result leaves PdoList as the new message created
                    // it.
                    var pdoLst = UsbPDHelper.DecodePayload(dictPayloads, msgtype, msgHeader.SpecRev, isTesterCapability, out portPinAssgnmtDetailedCollec);
                    if (pdoLst != null)
                    {
                        pdMsg.PdoList.AddRange(pdoLst);
                    }
                    // The message type and the raw 16-bit header are set even when no PDOs were
                    // decoded.
                    pdMsg.msgType = msgtype;
                    pdMsg.Header = pdMsgHeader;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ ex}"); }
            return pdMsg;
        }
        /// <summary>
        /// Reads the capability payload for the given port, with isTesterCapability choosing what
        /// is read and also passed on to decoding. The payload is decoded and converted into PDO
        /// selections, and the decoded message is returned through pdMsg. The result is null when
        /// nothing is read or decoding fails, and pdMsg stays null when nothing is read. The raw
        /// bytes are logged as decimals joined by " , ", for example "18 , 52", only when a payload
        /// was read.
        /// </summary>
        public List<PsTestSelection> GetPDOCollec(ControllerPort port, bool isTesterCapability, out PDMessage pdMsg)
        {
            List<PsTestSelection> pdoCollec = null;
            pdMsg = null;
            try
            {
                var payload = _apiControllerObj.ReadCapabilities(isTesterCapability, port);
                if (payload != null)
                {
                    pdMsg = DecodeCapabilityPayload(payload, isTesterCapability);
                    if (pdMsg != null)
                    {
                        pdoCollec = USB_PDModule.ModuleHelper.GetPDO_SrcList(pdMsg);
                    }
                    string logDump = string.Join(" , ", payload);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"{MethodBase.GetCurrentMethod().Name}{logDump}");
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return pdoCollec;
        }
        /// <summary>
        /// Same as the overload above, without returning the decoded message. Here the log call
        /// comes after the payload check rather than inside it, so it runs whether or not a payload
        /// came back.
        /// </summary>
        public List<PsTestSelection> GetPDOCollec(ControllerPort port, bool isTesterCapability)
        {
            List<PsTestSelection> pdoCollec = null;
            try
            {
                var payload = _apiControllerObj.ReadCapabilities(isTesterCapability, port);
                if (payload != null)
                {
                    PDMessage pdMsg = DecodeCapabilityPayload(payload, isTesterCapability);
                    if (pdMsg != null)
                    {
                        pdoCollec = USB_PDModule.ModuleHelper.GetPDO_SrcList(pdMsg);
                    }
                }
                string logDump = string.Join(" , ", payload);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"{MethodBase.GetCurrentMethod().Name}{logDump}");
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return pdoCollec;
        }
        /// <summary>
        /// Adds the computed resistive drop onto the measured VBUS and VCONN voltages of P1 and P2
        /// for each iteration. It adds to the current values, so it must run after
        /// UpdateTheMeasurement, which would otherwise overwrite the result. It must also run only
        /// once per iteration, since a second call adds the drop again. ValidateTheMeasurement sees
        /// corrected values only if this method runs before it, and a tester lacking either P1 or
        /// P2 keeps its values as measured.
        /// </summary>
        public void AddHardwareDrop(List<Iteration_Data> iterationDatas)
        {
            try
            {
                for (int i = 0; i < iterationDatas.Count; i++)
                {
                    var iterationDatum = iterationDatas[i];
                    var portExecutionDatas = new List<Port_Execution_Model>();
                    // Only controller indexes 0 and 1 are visited, so ports on other testers are
                    // not corrected. The index is set before the corrections, whose resistance
                    // lookups read FWAppObj.FWHost.Controller_Index.
                    for (int j = 0; j < 2; j++)
                    {
                        _apiControllerObj.C2_API_Controller.Set_ControllerIndex(j);
                        portExecutionDatas = GetTesterSpecifcPortExecutionData(iterationDatum, j);
                        if (portExecutionDatas != null)
                        {
                            Port_Execution_Model pOneData = portExecutionDatas.Find(data => data.Port == ControllerPort.P1);
                            Port_Execution_Model pTwoData = portExecutionDatas.Find(data => data.Port == ControllerPort.P2);
                            if (pOneData != null && pTwoData != null)
                            {
                                LSADC_Channel curChannel = LSADC_Channel.DMA42;
                                // Every correction receives all four currents of P1 and P2. Only
                                // voltages change, so later corrections in this block still see
                                // the original currents.
                                pOneData.Measured_VBUS_Volt = GetCalculatedHardwareDrop(pOneData.Measured_VBUS_Volt, curChannel, pOneData.IsCCLineFlip, pOneData.Measured_VBUS_Cur, pOneData.Measured_VCONN_Cur, pTwoData.Measured_VBUS_Cur, pTwoData.Measured_VCONN_Cur);
                                // P1's VCONN channel follows the same flip choice as in
                                // UpdateTheMeasurement: DMA5 when flipped, otherwise DMA4.
                                curChannel = LSADC_Channel.DMA4;
                                if (pOneData.IsCCLineFlip)
                                    curChannel = LSADC_Channel.DMA5;
                                pOneData.Measured_VCONN_Volt = GetCalculatedHardwareDrop(pOneData.Measured_VCONN_Volt, curChannel, pOneData.IsCCLineFlip, pOneData.Measured_VBUS_Cur, pOneData.Measured_VCONN_Cur, pTwoData.Measured_VBUS_Cur, pTwoData.Measured_VCONN_Cur);

                                curChannel = LSADC_Channel.DMA43;
                                pTwoData.Measured_VBUS_Volt = GetCalculatedHardwareDrop(pTwoData.Measured_VBUS_Volt, curChannel, pTwoData.IsCCLineFlip, pOneData.Measured_VBUS_Cur, pOneData.Measured_VCONN_Cur, pTwoData.Measured_VBUS_Cur, pTwoData.Measured_VCONN_Cur);
                                curChannel = LSADC_Channel.DMA13;
                                // DMA14 is used when P1's flip flag is set, otherwise DMA13.
                                if (pOneData.IsCCLineFlip)
                                    curChannel = LSADC_Channel.DMA14;
                                pTwoData.Measured_VCONN_Volt = GetCalculatedHardwareDrop(pTwoData.Measured_VCONN_Volt, curChannel, pTwoData.IsCCLineFlip, pOneData.Measured_VBUS_Cur, pOneData.Measured_VCONN_Cur, pTwoData.Measured_VBUS_Cur, pTwoData.Measured_VCONN_Cur);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }

        /// <summary>
        /// Returns one tester's ports in an iteration, or null when the iteration is null, which is
        /// logged as information. A tester with no ports gives an empty list, not null.
        /// </summary>
        private List<Port_Execution_Model> GetTesterSpecifcPortExecutionData(Iteration_Data singleIterationData, int controllerIndex)
        {
            List<Port_Execution_Model> _temp = null;
            try
            {
                if (singleIterationData != null)
                {
                    _temp = singleIterationData.PortExecutionDatas.FindAll(data => data.TesterIndex == controllerIndex);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"{MethodBase.GetCurrentMethod().Name}singleIterationData obj is null");
                }

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return _temp;
        }

        #endregion

        #region Hardware drop calculation

        /// <summary>
        /// Returns actualVoltage plus four I*R terms, one for each of P1 VBUS, P1 VCONN, P2 VBUS
        /// and P2 VCONN current, each using a resistance from GetResistance for the active
        /// controller's table. curChannel picks the resistance channel: CH_ZLT_2 for DMA3, DMA42,
        /// DMA12 and DMA43, CH_YLT_3 for DMA5 and DMA14, and CH_YLT_4 for DMA4 and DMA13. The
        /// boolean is true for DMA3, DMA42, DMA5 and DMA4. Any other channel, or an exception,
        /// returns the voltage unchanged. Example: 19.8 V with only P1 VBUS drawing 3 A through
        /// 0.05 ohm gives 19.95 V.
        /// </summary>
        private double GetCalculatedHardwareDrop(double actualVoltage, LSADC_Channel curChannel, bool isCC1, double p1VbusCur, double p1VconnCur, double p2VbusCur, double p2VconnCur)
        {
            double measuredVoltage = actualVoltage;
            try
            {
                double p1VCONN = 0, p2VCONN = 0, p2VBus = 0, p1VBUS = 0, rv;
                switch (curChannel)
                {
                    case LSADC_Channel.DMA3:
                    case LSADC_Channel.DMA42:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"DMA voltage: {LSADC_Channel.DMA42.DeclaredName()}: {actualVoltage}");
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        // In this branch isCC1, which receives the port's flip flag, chooses the
                        // VCONN resistances: DMA5 and DMA14 when set, DMA4 and DMA13 otherwise.
                        p1VBUS = rv * p1VbusCur;
                        if (isCC1)
                        {
                            rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA5, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p1VCONN = rv * p1VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA14, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VCONN = rv * p2VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VBus = rv * p2VbusCur;
                        }
                        else
                        {
                            rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA4, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p1VCONN = rv * p1VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA13, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VCONN = rv * p2VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VBus = rv * p2VbusCur;
                        }
                        measuredVoltage = actualVoltage + p1VCONN + p2VCONN + p2VBus + p1VBUS;
                        break;
                    case LSADC_Channel.DMA12:
                    case LSADC_Channel.DMA43:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"DMA voltage: {LSADC_Channel.DMA43.DeclaredName()}: {actualVoltage}");
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        // Here p1VBUS holds the term for P2's VBUS current and p2VBus the term for
                        // P1's. The sum below does not depend on which variable holds which term.
                        p1VBUS = rv * p2VbusCur;
                        if (isCC1)
                        {
                            rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA5, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p1VCONN = rv * p1VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA14, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VCONN = rv * p2VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VBus = rv * p1VbusCur;
                        }
                        else
                        {
                            rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA4, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p1VCONN = rv * p1VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA13, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VCONN = rv * p2VconnCur;
                            rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_ZLT_2, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                            p2VBus = rv * p1VbusCur;
                        }
                        measuredVoltage = actualVoltage + p1VCONN + p2VCONN + p1VBUS + p2VBus;
                        break;
                    // The VCONN channel cases ignore isCC1 and always use the same four resistance
                    // channels for their case.
                    case LSADC_Channel.DMA5:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"DMA voltage: {LSADC_Channel.DMA5.DeclaredName()}: {actualVoltage}");
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VBUS = rv * p1VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA5, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VCONN = rv * p1VconnCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VBus = rv * p2VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA14, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VCONN = rv * p2VconnCur;
                        measuredVoltage = actualVoltage + p1VCONN + p2VCONN + p2VBus + p1VBUS;
                        break;
                    case LSADC_Channel.DMA4:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"DMA voltage: {LSADC_Channel.DMA4.DeclaredName()}: {actualVoltage}");
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VBUS = rv * p1VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA4, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VCONN = rv * p1VconnCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VBus = rv * p2VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(true, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA13, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VCONN = rv * p2VconnCur;
                        measuredVoltage = actualVoltage + p1VCONN + p2VCONN + p2VBus + p1VBUS;
                        break;
                    case LSADC_Channel.DMA14:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"DMA voltage: {LSADC_Channel.DMA14.DeclaredName()}: {actualVoltage}");
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VBUS = rv * p1VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA5, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VCONN = rv * p1VconnCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VBus = rv * p2VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_3, LSADC_Channel.DMA14, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VCONN = rv * p2VconnCur;
                        measuredVoltage = actualVoltage + p1VCONN + p2VCONN + p2VBus + p1VBUS;
                        break;
                    case LSADC_Channel.DMA13:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"DMA voltage: {LSADC_Channel.DMA13.DeclaredName()}: {actualVoltage}");
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA42, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VBUS = rv * p1VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA4, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p1VCONN = rv * p1VconnCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA43, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VBus = rv * p2VbusCur;
                        rv = USB_PDModule.ModuleHelper.GetResistance(false, C2SysData.TBT_RESISTANCE_CHANNEL.CH_YLT_4, LSADC_Channel.DMA13, USB_PDModule.ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index]);
                        p2VCONN = rv * p2VconnCur;
                        measuredVoltage = actualVoltage + p1VCONN + p2VCONN + p2VBus + p1VBUS;
                        break;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
            return measuredVoltage;
        }

        #endregion

        #region ProgressStatus
        /// <summary>
        /// Clears the console and prints the test name with status * 12.5 percent, so 8 steps reach
        /// 100%. For example, status 4 prints 50.00%, and values above 8 print more than 100%.
        /// Console.Clear throws when output is redirected or there is no console; the catch logs it
        /// and nothing is printed.
        /// </summary>
        public void UpdateProgressStatus(int status = 0)
        {
            try
            {
                Console.Clear();
                var progressStatus = status * 12.5;
                Console.WriteLine($"Running Test {m_ComplianceTestEnum} [PROGRESS {progressStatus:F}%]");
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}",DebLogIdentifier.Message); }
        }
        #endregion

        #region Serialize and Deserialize
        /// <summary>
        /// Writes only objportAdatalst, the non-flipped A rows, as JSON to a fixed path; the B
        /// lists and flipped lists are not saved.
        /// </summary>
        public void SerializeData(List<Iteration_Data> fourPortIterDatas)
        {         

            try
            {
                string filename = @"C:\TestLab\AppData\tbttabe.json";
                JSONSerializer.SerializeData(ModuleHelper.objportAdatalst, filename);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ ex}"); }
        }

        /// <summary>
        /// Reads a fixed-path JSON file as a list of TbtMeasurementsUpdate; any exception from the
        /// read is logged.
        /// </summary>
        public void DeserializeData()
        {
            try
            {
                string filename = @"C:\TestLab\AppData\tbttable.json";
                JSONSerializer.DeserializeData(filename, typeof(List<TbtMeasurementsUpdate>));
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ ex}"); }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Label for a controller: the declared name of OriginType.Tester followed by the one-based
        /// number, so index 0 becomes number 1. There is no catch here.
        /// </summary>
        public string GetTesterDesc(int controllerNum)
        {
            return $"{OriginType.Tester.DeclaredName()} {controllerNum + 1}";
        }

        #endregion
    }
}
