using DevComponents.DotNetBar;

namespace AppFramworkComponents
{
    /// <summary>
    /// One dock window the DockManager placed: its bar, where it docks (beside which reference bar, on which side,
    /// in which order), its size to apply once all windows are in, and whether it starts shown.
    /// </summary>
    public class BRIVATRADockingWindow
    {
        public Bar WindowHandel;
        public bool IsReferenceBar;
        public eDockSide WindowDockSide;
        public int BarIndex;
        public Bar ReferenceWindowForDocking;
        public int Height;
        public int Width;
        public bool IsVisible = true;
    }
}
