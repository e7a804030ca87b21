/*
 * Holds two parallel sets of ten license values, LICENSE_2 to LICENSE_11 and TEMP_LICENSE_2 to
 * TEMP_LICENSE_11, plus a temporary-license validity value and the hour, minute and second of the
 * last run. It has no logic; the constructor sets every property to zero.
 */
namespace CalibLibrary.SysData.VDPWR2_0.Baseboard.Model
{
    #region VDPWR2_LicenseUpdate
    public class VDPWR2_LicenseUpdate
    {
        public int LICENSE_2 { get; set; }
        public int LICENSE_3 { get; set; }
        public int LICENSE_4 { get; set; }
        public int LICENSE_5 { get; set; }
        public int LICENSE_6 { get; set; }
        public int LICENSE_7 { get; set; }
        public int LICENSE_8 { get; set; }
        public int LICENSE_9 { get; set; }
        public int LICENSE_10 { get; set; }
        public int LICENSE_11 { get; set; }
        public int TEMP_LICENSE_2 { get; set; }
        public int TEMP_LICENSE_3 { get; set; }
        public int TEMP_LICENSE_4 { get; set; }
        public int TEMP_LICENSE_5 { get; set; }
        public int TEMP_LICENSE_6 { get; set; }
        public int TEMP_LICENSE_7 { get; set; }
        public int TEMP_LICENSE_8 { get; set; }
        public int TEMP_LICENSE_9 { get; set; }
        public int TEMP_LICENSE_10 { get; set; }
        public int TEMP_LICENSE_11 { get; set; }
        /// <summary>
        /// An int rather than a bool, starting at zero like every other property.
        /// </summary>
        public int TEMP_LICENSE_Valid { get; set; }
        /// <summary>
        /// Only the time of day is kept here; SysInfo has matching hour, minute and second fields
        /// next to its last-run date parts.
        /// </summary>
        public int License_LastRun_Hour { get; set; }
        public int License_LastRun_Minute { get; set; }
        public int License_LastRun_Second { get; set; }

        public VDPWR2_LicenseUpdate()
        {
            LICENSE_2 = 0;
            LICENSE_3 = 0;
            LICENSE_4 = 0;
            LICENSE_5 = 0;
            LICENSE_6 = 0;
            LICENSE_7 = 0;
            LICENSE_8 = 0;
            LICENSE_9 = 0;
            LICENSE_10 = 0;
            LICENSE_11 = 0;

            TEMP_LICENSE_2 = 0;
            TEMP_LICENSE_3 = 0;
            TEMP_LICENSE_4 = 0;
            TEMP_LICENSE_5 = 0;
            TEMP_LICENSE_6 = 0;
            TEMP_LICENSE_7 = 0;
            TEMP_LICENSE_8 = 0;
            TEMP_LICENSE_9 = 0;
            TEMP_LICENSE_10 = 0;
            TEMP_LICENSE_11 = 0;
            TEMP_LICENSE_Valid = 0;
            License_LastRun_Hour = 0; 
            License_LastRun_Minute = 0; 
            License_LastRun_Second = 0; 
        }
    }
    #endregion

}
