using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerApp.MainSettings
{
    /// <summary>
    /// Interaction logic for MainSettingsPage.xaml
    /// </summary>
    public partial class MainSettingsPage : UserControl
    {
        #region Constructor(s)

        public MainSettingsPage()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// A match means the chunk holds a non-digit, so the input is rejected.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9]+"); //regex that matches disallowed text

        /// <summary>
        /// Tested only against each typed chunk, never against the whole box text. Empty text and
        /// ".5" both match.
        /// </summary>
        private static readonly Regex _doubleRegex = new Regex(@"^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$"); //regex that matches allowed double text

        /// <summary>
        /// Event Handler - Called before text is inputted to the txtboxAdvancedPlotSubSampleRatio textbox control
        /// </summary>
        private void txtboxAdvancedPlotSubSampleRatio_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_regex.IsMatch(e.Text))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checks if text exceeds 3000
        /// </summary>
        private void ValidateAdvancedPlotSubSampleRatioValue()
        {
            int sampleRatioInt;
            // Empty text, non-digits or a number beyond the int range all fail to parse and become
            // 1. So "99999999999" gives 1, not 3000, while "0" is raised to 1 below.
            if (!int.TryParse(txtboxAdvancedPlotSubSampleRatio.Text.Trim(), out sampleRatioInt))
                sampleRatioInt = 1;
            if (sampleRatioInt > 3000) //clamp at a max of 3000
                sampleRatioInt = 3000;
            else if (sampleRatioInt < 1) //clamp at a min of 1
                sampleRatioInt = 1;
            txtboxAdvancedPlotSubSampleRatio.Text = sampleRatioInt.ToString();
        }

        /// <summary>
        /// Event Handler - called when user clicks "Apply Changes" button
        /// </summary>
        private void btnApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Clamping first means the box holds 1–3000 before MainSettings.ApplyChanges runs.
            ValidateAdvancedPlotSubSampleRatioValue();
            MainSettings.ApplyChanges();
        }

        /// <summary>
        /// Event Handler - called when user clicks any of AdvancedPlotSubSampleRatio_Radio[Low/Medium/High]
        /// </summary>
        private void AdvancedPlotSubSampleRatio_RadioChecked(object sender, RoutedEventArgs e)
        {
            if (AdvancedPlotSubSampleRatio_RadioLow.IsChecked == true)
            {
                sldAdvancedPlotSubSampleRatio.Value = 1;
            }
            else if (AdvancedPlotSubSampleRatio_RadioMedium.IsChecked == true)
            {
                sldAdvancedPlotSubSampleRatio.Value = 1000;
            }
            else //"high" radio button
            {
                // Runs whenever neither Low nor Medium is checked.
                sldAdvancedPlotSubSampleRatio.Value = 3000;
            }
        }

        /// <summary>
        /// Event Handler - Called before text is inputted to the txtboxPortOneResistanceValue textbox control
        /// </summary>
        private void txtboxPortOneResistanceValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Also handles the Port Two resistance box, which the XAML wires to this same handler.
            if (_doubleRegex.IsMatch(e.Text))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
