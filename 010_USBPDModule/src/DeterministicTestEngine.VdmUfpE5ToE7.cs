/*
 * Runs three USB PD vendor-defined-message test cases through a tester. E5 has the tester send an
 * Exit Mode request and checks the fields of the Nak reply. E6 and E7 send a burst of identical
 * Discover Identity or Discover SVIDs requests and check that every one gets a reply of the
 * expected command type. Each public TD_ entry point first brings the link up: a simulated PD
 * contract on SOP for a device, or cable tester mode on SOP' for a cable. It then records the
 * current count of captured CC-line messages as the start index and runs its Check_Applicability
 * (E6, E7), Config and Validate steps in that order before stopping the service. The Validate
 * steps search the shared captured message list for the tester's request from that index and for
 * the reply from the message after it, and record Pass, Fail, Norun or Conditional_Pass on the
 * PDTestResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;
using NorveVo;
using Brivatra.Core.FilesManager;
using MigraDocCore.DocumentObjectModel;
using Brivatra.Report.SignLib;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Http;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Validation for E5, run after the Exit Mode configuration step; iPrevInd is the
        /// captured-message count taken before that step, so only traffic from this test is
        /// searched.
        /// </summary>
        public void Validate_TD_PD_VDMU_E5_Fields_Checks_Exit_Mode(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd)
        {
            try
            {             
                
                // Set by Val_Disc_ID; the exit-mode check only runs when it comes back true.
                bool bIsDiscIDSup = false;
                List<PDMessage> MsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq valSeq = null;
                PDMessage disc = null;
                PDMessage resp = null;
                int respInd = 0;
                // Val_Disc_ID takes iPrevInd by ref, so the later Exit Mode search may start at an
                // index it has advanced.
                Val_Disc_ID(ref testObj, ref bIsDiscIDSup, MsgList, ref iPrevInd, sopType);

                if (this.UUTtype == USBPDDeviceType.Cable)
                {
                    // For a cable, this Norun note is written first, and the generic Norun branch
                    // at the end of the method then runs as well, because both depend on the same
                    // flag.
                    if (!bIsDiscIDSup)
                    {
                        testObj.UpdateTestResult(TestResult.Norun);
                        testObj.UpdateTestDesc("Modal operation not supported", -1, false);
                    }
                }

                if (bIsDiscIDSup)
                {

                    // The Discover SVIDs reply is kept in resp only to build the SVID list; resp
                    // is reused below for the Exit Mode reply.
                    resp = Val_Disc_SVID(ref testObj, ref bIsDiscIDSup, MsgList, ref iPrevInd, sopType);

                    List<uint> SVIDList = new List<uint>();
                    // Without a Discover SVIDs reply, or with one that lists no SVIDs, the list
                    // holds the single value 0xFF00. SVIDList[0] is therefore always present for
                    // the calls below.
                    if (resp != null)
                        SVIDList = GetSVIDList(resp);
                    if (SVIDList.Count == 0)
                        SVIDList.Add(0xFF00);

                    // The Exit Mode group is built for mode 1 of the first SVID, and its first
                    // message is removed before the group is loaded. The tester therefore
                    // transmits only the messages that remain in the group.
                    FwMsgGrp cfgGrp = Configure_Enter_Exit_Mode(1, SVIDList[0], 1, true);
                    cfgGrp.msgList.RemoveAt(0);
                    // Tester communication must be enabled before the group is loaded and the
                    // controller is switched to Tx_and_Rx, so the tester both sends and captures.
                    objTester.IsTesterCommEn = true;
                    objTester.ConfigGroupMsgs(cfgGrp, FwMsgGroupCategory.Misc);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Tx_and_Rx);
                    // Waits for the exchange to be captured before the message list is searched.
                    Read_All_Packets_Dynamic_Delay(360, 30);

                    // Looks for the tester-initiated Exit Mode on the same SOP type that was used
                    // for discovery.
                    valSeq = new ValidateMsgSeq(VDM_CMD.Exit_Mode, VDM_CMD_Type.Initiator, true, 0, sopType, 0, MsgType.VDM);
                    disc = objHelperclass.Get_VDM_Message(MsgList, valSeq, sopType, iStartIndex: iPrevInd);
                    // If exit mode send by tester is successful
                    if (disc != null)
                    {
                        testObj.MapPacketDetails(disc, testObj);
                        // The reply search starts one message after the request, so the request
                        // itself can never be taken as its own reply.
                        resp = objHelperclass.GetPDMsgResponseFromList(MsgList, disc.MsgInd + 1, valSeq, out respInd);
                        if (resp != null)
                        {
                            testObj.MapPacketDetails(resp, testObj);
                            // Only an Exit_Mode Nak passes on to field checks. An Ack, any other
                            // command, or a different message type is a failure.
                            if (resp.vdmCmd == VDM_CMD.Exit_Mode && resp.vdmCmdType == VDM_CMD_Type.Nak)
                            {
                                // The value passed to the header check is 1 only when the DUT is
                                // not a cable and its PD revision is 3.0; in every other case it
                                // stays 0.
                                UInt32 Port_Support_Info = 0x00;
                                if (ModuleHelper.DUTType != USBPDDeviceType.Cable)
                                {
                                    if (objTstrComm.m_DUT_PDRevType == (uint)DEVICE_PD_REV_TYPES.PD_TYPE_30)
                                        Port_Support_Info = 0x1;
                                }
                                // Checks the Nak's VDM header against the same SVID and mode (1)
                                // that the request used.
                                objHelperclass.Validate_VDMHeader_Rev2(testObj, resp, SVIDList[0], 1, Port_Support_Info, 1, true);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response for Exit mode", -1, false);
                            }

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to respond for Exit mode", -1, false);
                        }
                    }
                    // If failed to Tx exit mode due to some issues.
                    else
                    {
                        // If the tester's own request never shows up in the capture, the device
                        // cannot be judged, so Conditional_Pass is recorded rather than Fail.
                        testObj.UpdateTestResult(TestResult.Conditional_Pass);
                        testObj.UpdateTestDesc("Tester failed to initiate Exit mode for first SVID's mode 1", -1, false);
                    }

                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Norun);
                    testObj.UpdateTestDesc("DUT doesnt support modal operation", -1, false);
                }


            }
            catch (Exception ex)
            {
                // An exception is only logged; whatever result was recorded before the throw stays
                // in place.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E5_Fields_Checks_Exit_Mode() " + ex, DebLogIdentifier.None);
            }
        }

        // VDM_E5_Fields_Checks-ALT_Mode_Exit mode
        public bool TD_PD_VDMU_E5_Fields_Checks_Exit_Mode(TestCaseDetails testObj)
        {

            // Never changed to true in this method; the test outcome is carried in
            // testObj.TestResultObject.
            bool bResult = false;
            SOP_TYPE sopType = SOP_TYPE.None;

            try
            {

                ReturnStatus res = null;
                // Passed to SimulatePDContract as its last argument.
                int prevInd = 1;
                int msgCount = iPDCDelay;
                List<LSADC_Channel> lsadcChsTemp = new List<LSADC_Channel>();


                // A device is tested over SOP after a simulated contract, and a cable over SOP'
                // after cable tester mode and its prerequisites are set up. The cable path has no
                // failure status of its own, so it always proceeds to validation.
                if (this.UUTtype != USBPDDeviceType.Cable)
                {
                    sopType = SOP_TYPE.SOP;

                    res = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.Rx_Only, m_RpValue, null, new Configure_PDC(MsgType.None), testObj.DisplayName, false, lsadcChsTemp, true, prevInd);
                }
                else
                {
                    sopType = SOP_TYPE.SOP_Prime;
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    this.objTstrComm.Start_Service(testObj.DisplayName, this.lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    res = new ReturnStatus(true);
                    res.Status = true;
                }

                if (res.Status)
                {
                    // Captured after setup so the validation ignores all messages from contract
                    // negotiation or cable preparation.
                    msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VDMU_E5_Fields_Checks_Exit_Mode(sopType);
                    Validate_TD_PD_VDMU_E5_Fields_Checks_Exit_Mode(testObj.TestResultObject, sopType, msgCount);
                }
                else
                {
                    // When the contract fails, its result and error text are recorded as the test
                    // outcome, and configuration and validation are skipped.
                    testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(res.GetError());
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E4_Fields_Checks_Enter_Mode() " + ex, DebLogIdentifier.None);
            }

            // Outside the try block, so the service is stopped even when setup or validation
            // throws.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bResult;
        }


        /// <summary>
        /// Checks applicability for TD.PD.VDMU.E6 tVDMReceiverResponse_Discover_Identity
        /// </summary>
        /// <returns>true or false</returns>
        public bool Check_Applicability_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(PDTestResult testObj, ref int iPrevInd, SOP_TYPE sopType)
        {
            bool bLogicToBeExecuted = false;
            // Tester communication is switched off while the message group is built and is
            // switched back on just before loading. It is also set on again at the end, even after
            // an exception.
            objTester.IsTesterCommEn = false;

            try
            {
                // A single tester-originated message with a 200 TxTimer and a one-word payload.
                // Config_TD_PD_VDMU_E6 repeats the same header and payload.
                FwMsgGrp cfgGrp = new FwMsgGrp();
                cfgGrp.cfgType = FwMsgCfgType.Tester;
                FwMsgCfg cfg = new FwMsgCfg(true, true, sopType, false);
                cfg.TxTimer = 200;
                cfg.UpdateHeader(4175, 1, 1);
                cfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                cfgGrp.msgList.Add(cfg);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(cfgGrp, FwMsgGroupCategory.Misc);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tx_and_Rx);

                // Blocks for the group's full transmit and receive time, so the reply is in the
                // capture before the search.
                objTstrComm.WaitFor(cfgGrp.GetTotalTime_TxRx());

                objTstrComm.VerifyChangeInMsgCount(1, 5, 1);

                // Read Prl msg only. Discover identity can be SOP' as well
                ValidateMsgSeq valSeq = null;
                PDMessage iniMsg = null;
                PDMessage respMsg = null;
                int respInd = 0;
                List<PDMessage> MsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // iPrevInd is the count taken by the caller after setup, so a request from before
                // this check cannot match.
                valSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 0, sopType, prevMsgInd: iPrevInd, msgTypeToLook: MsgType.VDM);
                iniMsg = objHelperclass.Get_VDM_Message(MsgList, valSeq, sopType, iStartIndex: iPrevInd);
                // If Discover ID is Tx-Ed successfully
                if (iniMsg != null)
                {
                    testObj.MapPacketDetails(iniMsg, testObj);
                    // The reply is searched from the message after the request, the same way the
                    // Validate steps do it.
                    respMsg = objHelperclass.GetPDMsgResponseFromList(MsgList, iniMsg.MsgInd + 1, valSeq, out respInd);
                    if (respMsg != null)
                    {
                        testObj.MapPacketDetails(respMsg, testObj);
                        if (respMsg.vdmCmd == VDM_CMD.Discover_Identity && (respMsg.vdmCmdType == VDM_CMD_Type.Ack || respMsg.vdmCmdType == VDM_CMD_Type.Nak))
                        {
                            bLogicToBeExecuted = true;
                        }
                        // if DUT replies with Not Supported
                        else if (respMsg.msgType == MsgType.Not_Supported)
                        {
                            testObj.UpdateTestResult(TestResult.Norun);
                            testObj.UpdateTestDesc("DUT responded with not supported for discover ID", -1, false);
                        }
                    }
                    else
                    {
                        if (this.UUTtype == USBPDDeviceType.Cable)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to respond for Discover ID", -1, false);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Norun);
                            testObj.UpdateTestDesc("DUT doesnot responded for Discover ID", -1, false);
                        }
                    }
                }
                // If failed to Tx Discover ID due to some issues.
                else
                {
                    // The tester's request was not found, which leaves the result at
                    // Conditional_Pass and returns false, so the E6 burst is skipped.
                    testObj.UpdateTestResult(TestResult.Conditional_Pass);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID", -1, false);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Check_Applicability_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }
            objTester.IsTesterCommEn = true;

            return bLogicToBeExecuted;

        }

        /// <summary>
        /// Config steps for TD.PD.VDMU.E6 tVDMReceiverResponse_Discover_Identity
        /// </summary>
        public void Config_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(SOP_TYPE sopType)
        {
            objTester.IsTesterCommEn = false;

            try
            {

                FwMsgGrp cfgGrp = new FwMsgGrp();
                cfgGrp.cfgType = FwMsgCfgType.Tester;

                FwMsgCfg cfg = new FwMsgCfg(true, true, sopType, false);
                cfg.TxTimer = 200;
                cfg.UpdateHeader(4175, 1, 1);
                cfg.UpdatePayload(new List<uint>() { 0xFF008001 });

                for (int i = 0; i < LSADC_FPGA_SUB_SAMPLE; i++)
                    cfgGrp.msgList.Add(cfg);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(cfgGrp, FwMsgGroupCategory.Misc);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tx_and_Rx);

                // Waits the total Tx/Rx time of the whole group, which grows with the number of
                // queued copies.
                objTstrComm.WaitFor(cfgGrp.GetTotalTime_TxRx());

                objTstrComm.VerifyChangeInMsgCount(2, 5, 2);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Config_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }

            objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// Validation steps for TD.PD.VDMU.E6 tVDMReceiverResponse_Discover_Identity
        /// </summary>
        public void Validate_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd)
        {
            try
            {

                // Must match the number of copies Config queued, or the loop would look for
                // requests that were never sent.
                int numOfDiscIDs = LSADC_FPGA_SUB_SAMPLE;

                // Read Prl msg only. Discover identity can be SOP' as well

                ValidateMsgSeq valSeq = null;
                PDMessage iniMsg = null;
                PDMessage respMsg = null;
                valSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 0, sopType, 0, MsgType.VDM);

                for (int i = 0; i < numOfDiscIDs; i++)
                {
                    int respInd = 0;
                    iniMsg = objHelperclass.Get_VDM_Message(objTstrComm.m_StrmSrv.GetCCLineMsg, valSeq, sopType, iStartIndex: iPrevInd);

                    // If Discover ID is Tx-Ed successfully
                    if (iniMsg != null)
                    {
                        testObj.MapPacketDetails(iniMsg, testObj);
                        // Moves the start index past the request just found, so the next pass
                        // finds the next request. For example, with requests captured at 40, 43
                        // and 46, the searches start at iPrevInd, then 41, then 44.
                        iPrevInd = iniMsg.MsgInd + 1;
                        respMsg = objHelperclass.GetPDMsgResponseFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, iniMsg.MsgInd + 1, valSeq, out respInd);
                        if (respMsg != null)
                        {
                            testObj.MapPacketDetails(respMsg, testObj);
                            // Both Ack and Nak count as a timely receiver response; only the
                            // command type matters here.
                            if (respMsg.vdmCmd == VDM_CMD.Discover_Identity && (respMsg.vdmCmdType == VDM_CMD_Type.Ack || respMsg.vdmCmdType == VDM_CMD_Type.Nak))
                                testObj.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response Discover ID", -1, false);
                                break;
                            }
                        }
                        else
                        {
                            // A missing reply fails a cable but gives Norun for other device
                            // types. Either way the loop stops at the first missing reply.
                            if (this.UUTtype == USBPDDeviceType.Cable)
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DUT doesnot responded for Discover ID", -1, false);
                                break;
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Norun);
                                testObj.UpdateTestDesc("DUT doesnot responded for Discover ID", -1, false);
                                break;
                            }
                        }
                    }
                    // If failed to Tx Discover ID due to some issues.
                    else
                    {
                        // The tester's own request was not found, so Conditional_Pass is recorded
                        // and the rest of the burst is not checked.
                        testObj.UpdateTestResult(TestResult.Conditional_Pass);
                        testObj.UpdateTestDesc("Tester failed to send Discover ID", -1, false);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// TD.PD.VDMU.E6 tVDMReceiverResponse_Discover_Identity
        /// </summary>
        public bool TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(TestCaseDetails testObj)
        {

            bool bResult = false;
            SOP_TYPE sopType = SOP_TYPE.None;
            try
            {

                ReturnStatus res = null;
                int prevInd = 1;
                int msgCount = iPDCDelay;
                List<LSADC_Channel> lsadcChsTemp = new List<LSADC_Channel>();


                if (this.UUTtype != USBPDDeviceType.Cable)
                {
                    sopType = SOP_TYPE.SOP;

                    res = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.Rx_Only, m_RpValue, null, new Configure_PDC(MsgType.None), testObj.DisplayName, false, lsadcChsTemp, true, prevInd);
                }
                else
                {
                    sopType = SOP_TYPE.SOP_Prime;
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    this.objTstrComm.Start_Service(testObj.DisplayName, this.lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    res = new ReturnStatus(true);
                    res.Status = true;
                }

                if (res.Status)
                {
                    msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    bool isCondMet = false;
                    // Passes msgCount by ref as the search start for the single Discover Identity
                    // exchange.
                    isCondMet = Check_Applicability_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(testObj.TestResultObject, ref msgCount, sopType);
                    if (isCondMet)
                    {
                        // Re-read after the applicability exchange, so the burst validation starts
                        // after that exchange and cannot count it as one of its own requests.
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(sopType);
                        Validate_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(testObj.TestResultObject, sopType, msgCount);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(res.GetError());
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }

            // Runs after the catch, so the tester service is stopped on every path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bResult;
        }

        /// <summary>
        /// Sends one Discover Identity and reports through isModalOprSup whether an Ack reply has
        /// its VDM_Modal_Operation field set to 1. This method returns false only when the request
        /// is found but no reply arrives. A tester send failure records Conditional_Pass but still
        /// returns true.
        /// </summary>
        public bool Check_Applicability_TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(PDTestResult testObj, ref int iPrevInd, SOP_TYPE sopType, out bool isModalOprSup)
        {
            bool bLogicToBeExecuted = true;
            objTester.IsTesterCommEn = false;
            // Stays false for a Nak, a reply that is not a Discover_Identity Ack, a reply without
            // the modal-operation element, or any value other than 1.
            isModalOprSup = false;
            try
            {

                FwMsgGrp cfgGrp = new FwMsgGrp();
                cfgGrp.cfgType = FwMsgCfgType.Tester;
                FwMsgCfg cfg = new FwMsgCfg(true, true, sopType, false);
                cfg.TxTimer = 200;
                cfg.UpdateHeader(4175, 1, 1);
                cfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                cfgGrp.msgList.Add(cfg);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(cfgGrp, FwMsgGroupCategory.Misc);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tx_and_Rx);

                objTstrComm.WaitFor(cfgGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 5, 1);

                // Read Prl msg only. Discover identity can be SOP' as well
                ValidateMsgSeq valSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 0, sopType, 0, MsgType.None);
                // Unlike the E6 check, this search uses GetPDMsgFromList with MsgType.None as the
                // message type to look for.
                PDMessage iniMsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, valSeq, iStartIndex: iPrevInd);
                PDMessage respMsg = null;
                // Read after the request search; the reply below is searched in this list from the
                // message after the request.
                List<PDMessage> CCLineMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;

                // If Discover ID is Tx-Ed successfully
                if (iniMsg != null)
                {
                    int respInd;
                    respMsg = objHelperclass.GetPDMsgResponseFromList(CCLineMsgs, iniMsg.MsgInd + 1, valSeq, out respInd);
                    // Got reply
                    if (respMsg != null)
                    {
                        testObj.MapPacketDetails(respMsg, testObj);
                        if (respMsg.vdmCmd == VDM_CMD.Discover_Identity && respMsg.vdmCmdType == VDM_CMD_Type.Ack)
                        {
                            PDOElement pdoElement = null;
                            // A missing element leaves pdoElement null, and the flag keeps its
                            // false default.
                            UsbPDHelper.TryGetPayloadMsgElement(respMsg.PdoList, PDOEnum.VDM_Modal_Operation, out pdoElement);
                            if (pdoElement != null)
                            {
                                if (pdoElement.ParamValue == 1)
                                    isModalOprSup = true;
                            }
                        }
                    }
                    // No Response from DUT
                    else
                    {
                        bLogicToBeExecuted = false;
                        testObj.UpdateTestResult(TestResult.Norun);
                        testObj.UpdateTestDesc("No reply is received timely for discover id", -1, false);
                    }
                }
                // If failed to Tx Discover ID due to some issues.
                else
                {
                    testObj.UpdateTestResult(TestResult.Conditional_Pass);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID", -1, false);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Check_Applicability_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }

            objTester.IsTesterCommEn = true;
            return bLogicToBeExecuted;
        }

        /// <summary>
        /// Same burst as the E6 configuration, but each of the LSADC_FPGA_SUB_SAMPLE queued copies
        /// carries a different payload word. The expected replies are checked as Discover_SVIDs in
        /// Validate_TD_PD_VDMU_E7.
        /// </summary>
        public void Config_TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(SOP_TYPE sopType)
        {
            objTester.IsTesterCommEn = false;

            try
            {

                FwMsgGrp cfgGrp = new FwMsgGrp();
                cfgGrp.cfgType = FwMsgCfgType.Tester;

                FwMsgCfg cfg = new FwMsgCfg(true, true, sopType, false);
                cfg.TxTimer = 200;
                cfg.UpdateHeader(4175, 1, 1);
                cfg.UpdatePayload(new List<uint>() { 0xFF008002 });

                for (int i = 0; i < LSADC_FPGA_SUB_SAMPLE; i++)
                    cfgGrp.msgList.Add(cfg);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(cfgGrp, FwMsgGroupCategory.Misc);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tx_and_Rx);

                objTstrComm.WaitFor(cfgGrp.GetTotalTime_TxRx());

                // Same count check arguments as the E6 burst.
                objTstrComm.VerifyChangeInMsgCount(2, 5, 2);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Config_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }

            objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// Checks every Discover SVIDs request in the burst. The expected reply type is fixed by
        /// the modal flag from the applicability check.
        /// </summary>
        public void Validate_TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd, bool bIsModalOprSup)
        {
            try
            {

                int numOfDiscIDs = LSADC_FPGA_SUB_SAMPLE;

                ValidateMsgSeq valSeq = null;
                PDMessage iniMsg = null;
                PDMessage respMsg = null;
                valSeq = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Initiator, true, 0, sopType, 0, MsgType.VDM);
                // Defaults to Nak. If the identity Ack reported modal operation, an Ack is
                // expected instead, and a reply of the other type fails the test.
                VDM_CMD_Type VDMCType = VDM_CMD_Type.Nak;
                if (bIsModalOprSup)
                    VDMCType = VDM_CMD_Type.Ack;

                for (int i = 0; i < numOfDiscIDs; i++)
                {
                    int respInd = 0;
                    iniMsg = objHelperclass.Get_VDM_Message(objTstrComm.m_StrmSrv.GetCCLineMsg, valSeq, sopType, iStartIndex: iPrevInd);

                    if (iniMsg != null)
                    {
                        testObj.MapPacketDetails(iniMsg, testObj);
                        // Advances the start index past each request found, so the requests are
                        // matched in capture order.
                        iPrevInd = iniMsg.MsgInd + 1;
                        respMsg = objHelperclass.GetPDMsgResponseFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, iniMsg.MsgInd + 1, valSeq, out respInd);
                        if (respMsg != null)
                        {
                            testObj.MapPacketDetails(respMsg, testObj);
                            // Both the command and the exact Ack/Nak type must match. A mismatch
                            // records Fail and ends the loop.
                            if (respMsg.vdmCmd == VDM_CMD.Discover_SVIDs && respMsg.vdmCmdType == VDMCType)
                                testObj.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response Discover SVID", -1, false);
                                break;
                            }
                        }
                        else
                        {
                            // A missing reply records Fail but does not leave the loop, so the
                            // requests that follow are still matched and may record their own
                            // results.
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT doesnot responded for Discover SVID", -1, false);
                        }
                    }
                    // If failed to Tx Discover SVIDs due to some issues.
                    else
                    {
                        // The tester's request was not found, so Conditional_Pass is recorded and
                        // the loop stops.
                        testObj.UpdateTestResult(TestResult.Conditional_Pass);
                        testObj.UpdateTestDesc("Tester failed to send Discover ID", -1, false);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity() " + ex, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// E7 entry point. It follows the E6 flow, but the modal-operation flag found by the
        /// applicability check is passed on to the validation.
        /// </summary>
        public bool TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(TestCaseDetails testObj)
        {

            bool bResult = false;
            SOP_TYPE sopType = SOP_TYPE.None;
            try
            {
                int msgCount = iPDCDelay;
                List<PDMessage> Ccline = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ReturnStatus res = null;
                int prevInd = 0;
                List<LSADC_Channel> lsadcChsTemp = new List<LSADC_Channel>();


                // Set to SOP first, then set again by the device or cable branch below.
                sopType = SOP_TYPE.SOP;
                if (this.UUTtype != USBPDDeviceType.Cable)
                {
                    sopType = SOP_TYPE.SOP;

                    // Unlike E5 and E6, this passes the test name and msgCount (still iPDCDelay
                    // here) into the contract simulation.
                    res = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.Rx_Only, m_RpValue, null, new Configure_PDC(MsgType.None), testObj.TestResultObject.TestName, false, lsadcChsTemp, true, msgCount);
                }
                else
                {
                    sopType = SOP_TYPE.SOP_Prime;
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    this.objTstrComm.Start_Service(testObj.DisplayName, this.lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    res = new ReturnStatus(true);
                    res.Status = true;
                }

                if (res.Status)
                {
                    // Start index for the applicability exchange, taken after setup.
                    msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    bool isCondMet = false;
                    bool isModalOprSup = false;
                    isCondMet = Check_Applicability_TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(testObj.TestResultObject, ref msgCount, sopType, out isModalOprSup);
                    if (isCondMet)
                    {
                        // Re-read so the burst validation skips the applicability exchange.
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(sopType);
                        Validate_TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(testObj.TestResultObject, sopType, msgCount, isModalOprSup);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(res.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(res.GetError());
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs() " + ex, DebLogIdentifier.None);
            }

            // Reached whether or not the try block threw, so the service is always stopped.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bResult;
        }
    }
}
