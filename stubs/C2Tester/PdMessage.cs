// Stands in for the C2 USB-PD tester hardware: encodes the PD messages the stand-in's CC line
// carries into streamer records (4b5b symbols as BMC half-bits, codeword marker, timestamps).
using System;
using System.Collections.Generic;

namespace C2Tester
{
    public static class PdMessage
    {
        static readonly int[] Symbol4b5b = { 0x1E, 0x09, 0x14, 0x15, 0x0A, 0x0B, 0x0E, 0x0F, 0x12, 0x13, 0x16, 0x17, 0x1A, 0x1B, 0x1C, 0x1D };
        const int SYNC1 = 0x18, SYNC2 = 0x11, EOP = 0x0D;

        /// <summary>PD 3.0 message header: type, message ID, power/data role, data object count.</summary>
        public static ushort Header(int type, int msgId, bool source, int dataObjects)
        {
            int h = (type & 0x1F) | ((source ? 1 : 0) << 5) | (2 << 6) | ((source ? 1 : 0) << 8) | ((msgId & 7) << 9) | ((dataObjects & 7) << 12);
            return (ushort)h;
        }

        /// <summary>
        /// One streamer record, as a bit string read bit 0 of each byte first: 8 idle half-bits, then
        /// preamble, SOP, header and data objects, CRC-32 and EOP as 4b5b symbols (bit 0 first), each
        /// bit as two BMC half-bits (a level change at every bit, and mid-bit for a 1), zero padding,
        /// then 7 detail bits (the last: sent by the tester, the bit the decoder reads as bit 0), the codeword
        /// 0 + sixteen 1s + 0 (detail and leading 0 fill the byte before the two whole 0xFF bytes), 7 detail
        /// bits, the start and stop timestamps (64 bits
        /// each: high word then low word, each bit 0 first) and zero padding up to 30 bytes after
        /// the 0xFF byte, where CClineStreamerData ends the message.
        /// </summary>
        public static byte[] StreamRecord(bool fromTester, ushort header, uint[] data, ulong start, ulong stop)
        {
            List<byte> body = new List<byte> { (byte)header, (byte)(header >> 8) };
            foreach (uint d in data)
                body.AddRange(BitConverter.GetBytes(d));
            uint crc = Crc32(body);
            List<bool> bits = new List<bool>();
            for (int i = 0; i < 64; i++)
                bits.Add(i % 2 == 1);
            foreach (int k in new[] { SYNC1, SYNC1, SYNC1, SYNC2 })
                AddSymbol(bits, k);
            List<byte> all = new List<byte>(body);
            all.AddRange(BitConverter.GetBytes(crc));
            foreach (byte b in all)
            {
                AddSymbol(bits, Symbol4b5b[b & 0x0F]);
                AddSymbol(bits, Symbol4b5b[b >> 4]);
            }
            AddSymbol(bits, EOP);
            bits = Bmc(bits);
            int ffByte = (bits.Count + 8 + 7) / 8;
            while (bits.Count < 8 * ffByte - 8)
                bits.Add(false);
            AddBits(bits, fromTester ? 0x40u : 0u, 7); // detail 1
            bits.Add(false);
            for (int i = 0; i < 16; i++)
                bits.Add(true);
            bits.Add(false);
            AddBits(bits, 0, 7);                       // detail 2
            AddBits(bits, (uint)(start >> 32), 32);
            AddBits(bits, (uint)start, 32);
            AddBits(bits, (uint)(stop >> 32), 32);
            AddBits(bits, (uint)stop, 32);
            while (bits.Count < 8 * (ffByte + 30))
                bits.Add(false);
            byte[] rec = new byte[bits.Count / 8];
            for (int i = 0; i < bits.Count; i++)
                if (bits[i])
                    rec[i / 8] |= (byte)(1 << (i % 8));
            return rec;
        }

        static List<bool> Bmc(List<bool> bits)
        {
            List<bool> line = new List<bool>(new bool[8]);
            bool level = false;
            foreach (bool bit in bits)
            {
                level = !level;
                line.Add(level);
                if (bit)
                    level = !level;
                line.Add(level);
            }
            return line;
        }

        static void AddBits(List<bool> bits, uint value, int count)
        {
            for (int i = 0; i < count; i++)
                bits.Add(((value >> i) & 1) != 0);
        }

        static void AddSymbol(List<bool> bits, int symbol)
        {
            for (int i = 0; i < 5; i++)
                bits.Add(((symbol >> i) & 1) != 0);
        }

        /// <summary>CRC-32 of the PD spec (the Ethernet polynomial, reflected, inverted).</summary>
        public static uint Crc32(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
