/*
 * Records one decoded bit with its value, start and mid sample positions and an error flag; the
 * two shorter constructors fix the value at 0 or 1.
 */
namespace SelvaDex
{
    public class UsbPdBit
    {
        public UsbPdBit(short bitVal, double startIndex, double midIndex, bool error = false)
        {
            BitValue = bitVal;
            StartBitIndex = startIndex;
            MidBitIndex = midIndex;
            BitError = error;
        }
        /// <summary>
        /// Builds a 0 bit whose mid index equals its start index.
        /// </summary>
        public UsbPdBit(double startIndex, bool error = false)
        {
            BitValue = 0;
            StartBitIndex = startIndex;
            MidBitIndex = startIndex;
            BitError = error;
        }
        /// <summary>
        /// Builds a 1 bit with separate start and mid indexes.
        /// </summary>
        public UsbPdBit(double startIndex, double midIndex, bool error = false)
        {
            BitValue = 1;
            StartBitIndex = startIndex;
            MidBitIndex = midIndex;
            BitError = error;
        }
        public bool BitError = false;
        public short BitValue = 0;
        public double StartBitIndex = 0.0;
        public double MidBitIndex = 0.0;
        /// <summary>
        /// Returns only the value, e.g. "1", without positions or error state.
        /// </summary>
        public override string ToString()
        {
            return BitValue.ToString();
        }
    }
}
