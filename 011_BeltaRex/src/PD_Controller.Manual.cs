namespace BeltaRex
{
    /// <summary>Manual tester control of the program (e-loads of both ports, AUX lines, EPR mode).</summary>
    public partial class PD_Controller
    {
        bool EloadConfiguration(byte port, bool enable, double current, bool vconnLoad, bool crMode, double vconnPower, bool tbt, bool vbusLoad)
        {
            int milliAmps = (int)System.Math.Round(current * 1000);
            int milliWatts = (int)System.Math.Round(vconnPower * 1000);
            return Config("EloadConfiguration", 0x90, port, Flag(enable), (byte)milliAmps, (byte)(milliAmps >> 8), Flag(vconnLoad), Flag(crMode),
                          (byte)milliWatts, (byte)(milliWatts >> 8), Flag(tbt), Flag(vbusLoad));
        }

        /// <summary>
        /// 90 [port 1] [on] [VBUS current mA LE16] [VCONN load on] [CR mode] [VCONN power mW LE16]
        /// [TBT] [VBUS load on]: port A e-load.
        /// </summary>
        public bool EloadConfiguration_PortA(bool enable, double current, bool vconnLoad, bool crMode, double vconnPower, bool tbt, bool vbusLoad = true)
        {
            return EloadConfiguration(1, enable, current, vconnLoad, crMode, vconnPower, tbt, vbusLoad);
        }

        /// <summary>The same for port B (port 2), VBUS load always on.</summary>
        public bool EloadConfiguration_PortB(bool enable, double current, bool vconnLoad, bool crMode, double vconnPower, bool tbt)
        {
            return EloadConfiguration(2, enable, current, vconnLoad, crMode, vconnPower, tbt, true);
        }

        /// <summary>91 [five switch flags]: AUX line switches.</summary>
        public bool SetAuxMode(bool aux1, bool aux2, bool aux3, bool aux4, bool derated)
        {
            return Config("SetAuxMode", 0x91, Flag(aux1), Flag(aux2), Flag(aux3), Flag(aux4), Flag(derated));
        }

        /// <summary>Runtime command DC 00 92 [enter] [source]: the tester sends EPR_Mode (enter or exit).</summary>
        public bool SendEPRMode(bool enter, bool asSource)
        {
            byte[] wBuffer = new byte[] { 0x92, Flag(enter), Flag(asSource) };
            return WriteReg(DEST_RUNTIME, 0x00, wBuffer, wBuffer.Length, "SendEPRMode");
        }
    }
}
