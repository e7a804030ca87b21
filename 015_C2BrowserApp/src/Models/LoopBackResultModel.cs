namespace C2BrowserApp.Models
{
    using System;

    /// <summary>
    /// UI Ouput for Loop back mode
    /// </summary>
    public class LoopBackResultModel
    {
        /// <summary>
        /// Gets or sets how much data is transferred
        /// </summary>
        public string TransferredData { get; set; }

        /// <summary>
        /// Gets or sets how much data is received
        /// </summary>
        public string ReceivedData { get; set; }

        /// <summary>
        /// Gets or sets What is the speed in mbps
        /// </summary>
        public string EffectiveThroughput { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether what is the status String - connecting,communicating, idle(stopped).
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoopBackResultModel"/> class.
        /// </summary>
        public LoopBackResultModel()
        {
            // Every field starts as an empty string, so the UI never receives null before the
            // first update.
            this.TransferredData = "";
            this.ReceivedData = "";
            this.EffectiveThroughput = "";
            this.Status = "";
        }
    }

}
