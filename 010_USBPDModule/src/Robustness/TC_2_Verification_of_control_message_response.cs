/*
 * Checks a captured USB PD trace on tester port A to see whether a sink under test answers a
 * series of request messages correctly. PreConfigure and Configure run the base setup only when
 * DUTType is SNK. For any other type, PreConfigure marks the test NA. Validate runs once per
 * supported PD mode: it builds a window of AMS and packet indices, runs an initial contract check,
 * then a Get_Source_Cap check whose success gates the Get_Country_Codes, Get_PPS_Status,
 * Get_SourceCap_Extended and Get_Status checks. Each check finds an atomic message sequence,
 * resolves each element's packet index in the total message list, and writes Passed, Failed or
 * NotInitiated, a description and packet details into its own step result. Validate then adds all
 * six step results to one aggregate result.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using NorveVo.AMS_validation;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;


namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Robustness test case that fills one aggregate PDTestResult from six per-mode step results
    /// (TC_2#1 to TC_2#6). The base class supplies ObjValHelp, ObjTstrUtil, m_ObjPD2Helper and
    /// m_ObjConfHelp.
    /// </summary>
    public class TC_2_Verification_of_control_message_response : RobustnessTestcase
    {
        /// <summary>
        /// Constructor TC_2_Verification_of_control_message_response
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TC_2_Verification_of_control_message_response(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objTestCaseDetails, tstrUtil, valHelper)
        {
        }

        /// <summary>
        /// Prev Configure of Test case
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Starts false, so the method returns false for a non-SNK DUT, and also when
            // base.PreConfigure throws.
            bool bPreConfigStatus = false;
            try
            {
                // Only a sink DUT runs the base pre-configuration; every other DUTType gets an NA
                // verdict.
                if (ModuleHelper.DUTType == USBPDDeviceType.SNK)
                    bPreConfigStatus = base.PreConfigure();
                else
                {
                    // Records NA with a description that names the DUT type, and leaves the
                    // returned status false.
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the method then returns whatever status
                // was set before the throw.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bPreConfigStatus;
        }


        /// <summary>
        /// Configure test case
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // False unless the DUT is a sink and base.Configure returns true. Unlike PreConfigure,
            // this method writes no NA verdict for other types.
            bool bstatus = false;
            try
            {
                // Same DUT-type gate as PreConfigure, so a non-SNK DUT skips base configuration
                // entirely.
                if (ModuleHelper.DUTType == USBPDDeviceType.SNK)
                    bstatus = base.Configure();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and the method returns the status held at
                // that point.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bstatus;
        }

        /// <summary>
        /// Function to validate .read  captured messages to validate the TestCase
        /// </summary>

        public override PDTestResult Validate()
        {
            // The base validation runs first and its returned result is discarded; only
            // valTestResult below is returned.
            base.Validate();
            //feedreport - Control message response - Verification of control message response(Version 1.4  20/04/2017)
            PDTestResult valTestResult = new PDTestResult("Control message response test");
            try
            {
                // The dictionary supplies only the count. iCount itself is passed as the mode
                // index to the helpers, so modes are taken as numbered 0 to Count-1.
                Dictionary<int, PDModeDetails> SuppPDModesDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // One pass per supported mode. For example, two modes add twelve step results (six
                // each) to valTestResult.
                for (int iCount = 0; iCount < SuppPDModesDetails.Count; iCount++)
                {
                    // Step results are created fresh on every pass, so each mode reports its own
                    // six verdicts instead of overwriting the previous mode's.
                    PDTestResult valGetInitCheck_As2 = new PDTestResult("Initial PD Contract Verification", "TC_2#1");
                    // This step carries the Get_Source_Cap response verdict first;
                    // Initial_UUT_PDC_Check may then overwrite it with the contract verdict that
                    // follows.
                    PDTestResult valGetRev_As2 = new PDTestResult(MsgType.GetSourceCap.DeclaredName() + " Response Verification", "TC_2#2");
                    PDTestResult valGetCountry_As3 = new PDTestResult(MsgType.Get_Country_Codes.DeclaredName() + " Response Verification", "TC_2#3");
                    PDTestResult valGetStatus_As4 = new PDTestResult(MsgType.Get_PPS_Status.DeclaredName() + " Response Verification", "TC_2#4");
                    PDTestResult valGetRev_As5 = new PDTestResult(MsgType.Get_SourceCap_Extended.DeclaredName() + " Response Verification", "TC_2#5");
                    PDTestResult valGetStmStat_As6 = new PDTestResult(MsgType.Get_Status.DeclaredName() + " Response Verification", "TC_2#6");

                    // AMS list and total packet list for port A. They are read again on each pass,
                    // and all index lookups below refer to them.
                    List<AtomicMessageSequence> lstAMS = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totallist = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iStAmsIndx, iSpAmsIndx;
                    // Gets the start and stop AMS indices that bound this mode's part of the AMS
                    // list.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iCount, out iStAmsIndx, out iSpAmsIndx, lstAMS);

                    int iStartPacketindex, iEndPacketindex;
                    // Gets the start and end packet indices that bound this mode's part of the
                    // total packet list.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCount, out iStartPacketindex, out iEndPacketindex, totallist);

                    // Bundles both index windows so every check below searches only within this
                    // mode's part of the trace.
                    CurrentIterationDetails CurrenTiterationDetail = new CurrentIterationDetails(totallist, iStartPacketindex, iEndPacketindex, lstAMS, iStAmsIndx, iSpAmsIndx);

                    // Receives the out value from the initial contract check below.
                    AtomicMessageSequence GetSrcCap = null;

                    //perform inital verification step
                    ObjValHelp.Validate_UUT_PDC_Check(valGetInitCheck_As2, CurrenTiterationDetail, out GetSrcCap);

                    // Filled through ref by ValidateGetSrcCapMessage and used afterwards as the
                    // anchor for later searches.
                    AtomicMessageSequence curAMS = null;

                    // True only when a sequence named Get_Source_Cap was found, whether or not the
                    // response in it passed.
                    bool bPass = ValidateGetSrcCapMessage(valTestResult, valGetRev_As2, CurrenTiterationDetail, ref curAMS);
                    
                    // If the Get_Source_Cap sequence is missing, steps 3 to 6 are skipped but
                    // still added below, carrying whatever state a new PDTestResult holds.
                    if (bPass)
                    {
                        // Checks the GoodCRC, Request, Accept exchange after the Get_Source_Cap
                        // sequence and writes the verdict into the TC_2#2 result.
                        Initial_UUT_PDC_Check(valGetRev_As2, CurrenTiterationDetail, curAMS);

                        // Check ID 2 selects the Get_Country_Codes exchange within the current
                        // window.
                        ValidateGetCountryCodeMessage(valTestResult, valGetCountry_As3, CurrenTiterationDetail);

                        // Check ID 3 selects the Get_PPS_Status exchange within the current
                        // window.
                        ValidateGetPPSStatusMessage(valTestResult, valGetStatus_As4, CurrenTiterationDetail);

                        //as per spec Get_SourceCap_Extended MAY be sent by Source or a Sink port.
                        CurrenTiterationDetail.iStAmsList = curAMS.AmsIndex;
                        // Changes the shared window: the start AMS index is moved to the
                        // Get_Source_Cap sequence before the search. Because the same object is
                        // passed on, the Get_Status check below also sees the moved start.
                        ValidateGetSrcCapExtMessage(valTestResult, valGetRev_As5, CurrenTiterationDetail);
                        
                        // Check ID 4 runs against the window whose start was just moved.
                        ValidateGetStatusMessage(valTestResult, valGetStmStat_As6, CurrenTiterationDetail);
                    }

                    // All six step results are added on every pass, including the steps skipped
                    // because bPass was false.
                    ObjValHelp.AddTestResult(valTestResult, valGetInitCheck_As2);
                    ObjValHelp.AddTestResult(valTestResult, valGetRev_As2);
                    ObjValHelp.AddTestResult(valTestResult, valGetCountry_As3);
                    ObjValHelp.AddTestResult(valTestResult, valGetStatus_As4);
                    ObjValHelp.AddTestResult(valTestResult, valGetRev_As5);
                    ObjValHelp.AddTestResult(valTestResult, valGetStmStat_As6);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole loop. The step results of the failing mode are not
                // added, and later modes are not validated.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Returned even after an exception, holding the step results added so far.
            return valTestResult;
        }

        /// <summary>
        /// Validate Get_Source_Cap message
        /// </summary>
        /// <param name="valTestResult">PDTestResult</param>
        /// <param name="valGetRev_As2">PDTestResult</param>
        /// <param name="objCurrentIterationDetail">CurrentIterationDetails</param>
        /// <param name="curAMS">AtomicMessageSequence</param>
        /// <returns></returns>
        private bool ValidateGetSrcCapMessage(PDTestResult valTestResult, PDTestResult valGetRev_As2, CurrentIterationDetails objCurrentIterationDetail, ref AtomicMessageSequence curAMS)
        {
            // The return value reports only that a Get_Source_Cap sequence was located, not that
            // the UUT's reply passed.
            bool bPerPostInitValidation = false;
            try
            {
                // Check ID 1 names the Get_Source_Cap exchange. The lookup uses AMSName.Any, so
                // the sequence name is tested separately below.
                int iCheckID = 1;//As per Feed Report. Second step Source_Capabilities
                int iFoundStartInd, iFoundEndInd;
                // curAMS is written through ref before any test, so the caller gets the found
                // sequence even when its name does not match.
                curAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, iCheckID, objCurrentIterationDetail, out iFoundStartInd, out iFoundEndInd, AMSName.Any);
                // A null result or a differently named sequence goes to the NotInitiated branch at
                // the end of this method.
                if (curAMS != null && curAMS.m_AMSName == AMSName.Get_Source_Cap)
                {
                    // Set before the response checks, so an exception thrown later in this block
                    // still returns true.
                    bPerPostInitValidation = true;
                    // Element 0 is the request and element 1 the reply, so at least two elements
                    // are needed to have a reply.
                    if (curAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        // ObtainedPDMsgIndex is the reply's position in the total message list and
                        // is resolved to the message itself.
                        int iPacketindex = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage Source_Cap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                        if (Source_Cap != null)
                        {
                            // Passes only when the reply is Source_Capabilities and came from the
                            // UUT; a tester-originated packet at this position fails.
                            if (Source_Cap.msgType == MsgType.Source_Capabilities && !Source_Cap.IsTesterMsg)
                            {
                                valGetRev_As2.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                valGetRev_As2.UpdateTestResult(TestResult.Failed);
                            }

                            // The description is written for both pass and fail and reports the
                            // reply's actual type and global packet index.
                            valGetRev_As2.UpdateTestDesc(string.Format("{0} responded with {1} message for Tester's {2} message at packet index {3}.", OriginType.UUT.DeclaredName(), Source_Cap.msgType.DeclaredName(), MsgType.GetSourceCap.DeclaredName(), Source_Cap.ActualGlobalIndex));
                            valGetRev_As2.MapPacketDetails(Source_Cap);


                        }
                        else
                        {
                            // The reply index exists but no message resolves from it, so the step
                            // fails as no response.
                            valGetRev_As2.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message", OriginType.UUT.DeclaredName(), MsgType.GetSourceCap.DeclaredName()));
                            valGetRev_As2.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        // Only the request element exists, so the UUT is treated as not having
                        // replied.
                        valGetRev_As2.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message", OriginType.UUT.DeclaredName(), MsgType.GetSourceCap.DeclaredName()));
                        valGetRev_As2.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    // NotInitiated means the tester's request sequence was not found, as opposed
                    // to Failed for a bad or missing UUT reply.
                    valGetRev_As2.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.GetSourceCap.DeclaredName()));
                    valGetRev_As2.UpdateTestResult(TestResult.NotInitiated);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the step result keeps whatever was written before the
                // exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bPerPostInitValidation;
        }

        /// <summary>
        /// Validate Get_Status message
        /// </summary>
        /// <param name="valTestResult">PDTestResult</param>
        /// <param name="valGetStatus_As6">PDTestResult</param>
        /// <param name="objCurrentIterationDetail">CurrentIterationDetails</param>
        private void ValidateGetStatusMessage(PDTestResult valTestResult, PDTestResult valGetStatus_As6, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Left unassigned because it is read only in the branch that assigns it.
            bool bValidationStatus;
            try
            {
                // Check ID 4 selects the Get_Status exchange.
                int iCheckID = 4;//As per Feed Report. perfom fet_status messages validation
                int iFoundStartInd, iFoundEndInd;
                AtomicMessageSequence GetStatus = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, iCheckID, objCurrentIterationDetail, out iFoundStartInd, out iFoundEndInd, AMSName.Any);
                // Only a sequence named Get_Status counts; any other name, or none, gives
                // NotInitiated.
                if (GetStatus != null && GetStatus.m_AMSName == AMSName.Get_Status)
                {
                    // Unlike the PPS and country checks, element 0 is not checked to be the
                    // tester's Get_Status; only the reply element is examined.
                    if (GetStatus.ExpAMS.AmsElement.Count > 1)
                    {
                        int iPacketindex = GetStatus.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage pd_Status = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                        if (pd_Status != null)
                        {
                            // Either a Status reply or a Not_Supported reply passes, as long as
                            // the UUT sent it.
                            bValidationStatus = (pd_Status.msgType == MsgType.Status || pd_Status.msgType == MsgType.Not_Supported) && !pd_Status.IsTesterMsg;
                            valGetStatus_As6.UpdateTestResult(bValidationStatus ? TestResult.Passed: TestResult.Failed);
                            // The description reports the reply's actual type, so a Not_Supported
                            // reply is named as such even when the step passes.
                            valGetStatus_As6.UpdateTestDesc(string.Format("{0} responded with {1} message for Tester's {2} message at packet index {3}", OriginType.UUT.DeclaredName(), pd_Status.msgType.DeclaredName(), MsgType.Get_Status.DeclaredName(), pd_Status.ActualGlobalIndex));
                            valGetStatus_As6.MapPacketDetails(pd_Status);
                        }
                        else
                        {
                            // The reply index resolves to no message, so the step fails as no
                            // response.
                            valGetStatus_As6.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message", OriginType.UUT.DeclaredName(), MsgType.Get_Status.DeclaredName()));
                            valGetStatus_As6.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        // Only the request element exists in the sequence, so the step fails as no
                        // response.
                        valGetStatus_As6.UpdateTestDesc(string.Format("{0}  failed to respond for Tester's {1} message", OriginType.UUT.DeclaredName(), MsgType.Get_Status.DeclaredName()));
                        valGetStatus_As6.UpdateTestResult(TestResult.Failed);
                    }
                }                
                else
                {
                    // No Get_Status sequence in the window, so the step is NotInitiated instead of
                    // Failed.
                    valGetStatus_As6.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.Get_Status.DeclaredName()));
                    valGetStatus_As6.UpdateTestResult(TestResult.NotInitiated);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the step result keeps the state it had when the exception
                // was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate Get_SourceCap_Extended messages
        /// </summary>
        /// <param name="valTestResult">PDTestResult</param>
        /// <param name="valGetRev_As5">PDTestResult</param>
        /// <param name="objCurrentIterationDetail">CurrentIterationDetails</param>
        private void ValidateGetSrcCapExtMessage(PDTestResult valTestResult, PDTestResult valGetRev_As5, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Assigned only in the branch where a reply message is found.
            bool bValidationStatus;
            try
            {
                // Unlike the other checks, this one searches by sequence name between the window's
                // start and stop AMS indices. Validate moves the start index to the Get_Source_Cap
                // sequence before the call, and only SOP packets are searched.
                var GetDesiredAMSParam =
                    new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                    AMSName.Get_SourceCap_Ext, SOP_TYPE.SOP,
                    false, false, false);

                var curAMS = m_ObjPD2Helper.GetDesiredAMS(GetDesiredAMSParam);
                // Only a sequence named Get_SourceCap_Ext goes on to the packet checks; otherwise
                // the step is NotInitiated.
                if (curAMS != null && curAMS.m_AMSName == AMSName.Get_SourceCap_Ext)
                {
                    // Element 0 is read without a count check. An empty element list would throw
                    // and be caught below, leaving the step unset.
                    int iPacketindex = curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage GetSrcCap_Ext = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                    // Element 0 must be a Get_SourceCap_Extended sent by the tester; anything else
                    // is treated as a request that was never initiated.
                    if (GetSrcCap_Ext != null && GetSrcCap_Ext.msgType == MsgType.Get_SourceCap_Extended && GetSrcCap_Ext.IsTesterMsg)
                    {
                        // A reply exists only when a second element is present.
                        if (curAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            iPacketindex = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage Src_Cap_Ext = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                            if (Src_Cap_Ext != null)
                            {
                                // Only a SourceCap_Extended reply from the UUT passes. Unlike the
                                // country, PPS and status checks, a Not_Supported reply fails
                                // here.
                                bValidationStatus = Src_Cap_Ext.msgType == MsgType.SourceCap_Extended && !Src_Cap_Ext.IsTesterMsg;
                                valGetRev_As5.UpdateTestResult(bValidationStatus ? TestResult.Passed: TestResult.Failed);
                                valGetRev_As5.UpdateTestDesc(string.Format("{0} responded with {1} message for Tester's {2} message at packet index {3}", OriginType.UUT.DeclaredName(), Src_Cap_Ext.msgType.DeclaredName(), MsgType.Get_SourceCap_Extended.DeclaredName(), Src_Cap_Ext.ActualGlobalIndex));
                                valGetRev_As5.MapPacketDetails(Src_Cap_Ext);
                            }
                            else
                            {
                                // The reply index resolves to no message, so the step fails as no
                                // response.
                                valGetRev_As5.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message", OriginType.UUT.DeclaredName(), MsgType.Get_SourceCap_Extended.DeclaredName()));
                                valGetRev_As5.UpdateTestResult(TestResult.Failed);
                                // With no reply to show, the tester's request packet is attached
                                // to the result.
                                valGetRev_As5.MapPacketDetails(GetSrcCap_Ext);
                            }
                        }
                        else
                        {
                            // The sequence holds only the request, so the step fails and cites the
                            // request's global packet index.
                            valGetRev_As5.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message at packet index {2}.", OriginType.UUT.DeclaredName(), MsgType.Get_SourceCap_Extended.DeclaredName(), GetSrcCap_Ext.ActualGlobalIndex));
                            valGetRev_As5.UpdateTestResult(TestResult.Failed);
                            valGetRev_As5.MapPacketDetails(GetSrcCap_Ext);
                        }
                    }
                    else
                    {
                        // Element 0 is missing, is another type, or did not come from the tester,
                        // so the request counts as not initiated.
                        valGetRev_As5.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.Get_SourceCap_Extended.DeclaredName()));
                        valGetRev_As5.UpdateTestResult(TestResult.NotInitiated);
                    }
                }
                else
                {
                    // No Get_SourceCap_Ext sequence in the window, so the step is NotInitiated.
                    valGetRev_As5.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.Get_SourceCap_Extended.DeclaredName()));
                    valGetRev_As5.UpdateTestResult(TestResult.NotInitiated);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, which also covers an out-of-range element index.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate ValidateGetPPSStatusMessage
        /// </summary>
        /// <param name="valTestResult">PDTestResult</param>
        /// <param name="valGetStatusMsg_As4">PDTestResult</param>
        /// <param name="objCurrentIterationDetail">CurrentIterationDetails</param>
        private void ValidateGetPPSStatusMessage(PDTestResult valTestResult, PDTestResult valGetStatusMsg_As4, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Assigned only in the branch where the reply message is found.
            bool bValidationStatus;
            try
            {
                // Check ID 3 selects the Get_PPS_Status exchange.
                int iCheckID = 3;//As per Feed Report. perfom get_PPS_status messages validation.
                int iFoundStartInd, iFoundEndInd;
                AtomicMessageSequence curAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, iCheckID, objCurrentIterationDetail, out iFoundStartInd, out iFoundEndInd, AMSName.Any);
                // The sequence must be named Get_PPSStatus; otherwise the request counts as not
                // initiated.
                if (curAMS != null && curAMS.m_AMSName == AMSName.Get_PPSStatus)
                {
                    // Element 0 is read without a count check. An empty list throws and is handled
                    // by the catch below.
                    int iPacketindex = curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage Get_PPS_Status = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);

                    // Element 0 must be a Get_PPS_Status sent by the tester before the reply is
                    // examined.
                    if (Get_PPS_Status != null && Get_PPS_Status.msgType == MsgType.Get_PPS_Status && Get_PPS_Status.IsTesterMsg)
                    {
                        if (curAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            iPacketindex = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage PPS_Status = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                            if (PPS_Status != null)
                            {
                                // A PPS_Status reply or a Not_Supported reply from the UUT passes;
                                // a tester-originated packet fails.
                                bValidationStatus = (PPS_Status.msgType == MsgType.PPS_Status || PPS_Status.msgType == MsgType.Not_Supported) && !PPS_Status.IsTesterMsg;
                                valGetStatusMsg_As4.UpdateTestResult(bValidationStatus ? TestResult.Passed: TestResult.Failed);
                                valGetStatusMsg_As4.UpdateTestDesc(string.Format("{0} responded with {1} message for Tester's {2} message at packet index {3}", OriginType.UUT.DeclaredName(), PPS_Status.msgType.DeclaredName(), MsgType.Get_PPS_Status.DeclaredName(), PPS_Status.ActualGlobalIndex));
                                valGetStatusMsg_As4.MapPacketDetails(PPS_Status);
                            }
                            else
                            {
                                // The reply index resolves to no message. The failure cites the
                                // request's packet index and attaches the request packet.
                                valGetStatusMsg_As4.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message at packet index {2}.", OriginType.UUT.DeclaredName(), MsgType.Get_PPS_Status.DeclaredName(), Get_PPS_Status.ActualGlobalIndex));
                                valGetStatusMsg_As4.UpdateTestResult(TestResult.Failed);
                                valGetStatusMsg_As4.MapPacketDetails(Get_PPS_Status);
                            }
                        }
                        else
                        {
                            // Only the request element exists, so the step fails and cites the
                            // request packet.
                            valGetStatusMsg_As4.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message at packet index {2}.", OriginType.UUT.DeclaredName(), MsgType.Get_PPS_Status.DeclaredName(), Get_PPS_Status.ActualGlobalIndex));
                            valGetStatusMsg_As4.UpdateTestResult(TestResult.Failed);
                            valGetStatusMsg_As4.MapPacketDetails(Get_PPS_Status);
                        }
                    }
                    else
                    {
                        // A sequence was found, but its first element is not the tester's
                        // Get_PPS_Status, so the step is NotInitiated.
                        valGetStatusMsg_As4.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.Get_PPS_Status.DeclaredName()));
                        valGetStatusMsg_As4.UpdateTestResult(TestResult.NotInitiated);
                    }
                }
                else
                {
                    // No matching sequence in the window, so the step is NotInitiated.
                    valGetStatusMsg_As4.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.Get_PPS_Status.DeclaredName()));
                    valGetStatusMsg_As4.UpdateTestResult(TestResult.NotInitiated);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the step result keeps whatever it held before the
                // exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Validate ValidateGetCountryCodeMessage
        /// </summary>
        /// <param name="valTestResult">PDTestResult</param>
        /// <param name="valGetRev_As3">PDTestResult</param>
        /// <param name="objCurrentIterationDetail">CurrentIterationDetails</param>
        private void ValidateGetCountryCodeMessage(PDTestResult valTestResult, PDTestResult valGetRev_As3, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Assigned only where the reply message exists.
            bool bValidationStatus;
            try
            {
                // Check ID 2 selects the Get_Country_Codes exchange.
                int iCheckID = 2;//As per Feed Report. perfom ValidateGetCountryCodeMessage messages validation.
                int iFoundStartInd, iFoundEndInd;
                AtomicMessageSequence curAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, iCheckID, objCurrentIterationDetail, out iFoundStartInd, out iFoundEndInd, AMSName.Any);
                // The located sequence must be named Get_Country_Info, while its first packet is
                // checked below against MsgType.Get_Country_Codes.
                if (curAMS != null && curAMS.m_AMSName == AMSName.Get_Country_Info)
                {
                    // Element 0 is read without a count check, as in the PPS check.
                    int iPacketindex = curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage Get_Country_Codes = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);

                    // The request must be a Get_Country_Codes sent by the tester; otherwise the
                    // step is NotInitiated.
                    if (Get_Country_Codes != null && Get_Country_Codes.msgType == MsgType.Get_Country_Codes && Get_Country_Codes.IsTesterMsg)
                    {
                        if (curAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            iPacketindex = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage Country_Info = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                            if (Country_Info != null)
                            {                                
                                // A Country_Info reply or a Not_Supported reply from the UUT
                                // passes.
                                bValidationStatus = (Country_Info.msgType == MsgType.Country_Info || Country_Info.msgType == MsgType.Not_Supported) && !Country_Info.IsTesterMsg;
                                valGetRev_As3.UpdateTestResult(bValidationStatus ? TestResult.Passed : TestResult.Failed);
                                valGetRev_As3.UpdateTestDesc(string.Format("{0} responded with {1} message for Tester's {2} message at packet index {3}", OriginType.UUT.DeclaredName(), Country_Info.msgType.DeclaredName(), MsgType.Get_Country_Codes.DeclaredName(), Country_Info.ActualGlobalIndex));
                                valGetRev_As3.MapPacketDetails(Country_Info);
                            }
                            else
                            {
                                // The reply index resolves to no message. The failure cites and
                                // attaches the request packet.
                                valGetRev_As3.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message at packet index {2}.", OriginType.UUT.DeclaredName(), MsgType.Get_Country_Codes.DeclaredName(), Get_Country_Codes.ActualGlobalIndex));
                                valGetRev_As3.UpdateTestResult(TestResult.Failed);
                                valGetRev_As3.MapPacketDetails(Get_Country_Codes);
                            }
                        }
                        else
                        {
                            // The sequence holds only the request, so the step fails and cites the
                            // request packet.
                            valGetRev_As3.UpdateTestDesc(string.Format("{0} failed to respond for Tester's {1} message at packet index {2}.", OriginType.UUT.DeclaredName(), MsgType.Get_Country_Codes.DeclaredName(), Get_Country_Codes.ActualGlobalIndex));
                            valGetRev_As3.UpdateTestResult(TestResult.Failed);
                            valGetRev_As3.MapPacketDetails(Get_Country_Codes);
                        }
                    }
                    else
                    {
                        // The request packet is missing, is another type, or is not from the
                        // tester, so the step is NotInitiated.
                        valGetRev_As3.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.Get_Country_Codes.DeclaredName()));
                        valGetRev_As3.UpdateTestResult(TestResult.NotInitiated);
                    }
                }
                else
                {
                    // No matching sequence in the window. This description writes "Tester"
                    // literally instead of the OriginType name used elsewhere.
                    valGetRev_As3.UpdateTestDesc(string.Format("Tester failed to initiate {0} message", MsgType.Get_Country_Codes.DeclaredName()));
                    valGetRev_As3.UpdateTestResult(TestResult.NotInitiated);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so any partial verdict stays in place.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        /// <summary>
        /// Function perform PD contract verification
        /// </summary>
        /// <param name="objTestRes_As2"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="GetSrcCap"></param>
        /// 
        public void Initial_UUT_PDC_Check(PDTestResult objTestRes_As2, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence GetSrcCap)
        {
            // Nothing is written when GetSrcCap is null or no GoodCRCSinkReqEnd sequence is found,
            // so the step keeps the verdict ValidateGetSrcCapMessage set.
            try
            {
                if (GetSrcCap != null)
                {
                    // Searches SOP sequences from the Get_Source_Cap sequence's AMS index up to
                    // the window's stop index for the GoodCRC, Request, Accept pattern.
                    var GetDesiredAMSParam = new GetDesiredAMS_Param(GetSrcCap.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.GoodCRCSinkReqEnd, SOP_TYPE.SOP, false, false, false);
                    var GoodCRCSinkReqEnd = m_ObjPD2Helper.GetDesiredAMS(GetDesiredAMSParam);
                    if (GoodCRCSinkReqEnd != null)
                    {
                        // The element index advances 0, 1, 2 to walk GoodCRC, then Request, then
                        // Accept. At each element it reads FirstObtainedPDMsgIndex.
                        int iExpElementIndex = 0;
                        int iPacketindex = GoodCRCSinkReqEnd.ExpAMS.AmsElement[iExpElementIndex].FirstObtainedPDMsgIndex;
                        PDMessage GoodCRC = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                        // A missing GoodCRC, or a packet of another type, jumps to the
                        // NotInitiated branch at the end.
                        if (GoodCRC != null && GoodCRC.msgType == MsgType.Good_CRC)
                        {
                            iExpElementIndex = iExpElementIndex + 1;
                            // Elements 1 and 2 are read without a count check. A shorter sequence
                            // throws, the exception is logged, and the earlier verdict stays.
                            iPacketindex = GoodCRCSinkReqEnd.ExpAMS.AmsElement[iExpElementIndex].FirstObtainedPDMsgIndex;
                            PDMessage Sink_Request = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                            // The second element must be a Request message.
                            if (Sink_Request != null && Sink_Request.msgType == MsgType.Request_)
                            {
                                iExpElementIndex = iExpElementIndex + 1;
                                iPacketindex = GoodCRCSinkReqEnd.ExpAMS.AmsElement[iExpElementIndex].FirstObtainedPDMsgIndex;
                                PDMessage Accept = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iPacketindex);
                                // The third element must be an Accept message for the contract to
                                // pass.
                                if (Accept != null && Accept.msgType == MsgType.Accept_)
                                {
                                    // Overwrites the Get_Source_Cap response verdict on the same
                                    // step result.
                                    objTestRes_As2.UpdateTestResult(TestResult.Passed);
                                    objTestRes_As2.UpdateTestDesc(string.Format("{0} send {1} message at packet index {2}.", OriginType.UUT.DeclaredName(), MsgType.Accept_.DeclaredName(), Accept.ActualGlobalIndex));
                                    objTestRes_As2.MapPacketDetails(Accept);
                                }
                                else
                                {
                                    // The failure cites and attaches the Request packet, the last
                                    // one matched before the Accept was missing.
                                    objTestRes_As2.UpdateTestResult(TestResult.Failed);
                                    objTestRes_As2.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index {2}", OriginType.UUT.DeclaredName(), MsgType.Accept_.DeclaredName(), Sink_Request.ActualGlobalIndex));
                                    objTestRes_As2.MapPacketDetails(Sink_Request);
                                }
                            }
                            else
                            {
                                // The failure cites and attaches the GoodCRC packet, the last one
                                // matched before the Request was missing.
                                objTestRes_As2.UpdateTestResult(TestResult.Failed);
                                objTestRes_As2.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index {2}", OriginType.UUT.DeclaredName(), MsgType.Request_.DeclaredName(), GoodCRC.ActualGlobalIndex));
                                objTestRes_As2.MapPacketDetails(GoodCRC);
                            }

                        }
                        else
                        {
                            // No GoodCRC at the start of the pattern gives NotInitiated, citing
                            // the Get_Source_Cap sequence's GlobalSpIndex since no packet was
                            // matched.
                            objTestRes_As2.UpdateTestResult(TestResult.NotInitiated);
                            objTestRes_As2.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index {2}", OriginType.Tester.DeclaredName(), MsgType.Good_CRC.DeclaredName(), GetSrcCap.GlobalSpIndex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the step result keeps its last written verdict.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }


    }
}
