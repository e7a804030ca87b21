/*
 * Runs the selected QC3Plus compliance test cases on the tester. For each case, it finds a class
 * in the running assembly whose name matches the case's enum name and creates it with the case
 * details and the shared PD_TesterCommCfg. It then drives that class through Configure, a packet
 * read and Validate. The constructor builds the helper, the ADC channel list and the message
 * category list that ExecuteTestCases reuses for every case. ExecuteOfflineData_QC3Plus builds one
 * fixed case and only calls Validate on it.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// QC3Plus_Factory.
    /// </summary>
    internal class QC3Plus_Factory
    {
        /// <summary>
        /// The m PDTSTR com
        /// </summary>
        private PD_TesterCommCfg m_TstrComm = null;
        /// <summary>
        /// The last enum count
        /// </summary>
        public int LastenumCount = 0;
        /// <summary>
        /// The object qc3 helper
        /// </summary>
        public Qc3Plus_Helper objQC3Helper = null;
        /// <summary>
        /// The sav ch
        /// </summary>
        private List<AppFrameWork.LSADC_Channel> listCh = null;
        /// <summary>
        /// The message category LST
        /// </summary>
        public List<MsgCatagory> m_MsgCatLst = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="QC3Plus_Factory" /> class.
        /// </summary>
        /// <param name="ObjComm">The object comm.</param>
        public QC3Plus_Factory(PD_TesterCommCfg ObjComm)
        {
            // The passed configuration object is shared, so the sub-sample written below stays in
            // effect for every other holder of that object.
            m_TstrComm = ObjComm;
            // A sub-sample of 100 is the default; only the AlgoBRIVATRA69 application type lowers it to
            // 10.
            m_TstrComm.LSADC_FPGA_SUB_SAMPLE = 100;
            if (FWAppObj.FWHost.ApplicationType == AppType.AlgoBRIVATRA69)
            {
                m_TstrComm.LSADC_FPGA_SUB_SAMPLE = 10;
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleOnly, string.Format("{0} and {1}", FWAppObj.FWHost.ApplicationType.DeclaredName(), m_TstrComm.LSADC_FPGA_SUB_SAMPLE), DebLogIdentifier.Debug);
            LastenumCount = 0;
            objQC3Helper = new Qc3Plus_Helper(m_TstrComm);
            // These four ADC channels are handed to Start_Service for every test case.
            listCh = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.LSADCCHVBUS, AppFrameWork.LSADC_Channel.LSADCCHDP, AppFrameWork.LSADC_Channel.LSADCCHISNK, AppFrameWork.LSADC_Channel.LSADCCHVCONN };
            // This category list is applied to ComPort1's message filter before each case starts
            // its service.
            m_MsgCatLst = new List<MsgCatagory> { MsgCatagory.Assertion, MsgCatagory.Control, MsgCatagory.Message, MsgCatagory.Discovery, MsgCatagory.QC3Plus, MsgCatagory.EPR_Messaging };
        }
        /// <summary>
        /// Executes the test cases.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestCases()
        {
            bool blnResult = true;
            try
            {
                // The retry count, cleared detach flags and stop delay are set once before the
                // loop and apply to every case in this run.
                FWAppObj.FWHost.RTDataManager.m_retryCount = 5;
                m_TstrComm.m_StrmSrv.isDetachreq = false;
                m_TstrComm.IsDetachReq = false;
                m_TstrComm.m_StopServiceDelay = 4000;
                // START_QC3Plus is the lower limit of the enum range run below; only the members
                // before STOP_QC3Plus qualify.
                LastenumCount = (int)TestCaseHelper.ComplianceTestEnum.START_QC3Plus;
                // The tester is prepared in a fixed order: PD interrupts off, D+/D- floated,
                // optional rated current, then QC3 Plus started, with a 500 ms wait after each
                // step.
                m_TstrComm.objTester.ConfigurePDInterrupts(false);
                m_TstrComm.WaitFor(500);
                m_TstrComm.objTester.FloatBothDpDn();
                m_TstrComm.WaitFor(500);
                // Rated current is configured only when all three conditions hold, for example 45
                // with a captive, full-feature cable; a rating of 44 skips this step.
                if (ModuleHelper.dQCratedPwr >= 45 && ModuleHelper.QCconnector == QCconnectorType.Captive && ModuleHelper.QCConnectorCableType == QCConnectorTypeCableType.FullFeature)
                {
                    m_TstrComm.objTester.QC3_ConfigRatedCurrent(false, 2.5, VCONNLoading.NO_LIMIT);
                }
                m_TstrComm.objTester.QC3_Plus_Start_Cmd(true);
                m_TstrComm.WaitFor(500);
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseHelper.TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    if (testObj.IsSelected)
                    {
                        // The comparisons are strict, so the START and STOP marker members
                        // themselves never run as cases.
                        if ((int)testObj.TestCaseEnum > (int)TestCaseHelper.ComplianceTestEnum.START_QC3Plus &&
                            (int)testObj.TestCaseEnum < (int)TestCaseHelper.ComplianceTestEnum.STOP_QC3Plus)
                        {
                            m_TstrComm.DebugLogging(testObj.DisplayName, true, System.DateTime.Now.ToLongTimeString(), testObj,false);
                            objQC3Helper.SetTester_Disable_PD();

                            Assembly assembly = Assembly.GetExecutingAssembly();
                            // If no type has a matching name, the case is only logged; if several
                            // do, the first one returned by GetTypes is used.
                            Type myclass = assembly.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                            if (myclass != null)
                            {
                                // The matched class needs a constructor taking (TestCaseDetails,
                                // PD_TesterCommCfg); a missing constructor or a failed cast throws
                                // into the catch, which ends the whole run.
                                var caseClass = Activator.CreateInstance(myclass, testObj, m_TstrComm);
                                TestCase obj = (TestCase)caseClass;
                                testObj.Reset();
                                m_TstrComm.m_StrmSrv.ConfigureMessageFilter(m_MsgCatLst, CommunicationPORT.ComPort1);
                                // The service starts before Configure so that traffic caused by
                                // the case's own setup is captured.
                                m_TstrComm.Start_Service(testObj.DisplayName, listCh, false, false, false);
                                obj.Configure();
                                // The second timing argument is five times the case's read wait,
                                // so a value of 2 passes 10.
                                ModuleHelper.Read_All_Packets_Dynamic_Delay(m_TstrComm.m_StrmSrv.GetCCLineMsg, m_TstrComm.m_StrmSrv.GetAssertionMsgs, obj.ObjReadPacketDelay.MaxPktWaitTimeOut, obj.ObjReadPacketDelay.PacketReadWaitTimer_Sec * 5);

                                // The result is set to NA first, so a case whose Validate never
                                // updates it reports NA rather than a leftover value.
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                obj.Validate();
                                m_TstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleOnly, "ComplianceTest : ExecuteQCtests() -> ", DebLogIdentifier.Debug);
                            }
                            m_TstrComm.DebugLogging(testObj.DisplayName, false, System.DateTime.Now.ToLongTimeString(), testObj,false);

                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining cases and the method returns false.
                blnResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleOnly, "ExecuteTestCases -->>" + ex.ToString(), DebLogIdentifier.Debug);
            }
            // This teardown sits after the try/catch, so interrupts are re-enabled and QC3 Plus is
            // stopped whether the cases finished or threw.
            m_TstrComm.objTester.ConfigurePDInterrupts(true);
            m_TstrComm.WaitFor(500);
            m_TstrComm.objTester.QC3_Plus_Start_Cmd(false);
            m_TstrComm.WaitFor(500);
            return blnResult;
        }
        /// <summary>
        /// Executes the offline data qc3 plus.
        /// </summary>
        public void ExecuteOfflineData_QC3Plus()
        {
            try
            {
                // A single fixed TA detection case is built here rather than taken from the
                // selected test list.
                TestCaseHelper.SupportedDevice device = new TestCaseHelper.SupportedDevice(false, true, false, false, false, false);
                TestCaseHelper.TestCaseDetails testObj = new TestCaseHelper.TestCaseDetails(TestCaseHelper.ComplianceTestEnum.QC3Plus_TD_5_TAdetection_TA_Test, "QC3Plus_TD_5_TAdetection_TA_Test", TestCaseHelper.TestGroup.QC3Plus, device, "10", false);
                Assembly assembly = Assembly.GetExecutingAssembly();
                // First throws when no type matches; that exception is caught below and logged.
                Type myclass = assembly.GetTypes().First(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                if (myclass != null)
                {
                    var caseClass = Activator.CreateInstance(myclass, testObj, m_TstrComm);
                    TestCase obj = (TestCase)caseClass;
                    // Only Validate runs here; no service is started and Configure is not called,
                    // so the case works on data it already holds.
                    obj.Validate();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleOnly, "ExecuteOfflineData_QC3Plus-->>" + ex.ToString(), DebLogIdentifier.Debug);
            }
        }
    }
}
