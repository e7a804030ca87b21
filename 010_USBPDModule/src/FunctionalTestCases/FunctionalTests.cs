/*
 * Runs one functional test on the tester and records its data-line results. The constructor seeds
 * the ADC channel list and reads port properties from the loaded VIF model or from the port 1 test
 * cable. Configure packs those properties, the test id and the public flags into a 20-byte init
 * request, starts streaming and sends the request. ValidateHighSpeedLine then waits for assertion
 * packets in the port A CC-line message list and records the data-line validation results. Fields
 * carry state between these steps: bEnDataLinesValidation decides bEnPortB, which adds the port B
 * channels, and iTestId is both written into the request and passed to the assertion search.
 * StopStreamer_Prerequisite restores the message filter and the default sub-sampling ratio, and
 * StopStreamer then stops the service and returns the channel 8 path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using NorveVo;
using BeltaRex;
using Newtonsoft.Json;
using TestCaseHelper;
using SelvaDex;
using System.IO;
using AppFrameWork.WebAppModels;
using static USB_PDModule.FunctionalTestCases.FunctionalTestFactory;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Base class for functional test cases. Subclasses set the public flags, such as iTestId,
    /// bTestCaseSpecificIp and bIsDataEnumerationAutomated, before Configure runs, because
    /// Configure copies them into the init request at the moment it builds it.
    /// </summary>
    internal abstract class FunctionalTests : TestCase
    {


        /// <summary>
        /// ADC channels handed to StartStreamer in Configure. The constructor fills the first four
        /// and Configure appends the port B and VCC channels, so the contents depend on the order
        /// of calls.
        /// </summary>
        internal List<AppFrameWork.LSADC_Channel> ChannelList;

        /// <summary>
        /// Shared helper that searches assertion packets, runs enumeration validation and shows
        /// forms; Configure stores the protocol capture index on it after launching the test.
        /// </summary>
        internal FunctionalHelper ObjFuncHelper;
        #region  Variables to construct Test case init API 
        /// <summary>
        /// Port role code sent in byte 7 of the init request, taken from GetPortType in
        /// ConstructTstInitAPIBuffer.
        /// </summary>
        public int iPUTType_Port_1 = 0;
        public int iPUTType_Port_2 = 0;

        /// <summary>
        /// Yes sets byte 4 of the init request to 0x01. GetAllVIFDetails fills it from the
        /// VIF_SOP_Valid element.
        /// </summary>
        public SelvaDex.Status IsPut_V { get; set; }
        /// <summary>
        /// Yes sets byte 3 of the init request to 0x01. It is filled from Mon_Port_C, or from the
        /// port 1 test cable when no VIF is loaded.
        /// </summary>
        public SelvaDex.Status IsPut_C { get; set; }
        /// <summary>
        /// Byte 11 of the init request. It is 1 for the listed up-to-3A and 5A-marked port 2 cables
        /// and 2 for the AB and CD emulator cables; otherwise it keeps its prior value, which is 0
        /// after construction.
        /// </summary>
        public int iCableType_Port_2 = 0;

        public bool IsAudioAcc { get; set; }
        public bool IsTargetSrc { get; set; }


        /// <summary>
        /// Bit mask written to byte 6: bit 0 is NU_HFR, bit 1 is NU_Smart_Power_Rule and bit 2 is
        /// NU_Supports_USB4_Gen3, each set only when its element is Yes.
        /// </summary>
        public byte bAccessoryDetails { get; set; }

        /// <summary>
        /// Request for USB data-line validation. ConstructTstInitAPIBuffer keeps it only when
        /// P_Func_EnableHSValidation is on and byte 9 ends up 0x01, and then copies the result into
        /// bEnPortB.
        /// </summary>
        public bool bEnDataLinesValidation = false;
        /// <summary>
        /// Gates the cease half of ValidateHighSpeedLine; when false, the cease packet is never
        /// read and no cease result is added.
        /// </summary>
        public bool bEnDataLineCease_Validation = false;
        #endregion

        /// <summary>
        /// When true, Configure also streams ADC_PortB_Current and LSADC_VBUSC2 and passes the flag
        /// to StartStreamer. ConstructTstInitAPIBuffer overwrites it, so setting it directly has no
        /// effect once Configure runs.
        /// </summary>
        public bool bEnPortB = false;
        /// <summary>
        /// Test id sent in byte 2 and passed to the assertion search; zero means Configure derives
        /// it from the test case enum.
        /// </summary>
        public int iTestId = 0;
        /// <summary>
        /// Copied unchanged into byte 8 of the init request.
        /// </summary>
        public byte bTestCaseSpecificIp = 0;
        /// <summary>
        /// Longest wait, in seconds, for a test state assertion packet (Read_Test_State_AssertionPkt's default).
        /// </summary>
        protected const int TestExecutionTimeOut = 120;
        /// <summary>
        /// Debug log level of the functional tests.
        /// </summary>
        protected const DebugModeType DebugMode = DebugModeType.FuncDebugMode;

        /// <summary>
        /// Selects ValidateEnumerationStatus_Auto instead of the manual high-speed status form, but
        /// only when the global P_Func_IsValidationAutomated setting is also on.
        /// </summary>
        public bool bIsDataEnumerationAutomated = false;
        
            

        /// <summary>
        /// Passed through to ValidateEnumerationStatus_Auto for both the start check and the cease
        /// check.
        /// </summary>
        public bool bIsKGDHost = false;

        /// <summary>
        /// Written to LSADC_FPGA_SUB_SAMPLE just before the streamer starts;
        /// StopStreamer_Prerequisite writes DEF_SUBSAMPLINGRATIO back.
        /// </summary>
        public uint uiSubSamplingRatio = 0;

        /// <summary>
        /// Default ratio, used both as the initial uiSubSamplingRatio and as the value restored
        /// after the run.
        /// </summary>
        public uint DEF_SUBSAMPLINGRATIO = 1000;


        /// <summary>
        /// Init request sent by Exe_Functional_Test. Of its 20 bytes, ConstructTstInitAPIBuffer
        /// writes indices 0 to 18 and leaves index 19 at zero.
        /// </summary>
        public byte[] arrTstInitReq = null;

        /// <summary>
        /// Sets the channel list, the helper and the defaults, and then reads the VIF details. The
        /// resets to Unknown must come before GetAllVIFDetails, because that method can leave
        /// IsPut_C untouched, and then the Unknown set here is the value used.
        /// </summary>
        public FunctionalTests(TestCaseDetails objTestCaseDetails,PD_TesterCommCfg objCommonConfi,FunctionalHelper objFunHelper):base(objTestCaseDetails,objCommonConfi)
        {
            ChannelList = new List<LSADC_Channel>();
            ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VBUSP1VC1);
            ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VCONNSBU2);
            ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VCONNSBU1);
            ChannelList.Add(AppFrameWork.LSADC_Channel.ADC_PortA_Current); 

            ObjFuncHelper = objFunHelper;

            this.arrTstInitReq = new byte[20];
          

            this.uiSubSamplingRatio = DEF_SUBSAMPLINGRATIO;

            this.iPUTType_Port_1 = 0;
            this.iPUTType_Port_2 = 0;

            this.iCableType_Port_2 = 0;
            bEnDataLinesValidation = false;
            bEnDataLineCease_Validation = false;
            IsPut_C = SelvaDex.Status.Unknown;
            IsPut_V = SelvaDex.Status.Unknown;

            // Runs last so that VIF values replace the defaults above. If it throws, the error is
            // logged and the defaults remain.
            this.GetAllVIFDetails();
           

        }

        /// <summary>
        /// Sets up the hardware and launches the test. The init request is built before the port B
        /// channels are added, because building it decides bEnPortB. Exceptions are logged and
        /// swallowed, and bRes is never changed, so the method returns true either way.
        /// </summary>
        public override bool Configure()
        {
            bool bRes = true;
            try
            {
                // Only a zero id is derived, so a subclass that already set iTestId keeps its own
                // value. For example, an enum value of 256 gives id 2.
                if (iTestId == 0)
                {
                    // Functional Test Cases ENUM : 254 - for spd suspend as 2
                    iTestId = (int)this.ObjTestCaseDetails.TestCaseEnum - 254;
                }

                

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Streamer start : " + DateTime.Now.ToString());

                // Must come before the bEnPortB check below, because it assigns bEnPortB from the
                // final bEnDataLinesValidation.
                this.ConstructTstInitAPIBuffer();

                //For port B transmitter data line validation
                if (bEnPortB)
                {
                    ChannelList.Add(AppFrameWork.LSADC_Channel.ADC_PortB_Current);
                    //Port B VS1 Path 
                    ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VBUSC2);
                }

                // Channel 8 is switched with false for the run and flagged as functional;
                // StopStreamer clears the flag and calls the switch with its default argument.
                ObjCommonConfi.objTester.Switch_LSADC_Ch8_Path_Between_PortA_TxRx_And_DpCurrent(false);

                FWAppObj.FWHost.RTDataManager.bIsChIndex_8_For_Functional = true;
                // Only for these four test cases, and only when the application is the PuT test
                // equipment, the VBUS switch is set to true and channel index 3 is flagged for
                // VBUS control.
                if (ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Functional_SPD_Suspend
                    || ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Functional_Dev_Data_Sig1
                    || ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Functional_HostPDO
                    || ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Functional_BC1_2)
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.PuTestEquipment)
                    {
                        ObjCommonConfi.objTester.Switch_VbusVoltage_Bet_LSADC0_LSADC_2(true);
                        FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = true;
                    }
                }

                // Set before StartStreamer so that the streamer starts with this ratio.
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = this.uiSubSamplingRatio;

                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": " + "Test execution - Stage 1"));
                if (this.ChannelList != null)
                {
                    // The Contains checks stop the two VCONN channels, which the constructor
                    // already added, from appearing twice. VCC2 and VCC1 are added here the first
                    // time through.
                    if (!ChannelList.Contains(AppFrameWork.LSADC_Channel.LSADC_VCONNSBU2))
                        ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VCONNSBU2);
                    if (!ChannelList.Contains(AppFrameWork.LSADC_Channel.LSADC_VCONNSBU1))
                        ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VCONNSBU1);
                    if (!ChannelList.Contains(AppFrameWork.LSADC_Channel.LSADC_VCC2))
                        ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VCC2);
                    if (!ChannelList.Contains(AppFrameWork.LSADC_Channel.LSADC_VCC1))
                        ChannelList.Add(AppFrameWork.LSADC_Channel.LSADC_VCC1);
                }
                StartStreamer(ChannelList, false, false, bEnPortB);

                // Marks the assertion list with a timestamp and gives the tester one second before
                // the test starts.
                ObjCommonConfi.objTester.InsertAssertionMessageListTimestamp(0x01);
                ObjCommonConfi.WaitFor(1000);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Test case execution starts at : " + DateTime.Now.ToString());
                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Test execution - Stage 2");

                int iSelection = 0;

                // Index 2 holds the test id, so the log turns it back into its enum by adding 254,
                // the inverse of the derivation above. With id 2 it logs the name of enum value
                // 256.
                if (this.arrTstInitReq.Length > 2)
                    iSelection = this.arrTstInitReq[2];

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, string.Format("Selected {0}", ((TestCaseHelper.ComplianceTestEnum)(254 + iSelection)).DeclaredName()));

                // Sends the init request; from this point the tester runs the test and its
                // messages arrive in the port A stream.
                ObjCommonConfi.objTester.Exe_Functional_Test(this.arrTstInitReq);

                // Stored on the shared helper right after launch, recording the protocol capture
                // index at the start of the test.
                ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();

            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, "FunctionalTests->Configure() " + Exp);
            }
            return bRes;

        }

        /// <summary>
        /// Advertises one fixed 5 V, 0.1 A PDO with the USB communications capable bit cleared and
        /// sets up RDO packet generation, first on port A and then on port B. It does this by
        /// switching the static PD_Controller.CommPORT, and it selects port A again at the end so
        /// that later tester calls go to port A.
        /// </summary>
        private void SetCommunicationCapableBit()
        {            
            try
            {
                List<PowerProfile> PDO = new List<PowerProfile>();
                PowerProfile pp1 = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed_Supply, 0, ProgrammablePowerSupplyType.Not_ProgrammablePower, 0.0);
                pp1.USBCommCapbitCleared = true;
                PDO.Add(pp1);

                this.ObjCommonConfi.objTester.SetSourceCapabilities(PDO, 5.0, 0.1, 5, 2, 5, 3);

                RequestMessage reqMsg = new RequestMessage();
                reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, false, true, false, false, false);

                this.ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.RequestPacketSetting, Request_Cfg_Type.RDO_Pkt_Generation, reqMsg, 3, true);

                PD_Controller.CommPORT = CommunicationPORT.Communication_PortB;

                this.ObjCommonConfi.objTester.SetSourceCapabilities(PDO, 5.0, 0.1, 5, 2, 5, 3);

                this.ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.RequestPacketSetting, Request_Cfg_Type.RDO_Pkt_Generation, reqMsg, 3, true);

                PD_Controller.CommPORT = CommunicationPORT.Communication_PortA;
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }
        }

        /// <summary>
        /// Limits the streamed message categories to the seven listed; StopStreamer_Prerequisite
        /// applies the same list.
        /// </summary>
        public void Configure_Message_Filter_CCLineData()
        {
            try
            {
                this.ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory>() { MsgCatagory.PD_Message, MsgCatagory.KGD_Data, MsgCatagory.Tester_Instructions,
                                                                     MsgCatagory.PuT_CC1, MsgCatagory.PuT_CC2,MsgCatagory.Tester_Initial_Messages,MsgCatagory.Assertions });
            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, "FunctionalTests->Configure_Message_Filter_CCLineData() " + Exp);
            }
        }


        /// <summary>
        /// Fills arrTstInitReq from the VIF elements of port model 1, the test cables and the
        /// public flags. A missing VIF element counts as Unknown and sets no bit. Bytes 3, 4 and 10
        /// are written only on Yes, so otherwise they keep their earlier contents. If an exception
        /// occurs, the bytes not yet written stay as they were and the error is logged.
        /// </summary>
        public void ConstructTstInitAPIBuffer()
        {
            try
            {
                // Validation stays on only if the global high-speed validation option is on; the
                // byte 9 decision below can still turn it off.
                if (bEnDataLinesValidation)
                    bEnDataLinesValidation = ModuleHelper.P_Func_EnableHSValidation;

                // This local mask shadows the property of the same name and is copied into it
                // after the three checks. For example, HFR Yes, smart power rule No and USB4 Gen3
                // Yes give 0b101, which is 5.
                byte bAccessoryDetails = 0;
                SelvaDex.Status? objHFR = null;
                SelvaDex.Status? objSPR = null;
                SelvaDex.Status? objUSB4Gen3 = null;

                objHFR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.NU_HFR);
                objSPR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.NU_Smart_Power_Rule);
                objUSB4Gen3 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.NU_Supports_USB4_Gen3);

                if (objHFR == null)
                    objHFR = SelvaDex.Status.Unknown;
                if (objSPR == null)
                    objSPR = SelvaDex.Status.Unknown;
                if (objUSB4Gen3 == null)
                    objUSB4Gen3 = SelvaDex.Status.Unknown;


                if (objHFR == SelvaDex.Status.Yes)
                    bAccessoryDetails = 1 << 0;
                if (objSPR == SelvaDex.Status.Yes)
                    bAccessoryDetails = (byte)(bAccessoryDetails | (1 << 1));
                if (objUSB4Gen3 == SelvaDex.Status.Yes)
                    bAccessoryDetails = (byte)(bAccessoryDetails | (1 << 2));

                this.bAccessoryDetails = bAccessoryDetails;

                // Role code from the DUT state machine, overridden by the port 1 device type; see
                // GetPortType.
                iPUTType_Port_1 = GetPortType(ModuleHelper.DUT_Type_C_State_Machine);

                // Cables not listed leave iCableType_Port_2 unchanged.
                switch (ModuleHelper.TestCable_P2)
                {
                    case AppFrameWork.TestCable.USBPD_UpTo3A_Cable: //USB PD direct connect with UpTo 3A Cable
                    case AppFrameWork.TestCable.UpTo3A_Cable_With_BRIVATRA_EMCAPlug1:
                    case AppFrameWork.TestCable.Captive_UpTo3A_Cable:
                    case AppFrameWork.TestCable.USBPD_UpTo5A_Cable_5A_Marked:
                        iCableType_Port_2 = 1;
                        break;
                    case AppFrameWork.TestCable.USBPD_AbTo5A_Cable: //USB PD AB Cable connect to Cable emulator
                    case AppFrameWork.TestCable.USBPD_CD_Cable: //USB PD CD Cable connect to Cable emulator
                        iCableType_Port_2 = 2;
                        break;
                    default:
                        break;
                }

                // TestID
                arrTstInitReq[0] = 0x2E; // Len field
                // Byte 1 is a fixed value and byte 2 is the test id, which Configure reads back
                // for its log.
                arrTstInitReq[1] = 0x02;
                arrTstInitReq[2] = (byte)iTestId;
                if (IsPut_C == SelvaDex.Status.Yes)
                    arrTstInitReq[3] = 0x01;//iPutType //B1 : Is pUT C Port//B0 : Is pUT A Port , by defualt(0) considering B0
                if (IsPut_V == SelvaDex.Status.Yes)
                    arrTstInitReq[4] = 0x01;//Target//B1 : PuT is VBus //B0 : PuT is VConn
                // Byte 5 is always written: 0x01 when Enable_Ra is set, 0x02 otherwise.
                if (ModuleHelper.Enable_Ra)
                    arrTstInitReq[5] = 0x01;//Cable type//Ra is Enabled
                else
                    arrTstInitReq[5] = 0x02;//Ra is Disabled

                arrTstInitReq[6] = this.bAccessoryDetails;//iPUT Acc Details 

                arrTstInitReq[7] = (byte)iPUTType_Port_1;// iPutPortRoleType

                arrTstInitReq[8] = bTestCaseSpecificIp;

                SelvaDex.Status? objHFS = null;
                SelvaDex.Status? objSS = null;
                SelvaDex.Status? objUSB4Port2 = null;

                // These RT_ elements fall back to Unknown through ??; only objUSB4Port2 is used
                // below.
                objHFS = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.RT_HFR) ?? SelvaDex.Status.Unknown;
                objSS = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.RT_Smart_Power_Rule) ?? SelvaDex.Status.Unknown;
                objUSB4Port2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.RT_Supports_USB4_Gen3) ?? SelvaDex.Status.Unknown;

                // With high-speed validation on and USB4 Gen3 Yes, both of the first two branches
                // write 0x01, whichever data role GetDUTDataRole reports for P_Func_TestCase.
                // Every other case writes 0x00 and turns data-line validation off, which in turn
                // keeps bEnPortB false.
                if (ModuleHelper.P_Func_EnableHSValidation && objUSB4Port2 == SelvaDex.Status.Yes && (ObjFuncHelper.GetDUTDataRole(ModuleHelper.P_Func_TestCase) == true))
                {
                    arrTstInitReq[9] = 0x01;
                }
                else if (ModuleHelper.P_Func_EnableHSValidation && objUSB4Port2 == SelvaDex.Status.Yes && (ObjFuncHelper.GetDUTDataRole(ModuleHelper.P_Func_TestCase) == false))
                {
                    arrTstInitReq[9] = 0x01;
                }
                else
                {
                    arrTstInitReq[9] = 0x00;
                    bEnDataLinesValidation = false;

                }

                // Byte 10 is set only when SNK_Supports_BC_1_2 is Yes.
                SelvaDex.Status? IsBC1p2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.SNK_Supports_BC_1_2);

                if (IsBC1p2 == SelvaDex.Status.Yes)
                    arrTstInitReq[10] = 0x01;

                arrTstInitReq[11] = (byte)iCableType_Port_2;

                // Byte 12 is 0x01 for any RT_BC1_2_Mode other than None or NA; a missing element
                // counts as NA.
                var BC_1_2_PortVoltage = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.RT_BC1_2_Mode) ?? BC_1_2_Support.NA;

                if (BC_1_2_PortVoltage != BC_1_2_Support.None && BC_1_2_PortVoltage != BC_1_2_Support.NA)
                    arrTstInitReq[12] = 0x01;
                else
                    arrTstInitReq[12] = 0x00;

                // Byte 13 is a two-bit mask: RT_Port_C Yes gives bit 0, RT_Port_D Yes gives bit 1,
                // and both give 0x03.
                SelvaDex.Status? PortC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.RT_Port_C);
                SelvaDex.Status? PortD = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.RT_Port_D);
                int bSrcPortAvailability = 0x00;
                if (PortC == null)
                    PortC = SelvaDex.Status.Unknown;
                if (PortD == null)
                    PortD = SelvaDex.Status.Unknown;

                if (PortD == SelvaDex.Status.Yes && PortC == SelvaDex.Status.Yes)
                    bSrcPortAvailability = 0x03;
                else if (PortD == SelvaDex.Status.Yes)
                    bSrcPortAvailability = 0x02;
                else if (PortC == SelvaDex.Status.Yes)
                    bSrcPortAvailability = 0x01;
                arrTstInitReq[13] = (byte)bSrcPortAvailability;

                // Byte 14 prefers port D: D Yes gives 0x01 even when C is also Yes; otherwise C
                // Yes gives 0x02, and neither gives 0.
                int strBC1_2_Support = 0x00;

                if (PortD == SelvaDex.Status.Yes)
                    strBC1_2_Support = 0x01;
                else if (PortC == SelvaDex.Status.Yes)
                    strBC1_2_Support = 0x02;

                arrTstInitReq[14] = (byte)strBC1_2_Support;

                // Byte 15: Rev_2_0 gives 0x40 and Rev_3_0 gives 0x80. Any other revision, or a
                // missing element (Error), gives 0xC0.
                var enumSpecificationVerP1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.RT_PD_Spec_Revision) ?? SelvaDex.SpecRevision.Error;
                if (enumSpecificationVerP1 == SelvaDex.SpecRevision.Rev_2_0)
                    arrTstInitReq[15] = 0x40;
                else if (enumSpecificationVerP1 == SelvaDex.SpecRevision.Rev_3_0)
                    arrTstInitReq[15] = 0x80;
                else
                    arrTstInitReq[15] = 0xC0;

                // Byte 16 starts at 0 and the checks below overwrite it in order: sourcing gives
                // 0x01, sinking gives 0x02, and the last check sets 0x03 when both are Yes.
                arrTstInitReq[16] = 0x00;

                //Support PD Version
                SelvaDex.Status? PD2_Port_Sourcing = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.USB2_0_AP_RT_Sourcing) ?? SelvaDex.Status.Unknown;
                SelvaDex.Status? PD2_Port_Sinking = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.USB2_0_AP_RT_Sinking) ?? SelvaDex.Status.Unknown;

                if (PD2_Port_Sourcing == SelvaDex.Status.Yes)
                    arrTstInitReq[16] = 0x01;//Port is Source  
                if (PD2_Port_Sinking == SelvaDex.Status.Yes)
                    arrTstInitReq[16] = 0x02;//Port is Sink

                if (PD2_Port_Sourcing == SelvaDex.Status.Yes && PD2_Port_Sinking == SelvaDex.Status.Yes)
                    arrTstInitReq[16] = 0x03;//Dual

                // Byte 17 uses the same state-machine codes as GetPortType, but without the
                // device-type override; any other state machine leaves it unchanged.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SrcToDfp)
                    arrTstInitReq[17] = 0x01;
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Drp)
                    arrTstInitReq[17] = 0x03;
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UfpToSnk)
                    arrTstInitReq[17] = 0x02;

                // After byte 18 is set, bEnPortB takes the final data-line validation choice,
                // which Configure reads next.
                SetByte18();
                this.bEnPortB = this.bEnDataLinesValidation;
            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, "FunctionalTests->GetPUTType() " + Exp);
            }

        }


        /// <summary>
        /// Maps the state machine to 1 for SrcToDfp, 3 for Drp or 2 for UfpToSnk, and to 0
        /// otherwise. A Dock, UFP or Gen_UFP device type on port 1 then replaces that value with 7,
        /// 5 or 6. For example, Drp with a Dock gives 7, while Drp with another device type gives
        /// 3. The method is static and reads only its argument and ModuleHelper.
        /// </summary>
        public static int GetPortType(SelvaDex.Type_C_State_Machine stateMac)
        {
            int iPUT = 0;
            try
            {
                if (stateMac == Type_C_State_Machine.SrcToDfp)
                    iPUT = 1;
                else if (stateMac == Type_C_State_Machine.Drp)
                    iPUT = 3;
                else if (stateMac == Type_C_State_Machine.UfpToSnk)
                    iPUT = 2;

                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.Dock)
                    iPUT = 7;
                else if (ModuleHelper.DUTType_P1 == USBPDDeviceType.UFP)
                    iPUT = 5;
                else if (ModuleHelper.DUTType_P1 == USBPDDeviceType.Gen_UFP)
                    iPUT = 6;
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }
            return iPUT;

        }

        /// <summary>
        /// Byte 18 is reset to 0. Is_Port_C Yes then gives 0x01 and Is_Port_D Yes gives 0x02; with
        /// both Yes the later check wins and the byte ends as 0x02.
        /// </summary>
        private void SetByte18()
        {
            try
            {
                arrTstInitReq[18] = 0;

                SelvaDex.Status? PortC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.Is_Port_C) ?? SelvaDex.Status.Unknown;
                SelvaDex.Status? PortD = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.Is_Port_D) ?? SelvaDex.Status.Unknown;

                if (PortC == SelvaDex.Status.Yes)
                    arrTstInitReq[18] = 0x01;//Port C Enable
                if (PortD == SelvaDex.Status.Yes)
                    arrTstInitReq[18] = 0x02;//Port D Enable
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }
        }

       
        /// <summary>
        /// Ends the run: it inserts a timestamp marker, stops the service, and then clears the
        /// functional flag on channel 8 and returns its path, undoing Configure. The setup diagram
        /// call sits outside the try, so it runs even when stopping throws; the result is always
        /// true.
        /// </summary>
        public override bool StopStreamer()
        {
            bool bRes = true;
            try
            {                
                ObjCommonConfi.objTester.InsertAssertionMessageListTimestamp(0x01);
                ObjCommonConfi.Stop_Service(ObjTestCaseDetails.DisplayName, true, ObjTestCaseDetails);

                FWAppObj.FWHost.RTDataManager.bIsChIndex_8_For_Functional = false;
                ObjCommonConfi.objTester.Switch_LSADC_Ch8_Path_Between_PortA_TxRx_And_DpCurrent();
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }

            ObjFuncHelper.ShowDefaultSetupDiagram(ObjTestCaseDetails.TestCaseEnum);
            return bRes;
        }

        /// <summary>
        /// Polls the port A CC-line message list once per second. Each new batch, from the last
        /// seen count up to the current count, goes to the helper, which sets bIsPacketFound by ref
        /// when it finds the wanted assertion for iReqTestId. Polling stops when the packet is
        /// found, after more than iMaxTimeout_sec polls, or after 31 polls in a row with no new
        /// messages. The method returns the helper's result for the last batch searched, or null if
        /// no batch arrived.
        /// </summary>
        public PDMessage Read_Test_State_AssertionPkt(int iReqTestId, int iStartInd, bool bIsCeaseCheck = false,
                MsgTypeSec msgTySec = MsgTypeSec.Request_Data_Object, MsgType msgty = MsgType.Cease_Assertion, int iMaxTimeout_sec = 120)
        {
            PDMessage gMsg = null;

            try
            {
                // Idle limit: the loop exits once iCount reaches 31. For example, if messages stop
                // arriving, the method returns after 31 quiet one-second waits, about 31 s, even
                // when iMaxTimeout_sec is larger.
                int iMaxCount = 30;
                int iCount = 0;
                int iTimeoutCount = 0;
                int tempMsgCnt = iStartInd;
                int iMaxPktTimeout_ms = 1000;
                

                bool bIsPacketFound = false;

                do
                {
                    if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > tempMsgCnt)
                    {
                        gMsg = ObjFuncHelper.Get_DataValidationStart_AssertionMsg(tempMsgCnt, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count,iReqTestId, bIsCeaseCheck, ref bIsPacketFound,msgTySec,msgty);
                      
                        // Moves the search start to the current count so that each message is
                        // searched only once, and resets the idle counter.
                        tempMsgCnt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                        iCount = 0;
                    }
                    else
                    { 
                        iCount++;
                    }

                    // The wait runs on every pass, found or not, so even a packet in the first
                    // batch costs one second.
                    ObjCommonConfi.WaitFor(iMaxPktTimeout_ms);

                    iTimeoutCount++;

                    // The comparison uses >, so the default of 120 allows 121 polls before giving
                    // up.
                    if (iTimeoutCount > iMaxTimeout_sec || bIsPacketFound)
                    {
                        break;
                    }
                } while (iMaxCount >= iCount);
            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, "Deterministic Test Engine-> Validate_BIST_Packets_SW()" + Exp);
            }

            return gMsg;
        }

        /// <summary>
        /// Validates data communication in two stages, each with its own critical result. It waits
        /// for the halt assertion, then records the start result either by the automatic
        /// enumeration check or through the manual form, and optionally prompts the operator and
        /// resumes the tester. If checkCease and bEnDataLineCease_Validation are both true, it then
        /// waits for the cease assertion after the halt packet and records the cease result. The
        /// start result is added on every supported path; the cease result is added only when the
        /// cease check ran.
        /// </summary>
        public void ValidateHighSpeedLine(bool bInitResumeAPI = true, bool checkCease = true, bool bInitGetDescriptor = false)
        {
            try
            {
                // When the helper rules data validation not applicable, both results are recorded
                // as Inconclusive and no packet is awaited.
                bool bIsHondoUSBDataUsed = ObjFuncHelper.CheckDataValidationApplicability(ObjTestCaseDetails.TestCaseEnum);

                PDTestResult objTestRptUSBDataComm = new PDTestResult(TestValidationPriority.Critical);
                objTestRptUSBDataComm.TestName = "USB 2.0/3.1 data communication validation";

                PDTestResult objTestRptUSBDataCommCease = new PDTestResult(TestValidationPriority.Critical);
                objTestRptUSBDataCommCease.TestName = "USB 2.0/3.1 data communication cease";

                if (!bIsHondoUSBDataUsed)
                {
                    objTestRptUSBDataComm.UpdateTestResult(TestResult.Inconclusive);
                    objTestRptUSBDataComm.UpdateTestDesc("PUT does not support USB 2.0/3.1");
                    objTestRptUSBDataCommCease.UpdateTestResult(TestResult.Inconclusive);
                    objTestRptUSBDataCommCease.UpdateTestDesc("PUT does not support USB 2.0/3.1");

                    ObjTestCaseDetails.TestResultObject.AddTest(objTestRptUSBDataComm);
                    ObjTestCaseDetails.TestResultObject.AddTest(objTestRptUSBDataCommCease);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Start of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString());

                    int iReadingsBeforeStartIndex = 0;

                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet");
                    // Searches from index 0 of the port A list for the non-cease assertion of
                    // iTestId, with the default 120 s limit.
                    PDMessage gMsg = Read_Test_State_AssertionPkt(iTestId, 0, false);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString());

                    if (gMsg != null)
                    {
                        // Two status reads, 100 ms apart; the values are only logged.
                        for (int iReadTestStatusCount = 0; iReadTestStatusCount < 2; iReadTestStatusCount++)
                        {
                            // Read test status
                            int iTestStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                            ObjCommonConfi.WaitFor(100);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Data validation assertion packet received Test execution status" + iTestStatus.ToString() + ": " + DateTime.Now.ToString());
                        }

                        // The global index of the halt packet marks where the cease search starts.
                        iReadingsBeforeStartIndex = gMsg.ActualGlobalIndex;
                        ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(gMsg, objTestRptUSBDataComm);
                        bool bValidationEnabled = false;
                        bValidationEnabled = ModuleHelper.P_Func_IsValidationAutomated;
                       
                        // Automatic validation needs both the test's own flag and the global
                        // setting; otherwise the operator form is shown along with the DUT data
                        // role.
                        if (this.bIsDataEnumerationAutomated && bValidationEnabled)
                        {
                            ObjFuncHelper.ValidateEnumerationStatus_Auto(objTestRptUSBDataComm,true, bIsKGDHost);
                        }
                        else
                        {
                            bool bIsDUT_DataRx = false;
                            bIsDUT_DataRx = ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum);
                            ObjFuncHelper.Load_HighSpeedStatusForm(objTestRptUSBDataComm, bIsDUT_DataRx, false, ObjTestCaseDetails.DisplayName);
                        }

                        if (bInitGetDescriptor)
                        {
                            WebUIMessageReply Result = FWAppObj.FWHost.ShowMessage("Initiate GetDescriptor() every 50ms once through USB3CV", "", "Operator Instruction",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, bSilentMode: true);
                        }

                        // The tester is resumed with false after the start check and with true
                        // after the cease check.
                        if (bInitResumeAPI)
                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);

                        if (checkCease)
                        {
                            if (bEnDataLineCease_Validation)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Start of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString());
                                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet");
                                // The search starts one past the halt packet so that the same
                                // packet cannot be found again.
                                PDMessage gMsg_Disconnect = Read_Test_State_AssertionPkt(iTestId, iReadingsBeforeStartIndex + 1, true);
                                if (gMsg_Disconnect != null)
                                {
                                    // A failed start check fails the cease check without
                                    // validating it.
                                    if (objTestRptUSBDataComm.TestResult == TestResult.Failed)
                                    {
                                        objTestRptUSBDataCommCease.UpdateTestResult(TestResult.Failed);
                                        objTestRptUSBDataCommCease.UpdateTestDesc("Enumeration cease fails");
                                    }
                                    else
                                    {
                                        ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(gMsg_Disconnect, objTestRptUSBDataCommCease);
                                        if (this.bIsDataEnumerationAutomated && bValidationEnabled)
                                        {
                                            ObjFuncHelper.ValidateEnumerationStatus_Auto(objTestRptUSBDataCommCease,false, bIsKGDHost);
                                        }
                                        else
                                        {
                                            ObjFuncHelper.Load_HighSpeedStatusForm(objTestRptUSBDataCommCease, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                        }
                                    }

                                    if (bInitResumeAPI)
                                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                }
                                else
                                {
                                    // A missing cease packet is recorded as
                                    // Critical_Miscellaneous, and the tester is not resumed in
                                    // that case.
                                    objTestRptUSBDataCommCease.UpdateTestResult(TestResult.Critical_Miscellaneous);
                                    objTestRptUSBDataCommCease.UpdateTestDesc("Tester message is missing for data communication cease status");

                                }
                                ObjTestCaseDetails.TestResultObject.AddTest(objTestRptUSBDataCommCease);
                            }
                        }
                        else
                        {
                            // The caller skipped the cease check: the result gets DUT_Error but is
                            // not added to the test results.
                            objTestRptUSBDataCommCease.UpdateTestResult(TestResult.DUT_Error);
                        }
                    }
                    else
                    {
                            // A missing halt packet skips validation, the cease check and the
                            // resume calls entirely.
                            objTestRptUSBDataComm.UpdateTestResult(TestResult.Critical_Miscellaneous);
                            objTestRptUSBDataComm.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation");
                    }

                    ObjTestCaseDetails.TestResultObject.AddTest(objTestRptUSBDataComm);

                    // A two-second wait and one status read close the stage; the status is only
                    // logged.
                    ObjCommonConfi.WaitFor(2000);

                    // Read test status
                    for (int iReadTestStatusCount = 0; iReadTestStatusCount < 1; iReadTestStatusCount++)
                    {
                        int iTestStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                        ObjCommonConfi.WaitFor(100);
                      FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - After Data validation Test execution status" + iTestStatus.ToString() + ": " + DateTime.Now.ToString());
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebugAppLine, "#Functional debug - Stop of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString());
                }
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }

        }

        /// <summary>
        /// Tears down the run and is meant to run before StopStreamer. It resets the message
        /// filter, checks for missed ADC frames past the stop time of the last port A message plus
        /// 1, ends the functional test on the tester and restores the default sub-sampling ratio.
        /// When the message list is empty, the ADC check is skipped.
        /// </summary>
        public void StopStreamer_Prerequisite()
        {
            try
            {
                this.ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory>() { MsgCatagory.PD_Message, MsgCatagory.KGD_Data, MsgCatagory.Tester_Instructions,
                                                                     MsgCatagory.PuT_CC1, MsgCatagory.PuT_CC2,MsgCatagory.Tester_Initial_Messages,MsgCatagory.Assertions });
                // Check and Read ADC Frames if any missed                
                if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA != null)
                {
                    if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Last().dStopTime + 1);
                }
                ObjCommonConfi.objTester.End_FunctionalTest_Execution();
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = this.DEF_SUBSAMPLINGRATIO;
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }

        }
        /// <summary>
        /// Waits for the port A stream to go quiet before validation. It returns after six
        /// one-second polls in a row with no new messages, or after more than iMaxTimeout_Sec
        /// polls. For example, steady traffic for 20 s followed by silence ends the wait about 26 s
        /// in. Nothing is returned; only the timing matters.
        /// </summary>
        public void Read_All_Packets_Bef_Validation(int iMaxTimeout_Sec = 120)
        {
            try
            {
                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Test execution - Stage 4");
                int iMaxCount = 5;
                int iCount = 0;
                int iTimeoutCount = 0;

                int tempMsgCnt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                int iMaxPktTimeout_ms = 1000;

                do
                {
                    if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > tempMsgCnt)
                    {
                        tempMsgCnt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                        iCount = 0;
                    }
                    else
                    {
                        iCount++;
                    }

                    ObjCommonConfi.WaitFor(iMaxPktTimeout_ms);

                    iTimeoutCount++;

                    if (iTimeoutCount > iMaxTimeout_Sec)
                    {
                        break;
                    }
                } while (iMaxCount >= iCount);
            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, "Deterministic Test Engine-> Validate_BIST_Packets_SW()" + Exp);
            }
        }

        /// <summary>
        /// With a VIF loaded, a missing element gives Unknown. Without a VIF, the Port 1 test cable
        /// decides IsPut_C: the BRIVATRA EMCA plug cable gives Yes, the USB-IF golden EMCA cable leaves
        /// it unchanged, and any other cable gives No.
        /// </summary>
        public void GetAllVIFDetails()
        {
            try
            {
                // Read from new VIF
                if (ModuleHelper.IsVIFLoaded)
                {
                    // IsPut_V comes from VIF_SOP_Valid and IsPut_C from Mon_Port_C, both on port
                    // model 1; the values feed bytes 4 and 3 of the init request.
                    SelvaDex.Status? P1_VCO= ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_SOP_Valid);
                    if (P1_VCO != null)
                    {
                        IsPut_V = P1_VCO.Value;
                    }
                    else
                    {
                        IsPut_V = SelvaDex.Status.Unknown;
                    }

                    SelvaDex.Status? P1_PutCType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Mon_Port_C);

                    if (P1_PutCType != null)
                    {
                        IsPut_C = P1_PutCType.Value;
                    }
                    else
                    {
                        IsPut_C = SelvaDex.Status.Unknown;
                    }
                   
                }
                else
                {
                    // Using StrongArm as SRC or DFD(cable plug as SPK or SNK)
                    if (ModuleHelper.TestCable_P1 == TestCable.UpTo5A_Cable_With_BRIVATRA_EMCAPlug1)
                    {
                        // Without a VIF, only IsPut_C is set; IsPut_V keeps the value it already
                        // had, which is Unknown after the constructor.
                        this.IsPut_C = SelvaDex.Status.Yes;
                    }
                    else if (ModuleHelper.TestCable_P1 != TestCable.UpTo5A_Cable_With_USBIFGoldenEMCA)
                    {
                        this.IsPut_C = SelvaDex.Status.No;
                    }
                }
            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }
        }

        public void Check_ContinuousRp_Rd()
        {
            try
            {

            }
            catch (Exception Exp)
            {
                LogExceptionIntoDebugLogger(Exp);
            }
        }
    }
}
