using System.Windows.Controls;

namespace PowerApp.ExternalEquipment.ModularStream
{
    /// <summary>
    /// Settings page of a modular stream plotter: video device, graph, interval and the sporadic-reading filter.
    /// </summary>
    public partial class usrModularStreamSettings : UserControl
    {
        public usrModularStreamSettings()
        {
            InitializeComponent();
        }
    }
}
