namespace C2BrowserApp.Models
{
    /// <summary>
    /// This model is generated to store FRAM Data.
    /// </summary>
    public class FRAMModel
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string data = "";

    }

}
