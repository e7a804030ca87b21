using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorveVo;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using USB_PDModule;
using System.Threading;
using BeltaRex.C2Gen2;
using BeltaRex.HelperDataModels;

namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        #region Private Member Variables 

        #endregion

        //! To get Eload version
        /*! This function call the controller web layer to get Eload version
        \return Version of the eload */
        public string GetEloadVersion()
        {
            string strResult=string.Empty;
            try
            {
                strResult = m_C2Controller.ReadEloadVersion();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return strResult;
        }

        /*! To disable Eload
        \param isEnable - Whether to turn on or off the Eload
        \return If Eload is enabled or disabled */
        public bool SwitchToExternalEload(bool isEnable)
        {
            bool isDisabled=false;
            try
            {
                isDisabled=m_C2Controller.enable_Disable_external_Eload(isEnable);
            }
            catch(Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return isDisabled;
        }

        /// <summary>
        /// Returns PDController instance.
        /// </summary>
        public BeltaRex.PD_Controller C2_API_Controller { get { return m_C2Controller; } }
        public BeltaRex.C2Gen2.PD_Controller_C2Gen2 C2EPR_API_Controller { get { return m_C2ControllerC2Gen2; } }

        /// <summary>
        /// Gets or sets the IP address of the controller or to establish Ethernet connection
        /// </summary>
        public string IpAddress
        {
            get
            {
                return m_ipAddress;
            }
            set
            {
                m_ipAddress = value;
            }
        }

        public C2SnifferNew ObjSniffer
        {
            get
            {
                return ModuleHelper.GRLplot.ObjSniffer;
            }
        }
        #region Public APIs
        #region HW_Configuration
        /// <summary>
        /// Initializes Controller to begin talking with Elmerex EVK.
        /// Both Controller and Application will initialize FRAM table and look for Eload Voltage.
        /// First to communicate to controller IP needs to be provided.
        /// </summary>
        /// <param name="ipAddress">IP address of Controller which needs to be connected</param>
        /// <param name="enableStreamer">the name callers give the streamer set-up, which this call always does</param>
        /// <returns>Controller connection Status</returns>
        /// 
        public int Initialize(string ipAddress, int controllerIndex = 0, bool isClearCommn = true, bool enableStreamer = true)
        {
            // Status starts at 0, meaning success; unless the version read failed on an open link,
            // it is replaced by the final GetConnectionStatus result whenever no exception is
            // thrown, so the calibration error code set below does not reach the caller on that path.
            int status = 0;
            try
            {
                error = SelvaDex.Error.UnSpecified;
                // "ip:port" gives this tester its own TCP port (two testers on one machine).
                int portSep = ipAddress.LastIndexOf(':');
                if (portSep > 0)
                {
                    BrivatraEthernetLink_C2.m_TesterPort = int.Parse(ipAddress.Substring(portSep + 1));
                    ipAddress = ipAddress.Substring(0, portSep);
                }
                m_ipAddress = ipAddress;
                {
                    // Multi-controller mode uses the controller's own Ethernet link; otherwise the
                    // shared static PD_Controller link is rebuilt for this controller index, which
                    // affects every user of that static connection.
                    if (AppFrameWork.FWAppObj.FWHost.IsMultiControllerMode_VDPWR)
                    {
                        m_C2Controller.InitializeCustomEthernetCommunication(m_ipAddress);
                        {
                            m_C2Controller.DisposeCustomEthernetCommunication();
                            m_C2Controller.multiPortEthernetLink.InitilizePort();
                            m_C2Controller.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.BUFFER_2048);
                        }
                    }
                    else
                    {
                        PD_Controller.UpdateBRIVATRAControllerConfig(controllerIndex, m_ipAddress);
                        PD_Controller.ControllerComm = ControllerCommSelect.ETHERNET;
                        // The existing link is disposed before the port is opened again so a stale
                        // socket from an earlier connection is not reused.
                        PD_Controller.EthernetCommunication.Dispose();
                        PD_Controller.EthernetCommunication.InitilizePort();

                        ModuleHelper.InitializeReqData(m_C2DataCenter, controllerIndex);

                        // A streamer store is registered for this controller index before any
                        // capture can start on it.
                        CCStreamerStore store = m_C2DataCenter.CreateStreamerStore();

                        m_C2DataCenter.AddActiveController_CCStreamer(controllerIndex, store);

                        m_C2Controller.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.BUFFER_2048);

                        // The controller is reset to its default state without a power cycle, and
                        // the short wait lets it settle before the version read.
                        m_C2Controller.Reset_Controller_DefaultState_WithoutPowerCycle();

                        WaitFor(10);
                    }
                    // A failed version read is taken as an unreachable or wrong IP address.
                    bool ret = m_C2Controller.ReadControllerVersion();
                    if (!ret)
                    {
                        error = SelvaDex.Error.IP_Address;
                        status = (int)error;
                    }
                    else
                    {
                        m_C2Controller.GetApplicationStatus();
                        m_C2SerialNumber = m_C2Controller.GetControllerSerialNo();
                        // Missing calibration data is flagged as invalid, but initialisation of
                        // serial number and FRAM data still goes on.
                        if (!FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
                        {
                            error = SelvaDex.Error.CalVol_Invalid;
                            status = (int)error;
                        }

                        // Only index 0 is stored separately; every other index writes the second
                        // serial slot.
                        if (controllerIndex == 0)
                        {
                            ModuleHelper.SerialNoCtrl_0 = m_C2SerialNumber;
                        }
                        else
                        {
                            ModuleHelper.SerialNoCtrl_1 = m_C2SerialNumber;
                        }
                        // The board data (ADC calibration) the measurement reads decode with, as the program's connect reads it.
                        if (FWAppObj.FWHost.ApplicationType == AppType.C2 || FWAppObj.FWHost.ApplicationType == AppType.C2Gen2)
                            m_C2Controller.LoadBoardDataFromFRAM((CalibLibrary.AppType)(int)FWAppObj.FWHost.ApplicationType);
                        ModuleHelper.UpdateFRAMDataIntoModel();
                    }
                }

                int connectionStatus = GetConnectionStatus();
                if (error != SelvaDex.Error.IP_Address || connectionStatus != 0)
                    status = connectionStatus;
            }
            catch
            {
                error = SelvaDex.Error.IP_Address;
                status = (int)error;
            }
            return status;
        }

        /// <summary>
        /// Configures the controller to use Type-C cable for Ccline and VChaline 
        /// </summary>
        /// <param name="port">Port on which Type-C cabling should be enabled</param>
        /// <returns>Status of api 0 if pass 1 if fail</returns>
        /// 
        public int UseTypeCCable(ControllerPort port = ControllerPort.PORT2)
        {
            // Status starts at 1 (fail) so an exception returns failure, because the catch only
            // logs.
            int status = 1;
            try
            {
                IsTesterCableConnected = false;
                SetCommPort(port);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TYPE_C_CABLE_PD_TYPEC);
                // In grouped-command mode each configuration just sent is also added to the
                // command group from the controller's data buffer, so the group keeps the same
                // order as the direct calls.
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TYPE_C_CABLE_VCONN_DISCH);
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();

                // This adds the last buffered command to the group a second time.
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();
                status = GetConnectionStatus();

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return status;
        }

        /// <summary>
        /// Configures the controller to use Tester cable for Ccline and VChaline
        /// </summary>
        /// <param name="vdm">VDM DATA if value if null default will be used Default SVID is 0xFF01</param>
        /// <param name="port">Port on which tester cabling needs to be enabled</param>
        /// <param name="ccline">eitherCC1 or CC2If emulatecable connected to 'CC1' and cable plug connected to 'CC2'</param>
        /// <returns>Status of api 0 if pass 1 if fail</returns>
        /// 
        public int UseTesterCable(VendorDefinedMessage vdm = null, ControllerPort port = ControllerPort.PORT2, EmulateCableOn ccline = EmulateCableOn.CC1)
        {
            int status = 1;
            try
            {
                IsTesterCableConnected = true;
                SetCommPort(port);
                // A null vdm is replaced with a default Discover ID response: a structured VDM
                // header with SVID 0xFF01, ID header, cert stat, product and passive cable VDOs.
                if (vdm == null)
                {
                    vdm = new VendorDefinedMessage();
                    vdm.AddStructuredVDMHeader(1, 0, 0, 1, 0xFF01);
                    vdm.AddID_HeaderVDO(0, 0, 3, false, true);
                    vdm.AddCertStatVDO(0);
                    vdm.AddProductVDO(0, 3);
                    vdm.Passive_Cable_VDO(2, 2, 20, 0, 1, 2, 0, 0, 0, 0);
                }
                List<uint> dataList = vdm.GetByteData();
                // CC2 selects the setup where the cable plug sits behind the cable; any other
                // value uses the plain tester-cable setup.
                if (ccline == EmulateCableOn.CC2)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TESTER_CABLE_PD_TYPEC_BEHIND_CABLE);
                else
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TESTER_CABLE_PD_TYPE_C);
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();

                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TESTER_CABLE_VCONN_DISCH);
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();

                // The cable's Discover ID reply is loaded for SOP' so the tester answers as the
                // emulated cable plug.
                m_C2Controller.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP_PRIME, dataList);
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();


                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TYPE_C_RP_STANDARD);
                if (IsMultipleHW_CommCalled)
                    AddDataBuffer_TesterCableConfiguration();

                status = GetConnectionStatus();

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return status;
        }
        #endregion

        #region Plot Control
        private void PlotControl_StopEvent(object sender, EventArgs e)
        {
            // The stop event ends capture with a 5000 timeout passed to StopCapture.
            StopCapture(5000);
        }

        /// <summary>
        /// Yields each full four-byte group as a little-endian or host-order uint via BitConverter,
        /// e.g. bytes 01 00 00 00 give 1.
        /// </summary>
        private IEnumerable<uint> ConvertFourBytePayloadInToUInt(List<byte> payloadLst)
        {
            uint payload = 0;
            // Only payloads longer than four bytes are split; a payload of exactly four bytes goes
            // to the single conversion below, and fewer than four bytes makes BitConverter throw.
            if (payloadLst.Count > 4)
            {
                List<byte> fourBytelst = new List<byte>();
                foreach (byte pay in payloadLst)
                {
                    // Each byte is added to the current group, and a group is emitted as soon as
                    // it holds four bytes.
                    fourBytelst.Add(pay);
                    if (fourBytelst.Count == 4)
                    {
                        payload = BitConverter.ToUInt32(fourBytelst.ToArray(), 0);
                        fourBytelst.Clear();
                        yield return payload;
                    }
                }
            }
            else
            {
                payload = BitConverter.ToUInt32(payloadLst.ToArray(), 0);
                yield return payload;
            }
        }
        /// <summary>
        /// Starts sample capture to capture HSADC or LSADC or CC line messages.
        /// call StartCapture in order acquires data, it is necessary to call this function before any other measurement function execution
        /// </summary>
        /// <param name="listOfMeasurementChannel">object list containing channels for which data needs to be captured</param>
        /// <param name="subSamplingRatio">specifies samples subsampling</param>
        /// <param name="enCableDrop">enabled cable drop(digio2)</param>
        /// <param name="bEnableLSADC">enable LSADC data acuisition</param>
        /// <param name="bEnableCCLine">enable capturign CC Line</param>
        /// <param name="socBufferSize">specify the controller soc buffer size</param>
        /// <param name="port">Port on which data to capture from controller is attached</param>
        /// <param name="bEnableHSADC">enable/disble HSADC data acquisition</param>
        /// <returns>Status of api 0 Success/1 fail</returns>
        /// 
        public int StartCapture(List<MeasurementChannel> listOfMeasurementChannel = null, int subSamplingRatio = 1000, bool enCableDrop = false, bool bEnableLSADC = true, bool bEnableCCLine = true, int socBufferSize = 1, ControllerPort port = ControllerPort.PORT2, bool bEnableHSADC = false)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // A capture already running is left as is; the call then only refreshes status,
                // and the new channels and buffer size are ignored.
                if (!StreamerStatus)
                {
                    AppFrameWork.LSADC_Configuration LSADCToRead = null;
                    // Running data threads are aborted before a new streamer is started so two
                    // captures do not fill the same store.
                    m_C2DataCenter.SafeAbortAllThreads();
                    if (listOfMeasurementChannel != null)
                    {
                        LSADCToRead = GetConfiguredADChannels(listOfMeasurementChannel);
                    }
                    else
                    {
                        List<MeasurementChannel> listComm = new List<MeasurementChannel>();
                        bool isListNull = false;
                        // A null or empty channel list falls back to VBUS protection and VBUS
                        // discharge channels, and that list is stored for later captures.
                        if (m_PlotDisplayChannel == null)
                            isListNull = true;
                        else if (m_PlotDisplayChannel.Count == 0)
                            isListNull = true;
                        else
                            listComm.AddRange(m_PlotDisplayChannel);
                        if (isListNull)
                        {
                            listComm.Add(MeasurementChannel.IN_Vbus_Prot);
                            listComm.Add(MeasurementChannel.EN_Vbus_Discharge);
                        }
                        m_PlotDisplayChannel = listComm;
                        LSADCToRead = GetConfiguredADChannels(m_PlotDisplayChannel);
                        listOfMeasurementChannel = m_PlotDisplayChannel;
                    }
                    STREAMER_BUFFER_SIZE bufSize = STREAMER_BUFFER_SIZE.BUFFER_2048;
                    // Values not defined in the buffer size enum fall back to BUFFER_2048 instead
                    // of being cast blindly.
                    if (Enum.IsDefined(typeof(STREAMER_BUFFER_SIZE), socBufferSize))
                    {
                        bufSize = (STREAMER_BUFFER_SIZE)socBufferSize;
                    }
                    m_C2Controller.SetStreamerBufferSize(bufSize);

                    String streamID = "SampleCapture";
                    m_C2DataCenter.StartStreamer(streamID, LSADCToRead.GetAllChannels(), subSamplingRatio, false, bEnableHSADC, true, enCableDrop, bEnableLSADC, bEnableCCLine);

                    StreamerStatus = true;
                    // With neither LSADC nor CC line enabled, the streamer is not treated as
                    // running, so the next call starts it again.
                    if (bEnableLSADC == false && bEnableCCLine == false)
                        StreamerStatus = false;
                }
                status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, MethodInfo.GetCurrentMethod().Name, ex);
            }
            return status;
        }

        /// <summary>
        /// The call above under the other names callers give its parameters (channels, timer
        /// duration, port); onlyDecode, isSoP, isStreamOnly, loadSelect and isADCReset have no
        /// counterpart in this capture and are not used.
        /// </summary>
        public int StartCapture(ControllerPort port, List<MeasurementChannel> channels, int timerDurationMs, bool onlyDecode, bool isSoP, bool isStreamOnly, int loadSelect, bool isADCReset)
        {
            return StartCapture(channels, timerDurationMs, port: port);
        }

        /// <summary>
        /// The call above with the port named controllerPort.
        /// </summary>
        public int StartCapture(List<MeasurementChannel> listOfMeasurementChannel, int subSamplingRatio, ControllerPort controllerPort)
        {
            return StartCapture(listOfMeasurementChannel, subSamplingRatio, port: controllerPort);
        }

        /// <summary>
        /// The call above under the other names callers give its parameters (sampleRate is the
        /// sub-sampling, with the channels already listed); enableSPLMonitor, enableUsbPd,
        /// enablecheckcapsmarker, busvoltage and enableBistRxMonitor have no counterpart in this capture
        /// and are not used.
        /// </summary>
        public int StartCapture(int sampleRate, bool enableSPLMonitor = false, bool enableUsbPd = true, bool enablecheckcapsmarker = false, uint busvoltage = 0, ControllerPort port = ControllerPort.PORT2, bool enableBistRxMonitor = false)
        {
            return StartCapture(null, sampleRate, port: port);
        }

        public int StartCapture(List<MeasurementChannel> plotDisplayChannels, int sampleRate, bool enableSPLMonitor, bool enableUsbPd, bool enablecheckcapsmarker, uint busvoltage, ControllerPort port, bool enableBistRxMonitor)
        {
            return StartCapture(plotDisplayChannels, sampleRate, port: port);
        }

        /// <summary>
        /// The call above under the other names callers give its parameters (usbMux is the port);
        /// doForceReset, waitForEvent, sniffCapture, usbDegree and controlADCRead have no
        /// counterpart in this capture and are not used.
        /// </summary>
        public int StartCapture(List<MeasurementChannel> listOfMeasurementChannel, int subSamplingRatio, ControllerPort usbMux, bool doForceReset, bool waitForEvent, bool sniffCapture, int usbDegree, bool controlADCRead)
        {
            return StartCapture(listOfMeasurementChannel, subSamplingRatio, port: usbMux);
        }

        /// <summary>
        ///Creates and provides empty list for measurement channels to capture on elmerex controller
        ///and provides list back
        /// </summary>
        /// <returns>Measurement channels object with assigned values in specified range</returns>
        /// 
        public List<MeasurementChannel> CreatePlotDisplayList(MeasurementChannel channel = MeasurementChannel.UnDefined)
        {
            // Any earlier channel list is thrown away; UnDefined gives an empty list.
            m_PlotDisplayChannel = new List<MeasurementChannel>();
            if (channel != MeasurementChannel.UnDefined)
            {
                m_PlotDisplayChannel.Add(channel);
            }
            return m_PlotDisplayChannel;
        }

        /// <summary>
        ///Appends particular channel to list of measurement channels to capture from elmerex controller
        /// </summary>
        /// <returns>Measurement channels object with assigned values in specified range</returns>
        /// 
        public List<MeasurementChannel> AddPlotDisplayList(MeasurementChannel channel)
        {
            try
            {
                if (m_PlotDisplayChannel == null)
                {
                    m_PlotDisplayChannel = new List<MeasurementChannel>();
                }
                // UnDefined is not added, and the same channel can be added more than once.
                if (channel != MeasurementChannel.UnDefined)
                {
                    m_PlotDisplayChannel.Add(channel);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, MethodInfo.GetCurrentMethod().Name, ex);
            }
            return m_PlotDisplayChannel;
        }
        #endregion

        #region HW_Configuration
        /// <summary>
        /// Configures controller to internally short either VCON(power supply line) or VBUS(power delivery line)
        /// Does not require to call start capture in case of VBus shorting to ground
        /// Internal shorting will be done the otherway depending on which is not shorted to ground
        /// </summary>
        /// <param name="EnableShort">true if shorting need to be enabled</param>
        /// <param name="port">Port on which shorting needs to be enabled</param>
        /// <returns>Status of the api - 0 is pass 1 if fail</returns>
        public int ShortVBUSLine(bool EnableShort, ControllerPort port = ControllerPort.PORT2)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // Enabling the short leaves both lines floating for the short setup; disabling
                // first routes both lines to the LSADC and then shorts them to ground, and the two
                // steps run in that order.
                if (EnableShort)
                    m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.SHORT_VBUS_VCONN_FLOAT);
                else
                {
                    m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.BOTH_VBUS_VCONN_TO_LSADC);
                    m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.SHORT_VBUS_VCONN_TO_GND);
                }
                // The result of the shorting calls is ignored; only the connection status is
                // returned.
                status = GetConnectionStatus();

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, MethodInfo.GetCurrentMethod().Name, ex);
            }
            return status;
        }

        /// <summary>
        /// To Write any message to the Log File
        /// </summary>
        /// <param name="discription">Description which need to be added with exception</param>
        /// <param name="ex">Exception which occured</param>
        /// 
        public void DebugLogger(string discription, Exception ex)
        {
            UsbPDHelper.WriteDebugLog(discription, ex);
        }

        /// <summary>
        /// Enables QC legacy mode on controller QC2.0 or QC3.0 or can be disabled
        /// </summary>
        /// <param name="enable">True if legacy mode needs to be enabled False to disable</param>
        /// <returns>returns true if success false if not</returns>
        public bool EnableQcLegacyMode(bool enable)
        {
            return m_C2Controller.EnableQcLegacyMode(enable);
        }

        /// <summary>
        /// Floats DP or DN line
        /// </summary>
        /// <param name="enable">True if DP/DN need to be enabled</param>
        /// <returns>returns true if success false if not</returns>
        public bool FloatDpDn(bool enable)
        {
            return m_C2Controller.FloatDpDn(enable);
        }
        /// <summary>
        /// Floats dp and dn lines on both sides
        /// </summary>
        /// <returns>returns true if success false if not</returns>
        public bool FloatBothDpDn()
        {
            return m_C2Controller.FloatBothDpDn();
        }

        /// <summary>
        /// Sleeps iRepeatCount times for iDelayMilliSecond each, so the total wait is their
        /// product; a count of zero or less returns at once.
        /// </summary>
        private void CustomThreadSleep(int iDelayMilliSecond, int iRepeatCount)
        {
            for (int i = 0; i < iRepeatCount; i++)
                Thread.Sleep(iDelayMilliSecond);
        }
        /// <summary>
        /// Builds an extended message header: data size in the low bits, RequestChunk at bit 10,
        /// ChunkNumber from bit 11 and Chunk at bit 15. For datasize 26, RequestChunk 0,
        /// ChunkNumber 1, Chunk 1 the result is 26 | 0x800 | 0x8000 = 0x881A.
        /// </summary>
        private uint ExtendedHeaderConfiguration(uint datasize, uint RequestChunk, uint ChunkNumber, uint Chunk)
        {
            uint header = 0;
            try
            {
                // Inputs are not masked, so a datasize above 10 bits or a ChunkNumber above 4 bits
                // spills into the neighbouring fields.
                header = datasize;
                header |= RequestChunk << 10;
                header |= ChunkNumber << 11;
                header |= Chunk << 15;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, MethodInfo.GetCurrentMethod().Name, ex);
            }
            // The computed header is also kept in ExtendedHeader, so the last call's value stays
            // visible to the rest of the class.
            return ExtendedHeader = header;
        }
        /// <summary>
        /// Busy-waits on the wall clock instead of sleeping, so the calling thread holds a CPU core
        /// for the whole delay.
        /// </summary>
        private void TimerDelay(int Delay_MilliSeconds)
        {
            try
            {
                tStartTime = System.DateTime.Now.TimeOfDay;
                // The comparison uses the full date and time, so a delay that crosses midnight
                // still ends.
                DateTime ComparisionTime = System.DateTime.Now.AddMilliseconds(Delay_MilliSeconds);

                while (true)
                {
                    if (System.DateTime.Now > ComparisionTime)
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, MethodInfo.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// Issues Discover ID and Discover SVIDs to the cable plug (SOP') and returns every
        /// captured CC-line message. The one-second waits give the replies time to reach the
        /// capture buffer before it is read.
        /// </summary>
        private List<PDMessage> VDMDataCaputre()
        {
            List<PDMessage> msgLst = new List<PDMessage>();
            try
            {
                // A closed port is only reported on the console; the commands below are still
                // sent.
                if (PD_Controller.EthernetCommunication.IsPortOpen == false)
                {
                    Console.WriteLine("Could not connect to Tester. Please check the connection or driver");
                }
                // The sequence stop flag is checked before and between commands so a stop request
                // ends the exchange early with whatever has been collected, which may be an empty
                // list.
                if (FWAppObj.FWHost.StopRunSequence == true)
                    return msgLst;

                // VCONN discharge configuration is set before the SOP' commands are sent.
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TESTER_CABLE_VCONN_DISCH);
                m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_CMD_DISCOVER_ID, null, SOP_TYPE.SOP_PRIME);
                Thread.Sleep(1000);
                m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_CMD_DISCOVER_SVIDS, null, SOP_TYPE.SOP_PRIME);
                if (FWAppObj.FWHost.StopRunSequence == true)
                    return msgLst;
                Thread.Sleep(1000);
                msgLst.AddRange(m_C2DataCenter.GetCCLineMsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release,MethodInfo.GetCurrentMethod().Name+ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return msgLst;
        }

        /// <summary>
        /// Scans captured messages on the given SOP for the device's own replies and records its
        /// request, capabilities and Discover ACKs. Later matches overwrite earlier ones, so the
        /// last message of each kind wins. Returns true if any role-defining message was found.
        /// </summary>
        private bool UpdateNonCableDutInfo(List<PDMessage> MsgList, SOP_TYPE DUT_SOP = SOP_TYPE.SOP)
        {
            bool RetFlag = false;
            try
            {
                for (int i = 0; i < MsgList.Count; i++)
                {
                    if (MsgList[i].sopType == DUT_SOP)
                    {
                        // Messages sent by the tester are skipped so only what the attached device
                        // sent decides its role.
                        if (!MsgList[i].IsTesterMsg)
                        {
                            PDOData pdb = UsbPDHelper.GetHeaderDetails(MsgList[i].Header, MsgList[i].sopType, MsgList[i].msgType);

                            PDOElement pdoMsgExtended = new PDOElement();
                            PDOElement pdoMsgType = new PDOElement();
                            PDOElement pdomsgNumInMsgHeader = new PDOElement();

                            UsbPDHelper.TryGetHeaderMsgElement(pdb, PDOEnum.Extenededd, out pdoMsgExtended);
                            UsbPDHelper.TryGetHeaderMsgElement(pdb, PDOEnum.MSG_TYPE, out pdoMsgType);
                            UsbPDHelper.TryGetHeaderMsgElement(pdb, PDOEnum.PD_Revision, out pdomsgNumInMsgHeader);
                            PDOElement pdomsgMsg5Type5 = pdb.GetPDOElement(PDOEnum.PSOPType5_Msg, "");
                            MsgType msgDirection = UsbPDHelper.GetPD_MsgType(pdoMsgType.ParamValue, pdoMsgExtended.ParamValue, pdomsgNumInMsgHeader.ParamValue, pdomsgMsg5Type5.ParamValue);

                            List<PDOData> pdoDataList = MsgList[i].PdoList;
                            // This is a separate if, not part of the chain below, so a request is
                            // recorded and role detection still continues for the same message.
                            if (msgDirection == MsgType.PDMSG_REQUEST)
                            {
                                DutRequest = MsgList[i];
                                RetFlag = true;
                            }
                            // A source capabilities message marks the device as a source; if a
                            // sink capabilities message also appears, DUTType ends as whichever
                            // came later, while both DFP_Src and UFP_Snk stay true.
                            if (msgDirection == MsgType.PDMSG_SRC_CAP)
                            {
                                DutCaps_Source = MsgList[i];
                                DUTType = USBPDDeviceType.Desktop_DFP_Source;
                                DFP_Src = true;
                                RetFlag = true;
                            }
                            else if (msgDirection == MsgType.PDMSG_SNK_CAP)
                            {
                                DutCaps_Sink = MsgList[i];
                                DUTType = USBPDDeviceType.DUT_UFP_Sink;
                                UFP_Snk = true;
                                RetFlag = true;
                            }
                            else if (msgDirection == MsgType.PDMSG_VENDOR_DEFINED)
                            {
                                PDOElement VDMCommand = new PDOElement();
                                PDOElement VDMCmdType = new PDOElement();
                                PDOElement VDMStructCheck = new PDOElement();
                                if (UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VDMCommand, out VDMCommand))
                                {
                                    if (UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VenID_VendorSpecific, out VDMCmdType))
                                    {
                                        VDM_CMD CMDHeader = (VDM_CMD)VDMCommand.ParamValue;
                                        VDM_CMD_Type CMDType = (VDM_CMD_Type)VDMCmdType.ParamValue;
                                        if (CMDHeader == VDM_CMD.VDM_CMD_DISCOVER_ID && CMDType == VDM_CMD_Type.CMD_RESPONDER_ACK)
                                        {
                                            DutNonCableVDM_DiscID_ACK = MsgList[i];
                                            VDMStructCheck = new PDOElement();
                                            UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VDM_Structc, out VDMStructCheck);
                                        }
                                        if (CMDHeader == VDM_CMD.VDM_CMD_DISCOVER_SVIDS && CMDType == VDM_CMD_Type.CMD_RESPONDER_ACK)
                                        {
                                            DutNonCableVDM_DiscSVID_ACK = MsgList[i];
                                            VDMStructCheck = new PDOElement();
                                            UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VDM_Structc, out VDMStructCheck);
                                        }
                                    }

                                }
                                // VDMStructCheck stays a fresh element unless a Discover ID or
                                // Discover SVIDs ACK was read, so its ParamValue is the default
                                // value for any other vendor-defined message. Values 3 or 4 set
                                // the type to UCSI_Device.
                                if (VDMStructCheck.ParamValue == 3 || VDMStructCheck.ParamValue == 4)
                                {
                                    DUTType = USBPDDeviceType.UCSI_Device;
                                    RetFlag = true;
                                }
                            }
                            else if (msgDirection == MsgType.PDMSG_EPR_SRC_CAP)
                            {
                                DutCaps_Source = MsgList[i];
                                DUTType = USBPDDeviceType.Desktop_DFP_Source;
                                DFP_Src = true;
                                RetFlag = true;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return RetFlag;
        }

        /// <summary>
        /// Cable version of the scan: it ignores DUT_SOP and checks every message the device sent.
        /// It only records Discover ID and SVIDs ACKs and may set UCSI_Device, never source or sink
        /// roles.
        /// </summary>
        private bool UpdateCableDutInfo(List<PDMessage> MsgList, SOP_TYPE DUT_SOP = SOP_TYPE.SOP_P)
        {
            bool RetFlag = false;
            try
            {
                for (int i = 0; i < MsgList.Count; i++)
                {
                    if (!MsgList[i].IsTesterMsg)
                    {
                        PDOData pdb = UsbPDHelper.GetHeaderDetails(MsgList[i].Header, MsgList[i].sopType, MsgList[i].msgType);

                        PDOElement pdoMsgExtended = new PDOElement();
                        PDOElement pdoMsgType = new PDOElement();
                        PDOElement pdomsgNumInMsgHeader = new PDOElement();

                        UsbPDHelper.TryGetHeaderMsgElement(pdb, PDOEnum.Extenededd, out pdoMsgExtended);
                        UsbPDHelper.TryGetHeaderMsgElement(pdb, PDOEnum.MSG_TYPE, out pdoMsgType);
                        UsbPDHelper.TryGetHeaderMsgElement(pdb, PDOEnum.PD_Revision, out pdomsgNumInMsgHeader);
                        PDOElement pdomsgMsg5Type5 = pdb.GetPDOElement(PDOEnum.PSOPType5_Msg, "");
                        MsgType msgDirection = UsbPDHelper.GetPD_MsgType(pdoMsgType.ParamValue, pdoMsgExtended.ParamValue, pdomsgNumInMsgHeader.ParamValue, pdomsgMsg5Type5.ParamValue);

                        List<PDOData> pdoDataList = MsgList[i].PdoList;

                        if (msgDirection == MsgType.PDMSG_VENDOR_DEFINED)
                        {
                            PDOElement VDMCommand = new PDOElement();
                            PDOElement VDMCmdType = new PDOElement();
                            PDOElement VDMStructCheck = new PDOElement();
                            if (UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VDMCommand, out VDMCommand))
                            {
                                if (UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VenID_VendorSpecific, out VDMCmdType))
                                {
                                    VDM_CMD CMDHeader = (VDM_CMD)VDMCommand.ParamValue;
                                    VDM_CMD_Type CMDType = (VDM_CMD_Type)VDMCmdType.ParamValue;
                                    if (CMDHeader == VDM_CMD.VDM_CMD_DISCOVER_ID && CMDType == VDM_CMD_Type.CMD_RESPONDER_ACK)
                                    {
                                        DutCableVDM_DiscID_ACK = MsgList[i];
                                        VDMStructCheck = new PDOElement();
                                        UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VDM_Structc, out VDMStructCheck);
                                    }
                                    if (CMDHeader == VDM_CMD.VDM_CMD_DISCOVER_SVIDS && CMDType == VDM_CMD_Type.CMD_RESPONDER_ACK)
                                    {
                                        DutCableVDM_DiscSVID_ACK = MsgList[i];
                                        VDMStructCheck = new PDOElement();
                                        UsbPDHelper.TryGetPayloadMsgElement(pdoDataList, PDOEnum.VDM_Structc, out VDMStructCheck);
                                    }
                                }

                            }
                            if (VDMStructCheck.ParamValue == 3 || VDMStructCheck.ParamValue == 4)
                            {
                                DUTType = USBPDDeviceType.UCSI_Device;
                                RetFlag = true;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release,MethodInfo.GetCurrentMethod().Name+ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return RetFlag;
        }
        #endregion

        #region HWConfiguration
        //! Controls the short Vbus line to ground
        /*! 
\param IsEnable To enable or disable the short
\param shortingTime_milliSec Time to short the Vbus line in milliseconds
\param port Port of the controller to configure
\return true if success false if not
*/
        public bool ShortVbustoGround(bool IsEnable, int shortingTime_milliSec, ControllerPort port = ControllerPort.PORT2)
        {
            bool result = false;
            try
            {
                SetCommPort(port);
                if (IsEnable)
                {
                    result = m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.SHORT_VBUS_VCONN_FLOAT);
                    // Each call overwrites result, so only the last hardware call decides the
                    // return value.
                    result = m_C2Controller.EnableTBTshorting(false, (uint)shortingTime_milliSec);
                }
                else
                {
                    result = m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.BOTH_VBUS_VCONN_TO_LSADC);
                    result = m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.SHORT_VBUS_VCONN_TO_GND);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return result;
        }

        /*! 
\param IsEnable To enable or disable the short
\param shortingTime_milliSec Time to short the Vbus line in milliseconds
\param Vconnlodg whether to select the upstream or downstream Vcon central loading
\param port Port of the controller to configure
\return true if success false if not
*/
        public bool ShortVconntoGround(bool IsEnable, int shortingTime_milliSec, VCONNLoading Vconnlodg = VCONNLoading.UNDEFINED, ControllerPort port = ControllerPort.PORT2)
        {
            bool result = false;
            try
            {
                SetCommPort(port);
                bool isUpstream = false;
                // DOWNSTREAM loading sets isUpstream to true; UNDEFINED and every other value pass
                // false.
                if (Vconnlodg == VCONNLoading.DOWNSTREAM)
                    isUpstream = true;
                if (IsEnable)
                {
                    m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.SHORT_VBUS_VCONN_FLOAT);
                    // The result of the float configuration call above is not kept; only the timed
                    // VCONN short decides success.
                    result = m_C2Controller.EnableVCONNTBTshorting(false, (uint)shortingTime_milliSec, isUpstream);

                }
                else
                {
                    m_C2Controller.SetTBTVConnShortConfiguration(TBT_Configuration.BOTH_VBUS_VCONN_TO_LSADC, false);
                    result = m_C2Controller.SetTBTVConnShortConfiguration(TBT_Configuration.SHORT_VBUS_VCONN_TO_GND, false);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Release, MethodInfo.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.UnSpecified);
            }
            return result;
        }
        /// <summary>
        /// Copies the controller's last configuration buffer into a new grouped message;
        /// m_GrpCmdList must already exist, otherwise the error is only logged and the connection
        /// status is still returned.
        /// </summary>
        private int AddDataBuffer_TesterCableConfiguration()
        {
            try
            {
                byte[] cfgBuf = m_C2Controller.m_databuffer_PDC;
                FwMsgCfg cfgMsg = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP_MSG, true);
                cfgMsg.MsgHdrPld.AddRange(cfgBuf);
                m_GrpCmdList.msgList.Add(cfgMsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, MethodInfo.GetCurrentMethod().Name, ex);
            }
            return GetConnectionStatus();
        }

        //! To emulate to PPS capable TA for testing
        /*! 
\param enableQcSource true to enable QC source
*/
        public void EmulateQCSource(bool enableQcSource)
        {
            m_C2Controller.EmulateTesterQC2_3source(enableQcSource);
        }
        #endregion
        #endregion
    }
}
