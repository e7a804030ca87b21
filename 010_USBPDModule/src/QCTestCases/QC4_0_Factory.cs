/*
 * Runs the QC 3.x and QC 4.0 test cases on a USB PD tester and provides the request, e-load and
 * measurement helpers those tests share. ExecuteQcTestCase goes through the shared test-case list
 * twice. Each selected test class is created by reflection from its enum name and driven through
 * Configure and Validate, and the QC4 pass negotiates one PD contract and reuses its result for
 * every test. Builder methods switch tester communication off, call tester APIs, and copy each
 * resulting command from m_databuffer_PDC into a firmware message group. Later validation methods
 * find the matching packets in the capture by message index and configured load. Several fields
 * (m_LastTempVdmIndex, VoltageAtConnector, m_PreviousSetLoad, m_CurrentConfiguredPdo) carry state
 * from one call to the next, so VDM queries, validations and load steps must run in the order the
 * callers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{

    /// <summary>
    /// Methods reach the tester through two references used side by side: objTester, created and
    /// configured in this constructor, and m_TstrComm.objTester, which comes from the supplied
    /// communication object. Results are written into TestCaseDetails and PDTestResult objects.
    /// Timing and level checks read averaged ADC samples from the real-time data manager at offsets
    /// from packet timestamps.
    /// </summary>
    public class QC4_0_Factory
    {
        /// <summary>
        /// Position in the CC-line capture where Validate_QC4_VdmSeq starts its scan. Callers set
        /// it to the capture count just before sending a VDM query, so older responses are ignored.
        /// The validator then moves it one past each ACK it consumes, so a second validation in the
        /// same round starts after the first one's response.
        /// </summary>
        public int m_LastTempVdmIndex = 0;
        PD_TesterCommCfg m_TstrComm = null;
        /// <summary>
        /// Tester controller owned by this instance and configured once in the constructor. It is a
        /// different object from m_TstrComm.objTester, which several methods call instead.
        /// </summary>
        PD_Controller objTester = null;
        USBPDDeviceType DUTType = USBPDDeviceType.USBPD;
        /// <summary>
        /// E-load channel number passed to ConfigEload in the current-limit test and in that test's
        /// cleanup.
        /// </summary>
        int iEloadInd = 1;
        /// <summary>
        /// Starts empty and is replaced in TC_3_CR_Mode_Current_Limit_Test by the source PDOs
        /// parsed from the capture after the contract is simulated.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        Rev3Helper objHelper    = null;
        bool IsTesterUFP        = true;
        /// <summary>
        /// Helper used for request/Accept/PS_RDY sequence searches, stepped e-load configuration,
        /// dynamic packet reads and OMF flag checks.
        /// </summary>
        private QC_PPS_Helper PpsHelper = null;
        /// <summary>
        /// Voltage reported in the most recent GetVoltage ACK, written by Validate_QC4_VdmSeq. The
        /// voltage path of that method returns no TempWidIndex, so callers read this field right
        /// after validating.
        /// </summary>
        public double VoltageAtConnector = 0;
        private QC4_IOP_Helper m_qC4_IOP_Helper = null;
        /// <summary>
        /// Load configured by the previously validated step. It is passed as the previous current
        /// to the cable-drop checks and then overwritten with the current step's load, so steps
        /// validated one after another compare against each other. Its starting value of 0 is
        /// replaced by 0.1 inside GetToleranceValues.
        /// </summary>
        double m_PreviousSetLoad = 0.0d;
        
        QC_PPS_Helper Obj_Helper = null;
        /// <summary>
        /// PDO whose voltage is the reference for GetVoltage checks in Validate_QC4_VdmSeq. While
        /// it is null that reference is 5.0 V. It is set by the load and voltage-at-connector
        /// routines before they query.
        /// </summary>
        PsTestSelection m_CurrentConfiguredPdo = null;

        /// <summary>
        /// Sets the cable compensation first, then wires the communication object and configures
        /// objTester. An exception anywhere in the block is swallowed, so every field assigned
        /// after the failing statement keeps its default (mostly null) for the life of the
        /// instance.
        /// </summary>
        public QC4_0_Factory(PD_TesterCommCfg ObjComm)
        {
            try
            {
                Obj_Helper = new QC_PPS_Helper();

                PpsHelper = new QC_PPS_Helper();
                // Runs before any tester configuration. It writes a process-wide cable
                // compensation value that other code reads, based only on the loaded VIF and the
                // selected test cable.
                ConfigureCableDrop();
               
                //Initializing general Variables
                IsTesterUFP         = true;
                //General Variable settings
                m_TstrComm                          = ObjComm;
                m_TstrComm.LSADC_FPGA_SUB_SAMPLE    = 100;
                int ModelV1_2Voltaged               = 0;
                // Copied once here, so a later change of ModuleHelper.DUTType is not seen by this
                // instance.
                DUTType                             = ModuleHelper.DUTType;
                objTester                           = new PD_Controller();
                objHelper                           = new Rev3Helper();
                PDOList                             = new List<PsTestSelection>();
                // Protocol settings are made once per instance. ConfigureVdmMessages sets the VDM
                // revision back to 0 before every query, so that value holds even if a test class
                // changes it in between.
                objTester.EnableAssertionForVbusDrop(true, 4.0);
                objTester.SetTesterMsgRevNum(2, true);
                objTester.SetVDMRevNum(0, true);
                objTester.Configure_GoodCRC_SpecRev(0);
                // Shares the same communication object. This helper performs the single QC4 PD
                // bring-up and the post-test steps in ExecuteQcTestCase.
                m_qC4_IOP_Helper                    = new QC4_IOP_Helper(m_TstrComm);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Sets the global cable compensation to 0 when the port counts as a USB-C UFP and to 0.09
        /// otherwise. When the VIF element has no status the value is left untouched. LOAD_PASS
        /// always counts as USB-C. LOAD_FAIL counts as USB-C only when the port-1 test cable is one
        /// particular QC3-plus type. Any other status falls through with isUSBCUFP still false and
        /// gives 0.09.
        /// </summary>
        static void ConfigureCableDrop()
        {
            Boolean isUSBCUFP = false;
            // Reads the UFP_U_IPO_RP element from the new-model VIF for port 1. A null status
            // means the element is absent and skips the whole decision.
            Status? portStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.UFP_U_IPO_RP);
            if (portStatus.HasValue)
            {
                if (portStatus.GetValueOrDefault() == Status.LOAD_PASS)
                {
                    isUSBCUFP = true;
                }
                if (portStatus.GetValueOrDefault() == Status.LOAD_FAIL)
                {
                    if (ModuleHelper.TestCable_P1 == TestCable.BRIVATRA_QC3_Plus_USBCFeatures) isUSBCUFP = true;
                    else isUSBCUFP = false;
                }

                // Example: status LOAD_FAIL with any other cable leaves isUSBCUFP false, so the
                // compensation becomes 0.09.
                if (isUSBCUFP) GRLRTDataManager.CableComponsation = 0;
                else GRLRTDataManager.CableComponsation = 0.09;
            }
        }

        /// <summary>
        /// Runs both groups of selected tests and leaves the tester in a fixed end state. The first
        /// pass covers the QC 3.x ICR_Y range and the second the QC4 ICR_P range, and each test is
        /// found by class name through reflection. Sink TxOK is off for the whole run and is
        /// switched back on, followed by a 3 s wait and the VBUSOnly_Cr configuration, after the
        /// normal path and after an exception alike.
        /// </summary>
        public bool ExecuteQcTestCase()
        {
            bool bRes = false;

            try
            {
                // Sink TxOK is disabled before any test, and the 3 s wait gives the tester time to
                // settle before the swap and response settings below are changed.
                objTester.Enable_Disable_SinkTxOK(false);
                m_TstrComm.WaitFor(3000);

                // Returns the extended-message response, DR_Swap, PR_Swap and VCONN_Swap handling
                // to their ReadOnlyDefault modes. No setting left by an earlier run applies to
                // these tests.
                objTester.ConfigExtnMsgResponse(MsgType.SinkReqPDMsg, C2_CustomCfg.ExtChrMdeAck); //reset config
                objTester.SendDRSwap(DR_SWAP_ENUM.ReadOnlyDefault);
                objTester.SendPRSwap(PR_SWAP_ENUM.ReadOnlyDefault, false, false);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.ReadOnlyDefault, false, false);
                List<ConfigTestSelection> bSlctlst = null;
                // Calls Reset on every test case in the list, selected or not, before either pass
                // reads IsSelected or writes results.
                UpdateQCSelectedCases(out bSlctlst);

                #region TestCase Execution
                // First pass: QC 3.x ICR_Y tests. Every selected entry is checked against the enum
                // range independently.
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    if (testObj.IsSelected)
                    {
                        #region TC_21_QC3_update
                        // The range test uses declaration order of ComplianceTestEnum, so any enum
                        // declared between Y_01 and Y_09 is treated as part of this pass.
                        if (testObj.TestCaseEnum >= ComplianceTestEnum.TC_ICR_Y_01_Vendor_ID_Check_1_And_0 && testObj.TestCaseEnum <= ComplianceTestEnum.TC_ICR_Y_09_Dp_Dn_0_And_0_6v_Test)
                        {
                            // Every test from Y_02 onward switches the controller to
                            // QC_4_0_ICR_Success before running. Y_01 runs with whatever
                            // configuration is current.
                            if (testObj.TestCaseEnum >= ComplianceTestEnum.TC_ICR_Y_02_Command_Packets_Check)
                            {
                                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.QC_4_0_ICR_Success);
                            }
                            // Without a loaded VIF the test is marked Exception and nothing is
                            // sent to the tester for it.
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Exception);
                                testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load it and re-run again", -1, false);
                            }
                            else
                            {
                                // The stream filter is reset to QC transaction and PD messages on
                                // port 1 before each test, so a filter changed by the previous
                                // test does not carry over.
                                m_TstrComm.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory>() { MsgCatagory.QC_Trans, MsgCatagory.PD }, CommunicationPORT.PORT_1);
                                m_TstrComm.DebugLogging(testObj.TestCaseEnum.DeclaredName(), true, System.DateTime.Now.ToLongTimeString(), testObj, false);
                                if (FWAppObj.FWHost.StopRunSequence) bRes = false;
                                Assembly myAssembly = Assembly.GetExecutingAssembly();
                                // Finds a class in this assembly whose simple name equals the
                                // enum's declared name. First throws InvalidOperationException
                                // when no class matches. That exception reaches the outer catch,
                                // so the remaining tests of both passes are skipped.
                                Type testType = myAssembly.GetTypes().First(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                                if (testType != null)
                                {
                                    // The test class must have a public constructor taking
                                    // (TestCaseDetails, PD_TesterCommCfg). If it does not,
                                    // Activator throws and the run ends in the outer catch.
                                    TestCase tempObj = (TestCase)Activator.CreateInstance(testType, new object[] { testObj, m_TstrComm });
                                    // Configure must come before Validate. Afterwards the e-load
                                    // error is cleared (on Datalink only) and the capture service
                                    // is stopped for this test.
                                    tempObj.Configure();
                                    tempObj.Validate();
                                    Default_EloadError_Clear();
                                    m_TstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ExecuteQCtests() -> ", DebLogIdentifier.General);
                                }
                                m_TstrComm.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, System.DateTime.Now.ToLongTimeString(), testObj, false);
                            }

                        }
                        #endregion
                    }
                }
                // The port-1 cable type is stored in a static field on QC4_IOP_Helper before the
                // QC4 pass. The VIL check below reads it there.
                QC4_IOP_Helper.m_TestCabType_P1 = ModuleHelper.TestCable_P1;
                // TestCntr and Res make the PD bring-up run only once, before the first selected
                // QC4 test in range. Its result decides every later test.
                int TestCntr = 0;
                PDTestResult Res = null;
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    // The license check runs for every selected entry, including ones outside the
                    // QC4 range.
                    if (testObj.IsSelected && ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.QC4) )
                    {
                        #region TC_22_QC4_update
                        // Only enums declared between P_01 and P_15 run here, although
                        // UpdateQCSelectedCases also recognizes other ICR_P entries.
                        if (testObj.TestCaseEnum >= ComplianceTestEnum.TC_ICR_P_01_PD2_0_Simulation && testObj.TestCaseEnum <= ComplianceTestEnum.TC_ICR_P_15_tCableMismatch_Value)
                        {
                            if (TestCntr == 0)
                            {
                                // The shared source PDO list is emptied before the bring-up, so no
                                // PDOs from an earlier run remain in the fallback that
                                // UpdatedSrcCap_IOP returns.
                                QC4_IOP_Helper.SrcPDOList.Clear();
                                Res = m_qC4_IOP_Helper.PerformIOPBringUp_PDContract();
                                TestCntr++;
                            }
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Exception);
                                testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load it and re-run again", -1, false);
                            }
                            else
                            {
                                m_TstrComm.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory>() { MsgCatagory.QC_Trans, MsgCatagory.PD}, CommunicationPORT.PORT_1);
                                m_TstrComm.DebugLogging(testObj.TestCaseEnum.DeclaredName(), true, System.DateTime.Now.ToLongTimeString(), testObj, false);
                                if (FWAppObj.FWHost.StopRunSequence) bRes = false;
                                Assembly myAssembly = Assembly.GetExecutingAssembly();
                                Type testType = myAssembly.GetTypes().First(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                                if (testType != null)
                                {
                                    TestCase tempObj = (TestCase)Activator.CreateInstance(testType, new object[] { testObj, m_TstrComm });
                                    // When the single bring-up did not pass, each selected QC4
                                    // test gets Failure with the contract message and is neither
                                    // configured nor validated.
                                    if (Res.TestResult == TestResult.Pass)
                                    {
                                        List<LSADC_Channel> Vbus_channels = new List<LSADC_Channel>();
                                        if (testObj.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_09_VIL_Measurement)
                                        {
                                            // With either of these two cables, VIL is marked
                                            // Exception. The continue then skips Start_Service,
                                            // validation, post-test steps and the closing debug
                                            // log for this test.
                                            if ((QC4_IOP_Helper.m_TestCabType_P1 == TestCable.BRIVATRA_PD_ZQC_3_1_Ra_150K ||
                                                QC4_IOP_Helper.m_TestCabType_P1 == TestCable.BRIVATRA_PD_ZQC_3_1_Rd_5K)
                                                )
                                            {
                                                testObj.TestResultObject.UpdateTestDesc("This test was executed partially with connected test cable, please connect TesterCo-SPL test cable and re-run this test", -1, false);
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Exception);
                                                continue;
                                            }
                                        }
                                        // The CC termination and capacitance tests also capture
                                        // the D+ and D- channels. Every other QC4 test captures
                                        // only Vbus current, Vbus voltage, CC1 and Vdd.
                                        if (testObj.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_10_CC1_CC2_Capacitance_Check || testObj.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_08_CC_Terminations_Measurement)
                                        {
                                            Vbus_channels = new List<LSADC_Channel>() { LSADC_Channel.Vbus_I, LSADC_Channel.Vbus_V, LSADC_Channel.CC1, LSADC_Channel.Vdd, LSADC_Channel.Vdp, LSADC_Channel.Vdn };
                                        }
                                        else
                                        {
                                            Vbus_channels = new List<LSADC_Channel>() { LSADC_Channel.Vbus_I, LSADC_Channel.Vbus_V, LSADC_Channel.CC1, LSADC_Channel.Vdd };
                                        }
                                        // Capture starts before Configure, so the test's own
                                        // tester traffic is recorded. After Validate the e-load is
                                        // set to 0 A, so the next test starts unloaded, and the
                                        // post-test helper runs last.
                                        m_TstrComm.Start_Service(testObj.DisplayName, Vbus_channels, false, false, false);
                                        tempObj.Configure();
                                        tempObj.Validate();
                                        m_TstrComm.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_LoadingOff);
                                        Default_EloadError_Clear();
                                        m_qC4_IOP_Helper.PerformPostTestExecution(testObj);
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failure);
                                        testObj.TestResultObject.UpdateTestDesc("PD contract negotiation failed. Verify the protocol capture and comfirm the failure", -1, false);
                                    }
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_factory - ExecuteQcTestCase() -> Test enum mismatch - " + testObj.TestCaseEnum.DeclaredName(), DebLogIdentifier.General);
                                }
                                m_TstrComm.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, System.DateTime.Now.ToLongTimeString(), testObj, false);
                            }
                        }
                        #endregion
                    }
                }
                #endregion
            }
            catch (Exception Ex)
            {
                // Exceptions from either pass end here. The statements after this block then run
                // as well, restoring sink TxOK and the VBUSOnly_Cr configuration.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ExecuteQCtests() -> ", Ex);
                objTester.Enable_Disable_SinkTxOK(true);
                m_TstrComm.WaitFor(3000);
            }
            objTester.Enable_Disable_SinkTxOK(true);
            m_TstrComm.WaitFor(3000);
            // End state for every path: sink TxOK on, a 3 s settle, and the controller in
            // VBUSOnly_Cr.
            objTester.SetControllerConfiguration(ControllerConfigEnum.VBUSOnly_Cr);
            return bRes;
        }

        /// <summary>
        /// Clears the tester's e-load error only when the application type is Datalink, with a 1 s
        /// wait on each side. Other application types return at once.
        /// </summary>
        void Default_EloadError_Clear()
        {
            if ((FWAppObj.FWHost.ApplicationType == AppType.Datalink))
            {
                m_TstrComm.WaitFor(1000);
                objTester.Default_Eload_Error_Clear();
                m_TstrComm.WaitFor(1000);
            }
        }
        /// <summary>
        /// Re-validates the PD2.0 simulation test from already captured data. A TestCaseDetails is
        /// built for TC_ICR_P_01 in the QC 4.0 ICR group, and only Validate is called (Configure is
        /// skipped) before the report is produced in OfflineData mode. Any exception, including a
        /// missing test class, is logged and swallowed.
        /// </summary>
        public void ExecuteOfflineData_QC4()
        {
            try
            {
                // Device-capability flags for the synthetic test case. The second flag is the only
                // one set.
                SupportedDevice DevCap = new SupportedDevice(false, true, false, false, false,false);
                
                TestCaseDetails testObj = new TestCaseDetails(ComplianceTestEnum.TC_ICR_P_01_PD2_0_Simulation, "", TestGroup.QC_4_0_ICR_Test, DevCap, "1");
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                Type testType = myAssembly.GetTypes().First(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                if (testType != null)
                {
                    TestCase tempObj = (TestCase)Activator.CreateInstance(testType, new object[] { testObj, m_TstrComm });
                    tempObj.Validate();
                    ModuleHelper.GenerateReportForOfflineTrace(testObj, "", PDAppMode.OfflineData);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ExecuteOfflineData_QC3Plus-->>" + Ex);
            }
        }

        /// <summary>
        /// Logs a failure from a test method and marks the test as Failure with a generic
        /// description. Example: enum TC_ICR_P_09_VIL_Measurement, category Preperation and text
        /// "x" log "TC_ICR_P_09_VIL_Measurement--&gt;&gt;Preperation()--&gt;&gt;x" (each part
        /// through DeclaredName). An exception while doing this is logged and not rethrown.
        /// </summary>
        public void ExceptionHandle(string Exception, TestCaseDetails testCaseDetails, MethodCategory methoCat = MethodCategory.Preperation)
        {
            try
            {
                string ExceptionMsg = testCaseDetails.TestCaseEnum.DeclaredName() + "-->>" + methoCat.DeclaredName() + "()-->>" + Exception;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ExceptionMsg, DebLogIdentifier.General);
                testCaseDetails.TestResultObject.UpdateTestDesc("Unknown error occured check the packet sequence and verify the failure ", -1, false);
                testCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failure);
            }

            catch (Exception Exend)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ExeceptionForValidationMethod -->> " + Exend);
            }
        }

        #region Common Methods

        /// <summary>
        /// Returns the PRL_SOP_U_Supported element. Only for TC_AMA_30 with no VIF loaded does it
        /// read the port-1 device capabilities. Every other case reads the VIF model, whether or
        /// not a VIF is loaded.
        /// </summary>
        public VIFElementClass Decide_VIF_or_GetCaps(ComplianceTestEnum TestCaseEnum )
        {
           
            if (TestCaseEnum == ComplianceTestEnum.TC_AMA_30_Attach_Act_Cab_SOP1)
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    return ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PRL_SOP_U_Supported);
                }
                else
                {
                    return ModuleHelper.GetDeviceCaps_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PRL_SOP_U_Supported);
                }
            }
            else
            {
                return ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PRL_SOP_U_Supported);
            }
        }

        /// <summary>
        /// Returns the source PDOs from the last Source_Capabilities sent by the DUT (IsTesterMsg
        /// false) in msgLst. When there is none, or parsing throws, it returns the static
        /// QC4_IOP_Helper.SrcPDOList itself rather than a copy, so changes the caller makes to the
        /// result change that shared list.
        /// </summary>
        public List<PsTestSelection> UpdatedSrcCap_IOP(List<PDMessage> msgLst)
        {
            List<PsTestSelection> PDOlst = new List<PsTestSelection>();
            try
            {
                PDMessage srcCapMsg = msgLst.FindLast(msg => msg.IsTesterMsg == false && msg.msgType == MsgType.PD_SRC_CAP);
                if (srcCapMsg != null)
                {
                    PDOlst = ModuleHelper.GetPDO_SrcList(srcCapMsg, false);
                }
                else
                {
                    PDOlst = QC4_IOP_Helper.SrcPDOList;
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "UpdatedSrcCap -->> " + Ex);
                PDOlst = QC4_IOP_Helper.SrcPDOList;
            }
            return PDOlst;
        }


        /// <summary>
        /// Returns the spec revision field from the header of the first Source_Capabilities matched
        /// from the start of data, or 0.0 when none is found. The matched message is returned
        /// through msg, which stays null in the 0.0 case. This method has no catch, so an exception
        /// from the lookups reaches the caller.
        /// </summary>
        public Double ValidtePDSpecRev(List<PDMessage> data, out PDMessage msg)
        {
            Double returnValue = 0.0;
            msg = null;
            ValidateMsgSeq reqSeq = null;
            reqSeq = new ValidateMsgSeq(MsgType.PD_SRC_CAP, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
            PDOElement ProtElement = null;
            msg = objHelper.GetPDMsgFromList(data, reqSeq, 0, false);
            if (msg != null)
            {
                PDOData pdoData = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.PD_HeaderSpecRev, out ProtElement);
                returnValue = ProtElement.DecValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Checks that a PPS_Status follows the Revision/Status entry in PpsMsg, then inspects that
        /// PPS_Status payload. A source output field equal to its all-ones marker is reported as
        /// invalid with a Failure on the test. Exceptions are logged and leave the result as it
        /// was.
        /// </summary>
        bool Validate_PPS_Status(ref TestCaseDetails testObj, List<PDMessage> PpsMsg)
        {
            bool retVal = false;
            try
            {
                ValidateMsgSeq valQcEntrySeq = new ValidateMsgSeq(MsgType.Sec_Revision_Status, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                ValidateMsgSeq valQcExitSeq = new ValidateMsgSeq(MsgType.Sec_PPS_Status, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, PpsMsg, valQcEntrySeq, valQcExitSeq, false, false, false, false) == true)
                {
                    PDMessage PpsMsgInCapture = objHelper.Get_PDMessage(PpsMsg, valQcExitSeq, SOP_TYPE.SOP, valQcEntrySeq, 0);
                    PDOElement tempElement = null;
                    PDOElement tempElement_vol = null;
                    PDOElement tempElement_Cur = null;
                    UsbPDHelper.TryGetPayloadMsgElement(PpsMsgInCapture.PdoList, PDOEnum.SEC_MSG_Source_Output_V, out tempElement);
                    UsbPDHelper.TryGetPayloadMsgElement(PpsMsgInCapture.PdoList, PDOEnum.SEC_MSG_Source_Output_A, out tempElement_vol);
                    UsbPDHelper.TryGetPayloadMsgElement(PpsMsgInCapture.PdoList, PDOEnum.SEC_MSG_Status_StatusBits, out tempElement_Cur);
                    // 0xFFFF in the source output voltage element is treated as the invalid-value
                    // marker.
                    if (tempElement.ParamValue == 0xFFFF)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failure);
                        testObj.TestResultObject.UpdateTestDesc("Source output voltage is invalid", -1, false);
                    }
                    if (tempElement_vol.ParamValue == 0xff)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failure);
                        testObj.TestResultObject.UpdateTestDesc("Source output current is invalid", -1, false);                        
                    }
                }
            }
            catch (Exception Ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QuickChargeTests -> Validate_PPS_Status() " + Ex, DebLogIdentifier.General);
            }

            return retVal;
        }

        /// <summary>
        /// Converts a packet index from the current capture into a global protocol index. Example:
        /// ProtCapStartInd 120 and pktIndex 5 give 125.
        /// </summary>
        int GetCurrentProtIndex(int pktIndex)
        {
            return (m_TstrComm.ProtCapStartInd + pktIndex);
        }

        #region Qc_3_0
        /// <summary>
        /// Writes a contract-failure result and error text into the first selected test case with
        /// the given enum. The break stops at that entry, so a second selected entry with the same
        /// enum is left unchanged. Unselected entries are never touched.
        /// </summary>
        public void UpdateQCPDC_Fail(ComplianceTestEnum testEnum, ReturnStatus stat)
        {
            try
            {
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    if (testObj.IsSelected)
                    {
                        if (testObj.TestCaseEnum == testEnum)
                        {
                            testObj.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            testObj.TestResultObject.UpdateTestDesc(stat.GetError(), -1, false);
                            break;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> UpdateQCPDC_Fail()" + Ex);
            }
        }

        /// <summary>
        /// Resets every test case and builds bSlctlst with one ConfigTestSelection per selected
        /// case. The out list is created before the try, so callers always get a list, empty or
        /// partial if an exception is logged.
        /// </summary>
        public void UpdateQCSelectedCases(out List<ConfigTestSelection> bSlctlst)
        {
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                TestCaseDetails dat = null;
                ConfigTestSelection selection = null;
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    // Reset is called before the IsSelected check, so unselected cases are cleared
                    // too.
                    ModuleHelper.TestCaseList[i].Reset();
                    dat = ModuleHelper.TestCaseList[i];
                    if (dat.IsSelected)
                    {
                        #region Qc3_1

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_01_Vendor_ID_Check_1_And_0)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_01_Vendor_ID_Check_1_And_0, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_02_Command_Packets_Check)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_02_Command_Packets_Check, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_03_HVDCP_Operation_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_03_HVDCP_Operation_Test, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_04_Pull_Up_Down_Voltage_Check_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_04_Pull_Up_Down_Voltage_Check_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_05_Dp_Dn_6v_And_0_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_05_Dp_Dn_6v_And_0_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_06_Dp_Dn_3_3_And_0_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_06_Dp_Dn_3_3_And_0_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_07_Dp_Dn_0_And_6v_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_07_Dp_Dn_0_And_6v_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_08_Dp_Dn_0_And_3_3_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_08_Dp_Dn_0_And_3_3_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_Y_09_Dp_Dn_0_And_0_6v_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_Y_09_Dp_Dn_0_And_0_6v_Test, true);
                        }

                        #endregion

                        #region Qc4_0

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_01_PD2_0_Simulation)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_01_PD2_0_Simulation, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_02_QC2_0_BringUp)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_02_QC2_0_BringUp, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_22_SPR_APDO_MaxCalibration)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_22_SPR_APDO_MaxCalibration, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_23_EPR_APDO_MaxCalibration)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_23_EPR_APDO_MaxCalibration, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_03_QC2_0_VBusFlaoting)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_03_QC2_0_VBusFlaoting, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_21_VBUS_Holdup_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_21_VBUS_Holdup_Test, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_24_SPR_APDO_ClampCalibration)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_24_SPR_APDO_ClampCalibration, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_19_VCONN_Non_ICR_IOP_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_19_VCONN_Non_ICR_IOP_Test, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_20_VCONN_ICR_IOP_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_20_VCONN_ICR_IOP_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_25_VConn_OCP_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_25_VConn_OCP_Test, true);
                        }

                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_04_QC2_0_Short_On_VBus)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_04_QC2_0_Short_On_VBus, true);
                        }


                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_05_IOP22_Debounce_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_05_IOP22_Debounce_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_06_IOP22_OverCurrent_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_06_IOP22_OverCurrent_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_07_Vendor_Defined_Messages_Parsing)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_07_Vendor_Defined_Messages_Parsing, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_08_CC_Terminations_Measurement)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_08_CC_Terminations_Measurement, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_09_VIL_Measurement)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_09_VIL_Measurement, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_10_CC1_CC2_Capacitance_Check)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_10_CC1_CC2_Capacitance_Check, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_11_VBus_Stability_AND_Slew_Rate_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_11_VBus_Stability_AND_Slew_Rate_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_12_VBusPowering_AND_Slew_Rate_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_12_VBusPowering_AND_Slew_Rate_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_13_VConn_Source_Capabilities_Test)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_13_VConn_Source_Capabilities_Test, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_14_tCable_Value)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_14_tCable_Value, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_15_tCableMismatch_Value)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_15_tCableMismatch_Value, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_16_Non_ICR_Debounce_Timer)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_16_Non_ICR_Debounce_Timer, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_17_Inform_VDM_Response_Off_Override)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_17_Inform_VDM_Response_Off_Override, true);
                        }
                        if (dat.TestCaseEnum == ComplianceTestEnum.TC_ICR_P_18_Auto_Power_State_Change)
                        {
                            selection = new ConfigTestSelection(ComplianceTestEnum.TC_ICR_P_18_Auto_Power_State_Change, true);
                        }

                        #endregion


                        // An unmatched selected enum adds the previous selection again, or null if none
                        // matched yet.
                        bSlctlst.Add(selection);
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> UpdateQCSelectedCases()" + Ex);
            }
        }


        /// <summary>
        /// Returns 1 with the max, min and mean of ObjList. For an empty list Max throws
        /// InvalidOperationException, and a null list throws as well. In both cases all three
        /// outputs become 0 and the method returns 0, so the caller must check the return value to
        /// tell a real zero from failure.
        /// </summary>
        public int GetDataFromLIST(List<double> ObjList, out double MAX, out double MIN, out double Average)
        {
            try
            {
                MAX = ObjList.Max();
                MIN = ObjList.Min();
                Average = ObjList.Average();
                return 1;
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4-Factory-> GetDataFromLIST " + Ex, DebLogIdentifier.General);

                MAX = 0;
                MIN = 0;
                Average = 0;
                return 0;
            }
        }

        /// <summary>
        /// For each PDO in order, optionally loads Vbus first and then programs a request for it
        /// into both request register states, waiting 2 s per PDO. With applyMaxLoad false every
        /// request asks for 1.0 A. With it true the e-load is set just below the PDO's current and
        /// the request then asks for the PDO's full current. appliedLoad returns the last value
        /// used.
        /// </summary>
        private void Configure_SlewRatePDORequestMsgs(List<PsTestSelection> PDOlst, bool applyMaxLoad, double dSrcPDP, out double appliedLoad)
        {
            appliedLoad = 1.0;
            for (int i = 0; i < PDOlst.Count; i++)
            {
                if (applyMaxLoad)
                {
                    // Load for this PDO starts at its advertised current.
                    appliedLoad = PDOlst[i].Current;
                    if ((PowerSupplyType.APDO != PDOlst[i].supplytype))
                    {
                        if (PDOlst[i].m_PPS_PowerLimited)
                        {
                            if ((dSrcPDP) >= ((PDOlst[i].Voltage) * (PDOlst[i].Current)))
                            {
                                appliedLoad = Math.Floor((PDOlst[i].Voltage) / (dSrcPDP));
                            }
                        }
                        // For non-APDO PDOs the load is set 0.15 A below the chosen value.
                        // Example: a fixed 9 V / 3.0 A PDO that is not power limited is loaded at
                        // 2.85 A.
                        appliedLoad = appliedLoad - 0.15;
                    }
                    m_TstrComm.objTester.ConfigEload(1, ((appliedLoad)), true, 0, false, 95, VCONNLoading.VCONN_LoadingOff);
                    m_TstrComm.WaitFor(Utility.WAIT_TIME_100MS);
                    // Restored to the full PDO current after the e-load has been set, so the
                    // request below asks for the advertised current while the load stays lower.
                    appliedLoad = PDOlst[i].Current;
                }

                if (PowerSupplyType.APDO != PDOlst[i].supplytype)
                {
                    // PsIndex is zero-based and the request needs the one-based object position,
                    // hence the + 1. Example: PsIndex 2 requests object 3. The same request is
                    // written to both QqPtBlk6_State and Pd30_SinkReqCfg_State.
                    objTester.RequestPacketSetting(USbRegCode.QqPtBlk6_State, (uint)((PDOlst[i].PsIndex) + 1), (double)(appliedLoad),
                        (double)(appliedLoad), false, false, true, true, Request_Cfg_Type.NoConfig, true, false, false, false);
                    objTester.RequestPacketSetting(USbRegCode.Pd30_SinkReqCfg_State, (uint)((PDOlst[i].PsIndex) + 1), (double)(appliedLoad),
                        (double)(appliedLoad), false, false, true, true, Request_Cfg_Type.NoConfig, true, false, false, false);
                }
                else
                {
                    // APDOs use the PPS form, which also carries the PDO voltage.
                    objTester.RequestPacketSetting_PPS(USbRegCode.QqPtBlk6_State, (uint)((PDOlst[i].PsIndex) + 1), PDOlst[i].Voltage,
                        appliedLoad, false, true, Request_Cfg_Type.NoConfig, true, 1, false, false);
                    objTester.RequestPacketSetting_PPS(USbRegCode.Pd30_SinkReqCfg_State, (uint)((PDOlst[i].PsIndex) + 1), PDOlst[i].Voltage,
                        appliedLoad, false, true, Request_Cfg_Type.NoConfig, true, 1, false, false);
                }
                // Example: a four-PDO list takes 8 s of waits here, plus 100 ms per PDO when max
                // load is applied.
                m_TstrComm.WaitFor(2000);
            }
        }

        /// <summary>
        /// Builds a firmware group that, for each current percentage in IorVlst, first sets the
        /// e-load and then sends a request for the same current. It records each step in
        /// configuration under the percentage. Tester communication is off while the group is built
        /// and is switched back on by every exit path. On an exception an empty group is returned.
        /// </summary>
        private FwMsgGrp Configure_Current_Voltage(PsTestSelection PDOInd, List<double> IorVlst, ref Dictionary<double, VoltageAndCurrentConfig> configuration)
        {
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            objTester.IsTesterCommEn = false;


            try
            {
                int EloadIndex = 0;
                bool mismatch = false;
                // The capability-mismatch flag for every request in the group follows the port-A
                // mismatch setting.
                if (ModuleHelper.EnableCapMismatchPortA)
                    mismatch = true;
                for (int i = 0; i < IorVlst.Count; i++)
                {
                    FwMsgCfg cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    double tempCurrent = IorVlst[i];
                    // Load is a percentage of the PDO's current. Example: 3.0 A and 50 give 1.5 A.
                    // The returned value is stored as the step's e-load index.
                    EloadIndex = objTester.ConfigEload(1, ((PDOInd.Current) * ((tempCurrent) / 100.0)), true, 0, true, 100, VCONNLoading.VCONN_LoadingOff);

                    // The e-load step keeps the bytes ConfigEload just left in m_databuffer_PDC,
                    // with a 250 ms transmit timer and 300 ms receive timer.
                    cfg.TxTimer = 250;
                    cfg.RxExpTimer = 300;
                    cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(cfg);

                    cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    cfg.UpdateHeader(MsgType.SinkReqPDMsg, 1, 1);
                    cfg.TxTimer = 500;
                    cfg.RxExpTimer = 500;

                    objTester.RequestPacketSetting(BeltaRex.USbRegCode.Pd30_SinkReqCfg_State,
                        (uint)PDOInd.PsIndex + 1, ((PDOInd.Current) * ((double)(IorVlst[i]) / 100.0)),
                        ((PDOInd.Current) * ((double)(IorVlst[i]) / 100.0)), false, mismatch, true, false, Request_Cfg_Type.NoConfig, true);

                    byte[] data = objTester.m_databuffer_PDC;
                    // The request data object is assembled from the last four buffer bytes, last
                    // byte as the most significant. Example: trailing bytes 11 22 33 44 (hex) give
                    // 0x44332211.
                    uint request = (uint)(data[data.Length - 1] << 24 | data[data.Length - 2] << 16 | data[data.Length - 3] << 8 | data[data.Length - 4]);
                    cfg.UpdatePayload(new List<uint>() { request });
                    fwMsgGrp.msgList.Add(cfg);

                    // Keys are the percentages. A repeated percentage makes Dictionary.Add throw,
                    // and the catch then returns an empty group while the entries already added
                    // stay in configuration.
                    configuration.Add(IorVlst[i], new VoltageAndCurrentConfig(PDOInd.PsIndex + 1, PDOInd.Voltage, PDOInd.Current, EloadIndex));
                }

                objTester.IsTesterCommEn = true;
            }
            catch (Exception Ex)
            {
                objTester.IsTesterCommEn = true;
                fwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1 : Configure_Current() -> ", Ex);
            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrp;
        }

        /// <summary>
        /// Wraps the request held in arrByte as a request message with 1 s timers. Only the last
        /// four bytes are used, assembled as in the other builders. Fewer than four bytes throws
        /// IndexOutOfRangeException, which this method does not catch.
        /// </summary>
        public FwMsgCfg Get_APIDataBuffer_RequestMsg(byte[] arrByte)
        {
            FwMsgCfg cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
            cfg.UpdateHeader(MsgType.SinkReqPDMsg, 2, 1);

            byte[] data = arrByte;
            uint request = (uint)(data[data.Length - 1] << 24 | data[data.Length - 2] << 16 | data[data.Length - 3] << 8 | data[data.Length - 4]);
            cfg.UpdatePayload(new List<uint>() { request });
            cfg.RxExpTimer = Utility.WAIT_TIME_1000MS;
            cfg.TxTimer = Utility.WAIT_TIME_1000MS;
            return cfg;
        }

        /// <summary>
        /// Wraps the e-load command produced by ConfigEload into a message with 1.5 s timers. With
        /// OnOff false the load is set to 0 A. Either way CurrentDrawPercent is passed through and
        /// the buffer bytes left by that call are appended to the message.
        /// </summary>
        public FwMsgCfg Get_APIDataBuffer_LoadMsg(byte[] arrbyte, double SetCrr, int CurrentDrawPercent, bool OnOff)
        {
            uint Delay = Utility.WAIT_TIME_1500MS;
            List<int> EloadIndex = new List<int>();
            List<int> EloadPercent = new List<int>();
            EloadIndex = new List<int>();
            EloadPercent = new List<int>();
            FwMsgCfg cfg;
            cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            if (OnOff == true)
                EloadPercent.Add(objTester.ConfigEload(1, SetCrr, true, 0, false, CurrentDrawPercent, VCONNLoading.VCONN_LoadingOff));
            else
                EloadPercent.Add(objTester.ConfigEload(1, 0, true, 0, false, CurrentDrawPercent, VCONNLoading.VCONN_LoadingOff));
            cfg.RxExpTimer = Delay;
            cfg.TxTimer = Delay;
            cfg.MsgHdrPld.AddRange(arrbyte);

            return cfg;
        }

        /// <summary>
        /// Returns true when any PDO in the list has the given supply type, EPR by default. An
        /// empty list gives false. A null list throws, is logged, and also gives false.
        /// </summary>
        public bool CheckSourceCapSupportedByDUT(List<PsTestSelection> PDOList, PowerSupplyType PowerSupplyTypeOfDUT = PowerSupplyType.EPR)
        {
            bool retVal = false;
            try
            {
                for (int i = 0; i < PDOList.Count; i++)
                {
                    if (PDOList[i].supplytype == PowerSupplyTypeOfDUT) retVal = true;
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : CheckSourceCapSupportedByDUT() -> ", Ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds one firmware group that requests each entry of IorVlst and loads Vbus around it,
        /// and records every step in configuration. For APDOs the entries are voltages; for other
        /// PDOs they are percentages of the PDO current. Communication is off while building and is
        /// switched back on by every exit path. An exception yields an empty group, keeping
        /// whatever entries were already added to configuration.
        /// </summary>
        public FwMsgGrp Configure_VoltorCurrentAndConfigureLoad(PsTestSelection PDOInd, List<double> IorVlst, ref Dictionary<double, VoltageAndCurrentConfig> configuration)
        {
            List<int> EloadIndex = new List<int>();
            List<int> EloadIndexOff = new List<int>();
            int EloadPercUsed = 0;
            double VoltRequested = 0.0;
            double LoadRequested = 0.0;

            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgCfg cfg;
                uint Delay = Utility.WAIT_TIME_1500MS;
                int EloadPerc = 100;
                for (int i = 0; i < IorVlst.Count; i++)
                {
                    EloadIndex = new List<int>();
                    EloadIndexOff = new List<int>();
                    // APDO branch: the list entry is the requested voltage, and the load is fixed
                    // per PDO, not per entry.
                    if (PDOInd.supplytype == PowerSupplyType.APDO)
                    {
                        if (IorVlst[i] > 4)
                            EloadPerc = 100;
                        else
                            EloadPerc = 100;
                        VoltRequested = IorVlst[i];
                        // Example: a 5.0 A APDO gives 4.75 A; a 3.0 A APDO is not above 3 and
                        // gives 2.85 A.
                        if (PDOInd.Current > 3.0)
                            LoadRequested = PDOInd.Current * 0.95;
                        else
                            LoadRequested = PDOInd.Current - 0.15;
                        // For the first five entries (indices 0 to 4) the request is generated
                        // here, before this entry's load steps.
                        if (i <= 4)
                            objTester.RequestPacketSetting_PPS(USbRegCode.Pd30_SinkReqCfg_State, (uint)(PDOInd.PsIndex + 1), IorVlst[i], PDOInd.Current, false, true);
                    }
                    else
                    {
                        // Non-APDO request for the percentage of the PDO current. Example: 3.0 A
                        // at 75 gives 2.25 A.
                        if (i <= 4)
                            objTester.RequestPacketSetting(BeltaRex.USbRegCode.Pd30_SinkReqCfg_State,
                                (uint)PDOInd.PsIndex + 1, ((PDOInd.Current) * ((double)(IorVlst[i]) / 100.0)),
                                ((PDOInd.Current) * ((double)(IorVlst[i]) / 100.0)), false, false, true, false, isCapMissmatch: false);
                    }

                    if (i <= 4)
                    {
                        // The request just generated is captured from m_databuffer_PDC into a
                        // message with 1 s timers.
                        cfg = Get_APIDataBuffer_RequestMsg(objTester.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(cfg);
                    }

                    if (PDOInd.supplytype == PowerSupplyType.APDO)
                    {
                        // APDO first pass: a load-on step, then a load-off step, for this voltage.
                        cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        EloadIndexOff.Add(objTester.ConfigEload(1, LoadRequested, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff));
                        cfg.RxExpTimer = Delay; cfg.TxTimer = Delay;
                        cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(cfg);

                        cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        EloadIndexOff.Add(objTester.ConfigEload(1, 0.0, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff));
                        cfg.RxExpTimer = Delay; cfg.TxTimer = Delay;
                        cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(cfg);

                        // The list passed here holds the on step's index first and the off step's
                        // index second. The entry is keyed by voltage, so a voltage repeated in
                        // IorVlst throws on Add.
                        configuration.Add(VoltRequested, new VoltageAndCurrentConfig(PDOInd.PsIndex + 1, VoltRequested, PDOInd.Current, EloadIndexOff, true));

                        // From the sixth entry on, the request is appended after the load steps
                        // instead of before them.
                        if (i > 4)
                        {
                            objTester.RequestPacketSetting_PPS(USbRegCode.Pd30_SinkReqCfg_State, (uint)(PDOInd.PsIndex + 1), IorVlst[i], PDOInd.Current, false, true);
                            cfg = Get_APIDataBuffer_RequestMsg(objTester.m_databuffer_PDC);
                            fwMsgGrp.msgList.Add(cfg);
                        }
                    }
                    else
                    {
                        // Fixed load for this percentage, rounded to 0.01 A. Example: 3.0 A at 33
                        // gives 0.99 A.
                        LoadRequested = Math.Round((PDOInd.Current) * ((IorVlst[i]) / 100.0), 2);
                        cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        EloadPercUsed = objTester.ConfigEload(1, LoadRequested, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff);
                        cfg.RxExpTimer = Delay; cfg.TxTimer = Delay;
                        cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(cfg);
                        // Keyed by percentage, storing the PDO voltage, the rounded load and the
                        // value ConfigEload returned.
                        configuration.Add(IorVlst[i], new VoltageAndCurrentConfig(PDOInd.PsIndex + 1, PDOInd.Voltage, LoadRequested, EloadPercUsed));

                        if (i > 4)
                        {
                            objTester.RequestPacketSetting(BeltaRex.USbRegCode.Pd30_SinkReqCfg_State,
                                (uint)PDOInd.PsIndex + 1, ((PDOInd.Current) * ((IorVlst[i]) / 100.0)),
                                ((PDOInd.Current) * ((IorVlst[i]) / 100.0)), false, false, true, false, isCapMissmatch: false);
                            cfg = Get_APIDataBuffer_RequestMsg(objTester.m_databuffer_PDC);
                            fwMsgGrp.msgList.Add(cfg);
                        }
                    }
                }

                // Second APDO pass: after one load-on step, every voltage is requested again,
                // followed by a load-off step and a load-on step.
                if (PDOInd.supplytype == PowerSupplyType.APDO)
                {
                    cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objTester.ConfigEload(1, LoadRequested, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff);
                    cfg.TxTimer = Delay; cfg.RxExpTimer = Delay;
                    cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(cfg);
                    for (int i = 0; i < IorVlst.Count; i++)
                    {
                        // Example: an entry of 3.3 uses 90, and 5.0 uses 100.
                        if (IorVlst[i] > 4) EloadPerc = 100;
                        else EloadPerc = 90;

                        EloadIndex = new List<int>();
                        EloadIndexOff = new List<int>();
                        VoltRequested = IorVlst[i];
                        cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        cfg.UpdateHeader(MsgType.SinkReqPDMsg, 2, 1);
                        objTester.RequestPacketSetting_PPS(USbRegCode.Pd30_SinkReqCfg_State, (uint)(PDOInd.PsIndex + 1), IorVlst[i], PDOInd.Current, false, true);

                        byte[] data = objTester.m_databuffer_PDC;
                        // Same packing as elsewhere: the last four buffer bytes, last one most
                        // significant.
                        uint request = (uint)(data[data.Length - 1] << 24 | data[data.Length - 2] << 16 | data[data.Length - 3] << 8 | data[data.Length - 4]);
                        cfg.UpdatePayload(new List<uint>() { request });
                        cfg.RxExpTimer = Utility.WAIT_TIME_1000MS;
                        cfg.TxTimer = Utility.WAIT_TIME_1000MS;
                        fwMsgGrp.msgList.Add(cfg);

                        if (PDOInd.supplytype == PowerSupplyType.APDO)
                        {
                            cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                            EloadIndex.Add(objTester.ConfigEload(1, 0.0, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff));
                            cfg.RxExpTimer = Delay; cfg.TxTimer = Delay;
                            cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                            fwMsgGrp.msgList.Add(cfg);

                            cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                            EloadIndex.Add(objTester.ConfigEload(1, LoadRequested, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff));
                            cfg.RxExpTimer = Delay; cfg.TxTimer = Delay;
                            cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                            fwMsgGrp.msgList.Add(cfg);
                        }
                        // Overwrites the off-then-on index pair of the entry made in the first
                        // pass. The key must already exist, or the indexer throws and the whole
                        // group is discarded by the catch. ValidateAPDOConfig_WithCableDropCheck
                        // reads [0] as the off step and [1] as the on step.
                        configuration[VoltRequested].EloadOffOnSeqIndex = EloadIndex;
                    }
                }

                // The group always ends with a 0 A load step. It uses whatever EloadPerc the loops
                // left: 100 for fixed PDOs, and for APDOs the value set for the last voltage.
                cfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.ConfigEload(1, 0.0, true, 0, false, EloadPerc, VCONNLoading.VCONN_LoadingOff);
                cfg.RxExpTimer = Delay; cfg.TxTimer = Delay;
                cfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(cfg);
                objTester.IsTesterCommEn = true;
            }
            catch (Exception Ex)
            {
                objTester.IsTesterCommEn = true;
                fwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : Configure_VoltorCurrent() -> ", Ex);
            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrp;
        }

        /// <summary>
        /// Adds one sub-test to pdoTest judging the OMF flag in the PPS_Status after
        /// lastPpsStatusMsgIndex against whether the measured current exceeded the maximum. Nothing
        /// is added when the Revision/Status to PPS_Status sequence is not found or an exception
        /// occurs.
        /// </summary>
        void ValidatePpsStatusMessage(PDTestResult testObj, int lastPpsStatusMsgIndex, double dCrntMax, double vBusI, PDTestResult pdoTest)
        {
            try
            {
                // Check PPS Status Min Max Values
                PDSecTest secTest = new PDSecTest(testObj.TestName, "", TestResult.Not_Executed);
                ValidateMsgSeq valQcEntrySeq = new ValidateMsgSeq(MsgType.Sec_Revision_Status, true, lastPpsStatusMsgIndex, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                ValidateMsgSeq valQcExitSeq = new ValidateMsgSeq(MsgType.Sec_PPS_Status, false, lastPpsStatusMsgIndex, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, m_TstrComm.m_StrmSrv.GetCCLineMsg, valQcEntrySeq, valQcExitSeq, false, false, false, false) == true)
                {
                    PDMessage pdmsg_PpsStatus = objHelper.Get_PDMessage(m_TstrComm.m_StrmSrv.GetCCLineMsg, valQcExitSeq, SOP_TYPE.SOP, valQcEntrySeq, 0);
                    PDOElement tempElement_StatusBits = null;
                    UsbPDHelper.TryGetPayloadMsgElement(pdmsg_PpsStatus.PdoList, PDOEnum.SEC_MSG_Status_StatusBits, out tempElement_StatusBits);
                    Boolean IncreasedLoadToMax = false;
                    Boolean OMF_status = false;
                    double Threshold = 0.25;
                    // Overcurrent means more than 0.25 A above the maximum. Example: dCrntMax 3.0
                    // with vBusI 3.3 counts, and 3.2 does not.
                    if (vBusI > (dCrntMax + Threshold))
                        IncreasedLoadToMax = true;
                    // OMF is read as the bit with mask 8 in the status-bits field.
                    if (((tempElement_StatusBits.ParamValue) & 8u) != 0)
                        OMF_status = true;

                    // Pass when the flag matches the condition: set with overcurrent, clear
                    // without it. Either mismatch is a Failure, and the description points at the
                    // PPS_Status with its one-based index.
                    if (IncreasedLoadToMax && OMF_status)
                    {
                        secTest.UpdateTestResult(TestResult.Pass);
                        secTest.UpdateTestDesc("DUT has set OMF flag in PPS status response", pdmsg_PpsStatus.MsgInd + 1);
                    }
                    else if (IncreasedLoadToMax && !OMF_status)
                    {
                        secTest.UpdateTestResult(TestResult.Failure);
                        secTest.UpdateTestDesc("DUT has reset OMF flag in PPS status response after drawing more than max advertised current", pdmsg_PpsStatus.MsgInd + 1);
                    }
                    else if (!IncreasedLoadToMax && OMF_status)
                    {
                        secTest.UpdateTestResult(TestResult.Failure);
                        secTest.UpdateTestDesc("DUT has set OMF flag in PPS status response before drawing more than max advertised current", pdmsg_PpsStatus.MsgInd + 1);

                    }
                    else if (!IncreasedLoadToMax && !OMF_status)
                    {
                        secTest.UpdateTestResult(TestResult.Pass);
                        secTest.UpdateTestDesc("DUT has reset OMF flag in PPS status response", pdmsg_PpsStatus.MsgInd + 1);
                    }
                    pdoTest.AddSecTest(secTest);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> ValidatePpsStatusMessage()" + Ex);
            }
        }

        /// <summary>
        /// Measures the gap from the end of Accept to the start of PS_RDY and grades it. The upper
        /// limit depends on the size of the requested voltage step and the lower limit is 15 ms.
        /// The returned sub-test is created as Pass and carries the two packet times; a description
        /// is added only for failure or warning.
        /// </summary>
        PDSecTest ValidateAccPsrdyTiming(PDMessage accmsg, PDMessage psrdymsg, PDMessage reqmsg, VoltageAndCurrentConfig ReqVoltage, PsTestSelection pdoselected)
        {
            List<PDMessage> TempCCLines = new List<PDMessage>();
            TempCCLines = m_TstrComm.m_StrmSrv.GetCCLineMsg;
            PDSecTest secTest = new PDSecTest("APDO PSRDY Timing", "", TestResult.Pass);
            secTest.MapPacketDetails(accmsg, secTest);
            try
            {
                double tPpsSrcTransUpperLimit = 0;
                tPpsSrcTransUpperLimit = Get_tPpsSrcTransUpperLimit(reqmsg, TempCCLines, ReqVoltage);
                double tPpsSrcTransLowerLimit = 15.00 / 1000;  // msecs
                // Example: Accept ending at 10.200 s and PS_RDY starting at 10.210 s give 0.010 s,
                // below the 0.015 s lower limit.
                double Transitiontime = System.Math.Round(psrdymsg.dStartTime - accmsg.dStopTime, 3);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "accmsg :" + accmsg.dStopTime + ", psrdymsg :" + psrdymsg.dStartTime + ", transitionTime :" + Transitiontime, DebLogIdentifier.General);
                secTest.StartTime = accmsg.dStopTime;
                secTest.StopTime = psrdymsg.dStartTime;
                // A transition slower than the upper limit fails; a Pass or Warning set below does
                // not replace that failure.
                if (tPpsSrcTransUpperLimit < Transitiontime)
                    secTest.UpdateTestResult(TestResult.Failure);
                if (tPpsSrcTransLowerLimit > Transitiontime)
                {
                    // Too fast a transition is only a Warning under Reg certification and passes
                    // otherwise.
                    if (ModuleHelper.CurrentCertification == MoiCertification.Reg)
                        secTest.UpdateTestResult(TestResult.Warning);
                    else
                        secTest.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    secTest.UpdateTestResult(TestResult.Pass);
                }
                if (secTest.GetTestResult() == TestResult.Failure || secTest.GetTestResult() == TestResult.Failure)
                {
                    // The failure text gives the measured gap and the allowed range in seconds,
                    // followed by the raw packet times.
                    secTest.UpdateTestDesc(secTest.TestName + ",Time interval between Accept and PS_RDY message measured to be " + Transitiontime.ToString("0.####") + "s ,Expected limit" + tPpsSrcTransLowerLimit.ToString("0.####") + "~" + tPpsSrcTransUpperLimit.ToString("0.####") + "s");
                    secTest.UpdateTestDesc("Timing for fail case : Accept: " + accmsg.dStopTime + "s, PS_Rdy: " + psrdymsg.dStartTime + "s, Time diff :" + Transitiontime + "s");
                }
                else if (secTest.GetTestResult() == TestResult.Warning)
                {
                    secTest.UpdateTestDesc("[WARNING] : " + secTest.TestName + ",Time interval between Accept: " + accmsg.dStopTime + "s and PS_RDY: " + psrdymsg.dStartTime + "s message measured to be " + Transitiontime.ToString("0.####") + "s");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> ValidateAccPsrdyTiming()" + e, DebLogIdentifier.General);
            }
            return secTest;
        }

        /// <summary>
        /// Chooses the allowed PPS transition time from the previous request in the capture. A
        /// voltage step larger than vPpsSmallStep_Max gets the large limit and a smaller step the
        /// small limit. A previous request value of 0 gets tPSTransition_max_ms converted to
        /// seconds. When no earlier request is found, or on an exception, the large limit is
        /// returned.
        /// </summary>
        double Get_tPpsSrcTransUpperLimit(PDMessage reqmsg, List<PDMessage> msglist, VoltageAndCurrentConfig ReqVoltage)
        {
            double tPpsSrcTransUpperLimit = PDSpecLimits.tPpsSrcTransLarge;
            try
            {
                PDOElement PpsSrcOutput = null;
                // The backward walk starts just before the request's own position. It relies on
                // MsgInd matching the message's position in msglist.
                int CurrentMsgIndex = reqmsg.MsgInd - 1;
                while (CurrentMsgIndex >= 0)
                {
                    // Only requests sent by the tester count, and the nearest one wins because of
                    // the break below.
                    if (msglist[CurrentMsgIndex].msgType == MsgType.SinkReqPDMsg && msglist[CurrentMsgIndex].IsTesterMsg == true)
                    {
                        PDMessage SrcReqMessage;
                        int objectPos = msglist[CurrentMsgIndex].PdoList.Count - 1;
                        SrcReqMessage = msglist[CurrentMsgIndex];
                        // Uses the rdo_Capabilities element of the last data object of that
                        // earlier request as its value.
                        PpsSrcOutput = SrcReqMessage.PdoList[objectPos].GetPDOElement(PDOEnum.rdo_Capabilities, "");
                        double MaxVoltage = Math.Max(ReqVoltage.RequestedVoltage, PpsSrcOutput.DecValue);
                        double MinVoltage = Math.Min(ReqVoltage.RequestedVoltage, PpsSrcOutput.DecValue);
                        // Example: an earlier value of 5.0 and a requested 5.2 give a 0.2
                        // difference, which is then compared with vPpsSmallStep_Max.
                        double Diffvoltage = MaxVoltage - MinVoltage;
                        if (PpsSrcOutput.DecValue > 0)
                        {
                            if (Diffvoltage > PDSpecLimits.vPpsSmallStep_Max)
                            {
                                tPpsSrcTransUpperLimit = PDSpecLimits.tPpsSrcTransLarge;
                            }
                            else if (Diffvoltage <= PDSpecLimits.vPpsSmallStep_Max)
                            {
                                tPpsSrcTransUpperLimit = PDSpecLimits.tPpsSrcTransSmall;
                            }
                        }
                        else
                        {
                            // The limit constant is in milliseconds, and the other limits here are
                            // compared in seconds, hence the division by 1000.
                            tPpsSrcTransUpperLimit = PDSpecLimits.tPSTransition_max_ms / 1000;
                        }
                        break;
                    }
                    else
                    {
                        CurrentMsgIndex--;
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> Get_tPpsSrcTransUpperLimit()" + Ex, DebLogIdentifier.General);
            }
            return tPpsSrcTransUpperLimit;
        }

        /// <summary>
        /// Builds a reference string with the global protocol index. Example: ProtCapStartInd 100
        /// and msgInd 7 give "Refer protocol index107", with no space before the number.
        /// </summary>
        string GetProtocolIndReferDesc(int msgInd)
        {
            return ("Refer protocol index" + (m_TstrComm.ProtCapStartInd + msgInd).ToString());
        }

        /// <summary>
        /// Applies the cable-drop rule for an APDO step. When the load current went up and Vbus
        /// also went up, the step counts as cable-drop compensation and fails. Otherwise it passes,
        /// including when the current stayed the same or fell.
        /// </summary>
        public void VerifyCableDropCheckForAPDO(PDSecTest testobj,
                double Volt, double PrevCurrent, double presentCrnt,
                double beforeInc_V, double AfterInc_V)
        {
            PDSecTest secCurrentCheck = new PDSecTest("Cable Drop Check", "Check the cable drop compensation", TestResult.Pass);
           
            if (PrevCurrent < presentCrnt)
            {
                if (AfterInc_V > beforeInc_V)
                {
                    secCurrentCheck.UpdateTestResult(TestResult.Failure);
                    secCurrentCheck.UpdateTestDesc("DUT violated QC4 specification" +
                            " by enabling Cable drop compensation: [" + Math.Round(presentCrnt, 3).ToString() + "A] Vbus before loading current  : " +
                             Math.Round(beforeInc_V, 3).ToString() +
                            "V, Vbus after loading current: " + Math.Round(AfterInc_V, 3).ToString() + " V "
                            );
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Status :: FAIL", DebLogIdentifier.General);
                }
                else
                {
                    secCurrentCheck.UpdateTestResult(TestResult.Pass);
                }
            }
            else
            {
                secCurrentCheck.UpdateTestResult(TestResult.Pass);
            }
        }

        /// <summary>
        /// Verify Voltage between Min & Max values & Max Current Check between defined range
        /// </summary>
        public ReturnStatus Verify_VBUSlimits(PDSecTest testobj, double Volt, double prevCrnt, double presentCrnt,
                double beforeInc_V, double AfterInc_V, double previsousCurrent, double presentCurrent, double timeStamp)
        {
            // Two sub-tests with nearly identical variable names: secCurrentCheck is the
            // cable-drop test and SecCurrentCheck the voltage-tolerance test. The tolerance test
            // is added to testobj first, then the cable-drop test. Any exception skips both
            // additions. The returned status is always a new ReturnStatus(false).
            PDSecTest secCurrentCheck = new PDSecTest("Cable Drop Check", "Check the cable drop compensation", TestResult.Pass);
            PDSecTest SecCurrentCheck = new PDSecTest("Voltage Tolerance Check", "", TestResult.Pass);
            ReturnStatus retSta = new ReturnStatus(false);
            try
            {
                Boolean skipMinCurrentValidation = false;
                // Decided before GetToleranceValues runs, because that call replaces a zero
                // current with 0.1 and the zero could no longer be seen afterwards.
                if (presentCrnt == 0.0)
                {
                    skipMinCurrentValidation = true;
                }
                double previousvoltMinLimit;
                double previousvoltMaxLimit;
                double prevCurretMinLimit;
                double PresentCurrentMinLimit;
                double PresentCurrentaxLimit;
                // prevCrnt and presentCrnt are passed by ref. Example: a requested current of 0.0
                // comes back as 0.1, and both later checks and their descriptions receive 0.1.
                GetToleranceValues(Volt, ref prevCrnt, ref presentCrnt, out previousvoltMinLimit,
                    out previousvoltMaxLimit, out prevCurretMinLimit,
                    out PresentCurrentMinLimit, out PresentCurrentaxLimit);
                SecondaryVbusCheck(presentCrnt, beforeInc_V, AfterInc_V, previsousCurrent, presentCurrent,
                    timeStamp, SecCurrentCheck, previousvoltMinLimit, previousvoltMaxLimit, prevCurretMinLimit,
                    PresentCurrentMinLimit, PresentCurrentaxLimit, skipMinCurrentValidation);

                SecondaryCableCompensationCheck(prevCrnt, presentCrnt, beforeInc_V, AfterInc_V, timeStamp, secCurrentCheck);
                testobj.AddTest(SecCurrentCheck);
                testobj.AddTest(secCurrentCheck);
            }
            catch (Exception)
            {

            }
            return retSta;
        }

        /// <summary>
        /// Computes the voltage window and the current limits for one load step. The voltage window
        /// is 5 % below to 10 % above Volt. Example: 9 V gives 8.55 to 9.9 V. The current limits
        /// come from GetLoadCurrentMinMaxLimit with a 0.15 margin, which replaces the plain ±0.15 A
        /// values computed first.
        /// </summary>
        private static void GetToleranceValues(double Volt, ref double prevCrnt, ref double presentCrnt,
            out double previousvoltMinLimit, out double previousvoltMaxLimit, out double prevCurretMinLimit,
            out double PresentCurrentMinLimit, out double PresentCurrentaxLimit)
        {
            // A zero current becomes 0.1 A before any limit is derived. This change is written
            // back to the caller through ref.
            if (prevCrnt == 0.0) prevCrnt = 0.1;
            if (presentCrnt == 0.0) presentCrnt = 0.1;
            double minVolLimit = 0.05;
            double maxVolLimit = 0.1;
            double minCurLimit = 0.15;
            previousvoltMinLimit = Volt * (1 - minVolLimit);
            previousvoltMaxLimit = Volt * (1 + maxVolLimit);

            prevCurretMinLimit = prevCrnt - minCurLimit;
            double prevCurretMaxLimit = prevCrnt + minCurLimit;
            ModuleHelper.GetLoadCurrentMinMaxLimit(prevCrnt, minCurLimit,
                out prevCurretMinLimit, out prevCurretMaxLimit);

            PresentCurrentMinLimit = presentCrnt - minCurLimit;
            PresentCurrentaxLimit = presentCrnt + minCurLimit;

            ModuleHelper.GetLoadCurrentMinMaxLimit(presentCrnt, minCurLimit, out PresentCurrentMinLimit, out PresentCurrentaxLimit);

        }

        /// <summary>
        /// Grades one load step. If the measured current lies strictly inside its limits (the lower
        /// limit is waived when skipMinCurrentValidation is set), both Vbus readings, before and
        /// after loading, must fall inside the voltage window. If the current is outside its
        /// limits, the step is an Exception because the tester did not reach the set current. Start
        /// and stop times are both set to timeStamp.
        /// </summary>
        private void SecondaryVbusCheck(double presentCrnt, double beforeInc_V, double AfterInc_V,
            double previsousCurrent, double presentCurrent, double timeStamp, PDSecTest SecCurrentCheck,
            double previousvoltMinLimit, double previousvoltMaxLimit, double prevCurretMinLimit,
            double PresentCurrentMinLimit, double PresentCurrentaxLimit, bool skipMinCurrentValidation)
        {
            try
            {
                // Strict comparisons: a current exactly on a limit counts as out of range.
                bool Istest1Pass = presentCurrent > PresentCurrentMinLimit;
                if (skipMinCurrentValidation)
                    Istest1Pass = true;
                bool Istest2Pass = presentCurrent < PresentCurrentaxLimit;

                if (Istest1Pass && Istest2Pass)
                {
                    // Voltage must be in between VILIMIT and VIHLIMIT after and before loading current.

                    if (beforeInc_V < previousvoltMinLimit || beforeInc_V > previousvoltMaxLimit ||
                        AfterInc_V < previousvoltMinLimit || AfterInc_V > previousvoltMaxLimit)
                    {
                        SecCurrentCheck.UpdateTestResult(TestResult.Failure);
                        SecCurrentCheck.UpdateTestDesc("Voltage is not within the Limit- Vbus before loading current [" + Math.Round(beforeInc_V, 3).ToString() +
                            "]V and Vbus After loading current [" + Math.Round(AfterInc_V, 3).ToString() +
                            "]v, but Voltage Limit: [ " + Math.Round(previousvoltMinLimit, 3).ToString() + " ~ " + Math.Round(previousvoltMaxLimit, 3).ToString() + "]V");
                    }
                    else
                    {
                        SecCurrentCheck.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // The raw currents and limits are logged to help judge whether the tester or
                    // the setup missed the load.
                    string DebugMsg = "";
                    DebugMsg += string.Format("previsousCurrent : {0} ,", previsousCurrent);
                    DebugMsg += string.Format(" prevCurretMinLimit : {0} , ", prevCurretMinLimit);
                    DebugMsg += string.Format("presentCurrent : {0} , ", presentCurrent);
                    DebugMsg += string.Format("PresentCurrentMinLimit : {0} , ", PresentCurrentMinLimit);
                    DebugMsg += string.Format("PresentCurrentaxLimit : {0}", PresentCurrentaxLimit);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DebugMsg);

                    SecCurrentCheck.UpdateTestResult(TestResult.Exception);
                    SecCurrentCheck.UpdateTestDesc("Tester was not able to set the required current [" + Math.Round(presentCrnt,
                        3).ToString() + "A], verify setup and re-run if required.");
                }
                SecCurrentCheck.StartTime = timeStamp;
                SecCurrentCheck.StopTime = timeStamp;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}",
               System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()));

            }
        }

        /// <summary>
        /// Same rule as VerifyCableDropCheckForAPDO, with the time added to the description and to
        /// the sub-test. Example: current raised from 1.0 to 2.0 A and Vbus going from 9.00 to 9.05
        /// V is a Failure. Vbus going from 9.00 to 8.95 V passes.
        /// </summary>
        private static void SecondaryCableCompensationCheck(double prevCrnt, double presentCrnt,
            double beforeInc_V, double AfterInc_V, double timeStamp, PDSecTest SecCableDropCheck)
        {
            if (prevCrnt < presentCrnt)
            {
                if (AfterInc_V > beforeInc_V)
                {
                    SecCableDropCheck.UpdateTestResult(TestResult.Failure);
                    SecCableDropCheck.UpdateTestDesc("DUT violated QC4 specification" +
                            " by enabling Cable drop compensation: [" + Math.Round(presentCrnt, 3).ToString() + "A] Vbus before loading current  : " +
                             Math.Round(beforeInc_V, 3).ToString() +
                            "V, Vbus after loading current: " + Math.Round(AfterInc_V, 3).ToString() + " V" +
                             " at time " + timeStamp.ToString() + "s"
                            );
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Status :: FAIL", DebLogIdentifier.General);
                }
                else
                {
                    SecCableDropCheck.UpdateTestResult(TestResult.Pass);
                }
            }
            else
            {
                SecCableDropCheck.UpdateTestResult(TestResult.Pass);
            }
            SecCableDropCheck.StartTime = timeStamp;
            SecCableDropCheck.StopTime = timeStamp;
        }

        /// <summary>
        /// Reads one LSADC channel and returns the value of the last returned entry for that
        /// channel, or 0 when none is returned.
        /// </summary>
        double GetCurrentChannelValue(LSADC_Channel lsadcChanne)
        {
            double getCurrentLoad = 0;
            List<LSADC_DataRead> datapacket = objTester.ReadLSADCregisters(new List<LSADC_Channel>() { lsadcChanne });
            for (int i = 0; i < datapacket.Count; i++)
            {

                if (datapacket[i].m_Channel == lsadcChanne)
                    getCurrentLoad = datapacket[i].dValue;
            }
            return getCurrentLoad;
        }


        /// <summary>
        /// Returns the highest voltage among the PDOs of the first Source_Capabilities, with its
        /// one-based position in iPDOInd. The strict comparison keeps the first PDO when voltages
        /// tie. With no PDOs, or on any exception, the result is 0 with iPDOInd 1.
        /// </summary>
        public double GetMaxVoltageCapa(List<PDMessage> msgList, out int iPDOInd)
        {
            double MaxVolt = 0;
            iPDOInd = 1;
            try
            {
                ValidateMsgSeq ref_MsgSequence = new ValidateMsgSeq(MsgType.PD_SRC_CAP, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                PDMessage PDMSG = objHelper.Get_PDMessage(msgList, ref_MsgSequence, SOP_TYPE.SOP);
                List<PsTestSelection> SrcPDOValList = ModuleHelper.GetOnlyPDOs(PDMSG, true, false);
                for (int i = 0; i < SrcPDOValList.Count; i++)
                {
                    if ((SrcPDOValList[i].Voltage) > MaxVolt)
                    {
                        MaxVolt = SrcPDOValList[i].Voltage;
                        iPDOInd = (i + 1);
                    }
                    if ((SrcPDOValList[i].Voltage) > MaxVolt)
                    {
                        MaxVolt = SrcPDOValList[i].Voltage;
                        iPDOInd = (i + 1);
                    }
                }
            }
            catch (Exception)
            { }

            return MaxVolt;
        }

        /// <summary>
        /// Optionally requests the highest fixed PDO and loads it, then sends five rounds of
        /// case-temperature, connector-temperature and voltage VDM queries. Responses are only left
        /// in the capture; they are not validated here. Any exception marks the test as Failure.
        /// </summary>
        public void LoadCurrentAndRequestVdms(PDTestResult testObj, List<PsTestSelection> PDOlst, int waitTimeSeconds, bool sendRequest = false, double PercentageOfCurrentToLoad = 1.0)
        {
            try
            {
                if (sendRequest)
                {
                    int HighestPdoIndex = 0;
                    // Picks the last fixed PDO whose voltage is higher than the entry before it.
                    // Example: fixed voltages 5, 9, 12, 9 select index 2 (12 V), because 9 is not
                    // above 12. Index 0 is never compared and is only the default.
                    for (int i = 1; i < PDOlst.Count; i++)
                    {
                        if (PDOlst[i].supplytype == PowerSupplyType.FIXED)
                        {
                            if ((PDOlst[i].Voltage > PDOlst[i - 1].Voltage))
                            {
                                HighestPdoIndex = i;
                                // Set only when a rise is found. If none is found, HighestPdoIndex
                                // stays 0 and m_CurrentConfiguredPdo keeps whatever an earlier
                                // call left in it.
                                m_CurrentConfiguredPdo = PDOlst[i];
                            }
                        }
                    }


                    double Current = PDOlst[HighestPdoIndex].Current;
                    // Example: 3.0 A at the default factor 1.0 loads 3.0 A; at 0.95 it loads 2.85
                    // A.
                    double ToLoadCurrent = PDOlst[HighestPdoIndex].Current * PercentageOfCurrentToLoad;
                    int pdoIndex = PDOlst[HighestPdoIndex].PsIndex + 1;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "LoadCurrentAndRequestVdms- PDO Validation during Load - Requested PDO Index:" + pdoIndex);

                    // Capture size before sending, so the sequence search below looks only at
                    // messages that come after this request.
                    int lastPkt = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Req -->>  " + pdoIndex + " , " + Current + " , " + Current);
                    // The request asks for the PDO's full current in both register states. The
                    // load is applied only after the request sequence has been confirmed.
                    m_TstrComm.objTester.RequestPacketSetting(USbRegCode.QqPtBlk6_State, (uint)pdoIndex, Current, Current, false, false, true, true);
                    m_TstrComm.objTester.RequestPacketSetting(USbRegCode.Pd30_SinkReqCfg_State, (uint)pdoIndex, Current, Current, false, false, true, true);
                    m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                    m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                    PDMessage SrcReqMessage = null;
                    PDMessage PpsAccMessage = null;
                    PDMessage PpsPsrdyMessage = null;
                    ReturnStatus ret = PpsHelper.GetRequestPacketSequence(pdoIndex, Current, 0, out SrcReqMessage, out PpsAccMessage, out PpsPsrdyMessage, 0, lastPkt, 1);
                    if (ret.Status)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                        // The load goes on only when request, Accept and PS_RDY were all found
                        // after lastPkt.
                        m_TstrComm.objTester.ConfigEload(1, ToLoadCurrent, true, 0, false, 95, VCONNLoading.VCONN_LoadingOff);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Failure);
                        testObj.UpdateTestDesc("Request message sequence error. Verify protocol capture and confirm the failure", -1, false);
                    }
                }
                waitTimeSeconds = 5;
                if (waitTimeSeconds / 60 > 1)
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Drawing maximum current for " + (waitTimeSeconds / 60).ToString() + " minutes to raise dut's temprature !", waitTimeSeconds));
                else
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Drawing maximum current for " + waitTimeSeconds.ToString() + " seconds to raise dut's temprature !", waitTimeSeconds));

                // Fifteen queries with a 2 s wait each keep the load on for about 30 s while the
                // DUT reports temperatures and voltage.
                ConfigureVdmMessages(VDM_CMD_QC.GetTempCase, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetTempConnector, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 2000);

                ConfigureVdmMessages(VDM_CMD_QC.GetTempCase, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetTempConnector, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 2000);

                ConfigureVdmMessages(VDM_CMD_QC.GetTempCase, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetTempConnector, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 2000);

                ConfigureVdmMessages(VDM_CMD_QC.GetTempCase, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetTempConnector, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 2000);

                ConfigureVdmMessages(VDM_CMD_QC.GetTempCase, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetTempConnector, 2000);
                ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 2000);
            }
            catch (Exception Ex)
            {
                testObj.UpdateTestResult(TestResult.Failure);
                testObj.UpdateTestDesc("Unknown error occured while Tester trying to load the VBUS current, verify the test capture and confirm the failure", -1, false);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : LoadCurrentAndRequestVdms() -> ", Ex);
            }
        }

        /// <summary>
        /// For each fixed PDO: requests it at full current, reads the reported voltage at the
        /// connector unloaded, applies 95 % of the PDO current, reads the voltage again, and checks
        /// the loaded reading against limits derived from the unloaded one. One sub-test per fixed
        /// PDO is added to testObj, and the load is removed before the next PDO.
        /// </summary>
        public void Validate_VDM_VoltageAtConnector_AllFixedPDOs_IOP(PDTestResult testObj, List<PsTestSelection> PDOlst)
        {
            try
            {
                double CurrentVoltage_before_Loadcurrent = 0.0;
                double CurrentVoltage_after_Loadcurrent = 0.0;
                PDMessage EloadPktLclFixed = null;
                int HighestPdoIndex = 0;
                
                for (int i = 0; i < PDOlst.Count; i++)
                {
                    if (PDOlst[i].supplytype == PowerSupplyType.FIXED)
                    {
                        // The index is simply the current fixed PDO; every fixed PDO in the list
                        // is tested in turn.
                        HighestPdoIndex = i;
                        double percentageOfCurrentToLoad = 0.95;
                        // Set before querying, so the ±5 % checks inside Validate_QC4_VdmSeq use
                        // this PDO's voltage as reference.
                        m_CurrentConfiguredPdo = PDOlst[HighestPdoIndex];


                        double Current = PDOlst[HighestPdoIndex].Current;
                        double Voltage = PDOlst[HighestPdoIndex].Voltage;
                        int pdoIndex = PDOlst[HighestPdoIndex].PsIndex + 1;
                        // Example: a 9 V / 3.0 A PDO is loaded at 2.85 A.
                        double ToLoadCurrent = PDOlst[HighestPdoIndex].Current * percentageOfCurrentToLoad;

                        PDTestResult subTest = new PDTestResult("Voltage At Connector Test: PDO" + (i + 1).ToString() + ": " + Math.Round(Voltage, 3).ToString() + "V", "");


                        // Capture position before the request, used as the starting point of the
                        // sequence search.
                        int lastPkt = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;

                        m_TstrComm.objTester.RequestPacketSetting(USbRegCode.QqPtBlk6_State, (uint)pdoIndex, Current, Current, false, false, true, true);
                        m_TstrComm.objTester.RequestPacketSetting(USbRegCode.Pd30_SinkReqCfg_State, (uint)pdoIndex, Current, Current, false, false, true, true);
                        m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                        m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                        m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                        // Assertion count before the load, so the e-load packet search considers
                        // only packets produced after it.
                        int StartingAssertionCount = m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count;
                        PDMessage SrcReqMessage = null;
                        PDMessage PpsAccMessage = null;
                        PDMessage PpsPsrdyMessage = null;
                        ReturnStatus ret = PpsHelper.GetRequestPacketSequence(pdoIndex, Current, 0, out SrcReqMessage, out PpsAccMessage, out PpsPsrdyMessage, 0, lastPkt, 1);
                        if (ret.Status)
                        {
                            // Moves the VDM scan start to the current end of the capture, so only
                            // the response to the query sent next is considered.
                            m_LastTempVdmIndex = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 1500);
                            Validate_QC4_VdmSeq(subTest, m_TstrComm.m_StrmSrv.GetCCLineMsg, "Voltage at Connector", VDM_CMD_QC.GetVoltage);
                            // Validate_QC4_VdmSeq returns nothing for voltage queries; the
                            // reported value is read from VoltageAtConnector.
                            CurrentVoltage_before_Loadcurrent = VoltageAtConnector;
                            double lowerLimit = 0.0;
                            double higherLimit = 0.0;
                            // Tolerance limits computed around the unloaded reading and used for
                            // the loaded one.
                            ModuleHelper.GetValueLimits(CurrentVoltage_before_Loadcurrent, 2, out lowerLimit, out higherLimit);
                            int OnEloadindex = m_TstrComm.objTester.ConfigEload(1, ToLoadCurrent, true, 0, false, 100, VCONNLoading.VCONN_LoadingOff);
                            m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                            m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                            m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                            // The e-load packet must be found after the pre-load assertion count
                            // with the expected load. Only then is the loaded voltage queried.
                            EloadPktLclFixed = m_qC4_IOP_Helper.GetEloadPacket_WorkAround(OnEloadindex, ToLoadCurrent, StartingAssertionCount, false);
                            if (EloadPktLclFixed != null)
                            {
                                m_LastTempVdmIndex = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                ConfigureVdmMessages(VDM_CMD_QC.GetVoltage, 1500);
                                Validate_QC4_VdmSeq(subTest, m_TstrComm.m_StrmSrv.GetCCLineMsg, "Voltage at Connector", VDM_CMD_QC.GetVoltage);
                                CurrentVoltage_after_Loadcurrent = VoltageAtConnector;
                            }
                            else
                            {
                                subTest.UpdateTestResult(TestResult.Exception);
                                subTest.UpdateTestDesc("Unknown error occurred. Verify the test capture and confirm the failure", -1, false);
                            }
                            // The loaded reported voltage must stay within the window around the
                            // unloaded one.
                            if (CurrentVoltage_after_Loadcurrent < lowerLimit || CurrentVoltage_after_Loadcurrent > higherLimit)
                            {
                                subTest.UpdateTestResult(TestResult.Failure);
                                subTest.UpdateTestDesc("After applying load, Vbus voltage increment more than expected tolerance, Vbus Voltage : " + Math.Round(CurrentVoltage_after_Loadcurrent, 3).ToString() + "V, but the Voltage at Connector is :" + Math.Round(VoltageAtConnector, 3).ToString(),
                                           -1, false);
                            }
                            else
                                subTest.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            subTest.UpdateTestResult(TestResult.Failure);
                            subTest.UpdateTestDesc("Request message sequence error. Verify protocol capture and confirm the failure", -1, false);
                        }
                        // The sub-test is added whatever its outcome. The load is then switched
                        // off with 1.5 s of waits, so the next PDO is requested unloaded.
                        testObj.AddTest(subTest);
                        m_TstrComm.objTester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.VCONN_LoadingOff);
                        m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                        m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                        m_TstrComm.WaitFor(Utility.WAIT_TIME_500MS);
                    }
                }

            }
            catch (Exception Ex)
            {
                testObj.UpdateTestResult(TestResult.Failure);
                testObj.UpdateTestDesc("Unknown error occured while Tester trying to load the VBUS current, verify the test capture and confirm the failure", -1, false);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : LoadCurrentAndRequestVdms() -> ", Ex);
            }
        }

        /// <summary>
        /// Returns a new dictionary filled in ascending order of value. OrderBy is stable, so equal
        /// values keep their original order. Example: {10: 35.0, 12: 33.5, 14: 34.0} is filled as
        /// 12, 14, 10. Callers read the first and last entries as the lowest and highest readings.
        /// </summary>
        public Dictionary<int, double> SortDictionaryUsingValue(Dictionary<int, double> PassTheDictionary)
        {
            Dictionary<int, double> SortedValueFindDictionary = new Dictionary<int, double>();
            try
            {

                foreach (KeyValuePair<int, double> key in PassTheDictionary.OrderBy(key => key.Value))
                {
                    SortedValueFindDictionary.Add(key.Key, key.Value);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : SortDictionaryUsingValue() -> ", Ex);
            }
            return SortedValueFindDictionary;
        }

        /// <summary>
        /// Queries case and connector temperature ten times, about 1 s apart, and collects the
        /// non-negative readings with their protocol indices. If neither test ended in Warning,
        /// each series fails when its lowest and highest readings differ by more than 6 °C. The
        /// returned TempConfig is built from the two reading lists.
        /// </summary>
        public TempConfig Validate_VDM_Temp_FaultIncrement_IOP(PDTestResult testObjTempCase, PDTestResult testObjTempConn)
        {
            TempConfig tempConfig = null;
            try
            {
                List<double> listofTempCase = new List<double>();
                List<double> listofTempConnector = new List<double>();
                Dictionary<int, double> dictOfTempCase = new Dictionary<int, double>();
                Dictionary<int, double> dictOfTempConnector = new Dictionary<int, double>();
                // Ten rounds, each with 1.5 s for each of the two queries plus a 1 s pause, take
                // about 40 s.
                for (int i = 1; i < 11; i++)
                {
                    // Each round starts the VDM scan at the current end of the capture, so only
                    // this round's responses are read.
                    m_LastTempVdmIndex = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    ConfigureVdmMessages(VDM_CMD_QC.GetTempCase, 1500);
                    ConfigureVdmMessages(VDM_CMD_QC.GetTempConnector, 1500);

                    // Validating the case response first moves m_LastTempVdmIndex past the case
                    // ACK, so the connector validation below starts scanning after it.
                    TempWidIndex pTempWidIndex = Validate_QC4_VdmSeq(testObjTempCase, m_TstrComm.m_StrmSrv.GetCCLineMsg, "UUT's reponse for charger case temperature before VBUS load current contains : ", VDM_CMD_QC.GetTempCase, -1, true);
                    if (pTempWidIndex == null)
                    {
                        testObjTempCase.UpdateTestDesc("Check the Case temperature of the DUT");
                        testObjTempCase.UpdateTestResult(TestResult.Failure);

                    }
                    else
                    {
                        // Negative readings are not collected; the invalid-Vbus precheck reports
                        // -1. The dictionaries are keyed by protocol index, so a reading from an
                        // index already stored would make Add throw into the catch.
                        if (pTempWidIndex.Temperature >= 0)
                        {
                            listofTempCase.Add(pTempWidIndex.Temperature);
                            dictOfTempCase.Add((pTempWidIndex).protocolIndex, pTempWidIndex.Temperature);
                        }
                        else if (testObjTempCase.TestResult == TestResult.Warning)
                        {
                            testObjTempCase.UpdateTestResult(TestResult.Warning);
                        }

                        else
                        {
                            testObjTempCase.UpdateTestResult(TestResult.Failure);
                        }
                    }

                    TempWidIndex pTempWidIndex_Connector = Validate_QC4_VdmSeq(testObjTempConn, m_TstrComm.m_StrmSrv.GetCCLineMsg, "UUT's reponse for charger Connector temperature before VBUS load current contains : ", VDM_CMD_QC.GetTempConnector, -1, true);

                    if (pTempWidIndex_Connector == null)
                    {
                        testObjTempConn.UpdateTestDesc("Check the Connector temperature of the DUT");
                        testObjTempConn.UpdateTestResult(TestResult.Failure);
                    }
                    else
                    {
                        if (pTempWidIndex_Connector.Temperature >= 0)
                        {
                            listofTempConnector.Add(pTempWidIndex_Connector.Temperature);
                            dictOfTempConnector.Add((pTempWidIndex_Connector).protocolIndex, pTempWidIndex_Connector.Temperature);
                        }
                        else if (testObjTempConn.TestResult == TestResult.Warning)
                        {
                            testObjTempCase.UpdateTestResult(TestResult.Warning);
                        }
                        else
                        {
                            testObjTempConn.UpdateTestResult(TestResult.Failure);
                        }
                    }
                    m_TstrComm.WaitFor(Utility.WAIT_TIME_1000MS);
                }
                // The lists are handed to TempConfig before the in-place sorts below.
                tempConfig = new TempConfig(listofTempCase, listofTempConnector);
                listofTempCase.Sort();
                listofTempConnector.Sort();
                Dictionary<int, double> sortedTempCase = new Dictionary<int, double>();
                Dictionary<int, double> sortedConnCase = new Dictionary<int, double>();
                sortedTempCase = SortDictionaryUsingValue(dictOfTempCase);
                sortedConnCase = SortDictionaryUsingValue(dictOfTempConnector);
                if (testObjTempCase.TestResult == TestResult.Warning ||
                    testObjTempConn.TestResult == TestResult.Warning)
                {
                }
                else
                {
                    // Example: case readings sorted from 30.0 to 37.5 °C differ by 7.5, which is
                    // more than 6, so the test fails. A spread of 5.0 passes.
                    int TempDiff = 6;
                    if (listofTempCase.Count > 0)
                    {
                        if (Math.Abs(listofTempCase.First() - listofTempCase.Last()) > TempDiff)
                        {
                            testObjTempCase.UpdateTestResult(TestResult.Failure);
                            testObjTempCase.UpdateTestDesc("FAIL : Temperature value reported by the DUT doesn't changed in the expected pattern", -1, false);
                            // Because the dictionary was filled in value order, its first and last
                            // entries give the lowest and highest temperatures with their protocol
                            // indices.
                            testObjTempCase.UpdateTestDesc("Sequence Start Temperature:" + sortedTempCase.Values.First().ToString() + "°C,at protocol Index: " + sortedTempCase.Keys.First()
                                     + " and End Temperature :" + sortedTempCase.Values.Last().ToString() + "°C ,at protocol Index:" + sortedTempCase.Keys.Last(), -1, false);
                        }
                    }
                    if (listofTempConnector.Count > 0)
                    {
                        if (Math.Abs(listofTempConnector.First() - listofTempConnector.Last()) > TempDiff)
                        {
                            testObjTempConn.UpdateTestDesc("FAIL : Temperature value reported by the DUT doesn't changed in the expected pattern", -1, false);

                            testObjTempConn.UpdateTestDesc("Sequence Start Temperature:" + sortedConnCase.Values.First().ToString() + "°C ,at protocol Index: " + sortedConnCase.Keys.First()
                                     + " and End Temperature :" + sortedConnCase.Values.Last().ToString() + "°C ,at protocol Index:" + sortedConnCase.Keys.Last(), -1, false);
                            testObjTempConn.UpdateTestResult(TestResult.Failure);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                testObjTempCase.UpdateTestResult(TestResult.Failure);
                testObjTempCase.UpdateTestDesc("Unknown error occured while Tester trying to load the VBUS current, verify the test capture and confirm the failure", -1, false);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : Validate_VDM_Temp_FaultIncrement_IOP() -> ", Ex);
            }

            return tempConfig;
        }

        /// <summary>
        /// Sends one unstructured VDM query to the DUT and waits for TimeDelay_ms. Each request
        /// type has its own fixed payload word; any other type sends the header with no payload.
        /// Exceptions are logged and swallowed, so callers cannot tell whether the query was sent.
        /// </summary>
        public void ConfigureVdmMessages(VDM_CMD_QC requestType, int TimeDelay_ms = 1500)
        {
            try
            {
                // The VDM revision is set to 0 before every query, whatever an earlier test left.
                m_TstrComm.objTester.SetVDMRevNum(0,true);
                FwMsgGrp tempgrp = new FwMsgGrp();
                tempgrp.cfgType = FwMsgCfgType.TxMsgCfg;
                FwMsgCfg reqmsg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                reqmsg.UpdateHeader(MsgType.UnstructuredVDM, 2, 1);
                if (requestType == VDM_CMD_QC.GetTempCase)
                {
                    // For case temp
                    reqmsg.UpdatePayload(new List<uint>() { 0x05C61003 });
                }
                else if (requestType == VDM_CMD_QC.GetVoltage)
                {
                    reqmsg.UpdatePayload(new List<uint>() { 0x05C60603 });
                }
                else if (requestType == VDM_CMD_QC.GetTempConnector)
                {
                    // For socket Connector temp
                    reqmsg.UpdatePayload(new List<uint>() { 0x05C60B03 });
                }

                tempgrp.msgList.Add(reqmsg);
                // The single-message group is loaded as a transmit group and started with
                // SR_VDM_Config. The wait that follows gives the exchange time to appear in the
                // capture that callers scan next.
                m_TstrComm.objTester.ConfigGroupMsgs(tempgrp, FwMsgGroupCategory.TxMsgGrp);
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SR_VDM_Config);
                m_TstrComm.WaitFor(TimeDelay_ms);
            }

            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : ConfigureVdmMessages() -> ", Ex);
            }
        }

        /// <summary>
        /// Scans msglist from m_LastTempVdmIndex for the response to one QC VDM command and grades
        /// it. Temperature commands return a TempWidIndex for the last ACK read. The voltage
        /// command updates VoltageAtConnector and checks both the measured Vbus and the reported
        /// value against ±5 % of the configured PDO voltage. The result is null when no ACK was
        /// read, or for any voltage query unless the Vbus precheck fails.
        /// </summary>
        public TempWidIndex Validate_QC4_VdmSeq(PDTestResult tempVDMValidation, List<PDMessage> msglist, string description, VDM_CMD_QC commandType = VDM_CMD_QC.GetTempCase, double InitcaseTemp = -1, bool isIOPVal = false)
        {
            bool vdmAckPktPresent = false;
            bool successtemppacket = false;
            bool nackVdm = false;
            double temp = -1;
            double CurrentValue = 0.0;
            double voltValue = 0.0;
            List<double> tempInc = new List<double>();
            TempWidIndex tempWidIndex = null;
            bool isVoltVDM_Success = false;
            double VoltVDM_index = 0.0;
            double VoltVDM_Value = 0.0;

            try
            {
                CurrentValue = GetCurrentChannelValue(LSADC_Channel.Vbus_I);
                voltValue = GetCurrentChannelValue(LSADC_Channel.Vbus_V);
                // Only when both current is below 0.5 A and voltage below 3.0 V is Vbus called
                // invalid. Example: 0.2 A at 5.0 V still proceeds. The result is then Exception
                // with a TempWidIndex of -1 at protocol index 0.
                if (CurrentValue < 0.5 && voltValue < 3.0)
                {
                    tempVDMValidation.UpdateTestResult(TestResult.Exception);
                    tempVDMValidation.UpdateTestDesc("Invalid voltage/current values detected on Vbus - Vbus Current: " + (CurrentValue).ToString("0.##")
                        + "A, Vbus Voltage: " + (voltValue).ToString("0.##") + "V.", -1, false);
                    temp = -1;
                    tempWidIndex = new TempWidIndex(temp, 0);
                }
                else
                {
                    for (int i = m_LastTempVdmIndex; i < msglist.Count; i++)
                    {
                        // Set by the first message carrying this command, including the tester's
                        // own request, not only by an ACK.
                        if (msglist[i].vdmCmd_QC == commandType)
                        {
                            vdmAckPktPresent = true;
                        }
                        if (vdmAckPktPresent)
                        {
                            if (msglist[i].vdmCmd_QC == commandType && msglist[i].vdmCmdType_QC == VDM_CMD_Type_QC.ACK)
                            {
                                // An ACK at position 0 is ignored.
                                if (i > 0)
                                {
                                    successtemppacket = true;
                                    // Each ACK moves the shared scan start one past itself, so the
                                    // next validation begins after this response.
                                    m_LastTempVdmIndex = i + 1;
                                    PDMessage tempPkt = msglist[i];
                                    PDOElement tempElement = null;
                                    // The element is looked up in every data object and the last
                                    // lookup wins, so only the last data object's element is used.
                                    for (int j = 0; j < tempPkt.PdoList.Count; j++)
                                    {
                                        if (commandType == VDM_CMD_QC.GetTempCase)
                                            tempElement = tempPkt.PdoList[j].GetPDOElement(PDOEnum.QC4_ResponseCase, "");
                                        else if (commandType == VDM_CMD_QC.GetTempConnector)
                                            tempElement = tempPkt.PdoList[j].GetPDOElement(PDOEnum.QC4_ResponseConnector, "");
                                        else if (commandType == VDM_CMD_QC.GetVoltage)
                                            tempElement = tempPkt.PdoList[j].GetPDOElement(PDOEnum.QC4_ResponseVoltage, "");
                                    }

                                    if (tempElement != null)
                                    {
                                        // An element with the undefined type means the DUT gave no
                                        // valid reading.
                                        if (tempElement.PdoType == PDOEnum.QC4_Undefined)
                                        {
                                            tempVDMValidation.UpdateTestResult(TestResult.Failure);
                                            tempVDMValidation.UpdateTestDesc("[FAIL] DUT did not return valid temperature/voltage value", -1, false);
                                        }
                                        else
                                        {
                                            if (commandType == VDM_CMD_QC.GetTempCase || commandType == VDM_CMD_QC.GetTempConnector)
                                            {
                                                tempVDMValidation.UpdateTestResult(TestResult.Pass);
                                                isVoltVDM_Success = true;
                                                VoltVDM_index = i + 1;
                                                VoltVDM_Value = tempElement.DecValue;
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DATA for the Voltage at connector:" + tempElement.DecValue.ToString());

                                                // Readings above 90 fail the test.
                                                if (tempElement.DecValue > 90)
                                                {
                                                    tempVDMValidation.UpdateTestDesc("Temperature is greater than 100°C", -1, false);
                                                    tempVDMValidation.UpdateTestResult(TestResult.Failure);
                                                }

                                                // With a known starting temperature, a reading must
                                                // be at least 3 °C higher. Example: start 30,
                                                // reading 32 fails and 33 passes. The default -1
                                                // skips this check.
                                                if (InitcaseTemp >= 0 && (tempElement.DecValue) < (InitcaseTemp + 3))
                                                {
                                                    tempVDMValidation.UpdateTestResult(TestResult.Failure);
                                                    tempVDMValidation.UpdateTestDesc("[FAIL] Charger temperature reading did not update over time", -1, false);
                                                }
                                                temp = tempElement.DecValue;
                                                int protInd = i + 1;
                                                // Protocol index is one-based. A later ACK in the
                                                // same range replaces this result.
                                                tempWidIndex = new TempWidIndex(temp, protInd);
                                            }
                                            else if (commandType == VDM_CMD_QC.GetVoltage)
                                            {
                                                // Waits until ADC data up to one second past the
                                                // response has been read, then averages a window
                                                // starting at the response's start time.
                                                FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(msglist[i].dStartTime + 1);
                                                double vbusMsr = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, msglist[i].dStartTime, 0.05,
                                                        out double Vbus_Lower_Limit, out double Vbus_Upper_Limit, true);

                                                double VAtConnCalucLimit = 0.0;

                                                // Reference voltage is the configured PDO's voltage,
                                                // or 5.0 V when no PDO has been configured.
                                                if (m_CurrentConfiguredPdo != null) VAtConnCalucLimit = m_CurrentConfiguredPdo.Voltage;
                                                else VAtConnCalucLimit = 5.0;

                                                // The limits from GetAverageValue are replaced here.
                                                // Example: 9 V gives 8.55 to 9.45 V.
                                                ModuleHelper.GetValueLimits(VAtConnCalucLimit, 5, out Vbus_Lower_Limit, out Vbus_Upper_Limit); //+/- 5%
                                                if (vbusMsr < Vbus_Lower_Limit || vbusMsr > Vbus_Upper_Limit)
                                                {
                                                    tempVDMValidation.UpdateTestResult(TestResult.Failure);
                                                    tempVDMValidation.UpdateTestDesc("[FAIL] Measured Vbus voltage : " + vbusMsr.ToString("0.##") + "V, Expected rage [" + Vbus_Lower_Limit.ToString("##.##") + "~" + Vbus_Upper_Limit.ToString("##.##") + " V], at time :" + msglist[i].dStartTime.ToString(), -1);
                                                }
                                                else
                                                {
                                                    tempVDMValidation.UpdateTestResult(TestResult.Pass);
                                                    tempVDMValidation.UpdateTestDesc("[PASS] Measured Vbus voltage : " + vbusMsr.ToString("0.##") + "V, Expected rage [" + Vbus_Lower_Limit.ToString("##.##") + "~" + Vbus_Upper_Limit.ToString("##.##") + " V], at time :" + msglist[i].dStartTime.ToString(), -1);
                                                }

                                                ModuleHelper.GetValueLimits(VAtConnCalucLimit, 5, out Vbus_Lower_Limit, out Vbus_Upper_Limit); //+/- 5%
                                                // The reported value is stored before it is checked,
                                                // so the field holds it even when the check fails.
                                                VoltageAtConnector = tempElement.DecValue;
                                                if (tempElement.DecValue < Vbus_Lower_Limit || tempElement.DecValue > Vbus_Upper_Limit)
                                                {
                                                    tempVDMValidation.UpdateTestResult(TestResult.Failure);
                                                    tempVDMValidation.UpdateTestDesc("[FAIL] Voltage At Connector : " + Math.Round(VoltageAtConnector, 2).ToString()
                                                        + "V, Configured voltage : " + VAtConnCalucLimit.ToString("##.##") + "V ["
                                                        + Vbus_Lower_Limit.ToString("##.##") + "~" + Vbus_Upper_Limit.ToString("##.##") + " V] at time :"
                                                        + msglist[i].dStartTime.ToString("0.####") + "s", -1);
                                                }
                                                else
                                                {
                                                    tempVDMValidation.UpdateTestResult(TestResult.Pass);
                                                    tempVDMValidation.UpdateTestDesc("[PASS] Voltage At Connector : " + Math.Round(VoltageAtConnector, 2).ToString()
                                                        + "V, Configured voltage : " + VAtConnCalucLimit.ToString("##.##") + "V ["
                                                        + Vbus_Lower_Limit.ToString("##.##") + "~" + Vbus_Upper_Limit.ToString("##.##") + " V] at time :"
                                                        + msglist[i].dStartTime.ToString("0.####") + "s", -1);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        tempVDMValidation.UpdateTestResult(TestResult.Failure);
                                        tempVDMValidation.UpdateTestDesc("[FAIL] DUT did not return valid temperature value", -1, false);
                                    }

                                }

                            }
                            else if (msglist[i].vdmCmd_QC == commandType && msglist[i].vdmCmdType_QC == VDM_CMD_Type_QC.NACK)
                                nackVdm = true;

                        }
                    }

                    #region Temperature Added
                    // Appends the last temperature read to the description. Only the temperature
                    // branch sets this flag.
                    if (isVoltVDM_Success)
                    {
                        tempVDMValidation.UpdateTestDesc(description + VoltVDM_Value.ToString() + "°C , At protocol index :" + VoltVDM_index.ToString(), -1, false);

                    }

                    #endregion
                    // No message with this command at all means the query itself was not seen,
                    // giving Exception. Otherwise a missing ACK is a Failure.
                    if (vdmAckPktPresent == false)
                    {
                        tempVDMValidation.UpdateTestResult(TestResult.Exception);
                        tempVDMValidation.UpdateTestDesc("Tester failed  to initiate vdm message inquiry", -1, false);

                    }
                    else if (isIOPVal == false)
                    {
                        if (successtemppacket == false)
                        {
                            tempVDMValidation.UpdateTestResult(TestResult.Failure);
                            tempVDMValidation.UpdateTestDesc("[FAIL] DUT failed to respond to requested vdm message with a ACK :" + commandType.DeclaredName(), -1, false);
                        }
                    }
                    else
                    {
                        // In IOP mode a NACK takes priority and gives Warning, even if an ACK was
                        // also seen.
                        if (nackVdm)
                        {
                            tempVDMValidation.UpdateTestResult(TestResult.Warning);
                            tempVDMValidation.UpdateTestDesc("[WARNING] DUT responded with VDM NACK message", -1, false);
                        }
                        else if (successtemppacket == false)
                        {
                            tempVDMValidation.UpdateTestResult(TestResult.Failure);
                            tempVDMValidation.UpdateTestDesc("[FAIL] DUT failed to respond to requested vdm message with a ACK :" + commandType.DeclaredName(), -1, false);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory : ValidateTempVdmSeq() -> ", Ex);
            }
            return tempWidIndex;
        }

        /// <summary>
        /// Performs one QC transition action on objTester and returns a message holding the bytes
        /// left in m_databuffer_PDC, with both timers set to delayInMillSec. cfg is used only for
        /// CfgCmdSet and dVolt only for VoltageLevel_config. A switch value without a mapping makes
        /// no tester call, so the copied buffer is not refreshed by this method.
        /// </summary>
        public FwMsgCfg GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands iAPIInd, bool intSwitch, DpDnExtSwitch extSwitch, double dVolt, ControllerConfigEnum cfg, uint delayInMillSec = Utility.WAIT_TIME_1000MS)
        {
            FwMsgCfg fwTempMsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            try
            {
                fwTempMsg.TxTimer = delayInMillSec;
                fwTempMsg.RxExpTimer = delayInMillSec;
                if (iAPIInd == QCTrans_Cfg_Commands.QC2_0_EloadEnable)
                {
                    objTester.EnableQcLegacyMode(intSwitch);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.Connect_Disconnect)
                {
                    // The plus switch calls FloatDpDn(false) and the minus switch FloatDpDn(true).
                    if (extSwitch == DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE) objTester.FloatDpDn(false);
                    else if (extSwitch == DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE) objTester.FloatDpDn(true);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.VoltageLevel_config)
                {
                    // The plus switch sets the D+ level (first argument true) and the minus switch
                    // the D- level, both to dVolt.
                    if (extSwitch == DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE) objTester.Config_DpDn_VoltageLevel(true, dVolt);
                    else if (extSwitch == DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE) objTester.Config_DpDn_VoltageLevel(false, dVolt);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.CfgCmdSet) objTester.SetControllerConfiguration(cfg);
                fwTempMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4 -> GetQCTrans_Cfg_Commands() " + Ex, DebLogIdentifier.General);
            }
            return fwTempMsg;
        }

        /// <summary>
        /// Validates every recorded step in dictionary order, as APDO or fixed according to IsAPDO.
        /// reqDeccurrent is 0 until the entry keyed 100 has been validated and 1 for every entry
        /// after it. Example: keys 50, 100, 75 are validated with 0, 0, 1.
        /// </summary>
        public void Validate_All_Configurations(Dictionary<double, VoltageAndCurrentConfig> configuration, PowerSupplyType IsAPDO, PDTestResult PdoTestResult, PsTestSelection SelectedPDO)

        {
            try
            {
                int reqDeccurrent = 0;
                foreach (double key in configuration.Keys)
                {
                    VoltageAndCurrentConfig configData = configuration[key];
                    if (IsAPDO == PowerSupplyType.APDO)
                    {
                        ValidateAPDOConfig_WithCableDropCheck(configData, PdoTestResult, reqDeccurrent, SelectedPDO);
                        if (key == 100) reqDeccurrent = 1;
                    }
                    else
                    {
                        ValidateFixedPdoConfig(configData, PdoTestResult, reqDeccurrent);
                        if (key == 100) reqDeccurrent = 1;
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> Validate_All_Configurations()" + Ex);
            }
        }

        /// <summary>
        /// Finds the request, Accept and PS_RDY for one fixed-PDO step, finds its e-load packet,
        /// measures Vbus current and voltage around that packet, and adds tolerance and cable-drop
        /// results. A missing sequence marks the whole PDO result with the helper's error. The
        /// step's sub-test is added in every path except an exception.
        /// </summary>
        private void ValidateFixedPdoConfig(VoltageAndCurrentConfig configData, PDTestResult PdoTestResult, int reqDeccurrent)
        {
            PDSecTest secTest = new PDSecTest("PDO #" + configData.PDOIndex.ToString() + "_" +
                configData.RequestedVoltage.ToString("#0.##") + "V_" +
                configData.RequestedCurrent.ToString("#0.##") + "A" +
                "", "", TestResult.Pass);
            PDMessage SrcReqMessage = null;
            PDMessage PpsAccMessage = null;
            PDMessage PpsPsrdyMessage = null;
            try
            {
                // reqDeccurrent is passed through to the sequence search; it becomes 1 after the
                // 100 % step.
                ReturnStatus ret = PpsHelper.GetRequestPacketSequence(configData.PDOIndex, (configData.RequestedCurrent), 0, out SrcReqMessage, out PpsAccMessage, out PpsPsrdyMessage, reqDeccurrent); 
                if (ret.Status)
                {
                    secTest.StartTime = SrcReqMessage.dStartTime;
                    secTest.StopTime = PpsPsrdyMessage.dStopTime;
                    secTest.ProtCaptureIndex = SrcReqMessage.ActualGlobalIndex;
                    double vBusVoltageBeforeApplyLoad = 0;
                    // A pre-load Vbus reading 150 ms before the request. It is replaced below once
                    // the e-load packet is known.
                    vBusVoltageBeforeApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), SrcReqMessage.dStartTime - 0.15, 0.01, true);
                    double vBusVoltageAfterApplyLoad = 0;
                    vBusVoltageAfterApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), PpsAccMessage.dStartTime, 0.01, true);
                    double vBusILoad1 = 0;
                    double vBusILoad2 = 0;
                    PDMessage EloadPkt = null;
                    // The e-load packet must match the recorded index and lie within ±0.1 of the
                    // requested current as computed by GetLoadCurrentMinMaxLimit.
                    EloadPkt = GetEloadPacket(configData.EloadOnIndex, configData.RequestedCurrent);
                    if (EloadPkt == null)
                    {
                        secTest.UpdateTestResult(TestResult.Exception);
                        secTest.UpdateTestDesc("Tester could not detect expected current on vbus - [" + configData.RequestedCurrent.ToString("#0.####") + "A]. Re-run the test !");
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Eload Packet Time {0}", EloadPkt.dStartTime));

                        // Current is sampled 50 ms before and 300 ms after the e-load packet, each
                        // over a 10 ms window.
                        vBusILoad1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_I),
                                        EloadPkt.dStartTime - 0.05, 0.01, true);
                        vBusILoad2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_I),
                            EloadPkt.dStartTime + 0.3, 0.01, true);
                        #region Pre,Post & measured voltage(TC_0_Voltage_Tolerance_Current_Measurement_Test)

                        // Voltage is sampled 100 ms before and 300 ms after the e-load packet.
                        vBusVoltageBeforeApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime - 0.1, 0.01, true);
                        vBusVoltageAfterApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime + 0.3, 0.01, true);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TC_13_Voltage_and_Current_Test: Prev_Volt:" + vBusILoad1.ToString("#0.####") + "V at Present_Volt:" + vBusILoad2.ToString("#0.###") + "V.", DebLogIdentifier.General);
                        // The previous step's load serves as the previous current, so the
                        // cable-drop check compares consecutive steps.
                        Verify_VBUSlimits(secTest, configData.RequestedVoltage, m_PreviousSetLoad, configData.RequestedCurrent, vBusVoltageBeforeApplyLoad, vBusVoltageAfterApplyLoad, vBusILoad1, vBusILoad2, EloadPkt.dStartTime);


                        vBusVoltageBeforeApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime - 0.15, 0.01, true);
                        vBusVoltageAfterApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime + 0.15, 0.01, true);
                        secTest.ProtCaptureIndex = GetCurrentProtIndex(SrcReqMessage.MsgInd);
                        // Updated only after the checks above have used the old value.
                        m_PreviousSetLoad = EloadPkt.EloadConfiguredLoad;
                        #endregion
                    }
                }
                else
                {
                    // A missing request sequence is reported on the PDO's result, naming the PDO
                    // index, voltage and current.
                    PdoTestResult.UpdateTestResult(ret.PDCtestRes);
                    PdoTestResult.UpdateTestDesc(ret.GetError() + " Request message for PDO Index :" + configData.PDOIndex.ToString() + " Voltage:" + configData.RequestedVoltage.ToString() + " Current:" + configData.RequestedCurrent.ToString(), -1, false);
                }
                PdoTestResult.AddSecTest(secTest);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> ValidateFixedPdoConfig()" + Ex);
            }
        }

        /// <summary>
        /// Waits the given number of one-second periods. Example: 20 waits about 20 s.
        /// </summary>
        public void WaitForReadTranstions(int waitForMilliSecIteration = 5)
        {
            try
            {
                for (int i = 0; i < waitForMilliSecIteration; i++)
                {
                    m_TstrComm.WaitFor(Utility.WAIT_TIME_1000MS);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> WaitForReadTranstions()" + Ex, DebLogIdentifier.General);

            }
        }

        /// <summary>
        /// Validates one APDO voltage step. It checks the Accept to PS_RDY timing, finds the loaded
        /// e-load packet, runs the cable-drop check against the previous load, and grades Vbus for
        /// the off-then-on and on-then-off load pairs. A missing sequence marks the PDO result with
        /// the error. The step's own sub-test is added unless an exception occurs.
        /// </summary>
        private void ValidateAPDOConfig_WithCableDropCheck(VoltageAndCurrentConfig configData, PDTestResult PdoTestResult, int reqDeccurrent, PsTestSelection selectedpdo)

        {
            PDSecTest secTest = new PDSecTest("Cable Compensation Check - APDO #" + configData.PDOIndex.ToString() + "_" +
                configData.RequestedVoltage.ToString("#0.##") + "V_" +
                configData.RequestedCurrent.ToString("#0.##") + "A" +
                "", "", TestResult.Pass);
            PDMessage SrcReqMessage = null;
            PDMessage PpsAccMessage = null;
            PDMessage PpsPsrdyMessage = null;
            try
            {
                // The first search, with voltage 0, only decides whether the step is validated at
                // all.
                ReturnStatus ret = PpsHelper.GetRequestPacketSequence(configData.PDOIndex, (configData.RequestedCurrent), 0, out SrcReqMessage, out PpsAccMessage, out PpsPsrdyMessage, reqDeccurrent); //Config getting request packet for Min Current.
                if (ret.Status)
                {

                    // The messages from this second search, which uses the requested voltage, are
                    // the ones the timing check and packet mapping use.
                    PpsHelper.GetRequestPacketSequence(configData.PDOIndex, (configData.RequestedCurrent), configData.RequestedVoltage, out SrcReqMessage, out PpsAccMessage, out PpsPsrdyMessage, reqDeccurrent); //Config getting request packet for required values.
                    PdoTestResult.AddSecTest(ValidateAccPsrdyTiming(PpsAccMessage, PpsPsrdyMessage, SrcReqMessage, configData, selectedpdo));
                    secTest.MapPacketDetails(SrcReqMessage.dStartTime, PpsPsrdyMessage.dStopTime, secTest);

                    PDMessage EloadPlus, EloadMinus;
                    double MinLoadAppliedForCableDrop = 0;
                    double vBusVoltageBeforeApplyLoad = 0;
                    vBusVoltageBeforeApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), SrcReqMessage.dStartTime - 0.15, 0.01, true);
                    double vBusVoltageAfterApplyLoad = 0;
                    vBusVoltageAfterApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), PpsAccMessage.dStartTime, 0.01, true);
                    double vBusILoad1 = 0;
                    double vBusILoad2 = 0;
                    PDMessage EloadPkt = null;
                    // Same load rule as when the group was built. Example: 3.0 A gives 2.85 A and
                    // 4.0 A gives 3.8 A. The packets below can only match if both use the same
                    // rule.
                    if (configData.RequestedCurrent > 3)
                        MinLoadAppliedForCableDrop = configData.RequestedCurrent * 0.95;
                    else
                        MinLoadAppliedForCableDrop = configData.RequestedCurrent - 0.15;

                    // 20 s are allowed for the capture to be read before the packets are looked
                    // up.
                    WaitForReadTranstions(20);
                    // Index 1 of the off-then-on pair is the load-on step, so it is matched
                    // against the reduced load.
                    EloadPkt = GetEloadPacket(configData.EloadOffOnSeqIndex[1], MinLoadAppliedForCableDrop);
                    if (EloadPkt == null)
                    {
                        secTest.UpdateTestResult(TestResult.Exception);
                        secTest.UpdateTestDesc("Tester could not detect expected current on vbus - [" + configData.RequestedCurrent.ToString("#0.####") + "A]. Re-run the test !");
                    }
                    else
                    {
                        vBusILoad1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_I), EloadPkt.dStartTime - 0.05, 0.01, true);
                        vBusILoad2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_I), EloadPkt.dStartTime + 0.3, 0.01, true);
                        vBusVoltageBeforeApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime - 0.1, 0.01, true);
                        vBusVoltageAfterApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime + 0.3, 0.01, true);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TC_13_Voltage_and_Current_Test: Prev_Volt:" + vBusILoad1.ToString("#0.####") + "V at Present_Volt:" + vBusILoad2.ToString("#0.###") + "V.", DebLogIdentifier.General);
                        // Cable-drop check against the load of the previously validated step.
                        // m_PreviousSetLoad is then updated for the next step.
                        VerifyCableDropCheckForAPDO(secTest, configData.RequestedVoltage, m_PreviousSetLoad, configData.RequestedCurrent, vBusVoltageBeforeApplyLoad, vBusVoltageAfterApplyLoad);
                        vBusVoltageBeforeApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime - 0.15, 0.01, true);
                        vBusVoltageAfterApplyLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), EloadPkt.dStartTime + 0.15, 0.01, true);
                        secTest.ProtCaptureIndex = GetCurrentProtIndex(SrcReqMessage.MsgInd);
                        m_PreviousSetLoad = EloadPkt.EloadConfiguredLoad;
                        if (configData.RequestedCurrent > 3)
                            MinLoadAppliedForCableDrop = configData.RequestedCurrent * 0.95;
                        else
                            MinLoadAppliedForCableDrop = configData.RequestedCurrent - 0.15;
                        // Off-then-on pair: index 0 must show 0 A and index 1 the reduced load.
                        // On-then-off pair: index 0 the reduced load and index 1 0 A. Each pair
                        // gets its own Vbus sub-test.
                        EloadMinus = GetEloadPacket(configData.EloadOffOnSeqIndex[0], 0);
                        EloadPlus = GetEloadPacket(configData.EloadOffOnSeqIndex[1], MinLoadAppliedForCableDrop);
                        PdoTestResult.AddSecTest(ValidateVbusWhenLoading(MinLoadAppliedForCableDrop, configData.RequestedVoltage, EloadPlus, EloadMinus, SrcReqMessage));
                        EloadPlus = GetEloadPacket(configData.EloadOnOffSeqIndex[0], MinLoadAppliedForCableDrop);
                        EloadMinus = GetEloadPacket(configData.EloadOnOffSeqIndex[1], 0);
                        PdoTestResult.AddSecTest(ValidateVbusWhenLoading(MinLoadAppliedForCableDrop, configData.RequestedVoltage, EloadPlus, EloadMinus, SrcReqMessage));
                    }
                }
                else
                {
                    PdoTestResult.UpdateTestResult(ret.PDCtestRes);
                    PdoTestResult.UpdateTestDesc(ret.GetError() + " Request message for PDO Index :" + configData.PDOIndex.ToString() + " Voltage:" + configData.RequestedVoltage.ToString() + " Current:" + configData.RequestedCurrent.ToString(), -1, false);
                }
                PdoTestResult.AddSecTest(secTest);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> ValidateFixedPdoConfig()" + Ex);
            }
        }

        /// <summary>
        /// Same as the cable-drop variant without the cable-drop part. One sequence search with the
        /// requested voltage, then the timing check and the two load-pair Vbus checks.
        /// </summary>
        private void ValidateApdoConfig(VoltageAndCurrentConfig configData, PDTestResult PdoTestResult, PowerSupplyType PDOType, PsTestSelection selectedpdo)
        {
            PDMessage SrcReqMessage = null;
            PDMessage PpsAccMessage = null;
            PDMessage PpsPsrdyMessage = null;
            try
            {
                ReturnStatus ret = PpsHelper.GetRequestPacketSequence(configData.PDOIndex, configData.RequestedCurrent, configData.RequestedVoltage, out SrcReqMessage, out PpsAccMessage, out PpsPsrdyMessage);
                if (ret.Status)
                {
                    PdoTestResult.AddSecTest(ValidateAccPsrdyTiming(PpsAccMessage, PpsPsrdyMessage, SrcReqMessage, configData, selectedpdo));
                    PDMessage EloadPlus, EloadMinus;
                    double MinLoadAppliedForCableDrop = 0;
                    if (configData.RequestedCurrent > 3)
                        MinLoadAppliedForCableDrop = configData.RequestedCurrent * 0.95;
                    else
                        MinLoadAppliedForCableDrop = configData.RequestedCurrent - 0.15;
                    EloadMinus = GetEloadPacket(configData.EloadOffOnSeqIndex[0], 0);
                    EloadPlus = GetEloadPacket(configData.EloadOffOnSeqIndex[1], MinLoadAppliedForCableDrop);
                    PdoTestResult.AddSecTest(ValidateVbusWhenLoading(MinLoadAppliedForCableDrop, configData.RequestedVoltage, EloadPlus, EloadMinus, SrcReqMessage));
                    EloadPlus = GetEloadPacket(configData.EloadOnOffSeqIndex[0], MinLoadAppliedForCableDrop);
                    EloadMinus = GetEloadPacket(configData.EloadOnOffSeqIndex[1], 0);
                    PdoTestResult.AddSecTest(ValidateVbusWhenLoading(MinLoadAppliedForCableDrop, configData.RequestedVoltage, EloadPlus, EloadMinus, SrcReqMessage));
                }
                else
                {
                    PdoTestResult.UpdateTestResult(ret.PDCtestRes);
                    PdoTestResult.UpdateTestDesc(ret.GetError() + " Request message for PDO Index :" + configData.PDOIndex.ToString() + " Voltage:" + configData.RequestedVoltage.ToString() + " Current:" + configData.RequestedCurrent.ToString(), -1, false);
                }
            }
            catch (Exception Ex)
            {
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> ValidateApdoConfig()" + Ex);
            }
        }

        /// <summary>
        /// Walks the capture from startIndex up to but not including stopIndex and stops at the
        /// first GFX_AP_Enter_Git followed by CTL_Eload_Off_CCLine. With the default stopIndex of 0
        /// nothing is scanned. An exception, including one from the last packet having no
        /// successor, is logged.
        /// </summary>
        public void CheckIfDUTAttached(PDTestResult testResultObj, List<MsgType> pktsToValidate, int startIndex = 0, int stopIndex = 0)
        {
            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    PDMessage currpkt = m_TstrComm.m_StrmSrv.GetCCLineMsg[i];
                    PDMessage nxtpkt = null;
                    if (m_TstrComm.m_StrmSrv.GetCCLineMsg.Count > (i + 1))
                        nxtpkt = m_TstrComm.m_StrmSrv.GetCCLineMsg[(i + 1)];
                    if (currpkt.msgType == MsgType.GFX_AP_Enter_Git)
                    {
                        PDSecTest secTest = new PDSecTest(testResultObj.TestName, "", TestResult.Not_Executed);
                        if (nxtpkt.msgType == MsgType.CTL_Eload_Off_CCLine)
                            break;
                        if (nxtpkt.msgType != MsgType.CTL_Eload_Off_CCLine)
                        {
                            secTest.UpdateTestResult(TestResult.Failure);
                            secTest.UpdateTestDesc("Unexpected  detach in the PD protocol capture" + currpkt.msgType.DeclaredName());
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> CheckIfDUTAttached()" + Ex);
            }
        }

        /// <summary>
        /// Grades Vbus while the load is on, between the load-on and load-off packets. The current
        /// is checked against the requested load only when at least 1.0 A is measured. The voltage
        /// is graded Pass within ±5 %, Warning within ±10 %, and Failure outside that. If either
        /// packet is missing the result is Exception.
        /// </summary>
        private PDSecTest ValidateVbusWhenLoading(double reqLoad, double vbusVoltExpected,
                PDMessage eloadOnPkt, PDMessage eloadOffPkt, PDMessage requestMsg)
        {
            double minTimeGap = 0.1;
            double expVolt = vbusVoltExpected;
            PDSecTest secVoltTest = new PDSecTest("APDO_" + vbusVoltExpected.ToString("#0.###") + "V_" +
                reqLoad.ToString("#0.###") + "A", "", TestResult.Pass);

            string tempDescription = null;
            try
            {
                double actVolt = 0;
                if (eloadOnPkt != null && eloadOffPkt != null)
                {
                    // Waits until ADC data one second past the load-on packet has been read before
                    // averaging.
                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(eloadOnPkt.dStartTime + 1);
                    secVoltTest.MapPacketDetails(eloadOnPkt, secVoltTest);
                    double eloadCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_I),
                        eloadOnPkt.dStartTime + minTimeGap, 0.05, true);

                    if (eloadCurr >= 1.0)
                    {
                        // Example: a 2.85 A load needs at least 2.28 A measured. 2.0 A gives
                        // Exception.
                        if (reqLoad * 0.8 > eloadCurr)
                        {
                            secVoltTest.UpdateTestResult(TestResult.Exception);
                            string strDesc = "Loaded ON cur " + reqLoad.ToString() + " measured current " + eloadCurr.ToString() + " at time stamp " + (eloadOnPkt.dStartTime + minTimeGap).ToString();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateVbusWhenLoading() - " + strDesc, DebLogIdentifier.General);
                        }
                        else
                        {
                            secVoltTest.UpdateTestResult(TestResult.Pass);
                        }
                        tempDescription = "Vbus current measurement - " + Math.Round(eloadCurr, 3).ToString() + " A at time - " + eloadOnPkt.dStartTime.ToString("##.####") + "S";
                    }
                    // Voltage is averaged from 10 ms after load-on over the time up to the
                    // load-off packet.
                    double startTime = eloadOnPkt.dStartTime + 0.01;
                    actVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), startTime,
                                Math.Abs(startTime - eloadOffPkt.dStartTime), true);

                    // Example: 9 V passes from 8.55 to 9.45 V and gives Warning from 8.10 to 9.90
                    // V.
                    double msrUncertaininity = (vbusVoltExpected * 0.05);
                    double tolerance = msrUncertaininity + msrUncertaininity;
                    double minAcceptLimit = (vbusVoltExpected - msrUncertaininity);
                    double maxAcceptLimit = (vbusVoltExpected + msrUncertaininity);
                    double minWardLimit = (vbusVoltExpected - tolerance);
                    double maxWardLimit = (vbusVoltExpected + tolerance);
                    secVoltTest.MapPacketDetails(startTime, secVoltTest);
                    if (actVolt >= minAcceptLimit && actVolt <= maxAcceptLimit)
                    {
                        secVoltTest.UpdateTestResult(TestResult.Pass);
                    }
                    else if (actVolt >= minWardLimit && actVolt <= maxWardLimit)
                    {
                        secVoltTest.UpdateTestResult(TestResult.Warning);
                    }
                    else if (actVolt < minWardLimit || actVolt > maxWardLimit)
                    {
                        secVoltTest.UpdateTestResult(TestResult.Failure);

                    }
                    // When the current block was skipped, tempDescription is null, and the
                    // concatenation treats it as an empty string.
                    secVoltTest.UpdateTestDesc(tempDescription + "Vbus voltage measurement - " + Math.Round(actVolt, 3).ToString() + "V at time - " + eloadOnPkt.dStartTime.ToString("##.####") + "S");
                }
                else
                {
                    secVoltTest.UpdateTestResult(TestResult.Exception);
                    secVoltTest.UpdateTestDesc("Tester did not detect eload configuration data for load current " + requestMsg.EloadConfiguredLoad.ToString("0.###") + "A.");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "eloadOnPkt || eloadOffPkt");
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> ValidateVbusWhenLoading()" + Ex);
            }
            return secVoltTest;
        }

        /// <summary>
        /// Returns the first GFX_R_Set_Vconn assertion whose MsgInd equals eloadPktIndex and whose
        /// configured load lies inside GetLoadCurrentMinMaxLimit(setLoadValue, 0.1). Otherwise it
        /// returns null. An index match with a load outside the window is skipped, and the scan
        /// continues.
        /// </summary>
        private PDMessage GetEloadPacket(int eloadPktIndex, double setLoadValue)
        {
            PDMessage eloadPktLcl = null;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Assertion Count: " + m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CCLine Count: " + m_TstrComm.m_StrmSrv.GetCCLineMsg.Count);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Assertion Details : ");
                // List is searched againt the load on and off packets
                // Eload message index is used for uniqueness
                for (int i = 0; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    eloadPktLcl = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "EloadPkt-msgType: " + eloadPktLcl.msgType.DeclaredName() + "EloadPkt.MsgInd: " + eloadPktLcl.MsgInd.ToString());

                    if (eloadPktLcl.msgType == MsgType.GFX_R_Set_Vconn && eloadPktLcl.MsgInd == eloadPktIndex)
                    {
                        double minLmt, maxLmt;
                        ModuleHelper.GetLoadCurrentMinMaxLimit(setLoadValue, 0.1,
                            out minLmt, out maxLmt);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "expected:" + eloadPktLcl.EloadConfiguredLoad.ToString() + "maxLimit: " + maxLmt.ToString() + "minLimit: " + minLmt.ToString());

                        if (eloadPktLcl.EloadConfiguredLoad >= minLmt &&
                            eloadPktLcl.EloadConfiguredLoad <= maxLmt) return eloadPktLcl;
                    }

                    // Cleared on every non-matching entry, so the value after the loop is never a
                    // rejected packet.
                    eloadPktLcl = null;
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> GetEloadPacket()" + Ex);
            }
            // Reached only when nothing matched or an exception occurred, so the log names the
            // missing index and load.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> Missing Eload Index :" + eloadPktIndex.ToString() + " Load :" + setLoadValue.ToString() + " Time :" + DateTime.Now.ToString());
            return null;
        }

        /// <summary>
        /// Adds a Failure sub-test for every message in [startIndex, stopIndex) whose type is
        /// listed in pktsToValidate, quoting its one-based index. With the default stopIndex of 0
        /// nothing is checked.
        /// </summary>
        public void CheckIfPDMessegePresent(PDTestResult testResultObj, List<MsgType> pktsToValidate, int startIndex = 0, int stopIndex = 0)
        {
            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    PDMessage currpkt = m_TstrComm.m_StrmSrv.GetCCLineMsg[i];
                    if (pktsToValidate.Contains(currpkt.msgType))
                    {
                        PDSecTest secTest = new PDSecTest(testResultObj.TestName, "", TestResult.Not_Executed);
                        secTest.UpdateTestResult(TestResult.Failure);
                        secTest.UpdateTestDesc("Unexpected packet detected in PD protocol capture : " + currpkt.msgType.DeclaredName() + " at index #" + (i + 1).ToString(), i + 1);
                        testResultObj.AddSecTest(secTest);
                    }
                }
            }
            catch (Exception Ex)
            {
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4_0_Factory-> CheckIfPDMessegePresent()" + Ex);
            }
        }

        /// <summary>
        /// Returns the start time of the Occurrence-th QC assertion (zero-based) with the given
        /// data-line and channel operation, or 0 when there are not that many. Example: Occurrence
        /// 1 returns the second match. A 0 result cannot be told apart from a match at time 0.
        /// </summary>
        public double GetDpDnAssertionPacketTime(Datachannelmsg datachannelmsg, ChanelOpermsg chanelOpermsg, int Occurrence = 0)
        {
            int countCounter = 0;
            double PacketTimeStamp = 0;
            List<PDMessage> pDMessage = m_TstrComm.m_StrmSrv.GetAssertionMsgs;
            PDMessage PDMsg = null;
            for (int i = 0; i < pDMessage.Count; i++)
            {
                PDMsg = pDMessage[i];
                if (PDMsg.msgTypeSec == MsgTypeSec.QC_ASSERT_MSG)
                {
                    if (PDMsg.QCField.D_plusor_minus == datachannelmsg && PDMsg.QCField.Channel_oper == chanelOpermsg)
                    {
                        if (Occurrence == countCounter)
                        {
                            PacketTimeStamp = PDMsg.dStartTime;
                            break;
                        }
                        else countCounter++;
                    }
                }
            }
            return PacketTimeStamp;
        }

        #endregion

        #region Qc4_1/PPS5
        /// <summary>
        /// Function for Qc4_1/PPS5 TC_3_CR_Mode_Current_Limit_Test
        /// </summary>
        public void TC_3_CR_Mode_Current_Limit_Test(TestCaseDetails testObj)
        {
            // For each APDO in the DUT's source capabilities, raises a fold-back load in 0.05 A
            // steps from 0.25 A below the request. Each step's current is checked against the
            // request, and OMF is checked once the load exceeds the PPS current-limit maximum.
            // When the load is removed, Vbus recovery is checked. Up to four sub-tests are added
            // per APDO. The cleanup after the try always runs, even after an exception.
            try
            {
                VIFElementClass maxCurrentApdoElement_CTS = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SPR_APDO_IMax);
                bool VIFValStatus = ModuleHelper.TryGetVIFElementStatus_New(maxCurrentApdoElement_CTS, testObj.TestResultObject, USB_PD_Module_C2_Enums.SPR_APDO_IMax, true);
                if (VIFValStatus)
                {
                    // The VIF value is divided by 1000. Example: 3000 becomes 3.0.
                    double ValCurrent = maxCurrentApdoElement_CTS.SpecVal;
                    ValCurrent = ValCurrent / 1000;
                    // A missing or non-positive value stops the test as Exception before the
                    // contract is simulated.
                    if (ValCurrent <= 0)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Exception);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded", -1, false);
                    }
                    else
                    {
                        // The Vbus drop interrupt and e-load index handling are enabled for the
                        // test and both are switched off again in the cleanup at the end.
                        objTester.SptVbusDropInterupt(true);
                        objTester.SetEloadIndexToFwHandel(true);
                        ReturnStatus retPdc = m_TstrComm.SimulatePDContract(ControllerConfigEnum.QC4x0_Initial, RpValue.USBDefault, null, new Configure_PDC(MsgType.PD_APDO_Request),
                            testObj.DisplayName, true,  new List<LSADC_Channel>() {LSADC_Channel.Vbus_I,LSADC_Channel.Vbus_V}
                        , true,
                        2, 8, true, false, true, false, false,true,true);
                        // The PDO list is read from the capture whether or not the contract
                        // succeeded; it is used only on success.
                        PDOList = objHelper.GetPDOList_SrcPkt(m_TstrComm.m_StrmSrv.GetCCLineMsg);
                        int iApdoIndex = -1;
                        if (retPdc.Status)
                        {
                            if (PDOList.Count > 0)
                            {
                                for (int i = 0; i < PDOList.Count; i++)
                                {
                                    if (PDOList[i].supplytype == PowerSupplyType.APDO)
                                    {
                                        // Starts at -1, is bumped once per APDO, and is also
                                        // overwritten with each found packet index. The value
                                        // passed for the next APDO therefore continues from the
                                        // previous APDO's last packet.
                                        iApdoIndex++;
                                        PDTestResult pdResult = new PDTestResult(testObj.DisplayName + "_" + PDOList[i].supplytype.DeclaredName() + "_" + (i + 1).ToString(), i + 1);

                                        PDSecTest secTestVoltRange = new PDSecTest("Vbus Range Test", "", TestResult.Pass);
                                        PDSecTest secVbusRecovery = new PDSecTest("Vbus Recovery Test", "Check if DUT recovered after removing load", TestResult.Pass);
                                        PDSecTest secTestIfSuccess = new PDSecTest("Current Fold Back Test", "DUT triggered current fold back at : ", TestResult.Pass);
                                        PDSecTest omfFlagCheck = new PDSecTest("OMF flag test in case of over current", "", TestResult.Pass);
                                        double requestCrnt = PDOList[i].Current;
                                        double minVolatgeCheckVal = PDOList[i].MinVoltage;
                                        double indexVolt = PDOList[i].Voltage;
                                        if (PDOList[i].m_PPS_PowerLimited)
                                        {
                                            if (ValCurrent >= (indexVolt) * (requestCrnt))
                                            {
                                                requestCrnt = Math.Floor(ValCurrent / (indexVolt));
                                            }
                                        }
                                        // Load step per iteration.
                                        double Increment = 0.050;
                                        objTester.SendCommand(new PDCommandParameter(MsgType.Sec_Revision_Status, SOP_TYPE.SOP, VDM_CMD.PD30_Test_1_Start));
                                        m_TstrComm.WaitFor(Utility.WAIT_TIME_100MS);
                                        // Configures the fold-back stepping with a 5.5 A ceiling,
                                        // the same value at which the loop below stops without a
                                        // trigger.
                                        PpsHelper.Configure_ELoadCurrentMode(pdResult, PDOList, i,
                                            indexVolt, requestCrnt, Increment, null, 4.2, EloadMode.FoldBack, 5.5);
                                        m_TstrComm.WaitFor(Utility.WAIT_TIME_1000MS);
                                        // The load is switched off and an assertion timestamp
                                        // inserted, and the 5 s wait lets these reach the capture
                                        // before it is searched.
                                        objTester.ConfigEload(iEloadInd, 0, true, 0, false, 0, VCONNLoading.VCONN_LoadingOff);
                                        objTester.InsertAssertionMessageListTimestamp(1, 1);
                                        m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                                        ValidateMsgSeq valQcEntrySeq = new ValidateMsgSeq(MsgType.SinkReqPDMsg, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                                        ValidateMsgSeq valQcExitSeq = new ValidateMsgSeq(MsgType.PD_ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                                        // The Accept to PS_RDY check runs only when request to
                                        // Accept was found.
                                        if (objHelper.ValidatePDmsg_VDMmsgSeq(pdResult, m_TstrComm.m_StrmSrv.GetCCLineMsg, valQcEntrySeq, valQcExitSeq, false, false, false, false) == true)
                                        {
                                            valQcEntrySeq = new ValidateMsgSeq(MsgType.PD_ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                                            valQcExitSeq = new ValidateMsgSeq(MsgType.PD_PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                                            objHelper.ValidatePDmsg_VDMmsgSeq(pdResult, m_TstrComm.m_StrmSrv.GetCCLineMsg, valQcEntrySeq, valQcExitSeq, false, false, false, false);
                                        }

                                        Boolean TestCompleted = false;
                                        double tolerance = 0.25;
                                        // Example: a 3.0 A request starts the search at 2.75 A.
                                        double vBusILoad = Math.Round((requestCrnt - tolerance), 3);
                                        decimal dbVbusLT = (decimal)vBusILoad;
                                        // -1 on the first pass, 0.025 A afterwards. A packet at or
                                        // below it counts as the load being removed.
                                        double iEloadNegTol = -1;
                                        int sm_OmIndx = 0;
                                        int iCount = 0;
                                        PDMessage OnOffMsg_act = null;
                                        while (!TestCompleted)
                                        {
                                            int statOnOffIndex = PpsHelper.GetEloadPacketIndex(iApdoIndex, vBusILoad, iEloadNegTol, iCount, sm_OmIndx);

                                            if (statOnOffIndex >= 0)
                                            {
                                                iApdoIndex = statOnOffIndex;
                                                PDMessage startPacket = m_TstrComm.m_StrmSrv.GetAssertionMsgs[iApdoIndex];
                                                // Waits for ADC data up to 0.5 s after the packet,
                                                // then averages 50 ms to 300 ms after it.
                                                FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(startPacket.dStartTime + 0.5);
                                                double minV, maxV;

                                                double vBusMinMaxLC = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V),
                                                    startPacket.dStartTime + 0.05, 0.25, out minV, out maxV, true);
                                                double vBusMsrValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_I),
                                                    startPacket.dStartTime + 0.05, 0.25, true);

                                                // If Vbus dipped below the APDO's minimum voltage,
                                                // the recovery window is built around 5.0 V instead
                                                // of the APDO voltage.
                                                if (minV < minVolatgeCheckVal)
                                                    indexVolt = 5.0;

                                                // Reaching 5.5 A without a trigger ends the loop
                                                // with that note in the fold-back description.
                                                if (startPacket.EloadConfiguredLoad >= 5.5)
                                                {
                                                    secTestIfSuccess.TestDesc += "DUT did not trigger over current condition, Max load applied is 5.5A";
                                                    TestCompleted = true;
                                                }

                                                // Load removal marks the fold-back point. Recovery
                                                // is checked one second after the packet over 250
                                                // ms.
                                                if (startPacket.EloadConfiguredLoad <= iEloadNegTol)
                                                {
                                                    // Check the voltage after removing current load.
                                                    double msrVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V),
                                                        startPacket.dStartTime + 1, 0.25, true);
                                                    // The ±10 % window is built around the reference
                                                    // voltage for this PDO.
                                                    double lowerLimit = indexVolt * (1 - (10.0 / 100));
                                                    double upperLimit = indexVolt * (1 + (10.0 / 100));
                                                    if (msrVolt < lowerLimit || msrVolt > upperLimit)
                                                        secVbusRecovery.UpdateTestResult(TestResult.Failure);
                                                    else
                                                        secVbusRecovery.UpdateTestResult(TestResult.Pass);
                                                    secVbusRecovery.UpdateTestDesc("Vbus levels after removal of applied load : " + msrVolt.ToString("0.####") + "V valid range [ " + lowerLimit.ToString("0.####") + "~" + upperLimit.ToString("0.####") + " ]V");
                                                    // The fold-back point reported is the load of the
                                                    // packet before removal.
                                                    secTestIfSuccess.TestDesc += OnOffMsg_act.EloadConfiguredLoad.ToString("0.####") + "A";
                                                    TestCompleted = true;
                                                }
                                                else
                                                {

                                                    #region Pps current
                                                    double minRequiredCurrent = requestCrnt - tolerance;
                                                    double IloadMax_atIndx = requestCrnt * 0.8;
                                                    double presentCurrentUpperLimit = requestCrnt + 0.25;
                                                    // Example: a 3.0 A request fails once more than 3.25
                                                    // A is measured.
                                                    if (vBusMsrValue > presentCurrentUpperLimit)
                                                    {
                                                        secTestVoltRange.UpdateTestResult(TestResult.Failure);
                                                        secTestVoltRange.UpdateTestDesc(string.Format("DUT Allowed to drawn more current [{0}A], than advertised max current at {1}", vBusMsrValue, startPacket.dStartTime));
                                                    }
                                                    else
                                                    {
                                                        secTestVoltRange.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    double iPpsCLMin, iPpsCLMax;
                                                    // OMF is checked only when the configured load
                                                    // exceeds the maximum from iPpsCLNew.
                                                    PDSpecLimits.iPpsCLNew(requestCrnt, out iPpsCLMin, out iPpsCLMax);
                                                    if (startPacket.EloadConfiguredLoad > iPpsCLMax)
                                                    {
                                                        bool omfFlagHighWhileCurrentMaxValid, omfFlaglowWhileCurrentMaxInValid;
                                                        int omfStatusIndex =
                                                            PpsHelper.CheckifOmfFlagSet(startPacket, omfFlagCheck, out omfFlagHighWhileCurrentMaxValid, out omfFlaglowWhileCurrentMaxInValid);

                                                        if (omfFlagHighWhileCurrentMaxValid == false && omfStatusIndex > 0)
                                                        {
                                                            omfFlagCheck.UpdateTestResult(TestResult.Failure);
                                                            omfFlagCheck.UpdateTestDesc(string.Format("OMF Flag not set in PPS status #{0} when applying load of {1}A.", omfStatusIndex, startPacket.EloadConfiguredLoad));
                                                        }
                                                    }
                                                    secTestVoltRange.UpdateTestDesc("Load is set to " + startPacket.EloadConfiguredLoad.ToString("##.##") + "A, Measurement : voltage" + vBusMinMaxLC.ToString("##.##") + "V , current " + vBusMsrValue.ToString("##.##") + "A, and time " + startPacket.dStartTime.ToString() + "s ,");

                                                    #endregion
                                                }
                                                // Prepares the next search: expected load plus one
                                                // step, and the packet to search after.
                                                iEloadNegTol = 0.025;
                                                vBusILoad = Math.Round((vBusILoad + Increment), 3);
                                                sm_OmIndx = startPacket.MsgInd;
                                                OnOffMsg_act = startPacket;
                                            }
                                            else
                                            {
                                                // When no packet is found for the expected load, the
                                                // APDO result is Exception and the loop ends.
                                                TestCompleted = true;
                                                pdResult.UpdateTestResult(TestResult.Exception);
                                                pdResult.UpdateTestDesc("Tester did not detect eload configuration data for load current " + vBusILoad.ToString("0.###") + "A.", -1, false);
                                            }
                                            iCount = 1;
                                        }
                                        pdResult.AddSecTest(secTestVoltRange);
                                        pdResult.AddSecTest(secVbusRecovery);
                                        pdResult.AddSecTest(secTestIfSuccess);
                                        pdResult.AddSecTest(omfFlagCheck);
                                        testObj.TestResultObject.AddTest(pdResult);
                                    }
                                }

                            }

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(retPdc.PDCtestRes);
                            testObj.TestResultObject.UpdateTestDesc(retPdc.GetError(), -1, false);
                        }
                    }

                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_PPS_Factory-> TC_3_CR_Mode_Current_Limit_Test()" + Ex);
            }
            // Cleanup: the interrupt is disabled, capture stopped, e-load index handling released
            // and the e-load switched off.
            objTester.SptVbusDropInterupt(false);
            m_TstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTester.SetEloadIndexToFwHandel(false);
            objTester.ConfigEload(iEloadInd, 0, false, 0, false, 0, VCONNLoading.VCONN_LoadingOff);
        }
        /// <summary>
        /// Function for Qc4_1/PPS5 TC_17_Transition_Between_From_And_To_Quick_Charge_Mode_Test
        /// </summary>
        public void Config_QC17_Mode_Transition (TestCaseDetails testObj, Configure_PDC pdcret)
        {
            // Puts the controller into QC legacy mode, then builds and sends one firmware group.
            // The group enables the e-load, connects D+ and D-, and steps the data lines through
            // 0.6 V and 3.3 V combinations with return-point, sleep and temperature settings. It
            // then sends a PPS request and ends by reconnecting the lines and disabling QC legacy
            // e-load. Vbus is then graded at each step: 4.75–5.5 V, 8.55–9.9 V and 11.4–13.2 V,
            // plus a pull-down check of at most 0.8 V. The restore calls after the try run on
            // every path.
            objTester.SetControllerConfiguration(ControllerConfigEnum.VBUSOnly_Cr); //Change to CR
            objTester.SetControllerConfiguration(ControllerConfigEnum.CoontrollerAutoCloseQC_VDM_CMD_IN);
            m_TstrComm.WaitFor(Utility.WAIT_TIME_100MS);
            objTester.SetControllerConfiguration(ControllerConfigEnum.CopyProtocolCaptureMode);
            objTester.SetControllerConfiguration(ControllerConfigEnum.QC_Entry_Comm);
            objTester.SetControllerConfiguration(ControllerConfigEnum.QC_Entry_NoComm);
            m_TstrComm.WaitFor(Utility.WAIT_TIME_200MS);
            objTester.SetControllerConfiguration(ControllerConfigEnum.Msg_Not_Filter);
            objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.DataDefaultMode, TesterDisableMessages.iVbusChangedAssert, TesterDisableMessages.BCLegacyMode, TesterDisableMessages.DpDnCLKConnect }, false, true);
            objTester.SetControllerConfiguration(ControllerConfigEnum.QC_Entry_Comm);
            m_TstrComm.WaitFor(Utility.WAIT_TIME_200MS);
            objTester.QC_Legacy_start_Cmd(true);
            m_TstrComm.WaitFor(Utility.WAIT_TIME_200MS);
            // Tester communication stays off while the group is built, so the tester calls below
            // only produce buffer contents for the group.
            objTester.IsTesterCommEn = false;
            try
            {
                int lastCCLineMsgInd = 0;
                // Apply at least 5.9 volts so that the eload is turned on
                double Returnvolt = Math.Max(pdcret.dVoltage, 5.9);
                FwMsgGrp Block00 = new FwMsgGrp();
                Block00.cfgType = FwMsgCfgType.ConfigMsgGrp;
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.QC2_0_EloadEnable, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS));
                // These host waits run while the group is still being built, before
                // ConfigGroupMsgs is called.
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);

                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_500MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_500MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.CfgCmdSet, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.LoadOffStatus_Cr, Utility.WAIT_TIME_500MS));
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 3.3, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.CfgCmdSet, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.QC_RETURNPOINT_FDBAK_RLY_Off, Utility.WAIT_TIME_4000MS));
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.CfgCmdSet, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.SleepBeforeConfig, Utility.WAIT_TIME_10MS));
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.CfgCmdSet, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.RLY_AutoTemperature, Utility.WAIT_TIME_10MS));
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.CfgCmdSet, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.NoConfig, Utility.WAIT_TIME_200MS));
                lastCCLineMsgInd = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                FwMsgCfg sinkRequestMsg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                sinkRequestMsg.UpdateHeader(MsgType.SinkReqPDMsg, 2, 1);
                // The request uses Returnvolt, the contract voltage raised to at least 5.9 V.
                // Example: 5.0 V becomes 5.9 V, and 9.0 V stays 9.0 V.
                objTester.RequestPacketSetting_PPS(USbRegCode.QqPtBlk6_State, pdcret.PDOIndex, Returnvolt, pdcret.OperCurrent, false, false, Request_Cfg_Type.ConfigRequest, true, 1, false, false);
                sinkRequestMsg.RxExpTimer = Utility.WAIT_TIME_2000MS;
                sinkRequestMsg.TxTimer = Utility.WAIT_TIME_2000MS;
                byte[] data = objTester.m_databuffer_PDC;
                // Same packing as elsewhere: the last four buffer bytes, last one most
                // significant.
                uint request = (uint)(data[data.Length - 1] << 24 | data[data.Length - 2] << 16 | data[data.Length - 3] << 8 | data[data.Length - 4]);
                sinkRequestMsg.UpdatePayload(new List<uint>() { request });
                Block00.msgList.Add(sinkRequestMsg);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                Block00.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.QC2_0_EloadEnable, false, DpDnExtSwitch.DPDN_VOLTAGE_BOTH_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_2000MS));
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                // Communication is turned back on only now, so the whole group is configured and
                // then started with SR_VDM_Config.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(Block00, FwMsgGroupCategory.QcTransGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SR_VDM_Config);
                
                // Waits for the firmware to report the group executed, then waits on Vdd and reads
                // the remaining packets before checking.
                m_TstrComm.VerifyIfFwConfigurationExecuted(300);
                PpsHelper.QC4WaitTimer(Utility.WAIT_TIME_5000MS, (int)LSADC_Channel.Vdd);
                PpsHelper.Read_All_Packets_Dynamic_Delay(Utility.WAIT_TIME_500MS, 6);
                objTester.IsTesterCommEn = false;
                // Fewer than five assertion messages means the transitions were not captured, and
                // no sub-tests are added.
                if (!(m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count < 5))
                {
                    // Timestamps of the D+ release, the D+ 0.6 V and 3.3 V steps, and the second
                    // D- 0.6 V step are read from the assertion list.
                    double dDpReset = GetDpDnAssertionPacketTime(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.ReleaseChanel, 0);
                    double dDpIncrem = GetDpDnAssertionPacketTime(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, 0);
                    double dDpDecrem = GetDpDnAssertionPacketTime(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_dash, 0);
                    double dDnReset = GetDpDnAssertionPacketTime(Datachannelmsg.phy_decr_on_Dp_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, 1);
                    PDMessage pdmsgTmp1 = null, pdmsgTmp2 = null, pdmsgTmp3 = null;
                    // Default 12 s after the D- step, replaced by the PS_RDY start time when the
                    // request sequence is found.
                    double RequestTime = dDnReset + 12;
                    if (PpsHelper.GetRequestPacketSequence((int)pdcret.PDOIndex, pdcret.OperCurrent, Returnvolt, out pdmsgTmp1, out pdmsgTmp2, out pdmsgTmp3, 0, 0, 1).Status)
                        RequestTime = pdmsgTmp3.dStartTime;
                    // Vbus is judged 2 s after each line step over 100 ms. The reading before
                    // pull-down is taken 100 ms after the release over 10 ms.
                    double dbV_AsmIncreVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDpIncrem + 2, 0.1, true);
                    double dbV_AsmDecreVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDpDecrem + 2, 0.1, true);
                    double dbV_AsmDnVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDnReset + 2, 0.1, true);
                    double dbV_AsmDpReset_Vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDpReset + 0.1, 0.01, true);
                    // The data-line levels themselves are averaged over 500 ms from each step, to
                    // tell a tester problem from a DUT problem.
                    double dbV_AsmIDpInc = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdp), dDpIncrem, 0.5, true);
                    double dbV_AsmIDpDec = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdp), dDpDecrem, 0.5, true);
                    double dbV_AsmIDndec = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdn), dDnReset, 0.5, true);
                    double requestVbusMin, requestVbusMax;
                    double dbV_AsmRequestVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), RequestTime + 2, 5, out requestVbusMin, out requestVbusMax, true);
                    double returnpointMax5 = 5.5;
                    double returnpointMin5 = 4.75;
                    double returnpointMax9 = 9.9;
                    // Windows: 5 V step 4.75–5.5 V, 9 V step 8.55–9.9 V, 12 V step 11.4–13.2 V.
                    double returnpointMin9 = 9 * 0.95;
                    double returnpointMax12 = 12 * 1.1;
                    double returnpointMin12 = 12 * 0.95;
                    double pullDownMaxVoltage = 0.8;
                    PDTestResult QcReturnPointTimer = new PDTestResult("D+/D- Transtion checks", 0);

                    PDSecTest SubDpReset = new PDSecTest("Vbus Measurement before applying CCline pull down", "", TestResult.Not_Executed);
                    if (dbV_AsmDpReset_Vbus > pullDownMaxVoltage) SubDpReset.UpdateTestResult(TestResult.Failure);
                    else SubDpReset.UpdateTestResult(TestResult.Pass);
                    SubDpReset.UpdateTestDesc("DUT Vbus voltage measured before applying CCline pull down " + Math.Round(dbV_AsmDpReset_Vbus, 3).ToString() + " V, valid limit [" + 0.ToString() + "~" + pullDownMaxVoltage.ToString() + " V], at time " + (dDpReset + 0.1).ToString("##.####") + "s");
                    QcReturnPointTimer.AddSecTest(SubDpReset);

                    PDSecTest SubDpIncre = new PDSecTest("Applying 0.6V on Dp", "", TestResult.Not_Executed);
                    // D+ below 0.45 V means the tester did not apply the 0.6 V step, so Exception
                    // rather than a DUT failure.
                    if (dbV_AsmIDpInc < 0.45)
                    {
                        SubDpIncre.UpdateTestResult(TestResult.Exception);
                        SubDpIncre.UpdateTestDesc("Tester unable to apply 0.6V at Dp, Dp at  " + dbV_AsmIDpInc.ToString("##.##") + "V], at time " + dDpIncrem.ToString("##.####") + "s");
                    }
                    else if (dbV_AsmIncreVbus < returnpointMin5 || dbV_AsmIncreVbus > returnpointMax5) SubDpIncre.UpdateTestResult(TestResult.Failure);
                    else SubDpIncre.UpdateTestResult(TestResult.Pass);
                    SubDpIncre.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 0.6V]" + dbV_AsmIncreVbus.ToString("##.##") + " V, valid limit [" + returnpointMin5.ToString() + "~" + returnpointMax5.ToString() + " V], at time " + dDpIncrem.ToString("##.####") + "s");
                    QcReturnPointTimer.AddSecTest(SubDpIncre);

                    PDSecTest SubDpDecre = new PDSecTest("Applying 3.3V on Dp", "", TestResult.Not_Executed);
                    // D+ below 3.1 V likewise means the tester did not reach 3.3 V.
                    if (dbV_AsmIDpDec < 3.1)
                    {
                        SubDpDecre.UpdateTestResult(TestResult.Exception);
                        SubDpDecre.UpdateTestDesc("Tester unable to apply 3.3v on Dp, Dp at  " + dbV_AsmIDpDec.ToString("##.##") + "V], at time " + dDpDecrem.ToString("##.####") + "s");
                    }
                    else if (dbV_AsmDecreVbus < returnpointMin9 || dbV_AsmDecreVbus > returnpointMax9) SubDpDecre.UpdateTestResult(TestResult.Failure);
                    else SubDpDecre.UpdateTestResult(TestResult.Pass);
                    SubDpDecre.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 3.3 and D- at 0.6V]" + dbV_AsmDecreVbus.ToString("##.##") + " V, valid limit [" + returnpointMin9.ToString() + "~" + returnpointMax9.ToString() + " V], at time " + dDpDecrem.ToString("##.####") + "s");
                    QcReturnPointTimer.AddSecTest(SubDpDecre);

                    PDSecTest SubDnDecre = new PDSecTest("Applying 0.6V on Dn", "", TestResult.Not_Executed);
                    if (dbV_AsmIDndec < 0.45)
                    {
                        SubDnDecre.UpdateTestResult(TestResult.Exception);
                        SubDnDecre.UpdateTestDesc("Tester unable to apply 0.6V at Dn, Dn at  " + dbV_AsmIDndec.ToString("##.##") + "V], at time " + dDnReset.ToString("##.####") + "s");
                    }
                    else if (dbV_AsmDnVbus < returnpointMin12 || dbV_AsmDnVbus > returnpointMax12) SubDnDecre.UpdateTestResult(TestResult.Failure);
                    else SubDnDecre.UpdateTestResult(TestResult.Pass);
                    SubDnDecre.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 0.6 and D- at 0.6V]" + dbV_AsmDnVbus.ToString("##.##") + " V, valid limit [" + returnpointMin12.ToString() + "~" + returnpointMax12.ToString() + " V], at time " + dDnReset.ToString("##.####") + "s");
                    QcReturnPointTimer.AddSecTest(SubDnDecre);
                    testObj.TestResultObject.AddTest(QcReturnPointTimer);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4 -> Config_QC17_Mode_Transition() " + Ex);
            }
            // Restores communication, stops QC legacy mode and reapplies the relay, sleep and
            // auto-temperature configurations, after success or failure.
            objTester.IsTesterCommEn = true;
            objTester.QC_Legacy_start_Cmd(false, false);
            objTester.SetControllerConfiguration(ControllerConfigEnum.QC_RETURNPOINT_FDBAK_RLY_Off);
            objTester.SetControllerConfiguration(ControllerConfigEnum.SleepBeforeConfig);
            objTester.SetControllerConfiguration(ControllerConfigEnum.RLY_AutoTemperature);
        }

        /// <summary>
        /// Function for Qc4_1/PPS5 TC_18_DP_DN_Transition_Check_Test
        /// </summary>
        public void RunTime_Config_QC_18_Dp_Dn_Transition_Check(TestCaseDetails testObj)
        {
            // Drives the D+/D- sequence with direct tester calls spaced by host waits, instead of
            // a firmware group. The FwMsgCfg objects returned by GetQCTrans_Cfg_Commands are
            // discarded. Vbus must then be 4.75–5.5 V at the D+ 0.6 V step and at the second D-
            // 0.6 V step. Any exception marks the test Failure through ExceptionHandle.
            try
            {
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.QC2_0_EloadEnable, true, DpDnExtSwitch.NONE, 0.0,
                        ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_5000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 3.3, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS);
                m_TstrComm.WaitFor(Utility.WAIT_TIME_2000MS);
                // Packets are read before and after disabling the legacy e-load, so the assertions
                // are in the capture before they are searched.
                PpsHelper.Read_All_Packets_Dynamic_Delay(Utility.WAIT_TIME_500MS, 6);
                GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.QC2_0_EloadEnable, false, DpDnExtSwitch.NONE, 0.0,
                            ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS);
                PpsHelper.Read_All_Packets_Dynamic_Delay(Utility.WAIT_TIME_500MS, 6);
                // At least five assertion messages are needed before timestamps are looked up, or
                // no sub-test is added.
                if (!(m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count < 5))
                {
                    // The D- time is the second matching assertion (occurrence 1), since the same
                    // operation appears more than once in the sequence.
                    double dDpstTime = GetDpDnAssertionPacketTime(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown);
                    double dDndstTime = GetDpDnAssertionPacketTime(Datachannelmsg.phy_decr_on_Dp_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, 1);
                    double dDpVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDpstTime + 2, 0.1, true);
                    double dDnVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDndstTime + 2, 0.1, true);
                    double dDpLevel = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdp), dDpstTime, 0.5, true);
                    double dDnLevel = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdn), dDndstTime, 0.5, true);
                    // Both steps use the 5 V window.
                    double maxValidVoltage = 5.5;
                    double minValidVoltage = 4.75;
                    PDTestResult QcDPDNTransition = new PDTestResult("D+/D- Transition test", 0);
                    PDSecTest SubDp_Reset = new PDSecTest("Applying 0.6V on Dp", "", TestResult.Not_Executed);
                    SubDp_Reset.MapPacketDetails(dDpstTime, SubDp_Reset);
                    // Below 0.45 V on the data line means the tester did not apply the level, so
                    // Exception.
                    if (dDpLevel < 0.45)
                    {
                        SubDp_Reset.UpdateTestResult(TestResult.Exception);
                        SubDp_Reset.UpdateTestDesc("Tester unable to apply 0.6V at Dp, Dp at  " + dDpLevel.ToString("##.##") + "V], at time " + dDpstTime.ToString() + " s");
                    }
                    else if (dDpVoltage < minValidVoltage || dDpVoltage > maxValidVoltage) SubDp_Reset.UpdateTestResult(TestResult.Failure);
                    else SubDp_Reset.UpdateTestResult(TestResult.Pass);
                    SubDp_Reset.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 0.6V]" + dDpVoltage.ToString("##.##") +
                     " V, valid limit [" + minValidVoltage.ToString() + "~" + maxValidVoltage.ToString() + " V], at time " + dDpstTime.ToString() + " s");
                    QcDPDNTransition.AddSecTest(SubDp_Reset);
                    PDSecTest SubDn_Reset = new PDSecTest("Applying 0.6V on Dn", "", TestResult.Not_Executed);
                    SubDn_Reset.MapPacketDetails(dDndstTime, SubDn_Reset);
                    if (dDnLevel < 0.45)
                    {
                        SubDn_Reset.UpdateTestResult(TestResult.Exception);
                        SubDn_Reset.UpdateTestDesc("Tester unable to apply 0.6V at Dn, Dn at  " + dDnLevel.ToString("##.##") + "V], at time " + dDndstTime.ToString() + " s");
                    }
                    else if (dDnVoltage < minValidVoltage || dDnVoltage > maxValidVoltage) SubDn_Reset.UpdateTestResult(TestResult.Failure);
                    else SubDn_Reset.UpdateTestResult(TestResult.Pass);
                    SubDn_Reset.UpdateTestDesc("DUT Vbus voltage measured at [D- at 0.6V and D+ at 0.6V]" + dDnVoltage.ToString("##.##") +
                     " V, valid limit [" + minValidVoltage.ToString() + "~" + maxValidVoltage.ToString() + " V], at time " + dDndstTime.ToString() + "s");
                    QcDPDNTransition.AddSecTest(SubDn_Reset);
                    testObj.TestResultObject.AddTest(QcDPDNTransition);
                }
            }
            catch (Exception e)
            {
                // Any exception becomes a Failure with a generic description through
                // ExceptionHandle.
                ExceptionHandle(e.ToString(), testObj);
            }
        }


        /// <summary>
        /// Puts the data lines through a fixed sequence of levels in QC legacy mode, with direct
        /// calls and 4 s host waits, and then leaves legacy mode. Six waits make about 24 s.
        /// Nothing is measured or recorded.
        /// </summary>
        public void checkConfig()
        {
            m_TstrComm.objTester.QC_Legacy_start_Cmd(true);

            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.FloatBothDpDn();

            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.DataLinesVoltageSetting(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, false, ChanelOpermsg.Preload_Neg6V_Asrt);
            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.DataLinesVoltageSetting(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_dash, false, ChanelOpermsg.Preload_Neg6V_Asrt);
            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.DataLinesVoltageSetting(Datachannelmsg.phy_decr_on_Dp_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, false, ChanelOpermsg.Preload_Neg6V_Asrt);
            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.DataLinesVoltageSetting(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, false, ChanelOpermsg.Preload_Neg6V_Asrt);
            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.DataLinesVoltageSetting(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, false, ChanelOpermsg.Preload_Neg6V_Asrt);
            m_TstrComm.WaitFor(4000);

            m_TstrComm.objTester.QC_Legacy_start_Cmd(false);
        }

        /// <summary>
        /// Firmware-group form of the D+/D- transition test. The line sequence is sent as one group
        /// and the e-load disable as a second group, and Vbus is graded as in the direct version.
        /// The result object is returned even after an exception, possibly with no sub-tests.
        /// Communication is left on at exit.
        /// </summary>
        public PDTestResult Config_QC_18_Dp_Dn_Transition_Check()
        {
            objTester.IsTesterCommEn = true;
            // Result object
            PDTestResult QcDPDNTransition = new PDTestResult("D+/D- Transition test", 0);
            try
            {
                FwMsgGrp pktBlock1 = new FwMsgGrp();
                pktBlock1.cfgType = FwMsgCfgType.ConfigMsgGrp;
                // Communication is off while the group's entries are produced and is switched on
                // only to send the group.
                objTester.IsTesterCommEn = false;
                // Initial Cmd configutration
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.QC2_0_EloadEnable, true, DpDnExtSwitch.NONE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.Connect_Disconnect, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.0, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 3.3, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DPVOLTAGE_BOTH_PLUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_4000MS));
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.VoltageLevel_config, true, DpDnExtSwitch.DNVOLTAGE_BOTH_MINUS_ENABLE, 0.6, ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_100MS));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(pktBlock1, FwMsgGroupCategory.QcTransGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SR_VDM_Config);

                // Verify if execution is done
                m_TstrComm.VerifyIfFwConfigurationExecuted(300);
                PpsHelper.Read_All_Packets_Dynamic_Delay(Utility.WAIT_TIME_500MS, 6);

                objTester.IsTesterCommEn = false;
                pktBlock1 = new FwMsgGrp();
                pktBlock1.msgList.Add(GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands.QC2_0_EloadEnable, false, DpDnExtSwitch.NONE, 0.0,
                            ControllerConfigEnum.QC_EloadOnly_NoDpDn, Utility.WAIT_TIME_1000MS));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(pktBlock1, FwMsgGroupCategory.QcTransGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SR_VDM_Config);

                // Verify if execution is done
                m_TstrComm.VerifyIfFwConfigurationExecuted(300);
                PpsHelper.Read_All_Packets_Dynamic_Delay(Utility.WAIT_TIME_500MS, 6);

                // Same gate and checks as the direct version: five or more assertions, the first
                // D+ 0.6 V step and the second D- 0.6 V step, and a 4.75–5.5 V window.
                if (!(m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count < 5))
                {
                    double dDpstTime = GetDpDnAssertionPacketTime(Datachannelmsg.Dp_incr_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown);
                    double dDndstTime = GetDpDnAssertionPacketTime(Datachannelmsg.phy_decr_on_Dp_0_6_V_Asrt, ChanelOpermsg.Preload_Unkown, 1);
                    double dDpVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDpstTime + 2, 0.1, true);
                    double dDnVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vbus_V), dDndstTime + 2, 0.1, true);
                    double dDpLevel = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdp), dDpstTime, 0.5, true);
                    double dDnLevel = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)(LSADC_Channel.Vdn), dDndstTime, 0.5, true);
                    double maxValidVoltage = 5.5;
                    double minValidVoltage = 4.75;
                    PDSecTest SubDpReset = new PDSecTest("Applying 0.6V on Dp", "", TestResult.Not_Executed);
                    SubDpReset.MapPacketDetails(dDpstTime, SubDpReset);
                    if (dDpLevel < 0.45)
                    {
                        SubDpReset.UpdateTestResult(TestResult.Exception);
                        SubDpReset.UpdateTestDesc("Tester unable to apply 0.6V at Dp, Dp at  " + dDpLevel.ToString("##.##") + "V], at time " + dDpstTime.ToString() + " s");
                    }
                    else if (dDpVoltage < minValidVoltage || dDpVoltage > maxValidVoltage) SubDpReset.UpdateTestResult(TestResult.Failure);
                    else SubDpReset.UpdateTestResult(TestResult.Pass);
                    SubDpReset.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 0.6V]" + dDpVoltage.ToString("##.##") +
                      " V, valid limit [" + minValidVoltage.ToString() + "~" + maxValidVoltage.ToString() + " V], at time " + dDpstTime.ToString() + " s");
                    QcDPDNTransition.AddSecTest(SubDpReset);
                    PDSecTest SubDn_Reset = new PDSecTest("Applying 0.6V on Dn", "", TestResult.Not_Executed);
                    SubDn_Reset.MapPacketDetails(dDndstTime, SubDn_Reset);
                    if (dDnLevel < 0.45)
                    {
                        SubDn_Reset.UpdateTestResult(TestResult.Exception);
                        SubDn_Reset.UpdateTestDesc("Tester unable to apply 0.6V at Dn, Dn at  " + dDnLevel.ToString("##.##") + "V], at time " + dDndstTime.ToString() + " s");
                    }
                    else if (dDnVoltage < minValidVoltage || dDnVoltage > maxValidVoltage) SubDn_Reset.UpdateTestResult(TestResult.Failure);
                    else SubDn_Reset.UpdateTestResult(TestResult.Pass);
                    SubDn_Reset.UpdateTestDesc("DUT Vbus voltage measured at [D- at 0.6V and D+ at 0.6V]" + dDnVoltage.ToString("##.##") +
                     " V, valid limit [" + minValidVoltage.ToString() + "~" + maxValidVoltage.ToString() + " V], at time " + dDndstTime.ToString() + "s");
                    QcDPDNTransition.AddSecTest(SubDn_Reset);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4 -> Config_QC_18_Dp_Dn_Transition_Check() " + Ex);
            }
            objTester.IsTesterCommEn = true;
            return QcDPDNTransition;
        }

        #region TC_22_DR_Swap_Error_response_Valid_For_C2
        /// <summary>
        /// Sends a forced-DFP DR_Swap and grades the DUT's answer on SubDR_Swap. Pass when an
        /// Accept follows the DR_Swap. Failure when none does. Exception when the DR_Swap itself is
        /// not in the capture. Exceptions are logged only.
        /// </summary>
        public void DR_SwapConfig_Validate(PDTestResult SubDR_Swap)
        {
            try
            {
                m_TstrComm.objTester.SendDRSwap(DR_SWAP_ENUM.ForceDFP);
                PpsHelper.Read_All_Packets_Dynamic_Delay(Utility.WAIT_TIME_500MS, 6);
                PDMessage DRSwap_req_Msg_index = null;
                SubDR_Swap.MapPacketDetails(DRSwap_req_Msg_index, SubDR_Swap);
                ValidateMsgSeq validDrSwp = new ValidateMsgSeq(MsgType.DR_SWAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                // The first matching DR_Swap from the start of the capture is taken.
                PDMessage DRSwap_req_Msg_Ind = m_TstrComm.objHelper.GetPDMsgFromList(m_TstrComm.m_StrmSrv.GetCCLineMsg, validDrSwp, 0, false);
                if (DRSwap_req_Msg_Ind != null)
                {
                    SubDR_Swap.MapPacketDetails(DRSwap_req_Msg_Ind);
                    ValidateMsgSeq valDrswap = new ValidateMsgSeq(MsgType.PD_ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgTyp_Fixed_supply);
                    // The Accept is searched from the DR_Swap's message index onward, so an Accept
                    // earlier in the capture is not counted.
                    PDMessage DRSwap_accept_Msg_Ind = m_TstrComm.objHelper.GetPDMsgFromList(m_TstrComm.m_StrmSrv.GetCCLineMsg, valDrswap, 
                        DRSwap_req_Msg_Ind.MsgInd, false);
                    if (DRSwap_accept_Msg_Ind != null)
                    {

                        SubDR_Swap.UpdateTestResult(TestResult.Pass);
                        SubDR_Swap.UpdateTestDesc("DUT sent Accept message for DR_Swap message initiated by Tester", -1, false);
                        SubDR_Swap.MapPacketDetails(DRSwap_accept_Msg_Ind);
                    }
                    else
                    {
                        SubDR_Swap.UpdateTestResult(TestResult.Failure);
                        SubDR_Swap.UpdateTestDesc("DUT failed to respond for DR_Swap", -1, false);
                        SubDR_Swap.MapPacketDetails(DRSwap_req_Msg_Ind);
                    }
                }
                else
                {
                    SubDR_Swap.UpdateTestResult(TestResult.Exception);
                    SubDR_Swap.UpdateTestDesc("Tester failed to send DR_Swap", -1, false);
                }
            }
            catch (Exception Ex)
            {
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DR_SwapConfig_Validate -->> " + Ex);
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
