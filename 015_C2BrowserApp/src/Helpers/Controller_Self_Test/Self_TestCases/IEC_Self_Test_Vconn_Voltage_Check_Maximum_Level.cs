/*
 * Runs one looping tester group that routes VCONN sense and power to a channel, raises VCONN to
 * configMaxVol, then drops it to 0 and ends the test. The measured VCONN voltage is then checked
 * against a window around configMaxVol. Configure follows the same fill-buffer, append, submit and
 * wait pattern, with every step on the actual port. Validate grades the average taken
 * delayToMeasure after the check ID 1 assertion, and a reading below the window's minimum causes
 * one retry on the other VCONN channel. The channel finally used is stored in
 * ModuleHelper.VconnChannel for the minimum-current test.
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
    public class IEC_Self_Test_Vconn_Voltage_Check_Maximum_Level : TestCase
    {
        private ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Both the VCONN level programmed in Configure and the centre of the pass window.
        /// </summary>
        private double configMaxVol = 5.5;
        private double delayToMeasure = 0.5;
        /// <summary>
        /// Starts at 1 and may be toggled by ValidateVconnLevel; as a field, the toggle stays with
        /// this instance and is published by Validate.
        /// </summary>
        private int VconnChannel = 1;

        public IEC_Self_Test_Vconn_Voltage_Check_Maximum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
               : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }

        public override bool Configure()
        {
            bool rv = false;
            // Any exception stops the remaining steps and is logged by method name instead of
            // propagating.
            try
            {
                objSelfTstHlper.IntialState(ObjCommonConfi);
                // Only the actual port is used; CommPORT is not changed again in this method.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);
                FwMsgGrp grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.foreverLoop;

                ObjCommonConfi.objTester.IsTesterCommEn = false;
                FwMsgCfg Fw8 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.ALWAYS_PASS, 0, TestStSP.CONDITION_WASNT_MET);
                Fw8.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw8.TxTimer = 100;
                Fw8.RxExpTimer = 100;
                grp.msgList.Add(Fw8);

                FwMsgCfg Fw9 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Check ID 1 always fails with CONDITION_WASNT_MET; its start time is the
                // reference Validate measures from.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.ALWAYS_FAIL, 1, TestStSP.CONDITION_WASNT_MET);
                Fw9.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw9.TxTimer = 100;
                Fw9.RxExpTimer = 100;
                grp.msgList.Add(Fw9);

                FwMsgCfg Fw4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sense and power switches follow the field's channel, which is 1 when Configure
                // runs on a new instance.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(VconnChannel);
                Fw4.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw4.TxTimer = 100;
                Fw4.RxExpTimer = 100;
                grp.msgList.Add(Fw4);

                FwMsgCfg Fw5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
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
                // Programs VCONN at configMaxVol (5.5); the other arguments are passed as given.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(configMaxVol, 3, 0, 0, 0, 1, 0, true);
                Fw7.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw7.TxTimer = 100;
                Fw7.RxExpTimer = 100;
                grp.msgList.Add(Fw7);
                FwMsgCfg Fw10 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Zero voltage with 5000 timers, the longest slot in the group, before the
                // END_TEST assertion.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0, true);
                Fw10.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw10.TxTimer = 5000;
                Fw10.RxExpTimer = 5000;
                grp.msgList.Add(Fw10);
                FwMsgCfg Fw11 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.ALWAYS_PASS, 0, TestStSP.END_TEST);
                Fw11.MsgHdrPld.AddRange(this.ObjCommonConfi.objTester.m_databuffer_PDC);
                Fw11.TxTimer = 100;
                Fw11.RxExpTimer = 100;
                grp.msgList.Add(Fw11);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Submits the group, sets the controller flags, waits for the group's Tx/Rx time
                // and checks the message count change.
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

        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> msgListValidate;
                LSADC_Channel dataChannel;
                int checkID = 1;
                // Captures messages and the voltage ADC channel for the field's current channel.
                objSelfTstHlper.ChannelData_VconnVoltage(ObjCommonConfi, VconnChannel, out msgListValidate, out dataChannel, false);
                ValidateVconnLevel(msgListValidate, dataChannel, checkID);
                // Publishes the channel actually graded, possibly switched to 2, for the
                // minimum-current test's second group and Validate.
                ModuleHelper.VconnChannel = VconnChannel;
            }
            catch (Exception ex)
            { objSelfTstHlper.LogException(System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Grades the given channel with the full two-sided window and does not switch channels
        /// again, so at most one retry happens.
        /// </summary>
        private bool ValidateVconnLevelDiffChannel(List<PDMessage> msgListValidate, LSADC_Channel voltageChannel, Int32 checkID)
        {
            bool rv = false;
            try
            {
                PDMessage msgAssert = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);

                if (msgAssert != null)
                {
                    double startTm = msgAssert.dStartTime + delayToMeasure;
                    double measuredVol = objSelfTstHlper.GetAverageValue(voltageChannel, startTm, "Measured Vconn maximum voltage");

                    // E.g. a toleranceVoltMeasurementWithoutLoad of 0.05 gives 5.225 to 5.775
                    // around 5.5.
                    double minvoltage = configMaxVol - (configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    double maxvoltage = configMaxVol + (configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);

                    if ((measuredVol >= minvoltage) && (measuredVol <= maxvoltage))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, startTm, measuredVol, minvoltage, maxvoltage);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, startTm, measuredVol, minvoltage, maxvoltage);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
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
        /// Grades check ID 1 like the minimum-current test, but only when the reading reaches the
        /// window's minimum; below it, the other channel is tried.
        /// </summary>
        private void ValidateVconnLevel(List<PDMessage> msgListValidate, LSADC_Channel voltageChannel, Int32 checkID)
        {
            try
            {
                PDMessage msgAssert = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);

                if (msgAssert != null)
                {
                    double startTm = msgAssert.dStartTime + delayToMeasure;
                    double measuredVol = objSelfTstHlper.GetAverageValue(voltageChannel, startTm, "Measured Vconn maximum voltage");

                    double minvoltage = configMaxVol - (configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    double maxvoltage = configMaxVol + (configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    // A reading at or above the minimum is graded here against the upper bound
                    // too; for example 6.0 against a maximum of 5.775 fails here instead of
                    // switching channels.
                    if (measuredVol >= minvoltage)
                    {
                        if ((measuredVol >= minvoltage) && (measuredVol <= maxvoltage))
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, startTm, measuredVol, minvoltage, maxvoltage);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    else
                    {
                        // Toggles between 1 and 2, and any value other than 1 becomes 1; e.g.
                        // channel 1 reading 0 V moves the check to channel 2.
                        if (VconnChannel == 1) VconnChannel = 2; else VconnChannel = 1;
                        // Reloads the messages and voltage channel for the new channel,
                        // overwriting the parameters before the retry.
                        objSelfTstHlper.ChannelData_VconnVoltage(ObjCommonConfi, VconnChannel, out msgListValidate, out voltageChannel, false);
                        ValidateVconnLevelDiffChannel(msgListValidate, voltageChannel, checkID);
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
