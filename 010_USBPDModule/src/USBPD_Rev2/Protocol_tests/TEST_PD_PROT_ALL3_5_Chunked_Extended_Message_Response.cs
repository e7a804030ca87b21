/*
 * Checks how a PD3 device under test handles a chunked extended message from the tester. The
 * tester is configured with a 264-byte buffer under 0x1F, and the captured CC-line traffic is
 * examined afterwards. Configure and ConstructAfterPDCMessageGroup put the first 30 bytes from
 * Config_Chunked and a following wait entry into the after-PDC message group. Validate hands off
 * to ValidationChanges_FirmwareConfig, which walks the supported PD modes and stores each mode's
 * test condition in currentTestCondition. For PD3.0 modes it runs ValidateChunkResponse and, if
 * that returns true, ValidateChunked_Header, which checks every chunk request through
 * Validate_MsgHeader and Validate_ExtendedHeader and then judges the reply after the tester's
 * chunk 9. When ExecuteOnTestCondition rejects the stored condition, the checks use cable-plug SOP
 * types and roles and a separate set of pass rules.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TestCaseHelper;
using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for one PD3 scenario. It relies on base-class members: m_ObjConfHelp reaches the
    /// PD controller and the captured message stream, m_ObjPD2Helper does AMS lookups and
    /// test-condition checks, and IsFWImple is set in the constructor. Configure and Validate both
    /// branch on that stored IsFWImple value.
    /// </summary>
    class TEST_PD_PROT_ALL3_5_Chunked_Extended_Message_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Test condition of the PD mode being validated. ValidationChanges_FirmwareConfig assigns
        /// it at the start of each loop iteration. ValidateChunkResponse and ValidateChunked_Header
        /// read it through ExecuteOnTestCondition to choose between port and cable-plug
        /// expectations, so both must run after that assignment within the same iteration.
        /// </summary>
        PDM_TestConditions currentTestCondition;
        /// <summary>
        /// Set to OnlyPD3 by the constructor; no other assignment appears in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion{ get; set; }

        public TEST_PD_PROT_ALL3_5_Chunked_Extended_Message_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                : base(objtstCaseDetails, tstrUtil, valHelper)
            {
                m_SupportedPDVersion = SupportedPDMode.OnlyPD3;
                // IsFWImple is captured here from the host flag, and later branching in Configure
                // and Validate uses this stored value.
                IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            }

        /// <summary>
        /// Builds the extended message content, registers the full buffer with the PD controller,
        /// and returns its leading 30 bytes for the message group. The whole 264-byte buffer goes
        /// to ConfigExdMsgSettings, while ConstructAfterPDCMessageGroup embeds only the 30-byte
        /// prefix.
        /// </summary>
        byte[] Config_Chunked()
        {
            byte[] payload = null;
            try
            {
                // Four fixed leading bytes are followed by 260 bytes of a repeating counter
                // pattern, 264 bytes in all.
                byte[] arraybyte_1 = new byte[264];
                arraybyte_1[0] = 0x9F;
                arraybyte_1[1] = 0xF1;
                arraybyte_1[2] = 0x04;
                arraybyte_1[3] = 0x81;
                int numberval = 0;
                // numberval wraps from 255 back to 0, so the pattern restarts once: indexes 4 to
                // 259 hold 0 to 255, and indexes 260 to 263 hold 0 to 3.
                for (int i = 0; i < 260; i++)
                {
                    arraybyte_1[i + 4] = (byte)(numberval);
                    numberval++;
                    if (numberval == 256)
                        numberval = 0;
                }

                // The full buffer is registered with 0x1F and true. The header filters in
                // ValidateChunked_Header compare the low five header bits with this same 0x1F
                // value.
                m_ObjConfHelp.m_objPDCtrl.ConfigExdMsgSettings(0x1F, arraybyte_1, true);
                // The returned prefix is the four fixed bytes plus counter values 0 to 25, copied
                // from the buffer that was just registered.
                payload = new byte[30];
                for (int i = 0; i < 30; i++)
                {
                    payload[i] = arraybyte_1[i];
                }

            }

            catch (Exception ex)
            {
                // An exception is logged and not rethrown, and payload is returned as null if the
                // copy was not yet allocated.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return payload;
        }
        /// <summary>
        /// Checks the device's chunk requests and its final reply for one PD mode, writing to two
        /// results. testObj gets the header and extended-header findings for each request, and
        /// testObj1 gets the verdict on the reply after the tester's chunk 9. stMsgIndex and
        /// spMsgIndex bound the request scans as a half-open range into TotalmsgList, while the
        /// final reply search scans GetCCLineMsg from its start. testermode only selects the
        /// expected power and data roles. Exceptions are logged and leave both results as updated
        /// so far.
        /// </summary>
        public void ValidateChunked_Header(PDTestResult testObj, PDTestResult testObj1, ControllerConfigEnum testermode, SOP_TYPE soptyp, PDTestResult ObjTestResult, int stMsgIndex = 0, int spMsgIndex = 0)
        {
            try
            {
                // The soptyp argument is overwritten here. It becomes SOP, or CABLESOP when
                // ExecuteOnTestCondition rejects the current condition, so the caller's value has
                // no effect.
                soptyp = SOP_TYPE.SOP;
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    soptyp = SOP_TYPE.CABLESOP;
                }
                bool IsDataBlkSupported = false;
                MsgType Msgtype = MsgType.DATABLCKREQ;
                MsgType RespMsgtype = MsgType.DATABLCKRESP;
                // Filters for a data block request and its response on the chosen SOP type. Both
                // searches start at stMsgIndex in the same TotalmsgList.
                ValidateMsgSeq Validate_DataBlckRequest = new ValidateMsgSeq(Msgtype, false, 0, soptyp, 0, MsgTypeSec.EXT_MSG);
                ValidateMsgSeq Validate_DataBlckResponse = new ValidateMsgSeq(RespMsgtype, true, 0, soptyp, 0, MsgTypeSec.EXT_MSG);

                PDMessage pdMsg_DataBlock = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, Validate_DataBlckRequest, soptyp, null, stMsgIndex);
                PDMessage pdMsg_DataRespBlock = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, Validate_DataBlckResponse, soptyp, null, stMsgIndex);
                // IsDataBlkSupported stays false unless both messages are found and both carry
                // FDATD equal to 1. It is later passed to Validate_ExtendedHeader as
                // IsUnchunkedSupp, which switches the expected FCHUS flag and data object count
                // for every request.
                if (pdMsg_DataBlock != null && pdMsg_DataRespBlock != null)
                {
                    PDOElement FND_CAP_MSG_ELE = null, DATA_BLK_INFO_ELE = null;

                    //Get the data reg information from the Data block msg and data block resp msge
                    UsbPDHelper.TryGetPayloadMsgElement(pdMsg_DataBlock.PdoList, PDOEnum.FDATD, out FND_CAP_MSG_ELE);
                    UsbPDHelper.TryGetPayloadMsgElement(pdMsg_DataRespBlock.PdoList, PDOEnum.FDATD, out DATA_BLK_INFO_ELE);

                    if (FND_CAP_MSG_ELE != null && DATA_BLK_INFO_ELE != null)
                    {
                        if (FND_CAP_MSG_ELE.ParamValue == 0x01 && DATA_BLK_INFO_ELE.ParamValue == 0x01)
                            IsDataBlkSupported = true;
                        else
                            IsDataBlkSupported = false;
                    }
                }


                // ChunkIndex counts the device chunk requests accepted so far; each request is
                // expected to carry chunk number ChunkIndex + 1.
                int ChunkIndex = 0;
                bool Requested_Seq_found = false;
                PDMessage currentResponsemsg = null;
                int actualRespIndex = 0;
                // Finds the reply that follows a tester-sent 0x1F extended message in the range. A
                // match at index i is used only when the entry at i + 1 is a GoodCRC or is not on
                // SOP; the entry at i + 2 then becomes currentResponsemsg and the scan stops.
                // Otherwise the scan moves on to the next matching tester message. Example: tester
                // message at 40, GoodCRC at 41, and an entry at 42 make entry 42 the
                // currentResponsemsg.
                for (int i = stMsgIndex; i < spMsgIndex; i++)
                {
                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i].msgType == MsgType.EXTD_MSG && m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i].IsTesterMsg && (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i].Header & 0x1F) == 0x1F)
                    {
                        Requested_Seq_found = true;                        
                        int resp = i + 1;  //Specific to the 1 port implementation
                        actualRespIndex = i;
                        if (resp < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count)
                        {
                            // The negated condition means: msgType is GoodCRC or sopType is not
                            // SOP. A non-GoodCRC SOP message right after the tester's message
                            // causes this match to be skipped.
                            if (!(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[resp].msgType != MsgType.GoodCRC && m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[resp].sopType == SOP_TYPE.SOP))
                            {
                                int sec_resp = resp + 1;
                                // The bounds check keeps i + 2 inside the list. Near the end of
                                // the capture no reply is taken, and currentResponsemsg can remain
                                // null.
                                if (sec_resp < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count)
                                {
                                    currentResponsemsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[sec_resp];
                                    break;
                                }
                            }
                        }
                        
                    }
                }



                ValidateMsgSeq Validate_ChunkReq = null;
                ValidateMsgSeq Validate_reservedMsg = null;
                PDMessage pdMsg_ChnkReq = null;
                Validate_ChunkReq = new ValidateMsgSeq(MsgType.EXTD_MSG, true, ChunkIndex, soptyp, 0, MsgTypeSec.EXT_MSG);
                int index = 0;
                // Walks the same range for device-sent 0x1F extended messages and treats each one,
                // in order, as the next chunk request. Each must be an extended data message whose
                // extended header shows one data object, the Request flag, chunk number ChunkIndex
                // + 1, and data size 0.
                for (int i = stMsgIndex; i < spMsgIndex; i++)
                {

                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i].msgType == MsgType.EXTD_MSG && !m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i].IsTesterMsg && (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i].Header & 0x1F) == 0x1F)
                    {
                        index = i;
                        // currentResponsemsg comes from the earlier scan. If that scan found
                        // nothing, this dereference throws, and the outer catch ends validation
                        // with testObj1 untouched.
                        Validate_reservedMsg = new ValidateMsgSeq(currentResponsemsg.msgType, false, ChunkIndex, soptyp, 0, MsgTypeSec.EXT_MSG);
                        pdMsg_ChnkReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                        if (pdMsg_ChnkReq != null)
                        {
                            // The expected roles default to Sink and DFP and become Source and UFP
                            // when the tester runs in DRPMode. When ExecuteOnTestCondition rejects
                            // the condition, both are replaced by Cable_Plug_SOP; that override
                            // wins because it is applied last.
                            Port_Power_Role portRl = Port_Power_Role.Sink;
                            PD_PORT_Type datarole = PD_PORT_Type.DFP;
                            if (testermode == ControllerConfigEnum.DRPMode)
                            {
                                portRl = Port_Power_Role.Source;
                                datarole = PD_PORT_Type.UFP;
                            }
                            if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                            {
                                portRl = Port_Power_Role.Cable_Plug_SOP;
                                datarole = PD_PORT_Type.Cable_Plug_SOP;
                            }
                            // Both return values are ignored, so findings reach only testObj. The
                            // header check passes IsExtended true and IsControlmsg false, and both
                            // calls promote testObj to Pass when nothing else changed it.
                            Validate_MsgHeader(testObj, pdMsg_ChnkReq, portRl, datarole, true, false, true);
                            Validate_ExtendedHeader(testObj, pdMsg_ChnkReq, 0x01, Request_chk.Request, (ChunkIndex + 1), 0x00, true, IsDataBlkSupported);
                        }

                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc(string.Format("DUT missed Chunk No. {0} out of 10 Chunks at protocol index: {1}",(ChunkIndex + 1).ToString(),index), -1, false);
                        }
                        // The scan stops once ChunkIndex passes 8, so at most nine device requests
                        // are checked (chunk numbers 1 to 9). Later matching messages in the range
                        // are not examined.
                        ChunkIndex++;
                        if (ChunkIndex > (0x0A - 2))
                        {
                            break;
                        }
                        Validate_ChunkReq = new ValidateMsgSeq(MsgType.EXTD_MSG, true, ChunkIndex, soptyp, 0, MsgTypeSec.EXT_MSG);
                    }
                }
                // Fewer than nine accepted requests (ChunkIndex below 9) fails testObj and skips
                // the reply check, leaving testObj1 untouched. Example: seven device requests
                // leave ChunkIndex at 7, and the description reports 7.
                if (ChunkIndex < (0x0A - 1))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("No.of Chunks Dut Requested :" + ChunkIndex.ToString() + " ,but expected to request 10 Chunks", -1, false);
                }
                else
                {
                    // Port path: the reply is located through the AMS of the tester's chunk 9 and
                    // resolved with GetResp_Chunked_UnChunked. The cable-plug branch below reads
                    // it directly from the AMS's second element instead.
                    if (m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                    {
                        bool IsReqfound = false;
                        //Validate the DUT Response in the 11th Chunk
                        Validate_ChunkReq = new ValidateMsgSeq(MsgType.EXTD_MSG, true, ChunkIndex, soptyp, 0, MsgTypeSec.EXT_MSG);

                        // Scans the whole CC-line list, not the stMsgIndex to spMsgIndex range,
                        // for tester-sent 0x1F extended messages. Only the first one with chunk
                        // number 9 is evaluated, because the loop breaks after it.
                        for (int i = 0; i < m_ObjConfHelp.StrmServ.GetCCLineMsg.Count; i++)
                        {
                            if (m_ObjConfHelp.StrmServ.GetCCLineMsg[i].msgType == MsgType.EXTD_MSG && m_ObjConfHelp.StrmServ.GetCCLineMsg[i].IsTesterMsg && (m_ObjConfHelp.StrmServ.GetCCLineMsg[i].Header & 0x1F) == 0x1F)
                            {
                                List<PDOData> tstDataBlock = new List<PDOData>();
                                tstDataBlock = m_ObjConfHelp.StrmServ.GetCCLineMsg[i].PdoList;
                                PDOElement DATA2 = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(tstDataBlock, PDOEnum.FCHUN, out DATA2);
                                // DecValue 9 selects the tester chunk that follows the nine
                                // requested chunks checked above; tester messages with other chunk
                                // numbers are passed over.
                                if (DATA2.DecValue == 9)
                                {
                                    IsReqfound = true;

                                    // The AMS is looked up by the message's global index. A null
                                    // AMS fails testObj1, and the description points to the tester
                                    // message's position in the CC-line list.
                                    AtomicMessageSequence AMS_Responsecode = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetCCLineMsg[i].ActualGlobalIndex);

                                    if (AMS_Responsecode != null)
                                    {
                                        if (AMS_Responsecode.AMSCompletionStatus == AMSStatus.AMSComplete)
                                        {
                                            // With fewer than two elements in the expected AMS,
                                            // the device is reported as ignoring the message.
                                            // Otherwise element 0 gives the index of the tester's
                                            // request in TotalmsgList.
                                            if (AMS_Responsecode.ExpAMS.AmsElement.Count > 1)
                                            {
                                                int chunk_index = AMS_Responsecode.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                PDMessage request_chunk_message = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[chunk_index];


                                                // GetResp_Chunked_UnChunked resolves the response
                                                // from the request and its AMS. A null result is
                                                // reported as the device ignoring the extended
                                                // message, and any type other than Not_Supported
                                                // fails.
                                                PDMessage ResPDMessage = m_ObjPD2Helper.GetResp_Chunked_UnChunked(request_chunk_message, AMS_Responsecode, true, true);
                                                if (ResPDMessage != null)
                                                {
                                                    if (ResPDMessage.msgType == MsgType.NotSupp)
                                                    {
                                                        testObj1.UpdateTestResult(TestResult.Pass);
                                                        // difftimer is in seconds, because the millisecond
                                                        // limits are divided by 1000 before comparing.
                                                        // Example: a request stop of 1.200000 and a reply
                                                        // start of 1.212000 give 0.012, which is within the
                                                        // 0.015 limit and is reported as 12 ms. A gap of
                                                        // 0.020 fails and is reported as 20 ms.
                                                        double difftimer = ResPDMessage.dStartTime - request_chunk_message.dStopTime;
                                                        bool IsLimitFailed = false;
                                                        string Failmsg = "";
                                                        // minlimit of -1 turns the lower bound off. Only the
                                                        // 15 ms upper limit is enforced, and a failure
                                                        // description takes the "<=" form.
                                                        double minlimit = -1;
                                                        double maxlimit = 15;
                                                        if (maxlimit >= 0)
                                                        {
                                                            if (difftimer > (maxlimit / 1000))
                                                            {
                                                                Failmsg += "" + "";
                                                                IsLimitFailed = true;
                                                            }
                                                        }
                                                        if (minlimit >= 0)
                                                        {
                                                            if (difftimer < (minlimit / 1000))
                                                            {
                                                                Failmsg += "" + "";
                                                                IsLimitFailed = true;
                                                            }
                                                        }
                                                        // The reported interval is the absolute value in
                                                        // milliseconds, rounded to three decimals in the
                                                        // description, so a negative gap appears as a
                                                        // positive number.
                                                        double actualdifftimer = Math.Abs(difftimer * 1000d);
                                                        if (IsLimitFailed)
                                                        {
                                                            testObj1.UpdateTestResult(TestResult.Fail);
                                                            testObj1.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message at protocol index: {2}. Actual time interval is: {3}ms", ResPDMessage.msgType.DeclaredName(), request_chunk_message.msgType.DeclaredName(), ResPDMessage.ActualGlobalIndex, Math.Round(actualdifftimer, 3)), -1, false);
                                                            if(minlimit >= 0 && maxlimit >= 0)
                                                                testObj1.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(difftimer, Units.Second) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime((minlimit / 1000), Units.Second) + "-" + ModuleHelper.FormatTime((maxlimit / 1000), Units.Second) +"]" , -1, false);
                                                            else if(minlimit >= 0)
                                                                testObj1.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(difftimer, Units.Second) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime((minlimit / 1000), Units.Second) + "]", -1, false);
                                                            else if(maxlimit >= 0)
                                                                testObj1.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(difftimer, Units.Second) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime((maxlimit / 1000), Units.Second) + "]", -1, false);

                                                        }
                                                        else
                                                        {
                                                            testObj1.UpdateTestResult(TestResult.Pass);
                                                            testObj1.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message. Actual time interval is: {2}ms", ResPDMessage.msgType.DeclaredName(), request_chunk_message.msgType.DeclaredName(), Math.Round(actualdifftimer, 3)), -1, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        testObj1.UpdateTestResult(TestResult.Fail);
                                                        testObj1.UpdateTestDesc(string.Format("DUT did not send {0} message after it has requested 10 chunk messages at protocol index: {1}",MsgType.NotSupp.DeclaredName(),ResPDMessage.ActualGlobalIndex), -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    testObj1.UpdateTestResult(TestResult.Fail);
                                                    testObj1.UpdateTestDesc(string.Format("DUT ignored the Extended message at protocol index: {0}", chunk_index), -1, false);
                                                }

                                            }
                                            else
                                            {
                                                testObj1.UpdateTestResult(TestResult.Fail);
                                                testObj1.UpdateTestDesc(string.Format("DUT ignored the Tester initiated Reserved messsage at protocol index {0}", AMS_Responsecode.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex), -1, false);
                                            }
                                        }
                                        else
                                        {
                                            // A completed AMS is required for judging here; an
                                            // incomplete one is handed to UpdateInComplete_Seq for
                                            // reporting instead.
                                            m_ObjPD2Helper.UpdateInComplete_Seq(testObj1, AMS_Responsecode);
                                        }
                                    }
                                    else
                                    {
                                        testObj1.UpdateTestResult(TestResult.Fail);
                                        testObj1.UpdateTestDesc(string.Format("Check the 10 chunk messages in the sequence and confirm the failure at protocol index: {0}",i), -1, false);
                                    }
                                    break;
                                }
                            }
                        }
                        // IsReqfound stays false when no tester message with chunk number 9 exists
                        // in the CC-line list, and testObj1 fails.
                        if (!IsReqfound)
                        {
                            testObj1.UpdateTestResult(TestResult.Fail);
                            testObj1.UpdateTestDesc(string.Format("DUT did not send {0} message after Tester has requested the 10 chunk messages", MsgType.NotSupp.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        // Cable-plug path: the search and timing check are the same as on the port
                        // path, with two differences. The reply is taken directly from the AMS's
                        // second element, and a completed AMS with only one element passes instead
                        // of failing.
                        bool IsReqfound = false;
                        //Validate the DUT Response in the 11th Chunk
                        Validate_ChunkReq = new ValidateMsgSeq(MsgType.EXTD_MSG, true, ChunkIndex, soptyp, 0, MsgTypeSec.EXT_MSG);

                        for (int i = 0; i < m_ObjConfHelp.StrmServ.GetCCLineMsg.Count; i++)
                        {
                            if (m_ObjConfHelp.StrmServ.GetCCLineMsg[i].msgType == MsgType.EXTD_MSG && m_ObjConfHelp.StrmServ.GetCCLineMsg[i].IsTesterMsg && (m_ObjConfHelp.StrmServ.GetCCLineMsg[i].Header & 0x1F) == 0x1F)
                            {
                                List<PDOData> tstDataBlock = new List<PDOData>();
                                tstDataBlock = m_ObjConfHelp.StrmServ.GetCCLineMsg[i].PdoList;
                                PDOElement DATA2 = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(tstDataBlock, PDOEnum.FCHUN, out DATA2);
                                if (DATA2.DecValue == 9)
                                {

                                    IsReqfound = true;
                                    AtomicMessageSequence AMS_Responsecode = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetCCLineMsg[i].ActualGlobalIndex);

                                    if (AMS_Responsecode != null)
                                    {
                                        if ((AMS_Responsecode.AMSCompletionStatus == AMSStatus.AMSComplete))
                                        {
                                            if (AMS_Responsecode.ExpAMS.AmsElement.Count > 1)
                                            {
                                                int chunk_index = AMS_Responsecode.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                PDMessage request_chunk_message = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[chunk_index];

                                                // Element 1's ObtainedPDMsgIndex indexes straight
                                                // into TotalmsgList. The null check that follows
                                                // guards only against a null list entry.
                                                int resp_index = AMS_Responsecode.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                PDMessage ResPDMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[resp_index];
                                                if(ResPDMessage != null)
                                                {
                                                    if (ResPDMessage.msgType == MsgType.NotSupp)
                                                    {
                                                        testObj1.UpdateTestResult(TestResult.Pass);
                                                        double difftimer = ResPDMessage.dStartTime - request_chunk_message.dStopTime;
                                                        bool IsLimitFailed = false;
                                                        string Failmsg = "";
                                                        double minlimit = -1;
                                                        double maxlimit = 15;
                                                        if (maxlimit >= 0)
                                                        {
                                                            if (difftimer > (maxlimit / 1000))
                                                            {
                                                                Failmsg += "" + "";
                                                                IsLimitFailed = true;
                                                            }
                                                        }
                                                        if (minlimit >= 0)
                                                        {
                                                            if (difftimer < (minlimit / 1000))
                                                            {
                                                                Failmsg += "" + "";
                                                                IsLimitFailed = true;
                                                            }
                                                        }
                                                        double actualdifftimer = Math.Abs(difftimer * 1000d);
                                                        if (IsLimitFailed)
                                                        {
                                                            testObj1.UpdateTestResult(TestResult.Fail);
                                                            testObj1.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message at protocol index: {2}. Actual time interval is: {3}ms", ResPDMessage.msgType.DeclaredName(), request_chunk_message.msgType.DeclaredName(), ResPDMessage.ActualGlobalIndex, Math.Round(actualdifftimer, 3)), -1, false);
                                                            if (minlimit >= 0 && maxlimit >= 0)
                                                                testObj1.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(difftimer, Units.Second) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime((minlimit / 1000), Units.Second) + "-" + ModuleHelper.FormatTime((maxlimit / 1000), Units.Second) + "]", -1, false);
                                                            else if (minlimit >= 0)
                                                                testObj1.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(difftimer, Units.Second) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime((minlimit / 1000), Units.Second) + "]", -1, false);
                                                            else if (maxlimit >= 0)
                                                                testObj1.UpdateTestDesc("Failed: DUT response Time:(" + ModuleHelper.FormatTime(difftimer, Units.Second) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime((maxlimit / 1000), Units.Second) + "]", -1, false);

                                                        }
                                                        else
                                                        {
                                                            testObj1.UpdateTestResult(TestResult.Pass);
                                                            testObj1.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message at protocol index: {2}. Actual time interval is: {3}ms", ResPDMessage.msgType.DeclaredName(), request_chunk_message.msgType.DeclaredName(), ResPDMessage.ActualGlobalIndex, Math.Round(actualdifftimer, 3)), -1, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        testObj1.UpdateTestResult(TestResult.Fail);
                                                        testObj1.UpdateTestDesc(string.Format("DUT did not send {0} message after it has requested 10 chunk messages at protocol index: {1}", MsgType.NotSupp.DeclaredName(), ResPDMessage.ActualGlobalIndex), -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    testObj1.UpdateTestResult(TestResult.Fail);
                                                    testObj1.UpdateTestDesc(string.Format("DUT ignored the Extended message at protocol index: {0}", resp_index), -1, false);
                                                }

                                            }
                                            else
                                            {
                                                // On this path, a completed AMS with no response
                                                // element counts as Pass, and no description is
                                                // added.
                                                testObj1.UpdateTestResult(TestResult.Pass);
                                            }
                                        }
                                        else
                                        {
                                            m_ObjPD2Helper.UpdateInComplete_Seq(testObj1, AMS_Responsecode);
                                        }
                                    }
                                    else
                                    {
                                        testObj1.UpdateTestDesc(string.Format("Check the 10 chunk messages in the sequence and confirm the failure at protocol index: {0}", i), -1, false);
                                        testObj1.UpdateTestResult(TestResult.Fail);
                                    }
                                    break;
                                    
                                }
                            }
                        }
                        if (!IsReqfound)
                        {
                            testObj1.UpdateTestDesc(string.Format("DUT did not send {0} message after Tester has requested the 10 chunk messages", MsgType.NotSupp.DeclaredName()), -1, false);
                            testObj1.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Prepares the tester before capture and returns whether setup succeeded. With IsFWImple,
        /// the base configuration runs and the method returns true whatever it reports. Otherwise,
        /// the after-PDC message group is built first and the base configuration runs afterwards. A
        /// VCONN-powered cable plug gets two base runs, first with VCONN at 3 V and then with VCONN
        /// off. Any exception yields false.
        /// </summary>
        public override bool Configure()
        {

            bool TestConditionConfig = true;

            try
            {
                if(IsFWImple)
                {
                    TestConditionConfig = true;
                    //Sets common forshared settings
                    base.Configure();
                }
                else
                {
                    if (ModuleHelper.DUTType == USBPDDeviceType.VCONN_POWERED_CABLE_CAB_PLUG)
                    {
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_3Volt_On;
                        ConstructAfterPDCMessageGroup();//Data block has to be send with VCONN Present

                        //Sets common forshared settings
                        TestConditionConfig = base.Configure();
                        // TestConditionConfig is overwritten by the second run, so the returned
                        // value reflects only the VCONN-off configuration.
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_Off;
                        TestConditionConfig = base.Configure();//Executes with Off
                    }
                    else
                    {
                        ConstructAfterPDCMessageGroup();
                        TestConditionConfig = base.Configure();
                        
                    }
                }
                
            }
            catch (Exception ex)
            {
                TestConditionConfig = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

                return TestConditionConfig;
            
        }


        /// <summary>
        /// Maps the device type to the tester mode that ValidateChunked_Header uses for its
        /// expected roles. DRP_DRD and DRP_DFP give DRPMode, and every other type, including
        /// SOURCE, SINK and VCONN-powered cable plugs, gives GenericMode. An exception also leaves
        /// GenericMode.
        /// </summary>
        public ControllerConfigEnum DecideControllerMode()
        {
            ControllerConfigEnum localcontrollerMode = ControllerConfigEnum.GenericMode;
            try
            {
                if (ModuleHelper.DUTType == USBPDDeviceType.DRP_DRD || ModuleHelper.DUTType == USBPDDeviceType.DRP_DFP)
                    localcontrollerMode = ControllerConfigEnum.DRPMode;
                else if (ModuleHelper.DUTType == USBPDDeviceType.SOURCE || ModuleHelper.DUTType == USBPDDeviceType.SINK || ModuleHelper.DUTType == USBPDDeviceType.VCONN_POWERED_CABLE_CAB_PLUG)
                    localcontrollerMode = ControllerConfigEnum.GenericMode;
                else
                    localcontrollerMode = ControllerConfigEnum.GenericMode;
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return localcontrollerMode;
        }


        /// <summary>
        /// Evaluates the captured traffic. It runs the base validation and returns early when
        /// Check_PC_CP_Assertion reports true. Otherwise, on the firmware path, it runs the
        /// per-mode checks. The "PD3 Mode" result collects one child per PD3.0 mode; an exception
        /// is logged and the result is returned as filled so far.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult ObjPD3_Tst = new TestCaseHelper.PDTestResult("PD3 Mode", "");
            try
            {
                //Common validations
                base.Validate();
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjPD3_Tst))
                {
                    return ObjPD3_Tst;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(ObjPD3_Tst);
                }
                else
                {
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjPD3_Tst;
        }

        /// <summary>
        /// Adds two entries to the after-PDC message group: the custom message built from
        /// Config_Chunked, then a wait entry whose bytes come from the controller's PDC buffer.
        /// Returns true in every case, including after a logged exception.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bChunked = true;

            try
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp MsgGr = m_ObjConfHelp.MessageGroup_AfterPDC;

                // The entry uses SOP by default; a VCONN-powered cable plug gets the same entry on
                // CABLESOP instead.
                FwMsgCfg DataBlockMsg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);

                if (ModuleHelper.DUTType == USBPDDeviceType.VCONN_POWERED_CABLE_CAB_PLUG)
                    DataBlockMsg = new FwMsgCfg(true, true, SOP_TYPE.CABLESOP, false);

                // Only the 30-byte prefix from Config_Chunked goes into this entry. A null return
                // makes AddRange throw, the catch logs it, and neither entry is added.
                DataBlockMsg.MsgHdrPld.AddRange(Config_Chunked());
                //Add the custome message as the first message
                MsgGr.msgList.Add(DataBlockMsg);

                //Add to wait for a message from DUT
                DataBlockMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // ConfigureTimestampInsertion(0) is called before m_databuffer_PDC is copied, so
                // the wait entry takes the buffer contents as they stand after that call.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTimestampInsertion(0);
                DataBlockMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // The receive-expect and transmit timers of the wait entry are both set to 500.
                DataBlockMsg.RxExpTimer = 500;
                DataBlockMsg.TxTimer = 500;
                MsgGr.msgList.Add(DataBlockMsg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bChunked;

        }

        /// <summary>
        /// Checks pdmsg's message header and, for extended messages, compares the data object count
        /// with the FCHUS flag of its extended header. Each failure adds Fail and a description to
        /// objtest. Every check reassigns Is_successful, so the returned value reflects only the
        /// last check (extended flag against IsExtended); the caller in this file ignores it.
        /// </summary>
        public bool Validate_MsgHeader(PDTestResult objtest, PDMessage pdmsg, Port_Power_Role portRl, PD_PORT_Type datarole, bool IsExtended, bool IsControlmsg, bool IsUpdateResult = false)
        {
            bool Is_successful = false;
            try
            {
                PDOElement PkdRevObj = null, ExtendObj = null, Noofdataobj = null;
                PDOData headerval = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(headerval, PDOEnum.FSPR, out PkdRevObj);

                UsbPDHelper.TryGetHeaderMsgElement(headerval, PDOEnum.FENDH, out ExtendObj);
                if (ExtendObj.ParamValue != 0x00)
                {
                    DecodePayload DPload = new DecodePayload();
                    // The extended header is the first two payload bytes, low byte first. Example:
                    // PdoByteList[0] of 0x1A and PdoByteList[1] of 0x80 give 0x801A.
                    uint Header = (uint)(((pdmsg.PdoByteList[1]) << 8) | pdmsg.PdoByteList[0]) & 0xffff;

                    PDOData chunkedresponse = DPload.GetExtendedHeaderDetails(Header);
                    UsbPDHelper.TryGetHeaderMsgElement(chunkedresponse, PDOEnum.FCHUS, out Noofdataobj);
                }
                // For an extended message, a set FCHUS flag requires at least one data object in
                // the header, and a clear flag requires zero.
                if (ExtendObj.ParamValue != 0x00)
                {
                    if (Noofdataobj.ParamValue != 0x00)
                    {
                        if (pdmsg.iDataObjCnt == 0)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc(string.Format("For chunked extended message DUT sent 0 data objects at protocol index: {0}", pdmsg.ActualGlobalIndex), -1, false);
                            Is_successful = false;
                        }
                        else
                            Is_successful = true;
                    }
                    else
                    {
                        if (pdmsg.iDataObjCnt != 0)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc(string.Format("For unchunked extended message DUT sent non-zero data objects at protocol index: {0}", pdmsg.ActualGlobalIndex), -1, false);
                            Is_successful = false;
                        }
                        else
                            Is_successful = true;
                    }
                }
                else
                {
                    // For a non-extended message, a control message must report zero data objects
                    // and a data message at least one. The caller in this file passes IsControlmsg
                    // false.
                    if (IsControlmsg)
                    {
                        if (pdmsg.iDataObjCnt != 0)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc(string.Format("DUT sent No.of Data objects filled as non-zero for Control message at protocol index: {0}", pdmsg.ActualGlobalIndex), -1, false);
                            Is_successful = false;
                        }
                        else
                            Is_successful = true;
                    }
                    else
                    {
                        if (pdmsg.iDataObjCnt == 0)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc("DUT sent No.of Data objects filled as zero for Data message at protocol index: {pdmsg.ActualGlobalIndex}", -1, false);//it should be non-zero, data objects
                            Is_successful = false;
                        }
                        else
                            Is_successful = true;
                    }
                }

                // The FSPR field must equal 2; any other value fails with a "not Rev3"
                // description.
                if (PkdRevObj.ParamValue != 0x02)
                {
                    objtest.UpdateTestResult(TestResult.Fail);
                    objtest.UpdateTestDesc(pdmsg.msgType.DeclaredName() + string.Format(" is not Rev3 at protocol index: {0}", pdmsg.ActualGlobalIndex), -1, false);
                    Is_successful = false;
                }
                else
                    Is_successful = true;

                // The extended flag must be 1 when IsExtended is true and 0 otherwise.
                if (IsExtended)
                {
                    if (ExtendObj.ParamValue != 0x01)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc(string.Format("DUT failed to set {0} message as Extended message at protocol index: {1}", pdmsg.msgType.DeclaredName(), pdmsg.ActualGlobalIndex), -1, false);
                        Is_successful = false;
                    }
                    else
                        Is_successful = true;
                }

                else
                {
                    if (ExtendObj.ParamValue != 0x00)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc(string.Format("DUT sent {0} message as Extended message at protocol index: {1}", pdmsg.msgType.DeclaredName(), pdmsg.ActualGlobalIndex), -1, false);
                        Is_successful = false;
                    }
                    else
                        Is_successful = true;
                }

                // With IsUpdateResult set, objtest moves to Pass only while it is still Measured
                // or NotMeasured, so a result already in another state is kept.
                if (IsUpdateResult && (objtest.TestResult == TestResult.Measured || objtest.TestResult == TestResult.NotMeasured))
                    objtest.TestResult = TestResult.Pass;
            }
            catch (Exception Ex)
            {
                Is_successful = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper->Validate_MsgHeader()" + Ex, DebLogIdentifier.Reserved0);
            }
            return Is_successful;
        }


        /// <summary>
        /// Checks pdmg's extended header (first two payload bytes) against the expected request
        /// flag, chunk number, data size and FCHUS flag, and checks the message header's data
        /// object count. IsUnchunkedSupp switches the rules. When true, FCHUS must be 0 and the
        /// count 0. When false, FCHUS must be non-zero, the count must equal No_of_data_objts, and
        /// padding is checked. Findings go only to objtest; the caller in this file ignores the
        /// return value.
        /// </summary>
        public bool Validate_ExtendedHeader(PDTestResult objtest, PDMessage pdmg, int No_of_data_objts, Request_chk reqchk, int chunkNO, int dataSize, bool isupdateRst = false, bool IsUnchunkedSupp = false)
        {
            bool Is_successful = false;
            try
            {
                DecodePayload DPload = new DecodePayload();
                PDOElement ExtendObj = null, Noofdataobj = null;
                uint Header = 0x00;
                PDOData headerval = UsbPDHelper.GetHeaderDetails(pdmg.Header, pdmg.sopType, pdmg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(headerval, PDOEnum.FENDH, out ExtendObj);
                // The data object count (FSDCM) is read from the message header, while the other
                // fields below come from the extended header.
                UsbPDHelper.TryGetHeaderMsgElement(headerval, PDOEnum.FSDCM, out Noofdataobj);

                Header = (uint)(((pdmg.PdoByteList[1]) << 8) | pdmg.PdoByteList[0]) & 0xffff;
                PDOData chunkedresponse = DPload.GetExtendedHeaderDetails(Header);
                PDOElement chunkedsupported = null;
                PDOElement Reqst = null, Chunknum = null, Datasize = null;
                PDOElement unchunkedSupp = null;
                UsbPDHelper.TryGetHeaderMsgElement(chunkedresponse, PDOEnum.FRQCS, out Reqst);
                UsbPDHelper.TryGetHeaderMsgElement(chunkedresponse, PDOEnum.FCHUN, out Chunknum);
                UsbPDHelper.TryGetHeaderMsgElement(chunkedresponse, PDOEnum.FDATYP, out Datasize);
                UsbPDHelper.TryGetHeaderMsgElement(chunkedresponse, PDOEnum.FCHUS, out unchunkedSupp);

                if (IsUnchunkedSupp)
                {
                    if (unchunkedSupp.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc(string.Format("DUT supported Unchunked extended messages, but Chunked bit is enabled"), -1, false);
                        Is_successful = false;
                    }

                    if (Noofdataobj.ParamValue != 0x00)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc(string.Format("No.of data objects field was non-zero for DUT supported Unchunked."), -1, false);
                        Is_successful = false;
                    }
                }
                else
                {
                    if (unchunkedSupp.ParamValue == 0)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc("DUT/Tester not supported Unchunked extended messages, but Chunked bit is disabled {" + unchunkedSupp.ParamValue + "}", -1, false);
                        Is_successful = false;
                    }

                    if (Noofdataobj.ParamValue != No_of_data_objts)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc("No.of data objects was " + Noofdataobj.ParamValue + " but expected " + No_of_data_objts, -1, false);
                        Is_successful = false;
                    }
                    // Padding check: the extended header adds 2 bytes to dataSize. With dataSize 0
                    // and one data object, (0 + 2) % 4 is 2, so the payload length must be a
                    // multiple of 4. paddingcount is then 4 - 2 = 2 and startindex is 4 - 2 = 2,
                    // so bytes 2 and 3 must be zero.
                    int extrabytes = (dataSize + 2) % 4; //2-->Extended Header
                    if (extrabytes != 0)
                    {
                        if (pdmg.PdoByteList.Count % 4 != 0)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc(string.Format("DUT not Padded with extra zeros, incase of Chunking"), -1, false);
                        }
                        else
                        {
                            int paddingcount = ((No_of_data_objts * 4) - (dataSize + 2));
                            int startindex = (No_of_data_objts * 4) - paddingcount;
                            for (int i = startindex; i < (startindex + paddingcount); i++)
                            {
                                if (pdmg.PdoByteList[i] != 0x00)
                                {
                                    objtest.UpdateTestResult(TestResult.Fail);
                                    objtest.UpdateTestDesc(string.Format("DUT Padded with invalid data 0x{0}" + ", incase of Chunking", pdmg.PdoByteList[i].ToString("X")), -1, false);
                                }
                            }
                        }
                    }
                }

                // A non-extended header must report zero data objects, whatever IsUnchunkedSupp
                // says.
                if (ExtendObj.ParamValue == 0x00)
                {
                    if (Noofdataobj.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc("No.of data objects not matching", -1, false);
                        Is_successful = false;
                    }
                }

                // The request flag is compared with the numeric value of reqchk, and a mismatch
                // names both values in the description.
                if (Reqst.ParamValue != (double)reqchk)
                {
                    objtest.UpdateTestResult(TestResult.Fail);
                    objtest.UpdateTestDesc(string.Format("DUT sent {0} but expected {1} at protocol index: {2}", ((Request_chk)Reqst.ParamValue).DeclaredName(), reqchk.DeclaredName(), pdmg.ActualGlobalIndex), -1, false);
                    Is_successful = false;
                }

                // For a Request with a non-zero chunk number, FCHUS must be exactly 1, which is
                // stricter than the non-zero test above.
                if ((reqchk == Request_chk.Request) && (chunkNO != 0))
                {
                    if (unchunkedSupp.ParamValue != 0x01)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc(string.Format("DUT Failed to send Chunked Extended Message at protocol index: {0}", pdmg.ActualGlobalIndex), -1, false);
                    }
                }

                if (Chunknum.ParamValue != chunkNO)
                {
                    objtest.UpdateTestResult(TestResult.Fail);
                    objtest.UpdateTestDesc(string.Format("DUT sent Chunk Number was: {0} but expected Chunk Number was {1} at protocol index: {2}", Chunknum.ParamValue.ToString(), chunkNO.ToString(), pdmg.ActualGlobalIndex), -1, false);
                    Is_successful = false;
                }

                if (Datasize.ParamValue != dataSize)
                {
                    objtest.UpdateTestResult(TestResult.Fail);
                    objtest.UpdateTestDesc(string.Format("DataSize was {0} bytes but expected {1} bytes at protocol index: {2}", Datasize.ParamValue, dataSize, pdmg.ActualGlobalIndex), -1, false);
                    Is_successful = false;
                }
                // Bit 9 of the extended header must be clear. Example: 0x0201 has bit 9 set and
                // fails, while 0x0001 passes.
                if (((Header >> 9) & 0x01) != 0x0)
                {
                    objtest.UpdateTestResult(TestResult.Fail);
                    objtest.UpdateTestDesc(string.Format("Invalid Extended Header message at protocol index: {0}", pdmg.ActualGlobalIndex), -1, false);
                    Is_successful = false;
                }

                // The Pass promotion follows the same rule as in Validate_MsgHeader.
                if (isupdateRst && (objtest.TestResult == TestResult.Measured || objtest.TestResult == TestResult.NotMeasured))
                    objtest.TestResult = TestResult.Pass;

            }
            catch (Exception Ex)
            {
                Is_successful = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper->Validate_MsgHeader()" + Ex, DebLogIdentifier.Reserved0);
            }
            return Is_successful;
        }



        /// <summary>
        /// Runs the per-mode checks and adds one child result per PD3.0 mode to ObjPD3_Tst. For
        /// each mode index it stores the mode's test condition, resolves that mode's AMS and packet
        /// index ranges, and runs ValidateChunkResponse. ValidateChunked_Header runs only when
        /// ValidateChunkResponse returns true. A mode with any other revision marks the overall
        /// result NotMeasured and adds no child.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult ObjPD3_Tst)
        {
            try
            {
                TestCaseHelper.PDTestResult localTestResult = new TestCaseHelper.PDTestResult("", "");
                TestCaseHelper.PDTestResult Sec1_ChunkResponse = null;
                TestCaseHelper.PDTestResult Sec2_ChunkedMessages = null;
                TestCaseHelper.PDTestResult Sec3_Seq = null;


                List<AtomicMessageSequence> objList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The supported-mode dictionary is turned into a list so that the loop position
                // dict_index can be passed to the index helpers below.
                List<KeyValuePair<int, PDModeDetails>> dictSupportedPDModes = (m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex).ToList();
                int StAmsLstInd = 0;
                int SpAmsLstInd = 0;
                for (int dict_index = 0; dict_index < dictSupportedPDModes.Count; dict_index++)
                {
                    localTestResult = new TestCaseHelper.PDTestResult("", "");
                    localTestResult.TestName = dictSupportedPDModes[dict_index].Value.TestConditionName;
                    // This must be assigned before the helper calls below, which read it through
                    // ExecuteOnTestCondition.
                    currentTestCondition = dictSupportedPDModes[dict_index].Value.TestCondition;
                    string test_id = "";
                    // Test id #1 is used when ExecuteOnTestCondition rejects the condition (the
                    // cable-plug path) and #2 otherwise; sections #3 and #4 keep fixed ids.
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        test_id = "TEST.PD.PROT.ALL3.5#1";
                    else
                        test_id = "TEST.PD.PROT.ALL3.5#2";

                    Sec1_ChunkResponse = new TestCaseHelper.PDTestResult("Chunk Response", test_id);
                    Sec2_ChunkedMessages = new TestCaseHelper.PDTestResult("Chunk message field check", "TEST.PD.PROT.ALL3.5#3");
                    Sec3_Seq = new TestCaseHelper.PDTestResult("Requested chunk message response", "TEST.PD.PROT.ALL3.5#4");

                    StAmsLstInd = -1;
                    PD_Spec_Revision rev = dictSupportedPDModes[dict_index].Value.rev;
                    SpAmsLstInd = -1;

                    // Both helpers fill start and stop indices for this mode. The AMS range goes
                    // into the iteration details for ValidateChunkResponse, and the packet range
                    // becomes ValidateChunked_Header's scan bounds.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(dict_index, out StAmsLstInd, out SpAmsLstInd, objList);

                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int stPckInd = 0;
                    int spPckInd = 0;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(dict_index, out stPckInd, out spPckInd, msgList);

                    CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(msgList, stPckInd, spPckInd, objList, StAmsLstInd, SpAmsLstInd);

                    if (rev == PD_Spec_Revision.PD3_0)
                    {
                        // The returned flag is true when the device answered with an extended
                        // message, or when an exception was caught before status was cleared. It
                        // is not the VIF chunking value itself.
                        bool IsChunkImple =  ValidateChunkResponse(objCurrentIterationDetails, Sec1_ChunkResponse, localTestResult);

                        localTestResult.AddTest(Sec1_ChunkResponse);

                        if (IsChunkImple)
                        {
                            // Sec2 gets the per-request header findings and Sec3 the verdict on
                            // the reply after chunk 9. Both are added even if
                            // ValidateChunked_Header left them untouched.
                            ControllerConfigEnum contMod = DecideControllerMode();
                            ValidateChunked_Header(Sec2_ChunkedMessages, Sec3_Seq, contMod, SOP_TYPE.SOP, localTestResult, stPckInd, spPckInd);
                            localTestResult.AddTest(Sec2_ChunkedMessages);
                            localTestResult.AddTest(Sec3_Seq);
                            
                        }
                        ObjPD3_Tst.AddTest(localTestResult);
                    }
                    else
                    {
                        // The overall result is marked NotMeasured for each non-PD3.0 mode, while
                        // children already added for other modes stay in place.
                        ObjPD3_Tst.UpdateTestResult(TestResult.NotMeasured);
                        ObjPD3_Tst.UpdateTestDesc("Invalid Spec revision", -1, false);
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Decides whether the chunk-request checks should run for the current mode by comparing
        /// the device's first response to the tester's message with the VIF chunking field. The
        /// field is read from ChunkReportModel on the cable-plug path and from
        /// VIF_ChunkedImplementationModel otherwise. status starts true and the catch does not
        /// reset it. So the method returns true only for an extended response, or for an exception
        /// raised before any branch clears status.
        /// </summary>
        public bool ValidateChunkResponse(CurrentIterationDetails objCurrentIterationDetails, PDTestResult s1_ChunkResponse, PDTestResult ObjTestResult)
        {
            bool status = true;
            try
            {
                PDMessage pdmsg_wait = null;
                PDMessage pdmsg_resp = null;
           
                SOP_TYPE soptyp = SOP_TYPE.SOP;
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))   //Cab<>Cab
                {
                    soptyp = SOP_TYPE.CABLESOP;
                }
              bool IsChunkImple = false;


                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    // Cable-plug path: a ChunkEnum value of No means not implemented, and any
                    // other readable value counts as implemented. If the VIF value cannot be read,
                    // s1 fails and the method returns false.
                    ChunkEnum? CHN_IMP_MSG_INFO = (ChunkEnum?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ChunkReportModel);
                    bool retTmp = ModuleHelper.TryGetVIFElementStatus_New(CHN_IMP_MSG_INFO, null, 0);

                    if (retTmp)
                    {
                        if (CHN_IMP_MSG_INFO == ChunkEnum.No)
                        {
                            IsChunkImple = false;
                        }
                        else
                        {
                            IsChunkImple = true;
                        }
                    }
                    else
                    {
                        s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                        s1_ChunkResponse.UpdateTestDesc("Check the VIF field Chunking_Implemented" , -1, false);
                        return false;
                    }
                }

                if (m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    Status? CHN_IMP_MSG_INFO = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ChunkedImplementationModel);
                    // Port path: Yes and No set the flag, and any other value fails s1 and returns
                    // false. When the VIF read itself fails, the method returns false without
                    // writing to s1 here; s1 is passed to TryGetVIFElementStatus_New instead.
                    bool retTmp = ModuleHelper.TryGetVIFElementStatus_New(CHN_IMP_MSG_INFO, s1_ChunkResponse, USB_PD_Module_C2_Enums.VIF_ChunkedImplementationModel);

                    if (retTmp)
                    {
                        if (CHN_IMP_MSG_INFO == Status.Yes)//Chunked is Implemented
                            IsChunkImple = true;
                        else if (CHN_IMP_MSG_INFO == Status.No)
                            IsChunkImple = false;
                        else
                        {
                            s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                            s1_ChunkResponse.UpdateTestDesc("Check the VIF field Chunking_Implemented", -1, false);
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                int stAmsIndex = objCurrentIterationDetails.iStAmsList;
                
                int spAmsIndex = objCurrentIterationDetails.iSPAmsList;
                List<PDMessage> msgList = objCurrentIterationDetails.msgList;
                int Amsintgrtnm_index = 1; 
                
                int ams_index=0;

                int Fst_obtindex = 0;
                // Finds the AMS for check 1 under AMSName.Security_Request within this mode's
                // index ranges. A null result marks s1 NotMeasured.
                AtomicMessageSequence obj_objAtmSeq = m_ObjPD2Helper.FindAMSForCheckID(s1_ChunkResponse, Amsintgrtnm_index, objCurrentIterationDetails, out ams_index, out Fst_obtindex, AMSName.Security_Request);
                
                if (obj_objAtmSeq != null)
                {
                    // The GoodCRC index of the first AMS element is the timing reference for
                    // ValidateTimeDiff. An index of 0 or less reports the tester's GoodCRC as
                    // missing and marks s1 NotMeasured.
                    int goodcrc_index = obj_objAtmSeq.ExpAMS.AmsElement[0].GoodCRCInd;
                    
                    if (goodcrc_index > 0)
                    {
                        pdmsg_wait = msgList[goodcrc_index];

                        // More than one expected element is taken as the device responding; a
                        // single element is treated as the device ignoring the message.
                        int Exp_ele_count = obj_objAtmSeq.ExpAMS.AmsElement.Count;

                        if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        {
                            if (Exp_ele_count > 1)
                            {
                                pdmsg_resp = m_ObjPD2Helper.GetResp_Chunked_UnChunked(pdmsg_resp, obj_objAtmSeq, false, false);

                                // Cable-plug path: an extended response passes only if the VIF
                                // says chunking is implemented, and its timing is checked with
                                // limits 0 and 15. status stays true, so the chunk-request checks
                                // run even when the VIF says otherwise. Any other response type
                                // fails and sets status false.
                                if (pdmsg_resp.msgType == MsgType.EXTD_MSG)
                                {
                                    if (IsChunkImple)
                                    {
                                        s1_ChunkResponse.UpdateTestResult(TestResult.Pass);
                                        s1_ChunkResponse.UpdateTestDesc("DUT respond with Reserved and the VIF value for Chunking_Implemented is True", -1, false);
                                    }
                                    else
                                    {
                                        s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                        s1_ChunkResponse.UpdateTestDesc("DUT respond with Reserved but the VIF value for Chunking_Implemented is False", -1, false);
                                    }

                                    m_ObjPD2Helper.ValidateTimeDiff(s1_ChunkResponse, pdmsg_wait, pdmsg_resp, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block", false);
                                }
                                else
                                {
                                    status = false;
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                    s1_ChunkResponse.UpdateTestDesc(String.Format("UUT is a cable plug and respond with :{0} at protocol index: {1}", pdmsg_resp.msgType.DeclaredName(), pdmsg_resp.ActualGlobalIndex), -1, false);
                                }
                            }

                            else
                            {
                                // A cable plug that ignores the message passes only when the VIF
                                // says chunking is not implemented. status becomes false either
                                // way, so no chunk-request checks follow.
                                status = false;

                                if (IsChunkImple)
                                {
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                    s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with Ignore but the VIF value for Chunking_Implemented is True", -1, false);
                                }
                                else
                                {
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Pass);
                                    s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with Ignore and the VIF value for Chunking_Implemented is False", -1, false);
                                }
                            }
                        }

                        else
                        {
                            if (Exp_ele_count > 1)
                            {
                                pdmsg_resp = m_ObjPD2Helper.GetResp_Chunked_UnChunked(pdmsg_resp, obj_objAtmSeq, false, false);

                                // A null response skips this log line. The msgType access below
                                // then throws, and the catch marks s1 NotMeasured while status is
                                // still true.
                                if (pdmsg_resp != null)
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "resMsg index : " + pdmsg_resp.ActualGlobalIndex, DebLogIdentifier.Reserved0);

                                // Port path outcomes: an extended response keeps status true and
                                // is timed with limits 0 and 15. A Not_Supported response sets
                                // status false and is timed with limits 40 and 50. Any other type
                                // fails. The first two cases also fail s1 when the VIF flag
                                // disagrees.
                                if (pdmsg_resp.msgType == MsgType.EXTD_MSG)
                                {
                                    if (!IsChunkImple)
                                    {
                                        s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                        s1_ChunkResponse.UpdateTestDesc("UUT respond with Reserved but the VIF value for Chunking_Implemented is False", -1, false);
                                    }
                                    m_ObjPD2Helper.ValidateTimeDiff(s1_ChunkResponse, pdmsg_wait, pdmsg_resp, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block", false);
                                }
                                else if (pdmsg_resp.msgType == MsgType.NotSupp)
                                {
                                    if (IsChunkImple)
                                    {
                                        s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                        s1_ChunkResponse.UpdateTestDesc(String.Format("UUT respond with {0} but the VIF value for Chunking_Implemented is True", MsgType.NotSupp.DeclaredName()), -1, false);
                                    }

                                    status = false;
                                    m_ObjPD2Helper.ValidateTimeDiff(s1_ChunkResponse, pdmsg_wait, pdmsg_resp, 40, 50, true, "[Fail] UUT sent Not_Supported mesage", String.Format("[PASS]UUT sent {0} mesage", MsgType.NotSupp.DeclaredName()), false);
                                }
                                else
                                {
                                    status = false;
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                    s1_ChunkResponse.UpdateTestDesc(String.Format("UUT respond with :{0} at protocol index: {1}", pdmsg_resp.msgType.DeclaredName(), pdmsg_resp.ActualGlobalIndex), -1, false);
                                }
                            }

                            else
                            {
                                // A port device that ignores the chunked message fails whatever
                                // the VIF flag says.
                                status = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.Fail);
                                s1_ChunkResponse.UpdateTestDesc("UUT ignored the chunked message sent by the tester", -1, false);
                            }
                        }
                    }
                    else
                    {
                        status = false;
                        s1_ChunkResponse.UpdateTestResult(TestResult.NotMeasured);
                        s1_ChunkResponse.UpdateTestDesc(String.Format("{0} failed to initiate the {1}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    status = false;
                    s1_ChunkResponse.UpdateTestResult(TestResult.NotMeasured);
                    s1_ChunkResponse.UpdateTestDesc(String.Format("{0} failed to initiate the Chunk", OriginType.Tester.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                // An exception marks s1 NotMeasured with a generic description. status is not
                // changed here, so it may still be true when returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                s1_ChunkResponse.UpdateTestResult(TestResult.NotMeasured);
                s1_ChunkResponse.UpdateTestDesc("Unexpected error occured", -1, false);
            }
            return status;
        }


    }
}
