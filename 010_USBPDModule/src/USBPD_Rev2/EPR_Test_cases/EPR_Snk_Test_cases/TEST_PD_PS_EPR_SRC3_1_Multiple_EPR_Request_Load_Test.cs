/*
 * Runs an EPR source power test. For each supported PD mode it checks that a run of tester-sent
 * EPR_Request messages is each answered with Accept, or Wait and then a retried Accept, then
 * PS_RDY and the matching GoodCRCs, and that VBUS moves and settles around each transition. The
 * constructor turns on VBUS sensing. PreConfigure continues only when the VIF reports EPR support.
 * Configure queues the test-init command before the base configuration runs. Validate walks each
 * mode's window of AMS and packets and files fourteen check results per mode under one sub-result.
 * The field m_CurrentPDModeIndex is written by Validate and read by GetAccept_PSRdyPDMsg, so that
 * method must run inside the Validate loop.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;
using USBPDSignal = AppFrameWork.LSADC_Channel;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// Test case built on USBPD_2_TestCase. It overrides the pre-configure, configure,
    /// message-group and validate steps, and adds private helpers that Validate calls for each
    /// EPR_Request it finds in the captured traffic.
    /// </summary>
    class TEST_PD_PS_EPR_SRC3_1_Multiple_EPR_Request_Load_Test : USBPD_2_TestCase
    {
        /// <summary>
        /// Runs this test case at USB PD revision 3 instead of the base default.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; } = SupportedPDMode.USB_PD_REV3;
        /// <summary>
        /// Position in the mode list that Validate is working on. It is set at the top of each mode
        /// pass so that GetAccept_PSRdyPDMsg looks up the same AMS window without taking it as a
        /// parameter.
        /// </summary>
        private int m_CurrentPDModeIndex = 0;
        /// <summary>
        /// Sets IsFWImple and enables VBUS sensing at construction, before any configuration step
        /// runs. Later checks read VBUS averages from the real-time data manager.
        /// </summary>
        public TEST_PD_PS_EPR_SRC3_1_Multiple_EPR_Request_Load_Test(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            IsFWImple = true;
            ModuleHelper.EnableVbusSenseForPowerTestCases();
        }

        /// <summary>
        /// Returns false without calling base.PreConfigure when CheckEPRSupportField_VIF rejects
        /// the VIF. In that case the sampling ratio is also left unchanged. Any exception is logged
        /// and the method returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool blRetVal = false;
            try
            {
                if (m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true))
                {
                    blRetVal = base.PreConfigure();
                    // Assigned after base.PreConfigure, so if the base also sets SubSamplingRatio,
                    // this value is the one that stays.
                    m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(6, false, 100);

                }
            }
            catch (Exception e1)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }
            return blRetVal;
        }
        /// <summary>
        /// Builds the after-PDC message group first and then runs base.Configure. The returned flag
        /// reflects only base.Configure; whatever ConstructAfterPDCMessageGroup returns is not
        /// checked here.
        /// </summary>
        public override bool Configure()
        {
            bool blRetVal = false;

            try
            {
                ConstructAfterPDCMessageGroup();
                blRetVal = base.Configure();
            }
            catch (Exception e1)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }

            return blRetVal;
        }
        /// <summary>
        /// Maps TEST_ID_152 through SetTestId for this case's enum and queues the resulting
        /// test-init command in the PHY-test group, along with the captive-cable setting. Returns
        /// true only when both calls finish without throwing; otherwise it logs and returns false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool blRetVal = false;
            try
            {
                int testid = m_ObjPD2Helper.SetTestId((int)PD_TEST_ID.TEST_ID_152, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testid, m_ObjPD2Helper.IscaptiveCable.Value, true);
                blRetVal = true;
            }
            catch (Exception e1)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }
            return blRetVal;
        }

        /// <summary>
        /// Records one "Expected Transitions" sub-result under ObjTestCase. It counts the EPR PDOs
        /// in the source capabilities whose maximum voltage and maximum current are both non-zero,
        /// and expects nine EPR_Request transitions per such PDO. It then compares that expectation
        /// with the count that PrimaryCheck reported. The sub-result is added after the try/catch,
        /// so it is still attached when an exception stops the checks partway.
        /// </summary>
        private void Possible_EPR_Request_Transitions(PDMessage EPRSrcCapMsg, PDTestResult ObjTestCase, int obtainedEPRReqTransCount, CurrentIterationDetails objCurrentIterationDetail)
        {
            PDTestResult objSubTestResult = new PDTestResult("Expected Transitions", "");
            try
            {
                List<PDOData> actualEPRPDO = new List<PDOData>();

                // Only entries from position 8 onward are collected, so a source capabilities list
                // with 7 or fewer PDOs leaves this list empty and the method records Pass.
                for (int k = 7; k < EPRSrcCapMsg.PdoList.Count; k++)
                {
                    actualEPRPDO.Add(EPRSrcCapMsg.PdoList[k]);
                }
                if (actualEPRPDO != null && actualEPRPDO.Count > 0)
                {
                    if (actualEPRPDO.Count > 0)
                    {
                        // Only PDOs with both MaxVoltage and MaxCurrent non-zero are counted. Any
                        // other entry in the EPR range adds nothing to the expected count.
                        List<PDOData> validPDO = actualEPRPDO.FindAll(x => x.GetPDOElement(PDOEnum.MaxVoltage, "").DecValue != 0 && x.GetPDOElement(PDOEnum.MaxCurrent, "").DecValue != 0);
                        if (validPDO != null)
                        {
                            if (validPDO.Count > 0)
                            {
                                // Nine transitions per valid PDO. For example, 2 valid EPR PDOs
                                // give 18 and 3 give 27. The sequence check that follows writes
                                // its own findings into objSubTestResult through
                                // UpdateInComplete_Seq.
                                int expEPRReqTransCount = validPDO.Count * 9;
                                //Checks the EPR_Request Sequence is properly transmitted and received
                                bool blIsEprReqSeqTransmitted = CheckEprRequestSequence(objSubTestResult, objCurrentIterationDetail);

                                #region Counts check
                                // An exact match passes. On a mismatch the result is set to
                                // Incomplete only when the sequence check returned false. When
                                // that check returned true, the mismatch leaves whatever the
                                // sequence check already recorded.
                                if (expEPRReqTransCount == obtainedEPRReqTransCount)
                                {
                                    objSubTestResult.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    if (!blIsEprReqSeqTransmitted)
                                    {
                                        objSubTestResult.UpdateTestResult(TestResult.Incomplete);
                                        objSubTestResult.UpdateTestDesc(string.Format("Check the transferred {0} count, Expected count is {1} and obtained count is {2}", MsgType.EPR_Request.DeclaredName(), expEPRReqTransCount, obtainedEPRReqTransCount));
                                    }
                                }
                                #endregion Counts check

                                // Exit Structured VDMs are counted over the whole port A message
                                // list, not only the current mode's window, and are compared with
                                // the same expected transition count.
                                List<PDMessage> trasnferredMsg = new List<PDMessage>();
                                trasnferredMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.msgType == MsgType.Structured_VDM && x.msgTypeSec == MsgTypeSec.Exit);
                                // Runs only when the sequence check found nothing. For example,
                                // with 18 expected and 15 Exit VDMs captured, the result becomes
                                // Incomplete and the description shows both counts. With 18 or
                                // more captured, nothing changes here.
                                if (blIsEprReqSeqTransmitted == false)
                                {
                                    if (trasnferredMsg.Count < expEPRReqTransCount)
                                    {
                                        objSubTestResult.UpdateTestResult(TestResult.Incomplete);
                                        objSubTestResult.UpdateTestDesc(string.Format("Check the transferred Testers {0} packets and confirm the failure, Expected count is {1} but obtained count is {2}", MsgTypeSec.Exit.DeclaredName(), expEPRReqTransCount, trasnferredMsg.Count));
                                    }
                                }

                            }
                            else
                            {
                                // With no valid EPR PDO there is nothing to count, so the
                                // sub-result passes and the count is written to the CLI debug log.
                                objSubTestResult.UpdateTestResult(TestResult.Pass);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CLI, string.Format("Possible_EPR_Request_Transitions -->> validPDO.Count {0}", validPDO.Count));
                            }
                        }
                        else
                        {
                            objSubTestResult.UpdateTestResult(TestResult.Pass);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CLI, "Possible_EPR_Request_Transitions -->> validPDO = null");
                        }
                    }
                    else
                    {
                        // This and the branches around it mark the sub-result Pass and log why no
                        // counting was done.
                        objSubTestResult.UpdateTestResult(TestResult.Pass);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CLI, string.Format("Possible_EPR_Request_Transitions -->> actualEPRPDO.Count {0}", actualEPRPDO.Count));
                    }
                }
                else
                {
                    objSubTestResult.UpdateTestResult(TestResult.Pass);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CLI, "Possible_EPR_Request_Transitions -->> actualEPRPDO = null");
                }
            }
            catch (Exception e1)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }
            // Attached to the caller's primary check, which is why its outcome appears under
            // "Primary Check" for the mode.
            ObjTestCase.AddTest(objSubTestResult);
        }

        /// <summary>
        /// Raises the packet wait limits and registers an ignore rule for initiator EPR_Mode VDMs,
        /// keyed on EPRMode_Action and MaxCurrent, before base.Validate runs. It then builds a
        /// fresh set of checks for each supported PD mode. In each mode it gates on EPR Mode
        /// Capable, then on EPR Mode Enter, then on the last source capabilities, and then steps
        /// through every EPR_Request AMS inside that mode's AMS window.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Both wait values are set to 400 before base.Validate, so they are in force while the
            // base collects and reads packets.
            m_ObjConfHelp.MaxPktWaitTimeOut = 400;
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;

            List<PDOEnum> EPRModeDataList = new List<PDOEnum>();
            EPRModeDataList.Add(PDOEnum.EPRMode_Action);
            EPRModeDataList.Add(PDOEnum.MaxCurrent);
            ComValIgnMod exitVDM = new ComValIgnMod(-1, false, CommonValTypeEn.EqMsgTypeSec, false, EPRModeDataList, true, AMSName.EPR_Mode, MsgType.EPR_Mode, VDM_CMD.EPR_Mode, VDM_CMD_Type.INITIATOR);
            // The entry must be in IgnoreList before base.Validate runs, because that is the call
            // it is meant to affect.
            m_ObjPD2Helper.IgnoreList.Add(exitVDM);
            //-----------------calling base class validate

            base.Validate();
            // The overall result starts as Pass, and one child sub-result is added per PD mode.
            PDTestResult objTestCase = new PDTestResult(nameof(TEST_PD_PS_EPR_SRC3_1_Multiple_EPR_Request_Load_Test), "");
            try
            {
                objTestCase.UpdateTestResult(TestResult.Pass);
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The mode dictionary is flattened to a list so it can be walked by position. That
                // position is also what GetAMSStSpInd and GetAssertionPacketStSpInd receive.
                List<KeyValuePair<int, PDModeDetails>> m_PDModes_Details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList<KeyValuePair<int, PDModeDetails>>();
                int stAMSIndex = 0;
                int spAMSIndex = 0;
                PD_Spec_Revision tstiterRev = PD_Spec_Revision.REV3_0;
                for (int pdmodeindex = 0; pdmodeindex < m_PDModes_Details.Count; pdmodeindex++) //Iterates based upon the contracta available
                {
                    PDTestResult SubTestResult = new PDTestResult(TestValidationPriority.Primary);
                    // Each mode's sub-result is named after the mode's test condition so the
                    // per-mode results can be told apart.
                    SubTestResult.TestName = m_PDModes_Details[pdmodeindex].Value.TestConditionName;
                    stAMSIndex = -1;
                    spAMSIndex = -1;
                    tstiterRev = m_PDModes_Details[pdmodeindex].Value.rev;
                    // Must be set before GetAccept_PSRdyPDMsg is called for this mode, because
                    // that method reads this field to find the AMS stop index for its Wait retry
                    // search.
                    m_CurrentPDModeIndex = pdmodeindex;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdmodeindex, out stAMSIndex, out spAMSIndex, amsList); //Gets the positon of AMS for particular rev_contracta mode in the entire AMS_Seq.
                    List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int stAssertionIndex = 0;
                    int spAssertionIndex = 0;
                    // Gives the start and stop positions of this mode's packets in the total
                    // message list. They are stored together with the AMS window in
                    // CurrentIterationDetails.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdmodeindex, out stAssertionIndex, out spAssertionIndex, totalMsgList);
                    // A fresh set of fourteen results is created for each mode. Every one is
                    // attached at the end of the pass, so any check not set on a given path is
                    // reported in its initial state.
                    PDTestResult objPrimaryCheck = new PDTestResult("Primary Check", "TEST.PD.PS.EPR.SRC3.1");
                    PDTestResult objCheck1 = new PDTestResult("EPR Mode Capable field check", "TEST.PD.PS.EPR.SRC3.1#1");
                    PDTestResult objCheck2 = new PDTestResult("EPR Mode Enter message check", "TEST.PD.PS.EPR.SRC3.1#2");
                    PDTestResult objCheck3 = new PDTestResult("Transition involves a current decrease", "TEST.PD.PS.EPR.SRC3.1#3");
                    PDTestResult objCheck4 = new PDTestResult("Transition involves a current increase", "TEST.PD.PS.EPR.SRC3.1#4");
                    PDTestResult objCheck5 = new PDTestResult("Vbus transition", "TEST.PD.PS.EPR.SRC3.1#5");
                    PDTestResult objCheck6 = new PDTestResult("Vbus transition", "TEST.PD.PS.EPR.SRC3.1#6");
                    PDTestResult objCheck7 = new PDTestResult("Tester checks VBUS voltage remains within vSrcValid", "TEST.PD.PS.EPR.SRC3.1#7");
                    PDTestResult objCheck8 = new PDTestResult("Tester checks that the VBUS voltage remains within vSrcNew", "TEST.PD.PS.EPR.SRC3.1#8");
                    PDTestResult objCheck9 = new PDTestResult("UUT does not send PS_RDY before VBUS is within vSrcNew or vAvsNew", "TEST.PD.PS.EPR.SRC3.1#9");
                    PDTestResult objCheck10 = new PDTestResult("Tester checks that the VBUS voltage remains within vSrcNew or vAvsNew", "TEST.PD.PS.EPR.SRC3.1#10");
                    PDTestResult objCheck11 = new PDTestResult("Check Accept", "TEST.PD.PS.EPR.SRC3.1#11");
                    PDTestResult objCheck12 = new PDTestResult("Check PsRdy", "TEST.PD.PS.EPR.SRC3.1#12");
                    PDTestResult objCheck13 = new PDTestResult("Wait Response", "TEST.PD.PS.EPR.SRC3.1#13");

                    // Bundles the packet and AMS windows so CheckEprRequestSequence and the
                    // state-transition helper can work within this mode's bounds.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMsgList, stAssertionIndex, spAssertionIndex, amsList, stAMSIndex, spAMSIndex);
                    // Passed by ref to PrimaryCheck, whose return value is the obtained
                    // EPR_Request transition count used by the counts check.
                    bool blObtainedEPRReqTransCount = false;
                    //Gets the count of RequestEPR obtained from the currentContractaIteration.
                    int obtainedEPRReqTransCount = objEPRPwrHelper.PrimaryCheck(spAMSIndex, totalMsgList, stAMSIndex, spAssertionIndex, objPrimaryCheck, ref blObtainedEPRReqTransCount);
                    // Number of EPR_Request AMS found in this mode. It stays zero only if the
                    // first search finds nothing, and that case alone triggers the
                    // incomplete-sequence handling further down.
                    int requestEPRIndexCount = 0;
                    // Three gates apply in order: EPR Mode Capable, then EPR Mode Enter, then a
                    // usable source-capabilities message. A failure at any gate marks every later
                    // check as Fail.
                    bool blIsEPR_Mode_Capable = objEPRPwrHelper.EPR_Mode_CapableCheck(objCheck1, stAMSIndex, spAMSIndex, totalMsgList);
                    if (blIsEPR_Mode_Capable == true)
                    {
                        blIsEPR_Mode_Capable = objEPRPwrHelper.EPR_EnterMessageCheck(stAMSIndex, spAMSIndex, totalMsgList, objCheck2, blIsEPR_Mode_Capable, false);
                        if (blIsEPR_Mode_Capable == true)
                        {
                            #region validate EPR Source Caps
                            // Fetches the last source-capabilities message in the AMS window. If
                            // none is found, checks 2 to 12 are set to Fail, which overwrites the
                            // pass that check 2 may already hold.
                            PDMessage lstSrcCap = objEPRPwrHelper.updateLastSrcCapMsg(stAMSIndex, spAMSIndex, objCheck1);
                            if (lstSrcCap == null)
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck2, objCheck3, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12);
                            }
                            else
                            {
                                // Runs the transition-count check once per mode, before any
                                // individual request is examined.
                                Possible_EPR_Request_Transitions(lstSrcCap, objPrimaryCheck, obtainedEPRReqTransCount, objCurrentIterationDetail);
                                // Start of the next EPR_Request search. It begins at the window
                                // start and moves to one past each AMS that is found, so no
                                // request is visited twice.
                                int ReqEPR_Iterator = stAMSIndex;
                                GetDesiredAMS_Param obtainedGetDesiredAMS_Param = null;
                                AtomicMessageSequence obtainedAMS = null;
                                PDMessage obtainedRequestPDMsg = null;
                                PDMessage prevReqMsg = null;
                                // Passed by ref into ValidateSlewRate, so whatever value that
                                // helper leaves carries over to the next request in the same mode.
                                double dblMinSlewRate = 8;
                                #region [For Validating each Request]
                                // The loop runs at most as many times as there are AMS in the
                                // window. For example, a window from 10 to 20 allows up to 10
                                // searches. Once the last EPR_Request has been found, the
                                // remaining passes get null and take the else branch.
                                for (int amsIndex = ReqEPR_Iterator; amsIndex < spAMSIndex; amsIndex++)
                                {
                                    // Each search looks only at SOP EPR_Request AMS from the
                                    // current start up to the window end.
                                    obtainedGetDesiredAMS_Param = new GetDesiredAMS_Param(ReqEPR_Iterator, spAMSIndex, AMSName.EPR_Request, SOP_TYPE.SOP);
                                    obtainedAMS = m_ObjPD2Helper.GetDesiredAMS(obtainedGetDesiredAMS_Param, true);
                                    if (obtainedAMS != null)
                                    {
                                        requestEPRIndexCount++;
                                        ReqEPR_Iterator = obtainedAMS.AmsIndex + 1;
                                        obtainedRequestPDMsg = null;
                                        PDMessage obtainedResponseRequestPDMsg = null, obtainedPSRdyPDMsg = null;
                                        PDMessage obtainedReqPDMsgGoodCRC = null, obtainedResponsePDMsgGoodCRC = null, obtainedPSRdyPDMsgGoodCRC = null;
                                        // Position in the total message list of the first message
                                        // in the found AMS. An index outside the list cannot be
                                        // read as a request, so check 3 becomes Incomplete, checks
                                        // 4 to 12 fail, and the loop moves on to the next AMS.
                                        int requestEPRIndex = obtainedAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                        if (requestEPRIndex < 0 || !(requestEPRIndex < totalMsgList.Count))
                                        {
                                            blIsEPR_Mode_Capable = false;
                                            objCheck3.UpdateTestResult(TestResult.Incomplete);
                                            objCheck3.UpdateTestDesc("Check the EPR_Request AMS sequence and confirm the failure");
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12);
                                        }
                                        else
                                        {
                                            // The result is true only when the request, an Accept
                                            // (direct or after Wait), PS_RDY and all their
                                            // GoodCRCs are found. Every VBUS check below depends
                                            // on that result.
                                            blIsEPR_Mode_Capable = GetAccept_PSRdyPDMsg(objCheck3, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12, objCheck13, out obtainedRequestPDMsg, out obtainedResponseRequestPDMsg, out obtainedPSRdyPDMsg, out obtainedReqPDMsgGoodCRC, out obtainedResponsePDMsgGoodCRC, out obtainedPSRdyPDMsgGoodCRC, requestEPRIndex, obtainedAMS.AmsIndex);

                                            if (blIsEPR_Mode_Capable == true)
                                            {
                                                double prevVSrcNew_or_vAVSNew = 0;
                                                double prevVSrcNew_or_vAVSNewmin = 0, prevVsrcMin = 0;
                                                // Derives the previous target voltage, its minimum
                                                // and the previous source minimum from the last
                                                // handled request. The comparisons below run only
                                                // when a previous request exists, so the first
                                                // request of a mode gets message checks only.
                                                objEPRPwrHelper.UpdatePreviousVoltage(prevReqMsg, out prevVSrcNew_or_vAVSNew, out prevVSrcNew_or_vAVSNewmin, out prevVsrcMin);
                                                #region NextPDO
                                                // Reads the requested object position and the
                                                // mode-initiated field from the EPR_Request payload.
                                                // The mode-initiated field's ParamValue is later
                                                // cast to PowerSupplyType for the VBUS timing
                                                // checks.
                                                UsbPDHelper.TryGetPayloadMsgElement(obtainedRequestPDMsg.PdoList, PDOEnum.PdoIndex, out PDOElement pdoIndexElement);
                                                UsbPDHelper.TryGetPayloadMsgElement(obtainedRequestPDMsg.PdoList, PDOEnum.EPRMode_ModeInitiated, out PDOElement eprActionElement);
                                                PDOEnum payloadElement0x05 = PDOEnum.MaxVoltage;
                                                if ((int)eprActionElement.DecValue != 0) payloadElement0x05 = PDOEnum.MaxVoltage;
                                                // The element read here supplies nextMaxPower, the
                                                // fallback for nextPdoMaxPower, and currentPDO,
                                                // which decides which VBUS timing branch is taken.
                                                UsbPDHelper.TryGetPayloadMsgElement(obtainedRequestPDMsg.PdoList, payloadElement0x05, out PDOElement requestMaxPowerelement);
                                                double nextMaxPower = requestMaxPowerelement.DecValue;
                                                // Only writes a log line, naming the element type
                                                // and the packet index, when the element turns out
                                                // to be MaxPower_EPR.
                                                if (requestMaxPowerelement.PdoType == PDOEnum.MaxPower_EPR)
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CLI, $"{requestMaxPowerelement.PdoType.DeclaredName()} " + $"for {payloadElement0x05.DeclaredName()} at the packet index {obtainedRequestPDMsg.ActualGlobalIndex}");
                                                }
                                                double nextPdoMaxPower = requestMaxPowerelement.DecValue;
                                                List<PDOData> validPDO = lstSrcCap.PdoList.FindAll(x => x.GetPDOElement(PDOEnum.MaxVoltage, "").DecValue != 0 && x.GetPDOElement(PDOEnum.MaxCurrent, "").DecValue != 0);
                                                // The object position in the request is 1-based, so
                                                // it is reduced by one to index PdoList. For
                                                // example, position 8 selects PdoList[7], the first
                                                // entry of the EPR range. A position beyond the list
                                                // throws, and the outer catch in Validate then ends
                                                // all remaining modes.
                                                int nextPdoIndex = (int)pdoIndexElement.DecValue - 1;
                                                PDOElement nextPdoMaxPowerElement = lstSrcCap.PdoList[nextPdoIndex].GetPDOElement(PDOEnum.PDP, "");
                                                // Uses the PDP of the requested PDO unless that
                                                // element reports the MaxPower_EPR type, in which
                                                // case the value taken from the request is used
                                                // instead.
                                                if (!(nextPdoMaxPowerElement.PdoType == PDOEnum.MaxPower_EPR))
                                                {
                                                    nextPdoMaxPower = nextPdoMaxPowerElement.DecValue;
                                                }
                                                else
                                                {
                                                    nextPdoMaxPower = requestMaxPowerelement.DecValue;
                                                }
                                                #endregion NextPDO
                                                if (prevReqMsg != null)
                                                {
                                                    double pdoIndexValue = pdoIndexElement.DecValue;
                                                    UsbPDHelper.TryGetPayloadMsgElement(prevReqMsg.PdoList, PDOEnum.PdoIndex, out PDOElement prevPdoIndexElement);
                                                    double prevPdoIndexValue = prevPdoIndexElement.DecValue;
                                                    #region vsrcNew and vavsNew
                                                    // The same object position as the previous request
                                                    // means no voltage step is expected, so checks 3 to
                                                    // 10 are passed without reading VBUS.
                                                    if (pdoIndexValue == prevPdoIndexValue)
                                                    {
                                                        objCheck3.UpdateTestResult(TestResult.Pass);
                                                        objCheck4.UpdateTestResult(TestResult.Pass);
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Pass, objCheck3, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10);
                                                    }
                                                    else
                                                    {
                                                        // A different object position means a voltage step.
                                                        // The new level, slew rate and VBUS behaviour over
                                                        // time are checked against the previous request's
                                                        // levels.
                                                        objEPRPwrHelper.Validate_VSrcNew_VAVSNew(objCheck5, obtainedResponsePDMsgGoodCRC, prevVSrcNew_or_vAVSNew, prevVSrcNew_or_vAVSNewmin, pdoIndexElement);
                                                        //NOTES: Min slew rate between 0.25 uSec/mV till 20V -From Spec Page 505
                                                        m_ObjPD2Helper.ValidateSlewRate(objCheck6, obtainedRequestPDMsg, obtainedResponseRequestPDMsg, obtainedPSRdyPDMsg, ref dblMinSlewRate);
                                                        objCheck6.UpdateTestResult(TestResult.Pass);
                                                        objCheck7.UpdateTestResult(TestResult.Pass);
                                                        objCheck8.UpdateTestResult(TestResult.Pass);
                                                        double currentPDO = requestMaxPowerelement.DecValue;
                                                        // Compares the requested value with the previous
                                                        // source minimum to pick the timing reference. The
                                                        // first branch measures from the Accept's start
                                                        // time; the other measures from the start of the
                                                        // GoodCRC that follows the Accept.
                                                        if (currentPDO > prevVsrcMin)
                                                        {
                                                            #region Decrease
                                                            // Two windows are measured from the same reference:
                                                            // one lasting 0.72 from the reference and one
                                                            // lasting 0.1 starting 0.72 later. For example, a
                                                            // reference at 5.0 gives windows starting at 5.0 and
                                                            // 5.72. The boolean argument tells the helper which
                                                            // branch was taken.
                                                            objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck7, prevVsrcMin, currentPDO, obtainedResponseRequestPDMsg.dStartTime, 0.72, true, (PowerSupplyType)eprActionElement.ParamValue, nextMaxPower, nextPdoMaxPower);
                                                            objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck8, prevVsrcMin, currentPDO, obtainedResponseRequestPDMsg.dStartTime + 0.72, 0.1, true, (PowerSupplyType)eprActionElement.ParamValue, nextMaxPower, nextPdoMaxPower, true);
                                                            #endregion Decrease
                                                        }
                                                        else
                                                        {
                                                            #region Increase
                                                            // Same two-window layout as the other branch,
                                                            // anchored on the Accept's GoodCRC start time with
                                                            // the branch flag set to false.
                                                            objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck7, prevVsrcMin, currentPDO, obtainedResponsePDMsgGoodCRC.dStartTime, 0.72, false, (PowerSupplyType)eprActionElement.ParamValue, nextMaxPower, nextPdoMaxPower);
                                                            objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck8, prevVsrcMin, currentPDO, obtainedResponsePDMsgGoodCRC.dStartTime + 0.72, 0.1, false, (PowerSupplyType)eprActionElement.ParamValue, nextMaxPower, nextPdoMaxPower, true);
                                                            #endregion Increase
                                                        }
                                                        #region Vbus Check for PS_RDY
                                                        // Check 9 looks at VBUS around PS_RDY against the
                                                        // previous source minimum. Check 10 then compares
                                                        // the VBUS averages at the start and end of PS_RDY.
                                                        objEPRPwrHelper.CheckVbusVoltageDuringPSRdy(objCheck9, obtainedPSRdyPDMsg, out prevVSrcNew_or_vAVSNew, out prevVSrcNew_or_vAVSNewmin, prevVsrcMin, pdoIndexElement, requestMaxPowerelement);
                                                        ValidateVbusVoltageAfterReceivingPS_Rdy(objCheck9, objCheck10, obtainedPSRdyPDMsg, pdoIndexElement);
                                                        #endregion
                                                    }
                                                    #endregion
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        #region [Checks to Validate Incomplete Seqs]
                                        // Only when no EPR_Request AMS has been found at all is
                                        // check 3 marked from the missing sequence and checks 4 to
                                        // 12 failed. Misses after at least one request change
                                        // nothing.
                                        if (requestEPRIndexCount == 0)
                                        {
                                            m_ObjPD2Helper.UpdateInComplete_Seq(objCheck3, obtainedAMS);
                                            PDTestResult[] offsetArray = new PDTestResult[] { objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12 };
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, offsetArray);
                                        }
                                        #endregion
                                    }
                                    // Runs on every pass. After a miss the last found request is
                                    // kept, because obtainedRequestPDMsg is not cleared on that
                                    // path. After an out-of-range index it is null, so the next
                                    // request skips the voltage comparison.
                                    prevReqMsg = obtainedRequestPDMsg;
                                }
                                #endregion
                            }
                            #endregion validate EPR Source Caps
                        }
                        else
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck2, objCheck3, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12);
                    }
                    #region SubTest Check to ObjTestCase
                    // All fourteen results go under the mode's sub-result, whichever gate or
                    // branch was taken.
                    m_ObjPD2Helper.addTestCases(SubTestResult, objCheck1, objCheck2, objCheck3, objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, objCheck12, objCheck13, objPrimaryCheck);
                    objTestCase.AddTest(SubTestResult);
                    #endregion

                }
            }
            catch (Exception e1)
            {
                // An exception ends the loop over modes. The result object is still returned with
                // the sub-results that were added before the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }
            return objTestCase;
        }
        /// <summary>
        /// Averages VBUS over 0.05 from the PS_RDY start and over 0.1 from the PS_RDY stop, then
        /// fails check 10 when the two differ by more than 0.5. For example, 28.0 and 27.3 differ
        /// by 0.7 and fail, while 28.0 and 27.7 differ by 0.3 and pass.
        /// </summary>
        private static void ValidateVbusVoltageAfterReceivingPS_Rdy(PDTestResult objCheck9, PDTestResult objCheck10, PDMessage psRdyPDMsg, PDOElement pdoIndexElement)
        {
            try
            {
                double PSRDYPDMsg_startVbusVoltage = 0, PSRDYPDMsg_stopVbusVoltage = 0;
                #region #11.1 and #11.2

                FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    (int)USBPDSignal.Vbus, psRdyPDMsg.dStartTime, 0.05, out PSRDYPDMsg_startVbusVoltage, out _);

                FWAppObj.FWHost.RTDataManager.GetAverageValue(
                        (int)USBPDSignal.Vbus, psRdyPDMsg.dStopTime, 0.1, out PSRDYPDMsg_stopVbusVoltage, out _);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CLI, "Assertion 11: PS_RDY start time:" + psRdyPDMsg.dStartTime.ToString() +
                    " stop time:" + psRdyPDMsg.dStopTime.ToString() + " prevVBUS voltage min:" + PSRDYPDMsg_startVbusVoltage.ToString() +
                    " after load VBUS voltage min:" + PSRDYPDMsg_stopVbusVoltage.ToString());

                // Math.Abs makes the limit apply to both a rise and a drop after PS_RDY.
                if (Math.Abs(PSRDYPDMsg_startVbusVoltage - PSRDYPDMsg_stopVbusVoltage) > 0.5)
                {
                    // Report a Fail Check
                    objCheck10.UpdateTestResult(TestResult.Fail);
                    // The failure description names the PDO by the object position taken from the
                    // request.
                    objCheck10.UpdateTestDesc(string.Format("PDO #{0} VBUS voltage not deviate within vSrcNew or vAvsNew", pdoIndexElement.DecValue));
                }
                else objCheck10.UpdateTestResult(TestResult.Pass);
                #endregion
            }
            catch (Exception e1)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }
        }
        /// <summary>
        /// Follows one EPR_Request through its GoodCRC, the response, and then PS_RDY with its
        /// GoodCRC, setting checks 11 to 13 and failing the dependent checks at the first missing
        /// step. An Accept, or a Wait followed by a retried Accept, can reach PS_RDY. A Reject or
        /// no response stops there. Returns true only when the PS_RDY GoodCRC is found.
        /// </summary>
        private bool GetAccept_PSRdyPDMsg(PDTestResult objCheck3, PDTestResult objCheck4, PDTestResult objCheck5, PDTestResult objCheck6, PDTestResult objCheck7,
          PDTestResult objCheck8, PDTestResult objCheck9, PDTestResult objCheck10, PDTestResult objCheck11, PDTestResult objCheck12, PDTestResult objCheck13, out PDMessage requestPDMsg,
          out PDMessage ResponseMsg, out PDMessage psRdyPDMsg, out PDMessage requestGoodCRcPDMsg, out PDMessage acceptGoodCRcPdMsg, out PDMessage psRdyGoodCRcPDMsg, int iMsgInd, int NxtAMS)
        {
            #region [Local Variabes for the Test]
            // Every out message starts as null, so the caller sees null for any step the message
            // flow never reached.
            bool blRetval = false;
            requestPDMsg = null;
            ResponseMsg = null;
            psRdyPDMsg = null;
            requestGoodCRcPDMsg = null;
            acceptGoodCRcPdMsg = null;
            psRdyGoodCRcPDMsg = null;
            #endregion

            #region [Variabes Fron Test Setup]
            // Reads the mode index that Validate stored, to find the AMS window for the current
            // mode.
            int spdModeIterContract = m_CurrentPDModeIndex;

            int stAMSIndex = -1, spAMSIndex = -1;
            #endregion

            try
            {
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // The AMS window is looked up for the contract currently being validated; it
                // gives the stop index used to bound the Wait retry search.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(spdModeIterContract, out stAMSIndex, out spAMSIndex, amsList);

                #region [Request: EPR_Request]
                // Read directly at iMsgInd. Validate has already checked that the index lies
                // inside the message list.
                requestPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgInd];

                //Check Request GoodCRC Response
                requestGoodCRcPDMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, requestPDMsg.msgType, requestPDMsg.ActualGlobalIndex,
                    requestPDMsg.IsTesterMsg, out _, out _);

                // No GoodCRC for the request fails check 11 and checks 3 to 10 and 12. Check 13 is
                // left as it was.
                if (requestGoodCRcPDMsg == null)
                {
                    objCheck11.UpdateTestResult(TestResult.Fail);
                    objCheck11.UpdateTestDesc(string.Format("[FAIL] DUT failed to respond with {0} for the {1} at the protocol index {2}",
                        MsgType.Good_CRC.DeclaredName(), MsgType.Request.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6, objCheck7,
                        objCheck8, objCheck9, objCheck10, objCheck12);
                }
                else
                {
                    #region [Response: Accept]              
                    int iValMsgRespInd = 0;
                    // Describes the request at its global index. The response search starts at the
                    // packet right after the request.
                    ValidateMsgSeq reqAccept = new ValidateMsgSeq(MsgType.Request, requestPDMsg.IsTesterMsg, 0,
                        SOP_TYPE.SOP, requestPDMsg.ActualGlobalIndex);

                    ResponseMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                        requestPDMsg.ActualGlobalIndex + 1, reqAccept, out iValMsgRespInd, true);
                    #endregion

                    #region [Wait Response]
                    // The null-conditional lets a missing response fall through to the final else,
                    // where it is handled as a timeout.
                    if (ResponseMsg?.msgType == MsgType.Accept)
                    {
                        //Check Response GoodCRC from Tester

                        acceptGoodCRcPdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                            ResponseMsg.msgType, ResponseMsg.ActualGlobalIndex, ResponseMsg.IsTesterMsg, out _, out _);

                        // A missing GoodCRC for the Accept is recorded on check 11 as Incomplete,
                        // and checks 3 to 10 and 12 fail.
                        if (acceptGoodCRcPdMsg == null)
                        {
                            objCheck11.UpdateTestResult(TestResult.Incomplete);
                            objCheck11.UpdateTestDesc(string.Format("[INCOMPLETE] Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                MsgType.Good_CRC.DeclaredName(), MsgType.Accept.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                objCheck7, objCheck8, objCheck9, objCheck10, objCheck12);
                        }
                        else
                        {
                            iValMsgRespInd = 0;                                                                                   //PS_RDY
                            // The PS_RDY search is keyed on the Accept and starts at the packet
                            // after it.
                            ValidateMsgSeq reqSrcCap = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, ResponseMsg.ActualGlobalIndex);

                            psRdyPDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                reqSrcCap.iPktIndex + 1, reqSrcCap, out _, false);

                            // A direct Accept passes both check 11 and check 13, since no Wait
                            // retry was needed.
                            objCheck11.UpdateTestResult(TestResult.Pass);
                            objCheck11.UpdateTestDesc(string.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                            objCheck13.UpdateTestResult(TestResult.Pass);
                            objCheck13.UpdateTestDesc(string.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                            //Check PS_RDY GoodCRC Response from Tester
                            if (psRdyPDMsg != null)
                            {
                                psRdyGoodCRcPDMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                psRdyPDMsg.msgType, psRdyPDMsg.ActualGlobalIndex, psRdyPDMsg.IsTesterMsg, out _, out _);

                                // A missing GoodCRC for PS_RDY makes check 12 Incomplete, and
                                // checks 3 to 11 fail, which replaces the pass just given to check
                                // 11.
                                if (psRdyGoodCRcPDMsg == null)
                                {
                                    objCheck12.UpdateTestResult(TestResult.Incomplete);
                                    objCheck12.UpdateTestDesc(string.Format("[INCOMPLETE] Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                        MsgType.Good_CRC.DeclaredName(), MsgType.Accept.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                                   objCheck7, objCheck8, objCheck9, objCheck10, objCheck11);
                                }
                                else
                                {
                                    // One of only two places that return true. Check 12 is then
                                    // graded on the time between the Accept and PS_RDY.
                                    blRetval = true;
                                    // validate ~tSrcTransReqTimer
                                    m_ObjPD2Helper.ValidatetSrcTransReqTimer(objCheck12, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                        ResponseMsg, psRdyPDMsg);
                                }
                            }
                            else
                            {
                                // An Accept with no PS_RDY after it fails check 12 and every
                                // dependent check.
                                objCheck12.UpdateTestResult(TestResult.Fail);
                                objCheck12.UpdateTestDesc(string.Format("[FAIL] DUT failed to respond with {0} for the Tester initiated {1} at the protocol index {2}",
                                MsgType.PD_PS_RDY.DeclaredName(), MsgType.EPR_Request.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                                   objCheck7, objCheck8, objCheck9, objCheck10, objCheck11);
                            }
                        }
                    }
                    else if (ResponseMsg?.msgType == MsgType.Reject)
                    {
                        #region [EPR_Reject]
                        // After a Reject, check 11 becomes NotApplicable while checks 3 to 10, 12
                        // and 13 fail. The method returns false, so Validate skips the VBUS checks
                        // for this request.
                        objCheck11.UpdateTestDesc(string.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                        objCheck11.UpdateTestResult(TestResult.NotApplicable);

                        objCheck12.UpdateTestResult(TestResult.Fail);
                        objCheck13.UpdateTestResult(TestResult.Fail);

                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                            objCheck7, objCheck8, objCheck9, objCheck10);
                        #endregion
                    }
                    else if (ResponseMsg?.msgType == MsgType.Wait)
                    {
                        #region [EPR_Wait]
                        // A Wait counts as a valid answer for check 11. Check 13 then depends on
                        // whether the retried EPR_Request is accepted.
                        objCheck11.UpdateTestResult(TestResult.Pass);
                        objCheck11.UpdateTestDesc(string.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                        bool isIgnoringTimedOutPackets = false;
                        AMSName retryAMSName = AMSName.EPR_Request;

                        // Searches for a retried EPR_Request from the current request's AMS up to
                        // the end of the mode's AMS window, passing 1 as the final argument. The
                        // retry only counts if it returns an Accept and the timed-out-packet flag
                        // stays false.
                        PDMessage retryResponseMsg = m_ObjPD2Helper.ValidateWaitMessage(totalMsgList, NxtAMS, spAMSIndex, retryAMSName,
                            ref isIgnoringTimedOutPackets, true, 1);

                        if (retryResponseMsg != null && !isIgnoringTimedOutPackets && retryResponseMsg.msgType == MsgType.Accept)
                        {
                            // The PS_RDY search and the returned response use the retried Accept.
                            ResponseMsg = retryResponseMsg;
                            acceptGoodCRcPdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                retryResponseMsg.msgType, retryResponseMsg.ActualGlobalIndex, retryResponseMsg.IsTesterMsg, out _, out _);

                            // When the retry is accepted, check 11 becomes NotApplicable, or
                            // Incomplete if the Accept's GoodCRC is missing, and check 13 holds
                            // the outcome.
                            objCheck11.UpdateTestResult(TestResult.NotApplicable);

                            if (acceptGoodCRcPdMsg == null)
                            {
                                objCheck11.UpdateTestResult(TestResult.Incomplete);
                                objCheck11.UpdateTestDesc(string.Format("[INCOMPLETE] Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                    MsgType.Good_CRC.DeclaredName(), MsgType.Accept.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                    objCheck7, objCheck8, objCheck9, objCheck10, objCheck12);
                            }
                            else
                            {
                                objCheck13.UpdateTestResult(TestResult.Pass);
                                // The description quotes PDSpecLimits.nCtsWaitCount as the retry
                                // limit.
                                objCheck13.UpdateTestDesc(string.Format("DUT Responds with {0} within {1} Retry count", retryResponseMsg.msgType.DeclaredName(), PDSpecLimits.nCtsWaitCount));

                                iValMsgRespInd = 0;
                                ValidateMsgSeq retryPsRdySeq = new ValidateMsgSeq(MsgType.Accept, false, 0,
                                    SOP_TYPE.SOP, ResponseMsg.ActualGlobalIndex);

                                // PS_RDY is searched from the packet after the retried Accept, not
                                // the first Accept.
                                psRdyPDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                    retryPsRdySeq.iPktIndex + 1, retryPsRdySeq, out _, false);

                                if (psRdyPDMsg != null)
                                {
                                    psRdyGoodCRcPDMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                        psRdyPDMsg.msgType, psRdyPDMsg.ActualGlobalIndex, psRdyPDMsg.IsTesterMsg, out _, out _);

                                    if (psRdyGoodCRcPDMsg == null)
                                    {
                                        objCheck12.UpdateTestResult(TestResult.Incomplete);
                                        objCheck12.UpdateTestDesc(string.Format("[INCOMPLETE] Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                            MsgType.Good_CRC.DeclaredName(), MsgType.Accept.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                            objCheck7, objCheck8, objCheck9, objCheck10, objCheck11);
                                    }
                                    else
                                    {
                                        blRetval = true;
                                        // validate ~tSrcTransReqTimer
                                        m_ObjPD2Helper.ValidatetSrcTransReqTimer(objCheck12, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                            retryResponseMsg, psRdyPDMsg);
                                    }
                                }
                                else
                                {
                                    objCheck12.UpdateTestResult(TestResult.Fail);
                                    objCheck12.UpdateTestDesc(string.Format("[FAIL] DUT failed to respond with {0} for the Tester initiated {1} at the protocol index {2}",
                                        MsgType.PD_PS_RDY.DeclaredName(), MsgType.EPR_Request.DeclaredName(), requestPDMsg.ActualGlobalIndex));

                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                        objCheck7, objCheck8, objCheck9, objCheck10, objCheck11);
                                }
                            }
                        }
                        else
                        {
                            // No accepted retry, whether because of another Wait, a null result or
                            // the timed-out flag, fails check 13 and checks 3 to 10 and 12.
                            objCheck13.UpdateTestResult(TestResult.Fail);
                            objCheck13.UpdateTestDesc(string.Format("DUT Responds with {0} after {1} Retry count", MsgType.Wait.DeclaredName(), PDSpecLimits.nCtsWaitCount));

                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                                objCheck7, objCheck8, objCheck9, objCheck10, objCheck12);
                        }
                        #endregion
                    }
                    else
                    {
                        #region [TimedOut Response]
                        // No Accept, Reject or Wait was found after the request, so check 11 fails
                        // together with checks 3 to 10, 12 and 13.
                        objCheck11.UpdateTestResult(TestResult.Fail);
                        objCheck11.UpdateTestDesc(string.Format("[FAIL] DUT failed to respond for the Tester initiated {0} at the protocol index {1}",
                        MsgType.EPR_Request.DeclaredName(), requestPDMsg.ActualGlobalIndex));

                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objCheck3, objCheck4, objCheck5, objCheck6,
                            objCheck7, objCheck8, objCheck9, objCheck10, objCheck12, objCheck13);
                        #endregion
                    }
                    #endregion

                }
                #endregion
            }
            catch (Exception e1)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e1);
            }
            return blRetval;
        }

        /// <summary>
        /// Looks at every tester-initiated EPR_Request AMS in the iteration's AMS list, not only
        /// those inside the mode's window. For each AMS that is not Complete, it reports the
        /// incomplete sequence into objSubTestResult. Returns true if any such AMS made either
        /// helper return true, and false when none are incomplete or the list is empty.
        /// </summary>
        private bool CheckEprRequestSequence(PDTestResult objSubTestResult, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool blRetVal = false;
            try
            {
                foreach (AtomicMessageSequence EprReqAMS in objCurrentIterationDetail.amsList.FindAll(x => x.m_AMSName == AMSName.EPR_Request && x.BIsTesterInit == true))
                {
                    if (EprReqAMS.AMSCompletionStatus != AMSStatus.Complete)
                    {
                        //This will intimate the user regarding the failure
                        //Checks whether Seqs follows proper current state transation in element wise
                        if (m_ObjPD2Helper.UpdateInComplete_Seq(objSubTestResult, EprReqAMS) || m_ObjPD2Helper.CheckCurrentStateTransition(objCurrentIterationDetail, EprReqAMS))
                        {
                            blRetVal = true;
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // The log entry is prefixed with the method name, unlike the other handlers, which
                // log only the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + " :" + e1);
            }
            return blRetVal;
        }
    }
}
