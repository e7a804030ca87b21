namespace AppFrameWork
{
    /// <summary>
    /// Global access to the framework host the program creates, plus the application-wide mode
    /// and debug-log settings the parts read.
    /// </summary>
    public static class FWAppObj
    {
        /// <summary>
        /// The host object; set once by the program (or the automation controller) at start.
        /// </summary>
        public static Host FWHost;

        /// <summary>
        /// Run mode of the application; scripts and custom panels check it against APPMODE_UI.
        /// </summary>
        public static AppMode AppMode = AppMode.User;

        public const AppMode APPMODE_UI = AppMode.User;

        /// <summary>
        /// Log type used by callers that do not pick their own.
        /// </summary>
        public static DebugModeType DebTyp = DebugModeType.DEBUG;

        public static DebugModeType fw_DebugMode = DebugModeType.DEBUG;
    }
}
