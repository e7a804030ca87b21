/*
 * Carries a capture location, empty by default, and an IsOldRep flag, false by default.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    /// <summary>
    /// Debug Model
    /// </summary>
    public class DebugModeModel
    {
        public string CaptureLocation = "";
        public bool IsOldRep = false;

        public DebugModeModel()
        {

        }
    }
}
