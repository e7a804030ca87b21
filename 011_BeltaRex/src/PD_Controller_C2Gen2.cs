using System;
using SelvaDex;
using NorveVo;

namespace BeltaRex.C2Gen2
{
    /// <summary>
    /// Commands of the second-generation C2 controller (real-time clock, system on-time, CC
    /// capacitive load, MFi load profiles, EPR, e-load limits, temperature, VCONN switches, PDM
    /// tests), sent through the PD_Controller it is made with. The Gen2 settings are configuration
    /// writes D5 00 A9 [item] [arguments] (PD_Controller family F_GEN2, see BrivatraEthernetLink_C2).
    /// </summary>
    public class PD_Controller_C2Gen2
    {
        const byte CMD_SET_RTC = 0x73;
        const byte CMD_SYSTEM_ON_TIME = 0x74;
        const byte QUERY_RTC = 0x08;
        readonly PD_Controller m_Controller;

        public PD_Controller_C2Gen2(PD_Controller controller)
        {
            m_Controller = controller;
        }

        bool Gen2(string desc, byte item, params byte[] args)
        {
            byte[] wBuffer = new byte[args.Length + 2];
            wBuffer[0] = PD_Controller.F_GEN2;
            wBuffer[1] = item;
            args.CopyTo(wBuffer, 2);
            return m_Controller.WriteReg(PD_Controller.DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, desc);
        }

        static byte Flag(bool b) { return (byte)(b ? 1 : 0); }

        /// <summary>A9 01 [on]: switches the capacitive load on the CC line.</summary>
        public bool SetCCCapLoad(bool enable) { return Gen2("SetCCCapLoad", 0x01, Flag(enable)); }
        /// <summary>A9 02: the tester tells the DP application it is active (HPD polling starts).</summary>
        public bool SendDPApplicationActiveCommand() { return Gen2("SendDPApplicationActiveCommand", 0x02); }
        /// <summary>A9 03 [channel]: e-load channel of the MFi load profile.</summary>
        public bool SetMFiConfigControl(int channel) { return Gen2("SetMFiConfigControl", 0x03, (byte)channel); }
        /// <summary>A9 04 [step] [current mA LE32] [duration LE32]: one step of the MFi load profile.</summary>
        public bool SetMFiCurrentConfigurationl(int step, uint current_mA, uint duration)
        {
            byte[] c = BitConverter.GetBytes(current_mA), d = BitConverter.GetBytes(duration);
            return Gen2("SetMFiCurrentConfigurationl", 0x04, (byte)step, c[0], c[1], c[2], c[3], d[0], d[1], d[2], d[3]);
        }
        /// <summary>A9 05 [state]: readies or runs the MFi load profile.</summary>
        public bool SetMFiExecution(ExecutionState state) { return Gen2("SetMFiExecution", 0x05, (byte)state); }
        /// <summary>A9 06: the tester sends EPR_Mode (exit).</summary>
        public bool SendEPRExitMessage() { return Gen2("SendEPRExitMessage", 0x06); }
        /// <summary>A9 07 [EPR flags] [on].</summary>
        public bool EPRConfiguration(EPRConfig config, bool enable) { return Gen2("EPRConfiguration", 0x07, (byte)config, Flag(enable)); }
        /// <summary>A9 08: stops the firmware's own test-execution streamer.</summary>
        public bool DisableFWExecuteStreamer() { return Gen2("DisableFWExecuteStreamer", 0x08); }

        bool EloadLimit(string desc, byte item, uint minVolt_mV, uint maxVolt_mV, uint maxCurrent_mA, bool setMinVolt, bool setMaxVolt, bool setMaxCurrent, Error_Clear clear, ControllerPort port)
        {
            return Gen2(desc, item, (byte)minVolt_mV, (byte)(minVolt_mV >> 8), (byte)maxVolt_mV, (byte)(maxVolt_mV >> 8), (byte)maxCurrent_mA, (byte)(maxCurrent_mA >> 8),
                        Flag(setMinVolt), Flag(setMaxVolt), Flag(setMaxCurrent), (byte)clear, (byte)port);
        }
        /// <summary>
        /// A9 09 [min mV LE16] [max mV LE16] [max current mA LE16] [set min] [set max] [set current]
        /// [error clear] [port]: VBUS e-load protection limits.
        /// </summary>
        public bool SetEloadVBUSLimit(uint minVoltLimit, uint maxVoltLimit, uint maxCurLimit, bool isSetMinVolt, bool isSetMaxVolt, bool isSetMaxCur, Error_Clear error_Clear, ControllerPort port = ControllerPort.Port_A)
        {
            return EloadLimit("SetEloadVBUSLimit", 0x09, minVoltLimit, maxVoltLimit, maxCurLimit, isSetMinVolt, isSetMaxVolt, isSetMaxCur, error_Clear, port);
        }
        /// <summary>A9 0A, the same for the VCONN e-load.</summary>
        public bool SetEloadVCONNLimit(uint minVoltLimit, uint maxVoltLimit, uint maxCurLimit, bool isSetMinVolt, bool isSetMaxVolt, bool isSetMaxCur, Error_Clear error_Clear, ControllerPort port = ControllerPort.Port_A)
        {
            return EloadLimit("SetEloadVCONNLimit", 0x0A, minVoltLimit, maxVoltLimit, maxCurLimit, isSetMinVolt, isSetMaxVolt, isSetMaxCur, error_Clear, port);
        }
        /// <summary>A9 0B [on]: periodic temperature and error reporting.</summary>
        public bool ConfigTemperature(bool enable) { return Gen2("ConfigTemperature", 0x0B, Flag(enable)); }
        /// <summary>
        /// Query 27 [port]: error flags and temperatures as Rev3Helper.DecodeTemperatureData reads
        /// them (bytes 0-17); an empty buffer of that size when the tester does not answer.
        /// </summary>
        public byte[] ReadTemperature(CommunicationPORT port)
        {
            byte[] answer = new byte[1024];
            byte[] result = new byte[18];
            if (m_Controller.WriteReg(PD_Controller.DEST_RUNTIME, 0x00, new byte[] { PD_Controller.Q_TEMPERATURE, (byte)port }, 2, "ReadTemperature")
                && m_Controller.ReadReg(ref answer, "ReadTemperature"))
                Array.Copy(answer, result, result.Length);
            return result;
        }
        /// <summary>
        /// Query 28: state of the running PDM test, answer [status] [code] [ADC data index LE32];
        /// Unknown when the tester does not answer.
        /// </summary>
        public bool PDMTestCaseStatus(out PDMTestExecutionStatus status, out int statusCode, out long dataIndex)
        {
            byte[] answer = new byte[1024];
            status = PDMTestExecutionStatus.Unknown;
            statusCode = 0;
            dataIndex = 0;
            if (!m_Controller.WriteReg(PD_Controller.DEST_RUNTIME, 0x00, new byte[] { PD_Controller.Q_PDM_STATUS }, 1, "PDMTestCaseStatus")
                || !m_Controller.ReadReg(ref answer, "PDMTestCaseStatus"))
                return false;
            status = (PDMTestExecutionStatus)answer[0];
            statusCode = answer[1];
            dataIndex = BitConverter.ToUInt32(answer, 2);
            return true;
        }
        /// <summary>A9 0C [channel]: VCONN sense switch (which CC pin VCONN is measured on).</summary>
        public bool SetVCONNSenseSwitch(int channel) { return Gen2("SetVCONNSenseSwitch", 0x0C, (byte)channel); }
        /// <summary>A9 0D [channel]: VCONN power switch (which CC pin VCONN is supplied on).</summary>
        public bool SetVCONNPowerSwitch(int channel) { return Gen2("SetVCONNPowerSwitch", 0x0D, (byte)channel); }
        /// <summary>A9 0E [software config] [count] [RDO LE32...]: the tester sends this EPR_Request.</summary>
        public bool SendEPRRequestMessage(RequestMessage request, bool isSWConfig)
        {
            System.Collections.Generic.List<byte> args = new System.Collections.Generic.List<byte> { Flag(isSWConfig), (byte)request.m_ReqMsgPowerDataObject.Count };
            foreach (uint dataObject in request.m_ReqMsgPowerDataObject)
                args.AddRange(BitConverter.GetBytes(dataObject));
            return Gen2("SendEPRRequestMessage", 0x0E, args.ToArray());
        }
        /// <summary>A9 0F: runs the receiver interference rejection sweep in the tester's shortened form.</summary>
        public bool TestCaseOptimization_Receiver_Interference_Rejection() { return Gen2("TestCaseOptimization_Receiver_Interference_Rejection", 0x0F); }

        /// <summary>A9 10 [on]: EPR mode of the tester (it enters or leaves EPR mode with its partner).</summary>
        public bool SendEPRMode(bool enable) { return Gen2("SendEPRMode", 0x10, Flag(enable)); }

        bool EPRDataObjects(string desc, byte item, System.Collections.Generic.IEnumerable<byte> head, System.Collections.Generic.List<uint> dataObjects)
        {
            System.Collections.Generic.List<byte> args = new System.Collections.Generic.List<byte>(head) { (byte)dataObjects.Count };
            foreach (uint dataObject in dataObjects)
                args.AddRange(BitConverter.GetBytes(dataObject));
            return Gen2(desc, item, args.ToArray());
        }
        /// <summary>A9 11 [on] [count] [PDO LE32...]: the tester's EPR_Source_Capabilities.</summary>
        public bool EPRSourceConfiguration(bool enable, SourceCapability sourceCapability)
        {
            return EPRDataObjects("EPRSourceConfiguration", 0x11, new[] { Flag(enable) }, sourceCapability.GetByteData());
        }
        /// <summary>A9 12 [on] [count] [PDO LE32...]: the tester's EPR_Sink_Capabilities.</summary>
        public bool EPRSinkConfiguration(bool enable, SinkCapability sinkCapability)
        {
            return EPRDataObjects("EPRSinkConfiguration", 0x12, new[] { Flag(enable) }, sinkCapability.GetByteData());
        }
        /// <summary>A9 13 [configuration] [on] [PDO number] [count] [RDO LE32...]: the EPR_Request the tester (as sink) makes.</summary>
        public bool EPRRequestMessage(EPRReqConfiguration configuration, bool enable, int pdoNumber, RequestMessage request)
        {
            return EPRDataObjects("EPRRequestMessage", 0x13, new[] { (byte)configuration, Flag(enable), (byte)pdoNumber }, request.m_ReqMsgPowerDataObject);
        }

        static byte[] Channels(System.Collections.Generic.List<AppFrameWork.C2Gen2_LSADC_Channel> channels)
        {
            System.Collections.Generic.List<byte> b = new System.Collections.Generic.List<byte> { (byte)channels.Count };
            foreach (AppFrameWork.C2Gen2_LSADC_Channel channel in channels)
                b.Add((byte)channel);
            return b.ToArray();
        }
        /// <summary>A9 14 [ADC] [SPI clock] [count] [channels]: the channels one LSADC of the Gen2 board converts.</summary>
        public bool ConfigureLSADC(System.Collections.Generic.List<AppFrameWork.C2Gen2_LSADC_Channel> channels, LSADC_SPI_CLOCK clock, int adcIndex)
        {
            System.Collections.Generic.List<byte> args = new System.Collections.Generic.List<byte> { (byte)adcIndex, (byte)clock };
            args.AddRange(Channels(channels));
            return Gen2("ConfigureLSADC", 0x14, args.ToArray());
        }
        /// <summary>A9 15 [ADC] [samples per second LE32]: sample rate of one LSADC.</summary>
        public bool ConfigureSampleRate(int adcIndex, int sampleRate)
        {
            byte[] r = BitConverter.GetBytes(sampleRate);
            return Gen2("ConfigureSampleRate", 0x15, (byte)adcIndex, r[0], r[1], r[2], r[3]);
        }
        /// <summary>A9 16 [count] [channels]: the channels whose samples the sub-sampler thins out.</summary>
        public bool EnableSubSamplerForLSADCs(System.Collections.Generic.List<AppFrameWork.C2Gen2_LSADC_Channel> channels)
        {
            return Gen2("EnableSubSamplerForLSADCs", 0x16, Channels(channels));
        }

        /// <summary>Asks the controller to add its running time to the equipment on-time it keeps.</summary>
        public bool SystemOnTimeUpdate()
        {
            return m_Controller.WriteReg(PD_Controller.DEST_CONFIG, 0x00, new byte[] { CMD_SYSTEM_ON_TIME }, 1, "SystemOnTimeUpdate");
        }

        /// <summary>
        /// Reads the controller clock: answer [seconds] [minutes] [hours] [weekday, Sunday = 1]
        /// [date] [month] [year LE16]. An unanswered read gives a clock of zeros.
        /// </summary>
        public RealTimeClock GetRTCvdpwr()
        {
            RealTimeClock rtc = new RealTimeClock();
            byte[] answer = new byte[1024];
            if (m_Controller.WriteReg(PD_Controller.DEST_RUNTIME, 0x00, new byte[] { QUERY_RTC }, 1, "GetRTCvdpwr")
                && m_Controller.ReadReg(ref answer, "GetRTCvdpwr"))
            {
                rtc.Seconds = answer[0];
                rtc.Minutes = answer[1];
                rtc.Hours = answer[2];
                rtc.Day = (Days)answer[3];
                rtc.Date = answer[4];
                rtc.Month = answer[5];
                rtc.Year = answer[6] | (answer[7] << 8);
            }
            return rtc;
        }

        /// <summary>Sets the controller clock from the PC clock: 73 [fields as GetRTCvdpwr answers them]; unset parts are sent as 0xFF.</summary>
        public bool SetRTC_VDPWR(bool setDate, bool setTime)
        {
            DateTime now = DateTime.Now;
            byte[] wBuffer = new byte[]
            {
                CMD_SET_RTC,
                setTime ? (byte)now.Second : (byte)0xFF, setTime ? (byte)now.Minute : (byte)0xFF, setTime ? (byte)now.Hour : (byte)0xFF,
                setDate ? (byte)((int)now.DayOfWeek + 1) : (byte)0xFF, setDate ? (byte)now.Day : (byte)0xFF, setDate ? (byte)now.Month : (byte)0xFF,
                setDate ? (byte)now.Year : (byte)0xFF, setDate ? (byte)(now.Year >> 8) : (byte)0xFF
            };
            return m_Controller.WriteReg(PD_Controller.DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, "SetRTC_VDPWR");
        }
    }
}
