/*
 * Runs a controller self-test that sets the tester's VCONN output to the configMinVol level and
 * checks the level measured afterwards. Configure resets the controller through the helper and
 * builds one firmware message group of eight steps, each filled from m_databuffer_PDC right after
 * a tester call. It then sends the group along with the self-test configuration and waits for the
 * group's time. Validate later reads the channel data for VconnChannel, finds the check ID 1
 * assertion and compares an averaged voltage against a tolerance band. If that reading falls
 * outside the band, the other VCONN channel is read once and its result decides the verdict.
 */
using System;
using USB_PDModule;
using TestCaseHelper;
using SelvaDex;
using System.Reflection;
using AppFrameWork;
using C2BrowserApp.Helpers.Controller_Self_Test;
namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    public class IEC_Self_Test_Vconn_Voltage_Check_Minimum_Level : USB_PDModule.TestCase
    {
        #region Variable_Declaration
        /// <summary>
        /// Helper used by Configure, Validate and both level checks for the reset, exception
        /// logging, assertion lookup, averaging and result text; it is created once per test
        /// instance in the constructor.
        /// </summary>
        private ControllerSelfTestHelper objSelfTstHlper = null;
        #endregion

        #region constructor
        public IEC_Self_Test_Vconn_Voltage_Check_Minimum_Level(TestCaseHelper.TestCaseDetails objTestCaseDetails, USB_PDModule.PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        #endregion

        #region Override methods
        /// <summary>
        /// Level given to the tester and the centre of the pass band, which is this value plus or
        /// minus this value times the helper's toleranceVoltMeasurementWithoutLoad.
        /// </summary>
        double configMinVol = 2.75;
        /// <summary>
        /// Offset added to the assertion's dStartTime to pick the sample point, in the same units
        /// as dStartTime.
        /// </summary>
        double delayToMeasure = 0.5;

        /// <summary>
        /// Channel used by the sense and power switch steps and by the first read.
        /// ValidateVconnLevel flips it between channels in place when the first reading misses, so
        /// the field keeps the flipped value afterwards.
        /// </summary>
        int VconnChannel = 1;
        public override bool Configure()
        {
            bool status = false;
            try
            {
                // Brings controller and tester to the helper's starting state before any step is
                // queued.
                objSelfTstHlper.IntialState(ObjCommonConfi);

                // Points the controller link at the port the module resolved, ahead of the tester
                // calls that follow.
                BeltaRex.PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
                ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);


                #region Create FwMsgGrp - 1
                //-------------------------------Create FwMsgGrp - 1  ------------------------
                BeltaRex.FwMsgGrp msgGrp1 = new BeltaRex.FwMsgGrp();
                msgGrp1.cfgType = BeltaRex.FwMsgCfgType.GOBACK_GOTO;
                // Tester communication stays disabled while the group is built and is enabled
                // again just before ConfigGroupMsgs. Each tester call in between is followed by
                // copying m_databuffer_PDC into a new message, so the call order sets the step
                // order.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                BeltaRex.FwMsgCfg objFwMsgCfg1 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Check ID 0 frames the test: it is asserted at start here and at end in the last
                // step.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.OCCURRENCE_ALWAYS, 0, TestStSP.START_OF_TEST);
                objFwMsgCfg1.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg1.TxTimer = 100;
                objFwMsgCfg1.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg1);

                BeltaRex.FwMsgCfg objFwMsgCfg2 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Check ID 1, asserted once at start, is the marker that Validate looks up. Its
                // start time plus delayToMeasure is where the voltage is sampled.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.OCCURRENCE_ONCE, 1, TestStSP.START_OF_TEST);
                objFwMsgCfg2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg2.TxTimer = 100;
                objFwMsgCfg2.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg2);

                BeltaRex.FwMsgCfg objFwMsgCfg3 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The sense switch here and the power switch below both take VconnChannel, so the
                // sensed channel matches the powered one.
                ObjCommonConfi.objTesterGen2.SetVCONNSenseSwitch(VconnChannel);
                objFwMsgCfg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg3.TxTimer = 100;
                objFwMsgCfg3.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg3);

                BeltaRex.FwMsgCfg objFwMsgCfg4 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetControllerAttach();
                objFwMsgCfg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg4.TxTimer = 100;
                objFwMsgCfg4.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg4);

                BeltaRex.FwMsgCfg objFwMsgCfg5 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTesterGen2.SetVCONNPowerSwitch(VconnChannel);
                objFwMsgCfg5.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg5.TxTimer = 100;
                objFwMsgCfg5.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg5);

                BeltaRex.FwMsgCfg objFwMsgCfg6 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sets the level under test. configMinVol is also the centre of the band Validate
                // checks, so the tester setting and the expected value move together.
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(configMinVol, 3,
                    0, 0, 0, 1, 0, true);//GEN2 tester
                objFwMsgCfg6.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg6.TxTimer = 100;
                objFwMsgCfg6.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg6);

                BeltaRex.FwMsgCfg objFwMsgCfg7 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0, true);//GEN2 tester
                objFwMsgCfg7.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                // This step uses 5000 for both timers, against 100 for every other step, making it
                // the longest part of the group's time.
                objFwMsgCfg7.TxTimer = 5000;
                objFwMsgCfg7.RxExpTimer = 5000;
                msgGrp1.msgList.Add(objFwMsgCfg7);

                BeltaRex.FwMsgCfg objFwMsgCfg8 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.OCCURRENCE_ALWAYS, 0, TestStSP.END_OF_TEST);
                objFwMsgCfg8.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                objFwMsgCfg8.TxTimer = 100;
                objFwMsgCfg8.RxExpTimer = 100;
                msgGrp1.msgList.Add(objFwMsgCfg8);
                #endregion


                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(msgGrp1, BeltaRex.FwMsgGroupCategory.FW_GOTO_STACK);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.UPDATE_SELFTEST | ControllerConfigEnum.UPDATE_GENERIC_CONFIG);
                // Blocks for the time the group reports from its Tx and Rx timers, so the sequence
                // has run before the message count is checked.
                ObjCommonConfi.WaitFor(msgGrp1.GetTotalTime_TxRx());
                ObjCommonConfi.VerifyChangeInMsgCount(3, 200, 2);
            }
            catch (Exception ex)
            {

                // Failures are only logged; the method still returns status.
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return status;
        }

        public override PDTestResult Validate()
        {
            try
            {
                System.Collections.Generic.List<SelvaDex.PDMessage> msgListValidate = null;
                LSADC_Channel voltageChannel;
                int checkID = 1;
                // Fetches the message list and ADC channel for the current VconnChannel; these out
                // values feed the level check.
                objSelfTstHlper.ChannelData_VconnVoltage(ObjCommonConfi, VconnChannel, out msgListValidate, out voltageChannel, false);
                ValidateVconnLevel(msgListValidate, voltageChannel, checkID);
            }
            catch (Exception ex)
            {

                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            // Returns the shared result object whether or not a check ran. If no assertion was
            // found, the object keeps its earlier state.
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion


        /// <summary>
        /// Second check, used after a channel flip. It applies the same band as ValidateVconnLevel,
        /// but an out-of-band reading records FAIL instead of retrying, so at most two channels are
        /// read per Validate.
        /// </summary>
        private bool ValidateVconnLevelDiffChannel(System.Collections.Generic.List<SelvaDex.PDMessage> msgListValidate, LSADC_Channel voltageChannel, int checkID)
        {
            bool status = false;
            try
            {
                PDMessage checkIidAssertion = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);
                // A missing check ID 1 assertion leaves the result untouched.
                if (checkIidAssertion != null)
                {
                    double atLineDataIndex1 = checkIidAssertion.dStartTime + delayToMeasure;
                    double voltage = objSelfTstHlper.GetAverageValue(voltageChannel, atLineDataIndex1, "Measured Vconn minimum voltage");
                    // With a tolerance of 0.05, the band runs from 2.75 minus 0.1375 to 2.75 plus
                    // 0.1375, that is 2.6125 to 2.8875. Both ends count as inside.
                    double lowerEnd = configMinVol - (configMinVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    double upperEnd = configMinVol + (configMinVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    if ((voltage >= lowerEnd) && (voltage <= upperEnd))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, atLineDataIndex1, voltage, lowerEnd, upperEnd);
                        // The end-of-test voltage check runs after the verdict is written, on both
                        // branches.
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, atLineDataIndex1, voltage, lowerEnd, upperEnd);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                }
            }
            catch (Exception ex)
            {

                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return status;
        }


        /// <summary>
        /// First level check: a reading inside the band records PASS, while a reading outside it
        /// rereads the other channel rather than failing at once.
        /// </summary>
        private void ValidateVconnLevel(System.Collections.Generic.List<SelvaDex.PDMessage> msgListValidate, LSADC_Channel voltageChannel, int checkID)
        {
            try
            {
                PDMessage checkIidAssertion = objSelfTstHlper.GetCheckIDAssertion(msgListValidate, ObjTestCaseDetails.TestResultObject, checkID);
                if (checkIidAssertion != null)
                {
                    double atLineDataIndex1 = checkIidAssertion.dStartTime + delayToMeasure;
                    double voltage = objSelfTstHlper.GetAverageValue(voltageChannel, atLineDataIndex1, "Measured Vconn minimum voltage");
                    double lowerEnd = configMinVol - (configMinVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    double upperEnd = configMinVol + (configMinVol * objSelfTstHlper.toleranceVoltMeasurementWithoutLoad);
                    if ((voltage >= lowerEnd) && (voltage <= upperEnd))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                        objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, voltageChannel, atLineDataIndex1, voltage, lowerEnd, upperEnd);
                        objSelfTstHlper.ValidateVoltageDuringTestEnd(msgListValidate, ObjTestCaseDetails.TestResultObject, voltageChannel);
                    }
                    else
                    {
                        // Changes 1 to 2 and any other value to 1, then rereads. msgListValidate
                        // and voltageChannel are replaced by the new channel's data before the
                        // second check.
                        if (VconnChannel == 1) VconnChannel = 2; else VconnChannel = 1;
                        objSelfTstHlper.ChannelData_VconnVoltage(ObjCommonConfi, VconnChannel, out msgListValidate, out voltageChannel, false);
                        ValidateVconnLevelDiffChannel(msgListValidate, voltageChannel, checkID);
                    }
                }
            }
            catch (Exception ex)
            {

                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
        }


    }

}
