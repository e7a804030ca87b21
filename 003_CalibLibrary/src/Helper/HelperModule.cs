/*
 * Static holder for process-wide flags and the logging helpers the library calls. Unless
 * IsCalibrationMode is set, each Debug overload adds an entry to the shared Error queue with a
 * length of 100. Each overload writes to DebugLogger.Instance in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.IO;

namespace CalibLibrary.Helper
{
    public static class HelperModule
    {
        public static bool isDataLoggerEnabled = false;
        public static bool FramRead_mode { get; set; } = false;

        public static bool IsCalibrationMode { get; set; } = false;
        public static Error GetError { get; private set; } = new Error();
        public static StatusUpdate StatusUpdate { get; set; } = new StatusUpdate();
        public static List<String> DebugVctx = new List<string>();
        public static AppType ApplicationType = AppType.VDPWR_v2;

        public static bool FRAMRaw_ReadWriteEnable { get; set; } = false;
        
        public static void Sleep(int waitTimeMilli)
        {
            // Zero or negative waits become 1 ms, because System.Timers.Timer rejects an interval
            // of 0 or less.
            if (waitTimeMilli <= 0) waitTimeMilli = 1;
            int inProgress = 0;
            Timer timer = new Timer(waitTimeMilli) { AutoReset = false };

            // The one-shot Elapsed handler runs on a thread-pool thread and sets the flag that
            // ends the spin loop below. The calling thread stays busy for the whole wait instead
            // of sleeping.
            timer.Elapsed += (s, args) => { inProgress = 1; };

            timer.Start();
            while (inProgress == 0) { }
        }

        public static void Debug(string message, Exception ex)
        {
            if (!IsCalibrationMode)
            {
                GetError.Add(DebugType.DEBUG, message, ex, 100);
            }
            DebugLogger.Instance.Write(DebugType.DEBUG, message + " : ", ex);
        }

        public static void Debug(string message)
        {
            if (!IsCalibrationMode)
            {
                GetError.Add(DebugType.DEBUG, message, null, 100);
            }
            DebugLogger.Instance.Write(DebugType.DEBUG, message + " : ", null);
        }
        public static void Debug(byte[] databuffer ,string message)
        {
            if (!IsCalibrationMode)
            {
                // Formats each byte as 0x, two uppercase hex digits and a space; for example,
                // bytes 0x1A and 0x05 give "0x1A 0x05 ".
                string bytestring = string.Concat(databuffer.Select(b => "0x" + b.ToString("X2") + " "));
                GetError.Add(DebugType.DEBUG, message + " : " + bytestring + " ", null, 100);
            }
            DebugLogger.Instance.Write(databuffer, message);
        }


        public static string[] FileReadAllLines(String path)
        {
            return File.ReadAllLines(path);
        }
        public static void AddStatusUpdate(string message)
        {
            StatusUpdate.Add(message, 1000);
        }
    }
}
