/*
 * Builds CSV reports from the ADC recording held in the framework's RTDataManager. One method
 * writes a per-test-case summary of channels, sample counts, time span, per-channel sample rates
 * and VBUS voltage and current ranges. Another writes decoded VBUS voltage and current rows across
 * numbered files and uses CreateNewDetailedCsv to start each part. Both read the same shared
 * AdcDataStore and send any exception to the debug logger instead of passing it on. The file also
 * holds a pass/fail/NE/NA counter type and a type that measures a report run folder's size in
 * megabytes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using AppFrameWork;
using System.IO;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// writes the summary of the recording into csv
        /// </summary>
        /// <param name="filenameLoc"></param>
        /// <param name="packetLogFileName"></param>
        public void WriteAdcConfigurationSummaryIntoCSV(string filenameLoc, string packetLogFileName)
        {
            // Any exception, including a failed file write, is caught at the end and logged, so
            // the caller gets no failure signal.
            try
            {
                // For example, "run1" gives "run1_AdcConfigurationSummary.csv" inside filenameLoc.
                string csvFileName = $"{packetLogFileName}_AdcConfigurationSummary.csv";
                string csvFilePath = Path.Combine(filenameLoc, csvFileName);

                // The path does not depend on the test case, so each selected case rewrites the
                // same file.
                foreach (var vTc in ModuleHelper.TestCaseList)
                {
                    if (vTc.IsSelected)
                    {
                        // The store belongs to RTDataManager as a whole and is not filtered by
                        // test case.
                        var adcDataStore = FWAppObj.FWHost.RTDataManager.AdcDataStore;
                        // Returning here leaves the loop entirely, so no summary is written for
                        // any case.
                        if (adcDataStore == null || adcDataStore.Count == 0)
                        {
                            // nothing recorded
                            return;
                        }
                        // subsampling
                        int subSamplingRatio = FWAppObj.FWHost.RTDataManager.SubSamplingRatioHSADC;
                        //1. Channel count and names
                        // collect distinct channel IDs across all chunks
                        var allChannelIds = adcDataStore
                            .Where(x => x != null && x.ChannelInfo != null)
                            .SelectMany(x => x.ChannelInfo)
                            .Select(kvp => kvp.Key)
                            .Distinct()
                            .ToList();

                        // Channel IDs are made distinct across chunks, so a channel that appears
                        // in only some chunks counts once.
                        int channelCount = allChannelIds.Count;
                        // Convert enum channel IDs into friendly names
                        var channelNames = allChannelIds
                            .Select(id => ((AppFrameWork.LSADC_Channel)id).DeclaredName())
                            .ToList();

                        //2. Total sample count across all chunks/channels
                        int totalSamples = adcDataStore
                            .Where(x => x != null)
                            .Sum(x => x.ValidSampleCount);

                        //3. Start/End times (assuming chunk.TimeStamp is ticks)
                        long minTicks = adcDataStore.Where(x => x != null).Min(x => x.TimeStamp);
                        // The span runs from the first chunk's timestamp to the last chunk's
                        // timestamp, so the samples inside the last chunk fall after the stop
                        // time.
                        long maxTicks = adcDataStore.Where(x => x != null).Max(x => x.TimeStamp);

                        // Convert from ticks to seconds
                        double startTimeSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(minTicks);
                        // A recording with only one chunk, or with equal timestamps, gives a start
                        // equal to the stop and a duration of zero.
                        double stopTimeSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(maxTicks);

                        double duration = stopTimeSec - startTimeSec;

                        // Each channel's rate is its sample count summed over all chunks, divided
                        // by the whole duration. For example, 10,000 samples over 2.0 s give
                        // 5000.00 Hz and an interval of 0.0002 s.
                        var sampleRates = adcDataStore
                            .Where(x => x?.ChannelInfo != null)
                            .SelectMany(x => x.ChannelInfo) // Flatten all channel info from all chunks
                            .GroupBy(kvp => kvp.Key) // Group by channel ID
                            .Select(g =>
                            {
                                // Per-channel counts come from Data.Count, while the total above
                                // uses each chunk's ValidSampleCount, so the two figures need not
                                // agree.
                                int channelId = g.Key;

                                // Count valid samples across all chunks for this channel
                                int channelSamples = g
                                    .Where(k => k.Value?.Data != null)
                                    .Sum(k => k.Value.Data.Count);

                                // A zero duration gives a rate of 0 rather than a division by
                                // zero.
                                double sampleRateHz = duration > 0 ? channelSamples / duration : 0;

                                return new
                                {
                                    ChannelId = channelId,
                                    ChannelName = ((AppFrameWork.LSADC_Channel)channelId).DeclaredName(),
                                    TotalSamples = channelSamples,
                                    SampleRateHz = sampleRateHz,
                                    SamplingInterval = 1/sampleRateHz
                                };
                            })
                            .ToList();

                        // These start at zero and are filled through the ref parameters of the
                        // helper call below.
                        double vbusVoltageMin = 0;
                        double vbusVoltageMax = 0;
                        double vbusCurrentMin = 0;
                        double vbusCurrentMax = 0;
                        // The start time is passed along with the store, so the helper can relate
                        // samples to the recording's start.
                        ModuleHelper.GetVbusVoltageAndCurrent(adcDataStore, startTimeSec, ref vbusVoltageMin, ref vbusVoltageMax, ref vbusCurrentMin, ref vbusCurrentMax);

                        //Build the CSV content
                        var sb = new StringBuilder();
                        // The title row comes before the Parameter,Value header and is not a
                        // key/value pair.
                        sb.AppendLine("Configuration Summary of " + vTc.DisplayName);

                        sb.AppendLine("Parameter,Value");
                        sb.AppendLine($"Configured sub-sampling ratio,{subSamplingRatio}");
                        foreach (var ch in sampleRates)
                        {
                            // The rate text is formatted with two decimals. The whole sentence
                            // after the first comma becomes the value cell.
                            sb.AppendLine($"Sample Rate ({ch.ChannelName}=sample count {ch.TotalSamples}),{ch.SampleRateHz:F2} samples per second(Hz) and Sample Interval {ch.SamplingInterval} Seconds(S).");
                        }
                        sb.AppendLine($"Number of channels,{channelCount}");
                        // The names are quoted because joining them with ", " would otherwise
                        // split them into separate CSV cells.
                        sb.AppendLine($"Channel names,\"{string.Join(", ", channelNames)}\"");
                        sb.AppendLine($"Total number of samples,{totalSamples}");
                        sb.AppendLine($"Start time(in seconds),{startTimeSec}");
                        sb.AppendLine($"Stop time(in seconds),{stopTimeSec}");

                        //Any other settings
                        sb.AppendLine($"VBUS voltage(V),min:{vbusVoltageMin}V max:{vbusVoltageMax}V");
                        // The current range comes from the same helper call as the voltage range.
                        sb.AppendLine($"Current(A),min:{vbusCurrentMin}A max:{vbusCurrentMax}A");
                        
                        // Finally, write to CSV
                        File.WriteAllText(csvFilePath, sb.ToString());
                    }
                }
               
                
            }
            catch (Exception ex)
            {
                // The log entry is tagged with this method's name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exceptions, MethodBase.GetCurrentMethod().Name + ": ", ex);
            }
        }

        /// <summary>
        /// Writes one row per paired VBUS voltage and current sample and starts a new numbered file
        /// whenever the current part reaches maxFileSizeBytes, which defaults to 1 MB.
        /// </summary>
        public void ExportRTAdcDataDetailedMultiCsv(string folderPath, string packetLogFileName,long maxFileSizeBytes = 1048576L /*1MB*/)
        {
            try
            {
                var adcDataStore = FWAppObj.FWHost.RTDataManager.AdcDataStore;
                if (adcDataStore == null || adcDataStore.Count == 0)
                    return;

                // We'll open a new CSV file whenever maxFileSizeBytes is exceeded
                int fileIndex = 1;
                // The first part is created before any data is checked, so a file holding only the
                // header remains even when no chunk qualifies.
                StreamWriter writer = CreateNewDetailedCsv(folderPath, fileIndex, packetLogFileName);

                // The counter is not reset on rollover, so the Sample Count column continues
                // across parts.
                long totalSampleCount = 0; // This counts all rows across all files
                // Write the actual ADC data
                var llAdcData = adcDataStore.Where(x => x != null && x.ChannelInfo != null);
                foreach (var chunk in llAdcData)
                {
                    // Include ONLY these channels (3 and 0):
                    if (!chunk.ChannelInfo.ContainsKey(3))
                        continue; // Skip if VBUS ADC channel is missing
                    // A chunk is used only when it has both channel 3 and channel 0.
                    if (!chunk.ChannelInfo.ContainsKey(0))
                        continue; // Skip if current ADC channel is missing
                    {
                        var vBusVolt = chunk.ChannelInfo[3]?.Data;
                        var vBusCurr = chunk.ChannelInfo[0]?.Data;
                        if (vBusVolt == null || vBusCurr == null)
                        {
                            continue; // Skip if either is null
                        }
                        // Samples are paired by index, and only the shorter list's length is used.
                        // With 100 voltage and 98 current samples, 98 rows are written.
                        int chunkCount = Math.Min(vBusVolt.Count, vBusCurr.Count);
                        for (int i = 0; i < chunkCount; i++)
                        {
                            totalSampleCount++;
                            int rawCodeVoltage = Convert.ToInt32(vBusVolt[i]);
                            int rawCodeCurrent = Convert.ToInt32(vBusCurr[i]);
                            //decode adc value here 
                            var dVbusVoltageInVolt = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(3, rawCodeVoltage, true);//Voltage
                            // Each raw code is decoded with the channel ID it came from, 3 for
                            // voltage and 0 for current.
                            var dCC1CurrentInAmp = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, rawCodeCurrent, true);//Current
                            // Convert timestamp from ticks to seconds
                            double timeSeconds = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);

                            // Every row of a chunk carries that chunk's timestamp, because no
                            // per-sample offset is added.
                            string rowVolt = $"{timeSeconds},{dVbusVoltageInVolt},{dCC1CurrentInAmp},{totalSampleCount}";
                            writer.WriteLine(rowVolt);

                            // Check if file size limit is reached
                            if (writer.BaseStream.Length >= maxFileSizeBytes)
                            {
                                // Flush and close the current file
                                writer.Flush();
                                writer.Close();

                                // Increment file index and create a new CSV
                                fileIndex++;
                                // The new part gets its own header row from CreateNewDetailedCsv
                                // before the next data row.
                                writer = CreateNewDetailedCsv(folderPath, fileIndex, packetLogFileName);
                            }
                        }
                    }
                }//end of adc data

                // final flush
                writer.Flush();
                // Closing the last part flushes any rows still buffered since the last rollover.
                writer.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exceptions, MethodBase.GetCurrentMethod().Name + ": ", ex);
            }
        }

        /// <summary>
        /// Create detailed csv
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="fileIndex"></param>
        /// <param name="packetLogFileName"></param>
        /// <returns></returns>
        private StreamWriter CreateNewDetailedCsv(string folderPath, int fileIndex, string packetLogFileName)
        {
            // Example filename: "<log>_ADCExport_1.csv", "<log>_ADCExport_2.csv", etc.
            string fileName = $"{packetLogFileName}_ADCExport_{fileIndex}.csv";
            // For example, log "run1" with index 2 gives "run1_ADCExport_2.csv". An existing file
            // with that name is overwritten.
            string fullPath = Path.Combine(folderPath, fileName);

            // Create/overwrite each new part
            StreamWriter sw = new StreamWriter(fullPath, false, Encoding.UTF8);

            // Write a header
            sw.WriteLine("Time(s),VBUS Voltage(V),VBUS Current(A),Sample Count");

            // The caller owns the returned writer and must close it, as the export method does on
            // each rollover and at the end.
            return sw;
        }

        #region Results Data
        /// <summary>
        /// Holds four result counters that can be set through the constructor, each defaulting to
        /// zero.
        /// </summary>
        public class ResultsData
        {
            public int pass = 0;
            public int fail = 0;
            public int Ne = 0;
            public int Na = 0;
            public ResultsData(int PASS = 0, int FAIL = 0, int NE = 0, int NA = 0)
            {
                this.pass = PASS;
                this.fail = FAIL;
                this.Ne = NE;
                this.Na = NA;
            }
        }
        #endregion
    }

    #region Saved Report Data
    /// <summary>
    /// Describes a saved report run by its parent and run folder paths, together with the run
    /// folder's total size.
    /// </summary>
    public class SavedReportMod
    {
        public string strReportParentLoc = "";
        public string strReportRunsLoc = "";
        public double dSize = 0;

        public SavedReportMod(string parent, string runfolderLoc)
        {
            strReportRunsLoc = runfolderLoc;
            strReportParentLoc = parent;
            dSize = 0;
            // The size is measured only when both paths are non-empty. Only the run folder is
            // measured, and the parent path is just stored.
            if (strReportParentLoc != "" && strReportRunsLoc != "")
            {
                DirectoryInfo runFolder = new DirectoryInfo(strReportRunsLoc);
                dSize = DirSize(runFolder);
                // For example, 5,242,880 bytes become 5.0 MB, and because dSize is a double no
                // fraction is lost.
                dSize = (dSize / (1024 * 1024));//in MegaBytes                
            }
        }

        public long DirSize(DirectoryInfo dir)
        {
            // The size is the sum of the lengths of this folder's files plus the recursive total
            // of every subfolder.
            return dir.GetFiles().Sum(fi => fi.Length) +
                   dir.GetDirectories().Sum(di => DirSize(di));
        }
    }
    #endregion
}
