using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.ModularStream
{
    /// <summary>
    /// Run panel of a modular stream plotter: one value panel per focus section.
    /// </summary>
    public partial class usrModularStreamControl : UserControl
    {
        /// <summary>
        /// Set by the runtime before any menu click.
        /// </summary>
        public ModularStreamRuntime LinkedEquipment;

        public usrModularStreamControl()
        {
            InitializeComponent();
        }

        private void ctxMenu1_Section_Click(object sender, RoutedEventArgs e)
        {
            LinkedEquipment.ctxMenu_ToggleElleZaVisibility(sender, e);
        }

        private void ctxMenu2_Section_Click(object sender, RoutedEventArgs e)
        {
            LinkedEquipment.ctxMenu_ChangeElleZaColor(sender, e);
        }

        private void ctxMenu3_Section_Click(object sender, RoutedEventArgs e)
        {
            LinkedEquipment.ctxMenu_ChangeElleZaXOffset(sender, e);
        }
    }
}
