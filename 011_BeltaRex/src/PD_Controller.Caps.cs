using System.Collections.Generic;

namespace BeltaRex
{
    /// <summary>Capabilities the tester advertises when it is source or sink.</summary>
    public partial class PD_Controller
    {
        /// <summary>Fixed-supply PDO: voltage in 50 mV units (bits 19-10), current in 10 mA units (bits 9-0).</summary>
        static uint FixedPdo(double volts, double amps)
        {
            return ((uint)System.Math.Round(volts * 20) & 0x3FF) << 10 | ((uint)System.Math.Round(amps * 100) & 0x3FF);
        }

        bool WriteCapabilities(byte command, string desc, int count, double[] voltsAndAmps)
        {
            List<byte> wBuffer = new List<byte> { command, (byte)count };
            for (int i = 0; i < count && 2 * i + 1 < voltsAndAmps.Length; i++)
                wBuffer.AddRange(System.BitConverter.GetBytes(FixedPdo(voltsAndAmps[2 * i], voltsAndAmps[2 * i + 1])));
            return WriteReg(DEST_CONFIG, 0x00, wBuffer.ToArray(), wBuffer.Count, desc);
        }

        /// <summary>
        /// 8E [count] [fixed-supply PDO LE32 ...]: the tester's Source_Capabilities, the first
        /// count of the (volts, amps) pairs given.
        /// </summary>
        public bool SetSourceCapabilities(int pdoCount, double v1, double i1, double v2 = 0, double i2 = 0, double v3 = 0, double i3 = 0)
        {
            return WriteCapabilities(0x8E, "SetSourceCapabilities", pdoCount, new[] { v1, i1, v2, i2, v3, i3 });
        }

        /// <summary>8F [count] [fixed-supply PDO LE32 ...]: the tester's Sink_Capabilities.</summary>
        public bool SetSinkCapabilities(int pdoCount, double v1, double i1, double v2 = 0, double i2 = 0, double v3 = 0, double i3 = 0)
        {
            return WriteCapabilities(0x8F, "SetSinkCapabilities", pdoCount, new[] { v1, i1, v2, i2, v3, i3 });
        }
    }
}
