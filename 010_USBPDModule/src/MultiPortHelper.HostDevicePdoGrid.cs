/*
 * Grades measured VBUS and VCONN readings for one grid row against limits derived from that row's
 * expected bus voltage, builds the lists of LSADC channels to sample for the CC lines, and appends
 * rows built from source PDOs to the shared per-port measurement lists in ModuleHelper.
 * PreValidate fetches an existing TbtMeasurementsUpdate record through GetVbuswithInd, fills in
 * its spec limits and results, and returns that same record. The four PDO-to-grid methods each
 * append a pair of rows and return the advanced row counter, so callers pass the returned value
 * into the next call to keep row numbers consecutive. Behaviour depends on ModuleHelper state: the
 * selected test cables, the device type, the TBT port number, the Ra enable flags and the source
 * PDO lists. Every public method catches exceptions, logs them and returns whatever it had built
 * up to that point.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using System.Reflection;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    /// <summary>
    /// Multi-port helper class
    /// </summary>
    public partial class MultiPortHelper
    {
        #region Public methods

        /// <summary>
        /// Returns null when GetVbuswithInd finds no record; otherwise the same record comes back
        /// with its limits, results and raw measurements filled in. VBUS is graded only when its
        /// current shows real load; VCONN is graded only when vconnpwrval is true. startTime and
        /// stopTime are not read in this method.
        /// </summary>
        public TbtMeasurementsUpdate PreValidate(int Rowind, int PortNo, double Vbus_V, double iLoad,
            double dvbusV, double dvbusC,double dVconnV, double dVconnC, bool IsCClineflip = false, double startTime = 0.0, double stopTime = 0, int slNo = 0, bool vconnpwrval = true)
        {
            TbtMeasurementsUpdate objportData = null;
            try
            {
                // Every later step depends on this lookup, because the record's dVBUS_volt is the
                // expected voltage from which all the VBUS limits below are derived.
                objportData = GetVbuswithInd(Rowind, PortNo, IsCClineflip);
                bool isVconnRequired = false;
                // Port number 2 uses its own Ra enable flag; every other port number falls back to
                // Enable_Ra. This flag decides whether a missing or out-of-range VCONN reading
                // counts against the port.
                if (PortNo == 2) isVconnRequired = ModuleHelper.Enable_Ra_Port2; else isVconnRequired = ModuleHelper.Enable_Ra;

                // Fraction of the requested load that VBUS current must exceed before the voltage
                // is graded. For example, iLoad 3 A gives a threshold of 0.6 × 3 = 1.8 A.
                double NonTBTPortVconnLoad = 0.6;

                if (objportData != null)
                {
                    objportData.SlNo = slNo;
                    double maxVoltageAllowedMax = 0;
                    double maxVoltageAllowedMin = 0;
                    double minVoltageAllowedMax = 0;

                    double minVoltageAllowedMin = 0;
                    double tempCal = 0;
                    double maxVoltageAllowedMax_tempCalc = 0;
                    double minVoltageAllowedMin_tempCalc = 0;

                    // A 2 % offset of the expected voltage, for example 0.4 V at 20 V.
                    // VoltagelimitOffSet combines it with the outer min and max limits to give the
                    // four band edges used in the grading below.
                    tempCal = objportData.dVBUS_volt * 0.02;
                    minVoltageAllowedMin_tempCalc = GetVBUSMinVoltageLimit(objportData.dVBUS_volt);
                    maxVoltageAllowedMax_tempCalc = GetVBUSMaxVoltageLimit(objportData.dVBUS_volt);
                    VoltagelimitOffSet(tempCal, out minVoltageAllowedMin, out maxVoltageAllowedMin,
                        out maxVoltageAllowedMax, out minVoltageAllowedMax,
                        minVoltageAllowedMin_tempCalc, maxVoltageAllowedMax_tempCalc);

                    // The reported spec limits are a plain ±5 % window around the expected
                    // voltage. At 20 V that is 19 to 21 V.
                    double maxLowerlimitVoltage = objportData.dVBUS_volt - (objportData.dVBUS_volt * 0.05);
                    double maxUpperLimitvoltage = objportData.dVBUS_volt + (objportData.dVBUS_volt * 0.05);
                    // Only an upper limit that compares exactly equal to 5.25 is replaced by the
                    // safe-5V maximum. Every other voltage keeps the plain +5 % value.
                    if (maxUpperLimitvoltage == 5.25) maxUpperLimitvoltage = PDSpecLimits.vSafe5V_Max;

                    objportData.dSpecLimitVBUSmin = maxLowerlimitVoltage;
                    objportData.dSpecLimitVBUSmax = maxUpperLimitvoltage;
                    objportData.dSpecLimitVCONNmin = PDSpecLimits.vconnSafe5V_Min;
                    objportData.dSpecLimitVCONNmax = PDSpecLimits.vconnSafe5V_Max;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode, $"PreValidate {PortNo}: " + "dVBUS Current: " + dvbusC.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode, $"PreValidate {PortNo}: " + "dVBUS Voltage: " + dvbusV.ToString());

                    // A row with no requested load and no measured current passes without any
                    // voltage check, because there is nothing to compare.
                    if (dvbusC == 0 && iLoad == 0)
                    {
                        objportData.resultVBUSvolt = TestResult.tPass;
                    }
                    else
                    {
                        // Strictly above 60 % of iLoad. Because the test is strict, a reading of
                        // exactly 1.8 A at iLoad 3 A falls to the warning branch.
                        if (dvbusC > (iLoad * NonTBTPortVconnLoad))
                        {
                            // Outside the widest band is a fail. The two middle branches catch
                            // readings between an inner edge and the outer edge on each side. A
                            // reading exactly on an edge matches none of the strict comparisons
                            // and reaches the final pass.
                            if ((dvbusV < maxVoltageAllowedMin || dvbusV > maxVoltageAllowedMax))
                            {
                                objportData.resultVBUSvolt = TestResult.tFail;
                            }
                            else if (dvbusV > maxVoltageAllowedMin && dvbusV < minVoltageAllowedMin)
                            {
                                // The regression tool treats the low-side band as a pass, while
                                // other applications report it as marginal.
                                if (FWAppObj.FWHost.ApplicationType == AppType.BRIVATRARegressionTool)
                                {
                                    objportData.resultVBUSvolt = TestResult.tPass;
                                }
                                else
                                {
                                    objportData.resultVBUSvolt = TestResult.tMarginal;
                                }
                            }
                            else if (dvbusV > minVoltageAllowedMax && dvbusV < maxVoltageAllowedMax)
                            {
                                // Same split as the low side: pass for the regression tool,
                                // marginal elsewhere.
                                if (FWAppObj.FWHost.ApplicationType == AppType.BRIVATRARegressionTool)
                                {
                                    objportData.resultVBUSvolt = TestResult.tPass;
                                }
                                else
                                {
                                    objportData.resultVBUSvolt = TestResult.tMarginal;
                                }
                            }
                            else
                            {
                                objportData.resultVBUSvolt = TestResult.tPass;
                            }
                        }
                        else
                        {
                            // Too little current to judge the voltage reliably, so the row starts
                            // as a warning. It is downgraded to fail only if the voltage lies
                            // outside the unadjusted min and max limits taken from
                            // GetVBUSMinVoltageLimit and GetVBUSMaxVoltageLimit.
                            objportData.resultVBUSvolt = TestResult.tWarning;
                            if (dvbusV < minVoltageAllowedMin_tempCalc || dvbusV > maxVoltageAllowedMax_tempCalc)
                            {
                                objportData.resultVBUSvolt = TestResult.tFail;
                            }
                        }
                    }

                    // When vconnpwrval is false, resultVCONNvolt is left as the record already
                    // held it, and only the raw VCONN readings are stored at the end.
                    if (vconnpwrval)
                    {
                        // A 0.1 A floor separates a real VCONN reading from noise. With iLoad 0
                        // the floor drops to 0, so any positive current counts, and the record's
                        // stored VCONN current is cleared.
                        double minimumDataReadingCurrent = 0.1;
                        if (iLoad == 0)
                        {
                            minimumDataReadingCurrent = 0;
                            objportData.dVConn_Crnt = 0;
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode, $"PreValidate {PortNo} dVConn Current: " + dVconnC.ToString());
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode, $"PreValidate {PortNo} dVConn Voltage: " + dVconnV.ToString());

                        // Strictly above the floor. With iLoad 0 this still means a reading of
                        // exactly 0 A goes to the low-current branch.
                        if (dVconnC > minimumDataReadingCurrent)
                        {
                            // Without Ra enabled on this port, a VCONN reading is not expected, so
                            // the result is Unverified rather than pass or fail.
                            if (isVconnRequired)
                            {
                                // A voltage outside the safe-5V VCONN window is a fail whatever
                                // the current or power.
                                if ((dVconnV < PDSpecLimits.vconnSafe5V_Min || dVconnV > PDSpecLimits.vconnSafe5V_Max))
                                {
                                    objportData.resultVCONNvolt = TestResult.tFail;
                                }
                                else
                                {
                                    if (iLoad != 0)
                                    {
                                        // Delivered VCONN power, for example 5 V × 0.2 A = 1.0 W,
                                        // checked against the vconnSafePower limits below.
                                        double TotalPower = dVconnC * dVconnV;
                                        double vconnPortLoad = 0.2;
                                        // A record whose stored VCONN current equals exactly 0.2
                                        // is graded on voltage alone. Every other value is graded
                                        // on delivered power.
                                        if (objportData.dVConn_Crnt == vconnPortLoad)
                                        {
                                            if ((dVconnV < PDSpecLimits.vconnSafe5V_Min || dVconnV > PDSpecLimits.vconnSafe5V_Max))
                                            {
                                                objportData.resultVCONNvolt = TestResult.tWarning;
                                            }
                                            else
                                            {
                                                objportData.resultVCONNvolt = TestResult.tPass;
                                            }
                                        }
                                        else if (TotalPower < PDSpecLimits.vconnSafePower_Min || TotalPower > PDSpecLimits.vconnSafePower_Max)
                                        {
                                            // Power outside the VCONN power limits is only a
                                            // warning, since the voltage itself already lies
                                            // inside its window.
                                            objportData.resultVCONNvolt = TestResult.tWarning;
                                        }
                                        else
                                        {
                                            objportData.resultVCONNvolt = TestResult.tPass;
                                        }
                                    }
                                    else
                                    {
                                        // With no requested load, an in-range voltage is enough
                                        // for a pass.
                                        objportData.resultVCONNvolt = TestResult.tPass;
                                    }
                                }
                            }
                            else
                            {
                                objportData.resultVCONNvolt = TestResult.Unverified;
                            }
                        }
                        else
                        {
                            // No usable VCONN current: a port that should supply VCONN gets a
                            // warning, and one that should not gets Unverified.
                            if (isVconnRequired)
                            {
                                objportData.resultVCONNvolt = TestResult.tWarning;
                            }
                            else
                            {
                                objportData.resultVCONNvolt = TestResult.Unverified;
                            }
                        }
                    }

                    // The raw readings are stored whatever the grading outcome, so the record
                    // shows exactly what was measured.
                    objportData.dMeasure_Vbus_V = dvbusV;
                    objportData.dMeasure_VBUS_crnt = dvbusC;
                    objportData.dMeasure_VCONN_Volt = dVconnV;
                    objportData.dMeasure_VCONN_crnt = dVconnC;
                }
            }
            catch (Exception excp)
            {
                // On an exception the record is still returned. It may be null or only partly
                // graded, depending on where the failure happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserMode,
                    MethodInfo.GetCurrentMethod().Name + excp.ToString());
            }

            return objportData;
        }

        /// <summary>
        /// Method to read list of cc channel numbers depending on Test Cable selected.
        /// This has both Release and Calibration channels. 
        /// Use GetFilteredChannels to remove Cal channels from the list.
        /// </summary>
        /// <param name="isPortB"></param>
        /// <returns></returns>
        public List<LSADC_Channel> GetChannels(bool isPortB = false)
        {
            // The port-1 channels come first, followed by the port-2 channels only when isPortB is
            // set. The result therefore holds 6 entries, or 12 when isPortB is set.
            List<LSADC_Channel> ccChannels = new List<LSADC_Channel>();
            try
            {
                // Only the two multi-core cable types change the first pair of channels, and only
                // for the regression tool. Every other cable uses lspsCC1 for both application
                // types.
                if ((ModuleHelper.TestCable_P1 == TestCable.MultiCoreCableD || ModuleHelper.TestCable_P1 == TestCable.MultiCoreCable_B_100W_v0_3_1))
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.BRIVATRARegressionTool)
                    {
                        ccChannels.Add(LSADC_Channel.CC1_2D5A);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm);
                    }
                    else
                    {
                        ccChannels.Add(LSADC_Channel.lspsCC1);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm);
                    }
                    // These four entries (both flip channels and both vtr channels) are added for
                    // either application type.
                    ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A);
                    ccChannels.Add(LSADC_Channel.vtrCC1);
                    ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A);
                    ccChannels.Add(LSADC_Channel.vtrCC2);
                }
                else
                {
                    ccChannels.Add(LSADC_Channel.lspsCC1);
                    ccChannels.Add(LSADC_Channel.lspsRD_1KOhm);
                    ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A);
                    ccChannels.Add(LSADC_Channel.vtrCC1);
                    ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A);
                    ccChannels.Add(LSADC_Channel.vtrCC2);
                }
                // The port-2 block repeats the port-1 selection using TestCable_P2 and the _G2
                // channel variants, and is appended after the port-1 entries.
                if (isPortB)
                {
                    if ((ModuleHelper.TestCable_P2 == TestCable.MultiCoreCableD || ModuleHelper.TestCable_P2 == TestCable.MultiCoreCable_B_100W_v0_3_1))
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.BRIVATRARegressionTool)
                        {
                            ccChannels.Add(LSADC_Channel.CC1_2D5A_G2);
                            ccChannels.Add(LSADC_Channel.lspsRD_1KOhm_G2);
                        }
                        else
                        {
                            ccChannels.Add(LSADC_Channel.lspsCC1_G2);
                            ccChannels.Add(LSADC_Channel.lspsRD_1KOhm_G2);
                        }
                        ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A_G2);
                        ccChannels.Add(LSADC_Channel.vtrCC1_G2);
                        ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A_G2);
                        ccChannels.Add(LSADC_Channel.vtrCC2_G2);
                    }
                    else
                    {
                        ccChannels.Add(LSADC_Channel.lspsCC1_G2);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm_G2);
                        ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A_G2);
                        ccChannels.Add(LSADC_Channel.vtrCC1_G2);
                        ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A_G2);
                        ccChannels.Add(LSADC_Channel.vtrCC2_G2);
                    }
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserMode,
                    MethodInfo.GetCurrentMethod().Name + excep);
            }
            // On an exception the list holds only the channels added before the failure.
            return ccChannels;
        }

        /// <summary>
        /// Method to Read filtered CC channel numbers depending on Test Cable selected.
        /// This is filtered to return only the regression channels. 
        /// </summary>
        /// <param name="isPortB"></param>
        /// <param name="isCC1"></param>
        /// <returns></returns>
        public List<LSADC_Channel> GetFilteredChannels(bool isPortB = false, bool isCC1 = false)
        {
            // Returns four channels for just one port: a base pair followed by a CC-specific pair.
            // isPortB chooses between port 2 with _G2 channels and port 1.
            List<LSADC_Channel> ccChannels = new List<LSADC_Channel>();
            try
            {
                if (isPortB)
                {
                    // Unlike GetChannels, a multi-core cable here selects CC1_2D5A regardless of
                    // application type.
                    if ((ModuleHelper.TestCable_P2 == TestCable.MultiCoreCableD || ModuleHelper.TestCable_P2 == TestCable.MultiCoreCable_B_100W_v0_3_1))
                    {
                        ccChannels.Add(LSADC_Channel.CC1_2D5A_G2);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm_G2);
                        // isCC1 picks the CC1 flip and vtr pair; the default false picks the CC2
                        // pair.
                        if (isCC1)
                        {
                            ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A_G2);
                            ccChannels.Add(LSADC_Channel.vtrCC1_G2);
                        }
                        else
                        {
                            ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A_G2);
                            ccChannels.Add(LSADC_Channel.vtrCC2_G2);
                        }
                    }
                    else
                    {
                        // Non-multi-core cables start with lspsCC1 and the RD 1 kOhm channel,
                        // followed by the same CC1 or CC2 choice.
                        ccChannels.Add(LSADC_Channel.lspsCC1_G2);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm_G2);
                        if (isCC1)
                        {
                            ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A_G2);
                            ccChannels.Add(LSADC_Channel.vtrCC1_G2);
                        }
                        else
                        {
                            ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A_G2);
                            ccChannels.Add(LSADC_Channel.vtrCC2_G2);
                        }
                    }
                }
                else
                {
                    // The port-1 branch mirrors the port-2 one, using TestCable_P1 and the
                    // channels without the _G2 suffix.
                    if ((ModuleHelper.TestCable_P1 == TestCable.MultiCoreCableD || ModuleHelper.TestCable_P1 == TestCable.MultiCoreCable_B_100W_v0_3_1))
                    {
                        ccChannels.Add(LSADC_Channel.CC1_2D5A);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm);
                        if (isCC1)
                        {
                            ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A);
                            ccChannels.Add(LSADC_Channel.vtrCC1);
                        }
                        else
                        {
                            ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A);
                            ccChannels.Add(LSADC_Channel.vtrCC2);
                        }
                    }
                    else
                    {
                        ccChannels.Add(LSADC_Channel.lspsCC1);
                        ccChannels.Add(LSADC_Channel.lspsRD_1KOhm);
                        if (isCC1)
                        {
                            ccChannels.Add(LSADC_Channel.CC1_flip1_2D5A);
                            ccChannels.Add(LSADC_Channel.vtrCC1);
                        }
                        else
                        {
                            ccChannels.Add(LSADC_Channel.CC2_flip1_2D5A);
                            ccChannels.Add(LSADC_Channel.vtrCC2);
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserMode,
                    MethodInfo.GetCurrentMethod().Name + excep);
            }
            // An empty or partial list is returned if an exception is caught before all four
            // channels are added.
            return ccChannels;
        }

        /// <summary>
        /// fills the host and device port PDOs list
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="packetIndex"></param>
        /// <param name="isCCLineFlip"></param>
        /// <returns></returns>
        public int Update_Host_And_Device_MainPortA_PDOstoGrid(int rowIndex, int packetIndex, bool isCCLineFlip)
        {
            try
            {
                // Load used for the second, zero-current row of each pair; the first row uses a
                // fixed 0.3.
                double vConnLoad = 0;
                // Nothing is appended and rowIndex comes back unchanged unless there are port-A
                // source PDOs, the device is a Dock or DGPU, and TbtPortNo is at least PortA.
                if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                {
                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Dock || ModuleHelper.TbtDevicetyp == TBTDeviceType.DGPU)
                    {
                        {
                            if (ModuleHelper.TbtPortNo >= TbtPortno.PortA)
                            {
                                if (isCCLineFlip)
                                {
                                    // packetIndex must not exceed the last PDO index. For example,
                                    // with 3 PDOs an index of 3 is skipped, and the unchanged
                                    // rowIndex is returned.
                                    if (ModuleHelper.SourcePDOs_PortA.Count() > 0 && ModuleHelper.SourcePDOs_PortA.Count - 1 >= packetIndex)
                                    {
                                        // First row of the pair: the PDO's voltage and full
                                        // current, with a 0.3 VCONN load, numbered with the
                                        // incoming rowIndex.
                                        ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current,
                                            rowIndex,
                                            0.3));
                                        // Each appended row consumes one row number, so an
                                        // incoming rowIndex of 4 yields rows 4 and 5 and a return
                                        // value of 6.
                                        rowIndex++;

                                        // Second row of the pair: the same PDO at zero current and
                                        // zero VCONN load.
                                        ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current * 0, rowIndex, vConnLoad));
                                        rowIndex++;
                                    }
                                }
                                else
                                {
                                    // Without a CC line flip the same pair goes into
                                    // objportAdatalst instead of the flip list.
                                    if (ModuleHelper.SourcePDOs_PortA.Count() > 0 && ModuleHelper.SourcePDOs_PortA.Count - 1 >= packetIndex)
                                    {
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current,
                                            rowIndex,
                                            0.3));
                                        rowIndex++;

                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current * 0, rowIndex, vConnLoad));
                                        rowIndex++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode,
                    "Update_Host_MainPortA_PDOstoGrid()" + err);
            }

            // The returned counter includes every row appended before any exception, so the caller
            // can continue numbering from it.
            return rowIndex;
        }

        /// <summary>
        /// fills the host and device port PDOs list of port B
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="packetIndex"></param>
        /// <param name="isCCLineFlip"></param>
        /// <returns></returns>
        public int Update_Host_And_Device_MainPortB_PDOstoGrid(int rowIndex, int packetIndex, bool isCCLineFlip, double vConnLoad = 0.3, bool isNonTBTPort = false)
        {
            try
            {
                // Load for the second row of each pair. It stays 0 unless the caller passes
                // exactly 0.2 as vConnLoad.
                double vConnLoadd = 0;
                if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                {
                    double nonTbtVconnLoad = 0.2;
                    // With vConnLoad 0.2 both rows carry 0.2. With the default 0.3, the first row
                    // carries 0.3 and the second carries 0.
                    if (vConnLoad == nonTbtVconnLoad)
                    {
                        vConnLoadd = nonTbtVconnLoad;
                    }
                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Dock || ModuleHelper.TbtDevicetyp == TBTDeviceType.DGPU)
                    {
                        if (ModuleHelper.TbtPortNo >= TbtPortno.PortA)
                        {
                            if (isCCLineFlip)
                            {
                                // Same upper-bound check on packetIndex as in the port-A main
                                // method; an out-of-range index leaves rowIndex unchanged.
                                if (ModuleHelper.SourcePDOs_PortB.Count() > 0 && ModuleHelper.SourcePDOs_PortB.Count - 1 >= packetIndex)
                                {
                                    // Unlike the port-A main method, the first row's VCONN load
                                    // comes from the vConnLoad argument rather than a fixed 0.3.
                                    ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Current,
                                        rowIndex, vConnLoad));
                                    rowIndex++;

                                    // The second row is normally a zero-current row. When
                                    // isNonTBTPort is set it keeps the PDO's full current, so both
                                    // rows of the pair request the same load.
                                    var StopCurrent = 0.0;
                                    if (isNonTBTPort)
                                    {
                                        StopCurrent = ModuleHelper.SourcePDOs_PortB[packetIndex].Current;
                                    }
                                    ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        StopCurrent, rowIndex, vConnLoadd));
                                    rowIndex++;
                                }
                            }
                            else
                            {
                                // The non-flipped path builds the same two rows into
                                // objportBdatalst.
                                if (ModuleHelper.SourcePDOs_PortB.Count() > 0 && ModuleHelper.SourcePDOs_PortB.Count - 1 >= packetIndex)
                                {
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Current, rowIndex,
                                        vConnLoad));
                                    rowIndex++;

                                    var StopCurrent = 0.0;
                                    if (isNonTBTPort)
                                    {
                                        StopCurrent = ModuleHelper.SourcePDOs_PortB[packetIndex].Current;
                                    }

                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        StopCurrent, rowIndex,
                                        vConnLoadd));
                                    rowIndex++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode,
                    "Update_Host_MainPortB_PDOstoGrid()" + err);
            }

            // Returns the next free row number: two more than the input when a pair was appended,
            // otherwise the input unchanged.
            return rowIndex;
        }

        /// <summary>
        /// fills the host and device port target PDO list
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="packetIndex"></param>
        /// <param name="isCCLineFlip"></param>
        /// <returns></returns>
        public int Update_Host_And_Device_SidePortA_PDOstoGrid(int rowIndex, int packetIndex = 0, bool isCCLineFlip = false,
            double vConnLoad = 0.3)
        {
            try
            {
                // Load for the second, zero-current row; the first row takes the vConnLoad
                // argument, which defaults to 0.3.
                double vConnLoadd = 0;
                // Same gates as the main port-A method, except that packetIndex is not compared
                // with the PDO count here.
                if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                {
                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Dock || ModuleHelper.TbtDevicetyp == TBTDeviceType.DGPU)
                    {
                        {
                            if (ModuleHelper.TbtPortNo >= TbtPortno.PortA)
                            {
                                if (isCCLineFlip)
                                {
                                    // Only a non-empty list is checked. If indexing with
                                    // packetIndex throws, the catch below logs it and no row of
                                    // the pair is added.
                                    if (ModuleHelper.SourcePDOs_PortA.Count() > 0)
                                    {
                                        // First row: full PDO current with the caller's VCONN
                                        // load. The second row repeats the PDO at zero current and
                                        // zero load.
                                        ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current,
                                            rowIndex,
                                            vConnLoad));
                                        rowIndex++;

                                        ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current * 0, rowIndex, vConnLoadd));
                                        rowIndex++;
                                    }
                                }
                                else
                                {
                                    // The non-flipped path appends the same pair to
                                    // objportAdatalst.
                                    if (ModuleHelper.SourcePDOs_PortA.Count() > 0)
                                    {
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current,
                                            rowIndex,
                                            vConnLoad));
                                        rowIndex++;

                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].PsIndex,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Voltage,
                                            ModuleHelper.SourcePDOs_PortA[packetIndex].Current * 0, rowIndex, vConnLoadd));
                                        rowIndex++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode,
                    "Update_Host_SidePortA_PDOstoGrid()" + err);
            }

            // The counter advances by two per appended pair, matching the other PDO-to-grid
            // methods.
            return rowIndex;
        }

        /// <summary>
        /// fills the host and device port target PDO list
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="packetIndex"></param>
        /// <param name="isCCLineFlip"></param>
        /// <returns></returns>
        public int Update_Host_And_Device_SidePortB_PDOstoGrid(int rowIndex, int packetIndex = 0,
          bool isCCLineFlip = false)
        {
            try
            {
                // The second row of each pair carries zero VCONN load, while the first carries a
                // fixed 0.3; this method takes no load argument.
                double vConnLoadd = 0;
                // Port-B source PDOs must exist, and the device type and TBT port checks match the
                // port-A methods.
                if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                {
                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Dock || ModuleHelper.TbtDevicetyp == TBTDeviceType.DGPU)
                    {
                        if (ModuleHelper.TbtPortNo >= TbtPortno.PortA)
                        {
                            if (isCCLineFlip)
                            {
                                // As in the side port-A method, packetIndex is used without an
                                // upper-bound check. Any exception from indexing is caught and
                                // logged below.
                                if (ModuleHelper.SourcePDOs_PortB.Count() > 0)
                                {
                                    // Pair for the flipped orientation: full current with 0.3
                                    // VCONN load, then zero current with zero load, each taking
                                    // the next row number.
                                    ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Current,
                                        rowIndex, 0.3));
                                    rowIndex++;
                                    ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Current * 0, rowIndex, vConnLoadd));
                                    rowIndex++;
                                }
                            }
                            else
                            {
                                // The non-flipped pair goes to objportBdatalst, built with the
                                // same two rows.
                                if (ModuleHelper.SourcePDOs_PortB.Count() > 0)
                                {
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Current, rowIndex,
                                        0.3));
                                    rowIndex++;
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].PsIndex,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[packetIndex].Current * 0, rowIndex,
                                        vConnLoadd));
                                    rowIndex++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelopmentMode,
                    "Update_Host_SidePortB_PDOstoGrid()" + err);
            }

            // Callers chain the returned row number into the next grid-filling call.
            return rowIndex;
        }

        #endregion
    }
}
