/*
 * Pairs a PDO index with a start index as a mutable record.
 */
namespace USB_PDModule.SourcePowerTests
{
    public class SPT_ReqSeq
    {
        public int PdoIndex = 0;
        public int StartIndex = 0;

        public SPT_ReqSeq(int pdoIndex, int startIndex)
        {
            PdoIndex = pdoIndex;
            StartIndex = startIndex;
        }
    }
}
