/*
 * A settable record that pairs date and time strings with MISC, VBUS and VCONN error flags for the
 * E_Load and PPS groups and with temperatures for heat sinks, boards, dies, the Ethernet PHY and
 * the FPGA. Until assigned, the flags are false and the readings zero.
 */
using AppFrameWork;
using SelvaDex;
using System.Windows;
using System.Windows.Controls;

namespace USB_PDModule.Temperature
{
    public class TemperatureData
    {
        /// <summary>
        /// Date and Time are plain strings; nothing here parses or checks them.
        /// </summary>
        public string Date { get; set; }
        public string Time { get; set; }

        public bool E_Load_MISC_Error { get; set; }
        public bool E_Load_VBUS_Error { get; set; }
        public bool E_Load_VCONN_Error { get; set; }

        public bool PPS_MISC_Error { get; set; }
        public bool PPS_VBUS_Error { get; set; }
        public bool PPS_VCONN_Error { get; set; }

        public double E_Load_Heat_Sink_1_Temp { get; set; }
        public double E_Load_Heat_Sink_2_Temp { get; set; }
        public double E_Load_Board_Temp { get; set; }
        public double E_Load_Die_Temp { get; set; }

        public double PPS_Board_Temp { get; set; }
        public double PPS_Die_Temp { get; set; }

        public double Ethernet_Phy_Temp { get; set; }
        public double FPGA_Temp { get; set; }

    }
}
