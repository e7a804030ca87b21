/*
 * Checks a sink that sends a Request with the GiveBack flag set and an Operating Current above its
 * Minimum Operating Current. After the tester sends GotoMin, the sink must acknowledge with a
 * GoodCRC and keep its measured peak current at or below that minimum. PreConfigure reads the
 * capability-mismatch VIF field into giveBack, which is used only in description text. Validate
 * loops over the supported-PD-mode entries and calls ValidateGotoMin for each one. That method
 * runs TesterPreChecks and then RequestMessageValidation, which stores minCur.
 * ValidateUUT_OperatingCurrent reads minCur afterwards, and it is only reached after the Request
 * check succeeds.
 */
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// TEST.PD.PROT.SNK3.8
    /// </summary>
    /*TEST DESCRIPTION
The purpose of this test is to verify that a Sink UUT does (i) transition to Sink Minimum Operating
current when it initiates power negotiation using a Sink Request (Capability Mismatch) Message and a Source
responds with a Reject Message. This test is only applicable for Sink UUTs designed to support Capability
Mismatch scenarios. */
    class TEST_PD_PROT_SNK_3_8_GotoMin_Message : USBPD_2_TestCase
    {
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// The constructor fixes the PD version at 2.0 and stores the firmware-implementation flag
        /// that Configure later checks.
        /// </summary>
        public TEST_PD_PROT_SNK_3_8_GotoMin_Message(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USBPD_2_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                // When the VIF lookup gives null, the status becomes Status.NA, which
                // RequestMessageValidation reports as a missing VIF field.
                var status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.VIF_SNKReqCapMisAssert) ?? Status.NA;
                giveBack = (status);
                retVal = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// No message group is built for this test; the method only returns true.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {
                retVal = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                
                // When the firmware flag is off, base.Configure is not called and the method
                // returns false.
                if (IsFWImple)
                {
                    retVal = true;
                        base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Unlike Configure, Validate does not check the firmware flag; every run goes through the
        /// per-entry checks once the base assertion check passes.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult baseTestResult = new TestCaseHelper.PDTestResult("GotoMin Message", "");
            try
            {
                base.Validate();
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                {
                    return baseTestResult;
                }
                ValidationChanges_FirmwareConfig(baseTestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }

        /// <summary>
        /// The loop reads dicUniqueSeq[i] by key, so the keys must run from 0 to Count - 1. A
        /// missing key throws KeyNotFoundException, which the catch logs, and no later entries are
        /// checked. Each entry gets its own testCaseResult, which is added to baseTestResult.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult baseTestResult)
        {
            try
            {
                int iPort2 = 0, RTPort2 = 0;
                int iStAmsList = -1; int iSPAmsList = -1;
                List<AtomicMessageSequence> ObtainedAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dicUniqueSeq = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> totalmsglist = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                for (int i = 0; i < dicUniqueSeq.Count; i++)
                {
                    TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult("", "");
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, ObtainedAmsList);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iPort2, out RTPort2, totalmsglist);
                    CurrentIterationDetails curentIterationDetailint = new CurrentIterationDetails(totalmsglist, iPort2, RTPort2, ObtainedAmsList, iStAmsList, iSPAmsList);
                    testCaseResult.TestName = dicUniqueSeq[i].TestConditionName;
                    // The entry's bring-up procedure is passed on so that TesterPreChecks can
                    // judge the Request against it.
                    ValidateGotoMin(curentIterationDetailint, testCaseResult, dicUniqueSeq[i].BuProc);
                    baseTestResult.AddTest(testCaseResult);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        
        /// <summary>
        /// The first check (#1) covers the Request: TesterPreChecks fills requestMessage and
        /// CrcMessage by ref, then RequestMessageValidation checks the payload. The second check
        /// (#2) runs only if both pass. It finds the GotoMin sequence, requires a sink-sent GoodCRC
        /// for it, and then compares the measured current with minCur.
        /// </summary>
        private void ValidateGotoMin(CurrentIterationDetails objCurentIterationDetailint, TestCaseHelper.PDTestResult testCaseResult, BringUpProcedure bringUpProcedure)
        {
            int iStAmsList = objCurentIterationDetailint.iStAmsList;
            int iSPAmsList = objCurentIterationDetailint.iSPAmsList;
            TestCaseHelper.PDTestResult valOneTestResult = new TestCaseHelper.PDTestResult(string.Format("UUT {0} PD Message check", MsgType.Request.DeclaredName()), "TEST.PD.PROT.SNK3.8#1");
            TestCaseHelper.PDTestResult valSecTestResult = new TestCaseHelper.PDTestResult("UUT current transition check", "TEST.PD.PROT.SNK3.8#2");
            int FindCheckid = 1;
            int rprotocol = 0;
            int gprotocol = 0;
            bool isSnkRequest = false;
            PDMessage requestMessage = null;
            PDMessage CrcMessage = null;
            if (iStAmsList >= 0 || !(iStAmsList < 0))
            {
                isSnkRequest = m_ObjPD2Helper.TesterPreChecks(objCurentIterationDetailint, valOneTestResult, bringUpProcedure, ref requestMessage, ref CrcMessage);
            }
            else
            {
                valOneTestResult.UpdateTestDesc("Please check the Bring_up_Procedure");
                valOneTestResult.UpdateTestResult(TestResult.Fail);
            }
            testCaseResult.AddTest(valOneTestResult);

            if (isSnkRequest)
            {
                // A true result here also means minCur now holds this Request's minimum current.
                isSnkRequest =RequestMessageValidation(requestMessage, valOneTestResult);
                if (isSnkRequest)
                {
                    // The returned sequence is used only as a null check that an SPR_PS_RDY
                    // sequence exists in the range.
                    AtomicMessageSequence amsFind = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, FindCheckid, objCurentIterationDetailint, out rprotocol, out gprotocol, AMSName.SPR_PS_RDY);
                    if (amsFind != null)
                    {
                        GetDesiredAMS_Param getDeamsparam = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.GotoMin, SOP_TYPE.SOP, false, false, false);
                        // When no completed GotoMin sequence is found, the second check is Manual,
                        // since the tester did not start it.
                        AtomicMessageSequence dAMS = m_ObjPD2Helper.GetDesiredAMS(getDeamsparam, true, 0, AMSStatus.OK, false, true);
                        if (dAMS != null)
                        {
                            // Element 0 of the GotoMin sequence is the tester's GotoMin message,
                            // whose global index drives the GoodCRC search.
                            int attemptedglobalIndex = dAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage attemptedPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(attemptedglobalIndex);
                            PDMessage FromCrcMsg = null;
                            int fromcrc;
                            bool hardReset;
                             // This call goes to PDStateMachine and passes the sender flag of the
                             // GotoMin message; its last argument is false, where SNK3.7 passes
                             // true.
                             FromCrcMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetailint.msgList, attemptedPDMsg.msgType, attemptedPDMsg.ActualGlobalIndex, attemptedPDMsg.IsTesterMsg, out fromcrc, out hardReset, false);
                            // A returned GoodCRC counts only when it was not sent by the tester.
                            if (FromCrcMsg != null && !FromCrcMsg.IsTesterMsg)
                            {
                                valSecTestResult.UpdateTestResult(TestResult.Pass);
                                valSecTestResult.UpdateTestDesc(string.Format("UUT responded  GoodCRC message for GotoMin message at #{0}", FromCrcMsg.ActualGlobalIndex));
                                // The current check updates the same result again, so its Pass or
                                // Fail replaces the GoodCRC pass set just above.
                                ValidateUUT_OperatingCurrent(FromCrcMsg, valSecTestResult);
                            }
                            else
                            {
                                valSecTestResult.UpdateTestResult(TestResult.Fail);
                                valSecTestResult.UpdateTestDesc(string.Format("UUT failed respond GoodCRC message for GotoMin message #{0}", attemptedPDMsg.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            valSecTestResult.UpdateTestResult(TestResult.Manual);
                            valSecTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0} PD Message", MsgType.GotoMin.DeclaredName()));
                        }
                        // The second result is added only when an SPR_PS_RDY sequence was found;
                        // otherwise the report holds only the Request check.
                        testCaseResult.AddTest(valSecTestResult);
                    }
                }
            }
        }
        /// <summary>
        /// Holds the VIF capability-mismatch status read in PreConfigure; it changes only
        /// description text, never a pass or fail.
        /// </summary>
        Status giveBack;
        /// <summary>
        /// This is the minimum-current field value from the last valid Request, converted from
        /// 10 mA units to amps. It is compared directly against measured amps.
        /// </summary>
        double minCur;
        /// <summary>
        /// Checks the GiveBack flag of the Request and whether its Operating Current is higher than its Minimum Operating Current
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <param name="valOneTestResult"></param>
        /// <returns></returns>
        private bool RequestMessageValidation(PDMessage requestMessage, TestCaseHelper.PDTestResult valOneTestResult)
        {
            bool retVal = false;
            try
            {
                // Each lookup's out element is treated as absent when it is null; the checks below
                // test for that before reading ParamValue.
                UsbPDHelper.TryGetPayloadMsgElement(requestMessage.PdoList, PDOEnum.GIVE_BACK_FLAG_B27, out PDOElement GIVE_BACK_FLAG_B27);
                UsbPDHelper.TryGetPayloadMsgElement(requestMessage.PdoList, PDOEnum.OPER_CURR_B19_10, out PDOElement OPER_CurrMsg);
                UsbPDHelper.TryGetPayloadMsgElement(requestMessage.PdoList, PDOEnum.MIN_OPER_CURR_B9_0, out PDOElement MIN_Curr);

                // The flag must equal exactly 1; a missing flag falls to the else branch, where
                // the null-conditional prints an empty value.
                if ((GIVE_BACK_FLAG_B27 != null) && (GIVE_BACK_FLAG_B27.ParamValue == 1))
                {
                    if (giveBack == Status.NA)
                    {
                        valOneTestResult.UpdateTestDesc(string.Format("VIF field {0} is missing", USB_PD_Module_C2_Enums.VIF_SNKReqCapMisAssert.DeclaredName()));
                    }
                    else
                    {
                        valOneTestResult.UpdateTestDesc(string.Format("VIF field {0} is {1}", USB_PD_Module_C2_Enums.VIF_SNKReqCapMisAssert.DeclaredName(), giveBack.DeclaredName()));
                    }
                    if (OPER_CurrMsg != null)
                    {
                        // The comparison is strict. For example, Operating 150 with Minimum 100
                        // passes and gives minCur = 100 * 0.01 = 1.0, while 100 with 100 fails.
                        if (MIN_Curr != null && OPER_CurrMsg.ParamValue > MIN_Curr.ParamValue)
                        {
                            // minCur is assigned only here, so a failed validation leaves the
                            // value from an earlier entry; the current check is not reached in
                            // that case.
                            minCur = MIN_Curr.ParamValue * 0.01;
                            retVal = true;
                            valOneTestResult.UpdateTestDesc("The Operating Current (B19..10) is " + OPER_CurrMsg.ToString() + " higher than Minimum Operating Current (B9..0)" + MIN_Curr.ToString());
                        }
                        else
                        {
                            retVal = false;
                            valOneTestResult.UpdateTestDesc("The Operating Current (B19..10) is not higher than Minimum Operating Current (B9..0)");
                        }
                    }
                    else
                    {
                        retVal = false;
                        valOneTestResult.UpdateTestDesc(string.Format("Check the {0} field in the {1} PD Message. Protocol index {2}", PDOEnum.OPER_CURR_B19_10.DeclaredName(), SelvaDex.MsgType.Request.DeclaredName(), requestMessage.ActualGlobalIndex));
                    }
                }
                else
                {
                    retVal = false;
                    valOneTestResult.UpdateTestDesc(string.Format("GiveBack flag is {0} in {1} Data Object at protocol index {2}", GIVE_BACK_FLAG_B27?.ParamValue, requestMessage.msgType.DeclaredName(), requestMessage.ActualGlobalIndex));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// The current samples come from GetAverageValue, which ends at the GoodCRC's stop time.
        /// Its return value (min1) is printed as avg, and the out values min2 and max2 are printed
        /// as min and max. Only the maximum is judged.
        /// </summary>
        private void ValidateUUT_OperatingCurrent(PDMessage goodCRCPdMsg, TestCaseHelper.PDTestResult valTestResult)
        {
            try
            {
                
                double maxAmp = 0, max2 = 0, min2 = 0, min1 = 0;
              
                    min1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, goodCRCPdMsg.dStopTime, 0.025, out min2, out max2, true);
                    maxAmp = max2;
                
                // The peak must not exceed minCur. With minCur 0.5, a max of 0.48 or exactly 0.5
                // passes and 0.52 fails.
                if (maxAmp > minCur)
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc(string.Format("UUT is drawing the current more than requested minimum operating current. Obtained value min - {0}A, max - {1}A, avg - {2}A", min2, max2, min1));
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc(string.Format("UUT is drawing the current less than requested minimum operating current. Obtained value min - {0}A, max - {1}A, avg - {2}A", min2, max2, min1));
                }
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


    }

}
