namespace PowerApp.ExternalEquipment.BRIVATRABattery
{
    /// <summary>
    /// Power source the device is running on
    /// </summary>
    public enum PowerSource
    {
        /// <summary>the device is only using its battery for electricity</summary>
        Battery = 0,
        /// <summary>the device is connected to an AC outlet</summary>
        Ac = 1,
        /// <summary>the device is connected to USB to receive power. Negotiation between USB ports may result in additional failure conditions</summary>
        Usb = 2,
        /// <summary>the device is powered wirelessly (https://w3c.github.io/power-status/#batteryplugstate)</summary>
        Wireless = 3,
        /// <summary>the device is powered by something else</summary>
        Other = 4
    }
}
