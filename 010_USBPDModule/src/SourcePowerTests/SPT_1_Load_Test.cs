/*
 * Runs a source load test on one or two device ports, choosing between a PD contract path and a
 * non-PD legacy attach path from the VIF PD-support flags of each port. Configure reads those
 * flags and sets up streaming. It then negotiates a provider contract and requests the current of
 * the highest-voltage PDO, or attaches a port in legacy mode and loads it at the current its Rp
 * advertises. Its finally block resets the tester and detaches both ports on every exit. Validate
 * must run after Configure, since it reads the flags, PDC_Status, the PDO lists and the aggregated
 * result that Configure leaves in fields. The static CommPORT selector is shared state: port-B
 * steps switch it to PD2 and the code sets it back to PD1 afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using NorveVo;

namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// Load_Test (TID_1.2 From Spec)
    /// </summary>
    class SPT_1_Load_Test : TestCase
    {
        /// <summary>
        /// Factory shared by Configure and Validate for multi-port PDC simulation, PDO selection
        /// and the PPS capability checks; built in the constructor from the common tester config.
        /// </summary>
        private PD3_PPS_Factory Pd3_PPS_Obj;

        /// <summary>
        /// Sub-results from each port are added here; Validate adds the whole object to the case
        /// result.
        /// </summary>
        TestCaseHelper.PDTestResult m_AggregatedTestResult = null;
        /// <summary>
        /// Set in Configure only when port A's VIF PD-support value is Supported; a null or
        /// NotSupported value leaves it false.
        /// </summary>
        bool portA_PD_Sup = false;
        /// <summary>
        /// Set in Configure only when port B's VIF PD-support value is Supported; a null or
        /// NotSupported value leaves it false.
        /// </summary>
        bool portb_PD_Sup = false;
        /// <summary>
        /// These lists start empty rather than null, so Validate's Count == 0 check re-reads the
        /// source capabilities when Configure did not fill them.
        /// </summary>
        List<PsTestSelection> PDOlstPortA = new List<PsTestSelection>();
        List<PsTestSelection> PDOlstPortB = new List<PsTestSelection>();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails">Test Case Details</param>
        public SPT_1_Load_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            Pd3_PPS_Obj = new PD3_PPS_Factory(objCommonConfi);
            // The aggregated result takes its name from the test case enum's description and its
            // number from the enum's integer value.
            m_AggregatedTestResult = new PDTestResult(EnumHelper.GetEnumDescription(objTestCaseDetails.TestCaseEnum),
                                                            (int)objTestCaseDetails.TestCaseEnum);
        }
        /// <summary>
        /// Set only in the all-PD branch of Configure when the first PD contract succeeds; Validate
        /// runs its checks only when this is true, and otherwise just adds the aggregated result.
        /// </summary>
        bool PDC_Status = false;
        /// <summary>
        /// Result of the last SimulatePDContract call; when the contract fails, its error text and
        /// PDC result are copied to the case result.
        /// </summary>
        TestCaseHelper.ReturnStatus retst = null;
        /// <summary>
        /// Returns false when port A's VIF PD-support element is missing, when port A is
        /// NotSupported and port B has no element, or when an exception is caught. Test failures
        /// are recorded in result objects, not in the return value. The finally block runs on each
        /// of these exits, including the early returns.
        /// </summary>
        public override bool Configure()
        {
            bool status = true;

            try
            {
                // Argument false reads port A's VIF data and true reads port B's, as the flag
                // assignments below show.
                SelvaDex.Status? objsel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ReqirePDSupport);
                if (objsel == null)
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SPT_1 -->> Configure() -->> objsel", DebLogIdentifier.GUI_Related);
                    return false;
                }
                SelvaDex.Status? objselPortB = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(true).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ReqirePDSupport);
                // With port A not PD-capable and no port B data there is nothing to test, so setup
                // stops here.
                if (objsel == SelvaDex.Status.NotSupported && objselPortB == null)
                {
                    return false;
                }

                if (objsel.HasValue && objsel == SelvaDex.Status.Supported)
                    portA_PD_Sup = true;

                if (objselPortB.HasValue && objselPortB == SelvaDex.Status.Supported)
                    portb_PD_Sup = true;

                //---------------------
                //---- variable gathering as per connected port
                //---------------------
                Dictionary<int, int> dicChnl_PDO_Id = new Dictionary<int, int>();
                List<double> PDO_Crnt_List = new List<double>();

                // Port 1 is selected as the active PD channel before any tester command; later
                // port-B steps switch to PD2 and restore PD1.
                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD1_SENSE_PD1_DRV;
                bool Two_Port_Device = false;
                // A single-port device streams port 1 VBus, load current, sense current and VCONN;
                // a two-port device replaces this with VBus and load current for both ports.
                List<LSADC_Channel> reqChannelsDev2 = new List<LSADC_Channel>()
                                                        {
                                                            LSADC_Channel.VBus_PD1,
                                                            LSADC_Channel.ILoad_PD1,
                                                            LSADC_Channel.I_PD1_Sense1,
                                                            LSADC_Channel.VConn_PD1
                                                        };
                // Throughout this class, a TbtPortNo of TBT_1 or higher is treated as a two-port
                // device.
                if (ModuleHelper.TbtPortNo >= PortCount.TBT_1)
                {
                    Two_Port_Device = true;
                    reqChannelsDev2 = new List<LSADC_Channel>()
                                            {
                                                LSADC_Channel.VBus_PD1,
                                                LSADC_Channel.ILoad_PD1,
                                                LSADC_Channel.VBus_PD2,
                                                LSADC_Channel.ILoad_PD2
                                            };
                }
                bool allPDSupportedPorts = false;
                // True when port A supports PD and, on a two-port device, port B does too. For
                // example, port A Supported and port B NotSupported on a two-port device gives
                // false and selects the non-PD branch below.
                allPDSupportedPorts = CheckConnectedPortCaps(Two_Port_Device,allPDSupportedPorts);
                if (allPDSupportedPorts == true)
                { 
                    // New sampling method + improved end logic
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, true, 10);

                    // Negotiates a PD 3.0 provider contract on port 1 with 1.5 A Rp, streaming the
                    // chosen channel list; the two-port flag is passed through.
                    retst = ObjCommonConfi.SimulatePDContract(SelvaDex.ControllerConfigEnum.CONTROLLER_3_0_PROVIDER,
                                                                   RpValue.RpValue_1A5,
                                                                   null,
                                                                   new Configure_PDC(MsgType.Pr_Swap),
                                                                   m_AggregatedTestResult.TestName,
                                                                   false,
                                                                   reqChannelsDev2,
                                                                   true,
                                                                   2,
                                                                   8,
                                                                   true,
                                                                   false,
                                                                   true,
                                                                   Two_Port_Device
                                                                   );


                    if (retst.Status == true)
                    {
                        PDC_Status = true;
                    }
                    if (PDC_Status == true)
                    {
                        // On a two-port device whose port B supports PD, a second provider
                        // contract is brought up on port 2, and its message count is checked on
                        // PD2 before switching back.
                        if (ModuleHelper.TbtPortNo >= PortCount.TBT_1)
                        {
                            if (portb_PD_Sup == true)
                            {
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Supp :" + portb_PD_Sup.ToString(), DebLogIdentifier.GUI_Related);
                                Pd3_PPS_Obj.m_multiPortHelper.Simulate_PDC_Port(m_AggregatedTestResult.TestName, null, null, //message
                                SelvaDex.ControllerConfigEnum.CONTROLLER_3_0_PROVIDER,
                                false,
                                2,
                                false);

                                ObjCommonConfi.VerifyChgInMsgCnt(1, 8, 8, 0, BeltaRex.CommunicationPORT.PD2_SENSE_PD2_DRV);//just to make sure Request pkt is rcvd
                                // Reset to PD1 so the following port-1 requests go to port 1,
                                // whatever the port-B steps selected.
                                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD1_SENSE_PD1_DRV;
                            }
                            
                        }
                        {
                            // Proceeds when the DUT attach is seen on port 1 or, failing that, on
                            // port 2. Only port A's PDO list is read and requested here; port B's
                            // list is filled later in Validate.
                            if (Pd3_PPS_Obj.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult) ||
                                           Pd3_PPS_Obj.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult, 2))
                            {
                                PDOlstPortA = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, false);

                                // The returned index picks the PDO whose current is then requested
                                // on port 1.
                                int tInt = Pd3_PPS_Obj.GetPDOWithMaxVolt(PDOlstPortA);
                                double tDouble = PDOlstPortA[tInt].Current;
                                Pd3_PPS_Obj.RequestMaxVolatgeAndCurrent_AllFixed_PDO(1, false, tDouble, 0, true);

                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                ObjCommonConfi.objTester.SetControllerDetach();
                            }
                        }
                    }
                    else
                    {
                        // Contract failure copies the contract error and PDC result into the case
                        // result; PDC_Status stays false, so Validate only adds the aggregated
                        // result.
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(retst.GetError(), -1, false);
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(retst.PDCtestRes);
                    }
                }
                else //Load non PD ports
                {
                    
                    // Port A without PD is tested first in legacy mode; on a two-port device, port
                    // B then follows as either a non-PD port or a PD provider.
                    if (portA_PD_Sup == false)
                    {
                        // This path calls no SimulatePDContract, so the streamer for the chosen
                        // channels is started directly before measuring.
                        StartStreamer(reqChannelsDev2, false, false, Two_Port_Device);
                        PDTestResult tst = new PDTestResult("Validate Port A for Non PD Device", "");
                        AttachAndLoadNonPdPort(tst, 1);
                        m_AggregatedTestResult.AddTest(tst);
                        if (Two_Port_Device == true)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Supp :" + portb_PD_Sup.ToString() + " Twoport Device :" + ModuleHelper.TbtPortNo.DeclaredName(), DebLogIdentifier.GUI_Related);
                            if (portb_PD_Sup == false)
                            {                            
                                PDTestResult tst2 = new PDTestResult("Validate Port B for Non PD Device", "");
                                AttachAndLoadNonPdPort(tst2, 2);
                                m_AggregatedTestResult.AddTest(tst2);
                            }
                            else
                            {
                                PDTestResult tst2 = new PDTestResult("Validate Port B for PD Device", "");
                                // Port B is PD-capable here, so it gets its own provider contract
                                // on port 2 with a selection object, recorded in tst2.
                                PsTestSelection objPsSel = new PsTestSelection(0, true);
                                Pd3_PPS_Obj.m_multiPortHelper.Simulate_PDC_Port(tst2.TestName, null, objPsSel, //message
                                SelvaDex.ControllerConfigEnum.CONTROLLER_3_0_PROVIDER,
                                false,
                                2,
                                false);
                                ObjCommonConfi.VerifyChgInMsgCnt(1, 8, 8, 0, BeltaRex.CommunicationPORT.PD2_SENSE_PD2_DRV);//just to make sure Request pkt is rcvd
                                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD1_SENSE_PD1_DRV;
                                // Only after an attach is confirmed on port 2 are port B's source
                                // capabilities read from the port-B CC messages, the current of
                                // its highest-voltage PDO requested on port 2, and the PPS checks
                                // run into tst2. tst2 is added to the aggregate either way.
                                if (Pd3_PPS_Obj.m_multiPortHelper.Validate_DUT_Attach(tst2, 2))
                                {
                                    ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                    PDOlstPortB = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, false);
                                    int tInt = Pd3_PPS_Obj.GetPDOWithMaxVolt(PDOlstPortB);
                                    double tDouble = PDOlstPortB[tInt].Current;
                                    Pd3_PPS_Obj.RequestMaxVolatgeAndCurrent_AllFixed_PDO(2, false, tDouble, 0, false);

                                    ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                    ObjCommonConfi.objTester.SetControllerDetach();
                                    Pd3_PPS_Obj.Verify_PPS_Capabilities_Test_SPT1(tst2, PDOlstPortB, 2);
                                }
                                m_AggregatedTestResult.AddTest(tst2);
                            }
                        }
                    }
                    else
                    {
                        // Local attach flag for port A. This mixed branch (port A PD, port B not)
                        // never sets PDC_Status, so its port-A checks run here rather than in
                        // Validate.
                        bool atStat = false;//Porta

                        ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, true, 10);

                        retst = ObjCommonConfi.SimulatePDContract(SelvaDex.ControllerConfigEnum.CONTROLLER_3_0_PROVIDER,
                                                                       RpValue.RpValue_1A5,
                                                                       null,
                                                                       new Configure_PDC(MsgType.Pr_Swap),
                                                                       m_AggregatedTestResult.TestName,
                                                                       false,
                                                                       reqChannelsDev2,
                                                                       true,
                                                                       2,
                                                                       8,
                                                                       true,
                                                                       false,
                                                                       true,
                                                                       Two_Port_Device
                                                                       );


                        if (retst.Status == true)
                        {
                            atStat = true;
                        }
                        {
                            if (atStat == true)
                            {
                                if (Pd3_PPS_Obj.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult))
                                {
                                    PDOlstPortA = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, false);

                                    int tInt = Pd3_PPS_Obj.GetPDOWithMaxVolt(PDOlstPortA);
                                    double tDouble = PDOlstPortA[tInt].Current;

                                    PDTestResult test = new PDTestResult("Validate Port B for Non PD Device", "");
                                    // The request goes through the mixed PD/non-PD variant on port
                                    // 1 and records into the separate sub-result, while the port-A
                                    // PPS checks go into the aggregated result.
                                    Pd3_PPS_Obj.RequestMaxVolatgeAndCurrent_AllFixed_PDO_PD_NonPD(test, 1, false, 0, 0, false);

                                    ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                    ObjCommonConfi.objTester.SetControllerDetach();
                                    Pd3_PPS_Obj.Verify_PPS_Capabilities_Test_SPT1(m_AggregatedTestResult, PDOlstPortA,1);

                                    m_AggregatedTestResult.AddTest(test);


                                }
                            }
                            else
                            {
                                // Contract failure copies the error and PDC result into the case
                                // result, as in the all-PD branch.
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(retst.GetError(), -1, false);
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(retst.PDCtestRes);
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Any exception makes Configure return false; the cause goes only to the debug
                // log.
                status = false;
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                // Teardown runs on every exit: it clears the LSADC SOP setting, turns QC legacy
                // mode and its start command off, drops RD, then waits 1 s.
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Reset_LSADC_SOP);
                ObjCommonConfi.objTester.EnableQcLegacyMode(false);
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.QC_Legacy_start_Cmd_OFF);
                ObjCommonConfi.objTester.QC_Legacy_start_Cmd(false);
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.RD_En_Off);
                ObjCommonConfi.WaitFor(1000);
                // CommPORT is switched before each detach so that port 2 and then port 1 are
                // detached, leaving port 1 selected for whatever runs next.
                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD2_SENSE_PD2_DRV; 
                ObjCommonConfi.objTester.SetControllerDetach();
                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD1_SENSE_PD1_DRV;
                ObjCommonConfi.objTester.SetControllerDetach();
            }
            return status;
        }

        /// <summary>
        /// Returns the incoming allPdSupportedPorts unchanged when port A lacks PD. Otherwise it
        /// returns true for a single-port device or when port B also supports PD, and false when
        /// port B lacks it. It reads the flags set in Configure, so it must run after them.
        /// </summary>
        private bool CheckConnectedPortCaps(bool PortB, bool allPdSupportedPorts)
        {
            try
            {
                if (portA_PD_Sup == true)
                {
                    if (PortB == true)
                    {
                        if (portb_PD_Sup == true)
                            allPdSupportedPorts = true;
                        else
                            allPdSupportedPorts = false;
                    }
                    else
                        allPdSupportedPorts = true;
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }

            return allPdSupportedPorts;
        }

        /// <summary>
        /// Brings a port up as a legacy non-PD sink and checks that it attached with VBus above 3
        /// V. It then loads the port at the current its Rp advertises and passes on to
        /// ValidateNonPdPort. Failures and warnings go into testObj, and exceptions are only
        /// logged. For port 1 it relies on CommPORT already being PD1.
        /// </summary>
        private void AttachAndLoadNonPdPort(PDTestResult testObj, int portNumber)
        {
            try
            {
                if(portNumber == 2)
                    BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD2_SENSE_PD2_DRV;
                //force detach on selected port
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.CC_Detect_Off);
                //added for a problem seen previously on port detection
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Type_C);
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Sink);
                ObjCommonConfi.objTester.ConfigurePDInterrupts(true);
                ObjCommonConfi.objTester.QC_Legacy_start_Cmd(true);
                ObjCommonConfi.objTester.EnableQcLegacyMode(true);
                ObjCommonConfi.WaitFor(1000);

                //configure DUT to max current
                //do not connect VCONN
                ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Source_DP_3_6V_DM_0_6_QC_2_0);

                double MaxCCurrentFromDut = 0.0;
                // Port A's VIF connector-type element is read as an Rp value for both ports; a
                // missing value falls back to Rp_3A.
                RpValue ? Rp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ConnectorType);
                if(Rp == null)
                {
                    Rp = RpValue.Rp_3A;
                }
                // Maps Rp to the load current: USB default gives 0.9 A, 1.5 A Rp gives 1.5 A and 3
                // A Rp gives 3.0 A. Any other value leaves it at 0.0.
                switch(Rp)
                {
                    case RpValue.RpValue_USBDefault:
                        MaxCCurrentFromDut = 0.9;
                        break;
                    case RpValue.RpValue_1A5:
                        MaxCCurrentFromDut = 1.5;
                        break;
                    case RpValue.RpValue_3A:
                        MaxCCurrentFromDut = 3.0;
                        break;
                }


                // Together with the next wait, this allows 6 s before the CC line messages are
                // read.
                ObjCommonConfi.WaitFor(3000);
                //---------------------
                //---- Validate source is driving, no current yet
                //---------------------
                ObjCommonConfi.WaitFor(3000);  //wait for overall stabilization
                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                List<PDMessage> msgs = null;
                if (portNumber == 1)
                {
                    msgs = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                }
                else
                {
                    msgs = ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;
                }

                // No messages at all means the port never attached, so the port test fails and
                // returns before any load is applied.
                if (msgs.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT failed to Attach in Non PD Mode");
                    return;
                }

                PDMessage stateChange = null;
                // The loop keeps the last Legacy_State_Change_UP in the list, so a later attach
                // event wins over an earlier one.
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].msgType == MsgType.Legacy_State_Change_UP)
                    {
                        stateChange = msgs[i];
                    }
                }
                if (stateChange == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Port B failed to Attach");
                    return;
                }


                double lastVoltage;
                if (portNumber == 1)
                {
                    // Averages the tested port's VBus channel starting at the attach event's start
                    // time, with a window of 1.
                    lastVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBus_PD1, stateChange.dStartTime, 1, true);
                }
                else
                {
                    lastVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBus_PD2, stateChange.dStartTime, 1, true);
                }
                // Above 3.0 V the electronic load is set to the Rp current, on channel 1 for port
                // 1 and channel 3 for port 2. Otherwise a warning with the voltage rounded to
                // three decimals is recorded, and validation continues without the load
                // configured.
                if (lastVoltage > 3.0)
                {
                    if (portNumber == 1)
                    {
                        BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD1_SENSE_PD1_DRV;
                        ObjCommonConfi.objTester.ConfigEload(1, MaxCCurrentFromDut, true);
                    }
                    else
                    {
                        BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PD2_SENSE_PD2_DRV;
                        ObjCommonConfi.objTester.ConfigEload(3, MaxCCurrentFromDut, true);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Unexpected Vbus levels detected on port " + portNumber.ToString() + ", VBus measured at :" + Math.Round(lastVoltage, 3).ToString() + "V");
                }

                ObjCommonConfi.WaitFor(1000);  //wait for overall stabilization

                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                ValidateNonPdPort(testObj, portNumber, MaxCCurrentFromDut);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> AttachAndLoadNonPdPort()" + ex, DebLogIdentifier.GUI_Related);
            }
        }

        /// <summary>
        /// Checks the loaded port. It finds when load current first reaches half the expected
        /// value, then averages current and VBus over 0.5 starting 0.25 after that time. Current
        /// outside its limits fails the test, and a VBus minimum below 4.75 V gives a warning; the
        /// factory then checks the other port for droop.
        /// </summary>
        private void ValidateNonPdPort(PDTestResult testObj, int portNumber, double maxCrnt)
        {
            try
            {
                LSADC_Channel vBusChnl, ilChnl;

                if (portNumber == 1)
                {
                    vBusChnl = LSADC_Channel.VBus_PD1;
                    ilChnl = LSADC_Channel.ILoad_PD1;
                }
                else
                {
                    vBusChnl = LSADC_Channel.VBus_PD2;
                    ilChnl = LSADC_Channel.ILoad_PD2;
                }

                //----------Check load current and start time
                var clkTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)ilChnl, 0, 0, maxCrnt * 0.5);
                // timeAtLoad marks the load step; for example, a maxCrnt of 3.0 gives a search
                // value of 1.5 A, whose clock tick is converted to a time here.
                double timeAtLoad = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTick);

                double loadCrnt = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ilChnl, timeAtLoad + 0.25, 0.5);
                double min = 0.0, max = 0.0;
                // The 0.2 argument sets the tolerance that the module helper applies around
                // maxCrnt to produce min and max.
                ModuleHelper.GetLoadCurrentMinMaxLimit(maxCrnt, 0.2, out min, out max);
                // Current outside min..max fails the port; the message prints the measured and
                // expected current to two decimals.
                if (loadCrnt < min || loadCrnt > max)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Unexpected load levels detected on port#" + portNumber.ToString() + ", VBus measured at :" + loadCrnt.ToString("0.##") + " A, Expected to be :" + maxCrnt.ToString("0.##") + " A");
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Pass);
                }

                //-------Check source has not drooped below 4.75V
                double min_droop, max_droop;
                // Uses the same window as the current check; only the minimum sample is compared
                // against 4.75 V.
                double AvgBus_value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vBusChnl, timeAtLoad + 0.25, 0.5, out min_droop, out max_droop);

                if (min_droop < 4.75)
                {
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Source voltage initially droops, and falls below vSafe5VTransition, Voltage measured at " + min_droop.ToString("0.###"));
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Pass);
                }

                // A new factory instance runs the other-port check, starting 0.1 before the load
                // step so the level just before loading is included.
                PD3_PPS_Factory cOP = new PD3_PPS_Factory(ObjCommonConfi);
                cOP.CheckOtherPortForDroop(portNumber, testObj, vBusChnl, timeAtLoad - 0.1);


            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> ValidateNonPdPort()" + ex, DebLogIdentifier.GUI_Related);
            }
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns>PDTestResult</returns>
        public override PDTestResult Validate()
        {
            try
            {
                // Only the all-PD path with an established contract reaches these checks;
                // otherwise the aggregated result, with any sub-results from Configure, is added
                // as it stands.
                if (PDC_Status == true)
                {
                    SelvaDex.Status? objSvid = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ReqirePDSupport);
                    // When the VIF element status check fails, the case result is returned at once
                    // without the aggregated result; the finally block still stops streaming.
                    bool Check_VIF_Data = ModuleHelper.TryGetVIFElementStatus_New(objSvid, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.VIF_ReqirePDSupport);
                    if (Check_VIF_Data == false)
                    {
                        return ObjTestCaseDetails.TestResultObject;
                    }

                    // Port B's VIF info shows whether a VIF file was loaded; with port A
                    // NotSupported and no file or a parse error, the case fails and asks for a VIF
                    // file.
                    SelectStatus SelectStatus = ModuleHelper.VIFInfo_VIF_Port2.GetVIFselectStatus(PDVendorInfoFields.USB_PD_SUPPORT);
                    if (objSvid == SelvaDex.Status.NotSupported && (SelectStatus == SelectStatus.NoOEMFileLoaded || SelectStatus == SelectStatus.ParseError))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Please load VIF file to continue executing this test case.");
                    }
                    else
                    {
                        if (portb_PD_Sup == true || portA_PD_Sup == true)
                        {
                            if (portA_PD_Sup == true)
                            {
                                // The PDO list is re-read from the stored CC messages when
                                // Configure left it empty, as happens for port B in the all-PD
                                // path.
                                if (PDOlstPortA != null && PDOlstPortA.Count == 0)
                                {
                                    PDOlstPortA = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, false);
                                }
                                Pd3_PPS_Obj.Verify_PPS_Capabilities_Test_SPT1(m_AggregatedTestResult, PDOlstPortA, 1);
                            }

                            if (ModuleHelper.TbtPortNo >= PortCount.TBT_1)
                            {

                                if (portb_PD_Sup == true)
                                {
                                    if (PDOlstPortB != null && PDOlstPortB.Count == 0)
                                    {
                                        PDOlstPortB = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, false);
                                    }
                                    Pd3_PPS_Obj.Verify_PPS_Capabilities_Test_SPT1(m_AggregatedTestResult, PDOlstPortB, 2);
                                }
                                
                            }
                        }
                        // Non-PD ports get the legacy attach-and-load test here, port B first on a
                        // two-port device and then port A.
                        if (portb_PD_Sup == false && ModuleHelper.TbtPortNo >= PortCount.TBT_1)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Supp :" + portb_PD_Sup.ToString() + " Twoport Device :" + ModuleHelper.TbtPortNo.DeclaredName(), DebLogIdentifier.GUI_Related);
                            PDTestResult tst2 = new PDTestResult("Validate Port B for non pd device", "");
                            AttachAndLoadNonPdPort(tst2, 2);
                            m_AggregatedTestResult.AddTest(tst2);
                        }

                        if (portA_PD_Sup == false)
                        {
                            PDTestResult tst = new PDTestResult("Validate Port A for non pd device", "");
                            AttachAndLoadNonPdPort(tst, 1);
                            m_AggregatedTestResult.AddTest(tst);
                        }
                    }
                    ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
                }
            }
            catch (Exception e)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                // Cleanup runs on every exit: it stops streaming, clears the QD configuration, and
                // changes the sampling ratio's last argument from the 10 used during the test to
                // 100.
                StopStreamer();
                ObjCommonConfi.m_StrmSrv.ClearQDConfiguation();
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, true, 100);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
