namespace PowerApp.ExternalEquipment.BRIVATRABatteryHTML5
{
    /// <summary>
    /// Power source the device is running on
    /// </summary>
    public enum PowerSourceHTML5
    {
        /// <summary>the device is only using its battery for electricity</summary>
        Battery = 0,
        /// <summary>the device is connected to an AC outlet or USB to receive power</summary>
        Adapter = 1
    }
}
