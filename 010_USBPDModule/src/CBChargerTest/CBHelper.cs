/*
 * Runs the test steps of a USB Power Delivery charger compliance suite. It drives a hardware
 * tester and grades the captured traffic into PDTestResult objects. Every action goes through the
 * shared configuration object stored in m_ObjCommonConfi: objTester sends commands, m_StrmSrv
 * holds the captured CC-line lists (ports A and B) and the assertion list, and objHelper searches
 * messages. A typical run first calls Simulate_PDC_Port to detach, configure and reattach the
 * port. Request or load helpers then program the tester and wait, and the validators scan the
 * captured lists for the expected message sequences. Helpers that send a request first store the
 * list count, so the following search skips older traffic. State kept between calls is the load
 * loop counter, the last Eload packet index, the CC1 Ra flag and the PDC voltage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;

using NorveVo;

using BeltaRex;

using SelvaDex;

using CalibLibrary;

using TestCaseHelper;
using AppType = AppFrameWork.AppType;

namespace USB_PDModule.CBChargerTest
{
    /// <summary>
    /// One instance keeps per-run state across test steps: the load loop counter, the last Eload
    /// packet index, the Ra/VCONN pin choice and the PDC voltage. Calls on the same instance
    /// therefore affect each other. Any null or missing part of the shared configuration raises an
    /// exception. Most methods catch it and log it, but RequestAndLoadPower,
    /// GetProtocolIndReferDesc, WaitForREQMessageCapture and Read_All_Packets_Dynamic_Delay let it
    /// reach the caller.
    /// </summary>
    public class CBHelper
    {
        /// <summary>
        /// Stored by the constructor without any check. Every tester command, capture read and
        /// timed wait in this class goes through this reference.
        /// </summary>
        private PD_TesterCommCfg m_ObjCommonConfi;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="objCommonConfi">Common configuration object</param>
        public CBHelper(PD_TesterCommCfg objCommonConfi)
        {
            // Keeps the reference itself, so this instance and its other users share the same
            // tester and the same capture lists.
            m_ObjCommonConfi = objCommonConfi;
        }
        /// <summary>
        /// Updating response for TEST-1 related testcases
        /// </summary>
        /// <param name="testEnum">Testcase Enum</param>
        /// <param name="stat">return status from previous activity</param>
        public void UpdateQCPDC_Fail(ComplianceTestEnum testEnum, ReturnStatus stat)
        {
            // Any exception is only logged, and the test case keeps whatever result and
            // description it already had.
            try
            {
                // The cases are walked in list order. Only the first selected case whose enum
                // equals testEnum is updated. Unselected cases are skipped even when their enum
                // matches, and when no case matches nothing changes.
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails testcase = ModuleHelper.TestCaseList[i];
                    if (testcase.IsSelected)
                    {
                        if (testcase.TestCaseEnum == testEnum)
                        {
                            // Both values come from a ReturnStatus built by an earlier step, for
                            // example GetRequestPacketSequence. The stored outcome therefore
                            // repeats its PDCtestRes and its collected error text.
                            testcase.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            testcase.TestResultObject.UpdateTestDesc(stat.GetError());
                            // The loop stops after the first match, so a second selected case with
                            // the same enum is never updated.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CN_Engine-> UpdateQCPDC_Fail()" + ex);
            }
        }

        double LoadCurrent = 0.0, ReqCurrent = 0.0;
        int iReqIndex = 0;
        /// <summary>
        /// chrome loop count
        /// </summary>
        byte CL_Loop_Count = 1;

        /// <summary>
        /// Position in the assertion list of the last Eload_Command found by
        /// ConfigureLoadSweep_FwContol, which returns this value. It is not reset between calls, so
        /// when a later sweep finds no Eload_Command the earlier position (0 at first) is returned
        /// again.
        /// </summary>
        private int previousEloadPacketInd = 0;

        /// <summary>
        /// When true, Simulate_PDC_Port applies Ra and VCONN on CC1; otherwise it uses CC2. The
        /// flag is set back to false at the end of each successful simulation, so a caller must set
        /// it again before every simulation that needs CC1.
        /// </summary>
        public bool isCC1Raflip = false;

        /// <summary>
        /// PDC voltage applied on the tester while simulating the port
        /// </summary>
        public double dPDCVolt = 5.0;

        /// <summary>
        /// Validate the spec revision of the received packet
        /// </summary>
        /// <param name="data">Packet list containing message to observe the spec revision</param>
        /// <param name="ObjtestResult">Reference for updating PDTestResult object</param>
        /// <param name="ObjMSg">message type to observe</param>
        /// <returns></returns>
        public double ValidtePDSpecRev(List<PDMessage> data, PDTestResult ObjtestResult, MsgType ObjMSg = MsgType.Source_cap)
        {
            // The return value has three meanings: 0 when no matching message is found
            // (ObjtestResult is left untouched), the decoded SpecRev value when a message is
            // found, and -1 after any exception.
            double Specrev = 0;
            try
            {
                PDMessage rev = null;
                ValidateMsgSeq objseq = null;
                // The search is built only from the message type, Source_Capabilities by default,
                // with the remaining arguments fixed.
                objseq = new ValidateMsgSeq(ObjMSg, false, 0);
                PDOElement PDOelement = null;
                // The search covers the caller's list, not the live stream, so the caller decides
                // which capture window is examined.
                rev = m_ObjCommonConfi.objHelper.GetPDMsgFromList(data, objseq);

                if (rev != null)
                {
                    // The revision is read from the header fields decoded for this message's
                    // header, SOP type and message type, not from the payload objects.
                    PDOData PdoHeader = UsbPDHelper.GetHeaderDetails(rev.Header, rev.sopType, rev.msgType);
                    UsbPDHelper.TryGetHeaderMsgElement(PdoHeader, PDOEnum.SpecRev, out PDOelement);
                    Specrev = PDOelement.DecValue;

                    // Passed only records that the message was present. Judging the revision is
                    // left to the caller through the return value, while the capture times and
                    // index point the report at this message.
                    ObjtestResult.UpdateTestResult(TestResult.Passed);
                    ObjtestResult.dStartCapTime = rev.dStartTime;
                    ObjtestResult.dStopCapTime = rev.dStopTime;
                    ObjtestResult.ProtCaptureIndex = rev.MsgInd;
                }
            }
            catch (Exception ex)
            {
                // On an exception the description is written before the result. Together with the
                // -1 return this lets callers tell a crash apart from a message that was simply
                // absent (0).
                ObjtestResult.UpdateTestDesc("Unknown exception occur, re-run if required");
                ObjtestResult.UpdateTestResult(TestResult.Failed);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -> ValidtePDSpecRev()" + ex);
                Specrev = -1;
            }
            return Specrev;
        }

        /// <summary>
        /// Builds the Discover Identity message group
        /// </summary>
        /// <returns>message group holding the Discover Identity message</returns>
        public FwMsgGrp ConfigureDiscID_Init_msgs(SOP_TYPE soptyp, int spec_Rev = 1)
        {
            // The group is created before the try block, so a group is returned even if a later
            // step throws. In that case it may hold no messages.
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                // Explicit configuration means the group carries its own fully specified messages.
                // Initiate_Discov_ID_Msg sets the same type again after building.
                fwMsgGrp.cfgType = FwMsgCfgType.Explicit;
                // using the CMD NO -01 -Discover Identity
                FwMsgCfg sfwmsgconfig = new FwMsgCfg(true, true, soptyp, false);
                // Transmit timer value passed unchanged to the firmware message configuration.
                sfwmsgconfig.TxTimer = 5000;
                // The header fields are fixed constants. Only the spec revision comes from the
                // caller, defaulting to 1.
                sfwmsgconfig.UpdateHeader(0x104F, spec_Rev, 0x0001, false);
                // The payload is a single fixed 32-bit word, so the request carries no data
                // objects beyond it.
                sfwmsgconfig.UpdatePayload(new List<uint> { 0xFF008001 });
                fwMsgGrp.msgList.Add(sfwmsgconfig);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper-> ConfigureDiscID_Init_msgs()" + ex);
            }
            return fwMsgGrp;
        }

        /// <summary>
        /// Apply Discover Identity message
        /// </summary>
        /// <param name="Spec_Rev">Spec. Revision</param>
        public void Initiate_Discov_ID_Msg(int Spec_Rev = 1)
        {
            try
            {
                // The request always goes out on SOP. Only the spec revision varies.
                FwMsgGrp discID_Init_Group = ConfigureDiscID_Init_msgs(SOP_TYPE.SOP_TYPE_SOP, Spec_Rev);
                discID_Init_Group.cfgType = FwMsgCfgType.Explicit;
                // The group is loaded into the tester before the send command below, so the
                // command has the Discover Identity message available when it runs.
                m_ObjCommonConfi.objTester.ConfigGroupMsgs(discID_Init_Group);
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SEND_VDM_MSGS_ON_CC);
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the caller gets no indication. The validators
                // later report an Inconclusive result if the request never appears in the capture.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Initiate_Discov_ID_Msg-> ()" + ex);
            }
        }

        /// <summary>
        /// Validation of Disc_ID_Ack messagess
        /// 1. Discover-ID - Check Message
        /// 2. Disv_ID_ACK - Check message 
        /// 3. VDM Header - Identity String(45) check
        /// 4. Cert_Stat VDO - TESTID (28) check
        /// 5. produst VDO - TESTID  (67) Check
        /// 6.product VDO Device - Release version (VIF)
        /// Verifies if the given PD messages (result of Initial_Discov_ID mssg) doesn't meet the required feilds
        /// </summary>
        /// <returns>returns PDTestresult embedded with Test result enum - Pass/Feail/inconclusive/ using ACK_NAK(optional) as parameter</returns>
        public bool Valiate_discov_ID_Response(PDTestResult testobj, List<PDMessage> CCLineMesssg)
        {
            // The return value is computed after the try/catch from the final TestResult. A
            // missing request, a missing ACK and an exception all give false.
            bool status = false;
            try
            {
                // seq matches the tester-initiated Discover Identity request on SOP. seq1 matches
                // the ACK response and is passed seq later, so the ACK is searched relative to
                // that request.
                ValidateMsgSeq seq = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.Initiator_Req, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                ValidateMsgSeq seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                // The request is looked up in the caller's list. The ACK below is looked up in the
                // stream service's current CC-line list, so both lists must come from the same
                // capture for the pairing to hold.
                PDMessage Initiated_Message = m_ObjCommonConfi.objHelper.Get_VDM_Message(CCLineMesssg, seq, SOP_TYPE.SOP_TYPE_SOP);
                if (Initiated_Message != null)
                {

                    // Copies the request's packet details into the result, so the report points at
                    // the tester's request.
                    testobj.MapPacketDetails(Initiated_Message, testobj);

                    PDMessage DisecIdenACK = m_ObjCommonConfi.objHelper.Get_VDM_Message(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                    if (DisecIdenACK != null)
                    {
                        // The ACK sets Passed first. A later passing field check keeps an earlier
                        // Failed result, so any failed field leaves the final state Failed.
                        testobj.UpdateTestResult(TestResult.Passed);

                        PDOElement pDOElement3 = new PDOElement();
                        // Data object indexes follow the Discover Identity ACK layout: 1 is the ID
                        // Header VDO, 2 the Cert Stat VDO and 3 the Product VDO. An ACK with fewer
                        // objects throws here, and the catch records Failed.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_HostCap, out pDOElement3))
                        {
                            // The host capability bit must read 0. When the element cannot be
                            // decoded, this method skips the field silently instead of recording a
                            // failure.
                            if (pDOElement3.DecValue == 0)
                                testobj.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Failed);
                                testobj.UpdateTestDesc("B31 : USB Comm Cap is not USB Host");
                            }
                        }


                        // The device capability bit must also read 0, and it is written to the
                        // same result object, so one failing bit is enough to fail the whole
                        // check.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_DevCap, out pDOElement3))
                        {
                            if (pDOElement3.DecValue == 0)
                                testobj.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Failed);
                                testobj.UpdateTestDesc("B30 : USB Comm Cap is not USB Device");
                            }
                        }
                        // The reserved field must be 0 as a whole. Any set bit in that range gives
                        // a nonzero DecValue and fails.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_Reserved1, out pDOElement3))
                        {
                            if (pDOElement3.DecValue == 0)
                                testobj.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Failed);
                                testobj.UpdateTestDesc("B29..27 : Is not Undefined");
                            }
                        }

                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_PrdtType, out pDOElement3))
                        {
                            // The product type field must decode to exactly 3. Any other value,
                            // including 0, fails.
                            if (pDOElement3.DecValue == 3)
                                testobj.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Failed);
                                testobj.UpdateTestDesc("B25..23 : Is not Power Brick");
                            }
                        }
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_VendID, out pDOElement3))
                        {
                            int vidValue = 0;
                            // The expected VID comes from the VIF static port element. testobj is
                            // passed to the status check, and when the check returns false the VID
                            // comparison is skipped with nothing recorded here.
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_VID);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, testobj, USB_PD_Module_C2_Enums.USB_VID, true); // CBC_VendID
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    // SpecVal is converted to an int. If the element is null even
                                    // though the check succeeded, vidValue stays 0, and only a DUT
                                    // VID of 0 would then match.
                                    vidValue = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                // VID is compared through ParamValue, while the XID, PID and
                                // bcdDevice checks below compare DecValue.
                                if (pDOElement3.ParamValue == vidValue)
                                    testobj.UpdateTestResult(TestResult.Passed);
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("B15..0 : VID in VIF: " + vidValue + "and DUT: " + pDOElement3.ParamValue);
                                }
                            }

                        }
                        // The XID comes from the Cert Stat VDO at index 2 and is compared with the
                        // VIF XID in the same way as the VID.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[2], PDOEnum.CertStat_XID, out pDOElement3))
                        {
                            int xidVal = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_XID);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, testobj, USB_PD_Module_C2_Enums.USB_XID, true);
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    xidVal = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                if (pDOElement3.DecValue == xidVal)
                                    testobj.UpdateTestResult(TestResult.Passed);
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("B30..0 : XID in VIF: " + xidVal + "and DUT: " + pDOElement3.ParamValue);
                                }
                            }
                        }
                        // PID and bcdDevice both come from the Product VDO at index 3, each
                        // checked against its own VIF element.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[3], PDOEnum.Product_PID, out pDOElement3))
                        {
                            int pidval = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PID);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, testobj, USB_PD_Module_C2_Enums.USB_PID, true);
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    pidval = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                if (pDOElement3.DecValue == pidval)
                                    testobj.UpdateTestResult(TestResult.Passed);
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("B31..16 : PID in VIF: " + pidval + "and DUT: " + pDOElement3.ParamValue);
                                }

                            }
                        }
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[3], PDOEnum.Product_BCD, out pDOElement3))
                        {
                            int bcdVal = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_BCD);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, testobj, USB_PD_Module_C2_Enums.USB_BCD, true);
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    bcdVal = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                if (pDOElement3.DecValue == bcdVal)
                                    testobj.UpdateTestResult(TestResult.Passed);
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("B15..0 : bcdDevice_SOP in VIF: " + bcdVal + "and DUT: " + pDOElement3.ParamValue);
                                }

                            }
                        }
                    }
                    else
                    {
                        // The tester sent the request but the DUT's ACK is missing, so the fault
                        // is placed on the DUT and marked Failed.
                        testobj.UpdateTestResult(TestResult.Failed);
                        testobj.UpdateTestDesc("DUT failed to respond for Discover-ID message, Verify Capture and retry again.");
                    }
                }
                else
                {
                    // The tester's own request is missing, so the DUT cannot be judged and the
                    // result is Inconclusive rather than Failed.
                    testobj.UpdateTestResult(TestResult.Inconclusive);
                    testobj.UpdateTestDesc("Tester could not Initiated Discover-ID message, Verify Capture and retry again.");
                }
            }
            catch (Exception)
            {
                // Exceptions, including out-of-range data object indexes, are not logged here.
                // Only the description and a Failed result are recorded.
                testobj.UpdateTestDesc("Unknown error occured, re-run if required ");
                testobj.UpdateTestResult(TestResult.Failed);
            }
            // The success description is added only when the overall result ended as Passed. Any
            // failure descriptions added earlier stay in the text.
            if (testobj.TestResult == TestResult.Passed)
            {
                testobj.UpdateTestDesc("DUT's Discover Identity ACK response message meets the required identification fields");
                status = true;
            }
            else
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Verifies if the given PD messages (result of Initial_Discov_ID mssg) feilds meet the required feilds as per PD compliance chapter 8.3.1.4 B.1
        /// </summary>
        /// <returns></returns>
        public bool Valiate_Discover_ID_Response(PDTestResult testResult, List<PDMessage> ccLineMsg)
        {
            // Works like Valiate_discov_ID_Response but reports each identification area as a
            // separate child result. Every field writes a description whether it passes or fails.
            bool result = false;
            try
            {
                ValidateMsgSeq seq = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.Initiator_Req, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                ValidateMsgSeq seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);

                PDMessage Initiated_Message = m_ObjCommonConfi.objHelper.Get_VDM_Message(ccLineMsg, seq, SOP_TYPE.SOP_TYPE_SOP);
                if (Initiated_Message != null)
                {

                    testResult.MapPacketDetails(Initiated_Message, testResult);

                    PDMessage DisecIdenACK = m_ObjCommonConfi.objHelper.Get_VDM_Message(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                    if (DisecIdenACK != null)
                    {
                        // Passed is set on the parent as soon as the ACK exists. From here on the
                        // field outcomes are written only to the child results attached with
                        // AddTest.
                        testResult.UpdateTestResult(TestResult.Passed);

                        //Identification #3: Vendor VDO check
                        PDTestResult VendorVDOTestResult = new PDTestResult("Identification #3: Vendor VDO check", "");

                        // One reusable element variable receives each decoded field in turn, so
                        // each check reads only the value its own TryGet call just filled in.
                        PDOElement pDOElement = new PDOElement();
                        // Unlike the older method, a field that cannot be decoded records Failed
                        // with an "Unable to get" description instead of being skipped.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_HostCap, out pDOElement))
                        {
                            if (pDOElement.DecValue == 0)
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Passed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B31: USB Comm Cap is USB Host and bit value is valid.Expected value is 0.Obtained value is {0}", pDOElement.DecValue));
                            }
                            else
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B31: USB Comm Cap is not USB Host and that bit value is invalid.Expected value is 0.But obtained value is {0}", pDOElement.DecValue));
                            }
                        }
                        else
                        {
                            VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                            VendorVDOTestResult.UpdateTestDesc("B31: Unable to get USB Host value");
                        }

                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_DevCap, out pDOElement))
                        {
                            if (pDOElement.DecValue == 0)
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Passed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B30: USB Comm Cap is USB Device and bit value is valid.Expected value is 0.Obtained value is {0}", pDOElement.DecValue));
                            }
                            else
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B30: USB Comm Cap is not USB Device and that bit value is invalid.Expected value is 0.But obtained value is {0}", pDOElement.DecValue));
                            }
                        }
                        else
                        {
                            VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                            VendorVDOTestResult.UpdateTestDesc("B30: Unable to get USB Device value");
                        }
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_Reserved1, out pDOElement))
                        {
                            if (pDOElement.DecValue == 0)
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Passed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B29..27: is Undefined and bit value is valid.Expected value is 000b.Obtained value is {0}", pDOElement.DecValue));
                            }
                            else
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B29..27: is not Undefined and that bit value is invalid.Expected value is 000b.But obtained value is {0}", pDOElement.DecValue));
                            }
                        }
                        else
                        {
                            VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                            VendorVDOTestResult.UpdateTestDesc("B29..27: Unable to get Undefined value");
                        }
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_PrdtType, out pDOElement))
                        {
                            // The product type must equal 3. The description shows the decoded
                            // number next to the expected bit pattern.
                            if (pDOElement.DecValue == 3)
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Passed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B25..23: is Power Brick and bit value is valid.Expected value is 011b.Obtained value is {0}", pDOElement.DecValue));
                            }
                            else
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                                VendorVDOTestResult.UpdateTestDesc(string.Format("B25..23: is not Power Brick and that bit value is invalid.Expected value is 011b.But obtained value is {0}", pDOElement.DecValue));
                            }
                        }
                        else
                        {
                            VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                            VendorVDOTestResult.UpdateTestDesc("B25..23: Unable to get Power Brick value");
                        }

                        // The VID check has two separate failure paths: the element is missing
                        // from the ACK, or the VIF value is unavailable. Both produce the same
                        // "Unable to get VID value" text.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[1], PDOEnum.USB_VendID, out pDOElement))
                        {
                            int vidValue = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_VID);
                            // The child result, not testResult, is passed to the VIF status check,
                            // so any note it writes lands in the Vendor VDO entry.
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, VendorVDOTestResult, USB_PD_Module_C2_Enums.USB_VID, true); // CBC_VendID
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    vidValue = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                // A match compares ParamValue with the VIF value. The pass and
                                // fail descriptions both show the two values, so the report keeps
                                // the compared numbers either way.
                                if (pDOElement.ParamValue == vidValue)
                                {
                                    VendorVDOTestResult.UpdateTestResult(TestResult.Passed);
                                    VendorVDOTestResult.UpdateTestDesc("B15..0: VID in VIF: " + vidValue + "and DUT: " + pDOElement.ParamValue);
                                }
                                else
                                {
                                    VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                                    VendorVDOTestResult.UpdateTestDesc("B15..0: VID in VIF: " + vidValue + "and DUT: " + pDOElement.ParamValue);
                                }
                            }
                            else
                            {
                                VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                                VendorVDOTestResult.UpdateTestDesc("B15..0: Unable to get VID value");
                            }
                        }
                        else
                        {
                            VendorVDOTestResult.UpdateTestResult(TestResult.Failed);
                            VendorVDOTestResult.UpdateTestDesc("B15..0: Unable to get VID value");
                        }

                        // The Vendor VDO child is attached only after all five of its field checks
                        // have run.
                        testResult.AddTest(VendorVDOTestResult);

                        // Identification #4: Cert_Stat VDO check
                        PDTestResult IdentificationTestResult = new PDTestResult("Identification #4: Cert_Stat VDO check", "");
                        // The XID is read from the Cert Stat VDO at index 2 and compared through
                        // DecValue. The description prints ParamValue next to the VIF value.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[2], PDOEnum.CertStat_XID, out pDOElement))
                        {
                            int xidVal = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_XID);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, IdentificationTestResult, USB_PD_Module_C2_Enums.USB_XID, true);
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    xidVal = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                if (pDOElement.DecValue == xidVal)
                                {
                                    IdentificationTestResult.UpdateTestResult(TestResult.Passed);
                                    IdentificationTestResult.UpdateTestDesc("B31..0: XID in VIF: " + xidVal + "and DUT: " + pDOElement.ParamValue);
                                }
                                else
                                {
                                    IdentificationTestResult.UpdateTestResult(TestResult.Failed);
                                    IdentificationTestResult.UpdateTestDesc("B31..0: XID in VIF: " + xidVal + "and DUT: " + pDOElement.ParamValue);
                                }
                            }
                            else
                            {
                                IdentificationTestResult.UpdateTestResult(TestResult.Failed);
                                IdentificationTestResult.UpdateTestDesc("B31..0: Unable to get XID value");
                            }
                        }
                        else
                        {
                            IdentificationTestResult.UpdateTestResult(TestResult.Failed);
                            IdentificationTestResult.UpdateTestDesc("B31..0: Unable to get XID value");
                        }
                        // Attached whether it passed or failed, so the report always lists the
                        // Cert Stat check once the ACK is present.
                        testResult.AddTest(IdentificationTestResult);

                        //Identification#5: Product VDO check
                        PDTestResult ProductVDOTestResult = new PDTestResult("Identification #5: Product VDO check", "");
                        // PID and bcdDevice share one child result for the Product VDO at index 3,
                        // so either mismatch fails that child.
                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[3], PDOEnum.Product_PID, out pDOElement))
                        {
                            int pidval = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PID);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, ProductVDOTestResult, USB_PD_Module_C2_Enums.USB_PID, true);
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    pidval = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                if (pDOElement.DecValue == pidval)
                                {
                                    ProductVDOTestResult.UpdateTestResult(TestResult.Passed);
                                    ProductVDOTestResult.UpdateTestDesc("B31..16: PID in VIF: " + pidval + "and DUT: " + pDOElement.ParamValue);
                                }
                                else
                                {
                                    ProductVDOTestResult.UpdateTestResult(TestResult.Failed);
                                    ProductVDOTestResult.UpdateTestDesc("B31..16: PID in VIF: " + pidval + "and DUT: " + pDOElement.ParamValue);
                                }
                            }
                            else
                            {
                                ProductVDOTestResult.UpdateTestResult(TestResult.Failed);
                                ProductVDOTestResult.UpdateTestDesc("B31..16: Unable to get PID value");
                            }
                        }
                        else
                        {
                            ProductVDOTestResult.UpdateTestResult(TestResult.Failed);
                            ProductVDOTestResult.UpdateTestDesc("B31..16: Unable to get PID value");
                        }

                        if (UsbPDHelper.TryGetHeaderMsgElement(DisecIdenACK.PdoList[3], PDOEnum.Product_BCD, out pDOElement))
                        {
                            int bcdVal = 0;
                            VIFElementClass fromIDteatInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_BCD);
                            bool res = ModuleHelper.TryGetVIFElementStatus_ChromeBook(fromIDteatInfo, ProductVDOTestResult, USB_PD_Module_C2_Enums.USB_BCD, true);
                            if (res)
                            {
                                if (fromIDteatInfo != null)
                                {
                                    bcdVal = Convert.ToInt32(fromIDteatInfo.SpecVal);
                                }
                                if (pDOElement.DecValue == bcdVal)
                                {
                                    ProductVDOTestResult.UpdateTestResult(TestResult.Passed);
                                    ProductVDOTestResult.UpdateTestDesc("B15..0: bcdDevice_SOP in VIF: " + bcdVal + "and DUT: " + pDOElement.ParamValue);
                                }
                                else
                                {
                                    ProductVDOTestResult.UpdateTestResult(TestResult.Failed);
                                    ProductVDOTestResult.UpdateTestDesc("B15..0: bcdDevice_SOP in VIF: " + bcdVal + "and DUT: " + pDOElement.ParamValue);
                                }
                            }
                            else
                            {
                                ProductVDOTestResult.UpdateTestResult(TestResult.Failed);
                                ProductVDOTestResult.UpdateTestDesc("B15..0: Unable to get bcdDevice value");
                            }
                        }
                        else
                        {
                            ProductVDOTestResult.UpdateTestResult(TestResult.Failed);
                            ProductVDOTestResult.UpdateTestDesc("B15..0: Unable to get bcdDevice value");
                        }
                        // All three children are attached only on the path where the ACK was
                        // found. The missing-ACK and missing-request paths below report on the
                        // parent alone.
                        testResult.AddTest(ProductVDOTestResult);

                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.Failed);
                        testResult.UpdateTestDesc("DUT failed to respond for Discover-ID message, Verify Capture and retry again.");
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Inconclusive);
                    testResult.UpdateTestDesc("Tester could not Initiated Discover-ID message, Verify Capture and retry again.");
                }
            }
            catch (Exception ex)
            {
                testResult.UpdateTestDesc("Unknown error occured, re-run if required ");
                testResult.UpdateTestResult(TestResult.Failed);
                // Only the stack trace is logged, without the exception message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, ex.StackTrace);
            }
            if (testResult.TestResult == TestResult.Passed)
            {
                testResult.UpdateTestDesc("DUT's Discover Identity ACK response message meets the required identification fields");
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Validates the tester initiated 'Discover-ID, Discover-SVID, Discover-Mode, Enter-Mode' message sequence
        /// </summary>
        /// <returns></returns>
        public bool Validate_DiscIDMsgs_TesterInit(PDTestResult testobj, List<PDMessage> CCLineMesssg)
        {
            // Success becomes true only on the innermost path, where all four request/ACK pairs
            // are found. Every NAK, BUSY, missing-reply or missing-request outcome returns false.
            bool Success = false;
            try
            {
                // Every search in this method reads the stream service's current CC-line list.
                List<PDMessage> pdmsg = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq seq = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.Initiator_Req, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                ValidateMsgSeq seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);

                PDMessage seq_DID_iniate = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq, SOP_TYPE.SOP_TYPE_SOP);
                if (seq_DID_iniate != null)
                {
                    // The ACK is searched with the request's sequence passed in, so it must answer
                    // that Discover Identity request.
                    PDMessage seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                    if (seq_DID_Response != null)
                    {
                        // Second stage: the same request/ACK pattern for Discover SVIDs, reusing
                        // seq and seq1.
                        seq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.Initiator_Req, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                        seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.ACK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);

                        seq_DID_iniate = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq, SOP_TYPE.SOP_TYPE_SOP);

                        PDMessage DiscovSVIDmsg = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq, SOP_TYPE.SOP_TYPE_SOP);
                        PDMessage DiscovSVID_ACKmsg = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP);
                        // Whether the tester sent the Discover SVIDs request decides this stage.
                        // When it is missing, the branch below reports Inconclusive.
                        if (DiscovSVIDmsg != null)
                        {
                            // The ACK is searched with the Discover SVIDs request as reference,
                            // just like the Discover Identity stage.
                            seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                            if (seq_DID_Response != null)
                            {
                                // Third stage: Discover Modes request and ACK.
                                seq = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.Initiator_Req, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                                seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.ACK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);

                                seq_DID_iniate = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq, SOP_TYPE.SOP_TYPE_SOP);
                                if (seq_DID_iniate != null)
                                {
                                    seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                                    if (seq_DID_Response != null)
                                    {
                                        // Last stage: Enter Mode request and ACK. Only an ACK here
                                        // passes the whole sequence.
                                        seq = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.Initiator_Req, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                                        seq1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.ACK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);

                                        seq_DID_iniate = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq, SOP_TYPE.SOP_TYPE_SOP);
                                        if (seq_DID_iniate != null)
                                        {
                                            seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                                            if (seq_DID_Response != null)
                                            {
                                                // Passed is written only after all four stages
                                                // succeed. No intermediate stage writes a result.
                                                testobj.UpdateTestResult(TestResult.Passed);
                                                Success = true;
                                            }
                                            else
                                            {
                                                //Check for NAK and BUSY
                                                seq1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.NAK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                                                // When Enter Mode has no ACK, a NAK is checked
                                                // before a BUSY. A capture holding both is therefore
                                                // reported as NAK.
                                                seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                                                if (seq_DID_Response != null)
                                                {
                                                    testobj.UpdateTestResult(TestResult.Failed);
                                                    testobj.UpdateTestDesc("DUT sent NAK message for Enter-Mode Message");
                                                    return Success;
                                                }
                                                seq1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.BUSY_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                                                seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                                                if (seq_DID_Response != null)
                                                {
                                                    testobj.UpdateTestResult(TestResult.Failed);
                                                    testobj.UpdateTestDesc("DUT sent BUSY message for Enter-Mode Message");
                                                    return Success;
                                                }
                                                // Neither ACK, NAK nor BUSY was found for Enter
                                                // Mode, so the DUT is treated as silent.
                                                testobj.UpdateTestResult(TestResult.Failed);
                                                testobj.UpdateTestDesc("DUT failed to respond for Enter-Mode message.");
                                                return Success;
                                            }
                                        }
                                        else
                                        {
                                            // A missing tester request at any stage gives
                                            // Inconclusive, because the DUT was never asked.
                                            testobj.UpdateTestResult(TestResult.Inconclusive);
                                            testobj.UpdateTestDesc("Tester could not Initiated Enter-Mode message, Verify Capture and retry again.");
                                        }
                                    }
                                    else
                                    {
                                        //CHECK for NAK
                                        seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.NAK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                                        // Discover Modes without an ACK is told apart only as NAK
                                        // or no reply. BUSY is checked only for Enter Mode.
                                        seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                                        if (seq_DID_Response != null)
                                        {
                                            testobj.UpdateTestResult(TestResult.Failed);
                                            testobj.UpdateTestDesc("DUT sent NAK message for Discover-Mode Message");
                                        }
                                        else
                                        {
                                            testobj.UpdateTestResult(TestResult.Failed);
                                            testobj.UpdateTestDesc("DUT failed to respond for Discover-Mode message.");
                                        }
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Inconclusive);
                                    testobj.UpdateTestDesc("Tester could not Initiated Discover-Mode message, Verify Capture and retry again.");
                                }
                            }
                            else
                            {
                                //CHECK for NAK
                                seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.NAK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                                // Same NAK-or-silence split for Discover SVIDs.
                                seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                                if (seq_DID_Response != null)
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("DUT sent NAK message for Discover-SVID Message");
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("DUT failed to respond for Discover-SVID message.");
                                }
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Inconclusive);
                            testobj.UpdateTestDesc("Tester could not Initiated Discover-SVID message, Verify Capture and retry again.");
                        }
                    }
                    else
                    {
                        //CHECK for NAK
                        seq1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.NAK_Response, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                        // Same NAK-or-silence split for Discover Identity, searched relative to
                        // that request.
                        seq_DID_Response = m_ObjCommonConfi.objHelper.Get_VDM_Message(pdmsg, seq1, SOP_TYPE.SOP_TYPE_SOP, seq);
                        if (seq_DID_Response != null)
                        {
                            testobj.UpdateTestResult(TestResult.Failed);
                            testobj.UpdateTestDesc("DUT sent NAK message for Discover-ID Message");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Failed);
                            testobj.UpdateTestDesc("DUT failed to respond for Discover-ID message.");
                        }
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Inconclusive);
                    testobj.UpdateTestDesc("Tester could not Initiated Discover-ID message, Verify Capture and retry again.");
                }
            }
            catch (Exception ex)
            {
                // The catch changes only the return value. testobj keeps whatever state the stages
                // before the exception left in it.
                Success = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, " Validate_DiscIDMsgs() -->> " + ex);
            }

            return Success;
        }
        /// <summary>
        /// validation of DR swap from DUT-TESTER and vice-versa
        /// </summary>
        /// <param name="PdMessage">Initially DUT or Tester PDMesaage</param>
        /// <param name="ObjTestResult">TestResult to update</param>
        /// <param name="Init_Tester">Tester or DUT can be initialted the DR_SWAP</param>
        /// <returns></returns>
        public bool ValidateDR_Swap_Check(List<PDMessage> PdMessage, PDTestResult ObjTestResult, bool Init_Tester = true)
        {
            // The scan covers the whole list without stopping. Several DR_Swap exchanges are all
            // examined, and any one accepted exchange sets Passed and a true return.
            bool result = false;
            try
            {
                bool isSendinseq = false;
                bool isRecivedResp = false;

                int Totalmsgs = PdMessage.Count;

                // Init_Tester picks the roles: true means the tester sends DR_Swap and the DUT
                // must accept; false reverses both roles.
                if (Init_Tester)
                {
                    for (int i = 0; i < Totalmsgs; i++)
                    {
                        if (PdMessage[i].msgType == MsgType.Dr_Swap)
                        {
                            if (PdMessage[i].IsTesterMsg)
                            {
                                isSendinseq = true;

                                // The reply is expected exactly two messages after DR_Swap,
                                // leaving one slot for the GoodCRC. A DR_Swap among the last two
                                // messages has no reply slot and counts as unanswered.
                                if (i + 2 < Totalmsgs && PdMessage[i + 2].msgType == MsgType.Accept)
                                {
                                    // The Accept must not carry the tester flag, so only the DUT's
                                    // reply counts. A tester Accept in the reply slot is ignored.
                                    if (!PdMessage[i + 2].IsTesterMsg)
                                    {
                                        isRecivedResp = true;
                                        ObjTestResult.UpdateTestResult(TestResult.Passed);
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    // Both checks below can fire. When no DR_Swap was sent, no reply was seen
                    // either, so Inconclusive is followed by Failed and both descriptions are
                    // added.
                    if (!isSendinseq)
                    {
                        ObjTestResult.UpdateTestDesc("Tester Failed to initiate DR_Swap");
                        ObjTestResult.UpdateTestResult(TestResult.Inconclusive);
                    }
                    if (!isRecivedResp)
                    {
                        ObjTestResult.UpdateTestDesc("DUT Failed to respond DR_Swap");
                        ObjTestResult.UpdateTestResult(TestResult.Failed);
                    }

                }
                else
                {
                    // DUT-initiated case: the DR_Swap must come from the DUT and the Accept from
                    // the tester.
                    for (int i = 0; i < Totalmsgs; i++)
                    {
                        if (PdMessage[i].msgType == MsgType.Dr_Swap)
                        {
                            if (!PdMessage[i].IsTesterMsg)
                            {
                                isSendinseq = true;

                                // Same two-message offset as in the tester-initiated branch.
                                if (i + 2 < Totalmsgs && PdMessage[i + 2].msgType == MsgType.Accept)
                                {
                                    if (PdMessage[i + 2].IsTesterMsg)
                                    {
                                        isRecivedResp = true;
                                        ObjTestResult.UpdateTestResult(TestResult.Passed);
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    // Blame is reversed here: a DUT that never sends DR_Swap is Failed, while a
                    // tester that never answers is Inconclusive. When neither happened, both
                    // updates run in that order.
                    if (!isSendinseq)
                    {
                        ObjTestResult.UpdateTestDesc("DUT Failed to initiate DR_Swap");
                        ObjTestResult.UpdateTestResult(TestResult.Failed);
                    }
                    if (!isRecivedResp)
                    {
                        ObjTestResult.UpdateTestDesc("Tester Failed to respond DR_Swap");
                        ObjTestResult.UpdateTestResult(TestResult.Inconclusive);
                    }
                }
            }
            catch (Exception)
            {
                // An exception only forces false. ObjTestResult is not updated and no log is
                // written.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// validation of DR swapi Function
        /// </summary>
        /// <param name="PdMessage">DUT or Tester PDMesaage</param>
        /// <param name="ObjTestResult">TestResult to update</param>
        /// <returns></returns>

        public bool ValidateDR_Swap(List<PDMessage> PdMessage, PDTestResult ObjTestResult)
        {
            // The return value only reports whether the scan finished without an exception. Pass
            // or fail is recorded in ObjTestResult, so callers must read that.
            bool result = true;
            try
            {
                bool isSendinseq = false;
                bool isRecivedResp = false;

                int Totalmsgs = PdMessage.Count;

                for (int i = 0; i < Totalmsgs; i++)
                {
                    // A DR_Swap from either side counts here. The sender is never checked, and
                    // neither is the sender of the Accept.
                    if (PdMessage[i].msgType == MsgType.Dr_Swap)
                    {
                        isSendinseq = true;
                        // Capture times and index first point at the DR_Swap and are overwritten
                        // by the Accept when one is found. With several DR_Swaps, the last one
                        // examined decides what the report points at.
                        ObjTestResult.dStartCapTime = PdMessage[i].dStartTime;
                        ObjTestResult.dStopCapTime = PdMessage[i].dStopTime;
                        ObjTestResult.ProtCaptureIndex = PdMessage[i].ActualGlobalIndex;
                        // The reply slot is two messages later, as in ValidateDR_Swap_Check, and
                        // the Accept may come from either side.
                        if (i + 2 < Totalmsgs && PdMessage[i + 2].msgType == MsgType.Accept)
                        {
                            isRecivedResp = true;
                            ObjTestResult.UpdateTestDesc("DUT sent Accept message for the DR_Swap initiated by the tester");
                            ObjTestResult.UpdateTestResult(TestResult.Passed);

                            ObjTestResult.dStartCapTime = PdMessage[i + 2].dStartTime;
                            ObjTestResult.dStopCapTime = PdMessage[i + 2].dStopTime;
                            ObjTestResult.ProtCaptureIndex = PdMessage[i + 2].ActualGlobalIndex;
                        }
                    }
                }

                // As in the other DR_Swap check, a capture without DR_Swap also lacks a reply, so
                // both the Inconclusive and the Failed updates run.
                if (!isSendinseq)
                {
                    ObjTestResult.UpdateTestDesc("Tester Failed to initiate DR_Swap");
                    ObjTestResult.UpdateTestResult(TestResult.Inconclusive);
                }
                if (!isRecivedResp)
                {
                    ObjTestResult.UpdateTestDesc("DUT Failed to respond DR_Swap");
                    ObjTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// gets the pdo values from vif infor, verify whether the VIF has correct Source Power Capability is configured.
        /// </summary>
        /// <param name="pdoIndex"></param>
        /// <param name="dVoltage"></param>
        /// <param name="Operurrent"></param>
        /// <param name="MaxCurrent"></param>
        /// <param name="ObjtestResult"></param>
        public int GetPDOValuesFromVIF(out uint pdoIndex, out double dVoltage, out double Operurrent, out double MaxCurrent, PDTestResult ObjtestResult)
        {
            // All out values are set to zero first, so callers still get defined values when 0 is
            // returned.
            pdoIndex = 0x0;
            dVoltage = 0;
            Operurrent = 0;
            MaxCurrent = 0;
            // Returns 1 when a source PDO was read from the VIF. It returns 0 when the VIF lists
            // none or an exception occurs, and in both cases Failed is recorded.
            int iResult = 1;
            try
            {
                // Reads the port-1 VIF model held by ModuleHelper, not the DUT's advertised
                // capabilities.
                int sourcePDOCound = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count;

                if (sourcePDOCound > 0)
                {
                    // Only the first VIF source PDO is used. PDO_Index counts from zero and is
                    // turned into the one-based Request position, so PDO_Index 0 gives pdoIndex 1.
                    pdoIndex = (uint)(ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[0].PDO_Index + 1);
                    dVoltage = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[0].Voltage.DecValue;
                    // Operating and maximum current both receive the PDO's MaxCurrent, so a
                    // request built from them asks for the full rated current.
                    Operurrent = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[0].MaxCurrent.DecValue;
                    MaxCurrent = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[0].MaxCurrent.DecValue;
                }
                else
                {
                    iResult = 0;
                    ObjtestResult.UpdateTestDesc("Check the Source PDO in VIF and re-run!");
                    ObjtestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                iResult = 0;
                // Logged under a different class name than this one, which matters when searching
                // the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, " CB_TestEngine -->> GetPDOValuesFromVIF -->>  " + ex);
                ObjtestResult.UpdateTestDesc("Unknow error, Re-run if required !");
                ObjtestResult.UpdateTestResult(TestResult.Failed);
            }

            return iResult;

        }
        /// <summary>
        /// Checks whether the PDO list holds the required voltage and current
        /// </summary>
        /// <param name="PDOList">PDO-list from DUT</param>
        /// <param name="testObj">Test search</param>
        /// <returns></returns>
        public bool Examine_Caps_in_PDOList(List<TestCaseHelper.PsTestSelection> PDOList, PDTestResult testObj, double Current_to_Validate, double Voltage_to_Validate)
        {
            // result reports only whether the check ran to the end. The pass or fail verdict is in
            // testObj, and an exception returns false with testObj untouched.
            bool result = true;
            try
            {
                bool VoltageStatus = false;
                bool CurrentStatus = false;

                // An empty list is a DUT failure. The description asks for the source PDO count to
                // be checked.
                if (PDOList.Count > 0)
                {
                    for (int i = 0; i < PDOList.Count; i++)
                    {
                        // The voltage and current must both be met by the same PDO. For example,
                        // a 20 V/2 A PDO plus a 5 V/3 A PDO does not satisfy 3 A at 20 V.
                        if (PDOList[i].Voltage >= Voltage_to_Validate && PDOList[i].Current >= Current_to_Validate)
                            VoltageStatus = true;
                    }

                    // Any PDO that met both limits in the first loop also meets this current
                    // limit. The combined result is therefore decided by the first loop.
                    for (int i = 0; i < PDOList.Count; i++)
                    {
                        if (PDOList[i].Current >= Current_to_Validate)
                            CurrentStatus = true;
                    }

                    if (CurrentStatus && VoltageStatus)
                    {
                        testObj.UpdateTestDesc("[PASS] : DUT Supports 3A @ 5V PDO in its power profile");
                        testObj.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        testObj.UpdateTestDesc("[FAIL] : DUT does not Supports 3A @ 5V PDO in its power profile");
                        testObj.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    testObj.UpdateTestDesc("[FAIL] : Check the Src_PDO count in the connected DUT, re-run if required");
                    testObj.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Examine_Caps_in_PDOList -->> " + ex);
            }
            return result;
        }

        /// <summary>
        /// Check for bare minimum criteria i.e at least 3A should be supported for vSafe5V
        /// </summary>
        /// <param name="pdoList"></param>
        /// <returns></returns>
        public bool IsValidDefaultPowerPDO(List<TestCaseHelper.PsTestSelection> pdoList, double expCurr, double expVolt)
        {
            // Unlike Examine_Caps_in_PDOList, nothing is recorded in a result object. The caller
            // gets only the bool.
            bool result = false;
            try
            {
                bool VoltageStatus = false;
                bool CurrentStatus = false;

                if (pdoList.Count > 0)
                {
                    // Voltage and current are checked independently, across possibly different
                    // PDOs. It returns false for an empty list or after an exception.
                    for (int i = 0; i < pdoList.Count; i++)
                    {
                        if (pdoList[i].Voltage >= expVolt)
                            VoltageStatus = true;
                        if (pdoList[i].Current >= expCurr)
                            CurrentStatus = true;
                    }
                    // Example: PDOs of 5 V/3 A and 20 V/1 A with expVolt 20 and expCurr 3 return
                    // true, because 20 V and 3 A each appear in some PDO even though no single PDO
                    // offers both.
                    if (CurrentStatus && VoltageStatus)
                        result = true;
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Take the highest voltage PDO Index
        /// </summary>
        /// <param name="PdoList"></param>
        /// <returns></returns>
        public int ReturnMaxVolt_PDO(List<PsTestSelection> PdoList)
        {
            // Starts at the first entry, so an empty list still returns 0. A caller that indexes
            // with it must check the list size first.
            int index = 0;
            try
            {
                // Each PDO is compared with the running maximum, so the index of the first PDO
                // with the highest voltage is returned. For example, voltages 5, 20, 9, 15
                // return 1. An empty or single-entry list returns 0.
                for (int i = 1; i < PdoList.Count; i++)
                {
                    if (PdoList[i].Voltage > PdoList[index].Voltage)
                        index = i;
                }
            }
            catch (Exception)
            {
                // After an exception, the index found so far is returned. With a null list that is
                // 0.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> ReturnMaxVolt_PDO()");
            }
            return index;
        }

        /// <summary>
        /// Programs the tester to request the PDO at MaxVoltPDO_Index, usually taken from
        /// ReturnMaxVolt_PDO, then waits 1 s. There is no try/catch, so a null list or an index out
        /// of range throws to the caller.
        /// </summary>
        public void RequestAndLoadPower(List<PsTestSelection> PDOList, int MaxVoltPDO_Index, out int Before_Req_Msg_count, out double ReqCurrent, out double LoadCurrent, out int iReqIndex, out double ReqVoltage, out bool IsApdo)
        {
            Before_Req_Msg_count = 0;
            IsApdo = false;
            // The requested voltage and current are copied from the chosen PDO without change.
            ReqVoltage = PDOList[MaxVoltPDO_Index].Voltage;
            ReqCurrent = PDOList[MaxVoltPDO_Index].Current;
            // The load current is 90% of the PDO current, for example 3 A gives 2.7 A. It is only
            // returned to the caller and is not used to configure the tester here.
            LoadCurrent = PDOList[MaxVoltPDO_Index].Current * 0.9;
            // PsIndex counts from zero, while the Request object position counts from one. PsIndex
            // 2 gives position 3.
            iReqIndex = PDOList[MaxVoltPDO_Index].PsIndex + 1;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Load Max Power -Requested PDO Index:" + iReqIndex);

            // The capture count is taken before the request is programmed, so callers can start a
            // search at this index and see only the resulting traffic.
            Before_Req_Msg_count = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
            if (PDOList[MaxVoltPDO_Index].supplytype == PowerSupplyType.SPR_ProgrammablePowerSupply)
            {
                IsApdo = true;
                // A PPS request carries a voltage and a current, and it is written identically to
                // both the SOP0 and SOP1 register sets.
                m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(iReqIndex), ReqVoltage, ReqCurrent, false, false);
                m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)(iReqIndex), ReqVoltage, ReqCurrent, false, false);

            }
            else
            {
                // For a fixed PDO the requested current is passed as both current arguments,
                // unlike SendRequest, which passes 90% as the second.
                m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)iReqIndex, ReqCurrent, ReqCurrent, false, false, true, true);
                m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)iReqIndex, ReqCurrent, ReqCurrent, false, false, true, true);
            }

            // A fixed 1 s wait gives the request exchange time to appear in the capture before the
            // caller inspects it.
            m_ObjCommonConfi.WaitFor(1000);

        }

        /// <summary>
        /// Converts a position in the captured list to the numbering shown in the protocol capture
        /// by adding ProtCapStartInd. For example, a start of 100 and message 7 give "Refer
        /// protocol index :107".
        /// </summary>
        private string GetProtocolIndReferDesc(int msgInd)
        {
            return "Refer protocol index :" + (m_ObjCommonConfi.ProtCapStartInd + msgInd);
        }

        /// <summary>
        /// Used to verify Request message is within the PDO or not
        /// </summary>
        /// <param name="PDOInd">PDO ind request</param>
        /// <param name="Crnt">PDO current</param>
        /// <param name="voltage">PDO voltage</param>
        /// <param name="Reqmsg">Reqmsg seq</param>
        /// <param name="Acceptmsg">Accepetmsg seq</param>
        /// <param name="PSRdymsg">PSRDymsg seq</param>
        /// <param name="iOccurance">If Multiple Request messgae where received use this counter</param>
        /// <returns></returns>
        public ReturnStatus GetRequestPacketSequence(int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg, int iOccurance, int iStartIndex = 0, int iPortNumber = 1)
        {
            // Starts as not OK. Only the Request, Accept, PS_RDY path sets Status true, and that
            // path leaves PDCtestRes at the default value of a new ReturnStatus.
            ReturnStatus reqseqstatus = new ReturnStatus(false);
            Reqmsg = null;
            Acceptmsg = null;
            PSRdymsg = null;
            try
            {
                // Port 2 reads the port B capture list. Any other number reads port A.
                List<PDMessage> m_PdMessage = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                if (iPortNumber == 2)
                    m_PdMessage = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;

                bool found = false;
                int iCount = 0;
                // The scan starts at iStartIndex, so callers skip traffic captured before their
                // own request. After a match, the remaining iterations do nothing because of the
                // found check.
                for (int i = iStartIndex; i < m_PdMessage.Count; i++)
                {
                    PDMessage message = m_PdMessage[i];
                    //Step 1 : Request message details
                    if (!found)
                    {
                        if (message.msgType == MsgType.Request && message.IsTesterMsg)
                        {
                            // A tester Request in the last position ends the search, because no
                            // reply can follow it.
                            if (i + 1 >= m_PdMessage.Count)
                                break;
                            PDMessage ph = m_PdMessage[i + 1];
                            // When the next message is also a tester Request, this one is skipped
                            // in favour of the later retry.
                            if (ph.msgType == MsgType.Request && ph.IsTesterMsg)
                                continue;
                            PDOElement PDO_index = null;
                            PDOElement PD_OpCurrent = null;
                            PDOElement PD_Voltage = null;
                            // Reads the object position, the operating current and the APDO output
                            // voltage from the Request payload. Callers pass voltage 0 for fixed
                            // requests, so the voltage element is then never compared.
                            UsbPDHelper.TryGetPayloadMsgElement(message.PdoList, PDOEnum.RDO_Obj_Index, out PDO_index);
                            UsbPDHelper.TryGetPayloadMsgElement(message.PdoList, PDOEnum.RDO_Op_Crnt, out PD_OpCurrent);
                            UsbPDHelper.TryGetPayloadMsgElement(message.PdoList, PDOEnum.APDO_OpVoltage_Req, out PD_Voltage);

                            // The object position must equal PDOInd exactly, so callers pass the
                            // one-based position they wrote into the Request.
                            if (PDO_index.DecValue == PDOInd)
                            {
                                // The decoded current must be within 0.02 of Crnt. With Crnt 2.7,
                                // the values 2.69 and 2.71 match but 2.72 does not.
                                if (Math.Abs(PD_OpCurrent.DecValue - Crnt) < 0.02) //Crnt
                                {
                                    // iOccurance skips that many matching Requests: 0 takes the
                                    // first match and 1 the second. Skipped Requests are counted
                                    // before the voltage check, so one with the wrong voltage
                                    // still uses up an occurrence.
                                    if (iCount < iOccurance)
                                    {
                                        iCount++;
                                        continue;
                                    }
                                    if (voltage != 0)
                                    {
                                        // PPS requests also need the voltage within 0.02. A
                                        // Request that matches in current but not in voltage is
                                        // passed over, and the scan goes on.
                                        if (Math.Abs(PD_Voltage.DecValue - voltage) < 0.02)
                                        {
                                            Reqmsg = message;
                                            // The shared message's MsgInd is overwritten with its
                                            // position in this list. The Accept search and the
                                            // error texts below depend on it.
                                            Reqmsg.MsgInd = i;
                                            found = true;
                                        }
                                        else
                                            continue;
                                    }
                                    else
                                    {
                                        Reqmsg = message;
                                        Reqmsg.MsgInd = i;
                                        found = true;
                                    }
                                }
                                else
                                    continue;
                            }
                            else
                                continue;
                        }
                        else
                            continue;
                    }
                }


                if (found)
                {
                    //Step 2 : Accept Message SOP/MsgId/Spec
                    int goodCRCInd = 0;
                    int goodPSRDYCRCInd = 0;

                    // seq1 describes the tester Request that the reply must answer. seq2 describes
                    // the Accept that PS_RDY must follow.
                    ValidateMsgSeq seq1 = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP_TYPE_SOP);
                    ValidateMsgSeq seq2 = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP_TYPE_SOP);
                    // The search starts just after the Request. goodCRCInd receives the GoodCRC
                    // position, and a value of -1 or below is treated as no GoodCRC.
                    Acceptmsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(m_PdMessage, Reqmsg.MsgInd + 1, seq1, out goodCRCInd, true, true);

                    if (Acceptmsg != null)
                    {
                        // Any reply other than Accept fails, and its type name goes into the
                        // error. This check runs before the GoodCRC check.
                        if (Acceptmsg.msgType != MsgType.Accept)
                        {
                            reqseqstatus.Status = false;
                            reqseqstatus.PDCtestRes = TestResult.Failed;
                            reqseqstatus.UpdateError("Unexpected message(" + Acceptmsg.msgType.DeclaredName() + ") received from UUT instead of ACCEPT." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                        }
                        else if (goodCRCInd <= -1)
                        {
                            reqseqstatus.PDCtestRes = TestResult.Failed;
                            reqseqstatus.Status = false;

                            reqseqstatus.UpdateError("UUT failed to respond with GoodCRC message." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                        }
                        else
                        {
                            // The PS_RDY search starts just after the Accept and uses the Accept
                            // sequence as its reference.
                            PSRdymsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(m_PdMessage, Acceptmsg.MsgInd + 1, seq2, out goodPSRDYCRCInd, false, true);
                            // Step 3 : PSRdy message sop/msgid/spec 
                            if (PSRdymsg != null)
                            {
                                // PS_RDY by itself sets Status true. goodPSRDYCRCInd is read only
                                // when some other message arrived instead.
                                if (PSRdymsg.msgType == MsgType.PS_Rdy)
                                    reqseqstatus.Status = true;
                                else
                                {
                                    // An unexpected message that the tester did not acknowledge
                                    // with GoodCRC is blamed on the tester and marked
                                    // Inconclusive, not Failed.
                                    if (goodPSRDYCRCInd <= -1)
                                    {
                                        reqseqstatus.PDCtestRes = TestResult.Inconclusive;
                                        reqseqstatus.Status = false;
                                        reqseqstatus.UpdateError("Tester failed to respond with GoodCRC message. Rerun the test!" + GetProtocolIndReferDesc(PSRdymsg.MsgInd));
                                    }
                                    else
                                    {
                                        reqseqstatus.Status = false;
                                        reqseqstatus.PDCtestRes = TestResult.Failed;
                                        reqseqstatus.UpdateError("Unexpected message(" + PSRdymsg.msgType.DeclaredName() + ") received from UUT instead of PS_RDY." + GetProtocolIndReferDesc(PSRdymsg.ActualGlobalIndex));
                                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information, "QC_PPS_Helper-> Unexpected message" + PSRdymsg.msgType.DeclaredName() + " received from UUT instead of PS_RDY." + GetProtocolIndReferDesc(PSRdymsg.ActualGlobalIndex));
                                    }
                                }
                            }
                            else
                            {
                                // No message followed the Accept at all, so the DUT is failed for
                                // not sending PS_RDY.
                                reqseqstatus.PDCtestRes = TestResult.Failed;
                                reqseqstatus.Status = false;
                                reqseqstatus.UpdateError("UUT failed to send PSRDY message." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));

                            }
                        }
                    }
                    else
                    {
                        // Nothing answered the Request, which is reported against the DUT with the
                        // Request's position.
                        reqseqstatus.PDCtestRes = TestResult.Failed;
                        reqseqstatus.Status = false;
                        reqseqstatus.UpdateError("UUT failed to respond REQUEST message." + GetProtocolIndReferDesc(Reqmsg.MsgInd));

                    }

                }
                else
                {
                    // The tester's matching Request was never found, so the DUT cannot be judged
                    // and the result is Inconclusive.
                    reqseqstatus.PDCtestRes = TestResult.Inconclusive;
                    reqseqstatus.Status = false;
                    reqseqstatus.UpdateError("Tester message not found. Rerun the test!");
                }
            }
            catch (Exception ex)
            {
                // The catch sets Status and an error but leaves PDCtestRes unchanged, so the
                // result depends on how far the method got before the exception.
                reqseqstatus.Status = false;
                reqseqstatus.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "QC_PPS_Helper-> GetRequestSequenceMsgs()" + ex);
            }
            return reqseqstatus;
        }

        /// <summary>
        /// fetch the particular message sequence from queue
        /// </summary>
        /// <param name="ccLineMsg">Complete Message List from queue</param>
        /// <param name="Find">type of message to find</param>
        /// <returns></returns>
        public PDMessage GetParticularPDMessage(List<PDMessage> ccLineMsg, MsgType Find, bool First = true)
        {
            // When nothing matches, a new empty PDMessage is returned rather than null. Callers
            // must test its contents, not null, to detect absence.
            PDMessage pDMessage = new PDMessage();
            try
            {
                for (int iLoop = 0; iLoop < ccLineMsg.Count; iLoop++)
                {
                    if (ccLineMsg[iLoop].msgType == Find)
                    {
                        pDMessage = ccLineMsg[iLoop];
                        // With First true the first match is returned. With First false the loop
                        // goes on and the last match wins.
                        if (pDMessage != null && First)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> GetParticularPDMessage() -->>" + ex);
            }
            return pDMessage;
        }

        /// <summary>
        /// fetch the particular message packets from queue based on start index and end index
        /// </summary>
        /// <param name="startIndex">start index value</param>
        /// <param name="CCLinePackets">Complete Message List from queue</param>
        /// <returns></returns>
        
        public List<PDMessage> GetRangeCCLinePacketsBetweenRange(int startIndex, List<PDMessage> CCLinePackets)
        {
            // Copies references from startIndex to the end into a new list. A startIndex at or
            // past Count gives an empty list, and a negative one throws on the first read, which
            // also returns an empty list after logging.
            List<PDMessage> rangeCCLinePackets = new List<PDMessage>();
            try
            {
                for (int i = startIndex; i < CCLinePackets.Count; i++)
                {
                    rangeCCLinePackets.Add(CCLinePackets[i]);
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> GetRangeCCLinePacketsBetweenRange()");
            }
            return rangeCCLinePackets;
        }

        /// <summary>
        /// Validates Source cap in respective to he below table
        /// 
        /// Range
        ///5 V Fixed [1 PDO] PDP < 27 W
        ///5 V Fixed PDO [> 1] 27 W <= PDP < 45 W
        /// 9 V Fixed PDO present9 V Fixed PDO [> 1] 45 W <= PDP < 100 W
        /// 15 V Fixed PDO present 100 W <= PDP <= 140 W Not Allowed
        /// 20 V Fixed PDO present 140 W < PDP <= 240 W While the PDP is greater than 100 W, the 5 V, 9 V, and 15 V Fixed PDOs shall not be allowed
        /// 20 V Fixed PDO 28 V Programmable 240 < PDP
        /// </summary>
        public void ValidatePowerRuleSection(PDTestResult testObj, List<PDMessage> CCLineData)
        {
            // Voltage levels used below: 5 V for the first-PDO check and the lowest PPS tier, and
            // 9 V and 15 V for the other tiers.
            double reqVolt = 5.0;
            double rev9FallBack = 9.0;
            double reqVolt_15 = 15.0;
            bool pdoFound_9 = false;
            bool pdoFound_15 = false;
            bool isExecutable = true;
            // Filled from the captured source capabilities. If that step throws, the catch only
            // logs and testObj gets no result.
            List<PsTestSelection> PdoList = new List<PsTestSelection>();
            try
            {
                //Convert source capability info to Psotionelement
                PdoList = this.m_ObjCommonConfi.objHelper.GetPDOList_SrcPkt(CCLineData);

                //check for uasge of programmable power
                PsTestSelection PPS_Element = PdoList.Find(x => x.supplytype == PowerSupplyType.SPR_ProgrammablePowerSupply);
                // A DUT without any PPS PDO is marked NotApplicable, and none of the checks below
                // runs.
                if (PPS_Element == null)
                {
                    testObj.UpdateTestDesc("DUT doesn't support PPS [APDO]");
                    testObj.UpdateTestResult(TestResult.NotApplicable);
                }
                else
                {
                    var compInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS();
                    VIFElementClass fromVIf = compInfo.GetStaticPortElement(USB_PD_Module_C2_Enums.Hidden_USB_SourcePowerData); // Source_PDP
                    bool isFound = ModuleHelper.TryGetVIFElementStatus_New(fromVIf, testObj, USB_PD_Module_C2_Enums.Hidden_USB_SourcePowerData, true); // Source_PDP
                    // When the VIF PDP is unavailable, nothing further is recorded here apart from
                    // what the status check itself does.
                    if (isFound)
                    {
                        double sPDP = fromVIf.SpecVal;

                        //serch TID.12.Packet_6
                        if (sPDP <= 27)
                        {
                            testObj.UpdateTestDesc("Source PDP is less than 27");
                            testObj.UpdateTestResult(TestResult.Failed);
                            isExecutable = false;
                        }

                        // Search:TID.9.Packet_3
                        if (isExecutable)
                        {
                            double totalAdvPower = 0.0;
                            double max_VoltAdv = 0.0;
                            double min_VoltAdv = 20.0;

                            // Each PPS PDO is rated at a fixed voltage tier picked from its
                            // maximum voltage: below 9 V uses 5, below 15 uses 9, below 20 uses
                            // 15, and above 20 uses 20. Exactly 20 V matches no tier and counts as
                            // 0 W.
                            uint rdo16_Pdo_17 = 15;
                            uint rdo21_Pdo_22 = 20;
                            for (int i = 0; i < PdoList.Count; i++)
                            {
                                if (PdoList[i].supplytype != PowerSupplyType.SPR_ProgrammablePowerSupply)
                                {
                                    // A fixed or other non-PPS PDO counts at its own voltage times
                                    // current, for example 20 V × 3 A = 60 W.
                                    double advertisedMaxPower = (PdoList[i].Voltage * PdoList[i].Current);
                                    // totalAdvPower ends as the largest single-PDO power, not a
                                    // sum, so many small PDOs cannot add up past the PDP.
                                    totalAdvPower = Math.Max(totalAdvPower, advertisedMaxPower);
                                }
                                else
                                {
                                    double PpsVolt = 0.0;
                                    if (PdoList[i].Voltage < rev9FallBack)
                                    {
                                        PpsVolt = reqVolt;
                                    }
                                    else if (PdoList[i].Voltage < reqVolt_15)
                                    {
                                        PpsVolt = rev9FallBack;
                                    }
                                    else if (PdoList[i].Voltage < 20)
                                    {
                                        PpsVolt = rdo16_Pdo_17;
                                    }
                                    else if (PdoList[i].Voltage > 20)
                                    {
                                        PpsVolt = rdo21_Pdo_22;
                                    }
                                    // Example: a 3.3–21 V 3 A APDO counts as 20 × 3 = 60 W, and a
                                    // 3.3–11 V 3 A APDO as 9 × 3 = 27 W.
                                    double advertisedPpsMaxPower = (PpsVolt * PdoList[i].Current);
                                    totalAdvPower = Math.Max(totalAdvPower, advertisedPpsMaxPower);

                                    // The maximum voltage is taken over PPS PDOs only, so fixed
                                    // PDOs do not affect the APDO voltage check below.
                                    max_VoltAdv = Math.Max(max_VoltAdv, (PdoList[i].Voltage));
                                    min_VoltAdv = Math.Min(min_VoltAdv, ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PdoList[i].MinVoltage));
                                }
                            }

                            // Reaching the PDP exactly also fails. For example, 60 W advertised
                            // against a 60 W PDP is reported as exceeding it.
                            if (totalAdvPower >= sPDP)
                            {
                                testObj.UpdateTestResult(TestResult.Failed);
                                testObj.UpdateTestDesc("Maximum power(" + totalAdvPower + "W) advertised by DUT exceeds Source PDP(" + sPDP + "W) in VIF");
                            }
                            else
                                testObj.UpdateTestResult(TestResult.Passed);


                            // The limit is reqVolt_15 minus 4, which is 11 V. An APDO reaching 11
                            // V passes, and one reaching only 5.9 V fails.
                            if (max_VoltAdv < (reqVolt_15 - 4.0))
                            {
                                testObj.UpdateTestResult(TestResult.Failed);
                                testObj.UpdateTestDesc("PPS APDO maximum voltage(" + max_VoltAdv + "V) advertised by DUT was less than the expected range(16V)");
                            }
                            else
                                testObj.UpdateTestResult(TestResult.Passed);

                        }


                        // A later passing check keeps an earlier Failed result, and the failure
                        // descriptions already added stay in the description.
                        if (PdoList[0].supplytype != PowerSupplyType.SPR_FixedPowerSupply)
                        {
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("First PDO is not Fixed PDO");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Passed);
                        }

                        // The first PDO's voltage is compared with exact double equality against
                        // 5.0. A value decoded as 5.05, for example, fails.
                        if (PdoList[0].Voltage != reqVolt)
                        {
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("First PDO was not in vSafe5V range");
                        }
                        else
                            testObj.UpdateTestResult(TestResult.Passed);

                        for (int i = 0; i < PdoList.Count; i++)
                        {
                            if (PdoList[i].Voltage == rev9FallBack)
                                pdoFound_9 = true;

                            if (PdoList[i].Voltage == reqVolt_15)
                                pdoFound_15 = true;
                        }

                        // The summary description is added only when the combined result is
                        // Passed. Otherwise the failure texts added above stand alone.
                        if (testObj.TestResult == TestResult.Passed)
                        {
                            testObj.UpdateTestDesc("DUT's source capability PDO's follows the power rules section");
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any exception is logged without details, and testObj keeps whatever result had
                // been written before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> ValidatePowerRuleSection()");
            }
        }

        /// <summary>
        /// Identify_RpValue
        /// This method will identify the value of Rp after the attach detection and GoodCrc ack
        /// </summary>
        /// <returns>respective Rp value</returns>
        public int Identify_RpValue()
        {
            // Only the first Attach message in the CC-line list is used. Its secondary type maps
            // to ATTACH_3A → 1, ATTACH_1_5A → 900, ATTACH_5A → 3 and anything else → 0, and 0 is
            // also returned when there is no Attach or an exception occurs.
            int iResult = 0;
            try
            {
                // The count is read once, while each iteration reads the list again through the
                // stream service.
                int iCountOfUpfLines = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                for (int iLoop = 0; iLoop < iCountOfUpfLines; iLoop++)
                {
                    if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[iLoop].msgType == MsgType.Attach)
                    {
                        if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[iLoop].msgTypeSec == MsgTypeSec.ATTACH_3A)
                            iResult = 1;
                        else if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[iLoop].msgTypeSec == MsgTypeSec.ATTACH_1_5A)
                            iResult = 900;
                        else if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[iLoop].msgTypeSec == MsgTypeSec.ATTACH_5A)
                            iResult = 3;
                        else
                            iResult = 0;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> Identify_RpValue() -->>" + ex);
            }

            return iResult;
        }

        /// <summary>
        /// Returns the largest voltage × current over all PDOs, PPS included at their maximum
        /// voltage. For example, 5 V/3 A and 20 V/3.25 A give 65 W, and an empty list gives 0.
        /// </summary>
        public double MaxPowerFromPDOLits(List<PsTestSelection> pdolist)
        {
            double maxpower = 0.0;
            try
            {
                for (int i = 0; i < pdolist.Count; i++)
                {
                    double PDOlt = pdolist[i].Voltage;
                    double PDOCrnt = pdolist[i].Current;
                    double Pow = PDOlt * PDOCrnt;
                    maxpower = Math.Max(maxpower, Pow);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> MaxPowerFromPDOLits() -->>" + ex);
            }
            return maxpower;
        }
        /// <summary>
        /// wait for received packet till iTime
        /// </summary>
        public void WaitForREQMessageCapture()
        {
            // Three waits of Itime / 2 = 500 ms each, 1500 ms in total.
            int Itime = 1000;
            m_ObjCommonConfi.WaitFor(Itime / 2);
            m_ObjCommonConfi.WaitFor(Itime / 2);
            m_ObjCommonConfi.WaitFor(Itime / 2);
        }

        /// <summary>
        /// PDOIndex counts from one: entry PDOIndex − 1 supplies the values, and PDOIndex itself is
        /// written into the Request. Exceptions, such as an index of 0, are swallowed without
        /// logging.
        /// </summary>
        public void SendRequest(List<PsTestSelection> PDOList, int PDOIndex)
        {
            try
            {
                double Crnt = PDOList[PDOIndex - 1].Current;
                double MinVoltage = PDOList[PDOIndex - 1].MinVoltage;
                double Volt = PDOList[PDOIndex - 1].Voltage;
                // 90% of the PDO current, for example 3 A gives 2.7 A. It is passed as the second
                // current argument for fixed PDOs, so GetRequestPacketSequence must later look for
                // this lower value.
                double LoadCurrent = Crnt * 0.9;

                // Only fixed and PPS PDOs program a request. Any other supply type sends nothing
                // but still waits below.
                if (PDOList[PDOIndex - 1].supplytype == PowerSupplyType.SPR_FixedPowerSupply)
                {
                    m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)PDOIndex, Crnt, LoadCurrent, false, false, false, false);
                    m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)PDOIndex, Crnt, LoadCurrent, false, false, false, false);
                }
                else if (PDOList[PDOIndex - 1].supplytype == PowerSupplyType.SPR_ProgrammablePowerSupply)
                {
                    m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)PDOIndex, Volt, Crnt, false, false);
                    m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)PDOIndex, Volt, Crnt, false, false);
                }

                // The wait runs after the request is programmed, so the Request, Accept and PS_RDY
                // exchange is captured before the caller inspects it.
                WaitForREQMessageCapture();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Configures Load and Request messages based on Pdo Index
        /// </summary>
        /// <param name="PDOList"></param>
        /// <param name="pdoIndex"></param>
        public int ConfigureLoadSweep_FwContol(PDTestResult testobj, List<PsTestSelection> PDOList, int pdoIndex,
            double voltage_Volt, double current_Amp, double currentStep_Amp, List<byte> LoopCountIndex = null, double minVoltageLevel_Volt = -1.0, double maxLoadValue_Amp = 5.5, EloadMode Eloadmode = EloadMode.ELOAD_MODE_LOAD, int setLoadCurrentToRecover = 0, int SlewRateRecover_mA = 0)
        {
            // The entry log records the sweep inputs before any defaults are applied.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Debug S1 -->> pdoIndex : " + pdoIndex + ",voltage_Volt :" + voltage_Volt + " current_Amp : " + current_Amp + ",currentStep_Amp : " + currentStep_Amp + ", minVoltageLevel_Volt  : " + minVoltageLevel_Volt);

            bool result = false;
            try
            {
                // The parameter named in milliamps is passed on as a slew time argument of the
                // load configuration.
                int Slew_TimeConstant = SlewRateRecover_mA;
               
                // The sweep starts below current_Amp by 0.25 A, or by 0.35 A when the step is 0.5
                // A. For example, 3 A with 0.5 A steps starts at 2.65 A.
                double loadOffset = 0.25;
                if (currentStep_Amp == 0.5)
                    loadOffset = 0.35;
                
                // The minimum voltage 0.0 is replaced by a 2 V floor. The default −1.0 takes the
                // PDO's MinVoltage, which for a fixed PDO is whatever the PDO list holds.
                if (minVoltageLevel_Volt == 0.0)
                    minVoltageLevel_Volt = 2.0;
                if (minVoltageLevel_Volt == -1.0)
                    minVoltageLevel_Volt = PDOList[pdoIndex].MinVoltage;

                // Snapshot before the request, so the Request and Accept search below covers only
                // traffic that came after it.
                int messagesBeforeReq = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                // The one-based position comes from PsIndex + 1. The Eload start index is not used
                // by this method and is fixed at 0.
                VoltageAndCurrentConfig config = new VoltageAndCurrentConfig(PDOList[pdoIndex].PsIndex + 1, voltage_Volt, current_Amp, 0);
                if (PDOList[pdoIndex].supplytype == PowerSupplyType.SPR_ProgrammablePowerSupply)
                {
                    m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedVoltage, config.RequestedCurrent, false, false);
                    m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedVoltage, config.RequestedCurrent, false, false);
                }
                else
                {
                    // For fixed PDOs the requested current fills both current arguments. The final
                    // true flag differs from SendRequest's call.
                    m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedCurrent, config.RequestedCurrent, false, false, false, true);
                    m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedCurrent, config.RequestedCurrent, false, false, false, true);
                }

                // Waits 1 s so the Request exchange is captured before it is checked.
                m_ObjCommonConfi.WaitFor(1000);
                

                int Req_Index = 0;
                bool Req_Found = false;
                int messagesAfterReq = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                // Only the first Request after the snapshot is used, whichever side sent it.
                for (int i = messagesBeforeReq; i < messagesAfterReq; i++)
                {
                    if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Request)
                    {
                        Req_Index = i;
                        Req_Found = true;
                        break;
                    }
                }
                bool Accept_Found = false;
                if (Req_Found)
                {
                    // Any Accept at or after that Request counts, without checking the sender or
                    // the messages in between.
                    for (int i = Req_Index; i < messagesAfterReq; i++)
                    {
                        if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Accept)
                        {
                            Accept_Found = true;
                            break;
                        }
                    }
                }

                
                if (Accept_Found)
                {
                    // The start, step, maximum and minimum-voltage values are scaled by 1000 to mA
                    // and mV. For example, current_Amp 3, step 0.1, maximum 5.5 and minimum 3.3 V
                    // give 2750, 100, 5500 and 3300. The other numeric arguments are passed
                    // unchanged.
                    m_ObjCommonConfi.objTester.ConfigLoadUptoCurrentFoldback((current_Amp - loadOffset) * 1000.0, (int)(currentStep_Amp * 1000), maxLoadValue_Amp * 1000.0, minVoltageLevel_Volt * 1000.0, 2000, Eloadmode, CL_Loop_Count, true, VCONNLoading.NO_CHANGE, setLoadCurrentToRecover, Slew_TimeConstant , 250); // added delay

                    // The last Eload_Command in the whole assertion list is stored in
                    // previousEloadPacketInd, which the method returns. If there is none, the
                    // value from an earlier call is kept.
                    for (int i = 0; i < m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count; i++)
                    {
                        if (m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.Eload_Command)
                            previousEloadPacketInd = i;
                    }

                    PDMessage message = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[previousEloadPacketInd];

                    // The loop number used for this sweep is recorded and then incremented, but
                    // only when the caller supplies a list. Otherwise later sweeps reuse the same
                    // number.
                    if (LoopCountIndex != null)
                        LoopCountIndex.Add(CL_Loop_Count++);

                    // Confirms that the firmware ran the load configuration before the step is
                    // marked Passed.
                    m_ObjCommonConfi.VerifyIfFwConfigurationExecuted(200);

                    testobj.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    // Without an Accept no load is configured and the step fails. The return value
                    // is still the stored Eload index from any earlier call.
                    result = false;
                    testobj.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                // The log names a different class and step, which matters when searching the debug
                // log. The stored index is still returned after an exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "PD3_PPS_Factory-> ExecuteStep5()" + ex);
            }
            return previousEloadPacketInd;
        }


        /// <summary>
        /// Configures Load and Request messages based on Pdo Index
        /// </summary>
        /// <param name="PDOList"></param>
        /// <param name="pdoIndex"></param>
        public void LoadCurrentInCRMode(List<PsTestSelection> PDOList, int pdoIndex,
            double voltage_Volt, double current_Amp, double currentStep_Amp, List<byte> LoopCountIndex = null, double minVoltageLevel_Volt = -1.0, double maxLoadValue_Amp = 6.5)
        {
            try
            {
                // Same start offset as ConfigureLoadSweep_FwContol: 0.25 A below current_Amp, or
                // 0.35 A for 0.5 A steps.
                double loadOffset = 0.25;
                if (currentStep_Amp == 0.5)
                    loadOffset = 0.35;

                VoltageAndCurrentConfig config = new VoltageAndCurrentConfig(PDOList[pdoIndex].PsIndex + 1, voltage_Volt, current_Amp, 0);
                // The PDO's MinVoltage is used only when the caller left −1, the PDO is not fixed,
                // and the requested voltage is above that minimum. In every other case, including
                // a value the caller passed, the floor becomes 2.5 V.
                if (minVoltageLevel_Volt == -1.0 && PDOList[pdoIndex].supplytype != PowerSupplyType.SPR_FixedPowerSupply
                    && (config.RequestedVoltage > PDOList[pdoIndex].MinVoltage))
                    minVoltageLevel_Volt = PDOList[pdoIndex].MinVoltage;
                else
                    minVoltageLevel_Volt = 2.5;

                if (PDOList[pdoIndex].supplytype == PowerSupplyType.SPR_ProgrammablePowerSupply)
                {
                    m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedVoltage, config.RequestedCurrent, false, false);
                    m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedVoltage, config.RequestedCurrent, false, false);
                }
                else
                {
                    m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedCurrent, config.RequestedCurrent, false, false, false, true);
                    m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)(config.PDOIndex), config.RequestedCurrent, config.RequestedCurrent, false, false, false, true);
                }

                // The request is not checked for an Accept here, unlike
                // ConfigureLoadSweep_FwContol. The load is configured after a fixed 1 s wait
                // either way.
                m_ObjCommonConfi.WaitFor(1000);
                
                // Uses the same mA/mV scaling as the other sweep, with the load mode fixed, no
                // recovery current or slew, and 750 in place of 2000.
                m_ObjCommonConfi.objTester.ConfigLoadUptoCurrentFoldback((current_Amp - loadOffset) * 1000.0, (int)(currentStep_Amp * 1000), maxLoadValue_Amp * 1000.0, minVoltageLevel_Volt * 1000.0, 750, EloadMode.ELOAD_MODE_LOAD, CL_Loop_Count, true, VCONNLoading.NO_CHANGE, 0, 0 , 250);

                // As in the other sweep, the loop counter advances only when a recording list is
                // given.
                if (LoopCountIndex != null)
                    LoopCountIndex.Add(CL_Loop_Count++);
                
                // Checks that the firmware ran the configuration, using a much smaller argument
                // than the other sweep.
                m_ObjCommonConfi.VerifyIfFwConfigurationExecuted(2);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> LoadCurrentInCRMode() -->>" + ex);
            }
        }


        /// <summary>
        /// Returns the first Eload_Command after startCount whose configured load is at least
        /// previousEloadValue or exactly 0, and −1 otherwise. For example, with previousEloadValue
        /// 2000, a packet at 1500 is skipped while one at 0 or 2100 is returned.
        /// </summary>
        public int GetELoadPacketIndex_CB(int startCount, decimal stopConditionValue, double previousEloadValue = 0)
        {
            int result = -1;
            try
            {
                PDMessage message;
                // The search starts one past startCount, so the packet at startCount itself is
                // never returned.
                for (int i = startCount + 1; i < m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    message = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i];
                    if (message.msgType == MsgType.Eload_Command)
                    {
                        if (message.EloadConfiguredLoad >= previousEloadValue || message.EloadConfiguredLoad == 0.0)
                        {
                            return i; // breaking the loop irrespective of msg inter gap becausethe C_DETACH_ATTACH tests wants us to send tis sequence for any message cont
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> GetEloadPacketIndex() -->>" + ex);
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the Eload paket configuration and ensures it adheres a tolerance delta
        /// </summary>
        /// <param name="startIndex">Index from which the search need to be initiated</param>
        /// <param name="setLoadValue">load value to be searched</param>
        /// <param name="stopConditionLoadValue">load value at which the sweep stops</param>
        /// <param name="InterEloadPktIndexGap">ensures the required interval in between message</param>
        /// <param name="PrevEloadPktIndex">index of the previous Eload packet</param>
        /// <returns>the required load packet index </returns>
        public int GetEloadPacketIndex(int startIndex, decimal setLoadValue, decimal stopConditionLoadValue, int InterEloadPktIndexGap = 0, int PrevEloadPktIndex = 0)
        {
            int result = -1;
            try
            {
                PDMessage message;
                // The search starts one past startIndex, so callers can pass the previous packet's
                // position to find the next one.
                for (int i = startIndex + 1; i < m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    message = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i];
                    if (message.msgType == MsgType.Eload_Command)
                    {
                        Double LoadMinValue = 0, LoadMaxValue = 0;
                        // The accepted window around setLoadValue comes from GetValueLimits,
                        // called with a fixed second argument of 1.
                        ModuleHelper.GetValueLimits((Double)(Double)setLoadValue, 1, out LoadMinValue, out LoadMaxValue);

                        if (message.EloadConfiguredLoad >= LoadMinValue && message.EloadConfiguredLoad <= LoadMaxValue)
                        {
                            // With a nonzero gap, the packet's MsgInd must be exactly that far
                            // from PrevEloadPktIndex in either direction. For example, previous 40
                            // and gap 6 accept MsgInd 34 or 46, and a gap of 0 accepts any packet
                            // within the window.
                            if (InterEloadPktIndexGap == 0 || (Math.Abs(PrevEloadPktIndex - message.MsgInd) == InterEloadPktIndexGap))
                            {
                                return i;
                            }
                        }
                        // A load at or below the stop value ends the search if it lies within five
                        // gaps of the previous packet. With a gap of 0 that needs MsgInd equal to
                        // PrevEloadPktIndex.
                        if (message.EloadConfiguredLoad <= (double)stopConditionLoadValue) // stop the sweep
                        {
                            if (Math.Abs(PrevEloadPktIndex - message.MsgInd) <= (InterEloadPktIndexGap * 5))
                            {
                                return i; // breaking the loop irrespective of msg inter gap becausethe C_DETACH_ATTACH tests wants us to send tis sequence for any message cont
                            }
                        }
                    }
                    // Reset on every iteration, so −1 is returned unless one of the early returns
                    // above fired.
                    result = -1;
                }
            }
            catch (Exception ex)
            {
                result = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> GetEloadPacketIndex() -->>" + ex);
            }

            return result;
        }

        /// <summary>
        /// Simulates the respective port PDC protocol
        /// must be called once per each port , because protocol captures would be output in one single stream file
        /// </summary>
        /// <param name="testname"> testname i.e usecase name </param>
        /// <param name="ADCcnlList"> measuring voltage on respective port- CC1/CC2/VBus </param>
        /// <param name="PDO"> PDO, whose values are configured in request packet to be sent, post enumeration </param>
        /// <param name="testermode"> default dfp/Ufp/ dual </param>
        /// <param name="EnQD"> whether to enable quiet detach, default = false </param>
        /// <param name="port"> port to be simulated, default = 1 </param>
        public ReturnStatus Simulate_PDC_Port(string testname, List<LSADC_Channel> ADCcnlList, PsTestSelection PDO = null,
            ControllerConfigEnum testermode = ControllerConfigEnum.CONFIG_DFP_TESTER, bool EnQD = false, int port = 1, bool EnableVCONN = false)
        {
            // Status is set once the port has been detached, configured and attached again.
            ReturnStatus objStatus = new ReturnStatus(false);
            // Each step below runs in a fixed order with short waits: detach, mode setup, tester
            // role, request or source setup, optional capture, Ra, VCONN, PDC voltage, then
            // attach.
            try
            {
                // Port 2 switches the tester commands to port B. Port A is restored only at the
                // end of the try block, so an exception leaves CommPORT on port B.
                if (port == 2)
                    PD_Controller.CommPORT = CommunicationPORT.PORTB;
                // dut port A detach
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_QUIETDET);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": port: (" + port + ") DUT is detached.", 0));

                // The waits of 10, 20 and 50 ms give the tester time to apply each configuration
                // before the next one.
                m_ObjCommonConfi.WaitFor(10);

                // tester port A configuration
                if (port == 1)
                    m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_32_64_MODE);

                m_ObjCommonConfi.WaitFor(20);

                // testermode sets the tester's role, DFP tester by default.
                m_ObjCommonConfi.objTester.SetControllerConfiguration(testermode);

                m_ObjCommonConfi.WaitFor(50);

                // A Request preset is written only for a DFP tester with a PDO given, using the
                // giveback and mismatch flags of the chosen port. Otherwise the tester's own
                // source capabilities are set with fixed arguments.
                if (PDO != null && testermode == ControllerConfigEnum.CONFIG_DFP_TESTER)
                {
                    if (port == 1)
                        m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(PDO.PsIndex + 1), PDO.Current, PDO.Current, ModuleHelper.EnableGivebackflagPortA, ModuleHelper.EnableCapMismatchPortA, false, false);
                    else
                        m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)(PDO.PsIndex + 1), PDO.Current, PDO.Current, ModuleHelper.EnableGivebackflagPortB, ModuleHelper.EnableCapMismatchPortB, false, false);
                }
                else
                    m_ObjCommonConfi.objTester.SetSourceCapabilities(2, 5.0, 3.0, 9.0, 3.0);

                m_ObjCommonConfi.WaitFor(50);

                // The capture service is started on port A, then the port is switched to B after a
                // 1 s wait, whatever port was requested.
                if (ADCcnlList != null)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORTA;
                    LSADC_Configuration objLSADConfig = new LSADC_Configuration();
                    objLSADConfig.PortB_Channels.AddRange(ADCcnlList);

                    m_ObjCommonConfi.Start_Service(testname, ADCcnlList, EnQD, false, true);
                    m_ObjCommonConfi.WaitFor(1000);

                    PD_Controller.CommPORT = CommunicationPORT.PORTB;
                }

                // setting Ra
                if (ModuleHelper.Enable_Ra)
                {
                    if (isCC1Raflip)
                        m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_CC1_RA);
                    else
                        m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_CC2_RA);

                    // The five response words are fixed constants, apart from what the existing
                    // notes on two of them say.
                    List<uint> lstDisc = new List<uint>();
                    lstDisc.Add(0xFF008041);
                    lstDisc.Add(0x58000000);
                    lstDisc.Add(0x00000000);
                    lstDisc.Add(0x00030000); // cert stat
                    lstDisc.Add(0x00082E42); // PID

                    // A fresh VDM configuration replaces any earlier one on the shared object
                    // before it is applied.
                    m_ObjCommonConfi.configvdm = new ConfigVDMonPDC();
                    m_ObjCommonConfi.configvdm.bconfigDiscIDSOP_P = true;
                    m_ObjCommonConfi.configvdm.bEnAllSOP = true;
                    m_ObjCommonConfi.configvdm.DiscIDPDOlst.AddRange(lstDisc);
                    m_ObjCommonConfi.ConfigureVDM_PDC(true);
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Enabled Ra.", 0));
                }
                else
                    m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.OPEN_CC1_CC2);


                // VCONN is driven on the same CC line chosen for Ra, then given 100 ms to settle.
                if (EnableVCONN)
                {
                    // Enabling VCONN 
                    if (isCC1Raflip)
                        m_ObjCommonConfi.objTester.ConfigEload(4, 0, true, 0, false, 100, VCONNLoading.VCONN_CC1, true);
                    else
                        m_ObjCommonConfi.objTester.ConfigEload(4, 0, true, 0, false, 100, VCONNLoading.VCONN_CC2, true);

                    m_ObjCommonConfi.WaitFor(100);
                }

                // Above 4.5 V the PDC voltage is set before attach. Below 4.5 V, VBUS is set after
                // the 8 s attach wait instead, and at exactly 4.5 V neither happens.
                if (dPDCVolt > 4.5)
                    m_ObjCommonConfi.objTester.SetTesterPDCVoltage(true, dPDCVolt);

                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_QUIETATT);

                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": port: (" + port + ") DUT is Attached.", 0));

                // Waits 8 s after attach, so enumeration is expected to be finished when the
                // method returns.
                m_ObjCommonConfi.WaitFor(8000);

                if (dPDCVolt < 4.5)
                {
                    // The C2 application type uses the Gen2 VBUS call. Every other type uses the
                    // plain one with the same voltage and 12.0 argument.
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                        m_ObjCommonConfi.objTester.SetTesterVBUSVoltageForGen2(0, dPDCVolt, 12.0, 0, 0, 0, 0);
                    else
                        m_ObjCommonConfi.objTester.SetTesterVBUSVoltage(0, dPDCVolt, 12.0);
                }

                // The CC1 choice lasts for one simulation only. Port A is restored, and only then
                // is success reported.
                isCC1Raflip = false;
                PD_Controller.CommPORT = CommunicationPORT.PORTA;
                objStatus.Status = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper-> Simulate_PDC_Port()" + ex);
            }
            return objStatus;
        }

        /// <summary>
        /// Construct Request message and verify if each PDO is sendable
        /// </summary>
        /// <param name="PDOList"></param>
        public void SendAllRequest_Verify_RequestMsg(List<PsTestSelection> PDOList, PDTestResult MainRequValidation, int Port = 1)
        {
            try
            {
                // Port 2 switches tester commands to port B for the whole loop. The search uses
                // the port B capture list through the Port argument.
                if (Port == 2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORTB;
                }

                int rindx;

                for (int i = 0; i < PDOList.Count; i++)
                {
                    // A fresh snapshot before each request, so each PDO's search covers only
                    // traffic captured after its own request.
                    if (Port == 1)
                        rindx = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    else
                        rindx = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB.Count;
                    double Crnt = PDOList[i].Current;
                    double MinVoltage = PDOList[i].MinVoltage;
                    double Volt = PDOList[i].Voltage;
                    double LoadCurrent = Crnt * 0.9;
                    // The Request position counts from one, so list entry i is requested as PDO i
                    // + 1.
                    int PDOIndex = i + 1;

                    // Fixed PDOs are requested with 90% of their current as the second current
                    // argument. That lower value is what the search below expects to decode, for
                    // example 2.7 for a 3 A PDO.
                    if (PDOList[i].supplytype == PowerSupplyType.SPR_FixedPowerSupply)
                    {
                        m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)PDOIndex, Crnt, LoadCurrent, false, false, false, false);
                        m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)PDOIndex, Crnt, LoadCurrent, false, false, false, false);

                        // voltage is not validated for fixed PDO requests
                        Volt = 0.0;

                    }
                    else if (PDOList[i].supplytype == PowerSupplyType.SPR_ProgrammablePowerSupply)
                    {
                        m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP0_SPEC5_DO1, (uint)PDOIndex, Volt, Crnt, false, false);
                        m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USBPD_REG_SOP1_SPEC5_DO1, (uint)PDOIndex, Volt, Crnt, false, false);
                        LoadCurrent = Crnt; // For PPS doesn't require load current , since its a APDO Device , Just load on Crnt Value
                    }

                    // Each request is followed by the 1.5 s capture wait before it is searched
                    // for.
                    WaitForREQMessageCapture();

                    PDMessage Reqmsg = null, Acceptmsg = null, psreadymsg = null;

                    PDTestResult testResult = new PDTestResult("Validate Request message sequence for PDO: " + PDOIndex + " in Port: " + Port, "");

                    // Looks for the first matching Request from the snapshot onward, with no
                    // occurrences skipped, on the selected port's list.
                    ReturnStatus rStatus = GetRequestPacketSequence(PDOIndex, LoadCurrent, Volt, out Reqmsg, out Acceptmsg, out psreadymsg, 0, rindx, Port);
                    if (rStatus.Status)
                    {
                        // Only a complete Request, Accept, PS_RDY sequence passes, and the child
                        // result then points at the Request packet.
                        testResult.MapPacketDetails(Reqmsg, testResult);
                        testResult.UpdateTestResult(TestResult.Passed);
                        testResult.UpdateTestDesc("Request message packet sequence is in expected form");
                    }
                    else
                    {
                        // On failure the child takes both the error text and the test outcome from
                        // the ReturnStatus, so Inconclusive cases stay Inconclusive.
                        testResult.UpdateTestDesc(rStatus.GetError());
                        testResult.UpdateTestResult(rStatus.PDCtestRes);
                    }

                    // One child result per PDO is attached, so the parent lists every PDO even
                    // when some fail.
                    MainRequValidation.AddTest(testResult);
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBHelper -->> SendAllRequest()");
            }

            // Runs after the try/catch, so port A is restored even when a request or search
            // throws.
            PD_Controller.CommPORT = CommunicationPORT.PORTA;
        }

        /// <summary>
        /// Waits until no new CC line packets arrive for the given number of 500 ms intervals
        /// </summary>
        /// <param name="iMaxTimeout_sec">maximum number of 500 ms intervals to wait</param>
        /// <param name="iItrCnt_500ms">number of idle 500 ms intervals to stop waiting</param>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 360, int iItrCnt_500ms = 6)
        {
            // Each pass waits 500 ms. The idle countdown starts at iItrCnt_500ms and is reset
            // whenever the packet count has grown since the previous pass.
            int iCheckCnt = iItrCnt_500ms;
            int iCurrentMaxSessionCnt = iCheckCnt;
            int globalCCLinePacketCounter = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

            int iTimeoutCounter = 0;
            do
            {
                // The first check compares against the count taken on entry. With the default of
                // 6, six idle checks in a row (about 3 s) end the wait.
                if (m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count > globalCCLinePacketCounter)
                {
                    globalCCLinePacketCounter = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    iCurrentMaxSessionCnt = iCheckCnt;
                }
                else
                    iCurrentMaxSessionCnt--;
                m_ObjCommonConfi.WaitFor(500);
                iTimeoutCounter++;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"#Phy E7 debug - Time: {DateTime.Now.ToString()}  , Packet count: {m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count}");
                // The timeout counts 500 ms passes, not seconds. With the default 360, the method
                // returns after 361 passes, about 180 s, even while packets are still arriving.
                if (iTimeoutCounter > iMaxTimeout_sec)
                    return;

            } while (iCurrentMaxSessionCnt > 0);
        }

        /// <summary>
        /// Validate if PDO in two source capability packets are same
        /// </summary>
        /// <param name="FirstSourceCap"></param>
        /// <param name="SecondSourceCap"></param>
        /// <param name="ObjTestResult"></param>
        public void Validate_Source_Caps(PDMessage FirstSourceCap, PDMessage SecondSourceCap, PDTestResult ObjTestResult)
        {
            try
            {
                // Starts as Passed, and each difference found marks it Failed. Two identical
                // captures leave it Passed with no description.
                ObjTestResult.UpdateTestResult(TestResult.Passed);
                int FirstPdoSize = FirstSourceCap.PdoList.Count;
                int SecondPdoSize = SecondSourceCap.PdoList.Count;
                // The PDO counts must match before any element is compared. Different counts
                // record both counts and stop.
                if (FirstPdoSize == SecondPdoSize)
                {
                    for (int i = 0; i < FirstPdoSize; i++)
                    {
                        List<PDOElement> FirstSrcPDOElement = FirstSourceCap.PdoList[i].ElementList;
                        List<PDOElement> SecondSrcPDOElement = SecondSourceCap.PdoList[i].ElementList;
                        if (FirstSrcPDOElement.Count == SecondSrcPDOElement.Count)
                        {
                            // Elements are compared in order by DecValue. Only the first differing
                            // element of each PDO is reported, and then the next PDO is checked.
                            for (int j = 0; j < FirstSrcPDOElement.Count; j++)
                            {
                                if (FirstSrcPDOElement[j].DecValue != SecondSrcPDOElement[j].DecValue)
                                {
                                    ObjTestResult.UpdateTestResult(TestResult.Failed);

                                    // Both sides of the difference are recorded, each with its PDO
                                    // number, bit range and capture position.
                                    ObjTestResult.UpdateTestDesc("PDO - " + (i + 1) + ", Bit Index Range -" + FirstSrcPDOElement[j].BitIndexRange + " in Src_Cap["
                                        + FirstSourceCap.ActualGlobalIndex + "] contains : " + FirstSrcPDOElement[j].DecValue);
                                    ObjTestResult.UpdateTestDesc("PDO - " + (i + 1) + ", Bit Index Range -" + SecondSrcPDOElement[j].BitIndexRange + " in Src_Cap["
                                        + SecondSourceCap.ActualGlobalIndex + "] contains : " + SecondSrcPDOElement[j].DecValue);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            ObjTestResult.UpdateTestDesc("PDO element list count in Src_Cap[" + FirstSourceCap.ActualGlobalIndex
                                + "] is " + FirstSrcPDOElement.Count);
                            ObjTestResult.UpdateTestDesc("PDO element list count in Src_Cap[" + SecondSourceCap.ActualGlobalIndex
                                + "] is " + SecondSrcPDOElement.Count);
                            ObjTestResult.UpdateTestResult(TestResult.Failed);
                            // Different element counts end the comparison, so later PDOs are not
                            // checked.
                            break;
                        }
                    }
                }
                else
                {
                    ObjTestResult.UpdateTestDesc("PDO count in Src_Cap [" + FirstSourceCap.ActualGlobalIndex + "] is " + FirstPdoSize);
                    ObjTestResult.UpdateTestDesc("PDO count in Src_Cap[" + SecondSourceCap.ActualGlobalIndex + "] is " + SecondPdoSize);
                    ObjTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "CBC,TID.13. Validate_Source_Caps  -->> " + ex);
            }
        }

        #region class VoltageAndCurrentConfig
        /// <summary>
        /// An internal class to handle voltage and current parameters configuration
        /// </summary>
        public class VoltageAndCurrentConfig
        {
            /// <summary>
            /// Only one of the two index lists is set by the list-taking constructor. The other
            /// stays null, and the int constructor leaves both null.
            /// </summary>
            public List<int> EloadOnOffSeqIndex;
            public List<int> EloadOffOnSeqIndex;
            public int EloadOnIndex;
            /// <summary>
            /// The one-based PDO position written into Request messages, as set from PsIndex + 1 by
            /// the load helpers.
            /// </summary>
            public int PDOIndex = 0;
            public double RequestedVoltage;
            public double RequestedCurrent;

            /// <summary>
            /// Handling PDOIndex, voltage and current configuration with in the class
            /// </summary>
            /// <param name="pdoIndex">PDO Index choosen</param>
            /// <param name="requestedVoltage">Voltage configured</param>
            /// <param name="requestedCurrent">Current configured</param>
            /// <param name="eloadSeqIndex">Eload packet index if loads are defined before voltage and current configurations</param>
            /// <param name="IsOnOffSeq">Eload packet occurs first before voltage and current configurations</param>
            /// 
            public VoltageAndCurrentConfig(int pdoIndex, double requestedVoltage, double requestedCurrent, List<int> eloadSeqIndex, bool IsOnOffSeq)
            {
                PDOIndex = pdoIndex;
                RequestedVoltage = requestedVoltage;
                RequestedCurrent = requestedCurrent;
                // IsOnOffSeq picks which list receives eloadSeqIndex. The list reference is stored
                // as is, so later changes by the caller are visible here.
                if (IsOnOffSeq)
                    EloadOnOffSeqIndex = eloadSeqIndex;
                else
                    EloadOffOnSeqIndex = eloadSeqIndex;
            }

            /// <summary>
            /// Handling PDOIndex, voltage , current and Eload  configuration with in the class
            /// </summary>
            /// <param name="pdoIndex">PDO Index choosen</param>
            /// <param name="requestedVoltage">Voltage configured</param>
            /// <param name="requestedCurrent">Current configured</param>
            /// <param name="eloadOnIndex">Eload packet starting index</param>
            public VoltageAndCurrentConfig(int pdoIndex, double requestedVoltage, double requestedCurrent, int eloadOnIndex)
            {
                PDOIndex = pdoIndex;
                RequestedVoltage = requestedVoltage;
                RequestedCurrent = requestedCurrent;
                // The load helpers in this class always pass 0 here.
                EloadOnIndex = eloadOnIndex;
            }
        }

        #endregion

    }
}
