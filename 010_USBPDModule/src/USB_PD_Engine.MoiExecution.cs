/*
 * Runs a test session over the chosen MOIs and writes the reports for it. For each MOI that has
 * selected test cases, the run loop creates a folder under the run directory and resets the
 * tester. It then sets the PD spec revision and checks the license and the EPR fixture gate before
 * handing control to that MOI's factory or engine, and afterwards writes that MOI's reports. State
 * is shared through ModuleHelper statics (TestCaseList, Current_MOIFolder, otherMoiCanExecute) and
 * objtesterComm.pdappActiveCTS, which the report and eye-diagram methods read. Separate public
 * methods configure a five-port system from per-port settings, build the parent-folder summaries
 * on parallel tasks, and collect the selected test cases per MOI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;



using System.Reflection;
using System.Threading.Tasks;

using Flir.Atlas.Image;
using Flir.Atlas.Live;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;
using AppFrameWork.WebAppModels.Thunderbolt;
using USB_PDModule.CBChargerTest;
using USB_PDModule.IEC_Tests.TestCases;
using USB_PDModule.BC_1_2_Tests;
using USB_PDModule.USBPD_Rev2;
using NorveVo;


namespace USB_PDModule
{
    //+++++++++ Engine Starts here+++++++++++++++++
    public partial class USB_PD_Engine
    {

        #region [MOI Based Execution]


        /// <summary>
        /// This method executes multiple MOI's selected based on the run order
        /// </summary>
        private void ExecuteTestCase_AllMOIs(Dictionary<int, AppFrameWork.PDAppMode> moiorder)
        {
            // One try covers the whole run, so an exception in any MOI skips every MOI after it,
            // and that MOI's folder report is never written; the exception is only logged.
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, "SW_BuildPurpose :" + ModuleHelper.SW_BuildPurpose.ToString(), DebLogIdentifier.Normal);

                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(TimeStampDebugMode.ForceEnable, string.Format("File Created at {0}", DateTime.Now));

                // Bring-up and the tester default state happen once per run, before any MOI; the
                // per-MOI reset below happens again for each MOI.
                Bringup_BeoforeCurrentExecution();
                SetTesterDefaultState();

                // IR drop values are logged only when the IR drop initialization object exists.
                if (objInitIRDrop != null)
                {
                    objInitIRDrop.SaveIRValuesToLog();
                }
                
                ModuleHelper.IsPDMSelected = false;
                // True only when USB_PD_Rev2p0 is in the run order and at least one of its test
                // cases is selected; false also if the check throws.
                ModuleHelper.IsPDMSelected = CheckPDM_Selected(moiorder);
                // Also sets the EPR and non-EPR selection flags. It is false only when the EPR
                // fixture is connected and a non-EPR test case is selected, or when the check
                // throws.
                ModuleHelper.otherMoiCanExecute = CheckOtherMOICanBeExecute(moiorder);
                if (!ModuleHelper.otherMoiCanExecute)
                {
                    // The returned button is not examined, so the run continues after the dialog.
                    // Most branches below then skip because they also require otherMoiCanExecute.
                    ResponseButton response = FWAppObj.FWHost.ShowMessage("EPR test fixture is connected - Remove the EPR test fixture to execute Non EPR test cases", Name: FWAppObj.FWHost.AppDisplayName, Icon: MessageBoxIcon.Information);
                }


                // Licensing is validated once for the whole run, before any MOI-specific license
                // check below.
                ModuleHelper.ValidateLicense();

                // MOIs run in the dictionary's enumeration order; nothing here sorts them by the
                // integer run-order key.
                foreach (var kvp in moiorder.Values)
                {
                    FWAppObj.FWHost.AppdModePD = kvp;

                    //select the selected MOI and the respective test cases from each MOI
                    ModuleHelper.TestCaseList = ModuleHelper.AllMoiTestList[kvp];
                    // An MOI with no selected test cases gets no folder, no tester reset, no
                    // executed-details update and no report.
                    bool isMoiSelected = objtesterComm.objReport.IsMOI_Selected(ModuleHelper.TestCaseList);
                    if (isMoiSelected)
                    {
                        string moifoldername = ModuleHelper.MOI_SubString(kvp);
                        string CurrentMoiDirectory = Path.Combine(ModuleHelper.RunDirectory, moifoldername);
                        // Current_MOIFolder must hold this MOI's path before the report and
                        // eye-diagram copy run for it. CreateDirectory does nothing if the folder
                        // already exists.
                        ModuleHelper.Current_MOIFolder = CurrentMoiDirectory;
                        Directory.CreateDirectory(CurrentMoiDirectory);

                        // Runs for every selected MOI, even one whose license or EPR check below
                        // then fails.
                        ResetBeforeExecuting_MOI();


                        // The mode checks below are separate ifs, each compared with the current
                        // mode. A mode not matched by any of them still gets the executed-details
                        // update and the report call at the end.
                        if (kvp == AppFrameWork.PDAppMode.DeterministicTest)
                        {
                            // Deterministic tests need the full USB PD license and the EPR gate;
                            // the spec revision is set only after both pass.
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FullLicense_USBPD) && ModuleHelper.otherMoiCanExecute)
                            {
                                PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD2p0;
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.DeterministicTest;
                                // m_DevType is refreshed from DUTType only in this branch. The QC
                                // legacy and Thunderbolt 3 branches pass m_DevType as it stands.
                                m_DevType = ModuleHelper.DUTType;
                                DeterministicTestEngine deterministicEngine = new DeterministicTestEngine(m_DevType, objtesterComm);
                                deterministicEngine.ExecuteDeteministictests();


                            }

                        }
                        if (kvp == AppFrameWork.PDAppMode.FunctionalTest)
                        {
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FunctionalTestCases) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.FunctionalTest;

                                USB_PDModule.FunctionalTestCases.FunctionalTestFactory objFuncTest = new USB_PDModule.FunctionalTestCases.FunctionalTestFactory(objtesterComm);
                                objFuncTest.ExecuteTestCase();
                            }
                        }

                        if (kvp == AppFrameWork.PDAppMode.ComplianceTest_C2)
                        {
                            // Unlike the deterministic branch, the PD2.0 revision is set before
                            // the license check, so it stays set even when the check fails.
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD2p0;

                            // Either the full or the reduced USB PD license is enough. Because ||
                            // short-circuits, the reduced license is checked only when the full
                            // one fails.
                            if ((ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FullLicense_USBPD) || ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.ReducedLicense_USBPD)) 
                                && ModuleHelper.otherMoiCanExecute)
                            
                            {
                                objtesterComm.pdappActiveCTS = PDAppMode.ComplianceTest_C2;

                                PD2_CTS_Factory_C2 ctscase_C1 = new PD2_CTS_Factory_C2(objtesterComm);
                                ctscase_C1.ExecuteComplianceTest_C1();

                            }

                        }

                        if (kvp == AppFrameWork.PDAppMode.PD_3_0_Rev3_0)
                        {
                            // The PD 3.0 compliance MOI accepts the full or the reduced license,
                            // like the C2 compliance MOI.
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;
                            if ((ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FullLicense_USBPD) || ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.ReducedLicense_USBPD))
                                 && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = PDAppMode.PD_3_0_Rev3_0;
                                PD3_CTS_Factory ctscase_3_0 = new PD3_CTS_Factory(objtesterComm);
                                ctscase_3_0.ExecuteComplianceTest();

                            }

                        }
                        if (kvp == PDAppMode.PD_3_0_Rev3_1)
                        {
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;
                            // This MOI accepts only the full license; the reduced license is not
                            // tried here.
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FullLicense_USBPD) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = PDAppMode.PD_3_0_Rev3_1;

                                SourcePowerTests.PD3_PPS_Factory ctscase_pps = new SourcePowerTests.PD3_PPS_Factory(objtesterComm);
                                ctscase_pps.ExecuteComplianceTest();
                            }
                        }

                        if (kvp == PDAppMode.QC_Rev4_0)
                        {
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;
                            // QC 4.0 depends on its own reduced QC license, not on a USB PD
                            // license.
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.ReducedLicense_QC4_0) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = PDAppMode.QC_Rev4_0;
                                USB_PDModule.QCTestCases.QC4_0_Factory ctscase_qc = new USB_PDModule.QCTestCases.QC4_0_Factory(objtesterComm);

                                ctscase_qc.ExecuteQcTestCase();

                            }
                        }


                        if (kvp == PDAppMode.DisplayPort_2p1)
                        {
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FullLicense_USBPD) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = PDAppMode.DisplayPort_2p1;
                                DPAltModeFactory DPAltMode = new DPAltModeFactory(objtesterComm);
                                DPAltMode.ExecuteDP2_1TestCases();
                            }
                        }

                        // This branch leaves CurrentSpecRev as it was, so it keeps whatever
                        // revision an earlier step set.
                        if (kvp == AppFrameWork.PDAppMode.QCLegacy)
                        {
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.QCLegacy) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.QCLegacy;

                                QC_Legacy_Factory objQC_Legacy = new QC_Legacy_Factory(m_DevType, objtesterComm);
                                objQC_Legacy.ExecuteQCLegacyTests();
                                // The QC3 test ID on the tester is cleared once the legacy tests
                                // have run, before the next MOI starts.
                                objQC_Legacy.objTester.ClearQC3TestID();
                            }
                        }

                        if (kvp == PDAppMode.Thunderbolt3)
                        {
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.TBT3) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = PDAppMode.Thunderbolt3;
                                TBTClassFactory TBT3_Engine = new TBTClassFactory(m_DevType, objtesterComm);
                                TBT3_Engine.ExecuteTBTtests();
                            }
                        }

                        if (kvp == (AppFrameWork.PDAppMode.CBChargerDetection))
                        {
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.CBChargerDetection) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.CBChargerDetection;
                                CB_TestEngine objCBTests = new CB_TestEngine(objtesterComm);
                                objCBTests.ExecuteTestCase();
                            }
                        }

                        if (kvp == (AppFrameWork.PDAppMode.MFi_Charger_Detection))
                        {
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.MFiChargerDetection) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.MFi_Charger_Detection;
                                USB_PDModule.MFiTestCases.MFiTestFactory objMFiTest = new USB_PDModule.MFiTestCases.MFiTestFactory(objtesterComm);
                                objMFiTest.ExecuteMFiTestCase();
                            }
                        }



                        if (kvp == (AppFrameWork.PDAppMode.USB_PD_Rev2p0))
                        {
                            // USB_PD_Rev2p0 runs at the PD3.0 revision. It needs only the full
                            // license and is not gated by otherMoiCanExecute, so it still runs
                            // when the EPR dialog above was shown.
                            PD_Controller.CurrentSpecRev = PD_Spec_Revision.PD3p0;

                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FullLicense_USBPD))
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.USB_PD_Rev2p0;
                                // This engine is built without objtesterComm; only the report
                                // object and the mode are passed to it.
                                USB_2_0_Engine objTest = new USB_2_0_Engine();

                                objTest.ExecuteTestCases(objtesterComm.objReport, AppFrameWork.PDAppMode.USB_PD_Rev2p0);
                            }
                        }



                        if (kvp == (AppFrameWork.PDAppMode.BC_1_2))
                        {

                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.BC1_2Compliance) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.BC_1_2;
                                BC_1_2_TestEngine objBCTests = new BC_1_2_TestEngine(objtesterComm);
                                objBCTests.ExecuteTestCase();
                            }
                        }

                        // IEC compliance has no license check, no EPR gate and no spec-revision
                        // change, so it runs whenever it has selected test cases.
                        if (kvp == (AppFrameWork.PDAppMode.IECCompliance))
                        {
                            objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.IECCompliance;

                            IEC_Engine objIEC = new IEC_Engine(objtesterComm);
                            objIEC.ExecuteIECTestCases();
                        }
                        if (kvp == (AppFrameWork.PDAppMode.QuickCharge_3plus))
                        {
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;

                            // QC 3+ needs its own QC3Plus license and the EPR gate.
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.QC3Plus) && ModuleHelper.otherMoiCanExecute)
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.QuickCharge_3plus;

                                USB_PDModule.QC3Plus.QC3Plus_Factory objQC_3 = new USB_PDModule.QC3Plus.QC3Plus_Factory(objtesterComm);
                                objQC_3.ExecuteTestCases();

                            }

                        }

                        if (kvp == (AppFrameWork.PDAppMode.VDPWR_Compliance))
                        {
                            PD_Controller.CurrentSpecRev = SelvaDex.PD_Spec_Revision.PD3p0;
                            // VDPWR needs only its license and is not gated by otherMoiCanExecute.
                            if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.VDPWRCompliance))
                            {
                                objtesterComm.pdappActiveCTS = AppFrameWork.PDAppMode.VDPWR_Compliance;
                                USB_PDModule.Robustness.VDPWR_TestEngine objVDPWRTest = new USB_PDModule.Robustness.VDPWR_TestEngine(objtesterComm);
                                objVDPWRTest.ExecuteVDPWRTestCases(objtesterComm.objReport);
                            }
                        }
                        ModuleHelper.UpdateExecutedMOI_TestCaseDetails();
                        // Passing false means a normal end of an MOI; the force-stop-only update
                        // of common check-procedure results is skipped.
                        GenerateReportData_InsideMoiFolder(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at error level. The remaining MOIs in moiorder are not run after this
                // point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PD engine -> ExecuteTestCase_AllMOIs {0}", ex), DebLogIdentifier.Normal);
            }
            finally
            {


            }


        }

        /// <summary>
        /// This method resets and reconfigures tester before the start of each MOI execution
        /// </summary>
        ///
        private void ResetBeforeExecuting_MOI()
        {
            // Any failure in the reset is logged at standard level and the MOI still runs, on
            // whatever tester state resulted.
            try
            {

                // Tester communication is switched on if it was off, because the configuration and
                // load commands below depend on it.
                if (!objtesterComm.objTester.IsTesterCommEn)
                    objtesterComm.objTester.IsTesterCommEn = true;

                // The three controller configuration flags are combined with bitwise OR and sent
                // in one call.
                objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.T202_Type_C_PHY | ControllerConfigEnum.T214_Vconn_Ctrl | ControllerConfigEnum.T215_N_VconnFix_Ctrl);

                /*Wait after setting the controller configuration*/
                objtesterComm.WaitFor(1000);

                // Only on the C1 application type, the default electronic load errors are cleared,
                // with a 500 wait before and after the clear.
                if (FWAppObj.FWHost.ApplicationType == AppType.C1) //This is only on C1
                {
                    objtesterComm.WaitFor(500);
                    objtesterComm.objTester.Default_Eload_Error_Clear();
                    objtesterComm.WaitFor(500);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, string.Format("{0} -- {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Normal);
            }


        }

        /// <summary>
        /// This function checks is the PDM test case is selected.
        /// </summary>
        /// <param name="moiorder">moiorder</param>
        /// <returns></returns>
        private static bool CheckPDM_Selected(Dictionary<int, AppFrameWork.PDAppMode> moiorder)
        {
            // Stays false when USB_PD_Rev2p0 is absent, when none of its test cases is selected,
            // or when an exception is caught.
            bool result = false;

            try
            {
                // ContainsValue scans every entry, since the mode is a value and not the key of
                // moiorder.
                if (moiorder.ContainsValue(AppFrameWork.PDAppMode.USB_PD_Rev2p0))
                {
                    List<TestCaseDetails> tcList = new List<TestCaseDetails>();
                    List<TestCaseDetails> slctdTcList = new List<TestCaseDetails>();

                    tcList = ModuleHelper.AllMoiTestList[AppFrameWork.PDAppMode.USB_PD_Rev2p0];
                    // Only the count of selected test cases matters; a single selected one makes
                    // the result true.
                    slctdTcList = tcList.FindAll(s => s.IsSelected == true);
                    if (slctdTcList.Count > 0)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PD engine -> CheckPDM_Selected {0}", ex), DebLogIdentifier.Normal);
            }


            return result;
        }

        /// <summary>
        /// This function checks if at least one non EPR test case is selected.
        /// If there are only EPR test cases it not moi can execute
        /// or
        /// If non EPR test cases are there, it will not run EPR test cases
        /// </summary>        
        /// <returns></returns>
        private static bool CheckOtherMOICanBeExecute(Dictionary<int, AppFrameWork.PDAppMode> moiorder)
        {
            //Update test case with EPR
            bool result = false;
            // The two flags and otherMoiCanExecute are cleared first, so values from an earlier
            // run cannot leak into this scan. If an exception is caught, the method returns false
            // and the caller stores false.
            ModuleHelper.NonEPRTestCaseSelected = false;
            ModuleHelper.EPRTestCaseSelected = false;
            ModuleHelper.otherMoiCanExecute = false;
            try
            {
                List<TestCaseDetails> tcList = new List<TestCaseDetails>();
                // Every MOI in the run order is scanned, including MOIs with no selected test
                // case.
                foreach (var kvp in moiorder.Values)
                {
                    AppFrameWork.PDAppMode appMode = kvp;
                    // Throws KeyNotFoundException for a mode missing from AllMoiTestList; the
                    // catch below then returns false.
                    tcList = ModuleHelper.AllMoiTestList[appMode];

                    for (int itr = 0; itr < tcList.Count; itr++)
                    {
                        // Once both kinds have been seen the answer cannot change, so the scan of
                        // this list stops. Later lists also stop at their first step.
                        if (ModuleHelper.EPRTestCaseSelected && ModuleHelper.NonEPRTestCaseSelected)
                        {
                            break;
                        }

                        if (tcList[itr].IsSelected)
                        {
                            // Each selected test case is classed as EPR or non-EPR by whether its
                            // TestCaseEnum falls in the EPR enum range.
                            if (ModuleHelper.CheckEPRTestCaseEnumRange(tcList[itr].TestCaseEnum))
                            {
                                ModuleHelper.EPRTestCaseSelected = true;
                            }
                            else
                            {
                                ModuleHelper.NonEPRTestCaseSelected = true;
                            }
                        }
                    }
                }

                // Fixture connected with a non-EPR test case selected gives false. Fixture
                // connected with only EPR test cases, or none, gives true. With no fixture the
                // result is always true, whatever is selected.
                if (ModuleHelper.isEPRFixtureConnected)
                {
                    if (ModuleHelper.NonEPRTestCaseSelected)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                // EPR Fixture is removed
                else
                {
                    result = true;
                }

                if (!result)
                {
                    // Runs only in the blocked case (fixture connected and a non-EPR test case
                    // selected), and receives the whole run order.
                    ModuleHelper.HandleNonEPRTestCaseResult(moiorder);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PD engine -> CheckOtherMOICanBeExecute {0}", ex), DebLogIdentifier.Normal);
            }

            return result;
        }

        /// <summary>
        /// This method generates MOI based reports
        /// </summary>
        public void GenerateReportData_InsideMoiFolder(bool isForceStop = true)
        {
            // Nothing is written unless ModuleHelper reports the current TestCaseList as executed.
            // The output goes to Current_MOIFolder under the mode in pdappActiveCTS, both set by
            // the run loop.
            bool isMoiExceuted = ModuleHelper.IsMOI_Executed(ModuleHelper.TestCaseList);
            if (isMoiExceuted)
            {
                // HTML and CSV test summaries are written for every executed MOI. Some modes add
                // the extra reports below.
                objtesterComm.objReport.GenerateHTML_File_MOI_TestSummary(ModuleHelper.Current_MOIFolder, objtesterComm.pdappActiveCTS);
                objtesterComm.objReport.GenerateCSV_File_MOI_TestSummary(ModuleHelper.Current_MOIFolder, objtesterComm.pdappActiveCTS);

                // Only USB_PD_Rev2p0 and FunctionalTest write more reports here; every other mode
                // has just the HTML and CSV summaries.
                switch (objtesterComm.pdappActiveCTS)
                {
                    case AppFrameWork.PDAppMode.USB_PD_Rev2p0:
                        // The default isForceStop true makes an external call update the common
                        // check-procedure results first; the run loop passes false and skips this
                        // step.
                        if (isForceStop)
                            USB_2_0_Engine.UpdateCommonChkProcTstRes();
                        objtesterComm.objReport.HTMLFile_AMS_Sequence_Summary(ModuleHelper.Current_MOIFolder);
                        XML_Format x = new XML_Format();
                        // The timestamp comes from DateTime.Now.ToString(), so its text format
                        // follows the current culture.
                        x.GenerateXMLReport(ModuleHelper.Current_MOIFolder, DateTime.Now.ToString(), objtesterComm.pdappActiveCTS.DeclaredName());
                        break;
                    case AppFrameWork.PDAppMode.FunctionalTest:
                        XML_Format xmlReport = new XML_Format();
                        xmlReport.GenerateXMLReport(ModuleHelper.Current_MOIFolder, DateTime.Now.ToString(), objtesterComm.pdappActiveCTS.DeclaredName());
                        break;
                }

                // Eye-diagram images are copied after the reports, and only for executed MOIs.
                CopyEyeDigImagesMOISpecific();

            }
        }

        /// <summary>
        /// This method will compies the most recent eyediagram image inside the MOI folder
        /// </summary>
        ///
        private void CopyEyeDigImagesMOISpecific()
        {
            try
            {
                // The default source is the selected-packet eye image; USB_PD_Rev2p0 switches to
                // its PDM-specific image below.
                string fileName = Path.GetFileName(ModuleHelper.ED_SelPkt_Filename_FULL);
                // Only USB_PD_Rev2p0 and C2 compliance copy eye diagrams; other modes do nothing
                // here.
                if (objtesterComm.pdappActiveCTS == AppFrameWork.PDAppMode.USB_PD_Rev2p0 || objtesterComm.pdappActiveCTS == AppFrameWork.PDAppMode.ComplianceTest_C2)
                {
                    string src_fileName = ModuleHelper.ED_SelPkt_Filename_FULL;
                    if (objtesterComm.pdappActiveCTS == AppFrameWork.PDAppMode.USB_PD_Rev2p0)
                    {
                        fileName = Path.GetFileName(ModuleHelper.ED_SelPkt_Filename_FULL_PDM);
                        src_fileName = ModuleHelper.ED_SelPkt_Filename_FULL_PDM;
                    }

                    // If the main eye image is missing, the cross-point images are not copied
                    // either.
                    if (File.Exists(src_fileName))
                    {
                        // The destination is built by joining Current_MOIFolder, a backslash and
                        // the source file name.
                        objtesterComm.objReport.copyFile(src_fileName, ModuleHelper.Current_MOIFolder + @"\" + fileName);
                        // Each cross-point image that exists on disk is copied; missing ones are
                        // skipped without a log entry.
                        for (int i = 0; i < ModuleHelper.Eye_All_CrossPoints.Count; i++)
                        {
                            string sourceFileName = ModuleHelper.Eye_All_CrossPoints[i];
                            if (File.Exists(sourceFileName))
                            {
                                string eyeDiag_FileName = Path.GetFileName(sourceFileName);
                                string folderName = "EyeDiagram Images";
                                VconnVoltage vconnVoltage = ModuleHelper.FindVoltageLevel(sourceFileName);
                                // For a UFP DUT, an image at a Vconn level other than V_3p30 goes
                                // into a nested folder. Its name is the base folder name plus the
                                // level's declared name, so level name N gives "EyeDiagram
                                // Images\EyeDiagram ImagesN".
                                if (vconnVoltage != VconnVoltage.V_3p30 && ModuleHelper.DUTType == USBPDDeviceType.UFP)
                                {
                                    folderName = folderName + @"\" + folderName + vconnVoltage.DeclaredName();
                                }

                                if (Directory.Exists(ModuleHelper.Current_MOIFolder))
                                {
                                    // The loop index is passed with the file name, and nothing is
                                    // copied if the MOI folder no longer exists.
                                    objtesterComm.objReport.CopyAllToDirectory(i, eyeDiag_FileName, folderName, ModuleHelper.Current_MOIFolder);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PD engine -> CopyEyeDigImagesMOISpecific {0}", ex), DebLogIdentifier.Normal);

            }

        }


        /// <summary>
        /// This method configures the selected MOI for the five port system and returns the selected test case names
        /// </summary>
        /// <param name="number">number</param>

        public List<string> Configure_5_Port(AppFrameWork.PortNumber number)
        {
            // The returned list stays empty when the port has no configuration, when TestConfig is
            // null, or when an exception is caught.
            List<string> DataList = new List<string>();
            try
            {
                // A port missing from FivePortExecData throws and is caught below; the null check
                // covers only a null value stored for the port.
                FivePortConfigRequirements cfginput = ModuleHelper.FivePortExecData[number];
                if (cfginput != null)
                {
                    // Product capability, MOI configuration, VIF data and VIF file are pushed into
                    // TestCfg before the TestConfig null check. VIF data always goes to PortA,
                    // whatever the port number.
                    ProductCapabilityModel ProductCapability = MapFivePortSettingToProdcapModel(cfginput);
                    TestCfg.UpdateProductCapabilityDetails(ProductCapability);
                    TestCfg.UpdateAllMOIConfigurationDetails(cfginput.TestConfig);
                    TestCfg.UpdateVIFData(PortNumber.PortA, cfginput.VIF_Mod);
                    TestCfg.UpdateVIFFile(cfginput.File_Name, cfginput.VIF_File);

                    if (cfginput.TestConfig != null)
                    {
                        List<PDAppMode> appmodeList = new List<PDAppMode>();
                        for (int itr = 0; itr < cfginput.TestConfig.MoiSelected.Count; itr++)
                        {
                            // Each selected MOI is stored as a description string and converted
                            // back to its PDAppMode by that description.
                            PDAppMode pdapp = EnumHelper.GetEnumFromDescription<PDAppMode>(cfginput.TestConfig.MoiSelected[itr]);
                            appmodeList.Add(pdapp);
                        }
                        ModuleHelper.Get_All_C2Tests();
                        // Only the selected MOIs' test lists are returned and flattened below into
                        // one list of display names.
                        Dictionary<PDAppMode, List<TestCaseDetails>> SelectedMOITestList = ModuleHelper.Get_Selected_MOI_Lst(appmodeList);
                        
                        foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> items in SelectedMOITestList)
                        {
                            List<TestCaseDetails> tclist = items.Value;
                            for (int i = 0; i < tclist.Count; i++)
                            {
                                // Names are appended in dictionary order and then list order, and
                                // duplicates are kept.
                                DataList.Add(tclist[i].DisplayName);
                            }
                        }

                        //Append project name based on the port number to identify the machine on which it is running
                        string prefix = EnumHelper.GetEnumDescription(number);
                        // The port's description is prefixed to the project name, so each port's
                        // run gets its own project folder name.
                        ModuleHelper.UpdateProjectFolderName(prefix + cfginput.TestConfig.NewProjectName);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2WebApp.Controllers.TestConfigurationController -> Execute_5_Port UNEXPECTED ERROR - cfginput.TestConfig is null", DebLogIdentifier.Normal);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2WebApp.Controllers.TestConfigurationController -> Configure_5_Port UNEXPECTED ERROR - cfginput is null", DebLogIdentifier.Normal);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("C2WebApp.Controllers.TestConfigurationController -> Configure_5_Port {0}", ex), DebLogIdentifier.Normal);
            }

            return DataList;
        }

        /// <summary>
        /// This method maps the 5 port setting to the port model
        /// </summary>
        /// <param name="det">det</param>
        public ProductCapabilityModel MapFivePortSettingToProdcapModel(FivePortConfigRequirements det)
        {
            // A model is always returned. If anything below throws, PortA is not added and the
            // caller receives the bare model.
            ProductCapabilityModel prodCap = new ProductCapabilityModel();
            try
            {
                PortModel objPort = new PortModel();
                // Cable and DUT type start from the test configuration; the DUT type is replaced
                // below only when a VIF is loaded.
                objPort.CableType = det.TestConfig.CableType;
                objPort.DutType = det.TestConfig.DutType;

                if (det.TestConfig.IsVifLoaded)
                {
                    VIF_Product_Type? vifprodType = det.VIF_Mod.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.ProductType_Path);
                    USBPDDeviceType? Devtype = det.VIF_Mod.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USBPDDeviceType_Path);
                    if (vifprodType != null)
                    {
                        // A ScreenShareDongle_1p0 product is treated as UFP, whatever device type
                        // the VIF's static port element gives.
                        if (vifprodType == VIF_Product_Type.ScreenShareDongle_1p0)
                        {
                            Devtype = USBPDDeviceType.UFP;
                        }

                        objPort.DutType = EnumHelper.GetEnumDescription(Devtype);
                    }
                    else objPort.DutType = EnumHelper.GetEnumDescription(USBPDDeviceType.Unknown);

                    // The first two characters of the description are dropped, so a six-character
                    // description keeps its last four. A description shorter than two characters
                    // throws and PortA is never set.
                    objPort.DutType = objPort.DutType.Substring(2);

                }

                // The indexer adds the PortA entry or overwrites an existing one.
                prodCap.Ports["PortA"] = objPort;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("C2WebApp.Controllers.TestConfigurationController -> FivePortTestEngine {0}", ex), DebLogIdentifier.Normal);
            }
            return prodCap;

        }


        /// <summary>
        /// This method generates "Summary of Selected Test Cases" report
        /// </summary>
        ///


        private void GenerateReport_Summary_Selected_TestCases(string RunDirectory)
        {
            // The three formats are built concurrently against the same report object.
            try
            {
                //Generate the Summary Selected Report in a different thread
                Task[] summaries = { Task.Run(() => objtesterComm.objReport.GenerateHTML_Summary_Selected_TestCases(RunDirectory)),
                    Task.Run(() => objtesterComm.objReport.GenerateCSV_Summary_Selected_TestCases(RunDirectory)),
                    Task.Run(() => objtesterComm.objReport.GeneratePDF_Summary_Selected_TestCases(RunDirectory)) };
                // The main-folder data runs synchronously on the calling thread while the three
                // tasks above may still be writing; they are waited for before the executed
                // summaries start and the run folder is copied to the user's report folder.
                objtesterComm.objReport.DataInMainFolder(RunDirectory);
                // WaitAll rethrows any task failure as an AggregateException. The catch only logs
                // it, and the tasks that succeeded keep their output.
                Task.WaitAll(summaries);
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, "GenerateReport_Summary_Selected_TestCases() -->>" + ex);

            }

        }

        /// <summary>
        /// This method generates "Summary of Executed Test Cases" report
        /// </summary>
        /// <param name="RunDirectory">RunDirectory</param>
        private void GenerateReport_Summary_Executed_TestCases(string RunDirectory)
        {
            // A failure in any of the three tasks surfaces as an AggregateException, which the
            // catch below logs at standard level.
            try
            {
                //Generate the Summary Executed Report in a different thread
                // The three are waited for, so the executed summaries are complete before the
                // capture file is generated and the run folder is copied to the user's report folder.
                Task.WaitAll(Task.Run(() => objtesterComm.objReport.GenerateHTML_Summary_Exeuted_TestCases(RunDirectory)),
                    Task.Run(() => objtesterComm.objReport.GenerateCSV_Summary_Exeuted_TestCases(RunDirectory)),
                    Task.Run(() => objtesterComm.objReport.GeneratePDF_Summary_Exeuted_TestCases(RunDirectory)));

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, "GenerateReport_Summary_Executed_TestCases() -->>" + ex);

            }

        }

        /// <summary>
        /// This method generates reports in parent project folder
        /// </summary>
        public void GenerateReport_ParentFolder()
        {
            try
            {


                // Both summary methods catch their own exceptions, so the capture file is still
                // generated if either summary fails.
                GenerateReport_Summary_Selected_TestCases(ModuleHelper.RunDirectory);
                GenerateReport_Summary_Executed_TestCases(ModuleHelper.RunDirectory);

                // The capture file receives the selected test cases grouped by MOI, built fresh
                // from AllMoiTestList.
                objMasterCapture.GenerateCaptureFile(ModuleHelper.RunDirectory, this.GetSelectedTestCasesWithMOI());


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, "USB_PD_Engine -->> GenerateReport_Summary() -->>" + ex);

            }

        }

        public Dictionary<PDAppMode, List<TestCaseDetails>> GetSelectedTestCasesWithMOI()
        {
            // If an exception is caught, the entries added before it remain in the returned
            // dictionary.
            Dictionary<PDAppMode, List<TestCaseDetails>> selectedlist = new Dictionary<PDAppMode, List<TestCaseDetails>>();
            try
            {
                foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> moi_test_data in ModuleHelper.AllMoiTestList)
                {
                    List<TestCaseDetails> moi_data = new List<TestCaseDetails>();
                    // The lookup uses a key from the same dictionary, so it finds the same list as
                    // the pair's value.
                    ModuleHelper.AllMoiTestList.TryGetValue(moi_test_data.Key, out moi_data);

                    // Only MOIs with a selection are included, and each list holds just their
                    // selected test cases in their original order.
                    if (objtesterComm.objReport.IsMOI_Selected(moi_data))
                    {
                        List<TestCaseDetails> testdata = new List<TestCaseDetails>();
                        for (int itr = 0; itr < moi_data.Count; itr++)
                        {
                            if (moi_data[itr].IsSelected)
                                testdata.Add(moi_data[itr]);
                        }
                        // Keys come from AllMoiTestList, so each MOI is added at most once and Add
                        // cannot hit a duplicate key.
                        selectedlist.Add(moi_test_data.Key, testdata);
                    }


                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, "GetSelectedTestCasesWithMOI -->>" + ex);

            }
            return selectedlist;
        }

        #endregion
    }
}
