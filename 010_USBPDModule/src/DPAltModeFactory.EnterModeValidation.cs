/*
 * Runs and checks DisplayPort Alternate Mode bring-up tests against a unit under test (UUT),
 * driving a PD tester and reading back the captured CC-line packet list. TC_10_2_3 first checks
 * that the VIF declares a suitable UFP_D device. It then uses ValidateLowestRecordTime to sweep
 * Source_Capabilities delays and find the shortest VBUS-to-Source_Capabilities time. It re-runs
 * the contract at offsets around that time and walks Enter Mode, DP_Status and
 * DP_Configure/Attention through ValidateEnterMode, ValidateDPStatus and ValidateDPConfig, each
 * resuming from the packet index the previous step found. TC_10_3_16 sets up a source-role
 * contract and hands the Vconn_Swap check to a separate routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using SelvaDex;
using BeltaRex;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using USB_PDModule.USBPD_Rev2;
namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// Configures the tester as a DP-capable source, sets up the contract, and runs the
        /// Vconn_Swap check only when GetPD_Rev reports Rev2. Returns false only when an exception
        /// is thrown. Pass, fail and not-tested outcomes are reported through
        /// testObj.TestResultObject, not through the return value.
        /// </summary>
        public Boolean TC_10_3_16_Receptacle_Power_Provider_Vconn_Swap_Response_After_DP_Alt_Mode_Entry(TestCaseHelper.TestCaseDetails testObj)
        {
            Boolean bReturn = true;
            try
            {
                // All tester configuration (controller mode, DP VDM responses, SVID list, Enter
                // Mode response, DR swap, message revision) is applied before SimulatePDContract,
                // so the contract runs with these settings in place.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_SRC_VAR);
                objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                List<uint> SVID_LIST = new List<uint>();
                // 0xFF01 is the DisplayPort SVID from the USB PD/DisplayPort Alt Mode standard; it
                // is followed by a zero entry in the list the tester returns to Discover SVIDs.
                SVID_LIST.Add(0xFF01);
                SVID_LIST.Add(0x00);
                objTester.Configure_SVID_Response_UFP(SVID_LIST);//01_B
                objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01);//DP_09_A
                // Requests a data-role swap so the tester becomes DFP.
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_DFP);
                objTester.SetTesterMsgRevNum(2, false);
                // Brings up a normal-source contract with Rp at 3.0 A and Source_Capabilities as
                // the first message, capturing SBU1, SBU2, VBUS_5V and CC1 on the ADC. The
                // returned Status decides whether any validation runs.
                TestCaseHelper.ReturnStatus bStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.CONFIG_SRC_NORMAL, RpValue.ThreeA0, null, new Configure_PDC(MsgType.SourceCapabilities), testObj.DisplayName.ToString(), false, new List<LSADC_Channel> { LSADC_Channel.SBU1, LSADC_Channel.SBU2, LSADC_Channel.VBUS_5V, LSADC_Channel.CC1 });
                if (bStatus.Status)
                {
                    List<PDMessage> CC_Line_Msglist = objTestComm.m_StrmSrv.GetCCLineMsg;
                    //DP_11_A
                    PD_Spec_Revision PD_Rev = PD_Spec_Revision.UnKnown;
                    // If GetPD_Rev itself returns false, neither branch below runs and this method
                    // adds no result of its own.
                    Boolean BReturn = GetPD_Rev(testObj.TestResultObject, ref PD_Rev);
                    if (BReturn)
                    {
                        // Only the Rev2 outcome leads to the Vconn_Swap check; any other detected
                        // revision is recorded as a failure in the else branch.
                        if (PD_Rev == PD_Spec_Revision.Rev2)
                        {
                            //DP_BU_2
                            TestCaseHelper.PDTestResult objVDM_Rev = new TestCaseHelper.PDTestResult("PD revision capable", "");
                            objVDM_Rev.UpdateTestResult(TestResult.Pass);
                            objVDM_Rev.UpdateTestDesc("UUT is PD2 & PD3 capable");
                            testObj.TestResultObject.AddTest(objVDM_Rev);
                            //DP_BU_3
                            TestCaseHelper.PDTestResult objValidatePDRev = new TestCaseHelper.PDTestResult("Validate in PD3.0 Mode ", "");
                            // Sets the tester message revision to 2 again just before the
                            // Vconn_Swap sequence, so the swap is sent with that revision
                            // regardless of what happened during the contract.
                            objTester.SetTesterMsgRevNum(2, false);
                            TestCaseHelper.PDTestResult Vconn_SwpObj = new TestCaseHelper.PDTestResult("Tester Sends Vconn_Swap", "");
                            // Results of the swap check are collected in Vconn_SwpObj, which is
                            // then nested under objValidatePDRev and added to the test result
                            // tree.
                            Receptacle_Power_Provider_Vconn_Swap_Response_After_DP_Alt_Mode_Entry(Vconn_SwpObj);
                            objValidatePDRev.AddTest(Vconn_SwpObj);
                            testObj.TestResultObject.AddTest(objValidatePDRev);
                        }
                        else
                        {
                            //PD3 is mandatory
                            //DP_BU_4
                            testObj.TestResultObject.UpdateTestDesc("UUT is not PD3-Capable");
                            // Any revision other than Rev2 is treated as a failure of this test.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
                else
                {
                    // A failed contract is reported as NotTested rather than Fail, because no DP
                    // behaviour could be checked.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testObj.TestResultObject.UpdateTestDesc("PD Contract Fail, Check the protocol capture and re-run!");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object keeps whatever state it had before
                // the throw.
                bReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFramework, "TC_10_3_16_Receptacle_Power_Provider_Vconn_Swap_Response_After_DP_Alt_Mode_Entry -->>" + ex, DebLogIdentifier.None);
            }
            finally
            {
                // Runs on every path, including exceptions, so the stream service is always
                // stopped for this test.
                objTestComm.Stop_Service(testObj.DisplayName);
            }
            return bReturn;
        }

        /// <summary>
        /// Finds the first tester-initiated Enter Mode at or after MsgIndxStart and grades the
        /// UUT's SOP response: ACK passes and continues into ValidateDPStatus, NAK fails, and no
        /// response is NotTested. If no Enter Mode initiator exists in the range, nothing is
        /// recorded. timeAtVbus5v is only passed along to the later checks.
        /// </summary>
        public void ValidateEnterMode(TestCaseHelper.TestCaseDetails testObj, List<PDMessage> MsgList, double timeAtVbus5v, Int32 MsgIndxStart)
        {
            try
            {
                // Scanning stops at the break below after the first matching Enter Mode, so later
                // Enter Mode requests in the list are ignored.
                for (int count = MsgIndxStart; count < MsgList.Count; count++)
                {
                    //find Enter Mode message in Msg list
                    if (MsgList[count].vdmCmd == VDM_CMD.ENTERMODE && MsgList[count].vdmCmdType == VDM_CMD_Type.INITIATOR)
                    {
                        //Take the Enter Mode Message                        
                        PDMessage pdMsg = MsgList[count];
                        if (pdMsg == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("Tester did not send a Enter Mode messege");
                        }
                        else
                        {                            
                            // Looks for an Enter Mode ACK on SOP that starts after the request's
                            // start time. ACK is searched first, so a capture holding both an ACK
                            // and a NAK is graded as ACK.
                            ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.ENTERMODE, VDM_CMD_Type.RESPONDER_ACK);
                            PDMessage RespMsg = objTestComm.objHelper.DP_ALT_Get_VDM_Message(MsgList, objValidateMsgSeq, SOP_TYPE.SOP, null, pdMsg.dStartTime);                            
                            if (RespMsg == null)
                            {
                                // Falls back to a NAK search with the same start-time bound only
                                // when no ACK was found.
                                objValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.ENTERMODE, VDM_CMD_Type.RESPONDER_NAK);
                                RespMsg = objTestComm.objHelper.DP_ALT_Get_VDM_Message(MsgList, objValidateMsgSeq, SOP_TYPE.SOP, null, pdMsg.dStartTime);
                                if(RespMsg == null)
                                {
                                    // Neither response type was found, so the result is NotTested
                                    // instead of Fail.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                    testObj.TestResultObject.UpdateTestDesc("UUT did not send a response to Enter Mode messege with a NAK or ACK at packet index " + pdMsg.ActualGlobalIndex);
                                }
                                else
                                {
                                    // A NAK to Enter Mode fails the test and stops the chain;
                                    // DP_Status is not checked.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("UUT responded with Enter Mode NAK message at packet index  " + RespMsg.ActualGlobalIndex);
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc("UUT responded with Enter Mode ACK messege at packet index  " + RespMsg.ActualGlobalIndex);
                                // Passes the Enter Mode index, not the response index, so the
                                // DP_Status search starts at the Enter Mode request and covers
                                // everything after it.
                                ValidateDPStatus(testObj, MsgList, timeAtVbus5v, count);
                            }
                        }
                        // Ends the scan after handling the first Enter Mode, whatever its outcome.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFramework, "DisplayportTestEngine -> TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative " + ex, DebLogIdentifier.None);
            }
        }




        /// <summary>
        /// Finds the first tester-initiated DP_Status (STATUSUPDATE) at or after MsgIndxStart and
        /// grades the UUT's SOP reply. A NAK fails. An ACK has its DFP_D/UFP_D field checked, and
        /// when that passes, its HPD level decides between going on to ValidateDPConfig (HPD 0) and
        /// recording a timing value (HPD non-zero). A missing ACK fails.
        /// </summary>
        void ValidateDPStatus(TestCaseHelper.TestCaseDetails testObj, List<PDMessage> MsgList, double timeAtVbus5v, Int32 MsgIndxStart)
        {
            try
            {
                // Because of the break after the first DP_Status, this list ends up with at most
                // one entry.
                List<double> lstTimeRecord = new List<double>();
                for (int count = MsgIndxStart; count < MsgList.Count; count++)
                {
                    //find DP_Status message in Msg list
                    if (MsgList[count].vdmCmd == VDM_CMD.STATUSUPDATE && MsgList[count].vdmCmdType == VDM_CMD_Type.INITIATOR)
                    {
                        //Take the DP_Status Message                        
                        PDMessage pdMsg = MsgList[count];
                        if (pdMsg == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("Tester did not send a Status Update Command");
                        }
                        else
                        {
                            // NAK is checked before ACK here, the reverse of ValidateEnterMode, so
                            // a capture with both a NAK and an ACK after the request is graded as
                            // a failure.
                            ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.STATUSUPDATE, VDM_CMD_Type.RESPONDER_NAK);
                            PDMessage RespMsg = objTestComm.objHelper.DP_ALT_Get_VDM_Message(MsgList, objValidateMsgSeq, SOP_TYPE.SOP, null, pdMsg.dStartTime);                            
                            if(RespMsg != null)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("UUT responded with DP_Status NAK messegeat packet index " + RespMsg.ActualGlobalIndex);
                            }
                            else
                            {
                                // Runs only when no NAK was found; searches for the ACK bounded by
                                // the same request start time.
                                objValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.STATUSUPDATE, VDM_CMD_Type.RESPONDER_ACK);
                                RespMsg = objTestComm.objHelper.DP_ALT_Get_VDM_Message(MsgList, objValidateMsgSeq, SOP_TYPE.SOP, null, pdMsg.dStartTime);
                                if(RespMsg != null)
                                {
                       
                                    // The DFP_D/UFP_D field is read from element 1 of the ACK's
                                    // PdoList; TryGetHeaderMsgElement returns false if it cannot
                                    // be extracted, which is reported as a Warning below.
                                    PDOElement objPDOElem = new PDOElement();
                                    //Check for DFP_D/ UFP_D
                                    bool bRead = UsbPDHelper.TryGetHeaderMsgElement(RespMsg.PdoList[1], PDOEnum.DFP_D_UFP_D, out objPDOElem);

                                    if (bRead)
                                    {
                                        // Field value 1 fails, values 2 or 3 pass, and any other
                                        // value (for example 0) is recorded as NotTested.
                                        if (objPDOElem.ParamValue == 1)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("UUT sent DP_Status Ack message with the DFP_D/ UFP_D fields set to : " + objPDOElem.ParamValue+ " at packet index"+RespMsg.ActualGlobalIndex);
                                        }
                                        else if (objPDOElem.ParamValue == 2 || objPDOElem.ParamValue == 3)
                                        {
                                            // On a passing DFP_D/UFP_D value, the HPD level is
                                            // read from the same PdoList element to choose the
                                            // next step.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            testObj.TestResultObject.UpdateTestDesc("UUT sent DP_Status Ack message with the DFP_D/ UFP_D fields set to : " + objPDOElem.ParamValue + " at packet index" + RespMsg.ActualGlobalIndex);
                                            PDOElement objHPDEle = new PDOElement();
                                            bRead = UsbPDHelper.TryGetHeaderMsgElement(RespMsg.PdoList[1], PDOEnum.HPD_LEVEL, out objHPDEle);
                                            if (bRead)
                                            {
                                                // HPD level 0 sends control to ValidateDPConfig,
                                                // starting from the DP_Status index, to follow
                                                // DP_Configure and the later Attention. If the HPD
                                                // level cannot be read, no further result is
                                                // recorded.
                                                if (objHPDEle.ParamValue == 0)
                                                {                                                        
                                                    //Request for DP Configuration and Check each packet wthin another Strating DP_Status Message
                                                    ValidateDPConfig(testObj, MsgList, count, timeAtVbus5v);
                                                }
                                                else
                                                {
                                                    // Both differences are timeAtVbus5v minus a message
                                                    // start time, so they are negative when the message
                                                    // comes after VBUS. Example: VBUS at 0.120 s and
                                                    // DP_Status request at 0.450 s gives dSTEnterMode =
                                                    // -0.330 s. Despite its name, pdMsg here is the
                                                    // DP_Status request.
                                                    double dSTEnterMode = timeAtVbus5v - pdMsg.dStartTime;
                                                    double dDP_STATUS_ACK_timeAtVbus5v = timeAtVbus5v - RespMsg.dStartTime;
                                                    // Check for non-zero condition
                                                    if (dSTEnterMode != 0 || dDP_STATUS_ACK_timeAtVbus5v != 0)
                                                    {
                                                        // A record is stored unless both differences are
                                                        // exactly zero; only the DP_Status request
                                                        // difference is stored, not the ACK difference.
                                                        lstTimeRecord.Add(dSTEnterMode);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An unexpected DFP_D/UFP_D value is not graded as
                                            // Fail, only as NotTested.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                            testObj.TestResultObject.UpdateTestDesc("UUT sent DP_Status Ack message with the DFP_D/ UFP_D fields set to : " + objPDOElem.ParamValue + " at packet index" + RespMsg.ActualGlobalIndex);

                                        }
                                    }
                                    else
                                    {
                                        // The ACK exists but its DFP_D/UFP_D field could not be
                                        // read, so the result is downgraded to a Warning.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to read the DFP_D/UFP_D field in Status ACK messege");
                                    }
                                }
                                else
                                {
                                    // No NAK and no ACK after the request counts as a failure,
                                    // unlike Enter Mode, where a missing response is NotTested.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("UUT did not respond with DP_Status ACK messege at packet index# "+ pdMsg.ActualGlobalIndex);
                                }
                            }
                        }
                        break;
                    }
                }
                // With at most one record, sorting and taking element 0 simply reports that single
                // time; nothing is reported when the list is empty.
                if(lstTimeRecord.Count > 0)
                {
                    lstTimeRecord.Sort();
                    double dLowestTimeRec = lstTimeRecord[0];
                    //Update lowest Time record
                    testObj.TestResultObject.UpdateTestDesc("Lowest Time record:" + dLowestTimeRec);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFramework, "DisplayportTestEngine -> TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative " + ex, DebLogIdentifier.None);
            }
        }


        /// <summary>
        /// Finds the first tester-initiated DP_Configure at or after MsgIndxStart, takes the first
        /// DP_Configure NAK, ACK or BUSY that follows, and on ACK looks for the UUT's Attention to
        /// check that HPD goes high within 5 s of timeAtVbus5v. NAK, BUSY and no response are each
        /// recorded as NotTested.
        /// </summary>
        void ValidateDPConfig(TestCaseHelper.TestCaseDetails testObj, List<PDMessage> MsgList, int MsgIndxStart, double timeAtVbus5v)
        {
            try
            {
                //DP_BU_9_A
                for (int count = MsgIndxStart; count < MsgList.Count; count++)
                {
                    //find DP_Configure message in Msg list
                    if (MsgList[count].vdmCmd == VDM_CMD.DP_CONFIGURATION && MsgList[count].vdmCmdType == VDM_CMD_Type.INITIATOR)
                    {
                        //take DP_Configure Message                        
                        PDMessage pdMsg_Dp_Config = MsgList[count];
                        // Stays null when no DP_Configure response follows; that case is reported
                        // as NotTested below.
                        PDMessage RespMsg = null;
                        if (pdMsg_Dp_Config != null)
                        {
                            //search for DP_Configure Response message
                            for (int cnt = count; cnt < objTestComm.m_StrmSrv.GetCCLineMsg.Count; cnt++)
                            {
                                // The response search walks the stream service's CC-line list from
                                // the request's index, using the same index as MsgList. The first
                                // DP_Configure with a responder type is taken even if it is a NAK
                                // or BUSY.
                                if (objTestComm.m_StrmSrv.GetCCLineMsg[cnt].vdmCmd == VDM_CMD.DP_CONFIGURATION)
                                {
                                    if (objTestComm.m_StrmSrv.GetCCLineMsg[cnt].vdmCmdType == VDM_CMD_Type.RESPONDER_NAK || objTestComm.m_StrmSrv.GetCCLineMsg[cnt].vdmCmdType == VDM_CMD_Type.RESPONDER_ACK || objTestComm.m_StrmSrv.GetCCLineMsg[cnt].vdmCmdType == VDM_CMD_Type.RESPONDER_BUSY)
                                    {
                                        //Take the DP_Configure Response
                                        RespMsg = objTestComm.m_StrmSrv.GetCCLineMsg[cnt];
                                        // Stops at the first responder message, so only the
                                        // earliest reply is graded.
                                        break;
                                    }
                                }
                            }
                            //check for Acknowledgment of DP_Configure Message 
                            if (RespMsg != null && RespMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_NAK)
                            {
                                // A NAK to DP_Configure is NotTested, not Fail, and the Attention
                                // check is skipped.
                                testObj.TestResultObject.UpdateTestDesc("DUT responded with Responder_Nak for the DP_Configuration message initiated by the tester at packet index " + RespMsg.ActualGlobalIndex);
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                //DP_BU_13
                            }
                            else
                            {
                                if (RespMsg == null)
                                {
                                    // No responder message after the request; reported using the
                                    // request's packet index since there is no response to cite.
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for the DP_Configuration message initiated by the tester at packet index " + pdMsg_Dp_Config.ActualGlobalIndex);
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                    //DP_BU_13
                                }
                                else if (RespMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_BUSY)
                                {
                                    // BUSY is treated like NAK: NotTested, with no retry or
                                    // further checks.
                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with Responder_Busy for the DP_Configuration message initiated by the tester at packet index " + RespMsg.ActualGlobalIndex);
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                }
                                else
                                {                                   
                                    // Only an ACK leads to the Attention check. Its Pass can be
                                    // overwritten by the Attention outcome below.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with Responder_ACK for the DP_Configuration at packet index" + RespMsg.ActualGlobalIndex);
                                    //DP_BU_10
                                    ValidateMsgSeq objValidateDp_Attention = new ValidateMsgSeq(VDM_CMD.ATTENTION, VDM_CMD_Type.INITIATOR);
                                    // Uses Get_VDM_Message, not the DP_ALT_ variant used for Enter
                                    // Mode and DP_Status, and bounds the search by the ACK's
                                    // MsgInd instead of a start time.
                                    PDMessage DpAttentionMsg = objTestComm.objHelper.Get_VDM_Message(MsgList, objValidateDp_Attention, SOP_TYPE.SOP, null, RespMsg.MsgInd);
                                    if (DpAttentionMsg != null)
                                    {
                                        // Elapsed time is measured from VBUS reaching 5 V, not
                                        // from the DP_Configure ACK. Example: VBUS at 0.12 s and
                                        // Attention at 1.62 s gives 1.5 s, which is inside the
                                        // window.
                                        double dTimeElapsed = DpAttentionMsg.dStartTime - timeAtVbus5v;
                                        // The 5-unit limit matches the description text below,
                                        // which treats these times as seconds.
                                        if (dTimeElapsed < 5) //DP_BU_12_A
                                        {
                                            PDOElement objPDOElem = new PDOElement();
                                            //Check for HPD State
                                            bool bRead = UsbPDHelper.TryGetHeaderMsgElement(DpAttentionMsg.PdoList[1], PDOEnum.HPD_LEVEL, out objPDOElem);
                                            if (bRead)
                                            {
                                                // HPD level 1 (high) in the Attention passes; any
                                                // other readable level is NotTested.
                                                if (objPDOElem.ParamValue == 1)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                                }
                                                // This description is written only when the HPD
                                                // field was readable; an unreadable field leaves the
                                                // earlier ACK Pass and its text in place.
                                                testObj.TestResultObject.UpdateTestDesc("DUT sent DP_Attention message and HPD_State field set to:" + objPDOElem.ParamValue + " at packet index" + DpAttentionMsg.ActualGlobalIndex);
                                            }
                                        }
                                        else
                                        {
                                            // The Attention arrived, but 5 s or more after VBUS;
                                            // the measured time is included in the description.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                            testObj.TestResultObject.UpdateTestDesc("DP_Attention message indicating that HPD is high is not received within 5s.Exp time:5s Obtained time:" + dTimeElapsed + "s");
                                        }
                                    }
                                    else
                                    {
                                        // No Attention after the DP_Configure ACK is NotTested.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                        testObj.TestResultObject.UpdateTestDesc("DUT did not send DP_Attention message");
                                    }
                                }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestDesc("Tester did not initiate DP_Configuration message");
                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        }
                        // Only the first DP_Configure request in the range is evaluated.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFramework, "DisplayportTestEngine -> TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative " + ex, DebLogIdentifier.None);
            }
        }


        /// <summary>
        /// Checks from the VIF that the product is a DP UFP_D (or both roles) with a qualifying SOP
        /// capability and a non-Source power role. It then measures the lowest
        /// VBUS-to-Source_Capabilities time and re-runs the bring-up five times with that delay
        /// shifted by -20 to +20 ms. Each run queues Discover Identity plus a second VDM and
        /// validates Enter Mode onward. Returns false only when the VIF rules exclude the product;
        /// later outcomes go only to the result object.
        /// </summary>
        public bool TC_10_2_3_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative(TestCaseHelper.TestCaseDetails testObj)
        {
            Boolean bReturn = true;
            try
            {
                USBPD_Rev2.PDValidationHelper objValidateHelper = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type dpDeviceType;
                SOP_DP_Capability eSop_Cablability;
                DPAM_Version dpam_Version;
                // Reads the DP device type, SOP DP capability and DPAM version from the VIF; the
                // first two gate this test.
                objValidateHelper.GetApplicableVIFFields(out dpDeviceType, out eSop_Cablability, out dpam_Version);
                // Device types other than UFP_D or combined UFP_D/DFP_D fail immediately and skip
                // the timing sweep.
                if(dpDeviceType == DP_Alt_Mode_Device_Type.UFP_D || dpDeviceType == DP_Alt_Mode_Device_Type.Both_UFP_D_DFP_D)
                {
                    // Only these two SOP DP capability values allow the test; any other value
                    // fails as not applicable.
                    if(eSop_Cablability == SOP_DP_Capability.UFP_D_CANNOT_be_connected_to_a_DFP_D || eSop_Cablability == SOP_DP_Capability.UFP_D_can_be_connected_to_a_DFP_D)
                    {
                        var DpOptionalContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                        var dictSummary = DpOptionalContent.DisplayPort_Product_Summary;
                        // The port's declared Type-C power role; a pure Source is rejected because
                        // the sweep attaches the tester as a sink-configured controller and
                        // expects Source_Capabilities from the other side.
                        Type_C_Power_SRC? sinkOrSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Source_or_Sink_or_Dual_Role);
                        // Sink and dual-role (and a null value) continue; only an exact Source
                        // match fails.
                        if(sinkOrSrc == Type_C_Power_SRC.Source)
                        {
                            bReturn = false;
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for Device_Power_Source : {0}", sinkOrSrc?.DeclaredName()));
                        }
                        else
                        {
                            bReturn = true;
                        }
                    }
                    else
                    {
                        bReturn = false;
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability : {0}", eSop_Cablability.DeclaredName()));
                    }
                }
                else
                {
                    bReturn = false;
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    // The failure text names the rejected device type.
                    testObj.TestResultObject.UpdateTestDesc(string.Format("DP_Alt_Mode_Device_Type : {0}",dpDeviceType.DeclaredName()));
                }
                // The timing sweep runs only when all VIF checks passed; otherwise the Fail
                // recorded above stands.
                if (bReturn)
                {
                    Int32 StartSrcCapIndex = 0;
                    Double DTimeAtVbus5v = 0.00;
                    // Enables timestamp assertion packets so captured messages carry start times
                    // for the timing comparisons below.
                    objTester.EnableDisable_TimeStampAssertionPacket(true);
                    // Returns the lowest VBUS-to-Source_Capabilities time in seconds, or 0 if none
                    // was measured, and sets StartSrcCapIndex to the capture length after its
                    // rounds.
                    double tLowestTime = ValidateLowestRecordTime(testObj, out StartSrcCapIndex);
                    // Offsets in ms applied around the measured lowest time.
                    int[] DelayValue = { -20, -10, 0, 10, 20 };
                    // A zero result means no measurement succeeded, and the sweep is skipped
                    // entirely.
                    if (tLowestTime > 0)
                    {
                        // Converts seconds to ms; for example 0.035 s becomes 35 ms, so the sweep
                        // uses 15, 25, 35, 45 and 55 ms.
                        tLowestTime *= 1000;
                        for (int cnt = 0; cnt < DelayValue.Length; cnt++)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AppFramework, "BU.2 StartTime : " + DateTime.Now.ToString(), AppFrameWork.DebLogIdentifier.None);
                            // Each round starts with a detach and a fresh sink-normal attach so
                            // every delay value is tested on a new connection.
                            Simulate_PDC_Detach(testObj.TestResultObject.TestName,null,null);
                            Boolean bAttach = this.Simulate_PDC_Attach(new TestCaseHelper.PDTestResult(), SelvaDex.ControllerConfigEnum.CONFIG_SNK_NORMAL);
                            // A failed attach is recorded as NotTested, but the loop does not
                            // stop; the remaining steps of this round still run.
                            if (!bAttach)
                            {
                                testObj.TestResultObject.UpdateTestDesc("PD_Contract Fail, check the protocol capture and re-run");
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                            }
                            // Negative delays are clamped to 0. Example: a lowest time of 12 ms
                            // with offset -20 gives max(0, -8) = 0. The later UInt32 cast drops
                            // any fractional ms.
                            double iDelVal = Math.Max(0, tLowestTime + DelayValue[cnt]);
                            //update delay in ms
                            objTester.ConfigSrcCapDelayAfterVBusON((UInt32)iDelVal, true, true);
                            // Tester communication is switched off while the message group is
                            // assembled and switched back on before ConfigGroupMsgs, so the tester
                            // does not act on a half-built group.
                            objTester.IsTesterCommEn = false;
                            FwMsgGrp objFwMsgGrp = new FwMsgGrp();
                            FwMsgCfg objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                            //DP_ALT_BU_7
                            objTester.ConfigureDpAltModeVDM_DISCOV_ID_INIT(true, true);
                            //Add vdm DiscoverID message in groupMsg
                            objFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                            // The first group entry is the Discover Identity initiator that
                            // ConfigureDpAltModeVDM_DISCOV_ID_INIT places in m_databuffer_PDC.
                            objFwMsgGrp.msgList.Add(objFwMsgCfg);

                            //DP_BU_8_A
                            objFwMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP, false);
                            // The second entry is built from a raw header and a single raw payload
                            // word instead of a helper call.
                            objFwMsgCfg.UpdateHeader(0x105f, 1, 1, false);
                            objFwMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                            objFwMsgGrp.msgList.Add(objFwMsgCfg);
                            // MsgOrdered makes the tester send the group entries in the order they
                            // were added, Discover Identity first.
                            objFwMsgGrp.cfgType = FwMsgCfgType.MsgOrdered;
                            objTester.IsTesterCommEn = true;
                            objTester.ConfigGroupMsgs(objFwMsgGrp, FwMsgGroupCategory.VDM);
                            //Run Pd Contract again
                            objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_SNK_FIX);
                            // Reads the captured packets, allowing the traffic of this round to
                            // arrive before validation.
                            objTestComm.Read_All_Packets_Dynamic_Delay(360,30);
                            // Runs the UFP bring-up procedure checks on the full CC-line capture.
                            m_DpTestEngine.TC_10_1_2_Bring_Up_Procedure_UFP(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                            // The packet at StartSrcCapIndex, the first one captured in this
                            // round, supplies the reference time for the VBUS search.
                            DTimeAtVbus5v = objTestComm.m_StrmSrv.GetCCLineMsg[StartSrcCapIndex].dStartTime;
                            // Finds the clock tick where the VBUS_5V ADC channel reaches 4.75,
                            // searching from that packet's time, and converts it to a time in the
                            // next line.
                            long lVbusIndex = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((Int32)LSADC_Channel.VBUS_5V, DTimeAtVbus5v, 0, 4.75);                           
                            double timeAtVbus5v = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lVbusIndex);
                            // Enter Mode validation starts at this round's first packet, so
                            // earlier rounds' Enter Mode messages are not re-graded.
                            ValidateEnterMode(testObj, objTestComm.m_StrmSrv.GetCCLineMsg, timeAtVbus5v, StartSrcCapIndex);
                            // Moves the start index to the current end of the capture, so the next
                            // round only looks at packets it produces itself.
                            StartSrcCapIndex = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AppFramework, "BU.2 StopTime : " + DateTime.Now.ToString(), AppFrameWork.DebLogIdentifier.None);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFramework, "DPAltModeFactory -->> TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative " + ex, DebLogIdentifier.None);
            }
            finally
            {
                objTestComm.Stop_Service(testObj.DisplayName);
            }
            return bReturn;
        }

        /// <summary>
        /// Runs 15 UFP bring-ups with Source_Capabilities delays of 10 to 150 ms. For each, it
        /// measures the time from VBUS reaching 4.75 V on VBUS_5V to the first Source_Capabilities
        /// that is directly followed by PS_RDY, and returns the smallest of these times in seconds.
        /// iMsgIndxCunt receives the capture length after the final round so the caller can start
        /// past these packets.
        /// </summary>
        double ValidateLowestRecordTime(TestCaseHelper.TestCaseDetails testObj,out Int32 iMsgIndxCunt)
        {
            // Both outputs start at 0, so the caller gets 0 if an exception stops the method
            // early.
            iMsgIndxCunt = 0;
            double tLowestTime = 0;
            try
            {
                //Transact through the logged CC line packet, and Check for DP Capability
                List<double> lstTimeRecord = new List<double>();

                // Starts at -1 so the check below can tell whether a measured value was assigned.
                double tVBUSMinus = -1;
                PDMessage SrcCapMsg = null;
                int iIndex = 0;
                // Exactly 15 rounds, with i running from 1 to 15.
                for (uint i = 1; i <= 15; i++)
                {
                    TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject,null,true);
                    // Delay grows 10 ms per round: 10, 20, … 150 ms. It is configured after the
                    // round's bring-up has already run.
                    uint uiDelayVal = 10 * i;
                    objTester.ConfigSrcCapDelayAfterVBusON(uiDelayVal, true, true);
                    // The packet at iIndex, the first packet not yet matched, is the reference
                    // time for the VBUS threshold search.
                    var timeAtVbus5v = objTestComm.m_StrmSrv.GetCCLineMsg[iIndex].dStartTime;
                    long lVbusIndex = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((Int32)LSADC_Channel.VBUS_5V, timeAtVbus5v, 0, 4.75);                   
                    double TimeAtVBUSPositive = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lVbusIndex);
                    // Scans forward from iIndex for a Source_Capabilities; one not followed by
                    // PS_RDY is skipped and scanning continues.
                    for (int MsgIndxStart = iIndex; MsgIndxStart < objTestComm.m_StrmSrv.GetCCLineMsg.Count; MsgIndxStart++)
                    {
                        //find Sourcecapbilities normal PD message from controller.
                        if (objTestComm.m_StrmSrv.GetCCLineMsg[MsgIndxStart].msgType == MsgType.SourceCapabilities)
                        {
                            SrcCapMsg = objTestComm.m_StrmSrv.GetCCLineMsg[MsgIndxStart];
                            if (SrcCapMsg != null)
                            {
                                // The bounds check yields null for a Source_Capabilities that is
                                // the last captured packet, so that packet is never counted.
                                PDMessage msgRespmessage = (MsgIndxStart + 1 < objTestComm.m_StrmSrv.GetCCLineMsg.Count) ? objTestComm.m_StrmSrv.GetCCLineMsg[MsgIndxStart + 1] : null;
                                if (msgRespmessage != null && msgRespmessage.msgType == MsgType.PSRDY)
                                {

                                    double dStatrtTime = SrcCapMsg.dStartTime;
                                    // A non-positive VBUS time skips measurement and description,
                                    // but the index still advances past this pair.
                                    if (TimeAtVBUSPositive > 0)
                                    {
                                        // Positive when Source_Capabilities follows VBUS. Example:
                                        // Source_Capabilities at 0.245 s and VBUS at 0.210 s gives
                                        // 0.035 s.
                                        tVBUSMinus = dStatrtTime - TimeAtVBUSPositive;
                                        // Only an exact -1 result is treated as a missing
                                        // measurement; every other value, including negatives, is
                                        // recorded as a pass.
                                        if (tVBUSMinus != -1)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            lstTimeRecord.Add(tVBUSMinus);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                        }
                                        testObj.TestResultObject.UpdateTestDesc("[" + testObj.TestResultObject.TestResult.DeclaredName() + "]: Tester sent " + SrcCapMsg.msgType.DeclaredName() + " after " + tVBUSMinus.ToString("0.####") + " s and time at VBUS5V: " + TimeAtVBUSPositive.ToString("0.####") + "s and SrcCap starttime: " + dStatrtTime.ToString("0.####") + "s, while testing with " + uiDelayVal + " ms Time delay at packet Index " + SrcCapMsg.ActualGlobalIndex);
                                    }
                                    // After a matched pair, the next round starts scanning at the
                                    // current end of the capture. If no pair is found, iIndex
                                    // stays put and the next round rescans from the same point.
                                    iIndex = objTestComm.m_StrmSrv.GetCCLineMsg.Count;

                                    break;
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("Tester initiated SourceCap message not found");
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            }
                        }
                    }
                    // Updated after every round, so the caller receives the capture length after
                    // round 15.
                    iMsgIndxCunt = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                }
                // Ascending sort puts the lowest time first. If no round produced a record,
                // indexing element 0 throws ArgumentOutOfRangeException, which is caught below and
                // leaves the result at 0.
                lstTimeRecord.Sort();
                tLowestTime = lstTimeRecord[0];
                //Update lowest Time record
                testObj.TestResultObject.UpdateTestDesc("Lowest  Time delay is" + tLowestTime.ToString("0.####"));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFramework, "DPAltModeFactory -->> TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative " + ex, DebLogIdentifier.None);
            }
            // Returns seconds; 0 tells TC_10_2_3 to skip the delay sweep.
            return tLowestTime;
        }

    }
}
