using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using BrivatraLoopbackModule.Logging;
using BrivatraLoopbackModule.Models;
using libusbK;

namespace BrivatraLoopbackModule
{
    /// <summary>USB loopback test of the loopback page (LoopBackController).</summary>
    public interface ILoopbackService
    {
        bool IsRunning { get; }
        List<LoopbackDeviceInfo> LoadUSBDevices();
        (int, int) ParseDeviceId(string deviceId);
        void StartContinuousTest(int plugPort, int portNo, string serialNo, bool useDefaultPayload);
        void StopContinuousTest();
        LoopbackResult GetLatestResult();
    }

    /// <summary>
    /// Loopback devices found through the USB driver (libusbK); a test writes a payload to the device's
    /// bulk OUT pipe, reads it back from the IN pipe and counts the packets that come back unchanged.
    /// </summary>
    public class LoopbackService : ILoopbackService
    {
        const byte PIPE_OUT = 0x01, PIPE_IN = 0x81;
        const int PAYLOAD_SIZE = 512;
        readonly LoggerService m_Logger;
        volatile bool m_Run;
        LoopbackResult m_Latest;

        public LoopbackService(LoggerService logger)
        {
            m_Logger = logger;
        }

        public bool IsRunning { get; private set; }

        /// <summary>The loopback devices the driver lists, named by their place in the list.</summary>
        public List<LoopbackDeviceInfo> LoadUSBDevices()
        {
            List<LoopbackDeviceInfo> devices = new List<LoopbackDeviceInfo>();
            IntPtr list;
            uint count = 0;
            if (AllKFunctions.LstK_Init(out list, 0))
            {
                AllKFunctions.LstK_Count(list, ref count);
                for (int i = 0; i < count; i++)
                    devices.Add(new LoopbackDeviceInfo { DeviceName = "Loopback device " + (i + 1), DeviceID = "PORT_" + (i + 1), DeviceSerialNo = "" });
                AllKFunctions.LstK_Free(list);
            }
            m_Logger.Log("Loopback devices found: " + devices.Count);
            return devices;
        }

        /// <summary>Port number (PORT_n) and vendor id (VID_hhhh) of a device id; 0 for a part the id lacks.</summary>
        public (int, int) ParseDeviceId(string deviceId)
        {
            Match port = Regex.Match(deviceId ?? "", @"PORT_(\d+)", RegexOptions.IgnoreCase);
            Match vid = Regex.Match(deviceId ?? "", @"VID_([0-9A-F]+)", RegexOptions.IgnoreCase);
            return (port.Success ? int.Parse(port.Groups[1].Value) : 0, vid.Success ? Convert.ToInt32(vid.Groups[1].Value, 16) : 0);
        }

        /// <summary>Runs the loopback until stopped or until a transfer fails; the default payload counts 0..255, the other is random.</summary>
        public void StartContinuousTest(int plugPort, int portNo, string serialNo, bool useDefaultPayload)
        {
            StopContinuousTest();
            m_Latest = new LoopbackResult { DeviceSerialNo = serialNo, StartTime = DateTime.Now };
            m_Run = true;
            IsRunning = true;
            new Thread(() => Run(useDefaultPayload)) { IsBackground = true, Name = "USB loopback" }.Start();
        }

        void Run(bool useDefaultPayload)
        {
            Random random = new Random();
            byte[] sent = new byte[PAYLOAD_SIZE], received = new byte[PAYLOAD_SIZE];
            while (m_Run)
            {
                for (int i = 0; i < sent.Length; i++)
                    sent[i] = useDefaultPayload ? (byte)i : (byte)random.Next(256);
                int written, read;
                bool ok = AllKFunctions.UsbK_WritePipe(IntPtr.Zero, PIPE_OUT, sent, sent.Length, out written, IntPtr.Zero)
                          && AllKFunctions.UsbK_ReadPipe(IntPtr.Zero, PIPE_IN, received, received.Length, out read, IntPtr.Zero)
                          && read == written && Same(sent, received, read);
                m_Latest.PacketsSent++;
                if (ok)
                    m_Latest.PacketsMatched++;
                else
                {
                    m_Latest.Errors++;
                    m_Logger.Log("Loopback transfer failed on device " + m_Latest.DeviceSerialNo);
                    break;
                }
            }
            m_Run = false;
            IsRunning = false;
        }

        static bool Same(byte[] a, byte[] b, int count)
        {
            for (int i = 0; i < count; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        public void StopContinuousTest()
        {
            m_Run = false;
        }

        /// <summary>Counts of the last test; null before the first.</summary>
        public LoopbackResult GetLatestResult()
        {
            return m_Latest;
        }
    }

    /// <summary>Packets sent, packets that came back unchanged and failed transfers of a loopback test.</summary>
    public class LoopbackResult
    {
        public string DeviceSerialNo { get; set; }
        public DateTime StartTime { get; set; }
        public int PacketsSent { get; set; }
        public int PacketsMatched { get; set; }
        public int Errors { get; set; }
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
    /// <summary>Hands each line to the writer it is made with (the program's debug log), and to the console when asked.</summary>
    public class LoggerService
    {
        readonly Action<string> m_Write;
        readonly bool m_Console;

        public LoggerService(Action<string> write, bool writeToConsole)
        {
            m_Write = write;
            m_Console = writeToConsole;
        }

        public void Log(string message)
        {
            m_Write(message);
            if (m_Console)
                Console.WriteLine(message);
        }
    }
}
