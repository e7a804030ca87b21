/*
 * Checks a captured USB PD trace in which the UUT, acting as an EPR source, must fail EPR entry
 * while the tester holds the VCONN source role. PreConfigure runs two gates before the base setup:
 * EPR support in the VIF, then the captive cable check. Configure registers one test condition and
 * builds the step group. Validate walks each supported PD mode and bounds the AMS and message
 * lists to that mode. It then chains the assertion helpers in order: VCONN_Swap and VCONN voltage,
 * EPR_Mode enter, the UUT's VCONN_Swap or VDM, and EPR_Mode Enter Failed. A ref flag stops the
 * later steps and marks them NA, and entries added to m_ObjPD2Helper.IgnoreList keep VCONN swap
 * sequences out of common validation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// For each PD mode, one statement result receives eight assertion results, numbered 2 to 7, 9
    /// and 10.
    /// </summary>
    class TEST_PD_EPR_SRC3_4_EPR_Entry_failed_Tester_as_VCONN_source : USBPD_2_TestCase
    {
        /// <summary>
        /// Configure the PD version mode
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        /// <summary>
        /// EPR source test - EPR Entry failed
        /// </summary>
        /// <param name="objtstCaseDetails">Gets the Details of the Test Case like Number,Name,File Name, Implemented or not</param>
        /// <param name="tstrUtil">Gets the Details of the Tester attetched like Source or Sink, Port Type</param>
        public TEST_PD_EPR_SRC3_4_EPR_Entry_failed_Tester_as_VCONN_source(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The mode is fixed to EPR at construction. IsFWImple is copied once from the host's
            // current test firmware flag.
            m_SupportedPDVersion = SupportedPDMode.EPR;
            this.IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool Configure()
        {
            bool pdStatus = false;
            try
            {
                // The count is set before the step group is built, so it is already in place when
                // ConstructAfterPDCMessageGroup and base.Configure run.
                m_ObjPD2Helper.TestConditionCount = 1;
                // The return value is ignored and only base.Configure decides pdStatus. An
                // exception from either call leaves pdStatus false.
                ConstructAfterPDCMessageGroup();
                pdStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdStatus;
        }

        public override bool PreConfigure()
        {
            bool pdStatus = false;
            try
            {
                // Both checks must return true before base.PreConfigure runs. On any other outcome
                // PreConfigure returns false without calling the base.
                bool retVal = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
                if (retVal)
                {
                    if (m_ObjPD2Helper.captiveCableCheck(ObjTestResults))
                    {
                        pdStatus = base.PreConfigure();
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdStatus;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            // pdStatus is never assigned in this method, so it returns false on every path.
            bool pdStatus = false;
            try
            {
                // SetTestId receives 14 and the case enum and returns the step count used to build
                // the init group.
                int StepCount = m_ObjPD2Helper.SetTestId(14, this.ObjTestCaseDetails.TestCaseEnum);
                // IscaptiveCable is read through .Value, which throws InvalidOperationException
                // when it holds no value. That exception is caught and logged below.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(StepCount, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdStatus;
        }

        public override PDTestResult Validate()
        {
            // Chunk details are updated and the base validation runs before any assertion here.
            // The base result is not kept.
            m_ObjPD2Helper.Updatechunkdetails(false);
            base.Validate();
            PDTestResult objTstResult = new PDTestResult("EPR Entry Process - Tester as VCONN Source");
            try
            {
                PDTestResult objstatement2 = new PDTestResult();
                // This statement object is created once, outside the loop. Each pass renames it
                // with the mode's test condition and adds it to objTstResult again.
                objstatement2.SetTestResultUpdatePriority(TestValidationPriority.SetDefault);

                PDTestResult objTestCase2 = null,
                    objTestCase3 = null,
                    objTestCase4 = null,
                    objTestCase5 = null,
                    objTestCase6 = null,
                    objTestCase7 = null,
                    objTestCase9 = null,
                    objTestCase10 = null;

                // This ignore entry for VCONNSwap_Rsp uses AMS index -1 and is added before the
                // loop, so it is in IgnoreList for every mode. The entries added inside the loop
                // are keyed to specific AMS indexes.
                ComValIgnMod ig4 = new ComValIgnMod(-1, true, CommonValTypeEn.NotValidatedForTestInterrupt, false, null, false, AMSName.VCONNSwap_Rsp, MsgType.NotSupported, VDM_CMD.VCONNSwap_REQ, VDM_CMD_Type.INITIATOR);
                this.m_ObjPD2Helper.IgnoreList.Add(ig4);

                List<AtomicMessageSequence> amsListport_1 = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> DictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAmsList = 0;
                int iSPAmsList = 0;
                // Keys are read as 0 to Count-1, so the dictionary must hold consecutive indexes
                // from zero. A gap makes DictPDModes[PDModeIndex] throw KeyNotFoundException, and
                // the catch then ends the whole loop.
                for (int PDModeIndex = 0; PDModeIndex < DictPDModes.Count; PDModeIndex++)
                {
                    // New result objects are built on each pass, so verdicts from one mode never
                    // carry into the next.
                    objTestCase2 = new PDTestResult("Vconn_Swap Check", "TEST.PD.EPR.SRC3.4#2");
                    objTestCase3 = new PDTestResult("Vconn at the non-CC line within tVconnSourceOff", "TEST.PD.EPR.SRC3.4#3");
                    objTestCase4 = new PDTestResult("EPR_Mode message check", "TEST.PD.EPR.SRC3.4#4");
                    objTestCase5 = new PDTestResult("Vconn_Swap message check", "TEST.PD.EPR.SRC3.4#5");
                    objTestCase6 = new PDTestResult("EPR_Mode message check", "TEST.PD.EPR.SRC3.4#6");
                    objTestCase7 = new PDTestResult("EPR entry process check", "TEST.PD.EPR.SRC3.4#7");
                    objTestCase9 = new PDTestResult(string.Format("UUT Discover ID Check"), "TEST.PD.EPR.SRC3.4#9");
                    objTestCase10 = new PDTestResult(string.Format("{0} {1} nCtsWaitCount check", OriginType.UUT.DeclaredName(), MsgType.Wait.DeclaredName()), "TEST.PD.EPR.SRC3.4#10");
                    //Order of AMS for each PDMode TestCondition is fixed
                    iStAmsList = -1;
                    iSPAmsList = -1;
                    // These start and stop indexes bound this mode's slice of the AMS list and of
                    // the message list. The helpers below receive them through
                    // objCurrentIterationDetail.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(PDModeIndex, out iStAmsList, out iSPAmsList, amsListport_1);

                    int iStMsgList = 0;
                    int iSPMsgList = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(PDModeIndex, out iStMsgList, out iSPMsgList, msgList);
                    objstatement2.TestName = DictPDModes[PDModeIndex].TestCondition.DeclaredName();
                    m_ObjPD2Helper.TestConditionMapping(objstatement2, msgList, iStMsgList, iSPMsgList, PDModeIndex);
                    var objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStMsgList, iSPMsgList, amsListport_1, iStAmsList, iSPAmsList);
                    bool flagIfTestCasePassTillThisPoint = true;
                    // The capability check records its outcome in objTestCase2. When it returns
                    // false, assertions 3, 5, 6, 7 and 9 become NA, while 4 and 10 keep whatever
                    // state they were constructed with.
                    var IAmEPRModeCapable = objEprSrcHelper.EPR_ModeCapable(objTestCase2, msgList, PDModeIndex, false);
                    if (IAmEPRModeCapable)
                    {
                        // The helper returns the value that ValidateWaitMessage wrote through its
                        // ref parameter. Only false lets the EPR entry checks run. True leaves
                        // assertions 4, 5, 6, 7 and 9 without a verdict set here.
                        bool isVConnSawpIgnored = ValidateVconnSwap_As2_As3_As10(objCurrentIterationDetail, objTestCase2, objTestCase3, objTestCase10);
                        if (isVConnSawpIgnored == false)
                        {
                            // The flag starts true. Assertion 4 clears it when the EPRMode_Enter
                            // AMS is missing, when the acknowledgement is missing, or when
                            // assertion 4 reads FAIL after the acknowledgement fields are checked.
                            var eprModeEnterAMS = CheckEPREnterSequence_As4(objCurrentIterationDetail, objTestCase4, ref flagIfTestCasePassTillThisPoint);
                            if (flagIfTestCasePassTillThisPoint)
                            {
                                // VCONNSwap_Req sequences tied to the enter AMS index go into
                                // IgnoreList as NotValidatedForVconnSwap before assertion 5 looks
                                // for the UUT's VCONN_Swap.
                                ComValIgnMod ig2 = new ComValIgnMod(eprModeEnterAMS.AmsIndex, true, CommonValTypeEn.NotValidatedForVconnSwap, false, null, false, AMSName.VCONNSwap_Req, MsgType.NotSupported, VDM_CMD.VCONNSwap_REQ, VDM_CMD_Type.INITIATOR);
                                this.m_ObjPD2Helper.IgnoreList.Add(ig2);

                                // Assertion 5 can clear the flag again. This happens when no child
                                // VCONNSwap_Rsp sequence exists, whether or not a VDM is found,
                                // and assertions 6 and 7 then become NA.
                                ValidateUUTVconnSwapMsg_As5_9(objCurrentIterationDetail, objTestCase5, objTestCase9, eprModeEnterAMS, ref flagIfTestCasePassTillThisPoint);

                                if (flagIfTestCasePassTillThisPoint)
                                    ValidateEprEnterFail_As_6_7(objCurrentIterationDetail, objTestCase6, objTestCase7, eprModeEnterAMS);
                                else
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NA, objTestCase6, objTestCase7);
                            }
                            else
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NA, objTestCase5, objTestCase6, objTestCase7, objTestCase9);
                            }
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NA, objTestCase3, objTestCase5, objTestCase6, objTestCase7, objTestCase9);
                    }

                    // All eight results are attached on every pass, including ones that no branch
                    // above touched.
                    m_ObjPD2Helper.addTestCases(objstatement2, objTestCase2, objTestCase3, objTestCase4, objTestCase5, objTestCase6, objTestCase7, objTestCase9, objTestCase10);
                    objTstResult.AddTest(objstatement2);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objTstResult;
        }

        void checktheVoltage_InActiveCCLine(PDTestResult objtestCase3, PDMessage psrdyMsg, List<PDMessage> msgList)
        {
            try
            {
                int CC_Line = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                LSADC_Channel objLSADC_Channel = LSADC_Channel.USB_V_BUS2;
                if (CC_Line == 2) objLSADC_Channel = LSADC_Channel.USB_V_BUS3;
                int indexOfGoodCRCReqSrcPwrRdy;
                bool reqStaus;
                // The GoodCRC is matched by the PS_RDY's type, global index and origin. The two
                // out values are not used afterwards.
                PDMessage gcrcrspMsg = PDStateMachine.VerifyGoodCRCresponse(msgList, psrdyMsg.msgType, psrdyMsg.ActualGlobalIndex, psrdyMsg.IsTesterMsg, out indexOfGoodCRCReqSrcPwrRdy, out reqStaus);
                if (gcrcrspMsg != null)
                {
                    int voltageAbove = 5;
                    // tVCONNSourceOff divided by 1000 is the averaging length. The failure text
                    // adds it to the GoodCRC stop time to report the end of the window.
                    double validtionTime = PDSpecLimits.tVCONNSourceOff / 1000;
                    double observedVoltageMinus25msFromGRC = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objLSADC_Channel, gcrcrspMsg.dStopTime, validtionTime);

                    // The reading is logged before the verdict, so it appears for both pass and
                    // fail.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PD, string.Format("iCCLineActive {0}, vbureq {1} at time {2}", CC_Line, observedVoltageMinus25msFromGRC, gcrcrspMsg.dStopTime), DebLogIdentifier.None);

                    if (observedVoltageMinus25msFromGRC > voltageAbove)
                    {
                        objtestCase3.UpdateTestResult(TestResult.FAIL);
                        objtestCase3.UpdateTestDesc(string.Format("Check the Vconn in {0} and confirm the failure at time {1}s", objLSADC_Channel.DeclaredName(), gcrcrspMsg.dStopTime + validtionTime));
                    }
                    else
                    {
                        objtestCase3.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    objtestCase3.UpdateTestDesc(string.Format("{0} did not send {1} of the {2} message at protocol index {3}", OriginType.UUT.DeclaredName(), MsgType.GOODCRC.DeclaredName(), MsgType.PS_RDY.DeclaredName(), psrdyMsg.ActualGlobalIndex));
                    objtestCase3.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Handles assertions 2, 3 and 10 for one mode. The VCONNSwap_Rsp AMS must hold a
        /// VCONN_Swap at element 0. An ACCEPT with retVal still false then leads to the PS_RDY at
        /// element 2 and the voltage check. Any other wait outcome fails assertion 10. When the AMS
        /// or an element is missing, assertion 3 copies assertion 2's verdict. retVal changes only
        /// through ValidateWaitMessage, so it stays false whenever that call is not reached.
        /// </summary>
        private bool ValidateVconnSwap_As2_As3_As10(CurrentIterationDetails objCurrentIterationDetail, PDTestResult objTestResult_2, PDTestResult objTestResult_3, PDTestResult objTestResult_10)
        {
            bool retVal = false;
            try
            {
                int AssertionNum;
                int assertionSubStep;
                int iStAmsList = objCurrentIterationDetail.iStAmsList;
                int iSPAmsList = objCurrentIterationDetail.iSPAmsList;
                List<PDMessage> msgList = objCurrentIterationDetail.msgList;
                bool iRetVal = false;
                int amsElementIndex = 0;
                //Assertion 2 VCONN_Swap
                {
                    AssertionNum = 2;
                    AtomicMessageSequence amsVConnSwap = m_ObjPD2Helper.FindAMSForCheckID(objTestResult_2, AssertionNum, objCurrentIterationDetail, out AssertionNum, out assertionSubStep, AMSName.VCONNSwap_Rsp);
                    if (amsVConnSwap != null)
                    {
                        ValidateMsgSeq validMsgVConnSwapInit = new ValidateMsgSeq(MsgType.VCONN_Swap, true, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec._Beyond_Setup);
                        PDMessage psrdyMsg2;
                        amsElementIndex = 0;            //VCONN_Swap message
                        iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(amsVConnSwap, amsElementIndex, objTestResult_2, validMsgVConnSwapInit, out psrdyMsg2);
                        if (iRetVal)
                        {
                            // retVal is passed by ref. Whatever ValidateWaitMessage writes becomes
                            // this method's return value and decides in Validate whether assertion
                            // 4 onward runs.
                            PDMessage vconnWaitMsg = this.m_ObjPD2Helper.ValidateWaitMessage(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.VCONNSwap_Rsp, ref retVal, true, 1);
                            // All three conditions must hold. A null message, a true retVal, or a
                            // type other than ACCEPT, such as a Wait or REJECT, falls through to
                            // assertion 10.
                            if (vconnWaitMsg != null && !retVal && vconnWaitMsg.msgType == MsgType.ACCEPT)
                            {
                                //Assertion 3 Check VConn at the Other CC
                                validMsgVConnSwapInit = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec._Beyond_Setup);
                                // The PS_RDY presence is recorded against assertion 2, not 3.
                                // Assertion 3 gets a verdict only from the voltage check.
                                amsElementIndex = 2;            //PS_RDY
                                PDMessage psrdyMsg;
                                iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(amsVConnSwap, amsElementIndex, objTestResult_2, validMsgVConnSwapInit, out psrdyMsg);
                                if (iRetVal)
                                {
                                    checktheVoltage_InActiveCCLine(objTestResult_3, psrdyMsg, msgList);
                                }
                                else
                                {
                                    // Without the PS_RDY no voltage is measured, and assertion 3
                                    // takes assertion 2's verdict.
                                    objTestResult_3.UpdateTestResult(objTestResult_2.TestResult);
                                }
                            }
                            else
                            {
                                // Assertion 10 - retry count check
                                objTestResult_10.UpdateTestResult(TestResult.FAIL);
                                // Assertion 10 fails without a measured count. The description
                                // cites nCtsWaitCount from the spec limits.
                                objTestResult_10.UpdateTestDesc(string.Format("{0} responds with {1} message after {2} Retry count", OriginType.UUT.DeclaredName(), MsgType.Wait.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                            }
                        }
                        else
                        {
                            objTestResult_3.UpdateTestResult(objTestResult_2.TestResult);
                        }
                    }
                    else
                    {
                        objTestResult_3.UpdateTestResult(objTestResult_2.TestResult);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Handles assertion 4. It finds the EPRMode_Enter AMS, requires the EPR_Mode request at
        /// element 0, checks its fields, then checks the acknowledgement at element 1. A missing
        /// AMS gives WARNING and clears testStatus. A missing request element skips both field
        /// checks and leaves testStatus unchanged. The AMS is returned, or null if it was not
        /// found, and Validate passes it to assertions 5 to 7.
        /// </summary>
        private AtomicMessageSequence CheckEPREnterSequence_As4(CurrentIterationDetails objCurrentIterationDetail, PDTestResult asrt4Res, ref bool testStatus)
        {
            AtomicMessageSequence eprModeEnterAMS = null;
            try
            {
                int AssertionNum;
                int assertionSubStep;
                int iStAmsList = objCurrentIterationDetail.iStAmsList;
                int iSPAmsList = objCurrentIterationDetail.iSPAmsList;
                {
                    AssertionNum = 4;
                    eprModeEnterAMS = m_ObjPD2Helper.FindAMSForCheckID(asrt4Res, AssertionNum, objCurrentIterationDetail, out AssertionNum, out assertionSubStep, AMSName.EPRMode_Enter);
                    if (eprModeEnterAMS != null)
                    {
                        ValidateMsgSeq validMsg = new ValidateMsgSeq(MsgType.EPR_Mode, true, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec.EPR_Mode_Request);
                        int amsElementIndex = 0;            //EPR_Mode message
                        PDMessage psrdyrcvMsg;
                        bool iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(eprModeEnterAMS, amsElementIndex, asrt4Res, validMsg, out psrdyrcvMsg);
                        if (iRetVal)
                        {
                            EPREnterFieldsValidation(asrt4Res, psrdyrcvMsg);

                            // This runs after the request fields are checked. A FAIL already set
                            // by EPREnterFieldsValidation therefore also clears testStatus inside
                            // EPREnterRespValidation.
                            EPREnterRespValidation(asrt4Res, eprModeEnterAMS, ref testStatus);
                        }
                    }
                    else
                    {
                        asrt4Res.UpdateTestDesc(string.Format("{0} AMS not found", AMSName.EPRMode_Enter.DeclaredName()));
                        asrt4Res.UpdateTestResult(TestResult.WARNING);
                        testStatus = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eprModeEnterAMS;
        }

        /// <summary>
        /// Maps the request packet into the result under its own heading. It then compares the
        /// action field with 1 and the data field with 140, using the true flag; the
        /// acknowledgement checks pass false.
        /// </summary>
        private void EPREnterFieldsValidation(PDTestResult asrt4Res, PDMessage eprEnterMsg)
        {
            try
            {
                asrt4Res.MapPacketDetails(eprEnterMsg, null, null, true, "Enter fields validation");

                //Check Action Enter
                m_ObjPD2Helper.CheckPDOElement(asrt4Res, PDOEnum.EPRModeAction, 1, eprEnterMsg, 0, true, "");
                //Check data EPR sink operational PDP
                m_ObjPD2Helper.CheckPDOElement(asrt4Res, PDOEnum.EPRModeData, 140, eprEnterMsg, 0, true, "");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Element 1 of the enter AMS must be the EPR_Mode Enter Acknowledged, with action 2 and
        /// data 0. testStatus is cleared when the element is missing or when asrt4Res reads FAIL
        /// afterwards, which also counts earlier failures on the same result. It is public, but in
        /// this class only CheckEPREnterSequence_As4 calls it.
        /// </summary>
        public void EPREnterRespValidation(PDTestResult asrt4Res, AtomicMessageSequence amsCurrent, ref bool testStatus)
        {

            try
            {
                //received Enter Acknowledged
                ValidateMsgSeq validMsg = new ValidateMsgSeq(MsgType.EPR_Mode, false, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec.EPR_Mode_Enter_Acknowledged);
                int amsElementIndex = 1;            //EPR_Mode message
                PDMessage eprRespMsg;
                bool iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(amsCurrent, amsElementIndex, asrt4Res, validMsg, out eprRespMsg);
                if (iRetVal)
                {
                    m_ObjPD2Helper.CheckPDOElement(asrt4Res, PDOEnum.EPRModeAction, 2, eprRespMsg, 0, false, "");
                    m_ObjPD2Helper.CheckPDOElement(asrt4Res, PDOEnum.EPRModeData, 0, eprRespMsg, 0, false, "");
                    if (asrt4Res.TestResult == TestResult.FAIL)
                        testStatus = false;
                }
                else
                {
                    testStatus = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Handles assertions 5 and 9. If the enter AMS has a child VCONNSwap_Rsp, element 0 must
        /// be a VCONN_Swap timed from the GoodCRC of the enter AMS's element 1, and element 1 of
        /// the child should be a REJECT; assertion 9 is then NA. Otherwise a VDM from the mode's
        /// first message onward decides assertion 9. Found gives 9 PASS and 5 NA, not found fails
        /// both, and testStatus is cleared either way.
        /// </summary>
        void ValidateUUTVconnSwapMsg_As5_9(CurrentIterationDetails objCurentIterationDetail, PDTestResult asrt5Res, PDTestResult asrt9Res, AtomicMessageSequence eprModeEnterAMS, ref bool testStatus)
        {
            try
            {
                GetDesiredAMS_Param tmpparam = new GetDesiredAMS_Param(AMSName.VCONNSwap_Rsp, SOP_TYPE.NotSupported, false, false, true);
                AtomicMessageSequence VConnSwapAMS = eprModeEnterAMS.GetDesiredChildList(tmpparam);

                if (VConnSwapAMS != null)
                {
                    //The EPR_Mode (Enter) Message is expected to be followed by a 
                    //VCONN_Swap Message with the Reject bit set to show that the 
                    //UUT accepts that the sink will not swap VCONN. The VCONN_Swap 
                    //Message is to be followed by the UUT providing VCONN on CC for 
                    //at most tVCONNSourceOn followed by a PS_RDY Message.

                    ValidateMsgSeq validMsg = new ValidateMsgSeq(MsgType.VCONN_Swap, false, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec._Beyond_Setup);
                    int amsElementIndex = 0;            //VCONN_Swap message
                    PDMessage msgVconnSwap_Wait;
                    bool iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(VConnSwapAMS, amsElementIndex, asrt5Res, validMsg, out msgVconnSwap_Wait);
                    // If the VCONN_Swap is missing, only the element check's own record on
                    // asrt5Res remains. Assertion 9 is not touched and testStatus stays true.
                    if (iRetVal)
                    {
                        // Element 1 of the enter AMS is the acknowledgement from assertion 4. Its
                        // ObtainedPDMsgIndex indexes the port A total list, the same list Validate
                        // placed in msgList.
                        PDMessage vconnswapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeEnterAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                        int indexOfGoodCRCReqSrcPwrRdy;
                        bool reqStaus;
                        PDMessage gcrcMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList, vconnswapMsg.msgType, vconnswapMsg.ActualGlobalIndex, vconnswapMsg.IsTesterMsg, out indexOfGoodCRCReqSrcPwrRdy, out reqStaus);
                        if (gcrcMsg != null)
                        {
                            double timeGCRC_VConnSwap = gcrcMsg.dStopTime;
                            double timeVConnROWait = msgVconnSwap_Wait.dStartTime;
                            // For example, a GoodCRC ending at 10.000 and a VCONN_Swap starting at
                            // 10.004 give 0.004. A VCONN_Swap that starts before the GoodCRC ends
                            // gives a value below the 0.0 bound.
                            double calDiffVCONN_Swap = timeVConnROWait - timeGCRC_VConnSwap;
                            m_ObjPD2Helper.ValidateTimeDiff(asrt5Res, 0.0, 2000.0, calDiffVCONN_Swap, true);
                            //Assertion 9
                            validMsg = new ValidateMsgSeq(MsgType.REJECT, true, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec._Beyond_Setup);
                            amsElementIndex = 1;            //Reject message
                            PDMessage vconswapover;
                            // The REJECT presence is recorded against assertion 5, and the
                            // returned message is not used. Assertion 9 is set NA even if the
                            // REJECT is missing.
                            iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(VConnSwapAMS, amsElementIndex, asrt5Res, validMsg, out vconswapover);
                            asrt9Res.UpdateTestResult(TestResult.NA);
                            asrt9Res.UpdateTestDesc(string.Format("This test step is Not applicable"));
                        }
                        else
                        {
                            // This path leaves testStatus unchanged, so assertions 6 and 7 still
                            // run after this WARNING.
                            asrt5Res.UpdateTestDesc(string.Format("{0} did not send {1} of the {2}({3}) message at protocol index {4}", OriginType.Tester.DeclaredName(), MsgType.GOODCRC.DeclaredName(), MsgType.EPR_Mode.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Succeeded.DeclaredName(), vconnswapMsg.ActualGlobalIndex));
                            asrt5Res.UpdateTestResult(TestResult.WARNING);
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                    // The search starts at the mode's first message index, looking for a VDM. The
                    // result text reports it as the UUT's Discover Identity.
                    ValidateMsgSeq validMsg = new ValidateMsgSeq(MsgType.VDM, false, 0, SOP_TYPE.INTERRUPTABLE, objCurentIterationDetail.iStMsgList, MsgTypeSec._Beyond_Setup);
                    PDMessage eprMsg = m_ObjPD2Helper.GetPDMessage(objCurentIterationDetail.msgList, validMsg, SOP_TYPE.NotSupported, null, objCurentIterationDetail.iStMsgList);
                    if (eprMsg != null)
                    {
                        asrt9Res.UpdateTestResult(TestResult.PASS);
                        asrt9Res.UpdateTestDesc(string.Format("{0} sent {1} message", OriginType.UUT.DeclaredName(), VDM_CMD.DISCOVER_ID.DeclaredName()));

                        asrt5Res.UpdateTestResult(TestResult.NA);
                        asrt5Res.UpdateTestDesc(string.Format("This test step is not applicable"));
                        testStatus = false;
                    }
                    else
                    {
                        asrt5Res.UpdateTestResult(TestResult.FAIL);
                        asrt9Res.UpdateTestResult(TestResult.FAIL);
                        asrt9Res.UpdateTestDesc(string.Format("{0} did not initiated {1} message", OriginType.UUT.DeclaredName(), VDM_CMD.DISCOVER_ID.DeclaredName()));
                        testStatus = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Handles assertions 6 and 7. It looks within the mode's AMS range for an
        /// EPRMode_Enter_Failed sequence with secondary status Wait. If one is found, element 0
        /// must be EPR_Mode Enter Failed with action 4 and data 2. Assertion 7 then times from the
        /// GoodCRC of the original EPR_Mode request to the end of that message, against 0.0 to
        /// 500.0. If no sequence is found, 6 fails and 7 is NA.
        /// </summary>
        private void ValidateEprEnterFail_As_6_7(CurrentIterationDetails objCurentIterationDetail, PDTestResult asrt6Res, PDTestResult asrt7Res, AtomicMessageSequence eprModeEnterAMS)
        {
            try
            {
                int iStAmsList = objCurentIterationDetail.iStAmsList;
                int iSPAmsList = objCurentIterationDetail.iSPAmsList;
                //Assertion 6
                GetDesiredAMS_Param tmpParam = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.EPRMode_Enter_Failed, SOP_TYPE.NotSupported, false, false, false);
                AtomicMessageSequence eprModeEnterWaitAMS = m_ObjPD2Helper.GetDesiredAMS(tmpParam, false, 0, AMSStatus.NIL, false, true, AMSStatus_Secondary.Wait);
                if (eprModeEnterWaitAMS != null)
                {
                    // Two IgnoreList entries are added at the Enter Failed AMS index for
                    // VCONNSwap_Req: one excluding it from AMS validation and one from VCONN swap
                    // validation.
                    ComValIgnMod ig = new ComValIgnMod(eprModeEnterWaitAMS.AmsIndex, true, CommonValTypeEn.NotValidatedForAMS, false, null, false, AMSName.VCONNSwap_Req, MsgType.NotSupported, VDM_CMD.VCONNSwap_REQ, VDM_CMD_Type.INITIATOR);
                    this.m_ObjPD2Helper.IgnoreList.Add(ig);

                    //Valdiate the eprMode on new sequence AMS
                    ComValIgnMod ig1 = new ComValIgnMod(eprModeEnterWaitAMS.AmsIndex, true, CommonValTypeEn.NotValidatedForVconnSwap, false, null, false, AMSName.VCONNSwap_Req, MsgType.NotSupported, VDM_CMD.VCONNSwap_REQ, VDM_CMD_Type.INITIATOR);
                    this.m_ObjPD2Helper.IgnoreList.Add(ig1);

                    ValidateMsgSeq validMsg = new ValidateMsgSeq(MsgType.EPR_Mode, false, 0, SOP_TYPE.NotSupported, 0, MsgTypeSec.EPR_Mode_Enter_Failed);
                    int amsElementIndex1 = 0;            //EPR_Mode message
                    PDMessage eprRespMsg;
                    bool iRetVal = m_ObjPD2Helper.IsAMSElementPresentCheck(eprModeEnterWaitAMS, amsElementIndex1, asrt6Res, validMsg, out eprRespMsg);
                    if (iRetVal)
                    {
                        //Action Enter Failed
                        m_ObjPD2Helper.CheckPDOElement(asrt6Res, PDOEnum.EPRModeAction, 4, eprRespMsg, 0, false, "");
                        //Data Source failed to become VCONN source
                        m_ObjPD2Helper.CheckPDOElement(asrt6Res, PDOEnum.EPRModeData, 2, eprRespMsg, 0, false, "");
                    }
                    else
                    {

                    }
                    // Element 0 of the enter AMS is the request found in assertion 4. Its GoodCRC
                    // marks the start of the assertion 7 interval.
                    PDMessage psrdyMsgrcv = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    int indexOfGoodCRCReqSrcPwrRdy1;
                    bool reqStaus1;
                    PDMessage gcrcMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList, psrdyMsgrcv.msgType, psrdyMsgrcv.ActualGlobalIndex, psrdyMsgrcv.IsTesterMsg, out indexOfGoodCRCReqSrcPwrRdy1, out reqStaus1);
                    if (gcrcMsg != null)
                    {
                        double timeGCRC_psy = gcrcMsg.dStopTime;
                        double timePrSrc_PS_RDY = eprRespMsg.dStopTime;
                        // For example, a request GoodCRC ending at 2.100 and an Enter Failed
                        // message ending at 2.350 give 0.250, checked against the 0.0 to 500.0
                        // bounds.
                        double calDiff_Vconn = timePrSrc_PS_RDY - timeGCRC_psy;
                        m_ObjPD2Helper.ValidateTimeDiff(asrt7Res, 0.0, 500.0, calDiff_Vconn, true);
                    }
                    else
                    {
                        asrt7Res.UpdateTestDesc(string.Format("{0} did not send {1} of the {2}({3}) message at protocol index {4}", OriginType.UUT.DeclaredName(), MsgType.GOODCRC.DeclaredName(), MsgType.EPR_Mode.DeclaredName(), MsgTypeSec.EPR_Mode_Request.DeclaredName(), psrdyMsgrcv.ActualGlobalIndex));
                        // Without that GoodCRC the interval has no start, so assertion 7 is a
                        // WARNING rather than a FAIL.
                        asrt7Res.UpdateTestResult(TestResult.WARNING);
                    }
                }
                else
                {
                    // A missing Enter Failed sequence fails assertion 6 directly. Assertion 7
                    // becomes NA because it has no end point to time.
                    asrt6Res.UpdateTestResult(TestResult.FAIL);
                    asrt6Res.UpdateTestDesc(string.Format("{0} failed to send {1} {2}", OriginType.UUT.DeclaredName(), MsgType.EPR_Mode.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Failed.DeclaredName()));
                    asrt7Res.UpdateTestResult(TestResult.NA);
                    asrt7Res.UpdateTestDesc(string.Format("This test step is Not applicable"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
