using AppFrameWork;

namespace SelvaDex
{
    /// <summary>
    /// Model Updated from App to UI to show PCx Update page
    /// </summary>
    public class PCxUpdateStatus
    {
        /// <summary>
        /// These four boot flags have no defaults, so each starts false until the App sets it, and
        /// the UI sees every subsystem as not booted at first.
        /// </summary>
        public bool DisplayAppBooted { get; set; }
        public bool PDSubsystemBooted { get; set; }
        public bool CommAppBooted { get; set; }
        /// <summary>
        /// The two percentages and the stage are plain ints with no range check here, so the values
        /// shown are exactly what the App sent.
        /// </summary>
        public bool EthernetAppBooted { get; set; }

        // Thumb Drive Display
        /// <summary>
        /// Status of Thumb Drive
        /// </summary>
        public string DisplayStatus { get; set; }
        /// <summary>
        /// Thumb drive update progress
        /// </summary>
        public int DisplayUpdatePercent { get; set; }
        /// <summary>
        /// Percent of PCX Update etc
        /// </summary>
        public int PCxUpdatePercent { get; set; }
        /// <summary>
        /// Stage of FW Update
        /// </summary>
        public int PCxUpdateStage { get; set; }
        /// <summary>
        /// State of FW Update
        /// </summary>
        public PCxUpdateState PCxState { get; set; }
    }
}
