using System.Windows;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            // Loads the XAML; splashScreenLabel stays null until this runs.
            InitializeComponent();
        }
    }
}
