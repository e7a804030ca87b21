/*
 * Holds one battery reading as plain properties: an outer status string wraps a nested record
 * whose charge, source, temperature, current and voltage readings are kept.
 */
namespace PowerApp.ExternalEquipment.BRIVATRABattery
{
    public class BRIVATRABatteryModel
    {
        public string status { get; set; }
        public BRIVATRABatteryInfoModel data { get; set; }
    }
    public class BRIVATRABatteryInfoModel
    {

        /// <summary>
        /// All readings are strings, so no numeric parsing or units apply here.
        /// </summary>
        public string RemainingChargePercent { get; set; }
        public string status { get; set; }
        public string PowerSource { get; set; }
        public string Temperature { get; set; }
        public string CurrentNow { get; set; }
        public string VoltageNow { get; set; }

    }
}
