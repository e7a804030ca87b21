/*
 * Runs four USB Power Delivery protocol compliance tests against the device under test, plus one
 * Request-to-Accept timing check. Each test follows the same frame: detach the tester and clear
 * pending power-role, data-role and VCONN swaps, then negotiate a contract through
 * objHelper.SimulatePDContract. It then drives the tester through DevPdCtrl, waits, pulls the
 * captured CC-line messages, and writes verdicts into testInfo.TestResultObject or into child
 * PDTestResult steps. Tester settings a test changes, such as message revision, GoodCRC revision,
 * Src_PDOs and the IGN_PPS flag, are put back both on the contract-failure return and in the
 * common exit after the catch. Exceptions are logged and make the returned status false.
 */
using Brivatra.Core.FilesManager;
using Brivatra.Report.SignLib;
using PelvoTec;
using SelvaDex;
using BeltaRex;
using MigraDocCore.DocumentObjectModel;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using TestCaseHelper;
using AppFrameWork;
using System.Windows;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /***************************************************************************
       Function Name : ProtocolTest_PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC
       * To check the BIST message with a PDO above 5V
       ***************************************************************************/
        public bool ProtocolTest_PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC(TestCaseDetails testInfo)
        {
            // Only a caught exception sets status to false. Test verdicts are written to
            // testInfo.TestResultObject, apart from the contract-failure branch, which returns
            // status_pd.Status (false there).
            bool status = true;
            try
            {
                // Detaching and clearing the three swap requests leaves the tester in a known
                // state before the contract is simulated.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DETACH);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE, false, false);
                double MaxVoltage = 0;
                int PDO_selection = 1;
                ProtSecondaryChecks protSecondaryChecks = new ProtSecondaryChecks();
                // && binds before ||, so the body runs for every DUT type except DEVICE and AMA.
                // DRP already passes the first half. For DEVICE and AMA nothing is tested and
                // status stays true.
                if ((DUTType != USBPDDeviceType.DEVICE) && (DUTType != USBPDDeviceType.AMA) || (DUTType == USBPDDeviceType.DRP))
                {
                    ReturnStatus status_pd;
                    var ctrlCfg = ControllerConfigEnum.SRC_5V_5V;
                    var myConfigPdc = new List<LSADC_Channel>() { LSADC_Channel.LS_CTRL1, LSADC_Channel.LS_D_P, LSADC_Channel.LS_D_N };
                    // This return skips the common exit at the end, so the service is stopped
                    // inside the branch before returning.
                    status_pd = objHelper.SimulatePDContract(ctrlCfg, m_testerRpval, null, new Configure_PDC(1, .100, .100, 5.0), testInfo.DisplayName, false, myConfigPdc);
                    if (!status_pd.Status)
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testInfo.TestResultObject.UpdateTestDesc($"PD Contract is not negotiated", -1);
                        objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        return status_pd.Status;
                    }
                    // The DUT's Source_Capabilities are read from the live CC-line stream. The
                    // 1-based position that Check_SrcPDO_Contains_VaribleSupply returns is
                    // compared at the PDO_selection check below.
                    PDMessage PDoMsg = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg,
                       new ValidateMsgSeq(MsgType.CMD_SOURCE_CAP, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP), SOP_TYPE.SOP, null);
                    var pDOFixs = ModuleHelper.GetOnlyPDOs(PDoMsg,true,false);
                    int Is_contains5v_SrcPDO = Check_SrcPDO_Contains_VaribleSupply(pDOFixs);

                    // GetMaxVoltageCapa returns the highest offered voltage and passes back that
                    // PDO's position through PDO_selection. A position of zero or less is clamped
                    // to 1, so the RDO and the pDOFixs index below always get a position of at
                    // least 1.
                    MaxVoltage= objHelper.objHelper.GetMaxVoltageCapa(objHelper.m_StrmSrv.GetCCLineMsg, out PDO_selection);
                   if(PDO_selection<=0) PDO_selection = 1;
                    // When a PDO above 5 V exists, the tester requests that position with the
                    // capability-mismatch configuration in both the RDO1 and RDO8 slots. It waits
                    // and checks that a Request is followed by an Accept. The captured messages
                    // then go to PROT_PROC_REQ_TSTR.
                    if (MaxVoltage > 5.0)
                    {
                        objHelper.GetMsgCount(1);
                        DevPdCtrl.RequestPacketSetting(USbRegCode.USBC_PD_TX_SNK_RDO1, (uint)PDO_selection, 0.100, .100, false, false, false, false, Request_Cfg_Type.RDO_CapMismatch_Cfg, true);
                        DevPdCtrl.RequestPacketSetting(USbRegCode.USBC_PD_TX_SNK_RDO8, (uint)PDO_selection, 0.100, .100, false, false, false, false, Request_Cfg_Type.RDO_CapMismatch_Cfg, true);
                        objHelper.WaitFor(3000);

                        GetUpdatedMsgs();
                        ValidateMsgSeq REQUEST_MSg = new ValidateMsgSeq(MsgType.DATA_REQUEST, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                        ValidateMsgSeq ACCEPT_MSg = new ValidateMsgSeq(MsgType.CMG_ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                        objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testInfo.TestResultObject, m_msgList, REQUEST_MSg, ACCEPT_MSg, false, false, false, false);
                        // PDO_selection is at least 1 here, so a match keeps the index
                        // non-negative. For example, selection 3 and a returned position of 3 pass
                        // pDOFixs[2].MinVoltage and Voltage as the variable-supply bounds. Without
                        // a match, zeros are passed and the flag is false.
                        if (PDO_selection == Is_contains5v_SrcPDO)
                            PROT_PROC_REQ_TSTR(m_msgList, testInfo.TestResultObject, true, 5.0, MaxVoltage, 0,
                            true, pDOFixs[Is_contains5v_SrcPDO-1].MinVoltage, pDOFixs[Is_contains5v_SrcPDO - 1].Voltage,false);
                         else
                            PROT_PROC_REQ_TSTR(m_msgList, testInfo.TestResultObject, true, 5.0, MaxVoltage, 0,
                           false, 0, 0,false);
                    }
                    else
                    {
                        // A DUT that offers nothing above 5 V passes outright, and no BIST message
                        // is sent.
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);

                    }
                    // The BIST Carrier Mode 2 step runs only under the same above-5 V condition.
                    // Its verdict and description are copied into the overall test result.
                    if (MaxVoltage > 5.0)
                    {
                        objHelper.GetMsgCount(1);
                        var teststep1 = new PDTestResult("PT" + testInfo.DisplayName + "_BIST_NOT_5V", 0);
                        //Send BIST CM2 Message
                        DevPdCtrl.SendBIST_CM2(SOP_TYPE.SOP);
                        objHelper.WaitFor(8000);

                        GetUpdatedMsgs();

                        Validate_BIST_CM2(teststep1, m_msgList);
                        testInfo.TestResultObject.UpdateTestResult(teststep1.TestResult);
                        testInfo.TestResultObject.UpdateTestDesc(teststep1.TestDesc);
                    }
                }
            }
            catch (Exception exMsg)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ProtocolTest_PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC() -> ", exMsg);
            }
            // Common exit, reached after success or a caught exception, but not after the early
            // contract-failure return.
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return status;
        }
        /***************************************************************************
       Function Name : ProtocolTest_PT_13_12_11_BMC_PROT_REV_NUM
       * To check revision number in request message
       ***************************************************************************/
        public bool ProtocolTest_PT_13_12_11_BMC_PROT_REV_NUM(TestCaseHelper.TestCaseDetails testInfo)
        {
            // As in the other tests, status reports only whether an exception occurred. The
            // not-applicable returns below give false without touching tester state.
            bool status = true;

            try
            {
                // Without imported vendor information the test is NotApplicable. It returns before
                // any tester setup, so there is nothing to restore and Stop_Service is not called.
                if(m_viSopPCap.GetValueOrDefault() == Status.NOT_AVAILABLE)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testInfo.TestResultObject.UpdateTestDesc($"Vendor Info is not imported");
                    return false;
                }
                // Reads the TX spec revision from the VIF model. If TryGetVIFElementStatus_New
                // reports the element unusable, the value is taken as 0 and the test continues.
                SpecRevision? Gettxspec = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TX_PD_SPEC_REVISION);
                 bool isTxspecrevis= ModuleHelper.TryGetVIFElementStatus_New(Gettxspec,testInfo.TestResultObject,USB_PD_Module_C2_Enums.TX_PD_SPEC_REVISION,true);
                var TesterTXspeRev = isTxspecrevis ? (int)Gettxspec.Value : 0;
                // Any revision value above 1 makes the test NotApplicable and returns before the
                // tester is touched.
                if (TesterTXspeRev > 1)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testInfo.TestResultObject.UpdateTestDesc("This test is not applicable for DUT's with Spec Rev 3 and above ");
                    return false;
                }
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DETACH);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE, false, false);

                int PDO_selection = 1;
                
                var ctrlCfg = ControllerConfigEnum.SRC_5V_5V;
                // AMA, DEVICE and DRP DUTs get the tester's sink configuration; all other types
                // keep the source configuration.
                if ((DUTType == USBPDDeviceType.AMA) || (DUTType == USBPDDeviceType.DEVICE) || (DUTType == USBPDDeviceType.DRP))
                   ctrlCfg = ControllerConfigEnum.SNK_5V_5V;

                // The tester message revision is raised to 2 only for this test. Both the
                // contract-failure return and the common exit set it back to 1.
                DevPdCtrl.SetTesterMsgRevNum(2, true);
                ReturnStatus status_pd = objHelper.SimulatePDContract(ctrlCfg, m_testerRpval, null, new Configure_PDC(1, .100, .100, 5.0), testInfo.DisplayName, false);
                if (!status_pd.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testInfo.TestResultObject.UpdateTestDesc($"PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    DevPdCtrl.SetTesterMsgRevNum(1, true);
                    return status_pd.Status;
                }
                // Passed is set as soon as the contract exists. The header and revision checks
                // below overwrite it on failure.
                testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);
                
                ValidateMsgSeq SRC_CAP_MSg = new ValidateMsgSeq(MsgType.CMD_SOURCE_CAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                ValidateMsgSeq REQUEST_MSg = new ValidateMsgSeq(MsgType.DATA_REQUEST, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                // Finds the Request that follows a Source_Capabilities in the live stream. If none
                // is found, nothing below runs and the Passed set above stands.
                PDMessage pdMsg = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, REQUEST_MSg, SOP_TYPE.SOP, SRC_CAP_MSg);
                if (pdMsg != null)
                {
                    // Checks the first Request's header against the expected values 1 and 0, a
                    // sink power role and a UFP data role.
                    objHelper.objHelper.Validate_MsgHeader_Rev2(testInfo.TestResultObject, pdMsg, 1, 0, Port_Power_Role.SINK, PD_PORT_Type.UFP, true);
                    objHelper.GetMsgCount(1);
                    // The tester source is disabled, ConfigSpecRev is applied, and the source is
                    // enabled again, with a wait after each step. The DUT's next capability
                    // exchange then happens under the new setting.
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DISABLE_TESTER_SRC_5V_5V);
                    DevPdCtrl.ConfigSpecRev(0xC0);
                    objHelper.WaitFor(5000);
                    DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.ENABLE_TESTER_SRC_5V_5V));
                    objHelper.WaitFor(5000);
                    //Validate DUT sends Request message for the Source capability
                    GetUpdatedMsgs();
                    SRC_CAP_MSg = new ValidateMsgSeq(MsgType.CMD_SOURCE_CAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                    REQUEST_MSg = new ValidateMsgSeq(MsgType.DATA_REQUEST, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                    // Searches m_msgList as refreshed by GetUpdatedMsgs, so only traffic captured
                    // after the re-enable is considered.
                    pdMsg = objHelper.objHelper.Get_PDMessage(m_msgList, REQUEST_MSg, SOP_TYPE.SOP, SRC_CAP_MSg);
                    if ((pdMsg != null))
                    {
                        PDOElement data = new PDOElement();
                        // Bits 7:6 of the PD message header hold the spec revision. For example,
                        // header 0x1042 >> 6 is 0x41, and 0x41 & 0x3 is 1, so the test passes. A
                        // header with those bits at 10b gives 2 and fails.
                        if (((pdMsg.Header >> 6) & 0x3) != 0x1)
                        {
                            testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testInfo.TestResultObject.UpdateTestDesc($"DUT failed to set Spec revision Number as 0x01 in Request message i f tester sent Source capability with spec revision 0x03");
                        }
                        else
                        {
                            testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {

                        // If the DUT sends no Request after the re-enabled source offers its
                        // capabilities, the test fails.
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testInfo.TestResultObject.UpdateTestDesc($"DUT failed to respond Request message for Source capability reserved spec revision.");
                    }

                }
                
            }
            catch (Exception exMsg)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ProtocolTest_PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC() -> ", exMsg);
            }
            // The message revision is restored before the service stops, on both the normal path
            // and the exception path.
            DevPdCtrl.SetTesterMsgRevNum(1, true);
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return status;
        }
        /***************************************************************************
       Function Name : ProtocolTest_PT_13_12_12_BMC_PROT_GSC_REC
       * To check GSC is correctly received
       * currently this test will verify Get Source capabilities message reception, Revison 3.0. msg is calidated
       ***************************************************************************/
        public bool ProtocolTest_PT_13_12_12_BMC_PROT_GSC_REC(TestCaseHelper.TestCaseDetails testInfo)
        {
            bool status = true;
            try
            {
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DETACH);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE, false, false);

                int PDO_selection = 1;
                var ctrlCfg = ControllerConfigEnum.SRC_5V_5V;
                // Only DEVICE gets the SNK configuration. AMA and DRP keep SRC_5V_5V, unlike the
                // other tests in this file.
                if (DUTType == USBPDDeviceType.DEVICE)
                {
                    ctrlCfg = ControllerConfigEnum.SNK_5V_5V;
                }

                ReturnStatus status_pd = objHelper.SimulatePDContract(ctrlCfg, m_testerRpval, null, new Configure_PDC(1, .100, .100, 5.0), testInfo.DisplayName, false);
                if (!status_pd.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testInfo.TestResultObject.UpdateTestDesc($"PD Contract is not negotiated");
                    // Soft reset and BIST test-mode disable are sent here because this return
                    // skips the common exit that would send them.
                    DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.SEND_SOFT_RESET));
                    DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.DISABLE_BIST_TR_MODE));
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return status_pd.Status;
                }
                testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);

                // For DEVICE, the tester sends a single PR_Swap as a one-message group with
                // TxTimer 300. The result is validated from the live stream and added as its own
                // child step.
                if (DUTType == USBPDDeviceType.DEVICE)
                {
                    var PRSwap_Result = new PDTestResult(testInfo.DisplayName + "_PR_Swap", 0);
                    FwMsgGrp FwConf_Get1 = new FwMsgGrp();
                    FwConf_Get1.cfgType = FwMsgCfgType.SEQ_CTS_SNK;
                    FwMsgCfg FwCfgmsg_1 = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                    FwCfgmsg_1.TxTimer = 300;
                    FwCfgmsg_1.UpdateHeader(MsgType.CMD_PR_SWAP, 1, 0, false);
                    FwConf_Get1.msgList.Add(FwCfgmsg_1);
                    DevPdCtrl.ConfigGroupMsgs(FwConf_Get1, FwMsgGroupCategory.USB_PD_FW_SIG_MESG);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SEND_VALID_MSG_SEQ);
                    objHelper.WaitFor(8000);
                    ValidatePRSwap_TesterInit(objHelper.m_StrmSrv.GetCCLineMsg, PRSwap_Result, ctrlCfg);
                    testInfo.TestResultObject.AddTest(PRSwap_Result);
                }
                var Get_SrcCap_Result = new PDTestResult(testInfo.DisplayName + "_Get_SrcCap", 1);
                // validate with Get Source capabilities
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SNK_GET_SRC_CAP);
                // The tester's response timer is disabled while the scripted group runs. It is set
                // to the revision 2.0 response mode again only after the wait, just before
                // validation.
                DevPdCtrl.SetControllerMsgResponseConf(TesterResponseConfigEnum.TESTER_RESPONSE_TIMER_DISABLE);
                objHelper.GetMsgCount(1);
                var dut_grp_msg = new FwMsgGrp();
                dut_grp_msg.cfgType = FwMsgCfgType.SEQ_CTS_SNK;
                // Each controller call that follows leaves bytes in m_databuffer_PDC, which the
                // next AddRange copies straight into a group entry. The call-then-copy order must
                // be kept. IsTesterCommEn is switched off while these entries are built and back
                // on before the group is configured.
                DevPdCtrl.IsTesterCommEn = false;
                FwMsgCfg msg2_cfg_1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SNK_GET_SRC_CAP);
                msg2_cfg_1.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                dut_grp_msg.msgList.Add(msg2_cfg_1);
                //revision 2.0 get source capabilities
                msg2_cfg_1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TESTER_RESPONSE_SNK_MSG_REV2);
                msg2_cfg_1.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                dut_grp_msg.msgList.Add(msg2_cfg_1);
                msg2_cfg_1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sets a count of 5 for DATA_REQUEST on the tester's not-to-send list. The common
                // exit resets it with a count of 0 and MsgType.NONE, so it does not carry over to
                // later tests.
                DevPdCtrl.CfgCnt_Not_To_Send_Packet(5, MsgType.DATA_REQUEST, VDM_CMD.SVID_DISCOVERY_MODES, true);
                msg2_cfg_1.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                dut_grp_msg.msgList.Add(msg2_cfg_1);
                // Send GSC message for tester and expect the GoodCRC
                FwMsgCfg msg1_cfg_1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msg1_cfg_1.TxTimer = 300;
                msg1_cfg_1.UpdateHeader(MsgType.CMD_GET_SRC_CAP, 1, 0, false);
                dut_grp_msg.msgList.Add(msg1_cfg_1);
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(dut_grp_msg, FwMsgGroupCategory.USB_PD_FW_SIG_MESG);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SEND_VALID_MSG_SEQ);
                objHelper.WaitFor(6000);
                DevPdCtrl.SetControllerMsgResponseConf(TesterResponseConfigEnum.TESTER_RESPONSE_MSG_2_0);
                // Validation reads the whole live CC-line stream, not m_msgList, and records the
                // outcome in Get_SrcCap_Result.
                ValidateGetSrcCaps_ProtGscRec(Get_SrcCap_Result, objHelper.m_StrmSrv.GetCCLineMsg);
                testInfo.TestResultObject.AddTest(Get_SrcCap_Result);
            }
            catch (Exception exMsg)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ProtocolTest_PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC() -> ", exMsg);
            }
            // Common exit: soft reset, BIST test-mode disable, service stop and not-to-send reset
            // run after success or a caught exception.
            DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.SEND_SOFT_RESET));
            DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.DISABLE_BIST_TR_MODE));
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            DevPdCtrl.CfgCnt_Not_To_Send_Packet(0, MsgType.NONE, VDM_CMD.SVID_DISCOVERY_MODES, true);
            return status;
        }
        /***************************************************************************
       Function Name : ProtocolTest_PT_13_12_13_BMC_PROT_IGN_PPS
       * To check DUT does not request an APDO offered by the tester
       ***************************************************************************/
        public bool ProtocolTest_PT_13_12_13_BMC_PROT_IGN_PPS(TestCaseHelper.TestCaseDetails testInfo)
        {
            bool status = true;
            try
            {
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DETACH);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE, false, false);

                // Set only when the DUT's first Request is not revision 2.0. When true, the second
                // Request check is skipped and step 3 keeps NotApplicable.
                bool Is_NOT_APPLICABLE = false;
                int PDO_selection = 1;
                ControllerConfigEnum ctrlCfg = ControllerConfigEnum.SNK_5V_5V;
                if ((DUTType == USBPDDeviceType.DEVICE) || (DUTType == USBPDDeviceType.AMA) || (DUTType == USBPDDeviceType.DRP))
                {
                    ctrlCfg = ControllerConfigEnum.SNK_5V_5V;
                }
                // Src_PDOs is rebuilt in a fixed order, so object positions are 1 for fixed 5 V, 2
                // for fixed 9 V, 3 for PPS 5 V and 4 for PPS 9 V, all at 3 A. The position checks
                // below depend on this order.
                objHelper.Src_PDOs.Clear();
                // Tester message revision 2 and GoodCRC spec revision 0 apply only to this test.
                // Both are reset in the failure branch and in the common exit.
                DevPdCtrl.SetTesterMsgRevNum(2, true);
                // The GoodCRC spec revision is set to 0 for this test and set back to 1 in the
                // common exit. The failure return below restores it as well.
                DevPdCtrl.Configure_GoodCRC_SpecRev(0);
                // Set for the duration of this test and cleared on both exits, so later tests run
                // with it false.
                objHelper.Is_BMC_PROT_IGN_PPS_selected = true;
                // Tester shall be configured to src fixed 5V PDO, fixed 9V PDO,
                //only APDO of power supply type PPS,.
                var PPPDO_5V = new PowerProfile(5.0, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.SPR_SRC_PDO, 0);
                PPPDO_5V.Isunchunked = false;
                var PPPDO_9V = new PowerProfile(9.0, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.SPR_SRC_PDO, 0);
                PPPDO_9V.Isunchunked = false;
                // The two PPS entries use a 3 V minimum voltage, giving each APDO a range from 3 V
                // up to its listed voltage.
                var APPDO_5V = new PowerProfile(5.0, 3, true, PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY, 0, ProgrammablePowerSupplyType.SPR_SRC_PDO, 0);
                APPDO_5V.MinVoltage = 3;
                var APPDO_9V = new PowerProfile(9.0, 3, true, PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY, 0, ProgrammablePowerSupplyType.SPR_SRC_PDO, 0);
                APPDO_9V.MinVoltage = 3;

                objHelper.Src_PDOs.Add(PPPDO_5V);
                objHelper.Src_PDOs.Add(PPPDO_9V);
                objHelper.Src_PDOs.Add(APPDO_5V);
                objHelper.Src_PDOs.Add(APPDO_9V);

                // Step 1 checks the Request revision, step 2 checks the first Request's object
                // position, and step 3 checks any Request seen after a wait.
                var teststep_1 = new PDTestResult(testInfo.DisplayName + "_1", 1);
                var teststep_2 = new PDTestResult(testInfo.DisplayName + "_2", 1);
                var teststep_3 = new PDTestResult(testInfo.DisplayName + "_3", 1);

                ReturnStatus status_pd = objHelper.SimulatePDContract(ctrlCfg, m_testerRpval, null, new Configure_PDC(1, .100, .100, 5.0), testInfo.DisplayName, false);
                // The failure branch undoes every setting made above, because this return skips
                // the common exit.
                if (!status_pd.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testInfo.TestResultObject.UpdateTestDesc($"PD Contract is not negotiated");
                    objHelper.Src_PDOs.Clear();
                    DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.SEND_SOFT_RESET));
                    DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.DISABLE_BIST_TR_MODE));
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    DevPdCtrl.SetTesterMsgRevNum(1, true);
                    DevPdCtrl.Configure_GoodCRC_SpecRev(1);
                    objHelper.Is_BMC_PROT_IGN_PPS_selected = false;
                    return status_pd.Status;
                }
                testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);
                objHelper.GetMsgCount(1);
                ValidateMsgSeq SRC_CAP_MSg = new ValidateMsgSeq(MsgType.CMD_SOURCE_CAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                ValidateMsgSeq REQUEST_MSg = new ValidateMsgSeq(MsgType.DATA_REQUEST, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                PDMessage pdMsg = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, REQUEST_MSg, SOP_TYPE.SOP, SRC_CAP_MSg);
                // check if this is version 2.0 request
                if (pdMsg != null)
                {
                    // The header is decoded into elements. A MsgRev DecValue of 1 marks the
                    // Request as revision 2.0, which is the only revision this test evaluates.
                    var pdoData=UsbPDHelper.GetHeaderDetails(pdMsg.Header, pdMsg.sopType, pdMsg.msgType);
                    PDOElement outElement;
                    UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.MsgRev, out outElement);
                    if (outElement.DecValue == 1)
                    {
                        teststep_1.UpdateTestResult(TestResult.Passed);
                        // rev2.0 request received
                        PDOElement outElement_2 = null;
                        // Example: a Request for position 2 (fixed 9 V) passes step 2, while a
                        // Request for position 3 or 4 fails with "DUT requested APDO."
                        UsbPDHelper.TryGetPayloadMsgElement(pdMsg.PdoList, PDOEnum.Request_SPR_PDO_Obj_Pos, out outElement_2);
                        // Object positions 3 and 4 are APDO_5V and APDO_9V, the PPS entries in Src_PDOs.
                        if (outElement_2.ParamValue != 3 && outElement_2.ParamValue != 4) // Programmable power supply
                        {
                            teststep_2.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            teststep_2.UpdateTestResult(TestResult.Failed);
                            teststep_2.UpdateTestDesc($"DUT requested APDO.");

                        }
                    }
                    else
                    {
                        // Any other revision marks all three steps NotApplicable and sets the flag
                        // that skips the later check.
                        Is_NOT_APPLICABLE = true;
                        teststep_1.UpdateTestResult(TestResult.NotApplicable);
                        teststep_2.UpdateTestResult(TestResult.NotApplicable);
                        teststep_3.UpdateTestResult(TestResult.NotApplicable);
                        testInfo.TestResultObject.UpdateTestDesc($"Test case is not applicable for Revision 3.0 DUT's");
                    }
                }
                else
                {
                    // If no Request is captured, step 1 is an Error and step 2 keeps the state it
                    // was constructed with.
                    teststep_1.UpdateTestResult(TestResult.Error);
                    teststep_1.UpdateTestDesc("Could not able capture messages, verify setup and re-run if required.");
                }
                // Steps 1 and 2 are attached before the wait. Step 3 is attached at the end of the
                // try body on every path through it.
                testInfo.TestResultObject.AddTest(teststep_1);
                testInfo.TestResultObject.AddTest(teststep_2);
                // After the wait, fresh messages are pulled so that a Request made later, for
                // example after the DUT re-evaluates the capabilities, is also checked for APDO
                // positions.
                objHelper.WaitFor(7000);
                GetUpdatedMsgs();
                if (!Is_NOT_APPLICABLE)
                {
                    // Both an empty capture and a capture with no Request pass step 3, since no
                    // APDO was requested.
                    if (m_msgList.Count > 0)
                    {
                        pdMsg = objHelper.objHelper.Get_PDMessage(m_msgList, REQUEST_MSg, SOP_TYPE.SOP, SRC_CAP_MSg);
                        if (pdMsg != null)
                        {
                           
                            // rev2.0 request received
                            PDOElement outElement_2 = null;
                            UsbPDHelper.TryGetPayloadMsgElement(pdMsg.PdoList,PDOEnum.Request_SPR_PDO_Obj_Pos, out outElement_2);
                            if (outElement_2.ParamValue != 3 && outElement_2.ParamValue != 4) // Programmable power supply
                            {
                                teststep_3.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                teststep_3.UpdateTestResult(TestResult.Failed);
                                teststep_3.UpdateTestDesc($"DUT requested APDO.");
                            }
                        }
                        else
                        {
                            teststep_3.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {
                        teststep_3.UpdateTestResult(TestResult.Passed);
                    }
                }
                testInfo.TestResultObject.AddTest(teststep_3);
            }
            catch (Exception exMsg)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ProtocolTest_PT_13_12_13_BMC_PROT_IGN_PPS() -> ", exMsg);
            }
            // Common exit: clears Src_PDOs, sends soft reset and BIST test-mode disable, stops the
            // service, and resets the message revision, GoodCRC revision and IGN_PPS flag.
            objHelper.Src_PDOs.Clear();
            DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.SEND_SOFT_RESET));
            DevPdCtrl.SetControllerConfiguration((ControllerConfigEnum.DISABLE_BIST_TR_MODE));
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            DevPdCtrl.SetTesterMsgRevNum(1, true);
            DevPdCtrl.Configure_GoodCRC_SpecRev(1);
            objHelper.Is_BMC_PROT_IGN_PPS_selected = false;
            return status;
        }
        /***************************************************************************
       Function Name : Validate_PROT_PROC_REQ_TSTR_1
       * PROT_PROC_REQ_TSTR_1 - Time to Request to Accept must be less than tReceiverResponse
       ***************************************************************************/
        public bool Validate_PROT_PROC_REQ_TSTR_1(List<PDMessage> MsgList, PDSecTest secTest)
        {
            // The verdict is carried in secTest. The returned status stays false on every path
            // shown.
            bool status = false;
            try
            {
                // The Request is matched with flag true and the Accept with flag false, both with
                // parameter 1 on SOP, and each is taken from MsgList through GetPDMsgFromList.
                ValidateMsgSeq requestMsgCheck = new ValidateMsgSeq(MsgType.DATA_REQUEST, true, 1, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                var requestMsg = GetPDMsgFromList(MsgList, requestMsgCheck);
                if (requestMsg != null)
                {
                    ValidateMsgSeq acceptMsgCheck = new ValidateMsgSeq(MsgType.CMG_ACCEPT, false, 1, SOP_TYPE.SOP, 0, MsgTypeSec.Source_CAP);
                    var acceptMsg = GetPDMsgFromList(MsgList, acceptMsgCheck);
                    if (acceptMsg != null)
                    {
                        // The gap runs from the end of the Request to the start of the Accept. For
                        // example, stop 1.200 and start 1.212 give 0.012, which is within the
                        // 0.015 bound, while a start of 1.220 gives 0.020 and fails.
                        double timeDiff = (acceptMsg.dStartTime - requestMsg.dStopTime);
                        if (timeDiff <= 0.015)
                        {
                            secTest.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            secTest.UpdateTestResult(TestResult.Failed);
                            secTest.UpdateTestDesc($"Request to Accept time was more than tReceiverResponse at protocol index {acceptMsg.ActualGlobalIndex}");
                        }
                    }
                    else
                    {
                        secTest.UpdateTestResult(TestResult.Failed);
                        secTest.UpdateTestDesc($"Accept message not found");
                    }
                }
                else
                {
                    secTest.UpdateTestResult(TestResult.Failed);
                    secTest.UpdateTestDesc($"Request message not found");
                }
            }
            catch (Exception exMsg)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : Validate_PROT_PROC_REQ_TSTR_1 ", exMsg);
            }
            return status;
        }
    }
}
