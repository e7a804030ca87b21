/*
 * Hosts the modular streaming window and defines a button that raises ButtonHeldDown each time the
 * left mouse button is pressed on it, in the tunnelling preview phase before normal click
 * handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.ModularStream
{
    public partial class ModularStreaming : Window
    {
        public ModularStreaming()
        {
            InitializeComponent();
        }
    }

    public class HoldableButton : System.Windows.Controls.Button
    {
        public event ButtonHold ButtonHeldDown;

        public HoldableButton()
        {
            this.PreviewMouseLeftButtonDown += HoldableButton_ButtonHeldDown;
        }

        private void HoldableButton_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            // Raises only when at least one handler is subscribed.
            if (ButtonHeldDown != null)
                ButtonHeldDown(this, e);
        }

        public delegate void ButtonHold(object sender, RoutedEventArgs e);
    }
}
