namespace CalibLibrary.SysData.VDPWR2_SysData.Baseboard.Model
{
    /// <summary>
    /// Represents Ethernet configuration settings for SOM (System on Module) registers.
    /// </summary>
    /// <remarks>
    /// This class encapsulates the configuration parameters for Ethernet settings stored in SOM registers.
    /// It contains information about the page number, register address, register data, and the associated
    /// Ethernet address enumeration value.
    /// </remarks>
    public class SOM_ETH_Settings
    {
        /// <summary>
        /// Specifies which Ethernet interface address to use for this configuration.
        /// </summary>
        /// <value>
        /// The Ethernet interface identifier that determines which Ethernet port the configuration applies to.
        /// </value>
        public EthernetSettingEnum EthernetAddress { get; private set; }

        /// <summary>
        /// The page, register address and data are taken from the constructor as given and can't be
        /// changed afterwards, so each instance describes one fixed register write.
        /// </summary>
        public int PageNumber { get; private set; }

        public int RegisterAddress { get; private set; }

        public int RegisterData { get; private set; }

        /// <summary>
        /// Represents Ethernet configuration settings for SOM (System on Module) registers.
        /// </summary>
        /// <remarks>
        /// This class encapsulates the configuration parameters for Ethernet settings stored in SOM registers.
        /// It contains information about the page number, register address, register data, and the associated
        /// Ethernet address enumeration value.
        /// </remarks>
        public SOM_ETH_Settings(EthernetSettingEnum ethernetAddress, int pageNumber, int registerAddress, int registerData)
        {
            // All four values are stored without range checks; any validation of page or register
            // numbers has to happen before construction.
            EthernetAddress = ethernetAddress;
            PageNumber = pageNumber;
            RegisterAddress = registerAddress;
            RegisterData = registerData;
        }
    }
}
