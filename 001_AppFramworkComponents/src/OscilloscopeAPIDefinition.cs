/*
 * Defines the enums used by the oscilloscope and signal contracts.
 */
namespace AppFramworkComponents
{
    public enum ReferenceType
    {
        ABSOLUTE,
        PERCENTAGE
    }

    /// <summary>
    /// Read and set through IOscilloscope.ScopeVendorInfo.
    /// </summary>
    public enum ScopeVendor
    {
        KEYSIGHT,
        TEKTRONIX,
        RNS,
        CHROMA,
        LECROY,
        UNKNOWN
    }

    public enum SignalPlotZoomOptions
    {
        Horizontal,
        Vert_Scale,
        Vert_Pan
    }

    /// <summary>
    /// Consumed by IOscilloscope.Trigmode.
    /// </summary>
    public enum TrigMode
    {
        AUTO,
        NORM,
        STOP,
        SINGLE
    }

    /// <summary>
    /// Consumed by the three-argument SetTriggerLevel overload.
    /// </summary>
    public enum TriggerSlope
    {
        RISE,
        FALL,
        BOTH
    }

    /// <summary>
    /// Mixes SI prefixes with base units such as SECONDS, VOLTS, AMPERE and WATT in one enum, and
    /// is used for the ISignal axis units.
    /// </summary>
    public enum Units
    {
        GIGA,
        MEGA,
        KILO,
        BASE_UNIT,
        SECONDS,
        VOLTS,
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        THROUGPUT,
        AMPERE,
        WATT
    }
}
