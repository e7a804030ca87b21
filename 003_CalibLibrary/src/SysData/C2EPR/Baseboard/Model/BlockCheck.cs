/*
 * Plain holder for one block's identifier, length, type, sub-bank and channel count, all starting
 * at zero; it has no logic of its own.
 */
namespace CalibLibrary.SysData.C2EPR.Baseboard.Model
{
    /// <summary>
    /// To Check the validity of the block before/during/after decoding
    /// </summary>
    public class BlockCheck
    {
        public int BlockID { get; set; }
        public int Length { get; set; }
        public int Type { get; set; }
        public int SubBank { get; set; }
        public int NoOfChannels { get; set; }

        public BlockCheck()
        {
            BlockID = 0;
            Length = 0;
            Type = 0;
            SubBank = 0;
            NoOfChannels = 0;
        }
    }
}
