/*
 * Thunderbolt data exchanged with the UI. TBTSelfCalibrationData selects a port and CC line, and
 * ThunderboltPowerData carries four voltage readings keyed by fixed labels, plus instruction texts
 * for the user.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork.WebAppModels
{
    namespace Thunderbolt
    {
        public class TBTSelfCalibrationData
        {
            public bool IsPortA { get; set; }
            public bool IsCC1 { get; set; }
        }

        public class ThunderboltPowerData
        {
            public ThunderboltPowerData()
            {
                // The dictionary starts with exactly these four labels mapped to empty strings,
                // and the UI fills in the values. Adding any of these labels again would throw,
                // because Dictionary.Add rejects duplicate keys.
                VoltageValues = new Dictionary<string, string>();
                VoltageValues.Add("Port A VBUS (V)", string.Empty);
                VoltageValues.Add("Port A VCONN (V)", string.Empty);
                VoltageValues.Add("Port B VBUS (V)", string.Empty);
                VoltageValues.Add("Port B VCONN (V)", string.Empty);
                DMMInstruction = "Please provide the VBUS/VCONN measurement reading from external equipment";
                PDODetails = string.Empty;
                IsPortB = false;
                CustomerInst = "Please dont remove cable or test fixture or UUT during the test execution";
            }
            /// <summary>
            /// PDOIndex has no default and stays null until set, unlike the other strings, which
            /// start with text or empty.
            /// </summary>
            public bool IsPortB { get; set; }
            public string PDOIndex { get; set; }
            public Dictionary<string, string> VoltageValues { get; set; }
            public string DMMInstruction { get; set; }
            public string PDODetails { get; set; }
            public string CustomerInst { get; set; }
        }
    }
}
