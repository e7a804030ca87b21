/*
 * Checks a Source unit under test that advertises a PPS APDO, using the tester's PPS Request and
 * the unit's answer. PreConfigure stops the run when the captured source capabilities hold no PPS
 * profile. Validate then calls ValidationChanges_FirmwareConfig, which excludes the max-current
 * common check and runs ValidatePPSRequest for each mode iteration. ValidatePPSRequest finds the
 * PPS_Example_with_Current_Changes AMS, reads the request (element 0) and the response (element
 * 1), and calls ValidateTimeDiff for timing. ValidateTimeDiff in turn calls APDOCheck to confirm
 * that the requested object position is a PPS APDO. Each iteration yields a request check and a
 * response check.
 */
using System;
using System.Collections.Generic;

using NorveVo.AMS_validation;
using NorveVo;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC3_15_SPR_PPS_Minimum_Current_Limit_Check_iPpsCLMin : USBPD_2_TestCase
    {
        /// <summary>
        /// This means this test cae can be supported as what type of device?
        /// If it supports both transit the  m_SupportedPDVersion = SupportedPDMode.SOURCE_SINK;
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        public TEST_PD_PROT_SRC3_15_SPR_PPS_Minimum_Current_Limit_Check_iPpsCLMin(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil,
                                          PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.SOURCE;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns true without building any extra message group after the PD capture group.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = false;
            try
            {
                bRetVal = true;
              
            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return bRetVal;
        }
        public override bool Configure()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = base.Configure();
            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return bRetVal;
        }

        public override bool PreConfigure()
        {
            bool bRetVal = false;
            // This placeholder is replaced by the Find result, which is null when no PPS profile
            // exists.
            PowerProfile ppsProfile = new PowerProfile();
            try
            {
                // Takes the first DUT source power profile whose supply type is PPS.
                ppsProfile = m_ObjPD2Helper.srcPowProf_DUT.Find(match: x => x.supplyType == PowerSupplyType.PPS);
                if (ppsProfile == null)
                {
                    bRetVal = false;
                    // Tells two cases apart. Capabilities captured without a PPS APDO make the
                    // case not applicable (Informational). An empty capability list means the
                    // capture itself failed (Failed, re-run).
                    if (m_ObjPD2Helper.srcPowProf_DUT.Count > 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Informational);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("UUT does not support PPS APDO in Source Caps", -1, false);
                        
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Tester failed to capture UUT Source Caps, re-run the test", -1, false);
                    }
                }
                else
                {
                    bRetVal = true;
                    // The method returns true once a PPS profile is found, whatever
                    // base.PreConfigure returns.
                    base.PreConfigure();
                }
            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return bRetVal;
        }

        public override PDTestResult Validate()
        {
            PDTestResult combinedTestResults = new PDTestResult("TEST_PD_PROT_SRC3_15_SPR_PPS_Minimum_Current_Limit_Check_iPpsCLMin validation", "");
            try
            {
                base.Validate();

                ValidationChanges_FirmwareConfig(combinedTestResults);

            }
            catch (Exception errorDescription)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(errorDescription);
            }

            return combinedTestResults;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                Dictionary<int, PDModeDetails> dictModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                int iCapIndex = 0, iCapSequenceIndex = 0, stAmsSequenceIndex = -1, spAmsSequenceIndex = -1;
                // Added once before the loop, so the max-current common check is excluded for
                // every iteration.
                ComValIgnMod obj = new ComValIgnMod(CommonValTypeEn.Cnt_MaxCurrent);
                m_ObjPD2Helper.IgnoreList.Add(obj);

                for (int iCount = 0; iCount < dictModeDetails.Count; iCount++)
                {
                    PDTestResult objOneTestResult = new PDTestResult("", "");
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iCount, out stAmsSequenceIndex, out spAmsSequenceIndex, amsList, false);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCount, out iCapIndex, out iCapSequenceIndex, msgList, false);
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iCapIndex, iCapSequenceIndex, amsList, stAmsSequenceIndex, spAmsSequenceIndex);
                    objOneTestResult.TestName = dictModeDetails[iCount].TestConditionName;
                    // Each call appends two child results, the request check and the response
                    // check, to this iteration's result.
                    this.ValidatePPSRequest(objCurrentIterationDetail, objOneTestResult);
                    baseTestResult.AddTest(objOneTestResult);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidatePPSRequest(CurrentIterationDetails currentIterationDetails, PDTestResult pDTestResult)
        { 
            
            try
            {

                // Check #1 covers the tester's PPS Request, including its timing and APDO target.
                // Check #2 covers the unit's answer.
                PDTestResult objOneTestResult = new PDTestResult("PPS Request check", "TEST.PD.PROT.SRC.3.15#1");
                PDTestResult objOneTestResult2 = new PDTestResult("Response Check", "TEST.PD.PROT.SRC.3.15#2");

                int checkId = 1;
                int checkScopeIndex = 0;
                int seqIndex = 0;

                // Any result written by FindAMSForCheckID goes to the iteration result, not to the
                // two check results created above.
                var amsCurrent = m_ObjPD2Helper.FindAMSForCheckID(pDTestResult, checkId, currentIterationDetails, out checkScopeIndex, out seqIndex
                                                                                    , AMSName.PPS_Example_with_Current_Changes);
                if (amsCurrent != null)
                {
                    // Element 0 of the AMS holds the capture index of the tester's PPS Request.
                    int indexFinalPDReq = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // An index of -1 makes this lookup throw. The catch then skips adding both
                    // check results for this iteration.
                    PDMessage finalPDReq = currentIterationDetails.msgList[indexFinalPDReq];

                    if (finalPDReq != null)
                    {
                        // Starts check 1 as Informational. ValidateTimeDiff and APDOCheck may then
                        // update it with timing and APDO findings.
                        objOneTestResult.UpdateTestResult(TestResult.Informational);

                        ValidateTimeDiff(currentIterationDetails, objOneTestResult, amsCurrent);

                        // Element 1's obtained index is the unit's response. A value of -1 means
                        // no response was matched, which gives a Warning.
                        int indexGoodCrc = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        if (indexGoodCrc == -1)
                        {
                            objOneTestResult2.UpdateTestResult(TestResult.Warning);
                            objOneTestResult2.UpdateTestDesc($"DUT failed to Respond for {finalPDReq.msgType.DeclaredName()} at Protocol Index {indexFinalPDReq}", -1, false);
                        }
                        else
                        {
                            // Reads the same captured list that msgList refers to.
                            PDMessage dutResponse = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indexGoodCrc];

                            // Only Accept is Informational. Any other reply type gives a Warning,
                            // and its type and index are reported.
                            if (dutResponse.msgType == MsgType.ACCEPT)
                            {
                                objOneTestResult2.UpdateTestResult(TestResult.Informational);
                                objOneTestResult2.UpdateTestDesc($"DUT Responded With {dutResponse.msgType.DeclaredName()} at Protocol Index {indexGoodCrc}", -1, false);
                            }
                            else
                            {
                                objOneTestResult2.UpdateTestResult(TestResult.Warning);
                                objOneTestResult2.UpdateTestDesc($"DUT Responded With {dutResponse.msgType.DeclaredName()} at Protocol Index {indexGoodCrc}", -1, false);
                            }
                        }
                    }
                    else
                    {
                        objOneTestResult.UpdateTestResult(TestResult.Failed);
                        objOneTestResult.UpdateTestDesc("Check the Request AMS and confirm the failure", -1, false);

                        // The response check mirrors the request check's outcome when there is no
                        // request to answer.
                        objOneTestResult2.UpdateTestResult(objOneTestResult.TestResult);
                    }
                }
                else
                {
                    // With no PPS AMS found, the code takes an AMS of any name in the iteration
                    // range and looks for the last SinkTxNG extended message at or before that
                    // AMS's stop index. If no AMS is returned, the predicate never matches, so the
                    // result is Failed.
                    GetDesiredAMS_Param getDesiredAMS_ParamObj = new GetDesiredAMS_Param(currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList
                                                                                        , AMSName.Unknown, SOP_TYPE.SOP, false, false, false);
                    amsCurrent = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_ParamObj);
                    PDMessage finalPDReject = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(match: x => x.msgTypeSec == MsgTypeSec.EXT6_SNKTxNG_Cap && amsCurrent != null && x.ActualGlobalIndex <= amsCurrent.GlobalSpIndex);
                        if (finalPDReject != null)
                    {
                        objOneTestResult.UpdateTestResult(TestResult.Warning);
                        objOneTestResult.UpdateTestDesc("UUT Asserted SinkTxNG", -1, false);
                        objOneTestResult2.UpdateTestResult(objOneTestResult.TestResult);
                    }
                    else
                    {
                        objOneTestResult.UpdateTestResult(TestResult.Failed);
                        objOneTestResult.UpdateTestDesc("Check the Request AMS and confirm the failure", -1, false);
                        objOneTestResult2.UpdateTestResult(objOneTestResult.TestResult);
                    }
                }

                // Both check results are appended on every path that does not throw.
                pDTestResult.AddTest(objOneTestResult);
                pDTestResult.AddTest(objOneTestResult2);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Measures the time from the previous AMS's GoodCRC to the PPS Request and compares it
        /// with tPPSRequest. It then runs APDOCheck against the previous AMS's first message. The
        /// returned flag is true only when the timing is within the limit.
        /// </summary>
        private bool ValidateTimeDiff(CurrentIterationDetails currentIterationDetails, PDTestResult valOneTestResult, AtomicMessageSequence secondpdReqMsg)
        {
            bool bRetVal = false;
            try
            {
                int indexFinalPDReq = secondpdReqMsg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage finalPDReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indexFinalPDReq];

                // Searches the iteration's AMS list from its start up to the PPS AMS's own index,
                // to reach the sequence that precedes the request.
                GetDesiredAMS_Param getDesiredAMS_ParamObj = new GetDesiredAMS_Param(currentIterationDetails.iStAmsList, secondpdReqMsg.AmsIndex
                                                                                    , AMSName.Unknown, SOP_TYPE.SOP, false, false, false);
                var prevAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_ParamObj);
                if (prevAMS != null)
                {
                    // Element 0 of the preceding AMS is the message that APDOCheck treats as the
                    // source capabilities holding the PDO list.
                    int index_prevMsgTVSCable = prevAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage prevTVSCable = currentIterationDetails.msgList[index_prevMsgTVSCable];

                    // Element 1's GoodCRCInd gives the GoodCRC message whose stop time marks the
                    // start of the interval.
                    int index_prevMsgCrc = prevAMS.ExpAMS.AmsElement[1].GoodCRCInd;
                    PDMessage prevCRCCable = currentIterationDetails.msgList[index_prevMsgCrc];

                    if (prevCRCCable != null)
                    {
                        // Abs makes the gap positive either way. For example, a GoodCRC stopping
                        // at 120.5 and a request starting at 130.0 give 9.5, which is then
                        // compared with tPPSRequest.
                        double timeDiff = Math.Abs(prevCRCCable.dStopTime - finalPDReq.dStartTime);

                        if (timeDiff > PDSpecLimits.tPPSRequest)
                        {
                            // The interval is rounded to four decimals for the message, so 9.51237
                            // is shown as 9.5124.
                            valOneTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0} message within tPPSRequest.Obtained interval {1}ms", MsgType.GETSNKCAP.DeclaredName(), Math.Round(timeDiff, 4)), -1, false);
                            valOneTestResult.UpdateTestResult(TestResult.Failed);
                        }
                        else
                        {
                            bRetVal = true;
                            valOneTestResult.UpdateTestResult(TestResult.Informational);
                            valOneTestResult.UpdateTestDesc(string.Format("Tester initiated {0} message within tPPSRequest.Obtained interval {1}ms", MsgType.GETSNKCAP.DeclaredName(), Math.Round(timeDiff, 4)), -1, false);
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Failed);
                        valOneTestResult.UpdateTestDesc("Check the Request AMS and confirm the failure", -1, false);
                    }

                    // APDOCheck runs whatever the timing outcome, and it updates the same result
                    // object.
                    APDOCheck(finalPDReq, prevTVSCable, valOneTestResult);
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Warning);
                    valOneTestResult.UpdateTestDesc(string.Format("Check the {0} AMS and confirm the failure", AMSName.Unknown.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads the 1-based Object Position from the request and looks up that PDO in the source
        /// capabilities message. Its APDO augmented type is classified, and a PPS type gives
        /// Informational while any other type gives Failed.
        /// </summary>
        private bool APDOCheck(PDMessage secondRequest, PDMessage srcCap, PDTestResult valOneTestResult)
        {


            bool bRetVal = false;
            try
            {
                int elementIndex = -1;
                PDOElement pDORDOPosInd = null;
                // If the request carries no Object Position element, elementIndex stays at -1.
                UsbPDHelper.TryGetPayloadMsgElement(secondRequest.PdoList, PDOEnum.ObjPos, out pDORDOPosInd);
                if(pDORDOPosInd!=null)
                {
                    elementIndex = (int)pDORDOPosInd.ParamValue;
                }
                
                PDOElement pDO = new PDOElement();
                // Converts the 1-based position to a list index. With 4 PDOs, position 4 reads
                // index 3, while position 5 (4 > 4 is false) or position 0 keeps the empty default
                // element.
                if (srcCap.PdoList.Count > elementIndex - 1 && elementIndex > 0)
                {
                    pDO = srcCap.PdoList[elementIndex - 1].GetPDOElement(PDOEnum.APDO_AugType, "");
                }

                // The supply type comes from the APDO augmented-type field of the selected PDO.
                PowerSupplyType typeOfCap = UsbPDHelper.GetSupplyType(pDO.ParamValue);

                if (typeOfCap == PowerSupplyType.PPS)
                {
                    bRetVal = true;

                    valOneTestResult.UpdateTestResult(TestResult.Informational);
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Failed);
                    valOneTestResult.UpdateTestDesc("Tester failed to send PPS Request", -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }
    }
}
