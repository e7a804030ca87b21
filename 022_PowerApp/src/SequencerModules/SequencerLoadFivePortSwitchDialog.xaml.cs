/*
 * Code-behind for a dialog whose OK button sets DialogResult to true; in WPF this closes a dialog
 * opened with ShowDialog and returns true to the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.SequencerModules
{
    /// <summary>
    /// Interaction logic for SequencerLoadFivePortSwitchDialog.xaml
    /// </summary>
    public partial class SequencerLoadFivePortSwitchDialog : Window
    {
        public SequencerLoadFivePortSwitchDialog()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            return;
        }
    }
}
