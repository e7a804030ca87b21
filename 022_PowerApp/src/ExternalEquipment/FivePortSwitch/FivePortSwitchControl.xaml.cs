/*
 * Code-behind for a WPF user control that loads its XAML layout and keeps the owning main window
 * passed to its constructor; callers assign the linked runtime equipment afterwards.
 */
using Microsoft.Win32;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;


namespace PowerApp.ExternalEquipment.FivePortSwitch
{
    /// <summary>
    /// Interaction logic for FivePortSwitchControl.xaml
    /// </summary>
    public partial class FivePortSwitchControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Not set in this class; it stays null until another class assigns it.
        /// </summary>
        public FivePortSwitchRuntime LinkedEquipment;

        #region Private

        private MainWindow mParent;
        #endregion
        #endregion

        #region CTOR
        /// <summary>
        /// Constructor for the FivePortSwitchControl class
        /// </summary>
        public FivePortSwitchControl(MainWindow m)
        {
            // Must run first so the XAML-defined elements exist before anything touches them.
            InitializeComponent();
            mParent = m;
        }
        #endregion
    }
}
