namespace AppFramworkComponents
{
    public static partial class AppFrameWorkHelper
    {
        /// <summary>The dock windows of the main window.</summary>
        public static DockManager DockManager = new DockManager();
    }
}
