/*
 * Runs USB PD compliance tests offline and writes per-test and summary reports, using either saved
 * .grltrace captures found under a folder or the packet lists held in a unit-test JSON model. A
 * run first fills TestLst with one OfflineValidationModel per test: UpdateTstCaseLst maps each
 * capture's file name to a ComplianceTestEnum through GetEnumDesc and ActualTestCaseName, and
 * UpdateTstCaseLstJSON maps the model's test names. OfflineExecutionEngine or
 * OfflineExecutionEngine_New then prepares an engine, feeds each test's packets to the port A
 * decoder, runs the test and stores the result in its entry. Overall_ReportFormat merges those
 * results into ModuleHelper.TestCaseList and writes XML and HTML reports. Runs share static state:
 * that list, the IsOfflineVal flag (set for the run, cleared in finally) and
 * PDValidationHelper.IsNewImp.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using static USB_PDModule.USBPD_Rev2.USB_2_0_Engine;

namespace USB_PDModule
{
    public class TestValidationOffline
    {
        /// <summary>
        /// Tests to run in the current offline pass, each with its enum, capture path, corner-case
        /// name and result. Both execution engines replace this list at the start of each run, so
        /// entries never carry over between runs.
        /// </summary>
        private List<OfflineValidationModel> TestLst = null;
        public TestValidationOffline()
        {
            TestLst = new List<OfflineValidationModel>();
        }
        #region Update Test Case List For Offline Validation
        /// <summary>
        /// Recursively collects every .grltrace capture under folderLoc into TestLst. Subfolders
        /// are walked depth-first before the folder's own files, so captures in deeper folders are
        /// added ahead of those beside them. A missing folder adds nothing. An exception is logged
        /// and ends the walk at that level, keeping whatever was already added.
        /// </summary>
        public void UpdateTstCaseLst(string folderLoc)
        {
            try
            {
                if (Directory.Exists(folderLoc))
                {
                    List<string> DirLst = Directory.GetDirectories(folderLoc).ToList();
                    List<string> FileLst = new List<string>();

                    for (int i = 0; i < DirLst.Count; i++)
                    {
                        // The recursive call appends to the same TestLst field, so results from
                        // every level collect in one list.
                        UpdateTstCaseLst(DirLst[i]);
                    }
                    FileLst = Directory.GetFiles(folderLoc).ToList() ?? new List<string>();
                    for (int z = 0; z < FileLst.Count; z++)
                    {
                        string file = FileLst[z];                       
                        string PdCaptureFileExt = Path.GetExtension(file);
                        // The extension is compared in lower case, so ".GRLTRACE" and ".grltrace"
                        // both match. Files with any other extension are ignored.
                        if (PdCaptureFileExt.ToLower().Equals(".grltrace"))
                        {
                            ComplianceTestEnum Testenumvar = ComplianceTestEnum.ComplianceTestsNone;
                            bool EnFnd;
                            string ActualDescInCapture;
                            Testenumvar = GetEnumDesc(file, out EnFnd, out ActualDescInCapture);
                            // Only captures whose name resolved to a test enum are queued.
                            // Unrecognised captures are dropped silently.
                            if (EnFnd)
                                TestLst.Add(new OfflineValidationModel(Testenumvar, file, ActualDescInCapture));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Appends one entry per test case in the JSON model. Each entry has an empty capture
        /// location and an empty corner case, so later folder and report names fall back to the
        /// enum's declared name.
        /// </summary>
        public void UpdateTstCaseLstJSON(USBPD_Rev2.UnitTest.UnitTestModel objJsonModel)
        {
            try
            {
                
                    ComplianceTestEnum Testenumvar = ComplianceTestEnum.ComplianceTestsNone;
                    for (int i = 0; i < objJsonModel.testCaseModels.Count; i++)
                    {
                        // The test name must match an enum member name exactly. When it does not
                        // parse, Enum.TryParse sets the out value to the enum's default, and the
                        // entry is still added with that value.
                        Enum.TryParse(objJsonModel.testCaseModels[i].TestCaseName, out Testenumvar);                        
                        TestLst.Add(new OfflineValidationModel(Testenumvar, "", ""));
                    }
                    
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Maps a capture file path to a test enum by its description. The file name up to its
        /// first '.' is taken, any '-' suffix is split off as a corner case, and underscores become
        /// dots before the lookup. For example, "AB_CD_1-Alt.grltrace" gives "AB_CD_1-Alt", then
        /// "AB_CD_1" with corner case "AB_CD_1-Alt", then "AB.CD.1", which is looked up by
        /// description.
        /// </summary>
        private static ComplianceTestEnum GetEnumDesc(string FileLoc, out bool EnFnd, out string ActualDescInCapture)
        {
            EnFnd = false;
            ComplianceTestEnum ret = ComplianceTestEnum.ComplianceTestsNone;
            ActualDescInCapture = "";
            try
            {
                // Splitting on '.' and taking the first part means the test name in the file name
                // must use underscores instead of dots. Otherwise it would be cut at the first
                // dot.
                string testName = Path.GetFileName(FileLoc).Split('.')[0];
                testName = ActualTestCaseName(testName,out ActualDescInCapture);
                testName = testName.Replace('_', '.');
                ret = testName.GetEnumFromDescription<ComplianceTestEnum>(true);
                // EnFnd is set only after the description lookup returns without throwing. If any
                // step throws, EnFnd stays false, the result stays ComplianceTestsNone, and the
                // caller skips the file.
                EnFnd = true;

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return ret;

        }


        #endregion

        /// <summary>
        /// Returns the part of Desc before the first '-' and outputs the full, unchanged Desc as
        /// DescBeforeChange. When Desc has no '-', it is returned as is and DescBeforeChange is "".
        /// An empty corner case is what tells the callers to use the enum's declared name for
        /// folders and reports.
        /// </summary>
        private static string ActualTestCaseName(string Desc,out string DescBeforeChange)
        {
            DescBeforeChange = "";
            try { 

            if (Desc.Contains('-'))
            {
               string[] splitted =  Desc.Split('-');
                if (splitted != null)
                {
                        DescBeforeChange = Desc;
                        // Only the first segment is kept. For "X_Y-2-b" the result is "X_Y", and
                        // DescBeforeChange keeps "X_Y-2-b".
                        Desc = splitted[0];
                    }
            }

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Command, string.Format("{0} - {1}",System.Reflection.MethodBase.GetCurrentMethod().Name, Ex), DebLogIdentifier.None);


            }
            return Desc;
        }

        #region Offline Execution Engine
        /// <summary>
        /// Runs every capture under folderLoc offline in the engine chosen by appMode. Product1
        /// runs every test, choosing between the old and new execution paths. Product1_NewApp runs
        /// only the DP Alt Mode test range. Any other mode shows a message and runs nothing.
        /// Whatever happens, the finally block clears the offline flag.
        /// </summary>
        public void OfflineExecutionEngine(string folderLoc, bool isOldRep, USB_PD_Engine usbPdEngine , PDAppMode appMode = PDAppMode.Product1)
        {
            try
            {
                switch (appMode)
                {
                    case PDAppMode.Product1:
                        USBPD_Rev2.USB_2_0_Engine mPDMEngine;
                        mPDMEngine = new USB_2_0_Engine();
                        // The shared result list is cleared before any test runs. Report
                        // generation after the loop works only on entries added during this run.
                        ModuleHelper.TestCaseList.Clear();

                        FWAppObj.FWHost.RTDataManager.IsOfflineVal = true;

                        // The list is rebuilt from scratch on each run, so a second call never
                        // reruns the tests of an earlier folder.
                        TestLst = new List<OfflineValidationModel>(); //Offline Validation
                        UpdateTstCaseLst(folderLoc);//Offline Validation ---> Update tst Case

                        string CurrentRunfolder_Path = @"" + FWAppObj.FWHost.DirTempreport + "OfflineCapture\\\\" + "";
                        string CurrentRunRep_Path = "";
                        string Analysis_FolderPath = "";



                        // Setup runs once per run, before the test loop. It instantiates all
                        // checks, parses the JSON configuration and builds the DUT source power
                        // profiles, so every test in the loop shares them.
                        USBPD_Rev2.USB_2_0_Engine.ObjCCEngine.InstantiateAllChecks();
                        mPDMEngine.m_objValidationhelper.PDMBUJsonParser();
                        mPDMEngine.m_objValidationhelper.PDMBUJsonParserNew();
                        mPDMEngine.m_objValidationhelper.PDMBUJsonParserNew_AllTestCase();
                        UpdateSrcPDOList(mPDMEngine);

                        string FolderName = "Offline_" + ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Revision, false);
                        CurrentRunRep_Path = CurrentRunfolder_Path + FolderName + "_" + Extension.ToFolderPath(System.DateTime.Now.ToString());


                        for (int i = 0; i < TestLst.Count; i++)
                        {

                            string current_TestCase = "";
                            // The folder name is the corner case (the full capture name including
                            // its '-' suffix) when there is one. Otherwise it is the enum's
                            // declared name.
                            string CurrentTestCaseDesc = TestLst[i].TestName.DeclaredName();
                            if (! string.IsNullOrEmpty(TestLst[i].CornerCase)) CurrentTestCaseDesc = TestLst[i].CornerCase;

                            string parentName = Directory.GetParent(TestLst[i].CaptureLocation).Name;
                            // Each test gets a report root named after the folder holding its
                            // capture plus a timestamp. Tests from the same capture folder share a
                            // root if the timestamp text is the same, because the existence check
                            // below reuses it.
                            CurrentRunRep_Path = CurrentRunfolder_Path + parentName + "_" + Extension.ToFolderPath(System.DateTime.Now.ToString());
                            if (!Directory.Exists(CurrentRunRep_Path)) Directory.CreateDirectory(CurrentRunRep_Path);

                            Analysis_FolderPath = Path.Combine(CurrentRunRep_Path, ModuleHelper.MOI_SubString(FWAppObj.FWHost.AppdModePD));
                            if (!Directory.Exists(Analysis_FolderPath)) Directory.CreateDirectory(Analysis_FolderPath);

                            // If a test folder with this name already exists, the loop index is
                            // appended. For example, a second test named "T" at index 3 goes into
                            // "T3", so results from duplicate names do not overwrite each other.
                            current_TestCase = Path.Combine(Analysis_FolderPath, CurrentTestCaseDesc);
                            if (!Directory.Exists(current_TestCase)) Directory.CreateDirectory(current_TestCase);
                            else
                            {
                                current_TestCase = Path.Combine(Analysis_FolderPath, CurrentTestCaseDesc + i.ToString());
                                Directory.CreateDirectory(current_TestCase);

                            }

                            string trcLocation = TestLst[i].CaptureLocation;

                            PDClassFactory.bIsPD_Merged_Active = true;              
                            // The saved capture is loaded into the plot first. The engine's port A
                            // streamer is then pointed at the plot's decode engine, so the test
                            // runs against the packets of this capture. Reversing the order would
                            // leave the streamer holding the decoder from the previous capture.
                            ModuleHelper.GRLplot.ReloadSavedTrace(trcLocation);
                            mPDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine;


                            TestCaseHelper.TestCaseDetails tc = null;
                            tc = new TestCaseHelper.TestCaseDetails(TestLst[i].TestName, string.Format("{0}", TestLst[i].TestName.DeclaredName()),
                                                    TestCaseHelper.TestGroup.O_GeneralChecksGroup, null, string.Format("{0}", TestLst[i].TestName.DeclaredName()),false);



                            // The test case is sent to the new execution path when its enum value
                            // lies numerically within TestCase_TA_PG_10 through TestCase_TA_PG_14,
                            // inclusive, or when the engine reports it as FW-implemented. This
                            // depends on the declaration order of those enum members.
                            int start = (int)ComplianceTestEnum.TestCase_TA_PG_10;
                            int end = (int)ComplianceTestEnum.TestCase_TA_PG_14;
                            int CurrentEnum = (int)(tc.TestCaseEnum);



                            if ((CurrentEnum >= start && CurrentEnum <= end) || mPDMEngine.FWImplementedTestCases(tc.TestCaseEnum))//Added for Aardvark New Implimentation
                            {
                                // The shared static flag is set to match the path taken, before
                                // the execution call.
                                PDValidationHelper.IsNewImp = true;
                                TestLst[i].TestRes = mPDMEngine.ExecuteTestCasesOffline_New(null, tc, isOldRep, current_TestCase);
                            }
                            else
                            {
                                PDValidationHelper.IsNewImp = false;
                                TestLst[i].TestRes = mPDMEngine.ExecuteTestCasesOffline(null, tc, isOldRep, current_TestCase);
                            }
                            tc.MoiEnumValue = FWAppObj.FWHost.AppdModePD;
                        }

                        // Common check results are updated after all tests have run and before any
                        // report is written.
                        USBPD_Rev2.USB_2_0_Engine.UpdateCommonChkProcTstRes();
                        for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                        {
                            // Analysis_FolderPath here holds the analysis folder of the last test
                            // in the loop, so every per-test report is written there. If no
                            // capture was found, it is still "".
                            ModuleHelper.GenerateReportForOfflineTrace(ModuleHelper.TestCaseList[i], Analysis_FolderPath, PDAppMode.Product1);
                        }

                        Overall_ReportFormat(Analysis_FolderPath);
                        break;
                    case PDAppMode.Product1_NewApp:
                        DPAltModeFactory mDPAltModeFactory;
                        // The DP Alt Mode factory is built on the tester communication object of
                        // the engine passed in, not on a new USB_2_0_Engine. This branch does none
                        // of the check, JSON or source-PDO setup that the Product1 branch does.
                        mDPAltModeFactory = new DPAltModeFactory(usbPdEngine.objtesterComm);
                        ModuleHelper.TestCaseList.Clear();

                        FWAppObj.FWHost.RTDataManager.IsOfflineVal = true;

                        TestLst = new List<OfflineValidationModel>(); //Offline Validation
                        UpdateTstCaseLst(folderLoc);//Offline Validation ---> Update tst Case

                        // The root path, per-test folders and duplicate-name handling follow the
                        // same scheme as the Product1 branch.
                        string CurrentRunfolder_Path_DP = FWAppObj.FWHost.DirTempreport + "OfflineCapture\\";
                        string CurrentRunRep_Path_DP = "";
                        string Analysis_FolderPath_DP = "";

                        string FolderName_DP = "Offline_" + ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Revision, false);
                        CurrentRunRep_Path = CurrentRunfolder_Path_DP + FolderName_DP + "_" + Extension.ToFolderPath(System.DateTime.Now.ToString());


                        for (int i = 0; i < TestLst.Count; i++)
                        {

                            string current_TestCase = "";
                            string CurrentTestCaseDesc = TestLst[i].TestName.DeclaredName();
                            if (!string.IsNullOrEmpty(TestLst[i].CornerCase)) CurrentTestCaseDesc = TestLst[i].CornerCase;

                            string parentName = Directory.GetParent(TestLst[i].CaptureLocation).Name;
                            CurrentRunRep_Path_DP = CurrentRunfolder_Path_DP + parentName + "_" + Extension.ToFolderPath(System.DateTime.Now.ToString());
                            if (!Directory.Exists(CurrentRunRep_Path_DP)) Directory.CreateDirectory(CurrentRunRep_Path_DP);

                            Analysis_FolderPath_DP = Path.Combine(CurrentRunRep_Path_DP, ModuleHelper.MOI_SubString(FWAppObj.FWHost.AppdModePD));
                            if (!Directory.Exists(Analysis_FolderPath_DP)) Directory.CreateDirectory(Analysis_FolderPath_DP);

                            current_TestCase = Path.Combine(Analysis_FolderPath_DP, CurrentTestCaseDesc);
                            if (!Directory.Exists(current_TestCase)) Directory.CreateDirectory(current_TestCase);
                            else
                            {
                                current_TestCase = Path.Combine(Analysis_FolderPath_DP, CurrentTestCaseDesc + i.ToString());
                                Directory.CreateDirectory(current_TestCase);

                            }

                            string trcLocation = TestLst[i].CaptureLocation;

                            PDClassFactory.bIsPD_Merged_Active = true;
                            ModuleHelper.GRLplot.ReloadSavedTrace(trcLocation);
                            // The passed engine's streamer takes the plot's decode engine after
                            // the capture is reloaded, so the factory's test reads this capture's
                            // packets.
                            usbPdEngine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine;


                            TestCaseDetails tc1 = new TestCaseDetails(TestLst[i].TestName, string.Format("{0}", TestLst[i].TestName.DeclaredName()),
                                                                    TestGroup.O_GeneralChecksGroup, null, string.Format("{0}", TestLst[i].TestName.DeclaredName()),false);

                            // Only tests whose enum value lies within Test_TA_DPALT_Override6
                            // through Test_TA_DPALT_COPS_I5, inclusive, are executed. Other
                            // captures still get their folders created, but no result is assigned
                            // to their entry.
                            int startId = (int)ComplianceTestEnum.Test_TA_DPALT_Override6;
                            int endId = (int)ComplianceTestEnum.Test_TA_DPALT_COPS_I5;
                            int currentId = (int)(tc1.TestCaseEnum);
                            if (currentId >= startId && currentId <= endId) 
                            {
                                TestLst[i].TestRes = mDPAltModeFactory.ExecuteTestCasesOffline(null, tc1, isOldRep, current_TestCase);
                            }

                            tc1.MoiEnumValue = FWAppObj.FWHost.AppdModePD;

                        }

                        for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                        {
                            // Reports are generated with PDAppMode.Product1 even in this branch,
                            // into the analysis folder of the last test processed.
                            ModuleHelper.GenerateReportForOfflineTrace(ModuleHelper.TestCaseList[i], Analysis_FolderPath_DP, PDAppMode.Product1);
                        }

                        Overall_ReportFormat(Analysis_FolderPath_DP);
                        break;
                    default:
                        // Unsupported modes end here. The finally block still resets IsOfflineVal.
                        FWAppObj.FWHost.ShowMessage($"Offline Validation is not supported for {appMode.DeclaredName()}");
                        break;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on success, on caught exceptions and on the unsupported-mode path, so the
                // offline flag never stays set after this method returns.
                FWAppObj.FWHost.RTDataManager.IsOfflineVal = false;

            }



        }


        /// <summary>
        /// Copies the capture at CapLoc into the test folder under its own file name. Nothing
        /// happens when either argument is null or the destination file already exists, so an
        /// existing copy is never overwritten.
        /// </summary>
        private void GenerateOfflineTrace(string currentTestCase, string CapLoc)
        {
            try
            {
                if (currentTestCase != null && CapLoc != null)
                {

                    var source = CapLoc;
                    string fileName = Path.GetFileName(source);
                    string destination = Path.Combine(currentTestCase, fileName);

                    if (!File.Exists(destination))
                    {
                        File.Copy(source, destination);
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        #endregion

        #region Offline Execution Engine New

        /// <summary>
        /// Runs tests described in a unit-test JSON model rather than in capture files. Each test's
        /// decoder is loaded with the model's messages by ReadPacketDetails instead of reloading a
        /// trace. All reports go into a single timestamped folder instead of one folder per capture
        /// parent.
        /// </summary>
        public void OfflineExecutionEngine_New(string folderLoc, bool isOldRep, USBPD_Rev2.UnitTest.UnitTestModel unitTestModel)
        {
            USBPD_Rev2.USB_2_0_Engine mPDMEngine;
            mPDMEngine = new USB_2_0_Engine();
            try
            {

                ModuleHelper.TestCaseList.Clear();

                FWAppObj.FWHost.RTDataManager.IsOfflineVal = true;

                TestLst = new List<OfflineValidationModel>(); //Offline Validation
                // Entries come from the JSON model, so CaptureLocation is empty for every test,
                // and the folder name always comes from the enum's declared name.
                UpdateTstCaseLstJSON(unitTestModel);//Offline Validation ---> Update tst Case

                string CurrentRunfolder_Path = FWAppObj.FWHost.DirTempreport + "OfflineCapture\\";

                string FolderName = "Offline_" + Extension.ToFolderPath(System.DateTime.Now.ToString());
                string CurrentRunRep_Path = CurrentRunfolder_Path + FolderName;
                if (!Directory.Exists(CurrentRunRep_Path)) Directory.CreateDirectory(CurrentRunRep_Path);

                // Setup order matches the capture-based run: checks, then JSON parsers, then
                // source PDO list, all before the loop.
                USBPD_Rev2.USB_2_0_Engine.ObjCCEngine.InstantiateAllChecks();
                mPDMEngine.m_objValidationhelper.PDMBUJsonParser();
                mPDMEngine.m_objValidationhelper.PDMBUJsonParserNew();
                mPDMEngine.m_objValidationhelper.PDMBUJsonParserNew_AllTestCase();
                UpdateSrcPDOList(mPDMEngine);



                for (int i = 0; i < TestLst.Count; i++)
                {

                    string current_TestCase = "";
                    string CurrentTestCaseDesc = TestLst[i].TestName.DeclaredName();
                    if (!string.IsNullOrEmpty(TestLst[i].CornerCase)) CurrentTestCaseDesc = TestLst[i].CornerCase;

                    current_TestCase = Path.Combine(CurrentRunRep_Path, CurrentTestCaseDesc);
                    if (!Directory.Exists(current_TestCase)) Directory.CreateDirectory(current_TestCase);
                    else
                    {
                        current_TestCase = Path.Combine(CurrentRunRep_Path, CurrentTestCaseDesc + i.ToString());
                        Directory.CreateDirectory(current_TestCase);

                    }

                    string trcLocation = TestLst[i].CaptureLocation;

                    PDClassFactory.bIsPD_Merged_Active = true;
                    // The streamer is first pointed at the plot's decoder. ReadPacketDetails then
                    // replaces it with a decoder filled from the model. If the model has no entry
                    // for this test, the plot's decoder stays in place.
                    mPDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine;

                    ReadPacketDetails(unitTestModel, mPDMEngine, TestLst[i].TestName);

                    TestCaseDetails tc = null;
                    tc = new TestCaseDetails(TestLst[i].TestName, string.Format("{0}", TestLst[i].TestName.DeclaredName()),
                                            TestCaseHelper.TestGroup.O_GeneralChecksGroup, null, string.Format("{0}", TestLst[i].TestName.DeclaredName()),false);



                    // The same PG_10 to PG_14 range test and FW-implemented check as the
                    // capture-based run choose the new or old execution path.
                    int start = (int)ComplianceTestEnum.TestCase_TA_PG_10;
                    int end = (int)ComplianceTestEnum.TestCase_TA_PG_14;
                    int currentId = (int)(tc.TestCaseEnum);

                    if ((currentId >= start && currentId <= end) || mPDMEngine.FWImplementedTestCases(tc.TestCaseEnum))//Added for Aardvark New Implimentation
                    {
                        PDValidationHelper.IsNewImp = true;
                        TestLst[i].TestRes = mPDMEngine.ExecuteTestCasesOffline_New(null, tc, isOldRep, current_TestCase);
                    }
                    else
                    {
                        PDValidationHelper.IsNewImp = false;
                        TestLst[i].TestRes = mPDMEngine.ExecuteTestCasesOffline(null, tc, isOldRep, current_TestCase);
                    }
                }

                USBPD_Rev2.USB_2_0_Engine.UpdateCommonChkProcTstRes();
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    ModuleHelper.GenerateReportForOfflineTrace(ModuleHelper.TestCaseList[i], CurrentRunRep_Path, PDAppMode.Product1);
                }

                // The summary reports are written into the same run folder as the per-test
                // reports.
                Overall_ReportFormat(CurrentRunRep_Path);



            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                FWAppObj.FWHost.RTDataManager.IsOfflineVal = false;

            }



        }

        /// <summary>
        /// Loads the JSON model's messages for one test into a new decode engine on port A. The
        /// test case is matched by comparing its TestCaseName with the enum's declared name, and
        /// the first match is used. The messages are then split by category. For example, 10
        /// messages with 7 of category PPM give a total count of 10, m_MsgList with 7 entries and
        /// m_AssertionMsgs with 3.
        /// </summary>
        private static void ReadPacketDetails(USBPD_Rev2.UnitTest.UnitTestModel unitTestModel, USBPD_Rev2.USB_2_0_Engine PDMEngine, TestCaseHelper.ComplianceTestEnum currentTestCaseEnum)
        {
            try
            {

                List<PDMessage> messageLst = new List<PDMessage>();

                USBPD_Rev2.UnitTest.TestCaseModel testCaseModel = unitTestModel.testCaseModels.Find(x => x.TestCaseName == currentTestCaseEnum.DeclaredName());

                if (testCaseModel != null)
                {
                    messageLst = testCaseModel.pDMessages.ToList();

                    
                    // A fresh decode engine is created for every test, so messages from a previous
                    // test never remain in the lists below.
                    PDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = new NorveVo.PDmessageDecodeEngine(1);
                    PDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList = messageLst;
                    PDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode.m_TotalPacketCount = messageLst.Count;
                    // PPM messages go to m_MsgList and all other categories go to m_AssertionMsgs.
                    // Together the two lists hold every message exactly once.
                    PDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode.m_AssertionMsgs = messageLst.FindAll(x => x.m_MsgCategory != MsgCatagory.PPM);
                    PDMEngine.m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode.m_MsgList = messageLst.FindAll(x => x.m_MsgCategory == MsgCatagory.PPM);
                }
            }
            catch (Exception ex)
            {                
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion


        #region Overall_ReportFormat

        /// <summary>
        /// Rebuilds the shared ModuleHelper.TestCaseList as this run's TestLst results first,
        /// followed by the entries that were already in it. It then writes the XML report and the
        /// HTML summary into CurrentRunRep. Results with a corner case have their displayed test
        /// name replaced by the corner-case text first.
        /// </summary>
        private void Overall_ReportFormat(string CurrentRunRep)
        {
            try
            {
                List<TestCaseDetails> OverAllTestCaseList = new List<TestCaseDetails>();

                foreach (OfflineValidationModel TstEnumAndName in TestLst)
                {
                    if (!string.IsNullOrEmpty(TstEnumAndName.CornerCase))
                    {
                        // This renames the result object itself. The corner-case name therefore
                        // appears in both the XML and HTML output, and in any other holder of that
                        // same result.
                        TstEnumAndName.TestRes.TestResultObject.TestName = TstEnumAndName.CornerCase ?? "";
                    }
                    OverAllTestCaseList.Add(TstEnumAndName.TestRes);
                }
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    OverAllTestCaseList.Add(ModuleHelper.TestCaseList[i]);
                }

                // The shared list is cleared and refilled from the merged copy. This changes its
                // order: offline results now come before the entries that execution had added.
                ModuleHelper.TestCaseList.Clear();

                for (int i = 0; i < OverAllTestCaseList.Count; i++)
                {
                    ModuleHelper.TestCaseList.Add(OverAllTestCaseList[i]);
                }

                XML_Format LOXmlObj;
                LOXmlObj = new XML_Format();
                // The XML report is generated from the refilled shared list, which is why it is
                // rebuilt before this call.
                LOXmlObj.GenerateXMLReport(CurrentRunRep, System.DateTime.Now.ToString(), "BRIVATRAReport");

                Generate_BRIVATRA_Report_Module GenHTMLObj;
                GenHTMLObj = new Generate_BRIVATRA_Report_Module();
                GenHTMLObj.GenerateHTML_Summary_OfflineCapture(CurrentRunRep, OverAllTestCaseList, PDAppMode.Product1);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        #endregion

        #region UpdateSrcPDOList
        /// <summary>
        /// Builds the DUT's source power profiles from the VIF model's source PDOs and stores them
        /// as srcPowProf_DUT on the engine's validation helper. Each PDO starts from a default
        /// fixed 5.0 V profile indexed by its dictionary key. The fields filled in depend on the
        /// PDO's supply type. Only fixed, augmented, SPR PPS/AVS and variable PDOs are added to the
        /// list. An exception is logged and leaves srcPowProf_DUT unassigned.
        /// </summary>
        private static void UpdateSrcPDOList(USB_2_0_Engine PDMEngine)
        {
            try
            {
                Dictionary<int, VIFComplexType> Profileset;
                Profileset = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSourcePDO();
                List<PowerProfile> ProfileList = new List<PowerProfile>();
                PowerProfile tmpDefaultPowerProfile = null;
                foreach (var KeyValPair in Profileset)
                {
                    {
                        // A new default object is made for every PDO, so a PDO that fails to match
                        // a branch leaves no partly filled profile in the list.
                        tmpDefaultPowerProfile = new PowerProfile(5.0, 0.1, true, PowerSupplyType.FixedSupply, 0,
                         ProgrammablePowerSupplyType.NonProgrammable, 0.0);
                        tmpDefaultPowerProfile.Index = KeyValPair.Key;
                        VIFComplexType value;
                        Profileset.TryGetValue(KeyValPair.Key, out value);
                        if (value != null)
                        {
                            PowerSupplyType? PowSupTyp = value.GetVifElement(USB_PD_Module_C2_Enums.PowerSupplyType);
                            // PDOs whose VIF element gives no supply type are skipped and do not
                            // appear in the list.
                            if (PowSupTyp.HasValue)
                            {
                                tmpDefaultPowerProfile.supplyType = PowSupTyp.Value;
                                if (tmpDefaultPowerProfile.supplyType == PowerSupplyType.FixedSupply)
                                {

                                    tmpDefaultPowerProfile.Voltage = value.GetVifElement(USB_PD_Module_C2_Enums.FixedSupply).DecodedVal;
                                    tmpDefaultPowerProfile.MaxCurrent  = value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent).DecodedVal;


                                    PeakCurrentCapability? peakCurrentCapability = value.GetVifElement(USB_PD_Module_C2_Enums.PeakCurrentCapability);
                                    // Peak current capability is stored as its integer enum value.
                                    tmpDefaultPowerProfile.PeakCurrent = (int)peakCurrentCapability.Value;
                                    ProfileList.Add(tmpDefaultPowerProfile);
                                }

                                else if (tmpDefaultPowerProfile.supplyType == PowerSupplyType.AugmentedPowerDataObject)
                                {
                                    tmpDefaultPowerProfile.Voltage = value.GetVifElement(USB_PD_Module_C2_Enums.VoltageOut).DecodedVal;
                                    tmpDefaultPowerProfile.MinVoltage = value.GetVifElement(USB_PD_Module_C2_Enums.MinVoltageOut).DecodedVal;
                                    tmpDefaultPowerProfile.Current = value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent).DecodedVal;
                                    ProfileList.Add(tmpDefaultPowerProfile);
                                }
                                else if (tmpDefaultPowerProfile.supplyType == PowerSupplyType.SPR_PPS_APDO)
                                {
                                    // In SPR PPS/AVS APDOs the SPR_PPS_Type element decides the
                                    // subtype. Only an exact PPS match takes this branch, and
                                    // every other value is treated as AVS.
                                    if (value.GetVifElement(USB_PD_Module_C2_Enums.SPR_PPS_Type).Equals(ProgrammablePowerSupplyType.Pps))
                                    {
                                        var tmpmaxcc = value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent);
                                        // When the PPS PDO has no max-current element, the profile
                                        // is still added below, but with only its type and index
                                        // changed from the defaults.
                                        if (tmpmaxcc!=null)
                                        {
                                            tmpDefaultPowerProfile.MaxCurrent = tmpmaxcc.DecodedVal;
                                        tmpDefaultPowerProfile.PrgPwrSupplyType = ProgrammablePowerSupplyType.Pps;
                                        //Assign Voltage from PDO-1 for PPS PDO-2
                                        tmpDefaultPowerProfile.Voltage = ProfileList[ProfileList.Count - 1].Voltage;

                                        // The PPS minimum voltage is set to a fixed 9.0 rather
                                        // than read from the VIF. The voltage above is copied from
                                        // the profile most recently added to the list.
                                        tmpDefaultPowerProfile.MinVoltage = 9.0;
                                        

                                        }

                                    }

                                    else
                                    {
                                        
                                        // AVS profiles read their voltage and programmable minimum
                                        // voltage from the VIF. The subtype is set to Avs whether
                                        // or not a max current is present.
                                        tmpDefaultPowerProfile.Voltage = value.GetVifElement(USB_PD_Module_C2_Enums.Voltage).DecodedVal;
                                        tmpDefaultPowerProfile.MinVoltage = value.GetVifElement(USB_PD_Module_C2_Enums.Min_VoltageProg).DecodedVal;
                                        var tmpmaxcc = value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent);
                                        if (tmpmaxcc != null)
                                        {
                                            tmpDefaultPowerProfile.MaxCurrent = tmpmaxcc.DecodedVal;
                                            tmpDefaultPowerProfile.PrgPwrSupplyType = ProgrammablePowerSupplyType.Avs;
                                            }
                                        else
                                        {
                                            tmpDefaultPowerProfile.PrgPwrSupplyType = ProgrammablePowerSupplyType.Avs;

                                        }
                                    }
                                    ProfileList.Add(tmpDefaultPowerProfile);
                                }

                                else if (tmpDefaultPowerProfile.supplyType == PowerSupplyType.VariableSupply)
                                {
                                    tmpDefaultPowerProfile.Voltage = value.GetVifElement(USB_PD_Module_C2_Enums.Voltage).DecodedVal;
                                    tmpDefaultPowerProfile.MinVoltage = value.GetVifElement(USB_PD_Module_C2_Enums.MinVoltage).DecodedVal;
                                    // Variable supplies store power as operationalPower, taken
                                    // from the ReqPower element, along with their voltage range.
                                    tmpDefaultPowerProfile.operationalPower = value.GetVifElement(USB_PD_Module_C2_Enums.ReqPower).DecodedVal;
                                    ProfileList.Add(tmpDefaultPowerProfile);
                                }
                            }
                        }
                    }
                }
                // The engine's list is replaced only when the loop finishes. A failure part way
                // through keeps whatever list the helper held before.
                PDMEngine.m_objValidationhelper.srcPowProf_DUT = ProfileList;
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        public void WriteResToHtml()
        {
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
