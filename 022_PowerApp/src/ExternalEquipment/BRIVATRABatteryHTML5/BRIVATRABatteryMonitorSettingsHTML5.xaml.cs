/*
 * Settings panel for the web battery monitor. The constructor fills the ID box, and a link shows
 * or hides the advanced setup section.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.BRIVATRABatteryHTML5
{
    /// <summary>
    /// Interaction logic for BRIVATRABatteryMonitorSettingsHTML5.xaml
    /// </summary>
    public partial class BRIVATRABatteryMonitorSettingsHTML5 : UserControl
    {
        public BRIVATRABatteryMonitorSettingsHTML5(string ID)
        {
            InitializeComponent();
            this.txtID.Text = ID;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // A Tag containing "show", in any case, means the section is hidden; the link then
            // flips its text, Tag and panel visibility together.
            if (AdvanceSetup.Tag.ToString().ToLower().IndexOf("show") >= 0)
            {
                AdvanceSetup.Inlines.Clear();
                AdvanceSetup.Tag = "Hide Advance Setup";
                AdvanceSetup.Inlines.Add("Hide Advance Setup");
                pnlAdvanceSetup.Visibility = Visibility.Visible;
            }
            else
            {
                AdvanceSetup.Inlines.Clear();
                AdvanceSetup.Tag = "Show Advance Setup";
                AdvanceSetup.Inlines.Add("Show Advance Setup");
                pnlAdvanceSetup.Visibility = Visibility.Collapsed;
            }
        }
    }
}
