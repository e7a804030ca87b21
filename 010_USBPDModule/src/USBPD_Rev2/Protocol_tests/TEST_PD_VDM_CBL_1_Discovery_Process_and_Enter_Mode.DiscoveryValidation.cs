/*
 * Checks captured USB PD traffic on port A for a cable discovery and mode entry flow, and records
 * PASS, FAIL or AUTOERR results with descriptions on PDTestResult objects. Each check scans a
 * range of atomic message sequences (AMS) from the stream server. It reads the initiator message
 * from element 0 and the response from element 1 of the matched AMS, then grades the response's
 * VDM command type against VIF settings. Discover SVID hands its ACK response back through a ref
 * parameter. Discover Mode outputs a mode count, and Validate_EnterMode takes that count as the
 * minimum number of Enter Mode sequences. Busy responses are graded by the shared helper from
 * objCurrentIterationDetail's message and AMS lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using Newtonsoft.Json;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using static SelvaDex.USB_PD_Module_C2_Enums;
using Status = SelvaDex.Status;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// This class is for VDM Test cases
    /// </summary>
    partial class TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        #region Validation

        /// <summary>
        /// Grades the Discover ID exchange in the AMS range. It returns true only when the DUT
        /// answered with ACK, so a false result tells the caller to stop after Busy, NAK, an
        /// incomplete sequence, a missing AMS or an exception. An ACK response also gets a child
        /// result from Discover_ID_ACK_Check, which checks it against the given spec revision.
        /// </summary>
        private bool Validate_DiscoverIDCheck(PDTestResult objtestCase, int iStAMS, int iSpAMS, PD_Spec_Revision pdSpecRev)
        {
            // Stays true when the response type is none of Busy, NAK or ACK, even though no result
            // is recorded for that case.
            bool retVal = true;
            try
            {
                // SOP is the default target; it is switched to SOP' below.
                SOP_TYPE sop = SOP_TYPE.SOP;

                // Both VIF lookups return nullable statuses, and a null status never equals
                // Status.Enable, so a missing element keeps SOP.
                Status? dpUfpStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(Dp_connection_as_UFP_capable);
                Status? dpDfpStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(Dp_connection_as_DFP_capable);

                // The && binds tighter than ||, so this reads as Cable OR (UFP-capable AND
                // DFP-capable). For example, a non-cable DUT with only UFP enabled stays on SOP.
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable
                    || dpUfpStatus == Status.Enable && dpDfpStatus == Status.Enable)
                {
                    sop = SOP_TYPE.SOP_prime;
                }

                // The AMS lookup needs the name and the SOP type together. If the SOP choice above
                // is wrong, no AMS matches and the AUTOERR branch runs.
                GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.DISCOVER_ID_EXIT_MODE, sop);

                //Get the corresponding AMS object
                AtomicMessageSequence objSPAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param);

                //Validate whether the obtained AMS status is correct or not
                if (objSPAMS != null)
                {
                    // The index is read here but not used later in this method.
                    int nCurrentAMSIndex = objSPAMS.AmsIndex;

                    // Any completion status other than validation success is passed to
                    // UpdateInComplete_Seq, which records the incomplete sequence.
                    if (objSPAMS.AMSCompletionStatus == AMSStatus.AMS_VALIDATION_SUCCESS)
                    {
                        //Get the Message that initiated the Current AMS, index will be 0 always for the current AMS
                        int Index = objSPAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // TotalmsgList is indexed directly. An out-of-range index throws, and the
                        // catch below then makes the method return false.
                        PDMessage messages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Index];

                        //Map the packet details
                        objtestCase.MapPacketDetails(messages);

                        //Get the responder message
                        int iIndex = objSPAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        // Element 1 of the expected AMS holds the DUT's reply to the tester's
                        // request.
                        PDMessage respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iIndex];

                        // For a Busy reply, ValidateDiscoverID_nBusyCount decides the verdict from
                        // the whole iteration's message and AMS lists. The method still returns
                        // false here because no ACK data exists to check.
                        if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_BUSY)
                        {
                            // Stays false unless the busy-count helper sets it through the ref
                            // argument.
                            bool result = false;
                            objtestCase.UpdateTestDesc(string.Format("DUT sent {0} message for the Tester initiated Discover ID message at protocol index {1}", respMsg.vdmCmdType.DeclaredName(), respMsg.ActualGlobalIndex));
                            m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, objSPAMS.m_AMSName, objSPAMS.SopType, true, false, ref result);

                            if (result)
                            {
                                objtestCase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.FAIL);
                            }

                            // Returning false on Busy stops the caller even when the busy handling
                            // passed.
                            retVal = false;
                        }
                        else if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_NAK)
                        {
                            // A NAK to Discover ID is always a failure here, with no VIF
                            // condition.
                            objtestCase.UpdateTestDesc(string.Format("[FAIL] : {0} respond with 'Responder NAK' message for the Tester initiated Discover ID at protocol index {1}", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                            objtestCase.UpdateTestResult(TestResult.FAIL);
                            retVal = false;
                        }
                        else if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_ACK)
                        {
                            objtestCase.UpdateTestDesc(string.Format("[PASS] : {0} respond with 'Responder ACK' message for the Tester initiated Discover ID at protocol index {1}", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                            objtestCase.UpdateTestResult(TestResult.PASS);
                            // The ACK field checks go into a separate child result, so their
                            // outcome is reported apart from the response-type verdict.
                            PDTestResult objResp = new PDTestResult("Check the 'Responder ACK' message", "");
                            Discover_ID_ACK_Check(respMsg, objResp, pdSpecRev);
                            objtestCase.AddTest(objResp);
                        }

                    }
                    else
                    {
                        // The sequence ran but did not validate, so no message indices from it are
                        // trusted.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase, objSPAMS);
                        retVal = false;
                    }
                }
                else
                {
                    // A null AMS means the tester's own request was not found, so the fault is put
                    // on the automation rather than the UUT.
                    objtestCase.UpdateTestResult(TestResult.AUTOERR);
                    objtestCase.UpdateTestDesc(string.Format("{0} failed to initiate Discover ID", OriginType.AUTOMATION.DeclaredName()));
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. The test result keeps whatever state it had when
                // the exception was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Grades the Discover SVID exchange against the VIF field Modal_Operation_Supported. It
        /// returns true only for an ACK reply, and only in that case does it assign
        /// DiscoverSVIDResp, so callers should read the ref value only after a true return.
        /// </summary>
        private bool Validate_DiscoverSVIDCheck(PDTestResult objtestCase, int iStAMS, int iSpAMS, ref PDMessage DiscoverSVIDResp)
        {
            // An exception is logged and clears this flag, so the method then returns false.
            bool retVal = true;
            try
            {
                // The raw status is kept because the NAK and ACK branches compare it directly.
                Status? modalOperationSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(Modal_Operation_Supported);
                // This result is not read again in this method.
                bool BSOP_Support = ModuleHelper.TryGetVIFElementStatus_New(modalOperationSupported, objtestCase, Modal_Operation_Supported, true);
                SOP_TYPE sop = SOP_TYPE.SOP;

                Status? dpUfpStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(Dp_connection_as_UFP_capable);
                Status? dpDfpStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(Dp_connection_as_DFP_capable);

                // Same SOP' selection as the Discover ID check. Both methods must agree, or they
                // would look up sequences on different SOP types.
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable
                    || dpUfpStatus == Status.Enable && dpDfpStatus == Status.Enable)
                {
                    sop = SOP_TYPE.SOP_prime;
                }

                GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.DISCOVER_SVID_EXIT_MODE, sop);

                //Get the corresponding AMS object
                AtomicMessageSequence objSPAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param);

                //Validate whether the obtained AMS status is correct or not
                if (objSPAMS != null)
                {
                    // Read here but not used in this method.
                    int nCurrentAMSIndex = objSPAMS.AmsIndex;

                    if (objSPAMS.AMSCompletionStatus == AMSStatus.AMS_VALIDATION_SUCCESS)
                    {
                        //Get the Message that initiated the Current AMS, index will be 0 always for the current AMS
                        int Index = objSPAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage messages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Index];

                        //Map the packet details
                        objtestCase.MapPacketDetails(messages);

                        //Get the responder message
                        int iIndex = objSPAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                        // Direct list indexing; an out-of-range index throws and the catch returns
                        // false.
                        PDMessage respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iIndex];

                        // Busy is graded the same way as in the Discover ID check, through the
                        // busy-count helper and the current iteration's lists.
                        if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_BUSY)
                        {
                            bool result = false;
                            objtestCase.UpdateTestDesc(string.Format(" {0} respond with 'Responder Busy' message for the Tester initiated Discover SVID at protocol index {1}", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                            m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, objSPAMS.m_AMSName, objSPAMS.SopType, true, false, ref result);

                            if (result)
                            {
                                objtestCase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.FAIL);
                            }

                            // Busy gives no SVID list, so the caller gets false and no response.
                            retVal = false;

                        }
                        else if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_NAK)
                        {
                            // NAK is acceptable only when the VIF declares no modal operation.
                            objtestCase.UpdateTestDesc(string.Format("{0} respond with 'Responder NAK' message for the Tester initiated Discover SVID at protocol index {1}", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));

                            objtestCase.UpdateTestDesc(string.Format("Modal_Operation_Supported is {0}", modalOperationSupported?.DeclaredName()));
                            // A null status is neither Disable nor Enable, so a missing VIF field
                            // fails both the NAK branch and the ACK branch.
                            if (modalOperationSupported == Status.Disable)
                            {
                                objtestCase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.FAIL);
                            }

                            retVal = false;
                        }
                        else if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_ACK)
                        {
                            objtestCase.UpdateTestDesc(string.Format("{0} respond with 'Responder ACK' message for the Tester initiated Discover SVID at protocol index {1}", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));

                            objtestCase.UpdateTestDesc(string.Format("Modal_Operation_Supported is {0}", modalOperationSupported?.DeclaredName()));
                            // ACK is expected only when modal operation is declared enabled.
                            if (modalOperationSupported == Status.Enable)
                            {
                                objtestCase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.FAIL);
                            }

                            // Passed back even when the verdict above was FAIL, so the caller can
                            // still look at the SVIDs the DUT returned.
                            DiscoverSVIDResp = respMsg;
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase, objSPAMS);
                        retVal = false;
                    }
                }
                else
                {
                    // Reached when no Discover SVID AMS matched the range and SOP type.
                    objtestCase.UpdateTestResult(TestResult.AUTOERR);
                    objtestCase.UpdateTestDesc(string.Format("{0} failed to initiate Discover ID", OriginType.AUTOMATION.DeclaredName()));
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Grades one Discover Mode reply against the declared modal-operation support. ACK passes
        /// only when BSOP_Support is true, NAK passes only when it is false, and any other non-Busy
        /// type fails. No path sets retVal to false, so the method returns true even after a logged
        /// exception. Its caller also ignores the return value.
        /// </summary>
        private bool Validate_DiscoverMode_InternalCheck_For_Each_SVID_Sink(PDTestResult objtestCase, PDMessage respMsg)
        {
            bool retVal = true;
            try
            {
                Status? modalOperationSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(Modal_Operation_Supported);

                // This flag drives the ACK and NAK verdicts below.
                bool BSOP_Support = ModuleHelper.TryGetVIFElementStatus_New(modalOperationSupported, objtestCase, Modal_Operation_Supported, true);

                // The Busy case has no AMS passed in, so the sequence holding this message is
                // found by its global protocol index.
                if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_BUSY)
                {
                    //Busy Message
                    AtomicMessageSequence obtainedmessageSequence = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, respMsg.ActualGlobalIndex);

                    objtestCase.UpdateTestDesc(string.Format("{0} responded with {1} for Tester initiated DiscoverMode at protocol index {2}", OriginType.UUT.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), respMsg.ActualGlobalIndex));

                    // Stays false if no AMS contains the message, so a Busy reply with no matching
                    // sequence is graded FAIL.
                    bool bResult = false;

                    // Only the if statement's next line is guarded by this condition.
                    if (obtainedmessageSequence != null)
                        m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList,
                                                               objCurrentIterationDetail.iSPAmsList,
                                                               obtainedmessageSequence.m_AMSName, obtainedmessageSequence.SopType, true, false, ref bResult);

                    if (bResult)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_ACK)
                {
                    // ACK means the DUT reports modes, which is correct only when modal operation
                    // is declared.
                    if (BSOP_Support)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                        objtestCase.UpdateTestDesc(string.Format("{0} responds with a Responder ACK message at protocol index {1} and the VIF field Modal_Operation_Supported = YES", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        objtestCase.UpdateTestDesc(string.Format("{0} responds with a Responder ACK message at protocol index {1} and the VIF field Modal_Operation_Supported = NO", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                    }
                }
                else if (respMsg.vdmCmdType == VDM_CMD_Type.VDM_CMD_NAK)
                {
                    // NAK is correct only when modal operation is not declared.
                    if (!BSOP_Support)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                        objtestCase.UpdateTestDesc(string.Format("{0} responds with a Responder NAK message at protocol index {1} and the VIF field Modal_Operation_Supported_SOP = NO", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        objtestCase.UpdateTestDesc(string.Format("{0} responds with a Responder NAK message at protocol index {1} and the VIF field Modal_Operation_Supported_SOP = YES", OriginType.UUT.DeclaredName(), respMsg.ActualGlobalIndex));
                    }
                }
                else
                {
                    // Any response type other than Busy, ACK or NAK is graded FAIL.
                    objtestCase.UpdateTestDesc(string.Format("{0} responded with {1} for Tester initiated DiscoverMode", OriginType.UUT.DeclaredName(), respMsg.vdmCmdType.DeclaredName()));
                    objtestCase.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Checks that the tester sent a Discover Mode for every SVID in m_ObjPD2Helper.uiSVIDLst,
        /// and grades each reply through a child test. It returns false if any validated reply is
        /// not an ACK or if an exception occurs. iModeCount receives the mode count taken from the
        /// last reply handled.
        /// </summary>
        public bool Validate_Discover_Mode_ForEach_SVID_Sink(PDTestResult objTestCase, int iStAMS, int iSpAMS, out int iModeCount)
        {
            bool retVal = true;
            // Assigned before the try block, because an out parameter must be set even when the
            // method exits through the catch.
            iModeCount = 0;
            try
            {
                List<AtomicMessageSequence> lstResult_DiscoverModeExitModeAMS = new List<AtomicMessageSequence>();

                // The stop index is inclusive, and GetAMSList_PortA is indexed directly, so both
                // bounds must be valid list indices.
                for (int iAmsIndex = iStAMS; iAmsIndex <= iSpAMS; iAmsIndex++)
                {
                    AtomicMessageSequence obtainedmessageSequence = m_ObjConfHelp.StrmServ.GetAMSList_PortA[iAmsIndex];

                    if (obtainedmessageSequence.m_AMSName == AMSName.DISCOVER_MODE_EXIT_MODE)
                    {
                        lstResult_DiscoverModeExitModeAMS.Add(obtainedmessageSequence);
                    }
                }

                if (lstResult_DiscoverModeExitModeAMS.Count > 0)
                {
                    // Needs at least one Discover Mode sequence per known SVID. For example, 2
                    // SVIDs with 1 captured sequence gives AUTOERR. If uiSVIDLst is empty, this
                    // check always passes.
                    if (lstResult_DiscoverModeExitModeAMS.Count >= m_ObjPD2Helper.uiSVIDLst.Count)
                    {
                        int iValidCount = 0;
                        for (int index = 0; index < lstResult_DiscoverModeExitModeAMS.Count; index++)
                        {
                            // Only sequences that both validated and were started by the tester
                            // are graded. All other sequences fall to the status classification in
                            // the else branch.
                            if (lstResult_DiscoverModeExitModeAMS[index].AMSCompletionStatus == AMSStatus.AMS_VALIDATION_SUCCESS && lstResult_DiscoverModeExitModeAMS[index].BIsTesterInit == true)
                            {
                                int Index = lstResult_DiscoverModeExitModeAMS[index].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                // Unlike direct indexing, this lookup can return null, which is
                                // handled just below.
                                PDMessage messages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(Index);

                                if (messages == null)
                                {
                                    objTestCase.UpdateTestResult(TestResult.AUTOERR);
                                    objTestCase.UpdateTestDesc(string.Format("{0} failed to send the Discover Mode, re-run the test case", OriginType.AUTOMATION.DeclaredName()));
                                    // Skips this sequence and grades the remaining ones.
                                    continue;
                                }

                                // PASS is recorded for the capture itself before the reply's
                                // content is looked at.
                                objTestCase.UpdateTestResult(TestResult.PASS);

                                int Index1 = lstResult_DiscoverModeExitModeAMS[index].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Index1];

                                // The first PDO is the VDM header, so the remaining entries count
                                // the modes. For example, a reply with a header and 2 mode VDOs
                                // gives 3 - 1 = 2. Each graded sequence overwrites the value, so
                                // the last one wins.
                                iModeCount = (respMsg.PdoList.Count - 1);

                                if (respMsg.vdmCmdType != VDM_CMD_Type.VDM_CMD_ACK)
                                {
                                    // A non-ACK reply makes the overall return false, but the loop
                                    // still grades the rest.
                                    retVal = false;
                                }

                                PDOElement pdoElement = null;
                                // Reads the SVID field from the VDM header of the tester's
                                // request, meaning which SVID this Discover Mode asked about.
                                UsbPDHelper.TryGetHeaderMsgElement(messages.PdoList[0], PDOEnum.VDM_HDR_SVID, out pdoElement);

                                // Only requests for SVIDs in the known list are counted and get a
                                // child Discover Mode test. Sequences for other SVIDs are skipped
                                // silently.
                                if (m_ObjPD2Helper.uiSVIDLst.Contains(pdoElement.ParamValue))
                                {
                                    iValidCount++;
                                    PDTestResult objDiscoverModeTest = new PDTestResult("Discover Mode Check", "");
                                    Validate_DiscoverMode_InternalCheck_For_Each_SVID_Sink(objDiscoverModeTest, respMsg);
                                    objTestCase.AddTest(objDiscoverModeTest);
                                }
                            }
                            else
                            {
                                // Ignored, missing or partial sequences are blamed on the UUT as
                                // FAIL. Any other non-success status is treated as an automation
                                // problem.
                                if ((lstResult_DiscoverModeExitModeAMS[index].AMSCompletionStatus == AMSStatus.TESTER_INITIATION_IGNORED)
                                    || (lstResult_DiscoverModeExitModeAMS[index].AMSCompletionStatus == AMSStatus.TESTER_MESSAGE_MISSING)
                                    || lstResult_DiscoverModeExitModeAMS[index].AMSCompletionStatus == AMSStatus.AMS_PARTIAL_SEQUENCE)
                                {
                                    objTestCase.UpdateTestResult(TestResult.FAIL);
                                    // The format string is joined with the AMS index before
                                    // formatting, so only the {0} placeholder is filled by the
                                    // argument.
                                    objTestCase.UpdateTestDesc(string.Format("{0} packet sequence issue : Check the AMS index : " + lstResult_DiscoverModeExitModeAMS[index].AmsIndex.ToString(), OriginType.UUT.DeclaredName()));
                                }
                                else
                                {
                                    objTestCase.UpdateTestResult(TestResult.AUTOERR);
                                    objTestCase.UpdateTestDesc(string.Format("{0} packet sequence issue : Check the AMS index : " + lstResult_DiscoverModeExitModeAMS[index].AmsIndex.ToString(), OriginType.AUTOMATION.DeclaredName()));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Fewer Discover Mode sequences than SVIDs means the tester did not cover
                        // every SVID, so a re-run is asked for.
                        objTestCase.UpdateTestResult(TestResult.AUTOERR);
                        objTestCase.UpdateTestDesc(string.Format("{0} did not initiate Discover Mode Initiator message for all the SVID's supported by UUT, re-run the test",
                        OriginType.AUTOMATION.DeclaredName()));
                    }
                }
                else
                {
                    // No Discover Mode sequence was found anywhere in the range.
                    objTestCase.UpdateTestResult(TestResult.AUTOERR);
                    objTestCase.UpdateTestDesc(string.Format("{0} failed to capture the Discover Mode", OriginType.AUTOMATION.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Grades the tester's Enter Mode sequences in the AMS range, needing at least iModeCount
        /// of them. The returned flag holds the verdict of the last response that set it. NAK sets
        /// it to true, ACK sets it from the Exit Mode check, and Busy leaves the previous value.
        /// With no graded response it stays false.
        /// </summary>
        public bool Validate_EnterMode(PDTestResult objTestCase, int iStAMS, int iSpAMS, int iModeCount)
        {
            // The flag is not reset per iteration, so a Busy reply inherits the previous
            // sequence's verdict. For example, an ACK that passed followed by a Busy grades the
            // Busy as PASS.
            bool bModeEntered = false;
            try
            {
                // Counts ACKed entries but is not used in any decision.
                int iModeEnteredCount = 0;

                List<AtomicMessageSequence> lstResult_EnterModeExitModeAMS = new List<AtomicMessageSequence>();

                for (int iAmsIndex = iStAMS; iAmsIndex <= iSpAMS; iAmsIndex++)
                {
                    AtomicMessageSequence obtainedmessageSequence = m_ObjConfHelp.StrmServ.GetAMSList_PortA[iAmsIndex];

                    if (obtainedmessageSequence.m_AMSName == AMSName.ENTER_MODE_EXIT_MODE)
                    {
                        lstResult_EnterModeExitModeAMS.Add(obtainedmessageSequence);
                    }
                }

                if (lstResult_EnterModeExitModeAMS.Count > 0)
                {
                    // For example, an iModeCount of 2 needs at least 2 Enter Mode sequences. An
                    // iModeCount of 0 lets any non-empty list through.
                    if (lstResult_EnterModeExitModeAMS.Count >= iModeCount)
                    {
                        for (int index = 0; index < lstResult_EnterModeExitModeAMS.Count; index++)
                        {
                            // As in the Discover Mode check, only validated tester-initiated
                            // sequences are graded. All others go to UpdateInComplete_Seq.
                            if (lstResult_EnterModeExitModeAMS[index].AMSCompletionStatus == AMSStatus.AMS_VALIDATION_SUCCESS && lstResult_EnterModeExitModeAMS[index].BIsTesterInit == true)
                            {
                                int Index = lstResult_EnterModeExitModeAMS[index].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                PDMessage messages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(Index);

                                if (messages == null)
                                {
                                    objTestCase.UpdateTestResult(TestResult.AUTOERR);
                                    objTestCase.UpdateTestDesc(string.Format("{0} failed to send the Discover Mode, re-run the test case", OriginType.AUTOMATION.DeclaredName()));
                                    continue;
                                }

                                // An AMS with only the initiator element has no reply slot, which
                                // is treated as the UUT ignoring the request.
                                if (lstResult_EnterModeExitModeAMS[index].ExpAMS.AmsElement.Count > 1)
                                {
                                    int Index1 = lstResult_EnterModeExitModeAMS[index].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PDMessage respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(Index1);

                                    // The reply must exist and come from the UUT. A tester message
                                    // in the reply slot is graded as no response.
                                    if (respMsg != null && !respMsg.IsTesterMsg)
                                    {
                                        // The description is built once and names both the UUT's
                                        // reply command and type and the tester's request command
                                        // and type.
                                        string strRespTestDesc = string.Format("{0} responded with {1} {2} for the ", OriginType.UUT.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName()) + string.Format("{0} {1} at protocol index {2}.", messages.vdmCmd.DeclaredName(), messages.vdmCmdType.DeclaredName(), respMsg.ActualGlobalIndex);

                                        switch (respMsg.vdmCmdType)
                                        {
                                            case VDM_CMD_Type.VDM_CMD_BUSY:
                                                break;
                                            // NAK to Enter Mode counts as an accepted outcome
                                            // here.
                                            case VDM_CMD_Type.VDM_CMD_NAK:
                                                objTestCase.UpdateTestDesc(strRespTestDesc);
                                                bModeEntered = true;
                                                break;
                                            case VDM_CMD_Type.VDM_CMD_ACK:
                                                iModeEnteredCount++;
                                                // ACK means a mode was entered. ValidateVDMExitMode
                                                // on SOP' then decides whether the verdict is PASS.
                                                bModeEntered = m_ObjPD2Helper.ValidateVDMExitMode(objTestCase, respMsg, SOP_TYPE.SOP_prime);
                                                break;
                                        }

                                        // The NAK branch has already added this same description,
                                        // so after a NAK it appears twice.
                                        objTestCase.UpdateTestDesc(strRespTestDesc);
                                        // The verdict is taken from the shared flag after the
                                        // switch, so it covers Busy as well, through the inherited
                                        // value.
                                        objTestCase.UpdateTestResult(bModeEntered ? TestResult.PASS : TestResult.FAIL);
                                    }
                                    else
                                    {
                                        objTestCase.UpdateTestResult(TestResult.FAIL);
                                        objTestCase.UpdateTestDesc(string.Format("{0} failed to respond to {1} at AMS index {2}.",
                                        OriginType.UUT.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName(), lstResult_EnterModeExitModeAMS[index].AmsIndex));
                                    }
                                }
                                else
                                {
                                    objTestCase.UpdateTestResult(TestResult.FAIL);
                                    objTestCase.UpdateTestDesc(string.Format("{0} ignored the Enter mode message initiated by the Tester at Protocol index {1}", OriginType.UUT.DeclaredName(), messages.ActualGlobalIndex));
                                }
                            }
                            else
                            {
                                // Sequences that did not validate, or that the tester did not
                                // start, are reported through the helper without changing
                                // bModeEntered.
                                m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, lstResult_EnterModeExitModeAMS[index]);
                            }
                        }
                    }
                    else
                    {
                        // Fewer Enter Mode sequences than modes reported by Discover Mode means
                        // the tester did not try every mode.
                        objTestCase.UpdateTestResult(TestResult.AUTOERR);
                        objTestCase.UpdateTestDesc(string.Format("{0} did not initiate Enter Mode Initiator message for all the Discover Mode's supported by UUT, re-run the test",
                        OriginType.AUTOMATION.DeclaredName()));
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.AUTOERR);
                    objTestCase.UpdateTestDesc(string.Format("{0} failed to send Enter Mode for the UUT sent Discover Mode",
                    OriginType.AUTOMATION.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and the method returns whatever bModeEntered held
                // at that moment.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bModeEntered;
        }

        #endregion

    }
}
