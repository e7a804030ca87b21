/*
 * Describes one voltage check on a low-speed ADC channel: the channel, an optional time window,
 * the minimum and maximum limits, how samples are judged (funVoltValidationParam) and the
 * PDSecTest that receives the outcome.
 */
using AppFrameWork;
using TestCaseHelper;
using USB_PDModule;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    ///  Voltparams Class for validating Voltage.
    /// </summary>
    class VoltageParameters
    {
        /// <summary>
        /// Both constructors assign this field, so AD_CH_38 never survives construction.
        /// </summary>
        public LSADC_Channel lsadcChannel = LSADC_Channel.AD_CH_38;

        /// <summary>
        /// Start offset and length of the window in seconds; the untimed constructor leaves both at
        /// 0.
        /// </summary>
        public double dStartTime_Offset_Sec = 0;
        public double dTimeInterval_Sec = 0;

        public double dMinVolt = 0;
        public double dMaxVolt = 0;
        public double MaxOffset = 0;

        public Functional_Volt_Validation funVoltValidationParam = Functional_Volt_Validation.NONE;

        public PDSecTest objSecTstRes = null;

        public bool bIsTesterVoltValidation = false;
        public bool bIsRisingEdge = false;

        /// <summary>
        ///  Voltparams Class for validating Voltage.
        /// </summary>
        public VoltageParameters(LSADC_Channel lsadcCh, PDSecTest objSecTest, double dStTime_Offset_Sec, double dTimeInt_Sec, double dMinV, double dmaxV,
                                     bool bRisingEdg = false, Functional_Volt_Validation funVoltVal = Functional_Volt_Validation.AVG, bool isTesterVltVaildation = false)
        {
            // Timed form: when left out, the rising-edge flag is false, the method is AVG and
            // tester validation is false.
            this.lsadcChannel = lsadcCh;
            this.dStartTime_Offset_Sec = dStTime_Offset_Sec;
            this.dTimeInterval_Sec = dTimeInt_Sec;
            this.dMinVolt = dMinV;
            this.dMaxVolt = dmaxV;
            this.funVoltValidationParam = funVoltVal;
            this.objSecTstRes = objSecTest;
            this.bIsTesterVoltValidation = isTesterVltVaildation;
            this.bIsRisingEdge = bRisingEdg;
        }

        /// <summary>
        ///  Voltparams Class for validating Voltage.
        /// </summary>
        public VoltageParameters(LSADC_Channel lsadcCh, PDSecTest objSecTest, double dMinV, double dmaxV, Functional_Volt_Validation funVoltVal = Functional_Volt_Validation.AVG, double maxOffset_A_V = 0)
        {
            // Untimed form: offset, interval and both flags keep their field defaults, and
            // MaxOffset comes from maxOffset_A_V.
            this.lsadcChannel = lsadcCh;
            this.dMinVolt = dMinV;
            this.dMaxVolt = dmaxV;
            this.funVoltValidationParam = funVoltVal;
            this.objSecTstRes = objSecTest;
            this.MaxOffset = maxOffset_A_V;
        }
    }
}
