using SelvaDex;



namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
    }
}
