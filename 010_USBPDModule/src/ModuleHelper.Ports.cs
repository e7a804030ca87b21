namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>Port names used in the TBT test descriptions.</summary>
        public static string strPortA = "Port A";
        public static string strPortB = "Port B";
    }
}
