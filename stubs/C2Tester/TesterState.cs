// Stands in for the C2 USB-PD tester hardware: the state the stand-in keeps (identity, register
// writes, attach state, FRAM image, CC-line stream) and how it answers each decoded frame.
// Frame layout: see BrivatraEthernetLink_C2 (2-byte length, kind, payload).
using System;
using System.Collections.Generic;
using System.Text;

namespace C2Tester
{
    public partial class TesterState
    {
        public const byte FRAME_COMMAND = 0x57, FRAME_READ = 0x52, FRAME_STREAM = 0x53, FRAME_ANSWER = 0x41;
        const byte DEST_CONFIG = 0xD5, DEST_RUNTIME = 0xDC;

        // Identity.
        public string FirmwareVersion = "C2-FW 4.2.0 (stand-in)";
        public string SerialNumber = "1234";
        public string EloadVersion = "EL-2.1.0";
        public string PpsVersion = "PPS-1.0.3";
        public byte ApplicationStatus = 0x01;

        // State set by writes.
        public readonly Dictionary<byte, byte[]> ConfigRegisters = new Dictionary<byte, byte[]>();
        public readonly Dictionary<byte, byte[]> RuntimeRegisters = new Dictionary<byte, byte[]>();
        public readonly List<byte[]> Commands = new List<byte[]>();
        public byte Mode = 0;
        public bool Attached = false;
        public bool Streaming = false;
        public int StreamBufferSize = 1024;
        public ulong TimeStamp = 0;
        public TimeSpan ClockOffset = TimeSpan.Zero;
        public ushort AdcSample = 0x0800;
        public uint[] SourceCapabilities = { (1u << 26) | (100u << 10) | 300u };   // fixed 5 V, 3 A, USB comms capable
        public uint[] SinkCapabilities = { (100u << 10) | 300u };
        public readonly byte[] Fram = NewFramImage();
        // Test-support families (D5 00 [family] [item] ...), kept by family << 8 | item.
        public readonly Dictionary<int, byte[]> FamilyRegisters = new Dictionary<int, byte[]>();
        public byte ActiveCcLine = 1;
        public byte FunctionalStatus = 0;            // 1: the functional test finished
        public int FoldbackCurrent_mA = 0, FoldbackVoltage_mV = 5000;
        public int HsadcCount = 0;
        public string SsblVersion = "3_1";          // boot loader version "major_minor", as the update reads it
        // Supplies and loads the LSADC reads measure: tester VBUS (93) and VCONN (A3 01) set points,
        // e-load currents (72, 90) and VCONN load power (90), through a cable of CableOhms from port A to B.
        public double VbusVolts = 0, VconnVolts = 5, VbusLoadAmps = 0, VconnLoadAmps = 0, VconnLoadWatts = 0;
        public double CableOhms = 0.1;
        /// <summary>pcX update state: 0 until an update is asked for; the stand-in holds no pcX firmware folder (169).</summary>
        public byte PcxState = 0;
        // Boot loader mode by side (Check_Program_Mode value): DD program, EE boot (Get_Program_Mode).
        public readonly Dictionary<byte, byte> ProgramMode = new Dictionary<byte, byte> { { 208, 0xDD }, { 209, 0xDD }, { 0xCE, 0xDD }, { 0xCF, 0xDD } };
        // Firmware images written through the boot loader and their write status (SSBLWriteStatus: 0 none, 2 written, 3 failed), by Firmware_Selection value.
        public readonly Dictionary<byte, List<byte>> FirmwareImages = new Dictionary<byte, List<byte>>();
        public readonly Dictionary<byte, byte> WriteStatus = new Dictionary<byte, byte>();
        readonly Queue<byte> m_Stream = new Queue<byte>();
        byte[] m_Pending = null;

        /// <summary>
        /// FRAM image of layout revision 9: 0A 0A header, total length 1422 (LE) at 2, revision at
        /// 7, the serial number block at 1381 (BLOCK_START 0A0A, BLOCK_ID 19, SerialNumber LE at 1384 as read,
        /// delimiter ';' at 1418) and the end marker (';' up to the last byte, four in a row).
        /// Licence bytes stay zero: no licence, no demo period.
        /// </summary>
        static byte[] NewFramImage()
        {
            byte[] f = new byte[8192];
            int length = 1422;
            f[0] = 0x0A; f[1] = 0x0A;
            f[2] = (byte)length; f[3] = (byte)(length >> 8);
            f[4] = 0x0A; f[5] = 0x0A; f[7] = 9;                  // SYSTEM_DETAILS block (id 0), layout revision 9
            // ADC bank 1 (block 3, 80-370): per channel [bank 1] [channel] ['A'|'V'] then five (value, count) pairs up to ';',
            // the counts the stand-in's LSADC reads give (Count): currents in 10 mA (0, 1.5, 3, 4.5, 6 A),
            // voltages in 100 mV (0, 5, 10, 15, 20 V).
            int a = 80;
            f[a++] = 0x0A; f[a++] = 0x0A; f[a++] = 3;
            foreach (byte ch in new byte[] { 0, 1, 2, 3, 4, 5, 9, 10, 11, 12, 13, 14 })
            {
                bool volts = IsVoltageChannel(ch);
                f[a++] = 1; f[a++] = ch; f[a++] = (byte)(volts ? 'V' : 'A');
                for (int k = 0; k < 5; k++)
                {
                    int v = volts ? 50 * k : 150 * k, count = Count(ch, volts ? v / 10.0 : v / 100.0);
                    f[a++] = (byte)v; f[a++] = (byte)(v >> 8);
                    f[a++] = (byte)count; f[a++] = (byte)(count >> 8);
                }
                f[a++] = 0x3B;
            }
            // Calibration details (block 2) after it: calibration date and due date (day, month, year LE), a 20-byte
            // name and ';' (the decoder reads the name from the byte after the year): calibrated today, due in a year.
            f[a++] = 0x0A; f[a++] = 0x0A; f[a++] = 2;
            foreach (DateTime d in new[] { DateTime.Today, DateTime.Today.AddYears(1) })
            {
                f[a++] = (byte)d.Day; f[a++] = (byte)d.Month; f[a++] = (byte)d.Year; f[a++] = (byte)(d.Year >> 8);
            }
            f[a + 20] = 0x3B;
            // Noise calibration (block 9) at 871: bytes up to ';', 16 noise board counts (0) then the TBT
            // VCONN offsets the connect reads (port A CC1, port B CC1, port A, port B; in 1/20 W): 1.5 W each.
            f[871] = 0x0A; f[872] = 0x0A; f[873] = 9;
            for (int i = 890; i < 894; i++)
                f[i] = 30;
            f[894] = 0x3B;
            // Customized cable IR drop records (block 18) at 1241, 35 bytes each, one per cable location 1-4: the 34
            // bytes a calibration writes (location byte, name, flag, resistances; here the location byte alone) and ';'.
            f[1238] = 0x0A; f[1239] = 0x0A; f[1240] = 18;
            for (int loc = 1; loc <= 4; loc++)
            {
                f[1241 + 35 * (loc - 1)] = (byte)loc;
                f[1241 + 35 * loc - 1] = 0x3B;
            }
            f[1381] = 0x0A; f[1382] = 0x0A; f[1383] = 19;
            for (int i = 1418; i < length; i++)
                f[i] = 0x3B;
            return f;
        }

        /// <summary>Decodes one frame; returns the answer payload, or null when none is due.</summary>
        public byte[] Handle(byte kind, byte[] p)
        {
            switch (kind)
            {
                case FRAME_COMMAND:
                    Command(p);
                    return null;
                case FRAME_READ:
                    byte[] a = m_Pending ?? RegisterRead(p);
                    m_Pending = null;
                    return a;
                case FRAME_STREAM:
                    return p.Length > 0 && p[0] == 1 ? NextLsadcBuffer() : NextStreamBuffer();
                default:
                    return new byte[0];
            }
        }

        void Command(byte[] p)
        {
            if (p.Length == 0)
                return;
            Commands.Add(p);
            switch (p[0])
            {
                case 0x6B: // FRAM write: 6B 01 xx [n+2] hi lo data
                    FramWrite(p);
                    return;
                case 0x6C: // FRAM read: 6C 01 xx n 02 hi lo
                    if (p.Length >= 7)
                    {
                        int addr = (p[5] << 8) | p[6];
                        int serial;
                        if (int.TryParse(SerialNumber, out serial))   // the serial number block holds the tester's serial number
                        {
                            Fram[1384] = (byte)serial; Fram[1385] = (byte)(serial >> 8);
                        }
                        int n = Math.Min(p[3], Fram.Length - addr);
                        m_Pending = new byte[Math.Max(n, 0)];
                        Array.Copy(Fram, addr, m_Pending, 0, m_Pending.Length);
                    }
                    return;
                case 0x18: // attach 18 01 / detach 18 00
                    if (p.Length >= 2)
                        SetAttached(p[1] == 0x01);
                    return;
                case DEST_CONFIG:
                    if (p.Length >= 3)
                        Config(Slice(p, 2));
                    return;
                case DEST_RUNTIME:
                    if (p.Length >= 3)
                        Runtime(Slice(p, 2));
                    return;
                default: // other register codes are kept as written
                    if (p.Length >= 3)
                        RuntimeRegisters[p[0]] = Slice(p, 2);
                    return;
            }
        }

        void FramWrite(byte[] p)
        {
            if (p.Length >= 6)
            {
                int addr = (p[4] << 8) | p[5];
                int n = Math.Min(p[3] - 2, p.Length - 6);
                if (n > 0 && addr + n <= Fram.Length)
                    Array.Copy(p, 6, Fram, addr, n);
            }
        }

        void Config(byte[] d)
        {
            ConfigRegisters[d[0]] = d;
            if (d[0] == 0x6B)                                   // FRAM write as a configuration write
                FramWrite(d);
            else if (d[0] == 0x93 && d.Length >= 4)             // 93 [port] [VBUS mV]
                VbusVolts = (d[2] | (d[3] << 8)) / 1000.0;
            else if (d[0] == 0x72 && d.Length >= 6)             // 72 [e-load] [on] [operation] [mA]: VCONN e-loads 2, 8, 20, else VBUS
            {
                double amps = d[2] == 1 ? (d[4] | (d[5] << 8)) / 1000.0 : 0;
                if (d[1] == 2 || d[1] == 8 || d[1] == 20) VconnLoadAmps = amps; else VbusLoadAmps = amps;
            }
            else if (d[0] == 0x90 && d.Length >= 10)            // 90 [port] [on] [VBUS mA] [VCONN load] [CR] [VCONN mW]
            {
                VbusLoadAmps = d[2] == 1 ? (d[3] | (d[4] << 8)) / 1000.0 : 0;
                VconnLoadWatts = d[2] == 1 && d[5] == 1 ? (d[7] | (d[8] << 8)) / 1000.0 : 0;
            }
            else if (d[0] == 0x14 && d.Length >= 2)
                Mode = d[1];
            else if ((d[0] == 0x13 || d[0] == 0x15 || d[0] == 0x18) && d.Length >= 2) // role, contract, loopback mode (TesterState.Dut.cs)
                ContractSetting(d);
            else if ((d[0] == 0x8E || d[0] == 0x8F) && d.Length >= 2) // source / sink capabilities
            {
                uint[] pdos = new uint[Math.Min(d[1], (d.Length - 2) / 4)];
                for (int i = 0; i < pdos.Length; i++)
                    pdos[i] = BitConverter.ToUInt32(d, 2 + 4 * i);
                if (d[0] == 0x8E) SourceCapabilities = pdos; else SinkCapabilities = pdos;
            }
            else if (d[0] >= 0xA0 && d[0] <= 0xAA && d.Length >= 2)
                Family(d);
            else if (d[0] == 0x73 && d.Length >= 9 && d[5] != 0xFF && d[1] != 0xFF) // clock set
                ClockOffset = new DateTime(d[7] | (d[8] << 8), d[6], d[5], d[3], d[2], d[1]) - DateTime.Now;
            else if (d[0] == 0xFE && d.Length >= 5 && d[1] == 0x01 && d[2] == 0x00)
            {
                if (d[3] == 0x05)
                    StreamBufferSize = new[] { 1024, 8192, 8192, 16384, 32768, 63488 }[Math.Min((int)d[4], 5)];
                else if (d[3] == 0x06)
                {
                    bool started = !Streaming && d[4] == 0x01;
                    Streaming = d[4] == 0x01;
                    StreamDpAux(d.Length > 5 ? d[5] : (byte)1);
                    if (started)
                        DutContract();                          // a capture started with the tester's role set
                }
                else if (d[3] == 0x08)
                    TimeStamp = 0;
            }
        }

        /// <summary>Boot loader side of a Firmware_Selection value (DPAUX 5, USB 8, e-load 1, PPS 2).</summary>
        static byte Side(byte firmware)
        {
            switch (firmware)
            {
                case 5: return 208;
                case 8: return 209;
                case 1: return 0xCE;
                default: return 0xCF;
            }
        }

        void Family(byte[] d)
        {
            FamilyRegisters[(d[0] << 8) | d[1]] = d;
            int cmd = (d[0] << 8) | d[1];
            byte fw = d.Length > 2 ? d[2] : (byte)0;
            switch (cmd)
            {
                case 0xA202: // load up to foldback: the stand-in's source folds back at the configured maximum
                    if (d.Length >= 10) FoldbackCurrent_mA = d[7] | (d[8] << 8);
                    break;
                case 0xA605: // HSADC capture: up to 500 samples kept
                    if (d.Length >= 6) HsadcCount = (int)Math.Min(BitConverter.ToUInt32(d, 2), 500u);
                    break;
                case 0xA701: FunctionalStatus = 1; break;   // no test to run: reported finished
                case 0xA703: FunctionalStatus = 0; break;
                case 0xA801: // boot (1, 3) or program (2, 4) mode
                    if (d.Length >= 4) ProgramMode[Side(fw)] = (byte)(d[3] == 1 || d[3] == 3 ? 0xEE : 0xDD);
                    break;
                case 0xA803: // flash erase, boot mode only
                    if (ProgramMode[Side(fw)] == 0xEE) { FirmwareImages[fw] = new List<byte>(); WriteStatus[fw] = 0; }
                    break;
                case 0xA805: PcxState = 169; break;   // pcX update: no firmware folder here
                case 0xA301: if (d.Length >= 4) VconnVolts = (d[2] | (d[3] << 8)) / 1000.0; break;   // tester VCONN mV
                case 0xA804: // data chunk: written only in boot mode after an erase
                    int n = d.Length >= 5 ? d[3] | (d[4] << 8) : 0;
                    bool ok = ProgramMode[Side(fw)] == 0xEE && FirmwareImages.ContainsKey(fw) && d.Length >= 5 + n;
                    if (ok) { for (int i = 0; i < n; i++) FirmwareImages[fw].Add(d[5 + i]); }
                    WriteStatus[fw] = (byte)(ok ? 2 : 3);
                    break;
            }
        }

        void Runtime(byte[] d)
        {
            RuntimeRegisters[d[0]] = d;
            switch (d[0])
            {
                case 0x01: m_Pending = Text(FirmwareVersion); break;
                case 0x02: m_Pending = Text(SerialNumber); break;
                case 0x03: m_Pending = Text(EloadVersion); break;
                case 0x04: m_Pending = new[] { ApplicationStatus }; break;
                case 0x05: m_Pending = new[] { (byte)((Attached ? 0x01 : 0) | 0x02 | 0x04) }; break; // attached, source, DFP
                case 0x06: m_Pending = Text(PpsVersion); break;
                case 0x07: m_Pending = new byte[] { 0x07 }; break; // noise board and both e-loads present
                case 0x08: // clock: s m h weekday date month year
                    DateTime c = DateTime.Now + ClockOffset;
                    m_Pending = new byte[] { (byte)c.Second, (byte)c.Minute, (byte)c.Hour, (byte)((int)c.DayOfWeek + 1), (byte)c.Day, (byte)c.Month, (byte)c.Year, (byte)(c.Year >> 8) };
                    break;
                case 0x20: m_Pending = new[] { ActiveCcLine }; break;
                case 0x21: m_Pending = new[] { FunctionalStatus }; break;
                case 0x22: // LSADC channels 0-3 with the time
                    m_Pending = new byte[1 + 4 * 7];
                    m_Pending[0] = 4;
                    for (int i = 0; i < 4; i++)
                    {
                        m_Pending[1 + 7 * i] = (byte)i;
                        int raw = AdcCount(i); m_Pending[2 + 7 * i] = (byte)raw; m_Pending[3 + 7 * i] = (byte)(raw >> 8);
                        BitConverter.GetBytes((uint)TimeStamp).CopyTo(m_Pending, 4 + 7 * i);
                    }
                    break;
                case 0x23: m_Pending = new byte[] { (byte)FoldbackCurrent_mA, (byte)(FoldbackCurrent_mA >> 8), (byte)FoldbackVoltage_mV, (byte)(FoldbackVoltage_mV >> 8), 0, 0 }; break;
                case 0x24: // boot loader mode of a side
                    byte mode;
                    m_Pending = new[] { d.Length > 1 && ProgramMode.TryGetValue(d[1], out mode) ? mode : (byte)0xDD };
                    break;
                case 0x25: // write status of a firmware
                    byte status;
                    m_Pending = new[] { d.Length > 1 && WriteStatus.TryGetValue(d[1], out status) ? status : (byte)0 };
                    break;
                case 0x26: m_Pending = new byte[] { 1 }; break;
                case 0x27: m_Pending = new byte[18]; m_Pending[16] = 40; m_Pending[17] = 45; break;   // no errors, PHY 40 C, FPGA 45 C
                case 0x28: m_Pending = new byte[6]; break;                                           // PDM test completed, data index 0
                case 0x29: // DP configuration VDO: pin assignment, signalling, configure as UFP_D
                    m_Pending = d.Length >= 6 ? BitConverter.GetBytes((uint)((d[5] << 8) | (d[4] << 2) | 0x2)) : new byte[4];
                    break;
                case 0xB2: // B2 42 [tester]: the Source_Capabilities message on the line, [length LE16] [header LE16] [data objects LE32]
                    if (d.Length > 1 && d[1] == 0x42)
                    {
                        m_Pending = new byte[4 + 4 * SourceCapabilities.Length];
                        m_Pending[0] = (byte)(m_Pending.Length - 2);
                        BitConverter.GetBytes(PdMessage.Header(1, 0, true, SourceCapabilities.Length)).CopyTo(m_Pending, 2);
                        for (int i = 0; i < SourceCapabilities.Length; i++)
                            BitConverter.GetBytes(SourceCapabilities[i]).CopyTo(m_Pending, 4 + 4 * i);
                    }
                    break;
                case 0x2A: m_Pending = Text(SsblVersion); break;
                case 0x2C: m_Pending = new byte[] { PcxState, 0, 0 }; break;   // pcX update state, percent, stage
                case 0x2B: // HSADC samples
                    m_Pending = new byte[2 + 2 * HsadcCount];
                    m_Pending[0] = (byte)HsadcCount; m_Pending[1] = (byte)(HsadcCount >> 8);
                    for (int i = 0; i < HsadcCount; i++) { m_Pending[2 + 2 * i] = (byte)AdcSample; m_Pending[3 + 2 * i] = (byte)(AdcSample >> 8); }
                    break;
                case 0x09: // LSADC samples, one per channel asked (09 [count] [channel...])
                    m_Pending = new byte[2 * (d.Length > 1 ? d[1] : 0)];
                    for (int i = 0; i < m_Pending.Length; i += 2)
                    {
                        int raw = d.Length > 2 + i / 2 ? AdcCount(d[2 + i / 2]) : AdcSample;
                        m_Pending[i] = (byte)raw; m_Pending[i + 1] = (byte)(raw >> 8);
                    }
                    break;
            }
        }

        /// <summary>
        /// On attach with capture on, the tester (source) and a simple sink partner run an
        /// explicit contract; each message and its GoodCRC go to the CC-line stream.
        /// </summary>
        void SetAttached(bool attached)
        {
            Attached = attached;
            if (!attached || !Streaming)
                return;
            if (SourceCapabilities.Length == 0)
                return;
            uint current = SourceCapabilities[0] & 0x3FF;
            uint rdo = (1u << 28) | (current << 10) | current;    // object position 1, its full current
            Exchange(true, PdMessage.Header(1, 0, true, SourceCapabilities.Length), SourceCapabilities);   // Source_Capabilities
            Exchange(false, PdMessage.Header(2, 0, false, 1), rdo);     // Request
            Exchange(true, PdMessage.Header(3, 1, true, 0));            // Accept
            Exchange(true, PdMessage.Header(6, 2, true, 0));            // PS_RDY
        }

        void Exchange(bool fromTester, ushort header, params uint[] data)
        {
            AddRecord(fromTester, header, data);
            bool replierIsSource = !((header & 0x0100) != 0);
            AddRecord(!fromTester, PdMessage.Header(1, (header >> 9) & 7, replierIsSource, 0), new uint[0]);  // GoodCRC
        }

        void AddRecord(bool fromTester, ushort header, uint[] data)
        {
            ulong start = TimeStamp;
            TimeStamp += 50000;    // 10 ns ticks: 0.5 ms on the line, then 50 us to the next message
            foreach (byte b in PdMessage.StreamRecord(fromTester, header, data, start, TimeStamp))
                m_Stream.Enqueue(b);
            TimeStamp += 5000;
        }

        /// <summary>Streamer buffer: count (2 bytes LE), 2 header bytes, 8-byte timestamp, raw bytes.</summary>
        byte[] NextStreamBuffer()
        {
            int count = Math.Min(m_Stream.Count, StreamBufferSize - 12);
            byte[] b = new byte[12 + count];
            b[0] = (byte)count; b[1] = (byte)(count >> 8);
            b[2] = (byte)(count > 0 ? 1 : 0);
            BitConverter.GetBytes(TimeStamp).CopyTo(b, 4);
            for (int i = 0; i < count; i++)
                b[12 + i] = m_Stream.Dequeue();
            return b;
        }

        /// <summary>
        /// LSADC streamer buffer, while capturing: count (2 bytes LE), DMA index, overflow, 8 bytes, then
        /// words (channel in the top 4 bits, 12-bit value): the timestamp as four channel-15 words, 12 bits
        /// each, low first, and a reading (AdcCount) of each channel the LSADC set-ups (A6 09, 0A, 0B) name, else channel 0.
        /// </summary>
        byte[] NextLsadcBuffer()
        {
            List<byte> words = new List<byte>();
            if (Streaming)
            {
                byte[] setup;
                List<byte> set = new List<byte>();
                for (int adc = 0xA609; adc <= 0xA60B; adc++)
                    if (FamilyRegisters.TryGetValue(adc, out setup) && setup.Length > 4)
                        set.AddRange(Slice(setup, 4));
                byte[] channels = set.Count > 0 ? set.ToArray() : new byte[1];
                for (int i = 0; i < 4; i++)
                    words.AddRange(new[] { (byte)(TimeStamp >> (12 * i)), (byte)(0xF0 | ((TimeStamp >> (12 * i + 8)) & 0x0F)) });
                foreach (byte channel in channels)
                {
                    int raw = AdcCount(channel);
                    words.AddRange(new[] { (byte)raw, (byte)((channel << 4) | ((raw >> 8) & 0x0F)) });
                }
                TimeStamp += 100;
            }
            byte[] b = new byte[12 + words.Count];
            b[0] = (byte)words.Count; b[1] = (byte)(words.Count >> 8);
            b[2] = 1;
            words.CopyTo(b, 12);
            return b;
        }

        static bool IsVoltageChannel(int ch) { return ch == 3 || ch == 4 || ch == 5 || ch == 12 || ch == 13 || ch == 14; }

        /// <summary>
        /// Count of a calibrated channel (the FRAM's ADC bank 1) for what it measures: port A at the supplies,
        /// port B past the cable's drop, the e-load currents on both ends (each adds the VCONN load power);
        /// other channels read AdcSample.
        /// </summary>
        int AdcCount(int ch)
        {
            double vconnAmps = VconnLoadAmps + (VconnVolts > 0 ? VconnLoadWatts / VconnVolts : 0);
            double value;
            switch (ch)
            {
                case 0: case 9: value = VbusLoadAmps; break;
                case 3: value = VbusVolts; break;
                case 12: value = Math.Max(0, VbusVolts - VbusLoadAmps * CableOhms); break;
                case 1: case 2: case 10: case 11: value = vconnAmps; break;
                case 4: case 5: value = VconnVolts; break;
                case 13: case 14: value = Math.Max(0, VconnVolts - VconnLoadAmps * CableOhms); break;
                default: return AdcSample;
            }
            return Count(ch, value);
        }

        /// <summary>Count a calibrated channel reads for a value: voltages 0-25.5 V at 0-4095, currents 0-6 A at 100-4095.</summary>
        static int Count(int ch, double value)
        {
            return IsVoltageChannel(ch) ? (int)Math.Round(value / 25.5 * 4095) : (int)Math.Round(100 + value / 6.0 * 3995);
        }

        static byte[] Text(string s) { return Encoding.ASCII.GetBytes(s + "\0"); }

        static byte[] Slice(byte[] p, int from)
        {
            byte[] r = new byte[p.Length - from];
            Array.Copy(p, from, r, 0, r.Length);
            return r;
        }
    }
}
