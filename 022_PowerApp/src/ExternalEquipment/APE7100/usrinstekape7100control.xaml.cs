/*
 * A user control whose code-behind only loads its XAML and keeps the MainWindow passed to it.
 */
using System.Windows;
using System.Windows.Controls;
using HtmlAgilityPack;
using SelvaDex;
using System.Windows.Media.Animation;

namespace PowerApp.ExternalEquipment.APE7100
{
    public partial class usrInstekAPE7100Control : UserControl
    {
        public MainWindow mParent;
        

        public usrInstekAPE7100Control(MainWindow m)
        {
            this.InitializeComponent();
            mParent = m;
        }
    }
}
