/*
 * Gathers the formatting and small utility routines of the static partial ModuleHelper class, used
 * by the rest of the USB PD module for reports, logs and measurements. FormatNumber is the core of
 * the text output: it turns a value into engineering notation with a K, M, G, m, µ, n, p or f
 * prefix, and FormatVolt, FormatTime and LogProtocolData build on it. CalculateVHighVLow reads a
 * span of samples from an ISignal into a voltage histogram and picks the low and high logic levels
 * from its peaks. Other routines register or fill results tables through the shared m_Host
 * ResultsKeeper, append to text log files, map enums to names and colours, derive tolerance limits
 * and pick augmented entries from a PDO list. Many of them catch their own exceptions, log or
 * ignore them, and return a default rather than throwing.
 */
#region NameSpaces
using SelvaDex;
using AppFrameWork;
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NorveVo;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using TestCaseHelper;

#endregion
namespace USB_PDModule
{
    /// <summary>
    /// Class for Calculating Limits , Creating metadata for report etc.
    /// </summary>
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Converts string to SelectStatus enum value.
        /// </summary>
        /// <param name="str">String containing the SelectStatus based on toupper comparison.</param>
        /// <returns>SelectStatus value.</returns>
        public static SelectStatus GetSelStatus(string str)
        {
            // The NONE test runs first, so a string containing both words, such as "NONE/YES",
            // gives dontcare. Both checks upper-case the input first, so "Yes" and "yes" both map
            // to yes. Any other text, including an empty string, gives no. A null string throws,
            // because nothing here catches it.
            SelectStatus enReturn = SelectStatus.dontcare;

            if (str.ToUpper().Contains("NONE"))
                enReturn = SelectStatus.dontcare;
            else if (str.ToUpper().Contains("YES")) enReturn = SelectStatus.yes;
            else enReturn = SelectStatus.no;
            return enReturn;
        }

        /// <summary>
        /// Handle Memory Leak once ws Set size exceeds 700Mb.
        /// </summary>
        public static void HandleMemoryLeak()
        {
            // Every failure is swallowed by the empty catch, so this call never passes an
            // exception back to its caller.
            try
            {
                // The unqualified GetCurrentProcess call supplies the handle that is passed on
                // below. The size check itself uses Process.GetCurrentProcess on the next line.
                var pHandle = GetCurrentProcess();
                // WorkingSet64 is in bytes, and the two integer divisions give whole mebibytes.
                // For example, 734,003,200 bytes becomes exactly 700, which does not pass the
                // strict greater-than test below.
                var value = Process.GetCurrentProcess().WorkingSet64 / 1024 / 1024;
                if (value > 700)
                {
                    // The handle is passed with -1 for both size arguments. The three-second sleep
                    // that follows blocks the calling thread only when this branch runs.
                    SetProcessWorkingSetSize(pHandle, -1, -1);
                    Thread.Sleep(3000);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registers five columns for the PacketDetails results table, keyed "1", "2", "3", "Errors
        /// " (with its trailing space) and "0" in that order. The "Errors " column is a cell-result
        /// field; the others are strings of width 30. The flash panel for the table is loaded only
        /// after all five registrations. A failure at any step is logged, and the remaining columns
        /// and the panel load are skipped.
        /// </summary>
        public static void CreatePacketDetailTable()
        {
            try
            {
                m_Host.ResultsKeeper.AddTableColumnMetaData("PacketDetails",
                     new ResultsColumnMetaData("1", "Selected Packet Details", true,
                     false, ResultsTableField.STRING, 30));
                m_Host.ResultsKeeper.AddTableColumnMetaData("PacketDetails",
                              new ResultsColumnMetaData("2", "", true,
                              false, ResultsTableField.STRING, 30));
                m_Host.ResultsKeeper.AddTableColumnMetaData("PacketDetails",
                             new ResultsColumnMetaData("3", "", true,
                              false, ResultsTableField.STRING, 30));
                m_Host.ResultsKeeper.AddTableColumnMetaData("PacketDetails",
                                            new ResultsColumnMetaData("Errors ", "Errors", false,
                                            false, ResultsTableField.CELLRESULT));
                m_Host.ResultsKeeper.AddTableColumnMetaData("PacketDetails",
                                           new ResultsColumnMetaData("0", "", false,
        false, ResultsTableField.STRING, 30));

                m_Host.ResultsKeeper.LoadFlashPanel("PacketDetails");
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "Error Creating Randomized table - ", ex);
            }
        }

        /// <summary>
        /// The integer is cast straight to TestName, which cannot fail in C#. An index outside the
        /// enum's defined values therefore lands in the default branch and yields "Unknown", the
        /// same text as TestName.UNKNOWN.
        /// </summary>
        public static string GetTestNameFromIndex(int iIndex)
        {
            string func = "Unknown";
            switch (((TestName)iIndex))
            {
                case TestName.BMC_ONE_MASK_TEST:
                    func = "Eye Diagram One Mask Test";
                    break;
                case TestName.BMC_ZERO_MASK_TEST:
                    func = "Eye Diagram Zero Mask Test";
                    break;
                case TestName.BMC_HALF_UI_MASK_TEST:
                    func = "BMC HALF-UI MASK Test";
                    break;
                case TestName.CRC_CHECK:
                    func = "CRC Test";
                    break;
                case TestName.POWER_SUPPLY:
                    func = "Power Supply Test";
                    break;
                case TestName.RISE_TIME:
                    func = "Rise Time Test";
                    break;
                case TestName.FALL_TIME:
                    func = "Fall Time Test";
                    break;
                case TestName.SYMBOL_ENCODING_TEST:
                    func = "Symbol Encoding Test";
                    break;
                case TestName.PACKET_FORMAT_TEST:
                    func = "Packet Format Test";
                    break;
                case TestName.BIT_RATE_TEST:
                    func = "Bit Rate Test";
                    break;
                case TestName.INTERFRAME_GAP_TEST:
                    func = "Inter-Frame Gap Test";
                    break;
                case TestName.T_START_DRIVE_TEST:
                    func = "Start Drive Timing Test";
                    break;
                case TestName.T_HOLD_LOW_BMC_TEST:
                    func = "Hold Low BMC Timing Test";
                    break;
                case TestName.T_UNIT_INTERVAL:
                    func = "Unit Interval Test";
                    break;
                case TestName.V_SWING_TEST:
                    func = "Voltage Swing Test";
                    break;
                case TestName.F_BITRATE_TEST:
                    func = "fBitRate Test";
                    break;
                case TestName.P_BITRATE_TEST:
                    func = "pBitRate Test";
                    break;
                case TestName.UNKNOWN:
                    func = "Unknown";
                    break;
                default:
                    func = "Unknown";
                    break;
            }
            return func;
        }

        /// <summary>
        /// Gives the display colour for a packet segment type. A subtype not listed in the switch
        /// keeps the Gray start value. Several subtypes share a colour: Preample, Gap, Sync3 and
        /// EOP all give LightPink, and DataObject and two of the extra hard-reset repeats give
        /// White. The colour alone therefore does not identify the segment.
        /// </summary>
        public static Color GetColor(CommandSubType elementType)
        {
            Color fun = Color.Gray;

            try
            {
                switch (elementType)
                {
                    case CommandSubType.EDhead:
                        fun = Color.Coral;
                        break;

                    case CommandSubType.SOP:
                        fun = Color.Yellow;
                        break;

                    case CommandSubType.Preample:
                        fun = Color.LightPink;
                        break;

                    case CommandSubType.Gap:
                        fun = Color.LightPink;
                        break;

                    case CommandSubType.Sync3:
                        fun = Color.LightPink;
                        break;

                    case CommandSubType.Header:
                        fun = Color.LightGreen;
                        break;

                    case CommandSubType.DataObject:
                        fun = Color.White;
                        break;

                    case CommandSubType.CRC:
                        fun = Color.LightSteelBlue;
                        break;

                    case CommandSubType.EOP:
                        fun = Color.LightPink;
                        break;

                    case CommandSubType.Hardreset:
                        fun = Color.Salmon;
                        break;

                    case CommandSubType.Hardreset_Repeat1_extra:
                        fun = Color.PaleVioletRed;
                        break;
                    case CommandSubType.Hardreset_Repeat2_extra:
                        fun = Color.PaleVioletRed;
                        break;

                    case CommandSubType.CableReset:
                        fun = Color.MediumPurple;
                        break;

                    case CommandSubType.Hardreset_Repeat3_extra:
                        fun = Color.PaleVioletRed;
                        break;
                    case CommandSubType.Hardreset_Repeat4_extra:
                        fun = Color.MediumSpringGreen;
                        break;
                    case CommandSubType.Hardreset_Repeat5_extra:
                        fun = Color.MediumSpringGreen;
                        break;
                    case CommandSubType.Hardreset_Repeat6_extra:
                        fun = Color.White;
                        break;
                    case CommandSubType.Hardreset_Repeat7_extra:
                        fun = Color.White;
                        break;
                    case CommandSubType.VCONN_Swap_extra1:
                        fun = Color.MediumSeaGreen;
                        break;
                    case CommandSubType.VCONN_Swap_extra2:
                        fun = Color.MediumSeaGreen;
                        break;
                    case CommandSubType.VCONN_Swap_extra3:
                        fun = Color.MediumSeaGreen;
                        break;
                    case CommandSubType.BistCarrier:
                        fun = Color.Gray;
                        break;
                    case CommandSubType.VDOReq:
                        fun = Color.Orange;
                        break;
                    case CommandSubType.VDOReqRsp:
                        fun = Color.Pink;
                        break;
                }
            }
            catch (Exception)
            {
            }
            return fun;
        }

        /// <summary>
        /// Scales a value given in a prefixed unit to the base unit by a power of ten. For example,
        /// 2.5 with Units.MICRO gives 2.5e-6, and 3 with Units.KILO gives 3000. Any unit not in the
        /// switch, such as Units.VOLT, is returned unchanged through the default branch.
        /// </summary>
        public static double ConvertToBaseUnits(double value, Units inUnits)
        {
            double retVal = 0.0;
            switch (inUnits)
            {
                case Units.GIGA:
                    retVal = value * Math.Pow(10, 9);
                    break;

                case Units.MEGA:
                    retVal = value * Math.Pow(10, 6);
                    break;

                case Units.KILO:
                    retVal = value * Math.Pow(10, 3);
                    break;

                case Units.NONE:
                    retVal = value * Math.Pow(10, 0);
                    break;

                case Units.MILI:
                    retVal = value * Math.Pow(10, -3);
                    break;

                case Units.MICRO:
                    retVal = value * Math.Pow(10, -6);
                    break;

                case Units.NANO:
                    retVal = value * Math.Pow(10, -9);
                    break;

                case Units.PICO:
                    retVal = value * Math.Pow(10, -12);
                    break;

                case Units.FEMTO:
                    retVal = value * Math.Pow(10, -15);
                    break;

                default:
                    retVal = value;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// The sign is stripped before formatting because FormatNumber reads fixed character
        /// positions, and a leading minus would shift them. These include the decimal point at
        /// index 1 and the exponent sign near the end. The sign is added back afterwards. Tracing
        /// FormatNumber with NO_DECIMAL_DIGITS taken as 3, -0.0123 becomes "-12.30 mV". If
        /// FormatNumber returns an empty string, the result is just "V" or "-V".
        /// </summary>
        public static string FormatVolt(double value, Units inUnits = Units.NONE)
        {
            bool bIsNegative = false;
            if (value < 0)
            {
                bIsNegative = true;
                value *= -1;
            }

            string strVal = FormatNumber(value, inUnits);
            if (bIsNegative)
            {
                strVal = "-" + strVal + "V";
            }
            else
            {
                strVal = strVal + "V";
            }
            return strVal;
        }

        /// <summary>
        /// Works like FormatVolt but appends an "S" suffix. With NO_DECIMAL_DIGITS taken as 3,
        /// 0.0000025 becomes "2.500E-6" inside FormatNumber and comes back as "2.500 µS".
        /// </summary>
        public static string FormatTime(double value, Units inUnits = Units.NONE)
        {
            bool bIsNegative = false;
            if (value < 0)
            {
                bIsNegative = true;
                value *= -1;
            }

            string strVal = FormatNumber(value, inUnits);
            if (bIsNegative)
            {
                strVal = "-" + strVal + "S";
            }
            else
            {
                strVal = strVal + "S";
            }
            return strVal;
        }

        /// <summary>
        /// Builds engineering notation from a .NET custom scientific format. The value is first
        /// scaled to base units, unless the unit is NONE or VOLT. The exponent is then folded into
        /// a prefix letter, and the decimal point is moved so that one, two or three digits stand
        /// before it. Exponent 0 gives no prefix. Exponents outside +11 to -15 match no case, so
        /// the raw scientific string is returned. Any exception is logged, and returnValue is
        /// returned as it stood when the exception was raised.
        /// </summary>
        public static string FormatNumber(double value, Units inUnits)
        {
            string returnValue = "";
            try
            {
                double dNewValue = value;

                if (inUnits != Units.NONE && inUnits != Units.VOLT)
                {
                    dNewValue = ConvertToBaseUnits(value, inUnits);
                }

                // With NO_DECIMAL_DIGITS taken as 3, the pattern is "#.000E+0", so 12340 renders
                // as "1.234E+4" and 0.0123 as "1.230E-2". The "+" in the pattern makes the
                // exponent sign appear for positive and negative exponents alike, and the index
                // checks below rely on that.
                var strFmt = "";
                strFmt = strFmt.PadRight(NO_DECIMAL_DIGITS, '0');
                returnValue = dNewValue.ToString("#." + strFmt + "E+0");

                // NO_DECIMAL_DIGITS + 5 is the length of the shortest expected result: the leading
                // digit, the point, the decimals, 'E', the sign and one exponent digit. Index
                // iResultSize - 3 is therefore the 'E' and iResultSize - 2 is the sign, and the
                // exponent digits start at iResultSize - 1.
                int iResultSize = NO_DECIMAL_DIGITS + 5;

                // A shorter string does not have the expected layout. The value is logged and an
                // empty string is returned instead of cutting at wrong positions.
                if (returnValue.Length < iResultSize)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.Info, "Invalid value passed : " + value.ToString() + ", Modified : " + returnValue);
                    return "";
                }
                int iLastChar = 0;
                // The exponent is read as everything from its first digit to the end, so a
                // two-digit exponent such as "E+10" gives 10.
                if (!int.TryParse(returnValue.Substring(iResultSize - 1), out iLastChar))
                {
                    m_Host.WriteToDebugLogger(DebugModeType.Info, "Invalid exponential power : " + returnValue);
                    return "";
                }

                // Every branch edits this copy but takes its lengths from returnValue. This works
                // because removing the old point and inserting a new one leaves the length
                // unchanged. So returnValue.Length - (iResultSize - 3) is still exactly the count
                // of characters from 'E' to the end.
                StringBuilder strbldr = new StringBuilder(returnValue);

                if (returnValue[iResultSize - 2] == '+')
                {
                    // For positive exponents, 0, 3, 6 and 9 keep the mantissa and cut the E part.
                    // Exponents 1, 4, 7 and 10 remove the point at index 1 and reinsert it after
                    // two digits; 2, 5, 8 and 11 reinsert it after three. With three decimals,
                    // "1.234E+4" becomes "1234E+4", then "12.34E+4", then "12.34" plus " K".
                    // Exponents 1 and 2 get no prefix letter, so 123.4 stays "123.4".
                    switch (iLastChar)
                    {
                        case 0:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            returnValue = strbldr.ToString();
                            break;

                        case 1:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            returnValue = strbldr.ToString();
                            break;

                        case 2:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            returnValue = strbldr.ToString();
                            break;

                        case 3:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" K");
                            returnValue = strbldr.ToString();
                            break;

                        case 4:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" K");
                            returnValue = strbldr.ToString();
                            break;

                        case 5:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" K");
                            returnValue = strbldr.ToString();
                            break;

                        case 6:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" M");
                            returnValue = strbldr.ToString();
                            break;

                        case 7:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" M");
                            returnValue = strbldr.ToString();
                            break;

                        case 8:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" M");
                            returnValue = strbldr.ToString();
                            break;

                        case 9:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" G");
                            returnValue = strbldr.ToString();
                            break;

                        case 10:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" G");
                            returnValue = strbldr.ToString();
                            break;

                        case 11:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" G");
                            returnValue = strbldr.ToString();
                            break;
                    }
                }
                else
                {
                    // Negative exponents run the other way round. Exponents 1, 4, 7, 10 and 13
                    // need three integer digits, 2, 5, 8, 11 and 14 need two, and 3, 6, 9, 12 and
                    // 15 keep one. With three decimals, 0.5 is "5.000E-1", which becomes
                    // "500.0E-1" and then "500.0" plus " m". Likewise, 0.0123 goes from "1.230E-2"
                    // to "12.30" plus " m".
                    switch (iLastChar)
                    {
                        case 0:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            returnValue = strbldr.ToString();
                            break;

                        case 1:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" m");
                            returnValue = strbldr.ToString();
                            break;

                        case 2:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" m");
                            returnValue = strbldr.ToString();
                            break;

                        case 3:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" m");
                            returnValue = strbldr.ToString();
                            break;

                        case 4:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" µ");
                            returnValue = strbldr.ToString();
                            break;

                        case 5:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" µ");
                            returnValue = strbldr.ToString();
                            break;

                        case 6:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" µ");
                            returnValue = strbldr.ToString();
                            break;

                        case 7:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" n");
                            returnValue = strbldr.ToString();
                            break;

                        case 8:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" n");
                            returnValue = strbldr.ToString();
                            break;

                        case 9:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" n");
                            returnValue = strbldr.ToString();
                            break;

                        case 10:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" p");
                            returnValue = strbldr.ToString();
                            break;

                        case 11:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" p");
                            returnValue = strbldr.ToString();
                            break;

                        case 12:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" p");
                            returnValue = strbldr.ToString();
                            break;

                        case 13:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(3, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" f");
                            returnValue = strbldr.ToString();
                            break;

                        case 14:
                            strbldr.Remove(1, 1);
                            strbldr.Insert(2, '.');
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" f");
                            returnValue = strbldr.ToString();
                            break;

                        case 15:
                            strbldr.Remove(iResultSize - 3, returnValue.Length - (iResultSize - 3));
                            strbldr.Append(" f");
                            returnValue = strbldr.ToString();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at Info level. returnValue may still be empty or may hold the unedited
                // scientific string, depending on where the exception was raised.
                m_Host.WriteToDebugLogger(DebugModeType.Info, "ModuleHelper : FormatNumber() : ", ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns its argument unchanged; no limit is applied here.
        /// </summary>
        public static double ValidateMinVoltage_BasedOnFRAM(double minVoltage)
        {
            return minVoltage;
        }

        /// <summary>
        /// Get integer value from passed hex string. Eg. "0X2F" will return 47.
        /// </summary>
        /// <param name="str">Hex string.</param>
        /// <returns>Integer calculated. 0 incase of exception.</returns>
        public static int GetValueFromHex(string str)
        {
            // Text containing "0X" in any case is treated as hex: every "0X" occurrence is removed
            // and the rest is parsed with invariant culture, so " 0x2F " gives 47. Without the
            // prefix, the text is parsed as a decimal number, so "2F" fails and gives 0. TryParse
            // leaves 0 on failure, so a bad string and a real zero look the same to the caller. A
            // null string throws inside the try, is logged and also yields 0.
            uint iValue = 0;
            try
            {
                const string strToRemove = "0X";
                if (str.Trim().ToUpper().Contains(strToRemove))
                {
                    str = str.ToUpper().Replace(strToRemove, "");
                    str = str.Trim();
                    if (UInt32.TryParse(str, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out iValue))
                    {
                    }
                }
                else
                {
                    if (UInt32.TryParse(str, out iValue))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetValueFromHex() -> ", ex);
            }
            // The unsigned result is cast to int. In the default unchecked context, values above
            // int.MaxValue wrap, so "0xFFFFFFFF" returns -1.
            return (int)iValue;
        }

        /// <summary>
        /// Builds a band of actualVal times the fractional tolerance on each side, so 3.0 with 0.1
        /// gives 2.7 to 3.3. When the host runs as an Automation application, the passed tolerance
        /// is replaced by a fixed 0.2, giving 2.4 to 3.6 for the same input. A negative actualVal
        /// produces a minValue above maxValue: -1 with 0.1 gives -0.9 and -1.1.
        /// </summary>
        public static void GetLoadCurrentMinMaxLimit(double actualVal, double ExistingTolerance, out double minValue, out double maxValue)
        {
            // Both out values are set before the try, so they are assigned even when reading
            // ApplicationType throws.
            minValue = actualVal - actualVal * (ExistingTolerance);
            maxValue = actualVal + actualVal * (ExistingTolerance); ;
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.Automation)
                {
                    double tolPercent = 0.2;
                    minValue = actualVal - actualVal * (tolPercent);
                    maxValue = actualVal + actualVal * (tolPercent);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), 0);
            }
        }

        /// <summary>
        /// Add test name in packetlist table
        /// </summary>
        public static void AddTestnameIntoPktListTable(string strTestname)
        {
            // Adds one row to the PacketList table, and does nothing when that table is not found.
            // The row has fourteen cells. The test name sits in the fourth cell, with ">>>>>>>>"
            // markers in the first two cells, "<<<<<<<<<" markers in the eighth and ninth, and the
            // rest left empty. Exceptions are ignored.
            try
            {
                IResultsTable objPacketDetailTable = m_Host.ResultsKeeper.GetTable("PacketList");
                if (objPacketDetailTable != null)
                {
                    ArrayList arrlData = new ArrayList();
                    arrlData.Add(">>>>>>>>");
                    arrlData.Add(">>>>>>>>");
                    arrlData.Add("");
                    arrlData.Add(strTestname);
                    arrlData.Add("");
                    arrlData.Add("");
                    arrlData.Add("");
                    arrlData.Add("<<<<<<<<<");
                    arrlData.Add("<<<<<<<<<");
                    arrlData.Add("");
                    arrlData.Add("");
                    arrlData.Add("");
                    arrlData.Add("");
                    arrlData.Add("");

                    objPacketDetailTable.AddRowData(arrlData);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Estimates the low and high logic levels from the samples from stIndex up to, but not
        /// including, spIndex. The samples are binned into a histogram spanning dMinVolt to
        /// dMaxVolt, and the histogram is smoothed. The tallest smoothed bin becomes one level, and
        /// a second peak is sought on each side beyond the point where the curve drops below a
        /// tenth of that peak. The outputs start as dMinVolt and dMaxVolt, and they keep those
        /// values if an exception stops the work, in which case false is returned.
        /// </summary>
        public static bool CalculateVHighVLow(ISignal m_Signal, long stIndex, long spIndex, double dMinVolt,
                                    double dMaxVolt, out double dLowLevel, out double dHighLevel)
        {
            bool bRetval = true;
            dHighLevel = dMaxVolt;
            dLowLevel = dMinVolt;
            try
            {
                long[] aWaveFormHistogram = new long[NUMBER_OF_HISTOGRAM_BINS];
                long[] aMaxWaveFormHistogram = new long[NUMBER_OF_HISTOGRAM_BINS];

                double minVolt = dMinVolt;
                double maxVolt = dMaxVolt;

                // The bin width splits the voltage range into 256 slices. With dMinVolt 0 and
                // dMaxVolt 5.12, each bin is 0.02 V, so a 2.0 V sample lands in bin 100, and bin
                // 100 converts back to 2.0 V at the end.
                double stWidth = (maxVolt - minVolt) / 256;

                for (long i = stIndex; i < spIndex; i++)
                {
                    // Reading stops at the first sample equal to Double.MinValue instead of
                    // skipping it, so later samples in the span are not counted. Samples whose bin
                    // falls outside the array are ignored.
                    double ReadValue = m_Signal.GetSafeData(i);
                    if (ReadValue != Double.MinValue)
                    {
                        int yBin = (int)((ReadValue - minVolt) / stWidth);
                        if (yBin >= 0 && yBin < NUMBER_OF_HISTOGRAM_BINS)
                        {
                            aWaveFormHistogram[yBin]++;
                            aMaxWaveFormHistogram[yBin] = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // Each smoothed bin is its own count plus the next nine bins, weighted 0.5, 0.45
                // and so on down to 0.1, with the total divided by 2.75. Near the top, the window
                // is clamped to stop before bin 255, so the last bins add fewer neighbours.
                for (int kounter = 0; kounter < NUMBER_OF_HISTOGRAM_BINS; kounter++)
                {
                    int end = kounter + 10;
                    if (!(end < NUMBER_OF_HISTOGRAM_BINS))
                        end = 255;

                    double divider = 0.5;
                    double sum = aWaveFormHistogram[kounter];
                    for (int j = kounter + 1; j < end; j++, divider -= 0.05)
                    {
                        sum += aWaveFormHistogram[j] * divider;
                    }
                    aMaxWaveFormHistogram[kounter] = (long)(sum / 2.75);
                }

                // oMax starts at 0, so for a histogram with no counts maxIndex stays 0. When bins
                // tie, the lowest one is kept because the test is strictly greater-than.
                int oMax = 0, maxIndex = 0;

                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (aMaxWaveFormHistogram[i] > oMax)
                    {
                        oMax = (int)aMaxWaveFormHistogram[i];
                        maxIndex = i;
                    }
                }

                int zeroMaxIndexCross = 0, zeroMinIndexCross = 0;

                // oMax / 10 is integer division, so an oMax of 57 gives a threshold of 5. If no
                // bin above the peak falls under that threshold, zeroMaxIndexCross stays 0, and
                // the upper search below then starts at bin 1.
                for (int i = maxIndex; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (aMaxWaveFormHistogram[i] < (oMax / 10))
                    {
                        zeroMaxIndexCross = i;
                        break;
                    }
                }

                // OneSearch
                double max1 = 0; int max1Index = 0;
                double maxEnd1 = 0; int maxEnd1Index = 0;
                // max1 starts at the integer tenth of the peak, so only a bin strictly above that
                // threshold can become the upper candidate.
                max1 = oMax / 10;

                // max1Index stays 0 when no bin above the crossing qualifies, and that sends the
                // result to the fallback further down.
                for (int i = zeroMaxIndexCross + 1; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (aMaxWaveFormHistogram[i] > max1)
                    {
                        max1 = aMaxWaveFormHistogram[i];
                        max1Index = i;
                    }
                }

                // Mirrors the upward scan: it walks down from the peak to the first bin under the
                // threshold, and leaves zeroMinIndexCross at 0 when none is found.
                for (int i = maxIndex; i >= 0; i--)
                {
                    if (aMaxWaveFormHistogram[i] < (oMax / 10))
                    {
                        zeroMinIndexCross = i;
                        break;
                    }
                }
                //  ZeroSearch
                maxEnd1 = oMax / 10;
                maxEnd1Index = zeroMinIndexCross;
                // maxEnd1Index starts at the crossing itself, so it stays there if no lower bin
                // beats the threshold. A crossing at bin 0 also sends the result to the fallback.
                for (int i = zeroMinIndexCross; i >= 0; i--)
                {
                    if (aMaxWaveFormHistogram[i] > maxEnd1)
                    {
                        maxEnd1 = aMaxWaveFormHistogram[i];
                        maxEnd1Index = i;
                    }
                }
                // This fallback runs when either secondary index is 0. The tallest smoothed bin
                // among bins 0 to 127 becomes the low level, and the tallest from bin 128 upward
                // becomes the high level. Each bin is converted back to volts as bin times stWidth
                // plus minVolt.
                if (maxEnd1Index == 0 || max1Index == 0)
                {
                    int bytMax = int.MinValue;
                    int bytMax1 = int.MinValue;
                    int bytMaxBin = 0;
                    int bytMaxBin1 = 0;
                    for (int i = 0; i < 128; i++)
                    {
                        if (bytMax < aMaxWaveFormHistogram[i])
                        {
                            bytMax = (int)aMaxWaveFormHistogram[i];
                            bytMaxBin = i;
                        }
                    }
                    for (int i = 128; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                    {
                        if (bytMax1 < aMaxWaveFormHistogram[i])
                        {
                            bytMax1 = (int)aMaxWaveFormHistogram[i];
                            bytMaxBin1 = i;
                        }
                    }
                    dLowLevel = bytMaxBin * stWidth + minVolt;
                    dHighLevel = bytMaxBin1 * stWidth + minVolt;
                }
                else
                {
                    // Otherwise, the secondary peak nearer the main one decides the pairing. If
                    // the upper peak is nearer, the main peak is the low level and the upper peak
                    // the high level. If not, ties included, the main peak is the high level and
                    // the lower peak the low level. For example, with maxIndex 40, max1Index 200
                    // and maxEnd1Index 5, 160 is not less than 35, so the levels come from bins 40
                    // and 5.
                    if ((max1Index - maxIndex) < (maxIndex - maxEnd1Index))
                    {
                        dHighLevel = max1Index * stWidth + minVolt;
                        dLowLevel = maxIndex * stWidth + minVolt;
                    }
                    else
                    {
                        dHighLevel = maxIndex * stWidth + minVolt;
                        dLowLevel = maxEnd1Index * stWidth + minVolt;
                    }
                }
            }
            catch (Exception ex)
            {
                bRetval = false;
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USB-PD : ModuleHelper: CalculateVHighVLow() -> ", ex);
            }
            return bRetval;
        }

        /// <summary>
        /// Writes one line to Logger2.log, in the AppData subfolder under the host's AppDataFolder.
        /// The flag goes straight to the StreamWriter append argument, so true adds to the end of
        /// the file and false replaces its contents. Failures are logged to the debug logger.
        /// </summary>
        public static void MemoryUsageInfo(string str, bool overWrite = true)
        {
            try
            {
                string filename = FWAppObj.FWHost.AppDataFolder + "AppData\\Logger2.log";
                StreamWriter stwriter = new StreamWriter(filename, overWrite);
                stwriter.WriteLine(str);
                stwriter.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : LogMemoryUsage() -> ", ex);
            }
        }

        /// <summary>
        /// Writes to ProtLog.log at a fixed path, appending unless append is false. First comes
        /// str, when it is not empty, followed by a separator line. Then each message gets one
        /// comma-separated row with fields padded to fixed widths. The fields are the 1-based
        /// position, SOP type, data and power role, message ID and message type. Next come the data
        /// rate, the start and stop times, the description, the header as hex and the data bytes. A
        /// null list writes only the heading part.
        /// </summary>
        public static void LogProtocolData(string str, List<PDMessage> list, bool append = true)
        {
            try
            {
                // The current date goes to the debug logger at Error level before the file is
                // opened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DateTime.Now.ToShortDateString());
                StreamWriter stwriter = new StreamWriter("C:\\Vendor\\AppData\\ProtLog.log", append);
                if (str != "")
                {
                    stwriter.WriteLine(str);
                    stwriter.WriteLine("#########################################################################################");
                }
                if (list == null)
                {
                    stwriter.Close();
                    return;
                }
                int LEN = 20;
                for (int i = 0; i < list.Count; i++)
                {
                    string strData = "";
                    strData += (i + 1).ToString().PadRight(5) + ",";
                    strData += (list[i].sopType).DeclaredName().PadRight(10) + ",";
                    strData += (list[i].msgDataRole.DeclaredName() + "/" + list[i].msgPwrRole.DeclaredName()).ToString().PadRight(20) + ",";
                    strData += (list[i].msgID).ToString().PadRight(4) + ",";
                    strData += (list[i].msgType).DeclaredName().PadRight(LEN) + ",";
                    // FormatNumber with Units.NONE does no scaling and adds no unit. With three
                    // decimals, a rate of 300000 becomes "3.000E+5" and then "300.0 K".
                    strData += FormatNumber(list[i].dDataRate, Units.NONE).ToString().PadRight(10) + ",";
                    strData += (FormatTime(list[i].dStartTime, Units.NONE)).ToString() + ",";
                    strData += FormatTime(list[i].dStopTime, Units.NONE).ToString() + ",";
                    strData += (list[i].MsgDesc).ToString().PadRight(LEN) + ",";
                    // The header is padded to at least four hex digits, so 0x1A1 is written as
                    // "0x01A1". Wider values are written in full.
                    strData += ("0x" + list[i].Header.ToString("X").PadLeft(4, '0')).ToString().PadRight(10) + ",";
                    string strPDO = "";
                    for (int pdoCntr = 0; pdoCntr < list[i].PdoByteList.Count; pdoCntr++)
                    {
                        // Every data byte is written as two-digit hex followed by a dash, so bytes
                        // 0x0A and 0xFF give "0x0A-0xFF-", trailing dash included.
                        strPDO += "0x" + list[i].PdoByteList[pdoCntr].ToString("X").PadLeft(2, '0') + "-";
                    }
                    strData += (strPDO).PadRight(30) + ",";

                    stwriter.WriteLine(strData);
                }
                stwriter.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : LogMemoryUsage() -> ", ex);
            }
        }

        /// <summary>
        /// Returns the Augmented entry whose zero-based position among the Augmented entries equals
        /// PPS_PdoNo; entries of other supply types are skipped. For a list of Fixed, Augmented,
        /// Fixed, Augmented, a PPS_PdoNo of 1 returns the entry at index 3. Null is returned when
        /// there are too few Augmented entries or the list is null. A negative number matches the
        /// first Augmented entry, because the count test is at-least rather than equal.
        /// </summary>
        public static PsTestSelection GetPPSPDO(List<PsTestSelection> PDOList, int PPS_PdoNo)
        {
            PsTestSelection ObjPsTestSelection = null;
            try
            {
                int APDO_count = 0;
                for (int i = 0; i < PDOList.Count; i++)
                {
                    if (PDOList[i].supplytype == PowerSupplyType.Augmented)
                    {
                        APDO_count += 1;
                        if (APDO_count >= PPS_PdoNo + 1)
                        {
                            ObjPsTestSelection = PDOList[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ObjPsTestSelection;
        }

        /// <summary>
        /// Gets only apdos count from PDOList
        /// </summary>
        /// <param name="PDOList">PDO list</param>
        /// <returns>count of apdos in pdo list</returns>
        public static int GetOnlyAPDOs(List<PsTestSelection> PDOList)
        {
            // Counts the entries whose supplytype is Augmented. GetPPSPDO accepts PPS_PdoNo from 0
            // up to this count minus one. A null list throws inside the try, and the exception is
            // ignored, giving 0.
            int APPDOCount = 0;
            try
            {
                for (int i = 0; i < PDOList.Count; i++)
                {
                    if (PDOList[i].supplytype == PowerSupplyType.Augmented) APPDOCount++;
                }
            }
            catch (Exception)
            {
            }
            return APPDOCount;
        }
    }
}
