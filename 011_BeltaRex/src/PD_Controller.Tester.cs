using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;

namespace BeltaRex
{
    /// <summary>QC legacy test IDs whose value is the contract voltage they test (ConfigRatedCurrent).</summary>
    public enum QCLegacy_TestCasessIDs
    {
        Qc_2_0_3_5_Load_A_and_Minimum_Power_Test = 5,
        Qc_2_0_9_0V = 9,
        Qc_2_0_12V = 12,
    }

    /// <summary>Contract voltages in volts, as ConfigRatedCurrent takes them.</summary>
    public static class VoltageCap
    {
        public const int V5 = 5;
    }

    /// <summary>Type-C state machine states the tester can be forced into (FSM_State).</summary>
    public enum FSMState
    {
        OFF,
        PASSIVE,
    }

    /// <summary>CC-line levels the tester drives for the CC swing tests.</summary>
    public enum CC_Line_Voltage_Level
    {
        CC_VOLTAGE_BELOW_PtZeroV,
        CC_VOLTAGE_ABOVE_1pt3V_BELOW_2pt6V,
        CC_VOLTAGE_ABOVE_5pt8V,
    }

    /// <summary>EPR settings of a C2 Gen2 controller (PD_Controller_C2Gen2.EPRConfiguration).</summary>
    [Flags]
    public enum EPRConfig
    {
        Applied = 0x01,
        DeviceStartupWith28V = 0x02,
        configHwEPRStateMC = 0x04,
        // Actions the desktop program (PowerApp) asks for: enter (and leave) EPR, send the EPR capabilities,
        // enter and keep EPR mode, send the source capabilities and leave EPR.
        EPR_ENTER_EXIT = 0x08,
        CAP = 0x10,
        configEnterAndKeepEPRMode = 0x20,
        SEND_SRC_CAP_AND_EXIT_EPR = 0x40,
        // Names the API scripts use: entering EPR at plug-in and keeping it; the source's normal EPR flow (entry succeeds,
        // the valid EPR capabilities are sent); and a new action: the tester sends a Hard Reset.
        enterEPRToPlugIn = configEnterAndKeepEPRMode,
        OnlyValid = CAP,
        EPREnterSucess = CAP,
        SEND_HARD_RESET = 0x80,
    }

    /// <summary>
    /// Tester-side test support: QC / BC 1.2 charger tests, D+/D- lines, e-loads, VCONN supply,
    /// noise, protocol timing, ADCs, functional and compliance test execution, firmware (SSBL)
    /// update. Each setting is one configuration write D5 00 [family] [item] [arguments]; each
    /// read is a runtime query DC 00 [code] [arguments] answered by one 'A' frame. Arguments go
    /// on the wire as: bool, byte and enum 1 byte; int 2 bytes LE; uint 4 bytes LE. The families,
    /// items and query codes are listed at the top of BrivatraEthernetLink_C2.
    /// </summary>
    public partial class PD_Controller
    {
        public const byte F_CHARGER = 0xA0, F_DATALINES = 0xA1, F_ELOAD = 0xA2, F_SUPPLY = 0xA3, F_NOISE = 0xA4,
                          F_PROTOCOL = 0xA5, F_ADC = 0xA6, F_TESTEXEC = 0xA7, F_FIRMWARE = 0xA8, F_GEN2 = 0xA9, F_VIF = 0xAA;
        public const byte Q_CC_LINE = 0x20, Q_FUNCTIONAL_STATUS = 0x21, Q_LSADC_TIMESTAMP = 0x22, Q_FOLDBACK = 0x23, Q_PROGRAM_MODE = 0x24,
                          Q_UPDATE_STATUS = 0x25, Q_PING = 0x26, Q_TEMPERATURE = 0x27, Q_PDM_STATUS = 0x28, Q_DP_CONFIG_VDO = 0x29, Q_SSBL_VERSION = 0x2A, Q_HSADC_SAMPLES = 0x2B,
                          Q_PCX_STATUS = 0x2C;

        /// <summary>Set when the tester reported Get_Cap handling (capabilities asked for by the tester).</summary>
        public static bool IsGetCap = false;
        /// <summary>Last SSBL (boot loader) version text read by Firmware_SSBL_Version.</summary>
        public static string SSBLVersion = "";
        static C2LicenseManager m_LicenseManager = null;
        static CalibLibrary.C2SysData.C2EPR.Baseboard.C2SystemData m_LicenseSysData = null;

        /// <summary>Licence manager over the system data read from the active controller; null until that data is read.</summary>
        public static C2LicenseManager c2LicenseManager
        {
            get
            {
                CalibLibrary.C2SysData.C2EPR.Baseboard.C2SystemData sysData = PD_Helper.BoardCaliData;
                if (sysData == null)
                    return null;
                if (m_LicenseManager == null || m_LicenseSysData != sysData)
                {
                    m_LicenseManager = new C2LicenseManager(sysData);
                    m_LicenseSysData = sysData;
                }
                return m_LicenseManager;
            }
        }

        /// <summary>"Port A" or "Port B" after the port in use, for test descriptions.</summary>
        public static string GetPortStrArrow
        {
            get { return (CommPORT == CommunicationPORT.PortB || CommPORT == CommunicationPORT.PORT_B || CommPORT == CommunicationPORT.PORTB || CommPORT == CommunicationPORT.Port_2) ? "Port B ->" : "Port A ->"; }
        }

        static byte[] Pack(byte family, byte item, object[] args)
        {
            List<byte> b = new List<byte> { family, item };
            foreach (object a in args)
            {
                if (a is bool) b.Add((byte)((bool)a ? 1 : 0));
                else if (a is byte) b.Add((byte)a);
                else if (a is Enum) b.Add((byte)Convert.ToInt32(a));
                else if (a is uint) b.AddRange(BitConverter.GetBytes((uint)a));
                else if (a is byte[]) b.AddRange((byte[])a);
                else { int v = Convert.ToInt32(a); b.Add((byte)v); b.Add((byte)(v >> 8)); }
            }
            return b.ToArray();
        }

        /// <summary>Configuration write D5 00 [family] [item] [arguments].</summary>
        bool Cmd(string desc, byte family, byte item, params object[] args)
        {
            byte[] wBuffer = Pack(family, item, args);
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, desc);
        }

        /// <summary>Runtime query DC 00 [code] [arguments]; the answer, or null when none comes.</summary>
        byte[] Ask(string desc, byte code, params object[] args)
        {
            byte[] wBuffer = Pack(code, 0, args);
            byte[] query = new byte[wBuffer.Length - 1];
            query[0] = code;
            Array.Copy(wBuffer, 2, query, 1, wBuffer.Length - 2);
            byte[] answer = new byte[READ_BUFFER_SIZE];
            if (!WriteReg(DEST_RUNTIME, 0x00, query, query.Length, desc))
                return null;
            return ReadReg(ref answer, desc) ? answer : null;
        }

        static int Milli(double v) { return (int)Math.Round(v * 1000); }

        #region QC / BC 1.2 charger tests (family A0)
        public bool QC_Legacy_Test_Configuration(int testId) { return Cmd("QC_Legacy_Test_Configuration", F_CHARGER, 0x01, (byte)testId); }
        public bool QC3_Plus_Test_Configuration(int testId) { return Cmd("QC3_Plus_Test_Configuration", F_CHARGER, 0x02, (byte)testId); }
        /// <summary>Rated current of the QC contract at a voltage: A0 03 [mA] [volts].</summary>
        public bool ConfigRatedCurrent(double current, int voltage) { return Cmd("ConfigRatedCurrent", F_CHARGER, 0x03, Milli(current), (byte)voltage); }
        public bool EnableQcLegacyMode(bool enable) { return Cmd("EnableQcLegacyMode", F_CHARGER, 0x04, enable); }
        public bool Qc_Source_start_stop(bool start, bool stop, bool reset) { return Cmd("Qc_Source_start_stop", F_CHARGER, 0x05, start, stop, reset); }
        public bool SetQC_DUTtype(bool isSource = false, bool isQC3 = false) { return Cmd("SetQC_DUTtype", F_CHARGER, 0x06, isSource, isQC3); }
        public bool ClearQC3TestID() { return Cmd("ClearQC3TestID", F_CHARGER, 0x07); }
        public bool ClearQC3PlusTestID() { return Cmd("ClearQC3PlusTestID", F_CHARGER, 0x08); }
        public bool QC3_Plus_Start_Cmd(bool start) { return Cmd("QC3_Plus_Start_Cmd", F_CHARGER, 0x09, start); }
        /// <summary>A0 0A [count] [test ID...]: the legacy QC tests the tester runs in one pass.</summary>
        public bool QC_Legacy_TestList(List<int> testIds)
        {
            List<byte> ids = testIds.ConvertAll(x => (byte)x);
            return Cmd("QC_Legacy_TestList", F_CHARGER, 0x0A, (byte)ids.Count, ids.ToArray());
        }
        public bool QC3_ConfigRatedCurrent(bool enable, double current, VCONNLoading loading) { return Cmd("QC3_ConfigRatedCurrent", F_CHARGER, 0x0B, enable, Milli(current), loading); }
        public bool EnableBC_1_2_Mode(bool enable, bool isCDP) { return Cmd("EnableBC_1_2_Mode", F_CHARGER, 0x0C, enable, isCDP); }
        public bool BC_1_2_test_Configuration(int testId) { return Cmd("BC_1_2_test_Configuration", F_CHARGER, 0x0D, (byte)testId); }
        public bool ConfigureMultipleCountryInfo(bool enable, int countryCount) { return Cmd("ConfigureMultipleCountryInfo", F_CHARGER, 0x0E, enable, (byte)countryCount); }
        #endregion

        #region D+ / D- and high-speed lines (family A1)
        public bool FloatBothDpDn() { return Cmd("FloatBothDpDn", F_DATALINES, 0x01); }
        /// <summary>A1 02 [D-]: floats D+ (false) or D- (true).</summary>
        public bool FloatDpDn(bool dMinus) { return Cmd("FloatDpDn", F_DATALINES, 0x02, dMinus); }
        public bool FloatDatachnl(Datachannelmsg line, int state) { return Cmd("FloatDatachnl", F_DATALINES, 0x03, line, (byte)state); }
        /// <summary>A1 04 [D+] [mV]: drives D+ (true) or D- (false) at a voltage.</summary>
        public bool Config_DpDn_VoltageLevel(bool dPlus, double voltage) { return Cmd("Config_DpDn_VoltageLevel", F_DATALINES, 0x04, dPlus, Milli(voltage)); }
        public bool DataLinesVoltageSetting(Datachannelmsg line, ChanelOpermsg operation, bool second, ChanelOpermsg secondOperation = default(ChanelOpermsg), int count = 0)
        {
            return Cmd("DataLinesVoltageSetting", F_DATALINES, 0x05, line, operation, second, secondOperation, (byte)count);
        }
        public bool DataLinePulsewidth_Registerwrite(bool enable, uint startWidth_us, uint endWidth_us) { return Cmd("DataLinePulsewidth_Registerwrite", F_DATALINES, 0x06, enable, (int)startWidth_us, (int)endWidth_us); }
        public bool DisableD_Pus_D_Minus() { return Cmd("DisableD_Pus_D_Minus", F_DATALINES, 0x07); }
        public bool Enabling_HS_Lines(USB_SafeState_Path path) { return Cmd("Enabling_HS_Lines", F_DATALINES, 0x08, path); }
        public bool Switch_LSADC_Ch8_Path_Between_PortA_TxRx_And_DpCurrent(bool dpCurrent = false) { return Cmd("Switch_LSADC_Ch8_Path", F_DATALINES, 0x09, dpCurrent); }
        #endregion

        #region E-loads (family A2)
        public bool SetEloadIndexToFwHandel(bool enable) { return Cmd("SetEloadIndexToFwHandel", F_ELOAD, 0x01, enable); }
        /// <summary>
        /// A2 02 [e-load] [start mA] [step mA] [max mA] [limit] [step ms] [mode] [loops] [option]
        /// [VCONN loading] [recover mA] [slew] [dwell ms]: load stepped up until the source folds back.
        /// </summary>
        public bool ConfigLoadUptoCurrentFoldbackInGen2(C2EloadInd eload, double startCurrent_mA, int stepCurrent_mA, double maxCurrent_mA, double limit, int stepTime_ms,
                                                        EloadMode mode, int loopCount, bool option = false, VCONNLoading vconnLoading = VCONNLoading.NO_CHANGE,
                                                        double recoverCurrent_mA = 0, double slew = 0, int dwell_ms = 0)
        {
            return Cmd("ConfigLoadUptoCurrentFoldback", F_ELOAD, 0x02, eload, (int)startCurrent_mA, stepCurrent_mA, (int)maxCurrent_mA, (int)limit, stepTime_ms,
                       mode, (byte)loopCount, option, vconnLoading, (int)recoverCurrent_mA, (int)slew, dwell_ms);
        }
        /// <summary>The same on the port A VBUS e-load.</summary>
        public bool ConfigLoadUptoCurrentFoldback(double startCurrent_mA, int stepCurrent_mA, double maxCurrent_mA, double limit, int stepTime_ms,
                                                  EloadMode mode, int loopCount, bool option = false, VCONNLoading vconnLoading = VCONNLoading.NO_CHANGE,
                                                  double recoverCurrent_mA = 0, double slew = 0, int dwell_ms = 0)
        {
            return ConfigLoadUptoCurrentFoldbackInGen2(C2EloadInd.PORTA, startCurrent_mA, stepCurrent_mA, maxCurrent_mA, limit, stepTime_ms, mode, loopCount, option, vconnLoading, recoverCurrent_mA, slew, dwell_ms);
        }
        /// <summary>Query 23: current, voltage and time (mA, mV, ms LE16) where the last foldback sweep stopped; zeros when unanswered.</summary>
        public bool ReadFoldbackCurrent(out double current, out double voltage, out double timeout)
        {
            byte[] a = Ask("ReadFoldbackCurrent", Q_FOLDBACK);
            current = a == null ? 0 : (a[0] | a[1] << 8) / 1000.0;
            voltage = a == null ? 0 : (a[2] | a[3] << 8) / 1000.0;
            timeout = a == null ? 0 : (a[4] | a[5] << 8);
            return a != null;
        }
        public bool SwitchtoCRMode(bool enable, double LoadPower) { return Cmd("SwitchtoCRMode", F_ELOAD, 0x03, enable, Milli(LoadPower)); }
        public bool StopLoadCurrentInCRMode() { return Cmd("StopLoadCurrentInCRMode", F_ELOAD, 0x04); }
        public bool ConfigureBaseCurrenttoLoad(bool enable, double current = 0) { return Cmd("ConfigureBaseCurrenttoLoad", F_ELOAD, 0x05, enable, Milli(current)); }
        public bool enable_Disable_external_Eload(bool enable) { return Cmd("enable_Disable_external_Eload", F_ELOAD, 0x06, enable); }
        public bool SelectEloadComPort_Port1() { return Cmd("SelectEloadComPort_Port1", F_ELOAD, 0x07, (byte)1); }
        public bool SelectEloadComPort_Port2() { return Cmd("SelectEloadComPort_Port2", F_ELOAD, 0x07, (byte)2); }
        public bool SetOverCurrentProtection(bool enable, bool latch, double current) { return Cmd("SetOverCurrentProtection", F_ELOAD, 0x08, enable, latch, Milli(current)); }
        public bool EnableResistance(bool r1, bool r2, bool r3, bool r4) { return Cmd("EnableResistance", F_ELOAD, 0x09, r1, r2, r3, r4); }
        #endregion

        #region VCONN, tester supply and CC line (family A3)
        /// <summary>A3 01 [mV] [3 V tester] [port]: tester VCONN supply.</summary>
        public bool SetVCONN_Voltage(double VconnVotage, bool testerType, int port = 1) { return Cmd("SetVCONN_Voltage", F_SUPPLY, 0x01, Milli(VconnVotage), testerType, (byte)port); }
        public bool SetVConnVoltage(double voltage) { return SetVCONN_Voltage(voltage, false); }
        /// <summary>A3 02 [mV] [limit mA] [tester type] [channel] [port] [validate] [apply timer] [sub ticks]: the same on C2 Gen2 boards.</summary>
        public bool SetTesterVCONNVoltageForGen2(double VconnVotage, double crntLimit = 0, int testerType = 0, int channel = 0, int port = 0, int validate = 0, int applytimer = 0, bool issubticks = false)
        {
            return Cmd("SetTesterVCONNVoltageForGen2", F_SUPPLY, 0x02, Milli(VconnVotage), Milli(crntLimit), (byte)testerType, (byte)channel, (byte)port, (byte)validate, (byte)applytimer, issubticks);
        }
        public bool ConfigureTesterVCONN(bool enable) { return Cmd("ConfigureTesterVCONN", F_SUPPLY, 0x03, enable); }
        public bool ConfigureVCONNSupplyWhilePDC(bool enable) { return Cmd("ConfigureVCONNSupplyWhilePDC", F_SUPPLY, 0x04, enable); }
        public bool ConfigureTesterDualRolePower(bool enable) { return Cmd("ConfigureTesterDualRolePower", F_SUPPLY, 0x05, enable); }
        public bool SetTesterRd(bool enable) { return Cmd("SetTesterRd", F_SUPPLY, 0x06, enable); }
        public bool SetTesterPDCVoltage(bool enable, double voltage) { return Cmd("SetTesterPDCVoltage", F_SUPPLY, 0x07, enable, Milli(voltage)); }
        public bool Config_CC_Line_Resistor(bool isCC1, bool isPullUp, TypeCPinTerminations resistorValue) { return Cmd("Config_CC_Line_Resistor", F_SUPPLY, 0x08, isCC1, isPullUp, resistorValue); }
        public bool CC_Line_Voltage_Swing(CC_Line_Voltage_Level level) { return Cmd("CC_Line_Voltage_Swing", F_SUPPLY, 0x09, level); }
        public bool config_CCline_Orientation() { return Cmd("config_CCline_Orientation", F_SUPPLY, 0x0A); }
        public bool FSM_State(FSMState state) { return Cmd("FSM_State", F_SUPPLY, 0x0B, state); }
        public bool Switch_VbusVoltage_Bet_LSADC0_LSADC_2(bool toLsadc2) { return Cmd("Switch_VbusVoltage_Bet_LSADC0_LSADC_2", F_SUPPLY, 0x0C, toLsadc2); }
        /// <summary>A3 0D: the tester reports the active CC line (cable orientation) in the capture; also as a message-group step.</summary>
        public bool GetActiveCCLineDetails() { return Cmd("GetActiveCCLineDetails", F_SUPPLY, 0x0D); }
        /// <summary>Query 20: the active CC line, 1 or 2; 0 when the tester does not answer.</summary>
        public int GetCCLineActive()
        {
            byte[] a = Ask("GetCCLineActive", Q_CC_LINE);
            return a == null ? 0 : a[0];
        }
        #endregion

        #region Noise (family A4)
        public bool Set_NoiseGroup_G1(NoiseEnum group, double refVoltage) { return Cmd("Set_NoiseGroup_G1", F_NOISE, 0x01, group, Milli(refVoltage)); }
        public bool Set_NoiseGroup_G2(NoiseEnum group, double refVoltage, int count750k, int count5M) { return Cmd("Set_NoiseGroup_G2", F_NOISE, 0x02, group, Milli(refVoltage), count750k, count5M); }
        public bool Set_NoiseBusIdle(NoiseEnum busIdle) { return Cmd("Set_NoiseBusIdle", F_NOISE, 0x03, busIdle); }
        public bool Set_NoiseDACData(double amplitude, double refVoltage, NoiseEnum noise, bool varRes = false) { return Cmd("Set_NoiseDACData", F_NOISE, 0x04, Milli(amplitude), Milli(refVoltage), noise, varRes); }
        public bool Set_NoiseVarRes(NoiseEnum level) { return Cmd("Set_NoiseVarRes", F_NOISE, 0x05, level); }
        public bool DisableGroupNoise() { return Cmd("DisableGroupNoise", F_NOISE, 0x06); }
        public bool DisableBusIdleNoise(bool gen2) { return Cmd("DisableBusIdleNoise", F_NOISE, 0x07, gen2); }
        public bool EnableGen2RxNoise(NoiseEnum noise) { return Cmd("EnableGen2RxNoise", F_NOISE, 0x08, noise); }
        public bool DisableGen2() { return Cmd("DisableGen2", F_NOISE, 0x09); }
        public bool NoiseGrpSelection(bool level7) { return Cmd("NoiseGrpSelection", F_NOISE, 0x0A, level7); }
        #endregion

        #region Protocol timing and responses (family A5)
        /// <summary>
        /// A5 01 [PS_RDY type] [ignore count] [ignore message] [ignore time ms] [delay on] [apply]
        /// [packet time ms]: how the tester sends or holds back PS_RDY.
        /// </summary>
        public bool Config_PS_RDY(PS_RDY_Type type, bool ignore_count = false, bool ignore_message = false, uint ignore_timeMs = 0, bool delayEnable = false, bool apply = false, uint pkttime = 0)
        {
            return Cmd("Config_PS_RDY", F_PROTOCOL, 0x01, type, ignore_count, ignore_message, (int)ignore_timeMs, delayEnable, apply, (int)pkttime);
        }
        public bool ConfigureResponseDelay(MsgType msgType, VDM_CMD vdmCmd, VDM_CMD_Type vdmType, bool enable, int delay_ms) { return Cmd("ConfigureResponseDelay", F_PROTOCOL, 0x02, msgType, vdmCmd, vdmType, enable, delay_ms); }
        public bool ConfigureTimeDelay_RetryCntAndInitiateDRswap(int tDRSwapInit, int intDRSwapRetrCnt, bool IsResponseWaitReq) { return Cmd("InitiateDRswap", F_PROTOCOL, 0x03, tDRSwapInit, (byte)intDRSwapRetrCnt, IsResponseWaitReq); }
        public bool ConfigureTimeDelay_RetryCntAndInitiatePRswap(int tPRSwapInit, int intPRSwapRetrCnt, bool IsResponseWaitReq) { return Cmd("InitiatePRswap", F_PROTOCOL, 0x04, tPRSwapInit, (byte)intPRSwapRetrCnt, IsResponseWaitReq); }
        public bool ConfigureTimestampInsertion(int interval) { return Cmd("ConfigureTimestampInsertion", F_PROTOCOL, 0x05, interval); }
        public bool Config_tDebounceDelay(int delay_ms) { return Cmd("Config_tDebounceDelay", F_PROTOCOL, 0x06, delay_ms); }
        public bool Configure_Preamble(bool enable, bool truncate, int bits, bool normal) { return Cmd("Configure_Preamble", F_PROTOCOL, 0x07, enable, truncate, (byte)bits, normal); }
        public bool Config_Bit_Rate_Difference(bool zeroOrMax, bool maximum) { return Cmd("Config_Bit_Rate_Difference", F_PROTOCOL, 0x08, zeroOrMax, maximum); }
        public bool packet_Error_masking() { return Cmd("packet_Error_masking", F_PROTOCOL, 0x09); }
        public bool ResetAllGcrcDelay_DisbleFeature() { return Cmd("ResetAllGcrcDelay_DisbleFeature", F_PROTOCOL, 0x0A); }
        public bool Enable_Disable_SinkTxOK(bool enable) { return Cmd("Enable_Disable_SinkTxOK", F_PROTOCOL, 0x0B, enable); }
        public bool SptVbusDropInterupt(bool enable) { return Cmd("SptVbusDropInterupt", F_PROTOCOL, 0x0C, enable); }
        public bool EnableAssertionForVbusDrop(bool enable, double voltage) { return Cmd("EnableAssertionForVbusDrop", F_PROTOCOL, 0x0D, enable, Milli(voltage)); }
        /// <summary>A5 0E [count] [PDO bytes...] [object position LE32] [start index LE32] [option] [flags] [on] [response]: the Source_Capabilities the tester answers Get_Source_Cap with.</summary>
        public bool Configure_GetSrcCap_ResponseNew(int count, byte[] pdoBytes, uint objectPosition, uint startIndex, int option, int flags, bool enable, bool respond)
        {
            return Cmd("Configure_GetSrcCap_ResponseNew", F_PROTOCOL, 0x0E, (byte)count, pdoBytes, objectPosition, startIndex, (byte)option, (byte)flags, enable, respond);
        }
        public bool Configure_GetSnkCap_Response(bool respond) { return Cmd("Configure_GetSnkCap_Response", F_PROTOCOL, 0x0F, respond); }
        /// <summary>A5 10 [mode] [keep state]: protocol reset to one of the controller modes.</summary>
        public bool C2_Protocol_Reset(ControllerConfigEnum mode, bool keepState) { return Cmd("C2_Protocol_Reset", F_PROTOCOL, 0x10, (byte)((int)mode), keepState); }
        #endregion

        #region ADCs (family A6)
        /// <summary>A6 01 [capture ms] [BDO time]: high-speed ADC capture window.</summary>
        public bool ConfigHsadc(int captureDuration_ms, int bdoTime) { return Cmd("ConfigHsadc", F_ADC, 0x01, captureDuration_ms, bdoTime); }
        public bool ConfigHsadc_SetCount(int count) { return Cmd("ConfigHsadc_SetCount", F_ADC, 0x02, count); }
        public bool DisableHsadc() { return Cmd("DisableHsadc", F_ADC, 0x03); }
        /// <summary>A6 05 [sample count LE32]: starts an HSADC capture.</summary>
        public bool StartHsadcCapture(uint sampleCount) { return Cmd("StartHsadcCapture", F_ADC, 0x05, sampleCount); }
        public bool StopHsadcCapture() { return Cmd("StopHsadcCapture", F_ADC, 0x06); }
        public bool ClearQDConfiguration() { return Cmd("ClearQDConfiguration", F_ADC, 0x07); }
        bool ConfigureLSADC(string desc, byte item, List<LSADC_Channel> channels, LSADC_SPI_CLOCK clock)
        {
            List<byte> b = new List<byte> { (byte)channels.Count };
            foreach (LSADC_Channel channel in channels)
                b.Add((byte)channel);
            return Cmd(desc, F_ADC, item, clock, b.ToArray());
        }
        /// <summary>A6 09 [SPI clock] [count] [channels]: LSADC 0 converts port A's channels of the configuration.</summary>
        public bool ConfigurePortA_LSADC0(LSADC_Configuration config, LSADC_SPI_CLOCK clock) { return ConfigureLSADC("ConfigurePortA_LSADC0", 0x09, config.PortA_Channels, clock); }
        /// <summary>A6 0A, the same for LSADC 1 and port B's channels.</summary>
        public bool ConfigurePortB_LSADC1(LSADC_Configuration config, LSADC_SPI_CLOCK clock) { return ConfigureLSADC("ConfigurePortB_LSADC1", 0x0A, config.PortB_Channels, clock); }
        /// <summary>A6 0B, the same for LSADC 2 and the D+/D- channels.</summary>
        public bool ConfigurePortA_LSADC2(LSADC_Configuration config, LSADC_SPI_CLOCK clock) { return ConfigureLSADC("ConfigurePortA_LSADC2", 0x0B, config.Dp_Dm_Channels, clock); }
        /// <summary>A6 08 [channel] [level, raw ADC counts LE32]: adds a QD channel the tester watches for that level.</summary>
        public bool AddQDConfiguration(LSADC_Channel channel, uint rawLevel) { return Cmd("AddQDConfiguration", F_ADC, 0x08, (byte)channel, rawLevel); }
        /// <summary>Query 2B: the samples of the last HSADC capture, answer [count LE16] [sample LE16...]; null when unanswered.</summary>
        public ushort[] ReadHsadcSamples()
        {
            byte[] a = Ask("ReadHsadcSamples", Q_HSADC_SAMPLES);
            if (a == null)
                return null;
            ushort[] samples = new ushort[Math.Min(a[0] | a[1] << 8, (a.Length - 2) / 2)];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (ushort)(a[2 + 2 * i] | a[3 + 2 * i] << 8);
            return samples;
        }
        public bool ConfigLSADC_StartStop(bool lsadc0, bool lsadc1, bool lsadc2) { return Cmd("ConfigLSADC_StartStop", F_ADC, 0x04, lsadc0, lsadc1, lsadc2); }

        /// <summary>
        /// Query 22: every LSADC channel with the sample time. Answer [count] then per channel
        /// [channel] [raw LE16] [time us LE32], decoded with the board calibration like ReadLSADCregisters.
        /// </summary>
        public List<LSADC_DataRead> ReadLSADCRegister_VoltageAndTimeStamp(bool withTimeStamp)
        {
            List<LSADC_DataRead> values = new List<LSADC_DataRead>();
            byte[] a = Ask("ReadLSADCRegister_VoltageAndTimeStamp", Q_LSADC_TIMESTAMP, withTimeStamp);
            if (a == null)
                return values;
            for (int i = 0, p = 1; i < a[0] && p + 7 <= a.Length; i++, p += 7)
            {
                LSADC_Channel channel = (LSADC_Channel)a[p];
                uint raw = (uint)(a[p + 1] | a[p + 2] << 8);
                LSADC_DataRead value = new LSADC_DataRead(channel, Decode(channel, raw), raw);
                value.dStTime = value.dSpTime = BitConverter.ToUInt32(a, p + 3) / 1e6;
                values.Add(value);
            }
            return values;
        }

        static double Decode(LSADC_Channel channel, uint raw)
        {
            CalibLibrary.LSADC_Channel calChannel;
            if (PD_Helper.BoardCaliData != null && Enum.TryParse(channel.DeclaredName(), out calChannel))
                return PD_Helper.BoardCaliData.DecodeADC(calChannel, (int)raw);
            return double.NaN;
        }

        /// <summary>ReadLSADCregisters with the values kept signed (negative currents not folded to their magnitude).</summary>
        public List<LSADC_DataRead> ReadLSADCregisters_withoutAbs(List<LSADC_Channel> channels)
        {
            return ReadLSADCregisters(channels);
        }
        #endregion

        #region Functional and compliance test execution (family A7)
        /// <summary>A7 01 [request bytes]: starts the functional test the request describes.</summary>
        public bool Exe_Functional_Test(byte[] testRequest) { return Cmd("Exe_Functional_Test", F_TESTEXEC, 0x01, testRequest); }
        public bool ResumeFunctionalTstExec_AftHSDataValidation(bool passed = true) { return Cmd("ResumeFunctionalTstExec", F_TESTEXEC, 0x02, passed); }
        public bool End_FunctionalTest_Execution() { return Cmd("End_FunctionalTest_Execution", F_TESTEXEC, 0x03); }
        /// <summary>Query 21: functional test status, 1 when the test finished; -1 when the tester does not answer.</summary>
        public int ReadFunctionalTestStatus()
        {
            byte[] a = Ask("ReadFunctionalTestStatus", Q_FUNCTIONAL_STATUS);
            return a == null ? -1 : a[0];
        }
        public bool Execute_RCTS_Config_API(bool testCableOrKit, USBPDDeviceType dutType) { return Cmd("Execute_RCTS_Config_API", F_TESTEXEC, 0x04, testCableOrKit, dutType); }
        public bool Execute_RCTS_Config_API(bool testCableOrKit, byte chargingType, byte chargerType, byte requestedPercent) { return Cmd("Execute_RCTS_Config_API", F_TESTEXEC, 0x05, testCableOrKit, chargingType, chargerType, requestedPercent); }
        public bool Execute_Robustness_Compliance_test(int testIndex, bool goodCrcTx) { return Cmd("Execute_Robustness_Compliance_test", F_TESTEXEC, 0x06, testIndex, goodCrcTx); }
        public bool Execute_DP_Alt_Mode_Test(int TestIndex, bool validateCfgAsserted, ComplianceTestEnum testCase) { return Cmd("Execute_DP_Alt_Mode_Test", F_TESTEXEC, 0x07, TestIndex, validateCfgAsserted, (int)testCase); }
        public bool StartPDMTestCase(int testId, USBPDDeviceType dutType, bool eprOrNonCaptive, bool activeCable) { return Cmd("StartPDMTestCase", F_TESTEXEC, 0x08, testId, dutType, eprOrNonCaptive, activeCable); }
        /// <summary>Query 26: true when the tester answers its status.</summary>
        public bool Ping_Tester_Status()
        {
            byte[] a = Ask("Ping_Tester_Status", Q_PING);
            return a != null && a[0] == 1;
        }
        /// <summary>Restarts the tester's controller firmware (A7 09); the link must be reopened after it.</summary>
        public bool Reset_Controller() { return Cmd("Reset_Controller", F_TESTEXEC, 0x09); }
        /// <summary>A7 0A [assertion mode] [index] [start/stop]: a check-ID or test start/stop marker in the tester's run (also left in m_databuffer_PDC for a message group).</summary>
        public bool Config_CheckID_Tst_St_SP(TestCaseAssertionMode mode, int index, TestStSP startStop) { return Cmd("Config_CheckID_Tst_St_SP", F_TESTEXEC, 0x0A, mode, (byte)index, startStop); }
        /// <summary>Query 29 [SVID LE16] [version] [signalling] [pin assignment]: the DP configuration VDO the tester would send; 0 when unanswered.</summary>
        public uint GetVDO_DPConfig(uint svid, uint version, uint signalling, uint pinAssignment)
        {
            byte[] a = Ask("GetVDO_DPConfig", Q_DP_CONFIG_VDO, (int)svid, (byte)version, (byte)signalling, (byte)pinAssignment);
            return a == null ? 0 : BitConverter.ToUInt32(a, 0);
        }
        #endregion

        #region VIF data (family AA)
        public bool Set_DP_Alt_Mode_VIF_Data(params byte[] vifData) { return Cmd("Set_DP_Alt_Mode_VIF_Data", F_VIF, 0x01, (byte)vifData.Length, vifData); }
        public bool VIFSrcPDOInfo(Dictionary<int, VIFComplexType> pdos) { return WritePdoInfo("VIFSrcPDOInfo", 0x02, pdos); }
        public bool VIFSnkPDOInfo(Dictionary<int, VIFComplexType> pdos) { return WritePdoInfo("VIFSnkPDOInfo", 0x03, pdos); }
        public bool PDMVIFData(Dictionary<int, VIFComplexType> pdos, bool sink) { return WritePdoInfo("PDMVIFData", (byte)(sink ? 0x05 : 0x04), pdos); }

        /// <summary>
        /// AA [item] [count] then per PDO [index] [field count] and per VIF field [field] [value LE32]
        /// (the field's SpecValue as a number, 0 when it is none).
        /// </summary>
        bool WritePdoInfo(string desc, byte item, Dictionary<int, VIFComplexType> pdos)
        {
            List<byte> b = new List<byte> { (byte)pdos.Count };
            foreach (KeyValuePair<int, VIFComplexType> pdo in pdos)
            {
                List<VIFElementType> fields = pdo.Value.VifFieldList ?? new List<VIFElementType>();
                b.Add((byte)pdo.Key);
                b.Add((byte)fields.Count);
                foreach (VIFElementType field in fields)
                {
                    uint value;
                    uint.TryParse(field.SpecValue, out value);
                    b.Add((byte)field.Enum);
                    b.AddRange(BitConverter.GetBytes(value));
                }
            }
            return Cmd(desc, F_VIF, item, b.ToArray());
        }
        #endregion

        #region Firmware update through the tester's boot loader (family A8)
        /// <summary>Query 24 [side]: the boot loader mode of one side (Get_Program_Mode value); NONE when unanswered.</summary>
        public Get_Program_Mode Get_SSBL_Program_Mode(Check_Program_Mode side)
        {
            byte[] a = Ask("Get_SSBL_Program_Mode", Q_PROGRAM_MODE, (byte)side);
            return a == null ? Get_Program_Mode.NONE : (Get_Program_Mode)a[0];
        }
        /// <summary>A8 01 [firmware] [mode]: switches that firmware between boot and program mode.</summary>
        public bool Firmware_Program_Selection(Firmware_Selection firmware, Program_Mode_Selection mode) { return Cmd("Firmware_Program_Selection", F_FIRMWARE, 0x01, firmware, mode); }
        public bool Firmware_Update_Reset(Firmware_Selection firmware) { return Cmd("Firmware_Update_Reset", F_FIRMWARE, 0x02, firmware); }
        public bool Firmware_Flash_Erase(Firmware_Selection firmware) { return Cmd("Firmware_Flash_Erase", F_FIRMWARE, 0x03, firmware); }
        /// <summary>
        /// A8 04 [firmware] [count] [data...] writes one chunk (up to 256 bytes); true when the tester
        /// then reports the chunk written (query 25 answering SSBLWriteSuccess).
        /// </summary>
        public bool Firmware_Update(List<byte> data, Firmware_Selection firmware)
        {
            if (!Cmd("Firmware_Update", F_FIRMWARE, 0x04, firmware, data.Count, data.ToArray()))
                return false;
            return Get_PPS_Eload_Update_Status(firmware) == SSBLWriteStatus.SSBLWriteSuccess;
        }
        /// <summary>Query 2A [firmware]: the boot loader version text, kept in SSBLVersion.</summary>
        public string Firmware_SSBL_Version(Firmware_Selection firmware)
        {
            byte[] a = Ask("Firmware_SSBL_Version", Q_SSBL_VERSION, firmware);
            if (a == null)
                return "";
            int end = Array.IndexOf(a, (byte)0);
            SSBLVersion = System.Text.Encoding.ASCII.GetString(a, 0, end < 0 ? a.Length : end).Trim();
            return SSBLVersion;
        }
        public string Get_PPS_SSBL_Version() { return Firmware_SSBL_Version(Firmware_Selection.PPS); }
        public string Get_Eload_SSBL_Version() { return Firmware_SSBL_Version(Firmware_Selection.Eload); }
        /// <summary>A8 05: the tester updates its pcX controller from the firmware folder it holds.</summary>
        public bool Update_PCX_Firmware() { return Cmd("Update_PCX_Firmware", F_FIRMWARE, 0x05); }
        /// <summary>Query 2C: pcX update [state] [percent] [stage]; state Unknown when unanswered.</summary>
        public PCxUpdateStatus Get_PCX_Update_Status()
        {
            byte[] a = Ask("Get_PCX_Update_Status", Q_PCX_STATUS);
            PCxUpdateStatus status = new PCxUpdateStatus { PCxState = PCxUpdateState.Unknown };
            if (a != null)
            {
                status.PCxState = (PCxUpdateState)a[0];
                status.PCxUpdatePercent = a[1];
                status.PCxUpdateStage = a[2];
            }
            return status;
        }
        /// <summary>Query 25 [firmware]: the write status of the last update of that firmware; Failed when unanswered.</summary>
        public SSBLWriteStatus Get_PPS_Eload_Update_Status(Firmware_Selection pEloadOrPps_Val)
        {
            byte[] a = Ask("Get_PPS_Eload_Update_Status", Q_UPDATE_STATUS, pEloadOrPps_Val);
            return a == null ? SSBLWriteStatus.Failed : (SSBLWriteStatus)a[0];
        }
        #endregion
    }
}
