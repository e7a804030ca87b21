/*
 * Grades how a USB4 unit under test handles the Enter_USB exchange over an active cable, using a
 * captured Port A trace, and reports nine numbered assertions, TEST.PD.USB4.EUSB.3#1 to #9.
 * PreConfigure reads VIF data into a USB4_Helper and lets the run go ahead only if a VIF field
 * check passes. Validate then walks each PD mode condition and hands its index to
 * ValidateFWConfig, which picks a path by the port-1 device type and finds the atomic message
 * sequences that path needs. From there it calls the SOP', SOP'' and SOP helpers, which use the
 * reserved-field, EUDO-field and timing checks further down. Assertion 9 compares received fields
 * against the settings held in the shared uSB4_Helper field.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using System;
using System.Collections.Generic;

namespace USB_PDModule.USBPD_Rev2.USB4.Enter_USB
{
    /// <summary>
    /// Test case driven through the USBPD_2_TestCase hooks overridden below. Its only state is the
    /// helper field and the mode property; all trace data is read through the inherited
    /// m_ObjConfHelp and m_ObjPD2Helper members.
    /// </summary>
    class TEST_PD_USB4_EUSB_3_Enter_USB_Flow_USB4_DFP_Connected_to_USB4_UFP_using_an_Active_Cable : USBPD_2_TestCase
    {       
        /// <summary>
        /// Helper whose properties (inverter support, device speed, tunneling, product type) are
        /// the expected values for assertion 9. The only ReadVIFData call in this class is in
        /// PreConfigure, so ValidateAsser9 relies on PreConfigure having run on this same instance
        /// first.
        /// </summary>
        private USB4_Helper uSB4_Helper;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
       
        /// <summary>
        /// Passes the details and both helpers to the base, then builds the USB4 helper on the same
        /// tstrUtil and valHelper pair, so the helper and the base test work through the same
        /// configuration and validation objects.
        /// </summary>
        public TEST_PD_USB4_EUSB_3_Enter_USB_Flow_USB4_DFP_Connected_to_USB4_UFP_using_an_Active_Cable(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
          
            m_SupportedPDVersion = SupportedPDMode.USB4;
            // Read once at construction. A later change to the host's current implementation
            // setting is not picked up again by this instance.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            // Created after the base constructor has run. Every later use of uSB4_Helper
            // (PreConfigure and ValidateAsser9) therefore finds a non-null helper.
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bTestStatus = false;
            try
            {

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bTestStatus;
        }
        /// <summary>
        /// Returns true only when the VIF read, the VIF field check and the base PreConfigure all
        /// succeed. A failed field check skips base.PreConfigure entirely, and an exception leaves
        /// the result false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bResult = false;
            try
            {
                // Must come before the field check below, since the check and the later assertion
                // 9 comparisons work on data this call loads into the helper.
                uSB4_Helper.ReadVIFData();
                // The check writes its own entry into ObjTestResults and returns whether the
                // required VIF field is acceptable. Only a true result lets the base
                // pre-configuration run.
                bResult = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, USB_PD_Module_C2_Enums.Status_7einverter_Support_Check);
                if (bResult == true)
                    bResult = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }
        /// <summary>
        /// Delegates to the base Configure. An exception is logged and turns into a false result
        /// instead of reaching the caller.
        /// </summary>
        public override bool Configure()
        {
            bool bResult = false;
            try
            {
                bResult = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }
        /// <summary>
        /// Builds one parent result and adds one child result per PD mode condition. An exception
        /// anywhere stops the loop, but children already added stay in the returned result.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult ptr = new PDTestResult("Verify Cable UUT response for Enter_USB PD Message", "");
            try
            {
                // The base validation runs first and its return value is not used. This method
                // builds its own parent result instead.
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModeCombination;
                // The map of mode conditions prepared by the shared PD2 helper. Its entries drive
                // both the loop count and the start/stop index slicing inside ValidateFWConfig.
                dictPDModeCombination = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // Keys are read as 0 to Count-1. For example, three conditions are looked up as
                // keys 0, 1 and 2, so the dictionary must be keyed by consecutive indexes starting
                // at 0, or the indexer throws and the catch below ends the loop.
                for (int i = 0; i <= dictPDModeCombination.Count - 1; i++)
                {

                    // The placeholder name given here is replaced on the next line by the
                    // condition's TestConditionName, so the report shows the condition name.
                    PDTestResult ptrIteration = new PDTestResult("PD3 Mode", "");
                    ptrIteration.TestName = dictPDModeCombination[i].TestConditionName;
                    // The loop index is passed as the test condition. ValidateFWConfig uses it to
                    // slice the shared AMS and message lists down to this condition's part of the
                    // trace.
                    ValidateFWConfig(ptrIteration, i);
                    ptr.AddTest(ptrIteration);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ptr;
        }
        /// <summary>
        /// Grades one mode condition. It fills nine assertion results, then attaches them to
        /// valTestResult in the finally block, whichever branch ran or failed. The port-1 device
        /// type picks the path: DFP or UFP_DRD starts from a tester Enter_USB_Request, while UFP,
        /// Cable and Active_Cable start from a Discovery_Identity exchange. Any other type marks
        /// all nine NotSupported.
        /// </summary>
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            // These nine results map to assertions #1 to #9 in order. #1 covers the
            // Enter_USB_Request reply, #2/#3 cover SOP', #4/#5 cover SOP'', and #6 to #9 cover the
            // SOP Enter_USB timing, EUDO fields, tUSB4Timeout and EUDO consistency.
            PDTestResult testMsgReceivedMsg = new PDTestResult(string.Format("{0} PD Message response check", MsgType.Enter_USB_Request.DeclaredName()), "TEST.PD.USB4.EUSB.3#1");
            PDTestResult sop1MessageReceivedMsg = new PDTestResult(string.Format("SOP1 {0} PD Message USB mode response check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#2");
            PDTestResult sop1MessageReservedMsg = new PDTestResult(string.Format("SOP1 {0} PD Message reserved fields check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#3");
            PDTestResult sop2MessageReceivedMsg = new PDTestResult(string.Format("SOP2 {0} PD Message USB mode response check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#4");
            PDTestResult sop2MessageReservedMsg = new PDTestResult(string.Format("SOP2 {0} PD Message reserved fields check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#5");
            PDTestResult tUSB4TimeOutMsg = new PDTestResult(string.Format("SOP {0} PD Message response time check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#6");
            PDTestResult eudoNonReservedMsg = new PDTestResult(string.Format("SOP {0} PD Message parameters of EUDO check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#7");
            PDTestResult tUsbEnterResponseMsg = new PDTestResult(string.Format("SOP {0} PD Message response expiry time check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#8");
            PDTestResult eudoConsistencyMsg = new PDTestResult(string.Format("SOP {0} PD Message consistency of EUDO fields check", MsgType.Enter_USB.DeclaredName()), "TEST.PD.USB4.EUSB.3#9");
            try
            {
                // Both lists hold the whole Port A capture. Each condition reads only its own
                // part, using the start/stop indexes fetched next.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAmsList = -1, iSPAmsList = -1;
                // The -1 initial values are always overwritten by the out parameters. They give
                // the first and last AMS index belonging to this test condition.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out iStAmsList, out iSPAmsList, amsList);
                int iStStAssertionPacket, iSPAssertionPacket;
                // Gives the matching start and stop indexes in the raw message list, so messages
                // and AMS entries can both be limited to this condition.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out iStStAssertionPacket, out  iSPAssertionPacket, msgList);
                // Bundles the message slice and the AMS slice into one object, which is passed
                // unchanged to every helper below so they all search the same window.
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStStAssertionPacket, iSPAssertionPacket, amsList, iStAmsList, iSPAmsList);
                // The ignore entry is built from the Enter_USB_Request AMS, Discover_Identity, the
                // ENTER_USB VDM command and the requester command type; the other arguments are
                // passed as shown.
                ComValIgnMod tempIgnoreMsg = new ComValIgnMod(-1, false, CommonValTypeEn.VDM_CMD_Type, false, null, false, AMSName.Enter_USB_Request, MsgType.Discover_Identity, VDM_CMD.ENTER_USB, VDM_CMD_Type.InitiatedByInitor_Requester);
                // The entry goes onto the shared IgnoreList held by m_ObjPD2Helper, and nothing
                // here removes it, so each call adds one more entry. A run over three conditions
                // adds three.
                m_ObjPD2Helper.IgnoreList.Add(tempIgnoreMsg);
                // Marks this condition's result as critical priority before any assertion outcome
                // is known.
                valTestResult.SetTestResultUpdatePriority(TestValidationPriority.Critical);

                // iCheckID stays 1 and is both passed to FindAMSForCheckID and shown in the
                // warning texts. The AMS and message indexes come back through out parameters.
                bool bEnterUsbResponseReceived = false;
                int iCheckID = 1, iExpAMSIndex = 0, iExpMsgIndex = 0;
                AtomicMessageSequence objEnterUSBValidation = null;
                // On this path the tester sends Enter_USB_Request and the unit must reply. The
                // unit's own SOP', SOP'' and SOP Enter_USB messages are checked only after a
                // GoodCRC reply.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DFP || ModuleHelper.DUTType_P1 == USBPDDeviceType.UFP_DRD)
                {
                    // Looks up the AMS tied to check ID 1 as an Enter_USB_Request sequence. A null
                    // result means the tester's request was not found, which is reported below as
                    // a Warning rather than a failure of the unit.
                    objEnterUSBValidation = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, iCheckID, objCurrentIterationDetail, out iExpAMSIndex, out iExpMsgIndex, AMSName.Enter_USB_Request);
                    if (objEnterUSBValidation != null)
                    {
                        // With one element or none, the sequence holds no reply after the request,
                        // so all nine assertions are failed at once. This also means element 1
                        // only exists in the else branch.
                        if (objEnterUSBValidation.ExpAMS.AmsElement.Count <= 1)
                        {
                            testMsgReceivedMsg.UpdateTestDesc(string.Format("UUT failed to respond {0} PD Message", MsgType.Enter_USB_Request.DeclaredName()), -1, false);
                            testMsgReceivedMsg.UpdateTestResult(TestResult.Failed);
                            sop1MessageReceivedMsg.UpdateTestResult(TestResult.Failed);
                            sop1MessageReservedMsg.UpdateTestResult(TestResult.Failed);
                            sop2MessageReceivedMsg.UpdateTestResult(TestResult.Failed);
                            sop2MessageReservedMsg.UpdateTestResult(TestResult.Failed);
                            tUSB4TimeOutMsg.UpdateTestResult(TestResult.Failed);
                            eudoNonReservedMsg.UpdateTestResult(TestResult.Failed);
                            tUsbEnterResponseMsg.UpdateTestResult(TestResult.Failed);
                            eudoConsistencyMsg.UpdateTestResult(TestResult.Failed);
                        }
                        else
                        {
                            // Element 0 carries the index of the message actually seen for the
                            // first step. A negative value means no message was matched and leads
                            // to a Warning asking to check the AMS index.
                            int iSOP5 = objEnterUSBValidation.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (iSOP5 >= 0)
                            {
                                PDMessage PdPacketSOP5 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5);
                                if (PdPacketSOP5 != null)
                                {
                                    // The first message must be the tester's Enter_USB_Request. If
                                    // it is some other type, the tester side is suspect, so every
                                    // assertion gets a Warning instead of Failed.
                                    if (PdPacketSOP5.msgType == MsgType.Enter_USB_Request)
                                    {
                                        bool objEnterUSBPD3AMSFromTester = false;

                                        // Asks the PD2 helper for the Enter_USB_response sequence
                                        // within this condition's AMS start and stop indexes, with
                                        // the ref flag and trailing arguments as shown. A null
                                        // result means no reply was found.
                                        PDMessage objEnterUSBFromUUT = m_ObjPD2Helper.ValidateWaitMessage(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Enter_USB_response, ref objEnterUSBPD3AMSFromTester, true, 1);

                                        if (objEnterUSBFromUUT != null)
                                        {
                                            testMsgReceivedMsg.UpdateTestDesc(string.Format("UUT respond {0} to {1} PD Message", objEnterUSBFromUUT.msgType.DeclaredName(), MsgType.Enter_USB_Request.DeclaredName()), -1, false);
                                            // Only a GoodCRC reply passes #1 and opens the rest of
                                            // the checks. The helpers run in order SOP', SOP'',
                                            // then SOP, and the SOP check needs the GoodCRC
                                            // located just before it as its timing reference.
                                            if (objEnterUSBFromUUT.msgType == MsgType.GoodCRC)
                                            {
                                                testMsgReceivedMsg.UpdateTestResult(TestResult.Passed);
                                                // This flag records that a reply was received;
                                                // nothing later in this method reads it.
                                                bEnterUsbResponseReceived = true;
                                                int iGoodCrcIndex = -1;
                                                bool bExtededMessageRcv = false;
                                                //Validate SOP' for whether it is sent by UUT or not, message received variable, & Reserved fields
                                                ValidateEnterUSBSOP1(sop1MessageReceivedMsg, sop1MessageReservedMsg, objCurrentIterationDetail);

                                                //Validate SOP'' for whether it is sent by UUT or not, message received variable, & Reserved fields
                                                ValidateEnterUSBSOP2(sop2MessageReceivedMsg, sop2MessageReservedMsg, objCurrentIterationDetail);
                                                //fetch Good CRC Msg
                                                PDMessage valGoodCRC = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.GoodCRC, objEnterUSBFromUUT.ActualGlobalIndex, false, out iGoodCrcIndex, out bExtededMessageRcv);
                                                //Validate SOP for whether it is sent by UUT or not, message received variable, & Reserved fields
                                                ValidateEnterUSBSOP(tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg, objCurrentIterationDetail, valGoodCRC);
                                            }
                                            else
                                            {
                                                // Any reply type other than GoodCRC fails all nine
                                                // assertions together, so #2 to #9 are never looked
                                                // at on this path.
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, testMsgReceivedMsg,
                                                    sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                                    tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                                            }
                                        }
                                        else
                                        {
                                            // No reply at all fails all nine. The description is
                                            // set after the bulk update, so the "failed to
                                            // respond" text is the last one written to #1.
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, testMsgReceivedMsg,
                                                   sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                                   tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);

                                            testMsgReceivedMsg.UpdateTestDesc(string.Format("UUT failed to respond {0} PD Message", MsgType.Enter_USB_Request.DeclaredName()), -1, false);
                                        }
                                    }
                                    else
                                    {
                                        // A first message of the wrong type gives Warning on all
                                        // nine, with a note asking to review the tester-sent
                                        // message.
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, testMsgReceivedMsg, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                                        testMsgReceivedMsg.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure");
                                    }
                                }
                                else
                                {
                                    // The packet could not be fetched from the total list for a
                                    // non-negative index. Every assertion gets a Warning, and the
                                    // text names check ID 1.
                                    testMsgReceivedMsg.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", iCheckID));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, testMsgReceivedMsg, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                                }
                            }
                            else
                            {
                                testMsgReceivedMsg.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", iCheckID));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, testMsgReceivedMsg, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                            }

                        }

                    }
                    else
                    {
                        // The tester's Enter_USB_Request sequence was not found. This is blamed on
                        // the tester, so all nine get Warning.
                        testMsgReceivedMsg.UpdateTestDesc(string.Format("Tester failed to initiate {0} PD Message", MsgType.Enter_USB_Request.DeclaredName()), -1, false);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, testMsgReceivedMsg, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                    }
                }
                else if (ModuleHelper.DUTType_P1 == USBPDDeviceType.UFP || ModuleHelper.DUTType_P1 == USBPDDeviceType.Cable || ModuleHelper.DUTType_P1 == USBPDDeviceType.Active_Cable)
                {

                    // On this device-type path #1 is set NotSupported and is left out of every
                    // later bulk update and helper call, so it stays NotSupported whatever happens
                    // next.
                    testMsgReceivedMsg.UpdateTestResult(TestResult.NotSupported);
                    int iGoodCrcIndex = -1;
                    bool bExtededMessageRcv = false;
                    // Asks for a Discovery_Identity sequence within this condition's AMS window,
                    // filtered to a Pass status with a GoodCRC_Success secondary status. That
                    // sequence starts this path instead of an Enter_USB_Request.
                    GetDesiredAMS_Param prm = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discovery_Identity);
                    AtomicMessageSequence objTesterAMStoPerformEnumerate = m_ObjPD2Helper.GetDesiredAMS(prm, false, 0, AMSStatus.Pass,false,true,AMSStatus_Secondary.GoodCRC_Success);
                    if (objTesterAMStoPerformEnumerate != null)
                    {
                        // With at most one element there is no reply, so #2 to #9 get Warning and
                        // the text on #6 says the tester failed to respond to the Vendor_Defined
                        // message.
                        if (objTesterAMStoPerformEnumerate.ExpAMS.AmsElement.Count <= 1)
                        {
                            tUSB4TimeOutMsg.UpdateTestDesc(string.Format("Tester failed to respond for {0} PD Message", MsgType.Vendor_Defined.DeclaredName()), -1, false);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                        }
                        else
                        {
                            // Element 0 gives the trace index of the first Discovery_Identity
                            // message. A negative value or a missing packet fails #2 to #9 with a
                            // note to check that sequence.
                            int iSOP5 = objTesterAMStoPerformEnumerate.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (iSOP5 >= 0)
                            {
                                PDMessage PdPacketSOP5 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5);
                                if (PdPacketSOP5 != null)
                                {
                                    // The first message must be Vendor_Defined before the SOP',
                                    // SOP'' and SOP checks run. They run in the same order as on
                                    // the DFP path.
                                    if (PdPacketSOP5.msgType == MsgType.Vendor_Defined)
                                    {
                                        //Validate SOP' for whether it is sent by UUT or not, message received variable, & Reserved fields
                                        ValidateEnterUSBSOP1(sop1MessageReceivedMsg, sop1MessageReservedMsg, objCurrentIterationDetail);

                                        //Validate SOP'' for whether it is sent by UUT or not, message received variable, & Reserved fields
                                        ValidateEnterUSBSOP2(sop2MessageReceivedMsg, sop2MessageReservedMsg, objCurrentIterationDetail);
                                        //Validate SOP for whether it is sent by UUT or not, message received variable, & Reserved fields

                                        PDMessage valGoodCRC = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.Vendor_Defined, PdPacketSOP5.ActualGlobalIndex, false, out iGoodCrcIndex, out bExtededMessageRcv);
                                        // The timing reference here is the message that
                                        // VerifyGoodCRCresponse returns when called with
                                        // MsgType.Vendor_Defined from the Discover Identity
                                        // packet's global index.
                                        ValidateEnterUSBSOP(tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg, objCurrentIterationDetail, valGoodCRC);


                                    }
                                    else
                                    {
                                        // A first message that is not Vendor_Defined fails #2 to
                                        // #9, with a note on #6 to check the Discovery_Identity
                                        // sequence.
                                        tUSB4TimeOutMsg.UpdateTestDesc(string.Format("Check the {0} AMS", AMSName.Discovery_Identity.DeclaredName()));
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                                    }
                                }
                                else
                                {
                                    tUSB4TimeOutMsg.UpdateTestDesc(string.Format("Check the {0} AMS", AMSName.Discovery_Identity.DeclaredName()));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                                }
                            }
                            else
                            {
                                tUSB4TimeOutMsg.UpdateTestDesc(string.Format("Check the {0} AMS", AMSName.Discovery_Identity.DeclaredName()));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                            }
                        }

                    }
                    else
                    {
                        // The Discovery_Identity sequence was not found at all. On this path that
                        // is a failure of #2 to #9, not a Warning.
                        tUSB4TimeOutMsg.UpdateTestDesc(string.Format("Check the {0} AMS", AMSName.Discovery_Identity.DeclaredName()));
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                    }


                }
                else
                {
                    // Device types outside both groups get NotSupported on all nine assertions, so
                    // the condition is reported but not graded.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, testMsgReceivedMsg, sop1MessageReceivedMsg, sop1MessageReservedMsg, sop2MessageReceivedMsg, sop2MessageReservedMsg,
                                            tUSB4TimeOutMsg, eudoNonReservedMsg, tUsbEnterResponseMsg, eudoConsistencyMsg);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Results keep whatever state they had
                // reached, and the finally block below still attaches them.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every path, including after an exception, so the condition result always
                // lists the nine assertions in order #1 to #9.
                m_ObjPD2Helper.AddTestResult(valTestResult, testMsgReceivedMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, sop1MessageReceivedMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, sop1MessageReservedMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, sop2MessageReceivedMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, sop2MessageReservedMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, tUSB4TimeOutMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, eudoNonReservedMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, tUsbEnterResponseMsg);
                m_ObjPD2Helper.AddTestResult(valTestResult, eudoConsistencyMsg);
            }
        }

        /// <summary>
        /// Grades assertions #2 and #3 from the unit's SOP' Enter_USB sequence. #2 checks that the
        /// unit sent Enter_USB with USB4_Capable equal to 2. #3 checks the reserved fields and then
        /// the tester's reply. Returns true only when element 1 of that sequence is a GoodCRC.
        /// </summary>
        private bool ValidateEnterUSBSOP1(PDTestResult asser2Result, PDTestResult asser3TestResult, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bResponseReceived = false;
            try
            {
                // Unlike the SOP-level search, this one is limited to SOP_TYPE.SOP_1 packets
                // inside the condition's AMS window, using the same Pass and GoodCRC_Success
                // filters.
                GetDesiredAMS_Param prmAssertion2ExpAMS = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Enter_USB, SOP_TYPE.SOP_1);
                AtomicMessageSequence ObjDiscoverModeSOP1 = m_ObjPD2Helper.GetDesiredAMS(prmAssertion2ExpAMS, false, 0, AMSStatus.Pass,false,true,AMSStatus_Secondary.GoodCRC_Success);
                if (ObjDiscoverModeSOP1 != null)
                {
                    // With no reply element, only #2 gets a Warning. #3 is not updated on this
                    // path, so it keeps whatever result it already had.
                    if (ObjDiscoverModeSOP1.ExpAMS.AmsElement.Count <= 1)
                    {
                        asser2Result.UpdateTestDesc(string.Format("{0} failed to respond for {1} PD Message", OriginType.DUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                        asser2Result.UpdateTestResult(TestResult.Warning);
                    }
                    else
                    {
                        int iSOP5 = ObjDiscoverModeSOP1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iSOP5 >= 0)
                        {
                            PDMessage PdPacketSOP5 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5);
                            // A tester-sent packet is treated the same as no packet. Both lead to
                            // NotSupported for #2 and #3 with the "not initiated" text.
                            if (PdPacketSOP5 != null && !PdPacketSOP5.IsTesterMsg)
                            {
                                if (PdPacketSOP5.msgType == MsgType.Enter_USB)
                                {
                                    PDOElement VdoMsgElementSOP5 = null;
                                    UsbPDHelper.TryGetPayloadMsgElement(PdPacketSOP5.PdoList, PDOEnum.USB4_Capable, out VdoMsgElementSOP5);
                                    // The field must be present and equal to 2 to pass #2. A
                                    // missing element and any other value both fail it, and the
                                    // failure text names the field.
                                    if (VdoMsgElementSOP5 != null && VdoMsgElementSOP5.ParamValue == 2)
                                    {
                                        asser2Result.UpdateTestDesc(string.Format("{0} Message is received with {1} value is {2}", PdPacketSOP5, PDOEnum.USB4_Capable.DeclaredName(), VdoMsgElementSOP5.ParamValue), -1, false);
                                        asser2Result.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        asser2Result.UpdateTestDesc(string.Format("Check {0} Message received {1} value", PdPacketSOP5, PDOEnum.USB4_Capable.DeclaredName()), -1, false);
                                        asser2Result.UpdateTestResult(TestResult.Failed);
                                    }
                                    // Each of the four reserved ranges is checked separately, and
                                    // each call appends its own line to #3. All four must read 0.
                                    // For example, if only [27] is nonzero, three lines say the
                                    // value is 0, one says to check [27], and #3 is set Failed.
                                    bool readResrvFeldResult_Bit31 = ValidateReservedFeild(PdPacketSOP5, "[31]", asser3TestResult);
                                    bool readResrvFeldResult_Bit27 = ValidateReservedFeild(PdPacketSOP5, "[27]", asser3TestResult);
                                    bool readResrvFeldResult_Bit24 = ValidateReservedFeild(PdPacketSOP5, "[24]", asser3TestResult);
                                    bool readResrvFeldResult_Bits12_0 = ValidateReservedFeild(PdPacketSOP5, "[12:0]", asser3TestResult);
                                    if (readResrvFeldResult_Bit31 && readResrvFeldResult_Bit27 && readResrvFeldResult_Bit24 && readResrvFeldResult_Bits12_0)
                                    {
                                        asser3TestResult.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        asser3TestResult.UpdateTestResult(TestResult.Failed);
                                    }
                                    // Safe to read element 1 here because the earlier count check
                                    // already made sure there are more than one element. It holds
                                    // the tester's reply to the unit's SOP' Enter_USB.
                                    int iSOP5_Result = ObjDiscoverModeSOP1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    if (iSOP5_Result >= 0)
                                    {
                                        PDMessage PdPacketSOP5_Result = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5_Result);
                                        if (PdPacketSOP5_Result != null)
                                        {
                                            asser3TestResult.UpdateTestDesc(string.Format("Tester respond {0} for {1} PD Message", PdPacketSOP5_Result.msgType.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                                            // #3 gets a second UpdateTestResult from this reply
                                            // check: Passed for GoodCRC, otherwise Warning. How
                                            // this combines with the reserved-field result set
                                            // above is decided by PDTestResult.
                                            if (PdPacketSOP5_Result.msgType == MsgType.GoodCRC)
                                            {
                                                asser3TestResult.UpdateTestResult(TestResult.Passed);
                                                bResponseReceived = true;
                                            }
                                            else
                                            {
                                                asser3TestResult.UpdateTestResult(TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            asser3TestResult.UpdateTestDesc(string.Format("Tester failed to respond {0} PD Message", MsgType.Enter_USB.DeclaredName()));
                                            asser3TestResult.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                    else
                                    {
                                        // A negative index for the reply element gives #3 a
                                        // Warning, with a note to review the unit-sent message.
                                        asser3TestResult.UpdateTestDesc(string.Format("Check the UUT initiated PD Message and confirm the failure"));
                                        asser3TestResult.UpdateTestResult(TestResult.Warning);
                                    }
                                }
                                else
                                {
                                    // The unit-side packet was found but is not Enter_USB. This is
                                    // reported as NotSupported on both assertions, not as a
                                    // failure.
                                    asser2Result.UpdateTestResult(TestResult.NotSupported);
                                    asser3TestResult.UpdateTestResult(TestResult.NotSupported);
                                    asser2Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                                }
                            }
                            else
                            {
                                asser2Result.UpdateTestResult(TestResult.NotSupported);
                                asser3TestResult.UpdateTestResult(TestResult.NotSupported);
                                asser2Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                            }
                        }
                        else
                        {
                            asser2Result.UpdateTestResult(TestResult.NotSupported);
                            asser3TestResult.UpdateTestResult(TestResult.NotSupported);
                            asser2Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                        }
                    }
                }
                else
                {
                    // No matching SOP' sequence in the window means the unit never sent SOP'
                    // Enter_USB, so both assertions are NotSupported.
                    asser2Result.UpdateTestResult(TestResult.NotSupported);
                    asser3TestResult.UpdateTestResult(TestResult.NotSupported);
                    asser2Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResponseReceived;
        }
        /// <summary>
        /// Does the same steps as the SOP' check, but searches SOP_TYPE.SOP_2 packets and writes to
        /// #4 and #5. Returns true only when the tester's reply in element 1 is a GoodCRC.
        /// </summary>
        private bool ValidateEnterUSBSOP2(PDTestResult asser4Result, PDTestResult asser5TestResult, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bResponseReceived = false;
            try
            {
                GetDesiredAMS_Param prmAssertion4ExpAMS = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Enter_USB, SOP_TYPE.SOP_2);
                AtomicMessageSequence ObjDiscoverModeSOP2 = m_ObjPD2Helper.GetDesiredAMS(prmAssertion4ExpAMS, false, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.GoodCRC_Success);
                if (ObjDiscoverModeSOP2 != null)
                {
                    // With no reply element, only #4 gets a Warning and #5 is left as it was.
                    if (ObjDiscoverModeSOP2.ExpAMS.AmsElement.Count <= 1)
                    {
                        asser4Result.UpdateTestDesc(string.Format("{0} failed to respond for {1} PD Message", OriginType.DUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                        asser4Result.UpdateTestResult(TestResult.Warning);
                    }
                    else
                    {
                        int iSOP5 = ObjDiscoverModeSOP2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iSOP5 >= 0)
                        {
                            PDMessage PdPacketSOP5 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5);
                            // As with SOP', a packet flagged as tester-sent counts as "not
                            // initiated", giving NotSupported for #4 and #5.
                            if (PdPacketSOP5 != null && !PdPacketSOP5.IsTesterMsg)
                            {
                                if (PdPacketSOP5.msgType == MsgType.Enter_USB)
                                {
                                    PDOElement VdoMsgElementSOP5 = null;
                                    UsbPDHelper.TryGetPayloadMsgElement(PdPacketSOP5.PdoList, PDOEnum.USB4_Capable, out VdoMsgElementSOP5);
                                    // USB4_Capable must equal 2 for #4 to pass. A missing field
                                    // fails it.
                                    if (VdoMsgElementSOP5 != null && VdoMsgElementSOP5.ParamValue == 2)
                                    {
                                        asser4Result.UpdateTestDesc(string.Format("{0} Message is received with {1} value is {2}", PdPacketSOP5, PDOEnum.USB4_Capable.DeclaredName(), VdoMsgElementSOP5.ParamValue), -1, false);
                                        asser4Result.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        asser4Result.UpdateTestDesc(string.Format("Check {0} Message received {1} value", PdPacketSOP5, PDOEnum.USB4_Capable.DeclaredName()), -1, false);
                                        asser4Result.UpdateTestResult(TestResult.Failed);
                                    }
                                    // The same four reserved ranges as the SOP' check. All must
                                    // read 0 for #5 to get Passed before the reply check below
                                    // updates it again.
                                    bool readResrvFeldResult_Bit31 = ValidateReservedFeild(PdPacketSOP5, "[31]", asser5TestResult);
                                    bool readResrvFeldResult_Bit27 = ValidateReservedFeild(PdPacketSOP5, "[27]", asser5TestResult);
                                    bool readResrvFeldResult_Bit24 = ValidateReservedFeild(PdPacketSOP5, "[24]", asser5TestResult);
                                    bool readResrvFeldResult_Bits12_0 = ValidateReservedFeild(PdPacketSOP5, "[12:0]", asser5TestResult);

                                    if (readResrvFeldResult_Bit31 && readResrvFeldResult_Bit27 && readResrvFeldResult_Bit24 && readResrvFeldResult_Bits12_0)
                                    {
                                        asser5TestResult.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        asser5TestResult.UpdateTestResult(TestResult.Failed);
                                    }
                                    // Element 1 exists because the count was already checked
                                    // above. It holds the tester's reply to the SOP'' Enter_USB.
                                    int iSOP5_Result = ObjDiscoverModeSOP2.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    if (iSOP5_Result >= 0)
                                    {
                                        PDMessage PdPacketSOP5_Result = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5_Result);
                                        if (PdPacketSOP5_Result != null)
                                        {
                                            asser5TestResult.UpdateTestDesc(string.Format("Tester respond {0} for {1} PD Message", PdPacketSOP5_Result.msgType.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                                            // GoodCRC passes #5 and makes the method return true.
                                            // Any other reply type gives a Warning.
                                            if (PdPacketSOP5_Result.msgType == MsgType.GoodCRC)
                                            {
                                                asser5TestResult.UpdateTestResult(TestResult.Passed);
                                                bResponseReceived = true;
                                            }
                                            else
                                            {
                                                asser5TestResult.UpdateTestResult(TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            asser5TestResult.UpdateTestDesc(string.Format("Tester failed to respond {0} PD Message", MsgType.Enter_USB.DeclaredName()));
                                            asser5TestResult.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                    else
                                    {
                                        asser5TestResult.UpdateTestDesc(string.Format("Check the UUT initiated PD Message and confirm the failure"));
                                        asser5TestResult.UpdateTestResult(TestResult.Warning);
                                    }
                                }
                                else
                                {
                                    // A unit-side packet of another type gives NotSupported on
                                    // both #4 and #5.
                                    asser4Result.UpdateTestResult(TestResult.NotSupported);
                                    asser5TestResult.UpdateTestResult(TestResult.NotSupported);
                                    asser4Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                                }
                            }
                            else
                            {
                                asser4Result.UpdateTestResult(TestResult.NotSupported);
                                asser5TestResult.UpdateTestResult(TestResult.NotSupported);
                                asser4Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                            }
                        }
                        else
                        {
                            asser4Result.UpdateTestResult(TestResult.NotSupported);
                            asser5TestResult.UpdateTestResult(TestResult.NotSupported);
                            asser4Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                        }
                    }
                }
                else
                {
                    asser4Result.UpdateTestResult(TestResult.NotSupported);
                    asser5TestResult.UpdateTestResult(TestResult.NotSupported);
                    asser4Result.UpdateTestDesc(string.Format("{0} not initiated {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResponseReceived;
        }
        /// <summary>
        /// Grades #6 to #9 from the unit's SOP Enter_USB sequence. #6 checks that Enter_USB
        /// followed the reference GoodCRC within tEnterUSB. #7 checks the EUDO fields and the
        /// reply. #8 checks the same delay against tUSB4Timeout, and #9 checks EUDO fields against
        /// the VIF settings. Returns true only when #7's reply check passes.
        /// </summary>
        private bool ValidateEnterUSBSOP(PDTestResult asser6TestResult, PDTestResult asser7TestResult, PDTestResult asser8TestResult, PDTestResult asser9TestResult, CurrentIterationDetails objCurrentIterationDetail, PDMessage valGoodCRC)
        {
            bool bResponseReceived = false;
            // Built once and reused in both "no unit message" branches, so both report the same
            // text on #6.
            string strNoMessageFromUUTDesc = string.Format("{0} did not initiate {1} PD Message.", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName());
            try
            {
                // No SOP type is given here, unlike the SOP' and SOP'' searches, and the same Pass
                // and GoodCRC_Success filters apply.
                GetDesiredAMS_Param prmAssertion6ExpAMS = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Enter_USB);
                AtomicMessageSequence objDesiredAMS = m_ObjPD2Helper.GetDesiredAMS(prmAssertion6ExpAMS, false, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.GoodCRC_Success);
                // The returned sequence's name is checked again, so a sequence of another kind
                // counts the same as none found.
                if (objDesiredAMS != null && objDesiredAMS.m_AMSName == AMSName.Enter_USB)
                {
                    // With no reply element, all four assertions get a Warning and the timing is
                    // never computed.
                    if (objDesiredAMS.ExpAMS.AmsElement.Count <= 1)
                    {
                        asser6TestResult.UpdateTestDesc(string.Format("Tester failed to respond for {0} PD Message", MsgType.Enter_USB.DeclaredName()), -1, false);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, asser6TestResult, asser7TestResult, asser8TestResult, asser9TestResult);
                    }
                    else
                    {
                        int iSOP5 = objDesiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative index gives a null packet instead of a lookup, so the type
                        // check below treats it as "no unit message".
                        PDMessage PdPacketSOP5 = iSOP5 >= 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP5) : null;
                        if (PdPacketSOP5 != null && PdPacketSOP5.msgType == MsgType.Enter_USB && !PdPacketSOP5.IsTesterMsg)
                        {
                            // Absolute gap between the unit's Enter_USB start and the reference
                            // GoodCRC's stop. For example, a start of 2.130 and a stop of 2.100
                            // give td = 0.030. valGoodCRC is dereferenced here, so a null one
                            // throws and the catch below logs it, leaving #6 to #9 untouched by
                            // this method.
                            double td = Math.Abs(PdPacketSOP5.dStartTime - valGoodCRC.dStopTime);
                            // tEnterUSB is divided by PDSpecLimits.Thousand to match td's unit,
                            // and the texts multiply back by Thousand to print mS. The comparison
                            // is strict, so a gap exactly at the limit fails #6.
                            if (td < PDSpecLimits.tEnterUSB / PDSpecLimits.Thousand)
                            {
                                asser6TestResult.UpdateTestResult(TestResult.Passed);
                                asser6TestResult.UpdateTestDesc(string.Format("UUT initiated {0} PD Message within {1} mS at protocol index {2}", MsgType.Enter_USB.DeclaredName(), td * PDSpecLimits.Thousand , PdPacketSOP5.ActualGlobalIndex), -1, false);
                                // Runs before the reply check because its result decides which
                                // reply counts as a pass. It also appends its field-by-field text
                                // to #7.
                                bool bAssertion7 = ValidateAssertion7(PdPacketSOP5, asser7TestResult);
                                // Element 1 exists since the count is above one. It holds the
                                // other side's reply to the unit's Enter_USB, and a negative index
                                // is turned into a null packet.
                                int iSOP6 = objDesiredAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage PdPacketSOP6 = iSOP6 >= 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iSOP6) : null;
                                if (PdPacketSOP6 != null)
                                {
                                    asser7TestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} PD Message at protocol index {3}.", OriginType.DUT.DeclaredName(), PdPacketSOP6.msgType.DeclaredName(), MsgType.Enter_USB.DeclaredName(),PdPacketSOP6.ActualGlobalIndex), -1, false);
                                    // If the EUDO fields validated, only a GoodCRC reply passes
                                    // #7. If they did not, only an Accept reply passes it. Any
                                    // other reply gives a Warning, so #7 is never set Failed here.
                                    if (bAssertion7)
                                    {

                                        if (PdPacketSOP6.msgType == MsgType.GoodCRC)
                                        {

                                            asser7TestResult.UpdateTestResult(TestResult.Passed);
                                            bResponseReceived = true;
                                        }
                                        else
                                        {
                                            asser7TestResult.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                    else
                                    {
                                        if (PdPacketSOP6.msgType == MsgType.Accept)
                                        {

                                            asser7TestResult.UpdateTestResult(TestResult.Passed);
                                            bResponseReceived = true;
                                        }
                                        else
                                        {
                                            asser7TestResult.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                }
                                else
                                {
                                    // No reply packet gives #7 a Warning. The text gives the AMS
                                    // index instead of a protocol index.
                                    asser7TestResult.UpdateTestDesc(string.Format("{0} failed to respond to {1} PD Message at AMS index {2}.", OriginType.DUT.DeclaredName(), MsgType.Enter_USB.DeclaredName(), objDesiredAMS.AmsIndex), -1, false);
                                    asser7TestResult.UpdateTestResult(TestResult.Warning);
                                }
                                // #9 is graded only when the timing check passed. It becomes
                                // Passed or Failed from the six-step comparison against the VIF
                                // settings.
                                bool bAssertion9Result = ValidateAsser9(asser9TestResult, PdPacketSOP5);
                                asser9TestResult.UpdateTestResult(bAssertion9Result ? TestResult.Passed : TestResult.Failed);
                            }
                            else
                            {
                                // Too late for tEnterUSB: #6, #7 and #9 are all failed without
                                // their field checks being run. The text prints tEnterUSB
                                // unscaled.
                                asser6TestResult.UpdateTestDesc(string.Format("{0} did not initiated {1} PD Message within {2} mS at protocol index {3}", OriginType.UUT.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDSpecLimits.tEnterUSB,PdPacketSOP5.ActualGlobalIndex), -1, false);
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, asser6TestResult, asser7TestResult, asser9TestResult);
                            }
                            // Runs whether or not #6 passed, using the same gap. So #8 is graded
                            // whenever a unit-sent Enter_USB was found.
                            Validate_tUSB4Timeout_As8(asser8TestResult, PdPacketSOP5, td);
                        }
                        else
                        {
                            // No unit-sent Enter_USB was found: #8 is failed outright, while #6,
                            // #7 and #9 become NotSupported.
                            asser6TestResult.UpdateTestDesc(strNoMessageFromUUTDesc);
                            asser8TestResult.UpdateTestResult(TestResult.Failed);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, asser6TestResult, asser7TestResult, asser9TestResult);
                        }
                    }
                }
                else
                {
                    // Same outcome as the branch above, here because the Enter_USB sequence was
                    // not found or had another name.
                    asser6TestResult.UpdateTestDesc(strNoMessageFromUUTDesc);
                    asser8TestResult.UpdateTestResult(TestResult.Failed);
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, asser6TestResult, asser7TestResult, asser9TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResponseReceived;
        }
        /// <summary>
        /// Checks the SOP Enter_USB data fields in a fixed order and stops at the first mismatch,
        /// writing a "Check" line for that field. Returns true only when all four fields match and
        /// all four reserved ranges read 0. An exception is logged and returns false.
        /// </summary>
        private bool ValidateAssertion7(PDMessage enterUSBPdMsg, PDTestResult valAsser7TestResult)
        {
            bool bEnterUSBOptionsValidated = false;
            try
            {
                #region Read individual element
                PDOElement DataRoleElement = null;
                PDOElement UUTCapableDataRoleSwapElement = null;
                PDOElement USBV4HostElement = null;
                PDOElement USBV4DeviceElement = null;
                #endregion
                #region UsbPDHelper.TryGetPayloadMsgElement
                // The first check is USB4_Capable. Only a present element equal to 2 lets the
                // chain go on.
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB4_Capable, out DataRoleElement);
                if (DataRoleElement != null && DataRoleElement.ParamValue == 2)
                {
                    valAsser7TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_Capable.DeclaredName(), DataRoleElement.ParamValue));
                    #region Condition 2
                    UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.UUT_Capable_Data_Role_Swap, out UUTCapableDataRoleSwapElement);
                    // This field passes with either 3 or 4. Any other value, or a missing element,
                    // ends the chain with false.
                    if (UUTCapableDataRoleSwapElement != null && (UUTCapableDataRoleSwapElement.ParamValue == 3 || UUTCapableDataRoleSwapElement.ParamValue == 4))
                    {
                        valAsser7TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.UUT_Capable_Data_Role_Swap.DeclaredName(), UUTCapableDataRoleSwapElement.ParamValue));
                        #region Condition 3
                        UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB_V4_host_support, out USBV4HostElement);
                        // Host support must be present and equal to 2 before device support is
                        // looked at.
                        if (USBV4HostElement != null && USBV4HostElement.ParamValue == 2)
                        {
                            valAsser7TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB_V4_host_support.DeclaredName(), USBV4HostElement.ParamValue));
                            #region Condition 4
                            UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB_V4_device_support, out USBV4DeviceElement);
                            // Device support must also equal 2. Only then are the reserved bits
                            // checked.
                            if (USBV4DeviceElement != null && USBV4DeviceElement.ParamValue == 2)
                            {
                                valAsser7TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB_V4_device_support.DeclaredName(), USBV4DeviceElement.ParamValue));
                                #region Reserved check
                                // The same four reserved ranges used for SOP' and SOP''. Each call
                                // appends its own line to #7, and all four must read 0 for the
                                // method to return true.
                                bool readResrvFeldResult_Bit31 = ValidateReservedFeild(enterUSBPdMsg, "[31]", valAsser7TestResult);
                                bool readResrvFeldResult_Bit27 = ValidateReservedFeild(enterUSBPdMsg, "[27]", valAsser7TestResult);
                                bool readResrvFeldResult_Bit24 = ValidateReservedFeild(enterUSBPdMsg, "[24]", valAsser7TestResult);
                                bool readResrvFeldResult_Bits12_0 = ValidateReservedFeild(enterUSBPdMsg, "[12:0]", valAsser7TestResult);
                                if (readResrvFeldResult_Bit31 && readResrvFeldResult_Bit27 && readResrvFeldResult_Bit24 && readResrvFeldResult_Bits12_0)
                                {
                                    bEnterUSBOptionsValidated = true;
                                }
                                else
                                {
                                    bEnterUSBOptionsValidated = false;
                                }
                                #endregion
                            }
                            else
                            {
                                valAsser7TestResult.UpdateTestDesc(string.Format("Check {0} Message {1} received value", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB_V4_device_support.DeclaredName()), -1, false);
                                bEnterUSBOptionsValidated = false;
                            }
                            #endregion
                        }
                        else
                        {
                            valAsser7TestResult.UpdateTestDesc(string.Format("Check {0} Message {1} received value", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB_V4_host_support.DeclaredName()), -1, false);
                            bEnterUSBOptionsValidated = false;
                        }
                        #endregion
                    }
                    else
                    {
                        valAsser7TestResult.UpdateTestDesc(string.Format("Check {0} Message {1} received value", MsgType.Enter_USB.DeclaredName(), PDOEnum.UUT_Capable_Data_Role_Swap.DeclaredName()), -1, false);
                        bEnterUSBOptionsValidated = false;
                    }
                    #endregion
                }
                else
                {
                    valAsser7TestResult.UpdateTestDesc(string.Format("Check {0} Message {1} received value", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_Capable.DeclaredName()), -1, false);
                    bEnterUSBOptionsValidated = false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bEnterUSBOptionsValidated;
        }
        /// <summary>
        /// Compares six EUDO fields of the unit's Enter_USB with the VIF-derived settings in
        /// uSB4_Helper. Each step writes a line, prefixed "[Failed]" on a mismatch or a missing
        /// field. Every step runs even after an earlier one fails, and true is returned only if all
        /// six match.
        /// </summary>
        private bool ValidateAsser9(PDTestResult valAsser9TestResult, PDMessage enterUSBPdMsg)
        {
            bool bIsUSBcsiieasbe = false;
            try
            {
                // step i
                PDOElement USBcgsaieElement = null;

                bool IsTotalSatisfied = false;
                // A missing field leaves IsTotalSatisfied false and writes a "[Failed] Check"
                // line, but steps ii to vi still run.
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB4v2_inverter_support, out USBcgsaieElement);

                if (USBcgsaieElement != null)
                {
                    valAsser9TestResult.UpdateTestDesc("Step i");
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} status set  to {1}", USB_PD_Module_C2_Enums.Status_USB4v2_inverter_support.DeclaredName(), uSB4_Helper.USB4_UFP_Supported_Status.DeclaredName()));

                    // Enabled in the VIF expects 1, and Disabled expects 0. For example, Enabled
                    // with a received 0 fails. Any status value other than these two fails
                    // whatever was received.
                    if ((uSB4_Helper.USB4_UFP_Supported_Status == Status.Enabled && USBcgsaieElement.ParamValue == 1) || (uSB4_Helper.USB4_UFP_Supported_Status == Status.Disabled && USBcgsaieElement.ParamValue == 0))
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4v2_inverter_support.DeclaredName(), USBcgsaieElement.ParamValue));
                        IsTotalSatisfied = true;
                    }
                    else
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] {1} Message is received with {2} value {3}", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4v2_inverter_support.DeclaredName(), USBcgsaieElement.ParamValue));
                    }
                }
                else
                {
                    valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] Check {1} Message {2} received value", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4v2_inverter_support.DeclaredName()));
                }

                // step ii
                PDOElement USBsiaDaeElement = null;
                bool IsUSBsiaDaeSatisfied = false;
                // Step ii expects a value that depends on two VIF settings together, checked
                // below.
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.Type_C_can_act_as_device, out USBsiaDaeElement);

                if (USBsiaDaeElement != null)
                {
                    valAsser9TestResult.UpdateTestDesc("\nStep ii");
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} status set  to {1}", USB_PD_Module_C2_Enums.Status_Type_C_can_act_as_device.DeclaredName(), uSB4_Helper.Type_C_Can_Act_As_Device.DeclaredName()));
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} set  to {1}", USB_PD_Module_C2_Enums.Device_speed.DeclaredName(), uSB4_Helper.Device_Speed));

                    // Expects 1 only when the device role is Enabled and Device_Speed is at least
                    // USB4_Gen3; every other combination expects 0. For example, Enabled with a
                    // speed below USB4_Gen3 and a received 1 fails.
                    if (uSB4_Helper.Type_C_Can_Act_As_Device == Status.Enabled)
                    {
                        if (uSB4_Helper.Device_Speed >= Device_Speed.USB4_Gen3)
                        {
                            if (USBsiaDaeElement.ParamValue == 1)
                            {
                                IsUSBsiaDaeSatisfied = true;
                            }
                        }
                        else
                        {
                            if (USBsiaDaeElement.ParamValue == 0)
                            {
                                IsUSBsiaDaeSatisfied = true;
                            }
                        }
                    }
                    else
                    {
                        if (USBsiaDaeElement.ParamValue == 0)
                        {
                            IsUSBsiaDaeSatisfied = true;
                        }
                    }
                    if (IsUSBsiaDaeSatisfied)
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.Type_C_can_act_as_device.DeclaredName(), USBsiaDaeElement.ParamValue));
                    }
                    else
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] {1} Message is received with {2} value {3}", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.Type_C_can_act_as_device.DeclaredName(), USBsiaDaeElement.ParamValue));
                    }
                }
                else
                {
                    valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] Check {1} Message {2} received value", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.Type_C_can_act_as_device.DeclaredName()));
                }

                // step iii
                PDOElement USBhpt4cElement = null;
                bool IsUSBhpt4cSatisfied = false;
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB4_PCIe_Tunneling_Supported, out USBhpt4cElement);

                if (USBhpt4cElement != null)
                {
                    valAsser9TestResult.UpdateTestDesc("\nStep iii");
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} status set  to {1}", USB_PD_Module_C2_Enums.Status_USB_PCIe_Tunneling_Supported.DeclaredName(), uSB4_Helper.USB4_PCIe_Tunneling_Supported.DeclaredName()));

                    // Same rule as step i: Enabled expects 1, Disabled expects 0, and any other
                    // status fails.
                    if ((uSB4_Helper.USB4_PCIe_Tunneling_Supported == Status.Enabled && USBhpt4cElement.ParamValue == 1) || (uSB4_Helper.USB4_PCIe_Tunneling_Supported == Status.Disabled && USBhpt4cElement.ParamValue == 0))
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_PCIe_Tunneling_Supported.DeclaredName(), USBhpt4cElement.ParamValue));
                        IsUSBhpt4cSatisfied = true;
                    }
                    else
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] {1} Message is received with {2} value {3}", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_PCIe_Tunneling_Supported.DeclaredName(), USBhpt4cElement.ParamValue));
                    }
                }
                else
                {
                    valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] Check {1} Message {2} received value", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_PCIe_Tunneling_Supported.DeclaredName()));
                }

                //step iv
                PDOElement USBDPTSElement = null;
                bool IsUSBDPTSsatisfied = false;
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB4_DP_Tunneling_Supported, out USBDPTSElement);
                if (USBDPTSElement != null)
                {
                    valAsser9TestResult.UpdateTestDesc("\nStep iv");
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} status set  to {1}", USB_PD_Module_C2_Enums.Status_USB_DP_Tunneling_Supported.DeclaredName(), uSB4_Helper.USB4_DP_Tunneling_Supported.DeclaredName()));
                    // Same Enabled-to-1, Disabled-to-0 rule, applied to the DP tunneling setting.
                    if ((uSB4_Helper.USB4_DP_Tunneling_Supported == Status.Enabled && USBDPTSElement.ParamValue == 1) || (uSB4_Helper.USB4_DP_Tunneling_Supported == Status.Disabled && USBDPTSElement.ParamValue == 0))
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_DP_Tunneling_Supported.DeclaredName(), USBDPTSElement.ParamValue));
                        IsUSBDPTSsatisfied = true;
                    }
                    else
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] {1} Message is received with {2} value {3}", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_DP_Tunneling_Supported.DeclaredName(), USBDPTSElement.ParamValue));
                    }
                }
                else
                {
                    valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] Check {1} Message {2} received value", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_DP_Tunneling_Supported.DeclaredName()));
                }

                //step v
                PDOElement TBT3CSElement = null;
                bool IsTBT3CSsatisfied = false;
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.USB4_TBT3_Compatibility_Supported, out TBT3CSElement);
                if (TBT3CSElement != null)
                {
                    valAsser9TestResult.UpdateTestDesc("\nStep v");
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} status set  to {1}", USB_PD_Module_C2_Enums.Status_USB_TBT3_compatibility_supported.DeclaredName(), uSB4_Helper.USB4_TBT3_Compatibility_Supported.DeclaredName()));
                    // Same rule again, for the TBT3 compatibility setting.
                    if ((uSB4_Helper.USB4_TBT3_Compatibility_Supported == Status.Enabled && TBT3CSElement.ParamValue == 1) || (uSB4_Helper.USB4_TBT3_Compatibility_Supported == Status.Disabled && TBT3CSElement.ParamValue == 0))
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_TBT3_Compatibility_Supported.DeclaredName(), TBT3CSElement.ParamValue));
                        IsTBT3CSsatisfied = true;
                    }
                    else
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] {1} Message is received with {2} value {3}", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_TBT3_Compatibility_Supported.DeclaredName(), TBT3CSElement.ParamValue));
                    }
                }
                else
                {
                    valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] Check {1} Message {2} received value", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.USB4_TBT3_Compatibility_Supported.DeclaredName()));
                }

                //step vi
                PDOElement PTDFSELement = null;
                bool IsPTDFSsatisfied = false;
                UsbPDHelper.TryGetPayloadMsgElement(enterUSBPdMsg.PdoList, PDOEnum.Product_Type_DFP_SOP, out PTDFSELement);
                if (PTDFSELement != null)
                {
                    valAsser9TestResult.UpdateTestDesc("\nStep vi");
                    valAsser9TestResult.UpdateTestDesc(string.Format("{0} status set  to {1}", USB_PD_Module_C2_Enums.Status_Product_Type_DFP_SOP_.DeclaredName(), uSB4_Helper.Product_Type_DFP_SOP.DeclaredName()));
                    // The mapping runs the opposite way: Not_a_DFP_Product expects 1 and PDUSB_Hub
                    // expects 0. Any other product type fails whatever value was received.
                    if ((uSB4_Helper.Product_Type_DFP_SOP == VDM_PRODUCT_Type_DFP.Not_a_DFP_Product && PTDFSELement.ParamValue == 1) || (uSB4_Helper.Product_Type_DFP_SOP == VDM_PRODUCT_Type_DFP.PDUSB_Hub && PTDFSELement.ParamValue == 0))
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} value {2}", MsgType.Enter_USB.DeclaredName(), PDOEnum.Product_Type_DFP_SOP.DeclaredName(), PTDFSELement.ParamValue));
                        IsPTDFSsatisfied = true;
                    }
                    else
                    {
                        valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] {1} Message is received with {2} value {3}", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.Product_Type_DFP_SOP.DeclaredName(), PTDFSELement.ParamValue));
                    }
                }
                else
                {
                    valAsser9TestResult.UpdateTestDesc(string.Format("[{0}] Check {1} Message {2} received value", TestResult.Failed.DeclaredName(), MsgType.Enter_USB.DeclaredName(), PDOEnum.Product_Type_DFP_SOP.DeclaredName()));
                }
                // All six step flags must be true. The flags start false, so a missing field in
                // any step is enough to fail assertion 9.
                if (IsTotalSatisfied && IsUSBsiaDaeSatisfied && IsUSBhpt4cSatisfied && IsTBT3CSsatisfied && IsUSBDPTSsatisfied && IsPTDFSsatisfied)
                {
                    bIsUSBcsiieasbe = true;
                }
                else
                {
                    bIsUSBcsiieasbe = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bIsUSBcsiieasbe;
        }
        /// <summary>
        /// Checks that one reserved range of the message reads 0 and appends a pass or "Check" line
        /// to the given result. It does not set a pass or fail itself; the callers combine the four
        /// returned flags.
        /// </summary>
        private bool ValidateReservedFeild(PDMessage enterUSBPdMsg, string bitIndex, PDTestResult pdoTestResult)
        {
            bool bResTestResult = false;
            try
            {
                #region Reserved field
                PDOElement ReservedFeldElement = null;
                // The range is passed as a text index, such as "[31]" for one bit or "[12:0]" for
                // a span. A missing element is treated the same as a nonzero value.
                UsbPDHelper.TryGetPayloadMsgElementWithBitIndex(enterUSBPdMsg.PdoList, PDOEnum.Reserved, out ReservedFeldElement, bitIndex);
                if (ReservedFeldElement != null && ReservedFeldElement.ParamValue == 0)
                {
                    pdoTestResult.UpdateTestDesc(string.Format("{0} Message is received with {1} at {2} value is {3}", enterUSBPdMsg, PDOEnum.Reserved.DeclaredName(), bitIndex, ReservedFeldElement.ParamValue));
                    bResTestResult = true;
                }
                else
                {
                    pdoTestResult.UpdateTestDesc(string.Format("Check {0} Message received {1} value at {2}", enterUSBPdMsg, PDOEnum.Reserved.DeclaredName(), bitIndex));
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResTestResult;
        }
        /// <summary>
        /// Grades #8 from the gap already computed for #6. It writes the measured and allowed times
        /// in mS, with the limit scaled from seconds by PDSpecLimits.Thousand.
        /// </summary>
        private void Validate_tUSB4Timeout_As8(PDTestResult obj8TestResult, PDMessage enterUSBPdMsg, double diffTime)
        {
            try
            {
                obj8TestResult.UpdateTestDesc(string.Format("UUT initiated {0} PD Message at protocol index {1},obtained time is {2}mS and Expected time is {3} sec.", MsgType.Enter_USB.DeclaredName(), enterUSBPdMsg.ActualGlobalIndex, diffTime * PDSpecLimits.Thousand, PDSpecLimits.tUSB4Timeout_InSec * PDSpecLimits.Thousand),-1,false);
                // The limit is compared in seconds with no scaling, and the comparison is strict.
                // For example, with a 1 s limit a gap of 0.999 passes and 1.000 fails.
                obj8TestResult.UpdateTestResult(diffTime < PDSpecLimits.tUSB4Timeout_InSec ? TestResult.Passed : TestResult.Failed);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
