/*
 * Wraps the tester's C2 controller, real-time data manager and plot sniffer behind small methods
 * that a test sequence calls. These stop or start capture, reset data, read and decode
 * capabilities, check that required PDOs are present, export HSADC traces, and copy or upload
 * report files. ReadCapabilities and Control_Ra call SetCommPort before sending, so their port
 * argument decides which controller port the command reaches. Almost every method catches its own
 * exceptions and logs them to the host's debug logger, returning null, false or 0 instead of
 * throwing. DecodeCapabilityPayload turns the bytes from ReadCapabilities into a PDMessage, and
 * UploadFile speaks FTP over raw sockets, using ReadFtpResponse to read each reply.
 */
#region Imports
using System;
using USB_PDModule;
using System.IO;
using NorveVo;
using AppFrameWork;
using System.Collections.Generic;
using BeltaRex;
using SelvaDex;
using System.Reflection;
using System.Threading.Tasks;
using System.Net.Sockets;
using TestCaseHelper;
using System.Linq;
#endregion

namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        #region Controller
        /// <summary>
        /// C2 Sniffer Controller
        /// </summary>
        /// <param name="isStop"></param>
        /// <param name="CaptureState">the name callers give the opposite of isStop: false stops the sniffer</param>
        public void Control_Sniffer(bool isStop = true, bool? CaptureState = null)
        {
            try
            {
                // A supplied CaptureState overrides isStop and is inverted, so CaptureState=false
                // sends true (stop) and CaptureState=true sends false, whatever isStop says.
                ModuleHelper.GRLplot.StopActiveSniffer_SignalRead(CaptureState.HasValue ? !CaptureState.Value : isStop);
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
        }

        private void LoadProperties()
        {
            try
            {
                // The steps run in this order: assign defaults, load the property file, then save
                // it back. An exception at any step is logged and the later steps are skipped.
                ModuleHelper.AssignDefaultProperyValues(string.Empty);
                FWAppObj.FWHost.PropertyBag._LoadProperyFile();
                FWAppObj.FWHost.PropertyBag.SavePropertyFile();

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, e.ToString());
            }
        }
        /// <summary>
        /// Enable or disable ADC read
        /// </summary>
        /// <param name="ADCState"></param>
        public void Control_ADC_Read(bool ADCState)
        {
            try
            {
                // A missing host or data manager makes the call a silent no-op instead of a logged
                // exception.
                if (FWAppObj.FWHost != null)
                {
                    if (FWAppObj.FWHost.RTDataManager != null)
                    {
                        FWAppObj.FWHost.RTDataManager.IsEnabled_ADC_Read = ADCState;
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
        }
        /// <summary>
        /// Check Decoding status
        /// </summary>
        /// <returns></returns>
        public bool CheckDecodingStatus()
        {
            bool retVal = false;
            try
            {
                if (FWAppObj.FWHost != null)
                {
                    if (FWAppObj.FWHost.RTDataManager != null)
                    {
                        // Reports true only when both the CC and the LSADC decode flags are set. A
                        // missing host or manager, or any exception, gives false.
                        if (FWAppObj.FWHost.RTDataManager.IsCompleted_CC_Decode &&
                            FWAppObj.FWHost.RTDataManager.IsCompleted_LSADC_Decode)
                        {
                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
            return retVal;
        }

        public bool EnableDisable_TimeStampAssertion(bool isEnable = true)
        {
            bool retVal = false;
            try
            {
                // Returns whatever the controller reports, or false if the call throws.
                retVal = m_C2Controller.EnableDisable_TimeStampAssertionPacket(isEnable);
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
            return retVal;
        }



        public void Reset_RT_ADC()
        {
            try
            {
                // There is no null check here, so a missing host or data manager surfaces as an
                // exception that the catch logs.
                FWAppObj.FWHost.RTDataManager.Reset_ADCItem();
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
        }

        /// <summary>
        /// Reset sniffer data
        /// </summary>
        public void Reset_SnifferData()
        {
            try
            {
                FWAppObj.FWHost.RTDataManager.ResetSniffer();
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
        }
        /// <summary>
        /// Reset Board calibration data
        /// </summary>
        public void Reset_BoardCalibData()
        {
            try
            {
                PD_Helper.Reset_BoardCalibData();
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
        }

        /// <summary>
        /// Read controller capabilities
        /// </summary>
        /// <param name="isTesterCapabilities"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public byte[] ReadCapabilities(bool isTesterCapabilities, ControllerPort port = ControllerPort.DRP)
        {
            byte[] payloadArr = null;
            try
            {
                // The port must be selected before the read, because the controller call itself
                // takes no port. On failure payloadArr stays null, and null is returned.
                SetCommPort(port);
                m_C2Controller.ReadCapabilities(isTesterCapabilities, out payloadArr);
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
            return payloadArr;
        }

        /// <summary>
        /// Write test result details to Json File
        /// </summary>
        /// <param name="testDetails"></param>
        public void SaveTestDetails(TestCaseDetails testDetails)
        {
            try
            {
                if (testDetails != null)
                {
                    // A null result path falls back to an empty string. Any existing file is
                    // deleted first so the serializer writes a fresh file.
                    string filePath = FWAppObj.FWHost.TestResPath ?? string.Empty;
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    JSONSerializer.SerializeData(testDetails, filePath);
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name, e); }
        }

        /// <summary>
        /// validate the mandatory pdo
        /// </summary>
        /// <param name="pwrProfiles"></param>
        /// <param name="testResult"></param>
        /// <returns></returns>
        public bool CheckMandatoryPDOAvailability(List<PsTestSelection> pwrProfiles, PDTestResult testResult)
        {
            bool retVal = false;
            try
            {
                // Passes if any non-null profile offers at least 3.0 A; voltage is not examined
                // here. For example, profiles of 1.5 A and 3.0 A pass on the second one and stop
                // the loop.
                double current = 3.0;
                for (int i = 0; i < pwrProfiles.Count; i++)
                {
                    PsTestSelection testSelection = pwrProfiles[i];
                    if (testSelection != null)
                    {
                        if (testSelection.Current >= current)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
                // Only a failing check writes to testResult, so a pass leaves its earlier result
                // and description untouched. An empty list takes this failing branch.
                if (!retVal)
                {
                    testResult.UpdateTestResult(TestResult.FAIL);
                    testResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to support minimum PDO 5V@3A");
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $" {MethodBase.GetCurrentMethod().Name}{e}"); }
            return retVal;
        }

        public bool CheckMinPDOAvailability(List<PsTestSelection> pwrProfiles, PDTestResult testResult)
        {
            bool retVal = false;
            try
            {
                // The threshold is 0.9 A normally and 1.5 A when TBT_Version is EPR. With profiles
                // of 0.5 A and 1.0 A, the check passes on the 1.0 A entry normally but fails under
                // EPR.
                double current = 0.9;
                if (ModuleHelper.TBT_Version == TBTVersion.EPR)
                {
                    current = 1.5;
                }
                for (int i = 0; i < pwrProfiles.Count; i++)
                {
                    PsTestSelection testSelection = pwrProfiles[i];
                    if (testSelection != null)
                    {
                        if (testSelection.Current >= current)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
                // As in CheckMandatoryPDOAvailability, the result object is updated only on
                // failure, and an empty profile list fails.
                if (!retVal)
                {
                    testResult.UpdateTestResult(TestResult.FAIL);
                    testResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} couldn't sent minimum supported PDO");
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $" {MethodBase.GetCurrentMethod().Name}{e}"); }
            return retVal;
        }

        /// <summary>
        /// Copies the files at the top level of oldLocation into newLocation, creating that folder
        /// if needed. The source files are left in place and subfolders are not copied.
        /// </summary>
        public bool MoveReportFiles(string oldLocation, string newLocation)
        {
            bool retVal = false;
            try
            {
                // An empty target is logged and nothing is copied. The method returns true only
                // when every file was copied to a non-empty target.
                if (!string.IsNullOrWhiteSpace(newLocation))
                {
                    if (!Directory.Exists(newLocation))
                    {
                        Directory.CreateDirectory(newLocation);
                    }
                    // A missing oldLocation throws here and is caught, so the method returns
                    // false.
                    string[] testFiles = Directory.GetFiles(oldLocation);
                    if (testFiles != null && testFiles.Length > 0)
                    {
                        for (int i = 0; i < testFiles.Length; i++)
                        {
                            string sourceFile = testFiles[i];
                            string fileName = Path.GetFileName(sourceFile);
                            string destFile = System.IO.Path.Combine(newLocation, fileName);
                            // File.Copy is called without overwrite, so a file that already exists
                            // at the target throws and ends the loop. Files copied before it stay
                            // in place and the method returns false.
                            System.IO.File.Copy(sourceFile, destFile);
                        }
                    }
                    // An empty source folder still counts as success once the target folder
                    // exists.
                    retVal = true;
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - newLocation is empty");
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
            return retVal;
        }


        public void Control_Ra(ControllerConfigEnum raValue, ControllerPort port = ControllerPort.DRP)
        {
            try
            {
                SetCommPort(port);
                // Each listed case forwards its own value to the controller. Any other enum value
                // sends nothing, although the port has already been switched.
                switch (raValue)
                {
                    case ControllerConfigEnum.RA: { m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.RA); break; }
                    case ControllerConfigEnum.RP: { m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.RP); break; }
                    case ControllerConfigEnum.Flip_RA_RP: { m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Flip_RA_RP); break; }
                    case ControllerConfigEnum.EmbeddedDRP_SNK: { m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.EmbeddedDRP_SNK); break; }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name, e); }
        }

        public void PushHSADC_Trace(string FolderName, string Filename)
        {

            try
            {
                // Only the most recent HsadcData snapshot is used here, unlike the VDPWR variant,
                // which walks the whole HsadcDataStore queue.
                if (FWAppObj.FWHost.RTDataManager.HsadcData != null)
                {
                    if (FWAppObj.FWHost.RTDataManager.HsadcData.ChannelInfo != null)
                    {
                        foreach (var AdcDtata in FWAppObj.FWHost.RTDataManager.HsadcData.ChannelInfo)
                        {
                            // Only the entry keyed 0 is added to the sniffer's data store; other
                            // channels are ignored.
                            if (AdcDtata.Key == 0)
                            {
                                ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.AddHSAdcRawData(AdcDtata.Key, AdcDtata.Value.Data, FWAppObj.FWHost.RTDataManager.HsadcData.TimeStamp, 2, 1000000, 250000, 50000);
                            }
                        }
                        // The trace is saved whenever ChannelInfo exists, even if it held no entry
                        // with key 0.
                        ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.SaveHSAdcTrace(FolderName, Filename, 5);
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PushHSADC_Trace -->>{ex}"); }
        }

        public void PushHSADC_Trace_VDPWR(string Filename, string FolderName = "")
        {
            try
            {
                // An empty folder name falls back to the module's signal folder. Only the exact
                // empty string triggers this, so null is passed through.
                if (FolderName == "")
                {
                    FolderName = ModuleHelper.DirSignalFolder;
                }

                // Declared outside the loops because it ends up holding the last mapped channel,
                // which is what SaveHSAdcTrace receives. If no channel data was found it stays 0.
                int channel = 0;

                if (FWAppObj.FWHost.RTDataManager.HsadcDataStore != null)
                {
                    const int MAX_LENGTH = 6000000;
                    const int CHUNCK_SIZE = 1500000;
                    const int OVERLAP = 300000;

                    // Every queued item contributes. Each channel key is mapped to its LSADC
                    // number before its data is appended with the named length, chunk and overlap
                    // constants.
                    foreach (var queueItem in FWAppObj.FWHost.RTDataManager.HsadcDataStore)
                    {
                        if (queueItem.ChannelInfo != null)
                        {
                            foreach (KeyValuePair<int, RTChannelData> AdcData in queueItem.ChannelInfo)
                            {
                                channel = ConvertVdpwrHsadcChannelToLsadcChannel(AdcData.Key);
                                ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.AddHSAdcRawDataVDPWR(
                                    channel, AdcData.Value.Data, queueItem.TimeStamp, 2, MAX_LENGTH, CHUNCK_SIZE, OVERLAP);
                            }
                        }
                    }
                    // Runs once after all items are appended, so one save covers every queued
                    // chunk, tagged with the last channel handled.
                    ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.SaveHSAdcTrace(FolderName, Filename, channel);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        public int ConvertVdpwrHsadcChannelToLsadcChannel(int channel)
        {
            try
            {
                // Validate input
                if (!Enum.IsDefined(typeof(VDPWR_HSADC_Channel), channel))
                {
                    // An integer that is not a defined VDPWR_HSADC_Channel is logged and mapped to
                    // 0.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Invalid VDPWR_HSADC_Channel value: {channel}");
                    return 0;
                }

                VDPWR_HSADC_Channel sourceChannel = (VDPWR_HSADC_Channel)channel;

                // Values defined in the enum but missing from ChannelMapping fall through to the
                // logged 0 below.
                if (ChannelMapping.TryGetValue(sourceChannel, out LSADC_Channel targetChannel))
                {
                    return (int)targetChannel;
                }

                // This should rarely happen if all enum values are mapped
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"No LSADC mapping found for VDPWR_HSADC_Channel: {sourceChannel.DeclaredName()}");
                // 0 is returned for every failure path, so a caller cannot tell a failure apart
                // from a mapping that yields channel 0.
                return 0;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Convert_VDPWR_HSADC_Channel_To_LSADC_Channel -->> {ex}");
                return 0; // Safe fallback value
            }
        }










        #endregion

        /// <summary>
        /// Returns null for a null or empty array. If an exception occurs after the message is
        /// created, the caller gets a PDMessage with whatever had been filled in so far instead of
        /// null.
        /// </summary>
        public PDMessage DecodeCapabilityPayload(byte[] payloadArr, bool isTesterCapability)
        {
            PDMessage pdMessage = null;
            try
            {
                if (payloadArr != null && payloadArr.Length > 0)
                {
                    pdMessage = new PDMessage();
                    byte[] headerValue = new byte[2];
                    int length = 2;
                    // Copies at most two bytes. A one-byte array copies only that byte and leaves
                    // the high header byte 0.
                    Buffer.BlockCopy(payloadArr, 0, headerValue, 0, payloadArr.Length < length ? payloadArr.Length : length);
                    // On a little-endian machine bytes 0xA1, 0x11 give header 0x11A1, which
                    // UpdateMsgHeader splits into type, object count, spec revision and the
                    // extended flag.
                    uint header = BitConverter.ToUInt16(headerValue, 0);
                    SelvaDex.PD_Model.MessageHeader msgHeader = UsbPDHelper.UpdateMsgHeader(header);

                    Dictionary<byte, byte[]> payloadDic = new Dictionary<byte, byte[]>();

                    // The message type decides which of the two loops below splits the remaining
                    // bytes into data objects.
                    MsgType msgType = UsbPDHelper.GetPD_MsgType(msgHeader.MsgType, msgHeader.NoOfDataObj, msgHeader.SpecRev, msgHeader.Extended);
                    bool isValidPayload = true;
                    byte messageCount = 1;
                    int nextPayloadPos = length;
                    // Each valid chunk is stored under a 1-based key in reading order, and reading
                    // stops at the first chunk that IsValidPayload rejects.
                    if (msgType != MsgType.EXTENDED)
                    {
                        while (isValidPayload)
                        {
                            // GetPayloadBytes advances nextPayloadPos itself, so each pass reads
                            // the next chunk after the 2-byte header.
                            byte[] payload = UsbPDHelper.GetPayloadBytes(payloadArr, ref nextPayloadPos);
                            isValidPayload = UsbPDHelper.IsValidPayload(payload);
                            if (isValidPayload)
                            {
                                payloadDic.Add(messageCount, payload);
                                messageCount += 1;
                            }
                        }
                    }
                    else
                    {
                        {
                            // In an extended message, bytes 2 and 3 of the array form the extended
                            // header, combined low byte first. For example, 0x08 and 0x20 give
                            // 0x2008.
                            List<byte> pldValue = payloadArr.Skip(2).ToList();
                            // Fewer than four bytes makes this indexing throw, and the catch then
                            // returns the partly built message.
                            uint testHead = (uint)((pldValue[1] << 8) | pldValue[0]) & 0xffff;
                            var result = UsbPDHelper.GetExtendedHeaderDetails(testHead);
                            PDOElement pdoElem = result.GetPDOElement(PDOEnum.EPR_RDO_REQUEST_EPR_PDO, "");
                            // Data objects start after the 2-byte message header and the 2-byte
                            // extended header, at offset 4.
                            nextPayloadPos = 4;
                            int iterationCount = 0;
                            while (isValidPayload)
                            {
                                byte[] payload = UsbPDHelper.GetPayloadBytes(payloadArr, ref nextPayloadPos);
                                // The EPR check takes the parameter value of the EPR PDO element
                                // and an iteration counter that it updates across passes, so the
                                // element must be looked up before the loop.
                                isValidPayload = UsbPDHelper.IsValidEPRPayload(payload, pdoElem.ParamValue, ref iterationCount);
                                if (isValidPayload)
                                {
                                    payloadDic.Add(messageCount, payload);
                                    messageCount += 1;
                                }
                            }
                        }
                    }
                    List<byte> extendedMsgHdr = new List<byte>();
                    {
                        // Both branches end here, so the ordered dictionary of chunks is decoded
                        // against the same message type and spec revision. A null result leaves
                        // PdoList as it was.
                        var pdoDatas = UsbPDHelper.DecodePayload(payloadDic, msgType, msgHeader.SpecRev, isTesterCapability, out extendedMsgHdr);
                        if (pdoDatas != null)
                        {
                            pdMessage.PdoList.AddRange(pdoDatas);
                        }
                    }

                    // The type and raw header are set after decoding, so an exception during
                    // decoding leaves them at their defaults.
                    pdMessage.msgType = msgType;
                    pdMessage.Header = header;
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}{e}"); }
            return pdMessage;
        }


        /// <summary>FTP control port of the tester (setting "C2FtpPort", 21 when unset).</summary>
        public static int FtpPort = int.TryParse(System.Configuration.ConfigurationManager.AppSettings["C2FtpPort"], out int ftpPort) ? ftpPort : 21;

        /// <summary>
        /// Uploads one local file over FTP using EPSV passive mode on the configured FtpPort. The
        /// outcome is reported only through transferSuccess, which turns false on any exception,
        /// including timeouts, unexpected reply codes or a missing local file.
        /// </summary>
        public void UploadFile(string serverIP, string username, string password, string remotePath, string localPath, ref bool transferSuccess)
        {
            // Stays true unless the catch below runs.
            transferSuccess = true; // optimistic default

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // 1) Non-blocking connect with manual timeout
                    Task connectTask = client.ConnectAsync(serverIP, FtpPort);
                    // Wait bounds the connect at five seconds. A connection that fails faster
                    // throws from Wait, and both cases reach the catch.
                    if (!connectTask.Wait(TimeSpan.FromSeconds(5)))
                    {
                        throw new TimeoutException("Connection attempt timed out.");
                    }

                    // Read and write timeouts of 5000 ms keep every later ReadLine and WriteLine
                    // from blocking indefinitely.
                    client.ReceiveTimeout = 5000;
                    client.SendTimeout = 5000;

                    using (NetworkStream stream = client.GetStream())
                    using (var reader = new StreamReader(stream, System.Text.Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.ASCII) { AutoFlush = true })
                    {
                        // The server greeting must be consumed before USER is sent. Its code is
                        // not checked.
                        string response = ReadFtpResponse(reader);

                        // Send USER
                        writer.WriteLine("USER " + username);
                        response = ReadFtpResponse(reader);
                        // 331 means a password is required and 230 means already logged in. PASS
                        // is sent in both cases and must then return 230.
                        if (!response.StartsWith("331") && !response.StartsWith("230"))
                            throw new Exception("USER failed: " + response);

                        // Send PASS
                        writer.WriteLine("PASS " + password);
                        response = ReadFtpResponse(reader);
                        if (!response.StartsWith("230"))
                            throw new Exception("PASS failed: " + response);

                        // Get EPSV port
                        writer.WriteLine("EPSV");
                        response = ReadFtpResponse(reader);
                        if (!response.StartsWith("229"))
                            throw new Exception("Failed to enter EPSV mode: " + response);

                        // The passive-mode reply carries the port between parentheses, such as
                        // "229 Entering Extended Passive Mode (|||6446|)". Splitting "|||6446|" on
                        // '|' gives five parts, and parts[3] is 6446.
                        int dataPort = 0;
                        int portStart = response.IndexOf('(');
                        int portEnd = response.IndexOf(')');
                        // Any reply without the expected shape leaves dataPort at 0, which is
                        // treated as a parse failure.
                        if (portStart >= 0 && portEnd > portStart)
                        {
                            string portSection = response.Substring(portStart + 1, portEnd - portStart - 1);
                            string[] parts = portSection.Split('|');
                            if (parts.Length >= 5)
                            {
                                int.TryParse(parts[3], out dataPort);
                            }
                        }
                        if (dataPort == 0)
                            throw new Exception("Failed to parse EPSV port.");

                        using (TcpClient dataClient = new TcpClient())
                        {
                            // The data link goes to the same host as the control link, and it is
                            // opened before STOR so the server can answer 150 or 125 once it
                            // exists.
                            Task dataConnectTask = dataClient.ConnectAsync(serverIP, dataPort);
                            if (!dataConnectTask.Wait(TimeSpan.FromSeconds(5)))
                                throw new TimeoutException("Data connection timed out.");

                            // STOR is sent on the control link, and its preliminary reply must be
                            // read before any file bytes go over the data link.
                            writer.WriteLine("STOR " + remotePath);
                            response = ReadFtpResponse(reader);
                            if (!response.StartsWith("150") && !response.StartsWith("125"))
                                throw new Exception("STOR failed: " + response);

                            using (NetworkStream dataStream = dataClient.GetStream())
                            using (FileStream fileStream = new FileStream(localPath, FileMode.Open, FileAccess.Read))
                            {
                                // Copies the file in 8 KB blocks until Read returns 0, then
                                // flushes.
                                byte[] buffer = new byte[8192];
                                int bytesRead;
                                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    dataStream.Write(buffer, 0, bytesRead);
                                }

                                dataStream.Flush();
                            }

                            // Read only after the data stream and file are disposed. Closing the
                            // data link marks the end of the file, and the server then sends its
                            // 226 completion reply.
                            response = ReadFtpResponse(reader);
                            if (!response.StartsWith("226"))
                                throw new Exception("File transfer incomplete: " + response);
                        }

                        // The QUIT reply is read but not checked, so a failure here still counts
                        // as a successful transfer.
                        writer.WriteLine("QUIT");
                        ReadFtpResponse(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                transferSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }

        /// <summary>
        /// Reads one FTP reply. A multi-line reply ("226-...") runs to the line that starts with
        /// the same code and a space; that last line is returned.
        /// </summary>
        private static string ReadFtpResponse(StreamReader reader)
        {
            // A null line means the server closed the connection; it becomes an IOException so the
            // caller's catch records the failure.
            string line = reader.ReadLine();
            if (line == null)
                throw new IOException("FTP connection closed.");
            // A hyphen in the fourth position marks a multi-line reply. For "226-Done" the loop
            // skips lines until one starts with "226 ".
            if (line.Length > 3 && line[3] == '-')
            {
                string end = line.Substring(0, 3) + " ";
                string next;
                // If the stream ends before the closing line arrives, the first line of the reply
                // is returned instead.
                while ((next = reader.ReadLine()) != null && !next.StartsWith(end)) { }
                if (next != null)
                    line = next;
            }
            return line;
        }


    }
}
