using System;
using SelvaDex;

namespace BeltaRex.C2Gen2
{
    /// <summary>
    /// Commands of the second-generation C2 controller (real-time clock, system on-time), sent
    /// through the PD_Controller it is made with.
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
