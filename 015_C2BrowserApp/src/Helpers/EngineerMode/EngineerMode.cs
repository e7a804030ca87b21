/*
 * EngineerMode pairs a PD application mode with a list of compliance tests. EngineerModeHelper
 * reads a JSON array of these from EngineerMode.json in the app data folder and decides whether a
 * given mode may proceed. Outside debug builds, every mode is accepted. In debug builds, only
 * modes listed in the file are accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AppFrameWork;
using BeltaRex;
using Newtonsoft.Json.Linq;
using TestCaseHelper;

namespace C2BrowserApp.Helpers.EngineerMode
{
    public class EngineerMode
    {
        public List<ComplianceTestEnum> TestCases = null;
        public PDAppMode MOI = PDAppMode.NA;

        public EngineerMode(List<ComplianceTestEnum> lsTestCases, PDAppMode moi)
        {
            MOI = moi;
            TestCases = lsTestCases;
        }
    }
    public class EngineerModeHelper
    {

        public EngineerModeHelper()
        {

        }
        /// <summary>
        /// This methoed will check is the EngineerMode Json files had defined moi , to move forword with that MOI to encourage customer to run test
        /// </summary>
        /// <param name="MOI"></param>
        /// <param name="ModeDetail"></param>
        /// <returns></returns>
        public bool ShouldAddMOI_EngineerMode(PDAppMode MOI, out EngineerMode ModeDetail)
        {
            // Outcomes: a non-debug build returns true with ModeDetail null. A debug build returns
            // true only when the file lists MOI. A missing file, an empty list, no match or an
            // exception all return false.
            bool isFlage = false;
            ModeDetail = null;
            try
            {
                if (FWAppObj.FWHost.BuildMode == BuildMode.Debug)
                {
                    List<EngineerMode> eligableMoi = GetEngineerData();
                    if (eligableMoi != null)
                    {
                        if (eligableMoi.Count > 0)
                        {
                            // Find returns the first entry with a matching MOI, so any later
                            // duplicates for the same mode are ignored.
                            ModeDetail = eligableMoi.Find(x => x.MOI == MOI);
                            if (ModeDetail != null)
                            {
                                isFlage = true;
                            }
                            else
                            {
                                isFlage = false;
                            }
                        }
                        else
                        {
                            isFlage = false;
                        }
                    }
                    else
                    {
                        isFlage = false;
                    }
                }
                else
                {
                    // Callers get true here while ModeDetail stays null, so they must handle a
                    // null detail.
                    isFlage = true;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, String.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return isFlage;
        }
        /// <summary>
        /// To Read the EngineerMode.json 
        /// </summary>
        /// <returns></returns>
        public List<EngineerMode> GetEngineerData()
        {
            List<EngineerMode> functionalDataTests = null;

            try
            {
                // AppDataFolder is joined by plain concatenation, so it has to end with a path
                // separator.
                string functionalTestFilePath = FWAppObj.FWHost.AppDataFolder + "EngineerMode.json";
                if (File.Exists(functionalTestFilePath))
                {
                    using (StreamReader r = File.OpenText(functionalTestFilePath))
                    {
                        // JArray.Parse throws if the top-level JSON is not an array. The catch
                        // below shows a message, logs the error and returns null.
                        var jsonArray = JArray.Parse(r.ReadToEnd());

                        if (jsonArray != null)
                        {
                            functionalDataTests = jsonArray.ToObject<List<EngineerMode>>();
                        }
                    }
                }
                else
                {
                    // When the file is missing, the method shows a message, logs the path and
                    // returns null. ShouldAddMOI_EngineerMode then returns false.
                    FWAppObj.FWHost.ShowMessage("Check the Debug Mode Test Case file." + PD_Helper.ManualFWUpdateDesc);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, MethodBase.GetCurrentMethod().Name + " Json file is missing " + functionalTestFilePath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.ShowMessage("Invalid Test Case identified in Debug Mode.");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, String.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return functionalDataTests;
        }
    }
}
