/*
 * Pairs a byte buffer with a separately supplied byte count, storing both exactly as given.
 */
namespace AppFrameWork
{
    public class AdcRawData
    {
        public int ByteCount;
        public byte[] RawByteArray;

        public AdcRawData(int count, byte[] values)
        {
            ByteCount = count;
            RawByteArray = values;
        }

    }
}
