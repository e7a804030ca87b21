using System.Windows;

namespace USB_PowerTest
{
    public partial class App : Application
    {
    }
}
