/*
 * Drives a tester through three looping message groups that power VCONN, load it with an
 * electronic load at configMinCurrent and then switch it off. Afterwards it checks that the
 * measured VCONN current sits within tolerance of that level. Each Configure step calls a tester
 * routine that fills objTester.m_databuffer_PDC, then copies that buffer into a new FwMsgCfg
 * appended to the group. Each group is then submitted, and the code waits for the group's Tx/Rx
 * time before checking message counts. Validate measures from the check ID 1 assertion on
 * ModuleHelper.VconnChannel, which the maximum-voltage test's Validate sets.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using USB_PDModule;

namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    public class IEC_Self_Test_Vconn_Current_Check_Minimum_Level : TestCase
    {
        /// <summary>
        /// Helper that supplies the shared self-test steps used below: initial state, channel data
        /// capture, assertion lookup, averaging, tolerances and exception logging; created once per
        /// test case in the constructor.
        /// </summary>
        private ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Used both as the e-load setting in the second group and as the centre of the pass window
        /// in ValidateVconnLevel, so changing it moves both together.
        /// </summary>
        private double configMinCurrent = 0.5;
        /// <summary>
        /// VCONN voltage passed to SetTesterVCONNVoltageForGen2 in the first group.
        /// </summary>
        private double voltageVoltage = 5;
        /// <summary>
        /// Channel for the sense and power switches of the first group only; the second group and
        /// Validate use ModuleHelper.VconnChannel instead.
        /// </summary>
        private int VconnChannel = 1;
        /// <summary>
        /// Added to the check ID 1 assertion's start time, in dStartTime's units, so averaging
        /// starts 0.5 after that assertion.
        /// </summary>
        private double delayToMeasure = 0.5;

        public IEC_Self_Test_Vconn_Current_Check_Minimum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
               : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }

        public override bool Configure()
        {
            bool rv = false;
            // Any exception stops the remaining steps and is logged with this method's name
            // instead of propagating.
            try
            {
                objSelfTstHlper.IntialState(ObjCommonConfi);
                // PD_Controller.CommPORT is static state selecting which port the following tester
                // calls address; Sink Tx OK is turned off on the actual port and then on the ideal
                // port.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);

                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);
                FwMsgGrp grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.foreverLoop;

                // Tester communication is cleared while a group's messages are assembled and set
                // again just before the group is submitted; all three groups here follow that
                // pattern.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                FwMsgCfg Fw4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Each step pairs a tester call that writes its command into m_databuffer_PDC with
                // the AddRange that follows, so the AddRange must come directly after its own
                // call.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(VconnChannel);
                Fw4.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                // Every message in these groups uses 100 for both timers except Fw10 in the third
                // group.
                Fw4.TxTimer = 100;
                Fw4.RxExpTimer = 100;
                grp.msgList.Add(Fw4);

                FwMsgCfg Fw5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Still on the actual port, since CommPORT was last set to
                // ActualCommunicationPORT.
                ObjCommonConfi.objTester.SetControllerAttach();
                Fw5.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw5.TxTimer = 100;
                Fw5.RxExpTimer = 100;
                grp.msgList.Add(Fw5);

                FwMsgCfg Fw6 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTesterGen2.SetVCONNPowerSwitch(VconnChannel);
                Fw6.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw6.TxTimer = 100;
                Fw6.RxExpTimer = 100;
                grp.msgList.Add(Fw6);

                FwMsgCfg Fw7 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Programs VCONN at voltageVoltage (5); the remaining arguments are passed as
                // given.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(voltageVoltage, 1.7, 0, 0, 0, 1, 0, true);
                Fw7.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw7.TxTimer = 100;
                Fw7.RxExpTimer = 100;
                grp.msgList.Add(Fw7);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Submits the group as tester-transmitted messages, sets the controller flags,
                // waits for the group's GetTotalTime_TxRx and checks the message count change; the
                // same four calls close each group.
                ObjCommonConfi.objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.START_TESTER_TX);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.startTimerCTC | ControllerConfigEnum.sinkCableResetEn | ControllerConfigEnum.innerLoopEn |
                     ControllerConfigEnum.testerCommEn | ControllerConfigEnum.rpModeMask);
                ObjCommonConfi.WaitFor(grp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Second group: assertions, sense switch on the stored channel, e-load limits and
                // the e-load itself, all on the ideal port.
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.foreverLoop;

                ObjCommonConfi.objTester.IsTesterCommEn = false;
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                FwMsgCfg Fw8 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Check ID 0 always passes and check ID 1 always fails with CONDITION_WASNT_MET;
                // Validate looks up check ID 1 and times its measurement from that assertion's
                // start.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.ALWAYS_PASS, 0, TestStSP.CONDITION_WASNT_MET);
                Fw8.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw8.TxTimer = 100;
                Fw8.RxExpTimer = 100;
                grp.msgList.Add(Fw8);

                FwMsgCfg Fw9 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.ALWAYS_FAIL, 1, TestStSP.CONDITION_WASNT_MET);
                Fw9.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw9.TxTimer = 100;
                Fw9.RxExpTimer = 100;
                grp.msgList.Add(Fw9);

                // Fw4 is reused as a variable name for a new message; the first group's Fw4
                // belongs to the group already submitted.
                Fw4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // ModuleHelper.VconnChannel is written by the maximum-voltage test's Validate,
                // which may have switched to channel 2, so this group follows whichever channel
                // that test settled on.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(ModuleHelper.VconnChannel);
                Fw4.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw4.TxTimer = 100;
                Fw4.RxExpTimer = 100;
                grp.msgList.Add(Fw4);

                FwMsgCfg Fw12 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sets the VCONN e-load limits, with errors cleared during Rp and CC detach.
                ObjCommonConfi.objTesterGen2.SetEloadVCONNLimit(2500, 6000, 1700, true, true, true, Error_Clear.Clear_During_RP__AND__CC_Detach);
                Fw12.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw12.TxTimer = 100;
                Fw12.RxExpTimer = 100;
                grp.msgList.Add(Fw12);

                // Maps the stored channel to a load: 1 selects VCONN_Channel_1 and any other
                // value, such as 2, selects VCONN_Channel_2.
                VCONNLoading loadNo = VCONNLoading.VCONN_Channel_1;
                if (ModuleHelper.VconnChannel == 1) { loadNo = VCONNLoading.VCONN_Channel_1; }
                else { loadNo = VCONNLoading.VCONN_Channel_2; }
                // CommPORT was just set to ModuleHelper.IdealCommunicationPORT, so LOAD_TYPE_VCONN
                // is used only when that equals CommunicationPORT.Ideal; otherwise LOAD_TYPE_CC_MT
                // stays.
                C2EloadInd loadType = C2EloadInd.LOAD_TYPE_CC_MT;
                if (PD_Controller.CommPORT == CommunicationPORT.Ideal) loadType = C2EloadInd.LOAD_TYPE_VCONN;
                FwMsgCfg Fw13 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sinks configMinCurrent on the chosen channel, the same value Validate expects to
                // read back.
                ObjCommonConfi.objTester.ConfigEload((Int32)loadType, configMinCurrent, true, 0, false, 100, loadNo, true);
                Fw13.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw13.TxTimer = 100;
                Fw13.RxExpTimer = 100;
                grp.msgList.Add(Fw13);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.START_TESTER_TX);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.startTimerCTC | ControllerConfigEnum.sinkCableResetEn | ControllerConfigEnum.innerLoopEn |
                     ControllerConfigEnum.testerCommEn | ControllerConfigEnum.rpModeMask);
                ObjCommonConfi.WaitFor(grp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Third group turns VCONN off and ends the test.
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.foreverLoop;

                ObjCommonConfi.objTester.IsTesterCommEn = false;
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                FwMsgCfg Fw10 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Zero voltage turns VCONN off, and the 5000 timers give this message a far longer
                // slot than the 100 used elsewhere.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0, true);
                Fw10.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw10.TxTimer = 5000;
                Fw10.RxExpTimer = 5000;
                grp.msgList.Add(Fw10);

                FwMsgCfg Fw11 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Check ID 0 with END_TEST marks the end of the sequence.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.ALWAYS_PASS, 0, TestStSP.END_TEST);
                Fw11.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw11.TxTimer = 100;
                Fw11.RxExpTimer = 100;
                grp.msgList.Add(Fw11);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.START_TESTER_TX);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.startTimerCTC | ControllerConfigEnum.sinkCableResetEn | ControllerConfigEnum.innerLoopEn |
                     ControllerConfigEnum.testerCommEn | ControllerConfigEnum.rpModeMask);
                ObjCommonConfi.WaitFor(grp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);
            }
            catch (Exception ex)
            { objSelfTstHlper.LogException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
            return rv;
        }

        /// <summary>
        /// Loads the captured messages and the current ADC channel for ModuleHelper.VconnChannel,
        /// then grades check ID 1; the result object is returned even if an exception was logged.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> msgListValidate;
                LSADC_Channel dataChannel;
                int checkID = 1;
                objSelfTstHlper.ChannelData_VconnCurrent(ObjCommonConfi, ModuleHelper.VconnChannel, out msgListValidate, out dataChannel, true);
                ValidateVconnLevel(msgListValidate, dataChannel, checkID);
            }
            catch (Exception ex)
            { objSelfTstHlper.LogException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Applies the same window check and result recording as ValidateVconnLevel to whatever
        /// channel it is given.
        /// </summary>
        private bool ValidateVconnLevelDiffChannel(List<PDMessage> msgListValidate, LSADC_Channel currentChannel, Int32 checkID)
        {
            bool rv = false;
            try
            {
                PDMessage msgAssert = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);

                if (msgAssert != null)
                {
                    // Measurement begins delayToMeasure after the assertion, e.g. an assertion at
                    // 2.0 gives a start of 2.5.
                    double startTm = msgAssert.dStartTime + delayToMeasure;
                    double measCur = objSelfTstHlper.GetAverageValue(currentChannel, startTm, "Measured Vconn minimum current");

                    double minCur = configMinCurrent - (configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    double maxCur = configMinCurrent + (configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    if ((measCur >= minCur) && (measCur <= maxCur))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, startTm, measCur, minCur, maxCur);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, startTm, measCur, minCur, maxCur);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            { objSelfTstHlper.LogException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
            return rv;
        }
        /// <summary>
        /// Finds the assertion for checkID, averages the current from delayToMeasure after it, and
        /// marks Pass or Fail by an inclusive window around configMinCurrent; if no assertion is
        /// found, nothing is recorded here.
        /// </summary>
        private void ValidateVconnLevel(List<PDMessage> msgListValidate, LSADC_Channel currentChannel, Int32 checkID)
        {
            try
            {
                PDMessage msgAssert = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);

                if (msgAssert != null)
                {
                    double startTm = msgAssert.dStartTime + delayToMeasure;
                    double measCur = objSelfTstHlper.GetAverageValue(currentChannel, startTm, "Measured Vconn minimum current");

                    // Window is configMinCurrent ± configMinCurrent × toleranceCurrentMeasurement;
                    // a tolerance of 0.1 gives 0.45 to 0.55, and a reading of exactly 0.55 still
                    // passes because both bounds are inclusive.
                    double minCur = configMinCurrent - (configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    double maxCur = configMinCurrent + (configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);

                    // Both outcomes record the reading and window and then run the end-of-test
                    // voltage check, so only the result value differs.
                    if ((measCur >= minCur) && (measCur <= maxCur))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, startTm, measCur, minCur, maxCur);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, startTm, measCur, minCur, maxCur);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            { objSelfTstHlper.LogException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
        }
    }
}
