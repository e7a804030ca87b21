using System.Windows;

namespace USB_PowerTest
{
    public partial class App : Application
    {
        // The main window is built in code (no MainWindow.xaml), so it is opened here.
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new PowerApp.MainWindow().Show();
        }
    }
}
