/*
 * Exposes HTTP endpoints that let a browser front end read captured signal waveforms, CC line
 * packets, signal masks and PD message statistics, and load or save capture files. Nearly every
 * action forwards to the shared ControllerHelper.C2Engine or to the plot module held by
 * ModuleHelper, so the controller keeps no data of its own and every caller sees the same engine
 * state. Loading or uploading a trace sets ControllerHelper.isTraceLoad. That flag later decides
 * whether message counts and assertion messages come from the decoded file or from the live stream
 * server. Each action brackets its work with Start and Stop debug log entries named after the
 * method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AppFrameWork;
using AppFrameWork.RealTimeDataModule;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using PelvoTec.DataPoints;
using SelvaDex;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TestCaseHelper;
using USB_PDModule;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// Each action's route is appended to api/Plot, so for example GET api/Plot/GetPlotData reaches
    /// PlotDataGet. The CORS policy MyPolicy lets the browser app call these endpoints from another
    /// origin.
    /// </summary>
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class PlotController : ControllerBase
    {

        #region [ Var ]
        /// <summary>
        /// Taken from ControllerHelper when the controller is built, and ASP.NET Core builds a
        /// controller for each request, so every request reads the current shared bag.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        #endregion

        /// <summary>
        /// Asks the engine for every signal channel number, then fetches plot details for each one
        /// over the same time window and sample count. For example, channels [1, 2] yield two
        /// entries keyed 1 and 2. A repeated channel number would make Dictionary.Add throw.
        /// </summary>
        [HttpGet("GetAllChannelData")]
        public Dictionary<int, ShortDisplayPoint> GetAllChannelData([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples)
        {

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            Dictionary<int, ShortDisplayPoint> objC2PlotList = new Dictionary<int, ShortDisplayPoint>();

            foreach (int iChannel in ControllerHelper.C2Engine.GetSignalChannelNumbers())
                objC2PlotList.Add(iChannel, ControllerHelper.C2Engine.GetSignalPlotDetails(iChannel, startTime, stopTime, numberOfSamples));

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return objC2PlotList;
        }

        /// <summary>
        /// The engine fills the packet list from stopTime and lastPacketIndex. The packets are then
        /// wrapped as CClinePacket and sorted by StartTime, so ControllerHelper.GetSignalPlot and
        /// the caller both receive them in time order. OrderBy is stable, so packets with equal
        /// start times keep the engine's order.
        /// </summary>
        [HttpGet("GetCCLinePackets")]
        public List<CClinePacket> GetCCLinePackets([FromQuery] double stopTime, [FromQuery] int lastPacketIndex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            List<CClinePktData> ccLinePackets;
            ControllerHelper.C2Engine.GetCCLinePacketDetails(stopTime, lastPacketIndex, out ccLinePackets);

            List<CClinePacket> packets = ccLinePackets.Select(packet => new CClinePacket(packet)).ToList();

            if (packets.Count > 0)
            {
                packets = packets.OrderBy(x => x.StartTime).ToList();
            }
            // The helper runs only while the host reports Ready. In any other state the sorted
            // packets are still returned, but the helper is not called.
            if (FWAppObj.FWHost.HostState == HostState.Ready)
            {
                ControllerHelper.GetSignalPlot(lastPacketIndex, packets);
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return packets;
        }


        /// <summary>
        /// Reads the CC line data prepared for the signal mask from the sniffer and lets a new
        /// SignalMask turn it into voltage mask coordinates. Any exception, including a missing
        /// plot module, is logged, and the caller gets an empty list instead of an error response.
        /// </summary>
        [HttpGet("GetSignalMaskData")]
        public List<USB_PDModule.SignalMask.CoordinatePoints> GetSignalMaskData()
        {

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            List<USB_PDModule.SignalMask.CoordinatePoints> listCoords = new List<USB_PDModule.SignalMask.CoordinatePoints>();
            try
            {
                SignalMask objSignalMask = new SignalMask();
                listCoords = objSignalMask.UpdateVoltageMask(ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.GetCCLineData_SignalMask());
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetSignalMaskData() -->> " + e.ToString());
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);


            return listCoords;
        }



        /// <summary>
        /// Returns the engine's channel list as it is, the same list GetAllChannelData iterates
        /// over.
        /// </summary>
        [HttpGet("GetChannelList")]
        public List<int> GetChannelList()
        {

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            List<int> iChannelMaster = ControllerHelper.C2Engine.GetSignalChannelNumbers();

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return iChannelMaster;
        }

        [HttpGet("GetEnabledChannels")]
        public List<int> GetEnabledChannels()
        {

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            List<int> iChannelMaster = new List<int>();

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return iChannelMaster;
        }

        /// <summary>
        /// Merges the two load states of the data store into one value. Error takes precedence over
        /// Busy, and Ready is returned only when neither state is Error or Busy. For example,
        /// packets Busy and signal Error gives Error. With no plot module at all, the result is
        /// Ready.
        /// </summary>
        [HttpGet("GetFileReadStatus")]
        public HostState GetFileReadStatus()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            // The initial Busy is overwritten on every branch below.
            HostState _Hoststate = HostState.Busy;

            if (ModuleHelper.GRLplot != null)
            {
                if (ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.Error || ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.SignalLoadstate == HostState.Error)
                    _Hoststate = HostState.Error;
                else if (ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.Busy || ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.SignalLoadstate == HostState.Busy)
                    _Hoststate = HostState.Busy;
                else
                    _Hoststate = HostState.Ready;
            }
            else
                _Hoststate = HostState.Ready;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return _Hoststate;
        }

        /// <summary>
        /// Makes the trace directory hold only the newest save: it is created if missing, otherwise
        /// its files are deleted and its subdirectories are left alone. The engine then writes the
        /// capture there, and the resulting .grltrace file is streamed back as a download.
        /// </summary>
        [HttpGet("GetSaveTraceFile")]
        public async Task<ActionResult> GetSaveTraceFile()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            if (!Directory.Exists(ModuleHelper.SavedTracePath))
                Directory.CreateDirectory(ModuleHelper.SavedTracePath);
            else
            {
                DirectoryInfo di = new DirectoryInfo(ModuleHelper.SavedTracePath);
                foreach (FileInfo file in di.GetFiles())
                    file.Delete();
            }
            // The timestamp has one-second resolution, so two saves within the same second produce
            // the same base name.
            var signalFiles = "BRIVATRA_Signal_File_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            ControllerHelper.C2Engine.SaveCaptureFile(ModuleHelper.SavedTracePath, signalFiles);
            var zipFile = Path.Combine(ModuleHelper.SavedTracePath, signalFiles);
            // The read path expects the engine to have written base name plus .grltrace under
            // wwwroot of the current directory. Path.Combine returns zipFile unchanged if
            // SavedTracePath is absolute.
            var path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", zipFile + ".grltrace");
            // The file is copied into memory so the FileStream can be closed before the response
            // is written.
            MemoryStream memStream = new MemoryStream();
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                await stream.CopyToAsync(memStream);
            }
            // Rewinds the stream, because File() sends from the current position, which would
            // otherwise sit at the end after the copy.
            memStream.Seek(0, SeekOrigin.Begin);
            FileStreamResult res = File(memStream, "application/octet-stream", Path.GetFileName(path));

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return res;
        }

        /// <summary>
        /// Returns the engine's signal start time without checking whether a capture is loaded.
        /// </summary>
        [HttpGet("GetWaveformStartTime")]
        public double GetWaveformStartTime()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            double dblStartTime = ControllerHelper.C2Engine.GetSignalStartTime();

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return dblStartTime;
        }

        /// <summary>
        /// Same as GetWaveformStartTime but for the stop time.
        /// </summary>
        [HttpGet("GetWaveformStopTime")]
        public double GetWaveformStopTime()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            double dblStopTime = ControllerHelper.C2Engine.GetSignalStopTime();

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return dblStopTime;
        }


        /// <summary>
        /// Single-channel form of GetAllChannelData, using the same engine call and parameters.
        /// </summary>
        [HttpGet("GetPlotData")]
        public ShortDisplayPoint PlotDataGet([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples, [FromQuery] int channelNumber)
        {

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            ShortDisplayPoint objC2PlotList = ControllerHelper.C2Engine.GetSignalPlotDetails(channelNumber, startTime, stopTime, numberOfSamples);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return objC2PlotList;
        }


        /// <summary>
        /// Loads a capture file that already sits at a server path given in the JSON body. A null
        /// or empty path returns 400 before anything is loaded. On success, isTraceLoad routes
        /// later message queries to the decoded file.
        /// </summary>
        [HttpPut("PutLoadWaveformFile")]
        public async Task<ActionResult> PutLoadWaveformFile([FromBody] WaveformFile WaveformFile)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);
            if (!string.IsNullOrEmpty(WaveformFile.FilePath))
            {
                ControllerHelper.C2Engine.LoadSignalCaptureFile(WaveformFile.FilePath);
                ControllerHelper.isTraceLoad = true;
            }
            else
            {
                return BadRequest();
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

            return Ok();
        }


        /// <summary>
        /// Dispatches on the uploaded file's extension, which must match exactly, so ".GCAP" falls
        /// through to the final 400. Both branches first delete the fixed target file under
        /// AppDataFolder/SignalFiles. The upload is written only when it is non-empty, so an empty
        /// upload leaves no file behind.
        /// </summary>
        [HttpPut("PutWaveformFile")]
        public async Task<ActionResult> WaveformFilePut(IFormFile WaveformFile)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.BrowserApp);

            var exten = Path.GetExtension(WaveformFile.FileName);
            if (exten == ".gcap")
            {
                var saveDir_masterCapture = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
                var singlaFileNam_masterCapture = Path.Combine(saveDir_masterCapture, $"MasterCapture.gcap");
                if (System.IO.File.Exists(singlaFileNam_masterCapture))
                    System.IO.File.Delete(singlaFileNam_masterCapture);
                if (WaveformFile.Length > 0)
                {
                    if (!Directory.Exists(saveDir_masterCapture))
                        Directory.CreateDirectory(saveDir_masterCapture);

                    using (var stream = new FileStream(singlaFileNam_masterCapture, FileMode.Create))
                    {
                        await WaveformFile.CopyToAsync(stream);
                    }
                }
                // The saved master capture is deserialized by the engine's master capture object,
                // and the branch returns Ok whatever that call produces.
                BrivatraCaptureData objBRIVATRACaptureData = ControllerHelper.C2Engine.objMasterCapture.Deserialize_MasterCapture(singlaFileNam_masterCapture);

                return Ok();
            }
            else if (exten == ".grltrace")
            {
                var saveDir = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
                var singlaFileName = Path.Combine(saveDir, $"SignalFile.grltrace");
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
                // This check fails only when an empty upload removed the old file and wrote
                // nothing, which yields 400.
                if (System.IO.File.Exists(singlaFileName))
                {
                    // The uploaded name without its extension picks the compliance mode. It is
                    // compared with the declared names of three enum values, and any other name
                    // falls back to USBPD_PD2_0. For example, "trace1.grltrace" sets USBPD_PD2_0.
                    string Appmode = Path.GetFileNameWithoutExtension(WaveformFile.FileName);
                    if (Appmode == ComplianceTestEnum.USBPD_PD3_0_E_Marker.DeclaredName())
                        ModuleHelper.appMode = ComplianceTestEnum.USBPD_PD3_0_E_Marker;
                    else if (Appmode == ComplianceTestEnum.USBPD_PD3_0_Port_Partner.DeclaredName())
                        ModuleHelper.appMode = ComplianceTestEnum.USBPD_PD3_0_Port_Partner;
                    else if (Appmode == ComplianceTestEnum.USBPD_PD3_0_Universal_Serial_Bus.DeclaredName())
                        ModuleHelper.appMode = ComplianceTestEnum.USBPD_PD3_0_Universal_Serial_Bus;
                    else
                        ModuleHelper.appMode = ComplianceTestEnum.USBPD_PD2_0;
                    // The mode is set first, then the engine loads the saved copy, and isTraceLoad
                    // marks the session as file-based.
                    ControllerHelper.C2Engine.LoadSignalCaptureFile(singlaFileName);
                    ControllerHelper.isTraceLoad = true;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.BrowserApp);

                    return Ok();
                }
                return BadRequest("Unable to process signal file");

            }

            // Any extension other than .gcap or .grltrace is rejected here.
            return BadRequest("Unable to process signal file"); ;
        }
        /// <summary>
        /// Picks the message count dictionary from the file decode engine when a trace was loaded,
        /// or from the port A CC line streamer otherwise. If reading it throws, the exception is
        /// logged and the msgType argument bound from the request is returned instead.
        /// </summary>
        [HttpGet("GetPDMessageCount")]
        public Dictionary<MsgType, int> GetPDMessageCount(Dictionary<MsgType, int> msgType)
        {
            try
            {

                if (ControllerHelper.isTraceLoad)
                {
                    msgType = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine.m_PDMessageType;
                }
                else
                {
                    msgType = ControllerHelper.C2Engine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.m_PDMsgCountDict;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + ex);
            }
            return msgType;
        }
        /// <summary>
        /// Chooses assertion messages from the file decode engine or the live stream server,
        /// replays each into the real-time data manager as a CC line packet, then reads all packets
        /// back from the engine sorted by StartTime. On any exception it logs and returns the
        /// CClinePackets argument as it was bound.
        /// </summary>
        [HttpGet("GetAssertionMessage")]
        public List<CClinePacket> GetAssertionMessage(List<CClinePacket> CClinePackets)
        {
            List<SelvaDex.PDMessage> lstassertionMessgae = new List<SelvaDex.PDMessage>();
            try
            {
                if (ControllerHelper.isTraceLoad)
                {
                    lstassertionMessgae = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine.m_AssertionMsgs;
                }
                else
                {
                    lstassertionMessgae = ControllerHelper.C2Engine.objtesterComm.m_StrmSrv.GetAssertionMsgs;
                }
                // The same empty revision list instance is passed to every packet built below.
                List<string> Revisition = new List<string>();
                // The manager is reset first, so the packets read back hold only this call's
                // assertion messages and no earlier data.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                for (int i = 0; i < lstassertionMessgae.Count; i++)
                {
                    // The port index always comes from the plot module's decode engine, even when
                    // the messages come from the live stream server.
                    FWAppObj.FWHost.RTDataManager.AddCCLinePkt(
                       new CClinePktData(lstassertionMessgae[i].PlotIndex,
                       lstassertionMessgae[i].StartTickIndex, lstassertionMessgae[i].StopTickIndex,
                       ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine.m_iPortIndex, lstassertionMessgae[i].IsTesterMsg,
                       lstassertionMessgae[i].msgType.DeclaredName(), lstassertionMessgae[i].MsgDesc,
                       lstassertionMessgae[i].sopType.DeclaredName(), Revisition,
                       lstassertionMessgae[i].msgDataRole.DeclaredName(),
                       lstassertionMessgae[i].msgPwrRole.DeclaredName(), ""
                       ));
                }
                // Waits between filling the data manager and reading the packets back through the
                // engine.
                ControllerHelper.C2PythonController.WaitFor(1000);
                List<CClinePktData> ccLinePackets;
                ControllerHelper.C2Engine.GetCCLinePacketDetails_All(out ccLinePackets);
                // Each engine packet is wrapped as a CClinePacket, and the list is sorted by
                // StartTime just as in GetCCLinePackets.
                CClinePackets = ccLinePackets.Select(packet => new CClinePacket(packet)).ToList();
                if (CClinePackets.Count > 0)
                {
                    CClinePackets = CClinePackets.OrderBy(x => x.StartTime).ToList();
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, MethodBase.GetCurrentMethod().Name + ex);
            }
            return CClinePackets;
        }



    }
}
