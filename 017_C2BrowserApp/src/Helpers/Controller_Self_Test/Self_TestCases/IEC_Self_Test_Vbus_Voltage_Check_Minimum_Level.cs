/*
 * Checks that Vbus can be held at a minimum voltage level. After the helper resets the tester,
 * Configure builds a single group on the Actual port. The group starts check ID 0 with an
 * assertion and check ID 1 without one, sets Vbus to configMinVol, then to 0 under a 5000 timer,
 * and ends check ID 0. Validate takes the end marker from the matching port's stream and averages
 * the voltage channel delayToMeasure after it. It passes within ±10% of configMinVol and then runs
 * the helper's end-of-test voltage check.
 */
using AppFrameWork;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule;
using SelvaDex;
using System.Windows.Forms;

namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    public class IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level : TestCase
    {
        /// <summary>
        /// Created in the constructor and used by Configure for the reset and by Validate for
        /// lookup, averaging, description and the end-voltage check.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Both the Vbus target and the centre of the pass window, so the setpoint and the limits
        /// stay in step.
        /// </summary>
        double configMinVol = 5.0;
        /// <summary>
        /// Offset from the end marker's start time to the sampling point, in dStartTime's units.
        /// </summary>
        double delayToMeasure = 0.5;
        public IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        public override bool Configure()
        {
            bool rValue = false;
            try
            {
                #region Intial state configure objects and enable tester communication
                objSelfTstHlper.IntialState(ObjCommonConfi);
                #endregion
                //Set to first device
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                #region Prepare port configurations
                FwMsgGrp objfwmsgtop = new FwMsgGrp();//free the grp memory after confgrp
                objfwmsgtop.cfgType = FwMsgCfgType.Common;
                // Communication stays off while the messages are assembled and is switched on
                // again before ConfigGroupMsgs.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                FwMsgCfg objfwmsg_dcTrotlle = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Each setter refills the shared m_databuffer_PDC, so each AddRange must follow
                // its own setter directly.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.AssertMessageReceived, 0, TestStSP.Start);
                objfwmsg_dcTrotlle.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_dcTrotlle.TxTimer = 10; objfwmsg_dcTrotlle.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_dcTrotlle);
                FwMsgCfg objfwmsg_cmdSel = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CmdSelOnly);
                objfwmsg_cmdSel.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_cmdSel.TxTimer = 10; objfwmsg_cmdSel.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_cmdSel);
                FwMsgCfg objfwmsg_mode_start = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NoAssertion, 1, TestStSP.Start);
                objfwmsg_mode_start.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_mode_start.TxTimer = 10; objfwmsg_mode_start.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_mode_start);
                FwMsgCfg objfwmsg_vbust = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Sets the Vbus target to configMinVol, which is 5.0 by default.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, configMinVol, 0);
                objfwmsg_vbust.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_vbust.TxTimer = 10; objfwmsg_vbust.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_vbust);
                FwMsgCfg objfwmsg_vbustx = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 0, 0);
                objfwmsg_vbustx.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // The zero-Vbus step carries 5000 Tx/Rx timers, which make up most of the time
                // WaitFor blocks for.
                objfwmsg_vbustx.TxTimer = 5000; objfwmsg_vbustx.RxExpTimer = 5000;
                objfwmsgtop.msgList.Add(objfwmsg_vbustx);
                FwMsgCfg objfwmsg_mode_Dis = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Ends check ID 0 with an assertion. Validate anchors its sample time to this
                // message.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.AssertMessageReceived, 0, TestStSP.End);
                objfwmsg_mode_Dis.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_mode_Dis.TxTimer = 1000; objfwmsg_mode_Dis.RxExpTimer = 1000;
                objfwmsgtop.msgList.Add(objfwmsg_mode_Dis);
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objfwmsgtop, FwMsgGroupCategory.User);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnPDMode);
                ObjCommonConfi.WaitFor(objfwmsgtop.GetTotalTime_TxRx());
                // Expects the Port A message count to change by 2, passing 200 as the second
                // argument.
                ObjCommonConfi.VerifyChangeInMsgCount(Port.PortA, 200, TestCaseExpectedCount: 2);
                #endregion
            }
            catch (Exception ex)
            {
                // An exception is only logged, and Configure returns false whether or not the
                // group ran.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return rValue;
        }

        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> msgListPdC = ObjCommonConfi.m_StrmSrv.m_objCClinestreamer_PortA.TotalmsgList;
                List<PDMessage> msgListtPdD = ObjCommonConfi.m_StrmSrv.m_objCClinestreamer_PortB.TotalmsgList;
                List<PDMessage> msgTempList = msgListPdC;
                LSADC_Channel mesureChannel = LSADC_Channel.CH3_C_V;

                // Port A's stream and CH3_C_V are the defaults. For PORT_B, Port B's stream and
                // CH12_E_V are used instead.
                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.PORT_B)
                {
                    mesureChannel = LSADC_Channel.CH12_E_V;
                    msgTempList = msgListtPdD;
                }
                int msgCount = 1;
                // A null return skips the measurement, the description and the end-voltage check.
                PDMessage checkidEndMsg = objSelfTstHlper.GetCheckIDAssertion(msgTempList, ObjTestCaseDetails.TestResultObject, msgCount);
                if (checkidEndMsg != null)
                {
                    double measureTime = checkidEndMsg.dStartTime + delayToMeasure;
                    double measuredValue = objSelfTstHlper.GetAverageValue(mesureChannel, measureTime, "Measured Vbus minimum voltage");
                    // For the default 5.0 the window is 4.5 to 5.5, inclusive: 4.5 passes, 4.49
                    // fails.
                    double ExpectedLowLimit = configMinVol - (configMinVol * 0.1);
                    double ExpectedHighLimit = configMinVol + (configMinVol * 0.1);
                    if (measuredValue >= ExpectedLowLimit && measuredValue <= ExpectedHighLimit)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                    objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, mesureChannel, measureTime, measuredValue, ExpectedLowLimit, ExpectedHighLimit);
                    // Runs after UpdateDesc on the same list and channel, so its findings follow
                    // the level decision in the result object.
                    objSelfTstHlper.ValidateVoltageDuringTestEnd(msgTempList, ObjTestCaseDetails.TestResultObject, mesureChannel);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and the result object is returned in whatever
                // state it reached.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return ObjTestCaseDetails.TestResultObject;

        }
    }
}
