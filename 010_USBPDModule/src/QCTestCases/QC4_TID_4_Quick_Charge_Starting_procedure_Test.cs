/*
 * Sets up a tester-as-sink PD contract for the QC4 quick-charge starting procedure, then checks
 * the captured CC traffic. Configure queues a group of two firmware messages: a hard reset with
 * TxTimer 300, and a Sink_Capabilities with one payload word. It then sets the controller to
 * SetSopDrp and, 5 s later, to SetSnkOnlyMode. Validate reads the CC-line messages captured from
 * that run and checks that a data role swap happened. It then looks for a QC DpGoToMode Enter
 * initiator followed by a responder ACK and, if both are found, checks their response time.
 */
using AppFrameWork;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_4_Quick_Charge_Starting_procedure_Test : TestCase
    {
        private int iEloadInd = 1;// right now testers eload is connected to Eload Index 1 
        Rev3Helper objHelper = null;
        /// <summary>
        /// This is always true, so CheckDRS always runs in Validate.
        /// </summary>
        bool IsTesterUFP = true;
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Messages are added to this group on each Configure call and the list is never cleared,
        /// so a second Configure on the same instance would queue them twice.
        /// </summary>
        FwMsgGrp msggrp = null;
        List<SelvaDex.PDMessage> msglist = null;
       
        public QC4_TID_4_Quick_Charge_Starting_procedure_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails,
                                        PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            msggrp = new FwMsgGrp();
            objHelper = new Rev3Helper();
            msglist = new List<SelvaDex.PDMessage>();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }
        /// <summary>
        /// Returns true only when the contract succeeded and every setup call finished without an
        /// exception.
        /// </summary>
        public override bool Configure()
        {
            bool retval = false;
            try
            {
                List<LSADC_Channel> objChtobeTrackedList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_PLUS };
                // Unlike the current-limit test, only VBUS_PLUS is tracked, and the ninth flag is
                // false.
                ReturnStatus objSimulatePDcontractAnRet = ObjCommonConfi.
                    SimulatePDContract(SelvaDex.ControllerConfigEnum.USBPD_ProtocolLayerTester,
                    SelvaDex.RpValue.Rp1A5, null,
                    new Configure_PDC(SelvaDex.MsgType.DATA_SRC_CAP),
                    ObjTestCaseDetails.DisplayName
                    , true, objChtobeTrackedList,
                    true,
                    2, 8,
                    false,
                    false,
                    true,
                    false,
                    false,
                    true,
                    true
                    );

                if (objSimulatePDcontractAnRet.Status)
                {
                    FwMsgCfg msgscfg = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP, false);
                    msgscfg.TxTimer = 300;
                    msgscfg.UpdateHeader(SelvaDex.MsgType.PDHardReset, 2, 0, false);
                    msggrp.msgList.Add(msgscfg);

                    FwMsgCfg msgscfg2 = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP, false);
                    msgscfg2.UpdateHeader(SelvaDex.MsgType.SinkCapabilities, 2, 1, false);
                    // The payload is passed as a single 32-bit data object exactly as written.
                    msgscfg2.UpdatePayload(new List<uint> { 96865283 });
                    msggrp.msgList.Add(msgscfg2);

                    msggrp.cfgType = FwMsgCfgType.GroupConfigurationMessage;

                    // The group is sent to the tester's own controller under the
                    // S_SNK_PDO_CAP_SNK_SW category before the controller mode changes.
                    ObjCommonConfi.objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.S_SNK_PDO_CAP_SNK_SW);

                    //Setting Controller configuration
                    ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.SetSopDrp);

                    // DRP mode stays in effect for this 5 s before the controller is switched to
                    // sink-only.
                    ObjCommonConfi.WaitFor(5000);
                    ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.SetSnkOnlyMode);
                    retval = true;
                }
                else
                {
                    // A failed contract is always reported under the TID_4 enum, whatever the
                    // current test case enum is.
                    ObjQC4.UpdateQCPDC_Fail(ComplianceTestEnum.TSQC_4_TID_4_QC_QuickCharging,
                        objSimulatePDcontractAnRet);
                }
            }
            catch (Exception objEx)
            {
                retval = false;
                ObjQC4.ExceptionHandle(objEx.Message, ObjTestCaseDetails,
                   MethodCategory.Configure);
            }

            return retval;
        }

        /// <summary>
        /// The outcome is carried only by TestResultObject; retval is not returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            bool retval = false;
            try
            {
                bool DR_Swap_CompletionStatus = true;
                // The messages captured during Configure's setup are read here, so Configure must
                // have run first.
                msglist = ObjCommonConfi.m_StrmSrv.GetCCLineMsg; // 2.0 spec test will always use SOP

                if (this.IsTesterUFP) //check This tester is UFP or not
                {
                    // CheckDRS writes its own findings into TestResultObject; a false return fails
                    // the case with a re-run request.
                    DR_Swap_CompletionStatus = objHelper.CheckDRS(ObjTestCaseDetails.TestResultObject,
                        msglist, true);// Check if DRS happened.
                }
                if (DR_Swap_CompletionStatus)
                {
                   // Since the DUT make Dr_Swap and PENV get ON by it self so we are just looking if it DUT seek for it.
                    ValidateMsgSeq objValidateMsgSeq0 = new ValidateMsgSeq(SelvaDex.VDM_CMD_QC.DpGoToMode_Enter,
                                                                        SelvaDex.VDM_CMD_Type_QC.Initiator,
                                //packet we are looking for as to be deemed crrct one
                                                                        true, 0, SelvaDex.SOP_TYPE.SOP, 0/* NO EXTRA DATA*/,
                                                                        SelvaDex.MsgType.DATA_SRC_CAP, true);
                    ValidateMsgSeq objValidateMsgSeq1 = new ValidateMsgSeq(SelvaDex.VDM_CMD_QC.DpGoToMode_Enter,
                                                                        SelvaDex.VDM_CMD_Type_QC.responder_ACK,
                                //packet we assume to be there and wont check for errors
                                                                        false, 0, SelvaDex.SOP_TYPE.SOP,
                                                                        0/* NO EXTRA DATA*/, SelvaDex.MsgType.DATA_SRC_CAP, true);
                    // The response time is checked only when the initiator and ACK sequence was
                    // found, passing 15 and -1 to the helper.
                    if (objHelper.ValidateQCmsg_VDMmsgSeq(ObjTestCaseDetails.TestResultObject, msglist,
                        objValidateMsgSeq0, objValidateMsgSeq1, true, false, true, false, false))
                    {
                        objHelper.ValidateResponseTime_VDMmsg_QC(ObjTestCaseDetails.TestResultObject, msglist,
                        objValidateMsgSeq0, objValidateMsgSeq1, 15, -1
                        );
                    }
                }
                else
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to Capture DR-Swap, please Re-run again");
                    retval= false;
                }
            }
            catch (Exception objEx)
            {
                retval = false;
                ObjQC4.ExceptionHandle(objEx.Message, ObjTestCaseDetails,
                  MethodCategory.Validate);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
