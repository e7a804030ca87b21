/*
 * Pairs one compliance test identifier with a flag saying whether it is selected; the constructor
 * sets both, and both stay publicly writable.
 */
using TestCaseHelper;

namespace USB_PDModule
{
    public class ConfigTestSelection
    {
        public ComplianceTestEnum Comp_Pdtestslc = ComplianceTestEnum.UNKNOWn;

        public bool IsSelected = false;

        public ConfigTestSelection(ComplianceTestEnum PDnum, bool selected)
        {
            Comp_Pdtestslc = PDnum;

            IsSelected = selected;
        }
    }
}
