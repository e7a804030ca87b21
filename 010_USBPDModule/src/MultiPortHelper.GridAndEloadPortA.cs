/*
 * Grades one row of a port's measurement table from measured VBUS and VCONN voltage and current,
 * and programs the electronic load for port A. UpdateVBUS_VCONNGridCell finds the row through
 * GetVbuswithInd, which searches one of four ModuleHelper lists chosen by port number and CC-line
 * flip. It then copies the ADC readings, derives the VBUS bands through VoltagelimitOffSet, and
 * classifies VBUS and then VCONN. Finally it stores the measurements and appends two child results
 * to the caller's PDTestResult, and zeroes the caller's ADC model in finally. CalculateTBTPower
 * lowers a VCONN current in small steps to bring its power into the window.
 * EloadConfiguration_PortA selects PORT_A on PD_Controller, builds a VCONN/VBUS load list and
 * hands it to objtester.ConfigEload, with separate rules for Tester3 and other application types.
 */
using System;
using System.Reflection;
using Flir.Atlas.Image;
using System.Collections.Generic;
using Flir.Atlas.Live;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;
using SelvaDex;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    //MultiPort
    public partial class MultiPortHelper
    {
        #region Multiport     

        /// <summary>
        /// This method is used to set result immediately when there is a safe power result difference
        /// in App for respective row its required to update our grid with ADC values
        /// </summary>
        /// <param name="valTestResult">this is the test result object for specfic test method</param>
        /// <param name="rowInd">This is table row index</param>
        /// <param name="portNo">Port Number</param>
        /// <param name="stdVoltage">This is the standard voltage to be delivered as per spec</param>
        /// <param name="stdCurrent">This is the expected current</param>
        /// <param name="ObtVoltage">This is the acutal voltage which we have got</param>
        /// <param name="ObtCurrent">This is the actual current we got</param>
        /// <param name="tbtADCModel">Voltage and current ADC values</param>
        /// <returns>TbtMeasurementsUpdate object</returns>
        public TbtMeasurementsUpdate UpdateVBUS_VCONNGridCell(TestCaseHelper.PDTestResult valTestResult, int rowInd, int portNo, double stdVoltage, double stdCurrent, double obtVoltage, double obtCurrent, double obtVcVoltage, double obtVcCurrent, TBTADCModel tbtADCModel, bool IsCCLineFlip = false, double startTime = 0, double stopTime = 0, int slNo = 0, bool isDMMWrite = false, bool vconnpwrval = true)
        {
            // Stays null when no row matches; if an exception is thrown after the lookup, the
            // partly updated row object is still returned.
            TbtMeasurementsUpdate objMeasurementupdate = null;
            try
            {             
                //measurment update
                objMeasurementupdate = GetVbuswithInd(rowInd, portNo, IsCCLineFlip);                
                // VCONN is graded only when Ra is enabled for the port: port 2 reads its own flag,
                // and every other port number reads Enable_Ra.
                bool bTest_Cond_VConn = false;
                if (portNo == 2)
                    bTest_Cond_VConn = ModuleHelper.Enable_Ra_Port2;
                else
                    bTest_Cond_VConn = ModuleHelper.Enable_Ra;

                // VBUS voltage is graded only when the measured current exceeds 60% of the
                // requested current; for example, stdCurrent 3 A needs more than 1.8 A.
                double dMarginLimit = 0.6;

                // With no matching row nothing is graded, only the inputs are logged, and
                // valTestResult gets no child results.
                if (objMeasurementupdate != null)
                {
                    objMeasurementupdate.VBUSVoltADC = tbtADCModel.VBUSVoltADC;
                    objMeasurementupdate.VBUSCurADC = tbtADCModel.VBUSCurADC;
                    objMeasurementupdate.VCONNVoltADC = tbtADCModel.VCONNVoltADC;
                    objMeasurementupdate.VCONNCurADC = tbtADCModel.VCONNCurADC;
                    objMeasurementupdate.SlNo = slNo;
                    // Child test names embed the row's configured loads, e.g.
                    // "<TestName>_VBUS_Load_3A"; they are built here, before dVConn_Crnt may be
                    // zeroed below, so the name keeps the configured value.
                    PDTestResult tempValTestResultVBUS = new TestCaseHelper.PDTestResult(valTestResult.TestName + "_VBUS_Load_" + objMeasurementupdate.dLoad.ToString() + "A", "");
                    PDTestResult tempValTestResultVCONN = new TestCaseHelper.PDTestResult(valTestResult.TestName + "_VCONN_Load_" + objMeasurementupdate.dVConn_Crnt.ToString() + "A", "");
                    //Vbus Readbabck_Limits
                    double dVBUSVoltOffSet = 0, dVBUSMaxPass = 0, dVBUSMaxFail = 0, dVBUSMinPass = 0, dVBUSMinFail = 0, dVbusMinLimit = 0, dVbusMaxLimit = 0;
                  
                    // Marginal offset is 2% of the nominal voltage, e.g. 20 V gives 0.4 V.
                    dVBUSVoltOffSet = objMeasurementupdate.dVBUS_volt * 0.02;
                    dVbusMinLimit = GetVBUSMinVoltageLimit(objMeasurementupdate.dVBUS_volt);
                    dVbusMaxLimit = GetVBUSMaxVoltageLimit(objMeasurementupdate.dVBUS_volt);

                    // Outputs map as MinPass = min + offset, MinFail = min - offset, MaxFail = max
                    // + offset and MaxPass = max - offset, so the marginal bands straddle each
                    // limit; on applications other than Tester1 all four equal the plain limits
                    // and the marginal bands are empty.
                    VoltagelimitOffSet(dVBUSVoltOffSet, out dVBUSMinPass, out dVBUSMinFail, out dVBUSMaxFail, out dVBUSMaxPass, dVbusMinLimit, dVbusMaxLimit);
                    // Spec window is nominal ±5%: 5 V gives 4.75 to 5.25, which the next line
                    // widens at the top to 5.5 by exact comparison, so only a maximum computed as
                    // exactly 5.25 is changed.
                    double dSlimitVMin = (objMeasurementupdate.dVBUS_volt - (objMeasurementupdate.dVBUS_volt * 0.05));
                    double dSlimitVMax = objMeasurementupdate.dVBUS_volt + (objMeasurementupdate.dVBUS_volt * 0.05);
                    if (dSlimitVMax == 5.25) dSlimitVMax = 5.5;
                    objMeasurementupdate.dSpecLimitVBUSmin = dSlimitVMin;
                    objMeasurementupdate.dSpecLimitVBUSmax = dSlimitVMax;
                    // VCONN spec limits are the fixed 5 V safe window whatever the row's nominal
                    // VBUS.
                    objMeasurementupdate.dSpecLimitVCONNmin = PDSpecLimits.vconnSafe5V_Min;
                    objMeasurementupdate.dSpecLimitVCONNmax = PDSpecLimits.vconnSafe5V_Max;
    
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, string.Format("{0}: dVBUS Current: " , portNo) + obtCurrent.ToString(), DebLogIdentifier.FromDebugFile);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, string.Format("{0}: dVBUS Voltage: " , portNo) + obtVoltage.ToString(), DebLogIdentifier.FromDebugFile);
                    //In case of zero current limits to be satisfied
                    if (obtCurrent <= 0 && stdCurrent == 0)
                    {
                        // Only a reading below -10 counts as a failed load; anything from -10 to 0
                        // takes the same status as an in-band reading.
                        double dCurrMinFail = -10;
                        if (obtCurrent < dCurrMinFail)
                        {
                            objMeasurementupdate.resultVBUSvolt = TestResult.Incomplete;
                            tempValTestResultVBUS.UpdateTestResult(TestResult.Incomplete);
                            tempValTestResultVBUS.UpdateTestDesc(string.Format("{0}could not load expected current", FWAppObj.FWHost.ApplicationType.DeclaredName()), -1, false);
                        }
                        else
                        {
                            tempValTestResultVBUS.UpdateTestResult(TestResult.Equipment_Not_Tested);
                            objMeasurementupdate.resultVBUSvolt = TestResult.Equipment_Not_Tested;
                        }
                    }
                    else
                    {
                          // A stdCurrent of 0 with a positive reading passes this test (anything >
                          // 0) and is graded; a positive request with a reading at or below 60%
                          // goes to the Incomplete branch.
                          if (obtCurrent > (stdCurrent * dMarginLimit))
                          {
                            
                            // All comparisons are strict, so a reading exactly equal to a
                            // threshold matches none of the bands below and reaches the final
                            // else.
                            if (obtVoltage < dVBUSMinFail || obtVoltage > dVBUSMaxFail)
                            {
                                objMeasurementupdate.resultVBUSvolt = TestResult.TestFail;
                                tempValTestResultVBUS.UpdateTestResult(TestResult.TestFail);
                            }
                            else if (obtVoltage > dVBUSMinFail && obtVoltage < dVBUSMinPass)
                            {
                                // Tester3 reports no marginal status; a reading in the lower
                                // marginal band gets the same status as an in-band one.
                                if (FWAppObj.FWHost.ApplicationType == AppType.Tester3)
                                {
                                    tempValTestResultVBUS.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                    objMeasurementupdate.resultVBUSvolt = TestResult.Equipment_Not_Tested;
                                }
                                else
                                {
                                    // Other applications mark the lower band as marginal and add a
                                    // note to the description.
                                    objMeasurementupdate.resultVBUSvolt = TestResult.Marginal_Result;
                                    tempValTestResultVBUS.UpdateTestDesc("Please check the voltage manually with DMM/E-load", -1, false);
                                    tempValTestResultVBUS.UpdateTestResult(TestResult.Marginal_Result);
                                }
                            }
                            else if (obtVoltage > dVBUSMaxPass && obtVoltage < dVBUSMaxFail)
                            {
                                // Same handling for the upper marginal band, between MaxPass and
                                // MaxFail.
                                if (FWAppObj.FWHost.ApplicationType == AppType.Tester3)
                                {
                                    tempValTestResultVBUS.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                    objMeasurementupdate.resultVBUSvolt = TestResult.Equipment_Not_Tested;
                                }
                                else
                                {
                                    objMeasurementupdate.resultVBUSvolt = TestResult.Marginal_Result;
                                    tempValTestResultVBUS.UpdateTestDesc(" Please check the voltage manually with DMM/E-load", -1, false);
                                    tempValTestResultVBUS.UpdateTestResult(TestResult.Marginal_Result);
                                }
                            }
                            else
                            {
                                tempValTestResultVBUS.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                objMeasurementupdate.resultVBUSvolt = TestResult.Equipment_Not_Tested;
                            }
                        }
                        else
                        {
                            // Load not reached: marked Incomplete first, then raised to TestFail
                            // if the voltage is outside the plain limits, which ignore the
                            // offsets; the Incomplete description stays in both cases.
                            objMeasurementupdate.resultVBUSvolt = TestResult.Incomplete;
                            tempValTestResultVBUS.UpdateTestResult(TestResult.Incomplete);
                            tempValTestResultVBUS.UpdateTestDesc(string.Format("{0} could not load expected current", FWAppObj.FWHost.ApplicationType.DeclaredName()), -1, false);
                            if (obtVoltage < dVbusMinLimit || obtVoltage > dVbusMaxLimit)
                            {
                                objMeasurementupdate.resultVBUSvolt = TestResult.TestFail;
                                tempValTestResultVBUS.UpdateTestResult(TestResult.TestFail);
                            }
                        }
                    }
                    // When true, VCONN is graded on current and power; when false, only on voltage
                    // (the else branch).
                    if (vconnpwrval == true)
                    {
                        // Threshold for a usable VCONN reading is 0.1 A; with no VBUS request it
                        // drops to 0 and the row's VCONN load is cleared, which also makes the
                        // power check below compare 0 against 0.2.
                        double dMinCurr = 0.1; //in amps
                        if (stdCurrent == 0)
                        {
                            dMinCurr = 0;
                            objMeasurementupdate.dVConn_Crnt = 0;
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, string.Format("{0} dVConn Current: " , portNo) + obtVcCurrent.ToString(), DebLogIdentifier.FromDebugFile);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, string.Format("{0} dVConn Voltage: " , portNo) + obtVcVoltage.ToString(), DebLogIdentifier.FromDebugFile);
                        // Strictly greater, so a zero reading is still treated as no VCONN current
                        // even when the threshold is 0.
                        if (obtVcCurrent > dMinCurr)
                        {
                            if (bTest_Cond_VConn == true)
                            {
                                if (obtVcVoltage < PDSpecLimits.vconnSafe5V_Min || obtVcVoltage > PDSpecLimits.vconnSafe5V_Max)
                                {
                                    objMeasurementupdate.resultVCONNvolt = TestResult.TestFail;
                                    tempValTestResultVCONN.UpdateTestResult(TestResult.TestFail);
                                }
                                else
                                {
                                    // With no VBUS current requested, an in-window VCONN voltage
                                    // is enough.
                                    if (stdCurrent != 0)
                                    {
                                        // VCONN power in watts, e.g. 5.0 V × 0.2 A = 1.0 W.
                                        double tagValue = (double)obtVcCurrent * (double)obtVcVoltage;
                                        double vconnpwr = 0.2;
                                        // Exact comparison: only rows whose configured VCONN load
                                        // is exactly 0.2 skip the power-window check.
                                        if (objMeasurementupdate.dVConn_Crnt == vconnpwr)
                                        {
                                            if (obtVcVoltage < PDSpecLimits.vconnSafe5V_Min || obtVcVoltage > PDSpecLimits.vconnSafe5V_Max)
                                            {
                                                tempValTestResultVCONN.UpdateTestResult(TestResult.Incomplete);
                                                tempValTestResultVCONN.UpdateTestDesc(string.Format("{0} could not load expected current", FWAppObj.FWHost.ApplicationType.DeclaredName()), -1, false);
                                                objMeasurementupdate.resultVCONNvolt = TestResult.Incomplete;
                                            }
                                            else
                                            {
                                                tempValTestResultVCONN.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                                objMeasurementupdate.resultVCONNvolt = TestResult.Equipment_Not_Tested;
                                            }
                                        }
                                        else
                                        {
                                            // If power is outside the window, the current is
                                            // recomputed by CalculateTBTPower and overwrites
                                            // obtVcCurrent, and the adjusted value is what gets
                                            // stored in dMeasure_VCONN_crnt further down.
                                            if (tagValue < PDSpecLimits.vconnSafePower_Min || tagValue > PDSpecLimits.vconnSafePower_Max)
                                            {
                                                obtVcCurrent = CalculateTBTPower(obtVcVoltage, obtVcCurrent);
                                                tagValue = (double)obtVcCurrent * (double)obtVcVoltage;
                                                if (tagValue >= PDSpecLimits.vconnSafePower_Min && tagValue <= PDSpecLimits.vconnSafePower_Max)
                                                {
                                                    tempValTestResultVCONN.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                                    objMeasurementupdate.resultVCONNvolt = TestResult.Equipment_Not_Tested;
                                                }
                                                else
                                                {
                                                    // Power still outside the window after adjustment is
                                                    // reported as Incomplete rather than TestFail.
                                                    tempValTestResultVCONN.UpdateTestResult(TestResult.Incomplete);
                                                    tempValTestResultVCONN.UpdateTestDesc(string.Format("{0} could not load expected current", FWAppObj.FWHost.ApplicationType.DeclaredName()), -1, false);
                                                    objMeasurementupdate.resultVCONNvolt = TestResult.Incomplete;
                                                }
                                            }
                                            else
                                            {
                                                tempValTestResultVCONN.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                                objMeasurementupdate.resultVCONNvolt = TestResult.Equipment_Not_Tested;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        tempValTestResultVCONN.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                        objMeasurementupdate.resultVCONNvolt = TestResult.Equipment_Not_Tested;
                                    }
                                }
                            }
                            else
                            {
                                // VCONN not enabled on this port: Not_Applicable whatever was
                                // measured.
                                tempValTestResultVCONN.UpdateTestResult(TestResult.Not_Applicable);
                                objMeasurementupdate.resultVCONNvolt = TestResult.Not_Applicable;
                            }
                        }
                        else
                        {
                            if (bTest_Cond_VConn == true)
                            {
                                // VCONN was enabled but no usable current was drawn.
                                objMeasurementupdate.resultVCONNvolt = TestResult.Incomplete;
                                tempValTestResultVCONN.UpdateTestResult(TestResult.Incomplete);
                                tempValTestResultVCONN.UpdateTestDesc(string.Format("{0} could not load expected current", FWAppObj.FWHost.ApplicationType.DeclaredName()), -1, false);
                            }
                            else
                            {
                                tempValTestResultVCONN.UpdateTestResult(TestResult.Not_Applicable);
                                objMeasurementupdate.resultVCONNvolt = TestResult.Not_Applicable;
                            }
                        }
                    }
                    else
                    {
                        // Voltage-only grading, used when vconnpwrval is false.
                        if (bTest_Cond_VConn == true)
                        {
                            if (obtVcVoltage < PDSpecLimits.vconnSafe5V_Min || obtVcVoltage > PDSpecLimits.vconnSafe5V_Max)
                            {
                                objMeasurementupdate.resultVCONNvolt = TestResult.TestFail;
                                tempValTestResultVCONN.UpdateTestResult(TestResult.TestFail);
                            }
                            else
                            {
                                tempValTestResultVCONN.UpdateTestResult(TestResult.Equipment_Not_Tested);
                                objMeasurementupdate.resultVCONNvolt = TestResult.Equipment_Not_Tested;
                            }
                        }
                        else
                        {
                            tempValTestResultVCONN.UpdateTestResult(TestResult.Not_Applicable);
                            objMeasurementupdate.resultVCONNvolt = TestResult.Not_Applicable;
                        }
                    }

                    #region add to Sql

                    // With isDMMWrite set, the stored voltages are left untouched and only the
                    // currents are written.
                    if (!isDMMWrite)
                    {
                        objMeasurementupdate.dMeasure_Vbus_V = obtVoltage;
                        objMeasurementupdate.dMeasure_VCONN_Volt = obtVcVoltage;
                        objMeasurementupdate.dMeasure_VBUS_crnt = obtCurrent;
                        objMeasurementupdate.dMeasure_VCONN_crnt = obtVcCurrent;
                    }
                    else
                    {
                        objMeasurementupdate.dMeasure_VBUS_crnt = obtCurrent;
                        objMeasurementupdate.dMeasure_VCONN_crnt = obtVcCurrent;
                        objMeasurementupdate.dMeasure_VBUS_crnt = obtCurrent;
                        objMeasurementupdate.dMeasure_VCONN_crnt = obtVcCurrent;
                    }
                    // Whenever the row was found, both child results are appended, after grading
                    // is complete.
                    valTestResult.AddTest(tempValTestResultVBUS);
                    valTestResult.AddTest(tempValTestResultVCONN);
                    #endregion
                }
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, string.Format("{0}-TbtMeasurementsUpdate object is null: rowInd-{1},portNo-{2},stdVoltage-{3},stdCurrent-{4},obtVoltage-{5},obtCurrent-{6},obtVcVoltage-{7},obtVcCurrent-{8}", MethodBase.GetCurrentMethod().Name, rowInd, portNo, stdVoltage, stdCurrent, obtVoltage, obtCurrent, obtVcVoltage, obtVcCurrent), DebLogIdentifier.FromDebugFile);

            }
            catch (Exception ele)
            {
                // Exceptions are logged and swallowed; the caller still gets the row object or
                // null, and the child results may be missing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, MethodBase.GetCurrentMethod().Name + ele.ToString(), DebLogIdentifier.FromDebugFile);
            }
            finally
            {
                //Clear ADC variables
                if (tbtADCModel != null)
                {
                    // Runs on every path, so the caller's model is always zeroed after the call;
                    // its values were copied into the row earlier only when the row exists.
                    tbtADCModel.VBUSVoltADC = 0;
                    tbtADCModel.VBUSCurADC = 0;
                    tbtADCModel.VCONNVoltADC = 0;
                    tbtADCModel.VCONNCurADC = 0;
                } else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, MethodBase.GetCurrentMethod().Name + "-tbtADCModel object is null", DebLogIdentifier.FromDebugFile);
                }
            }
            return objMeasurementupdate;
        }

        ///Limits assigned dynamically to achieve apt fine in automode 
        private static void VoltagelimitOffSet(double offSet, out double minLimitHigh, out double minLimitLow, out double maxLimitHigh, out double maxLimitLow, double dVbusMinLimit, double dVbusMaxLimit)
        {
            // Only Tester1 gets offset bands; e.g. a minimum limit of 4.75 with offset 0.1 gives
            // 4.65 and 4.85 around it.
            if (FWAppObj.FWHost.ApplicationType == AppType.Tester1)
            {
                minLimitHigh = dVbusMinLimit + offSet;
                minLimitLow = dVbusMinLimit - offSet;
                maxLimitHigh = dVbusMaxLimit + offSet;
                maxLimitLow = dVbusMaxLimit - offSet;
            } else
            {
                minLimitHigh = dVbusMinLimit;
                minLimitLow = dVbusMinLimit;
                maxLimitHigh = dVbusMaxLimit;
                maxLimitLow = dVbusMaxLimit;
            }
        }

        /// <summary>
        /// Tries at most four currents, lowering each by 0.005 A, and returns the first whose
        /// voltage × current falls in the VCONN power window. E.g. 5 V starting at 0.21 A tests
        /// 0.21, 0.205, 0.2 and 0.195. If none fits, it returns the start minus 0.02 A without
        /// checking it. It only lowers the current, so it can help only when power is too high.
        /// </summary>
        private double CalculateTBTPower(double voltage,double current)
        {
            double dPower = 0.0;
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    dPower = voltage * current;
                    if (dPower >= PDSpecLimits.vconnSafePower_Min && dPower <= PDSpecLimits.vconnSafePower_Max)
                    {
                        return current;
                    }
                    else
                    {
                        current -= 0.005;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, MethodBase.GetCurrentMethod().Name + ex.ToString(), DebLogIdentifier.FromDebugFile);
            }
            return current;
        }
        /// <summary>
        /// This method is used to get voltage with index
        /// </summary>
        /// <param name="irowind">Row Index</param>
        /// <returns>TbtMeasurementsUpdate object</returns>
        public TbtMeasurementsUpdate GetVbuswithInd(int irowind, int iPortInd, bool IscclineFlip)
        {
            // Returns the first entry whose iTablerowInd matches, or null if none matches; port 1
            // searches the A lists, and any other port number searches the B lists.
            TbtMeasurementsUpdate objMeasure = null;
            try
            {
                if (!IscclineFlip)
                {
                    if (iPortInd == 1)
                    {
                        for (int i = 0; i < ModuleHelper.objportAdatalst.Count; i++)
                        {
                            if (ModuleHelper.objportAdatalst[i].iTablerowInd == irowind)
                            {
                                objMeasure = ModuleHelper.objportAdatalst[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < ModuleHelper.objportBdatalst.Count; i++)
                        {
                            if (ModuleHelper.objportBdatalst[i].iTablerowInd == irowind)
                            {
                                objMeasure = ModuleHelper.objportBdatalst[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (iPortInd == 1)
                    {
                        for (int i = 0; i < ModuleHelper.objportAdatalst_CClineFlip.Count; i++)
                        {
                            if (ModuleHelper.objportAdatalst_CClineFlip[i].iTablerowInd == irowind)
                            {
                                objMeasure = ModuleHelper.objportAdatalst_CClineFlip[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < ModuleHelper.objportBdatalst_CClineFlip.Count; i++)
                        {
                            if (ModuleHelper.objportBdatalst_CClineFlip[i].iTablerowInd == irowind)
                            {
                                objMeasure = ModuleHelper.objportBdatalst_CClineFlip[i];
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves the result null, because a match breaks out of the loop
                // before any further access.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, "TBTPwrtesting-> GetVbuswithInd()" + ex.ToString(), DebLogIdentifier.FromDebugFile);
            }
            return objMeasure;
        }
        /// <summary>
        /// Builds the VCONN and VBUS load settings for port A and applies them; returns true if the
        /// whole sequence ran without an exception, and false otherwise.
        /// </summary>
        public bool EloadConfiguration_PortA(bool enEload = false, double dCurr = 0, bool bLoadVconn = true, bool bIsFwHandled = false, double VConnPwr = 1.5,bool IssCClineFlip=false,bool bdefaultVconnpwr=true)
        {
            bool retVal = false;
            // Set before the try, so PORT_A stays selected even if configuration fails.
            PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.Tester3)
                {
                    if (enEload)
                    {
                        // On Tester3 the VCONN load path depends on CC-line orientation; other
                        // application types always pass NotApplicable.
                        VCONNLoading Vconnpath = GetVCONNLine(IssCClineFlip);

                        List<EloadConfig> lstEconfig = new List<EloadConfig>();


                        // On Tester3 a VCONN entry is added only when Ra is enabled for port A;
                        // the other branch has no such check.
                        if (ModuleHelper.Enable_Ra)
                        {
                            if (bLoadVconn)
                            {
                                if (dCurr > 0)
                                {
                                  EloadConfig Vcon1;
                                    // When bdefaultVconnpwr is set, the setpoint is taken from
                                    // TesterEloadInfo: the port A value when not flipped, or the
                                    // CC1 value when flipped, each only if positive. Otherwise the
                                    // caller's VConnPwr (default 1.5) is kept.
                                    if (bdefaultVconnpwr)
                                    {
                                        if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn > 0 && !IssCClineFlip)
                                            VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn;
                                        else if (IssCClineFlip)
                                        {
                                            if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1 > 0)
                                                VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1;
                                        }
                                    }
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, "(Port-A): Vconn power passing( " + VConnPwr.ToString("#0.####") + " A).", DebLogIdentifier.FromDebugFile);
                                    // VConnPwr is the constant-current setpoint; the log line
                                    // labels it in amperes.
                                    Vcon1 = new EloadConfig(C2EloadInd.UVCon, EloadMode.CC, VConnPwr, bIsFwHandled, 100, true, Vconnpath, false);
                                    lstEconfig.Add(Vcon1);
                                }
                                else
                                {
                                    EloadConfig Vcon1 = new EloadConfig(C2EloadInd.UVCon, EloadMode.OFF, 0, bIsFwHandled, 100, true, Vconnpath, false);
                                    lstEconfig.Add(Vcon1);

                                }
                            }
                        }
                        // A VBUS entry is always added last, in OFF mode carrying dCurr as its
                        // value.
                        EloadConfig Vbus = new EloadConfig(C2EloadInd.UVBus, EloadMode.OFF, dCurr, bIsFwHandled, 100, true, Vconnpath, false);
                        lstEconfig.Add(Vbus);
                        // On Tester3 a zero or negative current discards the list and calls
                        // ConfigEload with false and null.
                        if (dCurr > 0)
                        {
                            objtester.ConfigEload(enEload, lstEconfig);
                        }
                        else
                        {
                            objtester.ConfigEload(false, null);
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, DateTime.Now.ToLongTimeString() + ": (Port-A): Current Inc( " + dCurr.ToString("#0.####") + " A).", DebLogIdentifier.FromDebugFile);
                    }
                    else
                    {
                        List<EloadConfig> lstEconfig = new List<EloadConfig>();

                        // Disabling sends both loads as OFF with no VCONN path and passes enEload,
                        // which is false here.
                        EloadConfig Vcon = new EloadConfig(C2EloadInd.UVCon, EloadMode.OFF, 0, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                        lstEconfig.Add(Vcon);

                        EloadConfig Vbus = new EloadConfig(C2EloadInd.UVBus, EloadMode.OFF, 0, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                        lstEconfig.Add(Vbus);

                        objtester.ConfigEload(enEload, lstEconfig);
                    }
                }
                else
                {
                    if (enEload)
                    {
                        List<EloadConfig> lstEconfig = new List<EloadConfig>();

                        if (bLoadVconn)
                        {
                            if (dCurr > 0)
                            {
                                // Unlike Tester3, this branch ignores bdefaultVconnpwr and, when
                                // flipped with no positive CC1 value, falls back to the port A
                                // value even if that is 0.
                                if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn > 0 && !IssCClineFlip)
                                    VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn;
                                else if (IssCClineFlip)
                                {
                                    if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1 > 0)
                                        VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1;
                                    else
                                        VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn;
                                }
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, "(Port-A): Vconn power passing( " + VConnPwr.ToString("#0.####") + " A).", DebLogIdentifier.FromDebugFile);
                                EloadConfig Vcon1 = new EloadConfig(C2EloadInd.UVCon, EloadMode.CC, VConnPwr, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                                lstEconfig.Add(Vcon1);
                            }
                            else
                            {
                                EloadConfig Vcon1 = new EloadConfig(C2EloadInd.UVCon, EloadMode.OFF, 0, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                                lstEconfig.Add(Vcon1);

                            }
                        }
                        EloadConfig Vbus = new EloadConfig(C2EloadInd.UVBus, EloadMode.OFF, dCurr, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                        lstEconfig.Add(Vbus);

                        // Applied for any dCurr here, including 0, unlike the Tester3 branch.
                        objtester.ConfigEload(enEload, lstEconfig);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, DateTime.Now.ToLongTimeString() + ": (Port-A): Current Inc( " + dCurr.ToString("#0.####") + " A).", DebLogIdentifier.FromDebugFile);
                    }
                    else
                    {
                        List<EloadConfig> lstEconfig = new List<EloadConfig>();

                        EloadConfig Vcon = new EloadConfig(C2EloadInd.UVCon, EloadMode.OFF, 0, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                        lstEconfig.Add(Vcon);

                        EloadConfig Vbus = new EloadConfig(C2EloadInd.UVBus, EloadMode.OFF, 0, bIsFwHandled, 100, true, VCONNLoading.NotApplicable, false);
                        lstEconfig.Add(Vbus);

                        // Disabling on non-Tester3 passes true together with an all-OFF list,
                        // where the Tester3 branch passes false.
                        objtester.ConfigEload(true, lstEconfig);
                    }
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithSqlLog, "TBTPwrtesting-> EloadConfiguration()" + ex.ToString(), DebLogIdentifier.FromDebugFile);
            }
            return retVal;
        }

        #endregion
    }
}
