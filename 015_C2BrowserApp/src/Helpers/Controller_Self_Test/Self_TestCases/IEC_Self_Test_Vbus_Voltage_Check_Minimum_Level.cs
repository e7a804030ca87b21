/*
 * Commands the tester to drive Vbus to configMinVol, records the run, and then checks the averaged
 * voltage reading against a window of ±10% around that level. Configure builds one threaded
 * message group: start recording, attach the controller, mark check ID 1, set Vbus, set Vbus back
 * to 0, and stop recording. It then sends the group, starts processing and waits the group's total
 * Tx/Rx time. Validate finds the check ID 1 marker in the streamed messages, averages the ADC
 * channel from a short delay after it, and sets PASS or FAIL. All tester lookups, averaging and
 * logging go through one ControllerSelfTestHelper.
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
    public class IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level : USB_PDModule.TestCase
    {
        /// <summary>
        /// Created in the constructor, so Configure and Validate always have a helper to call.
        /// </summary>
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// Both the Vbus set-point sent in Configure and the centre of the pass window in Validate,
        /// so changing it moves both: 5 gives a window of 4.5 to 5.5.
        /// </summary>
        double configMinVol = 5;
        /// <summary>
        /// Added to the check ID 1 start time, so averaging begins 0.5 later in the same units as
        /// dStartTime.
        /// </summary>
        double delayToMeasure = 0.5;
        public IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level(TestCaseHelper.TestCaseDetails objTestCaseDetails,
        USB_PDModule.PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        // Verify the Vbus will not fall below 5V Minimum.
        public override bool Configure()
        {
            bool blnRetVal = false;
            try
            {
                objSelfTstHlper.IntialState(this.ObjCommonConfi);

                // CommPORT is set to the port under test before any tester call, so the commands
                // below are built for that port.
                CommPORT = ModuleHelper.ActualCommunicationPORT;

                BeltaRex.FwMsgGrp objFwMsgGrp = new BeltaRex.FwMsgGrp();
                objFwMsgGrp.cfgType = BeltaRex.FwMsgCfgType.THREADING_CFG;

                //Start recording
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // Each step follows one pattern: a tester call fills the shared m_databuffer_PDC,
                // its bytes are copied into a new FwMsgCfg, and timers are set. The copy must come
                // before the next tester call, which overwrites the buffer. IsTesterCommEn stays
                // false while the group is built and is set true only before ConfigGroupMsgs.
                BeltaRex.FwMsgCfg fwmsgcfg_REC_Start = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.TEST_START_STOP, 0, TestStSP.START);
                fwmsgcfg_REC_Start.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_REC_Start.TxTimer = 10;
                fwmsgcfg_REC_Start.RxExpTimer = 10;
                objFwMsgGrp.msgList.Add(fwmsgcfg_REC_Start);

                //Set controller attach
                BeltaRex.FwMsgCfg fwmsgcfg_SetAttach = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CONTROLLER_ATTACH);
                fwmsgcfg_SetAttach.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_SetAttach.TxTimer = 10;
                fwmsgcfg_SetAttach.RxExpTimer = 10;
                objFwMsgGrp.msgList.Add(fwmsgcfg_SetAttach);

                //Check ID 1
                BeltaRex.FwMsgCfg fwmsgcfg_REC_WTVBUSAttach = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Check ID 1 is the marker Validate searches for, and its start time anchors the
                // voltage measurement, so it is placed just before Vbus is set.
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.CHECK_ID, 1, TestStSP.START);
                fwmsgcfg_REC_WTVBUSAttach.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_REC_WTVBUSAttach.TxTimer = 10;
                fwmsgcfg_REC_WTVBUSAttach.RxExpTimer = 10;
                objFwMsgGrp.msgList.Add(fwmsgcfg_REC_WTVBUSAttach);

                //Set Configuration
                BeltaRex.FwMsgCfg fwmsgcfg_SetConfiguration = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Sets Vbus to configMinVol; every other argument is zero.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, configMinVol, 0,0,0,0,0);
                fwmsgcfg_SetConfiguration.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_SetConfiguration.TxTimer = 10;
                fwmsgcfg_SetConfiguration.RxExpTimer = 10;
                objFwMsgGrp.msgList.Add(fwmsgcfg_SetConfiguration);

                //Remove Configuration
                BeltaRex.FwMsgCfg fwmsgcfg_RemoveConfiguration = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                // Returns Vbus to 0. The 5000 timers are the largest in the group, so this step
                // sets most of the time WaitFor waits.
                ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, 0, 0,0,0,0,0);
                fwmsgcfg_RemoveConfiguration.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_RemoveConfiguration.TxTimer = 5000;
                fwmsgcfg_RemoveConfiguration.RxExpTimer = 5000;
                objFwMsgGrp.msgList.Add(fwmsgcfg_RemoveConfiguration);

                //Stop recording
                BeltaRex.FwMsgCfg fwmsgcfg_REC_WTVBUSDetach = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                ObjCommonConfi.objTester.Config_CheckID_Tst_St_SP(TestCaseAssertionMode.TEST_START_STOP, 0, TestStSP.STOP);
                fwmsgcfg_REC_WTVBUSDetach.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgcfg_REC_WTVBUSDetach.TxTimer = 1000;
                fwmsgcfg_REC_WTVBUSDetach.RxExpTimer = 1000;
                objFwMsgGrp.msgList.Add(fwmsgcfg_REC_WTVBUSDetach);


                // SEDN TO RW. 
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // The group is handed over first and processing is started after it, so processing
                // runs with the full group in place.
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
                // Any exception is logged under this method's name and swallowed, so the caller
                // still gets blnRetVal.
                objSelfTstHlper.LogException(System.Reflection.MethodInfo.GetCurrentMethod().Name, exc);
            }
            return blnRetVal;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Port A's message list and Vconn_Reading_CH_3 are the defaults. When the actual
                // port is the DUT, both switch to Port B's list and Batt2_Volt_CH_12.
                List<PDMessage> LisMsgListB = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                LSADC_Channel currentChannel = LSADC_Channel.Vconn_Reading_CH_3;

                if (ModuleHelper.ActualCommunicationPORT == CommunicationPORT.DUT)
                {
                    currentChannel = LSADC_Channel.Batt2_Volt_CH_12;
                    LisMsgListB = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;
                }

                // Validate whether Vbus voltage is between 4.5V to 5.5V.

                int checkID = 1;
                // When no check ID 1 assertion is found, the result is not updated in this method.
                PDMessage objcheckIDAssetion = objSelfTstHlper.GetCheckIDAssertion(LisMsgListB, ObjTestCaseDetails.TestResultObject, checkID);
                if (objcheckIDAssetion != null)
                {
                    // Example: an assertion starting at 2.0 gives a measurement start of 2.5.
                    double fStartTime = objcheckIDAssetion.dStartTime + delayToMeasure;
                    double afterConfigVol = objSelfTstHlper.GetAverageValue(currentChannel, fStartTime, "Measured Vbus minimum voltage");

                    // With configMinVol 5, the inclusive window is 4.5 to 5.5, so 5.5 passes and
                    // 5.6 fails.
                    double minConfigVolt = configMinVol - (configMinVol * 0.1);
                    double maxConfigVolt = configMinVol + (configMinVol * 0.1);

                    if (afterConfigVol >= minConfigVolt && afterConfigVol <= maxConfigVolt)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                    // Runs for both PASS and FAIL, recording the window and the reading, followed
                    // by the helper's end-of-test voltage check on the same channel.
                    objSelfTstHlper.UpdateDesc(ObjTestCaseDetails.TestResultObject, currentChannel, fStartTime, afterConfigVol, minConfigVolt, maxConfigVolt);
                    objSelfTstHlper.ValidateVoltageDuringTestEnd(LisMsgListB, ObjTestCaseDetails.TestResultObject, currentChannel);

                }
                else
                {

                }
            }
            catch (Exception exc)
            {
                objSelfTstHlper.LogException(System.Reflection.MethodInfo.GetCurrentMethod().Name, exc);
            }
            // Returned even after an exception, carrying whatever result was set before it.
            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
