/*
 * Pairs the detected Rp value with an Ra-detected flag; starts as NONE and false.
 */
namespace SelvaDex
{
    public class Rp_Ra_Status
    {
        public Rp_Ra_Status()
        {
            RpVal = RpValue.NONE;
            IsRaDetected = false;
        }

        public RpValue RpVal = RpValue.NONE;
        public bool IsRaDetected = false;
    }
}
