/*
 * Runs a QC VDM inquiry test that requests charger case temperature, connector temperature and
 * VBUS voltage, then repeats those requests while load is applied in timed steps. Configure queues
 * a DR-Swap followed by the three request VDMs and clears IsTesterUFP. Validate sets up a PD
 * contract, sends that group, checks each request/ACK pair and its response time, and reads
 * initial values through ObjQC4. If either initial temperature is non-zero, it runs ten 6-second
 * load steps and then steps of 60, 60 and 120 seconds, re-reading all three values after each
 * step. Results go into three child results under one parent, which is added to
 * ObjTestCaseDetails.TestResultObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.QCTestCases;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Configure must run before Validate. Validate depends on both the queued group and the
    /// IsTesterUFP value that Configure sets.
    /// </summary>
    internal class QC4_TID_6_Inquire_VDM_Test : TestCase
    {
        #region Class Variables

        private Rev3Helper objHelper = null;
        /// <summary>
        /// This class's own controller. Validate sends the group and applies configuration through
        /// it, not through ObjCommonConfi.objTester.
        /// </summary>
        private PD_Controller objTester = null;
        private int iEloadInd = 1;
        private QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Reassigned in Validate to the captured CC-line messages. Every sequence check and
        /// reading below is given this list.
        /// </summary>
        private List<PDMessage> msglist = null;
        private FwMsgGrp msggrp = null;
        /// <summary>
        /// Starts true, but Configure sets it to false, so after Configure the DR-Swap capture
        /// check in Validate is skipped.
        /// </summary>
        private bool IsTesterUFP = true;

        #endregion

        public QC4_TID_6_Inquire_VDM_Test(TestCaseDetails objTestCaseDetails,
                                          PD_TesterCommCfg objCommonConfi) :base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            objTester = new PD_Controller();
            msggrp = new FwMsgGrp();
            msglist = new List<PDMessage>();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        #region public Member functions

        /// <summary>
        /// Builds the group as one DR-Swap followed by three request VDMs: case temperature,
        /// connector temperature, then VBUS voltage. Validate checks them in that same order.
        /// </summary>
        public override bool Configure()
        {
            bool ret = false;
            try
            {
                //Tester as UFP_U
                IsTesterUFP = false;

                // Get Controller Status.
                ControllerStatus sts = objTester.ReadControllerStatus();

                //To confirm  Tester as UFP_U
                {
                    // DP EVDM Entry
                    {
                        // The DR-Swap goes first and is the only message given a TxTimer, set to
                        // 300.
                        FwMsgCfg Msg1_Vdm_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        Msg1_Vdm_Tx.TxTimer = 300;
                        Msg1_Vdm_Tx.UpdateHeader(MsgType.MtDRSwap, 2, 0, false);
                        msggrp.msgList.Add(Msg1_Vdm_Tx);
                    }
                }

                //Command for Temprature 
                {
                    // Each request VDM uses the same header call, UpdateHeader(MtVdm, 2, 1,
                    // false), and differs only in its single payload word.
                    FwMsgCfg qc_Vdm_Msg1_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    qc_Vdm_Msg1_Tx.UpdateHeader(MsgType.MtVdm, 2, 1, false);
                    qc_Vdm_Msg1_Tx.UpdatePayload(new List<uint>() { 0x05C61003 }); // PD_Tester requests charger case temperature
                    msggrp.msgList.Add(qc_Vdm_Msg1_Tx);

                    FwMsgCfg qc_Vdm_Msg3_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    qc_Vdm_Msg3_Tx.UpdateHeader(MsgType.MtVdm, 2, 1, false);
                    qc_Vdm_Msg3_Tx.UpdatePayload(new List<uint>() { 0x05C60B03 });  // PD_Tester requests USB Type-A/Type-B connector temperature,if any
                    msggrp.msgList.Add(qc_Vdm_Msg3_Tx);

                    FwMsgCfg qc_Vdm_Msg5_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    qc_Vdm_Msg5_Tx.UpdateHeader(MsgType.MtVdm, 2, 1, false);
                    qc_Vdm_Msg5_Tx.UpdatePayload(new List<uint>() { 0x05C60603 }); // PD_Tester requests voltage measured at VBUS 
                    msggrp.msgList.Add(qc_Vdm_Msg5_Tx);
                }

            }
            catch (Exception ex)
            {
                // An exception leaves msggrp holding whichever messages were added before it.
                ret = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }

            return ret;

        }

        #endregion


        #region
        /// <summary>
        /// Always returns ObjTestCaseDetails.TestResultObject. Result only tracks the latest check
        /// inside this method.
        /// </summary>
        public override PDTestResult Validate()
        {
            bool Result = false;
            try
            {

                // VBUS and both VCONN channels are monitored while the contract is set up.
                List<LSADC_Channel> LsAdc2monitor = new List<LSADC_Channel> { LSADC_Channel.LSADC_CHANNEL_VBUS,
                                                                              LSADC_Channel.LSADC_CHANNEL_VCONN1,
                                                                              LSADC_Channel.LSADC_CHANNEL_VCONN2 };

                // Everything below happens only when the contract reports Status true, including
                // attaching any results. The arguments match the other QC tests here: sink power
                // role, DFP data role.
                ReturnStatus Ret = ObjCommonConfi.SimulatePDContract
                    (ControllerConfigEnum.cfg_DP_UFP_D_Src_Pdo,
                    RpValue.RP_Value_1P5A_56W,
                    null,
                    new Configure_PDC(MsgType.VdmEnterMode),
                    ObjTestCaseDetails.DisplayName,
                    true, 
                    LsAdc2monitor, 
                    true,
                    (int)PortPowerRole.Sink,
                    (int)PortDataRole.DFP);  //Not  DR-Swap dependent

                if (Ret.Status)
                {
                    List<PsTestSelection> specCapPktLst = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                    int vdmBaseIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                    // The group must be loaded and cfg_TID_30_36 applied before the capture is
                    // read. VerifyIfFwConfigurationExecuted is given the group size, which is four
                    // when Configure completed: one DR-Swap plus three requests.
                    msggrp.cfgType = FwMsgCfgType.EntireGrp;
                    objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.DirectLoad);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_TID_30_36);
                    ObjCommonConfi.VerifyIfFwConfigurationExecuted(msggrp.msgList.Count);

                    // The parent result, with id 0, collects the three children at the end. Each
                    // child is named for one request and tagged with its QC_VDM_TestCaseIdEnum id,
                    // so every reading and sequence check lands in the matching child.
                    PDTestResult qc_vdmResult = new PDTestResult(ObjTestCaseDetails.DisplayName, 0);
                    PDTestResult qc_caseTempResult = new PDTestResult("Charger_Case_Temp", (int)QC_VDM_TestCaseIdEnum.TestCaseId_Case_Temp);
                    PDTestResult qc_connTempResult = new PDTestResult("Charger_Connector_Temp", (int)QC_VDM_TestCaseIdEnum.TestCaseId_Connector_Temp);
                    PDTestResult qc_v2pTempResult = new PDTestResult("Voltage_at_Connector", (int)QC_VDM_TestCaseIdEnum.TestCaseId_Voltage_Max);

                    //Log
                    {
                        // All sequence checks and readings below are given this list.
                        msglist = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                        // Sanity check--Check DRS
                        bool isUFPPwrRole = true;
                        if (IsTesterUFP)
                            isUFPPwrRole = objHelper.CheckDRS(ObjTestCaseDetails.TestResultObject, msglist,
                                                                  true);

                        // isUFPPwrRole is false only when CheckDRS ran and failed.
                        if (isUFPPwrRole)
                        {
                            //PD testor needs to send Response Req Vdms along with DRS VDM
                            {
                                //QC Rev 0 Vdm 1  Charger_Case_Temp_request
                                ValidateMsgSeq vdmMsgSeq1 = new ValidateMsgSeq(VDM_CMD_QC.Charger_Case_Temp_request,
                                                                          VDM_CMD_Type_QC.Initiator_req,
                                                                   expectedResponseAck: true, numSkipCounter: 0,
                                                                   sop_type: SOP_TYPE.SOP,
                                                                   dataMsgId: 0, MsgType.VdmEnterMode,
                                                                   responseTimerOnOff: true);

                                ValidateMsgSeq vdmMsgSeq2 = new ValidateMsgSeq(VDM_CMD_QC.Charger_Case_Temp_request,
                                                                          VDM_CMD_Type_QC.Responder_ack,
                                                                        expectedResponseAck: false, numSkipCounter: 0,
                                                                        sop_type: SOP_TYPE.SOP,
                                                                        dataMsgId: 0, MsgType.VdmEnterMode,
                                                                        responseTimerOnOff: true);

                                // Each of the three checks writes into its own child result.
                                // Result is overwritten by each response-time check, so it holds
                                // the outcome of the last one that ran. A missing sequence skips
                                // only that request's timing check; the next request is still
                                // checked.
                                if (objHelper.ValidateQCmsg_VDMmsgSeq(qc_caseTempResult, msglist, vdmMsgSeq1, vdmMsgSeq2,
                                                                  IsVDMmsg: true))
                                {
                                    Result = objHelper.ValidateResponseTime_VDMmsg_QC(qc_caseTempResult, msglist, vdmMsgSeq1, vdmMsgSeq2, 15, -1);

                                }

                                //QC Rev 0 Vdm 2  Charger_Connector_Temp_request
                                vdmMsgSeq1 = new ValidateMsgSeq(VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                     VDM_CMD_Type_QC.Initiator_req,
                                                              expectedResponseAck: true, numSkipCounter: 0,
                                                              sop_type: SOP_TYPE.SOP,
                                                              dataMsgId: 0, MsgType.VdmEnterMode,
                                                              responseTimerOnOff: true);

                                vdmMsgSeq2 = new ValidateMsgSeq(VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                     VDM_CMD_Type_QC.Responder_ack,
                                                                   expectedResponseAck: false, numSkipCounter: 0,
                                                                   sop_type: SOP_TYPE.SOP,
                                                                   dataMsgId: 0, MsgType.VdmEnterMode,
                                                                   responseTimerOnOff: true);

                                // Same pattern for the connector temperature request, recorded on
                                // qc_connTempResult.
                                if (objHelper.ValidateQCmsg_VDMmsgSeq(qc_connTempResult, msglist, vdmMsgSeq1, vdmMsgSeq2,
                                                                 IsVDMmsg: true))
                                {
                                    Result = objHelper.ValidateResponseTime_VDMmsg_QC(qc_connTempResult, msglist,
                                                                vdmMsgSeq1, vdmMsgSeq2, 15, -1);

                                }

                                //QC Rev 0 Vdm 3  Voltage_at_Connector
                                vdmMsgSeq1 = new ValidateMsgSeq(VDM_CMD_QC.Voltage_at_Connector,
                                                             VDM_CMD_Type_QC.Initiator_req,
                                                      expectedResponseAck: true, numSkipCounter: 0,
                                                      sop_type: SOP_TYPE.SOP,
                                                      dataMsgId: 0, MsgType.VdmEnterMode,
                                                      responseTimerOnOff: true);

                                vdmMsgSeq2 = new ValidateMsgSeq(VDM_CMD_QC.Voltage_at_Connector,
                                                             VDM_CMD_Type_QC.Responder_ack,
                                                           expectedResponseAck: false, numSkipCounter: 0,
                                                           sop_type: SOP_TYPE.SOP,
                                                           dataMsgId: 0, MsgType.VdmEnterMode,
                                                           responseTimerOnOff: true);

                                // Same pattern for the VBUS voltage request, recorded on
                                // qc_v2pTempResult.
                                if (objHelper.ValidateQCmsg_VDMmsgSeq(qc_v2pTempResult, msglist, vdmMsgSeq1, vdmMsgSeq2,
                                                                 IsVDMmsg: true))
                                {
                                    Result = objHelper.ValidateResponseTime_VDMmsg_QC(qc_v2pTempResult, msglist, vdmMsgSeq1, vdmMsgSeq2, 15, -1);

                                }

                                {
                                    // Initial readings. Each call returns a TempWidIndex, and only
                                    // the case and connector returns decide the branch below. All
                                    // three pass -1 as the last argument.
                                    TempWidIndex IndexTempCC1 = ObjQC4.Validate_QC4_VdmSeq
                                     (qc_caseTempResult,
                                                                                msglist,
                                                                                "UUT's reponse for charger case temperature contains : ",
                                                                                VDM_CMD_QC.Charger_Case_Temp_request,
                                                                                -1);


                                    TempWidIndex IndexTempCC2 = ObjQC4.Validate_QC4_VdmSeq
                                                                                (qc_connTempResult,
                                                                                msglist,
                                                                                "UUT's reponse for charger connector temperature contains : ",
                                                                                VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                                -1);

                                    // The voltage reading gets an empty label string here and at
                                    // every later call.
                                    TempWidIndex IndexTempUSB = ObjQC4.Validate_QC4_VdmSeq
                                                                                (qc_v2pTempResult,
                                                                                msglist,
                                                                                "",
                                                                                VDM_CMD_QC.Voltage_at_Connector,
                                                                                -1);

                                    // Both the case and the connector readings must be present to
                                    // go on. If either is null, the parent fails and no load steps
                                    // run.
                                    if (IndexTempCC1 == null || IndexTempCC2 == null)  //Not All Respond
                                    {
                                        qc_vdmResult.UpdateTestResult(TestResult.Failed);
                                        qc_vdmResult.UpdateTestDesc("UUT's did not respond with a ACK for charger case temperature and connector temperature request vdm", -1);

                                    }

                                    else
                                    {
                                        // Load steps run when at least one initial temperature is
                                        // non-zero. If both are zero, the parent fails with the
                                        // same no-ACK message as in the null case.
                                        if (IndexTempCC1.Temperature != 0 || 
                                            IndexTempCC2.Temperature != 0)
                                        {

                                            // Only non-zero initial values are logged.
                                            if (IndexTempCC1.Temperature != 0)
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"InitCaseTemp  - {IndexTempCC1.Temperature}");

                                            if (IndexTempCC2.Temperature != 0)
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"InitConnTemp  - {IndexTempCC2.Temperature}");


                                            // True only for the first LoadCurrentAndRequestVdms
                                            // call and set false after it, so every later call,
                                            // including the 60, 60 and 120 second stages, passes
                                            // false.
                                            bool isReset = true;
                                            #region  LoadCurrentAndRequestVdms

                                            // Source-capability list taken from the capture at
                                            // this moment; it is reused for every load step below.
                                            List<PsTestSelection> srcpktWithIOpe = ObjQC4.UpdatedSrcCap_IOP(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                                            // loopSec runs from 1 to 10, giving ten 6-second
                                            // steps. The labels read 6, 12, up to 60 seconds; for
                                            // example, loopSec 4 gives 4 * 6 = 24.
                                            for (int loopSec = 1; loopSec < 11; loopSec++)
                                            {
                                                // The current capture count is stored on ObjQC4
                                                // before every load step, so each step starts from
                                                // the message count at that moment.
                                                ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count();

                                               // Step length is 6 here; the log labels count these
                                               // values as seconds.
                                               ObjQC4.LoadCurrentAndRequestVdms(qc_caseTempResult, srcpktWithIOpe, 
                                                                                      6, isReset, 1);

                                                // Each step re-reads case temperature, connector
                                                // temperature and voltage, in that fixed order, each
                                                // into its own child result.
                                                ObjQC4.Validate_QC4_VdmSeq(qc_caseTempResult,
                                                                                            msglist,
                                                                                            "UUT's reponse for charger case temperature after applying load for "
                                                                                            + (loopSec * 6).ToString() + " seconds contains : ",
                                                                                            VDM_CMD_QC.Charger_Case_Temp_request,
                                                                                            -1); 

                                                ObjQC4.Validate_QC4_VdmSeq(qc_connTempResult, msglist,
                                                                                          "UUT's reponse for charger connector temperature after applying load for "
                                                                                          + (loopSec * 6).ToString() + " seconds contains : ",
                                                                                          VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                                          -1); 

                                                ObjQC4.Validate_QC4_VdmSeq(qc_v2pTempResult, msglist,
                                                                                           "",
                                                                                           VDM_CMD_QC.Voltage_at_Connector,
                                                                                           -1); 

                                                isReset = false;

                                            }

                                                // Second stage: after the 60 seconds of short steps,
                                                // one 60-second step brings the total to 120,
                                                // matching the 2 minute label.
                                                ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count();

                                                ObjQC4.LoadCurrentAndRequestVdms(qc_caseTempResult, srcpktWithIOpe,
                                                                      60, isReset, 1);

                                                // The label is fixed text here, unlike the loop
                                                // labels that are built from loopSec.
                                                ObjQC4.Validate_QC4_VdmSeq(qc_caseTempResult,
                                                                                            msglist,
                                                                                            "UUT's reponse for charger case temperature after applying load for 2 minute contains : ",
                                                                                            VDM_CMD_QC.Charger_Case_Temp_request,
                                                                                            -1); 

                                                ObjQC4.Validate_QC4_VdmSeq(qc_connTempResult, msglist,
                                                                                          "UUT's reponse for charger connector temperature after applying load for 2 minute contains : ",
                                                                                          VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                                          -1);

                                                ObjQC4.Validate_QC4_VdmSeq(qc_v2pTempResult, msglist,
                                                                                           "",
                                                                                           VDM_CMD_QC.Voltage_at_Connector,
                                                                                           -1);

                                            // Third stage: another 60 seconds brings the total to
                                            // 180, labelled 3 minute.
                                            ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count();

                                            ObjQC4.LoadCurrentAndRequestVdms(qc_caseTempResult, srcpktWithIOpe,
                                                                  60, isReset, 1);

                                            ObjQC4.Validate_QC4_VdmSeq(qc_caseTempResult, msglist,
                                                                        "UUT's reponse for charger case temperature after applying load for 3 minute contains : ",
                                                                        VDM_CMD_QC.Charger_Case_Temp_request,
                                                                        -1);

                                            ObjQC4.Validate_QC4_VdmSeq(qc_connTempResult, msglist,
                                                                          "UUT's reponse for charger connector temperature after applying load for 3 minute contains : ",
                                                                          VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                          -1);

                                            ObjQC4.Validate_QC4_VdmSeq(qc_v2pTempResult, msglist,
                                                                           "",
                                                                           VDM_CMD_QC.Voltage_at_Connector,
                                                                           -1);

                                            // Final stage: 120 seconds brings the total to 300,
                                            // labelled 5 minute.
                                            ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count();

                                            ObjQC4.LoadCurrentAndRequestVdms(qc_caseTempResult, srcpktWithIOpe,
                                                                  120, isReset, 1);

                                            // Only these final case and connector reads pass the
                                            // initial temperature as the last argument instead of
                                            // -1; the voltage read keeps -1.
                                            ObjQC4.Validate_QC4_VdmSeq(qc_caseTempResult, msglist,
                                                                        "UUT's reponse for charger case temperature after applying load for 5 minute contains : ",
                                                                        VDM_CMD_QC.Charger_Case_Temp_request,
                                                                        IndexTempCC1.Temperature);  

                                            ObjQC4.Validate_QC4_VdmSeq(qc_connTempResult, msglist,
                                                                          "UUT's reponse for charger connector temperature after applying load for 5 minute contains : ",
                                                                          VDM_CMD_QC.Charger_Connector_Temp_request,
                                                                          IndexTempCC2.Temperature);

                                            ObjQC4.Validate_QC4_VdmSeq(qc_v2pTempResult, msglist,
                                                                           "",
                                                                           VDM_CMD_QC.Voltage_at_Connector,
                                                                           -1);

                                            #endregion

                                        }

                                        else
                                        {
                                            // Both initial temperatures were zero.
                                            qc_vdmResult.UpdateTestResult(TestResult.Failed);
                                            qc_vdmResult.UpdateTestDesc("UUT's did not respond with a ACK for charger case temperature and connector temperature request vdm", -1);
                                        }
                                    }
                                }
                            }
                        }

                        else
                        {
                            // Reachable only when CheckDRS ran, which needs IsTesterUFP to still
                            // be true.
                            qc_vdmResult.UpdateTestResult(TestResult.Failed);
                            qc_vdmResult.UpdateTestDesc("Could not able to Capture DR-Swap, please Re-run again", -1);
                            Result = false;
                        }


                        // The children are attached on both the DR-Swap pass and fail paths, so a
                        // failed run still shows all three entries under the parent.
                        qc_vdmResult.AddTest(qc_caseTempResult);
                        qc_vdmResult.AddTest(qc_connTempResult);
                        qc_vdmResult.AddTest(qc_v2pTempResult);
                        ObjTestCaseDetails.TestResultObject.AddTest(qc_vdmResult);
                    }
                }
            }

            catch (Exception ex)
            {
                // Exceptions are passed to ExceptionHandle under TestExecution. Children not yet
                // attached at that point are not added to the result.
                Result = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.TestExecution);
            }
            return ObjTestCaseDetails.TestResultObject;
            #endregion
        }


    }
}
