/*
 * Keeps process-wide static state: a public Host reference plus a flag exposed through IsEDP.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace DPAUXModule
{
    public static partial class DP_ConfigRegMapping
    {
        public static Host m_Host;
        static int m_RegisterAddress;
        static int m_DPVersion;

        /// <summary>
        /// Writes go to a static field, so setting this changes the flag for every caller at once.
        /// </summary>
        public static bool IsEDP
        {
            get { return m_eDPFlag; }
            set { m_eDPFlag = value; }
        }
    }
}
