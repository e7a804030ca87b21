namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Minimum and maximum voltage of one PDO, collected per supply type while a capabilities
    /// message is checked. Two ranges with the same minimum and maximum are equal, so a list's
    /// Contains finds a PDO that repeats the voltages of an earlier one.
    /// </summary>
    public struct PDOVoltageRange
    {
        public PDOVoltageRange(double minVoltage, double maxVoltage)
        {
            MinVoltage = minVoltage;
            MaxVoltage = maxVoltage;
        }

        public double MinVoltage { get; }

        public double MaxVoltage { get; }
    }
}
