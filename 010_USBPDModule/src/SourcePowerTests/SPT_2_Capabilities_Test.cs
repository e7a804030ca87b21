/*
 * Runs a dual-port source capabilities check: Configure sets up a simulated PD3 contract with PPS
 * on both ports, reads each port's advertised PDO list and requests that port's highest-voltage
 * PDO at its rated current. Validate then hands both PDO lists to the factory's capabilities
 * check, but only if the contract step succeeded. The two methods share the port lists, the
 * contract flag and the aggregated result, so Configure must run before Validate. Configure lowers
 * the ADC sub-sample setting to 100 and Validate sets it back to 1000, so each run is expected to
 * call both.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.SourcePowerTests
{
    class SPT_2_Capabilities_Test : TestCase
    {
        /// <summary>
        /// Created in Configure only when the device is dual-port; it stays null on single-port
        /// devices.
        /// </summary>
        Dictionary<int, int> m_RequestedPdoIndex;
        List<double> m_requestedVoltages;
        PDTestResult m_AggregatedTestResult = null;
        /// <summary>
        /// Built in the constructor from the shared comm config; it supplies the multi-port helper,
        /// PDO selection, request sending and final verification.
        /// </summary>
        PD3_PPS_Factory PD3_PPS_Object;
        List<TestCaseHelper.PsTestSelection> PDOlstPortA = null;
        List<TestCaseHelper.PsTestSelection> PDOlstPortB = null;
        /// <summary>
        /// Set only when SimulatePDContract succeeds; Validate skips verification while it is
        /// false.
        /// </summary>
        private bool PDC_Status = false;

        public SPT_2_Capabilities_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PD3_PPS_Object = new PD3_PPS_Factory(objCommonConfi);
            PDOlstPortA = new List<PsTestSelection>();
            PDOlstPortB = new List<PsTestSelection>();

            // Holds every check of this run under one name and id taken from the test case enum;
            // Validate adds it to the test case result.
            m_AggregatedTestResult = new PDTestResult(EnumHelper.GetEnumDescription(objTestCaseDetails.TestCaseEnum), (int)objTestCaseDetails.TestCaseEnum);
        }

        public override bool Configure()
        {
            bool bStatus = true;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DiagLog, $"Device Port : {ModuleHelper.TbtPortNo.DeclaredName()}");

                // Single-port devices skip the whole test and are marked Incomplete with an
                // explanation.
                if (ModuleHelper.TbtPortNo >= ModuleHelper.DeviceChipType.DualPort)
                {
                    m_RequestedPdoIndex = new Dictionary<int, int>();
                    m_requestedVoltages = new List<double>();
                    PD_Controller.CommPORT = CommunicationPORT.PORTA;

                    // Always set to true whenever this branch runs, because it repeats the outer
                    // port check; it turns on port B in the contract and the port B steps below.
                    bool isDualPortTest = false;
                    if (ModuleHelper.TbtPortNo >= ModuleHelper.DeviceChipType.DualPort)
                        isDualPortTest = true;


                    var AdcChMsgList = new List<LSADC_Channel>
                    {
                    LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P2, // To measure PPS/AVS Min & Max voltage Profile
                    LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P1, // To measure user inputted voltage to eload under loaded condition
                    LSADC_Channel.eload_series_feedback_voltage, // To measure user inputted voltage output of Eload and ensure 5% accuracy
                    LSADC_Channel.eload_temp, // To monitor eload temrature when the DUT is in loaded condition
                    };

                    // Stays at 100 until Validate sets it back to 1000.
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 100;
                    
                    ReturnStatus rtnResult = ObjCommonConfi.SimulatePDContract(tstrMode: ControllerConfigEnum.PD3_A_nd_PD3_PPS_Test, tstrRP: RpValue.Minus500mVMinus150mA, msgCfgGrp: null,
                        cfgPDC: new Configure_PDC(MsgType.Source_Capabilities), Testname: m_AggregatedTestResult.TestName, ADCcnlList: AdcChMsgList, EnablePortB: isDualPortTest);

                    if (rtnResult.Status)
                    {
                        PDC_Status = true;
                        // SIMULATE PD STACK STATE
                        if (isDualPortTest)
                        {
                            // Brings port 2 into the PD3/PPS state and expects exactly 8 messages
                            // on the BC device channel; afterwards communication is pointed back
                            // at port A.
                            PD3_PPS_Object.m_multiPortHelper.Simulate_PDC_Port(m_AggregatedTestResult.TestName, null, null, ControllerConfigEnum.PD3_A_nd_PD3_PPS_Test,
                                        false, port: 2);
                            ObjCommonConfi.VerifyChgInMsgCnt(Is0OrMaxMsgCount: (int)MsgCountTest.Is0OrMaxMsgCount, MinExpectedMsgCount: 8, MaxExpectedMsgCount: 8,
                                                             Port: CommunicationPORT.BC_Device);
                            PD_Controller.CommPORT = CommunicationPORT.PORTA;
                        }

                        // Port 2 is checked only if port 1 fails, so one attached port is enough
                        // to read and request PDOs. If neither attaches, both lists stay as the
                        // empty lists from the constructor.
                        if (PD3_PPS_Object.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult, 1) == true ||
                            PD3_PPS_Object.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult, 2) == true)
                        {
                            //  Get capabilities from Port_A and request suitable max power capability; PPS/ FixedPDO
                            //  Port_A = 1, Port_B = 2
                            // Port A Logic Here
                            PDOlstPortA = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, false);
                            
                            // Port B PDO
                            PDOlstPortB = null;

                            // The returned index selects the PDO that is requested; its current
                            // becomes the requested current. For example, if index 2 is a 20 V PDO
                            // rated 3 A, the request asks for 3 A.
                            int iRPDO = PD3_PPS_Object.GetPDOWithMaxVolt(PDOlstPortA);

                            double dMaxTempRequestCurrent = PDOlstPortA[iRPDO].Current;
                            // Important SNK Request Msg Should be final msg sent to DUT completing PD negotiation with spec

                            PD3_PPS_Object.RequestMaxVolatgeAndCurrent(PDOlstPortA, 1, false, dMaxTempRequestCurrent, 0.0);
                            if (isDualPortTest)
                            {
                                // Reads the stream again so port B's source capabilities are there
                                // before its PDO list is parsed.
                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                // Get capabilities from Port_B and request suitable max power capability; PPS/ FixedPDO
                                PDOlstPortB = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, false);
                                int iRPDOB = PD3_PPS_Object.GetPDOWithMaxVolt(PDOlstPortB);
                                double dMaxTempRequestCurrentPortB = PDOlstPortB[iRPDOB].Current;
                                // Important SNK Request Msg Should be final msg sent to DUT completing PD negotiation with spec

                                PD3_PPS_Object.RequestMaxVolatgeAndCurrent(PDOlstPortB, 2, false, dMaxTempRequestCurrentPortB, 0.0);
                            }

                            // Collects the final request exchange so the stream holds the finished
                            // negotiation.
                            ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                        }
                    }
                    else
                    {
                        // A failed contract copies the contract's own result and error text into
                        // the test result; PDC_Status stays false.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(rtnResult.PDCtestRes);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(rtnResult.GetError());
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test case not applicable to single port devices");
               }
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DiagLog, "PD3_PPS_Factory-> Configure_PPS_Capabilities_Test()" + ex);

            }
            // Runs even after an exception: waits 5 s, then turns the eload off so the next test
            // starts unloaded.
            ObjCommonConfi.WaitFor(waitTimeMilli: 5000);
            ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 0, VCONNLoading.VCONNOff, true);
            return bStatus;
        }

        public override PDTestResult Validate()
        {
            try
            {
                // Port B's list is null when the attach block set it to null and never read port
                // B; in that case, or without a contract, the test result gets no aggregated
                // entry.
                if (PDOlstPortA != null && PDOlstPortB != null)
                {
                    if (PDC_Status)
                    {
                        PD3_PPS_Object.Verify_PPS_Capabilities_Test(m_AggregatedTestResult, PDOlstPortA, PDOlstPortB);
                        ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
                    }
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            // The streamer is stopped and the sub-sample value restored even if verification
            // threw.
            base.StopStreamer();
            ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 1000;
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
