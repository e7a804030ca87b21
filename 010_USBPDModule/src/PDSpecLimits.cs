/*
 * Collects timing, voltage, current and tolerance limits as public static and const members of one
 * class, with small static helpers that turn a nominal voltage or current into a pass window and a
 * wider warning window. The window helpers return their results through out parameters, and most
 * of them round to three decimals. Names and trailing comments mix seconds, milliseconds and
 * microseconds, so a caller must use the unit that a name or comment gives. Several static fields
 * are computed from other members when the type initialises, and one property queries a component
 * model every time it is read.
 */
using System;
using AppFrameWork;
using CalibLibrary;
using SelvaDex;
using System.Runtime.CompilerServices;
using USB_PDModule;

namespace USB_PDModule
{
    /// <summary>
    /// Every member is static or const. Static fields can be reassigned at run time, and every
    /// reader then sees the new value. Const values are compiled into each caller, so changing one
    /// means rebuilding the code that uses it.
    /// </summary>
    public class PDSpecLimits
    {
        public static double tEnterEPR_Min = 0.450;
        public static double tEnterEPR_nom = 0.500;
        public static double tEnterEPR_Max = 0.550;
        public static double tSinkEPRKeepAlive_min = 0.25;
        public static double tSinkEPRKeepAlive_max = 0.5;
        /// <summary>
        /// These uint fields cannot hold fractions or negative values, unlike the double fields
        /// around them.
        /// </summary>
        public static uint tTypeCSendSourceCap_Min = 100;
        public static uint tTypeCSendSourceCap_Max = 200;
        public static uint tSenderResponse_Min = 27;
        public static double tSenderResponse_Min_Sec_PD3 = 0.027;
        public static double tSenderResponse_Max_Sec_PD3 = 0.050;
        public static double tSenderResponse_Min_Sec_PD2 = 0.024;
        public static double tSenderResponse_Max_Sec_PD2 = 0.030;
        public static double tCTSSenderResponse_Max_Sec = 0.050;
        public static uint tSoftReset_Max = 15; //ms
        public static uint tSourceCap_After_SoftReset = 310; //ms 25ms(Cable Discovery timer max value) + 5 ms (HardReset) + 275 ms (SrcOn max limit) +5ms(tpps_source min and it cannot be part of delay(i.e dly).
        public static double tFirstSourceCap_Max = 0.25; // Sec.
        public const double tTypeCSinkWaitCap_Max = 0.62; // Sec.
        public const double tTypeCSinkWaitCap_Min = 0.31;  // Sec.
        public const double tTestSrcCapTimer_Max = 0.2011; // Sec. (Test Sprc Timeout - 201 ms)
        public const double tTestSrcCapTimer_Min = 0.1009; // Sec. (Test Sprc Timeout- 101 ms)
        /// <summary>
        /// Each paired _Min/_Max field forms a closed range. For vSafe0V that range is 0.0 to 0.8
        /// V, and the offset pair further down widens it.
        /// </summary>
        public static double vSafe0V_Min = 0.0;
        public static double vSafe0V_Max = 0.8;
        public static double vSafe5V_Min = 4.75;
        public static double vSafe5V_Max = 5.5;
        public static double vconnSafe5V_Min = 4.25;
        public static double vconnSafe5V_Max = 5.5;
        public static double vconnSafePower_Min = 1.45;
        public static double vconnSafePower_Max = 1.55;
        public static double tSafe0V_Max = 0.650;
        public static double tSafe5V_Max = 0.275;
        public static double vTermVolt_Min = 0.25; //volts
        public static double vTermVolt_Max = 2.45; //volts
        /// <summary>
        /// This is the same 24 to 30 window as tSenderResponse_Min/Max_Sec_PD2 above, held in
        /// milliseconds instead of seconds. The two pairs are independent fields, so editing one
        /// does not update the other.
        /// </summary>
        public static double tVDMSenderResponse_Min = 24; // ms
        public static double tVDMSenderResponse_Max = 30;  // ms
        public static double tCtsSrcAccept_Max_PD2 = 22.76;  // ms
        public static double tCtsSrcAccept_Max_PD3 = 25.76; // ms
        public static double tCtsSnkRequest_Max_PD2 = 22.26;   // ms
        public static double tCtsSnkRequest_Max_PD3 = 25.26;  // ms
        public static uint tReceiverResponse_Max = 15; // ms
        public static uint tReceiverResponse = 13; // ms
        public static double tDRSwapHardReset_InSec = 0.015; // Sec
        public const double tReceive_Min = 0.900; // Sec.
        public const double tReceive_Max = 1.100; // Sec.
        public const double tSrcFRSwapInSec = 0.00015; // Sec
        public const double tProtErrSoftReset_Max = 0.015; // Sec
        public const double tFRSwapRx_Max = 50.0E-6; // Sec
        public const double tFRSwapRx_Min = 30.0E-6; // Sec
        public const double tFRSwapInitInmS = 15.0; //mS
        public const double tFRSwapInitInS = 0.015; //Sec
        public const double tFRSwapCompleteInS = 0.015; //Sec
        public const double tFRSwap5V = 0.015; //Sec
        public const double tErrorRecoveryDetectTime_ms = 15.0; //ms
        public const double tErrRecoveryDetInSec = 0.015; // Sec
        public const uint tEPRSourceCableDiscovery = 2;  // Sec
        public const uint tEnterEPR_Nom = 500; // ms
        public const double tRetry_PD3 = 0.195; // Sec
        public const double tRetry_PD2 = 0.075; // Sec
        /// <summary>
        /// Per its comment, adding this to tReceive_Max gives 1.100 + 0.975 = 2.075 s. The PD2
        /// value on the next line gives 1.100 + 0.855 = 1.955 s.
        /// </summary>
        public const double tCRCReceive = 0.975; // added to tReceive_Max for the retry period
        public const double tRetryConsumer_2_0 = 0.855; // added to tReceive_Max for the PD2 retry period
        public const double tSinkDisconnect = 15; // ms
        public const double tDRSwapWait = 100; // ms
        public const double tDiscoverIdentity_min = 40; // ms
        public const double tDiscoverIdentity_Max = 50; // ms
        public const uint tCapabilitiesMismatchResponse_InSec = 2; // Sec
        public static double dcSRC_DRP_Min = 0.30;
        public static double dcSRC_DRP_Max = 0.70;
        public const double CC_Voltage_Def_USB_Min = 0.25;
        public static uint PDTestPdcTxTimer = 3000;
        public static double pSnkSusp_mW = 25; // mW
        /// <summary>
        /// The fractional maxima in this group are double, because a uint could not hold 0.035 or
        /// 0.65.
        /// </summary>
        public static uint uiTVConnON_min_sec = 0; // Sec
        public static uint uiTVConnON_max_sec = 2; // Sec
        public static uint uiTVConnOFF_min_sec = 0; // Sec
        public static double uiTVConnOFF_max_sec = 0.035; // Sec
        public static uint uiTVBusOFF_min_sec = 0; // Sec
        public static double uiTVBusOFF_max_sec = 0.65; // Sec
        public static uint tCCDebounce_Min_ms = 100; // ms
        public static uint uiTDrpTry_min_ms = 75; // ms
        public static uint tPSSourceOn_SPR_Min = 390; // ms
        public static uint tPSSourceOn_SPR_Max = 480; // ms
        /// <summary>
        /// Computed once, at type initialisation, as 480 × USB_PDModuleC2.MilliSecondToSecond.
        /// Static initialisers run in textual order, so tPSSourceOn_SPR_Max must stay declared
        /// above this line; otherwise it would still read 0 here. Reassigning tPSSourceOn_SPR_Max
        /// later does not update this field.
        /// </summary>
        public static double tSource_ps_on_timer_max = tPSSourceOn_SPR_Max * USB_PDModuleC2.MilliSecondToSecond; // Sec
        /// <summary>
        /// Holds the same 1000 as the static Thousand field further down. This one is const, so it
        /// can also feed other const expressions.
        /// </summary>
        public const double nSecToMilliSec = 1000.0; // Sec to ms
        public static uint tChunkingNotSupported_Max = 50;// ms
        public static uint tChunkingNotSupported_Min = 40;// ms

        public static double zOPEN = 126e3;
        public static double zSBUTermination = 950e3;
        /// <summary>
        /// The pairs from here down to tTryTimeout hold whole milliseconds as int, except tVBUSOFF,
        /// which is double. The 275 ms in tVBUSON_Max equals tSafe5V_Max above, which holds 0.275
        /// in seconds.
        /// </summary>
        public static int tVBUSON_Min = 0; // ms
        public static int tVBUSON_Max = 275; // ms
        public static double tVBUSOFF_Min = 0; // ms
        public static double tVBUSOFF_Max = 650; // ms
        public static int tVCONNON_Min = 0; // ms
        public static int tVCONNON_Max = 2; // ms
        public static int tVCONNON_PA_Min = 0; // ms
        public static int tVCONNON_PA_Max = 100; // ms
        public static int tVCONNOFF_Min = 0; // ms
        public static int tVCONNOFF_Max = 35; // ms
        public static int tVCONNSourceOn = 50; // ms
        public static int tSinkAdj_Max = 60; // ms
        public static int tDRP_Min = 50; // ms
        public static int tDRP_Max = 100; // ms
        public static int tDRPTransition_Min = 0; // ms
        public static int tDRPTransition_Max = 1; // ms
        public static int tDRPTry_Min = 75; // ms
        public static int tDRPTry_Max = 150; // ms
        public static int tDRPTryWait_Min = 400; // ms
        public static int tDRPTryWait_Max = 800; // ms
        public static int tTryTimeout_Min = 550; // ms
        public static int tTryTimeout_Max = 1100; // ms
        //CC Signaling
        public static int tCCDebounce_Min = 100; // ms
        public static int tCCDebounce_Max = 200; // ms
        public static int tPDDebounce_Min = 10; // ms
        public static int tPDDebounce_Max = 20; // ms
        public static int tTryCCDebounce_Min = 10; // ms
        public static int tTryCCDebounce_Max = 20; // ms
        /// <summary>
        /// Scaled at type initialisation, so unlike the int millisecond pairs around it, this pair
        /// carries the seconds value its InSec suffix names.
        /// </summary>
        public  static double tErrorRecovery_MinInSec = 25*USB_PDModuleC2.MilliSecondToSecond; //25 ms.
        public  static double tErrorRecovery_MaxInSec = 240 * USB_PDModuleC2.MilliSecondToSecond;// 240 ms
        public static int tRpValueChange_NotBMCIdle_Min = 10; // ms
        public static int tRpValueChange_NotBMCIdle_Max = 20; // ms
        public static int tRpValueChange_BMCIdle_Min = 0; // ms
        public static int tRpValueChange_BMCIdle_Max = 5; // ms
        //Source CC Termination
        public static double vRa_Default_Min = 0.0;
        public static double vRa_Default_Max = 0.15;
        public static double vRa_Default_Threshold = 0.2;
        public static double vRd_Default_Min = 0.25;
        public static double vRd_Default_Max = 1.5;
        public static double vRd_Default_Threshold = 1.6;
        public static double vOPEN_Default = 1.65;
        public static double vRa_1_5A5V_Min = 0.0;
        public static double vRa_1_5A5V_Max = 0.35; // ref DFP to Rd short dut test
        public static double vRa_1_5A5V_Threshold = 0.4;
        public static double vRd_1_5A5V_Min = 0.45;  //UFP Test Condition: L3T5.3 || Old: 0.55 (Value 0.055 in spec got modified as part of recent errata)
        public static double vRd_1_5A5V_Max = 1.5;
        public static double vRd_1_5A5V_Threshold = 1.6;
        public static double vOPEN_1_5A5V = 1.65;
        public static double vRa_3A5V_Min = 0.0;
        public static double vRa_3A5V_Max = 0.75;
        public static double vRa_3A5V_Threshold = 0.8;
        public static double vRd_3A5V_Min = 0.85;//UFP Test Condition: L3T5.3
        public static double vRd_3A5V_Max = 2.45;
        public static double vRd_3A5V_Threshold = 2.6;
        public static double vOPEN_3A5V = 2.75;
        //Sink CC Termination
        public static double vRaSnk_Min = -0.25;
        public static double vRaSnk_Max = 0.15;
        public static double vRaSnk_Threshold = 0.2;
        public static double vRaSnkConnect_Min = 0.25;
        public static double vRaSnkConnect_Max = 2.04;
        public static double vRaSnkUSB_Min = 0.25;
        public static double vRaSnkUSB_Max = 0.61;
        public static double vRaSnkUSB_Threshold = 0.66;
        public static double vRaSnk_1_5_Min = 0.7;
        public static double vRaSnk_1_5_Max = 1.16;
        public static double vRaSnk_1_5_Threshold = 1.23;
        public static double vRaSnkConnect_3_Min = 1.31;
        public static double vRaSnkConnect_3_Max = 2.04;        
        public static double Sink_Voltage_Detection_Min = -0.25;
        public static double Sink_Voltage_Detection_Max = 2.34;
        
        /// <summary>
        /// Wider than vSafe0V_Min/Max (0.0 to 0.8 V) on both sides, giving -0.02 to 1 V.
        /// </summary>
        public static double vSafe0VMaxWithOffset = 1;
        public static double vSafe0VMinWithOffset = -0.02;

        public static double TesterRegressionOffsetVolt = 0.2;  //0.2V extra volt on top of the min/max limit
        public static double TesterRegressionInterval = 0.005;  //5mVolts

        //PPS limits
        public static double vPpsSlewPos = 30;
        public static double tPpsTransient = 0.05;
        public static double tPpsCLCVTransient = 0.025;
        public static double tPpsSrcTransSmall = 0.025;
        public static double tPpsSrcTransLarge = 0.275;
        /// <summary>
        /// Small-step bounds are symmetric around zero: ±0.5 V for PPS here and ±1.0 V for AVS
        /// below.
        /// </summary>
        public static double vPpsSmallStep_Min = -0.5;
        public static double vPpsSmallStep_Max = 0.5;

        public static double vAvsSmallStep_Min = -1.0;
        public static double vAvsSmallStep_Max = 1.0;
        public static double tAvsSrcTransSmall = 0.05;
        public static double tAvsSrcTransLarge = 0.7;
        public static double vVCONNValid_Min = 3;
        public static double vVCONNValid_Max = 5.5;
        public static double VConn_Min_V = 3;
        public static double VConn_Max_V = 5.5;
        /// <summary>
        /// Computed once, at type initialisation, from VConn_Min_V and VConn_Max_V just above: 3 -
        /// 0.25 = 2.75 V and 5.5 + 0.25 = 5.75 V. If those were declared below, this would start
        /// from 0. Reassigning them later does not change these two fields.
        /// </summary>
        public static double vVconn_Min_With_OffSet = VConn_Min_V - 0.25;
        public static double vVconn_Max_With_OffSet = VConn_Max_V + 0.25;

        public static int tAMETimeout_ms = 1000;
        public static double tCtsInfinite = 5 ; //Sec
        public static double tCtsInfinite_InSec = 5.0; //5Sec
        public static double tCtsErrorRecovery_InSec = 0.015; //15mSec
        public static double tDataResetFailUFP_Max_InSec = 0.55;
        public static double Thousand = 1000;
        public static double vCCLine_Max_Voltage = 5.5;

        public static double default_USB_Min_Curr_amp = 0.0;
        public static double default_USB_Max_Curr_amp = 0.025;
        public static double dUSB_2_0_Current_Max_Amp = 0.5;
        public static double dUSB_3_0_Current_Max_Amp = 0.9;
        public static double dBC_1_2_MaxCurrent = 0.1;
        public static double rd1_5_Max_Curr_amp = 1.5;
        public static double rd3_Max_Curr_amp = 3.0;
        /// <summary>
        /// A const cannot hold a run-time value, so USB_PDModuleC2.MilliSecondToSecond must itself
        /// be a constant for this line, tSwapSourceStart and tTransmit_Max_InSec to compile.
        /// </summary>
        public const double tBISTContModeTimer_Min_InSec = 30 * USB_PDModuleC2.MilliSecondToSecond;// 30ms.
        public const double tBISTContModeTimer_Max_InSec = 60 * USB_PDModuleC2.MilliSecondToSecond;// 60ms.
        public const double vPktPeakVolt_Min = 0.9;
        public const double vPktPeakVolt_Max = 1.5;
        public const double SlewRateVolt_mV = 30; // mV
        public const double SPR_AVS_MinVolt = 9; // V
        public static double tDetach_ms = 20;
        public static double tTransmit_Max_us = 195;
        public static double tSrcTransReqMax_SPR_ms = 325;
        public static double tSrcTransReqMax_EPR_ms = 760;

        public static double vRaReconnect_V = 0.8; // 800 mV
        public static double tVCONNSourceDischarge_Min_InSec = 0.16;
        public static double tVCONNSourceDischarge_Max_InSec = 0.24;
        public static double tVconnzero_Max_InSec = 0.125;
        public static double tDataResetFail_Min_InSec = 0.2;    //tDataResetFail Min
        public static double tDataResetFail_Max_InSec = 0.25;   //tDataResetFail Max
        public static double tVconnReapplied_Min_ms = 10;
        public static double tVconnReapplied_Max_ms = 20;
        public static double tVconnReapplied_Max_Sec = 0.020;
        public static double tDataReset_Min_ms = 200;
        public static double tDataReset_Max_ms = 250;
        public static double tVconnSourceOnMax_ms = 50;
        //Added for Discover Identity Retry Count and Soft Reset
        public static int nDiscoverIdentityCount = 20; //Should be minimum 20 times.
        public static int nRetryCount_2_0 = 3; //default 3
        public static int nRetryCount_3_0 = 2; //default 2
        public static int nBusyCount = 5;

        //Added for USB4 Test Cases
        public static double tSinkTx_Min_ms = 16;
        public static double tSinkTx_Max_ms = 20;
        public static double tSrcHoldsBus_ms = 50;
        public static double tSrcHoldsBus_InSec = 0.05;
        public static double tSinkDelay_ms = 5;
        public static int tVCONNSourceOff = 25;
        /// <summary>
        /// This source keep-alive window, 0.75 to 1.0 s, lies above the sink keep-alive window of
        /// 0.25 to 0.5 s near the top of the class.
        /// </summary>
        public static double tSourceEPRKeepAliveMinSec = 0.75;
        public static double tSourceEPRKeepAliveMaxSec = 1.0;
        public static double tVconnValid_InSec = 5 * USB_PDModuleC2.MilliSecondToSecond;// 5 ms.
        public static double tProtErrHardReset_ms = 15;
        public const double tProtErrHardResetInSec = 0.015;
        public static double tEnterUSBWait_InSec = 0.1;
        public static double tPPSRequest = 10.0;

        public static double tUSB4Timeout_InSec = 1.0;
        public static double tVCONNStable = 0.05; // Section 13.3.8.2 of USB-PD Spec
        public static double tVconnOn = 2 * USB_PDModuleC2.MilliSecondToSecond; //2ms
        public static double tRaReconnect = 20 * USB_PDModuleC2.MilliSecondToSecond; // 20ms
        public static double tVCONNSourceTimeout_Min = 100; //100ms
        public static double tVCONNSourceTimeout_Max = 200; //200ms
        public static double tHardReset = 5;
        public const double Rdcp_dat = 200; // ohm
        public static double tSendHardResetMax_ms = 0.015;
        public static double tEnterUSB = 500;
        /// <summary>
        /// Copies tEnterUSB (500) when the type initialises. tEnterUSB must stay declared above
        /// this line, and reassigning it afterwards leaves this field at the old value.
        /// </summary>
        public static double tCtsAfterLastPoint = tEnterUSB; //Ref: RDO - 5.7.3
        public static double NonVGA_UFP_U_VbusPD_DP_Snk_VBUS_Max_Pwr = 0.25; //180+75
        public static double NonVGA_UFP_U_VbusPD_DP_Snk_VCONN_Max_Pwr = 0.075;
        public static double VGA_UFP_U_VbusPD_DP_Snk_VBUS_Max_Pwr = 0.5; //425+75
        public static double VGA_UFP_U_VbusPD_DP_Snk_VCONN_Max_Pwr = 0.075; //425+75
        public static double NonVGA_UFP_U_VPD_DP_Snk_VCONN_Max_Pwr = 0.35; //180+75+75 = 330
        public static double VGA_UFP_U_VPD_DP_Snk_VPD_VCONN_Max_Pwr = 0.75; // D1 Test Condition: L3T5.17

        public static double tAttentionToDPConfigure_InSec = 0.5; // 500 [ms] max

		//EPR Tolerances
        public static double C2_EPR_Tolerance_Power = 0.0001;
        public static double C2_EPR_Tolerance_Voltage = 0.020; // 20mV.
        public static double C2_EPR_Tolerance_Current = 0.02;
        public static double C2_EPR_Vconn_Power_HW_Offset = 0.100; // 100 mW.

        //Normal PPS Tolerances
        public static double C2_Tolerance_Power = 0.0009;
        public static double C2_Tolerance_Voltage = 0.03; // 30mV.
        public static double C2_Tolerance_Current = 0.03;
        public static double C2_Vconn_Power_HW_Offset = 0.25; // 250 mW.

        /// <summary>
        /// Builds a ±5 % window around the nominal voltage, rounded to three decimals. The warning
        /// pair widens that window by warningLimitPerc percentage points; dividing by 100.0 keeps
        /// this step in floating point. Example: 5 V with 2 gives limits 4.75/5.25 and warnings
        /// 4.65/5.35. Zero makes the warnings equal the limits, and a negative value narrows them.
        /// </summary>
        public static void iOperatingVolt(double voltageVlts, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc)
        {
            minLimit = Math.Round((voltageVlts * 0.95), 3);
            maxLimit = Math.Round((voltageVlts * 1.05), 3);
            minWarningLimit = Math.Round((voltageVlts * (0.95 - warningLimitPerc / 100.0)), 3);
            maxWarningLimit = Math.Round((voltageVlts * (1.05 + warningLimitPerc / 100.0)), 3);
        }

        /// <summary>
        /// Same arithmetic as iOperatingVolt, but warningLimitPerc defaults to 0. A caller that
        /// omits it gets warnings equal to the limits, so 9 V gives 8.55 to 9.45 for both pairs.
        /// </summary>
        public static void vPpsNew(double voltageVlts, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc = 0)
        {
            minLimit = Math.Round((voltageVlts * 0.95), 3);
            maxLimit = Math.Round((voltageVlts * 1.05), 3);
            minWarningLimit = Math.Round((voltageVlts * (0.95 - warningLimitPerc / 100.0)), 3);
            maxWarningLimit = Math.Round((voltageVlts * (1.05 + warningLimitPerc / 100.0)), 3);
        }

        /// <summary>
        /// Uses an absolute offset of Min_Vc_Valid_Cur_A (0.1) instead of a percentage, and scales
        /// only that offset by (100 + warningLimitPerc) % for the warning pair. Example: 5 V with
        /// 10 gives limits 4.9/5.1 and warnings 4.89/5.11. At -100 the warning pair collapses onto
        /// the nominal value.
        /// </summary>
        public static void vPpsValid(double voltageVlts, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc)
        {
            minLimit = Math.Round((voltageVlts - Min_Vc_Valid_Cur_A), 3);
            maxLimit = Math.Round((voltageVlts + Min_Vc_Valid_Cur_A), 3);
            minWarningLimit = Math.Round((voltageVlts - (Min_Vc_Valid_Cur_A * ((100 + warningLimitPerc) * (0.01)))), 3);
            maxWarningLimit = Math.Round((voltageVlts + (Min_Vc_Valid_Cur_A * ((100 + warningLimitPerc) * (0.01)))), 3);
        }

        /// <summary>
        /// Applies the ±5 % window plus the fixed 0.1 offset, so 5 V with 0 gives 4.65/5.35.
        /// warningLimitPerc widens only the percentage part: with 2 the warnings are 5 × 0.93 - 0.1
        /// = 4.55 and 5 × 1.07 + 0.1 = 5.45.
        /// </summary>
        public static void vPpsCLCVTransient(double voltageVlts, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc)
        {
            minLimit = Math.Round(((voltageVlts * 0.95) - Min_Vc_Valid_Cur_A), 3);
            maxLimit = Math.Round(((voltageVlts * 1.05) + Min_Vc_Valid_Cur_A), 3);
            minWarningLimit = Math.Round((voltageVlts * (0.95 - warningLimitPerc / 100.0) - Min_Vc_Valid_Cur_A), 3);
            maxWarningLimit = Math.Round((voltageVlts * (1.05 + warningLimitPerc / 100.0)) + Min_Vc_Valid_Cur_A, 3);
        }

        /// <summary>
        /// Above 3.0 A the window is ±5 %; at or below 3.0 A it is a fixed ±0.15 A. Neither branch
        /// rounds. The branches meet at 3.0 A, where 5 % equals 0.15. Examples: 5 A gives
        /// 4.75/5.25, 2 A gives 1.85/2.15, and any input under 0.15 A gives a lower bound below
        /// zero.
        /// </summary>
        public static void iPpsCLNew(double currentAmps, out double minLimit, out double maxLimit)
        {
            if (currentAmps > 3.0)
            {
                minLimit = currentAmps * (0.95);
                maxLimit = currentAmps * (1.05);
            }
            else
            {
                minLimit = currentAmps - 0.15;
                maxLimit = currentAmps + 0.15;
            }
        }

        /// <summary>
        /// Uses a fixed ±0.5 V window, with the warning offset scaled by (100 + warningLimitPerc)
        /// %; the parameter defaults to 0. Example: 15 V with 20 gives limits 14.5/15.5 and
        /// warnings 14.4/15.6.
        /// </summary>
        public static void vAvsValid(double voltageVlts, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc = 0)
        {
            minLimit = Math.Round((voltageVlts - 0.5), 3);
            maxLimit = Math.Round((voltageVlts + 0.5), 3);
            minWarningLimit = Math.Round((voltageVlts - (0.5 * ((100 + warningLimitPerc) * (0.01)))), 3);
            maxWarningLimit = Math.Round((voltageVlts + (0.5 * ((100 + warningLimitPerc) * (0.01)))), 3);
        }

        /// <summary>
        /// Same ±5 % window and percentage-point widening as iOperatingVolt, applied to amps.
        /// Example: 3 A with 5 gives limits 2.85/3.15 and warnings 2.7/3.3, all rounded to three
        /// decimals.
        /// </summary>
        public static void iOperatingCurrent(double currentAmps, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc)
        {
            minLimit = Math.Round((currentAmps * 0.95), 3);
            maxLimit = Math.Round((currentAmps * 1.05), 3);
            minWarningLimit = Math.Round((currentAmps * (0.95 - warningLimitPerc / 100.0)), 3);
            maxWarningLimit = Math.Round((currentAmps * (1.05 + warningLimitPerc / 100.0)), 3);
        }

        /// <summary>
        /// The offset on each side is the value of CC_Voltage_Def_USB_Min (0.25), scaled by (100 +
        /// warningLimitPerc) % for the warning pair. Example: 2 A with 10 gives limits 1.75/2.25
        /// and warnings 1.725/2.275. Changing that const also moves this window.
        /// </summary>
        public static void iPpsCLTransient(double currentAmps, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc)
        {
            minLimit = Math.Round((currentAmps - CC_Voltage_Def_USB_Min), 3);
            maxLimit = Math.Round((currentAmps + CC_Voltage_Def_USB_Min), 3);
            minWarningLimit = Math.Round((currentAmps - (CC_Voltage_Def_USB_Min * ((100 + warningLimitPerc) * (0.01)))), 3);
            maxWarningLimit = Math.Round((currentAmps + (CC_Voltage_Def_USB_Min * ((100 + warningLimitPerc) * (0.01)))), 3);
        }

        /// <summary>
        /// The window is asymmetric: the lower side subtracts Min_Vc_Valid_Cur_A (0.1) and the
        /// upper side adds 0.5. For the warnings each side is scaled by (100 + warningLimitPerc) %.
        /// Example: 2 A with 10 gives limits 1.9/2.5 and warnings 1.89/2.55.
        /// </summary>
        public static void iPpsCVCLTransient(double currentAmps, out double minLimit, out double maxLimit, out double minWarningLimit, out double maxWarningLimit, int warningLimitPerc)
        {
            minLimit = Math.Round((currentAmps - Min_Vc_Valid_Cur_A), 3);
            maxLimit = Math.Round((currentAmps + 0.5), 3);
            minWarningLimit = Math.Round((currentAmps - (Min_Vc_Valid_Cur_A * ((100 + warningLimitPerc) * (0.01)))), 3);
            maxWarningLimit = Math.Round((currentAmps + (0.5 * ((100 + warningLimitPerc) * (0.01)))), 3);
        }

        //12.3.7 PPS CV/CL Transient Timing
        public static void tPpsCVCLTransient(out double minLimitSec, out double maxLimitSec)
        {
            // Takes no input and writes a fixed, unrounded window of 125 to 250 ms scaled by
            // USB_PDModuleC2.MilliSecondToSecond.
            minLimitSec = 125 * USB_PDModuleC2.MilliSecondToSecond;
            maxLimitSec = 250 * USB_PDModuleC2.MilliSecondToSecond;
        }

        //12.3.8 PPS CL Settle Time
        public static void tPpsCLSettle(out double minLimitSec, out double maxLimitSec)
        {
            // Returns the same window as tPpsCVCLTransient, but the two methods are separate, so
            // editing one does not change the other.
            minLimitSec = 125 * USB_PDModuleC2.MilliSecondToSecond; //125 ms.
            maxLimitSec = 250 * USB_PDModuleC2.MilliSecondToSecond; //250 ms.
        }

        /// <summary>
        /// The SPR transition bounds exist both in milliseconds (450 to 550) and in seconds (0.45
        /// to 0.55) further down. Editing one form does not update the other; the EPR pair covers
        /// 830 to 1020 ms.
        /// </summary>
        public static double tPSTransition_max_ms = 550;
        public static double EPR_tPSTransition_max_ms = 1020.0; //1020 ms
        public static double EPR_tPSTransition_min_ms = 830.0; //830 ms

        public static double tPSTransition_min_ms = 450;
        public static double tPSTransition_min_sec = 0.45;
        public static double tPSTransition_max_sec = 0.55;
        public static double tVDMReceiverResponse_max_ms = 15;
        public static double tVDMEnterMode_ms = 25;
        public static double tSnkNewPower = 15 * USB_PDModuleC2.MilliSecondToSecond; //15 ms.
        public static double tErrorRecovey_OCP = 1.5; //1.5 Sec.
        public static double tSinkRequest = 100; // 100 mS
        public static double tCtsWait_InSec = 1.0;
        public static int nCtsWaitCount = 20;
        /// <summary>
        /// The same 1 ms offset is held twice, once scaled to seconds and once as a plain
        /// millisecond count.
        /// </summary>
        public static double OffsetValueInSec = 1 * USB_PDModuleC2.MilliSecondToSecond;
        public static double OffsetValueInMilliSec = 1;
        public static int DP_SID = 0xff01;
        public static double Tester_Timeout_In_Sec = 1 * 1;
        public static int DP_TBTSVID = 0x8087;
        public static int DP_GRLVID = 0x227f;
        /// <summary>
        /// These three bracket a nominal value, 25 ≤ 30 ≤ 35 ms, and each is scaled at type
        /// initialisation.
        /// </summary>
        public static double tPSHardResetMin = 25.0* USB_PDModuleC2.MilliSecondToSecond; //25 ms
        public static double tPSHardReset = 30.0 * USB_PDModuleC2.MilliSecondToSecond; // 30ms
        public static double tPSHardResetMax = 35.0 * USB_PDModuleC2.MilliSecondToSecond; //35 ms
        /// <summary>
        /// The EPR recovery window, 1085 to 1425 ms, starts after the SPR window of 660 to 1000 ms
        /// ends.
        /// </summary>
        public static double tSrcRecover_SPR_Min_InSec = 660.0 * USB_PDModuleC2.MilliSecondToSecond;// 660 ms.
        public static double tSrcRecover_SPR_Max_InSec = 1000.0 * USB_PDModuleC2.MilliSecondToSecond;
        public static double tSrcRecover_EPR_Min_InSec = 1085.0 * USB_PDModuleC2.MilliSecondToSecond;
        public static double tSrcRecover_EPR_Max_InSec = 1425.0 * USB_PDModuleC2.MilliSecondToSecond;
        public static double tSrcTurnOn_Max_InSec = 275 * USB_PDModuleC2.MilliSecondToSecond;// 275 ms
        public static double tPPSTimeoutMin = 12.0; //12 ms
        public static double tPPSTimeoutMax = 15.0; //15 ms
        public static double tInterFrameGapMax_us = 25; // us.

        /// <summary>
        /// Same 25 µs gap as tInterFrameGapMax_us above, held here in seconds as a const instead of
        /// microseconds as a static.
        /// </summary>
        public const double tInterFrameGapMin_InSec = 25.0e-6; // 25uS Sec.
        public const double tSrcSettle = 0.275; // 275mS
        public const double tSrcSettleEPR = 0.7; // 700mS
        public const double tSnkFRSwap = 0.00020; // 200uS
        /// <summary>
        /// Standby power and current each appear in two units: 2500 mW and 2.5 W, 500 mA and 0.5 A.
        /// The pairs are independent consts, so editing one leaves its twin unchanged.
        /// </summary>
        public const double pSnkStdByInmW = 2500; // 2500mW
        public const double pSnkStdByInW = 2.5; // 2.5W
        public const double iSnkStdby_mA = 500; // 0.5A or 500mA
        public const double iSnkStdby_A = 0.5; // 0.5A or 500mA
        public const double iSnkSusp_A = 0.01;

        public const double testerMaxCurrent = 500; // Spec currently requires a default tester Maz Current of 500mA for most of the tests.
        public const double tSrcReady_Max_SPRMode = 0.285; // Sec.
        public const double tSrcReady_Max_EPRMode = 0.72; // Sec.
        public const double tSrcTransition_Max = 0.035; // Sec.
        public const double tSrcTransition_Min = 0.025; // sec.
        public const double tSrcSwapStdby_Max = 0.65; // Sec.
        public const double tNewSrc_Max = 0.275; // Sec.
        public const double tNewSnk_Max = 0.015; // Sec.
        public const double tPSSourceOn_Max = 0.48; // Sec.
        public const double tPSSourceOn_Min = 0.39; // sec.
        public const double tPSSourceOff_Min = 0.750; // Sec.
        public const double tPSSourceOff_Max = 0.920; // Sec.
        public const double tSwapSourceStart = 20 * USB_PDModuleC2.MilliSecondToSecond; // 20 ms.
        public const double EPRMultiplier = 2.003;
        public const double tSnkStdby = 15; // mS
        public const double tTransmit_Max_InSec = 195.0 * USB_PDModuleC2.MicroSecondToSecond; // in ms. convert to second)

        public const int vPPS_Min_Inunit = 50;
        public const int vPPS_Max_Inunit = 210;
        public const double Min_TBT_3_ValidCur_A = 0.9;
        public const double Min_TBT_4_ValidCur_A = 1.5;
        public const double Max_Vc_Valid_Cur_A = 0.9;
        /// <summary>
        /// Min_Vc_Valid_Cur_A (0.1) is also the offset in vPpsValid and vPpsCLCVTransient, the
        /// lower offset in iPpsCVCLTransient and the USB_2_X result of
        /// DefaultUSB_Device_Max_Current, so changing it moves all of those. Because it is const,
        /// the methods above can use it before its declaration without ordering concerns.
        /// </summary>
        public const double Min_Vc_Valid_Cur_A = 0.1;
        public const double Std_Vc_Valid_Cur_A = 0.3;
        public const double TGLITCH_BC_DONE = 1.5;

        /// <summary>
        /// Scales an integer count to its base unit: Units.MILLI multiplies by 0.001 and
        /// Units.MICRO by 0.000001. Any other Units value returns the integer unchanged as a
        /// double. Examples: 250 with MILLI gives 0.25, and 15 with MICRO gives 1.5e-5.
        /// </summary>
        public static double GetBaseValue(int iVal, Units unit)
        {
            double base_val = iVal;

            if (unit == Units.MILLI)
            {
                base_val = iVal * 0.001;
            }
            else if (unit == Units.MICRO)
            {
                base_val = iVal * 0.000001;
            }
            return base_val;
        }

        /// <summary>
        /// Reads the DUT_UFP_VBUS static port element from the CTS component model on every get,
        /// with nothing cached here, then maps the nullable speed. No value gives 0.5,
        /// USB_SPEED.USB_2_X gives Min_Vc_Valid_Cur_A (0.1), and every other speed gives 0.15.
        /// </summary>
        public static double DefaultUSB_Device_Max_Current
        {
            get
            {
                USB_SPEED? testMode = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_UFP_VBUS);
                if (testMode == null)
                {
                    return 0.5;
                }
                else if (testMode == USB_SPEED.USB_2_X)
                {
                    return Min_Vc_Valid_Cur_A;
                }
                else
                {
                    return 0.15;
                }                
            }
        }
    }
}
