/*
 * Turns the power data objects (PDOs) of a captured PD message into lists of PsTestSelection test
 * profiles, each list filtered in its own way: all profiles, profiles without low-voltage fixed
 * entries, the SPR range, the range above it, and fixed entries that read all zero. Each builder
 * walks pdMsg.PdoList in order and reads the supply type element to pick a branch. It copies
 * voltage, current and power fields into a new profile tagged with its PDO index, and returns what
 * it collected even when an exception stops the scan. Other helpers check profile ordering,
 * compute one fixed-style power from a VIF dictionary, and poll message lists until the CC line
 * falls quiet or an assertion appears. The rest sort test names, set up run-time data stores, and
 * collect the selected tests of each mode that has run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using msgTypeSec = SelvaDex.MsgTypeSec;
using BeltaRex;
using Flir.Atlas.Image;
using System.Management;
using NorveVo;
using System.Xml.Serialization;
using USB_PDModule.USBPD_Rev2;


namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Builds one profile per fixed or programmable PDO, in PDO order. Each profile keeps its
        /// PDO index i, so callers can map it back to the PDO even when skipped types leave gaps in
        /// the list. Only a fixed PDO of exactly 5 V is constructed with true as the second
        /// argument.
        /// </summary>
        public static List<PsTestSelection> GetAllPowerProfile(PDMessage pdMsg)
        {
            List<PsTestSelection> lstPsProfile = new List<PsTestSelection>();
            try
            {


                for (int i = 0; i < pdMsg.PdoList.Count; i++)
                {
                    PsTestSelection tmpPsProfile = null;
                    // The supply type element decides the branch; its ParamValue is compared with
                    // the PowerSupplyType values cast to uint.
                    PDOElement pdoElem = pdMsg.PdoList[i].GetPDOElement(PDOEnum.TYPE_OF_POWER_SUPPLY);



                    #region For fixed Power Profile
                    if (pdoElem.ParamValue == (uint)PowerSupplyType.FIXED_POWER_SUPPLY)
                    {
                        PDOElement VoltageFixed = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VOLTAGE_FIXED_STATIC_100mv);
                        PDOElement Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.CURRENT_MAXIMUM);
                        // This is an exact comparison on DecValue, so only a reading of 5 takes
                        // the true branch; 9, 15 or 20 V all take the false one.
                        if (VoltageFixed.DecValue == 5)
                        {
                            tmpPsProfile = new PsTestSelection(i, true);
                            tmpPsProfile.Voltage = VoltageFixed.DecValue;
                            tmpPsProfile.Current = Current.DecValue;
                        }
                        else
                        {
                            tmpPsProfile = new PsTestSelection(i, false);
                            tmpPsProfile.Voltage = VoltageFixed.DecValue;
                            tmpPsProfile.Current = Current.DecValue;
                        }
                        tmpPsProfile.supplytype = PowerSupplyType.FIXED_POWER_SUPPLY;
                    }
                    #endregion
                    #region For  Programmable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY)
                    {
                        // The profile is created before the subtype test, and the final else
                        // catches every remaining subtype, so each programmable PDO adds one entry
                        // here.
                        tmpPsProfile = new PsTestSelection(i, false);

                        PDOElement pdoElem_ProgSupplyType = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_SUPPLY_TYPE);

                        // The subtype element's DecValue is cast straight to the enum; any value
                        // other than the two subtypes tested below lands in the PPS branch.
                        ProgrammablePowerSupplyType tmpppstype = (ProgrammablePowerSupplyType)pdoElem_ProgSupplyType.DecValue;

                        if (tmpppstype == ProgrammablePowerSupplyType.APPS_FIXED_SUPPLY)
                        {
                            PDOElement APPS_MAX_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MAX_VOLTAGE);
                            PDOElement APPS_MIN_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MIN_VOLTAGE);
                            PDOElement APPS_MAX_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MAX_CURRENT);

                            tmpPsProfile.MinVoltage = APPS_MIN_VOLT.DecValue;
                            tmpPsProfile.Voltage = APPS_MAX_VOLT.DecValue;
                            // APPS_MAX_CURRENT is treated as a power here: the current is derived
                            // by dividing it by the maximum voltage, and the raw value also
                            // becomes MaxPower_watt. For example, 140 over 28 V gives 5 A.
                            tmpPsProfile.Current = APPS_MAX_CURRENT.DecValue / tmpPsProfile.Voltage;
                            tmpPsProfile.MaxPower_watt = APPS_MAX_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.APPS_FIXED_SUPPLY;

                            // Midvoltage is the midpoint of the range, computed as max minus half
                            // the span: with 28 V max and 15 V min this gives 28 - 6.5 = 21.5 V.
                            // The 2.0 literal keeps the halving in floating point.
                            double tmpMinV = APPS_MAX_VOLT.DecValue - ((APPS_MAX_VOLT.DecValue - APPS_MIN_VOLT.DecValue) / 2.0);
                            tmpPsProfile.Midvoltage = tmpMinV;
                        }
                        else if (tmpppstype == ProgrammablePowerSupplyType.SPR_AVS)
                        {
                            PDOElement tmpMaxcurrent_15 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.Max_Current_15V);
                            PDOElement tmpMaxcurrent_20 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.Max_Current_20V);
                            PDOElement APPS_PK_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_PEAK_CURRENT);

                            //Here voltage should be of highest SPR PDO voltage. it is generally saved in PdoList[i-1]
                            PDOElement tmpHighestPDOVoltage = pdMsg.PdoList[i - 1].GetPDOElement(PDOEnum.VOLTAGE_FIXED_STATIC_100mv);
                            // If this PDO sits at index 0 there is no earlier entry; the list
                            // indexer then throws, and the method returns only the profiles it had
                            // already collected.
                            tmpPsProfile.Voltage = tmpHighestPDOVoltage.DecValue;

                            // The 15 V current is the fallback and a positive 20 V current
                            // replaces it. A PDO with 3 A at 15 V and 2.25 A at 20 V reports 2.25
                            // A, while one with 0 at 20 V keeps 3 A.
                            tmpPsProfile.Current = tmpMaxcurrent_15.DecValue;
                            if (tmpMaxcurrent_20.DecValue > 0)
                            {
                                tmpPsProfile.Current = tmpMaxcurrent_20.DecValue;
                            }
                            tmpPsProfile.peakCurrent = APPS_PK_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.SPR_AVS;

                            // The minimum voltage is set to 9 here rather than read from the PDO.
                            tmpPsProfile.MinVoltage = 9;
                        }
                        else
                        {
                            PDOElement APPS_MAX_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MAX_VOLTAGE);
                            PDOElement APPS_MIN_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MIN_VOLTAGE);
                            PDOElement APPS_MAX_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MAX_CURRENT);
                            PDOElement PPS_PLx = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_PWR_LMT);

                            tmpPsProfile.MinVoltage = APPS_MIN_VOLT.DecValue;
                            tmpPsProfile.Voltage = APPS_MAX_VOLT.DecValue;
                            tmpPsProfile.Current = APPS_MAX_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.PPS;
                            // Only a power-limit value of exactly 1 sets the flag; any other value
                            // leaves m_PPS_PowerLimited untouched by this method.
                            if (PPS_PLx.DecValue == 1)
                                tmpPsProfile.m_PPS_PowerLimited = true;
                        }
                    }
                    #endregion
                    #region // For Variable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.VARIABLE_POWER_SUPPLY)
                    {

                    }
                    #endregion

                    #region //For Battery Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.BATTERY_POWER_SUPPLY)
                    {

                    }
                    #endregion

                    // Profiles are only added when a branch built one. Variable and battery PDOs,
                    // and any unrecognised type, leave tmpPsProfile null and are skipped, so list
                    // positions can differ from PDO indexes.
                    if (tmpPsProfile != null)
                    {
                        lstPsProfile.Add(tmpPsProfile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while reading a PDO ends the whole scan. The method name
                // and exception text are logged and the partial list is still returned, so callers
                // get no signal that the list is short.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return lstPsProfile;
        }
        /// <summary>
        /// Runs the same walk as GetAllPowerProfile, but drops fixed PDOs below MinSupplyV, so a
        /// fixed entry reading 0 V is left out while 5 V and above are kept. APPS entries here also
        /// record peakCurrent and get no Midvoltage. SPR_AVS entries keep both the 15 V and 20 V
        /// currents and never look at the previous PDO.
        /// </summary>
        public static List<PsTestSelection> GetAllPowerProfileWithoutDummyPDO(PDMessage pdMsg)
        {
            List<PsTestSelection> lstPsProfile = new List<PsTestSelection>();
            try
            {
                double MinSupplyV = 5;
                for (int i = 0; i < pdMsg.PdoList.Count; i++)
                {
                    PsTestSelection tmpPsProfile = null;
                    PDOElement pdoElem = pdMsg.PdoList[i].GetPDOElement(PDOEnum.TYPE_OF_POWER_SUPPLY);
                    #region For fixed Power Profile
                    if (pdoElem.ParamValue == (uint)PowerSupplyType.FIXED_POWER_SUPPLY)
                    {
                        PDOElement VoltageFixed = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VOLTAGE_FIXED_STATIC_100mv);
                        PDOElement Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.CURRENT_MAXIMUM);
                        // Voltages below 5 yield no profile; tmpPsProfile stays null and the null
                        // check at the end of the loop skips the PDO.
                        if (VoltageFixed.DecValue >= MinSupplyV)
                        {
                            if (VoltageFixed.DecValue == 5)
                            {
                                tmpPsProfile = new PsTestSelection(i, true);
                                tmpPsProfile.Voltage = VoltageFixed.DecValue;
                                tmpPsProfile.Current = Current.DecValue;
                            }
                            else
                            {
                                tmpPsProfile = new PsTestSelection(i, false);
                                tmpPsProfile.Voltage = VoltageFixed.DecValue;
                                tmpPsProfile.Current = Current.DecValue;
                            }
                            tmpPsProfile.supplytype = PowerSupplyType.FIXED_POWER_SUPPLY;
                        }
                    }
                    #endregion
                    #region For  Programmable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY)
                    {
                        tmpPsProfile = new PsTestSelection(i, false);

                        PDOElement pdoElem_ProgSupplyType = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_SUPPLY_TYPE);

                        ProgrammablePowerSupplyType tmpppstype = (ProgrammablePowerSupplyType)pdoElem_ProgSupplyType.DecValue;

                        if (tmpppstype == ProgrammablePowerSupplyType.APPS_FIXED_SUPPLY)
                        {
                            PDOElement APPS_MAX_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MAX_VOLTAGE);
                            PDOElement APPS_MIN_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MIN_VOLTAGE);
                            PDOElement APPS_MAX_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MAX_CURRENT);
                            PDOElement APPS_PK_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_PEAK_CURRENT);


                            tmpPsProfile.MinVoltage = APPS_MIN_VOLT.DecValue;
                            tmpPsProfile.Voltage = APPS_MAX_VOLT.DecValue;
                            // Uses the same power-to-current derivation as GetAllPowerProfile:
                            // APPS_MAX_CURRENT is divided by the maximum voltage, and the raw
                            // value is kept as MaxPower_watt.
                            tmpPsProfile.Current = APPS_MAX_CURRENT.DecValue / tmpPsProfile.Voltage;
                            tmpPsProfile.MaxPower_watt = APPS_MAX_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.peakCurrent = APPS_PK_CURRENT.DecValue;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.APPS_FIXED_SUPPLY;
                        }
                        else if (tmpppstype == ProgrammablePowerSupplyType.SPR_AVS)
                        {
                            PDOElement tmpMaxcurrent_15 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.Max_Current_15V);
                            PDOElement tmpMaxcurrent_20 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.Max_Current_20V);
                            PDOElement APPS_PK_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_PEAK_CURRENT);

                            // Both currents are stored as read and no Voltage is set, so code that
                            // needs a single current or a voltage for this entry must pick from
                            // these fields itself.
                            tmpPsProfile.Max_Current_15V = tmpMaxcurrent_15.DecValue;
                            tmpPsProfile.Max_Current_20V = tmpMaxcurrent_20.DecValue;
                            tmpPsProfile.peakCurrent = APPS_PK_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.SPR_AVS;

                        }
                        else
                        {
                            PDOElement APPS_MAX_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MAX_VOLTAGE);
                            PDOElement APPS_MIN_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MIN_VOLTAGE);
                            PDOElement APPS_MAX_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MAX_CURRENT);
                            PDOElement PPS_PLx = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_PWR_LMT);



                            tmpPsProfile.MinVoltage = APPS_MIN_VOLT.DecValue;
                            tmpPsProfile.Voltage = APPS_MAX_VOLT.DecValue;
                            tmpPsProfile.Current = APPS_MAX_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.PPS;
                            if (PPS_PLx.DecValue == 1)
                                tmpPsProfile.m_PPS_PowerLimited = true;
                        }
                    }
                    #endregion
                    #region // For Variable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.VARIABLE_POWER_SUPPLY)
                    {

                    }
                    #endregion

                    #region //For Battery Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.BATTERY_POWER_SUPPLY)
                    {

                    }
                    #endregion

                    // As in GetAllPowerProfile, variable and battery PDOs reach no branch that
                    // builds a profile and are not returned.
                    if (tmpPsProfile != null)
                    {
                        lstPsProfile.Add(tmpPsProfile);
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return lstPsProfile;
        }
        /// <summary>
        /// Collects the profiles in the SPR range. Fixed PDOs are kept when 5 &lt;= voltage &lt;
        /// 22, so 5, 9, 15 and 20 V pass while 0 V and 28 V do not. Unlike the other builders, this
        /// one also returns battery and variable PDOs, and among programmable PDOs it keeps only
        /// the PPS and SPR_AVS subtypes.
        /// </summary>
        public static List<PsTestSelection> GetSPRPowerProfile(PDMessage pdMsg)
        {
            List<PsTestSelection> lstPsProfile = new List<PsTestSelection>();
            try
            {
                double MaxSPRSupplyV = 22;
                double MinDefaultSupplyV = 5;
                for (int i = 0; i < pdMsg.PdoList.Count; i++)
                {
                    PsTestSelection tmpPsProfile = null;
                    PDOElement pdoElem = pdMsg.PdoList[i].GetPDOElement(PDOEnum.TYPE_OF_POWER_SUPPLY);
                    #region For fixed Power Profile
                    if (pdoElem.ParamValue == (uint)PowerSupplyType.FIXED_POWER_SUPPLY)
                    {
                        PDOElement VoltageFixed = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VOLTAGE_FIXED_STATIC_100mv);
                        PDOElement Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.CURRENT_MAXIMUM);
                        if ((VoltageFixed.DecValue < MaxSPRSupplyV) && (VoltageFixed.DecValue >= MinDefaultSupplyV))
                        {
                            if (VoltageFixed.DecValue == 5)
                            {
                                tmpPsProfile = new PsTestSelection(i, true);
                                tmpPsProfile.Voltage = VoltageFixed.DecValue;
                                tmpPsProfile.Current = Current.DecValue;
                            }
                            else
                            {
                                tmpPsProfile = new PsTestSelection(i, false);
                                tmpPsProfile.Voltage = VoltageFixed.DecValue;
                                tmpPsProfile.Current = Current.DecValue;
                            }
                            tmpPsProfile.supplytype = PowerSupplyType.FIXED_POWER_SUPPLY;
                        }
                    }
                    #endregion
                    #region For  Programmable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY)
                    {
                        PDOElement pdoElem_ProgSupplyType = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_SUPPLY_TYPE);

                        ProgrammablePowerSupplyType tmpppstype = (ProgrammablePowerSupplyType)pdoElem_ProgSupplyType.DecValue;
                        // The profile is created inside each subtype branch, so a programmable PDO
                        // of any other subtype, such as APPS_FIXED_SUPPLY, adds nothing to this
                        // list.
                        if (tmpppstype == ProgrammablePowerSupplyType.PPS)
                        {
                            tmpPsProfile = new PsTestSelection(i, false);
                            PDOElement APPS_MAX_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MAX_VOLTAGE);
                            PDOElement APPS_MIN_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MIN_VOLTAGE);
                            PDOElement APPS_MAX_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_MAX_CURRENT);
                            PDOElement PPS_PLx = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_PWR_LMT);

                            tmpPsProfile.MinVoltage = APPS_MIN_VOLT.DecValue;
                            tmpPsProfile.Voltage = APPS_MAX_VOLT.DecValue;
                            tmpPsProfile.Current = APPS_MAX_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.PPS;
                            if (PPS_PLx.DecValue == 1)
                                tmpPsProfile.m_PPS_PowerLimited = true;
                        }
                        else if (tmpppstype == ProgrammablePowerSupplyType.SPR_AVS)
                        {
                            tmpPsProfile = new PsTestSelection(i, false);
                            PDOElement tmpMaxcurrent_15 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.Max_Current_15V);
                            PDOElement tmpMaxcurrent_20 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.Max_Current_20V);

                            // The currents are stored per voltage without choosing one, and no
                            // peak current is read in this method.
                            tmpPsProfile.Max_Current_15V = tmpMaxcurrent_15.DecValue;
                            tmpPsProfile.Max_Current_20V = tmpMaxcurrent_20.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.SPR_AVS;
                        }
                    }

                    #endregion
                    #region //For Battery Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.BATTERY_POWER_SUPPLY)
                    {
                        // Battery PDOs carry a power limit instead of a current, so this branch
                        // fills MaxPower_watt and does not set Current.
                        tmpPsProfile = new PsTestSelection(i, false);
                        PDOElement Max_V = pdMsg.PdoList[i].GetPDOElement(PDOEnum.BAT_MAX_VOLTAGE);
                        PDOElement Min_V = pdMsg.PdoList[i].GetPDOElement(PDOEnum.BAT_MIN_VOLTAGE);
                        PDOElement Power = pdMsg.PdoList[i].GetPDOElement(PDOEnum.BAT_MAX_POWER);

                        tmpPsProfile.MinVoltage = Min_V.DecValue;
                        tmpPsProfile.Voltage = Max_V.DecValue;
                        tmpPsProfile.MaxPower_watt = Power.DecValue;
                        tmpPsProfile.supplytype = PowerSupplyType.BATTERY_POWER_SUPPLY;
                    }
                    #endregion
                    #region // For Variable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.VARIABLE_POWER_SUPPLY)
                    {
                        // Variable PDOs give a voltage range and a maximum current. The maximum
                        // becomes Voltage and the minimum becomes MinVoltage, the same way the
                        // programmable branches use those fields.
                        tmpPsProfile = new PsTestSelection(i, false);
                        PDOElement Max_V = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VAR_MAX_VOLTAGE);
                        PDOElement Min_V = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VAR_MIN_VOLTAGE);
                        PDOElement Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VAR_MAX_CURRENT);

                        tmpPsProfile.MinVoltage = Min_V.DecValue;
                        tmpPsProfile.Voltage = Max_V.DecValue;
                        tmpPsProfile.Current = Current.DecValue;
                        tmpPsProfile.supplytype = PowerSupplyType.VARIABLE_POWER_SUPPLY;
                    }
                    #endregion

                    if (tmpPsProfile != null)
                    {
                        lstPsProfile.Add(tmpPsProfile);
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return lstPsProfile;
        }


        /// <summary>
        /// Collects the profiles above the SPR range: fixed PDOs strictly above 22 V, such as 28,
        /// 36 or 48 V, plus programmable PDOs. A fixed PDO of exactly 22 V is excluded both here
        /// and by GetSPRPowerProfile, whose bound is &lt; 22.
        /// </summary>
        public static List<PsTestSelection> GetEPRPowerProfile(PDMessage pdMsg)
        {
            List<PsTestSelection> lstPsProfile = new List<PsTestSelection>();
            try
            {

                double MaxSPRSupplyV = 22;

                for (int i = 0; i < pdMsg.PdoList.Count; i++)
                {
                    PsTestSelection tmpPsProfile = null;
                    PDOElement pdoElem = pdMsg.PdoList[i].GetPDOElement(PDOEnum.TYPE_OF_POWER_SUPPLY);


                    #region For fixed Power Profile
                    if (pdoElem.ParamValue == (uint)PowerSupplyType.FIXED_POWER_SUPPLY)
                    {
                        PDOElement VoltageFixed = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VOLTAGE_FIXED_STATIC_100mv);


                        // The current element is only read for PDOs that pass the voltage test.
                        if (VoltageFixed.DecValue > MaxSPRSupplyV)
                        {
                            PDOElement Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.CURRENT_MAXIMUM);
                            tmpPsProfile = new PsTestSelection(i, false);
                            tmpPsProfile.Voltage = VoltageFixed.DecValue;
                            tmpPsProfile.Current = Current.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.FIXED_POWER_SUPPLY;

                        }
                    }
                    #endregion
                    #region For  Programmable Power Supply
                    else if (pdoElem.ParamValue == (uint)PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY)
                    {
                        tmpPsProfile = new PsTestSelection(i, false);

                        PDOElement pdoElem_ProgSupplyType = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_SUPPLY_TYPE);

                        ProgrammablePowerSupplyType tmpppstype = (ProgrammablePowerSupplyType)pdoElem_ProgSupplyType.DecValue;

                        // Only the APPS_FIXED_SUPPLY subtype has its range, current and power
                        // filled in by this method.
                        if (tmpppstype == ProgrammablePowerSupplyType.APPS_FIXED_SUPPLY)
                        {
                            PDOElement APPS_MAX_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MAX_VOLTAGE);
                            PDOElement APPS_MIN_VOLT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MIN_VOLTAGE);
                            PDOElement APPS_MAX_CURRENT = pdMsg.PdoList[i].GetPDOElement(PDOEnum.APPS_MAX_CURRENT);

                            tmpPsProfile.MinVoltage = APPS_MIN_VOLT.DecValue;
                            tmpPsProfile.Voltage = APPS_MAX_VOLT.DecValue;
                            // Divides by the maximum voltage element directly; for 140 at 28 V the
                            // profile gets 5 A and MaxPower_watt 140.
                            tmpPsProfile.Current = APPS_MAX_CURRENT.DecValue / APPS_MAX_VOLT.DecValue;
                            tmpPsProfile.MaxPower_watt = APPS_MAX_CURRENT.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY;
                            tmpPsProfile.ppsSupplytype = ProgrammablePowerSupplyType.APPS_FIXED_SUPPLY;
                        }
                    }
                    #endregion
                    if (tmpPsProfile != null)
                    {
                        lstPsProfile.Add(tmpPsProfile);
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return lstPsProfile;
        }

        /// <summary>
        /// Returns current times voltage for one fixed-style entry of a VIF PDO dictionary. Battery
        /// and programmable entries are skipped, and each other typed entry overwrites the two held
        /// elements, so the result comes from the entry enumerated last. A last fixed entry of 20 V
        /// and 5 A gives 100. With no such entry, or on an exception, the result is 0.
        /// </summary>
        public static double Get_SPR_MaxPowerFromVIF(Dictionary<int, VIFComplexType> srcPDOLst)
        {
            double retMaxPower = 0;
            VIFElementClass tmpMaxCurrent = null, tmpMaxVoltage = null;
            PowerSupplyType? tmpPowerSupplytype;
            tmpPowerSupplytype = null;
            try
            {
                foreach (VIFComplexType tmpRDOType in srcPDOLst.Values)
                {
                    // The element is cast to a nullable enum, so an entry whose type element is
                    // null gives no value and is passed over by the HasValue check.
                    tmpPowerSupplytype = (PowerSupplyType?)tmpRDOType.GetVifElement(USB_PD_Module_C2_Enums.TYPE_OF_POWER_SUPPLY);

                    if (tmpPowerSupplytype.HasValue)
                    {
                        switch (tmpPowerSupplytype)
                        {
                            case PowerSupplyType.BATTERY_POWER_SUPPLY:
                            case PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY:
                                break;
                            // Every supply type other than battery and programmable, fixed and
                            // variable included, reaches this branch and replaces the current and
                            // voltage held so far.
                            default:

                                tmpMaxCurrent = (VIFElementClass)tmpRDOType.GetVifElement(USB_PD_Module_C2_Enums.CURRENT_MAXIMUM);

                                tmpMaxVoltage = (VIFElementClass)tmpRDOType.GetVifElement(USB_PD_Module_C2_Enums.VOLTAGE_FIXED_STATIC_100mv);
                                break;
                        }
                    }

                }
                // Both elements must have been found, and the product uses their DecodedVal
                // values.
                if ((tmpMaxVoltage != null) && (tmpMaxCurrent != null))
                    retMaxPower = tmpMaxCurrent.DecodedVal * tmpMaxVoltage.DecodedVal;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retMaxPower;
        }

        /// <summary>
        /// Collects only fixed PDOs whose voltage and current both read 0, the kind that
        /// GetAllPowerProfileWithoutDummyPDO drops through its 5 V floor; every other PDO is
        /// skipped.
        /// </summary>
        public static List<PsTestSelection> GetDummySPRPowerProfile(PDMessage pdMsg)
        {
            List<PsTestSelection> lstPsProfile = new List<PsTestSelection>();
            try
            {


                for (int i = 0; i < pdMsg.PdoList.Count; i++)
                {
                    PsTestSelection tmpPsProfile = null;
                    PDOElement pdoElem = pdMsg.PdoList[i].GetPDOElement(PDOEnum.TYPE_OF_POWER_SUPPLY);


                    if (pdoElem.ParamValue == (uint)PowerSupplyType.FIXED_POWER_SUPPLY)
                    {
                        PDOElement VoltageFixed = pdMsg.PdoList[i].GetPDOElement(PDOEnum.VOLTAGE_FIXED_STATIC_100mv);
                        PDOElement Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.CURRENT_MAXIMUM);
                        // A negative maximum current makes the check use the operating-current
                        // element of the same PDO instead.
                        if (Current.DecValue < 0)
                        {
                            Current = pdMsg.PdoList[i].GetPDOElement(PDOEnum.CURRENT_OPERATINGCURRENTMAXIMUM);
                        }
                        // Both values must be exactly 0; a zero-voltage PDO with any non-zero
                        // current is not returned.
                        if (VoltageFixed.DecValue == 0 && Current.DecValue == 0)
                        {

                            tmpPsProfile = new PsTestSelection(i, false);
                            tmpPsProfile.Voltage = VoltageFixed.DecValue;
                            tmpPsProfile.Current = Current.DecValue;
                            tmpPsProfile.supplytype = PowerSupplyType.FIXED_POWER_SUPPLY;

                        }
                    }

                    if (tmpPsProfile != null)
                    {
                        lstPsProfile.Add(tmpPsProfile);
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return lstPsProfile;
        }

        /// <summary>
        /// Checks that voltage never falls between neighbouring profiles of the same supply type.
        /// Only adjacent pairs are compared, so fixed 9 V, PPS 21 V, fixed 5 V passes because
        /// neither pair shares a type. Equal voltages pass, and empty or one-item lists return
        /// true. A null list throws inside the try and also returns true.
        /// </summary>
        public static bool IsPowerProfileInOrder(List<PsTestSelection> powerProfiles)
        {
            bool retVal = true;
            try
            {

                for (int i = 0; i < powerProfiles.Count - 1; i++)
                {
                    PsTestSelection profile1 = powerProfiles[i];
                    PsTestSelection profile2 = powerProfiles[i + 1];

                    if (profile1.supplytype == profile2.supplytype)
                    {
                        // Stops at the first decrease, for example fixed 15 V followed by fixed 9
                        // V.
                        if (profile2.Voltage < profile1.Voltage)
                        {
                            retVal = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Blocks the caller in 500 ms steps until one of three things happens: the CC line stays
        /// quiet for iItrCnt_500ms polls in a row, a tester StAssertion message appears in
        /// GetAssertionMsgs, or the poll limit is reached. It never adds to either list, so any
        /// growth it sees comes from other code running while it waits.
        /// </summary>
        public static void Read_All_Packets_Dynamic_Delay(List<PDMessage> GetCCLineMsg, List<PDMessage> GetAssertionMsgs, int iMaxTimeout_sec = 120, int iItrCnt_500ms = 30)
        {
            int iPdCount = iItrCnt_500ms; //loop count
            // Because the loop is do-while, at least one poll runs even when iItrCnt_500ms is 0 or
            // negative, and it includes one 500 ms wait unless an assertion ends it first.
            int iNoDataCnt = iPdCount; //start count

            int iPreMsgCount = GetCCLineMsg.Count; //message count
            int iTimeout_cnt = 0; //Time out count

            do
            {
                // The assertion list is searched at the start of every poll, before the quiet
                // counter changes, so an assertion already present ends the wait at once with no
                // delay.
                PDMessage Msg = GetAssertionMsgs.Find(x => x.IsTesterMsg && (int)x.msgTypeSec == (int)msgTypeSec.StAssertion);

                if (Msg != null)//Assertion Msg found
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Read_All_Packets_Dynamic_Delay StAssertion Found -->> " + DateTime.Now.ToString() + " ");

                    bool status = false;
                    // Asks the run-time data manager up to two times, back to back with no wait,
                    // whether ADC data up to the message's stop tick has been read. The loop is
                    // left whatever the answer.
                    for (int err = 0; err < 2; err++)
                    {
                        status = FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(Msg.StopTickIndex);
                        if (status == true)
                            break; //si data found in Rtdatamanger
                    }
                    break;
                }

                // Each new message resets the quiet counter; the timeout counter keeps running,
                // so steady traffic still ends at the timeout.
                if (GetCCLineMsg.Count > iPreMsgCount) //message are coming
                {
                    iPreMsgCount = GetCCLineMsg.Count;

                    // With iItrCnt_500ms at 30, a new message at poll 10 followed by silence means
                    // the loop ends after poll 40, about 15 s later.
                    iNoDataCnt = iPdCount;
                }
                else
                    iNoDataCnt--;


                // This is the only delay, so each pass takes about half a second plus the time of
                // the checks above.
                WaitFor(500);

                // The counter grows by one for each 500 ms wait, so iMaxTimeout_sec counts polls,
                // not seconds. The default of 120 therefore gives about 60 s of waiting.
                iTimeout_cnt++;
                // Reaching the poll limit and running out of quiet polls both end the method the
                // same way, and the caller is not told which one stopped the wait.
                if (iTimeout_cnt > iMaxTimeout_sec)
                    return;

            }
            while (iNoDataCnt > 0);
        }

        /// <summary>
        /// Sorts the list in place with StringNumericComparer. Nothing is returned, and a comparer
        /// failure is only logged.
        /// </summary>
        public static void SortFunctionalTestName(List<TestCaseDetails> testCaselst)
        {
            try
            {
                testCaselst.Sort(new StringNumericComparer());

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Sets up the sniffer and the run-time ADC store and data model, then registers the active
        /// controller data and runs the Add_TBTResistance and Add_TesterEload steps, in this order.
        /// The sniffer step is skipped when GRLplot is null. A failure in any step is logged and
        /// the remaining steps do not run.
        /// </summary>
        public static void InitializeReqData(DataStreamService streamService, int controllerIndex)
        {
            try
            {
                GRLplot?.ObjSniffer.Initialize();
                FWAppObj.FWHost.RTDataManager.Add_AdcStore();
                FWAppObj.FWHost.RTDataManager.Add_RTDataModel();
                PD_Helper.AddActiveController_SystemData();//Add Controller Data in SystemData
                Add_TBTResistance();
                Add_TesterEload();
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodBoundary, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

        }

        /// <summary>
        /// Rebuilds AllMoiExecutedTestList from AllMoiTestList. A mode is included only when at
        /// least one of its tests has IsExecuted set, and its entry then holds the tests with
        /// IsSelected set, in their original order. If AllMoiTestList is empty the loop body never
        /// runs and AllMoiExecutedTestList keeps its previous value.
        /// </summary>
        public static void UpdateExecutedMOI_TestCaseDetails()
        {
            Dictionary<PDAppMode, List<TestCaseDetails>> mIExecuted_TestDetails = new Dictionary<PDAppMode, List<TestCaseDetails>>();

            foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> tmpMoiList in AllMoiTestList)
            {
                List<TestCaseDetails> testCaseDetails = new List<TestCaseDetails>();
                // Reads the same list as tmpMoiList.Value; the empty list created above is
                // replaced by it.
                AllMoiTestList.TryGetValue(tmpMoiList.Key, out testCaseDetails);

                // IsMOI_Executed returns false for a null list because its own catch handles the
                // exception, so a mode with a null list is skipped here.
                if (IsMOI_Executed(testCaseDetails))
                {
                    if (testCaseDetails != null)
                    {
                        List<TestCaseDetails> executedTestCase = new List<TestCaseDetails>();
                        for (int index = 0; index < testCaseDetails.Count; index++)
                        {
                            // Selection, not execution, decides membership: once any test of the
                            // mode has run, a selected test that never ran is still listed.
                            if (testCaseDetails[index].IsSelected)
                            {
                                executedTestCase.Add(testCaseDetails[index]);
                            }
                        }
                        if (!mIExecuted_TestDetails.ContainsKey(tmpMoiList.Key))
                        {
                            mIExecuted_TestDetails.Add(tmpMoiList.Key, executedTestCase);
                        }
                    }
                }
                // Assigned on every pass, but always with the same dictionary, so the final value
                // holds every executed mode.
                AllMoiExecutedTestList = mIExecuted_TestDetails;
            }
        }

        /// <summary>
        /// Returns true at the first test with IsExecuted set. An empty list gives false, and a
        /// null list throws inside the try, is logged and also gives false.
        /// </summary>
        public static bool IsMOI_Executed(List<TestCaseDetails> testcaseList)
        {
            bool isMoiExecuted = false;
            try
            {
                for (int i = 0; i < testcaseList.Count; i++)
                {
                    if (testcaseList[i].IsExecuted)
                    {
                        isMoiExecuted = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "ExecutedMOI -->>" + ex);
            }
            return isMoiExecuted;
        }

    }
}
