/*
 * Raises VCONN on channel 1 to a configured maximum voltage and then back to zero, in a single
 * sequence on the actual port. It checks that the average voltage after the start marker lies
 * within a tolerance window around that maximum. If channel 1 reads below the window's lower
 * bound, ValidateVconnLevel flips to the other channel, re-reads its data and lets that channel
 * decide the result. Validate then copies the channel finally used into ModuleHelper.VconnChannel,
 * which the minimum-current self-test reads for its sense switch, load ADC and measurement
 * channel.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using BeltaRex;
using TestCaseHelper;
using SelvaDex;
using System.Reflection;
using USB_PDModule;

namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    public class IEC_Self_Test_Vconn_Voltage_Check_Maximum_Level : TestCase
    {
        /// <summary>
        /// Helper for the reset, channel data lookup, averaging, tolerance, result text and
        /// exception logging.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Programmed as the VCONN voltage in Configure and used as the centre of the pass window
        /// in validation.
        /// </summary>
        double configMaxVol = 5.5;
        /// <summary>
        /// Added to the check ID 0x01 message's dStartTime to give the averaging start.
        /// </summary>
        double delayToMeasure = 0.5;
        /// <summary>
        /// Starts at 1 and is flipped between 1 and 2 by ValidateVconnLevel when the first reading
        /// is too low. Configure also reads this field, so a later Configure on the same instance
        /// would set up the flipped channel.
        /// </summary>
        int VconnChannel = 1;

        public IEC_Self_Test_Vconn_Voltage_Check_Maximum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        public override bool Configure()
        {
            bool success = false;
            try
            {
                objSelfTstHlper.IntialState(ObjCommonConfi);
                // Only the actual port is cleared here, because the whole sequence below is sent
                // to that port.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);
                FwMsgGrp objFwMsgGrpTemp = new FwMsgGrp();
                objFwMsgGrpTemp.cfgType = FwMsgCfgType.SequenceCfg;

                // Each call below runs with communication off, and its bytes are copied from
                // m_databuffer_PDC immediately afterwards. Communication is turned back on only
                // after the last message is added.
                ObjCommonConfi.objTester.IsTesterCommEn = false;

                // The markers come first: check ID 0x00 with NO_ASSERT, then 0x01 with TX_ASSERT.
                // Validate measures relative to the 0x01 message.
                FwMsgCfg objTesterConfigMsg5 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NO_ASSERT, 0x00, TestStSP.TestStartType);
                objTesterConfigMsg5.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg5.TxTimer = 100;
                objTesterConfigMsg5.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg5);

                FwMsgCfg objTesterConfigMsg6 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.TX_ASSERT, 0x01, TestStSP.TestStartType);
                objTesterConfigMsg6.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg6.TxTimer = 100;
                objTesterConfigMsg6.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg6);

                FwMsgCfg objTesterConfigMsg1 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // Sets the sense switch, attach and power switch on VconnChannel, and then the
                // voltage, all in the same group.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(VconnChannel);
                objTesterConfigMsg1.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg1.TxTimer = 100;
                objTesterConfigMsg1.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg1);

                FwMsgCfg objTesterConfigMsg2 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                ObjCommonConfi.objTester.SetControllerAttach();
                objTesterConfigMsg2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg2.TxTimer = 100;
                objTesterConfigMsg2.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg2);

                FwMsgCfg objTesterConfigMsg3 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                ObjCommonConfi.objTesterGen2.SetVCONNPowerSwitch(VconnChannel);
                objTesterConfigMsg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg3.TxTimer = 100;
                objTesterConfigMsg3.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg3);

                FwMsgCfg objTesterConfigMsg4 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // Programs configMaxVol (5.5) with the other arguments as given.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(configMaxVol,3,0,0,0,1,0,ENABLE);
                objTesterConfigMsg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg4.TxTimer = 100;
                objTesterConfigMsg4.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg4);

                //setting again HW && SW Default
                //Completely cleared all the configured settings in Tester. 


                FwMsgCfg objTesterConfigMsg8 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // Zeroing VCONN follows in the same group with timers of 5000 instead of 100, so
                // it weighs heavily in this group's GetTotalTime_TxRx wait.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0, ENABLE);
                objTesterConfigMsg8.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg8.TxTimer = 5000;
                objTesterConfigMsg8.RxExpTimer = 5000;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg8);

                FwMsgCfg objTesterConfigMsg9 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // The TestEndType marker closes the sequence opened by the TestStartType messages
                // at the start of the group.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NO_ASSERT, 0x00, TestStSP.TestEndType);
                objTesterConfigMsg9.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg9.TxTimer = 100;
                objTesterConfigMsg9.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg9);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Sends the group, applies DEFAULT_SNK_ONLY, waits for the group's
                // GetTotalTime_TxRx, and then checks the message count.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrpTemp, FwMsgGroupCategory.SequenceCfg);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DEFAULT_SNK_ONLY);
                ObjCommonConfi.WaitFor(objFwMsgGrpTemp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so Configure still returns.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return success;
        }

        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> msgListValidate;
                LSADC_Channel voltageChannel;
                int checkId = 0x01;

                // Reads the messages and voltage channel for the field's current value, which is 1
                // on an instance that has not switched channels.
                objSelfTstHlper.ChannelData_VconnVoltage(ObjCommonConfi, VconnChannel, out msgListValidate, out voltageChannel, false);

                ValidateVconnLevel(msgListValidate, voltageChannel, checkId);
                // Runs after ValidateVconnLevel, so ModuleHelper.VconnChannel receives the channel
                // after any flip. Only a throw from ChannelData_VconnVoltage skips it, because
                // ValidateVconnLevel catches its own exceptions.
                ModuleHelper.VconnChannel = VconnChannel;
            }
            catch (Exception e)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, e);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Judges the alternate channel with the same window and without switching again, so each
        /// Validate changes channel at most once.
        /// </summary>
        private bool ValidateVconnLevelDiffChannel(List<PDMessage> msgListValidate, LSADC_Channel voltageChannel, int checkID)
        {
            bool success = false;

            try
            {
                #region Check Id Start Test

                PDMessage startCheckIdMatch = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);
                if (null != startCheckIdMatch)
                {
                    #region Verify VCONN Level
                    double timeToMeasureStart = startCheckIdMatch.dStartTime + this.delayToMeasure;
                    double voltageMeasured = objSelfTstHlper.GetAverageValue(voltageChannel, timeToMeasureStart, "Measured Vconn maximum voltage");
                    // The window is configMaxVol × (1 ± toleranceVoltMeasurementWithoutLoad). With
                    // a tolerance of 0.05 that is 5.225 to 5.775.
                    double minimumExpVoltage = this.configMaxVol - (this.configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    double maximumExpVoltage = this.configMaxVol + (this.configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);

                    if (voltageMeasured >= minimumExpVoltage && voltageMeasured <= maximumExpVoltage)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, timeToMeasureStart, voltageMeasured, minimumExpVoltage, maximumExpVoltage); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, timeToMeasureStart, voltageMeasured, minimumExpVoltage, maximumExpVoltage); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    #endregion
                }
                else
                {
                }
                #endregion
            }
            catch (Exception e)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, e);
            }

            return success;
        }

        /// <summary>
        /// Judges the first channel's reading, or moves the judgement to the other channel when the
        /// reading is below the lower bound.
        /// </summary>
        private void ValidateVconnLevel(List<PDMessage> msgListValidate, LSADC_Channel voltageChannel, int checkID)
        {
            try
            {
                #region Check Id Start Test

                // When no message matches checkID, no result is set and no channel switch happens,
                // so VconnChannel stays as it was.
                PDMessage startCheckIdMatch = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);
                if (null != startCheckIdMatch)
                {
                    #region Verify VCONN Level
                    double timeToMeasureStart = startCheckIdMatch.dStartTime + this.delayToMeasure;
                    double voltageMeasured = objSelfTstHlper.GetAverageValue(voltageChannel, timeToMeasureStart, "Measured Vconn maximum voltage");
                    double minimumExpVoltage = this.configMaxVol - (this.configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    double maximumExpVoltage = this.configMaxVol + (this.configMaxVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);

                    // Only a reading below the lower bound triggers the switch. A reading above
                    // the upper bound, such as 6.0 against 5.775, stays on this channel and is
                    // marked FAIL.
                    if (voltageMeasured >= minimumExpVoltage)
                    {
                        if (voltageMeasured >= minimumExpVoltage && voltageMeasured <= maximumExpVoltage)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        }
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, timeToMeasureStart, voltageMeasured, minimumExpVoltage, maximumExpVoltage); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    else
                    {
                        // Flips channel 1 to 2 and any other value to 1.
                        if (VconnChannel == 1)
                            VconnChannel = 2;
                        else
                            VconnChannel = 1;
                        // The out arguments replace only this method's own parameter copies. The
                        // field VconnChannel is what carries the new channel back to Validate.
                        objSelfTstHlper.ChannelData_VconnVoltage(ObjCommonConfi, VconnChannel, out msgListValidate, out voltageChannel, false);
                        // The alternate channel alone decides PASS or FAIL. The low first reading
                        // gets no result entry of its own.
                        ValidateVconnLevelDiffChannel(msgListValidate, voltageChannel, checkID);
                    }
                    #endregion
                }
                else
                {
                }
                #endregion
            }
            catch (Exception e)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, e);
            }
        }
    }
}
