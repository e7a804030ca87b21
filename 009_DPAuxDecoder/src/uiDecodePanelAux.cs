using System.Windows.Forms;

namespace DPAuxDecoder
{
    /// <summary>
    /// The DP AUX decode panel. Only its grid-update delegate is used: the CC-line streamer keeps a
    /// handler of it to push decoded rows to the panel's grid.
    /// </summary>
    public partial class uiDecodePanelAux : UserControl
    {
        public delegate void DelUpdateDGrid(object rowData);
    }
}
