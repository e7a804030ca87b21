/*
 * Checks how a device under test acting as source answers a series of PD messages sent after a
 * contract. Configure sets up the contract with the tester as sink, reads the offered PDOs and
 * queues a group: Get_Source_Cap, Get_PPS_Status, Get_Source_Cap_Extended, Get_Status, Alert, a
 * Request for more current than the first PDO offers, and VCONN_Swap. Validate sends that group
 * and waits. TC_11_Messaging_tests then searches the captured CC-line messages for each request
 * and its reply through ValidateMessageSeq, and checks the VCONN swap against the device's VIF
 * data. Each check becomes its own sub-result under the test result, and IsPDCSuccess from
 * Configure gates Validate.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using System.Linq;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    /// <summary>    
    /// Test tests capabilities requests and VDM commands from DUT - VCONN Swap
    /// </summary>
    internal class QC4_TID_9_Messaging_tests : TestCase
    {
        private Rev3Helper objHelper = null;
        /// <summary>
        /// Starts true and nothing in this class changes it, so TC_11_Messaging_tests runs
        /// CheckDRS.
        /// </summary>
        bool IsTesterUFP = true;
        private List<ConfigTestSelection> cfgPktList = null;
        /// <summary>
        /// Used only to read the active CC line; the group itself goes through the shared
        /// ObjCommonConfi.objTester.
        /// </summary>
        PD_Controller objTester = null;
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Built by Configure and sent by Validate.
        /// </summary>
        FwMsgGrp msggrp;
        /// <summary>
        /// Set by Configure from the contract outcome; when false, Validate only writes a
        /// contract-failure description.
        /// </summary>
        bool IsPDCSuccess = false;
        public QC4_TID_9_Messaging_tests(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            msggrp = new FwMsgGrp();
            objTester = new PD_Controller();
            this.cfgPktList = new List<ConfigTestSelection>();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        ///<inheritdoc/>
        public override bool Configure()
        {
            bool status = false;
            try
            {
                List<LSADC_Channel> onChannels = new List<LSADC_Channel>
                {
                    LSADC_Channel.ADC3,
                    LSADC_Channel.ADC5,
                    LSADC_Channel.ADC4
                };
                // Sink contract at Rp 1.5 A expecting Source_Capabilities, watching ADC3, ADC5 and
                // ADC4; the sixth argument is false here, unlike the protocol inquiry test.
                ReturnStatus rs = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.ConfigSNK, RpValue.Rp1_5A, null, new Configure_PDC(MsgType.Source_Capabilities), ObjTestCaseDetails.DisplayName, false, onChannels);

                if (rs.Status)
                {
                    IsPDCSuccess = true;
                    // PDOs are parsed from the Source_Capabilities captured during the contract;
                    // only ConfigList[0] is used below, so an empty list throws there and the
                    // catch returns false.
                    List<PsTestSelection> ConfigList = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                    int ExpCfgListCount = ConfigList.Count;

                    FwMsgCfg Event_GetSrcCap = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Event_GetSrcCap.TxTimer = 300;
                    Event_GetSrcCap.UpdateHeader(MsgType.Get_Source_Cap, 2, 0, false);
                    msggrp.msgList.Add(Event_GetSrcCap);

                    FwMsgCfg Event_GetPPSStatus = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Event_GetPPSStatus.UpdateHeader(MsgType.Get_PPS_Status, 2, 0, false);
                    msggrp.msgList.Add(Event_GetPPSStatus);

                    FwMsgCfg Event_GetSrcCapExtended = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Event_GetSrcCapExtended.UpdateHeader(MsgType.Get_Source_Cap_Extended, 2, 0, false);
                    msggrp.msgList.Add(Event_GetSrcCapExtended);

                    FwMsgCfg Event_GetStatus = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Event_GetStatus.UpdateHeader(MsgType.Get_Status, 2, 0, false);
                    msggrp.msgList.Add(Event_GetStatus);

                    FwMsgCfg Event_Alert = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    // The Alert carries one payload word and expects a reply within RxExpTimer
                    // 500; ValidateMessageSeq later accepts Get_Status as that reply.
                    Event_Alert.RxExpTimer = 500;
                    Event_Alert.UpdateHeader(MsgType.Alert, 2, 1, false);
                    Event_Alert.UpdatePayload(new List<uint>() { 0x20000000 });
                    msggrp.msgList.Add(Event_Alert);

                    // The fourth constructor argument is true only for this Request entry, and its
                    // header and payload come from m_databuffer_PDC rather than UpdateHeader.
                    FwMsgCfg Event_RequestCapabilities = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    Event_RequestCapabilities.TxTimer = 500;
                    // The current asked for is 0.5 above what the source offers, so a Reject is
                    // expected and is checked as the Reject sub-result. Object positions start at
                    // 1, hence PsIndex + 1.
                    // Tester communication is turned off while the request is built, so the setup
                    // only fills m_databuffer_PDC and nothing is sent. It is turned back on before
                    // the buffer is copied.
                    ObjCommonConfi.objTester.IsTesterCommEn = false;
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.RDO, (uint)ConfigList[0].PsIndex + 1, ConfigList[0].Current+0.5, ConfigList[0].Current + 0.5);
                    if (ConfigList[0].supplytype == PowerSupplyType.FixedSupply)
                    {
                        // For a fixed supply the request is written a second time under the
                        // RDO code; whichever call runs last fills the buffer that is copied
                        // below.
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.RDO, (uint)ConfigList[0].PsIndex + 1, ConfigList[0].Current + 0.5, ConfigList[0].Current + 0.5);
                        ObjCommonConfi.WaitFor(1000);
                    }
                    if (ConfigList[0].supplytype == PowerSupplyType.PPS)
                    {
                        // For a PPS source the request is rebuilt under PPS_RDO with the PDO
                        // voltage; current plus 0.5 is cast to uint, dropping the fraction, e.g.
                        // 1.5 gives 2 and 2.25 gives 2.
                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.PPS_RDO, (uint)ConfigList[0].PsIndex + 1, (uint)ConfigList[0].Voltage, (uint)(ConfigList[0].Current + 0.5), false, false, Request_Cfg_Type.Standard, true, 1);
                        ObjCommonConfi.WaitFor(1000);
                    }
                    ObjCommonConfi.objTester.IsTesterCommEn = true;
                    // Must follow the RequestPacketSetting calls, since those are what fill
                    // m_databuffer_PDC.
                    Event_RequestCapabilities.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);

                    msggrp.msgList.Add(Event_RequestCapabilities);

                    FwMsgCfg Event_VconnSwap = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Event_VconnSwap.UpdateHeader(MsgType.VCONN_Swap, 2, 0, false);
                    msggrp.msgList.Add(Event_VconnSwap);
                    // Reached only after all seven entries are queued.
                    status = true;
                }
                else
                    IsPDCSuccess = false;
            }
            catch (Exception ex)
            {
                status = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.ValidateMethod);
            }
            return status;
        }


        /// <summary>
        /// Scores one request and reply pair into msgSeqResult. The first message of requestMsgType
        /// is looked up starting from lastPktIndex, and the message after it must have a type in
        /// validReponseMsgType. A matching reply gives Pass, a reply of another type or none gives
        /// Warning, and a missing request gives Incomplete.
        /// </summary>
        private void ValidateMessageSeq(List<PDMessage> msglist, PDTestResult msgSeqResult,MsgType requestMsgType,List<MsgType> validReponseMsgType,int lastPktIndex=0)
        {
            int LastIndex = 0;
            ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(requestMsgType, true, lastPktIndex, SOP_TYPE.SOP, 0, MsgTypeSec.MESSAGINGTESTS);

            PDMessage PDMsg = objHelper.GetPDMsgFromList(msglist, validateMsgSeq, 0);
            if (PDMsg != null)
            {
                msgSeqResult.MapPacketDetails(PDMsg, msgSeqResult);
                // The reply search begins at the index right after the request.
                PDMessage RspMsg = objHelper.GetPDMsgResponseFromList(msglist, PDMsg.MsgInd + 1, validateMsgSeq, out LastIndex, true, true);
                if (RspMsg != null && validReponseMsgType.Contains(RspMsg.msgType))
                {
                    msgSeqResult.UpdateTestResult(TestResult.Pass);
                    msgSeqResult.UpdateTestDesc("DUT responded with " + RspMsg.msgType.DeclaredName() + " message", PDMsg.MsgInd);
                }
                else
                {
                    msgSeqResult.UpdateTestResult(TestResult.Warning);
                    if (RspMsg != null)
                        msgSeqResult.UpdateTestDesc("DUT responded with " + RspMsg.msgType.DeclaredName() + " message", PDMsg.MsgInd);
                    else
                        msgSeqResult.UpdateTestDesc("DUT failed to respond to " + requestMsgType.DeclaredName() + " message from tester", PDMsg.MsgInd);
                }
            }
            else
            {
                msgSeqResult.UpdateTestResult(TestResult.Incomplete);
                msgSeqResult.UpdateTestDesc("Tester failed to initiate " + requestMsgType.DeclaredName() + " message");
            }
        }
        
        /// <summary>
        /// Builds sub-results with ids 1 to 6, scores each via ValidateMessageSeq or CheckVconnSwap
        /// and adds them to the test result; if the DRS check fails, or an exception is thrown
        /// before the adds, none are added and the exception is only logged.
        /// </summary>
        private bool TC_11_Messaging_tests(TestCaseDetails testObj, List<PDMessage> msglist, bool IsUnchunkedSupp)
        {
            bool status = false;
            try
            {
                bool validateDRS = true;

                if (IsTesterUFP)
                    validateDRS = objHelper.CheckDRS(testObj.TestResultObject, msglist);
                if (validateDRS)
                {
                    PDTestResult getExtendedSrcCap = new PDTestResult(testObj.DisplayName + " Get_SourceCap_Extended_Msg", 1);
                    PDTestResult getPPSStatus = new PDTestResult(testObj.DisplayName + " Get_PPS_Status_Msg", 2);
                    PDTestResult getSatus = new PDTestResult(testObj.DisplayName + " Get_Status_Msg", 3);

                    PDTestResult getAlert = new PDTestResult(testObj.DisplayName + " Get_Alert_Msg", 4);
                    PDTestResult getRejectMsg = new PDTestResult(testObj.DisplayName + " Get_Reject_msg", 5);

                    ValidateMessageSeq(msglist, getExtendedSrcCap, MsgType.Get_Source_Cap_Extended, new List<MsgType> { MsgType.Source_Capabilities_Extended });
                    ValidateMessageSeq(msglist, getSatus, MsgType.Get_Status, new List<MsgType> { MsgType.Status });
                    // The Alert's accepted reply is a Get_Status sent by the device, not a Status
                    // message.
                    ValidateMessageSeq(msglist, getAlert, MsgType.Alert, new List<MsgType> { MsgType.Get_Status });
                    ValidateMessageSeq(msglist, getPPSStatus, MsgType.Get_PPS_Status, new List<MsgType> { MsgType.PPS_Status });
                     
                    int getSrcPDOrejectmsgresp = 0;
                    // lastPktIndex is 1 for the Request search, where the other checks use the
                    // default 0.
                    ValidateMessageSeq(msglist, getRejectMsg, MsgType.Request, new List<MsgType> { MsgType.Reject },getSrcPDOrejectmsgresp+1);

                    bool IsVconnSwapResponseSupp = false;
                    PDTestResult vconnSwap = new PDTestResult(testObj.DisplayName + "_VCONN_Swap_msg", 6);

                    // The VCONN_Swap_To_On_Supported VIF entry sets what CheckVconnSwap expects: a
                    // swap response counts as supported only when the lookup succeeds and its
                    // status is Strap.
                    Status? GetVIFStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_Swap_To_On_Supported);
                    bool IsStrayVIf_6 = ModuleHelper.TryGetVIFElementStatus_New(GetVIFStatus,
                                    ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.VIF6_DRP, true);

                    if (IsStrayVIf_6)
                    {
                        if (GetVIFStatus == Status.Strap)
                            IsVconnSwapResponseSupp = true;
                    }

                    objHelper.CheckVconnSwap(vconnSwap, msglist, IsVconnSwapResponseSupp);

                    // Sub-results are added in id order 1 to 6, which differs from the order in
                    // which they were scored.
                    testObj.TestResultObject.AddTest(getExtendedSrcCap);
                    testObj.TestResultObject.AddTest(getPPSStatus);
                    testObj.TestResultObject.AddTest(getSatus);
                    testObj.TestResultObject.AddTest(getAlert);
                    testObj.TestResultObject.AddTest(getRejectMsg);
                    testObj.TestResultObject.AddTest(vconnSwap);
                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QuickChargeTests -> TC_9_Messaging_tests() " + ex, DebLogIdentifier.QuickChargeModule);
            }
            return status;
        }
        #region Test Case Controller function.
        /// <summary>
        /// This function sends the configured message group and validates the responses of the DUT
        /// </summary>
        public override PDTestResult Validate()
        {
            bool status = false;
            try
            {
                if (IsPDCSuccess)
                {
                    ValidateMsgSeq Event_Accept = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MESSAGINGTESTS);
                    PDMessage Event_Accept_msg = objHelper.GetPDMsgFromList(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, Event_Accept, 0);

                    ObjCommonConfi.WaitFor(500);
                    // Defaults to ADC5 and switches to ADC4 when GetCCLineActive returns 1.
                    LSADC_Channel ConnectCfgAdcChan = LSADC_Channel.ADC5; // Connect Adc channel
                    int CC = objTester.GetCCLineActive(); // Reading CC Line Status
                    if (CC == 1)
                        ConnectCfgAdcChan = LSADC_Channel.ADC4;



                    List<PsTestSelection> ConfigList = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                    // The group is marked Group type and loaded as event-triggered, then
                    // Event_Trgger_Config and Pdconfig are applied in that order; the 3000 wait
                    // comes before GetCCLineMsg is read, so the exchange has time to be captured.
                    msggrp.cfgType = FwMsgCfgType.Group;
                    ObjCommonConfi.objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.EventTriggered);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Event_Trgger_Config);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Pdconfig);
                    ObjCommonConfi.WaitFor(3000);
                    // Its bool result is discarded; the outcome is carried by the sub-results it
                    // adds.
                    TC_11_Messaging_tests(ObjTestCaseDetails, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ObjCommonConfi.IsDUTUnChunked);
                }
                else
                {
                    // Only the description changes here; the result status keeps its existing
                    // value.
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Initial PD contract failure, check the capture and re-run");
                }
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.TestMethod);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion
    }
}
