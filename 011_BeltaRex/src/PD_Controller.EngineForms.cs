using System.Collections.Generic;
using System.Linq;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>Capability and e-load settings in the forms the test engine calls them.</summary>
    public partial class PD_Controller
    {
        /// <summary>
        /// The tester's Source_Capabilities from the engine's PDO list (voltage and current of each profile);
        /// the (volts, amps) pairs after it are sent when the list is empty.
        /// </summary>
        public bool SetSourceCapabilities(List<PowerProfile> pdos, double v1 = 5, double i1 = 0.1, double v2 = 0, double i2 = 0, double v3 = 0, double i3 = 0)
        {
            if (pdos == null || pdos.Count == 0)
                return SetSourceCapabilities(v3 > 0 ? 3 : v2 > 0 ? 2 : 1, v1, i1, v2, i2, v3, i3);
            return WriteCapabilities(0x8E, "SetSourceCapabilities", pdos.Count, pdos.SelectMany(p => new[] { p.Voltage, p.Current }).ToArray());
        }

        /// <summary>The tester's Sink_Capabilities from the engine's PDO list; the pairs after it as for the source.</summary>
        public bool SetSinkCapabilities(List<PowerProfile> pdos, double v1 = 5, double i1 = 0.1, double v2 = 0, double i2 = 0, double v3 = 0, double i3 = 0)
        {
            if (pdos == null || pdos.Count == 0)
                return SetSinkCapabilities(v3 > 0 ? 3 : v2 > 0 ? 2 : 1, v1, i1, v2, i2, v3, i3);
            return WriteCapabilities(0x8F, "SetSinkCapabilities", pdos.Count, pdos.SelectMany(p => new[] { p.Voltage, p.Current }).ToArray());
        }

        /// <summary>
        /// Turns the listed e-loads on or off, each at its configured value; with no list, off turns every
        /// e-load of the tester off. 1 when every write went out.
        /// </summary>
        public int ConfigEload(bool enable, List<EloadConfig> eloadConfigs = null)
        {
            IEnumerable<int> indices = eloadConfigs != null ? eloadConfigs.Select(c => (int)c.eloadInd)
                                       : System.Enum.GetValues(typeof(C2EloadInd)).Cast<int>().Distinct();
            int result = 1;
            foreach (int index in indices)
            {
                double value = eloadConfigs?.First(c => (int)c.eloadInd == index).dEloadValue ?? 0;
                result &= ConfigEload(index, value, enable);
            }
            return result;
        }
    }
}
