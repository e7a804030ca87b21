/*
 * Runs a QC fault-condition test. Configure queues a firmware message group. Validate sets up a PD
 * contract, sends that group to the tester and then checks the captured CC-line traffic. The group
 * opens with a DR-Swap and a VDM. Then, while tester communication is switched off, it pairs
 * raw-SOP packets with controller buffer snapshots taken after each SetControllerConfiguration
 * call, ending on the default source PDO. Configure must run before Validate, since Validate only
 * sends what Configure put in msggrp. The checks record their verdict on the TestResultObject that
 * Validate returns.
 */
using AppFrameWork;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.QCTestCases;


namespace USB_PDModule.QCTestCases
{
    /// <inheritdoc />
    internal class QC4_TID_5_Quick_Charge_Fault_condition_Test : TestCase
    {
        #region CLASS_VARIABLES
        /// <summary>
        /// Used only in Configure, to toggle communication and take buffer snapshots; Validate
        /// loads the group through ObjCommonConfi.objTester instead.
        /// </summary>
        private PD_Controller objTester = null;
        private int iEloadInd = 1;
        private QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Built in Configure and sent whole in Validate; its message count is what
        /// VerifyIfFwConfigurationExecuted is given.
        /// </summary>
        private FwMsgGrp msggrp = null;
        private List<PDMessage> msglist = null;
        /// <summary>
        /// Never changed in this class, so the DR-Swap capture check in
        /// TC_5_Quick_Charge_Fault_condition_Test always runs.
        /// </summary>
        private bool IsTesterUFP = true;
        private Rev3Helper objHelper = null;
        #endregion


        public QC4_TID_5_Quick_Charge_Fault_condition_Test(TestCaseDetails objTestCaseDetails,
            PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objCommonConfi)
        {
            // Every helper is created here, so Configure and Validate can rely on non-null fields.
            objTester = new PD_Controller();
            msggrp = new FwMsgGrp();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            msglist = new List<PDMessage>();
            objHelper = new Rev3Helper();
        }
        #region MEMBER_FUNCTIONS

        public override bool Configure()
        {
            bool ret = true;
            try
            {
                // DP EVDM Entry
                {
                    // First message in the group is a DR-Swap, and it is the only message here
                    // with a TxTimer, set to 300.
                    FwMsgCfg Msg1_Vdm_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Msg1_Vdm_Tx.TxTimer = 300;
                    Msg1_Vdm_Tx.UpdateHeader(MsgType.MtDRSwap, 2, 0, false);
                    msggrp.msgList.Add(Msg1_Vdm_Tx);

                    FwMsgCfg Msg2_Vdm_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Msg2_Vdm_Tx.UpdateHeader(MsgType.MtVdm, 2, 1, false);
                    Msg2_Vdm_Tx.UpdatePayload(new List<uint>() { 0x05C60C03 }); // UFP_U performs DFP_D 
                    msggrp.msgList.Add(Msg2_Vdm_Tx);

                }

                //DUT SET FAULT/ THRESHOLD CONDITIONS
                {
                    // All three packet pairs below are built inside the span between this line and
                    // the reset to true after the default configuration.
                    objTester.IsTesterCommEn = false; // Tx State Context override after this line
                    // Raw-SOP message: header and payload are appended as bytes directly, not set
                    // through UpdateHeader.
                    FwMsgCfg dp_Extended_Msg2_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP_RAW, false);
                    byte[] hdr_pld = new byte[] { 0x8F, 0x10, //header
                                                  00, 0x05, //max current
                                                  0xC6, 0x05 }; // vbus min and vbus max
                    dp_Extended_Msg2_Tx.MsgHdrPld.AddRange(hdr_pld);
                    msggrp.msgList.Add(dp_Extended_Msg2_Tx);

                    // The second message of each pair gets its bytes from m_databuffer_PDC.
                    // SetControllerConfiguration has to stay before AddRange, or the buffer left
                    // by the previous configuration would be copied instead.
                    dp_Extended_Msg2_Tx = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_DP_UFP_D_Src_Pdo_IND); // This update the Status in buffer Packet
                    dp_Extended_Msg2_Tx.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    msggrp.msgList.Add(dp_Extended_Msg2_Tx);

                    //DUT SET QC5 requri conditions
                    dp_Extended_Msg2_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    // Same six bytes as the first raw packet except the two labelled max current.
                    // This packet is paired with the _1 configuration snapshot below.
                    hdr_pld = new byte[] { 0x8F, 0x10, //header
                                                      0x0C, 0x03, //max current
                                                      0xC6, 0x05 }; // vbus min and vbus max
                    dp_Extended_Msg2_Tx.MsgHdrPld.AddRange(hdr_pld);
                    msggrp.msgList.Add(dp_Extended_Msg2_Tx);

                    dp_Extended_Msg2_Tx = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_DP_UFP_D_Src_Pdo_IND_1); // This update the Status in buffer Packet
                    dp_Extended_Msg2_Tx.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    msggrp.msgList.Add(dp_Extended_Msg2_Tx);


                    // BACK TO NORMAL SRC PDO
                    dp_Extended_Msg2_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    // Bytes are identical to the previous raw packet; only the snapshot that
                    // follows differs, taken from the default source PDO configuration.
                    hdr_pld = new byte[] { 0x8F, 0x10, //header
                                                         0x0C, 0x03, //max current
                                                         0xC6, 0x05 }; // vbus min and vbus max
                    dp_Extended_Msg2_Tx.MsgHdrPld.AddRange(hdr_pld);
                    msggrp.msgList.Add(dp_Extended_Msg2_Tx);

                    dp_Extended_Msg2_Tx = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_DP_UFP_D_Src_Pdo_Default); // This update the Status in buffer Packet
                    dp_Extended_Msg2_Tx.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    msggrp.msgList.Add(dp_Extended_Msg2_Tx);
                    objTester.IsTesterCommEn = true; //Resume Tx State Context  after this line

                }


            }
            catch (Exception ex)
            {
                // An exception marks configuration as failed. msggrp keeps whatever messages were
                // added before the throw.
                ret = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return ret;
        }

        /// <summary>
        /// Writes its verdict to testObj.TestResultObject. The returned bool is true only when the
        /// DR-Swap check passes, the Charger_Type request/ACK pair is found, and the response-time
        /// check with arguments 15 and -1 succeeds. The msglist parameter hides the field of the
        /// same name.
        /// </summary>
        public bool TC_5_Quick_Charge_Fault_condition_Test(TestCaseHelper.TestCaseDetails testObj, List<SelvaDex.PDMessage> msglist)
        {
            bool bRet = false;
            try
            {
                //Sanity check--Check DRS
                bool isUFPPwrRole = true;
                if (IsTesterUFP)
                    isUFPPwrRole = objHelper.CheckDRS(testObj.TestResultObject, msglist, true);

                if (isUFPPwrRole)
                {
                    // Expected pair: a Charger_Type initiator request that expects an ACK, then
                    // the responder ACK. Both are on SOP with numSkipCounter 0.
                    ValidateMsgSeq vdmMsgSeq1 = new ValidateMsgSeq(VDM_CMD_QC.Charger_Type,
                                                              VDM_CMD_Type_QC.Initiator_req,
                                                       expectedResponseAck: true, numSkipCounter: 0,
                                                       sop_type: SOP_TYPE.SOP,
                                                       dataMsgId: 0, MsgType.VdmEnterMode,
                                                       responseTimerOnOff: true);

                    ValidateMsgSeq vdmMsgSeq2 = new ValidateMsgSeq(VDM_CMD_QC.Charger_Type,
                                                              VDM_CMD_Type_QC.Responder_ack,
                                                            expectedResponseAck: false, numSkipCounter: 0,
                                                            sop_type: SOP_TYPE.SOP,
                                                            dataMsgId: 0, MsgType.VdmEnterMode,
                                                            responseTimerOnOff: true);

                    if (objHelper.ValidateQCmsg_VDMmsgSeq(testObj.TestResultObject, msglist, vdmMsgSeq1, vdmMsgSeq2,
                                                                   IsVDMmsg: true))
                    {
                        // Response timing is checked only once the sequence itself has been found.
                        bRet = objHelper.ValidateResponseTime_VDMmsg_QC(testObj.TestResultObject, msglist, vdmMsgSeq1, vdmMsgSeq2, 15, -1);
                    }

                }
                else
                {
                    // Reached only when CheckDRS reports that the DR-Swap was not captured.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("Could not able to Capture DR-Swap, please Re-run again", -1);
                    bRet = false;
                }

            }
            catch (Exception ex)
            {
                bRet = false;
                // Exceptions are written only to the debug logger, so the result object keeps
                // whatever earlier calls set on it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"QuickChargeTests-> Quick_Charge_Fault_condition_Test()" 
                                                   + ex?.ToString());
            }
            return bRet;
        }


        /// <summary>
        /// Returns ObjTestCaseDetails.TestResultObject on every path, including after an exception.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {

                // Only VCONN1 is monitored while the contract is set up.
                List<LSADC_Channel> LsAdc2monitor = new List<LSADC_Channel> { LSADC_Channel.LSADC_CHANNEL_VCONN1 };

                // The tester acts as sink and DFP according to the arguments. Nothing below runs
                // unless Status is true.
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

                    // Order: load the whole group, apply cfg_TID_30_36, then check the executed
                    // count against msggrp before any waiting or validation.
                    msggrp.cfgType = FwMsgCfgType.EntireGrp;
                    ObjCommonConfi.objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.DirectLoad);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_TID_30_36);
                    ObjCommonConfi.VerifyIfFwConfigurationExecuted(msggrp.msgList.Count);

                    // Pause via WaitFor(1000) before the default configuration is restored and the
                    // capture is read.
                    ObjCommonConfi.WaitFor(1000);

                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_DP_UFP_D_Src_Pdo_Default);

                    // The returned bool is not kept here; the outcome reaches the caller through
                    // ObjTestCaseDetails.TestResultObject.
                    TC_5_Quick_Charge_Fault_condition_Test(ObjTestCaseDetails, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                }

                else
                {
                    // Contract failure is reported under the QC 3.0 TID 5 compliance id, together
                    // with the returned status.
                    ObjQC4.UpdateQCPDC_Fail(ComplianceTestEnum.TD_PD_QC_3_0_TID_5_Quick_Charge_Fault_condition_Test, Ret);
                }



            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.TestExecution);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        #endregion
    }
}
