/*
 * Holds three independent helpers: a client socket with its receive buffer and gathered text, a
 * six-channel square-wave test signal, and a converter from a requested channel value to a raw
 * count. Qd_Channels_Config reads the calibration tables in PD_Helper.BoardCaliData when it is
 * constructed, picking one of three banks by where the channel falls in the enum.
 */
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text;
using TestCaseHelper;

namespace BeltaRex
{
    /// <summary>
    /// Bundles a client socket with its 1024-byte receive buffer and the text gathered from it so
    /// far.
    /// </summary>
    public class StateObject
    {
        // Client  socket.  
        public Socket workSocket = null;
        // Size of receive buffer.  
        public const int BufferSize = 1024;
        // Receive buffer.  
        public byte[] buffer = new byte[BufferSize];
        // Received data string.  
        public StringBuilder sb = new StringBuilder();
    }

    public class TestSignal
    {
        private int[] sampleValue = new int[6];
        private int[] sampleIndex = new int[6];

        int lowValue = 300;
        int highValue = 3000;
        /// <summary>
        /// ch must be 0–5. Each call advances that channel's counter, and every 5000th call flips
        /// the output. Values start at 0, so the first 4999 calls return 0, call 5000 switches to
        /// 300 (0 is not lowValue), and call 10000 switches to 3000.
        /// </summary>
        public int getSampleValue(int ch)
        {
            sampleIndex[ch]++;
            if (sampleIndex[ch] % 5000 == 0)
            {
                if (sampleValue[ch] == lowValue)
                {
                    sampleValue[ch] = highValue;
                }
                else
                {
                    sampleValue[ch] = lowValue;
                }
            }

            return sampleValue[ch];
        }


    }


    public class Qd_Channels_Config
    {
        public AppFrameWork.LSADC_Channel m_Channel = AppFrameWork.LSADC_Channel.LSADC_Channel_NVM;
        public double dValue = 0.0;
        public uint uiRawVal = 0;
        public Qd_Channels_Config(AppFrameWork.LSADC_Channel chnl, double dval)
        {
            int v = 0;
            double Roffset = 0.0;
            m_Channel = chnl;
            dValue = dval;

            CalibLibrary.DecoderBaseClass.C2EPRChannelCalibrationData currChCalData = null;
            // CH0 through ISENSE1 use bank 1 and scale the minimum calibration count directly.
            if (chnl >= AppFrameWork.LSADC_Channel.LSADC_Channel_CH0 && chnl <= AppFrameWork.LSADC_Channel.LSADC_Channel_ISENSE1)
            {
                currChCalData = PD_Helper.BoardCaliData.BANK1_CalData[(CalibLibrary.LSADC_Channel)chnl];
                currChCalData.GetMinValuePair(out v, out Roffset);
                // The cast truncates, so v=1000 and dval=0.4995 give 499.
                uiRawVal = (uint)(v * dval);
            }
            else if (chnl >= AppFrameWork.LSADC_Channel.LSADC_Channel_NTC_THM2 && chnl <= AppFrameWork.LSADC_Channel.LSADC_Channel_Vmid)
            {
                // NTC_THM2 through Vmid add v/Roffset to v*dval: v=1000, Roffset=4 and dval=0.5
                // give 250+500=750.
                currChCalData = PD_Helper.BoardCaliData.BANK2_CalData[(CalibLibrary.LSADC_Channel)chnl];
                currChCalData.GetMaxValuePair(out v, out Roffset);
                // The quotient is computed in double, so the fractional part of Roffset is kept.
                double d = v / Roffset;
                uiRawVal = (uint)(d + (v * dval));
            }
            else
            {
                // Any other channel uses bank 3.
                currChCalData = PD_Helper.BoardCaliData.BANK3_CalData[(CalibLibrary.LSADC_Channel)chnl];
                currChCalData.GetMaxValuePair(out v, out Roffset);
                // dval scales the divided value, not the raw calibration point.
                double q = v / Roffset;
                // With v=1000, Roffset=4 and dval=0.5 this gives 125.
                uiRawVal = (uint)(q * dval);
            }
        }
    }
}
