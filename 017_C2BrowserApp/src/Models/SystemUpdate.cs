/*
 * Flags which of three firmware targets to update, each copied straight from the matching
 * constructor argument.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class SystemUpdate
    {
        public bool updateBBFW;
        public bool updatePPSFW;
        public bool updateELoadFW;

        public SystemUpdate(bool UpdateBBFW, bool UpdatePPSFW, bool UpdateELoadFW)
        {
            updateBBFW = UpdateBBFW;
            updatePPSFW = UpdatePPSFW;
            updateELoadFW = UpdateELoadFW;
        }
    }
}
