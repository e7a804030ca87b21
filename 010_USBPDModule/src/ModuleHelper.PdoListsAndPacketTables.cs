/*
 * Turns the PDO list of a USB PD message into PsTestSelection entries. It also provides voltage
 * rounding and tolerance-limit helpers, sets up the tester's Ethernet or USB link in the shared
 * PD_Controller state, and writes captured packet lists out as rows of the "PacketList" results
 * table, as comma-separated lines in a file, or as QC parameter lines in the debug log. The table
 * and file writers build the same columns in the same order. Both use GetHeaderDetails for the
 * role and revision text and FormatTime for the times. Both measure each packet's gap from the
 * previous packet's stop time. Every method except the QC logger catches its exceptions, logs them
 * through FWAppObj.FWHost.WriteToDebugLogger and returns a fallback value instead of throwing.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TestCaseHelper;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Walks the message's PdoList in order and maps each PDO to a PsTestSelection whose index
        /// is the PDO's position in that list. IsSinkPDOs chooses the sink-side current fields
        /// instead of the source-side ones. The result is null if any step throws, so callers must
        /// check for null as well as for an empty list.
        /// </summary>
        public static List<PsTestSelection> GetPDO_SrcList(PDMessage SrcPkt, bool IsSinkPDOs = false)
        {
            List<PsTestSelection> lstPdoData = null;
            try
            { 
                PDMessage oSrCapMsg = SrcPkt;
                PsTestSelection oPS_PdoData = null;

                lstPdoData = new List<PsTestSelection>();
                // The loop index i is passed to every PsTestSelection, so an entry always refers
                // back to its original position in PdoList.
                for (int i = 0; i < oSrCapMsg.PdoList.Count; i++)
                {
                    // The decoded PDOType value selects one of four independent if blocks. Since
                    // they all compare the same value, at most one matches per PDO.
                    PDOElement oPdoTypeElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PDOType, "");
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_FixSuply)
                    {
                        //Extract PDO from a 'Srccap_FixSuply'
                        PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOVoltage__50mv, "");
                        PDOElement oPdoCurElement = null;
                        // Fixed PDOs read their current from the sink or source maximum-current
                        // field, depending on IsSinkPDOs.
                        if (IsSinkPDOs)
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSnkMaximumCurrent, "");
                        else
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSrcMaximumCurrent, "");
                        // This is an exact comparison, so only a fixed PDO whose decoded voltage
                        // is exactly 5 is built with the constructor flag set to true. Every other
                        // fixed PDO gets false.
                        if (oPdoVolElement.DecValue == 5)
                        {
                            oPS_PdoData = new PsTestSelection(i, true);
                            oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                            oPS_PdoData.Current = oPdoCurElement.DecValue;
                        }
                        else
                        {
                            oPS_PdoData = new PsTestSelection(i, false);
                            oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                            oPS_PdoData.Current = oPdoCurElement.DecValue;
                        }
                        oPS_PdoData.supplytype = PowerSupplyType.FixedSupply;
                    }
                    // A PDO decoded as the battery type is recorded with supply type AVSSupply,
                    // keeping both the minimum voltage and the maximum voltage (as Voltage).
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_Bat)
                    {
                        oPS_PdoData = new PsTestSelection(i, false);
                        PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage__50mv, "");
                        PDOElement iPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage__50mv, "");
                        //For AVS
                        PDOElement oPdoCurElement = null;
                        // As in the fixed branch, IsSinkPDOs switches between the sink and source
                        // maximum-current fields.
                        if (IsSinkPDOs)
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSnkMaximumCurrent, "");
                        else
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSrcMaximumCurrent, "");

                        oPS_PdoData.MinVoltage = iPdoVolElement.DecValue;
                        oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                        oPS_PdoData.Current = oPdoCurElement.DecValue;
                        oPS_PdoData.supplytype = PowerSupplyType.AVSSupply;
                    }
                    // A variable-supply PDO uses the operational-current fields rather than the
                    // maximum-current fields used by the fixed and battery branches.
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_VariableSuply)
                    {
                        oPS_PdoData = new PsTestSelection(i, false);
                        PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage__50mv, "");
                        PDOElement iPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage__50mv, "");
                        PDOElement oPdoCurElement = null;
                        if (IsSinkPDOs)
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.OpPwrVarSnkOperationalCurrent, "");
                        else
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.OpPwrVarSrcOperationalCurrent, "");

                        oPS_PdoData.MinVoltage = iPdoVolElement.DecValue;
                        oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                        // Current is the operational field divided by the maximum voltage. For
                        // example, an operational value of 60 with a maximum voltage of 20 stores
                        // a Current of 3.
                        oPS_PdoData.Current = oPdoCurElement.DecValue / oPdoVolElement.DecValue;
                        oPS_PdoData.supplytype = PowerSupplyType.Variable;

                    }

                    // For a PPS-type APDO, the sub-type read from the PPSPDOType field decides
                    // between the SPR AVS layout and the generic layout in the else branch.
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_PPS)
                    {
                        oPS_PdoData = new PsTestSelection(i, false);
                        oPS_PdoData.ppsSupplytype = (ProgrammablePowerSupplyType)(int)oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PPSPDOType, "").ParamValue;
                        oPS_PdoData.supplytype = PowerSupplyType.PPS_APDO;

                        if (oPS_PdoData.ppsSupplytype == ProgrammablePowerSupplyType.SPR_AVS)
                        {
                            PDOElement oPeakMaxCurrElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumCurrent__50ma, "");
                            PDOElement oPeakElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumCurrent_20V, "");

                            PDOElement oPeakIptElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PeakCurrent, "");

                            // For SPR AVS the minimum voltage is always set to 9. The maximum is
                            // not read from this PDO at all.
                            oPS_PdoData.MinVoltage = 9;
                            // Voltage is borrowed from the preceding PDO's fixed-voltage field. If
                            // the AVS APDO is at index 0, the voltage is 0.
                            oPS_PdoData.Voltage = (i > 0) ? oSrCapMsg.PdoList[i - 1].GetPDOElement(PDOEnum.PwrDOVoltage__50mv, "").DecValue : 0;
                            oPS_PdoData.Current = oPeakMaxCurrElement.DecValue;
                            // The MaximumCurrent_20V field overrides the 50 mA-unit maximum
                            // whenever it is positive. For example, values of 3 and 2.25 give a
                            // Current of 2.25, while 3 and 0 keep 3.
                            if (oPeakElement.DecValue > 0)
                            {
                                oPS_PdoData.Current = oPeakElement.DecValue;
                            }
                            oPS_PdoData.peakCurrent = oPeakIptElement.DecValue;
                        }
                        else
                        {
                            PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage__50mv, "");
                            PDOElement iPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage__50mv, "");
                            PDOElement oPdoCurElement = null;
                            // The power-limited field is read for every non-AVS PPS APDO. The flag
                            // is set only when its decoded value is exactly 1.
                            PDOElement pps_PwrLimited = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PPS_PowerLimited__Spec_2_0_, "");
                            if (IsSinkPDOs)
                                oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSnkMaximumCurrent, "");
                            else
                                oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSrcMaximumCurrent, "");

                            oPS_PdoData.MinVoltage = iPdoVolElement.DecValue;
                            oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                            oPS_PdoData.Current = oPdoCurElement.DecValue;

                            // m_PPS_PowerLimited is only ever set to true here and is never
                            // cleared by this method.
                            if (pps_PwrLimited.DecValue == 1)
                                oPS_PdoData.m_PPS_PowerLimited = true;
                        }
                    }
                    //****** Adding the Extended source pdo's as well to show in MapCheck UI
                    if (SrcPkt.msgType == MsgType.Extended)
                    {
                        // For extended messages, a null oPS_PdoData (no recognized PDO seen yet)
                        // is not added.
                        if (oPS_PdoData != null)
                            lstPdoData.Add(oPS_PdoData);
                    }
                    else
                    {
                        // For non-extended messages, oPS_PdoData is added on every iteration
                        // without a type or null check.
                        lstPdoData.Add(oPS_PdoData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Discards any entries already collected, so the caller gets null rather than a
                // partial list.
                lstPdoData = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  GetPS_SrcList()" + ex, DebLogIdentifier.None);
            }
            return lstPdoData;
        }

        /// <summary>
        /// Like GetPDO_SrcList, but an entry is added only inside a recognized branch, so PPS and
        /// unknown PDO types never appear. IsSrCPDOs has the opposite sense of IsSinkPDOs: true
        /// selects the source fields. Entries keep their PdoList index, so the indices can have
        /// gaps. For example, [Fixed, Battery, Fixed] with IsonlyFixed set gives indices 0 and 2.
        /// </summary>
        public static List<PsTestSelection> GetOnlyPDOs(PDMessage SrcPkt, bool IsSrCPDOs = true, bool IsonlyFixed = false)
        {
            List<PsTestSelection> lstPdoData = null;
            try
            {
                PDMessage oSrCapMsg = SrcPkt;
                PsTestSelection oPS_PdoData = null;

                lstPdoData = new List<PsTestSelection>();
                for (int i = 0; i < oSrCapMsg.PdoList.Count; i++)
                {
                    PDOElement oPdoTypeElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PDOType, "");
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_FixSuply)
                    {
                        //Extract PDO from a 'Srccap_FixSuply'
                        PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOVoltage__50mv, "");
                        PDOElement oPdoCurElement = null;
                        // The negation makes the default (true) pick the source maximum-current
                        // field.
                        if (!IsSrCPDOs)
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSnkMaximumCurrent, "");
                        else
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSrcMaximumCurrent, "");
                        if (oPdoVolElement.DecValue == 5)
                        {
                            oPS_PdoData = new PsTestSelection(i, true);
                            oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                            oPS_PdoData.Current = oPdoCurElement.DecValue;
                        }
                        else
                        {
                            oPS_PdoData = new PsTestSelection(i, false);
                            oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                            oPS_PdoData.Current = oPdoCurElement.DecValue;
                        }
                        oPS_PdoData.supplytype = PowerSupplyType.FixedSupply;
                        // The fixed branch ignores IsonlyFixed and always adds its entry.
                        lstPdoData.Add(oPS_PdoData);
                    }
                    // IsonlyFixed suppresses the battery and variable branches, leaving only fixed
                    // PDOs in the result.
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_Bat && !IsonlyFixed)
                    {
                        oPS_PdoData = new PsTestSelection(i, false);
                        PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage__50mv, "");
                        PDOElement iPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage__50mv, "");
                        //For AVS
                        PDOElement oPdoCurElement = null;
                        if (!IsSrCPDOs)
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSnkMaximumCurrent, "");
                        else
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.PwrDOSrcMaximumCurrent, "");

                        oPS_PdoData.MinVoltage = iPdoVolElement.DecValue;
                        oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                        oPS_PdoData.Current = oPdoCurElement.DecValue;
                        oPS_PdoData.supplytype = PowerSupplyType.AVSSupply;

                        lstPdoData.Add(oPS_PdoData);
                    }
                    if ((int)oPdoTypeElement.ParamValue == (int)bPDOType.Srccap_VariableSuply && !IsonlyFixed)
                    {
                        oPS_PdoData = new PsTestSelection(i, false);
                        PDOElement oPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MaximumVoltage__50mv, "");
                        PDOElement iPdoVolElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.MinimumVoltage__50mv, "");
                        PDOElement oPdoCurElement = null;
                        if (!IsSrCPDOs)
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.OpPwrVarSnkOperationalCurrent, "");
                        else
                            oPdoCurElement = oSrCapMsg.PdoList[i].GetPDOElement(PDOEnum.OpPwrVarSrcOperationalCurrent, "");

                        oPS_PdoData.MinVoltage = iPdoVolElement.DecValue;
                        oPS_PdoData.Voltage = oPdoVolElement.DecValue;
                        // Uses the same derivation as GetPDO_SrcList: the operational field
                        // divided by the maximum voltage.
                        oPS_PdoData.Current = oPdoCurElement.DecValue / oPdoVolElement.DecValue;
                        oPS_PdoData.supplytype = PowerSupplyType.Variable;

                        lstPdoData.Add(oPS_PdoData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Returns null on any exception, never a partial list.
                lstPdoData = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  GetPS_SrcList()" + ex, DebLogIdentifier.None);
            }
            return lstPdoData;
        }

        /// <summary>
        /// Rounds a voltage to a nearby PDO step. At 10 V or below it snaps to half-volt steps with
        /// uneven thresholds. Above 10 V it snaps to whole volts. The result is -1 only if an
        /// exception occurs.
        /// </summary>
        public static double GetMaxPDO(double val)
        {
            double maxPDO = -1;
            try
            {
                // The cast truncates toward zero, so dblVal is the fractional part. For example,
                // 5.4 gives intVal 5 and dblVal 0.4.
                int intVal = (int)val;
                double dblVal = val - intVal;

                #region for 10V or less
                // Exactly 10 takes this branch, where a zero fraction maps back to 10.
                if (val <= 10)
                {
                    if (dblVal < 0.5)
                    {
                        // A fraction below 0.3 rounds down and 0.3 to 0.5 rounds to the half step.
                        // For example, 5.2 gives 5 and 5.4 gives 5.5.
                        if (dblVal < 0.3)
                            maxPDO = intVal;
                        else
                            maxPDO = intVal + 0.5;
                    }
                    else if (dblVal >= 0.5)
                    {
                        // A fraction from 0.5 up to 0.75 stays at the half step, and anything
                        // above rounds up. For example, 5.6 gives 5.5 and 5.8 gives 6.
                        if (dblVal < 0.75)
                            maxPDO = intVal + 0.5;
                        else
                            maxPDO = intVal + 1;
                    }

                }
                #endregion
                else//above 10V
                {
                    // Above 10 V a fraction of exactly 0.5 still rounds down. For example, 12.5
                    // gives 12 and 12.7 gives 13.
                    if (dblVal <= 0.5)
                        maxPDO = (int)val;
                    else
                        maxPDO = (int)val + 1;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  GetMaxPDO()" + ex, DebLogIdentifier.None);
            }
            return maxPDO;
        }

        /// <summary>
        /// Scales value by 10^noOfDigits, drops the remaining fraction, then rounds up to a
        /// multiple of 500 (below 10000) or 1000 (otherwise) before scaling back.
        /// </summary>
        public static double RoundUp_Custom(double value, int noOfDigits)
        {
            double dResult = 0;
            double tempVal = 0;

            try
            {
                int iValue = 0;
                double tenPow = Math.Pow(10, noOfDigits);
                // Math.Truncate drops the remaining fraction toward zero. For example, 1.2345 with
                // 3 digits gives 1234.
                dResult = Math.Truncate(value * tenPow);

                // The step size depends on the truncated scaled value, not on the input value
                // itself.
                if (dResult < 10000)
                {
                    iValue = 500;
                }
                else
                {
                    iValue = 1000;
                }

                // Traces: 1234 → ceiling(1234/500)=3 → 1500/1000 = 1.5. Also 12345 →
                // ceiling(12.345)=13 → 13000/1000 = 13. An exact multiple such as 1000 stays at
                // 1.0.
                tempVal = Math.Ceiling(dResult / iValue) * iValue / tenPow;


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Extension=>RoundDown()" + ex);
            }
            // tempVal is still 0 if the calculation throws, so 0 is the failure value here.
            return tempVal;

        }

        /// <summary>
        /// Truncates toward zero to three decimals instead of rounding. For example, 1.23456 gives
        /// 1.234 and -1.23456 gives -1.234.
        /// </summary>
        public static double RoundOff3digits(double value)
        {
            double retroundoffval = -1;
            try
            {
                // Scales by 1000 and casts to int, which drops all digits beyond the third
                // decimal.
                int val = (int)(value * 1000);
                retroundoffval = (double)(val) / 1000;
            }
            catch (System.Exception ex)
            {
                retroundoffval = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  RoundOff3digits()" + ex);
            }
            return retroundoffval;
        }

        /// <summary>
        /// This method is used to round off the value to 5 decimal digits
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double RoundOff5digits(double value)
        {
            double retroundoffval = -1;
            try
            {
                // Math.Round without a MidpointRounding argument rounds exact midpoints to the
                // even digit, so results can differ from away-from-zero rounding at the fifth
                // decimal.
                retroundoffval = Math.Round(value, 5);
            }
            catch (System.Exception ex)
            {
                retroundoffval = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  RoundOff3digits()" + ex);
            }
            return retroundoffval;
        }

        /// <summary>
        /// Returns the acceptance window around a voltage. Exactly 5 uses a fixed asymmetric 4.75
        /// to 5.45 window. Any other value uses a ±1.5% band. If an exception occurs, both limits
        /// collapse to the input value.
        /// </summary>
        public static void GetValueLimits_SPT(double vltValue, int iTolerancePerc, out double minLimit, out double maxLimit)
        {
            try
            {
                // This is an exact floating-point comparison, so 5.0 gets the fixed window but
                // 5.0001 gets the percentage band.
                if (vltValue == 5)
                {
                    minLimit = 4.75;
                    maxLimit = 5.45;
                }
                else
                {
                    // For example, 20 V gives 0.3, so the window is 19.7 to 20.3.
                    double newValue = (vltValue * 1.5) / 100;
                    minLimit = vltValue - newValue;
                    maxLimit = vltValue + newValue;
                }
            }
            catch (Exception ex)
            {
                // Both out parameters are assigned on the failure path, satisfying the compiler's
                // out rule and giving a zero-width window.
                minLimit = vltValue;
                maxLimit = vltValue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  GetVoltageLimits()" + ex);
            }
        }

        /// <summary>
        /// Same as GetValueLimits_SPT, but the band for values other than 5 is iTolerancePerc
        /// percent of the value.
        /// </summary>
        public static void GetValueLimits(double vltValue, int iTolerancePerc, out double minLimit, out double maxLimit)
        {
            try
            {
                if (vltValue == 5)
                {
                    minLimit = 4.75;
                    maxLimit = 5.45;
                }
                else
                {
                    // The product is computed in double, so no integer truncation happens. For
                    // example, 9 V at 5% gives 0.45, so the window is 8.55 to 9.45.
                    double newValue = (vltValue * iTolerancePerc) / 100;
                    minLimit = vltValue - newValue;
                    maxLimit = vltValue + newValue;
                }
            }
            catch (Exception ex)
            {
                minLimit = vltValue;
                maxLimit = vltValue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  GetVoltageLimits()" + ex);
            }
        }

        /// <summary>
        /// Stores the communication type and hardware revision in the shared PD_Controller state
        /// before opening the matching link. ipAddress is used only on the Ethernet path.
        /// </summary>
        public static void InitHWCommunication(ControllerCommSelect commType, string ipAddress)
        {
            try
            {
                PD_Controller.ControllerComm = commType;
                // The hardware selection is always set to C2, whatever commType is.
                PD_Controller.HWVer = HardwareSelect.C2;
                if (PD_Controller.ControllerComm == ControllerCommSelect.Ethernet)
                {
                    // The controller configuration is updated with the host's controller index and
                    // the new IP before the port is rebuilt, so the port opens against that
                    // address.
                    PD_Controller.UpdateBRIVATRAControllerConfig(FWAppObj.FWHost.Controller_Index, ipAddress);
                    // The existing Ethernet connection is disposed before InitilizePort is called
                    // on the same object, so any previous connection is closed first.
                    PD_Controller.EthernetCommunication.Dispose();

                    PD_Controller.EthernetCommunication.InitilizePort();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Initiaiized Tester Ethernet port.");
                }
                else//for USB
                {
                    // The USB event setup runs before the link is initialized. The log line below
                    // is written only when InitilizeLink returns false.
                    BrivatraUsbLink_C2.InitUSBevent();
                    if (!BrivatraUsbLink_C2.InitilizeLink())
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Initiaiized Tester USB port.");
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : ModuleHelper : InitHWCommunication() ", ex);
            }
        }

        /// <summary>
        /// Appends a separator row followed by one row per non-BIST packet to the "PacketList"
        /// results table. If that table does not exist, nothing is written.
        /// </summary>
        public static void AddPktListIntoTable_Msg(string strTestname, List<PDMessage> msgList, string strTestID = "")
        {
            try
            {
                IResultsTable oPacketListTable = FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList");

                if (oPacketListTable != null)
                {
                    // The separator row fills the first three columns with "---" and puts the test
                    // ID and test name in the next two.
                    oPacketListTable.AddRowData(new ArrayList() { "---", "---", "---", strTestID, strTestname });

                    // Holds the stop time of the previous listed packet, which is used to compute
                    // each row's gap column.
                    double patternStartTime = 0;
                    for (int i = 0; i < msgList.Count; i++)
                    {

                        ArrayList data = new ArrayList();
                        PDMessage pkt = msgList[i];

                        // This debug logging runs before the BIST check, so BIST packets are
                        // logged even though they get no row.
                        if (IsAssertionsAdd)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, pkt.GetPakcetDescription() + " : " + pkt.dStartTime.ToString());
                        }
                        // BIST packets are skipped before any column is built. They also do not
                        // update patternStartTime, so the next gap spans over them.
                        if (msgList[i].m_MsgCategory == MsgCatagory.BIST)
                            continue;

                        // The columns are added in a fixed order. AddPktsintoFile builds the same
                        // order.
                        data.Add(pkt.sopType.DeclaredName());
                        string strheaderDetails = ModuleHelper.GetHeaderDetails(pkt);
                        data.Add(pkt.msgDataRole.DeclaredName() + "/" + pkt.msgPwrRole.DeclaredName() + strheaderDetails);
                        data.Add(pkt.msgID.ToString());
                        data.Add(pkt.msgType.DeclaredName());
                        // Programmable messages take their description from GetPakcetDescription.
                        // All others use MsgDesc.
                        if (pkt.msgType == MsgType.ProgrammableMessage)//PPS Timeout
                            data.Add(pkt.GetPakcetDescription());
                        else
                            data.Add(pkt.MsgDesc);

                        string start_Time = ModuleHelper.FormatTime(pkt.dStartTime, Units.Miliseconds);
                        data.Add(start_Time);
                        string stop_Time = ModuleHelper.FormatTime(pkt.dStopTime, Units.Miliseconds);
                        data.Add(stop_Time);
                        string msgDirection = string.Empty;
                        // Direction is derived from who sent the packet. SOP' or SOP'' packets
                        // with power role SourceorDFP get the "C" forms. Everything else gets the
                        // "D" or "T" forms.
                        if (!pkt.IsTesterMsg)
                        {
                            if ((pkt.sopType == SOP_TYPE.SOPP || pkt.sopType == SOP_TYPE.SOPPP) &&
                                pkt.msgPwrRole == Port_Power_Role.SourceorDFP)
                            {
                                msgDirection = "<-C";
                            }
                            else
                            {
                                msgDirection = "    <-D";
                            }
                            
                        }
                        else
                        {
                            if ((pkt.sopType == SOP_TYPE.SOPP || pkt.sopType == SOP_TYPE.SOPPP) &&
                                pkt.msgPwrRole == Port_Power_Role.SourceorDFP)
                            {
                                msgDirection = "C->";
                            }
                            else
                            {
                                msgDirection = "T->";
                            }
                        }

                        //------- If its SPT message keep it as Tester
                        if (pkt.msgType == MsgType.SKEDB ||
                            pkt.msgType == MsgType.LTE_Coex_PDS_Req ||
                            pkt.msgType == MsgType.SPT_PDS_CAP_REQ ||
                            pkt.msgTypeSec == MsgTypeSec.QC3_AutoEntry_Failed)
                            msgDirection = "T->";
                        // The message-type override above is applied only to this table. The file
                        // writer does not apply it.
                        data.Add(msgDirection);
                        data.Add(((int)pkt.msgType).ToString());
                        // The header is rendered as four uppercase hex digits. For example, a
                        // header of 0x1A1 becomes "0x01A1".
                        data.Add("0x" + pkt.Header.ToString("X").PadLeft(4, '0'));
                        string strAllData = "0x";
                        for (int j = 0; j < pkt.PdoByteList.Count; j++)
                        {
                            // Each payload byte becomes two hex digits followed by a dash. For
                            // example, bytes 0x01 and 0xAB give "0x01-AB-", with a trailing dash,
                            // and an empty payload gives "0x".
                            strAllData = strAllData + pkt.PdoByteList[j].ToString("X").PadLeft(2, '0') + "-";
                        }
                        data.Add(strAllData);
                        data.Add(pkt.StartTickIndex);
                        data.Add(pkt.StopTickIndex);
                        string strErrors = "";
                        foreach (PDMessageErrorDetails val in pkt.msgErrorLst)
                        {
                            strErrors = strErrors + " " + val.PDErrType.DeclaredName();
                        }
                        // The first packet's gap is 0. After that, each gap is this packet's start
                        // minus the previous listed packet's stop.
                        if (i == 0)
                        {
                            patternStartTime = pkt.dStopTime;
                            data.Add(0);
                        }
                        else
                        {
                            double diffTime = pkt.dStartTime - patternStartTime;
                            data.Add(ModuleHelper.FormatTime(diffTime, Units.Miliseconds));
                            patternStartTime = pkt.dStopTime;
                        }
                        // The error list is built before the gap but added after it, so the gap
                        // column comes before the errors column.
                        data.Add(strErrors);
                        // The raw header, extended header, byte list and numeric SOP type follow
                        // the formatted columns, so the row holds both display and raw values.
                        data.Add(pkt.Header);
                        data.Add(pkt.ExtHeader);
                        data.Add(pkt.PdoByteList);
                        data.Add((int)pkt.sopType);
                        data.Add(pkt.CurrentRp.DeclaredName());
                        data.Add(pkt.FPGAStopRp.DeclaredName());
                        oPacketListTable.AddRowData(data);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD: ModuleHelper : AddPktListIntoTable_Msg", ex);
            }
        }

        /// <summary>
        /// Writes the packet list to a text file as one comma-separated line per packet. It uses
        /// the same columns as the results table but does not skip BIST packets and does not apply
        /// the tester-direction override.
        /// </summary>
        public static bool AddPktsintoFile(string Fileloc, List<PDMessage> msglist ,string desc = "")
        {
            bool isadded = false;
            try
            {
                bool Isotdpacket = false;
                // A description containing "Port-2" opens the file in append mode. Any other
                // description overwrites the file.
                if (desc.Contains("Port-2"))
                    Isotdpacket = true;
                // The second StreamWriter argument is the append flag, so a write without "Port-2"
                // replaces any earlier contents.
                using (StreamWriter file = new StreamWriter(Fileloc, Isotdpacket))
                {

                    // Two blank lines and then the description are written before the packet
                    // lines, separating each written block.
                    file.WriteLine("");
                    file.WriteLine("");
                    file.WriteLine(desc);
                    double patternStartTime = 0;
                    for (int i = 0; i < msglist.Count; i++)
                    {

                        ArrayList data = new ArrayList();
                        PDMessage pkt = msglist[i];
                        data.Add(pkt.sopType.DeclaredName());
                        string strheaderDetails = ModuleHelper.GetHeaderDetails(pkt);
                        data.Add(pkt.msgDataRole.DeclaredName() + "/" + pkt.msgPwrRole.DeclaredName() + strheaderDetails);
                        data.Add(pkt.msgID.ToString());
                        data.Add(pkt.msgType.DeclaredName());
                        if (pkt.msgType == MsgType.ProgrammableMessage)//PPS Timeout
                            data.Add(pkt.GetPakcetDescription());
                        else
                            data.Add(pkt.MsgDesc);

                        string start_Time = ModuleHelper.FormatTime(pkt.dStartTime, Units.Miliseconds);
                        data.Add(start_Time);
                        string stop_Time = ModuleHelper.FormatTime(pkt.dStopTime, Units.Miliseconds);
                        data.Add(stop_Time);
                        string msgDirection = string.Empty;
                        if (!pkt.IsTesterMsg)
                        {
                            if ((pkt.sopType == SOP_TYPE.SOPP || pkt.sopType == SOP_TYPE.SOPPP) &&
                                pkt.msgPwrRole == Port_Power_Role.SourceorDFP)
                            {
                                // The received-from-cable direction here is padded with leading
                                // spaces, unlike the "<-C" used in the table.
                                msgDirection = "    <-C";
                            }
                            else
                            {
                                msgDirection = "    <-D";
                            }

                        }
                        else
                        {
                            if ((pkt.sopType == SOP_TYPE.SOPP || pkt.sopType == SOP_TYPE.SOPPP) &&
                                pkt.msgPwrRole == Port_Power_Role.SourceorDFP)
                            {
                                msgDirection = "C->";
                            }
                            else
                            {
                                msgDirection = "T->";
                            }
                        }
                        data.Add(msgDirection);
                        data.Add(((int)pkt.msgType).ToString());
                        data.Add("0x" + pkt.Header.ToString("X").PadLeft(4, '0'));
                        string strAllData = "0x";
                        for (int j = 0; j < pkt.PdoByteList.Count; j++)
                        {
                            strAllData = strAllData + pkt.PdoByteList[j].ToString("X").PadLeft(2, '0') + "-";
                        }
                        data.Add(strAllData);
                        data.Add(pkt.StartTickIndex);
                        data.Add(pkt.StopTickIndex);
                        string strErrors = "";
                        foreach (PDMessageErrorDetails val in pkt.msgErrorLst)
                        {
                            strErrors = strErrors + " " + val.PDErrType.DeclaredName();
                        }
                        if (i == 0)
                        {
                            patternStartTime = pkt.dStopTime;
                            data.Add(0);
                        }
                        else
                        {
                            double diffTime = pkt.dStartTime - patternStartTime;
                            data.Add(ModuleHelper.FormatTime(diffTime, Units.Miliseconds));
                            patternStartTime = pkt.dStopTime;
                        }
                        data.Add(strErrors);
                        data.Add(pkt.Header);
                        data.Add(pkt.ExtHeader);
                        data.Add(pkt.PdoByteList);
                        data.Add((int)pkt.sopType);
                        data.Add(pkt.CurrentRp.DeclaredName());
                        data.Add(pkt.FPGAStopRp.DeclaredName());
                        string message = "";
                        // Each field is converted with ToString and followed by a comma, so every
                        // line ends with a trailing comma.
                        for (int fieldInd = 0; fieldInd < data.Count; fieldInd++)
                        {
                            message += data[fieldInd].ToString() + ",";
                        }
                        file.WriteLine(message);
                    }
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD: ModuleHelper : AddPktListIntoTable_Msg", ex);
            }
            // isadded is never changed after it is initialized to false.
            return isadded;
        }

        /// <summary>
        /// This returns "/" plus a revision tag (R1, R2, R3, or R- for other values) taken from the
        /// header's spec revision field. Vendor Defined messages also get a VDM version tag. On an
        /// exception it returns "/" alone.
        /// </summary>
        public static string GetHeaderDetails(PDMessage pkt)
        {
            string strHeaderDetails = "/";
            try
            {
                // These message types return "/-" without decoding the header.
                if (pkt.msgType == MsgType.SPT_PDS_CAP_REQ || pkt.msgType == MsgType.GoodCRC ||
                    pkt.msgType == MsgType.ProgrammableMessage)//No Header details
                    return "/-";

                // Decodes the raw header using the SOP type and message type into a PDOData from
                // which fields can be read.
                PDOData DStructHeader = UsbPDHelper.GetHeaderDetails(pkt.Header,
                    pkt.sopType, pkt.msgType);
                PDOElement PowerRole = DStructHeader.GetPDOElement(PDOEnum.SpecRevision, "");
                PDOElement revtype = DStructHeader.GetPDOElement(PDOEnum.SpecRevision, "");
                // When the packet has PDOs, revtype is taken from the first PDO's SpecRevision
                // field instead of from the header. Only the VDM tag uses it.
                if (pkt.PdoList.Count > 0)
                {
                    revtype = pkt.PdoList[0].GetPDOElement(PDOEnum.SpecRevision, "");
                }

                string strDummy = "";
                // For example, a Vendor Defined message with header revision 2 and first-PDO value
                // 1 yields "/R3/VdmR2/".
                if (pkt.msgType == MsgType.VendorDefined)
                {
                    strDummy = "/";
                    if (revtype.ParamValue == 0)
                        strDummy += "VdmR1/";
                    else if (revtype.ParamValue == 1)
                        strDummy += "VdmR2/";
                    else
                        strDummy += "VdmErr/";
                }

                // The header revision value maps 0→R1, 1→R2, 2→R3. A non-VDM header value of 1
                // gives "/R2".
                if (PowerRole.DecValue == 2)
                {
                    strHeaderDetails = strHeaderDetails + "R3" + strDummy;
                }
                else if (PowerRole.DecValue == 1)
                    strHeaderDetails = strHeaderDetails + "R2" + strDummy;
                else if (PowerRole.DecValue == 0)
                    strHeaderDetails = strHeaderDetails + "R1" + strDummy;
                else
                    strHeaderDetails = strHeaderDetails + "R-" + strDummy;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD: ModuleHelper : GetHeaderDetails", ex);
            }
            return strHeaderDetails;
        }

        /// <summary>
        /// Logs one "LegParams:" line per packet describing its QC fields and start time. It has no
        /// try/catch, so an exception from any packet propagates to the caller.
        /// </summary>
        public static void UpdateQClogsintoDebuglog(List<PDMessage> msglist)
        {
            for (int i = 0; i < msglist.Count; i++)
            {
                PDMessage pkt = msglist[i];
                String teststring = "Param_";
                // The data-line code adds "P_" for D+ and "N_" for D−. Any other value adds
                // nothing.
                if (pkt.QCField.D_plusor_minus == Datachannelmsg.Dp)
                    teststring += "P_";
                else if (pkt.QCField.D_plusor_minus == Datachannelmsg.Dn)
                    teststring += "N_";

                // Each channel-operation value appends its own short code. A value not listed here
                // appends nothing.
                if (pkt.QCField.Channel_oper == ChanelOpermsg.FourChannel)
                    teststring += "F_";
                else if (pkt.QCField.Channel_oper == ChanelOpermsg.ThrityTwochannel)
                    teststring += "PS_";
                else if (pkt.QCField.Channel_oper == ChanelOpermsg.PowerShutter)
                    teststring += "PStp_";
                else if (pkt.QCField.Channel_oper == ChanelOpermsg.Shuttercontrol)
                    teststring += "Sh_";
                else if (pkt.QCField.Channel_oper == ChanelOpermsg.Mode6State)
                    teststring += "06_";
                else if (pkt.QCField.Channel_oper == ChanelOpermsg.Mode33State)
                    teststring += "33_";

                // The extra "_" doubles the separator after a code. For example, D+, FourChannel
                // and start 0.0123 give "Param_P_F__0.0123". The format prints up to eleven
                // decimals without trailing zeros.
                teststring = teststring + "_" + pkt.dStartTime.ToString("#0.###########");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "LegParams: " + teststring);//starttime..
            }
        }
    }

}
