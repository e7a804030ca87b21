/*
 * Runs a controller self-test that drives VBUS to configMaxVol and checks the measured voltage
 * against a ±10% window. Configure sends three Repetitive groups in order: PDM mode on the actual
 * port, PDM mode on the ideal port, then the main sequence on the actual port. The main sequence
 * posts CheckID markers, a port B sink capability, a StartTime marker with index 1, VBUS set to
 * configMaxVol, VBUS set back to zero with a 5000 ms hold, and a 1000 ms test step. Validate finds
 * the index-1 marker, averages the voltage delayToMeasure ms after it, scores the result, and then
 * has the helper check the voltage at test end.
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
    /// Checks the VBUS voltage at the maximum level.
    /// </summary>
    public class IEC_Self_Test_Vbus_Voltage_Check_Maximum_Level : TestCase
    {
        /// <summary>
        /// objSelfTstHlper
        /// </summary>
        private ControllerSelfTestHelper objSelfTstHlper = null;

        /// <summary>
        /// configMaxVol
        /// </summary>
        private int configMaxVol = 50; //50V

        /// <summary>
        /// Offset in ms added to the marker's dStartTime before averaging begins.
        /// </summary>
        private double delayToMeasure = 0.5;// 0.5ms after signalling

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public IEC_Self_Test_Vbus_Voltage_Check_Maximum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Shared by Configure and Validate for setup, marker lookup, averaging, result text,
            // end-of-test voltage checking and exception logging.
            objSelfTstHlper = new ControllerSelfTestHelper();
        }


        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // retVal stays false on every path, including after an exception is logged.
            bool retVal = false;

            try
            {
                // Runs before any group is built, on the same shared configuration as the rest of
                // the sequence.
                objSelfTstHlper.IntialState(ObjCommonConfi);

                // PD_Controller.CommPORT is static. It is set to the actual port here and again
                // just below, before the first PDM message is built.
                BeltaRex.PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;

                BeltaRex.FwMsgGrp objmsgGrp = new BeltaRex.FwMsgGrp();
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;

                // Set PDM mode on the actual port.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                BeltaRex.PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                BeltaRex.FwMsgCfg cfgPdm = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // The PDM setting fills m_databuffer_PDC, which is copied into cfgPdm before any
                // other tester call writes into the buffer.
                ObjCommonConfi.objTester.SetPDMMode(true, true);
                cfgPdm.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // This message uses 500 ms timers, so the group wait after it is longer than for
                // the 10 ms messages.
                cfgPdm.TxTimer = 500;
                cfgPdm.RxExpTimer = 500;
                objmsgGrp.msgList.Add(cfgPdm);

                // Add to PDCONffig Send
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Communication is re-enabled only after the message is built, then the
                // single-message group is queued.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objmsgGrp, FwMsgGroupCategory.Repetitive);

                // Disabled All Configurations.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableALL_Controller_Configurations);
                // The wait after disabling configurations is taken from this group's Tx/Rx timers.
                ObjCommonConfi.WaitFor(objmsgGrp.GetTotalTime_TxRx());

                // Check sequence to know controller Requested Current and respective changes.
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Set PDM mode on the ideal port.
                objmsgGrp = new BeltaRex.FwMsgGrp();
                // A new group for the ideal port keeps the actual-port PDM message from being
                // queued again.
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;

                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // The same PDM setting is now applied to the ideal port, so both ports have it set
                // before the voltage sequence.
                BeltaRex.PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                cfgPdm = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetPDMMode(true, true);
                cfgPdm.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfgPdm.TxTimer = 500;
                cfgPdm.RxExpTimer = 500;
                objmsgGrp.msgList.Add(cfgPdm);

                // Add to PDCONffig Send
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objmsgGrp, FwMsgGroupCategory.Repetitive);

                // Disabled All Configurations.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableALL_Controller_Configurations);
                // Same disable, wait and message-count check as for the first PDM group.
                ObjCommonConfi.WaitFor(objmsgGrp.GetTotalTime_TxRx());

                // Check sequence to know controller Requested Current and respective changes.
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);


                // The port is switched back to the actual port before the main group is built, and
                // it stays that way after Configure returns.
                BeltaRex.PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                objmsgGrp = new BeltaRex.FwMsgGrp();
                objmsgGrp.cfgType = BeltaRex.FwMsgCfgType.Repetitive;


                // Config Message 1.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                BeltaRex.FwMsgCfg cfg1 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Same build pattern as before: each tester call fills m_databuffer_PDC, the
                // buffer is copied into a new FwMsgCfg, and the message is appended in send order.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartCount, 0, TestStSP.TestCaseStart);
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
                // Index 1 is the counter Validate uses, so the voltage is measured relative to
                // this marker's timestamp.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartTime, 1, TestStSP.TestCaseStart);
                cfg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg3.TxTimer = 10;
                cfg3.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg3);


                BeltaRex.FwMsgCfg cfg4 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // The int configMaxVol (50) is passed as the second argument, in the position the
                // other files' inline note lists as the maximum voltage.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, configMaxVol, 0, 0, 0, 0, 0);
                cfg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg4.TxTimer = 10;
                cfg4.RxExpTimer = 10;
                objmsgGrp.msgList.Add(cfg4);

                BeltaRex.FwMsgCfg cfg9 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // All-zero arguments follow, held with 5000 ms timers. The voltage set just before
                // is replaced after one 10 ms slot.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 0, 0, 0, 0, 0, 0);
                cfg9.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg9.TxTimer = 5000;
                cfg9.RxExpTimer = 5000;
                objmsgGrp.msgList.Add(cfg9);

                BeltaRex.FwMsgCfg cfg5 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // The final test-step marker holds for 1000 ms, after the zero setting.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.StartCount, 0, TestStSP.TestStep);
                cfg5.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                cfg5.TxTimer = 1000;
                cfg5.RxExpTimer = 1000;
                objmsgGrp.msgList.Add(cfg5);

                // Add to PDCONffig Send
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Communication is re-enabled and the six-message group is queued as Repetitive.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objmsgGrp, FwMsgGroupCategory.Repetitive);

                // Disabled All Configurations.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableALL_Controller_Configurations);
                // The wait is sized from this group's timers, including the 5000 ms and 1000 ms
                // messages.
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
                // Both ports' captured lists are read, and one is chosen by the actual port.
                List<SelvaDex.PDMessage> totalmsgList1 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                List<SelvaDex.PDMessage> totalmsgList2 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;


                List<SelvaDex.PDMessage> stTotalMsgList = totalmsgList1;
                // The ADC channel is VBUS with Port A's list by default, or SBU_A with Port B's
                // list when the actual port is VBUS.
                AppFrameWork.LSADC_Channel adcChannel = AppFrameWork.LSADC_Channel.VBUS;
                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.VBUS)
                {
                    adcChannel = AppFrameWork.LSADC_Channel.SBU_A;
                    stTotalMsgList = totalmsgList2;
                }

                int counter = 1;
                // The counter of 1 selects the index-1 StartTime marker from the main group. On
                // null, the helper has already set the result.
                SelvaDex.PDMessage assertPDMsg = objSelfTstHlper.GetCheckIDAssertion(stTotalMsgList, ObjTestCaseDetails.TestResultObject, counter);

                if (assertPDMsg != null)
                {
                    // For example, a marker at 3000.0 ms starts the average at 3000.5 ms.
                    double startTimeInMs = assertPDMsg.dStartTime + delayToMeasure; //Measure value 0.5 ms after the CheckID assertion.
                    double avgValue = objSelfTstHlper.GetAverageValue(adcChannel, startTimeInMs, "Measured Vbus maximum voltage");

                    // configMaxVol is an int, but multiplying it by 0.10 gives a double: the
                    // window is 45.0 to 55.0, inclusive.
                    double minValue = configMaxVol - (configMaxVol * 0.10);
                    double maxValue = configMaxVol + (configMaxVol * 0.10);

                    // For example, an average of 54.0 passes, while 44.0 or 56.0 fails.
                    if ((avgValue >= minValue) && (avgValue <= maxValue))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    }

                    objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, adcChannel, startTimeInMs, avgValue, minValue, maxValue);
                    // The end-of-test voltage check runs after the description is written and uses
                    // the same list and channel. Whatever it records goes into the same result
                    // object as the PASS or FAIL above.
                    objSelfTstHlper.ValidateVoltageDuringTestEnd(stTotalMsgList, ObjTestCaseDetails.TestResultObject, adcChannel);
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

            // The shared result object is returned on every path, including after a logged
            // exception.
            return ObjTestCaseDetails.TestResultObject;
        }

      
    }
}
