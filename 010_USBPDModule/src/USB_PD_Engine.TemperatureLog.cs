/*
 * Logs tester temperature on a timer and pushes stored TBT resistance values to the system data
 * layer. StartTemperatureLogTimer replaces any running timer through EnableTemperatureLog_Timer.
 * Each tick runs StartTemperatureLog, which reads Port A temperature through the Gen2 tester,
 * decodes it, stamps the date and time, and saves it. Logging halts through StopTemperatureLog
 * once an Ethernet communication error is flagged. PreTemperatureRead performs the same
 * read-decode-save sequence once, outside the timer.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Ports;
using Newtonsoft.Json.Converters;
using System.Reflection.Emit;
using System.Timers;
using Brivatra.Core.FilesManager;
using NorveVo;
using SysData = BeltaRex.SysData;

namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {
        /// <summary>
        /// Walks the resistance entries stored for the current controller index and sends every
        /// channel value of First and Second cable entries to a new TBT_ResistanceUpdate, one call
        /// per channel.
        /// </summary>
        public bool UpdateTBTResistance()
        {
            // Each channel update overwrites status, so the method returns true when the data is
            // null, and otherwise the result of the last update or false after an exception.
            bool status = true;
            try
            {
                // When no resistance data is loaded, nothing is sent and the method returns true.
                if (ModuleHelper.TBTResistanceData != null)
                {
                    for (int i = 0; i < ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index].Count; i++)
                    {
                        SysData.C2SysData.TBT_Resistance tBT_Resistance = ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index][i];
                        if (tBT_Resistance != null)
                        {
                            // Entries whose cable number is neither First nor Second are skipped.
                            if (tBT_Resistance.CableNumber == TBT_IRDRP_Cabel.First)
                            {
                                if (tBT_Resistance.ChannelData != null)
                                {
                                    for (int j = 0; j < tBT_Resistance.ChannelData.Count; j++)
                                    {
                                        // ChannelData is read positionally through ElementAt, and
                                        // only each element's Value is passed on; its key is not
                                        // used.
                                        var channelData = tBT_Resistance.ChannelData.ElementAt(j);
                                        SysData.TBT_ResistanceUpdate tBT_ResistanceUpdate = new SysData.TBT_ResistanceUpdate();
                                        status = tBT_ResistanceUpdate.UpdateTBTResistance(TBT_IRDRP_Cabel.First, channelData.Value);
                                    }
                                }
                            }
                            else if (tBT_Resistance.CableNumber == TBT_IRDRP_Cabel.Second)
                            {
                                if (tBT_Resistance.ChannelData != null)
                                {
                                    for (int k = 0; k < tBT_Resistance.ChannelData.Count; k++)
                                    {
                                        var channelData = tBT_Resistance.ChannelData.ElementAt(k);
                                        SysData.TBT_ResistanceUpdate tBT_ResistanceUpdate = new SysData.TBT_ResistanceUpdate();
                                        status = tBT_ResistanceUpdate.UpdateTBTResistance(TBT_IRDRP_Cabel.Second, channelData.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as one raised by indexing with a controller index that has no
                // entry, ends the loop and reports failure.
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDERR, ex.ToString());
            }
            return status;
        }

       public void StartTemperatureLogTimer()
        {
            try
            {
                // The current timer is stopped, unhooked and disposed only while it is enabled, so
                // the handler is not attached to two live timers after a new one is created.
                if (temperatureLogTimer != null && temperatureLogTimer.Enabled)
                {
                    temperatureLogTimer.Stop();
                    temperatureLogTimer.Elapsed -= new ElapsedEventHandler(StartTemperatureLog);
                    temperatureLogTimer.Dispose();
                }
                // Always builds a fresh timer, whether or not an old one existed.
                EnableTemperatureLog_Timer();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDERR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());

            }
        }
        /// <summary>
        /// Elapsed handler for the log timer. It is attached in EnableTemperatureLog_Timer and
        /// detached in StartTemperatureLogTimer and StopTemperatureLog.
        /// </summary>
        private void StartTemperatureLog(object source, ElapsedEventArgs e)
        {
            try
            {
                // A tester temperature error is cleared first, so it is reported once per
                // occurrence. StopTemperatureLog only tears down the timer when a communication
                // error is also set, so otherwise logging resumes on the next tick.
                if (objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.Get_Tester_Temperature_Error())
                {

                    objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.Set_Tester_Temperature_Error(false);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StatusWindow, FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " : Observed Temperature/PPS/e-Load error");
                    StopTemperatureLog();
                }
                else
                {
                    // No read is attempted while the Ethernet link reports an error. That case
                    // goes straight to StopTemperatureLog.
                    if (!PD_Controller.EthernetCommunication.IsCommErrorOccured)
                    {
                        // The sensor is configured before every read, in the same order as
                        // PreTemperatureRead.
                        objtesterComm.objTesterGen2.ConfigTemperature(false);
                        byte[] rdBytes = objtesterComm.objTesterGen2.ReadTemperature(CommunicationPORT.Port_A);
                        USB_PDModule.Temperature.TemperatureData tempData = objtesterComm.objHelper.DecodeTemperatureData(rdBytes);
                        // A single DateTime.Now value feeds both Date and Time, so the two fields
                        // describe the same instant.
                        var currentTime = DateTime.Now;
                        tempData.Date = ModuleHelper.GetCurrentDate(currentTime);
                        tempData.Time = ModuleHelper.GetTimeWithMilliSec(currentTime);

                        objtesterComm.objHelper.SaveTemperatureData(tempData);
                    }
                    else
                    {

                        StopTemperatureLog();
                    }

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDERR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        /// <summary>
        /// Teardown happens only under a communication error. In any other case this method does
        /// nothing.
        /// </summary>
        void StopTemperatureLog()
        {
            try
            {
                if (PD_Controller.EthernetCommunication.IsCommErrorOccured)
                {
                    temperatureLogTimer.Stop();
                    temperatureLogTimer.Elapsed -= new ElapsedEventHandler(StartTemperatureLog);
                    temperatureLogTimer.Dispose();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StatusWindow, FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Temperature log stopped");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StatusWindow, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        void EnableTemperatureLog_Timer()
        {
            try
            {
                // The interval is TemperatureLogDuration in minutes converted to milliseconds. For
                // example, 5 gives 5 × 60000 = 300000 ms. A duration of zero or less makes the
                // Timer constructor throw, and the catch below only logs it.
                temperatureLogTimer = new System.Timers.Timer((ModuleHelper.TemperatureLogDuration * 60000));
                temperatureLogTimer.Elapsed += new ElapsedEventHandler(StartTemperatureLog);
                // When IsTemperatureLog is false, the timer is created and hooked up but never
                // starts. When true, AutoReset makes it fire every interval instead of once.
                temperatureLogTimer.Enabled = ModuleHelper.IsTemperatureLog;
                temperatureLogTimer.AutoReset = ModuleHelper.IsTemperatureLog;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StatusWindow, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return;
            }
        }
        /// <summary>
        /// Refreshes the license timestamp and persists it. Other application types skip this
        /// entirely.
        /// </summary>
        void UpdateLicenseTimeStamp()
        {
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.Production_Application)
                {
                    // The timestamp is updated before WriteLicense, so the written license carries
                    // the new value.
                    PD_Controller.c2LicenseManager.UpdateTimestamp();
                    PD_Controller.c2LicenseManager.WriteLicense();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StatusWindow, "Update TimeStamp Exception in USB_PD_Engine", ex);
                return;
            }
        }

        /// <summary>
        /// One immediate temperature sample, taken without the timer or its error checks. It uses
        /// the same configure, read Port A, decode, stamp and save steps as the timer handler.
        /// </summary>
        public bool PreTemperatureRead()
        {
            bool status = true;
            try
            {
                objtesterComm.objTesterGen2.ConfigTemperature(false);
                byte[] rdBytes = objtesterComm.objTesterGen2.ReadTemperature(CommunicationPORT.Port_A);
                USB_PDModule.Temperature.TemperatureData tempData = objtesterComm.objHelper.DecodeTemperatureData(rdBytes);
                var currentTime = DateTime.Now;
                tempData.Date = ModuleHelper.GetCurrentDate(currentTime);
                tempData.Time = ModuleHelper.GetTimeWithMilliSec(currentTime);

                objtesterComm.objHelper.SaveTemperatureData(tempData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDERR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            return status;
        }

    }
}
