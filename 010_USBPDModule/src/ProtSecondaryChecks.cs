/*
 * Runs secondary conformance checks on captured USB Power Delivery messages and records failures
 * as child tests. Verify_SecondayMsgCheck and Verify_SecondayMsg_SOP1_Check use
 * GetIndexofPacketlist to pick the indexes of one message kind from a capture. Each match becomes
 * a PDMessageSecChk through GetMsgDetailsScopeFormat and goes to a check routine chosen by message
 * type or VDM command. Request and mode checks first use GetRecentTesterPackt to find an earlier
 * reference message. The check routines decode header and PDO fields through UsbPDHelper and
 * compare them with fixed values and with VIF values read through ModuleHelper. They add a
 * PDSecTest child to the caller's PDSecTest for each failure and, in most branches, for each
 * missing VIF value, while CheckMsgType_Response_FW separately classifies the reply to a message
 * in a decoded packet list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using SelvaDex;
using System.Data.SqlTypes;
using System.Globalization;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule
{
    /// <summary>
    /// Declares no fields, so an instance only groups the checks. Every result lives in the
    /// PDSecTest objects that callers pass in, so one instance can serve any number of captures,
    /// one after another.
    /// </summary>
    public class ProtSecondaryChecks
    {
        public ProtSecondaryChecks()
        {

        }


        /// <summary>
        /// Copies message Index of msgList into the check format: UsbPDHelper.GetHeaderDetails
        /// decodes the raw header using the message's SOP and type, and the PDO list and start and
        /// stop times are carried over. msgtest is created before any field is read. An
        /// out-of-range Index therefore throws after the object exists, and the catch logs the
        /// exception and returns a partly filled object rather than null.
        /// </summary>
        private PDMessageSecChk GetMsgDetailsScopeFormat(int Index, List<SelvaDex.PDMessage> msgList)
        {
            // Declared outside the try so that the value assigned before a failure is still what
            // the method returns.
            PDMessageSecChk msgtest = null;
            try
            {

                msgtest = new PDMessageSecChk();
                msgtest.Header = UsbPDHelper.GetHeaderDetails(msgList[Index].Header, msgList[Index].sopType, msgList[Index].msgType);
                // Assigning the list reference means the check object and the capture share one
                // List instance, so the checks read the capture's own PDOData objects.
                msgtest.PDOList = msgList[Index].PdoList;
                msgtest.dStartTime = msgList[Index].dStartTime;
                msgtest.dStopTime = msgList[Index].dStopTime;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : GetMsgDetails() -> ", ex);
            }
            return msgtest;
        }
        /// <summary>
        /// Returns, in ascending order, the index of every message whose tester flag equals
        /// isTstrPkt, whose type equals msg and whose SOP equals sopTyp. For VENDORDEF, the VDM
        /// command and the command type must also match. Example with msg REQUEST and defaults:
        /// [SEND_CAP (tester), GOODCRC, REQUEST (UUT), GOODCRC, REQUEST (UUT)], all on SOP, gives
        /// [2, 4]. An empty capture gives an empty list. An exception is logged, and the indexes
        /// gathered up to that point are returned.
        /// </summary>
        private List<int> GetIndexofPacketlist(List<SelvaDex.PDMessage> msgList, SelvaDex.MsgType msg, bool isTstrPkt = false,
            SOP_TYPE sopTyp = SOP_TYPE.SOP,
            SelvaDex.VDM_CMD vdmCmd = SelvaDex.VDM_CMD.VDM_UNKNOWN,
            SelvaDex.VDM_CMD_Type vdmCmdType = SelvaDex.VDM_CMD_Type.UNKNOWN)
        {
            // Filled in forward loop order, so the result is sorted ascending.
            // GetRecentTesterPackt depends on that order to find the latest earlier match.
            List<int> retLst = new List<int>();
            try
            {
                for (int i = 0; i < msgList.Count; i++)
                {
                    // Compares for equality, so false selects UUT packets only and true selects
                    // tester packets only; one call never returns both.
                    if (msgList[i].IsTesterMsg == isTstrPkt)
                    {
                        if (msgList[i].msgType == msg)
                        {
                            // With the default SOP_TYPE.SOP, cable traffic on other SOP types is
                            // excluded even when the type and VDM fields match.
                            if (msgList[i].sopType == sopTyp)
                            {
                                // The VDM command and command type are compared only for
                                // VENDORDEF, so for every other message type the vdmCmd and
                                // vdmCmdType arguments have no effect on the result.
                                if (msg == MsgType.VENDORDEF)
                                {
                                    if (msgList[i].vdmCmd == vdmCmd)
                                    {
                                        if (msgList[i].vdmCmdType == vdmCmdType)
                                        {
                                            retLst.Add(i);
                                        }
                                    }
                                }
                                else
                                {
                                    retLst.Add(i);
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : GetMsgDetails() -> ", ex);
            }
            return retLst;
        }
        /// <summary>
        /// Index filter over decoded PdPacketDecode entries. It matches on the tester flag and the
        /// message type and, for VENDORDEF, on the VDM command and the command type. The results
        /// are ascending indexes into msgList. An exception is logged and the partial list is
        /// returned.
        /// </summary>
        private List<int> GetIndexofPacketlist_FW(List<SelvaDex.PdPacketDecode> msgList, SelvaDex.MsgType msg, bool isTstrPkt = false,
         SOP_TYPE sopTyp = SOP_TYPE.SOP,
         SelvaDex.VDM_CMD vdmCmd = SelvaDex.VDM_CMD.VDM_UNKNOWN,
         SelvaDex.VDM_CMD_Type vdmCmdType = SelvaDex.VDM_CMD_Type.UNKNOWN)
        {
            List<int> retLst = new List<int>();
            try
            {
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].IsTesterMsg == isTstrPkt)
                    {
                        if (msgList[i].msgType == msg)
                        {
                            if (msg == MsgType.VENDORDEF)
                            {
                                if (msgList[i].vdmCmd == vdmCmd)
                                {
                                    if (msgList[i].vdmCmdType == vdmCmdType)
                                    {
                                        retLst.Add(i);
                                    }
                                }
                            }
                            else
                            {
                                retLst.Add(i);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : GetIndexofPacketlist() -> ", ex);
            }
            return retLst;
        }
        /// <summary>
        /// Classifies the reply to a message of type msgtype in a decoded packet list. With
        /// isTestermsg true, it returns FOUND_OTHER as soon as a tester packet of that type
        /// appears. Otherwise it looks for msgtype followed by GOODCRC and reads the packet after
        /// that: ACCEPT gives FOUND_ACCEPT, REJECT gives FOUND_REJECT, WAIT is skipped so a later
        /// retry can be judged, and any other packet gives NORESPONSE. Later qualifying matches
        /// overwrite ret, so the last one decides.
        /// </summary>
        public MsgResponseFound CheckMsgType_Response_FW(List<SelvaDex.PdPacketDecode> msglist, SelvaDex.MsgType msgtype, bool isTestermsg = false)
        {
            // Stays NORESPONSE when no msgtype, GOODCRC, reply sequence exists, for example when
            // the capture ends right after the GOODCRC.
            MsgResponseFound ret = MsgResponseFound.NORESPONSE;
            try
            {
                // An empty list returns NORESPONSE without scanning.
                if (msglist.Count <= 0) return ret = MsgResponseFound.NORESPONSE;
                for (int i = 0; i < msglist.Count; i++)
                {
                    // In the tester branch, neither GOODCRC nor any reply is examined; the first
                    // tester packet of the requested type ends the search.
                    if (isTestermsg)
                    {
                        if (msglist[i].msgType == msgtype && msglist[i].IsTesterMsg == isTestermsg)
                        {
                            return ret = MsgResponseFound.FOUND_OTHER;
                        }
                    }
                    else
                    {
                        // j points at the packet right after the candidate. A candidate in the
                        // last position has no follower, so it is ignored and ret keeps its
                        // earlier value.
                        int j = i + 1;
                        if (j < msglist.Count && msglist[i].msgType == msgtype)
                        {
                            // A second msgtype directly after the first, such as a retransmission,
                            // makes the loop skip this one. The next pass then judges the later
                            // copy together with its own GOODCRC and reply.
                            if (msglist[j].msgType == msgtype)
                            {
                                continue; // Find if there is another packet

                            }

                            //IDENTIFY THE ACK/NAK RESPONSE
                            if (msglist[j].msgType == MsgType.GOODCRC)
                            {
                                // Taken only when the packet after the candidate is GOODCRC; any
                                // other follower leaves ret unchanged. The reply is then read two
                                // places after the candidate: candidate at 4, GOODCRC at 5, reply
                                // read at 6.
                                j = j + 1;
                                if (j < msglist.Count)
                                {
                                    if (msglist[j].msgType == MsgType.WAIT)
                                    {
                                        // Moving i to the WAIT makes the loop's i++ resume after
                                        // it, so a retried message following the WAIT is evaluated
                                        // next. ret is not touched, so an earlier result stays
                                        // unless a later sequence replaces it.
                                        i = j;
                                    }
                                    else
                                    {
                                        // A reply other than ACCEPT, REJECT or WAIT resets any
                                        // earlier result to NORESPONSE, because only the latest
                                        // qualifying sequence counts.
                                        if (msglist[j].msgType == SelvaDex.MsgType.ACCEPT)
                                        {
                                            ret = MsgResponseFound.FOUND_ACCEPT;
                                        }
                                        else if (msglist[j].msgType == SelvaDex.MsgType.REJECT)
                                        {
                                            ret = MsgResponseFound.FOUND_REJECT;
                                        }
                                        else
                                            ret = MsgResponseFound.NORESPONSE;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : CheckMsgType_Response_FW() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Runs the secondary checks on every message in MsgList that passes the filter arguments
        /// and adds the results to secTest. Capability and Request branches are chosen by msgtype,
        /// and VDM branches by vdmCmd and vdmCmdType. The branches are independent ifs, so one
        /// message can pass through both a type branch and a VDM branch. Any exception ends the
        /// loop, and the empty catch returns without logging.
        /// </summary>
        public void Verify_SecondayMsgCheck(PDSecTest secTest, List<SelvaDex.PDMessage> MsgList, SelvaDex.MsgType msgtype, bool isTstrPkt = false,
            SOP_TYPE sopTyp = SOP_TYPE.SOP,
            SelvaDex.VDM_CMD vdmCmd = SelvaDex.VDM_CMD.VDM_UNKNOWN,
            SelvaDex.VDM_CMD_Type vdmCmdType = SelvaDex.VDM_CMD_Type.UNKNOWN)
        {
            try
            {
                //++++++++++++++[ GET THE INDEX OF PACKET LIST PER A Type]++++++++++++++++++++++++
                List<int> indxList = GetIndexofPacketlist(MsgList, msgtype, isTstrPkt, sopTyp,
                     vdmCmd,
            vdmCmdType);

                // Replaced on the first pass by the object GetMsgDetailsScopeFormat returns for
                // the current index.
                PDMessageSecChk CurrSrcPkt = new PDMessageSecChk();
                // Each match is checked on its own. A capture with three matching
                // Source_Capabilities messages adds up to three sets of children to secTest, and
                // their test names can repeat.
                for (int indx = 0; indx < indxList.Count; indx++)
                {
                    //++++++++++++++[ GET THE PACKET DETAIL FOR AN INDEX IN PACKET LIST PER A Type]++++++++++++++++++++++++
                    CurrSrcPkt = GetMsgDetailsScopeFormat(indxList[indx], MsgList);
                    //+++++++++++++++++[ SOURCE CAPABILITES CHECK ]+++++++++++++++++++++++++++++++++
                    if (msgtype == MsgType.SEND_CAP)
                        PROT_MSG_DATA_SRC_CAP_Checks(CurrSrcPkt, ref secTest);
                    //+++++++++++++++++[ SINK CAPABILITES CHECK ]+++++++++++++++++++++++++++++++++
                    if (msgtype == MsgType.SINKCAP)
                        PROT_MSG_DATA_SNK_CAP_Checks(CurrSrcPkt, ref secTest);
                    //+++++++++++++++++[ SINK REQUEST DATA CHECK ]+++++++++++++++++++++++++++++++++
                    if (msgtype == MsgType.REQUEST)
                    {
                        // GetRecentTesterPackt defaults to tester SOP packets, so a Request is
                        // checked against the latest tester SEND_CAP sent before it. The Request's
                        // Object Position then indexes that message's PDO list.
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.SEND_CAP, indxList[indx]);
                        PROT_MSG_DATA_REQ(CurrSrcPkt, msgref, ref secTest);
                    }
                    //+++++++++++++++++[ VDM DISCOVERY IDENTITY CHECK ]+++++++++++++++++++++++++++++++++
                    if (vdmCmd == VDM_CMD.VDM_DISC_ID &&
                     vdmCmdType != VDM_CMD_Type.ACK)
                    {
                        // Every Discover Identity message that is not an ACK (initiator, NAK or
                        // BUSY) gets the header checks, with INIT in the test names.
                        PROT_MSG_DATA_VDM_ID_INIT_Checks(CurrSrcPkt, ref secTest, "INIT");
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_ID &&
                      vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // The ACK routine first repeats the header checks with ACK in the names
                        // and then compares the ID Header, Cert Stat and Product VDOs with the
                        // VIF.
                        PROT_MSG_DATA_VDM_ID_ACK_Checks(CurrSrcPkt, ref secTest);
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_SVID &&
                        vdmCmdType != VDM_CMD_Type.ACK)
                    {
                        // Discover SVIDs messages that are not ACKs get only the SVID header
                        // checks, named with INIT.
                        PROT_MSG_DATA_VDM_SVID_INIT_Checks(CurrSrcPkt, ref secTest, "INIT");
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_SVID &&
                      vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // An SVID ACK gets the header checks and then a comparison of its SVIDs
                        // with the VIF SVID list.
                        PROT_MSG_DATA_VDM_SVID_ACK_Checks(CurrSrcPkt, ref secTest);
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_MODE &&
                        vdmCmdType != VDM_CMD_Type.ACK)
                    {
                        // The expected Vendor ID keeps its 0xFF00 default here, because no
                        // reference message is passed for the initiator side.
                        PROT_MSG_DATA_VDM_MODE_INIT_Checks(CurrSrcPkt, ref secTest, "INIT");
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_MODE &&
                      vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // A Discover Mode ACK is compared with the tester's latest earlier
                        // Discover Mode initiator. The Vendor ID decoded from that initiator
                        // becomes the Vendor ID the ACK must carry.
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, true);
                        PROT_MSG_DATA_VDM_MODE_ACK_Checks(CurrSrcPkt, msgref, ref secTest);
                    }
                    if (vdmCmd == VDM_CMD.VDM_ENTER_MODE)
                    {
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, true);
                        // The tester's own Discover Mode request is tried first. If there is none,
                        // the latest earlier UUT request is used. If both lookups fail, msgref
                        // stays null, and the Enter Mode routine logs an exception when it reads
                        // the reference after its data-object count check.
                        if (msgref == null) msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, false); // no tester packets are available
                        PROT_MSG_DATA_VDM_ENTER_MODE_Checks(CurrSrcPkt, ref secTest, msgref);
                    }
                    if (vdmCmd == VDM_CMD.VDM_EXIT_MODE)
                    {
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, true);
                        // Same reference search as for Enter Mode: tester Discover Mode initiator
                        // first, UUT initiator second, and the Vendor ID of the result is what
                        // Exit Mode is compared with.
                        if (msgref == null) msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, false); // no tester packets are available
                        PROT_MSG_DATA_VDM_EXIT_MODE_Checks(CurrSrcPkt, ref secTest, msgref);
                    }

                }

            }

            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adds a failing child named StrPktTypeCheck1 when the header's Number of Data Objects
        /// field is below 1, for example 0 in a message that should carry data. A count of 1 or
        /// more adds nothing. Callers pass the complete test name, such as PROT_MSG_DATA_SRC_CAP_1,
        /// not a prefix.
        /// </summary>
        private void NO_Data_ObjectsCheck(PDMessageSecChk Msgpkt, ref PDSecTest objtest, string StrPktTypeCheck1)
        {
            try
            {
                PDOElement objelm = null;

                // The count comes from the decoded header, not from PDOList.Count, so the header
                // field and the list length are never compared with each other here.
                UsbPDHelper.TryGetHeaderMsgElement(Msgpkt.Header, PDOEnum.NUM_OF_DATA_OPERATIONS, out objelm);
                if (objelm.ParamValue < 1)
                {
                    PDSecTest testres = new PDSecTest(StrPktTypeCheck1, "", TestResult.UNKNOWN);
                    testres.UpdateTestResult(TestResult.FAIL);
                    testres.UpdateTestDesc("Number of Data Objects is less than 1 ");
                    objtest.AddTest(testres);
                    return;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : No_Data_ObjectsCheck() -> ", ex);
            }
        }

        /// <summary>
        /// Checks the first PDO of a Source Capabilities message (testerMode SEND_CAP) or a Sink
        /// Capabilities message (testerMode SINKCAP). It requires a Fixed supply type. It compares
        /// the flag bits with VIF port values, checks that the reserved bits are zero, compares
        /// currents with the first VIF PDO, and requires 5 V. Test names are StrPktTypeCheck plus a
        /// suffix, and the source and sink paths sometimes give the same suffix to different
        /// checks.
        /// </summary>
        private void First_PDO_Checks(PDMessageSecChk msg, ref PDSecTest objtest, SelvaDex.MsgType testerMode, string StrPktTypeCheck)
        {
            try
            {

                List<SelvaDex.PDOData> PDOlst = msg.PDOList;

                // Stays 0, so every read below uses PDOlst[0]. An empty PDO list throws at the
                // first read, and the catch logs it before any child is added.
                int PdoIndex = 0;

                //Check the supply type of the 'First Pdo' is zero (Fixed) or not
                SelvaDex.PDOElement elemntvar = new PDOElement();
                // SupplyType 0 is Fixed, as the failure text states. Any other value fails _3, and
                // the remaining checks still run on the same PDO.
                UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.SupplyType, out elemntvar);
                // _3 is created first but is added to objtest only when it fails, so a Fixed first
                // PDO leaves no _3 entry.
                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_3", "", TestResult.UNKNOWN);
                if (elemntvar.ParamValue != 0)
                {
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First PDO in a Source Capabilities message is Not Fixed Supply");
                    objtest.AddTest(testresult);
                }
                SelvaDex.PDOElement DualRoleVendor = null;
                SelvaDex.PDOElement USBSuspnd = null;
                SelvaDex.PDOElement HigherCapbltyval = null;
                SelvaDex.PDOElement ExtpowerStatus = null;
                SelvaDex.PDOElement UsbcommCap = null;
                SelvaDex.PDOElement DRSwapSuppt = null;
                SelvaDex.PDOElement PeakCurrent = null;
                SelvaDex.PDOElement VINEEDEDCHECKPDO = null;
                SelvaDex.PDOElement MaxCurrent = null;
                SelvaDex.PDOElement OpCurrent = null;
                // The fields shared by both modes are read here. Suspend, peak current and max
                // current are read only for a source PDO, and higher capability and operational
                // current only for a sink PDO, so the fields of the other mode stay null.
                UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.DUALROLE_PWR, out DualRoleVendor);
                UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.UNCONSTRAINTPWR, out ExtpowerStatus);
                UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.UsbCommCap, out UsbcommCap);
                UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.DUALROLE_DATA, out DRSwapSuppt);
                UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.VOLTAGE, out VINEEDEDCHECKPDO);
                if (testerMode == MsgType.SEND_CAP)
                {
                    UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.USBSuspend, out USBSuspnd);
                    UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.PeakCurrentCheckPDO, out PeakCurrent);
                    UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.MAX_CURRENT, out MaxCurrent);
                }
                if (testerMode == MsgType.SINKCAP)
                {
                    UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.UsbHigherCapblity, out HigherCapbltyval);
                    UsbPDHelper.TryGetHeaderMsgElement(PDOlst[PdoIndex], PDOEnum.OPERATIONAL_CURR, out OpCurrent);
                }
                // Reused as scratch: each flag's ParamValue is cast to Status in turn so it can be
                // compared with a nullable VIF Status.
                Status nullHandling = Status.OK;
                // Every VIF value here comes from a new GetVIFComponentModel_CTS(false) call and
                // is looked up by a module enum label. No VIF reference is held between checks.
                VIF_Product_Type? VifProductType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_PRODUCT_TYPELBL_U205);
                // The Dual-Role Power bit must agree with the VIF product type. A set bit with a
                // non-DRD product fails _4, and so does a clear bit with a DRD product.
                if (DualRoleVendor.DecValue != 0)
                {

                    if (VifProductType.Value != VIF_Product_Type.DRD)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_4", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("Vendor supplied information Not Matched with UUT dual role PD device");
                        objtest.AddTest(testresult);
                    }

                }
                if (DualRoleVendor.DecValue == 0)
                {

                    if (VifProductType.Value == VIF_Product_Type.DRD)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_4", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("Vendor supplied information Not Matched with UUT dual role PD device");
                        objtest.AddTest(testresult);
                    }

                }
                if (testerMode == MsgType.SEND_CAP)
                {
                    // The source path compares the USB Suspend bit with the VIF value. A mismatch
                    // fails _5. When TryGetVIFElementStatus_New rejects the VIF value, a _5 child
                    // is added with no result set, carrying only a message to load the VIF.
                    nullHandling = (Status)USBSuspnd.ParamValue;
                    Status? VinVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SUSPEND_SRC_CAPABILITYLBL_U194);
                    if (ModuleHelper.TryGetVIFElementStatus_New(VinVal))
                    {
                        if (nullHandling != VinVal)
                        {
                            testresult = new PDSecTest(StrPktTypeCheck + "_5", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Vendor supplied information Not Matched with UUT supports USB Suspend");
                            objtest.AddTest(testresult);
                        }
                    }
                    else
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_5", "", TestResult.UNKNOWN);
                        testresult.UpdateTestDesc("VIF value for USB_Suspend_May_Be_Cleared is missing. Please load the VIF and try again");
                        objtest.AddTest(testresult);
                    }
                    // _10 is created before the peak-current loop, and both the mismatch branch
                    // and the missing-field branch below write into that same object.
                    testresult = new PDSecTest(StrPktTypeCheck + "_10", "", TestResult.UNKNOWN);
                    //+++++++++++++++++++++++++[ PD SRC CAP PDO1 (DATA ) CHECKS ]+++++++++++++++++++++++++++++++++         
                    var VifComponent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                    // With no component model, the peak and max current checks are skipped
                    // entirely and no child records that they were skipped.
                    if (VifComponent != null)
                    {
                        var sourcepdos = VifComponent.SourcePDOs;
                        int x = 0;
                        // The counter limits the check to the first entry of SourcePDOs, so later
                        // VIF PDOs are never compared with the message's first PDO.
                        foreach (var PDO in sourcepdos)
                        {
                            if (x == 0)
                            {
                                VIFElementClass vifElement = PDO.Value.GetVifElement(USB_PD_Module_C2_Enums.SRCINIT_PDO1Peak_currLBL_L151);

                                if (vifElement != null)
                                {
                                    // Peak current is compared through ParamValue against the VIF
                                    // SpecVal, while the max current check below uses DecValue.
                                    // The two checks therefore compare different forms of the
                                    // field.
                                    if (PeakCurrent.ParamValue != vifElement.SpecVal)
                                    {
                                        testresult.UpdateTestResult(TestResult.FAIL);
                                        testresult.UpdateTestDesc(StrPktTypeCheck + "_10 :First PDO in Source Cap Not Matched Vi PDO Peak Current");
                                        objtest.AddTest(testresult);
                                    }
                                }
                                else
                                {
                                    testresult.UpdateTestDesc("VIF field Source cap first PDO peak current was not updated");
                                    objtest.AddTest(testresult);
                                }
                            }
                            x++;

                        }
                    }
                    if (VifComponent != null)
                    {
                        var sourcepdos = VifComponent.SourcePDOs;
                        int i = 0;
                        foreach (var PDO in sourcepdos)
                        {
                            if (i == 0)
                            {
                                VIFElementClass vifElement = PDO.Value.GetVifElement(USB_PD_Module_C2_Enums.SRCINIT_PDO1MAX_CURRENTLBL_L147);

                                if (vifElement != null)
                                {
                                    // A max current mismatch creates a new _12 child. The
                                    // missing-VIF-field branch below instead reuses whatever
                                    // testresult currently refers to.
                                    if (MaxCurrent.DecValue != vifElement.SpecVal)
                                    {
                                        testresult = new PDSecTest(StrPktTypeCheck + "_12", "", TestResult.UNKNOWN);
                                        testresult.UpdateTestResult(TestResult.FAIL);
                                        testresult.UpdateTestDesc("First PDO in a Source Capabilities message, the Max Current is Not equal to Vi PDO Max Current");
                                        objtest.AddTest(testresult);
                                    }
                                }
                                else
                                {
                                    testresult.UpdateTestDesc("First PDO in a Source Capabilities message, the Max Current field was not updated");
                                    objtest.AddTest(testresult);
                                }
                            }
                            i++;

                        }
                    }
                    //+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
                }

                if (testerMode == MsgType.SINKCAP)
                {
                    // In the sink path, _5 compares the Higher Capability bit instead of the
                    // suspend bit, with the same missing-VIF handling.
                    nullHandling = (Status)HigherCapbltyval.ParamValue;
                    Status? Vinvalues = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SNK_INIT_HighrcapLBL_U54);
                    if (ModuleHelper.TryGetVIFElementStatus_New(Vinvalues))
                    {
                        if (nullHandling != Vinvalues)
                        {
                            testresult = new PDSecTest(StrPktTypeCheck + "_5", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Vendor supplied information Not Matched with Higher Capabilities ");
                            objtest.AddTest(testresult);
                        }
                    }
                    else
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_5", "", TestResult.UNKNOWN);
                        testresult.UpdateTestDesc("VIF value for Higher_Capability_Set is missing. Please load the VIF and try again");
                        objtest.AddTest(testresult);
                    }

                    // From here to the end of the sink branch, _11 names the operational current
                    // check. The voltage check further down uses _11 only for sources and _10 for
                    // sinks.
                    testresult = new PDSecTest(StrPktTypeCheck + "_11", "", TestResult.UNKNOWN);
                    //+++++++++++++++++++++++++[ PD SNK CAP PDO1 (DATA ) CHECKS ]+++++++++++++++++++++++++++++++++
                    var VifComponent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                    if (VifComponent != null)
                    {
                        var sinkpdos = VifComponent.SinkPDOs;
                        int x = 0;
                        foreach (var PDO in sinkpdos)
                        {
                            if (x == 0)
                            {
                                VIFElementClass vifElement = PDO.Value.GetVifElement(USB_PD_Module_C2_Enums.SNK_INIT_PEAKCURRLBL_U122);

                                if (vifElement != null)
                                {
                                    // One-sided limit: an operational current above the VIF value
                                    // for the first sink PDO fails, while an equal or lower value
                                    // passes. Example: 3000 against a VIF value of 2000 fails, and
                                    // 1500 passes.
                                    if (OpCurrent.DecValue > vifElement.SpecVal)
                                    {
                                        testresult.UpdateTestResult(TestResult.FAIL);
                                        testresult.UpdateTestDesc("First PDO in a Sink Capabilities message, the Operational Current is Not equal to Vi PDO Operational Current");
                                        objtest.AddTest(testresult);
                                    }
                                }
                                else
                                {
                                    testresult.UpdateTestDesc("First PDO in a sink Capabilities message, the OpCurrent field was not updated");
                                    objtest.AddTest(testresult);
                                }
                            }
                            x++;
                        }

                    }
                    //++++++++++++++++++++++++++++++++++++++++++++++++


                }




                // The remaining flag checks apply to both modes. Each compares one bit of the
                // first PDO with a VIF port value: Unconstrained Power as _6, USB Communications
                // Capable as _7, Dual-Role Data as _8. Each adds a description-only child when the
                // VIF value is missing.
                nullHandling = (Status)ExtpowerStatus.ParamValue;
                Status? ExternalpowerValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_UNCONSTRAINED_POWERLBL_U191);
                if (ModuleHelper.TryGetVIFElementStatus_New(ExternalpowerValue))
                {
                    if (nullHandling != ExternalpowerValue)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_6", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("Vendor supplied information Not Matched with UUT is Externally Powered");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    testresult = new PDSecTest(StrPktTypeCheck + "_6", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Unconstrained_Power is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                // Like the other flag checks, this one fails only on a definite mismatch with a
                // VIF value that is present.
                nullHandling = (Status)UsbcommCap.ParamValue;
                Status? USBpower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_USBCOMM_CAPABLELBL_U192);
                if (ModuleHelper.TryGetVIFElementStatus_New(USBpower))
                {
                    if (nullHandling != USBpower)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_7", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("Vendor supplied information Not Matched with UUT is USB Communications capable");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    testresult = new PDSecTest(StrPktTypeCheck + "_7", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for USB_COMMS_CAPABLE is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                // Compared against the VIF value for DR swap to DFP support, which is read from
                // the port element set like the flags above.
                nullHandling = (Status)DRSwapSuppt.ParamValue;
                Status? FRPower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DRD_DFP_TO_UFPLBL_U44);
                if (ModuleHelper.TryGetVIFElementStatus_New(FRPower))
                {
                    if (nullHandling != FRPower)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("Vendor supplied information Not Matched with UUT is Type-C and performs DR_Swap");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    testresult = new PDSecTest(StrPktTypeCheck + "_8", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for DR_Swap_To_DFP_Supported is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }



                // In a source PDO, any set bit under the B24_22 mask fails _9.
                if ((PDOlst[PdoIndex].PdoRawData & PDOConst.B24_22) != 0 && testerMode == MsgType.SEND_CAP)
                {
                    testresult = new PDSecTest(StrPktTypeCheck + "_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First PDO in Source Cap bits B24:B22 are not set to 0");
                    objtest.AddTest(testresult);

                }
                // A sink PDO is masked with B24_20 instead, and any set bit in that range fails _9
                // as well.
                if ((PDOlst[PdoIndex].PdoRawData & PDOConst.B24_20) != 0 && testerMode == MsgType.SINKCAP)
                {
                    testresult = new PDSecTest(StrPktTypeCheck + "_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First PDO in Sink Cap bits B24:B20 are not set to 0");
                    objtest.AddTest(testresult);

                }

                // The voltage field must decode to 5. The first testresult created here is
                // replaced in both mode branches, so sources record _11, sinks record _10, and any
                // other testerMode records nothing.
                if (VINEEDEDCHECKPDO.DecValue != 5)
                {
                    testresult = new PDSecTest(StrPktTypeCheck + "_11", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    if (testerMode == MsgType.SEND_CAP)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_11", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First PDO in a Source Capabilities message, the voltage  bits B19:B10 is Not 5V");
                        objtest.AddTest(testresult);
                    }

                    else if (testerMode == MsgType.SINKCAP)
                    {
                        testresult = new PDSecTest(StrPktTypeCheck + "_10", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First PDO in a Sink Capabilities message, the voltage  bits B19:B10 is Not 5V");
                        objtest.AddTest(testresult);
                    }


                }







            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : First_PDO_Checks() -> ", ex);
            }
        }

        // The below function will cover the below Fixed, Variable, Battery checks
        private void PDO_FS_BS_Checks(PDMessageSecChk msg, ref PDSecTest objtest, SelvaDex.MsgType ControllerMode, string StrPktTypeCheck)
        {
            // Checks every PDO of a capabilities message in three passes. The first pass fails any
            // PDO whose bits 31:30 are 3. The second pass works by supply type (0 Fixed, 1
            // Battery, 2 Variable, as the failure texts name them): voltages must rise within each
            // type, Fixed PDOs after the first must have zero reserved bits, and voltages and
            // currents must match the VIF PDO at the same position. The third pass flags
            // neighbouring PDOs of one type with equal voltages.
            try
            {


                //---------------[ B31:30 CHECKS -THIS CODE IS WORKING ON PDO BITS DIRECTLY , NOT ON ELEMENT]------
                // This check is applicable for SOURCE_CAP and SINK_CAPABILITIES Messages
                for (int PdoIndex = 0; PdoIndex < msg.PDOList.Count; PdoIndex++)
                {
                    // Masking with B31_30 and shifting right by 30 leaves the top two bits as a
                    // value from 0 to 3, and only 3 fails. Example: raw 0xC0000000 gives 3 and
                    // fails, while raw 0x8000012C gives 2 and passes.
                    if ((msg.PDOList[PdoIndex].PdoRawData & PDOConst.B31_30) >> 30 == 0x3)
                    {
                        // The _13 object made first is replaced in both mode branches. Only the
                        // replacement is added: _13 for a source, _12 for a sink.
                        PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_13", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        if (ControllerMode == MsgType.SEND_CAP)
                        {
                            testresult = new PDSecTest(StrPktTypeCheck + "_13", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Capabilities message has a value in B31:B30 has 0x3");
                            objtest.AddTest(testresult);
                        }

                        else if (ControllerMode == MsgType.SINKCAP)
                        {
                            testresult = new PDSecTest(StrPktTypeCheck + "_12", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Capabilities message has a value in B31:B30 has 0x3");
                            objtest.AddTest(testresult);
                        }

                    }
                }
                //-----------------------------------------------------------

                Boolean IsFirst_PDO_in_FIXED = true;
                Boolean IsFirst_PDO_in_BATTERY = true;
                Boolean Iss_First_PDO_in_VARI = true;
                // For each supply type, Current_* holds the last voltage seen of that type and
                // Previous_* holds the PDO being examined. A drop from Current to Previous is a
                // sequence failure, and the IsFirst flags stop the first PDO of each type from
                // being compared with 0.
                double Previous_Fixed_PDO_voltage = 0;
                double Current_Fixed_PDO_voltage = 0;
                double Previous_Battry_PDO_voltage = 0;
                double Current_Battery_PDO_voltage = 0;
                double Previous_Variabl_PDO_voltage = 0;
                double Current_Variabl_PDO_voltage = 0;

                // Declared outside the loop, so each iteration's out calls overwrite the values
                // left by the previous PDO.
                SelvaDex.PDOElement PDO_VOLTAGE = null;
                SelvaDex.PDOElement PDO_PEAK_CURRENT = null;
                SelvaDex.PDOElement PDO_MAX_CURRENT = null;
                SelvaDex.PDOElement PDO_OP_CURRENT = null;
                SelvaDex.PDOElement PDO_MAX_VOLTAGE = null;
                SelvaDex.PDOElement PDO_MIN_VOLTAGE = null;



                for (int PichblsPDOIndx = 0; PichblsPDOIndx < msg.PDOList.Count; PichblsPDOIndx++)
                {

                    // Voltage is read for every PDO but is used only by the Fixed branch. Battery
                    // and Variable PDOs are ordered by MIN_VOLTAGE instead.
                    UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.VOLTAGE, out PDO_VOLTAGE);
                    if (ControllerMode == MsgType.SINKCAP)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.OPERATIONAL_CURR, out PDO_OP_CURRENT);
                    }

                    if (ControllerMode == MsgType.SEND_CAP)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MAX_CURRENT, out PDO_MAX_CURRENT);
                    }

                    // A supply type other than 0, 1 or 2 matches none of the branches below, so
                    // that PDO gets only the B31:30 check from the first pass.
                    SelvaDex.PDOElement elemntvar = new PDOElement();
                    UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.SupplyType, out elemntvar);

                    if (elemntvar.ParamValue == 0)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.PeakCurrentCheckPDO, out PDO_PEAK_CURRENT);

                        // The first Fixed PDO only provides the starting value; the ordering,
                        // reserved-bit and VIF voltage checks begin with the second one. Example:
                        // Fixed voltages 5, 9, 15 pass, while 5, 15, 9 fails at the third PDO
                        // because 15 > 9.
                        if (IsFirst_PDO_in_FIXED)
                            Current_Fixed_PDO_voltage = PDO_VOLTAGE.DecValue;
                        else
                        {
                            Previous_Fixed_PDO_voltage = PDO_VOLTAGE.DecValue;
                            if (Current_Fixed_PDO_voltage > Previous_Fixed_PDO_voltage)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                if (ControllerMode == MsgType.SEND_CAP)
                                {
                                    testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Fixed PDOs is Not in increasing voltage sequence");
                                    objtest.AddTest(testresult);
                                }

                                if (ControllerMode == MsgType.SINKCAP)
                                {
                                    testresult = new PDSecTest(StrPktTypeCheck + "_13", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Fixed PDOs is Not in increasing voltage sequence");
                                    objtest.AddTest(testresult);
                                }
                            }

                            //+++++++++++++++++++++++++++++++++++++++++++++++++
                            if ((msg.PDOList[PichblsPDOIndx].PdoRawData & PDOConst.B29_22) != 0 && ControllerMode == MsgType.SEND_CAP)
                            {
                                // Only the first Fixed PDO may carry flag bits, as the failure
                                // texts state. Any later Fixed source PDO with a bit set under
                                // B29_22 fails _15, and a sink PDO with a bit set under B29_20
                                // fails _14.
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_15", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Source: Other than the first, bits B29:B22 are Not set to 0");
                                objtest.AddTest(testresult);
                            }

                            if ((msg.PDOList[PichblsPDOIndx].PdoRawData & PDOConst.B29_20) != 0 && ControllerMode == MsgType.SINKCAP)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Sink: Other than the first, bits B29:B20 are Not set to 0");
                                objtest.AddTest(testresult);
                            }
                            //+++++++++++++++++++++++++++++++++++++++++++++++++

                            if (ControllerMode == MsgType.SEND_CAP)
                            {
                                // VIF PDOs are matched by position: the PDO at message position n
                                // is compared with ListSourcePDO[n], or with ListSinkPDO[n] for a
                                // sink. The VIF must therefore list the PDOs in the same order as
                                // the message.
                                if (PDO_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].Voltage.DecValue)
                                {
                                    PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_17", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Source voltage is not equal to vendor file");
                                    objtest.AddTest(testresult);
                                }
                            }

                            if (ControllerMode == MsgType.SINKCAP)
                            {
                                if (PDO_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].Voltage.DecValue)
                                {
                                    PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_15", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Sink voltage is Not equal to vendor file");
                                    objtest.AddTest(testresult);
                                }
                            }
                        }

                        // Updated after every Fixed PDO, so the next Fixed PDO is compared with
                        // this one even when Battery or Variable PDOs come between them.
                        IsFirst_PDO_in_FIXED = false;
                        Current_Fixed_PDO_voltage = PDO_VOLTAGE.DecValue;

                        if (ControllerMode == MsgType.SEND_CAP)
                        {
                            // Peak current is compared as text: the message's DecValue formatted
                            // with ToString against the VIF's DecStrValue. Both sides must
                            // therefore format the number the same way to match.
                            if (PDO_PEAK_CURRENT.DecValue.ToString() != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].PeakCurrent.DecStrValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_16", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Fixed PDO in Source Cap Not Matched Vi PDO Peak Current");
                                objtest.AddTest(testresult);
                            }

                            // A source's max current must equal the VIF value exactly, unlike the
                            // sink path, which only applies an upper bound.
                            if (PDO_MAX_CURRENT.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MaxCurrent.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_18", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Source Current is not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                        }

                        if (ControllerMode == MsgType.SINKCAP)
                        {
                            // For a sink, an operational current above the VIF value at the same
                            // position fails _16, and an equal or lower value passes.
                            if (PDO_OP_CURRENT.DecValue > ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].OpCurrent.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_16", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Sink Current is Exceeded the value declared in vendor file");
                                objtest.AddTest(testresult);
                            }
                        }
                        //+++++++++++++++++++++++++++++++++++++++++++++++++
                    }


                    // Battery PDOs are ordered by minimum voltage. Their maximum voltage, minimum
                    // voltage and current are compared with the VIF PDO at the same position.
                    // Source checks use PDO_MAX_CURRENT and sink checks use PDO_OP_CURRENT, both
                    // read at the top of this iteration.
                    if (elemntvar.ParamValue == 1)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MAX_VOLTAGE, out PDO_MAX_VOLTAGE);
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MIN_VOLTAGE, out PDO_MIN_VOLTAGE);

                        if (IsFirst_PDO_in_BATTERY)
                            Current_Battery_PDO_voltage = PDO_MIN_VOLTAGE.DecValue;
                        else
                        {
                            // Example: Battery minimum voltages 9 then 5 fail _14 for a source or
                            // _13 for a sink at the second Battery PDO.
                            Previous_Battry_PDO_voltage = PDO_MIN_VOLTAGE.DecValue;
                            if (Current_Battery_PDO_voltage > Previous_Battry_PDO_voltage)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                if (ControllerMode == MsgType.SEND_CAP)
                                {
                                    testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Battery PDOs is Not in increasing voltage sequence");
                                    objtest.AddTest(testresult);
                                }

                                if (ControllerMode == MsgType.SINKCAP)
                                {
                                    testresult = new PDSecTest(StrPktTypeCheck + "_13", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Battery PDOs is Not in increasing voltage sequence");
                                    objtest.AddTest(testresult);
                                }
                            }
                        }



                        IsFirst_PDO_in_BATTERY = false;
                        Current_Battery_PDO_voltage = PDO_MIN_VOLTAGE.DecValue;

                        if (ControllerMode == MsgType.SEND_CAP)
                        {
                            // Source Battery checks are numbered _22 to _24, so they do not
                            // collide with the Variable suffixes _19 to _21 used further down.
                            if (PDO_MAX_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MaxVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_22", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Battery Max-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_MIN_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MinVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_23", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Battery Min-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_MAX_CURRENT.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MaxCurrent.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_24", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Battry Max-Current is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                        }

                        // Sink Battery checks use _20 to _22, which follow the sink Variable
                        // checks _17 to _19.
                        if (ControllerMode == MsgType.SINKCAP)
                        {
                            if (PDO_MAX_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].MaxVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_20", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Battery Max-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_MIN_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].MinVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_21", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Battery Min-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_OP_CURRENT.DecValue > ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].OpCurrent.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_22", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Battry opeational-Current is exceeded to vendor file");
                                objtest.AddTest(testresult);
                            }
                        }
                    }



                    // Variable PDOs follow the same pattern as Battery PDOs, with their own first
                    // flag and ordering values. Source failures are numbered _19 to _21 and sink
                    // failures _17 to _19.
                    if (elemntvar.ParamValue == 2)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MAX_VOLTAGE, out PDO_MAX_VOLTAGE);
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MIN_VOLTAGE, out PDO_MIN_VOLTAGE);

                        if (Iss_First_PDO_in_VARI)
                            Current_Variabl_PDO_voltage = PDO_MIN_VOLTAGE.DecValue;
                        else
                        {
                            // Only the minimum voltage decides the order, so 5 to 12 followed by 5
                            // to 20 passes and 9 to 12 followed by 5 to 20 fails.
                            Previous_Variabl_PDO_voltage = PDO_MIN_VOLTAGE.DecValue;
                            if (Current_Variabl_PDO_voltage > Previous_Variabl_PDO_voltage)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                if (ControllerMode == MsgType.SEND_CAP)
                                {
                                    testresult = new PDSecTest(StrPktTypeCheck + "_14", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Variable PDOs is Not in increasing voltage sequence");
                                    objtest.AddTest(testresult);
                                }
                                if (ControllerMode == MsgType.SINKCAP)
                                {
                                    testresult = new PDSecTest(StrPktTypeCheck + "_13", "", TestResult.UNKNOWN);
                                    testresult.UpdateTestResult(TestResult.FAIL);
                                    testresult.UpdateTestDesc("Variable PDOs is Not in increasing voltage sequence");
                                    objtest.AddTest(testresult);
                                }

                            }
                        }
                        // Cleared after the first Variable PDO, so every later Variable PDO is
                        // compared with the one before it of the same type.
                        Iss_First_PDO_in_VARI = false;
                        Current_Variabl_PDO_voltage = PDO_MIN_VOLTAGE.DecValue;

                        if (ControllerMode == MsgType.SEND_CAP)
                        {
                            if (PDO_MAX_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MaxVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_19", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Variable Max-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_MIN_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MinVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_20", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Variable Min-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_MAX_CURRENT.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[PichblsPDOIndx].MaxCurrent.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_21", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Variable Current is not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                        }

                        if (ControllerMode == MsgType.SINKCAP)
                        {
                            if (PDO_MAX_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].MaxVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_17", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Variable Max-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            if (PDO_MIN_VOLTAGE.DecValue != ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].MinVoltage.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_18", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Variable Min-voltage is Not equal to vendor file");
                                objtest.AddTest(testresult);
                            }
                            // A sink's Variable operational current is only checked against an
                            // upper bound, like the Fixed and Battery sink checks.
                            if (PDO_OP_CURRENT.DecValue > ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[PichblsPDOIndx].OpCurrent.DecValue)
                            {
                                PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_19", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("The Variable opeational-Current is exceeded vendor file");
                                objtest.AddTest(testresult);
                            }
                        }
                    }
                }

                // The third pass looks for duplicates: each PDO is compared with the previous PDO
                // of the same supply type. First_Variable_P and First_Battry_P hold the previous
                // maximum voltage, and the Second_* variables hold the current one.
                double First_Variable_P, Second_Variable_P, First_Battry_P, Second_Battry_P;
                First_Variable_P = 0;
                Second_Variable_P = 0;
                First_Battry_P = 0;
                Second_Battry_P = 0;
                // Resetting to 0 makes the first Fixed PDO of this pass compare against 0, so it
                // is not flagged unless its voltage decodes to 0.
                Current_Fixed_PDO_voltage = 0;

                //+++++++++++++++++++[ CHECK FOR SAME VOLTAGE RANGE]+++++++++++++++++++++++++++++++++
                for (int PichblsPDOIndx = 0; PichblsPDOIndx < msg.PDOList.Count; PichblsPDOIndx++)
                {

                    SelvaDex.PDOElement elemntvar = null;
                    SelvaDex.PDOElement secndElmt = null;
                    
                    SelvaDex.PDOElement PDO_SPLY_TYPE = new PDOElement();
                    UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.SupplyType, out PDO_SPLY_TYPE);

                    // For Fixed PDOs, equal voltage alone is a duplicate. Example: 5, 9, 9 fails
                    // at the third PDO with _25 for a source or _23 for a sink.
                    if (PDO_SPLY_TYPE.ParamValue == 0)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.VOLTAGE, out elemntvar);
                        
                        Previous_Fixed_PDO_voltage = elemntvar.DecValue;
                        if (Current_Fixed_PDO_voltage == Previous_Fixed_PDO_voltage)
                        {
                            PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_25", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);

                            if (ControllerMode == MsgType.SEND_CAP)
                            {
                                testresult = new PDSecTest(StrPktTypeCheck + "_25", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Fixed PDO's have Same voltage ");
                            }
                            if (ControllerMode == MsgType.SINKCAP)
                            {
                                testresult = new PDSecTest(StrPktTypeCheck + "_23", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Fixed PDO's have Same voltage ");
                            }

                            // Added after the mode branches, so a result is recorded even when
                            // neither branch replaced the _25 object.
                            objtest.AddTest(testresult);
                        }
                        Current_Fixed_PDO_voltage = elemntvar.DecValue;
                    }

                    if (PDO_SPLY_TYPE.ParamValue == 2)
                    {

                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MIN_VOLTAGE, out elemntvar);
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MAX_VOLTAGE, out secndElmt);
                        Previous_Variabl_PDO_voltage = elemntvar.DecValue;
                        Second_Variable_P = secndElmt.DecValue;
                        // Both bounds must repeat before two Variable PDOs count as duplicates.
                        // Example: 5 to 12 followed by 5 to 12 fails, with _26 for a source or _24
                        // for a sink, while 5 to 12 followed by 5 to 20 passes.
                        if (Current_Variabl_PDO_voltage == Previous_Variabl_PDO_voltage && First_Variable_P == Second_Variable_P)
                        {
                            PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_25", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);

                            if (ControllerMode == MsgType.SEND_CAP)
                            {
                                testresult = new PDSecTest(StrPktTypeCheck + "_26", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Variable PDO's have Same voltage ");
                            }

                            if (ControllerMode == MsgType.SINKCAP)
                            {
                                testresult = new PDSecTest(StrPktTypeCheck + "_24", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Variable PDO's have Same voltage ");
                            }


                            objtest.AddTest(testresult);
                        }
                        First_Variable_P = secndElmt.DecValue;
                        Current_Variabl_PDO_voltage = elemntvar.DecValue;

                    }

                    if (PDO_SPLY_TYPE.ParamValue == 1)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MIN_VOLTAGE, out elemntvar);
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PichblsPDOIndx], PDOEnum.MAX_VOLTAGE, out secndElmt);
                        Previous_Battry_PDO_voltage = elemntvar.DecValue;
                        Second_Battry_P = secndElmt.DecValue;
                        // Battery duplicates also need both the minimum and the maximum to repeat;
                        // they fail _27 for a source or _25 for a sink.
                        if (Current_Battery_PDO_voltage == Previous_Battry_PDO_voltage && First_Battry_P == Second_Battry_P)
                        {
                            PDSecTest testresult = new PDSecTest(StrPktTypeCheck + "_25", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);

                            if (ControllerMode == MsgType.SEND_CAP)
                            {
                                testresult = new PDSecTest(StrPktTypeCheck + "_27", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Battery PDO's have Same voltage ");
                            }

                            if (ControllerMode == MsgType.SINKCAP)
                            {
                                testresult = new PDSecTest(StrPktTypeCheck + "_25", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc("Battery PDO's have Same voltage ");
                            }


                            objtest.AddTest(testresult);
                        }
                        First_Battry_P = secndElmt.DecValue;
                        Current_Variabl_PDO_voltage = elemntvar.DecValue;

                    }



                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PDO_FS_BS_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Entry point for one Source Capabilities message. It runs the data-object count check,
        /// the first-PDO checks and the all-PDO checks in that order. Each call catches its own
        /// exceptions, so a failure inside one still lets the next one run.
        /// </summary>
        public void PROT_MSG_DATA_SRC_CAP_Checks(PDMessageSecChk msg, ref PDSecTest objtest)
        {
            try
            {
                // The count check receives the complete name ending in _1. The other two routines
                // receive the prefix and append their own suffixes, from _3 upward.
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_SRC_CAP_1");
                First_PDO_Checks(msg, ref objtest, SelvaDex.MsgType.SEND_CAP, "PROT_MSG_DATA_SRC_CAP");

                PDO_FS_BS_Checks(msg, ref objtest, SelvaDex.MsgType.SEND_CAP, "PROT_MSG_DATA_SRC_CAP");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_SRC_CAP_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Sink counterpart of the source entry point. Passing SINKCAP switches the helpers to the
        /// sink fields, masks and test suffixes.
        /// </summary>
        public void PROT_MSG_DATA_SNK_CAP_Checks(PDMessageSecChk msg, ref PDSecTest objtest)
        {
            try
            {
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_SNK_CAP_1");
                First_PDO_Checks(msg, ref objtest, SelvaDex.MsgType.SINKCAP, "PROT_MSG_DATA_SNK_CAP");
                PDO_FS_BS_Checks(msg, ref objtest, SelvaDex.MsgType.SINKCAP, "PROT_MSG_DATA_SNK_CAP");


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_SNK_CAP_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Checks a Request against msgSrcCap, the Source Capabilities message it answers. The
        /// header must show exactly one data object and message type 2. The request data object
        /// must have a nonzero Object Position, USB communications and No USB Suspend bits that
        /// match the VIF, and zero B31 and B23:20. The source PDO that the Object Position selects
        /// then sets current or power limits according to its supply type and the GiveBack flag.
        /// </summary>
        private void PROT_MSG_DATA_REQ(PDMessageSecChk msg, PDMessageSecChk msgSrcCap, ref PDSecTest objtest)
        {
            try
            {
                SelvaDex.PDOElement numDataObj = null;
                SelvaDex.PDOElement sMessageType = null;
                UsbPDHelper.TryGetHeaderMsgElement(msg.Header, PDOEnum.NUM_OF_DATA_OPERATIONS, out numDataObj);
                UsbPDHelper.TryGetHeaderMsgElement(msg.Header, PDOEnum.Message_Type, out sMessageType);
                // Any count other than 1 fails _1, including a Request that carries extra objects.
                if (numDataObj.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_1", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("Number of Data Objects is not equal to 1 ");
                    objtest.AddTest(testresult);
                }
                // Bits 3:0 of the message header must be 0010, as the failure text states; any
                // other value fails _2.
                if (sMessageType.ParamValue != 2)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_2", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("Message type represented by the value in bits 3:0 of the Message Header is not 0010");
                    objtest.AddTest(testresult);
                }

                SelvaDex.PDOElement GiveBackFlag = null;
                PowerSupplyType sourceType = PowerSupplyType.INVALID;

                SelvaDex.PDOElement Max_OPER_CURR = null,
                    MaxOperatingCurrent = null,
                    MIN_OPER_CURR = null,
                    opertnalcurr_power = null,
                    MaxOperatingPower = null,
                    ObjectPosition = null,
                    UsbCommCapable = null,
                    NoUsbSuspendVal = null;


                // Every field is looked up in the request's PDO list, so both the current fields
                // and the power fields are read. Which of them matter is decided later by the
                // supply type of the referenced source PDO.
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.OPERATIONAL_CURR, out Max_OPER_CURR);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.MAX_CURRENT, out MaxOperatingCurrent);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.ObjPosisn, out ObjectPosition);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.MIN_OPERCURR, out MIN_OPER_CURR);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.POWERVALUE_IF, out opertnalcurr_power);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.MAX_OPER_POWER, out MaxOperatingPower);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.GIVEBACK_FLAG, out GiveBackFlag);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.UsbCommCap, out UsbCommCapable);
                UsbPDHelper.TryGetPayloadMsgElement(msg.PDOList, PDOEnum.NoUsbSuspend, out NoUsbSuspendVal);

                // Stays 0, because the request data object is the first entry in the PDO list.
                int iPtr = 0;

                //Object Position represented by B30:28 shall not be 000b.

                if (ObjectPosition.ParamValue == 0)
                {

                    // Object Position 0 fails _4 here. The limit checks below still run, with the
                    // position computed from that 0.
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_4", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("Object Position represented by B30:28 is 000b");
                    objtest.AddTest(testresult);


                }

                Status? usbCommCapVal = (Status)UsbCommCapable.ParamValue;
                Status? USBCommVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_USBCOMM_CAPABLELBL_U192);
                // The test object is created first and added only on a mismatch or when the VIF
                // value is missing; a match leaves no _6 child.
                PDSecTest usbCommTest = new PDSecTest("PROT_MSG_DATA_REQ_6", "", TestResult.UNKNOWN);
                if (ModuleHelper.TryGetVIFElementStatus_New(USBCommVal))
                {
                    if (usbCommCapVal != USBCommVal)
                    {
                        usbCommTest.UpdateTestResult(TestResult.FAIL);
                        usbCommTest.UpdateTestDesc("B25,the USB Communications capable bit, does not match the statement provided by the Vendor");
                        objtest.AddTest(usbCommTest);
                    }
                }
                else
                {
                    usbCommTest.UpdateTestDesc("VIF value for USB_Comms_Capable is missing. Please load the VIF and try again");
                    objtest.AddTest(usbCommTest);
                }

                Status noUsbSuspend = (Status)NoUsbSuspendVal.ParamValue;
                Status? VINVal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SNK_INIT_USBCOMM_CAPBLELBL_U77);
                // Same pattern as _6: a definite mismatch fails _7, and a missing VIF value adds a
                // description-only child.
                PDSecTest suspendTest = new PDSecTest("PROT_MSG_DATA_REQ_7", "", TestResult.UNKNOWN);
                if (ModuleHelper.TryGetVIFElementStatus_New(VINVal))
                {
                    if (noUsbSuspend != VINVal)
                    {
                        suspendTest.UpdateTestResult(TestResult.FAIL);
                        suspendTest.UpdateTestDesc("B24,the No USB Suspend bit, does not match the statement provided by the Vendor");
                        objtest.AddTest(suspendTest);
                    }
                }
                else
                {
                    suspendTest.UpdateTestDesc("VIF value for No_USB_Suspend_May_Be_Set is missing. Please load the VIF and try again");
                    objtest.AddTest(suspendTest);
                }

                // B31 of the request data object must be zero; any set value there fails _3.
                if ((msg.PDOList[iPtr].PdoRawData & PDOConst.B31) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_3", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("B31 of the Request Data Object is not set to 0");
                    objtest.AddTest(testresult);
                }

                // Any bit set under B23_20 fails _8.
                if ((msg.PDOList[iPtr].PdoRawData & PDOConst.B23_20) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_8", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("B23:20 are not set to 0");
                    objtest.AddTest(testresult);

                }

                // Below Test steps only applicable if the value in B30:28 is Object Position of the Operating PDO
                SelvaDex.PDOElement SupplyType = null;
                SelvaDex.PDOElement SrcMaxCurrent = null;
                SelvaDex.PDOElement SrcMaxPower = null;

                // Object Position counts from 1: position 3 selects msgSrcCap.PDOList[2]. A
                // position beyond the offered PDOs fails _5 and leaves sourceType INVALID, so none
                // of the limit checks below run.
                int iSrcPdo = (int)ObjectPosition.ParamValue - 1;
                List<SelvaDex.PDOData> srcList = null;
                PDSecTest testresult2 = new PDSecTest("PROT_MSG_DATA_REQ_5", "", TestResult.UNKNOWN);

                if (iSrcPdo < msgSrcCap.PDOList.Count)
                {
                    // Wrapping the referenced PDO in a one-element list makes the payload lookups
                    // read fields from that PDO only.
                    srcList = new List<PDOData>() { msgSrcCap.PDOList[iSrcPdo] };
                    UsbPDHelper.TryGetPayloadMsgElement(srcList, PDOEnum.SupplyType, out SupplyType);
                    UsbPDHelper.TryGetPayloadMsgElement(srcList, PDOEnum.MAX_CURRENT, out SrcMaxCurrent);
                    UsbPDHelper.TryGetPayloadMsgElement(srcList, PDOEnum.MAX_OPER_POWER, out SrcMaxPower);
                    // The mapped supply type picks the branch: Fixed and Variable use the current
                    // fields, and Battery uses the power fields.
                    sourceType = UsbPDHelper.GetSupplyType(SupplyType.ParamValue);
                }
                else
                {

                    testresult2.UpdateTestResult(TestResult.FAIL);
                    testresult2.UpdateTestDesc("Object Position represented by B30:28 is greater than the number of PDO's offered in the Source capabilities message");
                    objtest.AddTest(testresult2);

                }
                if (sourceType == PowerSupplyType.Fixed_Supply || sourceType == PowerSupplyType.Variable_Supply)
                {


                    // GiveBack clear: an operating current above the source max current fails _9,
                    // a source max current above the requested maximum fails _10, and an operating
                    // current above the requested maximum fails _11. Example: source 3000,
                    // operating 2000, maximum 3000 passes; with a maximum of 2500, it fails _10.
                    if (GiveBackFlag.ParamValue == 0)
                    {
                        if (Max_OPER_CURR.ParamValue > SrcMaxCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_9", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Operating current exceeds the current offered by the referencd PDO");
                            objtest.AddTest(testresult);
                        }
                        if (SrcMaxCurrent.ParamValue > MaxOperatingCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_10", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Maximum Operating Current represented by B9:0 does not exceed the current offered by referenced PDO");
                            objtest.AddTest(testresult);
                        }
                        if (Max_OPER_CURR.ParamValue > MaxOperatingCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_11", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Operating Current represented by B19:10 exceeds the maximum Operating Current represented by B9:0");
                            objtest.AddTest(testresult);
                        }

                    }
                    else
                    {
                        // GiveBack set: MIN_OPER_CURR takes the place of the maximum. An operating
                        // current above the source current fails _12, and a minimum above the
                        // source current or above the operating current fails _13 or _14.
                        if (Max_OPER_CURR.ParamValue > SrcMaxCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_12", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Operating current exceeds the current offered by the referencd PDO");
                            objtest.AddTest(testresult);
                        }
                        if (MIN_OPER_CURR.ParamValue > SrcMaxCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_13", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Minimum Operating Current represented by B9:0 exceeds the current offered by referenced PDO");
                            objtest.AddTest(testresult);
                        }
                        if (MIN_OPER_CURR.ParamValue > Max_OPER_CURR.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_14", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Minimum Operating Current represented by B9:0 exceeds the Operating Current represented by B19:10");
                            objtest.AddTest(testresult);
                        }

                    }
                }
                else if (sourceType == PowerSupplyType.Battery)
                {
                    // Battery source with GiveBack clear: the same three comparisons are made with
                    // the power fields, POWERVALUE_IF and MAX_OPER_POWER from the request and
                    // MAX_OPER_POWER from the source PDO, failing _15 to _17.
                    if (GiveBackFlag.ParamValue == 0)
                    {
                        if (opertnalcurr_power.ParamValue > SrcMaxCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_15", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Operating Power exceeds the current offered by the referencd PDO");
                            objtest.AddTest(testresult);
                        }
                        if (SrcMaxPower.ParamValue > MaxOperatingPower.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_16", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Maximum Operating Current represented by B9:0 does not exceed the power offered by referenced PDO");
                            objtest.AddTest(testresult);
                        }
                        if (opertnalcurr_power.ParamValue > MaxOperatingPower.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_17", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Operating Current represented by B19:10 exceeds the maximum Operating Power represented by B9:0");
                            objtest.AddTest(testresult);
                        }

                    }
                    else
                    {
                        if (opertnalcurr_power.ParamValue > SrcMaxCurrent.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_18", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Operating Power exceeds the current offered by the referencd PDO");
                            objtest.AddTest(testresult);
                        }
                        // With GiveBack set, the request's MAX_OPER_POWER field is treated as the
                        // minimum power. A value above the source power fails _19, and a value
                        // above the operating power fails _20.
                        if (MaxOperatingPower.ParamValue > SrcMaxPower.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_19", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Minimum Operating Current represented by B9:0 exceeds the power offered by referenced PDO");
                            objtest.AddTest(testresult);
                        }
                        if (MaxOperatingPower.ParamValue > opertnalcurr_power.ParamValue)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_REQ_20", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("Minimum Operating Current represented by B9:0 exceeds the Operating Power represented by B19:10");
                            objtest.AddTest(testresult);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_REQ() -> ", ex);
            }
        }

        /// <summary>
        /// Returns the latest message before PresentPktIndex that matches the type, the VDM fields,
        /// the tester flag and the SOP, converted by GetMsgDetailsScopeFormat. The defaults search
        /// tester packets on SOP. Callers treat a null result as the cue to retry with the UUT's
        /// packets.
        /// </summary>
        private PDMessageSecChk GetRecentTesterPackt(List<SelvaDex.PDMessage> msglist,
            SelvaDex.MsgType msgtyp, int PresentPktIndex,
            SelvaDex.VDM_CMD vdm = VDM_CMD.VDM_UNKNOWN,
            SelvaDex.VDM_CMD_Type vdmctype = VDM_CMD_Type.UNKNOWN,
        bool IsTesterPck = true,
        SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            PDMessageSecChk msgtest = null;
            try
            {
                List<int> IndxList = GetIndexofPacketlist(msglist, msgtyp, IsTesterPck, sopType, vdm, vdmctype);
                // When nothing matches at all, the method returns null at once without building an
                // object.
                if (IndxList.Count <= 0) return msgtest;
                List<int> fndTesterSrcIndxLst = new List<int>();
                for (int j = 0; j < IndxList.Count; j++)
                {
                    if (IndxList[j] < PresentPktIndex)
                    {
                        fndTesterSrcIndxLst.Add(IndxList[j]);
                    }

                }
                // IndxList is ascending, so the earlier matches are its first entries and position
                // count minus 1 is the latest of them. Example: matches 2, 5, 9 with
                // PresentPktIndex 7 give earlier matches {2, 5}, so ListCnt is 1 and IndxList[1]
                // is 5. When every match comes after the present packet, ListCnt is -1, the
                // indexer throws, the catch logs it and null is returned.
                int ListCnt = fndTesterSrcIndxLst.Count() - 1;
                msgtest = GetMsgDetailsScopeFormat(IndxList[ListCnt], msglist);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : GetSourcePacktDetails() -> ", ex);
            }
            return msgtest;
        }
        /// <summary>
        /// Checks the VDM header, the first VDO, of a Discover Identity message. It requires at
        /// least one data object, a Vendor ID field of 0xFF00, the structured VDM bit set to 1, a
        /// version field of 0, and zero reserved bits B12:11, B10:8 and B5. The command type bits
        /// must agree with NAK or BUSY, and the command must be 1. The response argument goes into
        /// every test name, which keeps the INIT and ACK results apart.
        /// </summary>
        public void PROT_MSG_DATA_VDM_ID_INIT_Checks(PDMessageSecChk msg, ref PDSecTest objtest, string response)
        {
            try
            {
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_VDM_ID_" + response + "_1");

                int i = 0;
                SelvaDex.PDOElement VendorId = null;
                SelvaDex.PDOElement StrcVDM = null;
                SelvaDex.PDOElement StrcVDMver = null;
                SelvaDex.PDOElement CmdType = null;
                SelvaDex.PDOElement DiscoveryIdCommand = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.DiscIDLibl, out VendorId);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmloc, out StrcVDM);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmverloc, out StrcVDMver);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command_Type, out CmdType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command, out DiscoveryIdCommand);


                // The standard Vendor ID value 0xFF00 is required here; the mode checks further
                // down take the expected value from a reference message instead.
                if (VendorId.ParamValue != 0xFF00)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_3", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover ID,Vendor ID is not 0xFF00");
                    objtest.AddTest(testresult);
                }
                if (StrcVDM.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_4", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover ID  is not Structured VDM");
                    objtest.AddTest(testresult);
                }
                if (StrcVDMver.ParamValue != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_5", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover ID  Structured VDM version is not 1.0");
                    objtest.AddTest(testresult);
                }
                // The named masks isolate the reserved ranges, and any set bit fails its own
                // numbered test.
                if ((msg.PDOList[i].PdoRawData & PDOConst.B12_B11) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_6", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("PFirst VDO in a Discover ID  bits B12:B11(reserved) are not set to 00b");
                    objtest.AddTest(testresult);

                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B10_8) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_7", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover ID bits B10:8 are not set to 000b");
                    objtest.AddTest(testresult);
                }
                // For a decoded command type of 2, the raw bits 7:6 (mask 192, or 0xC0) must read
                // 10b, which is 128; for type 3 they must read 11b, which is 192. Types 0 and 1
                // get no raw-bit check in this routine.
                if (CmdType.ParamValue == 2)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 128)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a Discover ID  B7:B6 (CommandType) is not set to 10b (NAK)");
                        objtest.AddTest(testresult);
                    }
                }
                if (CmdType.ParamValue == 3)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 192)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a Discover ID B7:B6 (CommandType) is not set to 11b (BUSY)");
                        objtest.AddTest(testresult);
                    }
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B5) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover ID  bit B5 is not set to 0b");
                    objtest.AddTest(testresult);
                }
                // Any command value other than 1 fails _10, so a Discover SVIDs or Discover Modes
                // message passed here fails as well.
                if (DiscoveryIdCommand.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_" + response + "_10", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover ID bits B4:B0 are not set to 00001b (Discover Identity) ");
                    objtest.AddTest(testresult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_ID_INIT_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Checks a Discover Identity ACK. It repeats the header checks with ACK in the names, then
        /// checks the ID Header VDO against the VIF SOP values, the Cert Stat VDO for the XID, the
        /// Product VDO for PID and bcdDevice, and the VDO count for some product types. If
        /// objtest's result is still UNKNOWN at the end, it is set to PASS.
        /// </summary>
        public void PROT_MSG_DATA_VDM_ID_ACK_Checks(PDMessageSecChk msg, ref PDSecTest objtest)
        {
            try
            {
                // ---------[ Discover ID header Checks]----------------             
                PROT_MSG_DATA_VDM_ID_INIT_Checks(msg, ref objtest, "ACK");

                // ---------------------------------------------
                int VdoId = 1; // First VDO of 4 object counts of a Disc_ID
                // The indexes follow the ACK layout: 0 is the VDM header, 1 the ID Header, 2 Cert
                // Stat and 3 the Product VDO.
                int PidVidVdo = 2;
                int BCDVdo = 3;
                SelvaDex.PDOElement DataUsbHost = null;
                SelvaDex.PDOElement DataUsbDevice = null;
                SelvaDex.PDOElement ModalOperationSupported = null;
                SelvaDex.PDOElement ProductType = null;
                SelvaDex.PDOElement UsbVenfor = null;
                SelvaDex.PDOElement ConnectorType = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.DataUsbHost, out DataUsbHost);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.DataUsbDevice, out DataUsbDevice);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.ModalOperationsSupport, out ModalOperationSupported);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.ProductType, out ProductType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.USBVendorID, out UsbVenfor);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.ConnectorType, out ConnectorType);


                // Each ID Header flag is cast to Status and compared with the VIF value for SOP; a
                // mismatch fails its own numbered test.
                Status nullHandling = (Status)DataUsbHost.ParamValue;
                Status? DataUsbHostVin = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_DATACAP_USBHOST_RVSPNS_IDHDRLBL_U35);
                if (ModuleHelper.TryGetVIFElementStatus_New(DataUsbHostVin))
                {
                    if (nullHandling != DataUsbHostVin)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_11", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" ID Header VDO bit B31 (Data Capable as USB Host)is set to NO in the vendor supplied information");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_11", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Data_Capable_As_USB_Host_SOP is missing. Please load the VIF and try again");
                }

                nullHandling = (Status)DataUsbDevice.ParamValue;
                Status? DataUsbDeviceVin = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_DATACAP_USBDEVICE_RESPNS_IDHDRLBL_U33);
                if (ModuleHelper.TryGetVIFElementStatus_New(DataUsbDeviceVin))
                {
                    if (nullHandling != DataUsbDeviceVin)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_12", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("ID Header VDO bit B30 (Data Capable as USB Device)is set to NO in the vendor supplied information");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_12", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Data_Capable_As_USB_Device_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                nullHandling = (Status)ModalOperationSupported.ParamValue;
                Status? ModalopSupp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_MODALOPERATION_SUPPORT_IDHDRLBL_U74);
                // A missing VIF Modal Operation value is replaced with Status.OK before the
                // availability test, so this check compares against OK rather than reporting the
                // value as missing.
                if (ModalopSupp == null) ModalopSupp = Status.OK;
                if (ModuleHelper.TryGetVIFElementStatus_New(ModalopSupp))
                {
                    if (nullHandling != ModalopSupp)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_14", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("ID Header VDO bit B26 (MODAL OPERATION SUPPORTED)is set to NO in the vendor supplied information");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_14", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Modal_Operation_Supported_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }
                // B25:16 of the ID Header VDO are reserved here, and any set bit fails _15.
                if ((msg.PDOList[VdoId].PdoRawData & PDOConst.B25_16) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_15", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc(" ID Header VDO in a Discover ID ACKbits B25:B16 (reserved) are not set to 0b ");
                    objtest.AddTest(testresult);
                }

                // ------ CHECKING THE PRODUCT TYPE --------

                VDM_PRODUCT_Type_UFP? ProductTypeVIn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_PRODUCT_TYPE_UFPLBL_U108);
                if (ModuleHelper.TryGetVIFElementStatus_New(ProductTypeVIn))
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_13", "", TestResult.UNKNOWN);
                    // Defaults to 0, so when the VIF spec revision is missing the product type is
                    // still compared.
                    int specRevision = 0;
                    SpecRevision? specRevisionVIn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_SPEC_REVISIONLBL_U92);
                    if (ModuleHelper.TryGetVIFElementStatus_New(specRevisionVIn))
                        specRevision = (int)specRevisionVIn.Value;
                    // The product type is compared only when the VIF spec revision value is 1 or
                    // less. For higher revisions, the local _13 object is marked PASS but is never
                    // added to objtest, so it leaves no trace.
                    if (specRevision <= 1)
                    {
                        if (ProductType.ParamValue != (uint)ProductTypeVIn.Value)
                        {
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc(string.Format("ID Header VDO bit B29~27 (PRODUCT TYPE UFP)is set to {0} in the VIF and {1} in Data.The Product_Type_UFP_SOP field value not matched with VIF", (uint)ProductTypeVIn.Value, ProductType.ParamValue));
                            objtest.AddTest(testresult);
                        }
                    }
                    else
                    {
                        testresult.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_13", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Product_Type_UFP_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                // -------------------------------------------

                VIFElementClass usbvenforID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.XID_IDHDR_VDO2LBL_U196);
                if (ModuleHelper.TryGetVIFElementStatus_New(usbvenforID))
                {
                    // The decoded Vendor ID must equal the VIF SpecVal exactly; there is no
                    // hexadecimal retry as there is for PID.
                    if (UsbVenfor.ParamValue != usbvenforID.SpecVal)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_16", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" ID Header VDO bit 15:B0 (Vendor ID) are not set as the vendor supplied information");
                        objtest.AddTest(testresult);
                    }

                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_16", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for USB_VID_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                //--------------[ CERT STAT VDO CHECKS ]------------------------------

                SelvaDex.PDOElement XIDVal = null;
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PidVidVdo], PDOEnum.XIDValue, out XIDVal);

                VIFElementClass XIDValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SNK_INIT_XIDLBLLBL_U208);
                // IsXIDAvailable depends only on the first VIF element. The second lookup's
                // availability result is not used by any later decision.
                bool IsXIDAvailable = ModuleHelper.TryGetVIFElementStatus_New(XIDValue);
                VIFElementClass XIDValue1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.XDO_DISCO_ID_VDO2LBL_U171);
                ModuleHelper.TryGetVIFElementStatus_New(XIDValue1);
                if (IsXIDAvailable)
                {
                    // On a mismatch, the same Cert Stat VDO is decoded again with the cable XID
                    // element and compared once more, so a match under either decoding passes.
                    if (XIDVal.ParamValue != XIDValue.SpecVal)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PidVidVdo], PDOEnum.UsbxidValueCable, out XIDVal);
                        if (XIDVal.ParamValue != XIDValue.SpecVal)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_18", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc(" XID is not matched to the vendor supplied information");
                            objtest.AddTest(testresult);
                        }

                    }

                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_18", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for XID_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);

                }

                //-------------------------------
                SelvaDex.PDOElement sUsbProductId = null, sBCDDeviceId = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[BCDVdo], PDOEnum.UsbProductId, out sUsbProductId);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[BCDVdo], PDOEnum.bcdDeviceId, out sBCDDeviceId);

                VIFElementClass PID_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_USB_PID_SOPLBL_U94);
                if (ModuleHelper.TryGetVIFElementStatus_New(PID_SOP))
                {
                    if (sUsbProductId.ParamValue != PID_SOP.SpecVal)
                    {
                        // If the direct comparison fails and the VIF decoded value is positive,
                        // its decimal digits are parsed again as hexadecimal and compared.
                        // Example: DecodedVal 1234 becomes "1234" and then 0x1234 = 4660, so a
                        // field of 4660 passes. A decoded value of 0 or less fails _19 at once.
                        if (PID_SOP.DecodedVal > 0)
                        {
                            string hexStrg = Convert.ToString(PID_SOP.DecodedVal);
                            if (sUsbProductId.ParamValue != int.Parse(hexStrg, NumberStyles.HexNumber))
                            {
                                PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_19", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc(" Product VDO , USB-Product-ID are not set as the vendor supplied information");
                                objtest.AddTest(testresult);
                            }

                        }
                        else
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_19", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc(" Product VDO , USB-Product-ID are not set as the vendor supplied information");
                            objtest.AddTest(testresult);

                        }

                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_19", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for PID_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                VIFElementClass bcddevid = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DSCVRYINIT_SOP_BCDDEVLBL_U13);
                if (ModuleHelper.TryGetVIFElementStatus_New(bcddevid))
                {
                    // bcdDevice gets only the direct comparison with SpecVal, with no hexadecimal
                    // retry.
                    if (sBCDDeviceId.ParamValue != bcddevid.SpecVal)
                    {

                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_20", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" Product VDO , BCDDevice ID are not set as the vendor supplied information");
                        objtest.AddTest(testresult);
                    }

                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_20", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for bcdDevice_SOP is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);

                }

                //-------------------------------
                if (ProductType.Desc == "Peripheral" || ProductType.Desc == "Hub" ||
                    ProductType.Desc == "Undefined")
                {
                    // Peripheral, Hub and Undefined products must carry exactly 4 objects in total
                    // (header, ID Header, Cert Stat and Product), or they fail _21. The product
                    // type is matched on its decoded description text.
                    if (msg.PDOList.Count != 4)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_21", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" Not having 4 VDOs");
                        objtest.AddTest(testresult);
                    }
                }

                // PASS is set only when nothing has already changed the parent result, so a FAIL
                // recorded through AddTest is not overwritten.
                if (objtest.GetTestResult() == TestResult.UNKNOWN)
                    objtest.UpdateTestResult(TestResult.PASS);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_ID_ACK_Checks() -> ", ex);
            }
        }
        public void PROT_MSG_DiscID_ACK_CableVDO_Checks(List<SelvaDex.PDMessage> MsgList, ref PDSecTest objtest)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DiscID_ACK_CableVDO_Checks() -> ", ex);
            }
        }
        public void PROT_MSG_DiscID_ACK_AMAVDO_Checks(List<SelvaDex.PDMessage> MsgList, ref PDSecTest objtest)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DiscID_ACK_AMAVDO_Checks() -> ", ex);
            }
        }

        /// <summary>
        /// Discover SVIDs version of the header checks, with the same rules as Discover Identity
        /// except that the command must be 2. The names use the SVID prefix followed by the
        /// response argument.
        /// </summary>
        public void PROT_MSG_DATA_VDM_SVID_INIT_Checks(PDMessageSecChk msg, ref PDSecTest objtest, string response)
        {
            try
            {
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_VDM_SVID_" + response + "_1");

                int i = 0;

                SelvaDex.PDOElement VendorId = null;
                SelvaDex.PDOElement StrcVDM = null;
                SelvaDex.PDOElement StrcVDMver = null;
                SelvaDex.PDOElement CmdType = null;
                SelvaDex.PDOElement DiscoveryIdCommand = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.DiscIDLibl, out VendorId);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmloc, out StrcVDM);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmverloc, out StrcVDMver);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command_Type, out CmdType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command, out DiscoveryIdCommand);


                if (VendorId.ParamValue != 0xFF00)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_3", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover SVID,  Vendor ID is not 0xFF00");
                    objtest.AddTest(testresult);
                }
                if (StrcVDM.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_4", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a SVID  is not Structured VDM");
                    objtest.AddTest(testresult);
                }
                if (StrcVDMver.ParamValue != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_5", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a SVID  Structured VDM version is not 1.0");
                    objtest.AddTest(testresult);
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B12_B11) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_6", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a SVID  bits B12:B11(reserved) are not set to 00b");
                    objtest.AddTest(testresult);

                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B10_8) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_7", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a SVID bits B10:8 are not set to 000b");
                    objtest.AddTest(testresult);
                }
                if (CmdType.ParamValue == 2)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 128)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a SVID  B7:B6 (CommandType) is not set to 10b (NAK)");
                        objtest.AddTest(testresult);
                    }
                }
                if (CmdType.ParamValue == 3)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 192)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a SVID B7:B6 (CommandType) is not set to 11b (BUSY)");
                        objtest.AddTest(testresult);
                    }
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B5) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a SVID  bit B5 is not set to 0b");
                    objtest.AddTest(testresult);
                }
                // Any command other than 2 fails _10 here.
                if (DiscoveryIdCommand.ParamValue != 2)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_10", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc(" First VDO in a SVID bits B4:B0 are not set to 00010b");
                    objtest.AddTest(testresult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_SVID_INIT_Checks() -> ", ex);
            }
        }


        /// <summary>
        /// Runs the SVID header checks with ACK in the names, then compares SVID1 and SVID2 from
        /// the second VDO with the first two entries of the VIF SVID list. These results reuse the
        /// VDM_ID_ACK names _11, _12 and _13. If objtest is still UNKNOWN at the end, it is set to
        /// PASS.
        /// </summary>
        public void PROT_MSG_DATA_VDM_SVID_ACK_Checks(PDMessageSecChk msg, ref PDSecTest objtest)
        {
            try
            {
                // ---------[ SVID INITIATOR Checks]----------------             
                PROT_MSG_DATA_VDM_SVID_INIT_Checks(msg, ref objtest, "ACK");
                int i = 1;

                // A second VDO that decoded to no elements fails as zero SVIDs, and the SVID
                // comparisons below still run.
                if (msg.PDOList[i].ElementList.Count == 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_12", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc(" Zero SVID's in SVID ACK");
                    objtest.AddTest(testresult);
                }

                PDOElement spdsvid1 = null;
                PDOElement spdsvid2 = null;
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.SVID1, out spdsvid1);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.SVID2, out spdsvid2);


                List<PD_VI_SVIDInfo> currentSvidlst = ModuleHelper.GetSvidList_VIFNew_P1;

                // SVID1 is checked when the VIF lists any SVID or when an SVID1 element was
                // decoded. It passes only when the VIF list is not empty and its first SVIDValue
                // equals SVID1. Example: VIF [A] with SVID1 A passes, and an empty VIF list with
                // SVID1 decoded fails.
                if (currentSvidlst.Count > 0 || spdsvid1 != null)
                {
                    if (currentSvidlst == null || currentSvidlst.Count <= 0 || spdsvid1.ParamValue != currentSvidlst[0].SVIDValue)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_11", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("SVID1 is not as per VI File");
                        objtest.AddTest(testresult);
                    }

                }
                // SVID2 is checked when the VIF lists two or more SVIDs or when the message
                // carries a nonzero SVID2. A zero SVID2 alongside a VIF list with a single SVID is
                // accepted.
                if (currentSvidlst.Count > 1 || (spdsvid2 != null && spdsvid2.ParamValue != 0))
                {
                    if (currentSvidlst == null || currentSvidlst.Count <= 1 || spdsvid2.ParamValue != currentSvidlst[1].SVIDValue)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_13", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("SVID2 is not as per VI File");
                        objtest.AddTest(testresult);
                    }
                }

                if (objtest.GetTestResult() == TestResult.UNKNOWN)
                    objtest.UpdateTestResult(TestResult.PASS);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_SVID_ACK_Checks() -> ", ex);
            }
        }

        /// <summary>
        /// Discover Modes header checks. The expected Vendor ID defaults to 0xFF00, but the ACK
        /// path passes the initiator's value; the command must be 3. The names use the SVID prefix
        /// with the response argument, so they share names with the Discover SVIDs checks.
        /// </summary>
        public void PROT_MSG_DATA_VDM_MODE_INIT_Checks(PDMessageSecChk msg, ref PDSecTest objtest, string response, uint VenderID = 0xFF00)
        {
            try
            {
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_VDM_MODE_" + response + "_1");

                int i = 0;

                SelvaDex.PDOElement VendorId = null;
                SelvaDex.PDOElement StrcVDM = null;
                SelvaDex.PDOElement StrcVDMver = null;
                SelvaDex.PDOElement CmdType = null;
                SelvaDex.PDOElement DiscoveryIdCommand = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.DiscIDLibl, out VendorId);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmloc, out StrcVDM);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmverloc, out StrcVDMver);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command_Type, out CmdType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command, out DiscoveryIdCommand);


                if (VendorId.ParamValue != VenderID)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_3", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover MODE,  Vendor ID is not set to 0xFF00");
                    objtest.AddTest(testresult);
                }
                if (StrcVDM.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_4", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover MODE is not Structured VDM");
                    objtest.AddTest(testresult);
                }
                if (StrcVDMver.ParamValue != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_5", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc(" First VDO in a Discover MODE Structured VDM version is not 1.0");
                    objtest.AddTest(testresult);
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B12_B11) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_6", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover MODE bits B12:B11 are not set to 00b");
                    objtest.AddTest(testresult);

                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B10_8) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_7", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover MODE bits B10:8 are not set to 000b");
                    objtest.AddTest(testresult);
                }
                if (CmdType.ParamValue == 2)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 128)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" First VDO in a Discover MODE B7:B6 (CommandType) is not set to 10b (NAK)");
                        objtest.AddTest(testresult);
                    }
                }
                if (CmdType.ParamValue == 3)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 192)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a Discover MODE B7:B6 (CommandType) is not set to 11b (BUSY)");
                        objtest.AddTest(testresult);
                    }
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B5) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover MODE bit B5 is  not set to 0b");
                    objtest.AddTest(testresult);
                }
                // Any command other than 3 fails _10.
                if (DiscoveryIdCommand.ParamValue != 3)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_SVID_" + response + "_10", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Discover MODE bits B4:B0 are not set to 00011b");
                    objtest.AddTest(testresult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_MODE_INIT_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Reads the Vendor ID from DiscModeinit's PDOs and runs the Discover Modes header checks
        /// with it as the expected value, so an ACK must echo the SVID it was asked about. Example:
        /// an initiator with Vendor ID A requires an ACK carrying A, not 0xFF00. If objtest is
        /// still UNKNOWN afterwards, it is set to PASS.
        /// </summary>
        public void PROT_MSG_DATA_VDM_MODE_ACK_Checks(PDMessageSecChk msg, PDMessageSecChk DiscModeinit, ref PDSecTest objtest)
        {
            try
            {
                SelvaDex.PDOElement VenderId = null;

                UsbPDHelper.TryGetPayloadMsgElement(DiscModeinit.PDOList, PDOEnum.DiscIDLibl, out VenderId);
                PROT_MSG_DATA_VDM_MODE_INIT_Checks(msg, ref objtest, "ACK", VenderId.ParamValue);
                if (objtest.GetTestResult() == TestResult.UNKNOWN)
                    objtest.UpdateTestResult(TestResult.PASS);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_SVID_ACK_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Enter Mode header checks. The expected Vendor ID comes from svidACk, the reference
        /// Discover Modes message found by the dispatcher, and the command must be 4. For decoded
        /// command type 1, the raw bits 7:6 must be 01b (64); for type 2, they must be 10b (128).
        /// </summary>
        public void PROT_MSG_DATA_VDM_ENTER_MODE_Checks(PDMessageSecChk msg, ref PDSecTest objtest, PDMessageSecChk svidACk)
        {
            try
            {
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_VDM_ENTER_MODE_1");

                int i = 0;

                SelvaDex.PDOElement VendorId = null;
                SelvaDex.PDOElement StrcVDM = null;
                SelvaDex.PDOElement StrcVDMver = null;
                SelvaDex.PDOElement CmdType = null;
                SelvaDex.PDOElement DiscoveryIdCommand = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.DiscIDLibl, out VendorId);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmloc, out StrcVDM);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmverloc, out StrcVDMver);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command_Type, out CmdType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command, out DiscoveryIdCommand);

                PDOElement InitSVDM = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(svidACk.PDOList, PDOEnum.DiscIDLibl, out InitSVDM);

                // Compares with the reference message's Vendor ID, so mode entry must target the
                // same SVID that was discovered.
                if (VendorId.ParamValue != InitSVDM.ParamValue)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_3", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode,  Vendor ID is not 0xFF00");
                    objtest.AddTest(testresult);
                }
                if (StrcVDM.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_4", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode is not Structured VDM");
                    objtest.AddTest(testresult);
                }
                if (StrcVDMver.ParamValue != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_5", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode  Structured VDM version is not 1.0");
                    objtest.AddTest(testresult);
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B12_B11) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_6", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode bits B12:B11(reserved) are not set to 00b");
                    objtest.AddTest(testresult);

                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B10_8) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_7", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode bits B10:8 are not set to 000b");
                    objtest.AddTest(testresult);
                }

                if (CmdType.ParamValue == 2)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 128)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a Enter_Mode  B7:B6 (CommandType) is not set to 10b (NAK)");
                        objtest.AddTest(testresult);
                    }
                }
                if (CmdType.ParamValue == 1)
                {
                    if ((msg.PDOList[i].PdoRawData & 192) != 64)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_8", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("First VDO in a Enter_Mode B7:B6 (CommandType) is not set to 01b (ACK)");
                        objtest.AddTest(testresult);
                    }
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B5) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode  bit B5 is not set to 0b");
                    objtest.AddTest(testresult);
                }
                // Any command other than 4 fails; this check is named _9, the same name as the B5
                // check above.
                if (DiscoveryIdCommand.ParamValue != 4)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Enter_Mode bits B4:B0 are not set to 00100b");
                    objtest.AddTest(testresult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_ENTER_MODE_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// Exit Mode header checks with the same reference Vendor ID rule as Enter Mode but no
        /// command-type bit checks; the command must be 5.
        /// </summary>
        public void PROT_MSG_DATA_VDM_EXIT_MODE_Checks(PDMessageSecChk msg, ref PDSecTest objtest, PDMessageSecChk svidACk)
        {
            try
            {
                NO_Data_ObjectsCheck(msg, ref objtest, "PROT_MSG_DATA_VDM_EXIT_MODE_1");


                int i = 0;

                SelvaDex.PDOElement VendorId = null;
                SelvaDex.PDOElement StrcVDM = null;
                SelvaDex.PDOElement StrcVDMver = null;
                SelvaDex.PDOElement CmdType = null;
                SelvaDex.PDOElement DiscoveryIdCommand = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.DiscIDLibl, out VendorId);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmloc, out StrcVDM);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.StructVdmverloc, out StrcVDMver);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command_Type, out CmdType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.Command, out DiscoveryIdCommand);

                PDOElement InitSVDM = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(svidACk.PDOList, PDOEnum.DiscIDLibl, out InitSVDM);

                if (VendorId.ParamValue != InitSVDM.ParamValue)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_3", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode,  Vendor ID is not 0xFF00");
                    objtest.AddTest(testresult);
                }
                if (StrcVDM.ParamValue != 1)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_4", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode is not Structured VDM");
                    objtest.AddTest(testresult);
                }
                if (StrcVDMver.ParamValue != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_5", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode Structured VDM version is not 1.0");
                    objtest.AddTest(testresult);
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B12_B11) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_6", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode bits B12:B11(reserved) are not set to 00b");
                    objtest.AddTest(testresult);

                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B10_8) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_7", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode bits B10:8 are not set to 000b");
                    objtest.AddTest(testresult);
                }
                if ((msg.PDOList[i].PdoRawData & PDOConst.B5) != 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_9", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode bit B5 is not set to 0b");
                    objtest.AddTest(testresult);
                }
                // Any command other than 5 fails _10.
                if (DiscoveryIdCommand.ParamValue != 5)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE_10", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc("First VDO in a Exit_Mode bits B4:B0 are not set to 00101b");
                    objtest.AddTest(testresult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, "ProtSecondaryChecks : PROT_MSG_DATA_VDM_EXIT_MODE_Checks() -> ", ex);
            }

        }

        /// <summary>
        /// Discover Identity ACK check for cable-plug replies. Unlike the SOP version, it runs no
        /// VDM header checks and uses the cable VIF labels. Reserved bits B25:16 are checked only
        /// when the header decodes Num_of_Data_Objects as 1. A Passive_Cable product type must
        /// carry 5 objects. If objtest is still UNKNOWN at the end, it is set to PASS.
        /// </summary>
        public void PROT_MSG_DATA_VDM_ID_ACK_SOP1_Checks(PDMessageSecChk msg, ref PDSecTest objtest)
        {
            try
            {
                int VdoId = 1; // First VDO of 4 object counts of a Disc_ID
                int PidVidVdo = 2;
                int BCDVdo = 3;
                SelvaDex.PDOElement DataUsbHost = null;
                SelvaDex.PDOElement DataUsbDevice = null;
                SelvaDex.PDOElement ModalOperationSupported = null;
                SelvaDex.PDOElement ProductType = null;
                SelvaDex.PDOElement UsbVenfor = null;
                SelvaDex.PDOElement ConnectorType = null;

                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.DataUsbHost, out DataUsbHost);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.DataUsbDevice, out DataUsbDevice);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.ModalOperationsSupport, out ModalOperationSupported);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.ProductType, out ProductType);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.USBVendorID, out UsbVenfor);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[VdoId], PDOEnum.ConnectorType, out ConnectorType);


                // The flag comparisons match the SOP version but use the VIF labels for this side,
                // and they keep the same test numbers.
                Status nullHandling = (Status)DataUsbHost.ParamValue;
                Status? DataUsbHostVin = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_DATACAP_USBHOST_RVSPNS_IDHDRLBL_U34);
                if (ModuleHelper.TryGetVIFElementStatus_New(DataUsbHostVin))
                {
                    if (nullHandling != DataUsbHostVin)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_11", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" ID Header VDO bit B31 (Data Capable as USB Host)is set to NO in the vendor supplied information");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_11", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Data_Capable_As_USB_Host is missing. Please load the VIF and try again");
                }

                nullHandling = (Status)DataUsbDevice.ParamValue;
                Status? DataUsbDeviceVin = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_DATACAP_USBDEVICE_RESPNS_IDHDRLBL_U32);
                if (ModuleHelper.TryGetVIFElementStatus_New(DataUsbDeviceVin))
                {
                    if (nullHandling != DataUsbDeviceVin)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_12", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("ID Header VDO bit B30 (Data Capable as USB Device)is set to NO in the vendor supplied information");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_12", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Data_Capable_As_USB_Device is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                nullHandling = (Status)ModalOperationSupported.ParamValue;
                Status? ModalopSupp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_MODALOPERATION_SUPPORT_IDHDRLBL_U73);
                if (ModuleHelper.TryGetVIFElementStatus_New(ModalopSupp))
                {
                    if (nullHandling != ModalopSupp)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_14", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("ID Header VDO bit B26 (MODAL OPERATION SUPPORTED)is set to NO in the vendor supplied information");
                        objtest.AddTest(testresult);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_14", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Modal_Operation_Supported is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }


                // Num_of_Data_Objects is read straight from the header object. The reserved-bit
                // check runs only when that element exists and decodes to 1.
                PDOElement FetOptns = msg.Header.GetPDOElement(SelvaDex.PDOEnum.Num_of_Data_Objects, "");
                if (FetOptns != null && FetOptns.DecValue == 1)
                {
                    if ((msg.PDOList[VdoId].PdoRawData & PDOConst.B25_16) != 0)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_15", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" ID Header VDO in a Discover ID ACKbits B25:B16 (reserved) are not set to 0b ");
                        objtest.AddTest(testresult);
                    }
                }

                // ------ CHECKING THE PRODUCT TYPE --------

                VDM_PRODUCT_Type_Cable? ProductTypeVIn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_PRODUCT_TYPELBL_U106);
                if (ModuleHelper.TryGetVIFElementStatus_New(ProductTypeVIn))
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_13", "", TestResult.UNKNOWN);
                    int specRevision = 0;
                    SpecRevision? specRevisionVIn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_SPEC_REVISIONLBL_U92);
                    if (ModuleHelper.TryGetVIFElementStatus_New(specRevisionVIn))
                        specRevision = (int)specRevisionVIn.Value;
                    // Same spec revision rule as the SOP check: revisions above 1 mark a local
                    // PASS that is never added to objtest.
                    if (specRevision <= 1)
                    {
                        if (ProductType.ParamValue != (uint)ProductTypeVIn.Value)
                        {
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc(" ID Header VDO bit B29~27 (PRODUCT TYPE)is set to NO in the vendor supplied information");
                            objtest.AddTest(testresult);
                        }
                    }
                    else
                    {
                        testresult.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_13", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc("VIF value for Product_Type is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                // -------------------------------------------

                VIFElementClass usbvenforID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_USB_VID_SOP1LBL_U195);
                if (ModuleHelper.TryGetVIFElementStatus_New(usbvenforID))
                {
                    if (UsbVenfor.ParamValue != usbvenforID.SpecVal)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_16", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" ID Header VDO bit 15:B0 (Vendor ID) are not set as the vendor supplied information");
                        objtest.AddTest(testresult);
                    }

                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_16", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for USB_VID is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                //--------------[ CERT STAT VDO CHECKS ]------------------------------

                SelvaDex.PDOElement XIDVal = null;
                // The XID is read from the Cert Stat VDO at index 2, with the same second decoding
                // through UsbxidValueCable when the first one does not match.
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PidVidVdo], PDOEnum.XIDValue, out XIDVal);

                VIFElementClass XIDValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SNK_INIT_XID_SOP1LBLLBL_U207);
                bool IsXIDAvailable = ModuleHelper.TryGetVIFElementStatus_New(XIDValue);
                VIFElementClass XIDValue1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.XDO_DISCO_ID_VDO2LBL_U171);
                ModuleHelper.TryGetVIFElementStatus_New(XIDValue1);
                if (IsXIDAvailable)
                {
                    if (XIDVal.ParamValue != XIDValue.SpecVal)
                    {
                        UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[PidVidVdo], PDOEnum.UsbxidValueCable, out XIDVal);
                        if (XIDVal.ParamValue != XIDValue.SpecVal)
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_18", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc(" XID is not matched to the vendor supplied information");
                            objtest.AddTest(testresult);
                        }
                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_18", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for XID is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);

                }


                //--- cable bcd & PID //
                PDOElement productID_SOP1 = null, bcdDeviceValue_SOP1 = null;
                // The Product VDO supplies both the PID and bcdDevice values compared below.
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[BCDVdo], PDOEnum.UsbProductId, out productID_SOP1);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[BCDVdo], PDOEnum.bcdDeviceId, out bcdDeviceValue_SOP1);
                VIFElementClass PIDval = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SRCINIT_USB_BCDDEVCIE_CBLLBL_U93);
                if (ModuleHelper.TryGetVIFElementStatus_New(PIDval))
                {
                    if (productID_SOP1.ParamValue != PIDval.SpecVal)
                    {
                        // Same hexadecimal retry as the SOP check: a positive DecodedVal is turned
                        // into its decimal digits and parsed as hexadecimal before the second
                        // comparison.
                        if (PIDval.DecodedVal > 0)
                        {
                            string hexStrg = Convert.ToString(PIDval.DecodedVal);
                            if (productID_SOP1.ParamValue != int.Parse(hexStrg, NumberStyles.HexNumber))
                            {
                                PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_19", "", TestResult.UNKNOWN);
                                testresult.UpdateTestResult(TestResult.FAIL);
                                testresult.UpdateTestDesc(" Product VDO , USB-Product-ID are not set as the vendor supplied information");
                                objtest.AddTest(testresult);
                            }

                        }
                        else
                        {
                            PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_19", "", TestResult.UNKNOWN);
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc(" Product VDO , USB-Product-ID are not set as the vendor supplied information");
                            objtest.AddTest(testresult);

                        }

                    }
                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_19", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for PID is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);
                }

                VIFElementClass bcddevid = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DSCVRYINIT_SOP1_BCDDEVLBL_U12);
                if (ModuleHelper.TryGetVIFElementStatus_New(bcddevid))
                {
                    if (bcdDeviceValue_SOP1.ParamValue != bcddevid.SpecVal)
                    {

                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_20", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" Product VDO , BCDDevice ID are not set as the vendor supplied information");
                        objtest.AddTest(testresult);
                    }

                }
                else
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_20", "", TestResult.UNKNOWN);
                    testresult.UpdateTestDesc(" VIF value for bcdDevice is missing. Please load the VIF and try again");
                    objtest.AddTest(testresult);

                }

                //-------------------------------
                if (ProductType.Desc == "Passive_Cable")
                {
                    // A Passive_Cable reply must carry 5 objects in total, or it fails _21.
                    if (msg.PDOList.Count != 5)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_21", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc(" Not having 4 VDOs");
                        objtest.AddTest(testresult);
                    }
                }

                if (objtest.GetTestResult() == TestResult.UNKNOWN)
                    objtest.UpdateTestResult(TestResult.PASS);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NoFile);
            }
        }
        /// <summary>
        /// Dispatcher for SOP' captures that selects messages the same way as
        /// Verify_SecondayMsgCheck. Discover Identity and SVID ACKs go to the SOP1 variants, and no
        /// initiator-side VDM checks run. The mode reference lookups pass sopTyp so they search the
        /// same SOP, while the Request lookup keeps the default SOP. Exceptions are logged with the
        /// method name.
        /// </summary>
        public void Verify_SecondayMsg_SOP1_Check(PDSecTest secTest, List<SelvaDex.PDMessage> MsgList,
             SelvaDex.MsgType msgtype, bool isTstrPkt = false,
             SOP_TYPE sopTyp = SOP_TYPE.SOP,
             SelvaDex.VDM_CMD vdmCmd = SelvaDex.VDM_CMD.VDM_UNKNOWN,
             SelvaDex.VDM_CMD_Type vdmCmdType = SelvaDex.VDM_CMD_Type.UNKNOWN)
        {
            try
            {
                //++++++++++++++[ GET THE INDEX OF PACKET LIST PER A Type]++++++++++++++++++++++++
                List<int> indxList = GetIndexofPacketlist(MsgList, msgtype, isTstrPkt, sopTyp,
                    vdmCmd,
            vdmCmdType);

                // Replaced on each pass by the object built for the current index.
                PDMessageSecChk CurrSrcPkt = new PDMessageSecChk();
                for (int indx = 0; indx < indxList.Count; indx++)
                {
                    //++++++++++++++[ GET THE PACKET DETAIL FOR AN INDEX IN PACKET LIST PER A Type]++++++++++++++++++++++++
                    CurrSrcPkt = GetMsgDetailsScopeFormat(indxList[indx], MsgList);
                    //+++++++++++++++++[ SOURCE CAPABILITES CHECK ]+++++++++++++++++++++++++++++++++
                    if (msgtype == MsgType.SEND_CAP)
                        PROT_MSG_DATA_SRC_CAP_Checks(CurrSrcPkt, ref secTest);
                    //+++++++++++++++++[ SINK CAPABILITES CHECK ]+++++++++++++++++++++++++++++++++
                    if (msgtype == MsgType.SINKCAP)
                        PROT_MSG_DATA_SNK_CAP_Checks(CurrSrcPkt, ref secTest);
                    //+++++++++++++++++[ SINK REQUEST DATA CHECK ]+++++++++++++++++++++++++++++++++
                    if (msgtype == MsgType.REQUEST)
                    {
                        // No sopTyp is passed here, so the Source Capabilities reference comes
                        // from tester packets on SOP.
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.SEND_CAP, indxList[indx]);
                        PROT_MSG_DATA_REQ(CurrSrcPkt, msgref, ref secTest);
                    }
                    //+++++++++++++++++[ VDM DISCOVERY IDENTITY CHECK ]+++++++++++++++++++++++++++++++++
                    if (vdmCmd == VDM_CMD.VDM_DISC_ID &&
                        vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // The cable variant is run directly, without the header checks that the
                        // SOP path applies to ACKs.
                        PROT_MSG_DATA_VDM_ID_ACK_SOP1_Checks(CurrSrcPkt, ref secTest);
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_SVID &&
                        vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        PROT_MSG_DATA_VDM_SVID_ACK_SOP1_Checks(CurrSrcPkt, ref secTest);
                    }
                    if (vdmCmd == VDM_CMD.VDM_DISC_MODE &&
                        vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // Passing sopTyp keeps the initiator lookup on the same SOP as the ACK
                        // being checked.
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, true, sopTyp);
                        PROT_MSG_DATA_VDM_MODE_ACK_Checks(CurrSrcPkt, msgref, ref secTest);
                    }
                    if (vdmCmd == VDM_CMD.VDM_ENTER_MODE)
                    {
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, true, sopTyp);
                        // Falls back to the UUT's own Discover Modes initiator on the same SOP
                        // when the tester sent none before this message.
                        if (msgref == null) msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, false, sopTyp); // no tester packets are available
                        PROT_MSG_DATA_VDM_ENTER_MODE_Checks(CurrSrcPkt, ref secTest, msgref);
                    }
                    if (vdmCmd == VDM_CMD.VDM_EXIT_MODE)
                    {
                        PDMessageSecChk msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, true, sopTyp);
                        if (msgref == null) msgref = GetRecentTesterPackt(MsgList, MsgType.VENDORDEF, indxList[indx], VDM_CMD.VDM_DISC_MODE, VDM_CMD_Type.INITIATOR, false, sopTyp); // no tester packets are available
                        PROT_MSG_DATA_VDM_EXIT_MODE_Checks(CurrSrcPkt, ref secTest, msgref);
                    }
                }

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NoFile);
            }

        }
        /// <summary>
        /// Same SVID comparison as PROT_MSG_DATA_VDM_SVID_ACK_Checks without the header checks,
        /// against the same VIF SVID list and with the same test names. If objtest is still UNKNOWN
        /// at the end, it is set to PASS.
        /// </summary>
        public void PROT_MSG_DATA_VDM_SVID_ACK_SOP1_Checks(PDMessageSecChk msg, ref PDSecTest objtest)
        {
            try
            {
                int i = 1;

                // SVIDs are read from the second object, index 1, so a reply carrying only the
                // header throws here, and the catch logs it.
                if (msg.PDOList[i].ElementList.Count == 0)
                {
                    PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_12", "", TestResult.UNKNOWN);
                    testresult.UpdateTestResult(TestResult.FAIL);
                    testresult.UpdateTestDesc(" Zero SVID's in SVID ACK");
                    objtest.AddTest(testresult);
                }

                PDOElement spdsvid1 = null;
                PDOElement spdsvid2 = null;
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.SVID1, out spdsvid1);
                UsbPDHelper.TryGetHeaderMsgElement(msg.PDOList[i], PDOEnum.SVID2, out spdsvid2);


                List<PD_VI_SVIDInfo> currentSvidlst = ModuleHelper.GetSvidList_VIFNew_P1;

                // Same condition as the SOP version: checked when the VIF lists an SVID or SVID1
                // was decoded, and passes only when the first VIF SVID equals SVID1.
                if (currentSvidlst.Count > 0 || spdsvid1 != null)
                {
                    if (currentSvidlst == null || currentSvidlst.Count <= 0 || spdsvid1.ParamValue != currentSvidlst[0].SVIDValue)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_11", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("SVID1 is not as per VI File");
                        objtest.AddTest(testresult);
                    }

                }
                if (currentSvidlst.Count > 1 || (spdsvid2 != null && spdsvid2.ParamValue != 0))
                {
                    if (currentSvidlst == null || currentSvidlst.Count <= 1 || spdsvid2.ParamValue != currentSvidlst[1].SVIDValue)
                    {
                        PDSecTest testresult = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK_13", "", TestResult.UNKNOWN);
                        testresult.UpdateTestResult(TestResult.FAIL);
                        testresult.UpdateTestDesc("SVID2 is not as per VI File");
                        objtest.AddTest(testresult);
                    }
                }

                if (objtest.GetTestResult() == TestResult.UNKNOWN)
                    objtest.UpdateTestResult(TestResult.PASS);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostic, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NoFile);
            }
        }
    }
}
