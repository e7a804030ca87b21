/*
 * Runs a controller self-test that applies a 5 A electronic load on VBUS and checks that the
 * measured current stays within ±10% of that value. Configure sends two Repetitive message groups
 * through the tester. The first, on the ideal port, posts CheckID markers, a port B sink
 * capability and a VBUS setting. The second, on the actual port, posts port A sink capability, a
 * StartTime marker with index 1, switches the load on, holds a 1000 ms step and switches the load
 * off. Validate finds that index-1 marker in the captured stream and averages the ADC reading just
 * after it.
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
    /// Checks the VBUS current at the maximum load level.
    /// </summary>
    public class IEC_Self_Test_Vbus_Current_Check_Maximum_Level : TestCase
    {
        /// <summary>
        /// objSelfTstHlper
        /// </summary>
        private ControllerSelfTestHelper objSelfTstHlper = null;

        /// <summary>
        /// configMaxCurrent
        /// </summary>
        private double configMaxCurrent = 5;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public IEC_Self_Test_Vbus_Current_Check_Maximum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Created once per test case, so Configure and Validate share the same helper for
            // setup, timestamp lookup, averaging, result text and exception logging.
            objSelfTstHlper = new ControllerSelfTestHelper();
        }

        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Nothing sets retVal, so Configure returns false whether the sequence finishes or an
            // exception is caught and logged.
            bool retVal = false;

            try
            {
                // Called before any message group is built, with the same shared configuration
                // object that the rest of the sequence uses.
                objSelfTstHlper.IntialState(ObjCommonConfi);

                // Each message below is built the same way: a tester call fills m_databuffer_PDC,
                // the buffer is copied into a new FwMsgCfg, 10 ms Tx/Rx timers are set, and the
                // message is appended in send order.
                BeltaRex.FwMsgGrp objmsgGrp = new BeltaRex.FwMsgGrp();
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;

                // Config Message 1.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // PD_Controller.CommPORT is static, so the value set here stays in effect for
                // every message built until it is changed before the second group.
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;

                BeltaRex.FwMsgCfg cfg1 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartCount, 0, TestStSP.TestCaseStart);
                // The buffer has to be copied right after each tester call, because the next
                // tester call writes into the same m_databuffer_PDC.
                cfg1.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg1.TxTimer = 10;
                cfg1.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg1);


                BeltaRex.FwMsgCfg cfg2 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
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
                // The inline note gives the parameter order. Apart from the value 5 in the second
                // position, every argument is zero.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 5, 0, 0, 0, 0, 0);//useGen2Params,new_v_min*1000, new_v_max*1000, new_elg_max_uA,new_uotg_od, new_role);
                cfg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg4.TxTimer = 10;
                cfg4.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg4);

                // Add to PDCONffig Send
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Communication is turned back on before the finished group goes to
                // ConfigGroupMsgs. The Repetitive category here matches the cfgType set on the
                // group.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objmsgGrp, FwMsgGroupCategory.Repetitive);

                // Disabled All Configurations.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableALL_Controller_Configurations);
                // The wait comes after disabling all controller configurations and is sized from
                // the group's own Tx/Rx timers. If a message is added or a timer changed, the wait
                // changes with it.
                ObjCommonConfi.WaitFor(objmsgGrp.GetTotalTime_TxRx());

                // Check sequence to know controller Requested Current and respective changes.
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Repeating Same message config for port1.
                objmsgGrp = new BeltaRex.FwMsgGrp();
                // A new FwMsgGrp is created so that the first group's messages are not sent again;
                // the cfg2 and cfg3 variables are reused for new objects.
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;

                // Config Message 1.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // From here on, messages are built for the actual port. The setting stays in place
                // after Configure returns.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;

                cfg2 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SnkCapPortA);
                cfg2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg2.TxTimer = 10;
                cfg2.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg2);

                // Config Message 2.
                cfg3 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Index 1 is the value Validate passes as its counter to GetCheckIDAssertion, so
                // this marker's timestamp is where the current measurement starts.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartTime, 1, TestStSP.TestCaseStart);
                cfg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg3.TxTimer = 10;
                cfg3.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg3);


                BeltaRex.FwMsgCfg cfg7 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // The load is switched on at configMaxCurrent (5) right after the index-1
                // StartTime marker, so the reading taken shortly after that marker falls while the
                // load is applied.
                ObjCommonConfi.objTester.ConfigEload(1, configMaxCurrent, true, 0, false, 100, VCONNLoading.VSys_SnkCurrent_Norm, true);
                cfg7.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg7.TxTimer = 10;
                cfg7.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg7);


                BeltaRex.FwMsgCfg cfg5 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartCount, 0, TestStSP.TestStep);
                cfg5.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // The 1000 ms timers on this step keep the load applied for that long before the
                // next message switches it off; every other message uses 10 ms.
                cfg5.TxTimer = 1000;
                cfg5.RxExpTimer = 1000;
                objmsgGrp.msgList.Add(cfg5);

                cfg7 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Same call with 0 current and the enable flag false, so the load is off before
                // the group ends.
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
                // Same disable, wait and verify as after the first group, now timed from the
                // second group's messages.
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
                // Both ports' captured message lists are read from the stream server.
                List<SelvaDex.PDMessage> totalmsgList1 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                List<SelvaDex.PDMessage> totalmsgList2 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;


                // Only the ADC channel depends on the actual port: PS_CH_B when it is VBUS,
                // PS_CH_A otherwise. The list searched is Port A's in both cases.
                List<SelvaDex.PDMessage> stTotalMsgList = totalmsgList1;
                AppFrameWork.LSADC_Channel adcChannel = AppFrameWork.LSADC_Channel.PS_CH_A;
                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.VBUS)
                {
                    adcChannel = AppFrameWork.LSADC_Channel.PS_CH_B;
                }

                int counter = 1;
                // The counter of 1 selects the marker that the second group configured with index
                // 1. A null return means the helper has already recorded the outcome.
                SelvaDex.PDMessage assertPDMsg = objSelfTstHlper.GetCheckIDAssertion(stTotalMsgList, ObjTestCaseDetails.TestResultObject, counter);

                if (assertPDMsg != null)
                {
                    // For example, a marker with dStartTime 2000.0 ms gives an averaging start of
                    // 2001.0 ms on the chosen channel.
                    double startTimeInMs = assertPDMsg.dStartTime + 1; //Measure value 1 ms after the CheckID assertion.
                    double avgValue = objSelfTstHlper.GetAverageValue(adcChannel, startTimeInMs, "Measured Vbus maximum current");

                    // The window is ±10% of configMaxCurrent, giving 4.5 to 5.5. Both bounds are
                    // inclusive.
                    double minValue = configMaxCurrent - (configMaxCurrent * 0.10);
                    double maxValue = configMaxCurrent + (configMaxCurrent * 0.10);

                    // For example, an average of 5.4 passes, while 5.6 or 4.4 fails.
                    if ((avgValue >= minValue) && (avgValue <= maxValue))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    }

                    // This runs after either outcome, so the channel, start time, average and
                    // window are recorded for both PASS and FAIL.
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

            // The shared result object is returned on every path. After a caught exception, it
            // holds whatever state the earlier steps left.
            return ObjTestCaseDetails.TestResultObject;
        }
    }

}
