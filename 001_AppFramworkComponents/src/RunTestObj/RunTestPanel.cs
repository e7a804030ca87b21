using System.Windows.Forms;

namespace AppFramworkComponents.RunTestObj
{
    /// <summary>The run-test panel of the main window; the python event handler is attached to it.</summary>
    public class RunTestPanel : UserControl
    {
    }
}
