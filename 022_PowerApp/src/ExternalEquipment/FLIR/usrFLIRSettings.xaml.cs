/*
 * Settings user control whose save-interval text box accepts only digit keystrokes; the
 * constructor only loads the XAML.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerApp.ExternalEquipment.FLIR
{
    public partial class usrFLIRSettings : System.Windows.Controls.UserControl
    {
        public usrFLIRSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// VALIDATION NUMBERS ONLY FOR SAVE INTERVAL
        /// </summary>
        private void TextBoxSaveInterval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the typed text when it contains any non-digit, so "5" passes
            // but "a" or "-" is rejected.
            e.Handled = new Regex("[^0-9]").IsMatch(e.Text);
        }
    }
}
