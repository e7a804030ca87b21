/*
 * Runs the user-selected VDPWR compliance test cases on the PD tester, one after another, and
 * collects their results, traces and report data. ExecuteVDPWRTestCases finds a TestCase subclass
 * for each selected enum by reflection. For each case it runs this sequence: reset, PreConfigure,
 * start the streamer, Configure, transmit the consolidated message group, poll for captured
 * packets, Validate, drain the remaining data, then stop and save. The steps share the config
 * helper and validation helper passed to every test object, plus static ModuleHelper and
 * FWAppObj.FWHost state. Every hardware command is sent with IsTesterCommEn switched on just for
 * that call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BeltaRex;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using AppFrameWork;
using System.Runtime;
using USB_PDModule;
using TestCaseHelper;
using System.Reflection;
using System.Linq;
using NorveVo.AMS_validation;
using AMSValidation = NorveVo.AMS_validation;
using System.Runtime.InteropServices;
using System.IO;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace USB_PDModule.Robustness
{
    internal class VDPWR_TestEngine 
    {

        #region Global Variables
        /// <summary>
        /// Only assigned by the constructor; the test steps reach the hardware through
        /// m_ObjCommhelper.m_objPDCtrl instead.
        /// </summary>
        PD_TesterCommCfg m_TstrComm = null;
        /// <summary>
        /// A separate controller from m_ObjCommhelper.m_objPDCtrl, used only for the revision-info
        /// request at the start of a run.
        /// </summary>
        PD_Controller objTester = null;
        Rev3Helper objHelper = null;
        USBPDConfigHelper m_ObjCommhelper = null;
        PDValidationHelper m_objValidationhelper = null;
        /// <summary>
        /// Subtracted from AMS packet indexes in UpdateAMSDetailsForTestCase; it is never changed
        /// in this class, so the offset stays 0.
        /// </summary>
        int iDUTDetailsPacketListableCount = 0;
        #endregion

       

        public VDPWR_TestEngine(PD_TesterCommCfg ObjComm)
        {
            // The same config helper instance is later passed into every created test case, so
            // settings a test writes there (message group, streamer requisites) are what Execute
            // and the streamer read.
            m_ObjCommhelper = USBPDConfigHelper.GetPDConfigHelper;
            m_objValidationhelper = new PDValidationHelper(m_ObjCommhelper);
           
            m_TstrComm = ObjComm;
            // Sets the LSADC sub-sampling on the tester config before any streamer is started by
            // the test cases.
            m_TstrComm.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(500, false, 100);
            objTester = new PD_Controller();
            objHelper = new Rev3Helper();
        }

        /// <summary>
        /// Executes the VDPWR test cases selected by the user
        /// </summary>
        public bool ExecuteVDPWRTestCases(Generate_BRIVATRA_Report_Module report_Module)
        {
            bool blnflag = true;
            try
            {
               
                // Revision info is requested once before the loop; TestSpecificReset repeats it
                // through the shared controller before each case.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CNF_GET_REV_INFO);

                // This flag makes StopStreamer_Prerequisite prefer the stop-assertion packet time
                // over the last message time when it waits for ADC data.
                FWAppObj.FWHost.PDMCurrentTestFWImpl = true;


                m_objValidationhelper.SetReportModuleObject(report_Module);

                // Cases run in list order, one at a time, because they share one streamer and one
                // controller.
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails objCaseTmp = ModuleHelper.TestCaseList[i];

                    if (objCaseTmp.IsSelected)
                    {
                        // Half-open enum range: the first VDPWR enum is included, and
                        // VDPWR_TEST_SINK_PARAM_BATCH_UPDTE and everything after it are skipped.
                        if (objCaseTmp.TestCaseEnum >= ComplianceTestEnum.VDPWR_VALIDATION_PROPRTY_PARAMETERS_CHECK && objCaseTmp.TestCaseEnum < ComplianceTestEnum.VDPWR_TEST_SINK_PARAM_BATCH_UPDTE)
                        {
                            Assembly asm = Assembly.GetExecutingAssembly();
                            // A null result means no type in this assembly matches the enum name,
                            // and the case is skipped silently.
                            Type? m_obj = GetTestCaseObj(asm, objCaseTmp);
                            if (m_obj != null)
                            {
                                TestSpecificReset();

                                // The found type must have a constructor taking exactly
                                // (TestCaseDetails, USBPDConfigHelper, PDValidationHelper).
                                // Otherwise Activator throws, and the catch below ends the whole
                                // run.
                                TestCase testObj = (TestCase)Activator.CreateInstance(m_obj, new object[] { objCaseTmp, m_ObjCommhelper, m_objValidationhelper });

                                // If PreConfigure fails, nothing is started for this case, so no
                                // end-of-test cleanup is needed either.
                                if (testObj.PreConfigure())
                                {
                                    StartOfTestCaseExecution(objCaseTmp);
                                    // Once the streamer is started, EndOfTestcaseExecution runs
                                    // even when Configure returns false, so the streamer is always
                                    // stopped and the trace saved.
                                    if (testObj.Configure())
                                    {
                                        Execute();
                                        // Packets are polled before Validate so the streamer has
                                        // captured the test traffic that Validate inspects.
                                        Read_All_Packets_Dynamic_Delay(this.m_ObjCommhelper.StrmServ, 120, 30);
                                        PDTestResult pRes = testObj.Validate();

                                        if (pRes != null)
                                        {
                                            // A null result from Validate adds nothing, so the
                                            // case keeps whatever result state Reset and later
                                            // steps give it.
                                            objCaseTmp.TestResultObject.AddTest(pRes);
                                        }

                                        StopStreamer_Prerequisite();
                                    }
                                   
                                    EndOfTestcaseExecution(objCaseTmp);
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the remaining cases and propagates to the caller. So true
                // comes back only when every selected case went through without throwing.
                blnflag = false;
                throw ex;
            }

            return blnflag;
        }

        private static Type? GetTestCaseObj(Assembly assembly, TestCaseDetails testObj)
        {
            Type? result;
            try
            {
                // Matching is case-insensitive against the enum's declared name. First throws when
                // nothing matches, and that exception becomes the null return below.
                result = assembly.GetTypes().First(t => t.Name.ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                result = null;
            }
            return result;
        }


        /// <summary>
        /// Test engine reset
        /// </summary>
        private void TestSpecificReset()
        {
            try
            {
                // In offline validation the hardware steps are skipped, and only the in-memory
                // validation state is reset.
                if (!m_objValidationhelper.IsOffLineValidation)
                {
                    // Tester communication is enabled only around this one command and then turned
                    // off again. The same pattern is used in Execute and
                    // StopStreamer_Prerequisite.
                    m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.CNF_GET_REV_INFO);
                    m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
                    m_ObjCommhelper.StrmServ.ResetLSADC_CCLine_Data();
                }

                m_objValidationhelper.ResetTestSpecificChanges();
                m_ObjCommhelper.ExpVconnLev = new List<VconnVoltage>();
                // Resets the condition counter to -1 before the new test's conditions are counted.
                m_objValidationhelper.TestConditionCount = -1;


            }
            catch (Exception ex)
            {
               // Errors are logged, not rethrown, so a failed reset does not stop the test from
               // running.
               PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Start of the testcase execution
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        public void StartOfTestCaseExecution(TestCaseDetails ObjTestCaseDetails)                                  
        {
            try
            {
                ModuleHelper.TestCaseStartTime = DateTime.Now.ToLongTimeString();
                // Order of commands: sniffer channel 1, DC supply on, then sniffer channel 2.
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ENABLE_SNIFFER_CH1);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.DC_SUPPLY_ON);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ENABLE_SNIFFER_CH2);
               
                string sFileName = "";
                if (ObjTestCaseDetails != null)
                {
                    ObjTestCaseDetails.TestExecutionStatus = TestRunningStatus.Running;

                    // Dots become underscores for the streamer file name; for example, a TestId
                    // "1.2.3" gives "1_2_3".
                    sFileName = ObjTestCaseDetails.TestId.Replace('.', '_');
                    ObjTestCaseDetails.Reset();
                    // The capture index is stored before the streamer starts.
                    // UpdateAMSDetailsForTestCase adds it to AMS indexes to turn them into overall
                    // packet positions.
                    ObjTestCaseDetails.TestResultObject.ProtCaptureIndex = m_objValidationhelper.GetProtCaptureIndex();
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.PDM_APP_MODE)
                    { 
                    }
                    else 
                    {
                        // Outside PDM app mode the current enum is recorded here;
                        // GenerateTestCaseReport later reads it into the packet/signal mapping
                        // text.
                        ModuleHelper.PresentExecuTestEnum = ObjTestCaseDetails.TestCaseEnum;
                    }
                }

                // Real-time data is cleared before the streamer starts, so the ADC checks later in
                // this test only see this test's samples.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, "");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, "---------------------------------------------------------------------------------------------------------");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, DateTime.Now.ToLongTimeString() + " Test Name(Start): " + ObjTestCaseDetails.DisplayName);

                StreamerRequisites reqStrm = m_ObjCommhelper.m_Stmr_Requisites;

                // The plot sniffer is initialised before streaming so it starts empty for this
                // test.
                ModuleHelper.GRLplot.ObjSniffer.Initialize();
                // Streamer settings all come from the shared requisites object, which the test
                // case may have changed in PreConfigure.
                m_ObjCommhelper.StrmServ.StartStreamer(sFileName, reqStrm.m_LsadcCfg, reqStrm.SubSamplingRatio, reqStrm.EnableQD, reqStrm.EnableHSADC, reqStrm.EnablePortB, reqStrm.EnableTesterCableIRDropCompenstation, true, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Configures the consolidated message group and starts the transmission
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {

            bool blnflag = false;

            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, "Consolidate message group");
                // Only writes each queued message with its index and Rx/Tx timers to the debug
                // log; it does not change the group.
                for (int j = 0; j < m_ObjCommhelper.MessageGroup_Consolidated.msgList.Count; j++)
                {
                    FwMsgCfg fwMSG = m_ObjCommhelper.MessageGroup_Consolidated.msgList[j];

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, string.Format("{0} -> ", j) + string.Format("{0} {1} RxTimer:{2} and TxTimer:{3}", fwMSG.ToString(), fwMSG.strmsgtype, fwMSG.RxExpTimer, fwMSG.TxTimer));
                }
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                // Timestamp assertion packets are turned on before the group is configured.
                // Read_All_Packets_Dynamic_Delay and StopStreamer_Prerequisite later look for a
                // tester STOP_ASSERT message among the captured packets.
                m_ObjCommhelper.m_objPDCtrl.EnableDisable_TimeStampAssertionPacket(true);
                // The consolidated group built by the test's Configure step is loaded as a
                // continuous group, and transmission starts only with the next command.
                m_ObjCommhelper.m_objPDCtrl.ConfigGroupMsgs(m_ObjCommhelper.MessageGroup_Consolidated, FwMsgGroupCategory.eContinouos);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.CMD_START_TRANSMIT);
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return blnflag;
        }

        /// <summary>
        ///  This function will  check the assertion and read 
        ///  all captured packets by the streamer
        /// </summary>
        /// <param name="m_StrmServ"></param>
        /// <param name="iMaxTimeout_sec"></param>
        /// <param name="iItrCnt_500ms"></param>
        public void Read_All_Packets_Dynamic_Delay(DataStreamService m_StrmServ, int iMaxTimeout_sec = 120, int iItrCnt_500ms = 30)
        {
            // Idle countdown in 500 ms polls. With the default of 30, about 15 s with no new
            // CC-line message ends the loop.
            int iIterationCount = iItrCnt_500ms;
            int iIteratorCountUpdated = iIterationCount;

            // The baseline count is taken before the first poll, so only messages that arrive
            // during polling count as new traffic.
            int iMsgCount = m_StrmServ.GetCCLineMsg.Count;
            int iCounter = 0;
            do
            {
                //Check assertion available
                PDMessage? objStpAssertMsg;
                // Only the first tester STOP_ASSERT message found is used; finding it ends polling
                // whatever the countdowns are.
                objStpAssertMsg = m_StrmServ.GetAssertionMsgs.Find(x => x.IsTesterMsg && x.msgTypeSec == MsgTypeSec.STOP_ASSERT);

                if (objStpAssertMsg != null)
                {
                    //The assertion should wait till the lsadc data is calculated
                    //Performd to calculate le data loss
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} - Read_All_Packets_Dynamic_Delay StAssertion Found :{objStpAssertMsg.StopTickIndex}");

                    //Perform ADC Read twice
                    //Reason: Shifting to higher resultion and varying LSADC sampling freq  cause the delay 
                    bool blnADCDataRead = false;
                    // At most two ADC checks against the assertion's stop tick. If both report
                    // false the loop still ends, and the method returns without any further wait.
                    for (int iCntADCRead = 0; iCntADCRead < 2; iCntADCRead++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} -  LastADCTimeStamp before ADCRead {FWAppObj.FWHost.RTDataManager.LastADCTimeStamp}");
                        blnADCDataRead = FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(objStpAssertMsg.StopTickIndex);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, $"{FWAppObj.FWHost.GetCurrentDateAndTime()} -  LastADCTimeStamp before ADCRead {FWAppObj.FWHost.RTDataManager.LastADCTimeStamp}");
                        if (blnADCDataRead)
                            break;
                    }

                    // Leaves the do-while straight away, skipping the 500 ms wait and the counter
                    // update below.
                    break;
                }
                else
                {
                    if (m_StrmServ.GetCCLineMsg.Count > iMsgCount)
                    {
                        iMsgCount = m_StrmServ.GetCCLineMsg.Count;
                        // New traffic resets the idle countdown; iCounter keeps running, so a
                        // test that keeps sending messages still ends at the maximum timeout.
                        iIteratorCountUpdated = iIterationCount;
                    }
                    else
                    {
                        // Each poll with no new message uses up one step. For example, with 30
                        // steps and silence from the start, the loop ends after the 30th wait.
                        iIteratorCountUpdated--;
                    }

                }

                FWAppObj.FWHost.WaitFor(500);
                iCounter++;

                // iCounter counts 500 ms polls, not seconds. With the default of 120 this limit is
                // about 60 s of polls.
                if (iCounter > iMaxTimeout_sec)
                {
                    // Returns without checking for an assertion again, so callers go on with
                    // whatever packets have arrived by then.
                    return;
                }
            } while (iIteratorCountUpdated > 0);
        }

        public void StopStreamer_Prerequisite()
        {
            try
            {
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                // Uses the validation helper's own polling routine, not the method above, with an
                // idle countdown of 4.
                m_objValidationhelper.Read_All_Packets_Dynamic_Delay(120, 4);
                // Sniffer channel 1 is enabled again here only when the PDM firmware
                // implementation is not configured.
                if (!ModuleHelper.PDMFWImpleConfig)
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ENABLE_SNIFFER_CH1);
               
                if (m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA != null)
                {
                    if (m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                    {
                        // By default the wait point is the stop time of the last captured message.
                        double dMaxStopTime = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Last().dStopTime;

                        if (FWAppObj.FWHost.PDMCurrentTestFWImpl)
                        {
                            //Find the assertion packet then proceed.
                            PDMessage? objStpAssertMsg;
                            objStpAssertMsg = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.IsTesterMsg && x.msgTypeSec == MsgTypeSec.STOP_ASSERT);

                            if (objStpAssertMsg != null)
                            {
                                // When the stop assertion is present, its stop time replaces the
                                // last message time as the point the ADC data must reach.
                                dMaxStopTime = objStpAssertMsg.dStopTime;
                            }
                        }
                        // Gives the real-time data manager the chosen stop time so ADC samples up
                        // to that point are read before the streamer is stopped; the result is not
                        // checked.
                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dMaxStopTime);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, $"StreamStSpData_CC First Message StTime{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[0].dStartTime} ," +
                            $" SpTime{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[0].dStopTime}");

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, $"StreamStSpData_CC Last Message StTime{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1].dStartTime} ," +
                          $" SpTime{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1].dStopTime}");

                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs even after an exception, so tester communication is never left enabled
                // after this step.
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
            }
        }

        /// <summary>
        ///  End of the testcase execution
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        public void EndOfTestcaseExecution(TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                // The streamer is stopped before the trace is saved and before its AMS list is
                // read, so both work on the finished capture.
                m_ObjCommhelper.StrmServ.StopStreamer(5000, false);
                SaveTestTrace(ObjTestCaseDetails);
                ObjTestCaseDetails.IsExecuted = true;

                //AMS Details
                List<AtomicMessageSequence> amsLst = m_ObjCommhelper.StrmServ.GetAMSList_PortA;
                // Adds this test's AMS entries to the module-wide list and replaces the per-test
                // list.
                UpdateAMSDetailsForTestCase(amsLst);

                // Marks the result as incomplete where ModuleHelper's rules call for it, before
                // the report is built from it.
                ModuleHelper.UpdateTestResultToIncomplete(ObjTestCaseDetails);

                ModuleHelper.TestCaseStopTime = DateTime.Now.ToLongTimeString();
                string sTestCaseExecutionSummary = ObjTestCaseDetails.DisplayName + "  -- StartTime :  " + ModuleHelper.TestCaseStartTime + ", StopTime : " + ModuleHelper.TestCaseStopTime;
                if (FWAppObj.FWHost.AppdModePD == PDAppMode.PDM_APP_MODE)
                { }
                else {
                    // The start/stop summary is written to the test-status log only outside PDM
                    // app mode.
                    FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.InfoMode,sTestCaseExecutionSummary);
                }
                 
                //Generate report of test case
                GenerateTestCaseReport(ObjTestCaseDetails);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This will save the trace
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        public void SaveTestTrace(TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                ConfiguredPacketDetails? ConfPacketDetails = m_objValidationhelper.m_SupportedPDModes_Details;

                if (ConfPacketDetails != null)
                {
                    // The path is the app data folder and meta file name joined with no separator
                    // added.
                    var sFilePath = FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.PDMMetaFileName;

                    //Save meta data
                    if (File.Exists(sFilePath))
                    {
                        // Any earlier file is deleted first so the new serialized data replaces it
                        // entirely.
                        File.Delete(sFilePath);
                    }

                    JSONSerializer.SerializeData(ConfPacketDetails, sFilePath);
                }
                

                if (ObjTestCaseDetails != null)
                {
                    // Registers the test case in the trace metadata; the enum first goes through
                    // ModuleHelper's EPR range check.
                    FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.TestCase, ModuleHelper.CheckEPRTestCaseEnumRange(ObjTestCaseDetails.TestCaseEnum), true);

                    // A null result path becomes an empty string before the file calls.
                    var sFilePath = FWAppObj.FWHost.TestResPath ?? "";

                    //Save meta data
                    if (File.Exists(sFilePath))
                    {
                        File.Delete(sFilePath);
                    }

                    JSONSerializer.SerializeData(ObjTestCaseDetails, sFilePath);
                }
           
                string sTestCaseID = ObjTestCaseDetails.TestId.Replace('.', '_');

                if(ModuleHelper.GRLplot !=null)
                    ModuleHelper.GRLplot.SaveTrace(ModuleHelper.DirSignalPath, sTestCaseID);

                if (ObjTestCaseDetails != null)
                    ObjTestCaseDetails.BRIVATRAPlotTraceLoc = ModuleHelper.DirSignalPath + ModuleHelper.DirSignalPathBackup + sTestCaseID + ".grltrace";


                if (FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData != null)
                {
                    // Each integer key is cast to an LSADC channel; an existing entry gets the new
                    // file name, and a missing one is added, so each channel ends up with one
                    // entry.
                    foreach (int key in FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData.Keys)
                    {
                        if (ObjTestCaseDetails.LsadcFileInfo.ContainsKey((LSADC_Channel)key))
                            ObjTestCaseDetails.LsadcFileInfo[(LSADC_Channel)key] = FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[key].FileName;
                        else
                            ObjTestCaseDetails.LsadcFileInfo.Add((LSADC_Channel)key, FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[key].FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }


        private void UpdateAMSDetailsForTestCase(List<AMSValidation.AtomicMessageSequence> amsLst)
        {
            try
            {
                AMSValidation.AMSDetailsHTMLView? objAMSHTML = null;

                // The per-test list is replaced on every call, while ModuleHelper.AMSSequence
                // keeps collecting entries across all test cases.
                ModuleHelper.AMSSequence_ForEachTestCase = new List<AMSValidation.AMSDetailsHTMLView>();

                for (int i = 0; i < amsLst.Count; i++)
                {
                    int mStartIndex, mEndIndex;

                    // Converts sequence-relative indexes to overall packet positions. For example,
                    // GlobalStIndex 5 with capture index 100 and a zero offset gives 105.
                    mStartIndex = amsLst[i].GlobalStIndex + m_objValidationhelper.GetProtCaptureIndex() - iDUTDetailsPacketListableCount;
                    mEndIndex = amsLst[i].GlobalSpIndex + m_objValidationhelper.GetProtCaptureIndex() - iDUTDetailsPacketListableCount;

                    // Each view records the AMS index, name, converted start/end positions,
                    // completion status and the number of child sequences.
                    objAMSHTML = new AMSValidation.AMSDetailsHTMLView(amsLst[i].AmsIndex, amsLst[i].m_AMSName, mStartIndex, mEndIndex, amsLst[i].AMSCompletionStatus, amsLst[i].ChildAMSLst.Count);
                    ModuleHelper.AMSSequence.Add(objAMSHTML);
                    ModuleHelper.AMSSequence_ForEachTestCase.Add(objAMSHTML);
                }
            }
            catch (Exception ex)
            {
                // If an error stops the loop partway, the entries added before it stay in both
                // lists.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Generates the report data of the test case
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        private void GenerateTestCaseReport(TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                PDAppMode pAppModePD = FWAppObj.FWHost.AppdModePD;
                //Generate report of test case name

                m_objValidationhelper.ReportHelper.Create_Data_ForEachTestCase(ModuleHelper.Current_MOIFolder, pAppModePD,
                    ObjTestCaseDetails, m_ObjCommhelper.StrmServ);

                // Called with false right after the per-test report data is created from the
                // streamer's results.
                ModuleHelper.DeleteAppSignalFile(false);

                // Results marked NA get no packet/signal mapping.
                if (ObjTestCaseDetails.TestResultObject.TestResult != TestResult.NA)
                {
                    StringBuilder sSpecificationMapping = new StringBuilder();
                    // The mapping text starts as "<app mode> -> <current test enum>", and
                    // CheckPacket_SignalDetails adds to it before it is logged.
                    sSpecificationMapping.Append($"{FWAppObj.FWHost.AppdModePD.DeclaredName()} -> {ModuleHelper.PresentExecuTestEnum.DeclaredName()}");
                    m_objValidationhelper.objHelper.CheckPacket_SignalDetails(ObjTestCaseDetails.TestResultObject, sSpecificationMapping);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoMode, $"Packet and signal mapping list {sSpecificationMapping}");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }


    }
}
