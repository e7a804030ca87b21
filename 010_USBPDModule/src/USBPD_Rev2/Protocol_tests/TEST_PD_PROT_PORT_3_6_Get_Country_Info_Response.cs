/*
 * Runs a USB PD protocol test that asks the unit under test for its country codes and then its
 * country info, and grades the replies from the captured port A message stream. IsFWImple, fixed
 * in the constructor, picks one of two configuration paths. The firmware path defers to the base
 * class. The other path first fills the after-PD-contract message group, then runs the base
 * configuration twice, the second time with an explicit request and unchunked bring-up fields. On
 * the firmware path, validation registers step IDs with PreVal and runs the base validation;
 * unless the contract assertion check ends it early, it then grades every supported PD mode
 * through ValidationChanges_FirmwareConfig and ValidateGetCountryInfoFwCfg, producing three
 * sub-results per mode. Exceptions in each stage are logged rather than rethrown, so failures
 * surface as false returns or as results left in whatever state they had reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using NorveVo;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.Protocol_tests;
using NorveVo.AMS_validation;
using SelvaDex;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Relies on m_ObjConfHelp for the message group, stream capture and request setup, and on
    /// m_ObjPD2Helper for AMS lookup and result aggregation; neither is declared in this class.
    /// </summary>
    class TEST_PD_PROT_PORT_3_6_Get_Country_Info_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Overridden with its own auto-property storage; no member of this class reads or sets it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_PORT_3_6_Get_Country_Info_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Read once at construction; the value then selects the firmware or non-firmware
            // branch in both Configure and Validate.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #region Configure METHOD
        /// <summary>
        /// Appends three messages to the after-PD-contract group, in order: a frame built from the
        /// buffer filled by ConfigureMultipleCountryInfo, a vendor-defined data message, and a
        /// frame built from the buffer filled by ConfigureTimestampInsertion. When the port-1 DUT
        /// is a cable it returns false without touching the group, and Configure then skips its
        /// whole non-firmware bring-up.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool isOperationDone = false;
            // Tester communication is kept off while the configuration buffers are built, and
            // turned back on before returning on both the cable and the non-cable branch.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Cable)
            {
                BeltaRex.FwMsgGrp sm1;
                FwMsgCfg msgcfg;
                // Adding to sm1.msgList adds to the list that the helper's group holds, so the
                // messages land in MessageGroup_AfterPDC itself.
                sm1 = m_ObjConfHelp.MessageGroup_AfterPDC;
                // The first message is built by hand for SOP, with a 1000 receive-expiry timer.
                msgcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                msgcfg.RxExpTimer = 1000;
                // Fills m_databuffer_PDC, whose current contents the next line appends to the
                // message payload, so this call must come before the AddRange.
                m_ObjConfHelp.m_objPDCtrl.ConfigureMultipleCountryInfo(true, 12);
                msgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                sm1.msgList.Add(msgcfg);

                // Built by the helper: a vendor-defined data message with two data objects, not
                // extended, which discards earlier messages and auto-acknowledges on receive, with
                // 200 transmit and receive timers.
                msgcfg = m_ObjConfHelp.ConfigurePDMessages(MsgType.PD_DATA_MSG_VENDOR_DEFINED, NoOfDataObj: 2, isExtended: 0, UseCTCMsgExt: false, new List<uint>(), IsDiscardPreMsgs: true, AutoRxAck:true, SOP_TYPE.SOP, UseEOPMarkerToWrap: false, TxTimer: 200, RxTimerExp: 200);
                sm1.msgList.Add(msgcfg);
                msgcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Refills the same m_databuffer_PDC that the first message used; the configure
                // call has to precede the AddRange below for the third message to carry the
                // timestamp frame.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTimestampInsertion(0);
                msgcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // The third message gets 1000 for both its receive-expiry and transmit timers, set
                // after its payload is in place.
                msgcfg.RxExpTimer = 1000;
                msgcfg.TxTimer = 1000;
                sm1.msgList.Add(msgcfg);
                isOperationDone = true;
            }

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return isOperationDone;
        }
        /// <summary>
        /// Adds only exception logging around the base pre-configuration; a throw yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool Is_opn_Success = false;

            try
            {
                Is_opn_Success = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Is_opn_Success;
        }
        /// <summary>
        /// On the firmware path it returns true whatever base.Configure does. On the other path it
        /// returns the result of the last base.Configure call, or false when the DUT is a cable or
        /// an exception occurs before the first base.Configure returns.
        /// </summary>
        public override bool Configure()
        {
            bool isOperationDone = false;
            try
            {
                if (IsFWImple)
                {
                    // Set before base.Configure runs, so an exception inside that call is logged
                    // and the method still returns true.
                    isOperationDone = true;
                    base.Configure();
                }
                else
                {
                    // A cable DUT gets no message group and no base configuration, so Configure
                    // returns false.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        // First bring-up pass uses the default unChunked value of 0, and
                        // base.Configure then runs with those tester fields.
                        UpdateBringUpDefaultValues();
                        isOperationDone = base.Configure();
                        bool isUnChunkSupported = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                        // The request data object and the unchunked flag on the first source PDO
                        // are set only after the first configuration pass, so they are picked up
                        // by the second base.Configure below; the numeric and boolean arguments
                        // are passed through as they stand.
                        RequestMessage ReqMsg = new RequestMessage(false);
                        ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        m_ObjConfHelp.ReqMsg = ReqMsg;
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        // The second pass rebuilds the tester fields with unChunked 1 before
                        // reconfiguring, and its base.Configure result replaces the first one.
                        UpdateBringUpDefaultValues(1);
                        isOperationDone = base.Configure();
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return isOperationDone;
        }

        #endregion



        #region Validate METHOD

        /// <summary>
        /// All results hang under one parent that uses eMatchAll. Per-mode country checks are added
        /// only on the firmware path; on the other path the returned result holds only what
        /// Check_PC_CP_Assertion adds to it.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult pdTestResult = new PDTestResult("Validate Get_Country_Info message.", matchingRule: PDValidationHelper.eMatchAll);
            try
            {
                // Step IDs for each mode are registered before base.Validate is called.
                if (IsFWImple)
                    PreVal();
                base.Validate();

                // A true return ends validation with the result as filled so far and skips the
                // per-mode country checks.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(pdTestResult))
                {
                    return pdTestResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(pdTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdTestResult;

        }
        /// <summary>
        /// Builds one "PD3 Mode" sub-result per supported PD mode, titled with that mode's test
        /// condition name, and appends it to the parent after the country checks fill it. The DUT
        /// type test does not depend on j, so either every mode is graded or none is; a cable DUT,
        /// or any type outside the five listed, gets no sub-results.
        /// </summary>
        void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The list position j, not the dictionary key, is what ValidateGetCountryInfoFwCfg
                // receives as the mode index; the two agree when the keys run 0, 1, 2 in
                // enumeration order.
                List<KeyValuePair<int, PDModeDetails>> lstPDModeDet = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int j = 0; j < lstPDModeDet.Count; j++)
                {
                    if ((ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP || ModuleHelper.DUTType_P1 == USBPDDeviceType.Source_only || ModuleHelper.DUTType_P1 == USBPDDeviceType.Tester_as_Manager || ModuleHelper.DUTType_P1 == USBPDDeviceType.Consumer_Provider)
                        || ModuleHelper.DUTType_P1 == USBPDDeviceType.Sink_only)
                    {
                        // ValidateGetCountryInfoFwCfg fills each mode's sub-result before AddTest
                        // attaches it to the parent.
                        PDTestResult testResult = new PDTestResult("PD3 Mode", "");
                        testResult.TestName = lstPDModeDet[j].Value.TestConditionName;
                        ValidateGetCountryInfoFwCfg(j, testResult);
                        baseTestResult.AddTest(testResult);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades one PD mode i from the port A capture. It narrows the AMS list and the total
        /// message list to that mode's range, then walks tester-initiated extended-message AMS
        /// entries, for at most 15 passes, looking for a Country_Codes reply. For each such reply
        /// it walks Get_Country_Info AMS entries, at most 26, and checks each Country_Info reply's
        /// data bytes against its request. The three sub-results are attached in the finally block,
        /// so they reach testCaseResult even after an exception.
        /// </summary>
        void ValidateGetCountryInfoFwCfg(int i, PDTestResult testCaseResult)
        {
            List<NorveVo.AMS_validation.AtomicMessageSequence> amsList;
            List<PDMessage> totalPDMsgCapList;
            // Both lists come from the same port A stream service; the AMS elements'
            // ObtainedPDMsgIndex values below are passed to GetMessageFromTotallist to recover the
            // captured messages.
            amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            totalPDMsgCapList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            int amsStartIndx;
            int amsSearchPoint;
            // Out parameters give mode i's start index and search point in the AMS list; the next
            // call does the same for the total message list.
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStartIndx, out amsSearchPoint, amsList);
            int totalmsgPDMsgCapStrtPoint;
            int totalPDMsgCapSflSearcPoint;
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out totalmsgPDMsgCapStrtPoint, out totalPDMsgCapSflSearcPoint, totalPDMsgCapList);

            // Bundles both ranges. Only its iStAmsList and iSPAmsList fields are read directly
            // here; the whole object goes to FindAMSForCheckID.
            CurrentIterationDetails p = new CurrentIterationDetails(totalPDMsgCapList, totalmsgPDMsgCapStrtPoint, totalPDMsgCapSflSearcPoint, amsList, amsStartIndx, amsSearchPoint);

            // x counts the matched tester-initiated AMS entries and is the ordinal passed to
            // GetDesiredAMS; m counts loop passes and caps the walk at 15; isStatusFound ends the
            // walk once a final Country_Codes outcome is reached.
            int x = 0;
            bool isStatusFound = false;
            int m = 0;
            PDTestResult getcountryCodes = new PDTestResult("Country_Codes check", "TEST.PD.PROT.PORT3.6#1");
            PDTestResult getcountryInfo = new PDTestResult("Country_Info check", "TEST.PD.PROT.PORT3.6#2");
            PDTestResult CIDBtest = new PDTestResult("Country Info Data Block(CIDB) check", "TEST.PD.PROT.PORT3.6#3");

            try
            {

                #region Get_Country_Codes
                int expmsgIndex;

                // Search parameters for later candidates; the first candidate instead comes from
                // FindAMSForCheckID, keyed on Get_Country_Codes.
                GetDesiredAMS_Param objGdAms = new GetDesiredAMS_Param(p.iStAmsList, p.iSPAmsList, AMSName.Tester_initiates_ExtendedMessage_Type_A);
                int amsNumber = 1;
                int actAmsSrt;
                int actAmsSp;
                // This candidate counts only if the check below finds it named
                // Tester_initiates_ExtendedMessage_Type_A and tester-initiated; otherwise the
                // else-if branch replaces it.
                AtomicMessageSequence objAms1 = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, amsNumber, p, out actAmsSrt, out actAmsSp, AMSName.Get_Country_Codes);
                while (!isStatusFound && m < 15)
                {
                    // From the first match on, the candidate is refetched at ordinal x before the
                    // check. While x is still 0, the loop keeps the candidate from
                    // FindAMSForCheckID or the one fetched in the else-if branch.
                    if (x != 0)
                    {
                        objAms1 = m_ObjPD2Helper.GetDesiredAMS(objGdAms, true, x);
                    }
                    // Both conditions are required: the AMS name and the tester-initiated flag.
                    if (objAms1 != null && objAms1.m_AMSName == AMSName.Tester_initiates_ExtendedMessage_Type_A && objAms1.BIsTesterInit == true)
                    {

                        x++;
                        // AmsElement[1] is taken as the reply. With fewer than two elements,
                        // Country_Codes is marked failed but isStatusFound stays false, so the
                        // walk continues with the next ordinal.
                        if (objAms1.ExpAMS.AmsElement.Count > 1)
                        {
                            // A null result from GetMessageFromTotallist is graded as no response,
                            // which ends the walk.
                            expmsgIndex = objAms1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage PdMessage1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expmsgIndex);

                            if (PdMessage1 != null)
                            {
                                getcountryCodes.MapPacketDetails(PdMessage1);
                                // Passes only for a Country_Codes message not sent by the tester,
                                // and then searches the same mode range for Get_Country_Info
                                // sequences. isStatusFound stays false here, so the outer loop
                                // carries on to the next tester-initiated AMS, up to the pass cap,
                                // and grades it on the same result.
                                if (PdMessage1.msgType == MsgType.PD_DATA_MSG_COUNTRY_CODES && !PdMessage1.IsTesterMsg)
                                {
                                    getcountryCodes.UpdateTestDesc("UUT respond " + PdMessage1.msgType.DeclaredName() + " message to Get_Country_Codes message");
                                    getcountryCodes.UpdateTestResult(TestResult.ePass);
                                    bool isSATAMSStatusFound1 = false;
                                    int amsNo1 = 0;
                                    // Unlike ValidateGetCountryInfo, this search gives no SOP
                                    // type.
                                    GetDesiredAMS_Param objGAms = new GetDesiredAMS_Param(p.iStAmsList, p.iSPAmsList, AMSName.Get_Country_Info);
                                    int ctr = 0;
                                    // amsNo1 is the ordinal of the Get_Country_Info AMS under
                                    // examination, and ctr caps the walk at 26 entries. The walk
                                    // ends early on a Reject, on an unexpected reply type, on a
                                    // missing reply message, or when no AMS exists at the current
                                    // ordinal. A Country_Info reply does not end it, so each
                                    // Get_Country_Info AMS in range is checked in turn.
                                    while (!isSATAMSStatusFound1 && ctr < 26)
                                    {
                                        // A null here means no AMS remains at this ordinal, which
                                        // ends the walk.
                                        AtomicMessageSequence objAms2 = m_ObjPD2Helper.GetDesiredAMS(objGAms, true, amsNo1);
                                        if (objAms2 != null)
                                        {
                                            // With fewer than two elements, Country_Info is marked
                                            // missing best-effort and the walk moves to the next
                                            // ordinal.
                                            if (objAms2.ExpAMS.AmsElement.Count > 1)
                                            {
                                                expmsgIndex = objAms2.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                PDMessage PdMessage2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expmsgIndex);
                                                if (PdMessage2 != null)
                                                {
                                                    if (PdMessage2.msgType == MsgType.PD_DATA_MSG_COUNTRY_INFO)
                                                    {
                                                        getcountryInfo.UpdateTestDesc("UUT respond " + PdMessage2.msgType.DeclaredName() + " to Get_Country_Info message");
                                                        getcountryInfo.UpdateTestResult(TestResult.ePass);
                                                        // Element 0 is taken as the Get_Country_Info request
                                                        // that the reply bytes are compared against.
                                                        expmsgIndex = objAms2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                        PDMessage PdMessage3 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expmsgIndex);

                                                        // Request and reply bytes are paired crosswise:
                                                        // reply index 2 against request index 3, and reply
                                                        // index 3 against request index 2. For example,
                                                        // request bytes 2 and 3 of 0x10 and 0x20 pass only
                                                        // if reply byte 2 is 0x20 and reply byte 3 is 0x10.
                                                        // All four checks update the same CIDBtest in
                                                        // sequence, so PDTestResult decides how their
                                                        // outcomes combine.
                                                        if (PdMessage2.PdoByteList[2] != PdMessage3.PdoByteList[3])
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info first character is not matched with Get_Country_Info first character.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info first character is matched with Get_Country_Info first character.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }
                                                        if (PdMessage2.PdoByteList[3] != PdMessage3.PdoByteList[2])
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info second character is not matched with Get_Country_Info second character.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info second character is matched with Get_Country_Info second character.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }

                                                        // Reply indices 4 and 5, reported as byte2 and byte3
                                                        // of Country_Info, must both be zero.
                                                        if (PdMessage2.PdoByteList[4] != 0)
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country_Info byte2 is not zero.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country_Info byte2 is zero.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }

                                                        if (PdMessage2.PdoByteList[5] != 0)
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country_Info byte3 is not zero.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country_Info byte3 is zero.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }
                                                    }
                                                    else if (PdMessage2.msgType == MsgType.PD_CTRL_MSG_REJECT)
                                                    {
                                                        // A Reject counts as a pass and ends the
                                                        // Country_Info walk.
                                                        getcountryInfo.UpdateTestDesc("UUT respond " + PdMessage2.msgType.DeclaredName() + " message to Get_Country_Info");
                                                        getcountryInfo.UpdateTestResult(TestResult.ePass);
                                                        isSATAMSStatusFound1 = true;
                                                    }
                                                    else
                                                    {
                                                        // Any other reply type fails the check and ends the
                                                        // walk here, whereas ValidateGetCountryInfo records
                                                        // the same failure but keeps walking.
                                                        getcountryInfo.UpdateTestDesc("UUT respond incorrect message to Get_Country_Info");
                                                        getcountryInfo.UpdateTestResult(TestResult.eFail);
                                                        isSATAMSStatusFound1 = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // A missing reply message is recorded on the CIDB
                                                    // result rather than on Country_Info, and it ends
                                                    // the walk.
                                                    CIDBtest.UpdateTestDesc("UUT not respond to Get_Country_Info message");
                                                    CIDBtest.UpdateTestResult(TestResult.eFail);
                                                    isSATAMSStatusFound1 = true;
                                                }
                                            }
                                            else
                                            {
                                                // This does not stop the walk; a later ordinal may
                                                // still supply a reply that updates the same result.
                                                getcountryInfo.UpdateTestDesc("UUT not respond to Get_Country_Info message");
                                                getcountryInfo.UpdateTestResult(TestResult.eMissingBestEffort);
                                            }

                                        }
                                        else
                                        {
                                            // Only a missing first entry is reported. Running out
                                            // of entries after at least one was seen ends the walk
                                            // silently and keeps the earlier results.
                                            if (!isSATAMSStatusFound1 && amsNo1 == 0)
                                            {
                                                getcountryInfo.UpdateTestDesc("Tester initiated message is missing");
                                                getcountryInfo.UpdateTestResult(TestResult.eMissingBestEffort);
                                            }
                                            isSATAMSStatusFound1 = true;
                                        }
                                        // The ordinal advances on every pass, whatever the
                                        // outcome.
                                        amsNo1 = amsNo1 + 1;
                                        ctr++;

                                    }
                                }
                                else if (PdMessage1.msgType == MsgType.PD_CTRL_MSG_REJECT)
                                {
                                    // A Reject to Get_Country_Codes passes and ends the outer
                                    // walk, so no Country_Info check runs for that exchange.
                                    getcountryCodes.UpdateTestDesc("UUT respond " + PdMessage1.msgType.DeclaredName() + " to Get_Country_Codes message");
                                    getcountryCodes.UpdateTestResult(TestResult.ePass);
                                    isStatusFound = true;

                                }
                                else
                                {
                                    // An unexpected reply type fails and ends the outer walk.
                                    getcountryCodes.UpdateTestDesc("UUT respond incorrect message to Get_Country_Codes");
                                    getcountryCodes.UpdateTestResult(TestResult.eFail);
                                    isStatusFound = true;
                                }
                            }
                            else
                            {
                                // This ends the outer walk, unlike the fewer-than-two-elements
                                // case below, which only records the failure.
                                getcountryCodes.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                                getcountryCodes.UpdateTestResult(TestResult.eFail);
                                isStatusFound = true;
                            }
                        }
                        else
                        {
                            // This leaves isStatusFound false, so the walk continues with the next
                            // ordinal.
                            getcountryCodes.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                            getcountryCodes.UpdateTestResult(TestResult.eFail);
                        }

                    }
                    else if (objAms1 != null)
                    {
                        // The candidate exists but is not a tester-initiated extended-message AMS,
                        // so ordinal x is fetched without advancing x. When x is 0, this is the
                        // first tester-initiated entry, checked on the next pass; when x is above
                        // 0, the next pass refetches the same ordinal anyway.
                        objAms1 = m_ObjPD2Helper.GetDesiredAMS(objGdAms, true, x);
                    }
                    else
                    {
                        // isStatusFound is always false inside the loop, so this reports a missing
                        // tester message only when no candidate existed on the very first pass; a
                        // null candidate later just stops the walk.
                        if (!isStatusFound && m == 0)
                        {
                            getcountryCodes.UpdateTestDesc("Tester message is missing");
                            getcountryCodes.UpdateTestResult(TestResult.eMissingBestEffort);
                        }
                        isStatusFound = true;
                    }
                    // m advances on every pass, matched or not, so the 15-pass cap bounds the walk
                    // even when candidates keep failing the name check.
                    m = m + 1;
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Logs the method name followed by the exception text; the finally block still
                // attaches the results.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.General);
            }
            finally
            {
                // Always attached in this order, in whatever state each one reached; a result that
                // was never updated keeps what the PDTestResult constructor set.
                m_ObjPD2Helper.AddTestResult(testCaseResult, getcountryCodes); 
                m_ObjPD2Helper.AddTestResult(testCaseResult, getcountryInfo); 
                m_ObjPD2Helper.AddTestResult(testCaseResult, CIDBtest); 
            }
        }

        /// <summary>
        /// Registers the step ID string "1,2" for each supported PD mode key. Only Validate calls
        /// it, on the firmware path and before base.Validate. An exception is logged and stops
        /// registration for the remaining modes.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> kvp in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(kvp.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Runs the same three checks as ValidateGetCountryInfoFwCfg for mode i, but walks
        /// tester-initiated extended-message AMS entries purely by ordinal n through GetDesiredAMS,
        /// without CurrentIterationDetails or a range in the total message list. It also differs in
        /// four ways: candidates are not re-checked for name or tester initiation, the
        /// Get_Country_Info search is limited to SOP, and unexpected reply types do not end either
        /// walk.
        /// </summary>
        void ValidateGetCountryInfo(List<AtomicMessageSequence> amsList, int i, PDTestResult testCaseResult)
        {
            // The -1 values are overwritten by GetAMSStSpInd before use, unless it throws.
            int amsStrIndx = -1;
            int amsSarchPoint = -1;
            int n = 0;
            bool isStatusFound = false;
            PDTestResult getcountryCodes = new PDTestResult("Country_Codes check", "TEST.PD.PROT.PORT3.6#1");
            PDTestResult getcountryInfo = new PDTestResult("Country_Info check", "TEST.PD.PROT.PORT3.6#2");
            PDTestResult CIDBtest = new PDTestResult("Country Info Data Block(CIDB) check", "TEST.PD.PROT.PORT3.6#3");
            try
            {
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStrIndx, out amsSarchPoint, amsList);
                GetDesiredAMS_Param objGdAms = new GetDesiredAMS_Param(amsStrIndx, amsSarchPoint, AMSName.Tester_initiates_ExtendedMessage_Type_A);

                // n is both the pass counter and the AMS ordinal, so each pass examines the next
                // tester-initiated AMS. The walk stops after 15 passes, on a null candidate, on a
                // Reject, or when a reply message is missing.
                while (!isStatusFound && n < 15)
                {
                    AtomicMessageSequence objAms1 = m_ObjPD2Helper.GetDesiredAMS(objGdAms, true, n);
                    if (objAms1 != null)
                    {

                        if (objAms1.ExpAMS.AmsElement.Count > 1)
                        {
                            int expmsgIndex = objAms1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage PdMessage1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expmsgIndex);

                            if (PdMessage1 != null)
                            {
                                getcountryCodes.MapPacketDetails(PdMessage1);
                                // The same pass rule as the firmware variant applies: a
                                // Country_Codes message not sent by the tester.
                                if (PdMessage1.msgType == MsgType.PD_DATA_MSG_COUNTRY_CODES && !PdMessage1.IsTesterMsg)
                                {
                                    getcountryCodes.UpdateTestDesc("UUT respond " + PdMessage1.msgType.DeclaredName() + " message to Get_Country_Codes message");
                                    getcountryCodes.UpdateTestResult(TestResult.ePass);
                                    bool isSATAMSStatusFound1 = false;
                                    int amsNo1 = 0;

                                    // The Get_Country_Info search is limited to SOP traffic.
                                    GetDesiredAMS_Param objGAms = new GetDesiredAMS_Param(amsStrIndx, amsSarchPoint, AMSName.Get_Country_Info, SOP_TYPE.SOP);
                                    int ctr = 0;
                                    // The same 26-entry cap applies. Here an unexpected reply type
                                    // does not end the walk, so before the cap only a Reject, a
                                    // missing reply message or running out of entries stops it.
                                    while (!isSATAMSStatusFound1 && ctr < 26)
                                    {
                                        AtomicMessageSequence objAms2 = m_ObjPD2Helper.GetDesiredAMS(objGAms, true, amsNo1);
                                        if (objAms2 != null)
                                        {
                                            if (objAms2.ExpAMS.AmsElement.Count > 1)
                                            {
                                                expmsgIndex = objAms2.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                PDMessage PdMessage2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expmsgIndex);
                                                if (PdMessage2 != null)
                                                {
                                                    if (PdMessage2.msgType == MsgType.PD_DATA_MSG_COUNTRY_INFO)
                                                    {
                                                        getcountryInfo.UpdateTestDesc("UUT respond " + PdMessage2.msgType.DeclaredName() + " to Get_Country_Info message");
                                                        getcountryInfo.UpdateTestResult(TestResult.ePass);
                                                        expmsgIndex = objAms2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                        PDMessage PdMessage3 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expmsgIndex);

                                                        // Uses the same crosswise pairing of indices 2 and 3
                                                        // and the same zero checks on indices 4 and 5 as
                                                        // ValidateGetCountryInfoFwCfg.
                                                        if (PdMessage2.PdoByteList[2] != PdMessage3.PdoByteList[3])
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info first character is not matched with Get_Country_Info first character.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info first character is matched with Get_Country_Info first character.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }
                                                        if (PdMessage2.PdoByteList[3] != PdMessage3.PdoByteList[2])
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info second character is not matched with Get_Country_Info second character.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country code of Country_Info second character is matched with Get_Country_Info second character.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }

                                                        if (PdMessage2.PdoByteList[4] != 0)
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country_Info byte2 is not zero.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country_Info byte2 is zero.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }

                                                        if (PdMessage2.PdoByteList[5] != 0)
                                                        {
                                                            CIDBtest.UpdateTestResult(TestResult.eFail);
                                                            CIDBtest.UpdateTestDesc("Country_Info byte3 is not zero.");
                                                        }
                                                        else
                                                        {
                                                            CIDBtest.UpdateTestDesc("Country_Info byte3 is zero.");
                                                            CIDBtest.UpdateTestResult(TestResult.ePass);
                                                        }
                                                    }
                                                    else if (PdMessage2.msgType == MsgType.PD_CTRL_MSG_REJECT)
                                                    {
                                                        getcountryInfo.UpdateTestDesc("UUT respond " + PdMessage2.msgType.DeclaredName() + " message to Get_Country_Info");
                                                        getcountryInfo.UpdateTestResult(TestResult.ePass);
                                                        isSATAMSStatusFound1 = true;
                                                    }
                                                    else
                                                    {
                                                        getcountryInfo.UpdateTestDesc("UUT respond incorrect message to Get_Country_Info");
                                                        getcountryInfo.UpdateTestResult(TestResult.eFail);
                                                    }
                                                }
                                                else
                                                {
                                                    CIDBtest.UpdateTestDesc("UUT not respond to Get_Country_Info message");
                                                    CIDBtest.UpdateTestResult(TestResult.eFail);
                                                    isSATAMSStatusFound1 = true;
                                                }
                                            }
                                            else
                                            {
                                                getcountryInfo.UpdateTestDesc("UUT not respond to Get_Country_Info message");
                                                getcountryInfo.UpdateTestResult(TestResult.eMissingBestEffort);
                                            }

                                        }
                                        else
                                        {
                                            if (!isSATAMSStatusFound1 && amsNo1 == 0)
                                            {
                                                getcountryInfo.UpdateTestDesc("Tester initiated message is missing");
                                                getcountryInfo.UpdateTestResult(TestResult.eMissingBestEffort);
                                            }
                                            isSATAMSStatusFound1 = true;
                                        }
                                        amsNo1 = amsNo1 + 1;
                                        ctr++;

                                    }
                                }
                                else if (PdMessage1.msgType == MsgType.PD_CTRL_MSG_REJECT)
                                {
                                    getcountryCodes.UpdateTestDesc("UUT respond " + PdMessage1.msgType.DeclaredName() + " to Get_Country_Codes message");
                                    getcountryCodes.UpdateTestResult(TestResult.ePass);
                                    isStatusFound = true;

                                }
                                else
                                {
                                    // This fails but does not end the outer walk, so the next
                                    // tester-initiated AMS is graded and its outcome is recorded
                                    // on the same result.
                                    getcountryCodes.UpdateTestDesc("UUT respond incorrect message to Get_Country_Codes");
                                    getcountryCodes.UpdateTestResult(TestResult.eFail);
                                }
                            }
                            else
                            {
                                getcountryCodes.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                                getcountryCodes.UpdateTestResult(TestResult.eFail);
                                isStatusFound = true;
                            }
                        }
                        else
                        {
                            // Records the failure and continues with the next ordinal.
                            getcountryCodes.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                            getcountryCodes.UpdateTestResult(TestResult.eFail);
                        }
                    }
                    else
                    {
                        // isStatusFound is always false inside the loop, so this reduces to
                        // reporting a missing tester message only when n is 0.
                        if (!isStatusFound && n == 0)
                        {
                            getcountryCodes.UpdateTestDesc("Tester message is missing");
                            getcountryCodes.UpdateTestResult(TestResult.eMissingBestEffort);
                        }
                        isStatusFound = true;
                    }
                    n = n + 1;
                }

            }
            catch (Exception ex)
            {
                // Same logging as the firmware variant; the finally block still attaches all three
                // results.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString(), DebLogIdentifier.General);
            }
            finally
            {
                m_ObjPD2Helper.AddTestResult(testCaseResult, getcountryCodes); 
                m_ObjPD2Helper.AddTestResult(testCaseResult, getcountryInfo); 
                m_ObjPD2Helper.AddTestResult(testCaseResult, CIDBtest); 
            }
        }
        #endregion
        /// <summary>
        /// Sets the tester bring-up fields. Dual-role power is forced to 0 for Source_only,
        /// Sink_only and Tester_as_Manager DUTs and otherwise keeps the helper's current value, and
        /// unChunked is passed through: 0 on Configure's first pass, 1 on its second. The DUT check
        /// reads ModuleHelper.DUTType, while the rest of the class tests DUTType_P1.
        /// </summary>
        private void UpdateBringUpDefaultValues(int unChunked = 0)
        {
            if (ModuleHelper.DUTType == USBPDDeviceType.Source_only || ModuleHelper.DUTType == USBPDDeviceType.Sink_only || ModuleHelper.DUTType == USBPDDeviceType.Tester_as_Manager)
            {
                // The 0 is stored on the helper, so it persists for later calls and for any other
                // reader of m_iDualRolePower.
                m_ObjConfHelp.m_iDualRolePower = 0;
            }
            // The first argument is fixed at 0; only dual-role power and unChunked vary between
            // calls.
            TesterFields_Validation objTesterFields = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, UnChunked: unChunked);
            // Configure calls this right before each base.Configure, so each pass runs with the
            // fields set here.
            m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields);
        }
    }
}
