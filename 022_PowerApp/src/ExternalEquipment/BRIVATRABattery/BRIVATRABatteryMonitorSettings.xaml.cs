/*
 * Code-behind for a settings user control whose hyperlink switches an advanced-setup panel between
 * visible and collapsed, keeping the link's text and Tag in step with the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PowerApp.ExternalEquipment.BRIVATRABattery
{
    /// <summary>
    /// BRIVATRABatteryMonitorSettings.xaml 的互動邏輯
    /// </summary>
    public partial class BRIVATRABatteryMonitorSettings : UserControl
    {
        public BRIVATRABatteryMonitorSettings()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The Tag, not the shown text, picks the direction: a Tag containing "show" in any
            // letter case expands the panel. The Tag must already hold a value on the first click,
            // since ToString is called on it.
            if (AdvanceSetup.Tag.ToString().ToLower().IndexOf("show") >= 0) {
                AdvanceSetup.Inlines.Clear();
                // The Tag is rewritten with the new text so the next click takes the other branch.
                AdvanceSetup.Tag = "Hide Advance Setup";
                AdvanceSetup.Inlines.Add("Hide Advance Setup");
                pnlAdvanceSetup.Visibility = Visibility.Visible;
            }
            else {
                AdvanceSetup.Inlines.Clear();
                AdvanceSetup.Tag = "Show Advance Setup";
                AdvanceSetup.Inlines.Add("Show Advance Setup");
                pnlAdvanceSetup.Visibility = Visibility.Collapsed;
            }
        }
    }
}
