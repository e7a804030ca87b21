using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using AppFrameWork;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using BeltaRex;
using NorveVo;


namespace TelveRo
{
    public class BrivatraC2Controller
    {
        Host  m_Host;
        PD_Controller   m_C2Controller;
        DataStreamService m_C2DataCenter;
        string m_C2SerialNumber = "";
        string m_ipAddress;
        NorveVo.Error error ;
        bool m_hostCreated = false;
        bool DFP_Src = false;
        bool UFP_Snk = false;

        //Usb-PD Register Specifications defined in Excel Sheet - USB PD registers.xlsx
        //codes C0-DF  =  Runtime
        //codes 80-BF  =  Configuration
        //Runtime Registers  -"0xDC"  =
        //Configuration registers - "0xD5"
        private byte RegCodeCfg = 0xD5;
        private byte RegCodeRuntime = 0XDC;
        private byte DevAddress = 0x00;

        private uint ExtendedHeader ;


        //Variable to store the previous packet from tester and Dut.
        List<PDMessage> PDpackets = new List<PDMessage>();
        PDMessage DutCaps_Source = null;
        PDMessage DutCaps_Sink = null;
        PDMessage DutNonCableVDM_DiscID_ACK = null;
        PDMessage DutNonCableVDM_DiscSVID_ACK = null;
        PDMessage DutCableVDM_DiscID_ACK = null;
        PDMessage DutCableVDM_DiscSVID_ACK = null;
        PDMessage DutRequest = null;
        SpecRevision TesterPDSpecRevision = SpecRevision.rev2_0;
        USBPDDeviceType DUTType;


        TimeSpan tStartTime = DateTime.Now.TimeOfDay;
        C2Sniffer m_objSniffer = null;
        Thread m_ThreadPlot = null;
        string m_PlotName = "";
        List<MeasurementChannel> m_PlotDisplayChannel;
        bool StreamerStatus = false;
        bool isSignalPlotOpen = false;
        bool IsTesterCableConnected = true;

        /// <summary>
        /// IP address of the tester
        /// </summary>
        public string IpAddress
        {
            get { return m_ipAddress; }
            set { m_ipAddress = value; }
        }

        public BrivatraC2Controller()
        {
            // The host is created on its own STA thread because it is Windows Forms based. The
            // constructor polls every 100 ms and stops waiting after 100 polls (about 10 s) even
            // if the host is still not created, in which case m_Host is read as null.
            if (FWAppObj.FWHost == null)
            {
                Thread h = new Thread(StartHost);
                h.SetApartmentState(ApartmentState.STA);
                h.Start();
                int countWait = 0;

                do
                {
                    Thread.Sleep(100);
                    countWait++;
                    if (countWait > 100) break;
                } while (!m_hostCreated);
            }
            m_PlotDisplayChannel = new List<MeasurementChannel>();
            // This is read after the wait so that it picks up the host set by StartHost.
            m_Host = FWAppObj.FWHost;
          
        }

        private void StartHost()
        {
            FWAppObj.FWHost = new Host("");
            m_hostCreated = true;
        }

        /// <summary>
        /// Get the Controller's serial number
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            return m_C2SerialNumber;
        }

        /// <summary>
        /// Method to connect to the Tester. The program needs to be run in Administrator mode
        /// </summary>
        /// <param name="ipAddress">ipAddress of the tester which will display on 
        /// the top-left corner of the screen if the tester is powered on</param>
        /// <returns>Any error encountered while connecting to the Tester.</returns>
        public int Initialize(string ipAddress)
        {
            int Res = (int)Error.NoError; // No Error
            error = Error.NoError;
            try
            {
                m_ipAddress = ipAddress;
                m_C2Controller = new PD_Controller();
                m_C2DataCenter = new DataStreamService();
                m_C2DataCenter.isDetachreq = false;

                // The Ethernet configuration is cleared and set to this one address before the
                // link is opened, so the link uses only that address.
                BeltaRex.PD_Controller.ClearBRIVATRAControllerEthernetConfig();
                BeltaRex.PD_Controller.UpdateBRIVATRAControllerConfig(0, m_ipAddress);
                m_C2Controller.InitBRIVATRAEthernetlink();
                // Reading the version is the first round trip. If it fails, the result is a
                // connection error and the serial number and calibration checks are skipped.
                bool res = m_C2Controller.ReadControllerVersion();
                if (res == false)
                {
                    error = Error.ConnectionError;
                    Res = (int)error;
                }
                else
                {
                    m_C2SerialNumber = m_C2Controller.GetControllerSerialNo();
                    // The connection is good at this point, but missing calibration data still
                    // produces a nonzero result. The serial number has already been stored.
                    if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead == false)
                    {
                        error = Error.CalibrationFileNotFoundError;
                        Res = (int)error;
                    }
                }
            }
            catch
            {
                // Any exception, including one from constructing the controller objects, is
                // reported as a connection error.
                error = Error.ConnectionError;
                Res = (int)error;
            }
            return Res;
        }

        /// <summary>
        /// Method to configure the USB-PD revision the tester must follow 
        /// </summary>
        /// <param name="specRevision">Supported PD versions are 1.0, 2.0, 3.0</param>
        /// <param name="port">Physical Port to which the method call must be done</param>
        /// <returns>Any error encountered while carrying out the method.</returns>
        public int SetPdSpecificationRevision(SpecRevision specRevision, ControllerPort port=ControllerPort.Port1)
        {
            TesterPDSpecRevision = specRevision;
            int Res = (int)Error.NoError;
            SetCommPort(port);
            m_C2Controller.SetTesterMsgRevNum((int)specRevision, false);
            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// This method is used to configure the Source's fixed power data object which will be sent in Source_capabilities PD message 
        /// </summary>
        /// <param name="objSourceCapability">Instance of SourceCapability object created in user's code. Peak Current Setting is only applicable in USB-PD 2.0, </param>
        /// <param name="port">Physical Port to which the method call must be done</param>
        /// <returns>Any error encountered while carrying out the method.</returns>
        public int SetSourceCapability(SourceCapability objSourceCapability, ControllerPort port = ControllerPort.Port1)
        {
            int Res = (int)Error.NoError; 
            SetCommPort(port);

            List<uint> data = objSourceCapability.GetByteData();
            List<byte> temp = new List<byte>();

            //C2 Required formatting
            temp.Add((byte)((byte)PROTOCOL_REG_ENABLE.BIT0 | (byte)PROTOCOL_REG_ENABLE.BIT2));
            // The PDO count is a single byte, so only the low 8 bits of data.Count reach the
            // tester.
            temp.Add((byte)data.Count);
            temp.Add((byte)0x41);
            temp.Add((byte)0x00);


            // Each 32-bit PDO is written least significant byte first, so 0x0001912C goes out as
            // 2C 91 01 00. The block is 4 header bytes plus 4 bytes per PDO, so two PDOs make 12
            // bytes.
            for(int i=0;i<data.Count;i++)
            {
                temp.Add((byte)((data[i] >> 0) & 0xFF));
                temp.Add((byte)((data[i] >> 8) & 0xFF));
                temp.Add((byte)((data[i] >> 16 ) & 0xFF));
                temp.Add((byte)((data[i] >> 24) & 0xFF));
            }

            m_C2Controller.WriteReg(RegCodeCfg, DevAddress, temp.ToArray(), temp.Count, "SetSourceCap");
            Res = GetConnectionStatus();
            return Res;
        }


        /// <summary>
        /// Use this method to configure the tester  for USB Type-C Cable Connection.So the tester can act as a Source or Sink with VCONN 
        /// (0.5 A per orientation from 3.0v to 5.5V) can be sensed and/or sourced.
        /// </summary>
        /// <param name="port">Physical Port to which the method call must be done</param>
        /// <returns>Any error encountered while carrying out the method.</returns>
        public int UseTypeCCable(ControllerPort port = ControllerPort.Port1)
        {
            int Res = 1; // Error
            IsTesterCableConnected = false;
            SetCommPort(port);
            //Prevent to send VDM_DISCOV_ID - GOODCRC and VDM_DISCOV_ID - VDM_REQUEST
            //and VDM_DISCOV_ID - First-ACK. It should only send after the first Attach.
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.StopAltmodeVdmDiscovID);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ProceedWithNormalContract);
            m_C2Controller.ConfigureDpAltModeVDM_DISCOV_ID_INIT(true, true);
            Res = GetConnectionStatus();
            return Res;
        }


        /// <summary>
        /// Use this method to configure the tester for Passive Cable Connection, where the 
        /// tester cannot act as a Source with VCONN, it can indeed sink VCONN (0.5 A per orientation from 3.0 v to 5.5V) to any device modeled 
        /// In the super speed and super speed + router (i.e DFP Device and UFP HUb or DFP device and UFP device )
        /// Failing to set this cable acting correctly in Super Speed or Super Speed plus mode will result in passive cable receiving extra
        /// current from tester causing it to duplicatedly accept source capabilities and inturn pre mature contract negotiation, cable reset and normal devide connection error.
        /// </summary>
        /// <param name="vdm">Passive Cable VDO details which the cable must respond for VDM_DISCOV_ID. If the cable
        /// data is null default cable data will be used</param>
        /// <param name="port">Physical Port to which the method call must be done</param>
        /// <returns>Any error encountered while carrying out the method.</returns>
        public int UseTesterCable(VendorDefinedMessage vdm = null, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 1; //Error
            IsTesterCableConnected = true;
            SetCommPort(port);
            if (vdm == null)
            {
                // This default passive cable response is used when no VDM is given.
                vdm = new VendorDefinedMessage();
                vdm.AddStructuredVDMHeader(1, 0, 0, 1, 0xFF01, 1);
                vdm.AddID_HeaderVDO(0, 0, 3, false, true, false);
                vdm.AddCertStatVDO(0);
                vdm.AddProductVDO(0, 3);
                vdm.Passive_Cable_VDO(2, 2, 0x14, 0, 1, 2, 0x00, 0x00, 0x00);
            }

            List<uint> data = vdm.GetByteData();


            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConnectorCableEmulation);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_ACT_AS_SINK);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.IgnoreGoodcrcAtcoonect);
            m_C2Controller.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP_PRIME, data);
            m_C2Controller.ConfigureDpAltModeVDM_DISCOV_ID_INIT(true, true);
            Res = GetConnectionStatus();
            return Res;
        }


        /// <summary>
        /// This method is used to configure the Vbus capacitance when the tester is Sink or Sourcing less current
        /// to the DUT
        /// </summary>
        /// <param name="capacitance">Capacitance to be relayed to the DUT. Most optimal setting is to choose the closest multiple. </param>
        public void SetTesterVBUSCapacitance(Tester_VBus_Capacitance capacitance)
        {
            if (capacitance == Tester_VBus_Capacitance.CapacitnaceIs50to500uF)
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TBT_USB_PD_SOURCE_CAPACITOR_50uF);
            else if (capacitance == Tester_VBus_Capacitance.CapacitnaceIs500to1000uF)
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TBT_USB_PD_SOURCE_CAPACITOR_500uF);
            else if (capacitance == Tester_VBus_Capacitance.CapacitnaceIs1msto2ms)
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TBT_USB_PD_SOURCE_CAPACITOR_1000uF);
            else if (capacitance == Tester_VBus_Capacitance.CapacitnaceIs2msto10ms)
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.TBT_USB_PD_SOURCE_CAPACITOR_2000uF);
        }


        /// <summary>
        /// This method is used to configure the Sink's fixed power data object which will be sent in Sink_capabilities PD message 
        /// </summary>
        /// <param name="objSinkCapability">Instance of SinkCapability object created in user's code.</param>
        /// <param name="port">Physical Port to which the method call must be done</param>
        /// <returns>Any error encountered while carrying out the method.</returns>
        public int SetSinkCapability(SinkCapability objSinkCapability, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);


            List<uint> data = objSinkCapability.GetByteData();
            List<byte> temp = new List<byte>();

            //C2 Required formatting
            temp.Add((byte)PROTOCOL_REG_ENABLE.BIT1);
            temp.Add((byte)data.Count);
            temp.Add((byte)0x44);
            temp.Add((byte)0x00);


            // Same little-endian packing as the source capabilities: 4 header bytes, then 4 bytes
            // per sink PDO.
            for (int i = 0; i < data.Count; i++)
            {
                temp.Add((byte)((data[i] >> 0) & 0xFF));
                temp.Add((byte)((data[i] >> 8) & 0xFF));
                temp.Add((byte)((data[i] >> 16) & 0xFF));
                temp.Add((byte)((data[i] >> 24) & 0xFF));
            }

            m_C2Controller.WriteReg(RegCodeCfg, DevAddress, temp.ToArray(), temp.Count, "SetSinkCap");
            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// Use this method to Configure internal streaming of tester data buffer and plot the captured real 
        /// time data after successful completion Connection.
        /// </summary>
        /// <param name="channelList">List of Measurement Channels to be displayed on the plot control</param>
        /// <param name="name">Name of the PLot Window</param>
        /// <returns>Any errors found while plotting the waveforms.</returns>
        public int ShowPlot(List<MeasurementChannel>channelList = null,string name="")
        {
            int Res = 0;// No Error
            //Signal Plot Window Parameters
            if (!isSignalPlotOpen)
            {
                try
                {
                    bool createNew = false;
                    if (m_objSniffer == null)
                        createNew = true;
                    else if (m_objSniffer != null && m_objSniffer.IsDisposed == true)
                        createNew = true;
                    else
                    {
                        // A live window is disposed before a new one is created.
                        m_objSniffer.DisposePlotControl();
                        m_objSniffer.Dispose();
                        createNew = true;
                    }

                    if (createNew)
                    {
                        if (channelList == null)
                        {
                            // The fallback order is the saved display list, then DP_5V and CC1.
                            bool setDefaultDp = false;
                            if (m_PlotDisplayChannel == null)
                                setDefaultDp = true;
                            else if (m_PlotDisplayChannel.Count == 0)
                                setDefaultDp = true;
                            else
                            {
                                channelList = new List<MeasurementChannel>();
                                channelList.AddRange(m_PlotDisplayChannel);
                            }

                            if (setDefaultDp)
                            {
                                channelList = new List<MeasurementChannel>();
                                channelList.Add(MeasurementChannel.DP_5V);
                                channelList.Add(MeasurementChannel.CC1);
                            }
                        }

                        m_PlotDisplayChannel = channelList;
                        m_PlotName = name;

                        // The plot form runs modally on its own thread; ShowDialog blocks that
                        // thread until the form closes.
                        m_ThreadPlot = new Thread(InitializePlotThread);
                        m_ThreadPlot.Start();
                    }

                    isSignalPlotOpen = true;
                    Res = (int)Error.NoError;
                }
                catch (Exception er)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "pnlproperties : buttonX3_Click() - " + er.ToString());
                    Res = 2;
                }
            }
            else
            {
                Res = 1;
            }
            return Res;
        }

        private void PlotControl_PlayEvent(object sender, EventArgs e)
        {
            // Play restarts the capture and resets the plot to the current channel list.
            StartCapture();

            m_objSniffer.ResetPlot(m_PlotDisplayChannel);
        }

        private void PlotControl_StopEvent(object sender, EventArgs e)
        {
            StopCapture();
        }

        /// <summary>
        /// Method to close the Plot Window and abort it's thread gracefully
        /// </summary>
        public void ClosePlot()
        {
            try
            {
                // The form is disposed through Invoke because a form must be touched on the thread
                // that created it. If m_objSniffer is null the call throws, and the catch still
                // clears isSignalPlotOpen.
                m_objSniffer.Invoke((Action)(() =>
                {
                    m_objSniffer.DisposePlotControl();
                    if ((m_objSniffer) != null && (m_objSniffer.IsDisposed != true))
                    {
                        m_objSniffer.Dispose();
                        m_objSniffer.Close();
                    }
                }));


                // The plot thread gets 1 s to finish before it is aborted.
                TimerDelay(1000);
                if (m_ThreadPlot != null && m_ThreadPlot.IsAlive)
                {
                    m_ThreadPlot.Abort();
                }
                isSignalPlotOpen = false;
            }
            catch (Exception er)
            {
                isSignalPlotOpen = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "pnlproperties : buttonX3_Click() - " + er.ToString());
            }
        }

        /// <summary>
        /// Set the Specified Request Message the Sink would send
        /// </summary>
        /// <param name="objRequest"></param>
        /// <param name="port"></param>
        public int SetSinkRequestMessage(RequestMessage objRequest,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            SpecRevision rev = TesterPDSpecRevision;
            List<byte> byteData = UsbPDHelper.ConvertUNITtoBYTE(objRequest.GetByteData());

            //Hdr·Dec·#Data·Rev·MsgID·PwrRole·SpecRev·PortDataRole·Rsvd			
            List<byte> hdr = UsbPDHelper.GetPktHeader(MsgType.Request, 0, 0, false, 1, rev);
            List<byte> data = new List<byte>();
            // The size byte is 1 for the single request data object.
            data.Add((byte)((byte)PROTOCOL_REG_ENABLE.BIT0 | (byte)PROTOCOL_REG_ENABLE.BIT1));//Tx Port Cfg
            data.Add(1);			//Size
            data.AddRange(hdr);                //Header			
            data.AddRange(byteData); //Data

            m_C2Controller.WriteReg(RegCodeCfg, DevAddress, data.ToArray(), data.Count, "SetSinkRequestCap");

            return Res;
        }

        /// <summary>
        /// Set the Controller Mode - Should be ready before attach emulation
        /// </summary>
        /// <param name="port"></param>
        public int SetControllerMode(ControllerMode mode,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);

            if (mode == ControllerMode.AsSource)
            {
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_ACT_AS_SOURCE);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_DUT_ACT_AS_SINK);
            }
            else if (mode == ControllerMode.AsSink)
            {
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_ACT_AS_SINK);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_DUT_ACT_AS_SOURCE);
            }
            else if (mode == ControllerMode.AsSniffer)
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_CONFIG_RX_RXONLY);

            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// Attach the controller to the DUT
        /// </summary>
        /// <param name="port"></param>
        public int Attach(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ATTACHEMULATION);
            return GetConnectionStatus();

        }

        /// <summary>
        /// Detach the Conroller from the DUT
        /// </summary>
        /// <param name="port"></param>
        public int Detach(ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DETACHEMULATION);
            return Res;
        }

        /// <summary>
        /// Send PD Control Messages - Runtime
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="port"></param>
        public int SendControlMessage(MsgType msg, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            PDCommandParameter cmdParam = new PDCommandParameter(msg, SOP_TYPE.SOP, VDM_CMD.NoCommand, 0);
            SetCommPort(port);
            m_C2Controller.SendCommand(cmdParam);

            return Res;
        }

        /// <summary>
        /// Send Request Message to the DUT
        /// </summary>
        /// <param name="msg"></param>
        public int SendPdoRequestMessage(RequestMessage msg, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 1;//Error
            SetCommPort(port);
            USbRegCode Runtimeregcode = USbRegCode.COMMAND;
            byte rc = (byte)Runtimeregcode;
            List<byte> hdr = UsbPDHelper.GetPktHeader(MsgType.Request, 0, 0, false, 1, TesterPDSpecRevision);
            List<byte> payload = UsbPDHelper.ConvertUNITtoBYTE(msg.GetByteData());
            //Init Protocol Parameter - Parameter includes Header
            List<byte> temp = new List<byte>();
            // A leading 0x00 comes before the two header bytes, and the request object follows
            // them.
            temp.Add(0x00);
            temp.Add(hdr[0]); temp.Add(hdr[1]);
            temp.AddRange(payload);

            m_C2Controller.WriteReg(RegCodeRuntime, DevAddress, temp.ToArray(), temp.Count, "SendRequestMessage");
            Res = GetConnectionStatus();

            return Res;
        }

        /// <summary>
        /// Send Vendor Defined Message
        /// </summary>
        /// <param name="initiateMessage"></param>
        public int SendVendorDefinedMessage(VendorDefinedMessage initiateMessage,SOP_TYPE sopType = SOP_TYPE.SOP, ControllerPort port = ControllerPort.Port1)
        {
           int Res = 0;
            SetCommPort(port);
            // SOP types map to indexes 0 to 4. Any other value leaves 0, which is the same as
            // plain SOP.
            byte sp = 0;
            if (sopType == SOP_TYPE.SOP)
                sp = 0;
            else if (sopType == SOP_TYPE.SOP_PRIME)
                sp = 1;
            else if (sopType == SOP_TYPE.SOP_PRIMEPRIME)
                sp = 2;
            else if (sopType == SOP_TYPE.SOP_PRIMEPRIME_DEBUG)
                sp = 3;
            else if (sopType == SOP_TYPE.SOP_PRIME_DEBUG)
                sp = 4;
            List<uint> vdmcmdList = initiateMessage.GetByteData();
            List<byte> byteData = UsbPDHelper.ConvertUNITtoBYTE(vdmcmdList);
            // Only the low three bits of the word count are kept, so 7 is the largest count that
            // survives; a list of 9 words would be sent as 1. The count goes into the upper
            // nibble, so 3 words become 0x30.
            int numberOfVdoss = vdmcmdList.Count & 0x7;
            int tester_snoffsetnum = numberOfVdoss << 4;//Combining numberofVdoss & SnOffset in one parameter
            // Insert(0, ...) prepends, so these three inserts end up in reverse order. The final
            // layout is sp, 0x4F, the count/offset byte, then the payload words.
            byteData.Insert(0, (byte)tester_snoffsetnum);
            byteData.Insert(0, (byte)0x4F);
            byteData.Insert(0, sp);
            byte[] runtimeData = byteData.ToArray();
            m_C2Controller.SendRuntimeCommand(VDM_CMD.NoCommand, runtimeData,sopType);
            return Res;

        }

        public int SetVendorDefinedMessageResponse(VDM_CMD cmdType,VendorDefinedMessage responseMessage,SOP_TYPE sopType = SOP_TYPE.SOP,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            m_C2Controller.Configure_VDM_Response_GENERIC(cmdType, responseMessage, sopType);
            return Res;
        }

        public int ConfigureControlMessageResponse(MsgType receivedMessageType,ResponderMessageType responseMessageType,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            
            if (receivedMessageType == MsgType.VCONN_Swap)
            {
                if (responseMessageType == ResponderMessageType.ReplyWithAccept)
                    m_C2Controller.SendVCONNSwap(VCONN_SWAP_ENUM.ACK_VCONN_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithReject)
                    m_C2Controller.SendVCONNSwap(VCONN_SWAP_ENUM.REJ_VCONN_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithWait)
                    m_C2Controller.SendVCONNSwap(VCONN_SWAP_ENUM.WAIT_VCONN_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithNotSupported)
                    m_C2Controller.SendVCONNSwap(VCONN_SWAP_ENUM.WAIT_VCONN_SWAP);
            }
            else if (receivedMessageType == MsgType.DR_Swap)
            {

                if (responseMessageType == ResponderMessageType.ReplyWithAccept)
                    m_C2Controller.SendDRSwap(DR_SWAP_ENUM.ACK_DR_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithReject)
                    m_C2Controller.SendDRSwap(DR_SWAP_ENUM.REJ_DR_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithWait)
                    m_C2Controller.SendDRSwap(DR_SWAP_ENUM.WAIT_DR_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithNotSupported)
                    m_C2Controller.SendDRSwap(DR_SWAP_ENUM.WAIT_DR_SWAP);
            }
            else if (receivedMessageType == MsgType.PR_Swap)
            {

                if (responseMessageType == ResponderMessageType.ReplyWithAccept)
                    m_C2Controller.SendPRSwap(PR_SWAP_ENUM.ACK_PR_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithReject)
                    m_C2Controller.SendPRSwap(PR_SWAP_ENUM.REJ_PR_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithWait)
                    m_C2Controller.SendPRSwap(PR_SWAP_ENUM.WAIT_PR_SWAP);
                else if (responseMessageType == ResponderMessageType.ReplyWithNotSupported)
                    m_C2Controller.SendPRSwap(PR_SWAP_ENUM.WAIT_PR_SWAP);
            }
            else if (receivedMessageType == MsgType.Ping)
            {
            }
            return Res;
        }

        /// <summary>
        /// Fill the Battery Status message with the present battery capacity
        /// </summary>
        /// <param name="batteryStatusMesaage"></param>
        /// <param name="batteryStatus"></param>
        /// <param name="InvalidBatteryReference"></param>
        /// <param name="BatteryisPresent"></param>
        /// <param name="BatteryPresentCapacity"></param>
        /// <param name="port"></param>
        public int SetBatteryStatusMessage(BatteryStatusMesaage batteryStatusMesaage, BatteryStatus batteryStatus, bool InvalidBatteryReference = false, bool BatteryisPresent = false, double BatteryPresentCapacity = 0, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            batteryStatusMesaage.BatteryInfoField(BatteryStatus.Charging, false, true);
            // The cast binds before the multiply, so the fraction is dropped first: 12.7 becomes
            // 12, then 120.
            batteryStatusMesaage.AddBatteryStatusPDO((uint)BatteryPresentCapacity * 10);
            return Res;
        }

        /// <summary>
        /// Get the PD messages captured on the given port
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public List<PDMessage> GetMessages(ControllerPort port = ControllerPort.Port1)
        {
            List<PDMessage> messages = new List<PDMessage>();
            if (port == ControllerPort.Port1)
                messages = m_C2DataCenter.GetCCLineMsg;
            else if (port == ControllerPort.Port2)
                messages = m_C2DataCenter.GetCCLineMsg_PortB;
            return messages;
        }

        /// <summary>
        /// Clear the PD messages captured on the given port
        /// </summary>
        public int ClearPDMessages(ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            if (port == ControllerPort.Port1)
                m_C2DataCenter.ClearCClineMessage_PortA();
            else if (port == ControllerPort.Port2)
                m_C2DataCenter.ClearCClineMessage_PortB();
             return Res;
        }

        /// <summary>
        /// Method to set the Vbus Voltage in volts with a current limit in amps
        /// </summary>
        /// <param name="voltageInVolt"></param>
        /// <param name="currentLimitInAmps"></param>
        public int SetVbusVoltage(double voltageInVolt, double currentLimitInAmps,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            m_C2Controller.SetTesterVBUSVoltage(0, voltageInVolt, currentLimitInAmps);
            return Res;
        }

        /// <summary>
        /// Method to set the Eload current on the given channel
        /// </summary>
        /// <param name="voltageInVolts"></param>
        /// <param name="maxCurrentInAmps"></param>
        /// <param name="state"></param>
        /// <param name="channel"></param>
        public int SetEloadCurrent(double voltageInVolts, double maxCurrentInAmps, SwitchState state, EloadChannel channel,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            bool logenable = false;
            if (state == SwitchState.ON)
                logenable = true;

            int eloadchannel = (int)channel;
            // E-load channel indexes for port 2 are offset by two, so channel n on Port2 becomes n
            // + 2.
            if (port == ControllerPort.Port2)
                eloadchannel = (int)channel+2;

            m_C2Controller.ConfigEload(eloadchannel, maxCurrentInAmps, logenable, 0, false, 100, VCONNLoading.NoConnection, true);
            return Res;
        }

        /// <summary>
        /// Set Eload from a start to stop current level
        /// </summary>
        /// <param name="LoadStart_Amps"></param>
        /// <param name="LoadStop_Amps"></param>
        /// <param name="LoadStep_MilliAmps"></param>
        /// <param name="StepIntervalMilliSec"></param>
        /// <param name="LoadMode"></param>
        /// <param name="LoadStopCondition_VoltageDropMin_Volts"></param>
        /// <param name="channel"></param>
        /// <param name="port"></param>
        public int SetEloadCurrentRange(double LoadStart_Amps,double LoadStop_Amps, int LoadStep_MilliAmps, int StepIntervalMilliSec, EloadMode LoadMode, double LoadStopCondition_VoltageDropMin_Volts, EloadChannel channel, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            int eloadchannel = (int)channel;
            if (port == ControllerPort.Port2)
                eloadchannel = (int)channel + 2;
            bool reverseOrientation = false;
            // The VCONN load channel runs with reverse orientation; the VBUS load does not.
            if (channel == EloadChannel.VconnLoad)
                reverseOrientation = true;
            // The library takes milliamps and millivolts, so a 1.5 A start becomes 1500 mA and a
            // 0.25 V drop becomes 250 mV. The step is already in mA and is passed on unchanged.
            double LoadStart_Milliamps = LoadStart_Amps * 1000;
            double LoadStop_Milliamps = LoadStop_Amps * 1000;
            double LoadStopCondition_VoltageDropMin_MilliVolts = LoadStopCondition_VoltageDropMin_Volts * 1000;
            m_C2Controller.ModerateLoadBeingApplied(LoadStart_Milliamps, LoadStep_MilliAmps, LoadStop_Milliamps, LoadStopCondition_VoltageDropMin_MilliVolts,
                StepIntervalMilliSec, LoadMode, 0, reverseOrientation, 0, 0, 250);
            return Res;
        }

        /// <summary>
        /// Method to check the response of the Tester to the recently sent BRIVATRA_Writable_Commands
        /// </summary>
        /// <returns></returns>
        public int GetCommandExecutionStatus()
        {
            int Res = -1;// Error
            SetCommPort(ControllerPort.Port1);
            FwConfigStatus commandStatus = m_C2Controller.GetConfigureMsgsStatus();
            if (commandStatus.IsExecutionCompleted)
                Res = 0;
            else
                Res = 1;
            return Res;
        }

        /// <summary>
        /// Method to Switch On/Off Eloads
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="state"></param>
        /// <param name="port"></param>
        public int SetEloadState(EloadChannel channel, SwitchState state, ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            return SetEloadCurrent(0, 0, state, channel,port );
        }

        /// <summary>
        /// Method to read the specific measurement values at the end of capture
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double GetMeasurementValue(MeasurementChannel channel, double dTimeInSeconds)
        {
            // This reads from the captured stream data, not from live registers.
            return FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)channel, dTimeInSeconds);
        }


        /// <summary>
        /// Method to read the specific measurement values at any point of time
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double GetPresentMeasurementValue(MeasurementChannel channel)
        {
            double value = -1;
            List<LSADC_Channel> PortChannels = new List<LSADC_Channel>();
            // The measurement channel is cast directly to an LSADC channel. The result is -1 if no
            // reading comes back for it.
            PortChannels.Add((LSADC_Channel)channel);
            List<LSADC_DataRead> Results = m_C2Controller.ReadLSADCregisters(PortChannels);
            for (int i = 0; i < Results.Count; i++)
            {
                if (Results[i].m_Channel == PortChannels[0])
                {
                    return Results[i].dValue;
                }
            }
            return value;
        }


        /// <summary>
        /// Method to Capture internal streaming of tester data buffer.After this method is called all "Get" methods can be used 
        /// </summary>
        /// <param name="listOfMeasurementChannel">Channels to capture. If null the plot display list is used, or DP 5V and CC1 by default</param>
        /// <param name="iSubSamplingCount">Sub-Sample of the Data by this number for eg. 100 means 1 sample every 100 samples</param>
        public int StartCapture( List<MeasurementChannel> listOfMeasurementChannel = null, int iSubSamplingCount=100)
        {
            int Res = 0;
            SetCommPort(ControllerPort.Port1);
            // The streamer is started only when it is not already running; repeated calls only
            // update the sniffer's capture flag. Data-center threads are aborted before the start.
            if (StreamerStatus == false)
            {
                LSADC_Configuration AdcChannelsToConfigure = null;

                m_C2DataCenter.SafeAbortAllThreads();

                if (listOfMeasurementChannel != null)
                {
                    AdcChannelsToConfigure = GetConfiguredADChannels(listOfMeasurementChannel);
                }
                else
                {
                    // The channels fall back the same way as in ShowPlot, and the chosen list is
                    // saved as the display list.
                    List<MeasurementChannel> listMeasChanels = new List<MeasurementChannel>();
                    bool setDefaultDp = false;
                    if (m_PlotDisplayChannel == null)
                        setDefaultDp = true;
                    else if (m_PlotDisplayChannel.Count == 0)
                        setDefaultDp = true;
                    else
                        listMeasChanels.AddRange(m_PlotDisplayChannel);

                    if (setDefaultDp)
                    {
                        listMeasChanels.Add(MeasurementChannel.DP_5V);
                        listMeasChanels.Add(MeasurementChannel.CC1);
                    }
                    m_PlotDisplayChannel = listMeasChanels;
                    AdcChannelsToConfigure = GetConfiguredADChannels(m_PlotDisplayChannel);
                }

                //Set the Buffer
                m_C2Controller.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.uSize1200);

                //Start buffer
                string sCaptureFile = "SampleCapture";
                m_C2DataCenter.StartStreamer(sCaptureFile, AdcChannelsToConfigure, iSubSamplingCount, false, false, true, false);
                StreamerStatus = true;
            }
            if (StreamerStatus)
            {
                if (m_objSniffer != null && (m_objSniffer.IsDisposed != true))
                {
                    m_objSniffer.CaptureStatus = true;
                }
            }

            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// Method to Stop the Capture. Once the capture is stopped Get methods can be called.
        /// </summary>
        public int StopCapture()
        {
            int Res = 0;
            // The flag is cleared first, so StartCapture will start the streamer again even if
            // stopping fails.
            StreamerStatus = false;
            if (m_C2Controller != null)
            {
                m_C2DataCenter.isDetachreq = false;
                m_C2DataCenter.StopStreamer(5000, false);
                Res = GetConnectionStatus();
            }
            if (m_objSniffer != null && (m_objSniffer.IsDisposed != true))
            {
                m_objSniffer.CaptureStatus = false;
            }
            return Res;

        }

        public int GetCaptureStatus()
        {
            int Res = 0;
            if (StreamerStatus == false)
                Res = 1;
            return Res;
        }

        /// <summary>
        /// Get the Controller connection status - 0 - Good/1 - Bad
        /// </summary>
        /// <returns></returns>
        public int GetConnectionStatus()
        {
            try
            {
                // A missing or closed Ethernet link counts as a connection error.
                if (PD_Controller.EthernetCommunication != null)
                {
                    if (PD_Controller.EthernetCommunication.IsPortOpen == false)
                    {
                        return (int)Error.ConnectionError;
                    }
                }
                else
                    return (int)Error.ConnectionError;
            }
            catch(Exception)
            {
                return (int)Error.ConnectionError;
            }
            return (int)Error.NoError;
        }

        /// <summary>
        /// Get the PD-Status - 0 - DUT Detach, 1 - DUT Attach
        /// </summary>
        /// <returns></returns>
        public int GetPdStatus(ControllerPort port = ControllerPort.Port1)
        {
            int Res = -1;
            SetCommPort(port);
            // Returns -1 when the port is closed or the tester is not connected. If both the
            // attach and detach flags are set, detach wins.
            if (PD_Controller.EthernetCommunication.IsPortOpen == true)
            {
                ControllerStatus status = m_C2Controller.ReadControllerStatus();

                if (status.IsTesterConnected)
                {
                    if (status.IsAttach)
                        Res = 1;
                    if (status.IsDetach)
                        Res = 0;
                }
            }
            return Res;
        }

        /// <summary>
        /// Get the current mode of the Controller - Source/Sink/Sniffer
        /// </summary>
        /// <returns></returns>
        public ControllerMode GetControllerMode(ControllerPort port = ControllerPort.Port1)
        {
            ControllerMode Res = ControllerMode.DontCare;//Error
            SetCommPort(port);
            if (PD_Controller.EthernetCommunication.IsPortOpen == true)
            {
                
                ControllerStatus status = m_C2Controller.ReadControllerStatus();

                if (status.IsTesterConnected)
                {
                    // Any connected status that is not source is reported as sink.
                    if (status.IsSource)
                    {
                        Res = ControllerMode.AsSource;
                    }
                    else
                    {
                        Res = ControllerMode.AsSink;
                    }
                }
            }
            return Res;
        }

        /// <summary>
        /// Gets the latest DUT Source-Capabilities. The Controller Should Already be at an Attach-Detach state before calling this method
        /// </summary>
        /// <returns></returns>
        public SourceCapability GetDutSourceCapability(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            SourceCapability objSource = new SourceCapability();
            List<String> MessageList = new List<string>();
            // The capabilities are cached after the first read, and the DUT is queried again only
            // after ClearDutInfo resets the cache. A query detaches and re-attaches the DUT. If
            // nothing is found, an empty capability object is returned.
            if (DutCaps_Source == null)
                ReadDUTInfo_Source(port);
            if (DutCaps_Source != null)
            {
                for (int i = 0; i < DutCaps_Source.PayloadList.Count; i++)
                {
                    objSource.AddPdoRawData(DutCaps_Source.PayloadList[i]);
                }
                objSource.PDMessageHeaderNameValuePair(DutCaps_Source);
                objSource.PDMessagePDONameValuePair(DutCaps_Source);
            }
            return objSource;
        }

        /// <summary>
        /// Gets the latest DUT Sink-Capabilities. Contoller Should Already be at an Attach-Detach state before calling this method
        /// </summary>
        /// <returns></returns>
        public SinkCapability GetDutSinkCapability(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            SinkCapability Snkcap = new SinkCapability();
            // The sink capabilities are cached the same way, and a query also detaches and
            // re-attaches the DUT.
            if (DutCaps_Sink == null)
                ReadDUTInfo_Sink(port);
            if(DutCaps_Sink!=null)
            {
                for (int i = 0; i < DutCaps_Sink.PayloadList.Count; i++)
                {
                    Snkcap.AddPdoRawData(DutCaps_Sink.PayloadList[i]);
                }

                Snkcap.PDMessageHeaderNameValuePair(DutCaps_Sink);
                Snkcap.PDMessagePayLoadNameValuePair(DutCaps_Sink);
            }


            return Snkcap;
        }

        /// <summary>
        /// Gets the latest DUT Cable-Capabilities. The Controller Should Already be at an Attach-Detach state before calling this method
        /// </summary>
        /// <returns></returns>
        public VendorDefinedMessage GetCableCapability(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            // The cable identity is cached; a new SOP' read happens only when it is null.
            if (DutCableVDM_DiscID_ACK == null)
                ReadDUTInfo_Cable(port);
            VendorDefinedMessage DiscId = new VendorDefinedMessage();
            if (DutCableVDM_DiscID_ACK != null)
            {
                for (int i = 0; i < DutCableVDM_DiscID_ACK.PayloadList.Count; i++)
                {
                    DiscId.AddPdoRawData(DutCableVDM_DiscID_ACK.PayloadList[i]);
                }
                DiscId.PDMessageHeaderNameValuePair(DutCableVDM_DiscID_ACK);
                DiscId.PDMessagePDONameValuePair(DutCableVDM_DiscID_ACK);
            }
            return DiscId;
        }


        private int GetDutInformation(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            int Res = 0;
            ReadDUTInfo_Cable(port);

            // Source and sink are probed only when the cable read did not classify the DUT as a
            // cable. If both roles answer, the DUT is marked dual-role.
            if (DUTType != USBPDDeviceType.Cable)
            {
                ReadDUTInfo_Source(port);
                ReadDUTInfo_Sink(port);

                if (DFP_Src == true && UFP_Snk == true)
                {
                    DUTType = USBPDDeviceType.DRP_WithAlternateModeSupport;
                }
                // Returns 1 when the DUT was probed as a device and 0 when it was classified as a
                // cable.
                Res = 1;
            }
            System.Console.WriteLine(DUTType);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, DUTType.ToString());
        
            return Res;
        }

        /// <summary>
        /// Configure the Tester to respond in a specific manner to this DUT messages
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="dontSendResponse"></param>
        public int SetNotToSendRequestMessageResponse(MsgType msgType, bool dontSendResponse, ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            m_C2Controller.ConfigNotToSendPkt(dontSendResponse, msgType, VDM_CMD.NoCommand);
            return GetConnectionStatus();
        }

        /// <summary>
        /// Create a new display list for signal plot display, optionally starting with the given channel
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public List<MeasurementChannel> CreatePlotDisplayList(MeasurementChannel channel = MeasurementChannel.NoChannel)
        {
            // This returns the internal list itself, so adding to it changes the channels used for
            // plotting and capture.
            m_PlotDisplayChannel = new List<MeasurementChannel>();

            if (channel != MeasurementChannel.NoChannel)
            {
                m_PlotDisplayChannel.Add(channel);
            }

            return m_PlotDisplayChannel;

        }

        /// <summary>
        /// Clear the plot display list
        /// </summary>
        /// <returns></returns>
        public List<MeasurementChannel> ClearPlotDisplayList()
        {
            if(m_PlotDisplayChannel != null)
            {
                // Clearing before replacing also empties any list returned earlier, since callers
                // hold the same instance.
                m_PlotDisplayChannel.Clear();
            }
            m_PlotDisplayChannel = new List<MeasurementChannel>();
            return m_PlotDisplayChannel;
        }

        /// <summary>
        /// Add the measurement channel to the plot display list  
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public List<MeasurementChannel> AddPlotDisplayList(MeasurementChannel channel)
        {
            if (this.m_PlotDisplayChannel == null)
            {
                m_PlotDisplayChannel = new List<MeasurementChannel>();
            }
            if (channel != MeasurementChannel.NoChannel)
            {
                m_PlotDisplayChannel.Add(channel);
            }
            return m_PlotDisplayChannel;
        }

        /// <summary>
        /// Clear all the DUT info collected during the attach. Once the method is called and the PD-Status is called the attached DUT will be able
        /// to look for the new capabilities. (Ex: Power Sink to Power Source Transformation, A DUT can only respond to respective get messages as directed
        /// by Power-Role legacy port resistance)
        /// </summary>
        public void ClearDutInfo(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            DutCaps_Source = null;
            DutCaps_Sink = null;
            DutNonCableVDM_DiscID_ACK = null;
            DutNonCableVDM_DiscSVID_ACK = null;
            DutCableVDM_DiscID_ACK = null;
            DutCableVDM_DiscSVID_ACK = null;
        }


        /// <summary>
        /// Short the VBUS line internally with 120 Ohm IR drop to configure testert acting a SomniVerter
        /// </summary>
        /// <param name="EnableShort"></param>
        public int ShortVBUSLine(bool EnableShort,ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            if (EnableShort)
                m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.TBTShortEnable);
            else
            {
                // Disabling the short also turns short-state detection back on.
                m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.TBTShortDisable);
                m_C2Controller.SetTBTShortConfiguration(TBT_Configuration.TBT_ShortStateDetectionEnebale);
            }
            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// Enable Sniffer Mode - When Sniffer Mode is enabled we can use the stream through C2 to sniff data from a cable or a device
        /// </summary>
        /// <param name="enableSnifferMode"></param>
        /// <param name="IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports"></param>
        public int SetSnifferMode(bool enableSnifferMode, bool IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports)
        {
            m_C2Controller.EmulateControllerAsSniffer(enableSnifferMode, IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports, false);
            return GetConnectionStatus();
        }

        /// <summary>
        /// Reboot the Tester
        /// </summary>
        public int RebootController()
        {
            m_C2Controller.Reset_Controller();
            return GetConnectionStatus();
        }

        /// <summary>
        /// Enable Cable Resistance offset - When enabled this feature will compensate the i*R drop in the long cable by increasing it the closest
        /// industry accepted stepor to facilitate lossless non-erroneous communication till 60W - 3A current
        /// </summary>
        /// <param name="compensateCableDrop"></param>
        public int SetTesterCableDropCompensation(bool compensateCableDrop)
        {
            SetCommPort(ControllerPort.Port1);
            m_C2Controller.CableIrDropConfiguration(compensateCableDrop, new LSADC_Configuration());
            return GetConnectionStatus();
        }

        /// <summary>
        /// Configures tester as a QC sink along with support to DP burst in QC 3.0 mode
        /// </summary>
        /// <param name="enableQCMode"></param>
        /// <param name="enablePDSupportInQCMode"></param>
        public int SetTesterAsQuickChargeSink(bool enableQCMode, bool enablePDSupportInQCMode)
        {
            int Res = 0;
            SetCommPort(ControllerPort.Port1);
            if (enablePDSupportInQCMode)
            {
                // Order matters: interrupts off, DUT as source, detach, configure, and attach
                // last, so the new settings apply to the next connection.
                m_C2Controller.ConfigurePDInterrupts(false);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_DUT_ACT_AS_SOURCE);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DETACHEMULATION);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Do_NOT_InotiatePDContractMotified);
                // Cable emulation is applied only if UseTesterCable was the last cable choice;
                // UseTypeCCable clears this flag.
                if (IsTesterCableConnected)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConnectorCableEmulation);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ProceedWithNormalContract);
                m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.eDisableTxGoodCrc, TesterDisableMessages.eDisableToatlySegregatePDandQC, TesterDisableMessages.eEnableVbusSrcCapProceeed, TesterDisableMessages.eEnableQualcommTesterMode, TesterDisableMessages.eDisableTxGoodCrc }, false, true);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DEASSERT_QC_MODE);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ATTACHEMULATION);
            }
            else
            {
                m_C2Controller.ConfigurePDInterrupts(true);
                m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true, false);
            }
            if (enableQCMode)
            {
                // QC entry order: legacy start, 100 ms pause, D+/D- floated for about 2 s,
                // released for about 2 s, then D+/D- levels set and held about 3 s.
                m_C2Controller.QC_Legacy_start_Cmd(true);
                Thread.Sleep(100);

                m_C2Controller.FloatDpDn(true);
                CustomThreadSleep(10, 200);
                m_C2Controller.FloatDpDn(false);
                CustomThreadSleep(10, 200);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_0, false, ChanelOpermsg.OP_6,0);
                CustomThreadSleep(10, 300);
            }
            else
            {
                // Leaving QC mode also switches off the VBUS and VCONN loads on both ports.
                m_C2Controller.QC_Legacy_start_Cmd(false);
                m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true, false);
                SetEloadCurrent(0, 0, SwitchState.OFF, EloadChannel.VbusLoad, ControllerPort.Port1);
                SetEloadCurrent(0, 0, SwitchState.OFF, EloadChannel.VbusLoad, ControllerPort.Port2);
                SetEloadCurrent(0, 0, SwitchState.OFF, EloadChannel.VconnLoad, ControllerPort.Port1);
                SetEloadCurrent(0, 0, SwitchState.OFF, EloadChannel.VconnLoad, ControllerPort.Port2);
            }
            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// Sets the QC 3.0 Voltage to One of the Predecided Voltages using Legacy Style Control
        /// </summary>
        /// <param name="Voltage"></param>
        public int SetQCVoltageChangeRequest(int Voltage)
        {
            int Res = 0;
            SetCommPort(ControllerPort.Port1);
            int delayInMs=10;
            // Each step is held for 50 x 10 ms = 500 ms.
            int repeat=50;
            // Only 5, 9, 12 and 20 send anything. Any other value sends nothing but still returns
            // the connection status.
            if (Voltage == 5)
            {
                //HVCP Enter
                m_C2Controller.FloatDpDn(false);
                CustomThreadSleep(delayInMs, repeat);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_0, false, ChanelOpermsg.OP_6,0);
                CustomThreadSleep(delayInMs, repeat);
            }
            else if (Voltage == 12)
            {
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_0, false, ChanelOpermsg.OP_6, 0);//5V
                CustomThreadSleep(delayInMs, repeat);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DP, ChanelOpermsg.OP_0, false, ChanelOpermsg.OP_6,0); //12V
                CustomThreadSleep(delayInMs, repeat);
            }
            else if (Voltage == 9)
            {

                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_1, false, ChanelOpermsg.OP_6, 0);//OP1 
                CustomThreadSleep(delayInMs, repeat);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DP, ChanelOpermsg.OP_0, false, ChanelOpermsg.OP_6,0); //9V
                CustomThreadSleep(delayInMs, repeat);
            }
            else if (Voltage == 20)
            {
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_1, false, ChanelOpermsg.OP_6, 0);//OP1
                CustomThreadSleep(delayInMs, repeat);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DP, ChanelOpermsg.OP_1, false, ChanelOpermsg.OP_6,0);//OP1
                CustomThreadSleep(delayInMs, repeat);
            }
            Res = GetConnectionStatus();
            return Res;
        }

        /// <summary>
        /// Set QC 3.0 Voltage Increment Request
        /// </summary>
        public int SetQCVoltageIncrementRequest_200mV()
        {
            int Res = 0;
            try
            {
                double VBUS_Val = GetPresentMeasurementValue(MeasurementChannel.VBusSense);
                double DN_Val = GetPresentMeasurementValue(MeasurementChannel.DN_0point6V);
                SetCommPort(ControllerPort.Port1);
                // Above 0.3 V, VBUS is taken as present; below that, 3 is returned and no pulses
                // are sent. Above 2.0 V the first pulse pattern is used, otherwise the second.
                if (VBUS_Val > 0.3)
                {
                    if (DN_Val < 2.0)
                    {
                        m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DP, ChanelOpermsg.OP_1, false, ChanelOpermsg.OP_6,0);
                        TimerDelay(1500);
                    }
                    if (VBUS_Val > 2.0)
                    {
                        m_C2Controller.DataLinePulsewidth_Registerwrite(true, 3000, 3000);
                        m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_0, true, ChanelOpermsg.OP_1, 1);
                        TimerDelay(1500);
                    }
                    else// 5 to 9V change - use DP_200mV StepUp
                    {
                        m_C2Controller.DataLinePulsewidth_Registerwrite(true, 3000, 3000);
                        m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DMDP, ChanelOpermsg.OP_1, true, ChanelOpermsg.OP_0, 1);
                        TimerDelay(1500);
                    }
                }
                else
                {
                    Res = 3;
                }
            }
            catch (Exception )
            {
                Res = 100;
            }
            // 3 is kept so the caller can see that VBUS was absent. Any other result, including
            // 100 from an exception, is replaced by the connection status.
            if (Res != 3)
            {
                Res = GetConnectionStatus();
            }
            return Res;
         }

        /// <summary>
        /// Set QC 3.0 Voltage Decrement Request
        /// </summary>
        public int SetQCVoltageDecrementRequest_200mV()
        {
            int Res = 0;
            try
            {
                double DN_Val = GetPresentMeasurementValue(MeasurementChannel.DN_0point6V);
                if (DN_Val < 2.0)
                {
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DP, ChanelOpermsg.OP_1, false, ChanelOpermsg.OP_6,0); 
                }

                m_C2Controller.DataLinePulsewidth_Registerwrite(true, 3000, 3000);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.selectchannel_DP, ChanelOpermsg.OP_0, true, ChanelOpermsg.OP_1,1);

                TimerDelay(1500);
            }
            catch (Exception )
            {
            }
            // Exceptions above are swallowed, so the result is only the connection status.
            Res = GetConnectionStatus();
            return Res;
        }


        public List<MeasurementChannel> GetPlotDisplayList()
        {
            if(m_PlotDisplayChannel == null)
            {
                m_PlotDisplayChannel = new List<MeasurementChannel>();
            }
            return m_PlotDisplayChannel != null ? m_PlotDisplayChannel : new List<MeasurementChannel>();
        }

        /// <summary>
        /// Method to reoinitialize the registers incase if the plot control is bloack unblock Plot etc. (or) 
        /// In case of new Port A to Port B force switch the PD_Port manually
        /// </summary>
        /// <returns></returns>
        public bool Reset_PDPort(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            bool flag = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.RESET_PD_TESTER_REGISTERS);
            // Further commands wait 200 ms after the register reset.
            Thread.Sleep(200);
            return flag;
        }

        //======================= Private Methods =======================//
        #region mighty hidden methods

        private void HardwareComm()
        {
            
        }

        private void GroupCommand_Configuration()
        {
        }

        private int SetGroupMessages(object MessageObject=null,bool isExtended = false,ControllerPort port=ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            FwMsgGrp MsgGroup = new FwMsgGrp();
            try
            {
                if (MessageObject != null)
                {
                    // Tester communication is switched off while the group is built and back on
                    // before it is sent.
                    m_C2Controller.IsTesterCommEn = false;
                    FwMsgCfg rxMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, false);

                    rxMsg.UpdateHeader(MsgType.Request, (int)TesterPDSpecRevision, 1, isExtended);
                    MsgGroup.msgList.Add(rxMsg);
                }


                m_C2Controller.IsTesterCommEn = true;
                m_C2Controller.ConfigGroupMsgs(MsgGroup, FwMsgGroupCategory.Normal);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_CONFIG_TX_RX);
                Res = 1;
            }
            catch
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "No Request Found");
            }
            return Res;
        }

        /// <summary>
        /// Method used for non timer delay between the data
        /// </summary>
        /// <param name="iDelayMilliSecond"></param>
        private void CustomThreadSleep(int iDelayMilliSecond, int iRepeatCount)
        {
            // The total delay is the product of the two arguments: 10 ms x 200 = 2 s.
            for (int i = 0; i < iRepeatCount; i++)
                Thread.Sleep(iDelayMilliSecond);
        }

        /// <summary>
        /// The port is selected through a static on PD_Controller, so the choice is shared by every
        /// instance. Every later call goes to whichever port was selected last, which is why each
        /// public method sets it first. A value other than Port1 or Port2 leaves the previous
        /// selection in place.
        /// </summary>
        private void SetCommPort(ControllerPort port)
        {
            if(port == ControllerPort.Port1)
                PD_Controller.CommPORT = CommunicationPORT.CommunicationPORTA;
            if (port == ControllerPort.Port2)
                PD_Controller.CommPORT = CommunicationPORT.CommunicationPORTB;
        }

        /// <summary>
        /// Method to return the configured LSADC_channels as an LSADC_Configuration
        /// </summary>
        /// <param name="listMeasCh"></param>
        /// <returns></returns>
        private LSADC_Configuration GetConfiguredADChannels(List<MeasurementChannel> listMeasCh)
        {
            LSADC_Configuration AdcChannelsToConfigure = new LSADC_Configuration();

            // Each channel is routed to an ADC group, and VConn_200mV goes into two groups.
            // Unlisted channels such as NoChannel are ignored.
            foreach (MeasurementChannel measChannel in listMeasCh)
            {
                switch (measChannel)
                {
                    case MeasurementChannel.VBusSense:
                    case MeasurementChannel.DP_5V:
                    case MeasurementChannel.DM_0point6V:
                    case MeasurementChannel.CC1:
                    case MeasurementChannel.CC2:
                    case MeasurementChannel.CCRD:
                        AdcChannelsToConfigure.PortA_Channels.Add(measChannel);
                        break;

                    case MeasurementChannel.VBus_200mV:
                    case MeasurementChannel.CC1_200mV:
                    case MeasurementChannel.CC2_200mV:
                    case MeasurementChannel.VSYS_200mV:
                    case MeasurementChannel.VBatt_200mV:
                        AdcChannelsToConfigure.PortB_Channels.Add(measChannel);
                        break;

                    case MeasurementChannel.VConn_200mV:
                        AdcChannelsToConfigure.PortB_Channels.Add(measChannel);
                        AdcChannelsToConfigure.Dp_Dm_Channels.Add(measChannel);
                        break;

                    case MeasurementChannel.DN_0point6V:
                    case MeasurementChannel.DP_200mV:
                        AdcChannelsToConfigure.Dp_Dm_Channels.Add(measChannel);
                        break;
                }
            }

            return AdcChannelsToConfigure;
        }
        

        private uint ExtendedHeaderConfiguration(uint datasize, uint RequestChunk, uint ChunkNumber, uint Chunk)
        {
            uint ExtHeader = 0;
            ExtHeader = datasize;
            // The data size sits in the low bits, request-chunk at bit 10, the chunk number from
            // bit 11 and the chunked flag at bit 15. For example, size 24 with chunked 1 gives 24
            // | 0x8000 = 0x8018. The result is also stored in ExtendedHeader, which the
            // extended-capability setters read.
            ExtHeader |= (RequestChunk << 10);
            ExtHeader |= (ChunkNumber << 11);
            ExtHeader |= (Chunk << 15);

          return  ExtendedHeader = ExtHeader;
        }

        /// <summary>
        /// This is a custom timer delay method. This will delay by the Delay_MilliSeconds.!!
        /// </summary>
        /// <param name="Delay_MilliSeconds"></param>
        private void TimerDelay(int Delay_MilliSeconds)
        {
            // This spins on the calling thread instead of sleeping, and it also overwrites
            // tStartTime.
            tStartTime = DateTime.Now.TimeOfDay;

            TimeSpan tEndTime = tStartTime.Add(new TimeSpan(0, 0, 0, 0, Delay_MilliSeconds));

            while (true)
            {
                if (DateTime.Now.TimeOfDay > tEndTime)
                    return;
            }
        }

        #endregion

        #region Thread and non accessable methods

        private List<PDMessage> VDMDataCaputre()
        {
            List<PDMessage> CollectedData = new List<PDMessage>();
            // A closed link is only logged; the capture still goes ahead.
            if (!PD_Controller.EthernetCommunication.IsPortOpen)
            {
                Console.WriteLine("Could not connect to Tester. Please check the connection or driver");
            }

            // If the host stops the run sequence, the capture ends early with what has been
            // collected so far.
            if (FWAppObj.FWHost.StopRunSequence) return CollectedData;

            int CountBefore = m_C2DataCenter.GetCCLineMsg.Count;

            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_ACT_AS_SINK);
            m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_DISCOV_ID, null, SOP_TYPE.SOP_PRIME);
            Thread.Sleep(1000);

            m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_DISCOV_SVID, null, SOP_TYPE.SOP_PRIME);

            if (FWAppObj.FWHost.StopRunSequence) return CollectedData;

            Thread.Sleep(1000);
            CollectedData.AddRange(m_C2DataCenter.GetCCLineMsg);

            return CollectedData;
        }

        /// <summary>
        /// Method to carry out the Get-Source, Get-Sink Operations on the C2
        /// </summary>
        private void ReadDUTInfo_Source(ControllerPort port = ControllerPort.Port1)
        {
            // The tester becomes a sink with one fixed PDO and re-attaches, so the DUT takes the
            // source role. A 3 s settle follows before Get_Source_Capabilities is sent.
            Detach(port);
            SetControllerMode(ControllerMode.AsSink,port);
            SinkCapability objSink = new SinkCapability();
            objSink.AddFixedSupply(180, 300);
            SetSinkCapability(objSink,port);
            Attach(port);

            TimerDelay(3000);

            Console.WriteLine("Send Get Source Capabilities");
            SendControlMessage(MsgType.Get_Source_Capabilities,port);

            Thread.Sleep(2000); // Send Request after source capabilities packet is captured
            PDpackets = GetMessages(port);
            int counter = 0;
            // This waits until more than five messages are in PDpackets, checking once a second
            // for at most 20 tries (about 20 s), then parses whatever is there.
            while (PDpackets.Count <= 5)
            {
                TimerDelay(1000);
                counter++;
                if (counter == 20)
                {
                    break;
                }
            }

            DFP_Src = UpdateNonCableDutInfo(PDpackets, SOP_TYPE.SOP);
        }

        /// <summary>
        /// Method to carry out the Read the Sink capabilities sent by the tester
        /// </summary>
        private void ReadDUTInfo_Sink(ControllerPort port = ControllerPort.Port1)
        {
            // This mirrors the source read: the tester becomes a source with one fixed PDO, so the
            // DUT takes the sink role and can answer Get_Sink_Capabilities.
            Detach(port);
            SetControllerMode(ControllerMode.AsSource, port);

            SourceCapability objSource = new SourceCapability();
            objSource.AddFixedSupply(100, 300);
            SetSourceCapability(objSource, port);
            Attach(port);
            TimerDelay(3000);

            Console.WriteLine("Send Get Sink Capabilities");

            SendControlMessage(MsgType.Get_Sink_Capabilities, port);

            Thread.Sleep(2000); // Send Request after source capabilities packet is captured
            PDpackets = GetMessages(port);

            int counter = 0;
            // Messages are re-read each second until more than five are captured, for at most 5
            // tries (about 5 s). Whatever was captured is then parsed.
            while (PDpackets.Count <= 5)
            {
                PDpackets = GetMessages(port);
                TimerDelay(1000);
                counter++;
                if (counter == 5)
                {
                    break;
                }
            }

            UFP_Snk = UpdateNonCableDutInfo(PDpackets, SOP_TYPE.SOP);   // Update the latest sink capabilities of the dut
        }

        /// <summary>
        /// Method to read the Discover Identity and Discover SVID responses of the cable on SOP'
        /// </summary>
        private void ReadDUTInfo_Cable(ControllerPort port = ControllerPort.Port1)
        {
            SetCommPort(port);
            // Detaching, stopping SOP traffic and sourcing VCONN let only the cable answer on
            // SOP'. The 500 ms pause lets cable tester emulation take effect before it is prepared
            // at 5.0 V.
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DETACHEMULATION);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.StopAlllSopPkts);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.EnableVconnSource);
            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CableTesterEmulation);
            Thread.Sleep(500);
            m_C2Controller.PrepareCableTesterMode(5.0, false);

            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_TESTER_ACT_AS_SINK);
            m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_DISCOV_ID, null, SOP_TYPE.SOP_PRIME);
            Thread.Sleep(100);
            m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_DISCOV_SVID, null, SOP_TYPE.SOP_PRIME);
            // Together these delays busy-wait 1.2 s so the SOP' replies can be captured.
            TimerDelay(200);
            TimerDelay(500);
            TimerDelay(500);

            PDpackets = GetMessages(port);
            UpdateCableDutInfo(PDpackets, SOP_TYPE.SOP_PRIME);
        }

        /// <summary>
        /// Method to update the general non-cable messages from the DUT - 1. Cable Needs Special handling in Vconn Power cases
        /// Cable VDM responses are handled as SOP-Prime Ack and SOP-Prime VDM_ACK which are handled in non cable cases as SOP and SOP-VDM Ack
        /// </summary>
        /// <param name="MsgList"></param>
        /// <param name="DUT_SOP"></param>
        private bool UpdateNonCableDutInfo(List<PDMessage> MsgList, SOP_TYPE DUT_SOP)
        {
            bool FoundValidParsedMessage = false;

            // Only DUT-sent messages of the given SOP type are parsed. Later matches overwrite
            // earlier ones, so the last message of each kind in the list wins.
            for (int j = 0; j < MsgList.Count; j++)
            {
                if (MsgList[j].sopType == DUT_SOP)
                {
                    if (!MsgList[j].IsTesterMsg)
                    {
                        // Evaluate the Message Header Details of the Message
                        PDOData pdoData = UsbPDHelper.GetHeaderDetails(MsgList[j].Header, MsgList[j].sopType, MsgList[j].msgType);

                        PDOElement Data_Role = new PDOElement();
                        PDOElement PowerRole = new PDOElement();
                        PDOElement SpecRev = new PDOElement();

                        UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.DataRole, ref Data_Role);
                        UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.PowerRole, ref PowerRole);
                        UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.SpecRev, ref SpecRev);

                        PDOElement NoOfDataBlocks = pdoData.GetPDOElement(PDOEnum.PD_NoOfDataObjects);


                        MsgType HeaderType = UsbPDHelper.GetPD_MsgType((int)PowerRole.ParamValue, (int)Data_Role.ParamValue, (int)SpecRev.ParamValue,
                           (int)NoOfDataBlocks.ParamValue);

                        int msgSpecRev = (int)SpecRev.ParamValue;

                        if (HeaderType == MsgType.Source_Capabilities || HeaderType == MsgType.Sink_Capabilities || HeaderType == MsgType.Request || HeaderType == MsgType.Vendor_Defined)
                        {
                            List<PDOData> Payload = MsgList[j].PdoList;

                            if (HeaderType == MsgType.Request)
                            {
                                DutRequest = MsgList[j];
                                FoundValidParsedMessage = true;
                            }
                            if (HeaderType == MsgType.Source_Capabilities)
                            {
                                DutCaps_Source = MsgList[j];
                                DUTType = USBPDDeviceType.DRP_WithAlternateModeAndPRSwap;
                                DFP_Src = true;
                                FoundValidParsedMessage = true;
                            }
                            else if (HeaderType == MsgType.Sink_Capabilities)
                            {
                                DutCaps_Sink = MsgList[j];
                                DUTType = USBPDDeviceType.UFP_WithAlternateModeAndPRSwap;
                                UFP_Snk = true;
                                FoundValidParsedMessage = true;
                            }
                            else if (HeaderType == MsgType.Vendor_Defined)
                            {
                                PDOElement SVDM_TYPE = new PDOElement();
                                PDOElement SVDM_CMD_TYPE = new PDOElement();
                                PDOElement VID = new PDOElement();

                                //Check for SID + DiscID Responses
                                if (UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.SVID_TYPE, ref SVDM_TYPE))
                                {
                                    if (UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.SVDM_COMMAND, ref SVDM_CMD_TYPE))
                                    {
                                        VDM_CMD CommandType = (VDM_CMD)(int)SVDM_TYPE.ParamValue;
                                        VDM_CMD_Type DirectionType = (VDM_CMD_Type)(int)SVDM_CMD_TYPE.ParamValue;

                                        if (CommandType == VDM_CMD.VDM_DISCOV_ID && DirectionType == VDM_CMD_Type.INITIATOR)
                                        {
                                            DutNonCableVDM_DiscID_ACK = MsgList[j];
                                            VID = new PDOElement();
                                            UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.VDM_VID, ref VID);
                                        }
                                        if (CommandType == VDM_CMD.VDM_DISCOV_SVID && DirectionType == VDM_CMD_Type.INITIATOR)
                                        {
                                            DutNonCableVDM_DiscSVID_ACK = MsgList[j];
                                            VID = new PDOElement();
                                            UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.VDM_VID, ref VID);
                                        }
                                    }
                                }

                                // VID 0x3 or 0xFF01 marks the DUT as a cable. VID stays a fresh
                                // element unless a Discover response was found.
                                if (VID.ParamValue == 0x3 || VID.ParamValue == 0xFF01)
                                {
                                    DUTType = USBPDDeviceType.Cable;
                                    FoundValidParsedMessage = true;
                                }
                            }
                        }
                    }
                }
            }
            return FoundValidParsedMessage;
        }

        private void InitializePlotThread()
        {
            m_objSniffer = new C2Sniffer(m_PlotDisplayChannel);
            m_objSniffer.Text = "Plot :" + m_PlotName;

            m_objSniffer.HidePlotWhenClosing = true;
            // Closing the window also stops the capture.
            m_objSniffer.FormClosing += new FormClosingEventHandler(M_objSniffer_FormClosing);

            m_objSniffer.LivePlotControl.fensaVio.ChartControlPanel.PlayEvent += new EventHandler(PlotControl_PlayEvent);
            m_objSniffer.LivePlotControl.fensaVio.ChartControlPanel.StopEvent += new EventHandler(PlotControl_StopEvent);
            m_objSniffer.CaptureStatus = StreamerStatus;
            m_objSniffer.ShowDialog();
        }

        private void M_objSniffer_FormClosing(object sender, FormClosingEventArgs e)
        {
            StopCapture();
            try
            {
                m_objSniffer.Dispose();
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// Method to Carry out updation of variable for Cable Messages
        /// </summary>
        /// <param name="MsgList"></param>
        /// <param name="DUT_SOP"></param>
        private bool UpdateCableDutInfo(List<PDMessage> MsgList, SOP_TYPE DUT_SOP)
        {
            bool FoundValidParsedMessage = false;
            for (int j = 0; j < MsgList.Count; j++)
            {
                if (!MsgList[j].IsTesterMsg)
                {
                    // Evaluate the Message Header Details of the Message
                    PDOData pdoData = UsbPDHelper.GetHeaderDetails(MsgList[j].Header, MsgList[j].sopType, MsgList[j].msgType);

                    PDOElement Data_Role = new PDOElement();
                    PDOElement PowerRole = new PDOElement();
                    PDOElement SpecRev = new PDOElement();

                    UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.DataRole, ref Data_Role);
                    UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.PowerRole, ref PowerRole);
                    UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.SpecRev, ref SpecRev);

                    PDOElement NoOfDataBlocks = pdoData.GetPDOElement(PDOEnum.PD_NoOfDataObjects);


                    MsgType HeaderType = UsbPDHelper.GetPD_MsgType((int)PowerRole.ParamValue, (int)Data_Role.ParamValue, (int)SpecRev.ParamValue,
                       (int)NoOfDataBlocks.ParamValue);

                    int msgSpecRev = (int)SpecRev.ParamValue;

                    if (HeaderType == MsgType.Source_Capabilities || HeaderType == MsgType.Sink_Capabilities || HeaderType == MsgType.Request || HeaderType == MsgType.Vendor_Defined)
                    {
                        List<PDOData> Payload = MsgList[j].PdoList;

                        // Unlike the non-cable parser, no SOP filter is applied here, so messages
                        // of every SOP type in the list are considered.
                        if (HeaderType == MsgType.Source_Capabilities || HeaderType == MsgType.Vendor_Defined)
                        {
                            PDOElement SVDM_TYPE = new PDOElement();
                            PDOElement SVDM_CMD_TYPE = new PDOElement();
                            PDOElement VID = new PDOElement();

                            //Check for SID + DiscID Responses
                            if (UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.SVID_TYPE, ref SVDM_TYPE))
                            {
                                if (UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.SVDM_COMMAND, ref SVDM_CMD_TYPE))
                                {
                                    VDM_CMD CommandType = (VDM_CMD)(int)SVDM_TYPE.ParamValue;
                                    VDM_CMD_Type DirectionType = (VDM_CMD_Type)(int)SVDM_CMD_TYPE.ParamValue;

                                    if (CommandType == VDM_CMD.VDM_DISCOV_ID && DirectionType == VDM_CMD_Type.INITIATOR)
                                    {
                                        DutCableVDM_DiscID_ACK = MsgList[j];
                                        VID = new PDOElement();
                                        UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.VDM_VID, ref VID);
                                    }
                                    if (CommandType == VDM_CMD.VDM_DISCOV_SVID && DirectionType == VDM_CMD_Type.INITIATOR)
                                    {
                                        DutCableVDM_DiscSVID_ACK = MsgList[j];
                                        VID = new PDOElement();
                                        UsbPDHelper.TryGetPayloadMsgElement(Payload, PDOEnum.VDM_VID, ref VID);
                                    }
                                }
                            }

                            if (VID.ParamValue == 0x3 || VID.ParamValue == 0xFF01)
                            {
                                DUTType = USBPDDeviceType.Cable;
                                FoundValidParsedMessage = true;
                            }
                        }
                    }
                }
            }
            return FoundValidParsedMessage;
        }

        #endregion


        /// <summary>
        /// Configures the ADC to measure tester_vconn load as exact as possible.This can be useful for bath failing parts
        /// Or passing part having high vconn voltage or current ,since high vconn voltage causes more current to be conducted which is also better in margin testing.
        /// </summary>
        /// <param name="Vconn_Current">Value of routed current in amps</param>
        /// <param name="port"></param>
        public int SetVconnLoadCurrent(double Vconn_Current, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            try
            {
                // The VCONN load uses channel 2 for Port1 and channel 4 for any other port. A
                // current outside 0 to 3 A returns 4 without touching the hardware, and an
                // exception returns 100.
                int channel = 2;
                if (Vconn_Current >= 0 && Vconn_Current <= 3)
                {
                    if (port == ControllerPort.Port1)
                        channel = 2;
                    else
                        channel = 4;
                    m_C2Controller.ConfigEload(channel, Vconn_Current, true, 0, false, 100, VCONNLoading.ForwardOrientationConduction, true);
                }
                else
                    Res = 4;
            }
            catch (Exception )
            {
                Res = 100;
            }
            return Res;

        }
    }
}
