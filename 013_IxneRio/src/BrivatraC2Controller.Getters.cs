/*
 * Read-side accessors for the C2 controller partial class. They ask m_C2Controller for link,
 * tester and CC line status, turn cached DUT capability messages into capability objects, look up
 * PD and assertion messages in the per-port lists held by m_C2DataCenter, and measure signal
 * timing through FWHost.RTDataManager. Capability getters fill their cache fields through the
 * ReadDUTInfo_* methods only when those fields are null. Many message lookups pick the PortA or
 * PortB list and scan it for the Nth match. GetMessages can empty a stored list, and then later
 * lookups see only messages that arrive afterwards.
 */
namespace IxneRio
{
    using SelvaDex;
    using BeltaRex;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brivatra.APIValidation;
    using AppFrameWork;
    using System.Runtime.Remoting.Messaging;
    using NorveVo;

    public partial class BrivatraC2Controller
    {
        /// <summary>
        /// Returns 0 only when an active Ethernet communication object exists and reports its port
        /// open. A null object, a closed port or any exception gives 1, so callers should read
        /// nonzero as "not connected", not as a detailed error code.
        /// </summary>
        public int GetConnectionStatus()
        {
            try
            {
                var azurePort = m_C2Controller.GetActiveEthernetCommunication();
                if (azurePort != null)
                {
                    if (!azurePort.IsPortOpen)
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // The method name, found by reflection, is joined to the exception text and logged
                // under USBPD. The exception is then swallowed and 1 returned; most catch blocks
                // below follow this same logging pattern.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
                return 1;
            }

            return 0;

        }

        /// <summary>
        /// Three-valued result: 1 when the tester is connected and attached, 0 when it is connected
        /// but not attached, and -1 when the Ethernet port is not open, the tester is not
        /// connected, or an exception occurs.
        /// </summary>
        public int GetPdStatus(ControllerPort port = ControllerPort.PortA)
        {
            int pdStatus = -1;

            try
            {
                // The port goes to SetCommPort before anything is read. The open check below goes
                // through PD_Controller.EthernetCommunication rather than m_C2Controller, which
                // GetConnectionStatus uses.
                SetCommPort(port);
                if (PD_Controller.EthernetCommunication.IsPortOpen)
                {
                    //Read Controller status from C2 controller
                    ControllerStatus controllerStatus = m_C2Controller.ReadControllerStatus();

                    // Attachment is only looked at when the tester is connected; otherwise
                    // pdStatus stays -1.
                    if (controllerStatus.IsTesterConnected) //Check if controller is connected physically 
                    {
                        //Check if attached or discon
                        if (controllerStatus.IsAttach)
                            pdStatus = 1;
                        else
                            pdStatus = 0;
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdStatus;
        }

        //Get controller operation mode
        public ControllerMode GetControllerMode(ControllerPort port = ControllerPort.PortA)
        {
            // Starts as None, which is what the caller gets when the tester is not connected or
            // any call throws.
            ControllerMode controllerMode = ControllerMode.None;

            try
            {
                SetCommPort(port);
                //Read Controller status from C2 controller
                ControllerStatus controllerStatus = m_C2Controller.ReadControllerStatus();

                // Unlike GetPdStatus, no open-port check comes first; if the status read throws,
                // the catch leaves None.
                if (controllerStatus.IsTesterConnected) //Check if controller is connected physically 
                {
                    // IsSource false is taken as Sink; a connected tester is always reported as
                    // one of the two.
                    if (controllerStatus.IsSource)
                    {
                        controllerMode = ControllerMode.Source;
                    }
                    else
                    {
                        controllerMode = ControllerMode.Sink;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return controllerMode;
        }

        //Get DUT SourceCaps defined in USB PD messages
        public SourceCapability GetDutSourceCapability(ControllerPort port = ControllerPort.PortA)
        {
            // SetCommPort sits outside the try, so an exception from it reaches the caller instead
            // of being logged; the same holds in the sink, extended source and cable getters.
            SetCommPort(port);

            // Built with false before anything is read, so on a failed or empty read the caller
            // still gets an object, just with no PDOs added.
            SourceCapability sourceCapability = new SourceCapability(false);

            try
            {

                List<string> lstTemp = new List<string>();

                // DutCaps_Source acts as a cache: the DUT is read only when the field is null.
                // Once it is set, later calls reuse it without calling ReadDUTInfo_Source again,
                // whatever port is passed.
                if (this.DutCaps_Source == null)
                {
                    ReadDUTInfo_Source(port);
                }

                // Checked again because the field can still be null after the read attempt; the
                // empty capability object is then returned.
                if (this.DutCaps_Source != null)
                {
                    // Raw payloads are added in message order, so PDO n of the result comes from
                    // PayloadList[n-1]. The header and PDO name/value pairs are then filled from
                    // the same message.
                    for (int i = 0; i < this.DutCaps_Source.PayloadList.Count; i++)
                    {
                        sourceCapability.AddPdoRawData(DutCaps_Source.PayloadList[i]);
                    }

                    sourceCapability.PDMessageHeaderNameValuePair(this.DutCaps_Source);
                    sourceCapability.PDMessagePDONameValuePair(this.DutCaps_Source);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return sourceCapability;
        }

        //Get DUT SinkCaps defined in USB PD messages
        public SinkCapability GetDutSinkCapability(ControllerPort port = ControllerPort.PortA)
        {
            SetCommPort(port);

            SinkCapability sinkCapability = new SinkCapability();

            try
            {
                // Same cache rule as the source getter, using DutCaps_Sink and ReadDUTInfo_Sink.
                if (this.DutCaps_Sink == null)
                {
                    ReadDUTInfo_Sink(port);
                }

                if (this.DutCaps_Sink != null)
                {
                    for (int i = 0; i < this.DutCaps_Sink.PayloadList.Count; i++)
                    {
                        sinkCapability.AddPdoRawData(DutCaps_Sink.PayloadList[i]);
                    }

                    sinkCapability.PDMessageHeaderNameValuePair(this.DutCaps_Sink);
                    // Sink payloads go through PDMessagePayLoadNameValuePair, whereas the source
                    // and cable getters use PDMessagePDONameValuePair.
                    sinkCapability.PDMessagePayLoadNameValuePair(this.DutCaps_Sink);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return sinkCapability;
        }

        //Get DUT ExtendedSourceCaps defined in USB PD messages
        public SourceCapability GetDutExtendedSourceCapability(ControllerPort port = ControllerPort.PortA)
        {
            SetCommPort(port);

            SourceCapability sourceCapability = new SourceCapability(false);
            try
            {
                // Shares the DutCaps_Source field with GetDutSourceCapability. If that method has
                // already filled it, ReadDUTInfo_Source_Extended_msg is skipped and the cached
                // message is converted here. The reverse also holds: a value filled here stops
                // GetDutSourceCapability from reading.
                if (this.DutCaps_Source == null)
                {
                    ReadDUTInfo_Source_Extended_msg(port);
                }

                if (this.DutCaps_Source != null)
                {
                    for (int i = 0; i < this.DutCaps_Source.PayloadList.Count; i++)
                    {
                        sourceCapability.AddPdoRawData(DutCaps_Source.PayloadList[i]);
                    }

                    sourceCapability.PDMessageHeaderNameValuePair(this.DutCaps_Source);
                    sourceCapability.PDMessagePDONameValuePair(this.DutCaps_Source);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return sourceCapability;
        }

        /// <summary>
        /// Builds a VendorDefinedMessage from the cached DutCableVDM_DiscID_ACK message, calling
        /// ReadDUTInfo_Cable only when that field is null. Both SetCommPort and that read run
        /// before the try, so their exceptions reach the caller.
        /// </summary>
        public VendorDefinedMessage GetCableCapability(ControllerPort port = ControllerPort.PortA)
        {
            SetCommPort(port);

            if (this.DutCableVDM_DiscID_ACK == null)
                ReadDUTInfo_Cable(port);

            // Created after the read, so an empty object is returned when the field is still null.
            VendorDefinedMessage cableCapability = new VendorDefinedMessage();

            try
            {
                if (this.DutCableVDM_DiscID_ACK != null)
                {
                    for (int i = 0; i < this.DutCableVDM_DiscID_ACK.PayloadList.Count; i++)
                    {
                        cableCapability.AddPdoRawData(DutCableVDM_DiscID_ACK.PayloadList[i]);
                    }

                    cableCapability.PDMessageHeaderNameValuePair(this.DutCableVDM_DiscID_ACK);
                    cableCapability.PDMessagePDONameValuePair(this.DutCableVDM_DiscID_ACK);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return cableCapability;
        }


        /// <summary>
        /// Reads cable info, then source and sink info for the chosen port. Returns 1 only when
        /// DUTType is not Cable after the cable read; a cable or any exception gives 0.
        /// </summary>
        private int GetDutInformation(ControllerPort port = ControllerPort.PortA)
        {
            SetCommPort(port);

            int dutInformation = 0;
            try
            {
                #region Read DUT Information
                // DUTType is checked only after this call, so the cable read runs for every device
                // type before the source and sink reads are considered.
                ReadDUTInfo_Cable(port);    //Read DUT Cable Capabilities, This function read DUT Cable Information only, not the full DUT cable capabilities            
                if (DUTType != USBPDDeviceType.Cable)
                {
                    ReadDUTInfo_Source(port);           //Read DUT Source Capabilities
                    ReadDUTInfo_Sink(port);             //Read DUT Sink Capabilities            

                    // When DFP_Src and UFP_Snk are both true after the two reads, DUTType is
                    // overwritten with DRP; otherwise it keeps whatever value it had.
                    if (DFP_Src && UFP_Snk)
                    {
                        DUTType = USBPDDeviceType.DRP;
                    }

                    dutInformation = 1;
                }

                // The type name is written to the console and to the debug log at Error level,
                // even when nothing failed.
                Console.WriteLine(DUTType.DeclaredName());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DUTType.DeclaredName(), DebLogIdentifier.USBPD);

                #endregion



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return dutInformation;
        }


        /// <summary>
        /// Passes through m_C2Controller.GetCCLineActive. An exception is logged and 0 returned, so
        /// a 0 result can come either from the controller or from a failure.
        /// </summary>
        public int GetCCLineActive()
        {
            int ccLineActive = 0;
            try
            {
                ccLineActive = m_C2Controller.GetCCLineActive();
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return ccLineActive;
        }

        /// <summary>
        /// Counts the PDOs of the first Source_Cap message in the list and ignores any later ones.
        /// Example: types [GoodCRC, Source_Cap with 5 PDOs, Source_Cap with 3] give 5. No
        /// Source_Cap gives 0, and a null list or null PdoList also gives 0 through the catch.
        /// </summary>
        public int GetListOfPDOFromPDMessage(List<PDMessage> msgCollec)
        {
            int pdoCount = 0;

            try
            {
                List<PDOData> pdoList = null;

                for (int i = 0; i < msgCollec.Count; i++)
                {
                    PDMessage pd = msgCollec[i];

                    if (pd.msgType == MsgType.Source_Cap)
                    {
                        pdoList = pd.PdoList;
                        pdoCount = pdoList.Count;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdoCount;
        }

        /// <summary>
        /// Returns the CC line list for PortA or PortB as the data center property hands it back,
        /// without calling SetCommPort. Any other port value yields the fresh empty list created
        /// here.
        /// </summary>
        public List<PDMessage> GetPDMessages(ControllerPort port = ControllerPort.PortA)
        {
            List<PDMessage> returnList = new List<PDMessage>();
            try
            {
                if (port == ControllerPort.PortA)
                    returnList = m_C2DataCenter.GetCCLineMsg;
                else if (port == ControllerPort.PortB)
                    returnList = m_C2DataCenter.GetCCLineMsg_PortB;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return returnList;
        }

        /// <summary>
        /// Returns the iOccur-th message (counted from 1) of msgType in the CC line list, or null.
        /// Example: types [Request, Source_Cap, Request] with msgType Request and iOccur 2 give the
        /// entry at index 2. An iOccur of 0 or less never equals count, so it gives null.
        /// </summary>
        public object GetPDMessage(ControllerPort port = ControllerPort.PortA, MsgType msgType = MsgType.None, int iOccur = 1)
        {
            PDMessage pdMessage = null;
            try
            {
                List<PDMessage> lstMsg = GetPDMessages(port);
                int count = 0;
                for (int i = 0; i < lstMsg.Count; i++)
                {
                    if (lstMsg[i].msgType == msgType)
                    {
                        count = count + 1;
                        if (count == iOccur) // for that Nth occurrence
                        {
                            pdMessage = lstMsg[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdMessage;
        }
        public int GetTotalPDMessageCount(ControllerPort port = ControllerPort.PortA)
        {
            int iMsgCount = 0;
            try
            {
                // SetCommPort runs before counting, unlike GetPDMessages. A port other than PortA
                // or PortB gives 0.
                SetCommPort(port);
                if (port == ControllerPort.PortA)
                    iMsgCount = m_C2DataCenter.GetCCLineMsg.Count;
                else if (port == ControllerPort.PortB)
                    iMsgCount = m_C2DataCenter.GetCCLineMsg_PortB.Count;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return iMsgCount;
        }


        /// <summary>
        /// Forwards to RTDataManager.GetClockTimeForVOltageValue with no exception handling. It
        /// matches GetTimeForVoltageValue except that the interval here is an int.
        /// </summary>
        public double GetTimeAtVoltageValue(int channel, double startTime = 0, int timeIntervalInSec = 0, double thresholdVal = 0, bool isRisingEdge = false)
        {
            return FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(channel, startTime, timeIntervalInSec, thresholdVal, isRisingEdge);
        }

        /// <summary>
        /// iMsgInd is a zero-based index into the port's CC line list. An index at or past the end
        /// leaves null, and a negative index throws inside the try, which also ends in null.
        /// </summary>
        public PDMessage GetPDMessageFromIndex(int iMsgInd, ControllerPort port = ControllerPort.PortA)
        {
            List<PDMessage> lstMsg = new List<PDMessage>();
            PDMessage retMsg = null;
            try
            {
                if (port == ControllerPort.PortA)
                    lstMsg = m_C2DataCenter.GetCCLineMsg;
                else if (port == ControllerPort.PortB)
                    lstMsg = m_C2DataCenter.GetCCLineMsg_PortB;
                if (lstMsg.Count > iMsgInd)
                {
                    retMsg = lstMsg[iMsgInd];
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return retMsg;

        }

        /// <summary>
        /// With includeAllBusEvents set, the full message lists are returned; otherwise only the CC
        /// line lists. GetPDMsg uses the full lists, while GetPDMessage uses the CC line lists.
        /// isCleanup / clearReadMsgCache (the names callers give it): the messages returned are
        /// taken out of the stored list, so a later call gets only what came after.
        /// </summary>
        public List<PDMessage> GetMessages(ControllerPort port = ControllerPort.PortA, bool includeAllBusEvents = true, bool isCleanup = false, bool clearReadMsgCache = false)
        {
            List<PDMessage> pdMessage = new List<PDMessage>();
            try
            {
                if (includeAllBusEvents)
                {

                    if (port == ControllerPort.PortA)
                        pdMessage = m_C2DataCenter.TotalPDMessages_PortA;
                    else if (port == ControllerPort.PortB)
                        pdMessage = m_C2DataCenter.TotalPDMessages_PortB;

                }
                else
                {

                    if (port == ControllerPort.PortA)
                        pdMessage = m_C2DataCenter.GetCCLineMsg;
                    else if (port == ControllerPort.PortB)
                        pdMessage = m_C2DataCenter.GetCCLineMsg_PortB;

                }
                // The copy must come before Clear. Here pdMessage still refers to the list the
                // data center property returned, so clearing first would return nothing.
                // Afterwards the caller holds a separate copy and that list is empty.
                if (isCleanup || clearReadMsgCache)
                {
                    List<PDMessage> stored = pdMessage;
                    pdMessage = new List<PDMessage>(stored);
                    stored.Clear();
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return pdMessage;
        }

        /// <summary>
        /// Returns the assertion message list for the port, declared dynamic. SetCommPort runs
        /// inside the try here, so its exceptions are logged and the empty list is returned.
        /// </summary>
        public dynamic GetAssertionMessages(ControllerPort port = ControllerPort.PortA)
        {
            List<PDMessage> assMessage = new List<PDMessage>();
            try
            {
                SetCommPort(port);
                if (port == ControllerPort.PortA)
                    assMessage = m_C2DataCenter.GetAssertionMsgs;
                else if (port == ControllerPort.PortB)
                    assMessage = m_C2DataCenter.GetAssertionMsgs_PortB;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return assMessage;
        }

        /// <summary>
        /// Uses the same Nth-occurrence scan as GetPDMessage, but over assertion messages and
        /// matching msgTypeSec. Returns null when there are fewer than iOccur matches.
        /// </summary>
        public dynamic GetAssertionMsg(ControllerPort port = ControllerPort.PortA, MsgTypeSec msgTypeSec = MsgTypeSec.None, int iOccur = 1)
        {
            PDMessage pdMessage = null;
            try
            {
                // GetAssertionMessages returns dynamic, so this assignment is converted at run
                // time; a value that is not a List<PDMessage> would throw here and be logged.
                List<PDMessage> lstMsg = GetAssertionMessages(port);
                int count = 0;
                for (int i = 0; i < lstMsg.Count; i++)
                {
                    if (lstMsg[i].msgTypeSec == msgTypeSec)
                    {
                        count = count + 1;
                        if (count == iOccur) // for that Nth occurrence
                        {
                            pdMessage = lstMsg[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdMessage;
        }

        /// <summary>
        /// Differs from GetAssertionMsg only in how messages match. It compares each message's
        /// MsgDesc string with the declared name of msgTypeSec, not the msgTypeSec field itself.
        /// </summary>
        public object GetAssertionPDMsg(ControllerPort port = ControllerPort.PortA, MsgTypeSec msgTypeSec = MsgTypeSec.None, int iOccur = 1)
        {
            PDMessage pdMessage = null;
            try
            {
                List<PDMessage> lstMsg = GetAssertionMessages(port);
                int count = 0;
                for (int i = 0; i < lstMsg.Count; i++)
                {
                    if (lstMsg[i].MsgDesc == msgTypeSec.DeclaredName())
                    {
                        count = count + 1;
                        if (count == iOccur) // for that Nth occurrence
                        {
                            pdMessage = lstMsg[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdMessage;
        }

        /// <summary>
        /// Uses the same scan over GetMessages with its defaults: the full bus-event list rather
        /// than the CC line list, left uncleared.
        /// </summary>
        public object GetPDMsg(ControllerPort port = ControllerPort.PortA, MsgType msgType = MsgType.None, int iOccur = 1)
        {
            PDMessage pdMessage = null;
            try
            {
                List<PDMessage> lstMsg = GetMessages(port);
                int count = 0;
                for (int i = 0; i < lstMsg.Count; i++)
                {
                    if (lstMsg[i].msgType == msgType)
                    {
                        count = count + 1;
                        if (count == iOccur) // for that Nth occurrence
                        {
                            pdMessage = lstMsg[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdMessage;
        }

        public string GetSerialNumber()
        {
            return m_C2SerialNumber;
        }

        /// <summary>
        /// Measures the time from a start point to the first voltage crossing on channel. If stTime
        /// is zero or negative, the start is the dStartTime of the first assertion message of
        /// msgTypeSec, GoodCRC_Rx by default. Example: stTime 0, a first match at 1.20 and a
        /// crossing found at 1.35 give 0.15.
        /// </summary>
        public double GetTimeDifferenceAtSignalChange(int channel, double stTime = 0, int timeIntervalInSec = 0, double thresholdVal = 0, bool isRisingEdge = false, ControllerPort port = ControllerPort.PortA, MsgTypeSec msgTypeSec = MsgTypeSec.GoodCRC_Rx)
        {
            double timeDifference = 0;
            try
            {
                double etTime;
                if (stTime <= 0)
                {
                    // If no such assertion message exists, msgStart is null and reading dStartTime
                    // throws. The catch then returns 0, the same value as a zero difference.
                    PDMessage msgStart = GetAssertionMsg(port, msgTypeSec, 1);
                    stTime = msgStart.dStartTime;
                }
                // The int interval widens to the double parameter of GetTimeForVoltageValue.
                etTime = GetTimeForVoltageValue(channel, stTime, timeIntervalInSec, thresholdVal, isRisingEdge);
                timeDifference = etTime - stTime;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }
            return timeDifference;
        }


        public double GetTimeForVoltageValue(int channel, double startTime = 0, double timeIntervalInSec = 0, double thresholdVal = 0, bool isRisingEdge = false)
        {
            return FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(channel, startTime, timeIntervalInSec, thresholdVal, isRisingEdge);
        }

        public string GetSourceCapPDO(ControllerPort port = ControllerPort.PortA)
        {
            string pdoStr = "";
            try
            {
                List<PDMessage> lstMsg = null;
                // The field is reset on every call, so after return it holds only what this call
                // found, or null.
                m_MsgSourceCaps = null;
                // GetMessages with its defaults gives the full bus-event list for the port without
                // clearing it.
                lstMsg = GetMessages(port);
                if (lstMsg != null)
                {
                    for (int i = 0; i < lstMsg.Count; i++)
                    {
                        // Only the first Source_Cap whose IsTesterMsg is false is kept; Source_Cap
                        // messages flagged as tester messages are skipped.
                        if (lstMsg[i].msgType == MsgType.Source_Cap && (lstMsg[i].IsTesterMsg == false))
                        {
                            m_MsgSourceCaps = lstMsg[i];
                            break;
                        }
                    }
                }
                // The prefix is set even when nothing is found, and the result is then just the
                // prefix. The empty string is returned only if an exception occurs before this
                // line.
                pdoStr = "Source Cap PDO : ";
                if (m_MsgSourceCaps != null)
                {

                    for (int k = 0; k < m_MsgSourceCaps.PdoList.Count; k++)
                    {
                        // PDOs are numbered from 1 and each entry ends with two spaces. For
                        // example, two PDOs give "Source Cap PDO : 1:<desc1>  2:<desc2>  ".
                        pdoStr = pdoStr + (k + 1).ToString() + ":" + m_MsgSourceCaps.PdoList[k].PdoDesc + "  ";
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.USBPD);
            }

            return pdoStr;
        }

        /// <summary>
        /// A direct read with no catch, as in GetDplusCurrent below, so controller exceptions reach
        /// the caller.
        /// </summary>
        public double GetHSADCValue()
        {
            return m_C2Controller.ReadHSADC();
        }

        public double GetDplusCurrent()
        {
            return m_C2Controller.ReadDPlusCurrent();
        }

        /// <summary>
        /// Sorts the requested measurement channels into the three lists of a new
        /// LSADC_Configuration. There is no try and no null check, so a null list throws to the
        /// caller, and a channel listed twice is added twice.
        /// </summary>
        private LSADC_Configuration GetConfiguredADChannels(List<MeasurementChannel> listMeasCh)
        {
            LSADC_Configuration lsadcConfiguration = new LSADC_Configuration();

            // Keys are the DeclaredName strings of the MeasurementChannel values, and the lookup
            // below uses the same strings. A channel is mapped only if its declared name is one of
            // these sixteen keys.
            Dictionary<string, LSADC_Channel> measurementChannelMappings = new Dictionary<string, LSADC_Channel>()
            {
                { MeasurementChannel.Switch_DCPD_PortA_AD0_Vbus_OCP0.DeclaredName(), LSADC_Channel.Switch_DCPD_PortA_AD0_Vbus_OCP0},
                { MeasurementChannel.Switch_DCPD_PortB_AD1_Vbus_OCP1.DeclaredName(), LSADC_Channel.Switch_DCPD_PortB_AD1_Vbus_OCP1},
                { MeasurementChannel.Switch_DCPD_PortA_AD2.DeclaredName(), LSADC_Channel.Switch_DCPD_PortA_AD2},
                { MeasurementChannel.Switch_DCPD_PortB_AD3.DeclaredName(), LSADC_Channel.Switch_DCPD_PortB_AD3},
                { MeasurementChannel.Switch_DCPD_PortA_AD4.DeclaredName(), LSADC_Channel.Switch_DCPD_PortA_AD4},
                { MeasurementChannel.Switch_DCPD_PortA_AD5.DeclaredName(), LSADC_Channel.Switch_DCPD_PortA_AD5},
                { MeasurementChannel.Switch_OCP.DeclaredName(), LSADC_Channel.Switch_OCP},
                { MeasurementChannel.Switch_mW.DeclaredName(), LSADC_Channel.Switch_mW},
                { MeasurementChannel.Switch_mA.DeclaredName(), LSADC_Channel.Switch_mA},
                { MeasurementChannel.Switch_W.DeclaredName(), LSADC_Channel.Switch_W},
                { MeasurementChannel.Switch_A.DeclaredName(), LSADC_Channel.Switch_A},
                { MeasurementChannel.Switch_V.DeclaredName(), LSADC_Channel.Switch_V},
                { MeasurementChannel.Switch_CCA_Plus.DeclaredName(), LSADC_Channel.Switch_CCA_Plus},
                { MeasurementChannel.Switch_CCB_Plus.DeclaredName(), LSADC_Channel.Switch_CCB_Plus},
                { MeasurementChannel.Switch_DPlusA_LSADC.DeclaredName(), LSADC_Channel.Switch_DPlusA_LSADC},
                { MeasurementChannel.Switch_DPlusB_LSADC.DeclaredName(), LSADC_Channel.Switch_DPlusB_LSADC}
            };

            foreach (MeasurementChannel measCh in listMeasCh)
            {
                LSADC_Channel mappedChannel;
                // An unmatched channel is logged at Error level and skipped; the rest of the list
                // is still processed.
                if (measurementChannelMappings.TryGetValue(measCh.DeclaredName(), out mappedChannel))
                {
                    // Add to the appropriate list based on MeasurementChannel value
                    switch (measCh)
                    {
                        // These seven channels all go to PortA_Channels.
                        case MeasurementChannel.Switch_DCPD_PortA_AD0_Vbus_OCP0:
                        case MeasurementChannel.Switch_DCPD_PortB_AD1_Vbus_OCP1:
                        case MeasurementChannel.Switch_DCPD_PortA_AD2:
                        case MeasurementChannel.Switch_DCPD_PortB_AD3:
                        case MeasurementChannel.Switch_DCPD_PortA_AD4:
                        case MeasurementChannel.Switch_DCPD_PortA_AD5:
                        case MeasurementChannel.Switch_OCP:
                            lsadcConfiguration.PortA_Channels.Add(mappedChannel);
                            break;

                        // These six go to PortB_Channels.
                        case MeasurementChannel.Switch_mW:
                        case MeasurementChannel.Switch_mA:
                        case MeasurementChannel.Switch_W:
                        case MeasurementChannel.Switch_A:
                        case MeasurementChannel.Switch_V:
                        case MeasurementChannel.Switch_CCA_Plus:
                            lsadcConfiguration.PortB_Channels.Add(mappedChannel);
                            break;

                        // Switch_CCB_Plus is the only channel added to two lists, PortB_Channels
                        // and Dp_Dm_Channels.
                        case MeasurementChannel.Switch_CCB_Plus:
                            lsadcConfiguration.PortB_Channels.Add(mappedChannel);
                            lsadcConfiguration.Dp_Dm_Channels.Add(mappedChannel); // Special case
                            break;

                        // Both D+ LSADC channels go only to Dp_Dm_Channels.
                        case MeasurementChannel.Switch_DPlusA_LSADC:
                        case MeasurementChannel.Switch_DPlusB_LSADC:
                            lsadcConfiguration.Dp_Dm_Channels.Add(mappedChannel);
                            break;
                    }
                }
                else
                {
                    // Handle the case where no mapping is found for a channel
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Channel mapping not found for {measCh.DeclaredName()}", DebLogIdentifier.USBPD);
                }
            }

            // With an empty input list, the configuration comes back with all three lists as the
            // constructor left them.
            return lsadcConfiguration;
        }
    }

}
