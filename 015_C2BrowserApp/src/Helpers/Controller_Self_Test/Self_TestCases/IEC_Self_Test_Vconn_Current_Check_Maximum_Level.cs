/*
 * Checks that the VCONN current drawn by an electronic load settles at configMaxCurrent, within
 * the helper's current tolerance. Configure first disables SinkTxOK on the ideal and actual ports,
 * then sends three threaded message groups in turn. The first, on the actual port, starts
 * recording, marks check ID 1, turns VCONN sense on, attaches, switches VCONN power and sets VCONN
 * to 5 V. The second, on the ideal port, starts recording, marks check ID 1, turns sense on, sets
 * eload VCONN limits and loads VCONN at configMaxCurrent. The third removes VCONN and stops
 * recording. Validate gets the message list and ADC channel from the helper and compares the
 * averaged current with the window.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using USB_PDModule;
using AppFrameWork;
using SelvaDex;
using static BeltaRex.PD_Controller;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;

namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    /// <summary>
    /// Verify the Vconn current will not exceed 1A Maxmimum.
    /// </summary>
    public class IEC_Self_Test_Vconn_Current_Check_Maximum_Level : USB_PDModule.TestCase
    {
        /// <summary>
        /// Created in the constructor and used by every method for state setup, lookups, averaging
        /// and logging.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Both the current the eload is told to draw and the centre of the pass window. With a
        /// tolerance t the window is 1 − t to 1 + t, so t = 0.1 gives 0.9 to 1.1.
        /// </summary>
        double configMaxCurrent = 1;
        /// <summary>
        /// The VCONN voltage set in the first group.
        /// </summary>
        double voltageVoltage = 5;
        /// <summary>
        /// Used for the sense and power switches in the first group. It is also compared with
        /// ModuleHelper.VconnChannel to choose the VCONN loading.
        /// </summary>
        int VconnChannel = 1; // CH1
        /// <summary>
        /// Added to the check ID 1 start time before the current is averaged.
        /// </summary>
        double delayToMeasure = 0.5;
        public IEC_Self_Test_Vconn_Current_Check_Maximum_Level(TestCaseHelper.TestCaseDetails objTestCaseDetails,
        USB_PDModule.PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        public override bool Configure()
        {
            bool blnRetVal = false;
            try
            {
                // Brings tester and helper to their starting state before any port is selected.
                objSelfTstHlper.IntialState(this.ObjCommonConfi);

                // configure Vconn current with ideal VBUS

                // Execute ideal communication port with 5V without Configuration

                CommPORT = ModuleHelper.IdealCommunicationPORT;
                // Each Enable_Disable_SinkTxOK call follows a CommPORT assignment, so SinkTxOK is
                // turned off on the ideal port first and then on the actual port. CommPORT is left
                // on the actual port for the first group.
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);

                CommPORT = ModuleHelper.ActualCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);


                BeltaRex.FwMsgGrp objFwMsgGrp = new BeltaRex.FwMsgGrp();
                objFwMsgGrp.cfgType = BeltaRex.FwMsgCfgType.THREADING_CFG;

                //Start recording
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // As in every step here, the tester call fills m_databuffer_PDC and the bytes are
                // copied before the next call overwrites them. Every step in this group uses 100
                // for both timers.
                BeltaRex.FwMsgCfg fwmsgcfg_RECStart = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.TEST_START_STOP, 0, TestStSP.START);
                fwmsgcfg_RECStart.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_RECStart.TxTimer = 100;
                fwmsgcfg_RECStart.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_RECStart);

                //Check ID 1
                BeltaRex.FwMsgCfg fwmsgcfg_REC_WTVBUSAttach = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Check ID 1 is the marker Validate later locates; its start time plus
                // delayToMeasure is where averaging begins.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.CHECK_ID, 1, TestStSP.START);
                fwmsgcfg_REC_WTVBUSAttach.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_REC_WTVBUSAttach.TxTimer = 100;
                fwmsgcfg_REC_WTVBUSAttach.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_REC_WTVBUSAttach);

                //VCONN Sense ON
                BeltaRex.FwMsgCfg fwmsgcfg_VCONN_Sense = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Uses the local VconnChannel (1), whereas the second group uses
                // ModuleHelper.VconnChannel.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(VconnChannel);
                fwmsgcfg_VCONN_Sense.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_VCONN_Sense.TxTimer = 100;
                fwmsgcfg_VCONN_Sense.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_VCONN_Sense);

                //Set controller attach
                BeltaRex.FwMsgCfg fwmsgcfg_SetAttach = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.SetControllerAttach();
                fwmsgcfg_SetAttach.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_SetAttach.TxTimer = 100;
                fwmsgcfg_SetAttach.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_SetAttach);

                //Disable_Enable_VCONN_Switch
                BeltaRex.FwMsgCfg fwmsgcfg_Disable_Enable_VCONN_Switch = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTesterGen2.SetVCONNPowerSwitch(VconnChannel);
                fwmsgcfg_Disable_Enable_VCONN_Switch.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_Disable_Enable_VCONN_Switch.TxTimer = 100;
                fwmsgcfg_Disable_Enable_VCONN_Switch.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_Disable_Enable_VCONN_Switch);

                //Set Vconn voltage
                BeltaRex.FwMsgCfg fwmsgcfg_backToDefault = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Sets VCONN to voltageVoltage (5) on the actual port as the last step of the
                // first group.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(voltageVoltage, 3, 0, 0, 0, 1, 0, true);
                fwmsgcfg_backToDefault.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_backToDefault.TxTimer = 100;
                fwmsgcfg_backToDefault.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_backToDefault);

                // SEND TO RW
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Sending the group and then starting processing is repeated for each of the three
                // groups, each followed by a wait of that group's total Tx/Rx time.
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrp);

                //Start Processing
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.START_PROCESSING);

                //Wait for FW msg grp send/receive to complete.
                ObjCommonConfi.WaitFor(objFwMsgGrp.GetTotalTime_TxRx());

                // VALIDATE TestCase
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Configure Eload on ideal communication port

                objFwMsgGrp = new BeltaRex.FwMsgGrp();
                // A new group is built so the first group's messages are not resent. The FwMsgCfg
                // variables are reassigned to new objects rather than reused.
                objFwMsgGrp.cfgType = BeltaRex.FwMsgCfgType.THREADING_CFG;

                //Start recording
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // CommPORT switches to the ideal port while IsTesterCommEn is false, so every step
                // of the second group is built for the ideal port.
                CommPORT = ModuleHelper.IdealCommunicationPORT;
                fwmsgcfg_RECStart = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.TEST_START_STOP, 0, TestStSP.START);
                fwmsgcfg_RECStart.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_RECStart.TxTimer = 100;
                fwmsgcfg_RECStart.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_RECStart);

                //Check ID 1
                fwmsgcfg_REC_WTVBUSAttach = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.CHECK_ID, 1, TestStSP.START);
                fwmsgcfg_REC_WTVBUSAttach.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_REC_WTVBUSAttach.TxTimer = 100;
                fwmsgcfg_REC_WTVBUSAttach.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_REC_WTVBUSAttach);

                //VCONN Sense ON
                fwmsgcfg_VCONN_Sense = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Senses on the module-wide VCONN channel, which may differ from the local
                // VconnChannel used in the first group.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(ModuleHelper.VconnChannel);
                fwmsgcfg_VCONN_Sense.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_VCONN_Sense.TxTimer = 100;
                fwmsgcfg_VCONN_Sense.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_VCONN_Sense);


                //Set Eload controlled VCONN
                BeltaRex.FwMsgCfg fwmsgcfg_SetEloadVCONNLimit = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Sets the eload VCONN limits before the load itself is configured, with errors
                // cleared using CAPTURE_BOTH.
                ObjCommonConfi.objTesterGen2.SetEloadVCONNLimit(2500, 6000, 1700, true, true, true, Error_Clear.CAPTURE_BOTH);
                fwmsgcfg_SetEloadVCONNLimit.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_SetEloadVCONNLimit.TxTimer = 100;
                fwmsgcfg_SetEloadVCONNLimit.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_SetEloadVCONNLimit);

                //Configure Eload controlled VCONN
                VCONNLoading vconnLoading = VCONNLoading.VCONN_1_LOADING;
                // VCONN_1_LOADING is kept when ModuleHelper.VconnChannel equals 1. Otherwise
                // VCONN_2_LOADING is used; for example, channel 2 selects VCONN_2_LOADING.
                if (ModuleHelper.VconnChannel != VconnChannel)
                {
                    vconnLoading = VCONNLoading.VCONN_2_LOADING;
                }
                C2EloadInd eloadInd = C2EloadInd.VCONN_CH_1_LOADING;
                // CommPORT now holds the ideal port from the earlier assignment, so channel 2
                // loading is chosen only when that ideal port is the DUT.
                if (PD_Controller.CommPORT == CommunicationPORT.DUT) eloadInd = C2EloadInd.VCONN_CH_2_LOADING;

                BeltaRex.FwMsgCfg fwmsgcfg_ConfigEload = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Configures the eload at index eloadInd to draw configMaxCurrent with the chosen
                // VCONN loading; the other arguments pass fixed values.
                ObjCommonConfi.objTester.ConfigEload((int)eloadInd, configMaxCurrent, true, 0, false, 100, vconnLoading, true);
                fwmsgcfg_ConfigEload.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_ConfigEload.TxTimer = 100;
                fwmsgcfg_ConfigEload.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_ConfigEload);

                // SEND TO RW
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrp);

                //Start Processing
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.START_PROCESSING);

                //Wait for FW msg grp send/receive to complete.
                ObjCommonConfi.WaitFor(objFwMsgGrp.GetTotalTime_TxRx());

                // VALIDATE TestCase
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

                // Vconn Remove

                objFwMsgGrp = new BeltaRex.FwMsgGrp();
                // A third, separate group holds the teardown steps.
                objFwMsgGrp.cfgType = BeltaRex.FwMsgCfgType.THREADING_CFG;

                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // CommPORT is set to the ideal port again before the removal and stop steps are
                // built, so they target that port.
                CommPORT = ModuleHelper.IdealCommunicationPORT;
                BeltaRex.FwMsgCfg fwmsgcfg_Vconn_Remove = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // All-zero arguments remove the VCONN voltage.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0, true);
                fwmsgcfg_Vconn_Remove.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // These 5000 timers are the largest in the third group, so they set most of its
                // wait.
                fwmsgcfg_Vconn_Remove.TxTimer = 5000;
                fwmsgcfg_Vconn_Remove.RxExpTimer = 5000;
                objFwMsgGrp.msgList.Add(fwmsgcfg_Vconn_Remove);

                //Stop recording
                BeltaRex.FwMsgCfg fwmsgcfg_RECStop = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Stops the recording, closing the message stream that Validate later reads.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.TEST_START_STOP, 0, TestStSP.STOP);
                fwmsgcfg_RECStop.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_RECStop.TxTimer = 100;
                fwmsgcfg_RECStop.RxExpTimer = 100;
                objFwMsgGrp.msgList.Add(fwmsgcfg_RECStop);

                // SEND TO RW
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(objFwMsgGrp);

                //Start Processing
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.START_PROCESSING);

                //Wait for FW msg grp send/receive to complete.
                ObjCommonConfi.WaitFor(objFwMsgGrp.GetTotalTime_TxRx());

                // VALIDATE TestCase
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);

            }
            catch (Exception exc)
            {
                // Exceptions from any of the three groups are logged and swallowed; any group not
                // yet sent is skipped.
                objSelfTstHlper.LogException(System.Reflection.MethodInfo.GetCurrentMethod().Name, exc);
            }
            return blnRetVal;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {

                List<PDMessage> LisMsgListB;
                LSADC_Channel currentChannel;

                int iCheckID = 1;

                // The helper chooses the message list and ADC channel from
                // ModuleHelper.VconnChannel and hands them back through the out parameters.
                objSelfTstHlper.ChannelData_VconnCurrent(this.ObjCommonConfi, ModuleHelper.VconnChannel, out LisMsgListB, out currentChannel, true);

                // The result is written into TestResultObject by the callee, not returned.
                ValidateVconnLevel(LisMsgListB, currentChannel, iCheckID);
            }
            catch (Exception exc)
            {
                objSelfTstHlper.LogException(System.Reflection.MethodInfo.GetCurrentMethod().Name, exc);
            }
            // Returned even after an exception, holding whatever result was set before it.
            return ObjTestCaseDetails.TestResultObject;
        }


        // Validate VconnCurrent for different Channel
        private bool ValidateVconnLevelDiffChannel(List<PDMessage> msgListValidate, LSADC_Channel currentChannel, int checkID)
        {
            // Performs the same measurement and window check as ValidateVconnLevel. It differs
            // only in the label text and in returning blnRetVal.
            bool blnRetVal = false;
            try
            {


                // A null assertion falls through without updating the result.
                PDMessage objcheckIDAssetion = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);

                if (objcheckIDAssetion != null)
                {
                    // Example: a marker starting at 3.0 gives an averaging start of 3.5.
                    double fStartTime = objcheckIDAssetion.dStartTime + delayToMeasure;

                    double VconnCurrent = objSelfTstHlper.GetAverageValue(currentChannel, fStartTime, "Measured Vconn maximum current at");

                    // The tolerance comes from the helper, so changing it there widens or narrows
                    // this window for every test that uses it.
                    double minConfigVolt = configMaxCurrent - (configMaxCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    double maxConfigVolt = configMaxCurrent + (configMaxCurrent * objSelfTstHlper.toleranceCurrentMeasurement);

                    // Both bounds are inclusive, so a reading exactly at 1 − t or 1 + t passes.
                    if (VconnCurrent >= minConfigVolt && VconnCurrent <= maxConfigVolt)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, fStartTime, VconnCurrent, minConfigVolt, maxConfigVolt);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, fStartTime, VconnCurrent, minConfigVolt, maxConfigVolt);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }

                }
                else
                {

                }

            }
            catch (Exception exc)
            {
                objSelfTstHlper.LogException(System.Reflection.MethodInfo.GetCurrentMethod().Name, exc);
            }
            return blnRetVal;
        }

        // Validate VconnCurrent
        private void ValidateVconnLevel(List<PDMessage> msgListValidate, LSADC_Channel currentChannel, int checkID)
        {
            // Exceptions are logged under this method's name and swallowed, so Validate still
            // returns the result object.
            try
            {


                // If check ID 1 is not found, this method leaves the result unchanged.
                PDMessage objcheckIDAssetion = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);

                if (objcheckIDAssetion != null)
                {
                    // Measurement starts delayToMeasure after the check ID 1 marker; for example,
                    // a marker at 1.2 gives 1.7.
                    double fStartTime = objcheckIDAssetion.dStartTime + delayToMeasure;

                    // Averages the selected ADC channel from fStartTime onward; the label is
                    // passed to the helper with the value.
                    double VconnCurrent = objSelfTstHlper.GetAverageValue(currentChannel, fStartTime, "Measured Vconn maximum current at ");

                    // The min and max bounds are currents in spite of their names:
                    // configMaxCurrent ± configMaxCurrent × tolerance.
                    double minConfigVolt = configMaxCurrent - (configMaxCurrent * objSelfTstHlper.toleranceCurrentMeasurement);
                    double maxConfigVolt = configMaxCurrent + (configMaxCurrent * objSelfTstHlper.toleranceCurrentMeasurement);

                    if (VconnCurrent >= minConfigVolt && VconnCurrent <= maxConfigVolt)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        // Both branches record the same description and run the end-of-test check;
                        // only the PASS or FAIL value differs.
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, fStartTime, VconnCurrent, minConfigVolt, maxConfigVolt);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, fStartTime, VconnCurrent, minConfigVolt, maxConfigVolt);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, currentChannel);
                    }

                }
                else
                {

                }

            }
            catch (Exception exc)
            {
                objSelfTstHlper.LogException(System.Reflection.MethodInfo.GetCurrentMethod().Name, exc);
            }

        }



    }
}
