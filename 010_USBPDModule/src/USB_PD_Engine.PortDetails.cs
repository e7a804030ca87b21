/*
 * Copies tester settings reported by the host's property bag into static ModuleHelper fields, and
 * prepares per-run state before each execution. UpdateStaticVariable_Port_Details copies each
 * reported value and then hands over to TestCfg.Update_PortDetails.
 * Bringup_BeoforeCurrentExecution first rebuilds the selected MOI modes through
 * UpdateMOISelected_CurrentRun. It then reads tester information and, when MOI validation is
 * selected, the MOI configuration. Finally it resets the per-run collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using AppFrameWork;
using System.Management;
using SelvaDex;
using Brivatra.Report.SignLib;
using TestCaseHelper;
using System.Runtime.CompilerServices;
using NorveVo;
using System.Dynamic;
using System.Drawing.Printing;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Data.SqlTypes;


namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {

        /// <summary>
        /// Returns 1 on success and -1 after any exception; fields already copied before a failure
        /// keep their new values.
        /// </summary>
        public int UpdateStaticVariable_Port_Details()                                                                              
        {
            int ret = 1;
            try
            {
                // An empty string leaves the earlier ModuleHelper value in place rather than
                // blanking it, and the next five properties follow the same rule.
                dynamic Selectedip = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.OBTIPAddress);
                if(Selectedip != "")
                {
                    ModuleHelper.C2IpAddress = Selectedip;
                }    
                dynamic FWversion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FWVersion);
                if (FWversion != "")
                {
                    ModuleHelper.FWversionObt = FWversion;
                }
                dynamic Eloadversion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EloadVersion);
                if (Eloadversion != "")
                {
                    ModuleHelper.EloadversionObt = Eloadversion;
                }
                dynamic COMPort = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.OBTCOMPort);
                if (COMPort != "")
                {
                    ModuleHelper.C2PortNumber = COMPort;
                }
                dynamic TesterStatus = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TesterStatus);
                if (TesterStatus != "")
                {
                    ModuleHelper.C2TesterStatus = TesterStatus;
                }
                dynamic BoardInformation = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.BoardInformation);
                if (BoardInformation != "")
                {
                    ModuleHelper.BoardInform = BoardInformation;
                }
                dynamic IPConfigType = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IpConfigType);

                // The config type is copied whenever the host reports one, DHCP included,
                // so ModuleHelper.IpConfigType follows the host's current addressing mode.
                if (IPConfigType != null)
                {
                    ModuleHelper.IpConfigType = IPConfigType;
                }

                // Runs only after every copy above, so it sees this call's values.
                TestCfg.Update_PortDetails();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; callers learn of it only through the -1
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, "USB_PD_Engine -->>" + ex.ToString());
                ret = -1;
            }
            return ret;
        }

        //Mandatory to be call before start of every execution to bring up the configurations.
        public void Bringup_BeoforeCurrentExecution()                                              
        {
            // Must come first, because the MOI check below reads Selected_AppModes, which this
            // call replaces.
            UpdateMOISelected_CurrentRun();
            // Index 0 reads the first controller; index 1 is read only for a two-port tester.
            ModuleHelper._TesterInfoStore = _GetTesterInformation(0);

            if (ModuleHelper.TbtPortNo == PortCount.TwoPort)                                    //Get details of second controller
            {
                ModuleHelper._TesterInfoStoreCtrl_1 = _GetTesterInformation(1);
            }

            //if MOI is selected obtain updated configs
            if(ModuleHelper.Selected_AppModes.Contains(PDAppMode.MOI_Validation))
            {
                // When AppReadmode is Debug, MOIsInfoStore is left as it is.
                if(FWAppObj.FWHost.AppReadmode != AppRegReadMode.Debug)     //In debug mode, obtain from USB DataCfg
                    ModuleHelper.MOIsInfoStore = GetMOIsConfiguration();
            }

            // New instances each run, so test-case locations and PDO selections from a previous
            // run do not carry over.
            ModuleHelper.HTML_Location_SelectedTestCases = new Dictionary<string, string>();
            objtesterComm.PDOList = new System.Collections.Generic.List<PsTestSelection>();
        }

        //Find out which MOI is selected in LocalDB is in Progress state
        public void UpdateMOISelected_CurrentRun()
        {
            try
            {
                // The list is replaced before the loop, so after an exception it holds only the
                // modes added before the failure.
                ModuleHelper.Selected_AppModes = new List<PDAppMode>();

                foreach (PDAppMode Mode in ModuleHelper.AllMoiTestList.Keys)
                {
                    List<TestCaseDetails> lstSuites = new List<TestCaseDetails>();
                    // The key comes from Keys, so the lookup always succeeds and overwrites the
                    // empty list created above.
                    ModuleHelper.AllMoiTestList.TryGetValue(Mode, out lstSuites);
                    bool MoiIsSelected = objtesterComm.objReport.IsMOI_Selected(lstSuites);
                    if (MoiIsSelected)
                        ModuleHelper.Selected_AppModes.Add(Mode);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, "UpdateMOIisSelected -->>" + ex.ToString());
            }
        }
    }
}
