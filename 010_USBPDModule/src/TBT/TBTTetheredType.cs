/*
 * Three states; the default value is Tethered (0), not Unknown.
 */
namespace USB_PDModule.TBT
{
    public enum TBTTetheredType
    {
        Tethered,
        Untethered,
        Unknown
    }
}
