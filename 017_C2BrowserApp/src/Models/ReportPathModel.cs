/*
 * Carries the outcome of checking a report path: a status flag and a reason text.
 */
using System.Linq;
using System.Web;

namespace C2BrowserApp.Models
{
    /// <summary>
    /// used to validate the ReportPath input from UI
    /// </summary>
    public class ReportPathModel
    {
        /// <summary>
        /// to check whether the folder exist or has accessibility
        /// </summary>
        public bool Status;
        /// <summary>
        /// if status is false, to tell told the reason
        /// </summary>
        public string Desc;

        /// <summary>
        /// initializing the values.
        /// </summary>
        public ReportPathModel()
        {
            // Status reads false until a check sets it, and the reason starts empty rather than
            // null.
            Status = false;
            Desc = "";
        }
    }
}
