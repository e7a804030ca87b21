using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>Low-speed ADC reads of the controller, decoded with the board calibration.</summary>
    public partial class PD_Controller
    {
        const byte QUERY_LSADC = 0x09;

        /// <summary>
        /// Reads the current raw sample of each channel (query DC 00 09 [count] [channel...],
        /// answer a 16-bit LE sample per channel in the same order) and decodes it to volts or amps
        /// with the board calibration (PD_Helper.BoardCaliData). An unanswered read gives an empty list.
        /// </summary>
        public List<LSADC_DataRead> ReadLSADCregisters(List<LSADC_Channel> channels)
        {
            List<LSADC_DataRead> values = new List<LSADC_DataRead>();
            try
            {
                byte[] wBuffer = new byte[channels.Count + 2];
                wBuffer[0] = QUERY_LSADC;
                wBuffer[1] = (byte)channels.Count;
                for (int i = 0; i < channels.Count; i++)
                    wBuffer[i + 2] = (byte)channels[i];
                byte[] answer = new byte[READ_BUFFER_SIZE];
                if (!WriteReg(DEST_RUNTIME, 0x00, wBuffer, wBuffer.Length, "ReadLSADCregisters") || !ReadReg(ref answer, "ReadLSADCregisters"))
                    return values;
                for (int i = 0; i < channels.Count; i++)
                {
                    uint raw = (uint)(answer[2 * i] | (answer[2 * i + 1] << 8));
                    CalibLibrary.LSADC_Channel calChannel;
                    double value = double.NaN;
                    if (PD_Helper.BoardCaliData != null && Enum.TryParse(channels[i].DeclaredName(), out calChannel))
                        value = PD_Helper.BoardCaliData.DecodeADC(calChannel, (int)raw);
                    values.Add(new LSADC_DataRead(channels[i], value, raw));
                }
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> ReadLSADCregisters()", ex);
            }
            return values;
        }
    }
}
