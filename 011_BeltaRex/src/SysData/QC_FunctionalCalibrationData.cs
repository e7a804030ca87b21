/*
 * Plain holder of integer QC calibration values, each starting at zero.
 */
namespace BeltaRex.SysData
{
    /// <summary>
    /// QC Cal data. 
    /// </summary>
    public class QC_FunctionalCalibrationData
    {
        public int DP_0_6=0, DP_3_3=0, DM_0_6=0, DM_3_3=0;
        public int r50_OHM=0, r100_OHM=0, r150_OHM=0;
        public int r500K_OHM=0, r1M_OHM=0, r1_5M_OHM=0, r2M_OHM=0, r2_5M_OHM=0;
    }
}
