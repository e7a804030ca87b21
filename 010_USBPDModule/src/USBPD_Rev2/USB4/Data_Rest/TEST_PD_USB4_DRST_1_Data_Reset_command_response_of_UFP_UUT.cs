/*
 * Checks how a UFP device under test handles a Data_Reset request, once per entry in the
 * supported-mode dictionary, using the port A capture. For each entry, Validate builds the
 * condition's AMS and message windows and registers a data-role ignore entry. It then creates
 * three child results: the Data_Reset response (#1), Data_Reset_Complete (#4) and the data role
 * (#5). ValidateDataResetMessage_S1_S4 walks the request, then the Accept or Reject chosen by the
 * USB4 VIF status, the GoodCRC, the Data_Reset_Complete and a Vconn reading from
 * ValidateUFPVconnVoltage. Its true return gates ValidateGetSinkCap_S5, which is otherwise
 * skipped. PreConfigure must run first so the helper holds the VIF status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.USB4.Data_Rest
{
    class TEST_PD_USB4_DRST_1_Data_Reset_command_response_of_UFP_UUT : USBPD_2_TestCase
    {
        /// <summary>
        /// Test sequence and register levels
        /// </summary>
        //Test Criteria
        USB4_Helper uSB4_Helper;

        //Test properties
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }
        #region Constructor

        public TEST_PD_USB4_DRST_1_Data_Reset_command_response_of_UFP_UUT(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }
        #endregion
        #region  Overridden Methods

        /// <summary>
        /// This function will combined with after message group function-
        /// only for use case of test case to finding message seq & constructing message sequence
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool functionReturnStatus = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return functionReturnStatus;
        }

        public override bool PreConfigure()
        {
            bool functionReturnStatus = false;
            try
            {
                // If ReadVIFData throws, the base pre-configuration never runs and false is
                // returned. USB4_VIF_Status, used in the S1-S4 check, is read from this helper.
                uSB4_Helper.ReadVIFData();
                functionReturnStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return functionReturnStatus;
        }

        public override bool Configure()
        {
            bool functionReturnStatus = false;
            try
            {
                functionReturnStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return functionReturnStatus;
        }

        /// <summary>
        /// This function is used to only declare the message/element stuff - use base class structure by 
        /// using the predefined methods
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            PDTestResult functionReturnStatus = new PDTestResult($"Verify UFP {OriginType.UUT.DeclaredName()} response for {MsgType.Data_reset.DeclaredName()} command", "");
            try
            {

                // The base validation result is discarded; the returned parent holds only the
                // per-condition results.
                base.Validate();
                // Declared outside the loop but created anew in each iteration, so every condition
                // gets its own three results.
                PDTestResult dataResetCommandTestResult = null;
                PDTestResult dataRstCmpltRespTestResult = null;
                PDTestResult dataRoleTestResult = null;

                //PD revision specific handling
                List<AtomicMessageSequence> ObjLstStreamerAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> DictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> capture_msg_Ale = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Entries are read by index 0 to Count-1, so the dictionary keys must run from 0
                // without gaps. A missing key throws and is logged, and the iterations already
                // added are still returned.
                for (int strmItemIndex = 0; strmItemIndex < DictPDModeIndex.Count; strmItemIndex++)
                {
                    PDTestResult iterationResult = new PDTestResult("PD3 Mode", "");
                    // The "PD3 Mode" label is replaced by the declared name of the entry's
                    // test-condition enum.
                    iterationResult.TestName = DictPDModeIndex[strmItemIndex].TestCondition.DeclaredName();
                    iterationResult.SetTestResultUpdatePriority(TestValidationPriority.High);

                    //Stream Position
                    int iSPAmsList = -1;
                    int iStAmsList = -1;
                    // AMS start and stop for this condition are computed here, and capture start
                    // and stop on the next call. Both pairs go into CurrentIterationDetails for
                    // every search below.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(strmItemIndex, out iSPAmsList, out iStAmsList, ObjLstStreamerAMS);

                    //PD Positions
                    int stPdStmIndx, spPdStmIndx;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(strmItemIndex, out stPdStmIndx, out spPdStmIndx, capture_msg_Ale);
                    // we need to use 2 start/stop ams index for used by multiple amss and 2 for its respective capture index based on user's capture message range
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(capture_msg_Ale, stPdStmIndx, spPdStmIndx, ObjLstStreamerAMS, iSPAmsList, iStAmsList);

                    //PD version specific handling
                    dataResetCommandTestResult = new PDTestResult($"{MsgType.Data_reset.DeclaredName()} command response check", "TEST.PD.USB4.DRST.1#1");
                    dataRstCmpltRespTestResult = new PDTestResult($"{MsgType.Data_Reset_Complete.DeclaredName()} response check", "TEST.PD.USB4.DRST.1#4");
                    dataRoleTestResult = new PDTestResult("Data role check", "TEST.PD.USB4.DRST.1#5");
                    // Added to the shared ignore list on each pass of the loop, before any check
                    // for this condition runs.
                    ComValIgnMod newIgnMod = new ComValIgnMod(
                                index: -1,
                                isAMS: true, //NOTE: By default is set as 'true'. Change it to 'false' if the case being true requires that all the messages be received and not just any
                                commonCheck: CommonValTypeEn.PDPORT_LOCATION_DATAROLE,
                                ignElements: null,
                                skipAMS: AMSName.Data_Reset,
                                skipMsg: MsgType.Unknown,
                                vdmCmd: VDM_CMD.Enter_USB,
                                vdmCmdTy: VDM_CMD_Type.RESPONDER_NAK
                                );
                    m_ObjPD2Helper.IgnoreList.Add(newIgnMod);

                    // A true return means the Accept to Data_Reset was found. Only then does the
                    // data-role check run; otherwise #5 is marked Skip.
                    bool blnRsult = ValidateDataResetMessage_S1_S4(objCurrentIterationDetail, dataResetCommandTestResult, dataRstCmpltRespTestResult);
                    if (blnRsult)
                    {
                        ValidateGetSinkCap_S5(dataRoleTestResult, objCurrentIterationDetail);
                    }
                    else
                    {
                        dataRoleTestResult.UpdateTestResult(TestResult.Skip);
                    }

                    // The three children are attached in a fixed order, #1, #4, #5, before the
                    // iteration joins the parent.
                    m_ObjPD2Helper.addTestCases(iterationResult, new PDTestResult[] { dataResetCommandTestResult, dataRstCmpltRespTestResult, dataRoleTestResult });// Add the subsequent results to parent results node
                    functionReturnStatus.AddTest(iterationResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return functionReturnStatus;
        }

        /// <summary>
        /// Returns true as soon as step 2 finds the Accept with the VIF status Enabled. Later steps
        /// only update the #1 and #4 results, not the return value. Every other path, including an
        /// exception, returns false.
        /// </summary>
        private bool ValidateDataResetMessage_S1_S4(CurrentIterationDetails objCurrentIterationDetail, PDTestResult dataResetCommandTestResult, PDTestResult dataRstCmpltRespTestResult)
        {
            var blnRsult = false;
            try
            {
                int checkID = 1;
                int actualMsgIndex = 0;
                int NoOfTryNAK = 0;
                bool ifAms = false;
                // Check #1 searches the condition window for the sequence recorded under
                // PD_UFP_EntryVDOResponse_PD3. If none is found, #1 is Incomplete and #4 is left
                // untouched here.
                AtomicMessageSequence amsData = m_ObjPD2Helper.FindAMSForCheckID(dataResetCommandTestResult, checkID, objCurrentIterationDetail, out actualMsgIndex, out NoOfTryNAK, amsName: AMSName.PD_UFP_EntryVDOResponse_PD3);

                if (amsData != null)
                {
                    //Step 1
                    var objValMsg1 = new ValidateMsgSeq(MsgType.Data_reset, true, 0);
                    PDMessage ObjPdMsg;
                    // Element 0 must be the Data_reset request; if it is missing, #4 is marked
                    // Skip.
                    ifAms = m_ObjPD2Helper.IsAMSElementPresentCheck(amsData, 0, dataResetCommandTestResult, objValMsg1, out ObjPdMsg);

                    if (ifAms)
                    {
                        // Branches on the USB4 VIF status: Enabled expects Accept at element 1,
                        // Disabled expects Reject, and any other status fails #1 outright.
                        if (uSB4_Helper.USB4_VIF_Status == Status.Enabled)
                        {
                            //Step 2
                            var objValMsg1_s2 = new ValidateMsgSeq(MsgType.Accept, false, 0);
                            PDMessage ObjPdMsgAccpt;
                            ifAms = m_ObjPD2Helper.IsAMSElementPresentCheck(amsData, 1, dataResetCommandTestResult, objValMsg1_s2, out ObjPdMsgAccpt);

                            if (ifAms)
                            {
                                blnRsult = true;
                                //GoodCRC for Accept
                                bool bRetAck = false; int iTotScoidx = -1; PDMessage ObjGooCRCAckRsp = null;
                                double voltageValue = 0;
                                // Looks up the GoodCRC that answers the Accept, using the Accept's
                                // message type and global index in the capture.
                                ObjGooCRCAckRsp = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, ObjPdMsgAccpt.msgType, ObjPdMsgAccpt.ActualGlobalIndex, false, out iTotScoidx, out bRetAck);

                                if (ObjGooCRCAckRsp != null && ObjGooCRCAckRsp.msgType == MsgType.GoodCRC)
                                {
                                    //Step 3
                                    var objValMsg1_s3 = new ValidateMsgSeq(MsgType.Data_Reset_Complete, true, 0);
                                    PDMessage ObjPDDataCMptDS;
                                    // Data_Reset_Complete is expected as the last element of the
                                    // sequence, whatever the sequence's length.
                                    ifAms = m_ObjPD2Helper.IsAMSElementPresentCheck(amsData, amsData.ExpAMS.AmsElement.Count - 1, dataRstCmpltRespTestResult, objValMsg1_s3, out ObjPDDataCMptDS);

                                    if (ifAms)
                                    {
                                        //Step 4
                                        var blnRsult3 = uSB4_Helper.ValidateDataResetCompleteCommand(objCurrentIterationDetail.msgList, ObjPDDataCMptDS, dataRstCmpltRespTestResult, checkID, out ObjGooCRCAckRsp);

                                        // ValidateDataResetCompleteCommand reuses ObjGooCRCAckRsp
                                        // as its out parameter. The Vconn check therefore starts
                                        // from the GoodCRC of Data_Reset_Complete, not from the
                                        // GoodCRC of the Accept.
                                        if (blnRsult3)
                                        {
                                            ValidateUFPVconnVoltage(ObjGooCRCAckRsp, dataRstCmpltRespTestResult, ref voltageValue);
                                        }
                                    }

                                }
                                else
                                {

                                    // Without a GoodCRC to the Accept, #1 gets this description
                                    // and #4 is Incomplete. The return stays true, since it was
                                    // set when the Accept was found.
                                    dataResetCommandTestResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} for {2} at protocol index {3}",
                                                                                                                                    OriginType.Tester.DeclaredName(),
                                                                                                                                    MsgType.GoodCRC.DeclaredName(),
                                                                                                                                    ObjPdMsgAccpt.msgType.DeclaredName(),
                                                                                                                                    ObjPdMsgAccpt.ActualGlobalIndex)
                                                                                                                                    );
                                    dataRstCmpltRespTestResult.UpdateTestResult(TestResult.Incomplete);

                                }

                            }
                            else
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Skip, dataRstCmpltRespTestResult);
                            }

                        }
                        else if (uSB4_Helper.USB4_VIF_Status == Status.Disabled)
                        {
                            //Step 2
                            var objValMsg1_s2 = new ValidateMsgSeq(MsgType.Reject, false, 0);
                            PDMessage ObjPdMsgAccpt;
                            // The result of the Reject lookup is not read. #4 is skipped and the
                            // method returns false either way, so #5 is skipped as well.
                            m_ObjPD2Helper.IsAMSElementPresentCheck(amsData, 1, dataResetCommandTestResult, objValMsg1_s2, out ObjPdMsgAccpt);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Skip, dataRstCmpltRespTestResult);
                        }
                        else
                        {
                            // A VIF status that is neither Enabled nor Disabled fails #1 and names
                            // the status in the description.
                            dataResetCommandTestResult.UpdateTestResult(TestResult.Fail);
                            dataResetCommandTestResult.UpdateTestDesc($"VIF field {USB_PD_Module_C2_Enums.USB4_VIF_U4.DeclaredName()} is set to {uSB4_Helper.USB4_VIF_Status.DeclaredName()}");
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Skip, dataRstCmpltRespTestResult);
                        }

                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Skip, dataRstCmpltRespTestResult);
                    }
                }
                else
                {
                    dataResetCommandTestResult.UpdateTestDesc($"Check the {AMSName.PD_Validation.DeclaredName()} AMS and check ID {checkID}");
                    dataResetCommandTestResult.UpdateTestResult(TestResult.Incomplete);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return blnRsult;
        }

        /// <summary>
        /// Averages the Vconn channel of the active CC line from the GoodCRC's start time and
        /// judges #4 on that average. voltageValue is passed by ref, so the caller's variable
        /// receives the reading.
        /// </summary>
        private void ValidateUFPVconnVoltage(PDMessage goodCRC, PDTestResult asser4TestResult, ref double voltageValue)
        {
            try
            {
                // CC 1 reads Vconn1 and CC 2 reads Vconn2. Any other value only logs the method
                // name and CC number and leaves voltageValue as passed in. The caller passes 0,
                // which then passes the range test below.
                int ActiveCC = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                if (ActiveCC == 1)
                {
                    // The channel, the GoodCRC's start time and
                    // PDSpecLimits.tVconnReapplied_Max_Sec are handed to the real-time data
                    // manager's average.
                    voltageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vconn1, goodCRC.dStartTime, PDSpecLimits.tVconnReapplied_Max_Sec, true);

                    asser4TestResult.UpdateTestDesc(string.Format("Vconn voltage at {0} is {1}v. PD message index {2} ",
                                                                                    LSADC_Channel.Vconn1.DeclaredName(), voltageValue,
                                                                                    goodCRC.ActualGlobalIndex));
                }
                else if (ActiveCC == 2)
                {
                    voltageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vconn2, goodCRC.dStartTime, PDSpecLimits.tVconnReapplied_Max_Sec, true);

                    asser4TestResult.UpdateTestDesc(string.Format("Vconn voltage at {0} is {1}v. PD message index {2} ",
                                                                                    LSADC_Channel.Vconn2.DeclaredName(), voltageValue,
                                                                                    goodCRC.ActualGlobalIndex));

                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, MethodBase.GetCurrentMethod().Name + ActiveCC.ToString());
                }


                // Passes only from 0 up to and including vVCONNValid_Min. A negative average, e.g.
                // -0.1, or anything above that limit fails #4.
                if (voltageValue >= 0 && voltageValue <= PDSpecLimits.vVCONNValid_Min)
                {
                    asser4TestResult.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    asser4TestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Check #5 searches the same sequence name with check ID 5 for a Get_Sink_Cap at element
        /// 0. It then has the helper validate the data role against a UFP port under test.
        /// </summary>
        private void ValidateGetSinkCap_S5(PDTestResult dataRoleTestResult, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                int checkID = 5;
                int actualMsgIndex = 0;
                int NoOfTryNAK = 0;
                bool ifAms = false;
                AtomicMessageSequence amsData = m_ObjPD2Helper.FindAMSForCheckID(dataRoleTestResult, checkID, objCurentIterationDetail, out actualMsgIndex, out NoOfTryNAK, amsName: AMSName.PD_UFP_EntryVDOResponse_PD3);

                if (amsData != null)
                {
                    var objValMsg1_s5 = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0);
                    PDMessage ObjPdMsg;
                    ifAms = m_ObjPD2Helper.IsAMSElementPresentCheck(amsData, 0, dataRoleTestResult, objValMsg1_s5, out ObjPdMsg);

                    // With no Get_Sink_Cap at element 0, this method sets nothing further on #5.
                    if (ifAms)
                    {
                        uSB4_Helper.ValidateDataRole(objCurentIterationDetail.msgList, ObjPdMsg, dataRoleTestResult, PD_PORT_Type.UUT_UFP_PORT);
                    }
                }
                else
                {
                    // No sequence found for check ID 5 makes #5 Incomplete.
                    dataRoleTestResult.UpdateTestDesc($"Check the {AMSName.Get_Sink_Cap.DeclaredName()} AMS and check ID {checkID}");
                    dataRoleTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; #5 keeps whatever state it had reached.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
