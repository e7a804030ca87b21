using System.Windows.Forms;

namespace AppFramworkComponents.ConnectionDiagramPanelObj
{
    /// <summary>The panel of connection diagrams; the diagrams defined for the application are shared by all its screens.</summary>
    public class ConnectionDiagramPanel : UserControl
    {
        public static ConnectionDiagram ConnectionDiagram = new ConnectionDiagram();
    }
}
