namespace CalibLibrary.SysData.VDPWR2_SysData.Baseboard.Model
{
    /// <summary>
    /// Represents a static IP address configuration with octet-based IP address and gateway values.
    /// </summary>
    /// <remarks>
    /// This class encapsulates the configuration parameters for static IP addressing, storing both the IP address
    /// and gateway as four separate octets. It also maintains status information including the number of data points
    /// and reserved fields for system use. The default constructor initializes all values to unconfigured state.
    /// </remarks>
    public class StaticIP
    {
        /// <summary>
        /// Gets or sets the number of points.
        /// </summary>
        /// <value>
        /// The number of points in the collection.
        /// </value>
        public int NO_OF_POINTS { get; set; }

        /// <summary>
        /// Gets or sets the static ip data1.
        /// </summary>
        /// <value>
        /// The static ip data1.
        /// </value>
        public int StaticIP_Data1 { get; set; }

        /// <summary>
        /// Gets or sets the static ip data2.
        /// </summary>
        /// <value>
        /// The static ip data2.
        /// </value>
        public int StaticIP_Data2 { get; set; }

        /// <summary>
        /// Gets or sets the static ip data3.
        /// </summary>
        /// <value>
        /// The static ip data3.
        /// </value>
        public int StaticIP_Data3 { get; set; }

        /// <summary>
        /// Gets or sets the static ip data4.
        /// </summary>
        /// <value>
        /// The static ip data4.
        /// </value>
        public int StaticIP_Data4 { get; set; }

        /// <summary>
        /// Gets or sets the static gateway data1.
        /// </summary>
        /// <value>
        /// The static gateway data1.
        /// </value>
        public int Static_Gateway_Data1 { get; set; }

        /// <summary>
        /// Gets or sets the static gateway data2.
        /// </summary>
        /// <value>
        /// The static gateway data2.
        /// </value>
        public int Static_Gateway_Data2 { get; set; }

        /// <summary>
        /// Gets or sets the static gateway data3.
        /// </summary>
        /// <value>
        /// The static gateway data3.
        /// </value>
        public int Static_Gateway_Data3 { get; set; }

        /// <summary>
        /// Gets or sets the static gateway data4.
        /// </summary>
        /// <value>
        /// The static gateway data4.
        /// </value>
        public int Static_Gateway_Data4 { get; set; }

        /// <summary>
        /// Gets or sets the static ip res1.
        /// </summary>
        /// <value>
        /// The static ip res1.
        /// </value>
        public int StaticIP_RES1 { get; set; }

        /// <summary>
        /// Gets or sets the static ip res2.
        /// </summary>
        /// <value>
        /// The static ip res2.
        /// </value>
        public int StaticIP_RES2 { get; set; }

        /// <summary>
        /// Gets or sets the static ip res3.
        /// </summary>
        /// <value>
        /// The static ip res3.
        /// </value>
        public int StaticIP_RES3 { get; set; }

        /// <summary>
        /// Gets or sets the static ip res4.
        /// </summary>
        /// <value>
        /// The static ip res4.
        /// </value>
        public int StaticIP_RES4 { get; set; }

        /// <summary>
        /// Static IP
        /// </summary>
        public StaticIP()
        {
            // Zero points means the settings are unconfigured; the octet and reserved fields below
            // are also left at zero until something assigns them.
            NO_OF_POINTS = 0; // Default value indicating it is not configured
            // Each octet is an int with no 0 to 255 check here, so a caller can store a value that
            // no IP octet can hold.
            StaticIP_Data1 = 0;
            StaticIP_Data2 = 0;
            StaticIP_Data3 = 0;
            StaticIP_Data4 = 0;

            // The gateway octets follow the same layout as the address octets: Data1 is paired
            // with Data1, and so on through Data4.
            Static_Gateway_Data1 = 0;
            Static_Gateway_Data2 = 0;
            Static_Gateway_Data3 = 0;
            Static_Gateway_Data4 = 0;

            // The reserved fields take part in nothing in this class and stay zero unless set from
            // outside.
            StaticIP_RES1 = 0;
            StaticIP_RES2 = 0;
            StaticIP_RES3 = 0;
            StaticIP_RES4 = 0;
        }

    }

}
