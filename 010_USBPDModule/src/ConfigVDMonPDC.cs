/*
 * Holds a set of public flags, all starting false, and a list of unsigned values that starts
 * empty. It has no methods; other code sets and reads the fields directly.
 */
using SelvaDex;
using System.Collections.Generic;

namespace USB_PDModule
{
    public class ConfigVDMonPDC
    {
        public bool bconfigDiscIDSOP = false;
        public bool bEnableVDM = false;
        public List<uint> DiscIDPDOlst = new List<uint>();
        public bool bconfigDiscIDSOP_P = false;
        public bool bEnAllSOP = false;
        public bool bEnOnlySOP = false;
        public bool configVDM_testerSource = false;
        public bool configVDM_testerSink = false;
    }
}
