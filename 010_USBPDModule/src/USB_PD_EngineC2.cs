/*
 * Sets up the USB PD engine's host framework and property bag, connects to the tester over
 * Ethernet, and starts and stops compliance test runs. The constructor creates the Host on
 * FWAppObj.FWHost and builds objtesterComm, which every tester call below goes through, so it must
 * run before InitializeC2HWComm. InitializeC2HWComm probes the controller and publishes its
 * connection status, versions, serial number and licenses as properties. It also fills
 * ModuleHelper.FWversionObt, which StartTestExecutionThread checks before it runs
 * TestExecutionEngine on a worker thread. A stop force-stops the streamer, marks the unfinished
 * tests as Abort, regenerates the reports and then aborts the worker thread.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Timers;
using System.Threading.Tasks;

using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using System.Windows;
using Brivatra.Core.FilesManager;
using USB_PDModule.IRDrop;
using System.Windows.Forms;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;

namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {
        /// <summary>
        /// Holds the same Host the constructor places on FWAppObj.FWHost; the shown methods use
        /// FWAppObj.FWHost directly.
        /// </summary>
        private AppFrameWork.Host m_Host;
        private System.Timers.Timer temperatureLogTimer = null;

        private string m_PacketListTable = "PacketList";
        private string m_Property_ListTable = "PropertyListAfterTestRun";
      
        private USBPDDeviceType m_DevType = USBPDDeviceType.GRLUSBPDCONTROLLER;

        /// <summary>
        /// Built once in the constructor; Forcestop checks it for null because a failed constructor
        /// step can leave it unset.
        /// </summary>
        public PD_TesterCommCfg objtesterComm = null;
        public BrivatraCaptureData objMasterCapture = null;
        public InitateIRDrop objInitIRDrop = null;
        /// <summary>
        /// Starts as an empty dictionary from the constructor.
        /// </summary>
        public Dictionary<PDAppMode, List<TestCaseDetails>> OfflineTraceRes = null;
        public TestConfigurationDetailsUserInput TestCfg = null;

        /// <summary>
        /// Replaced on each started run by StartTestExecutionThread and aborted and waited on by
        /// AbortTestExecThread.
        /// </summary>
        private Thread _testExecutionThread = null;
        /// <summary>
        /// Stop guard: true lets StopTestExecution begin; it is false only while the stop tasks are
        /// being scheduled, not while they run.
        /// </summary>
        private bool m_TestAbortStatus = true;

        public int update_CurrentIndexCount = 0;

        Dictionary<PDAppMode, List<TestCaseDetails>> UpdatedTestCaseList = null;

        string strRepeatCondition = "RepeatCondition";
        /// <summary>
        /// Each step depends on the ones before it, and any exception is only logged, so a failure
        /// leaves every later field null.
        /// </summary>
        public USB_PD_Engine()
        {
            try
            {
                Host objHost = new Host("", false);
                FWAppObj.FWHost = objHost;
                m_Host = FWAppObj.FWHost;            
               
                // Lets the framework stop a run from outside: a force-stop event calls
                // StopTestExecution and an aborted data read calls Forcestop.
                FWAppObj.FWHost.DelegateForceStopEvent = StopTestExecution;
                FWAppObj.FWHost.DelegateAbortDataRead = Forcestop;

                // Default values are assigned first, then the property file is loaded and saved
                // again, and only then is ModuleHelper initialized with the host.
                ModuleHelper.AssignDefaultProperyValues(string.Empty);
                FWAppObj.FWHost.PropertyBag._LoadProperyFile();
                FWAppObj.FWHost.PropertyBag.SavePropertyFile();
                ModuleHelper.Initialize(FWAppObj.FWHost);
                
                this.objtesterComm = PD_TesterCommCfg.GetTesterCommCfgObject(true);
                this.objMasterCapture = new BrivatraCaptureData();

                // InitateIRDrop takes the tester communication object, so it has to be built after
                // objtesterComm.
                this.objInitIRDrop = new InitateIRDrop(this.objtesterComm);

                this.TestCfg = new TestConfigurationDetailsUserInput();
                this.OfflineTraceRes = new Dictionary<PDAppMode, List<TestCaseDetails>>();

                ModuleHelper.LogDebugData();

                this.UpdatePDModuleVersion();

                this.UpdateSaveCSVProperty();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogger_Error, "USB_PD_Engine: USB_PD_Engine() - " + ex,DebLogIdentifier.DebLogAll);
            }
        }
        /// <summary>
        /// Points the controller configuration at the given IP address and opens Ethernet
        /// communication, then uses the controller version read as the connection probe. An
        /// exception is logged, and the EthernetConnectionStatus assignment at the end of the try
        /// block is skipped.
        /// </summary>
        public void InitializeC2HWComm(String C2IpAddress)
        {
            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogger_Developer, "InitializeC2HWComm -- Start", DebLogIdentifier.DebLogAll);
            try
            {
                BeltaRex.PD_Controller.UpdateBRIVATRAControllerConfig(FWAppObj.FWHost.Controller_Index, C2IpAddress);

                ModuleHelper.InitHWCommunication(BeltaRex.ControllerCommSelect.Ethernet, C2IpAddress);
                this.objtesterComm.objTester.SetStreamerBufferSize(BeltaRex.STREAMER_BUFFER_SIZE.BUFFER_1024BYTES_4KSAMPLES);

                // All setup below happens only when the controller answers the version read.
                // Otherwise only the connection status is recorded, as ConnectionFailed.
                bool bResponce = this.objtesterComm.objTester.ReadControllerVersion();
                // Remains ConnectionFailed unless the whole connected branch gets through load
                // detection; the property is written in both branches.
                var conStatus = C2HWConnStatus.ConnectionFailed;
                if (bResponce)
                {
                    this.objtesterComm.objTester.GetApplicationStatus();
                    ModuleHelper.TestProjectPath = "";
                    // The controller's data stores, and its board data read from the tester's FRAM in
                    // the layout of its generation (ADC calibration, cable IR drop table).
                    ModuleHelper.InitializeReqData(null, FWAppObj.FWHost.Controller_Index);
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2 || FWAppObj.FWHost.ApplicationType == AppType.C2Gen2)
                        this.objtesterComm.objTester.LoadBoardDataFromFRAM((CalibLibrary.AppType)(int)FWAppObj.FWHost.ApplicationType);

                    // Demo builds also update the system on-time.
                    if (FWAppObj.FWHost.ApplicationType == AppType.AppC2OutForDemo)
                    {
                        this.objtesterComm.objTesterGen2.SystemOnTimeUpdate();
                    }
                    this.objtesterComm.objTester.Reset_Controller_DefaultState_WithoutPowerCycle();

                    NoiseEloadDetection _noiseEloadDetectionBoardPresence = null;
                    // The detection result counts ports from 0 and the ModuleHelper flags count
                    // from 1, so Port_0 feeds Port_1_Elaod_Present and Port_1 feeds
                    // Port_2_Elaod_Present.
                    _noiseEloadDetectionBoardPresence = this.objtesterComm.objTester.Detect_Noise_Eload();
                    ModuleHelper.Port_1_Elaod_Present = _noiseEloadDetectionBoardPresence.Port_0_Elaod ;
                    ModuleHelper.Port_2_Elaod_Present = _noiseEloadDetectionBoardPresence.Port_1_Eload;
                    ModuleHelper.Noise_Board_Present = _noiseEloadDetectionBoardPresence.NoiseBoard;
                    conStatus = C2HWConnStatus.Connected;

                    string pcSOFtver = BeltaRex.PD_Controller.FwVersion;
                    string FRAMSerialNo = this.objtesterComm.objTester.GetControllerSerialNo();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Error, "Serial number block 0(FW read) : " + FRAMSerialNo, DebLogIdentifier.DebLogAll);
                    // With an FRAM revision of 8 or higher, the serial number from GetSerialNumber
                    // replaces the block 0 value read from firmware; at revision 7 the block 0
                    // value is kept.
                    if (PD_Helper.BoardCaliData.FRAMRev >= 8)
                    {
                        FRAMSerialNo = this.objtesterComm.objTester.GetSerialNumber();
                    }
                    ModuleHelper.BoardInform = FRAMSerialNo;
                    ModuleHelper.C2IpAddress = C2IpAddress;
                    this.objtesterComm.objTester.GetApplicationStatus();
                    String EloadversionObt = String.Empty;
                    String versionObt = String.Empty;
                    String pcXFWVersionObt = String.Empty;
                    // Without registration, the version read by ReadEloadVersion goes into
                    // pcXFWVersionObt and EloadversionObt stays empty, so EloadVerForClientZip is
                    // later written as an empty string.
                    if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.AppWithOutReg)
                    {
                        pcXFWVersionObt = this.objtesterComm.objTester.ReadEloadVersion();
                        ModuleHelper.pcXFWVersionObt = pcXFWVersionObt;
                        versionObt = pcSOFtver + " / " + pcXFWVersionObt;

                        RealTimeClock rTCvdpwr = this.objtesterComm.objTesterGen2.GetRTCvdpwr();
                        var dateTime = DateTime.Now;
                        // The tester clock counts as correct only if minute, hour, day, month,
                        // year and weekday all match the PC clock. DayOfWeek counts Sunday as 0
                        // while the tester day counts from 1, so on a Wednesday (3) the tester
                        // must report 4. Any difference, including a minute that rolls over
                        // between the two reads, resets the clock.
                        bool RtcValYes = (rTCvdpwr.Minutes == dateTime.Minute &&
                                          rTCvdpwr.Hours == dateTime.Hour &&
                                          rTCvdpwr.Date == dateTime.Day &&
                                          rTCvdpwr.Month == dateTime.Month &&
                                          rTCvdpwr.Year == dateTime.Year &&
                                          (int)rTCvdpwr.Day == (int)dateTime.DayOfWeek + 1);

                        if (RtcValYes == false)
                        {
                            // Sets the tester clock and reads it back.
                            this.objtesterComm.objTesterGen2.SetRTC_VDPWR(true, true);
                            rTCvdpwr = this.objtesterComm.objTesterGen2.GetRTCvdpwr();
                        }
                    }
                    else
                    {
                        EloadversionObt = this.objtesterComm.objTester.ReadEloadVersion();
                        ModuleHelper.EloadversionObt = EloadversionObt;
                        versionObt = pcSOFtver + " / " + EloadversionObt;
                        // Demo builds add the PPS firmware version as a third part, giving
                        // "controller / eload / pps".
                        if (FWAppObj.FWHost.ApplicationType == AppType.AppC2OutForDemo)
                        {
                            string strPPS_FWVersionObt = this.objtesterComm.objTester.ReadPPSFWVersion();
                            ModuleHelper.PPSFWVersionObt = strPPS_FWVersionObt;
                            versionObt += (" / " + strPPS_FWVersionObt);
                        }

                    }

                    // The port reported is the read port of the shared Ethernet communication
                    // object.
                    int portNo = PD_Controller.EthernetCommunication.m_ReadPort;

                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2HWConnStatus, conStatus);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2FWAndEloadFWVersion, versionObt);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.EloadVerForClientZip, EloadversionObt);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2SerialNo, FRAMSerialNo);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2IpAddress, C2IpAddress);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2Port, portNo.ToString());
                    // The versions are read back from the property bag, and only non-empty values
                    // overwrite the ModuleHelper copies, so an empty read keeps whatever was there
                    // before.
                    dynamic FWver= FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C2FWAndEloadFWVersion);
                    if(FWver!="")
                        ModuleHelper.FWversionObt = FWver;
                    dynamic Eloadver = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EloadVerForClientZip);
                    if (Eloadver != "")
                        ModuleHelper.EloadversionObt = Eloadver;
                    // Resets the connection setup record for this controller index to a new
                    // object.
                    ModuleHelper.TstConnectionSetupInfostore[FWAppObj.FWHost.Controller_Index] = new TesterConnectionSetupInfo();
                    // Copies only each license's type into a new dictionary keyed by license, and
                    // publishes that as the C2HWLicense property.
                    Dictionary<C2_hardwareLicense, LicenseType> licInfo = new Dictionary<C2_hardwareLicense, LicenseType>();
                    foreach (C2_hardwareLicense lic in UsbPDHelper.LicenseInfo.LicenseList.Keys)
                        licInfo.Add(lic, UsbPDHelper.LicenseInfo.LicenseList[lic].licType);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2HWLicense, licInfo);
                    // A connected tester leaves the host waiting for a command: the state a run starts from.
                    FWAppObj.FWHost.HostState = HostState.WaitingforCommand;
                }
                else
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2HWConnStatus, conStatus);
                // Follows the probe result: CONNECTED only when the version read answered.
                FWAppObj.FWHost.EthernetConnectionStatus = bResponce ? EthernetConnectionState.CONNECTED : EthernetConnectionState.DISCONNECTED;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogger_Developer, "InitializeC2HWComm() -->>" + ex,DebLogIdentifier.DebLogAll);
            }
            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogger_Developer, "InitializeC2HWComm -- Stop", DebLogIdentifier.DebLogAll);
        }
        /// <summary>
        /// Before starting, warns if the connected firmware version does not contain the expected
        /// one and lets the user cancel. It sets the host to CommandInProgress, syncs the FRAM
        /// decoder and checks the cable calibration. Only if the calibration check passes does it
        /// start TestExecutionEngine on a new thread, with the selected tests and rerunCount.
        /// </summary>
        public void StartTestExecutionThread(List<String> selectedtestcases, int rerunCount = 1)
        {
            try
            {              
                // This is a substring test: an expected "2.1" is accepted inside an obtained
                // "2.1.4 / 1.0", so a version string that also carries the E-load part still
                // matches.
                if (!ModuleHelper.FWversionObt.Contains( ModuleHelper.FWversion))
                {
                    string errorMessage = "You are using incompatible firmware.\n" +
                           "The compatible firmware version for this software is [" + ModuleHelper.FWversion + "].\n" +
                           "Do you want to proceed? Click 'Yes' to continue.";
                    string pic = "C2FWUpdate.png";
                    // Without registration the alert shows no picture.
                    if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.AppWithOutReg)
                    {
                        pic = string.Empty;
                    }
                    WebUIMessageReply frsAlert = FWAppObj.FWHost.ShowMessage(errorMessage, pic, "Firmware Alert",
                                  videodurationinminutes: 0, option: MessageBoxButtons.YesNo,
                                  messageBoxIcon: MessageBoxIcon.Error, chckMsg: false, responseButton: ResponseButton.FocusButton2);
                    // The dialog has Yes and No buttons, and a reply of FocusButton2, the second
                    // one, ends the start with no state changed beyond what was set before the
                    // prompt.
                    if (frsAlert.ResponseButton == ResponseButton.FocusButton2)
                    {
                        return;
                    }
                }
                FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.TimeStampDebugOffInfo, String.Empty);
                FWAppObj.FWHost.HostState = HostState.CommandInProgress;
                ModuleHelper.SyncVDPWRDecoderFRAMWithConnectedController(System.Reflection.MethodBase.GetCurrentMethod().Name);

                var birdrop_succ = false;
                // The flag is passed in as false, so the result is true only if
                // CheckCalibrationStatus sets it or returns early.
                birdrop_succ = CheckCalibrationStatus(birdrop_succ, ModuleHelper.TestCable_P1);
                if (birdrop_succ)
                {
                    this._testExecutionThread = new Thread(() =>
                    {
                        TestExecutionEngine(selectedtestcases, rerunCount);
                    });

                    // TestExeState is set to NotStarted before Start, so the worker begins from
                    // that state; the failed-calibration branch sets the same value.
                    FWAppObj.FWHost.TestExeState = TestExecutionState.TestExe_NotStarted;
                    this._testExecutionThread.Start();
                }
                else
                    FWAppObj.FWHost.TestExeState = TestExecutionState.TestExe_NotStarted;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogger_Error, "USB_PD_Engine -> StartTestExecutionThread -> " + ex,DebLogIdentifier.DebLogAll);
            }
        }
        /// <summary>
        /// Returns true at once for demo builds. Cable values 0 to 4 pass only if the calibration
        /// data has an IR drop entry at the location one above ModuleHelper.TestCable_P1, which is
        /// what the shown caller passes as cab: cable 2 looks up location 3. A missing entry shows
        /// a message and returns false. Any other cable value passes, and TestCable_NotYetUpdated
        /// also logs a warning. After an exception, the value reached so far is returned.
        /// </summary>
        private static bool CheckCalibrationStatus(bool birdrop_succ, TestCable cab)
        {
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.AppC2OutForDemo)
                {
                    return true;
                }
                if ((int)cab >= 0 && 
                    (int)cab <= 4)
                {
                    if (PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData.ContainsKey(
                        (IrDropCableLocation)((int)ModuleHelper.TestCable_P1 + 1)))
                    {
                        birdrop_succ = true;
                    }
                    else
                    {
                        String cabName = EnumHelper.GetEnumDescription(cab);
                        FWAppObj.FWHost.ShowMessage("Cable IR drop calibration is not done for the selected Test cable" + cabName + ". Please calibrate the Test cable before running test cases",
                       "Cable IR drop", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    }
                }
                else
                {
                    if (cab == TestCable.TestCable_NotYetUpdated)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Error, string.Format("Warning cable type is not updated {0}",cab.DeclaredName()), DebLogIdentifier.DebLogAll); 
                    birdrop_succ = true;
                }
            }
            catch (Exception exn)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Error, "CheckCalibrationStatus - " + exn.ToString(), DebLogIdentifier.DebLogAll);
            }
            return birdrop_succ;
        }


        /// <summary>
        /// Decides whether a run needs a new timestamped report folder. It does when the folder is
        /// missing, the project name changed, the VIF-loaded flag changed, or, depending on that
        /// flag, the VIF file name or the DUT type changed. The last-run values are saved on every
        /// call, so the next call compares against this one.
        /// </summary>
        public void CreateProjectFolder()
        {
            try
            {
            Boolean bIsProjNameChanged = false;

            // An empty project name becomes "NewProject" before any comparison or folder naming.
            if (ModuleHelper.TestProjectName == "")
                ModuleHelper.UpdateProjectFolderName("NewProject");

            if (Directory.Exists(ModuleHelper.TestProjectPath) == false)
                bIsProjNameChanged = true;
            else
            {
                if (ModuleHelper.TestProjectName_LastRun != ModuleHelper.TestProjectName)
                {
                    bIsProjNameChanged = true;
                }
                else
                {
                    if (ModuleHelper.IsVIFLoaded != ModuleHelper.IsVifLoaded_LastRun)
                    {
                        bIsProjNameChanged = true;
                    }
                    else
                    {
                        if (ModuleHelper.IsVIFLoaded)
                        {
                            if (ModuleHelper.VIFFileName != ModuleHelper.VIFFileName_LastRun)
                            {
                                bIsProjNameChanged = true;
                            }
                        }
                        else
                        {
                            if (ModuleHelper.DUTType_LastRun !=  ModuleHelper.DUTType)
                            {
                                bIsProjNameChanged = true;
                            }
                        }
                    }
                }
            }

            if (bIsProjNameChanged)
            {
                ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>();
                ModuleHelper.AllMoiTestList = ModuleHelper.C2TestCaseList;

                // A new folder also starts a new project: the test list is reloaded, the results
                // are cleared, and RunCount and DUTMAxPowerOffered are set to 0.
                ClearTesrResult(false);
                ModuleHelper.RunCount = 0; // Initialize at the time of starting the new project

                // The folder name is the project name, then "_", then
                // year_month_day-hour_minute_second on a 24-hour clock, so folders of one project
                // sort by time. Two calls in the same second give the same path, and
                // CreateDirectory does not fail on a directory that already exists.
                string folderTimeStamp = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss");

                ModuleHelper.TestProjectFolderName = ModuleHelper.TestProjectName + "_" + folderTimeStamp;
                ModuleHelper.TestProjectPath = Path.Combine(FWAppObj.FWHost.DirTempreport, ModuleHelper.TestProjectFolderName);
                Directory.CreateDirectory(ModuleHelper.TestProjectPath);

                    ModuleHelper.DUTMAxPowerOffered = 0;
                }

            ModuleHelper.IsVifLoaded_LastRun = ModuleHelper.IsVIFLoaded;
            ModuleHelper.VIFFileName_LastRun = ModuleHelper.VIFFileName;
            ModuleHelper.DUTType_LastRun = ModuleHelper.DUTType;
            ModuleHelper.TestProjectName_LastRun = ModuleHelper.TestProjectName;
        }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Error, "CreateProjectFolder -> " + ex,DebLogIdentifier.DebLogAll);
            }
        }
        /// <summary>
        /// UpdateLicenseTimeStamp runs on every call, even while a stop is already being scheduled.
        /// Forcestop runs on a pool task with result updating on, and a continuation waits for it
        /// before aborting the worker thread. The method returns before either finishes, so the
        /// catch here only covers the scheduling.
        /// </summary>
        public void StopTestExecution(bool commErrOccured = false)
        {
            UpdateLicenseTimeStamp();
            if (!this.m_TestAbortStatus)
                return;

            m_TestAbortStatus = false;
            try
            {

                var forceStop1 = Task.Run<bool>(() => Forcestop(commErrOccured, true));
                Task.Run(async () =>
                {
                    await forceStop1;
                    AbortTestExecThread();                    
                });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Error, "StopTestExecution -> " + ex,DebLogIdentifier.DebLogAll);
            }
            m_TestAbortStatus = true;
        }
        /// <summary>
        /// Aborts the worker and polls every 200 ms until it is no longer alive. The finally block
        /// sets the host to Idle and resets the current test marker, even when there is no thread
        /// or the abort throws.
        /// </summary>
        private void AbortTestExecThread()
        {
            try
            {
                if (_testExecutionThread != null)
                {
                    _testExecutionThread.Abort();
                    do
                    {
                        Thread.Sleep(200);
                    } while (_testExecutionThread.IsAlive);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Developer, "AbortTestExecThread" + ex.StackTrace, DebLogIdentifier.DebLogAll);
            }
            finally
            {
                FWAppObj.FWHost.HostState = HostState.Idle;
                ResetAppVariables();
            }
        }
        private void ResetAppVariables()
        {
            // Resets the current-test marker to the whole-run value that Forcestop searches for
            // when it marks unfinished tests.
            ModuleHelper.PresentExecuTestEnum = ComplianceTestEnum.PDC2_TEST_ALL_EXECUTING;
        }
        /// <summary>
        /// Stops the LS ADC streamer if its thread is alive and marks the Ethernet communication as
        /// force-stopped. When updateTstResult is set, it marks every unfinished test from the
        /// current one onward as Abort with a reason. The finally block always schedules the MOI
        /// and report updates, even when objtesterComm is null or an exception occurs, and does not
        /// wait for them.
        /// </summary>
        public bool Forcestop(bool bComErrOccuered, bool updateTstResult)
        {
            bool bFroceStopSucc = false;
            try
            {
                if (this.objtesterComm != null)
                {
                    string reason = "";
                    if (this.objtesterComm.m_StrmSrv != null)
                    {
                        if (this.objtesterComm.m_StrmSrv.m_LSADCthread != null)
                        {
                            if (this.objtesterComm.m_StrmSrv.m_LSADCthread.IsAlive)
                            {
                                this.objtesterComm.m_StrmSrv.StopStreamer(100, false);
                                PD_Controller.EthernetCommunication.IsThreadForceStopped = true;
                            }
                        }
                    }

                    if (updateTstResult)
                    {
                        // Reason precedence: a user stop by default, an Ethernet error when
                        // bComErrOccuered is set, and a tester temperature error overriding both.
                        reason = "User stopped the execution";
                        if (bComErrOccuered == true)
                            reason = "Tester ethernet error occured. Please restart the board and run the test cases";
                        
                        if (this.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.Get_Tester_Temperature_Error())
                        {
                            reason = "PPS/E-load error observed. Kindly check temperature log";
                        }
                        Boolean isExecutedCaseFound = false;
#region 1. Update Result except test executed test cases
                        // Walks the modes in dictionary order. In the first mode holding
                        // PresentExecuTestEnum, that test and every later test not Finished become
                        // Abort; every later mode then sets PresentExecuTestEnum to its own first
                        // test, so all of its unfinished tests are aborted too. Example: A = [a1
                        // done, a2 running, a3], B = [b1, b2], current a2 gives a2, a3, b1, b2
                        // aborted. PresentExecuTestEnum ends on the last non-empty mode's first
                        // test, and nothing is marked if no test matches.
                        foreach (PDAppMode mode in ModuleHelper.AllMoiTestList.Keys)
                        {
                            if (isExecutedCaseFound)
                            {
                                if (ModuleHelper.AllMoiTestList[mode].Count > 0)
                                    ModuleHelper.PresentExecuTestEnum = ModuleHelper.AllMoiTestList[mode][0].TestCaseEnum;
                            }

                            for (var j = 0; j < ModuleHelper.AllMoiTestList[mode].Count; j++)
                            {
                                TestCaseDetails self = ModuleHelper.AllMoiTestList[mode][j];
                                if (self.TestCaseEnum == ModuleHelper.PresentExecuTestEnum)
                                {
                                    for (var i = j; i < ModuleHelper.AllMoiTestList[mode].Count; i++)
                                    {
                                        self = ModuleHelper.AllMoiTestList[mode][i];
                                        if (self.TestExecutionStatus != TestRunningStatus.Finished)
                                        {
                                            self.TestResultObject.UpdateTestResult(TestResult.Abort);
                                            self.TestResultObject.UpdateTestDesc(reason);
                                        }
                                    }
                                    isExecutedCaseFound = true;
                                    break;
                                }
                            }
                        }
                    }
#endregion
#region 2.Update MOI Folder Data
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Developer, "USBPDC2 : AppModule : ForceStop() -> ", ex);
            }
            finally
            {
                // The MOI test details are updated first, and the continuation builds the
                // MOI-folder report and then the parent-folder report only after that, so both
                // reports see the aborted results.
                Task moiTestCaseDetailsUpdating = Task.Run(() => ModuleHelper.UpdateExecutedMOI_TestCaseDetails());
                Task t = Task.Run(async () =>
                {
                    await moiTestCaseDetailsUpdating;
                    GenerateReportData_InsideMoiFolder(true);
                    GenerateReport_ParentFolder();
                });
            }
#endregion
            return bFroceStopSucc;
        }
        /// <summary>
        /// Counts the tests with IsSelected set, but only in modes that IsMOI_Selected reports as
        /// selected: a selected mode with 3 of 5 tests ticked adds 3, and an unselected mode adds
        /// nothing. After an exception, the count reached so far is returned.
        /// </summary>
        private Int32 GetSelectedTestCaseCount()
        {
            Int32 iRetVal = 0;
            try
            {
                var allMoiTestList = ModuleHelper.AllMoiTestList;
                foreach (PDAppMode objTmepMode in allMoiTestList.Keys)
                {
                    // TryGetValue replaces this new list with the stored one, since each key comes
                    // from the same dictionary.
                    List<TestCaseDetails> objetmes = new List<TestCaseDetails>();
                    allMoiTestList.TryGetValue(objTmepMode, out objetmes);

                    bool bMoi_isSelectedAtLeastOnce = this.objtesterComm.objReport.IsMOI_Selected(objetmes);
                    if (bMoi_isSelectedAtLeastOnce)
                    {
                        for (int i = 0; i < objetmes.Count; ++i)
                        {
                            if (objetmes[i].IsSelected) ++iRetVal;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger_Error, 
                    System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.DebLogAll);
            }
            return iRetVal;
        }
    }
}
