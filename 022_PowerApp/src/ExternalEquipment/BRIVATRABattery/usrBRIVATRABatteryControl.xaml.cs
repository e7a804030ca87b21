/*
 * A WPF user control for a battery monitor that keeps the main window passed to its constructor
 * and exposes the linked monitor runtime.
 */
using System.Windows;
using System.Windows.Controls;
using PowerApp.ExternalEquipment.BRIVATRABattery;
using System.Windows.Media.Animation;

namespace PowerApp.ExternalEquipment.BRIVATRABattery
{
    public partial class usrBRIVATRABatteryControl : UserControl
    {

        #region Public Members

        public usrBRIVATRABatteryControl(MainWindow m)
        {
            InitializeComponent();
            mParent = m;
        }

        #endregion

        #region Public Data

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public BRIVATRABatteryMonitorRuntime LinkedEquipment;

        #endregion

        #region Private Data

        MainWindow mParent;

        #endregion

    }   // CLASS DEFINITION -- usrBRIVATRABatteryControl

} // NAMESPACE
