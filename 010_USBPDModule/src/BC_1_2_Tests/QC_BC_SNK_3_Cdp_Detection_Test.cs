/*
 * Checks how a sink device under test (DUT) handles a BC 1.2 detection sequence in which the
 * tester acts as a CDP. It finds the tester's assertion messages in the stream server and takes
 * D+, D- and DUT current readings timed from those messages. Validate works through the steps in
 * order: the ActualGlobalIndex of each message found is stored in iMsgcntCounter and passed to the
 * next Get_BC_1_2_Msg call, so a missed message leaves the search position where it was. Most
 * steps add one PDTestResult to ObjTestCaseDetails.TestResultObject, and Validate returns that
 * object. Steps 17 to 19 run only when the module's secondary detection setting is Normal.
 */
using System;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.BC_1_2_Tests
{
    internal class QC_BC_SNK_3_Cdp_Detection_Test : BC_1_2_Tests
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        /// <param name="objBC_1_2_Helper"></param>
        public QC_BC_SNK_3_Cdp_Detection_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, BC_1_2_Helper objBC_1_2_Helper) : base(objTestCaseDetails, objCommonConfi, objBC_1_2_Helper)
        {
            objBC_1_2_Helper = new BC_1_2_Helper(objCommonConfi);
        }

        /// <summary>
        /// Returns true whether base.Configure completes or throws, because any exception is caught
        /// and retVal never changes.
        /// </summary>
        public override bool Configure()
        {

            bool retVal = true;
            try
            {
                base.Configure();
            }
            catch (Exception){ }
            return retVal;
        }

        /// <summary>
        /// Validate method checks for the below Test Items.
        /// 1. This test case validates the DUT detection of CDP/SDP based on secondary detection response.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // An exception in any step is sent to the debug logger, and the entries added before
            // it are still returned; steps after it add no entry.
            try
            {
                double _PercentMax = 0;
                double _PercentMin = 0;
                // Search position in the assertion stream. Only a message that is found moves it
                // forward, so each lookup below depends on the steps before it having run in
                // tester order.
                int iMsgcntCounter = 0;
                string strErrMessage = "";

                #region Step 1 : Check 0V on 15KR resistor to D+.
                // This first lookup starts from position 0 and sets the base position for every
                // later step.
                PDMessage objMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_p, 0);
                PDTestResult SetDplus = new PDTestResult(TestValidationPriority.None);
                if (objMsg == null)
                {
                    strErrMessage = "Step 1 : Tester failed to apply 0V to D+ via 15K resistor.";
                    SetDplus.UpdateTestResult(TestResult.Failed);
                }
                else
                {
                    iMsgcntCounter = objMsg.ActualGlobalIndex;
                    strErrMessage = "Step 1 : Tester applied 0V to D+ via 15K resistor.";
                    SetDplus.UpdateTestResult(TestResult.Pass);
                }
                SetDplus.TestName = strErrMessage;
                // Steps 1, 8 and 9 put their whole message in TestName and add no separate
                // description.
                ObjTestCaseDetails.TestResultObject.AddTest(SetDplus);
                #endregion

                #region Step 3 : Tester applies 5V on VBUS.
                PDTestResult resultVD = new PDTestResult(TestValidationPriority.None);
                // The VD_m message found after the step 1 position is what step 3 reports as VBUS
                // being applied. If it is missing, the counter stays at step 1's index.
                PDMessage VBus_Appliedmsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m, iMsgcntCounter);
                if (VBus_Appliedmsg == null)
                {
                    strErrMessage = "Tester failed to apply 5V on VBUS voltage.";
                    resultVD.UpdateTestResult(TestResult.Failed);
                }
                else
                {
                    strErrMessage = "Tester applied 5V on VBUS voltage.";
                    resultVD.UpdateTestResult(TestResult.Pass);
                    iMsgcntCounter = VBus_Appliedmsg.ActualGlobalIndex;
                }

                // Unlike step 1, the name stays fixed here and the pass or fail text goes into the
                // description.
                resultVD.TestName = "Step 3 : Tester applies 5V on VBUS";
                resultVD.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(resultVD);

                #endregion

                #region Step 4 : Verify D+ rises above 0.5V
                PDTestResult resultVD1 = new PDTestResult(TestValidationPriority.None);
                // The RoTg_Applied message found here has two uses: it moves the counter, and its
                // start time is reused in step 12, where D+ is read one second later.
                PDMessage EntryMessage = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.RoTg_Applied, iMsgcntCounter);
                if (EntryMessage == null)
                {
                    strErrMessage = "Step 3 : Tester failed to apply pull-down resistor of ROTG_VBUS min (10K) to VBUS";
                    resultVD1.UpdateTestResult(TestResult.Failed);
                    ObjTestCaseDetails.TestResultObject.AddTest(resultVD1);

                }
                else
                {
                    strErrMessage = "Step 3 : Tester applied pull-dow¬n resistor of ROTG_VBUS min (10K) to VBUS";
                    resultVD1.UpdateTestResult(TestResult.Pass);
                    iMsgcntCounter = EntryMessage.ActualGlobalIndex;
                }

                resultVD1.TestName = strErrMessage;
                ObjTestCaseDetails.TestResultObject.AddTest(resultVD1);

                //Tester remove D+ from 0.6V...
                PDTestResult result1 = new PDTestResult(TestValidationPriority.None);
                PDTestResult result2 = new PDTestResult(TestValidationPriority.None);

                // Remove_VD_p stands for the DUT's primary detection. Its start time anchors both
                // the timing check against VBUS and the D+ reading for steps 4 and 6.
                PDMessage ReplaceDplus = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.Remove_VD_p, iMsgcntCounter);
                double _VDP_PercentMax = 0;

                if (ReplaceDplus != null)
                {
                    //CHECKING TIMING FOR D+ CONNECTED FROM VBUS APPLIED.....
                    PDMessage VBusMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.ApplyVbus, 0);
                    // ApplyVbus is searched from position 0 rather than from iMsgcntCounter, and
                    // finding it does not move the counter, so it does not depend on the lookups
                    // above.
                    if (VBusMsg != null)
                    {
                        double timediff = ReplaceDplus.dStartTime - VBusMsg.dStartTime;
                        // The gap in seconds is rounded to two decimals before it is compared with
                        // 1. For example, a gap of 1.004 s rounds to 1.00 and passes, while 1.006
                        // s rounds to 1.01 and fails.
                        timediff = Math.Round(timediff, 2);
                        if (timediff <= 1)
                        {
                            result1.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            result1.UpdateTestResult(TestResult.Fail);
                            strErrMessage = "Primary detection occured after 1S from VBUS applied to 5V. Primary detection was detected at : " + ModuleHelper.FormatTime(ReplaceDplus.dStartTime);
                        }
                    }
                    else
                    {
                        result1.UpdateTestResult(TestResult.Failed);
                        strErrMessage = "Tester failed to apply VBUS 5V";
                    }

                    // D+ is read over a 0.01 s window that starts at the primary detection time.
                    // This one value is checked twice: against the 0.5 V floor for step 4 and
                    // against the 0.5 to 0.7 V range for step 6.
                    _VDP_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDp, ReplaceDplus.dStartTime, 0.01, out _PercentMax, out _PercentMin);
                    // The counter moves to the primary detection message only after both the VBUS
                    // timing and the D+ reading have used its start time.
                    iMsgcntCounter = ReplaceDplus.ActualGlobalIndex;

                    // Step 4 checks only a lower bound. A reading of 0.72 V passes here but fails
                    // the 0.7 V ceiling of step 6 below.
                    if (_VDP_PercentMax >= 0.5)
                    {
                        result1.UpdateTestResult(TestResult.Pass);
                        strErrMessage = strErrMessage + " \n Measured D+ voltage is " + ModuleHelper.FormatVolt(_VDP_PercentMax) + " at : "+ ModuleHelper.FormatTime(ReplaceDplus.dStartTime);
                    }
                    else
                    {
                        strErrMessage = strErrMessage + " \n DUT failed to maintain D+ voltage above 0.5V. Measured D+ value:" + ModuleHelper.FormatVolt(_VDP_PercentMax) + ". Measured time: "+ModuleHelper.FormatTime(ReplaceDplus.dStartTime)+" ";
                        result1.UpdateTestResult(TestResult.Fail);
                    }

                    result1.TestName = "Step 4 : Verify D+ rises above 0.5V";
                    result1.UpdateTestDesc(strErrMessage, -1);
                    ObjTestCaseDetails.TestResultObject.AddTest(result1);

                    // Both bounds are inclusive, so readings of exactly 0.5 V and 0.7 V pass step
                    // 6.
                    if (_VDP_PercentMax >= 0.5 && _VDP_PercentMax <= 0.7)
                    {

                        result2.UpdateTestResult(TestResult.Pass);
                        strErrMessage = "Measured D+ voltage is within limit " + ModuleHelper.FormatVolt(_VDP_PercentMax) + ". Measured time: " + ModuleHelper.FormatTime(ReplaceDplus.dStartTime) + " ";
                    }
                    else
                    {
                        strErrMessage = "DUT failed to maintain D+ voltage in VDP_SRC range. Measured D+ value" + ModuleHelper.FormatVolt(_VDP_PercentMax);
                        result2.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // Without a primary detection message, no D+ reading is taken and no step 4
                    // entry is added. Only the step 6 entry records the failure.
                    result2.UpdateTestResult(TestResult.Fail);
                    strErrMessage = "DUT failed to perform Primary detection";
                }
                result2.TestName = "Step 6 : Verify D+ is in VDP_SRC range[0.5V ~ 0.7V]";
                result2.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(result2);
                #endregion

                #region Step 7 : Verify D- is less than 0.225V
                PDTestResult result3 = new PDTestResult(TestValidationPriority.None);
                // The VD_m_SASM message is searched from the position reached by primary
                // detection, and it is the time base for the D- check.
                PDMessage SetDminus = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m_SASM, iMsgcntCounter);
                double _VDM_PercentMax = 0;
                if (SetDminus != null)
                {
                    // The D- window starts 1 ms after the message and lasts 0.01 s, and the report
                    // shows the same shifted time.
                    _VDM_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDm, SetDminus.dStartTime + 0.001, 0.01, out _PercentMax, out _PercentMin);
                    iMsgcntCounter = SetDminus.ActualGlobalIndex;

                    // The comparison is strict, so a reading of exactly 0.225 V fails step 7.
                    if (_VDM_PercentMax < 0.225)
                    {
                        result3.UpdateTestResult(TestResult.Pass);
                        strErrMessage = "Measured D- voltage is within limit " + ModuleHelper.FormatVolt(_VDM_PercentMax) + ". Measured time " + ModuleHelper.FormatTime(SetDminus.dStartTime + 0.001) + "";
                    }
                    else
                    {
                        strErrMessage = "DUT applied more than 0.225V in D- voltage. Measured value is " + ModuleHelper.FormatVolt(_VDM_PercentMax) + ". Measured time "+ ModuleHelper.FormatTime(SetDminus.dStartTime + 0.001) + "";
                        result3.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    strErrMessage = "Tester failed to apply 0V on 15K resistor to 17ms.";
                    result3.UpdateTestResult(TestResult.Failed);
                }
                result3.TestName = "Step 7 : Verify D- is less than 0.225V";
                result3.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(result3);
                #endregion

                #region Step 8 : Tester applies 0V on 15K resistor to D-
                PDTestResult result4 = new PDTestResult(TestValidationPriority.None);
                SetDminus = null;
                // SetDminus is reused for a new VD_m search that starts from the current position.
                // Finding it moves the counter forward for step 9.
                SetDminus = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m, iMsgcntCounter);

                if (SetDminus != null)
                {
                    result4.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "Step 8 : Tester applied 0V on 15K resistor to D-.";
                    iMsgcntCounter = SetDminus.ActualGlobalIndex;
                }
                else
                {
                    strErrMessage = "Step 8 : Tester failed to apply 0V on 15K resistor to D-.";
                    result4.UpdateTestResult(TestResult.Failed);
                }
                result4.TestName = strErrMessage;
                ObjTestCaseDetails.TestResultObject.AddTest(result4);
                #endregion

                #region Step 9 : ReplaceDminus

                PDTestResult result5 = new PDTestResult(TestValidationPriority.None);
                ReplaceDplus = null;
                // ReplaceDplus is reused to hold the Remove_VD_m message. Steps 10 and 11 both
                // take their time base from it, so its value decides whether those readings are
                // taken.
                ReplaceDplus = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.Remove_VD_m, iMsgcntCounter);
                if (ReplaceDplus != null)
                {
                    result5.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "Step 9 : Tester replaced D- with 15K from 0.7V";
                    iMsgcntCounter = ReplaceDplus.ActualGlobalIndex;
                }
                else
                {
                    result5.UpdateTestResult(TestResult.Failed);
                    strErrMessage = "Step 9 : Tester failed to replace D- with 15K from 0.7V";
                }
                result5.TestName = strErrMessage;
                ObjTestCaseDetails.TestResultObject.AddTest(result5);

                #endregion

                #region Step 10 : Verify D- is above 0.4V

                PDTestResult result6 = new PDTestResult(TestValidationPriority.None);
                _VDM_PercentMax = 0;
                // When step 9 found nothing, step 10 adds no entry at all and strErrMessage is
                // cleared.
                if (ReplaceDplus != null)
                {
                    _VDM_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDm, ReplaceDplus.dStartTime, 0.01, out _PercentMax, out _PercentMin);
                    // The floor of 0.4 V is inclusive. D- is read over 0.01 s starting at the
                    // Remove_VD_m time.
                    if (_VDM_PercentMax >= 0.4)
                    {
                        result6.UpdateTestResult(TestResult.Pass);
                        strErrMessage = "Measured D- voltage is : "+ ModuleHelper . FormatVolt(_VDM_PercentMax)+". Measured time" + ModuleHelper.FormatTime(ReplaceDplus.dStartTime);
                    }
                    else
                    {
                        result6.UpdateTestResult(TestResult.Fail);
                        strErrMessage = "Measured D- voltage is less than 0.4V : "+ModuleHelper.FormatVolt(_VDM_PercentMax);
                    }
                    result6.TestName = "Step 10 : Verify D- is above 0.4V";
                    result6.UpdateTestDesc(strErrMessage, -1);
                    ObjTestCaseDetails.TestResultObject.AddTest(result6);
                }
                else
                    strErrMessage = "";

                #endregion

                #region Step 11 : Verify D+ is in VDP_SRC range[0.5V ~ 0.7V]

                PDTestResult result7 = new PDTestResult(TestValidationPriority.None);
                // If step 9 found nothing, no reading is taken and step 11 fails.
                // The window starts at +8 ms (0.018 -
                // 0.01), while the report shows +20 ms.
                _VDP_PercentMax = ReplaceDplus != null ? AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDp, ReplaceDplus.dStartTime + 0.018 - 0.01, 0.01, out _PercentMax, out _PercentMin) : double.NaN;
                if (_VDP_PercentMax >= 0.5 && _VDP_PercentMax <= 0.7)
                {
                    result7.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "Measured D+ voltage is with in limit." + ModuleHelper.FormatVolt(_VDP_PercentMax) + " at " + ModuleHelper.FormatTime(ReplaceDplus.dStartTime + 0.02);
                }
                else
                {
                    result7.UpdateTestResult(TestResult.Fail);
                    strErrMessage = "DUT failed to maintain D+ voltage in VDP_SRC range. Measured D+ value "+ ModuleHelper.FormatVolt(_VDP_PercentMax);
                }
                result7.TestName = "Step 11 : Verify D+ is in VDP_SRC range[0.5V ~ 0.7V]";
                result7.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(result7);
                #endregion

                #region Step 12 : Tester verifies D+ falls below 0.5V or rises above 0.8V
                PDTestResult result8 = new PDTestResult(TestValidationPriority.None);
                // If EntryMessage is null, _VDP_PercentMax still holds the step 11 reading, and
                // the message built below leaves out the measurement time.
                if(EntryMessage !=null)
                    _VDP_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDp, EntryMessage.dStartTime + 1, 0.01, out _PercentMax, out _PercentMin);
               
                // There are three outcomes. A reading of 0.5 V or less passes and also runs step
                // 16; 0.8 V or more passes on its own; anything between fails. For example, 0.65 V
                // falls in the failing gap, and a NaN carried over from step 11 fails every
                // comparison and ends up there as well.
                if (_VDP_PercentMax <= 0.5)
                {
                    result8.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "step 12 : Measured D+ voltage is less than 0.5V. " + ModuleHelper.FormatVolt(_VDP_PercentMax) + (EntryMessage != null ? " at " + ModuleHelper.FormatTime(EntryMessage.dStartTime + 1) : "");

                    // Additionaly New Step 16
                    PDTestResult result13 = new PDTestResult(TestValidationPriority.None);
                    // Step 16 depends on a VM_doM message after the current position. Without it,
                    // no step 16 entry is added, although the VD_m lookup below still runs.
                    PDMessage objMsg13 = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VM_doM, iMsgcntCounter);

                    PDMessage PdM13 = null;
                    string strErrMessage13 = "";
                    // This VD_m lookup starts at the current search position, like the VM_doM
                    // lookup, so it cannot match the step 3 or step 8 message.
                    PdM13 = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m, iMsgcntCounter);
                    if (objMsg13 != null)
                    {
                        // When both messages are found, the counter ends at the VD_m index; when
                        // only VM_doM is found, it stays at the VM_doM index.
                        iMsgcntCounter = objMsg13.ActualGlobalIndex;
                        if (PdM13 == null)
                        {
                            result13.UpdateTestResult(TestResult.Failed);
                            strErrMessage13 = "Tester failed to connect 0v with 15k in D- voltage.";
                        }
                        else
                        {
                            result13.UpdateTestResult(TestResult.Pass);
                            iMsgcntCounter = PdM13.ActualGlobalIndex;


                            _VDM_PercentMax = 0;

                            // The D- reading is timed from the VM_doM start, not from the VD_m
                            // message, and the window is 0.01 s long.
                            _VDM_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDm, objMsg13.dStartTime, 0.01, out _PercentMax, out _PercentMin);

                            // Both bounds are inclusive, as in the D+ range checks.
                            if (_VDM_PercentMax >= 0.5 && _VDM_PercentMax <= 0.7)
                            {
                                result13.UpdateTestResult(TestResult.Pass);
                                strErrMessage13 = "Measured D- voltage is within limit : " + ModuleHelper.FormatVolt(_VDM_PercentMax) + " at " + ModuleHelper.FormatTime(objMsg13.dStartTime);
                            }
                            else
                            {
                                result13.UpdateTestResult(TestResult.Fail);
                                strErrMessage13 = "Measured D- voltage is not within limit : " + ModuleHelper.FormatVolt(_VDM_PercentMax);
                            }
                        }
                        result13.TestName = "Step 16 : Verify D- is in VDM_SRC range[0.5V ~ 0.7V]";
                        result13.UpdateTestDesc(strErrMessage13, -1);
                        ObjTestCaseDetails.TestResultObject.AddTest(result13);

                    }

                }
                else if (_VDP_PercentMax >= 0.8)
                {
                    result8.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "Measured D+ voltage is above 0.8V. [" + ModuleHelper.FormatVolt(_VDP_PercentMax) + "]";
                }
                else
                {
                    result8.UpdateTestResult(TestResult.Fail);
                    strErrMessage = "DUT D+ voltage not in range of below 0.5V or above 0.8V. Measured D+ value " + ModuleHelper.FormatVolt(_VDP_PercentMax);
                }

                result8.TestName = "Step 12 : Tester verifies D+ falls below 0.5V or rises above 0.8V";
                result8.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(result8);
                #endregion

                #region Optional Test
                BC_1_2_SecondaryDetectionEnum SecondaryDetection;
                // Steps 17 to 19 run only for the Normal secondary detection setting. For any
                // other value, nothing after step 12 or 16 is recorded.
                SecondaryDetection = ModuleHelper.P_BC_1_2_secondaryDetection;

                if (SecondaryDetection == BC_1_2_SecondaryDetectionEnum.Normal)
                {
                    PDTestResult result9 = new PDTestResult(TestValidationPriority.None);
                    PDMessage objMsg8 = null;
                    // D_pVM_do is searched from the position reached by step 12 or step 16,
                    // whichever moved the counter last.
                    objMsg8 = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.D_pVM_do, iMsgcntCounter);
                    if (objMsg8 != null)
                    {
                        // D+ is read over 0.01 s starting 20 ms after the message, and the
                        // reported time uses the same 20 ms offset.
                        _VDP_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDp, objMsg8.dStartTime + 0.02, 0.01, out _PercentMax, out _PercentMin);
                        iMsgcntCounter = objMsg8.ActualGlobalIndex;

                        // The comparison is strict, so a reading of exactly 0.225 V fails step 17.
                        if (_VDP_PercentMax < 0.225)
                        {
                            result9.UpdateTestResult(TestResult.Pass);
                            strErrMessage = "Measured D+ voltage is within limit " + ModuleHelper.FormatVolt(_VDP_PercentMax) + " at " + ModuleHelper.FormatTime(objMsg8.dStartTime + 0.02);
                        }
                        else
                        {
                            result9.UpdateTestResult(TestResult.Fail);
                            strErrMessage = "Measured D+ voltage is not within limit " + ModuleHelper.FormatVolt(_VDP_PercentMax) + " at " + ModuleHelper.FormatTime(objMsg8.dStartTime + 0.02);
                        }
                    }
                    else
                    {
                        result9.UpdateTestResult(TestResult.Failed);
                        strErrMessage = "Tester failed to apply 0V on 15K resistor to D+ ";
                    }
                    result9.TestName = "Step 17 : Verify D+ is less than 0.225V";
                    result9.UpdateTestDesc(strErrMessage, -1);
                    ObjTestCaseDetails.TestResultObject.AddTest(result9);

                    PDTestResult result10 = new PDTestResult(TestValidationPriority.None);
                    objMsg8 = null;
                    // This VD_p lookup is the time base for both step 18 and step 19, so if it
                    // misses, both steps are marked Failed.
                    objMsg8 = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_p, iMsgcntCounter);
                    if (objMsg8 != null)
                    {
                        iMsgcntCounter = objMsg8.ActualGlobalIndex;
                        // Step 18 checks D-, so the eDm pin is read here even though the value is
                        // stored in _VDP_PercentMax. The window starts 15 ms after VD_p and is
                        // only 0.001 s long.
                        _VDP_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDm, objMsg8.dStartTime + 0.015, 0.001, out _PercentMax, out _PercentMin);
                        if (_VDP_PercentMax >= 0.5 && _VDP_PercentMax <= 0.7)
                        {
                            result10.UpdateTestResult(TestResult.Pass);
                            strErrMessage = "Measured D- voltage is within VDM_SRC range " + ModuleHelper.FormatVolt(_VDP_PercentMax) + " at " + ModuleHelper.FormatTime(objMsg8.dStartTime + 0.02);
                        }
                        else
                        {
                            result10.UpdateTestResult(TestResult.Fail);
                            strErrMessage = "Measured D- voltage is not within limit " + ModuleHelper.FormatVolt(_VDP_PercentMax) + " at " + ModuleHelper.FormatTime(objMsg8.dStartTime + 0.02);
                        }
                    }
                    else
                    {
                        result10.UpdateTestResult(TestResult.Failed);
                        strErrMessage = "Tester failed to apply 0V on 15k resistor to D+";
                    }
                    result10.TestName = "Step 18 : Verify D- is still in VDM_SRC range[0.5V ~ 0.7V]";
                    result10.UpdateTestDesc(strErrMessage, -1);
                    ObjTestCaseDetails.TestResultObject.AddTest(result10);

                    PDTestResult result11 = new PDTestResult(TestValidationPriority.None);
                    if (objMsg8 != null)
                    {
                        // DUT current is read over 30 s, starting 1 s after the VD_p message. The
                        // limit P_BC_Max_Current is inclusive.
                        double IbusCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)eDeviceParameter.I_DUT, objMsg8.dStartTime + 1d, 30d, out _PercentMax, out _PercentMin);
                        if (IbusCurrent <= ModuleHelper.P_BC_Max_Current)
                        {
                            result11.UpdateTestResult(TestResult.Pass);
                            ModuleHelper.NO_DECIMAL_DIGITS = 3;
                            strErrMessage = "step 19 : Measured VBUS current is within limit. Measured current value: " + ModuleHelper.FormatNumber(IbusCurrent, Units.Amps) + "A";
                        }
                        else
                        {
                            // This message formats the raw double with string.Format instead of
                            // FormatNumber, so its digits are not limited.
                            strErrMessage = string.Format("step 19 : DUT drawn more current than IMAX_BC: {0}A", IbusCurrent);
                            result11.UpdateTestResult(TestResult.Fail);
                        }

                    }
                    else
                    {
                        result11.UpdateTestResult(TestResult.Failed);
                        strErrMessage = "Tester failed to apply 0V on 15k resistor to D+";
                    }

                    // Step 19's message doubles as its test name, with no separate description.
                    result11.TestName = strErrMessage;
                    ObjTestCaseDetails.TestResultObject.AddTest(result11);
                }
                #endregion

            }
            catch (Exception e)
            {
                BC_1_2_Helper.LogExceptionIntoDebugLogger(e);
            }
            // Returns the shared result object with every entry added so far, including when an
            // exception stopped the steps part way through.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
