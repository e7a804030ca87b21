/*
 * Appends readable bit descriptions of one register byte, taken from m_RegValues, to the shared
 * static m_PayloadDetailsList. The caller sets m_RegValues before each call. The list has no
 * initializer here, so it must be assigned first. An invalid address adds a fixed description and
 * a debug log entry.
 */
using System;
using System.Collections.Generic;

namespace DPAUXModule
{
    public static partial class DP_ConfigRegMapping
    {
        public static List<BitsDiscription> m_PayloadDetailsList;
        public static List<byte> m_PayloadList = new List<byte>();
        private static bool m_eDPFlag = false;
        public static int m_RegisterStartCount = 0;
        private static double m_DPCDVersion = 0.0;
        private static bool m_DETAILED_CAP_INFO_AVAILABLE = false;
        public static byte m_RegValues;

        #region SOURCE DEVICE-SPECIFIC FIELD

        //Regional_Backlight_Base_14
        /// <summary>
        /// DPCD_REGIONAL_BACKLIGHT_BASE_14
        /// </summary>
        public static void GET_REGIONAL_BACKLIGHT_BASE_14_REG_DETAILS()
        {
            // The byte is shown as eight binary digits and as an integer percentage of 255: 128
            // gives 10000000 and 12800 / 255 = 50%.
            m_PayloadDetailsList.Add(new BitsDiscription("Bits 7:0 : ", Convert.ToString(m_RegValues, 2).PadLeft(8, '0') + " (Scaled backlight brightness for the region REGIONAL_BACKLIGHT_BASE+14(" + (m_RegValues * 100 / 255).ToString() + "% brightness))"));
        }

        #endregion

        #region INVALID REGISTER VALUE
        /// <summary>
        /// GET_INVALID_REG_DETAILS
        /// </summary>
        public static void GET_INVALID_REG_DETAILS()
        {
            m_PayloadDetailsList.Add(new BitsDiscription("Bits 7:0 : ", "Invalid register address"));
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Message, "Invalid register address", AppFrameWork.DebLogIdentifier.Verbose);
        }
        #endregion
    }
}
