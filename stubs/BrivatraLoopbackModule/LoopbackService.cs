// Stand-in for the USB loopback device module the program's loopback page drives: the called members only.
// These machines have no loopback device, so the device list is always empty and no test can start.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BrivatraLoopbackModule.Logging;
using BrivatraLoopbackModule.Models;

namespace BrivatraLoopbackModule
{
    public interface ILoopbackService
    {
        bool IsRunning { get; }
        List<LoopbackDeviceInfo> LoadUSBDevices();
        (int, int) ParseDeviceId(string deviceId);
        void StartContinuousTest(int plugPort, int portNo, string serialNo, bool useDefaultPayload);
        void StopContinuousTest();
        object GetLatestResult();
    }

    public class LoopbackService : ILoopbackService
    {
        readonly LoggerService m_Logger;

        public LoopbackService(LoggerService logger)
        {
            m_Logger = logger;
        }

        public bool IsRunning { get; private set; }

        /// <summary>Loopback devices attached: none here.</summary>
        public List<LoopbackDeviceInfo> LoadUSBDevices()
        {
            m_Logger.Log("Loopback: no loopback device attached");
            return new List<LoopbackDeviceInfo>();
        }

        /// <summary>Port number (PORT_n) and vendor id (VID_hhhh) of a device id; 0 for a part the id lacks.</summary>
        public (int, int) ParseDeviceId(string deviceId)
        {
            Match port = Regex.Match(deviceId ?? "", @"PORT_(\d+)", RegexOptions.IgnoreCase);
            Match vid = Regex.Match(deviceId ?? "", @"VID_([0-9A-F]+)", RegexOptions.IgnoreCase);
            return (port.Success ? int.Parse(port.Groups[1].Value) : 0, vid.Success ? Convert.ToInt32(vid.Groups[1].Value, 16) : 0);
        }

        /// <summary>No device answers, so the test does not run.</summary>
        public void StartContinuousTest(int plugPort, int portNo, string serialNo, bool useDefaultPayload)
        {
            m_Logger.Log("Loopback: device " + serialNo + " not found");
            IsRunning = false;
        }

        public void StopContinuousTest()
        {
            IsRunning = false;
        }

        /// <summary>No test has run: no result.</summary>
        public object GetLatestResult()
        {
            return null;
        }
    }
}

namespace BrivatraLoopbackModule.Models
{
    public class LoopbackDeviceInfo
    {
        public string DeviceName { get; set; }
        public string DeviceID { get; set; }
        public string DeviceSerialNo { get; set; }
    }
}

namespace BrivatraLoopbackModule.Logging
{
    /// <summary>Hands each line to the writer it is made with (the program's debug log).</summary>
    public class LoggerService
    {
        readonly Action<string> m_Write;

        public LoggerService(Action<string> write, bool echoToConsole)
        {
            m_Write = echoToConsole ? (Action<string>)(s => { write(s); Console.WriteLine(s); }) : write;
        }

        public void Log(string message)
        {
            m_Write(message);
        }
    }
}
