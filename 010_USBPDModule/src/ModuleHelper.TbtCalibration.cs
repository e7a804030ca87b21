/*
 * Checks source PDO lists against current and power minimums, and loads calibration values into
 * shared static dictionaries keyed by FWAppObj.FWHost.Controller_Index. Each validator picks one
 * port's list by isPortA and scans it for a PDO that qualifies. On failure it writes FAIL and a
 * port-labelled message into the supplied PDTestResult. Add_TBTResistance and Add_TesterEload must
 * run before UpdateTBTResistanceValueIntoModel and UpdateOffsetValueForTBTCalibration, because
 * those two index the dictionaries by the current controller and create no entries.
 * UpdateFRAMDataIntoModel fills TesterEloadInfo from PD_Helper.BoardCaliData,
 * CheckTBTSelfCalibrationStatus then checks it for zeros, and GetResistance reads stored
 * resistances back by cable, channel group and ADC channel. Most methods catch and log their own
 * exceptions and return a default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;

using BeltaRex.SysData.C2SysData;
using BeltaRex.SysData.C2SysData.E_Load;

using SelvaDex;

using AppFrameWork;
using TestCaseHelper;

using BeltaRex;
using AppFrameWork.WebAppModels.Thunderbolt;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        #region TBT_Calibration

        #region Public Functions

        /// <summary>
        /// To validate the TBT Maximum PDO. At least one PDO should support a current of 3A or more.
        /// </summary>
        /// <param name="isPortA"></param>
        /// <param name="p1SrcPdos"></param>
        /// <param name="p2SrcPdos"></param>
        /// <param name="testResult"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        public static bool Validate_Thunderbolt_MaxPDO(bool isPortA, List<PsTestSelection> p1SrcPdos, List<PsTestSelection> p2SrcPdos, PDTestResult testResult, String desc = "")
        {
            // Stays false unless a qualifying PDO is found, so a null list, an empty list or a
            // list of only null entries all come back as false.
            bool result = false;
            try
            {
                // Only Current is compared against this and voltage is never read. For example,
                // currents {1.5, 3.0} pass at the second entry, while {1.5, 2.0} fail.
                double measureSteadyCurrent = 3; // Minimum 3A current. 

                // isPortA selects which list is examined and the other list is never touched, so
                // callers may pass null for the unused port.
                if (isPortA)
                {
                    if (p1SrcPdos != null)
                    {
                        for (int i = 0; i < p1SrcPdos.Count; i++)
                        {
                            PsTestSelection pds = p1SrcPdos[i];

                            // Null entries are skipped rather than counted as failures, so the
                            // scan simply moves on to the next PDO.
                            if (pds != null)
                            {
                                if (pds.Current >= measureSteadyCurrent)
                                {
                                    result = true;
                                    // The first match is enough, and later PDOs are not examined.
                                    break;
                                }
                            }
                        }

                        // Failure is written into testResult as well as returned, so callers that
                        // ignore the return value still see FAIL.
                        if (result == false)
                        {
                            // The description starts with the caller's desc followed by the
                            // declared name of OriginType.Target. With the default empty desc, the
                            // text begins with a space.
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Target.DeclaredName()} failed to support minimum PDO 5V@3A");
                        }
                    }
                    else
                    {
                        // A null list gets the same FAIL and message as a list that has no PDO of
                        // 3A or more.
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Target.DeclaredName()} failed to support minimum PDO 5V@3A");
                    }
                }
                else
                {
                    // Mirrors the port 1 branch, differing only in the list read and the "Port 2"
                    // label.
                    if (p2SrcPdos != null)
                    {
                        for (int i = 0; i < p2SrcPdos.Count; i++)
                        {
                            PsTestSelection pds = p2SrcPdos[i];

                            if (pds != null)
                            {
                                if (pds.Current >= measureSteadyCurrent)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }

                        if (result == false)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Target.DeclaredName()} failed to support minimum PDO 5V@3A");
                        }
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Target.DeclaredName()} failed to support minimum PDO 5V@3A");
                    }
                }
            }
            catch (Exception err)
            {
                // The exception is logged at Debug_Info level and swallowed, so the method returns
                // false unless a match had already been recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }
            return result;
        }

        /// <summary>
        /// Checks that the first PDO of the chosen port's list alone delivers at least 3, computed
        /// as Current times Voltage. Later PDOs are never considered. A failure is both written to
        /// testResult with a port-labelled message and returned as false.
        /// </summary>
        public static bool MinPDOPwr(bool isPortA, List<PsTestSelection> p1SrcPdos, List<PsTestSelection> p2SrcPdos, PDTestResult testResult, String desc = "")

        {
            bool result = false;
            try
            {

                // Compared against Current * Voltage of the first PDO. For example, 5V at 0.5A
                // gives 2.5 and fails, while 5V at 0.9A gives 4.5 and passes.
                double minimumPwr = 3;
                if (isPortA)
                {
                    // Null and empty lists both take the else branch and fail, which also keeps
                    // the [0] index in range.
                    if (p1SrcPdos != null && p1SrcPdos.Count > 0)
                    {
                        PsTestSelection pds = p1SrcPdos[0];
                        double pwr = pds.Current * pds.Voltage;
                        if (pds != null)
                        {
                            if (pwr >= minimumPwr)
                            {
                                result = true;
                            }
                        }
                        if (result == false)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Target.DeclaredName()} failed to support minimum power 3W");
                        }

                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Target.DeclaredName()} failed to support minimum power 3W");
                    }
                }
                else
                {
                    // Port 2 path, applying the same rule to the first entry of p2SrcPdos.
                    if (p2SrcPdos != null && p2SrcPdos.Count > 0)
                    {
                        PsTestSelection pds = p2SrcPdos[0];
                        double pwr = pds.Current * pds.Voltage;
                        if (pds != null)
                        {

                            if (pwr >= minimumPwr)
                            {
                                result = true;
                            }
                        }
                        if (result == false)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Target.DeclaredName()} failed to support minimum power 3W");
                        }
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Target.DeclaredName()} failed to support minimum power 3W");
                    }
                }
            }
            catch (Exception err)
            {
                // The exception is logged and swallowed, and the method returns whatever result
                // held at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }
            return result;
        }
        /// <summary>
        /// To validate the Thunderbolt PDO, the Maximum PDO should be greater than 0.9A(TBT3) and 1.5 (TBT2)
        /// </summary>
        /// <param name="isPortA"></param>
        /// <param name="p1SrcPdos"></param>
        /// <param name="p2SrcPdos"></param>
        /// <param name="testResult"></param>
        /// <param name="desc"></param>
        public static void Validate_Thunderbolt_MinPDO(bool isPortA, List<PsTestSelection> p1SrcPdos, List<PsTestSelection> p2SrcPdos, PDTestResult testResult, String desc = "")
        {
            // Returns nothing, so its only outcome is a FAIL written into testResult. The caller
            // must read testResult to learn the verdict.
            try
            {
                double tbt3Current = 0.9; // TBT3.0 minimum 0.9A
                double tbt2Current = 1.5; // TBT2.0 minimum 1.5A
                // Shared by both port branches, but only the branch selected by isPortA runs, so
                // it reflects just that port.
                bool isMinimumPDOSupported = false;
                if (isPortA)
                {
                    // A null list writes nothing to testResult here, whereas
                    // Validate_Thunderbolt_MaxPDO records FAIL for it. An empty list skips the
                    // loop and does fail below.
                    if (p1SrcPdos != null)
                    {
                        for (int i = 0; i < p1SrcPdos.Count; i++)
                        {
                            PsTestSelection pds = p1SrcPdos[i];
                            if (pds != null)
                            {
                                // The threshold comes from the static TBT_Version: 1.5A for TBT2
                                // and 0.9A for TBT3. For example, a 1.2A PDO passes under TBT3 but
                                // not under TBT2. With any other version, neither clause can be
                                // true, so the port fails.
                                if ((TBT_Version == TBTVersion.TBT2 && pds.Current >= tbt2Current)
                                    || (TBT_Version == TBTVersion.TBT3 && pds.Current >= tbt3Current))
                                {
                                    isMinimumPDOSupported = true;
                                    break;
                                }
                            }
                        }

                        // Also reached with an empty list, because the loop body never runs.
                        if (isMinimumPDOSupported == false)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Target.DeclaredName()} failed to support minimum PDO");
                        }
                    }
                }
                else
                {
                    // Port 2 branch, using the same version-dependent thresholds and null handling
                    // as port 1.
                    if (p2SrcPdos != null)
                    {
                        for (int i = 0; i < p2SrcPdos.Count; i++)
                        {
                            PsTestSelection pds = p2SrcPdos[i];

                            if (pds != null)
                            {
                                if ((TBT_Version == TBTVersion.TBT2 && pds.Current >= tbt2Current)
                                    || (TBT_Version == TBTVersion.TBT3 && pds.Current >= tbt3Current))
                                {
                                    isMinimumPDOSupported = true;
                                    break;
                                }
                            }
                        }
                        if (isMinimumPDOSupported == false)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Target.DeclaredName()} failed to support minimum PDO");
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }
        }

        /// <summary>
        /// Updates the TBT IR Drop resistance value into model class.
        /// </summary>
        /// <returns>True: If successful</returns>
        public static bool UpdateTBTResistanceValueIntoModel()
        {
            // Becomes true once the body completes, even when no cable is TBT or no stored data
            // exists. It stays false only when an exception was caught.
            bool result = false;
            try
            {
                // When the board has no TBT_IR_Drop_Resistance table, nothing is added, but the
                // call still reports success.
                if (PD_Helper.BoardCaliData.TBT_IR_Drop_Resistance != null)
                {
                    // Reused for both ports. TryGetValue assigns null when a key is absent, so a
                    // missing Port_2 entry cannot re-add Port_1's data.
                    TBT_Resistance data = null;

                    //---------- UPDATE DATA FOR PORT1 CABLE ---------
                    if (ModuleHelper.TestCable_P1 == TestCable.TBT_Passive || ModuleHelper.TestCable_P1 == TestCable.TBT_Active) // port 1 power mode is TBT
                    {
                        // Only ports whose test cable is a TBT passive or active cable are looked
                        // up, and any other cable type contributes nothing.
                        PD_Helper.BoardCaliData.TBT_IR_Drop_Resistance.TryGetValue(TBT_IRDRP_Cabel.Port_1, out data);
                        
                        if (data != null)
                        {
                            if (data.ChannelData != null)
                            {
                                // Requires TBTResistanceData to already hold a list for this
                                // controller, which Add_TBTResistance creates. Otherwise the
                                // lookup throws, the catch logs it and the method returns false.
                                // Entries are appended, so a repeated call adds them again unless
                                // Add_TBTResistance has cleared the list first.
                                TBTResistanceData[FWAppObj.FWHost.Controller_Index].Add(data);
                            }
                        }
                    }

                    //---------- UPDATE DATA FOR PORT2 CABLE ---------
                    if (ModuleHelper.TestCable_P2 == TestCable.TBT_Active || ModuleHelper.TestCable_P2 == TestCable.TBT_Passive) // port 2 power mode is TBT
                    {
                        // Both ports may add entries, so the list ends with zero, one or two
                        // TBT_Resistance objects, Port_1's always before Port_2's.
                        PD_Helper.BoardCaliData.TBT_IR_Drop_Resistance.TryGetValue(TBT_IRDRP_Cabel.Port_2, out data);

                        if (data != null)
                        {
                            if (data.ChannelData != null)
                            {
                                TBTResistanceData[FWAppObj.FWHost.Controller_Index].Add(data);
                            }
                        }
                    }
                }
                result = true;
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }

            return result;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Instantiates the TBT resistance collection object.
        /// </summary>
        private static void Add_TBTResistance()
        {
            // Creates the shared dictionary lazily and gives the current controller an empty list.
            // An existing list is emptied in place rather than replaced, so any holder of that
            // list sees the clear.
            try
            {
                if (TBTResistanceData == null)
                    TBTResistanceData = new Dictionary<int, List<TBT_Resistance>>();

                if(!TBTResistanceData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                {
                    // A new controller starts with an empty list, which
                    // UpdateTBTResistanceValueIntoModel later fills.
                    TBTResistanceData.Add(FWAppObj.FWHost.Controller_Index, new List<TBT_Resistance>());
                }

                // We are clearing the data before updating the TBT resistance object.
                else
                {
                    TBTResistanceData[FWAppObj.FWHost.Controller_Index].Clear();
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }
        }

        /// <summary>
        /// Instantiates the Tester eload class object.
        /// </summary>
        private static void Add_TesterEload()
        {
            // Creates the dictionary lazily and adds a TesterEload for the current controller only
            // if none exists. Unlike Add_TBTResistance, an existing entry is kept with its earlier
            // values.
            try
            {
                if (TesterEloadInfo == null)
                    TesterEloadInfo = new Dictionary<int, TesterEload>();

                if (!TesterEloadInfo.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    TesterEloadInfo.Add(FWAppObj.FWHost.Controller_Index, new TesterEload());
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }
        }

        /// <summary>
        /// Updates the ADC offset value for Kedar board.
        /// </summary>
        public static void UpdateOffsetValueForTBTCalibration()
        {
            // Fills the current controller's TesterEload with calibration values from
            // PD_Helper.BoardCaliData, choosing the source by application type. If TesterEloadInfo
            // itself is null, ContainsKey throws and the catch only logs it.
            try
            {
                // Needs Add_TesterEload to have run for this controller first. Without that entry
                // nothing is written, and only a debug message is logged.
                if (TesterEloadInfo.ContainsKey(FWAppObj.FWHost.Controller_Index))
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.THUNDERBOLT)
                    {
                        // Each raw value is divided by 20d, which keeps fractions; a raw 45
                        // becomes 2.25. PA_CC2 and PB_CC2 go into PortAVconn and PortBVconn, the
                        // fields that CheckTBTSelfCalibrationStatus tests alongside the CC1 ones.
                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1 =
                            PD_Helper.BoardCaliData.TBT_Self_Calibration_Data.PA_CC1 / 20d;

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn =
                            PD_Helper.BoardCaliData.TBT_Self_Calibration_Data.PA_CC2 / 20d;

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1 =
                            PD_Helper.BoardCaliData.TBT_Self_Calibration_Data.PB_CC1 / 20d;

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn =
                            PD_Helper.BoardCaliData.TBT_Self_Calibration_Data.PB_CC2 / 20d;

                        // Each of the four stored values is logged with a W suffix.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                            $"TBT Calibration data Port A VCONN CC1:{TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1}W",
                            DebLogIdentifier.ScriptLog);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                           $"TBT Calibration data Port A VCONN CC2:{TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn}W",
                           DebLogIdentifier.ScriptLog);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                          $"TBT Calibration data Port B VCONN CC1:{TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1}W",
                          DebLogIdentifier.ScriptLog);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                           $"TBT Calibration data Port B VCONN CC2:{TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn}W",
                           DebLogIdentifier.ScriptLog);
                    }
                    else
                    {
                        // call QC offset values.
                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortA =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.DP_0_6);
                        // The value just stored came from GetOffsetData, so a raw DP_0_6 of 130 is
                        // logged as 0.005 and a raw 100 as -0.1.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                               "Calibration value: Port A VBUS voltage " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortA, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortA =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.DP_3_3);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                                 "Calibration value: Port A VBUS current " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortA, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortB =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.DM_0_6);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                                 "Calibration value: Port B VBUS voltage " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortB, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortB =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.DM_3_3);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                                 "Calibration value: Port B VBUS current " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortB, DebLogIdentifier.ScriptLog);

                        // The four CC2 fields take their offsets from the r50_OHM, r100_OHM,
                        // r1M_OHM and r1_5M_OHM entries, again through GetOffsetData.
                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.r50_OHM);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                                 "Calibration value: Port A CC2  voltage " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.r100_OHM);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                                 "Calibration value: Port A CC2 current " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortB =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.r1M_OHM);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                                 "Calibration value: Port B CC2 voltage " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortB, DebLogIdentifier.ScriptLog);


                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortB =
                        GetOffsetData(PD_Helper.BoardCaliData.QC_FuncCalData.r1_5M_OHM);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                               "Calibration value: Port B CC2 current " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortB, DebLogIdentifier.ScriptLog);

                        // In this branch the VCONN fields come from fixed NoiseCalData positions,
                        // scaled by 20d as in the TBT branch. Position 18 feeds Port A and
                        // position 19 feeds Port B, and each is logged both as the raw byte and as
                        // the scaled value.
                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn =
                           PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[18] / 20d;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                               "Calibration byte data: Port A VCONN " + PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[18], DebLogIdentifier.ScriptLog);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                             "Calibration value: Port A VCONN " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn =
                    PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[19] / 20d;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                               "Calibration byte data: Port B VCONN " + PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[19], DebLogIdentifier.ScriptLog);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                             "Calibration value: Port B VCONN " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn, DebLogIdentifier.ScriptLog);

                        // Positions 16 and 17 fill the CC1 VCONN fields for Port A and Port B
                        // respectively.
                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1 =
                     PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[16] / 20d;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                               "Calibration byte data: Port A VCONN  CC1 " + PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[16], DebLogIdentifier.ScriptLog);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                       "Calibration value: Port A VCONN  CC1 " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1, DebLogIdentifier.ScriptLog);

                        TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1 =
                     PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[17] / 20d;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                       "Calibration byte data: Port B VCONN CC1 " + PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[17], DebLogIdentifier.ScriptLog);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                   "Calibration value: Port B VCONN CC1 " + TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1, DebLogIdentifier.ScriptLog);
                    }
                }
                else
                {
                    // Logged at Debug_Info only, so callers get no signal that nothing was
                    // updated.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info,
                    $"{MethodBase.GetCurrentMethod().Name} TesterEloadInfo object doesn't contain the key {FWAppObj.FWHost.Controller_Index}", DebLogIdentifier.ScriptLog);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.ScriptLog);
            }
        }

        /// <summary>
        /// Converts a raw calibration value into an offset.
        /// Values above 125 give (value - 125) / 1000, other values give -value / 1000.
        /// </summary>
        /// <param name="iTemp"></param>
        /// <returns></returns>
        private static double GetOffsetData(int iTemp)
        {
            // Worked values: 130 gives 0.005, 126 gives 0.001, 125 gives -0.125 and 0 gives 0. The
            // sign therefore flips between 125 and 126.
            double value = 0;
            if (iTemp > 125)
                value = iTemp - 125;
            else
                value = -iTemp;

            // value is a double, so this division is floating point and does not truncate.
            return value / 1000;
        }
       
        /// <summary>
        /// This function is mainly introduced for TBT to check whether the installed TBT Calibration values are valid or not.
        /// Condition: If any of the 4 Calibration values is zero, the Calibration values are invalid.
        /// </summary>
        /// <returns></returns>
        public static bool CheckTBTSelfCalibrationStatus()
        {
            // Starts true, so an empty TesterEloadInfo, or an exception thrown before any zero is
            // seen, reports the calibration as valid.
            bool result = true;

            try
            {
                // Compared exactly against 0.0. The fields set by
                // UpdateOffsetValueForTBTCalibration are raw values divided by 20d, so they equal
                // this only when the raw value was zero.
                double value = 0;

                // Probes keys 0 through Count-1 and skips any key that is absent.
                for (int i = 0; i < TesterEloadInfo.Count; i++)
                {
                    if (TesterEloadInfo.ContainsKey(i))
                    {
                        TesterEload testEload = TesterEloadInfo[i];

                        if (testEload.PortAVconnCC1.Equals(value)
                            || testEload.PortAVconn.Equals(value)
                            || testEload.PortBVconnCC1.Equals(value)
                            || testEload.PortBVconn.Equals(value))
                        {
                            // Only the first tester with a zero value is reported, because break
                            // ends the scan and later testers get no message.
                            result = false;

                            // The message numbers testers from 1, so key 0 appears as "Tester -
                            // 1".
                            FWAppObj.FWHost.ShowMessage($"Tester - {i + 1} requires TBT Self Calibration update. Please contact Northwind support for more details ({FWAppObj.FWHost.SupportEmailID}).",
                                string.Empty, AppName, System.Windows.Forms.MessageBoxButtons.OK);

                            break;
                        }
                    }

                }
            }
            catch (Exception err)
            {
                // Logged and swallowed, so the method returns whatever result held when the
                // exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, DebLogIdentifier.ScriptLog);
            }
            return result;
        }

        /// <summary>
        /// Finds the stored TBT_Resistance whose CableNumber name matches the chosen port's test
        /// cable name, then reads one resistance from it through FindResistanceChannel. A null or
        /// empty collection ends up returning 0 after an exception is logged.
        /// </summary>
        public static double GetResistance(bool isPort1, TBT_RESISTANCE_CHANNEL channel, LSADC_Channel channelName, List<TBT_Resistance> tbtResistanceCollec)
        {
            double value = 0;
            try
            {
                TBT_Resistance tbtResistance = null;
                for (int i = 0; i < tbtResistanceCollec.Count; i++)
                {
                    tbtResistance = tbtResistanceCollec[i];

                    if (isPort1)
                    {
                        // Cables are matched by DeclaredName text, so a TestCable value matches a
                        // CableNumber of a different type that has the same declared name.
                        if (ModuleHelper.TestCable_P1.DeclaredName() == tbtResistance.CableNumber.DeclaredName())
                        {
                            break;
                        }
                    }

                    else
                    {
                        if (ModuleHelper.TestCable_P2.DeclaredName() == tbtResistance.CableNumber.DeclaredName())
                        {
                            break;
                        }
                    }
                }

                // Runs on the entry where the loop stopped. With an empty collection that entry is
                // null, and FindResistanceChannel then logs an exception and returns 0.
                value = FindResistanceChannel(channel, channelName, tbtResistance);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString(), DebLogIdentifier.ScriptLog);
            }

            return value;
        }

        /// <summary>
        /// Finds channel among tbtResistance.ChannelData's key/value pairs and passes the matching
        /// TBT_Resistance_Data on. It returns 0 when no key matches, or when tbtResistance or its
        /// ChannelData is null, because the resulting exception is caught and logged.
        /// </summary>
        private static double FindResistanceChannel(TBT_RESISTANCE_CHANNEL channel, LSADC_Channel channelName, TBT_Resistance tbtResistance)
        {
            double value = 0;
            try
            {
                for (int i = 0; i < tbtResistance.ChannelData.Count; i++)
                {
                    // The first pair whose key equals channel is used, and the scan stops there.
                    var element = tbtResistance.ChannelData.ElementAt(i);

                    if (element.Key == channel)
                    {
                        value = FindResistanceValue(channelName, element.Value);
                        break;
                    }
                }
            }
            catch(Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, err.ToString(), DebLogIdentifier.ScriptLog);
            }

            return value;
        }

        /// <summary>
        /// Maps an ADC channel to one of six stored resistance fields and divides it by 100000. For
        /// example, a PA_VBUS_RESISTANCE of 150000 read for LSADC_Channel.Va gives 1.5, which is
        /// logged as ohms.
        /// </summary>
        private static double FindResistanceValue(LSADC_Channel channelName, TBT_Resistance_Data resistanceData)
        {
            double value = 0;
            try
            {
                // Any channel other than the six listed leaves value at 0, which is still logged
                // and returned.
                switch (channelName)
                {
                    case LSADC_Channel.Va:
                        // The d suffix on 100000d keeps the division in floating point, so
                        // fractional ohms are preserved.
                        value = resistanceData.PA_VBUS_RESISTANCE / 100000d;
                        break;

                    case LSADC_Channel.CC1_A:
                        value = resistanceData.PA_CC1_RESISTANCE / 100000d;
                        break;

                    case LSADC_Channel.CC2_A:
                        value = resistanceData.PA_CC2_RESISTANCE / 100000d;
                        break;

                    case LSADC_Channel.Vb:
                        value = resistanceData.PB_VBUS_RESISTANCE / 100000d;
                        break;

                    case LSADC_Channel.CC1_B:
                        value = resistanceData.PB_CC1_RESISTANCE / 100000d;
                        break;

                    case LSADC_Channel.CC2_B:
                        value = resistanceData.PB_CC2_RESISTANCE / 100000d;
                        break;
                }

                // Written for every lookup, including a channel that matched no case and reports
                // 0.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Info, $"{channelName.DeclaredName()} TBT Resistance value = {value} ohm", DebLogIdentifier.ScriptLog);
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, err.ToString(), DebLogIdentifier.ScriptLog);
            }
            return value;
        }


        #endregion
        #endregion

        /// <summary>
        /// Updates data read from the FRAM.
        /// </summary>
        public static void UpdateFRAMDataIntoModel()
        {
            // The FRAM update consists only of this offset refresh. TesterEloadInfo must already
            // hold this controller's entry, created by Add_TesterEload, for any value to be
            // written.
            try
            {
                UpdateOffsetValueForTBTCalibration();
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + err, AppFrameWork.DebLogIdentifier.ScriptLog);
            }
        }
    }
}
