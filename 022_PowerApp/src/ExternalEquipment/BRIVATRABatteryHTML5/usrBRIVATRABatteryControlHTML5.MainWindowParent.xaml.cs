/*
 * Hosts the BRIVATRA battery user control and keeps a reference to the main window passed in at
 * construction, exposed publicly as mParent.
 */
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;
using System.Net.NetworkInformation;

namespace PowerApp.ExternalEquipment.BRIVATRABatteryHTML5
{
    /// <summary>
    /// usrBRIVATRABatteryControlHTML5
    /// </summary>
    public partial class usrBRIVATRABatteryControlHTML5 : UserControl
    {
        public MainWindow mParent;

        public usrBRIVATRABatteryControlHTML5(MainWindow m)
        {
            InitializeComponent();
            mParent = m;
        }


    }
}
