using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.GPM8213
{
    /// <summary>
    /// Interaction logic for usrInstekGPM8213Control.xaml
    /// </summary>
    public partial class usrInstekGPM8213Control : UserControl
    {
        /// <summary>
        /// The application associated with this control
        /// </summary>
        public MainWindow mParent;

        /// <summary>
        /// Constructor for the control class which just sets the parent property on the window. (The linked equipment is set and created by the parent)
        /// </summary>
        /// <param name="m">The main window</param>
        public usrInstekGPM8213Control(MainWindow m)
        {
            InitializeComponent();
            // Only the main window is kept here; nothing else in this control uses it.
            mParent = m;
        }
    }
}
