/*
 * Selects which deterministic VDM UFP and cable test cases are run, queues the VDM messages the
 * tester sends to the device under test, and checks the replies captured on the CC line. A test
 * method prepares the link, either through a PD contract or through cable tester mode. It records
 * how many CC messages are already captured, has a Config_ method build and send a message group,
 * and then has a Val_ method scan the captured list from that recorded index for the request and
 * its reply. The methods share the objTester, objTstrComm and objHelperclass fields. The Config_
 * methods clear objTester.IsTesterCommEn while they build a group and set it again before the
 * group is handed to the tester. Results are written into PDTestResult objects rather than
 * returned.
 */
using AppFrameWork;
using CalibLibrary;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using TestCaseHelper;
using Brivatra.Report.SignLib;
using MigraDocCore.DocumentObjectModel;
using Newtonsoft.Json;
using static System.Resources.ResXFileRef;
using System.Net.Http.Headers;
using System.ComponentModel;
using System.Windows.Forms.DataVisualization.Charting;
using static System.Collections.Specialized.BitVector32;
using BeltaRex;
using Brivatra.Core.FilesManager;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// This function collects the selected deterministic VDM UFP and cable test cases.
        /// </summary>
        /// <param name="bSlctlst"></param>
        //=======================Get Selected Testcases in PD Test Engine================================
        public void Get_Deterministic_VDM_UFPTestsCasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // The list is created before the try block, so the out parameter holds a list even
            // when an exception cuts the scan short; in that case it holds only the entries added
            // so far.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> lstTestCases = ModuleHelper.TestCaseList;
                ConfigTestSelection tcfgSlct = null;
                // Selected entries are appended in the order they appear in
                // ModuleHelper.TestCaseList, so the returned list keeps that order and not the
                // order of the checks below.
                for (int i = 0; i < lstTestCases.Count; i++)
                {
                    if (lstTestCases[i].IsSelected)
                    {                        
                        // Each check compares against a different enum value, so at most one of
                        // them matches a given entry. A selected test case whose enum is not
                        // listed here leaves tcfgSlct null and is not added.
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VDMU_E1_Fields_Checks_Discover_Identity)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VDMU_E1_Fields_Checks_Discover_Identity, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VDMU_E3_Fields_Checks_Discover_Modes)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VDMU_E3_Fields_Checks_Discover_Modes, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VDMU_E4_Fields_Checks_Enter_Mode)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VDMU_E4_Fields_Checks_Enter_Mode, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VDMU_E5_Fields_Checks_Enter_Mode_Rejection)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VDMU_E5_Fields_Checks_Enter_Mode_Rejection, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E6_Fields_Checks_Soft_Reset_VDM_Ignored)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E6_Fields_Checks_Soft_Reset_VDM_Ignored, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E7_Fields_Checks_Attention_Request_Structured_VDM)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E7_Fields_Checks_Attention_Request_Structured_VDM, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E8_Fields_Checks_Exit_Request)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E8_Fields_Checks_Exit_Request, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E9_Verify_Discover_Mode_Behavior)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E9_Verify_Discover_Mode_Behavior, true);                        
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E10_VCONN_Applied_VDM_Response_Embedded_Cable_Controller)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E10_VCONN_Applied_VDM_Response_Embedded_Cable_Controller, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E11_Structured_VDM_Responses_Timing_V109)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E11_Structured_VDM_Responses_Timing_V109, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VDMU_E12_VDM_Connection_Functionality_After_Not_Supported_Command)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VDMU_E12_VDM_Connection_Functionality_After_Not_Supported_Command, true);                 
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VCD_E1_Check_Continuity_Core_Pins)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VCD_E1_Check_Continuity_Core_Pins, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VCD_E2_Cable_Drives_VCONN)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VCD_E2_Cable_Drives_VCONN, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VCD_E3_VCONN_is_Not_Lost_When_Tx_Configured_SOP_P_P)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VCD_E3_VCONN_is_Not_Lost_When_Tx_Configured_SOP_P_P, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VCD_E4_Cable_Responds_to_Discover_Identity_SOP_P )
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VCD_E4_Cable_Responds_to_Discover_Identity_SOP_P, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VCD_E5_Cable_Responds_to_Discover_Identity_SOP_PP)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VCD_E5_Cable_Responds_to_Discover_Identity_SOP_PP, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PDT_VCD_E6_Cable_Responds_to_Discover_SVIDs_SOP_P_P)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PDT_VCD_E6_Cable_Responds_to_Discover_SVIDs_SOP_P_P, true);
                        if (lstTestCases[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VCD_E7_Cable_Responds_to_Discover_Modes_SOP_P_P)
                            tcfgSlct = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VCD_E7_Cable_Responds_to_Discover_Modes_SOP_P_P, true);

                        if (tcfgSlct != null)
                            bSlctlst.Add(tcfgSlct);
                        // Resetting to null after each selected entry stops a later selected entry
                        // that matches none of the checks from adding the previous entry a second
                        // time.
                        tcfgSlct = null;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ComplianceFactoryRev3-> Get_Deterministic_Provider_ConsumerTestcasesCount()" + e);
            }
        }

        /// <summary>
        /// Builds and sends a two-message VDM transmit group on the given SOP type, then returns
        /// the group so the caller can refer to what was sent. If anything throws, it returns a new
        /// empty group instead, so callers can check the group's message list to tell whether
        /// configuration succeeded.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E1_E5(SOP_TYPE soptype)
        {
            // Tester communication is turned off while the group is built, and turned back on just
            // before ConfigGroupMsgs and in the catch block, so it is never left off when the
            // method returns.
            objTester.IsTesterCommEn = false;

            FwMsgGrp pkt = new FwMsgGrp();
            pkt.cfgType = FwMsgCfgType.TxMsg;
            try
            {
                // Both messages use the same constructor flags, a 200 transmit timer and the same
                // header arguments. They differ only in their single payload word, which ends in
                // 01 for the first message and 02 for the second.
                FwMsgCfg p4 = new FwMsgCfg(true, true, soptype, false);
                p4.TxTimer = 200;
                p4.UpdateHeader(0x104F, 0x01, 0x01, false);
                p4.UpdatePayload(new List<uint> { (0xFF008001) });
                pkt.msgList.Add(p4);

                FwMsgCfg p5 = new FwMsgCfg(true, true, soptype, false);
                p5.TxTimer = 200;
                p5.UpdateHeader(0x104F, 0x01, 0x01, false);
                p5.UpdatePayload(new List<uint> { (0xFF008002) });
                pkt.msgList.Add(p5);

                objTester.IsTesterCommEn = true;
                // The group is loaded into the tester before the controller is switched to PD
                // configuration. Only then does the wait for its total transmit and receive time
                // start.
                objTester.ConfigGroupMsgs(pkt, FwMsgGroupCategory.Group1_Clear_Counters);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD);
                objTstrComm.WaitFor(pkt.GetTotalTime_TxRx());                
                // The first argument, 2, matches the two messages queued above; the single-message
                // configuration further down passes 1 instead.
                objTstrComm.VerifyChangeInMsgCount(2, 250, 1);
            }
            catch (Exception eErr)
            {
                objTester.IsTesterCommEn = true;
                // Replacing the group on failure discards any messages already added, so a partly
                // built group is never returned.
                pkt = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_VDM_UFP_E1_E5() " + eErr);
            }

            return pkt;
        }

        /// <summary>
        /// Looks for a tester-initiated Discover Identity on the given SOP type, starting at
        /// iPrevInd, and then for the DUT's reply after it. The reply is classed as ACK (Pass), NAK
        /// (Fail), anything else (NotExecuted) or missing. This method only ever sets
        /// bIsModalOprSupported to true, so the caller must start it at false.
        /// </summary>
        public void Val_Disc_ID(ref PDTestResult testObj, ref bool bIsModalOprSupported, List<PDMessage> msgList, ref int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                ValidateMsgSeq vmsgSeq = null;
                PDMessage vdmMsg;
                PDMessage pdMsg = null;
                int iPacketIndex_obtainedAfterPrevIndex = 0;
                // iPrevInd is used twice: inside the sequence descriptor and as the start index
                // passed to Get_VDM_Message. This method does not change it.
                vmsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 0, sopType, iPrevInd, MsgType.VdmMessage);
                vdmMsg = objHelperclass.Get_VDM_Message(msgList, vmsgSeq, sopType, null, iPrevInd);
                if (vdmMsg != null)
                {
                    testObj.MapPacketDetails(vdmMsg, testObj);
                    // The reply search starts one message past the request. When no reply is
                    // found, the out index tells the two failure cases apart below.
                    pdMsg = objHelperclass.GetPDMsgResponseFromList(msgList, vdmMsg.MsgInd + 1, vmsgSeq, out iPacketIndex_obtainedAfterPrevIndex, true);
                    if (pdMsg != null)
                    {
                        testObj.MapPacketDetails(pdMsg, testObj);
                        if (pdMsg.vdmCmd == VDM_CMD.Discover_Identity && pdMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            testObj.UpdateTestResult(TestResult.Pass);
                            PDOElement productTypeM;
                            // The modal-operation field is read from the ACK's payload objects. It
                            // counts as supported only when the field is present and its value is
                            // exactly 1; a missing field or any other value leaves the flag
                            // unchanged.
                            UsbPDHelper.TryGetPayloadMsgElement(pdMsg.PdoList, PDOEnum.ID_Header_ModalOperation, out productTypeM);
                            if(productTypeM != null)
                            {
                                if (productTypeM.ParamValue == 1)
                                    bIsModalOprSupported = true;
                            }
                        }
                        else if (pdMsg.vdmCmd == VDM_CMD.Discover_Identity && pdMsg.vdmCmdType == VDM_CMD_Type.NAK)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT responded with NAK for Discover ID");

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.NotExecuted);
                            testObj.UpdateTestDesc("Unexpected response for Discover ID");

                        }
                    }
                    else
                    {
                        // An out index of -1 is reported as the DUT not sending GoodCRC for the
                        // VDM (NotExecuted). Any other index means the VDM was acknowledged but
                        // got no Discover Identity reply (Fail).
                        if(iPacketIndex_obtainedAfterPrevIndex == -1)
                        {
                            testObj.UpdateTestResult(TestResult.NotExecuted);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT doesnot responded for Discover ID");
                        }
                    }
                }
                else
                {

                    testObj.UpdateTestResult(TestResult.NE);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID");

                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Val_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity() " + e);

            }
        }

        /// <summary>
        /// Same request-then-reply search as Val_Disc_ID, but for Discover SVIDs. It returns the
        /// ACK message so the caller can read the SVIDs it carries. It returns null on NAK, on an
        /// unexpected reply, on no reply, when no request is found, and when an exception is
        /// caught.
        /// </summary>
        public PDMessage Val_Disc_SVID(ref PDTestResult testObj, ref bool bIsModalOprSupported, List<PDMessage> msgList, ref int iPrevInd, SOP_TYPE sopType)
        {
            PDMessage ackMsg = null;
            try
            {
                ValidateMsgSeq vmsgSeq = null;
                PDMessage vdmMsg;
                PDMessage pdMsg = null;
                int iPacketIndex_obtainedAfterPrevIndex = 0;
                vmsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Initiator, true, 0, sopType, iPrevInd, MsgType.VdmMessage);
                vdmMsg = objHelperclass.Get_VDM_Message(msgList, vmsgSeq, sopType, null, iPrevInd);
                if (vdmMsg != null)
                {
                    testObj.MapPacketDetails(vdmMsg, testObj);
                    pdMsg = objHelperclass.GetPDMsgResponseFromList(msgList, vdmMsg.MsgInd + 1, vmsgSeq, out iPacketIndex_obtainedAfterPrevIndex, true);
                    if (pdMsg != null)
                    {
                        testObj.MapPacketDetails(pdMsg, testObj);
                        if (pdMsg.vdmCmd == VDM_CMD.Discover_SVIDs && pdMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            testObj.UpdateTestResult(TestResult.Pass);
                            // Only the ACK path sets the return value; every other branch records
                            // a result on testObj and leaves ackMsg null.
                            ackMsg = pdMsg;
                        }
                        else if (pdMsg.vdmCmd == VDM_CMD.Discover_SVIDs && pdMsg.vdmCmdType == VDM_CMD_Type.NAK)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT responded with NAK for Discover SVID");

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.NotExecuted);
                            testObj.UpdateTestDesc("Unexpected response for Discover SVID");

                        }
                    }
                    else
                    {
                        // Unlike Val_Disc_ID, there is no -1 check here, so a missing GoodCRC and
                        // a missing reply are both recorded as Fail.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT doesnot responded for Discover SVID");
                    }
                }
                else
                {

                    testObj.UpdateTestResult(TestResult.NE);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID");

                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine-> Val_Disc_Mode()" + e);
            }
            return ackMsg;
        }



        /// <summary>
        /// Finds the next Discover Modes request at or after iPrevInd and the DUT's reply to it. On
        /// ACK, it checks the VDM header against uiSVID and compares the payload length with the
        /// header's object count. It moves iPrevInd forward past what it consumed so repeated
        /// calls, for example once per SVID, walk through the captured list in order.
        /// </summary>
        public void Val_Disc_Mode(ref PDTestResult testObj, ref int iPrevInd, List<PDMessage> msgList, SOP_TYPE sopType, uint uiSVID)
        {
            try
            {
                // The sequence descriptor is given 0 as its index argument, unlike the other
                // validators. The search position still comes from iPrevInd, passed to
                // Get_VDM_Message below.
                ValidateMsgSeq vmsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Modes, VDM_CMD_Type.Initiator, true, 0, sopType, 0, MsgType.VdmMessage);
                PDMessage vdmMsg;
                PDMessage pdMsg = null;
                int iPacketIndex_obtainedAfterPrevIndex = 0;
                vdmMsg = objHelperclass.Get_VDM_Message(msgList, vmsgSeq, sopType, null, iPrevInd);
                if (vdmMsg != null)
                {
                    // iPrevInd first moves to the request, so that if no reply is found the next
                    // call resumes after this request instead of finding it again.
                    iPrevInd = vdmMsg.MsgInd;
                    pdMsg = objHelperclass.GetPDMsgResponseFromList(msgList, iPrevInd + 1, vmsgSeq, out iPacketIndex_obtainedAfterPrevIndex, true);
                    if (pdMsg != null)
                    {
                        // iPrevInd then moves to the reply itself. The next call's Get_VDM_Message
                        // search starts from that index.
                        iPrevInd = pdMsg.MsgInd;
                        if (pdMsg.vdmCmd == VDM_CMD.Discover_Modes && pdMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            // uSpec is 1 only when the DUT is not a Cable_PD3_1 device and
                            // m_DUT_PDRevType is 2. Cable devices always pass 0. The same rule is
                            // used in the Discover Identity validator.
                            uint uSpec = 0;
                            if (ModuleHelper.DUTType != USBPDDeviceType.Cable_PD3_1)
                            {
                                if (objTstrComm.m_DUT_PDRevType == 2)
                                    uSpec = 1;
                            }
                            objHelperclass.Validate_VDMHeader_Rev2(testObj, pdMsg, uiSVID, 1, uSpec);
                            PDOData VDM_StructHeader = UsbPDHelper.GetHeaderDetails(pdMsg.Header, pdMsg.sopType, pdMsg.msgType);
                            var NoOfDO = VDM_StructHeader.GetPDOElement(PDOEnum.NoOfObjects);
                            // The data objects actually received must equal the count stated in
                            // the message header. For example, a header claiming 3 objects with
                            // only 2 in PdoList is recorded as NotExecuted; 3 and 3 gives Pass.
                            if (pdMsg.PdoList.Count != NoOfDO.ParamValue)
                            {
                                testObj.UpdateTestResult(TestResult.NotExecuted);
                                testObj.UpdateTestDesc("DUT sent insufficient PDO's with respect to no. of data objects");
                            }
                            else
                                testObj.UpdateTestResult(TestResult.Pass);

                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.NotExecuted);
                        testObj.UpdateTestDesc("DUT failed to respond for Discover mode");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NE);
                    testObj.UpdateTestDesc("Tester failed to send discover mode");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine-> Val_Disc_Mode()" + e);
            }
        }

        /// <summary>
        /// Sends one VDM on the given SOP type, using the same header and first payload word as the
        /// first message of the two-message groups. It waits for the group's transmit and receive
        /// time and then checks that the message count changed by 1.
        /// </summary>
        public void Config_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity(SOP_TYPE sopType)
        {
            // IsTesterCommEn is cleared while the group is built and set again after the
            // try/catch, so it ends up true even if building or sending throws.
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgGrp pkt = new FwMsgGrp();
                pkt.cfgType = FwMsgCfgType.TxMsg;
                FwMsgCfg p8 = new FwMsgCfg(true, true, sopType, false);
                p8.TxTimer = 200;
                p8.UpdateHeader(0x104F, 0x01, 0x01, false);
                p8.UpdatePayload(new List<uint> { (0xFF008001) });
                pkt.msgList.Add(p8);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(pkt, FwMsgGroupCategory.Group1_Clear_Counters);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD);
                objTstrComm.WaitFor(pkt.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 250, 1);
            }
            catch (Exception eErr)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity() " + eErr);
            }
            objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// Validates the DUT's Discover Identity reply captured after iPrevInd. On ACK it checks
        /// the VDM header and then applies product-type rules to the second data object: the
        /// allowed SOP type and the expected object count in the message header. The checks are not
        /// chained with else, so one reply can trigger several failure updates in turn.
        /// </summary>
        public void Val_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd)
        {
            try
            {
                ValidateMsgSeq vmsgSeq = null;
                PDMessage vdmMsg;
                PDMessage pdMsg = null;
                // Reads the live list of captured CC messages from the stream service instead of
                // taking a list from the caller. iPrevInd must therefore index into this same
                // list.
                List<PDMessage> rcvCCMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;

                int iPacketIndex_obtainedAfterPrevIndex = 0;
                vmsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 0, sopType, iPrevInd, MsgType.VdmMessage);
                vdmMsg = objHelperclass.Get_VDM_Message(rcvCCMsg, vmsgSeq, sopType, null, iPrevInd);
                if (vdmMsg != null)
                {
                    testObj.MapPacketDetails(vdmMsg, testObj);
                    pdMsg = objHelperclass.GetPDMsgResponseFromList(rcvCCMsg, vdmMsg.MsgInd + 1, vmsgSeq, out iPacketIndex_obtainedAfterPrevIndex, true);
                    if (pdMsg != null)
                    {
                        testObj.MapPacketDetails(pdMsg, testObj);
                        if (pdMsg.vdmCmd == VDM_CMD.Discover_Identity && pdMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            uint uSpec = 0;
                            if (ModuleHelper.DUTType != USBPDDeviceType.Cable_PD3_1)
                            {
                                if (objTstrComm.m_DUT_PDRevType == 2)
                                    uSpec = 1;
                            }
                            // The second argument, 0xFF00, fills the position that Val_Disc_Mode
                            // fills with its uiSVID parameter. The uSpec value follows the rule
                            // described in Val_Disc_Mode.
                            objHelperclass.Validate_VDMHeader_Rev2(testObj, pdMsg, 0xFF00, 1, uSpec);

                            // The product-type rules need a second data object. A reply with one
                            // object or none passes only the header validation above.
                            if (pdMsg.PdoList.Count > 1)
                            {
                                var PdidListByte2 = pdMsg.PdoList[1];

                                var ProductType = PdidListByte2.GetPDOElement(PDOEnum.ProductType);
                                // Product type values of 6 and above are rejected. Validation
                                // still continues below, so the later checks can update the result
                                // again.
                                if (ProductType.ParamValue >= 6)
                                {
                                    testObj.UpdateTestResult(TestResult.NotExecuted);
                                    testObj.UpdateTestDesc(pdMsg.vdmCmd.DeclaredName() + "-" + pdMsg.vdmCmdType.DeclaredName() + " has invalid product type");
                                }
                                var ProductTypeVDM = UsbPDHelper.GetHeaderDetails(pdMsg.Header, sopType, pdMsg.msgType);
                                var PSValue = ProductTypeVDM.GetPDOElement(PDOEnum.PortSource);
                                // Types 1 and 2 must arrive on SOP and need an object count of 4
                                // in the message header. For example, type 2 seen on SOP_P with a
                                // count of 4 fails only the SOP check.
                                if (ProductType.ParamValue == 1 || ProductType.ParamValue == 2)
                                {
                                    if (pdMsg.sopType != SOP_TYPE.SOP)
                                    {
                                        testObj.UpdateTestResult(TestResult.NotExecuted);
                                        testObj.UpdateTestDesc(string.Format("Value {0} is reserved for cable plug", ProductType.ParamValue));
                                    }
                                    var NoOfDO = ProductTypeVDM.GetPDOElement(PDOEnum.NoOfObjects);
                                    if (NoOfDO.ParamValue != 0x04)
                                    {
                                        testObj.UpdateTestResult(TestResult.NotExecuted);
                                        testObj.UpdateTestDesc(pdMsg.vdmCmd.DeclaredName() + "-" + pdMsg.vdmCmdType.DeclaredName() + " has No.of Data objects mismatch with respect to product type");
                                    }
                                }
                                // Types 3, 4 and 5 need an object count of 5. They are expected on
                                // SOP_P or SOP_PP, but type 5 is exempt from that SOP rule. For
                                // example, type 3 on SOP gives Invalid, while type 5 on SOP only
                                // has its count checked.
                                if (ProductType.ParamValue == 3 || ProductType.ParamValue == 4 || ProductType.ParamValue == 5)
                                {
                                    if (pdMsg.sopType != SOP_TYPE.SOP_P && pdMsg.sopType != SOP_TYPE.SOP_PP)
                                    {
                                        if (ProductType.ParamValue != 5)
                                        {
                                            testObj.UpdateTestResult(TestResult.Invalid);
                                            testObj.UpdateTestDesc(string.Format("Value {0} is reserved for UFP", ProductType.ParamValue));
                                        }
                                    }
                                    var NoOfDO = ProductTypeVDM.GetPDOElement(PDOEnum.NoOfObjects);
                                    if (NoOfDO.ParamValue != 0x05)
                                    {
                                        testObj.UpdateTestResult(TestResult.NotExecuted);
                                        testObj.UpdateTestDesc(pdMsg.vdmCmd.DeclaredName() + "-" + pdMsg.vdmCmdType.DeclaredName() + " has No.of Data objects mismatch with respect to product type");
                                    }
                                }

                            }

                        }
                        else if (pdMsg.vdmCmd == VDM_CMD.Discover_Identity && pdMsg.vdmCmdType == VDM_CMD_Type.NAK)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT doesnot responded for Discover ID");

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.NotExecuted);
                            testObj.UpdateTestDesc("Unexpected response for Discover ID");

                        }
                    }
                    else
                    {
                        // As in Val_Disc_ID, an out index of -1 is reported as a missing GoodCRC
                        // (NotExecuted), and any other value as no reply (Fail).
                        if (iPacketIndex_obtainedAfterPrevIndex == -1)
                        {
                            testObj.UpdateTestResult(TestResult.NotExecuted);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT doesnot responded for Discover ID");
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NE);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID");
                }
            }
            catch (Exception eErr)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Val_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity() " + eErr);

            }
        }

        /// <summary>
        /// Runs the Discover Identity field check end to end and writes the outcome into
        /// testObj.TestResultObject. The returned flag is false on every path, so callers have to
        /// read the result object rather than the return value.
        /// </summary>
        public bool TD_PD_VDMU_E1_Fields_Checks_Discover_Identity(TestCaseDetails testObj)
        {
            bool bstatus = false;

            try
            {             

                // The tester requests a power-role swap with Swap_ToSink and a data-role swap with
                // Swap_ToUFP before any contract or cable setup.
                objTester.SendPRSwap(PR_SWAP_ENUM.Swap_ToSink, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.Swap_ToUFP);
                SOP_TYPE sopType = SOP_TYPE.SOP;
                int iPrevInd = 0;
                int iDelayinPD_C = iPDCDelay;
                ReturnStatus rtStatus = null;
                List<LSADC_Channel > lstLsadcDetails = new List<LSADC_Channel>();

                // Non-cable DUTs get a simulated PD contract with the controller in UFP
                // configuration, and messages go out on SOP. Cable DUTs use SOP_P instead and skip
                // the contract.
                if (UUTtype != USBPDDeviceType.Cable_PD3_1)
                {
                    sopType = SOP_TYPE.SOP;
                    rtStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.UFP, m_RpValue, null, new Configure_PDC(MsgType.GoodCrcReply),
                            testObj.DisplayName, false, lstLsadcDetails, true, iDelayinPD_C, 10, 
                            false, false, true, false, false, true, true);
                }
                else
                {
                    // Cable path: put the tester in cable mode with m_dVConn, start the capture
                    // service and apply the cable prerequisites, in that order. Config_ and Val_
                    // depend on the capture service having been started.
                    sopType = SOP_TYPE.SOP_P;

                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);                    
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);

                    Config_Cable_PreRequisites();
                    // The cable path has no contract step that can fail, so its status is set to
                    // success so that the same branch below can run.
                    rtStatus = new ReturnStatus(true);
                    rtStatus.Status = true;
                }

                if (rtStatus.Status)
                {
                    // Recording the count of captured CC messages before sending means validation
                    // looks only at traffic produced by this test. For example, if 40 messages are
                    // already captured, the search starts at index 40.
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity(sopType);
                    Val_TD_PD_VDMU_E1_Fields_Checks_Discover_Identity(testObj.TestResultObject, sopType, iPrevInd);
                }
                else
                {
                    // When the contract fails, the contract's own result and error text are
                    // recorded and no VDM is sent.
                    testObj.TestResultObject.UpdateTestResult(rtStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtStatus.GetError());                    

                }
            }
            catch (Exception ePkt)
            {
                bstatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_VDMU_E1_Fields_Checks_Discover_Identity() " + ePkt);
            }

            // The service is stopped after the try/catch, so it runs whether the test completed,
            // the contract failed or an exception was caught.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return bstatus;
        }

        /// <summary>
        /// Sends the same two-message group as Config_VDM_UFP_E1_E5 and waits for a change of 2 in
        /// the message count. It differs from that method in not returning the group, and in
        /// setting IsTesterCommEn again after the try/catch instead of only at the point of sending
        /// and in the catch block.
        /// </summary>
        public void Config_TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs(SOP_TYPE sopType)
        {
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgGrp pkt = new FwMsgGrp();
                pkt.cfgType = FwMsgCfgType.TxMsg;
                FwMsgCfg p4 = new FwMsgCfg(true, true, sopType, false);
                p4.TxTimer = 200;
                p4.UpdateHeader(0x104F, 0x01, 0x01, false);
                p4.UpdatePayload(new List<uint> { (0xFF008001) });
                pkt.msgList.Add(p4);
                // The second message has the same settings as the first except for its payload
                // word, which ends in 02 instead of 01.
                FwMsgCfg p5 = new FwMsgCfg(true, true, sopType, false);
                p5.TxTimer = 200;
                p5.UpdateHeader(0x104F, 0x01, 0x01, false);
                p5.UpdatePayload(new List<uint> { (0xFF008002) });
                pkt.msgList.Add(p5);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(pkt, FwMsgGroupCategory.Group1_Clear_Counters);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD);
                objTstrComm.WaitFor(pkt.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(2, 250, 1);
            }
            catch (Exception eErr)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs() " + eErr);
            }
            // This line runs on both the normal and the exception path, so tester communication is
            // left enabled whichever way the method exits.
            objTester.IsTesterCommEn = true;
        }

    }
}
