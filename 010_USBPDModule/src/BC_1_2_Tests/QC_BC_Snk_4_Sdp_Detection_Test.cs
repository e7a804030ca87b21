/*
 * Checks how a sink device under test handles a BC 1.2 detection sequence in which the tester acts
 * as an SDP. It finds the tester's assertion messages in the stream server in order and takes D+,
 * D- and DUT current readings timed from them. The ActualGlobalIndex of each message found moves
 * iMsgcntCounter, which is the start position for the next Get_BC_1_2_Msg call. The VBUS reference
 * for the primary detection timing is instead searched from position 0. Each step adds its
 * PDTestResult to ObjTestCaseDetails.TestResultObject, and Validate returns that object.
 */
using System; 
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.BC_1_2_Tests
{
    /// <summary>
    /// SDP Detection Test
    /// </summary>
    internal class QC_BC_Snk_4_Sdp_Detection_Test : BC_1_2_Tests
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        /// <param name="objBC_1_2_Helper"></param>
        public QC_BC_Snk_4_Sdp_Detection_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, BC_1_2_Helper objBC_1_2_Helper) : base(objTestCaseDetails, objCommonConfi, objBC_1_2_Helper)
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
        /// 1. This test case validates the D+,D- and Ibus functionality of SDP.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            
            // An exception in any step is logged, and the results added before it are still
            // returned; steps after it add no entry.
            try
            {
               
                double _PercentMax = 0;
                double _PercentMin = 0;
                
                string strErrMessage = "";
                // Search position in the assertion stream. It moves only when a message is found,
                // so the steps must be checked in the order the tester runs them.
                int iMsgcntCounter = 0;
                PDTestResult resultVminus = new PDTestResult(TestValidationPriority.None);
                #region Step 1 : Check 0V to D+ from PDM State
                // The first lookup starts from position 0, and its index becomes the start for the
                // D- lookup in step 2.
                PDMessage objMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_p, 0);
                if (objMsg != null)
                {
                    strErrMessage = "Step 1 : Tester applied 0V to D+ via 15K resistor";
                    resultVminus.UpdateTestResult(TestResult.Pass);
                    iMsgcntCounter = objMsg.ActualGlobalIndex;
                }
                else
                {
                    resultVminus.UpdateTestResult(TestResult.Failed);
                    strErrMessage = "Step 1 : Tester failed to apply 0V to D+ via 15K resistor";
                }
                resultVminus.TestName = strErrMessage ;
                ObjTestCaseDetails.TestResultObject.AddTest(resultVminus); 
                #endregion

                #region Step 2 : Check 0V to D- from PDM State
                
                PDMessage objMsg1 = null;
                PDTestResult resultVplus = new PDTestResult(TestValidationPriority.None);
                objMsg1 = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m, iMsgcntCounter);
                if (objMsg1 != null)
                {
                    iMsgcntCounter = objMsg1.ActualGlobalIndex;
                    resultVplus.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "Step 2 : Tester applied 0V to D- via 15K resistor";
                }
                else
                {
                    resultVplus.UpdateTestResult(TestResult.Failed);
                    strErrMessage = "Step 2 : Tester failed to apply 0V to D- via 15K resistor";
                }
                resultVplus.TestName = strErrMessage;
                ObjTestCaseDetails.TestResultObject.AddTest(resultVplus);
                #endregion

                #region Step 3 : Tester applies pull down of ROTG_VBUS min (10K) on Vbus
                PDTestResult resultVD = new PDTestResult(TestValidationPriority.None);
                // The RoTg_Applied message must follow the step 2 position; if it is missing, the
                // counter stays put and primary detection is searched from the earlier index.
                PDMessage VBus_Appliedmsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.RoTg_Applied, iMsgcntCounter);
                if (VBus_Appliedmsg != null)
                {
                    iMsgcntCounter = VBus_Appliedmsg.ActualGlobalIndex;
                    resultVD.UpdateTestResult(TestResult.Pass);
                    strErrMessage = "Step 3 : Tester applied pull-down resistor of ROTG_VBUS min (10K) to VBUS";
                }
                else
                {
                    resultVD.UpdateTestResult(TestResult.Failed);
                    strErrMessage = "Step 3 : Tester failed to apply pull-down resistor of ROTG_VBUS min (10K) to VBUS";
                }
                resultVD.TestName = strErrMessage;
                ObjTestCaseDetails.TestResultObject.AddTest(resultVD);

                #endregion

                #region Step 6 : Verify D+ is in VDM_SRC range[0.5V ~ 0.7V]
                PDTestResult resultVD1 = new PDTestResult(TestValidationPriority.None);
                // Remove_VD_p stands for the DUT's primary detection. Its start time drives the D+
                // reading and the timing check against VBUS.
                PDMessage EntryMessage = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.Remove_VD_p, iMsgcntCounter);
                double _VDP_PercentMax = 0;
                if (EntryMessage != null)
                {
                    // D+ is read over 0.01 s starting 10 ms after the primary detection message.
                    _VDP_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDp, EntryMessage.dStartTime+0.01, 0.01, out _PercentMax, out _PercentMin);
                    iMsgcntCounter = EntryMessage.ActualGlobalIndex;
                    //CHECKING TIMING FOR D+ CONNECTED FROM VBUS APPLIED.....
                    PDMessage VBusMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.ApplyVbus, 0);

                    // ApplyVbus is searched from position 0 and does not move the counter, so it
                    // is found regardless of where the earlier steps left off.
                    if (VBusMsg != null)
                    {
                        double timediff = EntryMessage.dStartTime - VBusMsg.dStartTime;
                        // The gap in seconds is rounded to two decimals before it is compared with
                        // 1. For example, 1.004 s becomes 1.00 and passes, while 1.006 s becomes
                        // 1.01 and fails.
                        timediff = Math.Round(timediff, 2);
                        if (timediff <= 1)
                        {
                            resultVD1.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            resultVD1.UpdateTestResult(TestResult.Fail);
                            strErrMessage = "Primary detection occured after 1S from VBUS applied to 5V. Primary detection was detected at : " + ModuleHelper.FormatTime(EntryMessage.dStartTime);
                        }
                    }
                    else
                    {
                        resultVD1.UpdateTestResult(TestResult.Failed);
                        strErrMessage = "Tester failed to apply VBUS 5V";
                    }

                }
                else
                {
                    resultVD1.UpdateTestResult(TestResult.Fail);
                    strErrMessage = "DUT failed to perform Primary detection";

                }
                // The range check runs even when no primary detection was found. In that case the
                // reading stays 0 and the step fails. Both bounds are inclusive, so 0.5 V and 0.7
                // V pass.
                if (_VDP_PercentMax >= 0.5 && _VDP_PercentMax <= 0.7)
                {
                    resultVD1.UpdateTestResult(TestResult.Pass);
                    strErrMessage = strErrMessage + "\n Measured D+ voltage is within limit : " + ModuleHelper.FormatVolt(_VDP_PercentMax);
                }
                else
                {
                    strErrMessage = strErrMessage + "\n DUT failed to maintain D+ voltage in VDM_SRC range. Measured value " + ModuleHelper.FormatVolt(_VDP_PercentMax);
                    resultVD1.UpdateTestResult(TestResult.Fail);
                }
                resultVD1.TestName = "Step 6 : Verify D+ is in VDM_SRC range[0.5V ~ 0.7V]";
                resultVD1.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(resultVD1);

                #endregion

                #region Step 7 : Verify D- falls below 0.225V

                PDTestResult result1 = new PDTestResult(TestValidationPriority.None);
                double _VDM_PercentMax = 0;
                // The VD_m_SASM message is searched after primary detection and is the time base
                // for the D- check.
                PDMessage EntryMessageMAin = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m_SASM, iMsgcntCounter);

                if (EntryMessageMAin != null)
                {
                    iMsgcntCounter = EntryMessageMAin.ActualGlobalIndex;
                    // D- is read over 0.01 s starting 20 ms after the VD_m_SASM message.
                    _VDM_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDm, EntryMessageMAin.dStartTime + 0.02, 0.01, out _PercentMax, out _PercentMin);

                    // Only readings above 0.225 V fail, so exactly 0.225 V passes this step.
                    if (_VDM_PercentMax > 0.225)
                    {
                        strErrMessage = "DUT D- voltage is more than 0.225V. Measured value " + ModuleHelper.FormatVolt(_VDM_PercentMax) + ". Measured Time: " + ModuleHelper.FormatTime(EntryMessageMAin.dStartTime + 0.2);
                        result1.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        result1.UpdateTestResult(TestResult.Pass);
                        strErrMessage = "Measured D- voltage is within limit " + ModuleHelper.FormatVolt(_VDM_PercentMax) + ". Measured Time: " + ModuleHelper.FormatTime(EntryMessageMAin.dStartTime + 0.2);
                    }
                }
                else
                {
                    result1.UpdateTestResult(TestResult.Failed);
                    strErrMessage = "Tester failed to apply 0.6V on 15K resistor to D-";
                }
                result1.TestName = "Step 7 : Verify D- falls below 0.225V";
                result1.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(result1);
                #endregion

                #region Step 9 : Verify D+ is in VDP_SRC range[0.5V ~ 0.7V]

                PDTestResult result2 = new PDTestResult(TestValidationPriority.None);
                _VDP_PercentMax = 0;
                objMsg1 = null;
                // objMsg1 is reused for a second VD_m search from the current position. Step 10
                // also takes its time base from this message.
                objMsg1 = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.VD_m, iMsgcntCounter);
                if (objMsg1 != null)
                {
                    // D+ is read over a 1 ms window starting 13 ms after the VD_m message. Both
                    // range bounds are inclusive.
                    _VDP_PercentMax = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ePinNumber.eDp, objMsg1.dStartTime + 0.013, 0.001, out _PercentMax, out _PercentMin);
                    if (_VDP_PercentMax >= 0.5 && _VDP_PercentMax <= 0.7)
                    {
                        result2.UpdateTestResult(TestResult.Pass);
                        strErrMessage = "Measured Dplus voltage is within limit " + ModuleHelper.FormatVolt(_VDP_PercentMax);
                    }
                    else
                    {
                        strErrMessage = "DUT failed to maintain D+ voltage in VDM_SRC range. Measured value " + ModuleHelper.FormatVolt(_VDP_PercentMax);
                        result2.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    strErrMessage = "Tester failed to apply 0V on 15K resistor to D-";
                    result2.UpdateTestResult(TestResult.Failed);
                }
                result2.TestName = "Step 9 : Verify D+ is in VDP_SRC range[0.5V ~ 0.7V]";
                result2.UpdateTestDesc(strErrMessage, -1);
                ObjTestCaseDetails.TestResultObject.AddTest(result2);
                #endregion

                #region Step 10 : Verify ibus current

                PDTestResult result3 = new PDTestResult(TestValidationPriority.None);
                // DUT current is read over 30 s starting at the step 9 VD_m message, and a reading
                // at or below P_BC_Max_Current passes.
                double IbusCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)eDeviceParameter.I_DUT, objMsg1.dStartTime, 30d, out _PercentMax, out _PercentMin);
                if (IbusCurrent <= ModuleHelper.P_BC_Max_Current)
                {
                    result3.UpdateTestResult(TestResult.Pass);
                    ModuleHelper.NO_DECIMAL_DIGITS = 3;
                    strErrMessage = "step 10 : Measured VBUS current is within IMAX_BC: " + ModuleHelper.FormatNumber(IbusCurrent, Units.Ampere) + "A";
                }
                else
                {
                    strErrMessage = "step 10 : DUT drawn more current than IMAX_BC: " + ModuleHelper.FormatNumber(IbusCurrent, Units.Ampere) + "A";
                    result3.UpdateTestResult(TestResult.Fail);
                }
                
                // Step 10's message doubles as its test name, with no separate description.
                result3.TestName = strErrMessage; 
                ObjTestCaseDetails.TestResultObject.AddTest(result3);
                #endregion
            

        }
            catch (Exception objEx)
        {
            BC_1_2_Helper.LogExceptionIntoDebugLogger(objEx);
        }
            //Results to be updated from all the above STEPS..

            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
