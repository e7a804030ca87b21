namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    /// <summary>
    /// This model stores the COM port status.
    /// </summary>
    public class ComPortStatusModel
    {
        /// <summary>
        /// Stores the current selected port number
        /// </summary>
        public string CurrentSelectedPortNumber;

        /// <summary>
        /// Stores the ComPortValue
        /// </summary>
        public string ComPortValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComPortStatusModel"/> class.
        /// </summary>
        public ComPortStatusModel()
        {
            // Empty strings rather than null, so both values are always present as text.
            CurrentSelectedPortNumber = "";
            ComPortValue = "";
        }

    }
#pragma warning restore CS1591
}
