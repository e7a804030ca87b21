/*
 * Runs a fixed sequence of Quick Charge legacy tests against a device through a tester controller,
 * and writes a result, a description and a waveform image for each test. The constructor takes the
 * tester and helper from the shared communication config, sets revision options on the tester and
 * works out the allowed voltage windows. ExecuteQCLegacyTests sets up the controller by connector
 * type, port count and device kind, and starts QC legacy mode. It then runs each test group after
 * floating D+/D-, and afterwards restores the tester setup whether or not the run threw. Each test
 * starts a stream service, triggers a tester test ID, checks the captured data-line messages,
 * measures ADC channels and then stops the service. The tests share state through the
 * capture-window fields, CompensationRes and iqcDut_Type.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Type of the device that is troubled. Initialized here to DUT.
        /// </summary>
        public USBPDDeviceType DUTType = USBPDDeviceType.DUT;

        /// <summary>
        /// to store the object of tester for getting the functions within the BRIVATRA controller library.
        /// </summary>
        public PD_Controller objTester = null;

        /// <summary>
        /// to store the object of helper for getting the functions from the helper for the ADC related functions
        /// that are present in this class. 
        /// </summary>
        private Rev3Helper objHelper = null;

        /// <summary>
        /// to store the communication object which is of type PD_TesterCommCfg.
        /// </summary>
        private PD_TesterCommCfg objtesterComm = null;

        private Param_QcStopService objQcStopService = null;
        /// <summary>
        /// Filled by the constructor with three current and voltage channels. Both shorting tests
        /// declare a local list with the same name, which hides this field, so their services and
        /// waveform images use their own channel lists instead.
        /// </summary>
        List<LSADC_Channel> m_ADCchnlList = null;

        /// <summary>
        /// to store the last value of the enum count in composite type.
        /// </summary>
        int LastenumCount = 0;


        /// <summary>
        /// double variables  - generic.
        /// tolerance is variable used to add the tolerance to some of the values
        /// </summary>
        double dtolerance = 0.1;
        /// <summary>
        /// to store the waveform object.
        /// </summary>
        WaveformCapture wvfmCaptur = null;


        /// <summary>
        /// Delay to start PD Messages captured
        /// </summary>
        int m_DatalineDelay = 25;
        /// <summary>
        /// Variable to store Resistance value for compensation
        /// </summary>
        double CompensationRes = 0;
        /// <summary>
        /// To store the Capture start time for each Test cases
        /// </summary>
        double dStartCaptime_Sec = 0;
        /// <summary>
        /// To store the Capture stop time for each Test cases
        /// </summary>
        double dStopCaptime_Sec = 0;

        /// <summary>
        /// time taken for each sample. Initialized with 0.2 and this can be initialized depending on this.
        /// </summary>
        double m_millisecCapTol = 0.2;
        /// <summary>
        /// used to set the micro second capture tolerance. 
        /// Initialized = 0.01
        /// </summary>
        double m_microsecCapTol = .01;
        /// <summary>
        /// to store the tolerance for captured pulse. initialized = 0.2
        /// </summary>
        double m_PulseCapTol = .2;



        /// <summary>
        /// These are nominal bus voltages. The constructor uses the 9 V and 12 V values with
        /// dtolerance to build their ±10% windows.
        /// </summary>
        double Vbus5V = 5.0;
        double Vbus9V = 9.0;
        double Vbus12V = 12.0;




        #region user defined variables


        //All the currents should be in mA considering the resistors for creating specific load.

        /// <summary>
        /// To store the load at Point A between PDO1 (5V) and PDO2(9V)
        /// </summary>
        double loadPointA = 0.0;

        /// <summary>
        /// to store the load required at thepoint B between PDO2 (9V) and PDO3(15V).
        /// </summary>
        double loadPointB = 0.0;

        double loadPointA1 = 0.0;

        /// <summary>
        /// To store the prerequistics for testgroup C
        /// </summary>
        bool flagGroupTC = false;

        #endregion

        /// <summary>
        /// Allowable ranges for V - bus.
        /// </summary>
        double Vbus5V_Min = 4.75;
        /// <summary>
        /// The 5 V window is fixed at 4.75 to 5.5 V rather than derived from dtolerance. The
        /// constructor assigns the same two values again.
        /// </summary>
        double Vbus5V_Max = 5.5;

        /// <summary>
        /// The constructor overwrites this initial value with 9 - 9*0.1 = 8.1 V. The maximum stays
        /// at 9 + 0.9 = 9.9 V.
        /// </summary>
        double Vbus9V_Min = 8.55;
        double Vbus9V_Max = 9.90;


        /// <summary>
        /// Starts as a zero-width window, but the constructor replaces it with 12 ± 1.2, which
        /// gives 10.8 to 13.2 V.
        /// </summary>
        double Vbus12V_Min = 12.00;
        double Vbus12V_Max = 12.00;

        /// <summary>
        /// Equals 20 V ±10%, and the constructor leaves it unchanged.
        /// </summary>
        double Vbus20V_Min = 18.0;
        double Vbus20V_Max = 22.0;

        /// <summary>
        /// To store the maximum voltage value from PDO's
        /// </summary>
        double vmaximumvolt = 0;

        /// <summary>
        /// The shorting tests compare this value with (int)QCDUTtype.Powerbank to choose the
        /// power-bank steps: the VBUS pop-up, skipping the 10000 wait, and the extra load setting.
        /// The operator prompts check ModuleHelper.QCDeviceType instead, so the two checks can
        /// disagree.
        /// </summary>
        int iqcDut_Type = 0;


        /// <summary>
        /// Initial setup for selected DUT.
        /// Primarily the communications are established during this setup.
        /// also the helper for some functionality is obtained during this function.
        /// the helper to get the ADC related functions is also obtained.
        /// regarding the timer, and the capture length of the message is set during this setup.
        /// </summary>
        /// <param name="m_duttype"></param>
        /// <param name="objComm"></param>
        public QC_Legacy_Factory(USBPDDeviceType m_duttype, PD_TesterCommCfg objComm)
        {
            // Any failure here is only logged. Fields assigned before the failing step keep their
            // values, while later ones such as wvfmCaptur and objQcStopService stay null.
            try

            {
                DUTType = m_duttype;
                objtesterComm = objComm;
                // The helper and tester objects come from objComm and are not created here, so
                // this instance drives the same tester as every other holder of that config.
                objHelper = objtesterComm.objHelper;
                objTester = objtesterComm.objTester;
                // Message revision, VDM revision and the GoodCRC spec revision are sent to the
                // tester once, when the object is built, before any test group runs.
                objTester.SetTesterMsgRevNum(2, true);
                objTester.SetVDMRevNum(1, true);
                objTester.Configure_GoodCRC_SpecRev(0x0);
                wvfmCaptur = new WaveformCapture();
                objQcStopService = new Param_QcStopService();

                m_ADCchnlList = new List<LSADC_Channel> { LSADC_Channel.PPS_Current_HS, LSADC_Channel.VBUS_Current, LSADC_Channel.VBUS_Voltage };

                Vbus5V_Min = 4.75;

                Vbus5V_Max = 5.5;

                // Worked example: with dtolerance 0.1, 9 - 0.9 = 8.1 V and 9 + 0.9 = 9.9 V.
                Vbus9V_Min = Vbus9V - (Vbus9V * dtolerance);

                Vbus9V_Max = Vbus9V + (Vbus9V * dtolerance);


                // Worked example: 12 - 1.2 = 10.8 V and 12 + 1.2 = 13.2 V.
                Vbus12V_Min = Vbus12V - (Vbus12V * dtolerance);

                Vbus12V_Max = Vbus12V + (Vbus12V * dtolerance);
            }
            catch (Exception EX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_Legacy_Factory() -> ", EX);
            }
        }



        /// <summary>
        /// Reads VBUS voltage once. If no reading comes back, or the first reading is under 4 V, it
        /// asks the operator to power the device. It only shows a message: it neither retries nor
        /// stops the test.
        /// </summary>
        private void ShowPopUpIfPowerBank()
        {
            List<LSADC_DataRead> VoltageValue = objTester.ReadLSADCregisters(new List<LSADC_Channel> { LSADC_Channel.VBUS_Voltage });
            if (VoltageValue.Count <= 0)
                FWAppObj.FWHost.ShowMessage("Please ensure that DUT is Powered on");
            else if (VoltageValue[0].dValue < 4)
                FWAppObj.FWHost.ShowMessage("Please ensure that DUT is Powered on");
        }
        /// <summary>
        /// Pre-requisites for this function to run.
        /// Tester object must be created and passed. Tester must be connected to device through WIFI.
        /// Device should be selected.
        /// Tester communication to be established
        /// Datline capture settings to be performed. i.e configureSubsampling.
        /// Executes all the Recognition of PD Device tests written.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteQCLegacyTests()
        {

            bool ret = false;
            try
            {

                // To close the Datastream
                FWAppObj.FWHost.RTDataManager.m_retryCount = 5;
                // While the sequence runs, the detach flags are cleared, the stop-service delay is
                // raised to 4000 and the retry count to 5. The cleanup after the try block sets
                // them back to true, 2000 and 30.
                objtesterComm.m_StrmSrv.isDetachreq = false;
                objtesterComm.IsDetachReq = false;

                objtesterComm.m_StopServiceDelay = 4000;

                LastenumCount = (int)ComplianceTestEnum.START_QCL;
                // PD interrupts stay off for the whole run. They are switched back on at the
                // normal end and again in the cleanup, so an exception cannot leave them disabled.
                objTester.ConfigurePDInterrupts(false);

                if (ModuleHelper.QCconnector == QCconnectorType.TypeA)
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SPRO_DFP_UUT);

                //DRP
                if (ModuleHelper.QcLegPortCount >= MaxPorts.Two && ModuleHelper.Enable_Ra_Port2 == false)
                {
                    //port2
                    PD_Controller.CommPORT = CommunicationPORT.PORT2;
                    // CommPORT is static, so every call after this assignment goes to port 2 until
                    // it is set back to PORT1. Port 2 is set up only when there are at least two
                    // ports and Ra is not enabled on port 2.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SPRO_DFP_UUT);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_ENABLE);
                    objTester.ConfigEload(3, 0, false, 0, false);
                    //port1
                    PD_Controller.CommPORT = CommunicationPORT.PORT1;
                }

                // With a Quick Charge device or a Type-C connector, the tester is set as a QC DUT,
                // switched to QC mode with PD disabled, and set to QC DUT type again before QC
                // legacy mode starts. Other setups go straight to the start command.
                if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.Quick_Charge || ModuleHelper.QCconnector == QCconnectorType.TypeC)
                {
                    objTester.SetQC_DUTtype();
                    objTester.SetControllerConfiguration(ControllerConfigEnum.QC_OR_PPS_DUT);
                    objtesterComm.WaitFor(100);

                    SetTester_Disable_PD();
                    objtesterComm.WaitFor(1000);
                    objTester.SetQC_DUTtype();

                    // The extra true argument is passed only when the unit supports 20 V. This
                    // holds on both branches.
                    if (ModuleHelper.IsUUTsupports20V)
                        objTester.QC_Legacy_start_Cmd(true, true);
                    else
                        objTester.QC_Legacy_start_Cmd(true);

                    // A long settling wait follows the start command on both branches, before any
                    // load or capture settings are changed.
                    objtesterComm.WaitFor(15000);
                }
                else
                {
                    if (ModuleHelper.IsUUTsupports20V)
                        objTester.QC_Legacy_start_Cmd(true, true);
                    else
                        objTester.QC_Legacy_start_Cmd(true);

                    objtesterComm.WaitFor(15000);
                }


                // A power bank gets the base-current load enabled with 0.5, while every other
                // device kind has it disabled.
                if (ModuleHelper.QCDeviceType == QCDUTtype.Powerbank)
                {
                    objTester.ConfigureBaseCurrenttoLoad(true, 0.5);
                }
                else
                {
                    objTester.ConfigureBaseCurrenttoLoad(false);
                }

                // The subsampling ratio is 100 during the test groups, and the cleanup sets it
                // back to 1000.
                objtesterComm.ConfigureSubsamplingRatio(100);

                // Data lines are floated before each group so each one starts from the same idle
                // D+/D- state. The order of the groups is fixed.
                objTester.FloatBothDpDn();
                ExecuteQCLegacy_Shorting();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_HVDCP();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_PDReqRecog();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_PD_phy_Error_Rej();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_PD_Req_Reg();

                // With a Type-A connector this float is skipped, so PD_Req_Trans starts with the
                // data lines as PD_Req_Reg left them.
                if (ModuleHelper.QCconnector != QCconnectorType.TypeA)
                    objTester.FloatBothDpDn();
                ExecuteQCLegacy_PD_Req_Trans();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_PD_Continuous_mode();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_Power_profile();

                objTester.FloatBothDpDn();
                ExecuteQCLegacy_USB_Trans();

                // On the normal path: interrupts back on, QC legacy mode stopped, lines floated
                // and a final wait, before the shared cleanup.
                objTester.ConfigurePDInterrupts(true);
                objTester.QC_Legacy_start_Cmd(false);
                objTester.FloatBothDpDn();

                objtesterComm.WaitFor(1000);
            }
            catch (Exception EX)
            {
                // An exception skips the remaining groups and the normal-end steps, including the
                // QC legacy stop command. Control then falls through to the cleanup below.
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ExecuteQCLegacyTests() -> ", EX);
            }

            // The cleanup runs whether or not the try block threw. For Type-C it turns off QC and
            // QC/PPS on both the unit and the device sides.
            if (ModuleHelper.QCconnector == QCconnectorType.TypeC)
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.DISABLE_QC);
                objTester.SetControllerConfiguration(ControllerConfigEnum.QC_OR_PPS_DISABLE_UUT);
                objTester.SetControllerConfiguration(ControllerConfigEnum.QC_PPS_DISABLE_DUT);
            }

            // An empty disable-message list is sent to the tester and the subsampling ratio goes
            // back to 1000. ConfigEload is then called on channel 1 with zero values and false
            // flags.
            objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true);
            objtesterComm.ConfigureSubsamplingRatio(1000);
            objTester.ConfigEload(1, 0, false, 0, false);

            //DRP
            if (ModuleHelper.QcLegPortCount >= MaxPorts.Two)
            {
                //port2
                PD_Controller.CommPORT = CommunicationPORT.PORT2;
                // Port 2's load is always reset when there are two or more ports, even when setup
                // skipped port 2 because Ra was enabled. CommPORT is then returned to PORT1.
                objTester.ConfigEload(3, 0, false, 0, false);
                //port1
                PD_Controller.CommPORT = CommunicationPORT.PORT1;

            }

            objTester.ConfigurePDInterrupts(true);

            // These restore the detach and delay settings that were changed at the start of the
            // run.
            objtesterComm.IsDetachReq = true;
            objtesterComm.m_StopServiceDelay = 2000;
            objtesterComm.m_StrmSrv.isDetachreq = true;

            // Reset close the datastream configuration
            FWAppObj.FWHost.RTDataManager.m_retryCount = 30;

            // The IR-drop setting is reapplied with the Disabled cable type and a default ADC
            // configuration, and the disable-message list is cleared once more.
            objTester.CableIrDropConfiguration(true, new LSADC_Configuration(), IrDropCableTypes.Disabled, TestCable.Cable_A);
            objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true);

            // ret is only ever assigned false, so this method returns false on every path.
            return ret;

        }

        /// <summary>
        /// Runs the 20 V output tolerance test on its own, using a details object built here. It
        /// does not touch the selection list or the setup and cleanup in ExecuteQCLegacyTests.
        /// </summary>
        public void ExecuteOfflineCapture()
        {
            TestCaseHelper.SupportedDevice SupportDUT = new TestCaseHelper.SupportedDevice(false, true, false, false, false, false);
            TestCaseHelper.TestCaseDetails timetestObj = new TestCaseHelper.TestCaseDetails(TestCaseHelper.ComplianceTestEnum.TC_12b_Tolerance_of_20_Volt_Output, "TC_12b_Tolerance_of_20_Volt_Output", TestCaseHelper.TestGroup.PD3_0_Group_L, SupportDUT, "14", false);
            QC_LG_TC_12b_Tolerance_of_20_Volt_Output(timetestObj);
        }

        /// <summary>
        /// This function is for the testing the Type A or Type C Cable
        /// To be determined whether the cable is flipped or not
        /// </summary>
        /// <returns></returns>
        public bool CheckQC_legacyCableOrientation()
        {
            // Builds a new PDTestResult and switches on cable-flip mode if that result reads
            // Failed or NotTested. It returns false on every path.
            bool ret = false;
            try
            {

                TestCaseHelper.PDTestResult testObj = new PDTestResult("Cable Flip Checking", 1);
                if (testObj.TestResult == TestResult.Failed || testObj.TestResult == TestResult.NotTested)
                {
                    objTester.EnableCableflipMode(true);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD_TesterCommCfg-> CheckQClegacycableOrientation()" + ex, DebLogIdentifier.None);
            }
            return ret;
        }

        /// <summary>
        /// To set the interrupts based on the QC Device At tester and DUT
        /// For Normal battery QC with Type A and Type C cable
        /// For PPS / QC Battery device
        /// </summary>
        public void SetTester_Disable_PD()
        {
            // A Type-C connector always takes this branch. With Ra enabled on Type-C the tester
            // acts as UFP; in every other case here it acts as DFP.
            if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.Quick_Charge || ModuleHelper.QCconnector == QCconnectorType.TypeC)
            {
                if (ModuleHelper.Enable_Ra && ModuleHelper.QCconnector == QCconnectorType.TypeC)
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SPRO_UFP_UUT);
                else
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SPRO_DFP_UUT);
                // Cable Ra emulation is turned off and the QC/PPS disable-message set is sent
                // before QC is enabled and DFP disabled. CompensationRes is reset to 0 so no
                // compensation carries over.
                objTester.SetControllerConfiguration(ControllerConfigEnum.DISABLE_CABLE_RA_EMULATION);
                objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>
                { TesterDisableMessages.ENABLE_SPRO,
            TesterDisableMessages.QC_OR_PPS,
            TesterDisableMessages.DFP_DISABLE,
            TesterDisableMessages.PPS_DISABLE }, false, true);

                objTester.SetControllerConfiguration(ControllerConfigEnum.ENABLE_QC);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_DISABLE);
                CompensationRes = 0;



            }
            // Both blocks can run for a Quick Charge device on Type-A. In that case
            // CompensationRes is first set to 0 and then overwritten with
            // ModuleHelper.dTypeAIRdrop.
            if (ModuleHelper.QCconnector == QCconnectorType.TypeA)
            {
                objTester.CableIrDropConfiguration(false, new LSADC_Configuration(), IrDropCableTypes.Disabled, TestCable.Cable_A);
                CompensationRes = ModuleHelper.dTypeAIRdrop;
            }


        }

        /// <summary>
        /// Walks ModuleHelper.TestCaseList in order and runs only the selected entries whose enum
        /// is one of the two shorting tests. StopRunSequence is checked before each entry and
        /// returns false at once; the caller's later groups still run. SetTester_Disable_PD is
        /// applied before each test.
        /// </summary>
        public bool ExecuteQCLegacy_Shorting()
        {
            bool ret = false;
            try
            {
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testobj = ModuleHelper.TestCaseList[i];
                        if (FWAppObj.FWHost.StopRunSequence)
                            return false;
                        if (testobj.IsSelected)
                        {
                            if (testobj.TestCaseEnum == ComplianceTestEnum.TC_Td_bc_2s_SHORT_EXIT_TIMING)
                            {
                                // The two DebugLogging calls, with true and then false, mark the
                                // start and the end of each test in the log.
                                objtesterComm.DebugLogging(testobj.DisplayName, true, System.DateTime.Now.ToLongTimeString(), testobj);

                                SetTester_Disable_PD();
                                D_plus_D_minus_Shorting_Time(testobj);
                                objtesterComm.DebugLogging(testobj.DisplayName, false, System.DateTime.Now.ToLongTimeString(), testobj);
                            }

                            if (testobj.TestCaseEnum == ComplianceTestEnum.TC_D_M_Shorted_3_3V)
                            {
                                objtesterComm.DebugLogging(testobj.DisplayName, true, System.DateTime.Now.ToLongTimeString(), testobj);
                                SetTester_Disable_PD();
                                D_plus_D_minus_Remains_Shorted_at_3_3V(testobj);
                                objtesterComm.DebugLogging(testobj.DisplayName, false, System.DateTime.Now.ToLongTimeString(), testobj);
                            }
                        }

                    }
                }
            }
            catch (Exception EX)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ExecuteQCLegacy_Shorting() -> ", EX);
            }
            return ret;
        }



        /// <summary>
        /// Measures how long D- stays shorted to D+ after the device is power-cycled. The test is
        /// triggered, the operator removes and restores power, data-line messages are checked, and
        /// the release time is read from ADC data. The local channel list adds CC1, so CC1 also
        /// appears in the captured waveform.
        /// </summary>
        public bool D_plus_D_minus_Shorting_Time(TestCaseDetails testObj)
        {
            bool ret = false;
            List<LSADC_Channel> m_ADCchnlList = new List<LSADC_Channel> { LSADC_Channel.VBUS_Voltage, LSADC_Channel.LINE_CC1, LSADC_Channel.LINE_DATAP_1_0V, LSADC_Channel.LINE_DATAN_0V };
            try
            {
                // Clears any earlier result for this test before the stream service starts.
                testObj.Reset();
                objtesterComm.Start_Service(ComplianceTestEnum.TC_Td_bc_2s_SHORT_EXIT_TIMING.DeclaredName(), m_ADCchnlList, false, false);
                if (iqcDut_Type == (int)QCDUTtype.Powerbank)
                    ShowPopUpIfPowerBank();

                // The tester is set as a QC DUT with DFP enabled, and there is a short wait so the
                // capture holds some data before the operator steps.
                objTester.SetControllerConfiguration(ControllerConfigEnum.QC_OR_PPS_DUT);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_ENABLE);
                objtesterComm.WaitFor(500);//Initial capture

                // Non-Type-C devices are asked to remove external power. Type-C devices are asked
                // to unplug, unless ModuleHelper marks them as a power bank, in which case there
                // is no prompt at all.
                if (ModuleHelper.QCconnector != QCconnectorType.TypeC)
                    FWAppObj.FWHost.ShowMessage("Remove the external power from DUT and then click OK", FWAppObj.FWHost.AppDisplayName);
                else
                {
                    if (ModuleHelper.QCDeviceType != QCDUTtype.Powerbank)
                        FWAppObj.FWHost.ShowMessage("Unplug DUT from C2 controller and then click OK", FWAppObj.FWHost.AppDisplayName);
                }
                // Sends the tester the test ID mapped from this test's enum, which starts the
                // tester-side step for this test.
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.TC_Td_bc_2s_SHORT_EXIT_TIMING));
                if (iqcDut_Type != (int)QCDUTtype.Powerbank)
                    objtesterComm.WaitFor(10000);

                // On Type-C, PD is disabled again and DFP switched off before the operator
                // reconnects the device.
                if (ModuleHelper.QCconnector == QCconnectorType.TypeC)
                {
                    SetTester_Disable_PD();
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_DISABLE);
                }
                if (iqcDut_Type == (int)QCDUTtype.Powerbank)
                {
                    // Power banks get ConfigEload channel 1 set to 0.5 with its enable flag true
                    // before power is restored.
                    objTester.ConfigEload(1, 0.5, true, 0, false);
                }

                if (ModuleHelper.QCconnector != QCconnectorType.TypeC)
                    FWAppObj.FWHost.ShowMessage("Replug the external power to DUT and click OK", FWAppObj.FWHost.AppDisplayName);
                else
                    FWAppObj.FWHost.ShowMessage("Connect DUT to C2 Controller and click OK", FWAppObj.FWHost.AppDisplayName);
                // A long wait after reconnection lets the device enumerate before the data lines
                // are released.
                objtesterComm.WaitFor(20000);

                // Floats the D+/D- pair and then calls WaitforQCMessages with the data-line delay,
                // DPDN_Short and 2. The checks below read the assertion messages captured by the
                // stream service.
                objTester.FloatDatachnl(Datachannelmsg.DPDN, 1);
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DPDN, ChanelOpermsg.DPDN_Short, 2);

                // Results are written here only for these cases: no messages, no DP_Short message,
                // or failed DPDN float. If the DP float check fails, only validateFloat receives
                // the result object.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, 0))
                    {
                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPDN, 0))
                        {
                            PDMessage QC = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPDN, ChanelOpermsg.DP_Short);
                            if (QC != null)
                            {
                                // The waveform image starts 0.2 s before the short message.
                                // dStartCaptime_Sec is a field, so a value set here stays for
                                // later tests.
                                dStartCaptime_Sec = QC.dStartTime - 0.2;
                                if (ValidateDatalines(testObj.TestResultObject, QC, ChanelOpermsg.DP_Short, Datachannelmsg.DPDN))
                                {
                                    double TimeSec, val = 0;
                                    double vbus = 0;
                                    // On Type-C, QC is swapped for the first QC-type message on
                                    // the CC line. If none is found, it keeps the DP_Short
                                    // message.
                                    if (ModuleHelper.QCconnector == QCconnectorType.TypeC)
                                    {
                                        for (int i = 0; i < objtesterComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                                        {
                                            if (objtesterComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.QC)
                                            {
                                                QC = objtesterComm.m_StrmSrv.GetCCLineMsg[i];
                                                break;
                                            }
                                        }
                                    }
                                    val = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, QC.dStartTime + 0.1, 0.01, out TimeSec, out vbus);
                                    // QC is fetched again from the assertion messages, so the VBUS
                                    // tick search always starts at the DP_Short message, even on
                                    // Type-C.
                                    QC = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPDN, ChanelOpermsg.DP_Short);
                                    // Looks for a VBUS tick starting at the message time with
                                    // arguments 30 and 0.5, then turns that tick into a time. That
                                    // time is the reference point for the D- checks.
                                    long ticks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_Voltage, QC.dStartTime, 30, 0.5);
                                    double time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                                    double dpvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LINE_DATAN_0V, time, 0.001, out TimeSec, out vbus);
                                    // If D- averages 0.5 V or more at the reference time, it is
                                    // treated as already released and the result is reported with
                                    // 0.0 ms.
                                    if (dpvolt >= 0.5)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Undetected);
                                        testObj.TestResultObject.UpdateTestDesc("Measured Short Timing Interval is: 0.0 ms, Limit [Td+_d-_short (<=20ms)]");
                                    }
                                    else
                                    {
                                        // Finds the tick where D- meets the 0.6 setting after the
                                        // reference time. The difference between the two times is
                                        // the short interval. Example: 3.100 s to 3.115 s is
                                        // 0.015, which is within 0.02, so the result is Undetected
                                        // with 15 ms. 3.100 s to 3.130 s is 0.030, so the result
                                        // is Failed.
                                        ticks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LINE_DATAN_0V, time, 1, 0.6, true);

                                        double time1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                                        double time2 = time1 - time;
                                        // The clamp affects only the text shown. The comparison
                                        // uses the raw difference, and a negative value is also
                                        // within 0.02, so the outcome is the same.
                                        if (time2 < 0)
                                            time2 = 0;
                                        if ((time1 - time) <= .02)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Undetected);
                                            testObj.TestResultObject.UpdateTestDesc("Measured Short Timing Interval is: " + ModuleHelper.FormatTime(time2, Units.millisec) + ", Limit [Td+_d-_short (<=20ms)]");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("D- was not holding Td+_Td-_Short (20ms)");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                testObj.TestResultObject.UpdateTestDesc("Could not able to capture signal, verify connection and re-run.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }
                    }

                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }

            }
            catch (Exception EX)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : D_plus_D_minus_Shorting_Time() -> ", EX);
            }
            // Falls back to the test's start assertion time only when the start field is still 0.
            // A value left by an earlier test is kept.
            if (dStartCaptime_Sec == 0)
            {
                dStartCaptime_Sec = testObj.TestResultObject.dStartAssertionCapTime;
            }
            // The stop time becomes the start time of the last assertion message, whenever there
            // is at least one.
            if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                dStopCaptime_Sec = objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime;
            // The waveform image and Stop_Service come after the try/catch, so they run even when
            // the test throws.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 0, m_ADCchnlList);
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);

            return ret;

        }

        /// <summary>
        /// Checks that D- is still held high 1.5 s after the DN_Short message. Unlike the
        /// shorting-time test it does not reset the result first. It applies SetTester_Disable_PD
        /// again after the service starts, and passes ispacketsadded on to Stop_Service.
        /// </summary>
        public bool D_plus_D_minus_Remains_Shorted_at_3_3V(TestCaseDetails testObj, bool ispacketsadded = true)
        {
            bool ret = false;
            List<LSADC_Channel> m_ADCchnlList = new List<LSADC_Channel> { LSADC_Channel.VBUS_Voltage, LSADC_Channel.LINE_DATAP_1_0V, LSADC_Channel.LINE_DATAN_0V };
            try
            {
                objtesterComm.Start_Service(ComplianceTestEnum.TC_D_M_Shorted_3_3V.DeclaredName(), m_ADCchnlList, false, false);
                SetTester_Disable_PD();
                if (iqcDut_Type == (int)QCDUTtype.Powerbank)
                    ShowPopUpIfPowerBank();
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.TC_D_M_Shorted_3_3V));

                // Same as the shorting-time test, but the last argument is 1.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DPDN, ChanelOpermsg.DPDN_Short, 1);
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, 0))
                    {
                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPDN, 0))
                        {
                            // _starttime is the time offset after the message. _endtime is used as
                            // the voltage threshold of 2.2 V, not as a time.
                            double _starttime = 1.5;
                            double _endtime = 2.2;
                            PDMessage QC = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DPDN, ChanelOpermsg.DN_Short);
                            if (QC != null)
                            {
                                // The window runs from 0.2 s before to 1.8 s after the message. If
                                // no message is found, the fields keep values from an earlier test
                                // or stay 0.
                                dStartCaptime_Sec = QC.dStartTime - 0.2;
                                dStopCaptime_Sec = QC.dStartTime + 1.8;
                                if (ValidateDatalines(testObj.TestResultObject, QC, ChanelOpermsg.DN_Short, Datachannelmsg.DPDN))
                                {
                                    double TimeSec, val = 0;
                                    double vbus = 0;
                                    // D- is averaged starting at the message time plus 1.5 s, with
                                    // 0.01 as the window argument. Example: 3.3 V is at or above
                                    // 2.2, so the result is Undetected. 1.0 V is below, so the
                                    // result is Failed.
                                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LINE_DATAN_0V, QC.dStartTime + _starttime, 0.01, out TimeSec, out vbus);
                                    if (value >= _endtime)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Undetected);
                                        testObj.TestResultObject.UpdateTestDesc("Measured D- Voltage after Tglitch_bc_Done[1.5s] is: " + ModuleHelper.FormatVolt(value, Units.volts) + " Limit : [Vsel_Ref_max(2.2V)].");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("D- was not holding Vsel_Ref_max(2.2V) after Tglitch_bc_Done(1.5s) after D+ >=2.2V.");
                                    }

                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                            }
                        }
                    }
                }
                else
                {
                    // Only the no-message case writes NotTested. If either float check fails,
                    // nothing is written in this method.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }

            }
            catch (Exception EX)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : D_plus_D_minus_Remains_Shorted_at_3_3V() -> ", EX);
            }
            // These steps run after the try/catch, so the waveform is captured and the service
            // stopped even when the test throws or exits early.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 0, m_ADCchnlList);
            objtesterComm.Stop_Service(testObj.DisplayName, ispacketsadded, testObj);
            return ret;

        }

    }
}
