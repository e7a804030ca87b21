using System.Drawing;

namespace AppFramworkComponents.Properties
{
    /// <summary>
    /// Images and icons of the components. The original image files are not part of the sources:
    /// each one is a blank placeholder of the usual size.
    /// </summary>
    internal static class Resources
    {
        static Bitmap Blank(int width, int height) { return new Bitmap(width, height); }
        static Icon BlankIcon() { return (Icon)SystemIcons.Application.Clone(); }

        internal static Bitmap btnConnect { get { return Blank(32, 32); } }
        internal static Bitmap btnDisconnect { get { return Blank(32, 32); } }
        internal static Bitmap btnDelete { get { return Blank(32, 32); } }
        internal static Bitmap btnEdit { get { return Blank(32, 32); } }
        internal static Bitmap btnEquipment { get { return Blank(32, 32); } }
        internal static Bitmap PartialChecked { get { return Blank(16, 16); } }
        /// <summary>Strip of 16x16 test state images, cut into an image list by its user.</summary>
        internal static Bitmap TestStatsImageList { get { return Blank(16 * 8, 16); } }
        internal static Icon Properties { get { return BlankIcon(); } }
        internal static Bitmap Limits { get { return Blank(32, 32); } }
    }
}
