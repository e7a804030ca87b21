/*
 * Checks how a USB PD 3 device under test answers a chunked extended message sent by the tester,
 * and whether it requests chunks within the expected time window. Configure builds a firmware
 * message group that sends a chunked vendor-defined extended message, whose first 30 bytes come
 * from Config_Chunked, and then runs the base configuration. On a firmware implementation,
 * Validate hands the captured traffic to ValidationChanges_FirmwareConfig. That method loops over
 * the supported test conditions, stores each one in currentTestCondition and runs
 * ValidateChunkResponse_WithoutVIFCheck first; the header and chunk re-request checks run only
 * when that call returns true. currentTestCondition decides SOP versus SOP1 addressing and the
 * expected port roles in every later check, so it must be set before those methods are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using NorveVo;
using USB_PDModule;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_ALL3_6_ChunkSenderResponseTimer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Test condition of the iteration in progress, assigned per condition by
        /// ValidationChanges_FirmwareConfig. When ExecuteOnTestCondition returns false for it, the
        /// checks switch to SOP1 messages, cable plug roles and the odd-numbered assertion IDs.
        /// </summary>
        private PDM_TestConditions currentTestCondition;

        /// <summary>
        /// Fixed to PD3 by the constructor, so this test only targets PD3 mode.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Reads from the host whether the current test runs on a firmware implementation.
        /// IsFWImple later picks the Configure path and decides whether Validate runs the
        /// per-condition checks at all.
        /// </summary>
        public TEST_PD_PROT_ALL3_6_ChunkSenderResponseTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        { m_SupportedPDVersion = SupportedPDMode.PD3; IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl; }


        /// <summary>
        /// Builds a 264-byte chunked extended message image, passes the whole image to the
        /// controller through ConfigExdMsgSettings, and returns only its first 30 bytes as the
        /// content of the first chunk. If anything throws, the exception is logged and null is
        /// returned.
        /// </summary>
        private byte[] Config_Chunked()
        {
            // Stays null unless every step succeeds, so a failure anywhere yields null rather than
            // a partial array.
            byte[] chunkingConfigBytes = null;
            try
            {
                // Message Content According to Spec, for a chunked transmission of a Vendor Defined Extended Message
                byte[] tempStorn = new byte[264];    //Message size is 260, rest for Headers

                tempStorn[0] = 0x9F;      //Byte 0-1, Extended message header, 7 data objects (28 bytes)
                tempStorn[1] = 0xF1;
                tempStorn[2] = 0x04;      //Byte 2-3, Extended header, chunked bit = 1, data size = 260
                tempStorn[3] = 0x81;

                // Fills the 260 data bytes at indices 4 to 263 with a counter that wraps at 256.
                // Byte 4 holds 0, byte 259 holds 255, and bytes 260 to 263 wrap round to hold 0 to
                // 3.
                for (int j = 0, d = 0; j < 260; j++)
                {
                    tempStorn[j + 4] = (byte)d;
                    d++;
                    if (d == 256) d = 0x00;
                }

                // Overwrites bytes 108 to 133 with copies of bytes 4 to 29, which are the values 0
                // to 25, so that region repeats the start of the payload inside the full image.
                for (int j = 0; j < 26; j++)
                {
                    tempStorn[108 + j] = tempStorn[j + 4];
                }

                // The controller receives the full 264-byte image, including the repeated region.
                // The returned array, by contrast, holds only the leading bytes.
                m_ObjConfHelp.m_objPDCtrl.ConfigExdMsgSettings(31, tempStorn);

                // 30 bytes is the 2-byte message header plus 28 bytes for seven data objects.
                // Those 28 bytes are the 2-byte extended header followed by payload values 0 to
                // 25.
                chunkingConfigBytes = new byte[30];
                for (int j = 0; j < 30; j++)
                {
                    chunkingConfigBytes[j] = tempStorn[j];


                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return chunkingConfigBytes;
        }

        /// <summary>
        /// Chooses the setup path from IsFWImple. On the firmware path true is returned whatever
        /// the base call reports; on the other paths the base Configure status is returned, and
        /// false is returned if an exception occurs.
        /// </summary>
        public override bool Configure()
        {
            Boolean bStatus = true;
            try
            {
                // The firmware path runs the base setup only and adds no message group here.
                if (IsFWImple)
                {
                    bStatus = true;
                    base.Configure();
                }
                else
                {
                    // For a cable DUT the message group is built once with VCONN at 5 V and the
                    // base setup runs. VCONN is then set to 0 V and the base setup runs again, and
                    // the returned status is the one from the second run.
                    if (ModuleHelper.DUTType == USBPDDeviceType.PDCABLE)
                    {
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_5V;
                        ConstructAfterPDCMessageGroup();
                        bStatus = base.Configure();
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_0V;
                        bStatus = base.Configure();
                    }
                    else
                    {
                        // Every other DUT type adds the message group and configures once.
                        ConstructAfterPDCMessageGroup();
                        bStatus = base.Configure();
                    }
                }

            }
            catch (Exception ex)
            {
                bStatus = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }



        /// <summary>
        /// Checks the DUT's reply to the chunk. It finds the matching AMS between iStIndex and
        /// iSpIndex and takes element 1 as the DUT's reply. When that reply is a Sender Response
        /// asking for chunk 1 and the timing check passes, its message header and extended header
        /// are validated into s1_ObjChunk. Any other reply type counts as Pass with a note, a null
        /// reply is a compliance failure, and a missing AMS leaves the result UnKnown.
        /// </summary>
        public void validate_Chunk_Header_ExtendedHeader(TestCaseHelper.PDTestResult s1_ObjChunk, int iStIndex, int iSpIndex, TestCaseHelper.PDTestResult ObjTestResult)
        {
            try
            {
                GetDesiredAMS_Param objGetDesiredAMS_Param = null;
                AtomicMessageSequence amsSeq = null;
                PDMessage Reqmsg = null, rxmsg = null;
                var sop = SOP_TYPE.SOP;
                // When the current condition does not execute, messages are matched on SOP1
                // instead of SOP.
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)) { sop = SOP_TYPE.SOP1; }
                var objVSendMatchCriteria = new ValidateMsgSeq(MsgType.SENDER_RESPONSE, true, 0, sop, 0, MsgTypeSec.SOP_DEBUG);
                objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStIndex, iSpIndex, AMSName.VDM_FAST_ROLE_SWAP, sop, false, false);
                // A null result means the tester's chunk sequence was not found in this window.
                amsSeq = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param, true, 0, AMSStatus.Pass, true, true, AMSStatus_Secondary.Fail_FastSwap);
                if (amsSeq != null)
                {
                    // ObtainedPDMsgIndex values are used directly as indices into the full Port A
                    // message list.
                    int revindex = amsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;     //Get chunk message index
                    rxmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[revindex];        //Get chunk message

                    // Element 1 of the AMS is taken as the DUT's reply, so the AMS must have at
                    // least two elements for this lookup.
                    int reqindex = amsSeq.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    Reqmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqindex];
                    if (Reqmsg != null)
                    {
                        if (Reqmsg.msgType == MsgType.SENDER_RESPONSE)
                        {
                            DecodePayload objDecodePDPayload = new DecodePayload();
                            var objRespMatchCriteria = new ValidateMsgSeq(Reqmsg.msgType, false, 0, 0, 0, MsgTypeSec.SOP_DEBUG);
                            // The extended header is read from the first two payload bytes in
                            // little-endian order; for example, bytes 0x04 and 0x81 give 0x8104.
                            uint index = (uint)(Reqmsg.PdoByteList[1] << 8 | Reqmsg.PdoByteList[0]);
                            var ExtenHeader = objDecodePDPayload.GetExtendedHeaderDetails(index);
                            PDOElement ChunkNumber = null;
                            UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.ChunkNO, out ChunkNumber);
                            // Only a request for chunk number 1 is checked further. Any other
                            // chunk number leaves s1_ObjChunk unchanged.
                            if (Reqmsg != null && ChunkNumber.ParamValue == 1)
                            {
                                objVSendMatchCriteria = new
                                    ValidateMsgSeq(MsgType.SENDER_RESPONSE, false, 0, 0, 0, MsgTypeSec.SOP_DEBUG);
                                // Both match criteria are Sender Response with limit 15. The
                                // header checks run only when ValidateResponseTime_Msgpck passes.
                                if (m_ObjPD2Helper.objHelper.ValidateResponseTime_Msgpck(s1_ObjChunk, m_ObjConfHelp.StrmServ.GetCCLineMsg, objVSendMatchCriteria, objRespMatchCriteria, 15, -1, false))
                                {
                                    // Expected roles default to UFP and become DFP for a DFP DUT.
                                    // They are then overridden to cable plug with DRP not
                                    // supported when the condition does not execute, so that last
                                    // rule wins.
                                    Port_Power_Role prole = Port_Power_Role.UFP;
                                    PD_PORT_Type dserl = PD_PORT_Type.UFP;
                                    if (ModuleHelper.DUTType == USBPDDeviceType.DFP) { prole = Port_Power_Role.DFP; dserl = PD_PORT_Type.DFP; }
                                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)) { prole = Port_Power_Role.CablePlug; dserl = PD_PORT_Type.DrpNotSupported; }
                                    Validate_MsgHeader(s1_ObjChunk, Reqmsg, prole, dserl, true, false, true);
                                    // Expects one data object, Request Chunk set, chunk number 1
                                    // and data size 0. These values match a request for the next
                                    // chunk that carries no data of its own.
                                    Validate_ExtendedHeader(s1_ObjChunk, Reqmsg, 1,
                                        Request_chk.RequestChunking, 1, 0, true);
                                }
                            }
                        }
                        else
                        {
                            // A reply of any other type is recorded as Pass, with its type name
                            // and protocol index written to the description.
                            s1_ObjChunk.UpdateTestResult(TestResult.Pass);
                            string erroMsg = string.Format("{0} response for the chunk: {1} at protocol index: {2}", OriginType.UUT.DeclaredName(), Reqmsg.msgType.DeclaredName(), Reqmsg.ActualGlobalIndex);
                            s1_ObjChunk.UpdateTestDesc(erroMsg);
                        }
                    }
                    else
                    {
                        s1_ObjChunk.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = String.Format("{0} response for the chunk is ignored", OriginType.UUT.DeclaredName());
                        s1_ObjChunk.UpdateTestDesc(erroMsg);
                    }
                }
                else
                {
                    // Failed to initiate Chunk
                    s1_ObjChunk.UpdateTestResult(TestResult.UnKnown);
                    string erroMsg = String.Format("{0} failed to initiate chunk message", OriginType.Tester.DeclaredName());
                    s1_ObjChunk.UpdateTestDesc(erroMsg);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the base validation first. If Check_PC_CP_Assertion returns true, PD3_Check is
        /// returned at once as it stands. Otherwise only firmware implementations run the
        /// per-condition checks, and PD3_Check collects their results.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult PD3_Check = new PDTestResult("PD3 Mode", "");
            try
            {
                base.Validate();
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(PD3_Check))
                {
                    return PD3_Check;
                }

                // Without a firmware implementation, PD3_Check is returned holding only what the
                // assertion check put into it.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(PD3_Check);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return PD3_Check;
        }


        /// <summary>
        /// Appends four firmware message entries to the after-PDC group, in this order: a chunking
        /// delay setting, a chunk-number replacement setting, the chunked message itself, and a
        /// timestamp setting. Each setting entry copies m_databuffer_PDC immediately after the
        /// controller call before it, so each call must stay paired with its AddRange and keep its
        /// place in the order. Always returns true; exceptions are only logged.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bResult = true;

            try
            {
                // Turn off tester comm1 during FW sequence execution
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Entries are added to the existing msgList without clearing it first, so each
                // call of this method adds all four entries again.
                FwMsgGrp objFwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                // A cable DUT is addressed on SOP1; every other DUT type uses SOP.
                FwMsgCfg objFwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                if (ModuleHelper.DUTType == USBPDDeviceType.PDCABLE) objFwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP1, true);

                // SCH56 CRC TX Wait
                m_ObjConfHelp.m_objPDCtrl.ChunkingDelayConfiguration(35, 5);
                // This copy must follow ChunkingDelayConfiguration; otherwise the entry would
                // carry the buffer left by an earlier call.
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgGrp.msgList.Add(objFwMsgCfg);

                objFwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                if (ModuleHelper.DUTType == USBPDDeviceType.PDCABLE) objFwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP1, true);
                // The chunk-number replacement setting is written into the shared buffer before
                // that buffer is copied into the second entry.
                m_ObjConfHelp.m_objPDCtrl.ChunkNoReplace(5, 1);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgGrp.msgList.Add(objFwMsgCfg);

                // SCH57 Chunked Message
                objFwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                if (ModuleHelper.DUTType == USBPDDeviceType.PDCABLE) objFwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP1, false);
                // This entry carries the 30 bytes from Config_Chunked instead of the controller
                // buffer. That call also sends the full image to the controller as it runs.
                objFwMsgCfg.MsgHdrPld.AddRange(Config_Chunked());
                objFwMsgGrp.msgList.Add(objFwMsgCfg);

                // The last entry is always built for SOP, even for a cable DUT, and gets 500 for
                // both its receive-expect timer and its transmit timer.
                objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.ConfigureTimestampInsertion(0);   //Disabling Timestamps
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgCfg.RxExpTimer = 500;
                objFwMsgCfg.TxTimer = 500;
                objFwMsgGrp.msgList.Add(objFwMsgCfg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bResult;
        }



        //To validate Message Header and Extended Message Header.
        public bool Validate_MsgHeader(PDTestResult objtest, PDMessage pdmsg,
            Port_Power_Role portRl, PD_PORT_Type datarole, Boolean IsExtended, Boolean IsControlmsg,
            Boolean IsUpdateResult = false)
        {
            // Decodes the header of pdmsg and runs three checks in turn: the data object count
            // against the message kind, the spec revision against Rev3, and the extended flag
            // against IsExtended. Each failure is written into objtest. Every check reassigns
            // bResult, so the returned value reflects only the final extended-flag check, and
            // earlier failures survive only in objtest.
            Boolean bResult = false;
            try
            {
                PDOElement MsgSpecRev = null, ExtendHdr = null, Dummy1 = null;

                PDOData HeaderData = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(HeaderData, PDOEnum.SpecRev, out MsgSpecRev);
                UsbPDHelper.TryGetHeaderMsgElement(HeaderData, PDOEnum.ExtendHdr, out ExtendHdr);
                // For an extended message, the extended header is read from the first two payload
                // bytes, masked to 16 bits, to find out whether the message is chunked.
                if (ExtendHdr.ParamValue != 0)
                {
                    DecodePayload objDecodePDPayload = new DecodePayload();
                    UInt32 uIndex = (UInt32)(pdmsg.PdoByteList[1] << 8 | pdmsg.PdoByteList[0]) & 0xFFFF;
                    var ExtenHeader = objDecodePDPayload.GetExtendedHeaderDetails(uIndex);

                    UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.Chunked, out Dummy1);
                }
                //No.of.Data Objects
                if (ExtendHdr.ParamValue != 0)
                {
                    // A chunked extended message must carry data objects, while an unchunked one
                    // must report zero.
                    if (Dummy1.ParamValue != 0)                    //Chunked
                    {
                        if (pdmsg.iDataObjCnt == 0)
                        {
                            objtest.UpdateTestResult(TestResult.FailCompliance);
                            objtest.UpdateTestDesc("For chunked extended message DUT sent 0 data objects");
                            bResult = false;
                        }
                        else
                            bResult = true;
                    }
                    else
                    {                                               //UnChunked
                        if (pdmsg.iDataObjCnt != 0)
                        {
                            objtest.UpdateTestResult(TestResult.FailCompliance);
                            string erroMsg = string.Format("For unchunked extended message DUT sent non-zero data objects at protocol index: {0}", pdmsg.ActualGlobalIndex);
                            objtest.UpdateTestDesc(erroMsg);
                            bResult = false;
                        }
                        else
                            bResult = true;
                    }
                }
                else
                {
                    // Without the extended bit, IsControlmsg decides the rule: control messages
                    // need zero data objects and data messages need at least one.
                    if (IsControlmsg)
                    {
                        //Control Message
                        if (pdmsg.iDataObjCnt != 0)
                        {
                            objtest.UpdateTestResult(TestResult.FailCompliance);
                            string erroMsg = string.Format("{0} sent No.of Data objects filled as non-zero for Control message at protocol index: {1}", OriginType.UUT.DeclaredName(), pdmsg.ActualGlobalIndex);
                            objtest.UpdateTestDesc(erroMsg);
                            bResult = false;
                        }
                        else
                            bResult = true;
                    }
                    else
                    {
                        //Data Message
                        if (pdmsg.iDataObjCnt == 0)
                        {
                            objtest.UpdateTestResult(TestResult.FailCompliance);
                            string erroMsg = string.Format("{0} sent No.of Data objects filled as zero for Data message at protocol index: {1}", OriginType.UUT.DeclaredName(), pdmsg.ActualGlobalIndex);
                            objtest.UpdateTestDesc(erroMsg);
                            bResult = false;
                        }
                        else
                            bResult = true;
                    }
                }
                // The spec revision must be Rev3 for every message checked here, whatever its
                // kind.
                if (MsgSpecRev.ParamValue != Msg_Spec_Rev.Rev3)
                {
                    objtest.UpdateTestResult(TestResult.FailCompliance);
                    string erroMsg = string.Format("{0} is not Rev3 at protocol index: {1}", pdmsg.msgType.DeclaredName(), pdmsg.ActualGlobalIndex);
                    objtest.UpdateTestDesc(erroMsg);
                    bResult = false;
                }
                else
                    bResult = true;
                //Extended Message Header Set
                if (IsExtended)
                {
                    // A message expected to be extended must have the extended bit equal to 1. A
                    // message not expected to be extended must have it at 0.
                    if (ExtendHdr.ParamValue != 1)
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("{0} failed to set {1} message as Extended message at protocol index: {2}", OriginType.UUT.DeclaredName(), pdmsg.msgType.DeclaredName(), pdmsg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }
                    else
                        bResult = true;
                }
                else
                {
                    if (ExtendHdr.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("{0} sent {1} message as Extended message at protocol index: {2}", OriginType.UUT.DeclaredName(), pdmsg.msgType.DeclaredName(), pdmsg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }
                    else
                        bResult = true;
                }

                // With IsUpdateResult set, a result that is still UnKnown or NotTested is promoted
                // to Pass. A result already set to a failure keeps that failure.
                if ((IsUpdateResult) && ((objtest.TestResult == TestResult.UnKnown) || (objtest.TestResult == TestResult.NotTested)))
                    objtest.TestResult = TestResult.Pass;

            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLog, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.ScopeTestConds);
            }
            return bResult;
        }


        //To validate Extended Message Header
        public bool Validate_ExtendedHeader(PDTestResult objtest,
            PDMessage pdmg, int No_of_data_objts,
            Request_chk reqchk, int chunkNO, int dataSize,
            Boolean isupdateRst = false, Boolean IsUnchunkedSupp = false)
        {
            // Decodes the message header of pdmg and its extended header from the first two
            // payload bytes, then compares each field with the expected values and writes every
            // mismatch into objtest. Results are recorded in objtest, and the calls in this class
            // ignore the returned value.
            Boolean bResult = false;
            try
            {
                DecodePayload objDecodePDPayload = new DecodePayload();
                PDOElement Dummy = null, DataObjCnt = null;

                PDOData HeaderData = UsbPDHelper.GetHeaderDetails(pdmg.Header, pdmg.sopType, pdmg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(HeaderData, PDOEnum.ExtendHdr, out Dummy);
                UsbPDHelper.TryGetHeaderMsgElement(HeaderData, PDOEnum.DataObj, out DataObjCnt);

                // Unlike Validate_MsgHeader, the combined value is not masked here; the two bytes
                // already fit in 16 bits.
                UInt32 uIndex = (UInt32)(pdmg.PdoByteList[1] << 8 | pdmg.PdoByteList[0]);
                var ExtenHeader = objDecodePDPayload.GetExtendedHeaderDetails(uIndex);

                PDOElement RequestElement = null, ChunkNumber = null, DataSize = null, CunkEn = null;
                UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.ReqChk, out RequestElement);
                UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.ChunkNO, out ChunkNumber);
                UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.DatSiz, out DataSize);
                UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.Chunked, out CunkEn);

                // When the DUT supports unchunked messages, the Chunked bit must be clear and the
                // data object count must be zero.
                if (IsUnchunkedSupp)
                {
                    if (CunkEn.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("{0} supported Unchunked extended messages, but Chunked bit is enabled at protocol index: {1}", OriginType.UUT.DeclaredName(), pdmg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }

                    // No.of.Data Objects
                    if (DataObjCnt.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("No.of data objects field was non-zero for DUT supported Unchunked at protocol index: {0}.", pdmg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }
                }
                else
                {
                    // Otherwise the Chunked bit must be set and the data object count must equal
                    // No_of_data_objts.
                    if (CunkEn.ParamValue == 0)
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("{0}/{1} not supported Unchunked extended messages, but Chunked bit is disabled {2} at protocol index: {3}",
                            OriginType.UUT.DeclaredName(), OriginType.Tester.DeclaredName(), CunkEn.ParamValue.ToString(), pdmg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }
                    if (DataObjCnt.ParamValue != No_of_data_objts)
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("No.of data objects was {0} but expected {1} at protocol index: {2}",
                            DataObjCnt.ParamValue.ToString(), No_of_data_objts.ToString(), pdmg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }

                    // Padding is checked only when the 2-byte extended header plus dataSize is not
                    // a multiple of 4. Example: dataSize 0 with one data object gives (0 + 2) % 4
                    // = 2, padLength 4 - 2 = 2 and j = 2, so payload bytes 2 and 3 must both be
                    // zero.
                    int Data_Obj = (dataSize + 2) % 4;
                    if (Data_Obj != 0)
                    {
                        // A payload whose length is not a multiple of 4 is reported as not padded,
                        // and its bytes are not inspected.
                        if ((pdmg.PdoByteList.Count % 4 != 0))
                        {
                            objtest.UpdateTestResult(TestResult.FailCompliance);
                            string erroMsg = String.Format("{0} not Padded with extra zeros, incase of Chunking at protocol index: {1}", OriginType.UUT.DeclaredName(), pdmg.ActualGlobalIndex);
                            objtest.UpdateTestDesc(erroMsg);
                        }
                        else
                        {
                            int padLength = ((No_of_data_objts * 4) - (dataSize + 2));      //Number of zeros padded at the end
                            int j = (No_of_data_objts * 4) - padLength;

                            // Each non-zero padding byte is reported separately, with its hex
                            // value and the protocol index.
                            for (int i = j; i < j + padLength; i++)
                            {
                                if (pdmg.PdoByteList[i] != 0x00)
                                {
                                    objtest.UpdateTestResult(TestResult.FailCompliance);
                                    string erroMsg = string.Format("{0} Padded with invalid data 0x {1} at protocol index: {2}, incase of Chunking",
                                        OriginType.UUT.DeclaredName(), pdmg.PdoByteList[i].ToString("X"), pdmg.ActualGlobalIndex);
                                    objtest.UpdateTestDesc(erroMsg);
                                }
                            }
                        }
                    }
                }
                // When the message header's extended bit is clear, the data object count must be
                // zero.
                if (Dummy.ParamValue != 0)   //Chunked
                {
                }
                else
                {
                    if (DataObjCnt.ParamValue != 0)  //Unchunked
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("No.of data objects not matching at protocol index: {0}", pdmg.ActualGlobalIndex);
                        objtest.UpdateTestDesc(erroMsg);
                        bResult = false;
                    }
                }

                // The Request Chunk field must equal reqchk. The failure text shows both the
                // received and the expected value as Request_chk names.
                if (RequestElement.ParamValue != (Int32)reqchk)  //Request Chunk
                {
                    objtest.UpdateTestResult(TestResult.FailCompliance);
                    string erroMsg = string.Format("{0} sent {1} but expected {2} at protocol index: {3}", OriginType.UUT.DeclaredName(), ((Request_chk)RequestElement.ParamValue).DeclaredName(), reqchk.DeclaredName(), pdmg.ActualGlobalIndex);
                    objtest.UpdateTestDesc(erroMsg);
                    bResult = false;
                }

                // A chunk request for a nonzero chunk number must also have the Chunked bit set.
                // This failure is recorded in objtest only.
                if ((reqchk == Request_chk.RequestChunking) && (chunkNO != 0))
                {
                    if (CunkEn.ParamValue != 1)  //Chunked Extended Message
                    {
                        objtest.UpdateTestResult(TestResult.FailCompliance);
                        string erroMsg = string.Format("{0} Failed to send Chunked Extended Message", OriginType.UUT.DeclaredName());
                        objtest.UpdateTestDesc(erroMsg);
                    }

                }
                // The chunk number and the data size must each equal the expected values exactly.
                if (ChunkNumber.ParamValue != chunkNO)
                {
                    objtest.UpdateTestResult(TestResult.FailCompliance);
                    string erroMsg = string.Format("{0} sent Chunk Number was: {1} but expected Chunk Number was {2} at protocol index: {3}", OriginType.UUT.DeclaredName(), ChunkNumber.ParamValue.ToString(), chunkNO.ToString(), pdmg.ActualGlobalIndex);
                    objtest.UpdateTestDesc(erroMsg);
                    bResult = false;
                }

                if (DataSize.ParamValue != dataSize)
                {
                    objtest.UpdateTestResult(TestResult.FailCompliance);
                    string erroMsg = string.Format("DataSize was {0} bytes but expected {1} bytes at protocol index: {2}", DataSize.ParamValue.ToString(), dataSize.ToString(), pdmg.ActualGlobalIndex);
                    objtest.UpdateTestDesc(erroMsg);
                    bResult = false;
                }

                // Bit 9 of the extended header must be clear. For example, 0x8104 shifted right by
                // 9 is 0x40, whose low bit is 0, so that header passes.
                if ((uIndex >> 9 & 1) != 0)
                {
                    objtest.UpdateTestResult(TestResult.FailCompliance);
                    objtest.UpdateTestDesc("Invalid Extended Header message");
                    bResult = false;
                }
                // Applies the same Pass promotion as Validate_MsgHeader, controlled here by
                // isupdateRst.
                if ((isupdateRst) && ((objtest.TestResult == TestResult.UnKnown) || (objtest.TestResult == TestResult.NotTested)))
                    objtest.TestResult = TestResult.Pass;
            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLog, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.ScopeTestConds);
            }
            return bResult;
        }

        /// <summary>
        /// Reports whether both sides declared support for unchunked extended messages. It reads
        /// the UnchunkSupp field from the REQUEST and the SOURCE_CAPABILITIES messages that
        /// Get_PDMessage matches on SOP in the CC line log. Returns true only when both fields are
        /// found and both equal 1; a missing message, a missing field or an exception gives false.
        /// </summary>
        public bool ValidateISDUTunChunked()
        {
            Boolean bresult = false;
            try
            {
                MsgType mSg1 = MsgType.REQUEST;
                MsgType mSg2 = MsgType.SOURCE_CAPABILITIES;

                //1. Get the UUT and Tester messages and read their Unchunked Extended Messages Supported flags
                ValidateMsgSeq objmatchCriteria1 = new ValidateMsgSeq(mSg1, false, 0, 0, 0, MsgTypeSec.SOP_DEBUG);
                ValidateMsgSeq objmatchCriteria2 = new ValidateMsgSeq(mSg2, true, 0, 0, 0, MsgTypeSec.SOP_DEBUG);

                PDMessage CBLRsp = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.GetCCLineMsg, objmatchCriteria1, SOP_TYPE.SOP);
                PDMessage FRSwtchMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.GetCCLineMsg, objmatchCriteria2, SOP_TYPE.SOP);

                // If either message is missing, bresult stays false.
                if ((CBLRsp != null) && (FRSwtchMsg != null))
                {
                    PDOElement Cbl_1 = null, Cb2_2 = null;
                    UsbPDHelper.TryGetPayloadMsgElement(CBLRsp.PdoList, PDOEnum.UnchunkSupp, out Cbl_1);
                    UsbPDHelper.TryGetPayloadMsgElement(FRSwtchMsg.PdoList, PDOEnum.UnchunkSupp, out Cb2_2);

                    if (Cbl_1 != null && Cb2_2 != null)
                    {
                        if (Cbl_1.ParamValue == 1 && Cb2_2.ParamValue == 1)
                            bresult = true;
                        else
                            bresult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bresult;

        }

        /// <summary>
        /// Scans totalMsgList from startIndex up to stopIndex for Sender Response messages not sent
        /// by the tester whose header has all five low bits set, counting them in j from zero. The
        /// match with j equal to 5 (the sixth) must request chunk 1. It is timed against the
        /// earlier match and, if the timing passes, its headers are validated into s6_Check as a
        /// cable plug message. A wrong chunk number, or fewer than six matches, fails Check and
        /// aborts s6_Check.
        /// </summary>
        public void Validate_5thChunk_request_Cable(PDTestResult Check, PDTestResult s6_Check, PDTestResult ObjTestResult, int startIndex, int stopIndex, List<PDMessage> totalMsgList)
        {
            try
            {
                var sop = SOP_TYPE.SOP;
                // The initial sender and response criteria use SOP1 when the current condition
                // does not execute, and SOP otherwise.
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)) { sop = SOP_TYPE.SOP1; }
                int j = 0;
                //Request Chunk
                bool found_chunk_req_msg = false;
                var objVSendMatchCriteria = new ValidateMsgSeq(MsgType.SENDER_RESPONSE, true, 0, sop, 0, MsgTypeSec.SOP_DEBUG);
                var objRespMatchCriteria = new ValidateMsgSeq(MsgType.SENDER_RESPONSE, false, 0, sop, 0, MsgTypeSec.SOP_DEBUG);
                for (int i = startIndex; i < stopIndex; i++)
                {
                    if (totalMsgList[i].msgType == MsgType.SENDER_RESPONSE && totalMsgList[i].IsTesterMsg == false && (totalMsgList[i].Header & 0x1F) == 0x1F)
                    {
                        // Only the sixth match is examined. Earlier matches just advance the
                        // sender criteria and the counter.
                        if (j == 5)
                        {
                            found_chunk_req_msg = true;
                            DecodePayload objDecodePDPayload = new DecodePayload();
                            objRespMatchCriteria = new ValidateMsgSeq(MsgType.SENDER_RESPONSE, false, j, sop, 0, MsgTypeSec.SOP_DEBUG);
                            var rxmsg = totalMsgList[i];
                            uint index = (uint)(rxmsg.PdoByteList[1] << 8 | rxmsg.PdoByteList[0]);
                            var ExtenHeader = objDecodePDPayload.GetExtendedHeaderDetails(index);
                            PDOElement ChunkNumber = null;
                            UsbPDHelper.TryGetHeaderMsgElement(ExtenHeader, PDOEnum.ChunkNO, out ChunkNumber);
                            // A chunk number other than 1 ends the scan, recorded as a failure to
                            // re-request the chunk.
                            if (rxmsg != null && ChunkNumber.ParamValue == 1)
                            {
                                // The sender criteria are rebuilt with index j - 1, one below the
                                // index used for this response, so the timing check spans the two
                                // consecutive matches.
                                objVSendMatchCriteria = new ValidateMsgSeq(MsgType.SENDER_RESPONSE, false, j - 1, 0, 0, MsgTypeSec.SOP_DEBUG);
                                // If the timing check fails, the loop does not break and runs on
                                // to stopIndex. Because j is already past 5, no later match is
                                // examined, and Check keeps whatever the timing check recorded.
                                if (m_ObjPD2Helper.objHelper.ValidateResponseTime_Msgpck(Check, m_ObjConfHelp.StrmServ.GetCCLineMsg, objVSendMatchCriteria, objRespMatchCriteria, 15, -1, false))
                                {
                                    Validate_MsgHeader(s6_Check, rxmsg, Port_Power_Role.CablePlug, PD_PORT_Type.DrpNotSupported, true, false, true);
                                    // Whether both sides support unchunked messages decides which
                                    // branch of Validate_ExtendedHeader applies.
                                    Boolean isUnchunkedSupp = ValidateISDUTunChunked();
                                    Validate_ExtendedHeader(s6_Check, rxmsg, 1,
                                        Request_chk.RequestChunking, 1, 0, true, isUnchunkedSupp);
                                    break;
                                }
                            }
                            else
                            {
                                Check.UpdateTestResult(TestResult.FailCompliance);
                                string erroMsg3 = string.Format("{0} failed to Re-Request 5th chunk", OriginType.UUT.DeclaredName());
                                Check.UpdateTestDesc(erroMsg3);
                                s6_Check.UpdateTestResult(TestResult.TestAborted);
                                break;
                            }
                        }
                        // After every match, the sender criteria move to that match's index on
                        // SOP1.
                        objVSendMatchCriteria = new ValidateMsgSeq(MsgType.SENDER_RESPONSE, false, j, SOP_TYPE.SOP1, 0, MsgTypeSec.SOP_DEBUG);
                        j++;
                    }
                }
                // found_chunk_req_msg becomes true as soon as a sixth match exists, whatever that
                // match's chunk number.
                if (!found_chunk_req_msg)
                {
                    Check.UpdateTestResult(TestResult.FailCompliance);
                    string erroMsg3 = string.Format("{0} failed to request the Chunk", OriginType.UUT.DeclaredName());
                    Check.UpdateTestDesc(erroMsg3);
                    s6_Check.UpdateTestResult(TestResult.TestAborted);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //Firmware config
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjPD3_Tst)
        {
            try
            {
                // Runs every supported test condition in order. Each condition gets new result
                // objects, sets currentTestCondition, and looks up its AMS range and message range
                // before the checks. Only Rev3 conditions are validated. The chunk header,
                // re-request and header-field checks run only when
                // ValidateChunkResponse_WithoutVIFCheck returns true; otherwise the group holds
                // only the chunk response result.
                PDTestResult PD3_CheckResult = new PDTestResult("", ""),
                          s1_ChunkRequestCheck = null, s2_ChunkRcvCheck = null, s3_ChunkResponseCheck = null, s4_ChunkResetCheck = null;
                PDTestResult s27_EMH_ChunkTiming_Check = new PDTestResult("Rev3", "");

                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA; int amsStartIndex, amsStopIndex;
                // Conditions are taken in dictionary order, and tcIndex also selects each
                // condition's index ranges below.
                var matchCriteriaList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                //7. Test Cases Validation.
                for (int tcIndex = 0; tcIndex < matchCriteriaList.Count; tcIndex++)
                {
                    //Initiating Group test results if Test case is executed
                    PD3_CheckResult = new PDTestResult("", "");
                    PD3_CheckResult.TestName = matchCriteriaList[tcIndex].Value.TestConditionName;

                    // For #1
                    currentTestCondition = matchCriteriaList[tcIndex].Value.TestCondition;
                    // currentTestCondition must be set before any check below, because they all
                    // read it through ExecuteOnTestCondition. The same condition also picks
                    // assertion #1 or #2 here and #4 or #5 for the response check.
                    string assertion_1 = "";
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        assertion_1 = "TEST.PD.PROT.ALL3.6#1";
                    else assertion_1 = "TEST.PD.PROT.ALL3.6#2";

                    s1_ChunkRequestCheck = new PDTestResult("Chunk Response", assertion_1);

                    s4_ChunkResetCheck = new PDTestResult("Chunk message field check", "TEST.PD.PROT.ALL3.6#3");

                    s3_ChunkResponseCheck = null;


                    s2_ChunkRcvCheck = new PDTestResult("Message Header and Extended Message Header", "TEST.PD.PROT.ALL3.6#6");

                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                    {
                        s3_ChunkResponseCheck = new PDTestResult("Response Check", "TEST.PD.PROT.ALL3.6#4");
                    }
                    else
                    {
                        s3_ChunkResponseCheck = new PDTestResult("Response Check", "TEST.PD.PROT.ALL3.6#5");
                    }

                    SelvaDex.PD_Spec_Revision rev = matchCriteriaList[tcIndex].Value.rev;
                    // AMS indices and message indices for this condition are looked up separately
                    // and bundled into CurrentIterationDetails for the checks.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(tcIndex, out amsStartIndex, out amsStopIndex, AMSList);

                    var totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int startIndex, stopIndex;
                    //Get the PP assertion startIndex and stopIndex
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(tcIndex, out startIndex, out stopIndex, totalMsgList);
                    var objCurrentIterationDetails = new CurrentIterationDetails(totalMsgList, startIndex, stopIndex, AMSList,
                            amsStartIndex, amsStopIndex);
                    if (rev == PD_Spec_Revision.RevThree)
                    {
                        // Its return value gates the rest. A pass that still returns false, such
                        // as an ignored chunk or a Not_Supported reply, skips the follow-up
                        // checks.
                        bool isSuccessful = ValidateChunkResponse_WithoutVIFCheck(objCurrentIterationDetails, s1_ChunkRequestCheck, PD3_CheckResult);
                        PD3_CheckResult.AddTest(s1_ChunkRequestCheck);
                        if (isSuccessful)
                        {
                            // Uses the AMS range of this iteration.
                            validate_Chunk_Header_ExtendedHeader(s4_ChunkResetCheck, objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, PD3_CheckResult);

                            // This call receives the raw message range rather than the AMS range,
                            // and writes its results into s3_ChunkResponseCheck and
                            // s2_ChunkRcvCheck.
                            Validate_5thChunk_request_Cable(s3_ChunkResponseCheck, s2_ChunkRcvCheck, PD3_CheckResult, startIndex, stopIndex, totalMsgList);

                            PD3_CheckResult.AddTest(s4_ChunkResetCheck);
                            PD3_CheckResult.AddTest(s3_ChunkResponseCheck);
                            PD3_CheckResult.AddTest(s2_ChunkRcvCheck);
                        }
                        // A Rev3 condition's group is added to the overall result even when only
                        // the first check ran.
                        ObjPD3_Tst.AddTest(PD3_CheckResult);
                    }
                    else
                    {
                        // Spec revision should be either PD3(Rev3) or PD2(Rev2). So, it is unexpected,
                        ObjPD3_Tst.UpdateTestResult(TestResult.UnKnown);
                        // The test as a whole is marked UnKnown, and the loop still goes on to the
                        // next condition.
                        ObjPD3_Tst.UpdateTestDesc("Invalid Spec revision");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Finds the CHUNK_REQUEST_RESPONSE AMS for this iteration, starting the search at 1, and
        /// classifies the DUT's reply to the tester's chunk. The return value tells the caller
        /// whether the follow-up checks should run. The while loop runs at most once because its
        /// body ends with break.
        /// </summary>
        public bool ValidateChunkResponse_WithoutVIFCheck(CurrentIterationDetails objCurrentIterationDetails, PDTestResult s1_ChunkResponse, PDTestResult ObjTestResult)
        {
            bool bResult = true;
            try
            {
                PDMessage resMsg = null, rxmsg = null;
                var sop = SOP_TYPE.SOP;
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)) { sop = SOP_TYPE.SOP1; }
                List<PDMessage> lstPDMsg = objCurrentIterationDetails.msgList; int stAmsList = 1; int iTotalStartIndex = 0, iTotalStop = 0;


                AtomicMessageSequence amsSeq = m_ObjPD2Helper.FindAMSForCheckID(s1_ChunkResponse,stAmsList, objCurrentIterationDetails, out iTotalStartIndex, out iTotalStop, AMSName.CHUNK_REQUEST_RESPONSE);
                while (amsSeq != null)
                {
                    int revindex = amsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;     //Get chunk message index
                    // Element 0 of the AMS is the tester's chunk, looked up in the iteration's
                    // message list and used as the start point for every timing check.
                    rxmsg = lstPDMsg[revindex];        //Get chunk message

                    int AMSSeqCount = amsSeq.ExpAMS.AmsElement.Count;
                    // When the condition does not execute (the cable plug path), a Sender Response
                    // passes with a 0 to 15 timing window, and any other reply fails. A
                    // single-element AMS means the chunk was ignored: that is recorded as Pass but
                    // returns false, so the follow-up checks are skipped.
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                    {
                        if (AMSSeqCount > 1)
                        {
                            // GetResp_Chunked_UnChunked selects the DUT's reply from the AMS;
                            // resMsg is null when passed in.
                            resMsg = m_ObjPD2Helper.GetResp_Chunked_UnChunked(resMsg, amsSeq, false, false);
                            if (resMsg.msgType == MsgType.SENDER_RESPONSE)
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Pass);
                                string erroMsg = String.Format("{0} respond with Reserved",OriginType.UUT.DeclaredName());
                                s1_ChunkResponse.UpdateTestDesc(erroMsg);
                                m_ObjPD2Helper.ValidateTimeDiff(s1_ChunkResponse, rxmsg, resMsg, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block");
                            }
                            else
                            {
                                bResult = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.FailCompliance);
                                string erroMsg = String.Format("{0} is a cable plug and respond with :{1} at protocol index: {2}", OriginType.UUT.DeclaredName(), resMsg.msgType.DeclaredName(), resMsg.ActualGlobalIndex);
                                s1_ChunkResponse.UpdateTestDesc(erroMsg);
                            }
                        }
                        else
                        {
                            bResult = false;
                            s1_ChunkResponse.UpdateTestResult(TestResult.Pass);
                            string erroMsg = String.Format("{0} is a cable plug and responded with Ignore",OriginType.UUT.DeclaredName());
                            s1_ChunkResponse.UpdateTestDesc(erroMsg);
                        }
                    }
                    else
                    {
                        // When the condition executes: a Sender Response passes within 0 to 15 and
                        // keeps the return value true. Not_Supported passes within a 40 to 50
                        // window but returns false. Any other reply, or a single-element AMS,
                        // fails compliance and returns false.
                        if (AMSSeqCount > 1)
                        {
                            resMsg = m_ObjPD2Helper.GetResp_Chunked_UnChunked(resMsg, amsSeq, false, false);

                            // The reply's global index is logged before it is classified, to help
                            // trace the result.
                            if (resMsg != null)
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteLog, "resMsg index : " + resMsg.ActualGlobalIndex.ToString(), DebLogIdentifier.ScopeTestConds);
                            //Notsupported & Request Chunk
                            if (resMsg.msgType == MsgType.SENDER_RESPONSE)
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Pass);
                                string erroMsg = String.Format("{0} respond with {1} message for the Tester initiated Chunk extended message at protocol index: {2}", OriginType.UUT.DeclaredName(), resMsg.msgType.DeclaredName(), resMsg.ActualGlobalIndex);
                                s1_ChunkResponse.UpdateTestDesc(erroMsg);
                                m_ObjPD2Helper.ValidateTimeDiff(s1_ChunkResponse, rxmsg, resMsg, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block");
                            }
                            else if (resMsg.msgType == MsgType.NOT_SUPPORTED)
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Pass);
                                string erroMsg = String.Format("{0} respond with {1} for the Tester initiated Chunk extended message at protocol index: {2}", OriginType.UUT.DeclaredName(), resMsg.msgType.DeclaredName(), resMsg.ActualGlobalIndex);
                                s1_ChunkResponse.UpdateTestDesc(erroMsg);
                                bResult = false;
                                m_ObjPD2Helper.ValidateTimeDiff(s1_ChunkResponse, rxmsg, resMsg, 40, 50, true, "[Fail] UUT sent Not_Supported mesage", "[PASS]UUT sent Not_Supported mesage");
                            }
                            else
                            {
                                bResult = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.FailCompliance);
                                string erroMsg = String.Format("{0} responded with :{1} message at protocol index: {2}", OriginType.UUT.DeclaredName(), resMsg.msgType.DeclaredName(), resMsg.ActualGlobalIndex);
                                s1_ChunkResponse.UpdateTestDesc(erroMsg);
                            }
                        }
                        else
                        {
                            bResult = false;
                            s1_ChunkResponse.UpdateTestResult(TestResult.FailCompliance);
                            string erroMsg = String.Format("{0} ignored the chunked message sent by the tester", OriginType.UUT.DeclaredName());
                            s1_ChunkResponse.UpdateTestDesc(erroMsg);
                        }
                    }
                    break;
                }
                // A missing AMS means the tester's chunk was not found, so the result is UnKnown
                // rather than a failure of the DUT.
                if (amsSeq == null)
                {
                    bResult = false;
                    s1_ChunkResponse.UpdateTestResult(TestResult.UnKnown);
                    string erroMsg = String.Format("{0} failed to initiate the Chunk",OriginType.Tester.DeclaredName());
                    s1_ChunkResponse.UpdateTestDesc(erroMsg);
                }
            }
            catch (Exception ex)
            {
                // Any exception marks the check UnKnown with a generic note, and bResult keeps
                // whatever value it had reached.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                s1_ChunkResponse.UpdateTestDesc("Unexpected error occured");
                s1_ChunkResponse.UpdateTestResult(TestResult.UnKnown);
            }
            return bResult;
        }
    }
}
