/*
 * Runs a Quick Charge protocol inquiry against a device under test that acts as the source.
 * Configure queues two event-triggered messages in a shared message group: a Get_Source_Cap and a
 * vendor-defined message with a fixed one-word payload. Validate first sets up a PD contract with
 * the tester as sink, then loads that group into the controller and starts it. Captured CC-line
 * messages are then searched for the ArbString request and its ACK or NAK, and the response time
 * is checked. An ACK passes only if the protocol field of its data objects equals 3. Configure
 * must run before Validate, because Validate sends whatever msggrp holds at that point.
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
    internal class QC4_TID_8_Inquire_Charger_Protocol_Test : TestCase
    {
        /// <summary>
        /// Helper that checks data-role order, QC VDM sequences and response times against the
        /// captured messages.
        /// </summary>
        private Rev3Helper objHelper = null;
        /// <summary>
        /// Starts true; Configure sets it false, and after that Validate skips the data-role (DRS)
        /// check.
        /// </summary>
        private bool IsTesterUFP = true;
        /// <summary>
        /// Used here only to report exceptions into the test result.
        /// </summary>
        private QC4_0_Factory ObjQC4 = null;
        private BeltaRex.PD_Controller objTester = null;
        /// <summary>
        /// Shared by Configure, which fills it, and Validate, which sends it; Configure appends
        /// without clearing, so each call adds two more entries.
        /// </summary>
        private BeltaRex.FwMsgGrp msggrp = null;
        /// <summary>
        /// Replaced in Validate by the captured CC-line message list.
        /// </summary>
        private List<PDMessage> msglist = null;
        public QC4_TID_8_Inquire_Charger_Protocol_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            ObjQC4 = new QC4_0_Factory(objCommonConfi);
            objTester = new PD_Controller();
            msggrp = new FwMsgGrp();
            msglist = new List<PDMessage>();
        }

        /// <summary>
        /// configure for Getp Cap and Reqest arb versoon message.
        /// </summary>
        public override bool Configure()
        {
            bool Status = false;
            try
            {
                // Clearing this flag makes Validate skip CheckDRS on the captured messages.
                this.IsTesterUFP = false;

                ControllerStatus cs = objTester.ReadControllerStatus();

                FwMsgCfg Event_GetSrcCap = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // Only this first entry sets a TxTimer, here 300.
                Event_GetSrcCap.TxTimer = 300;
                Event_GetSrcCap.UpdateHeader(MsgType.Get_Source_Cap, 2, 0, false);
                this.msggrp.msgList.Add(Event_GetSrcCap);

                FwMsgCfg Event_RequestArbVersion = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // The third header argument is 1 here, against 0 for Get_Source_Cap, and exactly
                // one payload word follows.
                Event_RequestArbVersion.UpdateHeader(MsgType.Vendor_Defined, 2, 1, false);
                Event_RequestArbVersion.UpdatePayload(new List<uint>() { 0x05C60E03 });
                this.msggrp.msgList.Add(Event_RequestArbVersion);
                // Loads the group into the shared tester as event-triggered; Validate loads it
                // again on its own controller once the contract is up.
                ObjCommonConfi.objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.EventTriggered);
            }
            catch (Exception ex)
            {
                Status = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.ValidateMethod);
            }
            return Status;
        }


        /// <summary>
        /// This function will Validate the GetSourceCap message and inquire Arb versoin message
        /// </summary>
        public override PDTestResult Validate()
        {
            bool Status = false;
            try
            {
                // Brings up a PD contract with the tester as sink advertising Rp 1.5 A and
                // expecting Source_Capabilities, watching ADC0 and ADC3; on failure the contract's
                // own result and error become the test result.
                ReturnStatus rs = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.ConfigSNK, RpValue.Rp1_5A, null, new Configure_PDC(MsgType.Source_Capabilities), ObjTestCaseDetails.DisplayName, true, new List<LSADC_Channel>() { LSADC_Channel.ADC0, LSADC_Channel.ADC3 });
                if (rs.Status)
                {
                    int currentCCPacketCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    // The group is marked as Group type, loaded, then started by
                    // Event_Trgger_Config; the count handed to VerifyIfFwConfigurationExecuted is
                    // the number of queued messages, two after a single Configure call.
                    msggrp.cfgType = FwMsgCfgType.Group;
                    objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.EventTriggered);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Event_Trgger_Config);
                    ObjCommonConfi.VerifyIfFwConfigurationExecuted(msggrp.msgList.Count);

                    bool validateDRS = true;
                    msglist = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                    if (IsTesterUFP)
                        validateDRS = objHelper.CheckDRS(ObjTestCaseDetails.TestResultObject, msglist);
                    if (validateDRS)
                    {
                        // The request is the ArbString VDM_INIT_REQ after Source_Capabilities on
                        // SOP; the expected reply is the ArbString VDM_RSP_ACK.
                        ValidateMsgSeq ExpectedQCmsg = new ValidateMsgSeq(VDM_CMD_QC.ArbString, VDM_CMD_Type_QC.VDM_INIT_REQ, true, 0, SOP_TYPE.SOP, 0, MsgType.Source_Capabilities);
                        ValidateMsgSeq ExpectedVDMResp = new ValidateMsgSeq(VDM_CMD_QC.ArbString, VDM_CMD_Type_QC.VDM_RSP_ACK, false, 0, SOP_TYPE.SOP, 0, MsgType.Source_Capabilities);
                        if (objHelper.ValidateQCmsg_VDMmsgSeq(ObjTestCaseDetails.TestResultObject, msglist, ExpectedQCmsg, ExpectedVDMResp, true))
                        {
                            // Timing between request and reply is checked with the arguments 15
                            // and -1; the pass or fail below is decided separately from the ACK
                            // contents.
                            Status = objHelper.ValidateResponseTime_VDMmsg_QC(ObjTestCaseDetails.TestResultObject, msglist, ExpectedQCmsg, ExpectedVDMResp,15, -1);

                            bool IsQCVDMInitMsg = false;
                            PDMessage RxVDMmsg = null;
                            // Finds the first ArbString message that is an ACK or NAK; the flag is
                            // raised on the same index it is tested, so a reply itself sets it and
                            // no preceding request is required.
                            for (int i = 0; i < msglist.Count; i++)
                            {
                                if (msglist[i].vdmCmd_QC == VDM_CMD_QC.ArbString)
                                {
                                    IsQCVDMInitMsg = true;
                                }
                                if (IsQCVDMInitMsg)
                                {
                                    if (msglist[i].vdmCmd_QC == VDM_CMD_QC.ArbString && (msglist[i].vdmCmdType_QC == VDM_CMD_Type_QC.VDM_RSP_ACK || msglist[i].vdmCmdType_QC == VDM_CMD_Type_QC.VDM_RSP_NAK))
                                    {
                                        RxVDMmsg = msglist[i];
                                        break;
                                    }
                                }

                            }
                            if (RxVDMmsg != null)
                            {
                                // Links the reply packet to the test result before pass or fail is
                                // recorded.
                                ObjTestCaseDetails.TestResultObject.MapPacketDetails(RxVDMmsg, ObjTestCaseDetails.TestResultObject);
                                if (RxVDMmsg.vdmCmdType_QC == VDM_CMD_Type_QC.VDM_RSP_ACK)
                                {
                                    PDOElement qcParamVersionElement = null; PDOElement protocolElement = null;
                                    // Data objects from index 1 onward are checked and index 0 is
                                    // skipped; each must hold protocol value 3, and the first that
                                    // doesn't fails the test and returns at once. With one object
                                    // or fewer, nothing is recorded here.
                                    for (int i = 1; i < RxVDMmsg.PdoList.Count; i++)
                                    {
                                        qcParamVersionElement = RxVDMmsg.PdoList[i].GetPDOElement(PDOEnum.QC_VALID_CLIENT_PARAM, "");
                                        protocolElement = RxVDMmsg.PdoList[i].GetPDOElement(PDOEnum.QC_PROTOCOL, "");

                                        if (protocolElement.ParamValue == 0x3)
                                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("UUT failed to set valid Quick-Charge Protocol Version");
                                            return ObjTestCaseDetails.TestResultObject;
                                        }
                                    }
                                }
                                else
                                {
                                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("UUT sent NACK message in Response to VDM: " + RxVDMmsg.vdmCmd.DeclaredName());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A failed contract skips every message check, so only the contract's result
                    // and error text are reported.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(rs.PDCtestRes);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(rs.GetError());
                }
            }
            catch (Exception ex)
            {
                Status = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.TestMethod);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
