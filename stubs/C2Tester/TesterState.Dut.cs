// Stands in for the C2 USB-PD tester hardware: a device under test on the stand-in's CC line, its
// power role and fixed PDOs given by the --dut option, and the contract it makes with the tester in
// the power role the host set (D5 00 13 [role], PD_Controller.Modes.cs) when the host puts the tester
// in loopback mode (D5 00 18 05) while capture is on, or starts the capture with that role set.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace C2Tester
{
    /// <summary>A DUT: provider (it sends Source_Capabilities) or consumer (it requests power), and its fixed PDOs.</summary>
    public class Dut
    {
        public bool Provider;
        public uint[] Pdos;

        /// <summary>"provider:5/3,9/2,15/3" or "consumer:5/3": the role, then volts/amps of each fixed PDO.</summary>
        public static Dut Parse(string spec)
        {
            string[] parts = spec.Split(':');
            if (parts.Length != 2 || (parts[0] != "provider" && parts[0] != "consumer"))
                throw new ArgumentException("--dut provider|consumer:V/A[,V/A...]");
            List<uint> pdos = new List<uint>();
            foreach (string pdo in parts[1].Split(','))
            {
                string[] va = pdo.Split('/');
                double volts = double.Parse(va[0], CultureInfo.InvariantCulture), amps = double.Parse(va[1], CultureInfo.InvariantCulture);
                pdos.Add(((uint)Math.Round(volts * 20) & 0x3FF) << 10 | ((uint)Math.Round(amps * 100) & 0x3FF));
            }
            return new Dut { Provider = parts[0] == "provider", Pdos = pdos.ToArray() };
        }
    }

    public partial class TesterState
    {
        public Dut Dut = null;
        /// <summary>The tester's power role (13 [role]): 0 sink, 1 source, 2 DRP; 0xFF until set.</summary>
        public byte TesterRole = 0xFF;
        /// <summary>15 01: as sink, the tester requests from the provider's Source_Capabilities.</summary>
        public bool ProviderRdo = false;

        /// <summary>13 [role], 15 [setting] and the loopback mode 18 05 (the tester starts communicating).</summary>
        void ContractSetting(byte[] d)
        {
            if (d[0] == 0x13)
                TesterRole = d[1];
            else if (d[0] == 0x15)
                ProviderRdo |= d[1] == 0x01;
            else if (d[1] == 0x05)
                DutContract();
        }

        /// <summary>
        /// With capture on, a DUT of the other role makes its contract with the tester, each message
        /// and its GoodCRC on the CC-line stream. Provider DUT: its Source_Capabilities, the tester's
        /// Request (when 15 01 is set) for the DUT PDO of its first sink PDO's voltage, Accept, PS_RDY.
        /// Consumer DUT: the tester's Source_Capabilities, the DUT's Request for the tester PDO of its
        /// first PDO's voltage, Accept, PS_RDY, then the tester's Get_Sink_Cap and the DUT's Sink_Capabilities.
        /// </summary>
        void DutContract()
        {
            if (Dut == null || !Streaming || TesterRole > 2 || (TesterRole == 1 || (TesterRole == 2 && !Dut.Provider)) == Dut.Provider)
                return;
            if (Dut.Provider)
            {
                Exchange(false, PdMessage.Header(1, 0, true, Dut.Pdos.Length), Dut.Pdos);
                if (!ProviderRdo || SinkCapabilities.Length == 0)
                    return;
                Exchange(true, PdMessage.Header(2, 0, false, 1), Rdo(Dut.Pdos, SinkCapabilities[0]));
                Exchange(false, PdMessage.Header(3, 1, true, 0));
                Exchange(false, PdMessage.Header(6, 2, true, 0));
            }
            else if (SourceCapabilities.Length > 0)
            {
                Exchange(true, PdMessage.Header(1, 0, true, SourceCapabilities.Length), SourceCapabilities);
                Exchange(false, PdMessage.Header(2, 0, false, 1), Rdo(SourceCapabilities, Dut.Pdos[0]));
                Exchange(true, PdMessage.Header(3, 1, true, 0));
                Exchange(true, PdMessage.Header(6, 2, true, 0));
                Exchange(true, PdMessage.Header(8, 3, true, 0));
                Exchange(false, PdMessage.Header(4, 1, false, Dut.Pdos.Length), Dut.Pdos);
            }
        }

        /// <summary>
        /// Request for the source PDO of the sink PDO's voltage (else the first): operating and maximum
        /// current the sink's, capped at the source's with the capability mismatch bit set.
        /// </summary>
        static uint Rdo(uint[] sourcePdos, uint sinkPdo)
        {
            int pos = Array.FindIndex(sourcePdos, p => ((p >> 10) & 0x3FF) == ((sinkPdo >> 10) & 0x3FF));
            uint source = sourcePdos[Math.Max(pos, 0)];
            uint wanted = sinkPdo & 0x3FF, current = Math.Min(wanted, source & 0x3FF);
            return (uint)(Math.Max(pos, 0) + 1) << 28 | (wanted > current ? 1u << 26 : 0) | current << 10 | current;
        }
    }
}
