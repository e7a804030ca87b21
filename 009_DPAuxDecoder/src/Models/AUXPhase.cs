/*
 * Records a phase as a start index, a stop index and a phase kind; only the stop index can change
 * after construction, through UpdateSpInd.
 */
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    public class AUXPhase
    {
        public int StInd { get; private set; }
        public int SpInd { get; private set; }
        public Enums.PhaseIndex PhIndex { get; private set; }

        public AUXPhase( int stInd, int spInd, Enums.PhaseIndex phIndex )
        {
            StInd = stInd;
            SpInd = spInd;
            PhIndex = phIndex;
        }

        public void UpdateSpInd(int spInd)
        {
            SpInd = spInd;
        }
    }
}
