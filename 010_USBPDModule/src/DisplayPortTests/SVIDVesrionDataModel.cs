/*
 * Pairs a PDOEnum identifier with an expected integer SVID value.
 */
using SelvaDex;

namespace USB_PDModule.DisplayPortTests
{
    public class SVIDVesrionDataModel
    {
        public PDOEnum expectedID { get; set; }
        public int expectedSVIDValue { get; set; }
    }
}
