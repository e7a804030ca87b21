/*
 * Immutable-looking pairing of an Ethernet setting with its page, register address and register
 * data.
 */
using CalibLibrary;

namespace BeltaRex.SysData
{
    public class SOM_ETH_Settings
    {
        public EthernetSettingEnum EthernetAddress { get; set; }
        public int PageNumber { get; set; }
        public int RegisterAddress { get; set; }
        public int RegisterData { get; set; }

        /// <summary>
        /// The arguments are stored as given, with no range checks, and the public setters still
        /// allow later changes.
        /// </summary>
        public SOM_ETH_Settings(EthernetSettingEnum ethernetAddress, int pageNumber, int registerAddress, int registerData)
        {
            EthernetAddress = ethernetAddress;
            PageNumber = pageNumber;
            RegisterAddress =registerAddress;
            RegisterData = registerData;
        }

    }
}
