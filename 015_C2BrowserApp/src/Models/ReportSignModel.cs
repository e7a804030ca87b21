namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    /// <summary>
    /// This model stores the report path for signature verification.
    /// </summary>
    public class ReportSignModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSignModel"/> class.
        /// </summary>
        public ReportSignModel()
        {
        }
        /// <summary>
        /// Empty until a report path is supplied for verification.
        /// </summary>
        public string signVerifyReportpath = "";
    }

#pragma warning restore CS1591
}
