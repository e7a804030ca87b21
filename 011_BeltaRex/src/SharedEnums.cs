/*
 * Declares an empty SharedEnums class and FWMsgInfo, which holds one message's raw bytes in a list
 * that is created non-null.
 */
using System.Collections.Generic;



namespace BeltaRex
{
    class SharedEnums
    {
       

    }
    public class FWMsgInfo
    {
        public List <byte> RawDataList = null;

        public FWMsgInfo()
        {
            RawDataList = new List<byte>();
        }
    }
}
