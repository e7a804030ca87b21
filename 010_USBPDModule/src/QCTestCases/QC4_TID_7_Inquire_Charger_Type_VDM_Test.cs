/*
 * Runs a QC charger-type inquiry test. Configure queues a DR-Swap and a Charger_Type request VDM;
 * Validate sets up a PD contract, sends that group and checks the captured CC-line traffic. Once
 * the request/ACK sequence and its response time are checked, Validate finds the first
 * Charger_Type ACK or NAK in the capture and decides from it. A NAK fails the test. An ACK passes
 * only when every VDO examined carries a charger-type value from 2 to 5. All verdicts go to
 * ObjTestCaseDetails.TestResultObject, which Validate returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using USB_PDModule.QCTestCases;


namespace USB_PDModule.QCTestCases
{
    /// <inheritdoc />
    /// <summary>
    ///  ChargerTypeVDM test to verify that UUT responds to the request without any abrupt termination of VDM flow
    /// </summary>
    internal class QC4_TID_7_Inquire_Charger_Type_VDM_Test : TestCase
    {
        #region CLASS_VARIABLES
        private Rev3Helper objHelper = null;
        private PD_Controller objTester = null;
        private QC4_0_Factory ObjQC4 = null;
        private List<PDMessage> msglist = null;
        private FwMsgGrp msggrp = null;
        /// <summary>
        /// Configure sets this to false, so after Configure the DR-Swap capture check in Validate
        /// is skipped.
        /// </summary>
        private bool IsTesterUFP = true;
        #endregion


        public QC4_TID_7_Inquire_Charger_Type_VDM_Test(TestCaseDetails objTestCaseDetails,
                                           PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            objTester = new PD_Controller();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            msggrp = new FwMsgGrp();
            msglist = new List<PDMessage>();
        }
        #region MEMBER_FUNCTIONS

        /// <summary>
        /// Queues two messages, the DR-Swap and then the request VDM, so Validate's
        /// executed-message check is given a count of two.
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
                        // Only the DR-Swap gets a TxTimer, set to 300.
                        FwMsgCfg Msg1_Vdm_Tx = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        Msg1_Vdm_Tx.TxTimer = 300;
                        Msg1_Vdm_Tx.UpdateHeader(MsgType.MtDRSwap, 2, 0, false);
                        msggrp.msgList.Add(Msg1_Vdm_Tx);

                        FwMsgCfg DpVdmMsg2_EnterTX = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        DpVdmMsg2_EnterTX.UpdateHeader(MsgType.MtVdm, 2, 1, false);
                        DpVdmMsg2_EnterTX.UpdatePayload(new List<uint>() { 0x05C60C03 }); // UFP_U performs DFP_D 

                        msggrp.msgList.Add(DpVdmMsg2_EnterTX);
                    }
                }
                
            }
            catch (Exception ex)
            {
                ret = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return ret;

        }
        public override PDTestResult Validate()
        {
            bool Result = false;
            try
            {

                // VBUS and VCONN1 are monitored while the contract is set up.
                List<LSADC_Channel> LsAdc2monitor = new List<LSADC_Channel> { LSADC_Channel.LSADC_CHANNEL_VBUS,
                                                                              LSADC_Channel.LSADC_CHANNEL_VCONN1 };
                // The charger-type checks run only when the contract reports Status true.
                // Otherwise the contract's own result and error text are recorded.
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

                    int vdmBaseIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                    // The group is sent through this class's PD_Controller, then cfg_TID_30_36 is
                    // applied before the capture is examined.
                    msggrp.cfgType = FwMsgCfgType.EntireGrp;
                    objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.DirectLoad);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.cfg_TID_30_36);
                    ObjCommonConfi.VerifyIfFwConfigurationExecuted(msggrp.msgList.Count);

                    //Log for Charger type VDM command
                    {
                        msglist = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                        // Sanity check--Check DRS
                        bool isUFPPwrRole = true;
                        if (IsTesterUFP)
                            isUFPPwrRole = objHelper.CheckDRS(ObjTestCaseDetails.TestResultObject,
                                                              msglist, true);

                        // isUFPPwrRole is false only when CheckDRS ran and failed.
                        if (isUFPPwrRole)
                        {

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

                            // The ACK/NAK scan below runs only when the request/ACK sequence was
                            // found. Result keeps the response-time outcome, and the scan then
                            // writes its own pass or fail.
                            if (objHelper.ValidateQCmsg_VDMmsgSeq(ObjTestCaseDetails.TestResultObject, msglist, vdmMsgSeq1, vdmMsgSeq2,
                                                                          IsVDMmsg: true))
                            {
                                Result = objHelper.ValidateResponseTime_VDMmsg_QC
                                    (ObjTestCaseDetails.TestResultObject,
                                    msglist, vdmMsgSeq1,
                                    vdmMsgSeq2, 15, -1);


                                //Check wheteher its NACK or ACK
                                bool hasChargerTypeVdm = false;
                                // Any message that passes the inner test also sets
                                // hasChargerTypeVdm on the same pass. So the loop stops at the
                                // first Charger_Type ACK or NAK anywhere in the list; with
                                // [request, ACK] it stops at index 1. If neither is found,
                                // expectedChargerInfo stays null and no verdict is written here.
                                PDMessage expectedChargerInfo = null;
                                for (int indexMsg = 0; indexMsg < msglist.Count; indexMsg++)
                                {
                                    if (msglist[indexMsg].vdmCmd_QC == VDM_CMD_QC.Charger_Type)
                                    {
                                        hasChargerTypeVdm = true;
                                    }

                                    if (hasChargerTypeVdm)
                                    {
                                        if (msglist[indexMsg].vdmCmd_QC == VDM_CMD_QC.Charger_Type
                                            && (msglist[indexMsg].vdmCmdType_QC == VDM_CMD_Type_QC.Responder_ack
                                            || msglist[indexMsg].vdmCmdType_QC == VDM_CMD_Type_QC.Responder_nak))
                                        {
                                            expectedChargerInfo = msglist[indexMsg];  //Predicted to have only one instance.
                                            break;
                                        }
                                    }
                                }

                                //After handshake, check response
                                if (expectedChargerInfo != null)
                                {
                                    // The chosen response's packet details are copied into the
                                    // test result before the verdict.
                                    ObjTestCaseDetails.TestResultObject.MapPacketDetails(expectedChargerInfo,
                                                                                         ObjTestCaseDetails.TestResultObject);

                                    if (expectedChargerInfo.vdmCmdType_QC == VDM_CMD_Type_QC.Responder_ack)
                                    {
                                        //Get the charge information from ACK msg
                                        PDOElement chargerTypeVdoElement = null;
                                        // Starts at index 1, so PdoList[0] is never checked. Each
                                        // later element is judged on its own: 2, 3, 4 or 5 marks
                                        // Passed, and any other value marks Failed and returns at
                                        // once, so a fail after a pass wins. With a single element
                                        // the loop body never runs and no verdict is set.
                                        for (int pdoIndex = 1; pdoIndex < expectedChargerInfo.PdoList.Count; pdoIndex++)
                                        {
                                            chargerTypeVdoElement = expectedChargerInfo.PdoList[pdoIndex].GetPDOElement(PDOEnum.VDM_QC4_ChargerType_AB_37_38, "");

                                            if (((chargerTypeVdoElement.ParamValue == 2) ||
                                               (chargerTypeVdoElement.ParamValue == 3) ||
                                               (chargerTypeVdoElement.ParamValue == 4)) ||
                                               (chargerTypeVdoElement.ParamValue == 5))
                                            {

                                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Passed);

                                            }
                                            else
                                            {
                                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("UUT failed to set Quick-Charge Type", -1);
                                                return ObjTestCaseDetails.TestResultObject;
                                            }
                                        }
                                    }

                                    else
                                    {
                                        // A NAK fails the test; the description names the command
                                        // through vdmCmd.DeclaredName().
                                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);

                                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("UUT sent NACK message in Response to VDM: " + expectedChargerInfo.vdmCmd.DeclaredName(), -1);
                                    }
                                }


                            }

                        }

                        else
                        {
                            // Reachable only when IsTesterUFP is still true and CheckDRS failed.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to Capture DR-Swap, please Re-run again", -1);
                            Result = false;
                        }

                    }

                }

                else
                {
                    // Contract failure: the returned status's own test result and error text are
                    // recorded.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(Ret.PDCtestRes);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(Ret.GetError(), -1);
                }


            }
            catch (Exception ex)
            {
                // Exceptions, including any thrown inside the VDO loop, go to ExceptionHandle
                // under TestExecution.
                Result = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.TestExecution);
            }
            return ObjTestCaseDetails.TestResultObject;
        }


        #endregion
    }
}
