/*
 * Copies the TBT test settings held on ModuleHelper into public fields when the two-argument
 * constructor runs, and records the test case enum from the passed details. The parameterless
 * constructor leaves every field at its default. ReportPath is filled only by a separate call to
 * SetReportPath and stays null until then.
 */
using AppFrameWork;
using System.Collections.Generic;

namespace USB_PDModule.TBT
{
    public class TBTObjectService
    {
        #region SRC_FileSystem
        public TBTDeviceType Tbt_DeviceType;
        public PortCount Tbt_PortCnt;
        public TBTPoweredtype Tbt_PwrdType;
        public TBTVersion TbtVersion;
        public bool PA_CapMismatch;
        public bool PB_CapMismatch;
        public bool PA_Giveback;
        public bool PB_Giveback;
        public int TbtStressTimer;
        public int TbtEloadDuration;
        public Dictionary<int, string> IpAddressStore;
        public TestCable P1TestCable;
        public TestCable P2TestCable;
        public TestCaseHelper.ComplianceTestEnum TestcaseName;
        public string ReportPath;
        
        #endregion

        #region Functions
        public TBTObjectService()
        {
        }

        /// <summary>
        /// Value-typed settings such as the flags and timers are copied at construction, so later
        /// changes on ModuleHelper do not reach this instance.
        /// </summary>
        public TBTObjectService(bool isValueAvailable, TestCaseHelper.TestCaseDetails testobj)
        {
            Tbt_DeviceType = ModuleHelper.TbtDevicetyp;
            Tbt_PortCnt = ModuleHelper.TbtPortNo;
            Tbt_PwrdType = ModuleHelper.TbtpwredType;
            TbtVersion = ModuleHelper.TBT_Version;
            PA_CapMismatch = ModuleHelper.TBT_EnableCapMismatchPortA;
            PA_Giveback = ModuleHelper.TBT_EnableGivebackflagPortA;
            PB_CapMismatch = ModuleHelper.TBT_EnableCapMismatchPortB;
            PB_Giveback = ModuleHelper.TBT_EnableGivebackflagPortB;
            TbtStressTimer = ModuleHelper.TBT_StressTiming;
            // The stored setting is scaled by 1000, so a setting of 5 becomes 5000.
            TbtEloadDuration = ModuleHelper.TBT_EloadDuration * 1000;
            IpAddressStore = ModuleHelper.IpAddsStore;
            P1TestCable = ModuleHelper.TestCable_P1;
            P2TestCable = ModuleHelper.TestCable_P2;
            TestcaseName = testobj.TestCaseEnum;
        }

        /// <summary>
        /// Turns underscores into dots and appends the result to the current MOI folder with a
        /// backslash, so "TD_4_1" under folder F gives F\TD.4.1; a null testId throws at Replace.
        /// </summary>
        public void SetReportPath(string testId)
        {
            testId = testId.Replace('_', '.');
            ReportPath = ModuleHelper.Current_MOIFolder +
                                  "\\" + testId;
        }
        #endregion
    }
}
