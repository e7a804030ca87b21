/*
 * Keeps sampled signal data per channel, with low-speed channels in _chData and high-speed
 * channels in _chHsData, alongside a packet map sorted by packet index and a shared time range
 * counted in clock ticks. The first samples for a channel create a DataStream that takes its
 * gradient and offset from the channel calibration, and every later chunk is appended to it as a
 * copy while the range is widened. The save methods close each stream, write its metadata with a
 * BinaryFormatter into "<n>_DS.bin", and zip it together with its raw sample file into a
 * ".grltrace" archive. SaveTrace also zips several files from the application data folder,
 * deleting most of them afterwards, and JSON trace metadata is added by AddTraceInfo. LoadTrace
 * unpacks an archive into SignalFiles\Temp and reads the metadata back into the host. It then
 * restores the packets, or copies the capture files back so they can be fetched again, and
 * DecodeLSADCData rebuilds _chData from the extracted stream files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace PelvoTec
{
    using AppFrameWork;
    using AppFrameWork.C2MoiConfigurations;
    using AppFrameWork.RealTimeDataModule;
    using PelvoTec.DataPoints;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text.RegularExpressions;

    public class DataStore
    {
        #region Data Members

        /// <summary>
        /// Seconds per clock tick (10e-9 = 1e-8 s). MinTime and MaxTime multiply the tick range by
        /// it, so 1,000,000 ticks read as 0.01 s.
        /// </summary>
        private double CLOCK_TICK_TIME = 10e-9;
        /// <summary>
        /// When true, new streams get gradient 1 and offset 2 instead of a lookup in the host's
        /// channel calibration table.
        /// </summary>
        public bool TestApp = false;
        /// <summary>
        /// Raised by LoadTrace with a null sender and the value 1000000 when the archive has no
        /// CClineData.bin and the capture files have been copied back into SignalFiles.
        /// </summary>
        public EventHandler<int> PDmessagefetchEvent = null;

        /// <summary>
        /// Low-speed streams keyed by channel number. They are filled by AddRawData while
        /// capturing, or by DecodeLSADCData when a trace is loaded, and SaveTrace writes them out.
        /// </summary>
        private Dictionary<int, DataStream> _chData;
        /// <summary>
        /// High-speed streams keyed by the channel passed to AddHSAdcPoints. SaveHSAdcTrace and
        /// SaveMultiHSADCInTrace empty this map in their finally blocks, so each HS capture starts
        /// with no streams.
        /// </summary>
        private Dictionary<int, DataStream> _chHsData;
        /// <summary>
        /// Packets keyed by their Index. SortedDictionary.Add throws on a repeated key, and the
        /// AddData overloads do not catch this, so a duplicate index reaches the caller.
        /// </summary>
        public SortedDictionary<int, CClinePktData> PacketData = null;

        /// <summary>
        /// Earliest and latest sample times in ticks, shared by the low- and high-speed streams.
        /// Both are 0 until samples arrive or a trace is loaded.
        /// </summary>
        private long m_MinTimeScale;
        private long m_MaxTimeScale;
        /// <summary>
        /// Tells whether m_MinTimeScale already holds a real start time, so the first stream's
        /// start replaces the initial 0 instead of being compared with it. ClearAllData resets it.
        /// </summary>
        private bool MinTimeSacleUpdated = false;

        /// <summary>
        /// LoadTrace sets both states to UnInitialized on entry and to UnLoaded on any failure.
        /// Only SignalLoadstate is set to Loaded on success.
        /// </summary>
        public HostState SignalLoadstate = HostState.UnInitialized;
        public HostState CClinePktLoadstate = HostState.UnInitialized;

        /// <summary>
        /// Allocated here and handed out through LSADCRawData and CalibrationData; nothing else in
        /// this class fills them.
        /// </summary>
        private List<RTDataChunk> m_LSADCRawData = null;
        private Dictionary<LSADC_Channel, CalibrationData> m_CalibData = null;
        /// <summary>
        /// Read again from the common port test configuration on every SaveTrace. It decides
        /// whether DebugData adds its JSON dumps to the archive.
        /// </summary>
        private bool IsDebugMode = false;
        /// <summary>
        /// Set for the duration of the save and load methods and cleared when they finish.
        /// </summary>
        private bool m_StopAddPoints = false;
        private int debugCount = 0;

        #endregion Data Members

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DataStore()
        {
            // Starts with empty stores and a 0..0 tick range. Any exception is logged rather than
            // thrown.
            try
            {
                _chData = new Dictionary<int, DataStream>();
                _chHsData = new Dictionary<int, DataStream>();
                PacketData = new SortedDictionary<int, CClinePktData>();
                m_MinTimeScale = 0;
                m_MaxTimeScale = 0;

                //For New Port Test
                m_LSADCRawData = new List<RTDataChunk>();
                m_CalibData = new Dictionary<LSADC_Channel, CalibrationData>();
                IsDebugMode = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore Initialize ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Builds a new list of the channel keys on each call, so a caller gets a snapshot and not
        /// a live view.
        /// </summary>
        public List<int> GetChannelData
        {
            get
            {
                return _chData.Keys.ToList();
            }
        }
        /// <summary>
        /// For New port test
        /// </summary>
        /// <param name="cclinePktDatas"></param>
        public void AddData(List<CClinePktData> cclinePktDatas)
        {
            // Packets are dropped unless the plot is in live-update mode.
            if (!PlotHelper.IsLiveUpdate)
                return;

            for (int iCount = 0; iCount < cclinePktDatas.Count; iCount++)
                PacketData.Add(cclinePktDatas[iCount].Index, cclinePktDatas[iCount]);
        }

        /// <summary>
        /// Single-packet form with the same live-update rule and the same duplicate-index
        /// behaviour.
        /// </summary>
        public void AddData(CClinePktData cclinePktData)
        {
            if (!PlotHelper.IsLiveUpdate)
                return;

            PacketData.Add(cclinePktData.Index, cclinePktData);
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by a caller show up in this store.
        /// </summary>
        public List<RTDataChunk> LSADCRawData
        {
            get { return m_LSADCRawData; }
        }

        /// <summary>
        /// Returns the stored dictionary itself, so changes made by a caller are visible here.
        /// </summary>
        public Dictionary<LSADC_Channel, CalibrationData> CalibrationData
        {
            get { return m_CalibData; }
        }

        /// <summary>
        /// Clear the packet data per each trace
        /// </summary>
        public void ClearPacketData()
        {
            // Only the packet map is emptied; channel streams and the time range stay as they are.
            PacketData.Clear();
        }

        /// <summary>
        /// Save trace data. this will write into two different files for each datastream. 
        /// Metadata for each stream and raw data buffer for each steam will written in sepetare files
        /// The compressed both the files and saves into one file with the extention BRIVATRATrace.
        /// Metadata of the DataStream is stored as xxx_DS.bin
        /// </summary>
        /// <param name="folderName">Folder to save</param>
        /// <param name="toBeSavedFileName">File name BRIVATRATrace</param>
        /// <returns></returns>
        public bool SaveTrace(string folderName, string toBeSavedFileName)
        {
            // The archive is built in a fixed order: capture files first, then each channel's
            // stream metadata and raw data, then optional files, debug dumps, test results, raw
            // packet files, and last the trace metadata. Any exception outside the per-channel try
            // makes the method return false.
            bool retVal = false;
            ZipArchive zFile = null;
            try
            {
                m_StopAddPoints = true;
                // The folder is created when missing, so the Exists check below holds unless
                // creation threw.
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }

                if (Directory.Exists(folderName))
                {
                    // The extension check is an exact, case-sensitive match. "run1" becomes
                    // "run1.grltrace" and "run1.grltrace" is kept, while "run1.GRLTRACE" gets
                    // ".grltrace" appended again.
                    string createFileFullPath = folderName + "\\" + toBeSavedFileName;
                    if (Path.GetExtension(createFileFullPath) != ".grltrace")
                    {
                        createFileFullPath += ".grltrace";
                    }
                    // ZipArchiveMode.Create needs a file that does not exist yet, so an earlier
                    // archive with the same name is deleted first.
                    if (File.Exists(createFileFullPath))
                    {
                        File.Delete(createFileFullPath);
                    }
                    using (zFile = ZipFile.Open(createFileFullPath, ZipArchiveMode.Create))
                    {
                        //Serilizer for metadata only
                        IFormatter formatter = new BinaryFormatter();

                        // There is no existence check for these two capture files. If either is
                        // missing, CreateEntryFromFile throws, the outer catch runs and the save
                        // returns false. Both files are deleted once they are archived.
                        string fNamePath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
                        zFile.CreateEntryFromFile(fNamePath, Path.GetFileName(fNamePath));
                        File.Delete(fNamePath);

                        fNamePath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
                        zFile.CreateEntryFromFile(fNamePath, Path.GetFileName(fNamePath));
                        File.Delete(fNamePath);
                        // Each stream is closed before its raw file is read into the archive and
                        // then deleted.
                        foreach (int channel in _chData.Keys)
                        {
                            DataStream stream = _chData[channel];
                            stream.Close();
                            string actualRawDataFile = stream.RawFileName;

                            // The metadata file is written next to the target archive, copied into
                            // it, and deleted.
                            string fileName = folderName + "\\" + channel.ToString() + "_DS.bin";                          
                           
                            //Write to file
                            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                formatter.Serialize(s, stream);
                                s.Flush();
                            }
                            try
                            {
                                // For channel 3 the entries are "3_DS.bin" and "3_DF_ch_3.bin". On
                                // load, "3_DS.bin" splits into two fields, giving key 3, and its
                                // raw file is found by the text "3_DF_".
                                zFile.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
                                File.Delete(fileName);

                                zFile.CreateEntryFromFile(actualRawDataFile, channel.ToString() + "_DF_ch_" + channel.ToString() + ".bin");
                                File.Delete(actualRawDataFile);
                            }
                            catch (Exception eEx)
                            {
                                // A failure for one channel is only logged, and the loop goes on
                                // with the next channel, so the archive can lack some channel
                                // entries and still count as saved.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Critical ! PLOT::DataStore SaveTrace :: Error when creating zip file" + eEx.ToString(), DebLogIdentifier.PostAsyncMessage);
                            }
                        }
                        // Optional capture files are added only when present, and unlike the files
                        // above they are left on disk.
                        fNamePath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\SampleCapture\\CClineProt.gbin";
                        if (File.Exists(fNamePath))
                            zFile.CreateEntryFromFile(fNamePath, Path.GetFileName(fNamePath));

                        fNamePath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\SampleCapture\\CClineProt_PortB.gbin";
                        if (File.Exists(fNamePath))
                            zFile.CreateEntryFromFile(fNamePath, Path.GetFileName(fNamePath));

                        // The configuration object created on the first line is replaced straight
                        // away by the property bag value. A null value turns debug mode off.
                        CommonTestConfiguration commonCfg = new CommonTestConfiguration();
                        commonCfg = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PRPID_CommonPortTestConfigurations);
                        if (commonCfg != null)
                            IsDebugMode = commonCfg.EnableDebugMode;
                        else
                            IsDebugMode = false;

                        if (IsDebugMode)
                            DebugData(zFile);

                        // A null result path becomes "", for which File.Exists is false, so no
                        // entry is added.
                        string fPath = FWAppObj.FWHost.TestResPath ?? "";
                        if (File.Exists(fPath))
                        {
                            zFile.CreateEntryFromFile(fPath, "testresult.deb");
                            DeleteTestRes(fPath);
                        }

                        fPath = FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.PDMMetaFileName;
                        if (File.Exists(fPath))
                        {
                            zFile.CreateEntryFromFile(fPath, FWAppObj.FWHost.PDMMetaFileName ?? "");
                            DeleteTestRes(fPath);
                        }

                        string fileN = "";
                        // Every name in PacketDataFileRaWData maps to "SignalFiles\<name>.bin".
                        // Each file that exists is stored under "<name>.bin" and then deleted.
                        foreach (var rawD in Enum.GetNames(typeof(PacketDataFileRaWData)))
                        {
                            fileN = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\" + rawD + ".bin";
                            if (File.Exists(fileN))
                            {
                                zFile.CreateEntryFromFile(fileN, rawD + ".bin");
                                DeleteTestRes(fileN);
                            }
                        }
                        // Trace metadata is written last; LoadTrace reads it first to restore the
                        // EPR mode and application type, and DecodeLSADCData reads it to check the
                        // file version.
                        AddTraceInfo(zFile);
                        // Disposing here finishes the archive before the buffers are reset below.
                        zFile.Dispose();
                    }
                    // The file buffers are reset only after every raw file is archived and
                    // deleted.
                    foreach (KeyValuePair<int, DataStream> str in _chData)
                    {
                        str.Value.m_Buffer0.ResetFileBuffer();
                    }
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                if (zFile != null)
                    zFile.Dispose();

                // Only the stack trace is logged, not the exception message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore SaveTrace ::" + ex.StackTrace, DebLogIdentifier.PostAsyncMessage);
                retVal = false;
            }
            m_StopAddPoints = false;
            return retVal;
        }

        /// <summary>
        /// Stamps the current trace file version, and stores the application type as a flag: true
        /// for Functional and false for any other type. LoadTrace maps the flag back to Functional
        /// or Compliance. The JSON is written to the application data folder, archived under the
        /// metadata file name, and deleted.
        /// </summary>
        private void AddTraceInfo(ZipArchive zArchive)
        {
            //Save Metadata
            FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.TraceFileVersion, PlotHelper.BRIVATRATraceFileVersion, false);
            string strPath = FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.MetaDataFileName;
            if (FWAppObj.FWHost.ApplicationType == AppType.Functional)
                FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.ApplicationType, true, true);
            else
                FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.ApplicationType, false, true);

            JSONSerializer.SerializeData(FWAppObj.FWHost.TraceMetaDat, strPath);
            if (File.Exists(strPath))
            {
                zArchive.CreateEntryFromFile(strPath, FWAppObj.FWHost.MetaDataFileName ?? "");
                DeleteTestRes(strPath);
            }
        }

        /// <summary>
        /// Packs the files directly inside inpFilesFolderPath, not its subfolders, into a
        /// ".grltrace" archive. The naming and overwrite rules are the same as in SaveTrace.
        /// Entries keep their plain file names and the source files are not deleted. Any exception,
        /// such as a missing input folder, is logged and gives false.
        /// </summary>
        public bool ZipAllFilesInFolder(string folderName, string toBeSavedFileName, string inpFilesFolderPath)
        {
            bool retVal;
            ZipArchive zFile = null;
            try
            {
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }

                if (Directory.Exists(folderName))
                {                    
                    string createFileFullPath = folderName + "\\" + toBeSavedFileName;
                    if (Path.GetExtension(createFileFullPath) != ".grltrace")
                    {
                        createFileFullPath += ".grltrace";
                    }
                    if (File.Exists(createFileFullPath))
                    {
                        File.Delete(createFileFullPath);
                    }
                    using (zFile = ZipFile.Open(createFileFullPath, ZipArchiveMode.Create))
                    {
                        // Directory.GetFiles without a search option lists only top-level files.
                        string[] strFilePaths = Directory.GetFiles(inpFilesFolderPath);

                        for (int iCount = 0; iCount < strFilePaths.Length; iCount++)
                        {
                            zFile.CreateEntryFromFile(strFilePaths[iCount], Path.GetFileName(strFilePaths[iCount]));
                        }
                        zFile.Dispose();
                    }
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                if (zFile != null)
                    zFile.Dispose();

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore ZipAllFilesInFolder ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// To make the code generic and clean
        /// </summary>
        /// <param name="strlocation"></param>
        private static void DeleteTestRes(string strlocation)
        {
            try
            {
                File.Delete(strlocation);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore DeleteTestRes ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        /// <summary>
        /// Save HSAdcCh trace data. this will write into two different files for each datastream. 
        /// Metadata for each stream and raw data buffer for each steam will written in sepetare files
        /// The compressed both the files and saves into one file with the extention BRIVATRATrace.
        /// Metadata of the DataStream is stored as xxx_DS.bin
        /// </summary>
        /// <param name="folderName">Folder to save</param>
        /// <param name="toBeSavedFileName">File name BRIVATRATrace</param>
        /// <returns></returns>
        public bool SaveHSAdcTrace(string folderName, string toBeSavedFileName, int iHsadcInd)
        {
            bool retVal = false;
            ZipArchive zFile = null;
            try
            {
                m_StopAddPoints = true;
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }

                if (Directory.Exists(folderName))
                {
                    string createFileFullPath = folderName + "\\" + toBeSavedFileName;
                    if (Path.GetExtension(createFileFullPath) != ".grltrace")
                    {
                        createFileFullPath += ".grltrace";
                    }
                    if (File.Exists(createFileFullPath))
                    {
                        File.Delete(createFileFullPath);
                    }
                    using (zFile = ZipFile.Open(createFileFullPath, ZipArchiveMode.Create))
                    {
                        //Serilizer for metadata only
                        IFormatter formatter = new BinaryFormatter();
                        foreach (int hsSignal in _chHsData.Keys)
                        {
                            
                            DataStream stream = _chHsData[hsSignal];
                            stream.Close();
                            string actualRawDataFile = stream.RawFileName;
                            // The HSADC index comes before the signal key, so names from different
                            // HSADC units do not collide within one folder.
                            string fileName = folderName + "\\" + iHsadcInd.ToString() + "_" + hsSignal.ToString() + "_DS.bin";
                            //Write to file
                            
                            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                formatter.Serialize(s, stream);
                                s.Flush();
                            }
                            
                            try
                            {
                                zFile.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
                                File.Delete(fileName);
                                string rawDataFile = Path.GetFileName(actualRawDataFile);
                                zFile.CreateEntryFromFile(actualRawDataFile, iHsadcInd.ToString() + hsSignal.ToString() + "_DF_" + rawDataFile);
                                File.Delete(actualRawDataFile);
                            }
                            catch (Exception eEx)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Critical ! PLOT::DataStore SaveTrace :: Error when creating zip file" + eEx.ToString(), DebLogIdentifier.PostAsyncMessage);
                            }
                        }
                        zFile.Dispose();
                    }
                    foreach (KeyValuePair<int, DataStream> str in _chHsData)
                    {
                        str.Value.m_Buffer0.ResetFileBuffer();
                    }
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                if (zFile != null)
                    zFile.Dispose();

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore SaveTrace ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
                retVal = false;
            }
            finally
            {
                // The streams are dropped even after a failed save, so a later call has nothing
                // left to write.
                if (_chHsData != null)
                {
                    _chHsData.Clear();
                }
            }
            m_StopAddPoints = false;
            return retVal;
        }
        /// <summary>
        /// Save HSAdcCh trace data. this will write into two different files for each datastream. 
        /// Metadata for each stream and raw data buffer for each steam will written in sepetare files
        /// The compressed both the files and saves into one file with the extention BRIVATRATrace.
        /// Metadata of the DataStream is stored as xxx_DS.bin
        /// </summary>
        /// <param name="folderName">Folder to save</param>
        /// <param name="toBeSavedFileName">File name BRIVATRATrace</param>
        /// <returns></returns>
        public bool SaveMultiHSADCInTrace(string folderName, string toBeSavedFileName, int iHsadcInd)
        {
            bool retVal = false;
            ZipArchive zFile = null;
            try
            {
                m_StopAddPoints = true;
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }

                if (Directory.Exists(folderName))
                {
                    string createFileFullPath = folderName + "\\" + toBeSavedFileName;
                    if (Path.GetExtension(createFileFullPath) != ".grltrace")
                    {
                        createFileFullPath += ".grltrace";
                    }
                    if (File.Exists(createFileFullPath))
                    {
                        File.Delete(createFileFullPath);
                    }
                    using (zFile = ZipFile.Open(createFileFullPath, ZipArchiveMode.Create))
                    {
                        //Serilizer for metadata only
                        IFormatter formatter = new BinaryFormatter();
                        foreach (int hsSignal in _chHsData.Keys)
                        {

                            DataStream stream = _chHsData[hsSignal];
                            stream.Close();
                            string actualRawDataFile = stream.RawFileName;
                            string fileName = folderName + "\\" + iHsadcInd.ToString() + "_" + hsSignal.ToString() + "_DS.bin";
                            //Write to file

                            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                formatter.Serialize(s, stream);
                                s.Flush();
                            }

                            try
                            {
                                zFile.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
                                File.Delete(fileName);
                                string rawDataFile = Path.GetFileName(actualRawDataFile);
                                zFile.CreateEntryFromFile(actualRawDataFile, iHsadcInd.ToString() + hsSignal.ToString() + "_DF_" + rawDataFile);
                                File.Delete(actualRawDataFile);
                            }
                            catch (Exception eEx)
                            {
                                // The log text starts with this method's name, taken through
                                // reflection.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, System.Reflection.MethodBase.GetCurrentMethod().Name + eEx?.ToString(), DebLogIdentifier.PostAsyncMessage);
                            }
                        }
                        foreach (KeyValuePair<int, DataStream> str in _chHsData)
                        {
                            str.Value.m_Buffer0.ResetFileBuffer();
                        }
                        AddTraceInfo(zFile);
                        zFile.Dispose();
                    }
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                if (zFile != null)
                    zFile.Dispose();

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.PostAsyncMessage);
                retVal = false;
            }
            finally
            {
                if (_chHsData != null)
                {
                    _chHsData.Clear();
                }
                m_StopAddPoints = false;
            }

            return retVal;
        }

        /// <summary>
        /// Adds two JSON dumps to the archive. One is the channel calibration table. The other is
        /// the real-time data manager, but before that dump each channel's Data and DisplayPoints
        /// on the live manager objects are replaced with empty lists, so the manager in memory
        /// loses those samples too. Any failure is only logged, so debug output never makes the
        /// save fail.
        /// </summary>
        private static void DebugData(ZipArchive zArchive)
        {
            try
            {
                // A leftover file from an earlier save is deleted so the serializer starts from a
                // new file.
                string dataPath = FWAppObj.FWHost.AppDataFolder + "calibrationdetails.deb";
                if (File.Exists(dataPath))
                    File.Delete(dataPath);

                JSONSerializer.SerializeData(FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo, dataPath);
                zArchive.CreateEntryFromFile(dataPath, "calibrationdetails.deb");

                dataPath = FWAppObj.FWHost.AppDataFolder + "\\SignalData.deb";
                if (File.Exists(dataPath))
                    File.Delete(dataPath);

                foreach(var item in FWAppObj.FWHost.RTDataManager.RTDataStore)
                {
                    foreach (var subItem in item.ChannelInfo)
                    {
                        subItem.Value.Data = new List<ushort>();
                        subItem.Value.DisplayPoints = new List<RTPlotPoint>();
                    }
                }
                JSONSerializer.SerializeData(FWAppObj.FWHost.RTDataManager, dataPath);
                zArchive.CreateEntryFromFile(dataPath, "SignalData.deb");
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "DebugData -> " + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        /// <summary>
        /// This method is to load the signal
        /// </summary>
        /// <param name="fileName">File name to be loaded</param>
        /// <param name="errorMsg">Error message if the loading is not done</param>
        /// <returns>True if the signal is loaded completely. If one file if corrupted</returns>
        public bool LoadTrace(string fileName, out string errorMsg, out bool IsCClinebin)
        {
            bool retVal = true;
            IsCClinebin = false;
            try
            {
                SignalLoadstate = HostState.UnInitialized;
                CClinePktLoadstate = HostState.UnInitialized;
                errorMsg = "SUCCESS";
                m_StopAddPoints = true;
                string ext = Path.GetExtension(fileName);
                // The extension test is case-sensitive and runs before any file is touched.
                if ( ext != ".grltrace")
                {
                    errorMsg = "Not a valid file";
                    SignalLoadstate = HostState.UnLoaded;
                    CClinePktLoadstate = HostState.UnLoaded;
                    return false;
                }

                // All archive entries are extracted here; the folder and the previous test result
                // file are removed first.
                string tempStorageOfLoadingFiles = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
                //Close file streamer
                CloseFileSteamer();

                //Delete old files
                DeletePrevData(tempStorageOfLoadingFiles);

                // The folder is created empty and then deleted without recursion below, which
                // works because it has no content; ExtractToDirectory creates it again.
                Directory.CreateDirectory(tempStorageOfLoadingFiles);

                // The missing-file check comes after the temp folder has already been cleared.
                if (!File.Exists(fileName))
                {
                    errorMsg = "File Not Found: " + fileName;
                    SignalLoadstate = HostState.UnLoaded;
                    CClinePktLoadstate = HostState.UnLoaded;
                    return false;
                }

                using (ZipArchive zFile = ZipFile.Open(fileName, ZipArchiveMode.Read))
                {
                    if (Directory.Exists(tempStorageOfLoadingFiles))
                        Directory.Delete(tempStorageOfLoadingFiles);
                    
                    zFile.ExtractToDirectory(tempStorageOfLoadingFiles);
                }

                if (Directory.Exists(tempStorageOfLoadingFiles))
                {
                    // Load the metadata  
                    string fPath = tempStorageOfLoadingFiles + "\\" + FWAppObj.FWHost.MetaDataFileName;
                    // When the metadata is missing or cannot be read, EPR mode is set to false.
                    // The application type changes only when the metadata holds that flag.
                    if (File.Exists(fPath ?? ""))
                    {
                        FWAppObj.FWHost.TraceMetaDat = (TraceFileMetaData)JSONSerializer.DeserializeData(fPath ?? "", typeof(TraceFileMetaData));
                        if(FWAppObj.FWHost.TraceMetaDat != null)
                        {
                            bool? eprMode = FWAppObj.FWHost.TraceMetaDat.GetMetaData(MetaDataTyp.EPRMode, out bool isFound);
                            if (eprMode.HasValue)
                                FWAppObj.FWHost.IsEPRMode = eprMode.Value;
                            bool? applicationType = FWAppObj.FWHost.TraceMetaDat.GetMetaData(MetaDataTyp.ApplicationType, out isFound);
                            if (applicationType != null)
                            {
                                if ((bool)applicationType)
                                    FWAppObj.FWHost.ApplicationType = AppType.Functional;
                                else
                                    FWAppObj.FWHost.ApplicationType = AppType.Compliance;
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.IsEPRMode = false;
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.IsEPRMode = false;
                    }

                    //Load the packets to plot
                    string filePath = tempStorageOfLoadingFiles + "\\CClineData.bin";

                    // The binder restricts deserialization of the packet list and the stream
                    // metadata to the types listed in TraceEntryBinder.
                    IFormatter formatter = new BinaryFormatter { Binder = new TraceEntryBinder() };
                    // A packet list in the archive replaces PacketData, keyed 0..n-1 by list
                    // position rather than by each packet's Index. Capture files left in
                    // SignalFiles are then deleted so they are not mixed with this trace.
                    if (File.Exists(filePath))
                    {
                        IsCClinebin = true;
                        using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {                            
                            List<CClinePktData> pktData = (List<CClinePktData>)formatter.Deserialize(stream);
                            PacketData.Clear();
                            for (int iCount = 0; iCount < pktData.Count; iCount++)
                            {
                                if(!PacketData.ContainsKey(iCount))
                                    PacketData.Add(iCount, pktData[iCount]);
                            }
                            string defaultPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
                            string defaultPath2 = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
                            if (File.Exists(defaultPath))
                                File.Delete(defaultPath);
                            if (File.Exists(defaultPath2))
                                File.Delete(defaultPath2);
                        }
                    }
                    else
                    {
                        // Without a packet list, the archived capture files replace those in
                        // SignalFiles, and the event asks for the packets to be fetched again.
                        PacketData.Clear();
                        string tempDataCaptureFilePath = tempStorageOfLoadingFiles + "\\mdata.gdat";
                        string tempDataCaptureFilePath2 = tempStorageOfLoadingFiles + "\\pktdata.gpkt";
                        string defaultPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
                        string defaultPath2 = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";

                        if (File.Exists(defaultPath))
                            File.Delete(defaultPath);
                        if (File.Exists(defaultPath2))
                            File.Delete(defaultPath2);

                        if (File.Exists(tempDataCaptureFilePath))
                            File.Copy(tempDataCaptureFilePath, defaultPath);
                        if (File.Exists(tempDataCaptureFilePath2))
                            File.Copy(tempDataCaptureFilePath2, defaultPath2);

                        PDmessagefetchEvent?.Invoke(null, 1000000);
                    }

                    //For new port test
                    _chData.Clear();
                    // Stream metadata files end in "_DS.bin" and raw files contain "_DF_";
                    // DecodeLSADCData pairs them by the leading number.
                    string[] allDataStreamFiles = Directory.GetFiles(tempStorageOfLoadingFiles, "*_DS.bin");
                    string[] allRawDataFiles = Directory.GetFiles(tempStorageOfLoadingFiles, "*_DF_*");
                    DecodeLSADCData(ref errorMsg, ref retVal, formatter, allDataStreamFiles, allRawDataFiles);
                }

                // The tick range is taken from the buffer of the first channel in key order only;
                // the loop stops after that one channel.
                if (_chData.Count > 0)
                {
                    bool first = true;
                    foreach (int channel in _chData.Keys)
                    {
                        if (first)
                        {
                            m_MinTimeScale = _chData[channel].m_Buffer0.StartTime;
                            m_MaxTimeScale = _chData[channel].m_Buffer0.EndTime;
                            first = false;
                            break;
                        }
                    }
                }
                // Each loaded buffer is closed once the range has been read.
                foreach (int channel in _chData.Keys)
                {
                    _chData[channel].m_Buffer0.Close();
                }
                SignalLoadstate = HostState.Loaded;
            }
            catch (Exception ex)
            {
                // Any exception replaces errorMsg with one generic message; the buffers loaded so
                // far are closed.
                retVal = false;
                errorMsg = "Unknown Error, Could not load the trace file";
                SignalLoadstate = HostState.UnLoaded;
                foreach (int channel in _chData.Keys)
                {
                    _chData[channel].m_Buffer0.Close();
                }
                SignalLoadstate = HostState.UnLoaded;
                CClinePktLoadstate = HostState.UnLoaded;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore LoadTrace ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }

            m_StopAddPoints = false;
            return retVal;
        }

        /// <summary>
        /// For loading lsadc new port port test file
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="retVal"></param>
        /// <param name="formatter"></param>
        /// <param name="allDataStreamFiles"></param>
        /// <param name="allRawDataFiles"></param>
        /// <returns></returns>
        private RTDataChunk DecodeLSADCData(ref string errorMsg, ref bool retVal, IFormatter formatter, string[] allDataStreamFiles, string[] allRawDataFiles)
        {
            try
            {
                bool bRetVal = false;
                uint? traceFileVersionInMetaData = FWAppObj.FWHost.TraceMetaDat.GetMetaData(MetaDataTyp.TraceFileVersion, out bRetVal) ?? 0u;
                if (traceFileVersionInMetaData < PlotHelper.BRIVATRATraceFileVersion)
                {
                    string version = "Signal capture could not be loaded. Please use BRIVATRA-C2 Browser Application ";
                    // When the dictionary has no entry for the version, swVersion stays null and
                    // adds nothing to the message.
                    PlotHelper.SWTraceFileVersionCompatibility.TryGetValue(traceFileVersionInMetaData.Value, out string swVersion);
                    FWAppObj.FWHost.ShowMessage(version + swVersion + " to load the signal capture", "", "Trace file version compatibility", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return null;
                }
            foreach (string dataStreamFileName in allDataStreamFiles)
                {
                    // The name is split on '_'. A first field that is not a number makes the file
                    // be skipped without any error.
                    string streamFileName = Path.GetFileName(dataStreamFileName);
                    string[] splittedNameSplitFields = streamFileName.Split(new char[] { '_' });

                    int channelNumber = -1;
                    bool isValid = false;
                    isValid = int.TryParse(splittedNameSplitFields[0], out channelNumber);
                    if (isValid)
                    {
                        using (Stream s = new FileStream(dataStreamFileName, FileMode.Open, FileAccess.Read))
                        {
                            using (DataStream stream = (DataStream)formatter.Deserialize(s))
                            {
                                // The raw file is matched by the first field plus "_DF_"; with no
                                // match the stream gets "" to load from.
                                string actualRawDataFile = GetRawDataFile(allRawDataFiles, (splittedNameSplitFields[0] + "_DF_"));

                                isValid = stream.LoadTrace(actualRawDataFile);
                                if (isValid == true)
                                {
                                    // Names with more than two fields are stored under the last
                                    // digit of the number. For example, "13_5_DS.bin" gives key 13
                                    // % 10 = 3, while "3_DS.bin" gives key 3.
                                    if (splittedNameSplitFields.Length > 2)
                                    {
                                        int v4 = channelNumber % 10;
                                        // Two files that map to the same key make Add throw. The
                                        // outer catch logs it, and the remaining files are not
                                        // read.
                                        _chData.Add(v4, stream);
                                    }
                                    else
                                        _chData.Add(channelNumber, stream);
                                }
                                else
                                {
                                    // A stream that fails to load marks the whole load as failed
                                    // but does not stop the other channels.
                                    retVal = false;
                                    errorMsg = errorMsg + "\n Channel " + channelNumber.ToString() + " unable to load the file";
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore DecodeLSADCData ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
            return null;
        }

        /// <summary>
        /// To make it as a seperate method so that we can bring both brivatra trace and gui trace together using Zip
        /// </summary>
        /// <param name="folderName">Folder name to delete</param>
        private static void DeletePrevData(string folderName)
        {
            try
            {
                if (Directory.Exists(folderName))
                { 
                    Directory.Delete(folderName, true);
                }
                if (File.Exists(FWAppObj.FWHost.TestResPath))
                    File.Delete(FWAppObj.FWHost.TestResPath);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore DeletePrevData ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        /// <summary>
        /// Returns the full path of the first name, in array order, whose file name contains the
        /// search text, or "" when none does.
        /// </summary>
        private string GetRawDataFile(string[] strFileNames, string searchStr)
        {
            string retVal = "";
            try
            {
                foreach (string strFName in strFileNames)
                {
                    string fileName = Path.GetFileName(strFName);
                    if (fileName.Contains(searchStr))
                    {
                        retVal = strFName;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = "";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::DataStore LoadTrace ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
            return retVal;
        }

        /// <summary>
        /// Add points to the signal
        /// </summary>
        /// <param name="channel">Channel number</param>
        /// <param name="points">voltage points. One more points</param>
        /// <param name="startTime">Sample start time (Ticks)</param>
        /// <param name="sampleInterval">Sample interval (Ticks)</param>
        /// <summary>
        /// Samples of a channel as the sniffer hands them on with the tester's own channel number;
        /// the calibration is chosen from the channel as in the form without it.
        /// </summary>
        public void AddRawData(int channel, int originalChannelId, List<ushort> points, long startTime, long sampleInterval)
        {
            AddRawData(channel, points, startTime, sampleInterval);
        }

        /// <summary>
        /// The first call for a channel creates its stream, sets its start time, and may lower the
        /// shared minimum time; every call, first included, appends the samples and may raise the
        /// maximum. If the calibration lookup throws, the stream is never added, so the next call
        /// for that channel tries again.
        /// </summary>
        public void AddRawData(int channel, List<ushort> points, long startTime, long sampleInterval)
        {
            try
            {
                if (!_chData.ContainsKey(channel))
                {
                    string fileName = "ch_" + channel.ToString() + ".bin";
                    DataStream dStream = new DataStream(fileName, channel);
                    if (TestApp)
                    {
                        dStream.Gradient = 1;
                        dStream.Offset = 2;
                    }
                    else
                    {
                        var channelCalibInfo = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;
                        int requestedChannel = channel;
                        // In Compliance mode, channel 8 takes the calibration of channel 15 and
                        // channel 3 that of channel 18 when the matching manager flag is set. The
                        // stream stays keyed under the original channel.
                        if (FWAppObj.FWHost.ApplicationType == AppType.Compliance)
                        {
                            if (channel == 8 && FWAppObj.FWHost.RTDataManager.bIsChIndex_8_For_Functional)
                                requestedChannel = 15;
                            else if (channel == 3 && FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl)
                                requestedChannel = 18;
                        }

                        dStream.Gradient = channelCalibInfo[(LSADC_Channel)requestedChannel].Gradient;
                        dStream.Offset = channelCalibInfo[(LSADC_Channel)requestedChannel].ConstantOffset;
                    }

                    _chData.Add(channel, dStream);
                    // The start time is set only when the stream is created; later chunks do not
                    // change it.
                    _chData[channel].StartTime = startTime;

                    // The minimum is checked only when a stream is created with samples. For
                    // example, a first stream starting at tick 500 sets it to 500, and a new
                    // channel starting at 300 lowers it to 300. A later chunk for an existing
                    // channel that starts at 200 does not lower it.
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

                // The samples are copied so the caller can reuse or clear its list after the call.
                List<ushort> pointsCopy = new List<ushort>();
                pointsCopy.AddRange(points);

                _chData[channel].AddData(pointsCopy, sampleInterval);
                if (points.Count > 0)
                {
                    // The end is start + count × interval. For example, start 1000 with 50 samples
                    // at 4 ticks gives 1200 ticks, which MaxTime reports as 1.2e-5 s.
                    long pointsEndTime = startTime + (points.Count * sampleInterval);
                    if (m_MaxTimeScale.Equals(double.NaN) || m_MaxTimeScale < pointsEndTime)
                    {
                        m_MaxTimeScale = pointsEndTime;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT:: AddRawDataPoints ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        /// <summary>
        /// The form the engine calls with its sample scale, ADC resolution and offset constants; the stored
        /// stream takes its gradient and offset from the channel calibration, so those constants are not kept.
        /// </summary>
        public void AddHSAdcRawData(int channel, List<ushort> points, long startTime, long sampleInterval, int sampleScale, int adcResolution, int offset)
        {
            AddHSAdcRawData(channel, points, startTime, sampleInterval);
        }

        public void AddHSAdcRawData(int channel, List<ushort> points, long startTime, long sampleInterval)
        {
                // Whatever channel is passed, the samples go under key 5 and use the HSADC_CCLine
                // calibration.
                int correctIndex = 5;
                channel = correctIndex;
                AddHSAdcPoints(channel, LSADC_Channel.HSADC_CCLine, points, startTime, sampleInterval);
        }

        /// <summary>
        /// HSADC samples of a VDPWR tester, kept under the given channel (numbered as the LSADC channels) with that
        /// channel's calibration; the length, chunk and overlap figures are not used here, as in AddHSAdcRawData.
        /// </summary>
        public void AddHSAdcRawDataVDPWR(int channel, List<ushort> points, long startTime, long sampleInterval, int maxLength, int chunkSize, int overlap)
        {
            AddHSAdcPoints(channel, (LSADC_Channel)channel, points, startTime, sampleInterval);
        }

        /// <summary>
        /// Works like AddRawData but stores into _chHsData, with raw file
        /// "ch5_5_&lt;channel&gt;.bin". calibChannel picks the calibration independently of the
        /// key. The shared time range is widened as in AddRawData, so HS samples can extend what
        /// MinTime and MaxTime report.
        /// </summary>
        void AddHSAdcPoints(int channel, LSADC_Channel calibChannel, List<ushort> points, long startTime, long sampleInterval)
        {
            try
            {
                if (!_chHsData.ContainsKey(channel))
                {
                    string fileName = "ch5_5_" + channel.ToString() + ".bin";
                    DataStream dStream = new DataStream(fileName, channel);
                    if (TestApp)
                    {
                        dStream.Gradient = 1;
                        dStream.Offset = 2;
                    }
                    else
                    {
                        var channelCalibInfo = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;

                        dStream.Gradient = channelCalibInfo[calibChannel].Gradient;
                        dStream.Offset = channelCalibInfo[calibChannel].ConstantOffset;
                    }

                    _chHsData.Add(channel, dStream);
                    _chHsData[channel].StartTime = startTime;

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

                List<ushort> pointsCopy = new List<ushort>();
                pointsCopy.AddRange(points);

                _chHsData[channel].AddData(pointsCopy, sampleInterval);
                if (points.Count > 0)
                {
                    long pointsEndTime = startTime + (points.Count * sampleInterval);
                    if (m_MaxTimeScale.Equals(double.NaN) || m_MaxTimeScale < pointsEndTime)
                    {
                        m_MaxTimeScale = pointsEndTime;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT:: AddRawDataPoints ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        /// <summary>
        /// Earliest time in seconds, computed as ticks × 1e-8.
        /// </summary>
        public double MinTime
        {
            get { return m_MinTimeScale * CLOCK_TICK_TIME; }
        }

        /// <summary>
        /// Latest time in seconds, computed as ticks × 1e-8.
        /// </summary>
        public double MaxTime
        {
            get { return m_MaxTimeScale * CLOCK_TICK_TIME; }
        }

        /// <summary>
        /// Clear all the data i.e. PacketData and _chData and also sets the Min and max time to zero
        /// </summary>
        public void ClearAllData()
        {
            if (PacketData != null)
            {
                PacketData.Clear();
            }
            m_MinTimeScale = 0;
            m_MaxTimeScale = 0;
            MinTimeSacleUpdated = false;
            if (_chData != null) _chData.Clear();

        }

        /// <summary>
        /// A positive channel number reads that channel, and throws when the channel is absent. 0
        /// or a negative number falls back to the first key, so channel 0 cannot be requested by
        /// its number. With no streams the result is 0.
        /// </summary>
        public double GetSignalEndTime(int channelNumber = -1)
        {
            if (_chData.Count > 0)
            {
                if(channelNumber > 0)
                    return _chData[channelNumber].EndTime;
                return _chData[_chData.Keys.First()].EndTime;
            }
            return 0;
        }

        /// <summary>
        /// Same channel choice as GetSignalEndTime, returning the stream's start time instead.
        /// </summary>
        public double GetSignalStartTime(int channelNumber = -1)
        {
            if (_chData.Count > 0)
            {
                if (channelNumber > 0)
                    return _chData[channelNumber].StartTime;
                return _chData[_chData.Keys.First()].StartTime;
            }
            return 0;
        }

        /// <summary>
        /// An absent channel gives an empty ShortDisplayPoint instead of throwing.
        /// </summary>
        public ShortDisplayPoint GetDisplayPoints(int channel)
        {
            ShortDisplayPoint points = new ShortDisplayPoint();
            if (!_chData.ContainsKey(channel))
                return points;

            points = _chData[channel].GetDisplayPoints();
            return points;
        }

        /// <summary>
        /// The stream pads the points across the requested window; an absent channel gives an empty
        /// result.
        /// </summary>
        public ShortDisplayPoint GetDisplayPointsOffline(int channel, double startTime, double endTime, int numberOfPoints, bool addFirstAndLast = true)
        {
            ShortDisplayPoint points = new ShortDisplayPoint();
            if (!_chData.ContainsKey(channel))
                return points;

            points = _chData[channel].GetPaddedDisplayPoints(startTime, endTime, numberOfPoints);
            return points;
        }

        /// <summary>
        /// Returns the stream's series for the window, or an empty list for an absent channel.
        /// </summary>
        public List<BasePoint> GetDisplaySeries(int channel, double startTime, double endTime, int numberOfPoints, bool addFirstAndLast = true)
        {
            List<BasePoint> points = new List<BasePoint>();
            if (!_chData.ContainsKey(channel))
                return points;

            points = _chData[channel].GetDisplaySeries(startTime, endTime, numberOfPoints);
            return points;
        }

        /// <summary>
        /// Maps a time to a point index, assuming even spacing taken from the first two points. The
        /// time is clamped to the series first. For example, with times 0.0, 0.5, 1.0, 1.5 and t =
        /// 1.3, the result is (int)(1.3 / 0.5) = 2. A time before the start gives 0, and one after
        /// the end gives 3. Empty input gives -1 and a single point gives 0.
        /// </summary>
        public int GetIndex(double dTimeStamp, List<BasePoint> basePoints)
        {
            if (basePoints.Count < 1)
                return -1;
            if (basePoints.Count == 1)
                return 0;

            double firstTime = basePoints[0].TimeStampInSeconds;
            double lastTime = basePoints[basePoints.Count - 1].TimeStampInSeconds;

            dTimeStamp = dTimeStamp < firstTime ? firstTime : dTimeStamp;
            dTimeStamp = dTimeStamp > lastTime ? lastTime : dTimeStamp;

            double magnitude = basePoints[1].TimeStampInSeconds - firstTime;
            return (int)((dTimeStamp - firstTime) / magnitude);
        }

        /// <summary>
        /// An absent channel reads as 0 volts.
        /// </summary>
        public double GetValueAtTimeForChannel(int channel, double timeStamp)
        {
            double dValue = 0;

            if (_chData.ContainsKey(channel))
            {
                dValue = _chData[channel].GetVoltageAtTime(timeStamp);
            }

            return dValue;
        }

        /// <summary>
        /// Only buffers whose size is above 0 are closed; any error is logged.
        /// </summary>
        public void CloseFileSteamer()
        {
            try
            {
                if (_chData != null)
                {
                    foreach (int channel in _chData.Keys)
                    {
                        if(_chData[channel].m_Buffer0.GetFilsize > 0)
                            _chData[channel].m_Buffer0.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "PLOT::Close File streamer ::" + ex.ToString(), DebLogIdentifier.PostAsyncMessage);
            }
        }

        /// <summary>
        /// Size of the first channel's buffer divided by 1048576 (2^20); for example, 5242880 gives
        /// 5.0. Returns NaN when there are no channels or that buffer is empty.
        /// </summary>
        public double GetCurrentFileSize()
        {
            double calcFileSize = double.NaN;
            if (_chData.Count > 0 && GetChannelData.Count > 0)
            {
                if (_chData[GetChannelData[0]].m_Buffer0.GetFilsize > 0)
                    calcFileSize = (_chData[GetChannelData[0]].m_Buffer0.GetFilsize / 1048576.0);
            }
            return calcFileSize;
        }
        #endregion Public Methods

        /// <summary>
        /// Binds only the types a trace file's binary entries hold (the packet list and the channel data streams),
        /// whatever version of these assemblies wrote them; any other type stops the load.
        /// </summary>
        private sealed class TraceEntryBinder : SerializationBinder
        {
            /// <summary>
            /// The packet list, its element type, a string list, the stream and its file buffer are
            /// the only types accepted.
            /// </summary>
            private static readonly Type[] TraceTypes = { typeof(List<CClinePktData>), typeof(CClinePktData), typeof(List<string>), typeof(DataStream), typeof(FileBuffer) };

            /// <summary>
            /// A name is accepted when its assembly simple name and its type name, with version
            /// data stripped from both, match one listed type. Anything else throws, and that ends
            /// the load through the callers' catch blocks.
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

            /// <summary>
            /// Removes each ", Version=…", ", Culture=…" and ", PublicKeyToken=…" part, including
            /// inside generic argument brackets. For example, "List`1[[A.B, Asm, Version=x,
            /// Culture=neutral, PublicKeyToken=null]]" becomes "List`1[[A.B, Asm]]", so names match
            /// across builds.
            /// </summary>
            private static string WithoutVersions(string typeName)
            {
                return Regex.Replace(typeName, @", (Version|Culture|PublicKeyToken)=[^,\]]*", "");
            }
        }
    }
}
