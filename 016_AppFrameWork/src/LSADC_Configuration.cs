using System;
using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// The low-speed ADC channels to capture, grouped as the tester takes them: port A, port B and
    /// D+/D- channels (first generation), and the three ADCs of the second generation (eight
    /// channels each, in C2Gen2_LSADC_Channel order), plus the capture options.
    /// </summary>
    public class LSADC_Configuration
    {
        public List<LSADC_Channel> PortA_Channels { get; set; } = new List<LSADC_Channel>();
        public List<LSADC_Channel> PortB_Channels { get; set; } = new List<LSADC_Channel>();
        public List<LSADC_Channel> Dp_Dm_Channels { get; set; } = new List<LSADC_Channel>();
        public List<C2Gen2_LSADC_Channel> Gen2_ADC0_Channels { get; set; } = new List<C2Gen2_LSADC_Channel>();
        public List<C2Gen2_LSADC_Channel> Gen2_ADC1_Channels { get; set; } = new List<C2Gen2_LSADC_Channel>();
        public List<C2Gen2_LSADC_Channel> Gen2_ADC2_Channels { get; set; } = new List<C2Gen2_LSADC_Channel>();
        public bool EnableHSADC { get; set; }
        public bool EnablePortB { get; set; }
        public bool EnableQD { get; set; }
        public bool EnableTesterCableIRDropCompenstation { get; set; }
        public int SubSamplingRatio { get; set; }

        /// <summary>
        /// Adds each channel to its group: D+/D- channels, port B channels, or else port A.
        /// </summary>
        public void AddChannelConfiguration(IEnumerable<LSADC_Channel> channels)
        {
            foreach (LSADC_Channel ch in channels)
            {
                string name = ch.DeclaredName().ToUpper();
                List<LSADC_Channel> group = name.Contains("D_PLUS") || name.Contains("D_MINUS") ? Dp_Dm_Channels
                    : name.StartsWith("PORTB") ? PortB_Channels : PortA_Channels;
                if (!group.Contains(ch))
                    group.Add(ch);
            }
        }

        public void AddChannelConfiguration(LSADC_Channel channel)
        {
            AddChannelConfiguration(new[] { channel });
        }

        /// <summary>
        /// True when the channel is in any of the first-generation groups.
        /// </summary>
        public bool Contains(LSADC_Channel channel)
        {
            return PortA_Channels.Contains(channel) || PortB_Channels.Contains(channel) || Dp_Dm_Channels.Contains(channel);
        }

        public void AddGen2ChannelConfiguration(C2Gen2_LSADC_Channel[] channels)
        {
            foreach (C2Gen2_LSADC_Channel ch in channels)
            {
                int adc = (int)ch / 8;
                List<C2Gen2_LSADC_Channel> group = adc == 0 ? Gen2_ADC0_Channels : adc == 1 ? Gen2_ADC1_Channels : Gen2_ADC2_Channels;
                if (!group.Contains(ch))
                    group.Add(ch);
            }
        }

        /// <summary>
        /// All first-generation channels: port A, then port B, then D+/D-.
        /// </summary>
        public List<LSADC_Channel> GetAllChannels()
        {
            return PortA_Channels.Concat(PortB_Channels).Concat(Dp_Dm_Channels).ToList();
        }

        public List<C2Gen2_LSADC_Channel> GetAllGen2Channels()
        {
            return Gen2_ADC0_Channels.Concat(Gen2_ADC1_Channels).Concat(Gen2_ADC2_Channels).ToList();
        }
    }
}
