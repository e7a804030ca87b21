/*
 * Collects static helpers for a USB-PD test module: reconnecting the Ethernet link to the
 * controller, computing slew rates and VBUS voltage and current extremes from sampled ADC chunks,
 * locating threshold crossings in sample lists, and updating shared flags for licensing and VBUS
 * sensing. Slew-rate requests enter through Get_Avg_SlewRate. In the browser application they are
 * computed here by Calculate_SlewRate_All_Sample, and otherwise they are delegated to the host's
 * RTDataManager. Results are passed back through return values and ref/out arguments, or written
 * to static flags on FWAppObj.FWHost and PD_Controller. Almost every method catches its own
 * exceptions, logs them and returns a default such as 0, false or an unchanged argument, so
 * callers see failure only through those defaults.
 */
#region """ USING DIRECTIVES """
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Documents;
using System.Windows.Forms;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;

#endregion

namespace USB_PDModule
{
    /// <summary>
    /// Represents a static helper class for <see cref="ModuleHelper"/>
    /// </summary>
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Returns true only when the address passes the format check, the ping succeeds and
        /// InitilizePort reports success. A bad address, a failed ping or any exception leaves the
        /// result false.
        /// </summary>
        public static bool Reconnect_Hardware(string ipAddress = "")
        {
            var reconnectStatus = false;
            try
            {
                // Marks the link as failed and closed before the wait. The port is reopened only
                // through InitilizePort below.
                PD_Controller.EthernetCommunication.IsCommErrorOccured = true;
                PD_Controller.EthernetCommunication.IsPortOpen = false;

                WaitFor(6000);
                using (var p = new Ping())
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} - {MethodBase.GetCurrentMethod().Name} : IP Address: {BrivatraEthernetLink_C2.m_ipAddress}");
                    System.Net.IPAddress ipAdd = null;
                    // Requires exactly four dot-separated parts before parsing, so shorthand forms
                    // that IPAddress.TryParse would accept are rejected. A failed TryParse also
                    // leaves ipAdd null, which routes to the invalid-format log.
                    if (BrivatraEthernetLink_C2.m_ipAddress.Split('.').Count() == 4)
                    {
                        System.Net.IPAddress.TryParse(BrivatraEthernetLink_C2.m_ipAddress, out ipAdd);
                    }
                    if (ipAdd != null)
                    {
                        // Ping.Send with a timeout of 1 makes a single probe with a
                        // one-millisecond timeout. Any status other than Success skips port
                        // initialization and leaves the result false.
                        PingReply reply = p.Send(BrivatraEthernetLink_C2.m_ipAddress, 1);
                        if (reply.Status == IPStatus.Success)
                        {
                            reconnectStatus = PD_Controller.EthernetCommunication.InitilizePort();
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} - {MethodBase.GetCurrentMethod().Name} : PING connection is not working. Status {reply?.Status}");
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} - {MethodBase.GetCurrentMethod().Name} : Invalid IP Address format {BrivatraEthernetLink_C2.m_ipAddress}.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the ping or by port initialization end up here and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, MethodBase.GetCurrentMethod().Name, ex);
            }
            return reconnectStatus;
        }

        /// <summary>
        /// Gets the measured value with offset because in some places offsets are not calculated into models
        /// </summary>
        public static double Get_Value_With_Offset(double orgVal, double offset)
        {
            double val = orgVal;
            try
            {
                // Plain addition, for example 5.0 with an offset of 0.25 gives 5.25. A negative
                // offset lowers the value.
                val += offset;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, MethodBase.GetCurrentMethod().Name, ex);
            }
            return val;
        }

        /// <summary>
        /// Gets the active CC-Line value
        /// </summary>
        /// <returns>Returns the active CC-Line value</returns>
        public static int GetActiveCCLine(PD_Controller objPdController)
        {
            int activeCCLine = 0;
            try
            {
                // Only a controller value of 2 selects CCLINE2. Every other value, including 0 and
                // 1, falls back to CCLINE1, and an exception returns 0.
                int channelValue = objPdController.GetCCLineActive();
                LSADC_Channel eCCChannel = LSADC_Channel.CCLINE1;
                if (channelValue == 2)
                    eCCChannel = LSADC_Channel.CCLINE2;


                activeCCLine = (int)eCCChannel;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, MethodBase.GetCurrentMethod().Name, ex);
            }

            return activeCCLine;
        }

        /// <summary>
        /// Gets the avarage Slew rate for the given channel
        /// </summary>
        public static double Get_Avg_SlewRate(LSADC_Channel channel, PDMessage reqPdMsg, PDMessage psrdyPdMsg, double offsetTimerInSec, ref double minSlew, ref double maxSlew)
        {
            double avgSlewRate = 0.0;

            // The window starts at the request message and spans up to the PS_RDY message plus the
            // offset. For example, a request at 1.000 s, PS_RDY at 1.250 s and an offset of 0.010
            // give a 0.260 s window starting at 1.000. minSlew and maxSlew are overwritten through
            // out, so their incoming values are ignored.
            if (FWAppObj.FWHost.ApplicationType == AppType.BrowserApp)
            {
                avgSlewRate = Calculate_SlewRate_All_Sample((int)channel, reqPdMsg.dStartTime, ((psrdyPdMsg.dStartTime - reqPdMsg.dStartTime) + offsetTimerInSec), out minSlew, out maxSlew);
            }
            else
            {
                avgSlewRate = FWAppObj.FWHost.RTDataManager.GetSlewRateUsingQDData((int)channel, reqPdMsg.dStartTime, ((psrdyPdMsg.dStartTime - reqPdMsg.dStartTime) + offsetTimerInSec), out minSlew, out maxSlew);
            }

            return avgSlewRate;
        }

        /// <summary>
        /// Gets the avarage Slew rate for the given channel
        /// </summary>
        public static double Get_Avg_SlewRate(LSADC_Channel channel, double startTime, double timeIntervalInSec, double offsetTimerInSec, ref double minSlew, ref double maxSlew)
        {
            double avgSlewRate = 0.0;

            // Same dispatch as the message-based overload, but the window length is the given
            // interval plus the offset, measured from startTime.
            if (FWAppObj.FWHost.ApplicationType == AppType.BrowserApp)
            {
                avgSlewRate = Calculate_SlewRate_All_Sample((int)channel, startTime, (timeIntervalInSec + offsetTimerInSec), out minSlew, out maxSlew);
            }
            else
            {
                avgSlewRate = FWAppObj.FWHost.RTDataManager.GetSlewRateUsingQDData((int)channel, startTime, (timeIntervalInSec + offsetTimerInSec), out minSlew, out maxSlew);
            }

            return avgSlewRate;
        }

        /// <summary>
        /// Builds the result from the first data value of each consecutive chunk on the channel.
        /// The interval is passed to GetSamples_with_Chunk as its stop argument. min and max start
        /// at 0, so an early return or an exception yields 0 for all three outputs.
        /// </summary>
        public static double Calculate_SlewRate_All_Sample(int channel, double startTime, double timeIntervalInSec, out double minSlewRate, out double maxSlewRate)
        {
            double avgSlewRate = 0.0;
            minSlewRate = 0.0;
            maxSlewRate = 0.0;

            try
            {
                double slewRate = 0.0;
                double totalSlewRate = 0.0;
                var stopTime = timeIntervalInSec;
                var rtDataChunks = FWAppObj.FWHost.RTDataManager.GetSamples_with_Chunk(channel, startTime, stopTime);
                // A slope needs at least two chunks. With zero or one chunk, the average, min and
                // max all stay 0.
                if (rtDataChunks.Count < 2)
                {
                    return avgSlewRate;
                }

                for (int i = 1; i < rtDataChunks.Count; i++)
                {
                    // Both neighbours are decoded from raw 12-bit ADC values, and the absolute
                    // difference counts rising and falling steps alike. Each step's change is
                    // divided by the whole window length, so a change of 1.0 over a 0.5 s window
                    // gives 2.0.
                    var prevSample = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(channel, rtDataChunks[i - 1].ChannelInfo[channel].Data.First(), true);
                    var currentSample = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(channel, rtDataChunks[i].ChannelInfo[channel].Data.First(), true);
                    var ychange = Math.Abs(currentSample - prevSample);

                    // With a zero or negative interval nothing is summed, so the average stays 0
                    // and min and max stay 0.
                    if (timeIntervalInSec > 0.0) //dont remove the conditional statement
                    {
                        slewRate = ychange / timeIntervalInSec;
                        totalSlewRate += slewRate;

                        // min starts at 0 and no positive rate would ever go below it, so the
                        // first rate (i == 1) seeds min before later comparisons.
                        if (i == 1 || slewRate < minSlewRate)
                        {
                            minSlewRate = slewRate;
                        }
                        if (slewRate > maxSlewRate)
                        {
                            maxSlewRate = slewRate;
                        }
                    }
                }
                // Divides by the count of differences summed (Count - 1), so with 3 chunks and two
                // per-step rates of 2 and 4 the sum 6 gives 6 / 2 = 3, then x1000.
                avgSlewRate = (totalSlewRate / (rtDataChunks.Count - 1)) * PDSpecLimits.Thousand;
            }
            catch (Exception slewRateEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(slewRateEx);
            }

            return avgSlewRate;
        }

        /// <summary>
        /// Finds the first rising crossing, the first index i where samples[i-1] &lt;= sampleValue
        /// &lt;= samples[i]. For [1, 2, 3, 4] and a value of 2.5, i = 1 fails and i = 2 matches, so
        /// the result is 2. The loop stops before the last pair, so a crossing there is not found.
        /// </summary>
        public static int GetSampleIndexPosTrans(List<double> samples, double sampleValue)
        {
            // Index 0 can never match, so a result of 0 means no crossing. This also covers lists
            // with fewer than three samples and, through the catch, a null list.
            var position = 0;
            try
            {
                for (int sampleIndex = 1; sampleIndex < samples.Count - 1; sampleIndex++)
                {
                    var prev = samples[sampleIndex - 1];
                    var curr = samples[sampleIndex];
                    //first time the curr crosses then return the index and break. Will not iterate entire sample
                    if (sampleValue >= prev && sampleValue <= curr)
                    {
                        position = sampleIndex;
                        break;
                    }
                }
            }
            catch (Exception getPositionEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(getPositionEx);
            }

            return position;
        }

        /// <summary>
        /// Mirror of GetSampleIndexPosTrans for falling edges, returning the first i where
        /// samples[i-1] &gt;= sampleValue &gt;= samples[i]. For [4, 3, 2, 1] and a value of 2.5 the
        /// result is 2, and 0 means no crossing was found.
        /// </summary>
        public static int GetSampleIndexNgTrans(List<double> samples, double sampleValue)
        {
            var position = 0;
            try
            {
                for (int sampleIndex = 1; sampleIndex < samples.Count - 1; sampleIndex++)
                {
                    var prev = samples[sampleIndex - 1];
                    var curr = samples[sampleIndex];
                    //first time the curr crosses then return the index and break. Will not iterate entire sample
                    if (sampleValue <= prev && sampleValue >= curr)
                    {
                        position = sampleIndex;
                        break;
                    }
                }
            }
            catch (Exception getPositionEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(getPositionEx);
            }

            return position;
        }

        public static void ValidateLicense()
        {
            try
            {
                // Without a license manager the method returns early and IsDemoLicenseValid keeps
                // its previous value.
                if (PD_Controller.c2LicenseManager == null)
                    return;
                ReturnLicenseStatus licResponse = PD_Controller.c2LicenseManager?.LicenseValid(false);
                // Updates the shared flag from the license check result. If the response is null,
                // the resulting exception is logged and the flag stays unchanged.
                IsDemoLicenseValid = licResponse.IsSuccess;
                if (!licResponse.IsSuccess)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, "USBPD : ModuleHelper : Get_All_C2Tests() : License is not valid for C2 MOI's");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, "USBPD : ModuleHelper : ValidateLicense() : Exception occurred during license validation.", ex);
            }
        }

        /// <summary>
        /// Voltage comes from VBUS_VOLTAGE_SENSE1 and current from VBUS_CURRENT_SENSE1_P. The
        /// helper takes max before min, which is why the ref arguments are passed in that order. If
        /// either call fails, the caller's values for that pair can be left partly updated.
        /// </summary>
        public static void GetVbusVoltageAndCurrent(List<RTDataChunk> adcDataStore, double startTime, ref double vbusVoltageMin, ref double vbusVoltageMax, ref double vbusCurrentMin, ref double vbusCurrentMax)
        {
            try
            {
                GetMinMaxVbusVoltageCurrent(LSADC_Channel.VBUS_VOLTAGE_SENSE1, adcDataStore, startTime, ref vbusVoltageMax, ref vbusVoltageMin);

                // Calculating current
                GetMinMaxVbusVoltageCurrent(LSADC_Channel.VBUS_CURRENT_SENSE1_P, adcDataStore, startTime, ref vbusCurrentMax, ref vbusCurrentMin);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        private static void GetMinMaxVbusVoltageCurrent(LSADC_Channel channel, List<RTDataChunk> adcDataStore, double startTime, ref double vbusVoltageCurrentMax, ref double vbusVoltageCurrentMin)
        {
            try
            {
                // The minimum is read from the requested channel at the start time.
                vbusVoltageCurrentMin = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)channel, startTime);
                // Gathers every raw value for this channel across all chunks, skipping null
                // chunks, null channel maps and null data.
                List<int> values = adcDataStore.Where(x => x != null && x.ChannelInfo != null)
                    .SelectMany(x => x.ChannelInfo)
                    .Where(kvp => kvp.Key == (int)channel)
                    .Where(kvp => kvp.Value?.Data != null)
                    .SelectMany(kvp => kvp.Value.Data)
                    .Select(d => Convert.ToInt32(d))
                    .ToList();

                // The largest raw integer is decoded once. With no values, the maximum keeps
                // whatever the caller passed in.
                if (values.Any())
                {
                    var maxInt = values.Max();
                    vbusVoltageCurrentMax = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)channel, maxInt, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public static void EnableVbusSenseForPowerTestCases()
        {
            try
            {
                // The host flag takes IsVbusSenseEnable only when the VIF model's VbusSense static
                // element equals Enable. A null element or any other status forces it to false.
                FWAppObj.FWHost.IsPowerTestCaseEnableVbusSense = ((SelvaDex.Status?)GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VbusSense) == SelvaDex.Status.Enable) ? IsVbusSenseEnable : false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, $"VBUS sense status : {IsVbusSenseEnable}.");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileAndConsoleSplit, MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }

        }

        public static void MigrateOldReportData()
        {
            try
            {
                // Check and notify users about the report folder storage data
                string noteDescription = "Note:\n• The old location will no longer be used by the application.\n• All future reports will be generated only in the new location.\n• Kindly move any existing report files from the old location to the new location if you wish to retain them.\n";
                string newPath = FWAppObj.FWHost.DirTempreport;
                string oldPath = string.Empty;
                string appName = string.Empty;

                // Only the VDPWR read mode maps to the V-DPWR-EPR folder. Every other read mode is
                // treated as the C2EPR application.
                if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR)
                {
                    appName = "V-DPWR-EPR";
                    oldPath = FWAppObj.FWHost.SystemDrive + "\\TestSuite\\TestSuite-V-DPWR-EPR\\Report\\TempReport\\VDPWR";
                }
                else
                {
                    appName = "C2EPR";
                    oldPath = FWAppObj.FWHost.SystemDrive + "\\TestSuite\\USBPD-C2-Browser-App\\Report\\TempReport\\C2EPR";
                }
                // The new path is the host's DirTempreport. The notice is shown only when the old
                // folder still exists.
                ShowUpdatedPath(noteDescription, oldPath, newPath, appName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, $"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        private static void ShowUpdatedPath(string noteDescription, string oldPath, string newPath, string appName)
        {
            try
            {
                // Check if old directory exist
                if (!System.IO.Directory.Exists(oldPath)) return;

                DialogResult result = FWAppObj.FWHost.ShowMessage(
                    $"The {appName} report storage location has been updated.\n\n" +
                    $"Reference Old Path:\n{oldPath}\n\n" +
                    $"Reference New Path:\n{newPath}\n\n" +
                    noteDescription,
                    $"{appName} Path Update",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly
                );
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, $"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }
    }
}
