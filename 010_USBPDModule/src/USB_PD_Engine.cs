/*
 * Runs chosen test groups on a tester, on one port or one port at a time across a five-port setup,
 * and creates a run folder for each pass. TestExecutionEngine is the entry point. It marks the
 * chosen tests and moves their groups to the front of ModuleHelper.AllMoiTestList through
 * UpdateTestSelectionAndReorder, then passes the group order to RunSelectedTestCases, which
 * repeats the run, names the folder with UpdateRunDirectory, executes, reports and backs up. In
 * five-port mode each port is checked and connected by CheckCurrentPortApplicability, run once,
 * then repeated over a list filtered by last result in storeTestCaseListBasedonResults. The
 * methods share state through static ModuleHelper members and the UpdatedTestCaseList field, so a
 * later call relies on what an earlier one left there, and most of them catch and only log their
 * exceptions.
 */
using AppFrameWork;
using PelvoTec;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {
        #region Test Selection
        /// <summary>
        /// Returns the execution order of the groups the selected tests belong to, keyed from 1,
        /// and rebuilds AllMoiTestList with those groups first. On an exception the order built so
        /// far, possibly empty, is returned, and the shared lists may be left partly updated.
        /// </summary>
        Dictionary<int, PDAppMode> UpdateTestSelectionAndReorder(List<string> selectedTestIds)
        {
            Dictionary<int, PDAppMode> order = new Dictionary<int, PDAppMode>();
            try
            {
                UpdateStaticVariable_Port_Details();
                CreateProjectFolder(); //required for time being for single port execution.
                // RunCount is part of each run folder name, so every call starts a new RunN
                // number; five-port mode sets it to 0 before each port.
                ModuleHelper.RunCount++;

                // Selected groups, the result summary and the source PDO list are reset so nothing
                // from an earlier run carries into this one.
                ModuleHelper.SelectedMOI = new List<PDAppMode>();
                ModuleHelper.TestResultSummary = new TestResultSummaryModel();
                objtesterComm.Src_PDOs.Clear();

                // Update the 'IsSelected' Parameter of TestCaseDetails based On Selection from UI
                foreach (var MOIkey in ModuleHelper.AllMoiTestList.Keys)
                {
                    foreach (TestCaseDetails testcaseObj in ModuleHelper.AllMoiTestList[MOIkey])
                    {
                        // Matching is by exact DisplayName, so every test whose name is absent is
                        // cleared, which means all tests when the list is empty.
                        if (selectedTestIds.Contains(testcaseObj.DisplayName))
                        {
                            testcaseObj.IsSelected = true;
                        }
                        else
                            testcaseObj.IsSelected = false;
                    }
                }
                order = GetMOIOrder(selectedTestIds);  //  variable consist of SelectedMOI and ordering for the execution


                //updating order of the execution
                Dictionary<PDAppMode, List<TestCaseDetails>> tempTestCase = new Dictionary<PDAppMode, List<TestCaseDetails>>();
                // order.Values holds each group once, so Add cannot meet a duplicate key.
                // TryGetValue replaces the new list it is given, and a group with no entry in
                // AllMoiTestList is added with a null list.
                foreach (var item in order.Values)
                {
                    List<TestCaseDetails> templist = new List<TestCaseDetails>();
                    ModuleHelper.AllMoiTestList.TryGetValue(item, out templist);
                    tempTestCase.Add(item, templist);
                }

                //Updating test which are not selected 
                foreach (var item in ModuleHelper.AllMoiTestList.Keys)
                {
                    // tempTestCase is never null here. When no selected test maps to a group, it
                    // stays empty, the unselected groups are not appended, and the existing
                    // AllMoiTestList is kept unchanged.
                    if (tempTestCase != null && tempTestCase.Count != 0)
                        if (!tempTestCase.ContainsKey(item))
                        {
                            List<TestCaseDetails> templist = new List<TestCaseDetails>();
                            ModuleHelper.AllMoiTestList.TryGetValue(item, out templist);
                            tempTestCase.Add(item, templist);
                        }
                }
                if (tempTestCase != null && tempTestCase.Count != 0)
                {
                    // Clear empties the old dictionary object itself, so any other reference still
                    // holding it sees it empty; afterwards AllMoiTestList and C2TestCaseList point
                    // to the one new dictionary.
                    ModuleHelper.AllMoiTestList.Clear();
                    ModuleHelper.AllMoiTestList = tempTestCase;
                    ModuleHelper.C2TestCaseList = tempTestCase;
                }

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> UpdateTestSelectionAndReorder() {ex}");
            }

            return order;

        }

        /// <summary>
        /// Gives MOI order using TestCase Execution Order Sequence
        /// </summary>
        /// <param name="testList"></param>
        private Dictionary<int, PDAppMode> GetMOIOrder(List<string> testList)
        {
            // Maps each test name to its group with Identify_PDAppMode_Using_TestCase, drops
            // MOI_NONE and keeps each group once, in the order of its first test. For tests t1,
            // t2, t3 mapping to groups X, Y, X the result is {1: X, 2: Y}.
            Dictionary<int, PDAppMode> responses = new Dictionary<int, PDAppMode>();
            try
            {
                var result = PDAppMode.MOI_NONE;
                List<PDAppMode> MOIsList = new List<PDAppMode>();

                for (int i = 0; i < testList.Count; i++)
                {
                    result = ModuleHelper.Identify_PDAppMode_Using_TestCase(testList[i]);
                    if (result != PDAppMode.MOI_NONE)
                    {
                        if (!MOIsList.Contains(result))
                        {
                            MOIsList.Add(result);
                        }
                    }
                }

                // Keys are positions counted from 1, not from 0.
                for (int i = 0; i < MOIsList.Count; i++)
                {
                    responses.Add(i + 1, MOIsList[i]);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> GetMOIOrder_UsingSubString() {ex}");

            }
            return responses;
        }


        /// <summary>
        /// Adds to UpdatedTestCaseList only the tests whose last result is in objtestresult. A
        /// group with no matching tests gets an empty list, so it will not be repeated.
        /// </summary>
        private void IterateAllTestCases_updateIntoLst(List<TestResult> objtestresult, List<TestCaseDetails> objtestCaseList, PDAppMode moiname)
        {
            try
            {

                List<TestCaseDetails> _testcaseObj = new List<TestCaseDetails>();

                for (int r = 0; r < objtestCaseList.Count; r++)
                {
                    // A test is kept when its last TestResult equals any value in objtestresult,
                    // so an empty objtestresult keeps nothing.
                    if (objtestresult.Contains(objtestCaseList[r].TestResultObject.TestResult))
                    {
                        _testcaseObj.Add(objtestCaseList[r]);
                    }
                }

                // Add throws if moiname is already in UpdatedTestCaseList; the exception is only
                // logged and the earlier entry stays.
                UpdatedTestCaseList.Add(moiname, _testcaseObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "IterateAllTestCases_updateIntoLst --> " + ex);

            }
        }

        //popup changes
        private static List<TestResult> getRepeatconditionList(List<string> RepeatCondition)
        {
            // Turns the popup's text choices into TestResult values by exact string match. Any
            // other text, "All Tests" included, adds nothing, and a repeated choice adds its value
            // twice. A null list throws inside the try, so an empty list is returned.
            List<TestResult> lstRepeatcondition = new List<TestResult>();
            try
            {
                for (int i = 0; i < RepeatCondition.Count; i++)
                {

                    if (RepeatCondition[i] == "Fail Tests")
                    {
                        lstRepeatcondition.Add(TestResult.Fail);
                    }
                    if (RepeatCondition[i] == "Pass Tests")
                    {
                        lstRepeatcondition.Add(TestResult.Pass);
                    }
                    if (RepeatCondition[i] == "Incomplete Tests")
                    {
                        lstRepeatcondition.Add(TestResult.Incomplete);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "getRepeatconditionList -->>" + ex);

            }

            return lstRepeatcondition;
        }


        //popup changes
        private void storeTestCaseListBasedonResults(List<string> RepeatCondition)
        {
            try
            {
                (UpdatedTestCaseList) = new Dictionary<PDAppMode, List<TestCaseDetails>>();
                // UpdatedTestCaseList has just been replaced with an empty dictionary, so a null
                // RepeatCondition leaves it empty. getRepeatconditionList runs before the null
                // check and returns an empty list for null.
                List<TestResult> lstRepeatcondition = getRepeatconditionList(RepeatCondition);

                if (RepeatCondition != null)
                {
                    // "All Tests" wins over every other choice: each group is copied with its full
                    // test list, whatever its last results.
                    if (RepeatCondition.Contains("All Tests"))
                    {
                        foreach (var moiname in ModuleHelper.AllMoiTestList.Keys)
                        {
                            List<TestCaseDetails> objtempList = new List<TestCaseDetails>();
                            ModuleHelper.AllMoiTestList.TryGetValue(moiname, out objtempList);
                            UpdatedTestCaseList.Add(moiname, objtempList);

                        }
                    }
                    else
                    {
                        // Otherwise each group gets only the tests whose last result matches a
                        // chosen condition, and a group with none gets an empty list.
                        foreach (var moiname in ModuleHelper.AllMoiTestList.Keys)
                        {
                            List<TestCaseDetails> objtempList = new List<TestCaseDetails>();
                            ModuleHelper.AllMoiTestList.TryGetValue(moiname, out objtempList);
                            IterateAllTestCases_updateIntoLst(lstRepeatcondition, objtempList, moiname);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "storeTestCaseListBasedonResults_New--> " + ex);

            }
        }

        #endregion

        #region Test Engine
        /// <summary>
        /// testList holds test display names. rerunCount sets the number of passes only in
        /// single-port mode; in five-port mode each port's counts come from its own TestConfig.
        /// </summary>
        public void TestExecutionEngine(List<string> testList, int rerunCount = 1)
        {
            try
            {
                // Clears the current HTML report folder before any selection or pass.
                ModuleHelper.HTMLReportClear_CurrentReportFolder();

                if (!FWAppObj.FWHost.FivePortEnabled) //SINGLE PORT EXECUTION-START
                {
                    Dictionary<int, PDAppMode> moiorder = UpdateTestSelectionAndReorder(testList);

                    UpdateStaticVariable_MOI_Report_Details();

                    RunSelectedTestCases(moiorder, rerunCount);

                }
                else
                {
                    // Ports are tried in index order, with index 0 cast to PortNumber value 3. A
                    // port that is missing, disabled or fails to connect is skipped.
                    for (int index = 0; index < ModuleHelper.FivePortExecData.Count; index++)
                    {
                        // With RunCount at 0, UpdateTestSelectionAndReorder raises it to 1, so
                        // each port's folders start at Run1.
                        ModuleHelper.RunCount = 0;
                        bool BCompare = CheckCurrentPortApplicability(index, out List<string> testList_5);
                        // A true result means the port's config exists and is enabled, so
                        // fivePortObj below is not null.
                        if (BCompare)
                        {


                            PortNumber Curr_port = (PortNumber)(index + 3);
                            FivePortConfigRequirements fivePortObj = null;
                            ModuleHelper.FivePortExecData.TryGetValue(Curr_port, out fivePortObj);

                            // Each port rebuilds selection and order from its own test list.
                            Dictionary<int, PDAppMode> moiorder = UpdateTestSelectionAndReorder(testList_5);
                            UpdateStaticVariable_MOI_Report_Details();

                            //---------MOI Engine Call for single time -----//
                            RunSelectedTestCases(moiorder, 1);

                            //--------popup changes---------------//
                            storeTestCaseListBasedonResults(fivePortObj.TestConfig.RepeatCondition);
                            //------------//
                            if (fivePortObj.TestConfig.RepeatCondition != null)
                            {
                                // With a null or empty RepeatCondition the port gets only the
                                // single pass above, and the loop moves on to the next port.
                                if (fivePortObj.TestConfig.RepeatCondition.Count < 1)
                                {
                                    continue;//popup changes
                                }
                                else
                                {
                                    // This replaces the port's full test list with the filtered
                                    // one for the repeats. The full list is put back afterwards,
                                    // so the next port rebuilds from all groups.
                                    var fullTestList = ModuleHelper.AllMoiTestList;
                                    // UpdatedTestCaseList was filled by
                                    // storeTestCaseListBasedonResults from the results of the pass
                                    // just run.
                                    ModuleHelper.AllMoiTestList = UpdatedTestCaseList;
                                    try
                                    {
                                        // The first pass counts as one repeat. RepeatCount 3 gives
                                        // 2 more passes here, 3 in total; RepeatCount 1 gives 0,
                                        // which runs no pass. moiorder is the same dictionary used
                                        // for the first pass.
                                        RunSelectedTestCases(moiorder, (fivePortObj.TestConfig.RepeatCount - 1), strRepeatCondition);
                                    }
                                    finally
                                    {
                                        ModuleHelper.AllMoiTestList = fullTestList;
                                    }
                                }
                            }
                            
                        }

                    }
                    // RunSelectedTestCases leaves HostState alone in five-port mode, so it is set
                    // back to CONFIGURATION once, after every port.
                    FWAppObj.FWHost.HostState = HostState.CONFIGURATION;
                }
                // Reached in both modes, but skipped when an exception is caught above.
                UpdateLicenseTimeStamp(); //update license file
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> TestExecutionEngine {ex}");

            }
        }

        /// <summary>
        /// //Check If 5Port Suitable to run current port testgroup
        /// </summary>
        /// <param name="i"></param>
        /// <param name="testList"></param>
        private bool CheckCurrentPortApplicability(int i, out List<string> testList)
        {
            // testList is set to an empty list first, so callers get a non-null list even when the
            // port is not used.
            bool response = false; testList = new List<string>();
            try
            {
                PortNumber Curr_port = (PortNumber)(i + 3);
                FivePortConfigRequirements fivePortObj = null;
                ModuleHelper.FivePortExecData.TryGetValue(Curr_port, out fivePortObj);
                if (fivePortObj != null)
                {
                    if (fivePortObj.TestConfig.IsEnabled)
                    {
                        //configure Control path port
                        string COM = fivePortObj.TestConfig.COMPort;
                        string serialData = "";
                        // ActiveExport is set to this port before the serial data is built from
                        // its TestConfig.
                        ModuleHelper.ActiveExport = Curr_port;
                        serialData = SerialWriteData(fivePortObj.TestConfig, Curr_port);

                        // The port counts as applicable only after a successful connection on its
                        // COM port; its test names then come from Configure_5_Port.
                        bool response5 = ConnectToSeraiPort(COM, serialData);
                        if (response5)
                        {
                            response = true;
                            testList = Configure_5_Port(Curr_port);
                        }
                        else
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2WebApp.Controllers.TestConfigurationController -> FivePortTestEngine CRITICAL ERROR");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> CheckCurrentPortApplicability {ex}");

            }
            return response;
        }

        /// <summary>
        /// update parent folders GETCAPS data
        /// </summary>
        private void UpdateGetCapsDataintoParentFolder()
        {
            try
            {
                // Copies only when GetCaps is done and the source file exists. File.Copy without
                // overwrite throws if GetCaps.csv is already in the run folder, and that is caught
                // and logged.
                if (ModuleHelper.IsGetCapsDone)
                {
                    if (File.Exists(ModuleHelper.ActualGetCapsFilePath))
                    {
                        File.Copy(ModuleHelper.ActualGetCapsFilePath, Path.Combine(ModuleHelper.RunDirectory, "GetCaps.csv"));
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> UpdateGetCapsDataintoParentFolder {ex}");

            }
        }

        /// <summary>
        /// parent executor for test execution
        /// </summary>
        /// <param name="moiorder"></param>
        /// <param name="rerunCount"></param>
        private void RunSelectedTestCases(Dictionary<int, PDAppMode> moiorder, int rerunCount = 1, string _5portCurrentCondition = "")
        {
            // The inner catch logs errors from the passes, and the outer finally then always
            // resets state before the backup step.
            try
            {
                try
                {
                    objtesterComm.objTester.GetApplicationStatus();

                    // RerunCnt, and RerunIndex set on each pass, expose the total and the current
                    // pass to other code through ModuleHelper.
                    ModuleHelper.RerunCnt = rerunCount;

                    for (int i = 0; i < rerunCount; i++)
                    {
                        bool IsConnected = true;
                        // From the second pass on, in the connectivity application, the Ethernet
                        // PHY is reset and the hardware reconnected. If reconnecting fails, that
                        // whole pass is skipped and the loop goes on.
                        if (i > 0)
                        {
                            if (FWAppObj.FWHost.ApplicationType == AppType.ConnectivityApp)
                            {
                                objtesterComm.objTester.EthernetPhyReset();
                                IsConnected = ModuleHelper.Reconnect_Hardware();
                            }
                        }
                        if (IsConnected)
                        {
                            if (FWAppObj.FWHost.ApplicationType == AppType.ConnectivityApp)
                            {
                                if (ModuleHelper.IsTemperatureLog)
                                {
                                    // The temperature log timer is started only if it exists and
                                    // is not already running.
                                    if (temperatureLogTimer != null && !temperatureLogTimer.Enabled)
                                    {
                                            EnableTemperatureLog_Timer();
                                    }
                                }
                            }
                            ModuleHelper.RerunIndex = i;
                            ModuleHelper.dTestStartExeTime = DateTime.Now;
                            string aimsUnitTimeStampStart = ModuleHelper.dTestStartExeTime.ToString("yyyy_MM_dd-hh_mm_ss");
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "StartTime Exec :" + aimsUnitTimeStampStart);
                            string aimsportmode = "";

                            // Names this pass's folder and stores it in ModuleHelper.RunDirectory,
                            // which the next line creates along with any missing parent folders.
                            aimsportmode = UpdateRunDirectory(_5portCurrentCondition, i, aimsUnitTimeStampStart);

                            System.IO.Directory.CreateDirectory(ModuleHelper.RunDirectory);

                            update_CurrentIndexCount = i;

                            // Before the pass starts, leftover signal files are removed, the
                            // folder is backed up, the sniffer reinitialized and old results
                            // cleared.
                            ModuleHelper.DeleteAppSignalFile(true);
                            ModuleHelper.BackUpFolder(true);
                            ModuleHelper.GRLplot.ObjSniffer.Initialize();
                            ModuleHelper.IsReportSave = true;
                            ClearTesrResult(true);
                            // RepeatLoop shows the pass number, for example "2/3" on the second of
                            // three passes.
                            if (rerunCount >= 1)
                                ModuleHelper.TestResultSummary.RepeatLoop = $"{i + 1}/{rerunCount}";
                            ModuleHelper.TestResultSummary.TotalTestCaseCount = GetSelectedTestCaseCount(); //  variable consist of AllMoiTestList Count and Can be used for HTML generation also.

                            // With an empty order, every group in AllMoiTestList is run, keyed
                            // from 0 in the dictionary's enumeration order. This fills the
                            // caller's dictionary, so later passes and later calls given the same
                            // dictionary use this order.
                            if (!(moiorder.Count > 0))
                            {
                                int key = 0;
                                foreach (PDAppMode item in ModuleHelper.AllMoiTestList.Keys)
                                {
                                    moiorder.Add(key, item);
                                    key++;
                                }
                            }
                            ExecuteTestCase_AllMOIs(moiorder);

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "<--TesterInfoStore--> ");

                            // Writes the tester and per-group info gathered during the pass to the
                            // debug log.
                            foreach (var item in ModuleHelper._TesterInfoStore)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, item.param + " - Value : " + item.value);
                            }

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "<--MOIsInfoStore--> ");

                            foreach (KeyValuePair<PDAppMode, Dictionary<string, string>> entry in ModuleHelper.MOIsInfoStore)
                            {
                                foreach (KeyValuePair<string, string> entry2 in entry.Value)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, entry2.Key + " - Value : " + entry2.Value);
                                }
                            }

                            // The report and the GetCaps copy go into this pass's run folder.
                            GenerateReport_ParentFolder();
                            UpdateGetCapsDataintoParentFolder();
                            // Every group in AllMoiTestList, run or not, is added once to
                            // SelectedMOI, and StopActiveSniffer_SignalRead is called once per
                            // group.
                            foreach (var moiName in ModuleHelper.AllMoiTestList.Keys)
                            {
                                if (!ModuleHelper.SelectedMOI.Contains(moiName))
                                {
                                    if (!ModuleHelper.SelectedMOI.Contains(moiName))
                                    {
                                        ModuleHelper.SelectedMOI.Add(moiName);
                                    }
                                }
                                ModuleHelper.GRLplot.StopActiveSniffer_SignalRead(true);
                            }

                            FWAppObj.FWHost.ClearDebugLogFile(false);
                        }
                    }

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> RunSelectedTestCases {ex}");

                }
            }
            finally
            {
                // In five-port mode HostState is left for TestExecutionEngine to reset after the
                // last port.
                if (!FWAppObj.FWHost.FivePortEnabled)
                    FWAppObj.FWHost.HostState = HostState.CONFIGURATION;

                // Reset the app variables
                ResetAppVariables();
            }

            //--------USER BECKUP PATH------------//
            if (ModuleHelper.PathUserProvided != string.Empty)
            {
                // This runs outside the try, so an exception here reaches the caller. It copies
                // the folder RunDirectory holds after the loop, recursively, to
                // PathUserProvided/TestProjectFolderName/CurrentRunFolder. When no pass ran, it
                // copies whatever RunDirectory already held.
                string folderFormSender = Path.Combine(ModuleHelper.TestProjectFolderName, ModuleHelper.CurrentRunFolder);

                string actualPathCONTROL = Path.Combine(ModuleHelper.PathUserProvided, folderFormSender);
                DirectoryCopy(ModuleHelper.RunDirectory, actualPathCONTROL, true);
            }
            //--------//
        }

        /// <summary>
        /// Builds a pass's folder name from the first three characters of DUTType_SubString's
        /// result, RunCount, the repeat index and the time stamp; five-port mode adds the condition
        /// text after the repeat index, after a space. For example prefix "ABC", RunCount 2 and
        /// index 0 give "ABC_Run2_Rep0_" followed by the stamp.
        /// </summary>
        public static string UpdateRunDirectory(string _5portCurrentCondition, int currentRepeatIndex, string strTimeStamp)
        {
            
            string runDirectory = "";
            try
            {
                if (!FWAppObj.FWHost.FivePortEnabled)
                {
                    // Substring(0, 3) throws for a string shorter than three characters; the
                    // exception is logged, "" is returned and RunDirectory keeps its old value.
                    ModuleHelper.CurrentRunFolder = ModuleHelper.DUTType_SubString(ModuleHelper.DUTType).Substring(0, 3) + "_Run" + ModuleHelper.RunCount.ToString() + "_Rep" + currentRepeatIndex.ToString() + "_" + strTimeStamp;
                    runDirectory = Path.Combine(ModuleHelper.TestProjectPath, ModuleHelper.CurrentRunFolder);
                }
                else
                {
                    ModuleHelper.CurrentRunFolder = ModuleHelper.DUTType_SubString(ModuleHelper.DUTType).Substring(0, 3) + "_Run" + ModuleHelper.RunCount.ToString() + "_Rep" + currentRepeatIndex.ToString() + " " + _5portCurrentCondition + "_" + strTimeStamp;
                    runDirectory = Path.Combine(ModuleHelper.TestProjectPath, ModuleHelper.CurrentRunFolder);
                }
                ModuleHelper.RunDirectory = runDirectory;

                // TestProjectFolderName is reset on every pass, so the backup path follows the
                // latest time stamp.
                ModuleHelper.TestProjectFolderName = ModuleHelper.TestProjectName + "_" + strTimeStamp;
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return runDirectory;
        }

        /// <summary>
        /// Set tester in default state
        /// </summary>
        private void SetTesterDefaultState()
        {
            try
            {
                // Enables PD interrupts and calls QC_Legacy_start_Cmd with both flags false; a
                // failure is only logged.
                objtesterComm.objTester.ConfigurePDInterrupts(true);
                objtesterComm.objTester.QC_Legacy_start_Cmd(false, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PD engine -> SetTesterDefaultState {ex}");
            }
        }

        #endregion

     
    }

}
