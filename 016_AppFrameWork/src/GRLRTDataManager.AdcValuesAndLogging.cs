/*
 * Converts raw 12-bit ADC counts from the chunk stores into real values, and writes captured data
 * out to waveform files and debug CSVs. GetDataChunkIndex finds the chunk that covers a tick with
 * a binary search seeded from m_LastAccessedChunk. The Decode12BitADCValue overloads pick a
 * decoding path from the application type, the read mode and the calibration map, which
 * LoadDefaultCalibration fills. TransferDataToFile first sets each channel's waveform header, then
 * feeds samples from AdcDataStore and HsadcData into the writers, and closes them only when every
 * channel is saved. It then writes QD records and, when logging is enabled, debug CSVs. Two
 * helpers convert between clock ticks and seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows;
using AppFrameWork.RealTimeDataModule;
using Brivatra.Core.FilesManager;
using System.Runtime.CompilerServices;
using CalibLibrary;
using CalibLibrary.Common;


namespace AppFrameWork
{
    public partial class GRLRTDataManager
    {
        /// <summary>
        /// This is an intelligent algorithm to get the data chunk for given tick index
        /// Median serching is implemented and now iteration is the fastest
        /// </summary>
        /// <param name="chunkTickIndex"></param>
        /// <returns></returns>
        private Int32 GetDataChunkIndex(long chunkTickIndex)
        {
            // Returns the index of the chunk whose TimeStamp is at or before chunkTickIndex and
            // whose successor starts after it, assuming AdcDataStore is sorted by TimeStamp.
            // Example with starts 0, 100, 200, 300, tick 150 and last hit 0: low=0, high=3; median
            // 1 gives 150 >= 100, so low=2; median 2 gives 150 < 200 and 150 >= 100, so it returns
            // 1. An empty store makes the indexer throw, and the catch returns -1.
            try
            {
                Int32 lowIndex = 0;
                // highIndex starts at the last valid index. A tick at or after the last chunk's
                // start lies in the last chunk and is returned directly.
                Int32 highIndex = AdcDataStore.Count - 1;
                // Any tick at or after the last chunk's start takes this early exit, so the loop
                // below never has to inspect a chunk past the last one.
                if (!(chunkTickIndex < AdcDataStore[highIndex].TimeStamp))
                {
                    m_LastAccessedChunk = highIndex;
                    return highIndex;
                }
                // improve performance as we will always have a trend on searching a data grow left or right from LastAccessIndex
                if (chunkTickIndex < AdcDataStore[m_LastAccessedChunk].TimeStamp)
                {
                    // The search range is narrowed to one side of the previous hit, so a run of
                    // nearby lookups converges in a few steps.
                    highIndex = m_LastAccessedChunk;
                }
                else
                {
                    lowIndex = m_LastAccessedChunk;
                }

                while (lowIndex <= highIndex)
                {
                    // Integer midpoint, truncated: low 2 and high 3 give 2.
                    Int32 medianIndex = (lowIndex + highIndex) / 2;

                    if (medianIndex > 0)
                    {
                        // The hit test compares against two neighbours at once. The tick must be
                        // before chunk medianIndex and not before chunk medianIndex-1, so the
                        // answer is the chunk just left of the median.
                        if ((chunkTickIndex < AdcDataStore[medianIndex].TimeStamp) && (!(chunkTickIndex < AdcDataStore[medianIndex - 1].TimeStamp)))
                        {
                            // The hit is cached so the next call starts its search from here.
                            m_LastAccessedChunk = medianIndex = medianIndex - 1;
                            return medianIndex;
                        }
                        else if (chunkTickIndex < AdcDataStore[medianIndex].TimeStamp)
                        {
                            // The tick is before this chunk's start, so the answer lies further
                            // left.
                            highIndex = medianIndex - 1;

                        }
                        else
                        {
                            // The tick is at or past this chunk's start, so the answer lies at or
                            // right of medianIndex+1, where the pair test can confirm it.
                            lowIndex = medianIndex + 1;
                        }
                    }
                    else
                    {
                        // Index 0 has no left neighbour, so the pair test can't run here and 0 is
                        // returned whatever the tick is. The cache is moved only when the tick
                        // really falls inside chunk 0, so a tick before the first chunk still
                        // yields 0 but leaves the cache alone.
                        if (!(chunkTickIndex < AdcDataStore[medianIndex].TimeStamp))
                            m_LastAccessedChunk = medianIndex;
                        return medianIndex;
                    }
                }
                // This is reached when the range empties without a hit.
                return -1;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as -1, the same value a miss returns, so
                // callers can't tell the two apart.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.NONE);
                return -1;
            }
        }


        /// <summary>
        /// QD edge detection logic is moved here from WPF
        /// </summary>
        /// <param name="minEdgeInterval"></param>
        /// <param name="channelNumber"></param>
        /// <returns></returns>
        public Dictionary<double, double> GetQdEdgeList(double minEdgeInterval, int channelNumber)
        {
            // Builds a map from time in seconds to decoded QD value for one channel. All samples
            // of a chunk share the chunk's TimeStamp, so after the first sample of a chunk the
            // time gap is 0. For a non-negative minEdgeInterval, at most one point per chunk is
            // added.
            Dictionary<double, double> tmp_DicQdEdge = new Dictionary<double, double>();
            // The bound Count - 1 leaves out the last chunk in QdDataStore.
            for (int j = 0; j < QdDataStore.Count - 1; j++)
            {
                RTDataChunk dChunk = QdDataStore[j];
                if (dChunk.ChannelInfo.ContainsKey(channelNumber))
                {
                    foreach (ushort channel_sample in dChunk.ChannelInfo[channelNumber].Data)
                    {
                        int QD_Data = channel_sample;

                        // The single-sample decoder is called with the QD channel number, so QD
                        // counts go through the same calibration lookup as voltage and current
                        // channels.
                        double qdEdge = Decode12BitADCValue(channelNumber, QD_Data, true);

                        // The chunk's start tick is turned into seconds at 1e-8 s per tick, so a
                        // TimeStamp of 250000000 becomes 2.5 s.
                        double dtimeSec = GetTimeForTicks(dChunk.TimeStamp);
                        // A point is kept when it is the first one or lies strictly more than
                        // minEdgeInterval after the last key enumerated. With a 0.001 s interval,
                        // points at 1.0000 s and 1.0005 s keep only the first.
                        if (tmp_DicQdEdge.Count == 0 || dtimeSec - tmp_DicQdEdge.Keys.Last() > minEdgeInterval)
                            tmp_DicQdEdge.Add(dtimeSec, qdEdge);
                    }
                }
            }
            return tmp_DicQdEdge;
        }


        /// <summary>
        /// HSADC decode function
        /// Added support for C2 Decode, Manaully implement gradients and offsets hsadc addition for C2 post silicon
        /// Literal values been used refine them further
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="sampleValue"></param>
        /// <returns></returns>
        public List<double> Decode12BitADCValue(int channel, List<UInt16> sampleValue, bool bwithabs = true)
        {
            // Decodes each count in order with the single-value overload, so the result has the
            // same length and order as sampleValue, and an empty input gives an empty list.
            List<double> lActualValues = new List<double>();
            for (int i = 0; i < sampleValue.Count; i++)
            {
                lActualValues.Add(Decode12BitADCValue(channel, sampleValue[i], bwithabs));
            }
            return lActualValues;
        }

        /// <summary>
        /// Returns 0 when the calibration map is null or has no entry for the channel. Otherwise
        /// the result depends on the application type, then on the channel, then on the read mode.
        /// The bwithABS argument is not read here; for C2, channels 0 and 9 are made absolute
        /// regardless of it.
        /// </summary>
        public double Decode12BitADCValue(int channel, int sampleValue, bool bwithABS = true)
        {
            double sampleActualValue = 0;
            CalibrationData calibInfo = null;

            // For C2 only, two channel numbers are redirected before the calibration lookup when
            // their flags are set: 8 becomes 15 and 3 becomes 18. The lookup and every branch
            // below then use the redirected number.
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                if (channel == 8 && bIsChIndex_8_For_Functional)
                {
                    channel = 15;
                }
                else if (channel == 3 && FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl)
                    channel = 18;
            }


            if (m_CalibrationData != null)
            {
                if (m_CalibrationData.ContainsKey((LSADC_Channel)channel))
                {
                    calibInfo = m_CalibrationData[(LSADC_Channel)channel];
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                    {
                        // Because this constant is false, channel 40 under C2 takes the plain
                        // gradient and offset formula below, not the piecewise table.
                        const bool bC2ApproachWithOffsets = false; // this is because currently device not returning offsets;

                        if (channel == 40 && bC2ApproachWithOffsets)
                        {
                            List<ADCSlopeInfo> offsetgradients = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.HSADC_CCLine].MultipleOffsetGrad;
                            // The piecewise table is searched for the band with dMinAdcCount <
                            // sample <= dMaxAdcCount. A sample on a band's lower edge falls into
                            // the band below it.
                            ADCSlopeInfo correctOffsetgrad = offsetgradients.Find(x => (sampleValue > x.dMinAdcCount && sampleValue <= x.dMaxAdcCount));
                            if (correctOffsetgrad != null)
                            {
                                // Piecewise linear inverse: for example, offset 100 and gradient 4
                                // turn a sample of 500 into (500-100)/4 = 100.
                                sampleActualValue = (sampleValue - correctOffsetgrad.dOffset) / correctOffsetgrad.dGradient;
                            }
                            else
                            {
                                // When no band matches, only a warning is logged and
                                // sampleActualValue stays at 0.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "WARNING : Gradient and offset mismatch for HSADC data " + sampleValue.ToString(), DebLogIdentifier.NONE);
                            }
                        }
                        else
                        {
                            // Under C2, channels 0 and 9 get the magnitude of the decoded value;
                            // every other channel keeps its sign.
                            if ((channel == 0 || channel == 9))
                                sampleActualValue = Math.Abs((sampleValue / calibInfo.Gradient) - calibInfo.ConstantOffset);
                            else
                            {
                                // Linear decode: the count is divided by the gradient and the
                                // offset is subtracted. With gradient 2 and offset 10, a count of
                                // 100 gives 100/2 - 10 = 40.
                                sampleActualValue = (sampleValue / calibInfo.Gradient) - calibInfo.ConstantOffset;
                            }
                        }
                    }
                    else
                    {
                        // In VDPWR read mode the calibration entry only gates entry. The value
                        // comes from the VDPWR2 decoder with the channel translated to its
                        // base-board id.
                        if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR)
                        {
                            sampleActualValue = VDPWR2ADCDecoderManager.Instance.QuickDecode(ConvertLSADC_To_VDPWR20Channel(channel), sampleValue);
                        }
                        else
                        {
                            //added for C2 Gen2 
                            if (FWAppObj.FWHost.IsGen2DefGradOffVal)
                            {
                                // With Gen2 default gradients and offsets, the conversion is
                                // handed to ConvertADCToActual for the (possibly redirected)
                                // channel.
                                sampleActualValue = ConvertADCToActual((LSADC_Channel)channel, sampleValue);
                            }
                            else
                            {
                                sampleActualValue = (sampleValue / calibInfo.Gradient) - calibInfo.ConstantOffset;
                            }
                        }
                    }
                }
            }
            else
            {
                // A null map is logged at STATUS level on every sample decoded, and the caller
                // receives 0.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Decode12BitADCValue -->>m_CalibrationData = null", DebLogIdentifier.NONE);
            }
            return sampleActualValue;
        }

        /// <summary>
        /// Maps the six port-A voltage and current channels to their VDPWR2 base-board ids. Every
        /// other channel, including port B, QD and HSADC, maps to INVALID, and that value still
        /// reaches QuickDecode.
        /// </summary>
        private VDPWR2_BaseBoardChannels ConvertLSADC_To_VDPWR20Channel(int channelNumber)
        {
            switch ((LSADC_Channel)channelNumber)
            {
                case LSADC_Channel.PORTA_VBUS_VOLTAGE:
                    return VDPWR2_BaseBoardChannels.VBUS_VOLT;
                case LSADC_Channel.PORTA_VBUS_CURRENT:
                    return VDPWR2_BaseBoardChannels.VBUS_AMP;

                case LSADC_Channel.PORTA_CC1_VOLTAGE:
                    return VDPWR2_BaseBoardChannels.CC1_VOLT;

                case LSADC_Channel.PORTA_CC1_CURRENT:
                    return VDPWR2_BaseBoardChannels.CC1_AMP;

                case LSADC_Channel.PORTA_CC2_VOLTAGE:
                    return VDPWR2_BaseBoardChannels.CC2_VOLT;

                case LSADC_Channel.PORTA_CC2_CURRENT:
                    return VDPWR2_BaseBoardChannels.CC2_AMP;
                default:
                    return VDPWR2_BaseBoardChannels.INVALID;
            }
        }

        /// <summary>
        /// Works only for volatge & current no use for QDs
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="sampleValue"></param>
        /// <returns></returns>
        public double Decode12BitADCValue_withoutAbs(int channel, int sampleValue)
        {
            // Unlike Decode12BitADCValue, this version does not check m_CalibrationData for null,
            // so a null map throws here. It also applies no C2 channel redirect and never takes an
            // absolute value. A channel missing from the map returns 0.
            double sampleActualValue = 0;
            CalibrationData calibInfo = null;
            if (m_CalibrationData.ContainsKey((LSADC_Channel)channel))
            {
                calibInfo = m_CalibrationData[(LSADC_Channel)channel];
                //added for C2 Gen2 
                if (FWAppObj.FWHost.ApplicationType == AppType.C2Gen2)
                {
                    if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR)
                    {
                        sampleActualValue = VDPWR2ADCDecoderManager.Instance.QuickDecode(ConvertLSADC_To_VDPWR20Channel(channel), sampleValue);
                    }
                    else
                    {
                        //added for C2 Gen2 
                        if (FWAppObj.FWHost.IsGen2DefGradOffVal)
                        {
                            sampleActualValue = ConvertADCToActual((LSADC_Channel)channel, sampleValue);
                        }
                        else
                        {
                            sampleActualValue = (sampleValue / calibInfo.Gradient) - calibInfo.ConstantOffset;
                        }
                    }
                }
                else
                {
                    calibInfo = m_CalibrationData[(LSADC_Channel)channel];
                    // Same linear decode as the Gen2 fallback: a count of 300 with gradient 3 and
                    // offset 20 gives 80.
                    sampleActualValue = (sampleValue / calibInfo.Gradient) - calibInfo.ConstantOffset;

                }
            }

            return sampleActualValue;
        }

        private void LoadDefaultCalibration()
        {
            try
            {
                // Rebuilds the map from scratch, so any calibration loaded earlier is replaced.
                // Dictionary.Add throws on a repeated channel, and the catch then leaves a map
                // holding only the entries added before the throw.
                this.m_CalibrationData = new Dictionary<LSADC_Channel, CalibrationData>();
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_VBUS_CURRENT, new CalibrationData(LSADC_Channel.PORTA_VBUS_CURRENT, -8.15867158671587, -271));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_CC2_CURRENT, new CalibrationData(LSADC_Channel.PORTA_CC2_CURRENT, -4.32717678100264, -505.333333333333));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_CC1_CURRENT, new CalibrationData(LSADC_Channel.PORTA_CC1_CURRENT, -4.0884900990099, -538.666666666667));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_VBUS_VOLTAGE, new CalibrationData(LSADC_Channel.PORTA_VBUS_VOLTAGE, -0.0215827338129504, 146.315789473684));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_CC2_VOLTAGE, new CalibrationData(LSADC_Channel.PORTA_CC2_VOLTAGE, -0.152091254752852, 526));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_CC1_VOLTAGE, new CalibrationData(LSADC_Channel.PORTA_CC1_VOLTAGE, 0.0396525679758306, 529.6));
                // Entries built with 0.0 and 0.0 still make ContainsKey succeed, so the decoders
                // take their calibrated branch for these channels.
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_D_PLUS, new CalibrationData(LSADC_Channel.PORTA_D_PLUS, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_D_MINUS, new CalibrationData(LSADC_Channel.PORTA_D_MINUS, 0.0, 0.0));
                // Port B
                this.m_CalibrationData.Add(LSADC_Channel.PortB_VBUS_CURRENT, new CalibrationData(LSADC_Channel.PortB_VBUS_CURRENT, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PortB_CC2_CURRENT, new CalibrationData(LSADC_Channel.PortB_CC2_CURRENT, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PortB_CC1_CURRENT, new CalibrationData(LSADC_Channel.PortB_CC1_CURRENT, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PortB_VBUS_VOLTAGE, new CalibrationData(LSADC_Channel.PortB_VBUS_VOLTAGE, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PortB_CC2_VOLTAGE, new CalibrationData(LSADC_Channel.PortB_CC2_VOLTAGE, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PortB_CC1_VOLTAGE, new CalibrationData(LSADC_Channel.PortB_CC1_VOLTAGE, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PortB_RES, new CalibrationData(LSADC_Channel.PortB_RES, 0.0, 0.0));
                // Customer vbus
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_VBUS_VOLTAGE_CUST, new CalibrationData(LSADC_Channel.PORTA_VBUS_VOLTAGE_CUST, 0.0, 0.0));
                //Port AUX
                this.m_CalibrationData.Add(LSADC_Channel.P3_CH1, new CalibrationData(LSADC_Channel.P3_CH1, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.P3_CH2, new CalibrationData(LSADC_Channel.P3_CH2, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.P3_CH3, new CalibrationData(LSADC_Channel.P3_CH3, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.P3_CH4, new CalibrationData(LSADC_Channel.P3_CH4, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.P3_CH5, new CalibrationData(LSADC_Channel.P3_CH5, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.P3_CH6, new CalibrationData(LSADC_Channel.P3_CH6, 0.0, 0.0));

                // new port added
                this.m_CalibrationData.Add(LSADC_Channel.HSADC_CCLine, new CalibrationData(LSADC_Channel.HSADC_CCLine, -543, -4.16574585635359));
                this.m_CalibrationData.Add(LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE, new CalibrationData(LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE, 0.0, 0.0));
                this.m_CalibrationData.Add(LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE, new CalibrationData(LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE, 0.0, 0.0));
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller gets no sign that the map is incomplete.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, " GRLRTDataManager: LoadDefaultCalibration() -" + ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public void LogRTData()
        {
            try
            {
                // The timestamp text has slashes, colons and spaces replaced with underscores so
                // it can form part of a file name. The exact text depends on the current culture's
                // date format.
                string time = DateTime.Now.ToString();
                time = time.Replace("/", "_");
                time = time.Replace(":", "_");
                time = time.Replace(" ", "_");
                // The second argument false truncates any existing file of the same name.
                m_DebugLog = new StreamWriter(@"C:\BRIVATRA\AppData\RTDebug" + time + ".csv", false);
                string strData = "";
                if (m_DebugData != null)
                {

                    // Writes one CSV row per debug entry. A row holds the time index, the packet
                    // type and description (or two empty fields), the chunk's valid sample count,
                    // and for each channel the decoded and raw first sample with the channel's
                    // sample count.
                    foreach (long timeindex in m_DebugData.Keys)
                    {
                        strData = "";
                        DebugData dData = m_DebugData[timeindex];
                        strData = strData + timeindex.ToString() + ",";
                        if (dData.m_CCLinePkt != null)
                        {
                            CClinePktData ccData = dData.m_CCLinePkt;
                            strData = strData + ccData.PktType + "," + ccData.Description + ",";
                        }
                        else
                        {
                            strData += ",,";
                        }
                        if (dData.m_DataChunk != null)
                        {
                            RTDataChunk dChunk = dData.m_DataChunk;
                            var SampleCount = dChunk.ValidSampleCount;
                            strData = strData + SampleCount.ToString() + ",";
                            foreach (int channelIndex in dChunk.ChannelInfo.Keys)
                            {
                                // Only the first sample of each channel is logged. A channel with
                                // an empty Data list throws here, and the exception is caught and
                                // logged by the outer handler.
                                double data = dChunk.ChannelInfo[channelIndex].Data[0];
                                int channelSamples = dChunk.ChannelInfo[channelIndex].Data.Count;
                                double dValue = Decode12BitADCValue(channelIndex, dChunk.ChannelInfo[channelIndex].Data[0]);
                                strData = strData + "CH" + channelIndex.ToString() + "- Decoded Value" + dValue.ToString() + ", 12Bit Value " + data.ToString() + ",SC-" + channelSamples.ToString() + ",";
                            }

                        }
                        else
                        {
                        }

                        m_DebugLog.WriteLine(strData);
                    }
                    strData = "";
                    m_DebugLog.WriteLine(Environment.NewLine + " QD Data :" + Environment.NewLine);
                    foreach (RTDataChunk dChunk in this.QdDataStore)
                    {
                        foreach (int channelIndex in dChunk.ChannelInfo.Keys)
                        {
                            // Each QD row pairs the chunk's start tick with the first sample of
                            // that channel. The rows are collected into one string and written in
                            // a single call.
                            strData = strData + "CH - " + channelIndex.ToString() + "," + dChunk.TimeStamp.ToString() + "," + dChunk.ChannelInfo[channelIndex].Data.First().ToString() + Environment.NewLine;
                        }
                    }
                    m_DebugLog.WriteLine(strData);
                    m_DebugLog.WriteLine(Environment.NewLine + " HSADC Data :" + Environment.NewLine);
                    if (HsadcData != null)
                    {
                        strData = "";
                        // HsadcData is locked while it is enumerated, so another holder of the
                        // same lock can't change it mid-dump.
                        lock (HsadcData)
                        {
                            foreach (int CHNo in HsadcData.ChannelInfo.Keys)
                            {
                                double dValue = 0.0;
                                if (CHNo == 0)
                                {
                                    int quartz = HsadcData.ChannelInfo[CHNo].Data.Count;
                                    List<UInt16> LstQuartz = HsadcData.ChannelInfo[CHNo].Data;
                                    RTChannelData chData = null;
                                    this.HsadcData.ChannelInfo.TryGetValue(CHNo, out chData);
                                    if (chData != null)
                                    {
                                        // Channel 0 of the HSADC buffer is decoded as LSADC
                                        // channel 40, so it uses that channel's calibration entry.
                                        int LSADC_Ch = 40;
                                        m_DebugLog.WriteLine(string.Format("{0}", LSADC_Channel.HSADC_CCLine.DeclaredName()));
                                        for (int j = 0; j < chData.Data.Count; j++)
                                        {
                                            dValue = Decode12BitADCValue(LSADC_Ch, chData.Data[j]);
                                            m_DebugLog.WriteLine(string.Format("{0}", dValue));
                                        }
                                    }
                                    // Only channel 0 is dumped; the loop exits after handling it.
                                    break;
                                }
                            }

                        }
                    }

                    // Channel Sample Count
                    strData = "";
                    m_DebugLog.WriteLine(strData);
                    foreach (int channelNo in m_ChannelSampleCount.Keys)
                    {
                        m_DebugLog.WriteLine("Channel " + channelNo.ToString() + ",Sample Count " + m_ChannelSampleCount[channelNo].ToString());
                    }
                    // The writer is closed only at the end of the block that runs when m_DebugData
                    // is non-null.
                    m_DebugLog.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - LogRTData(): " + ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        public void LogRawData()
        {
            // Same underscore scheme as LogRTData, but with append mode (true), so calls that
            // produce the same name add to one file.
            string time = DateTime.Now.ToString();
            time = time.Replace("/", "_");
            time = time.Replace(":", "_");
            time = time.Replace(" ", "_");
            m_DebugLog = new StreamWriter(@"C:\BRIVATRA\AppData\RawDataLog" + time + ".csv", true);
            string strData = "";
            // Each raw packet is written as one line of comma-separated byte values. There is no
            // try/catch here, so I/O errors reach the caller; TransferDataToFile catches them.
            foreach (List<byte> RawData in DebugData.m_RawData)
            {
                strData += string.Join(",", RawData);
                strData += Environment.NewLine;
            }
            m_DebugLog.WriteLine(strData);
            m_DebugLog.Close();
        }

        private double ComputeSampleRateTicksForChannel(int LastChunkIndex, int channel)
        {
            // Returns ticks per sample, found by dividing the time between the first and last
            // chunk starts by the samples counted in the chunks before the last. Example: chunks
            // at 0, 100 and 200 ticks with 50 samples each and LastChunkIndex 3 count 100 samples
            // over 200 ticks, giving 2 ticks per sample.
            double dSampleRateTicks = 0;
            try
            {
                int numberOfSamples = 0;

                // The bound LastChunkIndex - 1 skips the last chunk, because the time span ends at
                // that chunk's start, not its end.
                for (int i = 0; i < LastChunkIndex - 1; i++)
                {
                    RTDataChunk dChunk = AdcDataStore[i];
                    if (m_DictBrivatraWmfSignalData.ContainsKey(channel))
                    {
                        RTChannelData data = dChunk.ChannelInfo[channel];
                        numberOfSamples = numberOfSamples + data.Data.Count;
                    }
                }
                double startTick = AdcDataStore.First().TimeStamp;
                double endTick = AdcDataStore.Last().TimeStamp;
                // This is floating-point division, so zero samples give Infinity or NaN, not an
                // exception. On an exception the method returns 0.
                dSampleRateTicks = ((endTick - startTick) / numberOfSamples);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Sample rate: " + dSampleRateTicks.ToString("##.#####") + "StartTime :" + startTick.ToString("#0.#####") + "stopTime: " + endTick.ToString("#0.####") + "channel No:" + channel.ToString() + "last chunk Index :" + LastChunkIndex.ToString(), DebLogIdentifier.NONE);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - ComputeSampleRateTicksForChannel(): " + ex.ToString(), DebLogIdentifier.NONE);
            }
            return dSampleRateTicks;
        }

        public void TransferDataToFile(String fileName, LSADC_Channel chToSave = LSADC_Channel.NONE)
        {
            try
            {
                // Taken once, so chunks appended to AdcDataStore while this runs are not written.
                int LastChunkIndex = AdcDataStore.Count;
                Dictionary<int, int> PointswrittenForchannel = new Dictionary<int, int>();
                // The first pass prepares the header of each selected channel (sample rate, start
                // and stop tick, calibration) before any point is added by the second pass.
                foreach (int ch in m_DictBrivatraWmfSignalData.Keys)
                {
                    if (chToSave == LSADC_Channel.NONE || ((int)chToSave) == ch)
                    {
                        if (ch != (int)LSADC_Channel.HSADC_CCLine)
                        {
                            if (AdcDataStore.Count > 0)
                            {

                                m_DictBrivatraWmfSignalData[ch].ADCSampleRateTicks = ComputeSampleRateTicksForChannel(LastChunkIndex, ch);
                                m_DictBrivatraWmfSignalData[ch].m_StartTickIndex = AdcDataStore.First().TimeStamp;
                                // The stop tick extends past the last chunk's start by its valid
                                // samples: start 1000, 2 ticks per sample and 50 valid samples
                                // give 1100.
                                m_DictBrivatraWmfSignalData[ch].m_StopTickIndex = AdcDataStore.Last().TimeStamp + (AdcDataStore.Last().TicksPerSample * AdcDataStore.Last().ValidSampleCount);
                            }
                        }
                        else
                        {
                            m_DictBrivatraWmfSignalData[ch].m_StartTickIndex = HsadcData.TimeStamp;
                            // The HSADC channel gets a fixed rate of 2 ticks per sample and starts
                            // at the HSADC buffer's TimeStamp, independent of AdcDataStore.
                            m_DictBrivatraWmfSignalData[ch].ADCSampleRateTicks = 2;
                        }


                        if (ChannelCalibrationInfo.ContainsKey((LSADC_Channel)ch))
                        {
                            CalibrationData calibdataForCh = ChannelCalibrationInfo[(LSADC_Channel)ch];
                            // The waveform header stores the offset, then the gradient, then
                            // CableComponsation, which is the order AddCalibrationData takes.
                            m_DictBrivatraWmfSignalData[ch].m_WfmHeader.AddCalibrationData(ch, calibdataForCh.ConstantOffset, calibdataForCh.Gradient, CableComponsation);

                            string strLg = String.Format("{0}: {1}, {2}, {3} , {4}", ch.ToString(), ch, calibdataForCh.ConstantOffset, calibdataForCh.Gradient, CableComponsation);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Save capture file - " + strLg, DebLogIdentifier.TraceFile);
                        }
                    }
                }
                // The second pass streams the raw counts of each selected channel in chunk order,
                // so each writer receives its samples in time order.
                for (int j = 0; j < LastChunkIndex; j++)
                {
                    RTDataChunk dChunk = AdcDataStore[j];
                    foreach (int channelIndex in dChunk.ChannelInfo.Keys)
                    {
                        if (m_DictBrivatraWmfSignalData.ContainsKey(channelIndex) && (chToSave == LSADC_Channel.NONE || ((int)chToSave) == channelIndex))
                        {
                            RTChannelData tmpRtData = dChunk.ChannelInfo[channelIndex];

                            for (int k = 0; k < tmpRtData.Data.Count; k++)
                            {
                                m_DictBrivatraWmfSignalData[channelIndex].AddPoints(tmpRtData.Data[k], -1);
                            }
                        }
                    }
                }
                if (m_DictBrivatraWmfSignalData.ContainsKey((int)LSADC_Channel.HSADC_CCLine) && (chToSave == LSADC_Channel.NONE || chToSave == LSADC_Channel.HSADC_CCLine))
                {
                    // HSADC samples come only from channel 0 of HsadcData and are written under
                    // the HSADC_CCLine channel.
                    if (HsadcData.ChannelInfo.Count > 0)
                    {
                        int indexHsadc = 0;
                        if (HsadcData.ChannelInfo.ContainsKey(indexHsadc))
                        {
                            for (int k = 0; k < HsadcData.ChannelInfo[indexHsadc].Data.Count; k++)
                            {
                                m_DictBrivatraWmfSignalData[(int)LSADC_Channel.HSADC_CCLine].AddPoints(HsadcData.ChannelInfo[indexHsadc].Data[k], -1);
                            }

                        }
                    }
                    // When only HSADC is saved, it is written out with SaveHSADCInFile, then the
                    // buffer is cleared with Reset or replaced if it is empty or null, so the next
                    // capture starts fresh.
                    if (chToSave == LSADC_Channel.HSADC_CCLine)
                    {
                        SaveHSADCInFile(fileName);
                        if (HsadcData != null && HsadcData.ChannelInfo.Count > 0)
                            HsadcData.Reset();
                        else
                        {
                            HsadcData = new RTDataChunk(0, 4000, 0);
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "End of Reset all RTDataChunk", DebLogIdentifier.NONE);
                    }
                }
                // Writers are closed only when every channel was requested. A single-channel save
                // leaves the other writers open.
                if (chToSave == LSADC_Channel.NONE)
                {
                    foreach (int ch in m_DictBrivatraWmfSignalData.Keys)
                    {
                        m_DictBrivatraWmfSignalData[ch].CloseWriteFile();
                    }
                }
                if (QdDataStore.Count > 0)
                {
                    // QD data is written on every call while QdDataStore has chunks, whatever
                    // channel was requested.
                    WriteQDdatatoFile();
                }
                if (m_LogEnabled)
                {
                    // LogRTData runs first and LogRawData second. Each opens its own file through
                    // m_DebugLog.
                    LogRTData();
                    LogRawData();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - TransferDataToFile(): " + ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        public void TransferDataToFile_HSADC_Only()
        {
            try
            {
                // The same steps as the HSADC path of TransferDataToFile, limited to HSADC_CCLine.
                // The header is set, channel 0's samples are appended, the buffer is always
                // replaced, and only that channel's writer is closed.
                Dictionary<int, int> PointswrittenForchannel = new Dictionary<int, int>();
                if (m_DictBrivatraWmfSignalData != null)
                {
                    foreach (int ch in m_DictBrivatraWmfSignalData.Keys)
                    {
                        if (ch == (int)LSADC_Channel.HSADC_CCLine)
                        {
                            // If HsadcData is null this dereference throws, and the catch below
                            // logs the failure.
                            m_DictBrivatraWmfSignalData[ch].m_StartTickIndex = HsadcData.TimeStamp;
                            m_DictBrivatraWmfSignalData[ch].ADCSampleRateTicks = 2;
                            if (ChannelCalibrationInfo.ContainsKey((LSADC_Channel)ch))
                            {
                                CalibrationData calibdataForCh = ChannelCalibrationInfo[(LSADC_Channel)ch];
                                m_DictBrivatraWmfSignalData[ch].m_WfmHeader.AddCalibrationData(ch, calibdataForCh.ConstantOffset, calibdataForCh.Gradient, CableComponsation);
                            }
                            break;
                        }
                    }
                    if (m_DictBrivatraWmfSignalData.ContainsKey((int)LSADC_Channel.HSADC_CCLine))
                    {
                        if (HsadcData.ChannelInfo.Count > 0)
                        {
                            int indexHsadc = 0;
                            if (HsadcData.ChannelInfo.ContainsKey(indexHsadc))
                            {
                                for (int k = 0; k < HsadcData.ChannelInfo[indexHsadc].Data.Count; k++)
                                {
                                    m_DictBrivatraWmfSignalData[(int)LSADC_Channel.HSADC_CCLine].AddPoints(HsadcData.ChannelInfo[indexHsadc].Data[k], -1);
                                }

                            }
                        }
                        // The buffer is replaced even when it held no samples, so every call
                        // leaves an empty buffer behind.
                        HsadcData = new RTDataChunk(0, 4000, 0);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "End of Reset all RTDataChunk", DebLogIdentifier.NONE);
                    }
                    foreach (int ch in m_DictBrivatraWmfSignalData.Keys)
                    {
                        if (ch == (int)LSADC_Channel.HSADC_CCLine)
                        {
                            m_DictBrivatraWmfSignalData[ch].CloseWriteFile();
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - TransferDataToFile_HSADC_Only(): " + ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        private void WriteQDdatatoFile()
        {
            // Builds one ushort stream per QD channel that has a writer. Each chunk that contains
            // the channel adds four words of timestamp and then, when present, one word of its
            // first sample. A full record is therefore 5 words, or 4 when the channel's data list
            // is empty.
            Dictionary<int, List<ushort>> DicRawQdData = GetQDfiles();
            for (int j = 0; j < QdDataStore.Count; j++)
            {
                RTDataChunk dChunk = QdDataStore[j];
                foreach (Int32 channelIndex in dChunk.ChannelInfo.Keys)
                {
                    // Channels that appear in chunks but have no QD writer are skipped.
                    if (DicRawQdData.ContainsKey(channelIndex))
                    {
                        DicRawQdData[channelIndex].AddRange(GetQDtimestamp(dChunk.TimeStamp, true));
                        RTChannelData tmpRtData = dChunk.ChannelInfo[channelIndex];
                        if (tmpRtData.Data.Count > 0)
                        {
                            DicRawQdData[channelIndex].AddRange(GetQDtimestamp(tmpRtData.Data[0], false));
                        }
                    }
                }
            }
            // Each channel's whole stream is written in one WriteData call, then every QD writer
            // is closed, including those that received no data.
            foreach (KeyValuePair<int, List<ushort>> kPair in DicRawQdData)
            {
                foreach (KeyValuePair<int, BRIVATRAWfm> kData in m_DictBrivatraWmfQDSignalData)
                {
                    if (kData.Key == kPair.Key)
                        kData.Value.WriteData(kPair.Value.ToArray(), 0, 0, -1);
                }
            }
            foreach (int ch in m_DictBrivatraWmfQDSignalData.Keys)
            {
                m_DictBrivatraWmfQDSignalData[ch].CloseWriteFile();
            }
        }

        private Dictionary<int, List<ushort>> GetQDfiles()
        {
            Dictionary<int, List<ushort>> DicRawQdData = new Dictionary<int, List<ushort>>();
            foreach (KeyValuePair<Int32, BRIVATRAWfm> kPair in m_DictBrivatraWmfQDSignalData)
            {
                DicRawQdData.Add(kPair.Key, new List<ushort>());
            }
            return DicRawQdData;
        }

        /// <summary>
        /// Splits a value into 16-bit words, lowest word first. For a timestamp, 0x0001000200030004
        /// becomes [0x0004, 0x0003, 0x0002, 0x0001]. Otherwise only the low 16 bits are kept, so
        /// 0x12345 becomes [0x2345].
        /// </summary>
        private ushort[] GetQDtimestamp(long lData, bool isTimestamp)
        {
            ushort[] arrData = null;
            if (isTimestamp)
            {
                arrData = new ushort[4];
                arrData[0] = (ushort)(lData & 0xFFFF);
                arrData[1] = (ushort)((lData >> 16) & 0xFFFF);
                arrData[2] = (ushort)((lData >> 32) & 0xFFFF);
                arrData[3] = (ushort)((lData >> 48) & 0xFFFF);
            }
            else
            {
                arrData = new ushort[1];
                arrData[0] = (ushort)(lData & 0xFFFF);
            }
            return arrData;

        }


        public long GetTicksForTime(double timeInSeconds)
        {
            Int64 ticks = 0;
            // The cast truncates toward zero: with m_ClkTickTimeSec of 1e-8, 0.0000000259 s
            // becomes 2 ticks. GetTimeForTicks always uses a fixed 1e-8 s per tick, so the two
            // round-trip only when m_ClkTickTimeSec matches it.
            ticks = (Int64)(timeInSeconds / m_ClkTickTimeSec);
            return ticks;
        }
        /// <summary>
        /// Tick counts held as double (edge positions) are cut to whole ticks.
        /// </summary>
        public double GetTimeForTicks(double ticks)
        {
            // The cast truncates toward zero, so 2.9 ticks becomes 2 ticks, or 2e-8 s, and -2.9
            // becomes -2.
            return GetTimeForTicks((long)ticks);
        }

        public double GetTimeForTicks(long ticks)
        {
            double timeinsec = 0;
            // Example: 150000000 ticks times 1e-8 gives 1.5 s.
            timeinsec = ticks * 1e-08;// clock count(ticks)*10ns
            return timeinsec;
        }

    }
}
