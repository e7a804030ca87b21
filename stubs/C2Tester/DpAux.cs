// Stands in for the C2 USB-PD tester hardware: its register read answer and its DP AUX sniffer.
// In DP AUX mode (configuration 91 with the fourth AUX switch on) a started capture carries the
// AUX transactions of the stand-in's DisplayPort link on the CC-line stream, as the decoder reads
// them: a native DPCD read of the receiver capability and the sink's reply with its DPCD bytes.
using System;
using System.Collections.Generic;

namespace C2Tester
{
    public partial class TesterState
    {
        /// <summary>The sink's DPCD receiver capability from 00000h: DPCD 1.4, HBR3, four lanes with enhanced framing.</summary>
        public byte[] Dpcd = { 0x14, 0x1E, 0x84 };

        /// <summary>Set by configuration 91 [aux1] [aux2] [aux3] [aux4] [derated]: aux4 routes the DP AUX channel to the sniffer.</summary>
        public bool DpAuxMode
        {
            get
            {
                byte[] aux;
                return ConfigRegisters.TryGetValue(0x91, out aux) && aux.Length >= 5 && aux[4] == 1;
            }
        }

        /// <summary>
        /// A read with no command answer pending: the read buffer names the configuration register
        /// (its first byte); the answer is the value written to it last, or nothing.
        /// </summary>
        byte[] RegisterRead(byte[] p)
        {
            byte[] reg;
            if (p.Length == 0 || !ConfigRegisters.TryGetValue(p[0], out reg))
                return new byte[0];
            byte[] value = new byte[reg.Length - 1];
            Array.Copy(reg, 1, value, 0, value.Length);
            return value;
        }

        /// <summary>In DP AUX mode, a capture started on port 1 puts the DPCD read and its reply on the stream.</summary>
        void StreamDpAux(byte port)
        {
            if (!Streaming || !DpAuxMode || port != 1)
                return;
            uint request = 0x90000000u | ((uint)Dpcd.Length - 1);   // native read (1001), address 00000h, length - 1
            // AUX_ACK (0000), then, as the sniffer records a native reply, the request's address and length, then the data bytes
            List<byte> reply = new List<byte> { (byte)((request >> 24) & 0x0F), (byte)(request >> 16), (byte)(request >> 8), (byte)request };
            reply.AddRange(Dpcd);
            AddAuxRecord(0x0A, new[] { (byte)(request >> 24), (byte)(request >> 16), (byte)(request >> 8), (byte)request });
            AddAuxRecord(0x1A, reply);
        }

        /// <summary>
        /// One AUX transaction as a streamer record: a zero pad byte, the sniffed line bits (SYNC,
        /// Manchester-coded bits MSB first, SYNC) in bytes MSB first, each group of four bytes in
        /// reverse order, the detail byte (0A / 1A, the DP AUX marks), the codeword's two 0xFF
        /// bytes, the start and stop timestamps and zero padding up to 30 bytes after the 0xFF byte.
        /// </summary>
        void AddAuxRecord(byte detail, IEnumerable<byte> bytes)
        {
            const string SYNC = "11110000";
            System.Text.StringBuilder line = new System.Text.StringBuilder(SYNC);
            foreach (byte b in bytes)
                for (int i = 7; i >= 0; i--)
                    line.Append(((b >> i) & 1) == 1 ? "10" : "01");
            line.Append(SYNC);
            while (line.Length % 32 != 0)
                line.Append('0');
            List<byte> rec = new List<byte> { 0x00 };
            for (int g = 0; g < line.Length / 32; g++)
                for (int k = 3; k >= 0; k--)
                    rec.Add(Convert.ToByte(line.ToString(32 * g + 8 * k, 8), 2));
            rec.Add(detail);
            int ffByte = rec.Count;
            rec.Add(0xFF);
            rec.Add(0xFF);
            ulong start = TimeStamp;
            TimeStamp += 500;
            List<bool> bits = new List<bool> { false };                 // codeword end, then detail 2 (not sent by the tester)
            bits.AddRange(new bool[7]);
            foreach (uint w in new[] { (uint)(start >> 32), (uint)start, (uint)(TimeStamp >> 32), (uint)TimeStamp })
                for (int i = 0; i < 32; i++)
                    bits.Add(((w >> i) & 1) != 0);
            for (int i = 0; i < bits.Count; i += 8)
            {
                byte b = 0;
                for (int j = 0; j < 8 && i + j < bits.Count; j++)
                    if (bits[i + j])
                        b |= (byte)(1 << j);
                rec.Add(b);
            }
            while (rec.Count < ffByte + 30)
                rec.Add(0);
            foreach (byte b in rec)
                m_Stream.Enqueue(b);
            TimeStamp += 200;
        }
    }
}
