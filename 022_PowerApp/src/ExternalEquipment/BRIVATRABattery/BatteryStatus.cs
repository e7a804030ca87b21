namespace PowerApp.ExternalEquipment.BRIVATRABattery
{
    /// <summary>
    /// The level of charge of the battery.
    /// </summary>
    public enum BatteryStatus
    {
        /// <summary>Battery is currently being charged.</summary>
        Charging,
        /// <summary>Battery is currently being discharged.</summary>
        Discharging,
        /// <summary>Battery is full, and the power source is plug in.</summary>
        Full,
        /// <summary>Battery is not full and is not being charged (power source is plugged in).</summary>
        NotCharging,
        /// <summary>Unknown battery status.</summary>
        Unknown
    }
}
