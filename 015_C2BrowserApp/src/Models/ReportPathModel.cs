namespace C2BrowserApp.Models
{
#pragma warning disable CS1591


    /// <summary>
    /// This model stores the report path status.
    /// </summary>
    public class ReportPathModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPathModel"/> class.
        /// </summary>
        public ReportPathModel()
        {
            // Starts as false with an empty description until a path check sets them.
            Status = false;
            Desc = "";
        }
        public bool Status;

        /// <summary>
        /// Desc
        /// </summary>
        public string Desc;
    }

#pragma warning restore CS1591
}
