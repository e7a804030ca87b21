/*
 * Describes which bring-up procedures apply to which compliance test cases, per device type and
 * per pair of flags, forming the table that PDMBUDetails searches.
 */
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using SelvaDex;


namespace USB_PDModule.USBPD_Rev2
{
    public class TestCaseParam
    {
        public List<ComplianceTestEnum> TestCases = null;
        public Dictionary<USBPDDeviceType, List<Condition>> BUProc = null;
        public bool IsChunkSupp = false;
        public SupportedPDMode SpecRev = SupportedPDMode.PD2;
        public PortPowerRole DUTPwrRole = PortPowerRole.SourceOnly;
        /// <summary>
        /// This constructor does not set SpecRev, so it stays PD2 unless assigned afterwards.
        /// </summary>
        public TestCaseParam( List<ComplianceTestEnum> testCases, Dictionary<USBPDDeviceType, List<Condition>> bUProc, bool isChunkSupp, PortPowerRole portRole)
        {
            TestCases = testCases;
            BUProc = bUProc;
            IsChunkSupp = isChunkSupp;
            DUTPwrRole = portRole;
        }
    }
    public class Condition
    {
        public List<BringUpProcedure> Proc = null;
        public bool SOPPCap = false;
        public bool CaptiveCab = false;
        /// <summary>
        /// A new Condition has both flags false and an empty procedure list, which matches
        /// PDMBUDetails' default arguments.
        /// </summary>
        public Condition()
        {
            SOPPCap = false;
            CaptiveCab = false;
            Proc = new List<BringUpProcedure>();
        }
    }
}
