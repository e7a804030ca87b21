/*
 * Serves the HTTP endpoints a browser client calls to draw signal waveforms, C-Line packet
 * timelines, voltage masks and PD message statistics, and to upload, load and download capture
 * files. Nearly every action forwards to the shared ControllerHelper.C2Engine or to objects
 * reached through ModuleHelper.GRLplot, so all requests work on one process-wide capture state
 * rather than on per-request data. ControllerHelper.isTraceLoad is set when a file is loaded by
 * path, and it decides whether the message-count and assertion actions read from the decoded file
 * or from the live PortA streamer. A client loads or uploads a file, polls GetFileReadStatus until
 * it reports Done, and then asks for channel lists, time bounds and plot data within those bounds.
 * Each action writes Start and Stop markers to the debug log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AppFrameWork;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using Microsoft.AspNetCore.Http;
using System.IO;
using PelvoTec.DataPoints;
using USB_PDModule;
using SelvaDex;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// Routes resolve to api/Plot/ plus the action route, for example GET
    /// api/Plot/GetPlotData?startTime=0&amp;stopTime=1&amp;numberOfSamples=500&amp;channelNumber=2.
    /// The named CORS policy lets a page from another origin call these actions.
    /// </summary>
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class PlotController : ControllerBase
    {
        /// <summary>
        /// Read from ControllerHelper.PropertyBag each time a controller instance is created, which
        /// ASP.NET Core does for every request.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;

        /// <summary>
        /// Get signal plot data based on start time,stop time, sample number of control panel's left side settings of signal plots tab page
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="stopTime"></param>
        /// <param name="numberOfSamples"></param>
        /// <returns></returns>
        [HttpGet("GetAllChannelData")]
        public Dictionary<int, ShortDisplayPoint> GetAllChannelData([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // Keyed by channel number, so the client can look up each trace directly by the
            // numbers that GetChannelList returns.
            Dictionary<int, ShortDisplayPoint> dict_SigData = new Dictionary<int, ShortDisplayPoint>();

            // If GetSignalChannelNumbers reported the same number twice, Dictionary.Add would
            // throw and the whole request would fail, so the channel list must be distinct.
            foreach (int ChannelNumber in ControllerHelper.C2Engine.GetSignalChannelNumbers())
            {
                // Every channel is requested with the same start time, stop time and sample count.
                // For example, three channels at 1000 samples give three entries that are each
                // asked for 1000 points over one window.
                dict_SigData.Add(ChannelNumber, ControllerHelper.C2Engine.GetSignalPlotDetails(ChannelNumber, startTime, stopTime, numberOfSamples));
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return dict_SigData;
        }

        /// <summary>
        /// Plot the C-Line packet data at client side by calling the C2 engine's method
        /// </summary>
        /// <param name="stopTime"></param>
        /// <param name="lastPacketIndex"></param>
        /// <returns></returns>
        [HttpGet("GetCCLinePackets")]
        public List<CClinePacket> GetCCLinePackets([FromQuery] double stopTime, [FromQuery] int lastPacketIndex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // The engine fills packets through an out parameter. stopTime and lastPacketIndex are
            // passed through unchanged, and the controller itself does no filtering on them.
            ControllerHelper.C2Engine.GetCCLinePacketDetails(stopTime, lastPacketIndex, out List<CClinePktData> packets);
            // Each engine packet is wrapped in the CClinePacket model sent to the client. A null
            // packets list would make Select throw and fail the request.
            var packetResult = packets.Select(packet => new CClinePacket(packet)).ToList();

            if (packetResult.Count > 0)
            {
                // The sort gives the client a time-ordered list whatever order the engine
                // produced. OrderBy is stable, so packets with equal StartTime keep their engine
                // order. The Count check only skips sorting an empty list.
                packetResult = packetResult.OrderBy(x => x.StartTime).ToList();
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);

            return packetResult;
        }

        /// <summary>
        /// Get signal mask data & plot it at client side
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSignalMaskData")]
        public List<SignalMask.CoordinatePoints> GetSignalMaskData()
        {            
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // Starts empty so that a failure anywhere in the try block still returns an empty
            // array to the client rather than an error status.
            List<SignalMask.CoordinatePoints> CoordinatePointList = new List<SignalMask.CoordinatePoints>();
            try
            {
                SignalMask SignalVoltageMask = new SignalMask();
                // Mask input is read from the sniffer's C-Line packet reader and converted to
                // coordinate points by a fresh SignalMask. A null anywhere along the GRLplot chain
                // raises an exception that the catch below handles.
                CoordinatePointList = SignalVoltageMask.UpdateVoltageMask(ModuleHelper.GRLplot.m_objSniffer.CClinepacketread.GetCCLineData_SignalMask());
            }
            catch (Exception ex)
            {
                // The full exception text is logged at Error level and then swallowed, so the
                // caller still receives 200 with the empty list.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetSignalMaskData() -->> " + ex.ToString());
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return CoordinatePointList;
        }

        /// <summary>
        /// Get plot data for specific signal channel based on start time, stop time, number of plot sample data points based on left side control panel's settings
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="stopTime"></param>
        /// <param name="numberOfSamples"></param>
        /// <param name="channelNumber"></param>
        /// <returns></returns>
        [HttpGet("GetPlotData")]
        public ShortDisplayPoint PlotDataGet([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples, [FromQuery] int channelNumber)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // This is the same engine call that GetAllChannelData makes per channel, limited to
            // the single channelNumber requested.
            ShortDisplayPoint displayDataRead = ControllerHelper.C2Engine.GetSignalPlotDetails(channelNumber, startTime, stopTime, numberOfSamples);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return displayDataRead;
        }

        /// <summary>
        /// Load the Waveform master capture file
        /// </summary>
        /// <param name="WaveformFile"></param>
        /// <returns></returns>
        [HttpPut("PutLoadWaveformFile")]
        public async Task<ActionResult> PutLoadWaveformFile([FromBody] WaveformFile WaveformFile)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // A null or empty FilePath returns 400 before anything is loaded.
            if (!String.IsNullOrEmpty(WaveformFile.FilePath))
            {
                // The path refers to the server's file system and is handed straight to the
                // engine. Setting isTraceLoad afterwards switches GetPDMessageCount and
                // GetAssertionMessage to read from the decoded file instead of the live stream.
                ControllerHelper.C2Engine.LoadSignalCaptureFile(WaveformFile.FilePath);
                ControllerHelper.isTraceLoad = true;
            }
            else
            {
                return BadRequest();
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return Ok();
        }

        /// <summary>
        /// Update the signal file from local system to server by calling load signal mathod
        /// </summary>
        /// <param name="WaveformFile"></param>
        /// <returns></returns>
        [HttpPut("PutWaveformFile")]
        public async Task<ActionResult> WaveformFilePut(IFormFile  WaveformFile)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            
            // Only the exact extensions .gcap and .grltrace are accepted. The == comparison is
            // ordinal and case-sensitive, so an upload named .GCAP falls through to the final 400.
            string exten = Path.GetExtension(WaveformFile.FileName);

            if (exten == ".gcap")
            {
                // A .gcap upload is always stored under AppDataFolder/SignalFiles with the fixed
                // name MasterCapture.gcap, so each upload replaces the previous one and the
                // client's file name is not kept.
                string saveDir_masterCapture = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
                string singlaFileNam_masterCapture = Path.Combine(saveDir_masterCapture, "MasterCapture.gcap");

                // The previous copy is deleted before the length check, so a zero-length upload
                // leaves no MasterCapture.gcap in the folder.
                if (System.IO.File.Exists(singlaFileNam_masterCapture))
                    System.IO.File.Delete(singlaFileNam_masterCapture);

                // Copy the data from master capture path to signalfile folder
                if (WaveformFile.Length > 0)
                {
                    if (!Directory.Exists(saveDir_masterCapture))
                        Directory.CreateDirectory(saveDir_masterCapture);

                    // FileMode.Create creates or truncates the file. The using block closes it
                    // before the next step opens it again by path.
                    using (var stream = new FileStream(singlaFileNam_masterCapture, FileMode.Create))
                    {
                        await WaveformFile.CopyToAsync(stream);
                    }
                }

                // Load the signal details by calling deserialize method`
                BrivatraCaptureData objBRIVATRACaptureData = ControllerHelper.C2Engine.objMasterCapture.Deserialize_MasterCapture(singlaFileNam_masterCapture);

                // This branch only deserializes the master capture. It does not call
                // LoadSignalCaptureFile and does not change isTraceLoad.
                return Ok();
            }
            else if (exten == ".grltrace")
            {
                string saveDir = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
                // A .grltrace upload goes to the same SignalFiles folder under the fixed name
                // SignalFile.grltrace and is replaced on every upload.
                string singlaFileName = Path.Combine(saveDir, "SignalFile.grltrace");
                if (System.IO.File.Exists(singlaFileName))
                    System.IO.File.Delete(singlaFileName);
                if (WaveformFile.Length > 0)
                {
                    if (!Directory.Exists(saveDir))
                        Directory.CreateDirectory(saveDir);

                    using (var stream = new FileStream(singlaFileName, FileMode.Create))
                    {
                        await WaveformFile.CopyToAsync(stream);
                    }
                }
                // An empty upload has already deleted the old file and written nothing. This
                // existence check turns that case into a 400 instead of asking the engine to load
                // a missing file.
                if (System.IO.File.Exists(singlaFileName))
                {
                    // Unlike PutLoadWaveformFile, this path leaves ControllerHelper.isTraceLoad
                    // unchanged, so the message-count and assertion actions keep whichever source
                    // was selected before.
                    ControllerHelper.C2Engine.LoadSignalCaptureFile(singlaFileName);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
                    return Ok();
                }
                else
                    return BadRequest("Unable to process signal file");
            }
            else
                return BadRequest("Unable to process signal file");
        }

        /// <summary>
        /// Get the PD message count per message type from the loaded trace or from the live stream
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        [HttpGet("GetPDMessageCount")]
        public Dictionary<MsgType,int> GetPDMessageCount(Dictionary<MsgType, int> msgType)
        {
            // The dictionary bound from the request is replaced, not merged. It is returned as
            // received only when reading the source throws, for example when GRLplot or the
            // streamer is null.
            try
            {
                // For a loaded file the counts come from the decode engine's per-type table.
                // Otherwise they come from the PortA streamer's running count dictionary.
                if (ControllerHelper.isTraceLoad)
                {
                    msgType = ModuleHelper.GRLplot.m_objSniffer.CClinepacketread.DecodeEngine.m_PDMessageType;
                }
                else
                {
                    msgType = ControllerHelper.C2Engine.objtesterComm.m_StrmSrv.m_objCClinestreamer_PortA.m_PDMsgCountDict;
                }

            }catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name}" + ex.ToString());
            }
            return msgType;
        }

        /// <summary>
        /// Get the assertion messages from the loaded trace or from the live stream as C-Line packets
        /// </summary>
        /// <param name="CClinePackets"></param>
        /// <returns></returns>
        [HttpGet("GetAssertionMessage")]
        public List<CClinePacket> GetAssertionMessage(List<CClinePacket> CClinePackets)
        {
            // Assertion messages come from the file decode engine when a trace is loaded, and from
            // the stream server otherwise.
            List<PDMessage> msgType = new List<PDMessage>();

            try
            {
                if (ControllerHelper.isTraceLoad)
                {
                    msgType = ModuleHelper.GRLplot.m_objSniffer.CClinepacketread.DecodeEngine.m_AssertionMsgs;
                }
                else
                {
                    msgType = ControllerHelper.C2Engine.objtesterComm.m_StrmSrv.GetAssertionMsgs;
                }

                // strmDecode stays empty, and this one list instance is passed to every packet
                // built below.
                List<string> strmDecode = new List<string>();
                // The real-time data manager is cleared first, so that when the engine reads
                // packets back it holds only these assertion messages.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();

                for (int i = 0; i < msgType.Count; i++)
                {
                    // Each PDMessage becomes a CClinePktData with its plot index, tick range and
                    // tester flag, plus its message type, description, SOP type, data role and
                    // power role as strings. The port index always comes from the file decode
                    // engine, even when the messages came from the live stream.
                    FWAppObj.FWHost.RTDataManager.AddCCLinePkt(new CClinePktData(msgType[i].PlotIndex, msgType[i].StartTickIndex, msgType[i].StopTickIndex, ModuleHelper.GRLplot.m_objSniffer.CClinepacketread.DecodeEngine.m_iPortIndex, msgType[i].IsTesterMsg, msgType[i].msgType.ToString(), msgType[i].MsgDesc, msgType[i].sopType.ToString(), strmDecode, msgType[i].msgDataRole.ToString(), msgType[i].msgPwrRole.ToString()));
                }

                // Pauses with WaitFor(1000) between adding the packets and reading them back
                // through GetCCLinePacketDetails_All.
                ControllerHelper.C2PythonController.WaitFor(1000);
                ControllerHelper.C2Engine.GetCCLinePacketDetails_All(out List<CClinePktData> packets);
                // The packets are mapped and sorted by StartTime in the same way as in
                // GetCCLinePackets. The CClinePackets argument reaches the caller only if an
                // exception occurs before this assignment.
                CClinePackets = packets.Select(packet => new CClinePacket(packet)).ToList();

                if (CClinePackets.Count > 0)
                {
                    CClinePackets = CClinePackets.OrderBy(x => x.StartTime).ToList();
                }
            }
            catch(Exception ex)
            {
                // Exceptions are written to the log file only. The caller still gets 200 with
                // whatever list was bound from the request.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name}" + ex.ToString());
            }
            return CClinePackets;
        }


        /// <summary>
        /// Method to save the captured files in specific location to download in browser
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSaveTraceFile")]
        public async Task<ActionResult> GetSaveTraceFile()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);

            //Delete the Old files for each new download
            if (!Directory.Exists(ModuleHelper.SavedTracePath))
                Directory.CreateDirectory(ModuleHelper.SavedTracePath);
            else
            {
                DirectoryInfo di = new DirectoryInfo(ModuleHelper.SavedTracePath);
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
            }

            // The base name ends in a local yyyyMMddHHmmss timestamp, precise to the second, which
            // gives each download a distinct name.
            string signalFiles = "Capture_Signal_File_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            ControllerHelper.C2Engine.SaveCaptureFile(ModuleHelper.SavedTracePath, signalFiles);
            string zipFile = Path.Combine(ModuleHelper.SavedTracePath, signalFiles);
            // The path read back is built from the current directory, then wwwroot, then
            // SavedTracePath and the base name with .grltrace appended. If SavedTracePath is
            // absolute, Path.Combine discards the earlier parts.
            string path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", zipFile + ".grltrace");

            // The whole file is copied into memory and rewound to position 0. This closes the file
            // handle before the response is written, and File then sends the stream as an
            // octet-stream attachment named after the trace file.
            var memStream = new MemoryStream();
            using (var stream = new FileStream(path, FileMode.Open))
            {
                await stream.CopyToAsync(memStream);
            }
            memStream.Seek(0, SeekOrigin.Begin);

            var res = File(memStream, "application/octet-stream", Path.GetFileName(path));

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return res;
        }

        /// <summary>
        /// Get the column names of Channel List
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetChannelList")]
        public List<int> GetChannelList()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // These are the same channel numbers that GetAllChannelData iterates, so column names
            // match that action's dictionary keys.
            List<int> channelNumbers = ControllerHelper.C2Engine.GetSignalChannelNumbers();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return channelNumbers;
        }
            /// <summary>
            /// Get the enabled channel list based on the C-Line packet data
            /// </summary>
            /// <returns></returns>
        [HttpGet("GetEnabledChannels")]
        public List<int> GetEnabledChannels()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            List<int> ChannelLst = new List<int>();
            // These channel numbers come from GRLplot's signal list, with each MeasurementChannel
            // converted to int, rather than from the engine. Where that list differs from the
            // engine's, the result differs from GetChannelList.
            List<MeasurementChannel> channellsts = ModuleHelper.GRLplot.GetSignalList;
            for (int index = 0; index < channellsts.Count; index++)
            {
                ChannelLst.Add((int)channellsts[index]);
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return ChannelLst;
        }
        /// <summary>
        /// Get the FileReader status to usage at client side
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetFileReadStatus")]
        public HostState GetFileReadStatus()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            HostState stateValue;

            // Without a GRLplot the reader is reported as Idle.
            if((ModuleHelper.GRLplot != null))
                {
                // Done takes priority over Busy: if either the C-Line packet load or the signal
                // load is Done, the result is Done even while the other is still Busy. For
                // example, packets Busy and signal Idle give Busy, and both Idle give Idle.
                if (ModuleHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.Done ||
                        ModuleHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate == HostState.Done)
                    stateValue = HostState.Done;
                else if (ModuleHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.Busy ||
                    ModuleHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate == HostState.Busy)
                    stateValue = HostState.Busy;
                else
                    stateValue = HostState.Idle;                
            }
            else
                stateValue = HostState.Idle;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            
            return stateValue;
        }

        /// <summary>
        /// Get Wf start time value to initial config by calling below method
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetWaveformStartTime")]
        public double GetWaveformStartTime()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // The start time and the stop time from GetWaveformStopTime give the client the bounds
            // to use as startTime and stopTime in the plot-data requests.
            double waveformStartTime = ControllerHelper.C2Engine.GetSignalStartTime();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return waveformStartTime;
        }

        /// <summary>
        /// Get Wf stop time value to initial config by calling below method
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetWaveformStopTime")]
        public double GetWaveformStopTime()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.SignalPlot);
            // Read in a separate request from the start time. A file loaded between the two calls
            // can therefore give bounds taken from different captures.
            double waveformStopTime = ControllerHelper.C2Engine.GetSignalStopTime();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, $@"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.SignalPlot);
            return waveformStopTime;
        }
    }
}
