/*
 * Pairs an IdnValue string with a VisaName string. The constructor sets both, and both fields stay
 * publicly writable.
 */
namespace AppFrameWork
{
    public class TestEquipmentInfo
    {
        public string IdnValue;
        public string VisaName;

        public TestEquipmentInfo(string idn, string vName)
        {
            this.IdnValue = idn;
            this.VisaName = vName;
        }
    }
}
