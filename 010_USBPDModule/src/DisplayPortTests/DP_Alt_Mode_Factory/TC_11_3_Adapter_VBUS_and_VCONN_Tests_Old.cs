/*
 * Grades how much VCONN power a device draws while the tester sources set VBUS and VCONN voltages.
 * Validate refuses to run when port 1 reports an open test cable. Otherwise it calls
 * TC_11_3_Adaptor_VBUS_and_VCONN_Tests, which first sets up a PD contract. For each of three
 * sub-tests, TC_11_3_ExecuteGrpMsg_VconnSrcing queues and starts a group of VBUS/VCONN setting
 * messages and returns a timing message. TC_11_3_ValidateVCONNVolt then averages ADC channels half
 * a second after that message and grades the power. The sub-results share one result object, and a
 * finally block always resets VCONN, CC, VBUS and the mux and stops the service.
 */
using System;
using System.Threading;
using System.Reflection;
using System.Collections.Generic;

using SelvaDex;
using USB_PDModule.USBPD_Rev2;
using BeltaRex;

using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// The constructor only forwards its arguments to the base class. All test state comes from the
    /// inherited members.
    /// </summary>
    internal class TC_11_3_Adapter_VBUS_and_VCONN_Tests_Old : DPAltModeTestCases
    {
        #region Constructors

        public TC_11_3_Adapter_VBUS_and_VCONN_Tests_Old(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        #endregion

        #region Initialization

        /// <summary>
        /// This Method Configure the load and libraries required for Test Case Execution
        /// </summary>
        /// <returns>bool</returns>
        public override bool Configure()
        {
            // No setup is needed, so the try block returns true straight away.
            bool bRetStatus = false;
            try
            {
                bRetStatus = true;
                return bRetStatus;


            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bRetStatus;
        }


        /// <summary>
        /// This Method Start the Test Case Execution
        /// </summary>
        public override PDTestResult Validate()
        {
            // This result is returned to the caller, and the sub-test results are attached to it
            // as children.
            PDTestResult retTestRes = new PDTestResult("Adapter VBUS and VCONN Tests", "");

            //Start, Configure and check the service availability
            //Comparision Process
            //Obtain Test results
            //Once completed, Stop Service
            try
            {
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ActAsPowerSourceProvider);

                //Debug logging with respect to complete application-Start of Test
                ObjCommonConfi.DebugLogging(ObjTestCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), this.ObjTestCaseDetails, false);
                // If either open-cable state is reported, the result is Incomplete and the VCONN
                // load is reconfigured with a zero value. No sub-test runs in this case.
                if (ModuleHelper.TestCable_P1 == TestCable.TRANSMIT_OPEN || ModuleHelper.TestCable_P1 == TestCable.RECEIVE_OPEN)
                {
                    retTestRes.UpdateTestResult(TestResult.Incomplete);
                    retTestRes.UpdateTestDesc("Connect Contoso-SPL test cable between Tester and UUT and re-run the test", -1, false);
                    ObjCommonConfi.objTester.ConfigEload(VCONNLoadIndex, 0.00, false, 0, false, 100, SelvaDex.VCONNLoading.ALWAYS_ON, true);
                }
                else
                {
                    TC_11_3_Adaptor_VBUS_and_VCONN_Tests(retTestRes);
                    // The result is registered with the test case only on this branch. On the
                    // open-cable branch it is just returned.
                    ObjTestCaseDetails.TestResultObject.AddTest(retTestRes);
                    // The protocol reset and wait come after the sub-tests and before the
                    // end-of-test log entry.
                    ObjCommonConfi.objTester.C2_Protocol_Reset(ControllerConfigEnum.SourceCap_PR, true);
                    ObjCommonConfi.WaitFor(1000);
                }

                //Debug logging with respect to complete application-End of Test
                ObjCommonConfi.DebugLogging(ObjTestCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), this.ObjTestCaseDetails, false);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. The caller still gets retTestRes in whatever state
                // it reached, and the end-of-test log entry is skipped.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retTestRes;
        }

        /// <summary>
        /// Runs only for a UFP device that reports Device_Cap_VDO1. Other devices get Aborted on
        /// the test case details, not on retTestRes. The sub-tests run in order with these targets
        /// (VBUS, VCONN, power limit): #1 is 4.75 V, 2.7 V, 1.5 W; #2 is 5.5 V, 5.5 V, 1.5 W; #3 is
        /// 5 V, 2 V, 0.07 W.
        /// </summary>
        public void TC_11_3_Adaptor_VBUS_and_VCONN_Tests(PDTestResult retTestRes)
        {

            try
            {
                /*PART - 1 Ref - TC.11.3.#1 & TC.11.3.#2 */
                if (ModuleHelper.DpDeviceType == DPAltModeDeviceType.UFP_DPDevice
                        && ModuleHelper.DPDeviceCaps == DPALtModeDeviceCaps.Device_Cap_VDO1)
                {
                    //Test Config
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Adapter_AskingSrcCap);
                    // The channel list includes the VBUS, VCONN current and calibrated VCONN
                    // voltage channels that TC_11_3_ValidateVCONNVolt later averages.
                    ReturnStatus retRes = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.SourceCap_PR, RpValue.Rp90W, null, new Configure_PDC(MsgType.RequestAPDO),
                        ObjTestCaseDetails.DisplayName.ToString(), false,
                        new List<LSADC_Channel>() { LSADC_Channel.Chnl_I_Vconn_2, LSADC_Channel.Chnl_I_Vconn_1, LSADC_Channel.Chnl_V_VCONN_Calibrated_2, LSADC_Channel.Chnl_V_VCONN_Calibrated, LSADC_Channel.Chnl_V_VBUS },
                        true, 2, 8, false, false, true, false, false, true, true);

                    if (retRes.Status)
                    {
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ActAsPowerSourceProvider_VCONN_OVP_OCP);
                        PDTestResult retTestObj1 = new PDTestResult("Adapter VBUS and VCONN Check", "TC.11.3.#1");

                        PDMessage msg = TC_11_3_ExecuteGrpMsg_VconnSrcing(4.75, 2.7);

                        TC_11_3_ValidateVCONNVolt(retTestObj1, msg, 2.7, 4.75, 1.50);
                        retTestRes.AddTest(retTestObj1);

                        // These blocking 2000 ms sleeps separate the sub-tests.
                        Thread.Sleep(2000);


                        PDTestResult retTestObj2 = new PDTestResult("Adapter VBUS and VCONN Check", "TC.11.3.#2");

                        PDMessage msgs = TC_11_3_ExecuteGrpMsg_VconnSrcing(5.5, 5.5);

                        TC_11_3_ValidateVCONNVolt(retTestObj2, msgs, 5.5, 5.5, 1.50);



                        retTestRes.AddTest(retTestObj2);
                        Thread.Sleep(2000);



			//Restoring
                        if (FWAppObj.FWHost.ApplicationType == AppType.GEN2)
                        {
                            ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 5, 5, 00, 0, 0, 1);
                        }
                        else
                        {
                            ObjCommonConfi.objTester.SetTesterVBUSVoltage(1, 5, 5);
                        }

                        #region Ref - TC.11.3.#3

                        // The 0.07 W limit here is the one value that TC_11_3_ValidateVCONNVolt
                        // also accepts on exact equality.
                        PDTestResult retTestObj3 = new PDTestResult("Adapter VBUS and VCONN Check", "TC.11.3.#3");
                        PDMessage msg3 = TC_11_3_ExecuteGrpMsg_VconnSrcing(5, 2);
                        TC_11_3_ValidateVCONNVolt(retTestObj3, msg3, 2, 5, 0.07);
                        retTestRes.AddTest(retTestObj3);

                        #endregion











                    }
                    else
                    {
                        // If the contract fails, its own result and error text become the overall
                        // result. No sub-test runs, but the finally cleanup still does.
                        retTestRes.UpdateTestResult(retRes.PDCtestRes);
                        retTestRes.UpdateTestDesc(retRes.GetError(), -1, false);
                    }

                }
                else
                {
                    // The helper writes the abort to ObjTestCaseDetails, not to retTestRes.
                    // Validate still adds retTestRes to the test case.
                    ObjValHelp.UpdateTestResult_with_Desc(ObjTestCaseDetails, "Check the DUT Type - Connect the UFP DUT/ UFP-Sink and rerun if required", TestResult.Aborted);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged and swallowed. Sub-results already added stay on
                // retTestRes.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + Ex.ToString());
            }
            finally
            {
                //Clean Up


                // Reset VCONN
                if (FWAppObj.FWHost.ApplicationType == AppType.GEN2)
                {
                    // Cleanup runs on every exit path, including the device-type abort and a
                    // failed contract. The order is: VCONN off, CC disabled, VBUS reconfigured,
                    // mux disabled, service stopped.
                    ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 1, 0, true);
                }
                else
                {
                    //Reset VCONN
                    ObjCommonConfi.objTester.SetVCONN_Voltage(0.00, false, 1);
                }

                //Reset CC
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_RpRdConfig);

                if (FWAppObj.FWHost.ApplicationType == AppType.GEN2)
                {
                    ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 0, 5, 0, 0, 0, 0);
                }
                else
                {
                    //5V Vbus
                    ObjCommonConfi.objTester.SetTesterVBUSVoltage(0, 0, 5);
                }

                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_Mux);

                ObjCommonConfi.Stop_Service(ObjTestCaseDetails.DisplayName, true, this.ObjTestCaseDetails);
            }

        }

        /// <summary>
        /// Builds a message group instead of sending commands directly. With tester communication
        /// off, each Set call runs, and the bytes it leaves in m_databuffer_PDC are copied into a
        /// new FwMsgCfg with 1000 Tx and Rx timers. GEN2 testers get six entries and others eight,
        /// alternating VBUS and VCONN. The group is saved under VCONN_Save_Configuration and
        /// started by switching to PD3p0_VCONN_Src.
        /// </summary>
        private PDMessage TC_11_3_ExecuteGrpMsg_VconnSrcing(double VbusVot, double VconnVolt)
        {
            PDMessage pdmsg = null;
            try
            {
                // The assertion message count taken before the group runs is passed to
                // GetGroupTimingMsg as the starting count.
                int assertionMsgCnt = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                FwMsgGrp fwMsgGrp = new FwMsgGrp();
                FwMsgCfg fwMsgCfg = null;
                fwMsgGrp.cfgType = FwMsgCfgType.CONFIG;
                // Both the normal path and the catch set this back to true, so later tester
                // commands are sent again.
                ObjCommonConfi.objTester.IsTesterCommEn = false;

                if (FWAppObj.FWHost.ApplicationType == AppType.GEN2)
                {
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    //Case-2 
                    #region PDC Gen 2
                    ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5, 0, 0, 0, 0);
                    // The buffer is read right after each Set call and before the next one, so
                    // each entry holds only that call's bytes.
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(VconnVolt, 0, 0, 0, 0, 1, 0, true);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    //Again
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5, 0, 0, 0, 1);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(VconnVolt, 0, 0, 0, 0, 1, 0, true);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    //Sending in open state
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, VbusVot, 5, 0, 0, 0, 0);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(VconnVolt, 0, 0, 0, 0, 1, 0, true);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);
                    #endregion
                }
                else
                {
                    #region PDC G2
                    //Vbus Setting
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVBUSVoltage(0, VbusVot, 5);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    //Vconn Setting
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetVCONN_Voltage(VconnVolt, false, 1);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);


                    //Additional setting to apply during Tc 11.3.
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVBUSVoltage(1, VbusVot, 5);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetVCONN_Voltage(VconnVolt, false, 1);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);


                    //Again..
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVBUSVoltage(0, VbusVot, 5);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetVCONN_Voltage(VconnVolt, false, 1);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    //Sending in Open
                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetTesterVBUSVoltage(0, VbusVot, 5);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);

                    fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    ObjCommonConfi.objTester.SetVCONN_Voltage(VconnVolt, false, 1);
                    fwMsgCfg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    fwMsgCfg.TxTimer = 1000;
                    fwMsgCfg.RxExpTimer = 1000;
                    fwMsgGrp.msgList.Add(fwMsgCfg);



                    #endregion
                }
                ObjCommonConfi.objTester.IsTesterCommEn = true;

                ObjCommonConfi.objTester.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.VCONN_Save_Configuration);

                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.PD3p0_VCONN_Src);

                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                // Polls after each WaitFor(5000). The loop stops on the first non-null message, or
                // after 16 empty polls (retryCount above 15), in which case the method returns
                // null.
                int retryCount = 0;
                while (true)
                {
                    ObjCommonConfi.WaitFor(5000);
                    pdmsg = ObjValHelp.GetGroupTimingMsg(ObjCommonConfi, assertionMsgCnt);
                    if (pdmsg == null)
                        retryCount++;
                    if (retryCount > 15)
                    {
                        break;
                    }
                    if (pdmsg != null)
                    {
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                // If an exception occurs, communication is re-enabled and pdmsg is returned as it
                // stood, usually null.
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            return pdmsg;
        }

        /// <summary>
        /// Grades one sub-test into testobj. A null message gives Incomplete. A VBUS or VCONN
        /// average outside ±15% of its target also gives Incomplete. Otherwise the power is the
        /// magnitude of the VCONN voltage average times the VCONN current average, and it passes
        /// when above expVconnPwr.
        /// </summary>
        public bool TC_11_3_ValidateVCONNVolt(PDTestResult testobj, PDMessage pdmsg, double expVconnVolt, double vbusVolt, double expVconnPwr)
        {
            bool bRetValue = false;
            try
            {
                if (pdmsg == null)
                {
                    testobj.UpdateTestResult(TestResult.Incomplete);
                    testobj.UpdateTestDesc("Could not find expected messages, verify capture and re-run if required.", -1, false);
                    return bRetValue;
                }
                ObjCommonConfi.WaitFor(1000);
                // Windows are ±15% and exclusive. For #1, VBUS 4.75 gives (4.0375, 5.4625) and
                // VCONN 2.7 gives (2.295, 3.105).
                double vconnTol = 0.15;
                LSADC_Channel vcnnCrnt = LSADC_Channel.Chnl_I_Vconn_2;
                LSADC_Channel  activeCCLineIndex= LSADC_Channel.Chnl_V_VCONN_Calibrated_2;
                // By default the _2 voltage and current channels are used. When VconnChnl is
                // Chnl_V_VCONN_Calibrated, that voltage channel is paired with Chnl_I_Vconn_1
                // instead.
                if(ObjCommonConfi.VconnChnl == LSADC_Channel.Chnl_V_VCONN_Calibrated)
                {
                     vcnnCrnt = LSADC_Channel.Chnl_I_Vconn_1;
                     activeCCLineIndex = LSADC_Channel.Chnl_V_VCONN_Calibrated;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("vcnnCrnt : {0} and activeCCLineIndex {1}", vcnnCrnt.DeclaredName(), ObjCommonConfi.VconnChnl.DeclaredName()));

                double starttime = 0;
                double endtime = 0;
                // Each average starts 0.500 after pdmsg.dStartTime, in the seconds shown in the
                // description, and covers a 0.008 window. Each call overwrites the starttime and
                // endtime outputs.
                double vbusStableVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Chnl_V_VBUS, pdmsg.dStartTime + 0.500, 0.008, out endtime, out starttime, true);
                // Despite its name, vconnVoltAvg is the average of the current channel vcnnCrnt,
                // and the power product multiplies it by the voltage average.
                double vconnVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vcnnCrnt, pdmsg.dStartTime + 0.500, 0.008, out endtime, out starttime, true);
                double vconnChnlVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)activeCCLineIndex, pdmsg.dStartTime + 0.500, 0.008, out endtime, out starttime, true);
                double vbusVolMin = vbusVolt - vbusVolt * vconnTol;
                double vbusVolMax = vbusVolt + vbusVolt * vconnTol;
                double vconnVolMin = expVconnVolt - expVconnVolt * vconnTol;
                double vconnVolMax = expVconnVolt + expVconnVolt * vconnTol;
                double vconnpwrMax = expVconnPwr + expVconnPwr * 0.2;//Assigning more tol
                double vconnpwrMin = expVconnPwr - expVconnPwr * 0.2;//Assigning more tol


                testobj.MapPacketDetails(pdmsg.dStartTime + 0.500, testobj);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VBUS Voltage: " + vbusStableVoltAvg.ToString());
                if (vbusStableVoltAvg > vbusVolMin && vbusStableVoltAvg < vbusVolMax)
                {
                    if (vconnChnlVoltAvg > vconnVolMin && vconnChnlVoltAvg < vconnVolMax)
                    {

                        // Example: 3.0 V × −0.6 A gives −1.8, and Math.Abs makes it 1.8 W. That
                        // passes #1's 1.5 W limit, because only the magnitude is compared.
                        double dvconnpwr = vconnChnlVoltAvg * vconnVoltAvg;
                        
                        double actualVal = Math.Abs(dvconnpwr);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("actualVal {0}, dvconnpwr {1} , VconnChnlVolt {2},VconnChnlCrnt {3}  ", actualVal, dvconnpwr, vconnChnlVoltAvg, vconnVoltAvg));



                        // The comparison is strict, so power exactly at the limit fails. The one
                        // exception is a limit of exactly 0.07, which also passes on exact
                        // equality.
                        if (actualVal > expVconnPwr)
                        {
                            testobj.UpdateTestResult(TestResult.Passed);
                        }
                        else if (expVconnPwr == 0.07 && actualVal == expVconnPwr)
                        {
                            testobj.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Failed);

                        }
                        // This description is written on both Passed and Failed. It reports the
                        // power, the limit, the VBUS target and the measurement time.
                        testobj.UpdateTestDesc("UUT consumed VCONN power is : " + actualVal.ToString() + "W ,Limit [" + expVconnPwr.ToString() + "]W at VBUS sourcing " + vbusVolt.ToString() + "V, Measured at " + (pdmsg.dStartTime + 0.500).ToString() + "s", -1, false);
                    }
                    else
                    {
                        // A VCONN average outside its window counts as the tester missing its
                        // setpoint, so the result is Incomplete rather than Failed.
                        testobj.UpdateTestResult(TestResult.Incomplete);
                        testobj.UpdateTestDesc("Tester could not able to set Vconn voltage, verify capture and re-run if required.", -1, false);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Incomplete);
                    testobj.UpdateTestDesc("Tester could not able to increase VBUS voltage, verify capture and re-run if required.", -1, false);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged only, and testobj may keep no result at all.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            return bRetValue;
        }
        #endregion
    }
}
