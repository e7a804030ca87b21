/*
 * Window hosting a chart set to standalone mode as soon as it is built.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.Controls
{
    /// <summary>
    /// Interaction logic for frmStandaloneGraph.xaml
    /// </summary>
    public partial class frmStandaloneGraph : Window
    {
        public frmStandaloneGraph()
        {
            InitializeComponent();
            chrtStandalone.isStandaloneGraph = true;
        }
    }
}
