using System.Collections.Generic;
using System.Linq;
using NorveVo;

namespace NorveVo.Tests
{
    /// <summary>
    /// Builds streamer records the way the tester delivers them: the BMC half-bits of one PD packet,
    /// then the codeword with the message details and the start/stop timestamps; every byte bit-reversed.
    /// </summary>
    static class CcLineEncoder
    {
        static readonly uint[] Sym = { 0x1E, 0x09, 0x14, 0x15, 0x0A, 0x0B, 0x0E, 0x0F, 0x12, 0x13, 0x16, 0x17, 0x1A, 0x1B, 0x1C, 0x1D };

        public static uint Crc32(IEnumerable<byte> data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        static void AddSymbol(List<int> bits, uint sym)
        {
            for (int i = 0; i < 5; i++)
                bits.Add((int)(sym >> i) & 1);
        }

        static void AddNibbles(List<int> bits, uint value, int count)
        {
            for (int i = 0; i < count; i++)
                AddSymbol(bits, Sym[(value >> (4 * i)) & 0xF]);
        }

        /// <summary>
        /// Header for an SOP message: type, data role, spec revision 3.0, power role, message ID, data object count.
        /// </summary>
        public static uint Header(uint type, bool source, uint msgId, int dataObjects)
        {
            return type | (source ? (1u << 5) | (1u << 8) : 0) | (2u << 6) | (msgId << 9) | ((uint)dataObjects << 12);
        }

        public static byte Reverse(byte b)
        {
            byte r = 0;
            for (int i = 0; i < 8; i++)
                r |= (byte)(((b >> i) & 1) << (7 - i));
            return r;
        }

        /// <summary>
        /// The PD bits of one SOP packet: preamble, ordered set, header, data objects, CRC (xor crcError), EOP.
        /// </summary>
        public static List<int> PacketBits(uint crcError, uint header, params uint[] dataObjects)
        {
            List<int> bits = new List<int>();
            for (int i = 0; i < 64; i++)
                bits.Add(i % 2);
            foreach (uint k in new uint[] { 0x18, 0x18, 0x18, 0x11 })
                AddSymbol(bits, k);
            List<byte> crcBytes = new List<byte> { (byte)header, (byte)(header >> 8) };
            AddNibbles(bits, header, 4);
            foreach (uint d in dataObjects)
            {
                AddNibbles(bits, d, 8);
                crcBytes.AddRange(new[] { (byte)d, (byte)(d >> 8), (byte)(d >> 16), (byte)(d >> 24) });
            }
            AddNibbles(bits, Crc32(crcBytes) ^ crcError, 8);
            AddSymbol(bits, 0x0D);
            return bits;
        }

        public static PDMessageStSpCwInd Record(bool tester, byte time, uint header, params uint[] dataObjects)
        {
            List<int> bits = PacketBits(0, header, dataObjects);

            // BMC: the line toggles at every bit start and again mid-bit for a 1; one idle half-bit first
            List<int> half = new List<int> { 0 };
            int level = 0;
            foreach (int b in bits)
            {
                level ^= 1;
                half.Add(level);
                level ^= b;
                half.Add(level);
            }
            while (half.Count % 8 != 0 || half.Count < bits.Count * 2 + 16)
                half.Add(0);
            List<byte> view = new List<byte>();
            for (int i = 0; i < half.Count; i += 8)
                view.Add((byte)half.Skip(i).Take(8).Aggregate(0, (a, h) => (a << 1) | h));
            int codeWordIndex = view.Count;

            byte[] tail = new byte[31];
            tail[0] = (byte)((tester ? 1 : 0) << 1);
            tail[1] = tail[2] = 0xFF;
            tail[9] = tail[10] = tail[17] = tail[18] = Reverse(time); // time stamps are read without bit reversal
            view.AddRange(tail);

            PDMessageStSpCwInd record = new PDMessageStSpCwInd(codeWordIndex);
            record.Rawdatalst.AddRange(view.Select(Reverse));
            return record;
        }
    }
}
