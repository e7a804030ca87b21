using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using System.Linq;

// This class file contains the user defined classes used at the project.

namespace SelvaDex
{
    /// <summary>
    /// Class hold Packet information from Log file.
    /// </summary>
    public class PDPacketInfo
    {
        #region Global Variables

        /// <summary>
        /// Defines whether the pkt is CTRl or Data pkt
        /// </summary>
        public bool IsCtrlMsg;

        /// <summary>
        /// SOP information
        /// </summary>
        public SOP_TYPE sopType;

        /// <summary>
        /// PkT Ctrl Type
        /// </summary>
        public MsgType msgType;

        /// <summary>
        /// Data role for Command
        /// </summary>
        public PD_PORT_Type msgDataRole ;

        /// <summary>
        /// Pwr Role for Command
        /// </summary>
        public Port_Power_Role msgPwrRole;

        /// <summary>
        /// Message ID for command
        /// </summary>
        public Int32 msgID;

        /// <summary>
        /// Avg Bit Interval for a pkt - To make a 5b4b/K code
        /// </summary>
        public double dAvgBitInterval;

        /// <summary>
        /// Avg Bit Interval for a pkt - To make a 5b4b/K code
        /// </summary>
        public double dAvgBitInt32;

        /// <summary>
        /// Sample clock time for each sample - mS
        /// </summary>
        public double dSampleInterval;

        /// <summary>
        /// Total Bit Count in a pkt - To make a 5b4b/K code
        /// </summary>
        public Int32 iBitCount;

        /// <summary>
        /// Start Index - For 5b4b/K code
        /// </summary>
        public double dStartIndex;

        /// <summary>
        /// Stop Index - For 5b4b/K code
        /// </summary>
        public double dStopIndex;

        /// <summary>
        /// 16 bit control Header
        /// </summary>
        public uint Header;

        /// <summary>
        /// 16 bit control Header String
        /// </summary>
        public String HeaderStr;

        /// <summary>
        /// 32 bit list for payload
        /// </summary>
        public List<uint> PayloadList;

        /// <summary>
        /// Minimum Voltage of PD PKT
        /// </summary>
        public double VoltMinPkt;

        /// <summary>
        /// Maximum Voltage of PD PKT
        /// </summary>
        public double VoltMaxPkt;

        /// <summary>
        /// Low 20% of Max volatge and 5% of Min voltage
        /// </summary>
        public double VoltLowPkt;

        /// <summary>
        /// Low 20% of Min voltage and 5% of Max voltage
        /// </summary>
        public double VoltHighPkt;

        /// <summary>
        /// Defines the type of sub message
        /// </summary>
        public MsgTypeSec msgTypeSub;

        /// <summary>
        /// Snaps shots of Advertised PDO Voltage in pkt.
        /// </summary>
        public string PktPDOInfo;

        /// <summary>
        /// Pkt Data Rate
        /// </summary>
        public double dDataRate;

        /// <summary>
        /// Tag name to differentiate Analyser and Tester Packet
        /// </summary>
        public bool IsTesterMsg;

        /// <summary>
        /// type of Vdm command.
        /// </summary>
        public VDM_CMD vdmCmd;

        /// <summary>
        /// Type of VDM command
        /// </summary>
        public VDM_CMD_Type vdmCmdType;
        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PDPacketInfo()
        {
            // A packet is treated as a control message until it is decoded as a data message.
            this.IsCtrlMsg = true;
            this.msgType = MsgType.Unknown;
            this.msgTypeSub = MsgTypeSec.NONE;
            this.msgDataRole = PD_PORT_Type.NONE;
            this.msgPwrRole = Port_Power_Role.NONE;
            this.msgID = 0;
            this.dAvgBitInterval = 0.0;
            this.dAvgBitInt32 = 0.0;
            this.dSampleInterval = 0.0;
            this.iBitCount = 0;
            this.dStartIndex = 0.0;
            this.dStopIndex = 0.0;
            this.Header = 0;
            // "-" is shown until a real header string is decoded. Header stays 0 until then.
            this.HeaderStr = "-";
            // PayloadList starts empty rather than null, so callers can add to it or count it
            // without a null check.
            this.PayloadList = new List<uint>();
            this.sopType = SOP_TYPE.NONE;
            this.VoltMinPkt = 0.0;
            this.VoltMaxPkt = 0.0;
            this.VoltLowPkt = 0.0;
            this.VoltHighPkt = 0.0;
            this.PktPDOInfo = "";
            this.dDataRate = 0.0;
            this.IsTesterMsg = false;
            this.vdmCmd = VDM_CMD.Unknown;
            this.vdmCmdType = VDM_CMD_Type.UNKNOWN;
        }
        
    }

    /// <summary>
    /// Sampling settings for PD capture on CC1 and CC2. The default constructor means "no
    /// sampling".
    /// </summary>
    public class ConfigSampling
    {
        #region Global Variables

        /// <summary>
        /// Defines whether PD sampling is required
        /// </summary>
        public bool IsSamplingRequired;

        /// <summary>
        /// No of Channels Configured
        /// </summary>
        public Byte No_Of_Channels_Config;

        /// <summary>
        /// Defines the sampling offset across the CC1 and CC2 - in usec.
        /// </summary>
        public UInt32 SamplingOffset;

        /// <summary>
        /// clear PD Sampling
        /// </summary>
        public bool ClearSampling;

        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ConfigSampling()
        {
            this.IsSamplingRequired = false;
            this.No_Of_Channels_Config = 0;
            this.SamplingOffset = 0;
            this.ClearSampling = false;
        }

        /// <summary>
        /// Constructor for Sampling Config - Start PD
        /// </summary>
        /// <param name="NoOfChannels"> Defines either 1 (CC1 or CC2 or old) or 2 channel (CC1 and CC2 or new)for sampling</param>
        /// <param name="Offset">Defines the offset for two channel PD sampling</param>
        public ConfigSampling(Int32 NoOfChannels, UInt32 Offset)
        {
            // Sampling is marked as required whenever this constructor is used. ClearSampling is
            // left at its default of false.
            this.IsSamplingRequired = true;
            // The cast keeps only the low byte of NoOfChannels, so a value over 255 wraps around;
            // for example 257 becomes 1. The parameter notes expect 1 or 2.
            this.No_Of_Channels_Config = (byte)NoOfChannels;
            this.SamplingOffset = Offset;
        }
    }

    /// <summary>
    ///  General license info for C2, each license has a license type
    /// </summary>
    public class C2LicenseMod
    {
        /// <summary>
        /// Module type of hardware license
        /// </summary>
        public C2_hardwareLicense moduleType = C2_hardwareLicense.LSADC;

        /// <summary>
        /// Type of license for the hardware module. Stated in LicenseType
        /// </summary>
        public LicenseType licType = LicenseType.None;

        /// <summary>
        ///  Constructor for C2LicenseMod. 
        /// </summary>
        /// <param name="mod"> module type of hardware license </param>
        /// <param name="type"> type of license of module</param>
        public C2LicenseMod(C2_hardwareLicense mod, LicenseType type)
        {
            this.moduleType = mod;
            this.licType = type;
        }

       
    }

    /// <summary>
    /// Overall license information provided from HLOS
    /// </summary>
    public class C2LicenseInfo
    {
        /// <summary>
        /// list of hardware license
        /// </summary>
        public Dictionary<C2_hardwareLicense, C2LicenseMod> LicenseList = new Dictionary<C2_hardwareLicense, C2LicenseMod>();

        /// <summary>
        /// starting date from which GCT tool is used if type is demo
        /// </summary>
        public DateTime LicStartDate = new DateTime();

        /// <summary>
        /// stop date until which GCT tool can be used if type is demo
        /// </summary>
        public DateTime LicStopDate = new DateTime();

        /// <summary>
        /// constructor for C2LicenseInfor, loads the module license info
        /// </summary>
        public C2LicenseInfo()
        {
            // The constructor fills LicenseList straight away. Calling InitLicense again on the
            // same object would throw on the duplicate keys.
            this.InitLicense();
        }
        

        /// <summary>
        /// initializes license. All details are defaulted for the license and their dates
        /// </summary>
        public void InitLicense()
        {
            foreach (int val in Enum.GetValues(typeof(C2_hardwareLicense)).Cast<int>().Distinct())
            {
                C2_hardwareLicense mod = (C2_hardwareLicense)val;

                // Every module except these four is registered with no licence. Those four are
                // never put in LicenseList, so lookups for them fall through to the defaults below
                // until AddLicenseMod adds them.
                if (mod != C2_hardwareLicense.LSADC &&
                    mod != C2_hardwareLicense.ELOAD &&
                    mod != C2_hardwareLicense.HSADC &&
                    mod != C2_hardwareLicense.DAC4IN1)
                    this.AddLicenseMod(mod, new C2LicenseMod(mod, LicenseType.None));
            }
        }

        /// <summary>
        /// add license with license type
        /// </summary>
        /// <param name="licType"></param>
        /// <param name="licMod"></param>
        public void AddLicenseMod(C2_hardwareLicense licType, C2LicenseMod licMod)
        {
            // Dictionary.Add throws on a duplicate key, so adding a module that InitLicense
            // already registered fails. Use UpdateLicenseMod to change an existing entry.
            this.LicenseList.Add(licType, licMod);
        }

        /// <summary>
        /// return license module given the license type. 
        /// It returns a N/A if given license type is not available
        /// </summary>
        /// <param name="licMod"></param>
        /// <returns></returns>
        public C2LicenseMod GetLicenseMod(C2_hardwareLicense licMod)
        {
            C2LicenseMod mod = new C2LicenseMod(C2_hardwareLicense.LSADC, LicenseType.None);
            if (this.LicenseList.ContainsKey(licMod))
                mod = this.LicenseList[licMod];
            return mod;
        }

        /// <summary>
        /// provides license status given the license type. 
        /// returns true if license is enchelon license or demo license
        /// returns false otherwise or if the license type is not available
        /// </summary>
        /// <param name="licMod"></param>
        /// <returns></returns>
        public bool GetLicenseStatus(C2_hardwareLicense licMod)
        {
            bool retVal = false;
            if (this.LicenseList.ContainsKey(licMod))
            {
                // Only Enchelon and Demo count as licensed. Every other LicenseType gives false,
                // and so does a module missing from the list.
                if (this.LicenseList[licMod].licType == LicenseType.Enchelon)
                    retVal = true;
                if (this.LicenseList[licMod].licType == LicenseType.Demo)
                    retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// updates license module with the given license type
        /// </summary>
        /// <param name="licMod"></param>
        /// <param name="type"></param>
        public void UpdateLicenseMod(C2_hardwareLicense licMod, LicenseType type)
        {
            try
            {
                // A module that is not in LicenseList is ignored without any error. This never
                // adds a new entry.
                if (this.LicenseList.ContainsKey(licMod))
                    this.LicenseList[licMod].licType = type;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// updates starting date of when GCT tool can be used if type is demo.
        /// </summary>
        /// <param name="Date"></param>
        /// <param name="Month"></param>
        /// <param name="Year"></param>
        public void UpdateStartDate(int Date, int Month, int Year)
        {
            try
            {
                // A zero year is taken as "no date sent" and leaves LicStartDate unchanged. An
                // impossible date, such as month 13 or 30 February, makes the DateTime constructor
                // throw, the catch swallows it, and the old value is kept.
                if (Year != 0)
                    this.LicStartDate = new DateTime(Year, Month, Date);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// updates stop date of when GCT tool can be used if type is demo.
        /// </summary>
        /// <param name="Date"></param>
        /// <param name="Month"></param>
        /// <param name="Year"></param>
        public void UpdateStopDate(int Date, int Month, int Year)
        {
            try
            {
                // Same rule as the start date. Because Year 0 and bad dates are both ignored,
                // LicStopDate can stay at the DateTime default (1 January 0001) if no valid date
                // ever arrives.
                if (Year != 0)
                    this.LicStopDate = new DateTime(Year, Month, Date);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// default the license back to N/A from the HLOS sent values
        /// </summary>
        public void ResetLicense()
        {
            // This resets the licence type only. LicStartDate and LicStopDate keep their values.
            foreach (KeyValuePair<C2_hardwareLicense, C2LicenseMod> lic in this.LicenseList)
            {
                lic.Value.licType = LicenseType.None;
            }
        }

        /// <summary>
        /// updates the demo license based on starting and stopping dates.
        /// </summary>
        public void UpdateDemoLicense()
        {
            foreach (KeyValuePair<C2_hardwareLicense, C2LicenseMod> lic in this.LicenseList)
            {
                // Only Demo entries are looked at. Enchelon and None are never changed here.
                if (lic.Value.licType == LicenseType.Demo)
                {
                    //first defaults to N/A
                    lic.Value.licType = LicenseType.None;
                    // Local time is compared with LicStopDate. A DateTime built from day, month
                    // and year has a time of midnight, so the demo ends at the start of the stop
                    // day, not the end of it. For example, with stop date 10/06 and now 09/06
                    // 23:59, the result is Demo; at 10/06 00:00 it is None.
                    DateTime present = DateTime.Now;
                    // LicStartDate plays no part in this check. Only the stop date decides expiry,
                    // and it is only checked when this method is called.
                    int val = DateTime.Compare(present,
                              this.LicStopDate);

                    //if present date is grater than stopping date, leave as N/A unless user
                    //enters chnages state from GConfigurator
                    if (val < 0)
                        lic.Value.licType = LicenseType.Demo;
                    else
                        lic.Value.licType = LicenseType.None;
                }
            }
        }
    }

    /// <summary>
    /// CX DDR DATA with ADC data details
    /// </summary>
    public class LSADC_DataRead
    {
        public List<uint> rawValues;
        public List<double> dVoltValues;
        //ADC channel of LSADC
        public LSADC_Channel m_Channel = LSADC_Channel.VBUS_PORTA;

        //current value of LSADC in Decimal
        public double dValue = 0.0;

        //current value of LSADC in raw value
        public uint uiRawVal = 0;

        //Minimum Voltage of LSADC value
        public double dminVolt = 0.0;

        //Maximum Voltage of LSADC value
        public double dmaxVolt = 0.0;

        //Time at which DDR start was sent
        public double dStTime = 0.0;

        //Time at which DDR stop was sent
        public double dSpTime = 0.0;

        /// <summary>
        /// The start and stop times default to 0.0 when a single reading is logged without DDR
        /// timing. dminVolt and dmaxVolt stay at 0.0 until a caller sets them.
        /// </summary>
        public LSADC_DataRead(LSADC_Channel chnl, double dval, uint raw, double ulStartTime = 0.0, double ulStopTime = 0.0)
        {
            this.m_Channel = chnl;
            this.dValue = dval;
            this.uiRawVal = raw;
            this.dStTime = ulStartTime;
            this.dSpTime = ulStopTime;
            // The lists start empty and are never null. rawValues and dVoltValues are separate
            // from the single reading held in dValue and uiRawVal.
            this.rawValues = new List<uint>();
            this.dVoltValues = new List<double>();
        }
    }

    /// <summary>
    /// One eload setup passed to the hardware. By default the eload is turned off on hard reset,
    /// attach or detach, and 100 percent of the sink current is used.
    /// </summary>
    public class EloadConfig
    {
        #region Global_Variables

        /// <summary>
        /// Selects the Eload 
        /// </summary>
        public C2EloadInd eloadInd = C2EloadInd.PortA_VBUS;

        /// <summary>
        /// Mode of Eload
        /// </summary>
        public EloadMode Eloadmode = EloadMode.CC_Mode;

        /// <summary>
        /// Current Value to be Programmed
        /// </summary>
        public double dEloadValue = 0.0;

        /// <summary>
        /// Boolean vlaue where the firmware handling is required
        /// </summary>
        public bool IsFW_handle_Enable = false;

        /// <summary>
        /// Boolean value where the firmware handling is required for disabling CC loading channel
        /// </summary>
        public bool IsFW_handle_Disable = false;

        /// <summary>
        /// Percentage of sink current
        /// </summary>
        public int iPercentSnkCrnt = 100;

        /// <summary>
        /// vconn loading configuration
        /// </summary>
        public VCONNLoading vconnldg= VCONNLoading.Disable_VCONN;

        /// <summary>
        /// boolean value whether the Eload is turned off on HR / attach / detach.
        /// </summary>
        public bool bTurnOffEloadWhenHR_Att_Det = true;

        #endregion

        /// <summary>
        /// Constructor definition 
        /// </summary>
        /// <param name="elodind"></param>
        /// <param name="elodmod"></param>
        /// <param name="dval"></param>
        /// <param name="Isfwhandle_Enable"></param>
        /// <param name="percentsink"></param>
        /// <param name="turnOffEloadWhenHR_Att_Det"></param>
        /// <param name="vConnLoad"></param>
        /// <param name="Isfwhandle_Disable"></param>
        public EloadConfig(C2EloadInd elodind, EloadMode elodmod, double dval, bool Isfwhandle_Enable,
                           int percentsink, bool turnOffEloadWhenHR_Att_Det = true ,VCONNLoading vConnLoad = VCONNLoading.Disable_VCONN,
                            bool Isfwhandle_Disable = false)
        {
            this.eloadInd = elodind;
            this.Eloadmode = elodmod;
            this.dEloadValue = dval;
            this.IsFW_handle_Enable = Isfwhandle_Enable;
            this.IsFW_handle_Disable = Isfwhandle_Disable;
            // Stored exactly as given. There is no check that the value lies from 0 to 100.
            this.iPercentSnkCrnt = percentsink;
            this.bTurnOffEloadWhenHR_Att_Det = turnOffEloadWhenHR_Att_Det;
            // For either VCONN eload the loading is forced to VCONN_TO_CC2, and the vConnLoad
            // argument is ignored. The first test uses the parameter and the second uses the
            // field; both hold the same value at this point.
            if (elodind == C2EloadInd.PortA_VCONN || this.eloadInd == C2EloadInd.PortB_VCONN)
            {
                vconnldg = VCONNLoading.VCONN_TO_CC2;
            }
            // In the NTC application the caller's vConnLoad always wins, even over the
            // VCONN_TO_CC2 set just above. For a VBUS eload in NTC, a caller that leaves the
            // default gets Disable_VCONN.
            if (FWAppObj.FWHost.ApplicationType == AppType.NTC)
            {
                vconnldg = vConnLoad;
            }
        }

        /// <summary>
        /// Whole sink current (100%), eload turned off on HR / attach / detach; the VCONN loading is
        /// LoadType while VConnEnable is set, else Disable_VCONN.
        /// </summary>
        public EloadConfig(C2EloadInd elodind, EloadMode elodmod, double dval, bool Isfwhandle_Enable, bool VConnEnable, VCONNLoading LoadType)
            : this(elodind, elodmod, dval, Isfwhandle_Enable, 100, true, VConnEnable ? LoadType : VCONNLoading.Disable_VCONN)
        {
        }
    }

    /// <summary>
    /// A holder for one HSADC reading. The blank constructor leaves RawData null and the numbers at
    /// 0.
    /// </summary>
    public class HSADC_DataRead
    {
        /// <summary>
        /// Property to set and get ADC value of HSADC
        /// </summary>
        public ushort ADCValue { get; set; }

        /// <summary>
        /// Property to set and get selected channel of HSADC
        /// </summary>
        public int ChannelSelectHSADC { get; set; }

        /// <summary>
        /// Property to set and get raw data of HSADC
        /// </summary>
        public byte[] RawData { get; set; }

        /// <summary>
        /// blank constructor for HSADC data read
        /// </summary>
        public HSADC_DataRead() { }
    }
}
