using System.Windows.Forms;
using DevComponents.DotNetBar.SuperGrid;

namespace AppFrameWork
{
    /// <summary>
    /// User control holding one SuperGrid, filled by its owner through BRIVATRAGrid.
    /// </summary>
    public class BRIVATRASuperGrid : UserControl
    {
        public SuperGridControl BRIVATRAGrid;

        public BRIVATRASuperGrid()
        {
            BRIVATRAGrid = new SuperGridControl();
            BRIVATRAGrid.Dock = DockStyle.Fill;
            BRIVATRAGrid.Name = "BRIVATRAGrid";
            Controls.Add(BRIVATRAGrid);
        }
    }
}
