namespace SelvaDex
{
    /// <summary>
    /// Model to hold temperature sensor values received from Source App to UI
    /// </summary>
    public class TempSensorData
    {
        // Temp Sensors
        /// <summary>
        /// local temperature
        /// </summary>
        public double LocalTemp { get; set; }
        /// <summary>
        /// Remote Temperatuere
        /// </summary>
        public double RemoteTemp { get; set; }
    }
}
