/*
 * Checks that Vbus can be driven to a maximum voltage level and measured there. Configure resets
 * the tester and then runs three message groups, each handed to the tester, followed by enabling
 * PD mode, a wait for the group's timers and a message-count check. The first two groups set PDM
 * mode on the Actual port and then the Ideal port. The third, on the Actual port, starts check IDs
 * 0 and 1, sets Vbus to configMaxVol, then to 0 with a 5000 timer, and ends check ID 0. Validate
 * averages a voltage channel delayToMeasure after that end marker, applies a ±10% window around
 * configMaxVol, and then runs the helper's end-of-test voltage check.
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
    public class IEC_Self_Test_Vbus_Voltage_Check_Maximum_Level : TestCase
    {
        /// <summary>
        /// Created once per test case and shared by both phases for reset, check-ID lookup, ADC
        /// averaging, description, the end-voltage check and logging.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// An int used as the Vbus target and as the centre of the pass window. In the limit
        /// arithmetic it is promoted to double, so 50 * 0.1 gives 5.0.
        /// </summary>
        int configMaxVol = 50;
        /// <summary>
        /// Offset added to the end marker's start time to choose the sampling point, in the units
        /// of dStartTime.
        /// </summary>
        double delayToMeasure = 0.5;
        public IEC_Self_Test_Vbus_Voltage_Check_Maximum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        public override bool Configure()
        {
            bool rValue = false;
            try
            {
                #region Intial state configure objects and enable tester communication
                // Resets the tester before the three groups are built, so each run begins from the
                // same state.
                objSelfTstHlper.IntialState(ObjCommonConfi);
                #endregion
                //Set to first device
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                #region ActualCommunicationPORT set PDM mode
                //add msg to disable commm.
                FwMsgGrp objfwmsgtop = new FwMsgGrp();//free the grp memory after confgrp
                objfwmsgtop.cfgType = FwMsgCfgType.Common;
                //disable tester communication
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                FwMsgCfg objfwmsg = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Requests PDM mode with both flags true on the Actual port. This is the only
                // message in the group, and it has longer 500 Tx/Rx timers.
                ObjCommonConfi.objTester.SetPDMMode(true, true);
                objfwmsg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg.TxTimer = 500; objfwmsg.RxExpTimer = 500;
                objfwmsgtop.msgList.Add(objfwmsg);
                // Communication is re-enabled only after the buffer has been copied into the
                // message, and before the group goes to ConfigGroupMsgs.
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objfwmsgtop, FwMsgGroupCategory.User);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnPDMode);
                ObjCommonConfi.WaitFor(objfwmsgtop.GetTotalTime_TxRx());
                // Each of the three groups is followed by the same check: a change of 2 in the
                // Port A count, with 200 as the second argument.
                ObjCommonConfi.VerifyChangeInMsgCount(Port.PortA, 200, TestCaseExpectedCount: 2);
                #endregion

                #region IdealCommunicationPORT set PDM mode
                //add msg to disable commm.
                objfwmsgtop = new FwMsgGrp();//free the grp memory after confgrp
                objfwmsgtop.cfgType = FwMsgCfgType.Common;
                //change port
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // Same PDM request as above, now with the Ideal port selected. Both ports are in
                // PDM mode before the measured sequence begins.
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                objfwmsg = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.SetPDMMode(true, true);
                objfwmsg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg.TxTimer = 500; objfwmsg.RxExpTimer = 500;
                objfwmsgtop.msgList.Add(objfwmsg);
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objfwmsgtop, FwMsgGroupCategory.User);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnPDMode);
                ObjCommonConfi.WaitFor(objfwmsgtop.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(Port.PortA, 200, TestCaseExpectedCount: 2);
                #endregion

                #region Prepare port configurations
                //change port
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                // The third group is built back on the Actual port. It is the one whose markers
                // Validate searches for.
                objfwmsgtop = new FwMsgGrp();//free the grp memory after confgrp
                objfwmsgtop.cfgType = FwMsgCfgType.Common;
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                FwMsgCfg objfwmsg_dcTrotlle = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Each setter fills the shared m_databuffer_PDC, and the AddRange right after it
                // copies that into the message. Swapping these steps would queue the previous
                // message's bytes.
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
                // Check ID 1 is started without an assertion, just before Vbus is raised.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NoAssertion, 1, TestStSP.Start);
                objfwmsg_mode_start.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_mode_start.TxTimer = 10; objfwmsg_mode_start.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_mode_start);
                FwMsgCfg objfwmsg_vbust = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                // Raises the Vbus target to configMaxVol, which is 50 by default.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, configMaxVol, 0);
                objfwmsg_vbust.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objfwmsg_vbust.TxTimer = 10; objfwmsg_vbust.RxExpTimer = 10;
                objfwmsgtop.msgList.Add(objfwmsg_vbust);
                FwMsgCfg objfwmsg_vbustx = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 0, 0);
                objfwmsg_vbustx.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // Drops the target to 0 with 5000 Tx/Rx timers, the longest step in the group, and
                // therefore the largest share of the wait below.
                objfwmsg_vbustx.TxTimer = 5000; objfwmsg_vbustx.RxExpTimer = 5000;
                objfwmsgtop.msgList.Add(objfwmsg_vbustx);
                FwMsgCfg objfwmsg_mode_Dis = new FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.AssertMessageReceived, 0, TestStSP.End);
                objfwmsg_mode_Dis.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // The end marker for check ID 0 asserts reception and holds 1000 timers. Validate
                // anchors its measurement to this message's start time.
                objfwmsg_mode_Dis.TxTimer = 1000; objfwmsg_mode_Dis.RxExpTimer = 1000;
                objfwmsgtop.msgList.Add(objfwmsg_mode_Dis);
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objfwmsgtop, FwMsgGroupCategory.User);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnPDMode);
                ObjCommonConfi.WaitFor(objfwmsgtop.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(Port.PortA, 200, TestCaseExpectedCount: 2);
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining groups and is only logged, and Configure still
                // returns the untouched false.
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
                // Defaults are Port A's stream and CH3_C_V. PORT_B switches to Port B's stream and
                // CH12_E_V, keeping the marker and the channel on the same port.
                LSADC_Channel mesureChannel = LSADC_Channel.CH3_C_V;

                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.PORT_B)
                {
                    mesureChannel = LSADC_Channel.CH12_E_V;
                    msgTempList = msgListtPdD;
                }
                int msgCount = 1;
                // When no check-ID message is returned, both the level check and the end-voltage
                // check are skipped.
                PDMessage checkidEndMsg = objSelfTstHlper.GetCheckIDAssertion(msgTempList, ObjTestCaseDetails.TestResultObject, msgCount);
                if (checkidEndMsg != null)
                {
                    // With the default delay, sampling happens at the end marker's start time plus
                    // 0.5.
                    double measureTime = checkidEndMsg.dStartTime + delayToMeasure;
                    double measuredValue = objSelfTstHlper.GetAverageValue(mesureChannel, measureTime, "Measured Vbus maximum voltage");
                    // For the default 50 the window is 45 to 55, inclusive, so exactly 45 or 55
                    // passes.
                    double ExpectedLowLimit = configMaxVol - (configMaxVol * 0.1);
                    double ExpectedHighLimit = configMaxVol + (configMaxVol * 0.1);
                    if (measuredValue >= ExpectedLowLimit && measuredValue <= ExpectedHighLimit)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                    // The description is written after PASS or FAIL is set, on both paths, with
                    // the same time and limits used for the decision.
                    objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, mesureChannel, measureTime, measuredValue, ExpectedLowLimit, ExpectedHighLimit);
                    // Runs after the level decision on the same message list and channel, so
                    // anything it records comes after that PASS or FAIL.
                    objSelfTstHlper.ValidateVoltageDuringTestEnd(msgTempList, ObjTestCaseDetails.TestResultObject, mesureChannel);
                }
            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return ObjTestCaseDetails.TestResultObject;

        }
    }
}
