/*
 * Keeps captured signal data for each channel and the decoded packet list, and saves or restores
 * both as one zip trace archive. Live samples arrive through AddRawData, which creates a
 * calibrated DataStream for each new channel and widens a shared min/max time window kept in clock
 * ticks. AddData fills the packet list the same way, but only while live update is on. SaveTrace
 * and LoadTrace set m_StopAddPoints while they run so that incoming samples are dropped. Both use
 * the same entry names: "<channel>_DS.bin" for each serialized stream and "<channel>_DF_<name>"
 * for its raw data file. The display and query methods then read from the per-channel streams.
 */
using AppFrameWork;
using EvsaDex.DataPoints;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

namespace EvsaDex
{
    public class DataStore
    {
        /// <summary>
        /// One stream per channel number. An entry is created on the first AddRawData for that
        /// channel, or by LoadTrace from the archive entries.
        /// </summary>
        private Dictionary<int, DataStream> _chData;
        /// <summary>
        /// Earliest start time over all channels, in clock ticks. MinTime converts it with
        /// CLOCK_TICK_TIME.
        /// </summary>
        private long m_MinTimeScale;
        /// <summary>
        /// Latest end time in clock ticks, which AddRawData computes as startTime + count *
        /// sampleInterval.
        /// </summary>
        private long m_MaxTimeScale;
        /// <summary>
        /// Builds a new list of channel numbers on every read. Its order follows the dictionary's
        /// enumeration, so index 0 is not always the lowest channel.
        /// </summary>
        public List<int> GetChannelData
        {
            get
            {
                return _chData.Keys.ToList();
            }
        }

        /// <summary>
        /// Converts tick counts to time: 2,000,000 ticks * 1e-8 gives 0.02.
        /// </summary>
        private double CLOCK_TICK_TIME = 0.00000001;

        /// <summary>
        /// When set, new channels get gradient 1 and offset 2 instead of the host's calibration
        /// table.
        /// </summary>
        public bool TestApp = false;

        public EventHandler<int> PDmessagefetchEvent = null;
        /// <summary>
        /// Keyed by packet index and kept in key order. Adding an index that is already present
        /// throws ArgumentException.
        /// </summary>
        public SortedDictionary<int, CClinePktData> PacketData = null;
        /// <summary>
        /// Lets the first channel's start time replace the initial 0 in m_MinTimeScale; after that
        /// only earlier start times replace it.
        /// </summary>
        private bool MinTimeSacleUpdated = false;

        /// <summary>
        /// LoadTrace sets these to Running at its start, then to Loaded or Error.
        /// CClinePktLoadstate is only ever set to Running or Error here.
        /// </summary>
        public HostState SignalLoadstate = HostState.Running;
        public HostState CClinePktLoadstate = HostState.Running;


        public DataStore()
        {
            try
            {
                _chData = new Dictionary<int, DataStream>();
                PacketData = new SortedDictionary<int, CClinePktData>();
                m_MinTimeScale = 0;
                m_MaxTimeScale = 0;                
            }
            catch (Exception ex) 
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore Initialize ::" + ex.ToString());
            }            
        }
        /// <summary>
        /// Items are added one by one, so a duplicate Index throws partway through and leaves the
        /// earlier items in place.
        /// </summary>
        public void AddData(List<CClinePktData> cclinePktDatas)
        {

            // Packets that arrive while not in live update are ignored rather than queued.
            if (!PlotHelper.IsLiveUpdate)
                return;
            for (int i = 0; i < cclinePktDatas.Count; i++)
                PacketData.Add(cclinePktDatas[i].Index, cclinePktDatas[i]);
        }

        public void AddData(CClinePktData cclinePktData)
        {
            if (!PlotHelper.IsLiveUpdate)
                return;
            PacketData.Add(cclinePktData.Index, cclinePktData);
        }

        public void ClearPacketData()
        {
            PacketData.Clear();
        }
        /// <summary>
        /// While true, AddRawData returns at once; SaveTrace and LoadTrace set it so that streams
        /// are not written while they are archived or replaced.
        /// </summary>
        bool m_StopAddPoints = false;
        /// <summary>
        /// Writes the archive with the working message files (which are moved into the zip and
        /// deleted), one serialized DataStream plus its raw data file per channel, and the optional
        /// protocol capture files. Any failure is logged and not rethrown.
        /// </summary>
        public void SaveTrace(string folderName, string toBeSavedFileName)
        {
            ZipArchive zip = null;
            try
            {
                m_StopAddPoints = true;
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }
                if (Directory.Exists(folderName))
                {
                    string destinationName = folderName + "\\" + toBeSavedFileName;
                    // The comparison is exact and case-sensitive, so "run.GRLTRACE" becomes
                    // "run.GRLTRACE.grltrace".
                    if (Path.GetExtension(destinationName) != ".grltrace")
                    {
                        destinationName += ".grltrace";
                    }
                    if (File.Exists(destinationName))
                    {
                        File.Delete(destinationName);
                    }

                    // Create mode needs a file that does not exist yet, so any earlier file of the
                    // same name was deleted first.
                    using (zip = ZipFile.Open(destinationName, ZipArchiveMode.Create))
                    {
                        IFormatter formater = new BinaryFormatter();

                        string filelPname = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\mdata.gdat";
                        zip.CreateEntryFromFile(filelPname, Path.GetFileName(filelPname));
                        // The working copies are removed after archiving; LoadTrace restores them
                        // from the archive's own copies.
                        File.Delete(filelPname);

                        string filelPname1 = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\pktdata.gpkt";
                        zip.CreateEntryFromFile(filelPname1, Path.GetFileName(filelPname1));
                        File.Delete(filelPname1);

                        string pname;
                        foreach (int ch in _chData.Keys)
                        {
                            DataStream ds = _chData[ch];
                            // Each stream is closed before it is serialized and before its raw
                            // file is zipped, so that file is complete and no longer held open.
                            ds.Close();
                            string rawFilen = ds.RawFileName;
                            // A temporary "<channel>_DS.bin" is written to the target folder,
                            // zipped under the same name and deleted. The "_DS" and "_DF_" tags
                            // are what LoadTrace matches on.
                            pname = folderName + "\\" + ch.ToString() + "_DS.bin";
                            Stream strem = new FileStream(pname, FileMode.Create, FileAccess.ReadWrite);
                            formater.Serialize(strem, ds);
                            strem.Close();
                            zip.CreateEntryFromFile(pname, Path.GetFileName(pname));
                            File.Delete(pname);
                            string rname = Path.GetFileName(rawFilen);
                            zip.CreateEntryFromFile(rawFilen, ch.ToString() + "_DF_" + rname);
                        }
                        // The two protocol capture files are optional and are added only when
                        // present.
                        pname = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\SampleCapture\\CClineProt.gbin";
                        if (File.Exists(pname))
                           zip.CreateEntryFromFile(pname, Path.GetFileName(pname));
                        pname = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\SampleCapture\\CClineProt_PortB.gbin";
                        if (File.Exists(pname))
                            zip.CreateEntryFromFile(pname, Path.GetFileName(pname));
                        zip.Dispose();

                    }
                    // Once the archive is written, each channel's file buffer is reset.
                    foreach (KeyValuePair<int, DataStream> kvp in _chData)
                    {
                        kvp.Value.m_Buffer0.ResetFileBuffer();
                    }
                }
            }
            catch (Exception ex) 
            {
                if(zip!=null)
                    zip.Dispose();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore SaveTrace ::" + ex.ToString());
            }
            m_StopAddPoints = false;
            
        }

        /// <summary>
        /// Returns false on any failure, with errorMsg describing it. Missing channels are appended
        /// to errorMsg while the other channels still load. IsCClinebin reports whether the archive
        /// carried a serialized packet list.
        /// </summary>
        public bool LoadTrace(string fileName, out string errorMsg, out bool IsCClinebin)
        {
            bool rvalue = true;            
            IsCClinebin = false;
            try
            {
                SignalLoadstate = HostState.Running;
                CClinePktLoadstate = HostState.Running;
                errorMsg = "SUCCESS";
                m_StopAddPoints = true;                
                string ext = Path.GetExtension(fileName);
                if (ext != ".grltrace")
                {
                    errorMsg = "Not a valid file";
                    SignalLoadstate = HostState.Error;
                    CClinePktLoadstate = HostState.Error;
                    return false;
                }

                // Each load extracts into this folder after wiping it, so nothing is left over
                // from a previous trace.
                string extractPath = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\Temp";

                // Open channel buffers are closed first so their files are not held while the
                // folder is deleted and the channels are replaced.
                CloseFileSteamer();
                //Folder clean up
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                Directory.CreateDirectory(extractPath);

                if (!File.Exists(fileName))
                {
                    errorMsg = "File Not Found: " + fileName;
                    SignalLoadstate = HostState.Error;
                    CClinePktLoadstate = HostState.Error;
                    return false;
                }
                
                    //Opn zip trace file
                using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Read))
                {
                    // ExtractToDirectory creates the folder itself. The empty folder made above is
                    // removed first, and the non-recursive delete succeeds because it is still
                    // empty.
                    if (Directory.Exists(extractPath))
                        Directory.Delete(extractPath);
                    zip.ExtractToDirectory(extractPath);
                }
                if (Directory.Exists(extractPath))
                {
                    string ccfile = extractPath + "\\CClineData.bin";
                    // Deserializing through TraceEntryBinder accepts only the trace types and
                    // throws for any other type, which lands in the catch below.
                    IFormatter formatter = new BinaryFormatter { Binder = new TraceEntryBinder() };
                    // An archive containing CClineData.bin supplies the packet list directly.
                    // Otherwise the working message files are restored from the archive, and
                    // SaveTrace above writes only that second form.
                    if (File.Exists(ccfile))
                    {
                        IsCClinebin = true;
                        using (Stream stream = new FileStream(ccfile, FileMode.Open, FileAccess.Read))
                        {
                            List<CClinePktData> cclinePktDatas = (List<CClinePktData>)formatter.Deserialize(stream);
                            PacketData.Clear();
                            for (int x = 0; x < cclinePktDatas.Count; x++)
                            {
                                // Packets are rekeyed by list position 0..n-1, not by their stored
                                // Index, so the keys cannot collide.
                                if (!PacketData.ContainsKey(x))
                                    PacketData.Add(x, cclinePktDatas[x]);
                            }
                            string curFile1 = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\mdata.gdat";
                            string curFile2 = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\pktdata.gpkt";
                            if (File.Exists(curFile1))
                                File.Delete(curFile1);
                            if (File.Exists(curFile2))
                                File.Delete(curFile2);
                        }
                    }
                    else
                    {
                        PacketData.Clear();
                        string grltracefile1 = extractPath + "\\mdata.gdat";
                        string grltracefile2 = extractPath + "\\pktdata.gpkt";
                        string curFile1 = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\mdata.gdat";
                        string curFile2 = "C:\\BRIVATRA\\BRIVATRA-USB_PD_C2\\SignalFiles\\pktdata.gpkt";
                        if (File.Exists(curFile1))
                            File.Delete(curFile1);
                        if (File.Exists(curFile2))
                            File.Delete(curFile2);
                        // If the archive lacks either file, File.Copy throws and the whole load
                        // fails through the catch.
                        File.Copy(grltracefile1, curFile1);
                        File.Copy(grltracefile2, curFile2);
                        if (PDmessagefetchEvent != null)
                            PDmessagefetchEvent.Invoke(null, 1000000);
                    }

                    // Channels are replaced wholesale, so a channel that is not in the archive
                    // disappears after loading.
                    _chData.Clear();

                    string[] binFiles = Directory.GetFiles(extractPath, "*_DS.bin");
                    string[] rawFiles = Directory.GetFiles(extractPath, "*_DF_*");
                   
                    foreach (string binFName in binFiles)
                    {
                        string fn = Path.GetFileName(binFName);
                        // "3_DS.bin" splits to {"3", "DS.bin"} and gives channel 3. A name with no
                        // numeric prefix is skipped.
                        string[] fnsplit = fn.Split('_');
                        int channelIndex = -1;
                        bool value = int.TryParse(fnsplit[0], out channelIndex);
                        if (value)
                        {
                             using (Stream stream = new FileStream(binFName, FileMode.Open, FileAccess.Read))
                             {
                                 DataStream mBuffer = (DataStream)formatter.Deserialize(stream);
                                 {
                                     // Pairs the stream with the first raw file whose name
                                     // contains "3_DF_". GetRawDataFile returns "" when there is
                                     // none, and it is then up to DataStream.LoadTrace to refuse
                                     // it.
                                     string rawFname = GetRawDataFile(rawFiles, (fnsplit[0] + "_DF_"));
                                     value = mBuffer.LoadTrace(rawFname);
                                     if (value)
                                     {
                                         _chData.Add(channelIndex, mBuffer);
                                     }
                                     else
                                     {
                                         mBuffer.Dispose();
                                         rvalue = false;
                                         errorMsg += "\n Channel " + channelIndex.ToString() + " unable to load the file";
                                     }
                                     
                                 }
                             }
                        }
                    }                    
                }

                // The loop breaks after the first key, so the time window is taken from one
                // channel only.
                if (_chData.Count > 0)
                {
                    bool first = true;
                    foreach (int chnl in _chData.Keys)
                    {
                        if (first)
                        {
                            m_MinTimeScale = _chData[chnl].m_Buffer0.StartTime;
                            m_MaxTimeScale = _chData[chnl].m_Buffer0.EndTime;
                            first = false;
                            break;
                        }
                    }
                }
                // Buffers are closed after the time window is read, on success and in the catch
                // alike.
                foreach (int chnl in _chData.Keys)
                {
                    _chData[chnl].m_Buffer0.Close();
                }
                SignalLoadstate = HostState.Loaded;                
            }
            catch (Exception ex)
            {
                rvalue = false;
                errorMsg = "Unknown Error, Could not load the trace file";
                SignalLoadstate = HostState.Error;
                foreach (int chnl in _chData.Keys)
                {
                    _chData[chnl].m_Buffer0.Close();
                }
                SignalLoadstate = HostState.Error;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore LoadTrace ::" + ex.ToString());
            }
            m_StopAddPoints = false;
            return rvalue;
        }

        /// <summary>
        /// Returns the full path of the first name containing searchStr, in array order, or "" when
        /// none matches or on error.
        /// </summary>
        private string GetRawDataFile(string[] strFileNames, string searchStr)
        {
            string fp = "";

            try
            {
                foreach (string f in strFileNames)
                {
                    string fn = Path.GetFileName(f);
                    if (fn.Contains(searchStr))
                    {
                        fp = f;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                fp = "";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore LoadTrace ::" + ex.ToString());
            }
            return fp;
        }

        /// <summary>
        /// Drops samples that arrive when live update is off, while saving or loading, or when the
        /// list is empty. A new channel gets its calibration from the host table, and the global
        /// tick window is widened on every call.
        /// </summary>
        public void AddRawData(int channel, List<short> points, long startTime, long sampleInterval)
        {
            try
            {
                if (!PlotHelper.IsLiveUpdate)
                {
                    return;
                }
                if (m_StopAddPoints || (points == null) || !points.Any())
                    return;

                if (!_chData.ContainsKey(channel))
                {
                    string filename = "ch_" + channel + ".bin";
                    // The stream is registered only after calibration succeeds. A missing
                    // calibration key throws, is logged, and leaves the channel unregistered, so
                    // the next call tries again.
                    DataStream mBuffer = new DataStream(filename, 500000, 1000000, 50000, null);                                        

                    if (TestApp)
                    {
                        mBuffer.Gradient = 1;
                        mBuffer.Offset = 2;
                    }
                    else
                    {
                        Dictionary<LSADC_Channel, CalibrationData> ChannelCalibrationInfo = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;
                            int Ch = channel;
                        // Channel 8 takes its calibration from entry 15 when the host flags it for
                        // that use. The channel is still stored under 8.
                        if(channel == 8 && FWAppObj.FWHost.RTDataManager.bIsChIndex_8_For_Functional)
                        {
                            Ch = 15;//this 15 is UVDM
                        }
                        mBuffer.Gradient = ChannelCalibrationInfo[(LSADC_Channel)Ch].Gradient;
                        mBuffer.Offset = ChannelCalibrationInfo[(LSADC_Channel)Ch].ConstantOffset;
                    }

                    _chData.Add(channel,mBuffer);

                    _chData[channel].StartTime = startTime;

                    if (points.Count > 0)
                    {
                        if (!MinTimeSacleUpdated)
                        {
                            m_MinTimeScale = startTime;
                            MinTimeSacleUpdated = true;
                        }
                        if (m_MinTimeScale > startTime)
                        {
                            m_MinTimeScale = startTime;
                        }
                    }



                }

                // The stream receives its own copy of the samples, so changes the caller makes to
                // its list later do not reach the stream.
                List<short> temppoints = new List<short>();
                temppoints.AddRange(points);
                _chData[channel].AddData(temppoints, sampleInterval);

                if (points.Count > 0)
                {
                    // With startTime 1,000, 500 points and interval 20, the end is 1,000 + 500 *
                    // 20 = 11,000 ticks, and it replaces the maximum only if it is larger.
                    long tmpEndTime = startTime + points.Count * sampleInterval;
                    if (m_MaxTimeScale.Equals(double.NaN) || m_MaxTimeScale < tmpEndTime)
                    {
                        m_MaxTimeScale = tmpEndTime;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT:: AddRawDataPoints ::" + ex.ToString());
            }
        }
        
        private int debugCount = 0;

        public double MinTime
        {
            get
            {
                // Ticks times 1e-8: a window start of 150,000,000 ticks reads as 1.5.
                return m_MinTimeScale * CLOCK_TICK_TIME;
            }
        }

        public double MaxTime
        {
            get
            {
                return m_MaxTimeScale * CLOCK_TICK_TIME;
            }
        }

       

        /// <summary>
        /// Resets the packets, the tick window and the first-start flag, so the next AddRawData
        /// starts a fresh window. The channel streams are dropped from the map.
        /// </summary>
        public void ClearAllData()
        {
            if(PacketData!=null)
            {
                PacketData.Clear();
            }   
            m_MinTimeScale = 0;
            m_MaxTimeScale = 0;
            MinTimeSacleUpdated = false;
            if(_chData!=null) _chData.Clear();
        }

        /// <summary>
        /// Only positive numbers select a channel, so 0 and the default -1 both return the end time
        /// of the first key in the map. A positive number that is not stored throws
        /// KeyNotFoundException.
        /// </summary>
        public double GetSignalEndTime(int channelNumber = -1)
        {
            if (_chData.Count > 0)
            {
                if (channelNumber > 0)
                    return _chData[channelNumber].EndTime;
                else
                    return _chData[_chData.First().Key].EndTime;
            }
            return 0.0000;
        }
        /// <summary>
        /// A missing channel yields an empty ShortDisplayPoint rather than null.
        /// </summary>
        public ShortDisplayPoint GetDisplayPoints(int channel)
        {
            ShortDisplayPoint chunk = new ShortDisplayPoint();

            if (!_chData.ContainsKey(channel))
                return chunk;

            chunk = _chData[channel].GetDisplayPoints();
            return chunk;
        }

        /// <summary>
        /// Asks the stream for numberOfPoints points between the two times. Like the other lookups,
        /// it returns an empty chunk for unknown channels.
        /// </summary>
        public ShortDisplayPoint GetDisplayPointsOffline(int channel, double startTime, double endTime, int numberOfPoints, bool addFirstAndLast = true)
        {
            ShortDisplayPoint chunk = new ShortDisplayPoint();

            if (!_chData.ContainsKey(channel))
                return chunk;

            chunk = _chData[channel].GetDisplayPointsOffline(startTime, endTime, numberOfPoints);
            return chunk;
        }

        public List<BasePoint> GetDisplaySeries(int channel, double startTime, double endTime, int numberOfPoints, bool addFirstAndLast = true)
        {
            List<BasePoint> basePoints = new List<BasePoint>();

            if (!_chData.ContainsKey(channel))
                return basePoints;

            basePoints = _chData[channel].GetDisplaySeries(startTime, endTime, numberOfPoints);
            return basePoints;
        }

        /// <summary>
        /// Computes the index from the spacing of the first two points, assuming they are evenly
        /// spaced. With start 0, spacing 0.5 and time 1.3, it gives (int)(1.3 / 0.5) = 2.
        /// </summary>
        public int GetIndex(double dTimeStamp, List<BasePoint> basePoints)
        {
            if (basePoints.Count < 1) return -1;

            var start = basePoints[0].Time;
            var end = basePoints[basePoints.Count - 1].Time;

            // Times outside the series are clamped first, so an early time gives 0 and a late time
            // gives the last interval's index.
            dTimeStamp = dTimeStamp < start ? start : dTimeStamp;
            dTimeStamp = dTimeStamp > end ? end : dTimeStamp;

            var dt = basePoints[1].Time - start;

            var n = (int)((dTimeStamp - start) / dt);

            return n;
        }
        /// <summary>
        /// Returns 0 for a channel that has no stream, which cannot be told apart from a real
        /// reading of 0.
        /// </summary>
        public double GetValueAtTimeForChannel(int channel, double timeStamp)
        {
            double rvalue = 0;
            if (_chData.ContainsKey(channel))
            {
                rvalue = _chData[channel].GetVoltageAtTime(timeStamp);
            }
            return rvalue;
        }

        /// <summary>
        /// Closes only the buffers whose file size is positive. Errors are logged, not thrown.
        /// </summary>
        public void CloseFileSteamer()
        {
            try
            {
                if (_chData != null)
                {
                    foreach (int chnl in _chData.Keys)
                    {
                        if(_chData[chnl].m_Buffer0.GetFilsize>0)
                        _chData[chnl].m_Buffer0.Close();
                    }
                }
            }
            catch (Exception ex)
            {                
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::Close File streamer ::" + ex.ToString());
            }            
        }

        /// <summary>
        /// Size of the first listed channel's buffer file in mebibytes: 3,145,728 bytes gives 3.0.
        /// The result is NaN when there are no channels or the size is 0.
        /// </summary>
        public double GetCurrentFileSize()
        {
            double rValue = double.NaN;

            if ((_chData.Count > 0) && (GetChannelData.Count > 0))
            {
                if (_chData[GetChannelData[0]].m_Buffer0.GetFilsize > 0)
                    rValue = _chData[GetChannelData[0]].m_Buffer0.GetFilsize / (1024.0 * 1024.0);
            }

            return rValue;
        }

        /// <summary>
        /// Binds only the types a trace file's binary entries hold (the packet list and the channel data streams),
        /// whatever version of these assemblies wrote them; any other type stops the load.
        /// </summary>
        private sealed class TraceEntryBinder : SerializationBinder
        {
            /// <summary>
            /// The full set of accepted types. An entry that names any type outside it fails
            /// deserialization.
            /// </summary>
            private static readonly Type[] TraceTypes = { typeof(List<CClinePktData>), typeof(CClinePktData), typeof(List<string>), typeof(DataStream), typeof(FileBuffer), typeof(MemoryBuffer), typeof(List<BasePoint>), typeof(BasePoint), typeof(List<short>) };

            /// <summary>
            /// A type matches when both the assembly's simple name and the type name with version
            /// details stripped are equal, so the assembly version does not block a match.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in TraceTypes)
                {
                    if (type.Assembly.GetName().Name == new AssemblyName(assemblyName).Name && WithoutVersions(type.FullName) == WithoutVersions(typeName))
                        return type;
                }
                throw new SerializationException("Not a trace file type: " + typeName);
            }

            private static string WithoutVersions(string typeName)
            {
                // Strips the Version, Culture and PublicKeyToken parts, including those inside
                // generic arguments, so "List`1[[BasePoint, EvsaDex, Version=…, Culture=neutral,
                // PublicKeyToken=null]]" compares as "List`1[[BasePoint, EvsaDex]]".
                return Regex.Replace(typeName, @", (Version|Culture|PublicKeyToken)=[^,\]]*", "");
            }
        }
    }
}
