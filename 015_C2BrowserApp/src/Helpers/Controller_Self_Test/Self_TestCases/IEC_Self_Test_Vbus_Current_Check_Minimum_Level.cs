/*
 * Runs a controller self-test that applies a 1 A electronic load on VBUS and checks the measured
 * current against a ±10% window. Configure first sends a Repetitive group on the ideal port with
 * CheckID markers, a port B sink capability and a VBUS setting. It then sends a second group on
 * the actual port: port A sink capability, a StartTime marker with index 1, load on at
 * configMinCurrent, a 1000 ms test step, and load off. Validate picks the message list and ADC
 * channel from the actual port, finds the index-1 marker, averages the reading 0.1 ms later and
 * sets PASS or FAIL.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using USB_PDModule;
using System.Reflection;


namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    /// <summary>
    /// Checks the VBUS current at the minimum load level.
    /// </summary>
    public class IEC_Self_Test_Vbus_Current_Check_Minimum_Level : TestCase
    {
        /// <summary>
        /// objSelfTstHlper
        /// </summary>
        private ControllerSelfTestHelper objSelfTstHlper = null;

        /// <summary>
        /// configMinCurrent
        /// </summary>
        private double configMinCurrent = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public IEC_Self_Test_Vbus_Current_Check_Minimum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // One helper instance per test case serves both Configure and Validate for setup,
            // marker lookup, averaging, result text and exception logging.
            objSelfTstHlper = new ControllerSelfTestHelper();
        }

        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // retVal is never assigned, so false is returned after a completed sequence and after
            // a logged exception alike.
            bool retVal = false;

            try
            {
                // The helper's initial-state step runs on the shared configuration before anything
                // is queued.
                objSelfTstHlper.IntialState(ObjCommonConfi);

                // This value is replaced by the ideal port a few lines below, before any message
                // is built, so the first group is built with the ideal port.
                BeltaRex.PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;

                BeltaRex.FwMsgGrp objmsgGrp = new BeltaRex.FwMsgGrp();
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;

                // Config Message 1.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // PD_Controller.CommPORT is static state, and this ideal-port value applies to
                // every message in the first group.
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;

                BeltaRex.FwMsgCfg cfg1 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Each tester call here writes into m_databuffer_PDC. The buffer is copied into
                // the FwMsgCfg at once, because the next call writes into the same buffer.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartCount, 0, TestStSP.TestCaseStart);
                cfg1.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg1.TxTimer = 10;
                cfg1.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg1);


                BeltaRex.FwMsgCfg cfg2 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Port B sink capability goes in the first group, while port A's is set in the
                // second group after the port switch.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SnkCapPortB);
                cfg2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg2.TxTimer = 10;
                cfg2.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg2);

                // Config Message 2.
                BeltaRex.FwMsgCfg cfg3 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartTime, 0, TestStSP.TestCaseStart);
                cfg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg3.TxTimer = 10;
                cfg3.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg3);


                BeltaRex.FwMsgCfg cfg4 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Per the inline parameter list, only the second argument is non-zero (5).
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 5, 0, 0, 0, 0, 0);//useGen2Params,new_v_min*1000, new_v_max*1000, new_elg_max_uA,new_uotg_od, new_role);
                cfg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg4.TxTimer = 10;
                cfg4.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg4);

                // Add to PDCONffig Send
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Communication is re-enabled only after all four messages are built, and then the
                // group is handed over as Repetitive.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objmsgGrp, FwMsgGroupCategory.Repetitive);

                // Disabled All Configurations.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableALL_Controller_Configurations);
                // The wait follows the disable call and lasts as long as the group's total Tx/Rx
                // time, so adding or retiming messages changes it.
                ObjCommonConfi.WaitFor(objmsgGrp.GetTotalTime_TxRx());

                // Check sequence to know controller Requested Current and respective changes.
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Repeating Same message config for port1.
                objmsgGrp = new BeltaRex.FwMsgGrp();
                // A fresh group keeps the first group's messages from being queued again; cfg2 and
                // cfg3 are reused only as variable names.
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;

                // Config Message 1.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // The actual port is selected for every message in the second group and remains
                // selected after Configure returns.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;

                cfg2 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SnkCapPortA);
                cfg2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg2.TxTimer = 10;
                cfg2.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg2);

                // Config Message 2.
                cfg3 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Index 1 matches the counter Validate passes to GetCheckIDAssertion, so the
                // current is measured just after this marker.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartTime, 1, TestStSP.TestCaseStart);
                cfg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg3.TxTimer = 10;
                cfg3.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg3);


                BeltaRex.FwMsgCfg cfg7 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // The load is applied at configMinCurrent (1) with its enable flag true, directly
                // after the index-1 marker.
                ObjCommonConfi.objTester.ConfigEload(1, configMinCurrent, true, 0, false, 100, VCONNLoading.VSys_SnkCurrent_Norm, true);
                cfg7.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg7.TxTimer = 10;
                cfg7.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg7);


                BeltaRex.FwMsgCfg cfg5 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartCount, 0, TestStSP.TestStep);
                cfg5.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // Only this step uses 1000 ms timers, so the load stays on for at least this step
                // before the next message removes it.
                cfg5.TxTimer = 1000;
                cfg5.RxExpTimer = 1000;
                objmsgGrp.msgList.Add(cfg5);

                cfg7 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Zero current with the enable flag false turns the load off at the end of the
                // group.
                ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.VSys_SnkCurrent_Norm, true);
                cfg7.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg7.TxTimer = 10;
                cfg7.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg7);

                // Add to PDCONffig Send
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objmsgGrp, FwMsgGroupCategory.Repetitive);

                // Disabled All Configurations.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableALL_Controller_Configurations);
                // The same disable, wait and message-count check as the first group, timed from
                // this group's messages.
                ObjCommonConfi.WaitFor(objmsgGrp.GetTotalTime_TxRx());

                // Check sequence to know controller Requested Current and respective changes.
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);
            }
            catch (Exception ex)
            {
                //log the exception.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Both ports' captured message lists are read, and one is chosen below.
                List<SelvaDex.PDMessage> totalmsgList1 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                List<SelvaDex.PDMessage> totalmsgList2 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;


                List<SelvaDex.PDMessage> stTotalMsgList = totalmsgList1;
                AppFrameWork.LSADC_Channel adcChannel = AppFrameWork.LSADC_Channel.PS_CH_A;
                // When the actual port is VBUS, both the ADC channel (PS_CH_B) and the searched
                // list (Port B) switch. Otherwise Port A's list and PS_CH_A are used.
                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.VBUS)
                {
                    adcChannel = AppFrameWork.LSADC_Channel.PS_CH_B;
                    stTotalMsgList = totalmsgList2;
                }

                int counter = 1;
                // The counter of 1 picks the second group's StartTime marker. On null, the helper
                // has already updated the result.
                SelvaDex.PDMessage assertPDMsg = objSelfTstHlper.GetCheckIDAssertion(stTotalMsgList, ObjTestCaseDetails.TestResultObject, counter);

                if (assertPDMsg != null)
                {

                    // For example, a marker at 1500.0 ms starts the average at 1500.1 ms.
                    double startTimeInMs = assertPDMsg.dStartTime + 0.1; //Measure value 0.1 ms after the CheckID assertion.
                    double avgValue = objSelfTstHlper.GetAverageValue(adcChannel, startTimeInMs, "Measured Vbus minimum current");

                    // ±10% of configMinCurrent gives a window of 0.9 to 1.1, inclusive at both
                    // ends.
                    double minValue = configMinCurrent - (configMinCurrent * 0.10);
                    double maxValue = configMinCurrent + (configMinCurrent * 0.10);

                    // For example, an average of 1.05 passes, while 0.85 or 1.15 fails.
                    if ((avgValue >= minValue) && (avgValue <= maxValue))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    }

                    // The description is written for both PASS and FAIL, with the channel, start
                    // time, average and bounds.
                    objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, adcChannel, startTimeInMs, avgValue, minValue, maxValue);

                }
                else
                {
                    //Message not found. Updated in called function.
                }
            }
            catch (Exception ex)
            {
                //log the exception.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }

            // The shared result object is returned even after a caught exception, carrying
            // whatever earlier steps set.
            return ObjTestCaseDetails.TestResultObject;
        }

       
    }
}
