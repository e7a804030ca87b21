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

        /// <summary>93 [port] [VBUS mV LE16] [current limit mA LE16]: tester VBUS as source (0 V turns it off).</summary>
        public bool SetTesterVBUSVoltage(int port, double voltage, double currentLimit)
        {
            int milliVolts = (int)System.Math.Round(voltage * 1000);
            int milliAmps = (int)System.Math.Round(currentLimit * 1000);
            return Config("SetTesterVBUSVoltage", 0x93, (byte)port, (byte)milliVolts, (byte)(milliVolts >> 8), (byte)milliAmps, (byte)(milliAmps >> 8));
        }

        /// <summary>
        /// 94 [port] [VBUS mV LE16] [current limit mA LE16] [three option flags] [on]: the same on C2 Gen2 boards.
        /// The short form (port, volts, on) of the tester VBUS modes leaves the current limit and options at 0.
        /// </summary>
        public bool SetTesterVBUSVoltageForGen2(int port, double voltage, double currentLimit, int option1, int option2, int option3, int enable)
        {
            int milliVolts = (int)System.Math.Round(voltage * 1000);
            int milliAmps = (int)System.Math.Round(currentLimit * 1000);
            return Config("SetTesterVBUSVoltageForGen2", 0x94, (byte)port, (byte)milliVolts, (byte)(milliVolts >> 8), (byte)milliAmps, (byte)(milliAmps >> 8),
                          (byte)option1, (byte)option2, (byte)option3, (byte)enable);
        }

        public bool SetTesterVBUSVoltageForGen2(int port, double voltage, int enable)
        {
            return SetTesterVBUSVoltageForGen2(port, voltage, 0, 0, 0, 0, enable);
        }

        /// <summary>Port A VBUS e-load on or off at the page's current and mode (ConfigEload).</summary>
        public int SimulateEloadVBUS(bool enable, AppFrameWork.WebAppModels.EloadConfigModel config)
        {
            return ConfigEload((int)SelvaDex.C2EloadInd.PortA_VBUS, config.VbusCurrent, enable, (E_Loadoperations)config.EloadModeVbus);
        }

        /// <summary>Port A VCONN e-load on or off at the page's current, mode and VCONN line.</summary>
        public int SimulateEloadVconn(bool enable, AppFrameWork.WebAppModels.EloadConfigModel config)
        {
            return ConfigEload((int)SelvaDex.C2EloadInd.PortA_VCONN, config.VconnCurrent, enable, (E_Loadoperations)config.EloadModeVconn, true, 100, (SelvaDex.VCONNLoading)config.VconnLdg);
        }

        /// <summary>Port A VBUS e-load loading the contract to the page's percentage, in its auto mode.</summary>
        public int SimulateAutoEload(bool enable, AppFrameWork.WebAppModels.EloadConfigModel config)
        {
            return ConfigEload((int)SelvaDex.C2EloadInd.PortA_VBUS, 0, enable, (E_Loadoperations)config.AutoEloadMode, false, config.AutoEloadPercentage);
        }
    }
}
