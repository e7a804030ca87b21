/*
 * Run panel for the web battery monitor; both constructors load the layout with a new
 * BatteryControlModel as its data context.
 */
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.BRIVATRABatteryHTML5
{
    /// <summary>
    /// Interaction logic for usrBRIVATRABatteryControlHTML5.xaml
    /// </summary>
    public partial class usrBRIVATRABatteryControlHTML5 : UserControl
    {
        public usrBRIVATRABatteryControlHTML5()
        {
            InitializeComponent();
            this.DataContext = new WeRTDataClasses.BatteryControlModel();
        }

        /// <summary>
        /// Also keeps the main window in parentMainWindow.
        /// </summary>
        public usrBRIVATRABatteryControlHTML5(MainWindow main)
        {
            InitializeComponent();
            this.DataContext = new WeRTDataClasses.BatteryControlModel();
            parentMainWindow = main;
        }
    }
}
