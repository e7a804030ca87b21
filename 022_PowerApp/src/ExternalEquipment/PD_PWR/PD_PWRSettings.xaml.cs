/*
 * Code-behind for a settings user control that only builds its XAML layout and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.PD_PWR
{
    /// <summary>
    /// PD_PWRSettings.xaml 的互動邏輯
    /// </summary>
    public partial class PD_PWRSettings : UserControl
    {
        public PD_PWRSettings()
        {
            InitializeComponent();
        }
    }
}
