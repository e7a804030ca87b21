/*
 * Decodes USB Power Delivery messages from a CC line waveform that is loaded from a file path when
 * the object is constructed. Callers then call GetNext_Message repeatedly. Each call resumes at
 * PresentStopIndex, and FindNextBurst_New finds the next burst by scanning for voltage swings,
 * then fills the shared m_EdgeArray with edge crossings from a reference level built by
 * GetEdgeReference. GetNext_Message turns the spacing between edges into a bit list, measures bit
 * interval, data rate and packet voltage extremes, and hands everything to PDClassFactory for
 * protocol decoding. The reference level follows either automatic or user-chosen settings, and an
 * optional eye crossing offset can shift it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NorveVo;
using SelvaDex;
using AppFrameWork;

namespace USB_PDModule
{
    public class USB_PDCCLine
    {
        /// <summary>
        /// Host that supplies the signal factory, the debug logger and the StopRunSequence flag
        /// that the decoding loops poll.
        /// </summary>
        private Host m_Host;
        /// <summary>
        /// Edge crossings of the window being decoded, as positions in samples with a rise/fall
        /// type. FindNextBurst_New and GetNewEdges fill it, GetNext_Message reads it, and
        /// GetNext_Message clears it after a successful decode.
        /// </summary>
        private List<EdgeData> m_EdgeArray = new List<EdgeData>();
        private ISignal m_Signal;
        /// <summary>
        /// Reference level and hysteresis used for the most recent edge search; every search method
        /// overwrites it.
        /// </summary>
        private Edge m_EdgeRef;
        private bool m_DataLatched = false;
        private int m_PrevEdgeIndex;
        private int m_StartOfBurstEdgeIndex = 0;
        private int m_EndofBurstEdgeIndex = 0;
        private double m_AverageBitWidth;
        private double m_AvarageBurstBitWidth = 0;
        /// <summary>
        /// Protocol decoder; GetNext_Message calls Init before every DecodePD_Message.
        /// </summary>
        private PDClassFactory pdClsFctry = null;
        /// <summary>
        /// Used twice: FindNextBurst_New needs more edges than this to accept a burst, and
        /// FindAverageBitInterval starts its sampling at this edge index.
        /// </summary>
        private int minExpectedBitCnt = 50;
        /// <summary>
        /// Upper bound on the edges GetNewEdges asks the signal for in one search.
        /// </summary>
        private int MAX_EDGES;
        private string m_FilePath;

        public string LaneName;

        /// <summary>
        /// Passed to PDClassFactory.Init before each decode.
        /// </summary>
        public bool IsProtDecodeOnly = false;
        /// <summary>
        /// UNKNOWN lets GetEdgeReference use the auto or manual settings. Any other value fixes the
        /// reference at 0.5625 with a 0.1 hysteresis, shifted by the selected offset in
        /// GetEyeCrossPointForCompliance.
        /// </summary>
        public EyeCrossPoint m_EyeCrossPt = EyeCrossPoint.UNKNOWN;                  // If any other setting needs to be forced for Vlow-Vhigh calculation and hence vcenter is changed

        /// <summary>
        /// Sample position of the first edge of the message decoded last.
        /// </summary>
        public double PresentStartIndex = 0;
        /// <summary>
        /// Sample position where the last decoded message is taken to end. The next GetNext_Message
        /// call starts its burst search here, so 0 restarts decoding from the beginning of the
        /// record.
        /// </summary>
        public double PresentStopIndex = 0;

        #region Data Members
        public ISignal Signal
        {
            get { return m_Signal; }
        }
        public double AverageBitWidth
        {
            get { return m_AverageBitWidth; }
            set
            {
                m_AverageBitWidth = value;
            }
        }
        public long RecordLength
        {
            get { return m_Signal.RecordLength; }
        }
        public double TriggerPosition
        {
            get { return m_Signal.TriggerPosition; }
        }
        /// <summary>
        /// Returns the signal's SampleRate value. The class uses this value as time per sample:
        /// GetNext_Message multiplies it by an interval in samples to get seconds, and
        /// FindNextBurst_New divides times by it to get sample counts.
        /// </summary>
        public double SampleInterval
        {
            get { return m_Signal.SampleRate; }
        }
        /// <summary>
        /// Initialize sets this to true once the waveform is read; FindNextBurst also sets it when
        /// a burst reaches the end of the record.
        /// </summary>
        public bool DataLatched
        {
            get
            {
                return m_DataLatched;
            }

            set
            {
                m_DataLatched = value;
            }
        }

        #endregion

        /// <summary>
        /// Reference settings for edge detection. When the auto flag is true, levels come from the
        /// signal. Otherwise RefType.Voltage uses the voltage and hysteresis as absolute values,
        /// and any other type passes them along with the signal high and low.
        /// </summary>
        public bool m_ProCalculateRefTypeAuto;
        public RefType m_PropSlectedReferenceType;
        public double m_PropSelectedRefVoltage;
        public double m_PropSelectedRefHysterisys;


        /// <summary>
        /// Sets the default reference settings (auto mode, 0.5 voltage, 0.1 hysteresis) before
        /// loading. Any exception is logged through the framework host instead of being thrown to
        /// the caller.
        /// </summary>
        public USB_PDCCLine(Host refHost, string filePath, bool isProdDecOnly)
        {
            try
            {
                IsProtDecodeOnly = isProdDecOnly;
                m_Host = refHost;
                PresentStartIndex = 0;
                PresentStopIndex = 0;
                LaneName = "Lane0";
                this.MAX_EDGES = 1000;
                this.m_FilePath = filePath;
                m_ProCalculateRefTypeAuto = true;
                m_PropSlectedReferenceType = RefType.Voltage;
                m_PropSelectedRefVoltage = 0.500;
                m_PropSelectedRefHysterisys = 0.100;
                m_EdgeArray = new List<EdgeData>();
                m_DataLatched = false;
                pdClsFctry = new PDClassFactory();
                // Loads the waveform only after m_Host and m_FilePath are set, because Initialize
                // needs both.
                Initialize();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PDCCLine : USB_PDCCLine() ", ex);
            }
        }

        /// <summary>
        /// Returns false if the factory gives no signal or if reading throws. DataLatched becomes
        /// true only when every step succeeds.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                // The host's signal factory creates the signal object from the capture file path.
                m_Signal = m_Host.SignalClassFactory.GetSignalObject(m_FilePath);
                if (m_Signal == null) return false;

                m_Signal.Name = "CC Line";

                // The samples must be read here, before any burst search calls GetSafeData or
                // FindEdgeCrossings.
                m_Signal.ReadWaveform();

                m_EyeCrossPt = EyeCrossPoint.UNKNOWN; // Reset Eye Crossing Points of the CC Line before any calculation

                m_DataLatched = false;
                if (!IsProtDecodeOnly)
                {
                }
                bool isForced = false;
                if (isForced)
                {
                    m_ProCalculateRefTypeAuto = false;
                    m_PropSelectedRefVoltage = 0.500;
                    m_PropSelectedRefHysterisys = 0.100;
                }
                // Reached only after ReadWaveform returned without throwing.
                m_DataLatched = true;
                return true;
            }
            catch (Exception ex)
            {
                // Matches on the exception type name, so only out-of-memory failures show the
                // restart message box; every failure is still logged and returns false.
                if (ex.GetType().Name.ToUpper().Contains("OUTOFMEMORYEXCEPTION"))
                {
                    FWAppObj.FWHost.ShowMessage("Unknown error occured. Please restart the application", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                    MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly,
                    true, null, false, ResponseButton.BT_OK, 15, false, false, null, null, null);
                }

                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB_PDCCLine : Initialize() : ", ex);
                return false;
            }
        }

        /// <summary>
        /// 0.05,0.5  and +30 mv should be 555 mV
        /// For Source Rise Time and Fall Time, High-Mid is to be considered and for Sink Trl it is "Low" that is to be considered.
        /// hence Cross pt vary so we are getting the same internally
        /// </summary>
        /// <param name="dRefLevel"></param>
        /// <param name="dHyst"></param>
        /// <param name="dLow"></param>
        /// <param name="dHigh"></param>
        /// <returns></returns>
        private Edge GetEyeCrossPointForCompliance(double dRefLevel, double dHyst, double dLow, double dHigh)
        {
            // The reference starts as dRefLevel and dHyst with no offset. That value is returned
            // as-is in percentage mode or if an exception occurs.
            Edge Reference = new Edge(dRefLevel, dHyst, EdgeType.ANY);
            try
            {
                // Maps the eye crossing setting to a voltage offset in 10 mV steps from -50 mV to
                // +50 mV. UNKNOWN and CrossPt_Mid both give 0. For example, with CrossPt_Mid_M20mV
                // and a dRefLevel of 0.5625, the reference becomes 0.5425.
                double forced_MV = 0;
                //  if off  don't set any value
                if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid)
                    forced_MV = 0;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_M10mV)
                    forced_MV = -0.010;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_M20mV)
                    forced_MV = -0.020;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_M30mV)
                    forced_MV = -0.030;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_M40mV)
                    forced_MV = -0.040;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_M50mV)
                    forced_MV = -0.050;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_P10mV)
                    forced_MV = 0.010;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_P20mV)
                    forced_MV = 0.020;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_P30mV)
                    forced_MV = 0.030;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_P40mV)
                    forced_MV = 0.040;
                else if (m_EyeCrossPt == EyeCrossPoint.CrossPt_Mid_P50mV)
                    forced_MV = 0.050;

                // In auto mode the offset shifts the supplied level. In manual voltage mode it
                // shifts the user's voltage and the user's hysteresis replaces dHyst.
                if (m_ProCalculateRefTypeAuto)
                {
                    Reference = new Edge(dRefLevel + forced_MV, dHyst, EdgeType.ANY);
                }
                else
                {
                    if (m_PropSlectedReferenceType == RefType.Voltage)
                    {
                        Reference = new Edge(m_PropSelectedRefVoltage + forced_MV, m_PropSelectedRefHysterisys, EdgeType.ANY);
                    }
                    else
                    {  /* Percentage */
                    }
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USB_PDCCLine : GetEyeCrossPointForCompliance() : ", ex);
            }
            return Reference;
        }

        /// <summary>
        /// Get PD Messsage.
        /// </summary>
        /// <param name="pdMsg"></param>
        /// <param name="isBitListReq">flag to assign list of bits in PDMessage</param>
        /// <returns></returns>
        public bool GetNext_Message(out PDMessage pdMsg, bool isBitListReq = false)
        {
            // pdMsg is always assigned, so a false return still hands back an empty PDMessage.
            bool isTrue = false;
            pdMsg = new PDMessage();
            List<UsbPdBit> bitList = new List<UsbPdBit>();
            try
            {
                int nextEdgeIndex = 0;
                int edgeCount = 0;
                double avgBitInt = 1;
                double dStartOfNextBurst = 0;

                // Searches from where the previous message ended. On success, m_EdgeArray holds
                // the burst's edges, avgBitInt holds a bit interval in samples, and
                // dStartOfNextBurst marks a point after the burst.
                isTrue = FindNextBurst_New(PresentStopIndex, out avgBitInt, ref dStartOfNextBurst);

                if (!isTrue) return isTrue;
                pdMsg.dAvgBitInt = avgBitInt;

                nextEdgeIndex = 0;
                edgeCount = m_EdgeArray.Count;
                // Edge gaps are compared against multiples of half the average bit interval. For
                // example, an avgBitInt of 100 samples gives hBitWidth 50.
                double hBitWidth = avgBitInt / 2;
                // PresentStopIndex is set to just before the next burst when that point lies past
                // this burst's start. Otherwise it is set half a bit past the last edge. Either
                // way, the next call resumes from there.
                PresentStartIndex = m_EdgeArray[0].EdgeValue;
                if (dStartOfNextBurst > PresentStartIndex)
                    PresentStopIndex = dStartOfNextBurst - hBitWidth;
                else
                    PresentStopIndex = m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + hBitWidth;
                // Decoding starts on a rising edge, so a leading falling edge is skipped.
                if (!(m_EdgeArray[nextEdgeIndex].Type == EdgeType.RISE))
                {
                    nextEdgeIndex++;
                }
                bool isFoundAnyBurst = false;
                // Skips edges separated by more than 2.5 half bits (125 samples when hBitWidth is
                // 50) until two close edges are found or only the last edge remains.
                while (!isFoundAnyBurst)
                {
                    if (m_EdgeArray[nextEdgeIndex + 1].EdgeValue - m_EdgeArray[nextEdgeIndex].EdgeValue > hBitWidth * 2.5)
                    {
                        nextEdgeIndex++;
                        if (!(nextEdgeIndex < m_EdgeArray.Count - 1))
                        {
                            break;
                        }
                    }
                    else
                    {
                        isFoundAnyBurst = true;
                        break;
                    }
                }
                bool startOfBurstFound = false;
                int i = nextEdgeIndex;
                // With hBitWidth 50, a gap in (35, 75] counts as a half bit and a gap in (75, 125]
                // counts as a full bit. Any other gap stays UNKNOWN.
                double D10_Limit = hBitWidth * 1.5;
                double D00_Limit = hBitWidth * 2.5;
                BitValue firstBitLeft;
                BitValue firstBitRight;
                while (true)
                {
                    if (m_EdgeArray.Count > nextEdgeIndex + 2)
                    {
                        double firstBit = (m_EdgeArray[nextEdgeIndex + 1].EdgeValue - m_EdgeArray[nextEdgeIndex].EdgeValue);
                        double secondBit = (m_EdgeArray[nextEdgeIndex + 2].EdgeValue - m_EdgeArray[nextEdgeIndex + 1].EdgeValue);
                        double combineBit = m_EdgeArray[nextEdgeIndex + 2].EdgeValue - m_EdgeArray[nextEdgeIndex].EdgeValue;
                        firstBitLeft = BitValue.UNKNOWN;
                        firstBitRight = BitValue.UNKNOWN;
                        // Looks at two consecutive gaps starting from nextEdgeIndex.
                        if (firstBit > hBitWidth * 0.7 && firstBit <= D10_Limit)
                            firstBitLeft = BitValue.HALF_BIT;
                        else if (firstBit > D10_Limit && firstBit <= D00_Limit)
                            firstBitLeft = BitValue.FULL_BIT;

                        if (secondBit > hBitWidth * 0.7 && secondBit <= D10_Limit)
                            firstBitRight = BitValue.HALF_BIT;
                        else if (secondBit > D10_Limit && secondBit <= D00_Limit)
                            firstBitRight = BitValue.FULL_BIT;

                        // Two half gaps or two full gaps in a row mark a regular bit pattern and
                        // fix the starting edge. A mixed pair or an unknown gap moves the start
                        // forward by one edge. If fewer than three edges remain, the search stops
                        // at the current index.
                        if (firstBitLeft == BitValue.HALF_BIT && firstBitRight == BitValue.HALF_BIT)
                        {
                            startOfBurstFound = true;
                            break;
                        }
                        else if (firstBitLeft == BitValue.FULL_BIT && firstBitRight == BitValue.FULL_BIT)
                        {
                            startOfBurstFound = true;
                            break;
                        }
                        else
                        {
                            nextEdgeIndex++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                i = nextEdgeIndex;
                // The first bit starts one full bit before the starting edge, unless a preceding
                // falling edge exists, in which case that edge's position is used.
                double firstRise = m_EdgeArray[nextEdgeIndex].EdgeValue - (2 * hBitWidth);
                if (!(nextEdgeIndex < 1))
                {
                    if (m_EdgeArray[nextEdgeIndex - 1].Type == EdgeType.FALL)
                    {
                        firstRise = m_EdgeArray[nextEdgeIndex - 1].EdgeValue;
                    }
                }
                // The first bit is added before the loop, so a decode that gets this far always
                // has at least one bit.
                bitList.Add(new UsbPdBit(firstRise, false));
                do
                {
                    i++;
                    if (!(i < edgeCount))
                    {
                        break;
                    }
                    // A gap shorter than 1.5 half bits is a mid-bit transition. The bit then spans
                    // edges i-1 to i+1 and i advances one extra edge. A longer gap makes a
                    // one-interval bit that starts at edge i-1.
                    if (m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue < D10_Limit)
                    {
                        //Add two bits and increment by two bits
                        if (i < m_EdgeArray.Count - 1)
                        {
                            // On the last edge there is no i+1, so no bit is added for the short
                            // gap.
                            bitList.Add(new UsbPdBit(m_EdgeArray[i - 1].EdgeValue, m_EdgeArray[i + 1].EdgeValue, false));
                        }
                        i++;
                    }
                    else
                    {
                        bitList.Add(new UsbPdBit(m_EdgeArray[i - 1].EdgeValue, false));
                    }
                    // Lets the host stop a long decode early; the bits gathered so far are still
                    // decoded.
                    if (m_Host.StopRunSequence)
                    {
                        break;
                    }
                } while (i < edgeCount);
                // If the first bit starts more than 5 half bits before the second, its start is
                // moved to exactly one full bit before the second. For example, with hBitWidth 50,
                // bit starts of 0 and 400 become 300 and 400.
                if (bitList.Count > 5)
                {
                    if ((bitList[1].StartBitIndex - bitList[0].StartBitIndex) > (5 * hBitWidth))
                    {
                        bitList[0].StartBitIndex = bitList[1].StartBitIndex - (2 * hBitWidth);
                    }
                }
                // Refines the bit interval from the bit start positions; with 30 bits or fewer it
                // returns the burst average unchanged.
                pdMsg.dAvgBitInt_32Bits = FindAvgBitInt_32Bits(bitList, pdMsg.dAvgBitInt);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Assembly, "Average bit interval of 32 bits " + pdMsg.dAvgBitInt_32Bits, DebLogIdentifier.INTERNAL);

                // The bit interval in samples times the seconds per sample gives the bit period,
                // and the extra 1e3 expresses the rate in thousands of bits per second. For
                // example, 1e-9 × 2000 samples gives a 2e-6 s period, so dDataRate is 500.
                pdMsg.dDataRate = 1.0 / (m_Signal.SampleRate * pdMsg.dAvgBitInt_32Bits * 1e3);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Assembly, "Data rate " + pdMsg.dDataRate, DebLogIdentifier.INTERNAL);

                // These default to the whole record's extremes and are narrowed to the packet only
                // when more than two bits exist.
                double dPktVoltMax = m_Signal.MaxValue, dPktVoltMin = m_Signal.MinValue;

                if (bitList.Count > 2)
                {
                    int lind = bitList.Count - 1;
                    // The scan runs from the second bit's start to one averaged bit past the last
                    // bit's start, which leaves out the preamble's first bit.
                    long dStIndex = (long)bitList[1].StartBitIndex;
                    long dSpIndex = (long)(bitList[lind].StartBitIndex + pdMsg.dAvgBitInt_32Bits);
                    FindPktVoltageMinMax(dStIndex, dSpIndex, ref dPktVoltMax, ref dPktVoltMin);
                }
                pdMsg.dMsgVoltMax = dPktVoltMax;
                pdMsg.dMsgVoltMin = dPktVoltMin;
                pdMsg.dSampleInt = m_Signal.SampleRate;

                // The decoder is re-initialised before every message so it uses the current
                // decode-only setting.
                pdClsFctry.Init(IsProtDecodeOnly);

                pdClsFctry.DecodePD_Message(bitList, ref pdMsg);

                // The caller gets a copy of the bit list only when asked for it.
                if (isBitListReq)
                {
                    pdMsg.BitList = new List<UsbPdBit>(bitList);
                }

                // Clearing the edges means the next call's burst search fills m_EdgeArray from
                // scratch.
                if (bitList.Count > 0)
                {
                    isTrue = true;
                    m_EdgeArray.Clear();
                }
                else
                {
                    isTrue = false;
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "GetNext_Message() : ", ex);
                isTrue = false;
            }
            return isTrue;
        }


        /// <summary>
        /// Leaves both ref values unchanged if reading throws. The stop index is exclusive and is
        /// capped at the last sample.
        /// </summary>
        private void FindPktVoltageMinMax(long dStInd, long dSpInd, ref double dPktVoltMax, ref double dPktVoltMin)
        {
            try
            {
                // For example, with RecordLength 1000 and dSpInd 1200, the scan runs from dStInd
                // up to sample 998.
                if (!(dSpInd < m_Signal.RecordLength)) dSpInd = m_Signal.RecordLength - 1;
                double dVolt = m_Signal.GetSafeData(dStInd);
                double dMinVolt = dVolt, dMaxVolt = dVolt;
                for (long sci = dStInd; sci < dSpInd; sci++)
                {
                    dVolt = m_Signal.GetSafeData(sci);
                    dMinVolt = Math.Min(dMinVolt, dVolt);
                    dMaxVolt = Math.Max(dMaxVolt, dVolt);
                }
                dPktVoltMax = dMaxVolt;
                dPktVoltMin = dMinVolt;
            }
            catch (Exception exp)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "FindPktVoltageMinMax() : ", exp);
            }
        }
        
            /// <summary>
            /// It Calculates the average bit interval (in time) of 32 bits (28-48 bits). If it fails it returns the min of average bit interval.
            /// </summary>
            /// <param name="bitList"></param>
            /// <param name="avgBitInt"></param>
            /// <returns>Returns the minimum value of avg bit interval(in time) or 32 bit interval(in time)</returns>
        private double FindAvgBitInt_32Bits(List<UsbPdBit> bitList, double avgBitInt)
        {
            // Starts from the burst average so it has a value when there are too few bits or an
            // exception occurs.
            double result = avgBitInt;
            int bitIndex = 30;
            double minBitInterval = 0;
            int counter = 0;
            try
            {
                // Needs at least 31 bits. It averages the 28 spacings between the starts of bits 2
                // through 30, so the first two preamble bits are left out. For example, starts
                // spaced 100 samples apart give 2800 / 28 = 100.
                if (bitList.Count > bitIndex)
                {
                    for (int i = 2; i < bitIndex; i++)
                    {
                        minBitInterval = minBitInterval + (bitList[i + 1].StartBitIndex - bitList[i].StartBitIndex);
                        counter++;
                    }
                    result = minBitInterval / counter;
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.Error, "USBPD : FindAvgButInt_32Bits() : ", ex);
            }
            return result;
        }

        /// <summary>
        /// Edges alternate, so even indexes share the first edge's type and odd indexes get the
        /// opposite. For example, index 3 with a RISE first edge gives FALL.
        /// </summary>
        private EdgeType GetEdgeType(int edgeIndex, EdgeType firstEdge)
        {
            EdgeType edge = firstEdge;
            if ((edgeIndex & 0x01) == 0x01)
            {
                if (firstEdge == EdgeType.RISE)
                    edge = EdgeType.FALL;
                else
                    edge = EdgeType.RISE;
            }
            return edge;
        }
        /// <summary>
        /// Returns the number of crossings found by the signal, or 0 when no chunk with a swing
        /// above 0.1 remains.
        /// </summary>
        private int GetNewEdges()
        {
            int count = 0;
            // A flat chunk has no edges, so chunks are read until the max-min spread exceeds 0.1.
            if (m_Signal.MaxValue - m_Signal.MinValue < 0.1)
            {
                bool isOk = false;
                do
                {
                    if (!m_Signal.ReadNextChunk())
                    {
                        return 0;
                    }
                    if (m_Signal.MaxValue - m_Signal.MinValue > 0.1)
                    {
                        isOk = true;
                    }
                } while (!isOk);
            }
            // The default reference is the midpoint of the signal's low and high values, with a
            // hysteresis of 15% of their span. For example, low 0 and high 1.2 give 0.6 with a
            // hysteresis of 0.18.
            double refl = m_Signal.LowValue + (m_Signal.HighValue - m_Signal.LowValue) / 2;
            double ahyst = (m_Signal.HighValue - m_Signal.LowValue) * 0.15;
            
            if (m_ProCalculateRefTypeAuto)
            {
                // A midpoint outside 0.25 to 0.75 is rejected. If the signal spans that whole
                // band, a fixed 0.57 reference with 0.15 hysteresis is used; otherwise the min/max
                // midpoint is tried, and 0.57 is used if that is also out of band.
                if (refl < 0.25 || refl > 0.75)
                {
                    if (m_Signal.MinValue < 0.25 && m_Signal.MaxValue > 0.75)
                    {
                        refl = 0.57;
                        ahyst = 0.15;
                    }
                    else
                    {
                        refl = m_Signal.MinValue + (m_Signal.MaxValue - m_Signal.MinValue) / 2;
                        if (refl < 0.25 || refl > 0.75)
                        {
                            if (m_Signal.MinValue < 0.25 && m_Signal.MaxValue > 0.75)
                            {
                                refl = 0.57;
                                ahyst = 0.15;
                            }
                            else
                            {
                                refl = 0.57;
                            }                            
                        }
                    }
                }
                m_EdgeRef = new Edge(refl, ahyst, EdgeType.ANY);
            }
            else
            {
                if (m_PropSlectedReferenceType == RefType.Voltage)
                {
                    m_EdgeRef = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, EdgeType.ANY);
                }
                else
                {
                    // In percentage mode the stored settings are passed with the signal max and
                    // min.
                    m_EdgeRef = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, m_Signal.MaxValue, m_Signal.MinValue, EdgeType.ANY);
                    /* Percentage */
                }
            }
            // Finds at most MAX_EDGES crossings of m_EdgeRef and stores them in m_EdgeArray.
            m_Signal.FindEdgeCrossings(MAX_EDGES, m_EdgeRef, ref m_EdgeArray, ref count);
            DumpEdges();
            return count;
        }
        /// <summary>
        /// Builds the reference from the given high and low, then collects crossings between the
        /// two sample indexes. Callers clear m_EdgeArray first. Returns false only when an
        /// exception is logged.
        /// </summary>
        private bool UpdateEdgeCrossings(double dHigh, double dLow, long lStIndex, long lSpIndex)
        {
            bool IsTrue = true;
            try
            {
                m_EdgeRef = GetEdgeReference(dHigh, dLow);
                m_Signal.FindEdgeCrossings(lStIndex, lSpIndex, m_EdgeRef, ref m_EdgeArray);
                DumpEdges();
            }
            catch (Exception ex)
            {
                IsTrue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : UpdateEdgeCrossings() -> ", ex);
            }
            return IsTrue;
        }
        /// <summary>
        /// Like UpdateEdgeCrossings, but it gives the signal only a start index and a gap length in
        /// samples instead of an end index. FindNextBurst_New treats the last edge found plus that
        /// gap as the place to resume.
        /// </summary>
        private bool UpdateEdgeCrossings_EdgeGapAsStopCondition(double dHigh, double dLow, long lStIndex, long dEdgeGapForStopCondition)
        {
            bool IsTrue = true;
            try
            {
                m_EdgeRef = GetEdgeReference(dHigh, dLow);
                m_Signal.FindEdgeCrossings(lStIndex, m_EdgeRef, ref m_EdgeArray, dEdgeGapForStopCondition);
                DumpEdges();
            }
            catch (Exception ex)
            {
                IsTrue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : UpdateEdgeCrossings() -> ", ex);
            }
            return IsTrue;
        }
        /// <summary>
        /// The 0.6/0.2 reference is returned only when the chosen branch leaves it unchanged.
        /// </summary>
        private Edge GetEdgeReference(double dHigh, double dLow)
        {
            Edge Reference = new Edge(0.6, 0.2, EdgeType.ANY);
            // For example, high 1.1 and low 0 give a reference of 0.55 with a hysteresis of 0.165.
            double refl = dLow + (dHigh - dLow) / 2;
            double ahyst = (dHigh - dLow) * 0.15;
            // When an eye crossing setting is active it overrides both auto and manual modes,
            // using 0.5625 and 0.1 as the base level.
            if (m_EyeCrossPt != EyeCrossPoint.UNKNOWN)
            {
                refl = 0.5625;
                ahyst = 0.1;
                Reference = GetEyeCrossPointForCompliance(refl, ahyst, dHigh, dLow);
            }
            else
            {
                if (m_ProCalculateRefTypeAuto)
                {
                    Reference = new Edge(refl, ahyst, EdgeType.ANY);
                }
                else
                {
                    if (m_PropSlectedReferenceType == RefType.Voltage)
                    {
                        Reference = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, EdgeType.ANY);
                    }
                    else
                    {
                        /* Percentage */
                        Reference = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, dHigh, dLow, EdgeType.ANY);
                    }
                }
            }
            return Reference;
        }
        /// <summary>
        /// When enabled, writes one CSV row per edge with its index, type and position.
        /// </summary>
        private void DumpEdges()
        {
            bool isTrue = false;
            if (isTrue)
            {
                using (StreamWriter writer = new StreamWriter("C:\\Temp\\Edges.csv"))
                {
                    for (int i = 0; i < m_EdgeArray.Count; ++i)
                    {
                        writer.WriteLine(i.ToString() + "," + m_EdgeArray[i].Type.DeclaredName() + "," + m_EdgeArray[i].EdgeValue.ToString());
                    }
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Works entirely in sample indexes. On success, m_EdgeArray holds the burst's edges,
        /// dAvgBitInterval holds a bit interval in samples (default 5), and dStartOfNextBurst
        /// points one edge gap past the burst.
        /// </summary>
        private bool FindNextBurst_New(double dStIndex, out double dAvgBitInterval, ref double dStartOfNextBurst)
        {
            bool isTrue = true;
            dAvgBitInterval = 5;
            try
            {
                long lStIndex = (long)dStIndex;
                long lRecLen = m_Signal.RecordLength;
                double dSlopevariation = 0.4;
                double dMinAcceptSlope = 0.25;
                bool bEnableInjectionGlitch = false;
                // Hidden properties can enable a glitch filter. The time filter value divided by
                // 1000 then replaces the 0.25 voltage step needed to confirm a turn-around; a
                // value that does not parse gives 0.
                bool.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.PD2_0_INJECTION_GLITCH_FILTER_ENABLED_HIDDEN.DeclaredName()), out bEnableInjectionGlitch);
                if (bEnableInjectionGlitch)
                {
                    double.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.PD2_0_TIME_FILTER_HIDDEN.DeclaredName()), out dMinAcceptSlope);
                    dMinAcceptSlope /= 1000;
                }
                double dCurVolt = 0, dNextVolt = 0, dSlope = 0;
                // These convert fixed times (1.25, 5 and 3.333 microseconds) into sample counts by
                // dividing by the time per sample.
                double timeBase1BitM5 = 1.25e-6 / m_Signal.SampleRate; /* Carry Bit */
                double timeBase1BitP5 = 5e-6 / m_Signal.SampleRate; /* Carry Bit */
                double timeBase1BitWidth = 3.3333333333333333e-6 / m_Signal.SampleRate; /* Reference Bit */
                double timeBase1HalfBitWidth = timeBase1BitWidth / 2;
                int minExpectedBitsInHeader = 100;
                List<EdgeData> LowEdgeArray = new List<EdgeData>();

                bool isDecodeOnSameChnl = false;
                if (isDecodeOnSameChnl)
                {
                    List<EdgeData> edgeArray = new List<EdgeData>();
                    Edge edgeRef = GetEdgeReference(m_Signal.HighValue, m_Signal.LowValue);
                    int edgeCount = 0;
                    m_Signal.FindEdgeCrossings(10000, edgeRef, ref edgeArray, ref edgeCount);
                    double sr = m_Signal.SampleRate;
                    for (int i = 2; i < edgeArray.Count; i++)
                    {
                        double timeDiff = edgeArray[i].EdgeValue - edgeArray[i - 2].EdgeValue;
                        double DR = 1 / (timeDiff * sr);
                        string ss = ModuleHelper.FormatNumber(DR, Units.BIT_RATE);
                        m_Host.WriteToDebugLogger(DebugModeType.Error, ss, 0);
                    }
                }

                EdgeType edgeType = 0;
                double fallingEdgeMaxVolt = 0, fallingEdgeMinVolt = 0;
                long curIndex = 0;
                bool startofHeaderFound = false;
                // A start position outside the record means there is nothing left to search.
                if (dStIndex < 0 || dStIndex >= lRecLen)
                {
                    isTrue = false;
                    return isTrue;
                }
                // Each pass looks for a swing, checks the window after it for activity, and either
                // accepts a burst or moves lStIndex forward and tries again.
                while (!startofHeaderFound)
                {
                    bool nextIndexFound = false;
                    // The first sample stays the baseline: an edge is detected when a sample
                    // differs from it by more than 0.4.
                    dCurVolt = m_Signal.GetSafeData(lStIndex);
                    edgeType = 0;
                    for (long i = lStIndex; i < lRecLen; i++)
                    {
                        dNextVolt = m_Signal.GetSafeData(i);
                        dSlope = Math.Abs(dNextVolt - dCurVolt);
                        // After a rise, the running maximum is tracked until the signal drops more
                        // than dMinAcceptSlope below it; after a fall, the running minimum is
                        // tracked the same way. The sample where this turn happens becomes
                        // curIndex.
                        if (edgeType == EdgeType.RISE)
                        {
                            fallingEdgeMaxVolt = Math.Max(fallingEdgeMaxVolt, dNextVolt);
                            dSlope = fallingEdgeMaxVolt - dNextVolt;
                            if (dSlope > dMinAcceptSlope)
                            {
                                curIndex = i;
                                nextIndexFound = true;
                                break;
                            }
                        }
                        else if (edgeType == EdgeType.FALL)
                        {
                            fallingEdgeMinVolt = Math.Min(fallingEdgeMinVolt, dNextVolt);
                            dSlope = dNextVolt - fallingEdgeMinVolt;
                            if (dSlope > dMinAcceptSlope)
                            {
                                curIndex = i;
                                nextIndexFound = true;
                                break;
                            }
                        }
                        else if (dSlope > dSlopevariation)
                        {
                            // The direction of the first large step decides which turn-around to
                            // look for; both trackers restart at this sample.
                            if (dNextVolt > dCurVolt)
                                edgeType = EdgeType.RISE;
                            else
                                edgeType = EdgeType.FALL;
                            fallingEdgeMaxVolt = dNextVolt;
                            fallingEdgeMinVolt = dNextVolt;
                        }
                    }
                    // No turn-around before the record ends means there are no more bursts.
                    if (!nextIndexFound)
                    {
                        isTrue = false;
                        break;
                    }
                    // The crossing window starts one bit before the turn-around. The swing is
                    // measured from one bit after it.
                    long stInd = curIndex - (long)timeBase1BitWidth;
                    curIndex = curIndex + (long)timeBase1BitWidth;
                    if (stInd < 0) stInd = 0;
                    if (curIndex < 0) curIndex = 0;
                    // The check window runs 20 × the 5 microsecond count past curIndex and is
                    // capped at the record length.
                    long eIndex = curIndex + (20 * (long)timeBase1BitP5);
                    if (eIndex > lRecLen) eIndex = lRecLen;
                    if (curIndex > lRecLen) curIndex = lRecLen;
                    dNextVolt = m_Signal.GetSafeData(curIndex);
                    fallingEdgeMinVolt = dNextVolt;
                    fallingEdgeMaxVolt = dNextVolt;
                    // Measures the swing in the check window; these values become the high/low for
                    // the first crossing search.
                    for (long i = curIndex; i < eIndex; i++)
                    {
                        dNextVolt = m_Signal.GetSafeData(i);
                        fallingEdgeMinVolt = Math.Min(fallingEdgeMinVolt, dNextVolt);
                        fallingEdgeMaxVolt = Math.Max(fallingEdgeMaxVolt, dNextVolt);
                    }
                    dSlope = Math.Abs(fallingEdgeMaxVolt - fallingEdgeMinVolt);
                    // A swing no larger than dMinAcceptSlope is treated as idle line, and the
                    // search resumes at the end of the window.
                    if (dSlope > dMinAcceptSlope)
                    {
                        m_EdgeArray.Clear();
                        UpdateEdgeCrossings(fallingEdgeMaxVolt, fallingEdgeMinVolt, stInd, eIndex);
                        // Only between 11 and 499 crossings in the window look like a burst;
                        // anything else moves the search to the window's end.
                        if (m_EdgeArray.Count > 10 && m_EdgeArray.Count < 500)
                        {
                            double dVLow = 0, dVHigh = 0;
                            // Refines the high and low levels so the second, open-ended search
                            // uses a better reference.
                            ModuleHelper.CalculateVHighVLow(m_Signal, curIndex, eIndex, fallingEdgeMinVolt, fallingEdgeMaxVolt, out dVLow, out dVHigh);
                            // A gap longer than three bit widths ends the burst.
                            long edgeGapForStopCondition = 3 * (long)timeBase1BitWidth;
                            m_EdgeArray.Clear();
                            UpdateEdgeCrossings_EdgeGapAsStopCondition(dVHigh, dVLow, stInd, edgeGapForStopCondition);
                            // A burst needs more than minExpectedBitCnt (50) edges. Shorter runs
                            // are skipped by restarting after their last edge plus the gap, and
                            // finding no edges at all ends the search with false.
                            if (m_EdgeArray.Count > minExpectedBitCnt)
                            {
                                // Marks where the next call's burst search should begin.
                                dStartOfNextBurst = m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + edgeGapForStopCondition;
                                startofHeaderFound = true;
                                dAvgBitInterval = FindAverageBitInterval();
                                break;
                            }
                            else
                            {
                                if (m_EdgeArray.Count > 0)
                                {
                                    lStIndex = (long)m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + edgeGapForStopCondition;
                                    continue;
                                }
                                else
                                {
                                    isTrue = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            lStIndex = eIndex;
                            continue;
                        }
                    }
                    else
                    {
                        lStIndex = eIndex;
                        continue;
                    }
                }
                if (LowEdgeArray.Count > minExpectedBitsInHeader)
                {
                    double localMax = double.NaN, localMin = double.NaN, dVHigh = 0, dVLow = 0;
                    long localStInd = 0, localSpInd = 0;
                    double localVol = m_Signal.GetSafeData(localStInd);
                    localMax = localVol; localMin = localVol;
                    for (long sci = localStInd; sci < localSpInd; sci++)
                    {
                        localVol = m_Signal.GetSafeData(sci);
                        localMax = Math.Max(localMax, localVol);
                        localMin = Math.Min(localMin, localVol);
                    }
                    ModuleHelper.CalculateVHighVLow(m_Signal, localStInd, localSpInd, localMin, localMax, out dVLow, out dVHigh);
                    UpdateEdgeCrossings(dVHigh, dVLow, localStInd, localSpInd);
                    if (m_EdgeArray.Count > minExpectedBitsInHeader)
                    {
                        dAvgBitInterval = FindAverageBitInterval();
                    }
                    else
                    {
                        isTrue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                isTrue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : FindNextBurst_New() -> ", ex);
            }

            return isTrue;
        }

        /// <summary>
        /// Splits m_EdgeArray into bursts at gaps longer than five average bit durations, starting
        /// at edge searchStartIndex. It returns true whenever a burst start was found, and the out
        /// values give the burst's first and last edge indexes.
        /// </summary>
        private bool FindNextBurst(int searchStartIndex, out int burstStartEdgeIndex, out int burstEndEdgeIndex, out double averageBurstBitWidth)
        {
            bool isBurstFound = false;
            burstStartEdgeIndex = 0;
            burstEndEdgeIndex = 0;
            averageBurstBitWidth = 1; // in micro seconds

            ///Doesn't fit atleast two bits in minimum number of edges, get another chunk.
            if (m_EdgeArray.Count < 10)
            {
                // With fewer than 10 edges, a new chunk is fetched; if there are still fewer than
                // 10, it returns false with the range covering whatever edges exist.
                GetNewEdges();
                if (m_EdgeArray.Count < 10)
                {
                    burstStartEdgeIndex = 0;
                    burstEndEdgeIndex = m_EdgeArray.Count - 1;
                    return false;
                }
            }

            double averageBitDeration = CalculateAverageBitDuration();
            // For example, an average bit duration of 40 samples makes any gap over 200 samples a
            // burst boundary.
            double actualGapSize = averageBitDeration * 5;
            bool isEndOfBurst = false;
            bool isStartOfBurstFound = false;
            int currentEdge = searchStartIndex;
            double gapSize = 0;

            #region Detect start of PD Burst.
            do
            {
                burstEndEdgeIndex = currentEdge;
                // Past the last edge, more edges are requested. If none come, a started burst ends
                // at the last edge when the record continues more than one boundary gap beyond it,
                // and more than 100 edges with no gap count as one burst covering everything.
                if (!(currentEdge < m_EdgeArray.Count))
                {
                    if (GetNewEdges() > 0)
                    {
                        // carry on - the start of the burst has been found already but we have to find the end of the burst after getting new edges. 
                    }
                    else
                    {
                        // Got to the end of the record but have not yet found the end of the burst
                        if ((isStartOfBurstFound) && (!isEndOfBurst))
                        {
                            // At the end of the capture, check if there is an eye diagram after the last PD burst.
                            double gapToEnd = m_Signal.RecordLength - m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue;
                            if (gapToEnd > actualGapSize)
                            {   // Only one burst in waveform. And we have reached the last burst.
                                DataLatched = true;
                                burstEndEdgeIndex = m_EdgeArray.Count - 1;
                            }
                        }
                        else if ((!isStartOfBurstFound) && (m_EdgeArray.Count > 100))
                        {
                            // Big burst, but no gaps between bursts
                            DataLatched = true;
                            burstEndEdgeIndex = m_EdgeArray.Count - 1;
                            isStartOfBurstFound = true;
                            burstStartEdgeIndex = 0;
                        }
                        break;
                    }
                }

                // The first edge starts a burst when it lies more than one boundary gap after
                // sample 0.
                if (currentEdge == 0)
                {
                    if (m_EdgeArray[currentEdge].EdgeValue > actualGapSize)
                    {
                        burstStartEdgeIndex = 0;
                        isStartOfBurstFound = true;
                    }
                }
                else
                {
                    // The first long gap marks the start and the second marks the end at the edge
                    // before it.
                    gapSize = m_EdgeArray[currentEdge].EdgeValue - m_EdgeArray[currentEdge - 1].EdgeValue;
                    if (gapSize > actualGapSize)
                    {
                        // Found a gap similar or bigger than a burst start sequence. This a start or end of burst.
                        if (!isStartOfBurstFound)
                        {
                            // Start of Burst
                            burstStartEdgeIndex = currentEdge;
                            isStartOfBurstFound = true;
                            currentEdge++;
                            continue;
                        }
                        else
                        {
                            // End of Burst
                            burstEndEdgeIndex = currentEdge - 1;
                            // A burst of a single edge is ignored: the start moves to the current
                            // edge and the search continues.
                            if (burstStartEdgeIndex == burstEndEdgeIndex)
                            {
                                // It was a spurious gap, carry on.
                                burstStartEdgeIndex = currentEdge;
                                if (currentEdge < m_EdgeArray.Count)
                                {
                                    currentEdge++;
                                    continue;
                                }
                            }
                            else
                            {
                                isEndOfBurst = true;
                                isBurstFound = true;
                            }
                        }
                    }
                }
                // Lets the host cancel the scan.
                if (m_Host.StopRunSequence)
                {
                    break;
                }
                currentEdge++;
            } while (!isEndOfBurst);
            #endregion

            // Reports success whenever a start was found, even if no end gap followed.
            if (isStartOfBurstFound)
            {
                averageBurstBitWidth = averageBitDeration;
                isBurstFound = isStartOfBurstFound;
            }
            else
            {
                // With no start found, the whole edge list becomes the range, and DataLatched is
                // set only when it holds more than 1000 edges.
                averageBurstBitWidth = averageBitDeration;
                burstStartEdgeIndex = 0;
                burstEndEdgeIndex = m_EdgeArray.Count - 1;
                if (m_EdgeArray.Count > 1000)
                {
                    DataLatched = true;
                }
            }

            return isBurstFound;
        }

        /// <summary>
        /// Returns 5 when an exception occurs before the first loop finishes, for example with
        /// fewer than 60 edges.
        /// </summary>
        private double FindAverageBitInterval()
        {
            double minBitInterval = 5;
            int _start = minExpectedBitCnt;
            double maxBitInterval = 0;
            double tempBitInterval = 0;
            try
            {
                // Takes the largest of the ten gaps ending at edges 50 to 59 as the full-bit
                // estimate.
                for (int i = _start; i < _start + 10; i++)
                {
                    tempBitInterval = m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue;
                    maxBitInterval = Math.Max(maxBitInterval, tempBitInterval);
                }
                minBitInterval = maxBitInterval;

                // calculate average tempBitInterval on 100 unit size only
                double totalBitIntervals = 0;
                int totalConsiderdBits = 0;
                // Gaps within ±15% of that estimate are averaged; with a maximum of 100, gaps from
                // 85 to 115 count, and shorter half-bit gaps are left out.
                double _low = (0.85 * maxBitInterval);
                double _high = (1.15 * maxBitInterval);
                int dataLength = 100;
                if (m_EdgeArray.Count < dataLength)
                    dataLength = m_EdgeArray.Count;
                // Only edges 50 through 99 (or through the last edge) are used.
                for (int i = _start; i < dataLength; i++)
                {
                    tempBitInterval = m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue;
                    if (tempBitInterval >= _low && tempBitInterval <= _high)
                    {
                        totalBitIntervals = totalBitIntervals + tempBitInterval;
                        totalConsiderdBits++;
                    }
                }
                // If one gap or none qualifies, the maximum gap is returned.
                if (totalConsiderdBits > 1)
                {
                    minBitInterval = totalBitIntervals / totalConsiderdBits;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : FindAverageBitInterval() -> ", ex);
            }
            return minBitInterval;
        }

        /// <summary>
        /// Estimates a bit interval in samples from m_EdgeArray by several routes in turn, and
        /// returns 0 if every route fails.
        /// </summary>
        private double CalculateAverageBitDuration()
        {
            double averageBitInterval = -1;
            double fallbackInterval = 0;
            // Both limits are in tenths of a sample. For example, with 1e-8 seconds per sample,
            // maxConst is 4115 and minConst is 2754.
            int maxConst = (int)(4.11522633744856e-06 / m_Signal.SampleRate * 10);
            int minConst = (int)(2.754820936639118e-06 / m_Signal.SampleRate * 10);
            int edgeCount = m_EdgeArray.Count;
            double tempVal = (m_EdgeArray[edgeCount - 1].EdgeValue - m_EdgeArray[0].EdgeValue);
            // count allows three edges per minConst/10 samples across the span from first to last
            // edge. More edges than that returns minConst/10 at once, using integer division.
            int count = (int)(30 * (tempVal / minConst));
            
            if (m_EdgeArray.Count > count)
            {
                return (minConst / 10);
                ///For small record length, we need bigger vector so that PD reference level change doesnt result in zero edge count(though that's does not happen always, since 0.5v is excellent).
            }
            try
            {
                SortedDictionary<int, int> sdIntCount = new SortedDictionary<int, int>();
                double first = 0, min;
                int intlv = 0;
                // Builds a histogram of edge gaps, each in tenths of a sample and truncated, while
                // tracking the smallest gap.
                first = (int)(m_EdgeArray[1].EdgeValue - m_EdgeArray[0].EdgeValue);
                min = first;
                for (int i = 1; i < m_EdgeArray.Count; i++)
                {
                    first = (m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue);
                    intlv = (int)(first * 10);
                    if (sdIntCount.ContainsKey(intlv))
                        sdIntCount[intlv]++;
                    else
                        sdIntCount.Add(intlv, 1);
                    if (first < min)
                    {
                        min = first;
                    }
                }
                // A smallest gap between half of each limit (with integer division by 20) is
                // returned directly.
                if (min > minConst / 20 && min < maxConst / 20)
                {
                    return min;
                }

                // The histogram keys are in ascending order because they come from a
                // SortedDictionary.
                List<int> keysList = new List<int>(sdIntCount.Keys);
                Dictionary<int, int> sortedIntCount = new Dictionary<int, int>(); ///This will have Averaged out consider bit withs as key and count as value.
                List<KeyValuePair<int, int>> appropriateBitCounts = new List<KeyValuePair<int, int>>(); ///This has relative bit interval(bigger than our limits) removed.

                //Take sums of similar adjecent values.
                try
                {
                    // Merges runs of neighbouring keys within about 10% of a reference key into
                    // one entry, keyed by the run's integer mean and counting the run's total. An
                    // index past the last key ends the merge through the empty catch, keeping the
                    // entries merged so far.
                    for (int lastCntd = 0; lastCntd < keysList.Count; lastCntd++)
                    {
                        int tempVar = 0;
                        int tempKeyNum = 0, st = lastCntd++;
                        ///These values should be a number which is multiple of "one tenth" since that is what the bitwidths are "floored" to.
                        int k2Val = keysList[lastCntd];
                        int ceiledTenPerc = (int)Math.Ceiling(k2Val * .1);
                        while ((lastCntd < keysList.Count) && (keysList[lastCntd] < (k2Val + ceiledTenPerc)))
                        {
                            lastCntd++;
                        }
                        for (int j = st; j < lastCntd; j++)
                        {
                            tempVar += keysList[j];
                            tempKeyNum += sdIntCount[keysList[j]];
                        }
                        tempVar /= (lastCntd - st);
                        ///Calculating the average.
                        if (sortedIntCount.ContainsKey(tempVar))
                            sortedIntCount[tempVar] += tempKeyNum;
                        else
                            sortedIntCount.Add(tempVar, tempKeyNum);
                    }
                }
                catch (Exception)
                {
                }

                //Add then to another list, so that we can check for maximum values.
                int _maxCount = -1;
                foreach (KeyValuePair<int, int> ele in sortedIntCount)
                {
                    appropriateBitCounts.Add(ele);
                    if (ele.Value > _maxCount)
                    {
                        _maxCount = ele.Value;
                    }
                }
                // Buckets with fewer than a tenth of the largest count (integer division) are
                // dropped as noise. For example, with a maximum of 200, counts under 20 go.
                int PercCountToRemove = _maxCount / 10;
                //Check for low percentage of Bit values and remove them off.
                int i1 = 0;
                while (i1 < appropriateBitCounts.Count)
                {
                    if (appropriateBitCounts[i1].Value < PercCountToRemove)
                    {
                        appropriateBitCounts.RemoveAt(i1);
                        i1--;
                    }
                    i1++;
                }

                // Throws when every bucket is gone or the edge list was too short to fill any; the
                // outer catch then leaves averageBitInterval at -1, which is replaced by fallbackInterval (0)
                // at the end.
                int minF = appropriateBitCounts[0].Key, maxF = appropriateBitCounts[0].Key;
                List<KeyValuePair<int, int>> PerferredBitRates = new List<KeyValuePair<int, int>>();
                i1 = 0;
                // Keeps buckets strictly between minConst and maxConst, and tracks the smallest
                // and largest remaining keys.
                while (i1 < appropriateBitCounts.Count)
                {
                    if ((appropriateBitCounts[i1].Key > minConst) && (appropriateBitCounts[i1].Key < maxConst))
                    {
                        PerferredBitRates.Add(appropriateBitCounts[i1]);
                    }
                    if (appropriateBitCounts[i1].Key > maxF)
                    {
                        maxF = appropriateBitCounts[i1].Key;
                    }
                    else if (appropriateBitCounts[i1].Key < minF)
                    {
                        minF = appropriateBitCounts[i1].Key;
                    }
                    i1++;
                }

                // A count-weighted mean of the kept keys, with the denominator starting at 1, is
                // divided by 20 to give half of that interval in samples. For example, key 3000
                // with count 9 gives 27000/10 = 2700, then 135.
                if (PerferredBitRates.Count > 0)
                {
                    double wtDnm = 1, wtNum = 0;
                    for (int i = 0; i < PerferredBitRates.Count; i++)
                    {
                        wtNum += (PerferredBitRates[i].Key * PerferredBitRates[i].Value);
                        wtDnm += PerferredBitRates[i].Value;
                    }
                    averageBitInterval = wtNum / wtDnm;
                    averageBitInterval /= 20;
                }
                else averageBitInterval = ((double)minF) / 10;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PDCCLine : CalculateAverageBitDuration() ", ex);

            }
            // -1 is left when an exception skipped every assignment; fallbackInterval then
            // replaces it with 0.
            if (averageBitInterval < 0)
            {
                averageBitInterval = fallbackInterval;
            }
            return averageBitInterval;
        }
    }
}
