using DevComponents.DotNetBar.SuperGrid;
using DevComponents.SuperGrid.DP;
using SelvaDex;



namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
    }
}
