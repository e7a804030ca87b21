/*
 * Reads a list of recorded PD states, oldest first, to report the newest state and whether power
 * became ready after the last attach.
 */
using System.Collections.Generic;

namespace PowerApp
{
    public static class PDMessageManagement
    {
        public enum PDLatestState
        {
            NONE,
            ATTACH,
            REQUEST,
            SOURCE_CAP,
            GET_SINK_CAP,
            SINK_CAP,
            ACCEPT,
            REJECT,
            PS_RDY,
            DETACH,
            HARD_RESET
        }
        public static PDLatestState GetLatestPDStatus(List<PDLatestState> lst)
        {
            if (lst.Count > 0)
            {
                return lst[lst.Count - 1];
            }
            else
                return PDLatestState.NONE;
        }

        /// <summary>
        /// Scans from the last ATTACH, or from the start if there is none, and returns true when
        /// the last PS_RDY or DETACH found is PS_RDY. [ATTACH, REQUEST, ACCEPT, PS_RDY] gives true,
        /// adding DETACH gives false, and an empty list gives false.
        /// </summary>
        public static bool IsDevicePDConnectionReady(List<PDLatestState> lst)
        {
            int startIndex = lst.Count - 1;
            while (startIndex >= 0)
            {
                if (lst[startIndex] == PDLatestState.ATTACH) //check last time attached
                    break;
                startIndex--;
            }
            if (startIndex < 0)
                startIndex = 0;//set as start
            bool result = false;
            for (int i = startIndex; i < lst.Count; i++)
            {
                if (lst[i] == PDLatestState.DETACH)
                {
                    result = false;
                }
                else if (lst[i] == PDLatestState.PS_RDY)
                {
                    result = true;
                }
            }
            return result;
        }
    }


}
