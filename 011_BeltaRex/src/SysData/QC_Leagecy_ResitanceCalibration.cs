/*
 * Holds integer compensation and resistance limits for three resistance groups, all starting at
 * zero.
 */
namespace BeltaRex.SysData
{
    public class QC_Leagecy_ResitanceCalibration
    {
        public int RDCP_DAT_RES_COMPENSATION = 0;
        public int RDCP_DAT_LOWER_RESISTANCE = 0;
        public int RDCP_DAT_UPPER_RESISTANCE = 0;
        public int RDM_DWN_RES_COMPENSATION = 0;
        public int RDM_DWN_LOWER_RESISTANCE = 0;
        public int RDM_DWN_UPPER_RESISTANCE = 0;
        public int RDAT_LKG_RES_COMPENSATION = 0;
        public int RDAT_LKG_LOWER_RESISTANCE = 0;
        public int RDAT_LKG_UPPER_RESISTANCE = 0;
        /// <summary>
        /// This group has a middle resistance as well as lower and upper ones.
        /// </summary>
        public int RDAT_LKG_MIDDLE_RESISTANCE = 0;


    }
}
