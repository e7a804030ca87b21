/*
 * WPF user control code-behind whose visual content is defined in XAML markup.
 */
namespace PowerApp.ExternalEquipment.FivePortSwitch {
    using System.Windows.Controls;

    public partial class FivePortSwitchSettings : UserControl {
        public FivePortSwitchSettings() {
            // Builds the XAML-defined content; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
