/*
 * Exposes tester operations on the USB PD controller. Most methods select a communication port and
 * then forward to the PD_Controller held in m_C2Controller, returning its bool result or a numeric
 * status. The report methods hand captured PD messages or the completed-test list to ApiHelper.
 * Failures are logged through FWAppObj.FWHost rather than rethrown. SetPd_Controller and
 * SetDataStreamService assign the shared m_C2Controller and m_C2DataCenter, and fall back to a new
 * or shared instance when given null. A serializable license exception carries the refused
 * feature, its status, the reason and the calling API, alongside small byte-valued enums and a
 * milliseconds constant used by the waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BeltaRex;
using USB_PDModule;
using SelvaDex;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using TestCaseHelper;
using Brivatra.APIValidation;
using AppFrameWork;
using System.Data;
using NorveVo;



namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        /// <summary>
        /// Pairs each C2 hardware license with a VDPWR license. TD1, TD2 and TD4 map to the same
        /// names, while ECapMeasLic maps to CT2Probe. Only these four keys exist, so any other
        /// license has no entry.
        /// </summary>
        private readonly static Dictionary<AppFrameWork.C2_hardwareLicense, AppFrameWork.VDPWR_hardwareLicense> VdpwrLicenseMap = new Dictionary<AppFrameWork.C2_hardwareLicense, AppFrameWork.VDPWR_hardwareLicense>
{
    { AppFrameWork.C2_hardwareLicense.TD1, AppFrameWork.VDPWR_hardwareLicense.TD1 },
    { AppFrameWork.C2_hardwareLicense.TD2, AppFrameWork.VDPWR_hardwareLicense.TD2 },
    { AppFrameWork.C2_hardwareLicense.TD4, AppFrameWork.VDPWR_hardwareLicense.TD4 },
    { AppFrameWork.C2_hardwareLicense.ECapMeasLic, AppFrameWork.VDPWR_hardwareLicense.CT2Probe }
};


        /// <summary>
        /// Static, so one setting is shared by every controller instance; it starts false.
        /// </summary>
        public static bool MultiControllerModeVDPWR { get; set; } = false;

        /// <summary>
        /// Maps a high-speed ADC channel to a low-speed one. Channel_0 and Channel_1 both go to
        /// LSADC Channel_3, so the mapping cannot be inverted uniquely.
        /// </summary>
        private readonly static Dictionary<AppFrameWork.VDPWR_HSADC_Channel, AppFrameWork.LSADC_Channel> ChannelMapping = new Dictionary<AppFrameWork.VDPWR_HSADC_Channel, AppFrameWork.LSADC_Channel>
{
    { AppFrameWork.VDPWR_HSADC_Channel.Channel_0, AppFrameWork.LSADC_Channel.Channel_3 },
    { AppFrameWork.VDPWR_HSADC_Channel.Channel_1, AppFrameWork.LSADC_Channel.Channel_3 },
    { AppFrameWork.VDPWR_HSADC_Channel.Channel_2, AppFrameWork.LSADC_Channel.Channel_0 }
};

        /// <summary>
        /// Command bytes per message type, from one to seven bytes long. Each array is a single
        /// static instance, so anything written into a looked-up array changes it for every later
        /// lookup.
        /// </summary>
        private readonly static Dictionary<MsgType, byte[]> MsgTypeCommands = new Dictionary<MsgType, byte[]>
{
    { MsgType.HardReset, new byte[] { 5 } },
    { MsgType.CableReset, new byte[] { 3 } },
    { MsgType.BIST_Carrier_Mode, new byte[] { 2 } },
    { MsgType.EPR_Mode, new byte[] { 0x16, 0x35, 2, 1, 1, 0 } },
    { MsgType.EPR_KeepAlive, new byte[] { 0x16, 0x35, 2, 11, 1, 0 } },
    { MsgType.Enter_USB, new byte[] { 0x16, 0x35, 2, 2, 1, 0, 0 } },
    { MsgType.GotoMin, new byte[] { 7, 0 } },
    { MsgType.Accept, new byte[] { 7, 1 } },
    { MsgType.Reject, new byte[] { 7, 2 } },
    { MsgType.Ping, new byte[] { 7, 3 } },
    { MsgType.PS_RDY, new byte[] { 7, 4 } },
    { MsgType.Get_Source_Cap, new byte[] { 7, 5 } },
    { MsgType.Get_Sink_Cap, new byte[] { 7, 6 } },
    { MsgType.DR_Swap, new byte[] { 7, 7 } },
    { MsgType.PR_Swap, new byte[] { 7, 8 } },
    { MsgType.VCONN_Swap, new byte[] { 7, 9 } },
    { MsgType.Not_Supported, new byte[] { 7, 16 } },
    { MsgType.Get_Source_Cap_Extended, new byte[] { 7, 17 } },
    { MsgType.Get_Status, new byte[] { 7, 18 } },
    { MsgType.FR_Swap, new byte[] { 7, 19 } },
    { MsgType.Get_PPS_Status, new byte[] { 7, 20 } },
    { MsgType.Get_Country_Codes, new byte[] { 7, 21 } }
};

        /// <summary>
        /// Returns a status code rather than a bool: 1 when the load is configured, 4 when the
        /// current is outside 0 to 3 inclusive, and 100 on any exception. For example, 3.5 returns
        /// 4 without touching the eload, but the port has already been switched by then.
        /// </summary>
        public int SetVconnLoadCurrent(double Vconn_Current, VCONNLoading vCONNLoading = VCONNLoading.LowLoad, ControllerPort port = ControllerPort.PortA)
        {
            int status = 1;
            try
            {
                // Eload channel 2 serves port A; it is overwritten below once the current passes
                // the range check.
                int eloadControllerCh = 2;
                // Port A is selected first and replaced only for PortB, so any other port value
                // communicates on port A.
                m_C2Controller.SetCommPORT(CommunicationPORT.ComPORTA);
                if (port == ControllerPort.PortB)
                {
                    m_C2Controller.SetCommPORT(CommunicationPORT.ComPORTB);
                }
                if (Vconn_Current >= 0 && Vconn_Current <= 3)
                {
                    // Only PortA keeps channel 2; every other port value, not just PortB, uses
                    // channel 4.
                    if (port == ControllerPort.PortA)
                        eloadControllerCh = 2;
                    else
                        eloadControllerCh = 4;

                    // Passes the chosen channel, the requested current and the loading mode. The
                    // remaining arguments are fixed for every call.
                    m_C2Controller.ConfigEload(eloadControllerCh, Vconn_Current, true, 0, false, 100, vCONNLoading, true);
                }
                else
                {
                    status = 4;
                }
            }
            catch (Exception)
            {

                // Covers failures from the port switch as well as from ConfigEload.
                status = 100;
            }
            return status;
        }


        /// <summary>
        /// Does not select a port, so the swap goes out on whichever port the controller is
        /// currently set to.
        /// </summary>
        public bool SetDRswapConfiguration(DR_SWAP_ENUM dR_SWAP)
        {
            return m_C2Controller.SendDRSwap(dR_SWAP);
        }

        /// <summary>
        /// Only CableType.TypeCWithRa selects the with-Ra configuration; every other cable type
        /// selects the no-Ra one. Returns false if the port switch or configuration throws.
        /// </summary>
        public bool SelectCableType(CableType cableType, ControllerPort port = ControllerPort.PortA)
        {
            bool result = false;
            try
            {
                SetCommPort(port);
                if (cableType == CableType.TypeCWithRa)
                    result = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TestCC_1_Controller_with_Ra);
                else
                    result = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TestCC_1_ControllerNoRa);
            }
            catch (Exception ex)
            {
                // The logged text is the method name followed directly by the exception's string
                // form.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return result;
        }


        /// <summary>
        /// Builds a six-byte packet and writes it to register 0xD5. The flag and value bytes are
        /// filled only when setOCPValue is nonzero and at most 100. For example, enableOCP true,
        /// enableCurrentLimit true and value 50 give {0x16, 0x24, 5, 1, 50, 0}. A value of 0 or 150
        /// writes the packet with bytes 3 to 5 left at zero, whatever the flags.
        /// </summary>
        public bool SetOverCurrentProtection(bool enableOCP, bool enableCurrentLimit, int setOCPValue)
        {
            bool res = false;
            try
            {
                byte regAdd = 0xD5;
                // Bytes 0 to 2 are fixed. Byte 3 holds the OCP enable flag, byte 4 the OCP value,
                // and byte 5 the current-limit flag.
                byte[] writebuff = { 0x16, 0x24, 5, 0, 0, 0 };

                if (setOCPValue != 0 && setOCPValue <= 100)
                {
                    if (enableOCP == true)
                    {
                        writebuff[3] = 1;
                    }

                    // Inverted sense: byte 5 becomes 1 when the current limit is turned off.
                    if (enableCurrentLimit == false)
                    {
                        writebuff[5] = 1;
                    }
                    writebuff[4] = (byte)setOCPValue;
                }

                // The write is issued in both the in-range and out-of-range cases; res is the
                // register write's own result.
                res = m_C2Controller.WriteReg(regAdd, 0, writebuff, writebuff.Length, MethodBase.GetCurrentMethod().Name);

            }
            catch (Exception ex)
            {
                res = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return res;
        }

        /// <summary>
        /// Selects the port, then applies the configuration there.
        /// </summary>
        public bool SetControllerConfiguration(ControllerConfigEnum controllerConfigEnum, ControllerPort port = ControllerPort.PortA)
        {
            SetCommPort(port);
            return m_C2Controller.SetControllerConfiguration(controllerConfigEnum);
        }


        /// <summary>
        /// Forwards to SetVConnVoltage, a different controller call from the SetVCONN_Voltage used
        /// by the three-argument overload below.
        /// </summary>
        public bool SetVconnVoltage(double voltage, ControllerPort port = ControllerPort.PortA)
        {
            SetCommPort(port);
            return m_C2Controller.SetVConnVoltage(voltage);
        }

        /// <summary>
        /// D+ and D- share one controller call and differ only in the LSADC channel: 6 for D+, 7
        /// for D-. Neither selects a port.
        /// </summary>
        public bool Set_Dplus_Voltage(double voltage)
        {
            return m_C2Controller.Set_Dplus_DMinus_PPS(voltage, LSADC_Channel.Channel_6);
        }
        public bool Set_Dminus_Voltage(double voltage)
        {
            return m_C2Controller.Set_Dplus_DMinus_PPS(voltage, LSADC_Channel.Channel_7);
        }

        /// <summary>
        /// Selects the given port before changing auto-test mode.
        /// </summary>
        public bool SetAutoTestMode(bool bIsEnable, ControllerPort por = ControllerPort.PortA)
        {
            SetCommPort(por);
            return m_C2Controller.SetAutoTestMode(bIsEnable);
        }

        /// <summary>
        /// To set detect Fast Role Swap detection to tester
        /// </summary>
        /// <param name="isFRSwapEnable"></param>
        public void SetFRSwapDetection(bool isFRSwapEnable = true)
        {
            // The sequence takes about 33 seconds in either mode: 1000 ms (TEN_SEC / 10), then
            // 2000 ms (TEN_SEC / 5), then 30000 ms (3 * TEN_SEC). When enabling, it powers the
            // external connector off, sets the CC threshold, passes false to FR_swap_Enable,
            // powers the connector on, and finally powers it off and passes true. When disabling,
            // it skips the first power-off and the threshold, passes true to FR_swap_Enable, and
            // ends with the connector powered off.
            try
            {
                if (isFRSwapEnable)
                    m_C2Controller.ControlExternalPowerConnector(!isFRSwapEnable);
                WaitFor(Constants.TEN_SEC / 10);
                if (isFRSwapEnable)
                    m_C2Controller.CClineThresholdfor_FRswapDetection(550, 0x34, false);
                // Always receives the negation of isFRSwapEnable.
                m_C2Controller.FR_swap_Enable(!isFRSwapEnable);//disable FR_SWAP bit
                WaitFor(Constants.TEN_SEC / 5);
                // Receives isFRSwapEnable itself, so the connector ends this step on when enabling
                // and off when disabling.
                m_C2Controller.ControlExternalPowerConnector(isFRSwapEnable);
                WaitFor(3 * Constants.TEN_SEC);

                if (isFRSwapEnable)
                {
                    m_C2Controller.ControlExternalPowerConnector(!isFRSwapEnable);
                    m_C2Controller.FR_swap_Enable(isFRSwapEnable);//enable FR_SWAP bit
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
        }


        /// <summary>
        /// Failures are logged at Info level, not Error, and the caller gets no indication of them.
        /// </summary>
        public void SetControllerIndex(int controllerIndex)
        {
            try
            {
                m_C2Controller.Set_ControllerIndex(controllerIndex);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
        }


        /// <summary>The call below with the cable given as its CableType (its value is the cable type number).</summary>
        public bool SetCableType(CableType cableType, ControllerPort port = ControllerPort.PortA)
        {
            // Forwards the enum's numeric value to the int overload.
            return SetCableType((int)cableType, port);
        }

        /// <summary>
        /// Any positive value selects the Type-C cable; 0 or a negative value selects the tester
        /// cable with DP emulation at port A and a null first argument. The result is true unless
        /// the chosen call throws.
        /// </summary>
        public bool SetCableType(int cableType = 0, ControllerPort port = ControllerPort.PortA)
        {
            bool isSucessful = false;
            try
            {
                if (cableType > 0)
                {
                    UseTypeCCable(port);
                    isSucessful = true;
                }

                else
                {
                    UseTesterCable(null, port, EmulateCableOn.EmulateCableOnDPatPortA);
                    isSucessful = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucessful;
        }

        #region "Creation of C2 Objects"
        /// <summary>
        /// Null installs a fresh PD_Controller, so m_C2Controller is non-null after this call.
        /// </summary>
        public void SetPd_Controller(PD_Controller pdCtrler)
        {
            if (pdCtrler != null)
            {
                m_C2Controller = pdCtrler;
            }
            else
            {
                m_C2Controller = new PD_Controller();
            }
        }


        /// <summary>
        /// Null takes the service object from DataStreamService.getDatastreamerServiceObj(true)
        /// instead of building one.
        /// </summary>
        public void SetDataStreamService(DataStreamService dataStream)
        {
            if (dataStream != null)
            {
                m_C2DataCenter = dataStream;
            }
            else
            {
                m_C2DataCenter = DataStreamService.getDatastreamerServiceObj(true);
            }
        }
        #endregion


        /// <summary>
        /// HighLoad applies two configurations in order, Vconn_CC1 and then auto-discharge with EN
        /// control disabled. Other loadings apply Controller_Test_VCONN. The configuration results
        /// are ignored; the return value comes only from SetVCONN_Voltage.
        /// </summary>
        public bool SetVconnVoltage(double dVconnVolt, VCONNLoading vconnComm, ControllerPort port = ControllerPort.PortA)
        {
            // Same port rule as elsewhere: port A unless PortB is requested.
            m_C2Controller.SetCommPORT(CommunicationPORT.ComPORTA);
            if (port == ControllerPort.PortB)
                m_C2Controller.SetCommPORT(CommunicationPORT.ComPORTB);
            if (vconnComm == VCONNLoading.HighLoad)
            {
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Vconn_CC1);

                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Vconn_AutoDischarge_DisableENControl);
            }

            else
            {
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Controller_Test_VCONN);
            }
            return m_C2Controller.SetVCONN_Voltage(dVconnVolt, false);
        }


        public bool ConfigureTesterDisableMessages(TesterDisableMessages testerDisableMessages, bool enableAllMsg, bool disableAllMsg, ControllerPort port = ControllerPort.PortA)
        {
            m_C2Controller.SetCommPORT(CommunicationPORT.ComPORTA);
            if (port == ControllerPort.PortB)
                m_C2Controller.SetCommPORT(CommunicationPORT.ComPORTB);

            // Wraps the single message in a one-item list and passes the enable-all and
            // disable-all flags through unchanged.
            return m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { testerDisableMessages }, enableAllMsg, disableAllMsg);
        }

        /// <summary>
        /// Does not select a port. The exception is passed to the logger as a separate argument
        /// rather than concatenated into the text.
        /// </summary>
        public bool ConfigCableEmulation(bool isEnableRa, bool isCC1 = false)
        {
            bool isSucessful = false;
            try
            {
                isSucessful = m_C2Controller.Config_CableEmulation(isEnableRa, isCC1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name, ex);
            }
            return isSucessful;
        }

        /// <summary>
        /// Without isAfterPDC, only the GoodCRC configuration is applied. With it, the message
        /// group is cleared, tester communication is switched off, and the configuration is
        /// applied. The PDC bytes are then queued as a single streamed SOP message and the group is
        /// configured. The return value reflects only SetControllerConfiguration.
        /// </summary>
        public bool SetTesterGoodCRCState(ControllerConfigEnum goodcrcState = ControllerConfigEnum.DisableGoodCRCResponse_PDC, bool isAfterPDC = false)
        {
            bool isSucessful = false;
            try
            {
                if (isAfterPDC)
                {
                    //clear all msg group before push.
                    GroupMessageClear();

                    // This method does not set the flag back, so it stays false after return.
                    m_C2Controller.IsTesterCommEn = false;

                    //send PDC with EN before GoodCRC pushed to tell Testers to send GCRC.
                    FwMsgCfg goodCrcMsgCfg = new FwMsgCfg(isMsgAutomatic: false, isWaitResponse: true, sopType: SOP_TYPE.SOP, isStreamMsg: true);
                    isSucessful = m_C2Controller.SetControllerConfiguration(goodcrcState);
                    // Reads m_databuffer_PDC after SetControllerConfiguration has run, so the
                    // queued message carries the buffer as that call left it.
                    goodCrcMsgCfg.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(goodCrcMsgCfg);

                    //configure message as group
                    GroupMessageConfigure(FwMsgCfgType.MsgGroup);

                }
                else
                {
                    isSucessful = m_C2Controller.SetControllerConfiguration(goodcrcState);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucessful;
        }


        /// <summary>
        /// PortB adds the two communication-receive traces; every other port adds the D+ voltage
        /// and CC line traces. Returns true once both additions succeed.
        /// </summary>
        public bool AddTracesToController(ControllerPort port = ControllerPort.PortA)
        {
            bool isSucessful = false;

            try
            {
                if (port == ControllerPort.PortB)
                {
                    AddPlotDisplayList(MeasurementChannel.DPlusCommRx);
                    AddPlotDisplayList(MeasurementChannel.CCLineCommRx);
                }
                else
                {
                    AddPlotDisplayList(MeasurementChannel.DPlusVoltage);
                    AddPlotDisplayList(MeasurementChannel.CCLine);
                }

                isSucessful = true;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucessful;



        }


        /// <summary>
        /// Chooses the capture list from the static PD_Controller.CommPORT rather than a port
        /// argument. Anything other than ComPORTB reads the port A list.
        /// </summary>
        public void SaveHTMLForPDPackets(string fileNameHTML, string testName, string testId = "", bool isVoltageUpdate = false)
        {
            try
            {
                List<PDMessage> PDMssgCollec = null;
                if (PD_Controller.CommPORT == CommunicationPORT.ComPORTB)
                {
                    PDMssgCollec = m_C2DataCenter.TotalPDMessages_PortB;
                }
                else
                {
                    PDMssgCollec = m_C2DataCenter.TotalPDMessages_PortA;
                }

                ApiHelper.GenerateHTMLForPDPackets(PDMssgCollec, fileNameHTML, testName, testId, isVoltageUpdate);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }


        }

        public void SaveHTMLForTestSummary(string fileNameHTML, string testName, string testId)
        {
            try
            {
                // Always passes ModuleHelper.ComplTestList, the completed-test list shared through
                // ModuleHelper.
                ApiHelper.GenerateHTMLForTestSummary(ModuleHelper.ComplTestList, fileNameHTML, testName, testId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
        }

        public void SaveHTMLForPDPacketsForFourPort(List<PDMessage> pdMsgCollec, string fileNameHTML, string testName, string testId, bool isVoltageUpdate = false)
        {
            try
            {
                // Renders the list the caller passes in, unlike SaveHTMLForPDPackets, which picks
                // a port's list itself.
                ApiHelper.GenerateHTMLForPDPackets(pdMsgCollec, fileNameHTML, testName, testId, isVoltageUpdate);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
        }

        public bool SaveTestResultAndPDPacketInCSV(string fileName, ControllerPort port = ControllerPort.PortA)
        {
            bool isSucess = false;
            try
            {
                // Fetches the port's messages with the second argument set to true and writes them
                // to CSV. The result is ApiHelper's return, or false on an exception.
                List<PDMessage> messages = GetMessages(port, true);
                isSucess = ApiHelper.SaveCapturesInCSV(messages, fileName);
            }
            catch (Exception ex)
            {
                isSucess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucess;
        }


        public bool SaveTestResultInCSV(TestCaseHelper.PDTestResult baseTestResult)
        {
            bool isSucess = false;
            try
            {
                // Returns ApiHelper's result directly; an exception gives false and an Info-level
                // log entry.
                isSucess = ApiHelper.SaveTestResultInCSV(baseTestResult);
            }
            catch (Exception ex)
            {
                isSucess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucess;

        }

        public bool SaveTestPDPacketInCSV(List<PDMessage> msgColle, string fileName, bool isVoltageUpdate = false)
        {
            bool isSucess = false;
            try
            {
                // isVoltageUpdate is passed through to the CSV writer unchanged.
                isSucess = ApiHelper.SavePDPacketInCSV(msgColle, fileName, isVoltageUpdate);
            }
            catch (Exception ex)
            {
                isSucess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucess;
        }


        /// <summary>
        /// To Create API Report folder
        /// </summary>
        /// <returns></returns>
        public bool CreateReportFolder()
        {
            // Has no exception handling, so a failure in folder creation propagates; otherwise the
            // result is always true.
            ApiHelper.CreateAPIReportFolderPath();
            return true;
        }

        public string GetReportFolderPath()
        {
            string path = "";
            // Returns whatever ApiHelper.FinalFolderPath holds at the moment of the call.
            path = ApiHelper.FinalFolderPath;
            return path;
        }
        /// <summary>
        /// Get the MOI report path
        /// </summary>
        /// <returns></returns>
        public string GetMOIReportPath()
        {
            string path = "";
            // Reads the shared ModuleHelper directory, the same value SetMOIReportPath assigns.
            path = ModuleHelper.CurrenTestCaseDirectory;
            return path;
        }

        /// <summary>
        /// Set the MOI report path
        /// </summary>
        /// <param name="path"></param>
        public void SetMOIReportPath(string path)
        {
            // Static state, so the new path applies to every later user of ModuleHelper.
            ModuleHelper.CurrenTestCaseDirectory = path;
        }

        /// <summary>
        /// To Save Trace file In Report Folder
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <returns></returns>
        public bool SaveTraceFile(string fileName)
        {
            // Returns true when no exception occurs, even if ObjSniffer is null and no trace is
            // saved.
            bool isSucess = false;
            try
            {
                // Only in license-based connection mode does it rewrite
                // AppDataFolder\SignalFiles\Framdata.bin with the board calibration bytes.
                if (FWAppObj.FWHost.AppReadmode == AppFrameWork.AppRegReadMode.LicenseBaseConn)
                {
                    string filePath = System.IO.Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles", "Framdata.bin");

                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }

                    // The whole list is written; an empty list leaves an empty file.
                    List<byte> fileRawData = PD_Helper.BoardCaliData._Rawdata;
                    using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(fileRawData.ToArray(), 0, fileRawData.Count);
                    }
                }

                // The trace folder is resolved even when no sniffer is present.
                string currentApiFolder = ApiHelper.CheckPrevAndPresTraceFolder();

                if (ObjSniffer != null)
                {
                    ObjSniffer.SaveTrace(currentApiFolder, fileName);
                }

                isSucess = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
            return isSucess;

        }

        /// <summary>
        /// To save html for test summary
        /// </summary>
        /// <param name="fileNameHTML"></param>
        /// <param name="isTBTTable"></param>
        public void SaveTestSummary_InHTML(string fileNameHTML, string testName, string testId, bool isTBTTable = false)
        {
            try
            {
                // Same as SaveHTMLForTestSummary, but also passes isTBTTable, which defaults to
                // false.
                ApiHelper.GenerateHTMLForTestSummary(ModuleHelper.ComplTestList, fileNameHTML, testName, testId, isTBTTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.APP);
            }
        }
    }


    /// <summary>
    /// Typed exception for license/hardware refusals.
    /// Carries context about the refused feature and the API that requested it.
    /// </summary>
    [Serializable]
    public class BrivatraLicenseException : Exception
    {
        #region Properties (Data)

        /// <summary>
        /// The specific hardware feature/license that was refused.
        /// </summary>
        public AppFrameWork.C2_hardwareLicense Feature { get; private set; }

        /// <summary>
        /// Human-readable name for the feature (e.g., "TD2", "FRS", "Vdpwr").
        /// </summary>
        public string FeatureName { get; private set; }

        /// <summary>
        /// The license status reported for the feature.
        /// </summary>
        public AppFrameWork.LicenseType LicenseStatus { get; private set; }
        /// <summary>
        /// Expired and NotAvailable get fixed texts; every other status uses the enum's description
        /// lookup.
        /// </summary>
        public string LicenseStatusText
        {
            get
            {
                switch (LicenseStatus)
                {
                    case AppFrameWork.LicenseType.Expired:
                        return "License Expired";
                    case AppFrameWork.LicenseType.NotAvailable:
                        return "License Not Available";
                    default:
                        return BrivatraC2Controller.SafeGetEnumDescription(LicenseStatus);
                }
            }
        }


        /// <summary>
        /// The structured reason why the license was refused.
        /// </summary>
        public LicenseRefusalReason Reason { get; private set; }

        /// <summary>
        /// Description of the refusal reason.
        /// </summary>
        public string ReasonText => BrivatraC2Controller.SafeGetEnumDescription(Reason);


        /// <summary>
        /// The specific API or operation that triggered the check (e.g., "SetVconnVoltage", "SelectCableType").
        /// Helps identify which API would be impacted by the lack of license.
        /// </summary>
        public string ApiName { get; private set; }

        #endregion

        /// <summary>
        /// Primary constructor. Always call this when you know the context.
        /// </summary>
        /// <param name="feature">The hardware license bitmask.</param>
        /// <param name="featureName">Friendly name for logging/UI.</param>
        /// <param name="licenseStatus">BRIVATRA license classification.</param>
        /// <param name="reason">Why access was refused.</param>
        /// <param name="apiName">Which API triggered the check.</param>
        /// <param name="message">Technical description for logs.</param>
        public BrivatraLicenseException(
            AppFrameWork.C2_hardwareLicense feature,
            string featureName,
            AppFrameWork.LicenseType licenseStatus,
            LicenseRefusalReason reason,
            string apiName,
            string message)
            : base(message)
        {
            // Each property has a private setter, so the values are fixed after construction or
            // deserialization.
            Feature = feature;
            FeatureName = featureName;
            LicenseStatus = licenseStatus;
            Reason = reason;
            ApiName = apiName;
        }

        /// <summary>
        /// Serialization support.
        /// </summary>
        protected BrivatraLicenseException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Enums are stored as ints under their nameof keys, so these names and casts must
            // match GetObjectData exactly.
            Feature = (AppFrameWork.C2_hardwareLicense)info.GetInt32(nameof(Feature));
            FeatureName = info.GetString(nameof(FeatureName));
            LicenseStatus = (AppFrameWork.LicenseType)info.GetInt32(nameof(LicenseStatus));
            Reason = (LicenseRefusalReason)info.GetInt32(nameof(Reason));
            ApiName = info.GetString(nameof(ApiName));
        }

        /// <summary>
        /// Serialization support.
        /// </summary>
        public override void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            // The null check comes before base.GetObjectData, so the base class never sees a null
            // info.
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            base.GetObjectData(info, context);
            // Feature, LicenseStatus and Reason are stored as ints and cast back in the
            // serialization constructor.
            info.AddValue(nameof(Feature), (int)Feature);
            info.AddValue(nameof(FeatureName), FeatureName);
            info.AddValue(nameof(LicenseStatus), (int)LicenseStatus);
            info.AddValue(nameof(Reason), (int)Reason);
            info.AddValue(nameof(ApiName), ApiName);
        }
    }


    /// <summary>
    /// Structured reason for license refusal.
    /// Used by BrivatraLicenseException to categorize the failure.
    /// </summary>
    [Serializable]
    public enum LicenseRefusalReason
    {
        /// <summary>
        /// Tester/controller not initialized or not connected.
        /// </summary>
        [Description("Tester Not Initialized")]
        NotInitialized = 0,

        /// <summary>
        /// License not available in current environment.
        /// </summary>
        [Description("License Not Available")]
        NotAvailable = 1,

        /// <summary>
        /// License exists but has expired.
        /// </summary>
        [Description("License Expired")]
        Expired = 2,

        /// <summary>
        /// The feature was never granted on this tester.
        /// </summary>
        Unlicensed = 3,
    }

    /// <summary>
    /// Set_EPR_PPS_Eload_Configuration values: a reset the tester issues during the EPR AMS.
    /// </summary>
    public enum PPSELOADCFG : byte
    {
        /// <summary>
        /// Values are assigned by position from 0 to 4, so inserting a member shifts every later
        /// value.
        /// </summary>
        NONE = 0,
        ISSUE_SOFT_RESET_AFTER_FIRST_EPR_AMS,
        ISSUE_SOFT_RESET_AFTER_SECOND_EPR_AMS,
        ISSUE_CABLE_RESET_AFTER_FIRST_EPR_AMS,
        ISSUE_CABLE_RESET_AFTER_SECOND_EPR_AMS,
    }

    /// <summary>
    /// Bit_Manipulation_Response_Check error types (its iErrorType).
    /// </summary>
    public enum BitManipulationErrorType
    {
        /// <summary>
        /// Numbering starts at 1, so the enum has no member for 0.
        /// </summary>
        BadPreambule = 1,
        Bad4b5bCode = 2,
        Bad_CRCVal = 3,
        Bad_CRCToken = 4,
        BadEOP = 5,
    }

    /// <summary>
    /// PDO supply type field (bits 31-30 of a power data object).
    /// </summary>
    public enum Source_Type : uint
    {
        /// <summary>
        /// Values 0 to 3 fit the two-bit field the summary names.
        /// </summary>
        FixedPowerSupply = 0,
        BatterySupply = 1,
        VariablePowerSupply = 2,
        ProgrammablePowerSupply = 3,
    }

    /// <summary>
    /// First byte of a runtime register write (RegCodeRuntime): the instruction the tester runs.
    /// VDM: [SOP] 4F [header] [payload]; SINK_CAP_MSG: 4E [count] [header LE16] [PDO LE32 ...].
    /// </summary>
    internal enum TesterInstruction : byte
    {
        SINK_CAP_MSG = 0x4E,
        VDM = 0x4F,
    }

    /// <summary>
    /// First byte of a configuration register write (RegCodeCfg).
    /// CFG_MSG_TX: 8E [count] [PDO LE32 ...], the tester's Source_Capabilities (as 011's PD_Controller.SetSourceCapabilities writes it).
    /// </summary>
    internal enum TesterConfigType : byte
    {
        CFG_MSG_TX = 0x8E,
    }

    /// <summary>
    /// Internal, so visible only within this assembly. TEN_SEC / 10 is 1000 ms and 3 * TEN_SEC is
    /// 30000 ms.
    /// </summary>
    internal static class Constants
    {
        /// <summary>Ten seconds in milliseconds (WaitFor takes milliseconds).</summary>
        public const int TEN_SEC = 10000;
    }
}
