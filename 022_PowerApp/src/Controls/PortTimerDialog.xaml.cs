/*
 * A WPF dialog that reads hours, minutes and seconds from three text boxes and, on OK, turns them
 * into one total in seconds stored in TimerDuration, then closes with DialogResult true. A
 * preview-text handler discards typed input containing any non-digit. Blank boxes are filled with
 * "0" before validation. Input that does not parse, or that totals zero, shows a message box and
 * leaves the dialog open. The caller reads TimerDuration after ShowDialog returns true.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerApp.Controls
{
    /// <summary>
    /// Interaction logic for PortTimerDialog.xaml
    /// </summary>
    public partial class PortTimerDialog : Window
    {
        public PortTimerDialog()
        {
            InitializeComponent();
        }

        public double TimerDuration { get; set; }

        /// <summary>
        /// Returns true only when all three boxes parse as int after spaces are removed;
        /// int.TryParse also accepts a leading sign and fails on values outside the int range.
        /// </summary>
        private bool CheckSubmittedInput()
        {
            int hours;
            int minutes;
            int seconds;

            if (int.TryParse(txtboxHours.Text.Trim().Replace(" ", ""), out hours) &&
                int.TryParse(txtboxMinutes.Text.Trim().Replace(" ", ""), out minutes) &&
                int.TryParse(txtboxSeconds.Text.Trim().Replace(" ", ""), out seconds))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A blank or space-only box is written back as "0", so an empty field counts as zero
            // instead of failing the parse.
            if (txtboxHours.Text.Replace(" ", "") == "")
            {
                txtboxHours.Text = "0";
            }
            if (txtboxMinutes.Text.Replace(" ", "") == "")
            {
                txtboxMinutes.Text = "0";
            }
            if (txtboxSeconds.Text.Replace(" ", "") == "")
            {
                txtboxSeconds.Text = "0";
            }

            if (!CheckSubmittedInput())
            {
                MessageBox.Show("Please ensure that the entered values are numerical only", "Invalid Values Entered",
                          MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // Parse cannot throw here because CheckSubmittedInput has just accepted the same
                // cleaned text.
                double hours = int.Parse(txtboxHours.Text.Trim().Replace(" ", ""));
                double minutes = int.Parse(txtboxMinutes.Text.Trim().Replace(" ", ""));
                double seconds = int.Parse(txtboxSeconds.Text.Trim().Replace(" ", ""));
                if (hours == 0 && minutes == 0 && seconds == 0)
                {
                    MessageBox.Show("The time duration setting must be more than 0 seconds", "Invalid Values Entered",
                          MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    // For example, 1 hour, 30 minutes and 15 seconds gives 3600 + 1800 + 15 = 5415
                    // seconds.
                    double total = 0;
                    total += hours * 60 * 60;
                    total += minutes * 60;
                    total += seconds;
                    this.TimerDuration = total;
                    // Setting DialogResult closes the dialog and makes ShowDialog return true; the
                    // error branches leave it unset, so the dialog stays open.
                    this.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Matches any run of non-digit characters, so IsTextAllowed is true only for text made
        /// entirely of digits.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9]+");

        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }
               
        /// <summary>
        /// Marking the event handled drops the typed text before it reaches the box.
        /// </summary>
        private void txtbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }
    }
}
