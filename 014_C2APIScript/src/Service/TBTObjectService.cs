/*
 * Groups public fields describing a Tbt device; with no methods or constructor, callers set and
 * read every field directly.
 */
using AppFrameWork;
using System.Collections.Generic;

namespace C2APIScript.Service
{
    public class TBTObjectService
    {
        public TBTDeviceType Tbt_DeviceType;
        public PortCount Tbt_PortCnt;
        public TBTPoweredtype Tbt_PwrdType;
        public TBTVersion TbtVersion;

        public bool PA_CapMismatch = false;
        public bool PB_CapMismatch = false;
        public bool PA_Giveback;
        public bool PB_Giveback;
        public int TbtStressTimer;
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<int, string> IpAddressStore;
        public string ReportPath;
    }
}
