/*
 * Runs DP alternate-mode VDM-flow compliance test cases against the tester and, through a separate
 * offline entry point, validates a test against capture data that has already been loaded. For
 * each selected test in the VDM-flow enum range, the live path finds the test class by reflection
 * from the enum's declared name. It then runs PreConfigure, StartOfTestCaseExecution (controller
 * setup, data reset, streamer start), Configure, Execute (pushes the consolidated message group to
 * the controller), a packet wait, Validate and EndOfTestcaseExecution (streamer stop, trace save,
 * AMS records, report). State is shared through ModuleHelper statics such as TestCaseStartTime,
 * PresentExecuTestEnum and the AMS lists, and through FWAppObj.FWHost flags. The end step assumes
 * the start step already ran for the same test.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using TestCaseHelper;
using DPAuxDecoder;
using USB_PDModule.USBPD_Rev2;
using PDMessageType = SelvaDex.MsgTypeSec;
using Brivatra.Report.SignLib;
using SelvaDex;
using Brivatra.Core.FilesManager;
using System.Net.NetworkInformation;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// This object is used for testcase layer
        /// sending different cmds
        /// </summary>
        PD_TesterCommCfg objTestComm = null;

        /// <summary>
        /// The methods below take the config helper as a parameter or fetch it from
        /// USBPDConfigHelper.GetPDConfigHelper into a same-named local, so those uses read that
        /// value, not this field.
        /// </summary>
        USBPDConfigHelper objConfigHelp;

        /// <summary>
        /// This object is used to 
        /// handle the different software control
        /// modes of DUT
        /// </summary>
        PD_Controller objTester = null;


        /// <summary>
        /// This is the dynamic delay mechanism
        /// </summary>
        /// <param name="objConfigHelp"></param>
        private void WaitForPacketEnd(USBPDConfigHelper objConfigHelp)
        {
            // Check portA object is null or not
            if (objConfigHelp.StrmServ.ObjCClinestreamer_PortA != null)
            {
                // The non-empty check guards the Last() calls below, which throw on an empty list.
                if (objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                {
                    // Starts as the stop time of the last captured message and is replaced below
                    // when a better end point is found.
                    double m_CCLin_Start_time_sec = objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Last().dStopTime;

                    // Find returns the first tester-sent string assertion in the list, so its stop
                    // time marks the end of the exchange for ADC reading.
                    PDMessage stAssertionMsgIfAvailable = objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.IsTesterMsg && x.msgTypeSec == PDMessageType.StAssertion);
                    // Without an assertion, the last captured message is used instead, so ADC data
                    // is read up to the end of the whole capture.
                    if (stAssertionMsgIfAvailable == null)
                    {
                        /*Last packet in the message sequence */
                        stAssertionMsgIfAvailable = objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Last();
                    }
                    // With a non-empty list the fallback normally supplies a message; otherwise
                    // the start value from the last message stays in place.
                    if (stAssertionMsgIfAvailable != null)
                    {
                        m_CCLin_Start_time_sec = stAssertionMsgIfAvailable.dStopTime;
                    }

                    //Read ADC till last packet
                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(m_CCLin_Start_time_sec);

                    // The first and last captured message times are logged so the signal window
                    // used for this test can be checked in the debug log.
                    FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.HighLevel,
                        FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + "StreamStSpData_CC First Message StTime" + objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[0].dStartTime +
                        " , SpTime" + objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[0].dStopTime);

                    FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.HighLevel,
                        FWAppObj.FWHost.GetCurrentDateAndTime() + " - " + "StreamStSpData_CC Last Message StTime" +
                        objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1].dStartTime +
                        " , SpTime" + objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[objConfigHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1].dStopTime);
                }
            }
        }


        /// <summary>
        /// This is universal method for all test cases
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        /// <param name="m_ObjCommhelper"></param>
        public void StartOfTestCaseExecution(TestCaseDetails ObjTestCaseDetails, USBPDConfigHelper m_ObjCommhelper, int protCaptureIndex)
        {
            // Any exception is logged and swallowed, so the caller carries on to Configure even if
            // the streamer did not start.
            try
            {
                // Kept as a long time string in a static so EndOfTestcaseExecution can print the
                // start and stop times together.
                ModuleHelper.TestCaseStartTime = System.DateTime.Now.ToLongTimeString();
                // Three controller configuration steps are applied in this order before any test
                // data is prepared or streaming begins.
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.bSA_TRCV_PGRM);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TestCSFE_Value_UFPFwd);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TestCSFE_Value_UFP);
                // Stays empty when no details are given, so the streamer is then started with an
                // empty test name.
                string strTestName = "";
                if (ObjTestCaseDetails != null)
                {
                    ObjTestCaseDetails.TestExecutionStatus = SelvaDex.TestRunningStatus.Executing;
                    // Dots become underscores, for example "A.B.1" becomes "A_B_1"; SaveTestTrace
                    // converts the test ID the same way for the trace file name.
                    strTestName = ObjTestCaseDetails.TestId.Replace('.', '_');
                    // The capture index is assigned after Reset, so the caller's index is the last
                    // value written before streaming starts.
                    ObjTestCaseDetails.Reset();
                    ObjTestCaseDetails.TestResultObject.ProtCaptureIndex = protCaptureIndex;
                    // In PPS_Phy mode PresentExecuTestEnum keeps its previous value; in other
                    // modes it is set here and later read into the report description in
                    // GenerateTestCaseReport.
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.PPS_Phy)
                    {

                    }
                    else
                    {
                        ModuleHelper.PresentExecuTestEnum = ObjTestCaseDetails.TestCaseEnum;
                    }
                }
                // The data manager is reset before the streamer starts, so the reset happens ahead
                // of this test's capture.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();

                // A blank line followed by a separator line marks the start of a test in the debug
                // log.
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.HighLevel, "");

                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.HighLevel, "---------------------------------------------------------------------------------------------------------");

                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.HighLevel, System.DateTime.Now.ToLongTimeString() + " Test Name(Start): " + ObjTestCaseDetails.DisplayName);

                // The streamer settings come from the helper's requisites; the callers in this
                // file set EnablePortB to false before calling here.
                StreamerRequisites requisites = m_ObjCommhelper.m_Stmr_Requisites;

                // Clear Brivatra Sniffer buffer
                ModuleHelper.GRLplot.ObjSniffer.Initialize();

                // Start Streamer
                m_ObjCommhelper.StrmServ.StartStreamer
                    (strTestName,
                    requisites.m_LsadcCfg,
                    requisites.SubSamplingRatio,
                    requisites.EnableQD,
                    requisites.EnableHSADC,
                    requisites.EnablePortB,
                    requisites.EnableTesterCableIRDropCompenstation,
                    true, true);

            }
            catch (Exception generalException)
            {
                // Failures are only logged; no status is returned to the caller.
                PDValidationHelper.LogExceptionIntoDebugLogger(generalException);
            }
        }


        /// <summary>
        /// This is universal method for all test cases
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        /// <param name="m_ObjCommhelper"></param>
        /// <param name="generate_BRIVATRA_Report_Module"></param>
        public void EndOfTestcaseExecution(TestCaseDetails ObjTestCaseDetails, USBPDConfigHelper m_ObjCommhelper, Generate_BRIVATRA_Report_Module generate_BRIVATRA_Report_Module, bool isSharedPort = true)
        {
            try
            {
                // When isSharedPort is false, the result is marked incomplete and a report is made
                // without stopping the streamer, saving the trace or building AMS records.
                if (isSharedPort == false)
                {
                    ModuleHelper.UpdateTestResultToIncomplete(ObjTestCaseDetails);

                    GenerateTestCaseReport(ObjTestCaseDetails, m_ObjCommhelper,
                       generate_BRIVATRA_Report_Module);
                    return;
                }

                // Stop Streamer
                m_ObjCommhelper.StrmServ.StopStreamer(5000, false);
                // The trace is saved only after StopStreamer (5000 timeout) has returned, so the
                // saved data covers the whole capture.
                SaveTestTrace(ObjTestCaseDetails);

                // The test counts as executed even when the result is later marked incomplete.
                ObjTestCaseDetails.IsExecuted = true;
                // Only port A's atomic message sequences are used; port B is disabled by the
                // callers in this file.
                List<AtomicMessageSequence> amsLst = m_ObjCommhelper.StrmServ.GetAMSList_PortA;
                // Both index arguments are the same value, so the offsets cancel: with index 40
                // and GlobalStIndex 12, start = 12 + 40 - 40 = 12.
                UpdateAMSDetailsForTestCase(amsLst, objTestComm.GetProtCaptureIndex(), objTestComm.GetProtCaptureIndex());

                // Runs after the AMS records are built and before the report, so the report sees
                // the updated result state.
                ModuleHelper.UpdateTestResultToIncomplete(ObjTestCaseDetails);

                // The stop time is paired with the start time stored by StartOfTestCaseExecution
                // in one status log line.
                ModuleHelper.TestCaseStopTime = System.DateTime.Now.ToLongTimeString();
                string time = ObjTestCaseDetails.DisplayName + "  -- StartTime :  " + ModuleHelper.TestCaseStartTime + ", StopTime : " + ModuleHelper.TestCaseStopTime;

                // In PPS_Phy mode no test-status timestamp line is written.
                if (FWAppObj.FWHost.AppdModePD != PDAppMode.PPS_Phy)
                    FWAppObj.FWHost.WriteToDebugLogger_TestStatus(
                    TimeStampDebugMode.LeCroy_TimeStamp,
                    time);

                // Report generation runs last, after the trace, AMS list and result state are all
                // in place.
                GenerateTestCaseReport(ObjTestCaseDetails, m_ObjCommhelper,
                   generate_BRIVATRA_Report_Module);

            }
            catch (Exception generalException)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(generalException);
            }
        }

        /// <summary>
        /// Builds the per-test report data and, for non-aborted results, logs which results lack
        /// packet or signal details.
        /// </summary>
        private void GenerateTestCaseReport(TestCaseDetails ObjTestCaseDetails, USBPDConfigHelper m_ObjCommhelper,
            Generate_BRIVATRA_Report_Module generate_BRIVATRA_Report_Module)
        {
            try
            {
                // The app mode is read once and passed to the report builder.
                PDAppMode m_pdAppMode = FWAppObj.FWHost.AppdModePD;
                // 211208: Changed the trace folder
                generate_BRIVATRA_Report_Module.Create_Data_ForEachTestCase(ModuleHelper.Current_MOIFolder, m_pdAppMode, ObjTestCaseDetails, m_ObjCommhelper.StrmServ);

                // Delete file on test execution complete
                ModuleHelper.DeleteAppSignalFile(false);

                // Aborted results skip the packet and signal mapping check entirely.
                if (ObjTestCaseDetails.TestResultObject.TestResult != TestResult.Aborted)
                {
                    StringBuilder strDesc = new StringBuilder();
                    // The description starts as "mode -> test enum", for example "ModeName ->
                    // TestName", and the recursive check appends to it.
                    strDesc.Append($"{FWAppObj.FWHost.AppdModePD.DeclaredName()} -> {ModuleHelper.PresentExecuTestEnum.DeclaredName()}");
                    CheckPacket_SignalDetails(ObjTestCaseDetails.TestResultObject, strDesc);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"Packet and signal mapping list {strDesc}");
                }
            }
            catch (Exception generalException)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(generalException);
            }
        }

        /// <summary>
        /// Walks a result tree depth first and appends a line for each result whose packet index or
        /// signal times are missing. After the children are done, it fills a parent's missing
        /// values from its children. Because a child is filled before its parent reads it, values
        /// can rise through several levels.
        /// </summary>
        public void CheckPacket_SignalDetails(PDTestResult testRes, StringBuilder strDesc)
        {
            try
            {
                if (testRes != null)
                {
                    // Check for any packet information is missing
                    if (testRes.TestResult != TestResult.Aborted)
                    {
                        // Check for packet and signal of each parameter
                        strDesc.Append($"\n{testRes.TestName} - {testRes.ProtCaptureIndex}");
                        // -1 marks a result with no assigned packet index.
                        if (testRes.ProtCaptureIndex == -1)
                        {
                            strDesc.Append($"\nPacket Index is missing");
                        }

                        // A start or stop time of exactly 0 counts as missing.
                        if (testRes.dStartCapTime == 0 || testRes.dStopCapTime == 0)
                        {
                            strDesc.Append($"\nSignal start or stop time is missing");
                        }
                    }

                    // Children are handled before the parent is filled, so a child whose values
                    // came from its own children can pass them up.
                    for (int Ictr = 0; Ictr < testRes.TestList.Count; Ictr++)
                    {
                        CheckPacket_SignalDetails(testRes.TestList[Ictr], strDesc);
                    }

                    // To Ensure that each parameter should have advantage 
                    // of having each signal info
                    if (testRes.TestList.Count > 0)
                    {
                        // Picks the first child with an index of 0 or more, the first child with a
                        // positive start time and the last child with a positive stop time.
                        GetProtocolandSignalIndex(testRes, out PDTestResult firstPacketIndex, out PDTestResult signalStart,
                            out PDTestResult signalStop);
                        // Only missing values are replaced; for example, a parent at -1 with
                        // children at -1, 7 and 9 takes 7, and child stop times 0, 2.5 and 3.1
                        // give the parent 3.1.
                        if (firstPacketIndex != null && testRes.ProtCaptureIndex == -1)
                            testRes.ProtCaptureIndex = firstPacketIndex.ProtCaptureIndex;
                        if (signalStart != null && testRes.dStartCapTime == 0) testRes.dStartCapTime = signalStart.dStartCapTime;
                        if (signalStop != null && testRes.dStopCapTime == 0) testRes.dStopCapTime = signalStop.dStopCapTime;
                        // Written at NoLogging level, so it appears only if that level is enabled.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NoLogging, $"{testRes.TestName} - Updated");
                    }

                }
            }
            catch (Exception e)
            {
                // Text appended before an exception stays in strDesc, so the logged mapping list
                // can be partial.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NoLogging,
                    "PDTesterCommCfg -> CheckPacket_SignalDetails " + e.ToString());
            }
        }

        /// <summary>
        /// Finds the children that supply a parent's missing packet index and signal start and stop
        /// times.
        /// </summary>
        private void GetProtocolandSignalIndex(PDTestResult testRes, out PDTestResult firstPacketIndex,
            out PDTestResult signalStart, out PDTestResult signalStop)
        {
            // The out values are set before the try, so they hold null even if a lookup throws.
            firstPacketIndex = null;
            signalStart = null;
            signalStop = null;
            try
            {
                // FirstOrDefault and LastOrDefault give null when no child matches, and the caller
                // then leaves that value unchanged.
                firstPacketIndex = testRes.TestList.FirstOrDefault(x => x.ProtCaptureIndex >= 0);
                signalStart = testRes.TestList.FirstOrDefault(x => x.dStartCapTime > 0);
                signalStop = testRes.TestList.LastOrDefault(x => x.dStopCapTime > 0);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NoLogging,
                    "Prot capture index is not assigned " + e.ToString());

            }
        }


        /// <summary>
        /// Save trace
        /// </summary>
        public void SaveTestTrace(TestCaseDetails ObjTestCaseDetails)
        {
            // Errors are logged and not rethrown, so EndOfTestcaseExecution goes on to the AMS and
            // report steps.
            try
            {
                if (ObjTestCaseDetails != null)
                {
                    // The test case enum is recorded in the trace metadata after passing through
                    // CheckEPRTestCaseEnumRange.
                    FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.TestCaseEnum,
                                    ModuleHelper.CheckEPRTestCaseEnumRange(ObjTestCaseDetails.TestCaseEnum), true);

                    // Serialize data and save it on system
                    string testresLoc = FWAppObj.FWHost.TestResPath ?? "";
                    // An existing results file is deleted before serializing; a null path becomes
                    // "", and File.Exists returns false for it.
                    if (File.Exists(testresLoc))
                    {
                        File.Delete(testresLoc);
                    }

                    // The whole TestCaseDetails object, including its current results, is written
                    // as JSON to the results path.
                    JSONSerializer.SerializeData(ObjTestCaseDetails, testresLoc);

                }

                // NTH: 19.1.4 The trace name should be picked from test case
                string strTrcTestName = ObjTestCaseDetails.TestId.Replace('.', '_');

                // The trace is saved only when the plot object exists; the file name is the test
                // ID with dots changed to underscores.
                if (ModuleHelper.GRLplot != null)
                    ModuleHelper.GRLplot.SaveTrace(ModuleHelper.DirSignalPath, strTrcTestName);

                // The location is plain string joining of both folder strings, the name and
                // ".grltrace", so any separators must already be in the folder strings.
                if (ObjTestCaseDetails != null)
                    ObjTestCaseDetails.BRIVATRAPlotTraceLoc = ModuleHelper.DirSignalPath +
                        ModuleHelper.DirSignalPathBackup + strTrcTestName + ".grltrace";

                // Each signal channel key is cast to LSADC_Channel; an existing entry is
                // overwritten and a new one is added, so each channel keeps one file name.
                if (FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData != null)
                {
                    foreach (int chl in FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData.Keys)
                    {
                        if (ObjTestCaseDetails.LsadcFileInfo.ContainsKey((LSADC_Channel)chl))
                            ObjTestCaseDetails.LsadcFileInfo[(LSADC_Channel)chl] = FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[chl].FileName;
                        else
                            ObjTestCaseDetails.LsadcFileInfo.Add(
                                (LSADC_Channel)chl, FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[chl].FileName);
                    }
                }

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Converts each atomic message sequence into a display record with shifted packet indices:
        /// index = global index + protCaptureIndex - iDUTDetailsPacketListableCount. For example,
        /// the offline path passes 1, so GlobalStIndex 10 with capture index 40 gives 10 + 40 - 1 =
        /// 49.
        /// </summary>
        private void UpdateAMSDetailsForTestCase(List<AtomicMessageSequence> amsLst, int protCaptureIndex, int
            iDUTDetailsPacketListableCount)
        {
            try
            {
                AMSDetailsHTMLView ams;
                // The per-test list is replaced on every call, while AMSSequence keeps growing
                // across calls until ExecuteTestCasesOffline replaces it.
                ModuleHelper.AMSSequence_ForEachTestCase = new List<AMSDetailsHTMLView>();
                for (int i = 0; i < amsLst.Count; i++)
                {
                    // The start and stop indices are shifted by the same amount, so each sequence
                    // keeps its length.
                    int start = amsLst[i].GlobalStIndex + protCaptureIndex - iDUTDetailsPacketListableCount;
                    int stop = amsLst[i].GlobalSpIndex + protCaptureIndex - iDUTDetailsPacketListableCount;

                    ams = new AMSDetailsHTMLView(amsLst[i].AmsIndex, amsLst[i].m_AMSName, start, stop,
                        amsLst[i].AMSCompletionStatus, amsLst[i].ChildAMSLst.Count);

                    // The same record object is added to both the running list and the per-test
                    // list.
                    ModuleHelper.AMSSequence.Add(ams);
                    ModuleHelper.AMSSequence_ForEachTestCase.Add(ams);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Polls every 500 until a tester string assertion appears, until no new CC line message
        /// arrives for iItrCnt_500ms polls in a row, or until iMaxTimeout_sec polls have passed.
        /// With no traffic and the default 30, the loop ends after 30 polls.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(DataStreamService m_StrmServ, int iMaxTimeout_sec = 120, int iItrCnt_500ms = 30)
        {
            // tmpTimeout keeps the starting countdown so it can be restored whenever new CC line
            // traffic shows up.
            int tmpTimeout = iItrCnt_500ms;
            int iTimeout = tmpTimeout;
            // Baseline message count for spotting new CC line traffic between polls.
            int _CCLine = m_StrmServ.GetCCLineMsg.Count;
            int itr_Cnt = 0;

            do
            {
                // Ensure that there should be no new packet capture, 
                // 23.02.2022: String assertion message. Need to check only last assertion with matching delay
                PDMessage stAssertionMsgIfAvailable = m_StrmServ.GetAssertionMsgs.Find(x => x.IsTesterMsg && x.msgTypeSec == PDMessageType.StAssertion);

                // Once the assertion is found, ADC data is read up to its stop tick and the loop
                // is left without any further waiting.
                if (stAssertionMsgIfAvailable != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} - Read_All_Packets_Dynamic_Delay StAssertion Found :{stAssertionMsgIfAvailable.StopTickIndex}");
                    bool dataread = false;
                    // Aug 09 2019: Reading data twice. first one is for update the buffer. Second one is actual reading
                    for (int ictr = 0; ictr < 2; ictr++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} -  LastADCTimeStamp before ADCRead {FWAppObj.FWHost.RTDataManager.LastADCTimeStamp}");
                        // At most two read attempts are made; the loop stops early once a read
                        // reports success.
                        dataread = FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(stAssertionMsgIfAvailable.StopTickIndex);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} -  LastADCTimeStamp before ADCRead {FWAppObj.FWHost.RTDataManager.LastADCTimeStamp}");
                        if (dataread)
                        {
                            break;
                        }
                    }
                    // The loop is left after the read attempts whether or not either read
                    // succeeded.
                    break;
                }
                else
                {
                    // Each new CC line message restores the idle countdown; the overall counter
                    // keeps running, so continuous traffic still ends at the maximum timeout.
                    if (m_StrmServ.GetCCLineMsg.Count > _CCLine)
                    {
                        _CCLine = m_StrmServ.GetCCLineMsg.Count;
                        iTimeout = tmpTimeout;
                    }
                    else
                        iTimeout--;
                }

                // Wait For some time
                FWAppObj.FWHost.WaitFor(500);
                // Counted after each wait, so with the default of 120 the method returns after the
                // 121st poll.
                itr_Cnt++;

                // itr_Cnt counts 500 ms polls, so with the default of 120 this limit is about 60
                // seconds of polling.
                if (itr_Cnt > iMaxTimeout_sec)
                {
                    return;
                }

            } while (iTimeout > 0);
        }



        /// <summary>
        /// Logs each message in the consolidated group. It then turns on tester communication and
        /// assertion timestamping, configures the group and the group-configured setting on the
        /// controller, and turns tester communication off again.
        /// </summary>
        public bool Execute(USBPDConfigHelper m_ObjCommhelper)
        {
            bool commstatus = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NoLogging, $@"Consolidate message group");
                // Each entry is logged with its list position, type and receive and transmit
                // timers.
                for (int ictr = 0; ictr < m_ObjCommhelper.MessageGroup_Consolidated.msgList.Count; ictr++)
                {
                    FwMsgCfg msgCfg = m_ObjCommhelper.MessageGroup_Consolidated.msgList[ictr];
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NoLogging, $@"{ictr} -> " +
                        $@"{msgCfg.ToString()} {msgCfg.strmsgtype} RxTimer:{msgCfg.RxExpTimer} and TxTimer:{msgCfg.TxTimer}");
                }

                // 22.10.03: CC Line Packet timestamp for assertion packet is triggered by host now.
                // Allow DecodePacket method to read the packet directly. At last enable it as false again

                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                // Assertion-packet timestamping is enabled before the messages are configured.
                m_ObjCommhelper.m_objPDCtrl.EnableDisable_TimeStampAssertionPacket(true);
                //Config all message to PAS controller
                m_ObjCommhelper.m_objPDCtrl.ConfigGroupMsgs(m_ObjCommhelper.MessageGroup_Consolidated);

                //Configure all messages
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.bG1C1SA_Group1_Configured);
                // Cleared once configuration is done; for the minimum power standby tests the
                // caller sets it back to true before Validate.
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
            }
            catch (Exception trapException)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(trapException);
            }
            return commstatus;
        }


        public static int m_iVconnEloadIndex = 2;

        /// <summary>
        /// Validates one test against the sniffer data already loaded, without starting the
        /// streamer or driving the tester, and then builds an offline report. Returns the details
        /// object it used, which may be incomplete when a step throws.
        /// </summary>
        public TestCaseDetails ExecuteTestCasesOffline(ConfiguredPacketDetails cfgDetails, TestCaseDetails tstResobj, bool oldRep, string repLoc = "")
        {
            TestCaseDetails testObj = null;
            try
            {
                // Load lsadc file
                FWAppObj.FWHost.RTDataManager.SetPacketAndSignalData(ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.LSADCRawData, ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.CalibrationData);
                // AMSSequence is replaced so the offline report holds only this run's sequences.
                ModuleHelper.AMSSequence = new List<AMSDetailsHTMLView>();
                // Fallback test case used when no details object is passed in.
                ComplianceTestEnum testCaseEnum = ComplianceTestEnum.CF_USBPDRev3_AMS_Testing_EMI_For_Non_PD_Device;
                testObj = tstResobj;
                if (testObj == null)
                {
                    testObj = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == testCaseEnum);

                    // With no details given, a new object is built for the fallback enum, using
                    // its declared name as the display name.
                    testObj = new TestCaseDetails(testCaseEnum, testCaseEnum.DeclaredName() ?? "", TestGroup.PD_ExplicitContractPhase, null, "10", false);
                    testObj.IsSelected = true;
                }
                else
                {
                    // A passed-in object is selected and its earlier results are cleared before
                    // validation.
                    testObj.IsSelected = true;
                    testObj.TestResultObject.ResetTestResults();
                }

                if (testObj.IsSelected)
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    // The test class is the first type in this assembly whose name matches the
                    // enum's declared name when both are upper-cased; First throws when none
                    // matches, and the catch below logs it.
                    var tcType = assembly.GetTypes().First(t => t.Name.ToString().ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());

                    if (tcType != null)
                    {
                        USBPDConfigHelper objConfigHelp = USBPDConfigHelper.GetPDConfigHelper;

                        // DP alternate mode and Vconn checking removed
                        objConfigHelp.m_Stmr_Requisites.EnablePortB = false;
                        // Created after port B is disabled so it is built from the updated helper.
                        PDValidationHelper pdVldHlpr = new PDValidationHelper(objConfigHelp);
                        // A null configuration is replaced with an empty one so the validator
                        // always has an object.
                        pdVldHlpr.m_SupportedPDModes_Details = cfgDetails ?? new ConfiguredPacketDetails();
                        // The test class must have a constructor taking the details, config
                        // helper, validation helper and tester comm object in this order.
                        TestCase tmpTest = ((TestCase)Activator.CreateInstance(tcType,
                                                                    testObj, objConfigHelp, pdVldHlpr, objTestComm));

                        // Offline runs call only Validate; PreConfigure and Configure are skipped.
                        testObj.TestResultObject.AddTest(tmpTest.Validate());

                        // Passing 1 as the last argument shifts each AMS index by the capture
                        // index minus one.
                        UpdateAMSDetailsForTestCase(objConfigHelp.StrmServ.GetAMSList_PortA, objTestComm.GetProtCaptureIndex(), 1);
                        // The offline report is generated with the Other app mode.
                        ModuleHelper.GenerateReportForOfflineTrace(testObj, repLoc, PDAppMode.Other);
                    }
                }
            }
            catch (Exception trapException)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(trapException);
            }
            return testObj;
        }


        /// <summary>
        /// //Enter From CheckedChange event
        /// insted of ExecuteDP2_1TestCases, ExecuteDP2_1TestCases(Old+New)
        /// </summary>
        public void ExecuteDP2_1TestCases()
        {
            try
            {
                // Selection by enum range depends on the numeric order of ComplianceTestEnum
                // between the two VDM-flow bounds.
                for (int ictr = 0; ictr < ModuleHelper.TestCaseList.Count; ictr++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[ictr];

                    if (testObj.TestCaseEnum >= ComplianceTestEnum.CF_USBPDRev3_VDMFlow_DFP_Cable_Disc_Id_001 
                        && testObj.TestCaseEnum <= ComplianceTestEnum.CF_USBPDRev3_VDMFlow_Minimum_Power_Standby_001)
                    {
                        if (testObj.IsSelected)
                        {
                            // The old or new flow is chosen per test by
                            // IsCurrentTestCaseOldTestCase.
                            if (IsCurrentTestCaseOldTestCase(testObj.TestCaseEnum))
                            {
                                ExecuteDP2_1OldTestCases(testObj);
                            }
                            else
                            {
                                ExecuteDP2_1NewTestCases(testObj);
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // One exception ends the whole loop, so later selected tests in the list are not
                // run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{MethodBase.GetCurrentMethod().Name}- {e1}");
            }
        }


        private void ExecuteDP2_1OldTestCases(TestCaseDetails testObj)
        {
            try
            {
                // The responder configuration is followed by a 1000 wait through objTestComm.
                objTester.SetControllerConfiguration(ControllerConfigEnum.VDM_FLOW_INIT_RESPONDER);
                objTestComm.WaitFor(1000);
            }
            catch (Exception e1)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{MethodBase.GetCurrentMethod().Name}- {e1}");
            }
        }

        private void ExecuteDP2_1NewTestCases(TestCaseDetails testObjDetails)
        {
            try
            {
                // VIF data is sent before the responder configuration is applied.
                Send_DP_Alt_VIF_Data();
                objTester.SetControllerConfiguration(ControllerConfigEnum.VDM_FLOW_INIT_RESPONDER);

                // SetEloadIndexToFwHandel(false) runs for every test reaching this method,
                // including those outside the UFP subrange.
                objTester.SetEloadIndexToFwHandel(false);
                // Only tests in the UFP subrange are run; other tests in the outer VDM-flow range
                // just have the flag cleared.
                if (testObjDetails.TestCaseEnum >= ComplianceTestEnum.CF_USBPDRev3_VDMFlow_UFP_Cable_Disc_Id_001
                    && testObjDetails.TestCaseEnum <= ComplianceTestEnum.CF_USBPDRev3_VDMFlow_UFP_Minimum_Power_Standby_001)
                {
                    // The flag is set for the whole run and cleared afterwards; an exception before
                    // the streamer starts skips the clear and leaves it set.
                    FWAppObj.FWHost.PDMCurrentTestFWImpl = true;

                    /*[1] Initialize Module varaibles & other properties*/
                    var assembly = Assembly.GetExecutingAssembly();
                    // The same name lookup as the offline path: the first type whose upper-cased
                    // name equals the upper-cased declared enum name.
                    var tcType = assembly.GetTypes().First(t => t.Name.ToString().ToUpper() == testObjDetails.TestCaseEnum.DeclaredName().ToUpper());

                    if (tcType != null)
                    {

                        // The shared config helper instance is used, so the port B change below
                        // also affects later tests.
                        USBPDConfigHelper objConfigHelp = USBPDConfigHelper.GetPDConfigHelper;
                        objConfigHelp.m_Stmr_Requisites.EnablePortB = false;
                        PDValidationHelper pdVldHlpr = new PDValidationHelper(objConfigHelp);
                        TestCase testObj = ((TestCase)Activator.CreateInstance(tcType,
                                                                            testObjDetails, objConfigHelp, pdVldHlpr, objTestComm));


                        // A failed PreConfigure skips streaming entirely; once the streamer is
                        // started, end-of-test handling always runs.
                        if (testObj.PreConfigure())
                        {

                            // The current tester capture index becomes the result's
                            // ProtCaptureIndex for this run.
                            StartOfTestCaseExecution(testObjDetails, objConfigHelp, objTestComm.GetProtCaptureIndex());

                            // The finally block makes the end-of-test steps run even when
                            // Configure, Execute or Validate throws.
                            try
                            {
                                /*[3] Configure tests*/
                                if (testObj.Configure())
                                {

                                    /*[4] Execute Tests*/
                                    Execute(objConfigHelp);

                                    // Standby tests skip the packet wait and keep tester
                                    // communication enabled during Validate; other tests wait for
                                    // at most 120 polls with an idle countdown of 30.
                                    if (testObjDetails.TestCaseEnum == ComplianceTestEnum.CF_USBPDRev3_VDMFlow_Minimum_Power_Standby_001
                                        || testObjDetails.TestCaseEnum == ComplianceTestEnum.CF_USBPDRev3_VDMFlow_UFP_Minimum_Power_Standby_001)
                                    {
                                        objConfigHelp.m_objPDCtrl.IsTesterCommEn = true;
                                    }
                                    else
                                    {
                                        Read_All_Packets_Dynamic_Delay(objConfigHelp.StrmServ, 120, 30);
                                    }

                                    /*[5] Validate Result */
                                    PDTestResult testResult = testObj.Validate();
                                    // Tester communication is turned off after validation for
                                    // every test.
                                    objConfigHelp.m_objPDCtrl.IsTesterCommEn = false;

                                    // A null result is only logged and is not added to the
                                    // details.
                                    if (testResult != null)
                                    {
                                        testObjDetails.TestResultObject.AddTest(testResult);
                                    }
                                    else
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, MethodBase.GetCurrentMethod().Name + " testResult object is null");
                                    }
                                    // ADC data is read up to the assertion's stop time before
                                    // EndOfTestcaseExecution stops the streamer.
                                    WaitForPacketEnd(objConfigHelp);
                                }
                            }
                            finally
                            {
                                // A new report module is created for each test run.
                                EndOfTestcaseExecution(testObjDetails, objConfigHelp, new Generate_BRIVATRA_Report_Module());
                                FWAppObj.FWHost.PDMCurrentTestFWImpl = false;
                            }
                        }
                    }

                    // Also cleared when the PreConfigure call fails, since the finally block is
                    // then never entered.
                    FWAppObj.FWHost.PDMCurrentTestFWImpl = false;
                }
                else
                {
                    FWAppObj.FWHost.PDMCurrentTestFWImpl = false;
                }


            }
            catch (Exception e1)
            {
                // Any exception from reflection, construction or PreConfigure ends up here and is
                // only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{MethodBase.GetCurrentMethod().Name}- {e1}");
            }
        }


        private bool IsCurrentTestCaseOldTestCase(ComplianceTestEnum complianceTestEnum)
        {
            bool res = false;
            try
            {
            }
            catch (Exception e1)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HighLevel, $"{MethodBase.GetCurrentMethod().Name}- {e1}");
            }
            return res;
        }
    }
}
