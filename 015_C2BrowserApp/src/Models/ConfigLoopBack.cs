namespace C2BrowserApp.Models
{
    /// <summary>
    /// UI Input for Loop back mode
    /// </summary>
    public class ConfigLoopBack
    {
        /// <summary>
        /// Gets or sets a value indicating whether Start - true Stop - false
        /// </summary>
        public bool IsStart { get; set; }

        /// <summary>
        /// Gets or sets what is the Device 0 -- DFP Source 1 -- UFP Sink
        /// </summary>
        public int Device { get; set; }

        /// <summary>
        /// Gets or sets what is the different data types "HighSpeed", "1GB file","5GB file", "10GB file", "25GB file", "50GB file"    
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigLoopBack"/> class.
        /// </summary>
        public ConfigLoopBack()
        {
            // The defaults are stop, device 0 and a single-space DataType. That DataType is not
            // empty for string.IsNullOrEmpty.
            this.IsStart = false;
            this.Device = 0;
            this.DataType = " ";
        }
    }

}
