namespace C2BrowserApp.Models
{
#pragma warning disable CS1591


    /// <summary>
    /// This model stores the report input details.
    /// </summary>
    public class ReportInputs
    {
        /// <summary>
        /// Manufacturer
        /// </summary>
        public string Manufacturer;

        /// <summary>
        /// ModelNumber
        /// </summary>
        public string ModelNumber;

        /// <summary>
        /// Remarks
        /// </summary>
        public string Remarks;

        /// <summary>
        /// SavePath
        /// </summary>
        public string SavePath;

        /// <summary>
        /// SerialNumber
        /// </summary>
        public string SerialNumber;

        /// <summary>
        /// TestEngineer
        /// </summary>
        public string TestEngineer;

        /// <summary>
        /// TestLab
        /// </summary>
        public string TestLab;

        /// <summary>
        /// Report file path
        /// </summary>
        public string ReportFolderPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportInputs"/> class.
        /// </summary>
        public ReportInputs()
        {
            // Every field starts empty rather than null, so a report can be built from a partially
            // filled form.
            SavePath = "";
            Manufacturer = "";
            ModelNumber = "";
            SerialNumber = "";
            TestLab = "";
            TestEngineer = "";
            Remarks = "";
            ReportFolderPath = "";
        }
    }
#pragma warning restore CS1591
}
