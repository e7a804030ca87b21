namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    using System;
    using AppFrameWork;
    using USB_PDModule;

    /// <summary>
    /// This model stores the debug mode settings.
    /// </summary>
    public class DebugModeModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DebugModeModel"/> class.
        /// </summary>
        public DebugModeModel()
        {
        }
        /// <summary>
        /// Defaults to an empty location, the RealTimePDMonitor mode and IsOldRep false.
        /// </summary>
        public string CaptureLocation = "";

        /// <summary>
        /// PDAppMode
        /// </summary>
        public PDAppMode PDAppMode = PDAppMode.RealTimePDMonitor;

        /// <summary>
        /// IsOldRep
        /// </summary>
        public Boolean IsOldRep = false;
    }

#pragma warning restore CS1591
}
