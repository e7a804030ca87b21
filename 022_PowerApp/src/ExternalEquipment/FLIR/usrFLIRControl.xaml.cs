/*
 * WPF user control whose three context-menu click handlers pass their sender and event arguments
 * unchanged to matching handlers on the linked runtime object, which does the actual work.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.FLIR
{
    public partial class usrFLIRControl : UserControl
    {
        /// <summary>
        /// Must be assigned before any menu item is clicked, since each handler dereferences it
        /// without a null check.
        /// </summary>
        public FLIRRuntime LinkedEquipment;

        public usrFLIRControl()
        {
            InitializeComponent();
        }

        private void ctxMenu1_CustomPoint_Click(object sender, RoutedEventArgs e)
        {
            LinkedEquipment.ctxMenu_ToggleElleZaVisibility(sender, e);
        }

        private void ctxMenu2_CustomPoint_Click(object sender, RoutedEventArgs e)
        {
            LinkedEquipment.ctxMenu_ChangeElleZaColor(sender, e);
        }

        private void ctxMenu3_CustomPoint_Click(object sender, RoutedEventArgs e)
        {
            LinkedEquipment.ctxMenu_ChangeElleZaXOffset(sender, e);
        }
    }
}
