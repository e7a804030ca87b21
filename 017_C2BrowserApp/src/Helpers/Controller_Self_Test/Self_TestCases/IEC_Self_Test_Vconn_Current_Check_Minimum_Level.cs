/*
 * Sets VCONN to a fixed voltage on one channel, loads it at a configured minimum current, and then
 * returns VCONN to zero. Afterwards it checks that the average current measured on the chosen
 * channel lies inside a tolerance window around that current. Configure builds three message
 * groups in turn. For each group it makes tester calls with IsTesterCommEn off, copies
 * m_databuffer_PDC into a FwMsgCfg after each call, and then sends the group and waits out its
 * time before building the next. Validate fetches the recorded messages and ADC channel for
 * ModuleHelper.VconnChannel, which the maximum-voltage self-test's Validate writes.
 * ValidateVconnLevel then writes PASS or FAIL into the shared TestResultObject.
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
    public class IEC_Self_Test_Vconn_Current_Check_Minimum_Level : TestCase
    {
        /// <summary>
        /// Helper used across both phases: the initial reset, the channel data lookup, averaging,
        /// the tolerance value, the result text and exception logging.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Serves two purposes: it is the level programmed into ConfigEload, and it is the centre
        /// of the pass window in ValidateVconnLevel. Changing it moves both together.
        /// </summary>
        double configMinCurrent = 0.5;
        double voltageVoltage = 5.0;
        /// <summary>
        /// Used only for the first group's sense and power switches. The second group and Validate
        /// use ModuleHelper.VconnChannel instead, so the two can name different channels.
        /// </summary>
        int VconnChannel = 1;
        /// <summary>
        /// Added to the dStartTime of the check ID 0x01 message, so averaging starts this far after
        /// that marker rather than at it.
        /// </summary>
        double delayToMeasure = 0.5;

        public IEC_Self_Test_Vconn_Current_Check_Minimum_Level(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        public override bool Configure()
        {
            bool success = false;
            try
            {
                // Resets the tester through the helper before any port or message setup.
                objSelfTstHlper.IntialState(ObjCommonConfi);
                // PD_Controller.CommPORT decides which port the next tester call reaches. It is
                // therefore switched before each Enable_Disable_SinkTxOK, so the setting is
                // cleared on both the actual and the ideal port.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);

                FwMsgGrp objFwMsgGrpTemp = new FwMsgGrp();
                objFwMsgGrpTemp.cfgType = FwMsgCfgType.SequenceCfg;

                // The calls below run with tester communication off. Each one's bytes are copied
                // out of m_databuffer_PDC right after the call, so every AddRange must directly
                // follow its own call. Communication is switched back on before ConfigGroupMsgs.
                ObjCommonConfi.objTester.IsTesterCommEn = false;

                // The first group goes to the actual port in this order: sense switch, attach,
                // power switch, then the VCONN voltage.
                PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                FwMsgCfg objTesterConfigMsg1 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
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
                // Programs voltageVoltage (5.0) with the other arguments as given. The third group
                // makes the same call with every value zero to remove VCONN.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(voltageVoltage, 1.7, 0, 0, 0, 1, 0, ENABLE);
                objTesterConfigMsg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg4.TxTimer = 100;
                objTesterConfigMsg4.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg4);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Sends the collected group, applies DEFAULT_SNK_ONLY, waits for GetTotalTime_TxRx
                // of this group, and then checks the message count before the next group is built.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrpTemp, FwMsgGroupCategory.SequenceCfg);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DEFAULT_SNK_ONLY);
                ObjCommonConfi.WaitFor(objFwMsgGrpTemp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // A new FwMsgGrp is created, so the second group holds only its own messages and
                // not those already sent.
                objFwMsgGrpTemp = new FwMsgGrp();
                objFwMsgGrpTemp.cfgType = FwMsgCfgType.SequenceCfg;

                ObjCommonConfi.objTester.IsTesterCommEn = false;

                // The second group goes to the ideal port. It opens with check ID 0x00 (NO_ASSERT)
                // and then 0x01 (TX_ASSERT). Validate searches for 0x01, so that message's time
                // anchors the measurement.
                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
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


                FwMsgCfg objTesterConfigMsg12 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // From here on the channel is ModuleHelper.VconnChannel rather than this class's
                // VconnChannel field.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(ModuleHelper.VconnChannel);
                objTesterConfigMsg12.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg12.TxTimer = 100;
                objTesterConfigMsg12.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg12);

                FwMsgCfg objTesterConfigMsg22 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                ObjCommonConfi.objTesterGen2.SetEloadVCONNLimit(2500, 6000, 1700, true, true, true, Error_Clear.Vconn_Error);
                objTesterConfigMsg22.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg22.TxTimer = 100;
                objTesterConfigMsg22.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg22);


                // Channel 1 keeps VConn_Load_Adc0, and any other value selects VConn_Load_Adc1.
                // For example, ModuleHelper.VconnChannel = 2 gives VConn_Load_Adc1.
                VCONNLoading vconnloading = VCONNLoading.VConn_Load_Adc0;

                if (ModuleHelper.VconnChannel != 1)
                {
                    vconnloading = VCONNLoading.VConn_Load_Adc1;
                }

                // The output depends on the port set just above from IdealCommunicationPORT. It
                // becomes VconnEload_out2 only when that port is MemCommPORT, and stays
                // VconnEload_out1 otherwise.
                C2EloadInd eLoadInd = C2EloadInd.VconnEload_out1;

                if (PD_Controller.CommPORT == CommunicationPORT.MemCommPORT)
                    eLoadInd = C2EloadInd.VconnEload_out2;


                FwMsgCfg objTesterConfigMsg7 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // Loads the chosen output at configMinCurrent through the ADC picked above.
                // Validate later compares the measured average against this same field.
                ObjCommonConfi.objTester.ConfigEload((int)eLoadInd, configMinCurrent, ENABLE,
                     0, DISABLE, 100, vconnloading, ENABLE);
                objTesterConfigMsg7.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg7.TxTimer = 100;
                objTesterConfigMsg7.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg7);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrpTemp, FwMsgGroupCategory.SequenceCfg);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DEFAULT_SNK_ONLY);
                ObjCommonConfi.WaitFor(objFwMsgGrpTemp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);


                //setting again HW && SW Default
                //Completely cleared all the configured settings in Tester. 

                objFwMsgGrpTemp = new FwMsgGrp();
                // The third group is also fresh and goes to the ideal port. It zeroes VCONN and
                // then sends the end marker.
                objFwMsgGrpTemp.cfgType = FwMsgCfgType.SequenceCfg;

                ObjCommonConfi.objTester.IsTesterCommEn = false;

                PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
                FwMsgCfg objTesterConfigMsg8 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // This message uses timers of 5000 where every other message uses 100, so it
                // contributes far more to this group's GetTotalTime_TxRx wait.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0, ENABLE);
                objTesterConfigMsg8.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg8.TxTimer = 5000;
                objTesterConfigMsg8.RxExpTimer = 5000;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg8);

                FwMsgCfg objTesterConfigMsg11 = new FwMsgCfg(DISABLE, DISABLE, SOP_TYPE.SOP, ENABLE);
                // Check ID 0x00 with TestEndType closes the sequence that the second group opened
                // with TestStartType.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.NO_ASSERT, 0x00, TestStSP.TestEndType);
                objTesterConfigMsg11.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objTesterConfigMsg11.TxTimer = 100;
                objTesterConfigMsg11.RxExpTimer = 100;
                objFwMsgGrpTemp.msgList.Add(objTesterConfigMsg11);

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrpTemp, FwMsgGroupCategory.SequenceCfg);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DEFAULT_SNK_ONLY);
                ObjCommonConfi.WaitFor(objFwMsgGrpTemp.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);


            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. A throw partway through leaves the
                // later groups unsent, and Configure still returns normally.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return success;
        }

        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> msgListValidate;
                LSADC_Channel currentChannel;
                int checkId = 0x01;
                // Fills both out values for ModuleHelper.VconnChannel. The final argument is true
                // here, whereas the voltage test passes false to ChannelData_VconnVoltage.
                objSelfTstHlper.ChannelData_VconnCurrent(ObjCommonConfi, ModuleHelper.VconnChannel, out msgListValidate, out currentChannel, true);

                // Any PASS or FAIL is written into TestResultObject, which Validate returns
                // whether or not an exception was logged.
                ValidateVconnLevel(msgListValidate, currentChannel, checkId);
            }
            catch (Exception e)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, e);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Runs the same tolerance window test as ValidateVconnLevel, but returns a bool and names
        /// its locals as voltages.
        /// </summary>
        private bool ValidateVconnLevelDiffChannel(List<PDMessage> msgListValidate, LSADC_Channel currentChannel, int checkID)
        {
            bool success = false;

            try
            {
                #region Check Id Start Test

                // Looks up the message for checkID in the recorded list, passing the result object
                // along.
                PDMessage startCheckIdMatch = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);
                if (null != startCheckIdMatch)
                {
                    #region Verify VCONN Level
                    double timeToMeasureStart = startCheckIdMatch.dStartTime + this.delayToMeasure;
                    double voltageMeasured = objSelfTstHlper.GetAverageValue(currentChannel, timeToMeasureStart, "Measured Vconn minimum current");
                    double minimumExpVoltage = this.configMinCurrent - (this.configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    double maximumExpVoltage = this.configMinCurrent + (this.configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);

                    if (voltageMeasured >= minimumExpVoltage && voltageMeasured <= maximumExpVoltage)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, timeToMeasureStart, voltageMeasured, minimumExpVoltage, maximumExpVoltage); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, timeToMeasureStart, voltageMeasured, minimumExpVoltage, maximumExpVoltage); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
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
        /// Judges the measured average against configMinCurrent ± tolerance and records the outcome
        /// and description in TestResultObject.
        /// </summary>
        private void ValidateVconnLevel(List<PDMessage> msgListValidate, LSADC_Channel currentChannel, int checkID)
        {
            try
            {
                #region Check Id Start Test

                // When no message matches checkID, neither PASS nor FAIL is set by this method.
                PDMessage startCheckIdMatch = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);
                if (null != startCheckIdMatch)
                {
                    #region Verify VCONN Level
                    // Sets the averaging start time. For example, a dStartTime of 12.0 with
                    // delayToMeasure 0.5 starts averaging at 12.5.
                    double timeToMeasureStart = startCheckIdMatch.dStartTime + this.delayToMeasure;
                    double currentMeasured = objSelfTstHlper.GetAverageValue(currentChannel, timeToMeasureStart, "Measured Vconn minimum current");
                    // The window is configMinCurrent × (1 ± toleranceCurrentMeasurement). With a
                    // tolerance of 0.1 that is 0.45 to 0.55, and both ends count as inside.
                    double minimumExpCurrent = this.configMinCurrent - (this.configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    double maximumExpCurrent = this.configMinCurrent + (this.configMinCurrent * objSelfTstHlper.toleranceCurrentMeasurement);

                    if (currentMeasured >= minimumExpCurrent && currentMeasured <= maximumExpCurrent)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        // The same description update and end-of-test check run after PASS and
                        // after FAIL, so ValidateVoltageDuringTestEnd can add to the result on
                        // either branch.
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, timeToMeasureStart, currentMeasured, minimumExpCurrent, maximumExpCurrent); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, timeToMeasureStart, currentMeasured, minimumExpCurrent, maximumExpCurrent); objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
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
