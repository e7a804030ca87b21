// Stands in for the C2 USB-PD tester hardware: encodes the PD messages the stand-in's CC line
// carries into streamer records (4b5b line bits, codeword marker, timestamps).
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
        /// One streamer record: preamble, SOP, header and data objects, CRC-32 and EOP as 4b5b
        /// symbols (each symbol and byte sent bit 0 first), then the codeword marker F0 FF 0F and
        /// 29 bytes: start and stop timestamps (8 bytes LE each), detail word 1 (bit 0: sent by the
        /// tester), detail word 2, 5 reserved.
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
            List<byte> rec = new List<byte>();
            for (int i = 0; i < bits.Count; i += 8)
            {
                int v = 0;
                for (int j = 0; j < 8 && i + j < bits.Count; j++)
                    if (bits[i + j]) v |= 1 << j;
                rec.Add((byte)v);
            }
            rec.AddRange(new byte[] { 0xF0, 0xFF, 0x0F });
            rec.AddRange(BitConverter.GetBytes(start));
            rec.AddRange(BitConverter.GetBytes(stop));
            rec.AddRange(BitConverter.GetBytes(fromTester ? 1u : 0u));
            rec.AddRange(BitConverter.GetBytes(0u));
            rec.AddRange(new byte[5]);
            return rec.ToArray();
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
