/*
 * Holds plain settings objects for the USB PD module. The first describes a request: PDO index,
 * currents, voltage, flags and message category. The second describes a capture and picks its
 * units from the ADC channel. The third pairs a temperature with a protocol index. These objects
 * only carry the values that their constructors and public fields set.
 */
using System;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule
{
    public class Configure_PDC
    {
        public uint PDOIndex = 1;
        public double OperCurrent = 0.5;
        public double MaxCurrent = 0.5;
        public double dVoltage = 5;
        public bool IsAPDO_Req = false;
        public bool setGivebackflag = false;
        public bool setCapMismatchbit = false;
        public bool SetUnchunkedExtnSupp = true;
        public MsgType msgCategory = MsgType.PD;
        /// <summary>
        /// Sets the same values as the field initializers, so only msg changes anything.
        /// Configure_PDC(uint) chains through this() and so ends with MsgType.PD.
        /// </summary>
        public Configure_PDC(MsgType msg = MsgType.PD)
        {
            PDOIndex = 1;
            OperCurrent = 0.5;
            MaxCurrent = 0.5;
            dVoltage = 5;
            msgCategory = msg;
        }
        /// <summary>
        /// Every caller of this constructor gets MsgType.Programmable_PD instead of PD, including
        /// the three-double constructor that chains to it.
        /// </summary>
        public Configure_PDC(uint pdind, double opercrnt, double dmaxcrnt, double dvolt = 5)
        {
            PDOIndex = pdind;
            OperCurrent = opercrnt;
            MaxCurrent = dmaxcrnt;
            dVoltage = dvolt;
            msgCategory = MsgType.Programmable_PD;
        }






        /// <summary>
        /// Request of the given PDO index; the other fields keep their defaults.
        /// </summary>
        public Configure_PDC(uint pdind) : this()
        {
            PDOIndex = pdind;
        }

        /// <summary>
        /// Request by voltage and current (index 1); the power given is not kept.
        /// </summary>
        public Configure_PDC(double voltage, double current, double pwr) : this(1, current, current, voltage)
        {
        }
        /// <summary>
        /// Field initializers run before this body, so this constructor still gets index 1,
        /// currents 0.5, voltage 5 and MsgType.PD.
        /// </summary>
        public Configure_PDC(bool unchunkedextened)
        {
            SetUnchunkedExtnSupp = unchunkedextened;
        }
    }
    public class CapturesData
    {
        public string m_Filename = "";
        public string m_FileNameHeading = "";
        public LSADC_Channel m_channel = LSADC_Channel.Invalid_Channel;
        public int m_ChannelInd = 0;
        public Units m_units = Units.SPC;
        /// <summary>
        /// m_ChannelInd is never set here and stays 0.
        /// </summary>
        public CapturesData(string filnm, LSADC_Channel chnl, string filenamehding = "")
        {
            m_Filename = filnm;
            m_channel = chnl;
            // Only the six listed channels switch to Amp. Every other channel, Invalid_Channel
            // included, keeps the default SPC.
            switch (chnl)
            {
                case LSADC_Channel.ADC_S2_Channel0_IVBUS:
                case LSADC_Channel.ADC_S2_Channel2_IVBUS:
                case LSADC_Channel.ADC_S2_Channel1_IVBUS:
                case LSADC_Channel.ADC_S2_Channel8_IVBUS:
                case LSADC_Channel.ADC_S2_Channel10_TVBUS:
                case LSADC_Channel.ADC_S2_Channel11_TVBUS:
                    m_units = Units.Amp;
                    break;

            }
            m_FileNameHeading = filenamehding;
        }
    }

    public class TempWidIndex
    {
        public double Temperature = 0;
        public int protocolIndex = 0;
        public TempWidIndex(double Temp , int ProtocolIndex)
        {
            try {
                this.Temperature = Temp;
                protocolIndex = ProtocolIndex;
            } catch (Exception ex) {
            }
        }
    }
}
