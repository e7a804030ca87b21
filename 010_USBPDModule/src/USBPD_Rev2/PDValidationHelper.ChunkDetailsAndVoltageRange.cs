/*
 * Sets the chunking flag in each PD mode's validation fields from VIF values and test conditions,
 * and runs shared checks for USB PD compliance tests. The VIF readers for captive cable and EPR
 * capability turn an unset or unexpected field into NOT_EXECUTED and return a bool that tells the
 * caller whether to go on. Voltage checking runs CheckVoltageValueForAMS → GetPDMsgFromAMS,
 * walking capabilities, Request, Accept and PS_Ready in capture order, →
 * VoltageCheckDuringAccept_PdRdy → ValdiateVoltageRange, which maps the Request's object position
 * onto the capabilities' PDO list. HardResetAfterEPRExit and ValidateWaitMessage find AMS
 * instances through GetDesiredAMS and read message indices from a chosen AMS element. Most methods
 * catch every exception and send it to the debug logger, so a failure leaves the result object as
 * it stood at that point.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;



namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region Test_Header

        /// <summary>
        /// Updates the chunking bit field for PD messages in a test case based on the VIF fields and the test condition.
        /// Sets chunked/unchunked flags and logs exceptions if they occur.
        /// </summary>
        /// <param name="TestCaseDetails">List of PD mode details for the test case.</param>
        public void UpdateChunkDetailsNew(List<PDModeDetails> TestCaseDetails)
        {
            try
            {
                // A VIF field that is not set counts as NO, so the chunked branch below needs both
                // Captive_Cable and BIST_Invalid_Message_Received to be explicitly YES.
                Status? captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable) ?? Status.NO;
                Status? invalidMessageReceived = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.BIST_Invalid_Message_Received) ?? Status.NO;

                // Each entry is decided on its own; the first matching branch sets bIsUnChunked to
                // 0 or 1, and no other part of valFields changes.
                for (int i = 0; i < TestCaseDetails.Count; i++)
                {
                    TesterFields_Validation valFields = TestCaseDetails[i].valFields;

                    #region Non_Chunked_Non_EPR
                    // These conditions always get bIsUnChunked = 0, whatever the VIF says, because
                    // this test runs before the VIF check.
                    if (TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForA_AEPD_MessageChunking ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForA_AECD_MessageChunking ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxPPS ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAE_PD ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAEPD ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAECD ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.Validation_UFP_Support_AMSMaxAEPD_PPSNo ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.Validation_UFP_Support_AMSMaxAECD_PPSNo ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.Validation_UFP_PPSYes ||
                      TestCaseDetails[i].TestCondition == PDM_TestConditions.VoltageAdvisorySupport_UFP
                      || TestCaseDetails[i].TestCondition == PDM_TestConditions.EprEnteredWhenChunkedExtendedMessageSupported)
                    {
                        valFields.bIsUnChunked = sbyte.Parse("0");
                    }
                    #endregion
                    #region Chunked_Non_EPR
                    else if (captiveCable == Status.YES && invalidMessageReceived == Status.YES)
                    {
                        // With both VIF fields YES, only these three chunking-capable conditions
                        // get 0; every other condition gets 1.
                        if (TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForA_AEPD_MessageChunking_Chunking_Capable ||
                           TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForA_AECD_MessageChunking_Chunking_Capable
                           || TestCaseDetails[i].TestCondition == PDM_TestConditions.ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxPPS_ChunkingCapable)
                        {
                            valFields.bIsUnChunked = sbyte.Parse("0");
                        }
                        else
                        {
                            valFields.bIsUnChunked = sbyte.Parse("1");
                        }
                    }
                    else
                    {
                        // Any VIF combination other than YES/YES, including unset fields, gives
                        // every remaining condition 1.
                        valFields.bIsUnChunked = sbyte.Parse("1");
                    }
                    #endregion
                }

            }
            catch (Exception e)
            {
                // An exception stops the loop, so entries after the failing one keep their earlier
                // value.
                LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Builds validation fields whose first two arguments are 0 and whose third is 0 or 1, and
        /// stores them in the supported-mode entry at key 0 and, when both flags are set, at key 1.
        /// Cases: both true → entry 0 gets third 0 and entry 1, only if Count &gt; 1, gets third 1;
        /// chunked only → entry 0 gets 0; unchunked only or both false → entry 0 gets 1.
        /// </summary>
        public void Updatechunkdetails(bool unchunked = true, bool chunked = true)
        {
            try
            {
                TesterFields_Validation valFields = null;

                if (unchunked && chunked)
                {
                    valFields = new TesterFields_Validation(sbyte.Parse("0"), sbyte.Parse("0"), sbyte.Parse("0"));
                    m_SupportedPDModes_Details.DictPDModeIndex[0].valFields = valFields;
                    // A single-mode setup has no entry 1, so the second assignment is skipped
                    // instead of being attempted.
                    if (m_SupportedPDModes_Details.DictPDModeIndex.Count > 1)
                    {
                        valFields = new TesterFields_Validation(sbyte.Parse("0"), sbyte.Parse("0"), sbyte.Parse("1"));
                        m_SupportedPDModes_Details.DictPDModeIndex[1].valFields = valFields;
                    }
                }
                else
                {
                    // With chunked false the third argument is 1, so passing both flags false
                    // gives the same result as unchunked only.
                    if (chunked)
                        valFields = new TesterFields_Validation(sbyte.Parse("0"), sbyte.Parse("0"), sbyte.Parse("0"));
                    else
                        valFields = new TesterFields_Validation(sbyte.Parse("0"), sbyte.Parse("0"), sbyte.Parse("1"));

                    m_SupportedPDModes_Details.DictPDModeIndex[0].valFields = valFields;
                }

            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>The call above with both defaults.</summary>
        public void Updatechunkdetails()
        {
            // Both true takes the two-entry branch, so entry 0 and entry 1 get different third
            // arguments.
            Updatechunkdetails(true, true);
        }

        /// <summary>
        /// Gives entries 0, 1 and 2 the one value built here, all with third argument 0. All three
        /// entries must exist; if a lookup throws, the exception is logged and the later entries
        /// are not set.
        /// </summary>
        public void Updatechunkdetails_EPR_Capable()
        {
            try
            {
                TesterFields_Validation valFields = null;

                valFields = new TesterFields_Validation(sbyte.Parse("0"), sbyte.Parse("0"), sbyte.Parse("0"));
                m_SupportedPDModes_Details.DictPDModeIndex[0].valFields = valFields;
                m_SupportedPDModes_Details.DictPDModeIndex[1].valFields = valFields;
                m_SupportedPDModes_Details.DictPDModeIndex[2].valFields = valFields;
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Appends each non-null check to mainTestRes in the order Check1 to Check4; null arguments
        /// are skipped, so callers can pass only the checks they ran.
        /// </summary>
        public void UpdateTestResult(TestCaseHelper.PDTestResult mainTestRes, TestCaseHelper.PDTestResult objtestCase_Check1 = null, TestCaseHelper.PDTestResult objtestCase_Check2 = null, TestCaseHelper.PDTestResult objtestCase_Check3 = null, TestCaseHelper.PDTestResult objtestCase_Check4 = null)
        {
            if (objtestCase_Check1 != null)
                mainTestRes.AddTest(objtestCase_Check1);
            if (objtestCase_Check2 != null)
                mainTestRes.AddTest(objtestCase_Check2);
            if (objtestCase_Check3 != null)
                mainTestRes.AddTest(objtestCase_Check3);
            if (objtestCase_Check4 != null)
                mainTestRes.AddTest(objtestCase_Check4);
        }
        /// <summary>
        /// Looks for the Enter EPR AMS between stInd and spAMS, then checks that the UUT sends Hard
        /// Reset within tProtErrHardReset_ms of the GoodCRC for that AMS's first element. It then
        /// measures VBUS through the Hard Reset AMS. All results go into testCond.
        /// isEPRModeExitExpected only matters when no Enter EPR AMS is found.
        /// </summary>
        public void HardResetAfterEPRExit(int spAMS, TestCaseHelper.PDTestResult testCond, int stInd, bool isEPRModeExitExpected = true)
        {
            #region HardResetAfterEPRExit
            try
            {
                // Messages are addressed by their position in this capture list, and the AMS
                // element indices below point into it.
                List<PDMessage> TotalMsgList = this.m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                GetDesiredAMS_Param amsParameters = new GetDesiredAMS_Param(stInd, spAMS, AMSName.EnterEPR, SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence amsSeq = GetDesiredAMS(amsParameters, true, 0, AMSStatus.Total_Sent_n_Recvd,
                    true, true);
                if (amsSeq != null)
                {
                    // The Hard Reset search starts at the Enter EPR AMS's own index, so only a
                    // Hard Reset at or after it is considered.
                    amsParameters = new GetDesiredAMS_Param(amsSeq.AmsIndex, spAMS, AMSName.HardReset_Rule2, SOP_TYPE.Hard_Reset, false, false, false);
                    AtomicMessageSequence amsSeqHR = GetDesiredAMS(amsParameters, false, 0, AMSStatus.Total_Sent_n_Recvd,
                        false, true);
                    if (amsSeqHR != null)
                    {
                        // A GoodCRCInd of 0 or less counts as no GoodCRC from the UUT, which fails
                        // the check without looking at the Hard Reset timing.
                        if (amsSeq.ExpAMS.AmsElement[0].GoodCRCInd > 0)
                        {
                            PDMessage masterGoodCRCMsg = TotalMsgList[amsSeq.ExpAMS.AmsElement[0].GoodCRCInd];
                            PDMessage expectedHardResetMsg = TotalMsgList[amsSeqHR.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex];
                            // A Hard Reset sent by the tester does not count; only one from the
                            // UUT goes on to the timing check.
                            if (expectedHardResetMsg != null && !expectedHardResetMsg.IsTesterMsg)
                            {

                                // The UUT's Hard Reset is expected here, so it is added to
                                // IgnoreList to keep the common unexpected-messages check from
                                // flagging it.
                                ComValIgnMod PRS_HRS = new ComValIgnMod(expectedHardResetMsg.ActualGlobalIndex, false, CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_And_Signals);
                                IgnoreList.Add(PRS_HRS);

                                // The time from the GoodCRC to the Hard Reset must fall between 0
                                // and tProtErrHardReset_ms.
                                ValidateTimeDiff(testCond, masterGoodCRCMsg, expectedHardResetMsg, 0, PDSpecLimits.tProtErrHardReset_ms, true);
                                testCond.MapPacketDetails(expectedHardResetMsg, null, null, true);
                            }
                            else
                            {
                                testCond.UpdateTestResult(TestResult.FAIL);
                                testCond.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {MsgType.Hard_Reset.DeclaredName()} message.");
                            }
                        }
                        else
                        {
                            testCond.UpdateTestResult(TestResult.FAIL);
                            testCond.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond with {MsgType.GoodCRC.DeclaredName()} for {MsgType.EPR_Mode.DeclaredName()} {MsgTypeSec.CMD_EN_EPR_MODE.DeclaredName()}.");
                        }
                        // Runs whenever a Hard Reset AMS exists, even after a FAIL above, so
                        // voltage readings are still recorded.
                        CheckVoltageValueForAMS(amsSeqHR, testCond);
                    }
                    else
                    {
                        testCond.UpdateTestResult(TestResult.FAIL);
                        testCond.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {MsgType.Hard_Reset.DeclaredName()} message.");
                    }
                }
                else
                {
                    // Without an Enter EPR AMS there is nothing to time: the result is WARNING if
                    // an exit was expected and PASS otherwise.
                    if (isEPRModeExitExpected)
                    {
                        testCond.UpdateTestResult(TestResult.WARNING);
                        testCond.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate EPR mode exit");
                    }
                    else
                    {
                        testCond.UpdateTestResult(TestResult.PASS);
                    }
                }

            }
            catch (Exception excp)
            {
                // An exception here leaves testCond with whatever result was set before it.
                LogExceptionIntoDebugLogger(excp);
            }
            #endregion
        }

        /// <summary>
        /// Returns true only when the VIF Captive_Cable field is NO; in that case it adds a note
        /// and leaves the result unchanged. An unset field or YES marks the result NOT_EXECUTED and
        /// returns false, and an exception also returns false.
        /// </summary>
        public bool captiveCableCheck(TestCaseHelper.PDTestResult ObjTestResults, bool checkCaptiveCable = true)
        {
            bool status = false;
            try
            {
                // Read without a default, so an unset field can be told apart from NO.
                Status? captiveVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable);
                if (captiveVal == null)
                {
                    status = false;
                    ObjTestResults.UpdateTestResult(TestResult.NOT_EXECUTED);
                    ObjTestResults.UpdateTestDesc($"Check the Captive_Cable in VIF");
                }
                else
                {
                    if (captiveVal == Status.NO)
                    {
                        status = true;
                        ObjTestResults.UpdateTestDesc($"Captive_Cable is set to NO in VIF");
                    }
                    else
                    {
                        status = false;
                        ObjTestResults.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ObjTestResults.UpdateTestDesc($"Captive_Cable is set to YES in VIF");
                    }
                }

            }
            catch (Exception excp)
            {
                LogExceptionIntoDebugLogger(excp);
            }
            return status;
        }

        /// <summary>
        /// Returns true only when the chosen VIF field is YES. isEPRSRC true reads
        /// EPR_Sink_Capability and false reads EPR_Source_Capability. Unset or NO marks the result
        /// NOT_EXECUTED, and an exception returns false without touching the result.
        /// </summary>
        public bool CheckEPRSupportField_VIF(TestCaseHelper.PDTestResult ObjTestResults, bool isEPRSRC = true)
        {
            bool status = false;
            try
            {
                USB_PD_Module_C2_Enums moduleParam = USB_PD_Module_C2_Enums.EPR_Sink_Capability;
                if (!isEPRSRC)
                {
                    moduleParam = USB_PD_Module_C2_Enums.EPR_Source_Capability;
                }
                Status? sinkEPRVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(moduleParam);
                if (sinkEPRVal == null)
                {
                    status = false;
                    ObjTestResults.UpdateTestResult(TestResult.NOT_EXECUTED);
                    ObjTestResults.UpdateTestDesc($"Check the {moduleParam.DeclaredName()} in VIF");
                }
                else
                {
                    if (sinkEPRVal == Status.YES)
                    {
                        status = true;
                        ObjTestResults.UpdateTestDesc($"{moduleParam.DeclaredName()} is set to YES in VIF");
                    }
                    else
                    {
                        status = false;
                        ObjTestResults.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ObjTestResults.UpdateTestDesc($"{moduleParam.DeclaredName()} is set to NO in VIF");
                    }
                }
            }
            catch (Exception excp)
            {
                LogExceptionIntoDebugLogger(excp);
            }
            return status;
        }

        /// <summary>
        /// Decides from the E-load revision and the test's enum position whether voltage is
        /// checked; an exception returns false.
        /// </summary>
        public bool IsVoltageValidationRequired(TestCaseHelper.TestCaseDetails objTestCase)
        {
            bool status = false;
            try
            {
                // With E-load revision 3 every test validates voltage. Otherwise only the EPR SNK
                // range, START_EPR_SNK to STOP_EPR_SNK inclusive, does.
                if (PD_Helper.BoardCaliData.Systemdata.ELoad_Revision == 3)
                {
                    status = true;
                }
                else
                {
                    // The casts compare enum ordinals, so this relies on every EPR sink test being
                    // declared between the two marker values.
                    if ((int)objTestCase.TestCaseEnum >= (int)TestCaseHelper.ComplianceTestEnum.START_EPR_SNK && (int)objTestCase.TestCaseEnum <= (int)TestCaseHelper.ComplianceTestEnum.STOP_EPR_SNK)
                    {
                        status = true;
                    }
                    else
                    {
                        status = false;
                    }
                }
            }
            catch (Exception excp)
            {
                LogExceptionIntoDebugLogger(excp);
            }
            return status;
        }
        /// <summary>
        /// Finds the first message of type msgTyp whose ActualGlobalIndex is at or after msgIndex,
        /// or returns null. msgIndex -1 means there is no start point: nothing is searched, and the
        /// miss is logged or, with UpdateTestResult true, written to objTestCase as FAIL.
        /// </summary>
        public PDMessage GetPDMsgFromAMS(TestCaseHelper.PDTestResult objTestCase, MsgType msgTyp, AtomicMessageSequence currentAMS, int msgIndex, bool UpdateTestResult = false)
        {
            PDMessage requiredMsg = null;
            #region Handling NULL scenarios
            try
            {
                if (msgIndex != -1)
                {
                    // Bounds the search by the last Test_Condition marker at or after msgIndex, so
                    // a match past that marker is not returned; without any marker the rest of the
                    // capture is searched.
                    PDMessage nextTestConditionMsg = this.m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.msgTypeSec == MsgTypeSec.Test_Condition && x.ActualGlobalIndex >= msgIndex);
                    if (nextTestConditionMsg != null)
                    {
                        // List.Find returns the earliest match in list order, so the message
                        // closest after msgIndex wins.
                        requiredMsg = this.m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.ActualGlobalIndex >= msgIndex && x.msgType == msgTyp && x.ActualGlobalIndex <= nextTestConditionMsg.ActualGlobalIndex);
                    }
                    else
                    {
                        requiredMsg = this.m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.ActualGlobalIndex >= msgIndex && x.msgType == msgTyp);
                    }

                    // An EPR_Source_Capability can span chunks, so ConsiderTheLastChunkMessage is
                    // handed requiredMsg by ref together with the chunk details of the AMS element
                    // that holds it.
                    if (msgTyp == MsgType.EPR_Source_Capability)
                    {
                        AMSElement amsElement = currentAMS.ExpAMS.GetAMSElementbyMsgIndex(requiredMsg.ActualGlobalIndex);
                        ConsiderTheLastChunkMessage(amsElement.ChunkDetails, ref requiredMsg);
                    }
                }
                else
                {
                    if (!UpdateTestResult)
                        LogExceptionIntoDebugLogger($"{msgTyp.DeclaredName()} is not found in the {currentAMS.m_AMSName.DeclaredName()} at AMS index {currentAMS.AmsIndex}");
                    else
                    {
                        objTestCase.UpdateTestDesc($"{msgTyp.DeclaredName()} is not found in the {currentAMS.m_AMSName.DeclaredName()} at AMS index {currentAMS.AmsIndex}");
                        objTestCase.UpdateTestResult(TestResult.FAIL);
                    }
                }


            }
            catch (Exception excp)
            {
                LogExceptionIntoDebugLogger(excp);
            }
            #endregion
            return requiredMsg;
        }
        /// <summary>
        /// Measures VBUS around the contract negotiated inside amsSeq, and only on the Basic
        /// application type. Starting at the AMS's first obtained message, it steps through
        /// capabilities, Request, Accept and PS_Ready, each search starting at the previous
        /// message's index; the chain stops at the first message not found. Example: capabilities
        /// at 120 → Request searched from 120 and found at 124 → Accept searched from 124, and so
        /// on.
        /// </summary>
        public void CheckVoltageValueForAMS(AtomicMessageSequence amsSeq, TestCaseHelper.PDTestResult objTestCase)
        {

            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.Basic)
                {
                    double currVoltageValue = 0;

                    // retrieving the Voltage value during the AMS transmission
                    if (amsSeq != null)
                    {
                        // A negative index means the AMS's first element matched no message, so
                        // there is no start point and only a debug line is written.
                        int iMsgInd = amsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iMsgInd < 0)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PDMHelper, "PDMHelper Critical -->> CheckVoltageValueForAMS -- >> iMsgInd < 0 ", DebLogIdentifier.NULL_type);
                        }
                        else
                        {
                            MsgType checkingType = MsgType.Source_Capabilities, requestType = MsgType.Request;

                            // These three EPR AMS types negotiate with EPR_Source_Capability and
                            // EPR_Request; every other AMS uses Source_Capabilities and Request.
                            if (amsSeq.m_AMSName == AMSName.EPR_Source_Cap || amsSeq.m_AMSName == AMSName.AdvSupSeq_EPR || amsSeq.m_AMSName == AMSName.EPR_Source_Cap_EPR_Capable)
                            {
                                checkingType = MsgType.EPR_Source_Capability;
                                requestType = MsgType.EPR_Request;
                            }
                            PDMessage expectedMsg = this.GetPDMsgFromAMS(objTestCase, checkingType, amsSeq, iMsgInd);
                            if (expectedMsg != null)
                            {
                                #region
                                // Each later search starts from the message just found, which
                                // keeps the chain in capture order.
                                iMsgInd = expectedMsg.ActualGlobalIndex;
                                PDMessage requestMsg = this.GetPDMsgFromAMS(objTestCase, requestType, amsSeq, iMsgInd);
                                if (requestMsg != null)
                                {
                                    iMsgInd = requestMsg.ActualGlobalIndex;
                                    PDMessage acceptMsg = this.GetPDMsgFromAMS(objTestCase, MsgType.Accept, amsSeq, iMsgInd);
                                    if (acceptMsg != null)
                                    {
                                        iMsgInd = acceptMsg.ActualGlobalIndex;
                                        // The Accept reading is recorded as a PASS entry; only the
                                        // PS_Ready reading below is also checked against the
                                        // requested range.
                                        currVoltageValue = VoltageCheckDuringAccept_PdRdy(objTestCase, acceptMsg, expectedMsg, requestMsg);
                                        // Checking the PS_Ready message that follows the Accept
                                        PDMessage psRdyMsg = this.GetPDMsgFromAMS(objTestCase, MsgType.PS_Ready, amsSeq, iMsgInd);

                                        if (psRdyMsg != null)
                                        {
                                            currVoltageValue = VoltageCheckDuringAccept_PdRdy(objTestCase, psRdyMsg, expectedMsg, requestMsg);
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        LogExceptionIntoDebugLogger("AMS is null");
                    }
                }
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }

        /// <summary>
        /// Looks for up to nCtsWaitCount + 1 successive instances of currAMS between the two AMS
        /// indices and reads the message at element expectedWaitAMSElement of each. isWaitResp is
        /// set true when a Wait or Accept comes on the final pass, false when Accept comes on an
        /// earlier pass, and left unchanged when the loop stops any other way. Returns the last
        /// message read, or null.
        /// </summary>
        public PDMessage ValidateWaitMessage(List<PDMessage> msgList, int stAMSIndex, int spAMSIndex, AMSName currAMS, ref bool isWaitResp, bool isTester_initiated = true, int expectedWaitAMSElement = 1)
        {
            PDMessage waitMsg = null;
            try
            {
                // j runs from 0 to nCtsWaitCount inclusive and is passed to GetDesiredAMS, so each
                // pass asks for a later instance of the same AMS.
                for (int j = 0; j <= PDSpecLimits.nCtsWaitCount; j++)
                {

                    // The parameters are rebuilt on each pass with the same range; only j changes
                    // between passes.
                    GetDesiredAMS_Param amsParameters = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, currAMS, SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence amsSeq = GetDesiredAMS(amsParameters, isTester_initiated, j, AMSStatus.Total_Sent_n_Recvd, true, true);
                    if (amsSeq != null)
                    {

                        // expectedWaitAMSElement defaults to 1, the element after the AMS's first.
                        int msgIndex = amsSeq.ExpAMS.AmsElement[expectedWaitAMSElement].FirstObtainedPDMsgIndex;

                        // An index of 0 or less counts as no message, which ends the loop with
                        // null.
                        waitMsg = msgIndex > 0 ? msgList[msgIndex] : null;
                        if (waitMsg != null)
                        {
                            if (waitMsg.msgType == MsgType.Accept)
                            {
                                // j > nCtsWaitCount - 1 holds only on the last pass. Example with
                                // nCtsWaitCount = 3: Accept at j = 3 sets isWaitResp true, and
                                // Accept at j = 1 sets it false.
                                if (j > (PDSpecLimits.nCtsWaitCount - 1))
                                {
                                    isWaitResp = true;
                                    break;
                                }
                                else
                                {
                                    // Always true in this branch, since j is below nCtsWaitCount
                                    // here.
                                    if (j < PDSpecLimits.nCtsWaitCount)
                                    {
                                        isWaitResp = false;
                                        break;
                                    }
                                }
                            }
                            else if (waitMsg.msgType != MsgType.Wait)
                            {
                                // Any response other than Accept or Wait ends the loop and is
                                // returned, leaving isWaitResp as the caller set it.
                                break;
                            }

                            // Reached only for a Wait. On the last pass it sets isWaitResp true;
                            // an earlier Wait moves on to the next instance.
                            if (j > (PDSpecLimits.nCtsWaitCount - 1))
                            {
                                isWaitResp = true;
                                break;
                            }
                        }
                        else
                        {
                            // Wait message is not found
                            break;
                        }
                    }
                    else
                    {
                        // AMS is not found
                        break;
                    }

                }
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
            return waitMsg;
        }


        /// <summary>
        /// Averages VBUS voltage at the start of an Accept or PS_Ready and adds a PASS sub-result
        /// with the reading to objTestResult; for PS_Ready, ValdiateVoltageRange can replace that
        /// PASS. Returns the voltage, or 0 for other message types or on an exception, and in those
        /// cases no sub-result is added.
        /// </summary>
        public double VoltageCheckDuringAccept_PdRdy(TestCaseHelper.PDTestResult objTestResult, PDMessage PDmsg, PDMessage SrcCapMsg, PDMessage ReqMsg)
        {
            double currVoltage = 0;
            #region Handling NULL scenarios
            try
            {
                TestCaseHelper.PDTestResult tmpResTesCase = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High_Validation);
                double avgMinusTime = 0.01;
                if (PDmsg.msgType == MsgType.Accept || PDmsg.msgType == MsgType.PS_Ready)
                {
                    // The average is taken from the VBUS voltage channel at the message start
                    // time, with avgMinusTime as the window argument.
                    double avgValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, PDmsg.dStartTime, avgMinusTime);
                    // On the InterfaceBox the raw average is multiplied by 2.003, so an average of
                    // 2.5 gives 5.0075 V; other application types use the average unchanged.
                    if (FWAppObj.FWHost.ApplicationType == AppType.InterfaceBox)
                        currVoltage = (avgValue * 2.003);
                    else
                        currVoltage = avgValue;

                    tmpResTesCase = new TestCaseHelper.PDTestResult(string.Format($"Voltage value during the {PDmsg.msgType.DeclaredName()} ") + string.Format($"at the protocol in index {PDmsg.ActualGlobalIndex}"), "");
                    tmpResTesCase.UpdateTestResult(TestResult.PASS);
                    tmpResTesCase.UpdateTestDesc($"Measured voltage value is {Math.Round(currVoltage, 4)}V at time {PDmsg.dStartTime}s");

                    tmpResTesCase.MapPacketDetails(PDmsg.dStartTime, tmpResTesCase);

                    double avgCurrValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_CURRENT, PDmsg.dStartTime + 0.5, 0.5);

                    // Only the PS_Ready reading is compared against the requested range; the
                    // Accept reading stays PASS.
                    if (PDmsg.msgType == MsgType.PS_Ready)
                    {
                        ValdiateVoltageRange(tmpResTesCase, SrcCapMsg, ReqMsg, currVoltage, PDmsg);
                    }
                    // Added after the range check, so the stored sub-result carries the final
                    // verdict.
                    objTestResult.AddTest(tmpResTesCase);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PDMHelper, $"Checking Voltage/Current reading during the {PDmsg.msgType.DeclaredName()}", DebLogIdentifier.NULL_type);
                }
            }
            catch (Exception excp)
            {
                LogExceptionIntoDebugLogger(excp);
            }
            #endregion
            return currVoltage;
        }

        /// <summary>
        /// Checks a measured VBUS current against the bounds that MinMaxCurrentLevels gives for the
        /// PDO the Request selects. Every problem here, including a current out of range, gives
        /// WARNING and never FAIL.
        /// </summary>
        public void ValdiateCurrentRange(TestCaseHelper.PDTestResult objTestCase, PDMessage SrcCap, PDMessage Request, double MeasuredCurrentValue, PDMessage PDmsgCurrenteMeasured)
        {
            #region
            try
            {
                double minVal = 0;
                double maxVal = 0;
                List<TestCaseHelper.PsTestSelection> psTestList = new List<TestCaseHelper.PsTestSelection>();
                // Any other message type leaves psTestList empty, which leads to the WARNING about
                // PDOs below.
                if (SrcCap.msgType == MsgType.EPR_Source_Capability || SrcCap.msgType == MsgType.Source_Capabilities)
                    psTestList = ModuleHelper.GetPDO_SrcList(SrcCap);
                else
                {
                    LogExceptionIntoDebugLogger("Unexpected message deducted, Expected is SourceCap | EPR_Source_Capabilities");
                }

                if (psTestList.Count > 0)
                {
                    PDOElement e = null;
                    double objPos = 0.0;
                    UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.Objectposition, out e);
                    // The Request's object position is 1-based, so position 2 selects
                    // psTestList[1]; 0 means no PDO was chosen and gives WARNING plus an error
                    // log.
                    if (e.DecValue > 0)
                    {
                        objPos = e.DecValue;
                        TestCaseHelper.PsTestSelection srcCap = psTestList[(int)(objPos - 1)];
                        MinMaxCurrentLevels(Request, out minVal, out maxVal, srcCap);

                        // Both bounds are inclusive.
                        if (MeasuredCurrentValue >= minVal && MeasuredCurrentValue <= maxVal)
                        {
                            objTestCase.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.WARNING);
                            objTestCase.UpdateTestDesc($"[{objTestCase.TestResult.DeclaredName()}] Measured Vbus current is {Math.Round(MeasuredCurrentValue, 5)}A and " +
                                $"expected is [Min - {Math.Round(minVal, 5)} and Max - {Math.Round(maxVal, 5)}]A");
                        }

                    }
                    else
                    {
                        objTestCase.UpdateTestResult(TestResult.WARNING);
                        objTestCase.UpdateTestDesc($"Check the Object_Position in the {Request.msgType.DeclaredName()} at the protocol index {Request.ActualGlobalIndex}");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Critical Error -->> ValdiateVoltageRange -- objPos < 0  ref the protocol index {Request.ActualGlobalIndex}", DebLogIdentifier.NULL_type);
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.WARNING);
                    objTestCase.UpdateTestDesc("Check the PDOs in the SourceCap message ");
                }
            }
            catch (Exception excp)
            {

                LogExceptionIntoDebugLogger(excp);
            }
            #endregion
        }

        /// <summary>
        /// Uses the same lookup as ValdiateCurrentRange, but takes its bounds from
        /// MinMaxVoltageLevels, and the outcome depends on who sent the measured message.
        /// </summary>
        public void ValdiateVoltageRange(TestCaseHelper.PDTestResult objTestCase, PDMessage SrcCap, PDMessage Request, double VoltageValue, PDMessage PDmsgVoltageMeasured)
        {
            #region
            try
            {
                double minVal = 0;
                double maxVal = 0;
                List<TestCaseHelper.PsTestSelection> psTestList = new List<TestCaseHelper.PsTestSelection>();
                if (SrcCap.msgType == MsgType.EPR_Source_Capability || SrcCap.msgType == MsgType.Source_Capabilities)
                    psTestList = ModuleHelper.GetPDO_SrcList(SrcCap);
                else
                {
                    LogExceptionIntoDebugLogger("Unexpected message deducted, Expected is Sourc eCap | EPR_Source_Capabilities");
                }

                if (psTestList.Count > 0)
                {
                    PDOElement e = null;
                    double objPos = 0.0;
                    UsbPDHelper.TryGetPayloadMsgElement(Request.PdoList, PDOEnum.Objectposition, out e);
                    // The 1-based object position from the Request picks the PDO, so position 3
                    // uses psTestList[2].
                    if (e.DecValue > 0)
                    {
                        objPos = e.DecValue;
                        TestCaseHelper.PsTestSelection srcCap = psTestList[(int)(objPos - 1)];
                        MinMaxVoltageLevels(Request, out minVal, out maxVal, srcCap);

                        // Inclusive range. A value out of range is FAIL when PDmsgVoltageMeasured
                        // came from the UUT and only WARNING when the tester sent it.
                        if (VoltageValue >= minVal && VoltageValue <= maxVal)
                            objTestCase.UpdateTestResult(TestResult.PASS);
                        else
                        {
                            if (PDmsgVoltageMeasured.IsTesterMsg)
                            {
                                objTestCase.UpdateTestResult(TestResult.WARNING);
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Written after the verdict, so the bracketed prefix shows PASS, WARNING
                        // or FAIL, followed by the reading and the bounds rounded to 3 places.
                        objTestCase.UpdateTestDesc($"[{objTestCase.TestResult.DeclaredName()}] Measured Vbus voltage is {Math.Round(VoltageValue, 3)}V and " +
                            $"expected is [Min - {Math.Round(minVal, 3)} and Max - {Math.Round(maxVal, 3)}]V");

                    }
                    else
                    {
                        objTestCase.UpdateTestResult(TestResult.WARNING);
                        objTestCase.UpdateTestDesc($"Check the Object_Position in the {Request.msgType.DeclaredName()} at the protocol index {Request.ActualGlobalIndex}");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Critical Error -->> ValdiateVoltageRange -- objPos < 0  ref the protocol index {Request.ActualGlobalIndex}", DebLogIdentifier.NULL_type);
                    }
                }
                else
                {
                    // An empty PDO list, including the case where SrcCap was not a capabilities
                    // message, gives WARNING.
                    objTestCase.UpdateTestResult(TestResult.WARNING);
                    objTestCase.UpdateTestDesc("Check the PDOs in the SourceCap message ");
                }
            }
            catch (Exception excp)
            {

                // An exception leaves objTestCase with whatever result was set before it.
                LogExceptionIntoDebugLogger(excp);
            }
            #endregion
        }

        #endregion
    }
}
