/*
 * Checks that the e-load current on the Vbus path can be held at a minimum level. Configure resets
 * the tester through ControllerSelfTestHelper and then builds two message groups. Each group is
 * handed to the tester, PD mode is enabled, the run waits out the group's timers, and the
 * message-count change is checked. The first group is built while the Ideal port is selected: it
 * starts check ID 0 and sets a Vbus target. The second is built on the Actual port: it disables
 * PD, applies configMinCurrent to the e-load, ends check ID 0 and switches the load off. Validate
 * finds that end marker in the captured stream, averages an ADC current channel just after it and
 * passes only inside ±10% of configMinCurrent.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule;

namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    public class IEC_Self_Test_Vbus_Current_Check_Minimum_Level : TestCase
    {
        /// <summary>
        /// Created once per test case in the constructor. It serves both phases: initial state,
        /// check-ID lookup, ADC averaging, result description and exception logging.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Used twice: as the e-load setpoint in Configure and as the centre of the pass window in
        /// Validate. Changing it moves both together.
        /// </summary>
        double configMinCurrent = 1.0;
        public IEC_Self_Test_Vbus_Current_Check_Minimum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        public override bool Configure()
        {
            bool rValue = false;
            try
            {
                #region Intial state
                // Resets the tester before any message group is built, so every group starts from
                // the same state.
                objSelfTstHlper.IntialState(ObjCommonConfi);
                #endregion
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;

                #region Disable tester communication and set PDM state
                //add msg to disable commm.
                FwMsgGrp objfwmsgtop = new FwMsgGrp();//free the grp memory after confgrp
                objfwmsgtop.cfgType = FwMsgCfgType.Common;

                //change port
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // The first group is assembled while the Ideal port is selected. The Actual port
                // is only selected again for the second group.
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                FwMsgCfg objfwmsg_dcTrotlle = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Each objTester setter fills the shared m_databuffer_PDC, and the AddRange below
                // copies it into this message. The copy must be taken before the next setter
                // overwrites the buffer.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.AssertMessageReceived, 0, TestStSP.Start);
                objfwmsg_dcTrotlle.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // Short Tx and Rx timers of 10 each. They contribute to the group total that
                // WaitFor uses later.
                objfwmsg_dcTrotlle.TxTimer = 10; objfwmsg_dcTrotlle.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_dcTrotlle);


                FwMsgCfg objfwmsg_cmdSel = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CmdSelOnly);
                objfwmsg_cmdSel.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_cmdSel.TxTimer = 10; objfwmsg_cmdSel.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_cmdSel);

                //Start the mode
                FwMsgCfg objfwmsg_mode_start = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Check ID 0 is configured again without an assertion. Only the first
                // configuration above asserts that the message is received.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NoAssertion, 0, TestStSP.Start);
                objfwmsg_mode_start.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_mode_start.TxTimer = 10; objfwmsg_mode_start.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_mode_start);

                //Set vBus Target
                FwMsgCfg objfwmsg_vbust = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Sets the tester's Vbus target with the value 5 between two zero arguments,
                // before PD mode is enabled at the end of this group.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 5, 0);
                objfwmsg_vbust.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_vbust.TxTimer = 10; objfwmsg_vbust.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_vbust);

                // Communication is switched back on only after all messages are queued. The group
                // is then passed to ConfigGroupMsgs as a User category.
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objfwmsgtop, FwMsgGroupCategory.User);
                // PD mode is enabled after the group is configured, so the queued messages are in
                // place before the mode starts.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnPDMode);
                // Blocks for the total Tx/Rx time the group reports, so the count check below sees
                // the whole group's traffic.
                ObjCommonConfi.WaitFor(objfwmsgtop.GetTotalTime_TxRx());
                // Expects a change of 2 in the Port A message count, passing 200 as the second
                // argument.
                ObjCommonConfi.VerifyChangeInMsgCount(Port.PortA, 200, TestCaseExpectedCount: 2);
                #endregion

                #region Disable PD mode and apply minimum e-load current

                // A fresh group replaces the first one, so none of its messages are carried into
                // this phase.
                objfwmsgtop = new FwMsgGrp();//free the grp memory after confgrp
                objfwmsgtop.cfgType = FwMsgCfgType.Common;

                //change port
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;

                //DisablePDMode
                FwMsgCfg objfwmsg_Mode_Cmd_Deselect_Port_A = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // The first message of this group disables PD on the Actual port, before the check
                // markers and the load change.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisablePD);
                objfwmsg_Mode_Cmd_Deselect_Port_A.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_Mode_Cmd_Deselect_Port_A.TxTimer = 10; objfwmsg_Mode_Cmd_Deselect_Port_A.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_Mode_Cmd_Deselect_Port_A);

                //Check ID 1 start
                FwMsgCfg objfwmsg_Assert = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Check ID 1 is started without an assertion. It marks the point just before the
                // e-load is set.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NoAssertion, 1, TestStSP.Start);
                objfwmsg_Assert.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_Assert.TxTimer = 10; objfwmsg_Assert.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_Assert);

                //Set e-Load to min current
                FwMsgCfg objfwmsg_Eload_set = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Loads channel 1 with configMinCurrent, which is 1.0 by default, using the enable
                // flag true.
                ObjCommonConfi.objTester.ConfigEload(1, configMinCurrent, true, 0, false);
                objfwmsg_Eload_set.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_Eload_set.TxTimer = 10; objfwmsg_Eload_set.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_Eload_set);

                //Check ID and check for end
                FwMsgCfg objfwmsg_Assert_Mode_Dis = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Ends check ID 0 with message-received assertion. Validate locates this message
                // and samples relative to its start time. Its 1000 Tx/Rx timers are much longer
                // than the 10 used elsewhere.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.AssertMessageReceived, 0, TestStSP.End);
                objfwmsg_Assert_Mode_Dis.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_Assert_Mode_Dis.TxTimer = 1000; objfwmsg_Assert_Mode_Dis.RxExpTimer = 1000;
                objfwmsgtop.msgList.Add(objfwmsg_Assert_Mode_Dis);

                //set eload off
                FwMsgCfg objfwmsg_Eload_off = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Turns the e-load off again with a zero current and a false enable. It is queued
                // after the end marker, so in the stream it follows the message Validate samples
                // from.
                ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false);
                objfwmsg_Eload_off.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_Eload_off.TxTimer = 10; objfwmsg_Eload_off.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_Eload_off);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objfwmsgtop, FwMsgGroupCategory.User);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnPDMode);
                ObjCommonConfi.WaitFor(objfwmsgtop.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(Port.PortA, 200, TestCaseExpectedCount: 2);
                #endregion

            }
            catch (Exception ex)
            {
                // On any exception the rest of the sequence is skipped and only a log entry with
                // the method name remains.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            // rValue is never assigned after initialisation, so Configure returns false both after
            // a full run and after a logged exception.
            return rValue;
        }

        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> msgListPdC = ObjCommonConfi.m_StrmSrv.m_objCClinestreamer_PortA.TotalmsgList;
                List<PDMessage> msgListtPdD = ObjCommonConfi.m_StrmSrv.m_objCClinestreamer_PortB.TotalmsgList;
                List<PDMessage> msgTempList = msgListPdC;
                LSADC_Channel mesureChannel = LSADC_Channel.CH0_C_I;

                // Port A's stream and channel CH0_C_I are the defaults. When the Actual port is
                // PORT_B, both switch to Port B's stream and CH9_E_I, so the time base and the
                // measurement come from the same side.
                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.PORT_B)
                {
                    mesureChannel = LSADC_Channel.CH9_E_I;
                    msgTempList = msgListtPdD;
                }
                int msgCount = 1;
                // Returns the check-ID message Validate samples from. When it is null, no PASS or
                // FAIL is set here and the result object is returned as it stands.
                PDMessage checkidEndMsg = objSelfTstHlper.GetCheckIDAssertion(msgTempList, ObjTestCaseDetails.TestResultObject, msgCount);
                if (checkidEndMsg != null)
                {
                    // Samples 0.1 after the end marker's start time, in the same units as
                    // dStartTime.
                    double measureTime = checkidEndMsg.dStartTime + 0.1;
                    double measuredValue = objSelfTstHlper.GetAverageValue(mesureChannel, measureTime, "Measured Vbus minimum current");
                    // Worked limits for the default 1.0: low 1.0 − 0.1 = 0.9, high 1.0 + 0.1 =
                    // 1.1. Both bounds are inclusive, so 0.9 passes and 0.89 fails.
                    double ExpectedLowLimit = configMinCurrent - (configMinCurrent * 0.1);
                    double ExpectedHighLimit = configMinCurrent + (configMinCurrent * 0.1);
                    if (measuredValue >= ExpectedLowLimit && measuredValue <= ExpectedHighLimit)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                    // The description records channel, time, measured value and both limits on
                    // both the pass and the fail path.
                    objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, mesureChannel, measureTime, measuredValue, ExpectedLowLimit, ExpectedHighLimit);
                }
            }
            catch (Exception ex)
            {
                // A failure during lookup or measurement is logged, and the result object is
                // returned with whatever state it had reached.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return ObjTestCaseDetails.TestResultObject;

        }

    }
}
